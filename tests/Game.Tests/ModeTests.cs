using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The village's other battle modes, through the game's own scripts as the start joins them: the daily
/// stages, the infinity dungeon, the AI battle.
/// </summary>
public class ModeTests
{
	/// <summary>From the stage panel's start to the battle's result, played: the soldiers sent and the hero's shots touched at the monsters.</summary>
	static void PlayToTheResult()
	{
		GameRun.RunUntil(() => Player.FindActive("root_info") != null, "the stage panel");
		GameRun.Click("root_info", "btn_start");
		GameRun.RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && !GameManager.Instance.readying, "the battle");
		GameRun.RunUntil(() => MonsterManager.Instance.AliveMonsterList.Count > 0, "the monsters");
		GameRun.RunUntil(() => { GameRun.PlayBattle(); return GameManager.Instance.GetGameFinish(); }, "the end of the battle");
	}

	/// <summary>From the village at level 20 through the AI panel's first opponent and the boosters to the battle.</summary>
	static GameManager ToAnAiBattle(GameRun run)
	{
		run.ReloadVillageAtLevel(20, "btn_ai");
		GameRun.Click("btn_ai");
		GameRun.RunUntil(() => Player.FindActive("root_list_user") != null && GameRun.Under("root_list_user", "btn_battle") != null, "the opponents");
		GameRun.Click("root_list_user", "btn_battle");
		GameRun.RunUntil(() => Player.FindActive("popup_booster") != null, "the boosters");
		GameRun.Click("btn_gamestart");
		return GameRun.ToTheBattle();
	}

	[Fact]
	public void DailyStage_FromItsIcon_IsPlayedToItsResult_AndASkullIsSpent()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(10, "btn_daily");
			GameRun.Click("btn_daily");
			GameRun.RunUntil(() => Player.FindActive("root_right") != null && GameRun.Under("root_right", "btn_start") != null, "today's stages");
			GameRun.Click("root_right", "btn_start");
			PlayToTheResult();
			GameRun.BackToTheVillage();
			// The stage's seed (2 in its row) in gold skulls, on both sides.
			lock (run.Store) Assert.Equal(3, run.Store.State.Users[DataBase.Instance.uid].I("daily_count"));
			Assert.Equal("3", SaveLoadManager.Instance.GetSaveData("daily_count"));

			// With no gold skull left the stage is refused.
			lock (run.Store) run.Store.State.Users[DataBase.Instance.uid].Set("daily_count", 0);
			run.ReloadVillageAtLevel(10, "btn_daily");
			GameRun.Click("btn_daily");
			GameRun.RunUntil(() => Player.FindActive("root_right") != null && GameRun.Under("root_right", "btn_start") != null, "today's stages");
			GameRun.Click("root_right", "btn_start");
			Assert.Equal("Not enough gold skulls.", SaveLoadManager.Instance.menuMng.label_window.text);
			Assert.Null(Player.FindActive("root_info"));
		}
	}

	[Fact]
	public void InfinityFloor_IsWon_AndItsCoinsBuyInTheDungeonsShop()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(300, "btn_infinity");
			GameRun.Click("btn_infinity");
			GameRun.RunUntil(() => Player.FindActive("INFINITY(Clone)") != null && GameRun.Under("INFINITY(Clone)", "1") != null, "the floors");
			GameRun.Click("INFINITY(Clone)", "1");
			PlayToTheResult();
			Assert.Equal(GameManager.RESULT_WIN, GameManager.Instance.GetWin());
			Assert.Null(Player.FindActive("aigateObj1")); // the floor's one gate stands, as `show` finds the gates
			lock (run.Store) Assert.Equal(2, run.Store.State.Users[DataBase.Instance.uid].I("infinitystage"));

			// Back in the village, the coins won buy a sweep ticket in the dungeon's shop.
			GameRun.BackToTheVillage();
			int coins = SaveLoadManager.Instance.GetProperty("infinitycoin");
			Assert.True(coins >= 5, "coins won: " + coins);
			GameRun.Click("btn_infinity");
			GameRun.RunUntil(() => Player.FindActive("INFINITY(Clone)") != null && GameRun.Under("INFINITY(Clone)", "sotang") != null, "the dungeon's shop");
			GameRun.Click("INFINITY(Clone)", "menu_shop");
			GameRun.Click("sotang");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("infinitycoin") == coins - 5, "the coins paid");
			lock (run.Store)
			{
				Assert.Equal(coins - 5, run.Store.State.Users[DataBase.Instance.uid].I("infinitycoin"));
				Assert.Equal(1, run.Store.State.Users[DataBase.Instance.uid].I("sotang"));
			}
		}
	}

	[Fact]
	public void AiBattle_AgainstAListedOpponent_IsWonOrLost_Recorded_AndASkullIsSpent()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(20, "btn_ai");
			GameRun.Click("btn_ai");
			GameRun.RunUntil(() => Player.FindActive("root_list_user") != null && GameRun.Under("root_list_user", "btn_battle") != null, "the opponents");
			Transform row = Player.FindActive("root_list_user").transform.GetChild(0);
			string opponent = row.name;
			Player.Click(row.gameObject);
			Player.Click(row.Find("btn_battle").gameObject);
			GameRun.RunUntil(() => Player.FindActive("popup_booster") != null, "the boosters");
			GameRun.Click("btn_gamestart");
			GameRun.RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && !GameManager.Instance.readying, "the battle");
			// The opponent's army comes out and fights: the battle ends in a win or a loss, not a draw on the timer.
			GameRun.RunUntil(() => GameManager.Instance.solidierMng != null && GameManager.Instance.solidierMng.aialiveSolidierList.Count > 0, "the opponent's soldiers");
			GameRun.RunUntil(() => GameManager.Instance.GetGameFinish(), "the end of the battle");
			int win = GameManager.Instance.GetWin();
			Assert.NotEqual(GameManager.RESULT_DRAW, win);
			lock (run.Store)
			{
				var me = run.Store.State.Users[DataBase.Instance.uid];
				Assert.Equal(4, me.I("ai_count"));
				Assert.Equal(win == GameManager.RESULT_WIN ? 1030 : 980, me.I("ai_battlescore"));
				Assert.Contains(run.Store.State.AiBattles, b => b.Attacker == me.Uid && b.Defender == opponent);
			}
			// The result shows the score and the rank; back in the village the panel opens again.
			GameRun.RunUntil(() => Player.FindActive("value_aiscore") != null && Player.FindActive("value_aiscore").GetComponent<UILabel>().text != string.Empty, "the score");
			Assert.StartsWith(win == GameManager.RESULT_WIN ? "1030" : "980", Player.FindActive("value_aiscore").GetComponent<UILabel>().text);
			Assert.Contains("->", Player.FindActive("value_airank").GetComponent<UILabel>().text);
			// The battle's join reward waits on the right side's rewards, and, once its day is over, the day's rank reward:
			// its button takes them into the mail, as the popup tells them.
			GameServerStandIn.Store.Ahead = TimeSpan.FromDays(1);
			try
			{
				GameRun.Click("resultObj", "btn_start");
				GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("root_list_user") != null && GameRun.Under("root_list_user", "btn_battle") != null, "the panel again");
				GameRun.Click("rootback_0", "icon_result");
				GameRun.RunUntil(() => !Player.Locked(GameRun.Under("inner_result", "btn_result")), "the lit reward button");
				GameRun.Click("inner_result", "btn_result");
				GameRun.RunUntil(() => Player.FindActive("popup_result") != null, "the reward's popup");
			}
			finally { GameServerStandIn.Store.Ahead = TimeSpan.Zero; }
			Assert.Equal("Rank reward: 10\nJoin reward: 1", Player.FindActive("popup_result").GetComponent<ResultPopup>().label_info.text);
			string rankMail;
			lock (run.Store)
			{
				Assert.Equal(new[] { "#aibattle1# cash 10", "#aibattle2# cash 1" }, run.Me.Mails.Select(m => m.Tag + " " + m.Kind + " " + m.Count));
				Assert.Equal(0, run.Me.I("ai_result_rank_count") + run.Me.I("ai_result_join_count"));
				rankMail = run.Me.Mails[0].Id;
			}
			GameRun.Click("popup_result", "btn_resultclose");
			Assert.Null(Player.FindActive("popup_result"));
			GameRun.Click("mainicon_mail");
			GameRun.RunUntil(() => Player.FindActive(rankMail) != null, "the mail list");
			Assert.Equal("AI battle rank reward", Player.FindActive(rankMail).transform.Find("label_info").GetComponent<UILabel>().text);

			// With no skull left the battle is refused.
			lock (run.Store) run.Store.State.Users[DataBase.Instance.uid].Set("ai_count", 0);
			run.ReloadVillageAtLevel(20, "btn_ai");
			GameRun.Click("btn_ai");
			GameRun.RunUntil(() => Player.FindActive("root_list_user") != null && GameRun.Under("root_list_user", "btn_battle") != null, "the opponents");
			GameRun.Click("root_list_user", "btn_battle");
			GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng.label_window.text != string.Empty, "the refusal");
			Assert.Equal("Not enough skulls.", SaveLoadManager.Instance.menuMng.label_window.text);
			Assert.Null(Player.FindActive("popup_booster"));
		}
	}

	/// <summary>The AI panel's other controls: the right side's score and rewards with their tabs, the list's
	/// refresh (free, then for cash within eight hours), a ranker's army and friend request, the record's lost
	/// defences sorted by time both ways and a revenge's boosters, the boosters closed, and the way to the barracks.</summary>
	[Fact]
	public void AiPanel_RightSide_Refresh_RecordSort_Boosters_AndBarracks()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Two villages attacked the player, an hour apart and won (what other players did).
			lock (run.Store)
				foreach (int hours in new[] { 2, 1 })
					run.Store.State.AiBattles.Add(new GameServerStandIn.AiRecord { Id = "d" + hours, Attacker = hours == 2 ? "501" : "502", Defender = run.Me.Uid, Result = "win", Time = GameServerStandIn.Store.T(DateTime.Now.AddHours(-hours)) });
			run.ReloadVillageAtLevel(20, "btn_ai");
			GameRun.Click("btn_ai");
			AiBattle ai = (AiBattle)UnityEngine.Object.FindObjectOfType(typeof(AiBattle));
			// The list's rows are in once its request is answered.
			Func<bool> listed = () => !ai.label_status.enabled && GameRun.Under("root_list_user", "btn_battle") != null;
			GameRun.RunUntil(listed, "the opponents");

			GameRun.Click("rootback_0", "icon_result");
			Assert.True(Player.FindActive("inner_result") != null && Player.FindActive("inner_myscore") == null);
			GameRun.Click("inner_result", "btn_join");
			Assert.True(Player.FindActive("inner_result_join") != null && Player.FindActive("inner_result_rank") == null);
			GameRun.Click("rootback_0", "icon_score");
			Assert.True(Player.FindActive("inner_myscore") != null && Player.FindActive("inner_result") == null);

			MenuManager menu = SaveLoadManager.Instance.menuMng;
			GameRun.Click("btn_refresh");
			Assert.Equal(Language.Instance.GetText(435), menu.label_window.text);
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => run.Me.S("ai_usertime") != "2017-01-01 00:00:00" && listed(), "the free refresh");
			Assert.Null(Player.FindActive("popup_window"));
			GameRun.Click("btn_refresh");
			Assert.Equal(Language.Instance.GetText(190), menu.label_window.text);
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => run.Me.I("cash") == 90 && listed(), "the paid refresh");

			// The ranking: a ranker's row shows its army, its btn_friend asks the ranker to be a friend (none on the player's own row).
			GameRun.Click("menu_rank");
			GameRun.RunUntil(() => GameRun.Under("root_list_rank", "190") != null && GameRun.Under("root_list_rank", run.Me.Uid) != null, "the ranking");
			Assert.Null(GameRun.Under(run.Me.Uid, "btn_friend"));
			GameRun.Click("root_list_rank", "190");
			GameRun.RunUntil(() => GameRun.Text("solidier_label0") == "x 4", "the ranker's army");
			GameRun.Click("190", "btn_friend");
			GameRun.RunUntil(() => menu.label_window.text == Language.Instance.GetText(197), "the request sent");
			lock (run.Store) Assert.True(run.Store.State.Users["190"].Friends.Contains(run.Me.Uid) && run.Store.State.Users["190"].I("newfriend") == 1);
			GameRun.Click("popup_window_btn_close");

			GameRun.Click("menu_battlelist");
			GameRun.RunUntil(() => Player.FindActive("root_list_battle") != null && Player.FindActive("root_list_battle").transform.childCount == 2, "the record");
			GameRun.Click("icon_list_shield");
			Transform root = Player.FindActive("root_list_battle").transform, older = root.Find("501_0"), newer = root.Find("502_1");
			Assert.True(older.gameObject.activeSelf && newer.gameObject.activeSelf);
			GameRun.Click("btn_sort");
			Assert.True(older.localPosition.y == 0 && newer.localPosition.y == -100);
			Assert.Equal(Language.Instance.GetText(717), GameRun.Text("battlelist_sort_label"));
			GameRun.Click("btn_sort");
			Assert.True(newer.localPosition.y == 0 && older.localPosition.y == -100);
			Assert.Equal(Language.Instance.GetText(718), GameRun.Text("battlelist_sort_label"));

			// A lost defence's revenge: the boosters against its attacker.
			GameRun.Click("501_0", "btn_revenge");
			GameRun.RunUntil(() => Player.FindActive("popup_booster") != null, "the revenge's boosters");
			Assert.Equal("501", CommonValue.Instance.game_ainame);
			GameRun.Click("popup_booster", "btn_close");

			GameRun.Click("menu_userlist");
			GameRun.RunUntil(listed, "the opponents");
			GameRun.Click("root_list_user", "btn_battle");
			GameRun.RunUntil(() => Player.FindActive("popup_booster") != null, "the boosters");
			GameRun.Click("popup_booster", "btn_close");
			Assert.Null(Player.FindActive("popup_booster"));

			GameRun.Click("inner_myscore", "btn_solidier");
			GameRun.RunUntil(() => Player.FindActive("root_sol") != null, "the barracks");
			Assert.Null(Player.FindActive("root_list_user"));
		}
	}

	/// <summary>The tool build (GAME_TOOL=1): the title goes to the stage tool, whose test battle starts
	/// with the soldiers' levels and counts typed into its inputs, and the hero, pet and scroll picked.</summary>
	[Fact]
	public void StageTool_StartsItsTestBattle_WithTheTypedLevels()
	{
		Environment.SetEnvironmentVariable("GAME_TOOL", "1");
		try
		{
			using (GameRun run = new GameRun())
			{
				GameRun.RunUntil(() => Player.FindActive("btn_promiss") != null, "the terms panel");
				GameRun.Click("btn_promiss1");
				GameRun.Click("btn_promiss2");
				GameRun.Click("btn_promiss");
				GameRun.RunUntil(() => Player.FindActive("popupBtn") != null, "the download prompt");
				GameRun.Click("popupBtn");
				GameRun.RunUntil(() => Player.SceneName == "Title", "the title");
				GameRun.Click("btn_start");
				GameRun.RunUntil(() => Player.SceneName == "ToolGame" && Player.FindActive("btn_teststart") != null, "the stage tool");
				Player.Frames(2);
				Type("card_1/lv", "3");
				Type("card_1/count", "2");
				Type("input_stage", "1");
				// Stage 1's wave file against its meta: both its monsters allowed.
				GameRun.Click("btn_checkmeta");
				Assert.Equal("Goblin warrior : 4 /  일치\nFire slime : 4 /  일치\n", Player.FindActive("label_stageinfo").GetComponent<UILabel>().text);
				// The fire slime's card (its number, 4) on the first monster panel puts it on the cursor at the level typed.
				GameRun.Click(">>");
				GameRun.Click("bunt2");
				Type("4/lv", "5");
				GameRun.Click("Card1", "4");
				GameObject cursor = Player.FindActive("_monster_Img");
				Assert.Equal("4", cursor.transform.Find("name").GetChild(0).name);
				Assert.Equal("5", cursor.transform.Find("Lv").GetChild(0).name);
				GameRun.Click("<<");
				Assert.Null(Player.FindActive("_monster_Img"));
				// The loadout: the next hero (frank), the first pet's type (air) and its grade up (lower) at level 3, the first scroll slot's next scroll (heal).
				GameRun.Click("_open2", "1");
				GameRun.Click("_open0", "0_2");
				GameRun.Click("_open0", "0_1");
				Type("_open0/lv", "3");
				GameRun.Click("_open3", "scroll0");
				GameRun.Click("btn_teststart");
				GameRun.RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && GameManager.Instance.solidierMng != null, "the test battle");
				Assert.Equal(3, SaveLoadManager.Instance.GetSolidierLevel("goblinwarrior"));
				Assert.Equal(2, GameManager.Instance.amountSolidier[1]);
				Assert.Equal("frank", SaveLoadManager.Instance.GetSelectChar());
				Assert.Equal(new SaveLoadManager._tagPetInven("air", "lower", 3), SaveLoadManager.Instance.petInven["test0"]);
				Assert.Equal("heal", SaveLoadManager.Instance.scrollInven["testscroll0"]);
				GameRun.RunUntil(() => MonsterManager.Instance.AliveMonsterList.Count > 0, "the monsters");
			}
		}
		finally { Environment.SetEnvironmentVariable("GAME_TOOL", null); }
	}

	/// <summary>The stage tool's pages, card tabs and modes: ">>" shows the monsters' page, "bunt3" its third card
	/// panel, the mode saved, the daily (or infinity) menu's load and save of its wave file, and its test battle starts the typed stage of that mode.</summary>
	[Theory]
	[InlineData("daily")]
	[InlineData("infinity")]
	public void StageTool_PagesTabsAndTheModesTestBattles(string mode)
	{
		Environment.SetEnvironmentVariable("GAME_TOOL", "1");
		try
		{
			using (GameRun run = new GameRun())
			{
				run.BootToStart();
				GameRun.RunUntil(() => Player.SceneName == "ToolGame" && Player.FindActive("btn_teststart") != null, "the stage tool");
				Player.Frames(2);
				ToolGameManager tool = Player.FindActive("ToolGameManager").GetComponent<ToolGameManager>();
				GameRun.Click(">>");
				Assert.Equal(1250f, Camera.main.transform.localPosition.x);
				Assert.Null(Player.FindActive("Card0")); // as `show Card0` finds the panels
				GameRun.Click("bunt3");
				Assert.Same(tool.Card[2], Player.FindActive("Card2"));
				GameRun.Click("<<");
				Assert.True(tool.Card[0].activeSelf);
				GameRun.Click(mode + "but");
				Assert.Null(Player.FindActive("stsgeMenu"));
				GameRun.Click("btn_datasave");
				Assert.Equal(mode, PlayerPrefs.GetString("tool_stagetype"));

				// Daily stage 1-1's (infinity floor 1's) waves loaded into the map's cells, then saved as stage 1-9 (floor 9).
				if (mode == "daily") Type("input_tema_daily", "1");
				Type("input_stage_" + mode, "1");
				GameRun.Click(mode + "Menu", "btn_" + mode + "load");
				int waves = mode == "daily" ? 8 : 10;
				Assert.Equal(waves, tool.createInfo.Count);
				Type("input_stage_" + mode, "9");
				GameRun.Click(mode + "Menu", "btn_" + mode + "save");
				string saved = System.IO.Path.Combine(Application.dataPath, mode == "daily" ? "Resources/Stage/daily/daily1-9.json" : "Resources/Stage/infinity/infinity9.json");
				try { Assert.Equal(waves, JObject.Parse(System.IO.File.ReadAllText(saved))["root"]["stageInfo"].Count()); }
				finally { System.IO.File.Delete(saved); }
				Type("input_stage_" + mode, "1");
				GameRun.Click(mode + "Menu", "btn_" + mode + "test_start");
				GameRun.RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && GameManager.Instance.solidierMng != null, "the test battle");
				GameRun.RunUntil(() => MonsterManager.Instance.AliveMonsterList.Count > 0, "the monsters");
				Assert.Equal(mode, DataBase.Instance.selectstage);
				lock (run.Store) Assert.Equal(mode, run.Me.S("play_type"));
			}
		}
		finally { Environment.SetEnvironmentVariable("GAME_TOOL", null); }
	}

	/// <summary>The stages' menu: stage 1 loaded into the map's cells, the fire slime put into an empty cell at level 5 (the
	/// finger held on it) and a loaded one taken off with the right button, saved as stage 1, and the test battle plays that file.</summary>
	[Fact]
	public void StageTool_PlacesAndTakesOffMonsters_SavesTheStage()
	{
		Environment.SetEnvironmentVariable("GAME_TOOL", "1");
		string saved = System.IO.Path.Combine(Application.dataPath, "Resources/Stage/stage/stage1.json");
		string original = System.IO.File.ReadAllText(saved);
		try
		{
			using (GameRun run = new GameRun())
			{
				run.BootToStart();
				GameRun.RunUntil(() => Player.SceneName == "ToolGame" && Player.FindActive("btn_teststart") != null, "the stage tool");
				Player.Frames(2);
				GameRun.Click("stsgebut");
				Type("input_stage", "1");
				GameRun.Click("stsgeMenu", "btn_load");
				// Its waves 1.5 s apart, three columns at the 0.5 s step: the last, a fire slime, in col_25's row 5.
				Assert.NotNull(GameRun.Under("col_25", "sprite"));
				GameRun.Click(">>");
				GameRun.Click("bunt2");
				Type("4/lv", "5");
				GameRun.Click("Card1", "4");
				// The page's middle is col_35; 62 points up, its row 3.
				Player.Drag(new Vector2(640, 422), new Vector2(640, 422), null);
				Assert.Equal("4", GameRun.Under("col_35", "sprite").transform.parent.Find("name").GetChild(0).name);
				Player.Right(new Vector2(140, 355));
				Assert.Null(GameRun.Under("col_25", "sprite"));
				GameRun.Click("stsgeMenu", "btn_save");
				JToken[] waves = JObject.Parse(System.IO.File.ReadAllText(saved))["root"]["stageInfo"].ToArray();
				Assert.Equal(8, waves.Length);
				Assert.Equal("4 6.5 3 5", string.Join(" ", new[] { "number", "time", "row", "level" }.Select(k => (string)waves[7][k])));
				GameRun.Click("<<");
				GameRun.Click("btn_teststart");
				GameRun.RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && MonsterManager.Instance != null && MonsterManager.Instance.createInfo.Count == 8, "the test battle");
				Assert.Equal(3, MonsterManager.Instance.createInfo[7].row);
			}
		}
		finally
		{
			System.IO.File.WriteAllText(saved, original);
			Environment.SetEnvironmentVariable("GAME_TOOL", null);
		}
	}

	/// <summary>The stages' menu loading stage 1 at a time step of 0.3 s, which its delays (2 s, then 1.5 s) are no whole number of:
	/// each monster in the nearest column, the last at 12.5 s in col_42.</summary>
	[Fact]
	public void StageTool_LoadsAStageAtAStepItsDelaysAreNoMultipleOf()
	{
		Environment.SetEnvironmentVariable("GAME_TOOL", "1");
		try
		{
			using (GameRun run = new GameRun())
			{
				run.BootToStart();
				GameRun.RunUntil(() => Player.SceneName == "ToolGame" && Player.FindActive("btn_teststart") != null, "the stage tool");
				Player.Frames(2);
				ToolGameManager tool = Player.FindActive("ToolGameManager").GetComponent<ToolGameManager>();
				GameRun.Click("stsgebut");
				Type("input_stage", "1");
				tool._Time_imput.value = "0.3";
				GameRun.Click("stsgeMenu", "btn_load");
				Assert.NotNull(GameRun.Under("col_42", "sprite"));
			}
		}
		finally { Environment.SetEnvironmentVariable("GAME_TOOL", null); }
	}

	/// <summary>What the start's `input NAME TEXT` does.</summary>
	static void Type(string path, string text)
	{
		string[] names = path.Split('/');
		UIInput input = (names.Length > 1 ? GameRun.Under(names[0], names[1]) : Player.FindActive(names[0])).GetComponent<UIInput>();
		input.value = text;
		input.Submit();
	}

	[Fact]
	public void InTheInfinityDungeon_FrankWalksWhileAMoveButtonIsHeld()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Frank, as the lab would have given him in time, picked in the house.
			lock (run.Store) run.Me.Set("frank", 1);
			run.ReloadVillageAtLevel(300, "btn_infinity");
			GameRun.OpenHouse();
			GameRun.Click("MYZIP(Clone)", "btn_changechar");
			GameRun.Click("frank", "btn");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetSelectChar() == "frank", "the hero changed");
			GameRun.StartInfinityFloor("1");
			GameManager game = GameRun.ToTheBattle();
			GameRun.RunUntil(() => !game.readying, "the countdown");
			Transform frank = GameManager.Instance.heroTrans;
			Assert.IsType<Hero_Frank>(GameManager.Instance.heroScript);

			// Held, each button walks him that way; lifted, he stands.
			float x = frank.localPosition.x;
			Player.Drag(new Vector2(1200, 100), new Vector2(1200, 100), Player.FindActive("btn_heroright"));
			Assert.True(frank.localPosition.x > x + 10, "right: " + x + " to " + frank.localPosition.x);
			Assert.Equal(BaseHero.HeroState.IDLE, GameManager.Instance.heroScript.state);
			x = frank.localPosition.x;
			Player.Drag(new Vector2(80, 100), new Vector2(80, 100), Player.FindActive("btn_heroleft"));
			Assert.True(frank.localPosition.x < x - 10, "left: " + x + " to " + frank.localPosition.x);
		}
	}

	[Fact]
	public void InAnAiBattle_MeleeSoldiersTakeTheFirstGate()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameManager game = ToAnAiBattle(run);
			GameRun.RunUntil(() => !game.readying, "the countdown");

			// Goblin warriors, who fight hand to hand (a card sends its soldier at once here): at the first gate
			// (x 120) they stop and hit it, and each hit counts toward taking it, until it is the player's.
			for (int i = 0; i < 3; i++)
			{
				GameRun.Click("card_1");
				Player.Frames(60);
			}
			GameRun.RunUntil(() => game.solidierMng.aliveSolidierScriptList.Exists(s => s.helloGate && s.trans.localPosition.x < game.gateXpos[0]), "a warrior at the gate");
			Assert.All(game.solidierMng.aliveSolidierScriptList, s => Assert.IsType<Solidier_GoblinWarrior>(s));
			GameRun.RunUntil(() => game.aigateLife[0] == 1, "the gate taken");
			Assert.Equal(game.aigateMaxhp[0], game.aigatehp_me[0]);
		}
	}

	/// <summary>The opponent's shield elemental's double call (the roll its socket wins, called here): the copy
	/// comes out on the opponent's side, made with no card, and none on the player's, who has shields of his own.</summary>
	[Fact]
	public void InAnAiBattle_AnOpponentsDoubleCall_BringsItsCopyOnItsOwnSide()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameManager game = ToAnAiBattle(run);
			SolidierManager army = game.solidierMng;
			BaseUnit shield = null;
			GameRun.RunUntil(() => (shield = army.aialiveSolidierScriptList.Find(s => s.monNameStr == "shieldelemental")) != null, "the opponent's shield");
			typeof(Solidier_ShieldElemental).GetMethod("DoubleCall", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(shield, null);
			Assert.Empty(army.aliveSolidierList);
			Assert.Equal(2, army.aialiveSolidierScriptList.Count(s => s.monNameStr == "shieldelemental"));
			Assert.Contains(army.aialiveSolidierScriptList, s => s.monNameStr == "shieldelemental" && !s.GetCostCur());
		}
	}

	/// <summary>On a device whose locale writes decimals with a comma, an opponent's rune socket value, which
	/// the server sends with a dot (0.5), reaches the battle as 0.5.</summary>
	[Fact]
	public void AiBattle_OpponentsRuneValue_IsReadWithADot_UnderACommaLocale()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			lock (run.Store)
				foreach (GameServerStandIn.User o in run.Store.State.Users.Values.Where(u => u.Uid != DataBase.Instance.uid))
				{
					o.Runes[0].V1 = 0.5f;
					o.Soldiers["goblinwarrior"].Rune1 = o.Runes[0].Name;
					o.Soldiers["goblinwarrior"].Uid1 = o.Runes[0].Uid;
				}
			run.ReloadVillageAtLevel(20, "btn_ai");
			System.Globalization.CultureInfo before = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			comma.NumberFormat.NumberGroupSeparator = ".";
			System.Globalization.CultureInfo.CurrentCulture = comma;
			try
			{
				GameRun.Click("btn_ai");
				GameRun.RunUntil(() => Player.FindActive("root_list_user") != null && GameRun.Under("root_list_user", "btn_battle") != null, "the opponents");
				GameRun.Click("root_list_user", "btn_battle");
				GameRun.RunUntil(() => Player.FindActive("popup_booster") != null, "the boosters");
			}
			finally { System.Globalization.CultureInfo.CurrentCulture = before; }
			Assert.Equal(0.5f, CommonValue.Instance.game_aisolidierrune1_value1[1]);
		}
	}
}
