/*
 * Runs a lab popup where the player levels characters, pets and soldiers one lab job at a time,
 * paying food and items, or cash to skip waiting. StartInit must run once to clone slot objects
 * from the lab_pet prefab and cache their widgets; Init then fills the slots, starts a
 * once-a-second CheckDownCash and opens the character tab. Slot clicks open
 * menuMng.mng_viewwindow, whose buttons call the *_Real methods; these start SaveLoadManager
 * coroutines whose callbacks refresh the slots and play a completion effect. The running job is
 * read from SaveLoadManager.nowLabKind, nowLabName and labTime, and methods pass values through
 * shared fields such as select_char, next_name, tempTime and nowTimeCash, so call order matters.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Lab : MonoBehaviour
{
	/// <summary>
	/// Owner of the shared view window, completion effects, popups and money display; StartInit
	/// sets it, and almost every method reaches the rest of the UI through it.
	/// </summary>
	public MenuManager menuMng;
	/// <summary>
	/// Element tab bar; ChangeMenu shows it only while the pet tab (state 1) is active.
	/// </summary>
	public GameObject petmenu;
	/// <summary>
	/// Scroll panels indexed by state: 0 characters, 1 pets, 2 soldiers. ChangeMenu hides the one
	/// at the previous state and shows the one at the new state.
	/// </summary>
	public GameObject[] scrollpanel = new GameObject[3];

	/// <summary>
	/// Top tab sprites in the same order as scrollpanel; ChangeMenu sets all three to their _off
	/// sprite and then the chosen one to _on.
	/// </summary>
	public GameObject[] menuout = new GameObject[3];

	/// <summary>
	/// Element tab sprites; ChangePetMenu writes indices 0 to 3 for air, earth, water and fire,
	/// matching petstate.
	/// </summary>
	public GameObject[] petmenuout = new GameObject[3];

	/// <summary>
	/// Cleared to empty by each Init_* refresh.
	/// </summary>
	public UILabel label_allcount;

	public UILabel label_smalltitle;

	public UILabel label_downinfo;

	/// <summary>
	/// The four character slot objects, created by StartInit in NAMELIST_CHAR order and shared in
	/// index with the character widget arrays below.
	/// </summary>
	public GameObject[] item_char;

	/// <summary>
	/// Widgets cached once per character slot by StartInit, indexed like item_char and charName, so
	/// refreshes do not search the hierarchy again.
	/// </summary>
	private UILabel[] label_char_level = new UILabel[4];

	private UILabel[] label_char_price = new UILabel[4];

	private UILabel[] label_char_not = new UILabel[4];

	private UILabel[] label_char_item = new UILabel[4];

	private UISprite[] sprite_char_item = new UISprite[4];

	private UISprite[] sprite_char_back = new UISprite[4];

	private UISprite[] sprite_char_itemguage = new UISprite[4];

	private UISprite[] sprite_char_itemback = new UISprite[4];

	private UISprite[] sprite_char_timeguage = new UISprite[4];

	private UILabel[] label_char_itemguage = new UILabel[4];

	private UILabel[] label_char_timeguage = new UILabel[4];

	/// <summary>
	/// Bottom bar that CheckDownCash shows whenever any lab job is running, carrying the
	/// cash-to-finish price and the remaining time.
	/// </summary>
	public GameObject root_down;

	public UILabel label_downcash;

	public UILabel label_downtime;

	public UIButtonMessage btn_downnow;

	/// <summary>
	/// Type and grade pieces produced by splitting an evoluStr entry in ViewEvolutionPet.
	/// </summary>
	private string[] arr;

	/// <summary>
	/// Maps a character key to its slot index, in the order DataBase.charInfoList enumerates; used
	/// to reach the slot's time gauge and to form the piece inventory key.
	/// </summary>
	private Dictionary<string, int> charName_str = new Dictionary<string, int>();

	/// <summary>
	/// Maps a soldier key to its slot index in Constants.NAMELIST_SOLIDIER, used by
	/// SetSolidierUpgradeTime to find the running slot's gauge.
	/// </summary>
	private Dictionary<string, int> solName_str = new Dictionary<string, int>();

	/// <summary>
	/// Set to "&lt;kind&gt;_&lt;name&gt;" whenever a slot's window opens; FinishChar, FinishPet and
	/// FinishSolidier compare it with the finished entry and only reopen a window when the player
	/// last looked at that same entry.
	/// </summary>
	private string lastClickLabName;

	private int beforestate;

	/// <summary>
	/// Index of the top tab on show, also used as the scrollpanel index.
	/// </summary>
	private int state;

	private const int CHAR = 0;

	private const int PET = 1;

	private const int SOLIDIER = 2;

	/// <summary>
	/// Scratch flag for the slot being refreshed: it starts true and drops to false on any unmet
	/// requirement or special state, and only a slot still true gets the slot_on background.
	/// </summary>
	private bool isLabBg;

	public GameObject panel_evelo;

	public UISprite[] sprite_evelo_img;

	public GameObject[] item_evelo;

	private UISprite[] sprite_evelo_item = new UISprite[4];

	private UISprite[] sprite_evelo_itemguage = new UISprite[4];

	private UILabel[] label_evelo_item = new UILabel[4];

	private UILabel[] label_evelo_price = new UILabel[4];

	public GameObject root_char;

	public GameObject root_solidier;

	/// <summary>
	/// Set by SetPetInfo and SetEvolutionPetInfo; when true, ViewPetSkill reads the next-level stat
	/// row instead of the current one.
	/// </summary>
	private bool isUpgradeInfo;

	/// <summary>
	/// True while an open detail window is tracking the running job; the cash check then closes the
	/// window as soon as that job is no longer the running one.
	/// </summary>
	private bool isInvokeCashCheck;

	/// <summary>
	/// Cash price for the remaining lab time, last computed by CheckDownCash or SetPopupTime; the
	/// cash upgrade methods add it to the price of missing food.
	/// </summary>
	private int nowTimeCash;

	/// <summary>
	/// Character keys by slot index, filled from DataBase.charInfoList; the array holds four
	/// entries.
	/// </summary>
	private string[] charName;

	/// <summary>
	/// Soldier keys by slot index, copied from Constants.NAMELIST_SOLIDIER; the array holds eight
	/// entries.
	/// </summary>
	private string[] solName;

	private GameObject prefab_pet;

	/// <summary>
	/// Highest frame suffix of the completion animation; FullAni shows frames 0 through 40, 41
	/// frames in all.
	/// </summary>
	private int fullmax = 40;

	/// <summary>
	/// Shared running counter reused by the StartInit loops and Init_Solidier for positions.
	/// </summary>
	private int index;

	/// <summary>
	/// Scratch flag for the slot being refreshed: whether it keeps a click action. When it stays
	/// false the Init_* methods show the label_not reason and clear the click function.
	/// </summary>
	private bool life;

	/// <summary>
	/// Current level of the entry being handled; like most scratch fields here, every user
	/// recomputes it before reading it.
	/// </summary>
	private int temp_level;

	/// <summary>
	/// Index of the lab building, parsed from SaveLoadManager.GetBuildIndexs("lab") in Init and
	/// passed to every level-up, creation and evolution coroutine.
	/// </summary>
	private int buildindex;

	/// <summary>
	/// Level of the lab building; a level is offered only when its stat row's lablevel is at most
	/// this value.
	/// </summary>
	private int buildingLevel;

	/// <summary>
	/// Makes Init call menuMng.AddPopup only once per opening; Close clears it.
	/// </summary>
	private bool isFirst;

	private int petTempState;

	/// <summary>
	/// Current frame suffix of FullAni.
	/// </summary>
	private int fullnum;

	/// <summary>
	/// Level the next upgrade would reach. Where clamped, it equals the current level at max level
	/// so that a stat row key still exists.
	/// </summary>
	private int next_level;

	/// <summary>
	/// Scratch flag for the slot being refreshed: it is the running job, which gives it the
	/// slot_labing background.
	/// </summary>
	private bool isStuding;

	/// <summary>
	/// Owned over needed item count for an item gauge, forced to 1 when the row needs zero items to
	/// avoid dividing by zero.
	/// </summary>
	private float guagevalue;

	/// <summary>
	/// Seconds elapsed since SaveLoadManager.labTime, measured against DataBase.serverTime.
	/// </summary>
	private int totalSec;

	/// <summary>
	/// Stat row keys "&lt;name&gt;_&lt;level&gt;" for the current and next level; level 0 has no
	/// row, so now_name then uses level 1.
	/// </summary>
	private string now_name;

	private string next_name;

	/// <summary>
	/// Key of the character or soldier, or code of the pet, that the detail window is about; most
	/// popup button handlers read it instead of taking a parameter.
	/// </summary>
	private string select_char;

	/// <summary>
	/// Slot last opened for upgrade or finish; the Finish* callbacks reopen its upgrade window, and
	/// FinishYellowNow clears it.
	/// </summary>
	private GameObject select_obj;

	/// <summary>
	/// Character slot index 0 to 3, also used as the inventory key for that character's pieces.
	/// </summary>
	private int charnum;

	/// <summary>
	/// Kind and name of the last job paid with cash or reported finished; FinishChar, FinishPet and
	/// ChangePetMenu use them to anchor the completion effect on the matching slot.
	/// </summary>
	private string finishKind;

	private string finishName;

	/// <summary>
	/// Food to spend and food shortfall for a cash upgrade; the shortfall is priced in cash through
	/// menuMng.GetBuyGold_Cash.
	/// </summary>
	private int needFood;

	private int lackFood;

	private int needGold;

	private int lackGold;

	private Vector3 upPos;

	private int upIndex;

	private int beforeUpIndex;

	/// <summary>
	/// Parents for pet slots, one per element tab, indexed by petstate.
	/// </summary>
	public GameObject[] root_pet;

	/// <summary>
	/// Time gauge and label of the running pet's slot, one per element tab; Init2 sets them and
	/// they stay set after a tab switch.
	/// </summary>
	private UISprite[] select_pet_timeguage = new UISprite[4];

	private UILabel[] select_pet_timelabel = new UILabel[4];

	/// <summary>
	/// Number of slots placed so far on each element tab during Init_Pet; slot n sits at x 220 * n.
	/// </summary>
	private int[] petindex = new int[4];

	/// <summary>
	/// Widgets of the pet slot that Init2 or Init_Pet is filling at the moment.
	/// </summary>
	private UILabel label_pet_level;

	private UILabel label_pet_price;

	private UILabel label_pet_not;

	private UISprite sprite_pet_img;

	private UIButtonMessage sprite_pet_view;

	/// <summary>
	/// Element tab on show: 0 air, 1 earth, 2 water, 3 fire.
	/// </summary>
	private int petstate;

	private int petbeforestate;

	private int petselectstate;

	private const int AIR = 0;

	private const int EARTH = 1;

	private const int WATER = 2;

	private const int FIRE = 3;

	/// <summary>
	/// Slot object being created or filled; Init2 reads tempTrans, so its callers must set it
	/// first.
	/// </summary>
	private GameObject tempObj;

	private Transform tempTrans;

	/// <summary>
	/// Type plus grade key of the pet slot being filled, used by Init2 as the petInfoList key and
	/// stat row prefix.
	/// </summary>
	private string petname;

	/// <summary>
	/// The create slot placed after all pets; cloned once and reused on every Init_Pet call.
	/// </summary>
	private GameObject newpetObj;

	/// <summary>
	/// True when Init_Pet finds an owned pet of grade jjuguri; the create slot then gets the
	/// slot_normal background.
	/// </summary>
	private bool isjjuguri;

	/// <summary>
	/// Evolution targets as "&lt;type&gt;_&lt;grade&gt;" per option slot, cleared each time
	/// EvolutionPet opens the panel.
	/// </summary>
	private string[] evoluStr = new string[4];

	/// <summary>
	/// Soldier slots and their widgets; Init_Solidier walks exactly eight of them.
	/// </summary>
	private GameObject[] item_solidier = new GameObject[8];

	private UILabel[] label_sol_level = new UILabel[8];

	private UILabel[] label_sol_price = new UILabel[8];

	private UILabel[] label_sol_item = new UILabel[8];

	private UILabel[] label_sol_not = new UILabel[8];

	private UISprite[] sprite_sol_item = new UISprite[8];

	private UISprite[] sprite_sol_back = new UISprite[8];

	private UISprite[] sprite_sol_itemguage = new UISprite[8];

	private UISprite[] sprite_sol_itemback = new UISprite[8];

	private UISprite[] sprite_sol_timeguage = new UISprite[8];

	private UILabel[] label_sol_timeguage = new UILabel[8];

	/// <summary>
	/// Searched by pet code so an existing pet slot object is reused before a new one is cloned.
	/// </summary>
	public GameObject root_allpet;

	/// <summary>
	/// Pet code of the running pet job while SetPetUpgradeTime works.
	/// </summary>
	private string tempCode;

	/// <summary>
	/// Remaining seconds clamped at zero, used for the time text.
	/// </summary>
	private int vartime;

	private string tempStr2;

	/// <summary>
	/// Element and grade of the pet being shown; petInfoList keys are the two joined, and
	/// petStatList keys add "_&lt;level&gt;".
	/// </summary>
	private string temp_pettype;

	private string temp_grade;

	private string tempName;

	private int tempCount;

	/// <summary>
	/// Seconds left on the running job, or the full duration when the shown entry is not running;
	/// SetPopupTime prices and formats it.
	/// </summary>
	private int tempTime;

	private int tempMaxTime;

	/// <summary>
	/// Parts of a duration split by the time formatting code.
	/// </summary>
	private int days;

	private int hours;

	private int minute;

	private int second;

	private int max_level;

	/// <summary>
	/// Built time text or skill text; in Init2 it also holds the next pet form's key.
	/// </summary>
	private string tempStr;

	/// <summary>
	/// Stat row key of the pet's current form and level, the base for evolution arrows.
	/// </summary>
	private string beforeName;

	/// <summary>
	/// Stat row key of the evolution target at level 1.
	/// </summary>
	private string nextEvolName;

	/// <summary>
	/// Builds the slot objects once: clones lab_pet four times for characters and once per
	/// NAMELIST_SOLIDIER entry, routes their button messages back to this object and caches the
	/// child widgets that the Init_* methods update. It must run before Init or any refresh, since
	/// those index these caches directly.
	/// </summary>
	public void StartInit(MenuManager _mng)
	{
		menuMng = _mng;
		// One prefab serves every character, soldier and pet slot.
		prefab_pet = Resources.Load("UI/lab_pet") as GameObject;
		charName = new string[4];
		solName = new string[8];
		// The evolution panel's option slots; the four widget arrays hold at most four entries.
		for (int i = 0; i < item_evelo.Length; i++)
		{
			sprite_evelo_item[i] = item_evelo[i].transform.Find("itemimg_0").GetComponent<UISprite>();
			sprite_evelo_itemguage[i] = item_evelo[i].transform.Find("itemguage_input").GetComponent<UISprite>();
			label_evelo_item[i] = item_evelo[i].transform.Find("itemlabel_0").GetComponent<UILabel>();
			label_evelo_price[i] = item_evelo[i].transform.Find("label_input").GetComponent<UILabel>();
		}
		index = 0;
		// Character slot order comes from the dictionary's enumeration order; more than four
		// entries would overrun charName.
		foreach (KeyValuePair<string, DataBase._tagCharInfo> item in DataBase.Instance.charInfoList)
		{
			charName[index] = item.Key;
			charName_str.Add(item.Key, index);
			index++;
		}
		index = 0;
		for (int i = 0; i < 4; i++)
		{
			tempObj = UnityEngine.Object.Instantiate(prefab_pet) as GameObject;
			// The name is the key UpgradeChar reads back from the clicked object, while Init_Char
			// pairs slot i with charName[i], so NAMELIST_CHAR and charInfoList must list
			// characters in the same order.
			tempObj.name = Constants.NAMELIST_CHAR[i];
			tempTrans = tempObj.transform;
			tempTrans.parent = root_char.transform;
			tempTrans.localScale = Vector3.one;
			// Slots sit 220 units apart, so slot 3 is at x 660.
			tempTrans.localPosition = new Vector3(220 * i, 0f, 0f);
			tempTrans.Find("img").GetComponent<UISprite>().spriteName = "iller_char_" + Constants.NAMELIST_CHAR[i];
			tempTrans.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			tempTrans.Find("img").localScale = Vector3.one * 0.6f;
			// The view icon opens the info window and the whole slot opens the upgrade window;
			// ViewChar receives the icon, so it reads its parent's name.
			tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().target = base.gameObject;
			tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "ViewChar";
			tempTrans.Find("label_input").Find("icon_input").GetComponent<UISprite>().spriteName = "icon_food";
			// index equals i in this loop, so item_char and the widget arrays share one index.
			item_char[index] = tempObj;
			label_char_level[i] = Utility.FindChildGameObject(item_char[i], "label_level").GetComponent<UILabel>();
			label_char_price[i] = Utility.FindChildGameObject(item_char[i], "label_input").GetComponent<UILabel>();
			label_char_item[i] = Utility.FindChildGameObject(item_char[i], "itemlabel_0").GetComponent<UILabel>();
			label_char_not[i] = Utility.FindChildGameObject(item_char[i], "label_not").GetComponent<UILabel>();
			sprite_char_item[i] = Utility.FindChildGameObject(item_char[i], "itemimg_0").GetComponent<UISprite>();
			sprite_char_back[i] = Utility.FindChildGameObject(item_char[i], "back").GetComponent<UISprite>();
			sprite_char_itemguage[i] = Utility.FindChildGameObject(item_char[i], "itemguage_input").GetComponent<UISprite>();
			sprite_char_itemback[i] = Utility.FindChildGameObject(item_char[i], "back_input").GetComponent<UISprite>();
			sprite_char_timeguage[i] = Utility.FindChildGameObject(item_char[i], "timeguage_input").GetComponent<UISprite>();
			label_char_timeguage[i] = Utility.FindChildGameObject(sprite_char_timeguage[i].gameObject, "label_time").GetComponent<UILabel>();
			// The slot starts out clickable; Init_Char later swaps or clears this function name
			// per state.
			tempObj.GetComponent<UIButtonMessage>().target = base.gameObject;
			tempObj.GetComponent<UIButtonMessage>().functionName = "UpgradeChar";
			index++;
		}
		index = 0;
		for (int i = 0; i < Constants.NAMELIST_SOLIDIER.Length; i++)
		{
			solName[index] = Constants.NAMELIST_SOLIDIER[i];
			solName_str.Add(Constants.NAMELIST_SOLIDIER[i], index);
			index++;
		}
		index = 0;
		// Soldier slots get no position here; Init_Solidier lays them out on every refresh.
		for (int i = 0; i < Constants.NAMELIST_SOLIDIER.Length; i++)
		{
			tempObj = UnityEngine.Object.Instantiate(prefab_pet) as GameObject;
			tempObj.name = Constants.NAMELIST_SOLIDIER[i];
			tempTrans = tempObj.transform;
			tempTrans.parent = root_solidier.transform;
			tempTrans.localScale = Vector3.one;
			tempTrans.Find("img").GetComponent<UISprite>().spriteName = "iller_sol_" + Constants.NAMELIST_SOLIDIER[i] + "_on";
			tempTrans.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().target = base.gameObject;
			tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "ViewSolidier";
			tempTrans.Find("label_input").Find("icon_input").GetComponent<UISprite>().spriteName = "icon_food";
			item_solidier[index] = tempObj;
			label_sol_level[index] = tempTrans.Find("label_level").GetComponent<UILabel>();
			label_sol_item[index] = tempTrans.Find("itemlabel_0").GetComponent<UILabel>();
			label_sol_not[index] = tempTrans.Find("label_not").GetComponent<UILabel>();
			label_sol_price[index] = tempTrans.Find("label_input").GetComponent<UILabel>();
			sprite_sol_itemback[index] = tempTrans.Find("back_input").GetComponent<UISprite>();
			sprite_sol_item[index] = tempTrans.Find("itemimg_0").GetComponent<UISprite>();
			sprite_sol_itemguage[index] = tempTrans.Find("itemguage_input").GetComponent<UISprite>();
			sprite_sol_back[index] = tempTrans.Find("back").GetComponent<UISprite>();
			sprite_sol_timeguage[index] = tempTrans.Find("timeguage_input").GetComponent<UISprite>();
			label_sol_timeguage[index] = sprite_sol_timeguage[index].transform.Find("label_time").GetComponent<UILabel>();
			tempObj.GetComponent<UIButtonMessage>().target = base.gameObject;
			tempObj.GetComponent<UIButtonMessage>().functionName = "UpgradeSolidier";
			index++;
		}
		base.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Cancels every Invoke on this component, including the CheckDownCash repeat and any cash
	/// check, so none runs while the lab is hidden, then calls Init on the DisableParent component
	/// of both effect sprites.
	/// </summary>
	private void OnDisable()
	{
		CancelInvoke();
		menuMng.fulleffect.GetComponent<DisableParent>().Init();
		menuMng.fullbackeffect.GetComponent<DisableParent>().Init();
	}

	/// <summary>
	/// Opens the lab for a lab building of the given level. It refreshes character and soldier
	/// slots against that level, starts CheckDownCash after 0.1 s and then every second, hides both
	/// completion effects and shows the character tab, which also plays the tab sound.
	/// </summary>
	public void Init(int _buildinglevel)
	{
		menuMng.worldCol.SetActive(true);
		if (!isFirst)
		{
			isFirst = true;
			// Registered once per opening; Close clears isFirst so the next opening registers
			// again.
			menuMng.AddPopup(base.gameObject);
		}
		buildingLevel = _buildinglevel;
		// The building index is read on each Init and passed later to every level-up coroutine.
		buildindex = int.Parse(SaveLoadManager.Instance.GetBuildIndexs("lab"));
		Init_Char();
		Init_Solidier();
		InvokeRepeating("CheckDownCash", 0.1f, 1f);
		// Cleared so ChangePetMenu does not move the effect onto a pet slot from an earlier
		// finish.
		finishKind = string.Empty;
		finishName = string.Empty;
		menuMng.fulleffect.gameObject.SetActive(false);
		menuMng.fullbackeffect.gameObject.SetActive(false);
		// The front effect draws above the slot widgets and the back glow below them.
		menuMng.fulleffect.depth = 10;
		menuMng.fullbackeffect.depth = -1;
		ChangeMenu(base.transform.Find("menu_char").gameObject);
	}

	/// <summary>
	/// Opens the finish-now window for whatever job is running, chosen by
	/// SaveLoadManager.nowLabKind: the blue normal button is hidden and the yellow cash button
	/// moves to x 510 and calls the matching *Cash_Real method. select_obj is cleared, so the later
	/// Finish* callback returns to the tab instead of reopening a slot window.
	/// </summary>
	private void FinishYellowNow()
	{
		select_obj = null;
		switch (SaveLoadManager.Instance.nowLabKind)
		{
		case "char":
			menuMng.mng_viewwindow.Init();
			select_char = SaveLoadManager.Instance.nowLabName;
			lastClickLabName = "char_" + select_char;
			menuMng.mng_viewwindow.SetBBSType("char", select_char);
			menuMng.mng_viewwindow.SetViewType("upgrade");
			menuMng.mng_viewwindow.ActiveUpgradeBlue(false, Vector3.zero);
			menuMng.mng_viewwindow.ActiveUpgradeNow(true, new Vector3(510f, 0f, 0f));
			menuMng.mng_viewwindow.SetUpgradeNow(base.gameObject, "UpgradeCharCash_Real", new Vector3(510f, 0f, 0f), "btn_big_yellow_on", true, Language.Instance.GetText(66));
			SetCharInfo(true);
			break;
		case "solidier":
			select_char = SaveLoadManager.Instance.nowLabName;
			lastClickLabName = "solidier_" + select_char;
			menuMng.mng_viewwindow.Init();
			menuMng.mng_viewwindow.SetViewType("upgrade");
			menuMng.mng_viewwindow.SetBBSType("solidier", select_char);
			menuMng.mng_viewwindow.ActiveUpgradeBlue(false, Vector3.zero);
			menuMng.mng_viewwindow.ActiveUpgradeNow(true, new Vector3(510f, 0f, 0f));
			menuMng.mng_viewwindow.SetUpgradeNow(base.gameObject, "UpgradeSolidierCash_Real", new Vector3(510f, 0f, 0f), "btn_big_yellow_on", true, Language.Instance.GetText(66));
			SetSolidierInfo(true);
			break;
		case "pet":
			select_char = SaveLoadManager.Instance.nowLabName;
			lastClickLabName = "pet_" + select_char;
			menuMng.mng_viewwindow.Init();
			menuMng.mng_viewwindow.SetViewType("upgrade");
			// Pet windows are keyed by element plus grade rather than by pet code.
			menuMng.mng_viewwindow.SetBBSType("pet", SaveLoadManager.Instance.GetPetType(select_char) + SaveLoadManager.Instance.GetPetGrade(select_char));
			menuMng.mng_viewwindow.ActiveUpgradeBlue(false, Vector3.zero);
			menuMng.mng_viewwindow.ActiveUpgradeNow(true, new Vector3(510f, 0f, 0f));
			menuMng.mng_viewwindow.SetUpgradeNow(base.gameObject, "UpgradePetCash_Real", new Vector3(510f, 0f, 0f), "btn_big_yellow_on", true, Language.Instance.GetText(66));
			SetPetInfo(true, false);
			break;
		}
	}

	/// <summary>
	/// Runs every second from Init. With a job running it shows the bottom bar and, unless the
	/// detail window is open, prices the remaining time: the next level's duration minus the
	/// seconds since labTime, converted by menuMng.GetNowCompleteCash. With no job it hides the
	/// bar.
	/// </summary>
	private void CheckDownCash()
	{
		if (SaveLoadManager.Instance.nowLabKind != string.Empty)
		{
			root_down.SetActive(true);
			// While the detail window is open its own cash check writes label_downcash; skipping
			// here also leaves the shared next_name, tempTime and nowTimeCash as the window set
			// them.
			if (!menuMng.panel_viewWindow.activeSelf)
			{
				// Example: a labTime 150 seconds before serverTime gives totalSec 150.
				totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;
				switch (SaveLoadManager.Instance.nowLabKind)
				{
				case "char":
					max_level = DataBase.Instance.charInfoList[SaveLoadManager.Instance.nowLabName].maxlevel;
					temp_level = SaveLoadManager.Instance.GetCharLevel(SaveLoadManager.Instance.nowLabName);
					next_level = temp_level + 1;
					// At max level the next key stays on the current level so the stat lookup
					// still finds a row.
					if (temp_level == max_level)
					{
						next_level = temp_level;
					}
					// Level 0 has no stat row, so the current key uses level 1.
					if (temp_level == 0)
					{
						now_name = SaveLoadManager.Instance.nowLabName + "_1";
					}
					else
					{
						now_name = SaveLoadManager.Instance.nowLabName + "_" + SaveLoadManager.Instance.GetCharLevel(SaveLoadManager.Instance.nowLabName);
					}
					next_name = SaveLoadManager.Instance.nowLabName + "_" + next_level;
					tempTime = DataBase.Instance.charStatList[next_name].time;
					break;
				case "pet":
					temp_pettype = SaveLoadManager.Instance.GetPetType(SaveLoadManager.Instance.nowLabName);
					temp_grade = SaveLoadManager.Instance.GetPetGrade(SaveLoadManager.Instance.nowLabName);
					temp_level = SaveLoadManager.Instance.GetPetLevel(SaveLoadManager.Instance.nowLabName);
					// Pet rows are keyed by element plus grade, e.g. air and lowest give
					// airlowest_3 at level 3.
					max_level = DataBase.Instance.petInfoList[temp_pettype + temp_grade].maxlevel;
					next_level = temp_level + 1;
					if (temp_level == max_level)
					{
						next_level = temp_level;
					}
					if (temp_level == 0)
					{
						now_name = temp_pettype + temp_grade + "_1";
					}
					else
					{
						now_name = temp_pettype + temp_grade + "_" + SaveLoadManager.Instance.GetPetLevel(SaveLoadManager.Instance.nowLabName);
					}
					next_name = temp_pettype + temp_grade + "_" + next_level;
					tempTime = DataBase.Instance.petStatList[next_name].time;
					break;
				case "solidier":
					max_level = DataBase.Instance.solidierInfoList[SaveLoadManager.Instance.nowLabName].maxlevel;
					temp_level = SaveLoadManager.Instance.GetSolidierLevel(SaveLoadManager.Instance.nowLabName);
					next_level = temp_level + 1;
					if (max_level == temp_level)
					{
						next_level = temp_level;
					}
					if (temp_level == 0)
					{
						now_name = SaveLoadManager.Instance.nowLabName + "_" + 1;
					}
					else
					{
						now_name = SaveLoadManager.Instance.nowLabName + "_" + SaveLoadManager.Instance.GetSolidierLevel(SaveLoadManager.Instance.nowLabName);
					}
					next_name = SaveLoadManager.Instance.nowLabName + "_" + next_level;
					totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;
					// Soldier durations come from the labtime field instead of time.
					tempTime = DataBase.Instance.solidierStatList[next_name].labtime;
					break;
				}
				// Remaining seconds, e.g. 600 - 150 = 450; no clamp is applied here, so an overdue
				// job yields a negative value.
				tempTime -= totalSec;
				nowTimeCash = menuMng.GetNowCompleteCash(tempTime);
				label_downcash.text = nowTimeCash.ToString();
			}
		}
		else
		{
			root_down.SetActive(false);
		}
	}

	/// <summary>
	/// Callback of a cash character upgrade, given the finished character key. If the lab is open,
	/// no tutorial panel shows and the player last opened this character, it reopens the upgrade
	/// window when a next level exists within the building level, or else returns to the character
	/// tab. It then refreshes slots and money and plays the completion effect on the finished slot.
	/// </summary>
	public void FinishChar(string str)
	{
		finishKind = "char";
		finishName = str;
		if (base.gameObject.activeSelf && lastClickLabName == finishKind + "_" + finishName && !menuMng.panel_tuto.activeSelf)
		{
			// Example: a current level of 4 gives num 5; the window reopens only if maxlevel is at
			// least 5 and row <name>_5 needs a lab level no higher than buildingLevel.
			int num = SaveLoadManager.Instance.GetCharLevel(finishName) + 1;
			if (DataBase.Instance.charInfoList[finishName].maxlevel >= num && DataBase.Instance.charStatList[finishName + "_" + num].lablevel <= buildingLevel)
			{
				// A slot reached through FinishYellowNow leaves select_obj null, so the tab is
				// shown instead.
				if (select_obj != null)
				{
					UpgradeChar(select_obj);
				}
				else
				{
					ChangeMenu("menu_char");
				}
			}
		}
		AudioManager.Instance.Play(76, false, "effect", 1, -1, false, 0f);
		Init_Char();
		menuMng.RefreshMoney();
		// Both effects are parented to the finished slot, found by name under root_char, so they
		// play over it.
		menuMng.fulleffect.transform.parent = root_char.transform.Find(finishName);
		menuMng.fulleffect.transform.localPosition = Vector3.zero;
		menuMng.fullbackeffect.transform.parent = menuMng.fulleffect.transform.parent;
		menuMng.fullbackeffect.transform.localPosition = Vector3.zero;
		if (base.gameObject.activeSelf)
		{
			// Stopping by name first means a second finish restarts the animation from frame 0
			// instead of running two copies.
			StopCoroutine("FullAni");
			StopCoroutine("FullBackAni");
			StartCoroutine("FullAni");
			StartCoroutine("FullBackAni");
		}
		// The bool cast uses Unity's object check, so a destroyed building component counts as
		// absent.
		if ((bool)menuMng.building_lab)
		{
			menuMng.building_lab.LabSet();
		}
		// The finished job no longer needs the cash-to-finish bar.
		root_down.SetActive(false);
	}

	/// <summary>
	/// Plays the completion sprite animation, frames bigobjeffect_0_0 through bigobjeffect_0_40,
	/// one every 0.05 s, about 2 s in all, then hides the effect.
	/// </summary>
	private IEnumerator FullAni()
	{
		menuMng.fulleffect.gameObject.SetActive(true);
		menuMng.fulleffect.spriteName = "bigobjeffect_0_0";
		fullnum = 0;
		while (true)
		{
			menuMng.fulleffect.spriteName = "bigobjeffect_0_" + fullnum;
			yield return new WaitForSeconds(0.05f);
			fullnum++;
			if (fullnum > fullmax)
			{
				menuMng.fulleffect.gameObject.SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// Shows the back glow at full alpha for 0.3 s, then lowers alpha by 0.05 every 0.02 s, roughly
	/// 20 steps or 0.4 s, and hides it once alpha reaches zero.
	/// </summary>
	private IEnumerator FullBackAni()
	{
		menuMng.fullbackeffect.gameObject.SetActive(true);
		menuMng.fullbackeffect.alpha = 1f;
		yield return new WaitForSeconds(0.3f);
		while (true)
		{
			menuMng.fullbackeffect.alpha -= 0.05f;
			yield return new WaitForSeconds(0.02f);
			if (menuMng.fullbackeffect.alpha <= 0f)
			{
				menuMng.fullbackeffect.gameObject.SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// Refreshes the four character slots from saved levels, food, piece counts and the running
	/// job. Each slot is running (time gauge, click opens FinishCharNow), at max level, upgradable
	/// (price and piece gauge, click opens UpgradeChar) or locked behind a higher lab level. The
	/// background is slot_on only when the slot is upgradable and food and pieces both suffice,
	/// slot_labing while running, otherwise slot_normal.
	/// </summary>
	public void Init_Char()
	{
		label_allcount.text = string.Empty;
		isInvokeCashCheck = false;
		for (int i = 0; i < 4; i++)
		{
			// The flags are shared fields, so each slot resets them before its checks.
			isLabBg = true;
			isStuding = false;
			temp_level = SaveLoadManager.Instance.GetCharLevel(charName[i]);
			next_level = temp_level + 1;
			// Re-sizing on each refresh keeps the image at 0.6 of its pixel size.
			item_char[i].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			item_char[i].transform.Find("img").localScale = Vector3.one * 0.6f;
			life = false;
			if (temp_level == 0)
			{
				label_char_level[i].text = Language.Instance.GetText(224);
			}
			else
			{
				label_char_level[i].text = Language.Instance.GetText(43) + " " + temp_level;
			}
			// The running slot starts with an empty gauge and text; SetCharUpgradeTime fills them
			// in.
			if (SaveLoadManager.Instance.nowLabKind == "char" && SaveLoadManager.Instance.nowLabName == charName[i])
			{
				life = true;
				isLabBg = false;
				isStuding = true;
				label_char_not[i].gameObject.SetActive(false);
				sprite_char_timeguage[i].gameObject.SetActive(true);
				sprite_char_timeguage[i].fillAmount = 0f;
				label_char_timeguage[i].text = string.Empty;
				label_char_price[i].gameObject.SetActive(false);
				label_char_level[i].text = Language.Instance.GetText(43) + " " + (temp_level == 0 ? Language.Instance.GetText(224) : temp_level.ToString());
				label_char_item[i].enabled = false;
				sprite_char_item[i].enabled = false;
				sprite_char_itemguage[i].gameObject.SetActive(false);
				sprite_char_itemback[i].gameObject.SetActive(false);
				// Clicking the running slot opens the finish-now window instead of the upgrade
				// window.
				item_char[i].GetComponent<UIButtonMessage>().target = base.gameObject;
				item_char[i].GetComponent<UIButtonMessage>().functionName = "FinishCharNow";
			}
			else
			{
				sprite_char_timeguage[i].gameObject.SetActive(false);
				// The max-level check comes first because no stat row exists past max level.
				if (DataBase.Instance.charInfoList[charName[i]].maxlevel == temp_level)
				{
					isLabBg = false;
					label_char_not[i].text = Language.Instance.GetText(116);
				}
				else if (buildingLevel >= DataBase.Instance.charStatList[charName[i] + "_" + next_level].lablevel)
				{
					life = true;
					label_char_not[i].gameObject.SetActive(false);
					item_char[i].GetComponent<UIButtonMessage>().target = base.gameObject;
					item_char[i].GetComponent<UIButtonMessage>().functionName = "UpgradeChar";
					label_char_price[i].gameObject.SetActive(true);
					label_char_price[i].text = DataBase.Instance.charStatList[charName[i] + "_" + next_level].price_food.ToString();
					// Red price and a dropped slot_on background when owned food is below the
					// price.
					if (DataBase.Instance.charStatList[charName[i] + "_" + next_level].price_food <= SaveLoadManager.Instance.GetProperty("food"))
					{
						label_char_price[i].color = Color.white;
					}
					else
					{
						isLabBg = false;
						label_char_price[i].color = Constants.COLOR_DEFAULTRED;
					}
					label_char_item[i].enabled = true;
					sprite_char_item[i].enabled = true;
					sprite_char_itemguage[i].gameObject.SetActive(true);
					sprite_char_itemback[i].gameObject.SetActive(true);
					// Pieces are counted under the slot index as the inventory key, e.g. key "2"
					// for the third slot.
					label_char_item[i].text = SaveLoadManager.Instance.GetItemInven(i.ToString()) + " / " + DataBase.Instance.charStatList[charName[i] + "_" + next_level].piece;
					sprite_char_item[i].spriteName = "piece_" + charName[i];
					sprite_char_item[i].MakePixelPerfect();
					sprite_char_item[i].transform.localScale = Vector3.one * 0.5f;
					if (SaveLoadManager.Instance.GetItemInven(i.ToString()) < DataBase.Instance.charStatList[charName[i] + "_" + next_level].piece)
					{
						label_char_item[i].color = Constants.COLOR_DEFAULTRED;
						isLabBg = false;
					}
					else
					{
						label_char_item[i].color = Color.white;
					}
					// Example: 3 owned of 12 needed gives 0.25; a row needing 0 pieces would
					// divide by zero, so the gauge is forced to 1.
					guagevalue = (float)SaveLoadManager.Instance.GetItemInven(i.ToString()) / (float)DataBase.Instance.charStatList[charName[i] + "_" + next_level].piece;
					if (DataBase.Instance.charStatList[charName[i] + "_" + next_level].piece == 0)
					{
						guagevalue = 1f;
					}
					sprite_char_itemguage[i].fillAmount = guagevalue;
					item_char[i].GetComponent<UIButtonMessage>().target = base.gameObject;
					item_char[i].GetComponent<UIButtonMessage>().functionName = "UpgradeChar";
				}
				else
				{
					isLabBg = false;
					// The X in the localized text is replaced by the lab level the next row needs.
					label_char_not[i].text = Language.Instance.GetText(124).Replace("X", DataBase.Instance.charStatList[charName[i] + "_" + next_level].lablevel.ToString());
				}
				// Shared cleanup for the max-level and locked cases: shows the reason text, hides
				// price and item widgets and clears the click function so taps do nothing.
				if (!life)
				{
					isLabBg = false;
					label_char_not[i].gameObject.SetActive(true);
					label_char_price[i].gameObject.SetActive(false);
					item_char[i].GetComponent<UIButtonMessage>().functionName = string.Empty;
					label_char_item[i].enabled = false;
					sprite_char_item[i].enabled = false;
					sprite_char_itemguage[i].gameObject.SetActive(false);
					sprite_char_itemback[i].gameObject.SetActive(false);
				}
			}
			if (isLabBg)
			{
				sprite_char_back[i].atlas = menuMng.GetAtlas("popup");
				sprite_char_back[i].spriteName = "slot_on";
			}
			else
			{
				sprite_char_back[i].atlas = menuMng.GetAtlas("popup");
				if (isStuding)
				{
					sprite_char_back[i].spriteName = "slot_labing";
				}
				else
				{
					sprite_char_back[i].spriteName = "slot_normal";
				}
			}
		}
		// The lab building on the map is refreshed as well.
		if ((bool)menuMng.building_lab)
		{
			menuMng.building_lab.LabSet();
		}
	}

	/// <summary>
	/// Updates the running character slot's gauge, its remaining time text and the bottom bar time.
	/// Without a running character job it refreshes all character slots instead.
	/// </summary>
	public void SetCharUpgradeTime()
	{
		if (SaveLoadManager.Instance.nowLabKind != "char")
		{
			Init_Char();
			return;
		}
		tempName = SaveLoadManager.Instance.nowLabName;
		temp_level = SaveLoadManager.Instance.GetCharLevel(tempName);
		next_level = temp_level + 1;
		tempTime = DataBase.Instance.charStatList[tempName + "_" + next_level].time;
		totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;
		// vartime is clamped at zero for the text, while the gauge below uses the raw elapsed
		// seconds.
		vartime = tempTime - totalSec;
		if (vartime < 0)
		{
			vartime = 0;
		}
		// A zero-length job shows a full gauge and no text, which also avoids dividing by zero
		// below.
		if (tempTime <= 0)
		{
			sprite_char_timeguage[charName_str[tempName]].fillAmount = 1f;
			label_char_timeguage[charName_str[tempName]].text = string.Empty;
			label_downtime.text = string.Empty;
			return;
		}
		tempStr = string.Empty;
		// Example: 3725 s splits into 0 days, 1 hour, 2 minutes, 5 seconds and shows hours and
		// minutes; 65 s shows 1 minute 5 seconds; 60 s shows just the minute; 0 s shows 0 seconds.
		// Each count is followed by localized text 37, 38, 39 or 40.
		days = vartime / 86400;
		hours = vartime % 86400 / 3600;
		minute = vartime % 86400 % 3600 / 60;
		second = vartime % 86400 % 3600 % 60;
		if (days > 0)
		{
			tempStr = string.Concat(tempStr, days, Language.Instance.GetText(37));
		}
		if (hours > 0)
		{
			tempStr = string.Concat(tempStr, " ", hours, Language.Instance.GetText(38));
		}
		// Minutes drop out once the time reaches a day, so 90061 s shows only days and hours.
		if (days == 0 && minute > 0)
		{
			tempStr = string.Concat(tempStr, " ", minute, Language.Instance.GetText(39));
		}
		// Seconds show only below one hour, and not when they are zero next to whole minutes.
		if (days == 0 && hours == 0 && ((minute == 0 && second >= 0) || (minute > 0 && second > 0)))
		{
			tempStr = string.Concat(tempStr, " ", second, Language.Instance.GetText(40));
		}
		// The gauge fills with elapsed over total, e.g. 150 of 600 seconds gives 0.25.
		sprite_char_timeguage[charName_str[tempName]].fillAmount = (float)totalSec / (float)tempTime;
		label_char_timeguage[charName_str[tempName]].text = tempStr;
		label_downtime.text = tempStr;
		label_downtime.MakePixelPerfect();
	}

	/// <summary>
	/// Opens the info window for the character whose view icon was tapped, showing current-level
	/// stats and the story text.
	/// </summary>
	private void ViewChar(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		select_char = g.transform.parent.name;
		lastClickLabName = "char_" + select_char;
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.SetBBSType("char", select_char);
		menuMng.mng_viewwindow.SetViewType("info");
		SetCharInfo(false);
		menuMng.mng_viewwindow.SetInfo("scroll", DataBase.Instance.GetText("charInfo_story", select_char));
	}

	/// <summary>
	/// Opens the upgrade window for a tapped character slot, with a blue button for the normal
	/// upgrade and a yellow one for the cash upgrade. At max level only the sound plays. The slot
	/// is stored in select_obj so FinishChar can reopen it.
	/// </summary>
	private void UpgradeChar(GameObject g)
	{
		AudioManager.Instance.Play(8, false, "effect", 1, -1, false, 0f);
		select_char = g.name;
		next_level = SaveLoadManager.Instance.GetCharLevel(select_char) + 1;
		if (DataBase.Instance.charInfoList[select_char].maxlevel != SaveLoadManager.Instance.GetCharLevel(select_char))
		{
			select_obj = g;
			lastClickLabName = "char_" + select_char;
			menuMng.mng_viewwindow.Init();
			menuMng.mng_viewwindow.SetBBSType("char", select_char);
			menuMng.mng_viewwindow.SetViewType("upgrade");
			// Buttons call back by method name on this object, so these names must match the
			// methods below.
			menuMng.mng_viewwindow.SetUpgradeBlue(base.gameObject, "UpgradeChar_Real", Vector3.zero, "btn_big_blue_on", true, Language.Instance.GetText(149));
			menuMng.mng_viewwindow.SetUpgradeNow(base.gameObject, "UpgradeCharCash_Real", Vector3.zero, "btn_big_yellow_on", true, Language.Instance.GetText(66));
			SetCharInfo(true);
		}
	}

	/// <summary>
	/// Opens the window for the character in the lab with only the yellow cash button, moved to x
	/// 510, to finish the job at once.
	/// </summary>
	private void FinishCharNow(GameObject g)
	{
		select_char = g.name;
		select_obj = g;
		lastClickLabName = "char_" + select_char;
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.SetBBSType("char", select_char);
		menuMng.mng_viewwindow.SetViewType("upgrade");
		menuMng.mng_viewwindow.ActiveUpgradeBlue(false, Vector3.zero);
		menuMng.mng_viewwindow.ActiveUpgradeNow(true, new Vector3(510f, 0f, 0f));
		menuMng.mng_viewwindow.SetUpgradeNow(base.gameObject, "UpgradeCharCash_Real", new Vector3(510f, 0f, 0f), "btn_big_yellow_on", true, Language.Instance.GetText(66));
		SetCharInfo(true);
	}

	/// <summary>
	/// Fills the view window for select_char. With isArrowView it shows next-level values, the food
	/// and piece cost and, below max level, an arrow with the gain over the current level, or the
	/// full value from level 0; it also starts the cash check. Without it, current-level values
	/// show. Rows 5 to 9 show range, cooldown and skill texts.
	/// </summary>
	private void SetCharInfo(bool isArrowView)
	{
		max_level = DataBase.Instance.charInfoList[select_char].maxlevel;
		temp_level = SaveLoadManager.Instance.GetCharLevel(select_char);
		next_level = temp_level + 1;
		if (temp_level == max_level)
		{
			next_level = temp_level;
		}
		if (temp_level == 0)
		{
			now_name = select_char + "_1";
			menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("charInfo_name", select_char));
		}
		else
		{
			now_name = select_char + "_" + SaveLoadManager.Instance.GetCharLevel(select_char);
			menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("charInfo_name", select_char) + " " + Language.Instance.GetText(43) + " " + temp_level);
		}
		next_name = select_char + "_" + next_level;
		menuMng.mng_viewwindow.SetSmallIcon("iller", DataBase.Instance.charInfoList[select_char].elemental);
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetBigImg("bigicon", "piece_" + select_char, 0.3f);
			// Pieces are looked up by slot index, the same key Init_Char uses.
			if (SaveLoadManager.Instance.GetItemInven(charName_str[select_char].ToString()) < DataBase.Instance.charStatList[select_char + "_" + next_level].piece)
			{
				menuMng.mng_viewwindow.SetUpgradeItem("bigicon", "piece_" + select_char, 0.4f, Constants.COLOR_DEFAULTRED, DataBase.Instance.charStatList[next_name].piece.ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetUpgradeItem("bigicon", "piece_" + select_char, 0.4f, Color.white, DataBase.Instance.charStatList[next_name].piece.ToString());
			}
			// Prices the entry once now; if it is the running job, a repeating check keeps price
			// and time live and the close button goes through PopupViewClose so that repeat is
			// cancelled.
			isInvokeCashCheck = false;
			SetCharCashCheck();
			if (SaveLoadManager.Instance.nowLabKind == "char" && SaveLoadManager.Instance.nowLabName == select_char)
			{
				isInvokeCashCheck = true;
				InvokeRepeating("SetCharCashCheck", 1f, 1f);
				menuMng.mng_viewwindow.SetBtnClose(base.gameObject, "PopupViewClose");
			}
		}
		menuMng.mng_viewwindow.SetUpgradeGold("food", DataBase.Instance.charStatList[select_char + "_" + next_level].price_food);
		menuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(1231));
		menuMng.mng_viewwindow.SetInfoIcon(0, "infoicon_hp");
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(0, DataBase.Instance.charStatList[next_name].hp.ToString());
			// At max level next_name equals now_name, so no arrow is shown.
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(0, (DataBase.Instance.charStatList[next_name].hp - DataBase.Instance.charStatList[now_name].hp).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(0, DataBase.Instance.charStatList[next_name].hp.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(0, DataBase.Instance.charStatList[now_name].hp.ToString());
		}
		// Attack type "p" shows the physical power title and icon; any other value shows the magic
		// ones.
		if (DataBase.Instance.charInfoList[select_char].attacktype == "p")
		{
			menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(1200));
			menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_power");
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(1219));
			menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_mpower");
		}
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(1, DataBase.Instance.charStatList[next_name].power.ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(1, (DataBase.Instance.charStatList[next_name].power - DataBase.Instance.charStatList[now_name].power).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(1, DataBase.Instance.charStatList[next_name].power.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(1, DataBase.Instance.charStatList[now_name].power.ToString());
		}
		menuMng.mng_viewwindow.SetInfoTitle(2, Language.Instance.GetText(1203));
		menuMng.mng_viewwindow.SetInfoIcon(2, "infoicon_attackspeed");
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(2, DataBase.Instance.charStatList[next_name].attackspeed.ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(2, (DataBase.Instance.charStatList[next_name].attackspeed - DataBase.Instance.charStatList[now_name].attackspeed).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(2, DataBase.Instance.charStatList[next_name].attackspeed.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(2, DataBase.Instance.charStatList[now_name].attackspeed.ToString());
		}
		menuMng.mng_viewwindow.SetInfoIcon(3, "infoicon_physhield");
		menuMng.mng_viewwindow.SetInfoTitle(3, Language.Instance.GetText(1204));
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(3, (DataBase.Instance.charStatList[next_name].def * 100f).ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(3, (DataBase.Instance.charStatList[next_name].def - DataBase.Instance.charStatList[now_name].def).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(3, DataBase.Instance.charStatList[next_name].def.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(3, (DataBase.Instance.charStatList[now_name].def * 100f).ToString());
		}
		menuMng.mng_viewwindow.SetInfoIcon(4, "infoicon_magicshield");
		menuMng.mng_viewwindow.SetInfoTitle(4, Language.Instance.GetText(1205));
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(4, (DataBase.Instance.charStatList[next_name].mdef * 100f).ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(4, (DataBase.Instance.charStatList[next_name].mdef - DataBase.Instance.charStatList[now_name].mdef).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(4, DataBase.Instance.charStatList[next_name].mdef.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(4, (DataBase.Instance.charStatList[now_name].mdef * 100f).ToString());
		}
		menuMng.mng_viewwindow.SetInfoIcon(5, "infoicon_attackrange");
		menuMng.mng_viewwindow.SetInfoTitle(5, Language.Instance.GetText(1201));
		menuMng.mng_viewwindow.SetInfoValue(5, DataBase.Instance.charInfoList[select_char].range.ToString());
		menuMng.mng_viewwindow.SetInfoTitle(6, Language.Instance.GetText(1230));
		menuMng.mng_viewwindow.SetInfoIcon(6, "infoicon_skilltime");
		menuMng.mng_viewwindow.SetInfoValue(6, DataBase.Instance.charStatList[now_name].cooltime.ToString());
		menuMng.mng_viewwindow.SetInfoTitle(7, Language.Instance.GetText(1234));
		menuMng.mng_viewwindow.SetInfoIcon(7, "infoicon_skill");
		menuMng.mng_viewwindow.SetInfoValue(7, string.Empty);
		menuMng.mng_viewwindow.SetInfoTitle(8, Language.Instance.GetText(1236));
		menuMng.mng_viewwindow.SetInfoIcon(8, "infoicon_skill");
		menuMng.mng_viewwindow.SetInfoValue(8, DataBase.Instance.GetText("charInfo_skill1", select_char));
		// hark gets two skill buttons, rows 7 and 8; every other character also gets row 9 with a
		// second skill text.
		if (select_char == "hark")
		{
			menuMng.mng_viewwindow.SetSkillBtn(true, true, false);
			menuMng.mng_viewwindow.SetSkillBtnInfo(0, 7, base.gameObject, "ViewCharSkill");
			menuMng.mng_viewwindow.SetSkillBtnInfo(1, 8, base.gameObject, "ViewCharSkill");
		}
		else
		{
			menuMng.mng_viewwindow.SetSkillBtn(true, true, true);
			menuMng.mng_viewwindow.SetInfoIcon(9, "infoicon_skill");
			menuMng.mng_viewwindow.SetInfoTitle(9, Language.Instance.GetText(1237));
			menuMng.mng_viewwindow.SetInfoValue(9, DataBase.Instance.GetText("charInfo_skill2", select_char));
			menuMng.mng_viewwindow.SetSkillBtnInfo(0, 7, base.gameObject, "ViewCharSkill");
			menuMng.mng_viewwindow.SetSkillBtnInfo(1, 8, base.gameObject, "ViewCharSkill");
			menuMng.mng_viewwindow.SetSkillBtnInfo(2, 9, base.gameObject, "ViewCharSkill");
		}
		menuMng.mng_viewwindow.SetBigImg("iller", "iller_char_" + select_char, 0.6f);
	}

	/// <summary>
	/// Sets tempTime to the seconds left when select_char is the running job, or to the full
	/// duration otherwise, then prices and formats it through SetPopupTime. If the window was
	/// tracking the job and it is no longer running, it closes the window instead.
	/// </summary>
	private void SetCharCashCheck()
	{
		if (SaveLoadManager.Instance.nowLabKind == "char" && SaveLoadManager.Instance.nowLabName == select_char)
		{
			totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;
			tempTime = DataBase.Instance.charStatList[next_name].time;
			tempTime -= totalSec;
			// Re-schedules itself, so it keeps ticking until the job ends or PopupViewClose
			// cancels it.
			Invoke("SetCharCashCheck", 1f);
		}
		else
		{
			tempTime = DataBase.Instance.charStatList[next_name].time;
			if (isInvokeCashCheck)
			{
				PopupViewClose();
				return;
			}
		}
		SetPopupTime();
	}

	/// <summary>
	/// Prices tempTime through menuMng.GetNowCompleteCash into nowTimeCash, shows that in the
	/// window and the bottom bar, and shows the time with the same day, hour, minute and second
	/// rules as SetCharUpgradeTime; tempTime is used unclamped here.
	/// </summary>
	private void SetPopupTime()
	{
		nowTimeCash = menuMng.GetNowCompleteCash(tempTime);
		menuMng.mng_viewwindow.SetUpgradeCash(nowTimeCash);
		label_downcash.text = nowTimeCash.ToString();
		days = tempTime / 86400;
		hours = tempTime % 86400 / 3600;
		minute = tempTime % 86400 % 3600 / 60;
		second = tempTime % 86400 % 3600 % 60;
		tempStr = string.Empty;
		if (days > 0)
		{
			tempStr = string.Concat(tempStr, days, Language.Instance.GetText(37));
		}
		if (hours > 0)
		{
			tempStr = string.Concat(tempStr, " ", hours, Language.Instance.GetText(38));
		}
		if (days == 0 && minute > 0)
		{
			tempStr = string.Concat(tempStr, " ", minute, Language.Instance.GetText(39));
		}
		if (days == 0 && hours == 0 && ((minute == 0 && second >= 0) || (minute > 0 && second > 0)))
		{
			tempStr = string.Concat(tempStr, " ", second, Language.Instance.GetText(40));
		}
		menuMng.mng_viewwindow.SetUpgradeTime(tempStr);
	}

	/// <summary>
	/// Shows the text of skill button 0, 1 or 2 for select_char; other button names change nothing.
	/// </summary>
	private void ViewCharSkill(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		if (g.name == "skillbtn_0")
		{
			menuMng.mng_viewwindow.SetSkillInfo(0, DataBase.Instance.GetText("charInfo_normalskill", select_char));
		}
		else if (g.name == "skillbtn_1")
		{
			menuMng.mng_viewwindow.SetSkillInfo(1, DataBase.Instance.GetText("charInfo_skillinfo1", select_char));
		}
		else if (g.name == "skillbtn_2")
		{
			menuMng.mng_viewwindow.SetSkillInfo(2, DataBase.Instance.GetText("charInfo_skillinfo2", select_char));
		}
	}

	/// <summary>
	/// Blue button of the character window: starts a normal timed upgrade. It refuses while any lab
	/// job runs. Food is checked before pieces: short food opens the food shop, short pieces open a
	/// popup whose confirm calls menuMng.OpenWTFItem for the piece key and count, otherwise
	/// SetCharLevelUp starts with zero cash and RefreshUpgradeChar as its callback.
	/// </summary>
	public void UpgradeChar_Real()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		if (SaveLoadManager.Instance.nowLabName != string.Empty)
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(241));
			return;
		}
		PopupViewClose();
		// Maps the key to its slot index; a key outside these four keeps the previous charnum.
		switch (select_char)
		{
		case "hark":
			charnum = 0;
			break;
		case "frank":
			charnum = 1;
			break;
		case "miho":
			charnum = 2;
			break;
		case "drain":
			charnum = 3;
			break;
		}
		next_level = SaveLoadManager.Instance.GetCharLevel(select_char) + 1;
		if (DataBase.Instance.charStatList[select_char + "_" + next_level].price_food <= SaveLoadManager.Instance.GetProperty("food"))
		{
			if (SaveLoadManager.Instance.GetItemInven(charnum.ToString()) < DataBase.Instance.charStatList[select_char + "_" + next_level].piece)
			{
				menuMng.BeforeWTF(charnum.ToString());
				menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368), menuMng.gameObject, "OpenWTFItem", charnum.ToString(), DataBase.Instance.charStatList[select_char + "_" + next_level].piece, string.Empty, 0, string.Empty, 0);
			}
			else
			{
				// Started on SaveLoadManager, so the coroutine belongs to that object rather than
				// to this panel, and Close's StopAllCoroutines does not stop it.
				SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetCharLevelUp(buildindex, false, select_char, charnum, DataBase.Instance.charStatList[select_char + "_" + next_level].price_food, 0, charnum.ToString(), DataBase.Instance.charStatList[select_char + "_" + next_level].piece, DataBase.Instance.charStatList[select_char + "_" + next_level].time, RefreshUpgradeChar));
			}
		}
		else
		{
			menuMng.OpenGoFood();
		}
	}

	/// <summary>
	/// Yellow button: upgrade with cash. For the running character it finishes the job with no
	/// food, costing only nowTimeCash. For an idle one it refuses while another job runs; otherwise
	/// short food asks to confirm a cash price of the missing food plus nowTimeCash, and enough
	/// food starts at once.
	/// </summary>
	public void UpgradeCharCash_Real()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		if (SaveLoadManager.Instance.nowLabKind == "char" && SaveLoadManager.Instance.nowLabName == select_char)
		{
			lackFood = 0;
			needFood = 0;
			UpgradeCharCash_Real_Res();
		}
		else
		{
			if (SaveLoadManager.Instance.nowLabName != string.Empty)
			{
				menuMng.OpenPopupWindow(Language.Instance.GetText(241));
				return;
			}
			next_level = SaveLoadManager.Instance.GetCharLevel(select_char) + 1;
			if (SaveLoadManager.Instance.GetProperty("food") < DataBase.Instance.charStatList[select_char + "_" + next_level].price_food)
			{
				// Example: price 500 with 320 owned gives lackFood 180 and needFood 320, so all
				// owned food is spent and 180 is bought with cash.
				lackFood = DataBase.Instance.charStatList[select_char + "_" + next_level].price_food - SaveLoadManager.Instance.GetProperty("food");
				needFood = SaveLoadManager.Instance.GetProperty("food");
				// Confirming calls UpgradeCharCash_Real_Res by name on this object.
				menuMng.OpenPopupWindow(Language.Instance.GetText(586).Replace("X", lackFood.ToString()), base.gameObject, "UpgradeCharCash_Real_Res", "cash", menuMng.GetBuyGold_Cash(lackFood) + nowTimeCash);
			}
			else
			{
				lackFood = 0;
				needFood = DataBase.Instance.charStatList[select_char + "_" + next_level].price_food;
				UpgradeCharCash_Real_Res();
			}
		}
	}

	/// <summary>
	/// Closes both windows and starts a cash level-up with needFood and with nowTimeCash plus the
	/// cash for lackFood, the same total shown in the confirmation. finishKind and finishName are
	/// set first, and FinishChar runs when the coroutine reports back.
	/// </summary>
	private void UpgradeCharCash_Real_Res()
	{
		PopupViewClose();
		menuMng.ClosePopupWindow(true);
		switch (select_char)
		{
		case "hark":
			charnum = 0;
			break;
		case "frank":
			charnum = 1;
			break;
		case "miho":
			charnum = 2;
			break;
		case "drain":
			charnum = 3;
			break;
		}
		next_level = SaveLoadManager.Instance.GetCharLevel(select_char) + 1;
		finishKind = "char";
		finishName = select_char;
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetCharLevelUp(buildindex, true, select_char, charnum, needFood, nowTimeCash + menuMng.GetBuyGold_Cash(lackFood), charnum.ToString(), DataBase.Instance.charStatList[select_char + "_" + next_level].piece, DataBase.Instance.charStatList[select_char + "_" + next_level].time, FinishChar));
	}

	/// <summary>
	/// Callback of a normal character upgrade: refreshes the slots, runs CheckDownCash at once so
	/// the bottom bar appears without waiting for the next tick, and refreshes money.
	/// </summary>
	private void RefreshUpgradeChar(string s)
	{
		Init_Char();
		CheckDownCash();
		menuMng.RefreshMoney();
	}

	/// <summary>
	/// Tab button handler: plays the tab sound and switches by the button's name.
	/// </summary>
	public void ChangeMenu(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		ChangeMenu(g.name);
	}

	/// <summary>
	/// Switches the top tab by name (menu_char, menu_pet or menu_solidier), swapping tab sprites,
	/// titles and scroll panels and refreshing that tab's slots. An unknown name keeps the current
	/// state and shows its panel again.
	/// </summary>
	public void ChangeMenu(string str)
	{
		beforestate = state;
		petmenu.SetActive(false);
		scrollpanel[beforestate].SetActive(false);
		menuout[0].GetComponent<UISprite>().spriteName = "tab_lab_char_off";
		menuout[1].GetComponent<UISprite>().spriteName = "tab_lab_pet_off";
		menuout[2].GetComponent<UISprite>().spriteName = "tab_lab_solidier_off";
		switch (str)
		{
		case "menu_char":
			state = 0;
			menuout[0].GetComponent<UISprite>().spriteName = "tab_lab_char_on";
			label_smalltitle.text = Language.Instance.GetText(290);
			label_downinfo.text = Language.Instance.GetText(540);
			label_downinfo.MakePixelPerfect();
			Init_Char();
			break;
		case "menu_pet":
			// The pet tab always opens on the air element; ChangePetMenu already fills that tab,
			// and Init_Pet below fills it again.
			ChangePetMenu("menu_air");
			state = 1;
			menuout[1].GetComponent<UISprite>().spriteName = "tab_lab_pet_on";
			petmenu.SetActive(true);
			label_smalltitle.text = Language.Instance.GetText(291);
			label_downinfo.text = Language.Instance.GetText(541);
			label_downinfo.MakePixelPerfect();
			Init_Pet();
			break;
		case "menu_solidier":
			state = 2;
			menuout[2].GetComponent<UISprite>().spriteName = "tab_lab_solidier_on";
			label_smalltitle.text = Language.Instance.GetText(292);
			label_downinfo.text = Language.Instance.GetText(542);
			label_downinfo.MakePixelPerfect();
			Init_Solidier();
			break;
		}
		scrollpanel[state].SetActive(true);
	}

	/// <summary>
	/// Hides the evolution panel and the view window, cancelling any cash checks.
	/// </summary>
	public void ViewClose()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		panel_evelo.SetActive(false);
		PopupViewClose();
	}

	/// <summary>
	/// Stops the effect coroutines, clears isFirst so the next Init registers the popup again, and
	/// hands the panel back to menuMng.
	/// </summary>
	public void Close()
	{
		StopAllCoroutines();
		isFirst = false;
		ViewClose();
		menuMng.PushPopup(base.gameObject);
		menuMng.CloseBigPanel(base.gameObject);
	}

	/// <summary>
	/// Lays out the current element tab: owned pets of that element first, then every jjuguri-grade
	/// pet, then the create slot, each 220 units right of the last. Existing slot objects are found
	/// by pet code under root_allpet and reused, new ones are cloned, and Init2 fills each one.
	/// Draw calls are rebuilt at the end because slots were reparented.
	/// </summary>
	public void Init_Pet()
	{
		isjjuguri = false;
		isInvokeCashCheck = false;
		for (int i = 0; i < 4; i++)
		{
			petindex[i] = 0;
		}
		label_allcount.text = string.Empty;
		string petType = string.Empty;
		// A petstate outside 0 to 3 leaves petType empty, so no typed pet matches.
		switch (petstate)
		{
		case 0:
			petType = "air";
			break;
		case 1:
			petType = "earth";
			break;
		case 2:
			petType = "water";
			break;
		case 3:
			petType = "fire";
			break;
		}
		foreach (KeyValuePair<string, SaveLoadManager._tagPetInven> item in SaveLoadManager.Instance.petInven)
		{
			life = false;
			if (petType != item.Value.type)
			{
				continue;
			}
			// jjuguri-grade pets are only noted in this pass and placed in the second one.
			if (item.Value.grade == "jjuguri")
			{
				isjjuguri = true;
				continue;
			}
			// Reusing an existing object keeps one slot per pet code across refreshes and tab
			// switches.
			tempObj = Utility.FindChildGameObject(root_allpet, item.Key);
			if (tempObj == null)
			{
				tempObj = UnityEngine.Object.Instantiate(prefab_pet) as GameObject;
				tempObj.name = item.Key;
			}
			tempTrans = tempObj.transform;
			tempTrans.parent = root_pet[petstate].transform;
			petname = item.Value.type + item.Value.grade;
			tempTrans.localScale = Vector3.one;
			tempTrans.localPosition = new Vector3(220 * petindex[petstate], 0f, 0f);
			Init2(petstate, item.Key, item.Value.grade);
			petindex[petstate]++;
		}
		// This pass has no element check, so jjuguri-grade pets show on every element tab, after
		// that tab's own pets.
		foreach (KeyValuePair<string, SaveLoadManager._tagPetInven> item2 in SaveLoadManager.Instance.petInven)
		{
			life = false;
			if (item2.Value.grade != "jjuguri")
			{
				continue;
			}
			tempObj = Utility.FindChildGameObject(root_allpet, item2.Key);
			if (tempObj == null)
			{
				tempObj = UnityEngine.Object.Instantiate(prefab_pet) as GameObject;
				tempObj.name = item2.Key;
			}
			tempTrans = tempObj.transform;
			tempTrans.parent = root_pet[petstate].transform;
			tempTrans.localScale = Vector3.one;
			tempTrans.localPosition = new Vector3(220 * petindex[petstate], 0f, 0f);
			petname = "jjugurijjuguri";
			Init2(petstate, item2.Key, item2.Value.grade);
			petindex[petstate]++;
		}
		// The create slot is cloned once and moved to the end of whichever tab is shown.
		if (newpetObj == null)
		{
			tempObj = UnityEngine.Object.Instantiate(prefab_pet) as GameObject;
			newpetObj = tempObj;
		}
		else
		{
			tempObj = newpetObj;
		}
		tempTrans = tempObj.transform;
		tempTrans.parent = root_pet[petstate].transform;
		tempTrans.localPosition = new Vector3(220 * petindex[petstate], 0f, 0f);
		tempTrans.localScale = Vector3.one;
		// The create slot hides gauges, items and the view icon; it shows only the create text and
		// a price.
		tempTrans.Find("timeguage_input").gameObject.SetActive(false);
		tempTrans.Find("itemimg_0").gameObject.SetActive(false);
		tempTrans.Find("itemlabel_0").gameObject.SetActive(false);
		tempTrans.Find("itemguage_input").gameObject.SetActive(false);
		tempTrans.Find("back_input").gameObject.SetActive(false);
		tempTrans.Find("icon_view").gameObject.SetActive(false);
		tempTrans.Find("label_input").Find("icon_input").GetComponent<UISprite>().spriteName = "icon_food";
		sprite_pet_img = tempTrans.Find("img").GetComponent<UISprite>();
		sprite_pet_img.spriteName = "iller_pet_create";
		sprite_pet_img.MakePixelPerfect();
		label_pet_not = tempTrans.Find("label_not").GetComponent<UILabel>();
		label_pet_level = tempTrans.Find("label_level").GetComponent<UILabel>();
		label_pet_price = tempTrans.Find("label_input").GetComponent<UILabel>();
		label_pet_level.text = Language.Instance.GetText(69);
		label_pet_not.text = Language.Instance.GetText(118);
		label_pet_not.transform.localPosition = new Vector3(0f, 0f, 0f);
		label_pet_not.transform.Find("back_not").gameObject.SetActive(false);
		tempObj.GetComponent<UIButtonMessage>().target = base.gameObject;
		tempObj.GetComponent<UIButtonMessage>().functionName = "CreateJjuguri";
		label_pet_price.gameObject.SetActive(true);
		// The price comes from the level 1 jjuguri row.
		label_pet_price.text = DataBase.Instance.petStatList["jjugurijjuguri_1"].price_food.ToString();
		if (DataBase.Instance.petStatList["jjugurijjuguri_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
		{
			label_pet_price.color = Color.white;
		}
		else
		{
			isLabBg = false;
			label_pet_price.color = Constants.COLOR_DEFAULTRED;
		}
		// Its background depends only on whether such a pet is owned, not on the price.
		if (isjjuguri)
		{
			tempTrans.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
			tempTrans.Find("back").GetComponent<UISprite>().spriteName = "slot_normal";
		}
		else
		{
			tempTrans.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
			tempTrans.Find("back").GetComponent<UISprite>().spriteName = "slot_on";
		}
		if ((bool)menuMng.building_lab)
		{
			menuMng.building_lab.LabSet();
		}
		// Reparented widgets are only redrawn correctly after the panel rebuilds its draw calls.
		GetComponent<UIPanel>().RebuildAllDrawCalls();
	}

	/// <summary>
	/// Callback of a cash pet upgrade with the finished pet code. It recomputes next_name from
	/// select_char, then, if the lab is open and the player last opened this pet, reopens the
	/// upgrade window when the next level exists within the building level, or else returns to the
	/// pet tab. It then rebuilds the tab and plays the effect on the slot named by the code in the
	/// current element tab.
	/// </summary>
	public void FinishPet(string str)
	{
		AudioManager.Instance.Play(76, false, "effect", 1, -1, false, 0f);
		finishKind = "pet";
		finishName = str;
		temp_level = SaveLoadManager.Instance.GetPetLevel(select_char);
		temp_pettype = SaveLoadManager.Instance.GetPetType(select_char);
		temp_grade = SaveLoadManager.Instance.GetPetGrade(select_char);
		max_level = DataBase.Instance.petInfoList[temp_pettype + temp_grade].maxlevel;
		next_level = temp_level + 1;
		if (temp_level == max_level)
		{
			next_level = temp_level;
		}
		next_name = temp_pettype + temp_grade + "_" + next_level;
		if (base.gameObject.activeSelf && lastClickLabName == finishKind + "_" + finishName)
		{
			int num = SaveLoadManager.Instance.GetPetLevel(finishName) + 1;
			// Pet rows are keyed by element plus grade of the finished pet, with "_<num>" for the
			// next level.
			if (DataBase.Instance.petInfoList[SaveLoadManager.Instance.GetPetType(finishName) + SaveLoadManager.Instance.GetPetGrade(finishName)].maxlevel >= num && DataBase.Instance.petStatList[SaveLoadManager.Instance.GetPetType(finishName) + SaveLoadManager.Instance.GetPetGrade(finishName) + "_" + num].lablevel <= buildingLevel)
			{
				if (select_obj != null)
				{
					UpgradePet(select_obj);
				}
				else
				{
					ChangeMenu("menu_pet");
				}
			}
		}
		Init_Pet();
		menuMng.RefreshMoney();
		// The slot is searched only under the current element tab.
		menuMng.fulleffect.transform.parent = root_pet[petstate].transform.Find(finishName);
		menuMng.fulleffect.transform.localPosition = Vector3.zero;
		menuMng.fullbackeffect.transform.parent = menuMng.fulleffect.transform.parent;
		menuMng.fullbackeffect.transform.localPosition = Vector3.zero;
		if (base.gameObject.activeSelf)
		{
			StopCoroutine("FullAni");
			StopCoroutine("FullBackAni");
			StartCoroutine("FullAni");
			StartCoroutine("FullBackAni");
		}
		if ((bool)menuMng.building_lab)
		{
			menuMng.building_lab.LabSet();
		}
		root_down.SetActive(false);
	}

	/// <summary>
	/// Updates the running pet's time gauge and text. Without a pet job it moves both effects back
	/// under menuMng.root_FullEffect and rebuilds the tab.
	/// </summary>
	public void SetPetUpgradeTime()
	{
		if (SaveLoadManager.Instance.nowLabKind != "pet")
		{
			menuMng.fulleffect.transform.parent = menuMng.root_FullEffect.transform;
			menuMng.fullbackeffect.transform.parent = menuMng.root_FullEffect.transform;
			Init_Pet();
			return;
		}
		tempCode = SaveLoadManager.Instance.nowLabName;
		tempName = SaveLoadManager.Instance.GetPetType(tempCode) + SaveLoadManager.Instance.GetPetGrade(tempCode);
		next_level = SaveLoadManager.Instance.GetPetLevel(tempCode) + 1;
		// Clamped so the stat row key still exists at max level.
		if (next_level > DataBase.Instance.petInfoList[tempName].maxlevel)
		{
			next_level = DataBase.Instance.petInfoList[tempName].maxlevel;
		}
		tempTime = DataBase.Instance.petStatList[tempName + "_" + next_level].time;
		totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;
		vartime = tempTime - totalSec;
		if (vartime < 0)
		{
			vartime = 0;
		}
		// Every element tab whose gauge Init2 has set is updated, since entries stay set after a
		// tab switch.
		for (int i = 0; i < 4; i++)
		{
			if (!(select_pet_timeguage[i] == null))
			{
				if (tempTime <= 0)
				{
					select_pet_timeguage[i].fillAmount = 1f;
					select_pet_timelabel[i].text = string.Empty;
					label_downtime.text = string.Empty;
				}
				else
				{
					select_pet_timeguage[i].fillAmount = (float)totalSec / (float)tempTime;
					tempStr = string.Empty;
					days = vartime / 86400;
					hours = vartime % 86400 / 3600;
					minute = vartime % 86400 % 3600 / 60;
					second = vartime % 86400 % 3600 % 60;
					if (days > 0)
					{
						tempStr = string.Concat(tempStr, days, Language.Instance.GetText(37));
					}
					if (hours > 0)
					{
						tempStr = string.Concat(tempStr, " ", hours, Language.Instance.GetText(38));
					}
					if (days == 0 && minute > 0)
					{
						tempStr = string.Concat(tempStr, " ", minute, Language.Instance.GetText(39));
					}
					if (days == 0 && hours == 0 && ((minute == 0 && second >= 0) || (minute > 0 && second > 0)))
					{
						tempStr = string.Concat(tempStr, " ", second, Language.Instance.GetText(40));
					}
					select_pet_timelabel[i].text = tempStr;
					label_downtime.text = tempStr;
					label_downtime.MakePixelPerfect();
				}
			}
		}
	}

	/// <summary>
	/// Fills the pet slot at tempTrans for pet code _key, whose type plus grade key is in petname,
	/// on element tab type. States: running (gauge, FinishPetNow), at max level with grade jjuguri,
	/// lowest or lower (evolution slot, EvolutionPet), at max level with any other grade (text 117,
	/// no click), locked by lab level, or upgradable (UpgradePet, with an item need unless it is
	/// the jjuguri pet). Backgrounds follow Init_Char's rules.
	/// </summary>
	private void Init2(int type, string _key, string _grade)
	{
		isLabBg = true;
		isStuding = false;
		sprite_pet_img = tempTrans.Find("img").GetComponent<UISprite>();
		sprite_pet_img.spriteName = "iller_pet_" + petname;
		sprite_pet_img.MakePixelPerfect();
		tempTrans.Find("label_input").Find("icon_input").GetComponent<UISprite>().spriteName = "icon_food";
		label_pet_not = tempTrans.Find("label_not").GetComponent<UILabel>();
		label_pet_level = tempTrans.Find("label_level").GetComponent<UILabel>();
		label_pet_price = tempTrans.Find("label_input").GetComponent<UILabel>();
		sprite_pet_view = tempTrans.Find("icon_view").GetComponent<UIButtonMessage>();
		sprite_pet_view.target = base.gameObject;
		sprite_pet_view.functionName = "ViewPet";
		temp_level = SaveLoadManager.Instance.GetPetLevel(_key);
		next_level = temp_level + 1;
		// Clamped so the stat row key exists at max level.
		if (next_level > DataBase.Instance.petInfoList[petname].maxlevel)
		{
			next_level = DataBase.Instance.petInfoList[petname].maxlevel;
		}
		// Unlike the character slots, level 0 still shows the numeric level.
		label_pet_level.text = Language.Instance.GetText(43) + " " + temp_level;
		if (SaveLoadManager.Instance.nowLabKind == "pet" && SaveLoadManager.Instance.nowLabName == _key)
		{
			life = true;
			isLabBg = false;
			isStuding = true;
			// The running slot's gauge is stored per element tab for SetPetUpgradeTime.
			select_pet_timeguage[type] = tempTrans.Find("timeguage_input").GetComponent<UISprite>();
			select_pet_timeguage[type].fillAmount = 0f;
			select_pet_timelabel[type] = select_pet_timeguage[type].transform.Find("label_time").GetComponent<UILabel>();
			select_pet_timelabel[type].text = string.Empty;
			tempTrans.Find("timeguage_input").gameObject.SetActive(true);
			label_pet_not.gameObject.SetActive(false);
			label_pet_price.gameObject.SetActive(false);
			tempTrans.gameObject.GetComponent<UIButtonMessage>().target = base.gameObject;
			tempTrans.gameObject.GetComponent<UIButtonMessage>().functionName = "FinishPetNow";
			tempTrans.Find("itemimg_0").GetComponent<UISprite>().enabled = false;
			tempTrans.Find("itemlabel_0").GetComponent<UILabel>().enabled = false;
			tempTrans.Find("itemguage_input").gameObject.SetActive(false);
			tempTrans.Find("back_input").gameObject.SetActive(false);
		}
		else
		{
			// Item widgets start hidden and are shown only by the branches that need them.
			tempTrans.Find("timeguage_input").gameObject.SetActive(false);
			tempTrans.Find("itemimg_0").GetComponent<UISprite>().enabled = false;
			tempTrans.Find("itemlabel_0").GetComponent<UILabel>().enabled = false;
			tempTrans.Find("itemguage_input").gameObject.SetActive(false);
			tempTrans.Find("back_input").gameObject.SetActive(false);
			if (DataBase.Instance.petInfoList[petname].maxlevel == temp_level)
			{
				if (_grade == "jjuguri" || _grade == "lower" || _grade == "lowest")
				{
					life = true;
					label_pet_not.gameObject.SetActive(false);
					tempTrans.gameObject.GetComponent<UIButtonMessage>().target = base.gameObject;
					tempTrans.gameObject.GetComponent<UIButtonMessage>().functionName = "EvolutionPet";
					label_pet_price.gameObject.SetActive(true);
					// For each element, the price and lab level shown come from the water row of
					// the next grade, while the item below uses the pet's own element.
					if (_grade == "jjuguri")
					{
						label_pet_price.text = DataBase.Instance.petStatList["waterlowest_1"].price_food.ToString();
						if (DataBase.Instance.petStatList["waterlowest_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
						{
							label_pet_price.color = Color.white;
						}
						else
						{
							isLabBg = false;
							label_pet_price.color = Constants.COLOR_DEFAULTRED;
						}
						if (DataBase.Instance.petStatList["waterlowest_1"].lablevel > buildingLevel)
						{
							life = false;
							label_pet_not.text = Language.Instance.GetText(124).Replace("X", DataBase.Instance.petStatList["waterlowest_1"].lablevel.ToString());
							tempTrans.GetComponent<UIButtonMessage>().functionName = string.Empty;
						}
					}
					else if (_grade == "lowest")
					{
						label_pet_price.text = DataBase.Instance.petStatList["waterlower_1"].price_food.ToString();
						if (DataBase.Instance.petStatList["waterlower_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
						{
							label_pet_price.color = Color.white;
						}
						else
						{
							isLabBg = false;
							label_pet_price.color = Constants.COLOR_DEFAULTRED;
						}
						if (DataBase.Instance.petStatList["waterlower_1"].lablevel > buildingLevel)
						{
							life = false;
							label_pet_not.text = Language.Instance.GetText(124).Replace("X", DataBase.Instance.petStatList["waterlower_1"].lablevel.ToString());
							tempTrans.GetComponent<UIButtonMessage>().functionName = string.Empty;
						}
					}
					else if (_grade == "lower")
					{
						label_pet_price.text = DataBase.Instance.petStatList["watermiddle0_1"].price_food.ToString();
						if (DataBase.Instance.petStatList["watermiddle0_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
						{
							label_pet_price.color = Color.white;
						}
						else
						{
							isLabBg = false;
							label_pet_price.color = Constants.COLOR_DEFAULTRED;
						}
						if (DataBase.Instance.petStatList["watermiddle0_1"].lablevel > buildingLevel)
						{
							life = false;
							label_pet_not.text = Language.Instance.GetText(124).Replace("X", DataBase.Instance.petStatList["watermiddle0_1"].lablevel.ToString());
							tempTrans.GetComponent<UIButtonMessage>().functionName = string.Empty;
						}
					}
					// Builds the next form's key, e.g. tab 1 with grade lowest gives earthlower
					// and row earthlower_1.
					switch (type)
					{
					case 0:
						tempStr = "air";
						break;
					case 3:
						tempStr = "fire";
						break;
					case 2:
						tempStr = "water";
						break;
					case 1:
						tempStr = "earth";
						break;
					}
					switch (_grade)
					{
					case "jjuguri":
						tempStr += "lowest";
						break;
					case "lowest":
						tempStr += "lower";
						break;
					case "lower":
						tempStr += "middle0";
						break;
					}
					tempStr2 = tempStr + "_1";
					tempTrans.Find("itemimg_0").GetComponent<UISprite>().enabled = true;
					tempTrans.Find("itemlabel_0").GetComponent<UILabel>().enabled = true;
					tempTrans.Find("itemguage_input").gameObject.SetActive(true);
					tempTrans.Find("back_input").gameObject.SetActive(true);
					tempTrans.Find("itemimg_0").GetComponent<UISprite>().spriteName = DataBase.Instance.petInfoList[tempStr].itemname;
					tempTrans.Find("itemimg_0").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("itemimg_0").localScale = Vector3.one * 0.5f;
					// Label text is "<owned> / <needed>".
					tempTrans.Find("itemlabel_0").GetComponent<UILabel>().text = SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[tempStr].itemname) + " / " + DataBase.Instance.petStatList[tempStr2].itemcount;
					if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[tempStr].itemname) < DataBase.Instance.petStatList[tempStr2].itemcount)
					{
						tempTrans.Find("itemlabel_0").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
						isLabBg = false;
					}
					else
					{
						tempTrans.Find("itemlabel_0").GetComponent<UILabel>().color = Color.white;
					}
					// Example: 4 owned of 8 needed gives 0.5; a row needing 0 items forces 1.
					guagevalue = (float)SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[tempStr].itemname) / (float)DataBase.Instance.petStatList[tempStr2].itemcount;
					if (DataBase.Instance.petStatList[tempStr2].itemcount == 0)
					{
						guagevalue = 1f;
					}
					tempTrans.Find("itemguage_input").GetComponent<UISprite>().fillAmount = guagevalue;
				}
				else
				{
					// A maxed pet of a grade with no next form cannot be clicked.
					life = false;
					isLabBg = false;
					label_pet_not.text = Language.Instance.GetText(117);
					tempTrans.GetComponent<UIButtonMessage>().functionName = string.Empty;
				}
			}
			else if (DataBase.Instance.petStatList[petname + "_" + next_level].lablevel > buildingLevel)
			{
				isLabBg = false;
				label_pet_not.text = Language.Instance.GetText(124).Replace("X", DataBase.Instance.petStatList[petname + "_" + next_level].lablevel.ToString());
			}
			else
			{
				life = true;
				label_pet_not.gameObject.SetActive(false);
				tempTrans.gameObject.GetComponent<UIButtonMessage>().target = base.gameObject;
				tempTrans.gameObject.GetComponent<UIButtonMessage>().functionName = "UpgradePet";
				label_pet_price.gameObject.SetActive(true);
				label_pet_price.text = DataBase.Instance.petStatList[petname + "_" + next_level].price_food.ToString();
				if (DataBase.Instance.petStatList[petname + "_" + next_level].price_food <= SaveLoadManager.Instance.GetProperty("food"))
				{
					label_pet_price.color = Color.white;
				}
				else
				{
					label_pet_price.color = Constants.COLOR_DEFAULTRED;
					isLabBg = false;
				}
				// The jjuguri pet's upgrade needs no item, so its item widgets stay hidden.
				if (!(petname == "jjugurijjuguri"))
				{
					tempTrans.Find("itemimg_0").GetComponent<UISprite>().enabled = true;
					tempTrans.Find("itemlabel_0").GetComponent<UILabel>().enabled = true;
					tempTrans.Find("itemguage_input").gameObject.SetActive(true);
					tempTrans.Find("back_input").gameObject.SetActive(true);
					tempTrans.Find("itemimg_0").GetComponent<UISprite>().spriteName = DataBase.Instance.petInfoList[petname].itemname;
					tempTrans.Find("itemimg_0").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("itemimg_0").localScale = Vector3.one * 0.5f;
					tempTrans.Find("itemlabel_0").GetComponent<UILabel>().text = SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[petname].itemname) + " / " + DataBase.Instance.petStatList[petname + "_" + next_level].itemcount;
					if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[petname].itemname) < DataBase.Instance.petStatList[petname + "_" + next_level].itemcount)
					{
						tempTrans.Find("itemlabel_0").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
						isLabBg = false;
					}
					else
					{
						tempTrans.Find("itemlabel_0").GetComponent<UILabel>().color = Color.white;
					}
					guagevalue = (float)SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[petname].itemname) / (float)DataBase.Instance.petStatList[petname + "_" + next_level].itemcount;
					if (DataBase.Instance.petStatList[petname + "_" + next_level].itemcount == 0)
					{
						guagevalue = 1f;
					}
					tempTrans.Find("itemguage_input").GetComponent<UISprite>().fillAmount = guagevalue;
				}
			}
			// Shared cleanup for the locked and non-evolvable cases: shows the reason text, hides
			// the price and clears the click.
			if (!life)
			{
				isLabBg = false;
				label_pet_not.gameObject.SetActive(true);
				label_pet_price.gameObject.SetActive(false);
				tempTrans.GetComponent<UIButtonMessage>().functionName = string.Empty;
			}
		}
		if (isLabBg)
		{
			tempTrans.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
			tempTrans.Find("back").GetComponent<UISprite>().spriteName = "slot_on";
		}
		else
		{
			tempTrans.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
			if (isStuding)
			{
				tempTrans.Find("back").GetComponent<UISprite>().spriteName = "slot_labing";
			}
			else
			{
				tempTrans.Find("back").GetComponent<UISprite>().spriteName = "slot_normal";
			}
		}
	}

	/// <summary>
	/// Create slot handler: refuses when a jjugurijjuguri pet is owned, opens the food shop when
	/// food is short, otherwise starts SaveLoadManager.CreatePet with RefreshUpgradePet as its
	/// callback.
	/// </summary>
	private void CreateJjuguri()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		if (SaveLoadManager.Instance.isHavePet("jjugurijjuguri"))
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(317));
		}
		else if (DataBase.Instance.petStatList["jjugurijjuguri_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
		{
			SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.CreatePet(RefreshUpgradePet));
		}
		else
		{
			menuMng.OpenGoFood();
		}
	}

	/// <summary>
	/// Callback after a normal pet upgrade, a creation or an evolution, given a pet code. If the
	/// effects sit on that pet's slot they move back under menuMng.fulleffectParent; then the
	/// bottom bar is checked and the current element tab rebuilt through ChangePetMenu.
	/// </summary>
	private void RefreshUpgradePet(string code)
	{
		if (menuMng.fulleffect.transform.parent.name == code)
		{
			menuMng.fulleffect.transform.parent = menuMng.fulleffectParent;
			menuMng.fullbackeffect.transform.parent = menuMng.fulleffectParent;
		}
		CheckDownCash();
		string petType = string.Empty;
		switch (petstate)
		{
		case 0:
			petType = "air";
			break;
		case 2:
			petType = "water";
			break;
		case 1:
			petType = "earth";
			break;
		case 3:
			petType = "fire";
			break;
		}
		// Rebuilding through ChangePetMenu also re-anchors the effect when a finished pet is on
		// this tab.
		ChangePetMenu("menu_" + petType);
		menuMng.RefreshMoney();
	}

	/// <summary>
	/// Info window for a tapped pet view icon; the story key uses temp_pettype and temp_grade,
	/// which SetPetInfo sets just before.
	/// </summary>
	private void ViewPet(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		menuMng.mng_viewwindow.Init();
		// The tapped object is the view icon, so the pet code is its parent's name.
		select_char = g.transform.parent.name;
		lastClickLabName = "pet_" + select_char;
		menuMng.mng_viewwindow.SetBBSType("pet", SaveLoadManager.Instance.GetPetType(select_char) + SaveLoadManager.Instance.GetPetGrade(select_char));
		menuMng.mng_viewwindow.SetViewType("info");
		SetPetInfo(false, false);
		menuMng.mng_viewwindow.SetInfo("scroll", DataBase.Instance.GetText("petInfo_story", temp_pettype + temp_grade));
	}

	/// <summary>
	/// Upgrade window for a tapped pet slot. next_name is computed before the max-level check
	/// because UpgradePet_Real later reads it. At max level no window opens.
	/// </summary>
	private void UpgradePet(GameObject g)
	{
		AudioManager.Instance.Play(8, false, "effect", 1, -1, false, 0f);
		select_char = g.name;
		temp_level = SaveLoadManager.Instance.GetPetLevel(select_char);
		temp_pettype = SaveLoadManager.Instance.GetPetType(select_char);
		temp_grade = SaveLoadManager.Instance.GetPetGrade(select_char);
		max_level = DataBase.Instance.petInfoList[temp_pettype + temp_grade].maxlevel;
		next_level = temp_level + 1;
		if (temp_level == max_level)
		{
			next_level = temp_level;
		}
		next_name = temp_pettype + temp_grade + "_" + next_level;
		if (DataBase.Instance.petInfoList[SaveLoadManager.Instance.GetPetType(select_char) + SaveLoadManager.Instance.GetPetGrade(select_char)].maxlevel != SaveLoadManager.Instance.GetPetLevel(select_char))
		{
			select_obj = g;
			lastClickLabName = "pet_" + select_char;
			menuMng.mng_viewwindow.Init();
			menuMng.mng_viewwindow.SetBBSType("pet", SaveLoadManager.Instance.GetPetType(select_char) + SaveLoadManager.Instance.GetPetGrade(select_char));
			menuMng.mng_viewwindow.SetViewType("upgrade");
			menuMng.mng_viewwindow.SetUpgradeBlue(base.gameObject, "UpgradePet_Real", Vector3.zero, "btn_big_blue_on", true, Language.Instance.GetText(149));
			menuMng.mng_viewwindow.SetUpgradeNow(base.gameObject, "UpgradePetCash_Real", Vector3.zero, "btn_big_yellow_on", true, Language.Instance.GetText(66));
			SetPetInfo(true, false);
		}
	}

	/// <summary>
	/// Opens the window for the pet in the lab with only the yellow cash button, moved to x 510.
	/// </summary>
	private void FinishPetNow(GameObject g)
	{
		select_char = g.name;
		select_obj = g;
		lastClickLabName = "pet_" + select_char;
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.SetViewType("upgrade");
		menuMng.mng_viewwindow.SetBBSType("pet", SaveLoadManager.Instance.GetPetType(select_char) + SaveLoadManager.Instance.GetPetGrade(select_char));
		menuMng.mng_viewwindow.ActiveUpgradeBlue(false, Vector3.zero);
		menuMng.mng_viewwindow.ActiveUpgradeNow(true, new Vector3(510f, 0f, 0f));
		menuMng.mng_viewwindow.SetUpgradeNow(base.gameObject, "UpgradePetCash_Real", new Vector3(510f, 0f, 0f), "btn_big_yellow_on", true, Language.Instance.GetText(66));
		SetPetInfo(true, false);
	}

	/// <summary>
	/// Fills the view window for the pet in select_char, or, with isEvolution, for the evolution
	/// target already in temp_pettype and temp_grade at level 1 with level 0 as its base, so arrows
	/// show full values. isArrowView adds food and item cost, next-level values with gain arrows
	/// and the cash check, as in SetCharInfo. Rows: power, attack speed, range, attack name, skill
	/// name.
	/// </summary>
	private void SetPetInfo(bool isArrowView, bool isEvolution)
	{
		isUpgradeInfo = isArrowView;
		if (isEvolution)
		{
			// In evolution mode max_level keeps whatever value it last held.
			temp_level = 0;
			next_level = 1;
		}
		else
		{
			temp_pettype = SaveLoadManager.Instance.GetPetType(select_char);
			temp_grade = SaveLoadManager.Instance.GetPetGrade(select_char);
			temp_level = SaveLoadManager.Instance.GetPetLevel(select_char);
			max_level = DataBase.Instance.petInfoList[temp_pettype + temp_grade].maxlevel;
			next_level = temp_level + 1;
			if (temp_level == max_level)
			{
				next_level = temp_level;
			}
		}
		if (temp_level == 0)
		{
			now_name = temp_pettype + temp_grade + "_1";
			menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("petInfo_title", temp_pettype + temp_grade));
		}
		else
		{
			now_name = temp_pettype + temp_grade + "_" + SaveLoadManager.Instance.GetPetLevel(select_char);
			menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("petInfo_title", temp_pettype + temp_grade) + " " + Language.Instance.GetText(43) + " " + temp_level);
		}
		next_name = temp_pettype + temp_grade + "_" + next_level;
		// The jjuguri pet gets no element icon.
		if (temp_grade != "jjuguri")
		{
			menuMng.mng_viewwindow.SetSmallIcon("iller", DataBase.Instance.petInfoList[temp_pettype + temp_grade].elemental);
		}
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetUpgradeGold("food", DataBase.Instance.petStatList[temp_pettype + temp_grade + "_" + next_level].price_food);
			if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname) < DataBase.Instance.petStatList[temp_pettype + temp_grade + "_" + next_level].itemcount)
			{
				menuMng.mng_viewwindow.SetUpgradeItem("bigicon", DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname, 0.4f, Constants.COLOR_DEFAULTRED, DataBase.Instance.petStatList[temp_pettype + temp_grade + "_" + next_level].itemcount.ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetUpgradeItem("bigicon", DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname, 0.4f, Color.white, DataBase.Instance.petStatList[temp_pettype + temp_grade + "_" + next_level].itemcount.ToString());
			}
			isInvokeCashCheck = false;
			SetPetCashCheck();
			if (SaveLoadManager.Instance.nowLabKind == "pet" && SaveLoadManager.Instance.nowLabName == select_char)
			{
				isInvokeCashCheck = true;
				InvokeRepeating("SetPetCashCheck", 1f, 1f);
				menuMng.mng_viewwindow.SetBtnClose(base.gameObject, "PopupViewClose");
			}
		}
		if (DataBase.Instance.petInfoList[temp_pettype + temp_grade].attackType == "p")
		{
			menuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(1200));
			menuMng.mng_viewwindow.SetInfoIcon(0, "infoicon_power");
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(1219));
			menuMng.mng_viewwindow.SetInfoIcon(0, "infoicon_mpower");
		}
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(0, DataBase.Instance.petStatList[next_name].power.ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(0, (DataBase.Instance.petStatList[next_name].power - DataBase.Instance.petStatList[now_name].power).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(0, DataBase.Instance.petStatList[next_name].power.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(0, DataBase.Instance.petStatList[now_name].power.ToString());
		}
		menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(1203));
		menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_attackspeed");
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(1, DataBase.Instance.petStatList[next_name].attackspeed.ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(1, (DataBase.Instance.petStatList[next_name].attackspeed - DataBase.Instance.petStatList[now_name].attackspeed).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(1, DataBase.Instance.petStatList[next_name].attackspeed.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(1, DataBase.Instance.petStatList[now_name].attackspeed.ToString());
		}
		menuMng.mng_viewwindow.SetInfoTitle(2, Language.Instance.GetText(161));
		menuMng.mng_viewwindow.SetInfoIcon(2, "infoicon_attackrange");
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(2, DataBase.Instance.petStatList[next_name].range.ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(2, (DataBase.Instance.petStatList[next_name].range - DataBase.Instance.petStatList[now_name].range).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(2, DataBase.Instance.petStatList[next_name].range.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(2, DataBase.Instance.petStatList[now_name].range.ToString());
		}
		menuMng.mng_viewwindow.SetInfoTitle(3, Language.Instance.GetText(1234));
		menuMng.mng_viewwindow.SetInfoIcon(3, "infoicon_skill");
		menuMng.mng_viewwindow.SetInfoValue(3, DataBase.Instance.GetText("petInfo_attackname", temp_pettype + temp_grade));
		menuMng.mng_viewwindow.SetInfoTitle(4, Language.Instance.GetText(1235));
		menuMng.mng_viewwindow.SetInfoIcon(4, "infoicon_skill");
		menuMng.mng_viewwindow.SetInfoValue(4, DataBase.Instance.GetText("petInfo_skillname", temp_pettype + temp_grade));
		menuMng.mng_viewwindow.SetSkillBtn(true, true, false);
		menuMng.mng_viewwindow.SetSkillBtnInfo(0, 3, base.gameObject, "ViewPetSkill");
		menuMng.mng_viewwindow.SetSkillBtnInfo(1, 4, base.gameObject, "ViewPetSkill");
		menuMng.mng_viewwindow.SetBigImg("iller", "iller_pet_" + temp_pettype + temp_grade, 1f);
	}

	/// <summary>
	/// Same as SetCharCashCheck, reading the pet duration from row next_name.
	/// </summary>
	private void SetPetCashCheck()
	{
		if (SaveLoadManager.Instance.nowLabKind == "pet" && SaveLoadManager.Instance.nowLabName == select_char)
		{
			totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;
			tempTime = DataBase.Instance.petStatList[next_name].time;
			tempTime -= totalSec;
			Invoke("SetPetCashCheck", 1f);
		}
		else
		{
			tempTime = DataBase.Instance.petStatList[next_name].time;
			if (isInvokeCashCheck)
			{
				PopupViewClose();
				return;
			}
		}
		SetPopupTime();
	}

	/// <summary>
	/// Cancels the cash checks scheduled by name, then closes the view window; the window's close
	/// button uses it while a job is tracked.
	/// </summary>
	public void PopupViewClose()
	{
		CancelInvoke("SetPetCashCheck");
		CancelInvoke("SetCharCashCheck");
		CancelInvoke("SetScrollCashCheck");
		CancelInvoke("SetSolidierCashCheck");
		menuMng.mng_viewwindow.Close();
	}

	/// <summary>
	/// Fills a pet skill text, replacing its placeholders with the current or next row's values
	/// depending on isUpgradeInfo. Example: attackper 0.5 turns A into 0.5 and Z into 50.
	/// </summary>
	private void ViewPetSkill(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		if (g.name == "skillbtn_0")
		{
			tempStr = DataBase.Instance.GetText("petInfo_attackstory", temp_pettype + temp_grade);
			tempStr = tempStr.Replace("A", DataBase.Instance.petStatList[(!isUpgradeInfo) ? now_name : next_name].attackper.ToString());
			tempStr = tempStr.Replace("Z", (DataBase.Instance.petStatList[(!isUpgradeInfo) ? now_name : next_name].attackper * 100f).ToString());
			menuMng.mng_viewwindow.SetSkillInfo(0, tempStr);
		}
		else
		{
			tempStr = DataBase.Instance.GetText("petInfo_skillstory", temp_pettype + temp_grade);
			// SP1 does not contain S1, so replacing S1 first leaves the SP1 placeholder intact;
			// the same holds for S2 and SP2.
			tempStr = tempStr.Replace("S1", DataBase.Instance.petStatList[(!isUpgradeInfo) ? now_name : next_name].skillper.ToString());
			tempStr = tempStr.Replace("SP1", (DataBase.Instance.petStatList[(!isUpgradeInfo) ? now_name : next_name].skillper * 100f).ToString());
			tempStr = tempStr.Replace("S2", DataBase.Instance.petStatList[(!isUpgradeInfo) ? now_name : next_name].skillper2.ToString());
			tempStr = tempStr.Replace("SP2", (DataBase.Instance.petStatList[(!isUpgradeInfo) ? now_name : next_name].skillper2 * 100f).ToString());
			menuMng.mng_viewwindow.SetSkillInfo(1, tempStr);
		}
	}

	/// <summary>
	/// Blue button of the pet window: a normal upgrade using next_name from UpgradePet. It refuses
	/// while a job runs, checks food first and then items, skipping the item check for the jjuguri
	/// pet, and starts SetPetLevelUp with zero cash and RefreshUpgradePet as its callback.
	/// </summary>
	private void UpgradePet_Real()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		if (SaveLoadManager.Instance.nowLabName != string.Empty)
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(241));
			return;
		}
		PopupViewClose();
		if (DataBase.Instance.petStatList[next_name].price_food <= SaveLoadManager.Instance.GetProperty("food"))
		{
			if (temp_pettype + temp_grade == "jjugurijjuguri" || (temp_pettype + temp_grade != "jjugurijjuguri" && SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname.ToString()) >= DataBase.Instance.petStatList[next_name].itemcount))
			{
				SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetPetLevelUp(buildindex, false, select_char, DataBase.Instance.petStatList[next_name].price_food, 0, DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname.ToString(), DataBase.Instance.petStatList[next_name].itemcount, DataBase.Instance.petStatList[next_name].time, RefreshUpgradePet));
			}
			else
			{
				menuMng.BeforeWTF(DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname.ToString());
				menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368), menuMng.gameObject, "OpenWTFItem", DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname.ToString(), DataBase.Instance.petStatList[next_name].itemcount, string.Empty, 0, string.Empty, 0);
			}
		}
		else
		{
			menuMng.OpenGoFood();
		}
	}

	/// <summary>
	/// Yellow button for pets, following UpgradeCharCash_Real. It first recomputes level and
	/// next_name from select_char so the cost rows match that pet whatever the shared fields held.
	/// </summary>
	private void UpgradePetCash_Real()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		temp_level = SaveLoadManager.Instance.GetPetLevel(select_char);
		temp_pettype = SaveLoadManager.Instance.GetPetType(select_char);
		temp_grade = SaveLoadManager.Instance.GetPetGrade(select_char);
		max_level = DataBase.Instance.petInfoList[temp_pettype + temp_grade].maxlevel;
		next_level = temp_level + 1;
		if (temp_level == max_level)
		{
			next_level = temp_level;
		}
		next_name = temp_pettype + temp_grade + "_" + next_level;
		if (SaveLoadManager.Instance.nowLabKind == "pet" && SaveLoadManager.Instance.nowLabName == select_char)
		{
			lackFood = 0;
			needFood = 0;
			UpgradePetCash_Real_Res();
		}
		else
		{
			if (SaveLoadManager.Instance.nowLabName != string.Empty)
			{
				menuMng.OpenPopupWindow(Language.Instance.GetText(241));
				return;
			}
			if (SaveLoadManager.Instance.GetProperty("food") < DataBase.Instance.petStatList[next_name].price_food)
			{
				lackFood = DataBase.Instance.petStatList[next_name].price_food - SaveLoadManager.Instance.GetProperty("food");
				needFood = SaveLoadManager.Instance.GetProperty("food");
				// Confirming calls UpgradePetCash_Real_Res by name; the total is the cash for the
				// missing food plus nowTimeCash.
				menuMng.OpenPopupWindow(Language.Instance.GetText(586).Replace("X", lackFood.ToString()), base.gameObject, "UpgradePetCash_Real_Res", "cash", menuMng.GetBuyGold_Cash(lackFood) + nowTimeCash);
			}
			else
			{
				lackFood = 0;
				needFood = DataBase.Instance.petStatList[next_name].price_food;
				UpgradePetCash_Real_Res();
			}
		}
	}

	/// <summary>
	/// Closes the windows, recomputes next_name again and starts a cash pet level-up with FinishPet
	/// as its callback, after setting finishKind and finishName.
	/// </summary>
	private void UpgradePetCash_Real_Res()
	{
		PopupViewClose();
		menuMng.ClosePopupWindow(true);
		temp_level = SaveLoadManager.Instance.GetPetLevel(select_char);
		temp_pettype = SaveLoadManager.Instance.GetPetType(select_char);
		temp_grade = SaveLoadManager.Instance.GetPetGrade(select_char);
		max_level = DataBase.Instance.petInfoList[temp_pettype + temp_grade].maxlevel;
		next_level = temp_level + 1;
		if (temp_level == max_level)
		{
			next_level = temp_level;
		}
		next_name = temp_pettype + temp_grade + "_" + next_level;
		finishKind = "pet";
		finishName = select_char;
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetPetLevelUp(buildindex, true, select_char, needFood, nowTimeCash + menuMng.GetBuyGold_Cash(lackFood), DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname.ToString(), DataBase.Instance.petStatList[next_name].itemcount, DataBase.Instance.petStatList[next_name].time, FinishPet));
	}

	/// <summary>
	/// Element tab button handler; switches by the button's name.
	/// </summary>
	public void ChangePetMenu(GameObject g)
	{
		ChangePetMenu(g.name);
	}

	/// <summary>
	/// Switches the element tab by name, then rebuilds it with Init_Pet. If a pet job finished last
	/// and its slot is on this tab, the effects move onto that slot. An unknown name keeps
	/// petstate.
	/// </summary>
	public void ChangePetMenu(string str)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		petbeforestate = petstate;
		for (int i = 0; i < root_pet.Length; i++)
		{
			root_pet[i].SetActive(false);
		}
		petmenuout[0].GetComponent<UISprite>().spriteName = "tab_elemental_air_off";
		petmenuout[1].GetComponent<UISprite>().spriteName = "tab_elemental_earth_off";
		petmenuout[2].GetComponent<UISprite>().spriteName = "tab_elemental_water_off";
		petmenuout[3].GetComponent<UISprite>().spriteName = "tab_elemental_fire_off";
		switch (str)
		{
		case "menu_air":
			petmenuout[0].GetComponent<UISprite>().spriteName = "tab_elemental_air_on";
			petstate = 0;
			break;
		case "menu_earth":
			petmenuout[1].GetComponent<UISprite>().spriteName = "tab_elemental_earth_on";
			petstate = 1;
			break;
		case "menu_water":
			petmenuout[2].GetComponent<UISprite>().spriteName = "tab_elemental_water_on";
			petstate = 2;
			break;
		case "menu_fire":
			petmenuout[3].GetComponent<UISprite>().spriteName = "tab_elemental_fire_on";
			petstate = 3;
			break;
		}
		root_pet[petstate].SetActive(true);
		if (finishKind == "pet" && root_pet[petstate].transform.Find(finishName) != null)
		{
			menuMng.fulleffect.transform.parent = root_pet[petstate].transform.Find(finishName);
			menuMng.fulleffect.transform.localPosition = Vector3.zero;
			menuMng.fullbackeffect.transform.parent = menuMng.fulleffect.transform.parent;
			menuMng.fullbackeffect.transform.localPosition = Vector3.zero;
		}
		Init_Pet();
	}

	/// <summary>
	/// Evolution slot handler. A pet equipped in either equip slot cannot evolve; a popup titled
	/// from buildinfoList["myzip"] leads to menuMng.OpenMyZip2 instead. Otherwise the evolution
	/// panel opens with one option per next form, each with food price and item gauge: four
	/// elements for jjuguri, the lower form for lowest, middle0 and middle1 for lower. Other grades
	/// show no options.
	/// </summary>
	private void EvolutionPet(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		select_char = g.name;
		select_obj = g;
		if (SaveLoadManager.Instance.GetEquipPet(0) == select_char || SaveLoadManager.Instance.GetEquipPet(1) == select_char)
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(242), DataBase.Instance.buildinfoList["myzip"].title, menuMng.gameObject, "OpenMyZip2");
			return;
		}
		panel_evelo.SetActive(true);
		temp_grade = SaveLoadManager.Instance.GetPetGrade(select_char);
		temp_pettype = SaveLoadManager.Instance.GetPetType(select_char);
		for (int i = 0; i < 4; i++)
		{
			// All options start hidden and their targets cleared, so stale options from an earlier
			// pet cannot be chosen.
			item_evelo[i].SetActive(false);
			evoluStr[i] = string.Empty;
		}
		switch (temp_grade)
		{
		case "jjuguri":
		{
			for (int k = 0; k < 4; k++)
			{
				item_evelo[k].SetActive(true);
			}
			// Four options sit 240 units apart from x 280 to 1000; one option sits at 640, two at
			// 480 and 800.
			item_evelo[0].transform.localPosition = new Vector3(280f, -360f, 0f);
			item_evelo[1].transform.localPosition = new Vector3(520f, -360f, 0f);
			item_evelo[2].transform.localPosition = new Vector3(760f, -360f, 0f);
			item_evelo[3].transform.localPosition = new Vector3(1000f, -360f, 0f);
			sprite_evelo_img[0].spriteName = "iller_pet_airlowest";
			sprite_evelo_img[1].spriteName = "iller_pet_earthlowest";
			sprite_evelo_img[2].spriteName = "iller_pet_waterlowest";
			sprite_evelo_img[3].spriteName = "iller_pet_firelowest";
			label_evelo_price[0].text = DataBase.Instance.petStatList["airlowest_1"].price_food.ToString();
			if (DataBase.Instance.petStatList["airlowest_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
			{
				label_evelo_price[0].color = Color.white;
			}
			else
			{
				label_evelo_price[0].color = Constants.COLOR_DEFAULTRED;
			}
			label_evelo_price[1].text = DataBase.Instance.petStatList["earthlowest_1"].price_food.ToString();
			if (DataBase.Instance.petStatList["earthlowest_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
			{
				label_evelo_price[1].color = Color.white;
			}
			else
			{
				label_evelo_price[1].color = Constants.COLOR_DEFAULTRED;
			}
			label_evelo_price[2].text = DataBase.Instance.petStatList["waterlowest_1"].price_food.ToString();
			if (DataBase.Instance.petStatList["waterlowest_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
			{
				label_evelo_price[2].color = Color.white;
			}
			else
			{
				label_evelo_price[2].color = Constants.COLOR_DEFAULTRED;
			}
			label_evelo_price[3].text = DataBase.Instance.petStatList["firelowest_1"].price_food.ToString();
			if (DataBase.Instance.petStatList["firelowest_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
			{
				label_evelo_price[3].color = Color.white;
			}
			else
			{
				label_evelo_price[3].color = Constants.COLOR_DEFAULTRED;
			}
			EvolutionPet_ItemSet(0, "airlowest");
			EvolutionPet_ItemSet(1, "earthlowest");
			EvolutionPet_ItemSet(2, "waterlowest");
			EvolutionPet_ItemSet(3, "firelowest");
			// Joined with an underscore so ViewEvolutionPet can split type and grade back apart.
			evoluStr[0] = "air_lowest";
			evoluStr[1] = "earth_lowest";
			evoluStr[2] = "water_lowest";
			evoluStr[3] = "fire_lowest";
			break;
		}
		case "lowest":
		{
			item_evelo[0].SetActive(true);
			item_evelo[0].transform.localPosition = new Vector3(640f, -360f, 0f);
			sprite_evelo_img[0].spriteName = "iller_pet_" + temp_pettype + "lower";
			label_evelo_price[0].text = DataBase.Instance.petStatList[temp_pettype + "lower_1"].price_food.ToString();
			if (DataBase.Instance.petStatList[temp_pettype + "lower_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
			{
				label_evelo_price[0].color = Color.white;
			}
			else
			{
				label_evelo_price[0].color = Constants.COLOR_DEFAULTRED;
			}
			EvolutionPet_ItemSet(0, temp_pettype + "lower");
			evoluStr[0] = temp_pettype + "_lower";
			break;
		}
		case "lower":
		{
			item_evelo[0].SetActive(true);
			item_evelo[1].SetActive(true);
			item_evelo[0].transform.localPosition = new Vector3(480f, -360f, 0f);
			item_evelo[1].transform.localPosition = new Vector3(800f, -360f, 0f);
			sprite_evelo_img[0].spriteName = "iller_pet_" + temp_pettype + "middle0";
			sprite_evelo_img[1].spriteName = "iller_pet_" + temp_pettype + "middle1";
			label_evelo_price[0].text = DataBase.Instance.petStatList[temp_pettype + "middle0_1"].price_food.ToString();
			if (DataBase.Instance.petStatList[temp_pettype + "middle0_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
			{
				label_evelo_price[0].color = Color.white;
			}
			else
			{
				label_evelo_price[0].color = Constants.COLOR_DEFAULTRED;
			}
			label_evelo_price[1].text = DataBase.Instance.petStatList[temp_pettype + "middle1_1"].price_food.ToString();
			if (DataBase.Instance.petStatList[temp_pettype + "middle1_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
			{
				label_evelo_price[1].color = Color.white;
			}
			else
			{
				label_evelo_price[1].color = Constants.COLOR_DEFAULTRED;
			}
			EvolutionPet_ItemSet(0, temp_pettype + "middle0");
			EvolutionPet_ItemSet(1, temp_pettype + "middle1");
			evoluStr[0] = temp_pettype + "_middle0";
			evoluStr[1] = temp_pettype + "_middle1";
			break;
		}
		}
	}

	/// <summary>
	/// Shows the item need of evolution option index for target key tempNextName, read from its
	/// level 1 row, with the same red text and ratio gauge as the slots.
	/// </summary>
	private void EvolutionPet_ItemSet(int index, string tempNextName)
	{
		sprite_evelo_item[index].spriteName = DataBase.Instance.petInfoList[tempNextName].itemname;
		sprite_evelo_item[index].MakePixelPerfect();
		sprite_evelo_item[index].transform.localScale = Vector3.one * 0.5f;
		label_evelo_item[index].text = SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[tempNextName].itemname) + " / " + DataBase.Instance.petStatList[tempNextName + "_1"].itemcount;
		if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[tempNextName].itemname) < DataBase.Instance.petStatList[tempNextName + "_1"].itemcount)
		{
			label_evelo_item[index].color = Constants.COLOR_DEFAULTRED;
			isLabBg = false;
		}
		else
		{
			label_evelo_item[index].color = Color.white;
		}
		guagevalue = (float)SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[tempNextName].itemname) / (float)DataBase.Instance.petStatList[tempNextName + "_1"].itemcount;
		if (DataBase.Instance.petStatList[tempNextName + "_1"].itemcount == 0)
		{
			guagevalue = 1f;
		}
		sprite_evelo_itemguage[index].fillAmount = guagevalue;
	}

	/// <summary>
	/// Option tap: derives the target element and grade from the pet's grade and the option name
	/// back_img0 to back_img3, then checks the target is not owned and that food and items suffice.
	/// On success petstate moves to the target element so later refreshes show the new pet, and the
	/// window opens with only the blue button, which calls EvolutionPet_Real2.
	/// </summary>
	private void EvolutionPet_Real(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		panel_evelo.SetActive(false);
		temp_grade = SaveLoadManager.Instance.GetPetGrade(select_char);
		switch (temp_grade)
		{
		case "jjuguri":
			if (g.name == "back_img0")
			{
				temp_pettype = "air";
			}
			if (g.name == "back_img1")
			{
				temp_pettype = "earth";
			}
			if (g.name == "back_img2")
			{
				temp_pettype = "water";
			}
			if (g.name == "back_img3")
			{
				temp_pettype = "fire";
			}
			temp_grade = "lowest";
			break;
		// lowest keeps temp_pettype, which EvolutionPet set to the pet's own element.
		case "lowest":
			temp_grade = "lower";
			break;
		case "lower":
			if (g.name == "back_img0")
			{
				temp_grade = "middle0";
			}
			else
			{
				temp_grade = "middle1";
			}
			break;
		}
		// The target's level 1 row supplies price, item count and duration.
		next_name = temp_pettype + temp_grade + "_1";
		if (SaveLoadManager.Instance.isHavePet(temp_pettype + temp_grade))
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(317));
		}
		else if (DataBase.Instance.petStatList[next_name].price_food <= SaveLoadManager.Instance.GetProperty("food"))
		{
			if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname.ToString()) >= DataBase.Instance.petStatList[next_name].itemcount)
			{
				// petstate follows the target element so RefreshUpgradePet rebuilds that tab.
				switch (temp_pettype)
				{
				case "air":
					petstate = 0;
					break;
				case "water":
					petstate = 2;
					break;
				case "fire":
					petstate = 3;
					break;
				case "earth":
					petstate = 1;
					break;
				}
				menuMng.mng_viewwindow.Init();
				menuMng.mng_viewwindow.SetBBSType("pet", temp_pettype + temp_grade);
				menuMng.mng_viewwindow.SetViewType("upgrade");
				menuMng.mng_viewwindow.ActiveUpgradeBlue(true, Vector3.zero);
				menuMng.mng_viewwindow.ActiveUpgradeNow(false, Vector3.zero);
				menuMng.mng_viewwindow.SetUpgradeBlue(base.gameObject, "EvolutionPet_Real2", Vector3.zero, "btn_big_blue_on", true, Language.Instance.GetText(149));
				SetPetInfo(true, true);
			}
			else
			{
				menuMng.BeforeWTF(DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname.ToString());
				menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368), menuMng.gameObject, "OpenWTFItem", DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname.ToString(), DataBase.Instance.petStatList[next_name].itemcount, string.Empty, 0, string.Empty, 0);
			}
		}
		else
		{
			menuMng.OpenGoFood();
		}
	}

	/// <summary>
	/// Refuses while a job runs; otherwise starts SaveLoadManager.SetPetEvolution for select_char
	/// toward temp_pettype and temp_grade, with item and duration from row next_name and
	/// RefreshUpgradePet as the callback.
	/// </summary>
	private void EvolutionPet_Real2()
	{
		if (SaveLoadManager.Instance.nowLabName != string.Empty)
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(241));
			return;
		}
		PopupViewClose();
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetPetEvolution(buildindex, select_char, temp_pettype, temp_grade, DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname.ToString(), DataBase.Instance.petStatList[next_name].itemcount, DataBase.Instance.petStatList[next_name].time, RefreshUpgradePet));
	}

	/// <summary>
	/// Info window for an evolution option. The characters after the first eight of the parent's
	/// name parse as the option index into evoluStr; beforeName is the pet's current row and
	/// nextEvolName the target's level 1 row.
	/// </summary>
	private void ViewEvolutionPet(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		menuMng.mng_viewwindow.Init();
		lastClickLabName = "pet_" + select_char;
		arr = evoluStr[int.Parse(g.transform.parent.name.Substring(8))].Split('_');
		temp_pettype = arr[0];
		temp_grade = arr[1];
		beforeName = SaveLoadManager.Instance.petInven[select_char].type + SaveLoadManager.Instance.petInven[select_char].grade + "_" + SaveLoadManager.Instance.petInven[select_char].level;
		nextEvolName = arr[0] + arr[1] + "_1";
		menuMng.mng_viewwindow.SetBBSType("pet", arr[0] + arr[1]);
		menuMng.mng_viewwindow.SetViewType("info");
		SetEvolutionPetInfo(false);
		menuMng.mng_viewwindow.SetInfo("scroll", DataBase.Instance.GetText("petInfo_story", temp_pettype + temp_grade));
	}

	/// <summary>
	/// Fills the window with the evolution target's level 1 stats. With isArrowView it adds cost
	/// and arrows showing the change from beforeName, or the full value when the pet is at level 0;
	/// ViewEvolutionPet passes false, so no arrows show from there.
	/// </summary>
	private void SetEvolutionPetInfo(bool isArrowView)
	{
		isUpgradeInfo = isArrowView;
		temp_level = SaveLoadManager.Instance.GetPetLevel(select_char);
		max_level = DataBase.Instance.petInfoList[temp_pettype + temp_grade].maxlevel;
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("petInfo_title", temp_pettype + temp_grade) + " " + Language.Instance.GetText(43) + " " + 1);
		menuMng.mng_viewwindow.SetSmallIcon("iller", DataBase.Instance.petInfoList[temp_pettype + temp_grade].elemental);
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetUpgradeGold("food", DataBase.Instance.petStatList[nextEvolName].price_food);
			if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname) < DataBase.Instance.petStatList[nextEvolName].itemcount)
			{
				menuMng.mng_viewwindow.SetUpgradeItem("bigicon", DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname, 0.4f, Constants.COLOR_DEFAULTRED, DataBase.Instance.petStatList[nextEvolName].itemcount.ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetUpgradeItem("bigicon", DataBase.Instance.petInfoList[temp_pettype + temp_grade].itemname, 0.4f, Color.white, DataBase.Instance.petStatList[nextEvolName].itemcount.ToString());
			}
			isInvokeCashCheck = false;
			SetPetCashCheck();
			if (SaveLoadManager.Instance.nowLabKind == "pet" && SaveLoadManager.Instance.nowLabName == select_char)
			{
				isInvokeCashCheck = true;
				InvokeRepeating("SetPetCashCheck", 1f, 1f);
				menuMng.mng_viewwindow.SetBtnClose(base.gameObject, "PopupViewClose");
			}
		}
		if (DataBase.Instance.petInfoList[temp_pettype + temp_grade].attackType == "p")
		{
			menuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(1200));
			menuMng.mng_viewwindow.SetInfoIcon(0, "infoicon_power");
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(1219));
			menuMng.mng_viewwindow.SetInfoIcon(0, "infoicon_mpower");
		}
		menuMng.mng_viewwindow.SetInfoValue(0, DataBase.Instance.petStatList[nextEvolName].power.ToString());
		if (isArrowView)
		{
			if (temp_level > 0)
			{
				menuMng.mng_viewwindow.SetInfoArrow(0, (DataBase.Instance.petStatList[nextEvolName].power - DataBase.Instance.petStatList[beforeName].power).ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetInfoArrow(0, DataBase.Instance.petStatList[nextEvolName].power.ToString());
			}
		}
		menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(1203));
		menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_attackspeed");
		menuMng.mng_viewwindow.SetInfoValue(1, DataBase.Instance.petStatList[nextEvolName].attackspeed.ToString());
		if (isArrowView)
		{
			if (temp_level > 0)
			{
				menuMng.mng_viewwindow.SetInfoArrow(1, (DataBase.Instance.petStatList[nextEvolName].attackspeed - DataBase.Instance.petStatList[beforeName].attackspeed).ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetInfoArrow(1, DataBase.Instance.petStatList[nextEvolName].attackspeed.ToString());
			}
		}
		menuMng.mng_viewwindow.SetInfoTitle(2, Language.Instance.GetText(161));
		menuMng.mng_viewwindow.SetInfoIcon(2, "infoicon_attackrange");
		menuMng.mng_viewwindow.SetInfoValue(2, DataBase.Instance.petStatList[nextEvolName].range.ToString());
		if (isArrowView)
		{
			if (temp_level > 0)
			{
				menuMng.mng_viewwindow.SetInfoArrow(2, (DataBase.Instance.petStatList[nextEvolName].range - DataBase.Instance.petStatList[beforeName].range).ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetInfoArrow(2, DataBase.Instance.petStatList[nextEvolName].range.ToString());
			}
		}
		menuMng.mng_viewwindow.SetInfoTitle(3, Language.Instance.GetText(1234));
		menuMng.mng_viewwindow.SetInfoIcon(3, "infoicon_skill");
		menuMng.mng_viewwindow.SetInfoValue(3, DataBase.Instance.GetText("petInfo_attackname", temp_pettype + temp_grade));
		menuMng.mng_viewwindow.SetInfoTitle(4, Language.Instance.GetText(1235));
		menuMng.mng_viewwindow.SetInfoIcon(4, "infoicon_skill");
		menuMng.mng_viewwindow.SetInfoValue(4, DataBase.Instance.GetText("petInfo_skillname", temp_pettype + temp_grade));
		menuMng.mng_viewwindow.SetSkillBtn(true, true, false);
		menuMng.mng_viewwindow.SetSkillBtnInfo(0, 3, base.gameObject, "ViewEvolPetSkill");
		menuMng.mng_viewwindow.SetSkillBtnInfo(1, 4, base.gameObject, "ViewEvolPetSkill");
		menuMng.mng_viewwindow.SetBigImg("iller", "iller_pet_" + temp_pettype + temp_grade, 1f);
	}

	/// <summary>
	/// Like ViewPetSkill, but always reads the evolution target's level 1 row.
	/// </summary>
	private void ViewEvolPetSkill(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		if (g.name == "skillbtn_0")
		{
			tempStr = DataBase.Instance.GetText("petInfo_attackstory", temp_pettype + temp_grade);
			tempStr = tempStr.Replace("A", DataBase.Instance.petStatList[nextEvolName].attackper.ToString());
			tempStr = tempStr.Replace("Z", (DataBase.Instance.petStatList[nextEvolName].attackper * 100f).ToString());
			menuMng.mng_viewwindow.SetSkillInfo(0, tempStr);
		}
		else
		{
			tempStr = DataBase.Instance.GetText("petInfo_skillstory", temp_pettype + temp_grade);
			tempStr = tempStr.Replace("S1", DataBase.Instance.petStatList[nextEvolName].skillper.ToString());
			tempStr = tempStr.Replace("SP1", (DataBase.Instance.petStatList[nextEvolName].skillper * 100f).ToString());
			tempStr = tempStr.Replace("S2", DataBase.Instance.petStatList[nextEvolName].skillper2.ToString());
			tempStr = tempStr.Replace("SP2", (DataBase.Instance.petStatList[nextEvolName].skillper2 * 100f).ToString());
			menuMng.mng_viewwindow.SetSkillInfo(1, tempStr);
		}
	}

	/// <summary>
	/// Refreshes the eight soldier slots with the same states and backgrounds as Init_Char, placing
	/// them 220 units apart. Item needs come from the soldier's itemname and each row's itemcount
	/// instead of pieces, and hidden widgets are deactivated rather than disabled.
	/// </summary>
	public void Init_Solidier()
	{
		isInvokeCashCheck = false;
		label_allcount.text = string.Empty;
		index = 0;
		for (int i = 0; i < 8; i++)
		{
			isLabBg = true;
			isStuding = false;
			temp_level = SaveLoadManager.Instance.GetSolidierLevel(solName[i]);
			next_level = temp_level + 1;
			// Clamped so the next row key exists at max level.
			if (next_level > DataBase.Instance.solidierInfoList[solName[i]].maxlevel)
			{
				next_level = DataBase.Instance.solidierInfoList[solName[i]].maxlevel;
			}
			item_solidier[i].transform.localPosition = new Vector3(220 * index, 0f, 0f);
			item_solidier[i].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			index++;
			life = false;
			if (temp_level == 0)
			{
				label_sol_level[i].text = Language.Instance.GetText(224);
			}
			else
			{
				label_sol_level[i].text = Language.Instance.GetText(43) + " " + temp_level;
			}
			if (SaveLoadManager.Instance.nowLabKind == "solidier" && SaveLoadManager.Instance.nowLabName == solName[i])
			{
				// The running slot keeps its FinishSolidierNow click, since the !life cleanup
				// below runs only in the other branch.
				life = false;
				isLabBg = false;
				isStuding = true;
				sprite_sol_timeguage[i].gameObject.SetActive(true);
				sprite_sol_timeguage[i].fillAmount = 0f;
				label_sol_timeguage[i].text = string.Empty;
				label_sol_not[i].gameObject.SetActive(false);
				label_sol_price[i].gameObject.SetActive(false);
				label_sol_item[i].gameObject.SetActive(false);
				sprite_sol_item[i].gameObject.SetActive(false);
				sprite_sol_itemguage[i].gameObject.SetActive(false);
				sprite_sol_itemback[i].gameObject.SetActive(false);
				item_solidier[i].GetComponent<UIButtonMessage>().target = base.gameObject;
				item_solidier[i].GetComponent<UIButtonMessage>().functionName = "FinishSolidierNow";
			}
			else
			{
				sprite_sol_timeguage[i].gameObject.SetActive(false);
				if (DataBase.Instance.solidierInfoList[solName[i]].maxlevel == temp_level)
				{
					isLabBg = false;
					label_sol_not[i].text = Language.Instance.GetText(116);
				}
				else if (buildingLevel >= DataBase.Instance.solidierStatList[solName[i] + "_" + next_level].lablevel)
				{
					life = true;
					label_sol_not[i].gameObject.SetActive(false);
					label_sol_price[i].gameObject.SetActive(true);
					label_sol_price[i].text = DataBase.Instance.solidierStatList[solName[i] + "_" + next_level].price_food.ToString();
					if (DataBase.Instance.solidierStatList[solName[i] + "_" + next_level].price_food <= SaveLoadManager.Instance.GetProperty("food"))
					{
						label_sol_price[i].color = Color.white;
					}
					else
					{
						label_sol_price[i].color = Constants.COLOR_DEFAULTRED;
						isLabBg = false;
					}
					label_sol_item[i].gameObject.SetActive(true);
					sprite_sol_item[i].gameObject.SetActive(true);
					sprite_sol_itemguage[i].gameObject.SetActive(true);
					sprite_sol_itemback[i].gameObject.SetActive(true);
					label_sol_item[i].text = SaveLoadManager.Instance.GetItemInven(DataBase.Instance.solidierInfoList[solName[i]].itemname) + " / " + DataBase.Instance.solidierStatList[solName[i] + "_" + next_level].itemcount;
					sprite_sol_item[i].spriteName = DataBase.Instance.solidierInfoList[solName[i]].itemname;
					sprite_sol_item[i].MakePixelPerfect();
					sprite_sol_item[i].transform.localScale = Vector3.one * 0.5f;
					if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.solidierInfoList[solName[i]].itemname) < DataBase.Instance.solidierStatList[solName[i] + "_" + next_level].itemcount)
					{
						label_sol_item[i].color = Constants.COLOR_DEFAULTRED;
						isLabBg = false;
					}
					else
					{
						label_sol_item[i].color = Color.white;
					}
					// Example: 6 owned of 10 needed gives 0.6; a row needing 0 items forces 1.
					guagevalue = (float)SaveLoadManager.Instance.GetItemInven(DataBase.Instance.solidierInfoList[solName[i]].itemname) / (float)DataBase.Instance.solidierStatList[solName[i] + "_" + next_level].itemcount;
					if (DataBase.Instance.solidierStatList[solName[i] + "_" + next_level].itemcount == 0)
					{
						guagevalue = 1f;
					}
					sprite_sol_itemguage[i].fillAmount = guagevalue;
					item_solidier[i].GetComponent<UIButtonMessage>().target = base.gameObject;
					item_solidier[i].GetComponent<UIButtonMessage>().functionName = "UpgradeSolidier";
				}
				else
				{
					isLabBg = false;
					label_sol_not[i].text = Language.Instance.GetText(124).Replace("X", DataBase.Instance.solidierStatList[solName[i] + "_" + next_level].lablevel.ToString());
				}
				// Shared cleanup for the max-level and locked cases, as in Init_Char.
				if (!life)
				{
					isLabBg = false;
					label_sol_not[i].gameObject.SetActive(true);
					label_sol_price[i].gameObject.SetActive(false);
					item_solidier[i].GetComponent<UIButtonMessage>().functionName = string.Empty;
					label_sol_item[i].gameObject.SetActive(false);
					sprite_sol_item[i].gameObject.SetActive(false);
					sprite_sol_itemguage[i].gameObject.SetActive(false);
					sprite_sol_itemback[i].gameObject.SetActive(false);
				}
			}
			if (isLabBg)
			{
				sprite_sol_back[i].atlas = menuMng.GetAtlas("popup");
				sprite_sol_back[i].spriteName = "slot_on";
			}
			else
			{
				sprite_sol_back[i].atlas = menuMng.GetAtlas("popup");
				if (isStuding)
				{
					sprite_sol_back[i].spriteName = "slot_labing";
				}
				else
				{
					sprite_sol_back[i].spriteName = "slot_normal";
				}
			}
		}
		if ((bool)menuMng.building_lab)
		{
			menuMng.building_lab.LabSet();
		}
	}

	/// <summary>
	/// Updates the running soldier's gauge and time text like SetCharUpgradeTime, reading labtime;
	/// a zero-length job still gets text, which with vartime clamped to 0 is 0 seconds.
	/// </summary>
	public void SetSolidierUpgradeTime()
	{
		if (SaveLoadManager.Instance.nowLabKind != "solidier")
		{
			Init_Solidier();
			return;
		}
		tempName = SaveLoadManager.Instance.nowLabName;
		temp_level = SaveLoadManager.Instance.GetSolidierLevel(tempName);
		next_level = temp_level + 1;
		if (next_level > DataBase.Instance.solidierInfoList[tempName].maxlevel)
		{
			next_level = DataBase.Instance.solidierInfoList[tempName].maxlevel;
		}
		tempTime = DataBase.Instance.solidierStatList[tempName + "_" + next_level].labtime;
		totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;
		vartime = tempTime - totalSec;
		if (vartime < 0)
		{
			vartime = 0;
		}
		if (tempTime <= 0)
		{
			sprite_sol_timeguage[solName_str[tempName]].fillAmount = 1f;
		}
		else
		{
			sprite_sol_timeguage[solName_str[tempName]].fillAmount = (float)totalSec / (float)tempTime;
		}
		tempStr = string.Empty;
		days = vartime / 86400;
		hours = vartime % 86400 / 3600;
		minute = vartime % 86400 % 3600 / 60;
		second = vartime % 86400 % 3600 % 60;
		if (days > 0)
		{
			tempStr = string.Concat(tempStr, days, Language.Instance.GetText(37));
		}
		if (hours > 0)
		{
			tempStr = string.Concat(tempStr, " ", hours, Language.Instance.GetText(38));
		}
		if (days == 0 && minute > 0)
		{
			tempStr = string.Concat(tempStr, " ", minute, Language.Instance.GetText(39));
		}
		if (days == 0 && hours == 0 && ((minute == 0 && second >= 0) || (minute > 0 && second > 0)))
		{
			tempStr = string.Concat(tempStr, " ", second, Language.Instance.GetText(40));
		}
		label_sol_timeguage[solName_str[tempName]].text = tempStr;
		label_downtime.text = tempStr;
		label_downtime.MakePixelPerfect();
	}

	/// <summary>
	/// Callback of a cash soldier upgrade, following FinishChar: reopens the next upgrade window or
	/// the soldier tab when the player last opened this soldier, then refreshes slots and money and
	/// plays the effect on the slot found by name under root_solidier.
	/// </summary>
	public void FinishSolidier(string str)
	{
		AudioManager.Instance.Play(76, false, "effect", 1, -1, false, 0f);
		finishKind = "solidier";
		finishName = str;
		if (base.gameObject.activeSelf && lastClickLabName == finishKind + "_" + finishName && !menuMng.panel_tuto.activeSelf)
		{
			int num = SaveLoadManager.Instance.GetSolidierLevel(finishName) + 1;
			if (DataBase.Instance.solidierInfoList[finishName].maxlevel >= num && DataBase.Instance.solidierStatList[finishName + "_" + num].lablevel <= buildingLevel)
			{
				if (select_obj != null)
				{
					UpgradeSolidier(select_obj);
				}
				else
				{
					ChangeMenu("menu_solidier");
				}
			}
		}
		Init_Solidier();
		menuMng.RefreshMoney();
		menuMng.fulleffect.transform.parent = root_solidier.transform.Find(finishName);
		menuMng.fulleffect.transform.localPosition = Vector3.zero;
		menuMng.fullbackeffect.transform.parent = menuMng.fulleffect.transform.parent;
		menuMng.fullbackeffect.transform.localPosition = Vector3.zero;
		if (base.gameObject.activeSelf)
		{
			StartCoroutine("FullAni");
			StartCoroutine("FullBackAni");
		}
		if ((bool)menuMng.building_lab)
		{
			menuMng.building_lab.LabSet();
		}
		root_down.SetActive(false);
	}

	/// <summary>
	/// Info window for a tapped soldier view icon, with current-level stats and the soldier info
	/// text.
	/// </summary>
	private void ViewSolidier(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		select_char = g.transform.parent.name;
		lastClickLabName = "solidier_" + select_char;
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.SetViewType("info");
		menuMng.mng_viewwindow.SetBBSType("solidier", select_char);
		SetSolidierInfo(false);
		menuMng.mng_viewwindow.SetInfo("scroll", DataBase.Instance.GetText("solidierInfo_info", select_char));
	}

	/// <summary>
	/// Upgrade window for a tapped soldier slot. It refuses with text 46 when
	/// SaveLoadManager.FindBarrackWaitList reports the soldier; at max level no window opens.
	/// </summary>
	private void UpgradeSolidier(GameObject g)
	{
		AudioManager.Instance.Play(8, false, "effect", 1, -1, false, 0f);
		if (SaveLoadManager.Instance.FindBarrackWaitList(g.name))
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(46));
			return;
		}
		select_char = g.name;
		next_level = SaveLoadManager.Instance.GetSolidierLevel(select_char) + 1;
		if (next_level > DataBase.Instance.solidierInfoList[select_char].maxlevel)
		{
			next_level = DataBase.Instance.solidierInfoList[select_char].maxlevel;
		}
		if (DataBase.Instance.solidierInfoList[select_char].maxlevel != SaveLoadManager.Instance.GetSolidierLevel(select_char))
		{
			menuMng.mng_viewwindow.Init();
			menuMng.mng_viewwindow.SetViewType("upgrade");
			select_obj = g;
			lastClickLabName = "solidier_" + select_char;
			menuMng.mng_viewwindow.SetBBSType("solidier", select_char);
			menuMng.mng_viewwindow.SetUpgradeBlue(base.gameObject, "UpgradeSolidier_Real", Vector3.zero, "btn_big_blue_on", true, Language.Instance.GetText(149));
			menuMng.mng_viewwindow.SetUpgradeNow(base.gameObject, "UpgradeSolidierCash_Real", Vector3.zero, "btn_big_yellow_on", true, Language.Instance.GetText(66));
			SetSolidierInfo(true);
		}
	}

	/// <summary>
	/// Opens the window for the soldier in the lab with only the yellow cash button, moved to x
	/// 510.
	/// </summary>
	private void FinishSolidierNow(GameObject g)
	{
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.SetViewType("upgrade");
		select_char = g.name;
		select_obj = g;
		lastClickLabName = "solidier_" + select_char;
		menuMng.mng_viewwindow.SetBBSType("solidier", select_char);
		menuMng.mng_viewwindow.ActiveUpgradeBlue(false, Vector3.zero);
		menuMng.mng_viewwindow.ActiveUpgradeNow(true, new Vector3(510f, 0f, 0f));
		menuMng.mng_viewwindow.SetUpgradeNow(base.gameObject, "UpgradeSolidierCash_Real", new Vector3(510f, 0f, 0f), "btn_big_yellow_on", true, Language.Instance.GetText(66));
		SetSolidierInfo(true);
	}

	/// <summary>
	/// Fills the view window for select_char as SetCharInfo does for stats in rows 0 to 6, adding
	/// move speed. Row 7 gets the world battle title, row 8 the target text chosen from wbtype, row
	/// 9 the raw wbattri text, and rows from 11 the equipped rune socket lines.
	/// </summary>
	private void SetSolidierInfo(bool isArrowView)
	{
		max_level = DataBase.Instance.solidierInfoList[select_char].maxlevel;
		temp_level = SaveLoadManager.Instance.GetSolidierLevel(select_char);
		next_level = temp_level + 1;
		if (max_level == temp_level)
		{
			next_level = temp_level;
		}
		if (temp_level == 0)
		{
			now_name = select_char + "_" + 1;
			menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("solidierInfo_title", select_char));
		}
		else
		{
			now_name = select_char + "_" + SaveLoadManager.Instance.GetSolidierLevel(select_char);
			menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("solidierInfo_title", select_char) + " " + Language.Instance.GetText(43) + " " + temp_level);
		}
		next_name = select_char + "_" + next_level;
		menuMng.mng_viewwindow.SetSmallIcon("iller", DataBase.Instance.solidierInfoList[select_char].elemental);
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetUpgradeGold("food", DataBase.Instance.solidierStatList[next_name].price_food);
			if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.solidierInfoList[select_char].itemname) < DataBase.Instance.solidierStatList[select_char + "_" + next_level].itemcount)
			{
				menuMng.mng_viewwindow.SetUpgradeItem("bigicon", DataBase.Instance.solidierInfoList[select_char].itemname, 0.4f, Constants.COLOR_DEFAULTRED, DataBase.Instance.solidierStatList[select_char + "_" + next_level].itemcount.ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetUpgradeItem("bigicon", DataBase.Instance.solidierInfoList[select_char].itemname, 0.4f, Color.white, DataBase.Instance.solidierStatList[select_char + "_" + next_level].itemcount.ToString());
			}
			isInvokeCashCheck = false;
			SetSolidierCashCheck();
			if (SaveLoadManager.Instance.nowLabKind == "solidier" && SaveLoadManager.Instance.nowLabName == select_char)
			{
				isInvokeCashCheck = true;
				InvokeRepeating("SetSolidierCashCheck", 1f, 1f);
				menuMng.mng_viewwindow.SetBtnClose(base.gameObject, "PopupViewClose");
			}
		}
		menuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(1231));
		menuMng.mng_viewwindow.SetInfoIcon(0, "infoicon_hp");
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(0, DataBase.Instance.solidierStatList[next_name].hp.ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(0, (DataBase.Instance.solidierStatList[next_name].hp - DataBase.Instance.solidierStatList[now_name].hp).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(0, DataBase.Instance.solidierStatList[next_name].hp.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(0, DataBase.Instance.solidierStatList[now_name].hp.ToString());
		}
		if (DataBase.Instance.solidierInfoList[select_char].attacktype == "p")
		{
			menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(1200));
			menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_power");
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(1219));
			menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_mpower");
		}
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(1, DataBase.Instance.solidierStatList[next_name].power.ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(1, (DataBase.Instance.solidierStatList[next_name].power - DataBase.Instance.solidierStatList[now_name].power).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(1, DataBase.Instance.solidierStatList[next_name].power.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(1, DataBase.Instance.solidierStatList[now_name].power.ToString());
		}
		menuMng.mng_viewwindow.SetInfoTitle(2, Language.Instance.GetText(1203));
		menuMng.mng_viewwindow.SetInfoIcon(2, "infoicon_attackspeed");
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(2, DataBase.Instance.solidierStatList[next_name].attackspeed.ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(2, (DataBase.Instance.solidierStatList[next_name].attackspeed - DataBase.Instance.solidierStatList[now_name].attackspeed).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(2, DataBase.Instance.solidierStatList[next_name].attackspeed.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(2, DataBase.Instance.solidierStatList[now_name].attackspeed.ToString());
		}
		menuMng.mng_viewwindow.SetInfoIcon(3, "infoicon_physhield");
		menuMng.mng_viewwindow.SetInfoTitle(3, Language.Instance.GetText(1204));
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(3, (DataBase.Instance.solidierStatList[next_name].def * 100f).ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(3, (DataBase.Instance.solidierStatList[next_name].def - DataBase.Instance.solidierStatList[now_name].def).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(3, DataBase.Instance.solidierStatList[next_name].def.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(3, (DataBase.Instance.solidierStatList[now_name].def * 100f).ToString());
		}
		menuMng.mng_viewwindow.SetInfoIcon(4, "infoicon_magicshield");
		menuMng.mng_viewwindow.SetInfoTitle(4, Language.Instance.GetText(1205));
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(4, (DataBase.Instance.solidierStatList[next_name].mdef * 100f).ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(4, (DataBase.Instance.solidierStatList[next_name].mdef - DataBase.Instance.solidierStatList[now_name].mdef).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(4, DataBase.Instance.solidierStatList[next_name].mdef.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(4, (DataBase.Instance.solidierStatList[now_name].mdef * 100f).ToString());
		}
		menuMng.mng_viewwindow.SetInfoTitle(5, Language.Instance.GetText(161));
		menuMng.mng_viewwindow.SetInfoIcon(5, "infoicon_attackrange");
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(5, DataBase.Instance.solidierStatList[next_name].range.ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(5, (DataBase.Instance.solidierStatList[next_name].range - DataBase.Instance.solidierStatList[now_name].range).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(5, DataBase.Instance.solidierStatList[next_name].range.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(5, DataBase.Instance.solidierStatList[now_name].range.ToString());
		}
		menuMng.mng_viewwindow.SetInfoTitle(6, Language.Instance.GetText(1202));
		menuMng.mng_viewwindow.SetInfoIcon(6, "infoicon_movespeed");
		if (isArrowView)
		{
			menuMng.mng_viewwindow.SetInfoValue(6, DataBase.Instance.solidierStatList[next_name].movespeed.ToString());
			if (temp_level != max_level)
			{
				if (temp_level > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(6, (DataBase.Instance.solidierStatList[next_name].movespeed - DataBase.Instance.solidierStatList[now_name].movespeed).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(6, DataBase.Instance.solidierStatList[next_name].movespeed.ToString());
				}
			}
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue(6, DataBase.Instance.solidierStatList[now_name].movespeed.ToString());
		}
		menuMng.mng_viewwindow.SetEnableWorldBattleTitle(7);
		menuMng.mng_viewwindow.SetInfoIcon(8, "infoicon_worldbattletarget");
		menuMng.mng_viewwindow.SetInfoTitle(8, Language.Instance.GetText(1210));
		// A wbtype outside these five leaves row 8's value unset by this method.
		switch (DataBase.Instance.solidierInfoList[select_char].wbtype)
		{
		case "near":
			menuMng.mng_viewwindow.SetInfoValue(8, Language.Instance.GetText(1211));
			break;
		case "solidier":
			menuMng.mng_viewwindow.SetInfoValue(8, Language.Instance.GetText(1212));
			break;
		case "attacktower":
			menuMng.mng_viewwindow.SetInfoValue(8, Language.Instance.GetText(1213));
			break;
		case "storagetower":
			menuMng.mng_viewwindow.SetInfoValue(8, Language.Instance.GetText(1214));
			break;
		case "tower":
			menuMng.mng_viewwindow.SetInfoValue(8, Language.Instance.GetText(1215));
			break;
		}
		menuMng.mng_viewwindow.SetInfoIcon(9, "infoicon_worldbattletype");
		menuMng.mng_viewwindow.SetInfoTitle(9, Language.Instance.GetText(1216));
		menuMng.mng_viewwindow.SetInfoValue(9, DataBase.Instance.solidierInfoList[select_char].wbattri);
		// Checks both rune slots and sockets 1 and 2 of each; "x" marks an empty slot or socket
		// and is skipped. Rows start at 11 and advance only for shown sockets, so at most four
		// rows, 11 to 14.
		string[] array = new string[2];
		int index = 11;
		for (int i = 0; i < 2; i++)
		{
			array[i] = SaveLoadManager.Instance.GetEquipRuneUID(select_char, i);
			for (int j = 1; j < 3; j++)
			{
				if (array[i] == "x" || SaveLoadManager.Instance.GetRuneSocketName(array[i], j) == "x")
				{
					continue;
				}
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_skill");
				tempStr = SaveLoadManager.Instance.GetRuneSocketName(array[i], j);
				// The part before the first underscore picks the ATK, DEF or SUP title.
				if (tempStr.Split('_')[0] == "ATK")
				{
					menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(183) + " " + Language.Instance.GetText(186));
				}
				else if (tempStr.Split('_')[0] == "DEF")
				{
					menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(184) + " " + Language.Instance.GetText(186));
				}
				else if (tempStr.Split('_')[0] == "SUP")
				{
					menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(185) + " " + Language.Instance.GetText(186));
				}
				// A bare ATK, DEF or SUP name shows text 189; any other name shows its remodel
				// text with XX replaced by the socket value, times 100 when isPer, e.g. 0.1 shows
				// as 10.
				if (tempStr != "ATK" && tempStr != "DEF" && tempStr != "SUP")
				{
					float num = SaveLoadManager.Instance.GetRuneSocketValue(array[i], j);
					if (DataBase.Instance.runeRemodelStringList[tempStr].isPer)
					{
						num *= 100f;
					}
					menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.runeRemodelStringList[tempStr].text.Replace("XX", num.ToString()));
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoValue(index, Language.Instance.GetText(189));
				}
				index++;
			}
		}
		menuMng.mng_viewwindow.SetSkillBtn(false, false, false);
		menuMng.mng_viewwindow.SetBigImg("iller", "iller_sol_" + select_char + "_on", 1f);
	}

	/// <summary>
	/// Same as SetCharCashCheck, reading the soldier's labtime from row next_name.
	/// </summary>
	private void SetSolidierCashCheck()
	{
		if (SaveLoadManager.Instance.nowLabKind == "solidier" && SaveLoadManager.Instance.nowLabName == select_char)
		{
			totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;
			tempTime = DataBase.Instance.solidierStatList[next_name].labtime;
			tempTime -= totalSec;
			Invoke("SetSolidierCashCheck", 1f);
		}
		else
		{
			tempTime = DataBase.Instance.solidierStatList[next_name].labtime;
			if (isInvokeCashCheck)
			{
				PopupViewClose();
				return;
			}
		}
		SetPopupTime();
	}

	/// <summary>
	/// Callback of a normal soldier upgrade: refreshes slots, checks the bottom bar at once and
	/// refreshes money.
	/// </summary>
	private void RefreshUpgradeSolidier(string s)
	{
		Init_Solidier();
		CheckDownCash();
		menuMng.RefreshMoney();
	}

	/// <summary>
	/// Blue button of the soldier window: refuses while a job runs, then checks food and then items
	/// and starts SetSolidierLevelUp with zero cash and RefreshUpgradeSolidier as its callback;
	/// shortages open the food shop or the item popup.
	/// </summary>
	private void UpgradeSolidier_Real()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		if (SaveLoadManager.Instance.nowLabName != string.Empty)
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(241));
			return;
		}
		PopupViewClose();
		next_level = SaveLoadManager.Instance.GetSolidierLevel(select_char) + 1;
		if (next_level > DataBase.Instance.solidierInfoList[select_char].maxlevel)
		{
			next_level = DataBase.Instance.solidierInfoList[select_char].maxlevel;
		}
		if (DataBase.Instance.solidierStatList[select_char + "_" + next_level].price_food <= SaveLoadManager.Instance.GetProperty("food"))
		{
			if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.solidierInfoList[select_char].itemname) >= DataBase.Instance.solidierStatList[select_char + "_" + next_level].itemcount)
			{
				SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetSolidierLevelUp(buildindex, false, select_char, DataBase.Instance.solidierStatList[select_char + "_" + next_level].price_food, 0, DataBase.Instance.solidierInfoList[select_char].itemname, DataBase.Instance.solidierStatList[select_char + "_" + next_level].itemcount, DataBase.Instance.solidierStatList[select_char + "_" + next_level].labtime, RefreshUpgradeSolidier));
			}
			else
			{
				menuMng.BeforeWTF(DataBase.Instance.solidierInfoList[select_char].itemname);
				menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368), menuMng.gameObject, "OpenWTFItem", DataBase.Instance.solidierInfoList[select_char].itemname, DataBase.Instance.solidierStatList[select_char + "_" + next_level].itemcount, string.Empty, 0, string.Empty, 0);
			}
		}
		else
		{
			menuMng.OpenGoFood();
		}
	}

	/// <summary>
	/// Yellow button for soldiers, following UpgradeCharCash_Real: finishing the running soldier
	/// costs only nowTimeCash, and an idle soldier short on food asks to confirm the cash for the
	/// missing food plus nowTimeCash.
	/// </summary>
	private void UpgradeSolidierCash_Real()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		next_level = SaveLoadManager.Instance.GetSolidierLevel(select_char) + 1;
		if (next_level > DataBase.Instance.solidierInfoList[select_char].maxlevel)
		{
			next_level = DataBase.Instance.solidierInfoList[select_char].maxlevel;
		}
		if (SaveLoadManager.Instance.nowLabKind == "solidier" && SaveLoadManager.Instance.nowLabName == select_char)
		{
			lackFood = 0;
			needFood = 0;
			UpgradeSolidierCash_Real_Res();
		}
		else
		{
			if (SaveLoadManager.Instance.nowLabName != string.Empty)
			{
				menuMng.OpenPopupWindow(Language.Instance.GetText(241));
				return;
			}
			if (SaveLoadManager.Instance.GetProperty("food") < DataBase.Instance.solidierStatList[select_char + "_" + next_level].price_food)
			{
				lackFood = DataBase.Instance.solidierStatList[select_char + "_" + next_level].price_food - SaveLoadManager.Instance.GetProperty("food");
				needFood = SaveLoadManager.Instance.GetProperty("food");
				menuMng.OpenPopupWindow(Language.Instance.GetText(586).Replace("X", lackFood.ToString()), base.gameObject, "UpgradeSolidierCash_Real_Res", "cash", menuMng.GetBuyGold_Cash(lackFood) + nowTimeCash);
			}
			else
			{
				lackFood = 0;
				needFood = DataBase.Instance.solidierStatList[select_char + "_" + next_level].price_food;
				UpgradeSolidierCash_Real_Res();
			}
		}
	}

	/// <summary>
	/// Closes the windows and starts a cash soldier level-up with FinishSolidier as its callback,
	/// reading next_level as UpgradeSolidierCash_Real left it.
	/// </summary>
	private void UpgradeSolidierCash_Real_Res()
	{
		PopupViewClose();
		menuMng.ClosePopupWindow(true);
		finishKind = "solidier";
		finishName = select_char;
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetSolidierLevelUp(buildindex, true, select_char, needFood, nowTimeCash + menuMng.GetBuyGold_Cash(lackFood), DataBase.Instance.solidierInfoList[select_char].itemname, DataBase.Instance.solidierStatList[select_char + "_" + next_level].itemcount, DataBase.Instance.solidierStatList[select_char + "_" + next_level].labtime, FinishSolidier));
	}
}
