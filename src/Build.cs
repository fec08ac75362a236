/*
 * Shows a build-menu popup that lists buildings in four tabbed scroll panels and starts placement
 * of the one the player picks. StartInit must run before Init, because Init needs the manager, the
 * placement helper and the row prefab that StartInit caches. Init destroys the old rows, builds
 * one row per eligible entry of DataBase.Instance.buildinfoList, and wires each row's
 * UIButtonMessage by method name to Create, CreateDeco or View on this object. It then opens the
 * storage tab. Create and CreateDeco hand the chosen key to the CreateBuilding helper and close
 * the popup, while View fills the shared info window.
 */
using UnityEngine;
using System.Collections.Generic;

public class Build : MonoBehaviour {

	/// <summary>
	/// Set by StartInit; supplies atlases, the info window, the world collider and popup
	/// bookkeeping.
	/// </summary>
	public MenuManager menuMng;
	/// <summary>
	/// Placement helper taken from the manager in StartInit; Create and CreateDeco activate it and
	/// call its Init with the chosen key.
	/// </summary>
	public CreateBuilding tempbuilding;

	public GameObject cameraObj;

	/// <summary>
	/// Scratch values for the build-time text, overwritten for each row in Init.
	/// </summary>
	private int days;
	private int hours;
	private int minute;
	private int second;
	private string tempStr;
	private float tempTime;

	/// <summary>
	/// Row prefab loaded in StartInit and instantiated once per listed building by Init.
	/// </summary>
	private GameObject prefab_list;

	/// <summary>
	/// Tab parents indexed 0 attack, 1 storage, 2 support, 3 deco. Each one's parent must carry a
	/// UIScrollView, because Change and Close fetch it from there.
	/// </summary>
	public GameObject[] root = new GameObject[4];
	/// <summary>
	/// Tab button sprites in the same index order as root; Change swaps their on/off sprite names.
	/// </summary>
	public GameObject[] outsprite = new GameObject[4];
	
	/// <summary>
	/// Per-tab row counters that set each row's x offset; Init resets them to zero before
	/// rebuilding.
	/// </summary>
	private int num_attack;
	private int num_storage;
	private int num_support;
	private int num_deco;

	/// <summary>
	/// Index of the visible tab, 0 to 3, used by Change to pick the root to show.
	/// </summary>
	private int state;

	/// <summary>
	/// The row currently being built in Init's loop, with its transform.
	/// </summary>
	private GameObject tempobj;
	private Transform temp;
	private int myzipLevel;
	private int myzipCount;

	/// <summary>
	/// Building key of the last clicked row, set by View, Create and CreateDeco.
	/// </summary>
	private string viewname;

	/// <summary>
	/// Caches the collaborators and the row prefab and selects the storage tab index; it must run
	/// once before Init.
	/// </summary>
	public void StartInit(MenuManager _mng) {
		menuMng = _mng;
		tempbuilding = menuMng.tempBuilding;

		prefab_list = Resources.Load("UI/build_list") as GameObject;

		transform.localPosition = Vector3.zero;
		state = 1;
	}
	
	/// <summary>
	/// Rebuilds every row from the current database and save state on each call, so counts, prices
	/// and colours are fresh each time the popup opens.
	/// </summary>
	public void Init() {
		menuMng.BuildInfo_X();
		num_attack = 0;
		num_storage = 0;
		num_support = 0;
		num_deco = 0;
		// Unity's Destroy takes effect at the end of the frame, so removing children inside these
		// loops does not disturb the iteration.
		foreach(Transform attacktr in root[0].transform) {
			Destroy(attacktr.gameObject);
		}
		foreach(Transform storagetr in root[1].transform) {
			Destroy(storagetr.gameObject);
		}
		foreach(Transform supporttr in root[2].transform) {
			Destroy(supporttr.gameObject);
		}
		foreach(Transform decotr in root[3].transform) {
			Destroy(decotr.gameObject);
		}
		
		// Deco entries are listed only for the two statues or for keys present in the saved deco
		// list. Types none, tree and stone and the key movie are never listed, and myzip is
		// dropped once one is built.
		foreach(KeyValuePair<string, DataBase._tagBuildInfo> builddata in DataBase.Instance.buildinfoList) {
			if(builddata.Value.type == "deco" && builddata.Key != "statueaibattle" && builddata.Key != "statueinfinity" && !SaveLoadManager.Instance.decoList.ContainsKey(builddata.Key)) {	continue;				}
			if(builddata.Value.type == "none") {																												continue;				}
			if(builddata.Value.type == "tree") {																												continue;				}
			if(builddata.Value.type == "stone") {																												continue;				}
			if(builddata.Key == "movie") {																														continue;				}
			if(builddata.Key == "myzip" && SaveLoadManager.Instance.GetBuildingCount("myzip", true) > 0) {														continue;				}

			tempobj = Instantiate(prefab_list) as GameObject;
			tempobj.name = builddata.Key;
			temp = tempobj.transform;


			// The type picks the tab, and rows sit 220 units apart horizontally; for example, the
			// third attack row lands at x = 440.
			switch(builddata.Value.type) {
				case "attack":
					temp.parent = root[0].transform;
					tempobj.transform.localPosition = new Vector3(220 * num_attack, 0, 0);
					num_attack++;
				break;

				case "storage":
					temp.parent = root[1].transform;
					tempobj.transform.localPosition = new Vector3(220 * num_storage, 0, 0);
					num_storage++;
				break;

				case "support":
					temp.parent = root[2].transform;
					tempobj.transform.localPosition = new Vector3(220 * num_support, 0, 0);
					num_support++;
				break;

				case "deco":
					temp.parent = root[3].transform;
					tempobj.transform.localPosition = new Vector3(220 * num_deco, 0, 0);
					num_deco++;
				break;
			}

			// Assigning transform.parent keeps the world transform, so the local scale is reset to
			// one to undo any change from the parent's scale.
			temp.localScale = Vector3.one;
			
			// The atlas name is "build" plus the entry's atlas field, and the sprite is the key
			// with "_1", the level-1 art; every stat below also reads the level-1 entry.
			temp.Find("img").GetComponent<UISprite>().atlas = menuMng.GetAtlas("build" + DataBase.Instance.buildinfoList[builddata.Key].atlas);
			temp.Find("img").GetComponent<UISprite>().spriteName = builddata.Key + "_1";
			temp.Find("img").GetComponent<UISprite>().MakePixelPerfect();

			temp.Find("label_name").GetComponent<UILabel>().text = DataBase.Instance.GetText("buildInfo_title", builddata.Key);
			temp.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
			
			temp.Find("label_char").GetComponent<UILabel>().text = DataBase.Instance.buildStatList[builddata.Key + "_1"].charcount.ToString();
			temp.Find("label_char").GetComponent<UILabel>().MakePixelPerfect();

			// Only these six towers show label_400: their level-1 storage value, white when the
			// item count for "400" covers it and red otherwise. A zero storage value, or any other
			// building, hides the label.
			if(builddata.Key == "arrowtower" || builddata.Key == "boomtower" || 
			   builddata.Key == "icemagictower" || builddata.Key == "thornmagictower" || builddata.Key == "firemagictower" || builddata.Key == "electricmagictower") {

				if(DataBase.Instance.buildStatList[builddata.Key + "_1"].storage > 0) {
					temp.Find("label_400").GetComponent<UILabel>().text = DataBase.Instance.buildStatList[builddata.Key + "_1"].storage.ToString();
					temp.Find("label_400").GetComponent<UILabel>().MakePixelPerfect();
					if(SaveLoadManager.Instance.GetItemCount("400") >= DataBase.Instance.buildStatList[builddata.Key + "_1"].storage) {
						temp.Find("label_400").GetComponent<UILabel>().color = Color.white;
					}
					else {
						temp.Find("label_400").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
					}
				}
				else {
					temp.Find("label_400").gameObject.SetActive(false);
				}
				
			}
			else {
				temp.Find("label_400").gameObject.SetActive(false);
			}

			// Remaining allowance is the limit for this key at the current myzip level minus the
			// number built; for example, a limit of 3 with 1 built shows 2. With no limit entry it
			// shows 0, and the level is not clamped here as it is further down.
			if(DataBase.Instance.myzipBulidingList.ContainsKey(builddata.Key + "_" + SaveLoadManager.Instance.GetMyzipLevel())) {
				temp.Find("label_count").GetComponent<UILabel>().text = (DataBase.Instance.myzipBulidingList[builddata.Key + "_" + SaveLoadManager.Instance.GetMyzipLevel()] - SaveLoadManager.Instance.GetBuildingCount(builddata.Key, true)).ToString();
			}
			else {
				temp.Find("label_count").GetComponent<UILabel>().text = "0";
			}

			temp.Find("label_input").GetComponent<UILabel>().text = DataBase.Instance.buildStatList[builddata.Key + "_1"].price_gold.ToString();
			temp.Find("label_input").GetComponent<UILabel>().MakePixelPerfect();
			
			// UIButtonMessage calls the method by name on the target, so renaming View, Create or
			// CreateDeco silently breaks these buttons.
			temp.Find("icon_view").GetComponent<UIButtonMessage>().target = gameObject;
			temp.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "View";
			
			// Default row state: price shown, click calls Create, normal slot background. The
			// branches further down override it for myzip, deco and unavailable rows.
			temp.Find("label_input").gameObject.SetActive(true);
			temp.Find("label_not").gameObject.SetActive(false);
			tempobj.GetComponent<UIButtonMessage>().target = gameObject;
			tempobj.GetComponent<UIButtonMessage>().functionName = "Create";
			temp.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
			temp.Find("back").GetComponent<UISprite>().spriteName = "slot_normal";

			// Build seconds from the level-1 stats; the guild skill takes off a fraction,
			// truncated to int, so 3600 with 0.1 becomes 3240.
			tempTime = DataBase.Instance.buildStatList[builddata.Key + "_1"].time;
			if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("buildingcreatedown")) {
				tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("buildingcreatedown"));
			}
			// Splits seconds into days, hours, minutes and seconds; 3240 gives 0, 0, 54, 0.
			days = (int)(tempTime / 86400);
			hours = (int)((tempTime % 86400) / 3600);
			minute = (int)((tempTime % 86400) % 3600 / 60);
			second = (int)((tempTime % 86400) % 3600 % 60);
			// Days and hours appear when nonzero, minutes only when there are no days, and seconds
			// only when days and hours are both zero. Seconds then show if minutes are zero (so 0
			// reads as zero seconds) or if both minutes and seconds are nonzero. 3240 yields only
			// the minutes part, and 90061 yields days and hours only.
			tempStr = string.Empty;
			if(days > 0) {
				tempStr += days + Language.Instance.GetText(37);
			}
			if(hours > 0) {
				tempStr += " " + hours + Language.Instance.GetText(38);
			}
			if(days == 0 && minute > 0) {
				tempStr += " " + minute + Language.Instance.GetText(39);
			}
			if(days == 0 && hours == 0) {
				if(minute == 0 && second >= 0 || minute > 0 && second > 0) {
					tempStr += " " + second + Language.Instance.GetText(40);
				}
			}
			temp.Find("label_time").GetComponent<UILabel>().text = tempStr;
			// Font size 26 for the plain time; the ordinary deco branch switches to 18 to fit an
			// extra line.
			temp.Find("label_time").GetComponent<UILabel>().fontSize = 26;
			temp.Find("label_time").GetComponent<UILabel>().MakePixelPerfect();

			// myzip is buildable, with a highlighted slot, only while no build index is saved for
			// it; otherwise the row is disabled and shows text 344.
			if(builddata.Key == "myzip") {
				if(SaveLoadManager.Instance.GetBuildIndexs("myzip") == string.Empty) {
					tempobj.GetComponent<UIButtonMessage>().target = gameObject;
					tempobj.GetComponent<UIButtonMessage>().functionName = "Create";
					temp.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
					temp.Find("back").GetComponent<UISprite>().spriteName = "slot_on";
				}
				else {
					tempobj.GetComponent<UIButtonMessage>().functionName = string.Empty;
					temp.Find("label_input").gameObject.SetActive(false);
					temp.Find("label_not").gameObject.SetActive(true);
					temp.Find("label_not").GetComponent<UILabel>().text = Language.Instance.GetText(344);
				}
				
			}
			else if(builddata.Value.type == "deco") {
				// Each statue allows one copy. Once one is built the row is disabled; before that,
				// the price turns red and the slot stays normal when gold is short.
				if(builddata.Key == "statueaibattle" || builddata.Key == "statueinfinity") {
					if(SaveLoadManager.Instance.GetBuildingCount(builddata.Key, true) > 0) {
						tempobj.GetComponent<UIButtonMessage>().functionName = string.Empty;
						temp.Find("label_input").gameObject.SetActive(false);
						temp.Find("label_not").gameObject.SetActive(true);
						temp.Find("label_not").GetComponent<UILabel>().text = Language.Instance.GetText(344);
					}
					else {
						tempobj.GetComponent<UIButtonMessage>().target = gameObject;
						tempobj.GetComponent<UIButtonMessage>().functionName = "Create";
						if(DataBase.Instance.buildStatList[builddata.Key + "_1"].price_gold <= SaveLoadManager.Instance.GetProperty("gold")) {
							temp.Find("label_input").GetComponent<UILabel>().color = Color.white;
							temp.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
							temp.Find("back").GetComponent<UISprite>().spriteName = "slot_on";
						}
						else {
							temp.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
						}
					}
				}
				else {
					// The limit comes from the saved deco list, which the filter above guarantees
					// contains this key. The label shows how many copies are left, and the time
					// label gets a second line describing the buff.
					int orilimitCount = SaveLoadManager.Instance.decoList[builddata.Key];
					int currentCount = SaveLoadManager.Instance.GetBuildingCount(builddata.Key, true);
					int leftCount = orilimitCount - currentCount;

					temp.Find("label_count").GetComponent<UILabel>().text = leftCount.ToString();
					temp.Find("label_time").GetComponent<UILabel>().text = tempStr + "\n" + DataBase.Instance.GetDecoStr(builddata.Key, DataBase.Instance.shop_decolist[builddata.Key].bufftype, DataBase.Instance.shop_decolist[builddata.Key].buffvalue, false);
					temp.Find("label_time").GetComponent<UILabel>().fontSize = 18;
					temp.Find("label_time").GetComponent<UILabel>().MakePixelPerfect();

					// No copies left disables the row. Otherwise it calls CreateDeco, with no gold
					// comparison, which is why the price stays white.
					if(leftCount <= 0) {
						tempobj.GetComponent<UIButtonMessage>().functionName = string.Empty;
						temp.Find("label_input").gameObject.SetActive(false);
						temp.Find("label_not").gameObject.SetActive(true);
					}
					else {
						tempobj.GetComponent<UIButtonMessage>().target = gameObject;
						tempobj.GetComponent<UIButtonMessage>().functionName = "CreateDeco";
						temp.Find("label_input").GetComponent<UILabel>().color = Color.white;
						temp.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
						temp.Find("back").GetComponent<UISprite>().spriteName = "slot_on";
					}
				}
			}
			else {
				// A saved myzip level of 0 is treated as 1 for the limit lookup; the indexer needs
				// a key_level entry for every listed building.
				myzipLevel = SaveLoadManager.Instance.GetMyzipLevel();
				if(myzipLevel == 0) {
					myzipLevel = 1;
				}
				// At or over the limit the row is disabled and label_400 hidden; lab, blackplace
				// and blacksmith show text 344, everything else 345.
				if(DataBase.Instance.myzipBulidingList[builddata.Key + "_" + myzipLevel] <= SaveLoadManager.Instance.GetBuildingCount(builddata.Key, true)) {
					tempobj.GetComponent<UIButtonMessage>().functionName = string.Empty;
					temp.Find("label_input").gameObject.SetActive(false);
					temp.Find("label_400").gameObject.SetActive(false);
					temp.Find("label_not").gameObject.SetActive(true);
					if(builddata.Key == "lab" || builddata.Key == "blackplace" || builddata.Key == "blacksmith") {
						temp.Find("label_not").GetComponent<UILabel>().text = Language.Instance.GetText(344);
					}
					else {
						temp.Find("label_not").GetComponent<UILabel>().text = Language.Instance.GetText(345);
					}
				}
				else if(DataBase.Instance.buildStatList[builddata.Key + "_1"].myziplevel > myzipLevel) {
					tempobj.GetComponent<UIButtonMessage>().functionName = string.Empty;
					temp.Find("label_input").gameObject.SetActive(false);
					temp.Find("label_400").gameObject.SetActive(false);
					temp.Find("label_not").gameObject.SetActive(true);

					if(builddata.Key == "lab" || builddata.Key == "blackplace" || builddata.Key == "blacksmith") {
						if(SaveLoadManager.Instance.GetBuildingCount("info.key", true) > 0) {
							temp.Find("label_not").GetComponent<UILabel>().text = Language.Instance.GetText(344);
						}
						else {
							temp.Find("label_not").GetComponent<UILabel>().text = Language.Instance.GetText(127).Replace("X", DataBase.Instance.buildStatList[builddata.Key + "_1"].myziplevel.ToString());
						}
					}
					else {
						temp.Find("label_not").GetComponent<UILabel>().text = Language.Instance.GetText(345);
					}
				}
				else {
					// Buildable: click calls Create, and gold decides white price with highlighted
					// slot or red price with normal slot.
					tempobj.GetComponent<UIButtonMessage>().target = gameObject;
					tempobj.GetComponent<UIButtonMessage>().functionName = "Create";
					if(DataBase.Instance.buildStatList[builddata.Key + "_1"].price_gold <= SaveLoadManager.Instance.GetProperty("gold")) {
						temp.Find("label_input").GetComponent<UILabel>().color = Color.white;
						temp.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
						temp.Find("back").GetComponent<UISprite>().spriteName = "slot_on";
					}
					else {
						temp.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
					}
				}
			}
		}
		
		// Every rebuild lands on the storage tab and resets that tab's scroll position.
		Change("menu_storage");

		menuMng.worldCol.SetActive(true);
		gameObject.SetActive(true);
	}

	private int index;
	private int tilesize_row;
	private int tilesize_col;
	/// <summary>
	/// g is the row's icon_view child, so its parent's name is the building key. Info rows fill
	/// from slot 0 upward, with index tracking the next free slot.
	/// </summary>
	void View(GameObject g) {
		AudioManager.Instance.Play(9, false, "effect", 1);
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.SetViewType("info");
		viewname = g.transform.parent.name;
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("buildInfo_title", viewname));
		menuMng.mng_viewwindow.SetInfo("center", DataBase.Instance.GetText("buildInfo_info", viewname));
		menuMng.mng_viewwindow.SetBigImg("build" + DataBase.Instance.buildinfoList[viewname].atlas, viewname + "_1", 1);

		// Statues count as non-deco here, matching their gold-priced handling in Init.
		bool isdeco = false;
		if(DataBase.Instance.buildinfoList[viewname].type == "deco" && viewname != "statueaibattle" && viewname != "statueinfinity") {
			isdeco = true;
		}

		// Non-deco rows, in order: hp if positive, then one storage line chosen by key. myzip
		// instead gets three lines that reuse the attackspeed, range and storage fields of
		// myzip_1. Any other key gets power, attack speed and range, each only if positive.
		if(isdeco == false) {
			index = 0;
			if(DataBase.Instance.buildStatList[viewname + "_1"].hp > 0) {
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(1231));
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_hp");
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList[viewname + "_1"].hp.ToString());
				index++;
			}
			
			if(viewname == "itemstorage") {
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(32));
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_storage");
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList[viewname + "_1"].storage.ToString());
				index++;
			}
			else if(viewname == "foodstorage") {
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(25));
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_food");
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList[viewname + "_1"].storage.ToString());
				index++;
			}
			else if(viewname == "goldstorage") {
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(24));
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_gold");
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList[viewname + "_1"].storage.ToString());
				index++;
			}
			else if(viewname == "tent") {
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(27));
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_supply");
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList[viewname + "_1"].storage.ToString());
				index++;
			}
			else if(viewname == "goldmine") {
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(162));
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_goldtime");
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList[viewname + "_1"].storage.ToString());
				index++;
			}
			else if(viewname == "foodmine") {
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(162));
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_foodtime");
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList[viewname + "_1"].storage.ToString());
				index++;
			}
			else if(viewname == "myzip") {
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(24));
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_gold");
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList["myzip_1"].attackspeed.ToString());
				index++;
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(25));
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_food");
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList["myzip_1"].range.ToString());
				index++;
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(27));
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_supply");
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList["myzip_1"].storage.ToString());
				index++;
			}
			else {
				if(DataBase.Instance.buildStatList[viewname + "_1"].power > 0) {
					menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(1200));
					menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_power");
					menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList[viewname + "_1"].power.ToString());
					index++;
				}
				
				if(DataBase.Instance.buildStatList[viewname + "_1"].attackspeed > 0) {
					menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(1203));
					menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_attackspeed");
					menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList[viewname + "_1"].attackspeed.ToString());
					index++;
				}
				
				if(DataBase.Instance.buildStatList[viewname + "_1"].range > 0) {
					menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(161));
					menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_attackrange");
					menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildStatList[viewname + "_1"].range.ToString());
					index++;
				}
			}



			// Attack buildings add a world-battle header at the next slot and their attribute on
			// the slot after it.
			if(DataBase.Instance.buildinfoList[viewname].type == "attack") {
				menuMng.mng_viewwindow.SetEnableWorldBattleTitle(index);
				index ++;
				menuMng.mng_viewwindow.SetInfoIcon(index, "infoicon_worldbattletype");
				menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(1216));
				menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.buildinfoList[viewname].wbattri);
				index ++;
			}


		}
		else {
			// Deco layout: a yellow header at slot 0, the buff row, a second yellow header, then
			// the same buff at half value, both scaled by 100 and suffixed with %.
			index = 0;
			menuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(893));
			menuMng.mng_viewwindow.SetTitleColor(0, Color.yellow);
			menuMng.mng_viewwindow.SetTitlePos(0, -195);
			index++;

			string sprkey = string.Empty;
			string strkey = string.Empty;
			// The buff type picks icon and label text; an unlisted type leaves both as empty
			// strings.
			switch(DataBase.Instance.shop_decolist[viewname].bufftype) {
				case "other_exp":
					sprkey = "infoicon_exp"; 		strkey = Language.Instance.GetText(1650);
				break;
				case "sol_power":
					sprkey = "infoicon_allpower"; 	strkey = Language.Instance.GetText(1651);
				break;
				case "sol_hp":
					sprkey = "infoicon_hp"; 		strkey = Language.Instance.GetText(1652);
				break;
				case "sol_movespeed":
					sprkey = "infoicon_movespeed"; 	strkey = Language.Instance.GetText(1655);
				break;
				case "pet_power":
					sprkey = "infoicon_allpower"; 	strkey = Language.Instance.GetText(1653);
				break;
				case "pet_usetime":
					sprkey = "infoicon_skilltime"; 	strkey = Language.Instance.GetText(1654);
				break;
				case "all_power_water":
					sprkey = "infoicon_allpower"; 	strkey = Language.Instance.GetText(1656);
				break;
				case "all_power_fire":
					sprkey = "infoicon_allpower"; 	strkey = Language.Instance.GetText(1657);
				break;
				case "all_power_earth":
					sprkey = "infoicon_allpower"; 	strkey = Language.Instance.GetText(1658);
				break;
				case "all_power_air":
					sprkey = "infoicon_allpower"; 	strkey = Language.Instance.GetText(1659);
				break;
				case "hero_hp":
					sprkey = "infoicon_hp"; 		strkey = Language.Instance.GetText(1660);
				break;
				case "hero_power":
					sprkey = "infoicon_allpower"; 	strkey = Language.Instance.GetText(1661);
				break;
			}
			menuMng.mng_viewwindow.SetInfoIcon(index, sprkey);
			menuMng.mng_viewwindow.SetInfoTitle(index, strkey);
			menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.shop_decolist[viewname].buffvalue * 100 + "%");
			index++;

			menuMng.mng_viewwindow.SetInfoTitle(index, Language.Instance.GetText(894));
			menuMng.mng_viewwindow.SetTitleColor(index, Color.yellow);
			menuMng.mng_viewwindow.SetTitlePos(index, -195);
			index++;
			
			menuMng.mng_viewwindow.SetInfoIcon(index, sprkey);
			menuMng.mng_viewwindow.SetInfoTitle(index, strkey);
			menuMng.mng_viewwindow.SetInfoValue(index, DataBase.Instance.shop_decolist[viewname].buffvalue / 2 * 100 + "%");
		}
	}
	
	
	/// <summary>
	/// The row's name is its building key, set in Init. During the tutorial the cost counts as 0,
	/// so placement always opens then.
	/// </summary>
	void Create(GameObject g) {
		AudioManager.Instance.Play(9, false, "effect", 1);
		menuMng.BuildInfo_X();
		viewname = g.name;
		int goldCost = DataBase.Instance.buildStatList[viewname + "_1"].price_gold;
		if(menuMng.isTutoing == true) {
			goldCost = 0;
		}
		// Gold is only compared here, not deducted; with enough gold the placement helper is
		// activated at a fixed local position and started at level 1 with its last flag false.
		if(goldCost <= SaveLoadManager.Instance.GetProperty("gold")) {
			tempbuilding.gameObject.SetActive(true);
			tempbuilding.transform.localPosition = new Vector3(1292, -1260, 0);
			tempbuilding.Init(DataBase.Instance.buildinfoList[viewname].type, DataBase.Instance.buildinfoList[viewname].tiletype, viewname, 1, false);
		}
		else {
			// Not enough gold opens the gold prompt instead; the popup closes either way.
			menuMng.OpenGoGold();
		}
		Close();
	}

	/// <summary>
	/// Same as Create but with no gold check, and the helper's last flag is true for deco
	/// placement.
	/// </summary>
	void CreateDeco(GameObject g) {
		AudioManager.Instance.Play(9, false, "effect", 1);
		menuMng.BuildInfo_X();
		viewname = g.name;

		tempbuilding.gameObject.SetActive(true);
		tempbuilding.transform.localPosition = new Vector3(1292, -1260, 0);
		tempbuilding.Init(DataBase.Instance.buildinfoList[viewname].type, DataBase.Instance.buildinfoList[viewname].tiletype, viewname, 1, true);

		Close();
	}
	
	/// <summary>
	/// Tab click handler: the tab object's name must be one of the four menu_ strings Change
	/// accepts.
	/// </summary>
	void Change(GameObject g) {
		AudioManager.Instance.Play(9, false, "effect", 1);
		Change(g.name);
	}

	/// <summary>
	/// Hides all tabs and turns every tab sprite off, then lights and shows the chosen one. An
	/// unrecognised string keeps the previous state, so that tab's root reappears with no sprite
	/// lit.
	/// </summary>
	void Change(string str) {
		for(int i = 0; i < root.Length; i++) {
			root[i].SetActive(false);
		}
		outsprite[0].GetComponent<UISprite>().spriteName = "tab_build_attack_off";
		outsprite[1].GetComponent<UISprite>().spriteName = "tab_build_storage_off";
		outsprite[2].GetComponent<UISprite>().spriteName = "tab_build_item_off";
		outsprite[3].GetComponent<UISprite>().spriteName = "tab_build_deco_off";

		switch(str) {
			case "menu_tower":
				outsprite[0].GetComponent<UISprite>().spriteName = "tab_build_attack_on";
				state = 0;
			break;
			case "menu_storage":
				outsprite[1].GetComponent<UISprite>().spriteName = "tab_build_storage_on";
				state = 1;
			break;
			case "menu_support":
				outsprite[2].GetComponent<UISprite>().spriteName = "tab_build_item_on";
				state = 2;
			break;
			case "menu_deco":
				outsprite[3].GetComponent<UISprite>().spriteName = "tab_build_deco_on";
				state = 3;
			break;
		}
		root[state].SetActive(true);
		// Resets the shown tab's scroll view so the list starts at its first row.
		root[state].transform.parent.GetComponent<UIScrollView>().InvokeReset(null, 0);
	}
	
	/// <summary>
	/// Plays the close sound and reports to the manager, then resets every tab's scroll view so the
	/// next open starts at the beginning. Finally it hides this popup and the info window.
	/// </summary>
	public void Close() {
		AudioManager.Instance.Play(72, false, "effect", 1);
		menuMng.ClosePopupWorldCheck(gameObject);
		for(int i = 0; i < root.Length; i++) {
			root[i].transform.parent.GetComponent<UIScrollView>().InvokeReset(null, 0);
		}
		this.gameObject.SetActive(false);
		menuMng.mng_viewwindow.Close();
	}
}
