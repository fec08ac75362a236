using UnityEngine;
using Xunit;

/// <summary>
/// What a battle's real outcome brings, through the game's own scripts as the start joins them: a lost
/// stage and the continue after it, and a support mission hunted in battle and claimed.
/// </summary>
public class OutcomeTests
{
	[Fact]
	public void LostStage_GoesOnByItselfOnceContinued_AndTheVillagesButtonEndsIt()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Stage 1 cleared, and a player of level 5: its panel offers to continue.
			GameRun.PlayStageOne();
			GameRun.BackToTheVillage();
			run.ReloadVillageAtLevel(5, "bosstileboxRoot");
			GameRun.OpenStageOne();
			// Continue, stopping only for the gold cart (not for a loss); the hero shoots by himself.
			GameRun.Click("obj_continue");
			GameRun.Click("panel_continue", "check_4");
			GameRun.Click("btn_continueok");
			Assert.True(CommonValue.Instance.GetContinueLife());
			Assert.NotNull(GameRun.Under("root_info", "continue_check"));
			int clover;
			lock (run.Store) clover = run.Me.I("clover");
			GameRun.Click("btn_start");

			// His auto shooting switched off, no soldier sent: the monsters reach the hero and he falls.
			// The battle is lost, and the stage starts again by itself (GAME/startGame.php, a clover more).
			GameManager game = GameRun.ToTheBattle();
			Assert.True(game.charAuto);
			GameRun.RunUntil(() => !game.readying, "the countdown");
			GameRun.Click("auto_char");
			GameRun.RunUntil(() => game.GetGameFinish(), "the end of the battle");
			Assert.Equal(GameManager.RESULT_LOSE, game.GetWin());
			Assert.True(game.char_hp <= 0);
			GameRun.RunUntil(() => GameManager.Instance != game && GameManager.Instance != null, "the next battle");
			game = GameRun.ToTheBattle();
			lock (run.Store) Assert.Equal(clover - 2 * DataBase.Instance.stageScoreList[1].seed, run.Me.I("clover"));

			// Its result's button goes back to the village, where the continue still runs, and its button
			// ends it: no battle starts again.
			GameRun.RunUntil(() => { GameRun.PlayBattle(); return game.GetGameFinish(); }, "the end of the battle");
			GameRun.BackToTheVillage();
			GameRun.RunUntil(() => Player.FindActive("btn_continueexit") != null, "the continue's button");
			GameRun.Click("btn_continueexit");
			Assert.False(CommonValue.Instance.GetContinueLife());
			Assert.Null(Player.FindActive("btn_continueexit"));
			Player.Frames(150);
			Assert.Equal("Menu", Player.SceneName);
		}
	}

	[Fact]
	public void LostStage_TheVillageShowsWhereToGrowStronger_AndItsButtonOpensTheBarracks()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Stage 1, the hero's auto shooting switched off and no soldier sent: the monsters reach him and he falls.
			GameManager game = GameRun.StartStageOne();
			GameRun.Click("auto_char");
			GameRun.RunUntil(() => game.GetGameFinish(), "the end of the battle");
			Assert.Equal(GameManager.RESULT_LOSE, game.GetWin());
			GameRun.BackToTheVillage();

			// The "where to get it" popup shows its advice after a loss; its barracks button opens the barracks.
			GameRun.RunUntil(() => Player.FindActive("rostWTF") != null, "the popup");
			Assert.NotNull(GameRun.Under("rostWTF", "root_lose"));
			Assert.Null(GameRun.Under("rostWTF", "root_item"));
			GameRun.Click("rostWTF", "back_barracks");
			GameRun.RunUntil(() => Player.FindActive("root_sol") != null, "the barracks");
			Assert.Null(Player.FindActive("rostWTF"));
		}
	}

	[Fact]
	public void SupportMission_HuntedInABattle_IsClaimed_AnUnhuntedOneIsNot()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Stage 1, played: its goblin warriors fall, and the result tells the server how many.
			Assert.Equal(GameManager.RESULT_WIN, GameRun.PlayStageOne().GetWin());
			lock (run.Store) Assert.True(run.Me.SupportMissions["0"][0] > 0);
			GameRun.BackToTheVillage();
			// The village opens the stage line at the next stage.
			GameRun.RunUntil(() => GameRun.Under("stagelinebox", "2") != null, "the stage line");

			// The goblin warriors' mission shows finished and is claimed, its gold by mail.
			GameRun.Click("menu_supportmission");
			GameRun.RunUntil(() => GameRun.Under("panel_supportmission", "label_value")?.GetComponent<UILabel>().text == "Defeat Goblin warrior: 1 / 1", "the support missions");
			MainUI ui = SaveLoadManager.Instance.menuMng.mainUimng;
			GameRun.Click("panel_supportmission", "0");
			Assert.True(ui.btn_bring.GetComponent<BoxCollider>().enabled);
			GameRun.Click("btn_bring");
			GameRun.RunUntil(() => SaveLoadManager.Instance.supportmissionInven[0].success && Player.FindActive("popup_mission") == null, "the claim");
			lock (run.Store)
			{
				Assert.Equal(1, run.Me.SupportMissions["0"][1]);
				Assert.Contains(run.Me.Mails, m => m.Tag == "#supportmission#" && m.Count == 500);
			}

			// A mission whose monster was not in the battle: its button is off and sends nothing.
			GameRun.Click("panel_supportmission", "4");
			Assert.False(ui.btn_bring.GetComponent<BoxCollider>().enabled);
			GameRun.Click("btn_bring");
			Player.Frames(10);
			lock (run.Store) Assert.Equal(0, run.Me.SupportMissions["4"][1]);
		}
	}
}
