/*
 * Holds the game's data tables in memory: a record class for each row shape, a collection for each
 * table, and a parser that fills each collection from a table's text. Most parsers pass their text
 * and target dictionary to ReadTable. When an info text is also passed, ReadInfoText then runs
 * over the same dictionary. The other parsers walk Rows themselves and read one or two named
 * columns per row. Some parsers also derive extra state after reading: obstacle allowances by
 * level, monster counts by stage, guild skill tier counts and the notice list. The lookup helpers
 * at the end only read collections the parsers filled, so they return empty or fallback results
 * until the matching table is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// The records of the downloaded text tables and the parsers LoadingManager calls with them.
/// A table with an info text beside it (SetX(t, info_t)) takes its localized columns from the
/// info table, whose rows carry the same keys.
/// </summary>
public partial class DataBase
{
#region Records
	/// <summary>
	/// Adds no members of its own to BuildingInfoData; buildinfoList and SetBuildInfo use it under
	/// this name.
	/// </summary>
	public class _tagBuildInfo : BuildingInfoData { }

	public class _tagCharInfo
	{
		public string elemental;
		public string attacktype;
		public int maxlevel;
		public float range;
	}

	public class charStat
	{
		public int hp;
		public float power;
		public float attackspeed;
		public float def;
		public float mdef;
		public float cooltime;
		public int price_food;
		public int time;
		public int lablevel;
		public int piece;
	}

	public class _tagSolidierInfo
	{
		public string title;
		public string elemental;
		public string attacktype;
		public int maxlevel;
		public int supply;
		public string itemname;
		public string wbtype;
		public string wbattri;
	}

	public class _tagSolidierStat
	{
		public int hp;
		public int power;
		public float movespeed;
		public float attackspeed;
		public int range;
		public float def;
		public float mdef;
		public float cooltime;
		public int price_buy;
		public int bartime;
		public int price_food;
		public int itemcount;
		public int labtime;
		public int lablevel;
		public int smithlevel;
	}

	public class _tagPetInfo
	{
		public string elemental;
		public string attackType;
		public int maxlevel;
		public string itemname;
	}

	public class petStat
	{
		public float power;
		public float attackspeed;
		public float range;
		public float attackper;
		public float skillper;
		public float skillper2;
		public float skill_scale;
		public int price_food;
		public int itemcount;
		public int time;
		public int lablevel;
	}

	public class scrollInfo
	{
		public int item;
		public string attacktype;
		public int maxlevel;
	}

	public class scrollStat
	{
		/// <summary>
		/// Four slots that start at zero; each instance gets its own array, so no two records share
		/// it.
		/// </summary>
		public float[] att = new float[4];
		public int itemcount;
		public int smithgold;
		public int smithtime;
		public int smithlevel;
		public int labgold;
		public int labcount;
		public int labtime;
		public int lablevel;
	}

	public class monsterInfo
	{
		public string title;
		public string attacktype;
		public int atlas;
	}

	public class _tagMonsterStat
	{
		public string elemental;
		public float hp;
		public float power;
		public float movespeed;
		public float def;
		public float mdef;
		public float attackspeed;
		public float round;
	}

	public class _tagMonSkillText
	{
		/// <summary>
		/// The names start as "x" and the infos start as null; any field the parser does not write
		/// keeps that starting value.
		/// </summary>
		public string name1 = "x";
		public string name2 = "x";
		public string name3 = "x";
		public string info1;
		public string info2;
		public string info3;
	}

	public class _tagRuneInfo
	{
		public string runename;
		public string type;
		public int grade;
		public string solidier;
		public float appearPer;
		public float cooltime;
		/// <summary>
		/// Both type arrays start as four "x" entries and both value arrays start as four zeros,
		/// and each instance gets its own arrays.
		/// </summary>
		public string[] attritype = { "x", "x", "x", "x" };
		public float[] attrivalue = new float[4];
		public string[] addtype = { "x", "x", "x", "x" };
		public float[] addvalue = new float[4];
	}

	/// <summary>One stat kind a rune can carry (runetext tables): its title, icon, and whether it is a fraction shown as a percent.</summary>
	public class _tagRuneText
	{
		public string title;
		public string icon;
		public bool isPer;
	}

	public class _tagRuneRemodelInfo
	{
		public int level;
		public float min;
		public float max;
		public int mingrade;
		public int maxgrade;
	}

	public class _tagRuneRemodelString
	{
		public string text;
		public bool isPer;
	}

	public class _tagBookRuneInfo
	{
		public int type;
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

	public class _tagItemInfo
	{
		public string title;
		public string info;
	}

	public class _tagShopPotion
	{
		public string title;
		public string info;
		public string sideinfo;
		public float value;
		public int time;
		public int price;
	}

	public class _tagShopDeco
	{
		public string bufftype;
		public string bufftitle;
		public float buffvalue;
		public int price;
	}

	public class _tagShopInApp
	{
		public string title;
		public string packtype;
		public string packcode;
		public string productid;
		public string itemlist;
		public int price;
		public bool isview;
		public bool isbest;
	}

	public class _tagRedsocksShop
	{
		public int price;
		public int maxcount;
	}

	public class _tagInfinityShop
	{
		public int price;
		public int maxcount;
	}

	public class _tagGoldCart
	{
		public string itemname;
		public string pricetype;
		public int price;
	}

	public class _gameEvent
	{
		/// <summary>
		/// Both times start at DateTime.MinValue until something writes them.
		/// </summary>
		public DateTime starttime;
		public DateTime endtime;
		/// <summary>A notice also shows its own popup (MSBNotice) until the player turns it off.</summary>
		public bool notice;
	}

	public class _tagEvent
	{
		public string eventurl;
		public string linktype;
		public string linkurl;
		/// <summary>
		/// This is the only constructor, so every _tagEvent is built with all three strings, as
		/// SetEvent does for each row.
		/// </summary>
		public _tagEvent(string _eventurl, string _linktype, string _linkurl)
		{
			eventurl = _eventurl;
			linktype = _linktype;
			linkurl = _linkurl;
		}
	}

	public class _tagNewAttend
	{
		public string itemname;
		public int itemcount;
	}

	public class _tagAttend
	{
		public string item;
		public int count;
	}

	public class _tagDogHelp
	{
		public string title;
		public string info;
	}

	public class _tagMainMission
	{
		public int level;
		public string client;
		public string term;
		public string quick;
		public string att1;
		public string att2;
		public int count;
		public int count2;
		public string resulttype;
		public int resultcount;
	}

	public class _tagDailyMission
	{
		public string title;
		public string info;
		public string hint;
	}

	public class _tagTreeDelete
	{
		public int time;
		public int price;
		/// <summary>The main building level from which this removal is allowed.</summary>
		public int myziplevel;
	}

	public class _tagGuildSkill
	{
		public string type;
		public int index;
		public string skillname;
		public int maxpoint;
		public float value;
		public string title;
	}

	public class _tagGuildUpgrade
	{
		public int price;
		public int nextexp;
		public int supply;
	}

	public class _tagItemResult
	{
		public string story = "x";
		public string fix1 = "x";
		public string fix2 = "x";
		public string fix3 = "x";
		/// <summary>
		/// Each of the three lists starts as three "x" entries in its own array per instance.
		/// </summary>
		public string[] per60 = { "x", "x", "x" };
		public string[] per30 = { "x", "x", "x" };
		public string[] per10 = { "x", "x", "x" };
	}

	/// <summary>
	/// Adds seed to everything _tagItemResult holds, including its "x" starting values.
	/// </summary>
	public class _tagWeekStageInfo : _tagItemResult
	{
		public int seed;
	}

	public class _tagWeekStage
	{
		public int day;
		public int deon;
		public int deonmax;
	}

	public class _tagWeekStageName
	{
		public string title;
		public int level;
		public int imgnum;
	}

	public class _tagStageScore
	{
		public int level_min;
		public int level_max;
		public int score;
		public int seed;
	}

	public class _tagStageMeta
	{
		public string name;
		public int monsterlevel;
		public int pool;
	}

	public class _tagGatePos
	{
		public int xPos;
		public int hp;
	}

	public class _tagHurdle
	{
		public string name;
		public int row;
		public int col;
		public float attribute1;
		public float attribute2;
		public string target;
	}

	public class _tagInfinityStage
	{
		public int wave;
		public int bg;
		public int maplength;
		public int gatehp;
		public string disaster;
		public string hurdle_type;
		public int special_num;
		public int special_type;
		/// <summary>
		/// Has no initializer, so monster stays null unless something assigns it.
		/// </summary>
		public string[] monster;
	}

	public class _tagInfinityMonster
	{
		public int tema;
		public int count;
		public float cooltime;
	}

	public class _tagInfinityHurdle
	{
		public float attri1;
		public float attri2;
	}

	public class _tagInfinitySeed
	{
		public int seed;
		public int firstresult;
		public int secondresult;
	}

	public class _tagPig
	{
		/// <summary>
		/// Ten slots that start at zero when an instance is built in code.
		/// </summary>
		public float[] speed = new float[10];
	}
#endregion

#region Lists
	/// <summary>
	/// Filled by SetGameData with both key and value kept as strings, so readers must convert
	/// numbers themselves.
	/// </summary>
	public Dictionary<string, string> gamedataList = new Dictionary<string, string>();
	public Dictionary<string, _tagBuildInfo> buildinfoList = new Dictionary<string, _tagBuildInfo>();
	public Dictionary<string, BuildStatData> buildStatList = new Dictionary<string, BuildStatData>();
	public Dictionary<string, int> myzipBulidingList = new Dictionary<string, int>();
	/// <summary>
	/// Holds the removals by their row key; SetTreeDelete derives treeDeleteCount from it.
	/// </summary>
	public Dictionary<int, _tagTreeDelete> treeDeleteList = new Dictionary<int, _tagTreeDelete>();
	/// <summary>How many obstacles may be removed in all, by main building level.</summary>
	public Dictionary<int, int> treeDeleteCount = new Dictionary<int, int>();
	/// <summary>
	/// Experience by player level; SetPlayerExp reads both columns as integers.
	/// </summary>
	public Dictionary<int, int> playerExpList = new Dictionary<int, int>();

	public Dictionary<string, _tagCharInfo> charInfoList = new Dictionary<string, _tagCharInfo>();
	public Dictionary<string, charStat> charStatList = new Dictionary<string, charStat>();
	public Dictionary<string, _tagSolidierInfo> solidierInfoList = new Dictionary<string, _tagSolidierInfo>();
	public Dictionary<string, _tagSolidierStat> solidierStatList = new Dictionary<string, _tagSolidierStat>();
	public Dictionary<string, _tagPetInfo> petInfoList = new Dictionary<string, _tagPetInfo>();
	public Dictionary<string, petStat> petStatList = new Dictionary<string, petStat>();
	public Dictionary<string, scrollInfo> scrollInfoList = new Dictionary<string, scrollInfo>();
	public Dictionary<string, scrollStat> scrollStatList = new Dictionary<string, scrollStat>();
	public Dictionary<string, _tagItemInfo> itemInfoList = new Dictionary<string, _tagItemInfo>();

	public Dictionary<string, monsterInfo> monsterInfoList = new Dictionary<string, monsterInfo>();
	public Dictionary<string, _tagMonsterStat> monsterStatList = new Dictionary<string, _tagMonsterStat>();
	/// <summary>Monster name ("monster_x") to the number the stage files use for it.</summary>
	public Dictionary<string, string> monNumber = new Dictionary<string, string>();
	/// <summary>Chance of a monster's skill, by "name_skill".</summary>
	public Dictionary<string, float> monHaveList = new Dictionary<string, float>();
	/// <summary>
	/// Skill values by key, read as floats by SetMonsterSkillDB.
	/// </summary>
	public Dictionary<string, float> monSkillData = new Dictionary<string, float>();
	public Dictionary<string, _tagMonSkillText> monSkillTextList = new Dictionary<string, _tagMonSkillText>();

	/// <summary>
	/// Maps every RUNELIST value to its name; SetRuneEnumlist rebuilds it.
	/// </summary>
	public Dictionary<RUNELIST, string> runeenumlist = new Dictionary<RUNELIST, string>();
	public Dictionary<string, _tagRuneInfo> runeInfoList = new Dictionary<string, _tagRuneInfo>();
	public Dictionary<string, _tagRuneText> runeTextList = new Dictionary<string, _tagRuneText>();
	public Dictionary<string, int> runeSocketPriceList = new Dictionary<string, int>();
	public Dictionary<string, _tagRuneRemodelInfo> runeRemodelInfoList = new Dictionary<string, _tagRuneRemodelInfo>();
	public Dictionary<string, _tagRuneRemodelString> runeRemodelStringList = new Dictionary<string, _tagRuneRemodelString>();
	public Dictionary<string, _tagBookRuneInfo> bookRuneInfoList = new Dictionary<string, _tagBookRuneInfo>();

	public Dictionary<string, _tagShopPotion> shop_potionList = new Dictionary<string, _tagShopPotion>();
	public Dictionary<string, _tagShopDeco> shop_decolist = new Dictionary<string, _tagShopDeco>();
	public Dictionary<string, _tagShopInApp> shop_inappList = new Dictionary<string, _tagShopInApp>();
	public Dictionary<string, _tagRedsocksShop> redsocks_shop = new Dictionary<string, _tagRedsocksShop>();
	public Dictionary<int, _tagGoldCart> goldcartList = new Dictionary<int, _tagGoldCart>();

	public Dictionary<string, string> charnamelist = new Dictionary<string, string>();
	public Dictionary<string, _gameEvent> gameEventList = new Dictionary<string, _gameEvent>();
	/// <summary>
	/// Holds the gameEventList keys whose notice flag is set, in the order first seen and each only
	/// once.
	/// </summary>
	public List<string> gameNoticeList = new List<string>();
	/// <summary>
	/// SetEvent appends to this list without clearing it, so each call adds its rows after any
	/// already present.
	/// </summary>
	public List<_tagEvent> eventlist = new List<_tagEvent>();
	public Dictionary<string, _tagNewAttend> newattendlist = new Dictionary<string, _tagNewAttend>();
	public Dictionary<int, _tagAttend> attendList = new Dictionary<int, _tagAttend>();
	public List<_tagDogHelp> doghelpList = new List<_tagDogHelp>();

	public Dictionary<string, string> supportMissionTitleList = new Dictionary<string, string>();
	public Dictionary<string, string> supportMissionInfoList = new Dictionary<string, string>();
	public Dictionary<string, _tagMainMission> mainmissionList = new Dictionary<string, _tagMainMission>();
	public Dictionary<string, _tagDailyMission> dailymissionList = new Dictionary<string, _tagDailyMission>();

	public Dictionary<string, _tagGuildSkill> guildSkillList = new Dictionary<string, _tagGuildSkill>();
	public Dictionary<int, _tagGuildUpgrade> guildUpgradeList = new Dictionary<int, _tagGuildUpgrade>();
	/// <summary>How many tiers each guild skill tree has.</summary>
	public int guildskill_attack;
	public int guildskill_defence;
	public int guildskill_support;

	public Dictionary<string, _tagItemResult> itemResultList = new Dictionary<string, _tagItemResult>();
	public Dictionary<int, _tagStageScore> stageScoreList = new Dictionary<int, _tagStageScore>();
	/// <summary>The monsters of a stage by "stage_n", n counting from 0 to stageMetaNums[stage] - 1.</summary>
	public Dictionary<string, _tagStageMeta> stageMetaList = new Dictionary<string, _tagStageMeta>();
	/// <summary>
	/// For each stage, how many entries stageMetaList holds; StageMetaSet also uses this count as
	/// the next index.
	/// </summary>
	public Dictionary<int, int> stageMetaNums = new Dictionary<int, int>();
	/// <summary>The same for the daily stages, by "tema-stage_n".</summary>
	public Dictionary<string, _tagStageMeta> dailyMetaList = new Dictionary<string, _tagStageMeta>();
	/// <summary>
	/// The same count for dailyMetaList, keyed by the "tema-stage" text.
	/// </summary>
	public Dictionary<string, int> dailyMetaNums = new Dictionary<string, int>();
	public Dictionary<string, _tagGatePos> ingameGatePosList = new Dictionary<string, _tagGatePos>();
	public Dictionary<string, _tagHurdle> hurdleList = new Dictionary<string, _tagHurdle>();
	public Dictionary<string, _tagWeekStageInfo> weekStageInfo = new Dictionary<string, _tagWeekStageInfo>();
	public List<_tagWeekStage> weekStageList = new List<_tagWeekStage>();
	public Dictionary<string, _tagWeekStageName> weekStageNameList = new Dictionary<string, _tagWeekStageName>();

	public Dictionary<string, _tagInfinityStage> infinity_stagelist = new Dictionary<string, _tagInfinityStage>();
	public Dictionary<string, _tagInfinityMonster> infinity_monster = new Dictionary<string, _tagInfinityMonster>();
	public Dictionary<string, _tagInfinityHurdle> infinity_hurdle = new Dictionary<string, _tagInfinityHurdle>();
	public Dictionary<int, _tagInfinitySeed> infinity_seed = new Dictionary<int, _tagInfinitySeed>();
	public Dictionary<string, _tagInfinityShop> infinity_shop = new Dictionary<string, _tagInfinityShop>();

	/// <summary>A pig's speed for each stretch of the race, by "pattern_grade".</summary>
	public Dictionary<string, _tagPig> pigList = new Dictionary<string, _tagPig>();
	/// <summary>
	/// The words that SearchFilter masks, added by LoadFilterSet.
	/// </summary>
	List<string> filterList = new List<string>();
#endregion

#region Parsers
	public void SetRuneEnumlist()
	{
		// Clearing first means a repeated call rebuilds the map rather than adding to the old
		// contents.
		runeenumlist.Clear();
		foreach (RUNELIST rune in Enum.GetValues(typeof(RUNELIST))) {
			runeenumlist[rune] = rune.ToString();
		}
	}

	public void SetGameData(string text)
	{
		foreach (JObject row in Rows(text)) {
			// A later row with a key already seen overwrites the earlier value.
			gamedataList[row["key"].ToString()] = row["value"].ToString();
		}
	}

	public void SetBuildInfo(string text, string info)
	{
		// ReadTable runs first, so the dictionary already holds the rows when it is passed to
		// ReadInfoText.
		ReadTable(text, buildinfoList);
		ReadInfoText("buildInfo", info, buildinfoList);
	}

	public void SetBuildStat(string text) { ReadTable(text, buildStatList); }

	/// <summary>How many of a building the main building allows, by "building_myziplevel".</summary>
	public void SetMyzipBuilding(string text)
	{
		foreach (JObject row in Rows(text)) {
			// The key column stays text, while the count column goes through the JToken int cast.
			myzipBulidingList[row["key"].ToString()] = (int)row["count"];
		}
	}

	/// <summary>
	/// Rows are the removals in order (key 1, 2 ...). The allowance at a main building level is
	/// the number of removals whose myziplevel it has reached, up to the highest level listed.
	/// </summary>
	public void SetTreeDelete(string text)
	{
		ReadTable(text, treeDeleteList);
		// Max over an empty table throws InvalidOperationException, so this method needs at least
		// one row.
		int maxlevel = treeDeleteList.Values.Max(t => t.myziplevel);
		for (int level = 0; level <= maxlevel; level++) {
			// Example: myziplevels 1, 1 and 3 give counts 0, 2, 2 and 3 for levels 0 to 3; levels
			// above 3 get no entry.
			treeDeleteCount[level] = treeDeleteList.Values.Count(t => t.myziplevel <= level);
		}
	}

	public void SetPlayerExp(string text)
	{
		foreach (JObject row in Rows(text)) {
			// The key column is cast to int here, so it must hold whole numbers.
			playerExpList[(int)row["key"]] = (int)row["exp"];
		}
	}

	public void SetCharInfo(string text, string info)
	{
		ReadTable(text, charInfoList);
		ReadInfoText("charInfo", info, charInfoList);
	}

	public void SetCharStat(string text) { ReadTable(text, charStatList); }

	public void SetSolidierInfo(string text, string info)
	{
		ReadTable(text, solidierInfoList);
		ReadInfoText("solidierInfo", info, solidierInfoList);
	}

	public void SetSolidierStat(string text) { ReadTable(text, solidierStatList); }

	public void SetSolidierSkill(string text) { }

	public void SetPetInfo(string text, string info)
	{
		ReadTable(text, petInfoList);
		ReadInfoText("petInfo", info, petInfoList);
	}

	public void SetPetStat(string text) { ReadTable(text, petStatList); }

	public void SetScrollInfo(string text, string info)
	{
		ReadTable(text, scrollInfoList);
		ReadInfoText("scrollInfo", info, scrollInfoList);
	}

	public void SetScrollStat(string text) { ReadTable(text, scrollStatList); }

	public void SetItemInfo(string text)
	{
		ReadTable(text, itemInfoList);
		ReadInfoText("itemInfo", text, itemInfoList);
	}

	public void SetMonsterInfo(string text, string info)
	{
		ReadTable(text, monsterInfoList);
		ReadInfoText("monsterInfo", info, monsterInfoList);
	}

	public void MonsterStatData(string text) { ReadTable(text, monsterStatList); }

	public void LoadMonsterNumber(string text)
	{
		foreach (JObject row in Rows(text)) {
			// Both columns are kept as text, so FindMonsterName compares numbers as strings, and
			// "7" and "07" do not match.
			monNumber[row["key"].ToString()] = row["number"].ToString();
		}
	}

	/// <summary>The monster name that a stage file's number stands for.</summary>
	public string FindMonsterName(string number)
	{
		// A linear search over the values. If two names share a number, the first in dictionary
		// order wins; with no match the result is string.Empty.
		foreach (KeyValuePair<string, string> kv in monNumber) {
			if (kv.Value == number) return kv.Key;
		}
		return string.Empty;
	}

	public void SetMonsterHaveSkill(string text)
	{
		foreach (JObject row in Rows(text)) {
			// Keyed by "name_skill" as monHaveList describes; a repeated key keeps the last row's
			// value.
			monHaveList[row["key"].ToString()] = (float)row["value"];
		}
	}

	public void SetMonsterSkillDB(string text)
	{
		foreach (JObject row in Rows(text)) {
			monSkillData[row["key"].ToString()] = (float)row["value"];
		}
	}

	public void SetMonsterSkillText(string text) { ReadTable(text, monSkillTextList); }

	public void SetRuneInfo(string text, string info)
	{
		ReadTable(text, runeInfoList);
		ReadInfoText("runeInfo", info, runeInfoList);
	}

	public void SetRuneText(string text) { ReadTable(text, runeTextList); }

	public void SetRuneSocketPrice(string text)
	{
		foreach (JObject row in Rows(text)) {
			// Prices by key, read as integers; a repeated key keeps the last row.
			runeSocketPriceList[row["key"].ToString()] = (int)row["price"];
		}
	}

	/// <summary>Keys are "socketstat|n": the stat's runeRemodelStringList key before the '|'.</summary>
	public void SetRuneRemodelInfo(string text) { ReadTable(text, runeRemodelInfoList); }

	public void SetRuneRemodelString(string text) { ReadTable(text, runeRemodelStringList); }

	/// <summary>The rune book's sets, keyed "0", "1" ...: each set's runes are "solidier_runename_grade"
	/// ("x" for any grade, "x" alone for no rune).</summary>
	public void SetBookRune(string text) { ReadTable(text, bookRuneInfoList); }

	public void SetShopPotion(string text, string info)
	{
		ReadTable(text, shop_potionList);
		ReadInfoText("shopPotion", info, shop_potionList);
	}

	public void SetShopDeco(string text) { ReadTable(text, shop_decolist); }

	public void SetShopInApp(string text) { ReadTable(text, shop_inappList); }

	public void SetRedSocksShop(string text) { ReadTable(text, redsocks_shop); }

	public void SetGoldCart(string text) { ReadTable(text, goldcartList); }

	public void SetCharName(string text)
	{
		foreach (JObject row in Rows(text)) {
			// A later row with the same key overwrites the earlier name.
			charnamelist[row["key"].ToString()] = row["name"].ToString();
		}
	}

	/// <summary>Events by name with their running window; the notices among them also go to gameNoticeList.</summary>
	public void SetEventList(string text)
	{
		// The events are read in first, so the loop below sees every row of this text.
		ReadTable(text, gameEventList);
		foreach (KeyValuePair<string, _gameEvent> evt in gameEventList) {
			// The Contains check keeps each event name in gameNoticeList only once, however many
			// times this runs.
			if (evt.Value.notice && !gameNoticeList.Contains(evt.Key)) {
				gameNoticeList.Add(evt.Key);
			}
		}
	}

	public void SetEvent(string text)
	{
		foreach (JObject row in Rows(text)) {
			// Rows are appended in table order, one _tagEvent each.
			eventlist.Add(new _tagEvent(row["eventurl"].ToString(), row["linktype"].ToString(), row["linkurl"].ToString()));
		}
	}

	public void SetNewAttend(string text) { ReadTable(text, newattendlist); }

	public void SetAttend(string text) { ReadTable(text, attendList); }

	public void SetDogHelp(string text)
	{
		foreach (JObject row in Rows(text)) {
			// Rows are appended in table order and carry no key, so doghelpList is read by
			// position.
			doghelpList.Add(row.ToObject<_tagDogHelp>());
		}
	}

	public void SetBossPage(string text) { }

	public void SetItemDrop(string text) { }

	/// <summary>Titles of the support missions by "tema_questkind_titlenum".</summary>
	public void SetSupportMissionTitle(string text)
	{
		foreach (JObject row in Rows(text)) {
			supportMissionTitleList[row["key"].ToString()] = row["text"].ToString();
		}
	}

	/// <summary>Texts of the support missions by "tema_questkind_questindex"; "O" stands for the count done.</summary>
	public void SetSupportMissionInfo(string text)
	{
		foreach (JObject row in Rows(text)) {
			supportMissionInfoList[row["key"].ToString()] = row["text"].ToString();
		}
	}

	public void SetMainMission(string text) { ReadTable(text, mainmissionList); }

	/// <summary>Title, hint, info and term texts of the main missions.</summary>
	public void SetMainMissionText(string text)
	{
		ReadInfoText<_tagMainMission>("mainmission", text, null);
	}

	public void SetDailyMission(string text)
	{
		ReadTable(text, dailymissionList);
		ReadInfoText("dailymission", text, dailymissionList);
	}

	/// <summary>Rows are keyed "tree_tier", tiers counting from 1.</summary>
	public void SetGuildSkill(string text, string info)
	{
		ReadTable(text, guildSkillList);
		ReadInfoText("guildSkill", info, guildSkillList);
		// A row counts toward a tree only if its type is exactly "attack", "defence" or "support".
		// With keys "tree_tier" and tiers numbered 1 to n without gaps, the count equals the
		// highest tier.
		guildskill_attack = guildSkillList.Values.Count(s => s.type == "attack");
		guildskill_defence = guildSkillList.Values.Count(s => s.type == "defence");
		guildskill_support = guildSkillList.Values.Count(s => s.type == "support");
	}

	/// <summary>
	/// The skill's whole effect for the points the player's guild put into it: value at
	/// maxpoint, in proportion below. 0 when it holds no points.
	/// </summary>
	public float FindGuileSkillValue(string skillname)
	{
		// Returns 0 before any lookup when the player's guild has no entry for the skill.
		if (!SaveLoadManager.Instance.myGuildSkill.ContainsKey(skillname)) return 0f;
		foreach (_tagGuildSkill skill in guildSkillList.Values) {
			if (skill.skillname == skillname) {
				// Example: value 0.3, maxpoint 10 and 4 points give 0.3 * (4 / 10) = 0.12. The
				// float casts stop 4 / 10 from being truncated to 0 as integer division would.
				return skill.value * ((float)SaveLoadManager.Instance.myGuildSkill[skillname] / (float)skill.maxpoint);
			}
		}
		// Reached when the guild has points in the skill but no row carries that skillname.
		return 0f;
	}

	public void SetGuildUpgrade(string text) { ReadTable(text, guildUpgradeList); }

	public void SetItemResult(string text) { ReadTable(text, itemResultList); }

	public void SetStageScore(string text) { ReadTable(text, stageScoreList); }

	/// <summary>Rows name a stage (its number over all themes) and one of its monsters.</summary>
	public void StageMetaSet(string text)
	{
		foreach (JObject row in Rows(text)) {
			// stageMetaNums[stage] is both the number of entries so far and the index for the next
			// one.
			int stage = (int)row["stage"];
			if (!stageMetaNums.ContainsKey(stage)) stageMetaNums.Add(stage, 0);
			// Example: rows for stages 3, 3 and 5 give keys "3_0", "3_1" and "5_0", with counts 3
			// → 2 and 5 → 1. The counts are not reset, so a second call continues numbering from
			// the first.
			stageMetaList[stage + "_" + stageMetaNums[stage]] = row.ToObject<_tagStageMeta>();
			stageMetaNums[stage]++;
		}
	}

	/// <summary>The same for the daily stages, named "tema-stage".</summary>
	public void DailyMetaSet(string text)
	{
		foreach (JObject row in Rows(text)) {
			// The stage stays text, so a stage "2-7" gives keys "2-7_0", "2-7_1" and so on.
			string stage = row["stage"].ToString();
			if (!dailyMetaNums.ContainsKey(stage)) dailyMetaNums.Add(stage, 0);
			dailyMetaList[stage + "_" + dailyMetaNums[stage]] = row.ToObject<_tagStageMeta>();
			dailyMetaNums[stage]++;
		}
	}

	/// <summary>The gates of a stage by "stage_lane", lanes 0 to 3.</summary>
	public void SetIngameGate(string text) { ReadTable(text, ingameGatePosList); }

	public void SetWeekInfo(string text) { ReadTable(text, weekStageInfo); }

	public void SetWeekList(string text)
	{
		foreach (JObject row in Rows(text)) {
			// Rows are appended in table order and are read by position; a repeated call adds them
			// again.
			weekStageList.Add(row.ToObject<_tagWeekStage>());
		}
	}

	public void SetWeekNameList(string text) { ReadTable(text, weekStageNameList); }

	/// <summary>Keys are "stage_type".</summary>
	public void SetInfinityStage(string text) { ReadTable(text, infinity_stagelist); }

	public void SetInfinityMonster(string text) { ReadTable(text, infinity_monster); }

	public void SetInfinityHurdle(string text) { ReadTable(text, infinity_hurdle); }

	public void SetInfinitySeed(string text) { ReadTable(text, infinity_seed); }

	public void SetInfinityShop(string text) { ReadTable(text, infinity_shop); }

	/// <summary>One race pattern: a row of ten speeds for each grade.</summary>
	public void SetPigPlayer(int pattern, string text)
	{
		foreach (JObject row in Rows(text)) {
			// row["key"] joins as its text, so pattern 2 with key "3" is stored as "2_3".
			pigList[pattern + "_" + row["key"]] = row.ToObject<_tagPig>();
		}
	}

	public void LoadFilterSet(string text)
	{
		foreach (JObject row in Rows(text)) {
			// Words are added as listed, and duplicates are kept.
			filterList.Add(row["word"].ToString());
		}
	}

	/// <summary>The text with every filtered word masked by as many '*'.</summary>
	public string SearchFilter(string text)
	{
		// With an empty filterList the text comes back unchanged; each word is searched in the
		// text already masked by the words before it.
		foreach (string word in filterList) {
			// OrdinalIgnoreCase matches without culture rules, so "BAD" and "bad" are both masked.
			int at = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
			// The length check stops an empty word, which IndexOf finds at every position, from
			// looping forever.
			while (word.Length > 0 && at >= 0) {
				// The mask is as long as the match, so later positions stay valid and the search
				// resumes just past it. Example: the filter "bad" turns "Bad badge" into "***
				// ***ge".
				text = text.Substring(0, at) + new string('*', word.Length) + text.Substring(at + word.Length);
				at = text.IndexOf(word, at + word.Length, StringComparison.OrdinalIgnoreCase);
			}
		}
		return text;
	}

	/// <summary>The localized name of a deco buff kind.</summary>
	public string GetDecoBuffTypeStr(string bufftype)
	{
		// The first deco whose bufftype matches supplies the title; with no match the bufftype
		// string itself is returned.
		foreach (_tagShopDeco deco in shop_decolist.Values) {
			if (deco.bufftype == bufftype) return deco.bufftitle;
		}
		return bufftype;
	}

	/// <summary>A deco's buff as "name +15%", on two lines with isNewLine.</summary>
	public string GetDecoStr(string deco, string bufftype, float buffvalue, bool isNewLine)
	{
		// A deco stored under its own key uses its bufftitle; otherwise the title is looked up by
		// buff kind.
		string title = shop_decolist.ContainsKey(deco) ? shop_decolist[deco].bufftitle : GetDecoBuffTypeStr(bufftype);
		// buffvalue is a fraction: 0.25 shows "+25%" and 0.125 shows "+12.5%". The number uses
		// float's default formatting, so the decimal separator follows the current culture.
		return title + (isNewLine ? "\n" : " ") + "+" + (buffvalue * 100f) + "%";
	}
#endregion
}
