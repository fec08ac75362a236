using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings and the state that one scene leaves for the next: the server addresses, the ids the
/// build sets, the opponent of an AI, friend or world battle, the pending stage-open effects of
/// the menu, the continue (repeat play) options and running totals, and a few lookups on
/// soldiers, runes and world battle ranks. Lives for the whole run; nothing here is saved.
/// </summary>
public class CommonValue
{
	private CommonValue() { }

	static CommonValue instance;
	public static CommonValue Instance {
		get {
			if (instance == null) {
				instance = new CommonValue();
			}
			return instance;
		}
	}

	//--------------------------------------
	// Servers. SplashDummyManager sets them per country; these defaults name this machine.
	public string rootip = "http://127.0.0.1:8080/";
	public string ip = "http://127.0.0.1:8080/SCRIPTS/";
	public string noticeip = "http://127.0.0.1:8080/NOTICE/";
	public string downloadrootip = "http://127.0.0.1:8080/DOWNLOAD/";
	public string downloadip = "http://127.0.0.1:8080/DOWNLOAD/";
	public string chatip = "127.0.0.1";
	public int chatport = 2005;

	// Server-side ids of the helper friend and of the tutorial battles.
	public string id_haetnim = string.Empty;
	public string id_battletuto = string.Empty;
	public string id_dreamtuto = string.Empty;

	public string deviceID = string.Empty;

	//--------------------------------------
	// Menu flow
	public bool firstview;
	public bool isTutoring;
	public bool isNextLevelUp;
	public bool isNextGoldCartAlert;
	public bool openLose;
	public bool beforelose;
	public bool event_animal;

	// Stage-open effects waiting for the menu; -1 means none.
	public int selectTema = -1;
	public int nextInfoOpenTema = -1;
	public int nextInfoOpenStage = -1;
	public int nextStarOpenTema = -1;
	public int nextStarOpenStage = -1;
	public int nextStarRewardStage = -1;
	public int openMode_Tema = -1;

	// Main story scene
	public bool mainstory_nextplay;
	public bool mainstory_replay;
	public string mainstory_type = string.Empty;
	public int mainstory_tema;
	public int mainstory_stage;

	//--------------------------------------
	// In battle
	public bool ingame_auto_char;
	public bool ingame_auto_solidier;
	public bool ingame_fast;

	// Continue (repeat play): the stop conditions the player ticked and what the run gathered.
	private bool continueLife;
	private bool continueResult;
	public bool continue_food;
	public bool continue_gold;
	public bool continue_item;
	public bool continue_lose;
	public bool continue_shop;
	public bool continue_solidier;
	public int continue_get_exp;
	public Dictionary<string, int> continue_get_item = new Dictionary<string, int>();
	public Dictionary<string, int> continue_get_solidier = new Dictionary<string, int>();

	//--------------------------------------
	// Friend village and friend help
	public string game_friendid = string.Empty;
	public string game_friendnick = string.Empty;
	public string game_friendchar = string.Empty;
	public int game_friendlevel;
	public string game_friendpet0 = string.Empty;
	public string game_friendpet1 = string.Empty;
	public int friend_pig;
	public int friend_squirrel;
	public int friendMaxPumasi;
	public int friendPumasiCount;

	//--------------------------------------
	// AI battle opponent; the arrays follow Constants.NAMELIST_SOLIDIER.
	public string game_ainame = string.Empty;
	public string game_aichar = string.Empty;
	public int game_aichar_level;
	public string game_aipet0 = string.Empty;
	public string game_aipet1 = string.Empty;
	public int game_aipet0level;
	public int game_aipet1level;
	public int game_aisupply;
	public int[] game_aisolidier = new int[Constants.MAX_SOLIDIER];
	public int[] game_aisolidierlevel = new int[Constants.MAX_SOLIDIER];
	public string[] game_aisolidierrune1 = new string[Constants.MAX_SOLIDIER];
	public string[] game_aisolidierrune1_socket1 = new string[Constants.MAX_SOLIDIER];
	public string[] game_aisolidierrune1_socket2 = new string[Constants.MAX_SOLIDIER];
	public float[] game_aisolidierrune1_value1 = new float[Constants.MAX_SOLIDIER];
	public float[] game_aisolidierrune1_value2 = new float[Constants.MAX_SOLIDIER];
	public string[] game_aisolidierrune2 = new string[Constants.MAX_SOLIDIER];
	public string[] game_aisolidierrune2_socket1 = new string[Constants.MAX_SOLIDIER];
	public string[] game_aisolidierrune2_socket2 = new string[Constants.MAX_SOLIDIER];
	public float[] game_aisolidierrune2_value1 = new float[Constants.MAX_SOLIDIER];
	public float[] game_aisolidierrune2_value2 = new float[Constants.MAX_SOLIDIER];
	public bool aibattle_booster_attack;
	public bool aibattle_booster_shield;

	//--------------------------------------
	// World battle: the target, its owner and soldiers, and the player's own side at the start.
	public string worldbattle_id = string.Empty;
	public string worldbattle_revengeUID = string.Empty;
	public bool worldbattle_isFriendly;
	public bool worldbattle_isRevenge;
	public string worldbattle_nick = string.Empty;
	public string worldbattle_guild = string.Empty;
	public int worldbattle_guildprofile;
	public string worldbattle_guildsolidier = string.Empty;
	public int worldbattle_playerlevel;
	public int worldbattle_enemygold;
	public int worldbattle_enemyfood;
	public int worldbattle_myrank;
	public int worldbattle_allrankcount;
	public int worldbattle_mygold;
	public int worldbattle_myfood;
	public int worldbattle_maxgold;
	public int worldbattle_maxfood;
	public bool worldbattle_fullgold;
	public bool worldbattle_fullfood;
	public int worldbattle_mycost;
	public int worldbattle_myziplevel;
	public float worldbattle_zoom = 1f;
	public int[] worldbattle_solidier_level = new int[Constants.MAX_SOLIDIER];
	public string[] worldbattle_solidier_rune1 = new string[Constants.MAX_SOLIDIER];
	public string[] worldbattle_solidier_rune1_socket1 = new string[Constants.MAX_SOLIDIER];
	public string[] worldbattle_solidier_rune1_socket2 = new string[Constants.MAX_SOLIDIER];
	public float[] worldbattle_solidier_rune1_value1 = new float[Constants.MAX_SOLIDIER];
	public float[] worldbattle_solidier_rune1_value2 = new float[Constants.MAX_SOLIDIER];
	public string[] worldbattle_solidier_rune2 = new string[Constants.MAX_SOLIDIER];
	public string[] worldbattle_solidier_rune2_socket1 = new string[Constants.MAX_SOLIDIER];
	public string[] worldbattle_solidier_rune2_socket2 = new string[Constants.MAX_SOLIDIER];
	public float[] worldbattle_solidier_rune2_value1 = new float[Constants.MAX_SOLIDIER];
	public float[] worldbattle_solidier_rune2_value2 = new float[Constants.MAX_SOLIDIER];

	//--------------------------------------
	// Continue mode: while the life is on, every result screen starts the next play by itself;
	// a stop condition turns it off and leaves the result to be shown in the menu.
	public bool GetContinueLife() {
		return continueLife;
	}

	public void SetContinueLife(bool life) {
		continueLife = life;
	}

	public bool GetContinueResult() {
		return continueResult;
	}

	public void SetContinueResult(bool show) {
		continueResult = show;
	}

	/// <summary>
	/// Drops every pending stage-open effect and the theme to come back to, so the menu opens
	/// on the map. The mode opening of a new theme (openMode_Tema) is kept.
	/// </summary>
	public void ResetStageOpen() {
		selectTema = -1;
		nextInfoOpenTema = -1;
		nextInfoOpenStage = -1;
		nextStarOpenTema = -1;
		nextStarOpenStage = -1;
		nextStarRewardStage = -1;
	}

	/// <summary>
	/// The slot of a soldier type in the per-soldier arrays, the order of
	/// Constants.NAMELIST_SOLIDIER; -1 for a name that is not in it.
	/// </summary>
	public int GetSolidierNum(string name) {
		return System.Array.IndexOf(Constants.NAMELIST_SOLIDIER, name);
	}

	public int ReturnSolidierNumber(string name) {
		return GetSolidierNum(name);
	}

	public static bool isStringNull(string str) {
		return string.IsNullOrEmpty(str);
	}

	/// <summary>
	/// The side of a building's square footprint in map cells: tile type n covers n by n.
	/// </summary>
	public static int GetTileSize(int tiletype) {
		return tiletype;
	}

	//--------------------------------------
	// Runes, by grade (Constants.RUNE_GRADE_LOWEST to RUNE_GRADE_PRIVATE).
	static readonly string[] RUNE_GRADE_NAME = { "Common", "Uncommon", "Rare", "Epic", "Legendary", "Exclusive" };

	public Color GetRuneColor(int grade) {
		switch (grade) {
		case Constants.RUNE_GRADE_LOWER:
			return Constants.BUILDCOLOR_GREEN;
		case Constants.RUNE_GRADE_MIDDLE:
			return Constants.COLOR_DEFAULTBLUE;
		case Constants.RUNE_GRADE_HIGH:
			return new Color(0.7f, 0.4f, 1f);
		case Constants.RUNE_GRADE_BEST:
			return Constants.COLOR_DEFAULTYELLOW;
		case Constants.RUNE_GRADE_PRIVATE:
			return Constants.COLOR_DEFAULTRED;
		}
		return Color.white;
	}

	/// <summary>
	/// The text of a rune property; "grade" gives the grade's name.
	/// </summary>
	public string GetRuneText(string type, int value) {
		if (type == "grade" && value >= Constants.RUNE_GRADE_LOWEST && value <= RUNE_GRADE_NAME.Length) {
			return RUNE_GRADE_NAME[value - 1];
		}
		return string.Empty;
	}

	//--------------------------------------
	// World battle tiers: a rank falls in the first tier whose share of all ranked players
	// reaches it (top 1 %, 5 %, 20 %, 50 %, the rest). Unranked players are in the last tier.
	static readonly float[] WORLDBATTLE_TEAR_SHARE = { 0.01f, 0.05f, 0.2f, 0.5f, 1f };
	// Percent of the goods kept when exchanging gold and food, per tier.
	static readonly int[] WORLDBATTLE_TEAR_TAX = { 90, 80, 70, 60, 50 };

	/// <summary>
	/// A value of the world battle tier of a rank among allcount players: "tax" gives the
	/// exchange rate in percent, anything else the tier itself (1 is the best).
	/// </summary>
	public string GetWorldBattleTear(string type, int rank, int allcount) {
		int tear = WORLDBATTLE_TEAR_SHARE.Length;
		if (rank > 0 && allcount > 0) {
			tear = 1;
			while (tear < WORLDBATTLE_TEAR_SHARE.Length && rank > WORLDBATTLE_TEAR_SHARE[tear - 1] * allcount) {
				tear++;
			}
		}
		if (type == "tax") {
			return WORLDBATTLE_TEAR_TAX[tear - 1].ToString();
		}
		return tear.ToString();
	}
}
