using System;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Stage battles of theme 1 past its first stages, through the game's own scripts as the start
/// (host/) joins them: a stage's box on its page of the stage line, the battle with its dropped stones
/// picked up, the reward boxes and the result back in the village.
/// </summary>
public class StageTests
{
	/// <summary>The player has cleared the stages before this one (on the server and in PlayerPrefs, as the
	/// village loads it).</summary>
	static void ReachStage(GameRun run, int stage)
	{
		lock (run.Store) run.Store.State.Users[DataBase.Instance.uid].Set("maxstage", stage);
		PlayerPrefs.SetInt("maxstage", stage);
	}

	/// <summary>From the village: theme 1's tile, the box on the page the stage line opens at, then the
	/// stage panel's button.</summary>
	static void OpenStage(string box, string button)
	{
		Player.Click(BattleTests.Child("bosstileboxRoot", "1"));
		GameRun.RunUntil(() => Player.FindActive("stagelinebox") != null, "the stage line");
		Player.Click(BattleTests.Child("stagelinebox", box));
		GameRun.RunUntil(() => Player.FindActive("panel_stageinfo") != null && Array.Exists(Player.FindActive("panel_stageinfo").GetComponentsInChildren<Transform>(), t => t.name == button), "the stage panel");
		Player.Click(BattleTests.Child("panel_stageinfo", button));
	}

	static void StartStage(string box)
	{
		OpenStage(box, "btn_start");
		GameRun.RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && GameManager.Instance.readying, "the battle");
	}

	/// <summary>A won battle's reward box, the result, back to the village.</summary>
	static void WinToVillage()
	{
		GameRun.Click("real_item1");
		GameRun.RunUntil(() => Array.Exists(Player.FindActive("ItemSelect").GetComponentsInChildren<Transform>(), t => t.name == "btn_next"), "the next button");
		Player.Click(BattleTests.Child("ItemSelect", "btn_next"));
		GameRun.RunUntil(() => Player.FindActive("resultObj") != null, "the result");
		GameRun.Click("btn_start");
		GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village again");
	}

	[Fact]
	public void StageFour_FromItsBox_FightsWithStonesPickedUpToItsResult()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			ReachStage(run, 4);
			StartStage("4");
			GameManager game = GameManager.Instance;
			Assert.Equal(4, SaveLoadManager.Instance.GetNowStage());
			GameRun.RunUntil(() => !game.readying, "the countdown");
			GameRun.Click("card_1");
			GameRun.Click("arrow_1");

			// Each stone a monster drops is touched as it shows; the gold ones count at once.
			int picked = 0;
			GameRun.RunUntil(() =>
			{
				GameObject stone = Array.Find(game.StoneRoot.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("stone"))?.gameObject;
				if (stone != null) { Player.Click(stone); picked++; }
				return game.GetGameFinish();
			}, "the end of the battle");
			Assert.True(picked > 0, "no stone was dropped");
			Assert.Equal(GameManager.RESULT_WIN, game.GetWin());
			WinToVillage();
			Assert.Equal(5, SaveLoadManager.Instance.GetMaxStage());
			lock (run.Store) Assert.Equal(5, run.Store.State.Users[DataBase.Instance.uid].I("maxstage"));
		}
	}

	[Fact]
	public void ClearedStage_SweptOnceThenThreeTimes_CountsTicketsAndRewardsOnBothSides()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			ReachStage(run, 2);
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
	public void BossStage_PlaysToItsResult()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Stage 60, the theme's boss, is box 20 of the stage line's third page.
			ReachStage(run, 60);
			OpenStage("20", "btn_start");
			GameRun.RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && GameManager.Instance.readying, "the battle");
			GameManager game = GameManager.Instance;
			GameRun.RunUntil(() => !game.readying, "the countdown");
			GameRun.Click("card_1");
			GameRun.Click("arrow_1");
			GameRun.RunUntil(() => game.bossMonster != null && game.bossMonster.gameObject.activeSelf, "the boss");
			GameRun.RunUntil(() => game.GetGameFinish(), "the end of the battle");
			Assert.Equal(GameManager.RESULT_WIN, game.GetWin());
			WinToVillage();
		}
	}
}
