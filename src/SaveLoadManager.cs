/*
 * Keeps the client-side copy of one player's game state and performs the server round-trips that
 * change it. The state covers resources, buildings, pets, runes, items, production queues and lab
 * jobs. Most public coroutines build a WWWForm, hand it to BackGround.Instance.StartWWW together
 * with a callback, and in that callback either turn a short error token into a popup or split the
 * pipe-delimited or JSON reply into the collections below and into PlayerPrefs keys. Scalar values
 * such as resources and levels live in PlayerPrefs under prefixes like "property_", "charlevel_",
 * "scroll_level_" and "solidier_". Structured data lives in dictionaries keyed "type_index". The
 * SetInfo_ loaders clear and refill those collections, and the inventory load also sets the uid
 * that later requests send, so it has to complete first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class SaveLoadManager : MonoBehaviour {
	
	/// <summary>
	/// Progress record stored in mainmissionList. Because it is a struct, a value read from the
	/// dictionary is a copy, so any change has to be written back under its key.
	/// </summary>
	public struct _tagMainMission
	{
		public int nowcount;
		public int maxcount;
		public int level;
		public bool success;
		public _tagMainMission(int _level, int _now, int _max, bool _suc)
		{
			level = _level;
			nowcount = _now;
			maxcount = _max;
			success = _suc;
		}
	}
	
	
	/// <summary>
	/// Support-quest record held in supportmissionInven under an int key. The quest descriptors are
	/// kept as strings, and nowcount/maxcount track progress. The constructor copies every argument
	/// into the field of the same meaning.
	/// </summary>
	public struct _tagSupportMission
	{
		public int tema;
		public int questkind;
		public string questindex;
		public string questtype;
		public string questdir;
		public string restype;
		public int nowcount;
		public int maxcount;
		public int rescount;
		public int titlenum;
		public bool success;
		public _tagSupportMission(int _tema, int _questkind, string _questindex, string _questtype, string _questdir, int _nowcount, int _maxcount, string _restype, int _rescount, int _titlenum, bool _success)
		{
			tema = _tema;
			questkind = _questkind;
			questtype = _questtype;
			questindex = _questindex;
			questdir = _questdir;
			restype = _restype;
			nowcount = _nowcount;
			maxcount = _maxcount;
			rescount = _rescount;
			titlenum = _titlenum;
			success = _success;
		}
	}
	
	/// <summary>
	/// Daily-mission record held in dailymissionInven. Unlike the other mission structs, success is
	/// an int rather than a bool here.
	/// </summary>
	public struct _tagDailyMission
	{
		public int level;
		public int num;
		public int nowcount;
		public int maxcount;
		public int success;
		public int rescount;
		public string restype;
		
		public _tagDailyMission(int _level, int _num, int _now, int _max, string _restype, int _rescount, int _success)
		{
			level = _level;
			num = _num;
			nowcount = _now;
			maxcount = _max;
			restype = _restype;
			rescount = _rescount;
			success = _success;
		}
	}
	
	/// <summary>
	/// One owned pet, stored in petInven under the pet's code. grade is compared by rank through
	/// ChangePetGrade_StringToInt. level is set to 0 by SetPetEvolution and raised again by
	/// FinishLabUpgrade.
	/// </summary>
	public struct _tagPetInven
	{
		public string type;
		public string grade;
		public int level;
		
		public _tagPetInven(string _type, string _grade, int _level)
		{
			type = _type;
			grade = _grade;
			level = _level;
		}
	}
	
	/// <summary>
	/// Placement and state of one building, stored in buildingList and friend/enemy copies under
	/// the key "type_index". row and col are the grid cell and level is the current level; a level
	/// of 0 is used for a building still under construction. view decides whether the building is
	/// shown and counted. other1 is a free string: "1" marks an enabled deco on load, and
	/// SendHelpFriend overwrites it from the reply.
	/// </summary>
	public struct _tagBuilding
	{
		public int row;
		public int col;
		public int level;
		public string other1;
		public bool view;
		
		/// <summary>
		/// The constructor takes other1 first, which is not the field order. Callers pass (other1,
		/// row, col, level, view).
		/// </summary>
		public _tagBuilding(string _other1, int _row, int _col, int _level, bool _view)
		{
			view = _view;
			other1 = _other1;
			row = _row;
			col = _col;
			level = _level;
		}
	}

	/// <summary>
	/// Potion or shield entry in potionList. The "battleshield" entry uses starttime and endtime,
	/// which IsPotingIng parses later. Stackable potions store null times and only use count.
	/// </summary>
	public struct _potioinInven
	{
		public string starttime;
		public string endtime;
		public int count;
		
		public _potioinInven(string _starttime, string _endtime, int _count)
		{
			starttime = _starttime;
			endtime = _endtime;
			count = _count;
		}
	}
	
	/// <summary>
	/// One rune in runeInven, identified by uid. Each of its two sockets has a name, a level, a
	/// "big" flag, a value and a count of times it was filled.
	/// </summary>
	public struct _tagRuneInven
	{
		public string name;
		public string uid;
		public string socket1_name;
		public string socket2_name;
		
		public int socket1_level;
		public int socket2_level;

		public bool socket1_big;
		public bool socket2_big;
		
		public float socket1_value;
		public float socket2_value;
		
		public int socket1_count;
		public int socket2_count;
		
		
		/// <summary>
		/// A socket string is either a plain code ("ATK", "DEF", "SUP" or "x") or a
		/// "name#level#big" triple. For example, "fire#3#1" yields name "fire", level 3 and big
		/// true, while "ATK" yields name "ATK", level 0 and big false.
		/// </summary>
		public _tagRuneInven(string _uid, string _name, string soc1name, float soc1value, int soc1count, string soc2name, float soc2value, int soc2count)
		{
			uid = _uid;
			name = _name;
			// The first '#' piece is taken unconditionally. This makes plain codes, which contain
			// no '#', come through unchanged as the socket name.
			socket1_name = soc1name.Split('#')[0];
			socket2_name = soc2name.Split('#')[0];
			
			socket1_level = 0;
			socket2_level = 0;
			
			socket1_big = false;
			socket2_big = false;
			
			// Only non-plain codes are parsed further. Such a code must have at least three
			// '#'-separated parts, or the index access throws, and its second part must be an
			// integer.
			if(soc1name != "ATK" && soc1name != "DEF" && soc1name != "SUP" && soc1name != "x")
			{
				socket1_name = soc1name.Split('#')[0];
				socket1_level = int.Parse(soc1name.Split('#')[1]);
				socket1_big = soc1name.Split('#')[2] == "1" ? true : false;
			}
			if(soc2name != "ATK" && soc2name != "DEF" && soc2name != "SUP" && soc2name != "x")
			{
				socket2_name = soc2name.Split('#')[0];
				socket2_level = int.Parse(soc2name.Split('#')[1]);
				socket2_big = soc2name.Split('#')[2] == "1" ? true : false;
			}
			
			socket1_value = soc1value;
			socket2_value = soc2value;
			
			socket1_count = soc1count;
			socket2_count = soc2count;
		}
	}
	
	/// <summary>
	/// One queued click in barrackStack, recording which soldier type was ordered, how many, at
	/// which barracks index and when. CreateSolidier serializes these entries and then empties the
	/// stack.
	/// </summary>
	public struct _tagStackBarracks
	{
		public string name;
		public string buildindex;
		public int count;
		public DateTime clicktime;
		
		public _tagStackBarracks(string _name, int _count, string _index, DateTime _clicktime)
		{
			name = _name;
			count = _count;
			buildindex = _index;
			clicktime = _clicktime;
		}
	}
	
	/// <summary>
	/// A production queue entry for a barracks (barrackWaitList) or a blacksmith (scrollWaitList).
	/// clicktime is kept as a string. count is the number of queued units. For scrolls, item0
	/// accumulates the material count consumed, so CreateScroll raises both values when it merges
	/// an entry.
	/// </summary>
	public struct _tagMakeWaitList
	{
		public string buildingname;
		public string buildindex;
		public string itemname;
		public int count;
		public int item0;
		public int item1;
		public string clicktime;
		
		public _tagMakeWaitList(string _building, string _index, string _itemname, string _clicktime, int _count, int _item0 = 0, int _item1 = 0)
		{
			itemname = _itemname;
			buildingname = _building;
			buildindex = _index;
			clicktime = _clicktime;
			count = _count;
			item0 = _item0;
			item1 = _item1;
		}
	}
	
	
	/// <summary>
	/// Cached singleton reference. It stays null until Instance first finds the component in the
	/// scene.
	/// </summary>
	private static SaveLoadManager instance = null;
	
	/// <summary>
	/// Lazy accessor. On first use it searches the loaded scene for a SaveLoadManager and runs Init
	/// once on it. A SaveLoadManager therefore has to exist in the scene before anything reads
	/// Instance.
	/// </summary>
	public static SaveLoadManager Instance
	{
		get 
		{
			if(null == instance)
			{
				instance = GameObject.FindObjectOfType(typeof(SaveLoadManager)) as SaveLoadManager;
				instance.Init();
			}
			
			return instance; 
		}
	}
	

	#region save & load
	
	/// <summary>
	/// Scene references set in the inspector. Many callbacks test menuMng (and friendMng) for null
	/// before use, so these can be unset in scenes that have no menu.
	/// </summary>
	public Client client;
	public MenuManager menuMng;
	public FriendMapManager friendMng;
	public WorldBattle_Manager worldbattleMng;
	
	
	/// <summary>
	/// Flat key/value map from the inventory reply. It is null until SetInfo_Inventory succeeds and
	/// is replaced wholesale on each reload. SetSaveData writes into it directly.
	/// </summary>
	private Dictionary<string, string> saveData;

	/// <summary>
	/// The two equipped-pet slots, indexes 0 and 1, filled from the equippet0/equippet1 values in
	/// the inventory reply.
	/// </summary>
	[HideInInspector]
	public string[] equippet = new string[2];
	/// <summary>
	/// Cleared by SetInfo_Building and SetInfo_WorldBattleMap, but not filled by any method in this
	/// class.
	/// </summary>
	public Dictionary<string, NPC_Character> killList = new Dictionary<string, NPC_Character>();
	/// <summary>
	/// Finished scrolls, keyed by the server-supplied id with the scroll name as value.
	/// GetScrollCount returns its size.
	/// </summary>
	public Dictionary<string, string> scrollInven = new Dictionary<string, string>();
	/// <summary>
	/// For each "type_index" mine or storage key, the server time of its last collection.
	/// SetClickMine and SetBuildingLevelUpFinish update it.
	/// </summary>
	public Dictionary<string, DateTime> mineCreateList = new Dictionary<string, DateTime>();
	public Dictionary<string, _tagMainMission> mainmissionList = new Dictionary<string, _tagMainMission>();
	public Dictionary<int, _tagSupportMission> supportmissionInven = new Dictionary<int, _tagSupportMission>();
	public Dictionary<string, _tagDailyMission> dailymissionInven = new Dictionary<string, _tagDailyMission>();
	public int maxFriendCount;
	public string pigTime = string.Empty;

	public List<string> egnoreList = new List<string>();
	public Dictionary<string, int> myGuildSkill = new Dictionary<string, int>();
	public Dictionary<string, _tagPetInven> petInven = new Dictionary<string, _tagPetInven>();
	/// <summary>
	/// Every known building, keyed "type_index". Lookups by type use substring matches on these
	/// keys, and lookups by index use suffix matches.
	/// </summary>
	public Dictionary<string, _tagBuilding> buildingList = new Dictionary<string, _tagBuilding>();
	/// <summary>
	/// decoList counts owned decos per deco type. decoEnableList records, per "type_index", whether
	/// that deco is enabled, which GetDecoStat uses to weight its buff.
	/// </summary>
	public Dictionary<string, int> decoList = new Dictionary<string, int>();
	public Dictionary<string, bool> decoEnableList = new Dictionary<string, bool>();
	
	public Dictionary<string, _tagBuilding> worldbattlebuildingList = new Dictionary<string, _tagBuilding>();
	/// <summary>
	/// Start times of upgrades, keyed "type_index". The friend list is filled only while a friend's
	/// map is loaded. GetUpgradeBuildingIndex walks buildingUpgradeList by position.
	/// </summary>
	public Dictionary<string, DateTime> FriendBuildingUpgradeList = new Dictionary<string, DateTime>();
	public Dictionary<string, DateTime> buildingUpgradeList = new Dictionary<string, DateTime>();
	/// <summary>
	/// Start times of stone and tree removals, keyed "type_index". Entries are added by
	/// DeleteBuilding and on load, and removed by SetDeleteFinish.
	/// </summary>
	public Dictionary<string, DateTime> decoDeleteList = new Dictionary<string, DateTime>();
	
	/// <summary>
	/// For each building type, the "|"-joined indexes of that type's buildings, for example "3|8".
	/// It is maintained by SetBuildIndex and SetDeleteBuildIndex.
	/// </summary>
	private Dictionary<string, string> buildIndexList = new Dictionary<string, string>();
	public Dictionary<string, _potioinInven> potionList = new Dictionary<string, _potioinInven>();
	public List<_tagRuneInven> runeInven = new List<_tagRuneInven>();
	/// <summary>
	/// Item name mapped to the count held. The Add/Set helpers and the server replies keep it in
	/// sync.
	/// </summary>
	public Dictionary<string, int> itemInven = new Dictionary<string, int>();

	/// <summary>
	/// Queued blacksmith production, filled from "make_" entries whose building is "blacksmith".
	/// </summary>
	public List<_tagMakeWaitList> scrollWaitList = new List<_tagMakeWaitList>();

	/// <summary>
	/// barrackStack holds local clicks not yet sent to the server. barrackWaitList holds queued
	/// barracks production as the server reported it.
	/// </summary>
	public List<_tagStackBarracks> barrackStack = new List<_tagStackBarracks>();
	public List<_tagMakeWaitList> barrackWaitList = new List<_tagMakeWaitList>();
	
	/// <summary>
	/// For each build index, the start-time string of the item currently being produced there.
	/// DeleteScrollWait and SetScrollCount move it forward.
	/// </summary>
	public Dictionary<string, string> makeStartTimeList = new Dictionary<string, string>();

	/// <summary>
	/// Scratch values for parsing the building list in SetInfo_Building. Only _buildtime and
	/// _buildother are reset for each building, so the other fields keep the previous building's
	/// value when a record omits them.
	/// </summary>
	private string[] buildarr1;
	private string[] buildarr2;
	private string[] buildarr3;
	private string _buildtype;
	private string _buildindex;
	private string _buildother;
	private string _buildtime;
	private int _buildrow;
	private int _buildcol;
	private int _buildlevel;
	
	/// <summary>
	/// Current lab jobs. nowLabKind is "char", "pet", "solidier" or empty, nowLabName is the
	/// target, and labTime is the start time. The smith lab only runs scroll upgrades, so it needs
	/// just a name and a time.
	/// </summary>
	public string nowLabKind;
	public string nowLabName;
	public string nowSmithLabName;
	public string labTime;
	public string smithLabTime;
	
	/// <summary>
	/// Marks the first launch in PlayerPrefs and flushes to disk. It is called once from the
	/// Instance getter.
	/// </summary>
	public void Init()
	{
		if(PlayerPrefs.GetInt("first", 0) == 0)
		{
			PlayerPrefs.SetInt("first", 1);
		}
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Returns null when nothing is loaded or the key is absent, and an empty string when the key
	/// exists with a null value. This lets callers tell "missing" apart from "blank".
	/// </summary>
	public string GetSaveData(string key)
	{
		if(saveData != null && saveData.ContainsKey(key))
		{
			if(saveData[key] == null)
				return string.Empty;
			
			return saveData[key];
		}
		
		return null;
	}
	
	/// <summary>
	/// Requires saveData to exist, which means SetInfo_Inventory has completed. An existing key is
	/// overwritten; a new key is added.
	/// </summary>
	public void SetSaveData(string key, string value)
	{
		saveData[key] = value;
	}
	
	/// <summary>
	/// Fetches the pig-race time and stores the raw reply text in pigTime. It sends no form fields.
	/// As in most methods here, error code 0 means the server replied with Constants.SERVER_ERROR
	/// and 1 means the request itself failed.
	/// </summary>
	public IEnumerator SetInfo_PigRaceInfo()
	{
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("PIGINFO", 0);
				}
				else
				{
					pigTime = wwwtext;
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("PIGINFO", 1);
			}
		};
		// Yields on the request coroutine started on BackGround, so this coroutine finishes only
		// after that one has.
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(null, "MYZIP/getPigTimeList.php", "getpigtime", sv));
	}
	
	/// <summary>
	/// Loads the ignore list as a JSON array of objects and appends each object's "targetnick". The
	/// list is not cleared first, so calling this twice appends the same names again.
	/// </summary>
	public IEnumerator SetInfo_EgnoreList()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("EGNORELOAD", 0);
				}
				else
				{
					JArray items = JArray.Parse(wwwtext);
					foreach(JObject c in items)
					{
						egnoreList.Add(c["targetnick"].ToString());
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("EGNORELOAD", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "FRIEND/getEgnoreList.php", "sl_getegnorelist", sv));
	}
	
	/// <summary>
	/// Returns true only when an event with exactly this name exists and the server time lies
	/// strictly between its start and end. At the exact start or end time the result is false.
	/// </summary>
	public bool isIngEvent(string eventname)
	{
		foreach(KeyValuePair<string, DataBase._gameEvent> evt in DataBase.Instance.gameEventList)
		{
			if(evt.Key == eventname)
			{
				if(DataBase.Instance.serverTime > evt.Value.starttime)
				{
					if(DataBase.Instance.serverTime < evt.Value.endtime)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	

	/// <summary>
	/// Reloads the player's whole inventory after wiping and restoring local preferences. It is the
	/// loader that sets DataBase.Instance.uid, and the other requests in this class send that uid.
	/// </summary>
	public IEnumerator SetInfo_Inventory()
	{
		// Clears every busy flag, so no operation stays blocked after the state is reloaded.
		createScroll = false;
		deleteRune = false;
		createSolidier = false;
		createSolidiernow = false;
		addAIcount = false;
		addDailycount = false;
		autoAddClover = false;
		createScrollNow = false;
		setSolidierLevelup = false;
		createBuilding = false;
		deleteBuilding = false;
		setDeleteFinish = false;
		pigDelete = false;
		setClickMine = false;
		setBuildingLevelup = false;
		setBuildingLevelupFinish = false;
		setBuildingPos = false;
		buyStage = false;
		setCharLevelup = false;
		createPet = false;
		setScrollLevelup = false;
		setPetLevelup = false;
		setPetEvolution = false;
		finishLabUpgrade = false;
		finishSmithLabUpgrade = false;
		gachaRune = false;
		runeOptChange = false;
		gachaItem = false;
		setEquipRune = false;
		setRuneSocket = false;
		setReleaseRune = false;
		setScrollCount = false;
		buyOtherItem = false;
		buyDeco = false;
		buyCash = false;
		buyPackage = false;

		// Local options are read before PlayerPrefs is wiped below and written back afterwards, so
		// they survive the reload.
		int tempbgm = GetOption("bgm");
		int tempeffect = GetOption("effect");
		int temppush = GetOption("push");
		int tempvibe = GetOption("viberate");
		int tempbarr = GetOption("barracks");
		int tempcharauto = GetOption("charauto");
		int tempsolauto = GetOption("solauto");

		int tempfriend = GetFriendSort();

		int isreview = GetReview();
		int iscafeview = GetCafeView();
		int help = GetMoryungHelp();
		string tempplatform = GetLoginPlatform();

		int isPromiss = PlayerPrefs.GetInt("promiss", 0);
		
		// There is one saved option per notice key. The array is sized to the notice list so each
		// value can be restored under the same key after the wipe.
		int[] noticeopt = null;
		
		if(DataBase.Instance.gameNoticeList.Count > 0)
		{
			noticeopt = new int[DataBase.Instance.gameNoticeList.Count];
			for(int a=0; a<DataBase.Instance.gameNoticeList.Count; a++)
			{
				noticeopt[a] = GetOption(DataBase.Instance.gameNoticeList[a]);
			}
		}

		// Outside the tool build this removes every PlayerPrefs key, including cached levels,
		// resources, soldier data and runes. The values read above are restored just below, and
		// the rest is rebuilt from the server replies.
		if(!SceneManager.Instance.isTool) PlayerPrefs.DeleteAll();

		if(DataBase.Instance.gameNoticeList.Count > 0)
		{
			for(int a=0; a<DataBase.Instance.gameNoticeList.Count; a++)
			{
				SetOption(DataBase.Instance.gameNoticeList[a], noticeopt[a]);
			}
		}
		
		SetOption("bgm", tempbgm);
		SetOption("effect", tempeffect);
		SetOption("push", temppush);
		SetOption("viberate", tempvibe);
		SetOption("barracks", tempbarr);
		SetOption("charauto", tempcharauto);
		SetOption("solauto", tempsolauto);

		SetFriendSort(tempfriend);

		SetReview(isreview);
		SetCafeView( iscafeview == 0 ? false : true );
		SetLoginPlatform(tempplatform);
		SetMoryungHelp(help);

		PlayerPrefs.SetInt("promiss", isPromiss);

		// The saved login id and password and the chosen language are kept in PlayerPrefs as well.
		PlayerPrefs.SetString("title_id", DataBase.Instance.saveid);
		PlayerPrefs.SetString("title_pass", DataBase.Instance.savepass);

		PlayerPrefs.SetInt("selectlanguage", (int)DataBase.Instance.selectLanguage);
		PlayerPrefs.Save();
		
		WWWForm form = new WWWForm();
		form.AddField("id", DataBase.Instance.id);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GETINVEN", 0);
				}
				else if(wwwtext == "worldbattle")
				{
					SceneManager.Instance.LoadScene("Title");
					BackGround.Instance.OpenPopup(Language.Instance.GetText(743), string.Empty);
				}
				else
				{
					// The collections filled here are cleared first. The other collections are
					// cleared by their own loaders.
					if(saveData != null) saveData.Clear();
					petInven.Clear();
					potionList.Clear();

					// The reply is a flat JSON object of strings. Keys read without ContainsKey
					// (useruid, maxtema, maxstage, playerlevel, exp, nick, friendcount, the lab
					// keys and selectchar) must be present, or the dictionary lookup throws.
					saveData = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
					DataBase.Instance.uid = saveData["useruid"];
					
					
					PlayerPrefs.SetInt("maxtema", int.Parse(saveData["maxtema"]));
					PlayerPrefs.SetInt("maxstage", int.Parse(saveData["maxstage"]));
					
					PlayerPrefs.SetInt("playerlevel", int.Parse(saveData["playerlevel"]));
					PlayerPrefs.SetInt("playerexp", int.Parse(saveData["exp"]));

					myGuildSkill.Clear();

					// The format is "name_level|name_level|", and reading stops at the first empty
					// piece. For example, "a_2|b_1|" gives {a:2, b:1}.
					if(saveData.ContainsKey("guildskill") && saveData["guildskill"] != null)
					{
						string[] skillarr = saveData["guildskill"].Split('|');
						for(int a=0; a<skillarr.Length; a++)
						{
							if(skillarr[a] == string.Empty || skillarr[a] == null) break;
							myGuildSkill.Add(skillarr[a].Split('_')[0], int.Parse(skillarr[a].Split('_')[1]));
						}
					}
					
					// A null or empty nick is replaced by a localized default name.
					if(saveData["nick"] == null || saveData["nick"] == string.Empty)
						DataBase.Instance.nick = Language.Instance.GetText(426);
					else
						DataBase.Instance.nick = saveData["nick"];

					maxFriendCount = int.Parse(saveData["friendcount"]);
					
					// The lab fields are normalized so that "no job" is always an empty string,
					// which is what the lab methods compare against.
					if(saveData["lab_kind"] != null && saveData["lab_kind"] != string.Empty)
						nowLabKind = saveData["lab_kind"];
					else
						nowLabKind = string.Empty;
					
					if(saveData["lab_name"] != null && saveData["lab_name"] != string.Empty)
						nowLabName = saveData["lab_name"];
					else
						nowLabName = string.Empty;

					if(saveData["lab_time"] != null && saveData["lab_time"] != string.Empty)
						labTime = saveData["lab_time"];
					else
						labTime = string.Empty;
					
					if(saveData["smithlab_name"] != null && saveData["smithlab_name"] != string.Empty)
						nowSmithLabName = saveData["smithlab_name"];
					else
						nowSmithLabName = string.Empty;
					
					if(saveData["smithlab_time"] != null && saveData["smithlab_time"] != string.Empty)
						smithLabTime = saveData["smithlab_time"];
					else
						smithLabTime = string.Empty;

					PlayerPrefs.SetString("selectchar", saveData["selectchar"]);

					// Character levels are written only when present. Because of the wipe above, a
					// missing character reads as level 0 through GetCharLevel.
					if(saveData.ContainsKey("hark"))
						PlayerPrefs.SetInt("charlevel_hark", int.Parse(saveData["hark"]));
					if(saveData.ContainsKey("frank"))
						PlayerPrefs.SetInt("charlevel_frank", int.Parse(saveData["frank"]));
					if(saveData.ContainsKey("miho"))
						PlayerPrefs.SetInt("charlevel_miho", int.Parse(saveData["miho"]));
					if(saveData.ContainsKey("drain"))
						PlayerPrefs.SetInt("charlevel_drain", int.Parse(saveData["drain"]));
					
					if(saveData.ContainsKey("scroll_heal"))
						PlayerPrefs.SetInt("scroll_level_heal", int.Parse(saveData["scroll_heal"]));
					if(saveData.ContainsKey("scroll_meteo"))
						PlayerPrefs.SetInt("scroll_level_meteo", int.Parse(saveData["scroll_meteo"]));
					if(saveData.ContainsKey("scroll_buff"))
						PlayerPrefs.SetInt("scroll_level_buff", int.Parse(saveData["scroll_buff"]));
					if(saveData.ContainsKey("scroll_ice"))
						PlayerPrefs.SetInt("scroll_level_ice", int.Parse(saveData["scroll_ice"]));
					if(saveData.ContainsKey("scroll_electric"))
						PlayerPrefs.SetInt("scroll_level_electric", int.Parse(saveData["scroll_electric"]));
					if(saveData.ContainsKey("scroll_tornado"))
						PlayerPrefs.SetInt("scroll_level_tornado", int.Parse(saveData["scroll_tornado"]));

					PlayerPrefs.Save();

					// Resources are stored through SetProperty as "property_<name>" integers.
					// Missing ones read as 0 through GetProperty.
					if(saveData.ContainsKey("gold"))
						SetProperty("gold", int.Parse(saveData["gold"]));
					if(saveData.ContainsKey("darksoul"))
						SetProperty("darksoul", int.Parse(saveData["darksoul"]));
					if(saveData.ContainsKey("sotang"))
						SetProperty("sotang", int.Parse(saveData["sotang"]));
					if(saveData.ContainsKey("food"))
						SetProperty("food", int.Parse(saveData["food"]));
					if(saveData.ContainsKey("cash"))
						SetProperty("cash", int.Parse(saveData["cash"]));
					if(saveData.ContainsKey("chuu"))
						SetProperty("chuu", int.Parse(saveData["chuu"]));
					if(saveData.ContainsKey("socketsuccess"))
						SetProperty("socketsuccess", int.Parse(saveData["socketsuccess"]));
					if(saveData.ContainsKey("runeoptionchange"))
						SetProperty("runeoptionchange", int.Parse(saveData["runeoptionchange"]));
					if(saveData.ContainsKey("infinitycoin"))
						SetProperty("infinitycoin", int.Parse(saveData["infinitycoin"]));
					if(saveData.ContainsKey("redsocks"))
						SetProperty("redsocks", int.Parse(saveData["redsocks"]));
					
					// Pets are numbered pet1..petN, each "code_type_grade_level". For example,
					// "A_B_C_2" adds key A with type B, grade C and level 2. A repeated code makes
					// Dictionary.Add throw. The equipped slots are only set when petcount is
					// present.
					if(saveData["petcount"] != null)
					{
						for(int a=1; a<=int.Parse(saveData["petcount"]); a++)
						{
							str = saveData["pet" + a];
							tempstr = str.Split('_');
							petInven.Add(tempstr[0], new _tagPetInven(tempstr[1], tempstr[2], int.Parse(tempstr[3])));
						}
						if(saveData["equippet0"] != string.Empty && saveData["equippet0"] != null)
						{
							equippet[0] = saveData["equippet0"];
						}
						else
						{
							equippet[0] = string.Empty;
						}
						
						if(saveData["equippet1"] != string.Empty && saveData["equippet1"] != null)
						{
							equippet[1] = saveData["equippet1"];
						}
						else
						{
							equippet[1] = string.Empty;
						}
					}
					
					// Items are numbered item_1..item_N, each "name|count".
					itemInven.Clear();
					if(saveData.ContainsKey("itemcount"))
					{
						for(int a=1; a<=int.Parse(saveData["itemcount"]); a++)
						{
							tempstr = saveData["item_"+a].Split('|');
							itemInven.Add(tempstr[0], int.Parse(tempstr[1]));
						}
					}
					
					
					// Potions are numbered potion_1..potion_N, each "name|start|end|count", and
					// are read back through GetSaveData.
					if(saveData.ContainsKey("potioncount"))
					{
						for(int a=1; a<=int.Parse(saveData["potioncount"]); a++)
						{
							tempstr = Instance.GetSaveData("potion_"+a).Split('|');
							potionList.Add(tempstr[0], new _potioinInven(tempstr[1], tempstr[2], int.Parse(tempstr[3])));
						}
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GETINVEN", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/getInventory.php", "sl_getinven", sv));
	}
	
	/// <summary>
	/// Rebuilds the player's own map: buildings, their index lists, deco counts and enablement,
	/// upgrade and removal timers, and storage collection times.
	/// </summary>
	public IEnumerator SetInfo_Building()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GETBUILD", 1);
				}
				else
				{
					// Each list refilled below is cleared first, so a reload never leaves stale
					// buildings behind.
					killList.Clear();
					buildingList.Clear();
					buildIndexList.Clear();
					buildingUpgradeList.Clear();
					decoDeleteList.Clear();
					mineCreateList.Clear();
					decoEnableList.Clear();
					decoList.Clear();
					
					// buildingcount gives N. buildinglist is one string of records separated by
					// '#', fields separated by '*', and "key&value" pairs whose key is the
					// building number plus a suffix: tp, r, c, lv, idx, bt or o1.
					Dictionary<string, string> buildings = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
					if(buildings["buildingcount"] != null)
					{
						// For building number a, the whole list is scanned and only the fields
						// whose key equals a plus a suffix are taken. An exact comparison is used,
						// so building 1 reads "1tp" and never "11tp".
						for(int a=1; a<=int.Parse(buildings["buildingcount"]); a++)
						{
							buildarr1 = buildings["buildinglist"].Split('#');
							
							_buildtime = string.Empty;
							_buildother = string.Empty;
							for(int b=0; b < buildarr1.Length; b++)
							{
								if(buildarr1[b] == string.Empty || buildarr1[b] == null) continue;
								
								buildarr2 = buildarr1[b].Split('*');
								
								for(int c=0; c < buildarr2.Length; c++)
								{
									if(buildarr2[c] == string.Empty || buildarr2[c] == null)
										continue;
									
									buildarr3 = buildarr2[c].Split('&');
									if(buildarr3[0] == a+"tp")
									{
										_buildtype = buildarr3[1];
									}
									else if(buildarr3[0] == a+"r")
									{
										_buildrow = int.Parse(buildarr3[1]);
									}
									else if(buildarr3[0] == a+"c")
									{
										_buildcol = int.Parse(buildarr3[1]);
									}
									else if(buildarr3[0] == a+"lv")
									{
										_buildlevel = int.Parse(buildarr3[1]);
									}
									else if(buildarr3[0] == a+"idx")
									{
										_buildindex = buildarr3[1];
									}
									else if(buildarr3[0] == a+"bt")
									{
										_buildtime = buildarr3[1];
									}
									else if(buildarr3[0] == a+"o1")
									{
										_buildother = buildarr3[1];
									}
								}
							}
							
							// The myzip building's index is remembered in PlayerPrefs.
							if(_buildtype == "myzip")
							{
								PlayerPrefs.SetString("myzipIndex", _buildindex);
							}
							
							// Non-deco buildings are always visible. A deco is enabled only when
							// its o1 field is "1". Either way the deco is counted per type in
							// decoList, and its enabled state becomes the building's view flag.
							bool isTrue = true;
							if(IsDecoBuilding(_buildtype))
							{
								if(_buildother != "1")
								{
									isTrue = false;
								}
								
								decoEnableList.Add( _buildtype + "_" + _buildindex, isTrue);
								
								if(decoList.ContainsKey(_buildtype))
								{
									decoList[_buildtype]++;
								}
								else
								{
									decoList.Add(_buildtype, 1);
								}
							}
							
							CreateBuilding(_buildtype, _buildindex, _buildother, _buildrow, _buildcol, _buildlevel, isTrue);
							// A pending time on a stone or tree is a removal timer and goes to
							// decoDeleteList. On any other building it is an upgrade start and
							// goes to buildingUpgradeList.
							if(_buildtime != string.Empty && _buildtime != null)
							{
								str = _buildtype+"_"+_buildindex;
								
								if(DataBase.Instance.buildinfoList[_buildtype].type == Constants.BUILDINGTYPE_STONE || DataBase.Instance.buildinfoList[_buildtype].type == Constants.BUILDINGTYPE_TREE)
								{
									dt = DateTime.Parse(_buildtime);
									decoDeleteList.Add(str, dt);
								}
								else
								{
									AddUpgradeBuild(str, _buildtime);
								}
							}
						}
					}
					
					if(buildings["storagecount"] != null)
					{
						for(int a=1; a<=int.Parse(buildings["storagecount"]); a++)
						{
							// Storage codes are resolved by an exact index match on the key in
							// buildingList, so the buildings must be loaded before this loop runs.
							str = GetBuildingKey_ExactIndex(buildings["storage"+a+"code"]);
							// A storage code that matches no loaded building is skipped.
							if(str != null)
								mineCreateList.Add(str, DateTime.Parse(buildings["storage"+a+"time"]));
						}
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GETBUILD", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/getBuilding.php", "sl_getbuilding", sv));
	}
	
	#endregion
	
	/// <summary>
	/// Reloads production queues, finished scrolls, runes, and each soldier's count, level and
	/// equipped runes.
	/// </summary>
	public IEnumerator SetInfo_MakeWait()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GETMAKE", 0);
				}
				else
				{
					makeStartTimeList.Clear();
					barrackWaitList.Clear();
					scrollWaitList.Clear();
					scrollInven.Clear();
					runeInven.Clear();
					
					// A "[]" reply means there is nothing to load. The collections have already
					// been cleared, and the soldier PlayerPrefs are left untouched.
					if(wwwtext != "[]")
					{
						Dictionary<string, string> worldbuilding = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
						// Queue start times are numbered maketime_1..N, each "buildindex|time".
						if(worldbuilding.ContainsKey("maketimecount"))
						{
							for(int a=1; a<=int.Parse(worldbuilding["maketimecount"]); a++)
							{
								tempstr = worldbuilding["maketime_"+a].Split('|');
								makeStartTimeList.Add(tempstr[0], tempstr[1]);
							}
						}
						
						// Queue entries are numbered make_1..N, each
						// "building|index|item|clicktime|count". Only barracks and blacksmith
						// entries are kept, and item0 and item1 stay 0.
						if(worldbuilding.ContainsKey("makecount"))
						{
							for(int a=1; a<=int.Parse(worldbuilding["makecount"]); a++)
							{
								tempstr = worldbuilding["make_"+a].Split('|');
								if(tempstr[0] == "barracks")
								{
									barrackWaitList.Add(new _tagMakeWaitList(tempstr[0], tempstr[1], tempstr[2], tempstr[3], int.Parse(tempstr[4])));
								}
								else if(tempstr[0] == "blacksmith")
								{
									scrollWaitList.Add(new _tagMakeWaitList(tempstr[0], tempstr[1], tempstr[2], tempstr[3], int.Parse(tempstr[4])));
								}
							}
						}
						
						// scrollinvencount must be present. Each "scrollinvenN" is "id|name".
						if(int.Parse(worldbuilding["scrollinvencount"]) > 0)
						{
							for(int a=1; a<=int.Parse(worldbuilding["scrollinvencount"]); a++)
							{
								tempstr = worldbuilding["scrollinven"+a].Split('|');
								scrollInven.Add(tempstr[0], tempstr[1]);
							}
						}
						
						// Runes are numbered rune1..N, each with eight '|' fields. The socket
						// values are parsed with the invariant culture, so "1.5" reads the same on
						// any device locale.
						if(worldbuilding["runeinvencount"] != null && worldbuilding["runeinvencount"] != string.Empty)
						{
							for(int a=1; a<=int.Parse(worldbuilding["runeinvencount"]); a++)
							{
								str = worldbuilding["rune"+a];
								tempstr = str.Split('|');
								runeInven.Add(new _tagRuneInven(tempstr[0], tempstr[1], tempstr[2], float.Parse(tempstr[3], System.Globalization.CultureInfo.InvariantCulture), int.Parse(tempstr[4]), tempstr[5], float.Parse(tempstr[6], System.Globalization.CultureInfo.InvariantCulture), int.Parse(tempstr[7])));
							}
						}
						
						// Covers the eight soldier types in NAMELIST_SOLIDIER. A rune slot of "x"
						// means empty: the rune key is set to "x" and the matching uid key is left
						// as it was.
						for(int a=0; a<8; a++)
						{
							str = "solidier_" + Constants.NAMELIST_SOLIDIER[a];

							PlayerPrefs.SetInt(str, int.Parse(worldbuilding[str+"_solcount"]));
							PlayerPrefs.SetInt("solidier_level_"+ Constants.NAMELIST_SOLIDIER[a], int.Parse(worldbuilding[str+"_level"]));

							if(worldbuilding[str+"_rune1"] == "x")
							{
								PlayerPrefs.SetString("solidierrune_"+Constants.NAMELIST_SOLIDIER[a]+"_0", "x");
							}
							else
							{
								PlayerPrefs.SetString("solidierrune_"+Constants.NAMELIST_SOLIDIER[a]+"_0", worldbuilding[str+"_rune1"]);
								PlayerPrefs.SetString("solidierruneuid_"+Constants.NAMELIST_SOLIDIER[a]+"_0", worldbuilding[str+"_uid1"]);
							}
							
							if(worldbuilding[str+"_rune2"] == "x")
							{
								PlayerPrefs.SetString("solidierrune_"+Constants.NAMELIST_SOLIDIER[a]+"_1", "x");
							}
							else
							{
								PlayerPrefs.SetString("solidierrune_"+Constants.NAMELIST_SOLIDIER[a]+"_1", worldbuilding[str+"_rune2"]);
								PlayerPrefs.SetString("solidierruneuid_"+Constants.NAMELIST_SOLIDIER[a]+"_1", worldbuilding[str+"_uid2"]);
							}
						}
						
						PlayerPrefs.Save();
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GETMAKE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/getMakeWait.php", "sl_getmakewait", sv));
	}
	
	
	#region property
	
	/// <summary>
	/// Resources are ints stored under "property_&lt;name&gt;" and read 0 when absent. SetProperty
	/// does not call PlayerPrefs.Save.
	/// </summary>
	public int GetProperty(string name)
	{
		return PlayerPrefs.GetInt("property_" + name, 0);
	}
	
	public void SetProperty(string name, int value)
	{
		PlayerPrefs.SetInt("property_" + name, value);
	}
	
	
	public delegate void CallBack_BuildRefresh(Building b);
	
	/// <summary>
	/// Gold capacity is the sum of two parts. The myzip adds its stat's attackspeed value (cast to
	/// int) at the level GetMyzipLevel reports. Each gold storage adds its storage at its own
	/// level. Buildings at level 0 add nothing. For example, a myzip stat of 5000 plus two storages
	/// of 3000 gives 11000.
	/// </summary>
	public int GetMaxGold()
	{
		int gold = 0;
		foreach(string a in buildingList.Keys)
		{
			if(a.Contains(Constants.BUILDINGTYPE_MYZIP))
			{
				if(buildingList[a].level > 0)
				{
					gold += (int)DataBase.Instance.buildStatList[Constants.BUILDINGTYPE_MYZIP+"_"+GetMyzipLevel()].attackspeed;
				}
			}
			if(a.Contains(Constants.BUILDINGTYPE_GOLDSTORAGE))
			{
				if(buildingList[a].level > 0)
				{
					gold += DataBase.Instance.buildStatList[Constants.BUILDINGTYPE_GOLDSTORAGE + "_" + buildingList[a].level].storage;
				}
			}
		}
		return gold;
	}
	/// <summary>
	/// Same scheme as GetMaxGold for food. Here the myzip contributes its stat's range value, and
	/// food storages contribute their storage.
	/// </summary>
	public int GetMaxFood()
	{
		int food = 0;
		foreach(string a in buildingList.Keys)
		{
			if(a.Contains(Constants.BUILDINGTYPE_MYZIP))
			{
				if(buildingList[a].level > 0)
				{
					food += (int)DataBase.Instance.buildStatList[Constants.BUILDINGTYPE_MYZIP+"_"+GetMyzipLevel()].range;
				}
			}
			if(a.Contains(Constants.BUILDINGTYPE_FOODSTORAGE))
			{
				if(buildingList[a].level > 0)
				{
					food += DataBase.Instance.buildStatList[Constants.BUILDINGTYPE_FOODSTORAGE + "_" + buildingList[a].level].storage;
				}
			}
		}
		return food;
	}
	
	#endregion
	
	#region LAB
	
	public void SetPlayerExp(int _count)
	{
		PlayerPrefs.SetInt("playerexp", _count);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Counts how many of the first four names in NAMELIST_CHAR have a level above 0.
	/// </summary>
	public int GetCharCount()
	{
		int count = 0;
		
		for(int a=0 ; a < 4; a++)
		{
			if(GetCharLevel(Constants.NAMELIST_CHAR[a]) > 0)
				count++;
		}
		return count;
	}
	
	public  int GetPlayerExp()
	{
		return PlayerPrefs.GetInt("playerexp", 0);
	}
	public  void SetPlayerLevel(int level)
	{
		PlayerPrefs.SetInt("playerlevel", level);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Defaults to 1 when nothing is stored.
	/// </summary>
	public  int GetPlayerLevel()
	{
		return PlayerPrefs.GetInt("playerlevel", 1);
	}
	
	public delegate void CallBack_Void();
	public delegate void CallBack_string(string i);
	public delegate void CallBack_bool(bool i);
	public delegate void CallBack_int(int i);
	public delegate void CallBack_intint(int i, int j);
	public delegate IEnumerator CallBack_strint(string a, int c);
	public delegate Dictionary<string, string> CallBack_StringDic();
	/// <summary>
	/// The selected character is changed locally only after the server accepts it. call is then
	/// invoked without a null check.
	/// </summary>
	public IEnumerator SetSelectChar(string _name, CallBack_Void call)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("selectchar", _name);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GETSELECTCHAR", 0);
				}
				else
				{
					PlayerPrefs.SetString("selectchar", _name);
					PlayerPrefs.Save();
					
					call();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GETSELECTCHAR", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/selectChar.php", "sl_selectchar", sv));
	}
	
	/// <summary>
	/// Falls back to "hark" when nothing is stored.
	/// </summary>
	public string GetSelectChar()
	{
		return PlayerPrefs.GetString("selectchar", "hark");
	}
	
	public int GetCharLevel(string _name)
	{
		return PlayerPrefs.GetInt("charlevel_" + _name, 0);
	}
	
	#endregion
	
	/// <summary>
	/// These stage selections live only in memory for the session and are not written to
	/// PlayerPrefs.
	/// </summary>
	private int nowinfinity;
	private int nowdailytema;
	private int nowdailystage;
	
	private int nowtema;
	private int nowstage;
	
	public void SetInfinityStage(int _var)
	{
		nowinfinity = _var;
	}
	public int GetInfinityStage()
	{
		return nowinfinity;
	}
	public void SetDailyTema(int _var)
	{
		nowdailytema = _var;
	}
	public int GetDailyTema()
	{
		return nowdailytema;
	}
	public void SetDailyStage(int _var)
	{
		nowdailystage = _var;
	}
	public int GetDailyStage()
	{
		return nowdailystage;
	}
	
	/// <summary>
	/// Shared scratch buffers that almost every parser and callback overwrites. Their content is
	/// only meaningful right after the line that sets it.
	/// </summary>
	private string str;
	private string[] tempstr;
	
	public void SetNowStage(int _var)
	{
		nowstage = _var;
	}
	public int GetNowStage()
	{
		return nowstage;
	}
	public void SetNowTema(int  _tema)
	{
		nowtema = _tema;
	}
	public int GetNowTema()
	{
		return nowtema;
	}
	
	//튜토리얼 삭제후 테마와 스테이지 설정
	public  void SelectTutoStage()
	{
		// Both progress values are reset to 1.
		PlayerPrefs.SetInt("maxtema", 1);
		PlayerPrefs.SetInt("maxstage", 1);
		PlayerPrefs.Save();
	}
	
	public void SetMaxTema(int _tema)
	{
		PlayerPrefs.SetInt("maxtema", _tema);
		PlayerPrefs.Save();
	}
	
	public void SetMaxStage(int _stage)
	{
		PlayerPrefs.SetInt("maxstage", _stage);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// An argument of 0 means "advance by one". Any other value is stored as the new maximum. For
	/// example, with maxtema 4, SetMaxTemaAdd() stores 5 and SetMaxTemaAdd(7) stores 7.
	/// </summary>
	public void SetMaxTemaAdd(int _tema = 0)
	{
		int temptema;
		if(_tema == 0)
		{
			temptema = GetMaxTema() + 1;
		}
		else
		{
			temptema = _tema;
		}
		
		PlayerPrefs.SetInt("maxtema", temptema);
		PlayerPrefs.Save();
	}
	public int GetMaxTema()
	{
		return PlayerPrefs.GetInt("maxtema", 0);
	}
	/// <summary>
	/// Moves the stage maximum forward by one. Past Constants.MAX_STAGE it wraps to stage 1 and
	/// advances the tema, so being at the last stage of tema 2 leads to stage 1 of tema 3.
	/// </summary>
	public void SetMaxStageAdd()
	{
		int tempstage = GetMaxStage() + 1;
		if(tempstage > Constants.MAX_STAGE)
		{
			tempstage = 1;
			SetMaxTemaAdd();
		}
		PlayerPrefs.SetInt("maxstage", tempstage);
		PlayerPrefs.Save();
	}
	public int GetMaxStage()
	{
		return PlayerPrefs.GetInt("maxstage", 0);
	}
	
	#region pet
	
	/// <summary>
	/// Matches the concatenation of type and grade. A pet with type "a" and grade "lower" matches
	/// "alower".
	/// </summary>
	public bool isHavePet(string typegrade)
	{
		foreach(KeyValuePair<string, _tagPetInven> p in petInven)
		{
			if(p.Value.type + p.Value.grade == typegrade)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// True when any pet's grade rank is at least the rank of the given grade, whatever its level.
	/// </summary>
	public bool isHavePetGradeUp(string grade)
	{
		foreach(KeyValuePair<string, _tagPetInven> p in petInven)
		{
			if(ChangePetGrade_StringToInt(p.Value.grade) >= ChangePetGrade_StringToInt(grade))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same rank test as above, but counts only pets with level above 0. A pet just evolved to
	/// level 0 is not counted until its lab job finishes.
	/// </summary>
	public int isHavePetGradeUp_Count(string grade)
	{
		int count = 0;
		foreach(KeyValuePair<string, _tagPetInven> p in petInven)
		{
			if(ChangePetGrade_StringToInt(p.Value.grade) >= ChangePetGrade_StringToInt(grade))
			{
				if(p.Value.level > 0)
				{
					count++;
				}
			}
		}
		return count;
	}

	
	
	/// <summary>
	/// Maps grades to ranks: jjuguri 0, lowest 1, lower 2, middle0 and middle1 3. Any other text
	/// ranks 0.
	/// </summary>
	private int ChangePetGrade_StringToInt(string grade)
	{
		switch(grade)
		{
		case "jjuguri":
			return 0;
		case "lowest":
			return 1;
		case "lower":
			return 2;
		case "middle0":
		case "middle1":
			return 3;
		}
		
		return 0;
	}

	/// <summary>
	/// Sets a slot locally with no server call.
	/// </summary>
	public void SetEquipPet_Tool(int index, string code)
	{
		equippet[index] = code;
	}
	/// <summary>
	/// The slot is updated locally only after the server accepts the change. callback is then
	/// invoked without a null check.
	/// </summary>
	public IEnumerator SetEquipPet(int index, string code, CallBack_Void callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("index", index);
		form.AddField("code", code);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("EQUIPPET", 0);
				}
				else
				{
					equippet[index] = code;
					callback();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("EQUIPPET", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/equipPet.php", "sl_equippet", sv));
	}

	/// <summary>
	/// Walks petInven in enumeration order and returns at the first pet that qualifies. A pet of
	/// equal rank with level at least the requested level returns its own level, and a pet of
	/// higher rank returns the requested level. For example, asking for ("lower", 2) with a "lower"
	/// pet at level 3 returns 3. If no pet qualifies, the result is 0.
	/// </summary>
	public int GetPetLevelAniway(string grade, int level)
	{
		foreach(KeyValuePair<string, _tagPetInven> p in petInven)
		{
			if(ChangePetGrade_StringToInt(p.Value.grade) == ChangePetGrade_StringToInt(grade))
			{
				if(p.Value.level >= level)
				{
					return p.Value.level;
				}
			}
			
			if(ChangePetGrade_StringToInt(p.Value.grade) > ChangePetGrade_StringToInt(grade))
			{
				return level;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Returns -1 for an unknown code, so it can be told apart from a level-0 pet.
	/// </summary>
	public int GetPetLevel(string code)
	{
		if(petInven.ContainsKey(code))
		{
			return petInven[code].level;
		}
		return -1;
	}
	
	/// <summary>
	/// An unset slot, whether null or empty, reads as an empty string.
	/// </summary>
	public string GetEquipPet(int index)
	{
		if(equippet[index] != string.Empty && equippet[index] != null)
		{
			return equippet[index];
		}
		return string.Empty;
	}
	
	public string GetPetType(string code)
	{
		if(petInven.ContainsKey(code))
		{
			return petInven[code].type;
		}
		return string.Empty;
	}
	
	public string GetPetGrade(string code)
	{
		if(petInven.ContainsKey(code))
		{
			return petInven[code].grade;
		}
		return string.Empty;
	}

	#endregion
	
	#region Item
	
	/// <summary>
	/// Uses the first index listed for the item storage type. A level of 0 is read as level 1. For
	/// example, the list "5|9" uses building 5's stats. With no item storage the result is 0.
	/// </summary>
	public int GetItemStorage()
	{
		string arrstr = GetBuildIndexs(Constants.BUILDINGTYPE_ITEMSTORAGE);
		
		if(arrstr != string.Empty)
		{
			string[] arr = arrstr.Split('|');
			int level = GetBuildingLevel(Constants.BUILDINGTYPE_ITEMSTORAGE, arr[0]);
			if(level == 0)
				level = 1;
			return DataBase.Instance.buildStatList[Constants.BUILDINGTYPE_ITEMSTORAGE+"_"+level].storage;
		}
		return 0;
	}
		
	/// <summary>
	/// Total number of items of all kinds, added up across itemInven.
	/// </summary>
	public int GetItemCount()
	{
		int itemcount = 0;
		foreach(KeyValuePair<string, int> p in itemInven)
		{
			itemcount += p.Value;
		}
		return itemcount;
	}
	
	public int GetItemCount(string itemname)
	{
		if(itemInven.ContainsKey(itemname))
		{
			return itemInven[itemname];
		}
		return 0;
	}
	
	/// <summary>
	/// Adds to an existing count, or creates the entry. SetItem below replaces the count instead.
	/// </summary>
	public void AddItem(string itemname, int count)
	{
		if(itemInven.ContainsKey(itemname))//아이템 있음
		{
			itemInven[itemname] += count;
		}
		else//아이템 목록에 없어서 새로 추가
		{
			itemInven.Add(itemname, count);
		}
	}
	
	public void SetItem(string itemname, int count)
	{
		if(itemInven.ContainsKey(itemname))//아이템 있음
		{
			itemInven[itemname] = count;
		}
		else//아이템 목록에 없어서 새로 추가
		{
			itemInven.Add(itemname, count);
		}
	}

	#endregion

	#region Supply

	/// <summary>
	/// Counts supply by adding the storage value of each tent, barracks and myzip at its own level,
	/// skipping level 0. The continue statements keep a key that matches more than one type from
	/// being counted twice.
	/// </summary>
	public int GetSupply()
	{
		//여기서 텐트의 기지 인구수를 계산해서 반환한다.
		int count = 0;
		// While saveData's tutorial value is "0", the count starts at 100.
		if(GetSaveData("tutorial") == "0")
		{
			//전투부대 임계 초기값 100 추가
			count = 100;
		}
		
		
		//월드맵 타운홀의 경우 타운홀 내의 병영 총합 계산하여 기지 인구수를 반환한다.
		foreach(string a in buildingList.Keys)
		{
			if(a.Contains(Constants.BUILDINGTYPE_TENT))
			{
				if(buildingList[a].level > 0)
				{
					count += DataBase.Instance.buildStatList[Constants.BUILDINGTYPE_TENT+"_"+buildingList[a].level].storage;
					continue;
				}
			}
			if(a.Contains(Constants.BUILDINGTYPE_BARRACKS))
			{
				if(buildingList[a].level > 0)
				{
					count += DataBase.Instance.buildStatList[Constants.BUILDINGTYPE_BARRACKS+"_"+buildingList[a].level].storage;
					continue;
				}
			}
			if(a.Contains(Constants.BUILDINGTYPE_MYZIP))
			{
				if(buildingList[a].level > 0)
				{
					count += DataBase.Instance.buildStatList[Constants.BUILDINGTYPE_MYZIP+"_"+buildingList[a].level].storage;
				}
			}
		}

		return count;
	}
	
	#endregion
	
	
	#region Option

	/// <summary>
	/// Options are ints stored under "option_&lt;type&gt;" and read as 1 (on) when absent.
	/// </summary>
	public void SetOption(string _type, int _value)
	{
		PlayerPrefs.SetInt("option_" + _type, _value);
		PlayerPrefs.Save();
	}
	
	public int GetOption(string _type)
	{
		return PlayerPrefs.GetInt("option_" + _type, 1);
	}


	public void SetFriendSort(int index)
	{
		PlayerPrefs.SetInt("friendsort", index);
		PlayerPrefs.Save();
	}

	public int GetFriendSort()
	{
		return PlayerPrefs.GetInt("friendsort", 0);
	}

	/// <summary>
	/// Defaults when unset: login platform "none", help flag 1, cafe view 0, review 0.
	/// </summary>
	public string GetLoginPlatform()
	{
		return PlayerPrefs.GetString("loginPlatform", "none");
	}

	public int GetMoryungHelp()
	{
		return PlayerPrefs.GetInt("moryunghelp", 1);
	}
	public void SetLoginPlatform(string s)
	{
		PlayerPrefs.SetString("loginPlatform", s);
		PlayerPrefs.Save();
	}

	public void SetMoryungHelp(int i)
	{
		PlayerPrefs.SetInt("moryunghelp", i);
		PlayerPrefs.Save();
	}
	
	public void SetCafeView(bool s)
	{
		PlayerPrefs.SetInt("firstCafeView", s ? 1 : 0);
		PlayerPrefs.Save();
	}
	public int GetCafeView()
	{
		return PlayerPrefs.GetInt("firstCafeView", 0);
	}
	
	public void SetReview(int i)
	{
		PlayerPrefs.SetInt("isreview", i);
		PlayerPrefs.Save();
	}
	public int GetReview()
	{
		return PlayerPrefs.GetInt("isreview", 0);
	}
	
	#endregion
	
	/// <summary>
	/// Registers a building loaded from the server. The index is appended to its type's list and
	/// the entry is added to buildingList. A "type_index" key that already exists makes Add throw.
	/// </summary>
	public void CreateBuilding(string _name, string index, string other1, int row, int col, int level, bool _view)
	{
		SetBuildIndex(index, _name);
		
		buildingList.Add(_name+"_"+index, new _tagBuilding(other1, row, col, level, _view));
	}
	/// <summary>
	/// Appends with a separator. For example, "3" followed by index 8 becomes "3|8".
	/// </summary>
	private void SetBuildIndex(string index, string name)
	{
		if (buildIndexList.ContainsKey(name))
		{
			str = buildIndexList[name];
			str = str + "|" + index;
			buildIndexList[name] = str;
		}
		else
		{
			buildIndexList.Add(name, index);
		}
	}
	/// <summary>
	/// Rebuilds the list without the given index, putting a trailing '|' after every kept piece.
	/// For example, "3|8|12" without 8 becomes "3|12|". A type with no list gets the index added
	/// instead.
	/// </summary>
	private void SetDeleteBuildIndex(string index, string name)
	{
		if (buildIndexList.ContainsKey(name))
		{
			str = buildIndexList[name];
			tempstr = str.Split('|');
			str = string.Empty;
			for(int a=0; a<tempstr.Length; a++)
			{
				if(tempstr[a] != index)
				{
					str = str + tempstr[a] + "|";
				}
			}
			
			buildIndexList[name] = str;
		}
		else
		{
			buildIndexList.Add(name, index);
		}
	}
	
	public delegate void CallBack_CreateBuilding(string k, string n, int t, int r, int c, int l, string i);
    
	/// <summary>
	/// Per-operation busy flags. Each coroutine returns at once while its own flag is set, and its
	/// callback clears the flag first.
	/// </summary>
	private bool createBuilding;
	private bool deleteBuilding;
	private bool setDeleteFinish;
	private bool setClickMine;
	private bool setBuildingLevelup;
	private _tagBuilding tempBuild;
	private bool setBuildingLevelupFinish;
	private DateTime dt;
	private bool setBuildingPos;
	private bool pigDelete;
	/// <summary>
	/// Resource type for the running PigDelete call. It keeps its previous value for animal names
	/// the switch does not handle.
	/// </summary>
	private string finishResType;
	
	/// <summary>
	/// Requests a new building. On success the reply is "gold|index|time|towerItem", and the new
	/// building is entered at level 0 with its upgrade start time.
	/// </summary>
	public IEnumerator CreateBuilding(string _kind, string _name, int _tiletype, int _row, int _col, int _level, int _time, CallBack_CreateBuilding callback)
	{
		// Two conditions stop the call: a request still in flight, or BackGround reporting an
		// error state.
		if(createBuilding) yield break;
		if(BackGround.Instance.isError) yield break;
		
		createBuilding = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("name", _name);
		form.AddField("row", _row);
		form.AddField("col", _col);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			// Clearing the flag first means any reply, including an error, allows the next create.
			createBuilding = false;
			if(!iserror)
			{
				if(wwwtext == "money")
				{
					if(menuMng != null) menuMng.OpenGoGold();
				}
				else if(wwwtext == "noadd")
				{
					if(menuMng != null)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(345));
						menuMng.tempBuilding.RemoteClose();
					}
				}
				else if(wwwtext == "nochar")
				{
					if(menuMng != null)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(337), "char", DataBase.Instance.buildStatList[_name+"_1"].charcount, "chargacha");
						menuMng.tempBuilding.RemoteClose();
					}
				}
				else if(wwwtext == "no400")
				{
					if(menuMng != null)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(275));
					}		
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("CREATEBUILDING", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					
					SetProperty("gold", int.Parse(tempstr[0]));
					
					dt = DateTime.Parse(tempstr[2]);
					DataBase.Instance.serverTime = dt;
					// The new building's upgrade timer is stored under the index the server
					// assigned.
					buildingUpgradeList.Add(_name+"_"+tempstr[1], dt);	
					
					// Stones and trees are not registered in buildIndexList, but they are still
					// added to buildingList below.
					if(_kind != Constants.BUILDINGTYPE_STONE && _kind != Constants.BUILDINGTYPE_TREE)
					{
						SetBuildIndex(tempstr[1], _name);
					}
					
					buildingList.Add(_name+"_"+tempstr[1], new _tagBuilding(string.Empty, _row, _col, 0, true));
					
					if(callback != null)
					{
						callback(_kind, _name, _tiletype, _row, _col, _level, tempstr[1]);
					}
					
					if(menuMng != null)
					{
						menuMng.mainUimng.NewBuildCheck();
						menuMng.RefreshCharCount();
						menuMng.npcMng.BuildCheck();
					}

					// For the six tower types, the server reports the new count of item "400", and
					// it replaces the local count.
					if(_name == Constants.BUILDINGTYPE_ARROWTOWER ||
					   _name == Constants.BUILDINGTYPE_BOOMTOWER ||
					   _name == Constants.BUILDINGTYPE_ICEMAGICTOWER ||
					   _name == Constants.BUILDINGTYPE_THORNMAGICTOWER ||
					   _name == Constants.BUILDINGTYPE_FIREMAGICTOWER ||
					   _name == Constants.BUILDINGTYPE_ELECTRICMAGICTOWER)
					{
						SetItem("400", int.Parse(tempstr[3]));
					}
					// The local push id is 1000 plus the building index, for example 1017 for
					// index 17. SetBuildingLevelUpFinish cancels the same id.
					int i = 1000 + int.Parse(tempstr[1]);
					BackGround.Instance.SetClientPush(i, _time, Language.Instance.GetText(826));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("CREATEBUILDING", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/CreateWorldBuilding.php", "sl_createworldbuilding", sv));
	}
	
	/// <summary>
	/// Enables and places a deco the player already owns. The reply is "time|index", and the
	/// "type_index" entry must already exist in buildingList (for example from BuyDeco), or the
	/// lookup throws.
	/// </summary>
	public IEnumerator DecoBuilding_Enable(string _kind, string _name, int _tiletype, int _row, int _col, int _level, int _time, CallBack_CreateBuilding callback)
	{
		if(createBuilding) yield break;
		if(BackGround.Instance.isError) yield break;
		
		createBuilding = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("deconame", _name);
		form.AddField("row", _row);
		form.AddField("col", _col);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			createBuilding = false;
			if(!iserror)
			{
				// A "nodeco" reply changes nothing.
				if(wwwtext == "nodeco")
				{
				}
				else if(wwwtext == "nochar")
				{
					if(menuMng != null)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(337), "char", DataBase.Instance.buildStatList[_name+"_1"].charcount, "chargacha");
						menuMng.tempBuilding.RemoteClose();
					}
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("DECOBUILD_ENABLE", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else
				{
					tempstr = wwwtext.Split('|');

					dt = DateTime.Parse(tempstr[0]);
					DataBase.Instance.serverTime = dt;
					
					_tagBuilding b = buildingList[_name+"_"+tempstr[1]];
					b.view = true;
					b.row = _row;
					b.col = _col;
					buildingList[_name+"_"+tempstr[1]] = b;

					if(decoEnableList.ContainsKey(_name+"_"+tempstr[1]))
					{
						decoEnableList[_name+"_"+tempstr[1]] = true;
					}
					else
					{
						decoEnableList.Add(_name+"_"+tempstr[1], true);
					}

					if(callback != null)
					{
						// The callback always receives the deco type and level 1, whatever kind
						// and level were passed in.
						callback(Constants.BUILDINGTYPE_DECO, _name, _tiletype, _row, _col, 1, tempstr[1]);
					}
					
					if(menuMng != null)
					{
						menuMng.mainUimng.NewBuildCheck();
						menuMng.RefreshCharCount();
						menuMng.npcMng.BuildCheck();
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("DECOBUILD_ENABLE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/decobuild_enable.php", "sl_decobuild_enable", sv));
	}
	
	
	
	
	/// <summary>
	/// Hides a deco and marks it disabled. It shares the deleteBuilding flag with DeleteBuilding,
	/// so only one of the two can be in flight at a time.
	/// </summary>
	public IEnumerator DecoBuilding_Disable(string _name, string index, int _time, CallBack_Void callback)
	{
		if(deleteBuilding) yield break;
		if(BackGround.Instance.isError) yield break;
		
		deleteBuilding = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("code", index);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			deleteBuilding = false;
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("DECOBUILD_DISABLE", 0);
				}
				else
				{
					tempBuild = buildingList[_name+"_"+index];
					tempBuild.view = false;
					buildingList[_name+"_"+index] = tempBuild;
					if(decoEnableList.ContainsKey(_name+"_"+index))
					{
						decoEnableList[_name+"_"+index] = false;
					}
					else
					{
						decoEnableList.Add(_name+"_"+index, false);
					}
					
					if(callback != null)
					{
						callback();
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("DECOBUILD_DISABLE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/decobuild_disable.php", "sl_decobuild_disable", sv));
	}
	
	
	/// <summary>
	/// Starts removing a stone or tree. The reply is "gold|time|level": the removal timer starts at
	/// the server time and the building's level is set from the reply.
	/// </summary>
	public IEnumerator DeleteBuilding(string _name, string index, int _time, CallBack_bool callback)
	{
		if(deleteBuilding) yield break;
		if(BackGround.Instance.isError) yield break;
		
		deleteBuilding = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("code", index);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			deleteBuilding = false;
			if(!iserror)
			{
				if(wwwtext == "myzip")
				{
					if(menuMng != null)
						menuMng.OpenPopupWindow(Language.Instance.GetText(477));
				}
				else if(wwwtext == "count")
				{
					if(menuMng != null)
						menuMng.OpenPopupWindow(Language.Instance.GetText(405));
				}
				else if(wwwtext == "nochar")
				{
					if(menuMng != null)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(337), "char", DataBase.Instance.buildStatList[_name+"_1"].charcount, "chargacha");
					}
				}
				else if(wwwtext == "money")
				{
					if(menuMng != null)
						menuMng.OpenGoGold();
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("TREEDELETE", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');

					SetProperty("gold", int.Parse(tempstr[0]));
					
					dt = DateTime.Parse(tempstr[1]);
					DataBase.Instance.serverTime = dt;
					decoDeleteList.Add(_name+"_"+index, dt);	

					tempBuild = buildingList[_name+"_"+index];
					tempBuild.level = int.Parse(tempstr[2]);
					buildingList[_name+"_"+index] = tempBuild;

					// The third reply field is also stored under "deletetree" in saveData.
					Instance.SetSaveData("deletetree", tempstr[2]);
					
					if(menuMng) menuMng.npcMng.BuildCheck();
					if(callback != null) callback(true);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("TREEDELETE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/deleteBuilding.php", "sl_deletebuilding", sv));
	}
	
	/// <summary>
	/// Completes a removal. It sends the current capacities from GetMaxGold and GetMaxFood along
	/// with the tutorial state, which it reads from menuMng without a null check.
	/// </summary>
	public IEnumerator SetDeleteFinish(string _name, string index, int gold, int cash, CallBack_Void callback, CallBack_strint callback2)
	{
		if(setDeleteFinish) yield break;
		if(BackGround.Instance.isError) yield break;
		
		setDeleteFinish = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("code", index);
		form.AddField("gold", gold);
		form.AddField("cash", cash);
		
		form.AddField("maxgold", GetMaxGold());
		form.AddField("maxfood", GetMaxFood());
		form.AddField("istuto", menuMng.isTutoing ? 1 : 0);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			setDeleteFinish = false;
			
			if(!iserror)
			{
				// The removal timer is dropped for every reply that arrives, including error
				// tokens.
				decoDeleteList.Remove(_name+"_"+index);
				
				if(wwwtext == "myzip")
				{
					if(menuMng != null)
						menuMng.OpenPopupWindow(Language.Instance.GetText(477));
				}
				else if(wwwtext == "count")
				{
					if(menuMng != null)
						menuMng.OpenPopupWindow(Language.Instance.GetText(405));
				}
				else if(wwwtext == "gold")
				{
					if(menuMng != null)
						menuMng.OpenGoGold();
				}
				else if(wwwtext == "cash")
				{
					if(menuMng != null)
						menuMng.OpenGoCash();
				}
				else if(wwwtext == "nobuild")
				{
					if(menuMng != null)
						menuMng.OpenPopupWindow(Language.Instance.GetText(597));
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("TREEDELETEFINISH", 0);
				}
				else
				{
					// The success reply is "rewardType|amount|cash|gold|food|time|deletetree". The
					// first two fields go to callback2, which is started as a coroutine.
					tempstr = wwwtext.Split('|');
					SetProperty("cash", int.Parse(tempstr[2]));
					SetProperty("gold", int.Parse(tempstr[3]));
					SetProperty("food", int.Parse(tempstr[4]));
					
					DataBase.Instance.serverTime = DateTime.Parse(tempstr[5]);
					
					if(menuMng) menuMng.npcMng.BuildCheck();

					Instance.SetSaveData("deletetree", tempstr[6]);
					
					callback();
					
					StartCoroutine(callback2(tempstr[0], int.Parse(tempstr[1])));
					// Only the index list is updated here. The buildingList entry is not removed.
					SetDeleteBuildIndex(index, _name);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("TREEDELETEFINISH", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/deleteFinishBuilding.php", "sl_delfinishbuilding", sv));
	}
	
	/// <summary>
	/// Collects from a gold or food mine. The reply is "newTotal|gained|time". The total replaces
	/// the matching resource, and the mine's collection time resets to the server time.
	/// </summary>
	public IEnumerator SetClickMine(string _name, string _index, CallBack_Void callback1, CallBack_bool callback2, CallBack_strint callbackup)
	{
		if(setClickMine) yield break;
		if(BackGround.Instance.isError) yield break;
		
		setClickMine = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("name", _name);
		form.AddField("index", _index);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			setClickMine = false;
			
			if(!iserror)
			{
				if(wwwtext == "full")
				{
					if(menuMng != null)
						menuMng.OpenPopupWindow(Language.Instance.GetText(316));
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("CLICKMINE", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					if(_name == Constants.BUILDINGTYPE_GOLDMINE)
					{
						SetProperty("gold", int.Parse(tempstr[0]));
					}
					else if(_name == Constants.BUILDINGTYPE_FOODMINE)
					{
						SetProperty("food", int.Parse(tempstr[0]));
					}
					DataBase.Instance.serverTime = DateTime.Parse(tempstr[2]);
					mineCreateList[_name+"_"+_index] = DateTime.Parse(tempstr[2]);
					
					callback1();
					callback2(false);
					// The reward coroutine gets CODE_GOLD for the gold mine and CODE_FOOD for
					// every other name.
					StartCoroutine(callbackup(_name == Constants.BUILDINGTYPE_GOLDMINE ? Constants.CODE_GOLD : Constants.CODE_FOOD, int.Parse(tempstr[1])));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("CLICKMINE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/bringMine.php", "sl_bringmine", sv));
	}
	
	
	/// <summary>
	/// Starts an upgrade. The reply is "gold|time|towerItem". buildingUpgradeList.Add throws if
	/// this building already has an upgrade entry. npcMng is reached through menuMng without a null
	/// check.
	/// </summary>
	public IEnumerator SetBuildingLevelUp(string _name, string _index, int _gold, int _time, CallBack_Void callback)
	{
		if(setBuildingLevelup) yield break;
		if(BackGround.Instance.isError) yield break;
		
		setBuildingLevelup = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("name", _name);
		form.AddField("code", _index);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			setBuildingLevelup = false;
			
			if(!iserror)
			{
				if(wwwtext == "gold")
				{
					if(menuMng != null)
						menuMng.OpenGoGold();
				}
				else if(wwwtext == "no400")
				{
					if(menuMng != null)
						menuMng.OpenPopupWindow(Language.Instance.GetText(275));					
				}
				else if(wwwtext == "nochar")
				{
					if(menuMng != null)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(337), "char", DataBase.Instance.buildStatList[_name+"_1"].charcount, "chargacha");
					}
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("BUILDLEVELUP", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetProperty("gold", int.Parse(tempstr[0]));
					
					dt = DateTime.Parse(tempstr[1]);
					DataBase.Instance.serverTime = dt;
					
					menuMng.npcMng.BuildCheck();

					buildingUpgradeList.Add(_name+"_"+_index, dt);					
					
					callback();
					
					if(_name == Constants.BUILDINGTYPE_ARROWTOWER ||
					   _name == Constants.BUILDINGTYPE_BOOMTOWER ||
					   _name == Constants.BUILDINGTYPE_ICEMAGICTOWER ||
					   _name == Constants.BUILDINGTYPE_THORNMAGICTOWER ||
					   _name == Constants.BUILDINGTYPE_FIREMAGICTOWER ||
					   _name == Constants.BUILDINGTYPE_ELECTRICMAGICTOWER)
					{
						// The tower item count is replaced only when the reply carries a non-empty
						// third field.
						if(!CommonValue.isStringNull(tempstr[2]))
						{
							SetItem("400", int.Parse(tempstr[2]));
						}
					}
					
					int i = 1000 + int.Parse(_index);
					BackGround.Instance.SetClientPush(i, _time, Language.Instance.GetText(826));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("BUILDLEVELUP", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/LevelUpBuilding.php", "sl_lvupbuilding", sv));
	}
	
	/// <summary>
	/// Finishes an upgrade. The upgrade timer is dropped for every reply that arrives, and on
	/// success the building's level goes up by one locally.
	/// </summary>
	public IEnumerator SetBuildingLevelUpFinish(string _name, string _index, int _exp, int _gold, int _cash, CallBack_Void callback)
	{
		if(setBuildingLevelupFinish) yield break;
		if(BackGround.Instance.isError) yield break;
		
		setBuildingLevelupFinish = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("code", _index);
		form.AddField("name", _name);
		form.AddField("cash", _cash);
		form.AddField("gold", _gold);
		form.AddField("istuto", menuMng.isTutoing ? 1 : 0);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			setBuildingLevelupFinish = false;
			
			if(!iserror)
			{
				buildingUpgradeList.Remove(_name+"_"+_index);
				
				if(wwwtext == "cash")
				{
					if(menuMng != null)
						menuMng.OpenGoCash();
				}
				else if(wwwtext == "no400")
				{
					if(menuMng != null)
						menuMng.OpenPopupWindow(Language.Instance.GetText(275));					
				}
				else if(wwwtext == "gold")
				{
					if(menuMng != null)
						menuMng.OpenGoGold();
				}
				else if(wwwtext == "nobuild")
				{
					if(menuMng != null)
						menuMng.OpenPopupWindow(Language.Instance.GetText(596));
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("BUILDLEVELUPFINISH", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else
				{
					// The reply has fields 0 to 8: exp, player level, gold, cash, clover time
					// (also the new server time), clover, max clover, max player exp, and tower
					// item count.
					tempstr = wwwtext.Split('|');
					// Player levels are compared before and after applying the reply, so the
					// level-up effect plays only when the reply raised the level.
					int originLevel = GetPlayerLevel();
					SetPlayerExp(int.Parse(tempstr[0]));
					SetPlayerLevel(int.Parse(tempstr[1]));
					SetProperty("gold", int.Parse(tempstr[2]));
					SetProperty("cash", int.Parse(tempstr[3]));
					int endLevel = GetPlayerLevel();
					
					SetSaveData("clover", tempstr[5]);
					SetSaveData("clovertime", tempstr[4]);
					SetSaveData("maxclover", tempstr[6]);
					SetSaveData("maxplayerexp", tempstr[7]);
					
					tempBuild = buildingList[_name+"_"+_index];
					tempBuild.level ++;
					buildingList[_name+"_"+_index] = tempBuild;
					
					DataBase.Instance.serverTime = DateTime.Parse(tempstr[4]);
					
					// An upgraded mine or storage restarts its collection time at the server time.
					if(mineCreateList.ContainsKey(_name+"_"+_index))
					{
						mineCreateList[_name+"_"+_index] = DateTime.Parse(tempstr[4]);
					}
					
					if(_name == Constants.BUILDINGTYPE_ARROWTOWER ||
					   _name == Constants.BUILDINGTYPE_BOOMTOWER ||
					   _name == Constants.BUILDINGTYPE_ICEMAGICTOWER ||
					   _name == Constants.BUILDINGTYPE_THORNMAGICTOWER ||
					   _name == Constants.BUILDINGTYPE_FIREMAGICTOWER ||
					   _name == Constants.BUILDINGTYPE_ELECTRICMAGICTOWER)
					{
						SetItem("400", int.Parse(tempstr[8]));
					}
					
					callback();
					
					if(menuMng != null)
					{
						menuMng.RefreshClover();
	
						if(originLevel < endLevel)
						{
							menuMng.StartLevelUp();
						}

						// Reaching level 1 on a guild building starts a guide hint.
						if(_name == Constants.BUILDINGTYPE_GUILD && tempBuild.level == 1)
						{
							//가이드넘 첫 길드 생성임을 체크하고 라인 출력
							menuMng.StartCoroutine(menuMng.SetBlueActionImg(-300f, Language.Instance.GetText(701), "icon_guild", new Vector3(990f, -665f, 0f), "GUILD"));
						}
					}

					menuMng.npcMng.BuildCheck();
					
					int i = 1000 + int.Parse(_index);
					// Cancels the push scheduled as 1000 plus the index when the upgrade began.
					IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(i);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("BUILDLEVELUPFINISH", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/LevelUpFinishWorldBuilding.php", "sl_lvupfinishbuilding", sv));
	}
	
	/// <summary>
	/// Parses a start time and records it as an upgrade. A key already present makes Add throw.
	/// </summary>
	private void AddUpgradeBuild(string name, string value)
	{
		dt = DateTime.Parse(value);
		buildingUpgradeList.Add(name, dt);	
	}
	
	private void AddFriendUpgradeBuild(string name, string value)
	{
		dt = DateTime.Parse(value);
		FriendBuildingUpgradeList.Add(name, dt);	
	}
	
	
	/// <summary>
	/// Both overloads index buildingList directly, so an unknown key throws rather than returning
	/// 0.
	/// </summary>
	public int GetBuildingLevel(string _name, string _code)
	{
		return buildingList[_name+"_"+_code].level;
	}
	
	public int GetBuildingLevel(string allindex)
	{
		return buildingList[allindex].level;
	}
	
	
	/// <summary>
	/// Moves a building. The reply is only the server time, and the new row and col are written
	/// back into buildingList.
	/// </summary>
	public IEnumerator SetBuildingPos(string _name,  string _index, int _row, int _col, int _level, CallBack_Void callback)
	{
		if(setBuildingPos) yield break;
		if(BackGround.Instance.isError) yield break;
		
		setBuildingPos = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("code", _index);
		form.AddField("row", _row);
		form.AddField("col", _col);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			setBuildingPos = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("MOVEBUILD", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else
				{
					DataBase.Instance.serverTime = DateTime.Parse(wwwtext);
					
					tempBuild = buildingList[_name+"_"+_index];
					tempBuild.row = _row;
					tempBuild.col = _col;
					buildingList[_name+"_"+_index] = tempBuild;
					if(callback != null) 
					{
						callback();
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("MOVEBUILD", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/MoveWorldBuilding.php", "sl_movebuilding", sv));
	}
	
	
	public delegate void CallBack_strintint(string a, int c, int d);
	/// <summary>
	/// Removes a pig or squirrel for food or gold. The reply is "newTotal|gained|time|extra", and
	/// the callback receives the resource type, the gained amount and the extra value.
	/// </summary>
	public IEnumerator PigDelete(string _name, CallBack_strintint callback, CallBack_Void noDead)
	{
		if(pigDelete) yield break;
		if(BackGround.Instance.isError) yield break;
		
		pigDelete = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("animaltype", _name);
		
		
		switch(_name)
		{
		case Constants.BUILDINGTYPE_PIG:
			finishResType = Constants.CODE_FOOD;
			break;
		case Constants.BUILDINGTYPE_SQUIRREL:
			finishResType = Constants.CODE_GOLD;
			break;
		}
		
		form.AddField("resulttype", finishResType);
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{
			pigDelete = false;
			
			if(!iserror)
			{
				if(wwwtext == "animal")
				{
					if(menuMng)
						menuMng.OpenPopupWindow(Language.Instance.GetText(562));
				}
				else if(wwwtext == "nomount")
				{
					if(menuMng)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(594));
						// noDead runs only when menuMng exists.
						noDead();
					}
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("KILLANIMAL", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					
					if(finishResType == Constants.CODE_GOLD)
					{
						SetProperty("gold", int.Parse(tempstr[0]));
					}
					else if(finishResType == Constants.CODE_FOOD)
					{
						SetProperty("food", int.Parse(tempstr[0]));
					}
					
					DataBase.Instance.serverTime = DateTime.Parse(tempstr[2]);					
					
					callback(finishResType, int.Parse(tempstr[1]), int.Parse(tempstr[3]));
					
					if(menuMng)
						menuMng.RefreshMoney();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("KILLANIMAL", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/pigDelete.php", "sl_pigdelete", sv));
	}
	
	/// <summary>
	/// Has no busy flag. On success the callback receives an empty type, 0, and the reply parsed as
	/// an int.
	/// </summary>
	public IEnumerator QuestMobDelete(string _name, CallBack_strintint callback)
	{
		if(BackGround.Instance.isError) yield break;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("animaltype", _name);
		
		
		
		BackGround.ServerCallback sv;
		sv = delegate(bool iserror, string wwwtext)
		{			
			if(!iserror)
			{
				if(wwwtext == "animal")
				{
					if(menuMng)
						menuMng.OpenPopupWindow(Language.Instance.GetText(562));
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("KILLQUESTMOB", 0);
				}
				else
				{
					callback(string.Empty, 0, int.Parse(wwwtext));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("KILLQUESTMOB", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MISSION/questMobDelete.php", "sl_questmobdelete", sv));
	}
	
	private int buildingCount;
	/// <summary>
	/// The Contains test is a quick filter. Counting requires the part before the first '_' to
	/// equal the type exactly, so "tower" does not count "arrowtower_3". By default hidden
	/// buildings (view false) are skipped.
	/// </summary>
	public int GetBuildingCount(string _name, bool _isEnable = true)
	{
		buildingCount = 0;
		foreach(string a in buildingList.Keys)
		{
			if(a.Contains(_name))
			{
				if(a.Split('_')[0] == _name)
				{
					if(_isEnable)
					{
						if(!buildingList[a].view) continue;
					}
					
					buildingCount ++;
				}
			}
		}
		return buildingCount;
	}

	/// <summary>
	/// Returns the level of the first key containing the myzip type, or 0 when there is none.
	/// </summary>
	public int GetMyzipLevel()
	{
		foreach(string a in buildingList.Keys)
		{
			if(a.Contains(Constants.BUILDINGTYPE_MYZIP))
			{
				return buildingList[a].level;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Returns the first myzip's position as (col, row), or Vector2.zero when there is none.
	/// </summary>
	public Vector2 GetMyzipPos()
	{
		foreach(string a in buildingList.Keys)
		{
			if(a.Contains(Constants.BUILDINGTYPE_MYZIP))
			{
				return new Vector2(buildingList[a].col, buildingList[a].row);
			}
		}
		return Vector2.zero;
	}
	
	public string GetBuildIndexs(string type)
	{
		if(buildIndexList.ContainsKey(type))
		{
			return buildIndexList[type];
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns the position of the index in its type's list, counting empty pieces as positions.
	/// For example, in "3|8|12" index 12 is at 2. An index not found gives -1.
	/// </summary>
	public int GetBuildIndexOrder(string buildtype, string index)
	{
		string indexs = GetBuildIndexs(buildtype);
		string[] indexarr = indexs.Split('|');
		for(int a=0; a<indexarr.Length; a++)
		{
			if(CommonValue.isStringNull(indexarr[a])) continue;
			if(indexarr[a] == index) return a;
		}
		return -1;
	}
	
	/// <summary>
	/// Exact match of an index inside the type's '|' list.
	/// </summary>
	public bool IsBuildIndex(string key, string index)
	{
		if(buildIndexList.ContainsKey(key))
		{
			str = buildIndexList[key];
			tempstr = str.Split('|');
			
			for(int a=0; a<tempstr.Length; a++)
			{
				if(tempstr[a] == index)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Level of the first key that contains the type text, in enumeration order.
	/// </summary>
	public int GetBuildingLevelFind(string type)
	{
		foreach(string a in buildingList.Keys)
		{
			if(a.Contains(type))
			{
				return buildingList[a].level;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Counts buildings whose key contains the type and whose level is at least the given level.
	/// For example, with levels 1, 3 and 4 and a level of 3, the result is 2.
	/// </summary>
	public int GetBuildingCount_MaxLevels(string type, int level)
	{
		int count = 0;
		foreach(string a in buildingList.Keys)
		{
			if(a.Contains(type))
			{
				if(level <= buildingList[a].level)
				{
					count ++;
				}
			}
		}
		return count;
	}
	
	/// <summary>
	/// Highest level among keys containing the type, or 0 when there is none.
	/// </summary>
	public int GetBuildingLevelFindMax(string type)
	{
		int level = 0;
		foreach(string a in buildingList.Keys)
		{
			if(a.Contains(type))
			{
				if(level < buildingList[a].level)
				{
					level = buildingList[a].level;
				}
			}
		}

		return level;
	}
	
	public _tagBuilding GetBuildingPos(string _nameindex)
	{
		return buildingList[_nameindex];
	}
	
	private int tempcol;
	private int temprow;
	
	/// <summary>
	/// Returns the center of a square footprint of tiletype × tiletype tiles, each 34 wide and 28
	/// high, using integer division. For example, tiletype 3 gives (51, -42, 1). A tiletype outside
	/// 1–5 reuses the previous call's values.
	/// </summary>
	public Vector3 GetBuildingCenterPos(string _nameindex)
	{
		tempstr = _nameindex.Split('_');
		switch(DataBase.Instance.buildinfoList[tempstr[0]].tiletype)
		{
		case 1:
			tempcol = 1;
			temprow = 1;
			break;
		case 2:
			tempcol = 2;
			temprow = 2;
			break;
		case 3:
			tempcol = 3;
			temprow = 3;
			break;
		case 4:
			tempcol = 4;
			temprow = 4;
			break;
		case 5:
			tempcol = 5;
			temprow = 5;
			break;
		}
		
		return new Vector3( (34 * tempcol) / 2 , -(28 * temprow) / 2, 1);
	}
	
	/// <summary>
	/// Substring match on the whole key, returning the first hit in enumeration order. Index "1"
	/// also matches "x_12". GetBuildingKey_ExactIndex below matches only the suffix.
	/// </summary>
	public string GetBuildingType_Index(string index)
	{
		foreach(string a in buildingList.Keys)
		{
			if(a.Contains(index))
			{
				return a;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Matches keys ending in "_" plus the index. "x_12" matches "12" but not "2".
	/// </summary>
	private string GetBuildingKey_ExactIndex(string index)
	{
		foreach(string a in buildingList.Keys)
		{
			if(a.EndsWith("_" + index))
			{
				return a;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the key at the given position in enumeration order, or an empty string when there
	/// are fewer keys. The next method does the same for removals.
	/// </summary>
	public string GetUpgradeBuildingIndex(int maxindex)
	{
		int cnt = 0;
		foreach(string a in buildingUpgradeList.Keys)
		{
			if(cnt == maxindex)
			{
				return a;
			}
			cnt ++;
		}
		return string.Empty;
	}
	public string GetDeleteBuildingIndex(int maxindex)
	{
		int cnt = 0;
		foreach(string a in decoDeleteList.Keys)
		{
			if(cnt == maxindex)
			{
				return a;
			}
			cnt ++;
		}
		return string.Empty;
	}
	
	
	/// <summary>
	/// True for deco-type buildings other than the two statues named here. Those two count as
	/// non-deco.
	/// </summary>
	public bool IsDecoBuilding(string _name)
	{
		if(DataBase.Instance.buildinfoList[_name].type == Constants.BUILDINGTYPE_DECO)
		{
			if(_name != "statueaibattle" && _name != "statueinfinity")
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Adds the buff value of each deco whose bufftype matches, at full value when enabled and half
	/// when disabled. For example, an enabled 10 and a disabled 6 give 13.
	/// </summary>
	public float GetDecoStat(string _statType)
	{
		float BeforeMul = 0f;
		foreach(KeyValuePair<string, bool> de in decoEnableList)
		{
			string decoName = de.Key.Split('_')[0];
			if(DataBase.Instance.shop_decolist[decoName].bufftype == _statType)
			{
				if(de.Value)
				{
					BeforeMul += DataBase.Instance.shop_decolist[decoName].buffvalue;
				}
				else
				{
					BeforeMul += DataBase.Instance.shop_decolist[decoName].buffvalue * 0.5f;
				}
			}
		}
		return BeforeMul;
	}

	#region FriendMap
	
	/// <summary>
	/// Loads a friend's map into the same buildingList and buildIndexList used for the player's own
	/// map, so the own map has to be reloaded with SetInfo_Building afterwards.
	/// </summary>
	public IEnumerator SetInfo_FriendMap()
	{
		WWWForm form = new WWWForm();
		form.AddField("myuid", DataBase.Instance.uid);
		form.AddField("frienduid", CommonValue.Instance.game_friendid);
		// Sends istuto=1 only while visiting the id_haetnim friend before "|16|" appears in the
		// saved tutorial trigger list.
		if(CommonValue.Instance.game_friendid == CommonValue.Instance.id_haetnim && !Instance.GetSaveData("tutorialtrigger").Contains("|16|"))
		{
			form.AddField("istuto", 1);
		}
		else
		{
			form.AddField("istuto", 0);
		}
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GETFRIENDMAP", 0);
				}
				else
				{
					buildingList.Clear();
					buildIndexList.Clear();
					FriendBuildingUpgradeList.Clear();
					
					Dictionary<string, string> worldbuilding = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
					if(worldbuilding["buildingcount"] != null)
					{
						// Buildings are numbered 1..N with fields named "building<a><field>". A
						// building whose other1 is "0" is created hidden.
						for(int a=1; a<=int.Parse(worldbuilding["buildingcount"]); a++)
						{
							if(worldbuilding["building"+a+"buildtype"] == Constants.BUILDINGTYPE_MYZIP)
							{
								PlayerPrefs.SetString("myzipIndex", worldbuilding["building"+a+"allindex"]);
							}
							CreateBuilding(worldbuilding["building"+a+"buildtype"], worldbuilding["building"+a+"allindex"], worldbuilding["building"+a+"other1"], int.Parse(worldbuilding["building"+a+"row"]), int.Parse(worldbuilding["building"+a+"col"]), int.Parse(worldbuilding["building"+a+"level"]), worldbuilding["building"+a+"other1"] == "0" ? false : true);
							
							if(worldbuilding["building"+a+"buildtime"] != string.Empty && worldbuilding["building"+a+"buildtime"] != null)
							{
								str = worldbuilding["building"+a+"buildtype"]+"_"+worldbuilding["building"+a+"allindex"];
								
								// Upgrade timers go into FriendBuildingUpgradeList, and stones and
								// trees are skipped.
								if(DataBase.Instance.buildinfoList[worldbuilding["building"+a+"buildtype"]].type != Constants.BUILDINGTYPE_STONE &&
								   DataBase.Instance.buildinfoList[worldbuilding["building"+a+"buildtype"]].type != Constants.BUILDINGTYPE_TREE)
								{
									AddFriendUpgradeBuild(str, worldbuilding["building"+a+"buildtime"]);
								}
							}
						}
					}
					
					CommonValue.Instance.game_friendchar = worldbuilding["selectchar"];
					
					CommonValue.Instance.friend_squirrel = int.Parse(worldbuilding["squirrel"]);
					CommonValue.Instance.friend_pig = int.Parse(worldbuilding["pig"]);
					
					CommonValue.Instance.friendMaxPumasi = int.Parse(worldbuilding["mymaxpumasi"]);
					
					CommonValue.Instance.game_friendlevel =  int.Parse(worldbuilding["friendlevel"]);

					// The charlevel_ PlayerPrefs are overwritten with the friend's levels, and a
					// missing character is set to 0.
					if(worldbuilding.ContainsKey("hark"))
						PlayerPrefs.SetInt("charlevel_hark", int.Parse(worldbuilding["hark"]));
					else PlayerPrefs.SetInt("charlevel_hark", 0);
					if(worldbuilding.ContainsKey("frank"))
						PlayerPrefs.SetInt("charlevel_frank", int.Parse(worldbuilding["frank"]));
					else PlayerPrefs.SetInt("charlevel_frank", 0);
					if(worldbuilding.ContainsKey("miho"))
						PlayerPrefs.SetInt("charlevel_miho", int.Parse(worldbuilding["miho"]));
					else PlayerPrefs.SetInt("charlevel_miho", 0);
					if(worldbuilding.ContainsKey("drain"))
						PlayerPrefs.SetInt("charlevel_drain", int.Parse(worldbuilding["drain"]));
					else PlayerPrefs.SetInt("charlevel_drain", 0);
					
					CommonValue.Instance.friendPumasiCount = int.Parse(worldbuilding["pumasicount"]);
					CommonValue.Instance.game_friendnick = worldbuilding["nick"];
					
					PlayerPrefs.Save();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GETFRIENDMAP", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "FRIEND/getFriendMap.php", "sl_getfriendmap", sv));
	}
	
	/// <summary>
	/// Sends help to one of a friend's buildings. The tutorial flag is sent only when friendMng is
	/// set.
	/// </summary>
	public IEnumerator SendHelpFriend(string _index, CallBack_Void callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("frienduid", CommonValue.Instance.game_friendid);
		form.AddField("buildindex", _index);
		if(friendMng)
		{
			form.AddField("istuto", friendMng.panel_tuto.activeSelf ? 1 : 0);
		}
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("PUMASI", 0);
				}
				else if(wwwtext == "full")
				{
					if(friendMng)
					{
						friendMng.OpenPopupWindow(Language.Instance.GetText(583));
					}
				}
				else if(wwwtext == "pumasifull")
				{
					if(friendMng)
					{
						friendMng.OpenPopupWindow(Language.Instance.GetText(584));
					}
				}
				else if(wwwtext == "already")
				{
					if(friendMng)
					{
						friendMng.OpenPopupWindow(Language.Instance.GetText(582));
					}
				}
				else
				{
					// The success reply is split on '_'. Field 0 is the friend's new help count,
					// field 1 replaces the building's other1, and fields 3 and 4 are joined for
					// StartPumasi.
					tempstr = wwwtext.Split('_');
					
					CommonValue.Instance.friendPumasiCount = int.Parse(tempstr[0]);
					
					// The building is found with an exact suffix match on the index.
					tempBuild = buildingList[GetBuildingKey_ExactIndex(_index)];
					tempBuild.other1 = tempstr[1];
					buildingList[GetBuildingKey_ExactIndex(_index)] = tempBuild;
					
					callback();
					
					if(friendMng)
					{
						friendMng.RefreshPumasiCount();
						friendMng.StartPumasi(tempstr[3] +"_"+tempstr[4] );
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("PUMASI", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "FRIEND/sendHelpFriend.php", "sl_sendhelpfriend", sv));
	}
	
	#endregion
	
	#region CharLevelup
	
	private bool setCharLevelup;
	private int notitem;
	private bool createPet;
	private bool setScrollLevelup;
	private bool setPetLevelup;
	private bool setPetEvolution;
	private int lablevel;
	private bool finishLabUpgrade;
	private bool finishSmithLabUpgrade;
	
	/// <summary>
	/// Levels up a character through the lab. Paying with food starts a timed lab job, and paying
	/// with cash applies the level at once. panel_tuto is reached through menuMng without a null
	/// check.
	/// </summary>
	public IEnumerator SetCharLevelUp(int buildindex, bool isCash, string _name, int charnum, int food, int cash, string itemname, int itemcount, int _time, CallBack_string call)
	{
		if(setCharLevelup) yield break;
		
		setCharLevelup = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("selectchar", _name);
		form.AddField("iscash", isCash ? 1 : 0);
		form.AddField("food", food);
		form.AddField("cash", cash);
		
		form.AddField("istuto", menuMng.panel_tuto.activeSelf ? 1 : 0);
		
		// If this character is already the running lab job, notitem is 1, which the server
		// receives and which also skips the local item deduction below.
		if(nowLabKind == "char" && nowLabName == _name)
		{
			notitem = 1;
		}
		else
		{
			notitem = 0;
		}
		
		form.AddField("notitem", notitem);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setCharLevelup = false;
			
			if(!iserror)
			{
				if(wwwtext == "item")
				{
					if(menuMng != null)
					{
						// The "item" popup shows the piece count for the next level, capped at the
						// character's max level.
						int tempnum = Instance.GetCharLevel(_name) +1;
						if(tempnum > DataBase.Instance.charInfoList[_name].maxlevel)
						{
							tempnum = DataBase.Instance.charInfoList[_name].maxlevel;
							
						}
						menuMng.BeforeWTF(charnum.ToString(), string.Empty, string.Empty);
						menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368)
							, menuMng.gameObject, "OpenWTFItem", charnum.ToString(), DataBase.Instance.charStatList[_name+"_"+tempnum].piece, string.Empty, 0, string.Empty, 0);
					}
				}
				else if(wwwtext == "money")
				{
					menuMng.OpenGoFood();
				}
				else if(wwwtext == "cash")
				{
					if(menuMng != null)
						menuMng.OpenGoCash();
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("CHARLEVELUP", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else
				{
					// The food reply is "food|time" and starts the lab job. The cash reply is
					// "food|cash|time" and raises charlevel_ by one.
					if(!isCash)
					{
						tempstr = wwwtext.Split('|');
						SetProperty("food", int.Parse(tempstr[0]));
						
						nowLabKind = "char";
						nowLabName = _name;
						labTime = tempstr[1];
						DataBase.Instance.serverTime = DateTime.Parse(tempstr[1]);
					}
					else
					{
						tempstr = wwwtext.Split('|');
						SetProperty("food", int.Parse(tempstr[0]));
						SetProperty("cash", int.Parse(tempstr[1]));
						
						DataBase.Instance.serverTime = DateTime.Parse(tempstr[2]);
						
						nowLabKind = string.Empty;
						nowLabName = string.Empty;
						
						lablevel = GetCharLevel(_name);
						lablevel ++;
						
						PlayerPrefs.SetInt("charlevel_" + _name, lablevel);
						PlayerPrefs.Save();
					}
					
					// Items are deducted locally only when notitem is 0 and some are held. The
					// count can fall below zero if fewer than itemcount are held.
					if(notitem == 0 && GetItemInven(itemname) > 0)
					{
						itemInven[itemname] -= itemcount;
					}
					
					
					if(call != null) call(_name);
					
					if(menuMng != null)
					{
						menuMng.RefreshCharCount();
						menuMng.npcMng.CreateChar();
					}
					// Schedules a local push under the given build index.
					BackGround.Instance.SetClientPush(buildindex, _time, Language.Instance.GetText(827));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("CHARLEVELUP", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/levelUpChar.php", "sl_lvupchar", sv));
	}
	
	/// <summary>
	/// Adds a new pet. The reply is "food|time|code", and the pet starts as type and grade
	/// "jjuguri" at level 1. call is invoked without a null check.
	/// </summary>
	public IEnumerator CreatePet(CallBack_string call)
	{
		if(createPet) yield break;
		
		createPet = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			createPet = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("CREATEPET", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else if(wwwtext == "nofood")
				{
					menuMng.OpenGoFood();
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetProperty("food", int.Parse(tempstr[0]));
					
					DataBase.Instance.serverTime = DateTime.Parse(tempstr[1]);
					
					
					petInven.Add(tempstr[2], new _tagPetInven("jjuguri", "jjuguri", 1));
					
					call(tempstr[2]);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("CREATEPET", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/addPet.php", "sl_addpet", sv));
	}
	
	/// <summary>
	/// Upgrades a scroll in the smith lab. Food is not involved: the reply is "gold|time|items" for
	/// a timed job, or "gold|cash|time|items" for an instant level. In both cases the material
	/// count is replaced from the reply rather than subtracted.
	/// </summary>
	public IEnumerator SetScrollLevelUp(int buildindex, bool isCash, string name, int gold, int cash, string itemname, int itemcount, int _time, CallBack_string call)
	{
		if(setScrollLevelup) yield break;
		
		setScrollLevelup = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("name", name);
		form.AddField("iscash", isCash ? 1 : 0);
		form.AddField("gold", gold);
		form.AddField("cash", cash);
		
		form.AddField("istuto", menuMng.panel_tuto.activeSelf ? 1 : 0);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setScrollLevelup = false;
			
			if(!iserror)
			{
				if(wwwtext == "item")
				{
					if(menuMng != null)
					{
						int tempnum = Instance.GetScrollLevel(name) +1;
						if(tempnum > DataBase.Instance.scrollInfoList[name].maxlevel)
						{
							tempnum = DataBase.Instance.scrollInfoList[name].maxlevel;
							
						}
						menuMng.BeforeWTF(DataBase.Instance.scrollInfoList[name].item.ToString(), string.Empty, string.Empty);
						menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368), menuMng.gameObject, "OpenWTFItem", DataBase.Instance.scrollInfoList[name].item.ToString(), DataBase.Instance.scrollStatList[name+"_"+tempnum].itemcount, string.Empty, 0, string.Empty, 0);
					}
				}
				else if(wwwtext == "money")
				{
					if(menuMng != null)
						menuMng.OpenGoGold();
				}
				else if(wwwtext == "cash")
				{
					if(menuMng != null)
						menuMng.OpenGoCash();
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("SCROLLLEVELUP", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else
				{
					if(!isCash)
					{
						tempstr = wwwtext.Split('|');
						SetProperty("gold", int.Parse(tempstr[0]));
						
						DataBase.Instance.serverTime = DateTime.Parse(tempstr[1]);

						nowSmithLabName = name;
						smithLabTime = tempstr[1];
						itemInven[itemname] = int.Parse(tempstr[2]);
					}
					else
					{
						tempstr = wwwtext.Split('|');
						SetProperty("gold", int.Parse(tempstr[0]));
						SetProperty("cash", int.Parse(tempstr[1]));
						
						DataBase.Instance.serverTime = DateTime.Parse(tempstr[2]);

						nowSmithLabName = string.Empty;

						lablevel = GetScrollLevel(name);
						lablevel ++;
						
						PlayerPrefs.SetInt("scroll_level_" + name, lablevel);
						PlayerPrefs.Save();

						itemInven[itemname] = int.Parse(tempstr[3]);
					}

					if(call != null) call(name);
					
					BackGround.Instance.SetClientPush(buildindex, _time, Language.Instance.GetText(827));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("SCROLLLEVELUP", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/levelUpScroll.php", "sl_lvupscroll", sv));
	}
	
	
	/// <summary>
	/// Same flow as SetCharLevelUp for a pet. The food path starts a "pet" lab job, and the cash
	/// path adds one level directly in petInven.
	/// </summary>
	public IEnumerator SetPetLevelUp(int buildindex, bool isCash, string code, int food, int cash, string itemname, int itemcount, int _time, CallBack_string call)
	{
		if(setPetLevelup) yield break;
		
		setPetLevelup = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("code", code);
		form.AddField("iscash", isCash ? 1 : 0);
		form.AddField("food", food);
		form.AddField("cash", cash);
		
		form.AddField("istuto", menuMng.panel_tuto.activeSelf ? 1 : 0);
		
		
		if(nowLabKind == "pet" && nowLabName == code)
		{
			notitem = 1;
		}
		else
		{
			notitem = 0;
		}
		
		form.AddField("notitem", notitem);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setPetLevelup = false;
			
			if(!iserror)
			{
				if(wwwtext == "item")
				{
					if(menuMng != null)
					{
						menuMng.BeforeWTF(itemname, string.Empty, string.Empty);
						menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368)
							, menuMng.gameObject, "OpenWTFItem", itemname, itemcount, string.Empty, 0, string.Empty, 0);
					}
				}
				else if(wwwtext == "money")
				{
					menuMng.OpenGoFood();
				}
				else if(wwwtext == "cash")
				{
					if(menuMng != null)
						menuMng.OpenGoCash();
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("PETLEVELUP", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else
				{
					if(!isCash)
					{
						tempstr = wwwtext.Split('|');
						SetProperty("food", int.Parse(tempstr[0]));
						
						DataBase.Instance.serverTime = DateTime.Parse(tempstr[1]);
						
						nowLabKind = "pet";
						nowLabName = code;
						labTime = tempstr[1];
					}
					else
					{
						tempstr = wwwtext.Split('|');
						SetProperty("food", int.Parse(tempstr[0]));
						SetProperty("cash", int.Parse(tempstr[1]));
						
						DataBase.Instance.serverTime = DateTime.Parse(tempstr[2]);
						
						nowLabKind = string.Empty;
						nowLabName = string.Empty;

						_tagPetInven p = petInven[code];
						p.level ++;
						petInven[code] = p;
					}
					
					if(notitem == 0 && GetItemInven(itemname) > 0)
					{
						itemInven[itemname] -= itemcount;
					}
					
					if(call != null) call(code);
					BackGround.Instance.SetClientPush(buildindex, _time, Language.Instance.GetText(827));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("PETLEVELUP", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/levelUpPet.php", "sl_lvuppet", sv));
	}
	
	/// <summary>
	/// Evolves a pet. On success the pet gets the new type and grade, its level becomes 0, and a
	/// "pet" lab job starts. FinishLabUpgrade later raises the level to 1.
	/// </summary>
	public IEnumerator SetPetEvolution(int buildindex, string code, string type, string grade, string itemname, int itemcount, int _time, CallBack_string call)
	{
		if(setPetEvolution) yield break;
		
		setPetEvolution = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("code", code);
		form.AddField("type", type);
		form.AddField("grade", grade);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setPetEvolution = false;
			
			if(!iserror)
			{
				if(wwwtext == "item")
				{
					if(menuMng != null)
					{
						menuMng.BeforeWTF(itemname, string.Empty, string.Empty);
						menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368)
							, menuMng.gameObject, "OpenWTFItem", itemname, itemcount, string.Empty, 0, string.Empty, 0);
					}
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else if(wwwtext == "money")
				{
					menuMng.OpenGoFood();
				}
				else if(wwwtext == "already")
				{
					if(menuMng != null)
						menuMng.OpenPopupWindow(Language.Instance.GetText(241));					
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("PETEVOL", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetProperty("food", int.Parse(tempstr[0]));
					
					DataBase.Instance.serverTime = DateTime.Parse(tempstr[1]);
					
					nowLabKind = "pet";
					nowLabName = code;
					labTime = tempstr[1];
					
					_tagPetInven p = petInven[code];					
					p.level = 0;
					p.grade = grade;
					p.type = type;
					petInven[code] = p;
					
					if(GetItemInven(itemname) > 0)
					{
						itemInven[itemname] -= itemcount;
					}
					
					if(call != null) call(code);
					BackGround.Instance.SetClientPush(buildindex, _time, Language.Instance.GetText(827));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("PETEVOL", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/evolutionPet.php", "sl_evolutionpet", sv));
	}
	
	/// <summary>
	/// Completes the running lab job. The reply is the server time, and the change is applied by
	/// nowLabKind: "char" and "solidier" add one level in PlayerPrefs, and "pet" adds one in
	/// petInven.
	/// </summary>
	public IEnumerator FinishLabUpgrade(int buildindex, CallBack_string call)
	{
		if(finishLabUpgrade) yield break;
		if(BackGround.Instance.isError) yield break;
		
		finishLabUpgrade = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			finishLabUpgrade = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("FINISHLAB", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else if(wwwtext == "notime")
				{
					// A "notime" reply means the job has not finished yet. A popup opens and no
					// state changes.
					BackGround.Instance.OpenPopup(Language.Instance.GetText(598), "exit");
				}
				else
				{
					DataBase.Instance.serverTime = DateTime.Parse(wwwtext);
					_tagPetInven p;
					
					switch(nowLabKind)
					{
					case "char":
						lablevel = GetCharLevel(nowLabName);
						lablevel ++;
						
						PlayerPrefs.SetInt("charlevel_" + nowLabName, lablevel);
						PlayerPrefs.Save();
						
						if(menuMng != null)
						{
							menuMng.RefreshCharCount();
							menuMng.npcMng.CreateChar();
						}
						break;
					case "pet":
						p = petInven[nowLabName];
						p.level ++;
						petInven[nowLabName] = p;
						break;
					case "solidier":
						lablevel = GetSolidierLevel(nowLabName);
						lablevel ++;
						
						PlayerPrefs.SetInt("solidier_level_" + nowLabName, lablevel);
						PlayerPrefs.Save();
						break;
					}
					// The name is kept before the job fields are cleared, so the callback still
					// receives it.
					str = nowLabName;
					
					nowLabName = string.Empty;
					nowLabKind = string.Empty;
					
					if(menuMng != null && menuMng.building_lab)
					{
						menuMng.building_lab.LabSet();
					}
					
					
					if(call != null) call(str);
					
					IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(buildindex);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("FINISHLAB", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/FinishLab.php", "sl_finishlab", sv));
	}
	
	/// <summary>
	/// Completes the smith lab job by raising that scroll's level by one, then clears the job and
	/// cancels its push.
	/// </summary>
	public IEnumerator FinishSmithLabUpgrade(int buildindex, CallBack_string call)
	{
		if(finishSmithLabUpgrade) yield break;
		if(BackGround.Instance.isError) yield break;
		
		finishSmithLabUpgrade = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			finishSmithLabUpgrade = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("FINISHSMITHLAB", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else if(wwwtext == "notime")
				{
					BackGround.Instance.OpenPopup(Language.Instance.GetText(598), "exit");
				}
				else
				{
					DataBase.Instance.serverTime = DateTime.Parse(wwwtext);
					
					
					
					lablevel = GetScrollLevel(nowSmithLabName);
					lablevel ++;
					
					PlayerPrefs.SetInt("scroll_level_" + nowSmithLabName, lablevel);
					PlayerPrefs.Save();
					
					str = nowSmithLabName;
					
					nowSmithLabName = string.Empty;
					
					if(menuMng != null && menuMng.building_smith)
					{
						menuMng.building_smith.BlackSmithSet();
					}
					
					if(call != null) call(str);
					
					IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(buildindex);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("FINISHSMITHLAB", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/FinishSmithLab.php", "sl_finishsmithlab", sv));
	}
	
	#endregion
	
	
	/// <summary>
	/// Accepts a join request. menuMng is used without null checks, and "notlevel" and "notbugle"
	/// show the same text.
	/// </summary>
	public IEnumerator JoinGuild_OK(int _guildindex, string _id)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("targetuid", _id);
		form.AddField("guildindex", _guildindex);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GUILDJOINOK", 0);
				}
				else if(wwwtext == "memberfull")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(796));
				}
				else if(wwwtext == "owner")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(781));
				}
				else if(wwwtext == "notlevel")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(795));
				}
				else if(wwwtext == "notbugle")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(795));
				}
				else if(wwwtext == "alreadyguild")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(798));
				}
				else
				{
					menuMng.OpenPopupInvoke(Language.Instance.GetText(809), false);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GUILDJOINOK", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/joinOK.php", "sl_guildjoinok", sv));
	}
	public IEnumerator JoinGuild_NO(int _guildindex, string _id)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("targetuid", _id);
		form.AddField("guildindex", _guildindex);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GUILDJOINNO", 0);
				}
				else if(wwwtext == "owner")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(781));
				}
				else
				{
					menuMng.OpenPopupInvoke(Language.Instance.GetText(810), false);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GUILDJOINNO", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/joinNO.php", "sl_guildjoinno", sv));
	}
	
	
	/// <summary>
	/// Asks the guild for soldiers. On success the reply is an int that is passed to the client
	/// notice.
	/// </summary>
	public IEnumerator AskSolidier(int _guildindex)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("guildindex", _guildindex);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GUILDSOLIDIERASK", 0);
				}
				else if(wwwtext == "noguild")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(815));
				}
				else
				{
					Instance.client.Notice_Solidier(_guildindex, int.Parse(wwwtext));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GUILDSOLIDIERASK", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/askSolidier.php", "sl_guildasksolidier", sv));
	}
	
	/// <summary>
	/// Sends one soldier to a guildmate with a fixed supply of 10. On success the local count of
	/// that soldier drops by one, and the two '|' numbers in the reply go to both the callback and
	/// the client notice.
	/// </summary>
	public IEnumerator Solidier_OK(int _guildindex, string _solidier, string _target, CallBack_intint callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("targetuid", _target);
		form.AddField("guildindex", _guildindex);
		form.AddField("solidier", _solidier);
		form.AddField("supply", 10);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GUILDSOLSEND", 0);
				}
				else if(wwwtext == "fullsupply")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(794));
				}
				else if(wwwtext == "nosolidier")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(816));
				}
				else if(wwwtext == "noguild")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(815));
				}
				else
				{
					menuMng.OpenPopupInvoke(Language.Instance.GetText(817), false);
					Instance.AddSolidierCount(_solidier, -1);
					callback(int.Parse(wwwtext.Split('|')[0]), int.Parse(wwwtext.Split('|')[1]));
					client.Notice_SupportSolidier(_guildindex, _target, int.Parse(wwwtext.Split('|')[0]), int.Parse(wwwtext.Split('|')[1]));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GUILDSOLSEND", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/solidierSupport.php", "sl_guildsolsupport", sv));
	}
	
	
	/// <summary>
	/// Index of the rune to remove. RuneInvenDelete sets it only on a match, so callers reset it to
	/// -1 first.
	/// </summary>
	private int deleteuid;
	private bool deleteRune;
	private bool gachaRune;
	private bool gachaItem;
	private bool setEquipRune;
	private bool setReleaseRune;
	private bool setRuneSocket;
	private bool runeOptChange;
	
	/// <summary>
	/// indexlist is uids joined by '|'. After the server accepts the delete, each non-empty uid is
	/// removed from runeInven.
	/// </summary>
	public IEnumerator DeleteRune(string indexlist, CallBack_Void callback)
	{
		if(deleteRune) yield break;
		if(BackGround.Instance.isError) yield break;
		
		deleteRune = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("index", indexlist); 
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			deleteRune = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("RUNEDELETE", 0);
				}
				else
				{
					string[] runesarr = indexlist.Split('|');
					
					for(int a=0; a<runesarr.Length; a++)//선택된 장비 리스트
					{
						if(!CommonValue.isStringNull(runesarr[a]))
						{
							deleteuid = -1;
							
							RuneInvenDelete(runesarr[a]);
						}
					}
					
					callback();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("RUNEDELETE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "RUNE/deleteRune.php", "sl_delrune", sv));
	}
	
	public delegate void CallBack_JArray(JArray a);
	/// <summary>
	/// Draws runes. The reply is "balance|JSON array". The balance replaces cash or gold according
	/// to cashkind. Each object adds a rune built from uid, runename, socket1 and socket2, with
	/// values and counts at 0.
	/// </summary>
	public IEnumerator GachaRune(bool isShop, string cashkind, int cash, int maxIndex, int tutoindex, CallBack_JArray callbackStr, CallBack_Void callback)
	{
		if(gachaRune) yield break;
		
		gachaRune = true;

		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("cashkind", cashkind);
		form.AddField("price", cash);
		form.AddField("gachacount", maxIndex);
		
		form.AddField("isShop", isShop ? 1 : 0);
		form.AddField("istuto", tutoindex);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			gachaRune = false;
			
			if(!iserror)
			{
				if(wwwtext == "nomoney")
				{
					if(menuMng)
					{
						if(cashkind == Constants.CODE_CASH)
							menuMng.OpenGoCash();
						if(cashkind == Constants.CODE_GOLD)
							menuMng.OpenGoGold();
					}
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GACHARUNE_SHOP" + (isShop ? "TRUE" : "FALSE"), 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					if(cashkind == Constants.CODE_CASH)
						SetProperty("cash", int.Parse(tempstr[0]));
					else if(cashkind == Constants.CODE_GOLD)
						SetProperty("gold", int.Parse(tempstr[0]));
					
					JArray items = JArray.Parse(tempstr[1]);
					
					foreach(JObject c in items)
					{
						runeInven.Add(new _tagRuneInven(c["uid"].ToString(), c["runename"].ToString(), c["socket1"].ToString(), 0f, 0, c["socket2"].ToString(), 0f, 0));
					}
					
					if(callbackStr != null)
						callbackStr(items);
					
					callback();
					
					if(menuMng)
					{
						menuMng.RefreshMoney();
					}

					// Shop draws also send an analytics event with the draw count.
					if(isShop)
					{
						Dictionary<string, string> yummly = new Dictionary<string, string>();
                		yummly.Add("rune", maxIndex.ToString());
                		AppsFlyer.trackRichEvent("shop", yummly);
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GACHARUNE_SHOP" + (isShop ? "TRUE" : "FALSE"), 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "RUNE/addGachaRune.php", "sl_addgacharune", sv));
	}
	
	/// <summary>
	/// Buys several items at once. The request is built from the first maxIndex entries as
	/// "name_count|". A count of 0 is changed to 1 in the caller's array. For example, {"a","","b"}
	/// with {0,0,3} sends "a_1|b_3|".
	/// </summary>
	public IEnumerator GachaItem(bool isShop, string cashkind, int price, int maxIndex, string[] arr, int[] countarr, CallBack_Void callback)
	{
		if(gachaItem) yield break;
		
		gachaItem = true;
		
		
		str = string.Empty;
		for(int a=0; a<maxIndex; a++)
		{
			if(arr[a] != string.Empty)
			{
				if(countarr[a] == 0)
					countarr[a] = 1;
				
				str += (arr[a] + '_' + countarr[a] + '|');
				
			}
		}

		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("itemArray", str);
		
		
		form.AddField("isShop", isShop ? 1 : 0);
		form.AddField("cashkind", cashkind);
		form.AddField("price", price);
		if(menuMng != null && menuMng.panel_tuto.activeSelf)
		{
			form.AddField("istuto", 1);
		}
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			gachaItem = false;
			
			if(!iserror)
			{
				if(wwwtext == "cash")
				{
					menuMng.OpenGoCash();
				}
				else if(wwwtext == "gold")
				{
					if(menuMng != null)
						menuMng.OpenGoGold();
				}
				else if(wwwtext == "food")
				{
					menuMng.OpenGoFood();
				}
				else if(wwwtext == "darksoul")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(560));					
				}
				else if(wwwtext == "chuu")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(729));					
				}
				else if(wwwtext == "clover")
				{
					menuMng.OpenGoClover();
				}
				
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("GACHAITEM_SHOP" + (isShop ? "TRUE" : "FALSE"), 0);
				}
				else
				{
					// The balance is updated only when the menu exists and no tutorial is showing.
					// For clover the reply is "clover|time".
					if(menuMng != null && !menuMng.panel_tuto.activeSelf)
					{
						switch(cashkind)
						{
						case Constants.CODE_GOLD:
							SetProperty("gold", int.Parse(wwwtext));
							break;					
						case Constants.CODE_CASH:
							SetProperty("cash", int.Parse(wwwtext));
							break;
						case Constants.CODE_DARKSOUL:
							SetProperty("darksoul", int.Parse(wwwtext));
							break;					
						case "chuu":
							SetProperty("chuu", int.Parse(wwwtext));
							break;
						case Constants.CODE_FOOD:
							SetProperty("food", int.Parse(wwwtext));
							break;
						case Constants.CODE_CLOVER:
							SetSaveData("clover", wwwtext.Split('|')[0]);
							SetSaveData("clovertime", wwwtext.Split('|')[1]);
							if(menuMng) menuMng.RefreshClover();
							break;
						}
					}
					
					// Each non-empty name adds its count to itemInven, creating the entry if
					// needed.
					for(int a=0; a<maxIndex; a++)
					{
						str = arr[a];
						
						if(CommonValue.isStringNull(str)) continue;
						
						if(itemInven.ContainsKey(str))//아이템 있음
						{
							itemInven[str] += countarr[a];
						}
						else//아이템 목록에 없어서 새로 추가
						{
							itemInven.Add(str, countarr[a]);
						}
					}
					
					
					if(callback != null) callback();
					
					if(menuMng) menuMng.RefreshMoney();

					if(isShop)
					{
						Dictionary<string, string> yummly = new Dictionary<string, string>();
                		yummly.Add("item", maxIndex.ToString());
                		AppsFlyer.trackRichEvent("shop", yummly);
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GACHAITEM_SHOP" + (isShop ? "TRUE" : "FALSE"), 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/addGachaItem.php", "sl_addgachaitem", sv));
	}
	
	/// <summary>
	/// Each rune getter returns the field of the first rune with that uid. With no match, or a
	/// socket index other than 1 or 2, they return their defaults: name "x", level 1, big false,
	/// value 0, count 0.
	/// </summary>
	public string GetRuneSocketName(string uid, int socketindex)
	{
		for(int a=0; a<runeInven.Count; a++)
		{
			if(runeInven[a].uid == uid)
			{
				if(socketindex == 1) return runeInven[a].socket1_name;
				if(socketindex == 2) return runeInven[a].socket2_name;
			}
		}
		return "x";
	}
	public int GetRuneSocketLevel(string uid, int socketindex)
	{
		for(int a=0; a<runeInven.Count; a++)
		{
			if(runeInven[a].uid == uid)
			{
				if(socketindex == 1) return runeInven[a].socket1_level;
				if(socketindex == 2) return runeInven[a].socket2_level;
			}
		}
		return 1;
	}
	
	public bool GetRuneSocketBigSuccess(string uid, int socketindex)
	{
		for(int a=0; a<runeInven.Count; a++)
		{
			if(runeInven[a].uid == uid)
			{
				if(socketindex == 1) return runeInven[a].socket1_big;
				if(socketindex == 2) return runeInven[a].socket2_big;
			}
		}
		return false;		
	}
	
	public float GetRuneSocketValue(string uid, int socketindex)
	{
		for(int a=0; a<runeInven.Count; a++)
		{
			if(runeInven[a].uid == uid)
			{
				if(socketindex == 1) return runeInven[a].socket1_value;
				if(socketindex == 2) return runeInven[a].socket2_value;
			}
		}
		return 0f;
	}
	
	public int GetRuneSocketCount(string uid, int socketindex)
	{
		for(int a=0; a<runeInven.Count; a++)
		{
			if(runeInven[a].uid == uid)
			{
				if(socketindex == 1) return runeInven[a].socket1_count;
				if(socketindex == 2) return runeInven[a].socket2_count;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Returns null for an unknown uid. GetRuneIndex returns -1, and GetFindRune matches by name
	/// instead.
	/// </summary>
	public string GetRuneName(string uid)
	{
		for(int a=0; a<runeInven.Count; a++)
		{
			if(runeInven[a].uid == uid)
			{
				return runeInven[a].name;
			}
		}
		return null;
	}
	
	public int GetRuneIndex(string uid)
	{
		for(int a=0; a<runeInven.Count; a++)
		{
			if(runeInven[a].uid == uid)
			{
				return a;
			}
		}
		return -1;
	}
	
	public bool GetFindRune(string runename)
	{
		for(int a=0; a<runeInven.Count; a++)
		{
			if(runeInven[a].name == runename)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Equips a rune into a slot. After the server accepts it, the rune name and uid are stored
	/// under "solidierrune_&lt;sol&gt;_&lt;slot&gt;" and
	/// "solidierruneuid_&lt;sol&gt;_&lt;slot&gt;".
	/// </summary>
	public IEnumerator SetEquipRune(string solname, int index, string runename, string uid, CallBack_Void callback)
	{
		if(setEquipRune) yield break;
		
		setEquipRune = true;
		
		WWWForm form = new WWWForm();
		form.AddField("useruid", DataBase.Instance.uid);
		form.AddField("solidier", solname);
		form.AddField("index", index);
		form.AddField("runename", runename);
		form.AddField("runeuid", uid);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setEquipRune = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("RUNEEQUIP", 0);
				}
				else
				{
					PlayerPrefs.SetString("solidierrune_"+solname+"_"+index, runename);
					PlayerPrefs.SetString("solidierruneuid_"+solname+"_"+index, uid);
					PlayerPrefs.Save();
					callback();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("RUNEEQUIP", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "RUNE/setEquipRune.php", "sl_equpirune", sv));
	}
	
	/// <summary>
	/// Unequips a slot by setting its name to "x" and its uid to empty. This method does not call
	/// PlayerPrefs.Save.
	/// </summary>
	public IEnumerator RootUpRune(string selectSolidier, int slotnum, CallBack_Void callback)
	{
		if(setReleaseRune) yield break;
		
		setReleaseRune = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("slot", slotnum);
		form.AddField("solname", selectSolidier);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setReleaseRune = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("RUNEROOT", 0);
				}
				else
				{
					PlayerPrefs.SetString("solidierrune_"+selectSolidier+"_"+slotnum, "x");
					PlayerPrefs.SetString("solidierruneuid_"+selectSolidier+"_"+slotnum, string.Empty);
					
					callback();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("RUNEROOT", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "RUNE/rootUpRune.php", "sl_rootuprune", sv));
	}
	
	/// <summary>
	/// Fills a rune socket. The rune's grade is looked up by name through runeInven, so the uid
	/// must be in runeInven. The value is sent in invariant-culture format.
	/// </summary>
	public IEnumerator SetRuneSocket(string runeuid, int socketnum, string socketcode, float socketvalue, bool isSuccessItem, CallBack_Void callback)
	{
		if(setRuneSocket) yield break;
		
		setRuneSocket = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("runeuid", runeuid);
		form.AddField("runegrade", DataBase.Instance.runeInfoList[GetRuneName(runeuid)].grade);
		form.AddField("socketnum", socketnum);
		form.AddField("socketcode", socketcode);
		form.AddField("socketvalue", socketvalue.ToString(System.Globalization.CultureInfo.InvariantCulture));
		
		form.AddField("successitem", isSuccessItem ? 1 : 0);
		
		if(menuMng != null && menuMng.panel_tuto.activeSelf)
		{
			form.AddField("istuto", 1);
		}
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setRuneSocket = false;
			
			if(!iserror)
			{
				if(wwwtext == "nomoney")
				{
					menuMng.OpenGoGold();
				}
				else if(wwwtext == "nosuccess")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(71));
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("RUNESOCKET", 0);
				}
				else
				{
					// The success reply is "gold|socketsuccess". The socket string is then parsed
					// by AddRuneInvenSocket, so it must be in the "name#level#big" form.
					SetProperty("gold", int.Parse(wwwtext.Split('|')[0]));
					SetProperty("socketsuccess", int.Parse(wwwtext.Split('|')[1]));
					
					AddRuneInvenSocket(runeuid, socketnum, socketcode, socketvalue);
					
					menuMng.RefreshMoney();
					
					if(callback != null) callback();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("RUNESOCKET", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "RUNE/setSocketRune.php", "sl_setsocketrune", sv));
	}
	
	/// <summary>
	/// Enlarges rune storage. The sound and the popup close happen before the request is sent, and
	/// there is no busy flag. The success reply is "cash|runeinven".
	/// </summary>
	public IEnumerator AddMaxRuneInven(CallBack_Void callback)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		menuMng.ClosePopupWindow(true);
		
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("RUNEINVENADD", 0);
				}
				else if(wwwtext == "nocash")
				{
					if(menuMng != null)
						menuMng.OpenGoCash();
				}
				else
				{
					string[] tempstr = wwwtext.Split('|');
					Instance.SetProperty("cash", int.Parse(tempstr[0]));
					menuMng.RefreshMoney();

					menuMng.OpenPopupWindow(Language.Instance.GetText(240));
					
					
					Instance.SetSaveData("runeinven", tempstr[1]);
					
					if(callback != null)
					{
						callback();
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("RUNEINVENADD", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "RUNE/addRuneInven.php", "sl_addruneinven", sv));
	}
	
	/// <summary>
	/// Updates the socket of the rune with this uid from a "name#level#big" string and adds one to
	/// its fill count. The struct copy is written back into the list so the change takes effect.
	/// </summary>
	public void AddRuneInvenSocket(string runeuid, int socketnum, string socketname, float socketvalue)
	{
		for(int a=0; a<runeInven.Count; a++)
		{
			if(runeInven[a].uid == runeuid)
			{
				_tagRuneInven tag = runeInven[a];
				if(socketnum == 1)
				{
					tag.socket1_name = socketname.Split('#')[0];
					tag.socket1_level = int.Parse(socketname.Split('#')[1]);
					tag.socket1_big = socketname.Split('#')[2] == "1" ? true : false;
					tag.socket1_value = socketvalue;
					tag.socket1_count ++;
				}
				else if(socketnum == 2)
				{
					tag.socket2_name = socketname.Split('#')[0];
					tag.socket2_level = int.Parse(socketname.Split('#')[1]);
					tag.socket2_big = socketname.Split('#')[2] == "1" ? true : false;
					tag.socket2_value = socketvalue;
					tag.socket2_count ++;
				}
				
				runeInven[a] = tag;
			}
		}
	}
	
	/// <summary>
	/// Rerolls socket options. The reply is "tickets|socket1|socket2", and "x" leaves a socket
	/// unchanged. A new name is stored as given, without '#' parsing, and its count and value reset
	/// to 0 while its level and big flag stay as they were.
	/// </summary>
	public IEnumerator RuneOptionChange(string runeuid, CallBack_Void callback)
	{
		if(runeOptChange) yield break;
		
		runeOptChange = true;
		
		str = string.Empty;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("runeuid", runeuid);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			runeOptChange = false;
			
			if(!iserror)
			{
				if(wwwtext == "noticket")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(268));					
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("RUNEOPTCHANGE", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetProperty("runeoptionchange", int.Parse(tempstr[0]));
					
					for(int a=0; a<runeInven.Count; a++)
					{
						if(runeInven[a].uid == runeuid)
						{
							_tagRuneInven tag = runeInven[a];
							
							if(tempstr[1] != "x")
							{
								tag.socket1_name = tempstr[1];
								tag.socket1_count = 0;
								tag.socket1_value = 0;
							}
							if(tempstr[2] != "x")
							{
								tag.socket2_name = tempstr[2];
								tag.socket2_count = 0;
								tag.socket2_value = 0;
							}
							
							runeInven[a] = tag;
						}
					}
					
					callback();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("RUNEOPTCHANGE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "RUNE/runeOptionChange.php", "sl_runeoptchange", sv));
	}
	
	/// <summary>
	/// An empty slot reads "x" for the name and an empty string for the uid.
	/// </summary>
	public string GetEquipRune(string solname, int _index)
	{
		return PlayerPrefs.GetString("solidierrune_"+solname+"_"+_index, "x");
	}
	
	public string GetEquipRuneUID(string solname, int _index)
	{
		return PlayerPrefs.GetString("solidierruneuid_"+solname+"_"+_index, string.Empty);
	}
	
	public void RuneInvenDelete(string uid)
	{
		for(int a=0; a<runeInven.Count; a++)
		{
			if(runeInven[a].uid == uid)
			{
				deleteuid = a;
				break;
			}
		}
		
		if(deleteuid != -1)
		{
			runeInven.RemoveAt(deleteuid);
		}
	}
	
	/// <summary>
	/// True when the name is in either AI rune slot for this soldier index, or in either of the
	/// player's own slots for the soldier at that index.
	/// </summary>
	public bool isAIAnyRuneEquip(int solnum, string name)
	{
		if(CommonValue.Instance.game_aisolidierrune1[solnum] == name) return true;
		if(CommonValue.Instance.game_aisolidierrune2[solnum] == name) return true;
		
		if(instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[solnum], 0) == name) return true;
		if(instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[solnum], 1) == name) return true;
		
		return false;
	}
	
	/// <summary>
	/// Checks both slots of all eight soldiers for the uid.
	/// </summary>
	public bool isAnyRuneEquip(string uid)
	{
		for(int a=0; a<8; a++)
		{
			for(int b=0; b<2; b++)
			{
				if(GetEquipRuneUID(Constants.NAMELIST_SOLIDIER[a], b) == uid) return true;
			}
		}
		
		return false;
	}
	
	
	public int GetItemInven(string itemname)
	{
		if(itemInven.ContainsKey(itemname))
		{
			return itemInven[itemname];
		}
		
		return 0;
	}

	private bool createScroll;
	private bool createScrollNow;
	private bool deleteScrollwait;
	private bool setScrollCount;
	private _tagMakeWaitList tempWaitObj;
	private string[] tempstr2;
	private int index;
	private int tempDeleteCount;

	/// <summary>
	/// Queues one scroll at a blacksmith. The success reply is "gold|time".
	/// </summary>
	public IEnumerator CreateScroll(string buildindex, string name, int isTuto, int level, int _time, CallBack_Void callback1, CallBack_Void callback2)
	{
		if(createScroll) yield break;
		
		createScroll = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		
		form.AddField("name", name);
		form.AddField("count", 1);
		form.AddField("buildindex", buildindex);
		form.AddField("building", Constants.BUILDINGTYPE_BLACKSMITH);
		
		form.AddField("level", level);
		form.AddField("istuto", isTuto);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			createScroll = false;
			
			if(!iserror)
			{
				if(wwwtext == "item")
				{
					if(menuMng != null) 
					{
						menuMng.BeforeWTF(DataBase.Instance.scrollInfoList[name].item.ToString(), string.Empty, string.Empty);
						menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368), 
							menuMng.gameObject, "OpenWTFItem", DataBase.Instance.scrollInfoList[name].item.ToString(), 
							DataBase.Instance.scrollStatList[name+"_"+level].itemcount, string.Empty, 0, string.Empty, 0);
					}
				}
				else if(wwwtext == "full")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(126));
				}
				else if(wwwtext == "money")
				{
					if(menuMng != null)
						menuMng.OpenGoGold();
				}
				
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("SCROLLCREATE", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					
					SetProperty("gold", int.Parse(tempstr[0]));
					DataBase.Instance.serverTime = DateTime.Parse(tempstr[1]);

					
					// An existing entry for this building and scroll is merged: count goes up by 1
					// and item0 by the level's material count. For example, 2 queued at 5
					// materials each becomes count 3 with item0 15.
					bool isfind = false;
					int checkwait = 0;
					for(int a=0; a<scrollWaitList.Count; a++)
					{
						if(scrollWaitList[a].buildindex == buildindex)
						{
							checkwait ++;
							if(scrollWaitList[a].itemname == name)
							{
								tempWaitObj = scrollWaitList[a];
								tempWaitObj.count++;
								tempWaitObj.item0 += DataBase.Instance.scrollStatList[name+"_"+level].itemcount;
								scrollWaitList[a] = tempWaitObj;
								isfind = true;
								break;
							}
						}
					}
					
					// When this building had no queued entries, the production start time is set
					// to now.
					if(checkwait == 0)
					{
						if(makeStartTimeList.ContainsKey(buildindex))
						{
							makeStartTimeList[buildindex] = DataBase.Instance.serverTime.ToString();
						}
						else
						{
							makeStartTimeList.Add(buildindex, DataBase.Instance.serverTime.ToString());
						}
					}

					if(!isfind)
					{
						scrollWaitList.Add(new _tagMakeWaitList(
							Constants.BUILDINGTYPE_BLACKSMITH, buildindex, name, DataBase.Instance.serverTime.ToString(), 1, 
							DataBase.Instance.scrollStatList[name + "_" + level].itemcount));
					}
					
					// Outside the tutorial, materials are deducted locally if any are held.
					if(isTuto == 0)
					{
						if(GetItemInven(DataBase.Instance.scrollInfoList[name].item.ToString()) > 0)
						{
							itemInven[DataBase.Instance.scrollInfoList[name].item.ToString()] -= DataBase.Instance.scrollStatList[name + "_" + level].itemcount;
						}
					}
					
					callback1();
					callback2();
					BackGround.Instance.SetClientPush(int.Parse(buildindex), _time, Language.Instance.GetText(829));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("SCROLLCREATE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/createScroll.php", "sl_createscroll", sv));
	}
	
	/// <summary>
	/// Finishes blacksmith production at once for cash. Reply fields from index 2 on are "id_name"
	/// scrolls added to scrollInven, and the wait list is emptied for all buildings.
	/// </summary>
	public IEnumerator CreateScrollNow(string buildindex, int cash, CallBack_Void callback1, CallBack_Void callback2)
	{
		if(createScrollNow) yield break;
		if(BackGround.Instance.isError) yield break;
		
		createScrollNow = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		
		form.AddField("buildindex", buildindex);
		form.AddField("cash", cash);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			createScrollNow = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("SCROLLCREATENOW", 0);
				}
				else if(wwwtext == "nocash")
				{
					if(menuMng != null)
						menuMng.OpenGoCash();
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetProperty("cash", int.Parse(tempstr[0]));
					
					
					for(int a=2; a<tempstr.Length; a++)
					{
						if(tempstr[a] == string.Empty) continue;
						
						tempstr2 = tempstr[a].Split('_');
						
						scrollInven.Add(tempstr2[0], tempstr2[1]);
					}
					
					scrollWaitList.Clear();
					
					if(callback1 != null) callback1();
					if(callback2 != null) callback2();
					
					IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(int.Parse(buildindex));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("SCROLLCREATENOW", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/createScrollNow.php", "sl_createscrollnow", sv));
	}
	
	/// <summary>
	/// Cancels one queued scroll. The reply is "gold|time", and the level-1 material count is
	/// refunded. The material's key must already be in itemInven, or the lookup throws.
	/// </summary>
	public IEnumerator DeleteScrollWait(string buildindex, string name, int _time, CallBack_Void callback)
	{
		if(deleteScrollwait) yield break;
		if(BackGround.Instance.isError) yield break;
		
		deleteScrollwait = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("buildindex", buildindex);
		form.AddField("name", name);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			deleteScrollwait = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("SCROLLDELETE", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetProperty("gold", int.Parse(tempstr[0]));
					DataBase.Instance.serverTime = DateTime.Parse(tempstr[1]);
					
					itemInven[DataBase.Instance.scrollInfoList[name].item.ToString()] = itemInven[DataBase.Instance.scrollInfoList[name].item.ToString()] + 
						DataBase.Instance.scrollStatList[name + "_1"].itemcount;

					// index counts this building's entries before the match. If the first entry
					// empties, the start time moves to the server time so the next item starts
					// now.
					index = 0;
					tempDeleteCount = -1;
					
					for(int a=0; a<scrollWaitList.Count; a++)
					{
						if(scrollWaitList[a].buildindex != buildindex) continue;
						
						if(scrollWaitList[a].itemname == name)
						{
							_tagMakeWaitList waitObj = scrollWaitList[a];
							
							waitObj.count --;
							
							scrollWaitList[a] = waitObj;

							if(scrollWaitList[a].count <= 0)
							{
								tempDeleteCount = a;
								if(index == 0)						
									makeStartTimeList[buildindex] = tempstr[1];
							}							
							break;
						}
						index ++;
					}

					if(tempDeleteCount != -1)
					{
						scrollWaitList.RemoveAt(tempDeleteCount);
					}

					
					callback();
					
					BackGround.Instance.SetClientPush(int.Parse(buildindex), _time, Language.Instance.GetText(829));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("SCROLLDELETE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/deleteScrollWait.php", "sl_delscrollwait", sv));
	}
	
	
	/// <summary>
	/// Collects one finished scroll. The reply is "time|nextStart|id". The scroll is added and the
	/// matching queue entry goes down by one, and is removed at 0. A "nottime" reply changes
	/// nothing.
	/// </summary>
	public IEnumerator SetScrollCount(string buildindex, string name, int level, CallBack_string callback)
	{
		if(setScrollCount) yield break;
		if(BackGround.Instance.isError) yield break;
		
		setScrollCount = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("buildindex", buildindex);
		form.AddField("name", name);
		form.AddField("level", level);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setScrollCount = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("SCROLLADD", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else if(wwwtext == "nottime")
				{
				}
				else
				{
					tempstr = wwwtext.Split('|');
					DataBase.Instance.serverTime = DateTime.Parse(tempstr[0]);
					
					makeStartTimeList[buildindex] = tempstr[1];

					scrollInven.Add(tempstr[2], name);
					
					tempDeleteCount = -1;
					
					for(int a=0; a<scrollWaitList.Count; a++)
					{
						if(scrollWaitList[a].buildindex != buildindex) continue;
						if(scrollWaitList[a].itemname != name) continue;
						
						if(scrollWaitList[a].itemname == name)
						{
							tempDeleteCount = a;
							
							tempWaitObj = scrollWaitList[a];
							
							tempWaitObj.count --;
							
							scrollWaitList[a] = tempWaitObj;							
							break;
						}
					}

					if(tempDeleteCount != -1 && tempWaitObj.count <= 0)
						scrollWaitList.RemoveAt(tempDeleteCount);
					
					if(callback != null) callback(Constants.BUILDINGTYPE_BLACKSMITH);
					
					IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(int.Parse(buildindex));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("SCROLLADD", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "LAB/addScroll.php", "sl_addscroll", sv));
	}
	
	public int GetScrollCount()
	{
		return scrollInven.Count;
	}
	
	/// <summary>
	/// Scroll levels default to 0, while soldier levels default to 1.
	/// </summary>
	public int GetScrollLevel(string name)
	{
		return PlayerPrefs.GetInt("scroll_level_" + name, 0);
	}
	
	private bool addAIcount;
	private bool addDailycount;
	private bool buyStage;
	private bool autoAddClover;
	private bool buyOtherItem;
	private bool buyCash;
	private bool buyDeco;
	private bool viewMovie;
	private bool buyPackage;
	
	/// <summary>
	/// Refills the AI ticket count. The reply is "count|time" and is stored in saveData.
	/// AddDailyCount does the same for the daily count.
	/// </summary>
	public IEnumerator AddAICount()
	{
		if(addAIcount) yield break;
		
		addAIcount = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			addAIcount = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("AISKULLADD", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetSaveData("ai_count", tempstr[0]);
					SetSaveData("ai_counttime", tempstr[1]);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("AISKULLADD", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/AddAICount.php", "sl_addaicount", sv));
	}
	
	public IEnumerator AddDailyCount()
	{
		if(addDailycount) yield break;
		
		addDailycount = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			addDailycount = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("DAILYSKULLADD", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetSaveData("daily_count", tempstr[0]);
					SetSaveData("daily_counttime", tempstr[1]);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("DAILYSKULLADD", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/AddDailyCount.php", "sl_adddailycount", sv));
	}
	
	/// <summary>
	/// Buys a stage. The reply is the new cash balance.
	/// </summary>
	public IEnumerator BuyStage(string stagetype, int tema, int cash, CallBack_Void callback)
	{
		if(buyStage) yield break;
		
		buyStage = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		
		form.AddField("tema", tema);
		form.AddField("cash", cash);
		form.AddField("stagetype", stagetype);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{			
			buyStage = false;
			
			if(!iserror)
			{
				if(wwwtext == "cash")
				{
					if(menuMng != null) 
						menuMng.OpenGoCash();
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("BUYSTAGE", 0);
				}
				else
				{
					SetProperty("cash", int.Parse(wwwtext));
					
					if(menuMng != null)
					{
						menuMng.RefreshMoney();
					}
					
					if(callback != null) callback();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("BUYSTAGE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/buyStage.php", "sl_buystage", sv));
	}
	
	/// <summary>
	/// Requests a clover refill. The reply is "clover|time" and is stored in saveData.
	/// </summary>
	public IEnumerator AutoAddClover()
	{
		if(autoAddClover) yield break;
		
		autoAddClover = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			autoAddClover = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("CLOVERADD", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetSaveData("clover", tempstr[0]);
					SetSaveData("clovertime", tempstr[1]);
					
					if(menuMng != null)
					{
						menuMng.RefreshClover();
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("CLOVERADD", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/AutoAddClover.php", "sl_autoaddclover", sv));
	}
	
	/// <summary>
	/// Buys a single item. isShop maps shop→1, goldcart→0, infinity→2 and "2017season"→3, and any
	/// other value sends no isShop field.
	/// </summary>
	public IEnumerator BuyOtherItem(string isShop, string itemname, int itemcount, string cashkind, int price, CallBack_Void callback1, CallBack_Void callback2 = null)
	{
		if(buyOtherItem) yield break;
		
		buyOtherItem = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("itemname", itemname);
		form.AddField("itemcount", itemcount);
		
		if(isShop == "shop")
		{
			form.AddField("isShop", 1);
		}
		else if(isShop == "goldcart")
		{
			form.AddField("isShop", 0);
		}
		else if(isShop == "infinity")
		{
			form.AddField("isShop", 2);
		}
		else if(isShop == "2017season")
		{
			form.AddField("isShop", 3);
		}

		form.AddField("cashkind", cashkind);
		form.AddField("price", price);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			buyOtherItem = false;
			
			if(!iserror)
			{
				if(wwwtext == "cash")
				{
					menuMng.OpenGoCash();
				}
				else if(wwwtext == "gold")
				{
					if(menuMng != null)
						menuMng.OpenGoGold();
				}
				else if(wwwtext == "food")
				{
					menuMng.OpenGoFood();
				}
				else if(wwwtext == "darksoul")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(560));					
				}
				else if(wwwtext == "chuu")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(729));					
				}
				else if(wwwtext == "clover")
				{
					menuMng.OpenGoClover();
				}
				else if(wwwtext == "infinitycoin")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(351));
				}
				else if(wwwtext == "redsocks")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(898));
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("BUYOTHERITEM", 0);
				}
				else
				{
					// The reply is "payment|received". Each part starts with a kind followed by
					// '_' fields. For example, "gold_1200|potionattack_3" sets property_gold to
					// 1200 and potionList["potionattack"] to a count of 3.
					tempstr = wwwtext.Split('|');
					
					
					switch(tempstr[0].Split('_')[0])
					{
						case "gold":
						case "food":
						case "cash":
						case "darksoul":
						case "infinitycoin":
						case "chuu":
						case "redsocks":
							SetProperty(tempstr[0].Split('_')[0], int.Parse(tempstr[0].Split('_')[1]));
							menuMng.RefreshMoney();
							break;					
						case "clover":
							SetSaveData("clover", tempstr[0].Split('_')[1]);
							SetSaveData("clovertime", tempstr[0].Split('_')[2]);
							menuMng.RefreshClover();
							break;
					}
					bool isrune = false;
					// Rune kinds only choose the confirmation text. Currencies, tickets, clover,
					// the shield times and potion counts are written directly.
					switch(tempstr[1].Split('_')[0])
					{
						case "itemgacha":
						case "runecash":
						case "runegold":
						case "rune6":
							isrune = true;
							break;
						case "gold":
						case "food":
						case "cash":
						case "darksoul":
						case "socketsuccess":
						case "runeoptionchange":
						case "sotang":
							SetProperty(tempstr[1].Split('_')[0], int.Parse(tempstr[1].Split('_')[1]));
							menuMng.RefreshMoney();
							break;
						case "goldskull":
							SetSaveData("daily_count", tempstr[1].Split('_')[1]);
							SetSaveData("daily_counttime",  tempstr[1].Split('_')[2]);
							break;
						case "whiteskull":
							SetSaveData("ai_count", tempstr[1].Split('_')[1]);
							SetSaveData("ai_counttime", tempstr[1].Split('_')[2]);
							break;
						case "clover":
							SetSaveData("clover", tempstr[1].Split('_')[1]);
							SetSaveData("clovertime", tempstr[1].Split('_')[2]);
							menuMng.RefreshClover();
							break;
						case "battleshield":
							
							if(potionList.ContainsKey("battleshield"))
							{
								potionList["battleshield"] = new _potioinInven(tempstr[1].Split('_')[1], tempstr[1].Split('_')[2], 0);
							}
							else
							{
								potionList.Add("battleshield", new _potioinInven(tempstr[1].Split('_')[1], tempstr[1].Split('_')[2], 0));
							}
							
							if(menuMng)
							{
								menuMng.Side_Init();
								menuMng.CheckWorldbattleShield();
							}
							break;
						case "potionattack":
						case "potionspeed":
						case "potionshield":
						case "potionaddspeed":
						case "potionrich":
						case "potionexp":
							
							if(menuMng)
							{
								menuMng.Side_Init();
							}
							if(potionList.ContainsKey(tempstr[1].Split('_')[0]))
							{
								potionList[tempstr[1].Split('_')[0]] = new _potioinInven(null, null, int.Parse(tempstr[1].Split('_')[1]));
							}
							else
							{
								potionList.Add(tempstr[1].Split('_')[0], new _potioinInven(null, null, int.Parse(tempstr[1].Split('_')[1])));
							}
							break;
					}
					
					if(isrune)
					{
						menuMng.OpenPopupInvoke(Language.Instance.GetText(639), false);
					}
					else
					{
						menuMng.OpenPopupInvoke(Language.Instance.GetText(677), false);
					}
					
					if(callback1 != null) callback1();
					if(callback2 != null) callback2();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("BUYOTHERITEM", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/buyOtherItem.php", "sl_buyotheritem", sv));
	}
	
	/// <summary>
	/// Opens the charge page for the live or the test service, depending on the selected live type.
	/// </summary>
	public void GoPlatformPay()
	{
		if(DataBase.Instance.selectLiveType == Constants.LIVETYPE.WORK)
			Application.OpenURL("https://www.billing.example/extern/sso/charge.php");
		else
			Application.OpenURL("https://test.billing.example/extern/sso/charge.php");
	}
	/// <summary>
	/// Buys cash. The amount is read from the pack code after its first four characters, so
	/// "abcd300" gives 300.
	/// </summary>
	public IEnumerator BuyCash(string packcode, int price)
	{
		if(buyCash) yield break;
		
		buyCash = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("usn", DataBase.Instance.usn);
		form.AddField("packcode", packcode);
		form.AddField("price", price);

		int cashmount = int.Parse(packcode.Substring(4));
		// The bonus flag is sent only for a best-marked pack whose "cashplus<amount>" event is
		// running and which is not yet listed in mypacklist.
		if(DataBase.Instance.shop_inappList[packcode].isbest && isIngEvent("cashplus" + cashmount) && !Instance.GetSaveData("mypacklist").Contains("cashplus" + cashmount + "|"))
		{
			form.AddField("isplus", 1);
		}
		else
		{
			form.AddField("isplus", 0);
		}
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			buyCash = false;
			
			if(!iserror)
			{
				if(wwwtext == "nocash")
				{
					if(menuMng)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(910), Language.Instance.GetText(909), this.gameObject, "GoPlatformPay");
					}
				}
				else if(wwwtext == "nosign")
				{
					if(menuMng)
					{
						menuMng.OpenPopupWindow("정상적인 결제가 아닙니다.");
					}
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("BUYCASH", 0);
				}
				else
				{
					// On success the reply replaces mypacklist, and a purchase analytics event is
					// sent with the price.
					SetSaveData("mypacklist", wwwtext);
					if(menuMng != null)
					{
						menuMng.mng_shop.FinishCash(true);
						menuMng.OpenPopupInvoke(Language.Instance.GetText(677), false);
					}
            		AppsFlyer.trackRichEvent("af_purchase", new Dictionary<string, string>()
                        {
                        {AFInAppEvents.EVENT_PARAM_CONTENT_ID,"cash"},
                        {AFInAppEvents.EVENT_PARAM_CONTENT_TYPE,packcode},
                        {AFInAppEvents.EVENT_PARAM_REVENUE,price.ToString()},
						{AFInAppEvents.EVENT_PARAM_CURRENCY, "TWD"}
                    });
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("BUYCASH", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/buyCash.php", "sl_buycash", sv));
	}
	
	/// <summary>
	/// Buys a deco. The reply is "cash|index". The deco is stored hidden at (0,0) with level 1 and
	/// other1 "0" and counted in decoList, and DecoBuilding_Enable places it later.
	/// </summary>
	public IEnumerator BuyDeco(string itemname, CallBack_Void callback1, CallBack_Void callback2)
	{
		if(buyDeco) yield break;
		
		buyDeco = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("deconame", itemname);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			buyDeco = false;
			
			if(!iserror)
			{
				if(wwwtext == "money")
				{
					menuMng.OpenGoCash();
				}
				else if(wwwtext == "noadd")
				{
					if(menuMng != null)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(345));
					}		
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("BUYDECO", 0);
				}
				else
				{
					SetProperty("cash", int.Parse(wwwtext.Split('|')[0]));
					if(menuMng) menuMng.RefreshMoney();
					
					SetBuildIndex(wwwtext.Split('|')[1], itemname);
					buildingList.Add(itemname+"_"+wwwtext.Split('|')[1], new _tagBuilding("0", 0, 0, 1, false));
					
					if(decoList.ContainsKey(itemname))
						decoList[itemname] ++;
					else
						decoList.Add(itemname, 1);
					
					if(callback1 != null) callback1();
					if(callback2 != null) callback2();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("BUYDECO", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/buyDeco.php", "sl_buydeco", sv));
	}
		
	/// <summary>
	/// In-game purchase with no busy flag. A server error or a failed request shows nothing. On
	/// success the JSON reply sets cash and adds the three bunning_ amounts to GameManager.
	/// </summary>
	public IEnumerator AddBuyGameItem(int cash, string itemName, int itemCount, CallBack_Void call)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("cash", cash);
		form.AddField("itemname", itemName);
		form.AddField("itemcount", itemCount);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
				}
				else if(wwwtext == "nocash")
				{
					if(GameManager.Instance)
					{
						GameManager.Instance.OpenPopupWindow(Language.Instance.GetText(94));
					}
				}
				else
				{
					Dictionary<string, string> buyResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);

					SetProperty("cash", int.Parse(buyResult["cash"].ToString()));

					GameManager.Instance.bunning_gold += int.Parse(buyResult["bunning_gold"].ToString());
					GameManager.Instance.bunning_food += int.Parse(buyResult["bunning_food"].ToString());
					GameManager.Instance.bunning_darksoul += int.Parse(buyResult["bunning_darksoul"].ToString());
					
					if(call != null) call();
					
				}
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/buyGameItem.php", "sl_buygameitem", sv));
	}
	
	
	/// <summary>
	/// Rewards an ad view. The reply is "cash|reward|time|adviewcount", and _type chooses which
	/// saveData time key is updated.
	/// </summary>
	public IEnumerator ViewFinishMovie(string _type, CallBack_Void callback)
	{
		if(viewMovie) yield break;
		
		viewMovie = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		
		form.AddField("type", _type);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			viewMovie = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("FINISHMOVIE", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetProperty("cash", int.Parse(tempstr[0]));
					if(_type == "movie")
					{
						SetSaveData("movietime", tempstr[2]);
					}
					else if(_type == "popup")
					{
						SetSaveData("popuptime", tempstr[2]);
					}
					else if(_type == "vungle")
					{
						SetSaveData("movie3time", tempstr[2]);
					}
					
					SetSaveData("adviewcount", tempstr[3]);
					
					if(menuMng != null)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(458), menuMng.gameObject, "ClosePopupWindow","cash", int.Parse(tempstr[1]));
						menuMng.RefreshMoney();

						menuMng.RefreshSupply();
					}
					
					callback();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("FINISHMOVIE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/adviewResult_movie.php", "sl_adviewmovie", sv));
	}
	

	/// <summary>
	/// Records a store package purchase. An empty receipt is sent as "no_order". On success the
	/// reply replaces mypacklist, and the levelup and monthcash packs set flags.
	/// </summary>
	public IEnumerator BuyPackage(string market, string packCode, int price, string origindata, string txid, string receipt)
	{
		if(buyPackage) yield break;
		
		buyPackage = true;
		
		
		WWWForm form = new WWWForm();
		
		if(receipt == null || receipt == string.Empty)
		{
			receipt = "no_order";
		}
		
		
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("usn", DataBase.Instance.usn);
		form.AddField("packcode", packCode);
		form.AddField("price", price);
		form.AddField("origindata", origindata);
		form.AddField("txid", txid);
		form.AddField("receipt", receipt);
		form.AddField("market", market);		
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			buyPackage = false;
			
			if(!iserror)
			{
				if(wwwtext == "noagain")
				{
					if(menuMng)
						menuMng.OpenPopupWindow(Language.Instance.GetText(635));
				}
				else if(wwwtext == "noPackage")
				{
					if(menuMng)
						menuMng.OpenPopupWindow(Language.Instance.GetText(636));
				}
				else if(wwwtext == "nosign")
				{
					if(menuMng)
					{
						menuMng.OpenPopupWindow("정상적인 결제가 아닙니다.");
					}
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("BUYPACKAGE", 0);
				}
				else
				{
					instance.SetSaveData("mypacklist", wwwtext);
					
					switch(packCode)
					{
						case "levelup" :
							SetSaveData("havepack_levelup", "1");
							break;
						case "monthcash" :
							SetSaveData("havepack_monthcash", "1");
							break;
						case "star":
							if(menuMng) menuMng.obj_banjjack.SetActive(false);
							break;
					}
					
					if(menuMng)
					{
                        if(packCode != "star")
                        {
                            if(menuMng.mng_shop)
                                menuMng.mng_shop.FinishPackage(true);
                            menuMng.OpenPackIcon();
                        }
						menuMng.OpenPopupInvoke(Language.Instance.GetText(677), false);
					}
					
                    AppsFlyer.trackRichEvent("af_purchase", new Dictionary<string, string>()
                        {
                        {AFInAppEvents.EVENT_PARAM_CONTENT_ID, "package"},
                        {AFInAppEvents.EVENT_PARAM_CONTENT_TYPE, packCode},
                        {AFInAppEvents.EVENT_PARAM_REVENUE, price.ToString()},
						{AFInAppEvents.EVENT_PARAM_CURRENCY, "TWD"}
                    });
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("BUYPACKAGE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/buyPackage.php", "sl_buypackage", sv));
	}
	
	/// <summary>
	/// True while the potion's end time is at or after the server time. Count-only potions have no
	/// end time and return false.
	/// </summary>
	public bool IsPotingIng(string potionname)
	{
		if(potionList.ContainsKey(potionname))
		{
			if(CommonValue.isStringNull(potionList[potionname].endtime)) return false;
			
			if(DateTime.Parse(potionList[potionname].endtime) >= DataBase.Instance.serverTime)
			{
				return true;
			}
		}
		
		return false;
	}
	
	private bool createSolidier;
	private bool createSolidiernow;
	private bool setSolidierLevelup;
	
	/// <summary>
	/// Sends all queued barracks clicks in one request, as "name_count_index_time|" with
	/// microsecond times, and skips zero counts.
	/// </summary>
	public IEnumerator CreateSolidier(int barrackIndex, int alltime)
	{
		if(createSolidier) yield break;
		
		createSolidier = true;
		
		if(barrackStack.Count == 0)
		{
			createSolidier = false;
			yield break;
		}
		
		string str = string.Empty;
		
		for(int a=0; a<barrackStack.Count; a++)
		{
			if(barrackStack[a].count == 0) continue;
			
			str += barrackStack[a].name+"_"+barrackStack[a].count+"_"+barrackStack[a].buildindex+"_"+barrackStack[a].clicktime.ToString("yyyy-MM-dd HH:mm:ss.ffffff")+"|";
		}
		
		if(str == string.Empty)
		{
			barrackStack.Clear();
			createSolidier = false;
			yield break;
		}
		
		// The stack is emptied before the request is sent, so these clicks are not sent again
		// whatever the reply.
		barrackStack.Clear();
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("str", str);
		
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			createSolidier = false;
			
			if(!iserror)
			{
				if(wwwtext == "full")
				{
					if(menuMng != null && !menuMng.isTutoing) menuMng.OpenPopupWindow(Language.Instance.GetText(115));
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else if(wwwtext == "nomoney")
				{
					menuMng.OpenGoFood();
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("SOLCREATE", 0);
				}
				else
				{
					tempstr = wwwtext.Split('|');
					SetProperty("food", int.Parse(tempstr[0]));
					if(menuMng)
					{
						menuMng.RefreshMoney();
						menuMng.mng_stageinfo.SetMe();
					}
					
					DataBase.Instance.serverTime = DateTime.Parse(tempstr[1]);
					
					// When the "barracks" option is 1, one shared push id of 2000 is used;
					// otherwise the barracks index is used.
					if(Instance.GetOption("barracks") == 1)
					{
						BackGround.Instance.SetClientPush(2000, alltime, Language.Instance.GetText(828));
					}
					else
					{
						BackGround.Instance.SetClientPush(barrackIndex, alltime, Language.Instance.GetText(828));
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("SOLCREATE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SOLIDIER/createSolidier.php", "sl_createsol", sv));
	}
	
	/// <summary>
	/// Finishes one barracks' queue at once for cash. Queued counts are totalled per soldier type
	/// into "name_count|".
	/// </summary>
	public IEnumerator CreateSolidierNow(string buildindex, int cash, CallBack_Void callback1)
	{
		if(createSolidiernow) yield break;
		if(BackGround.Instance.isError) yield break;

		
		createSolidiernow = true;
		
		string str = string.Empty;
		
		int[] sols = new int[8];
		
		int tempindex = 0;
		for(int a=0; a<barrackWaitList.Count; a++)
		{
			if(barrackWaitList[a].buildindex != buildindex) continue;
			
			// A name not listed here is added to the index used by the previous entry, which
			// starts at 0.
			switch(barrackWaitList[a].itemname)
			{
			case "shieldelemental":
				tempindex = 0;
				break;
			case "goblinwarrior":
				tempindex = 1;
				break;
			case "skeletonarcher":
				tempindex = 2;
				break;
			case "goblinbig":
				tempindex = 3;
				break;
			case "gabbywarrior":
				tempindex = 4;
				break;
			case "goblinmagic":
				tempindex = 5;
				break;
			case "mummybig":
				tempindex = 6;
				break;
			case "reapermagic":
				tempindex = 7;
				break;
			}
			
			sols[tempindex] += barrackWaitList[a].count;
		}
		
		for(int a=0; a<8; a++)
		{
			if(sols[a] == 0) continue;
			
			str += Constants.NAMELIST_SOLIDIER[a]+"_"+sols[a]+"|";
		}
		
		barrackStack.Clear();
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("buildindex", buildindex);
		form.AddField("cash", cash);
		form.AddField("str", str);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			createSolidiernow = false;
			
			if(!iserror)
			{
				if(wwwtext == "nomoney")
				{
					menuMng.OpenGoCash();
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("SOLCREATENOW", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else
				{
					SetProperty("cash", int.Parse(wwwtext));
					
					for(int a=0; a<8; a++)
					{
						AddSolidierCount(Constants.NAMELIST_SOLIDIER[a], sols[a]);
					}
					
					PlayerPrefs.Save();
					
					// Stepping a back after RemoveAt keeps the next entry from being skipped.
					for(int a=0; a<barrackWaitList.Count; a++)
					{
						if(barrackWaitList[a].buildindex == buildindex)
						{
							barrackWaitList.RemoveAt(a);
							a --;
						}
					}
					
					if(callback1 != null) callback1();
					
					if(menuMng != null)
					{
						menuMng.RefreshMoney();
						menuMng.mng_stageinfo.SetMe();
					}
				}
				
				// The push is cancelled for any reply that arrives, including error tokens.
				if(Instance.GetOption("barracks") == 1)
				{
					IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(2000);
				}
				else
				{
					IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(int.Parse(buildindex));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("SOLCREATENOW", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SOLIDIER/CreateSolidierNow.php", "sl_createsolnow", sv));
	}
	
	public int GetSolidierCount(string name)
	{
		return PlayerPrefs.GetInt("solidier_" + name, 0);
	}
	
	
	/// <summary>
	/// Adds to the stored count, which starts at 0. A negative count subtracts, as Solidier_OK does
	/// with -1.
	/// </summary>
	public void AddSolidierCount(string name, int count)
	{
		PlayerPrefs.SetInt("solidier_" + name, PlayerPrefs.GetInt("solidier_" + name) + count);
		PlayerPrefs.Save();
	}
	
	
	/// <summary>
	/// Same flow as SetCharLevelUp for soldiers. The food path starts a "solidier" lab job, and the
	/// cash path raises solidier_level_ by one.
	/// </summary>
	public IEnumerator SetSolidierLevelUp(int buildindex, bool isCash, string name, int food, int cash, string itemname, int itemcount, int _time, CallBack_string call)
	{
		if(setSolidierLevelup) yield break;
		
		setSolidierLevelup = true;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("name", name);
		form.AddField("iscash", isCash ? 1 : 0);
		form.AddField("food", food);
		form.AddField("cash", cash);
		
		form.AddField("istuto", menuMng.panel_tuto.activeSelf ? 1 : 0);
		
		if(nowLabKind == "solidier" && nowLabName == name)
		{
			notitem = 1;
		}
		else
		{
			notitem = 0;
		}
		
		form.AddField("notitem", notitem);
		
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setSolidierLevelup = false;
			
			if(!iserror)
			{
				if(wwwtext == "item")
				{
					if(menuMng != null)
					{
						menuMng.BeforeWTF(itemname, string.Empty, string.Empty);
						menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368)
							, menuMng.gameObject, "OpenWTFItem", itemname, itemcount, string.Empty, 0, string.Empty, 0);
					}
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else if(wwwtext == "money")
				{
					if(menuMng != null)
						menuMng.OpenGoFood();
				}
				else if(wwwtext == "cash")
				{
					if(menuMng != null)
						menuMng.OpenGoCash();
				}
				else if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("SOLLEVELUP", 0);
				}
				else
				{
					if(!isCash)
					{
						tempstr = wwwtext.Split('|');
						SetProperty("food", int.Parse(tempstr[0]));
						
						DataBase.Instance.serverTime = DateTime.Parse(tempstr[1]);
						
						nowLabKind = "solidier";
						nowLabName = name;
						labTime = tempstr[1];
						
					}
					else
					{
						tempstr = wwwtext.Split('|');
						SetProperty("food", int.Parse(tempstr[0]));
						SetProperty("cash", int.Parse(tempstr[1]));
						
						DataBase.Instance.serverTime = DateTime.Parse(tempstr[2]);
						
						nowLabKind = string.Empty;
						nowLabName = string.Empty;
						
						lablevel = GetSolidierLevel(name);
						lablevel ++;
						
						PlayerPrefs.SetInt("solidier_level_" + name, lablevel);
						PlayerPrefs.Save();
					}
					
					if(notitem == 0 && GetItemInven(itemname) > 0)
					{
						itemInven[itemname] -= itemcount;
					}
					
					if(call != null) call(name);
					
					BackGround.Instance.SetClientPush(buildindex, _time, Language.Instance.GetText(827));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("SOLLEVELUP", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SOLIDIER/levelUpSolidier.php", "sl_lvupsol", sv));
	}
	
	/// <summary>
	/// Reports soldier losses with one field per soldier name, taken in list order. The
	/// killSolidier list must not be longer than NAMELIST_SOLIDIER.
	/// </summary>
	public IEnumerator KillSolidier()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);

		for(int a=0; a<DataBase.Instance.killSolidier.Count; a++)
		{
			form.AddField(Constants.NAMELIST_SOLIDIER[a], DataBase.Instance.killSolidier[a]);
		}
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setSolidierLevelup = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("KILGAMESOL", 0);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("KILGAMESOL", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SOLIDIER/killSolidier.php", "sl_killsol", sv));
	}
	
	
	
	public bool FindBarrackWaitList(string str)
	{
		foreach(_tagMakeWaitList l in barrackWaitList)
		{
			if(l.itemname == str)
			{
				return true;
			}
		}
		return false;
	}

	public bool FindSmithWaitList(string str)
	{
		foreach(_tagMakeWaitList l in scrollWaitList)
		{
			if(l.itemname == str)
			{
				return true;
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// The server returns the soldier's remaining count, and it replaces the stored count.
	/// </summary>
	public IEnumerator DischargeSolidier(string solname, int solcount, CallBack_Void call)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("solname", solname);
		form.AddField("solcount", solcount);
				
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			setSolidierLevelup = false;
			
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("DISCHARGESOL", 0);
				}
				else
				{
					PlayerPrefs.SetInt("solidier_"+solname, int.Parse(wwwtext));
					PlayerPrefs.Save();
					
					if(menuMng)
					{
						menuMng.OpenPopupInvoke(Language.Instance.GetText(409), false);
					}
					if(call != null) call();
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("DISCHARGESOL", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SOLIDIER/dischargeSolidier.php", "sl_discharge", sv));
	}

	/// <summary>
	/// Soldier levels default to 1.
	/// </summary>
	public int GetSolidierLevel(string name)
	{
		return PlayerPrefs.GetInt("solidier_level_" + name, 1);
	}
	
	#region worldbattle
	/// <summary>
	/// Reports the start of an attack on the chosen target, with the friendly flag.
	/// </summary>
	public IEnumerator SetInfo_WorldBattleStartAttack()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("targetuid", CommonValue.Instance.worldbattle_id);
		form.AddField("isfriend", CommonValue.Instance.worldbattle_isFriendly ? 1 : 0);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("WBATKSTART", 0);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("WBATKSTART", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "WORLDBATTLE/startAttack.php", "sl_startwbattack", sv, false));
	}
	
	/// <summary>
	/// Searches for a world-battle opponent. On success the first reply field becomes the target
	/// id.
	/// </summary>
	public IEnumerator SetInfo_WorldBattleUser(int first, string pricetype = Constants.CODE_GOLD)
	{
		WWWForm form = new WWWForm();
		form.AddField("myuid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("first", first);
		form.AddField("pricetype", pricetype);
		
		form.AddField("beforeid", CommonValue.Instance.worldbattle_id);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("WBUSERSEARCH", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else if(wwwtext == "nomoney")
				{
					// A "nomoney" or "notuser" reply returns to the Menu scene and clears the
					// target id.
					SceneManager.Instance.LoadScene("Menu");
					CommonValue.Instance.worldbattle_id = string.Empty;
					
					BackGround.Instance.OpenPopup(Language.Instance.GetText(93), string.Empty);
				}
				else if(wwwtext == "notuser")
				{
					SceneManager.Instance.LoadScene("Menu");
					CommonValue.Instance.worldbattle_id = string.Empty;
					
					BackGround.Instance.OpenPopup(Language.Instance.GetText(742), string.Empty);
				}
				else
				{
					CommonValue.Instance.worldbattle_id = wwwtext.Split('|')[0];
					
					// On the first search, when the reply has a second part, that part is a JSON
					// map whose "sol_<name>" values replace the player's soldier counts.
					if(first == 1 && wwwtext.Split('|').Length > 1 && !CommonValue.isStringNull(wwwtext.Split('|')[1]))
					{
						Dictionary<string, string> worldsol = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext.Split('|')[1]);
						
						for(int a=0; a<8; a++)
						{
							PlayerPrefs.SetInt("solidier_"+Constants.NAMELIST_SOLIDIER[a], int.Parse(worldsol["sol_"+Constants.NAMELIST_SOLIDIER[a]]));
							PlayerPrefs.Save();
						}
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("WBUSERSEARCH", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "WORLDBATTLE/searchUser.php", "sl_wbsearchuser", sv));
	}
	
	
	/// <summary>
	/// Loads the target's map into buildingList and the related lists, replacing the player's own
	/// map data, along with the target's stats, soldiers and ranking.
	/// </summary>
	public IEnumerator SetInfo_WorldBattleMap()
	{
		WWWForm form = new WWWForm();
		form.AddField("myuid", DataBase.Instance.uid);
		form.AddField("targetuid", CommonValue.Instance.worldbattle_id);
		
		BackGround.ServerCallback sv;
		
		sv = delegate(bool iserror, string wwwtext)
		{
			if(!iserror)
			{
				if(wwwtext == Constants.SERVER_ERROR)
				{
					BackGround.Instance.OpenErrorPopup("WBGETMAP", 0);
				}
				else if(wwwtext == "notuser")
				{
					SceneManager.Instance.LoadScene("Menu");
					CommonValue.Instance.worldbattle_id = string.Empty;
					
					BackGround.Instance.OpenPopup(Language.Instance.GetText(742), string.Empty);
				}
				else
				{
					buildingList.Clear();
					buildingUpgradeList.Clear();
					decoDeleteList.Clear();
					buildIndexList.Clear();
					mineCreateList.Clear();
					killList.Clear();
					
					Dictionary<string, string> worldinfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
					
					if(worldinfo["buildingcount"] != null)
					{
						// Buildings use keys "b_<a><suffix>" for type, index, row, col, level,
						// visibility, upgrade time and collection time.
						for(int a=1; a<=int.Parse(worldinfo["buildingcount"]); a++)
						{
							if(worldinfo["b_"+a+"tp"] == Constants.BUILDINGTYPE_MYZIP)
							{
								PlayerPrefs.SetString("myzipIndex", worldinfo["b_"+a+"idx"]);
							}

							CreateBuilding(worldinfo["b_"+a+"tp"], worldinfo["b_"+a+"idx"], string.Empty, 
								int.Parse(worldinfo["b_"+a+"r"]), int.Parse(worldinfo["b_"+a+"c"]), 
								int.Parse(worldinfo["b_"+a+"lv"]), worldinfo["b_"+a+"o1"] == "0" ? false : true);
               
							_buildtime = worldinfo["b_"+a+"bt"];
							if(_buildtime != string.Empty && _buildtime != null)
							{
								str = worldinfo["b_"+a+"tp"] + "_" + worldinfo["b_"+a+"idx"];
								if(DataBase.Instance.buildinfoList[worldinfo["b_"+a+"tp"]].type != Constants.BUILDINGTYPE_STONE &&
								   DataBase.Instance.buildinfoList[worldinfo["b_"+a+"tp"]].type != Constants.BUILDINGTYPE_TREE)
								{
									AddUpgradeBuild(str, _buildtime);
								}
							}

							// A "ct" value, when present, restores that building's collection
							// time.
							if(worldinfo.ContainsKey("b_"+a+"ct"))
							{
								mineCreateList.Add(worldinfo["b_"+a+"tp"]+"_"+worldinfo["b_"+a+"idx"], DateTime.Parse(worldinfo["b_"+a+"ct"]));
							}
						}
					}
					
					CommonValue.Instance.worldbattle_playerlevel = int.Parse(worldinfo["playerlevel"]);
					CommonValue.Instance.worldbattle_enemygold = int.Parse(worldinfo["gold"]);
					CommonValue.Instance.worldbattle_enemyfood = int.Parse(worldinfo["food"]);
					CommonValue.Instance.worldbattle_guild = worldinfo["guildname"];
					CommonValue.Instance.worldbattle_guildprofile = int.Parse(worldinfo["guildprofile"]);
					CommonValue.Instance.worldbattle_guildsolidier = worldinfo["guildsolidier"];
					CommonValue.Instance.worldbattle_nick = worldinfo["nick"];
					
					// Each soldier's value has eleven '|' fields: level, then for each of two
					// runes its name, socket 1 name and value, and socket 2 name and value.
					for(int i=0; i<8; i++)
					{
						//여기서 부하 설정 추가
						string solinfo = worldinfo["sol_"+Constants.NAMELIST_SOLIDIER[i]];
						
						string[] sol = solinfo.Split('|');
						
						CommonValue.Instance.worldbattle_solidier_level[i] = int.Parse(sol[0]);
						
						CommonValue.Instance.worldbattle_solidier_rune1[i] = sol[1];
						CommonValue.Instance.worldbattle_solidier_rune1_socket1[i] = sol[2];
						CommonValue.Instance.worldbattle_solidier_rune1_value1[i] = float.Parse(sol[3], System.Globalization.CultureInfo.InvariantCulture);
						CommonValue.Instance.worldbattle_solidier_rune1_socket2[i] = sol[4];
						CommonValue.Instance.worldbattle_solidier_rune1_value2[i] = float.Parse(sol[5], System.Globalization.CultureInfo.InvariantCulture);
						
						CommonValue.Instance.worldbattle_solidier_rune2[i] = sol[6];
						CommonValue.Instance.worldbattle_solidier_rune2_socket1[i] = sol[7];
						CommonValue.Instance.worldbattle_solidier_rune2_value1[i] = float.Parse(sol[8], System.Globalization.CultureInfo.InvariantCulture);
						CommonValue.Instance.worldbattle_solidier_rune2_socket2[i] = sol[9];
						CommonValue.Instance.worldbattle_solidier_rune2_value2[i] = float.Parse(sol[10], System.Globalization.CultureInfo.InvariantCulture);
					}
					
					CommonValue.Instance.worldbattle_myrank = int.Parse(worldinfo["myranking"]);
					CommonValue.Instance.worldbattle_allrankcount = int.Parse(worldinfo["allrankcount"]);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("WBGETMAP", 1);
			}
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "WORLDBATTLE/getEnemyMap.php", "sl_getwbmap", sv));
	}
	#endregion
}
