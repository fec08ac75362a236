/*
 * Drives the AI battle menu screen: it loads an opponent list, a ranking list and a battle-record
 * list from the server, builds one row per entry from a prefab, and stores per-row opponent data
 * in _tagAIUser values keyed by the row's GameObject name. Rows from the list endpoints carry only
 * partial data and are marked with level -1; a click or a battle start then fetches the full
 * record through LoadUserInfo before reading it. SetFriendInfo writes shared scratch fields that
 * the _tagAIUser constructor calls read right after, so the two must stay paired. StartInit must
 * run before Init, which loads the player's own ranking once and then opens the opponent tab.
 * Starting a battle copies the chosen opponent into CommonValue, shows the booster popup and asks
 * the server before loading the Game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// UI controller whose inspector fields are wired in the scene. Row buttons send messages back to
/// this component by method name, so many private methods here are entry points even though nothing
/// in this class calls them.
/// </summary>
public class AiBattle : MonoBehaviour
{
	/// <summary>
	/// Overwritten by StartInit with the manager passed in, so the inspector value only matters
	/// until then.
	/// </summary>
	public MenuManager menuMng;

	/// <summary>
	/// Three tab sprites indexed 0 for the opponent list, 1 for the ranking and 2 for the battle
	/// records, in the same order ChangeMenu uses.
	/// </summary>
	public UISprite[] out_menu;

	public GameObject root_list_user;
	public GameObject root_list_rank;
	public GameObject root_list_battle;

	/// <summary>
	/// Indexed by the state constants, so it needs at least three entries; ChangeMenu switches off
	/// the entry for the old state and switches on the one for the new state.
	/// </summary>
	public GameObject[] rootback;

	public GameObject popup_booster;
	public UILabel label_boosterinfo_attack;
	public UILabel label_boosterinfo_shield;
	public UILabel label_boosterprice_attack;
	public UILabel label_boosterprice_shield;
	public GameObject check_booster_attack;
	public GameObject check_booster_shield;

	public GameObject myRankObj;
	public GameObject btn_result;

	public GameObject inner_pet;
	/// <summary>
	/// Slot 0 shows pet0 and slot 1 shows pet1 of the selected opponent in ClickFriend.
	/// </summary>
	public UISprite[] friendpet_img = new UISprite[2];
	public UILabel[] friendpet_label = new UILabel[2];

	/// <summary>
	/// Eight entries whose indices line up with the soldier slots of _tagAIUser.solcount;
	/// ClickFriend writes each count into the label of the same index.
	/// </summary>
	public UISprite[] solidier_img = new UISprite[8];
	public UILabel[] solidier_label = new UILabel[8];

	public GameObject inner_myscore;
	public GameObject inner_result;
	public GameObject inner_result_join;
	public GameObject inner_result_rank;

	public UISprite btn_user_score;
	public UISprite btn_user_result;

	public UISprite btn_result_rank;
	public UISprite btn_result_join;

	public UISprite btn_score_bring;
	public UISprite btn_score_solidier;

	public UISprite btn_rank_score;
	public UISprite btn_rank_result;

	public UISprite btn_battle_attack;
	public UISprite btn_battle_shield;
	public UISprite btn_battle_score;

	public UILabel label_smalltitle;
	public UILabel label_status;

	public UILabel label_refreshtime;

	public UILabel myscore_allattack;
	public UILabel myscore_allshield;
	public UILabel myscore_score;
	public UILabel myscore_rank;

	public UILabel myscore_attack;
	public UILabel myscore_shield;
	public UILabel myscore_all;

	public UILabel myscore_nowjoin;
	public UILabel myscore_dailycount;
	public UILabel myscore_dailytime;

	public GameObject battlelist_sort_icon;
	public UILabel battlelist_sort_label;

	/// <summary>
	/// Sorted copy of battlerecordlist, rebuilt on every SetBattlelistSort call and enumerated
	/// right after it is built to lay out the rows.
	/// </summary>
	private Dictionary<int, _tagBattleRecordList> tempSortList = new Dictionary<int, _tagBattleRecordList>();

	/// <summary>
	/// Keyed by opponent uid, which is also the name given to each row GameObject, so click
	/// handlers find an entry through the clicked object's name.
	/// </summary>
	private Dictionary<string, _tagAIUser> userList = new Dictionary<string, _tagAIUser>();
	/// <summary>
	/// Same keying as userList, filled from the ranking response.
	/// </summary>
	private Dictionary<string, _tagAIUser> rankerList = new Dictionary<string, _tagAIUser>();
	/// <summary>
	/// Keyed by "battleuid_index", the same text used as the row GameObject name, so one opponent
	/// can appear in several rows without a duplicate key.
	/// </summary>
	private Dictionary<string, _tagAIUser> battleList = new Dictionary<string, _tagAIUser>();
	/// <summary>
	/// Keyed by the row index assigned in LoadBattleList; the key is also the suffix of the
	/// matching row name.
	/// </summary>
	private Dictionary<int, _tagBattleRecordList> battlerecordlist = new Dictionary<int, _tagBattleRecordList>();

	/// <summary>
	/// Snapshot of one opponent. A level of -1 marks an entry built from list data only, which
	/// ClickFriend and StartAI replace via LoadUserInfo before use. Every array has eight slots,
	/// one per soldier type.
	/// </summary>
	public struct _tagAIUser
	{
		public int level;

		public string nickname;

		public string pet0;
		public string pet1;

		public string select_char;

		public int pet0level;
		public int pet1level;

		public int charlevel;

		/// <summary>
		/// Parallel per-soldier arrays: the same index refers to the same soldier slot in solcount,
		/// sollevel and every rune, socket and value array.
		/// </summary>
		public int[] solcount;
		public int[] sollevel;
		public string[] rune1;
		public string[] rune1_socket1;
		public string[] rune1_socket2;
		public float[] rune1_value1;
		public float[] rune1_value2;
		public string[] rune2;
		public string[] rune2_socket1;
		public string[] rune2_socket2;
		public float[] rune2_value1;
		public float[] rune2_value2;

		/// <summary>
		/// "attack" or "shield" for battle-record entries, compared against battleState to filter
		/// rows; empty for other lists unless LoadUserInfo sets it.
		/// </summary>
		public string attacktype;

		public int supply;

		/// <summary>
		/// Each of the eight soldier strings is either the empty string, which fills a fixed slot
		/// with zero counts and "x" markers, or a pipe-separated record that Setting parses into
		/// the slot returned by CommonValue.GetSolidierNum. Only the exact empty string takes the
		/// placeholder path; a non-empty default such as the all-zero record built by SetFriendInfo
		/// still goes through Setting.
		/// </summary>
		public _tagAIUser (string _nickname, int _level, string _char, int _charlevel, int _supply, string _pet0, string _pet1, int _petlv0, int _petlv1, string _shieldelemental, string _goblinwarrior, string _skeletonarcher, string _goblinbig, string _gabbywarrior, string _goblinmagic, string _mummybig, string _reapermagic, string _attacktype = "")
		{
			level = _level;
			charlevel = _charlevel;
			select_char = _char;
			nickname = _nickname;

			supply = _supply;

			pet0 = _pet0;
			pet1 = _pet1;
			pet0level = _petlv0;
			pet1level = _petlv1;

			attacktype = _attacktype;

			// All arrays are allocated before the first Setting call because Setting writes into
			// them, and C# requires every struct field to be assigned before an instance method
			// can be called from the constructor.
			solcount = new int[8];
			rune1 = new string[8];
			rune1_socket1 = new string[8];
			rune1_socket2 = new string[8];
			rune1_value1 = new float[8];
			rune1_value2 = new float[8];
			rune2 = new string[8];
			rune2_socket1 = new string[8];
			rune2_socket2 = new string[8];
			rune2_value1 = new float[8];
			rune2_value2 = new float[8];

			sollevel = new int[8];

			// Empty input leaves slot 0 with count and level 0, "x" in every rune and socket field
			// and 0f values.
			if(_shieldelemental == string.Empty)
			{
				solcount[0] = 0;
				sollevel[0] = 0;
				rune1[0] = "x";
				rune2[0] = "x";

				rune1_socket1[0] = "x";
				rune1_socket2[0] = "x";
				rune1_value1[0] = 0f;
				rune1_value2[0] = 0f;
				rune2_socket1[0] = "x";
				rune2_socket2[0] = "x";
				rune2_value1[0] = 0f;
				rune2_value2[0] = 0f;
			}
			else
			{
				// For a non-empty string the slot index comes from the name lookup, not from the
				// fixed index the empty path uses.
				int solnum = CommonValue.Instance.GetSolidierNum("shieldelemental");
				Setting(_shieldelemental, solnum);
			}

			// The remaining seven blocks repeat this pattern, each with its own fixed index on the
			// empty path and its own name lookup otherwise.
			if(_goblinwarrior == string.Empty)
			{
				solcount[1] = 0;
				sollevel[1] = 0;
				rune1[1] = "x";
				rune2[1] = "x";

				rune1_socket1[1] = "x";
				rune1_socket2[1] = "x";
				rune1_value1[1] = 0f;
				rune1_value2[1] = 0f;
				rune2_socket1[1] = "x";
				rune2_socket2[1] = "x";
				rune2_value1[1] = 0f;
				rune2_value2[1] = 0f;
			}
			else
			{
				int solnum = CommonValue.Instance.GetSolidierNum("goblinwarrior");
				Setting(_goblinwarrior, solnum);
			}

			if(_skeletonarcher == string.Empty)
			{
				solcount[2] = 0;
				sollevel[2] = 0;
				rune1[2] = "x";
				rune2[2] = "x";

				rune1_socket1[2] = "x";
				rune1_socket2[2] = "x";
				rune1_value1[2] = 0f;
				rune1_value2[2] = 0f;
				rune2_socket1[2] = "x";
				rune2_socket2[2] = "x";
				rune2_value1[2] = 0f;
				rune2_value2[2] = 0f;
			}
			else
			{
				int solnum = CommonValue.Instance.GetSolidierNum("skeletonarcher");
				Setting(_skeletonarcher, solnum);
			}

			if(_goblinbig == string.Empty)
			{
				solcount[3] = 0;
				sollevel[3] = 0;
				rune1[3] = "x";
				rune2[3] = "x";

				rune1_socket1[3] = "x";
				rune1_socket2[3] = "x";
				rune1_value1[3] = 0f;
				rune1_value2[3] = 0f;
				rune2_socket1[3] = "x";
				rune2_socket2[3] = "x";
				rune2_value1[3] = 0f;
				rune2_value2[3] = 0f;
			}
			else
			{
				int solnum = CommonValue.Instance.GetSolidierNum("goblinbig");
				Setting(_goblinbig, solnum);
			}

			if(_gabbywarrior == string.Empty)
			{
				solcount[4] = 0;
				sollevel[4] = 0;
				rune1[4] = "x";
				rune2[4] = "x";

				rune1_socket1[4] = "x";
				rune1_socket2[4] = "x";
				rune1_value1[4] = 0f;
				rune1_value2[4] = 0f;
				rune2_socket1[4] = "x";
				rune2_socket2[4] = "x";
				rune2_value1[4] = 0f;
				rune2_value2[4] = 0f;
			}
			else
			{
				int solnum = CommonValue.Instance.GetSolidierNum("gabbywarrior");
				Setting(_gabbywarrior, solnum);
			}

			if(_goblinmagic == string.Empty)
			{
				solcount[5] = 0;
				sollevel[5] = 0;
				rune1[5] = "x";
				rune2[5] = "x";

				rune1_socket1[5] = "x";
				rune1_socket2[5] = "x";
				rune1_value1[5] = 0f;
				rune1_value2[5] = 0f;
				rune2_socket1[5] = "x";
				rune2_socket2[5] = "x";
				rune2_value1[5] = 0f;
				rune2_value2[5] = 0f;
			}
			else
			{
				int solnum = CommonValue.Instance.GetSolidierNum("goblinmagic");
				Setting(_goblinmagic, solnum);
			}

			if(_mummybig == string.Empty)
			{
				solcount[6] = 0;
				sollevel[6] = 0;
				rune1[6] = "x";
				rune2[6] = "x";

				rune1_socket1[6] = "x";
				rune1_socket2[6] = "x";
				rune1_value1[6] = 0f;
				rune1_value2[6] = 0f;
				rune2_socket1[6] = "x";
				rune2_socket2[6] = "x";
				rune2_value1[6] = 0f;
				rune2_value2[6] = 0f;
			}
			else
			{
				int solnum = CommonValue.Instance.GetSolidierNum("mummybig");
				Setting(_mummybig, solnum);
			}

			if(_reapermagic == string.Empty)
			{
				solcount[7] = 0;
				sollevel[7] = 0;
				rune1[7] = "x";
				rune2[7] = "x";

				rune1_socket1[7] = "x";
				rune1_socket2[7] = "x";
				rune1_value1[7] = 0f;
				rune1_value2[7] = 0f;
				rune2_socket1[7] = "x";
				rune2_socket2[7] = "x";
				rune2_value1[7] = 0f;
				rune2_value2[7] = 0f;
			}
			else
			{
				int solnum = CommonValue.Instance.GetSolidierNum("reapermagic");
				Setting(_reapermagic, solnum);
			}
		}

		/// <summary>
		/// Parses one soldier record of twelve '|' separated fields in the order level, count,
		/// rune1, rune1 socket1, rune1 value1, rune1 socket2, rune1 value2, rune2, rune2 socket1,
		/// rune2 value1, rune2 socket2, rune2 value2. For example "3|12|r|s#2|0.5|x|0|..." gives
		/// sollevel 3, solcount 12, rune1 "r", rune1_socket1 "s" and rune1_value1 0.5.
		/// </summary>
		void Setting(string _str, int solnum)
		{
			// The input needs at least twelve fields; fewer makes the indexing below throw, and
			// the count and level fields must be integers for int.Parse.
			string[] solarr = _str.Split('|');

			// Field 1 is the count and field 0 the level, the reverse of the order in which the
			// arrays are named here.
			solcount[solnum] = int.Parse(solarr[1]);
			sollevel[solnum] = int.Parse(solarr[0]);
			rune1[solnum] = solarr[2];

			if(!CommonValue.isStringNull(solarr[3]))
			{
				// Only the text before the first '#' is kept, so "s#2" stores "s"; a field with no
				// '#' is stored whole.
				rune1_socket1[solnum] = solarr[3].Split('#')[0];
			}
			else
			{
				rune1_socket1[solnum] = "x";
			}

			// Empty value fields become 0f instead of going to float.Parse.
			if(!CommonValue.isStringNull(solarr[4]))
			{
				// float.Parse uses the invariant culture, so the decimal separator is always a dot.
				rune1_value1[solnum] = float.Parse(solarr[4], System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				rune1_value1[solnum] = 0f;
			}

			if(!CommonValue.isStringNull(solarr[5]))
			{
				rune1_socket2[solnum] = solarr[5].Split('#')[0];
			}
			else
			{
				rune1_socket2[solnum] = "x";
			}

			if(!CommonValue.isStringNull(solarr[6]))
			{
				rune1_value2[solnum] = float.Parse(solarr[6], System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				rune1_value2[solnum] = 0f;
			}

			// Both rune names are stored as given, with no empty check, unlike the socket and
			// value fields.
			rune2[solnum] = solarr[7];

			if(!CommonValue.isStringNull(solarr[8]))
			{
				rune2_socket1[solnum] = solarr[8].Split('#')[0];
			}
			else
			{
				rune2_socket1[solnum] = "x";
			}

			if(!CommonValue.isStringNull(solarr[9]))
			{
				rune2_value1[solnum] = float.Parse(solarr[9], System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				rune2_value1[solnum] = 0f;
			}

			if(!CommonValue.isStringNull(solarr[10]))
			{
				rune2_socket2[solnum] = solarr[10].Split('#')[0];
			}
			else
			{
				rune2_socket2[solnum] = "x";
			}

			if(!CommonValue.isStringNull(solarr[11]))
			{
				rune2_value2[solnum] = float.Parse(solarr[11], System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				rune2_value2[solnum] = 0f;
			}
		}
	}

	/// <summary>
	/// One battle-record row: its uid, its time text and whether it was an attack or a shield
	/// battle, used for sorting and tab filtering.
	/// </summary>
	public struct _tagBattleRecordList
	{
		/// <summary>
		/// Kept as text and sorted as text, so it orders chronologically only when the server's
		/// format sorts that way as a string.
		/// </summary>
		public string battletime;
		public string battleuid;
		public string attacktype;

		public _tagBattleRecordList (string _battleuid, string _battletime, string _attacktype)
		{
			battleuid = _battleuid;
			battletime = _battletime;
			attacktype = _attacktype;
		}
	}

	/// <summary>
	/// One of USERLIST, RANK or BATTLELIST; also used as the index into rootback.
	/// </summary>
	private int state;
	/// <summary>
	/// 0 shows newest first (descending battletime) and 1 shows oldest first; ClickBattleSortType
	/// flips it.
	/// </summary>
	private int battlelist_sort_state;

	private const int USERLIST = 0;
	private const int RANK = 1;
	private const int BATTLELIST = 2;

	private GameObject prefab_userlist;
	private GameObject prefab_rank;
	private GameObject prefab_battlelist;

	private const int SHIELDELEMENTAL = 0;
	private const int GOBLINWARRIOR = 1;
	private const int SKELETONARCHER = 2;
	private const int GOBLINBIG = 3;
	private const int GABBYWARRIOR = 4;
	private const int GOBLINMAGIC = 5;
	private const int MUMMYBIG = 6;
	private const int REAPERMAGIC = 7;

	/// <summary>
	/// Set from the saved "ai_usertime" in GetMyRanking or from a clicked refresh response; the
	/// countdown and the free-or-paid refresh choice are measured from it.
	/// </summary>
	private DateTime lastRefreshTime;

	private int myRanking;
	/// <summary>
	/// Set once GetMyRanking has finished inside Init and never cleared here, so the ranking
	/// request runs only on the first Init of this component.
	/// </summary>
	private bool loadMyRanking;

	/// <summary>
	/// Set on the first Init and cleared by Close, so AddPopup runs once per opening of the panel.
	/// </summary>
	private bool isFirst;

	/// <summary>
	/// Must run before Init: it loads the three row prefabs, resets the score labels to zero and
	/// reads the refresh period into maxrefreshtime, which CheckRefreshTime needs.
	/// </summary>
	public void StartInit (MenuManager _menuMng)
	{
		menuMng = _menuMng;

		prefab_userlist = Resources.Load ("UI/aibattle_userlist") as GameObject;
		prefab_rank = Resources.Load ("UI/aibattle_ranklist") as GameObject;
		prefab_battlelist = Resources.Load ("UI/aibattle_battlelist") as GameObject;

		// The reward button starts disabled; GetMyRanking enables it only when a reward count is
		// present.
		btn_result.GetComponent<UISprite>().spriteName = "btn_small_off";
		btn_result.GetComponent<BoxCollider>().enabled = false;

		myscore_allattack.text = "0" + Language.Instance.GetText(163);
		myscore_allshield.text = "0" + Language.Instance.GetText(163);
		myscore_score.text = "0" + Language.Instance.GetText(164);

		// The three parts are attempts, wins and losses, matching the counts GetMyRanking writes
		// into these same labels later.
		myscore_attack.text = "0" + Language.Instance.GetText(158) + " " + "0" + Language.Instance.GetText(13) + " " + "0" + Language.Instance.GetText(14);
		myscore_attack.MakePixelPerfect();
		myscore_shield.text = "0" + Language.Instance.GetText(158) + " " + "0" + Language.Instance.GetText(13) + " " + "0" + Language.Instance.GetText(14);
		myscore_shield.MakePixelPerfect();
		myscore_all.text = "0" + Language.Instance.GetText(158) + " " + "0" + Language.Instance.GetText(13) + " " + "0" + Language.Instance.GetText(14);
		myscore_all.MakePixelPerfect();

		myscore_nowjoin.text = string.Empty;

		transform.localPosition = Vector3.zero;

		// int.Parse throws if the "aibattle_refresh" entry is missing or not a whole number; the
		// value is used as seconds in CheckRefreshTime.
		maxrefreshtime = int.Parse(DataBase.Instance.gamedataList["aibattle_refresh"]);
	}

	/// <summary>
	/// Sends the player's uid to claim results; a success reply of the form "a|b" is shown in the
	/// result popup with its two parts on separate lines, and the reward button is disabled again.
	/// </summary>
	IEnumerator GetMyAIResult()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);

		// The callback runs when BackGround finishes the request: iserror covers transport
		// failure, while the literal text "error" is the server's own failure reply.
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("AIPRESENT", 0);
				}
				else
				{
					// This local tempstr hides the field of the same name; the reply must contain
					// at least one '|' or tempstr[1] throws.
					string[] tempstr = wwwtext.Split('|');
					btn_result.GetComponent<UISprite>().spriteName = "btn_small_off";
					btn_result.GetComponent<BoxCollider>().enabled = false;
					menuMng.popup_result.GetComponent<ResultPopup>().Init(Language.Instance.GetText(169) + " " + tempstr[0] + "\n" + Language.Instance.GetText(452) + " " + tempstr[1]);
				}

			}
			else
			{
				BackGround.Instance.OpenErrorPopup("AIPRESENT", 1);
			}

			return;
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "AI/getMyAIResult.php", "ai_getmyairesult", sv));
	}

	/// <summary>
	/// Fetches the player's rank and stats; the reply is "rank|json", where the JSON is a flat
	/// object of string values copied into save data and then shown in the score labels and the
	/// player's own rank row.
	/// </summary>
	IEnumerator GetMyRanking()
	{
		WWWForm form = new WWWForm();
		form.AddField("useruid", DataBase.Instance.uid);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("AIMYRANK", 0);
				}
				else
				{
					// Splits on every '|', so the JSON part must contain no '|' or arr[1] would
					// hold only a fragment of it.
					arr = wwwtext.Split('|');

					myRanking = int.Parse(arr[0]);

					// Every key read below must be present in this object; the dictionary indexer
					// throws for an absent key.
					Dictionary<string, string> obj = JsonConvert.DeserializeObject<Dictionary<string, string>>(arr[1]);

					SaveLoadManager.Instance.SetSaveData("ai_battlescore", obj["ai_battlescore"]);

					SaveLoadManager.Instance.SetSaveData("ai_count", obj["ai_count"]);
					SaveLoadManager.Instance.SetSaveData("ai_counttime", obj["ai_counttime"]);

					SaveLoadManager.Instance.SetSaveData("ai_result_rank_count", obj["ai_result_rank_count"]);
					SaveLoadManager.Instance.SetSaveData("ai_result_join_count", obj["ai_result_join_count"]);
					SaveLoadManager.Instance.SetSaveData("ai_result_rank_price", obj["ai_result_rank_price"]);
					SaveLoadManager.Instance.SetSaveData("ai_result_join_price", obj["ai_result_join_price"]);

					SaveLoadManager.Instance.SetSaveData("ai_attackcount", obj["ai_attackcount"]);
					SaveLoadManager.Instance.SetSaveData("ai_shieldcount", obj["ai_shieldcount"]);
					SaveLoadManager.Instance.SetSaveData("ai_battlescore", obj["ai_battlescore"]);
					SaveLoadManager.Instance.SetSaveData("ai_attack_win", obj["ai_attack_win"]);
					SaveLoadManager.Instance.SetSaveData("ai_attack_lose", obj["ai_attack_lose"]);
					SaveLoadManager.Instance.SetSaveData("ai_shield_win", obj["ai_shield_win"]);
					SaveLoadManager.Instance.SetSaveData("ai_shield_lose", obj["ai_shield_lose"]);
					SaveLoadManager.Instance.SetSaveData("ai_nowwin", obj["ai_nowwin"]);
					SaveLoadManager.Instance.SetSaveData("ai_nowround", obj["ai_nowround"]);
					SaveLoadManager.Instance.SetSaveData("ai_usertime", obj["ai_usertime"]);
					SaveLoadManager.Instance.SetSaveData("ai_allcount", obj["ai_allcount"]);

					// The labels are rebuilt from save data just written, so they show the
					// server's text unchanged.
					myscore_allattack.text = SaveLoadManager.Instance.GetSaveData("ai_attackcount") + Language.Instance.GetText(163);
					myscore_allshield.text = SaveLoadManager.Instance.GetSaveData("ai_shieldcount") + Language.Instance.GetText(163);
					myscore_score.text = SaveLoadManager.Instance.GetSaveData("ai_battlescore") + Language.Instance.GetText(164);

					myscore_attack.text = SaveLoadManager.Instance.GetSaveData("ai_attackcount") + Language.Instance.GetText(158) + " " + SaveLoadManager.Instance.GetSaveData("ai_attack_win") + Language.Instance.GetText(13) + " " + SaveLoadManager.Instance.GetSaveData("ai_attack_lose") + Language.Instance.GetText(14);
					myscore_attack.MakePixelPerfect();
					myscore_shield.text = SaveLoadManager.Instance.GetSaveData("ai_shieldcount") + Language.Instance.GetText(158) + " " + SaveLoadManager.Instance.GetSaveData("ai_shield_win") + Language.Instance.GetText(13) + " " + SaveLoadManager.Instance.GetSaveData("ai_shield_lose") + Language.Instance.GetText(14);
					myscore_shield.MakePixelPerfect();
					// Totals are computed by parsing and adding: attack count "3" and shield count
					// "4" give 7, and the same for wins and losses; any non-numeric value throws
					// here.
					myscore_all.text = (int.Parse(SaveLoadManager.Instance.GetSaveData("ai_attackcount")) + int.Parse(SaveLoadManager.Instance.GetSaveData("ai_shieldcount"))) + Language.Instance.GetText(158) + " " + (int.Parse(SaveLoadManager.Instance.GetSaveData("ai_attack_win")) + int.Parse(SaveLoadManager.Instance.GetSaveData("ai_shield_win"))) + Language.Instance.GetText(13) + " " + (int.Parse(SaveLoadManager.Instance.GetSaveData("ai_attack_lose")) + int.Parse(SaveLoadManager.Instance.GetSaveData("ai_shield_lose"))) + Language.Instance.GetText(14);

					myscore_nowjoin.text = SaveLoadManager.Instance.GetSaveData("ai_allcount") + Language.Instance.GetText(163);
					myscore_nowjoin.MakePixelPerfect();

					myscore_all.MakePixelPerfect();

					// The reward button turns on when either the rank reward count or the join
					// reward count is non-empty and not "0"; rank "0" with join "2" still enables
					// it.
					if (SaveLoadManager.Instance.GetSaveData("ai_result_rank_count") != null && SaveLoadManager.Instance.GetSaveData("ai_result_rank_count") != string.Empty && SaveLoadManager.Instance.GetSaveData("ai_result_rank_count") != "0")
					{
						btn_result.GetComponent<UISprite>().spriteName = "btn_small_blue_on";
						btn_result.GetComponent<BoxCollider>().enabled = true;
					}
					else
					{
						if (SaveLoadManager.Instance.GetSaveData("ai_result_join_count") != null && SaveLoadManager.Instance.GetSaveData("ai_result_join_count") != string.Empty && SaveLoadManager.Instance.GetSaveData("ai_result_join_count") != "0")
						{
							btn_result.GetComponent<UISprite>().spriteName = "btn_small_blue_on";
							btn_result.GetComponent<BoxCollider>().enabled = true;
						}
						else
						{
							btn_result.GetComponent<UISprite>().spriteName = "btn_small_off";
							btn_result.GetComponent<BoxCollider>().enabled = false;
						}
					}

					// A missing "ai_usertime" gets a fixed old default, which puts lastRefreshTime
					// far in the past: the countdown clamps to zero and ClickFriendRefresh offers
					// the free refresh.
					if(CommonValue.isStringNull(SaveLoadManager.Instance.GetSaveData ("ai_usertime")))
					{
						SaveLoadManager.Instance.SetSaveData ("ai_usertime", "2017-01-01 00:00:00");
					}

					// DateTime.Parse uses the current culture, so the stored text must be in a
					// format that culture accepts.
					lastRefreshTime = System.DateTime.Parse(SaveLoadManager.Instance.GetSaveData ("ai_usertime"));

					myscore_rank.text = myRanking + Language.Instance.GetText(165);

					// Fills the player's own row from local data plus the rank just received; an
					// empty nickname falls back to text 426.
					myRankObj.transform.Find("sprite_img").GetComponent<UISprite>().spriteName = "charicon_" + SaveLoadManager.Instance.GetSelectChar();

					if(DataBase.Instance.nick == null || DataBase.Instance.nick == string.Empty)
					{
						myRankObj.transform.Find ("label_name").GetComponent<UILabel> ().text = Language.Instance.GetText (426);
					}
					else
					{
						myRankObj.transform.Find ("label_name").GetComponent<UILabel> ().text = DataBase.Instance.nick;
					}

					myRankObj.transform.Find ("label_level").GetComponent<UILabel> ().text = Language.Instance.GetText (43) + " " + SaveLoadManager.Instance.GetPlayerLevel();
					myRankObj.transform.Find ("label_score").GetComponent<UILabel> ().text = SaveLoadManager.Instance.GetSaveData("ai_battlescore") + Language.Instance.GetText(164);
					myRankObj.transform.Find ("label_rank").GetComponent<UILabel> ().text = myRanking + Language.Instance.GetText(165);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("AIMYRANK", 1);
			}

			return;
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "AI/getMyRanking.php", "ai_getmyrank", sv));
	}

	/// <summary>
	/// Coroutine run each time the panel opens. It clears booster choices, builds the booster
	/// descriptions, registers the panel once per opening, waits for GetMyRanking on the first run
	/// only, then starts the timers and opens the opponent tab.
	/// </summary>
	public IEnumerator Init()
	{
		menuMng.worldCol.SetActive(true);

		transform.localPosition = Vector3.zero;

		// Cleared here and set again only after a successful start in GameStart2, so flags from an
		// earlier battle do not carry into the next one.
		CommonValue.Instance.aibattle_booster_shield = false;
		CommonValue.Instance.aibattle_booster_attack = false;

		popup_booster.SetActive(false);

		// Replaces "X" with the percentage truncated to an integer: a setting of "0.5" shows 50,
		// and any fractional part of the product is dropped by the cast.
		label_boosterinfo_attack.text = Language.Instance.GetText(714).Replace("X", ((int)(float.Parse(DataBase.Instance.gamedataList["aibooster_atk_per"]) * 100)).ToString());

		string tempstr = Language.Instance.GetText(715).Replace("X1", ((int)(float.Parse(DataBase.Instance.gamedataList["aibooster_def_per"]) * 100)).ToString());
		tempstr = tempstr.Replace("X2", ((int)(float.Parse(DataBase.Instance.gamedataList["aibooster_cool_per"]) * 100)).ToString());
		label_boosterinfo_shield.text = tempstr;

		label_boosterinfo_attack.MakePixelPerfect();
		label_boosterinfo_shield.MakePixelPerfect();

		label_boosterprice_attack.text = DataBase.Instance.gamedataList["aibooster_price"].ToString();
		label_boosterprice_shield.text = DataBase.Instance.gamedataList["aibooster_price"].ToString();

		// Booster toggles always start unchecked when the panel opens.
		boosterlife_attack = false;
		boosterlife_shield = false;
		check_booster_attack.SetActive(false);
		check_booster_shield.SetActive(false);

		// Keeps AddPopup from registering the same panel twice before Close clears the flag.
		if(!isFirst)
		{
			isFirst = true;
			menuMng.AddPopup(this.gameObject);
		}

		state = 0;

		// Every background is hidden here; ChangeMenu then shows only the one for the selected
		// tab.
		for(int i = 0; i < rootback.Length; i++)
		{
			rootback[i].SetActive(false);
		}

		if(!loadMyRanking)
		{
			// Waited for before the timers start because UpdateTime parses "ai_count" and
			// CheckRefreshTime reads lastRefreshTime, both of which this request sets.
			yield return StartCoroutine("GetMyRanking");
			loadMyRanking = true;
		}

		// Started by name, so StopCoroutine("UpdateTime") could stop it; StopAllCoroutines in
		// Close and OnDisable also ends it.
		StartCoroutine ("UpdateTime");
		ChangeMenu("menu_userlist");

		// Updates the countdown label once a second, starting one second after Init reaches this
		// line.
		InvokeRepeating ("CheckRefreshTime", 1f, 1f);
	}

	private float totalSecf;
	private int hour;
	private int min;
	private int sec;
	private int maxrefreshtime;
	private int beforestate;

	/// <summary>
	/// Remaining time is lastRefreshTime plus maxrefreshtime minus the server time, clamped at zero
	/// and shown as HH:MM:SS. For 3725 seconds left: 3725 / 3600 = 1 hour, 125 / 60 = 2 minutes,
	/// 125 % 60 = 5 seconds, giving "01:02:05". Hours are not capped, so 90000 seconds shows
	/// "25:00:00".
	/// </summary>
	void CheckRefreshTime()
	{
		totalSecf = (float)(lastRefreshTime.AddSeconds (maxrefreshtime) - DataBase.Instance.serverTime).TotalSeconds;
		if(totalSecf < 0f)
		{
			totalSecf = 0f;
		}

		// The cast to int comes before the division, so fractions of a second are dropped before
		// splitting into units.
		hour = (int)totalSecf / 3600;
		min = ((int)totalSecf % 3600) / 60;
		sec = ((int)totalSecf % 3600) % 60;

		label_refreshtime.text = Language.Instance.GetText(700) + " " + string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
	}

	/// <summary>
	/// Refreshes the daily time text and the daily count label once a second until a stop call ends
	/// it.
	/// </summary>
	IEnumerator UpdateTime()
	{
		while(true)
		{
			myscore_dailytime.text = menuMng.str_aitime == string.Empty ? string.Empty : menuMng.str_aitime;
			myscore_dailytime.MakePixelPerfect();

			// int.Parse requires "ai_count" to be numeric; the label reads "count /
			// count_aibattle" with the limit taken from game data.
			myscore_dailycount.text = int.Parse(SaveLoadManager.Instance.GetSaveData("ai_count")) + " / " + DataBase.Instance.gamedataList["count_aibattle"];
			myscore_dailycount.MakePixelPerfect();

			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Scratch references reused by every row builder and by the sort and filter passes; each loop
	/// overwrites them, so nothing should depend on their value across calls.
	/// </summary>
	private GameObject tempObj;
	private Transform tempTrans;

	/// <summary>
	/// "free" or "cash"; ListRefresh reads it to decide the cash value sent to the server.
	/// </summary>
	private string isRefresh;
	private string[] arr;

	/// <summary>
	/// Set true at the start of SetList and cleared by any row that keeps its battle button, so it
	/// stays true only when every row arrived with userfightlist "1".
	/// </summary>
	private bool isReload;
	/// <summary>
	/// Both set inside their load callbacks, also on error replies, so the ranking and battle lists
	/// are requested only once and not retried on later visits to their tabs.
	/// </summary>
	private bool loadRanker;
	private bool loadBattle;

	/// <summary>
	/// Shared row counter, reset at the start of each list build and of ChangeBattleList, and used
	/// to space rows 100 units apart.
	/// </summary>
	private int index;

	/// <summary>
	/// Switches the right-hand panel by the clicked icon's name. All three inner panels are hidden
	/// first, so an unrecognised name leaves none of them visible.
	/// </summary>
	void ChangeRightMenu(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);

		inner_pet.SetActive(false);

		inner_myscore.SetActive(false);

		inner_result.SetActive(false);

		switch(g.name)
		{
		case "icon_score":
			inner_myscore.SetActive(true);
			btn_user_score.spriteName = "aiicon_on_myinfo";
			btn_user_result.spriteName = "aiicon_off_reward";
			btn_rank_score.spriteName = "aiicon_on_myinfo";
			btn_rank_result.spriteName = "aiicon_off_reward";

			break;

		// Opening the reward panel always starts on the rank sub-tab.
		case "icon_result":
			inner_result.SetActive(true);
			btn_rank_score.spriteName = "aiicon_off_myinfo";
			btn_rank_result.spriteName = "aiicon_on_reward";
			btn_user_score.spriteName = "aiicon_off_myinfo";
			btn_user_result.spriteName = "aiicon_on_reward";

			inner_result_rank.SetActive(true);
			inner_result_join.SetActive(false);
			btn_result_rank.spriteName = "aibattle_sidetab_on";
			btn_result_join.spriteName = "aibattle_sidetab_off";

			break;
		}
	}

	/// <summary>
	/// Switches between the rank and join reward sub-tabs; both tab sprites are turned off first so
	/// exactly one ends up highlighted for a known name.
	/// </summary>
	void ChangeRight_Result(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);

		btn_result_rank.spriteName = "aibattle_sidetab_off";
		btn_result_join.spriteName = "aibattle_sidetab_off";

		switch(g.name)
		{
		case "btn_rank":
			btn_result_rank.spriteName = "aibattle_sidetab_on";
			inner_result_rank.SetActive(true);
			inner_result_join.SetActive(false);
			break;
		case "btn_join":
			btn_result_join.spriteName = "aibattle_sidetab_on";
			inner_result_join.SetActive(true);
			inner_result_rank.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Overload for button messages that pass the clicked object; the tab object names must match
	/// the case labels of the string overload.
	/// </summary>
	void ChangeMenu(GameObject g)
	{
		ChangeMenu(g.name);
	}

	/// <summary>
	/// Switches the left list tab. List loaders started by name are stopped first so a late reply
	/// from the old tab is not applied, the old background is hidden, and the new tab's list,
	/// title, icons and background are shown. The opponent list reloads on every visit, while the
	/// ranking and record lists load only once.
	/// </summary>
	void ChangeMenu(string str)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);

		StopCoroutine("ListRefresh");
		StopCoroutine("LoadUserList");
		StopCoroutine("LoadRankerList");
		StopCoroutine("LoadBattleList");

		// The old background is hidden before state changes so that exactly one background is
		// shown at the end.
		beforestate = state;

		rootback[beforestate].SetActive(false);

		out_menu[0].GetComponent<UISprite>().spriteName = "tab_aibattle_enemy_off";
		out_menu[1].GetComponent<UISprite>().spriteName = "tab_aibattle_rank_off";
		out_menu[2].GetComponent<UISprite>().spriteName = "tab_aibattle_record_off";

		switch(str)
		{
		case "menu_userlist":
			state = USERLIST;
			out_menu[0].GetComponent<UISprite>().spriteName = "tab_aibattle_enemy_on";

			inner_pet.SetActive(false);

			inner_myscore.SetActive(true);

			inner_result.SetActive(false);

			myRankObj.SetActive(false);

			// Scroll positions are reset before the list is switched on, so a revisited list
			// starts from the top.
			root_list_user.GetComponent<UIScrollView>().InvokeReset(null, 0f);

			btn_user_score.spriteName = "aiicon_on_myinfo";
			btn_user_result.spriteName = "aiicon_off_reward";

			label_smalltitle.text = Language.Instance.GetText(280);

			root_list_user.SetActive(true);
			root_list_rank.SetActive(false);
			root_list_battle.SetActive(false);

			// LoadUserList clears and rebuilds the opponent rows on every visit to this tab.
			StartCoroutine("LoadUserList");
			StopCoroutine("LoadRankerList");
			StopCoroutine("LoadBattleList");

			break;

		case "menu_rank":
			state = RANK;
			out_menu[1].GetComponent<UISprite>().spriteName = "tab_aibattle_rank_on";

			inner_pet.SetActive(false);

			inner_myscore.SetActive(true);

			inner_result.SetActive(false);

			myRankObj.SetActive(true);

			root_list_rank.GetComponent<UIScrollView>().InvokeReset(null, 0f);

			btn_rank_score.spriteName = "aiicon_on_myinfo";
			btn_rank_result.spriteName = "aiicon_off_reward";

			label_smalltitle.text = Language.Instance.GetText(281);

			root_list_user.SetActive(false);
			root_list_rank.SetActive(true);
			root_list_battle.SetActive(false);

			StopCoroutine("LoadUserList");

			// Skipped once loadRanker is set, so the ranking keeps its first result while this
			// component lives.
			if(!loadRanker)
			{
				StartCoroutine("LoadRankerList");
			}

			StopCoroutine("LoadBattleList");

			break;

		case "menu_battlelist":
			state = BATTLELIST;
			out_menu[2].GetComponent<UISprite>().spriteName = "tab_aibattle_record_on";

			inner_pet.SetActive(false);

			inner_myscore.SetActive(true);

			inner_result.SetActive(false);

			myRankObj.SetActive(false);

			root_list_battle.GetComponent<UIScrollView>().InvokeReset(null, 0f);

			btn_battle_score.spriteName = "aiicon_on_myinfo";
			btn_battle_attack.spriteName = "aiicon_on_attacklist";
			btn_battle_shield.spriteName = "aiicon_off_shieldlist";

			label_smalltitle.text = Language.Instance.GetText(282);

			root_list_user.SetActive(false);
			root_list_rank.SetActive(false);
			root_list_battle.SetActive(true);

			StopCoroutine("LoadUserList");
			StopCoroutine("LoadRankerList");

			// The first visit loads the records; later visits only reset the scroll and reapply
			// the attack filter.
			if(!loadBattle)
			{
				StartCoroutine("LoadBattleList");
			}
			else
			{
				root_list_battle.GetComponent<UIScrollView>().InvokeReset(null, 0f);

				label_status.enabled = false;

				// Returning to this tab always brings back the attack filter, whichever filter was
				// last chosen.
				ChangeBattleList(btn_battle_attack.gameObject);
			}

			break;
		}

		rootback[state].SetActive(true);
	}

	/// <summary>
	/// The parameter hides the state field. Records are sorted by battletime text, then only rows
	/// whose attacktype matches battleState are placed in that order 100 units apart. For three
	/// attack records with times t1 &lt; t2 &lt; t3 and sort 0, t3 goes to y 0, t2 to -100 and t1
	/// to -200; rows of the other type keep their positions and active flags.
	/// </summary>
	private void SetBattlelistSort(int state)
	{
		if(state == 0)
		{
			// The icon is rotated 180 degrees for ascending order so its arrow points the other
			// way.
			battlelist_sort_icon.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			battlelist_sort_label.text = Language.Instance.GetText(718);

			tempSortList = battlerecordlist.OrderByDescending(x => x.Value.battletime).ToDictionary(pair => pair.Key, pair => pair.Value);
		}
		else
		{
			battlelist_sort_icon.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			battlelist_sort_label.text = Language.Instance.GetText(717);

			tempSortList = battlerecordlist.OrderBy(x => x.Value.battletime).ToDictionary(pair => pair.Key, pair => pair.Value);
		}

		int temp = 0;

		foreach (KeyValuePair<int, _tagBattleRecordList> pair in tempSortList) 
		{
			if(battleState == pair.Value.attacktype)
			{
				// The row name is rebuilt as battleuid plus "_" plus the record key, matching the
				// name LoadBattleList gives each row; a record with no matching direct child is
				// skipped without advancing the position.
				tempTrans = root_list_battle.transform.Find (pair.Value.battleuid + "_" + pair.Key);
				if(tempTrans != null)
				{
					tempTrans.localPosition = new Vector3 (0f, (temp * (-100f)), 0f);
					temp++;
				}
			}
		}
			
		// The scroll view is reset after moving rows so it recomputes its bounds.
		root_list_battle.GetComponent<UIScrollView>().InvokeReset(null, 0f);
	}

	/// <summary>
	/// Button handler that flips between the two sort orders and reapplies the layout at once.
	/// </summary>
	private void ClickBattleSortType()
	{
		if(battlelist_sort_state == 0)
		{
			battlelist_sort_state = 1;
		}
		else
		{
			battlelist_sort_state = 0;
		}

		SetBattlelistSort(battlelist_sort_state);
	}

	/// <summary>
	/// Clears the cached opponents and their rows, then requests the list. Destroy takes effect at
	/// the end of the frame, which is before the reply can arrive and rebuild the rows.
	/// </summary>
	IEnumerator LoadUserList()
	{
		label_status.enabled = true;
		label_status.text = Language.Instance.GetText(347);

		userList.Clear ();

		foreach (Transform child in root_list_user.transform) {
			Destroy(child.gameObject);
		}

		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("AILOADLIST", 0);
				}
				else
				{
					// An empty JSON array shows popup text 666 instead of building rows.
					if(wwwtext == "[]")
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(666));
					}
					else
					{
						SetList(wwwtext);
					}

					// The status label is hidden only on a non-error reply; after a failure it
					// keeps showing the loading text.
					label_status.enabled = false;
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("AILOADLIST", 1);
			}

			return;
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "AI/getAIUserList.php", "ai_getaiuserlist", sv));
	}

	/// <summary>
	/// Within 28800 seconds of lastRefreshTime the paid refresh is offered, otherwise the free one;
	/// a refresh done 1000 seconds ago leads to the paid prompt. The chosen popup calls back by
	/// method name.
	/// </summary>
	void ClickFriendRefresh()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		if((DataBase.Instance.serverTime - lastRefreshTime).TotalSeconds < 28800)
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(190), this.gameObject, "StartCashRefresh");
		}
		else
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(435), this.gameObject, "StartFreeRefresh");
		}
	}

	/// <summary>
	/// Receives the confirm button from the popup and hides the popup, which is the button's
	/// parent.
	/// </summary>
	void StartFreeRefresh(GameObject g)
	{
		isRefresh = "free";
		StartCoroutine(ListRefresh(true));
		g.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Checks locally that cash minus the refresh price is not negative: 50 cash with price 30
	/// leaves 20 and proceeds, 20 cash with price 30 opens the cash shop instead.
	/// </summary>
	void StartCashRefresh(GameObject g)
	{
		if(SaveLoadManager.Instance.GetProperty("cash") - int.Parse(DataBase.Instance.gamedataList["aibattle_refreshprice"]) >= 0)
		{
			isRefresh = "cash";
			StartCoroutine(ListRefresh(true));
			g.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			menuMng.OpenGoCash();
		}
	}

	/// <summary>
	/// Requests a new opponent list. The reply is three newline-separated lines: the new cash
	/// amount, a refresh timestamp and the JSON list. Only user-clicked refreshes (isclick true)
	/// move lastRefreshTime; the automatic reload from SetList passes false.
	/// </summary>
	IEnumerator ListRefresh(bool isclick)
	{
		label_status.enabled = true;
		label_status.text = Language.Instance.GetText(347);

		userList.Clear ();

		foreach (Transform child in root_list_user.transform) {
			Destroy(child.gameObject);
		}

		WWWForm form = new WWWForm();
		form.AddField("useruid", DataBase.Instance.uid);
		// A free refresh sends 0; a paid one sends the configured price.
		form.AddField("cashvalue", isRefresh == "free" ? 0 : int.Parse(DataBase.Instance.gamedataList["aibattle_refreshprice"]));
		form.AddField("isclick", isclick ? 1 : 0);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("AIREFRESH", 0);
				}
				else
				{
					// Rows are destroyed again when the reply arrives, clearing any rows that
					// appeared between the request and the reply.
					foreach (Transform child in root_list_user.transform) {
						Destroy(child.gameObject);
					}

					arr = wwwtext.Split('\n');

					// Cash is replaced with the server's value and the money display refreshed,
					// before the list is rebuilt.
					SaveLoadManager.Instance.SetProperty("cash", int.Parse(arr[0]));
					menuMng.RefreshMoney();

					if(isclick)
					{
						lastRefreshTime = System.DateTime.Parse(arr[1]);
					}

					if(arr[2] == "[]")
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(666));
					}
					else
					{
						SetList(arr[2]);
					}

					label_status.enabled = false;
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("AIREFRESH", 1);
			}

			return;
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "AI/refreshList.php", "ai_refreshlist", sv));
	}

	/// <summary>
	/// Builds one opponent row per JSON object, names it with the uid and stores a _tagAIUser with
	/// level -1 so its full details are fetched on first use. When no row kept its battle button,
	/// popup 134 is shown and a free, non-click refresh requests a new list.
	/// </summary>
	void SetList(string text)
	{
		JArray json = JArray.Parse(text);
		index = 0;
		isReload = true;

		foreach (JObject obj in json)
		{
			tempObj = Instantiate(prefab_userlist) as GameObject;
			tempTrans = tempObj.transform;
			tempTrans.parent = root_list_user.transform;
			tempTrans.localPosition = new Vector3(0f, (index * (-100f)), 0f);
			tempTrans.localScale = Vector3.one;

			// The "sc" value picks the row icon and is also the property name SetFriendInfo reads
			// the character level from.
			tempTrans.Find("sprite_img").GetComponent<UISprite>().spriteName = "charicon_" + obj["sc"].ToString();

			// An empty name falls back to text 426.
			if(obj["n"].ToString() == null || obj["n"].ToString() == string.Empty)
			{
				tempTrans.Find ("label_name").GetComponent<UILabel>().text = Language.Instance.GetText (426);
			}
			else
			{
				tempTrans.Find ("label_name").GetComponent<UILabel>().text = obj["n"].ToString();
			}

			tempTrans.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + obj["pv"].ToString();
			tempTrans.Find("label_score").GetComponent<UILabel>().text = obj["bs"].ToString() + Language.Instance.GetText(164);

			// The battle button's target is set before it may be hidden, so a row that keeps it
			// can send its click here.
			tempTrans.Find("btn_battle").GetComponent<UIButtonMessage>().target = this.gameObject;
			if(obj["userfightlist"].ToString() == "1")
			{
				tempTrans.Find("btn_battle").gameObject.SetActive(false);
			}
			else
			{
				isReload = false;
			}

			// Clicks on the row itself are routed to this component as well.
			tempTrans.GetComponent<UIButtonMessage>().target = this.gameObject;

			// SetFriendInfo must run first: it fills the scratch fields that the constructor
			// arguments on the next line read.
			SetFriendInfo(obj);
			// Level -1 marks the entry as partial; a missing "supply" becomes 0. Adding the same
			// uid twice throws, so the list must not repeat an opponent.
			userList.Add(obj["u"].ToString(), new _tagAIUser(obj["n"].ToString(), -1, selectchar, charlevel, obj["supply"] == null ? 0 : int.Parse(obj["supply"].ToString()), petname0, petname1, petlevel0, petlevel1, str_shieldelemental, str_goblinwarrior, str_skeletonarcher, str_goblinbig, str_gabbywarrior, str_goblinmagic, str_mummybig, str_reapermagic));

			tempObj.name = obj["u"].ToString();
			index++;
		}

		root_list_user.GetComponent<UIScrollView>().InvokeReset(null, 0f);

		if(isReload)
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(134));
			isRefresh = "free";
			StartCoroutine(ListRefresh(false));
		}
	}

	/// <summary>
	/// Loads the ranking once. Each entry is stored with empty pets and all-zero soldier records
	/// instead of the row's parsed data, so opening any ranked player always goes through
	/// LoadUserInfo first.
	/// </summary>
	IEnumerator LoadRankerList()
	{
		label_status.enabled = true;
		label_status.text = Language.Instance.GetText(192);

		rankerList.Clear ();

		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
		{
			loadRanker = true;
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("AIRANKERLIST", 0);
				}
				else
				{
					JArray json = JArray.Parse(wwwtext);
					index = 0;

					foreach (JObject obj in json)
					{
						tempObj = Instantiate(prefab_rank) as GameObject;
						tempTrans = tempObj.transform;
						tempTrans.parent = root_list_rank.transform;
						tempTrans.localPosition = new Vector3(0f, (index * (-100f)), 0f);
						tempTrans.localScale = Vector3.one;

						tempTrans.Find("sprite_img").GetComponent<UISprite>().spriteName = "charicon_" + obj["sc"].ToString();

						if(obj["n"].ToString() == null || obj["n"].ToString() == string.Empty)
						{
							tempTrans.Find ("label_name").GetComponent<UILabel>().text = Language.Instance.GetText (426);
						}
						else
						{
							tempTrans.Find ("label_name").GetComponent<UILabel>().text = obj["n"].ToString();
						}

						tempTrans.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + obj["pv"].ToString();
						tempTrans.Find("label_score").GetComponent<UILabel>().text = obj["bs"].ToString() + Language.Instance.GetText(164);
						tempTrans.Find("label_rank").GetComponent<UILabel>().text = obj["rk"].ToString() + Language.Instance.GetText(165);

						// The player's own row loses its friend-request button; other rows route
						// it to this component.
						if(obj["u"].ToString() == DataBase.Instance.uid)
						{
							tempTrans.Find("btn_friend").gameObject.SetActive(false);
						}
						else
						{
							tempTrans.Find("btn_friend").GetComponent<UIButtonMessage>().target = this.gameObject;
						}

						tempTrans.GetComponent<UIButtonMessage>().target = this.gameObject;

						SetFriendInfo(obj);
						rankerList.Add(obj["u"].ToString(), new _tagAIUser(obj["n"].ToString(), -1, string.Empty, 0, 0, string.Empty, string.Empty, 0, 0, "0|0|x|x|0|x|0|x|x|0|x|0", "0|0|x|x|0|x|0|x|x|0|x|0", "0|0|x|x|0|x|0|x|x|0|x|0", "0|0|x|x|0|x|0|x|x|0|x|0", "0|0|x|x|0|x|0|x|x|0|x|0", "0|0|x|x|0|x|0|x|x|0|x|0", "0|0|x|x|0|x|0|x|x|0|x|0", "0|0|x|x|0|x|0|x|x|0|x|0"));

						tempObj.name = obj["u"].ToString();
						index++;
					}

					root_list_rank.GetComponent<UIScrollView>().InvokeReset(null, 0f);

					label_status.enabled = false;
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("AIRANKERLIST", 1);
			}

			return;
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "AI/aiRanking.php", "ai_airank", sv));
	}

	/// <summary>
	/// Loads battle records and builds three linked things per record with the same index: a row
	/// named "battleuid_index", a battleList entry under that name, and a battlerecordlist entry
	/// under the index. It then applies the attack filter and the current sort.
	/// </summary>
	IEnumerator LoadBattleList()
	{
		label_status.enabled = true;
		label_status.text = Language.Instance.GetText(194);

		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			loadBattle = true;
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("AILOADRECORD", 0);
				}
				else
				{
					battlerecordlist.Clear ();

					JArray json = JArray.Parse(wwwtext);
					index = 0;

					foreach (JObject obj in json)
					{
						tempObj = Instantiate(prefab_battlelist) as GameObject;
						tempTrans = tempObj.transform;
						tempTrans.parent = root_list_battle.transform;
						tempTrans.localPosition = new Vector3(0f, (index * (-100f)), 0f);
						tempTrans.localScale = Vector3.one;

						tempTrans.GetComponent<UIButtonMessage>().target = this.gameObject;

						// The player's side of every row comes from local save data, not from the
						// reply.
						tempTrans.Find("sprite_meimg").GetComponent<UISprite>().spriteName = "charicon_" + SaveLoadManager.Instance.GetSelectChar();
						tempTrans.Find("label_mename").GetComponent<UILabel>().text = SaveLoadManager.Instance.GetSaveData("nick");
						tempTrans.Find("label_melevel").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPlayerLevel();

						tempTrans.Find("sprite_enemyimg").GetComponent<UISprite>().spriteName = "charicon_" + obj["sc"].ToString();

						if(obj["n"].ToString() == null || obj["n"].ToString() == string.Empty)
						{
							tempTrans.Find ("label_enemyname").GetComponent<UILabel>().text = Language.Instance.GetText (426);
						}
						else
						{
							tempTrans.Find ("label_enemyname").GetComponent<UILabel>().text = obj["n"].ToString();
						}

						tempTrans.Find("label_enemylevel").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + obj["pv"].ToString();

						// Wins and draws hide the revenge and replay buttons; a loss keeps revenge
						// wired to this component and hides the vs image instead.
						if(obj["result"].ToString() == "win")
						{
							tempTrans.Find("img_result").GetComponent<UISprite>().spriteName = "aimenu_win";
							tempTrans.Find("btn_revenge").gameObject.SetActive(false);
							tempTrans.Find("btn_replay").gameObject.SetActive(false);
						}
						else if(obj["result"].ToString() == "draw")
						{
							tempTrans.Find("img_result").GetComponent<UISprite>().spriteName = "aimenu_draw";
							tempTrans.Find("btn_revenge").gameObject.SetActive(false);
							tempTrans.Find("btn_replay").gameObject.SetActive(false);
						}
						else
						{
							tempTrans.Find("img_result").GetComponent<UISprite>().spriteName = "aimenu_lose";

							tempTrans.Find("btn_revenge").GetComponent<UIButtonMessage>().target = this.gameObject;
							tempTrans.Find("img_vs").gameObject.SetActive(false);
						}

						SetFriendInfo(obj);
						// The key matches the row name set just below, which is how ClickFriend
						// and StartAI find this entry.
						battleList.Add(obj["battleuid"].ToString() + "_" + index, new _tagAIUser(obj["n"].ToString(), -1, selectchar, charlevel, obj["supply"] == null ? 0 : int.Parse(obj["supply"].ToString()), petname0, petname1, petlevel0, petlevel1, str_shieldelemental, str_goblinwarrior, str_skeletonarcher, str_goblinbig, str_gabbywarrior, str_goblinmagic, str_mummybig, str_reapermagic, obj["attacktype"].ToString()));

						tempObj.name = obj["battleuid"].ToString() + "_" + index;

						battlerecordlist.Add(index, new _tagBattleRecordList(obj["battleuid"].ToString(), obj["battletime"].ToString(), obj["attacktype"].ToString()));

						index++;
					}

					root_list_battle.GetComponent<UIScrollView>().InvokeReset(null, 0f);

					label_status.enabled = false;

					// The filter must run before the sort because the sort places only rows whose
					// attacktype equals battleState, which the filter sets.
					ChangeBattleList(btn_battle_attack.gameObject);

					SetBattlelistSort(battlelist_sort_state);
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("AILOADRECORD", 1);
			}

			return;
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "AI/aiBattleList.php", "ai_aibattlelist", sv));
	}

	/// <summary>
	/// "attack" or "shield" after the first ChangeBattleList; null before that.
	/// </summary>
	private string battleState;

	/// <summary>
	/// Sets the filter from the clicked icon's name, keeping the previous filter for an unknown
	/// name. Matching rows are shown and placed 100 units apart in battleList enumeration order,
	/// the others hidden; time-sorted order comes back only when SetBattlelistSort runs.
	/// </summary>
	void ChangeBattleList(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);

		switch(g.name)
		{
		case "icon_list_attack":
			battleState = "attack";
			btn_battle_attack.spriteName = "aiicon_on_attacklist";
			btn_battle_shield.spriteName = "aiicon_off_shieldlist";

			break;

		case "icon_list_shield":
			battleState = "shield";

			btn_battle_attack.spriteName = "aiicon_off_attacklist";
			btn_battle_shield.spriteName = "aiicon_on_shieldlist";

			break;
		}

		index = 0;

		foreach (KeyValuePair<string, _tagAIUser> pair in battleList)
		{
			// Each battleList key needs a matching direct child row, since tempTrans is used below
			// without a null check.
			tempTrans = root_list_battle.transform.Find(pair.Key);

			if(battleState == pair.Value.attacktype)
			{

				tempTrans.gameObject.SetActive(true);
				tempTrans.localPosition = new Vector3 (0f, (index * (-100f)), 0f);
				index++;
			}
			else
			{
				tempTrans.gameObject.SetActive(false);
			}
		}

		root_list_battle.GetComponent<UIScrollView>().InvokeReset(null, 0f);
	}

	/// <summary>
	/// Scratch outputs of SetFriendInfo, read by the next _tagAIUser constructor call; ClickFriend
	/// also reuses the pet fields to fill the detail panel.
	/// </summary>
	private string petname0;
	private string petname1;
	private string selectchar;
	private int charlevel;
	private int petlevel0;
	private int petlevel1;

	/// <summary>
	/// One pipe-separated record per soldier type in the twelve-field order Setting parses.
	/// </summary>
	private string str_goblinwarrior;
	private string str_goblinmagic;
	private string str_goblinbig;
	private string str_skeletonarcher;
	private string str_shieldelemental;
	private string str_gabbywarrior;
	private string str_mummybig;
	private string str_reapermagic;

	private string[] tempstr;

	/// <summary>
	/// Reads pets, character and soldier data from a list row into the scratch fields. Pet strings
	/// are "name_level", so "p_3" gives name "p" and level 3. A missing pet empties the name but
	/// leaves its level at the previous value.
	/// </summary>
	private void SetFriendInfo(JObject obj)
	{
		if(obj["equippet0_str"] != null && obj["equippet0_str"].ToString() != string.Empty)
		{
			tempstr = obj["equippet0_str"].ToString().Split('_');
			petname0 = tempstr[0];
			petlevel0 = int.Parse(tempstr[1]);
		}
		else
		{
			petname0 = string.Empty;
		}

		if(obj["equippet1_str"] != null && obj["equippet1_str"].ToString() != string.Empty)
		{
			tempstr = obj["equippet1_str"].ToString().Split('_');
			petname1 = tempstr[0];
			petlevel1 = int.Parse(tempstr[1]);
		}
		else
		{
			petname1 = string.Empty;
		}

		selectchar = obj["sc"].ToString();
		// The character level is read from the property whose name is the character id; if absent
		// it defaults to 1.
		if(obj[selectchar] != null)
		{
			charlevel = int.Parse(obj[selectchar].ToString());
		}
		else
		{
			charlevel = 1;
		}

		// Joins the twelve soldier fields in Setting's order. When the level key is missing, the
		// default record stands in; Setting parses it to level 0, count 0, "x" runes and sockets
		// and zero values.
		if(obj["shieldelemental_level"] != null)
		{
			str_shieldelemental = obj["shieldelemental_level"] + "|" + obj["shieldelemental_count"] + "|" + obj["shieldelemental_rune1"] + "|" + obj["shieldelemental_rune1_soc1"] + "|" + obj["shieldelemental_rune1_val1"] + "|" + obj["shieldelemental_rune1_soc2"] + "|" + obj["shieldelemental_rune1_val2"] + "|" + obj["shieldelemental_rune2"] + "|" + obj["shieldelemental_rune2_soc1"] + "|" + obj["shieldelemental_rune2_val1"] + "|" + obj["shieldelemental_rune2_soc2"] + "|" + obj["shieldelemental_rune2_val2"];
		}
		else
		{
			str_shieldelemental = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["goblinwarrior_level"] != null)
		{
			str_goblinwarrior = obj["goblinwarrior_level"] + "|" + obj["goblinwarrior_count"] + "|" + obj["goblinwarrior_rune1"] + "|" + obj["goblinwarrior_rune1_soc1"] + "|" + obj["goblinwarrior_rune1_val1"] + "|" + obj["goblinwarrior_rune1_soc2"] + "|" + obj["goblinwarrior_rune1_val2"] + "|" + obj["goblinwarrior_rune2"] + "|" + obj["goblinwarrior_rune2_soc1"] + "|" + obj["goblinwarrior_rune2_val1"] + "|" + obj["goblinwarrior_rune2_soc2"] + "|" + obj["goblinwarrior_rune2_val2"];
		}
		else
		{
			str_goblinwarrior = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["goblinmagic_level"] != null)
		{
			str_goblinmagic = obj["goblinmagic_level"] + "|" + obj["goblinmagic_count"] + "|" + obj["goblinmagic_rune1"] + "|" + obj["goblinmagic_rune1_soc1"] + "|" + obj["goblinmagic_rune1_val1"] + "|" + obj["goblinmagic_rune1_soc2"] + "|" + obj["goblinmagic_rune1_val2"] + "|" + obj["goblinmagic_rune2"] + "|" + obj["goblinmagic_rune2_soc1"] + "|" + obj["goblinmagic_rune2_val1"] + "|" + obj["goblinmagic_rune2_soc2"] + "|" + obj["goblinmagic_rune2_val2"];
		}
		else
		{
			str_goblinmagic = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["goblinbig_level"] != null)
		{
			str_goblinbig = obj["goblinbig_level"] + "|" + obj["goblinbig_count"] + "|" + obj["goblinbig_rune1"] + "|" + obj["goblinbig_rune1_soc1"] + "|" + obj["goblinbig_rune1_val1"] + "|" + obj["goblinbig_rune1_soc2"] + "|" + obj["goblinbig_rune1_val2"] + "|" + obj["goblinbig_rune2"] + "|" + obj["goblinbig_rune2_soc1"] + "|" + obj["goblinbig_rune2_val1"] + "|" + obj["goblinbig_rune2_soc2"] + "|" + obj["goblinbig_rune2_val2"];
		}
		else
		{
			str_goblinbig = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["skeletonarcher_level"] != null)
		{
			str_skeletonarcher = obj["skeletonarcher_level"] + "|" + obj["skeletonarcher_count"] + "|" + obj["skeletonarcher_rune1"] + "|" + obj["skeletonarcher_rune1_soc1"] + "|" + obj["skeletonarcher_rune1_val1"] + "|" + obj["skeletonarcher_rune1_soc2"] + "|" + obj["skeletonarcher_rune1_val2"] + "|" + obj["skeletonarcher_rune2"] + "|" + obj["skeletonarcher_rune2_soc1"] + "|" + obj["skeletonarcher_rune2_val1"] + "|" + obj["skeletonarcher_rune2_soc2"] + "|" + obj["skeletonarcher_rune2_val2"];
		}
		else
		{
			str_skeletonarcher = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["gabbywarrior_level"] != null)
		{
			str_gabbywarrior = obj["gabbywarrior_level"] + "|" + obj["gabbywarrior_count"] + "|" + obj["gabbywarrior_rune1"] + "|" + obj["gabbywarrior_rune1_soc1"] + "|" + obj["gabbywarrior_rune1_val1"] + "|" + obj["gabbywarrior_rune1_soc2"] + "|" + obj["gabbywarrior_rune1_val2"] + "|" + obj["gabbywarrior_rune2"] + "|" + obj["gabbywarrior_rune2_soc1"] + "|" + obj["gabbywarrior_rune2_val1"] + "|" + obj["gabbywarrior_rune2_soc2"] + "|" + obj["gabbywarrior_rune2_val2"];
		}
		else
		{
			str_gabbywarrior = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["mummybig_level"] != null)
		{
			str_mummybig = obj["mummybig_level"] + "|" + obj["mummybig_count"] + "|" + obj["mummybig_rune1"] + "|" + obj["mummybig_rune1_soc1"] + "|" + obj["mummybig_rune1_val1"] + "|" + obj["mummybig_rune1_soc2"] + "|" + obj["mummybig_rune1_val2"] + "|" + obj["mummybig_rune2"] + "|" + obj["mummybig_rune2_soc1"] + "|" + obj["mummybig_rune2_val1"] + "|" + obj["mummybig_rune2_soc2"] + "|" + obj["mummybig_rune2_val2"];
		}
		else
		{
			str_mummybig = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["reapermagic_level"] != null)
		{
			str_reapermagic = obj["reapermagic_level"] + "|" + obj["reapermagic_count"] + "|" + obj["reapermagic_rune1"] + "|" + obj["reapermagic_rune1_soc1"] + "|" + obj["reapermagic_rune1_val1"] + "|" + obj["reapermagic_rune1_soc2"] + "|" + obj["reapermagic_rune1_val2"] + "|" + obj["reapermagic_rune2"] + "|" + obj["reapermagic_rune2_soc1"] + "|" + obj["reapermagic_rune2_val1"] + "|" + obj["reapermagic_rune2_soc2"] + "|" + obj["reapermagic_rune2_val2"];
		}
		else
		{
			str_reapermagic = "0|0|x|x|0|x|0|x|x|0|x|0";
		}
	}

	/// <summary>
	/// Same mapping for the flat dictionary from LoadUserInfo. Unlike the JObject overload there is
	/// no fallback for the character level, and since the dictionary indexer throws on an absent
	/// key, every key read here must be in the reply; the null checks only catch keys present with
	/// a null value.
	/// </summary>
	private void SetFriendInfo(Dictionary<string, string> obj)
	{
		if(obj["equippet0_str"] != null && obj["equippet0_str"] != string.Empty)
		{
			tempstr = obj["equippet0_str"].ToString().Split('_');
			petname0 = tempstr[0];
			petlevel0 = int.Parse(tempstr[1]);
		}
		else
		{
			petname0 = string.Empty;
		}

		if(obj["equippet1_str"] != null && obj["equippet1_str"] != string.Empty)
		{
			tempstr = obj["equippet1_str"].ToString().Split('_');
			petname1 = tempstr[0];
			petlevel1 = int.Parse(tempstr[1]);
		}
		else
		{
			petname1 = string.Empty;
		}

		selectchar = obj["sc"];
		charlevel = int.Parse(obj[selectchar]);

		if(obj["shieldelemental_level"] != null)
		{
			str_shieldelemental = obj["shieldelemental_level"] + "|" + obj["shieldelemental_count"] + "|" + obj["shieldelemental_rune1"] + "|" + obj["shieldelemental_rune1_soc1"] + "|" + obj["shieldelemental_rune1_val1"] + "|" + obj["shieldelemental_rune1_soc2"] + "|" + obj["shieldelemental_rune1_val2"] + "|" + obj["shieldelemental_rune2"] + "|" + obj["shieldelemental_rune2_soc1"] + "|" + obj["shieldelemental_rune2_val1"] + "|" + obj["shieldelemental_rune2_soc2"] + "|" + obj["shieldelemental_rune2_val2"];
		}
		else
		{
			str_shieldelemental = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["goblinwarrior_level"] != null)
		{
			str_goblinwarrior = obj["goblinwarrior_level"] + "|" + obj["goblinwarrior_count"] + "|" + obj["goblinwarrior_rune1"] + "|" + obj["goblinwarrior_rune1_soc1"] + "|" + obj["goblinwarrior_rune1_val1"] + "|" + obj["goblinwarrior_rune1_soc2"] + "|" + obj["goblinwarrior_rune1_val2"] + "|" + obj["goblinwarrior_rune2"] + "|" + obj["goblinwarrior_rune2_soc1"] + "|" + obj["goblinwarrior_rune2_val1"] + "|" + obj["goblinwarrior_rune2_soc2"] + "|" + obj["goblinwarrior_rune2_val2"];
		}
		else
		{
			str_goblinwarrior = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["goblinmagic_level"] != null)
		{
			str_goblinmagic = obj["goblinmagic_level"] + "|" + obj["goblinmagic_count"] + "|" + obj["goblinmagic_rune1"] + "|" + obj["goblinmagic_rune1_soc1"] + "|" + obj["goblinmagic_rune1_val1"] + "|" + obj["goblinmagic_rune1_soc2"] + "|" + obj["goblinmagic_rune1_val2"] + "|" + obj["goblinmagic_rune2"] + "|" + obj["goblinmagic_rune2_soc1"] + "|" + obj["goblinmagic_rune2_val1"] + "|" + obj["goblinmagic_rune2_soc2"] + "|" + obj["goblinmagic_rune2_val2"];
		}
		else
		{
			str_goblinmagic = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["goblinbig_level"] != null)
		{
			str_goblinbig = obj["goblinbig_level"] + "|" + obj["goblinbig_count"] + "|" + obj["goblinbig_rune1"] + "|" + obj["goblinbig_rune1_soc1"] + "|" + obj["goblinbig_rune1_val1"] + "|" + obj["goblinbig_rune1_soc2"] + "|" + obj["goblinbig_rune1_val2"] + "|" + obj["goblinbig_rune2"] + "|" + obj["goblinbig_rune2_soc1"] + "|" + obj["goblinbig_rune2_val1"] + "|" + obj["goblinbig_rune2_soc2"] + "|" + obj["goblinbig_rune2_val2"];
		}
		else
		{
			str_goblinbig = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["skeletonarcher_level"] != null)
		{
			str_skeletonarcher = obj["skeletonarcher_level"] + "|" + obj["skeletonarcher_count"] + "|" + obj["skeletonarcher_rune1"] + "|" + obj["skeletonarcher_rune1_soc1"] + "|" + obj["skeletonarcher_rune1_val1"] + "|" + obj["skeletonarcher_rune1_soc2"] + "|" + obj["skeletonarcher_rune1_val2"] + "|" + obj["skeletonarcher_rune2"] + "|" + obj["skeletonarcher_rune2_soc1"] + "|" + obj["skeletonarcher_rune2_val1"] + "|" + obj["skeletonarcher_rune2_soc2"] + "|" + obj["skeletonarcher_rune2_val2"];
		}
		else
		{
			str_skeletonarcher = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["gabbywarrior_level"] != null)
		{
			str_gabbywarrior = obj["gabbywarrior_level"] + "|" + obj["gabbywarrior_count"] + "|" + obj["gabbywarrior_rune1"] + "|" + obj["gabbywarrior_rune1_soc1"] + "|" + obj["gabbywarrior_rune1_val1"] + "|" + obj["gabbywarrior_rune1_soc2"] + "|" + obj["gabbywarrior_rune1_val2"] + "|" + obj["gabbywarrior_rune2"] + "|" + obj["gabbywarrior_rune2_soc1"] + "|" + obj["gabbywarrior_rune2_val1"] + "|" + obj["gabbywarrior_rune2_soc2"] + "|" + obj["gabbywarrior_rune2_val2"];
		}
		else
		{
			str_gabbywarrior = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["mummybig_level"] != null)
		{
			str_mummybig = obj["mummybig_level"] + "|" + obj["mummybig_count"] + "|" + obj["mummybig_rune1"] + "|" + obj["mummybig_rune1_soc1"] + "|" + obj["mummybig_rune1_val1"] + "|" + obj["mummybig_rune1_soc2"] + "|" + obj["mummybig_rune1_val2"] + "|" + obj["mummybig_rune2"] + "|" + obj["mummybig_rune2_soc1"] + "|" + obj["mummybig_rune2_val1"] + "|" + obj["mummybig_rune2_soc2"] + "|" + obj["mummybig_rune2_val2"];
		}
		else
		{
			str_mummybig = "0|0|x|x|0|x|0|x|x|0|x|0";
		}

		if(obj["reapermagic_level"] != null)
		{
			str_reapermagic = obj["reapermagic_level"] + "|" + obj["reapermagic_count"] + "|" + obj["reapermagic_rune1"] + "|" + obj["reapermagic_rune1_soc1"] + "|" + obj["reapermagic_rune1_val1"] + "|" + obj["reapermagic_rune1_soc2"] + "|" + obj["reapermagic_rune1_val2"] + "|" + obj["reapermagic_rune2"] + "|" + obj["reapermagic_rune2_soc1"] + "|" + obj["reapermagic_rune2_val1"] + "|" + obj["reapermagic_rune2_soc2"] + "|" + obj["reapermagic_rune2_val2"];
		}
		else
		{
			str_reapermagic = "0|0|x|x|0|x|0|x|x|0|x|0";
		}
	}

	/// <summary>
	/// Sends a friend request for the row that holds the clicked button, whose name is the target
	/// uid; success shows text 197.
	/// </summary>
	IEnumerator AskFriend(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);

		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("targetid", g.transform.parent.name);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("AIFRIEND", 0);
				}
				else
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(197));
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("AIFRIEND", 1);
			}

			return;
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "FRIEND/askFriend.php", "ai_askfriend", sv));
	}

	/// <summary>
	/// Fetches one opponent's full data and stores it under the same key the row uses, replacing
	/// the partial entry. For battle rows, only the text before the first '_' of "battleuid_index"
	/// is sent.
	/// </summary>
	IEnumerator LoadUserInfo(string username, string menutype)
	{
		string realusername = username;
		if(menutype == "battlelist")
		{
			realusername = username.Split('_')[0];
		}

		WWWForm form = new WWWForm();
		form.AddField("targetuid", realusername);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("AILOADUSER", 0);
				}
				else
				{
					// Strips the outer array brackets so a one-element array reply deserializes as
					// a single flat object; the replacement applies wherever these pairs occur in
					// the text.
					string temp0 = wwwtext.Replace("[{", "{");
					temp0 = temp0.Replace("}]", "}");

					Dictionary<string, string> obj = JsonConvert.DeserializeObject<Dictionary<string, string>>(temp0);

					SetFriendInfo(obj);

					// Level comes from "pv" instead of -1, so later clicks on this row skip the
					// fetch; "supply" must be present and numeric here.
					_tagAIUser tempclass = new _tagAIUser(obj["n"], int.Parse(obj["pv"]), selectchar, charlevel, int.Parse(obj["supply"].ToString()), petname0, petname1, petlevel0, petlevel1, str_shieldelemental, str_goblinwarrior, str_skeletonarcher, str_goblinbig, str_gabbywarrior, str_goblinmagic, str_mummybig, str_reapermagic);

					switch(menutype)
					{
					case "userlist":
						if(userList.ContainsKey(username))
						{
							userList[username] = tempclass;
						}
						else
						{
							userList.Add(username, tempclass);
						}
						break;

					case "rankerlist":
						if(rankerList.ContainsKey(username))
						{
							rankerList[username] = tempclass;
						}
						else
						{
							rankerList.Add(username, tempclass);
						}
						break;

					case "battlelist":
						// The stored entry takes the current filter as its attacktype, so the row
						// still matches the filter under which it was opened.
						tempclass.attacktype = battleState;
						if(battleList.ContainsKey(username))
						{
							battleList[username] = tempclass;
						}
						else
						{
							battleList.Add(username, tempclass);
						}
						break;
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("AILOADUSER", 1);
			}

			return;
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "AI/getClickUserInfo.php", "ai_getclickuserinfo", sv));
	}

	private GameObject chkFriend;
	private string tempname;

	private Dictionary<string, _tagAIUser> list;

	/// <summary>
	/// Shows a clicked opponent's pets and soldier counts, first waiting for LoadUserInfo when the
	/// entry is still partial. The previously selected row's background is reset and the clicked
	/// row is highlighted. In a state matching none of the branches, list keeps whichever
	/// dictionary it last pointed to.
	/// </summary>
	IEnumerator ClickFriend(GameObject g)
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);

		tempname = g.name;

		if(state == USERLIST)
		{
			if(userList[g.name].level == -1)
			{
				yield return StartCoroutine(LoadUserInfo(g.name, "userlist"));
			}
			list = userList;

			btn_user_score.spriteName = "aiicon_off_myinfo";
			btn_user_result.spriteName = "aiicon_off_reward";


		}
		else if(state == RANK)
		{
			if(rankerList[g.name].level == -1)
			{
				yield return StartCoroutine(LoadUserInfo(g.name, "rankerlist"));
			}
			list = rankerList;

			btn_rank_score.spriteName = "aiicon_off_myinfo";
			btn_rank_result.spriteName = "aiicon_off_reward";
		}
		else if(state == BATTLELIST)
		{
			if(battleList[g.name].level == -1)
			{
				yield return StartCoroutine(LoadUserInfo(g.name, "battlelist"));
			}
			list = battleList;

			btn_battle_score.spriteName = "aiicon_off_myinfo";
		}

		// The pet fields are overwritten with the selected entry's values before the panel is
		// filled from them.
		petname0 = list[tempname].pet0;
		petname1 = list[tempname].pet1;
		petlevel0 = list[tempname].pet0level;
		petlevel1 = list[tempname].pet1level;

		if(chkFriend != null)
		{
			chkFriend.transform.Find("back").GetComponent<UISprite>().spriteName = "biglist_normal";
		}
		chkFriend = g;
		chkFriend.transform.Find("back").GetComponent<UISprite>().spriteName = "biglist_select";

		inner_pet.SetActive(true);

		inner_myscore.SetActive(false);

		inner_result.SetActive(false);

		// An empty pet name hides that pet's icon and level label.
		if(petname0 == string.Empty)
		{
			friendpet_img[0].enabled = false;
			friendpet_label[0].enabled = false;
		}
		else
		{
			friendpet_img[0].enabled = true;
			friendpet_label[0].enabled = true;
			friendpet_img[0].spriteName = "iller_pet_" + petname0;
			friendpet_label[0].text = Language.Instance.GetText(43) + " " + petlevel0;
		}

		if(petname1 == string.Empty)
		{
			friendpet_img[1].enabled = false;
			friendpet_label[1].enabled = false;
		}
		else
		{
			friendpet_img[1].enabled = true;
			friendpet_label[1].enabled = true;
			friendpet_img[1].spriteName = "iller_pet_" + petname1;
			friendpet_label[1].text = Language.Instance.GetText(43) + " " + petlevel1;
		}

		solidier_label[0].text = "x " + list[tempname].solcount[0];
		solidier_label[1].text = "x " + list[tempname].solcount[1];
		solidier_label[2].text = "x " + list[tempname].solcount[2];
		solidier_label[3].text = "x " + list[tempname].solcount[3];
		solidier_label[4].text = "x " + list[tempname].solcount[4];
		solidier_label[5].text = "x " + list[tempname].solcount[5];
		solidier_label[6].text = "x " + list[tempname].solcount[6];
		solidier_label[7].text = "x " + list[tempname].solcount[7];
	}

	private string realname;
	private bool gameStart;

	/// <summary>
	/// Prepares a battle against the row that holds the clicked button. It stops early with text
	/// 441 when "ai_count" is zero or below, fetches full data if the entry is partial, copies it
	/// into CommonValue, then opens the booster popup. A revenge button's row name
	/// "battleuid_index" is cut at the first '_' for game_ainame, while tempname keeps the full key
	/// for the battleList lookup.
	/// </summary>
	public IEnumerator StartAI(GameObject g)
	{
		if(int.Parse(SaveLoadManager.Instance.GetSaveData("ai_count")) <= 0)
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(441));
			yield break;
		}

		tempname = g.transform.parent.name;
		realname = tempname;

		if(g.name == "btn_revenge")
		{
			realname = tempname.Split('_')[0];
		}

		// The friend fields are cleared and the stage set to the AI battle before the opponent
		// fields are filled.
		CommonValue.Instance.game_friendid = string.Empty;
		CommonValue.Instance.game_friendchar = string.Empty;
		CommonValue.Instance.game_friendpet0 = string.Empty;
		CommonValue.Instance.game_friendpet1 = string.Empty;
		DataBase.Instance.selectstage = "aibattle";

		CommonValue.Instance.game_ainame = realname;
		if(state == USERLIST)
		{
			if(userList[tempname].level == -1)
			{
				yield return StartCoroutine(LoadUserInfo(tempname, "userlist"));
			}

			CommonValue.Instance.game_friendnick = userList[tempname].nickname;
			CommonValue.Instance.game_aichar = userList[tempname].select_char;
			CommonValue.Instance.game_aichar_level = userList[tempname].charlevel;
			CommonValue.Instance.game_aipet0 = userList[tempname].pet0;
			CommonValue.Instance.game_aipet0level = userList[tempname].pet0level;
			CommonValue.Instance.game_aipet1 = userList[tempname].pet1;
			CommonValue.Instance.game_aipet1level = userList[tempname].pet1level;
			CommonValue.Instance.game_aisupply = userList[tempname].supply;

			// Copies all eight soldier slots, index for index, into CommonValue's arrays.
			for(int i = 0; i < 8; i++)
			{
				CommonValue.Instance.game_aisolidier[i] = userList[tempname].solcount[i];
				CommonValue.Instance.game_aisolidierlevel[i] = userList[tempname].sollevel[i];
				CommonValue.Instance.game_aisolidierrune1[i] = userList[tempname].rune1[i];
				CommonValue.Instance.game_aisolidierrune1_socket1[i] = userList[tempname].rune1_socket1[i];
				CommonValue.Instance.game_aisolidierrune1_value1[i] = userList[tempname].rune1_value1[i];
				CommonValue.Instance.game_aisolidierrune1_socket2[i] = userList[tempname].rune1_socket2[i];
				CommonValue.Instance.game_aisolidierrune1_value2[i] = userList[tempname].rune1_value2[i];
				CommonValue.Instance.game_aisolidierrune2[i] = userList[tempname].rune2[i];
				CommonValue.Instance.game_aisolidierrune2_socket1[i] = userList[tempname].rune2_socket1[i];
				CommonValue.Instance.game_aisolidierrune2_value1[i] = userList[tempname].rune2_value1[i];
				CommonValue.Instance.game_aisolidierrune2_socket2[i] = userList[tempname].rune2_socket2[i];
				CommonValue.Instance.game_aisolidierrune2_value2[i] = userList[tempname].rune2_value2[i];
			}
		}
		else if(state == BATTLELIST)
		{
			if(battleList[tempname].level == -1)
			{
				yield return StartCoroutine(LoadUserInfo(tempname, "battlelist"));
			}

			CommonValue.Instance.game_friendnick = battleList[tempname].nickname;
			CommonValue.Instance.game_aichar = battleList[tempname].select_char;
			CommonValue.Instance.game_aichar_level = battleList[tempname].charlevel;
			CommonValue.Instance.game_aipet0 = battleList[tempname].pet0;
			CommonValue.Instance.game_aipet0level = battleList[tempname].pet0level;
			CommonValue.Instance.game_aipet1 = battleList[tempname].pet1;
			CommonValue.Instance.game_aipet1level = battleList[tempname].pet1level;
			CommonValue.Instance.game_aisupply = battleList[tempname].supply;

			for(int i = 0; i < 8; i++)
			{
				CommonValue.Instance.game_aisolidier[i] = battleList[tempname].solcount[i];
				CommonValue.Instance.game_aisolidierlevel[i] = battleList[tempname].sollevel[i];
				CommonValue.Instance.game_aisolidierrune1[i] = battleList[tempname].rune1[i];
				CommonValue.Instance.game_aisolidierrune1_socket1[i] = battleList[tempname].rune1_socket1[i];
				CommonValue.Instance.game_aisolidierrune1_value1[i] = battleList[tempname].rune1_value1[i];
				CommonValue.Instance.game_aisolidierrune1_socket2[i] = battleList[tempname].rune1_socket2[i];
				CommonValue.Instance.game_aisolidierrune1_value2[i] = battleList[tempname].rune1_value2[i];
				CommonValue.Instance.game_aisolidierrune2[i] = battleList[tempname].rune2[i];
				CommonValue.Instance.game_aisolidierrune2_socket1[i] = battleList[tempname].rune2_socket1[i];
				CommonValue.Instance.game_aisolidierrune2_value1[i] = battleList[tempname].rune2_value1[i];
				CommonValue.Instance.game_aisolidierrune2_socket2[i] = battleList[tempname].rune2_socket2[i];
				CommonValue.Instance.game_aisolidierrune2_value2[i] = battleList[tempname].rune2_value2[i];
			}
		}

		// Nothing is sent yet; the start request goes out only after BoosterGameStart.
		popup_booster.SetActive(true);
	}
		
	private bool boosterlife_attack;
	private bool boosterlife_shield;

	/// <summary>
	/// With any booster checked, a confirm popup (text 861) calls RealStart by message; with none,
	/// the game starts at once.
	/// </summary>
	private void BoosterGameStart()
	{
		if(boosterlife_attack || boosterlife_shield)
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(861), this.gameObject, "RealStart");
		}
		else
		{
			RealStart();
		}
	}

	private void RealStart()
	{
		StartCoroutine("GameStart2");
	}

	/// <summary>
	/// The gameStart flag stops a second request while one is pending; the callback clears it
	/// whatever the outcome. The form carries session, opponent and booster choices, plus "istuto"
	/// when "tutorialtrigger" lacks "|20|".
	/// </summary>
	IEnumerator GameStart2()
	{
		if(gameStart)
		{
			yield break;
		}

		gameStart = true;

		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("friendid", CommonValue.Instance.game_ainame);
		form.AddField("stagetype", "aibattle");
		form.AddField("boosterattack", boosterlife_attack ? 1 : 0);
		form.AddField("boostershield", boosterlife_shield ? 1 : 0);

		if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|20|"))
		{
			form.AddField("istuto", 1);
		}

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			gameStart = false;

			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("AIGAMESTART", 0);
				}
				else if(wwwtext == "nosession")
				{
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else if(wwwtext == "nocash")
				{
					menuMng.OpenGoCash();
				}
				else if(wwwtext == "noskull")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(441));
				}
				else
				{
					// Booster flags reach CommonValue only after the server accepts the start,
					// since Init cleared them.
					if(boosterlife_attack)
					{
						CommonValue.Instance.aibattle_booster_attack = true;
					}

					if(boosterlife_shield)
					{
						CommonValue.Instance.aibattle_booster_shield = true;
					}

					CommonValue.Instance.worldbattle_guildsolidier = string.Empty;
					SceneManager.Instance.LoadScene("Game");
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("AIGAMESTART", 1);
			}

			return;
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/startGame.php", "ai_startgame", sv));
	}

	/// <summary>
	/// StopAllCoroutines stops only coroutines on this component; requests already started on
	/// BackGround keep running and their callbacks can still fire.
	/// </summary>
	public void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Hides this panel before the barracks opens.
	/// </summary>
	public void GoSolidier()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		gameObject.SetActive(false);
		menuMng.OpenBarracks();
	}

	private void BoosterPriceCheck()
	{

	}

	/// <summary>
	/// Toggles the booster named by the clicked button's parent and shows or hides its check mark
	/// to match.
	/// </summary>
	private void BoosterClick(GameObject g)
	{
		switch(g.transform.parent.name)
		{
		case "booster_attack":

			if(boosterlife_attack)
			{
				boosterlife_attack = false;
				check_booster_attack.SetActive(false);
			}
			else
			{
				boosterlife_attack = true;
				check_booster_attack.SetActive(true);
			}

			break;

		case "booster_shield":

			if(boosterlife_shield)
			{
				boosterlife_shield = false;
				check_booster_shield.SetActive(false);
			}
			else
			{
				boosterlife_shield = true;
				check_booster_shield.SetActive(true);
			}

			break;
		}
	}

	private void CloseBooster()
	{
		popup_booster.SetActive(false);
	}

	/// <summary>
	/// Stops this component's coroutines and clears isFirst so the next Init registers the panel
	/// again, then hands the panel back to the menu manager.
	/// </summary>
	public void Close()
	{
		StopAllCoroutines();

		isFirst = false;

		menuMng.PushPopup(this.gameObject);
		menuMng.CloseBigPanel(this.gameObject);
	}
}
