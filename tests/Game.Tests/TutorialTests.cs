using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial of a new account, through the start: its first battle, its world battle and its
/// village steps, each step recorded by the server, to the village past the tutorial.
/// </summary>
public class TutorialTests
{
	/// <summary>The result turns on "No soldiers were lost." (text 726).</summary>
	static void NoneLost()
	{
		GameRun.RunUntil(() => Player.FindActive("label_nosolidier")?.GetComponent<UILabel>() is UILabel label && label.enabled && label.text == Language.Instance.GetText(726), "No soldiers were lost.");
	}

	[Fact]
	public void ANewPlayerPlaysTheTutorialToTheVillage()
	{
		using (GameRun run = new GameRun(false))
		{
			run.BootToStart();

			// Step 0: the first battle (theme 0, stage 0), its panel over it.
			GameRun.RunUntil(() => Player.SceneName == "Game" && Player.FindActive("btn_tutonext") != null, "the tutorial's battle");
			GameManager game = GameManager.Instance;
			Assert.True(game.tutoing);
			Assert.Equal(Language.Instance.GetText(1700), GameRun.Text("label_tuto"));
			GameRun.Click("btn_tutonext");
			GameRun.RunUntil(() => run.Me.S("tutorial") == "1", "step 0 on the server");
			GameRun.RunUntil(() => !game.readying, "the countdown");
			GameRun.Click("card_1");
			GameRun.Click("arrow_1");
			GameRun.RunUntil(() => game.GetGameFinish(), "the end of the battle");
			Assert.Equal(GameManager.RESULT_WIN, game.GetWin());
			GameRun.RunUntil(() => Player.FindActive("resultObj") != null, "the result");
			NoneLost();
			GameRun.Click("resultObj", "btn_start");

			// Step 1: the world battle; a soldier put down, then sent, fells the village.
			GameRun.RunUntil(() => Player.SceneName == "WorldBattle" && Player.FindActive("btn_tutonext") != null, "the tutorial's world battle");
			WorldBattle_Manager mng = SaveLoadManager.Instance.worldbattleMng;
			Assert.Equal(Language.Instance.GetText(1701), GameRun.Text("label_tuto"));
			GameRun.Click("btn_tutonext");
			GameRun.RunUntil(() => run.Me.S("tutorial") == "2" && mng.battleGridList.Count > 0, "step 1 on the server");
			Player.Drag(new Vector2(1000, 60), new Vector2(440, 660), null);
			Player.Frames(30);
			GameRun.Click("card_0");
			Player.Touch(new Vector2(916, 270), Player.FindActive("btn_map"));
			GameRun.Click("card_0");
			Player.Touch(new Vector2(916, 270), Player.FindActive("btn_map"));
			GameRun.RunUntil(() => mng.loadResult && Player.FindActive("btn_start") != null, "the world battle's result");
			Assert.All(mng.buildMng.realBuildingList.Values, b => Assert.True(b.GetDead()));
			NoneLost();
			GameRun.Click("btn_start");

			// Steps 2 to 8 in the village, one after another; its build icon hidden in the tutorial.
			for (int step = 2; step <= 8; step++)
			{
				string text = Language.Instance.GetText(1700 + step), next = step < 8 ? (step + 1).ToString() : "100";
				GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("btn_tutonext") != null && GameRun.Text("label_tuto") == text, "step " + step);
				if (step == 2) Assert.Null(Player.FindActive("mainicon_build"));
				GameRun.Click("btn_tutonext");
				GameRun.RunUntil(() => run.Me.S("tutorial") == next, "step " + step + " on the server");
			}

			// The village again, past the tutorial: its icons, the stage line from stage 1, the nickname asked.
			GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng != null && Player.FindActive("btn_setnick") != null, "the village past the tutorial");
			Assert.Null(Player.FindActive("btn_tutonext"));
			Assert.NotNull(Player.FindActive("mainicon_build"));
			Assert.Equal(1, SaveLoadManager.Instance.GetMaxStage());
			Assert.Equal("5,000", GameRun.Text("label_gold"));
		}
	}

	[Fact]
	public void ABuildingsTutorialShowsOnItsFirstTapAlone()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// As a new player past the tutorial: no building's tutorial done yet.
			lock (run.Store) run.Me.Set("tutorialtrigger", string.Empty);
			run.ReloadVillageAtLevel(1, "label_gold");
			string mine = SaveLoadManager.Instance.buildingList.Keys.First(k => k.StartsWith("goldmine_")).Split('_')[1];
			GameRun.Click(mine, "tile");
			GameRun.RunUntil(() => Player.FindActive("btn_tutonext") != null, "the gold mine's tutorial");
			GameRun.Click("btn_tutonext");
			GameRun.RunUntil(() => run.Me.S("tutorialtrigger").Contains("|1|"), "the tutorial recorded");
			Player.Back();
			GameRun.Click(mine, "tile");
			Player.Frames(5);
			Assert.Null(Player.FindActive("panel_tuto"));
			Assert.NotNull(Player.FindActive("buildInfoIcon2"));
		}
	}
}
