/*
 * Drives a two-tab collection book: a pet tab with four elemental panels of 15 slots each, and a
 * rune tab listing rune sets per soldier and category. StartInit must run first; it caches the
 * scene objects and maximum levels. Init then starts three server requests whose callbacks fill
 * pet levels, claimed rune-set ids and owned runes. The rune and gift callbacks each call Init2,
 * which rebuilds the rune rows for the current soldier and category, so the last callback to
 * arrive draws the final state. Claiming a gift posts to the server, hides the gift and updates
 * cash, while effect_go keeps pulsing every object listed in effect_obj.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

public class Book : MonoBehaviour {

	/// <summary>
	/// Index 0 is the pet tab button and index 1 the rune tab button, matching the PET and RUNE
	/// constants; ChangeMenu swaps their sprites between on and off.
	/// </summary>
	public GameObject[] menuout = new GameObject[2];
	/// <summary>
	/// Tab content panels, indexed the same way as menuout; ChangeRuneList looks up soldier panels
	/// under menupanel[RUNE].
	/// </summary>
	public GameObject[] menupanel = new GameObject[2];
	public MenuManager menuMng;
	public UILabel label_smalltitle;
	
	/// <summary>
	/// Holds the tab that was showing before ChangeMenu switched, so that its panel can be hidden
	/// first.
	/// </summary>
	private int beforestate = 0;
	private int state = 0;
	/// <summary>
	/// These values index menuout and menupanel.
	/// </summary>
	private const int PET = 0;
	private const int RUNE = 1;

	//---------------------
	//엘리멘탈
	private int petstate = 0;
	private int petbeforestate = 0;
	/// <summary>
	/// Element tab buttons and their panels, indexed by AIR, EARTH, WATER and FIRE; ChangePetMenu
	/// keeps exactly one panel visible.
	/// </summary>
	public GameObject[] petmenuout = new GameObject[4];
	public GameObject[] petpanel = new GameObject[4];

	/// <summary>
	/// The element order is also the first index of _petinfo and the order of attribute_name.
	/// </summary>
	private const int AIR = 0;
	private const int EARTH = 1;
	private const int WATER = 2;
	private const int FIRE = 3;

	/// <summary>
	/// Holds one entry per [element, slot]. Slot 0 is the shared pet, mirrored in all four rows;
	/// slots 1 to 4 are named grades; slots 5 to 14 are locked placeholders with a maximum level of
	/// 100.
	/// </summary>
	public _Petinfo[,] _petinfo = new _Petinfo[4 , 15];
	/// <summary>
	/// Position in this array is the second index of _petinfo, and each panel has a child named
	/// "pet_" plus this name.
	/// </summary>
	private string[] pet_name = new string[] {"jjugurijjuguri","lowest","lower","middle0","middle1","lock0","lock1","lock2","lock3","lock4","lock5","lock6","lock7","lock8","lock9"};
	/// <summary>
	/// Builds database keys by concatenation: for example "water" + "middle0" gives "watermiddle0".
	/// The order must match AIR..FIRE.
	/// </summary>
	private string[] attribute_name = new string[] {"air","earth","water","fire"};

	//룬
	//--------------------- 
	public _Runeinfo[] _runeinfo;
	/// <summary>
	/// Soldier chooser overlay; OpenChangeList toggles it and choosing a soldier closes it.
	/// </summary>
	public GameObject runeHide;
	public GameObject[] hideObj = new GameObject[8];
	
	/// <summary>
	/// Category name set by ChangeRuneMenu and copied into rune_type_name before the rows are
	/// rebuilt.
	/// </summary>
	private string runestate_str;
	private int runestate = 0;
	private int runebeforestate = 0;
	
	/// <summary>
	/// These three values index scrollroot, runemenuout and rune_name, and are compared with
	/// _Runeinfo.type.
	/// </summary>
	private int RUNE_ATTACK = 0;
	private int RUNE_DEFENCE = 1;
	private int RUNE_SUPPORT = 2;
	
	/// <summary>
	/// Serves both as child names under each soldier panel and as the mapping from _Runeinfo.type
	/// (0, 1, 2) to a category.
	/// </summary>
	private string[] rune_name = new string[] {"attack","defence","support"};
	
	public UISprite runeSelectSolImg;

	/// <summary>
	/// Holds the three category scroll panels of the soldier currently shown; ChangeRuneList
	/// refills it whenever the soldier changes.
	/// </summary>
	public GameObject[] scrollroot = new GameObject[3];
	public GameObject[] runemenuout = new GameObject[3];
	/// <summary>
	/// Holds the eight soldier panels. Init2 picks one by a fixed index per soldier name, so the
	/// scene order must match that chain.
	/// </summary>
	public GameObject[] runelist = new GameObject[8];

	
	/// <summary>
	/// Scratch reference to the row that Init2 is currently building.
	/// </summary>
	private GameObject temp_obj;
	private GameObject Prefab;
	
	/// <summary>
	/// Row counter for Init2; each matching set is placed 150 units below the one before it.
	/// </summary>
	private int index = 0;

	private GameObject rune_sol;
	
	/// <summary>
	/// Together with rune_type_name, selects which rows Init2 builds and which owned-rune list it
	/// checks against.
	/// </summary>
	private string rune_sol_name;
	
	private string rune_type_name;
	
	/// <summary>
	/// Owned runes per soldier and category, filled by GetRuneBookInfo with two strings per rune:
	/// "&lt;key&gt;_&lt;grade&gt;" and "&lt;key&gt;_x". A set slot written either way therefore
	/// matches. Entries are only ever added, and repeats do not change what Contains reports.
	/// </summary>
	private List<string> rune_shieldelemental_attack = new List<string>();
	private List<string> rune_shieldelemental_defence = new List<string>();
	private List<string> rune_shieldelemental_support = new List<string>();
	
	private List<string> rune_goblinwarrior_attack = new List<string>();
	private List<string> rune_goblinwarrior_defence = new List<string>();
	private List<string> rune_goblinwarrior_support = new List<string>();
	
	private List<string> rune_skeletonarcher_attack = new List<string>();
	private List<string> rune_skeletonarcher_defence = new List<string>();
	private List<string> rune_skeletonarcher_support = new List<string>();
	
	private List<string> rune_goblinbig_attack = new List<string>();
	private List<string> rune_goblinbig_defence = new List<string>();
	private List<string> rune_goblinbig_support = new List<string>();
	
	private List<string> rune_reapermagic_attack = new List<string>();
	private List<string> rune_reapermagic_defence = new List<string>();
	private List<string> rune_reapermagic_support = new List<string>();
	
	private List<string> rune_mummybig_attack = new List<string>();
	private List<string> rune_mummybig_defence = new List<string>();
	private List<string> rune_mummybig_support = new List<string>();
	
	private List<string> rune_goblinmagic_attack = new List<string>();
	private List<string> rune_goblinmagic_defence = new List<string>();
	private List<string> rune_goblinmagic_support = new List<string>();
	
	private List<string> rune_gabbywarrior_attack = new List<string>();
	private List<string> rune_gabbywarrior_defence = new List<string>();
	private List<string> rune_gabbywarrior_support = new List<string>();
	
	/// <summary>
	/// Ids of rune sets whose gift was already claimed. It is cleared in StartInit and at the start
	/// of the gift callback, and extended after a successful claim.
	/// </summary>
	private List<int> mySetName_success = new List<int>();
		
	/// <summary>
	/// Hidden by setIme, so it stays visible until the pet data has arrived.
	/// </summary>
	public GameObject label_loading;
	
	/// <summary>
	/// Must run before Init: it stores the menu manager that Init uses, and it caches the per-slot
	/// UI references that setIme later writes to.
	/// </summary>
	public void StartInit(MenuManager _mng){
		menuMng = _mng;
		mySetName_success.Clear();
		
		//Pet
		for(int i =0; i < 4; i++){
			// Every slot child must have "slot", "img", "lv", "gift" and "effect" children; if any
			// is missing, Find returns null and the chained call throws.
			for(int j=0; j<15; j++){
				petname = pet_name[j];
				// _Petinfo is a struct, so these writes go straight into the array element;
				// copying the element to a local variable first would lose them.
				_petinfo[i,j].lv_gauge = new GameObject[10];
				_petinfo[i,j].lv_gauge_back = new GameObject[10];
				_petinfo[i,j].slot = petpanel[i].transform.Find("pet_"+petname).Find("slot").GetComponent<UISprite>();
				_petinfo[i,j].pet_img = petpanel[i].transform.Find("pet_"+petname).Find("img").GetComponent<UISprite>();

				// All ten gauge segments and their backgrounds start hidden; setIme shows them
				// according to the level.
				for(int k=0; k<10; k++){
					_petinfo[i,j].lv_gauge[k] = petpanel[i].transform.Find("pet_"+petname).Find("lv").Find("lv_img"+k).gameObject;
					_petinfo[i,j].lv_gauge_back[k] = petpanel[i].transform.Find("pet_"+petname).Find("lv").Find("lv_back"+k).gameObject;
					petpanel[i].transform.Find("pet_"+petname).Find("lv").Find("lv_img"+k).gameObject.SetActive(false);
					petpanel[i].transform.Find("pet_"+petname).Find("lv").Find("lv_back"+k).gameObject.SetActive(false);
				}
				_petinfo[i,j].gift_img = petpanel[i].transform.Find("pet_"+petname).Find("gift").GetComponent<UISprite>();
				_petinfo[i,j].effect = petpanel[i].transform.Find("pet_"+petname).Find("effect").gameObject;

				// line_on_(j-1) is the line that leads into slot j, stored on slot j-1. For j = 3,
				// line_on_2 goes to _petinfo[*,2]. setIme later lights [i,j-1] when slot j is
				// reached, so slot 14 never needs a line.
				if(j > 0){
					_petinfo[0,j-1].line_img = petpanel[0].transform.Find("line_on").Find("line_on_"+(j-1)).gameObject;
					_petinfo[1,j-1].line_img = petpanel[1].transform.Find("line_on").Find("line_on_"+(j-1)).gameObject;
					_petinfo[2,j-1].line_img = petpanel[2].transform.Find("line_on").Find("line_on_"+(j-1)).gameObject;
					_petinfo[3,j-1].line_img = petpanel[3].transform.Find("line_on").Find("line_on_"+(j-1)).gameObject;
				}
				
				// Resets level and gift flag to 0 (not owned, unclaimed) until GetPetBookInfo
				// fills in the server values.
				_petinfo[i,j].pet_lv = 0;
				_petinfo[i,j].bool_gift = 0;
				
				
				// Slots 1 to 4 take their cap from the database entry for element plus grade, for
				// example "air" + "lowest"; locked slots get 100; slot 0 is set after the loop.
				if(j > 0 && j < 5){
					_petinfo[i,j].pet_maxlv = DataBase.Instance.petInfoList[attribute_name[i]+pet_name[j]].maxlevel;
				}else if(j >= 5){
					_petinfo[i,j].pet_maxlv = 100;
				}
			}
		}
		
		// The shared pet uses one database key, so all four element rows get the same cap.
		_petinfo[0,0].pet_maxlv = DataBase.Instance.petInfoList["jjugurijjuguri"].maxlevel;
		_petinfo[1,0].pet_maxlv = DataBase.Instance.petInfoList["jjugurijjuguri"].maxlevel;
		_petinfo[2,0].pet_maxlv = DataBase.Instance.petInfoList["jjugurijjuguri"].maxlevel;
		_petinfo[3,0].pet_maxlv = DataBase.Instance.petInfoList["jjugurijjuguri"].maxlevel;
		
		//Rune
		ChangeRuneList("shieldelemental");
		rune_sol_name = "shieldelemental";
		rune_type_name = "attack";
		
		
		runeHide.SetActive(false);
		// Index 0 is the shieldelemental panel in Init2's parenting chain, so the scroll roots
		// below match the soldier chosen above.
		rune_sol = runelist[0];
		
		scrollroot[0] = rune_sol.transform.Find("attack").gameObject;
		scrollroot[1] = rune_sol.transform.Find("defence").gameObject;
		scrollroot[2] = rune_sol.transform.Find("support").gameObject;
		
		// Resets the book's position under its parent every time it is initialised.
		transform.localPosition = Vector3.zero;
	}
	
	
	/// <summary>
	/// Rebuilds every rune-set row for the current rune_sol_name and rune_type_name. It reloads the
	/// prefab, copies the set table, clears all eight soldier grids and instantiates one row per
	/// matching set. It is called from ChangeRuneList, ChangeRuneMenu and both rune and gift
	/// callbacks.
	/// </summary>
	public void Init2() {
		
		Prefab = Resources.Load ("UI/book_rune") as GameObject;

		
		// The table is keyed by the strings "0" to "Count-1"; a gap in the keys throws
		// KeyNotFoundException in the loop.
		_runeinfo = new _Runeinfo[DataBase.Instance.bookRuneInfoList.Count];
		//rune
		for (int i = 0; i < _runeinfo.Length; i++) {
			// Each rune string in the table has the form "a_b_c". The soldier is taken from the
			// first segment of rune1, and the stored rune keeps "b_c", which is the same form that
			// the owned lists use.
			_runeinfo [i].type = DataBase.Instance.bookRuneInfoList[i.ToString()].type;
			_runeinfo [i].solidier = DataBase.Instance.bookRuneInfoList[i.ToString()].rune1.Split ('_') [0];
			
			_runeinfo [i].setname = DataBase.Instance.bookRuneInfoList[i.ToString()].setname;
			_runeinfo [i].setinfo = DataBase.Instance.bookRuneInfoList[i.ToString()].setinfo;
			
			// "x" marks an empty rune slot and is kept as is; Init2 treats that slot as already
			// satisfied.
			if (DataBase.Instance.bookRuneInfoList[i.ToString()].rune1 != "x") {
				_runeinfo [i].rune1 = DataBase.Instance.bookRuneInfoList[i.ToString()].rune1.Split ('_') [1] + "_" + DataBase.Instance.bookRuneInfoList[i.ToString()].rune1.Split ('_') [2];
			} else {
				_runeinfo [i].rune1 = "x";
			}
			if (DataBase.Instance.bookRuneInfoList[i.ToString()].rune2 != "x") {
				_runeinfo [i].rune2 = DataBase.Instance.bookRuneInfoList[i.ToString()].rune2.Split ('_') [1] + "_" + DataBase.Instance.bookRuneInfoList[i.ToString()].rune2.Split ('_') [2];
			} else {
				_runeinfo [i].rune2 = "x";
			}
			if (DataBase.Instance.bookRuneInfoList[i.ToString()].rune3 != "x") {
				_runeinfo [i].rune3 = DataBase.Instance.bookRuneInfoList[i.ToString()].rune3.Split ('_') [1] + "_" + DataBase.Instance.bookRuneInfoList[i.ToString()].rune3.Split ('_') [2];
			} else {
				_runeinfo [i].rune3 = "x";
			}
			if (DataBase.Instance.bookRuneInfoList[i.ToString()].rune4 != "x") {
				_runeinfo [i].rune4 = DataBase.Instance.bookRuneInfoList[i.ToString()].rune4.Split ('_') [1] + "_" + DataBase.Instance.bookRuneInfoList[i.ToString()].rune4.Split ('_') [2];
			} else {
				_runeinfo [i].rune4 = "x";
			}
			if (DataBase.Instance.bookRuneInfoList[i.ToString()].rune5 != "x") {
				_runeinfo [i].rune5 = DataBase.Instance.bookRuneInfoList[i.ToString()].rune5.Split ('_') [1] + "_" + DataBase.Instance.bookRuneInfoList[i.ToString()].rune5.Split ('_') [2];
			} else {
				_runeinfo [i].rune5 = "x";
			}
			_runeinfo [i].giftname = DataBase.Instance.bookRuneInfoList[i.ToString()].giftname;
			_runeinfo [i].giftcount = DataBase.Instance.bookRuneInfoList[i.ToString()].giftcount;
		}

		// Scratch values for the row loop; index restarts at 0 so the first row sits at y = 0.
		List<string> user_rune = new List<string> ();
		int type_index = 0;
		index = 0;
		
		// Resets all eight soldier panels, not just the current one, so rows never linger under a
		// soldier that is no longer selected.
		for(int j =0; j<runelist.Length; j++){
			// Moves each category scroll view back to its starting clip offset.
			runelist[j].transform.Find("attack").GetComponent<UIPanel>().clipOffset = new Vector2(520f, 0f);
			runelist[j].transform.Find("defence").GetComponent<UIPanel>().clipOffset = new Vector2(520f, 0f);
			runelist[j].transform.Find("support").GetComponent<UIPanel>().clipOffset = new Vector2(520f, 0f);
			for (int a = 0; a < runelist[j].transform.Find("attack").Find("Grid").childCount; a++) {
				runelist[j].transform.Find("attack").transform.localPosition = Vector2.one;
				runelist[j].transform.Find("attack").Find("Grid").GetChild(a).gameObject.SetActive (false);
				// Destroy removes objects only at the end of the frame, so childCount does not
				// shrink during the loop and every existing row is visited.
				Destroy (runelist[j].transform.Find("attack").Find("Grid").GetChild(a).gameObject);
			}
			for (int a = 0; a < runelist[j].transform.Find("defence").Find("Grid").childCount; a++) {
				runelist[j].transform.Find("defence").transform.localPosition = Vector2.one;
				runelist[j].transform.Find("defence").Find("Grid").GetChild(a).gameObject.SetActive (false);
				Destroy (runelist[j].transform.Find("defence").Find("Grid").GetChild(a).gameObject);
			}
			for (int a = 0; a < runelist[j].transform.Find("support").Find("Grid").childCount; a++) {
				runelist[j].transform.Find("support").transform.localPosition = Vector2.one;
				runelist[j].transform.Find("support").Find("Grid").GetChild(a).gameObject.SetActive (false);
				Destroy (runelist[j].transform.Find("support").Find("Grid").GetChild(a).gameObject);
			}
		}
		
		// Counts the satisfied slots in one row: owned runes plus empty slots. A value of 5 means
		// the set is complete.
		int checker = 0;
		
		for (int i = 0; i < _runeinfo.Length; i++) {
			//가지고 있는 룬
			if (rune_sol_name == "shieldelemental") {
				if (rune_type_name == "attack") {
					type_index = 0;
					user_rune = rune_shieldelemental_attack;
				}
				else if (rune_type_name == "defence") {
					type_index = 1;
					user_rune = rune_shieldelemental_defence;
				}
				else if (rune_type_name == "support") {
					type_index = 2;
					user_rune = rune_shieldelemental_support;
				}
			}else if (rune_sol_name == "goblinwarrior") {
				if (rune_type_name == "attack") {
					type_index = 0;
					user_rune = rune_goblinwarrior_attack;
				}
				else if (rune_type_name == "defence") {
					type_index = 1;
					user_rune = rune_goblinwarrior_defence;
				}
				else if (rune_type_name == "support") {
					type_index = 2;
					user_rune = rune_goblinwarrior_support;
				}
			}else if (rune_sol_name == "skeletonarcher") {
				if (rune_type_name == "attack") {
					type_index = 0;
					user_rune = rune_skeletonarcher_attack;
				}
				else if (rune_type_name == "defence") {
					type_index = 1;
					user_rune = rune_skeletonarcher_defence;
				}
				else if (rune_type_name == "support") {
					type_index = 2;
					user_rune = rune_skeletonarcher_support;
				}
			}else if (rune_sol_name == "goblinbig") {
				if (rune_type_name == "attack") {
					type_index = 0;
					user_rune = rune_goblinbig_attack;
				}
				else if (rune_type_name == "defence") {
					type_index = 1;
					user_rune = rune_goblinbig_defence;
				}
				else if (rune_type_name == "support") {
					type_index = 2;
					user_rune = rune_goblinbig_support;
				}
			}else if (rune_sol_name == "reapermagic") {
				if (rune_type_name == "attack") {
					type_index = 0;
					user_rune = rune_reapermagic_attack;
				}
				else if (rune_type_name == "defence") {
					type_index = 1;
					user_rune = rune_reapermagic_defence;
				}
				else if (rune_type_name == "support") {
					type_index = 2;
					user_rune = rune_reapermagic_support;
				}
			}else if (rune_sol_name == "mummybig") {
				if (rune_type_name == "attack") {
					type_index = 0;
					user_rune = rune_mummybig_attack;
				}
				else if (rune_type_name == "defence") {
					type_index = 1;
					user_rune = rune_mummybig_defence;
				}
				else if (rune_type_name == "support") {
					type_index = 2;
					user_rune = rune_mummybig_support;
				}
			}else if (rune_sol_name == "goblinmagic") {
				if (rune_type_name == "attack") {
					type_index = 0;
					user_rune = rune_goblinmagic_attack;
				}
				else if (rune_type_name == "defence") {
					type_index = 1;
					user_rune = rune_goblinmagic_defence;
				}
				else if (rune_type_name == "support") {
					type_index = 2;
					user_rune = rune_goblinmagic_support;
				}
			}else if (rune_sol_name == "gabbywarrior") {
				if (rune_type_name == "attack") {
					type_index = 0;
					user_rune = rune_gabbywarrior_attack;
				}
				else if (rune_type_name == "defence") {
					type_index = 1;
					user_rune = rune_gabbywarrior_defence;
				}
				else if (rune_type_name == "support") {
					type_index = 2;
					user_rune = rune_gabbywarrior_support;
				}
			}
			
			
			// Only sets belonging to the chosen soldier and category get a row.
			if (_runeinfo [i].solidier == rune_sol_name && _runeinfo[i].type == type_index) {
					
				
				
				//all pattern
				temp_obj = GameObject.Instantiate (Prefab) as GameObject;
				// The row is named with the numeric set id, which BringGift_rune parses back
				// through parent.parent.name.
				temp_obj.name = _runeinfo [i].setname.ToString ();
				temp_obj.transform.Find ("label").GetComponent<UILabel> ().text = _runeinfo [i].setinfo;
				// All connector lines start dark; a line is lit only when both of the runes it
				// joins are owned.
				temp_obj.transform.Find ("line_0").Find ("line_on").gameObject.SetActive (false);
				temp_obj.transform.Find ("line_1").Find ("line_on").gameObject.SetActive (false);
				temp_obj.transform.Find ("line_2").Find ("line_on").gameObject.SetActive (false);
				temp_obj.transform.Find ("line_3").Find ("line_on").gameObject.SetActive (false);
				// Sends this row's gift button messages to this component, so that a click reaches
				// the claim handler here.
				temp_obj.transform.Find ("gift").Find ("gift_on").GetComponent<UIButtonMessage>().target = gameObject;
				temp_obj.transform.Find ("gift").Find ("gift_on").gameObject.SetActive (false);
				temp_obj.transform.Find ("gift").Find ("effect").gameObject.SetActive (false);
				
				
				string rune_grade;
				
				// The grade is the second part of the stored rune string, and "x" is shown as
				// grade 5. For example, "k_x" gives rune_grade "5" and the sprite
				// "stone_<type>_5_off".
				if (_runeinfo [i].rune1 != "x"){
					if (_runeinfo [i].rune1.Split ('_') [1] == "x") {
						rune_grade = "5";
					} else {
						rune_grade = _runeinfo [i].rune1.Split ('_') [1];
					}
					
					// The first part of the stored string is the runeInfoList key, whose type
					// picks the stone sprite family.
					temp_obj.transform.Find ("rune_0").Find ("img").GetComponent<UISprite> ().spriteName = "stone_" + DataBase.Instance.runeInfoList[_runeinfo [i].rune1.Split ('_') [0]].type + "_"+rune_grade;
					temp_obj.transform.Find ("rune_0").Find ("img").GetComponent<UISprite>().spriteName += "_off";
					temp_obj.transform.Find ("rune_0").Find ("slot").GetComponent<UIButtonMessage>().target = gameObject;
					// Stores "soldier_key_grade" as the name of the hidden child; runePopup splits
					// this name to find the soldier and the rune key.
					temp_obj.transform.Find ("rune_0").Find ("rune_name").Find("GameObject").name = _runeinfo [i].solidier + "_" + _runeinfo [i].rune1;
					
					// The owned list holds both "<key>_<grade>" and "<key>_x", so a set slot
					// written with either the exact grade or x matches.
					if (user_rune.Contains(_runeinfo [i].rune1)) {
						temp_obj.transform.Find ("rune_0").Find ("img").GetComponent<UISprite> ().spriteName = "stone_" + DataBase.Instance.runeInfoList[_runeinfo [i].rune1.Split ('_') [0]].type + "_" + rune_grade + "_on";
						temp_obj.transform.Find ("rune_0").Find ("slot").GetComponent<UISprite> ().spriteName = "book_slot_on";
						checker++;
					}
				}
				if (_runeinfo [i].rune2 != "x"){
					if (_runeinfo [i].rune2.Split ('_') [1] == "x") {
						rune_grade = "5";
					} else {
						rune_grade = _runeinfo [i].rune2.Split ('_') [1];
					}
					
					temp_obj.transform.Find ("rune_1").Find ("img").GetComponent<UISprite> ().spriteName = "stone_" + DataBase.Instance.runeInfoList[_runeinfo [i].rune2.Split ('_') [0]].type + "_"+rune_grade;
					temp_obj.transform.Find ("rune_1").Find ("img").GetComponent<UISprite>().spriteName += "_off";
					temp_obj.transform.Find ("rune_1").Find ("slot").GetComponent<UIButtonMessage>().target = gameObject;
					temp_obj.transform.Find ("rune_1").Find ("rune_name").Find("GameObject").name = _runeinfo [i].solidier + "_" + _runeinfo [i].rune2;
					
					if (user_rune.Contains(_runeinfo [i].rune2)) {
						
						// line_0 joins rune_0 and rune_1. It lights only if rune_0's slot was
						// already switched to "book_slot_on" above, so the slots must be processed
						// in this order.
						if(temp_obj.transform.Find ("rune_0").Find ("slot").GetComponent<UISprite> ().spriteName == "book_slot_on"){
							temp_obj.transform.Find ("line_0").Find("line_on").gameObject.SetActive(true);
						}
						
						temp_obj.transform.Find ("rune_1").Find ("img").GetComponent<UISprite> ().spriteName = "stone_" + DataBase.Instance.runeInfoList[_runeinfo [i].rune2.Split ('_') [0]].type + "_" + rune_grade + "_on";
						temp_obj.transform.Find ("rune_1").Find ("slot").GetComponent<UISprite> ().spriteName = "book_slot_on";
						checker++;
					}
				}else{
					// An empty slot hides its rune and the off lines next to it and counts as
					// satisfied. Example: a set with only rune1 and rune2, both owned, gives 1 + 1
					// + 3 = 5, so its gift can be claimed.
					temp_obj.transform.Find ("line_0").Find ("line_off").gameObject.SetActive (false);
					
					temp_obj.transform.Find ("rune_1").gameObject.SetActive(false);
					
					temp_obj.transform.Find ("line_1").Find ("line_off").gameObject.SetActive (false);
					
					checker++;
				}
				if (_runeinfo [i].rune3 != "x"){
					if (_runeinfo [i].rune3.Split ('_') [1] == "x") {
						rune_grade = "5";
					} else {
						rune_grade = _runeinfo [i].rune3.Split ('_') [1];
					}
					
					temp_obj.transform.Find ("rune_2").Find ("img").GetComponent<UISprite> ().spriteName = "stone_" + DataBase.Instance.runeInfoList[_runeinfo [i].rune3.Split ('_') [0]].type + "_"+rune_grade;
					temp_obj.transform.Find ("rune_2").Find ("img").GetComponent<UISprite>().spriteName += "_off";
					temp_obj.transform.Find ("rune_2").Find ("slot").GetComponent<UIButtonMessage>().target = gameObject;
					temp_obj.transform.Find ("rune_2").Find ("rune_name").Find("GameObject").name = _runeinfo [i].solidier + "_" + _runeinfo [i].rune3;

					if (user_rune.Contains(_runeinfo [i].rune3)) {
						
						if(temp_obj.transform.Find ("rune_1").Find ("slot").GetComponent<UISprite> ().spriteName == "book_slot_on"){
							temp_obj.transform.Find ("line_1").Find("line_on").gameObject.SetActive(true);
						}
						
						temp_obj.transform.Find ("rune_2").Find ("img").GetComponent<UISprite> ().spriteName = "stone_" + DataBase.Instance.runeInfoList[_runeinfo [i].rune3.Split ('_') [0]].type + "_" + rune_grade + "_on";
						checker++;
						temp_obj.transform.Find ("rune_2").Find ("slot").GetComponent<UISprite> ().spriteName = "book_slot_on";
					}
				}else{
					// Same empty-slot rule for the third rune.
					temp_obj.transform.Find ("rune_2").gameObject.SetActive(false);
					
					temp_obj.transform.Find ("line_1").Find ("line_off").gameObject.SetActive (false);
					
					checker++;
				}
				if (_runeinfo [i].rune4 != "x"){
					if (_runeinfo [i].rune4.Split ('_') [1] == "x") {
						rune_grade = "5";
					} else {
						rune_grade = _runeinfo [i].rune4.Split ('_') [1];
					}
					
					temp_obj.transform.Find ("rune_3").Find ("img").GetComponent<UISprite> ().spriteName = "stone_" + DataBase.Instance.runeInfoList[_runeinfo [i].rune4.Split ('_') [0]].type + "_"+rune_grade;
					temp_obj.transform.Find ("rune_3").Find ("img").GetComponent<UISprite>().spriteName += "_off";
					temp_obj.transform.Find ("rune_3").Find ("slot").GetComponent<UIButtonMessage>().target = gameObject;
					temp_obj.transform.Find ("rune_3").Find ("rune_name").Find("GameObject").name = _runeinfo [i].solidier + "_" + _runeinfo [i].rune4;

					if (user_rune.Contains(_runeinfo [i].rune4)) {
						if(temp_obj.transform.Find ("rune_2").Find ("slot").GetComponent<UISprite> ().spriteName == "book_slot_on"){
							temp_obj.transform.Find ("line_2").Find("line_on").gameObject.SetActive(true);
						}
						temp_obj.transform.Find ("rune_3").Find ("img").GetComponent<UISprite> ().spriteName = "stone_" + DataBase.Instance.runeInfoList[_runeinfo [i].rune4.Split ('_') [0]].type + "_" + rune_grade + "_on";
						checker++;
						temp_obj.transform.Find ("rune_3").Find ("slot").GetComponent<UISprite> ().spriteName = "book_slot_on";
					}
				}else{
					// Same empty-slot rule for the fourth rune.
					temp_obj.transform.Find ("rune_3").gameObject.SetActive(false);
					
					temp_obj.transform.Find ("line_2").Find ("line_off").gameObject.SetActive (false);
					
					checker++;
				}
				if (_runeinfo [i].rune5 != "x"){
					if (_runeinfo [i].rune5.Split ('_') [1] == "x") {
						rune_grade = "5";
					} else {
						rune_grade = _runeinfo [i].rune5.Split ('_') [1];
					}
					
					temp_obj.transform.Find ("rune_4").Find ("img").GetComponent<UISprite> ().spriteName = "stone_" + DataBase.Instance.runeInfoList[_runeinfo [i].rune5.Split ('_') [0]].type + "_"+rune_grade;
					temp_obj.transform.Find ("rune_4").Find ("img").GetComponent<UISprite>().spriteName += "_off";
					temp_obj.transform.Find ("rune_4").Find ("slot").GetComponent<UIButtonMessage>().target = gameObject;
					temp_obj.transform.Find ("rune_4").Find ("rune_name").Find("GameObject").name = _runeinfo [i].solidier + "_" + _runeinfo [i].rune5;

					if (user_rune.Contains(_runeinfo [i].rune5)) {
						if(temp_obj.transform.Find ("rune_3").Find ("slot").GetComponent<UISprite> ().spriteName == "book_slot_on"){
							temp_obj.transform.Find ("line_3").Find("line_on").gameObject.SetActive(true);
						}

						temp_obj.transform.Find ("rune_4").Find ("img").GetComponent<UISprite> ().spriteName = "stone_" + DataBase.Instance.runeInfoList[_runeinfo [i].rune5.Split ('_') [0]].type + "_" + rune_grade + "_on";
						temp_obj.transform.Find ("rune_4").Find ("slot").GetComponent<UISprite> ().spriteName = "book_slot_on";
						checker++;
					}
				}else{
					// Same empty-slot rule for the fifth rune.
					temp_obj.transform.Find ("rune_4").gameObject.SetActive(false);
					
					temp_obj.transform.Find ("line_3").Find ("line_off").gameObject.SetActive (false);
					
					checker++;
				}
				
				// A complete set whose id has not been claimed shows its gift button and joins
				// effect_obj for the pulse; a set already claimed has its whole gift object
				// hidden.
				if(checker == 5){
					
					if(!mySetName_success.Contains(_runeinfo [i].setname)){
						temp_obj.transform.Find ("gift").Find ("gift_on").gameObject.SetActive (true);
						effect_obj.Add(temp_obj.transform.Find ("gift").Find ("effect").gameObject);
					}else{
						temp_obj.transform.Find ("gift").gameObject.SetActive(false);
					}
				}
				
				// Maps each soldier name to a fixed runelist index, then picks the category child
				// through rune_name[type].
				if(rune_sol_name == "shieldelemental"){
					temp_obj.transform.parent = runelist[0].transform.Find(rune_name[_runeinfo [i].type]).Find("Grid").transform;
				}else if(rune_sol_name == "goblinwarrior"){
					temp_obj.transform.parent = runelist[1].transform.Find(rune_name[_runeinfo [i].type]).Find("Grid").transform;
				}else if(rune_sol_name == "skeletonarcher"){
					temp_obj.transform.parent = runelist[2].transform.Find(rune_name[_runeinfo [i].type]).Find("Grid").transform;
				}else if(rune_sol_name == "goblinbig"){
					temp_obj.transform.parent = runelist[3].transform.Find(rune_name[_runeinfo [i].type]).Find("Grid").transform;
				}else if(rune_sol_name == "gabbywarrior"){
					temp_obj.transform.parent = runelist[4].transform.Find(rune_name[_runeinfo [i].type]).Find("Grid").transform;
				}else if(rune_sol_name == "goblinmagic"){
					temp_obj.transform.parent = runelist[5].transform.Find(rune_name[_runeinfo [i].type]).Find("Grid").transform;
				}else if(rune_sol_name == "mummybig"){
					temp_obj.transform.parent = runelist[6].transform.Find(rune_name[_runeinfo [i].type]).Find("Grid").transform;
				}else if(rune_sol_name == "reapermagic"){
					temp_obj.transform.parent = runelist[7].transform.Find(rune_name[_runeinfo [i].type]).Find("Grid").transform;
				}
				
				
				
				// Stacks the rows downwards: index 0 sits at y 0, index 1 at -150, index 2 at
				// -300.
				temp_obj.transform.localPosition = new Vector3(0f, -(index*150),0f);
				// Changing the parent keeps the row's world scale, so its local scale is reset to
				// one under the grid.
				temp_obj.transform.localScale = Vector3.one;
				
				index++;
				
				// Resets the count so the next matching set starts from zero.
				checker = 0;
			}
		}
	}
	
	/// <summary>
	/// Needs StartInit to have run first. The three requests run at the same time and can finish in
	/// any order. Because both the gift and rune callbacks call Init2, the rows end up showing both
	/// owned runes and claimed sets once both have returned.
	/// </summary>
	public void Init () {
			
		menuMng.worldCol.SetActive (true);
		
		// Clears the old pulse targets before starting the pulse; the callbacks and Init2 then add
		// the current ones.
		effect_obj.Clear();
		StartCoroutine (effect_go());
		StartCoroutine("GetPetBookInfo");
		StartCoroutine("GetGiftBookInfo");
		StartCoroutine("GetRuneBookInfo");
		

		//Rune book init
		ChangeMenu("menu_pet");
		ChangeRuneMenu("menu_attack");
		
		ChangePetMenu("menu_air");
	}
	
	/// <summary>
	/// The response is a JSON object keyed "1".."n". Each value has four underscore-separated
	/// parts: element or "jjuguri", grade, level and gift flag. For example, "air_lowest_3_0" sets
	/// _petinfo[0,1] to level 3 with the gift unclaimed.
	/// </summary>
	private IEnumerator GetPetBookInfo(){
		WWWForm form = new WWWForm ();
		form.AddField("uid", DataBase.Instance.uid); 

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if (!iserror) {
				// The literal body "error" opens error popup 0; a transport failure opens popup 1.
				if(wwwtext == "error"){
					BackGround.Instance.OpenErrorPopup("GETPETBOOKINFO",0);
				}else{
					Dictionary <string, string> returntext = JsonConvert.DeserializeObject<Dictionary<string,string>>(wwwtext);
					
					// A non-numeric level or flag makes int.Parse throw, and any value with fewer
					// than four parts fails at the index.
					for(int i=1; i<returntext.Count+1; i++){
						tempstr = returntext[i.ToString()].Split('_');
						for(int j =0; j<4; j++){
							for(int k=0; k<15; k++){
								// An entry for the shared pet writes slot 0 of all four element
								// rows, keeping the mirrored copies in step.
								if(tempstr[0] == "jjuguri"){
									_petinfo[0,0].pet_lv = int.Parse(tempstr[2]);
									_petinfo[0,0].bool_gift = int.Parse(tempstr[3]);
									
									_petinfo[1,0].pet_lv = int.Parse(tempstr[2]);
									_petinfo[1,0].bool_gift = int.Parse(tempstr[3]);
									
									_petinfo[2,0].pet_lv = int.Parse(tempstr[2]);
									_petinfo[2,0].bool_gift = int.Parse(tempstr[3]);
									
									_petinfo[3,0].pet_lv = int.Parse(tempstr[2]);
									_petinfo[3,0].bool_gift = int.Parse(tempstr[3]);
									
								}else if(tempstr[0] == attribute_name[j] && tempstr[1] == pet_name[k]){
									_petinfo[j,k].pet_lv = int.Parse(tempstr[2]);
									_petinfo[j,k].bool_gift = int.Parse(tempstr[3]);
								}
							}
						}	
					}
					
					
					// Paints the pet panels only after all entries have been read.
					setIme();
				}
			}else{
				BackGround.Instance.OpenErrorPopup("GETPETBOOKINFO",1);
			}
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/getPetBook.php", "book_getpetbook", sv));
	}
	
	/// <summary>
	/// The response values are rune keys. A body of two characters or fewer is treated as owning no
	/// runes, but the rows are still built; a body of "error" builds nothing here.
	/// </summary>
	private IEnumerator GetRuneBookInfo(){
		WWWForm form = new WWWForm ();
		form.AddField("uid", DataBase.Instance.uid); 
		
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if (!iserror) {
				if(wwwtext == "error"){
				}else{
					if(wwwtext.Length <=2){
					}else{
						Dictionary <string, string> returntext = JsonConvert.DeserializeObject<Dictionary<string,string>>(wwwtext);
						
						// Each rune goes into the list for its soldier and type. A soldier or type
						// that no branch knows leaves whichever list was chosen last, starting
						// with shieldelemental attack.
						List<string> user_rune = rune_shieldelemental_attack;
						string runeit = "";
						
						for(int i=1; i<returntext.Count+1; i++){
							if(DataBase.Instance.runeInfoList[returntext[i.ToString()]].solidier == "shieldelemental"){
								runeit = DataBase.Instance.runeInfoList[returntext[i.ToString()]].type;
								if(runeit == "attack"){
									user_rune = rune_shieldelemental_attack;
								}else if(runeit == "defence"){
									user_rune = rune_shieldelemental_defence;
								}else if(runeit == "support"){
									user_rune = rune_shieldelemental_support;
								}
							}else if(DataBase.Instance.runeInfoList[returntext[i.ToString()]].solidier == "goblinwarrior"){
								runeit = DataBase.Instance.runeInfoList[returntext[i.ToString()]].type;
								if(runeit == "attack"){
									user_rune = rune_goblinwarrior_attack;
								}else if(runeit == "defence"){
									user_rune = rune_goblinwarrior_defence;
								}else if(runeit == "support"){
									user_rune = rune_goblinwarrior_support;
								}
							}else if(DataBase.Instance.runeInfoList[returntext[i.ToString()]].solidier == "skeletonarcher"){
								runeit = DataBase.Instance.runeInfoList[returntext[i.ToString()]].type;
								if(runeit == "attack"){
									user_rune = rune_skeletonarcher_attack;
								}else if(runeit == "defence"){
									user_rune = rune_skeletonarcher_defence;
								}else if(runeit == "support"){
									user_rune = rune_skeletonarcher_support;
								}
							}else if(DataBase.Instance.runeInfoList[returntext[i.ToString()]].solidier == "goblinbig"){
								runeit = DataBase.Instance.runeInfoList[returntext[i.ToString()]].type;
								if(runeit == "attack"){
									user_rune = rune_goblinbig_attack;
								}else if(runeit == "defence"){
									user_rune = rune_goblinbig_defence;
								}else if(runeit == "support"){
									user_rune = rune_goblinbig_support;
								}
							}else if(DataBase.Instance.runeInfoList[returntext[i.ToString()]].solidier == "reapermagic"){
								runeit = DataBase.Instance.runeInfoList[returntext[i.ToString()]].type;
								if(runeit == "attack"){
									user_rune = rune_reapermagic_attack;
								}else if(runeit == "defence"){
									user_rune = rune_reapermagic_defence;
								}else if(runeit == "support"){
									user_rune = rune_reapermagic_support;
								}
							}else if(DataBase.Instance.runeInfoList[returntext[i.ToString()]].solidier == "mummybig"){
								runeit = DataBase.Instance.runeInfoList[returntext[i.ToString()]].type;
								if(runeit == "attack"){
									user_rune = rune_mummybig_attack;
								}else if(runeit == "defence"){
									user_rune = rune_mummybig_defence;
								}else if(runeit == "support"){
									user_rune = rune_mummybig_support;
								}
							}else if(DataBase.Instance.runeInfoList[returntext[i.ToString()]].solidier == "goblinmagic"){
								runeit = DataBase.Instance.runeInfoList[returntext[i.ToString()]].type;
								if(runeit == "attack"){
									user_rune = rune_goblinmagic_attack;
								}else if(runeit == "defence"){
									user_rune = rune_goblinmagic_defence;
								}else if(runeit == "support"){
									user_rune = rune_goblinmagic_support;
								}
							}else if(DataBase.Instance.runeInfoList[returntext[i.ToString()]].solidier == "gabbywarrior"){
								runeit = DataBase.Instance.runeInfoList[returntext[i.ToString()]].type;
								if(runeit == "attack"){
									user_rune = rune_gabbywarrior_attack;
								}else if(runeit == "defence"){
									user_rune = rune_gabbywarrior_defence;
								}else if(runeit == "support"){
									user_rune = rune_gabbywarrior_support;
								}
							}
							
							
							// Adds two forms per rune. For key "k" with grade 3, the list gets
							// "k_3" and "k_x", so set slots naming grade 3 or x both count as
							// owned.
							user_rune.Add(returntext[i.ToString()] + "_" + DataBase.Instance.runeInfoList[returntext[i.ToString()]].grade);
							user_rune.Add(returntext[i.ToString()] + "_" + "x");
						}
					}
					
					
					Init2();
					
				}
			}else{
				// A transport failure shows an exit popup built from localised texts 208 and 209.
				BackGround.Instance.OpenPopup(Language.Instance.GetText(208) + "C002 (4) \n\n" + Language.Instance.GetText(209), "exit");
			}
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/getRuneBook.php", "book_getrunebook", sv));
	}

	 /// <summary>
	 /// Stops this component's coroutines, including the endless pulse; Init starts it again next
	 /// time.
	 /// </summary>
	 void OnDisable(){
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Fetches the ids of rune sets whose gift was already claimed, then rebuilds the rows so that
	/// those gifts stay hidden.
	/// </summary>
	private IEnumerator GetGiftBookInfo(){
		WWWForm form = new WWWForm ();
		form.AddField("uid", DataBase.Instance.uid); 
		
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			// Clears the list before looking at the result, so even an error response leaves no
			// stale ids.
			mySetName_success.Clear();
			if (!iserror) {
				if(wwwtext == "error"){
					BackGround.Instance.OpenPopup(Language.Instance.GetText(208) + "C002 (5) \n\n" + Language.Instance.GetText(209), "exit");
				}else{
					// An empty or null-like body means nothing has been claimed; Init2 still runs
					// afterwards.
					if(wwwtext != "[]" && wwwtext != string.Empty && wwwtext != null && wwwtext != "null"){
						Dictionary <string, string> returntext = JsonConvert.DeserializeObject<Dictionary<string,string>>(wwwtext);
						
						if(wwwtext.Length > 2){
							for(int i = 1; i< returntext.Count+1; i++) {
								// Each value must be an integer set id, or int.Parse throws.
								mySetName_success.Add(int.Parse(returntext[i.ToString()]));
							}
						}
					}
					Init2();
				}
			}else{
				BackGround.Instance.OpenPopup(Language.Instance.GetText(208) + "C002 (6) \n\n" + Language.Instance.GetText(209), "exit");
			}
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/getGiftBook.php", "book_getgiftbook", sv));
	}
	

	
	/// <summary>
	/// Button entry point: the clicked object's name, "menu_pet" or "menu_rune", selects the tab.
	/// </summary>
	public void ChangeMenu(GameObject g) {
		AudioManager.Instance.Play (9);
		ChangeMenu (g.name);
	}
	
	/// <summary>
	/// Hides the previous panel and darkens both tabs, then lights the chosen one. An unknown
	/// string keeps state unchanged, so the same panel is shown again with both tabs off.
	/// </summary>
	public void ChangeMenu(string str) {
		beforestate = state;
		
		menupanel[beforestate].SetActive(false);
		
		//state 0 : lab 1: rune
		menuout [1].GetComponent<UISprite> ().spriteName = "tab_rune_off";
		menuout [0].GetComponent<UISprite> ().spriteName = "tab_lab_pet_off";

		switch (str) {
		case "menu_rune":
			state = RUNE;
			menuout[1].GetComponent<UISprite>().spriteName = "tab_rune_on";
			label_smalltitle.text = Language.Instance.GetText(356);
			// The max-level label belongs to the pet view and is hidden on the rune tab.
			transform.Find("label_maxlv").gameObject.SetActive(false);
			break;
		case "menu_pet":
			state = PET;
			menuout[0].GetComponent<UISprite>().spriteName = "tab_lab_pet_on";
			label_smalltitle.text = Language.Instance.GetText(291);
			transform.Find("label_maxlv").gameObject.SetActive(true);
			break;
		}
		
		menupanel [state].SetActive (true);
	}


	/// <summary>
	/// Button entry point; the object name chooses the element.
	/// </summary>
	public void ChangePetMenu(GameObject g) {
		ChangePetMenu (g.name);
	}
	
	public void ChangePetMenu(string str) {
		AudioManager.Instance.Play (9);
		petbeforestate = petstate;
		// Hides every element panel first, so only the selected one stays active.
		for (int i = 0; i<petpanel.Length; i++) {
			petpanel[i].SetActive(false);
		}
		
		petmenuout [0].GetComponent<UISprite> ().spriteName = "tab_elemental_air_off";
		petmenuout [1].GetComponent<UISprite> ().spriteName = "tab_elemental_earth_off";
		petmenuout [2].GetComponent<UISprite>().spriteName = "tab_elemental_water_off";
		petmenuout [3].GetComponent<UISprite>().spriteName = "tab_elemental_fire_off";
		
		switch (str) {
		case "menu_air":
			petmenuout[0].GetComponent<UISprite>().spriteName = "tab_elemental_air_on";
			petstate = AIR;
			break;
		case "menu_earth":
			petmenuout[1].GetComponent<UISprite>().spriteName = "tab_elemental_earth_on";
			petstate = EARTH;
			break;
		case "menu_water":
			petmenuout[2].GetComponent<UISprite>().spriteName = "tab_elemental_water_on";
			petstate = WATER;
			break;
		case "menu_fire":
			petmenuout[3].GetComponent<UISprite>().spriteName = "tab_elemental_fire_on";
			petstate = FIRE;
			break;
		}
		
		// An unrecognised name keeps the previous petstate, so that panel is shown again.
		petpanel [petstate].SetActive (true);
	}
	
	
	/// <summary>
	/// Paints every pet slot from its level and gift flag. A level above 0 turns the slot and image
	/// on. Locked slots, 5 and above, show a lock and have their collider disabled, so petPopup
	/// cannot open them.
	/// </summary>
	private void setIme(){
		string ime_check = "off";
		for(int i=0; i<4; i++){
			for(int j =0; j<15; j++){
				
				if(_petinfo[i,j].pet_lv > 0){
					ime_check = "on";
				}else{
					ime_check = "off";
				}
				
				_petinfo[i,j].slot.spriteName = "book_slot_" + ime_check;
				
				if(j == 0){
					_petinfo[i,j].pet_img.spriteName = "pet_jjugurijjuguri_" + ime_check;
				}else if(j > 0 && j < 5){
					_petinfo[i,j].pet_img.spriteName = "pet_" + attribute_name[i] + "_" + pet_name[j] + "_" + ime_check;
				}else if(j >= 5){
					_petinfo[i,j].pet_img.spriteName = "book_lock";
					_petinfo[i,j].pet_img.GetComponent<BoxCollider>().enabled = false;
				}
				
				
				// Three display cases, in order: a level partly grown shows the gauge; a level at
				// its cap with the gift unclaimed shows the gift and effect; a claimed gift hides
				// the gauge. Each case also lights the line leading into the slot.
				if(_petinfo[i,j].pet_lv < _petinfo[i,j].pet_maxlv && _petinfo[i,j].pet_lv > 0) {
					if (j > 0) {
						_petinfo[i,j-1].line_img.SetActive (true);
					}

					float temp_float1 = _petinfo[i,j].pet_lv;
					float temp_float2 = _petinfo[i,j].pet_maxlv;
					
					// The loop below runs while k is less than this fraction, so the number of
					// segments rounds up. For example, level 3 of 10 gives 3.0 and three segments,
					// while level 1 of 30 gives 0.33 and one segment.
					float temp_float = temp_float1/temp_float2*10;

					for (int k =0 ; k<10 ; k++) {
						_petinfo[i,j].lv_gauge_back[k].SetActive(true);
					}
					for (int k =0 ; k<temp_float ; k++) {
						_petinfo[i,j].lv_gauge[k].SetActive(true);
					}
				} else if (_petinfo[i,j].bool_gift == 0 && _petinfo[i,j].pet_lv == _petinfo[i,j].pet_maxlv) {
					
					if (j > 0) {
						_petinfo[i,j-1].line_img.SetActive (true);
					}

					_petinfo[i,j].gift_img.gameObject.SetActive(true);
					_petinfo[i,j].effect.SetActive (true);
					
					for (int k =0 ; k<10 ; k++) {
						_petinfo[i,j].lv_gauge_back[k].SetActive(false);
						_petinfo[i,j].lv_gauge[k].SetActive(false);
					}
					
					// Registers the effect so that effect_go pulses it until the gift is claimed.
					effect_obj.Add(_petinfo[i,j].effect.gameObject);
					
				}else if (_petinfo[i,j].bool_gift == 1) {
					
					if (j > 0) {
						_petinfo[i,j-1].line_img.SetActive (true);
					}
					
					for (int k =0 ; k<10 ; k++) {
						_petinfo[i,j].lv_gauge_back[k].SetActive(false);
						_petinfo[i,j].lv_gauge[k].SetActive(false);
					}
				}
				
				// Resizes each image widget to its new sprite's native size after the sprite name
				// changed.
				_petinfo[0,j].pet_img.MakePixelPerfect ();
				_petinfo[1,j].pet_img.MakePixelPerfect ();
				_petinfo[2,j].pet_img.MakePixelPerfect ();
				_petinfo[3,j].pet_img.MakePixelPerfect ();
			}
		}
		
		// Hides the loading label and shows the pet panel and both tab buttons, so the tabs appear
		// only after the pet data has arrived.
		label_loading.SetActive(false);
		menupanel[0].SetActive(true);
		
		transform.Find("label_maxlv").gameObject.SetActive(true);
		
		transform.Find("menu_pet").gameObject.SetActive(true);
		transform.Find("menu_rune").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Gift button handler for pet slots; the server call runs as a coroutine on this object.
	/// </summary>
	public void giftclick(GameObject g) {
		StartCoroutine(BringGift(g));
	}

	/// <summary>
	/// Gift button handler for complete rune sets.
	/// </summary>
	public void giftclick_rune(GameObject g) {
		StartCoroutine(BringGift_rune(g));
	}

	
	/// <summary>
	/// Reads the name that Init2 gave to the hidden child. For example, "a_k_3" gives soldier "a"
	/// and rune key "k". The rune's details then fill the shared view window.
	/// </summary>
	public void runePopup(GameObject g) {
		AudioManager.Instance.Play (9);
		string[] temp = g.transform.parent.Find("rune_name").GetChild (0).name.Split ('_');
		
		viewRuneSolidier = temp[0];
		viewRuneName = temp[1];
		
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.DisableBBS();
		menuMng.mng_viewwindow.SetViewType("info");
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.runeInfoList[viewRuneName].runename);
		menuMng.mng_viewwindow.SetTitleColor(CommonValue.Instance.GetRuneColor(DataBase.Instance.runeInfoList[viewRuneName].grade));
		menuMng.mng_viewwindow.SetSkillBtn(false, false, false);
		
		menuMng.mng_viewwindow.SetSmallIcon("bigicon","sol_"+viewRuneSolidier,0.7f);
		
		int i = 0;
		
		// Copies the four attribute values in the same order as attritype.
		tempval[0] = DataBase.Instance.runeInfoList[viewRuneName].attrivalue[0];
		tempval[1] = DataBase.Instance.runeInfoList[viewRuneName].attrivalue[1];
		tempval[2] = DataBase.Instance.runeInfoList[viewRuneName].attrivalue[2];
		tempval[3] = DataBase.Instance.runeInfoList[viewRuneName].attrivalue[3];
		
		// Row 0 always shows the rune grade, so the abilities start at row 1.
		menuMng.mng_viewwindow.SetInfoIcon (0,"infoicon_grade",string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle (0,Language.Instance.GetText (1209));
		menuMng.mng_viewwindow.SetInfoValue (0, CommonValue.Instance.GetRuneText ("grade", DataBase.Instance.runeInfoList[viewRuneName].grade), CommonValue.Instance.GetRuneColor(DataBase.Instance.runeInfoList[viewRuneName].grade));
		
		i = 1;
		
		// Only attribute types other than "x" get a row, and the rows are packed. For example,
		// types {t1, x, t2, x} fill rows 1 and 2.
		if (DataBase.Instance.runeInfoList[viewRuneName].attritype[0] != "x") {
			menuMng.mng_viewwindow.SetAbility(i, DataBase.Instance.runeInfoList[viewRuneName].attritype[0], tempval[0]);
			i++;
		}
		if (DataBase.Instance.runeInfoList[viewRuneName].attritype[1] != "x") {
			menuMng.mng_viewwindow.SetAbility(i, DataBase.Instance.runeInfoList[viewRuneName].attritype[1], tempval[1]);
			i++;
		}
		if (DataBase.Instance.runeInfoList[viewRuneName].attritype[2] != "x") {
			menuMng.mng_viewwindow.SetAbility(i, DataBase.Instance.runeInfoList[viewRuneName].attritype[2], tempval[2]);
			i++;
		}
		if (DataBase.Instance.runeInfoList[viewRuneName].attritype[3] != "x") {
			menuMng.mng_viewwindow.SetAbility(i, DataBase.Instance.runeInfoList[viewRuneName].attritype[3], tempval[3]);
			i++;
		}
		
		menuMng.mng_viewwindow.SetBigImg("bigicon","stone_"+DataBase.Instance.runeInfoList[viewRuneName].type+"_"+DataBase.Instance.runeInfoList[viewRuneName].grade,1f);
		menuMng.mng_viewwindow.SetInfo("center", DataBase.Instance.GetRuneInfoText(viewRuneName, "info"));
	}
	
	/// <summary>
	/// g is the image inside a slot named "pet_&lt;grade&gt;", and its grandparent is the element
	/// panel. The element is taken from the second underscore-separated part of the panel name and
	/// lower-cased. The shared pet uses "jjuguri" for both type and grade.
	/// </summary>
	public void petPopup(GameObject g) {
		AudioManager.Instance.Play (9);
		string[] temp = g.transform.parent.parent.name.Split ('_');
		viewpettype = temp[1];
		
		temp = g.transform.parent.name.Split ('_');
		
		if(temp[1] != "jjugurijjuguri"){
			viewpettype = viewpettype.ToLower();
			
			viewpetgrade = temp[1];
		}else{
			viewpettype = "jjuguri";
			viewpetgrade = "jjuguri";
		}
		
		menuMng.mng_viewwindow.Init();

		menuMng.mng_viewwindow.SetBBSType("pet",viewpettype + viewpetgrade);

		menuMng.mng_viewwindow.SetViewType("info");
		
		menuMng.mng_viewwindow.SetInfo("center", DataBase.Instance.GetText("petInfo_story", viewpettype+viewpetgrade));
		
		// The level shown is the number of lit gauge segments, not pet_lv. Level 3 of 30 lights
		// one segment and looks up level 1.
		tempPetLevel = 0;
		
		for(int i=0; i<10; i++){
			if(g.transform.parent.Find("lv").Find("lv_img"+i).gameObject.activeSelf){
				tempPetLevel++;
			}
		}
		
		// No lit segment means the pet is at its cap, has a claimed gift or is not owned; all of
		// these are shown as level 10.
		if(tempPetLevel == 0){
			tempPetLevel = 10;
		}
		if(viewpetgrade != "jjuguri"){
			menuMng.mng_viewwindow.SetSmallIcon("iller",DataBase.Instance.petInfoList[viewpettype+viewpetgrade].elemental,1f);
		}
		
		// Builds the stat key, for example "air" + "lowest" + "_" + "4" gives "airlowest_4"; the
		// same key is kept for ViewPetSkill.
		now_name = viewpettype + viewpetgrade + "_" + tempPetLevel;
		menuMng.mng_viewwindow.SetSkillBtn(true, true, false);
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("petInfo_title", viewpettype+viewpetgrade) + " " + Language.Instance.GetText(43) + " " + tempPetLevel);
		menuMng.mng_viewwindow.SetInfoIcon (0,"infoicon_power",string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle (0,Language.Instance.GetText (1200));
		menuMng.mng_viewwindow.SetInfoValue (0,DataBase.Instance.petStatList[now_name].power.ToString(),default(Color));
		menuMng.mng_viewwindow.SetInfoIcon (1,"infoicon_attackspeed",string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle (1,Language.Instance.GetText (1203));
		menuMng.mng_viewwindow.SetInfoValue (1,DataBase.Instance.petStatList[now_name].attackspeed.ToString(),default(Color));
		menuMng.mng_viewwindow.SetInfoIcon (2,"infoicon_attackrange",string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle (2,Language.Instance.GetText (161));
		menuMng.mng_viewwindow.SetInfoValue (2,DataBase.Instance.petStatList[now_name].range.ToString(),default(Color));
		
		menuMng.mng_viewwindow.SetInfoIcon (3,"infoicon_skill",string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle (3,Language.Instance.GetText (1234));
		menuMng.mng_viewwindow.SetInfoValue (3,DataBase.Instance.GetText("petInfo_attackname", viewpettype+viewpetgrade),default(Color));
		
		menuMng.mng_viewwindow.SetInfoIcon (4,"infoicon_skill",string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle (4,Language.Instance.GetText (1235));
		menuMng.mng_viewwindow.SetInfoValue (4,DataBase.Instance.GetText("petInfo_skillname", viewpettype+viewpetgrade),default(Color));
		
		// Both skill buttons call ViewPetSkill on this object, which uses the pet stored by this
		// popup.
		menuMng.mng_viewwindow.SetSkillBtnInfo (0,3,gameObject,"ViewPetSkill");
		menuMng.mng_viewwindow.SetSkillBtnInfo (1,4,gameObject,"ViewPetSkill");
		
		menuMng.mng_viewwindow.SetBigImg("iller","iller_pet_"+viewpettype+viewpetgrade,1f);
	}
	
	/// <summary>
	/// Depends on viewpettype, viewpetgrade and now_name being set by the most recent petPopup.
	/// </summary>
	private void ViewPetSkill(GameObject g){
		AudioManager.Instance.Play (9);
		string pet_type = viewpettype;
		string pet_grade = viewpetgrade;
		
		if(g.name == "skillbtn_0"){
			tempStr = DataBase.Instance.GetText("petInfo_attackstory", pet_type+pet_grade);
			// Replace swaps every occurrence of the capital letter, so the story text may use A
			// and Z only as placeholders. For example, attackper 0.25 turns A into "0.25" and Z
			// into "25".
			tempStr = tempStr.Replace("A", DataBase.Instance.petStatList[now_name].attackper.ToString());
			tempStr = tempStr.Replace("Z", (DataBase.Instance.petStatList[now_name].attackper*100).ToString());
			menuMng.mng_viewwindow.SetSkillInfo(0, tempStr);

		}else{
			tempStr = DataBase.Instance.GetText("petInfo_skillstory", pet_type+pet_grade);
			// Same placeholder scheme for the skill text: B and C take the raw ratios, S and K
			// take those ratios times 100.
			tempStr = tempStr.Replace("B", DataBase.Instance.petStatList[now_name].skillper.ToString());
			tempStr = tempStr.Replace("S", (DataBase.Instance.petStatList[now_name].skillper*100).ToString());
			tempStr = tempStr.Replace("C", DataBase.Instance.petStatList[now_name].skillper2.ToString());
			tempStr = tempStr.Replace("K", (DataBase.Instance.petStatList[now_name].skillper2*100).ToString());
			menuMng.mng_viewwindow.SetSkillInfo(1, tempStr);
			
		}
	}
	
	/// <summary>
	/// Works out the pet type and grade from the slot's and panel's names, then asks the server to
	/// grant that pet's gift.
	/// </summary>
	private IEnumerator BringGift(GameObject g){
		string[] temp = g.transform.parent.parent.name.Split ('_');
		string pet_type = temp[1];
		
		temp = g.transform.parent.name.Split ('_');
		string pet_grade;
		
		if(temp[1] != "jjugurijjuguri"){
			// Maps the upper-case element names to the lower-case form the server expects; any
			// other value is sent unchanged.
			if(pet_type == "AIR"){
				pet_type = "air";
			}else if(pet_type == "EARTH"){
				pet_type = "earth";
			}else if(pet_type == "WATER"){
				pet_type = "water";
			}else if(pet_type == "FIRE"){
				pet_type = "fire";
			}
			
			pet_grade = temp[1];
		}else{
			pet_type = "jjuguri";
			pet_grade = "jjuguri";
		}
		
		WWWForm form = new WWWForm ();
		form.AddField("uid", DataBase.Instance.uid); 
		form.AddField("pettype", pet_type); 
		form.AddField("petgrade", pet_grade); 
		
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if (!iserror) {
				if(wwwtext == "error"){
					BackGround.Instance.OpenErrorPopup("BOOKBRINGPETGIFT",0);
				}else{
					// Hides the clicked gift and its effect and removes the effect from
					// effect_obj; otherwise effect_go would activate it again on the next tick.
					g.SetActive(false);
					
					g.transform.parent.transform.Find("effect").gameObject.SetActive(false);
					effect_obj.Remove(g.transform.parent.transform.Find("effect").gameObject);
					
					// The shared pet is mirrored across four panels, so all four copies are marked
					// claimed and their gift visuals hidden.
					if(pet_type == "jjuguri"){
						_petinfo[0,0].bool_gift = 1;
						_petinfo[1,0].bool_gift = 1;
						_petinfo[2,0].bool_gift = 1;
						_petinfo[3,0].bool_gift = 1;
						_petinfo[0,0].effect.gameObject.SetActive(false);
						_petinfo[1,0].effect.gameObject.SetActive(false);
						_petinfo[2,0].effect.gameObject.SetActive(false);
						_petinfo[3,0].effect.gameObject.SetActive(false);
						_petinfo[0,0].gift_img.gameObject.SetActive(false);
						_petinfo[1,0].gift_img.gameObject.SetActive(false);
						_petinfo[2,0].gift_img.gameObject.SetActive(false);
						_petinfo[3,0].gift_img.gameObject.SetActive(false);
						
						effect_obj.Remove(_petinfo[0,0].effect);
						effect_obj.Remove(_petinfo[1,0].effect);
						effect_obj.Remove(_petinfo[2,0].effect);
						effect_obj.Remove(_petinfo[3,0].effect);
						
					}

					// The response has the form "amount|cash". For example, "50|1200" shows text
					// 146 with X replaced by 50 and stores 1200 as cash.
					menuMng.OpenPopupWindow(Language.Instance.GetText(146).Replace("X",wwwtext.Split('|')[0]));
					SaveLoadManager.Instance.SetProperty("cash",int.Parse(wwwtext.Split('|')[1]));
					menuMng.RefreshMoney();
					
				}
			}else{
				BackGround.Instance.OpenErrorPopup("BOOKBRINGPETGIFT",1);
			}
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/bringPetBook.php", "book_bringpetbook", sv));
	}
	

	/// <summary>
	/// The set id comes from the row name that Init2 set. The gift count is found by scanning
	/// _runeinfo, where the last match wins and no match leaves 0.
	/// </summary>
	private IEnumerator BringGift_rune(GameObject g){
		int set_name = int.Parse(g.transform.parent.parent.name);
		string gift_name = string.Empty;
		int gift_count = 0;
		
		for (int i = 0; i < _runeinfo.Length; i++) {
			if(_runeinfo[i].setname == set_name){
				gift_name = _runeinfo[i].giftname;
				gift_count = _runeinfo[i].giftcount;
			}
		}
		
		WWWForm form = new WWWForm ();
		form.AddField("uid", DataBase.Instance.uid); 
		form.AddField("setname", set_name); 
		form.AddField("gift_count", gift_count); 
		
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if (!iserror) {
				if(wwwtext == "error"){
					BackGround.Instance.OpenPopup(Language.Instance.GetText(208) + "C003 (7) \n\n" + Language.Instance.GetText(209), "exit");
				}else{
					g.SetActive(false);
					// Hides the whole gift object, including the effect, not just the button.
					g.transform.parent.gameObject.SetActive(false);
					
					effect_obj.Remove(g.transform.parent.transform.Find("effect").gameObject);
					
					// Recording the id makes the next Init2 hide this set's gift instead of
					// offering it again.
					mySetName_success.Add(set_name);

					menuMng.OpenPopupWindow (Language.Instance.GetText(146).Replace("X",gift_count.ToString()));

					// The response body is the new cash total; a non-integer body makes int.Parse
					// throw.
					SaveLoadManager.Instance.SetProperty("cash",int.Parse(wwwtext));
					
					menuMng.RefreshMoney();
				}
			}else{
				BackGround.Instance.OpenPopup(Language.Instance.GetText(208) + "C003 (8) \n\n" + Language.Instance.GetText(209), "exit");
			}
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/bringRuneBook.php", "book_bringrunebook", sv));
	}

	/// <summary>
	/// Resets the pulse state as well, so the next effect_go starts from scale 1 and step 0.
	/// </summary>
	public void Close() {
		StopAllCoroutines ();
		
		menuMng.CloseBigPanel (gameObject);
		
		scale = Vector2.one;
		count = 0;
	}
	
	/// <summary>
	/// Objects pulsed by effect_go, filled by Init2 and setIme. Rows destroyed by Init2 leave
	/// destroyed entries, which compare equal to null in Unity and are skipped.
	/// </summary>
	private List<GameObject> effect_obj = new List<GameObject>();
	private Vector2 scale = Vector2.one;
	
	
	/// <summary>
	/// Every 0.1 s sets every listed effect to the current scale, changing it by 0.1. From count 0
	/// it grows for six ticks to 1.6 and then shrinks for five ticks to 1.1; when count passes 10
	/// it resets to 1, so later cycles peak at 1.5.
	/// </summary>
	public IEnumerator effect_go() {
		
		for(int i =0; i<effect_obj.Count; i++){
			// Any entry that was destroyed before the first pass makes activeSelf throw here,
			// because this loop has no null check.
			if(!effect_obj[i].activeSelf){
				effect_obj[i].SetActive(true);
			}
		}
		while(true){
			for(int i =0; i<effect_obj.Count; i++){
				if(effect_obj[i] != null){
					// Re-activates hidden effects on every tick, so an effect stays hidden only
					// once it has been removed from the list.
					if(!effect_obj[i].activeSelf){
						effect_obj[i].SetActive(true);
					}
					effect_obj[i].transform.localScale = scale;
				}
			}
			yield return new WaitForSeconds(0.1f);
			
			if(count <= 5){
				scale.x += 0.1f;
				scale.y += 0.1f;
			}else if(count <= 10){
				scale.x -= 0.1f;
				scale.y -= 0.1f;
			}else{
				count = 0;
				scale = Vector2.one;
			}
			
			
			count++;
		}
	}
	
	/// <summary>
	/// Step counter for the pulse, shared with Close, which resets it.
	/// </summary>
	private int count = 0;
	
	//----
	
	private void OpenChangeList(){
		// Shows or hides the soldier chooser on each call.
		AudioManager.Instance.Play (9);
		if (runeHide.activeSelf) {
			runeHide.SetActive(false);
		} else {
			runeHide.SetActive(true);
		}
	}
	
	/// <summary>
	/// Button entry point; the object's name is a soldier name, or "x" to just close the chooser.
	/// </summary>
	private void ChangeRuneList(GameObject g) {
		AudioManager.Instance.Play (9);
		ChangeRuneList (g.name);
	}
	
	/// <summary>
	/// Switching soldier always goes back to the attack category. The method shows the panel named
	/// "rune_" plus the soldier under the rune tab, hides the other seven, shows only the attack
	/// scroll and rebuilds the rows.
	/// </summary>
	private void ChangeRuneList(string str){
		if (str == "x") {
			runeHide.SetActive(false);
		} else {

			rune_sol_name = str;
			rune_type_name = "attack";
			
			runeSelectSolImg.spriteName = "sol_" + str;
			
			runeHide.SetActive(false);
			
			// The panel must exist under menupanel[RUNE] with this exact name, or gameObject is
			// read from null.
			rune_sol = menupanel[RUNE].transform.Find("rune_"+str).gameObject;
			
			for(int i =0; i<runelist.Length; i++){
				runelist[i].SetActive(false);
			}
			
			rune_sol.SetActive(true);
			
			for(int i=0;i<3;i++){
				// Points the scroll roots at the new soldier's panels, so ChangeRuneMenu toggles
				// the right ones.
				scrollroot[i] = rune_sol.transform.Find(rune_name[i]).gameObject;
				if(i == 0){
					scrollroot[i].SetActive(true);
				}else{
					scrollroot[i].SetActive(false);
				}
			}
			
			Init2();
			
		}
	}
	
	/// <summary>
	/// Button entry point; the object name picks the category.
	/// </summary>
	private void ChangeRuneMenu(GameObject g) {
		ChangeRuneMenu (g.name);
	}
	
	/// <summary>
	/// Hides all three scroll views, lights the chosen tab and title, rebuilds the rows for that
	/// category, then shows its scroll view. An unknown name keeps the previous category.
	/// </summary>
	private void ChangeRuneMenu(string str) {
		AudioManager.Instance.Play (9);
		runebeforestate = runestate;
		
		for (int i = 0; i < 3; i++) {
			scrollroot [i].SetActive (false);
		}
		
		runemenuout [0].GetComponent<UISprite> ().spriteName = "tab_rune_attack_off";
		runemenuout [1].GetComponent<UISprite> ().spriteName = "tab_rune_defence_off";
		runemenuout [2].GetComponent<UISprite> ().spriteName = "tab_rune_support_off";
		
		switch (str) {
		case "menu_attack":

			runemenuout [0].GetComponent<UISprite> ().spriteName = "tab_rune_attack_on";
			runestate_str = "attack";
			label_smalltitle.text = Language.Instance.GetText(284);
			runestate = RUNE_ATTACK;
			break;
		case "menu_defence":
			
			runemenuout [1].GetComponent<UISprite> ().spriteName = "tab_rune_defence_on";
			runestate_str = "defence";
			label_smalltitle.text = Language.Instance.GetText(285);
			runestate = RUNE_DEFENCE;
			break;
		case "menu_support":
			
			runemenuout [2].GetComponent<UISprite> ().spriteName = "tab_rune_support_on";
			runestate_str = "support";
			label_smalltitle.text = Language.Instance.GetText(286);
			runestate = RUNE_SUPPORT;
			break;
		}
		
		// Init2 reads rune_type_name, so it must be updated before the rebuild below.
		rune_type_name = runestate_str;
		
		Init2 ();
		
		scrollroot[runestate].SetActive(true);
	}
	
	
	
	/// <summary>
	/// Per-slot UI references and state. pet_lv 0 means not owned, and bool_gift 1 means the gift
	/// was claimed. Being a struct, it must be changed through the array element, never through a
	/// copy.
	/// </summary>
	public struct _Petinfo{
		public UISprite slot;
		public UISprite pet_img;
		public GameObject[] lv_gauge;
		public GameObject[] lv_gauge_back;
		public UISprite gift_img;
		public GameObject line_img;
		public GameObject effect;
		public int pet_lv;
		public int pet_maxlv;
		public int bool_gift;
	}
	
	//---------------------------------------------------- rune
	
	public struct _Runeinfo{
		/// <summary>
		/// type 0, 1 or 2 indexes rune_name. rune1 to rune5 hold "key_grade" or "x". setname is the
		/// numeric id used as the row name and sent to the server.
		/// </summary>
		public int type;
		public string solidier;
		public int setname;
		public string setinfo;
		public string rune1;
		public string rune2;
		public string rune3;
		public string rune4;
		public string rune5;
		public string giftname;
		public int giftcount;
	}
	
	/// <summary>
	/// Scratch space: tempstr holds the parts of one pet entry, and tempval the four attribute
	/// values shown by runePopup.
	/// </summary>
	private string[] tempstr;
	private string petname;
	private float[] tempval = new float[4];
	
	//----------------------
	private string viewRuneSolidier;
	/// <summary>
	/// Set by runePopup from the row's hidden child name and used as the runeInfoList key.
	/// </summary>
	private string viewRuneName;
	
	/// <summary>
	/// Level derived from the lit gauge segments in petPopup and used in now_name and the title.
	/// </summary>
	private int tempPetLevel;
	private string now_name;
	
	/// <summary>
	/// Pet type and grade of the last popup, kept so that ViewPetSkill can build the same text
	/// keys.
	/// </summary>
	private string viewpettype;
	private string viewpetgrade;
	
	/// <summary>
	/// Scratch string for ViewPetSkill while placeholders are being replaced.
	/// </summary>
	private string tempStr;
	
}
