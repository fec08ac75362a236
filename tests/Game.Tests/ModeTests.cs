using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The village's other battle modes, through the game's own scripts as the start joins them: the daily
/// stages, the infinity dungeon.
/// </summary>
public class ModeTests
{
	static GameObject Under(string parent, string name)
	{
		GameObject root = Player.FindActive(parent);
		Assert.True(root != null, parent + " is not active in scene " + Player.SceneName);
		return Array.Find(root.GetComponentsInChildren<Transform>(), t => t.name == name)?.gameObject;
	}

	/// <summary>From the stage panel's start to the battle's result.</summary>
	static void PlayToTheResult()
	{
		GameRun.RunUntil(() => Player.FindActive("root_info") != null, "the stage panel");
		Player.Click(Under("root_info", "btn_start"));
		GameRun.RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && !GameManager.Instance.readying, "the battle");
		GameRun.RunUntil(() => MonsterManager.Instance.AliveMonsterList.Count > 0, "the monsters");
		GameRun.RunUntil(() => GameManager.Instance.GetGameFinish(), "the end of the battle");
	}

	/// <summary>A win's reward box where the mode gives one, the result, and its button back to the village.</summary>
	static void BackToTheVillage()
	{
		GameRun.RunUntil(() => Player.FindActive("resultObj") != null || Player.FindActive("ItemSelect") != null, "the result");
		if (Player.FindActive("ItemSelect") != null)
		{
			GameRun.Click("real_item1");
			GameRun.RunUntil(() => Under("ItemSelect", "btn_next") != null, "the next button");
			Player.Click(Under("ItemSelect", "btn_next"));
			GameRun.RunUntil(() => Player.FindActive("resultObj") != null, "the result");
		}
		Player.Click(Under("resultObj", "btn_start"));
		GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village again");
	}

	[Fact]
	public void DailyStage_FromItsIcon_IsPlayedToItsResult_AndASkullIsSpent()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(10, "btn_daily");
			GameRun.Click("btn_daily");
			GameRun.RunUntil(() => Player.FindActive("root_right") != null && Under("root_right", "btn_start") != null, "today's stages");
			Player.Click(Under("root_right", "btn_start"));
			PlayToTheResult();
			BackToTheVillage();
			// The stage's seed (2 in its row) in gold skulls, on both sides.
			lock (run.Store) Assert.Equal(3, run.Store.State.Users[DataBase.Instance.uid].I("daily_count"));
			Assert.Equal("3", SaveLoadManager.Instance.GetSaveData("daily_count"));

			// With no gold skull left the stage is refused.
			lock (run.Store) run.Store.State.Users[DataBase.Instance.uid].Set("daily_count", 0);
			run.ReloadVillageAtLevel(10, "btn_daily");
			GameRun.Click("btn_daily");
			GameRun.RunUntil(() => Player.FindActive("root_right") != null && Under("root_right", "btn_start") != null, "today's stages");
			Player.Click(Under("root_right", "btn_start"));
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
			GameRun.RunUntil(() => Player.FindActive("INFINITY(Clone)") != null && Under("INFINITY(Clone)", "1") != null, "the floors");
			Player.Click(Under("INFINITY(Clone)", "1"));
			PlayToTheResult();
			Assert.Equal(GameManager.RESULT_WIN, GameManager.Instance.GetWin());
			lock (run.Store) Assert.Equal(2, run.Store.State.Users[DataBase.Instance.uid].I("infinitystage"));

			// Back in the village, the coins won buy a sweep ticket in the dungeon's shop.
			BackToTheVillage();
			int coins = SaveLoadManager.Instance.GetProperty("infinitycoin");
			Assert.True(coins >= 5, "coins won: " + coins);
			GameRun.Click("btn_infinity");
			GameRun.RunUntil(() => Player.FindActive("INFINITY(Clone)") != null && Under("INFINITY(Clone)", "sotang") != null, "the dungeon's shop");
			Player.Click(Under("INFINITY(Clone)", "menu_shop"));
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
}
