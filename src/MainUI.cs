/*
 * Runs the main-screen side menu: six panels that open one at a time, potion timers, daily and
 * support missions, and world battle records. Start loads the row prefabs and shows the "new"
 * badges from saved flags. It then waits for MissionReLoad and DailyMissionReLoad in turn before
 * setting isAllLoad. Each server call goes through BackGround.StartWWW with a callback that
 * updates SaveLoadManager or the cached records and then rebuilds the rows. Scratch fields such as
 * index, str, arr, tempTrans and tempNow are shared by several methods. The daily and support
 * paths share one mission popup, and each path points its bring button at its own completion
 * handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MainUI : MonoBehaviour {
	public MenuManager menuMng;
	/// <summary>
	/// Indexed by the OPT_ constants. Destroy clears optionPanel using optionicon.Length, so the
	/// two arrays are expected to have the same length.
	/// </summary>
	public UISprite[] optionicon = new UISprite[6];
	public GameObject[] optionPanel = new GameObject[6];
	public GameObject newfriend;
	public GameObject newmission;
	public GameObject newdailymission;
	public UISprite root_back;

	public GameObject root_potion;
	public GameObject root_dailymission;
	public GameObject root_worldbattle;

	public UILabel countlabel_char;
	public UILabel countlabel_food;
	public UILabel countlabel_gold;
	public UILabel countlabel_cash;

	public GameObject root_option;
	public GameObject popup_battleinfo;
	public GameObject btn_goldbuild;
	public UISprite effect_goldbuild;
	public GameObject worldSideCol_hide;
	public GameObject worldSideCol_show;
	
	/// <summary>
	/// Indices into optionicon and optionPanel. ClickOption maps button object names such as
	/// "menu_itemlist" onto these values.
	/// </summary>
	private const int OPT_DAILYMISSION = 0;
	private const int OPT_SUPPORTMISSION = 1;
	private const int OPT_ITEM = 2;
	private const int OPT_OPTION = 3;
	private const int OPT_WORLDBATTLE = 4;
	private const int OPT_GOOGLEOPTION = 5;
	/// <summary>
	/// optionStage is -1 while no panel is open. optionBeforeStage keeps the panel that was open
	/// before the latest click, so ClickOption can switch it off or detect a second tap on the same
	/// button.
	/// </summary>
	private int optionStage;
	private int optionBeforeStage;
	/// <summary>
	/// Suffix appended to "menuicon_on_" or "menuicon_off_" to build the icon sprite name for the
	/// current panel.
	/// </summary>
	private string optionStr;

	private GameObject prefab_potion;
	/// <summary>
	/// Keyed by the short potion name ("attack", "speed" and so on). CheckPotionTime also uses that
	/// key to index DataBase.Instance.shop_potionList, so the two key sets must line up.
	/// </summary>
	private Dictionary<string, _tagPotionInfo> potionInfoList = new Dictionary<string, _tagPotionInfo>();

	/// <summary>
	/// Set to true just before the first WorldBattleReLoad, so the record list is fetched and built
	/// once and later opens reuse the existing rows. worldbattleList maps each row index, which is
	/// also the row GameObject's name, to its JSON record.
	/// </summary>
	private bool worldbattleLoad = false;
	private Dictionary<int, JObject> worldbattleList = new Dictionary<int, JObject>();
	private GameObject prefab_worldbattle;

	/// <summary>
	/// False until both mission reloads started in Start have finished.
	/// </summary>
	public bool isAllLoad;
	private int myzipLevel;
	private string str;
	private string[] strarr;

	// Dailymission
	private GameObject tempObj;
	/// <summary>
	/// Shared row counter. SetSidePotion, RefreshDailyMission, RefreshMission and the world battle
	/// loader each reset it, and OpenWorldBattleInfo reuses it as its slot index.
	/// </summary>
	private int index;
	/// <summary>
	/// Written by SetRemainTime: 1 for a minutes result, 2 for hours, 3 for days, and 0 when less
	/// than a minute remains.
	/// </summary>
	private int remainType;
	private Dictionary<string, string> dailymissionData;
	/// <summary>
	/// Raised by RefreshDailyMission when at least one mission has reached its target but is still
	/// unclaimed. It drives the newdailymission badge.
	/// </summary>
	private bool dailymissionCheck;
	private int tempNow;
	private int dailymisNum;
	/// <summary>
	/// dailymisKey is the inventory key of the tapped daily mission. CompleteDailyMission sends it
	/// to the server and writes the result back under it.
	/// </summary>
	private string dailymisKey;
	private int dailymis_success;
	/// <summary>
	/// Guard that blocks a second daily completion request while one is in flight. The request
	/// callback clears it on every response.
	/// </summary>
	private bool dailycompMission = false;
	private SaveLoadManager._tagDailyMission dailytempMission;
	
	// Widget Mission
	public GameObject popup_mission;
	public UILabel label_mission_title;
	public UILabel label_missionhint;
	public UILabel label_missioninfo;
	public UILabel label_itemcount;
	public UISprite sprite_mission_item;
	public UISprite sprite_mission_guage;
	public UISprite btn_bring;

	private GameObject[] missionObj;
	private GameObject prefab_mission;
	private string[] arr;
	private Transform tempTrans;
	private string clickName;
	private Dictionary<string, string> missionData;
	private bool missionCheck;

	private SaveLoadManager._tagSupportMission tempMission;

	/// <summary>
	/// Snapshot of the tapped support mission, taken in ClickResult. ClickDailyResult also writes
	/// mis_nowcount and mis_maxcount, so the shared popup and the completion checks read whichever
	/// mission was tapped last.
	/// </summary>
	private int misKey;
	private int mis_titlenum;
	private int mis_questtema;
	private string mis_questtype;
	private int mis_questkind;
	private string mis_questindex;
	private string mis_questdir;
	private bool mis_success;
	private int mis_nowcount;
	private int mis_maxcount;
	/// <summary>
	/// Guard for support mission completion, with the same behaviour as dailycompMission.
	/// </summary>
	private bool compMission;

	// WorldBattleRecord
	public UILabel label_worldbattle_nickname;
	public UILabel label_worldbattle_level;
	public UILabel label_worldbattle_gold;
	public UILabel label_worldbattle_food;
	public UISprite img_worldbattle_char;
	public UISprite[] img_worldbattle_solidier;
	public UILabel[] label_worldbattle_solidier;
	public UISprite img_worldbattle_result_looter;
	public UISprite img_worldbattle_result_defence;
	public UISprite img_worldbattle_result_myzip;
	public UISprite img_worldbattle_result_conqueror;
	public UISprite img_worldbattle_result_fastwin;
	public UILabel label_worldbattle_result_looter;
	public UILabel label_worldbattle_result_defence;
	public UILabel label_worldbattle_result_myzip;
	public UILabel label_worldbattle_result_conqueror;
	public UILabel label_worldbattle_result_fastwin;
	public UISprite img_worldbattle_resultmark;
	public UILabel label_worldbattle_titleloot;
	public GameObject btn_bringreward;
	public GameObject btn_revenge;

	/// <summary>
	/// Scratch time parts shared by SetRemainTime and WorldBattleReLoad. CheckPotionTime declares
	/// its own locals with the same names and leaves these untouched.
	/// </summary>
	private int totalSec;
	private int days;
	private int hours;
	private int minute;
	/// <summary>
	/// selectWorldInfo holds the uid of the record open in the battle info popup, nameint holds its
	/// index in worldbattleList, and selectInfoObj holds its row, which BringWorldbattleReward
	/// updates.
	/// </summary>
	private int selectWorldInfo;
	private int nameint;
	private GameObject selectInfoObj;
	private static Dictionary<string, int> atr;

	/// <summary>
	/// Unity runs this Start as a coroutine because it returns IEnumerator, so the two reloads
	/// below happen one after the other and not at the same time.
	/// </summary>
	private IEnumerator Start () {
		isAllLoad = false;
		optionBeforeStage = -1;
		optionStage = -1;
		prefab_potion = (GameObject)Resources.Load("UI/potionitem");
		prefab_mission = (GameObject)Resources.Load("UI/missionitem");
		prefab_worldbattle = (GameObject)Resources.Load("UI/worldbattle_record");

		// The battle info popup starts hidden. ClickOption hides it again whenever the side menu
		// changes.
		popup_battleinfo.SetActive(false);

		// Decides whether the gold-build button and its effect are visible before the user
		// interacts.
		NewBuildCheck();
		
		// Badges are hidden first and then turned on only if the saved flag for that badge is "1".
		newmission.SetActive(false);
		newdailymission.SetActive(false);
		newfriend.SetActive(false);

		newfriend.GetComponent<UISprite>().spriteName = "icon_new";
		newmission.GetComponent<UISprite>().spriteName = "icon_new";
		newdailymission.GetComponent<UISprite>().spriteName = "icon_new";
		// MakePixelPerfect resizes each badge to the native size of the "icon_new" sprite just
		// assigned.
		newfriend.GetComponent<UISprite>().MakePixelPerfect();
		newmission.GetComponent<UISprite>().MakePixelPerfect();
		newdailymission.GetComponent<UISprite>().MakePixelPerfect();

		compMission = false;
		dailycompMission = false;

		if(SaveLoadManager.Instance.GetSaveData("newsupport") == "1") {
			newmission.SetActive(true);
		}
		if(SaveLoadManager.Instance.GetSaveData("newdaily") == "1") {
			newdailymission.SetActive(true);
		}
		if(SaveLoadManager.Instance.GetSaveData("newfriend") == "1") {
			newfriend.SetActive(true);
		}

		// Support missions load first, then daily missions. StartCoroutine by name lets the inner
		// yields wait for each server round trip, because each coroutine yields on BackGround's
		// StartWWW.
		yield return StartCoroutine("MissionReLoad");
		yield return StartCoroutine("DailyMissionReLoad");

		// Reached only after both reload coroutines have completed; their callbacks have run by
		// then unless a request failed.
		isAllLoad = true;
	}

	/// <summary>
	/// Stops coroutines started on this component. A StartWWW coroutine that was started on
	/// BackGround keeps running, and its callback can still fire.
	/// </summary>
	void OnDisable() {
		StopAllCoroutines();
	}

	/// <summary>
	/// Counts building kinds that can still be placed and shows the gold-build button plus its
	/// effect when the count is above zero. Types "none", "tree" and "stone" and the key "movie"
	/// are skipped. "myzip" counts when no index is saved for it, and the two statue keys count
	/// when none are built. Any other key counts when the allowance for the current level exceeds
	/// the number built and its level-1 stat unlocks at or below that level. For example, an
	/// allowance of 3 with 2 built and an unlock level of 2 at level 2 adds one.
	/// </summary>
	public void NewBuildCheck() {
		int count = 0;
		foreach(KeyValuePair<string, DataBase._tagBuildInfo> buildInfo in DataBase.Instance.buildinfoList) {
			if(buildInfo.Value.type == "none") continue;
			if(buildInfo.Value.type == "tree") continue;
			if(buildInfo.Value.type == "stone") continue;
			if(buildInfo.Key == "movie") continue;
			if(buildInfo.Key == "myzip") {
				if(SaveLoadManager.Instance.GetBuildIndexs("myzip") == string.Empty) {
					count++;
				}
			} else if(buildInfo.Key == "statueaibattle" || buildInfo.Key == "statueinfinity") {
				if(SaveLoadManager.Instance.GetBuildingCount(buildInfo.Key, true) == 0) {
					count++;
				}
			} else {
				// Level 0 is treated as 1, so the "_1" allowance row is used before the first
				// level is reached.
				myzipLevel = SaveLoadManager.Instance.GetMyzipLevel();
				if(myzipLevel == 0) myzipLevel = 1;
				// Dictionary indexing throws KeyNotFoundException if the allowance row for this
				// key and level, or its "_1" stat row, is absent.
				if(DataBase.Instance.myzipBulidingList[buildInfo.Key + "_" + myzipLevel] > SaveLoadManager.Instance.GetBuildingCount(buildInfo.Key, true)) {
					if(DataBase.Instance.buildStatList[buildInfo.Key + "_1"].myziplevel <= myzipLevel) {
						count++;
					}
				}
			}
		}
		if(count > 0) {
			effect_goldbuild.gameObject.SetActive(true);
			btn_goldbuild.SetActive(true);
		} else {
			effect_goldbuild.gameObject.SetActive(false);
			btn_goldbuild.SetActive(false);
		}
	}

	/// <summary>
	/// Clears the inspector references to the panels, icons and counter labels. Object.Destroy
	/// calls elsewhere in this class take an argument, so they resolve to
	/// UnityEngine.Object.Destroy and not to this parameterless method.
	/// </summary>
	void Destroy () {
		for(int i = 0;i < optionicon.Length;i++) {
			optionicon[i] = null;
			optionPanel[i] = null;
		}
		countlabel_char = null;
		countlabel_food = null;
		countlabel_gold = null;
		countlabel_cash = null;
	}

	// 물약 사용 현황
	public void SetSidePotion() {
		// Object.Destroy is deferred to the end of the frame, so the old rows still exist for a
		// moment while new ones are created beside them.
		foreach(Transform child in root_potion.transform) {
			Destroy(child.gameObject);
		}
		
		index = 0;
		potionInfoList.Clear();
		// Cancels the pending CheckPotionTime call, so that only the single chain restarted at the
		// end of this method keeps running.
		CancelInvoke("CheckPotionTime");
		
		foreach(KeyValuePair<string, SaveLoadManager._potioinInven> item in SaveLoadManager.Instance.potionList) {
			if(item.Key == "battleshield") continue;
			// A potion with no stock is still listed while its effect is running, that is while
			// its endtime is later than the server time. It is dropped once the effect has
			// expired.
			if(item.Value.count <= 0) {
				if(System.DateTime.Parse(item.Value.endtime) < DataBase.Instance.serverTime) {
					continue;
				}
			}
			tempObj = (GameObject)GameObject.Instantiate(prefab_potion);
			tempObj.transform.parent = root_potion.transform;
			tempObj.transform.localScale = Vector3.one;
			// Rows stack downward 80 units apart. For example, the third row, with index 2, sits
			// at y = -160.
			tempObj.transform.localPosition = new Vector3(0f, (float)(index* -80), 0f);
			

			// Caches the row's child widgets in the struct, so the per-second timer updates them
			// directly without calling Find again.
			_tagPotionInfo _temp = new _tagPotionInfo(item.Value.starttime, item.Value.endtime, item.Value.count, tempObj.transform.Find("label_time").GetComponent<UILabel>(), tempObj.transform.Find("guage").GetComponent<UISprite>(), tempObj.transform.Find("icon").GetComponent<UISprite>(), tempObj.transform.Find("btn_use").gameObject, tempObj.transform.Find("tob_0").GetComponent<UISprite>(), tempObj.transform.Find("tob_1").GetComponent<UISprite>());

			// The row's use button sends "UsePotion" to this object, and UsePotion reads the
			// button's parent name to tell which potion was pressed.
			tempObj.transform.Find("btn_use").GetComponent<UIButtonMessage>().target = gameObject;
			tempObj.transform.Find("btn_use").GetComponent<UIButtonMessage>().functionName = "UsePotion";

			string useName = string.Empty;
			// Maps the saved potion key to the short name that shop_potionList and potionInfoList
			// use, and fills the row's title, icon, count and info text from the shop data.
			switch(item.Key) {
				case "potionattack":
					useName = "attack";
					tempObj.transform.Find("label_title").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["attack"].title;
					tempObj.transform.Find("icon").GetComponent<UISprite>().spriteName = "potion_attack_big";
					tempObj.transform.Find("count").GetComponent<UILabel>().text = item.Value.count.ToString();
					tempObj.transform.Find("label_value").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["attack"].sideinfo;
					break;
				case "potionspeed":
					useName = "speed";
					tempObj.transform.Find("label_title").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["speed"].title;
					tempObj.transform.Find("icon").GetComponent<UISprite>().spriteName = "potion_speed_big";
					tempObj.transform.Find("count").GetComponent<UILabel>().text = item.Value.count.ToString();
					tempObj.transform.Find("label_value").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["speed"].sideinfo;
					break;
				case "potionshield":
					useName = "shield";
					tempObj.transform.Find("label_title").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["shield"].title;
					tempObj.transform.Find("icon").GetComponent<UISprite>().spriteName = "potion_shield_big";
					tempObj.transform.Find("count").GetComponent<UILabel>().text = item.Value.count.ToString();
					tempObj.transform.Find("label_value").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["shield"].sideinfo;
					break;
				case "potionaddspeed":
					useName = "addspeed";
					tempObj.transform.Find("label_title").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["addspeed"].title;
					tempObj.transform.Find("icon").GetComponent<UISprite>().spriteName = "potion_addspeed_big";
					tempObj.transform.Find("count").GetComponent<UILabel>().text = item.Value.count.ToString();
					tempObj.transform.Find("label_value").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["addspeed"].sideinfo;
					break;
				case "potionrich":
					useName = "rich";
					tempObj.transform.Find("label_title").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["rich"].title;
					tempObj.transform.Find("icon").GetComponent<UISprite>().spriteName = "potion_rich_big";
					tempObj.transform.Find("count").GetComponent<UILabel>().text = item.Value.count.ToString();
					tempObj.transform.Find("label_value").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["rich"].sideinfo;
					break;
				case "potionexp":
					useName = "exp";
					tempObj.transform.Find("label_title").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["exp"].title;
					tempObj.transform.Find("icon").GetComponent<UISprite>().spriteName = "potion_exp_big";
					tempObj.transform.Find("count").GetComponent<UILabel>().text = item.Value.count.ToString();
					tempObj.transform.Find("label_value").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList["exp"].sideinfo;
					break;
			}
			
			// The short name becomes the timer key. CheckPotionTime looks up
			// shop_potionList[item.Key], so this key must be a shop potion name.
			potionInfoList.Add(useName, _temp);
			// The row keeps the saved potion key as its name, such as "potionattack". UsePotion
			// sends this name to the server and uses it to update potionList.
			tempObj.name = item.Key;

			tempObj.transform.Find("label_title").GetComponent<UILabel>().MakePixelPerfect();
			tempObj.transform.Find("label_value").GetComponent<UILabel>().MakePixelPerfect();
			tempObj.transform.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
			index ++;
		}

		// Runs once right away so the rows show correct times before the first one-second tick.
		CheckPotionTime();
	}

	/// <summary>
	/// Refreshes each potion row and then reschedules itself for one second later. A row with no
	/// endtime, or one that has ended, shows an empty gauge, shows the use button and shows the
	/// full duration in hours. A running potion hides the button and shows the remaining time in
	/// its largest whole unit. Its gauge shows the fraction of the full duration that is left.
	/// </summary>
	private void CheckPotionTime() {
		int days, hours, minute, totalSec;
		string _str = string.Empty;

		foreach(KeyValuePair<string, _tagPotionInfo> item in potionInfoList) {
			if(CommonValue.isStringNull(item.Value.endtime)) {
				item.Value.guage.fillAmount = 0f;
				item.Value.tob1.enabled = false;
				item.Value.tob2.enabled = false;
				item.Value.usebtn.SetActive(true);
				item.Value.label_time.text = DataBase.Instance.shop_potionList[item.Key].time + Language.Instance.GetText(38);

			} else if(DataBase.Instance.serverTime > System.DateTime.Parse(item.Value.endtime)) {
				item.Value.guage.fillAmount = 0f;
				item.Value.tob1.enabled = false;
				item.Value.tob2.enabled = false;
				item.Value.usebtn.SetActive(true);
				item.Value.label_time.text = DataBase.Instance.shop_potionList[item.Key].time + Language.Instance.GetText(38);
			} else {
				item.Value.usebtn.SetActive(false);
				item.Value.tob1.enabled = true;
				item.Value.tob2.enabled = true;
				
				// Remaining time is split into parts. For example, 5400 s gives days 0, hours 1
				// and minute 30, so the hours branch shows "1" followed by the hours text.
				totalSec = (int)(System.DateTime.Parse(item.Value.endtime) - DataBase.Instance.serverTime).TotalSeconds;
				days = totalSec / (24 * 3600);
				hours = totalSec % (24 * 3600) / 3600;
				minute = totalSec % (24 * 3600) % 3600 / 60;

				// Each unit is chosen only when every larger unit is zero. Below one minute, for
				// example at 45 s, the raw seconds are shown with text 40.
				if(days == 0 && hours == 0 && minute > 0) {
					_str = minute + Language.Instance.GetText(39);
				} else if(days == 0 && hours > 0) {
					_str = hours + Language.Instance.GetText(38);
				} else if(days > 0) {
					_str = days + Language.Instance.GetText(37);
				} else {
					_str = totalSec + Language.Instance.GetText(40);
				}
				
				item.Value.label_time.text = _str;
				// shop time is in hours, so a 2-hour potion with 5400 s left fills 5400 / 7200 =
				// 0.75 of the gauge.
				item.Value.guage.fillAmount = totalSec / (DataBase.Instance.shop_potionList[item.Key].time * 3600f);
			}
		}
		
		// This Invoke chain is stopped only by the CancelInvoke call in SetSidePotion.
		// StopAllCoroutines in OnDisable does not affect Invoke.
		Invoke("CheckPotionTime",1);
	}

	/// <summary>
	/// Posts the use request for the potion whose row holds the pressed button. The server returns
	/// "error", "nopotion", or "start|end|count". On the last reply the saved entry is updated and
	/// the rows are rebuilt, which restarts their timers.
	/// </summary>
	private IEnumerator UsePotion(GameObject g) {
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("potionname", g.transform.parent.name);

		// Sends the potion's full duration in hours, taken from shop data under the matching short
		// name.
		switch(g.transform.parent.name) {
			case "potionattack":
				form.AddField("potiontime", DataBase.Instance.shop_potionList["attack"].time.ToString());
				break;
			case "potionspeed":
				form.AddField("potiontime", DataBase.Instance.shop_potionList["speed"].time.ToString());
				break;
			case "potionshield":
				form.AddField("potiontime", DataBase.Instance.shop_potionList["shield"].time.ToString());
				break;
			case "potionaddspeed":
				form.AddField("potiontime", DataBase.Instance.shop_potionList["addspeed"].time.ToString());
				break;
			case "potionrich":
				form.AddField("potiontime", DataBase.Instance.shop_potionList["rich"].time.ToString());
				break;
			case "potionexp":
				form.AddField("potiontime", DataBase.Instance.shop_potionList["exp"].time.ToString());
				break;
		}

		// iserror reports a failed request. When it is false, wwwtext carries the server's reply.
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror) {
				if(wwwtext == "error") {
					BackGround.Instance.OpenErrorPopup("USEPOTION", 0);
				} else if(wwwtext == "nopotion") {
					menuMng.OpenPopupWindow(Language.Instance.GetText(295));
				} else {	// endtime
					// The entry is changed and written back to potionList, then SetSidePotion
					// rebuilds the rows. A reply of "s|e|3", for example, sets starttime "s",
					// endtime "e" and count 3.
					if(SaveLoadManager.Instance.potionList.ContainsKey(g.transform.parent.name)) {
						SaveLoadManager._potioinInven tempPotion = SaveLoadManager.Instance.potionList[g.transform.parent.name];
						tempPotion.starttime = wwwtext.Split('|')[0];
						tempPotion.endtime = wwwtext.Split('|')[1];
						tempPotion.count = int.Parse(wwwtext.Split('|')[2]);
						SaveLoadManager.Instance.potionList[g.transform.parent.name] = tempPotion;
						SetSidePotion();
					}
				}
			} else {
				BackGround.Instance.OpenErrorPopup("USEPOTION", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/usePotion.php", "usepotion", sv, true));
	}

	/// <summary>
	/// Converts a date string into remaining-time text and sets remainType to match. Negative spans
	/// are clamped to 0. For example, 90000 s gives 1 day and type 3, 3599 s gives 59 minutes and
	/// type 1, and 30 s gives "0" minutes and type 0.
	/// </summary>
	private string SetRemainTime(string datetime) {
		totalSec = (int)(System.DateTime.Parse(datetime) - DataBase.Instance.serverTime).TotalSeconds;
		if(totalSec < 0) totalSec = 0;
		days = totalSec / (24 * 3600);
		hours = totalSec % (24 * 3600) / 3600;
		minute = totalSec % (24 * 3600) % 3600 / 60;

		string _str = string.Empty;
		if(days == 0 && hours == 0 && minute > 0) {
			remainType = 1;
			_str = minute + Language.Instance.GetText(39);
		} else if(days == 0 && hours > 0) {
			remainType = 2;
			_str = hours + Language.Instance.GetText(38);
		} else if(days > 0) {
			remainType = 3;
			_str = days + Language.Instance.GetText(37);
		} else {
			remainType = 0;
			_str = "0" + Language.Instance.GetText(39);
		}

		return _str;

	}

	/// <summary>
	/// Switches the side menu. It does nothing during the tutorial. Otherwise it switches off the
	/// previously open panel and its icon, then reads the tapped button's name. Tapping the button
	/// of the panel that is already open collapses the menu and resets optionStage to -1. Tapping a
	/// different button reloads that panel's data and opens it. For example, with panel 2 open,
	/// tapping "menu_itemlist" collapses the menu, while tapping "menu_dailymission" closes panel 2
	/// and opens panel 0.
	/// </summary>
	private void ClickOption(GameObject g) {
		if(CommonValue.Instance.isTutoring) return;
		popup_battleinfo.SetActive(false);
		AudioManager.Instance.Play(9, false, "effect");
		optionBeforeStage = optionStage;
		// Turns off the panel that was open and builds its off icon name from its stage.
		if(optionBeforeStage != -1) {
			switch(optionBeforeStage) {
				case OPT_DAILYMISSION:
					optionStr = "dailymission";
					break;
				case OPT_SUPPORTMISSION:
					optionStr = "supportmission";
					break;
				case OPT_ITEM:
					optionStr = "item";
					break;
				case OPT_OPTION:
					optionStr = "option";
					break;
				case OPT_WORLDBATTLE:
					optionStr = "worldbattle";
					break;
				case OPT_GOOGLEOPTION:
					optionStr = "googleoption";
					break;
			}
			optionPanel[optionBeforeStage].SetActive(false);
			optionicon[optionBeforeStage].spriteName = "menuicon_off_" + optionStr;
		}
		switch(g.name) {
			case "menu_dailymission":
				optionStage = OPT_DAILYMISSION;
				optionStr = "dailymission";
				break;
			case "menu_supportmission":
				optionStage = OPT_SUPPORTMISSION;
				optionStr = "supportmission";
				break;
			case "menu_itemlist":
				optionStage = OPT_ITEM;
				optionStr = "item";
				break;
			case "menu_option":
				optionStage = OPT_OPTION;
				optionStr = "option";
				break;
			case "menu_worldbattle":
				optionStage = OPT_WORLDBATTLE;
				optionStr = "worldbattle";
				break;
			case "menu_googleoption":
				optionStage = OPT_GOOGLEOPTION;
				optionStr = "googleoption";
				break;
		}
		// Equal stages mean the button of the panel already open was tapped, so the menu
		// collapses.
		if(optionStage == optionBeforeStage) {
			menuMng.backCol.SetActive(false);
			worldSideCol_hide.SetActive(true);
			worldSideCol_show.SetActive(false);
			// Collapsed layout: the menu root moves to x = -205 and the background shrinks to 430
			// by 436. The expanded layout further down uses x = 210 and 460 by 436.
			root_option.transform.localPosition = new Vector3(-205, -373f, 0);
			root_back.SetDimensions(430, 436);
			optionPanel[optionStage].SetActive(false);
			optionicon[optionStage].spriteName = "menuicon_off_" + optionStr;
			optionStage = -1;
		} else {
			switch(g.name) {
				case "menu_dailymission":
					StartCoroutine("DailyMissionReLoad");
					break;
				case "menu_supportmission":
					StartCoroutine("MissionReLoad");
					break;
				case "menu_itemlist":
					SetSidePotion();
					break;
				case "menu_option":
					break;
				case "menu_googleoption":
					break;
				case "menu_worldbattle":
					// World battle records are requested once. Later opens of this panel show the
					// rows already built.
					if(!worldbattleLoad) {
						worldbattleLoad = true;
						StartCoroutine("WorldBattleReLoad");
					}
					break;
			}
			// Expanding turns on menuMng.backCol and the world side collider for the shown state,
			// and turns off the one for the hidden state.
			menuMng.Side_Init();
			menuMng.backCol.SetActive(true);
			worldSideCol_hide.SetActive(false);
			worldSideCol_show.SetActive(true);
			root_option.transform.localPosition = new Vector3(210, -373f, 0);
			root_back.SetDimensions(460, 436);
			optionPanel[optionStage].SetActive(true);
			optionicon[optionStage].spriteName = "menuicon_on_" + optionStr;
		}
	}

	/// <summary>
	/// Collapses whichever panel is open, using the same layout as ClickOption's collapse path but
	/// without sound or the backCol change. It does nothing when optionStage is -1.
	/// </summary>
	public void CloseSideMenu() {
		if(optionStage != -1) {
			switch(optionStage) {
				case OPT_DAILYMISSION:
					optionStr = "dailymission";
					break;
				case OPT_SUPPORTMISSION:
					optionStr = "supportmission";
					break;
				case OPT_ITEM:
					optionStr = "item";
					break;
				case OPT_OPTION:
					optionStr = "option";
					break;
				case OPT_GOOGLEOPTION:
					optionStr = "googleoption";
					break;
			}
			
			worldSideCol_hide.SetActive(true);
			worldSideCol_show.SetActive(false);
			root_option.transform.localPosition = new Vector3(-205, -373f, 0);
			root_back.SetDimensions(430, 436);
			optionPanel[optionStage].SetActive(false);
			optionicon[optionStage].spriteName = "menuicon_off_" + optionStr;
			optionStage = -1;
        }
	}

    #region OfferWall
    /// <summary>
    /// Sets BackGround.Instance.isNoExit and has no other effect; OpenOfferwallGold below behaves
    /// the same.
    /// </summary>
    private void OpenOfferwallCash() {
        BackGround.Instance.isNoExit = true;
    }
 
    private void OpenOfferwallGold() {
        BackGround.Instance.isNoExit = true;
    }
    #endregion
    
    #region Daily Mission
	/// <summary>
	/// Fetches today's daily missions and rebuilds the inventory. The reply is a JSON object of
	/// strings: "dailymissioncount" plus "dailymission1" to "dailymissionN", each split on '|'. The
	/// loop is 1-based and inclusive, so a count of 3 reads keys 1, 2 and 3, and a count of "0"
	/// leaves the inventory empty. An empty reply leaves both the inventory and the rows unchanged.
	/// </summary>
	private IEnumerator DailyMissionReLoad() {
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror) {
				if(wwwtext == "error") {
					BackGround.Instance.OpenErrorPopup("DAILYMSLOAD", 0);
				} else if(wwwtext != string.Empty) {
					dailymissionData = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
					SaveLoadManager.Instance.dailymissionInven.Clear();
					// arr[0] becomes the inventory key. RefreshDailyMission looks rows up by that
					// same key, using the DataBase mission list.
					for(int i = 1; i <= int.Parse(dailymissionData["dailymissioncount"]); i ++) {
						str = dailymissionData["dailymission" + i];
						arr = str.Split('|');
						//num	nowcount	maxcount	restype	rescount	success
						SaveLoadManager.Instance.dailymissionInven.Add(arr[0], 
						                                               new SaveLoadManager._tagDailyMission(0, 0, int.Parse(arr[1]), int.Parse(arr[2]), arr[3], int.Parse(arr[4]), int.Parse(arr[5])));
					}
					RefreshDailyMission();
					// Rows are refreshed before the scroll view's InvokeReset is called.
					root_dailymission.GetComponent<UIScrollView>().InvokeReset(null, 0f);
				}
			} else {
				BackGround.Instance.OpenErrorPopup("DAILYMSLOAD", 1);
			}
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/selectDailyMission.php", "dailymission_reload", sv, true));
	}

	/// <summary>
	/// Finds or creates one row per entry of DataBase.Instance.dailymissionList and fills it from
	/// the inventory entry that has the same key. A key missing from the inventory makes the
	/// indexer throw KeyNotFoundException. Rows are named by key, so later refreshes reuse them and
	/// create no duplicates.
	/// </summary>
	private void RefreshDailyMission() {
		index = 0;
		dailymissionCheck = false;
		foreach(KeyValuePair<string, DataBase._tagDailyMission> item in DataBase.Instance.dailymissionList) {
			tempTrans = root_dailymission.transform.Find(item.Key);
			if(tempTrans == null) {
				tempObj = (GameObject)GameObject.Instantiate(prefab_mission);
				tempObj.name = item.Key;
				tempTrans = tempObj.transform;
				tempTrans.parent = root_dailymission.transform;
				// New rows stack down 80 units from y = 145, so the second row sits at 65.
				// Existing rows keep their position.
				tempTrans.localPosition = new Vector3(0, 145 - index*80, 0);
				tempTrans.localScale = Vector3.one;
				tempTrans.GetComponent<UIButtonMessage>().target = gameObject;
				tempTrans.GetComponent<UIButtonMessage>().functionName = "ClickDailyResult";
			}
			if(tempTrans != null) {
				tempObj = tempTrans.gameObject;
				
				// Uses float division, so a maxcount of 0 gives a non-finite fill value and not an
				// exception.
				tempTrans.Find("bgblue").GetComponent<UISprite>().fillAmount = (float)SaveLoadManager.Instance.dailymissionInven[item.Key].nowcount / (float)SaveLoadManager.Instance.dailymissionInven[item.Key].maxcount;
				// A mission that has reached its target but has success 0 can be claimed, and that
				// turns the badge on after the loop.
				if(SaveLoadManager.Instance.dailymissionInven[item.Key].nowcount >= SaveLoadManager.Instance.dailymissionInven[item.Key].maxcount) {
					if(SaveLoadManager.Instance.dailymissionInven[item.Key].success == 0) {
						dailymissionCheck = true;
					}
				}

				if(SaveLoadManager.Instance.dailymissionInven[item.Key].restype == "gold") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_gold";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else if(SaveLoadManager.Instance.dailymissionInven[item.Key].restype == "cash") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_cash";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else if(SaveLoadManager.Instance.dailymissionInven[item.Key].restype == "food") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_food";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else if(SaveLoadManager.Instance.dailymissionInven[item.Key].restype == "clover") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigicon_clover";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					str = SaveLoadManager.Instance.dailymissionInven[item.Key].restype;
					
					if(int.Parse(str) < 4) {
						str = "piece_" + Constants.NAMELIST_CHAR[int.Parse(str)];
					}

					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = str;
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.5f;
				}

				// Grey icon and count mean the target has not been reached yet. White means it
				// has.
				if(SaveLoadManager.Instance.dailymissionInven[item.Key].nowcount >= SaveLoadManager.Instance.dailymissionInven[item.Key].maxcount) {
					tempTrans.Find("icon").GetComponent<UISprite>().color = Color.white;
					tempTrans.Find("count").GetComponent<UILabel>().color = Color.white;
				} else {
					tempTrans.Find("icon").GetComponent<UISprite>().color = Color.gray;
					tempTrans.Find("count").GetComponent<UILabel>().color = Color.gray;
				}
				
				tempTrans.Find("count").GetComponent<UILabel>().text = "x" + SaveLoadManager.Instance.dailymissionInven[item.Key].rescount;
				// A claimed mission replaces the reward icon, taken from the "main" atlas, with
				// the completion mark and blanks the count. This overrides the icon chosen above.
				if(SaveLoadManager.Instance.dailymissionInven[item.Key].success == 1) {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("main");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "icon_missioncomplete";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("count").GetComponent<UILabel>().text = string.Empty;
				}

				str = item.Value.title;
				// Text templates use letter placeholders: "X" becomes the reward count, "O" the
				// progress capped at maxcount, and "K" the maxcount. For example, "O/K" with 7 of
				// 5 done reads "5/5". String.Replace changes every matching uppercase letter in
				// the template.
				tempTrans.Find("label_title").GetComponent<UILabel>().text = str.Replace("X", SaveLoadManager.Instance.dailymissionInven[item.Key].rescount.ToString());

				str = item.Value.info;
				tempNow = SaveLoadManager.Instance.dailymissionInven[item.Key].nowcount;
				if(tempNow > SaveLoadManager.Instance.dailymissionInven[item.Key].maxcount) tempNow = SaveLoadManager.Instance.dailymissionInven[item.Key].maxcount;
				str = str.Replace("O", tempNow.ToString());
				tempTrans.Find("label_value").GetComponent<UILabel>().text = str.Replace("K", SaveLoadManager.Instance.dailymissionInven[item.Key].maxcount.ToString());

			}
			index ++;
		}
		if(dailymissionCheck) {
			newdailymission.SetActive(true);
		} else {
			newdailymission.SetActive(false);
		}
	}

	/// <summary>
	/// Ignores taps while a daily completion request is pending. It finds the tapped row's key in
	/// the inventory and copies its progress into the shared fields. An unclaimed mission opens the
	/// claim popup; a claimed one opens a message popup.
	/// </summary>
	private void ClickDailyResult(GameObject g) {
		if(dailycompMission) return;
		AudioManager.Instance.Play(9, false, "effect");
		clickName = g.name;
		
		foreach(KeyValuePair<string, SaveLoadManager._tagDailyMission> item in SaveLoadManager.Instance.dailymissionInven) {
			if(item.Key == clickName) {
				dailymisNum = item.Value.num;
				dailymisKey = item.Key;
				
				dailymis_success = item.Value.success;
				mis_nowcount = item.Value.nowcount;
				mis_maxcount = item.Value.maxcount;
				
				if(dailymis_success == 0) {
					SetDailyMissionPopup(item.Value.restype, item.Value.rescount);
				} else {
					menuMng.OpenPopupWindow(Language.Instance.GetText(304));
				}
			}
		}
	}
	
	/// <summary>
	/// Fills the shared mission popup for the daily mission selected by ClickDailyResult. The bring
	/// button is enabled only when the target is reached and the mission is unclaimed. The button
	/// is then pointed at ClickDailyComplete; SetMissionPopup points it at ClickComplete.
	/// </summary>
	private void SetDailyMissionPopup(string _restype, int _rescount) {
		menuMng.worldCol.SetActive(true);
		
		// Newlines in the title text are replaced by spaces, so the popup title stays on one line.
		label_mission_title.text = DataBase.Instance.GetText("dailymission_title", dailymisKey).Replace('\n', ' ');

		if(_restype == "gold") {
			sprite_mission_item.spriteName = "bigitem_gold";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else if(_restype == "cash") {
			sprite_mission_item.spriteName = "bigitem_cash";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else if(_restype == "food") {
			sprite_mission_item.spriteName = "bigitem_food";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else if(_restype == "clover") {
			sprite_mission_item.spriteName = "bigicon_clover";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else {
			if(int.Parse(_restype) < 4) {
				sprite_mission_item.spriteName = "piece_" + Constants.NAMELIST_CHAR[int.Parse(_restype)];
			} else {
				sprite_mission_item.spriteName = _restype;
			}

			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.5f;
		}
		label_itemcount.text = _rescount.ToString();
		
		label_missionhint.text = DataBase.Instance.GetText("dailymission_hint", dailymisKey);

		// Progress is capped at maxcount for the text, but the gauge below uses the raw ratio.
		tempNow = mis_nowcount;
		if(tempNow > mis_maxcount) tempNow = mis_maxcount;
		str = DataBase.Instance.GetText("dailymission_info", dailymisKey).Replace("O", tempNow.ToString());
		label_missioninfo.text = str.Replace("K", mis_maxcount.ToString());
		sprite_mission_guage.fillAmount = (float)mis_nowcount / (float)mis_maxcount;
		
		if(mis_nowcount >= mis_maxcount && dailymis_success == 0) {
			btn_bring.spriteName = "btn_small_blue_on";
			btn_bring.GetComponent<BoxCollider>().enabled = true;
		} else {
			btn_bring.spriteName = "btn_small_off";
			btn_bring.GetComponent<BoxCollider>().enabled = false;
		}
		
		popup_mission.SetActive(true);
		
		btn_bring.GetComponent<UIButtonMessage>().functionName = "ClickDailyComplete";
	}

	/// <summary>
	/// Re-checks the shared snapshot before sending the request, because the button's collider
	/// state alone decides whether this can be reached.
	/// </summary>
	private void ClickDailyComplete() {
		if(mis_nowcount >= mis_maxcount && dailymis_success == 0) {
			StartCoroutine("CompleteDailyMission");
		}
	}

    /// <summary>
    /// Claims the selected daily mission. The guard flag stops a second request until the callback
    /// clears it. The replies "not" and "already" change nothing, and the popup stays open. Any
    /// other reply marks the mission claimed locally, closes the popup, shows the reward message
    /// and reloads the list from the server.
    /// </summary>
    private IEnumerator CompleteDailyMission() {
		if(dailycompMission) yield break;
		else dailycompMission = true;

        WWWForm form = new WWWForm(); 
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("misKey", dailymisKey);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			// Cleared before the reply is examined, so an error reply also allows another attempt.
			dailycompMission = false;
			if(!iserror) {
				if(wwwtext == "error") {
					BackGround.Instance.OpenErrorPopup("DAILYMSCOMPLETE", 0);
				} else if(wwwtext == "not") {
					
				} else if(wwwtext == "already") {
				
				} else {
					// The local success flag is written before the reload. The list shows the
					// claimed state at once even if the reload fails.
					dailytempMission = SaveLoadManager.Instance.dailymissionInven[dailymisKey];
            		dailytempMission.success = 1;
            		SaveLoadManager.Instance.dailymissionInven[dailymisKey] = dailytempMission;

                	MissionClose();
                	AudioManager.Instance.Play(116, false, "effect", 3);
					menuMng.OpenPopupInvoke(Language.Instance.GetText(442), false);
                	StartCoroutine(DailyMissionReLoad());
					menuMng.RefreshMailCount();
                }
			} else {
				BackGround.Instance.OpenErrorPopup("DAILYMSCOMPLETE", 1);
			}
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/completeDailyMission.php", "dailymission_complete", sv, true));
    }    
    #endregion

    #region Mission Widget
	/// <summary>
	/// Fetches the support missions. The reply is expected to hold keys "m0" to "m4", each with 11
	/// '|'-separated fields. Field 10 equal to "1" marks the mission as claimed. A missing key
	/// throws KeyNotFoundException, and an empty reply leaves everything unchanged.
	/// </summary>
	private IEnumerator MissionReLoad() {
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror) {
				if(wwwtext == "error") {
					BackGround.Instance.OpenErrorPopup("SUPMSLOAD", 0);
				} else if(wwwtext != string.Empty) {
					missionData = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
					SaveLoadManager.Instance.supportmissionInven.Clear();
					for(int i = 0; i < 5; i ++) {
						str = missionData["m"+i];
						arr = str.Split('|');
						SaveLoadManager.Instance.supportmissionInven.Add(i, 
						                                               new SaveLoadManager._tagSupportMission(int.Parse(arr[0]), int.Parse(arr[1]), arr[2], arr[3], arr[4], int.Parse(arr[5]), int.Parse(arr[6]), arr[7], int.Parse(arr[8]), int.Parse(arr[9]), arr[10] == "1" ? true : false));
					}
					RefreshMission();
				}
			} else {
				BackGround.Instance.OpenErrorPopup("SUPMSLOAD", 1);
			}
			};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/selectSupportMission.php", "supportmission_reload", sv, true));
	}

	/// <summary>
	/// Rebuilds the five support mission rows under the support panel. Rows are named "0" to "4",
	/// matching the inventory keys, so later refreshes reuse them. The layout, colour and badge
	/// rules are the same as RefreshDailyMission, with a wider set of named reward types.
	/// </summary>
	private void RefreshMission() {
		index = 0;
		missionCheck = false;
		foreach(KeyValuePair<int, SaveLoadManager._tagSupportMission> item in SaveLoadManager.Instance.supportmissionInven) {
			tempTrans = optionPanel[OPT_SUPPORTMISSION].transform.Find(item.Key.ToString());
			if(tempTrans == null) {
				tempObj = (GameObject)GameObject.Instantiate(prefab_mission);
				tempObj.name = item.Key.ToString();
				tempTrans = tempObj.transform;
				tempTrans.parent = optionPanel[OPT_SUPPORTMISSION].transform;
				tempTrans.localPosition = new Vector3(2, 145 - index*80, 0);
				tempTrans.localScale = Vector3.one;
				tempTrans.GetComponent<UIButtonMessage>().target = gameObject;
				tempTrans.GetComponent<UIButtonMessage>().functionName = "ClickResult";
			}
			if(tempTrans != null) {
				tempObj = tempTrans.gameObject;
				
				// Float division, as in the daily rows: a maxcount of 0 does not throw.
				tempTrans.Find("bgblue").GetComponent<UISprite>().fillAmount = (float)item.Value.nowcount / (float)item.Value.maxcount;
				if(item.Value.nowcount >= item.Value.maxcount) {
					if(!item.Value.success) {
						missionCheck = true;
					}
				}

				if(item.Value.restype == "gold") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_gold";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else if(item.Value.restype == "food") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_food";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else if(item.Value.restype == "clover") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigicon_clover";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else if(item.Value.restype == "darksoul") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_darksoul";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else if(item.Value.restype == "goldskull") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_goldskull";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else if(item.Value.restype == "whiteskull") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_skull";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else if(item.Value.restype == "sotang") {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_sotang";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.8f;
				} else {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");
					str = item.Value.restype;
					
					if(int.Parse(str) < 4) {
						str = "piece_" + Constants.NAMELIST_CHAR[int.Parse(str)];
					}

					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = str;
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("icon").transform.localScale = Vector3.one * 0.5f;
				}

				if(item.Value.nowcount >= item.Value.maxcount) {
					tempTrans.Find("icon").GetComponent<UISprite>().color = Color.white;
					tempTrans.Find("count").GetComponent<UILabel>().color = Color.white;
				} else {
					tempTrans.Find("icon").GetComponent<UISprite>().color = Color.gray;
					tempTrans.Find("count").GetComponent<UILabel>().color = Color.gray;
				}
				
				tempTrans.Find("count").GetComponent<UILabel>().text = "x" + item.Value.rescount;
				if(item.Value.success) {
					tempTrans.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("main");
					tempTrans.Find("icon").GetComponent<UISprite>().spriteName = "icon_missioncomplete";
					tempTrans.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
					tempTrans.Find("count").GetComponent<UILabel>().text = string.Empty;
				}
				// Title and info text come from DataBase lists keyed "tema_questkind_titlenum" and
				// "tema_questkind_questindex". For example, tema 1, questkind 2 and titlenum 3
				// give the key "1_2_3".
				str = DataBase.Instance.supportMissionTitleList[item.Value.tema + "_" + item.Value.questkind + "_" + item.Value.titlenum];
				tempTrans.Find("label_title").GetComponent<UILabel>().text = str.Replace("X", item.Value.rescount.ToString());
				
				str = DataBase.Instance.supportMissionInfoList[item.Value.tema + "_" + item.Value.questkind + "_" + item.Value.questindex];
				
				// For "hunt" missions "A" is replaced by the title of monster "monster_" +
				// questdir. Here this happens before the O and K replacements, so an uppercase O
				// or K in the inserted title is also replaced. SetMissionPopup replaces A last.
				if(item.Value.questtype == "hunt") {
					str = str.Replace("A", DataBase.Instance.monsterInfoList["monster_" + item.Value.questdir].title);
				}
				
				tempNow = item.Value.nowcount;
				if(tempNow > item.Value.maxcount) tempNow = item.Value.maxcount;
				str = str.Replace("O", tempNow.ToString());
				tempTrans.Find("label_value").GetComponent<UILabel>().text = str.Replace("K", item.Value.maxcount.ToString());
			}
			index ++;
		}
		if(missionCheck) {
			newmission.SetActive(true);
		} else {
			newmission.SetActive(false);
		}
	}
	
	/// <summary>
	/// Support counterpart of ClickDailyResult. It matches the tapped row name against the integer
	/// keys as text and copies the mission's fields into the mis_ snapshot used by the popup and
	/// CompleteMission.
	/// </summary>
	private void ClickResult(GameObject g) {
		if(compMission) return;
		AudioManager.Instance.Play(9, false, "effect");
		clickName = g.name;
		
		foreach(KeyValuePair<int, SaveLoadManager._tagSupportMission> item in SaveLoadManager.Instance.supportmissionInven) {
			if(item.Key.ToString() == clickName) {
				misKey = item.Key;

				mis_titlenum = item.Value.titlenum;
				mis_questtema = item.Value.tema;
				mis_questtype = item.Value.questtype;
				mis_questkind = item.Value.questkind;
				mis_questindex = item.Value.questindex;
				mis_questdir = item.Value.questdir;
				
				mis_success = item.Value.success;
				mis_nowcount = item.Value.nowcount;
				mis_maxcount = item.Value.maxcount;
				
				if(!mis_success) {
					SetMissionPopup(item.Value.restype, item.Value.rescount);
				} else {
					menuMng.OpenPopupWindow(Language.Instance.GetText(304));
				}
			}
		}
	}

	/// <summary>
	/// Fills the shared popup for the selected support mission. It clears the hint label and points
	/// the bring button at ClickComplete.
	/// </summary>
	private void SetMissionPopup(string _restype, int _rescount) {
		menuMng.worldCol.SetActive(true);
		
		label_mission_title.text = DataBase.Instance.supportMissionTitleList[mis_questtema + "_" + mis_questkind + "_" + mis_titlenum];

		if(_restype == "gold") {
			sprite_mission_item.spriteName = "bigitem_gold";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else if(_restype == "food") {
			sprite_mission_item.spriteName = "bigitem_food";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else if(_restype == "clover") {
			sprite_mission_item.spriteName = "bigicon_clover";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else if(_restype == "darksoul") {
			sprite_mission_item.spriteName = "bigitem_darksoul";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else if(_restype == "sotang") {
			sprite_mission_item.spriteName = "bigitem_sotang";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else if(_restype == "goldskull") {
			sprite_mission_item.spriteName = "bigitem_goldskull";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else if(_restype == "whiteskull") {
			sprite_mission_item.spriteName = "bigitem_skull";
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.8f;
		} else {
			if(int.Parse(_restype) < 4) {
				sprite_mission_item.spriteName = "piece_" + Constants.NAMELIST_CHAR[int.Parse(_restype)];
			} else {
				sprite_mission_item.spriteName = _restype;
			}
			
			sprite_mission_item.MakePixelPerfect();
			sprite_mission_item.transform.localScale = Vector3.one * 0.5f;
		}
		label_itemcount.text = _rescount.ToString();
		
		label_missionhint.text = string.Empty;

		tempNow = mis_nowcount;
		if(tempNow > mis_maxcount) tempNow = mis_maxcount;
		// O and K are substituted before A here, so the monster title is inserted without later
		// replacements.
		str = DataBase.Instance.supportMissionInfoList[mis_questtema + "_" + mis_questkind + "_" + mis_questindex].Replace("O", tempNow.ToString());
		str = str.Replace("K", mis_maxcount.ToString());
		
		if(mis_questtype == "hunt") {
			str = str.Replace("A", DataBase.Instance.monsterInfoList["monster_" + mis_questdir].title);
		}

		label_missioninfo.text = str;
		sprite_mission_guage.fillAmount = (float)mis_nowcount / (float)mis_maxcount;
		
		if(mis_nowcount >= mis_maxcount && !mis_success) {
			btn_bring.spriteName = "btn_small_blue_on";
			btn_bring.GetComponent<BoxCollider>().enabled = true;
		} else {
			btn_bring.spriteName = "btn_small_off";
			btn_bring.GetComponent<BoxCollider>().enabled = false;
		}
		
		popup_mission.SetActive(true);
		
		btn_bring.GetComponent<UIButtonMessage>().functionName = "ClickComplete";
	}

	private void ClickComplete() {
		if(mis_nowcount >= mis_maxcount && !mis_success) {
			StartCoroutine("CompleteMission");
		}
	}
	
	/// <summary>
	/// Hides the shared mission popup and lets menuMng run its world-check. Both completion
	/// callbacks call it after a successful claim.
	/// </summary>
	public void MissionClose() {
		AudioManager.Instance.Play(72, false, "effect");
		popup_mission.SetActive(false);
		menuMng.ClosePopupWorldCheck();
	}

    /// <summary>
    /// Claims the selected support mission by its integer key. Guarding, reply handling and reload
    /// follow CompleteDailyMission, but the local flag set here is the bool success.
    /// </summary>
    private IEnumerator CompleteMission() {
		if(compMission) yield break;
		else compMission = true;

        WWWForm form = new WWWForm(); 
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("missionnum", misKey);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			compMission = false;
			if(!iserror) {
				if(wwwtext == "error") {
					BackGround.Instance.OpenErrorPopup("SUPMSCOMPLETE", 0);
				} else if(wwwtext == "not") {
					
				} else if(wwwtext == "already") {
				
				} else {
					tempMission = SaveLoadManager.Instance.supportmissionInven[misKey];
            		tempMission.success = true;

            		SaveLoadManager.Instance.supportmissionInven[misKey] = tempMission;

                	MissionClose();
                	AudioManager.Instance.Play(116, false, "effect", 3);
					menuMng.OpenPopupInvoke(Language.Instance.GetText(442), false);
                	StartCoroutine("MissionReLoad");
					menuMng.RefreshMailCount();
                }
			} else {
				BackGround.Instance.OpenErrorPopup("SUPMSCOMPLETE", 1);
			}
			};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/completeSupportMission.php", "supportmission_complete", sv, true));
    }  
    #endregion
    
    #region WorldBattleRecord
    /// <summary>
    /// Requests the player's world battle records and builds one row per JSON object. Each row is
    /// placed 80 units below the last, named by its index and stored in worldbattleList under that
    /// index. Running this again without clearing worldbattleList would make Add throw
    /// ArgumentException, because index restarts at 0.
    /// </summary>
    private IEnumerator WorldBattleReLoad() {
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror) {
				if(wwwtext == "error") {
					BackGround.Instance.OpenErrorPopup("WBRECORDLOAD", 0);
				} else if(wwwtext != string.Empty) {
					JArray json = JArray.Parse(wwwtext);
					index = 0;
					GameObject tempobj;

					foreach(JObject item in json) {
						tempobj = (GameObject)GameObject.Instantiate(prefab_worldbattle);
						tempobj.transform.parent = root_worldbattle.transform;
						tempobj.transform.localPosition = new Vector3(0f, (float)(index * -80), 0f);
						tempobj.transform.localScale = Vector3.one;

						// The case key joins attacktype and result, so "shield" and "win" give
						// "shieldwin". Any other pair leaves the prefab's defaults on the row.
						switch(item["attacktype"].ToString() + item["result"].ToString()) {
							case "attackwin":
								tempobj.transform.Find("label_title").GetComponent<UILabel>().text = Language.Instance.GetText(839);	// 공격성공!
								tempobj.transform.Find("bg").GetComponent<UISprite>().spriteName = "worldbattle_bar_win";
								tempobj.transform.Find("icon_result").GetComponent<UISprite>().spriteName = "worldbattle_attackwin";
								tempobj.transform.Find("label_bugle").GetComponent<UILabel>().text = item["bugle"].ToString();
								tempobj.transform.Find("cash").gameObject.SetActive(false);
								tempobj.transform.Find("label_cash").gameObject.SetActive(false);
								break;
							case "shieldwin":
								tempobj.transform.Find("label_title").GetComponent<UILabel>().text = Language.Instance.GetText(841);	// 방어성공!
								tempobj.transform.Find("bg").GetComponent<UISprite>().spriteName = "worldbattle_bar_win";
								tempobj.transform.Find("icon_result").GetComponent<UISprite>().spriteName = "worldbattle_shieldwin";
								tempobj.transform.Find("label_bugle").GetComponent<UILabel>().text = "0";
								tempobj.transform.Find("label_cash").GetComponent<UILabel>().text = DataBase.Instance.gamedataList["worldbattle_shield"];
								// A defence win whose reward is already collected ("1") hides the
								// cash reward.
								if(item["bringreward"].ToString() == "1") {
									tempobj.transform.Find("label_cash").gameObject.SetActive(false);
									tempobj.transform.Find("cash").gameObject.SetActive(false);
								}
								break;
							case "attacklose":
								tempobj.transform.Find("label_title").GetComponent<UILabel>().text = Language.Instance.GetText(840);	// 공격실패
								tempobj.transform.Find("bg").GetComponent<UISprite>().spriteName = "worldbattle_bar_lose";
								tempobj.transform.Find("icon_result").GetComponent<UISprite>().spriteName = "worldbattle_attacklose";
								// Losses colour the bugle label with the RGB values 245, 113 and
								// 87 scaled to 0 to 1.
								tempobj.transform.Find("label_bugle").GetComponent<UILabel>().color = new Color(245f/255f, 113f/255f, 87f/255f);
								tempobj.transform.Find("label_bugle").GetComponent<UILabel>().text = item["bugle"].ToString();
								tempobj.transform.Find("cash").gameObject.SetActive(false);
								tempobj.transform.Find("label_cash").gameObject.SetActive(false);
								break;
							case "shieldlose":
								tempobj.transform.Find("label_title").GetComponent<UILabel>().text = Language.Instance.GetText(842);	// 방어실패
								tempobj.transform.Find("bg").GetComponent<UISprite>().spriteName = "worldbattle_bar_lose";
								tempobj.transform.Find("icon_result").GetComponent<UISprite>().spriteName = "worldbattle_shieldlose";
								tempobj.transform.Find("label_bugle").GetComponent<UILabel>().color = new Color(245f/255f, 113f/255f, 87f/255f);
								tempobj.transform.Find("label_bugle").GetComponent<UILabel>().text = "0";
								tempobj.transform.Find("cash").gameObject.SetActive(false);
								tempobj.transform.Find("label_cash").gameObject.SetActive(false);
								break;
						}
						tempobj.transform.Find("icon_view").GetComponent<UIButtonMessage>().target = gameObject;
						tempobj.transform.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "OpenWorldBattleInfo";

						// Time since the battle is taken as an absolute value, so a battletime
						// ahead of server time still shows a positive age. For example, 7260 s
						// gives hours 2 and is shown as "2" followed by texts 38 and 199. Under a
						// minute, the minutes branch shows 0.
						totalSec = (int)(DataBase.Instance.serverTime - System.DateTime.Parse(item["battletime"].ToString())).TotalSeconds;
						totalSec = Mathf.Abs(totalSec);
						days = totalSec / (24 * 3600);
						hours = totalSec % (24 * 3600) / 3600;
						minute = totalSec % (24 * 3600) % 3600 / 60;

						if(days > 0) {
							tempobj.transform.Find("label_time").GetComponent<UILabel>().text = days + Language.Instance.GetText(37) + " " + Language.Instance.GetText(199);
						} else if(hours > 0) {
								tempobj.transform.Find("label_time").GetComponent<UILabel>().text = hours + Language.Instance.GetText(38) + " " + Language.Instance.GetText(199);
						} else {
							tempobj.transform.Find("label_time").GetComponent<UILabel>().text = minute + Language.Instance.GetText(39) + " " + Language.Instance.GetText(199);
						}

						tempobj.name = index.ToString();

						worldbattleList.Add(index, item);
						index ++;
					}
					root_worldbattle.GetComponent<UIScrollView>().InvokeReset(null, 0f);
				}
			} else {
				BackGround.Instance.OpenErrorPopup("WBRECORDLOAD", 1);
			}
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "WORLDBATTLE/loadBattleList.php", "mainwb_loadlist", sv, true));
    }

	/// <summary>
	/// Shows the label that belongs to the tapped trophy icon and passes 2f to that label's
	/// DisableObject.Init.
	/// </summary>
	private void ClickWbLabel(GameObject g) {
		switch(g.name) {
			case "result_looter":
				label_worldbattle_result_looter.gameObject.SetActive(true);
				label_worldbattle_result_looter.GetComponent<DisableObject>().Init(2f);
				break;
			case "result_defence":
				label_worldbattle_result_defence.gameObject.SetActive(true);
				label_worldbattle_result_defence.GetComponent<DisableObject>().Init(2f);
				break;
			case "result_myzip":
				label_worldbattle_result_myzip.gameObject.SetActive(true);
				label_worldbattle_result_myzip.GetComponent<DisableObject>().Init(2f);
				break;
			case "result_conqueror":
				label_worldbattle_result_conqueror.gameObject.SetActive(true);
				label_worldbattle_result_conqueror.GetComponent<DisableObject>().Init(2f);
				break;
			case "result_fastwin":
				label_worldbattle_result_fastwin.gameObject.SetActive(true);
				label_worldbattle_result_fastwin.GetComponent<DisableObject>().Init(2f);
				break;
		}
	}

	/// <summary>
	/// Opens the detail popup for the tapped record. The view icon's parent row is named by its
	/// index, which selects the record in worldbattleList. The reward and revenge buttons are
	/// hidden first. A defence win with "bringreward" equal to "0" shows the reward button, and a
	/// defence loss with "revenge" equal to "0" shows the revenge button.
	/// </summary>
	private void OpenWorldBattleInfo(GameObject g) {
		selectInfoObj = g.transform.parent.gameObject;
		nameint = int.Parse(g.transform.parent.name);

		selectWorldInfo = int.Parse(worldbattleList[nameint]["uid"].ToString());
		popup_battleinfo.SetActive(true);
		label_worldbattle_nickname.text = worldbattleList[nameint]["nick"].ToString();
		label_worldbattle_nickname.MakePixelPerfect();
		label_worldbattle_level.text = Language.Instance.GetText(43) + " " + worldbattleList[nameint]["playerlevel"].ToString();
		btn_bringreward.SetActive(false);
		btn_revenge.SetActive(false);

		switch(worldbattleList[nameint]["attacktype"].ToString() + worldbattleList[nameint]["result"].ToString()) {
			case "attackwin":
				label_worldbattle_titleloot.text = Language.Instance.GetText(843);	// 전리품
				img_worldbattle_resultmark.spriteName = "worldbattle_attackwin";
				break;
			case "shieldwin":
				label_worldbattle_titleloot.text = Language.Instance.GetText(836);	// 상대의 전리품
				img_worldbattle_resultmark.spriteName = "worldbattle_shieldwin";
				if(worldbattleList[nameint]["bringreward"].ToString() == "0") {
					btn_bringreward.SetActive(true);
				}
				break;
			case "attacklose":
				label_worldbattle_titleloot.text = Language.Instance.GetText(843);	// 전리품
				img_worldbattle_resultmark.spriteName = "worldbattle_attacklose";
				break;
			case "shieldlose":
				label_worldbattle_titleloot.text = Language.Instance.GetText(836);	// 상대의 전리품
				img_worldbattle_resultmark.spriteName = "worldbattle_shieldlose";
				if(worldbattleList[nameint]["revenge"].ToString() == "0") {
					btn_revenge.SetActive(true);
				}
				break;
		}
		label_worldbattle_gold.text = worldbattleList[nameint]["lootgold"].ToString();
		label_worldbattle_food.text = worldbattleList[nameint]["lootfood"].ToString();
		img_worldbattle_char.spriteName = "charicon_" + worldbattleList[nameint]["enemychar"].ToString();

		// Enemy units come as "type_count_max" entries joined by '|'. The loop stops at the first
		// empty entry, such as the one after a trailing '|'. For example, "3_5_10|7_2_4|" fills
		// two slots, and the loop below disables the rest from index 2 on.
		arr = worldbattleList[nameint]["enemysolidier"].ToString().Split('|');

		for(index = 0;index < arr.Length;index ++) {
			if(arr[index] == null || arr[index] == string.Empty) break;
			strarr = arr[index].Split('_');
			img_worldbattle_solidier[index].enabled = true;
			img_worldbattle_solidier[index].spriteName = "sol_" + strarr[0];
			label_worldbattle_solidier[index].enabled = true;
			// The first number is wrapped in the red colour prefix and closed with "[-]" before
			// "/" and the second number.
			label_worldbattle_solidier[index].text = Constants.UICOLOR_DEFAULTRED + strarr[1] + "[-]/" + strarr[2];
		}
		for(int j = index;j < img_worldbattle_solidier.Length;j ++) {
			img_worldbattle_solidier[j].enabled = false;
			label_worldbattle_solidier[j].enabled = false;
		}

		// Trophies are matched by substring. A trophy string such as "0|3|" lights the looter and
		// conqueror marks, and the other marks show the back sprite.
		if(worldbattleList[nameint]["trophy"].ToString().Contains("0|")) {
			img_worldbattle_result_looter.spriteName = "worldbattle_result_looter";
		} else {
			img_worldbattle_result_looter.spriteName = "worldbattle_result_back";
		}
		if(worldbattleList[nameint]["trophy"].ToString().Contains("1|")) {
			img_worldbattle_result_defence.spriteName = "worldbattle_result_defence";
		} else {
			img_worldbattle_result_defence.spriteName = "worldbattle_result_back";
		}
		if(worldbattleList[nameint]["trophy"].ToString().Contains("2|")) {
			img_worldbattle_result_myzip.spriteName = "worldbattle_result_myzip";
		} else {
			img_worldbattle_result_myzip.spriteName = "worldbattle_result_back";
		}
		if(worldbattleList[nameint]["trophy"].ToString().Contains("3|")) {
			img_worldbattle_result_conqueror.spriteName = "worldbattle_result_conqueror";
		} else {
			img_worldbattle_result_conqueror.spriteName = "worldbattle_result_back";
		}
		if(worldbattleList[nameint]["trophy"].ToString().Contains("4|")) {
			img_worldbattle_result_fastwin.spriteName = "worldbattle_result_fastwin";
		} else {
			img_worldbattle_result_fastwin.spriteName = "worldbattle_result_back";
		}
	}
	
	/// <summary>
	/// Collects the reward for the defence win open in the popup. The pressed button is hidden
	/// before the request is sent. On success the cached record's "bringreward" is set to "1", so
	/// reopening the popup keeps the button hidden, and the row's cash display is hidden.
	/// </summary>
	private IEnumerator BringWorldbattleReward(GameObject g) {
		g.SetActive(false);
		WWWForm form = new WWWForm(); 
        form.AddField("uid", DataBase.Instance.uid);
		form.AddField("worlduid", selectWorldInfo);


		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror) {
				if(wwwtext == "error") {
					BackGround.Instance.OpenErrorPopup("WBREWARD", 0);
				} else if(wwwtext == "already") {
					// Unity's bool conversion on menuMng is false once that object has been
					// destroyed, which guards a callback that arrives late.
					if(menuMng) {
						menuMng.OpenPopupWindow(Language.Instance.GetText(304));
					}
				} else {
					worldbattleList[nameint]["bringreward"] = "1";
					selectInfoObj.transform.Find("label_cash").gameObject.SetActive(false);
					selectInfoObj.transform.Find("cash").gameObject.SetActive(false);

					if(menuMng) {
						menuMng.OpenPopupWindow(Language.Instance.GetText(442));
						menuMng.RefreshMailCount();
					}
				}
			} else {
				BackGround.Instance.OpenErrorPopup("WBREWARD", 1);
			}
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "WORLDBATTLE/bringBattleReward.php", "mainwb_bringreward", sv, true));
	}

	/// <summary>
	/// Records whether gold and food are at their caps and asks for confirmation before a revenge
	/// battle. When either cap is reached, the popup lists which ones and uses the warning text.
	/// Both popups call RealRevengeBattle on this object when confirmed. The local str hides the
	/// field of the same name.
	/// </summary>
	private void RevengeBattle(GameObject g) {
		if(SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold()) {
			CommonValue.Instance.worldbattle_fullgold = true;
		} else {
			CommonValue.Instance.worldbattle_fullgold = false;
		}
		if(SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood()) {
			CommonValue.Instance.worldbattle_fullfood = true;
		} else {
			CommonValue.Instance.worldbattle_fullfood = false;
		}
		
		bool _isResFull = false;
		string str = " ";
		if(CommonValue.Instance.worldbattle_fullgold) {
			_isResFull = true;
			str += Language.Instance.GetText(339) + " ";
		}
		if(CommonValue.Instance.worldbattle_fullfood) {
			_isResFull = true;
			str += Language.Instance.GetText(340) + " ";
		}
		if(_isResFull) {
			menuMng.OpenPopupWindow(Language.Instance.GetText(349) + "\n\n" + str, Language.Instance.GetText(450), gameObject, "RealRevengeBattle");
		} else {
			menuMng.OpenPopupWindow(Language.Instance.GetText(721), gameObject, "RealRevengeBattle");
		}
	}

	/// <summary>
	/// Copies the player's current resources, caps, supply and level into CommonValue for the
	/// battle scene, marks the battle as a revenge that is not friendly, and then asks the server
	/// whether it may start.
	/// </summary>
	private void RealRevengeBattle() {
		CommonValue.Instance.worldbattle_id = worldbattleList[nameint]["battleuid"].ToString();
		CommonValue.Instance.worldbattle_mygold = SaveLoadManager.Instance.GetProperty("gold");
		CommonValue.Instance.worldbattle_myfood = SaveLoadManager.Instance.GetProperty("food");
		CommonValue.Instance.worldbattle_mycost = SaveLoadManager.Instance.GetSupply();
		CommonValue.Instance.worldbattle_myziplevel = SaveLoadManager.Instance.GetMyzipLevel();
		CommonValue.Instance.worldbattle_maxgold = SaveLoadManager.Instance.GetMaxGold();
		CommonValue.Instance.worldbattle_maxfood = SaveLoadManager.Instance.GetMaxFood();
		DataBase.Instance.selectstage = string.Empty;
		CommonValue.Instance.worldbattle_isFriendly = false;
		CommonValue.Instance.worldbattle_isRevenge = true;
		
		CommonValue.Instance.worldbattle_revengeUID = worldbattleList[nameint]["uid"].ToString();

		StartCoroutine("CheckRevenge");
	}

	/// <summary>
	/// Checks the revenge target with the server. The replies "error", "shield" and "noattack"
	/// clear worldbattle_id and show a message. Any other reply resets the stage-open state and
	/// loads the "WorldBattle" scene. After a failed request an error popup opens only when wwwtext
	/// is "error".
	/// </summary>
	private IEnumerator CheckRevenge() {
		WWWForm form = new WWWForm();
		form.AddField("myuid", DataBase.Instance.uid);
		form.AddField("targetuid", worldbattleList[nameint]["battleuid"].ToString());
		form.AddField("revengeCode", CommonValue.Instance.worldbattle_revengeUID);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror) {
				if(wwwtext == "error") {
					CommonValue.Instance.worldbattle_id = string.Empty;
					BackGround.Instance.OpenErrorPopup("WBREVENGECHECK", 0);
				} else if(wwwtext == "shield") {
					CommonValue.Instance.worldbattle_id = string.Empty;
					if(menuMng) {
						menuMng.OpenPopupWindow(Language.Instance.GetText(812));
					}
				} else if(wwwtext == "noattack") {
					CommonValue.Instance.worldbattle_id = string.Empty;
					if(menuMng) {
						menuMng.OpenPopupWindow(Language.Instance.GetText(813));
					}
				} else {
					CommonValue.Instance.ResetStageOpen();
					SceneManager.Instance.LoadScene("WorldBattle");
				}
			} else {
				if(wwwtext == "error") {
					BackGround.Instance.OpenErrorPopup("WBREVENGECHECK", 1);
				}
			}
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "WORLDBATTLE/checkRevenge.php", "mainwb_checkrevenge", sv, true));
	}
	#endregion

	/// <summary>
	/// Hides the battle detail popup. ClickOption also hides it whenever the side menu changes.
	/// </summary>
	private void CloseWorldBattleInfo() {
		popup_battleinfo.SetActive(false);
	}
	
	// 물약 정보저장용
	public struct _tagPotionInfo {
		public string starttime;
		public string endtime;
		public int count;
		public GameObject usebtn;
		public UILabel label_time;
		public UISprite guage;
		public UISprite icon;
		public UISprite tob1;
		public UISprite tob2;
		
		/// <summary>
		/// Parameter order differs from field order: label becomes label_time, img becomes guage,
		/// and _btn becomes usebtn.
		/// </summary>
		public _tagPotionInfo (string _start, string _end, int _count, UILabel label, UISprite img, UISprite _icon, GameObject _btn, UISprite _tob1, UISprite _tob2) {
			starttime = _start;
			endtime = _end;
			count = _count;
			label_time = label;
			guage = img;
			icon = _icon;
			usebtn = _btn;
			tob1 = _tob1;
			tob2 = _tob2;
		}
	}
}
