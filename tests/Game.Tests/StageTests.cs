using System;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Stage battles of theme 1, through the game's own scripts as the start (host/) joins them: a stage's
/// box on its page of the stage line, the battle with its dropped stones picked up, the reward boxes and
/// the result back in the village; the boss stage and its tries, the sweep, the main story.
/// </summary>
public class StageTests
{
	/// <summary>The player has cleared the stages before this one (on the server and in PlayerPrefs, as the
	/// village loads it): what 59 battles would bring, for the boss stage; of a later theme, the themes before too.</summary>
	internal static void ReachStage(GameRun run, int stage, int tema = 1)
	{
		lock (run.Store) { run.Me.Set("maxstage", stage); run.Me.Set("maxtema", tema); }
		PlayerPrefs.SetInt("maxstage", stage);
		PlayerPrefs.SetInt("maxtema", tema);
	}

	/// <summary>From the village: the theme's tile (theme 1's unless named), the box on the page the stage
	/// line opens at, then the stage panel's button.</summary>
	internal static void OpenStage(string box, string button, string tema = "1")
	{
		// After a theme's boss falls, the village opens the next theme first (its island, then its stage line
		// with its first stage fading open); a tile touched meanwhile has its line covered by that one.
		GameRun.RunUntil(() => CommonValue.Instance.nextStarOpenTema == -1 && CommonValue.Instance.nextStarOpenStage == -1, "the next theme's opening");
		GameRun.Click("bosstileboxRoot", tema);
		// A stage just opened stays locked while its box fades from rock to open.
		GameRun.RunUntil(() => GameRun.Under("stagelinebox", box) != null && !Player.Locked(GameRun.Under("stagelinebox", box)), "the stage line");
		GameRun.Click("stagelinebox", box);
		GameRun.RunUntil(() => Player.FindActive("panel_stageinfo") != null && Array.Exists(Player.FindActive("panel_stageinfo").GetComponentsInChildren<Transform>(), t => t.name == button), "the stage panel");
		GameRun.Click("panel_stageinfo", button);
		// A full storage asks first whether to go on all the same (text 349): yes.
		Player.Frames(2);
		if (Player.FindActive("popup_window_btn_blue") != null && SaveLoadManager.Instance.menuMng.label_window.text.StartsWith(Language.Instance.GetText(349)))
			GameRun.Click("popup_window_btn_blue");
	}

	/// <summary>Whether the last battle's boss came on the field.</summary>
	static bool bossFought;

	/// <summary>The stage's battle from its box, played (the soldiers sent down the lanes the monsters come,
	/// the hero's shots touched at them), each dropped stone touched as it shows, the win and its result back
	/// to the village. The stones picked up.</summary>
	static int Fight(string box, string tema = "1")
	{
		OpenStage(box, "btn_start", tema);
		int picked = Win();
		GameRun.BackToTheVillage();
		return picked;
	}

	/// <summary>The started stage's battle played to its win (as Fight), its result not yet left.</summary>
	static int Win()
	{
		bossFought = false;
		GameManager game = GameRun.ToTheBattle();
		GameRun.RunUntil(() => !game.readying, "the countdown");
		int picked = 0;
		GameRun.RunUntil(() =>
		{
			GameObject stone = Array.Find(game.StoneRoot.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("stone"))?.gameObject;
			if (stone != null) { Player.Click(stone); picked++; }
			bossFought |= game.bossMonster != null && game.bossMonster.gameObject.activeSelf;
			GameRun.PlayBattle();
			return game.GetGameFinish();
		}, "the end of the battle");
		Assert.Equal(GameManager.RESULT_WIN, game.GetWin());
		return picked;
	}

	[Fact]
	public void StagesOneToFour_PlayedFromTheirBoxes_OpenEachNext_WithStonesPickedUp()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			int picked = 0;
			for (int stage = 1; stage <= 4; stage++)
			{
				picked += Fight(stage.ToString());
				Assert.Equal(stage + 1, SaveLoadManager.Instance.GetMaxStage());
				lock (run.Store) Assert.Equal(stage + 1, run.Store.State.Users[DataBase.Instance.uid].I("maxstage"));
			}
			Assert.True(picked > 0, "no stone was dropped");
		}
	}

	[Fact]
	public void ClearedStage_SweptOnceThenThreeTimes_CountsTicketsAndRewardsOnBothSides()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			Fight("1");
			// Ten sweep tickets on the server (as the shop would sell them), then the village again.
			lock (run.Store) run.Store.State.Users[DataBase.Instance.uid].Set("sotang", 10);
			SceneManager.Instance.LoadScene("Title");
			GameRun.RunUntil(() => Player.SceneName == "Title", "the title");
			GameRun.Click("btn_start");
			GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village");
			Player.Frames(2);
			User user = run.Store.State.Users[DataBase.Instance.uid];

			OpenStage("1", "btn_sotang");
			foreach (int times in new[] { 1, 3 })
			{
				int tickets = SaveLoadManager.Instance.GetProperty("sotang"), gold = SaveLoadManager.Instance.GetProperty("gold");
				GameRun.Click("btn_count_" + (times == 1 ? 0 : 1));
				GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("sotang") == tickets - times, "the sweep's result");
				// The stage's fixed gold each time, and the rewards listed in the panel's result.
				Assert.True(SaveLoadManager.Instance.GetProperty("gold") >= gold + 100 * times);
				Assert.True(((Sotang)UnityEngine.Object.FindObjectOfType(typeof(Sotang))).root_resultlist.Find("gold") != null);
				lock (run.Store)
				{
					Assert.Equal(tickets - times, user.I("sotang"));
					Assert.Equal(SaveLoadManager.Instance.GetProperty("gold"), user.I("gold"));
				}
				Player.Frames(150);
			}
		}
	}

	[Fact]
	public void StageWithAStory_ShowsItsLinesByClicks_ThenItsBattle()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Stage 1 opens with its story: its lines go on by clicks, then its battle starts.
			OpenStage("1", "btn_start");
			GameRun.RunUntil(() => Player.SceneName == "MainStory" && Player.FindActive("btn_nextclick") != null, "the story's first line");
			MainStoryManager story = (MainStoryManager)UnityEngine.Object.FindObjectOfType(typeof(MainStoryManager));
			Assert.Equal("The goblins are marching on our village!", story.label_talk.text);
			GameRun.Click("btn_nextclick");
			GameRun.RunUntil(() => story.label_talk.text == "This forest belongs to the goblins now!" && Player.FindActive("btn_nextclick") != null, "the goblin's line");
			Assert.Equal("Goblin Warrior", story.label_name_right.text);
			GameRun.Click("btn_nextclick");
			GameRun.RunUntil(() => Player.FindActive("btn_nextclick") != null, "the last line");
			GameRun.Click("btn_nextclick");
			GameRun.RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && GameManager.Instance.readying, "the battle");
			Assert.Equal(1, SaveLoadManager.Instance.GetNowStage());
			GameRun.RunUntil(() => MonsterManager.Instance.AliveMonsterList.Count > 0, "the monsters");
		}
	}

	[Fact]
	public void BossStage_PlaysToItsResult_ItsTriesRunOut_AndMoreAreBoughtForCash()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			User user = run.Store.State.Users[DataBase.Instance.uid];
			// Stage 60, the theme's boss, is box 20 of the stage line's third page; each start takes
			// one of its three tries.
			ReachStage(run, 60);
			for (int tries = 2; tries >= 0; tries--)
			{
				Fight("20");
				Assert.True(bossFought, "no boss came");
				lock (run.Store) Assert.Equal(tries, user.I("boss_1_count"));
			}

			// No tries left: the start offers more for cash. With too little cash the server refuses.
			lock (run.Store) user.Set("cash", 5);
			OpenStage("20", "btn_start");
			GameRun.RunUntil(() => Player.FindActive("popup_window_btn_blue") != null, "the offer");
			Assert.Equal(Language.Instance.GetText(336), SaveLoadManager.Instance.menuMng.label_window.text);
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng.label_window.text == Language.Instance.GetText(94), "the server's refusal");
			Assert.Equal("0", SaveLoadManager.Instance.GetSaveData("boss_1_count"));
			lock (run.Store) { Assert.Equal(0, user.I("boss_1_count")); Assert.Equal(5, user.I("cash")); }

			// With enough, the price (ingame_joinprice) buys the tries back on both sides.
			lock (run.Store) user.Set("cash", 100);
			OpenStage("20", "btn_start");
			GameRun.RunUntil(() => Player.FindActive("popup_window_btn_blue") != null, "the offer");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetSaveData("boss_1_count") == "3", "the tries bought");
			Assert.Equal(90, SaveLoadManager.Instance.GetProperty("cash"));
			lock (run.Store) { Assert.Equal(3, user.I("boss_1_count")); Assert.Equal(90, user.I("cash")); }
		}
	}

	/// <summary>In the village with theme 1's boss open, past the levels whose opening drops the stage line's
	/// (5 to 20), as 59 battles would bring.</summary>
	static void AtThemeOnesBoss(GameRun run)
	{
		run.BootToVillage();
		ReachStage(run, 60);
		run.ReloadVillageAtLevel(30, "label_gold");
	}

	[Fact]
	public void ThemeOnesBossWon_OpensThemeTwo_WhoseFirstStageIsWon()
	{
		using (GameRun run = new GameRun())
		{
			AtThemeOnesBoss(run);
			Fight("20");
			// The village opens theme 2 and its stage line by itself, its first stage open and the rest locked.
			Assert.Equal(2, SaveLoadManager.Instance.GetMaxTema());
			Assert.Equal(1, SaveLoadManager.Instance.GetMaxStage());
			lock (run.Store) Assert.Equal(2, run.Me.I("maxtema"));
			GameRun.RunUntil(() => GameRun.Under("stagelinebox", "1") != null && !Player.Locked(GameRun.Under("stagelinebox", "1")), "theme 2's stage line");
			Assert.True(Player.Locked(GameRun.Under("stagelinebox", "2")));
			// Its first stage opens with its story, then its battle is won.
			Fight("1", "2");
			Assert.Equal(61, CommonValue.Instance.mainstory_stage);
			Assert.Equal(2, SaveLoadManager.Instance.GetMaxStage());
			lock (run.Store) { Assert.Equal(2, run.Me.I("maxtema")); Assert.Equal(2, run.Me.I("maxstage")); }
		}
	}

	[Fact]
	public void ResultsNextAndReplay_StartTheNextStage_WithItsStory_AndTheSameAgain()
	{
		using (GameRun run = new GameRun())
		{
			AtThemeOnesBoss(run);
			OpenStage("20", "btn_start");
			Win();
			// The boss's result: next goes on to theme 2's first stage, which opens with its own story.
			GameRun.ToTheResult();
			GameRun.Click("resultObj", "btn_next");
			GameRun.RunUntil(() => Player.SceneName == "MainStory", "theme 2's story");
			Assert.Equal(61, CommonValue.Instance.mainstory_stage);
			Win();
			Assert.Equal(2, SaveLoadManager.Instance.GetNowTema());
			Assert.Equal(1, SaveLoadManager.Instance.GetNowStage());
			// Its result: the same stage again.
			GameRun.ToTheResult();
			GameRun.Click("resultObj", "btn_prev");
			GameRun.RunUntil(() => Player.SceneName == "Loading", "the replay's start");
			GameRun.ToTheBattle();
			Assert.Equal(2, SaveLoadManager.Instance.GetNowTema());
			Assert.Equal(1, SaveLoadManager.Instance.GetNowStage());
		}
	}
}
