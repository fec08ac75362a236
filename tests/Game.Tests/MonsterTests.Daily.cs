using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The monsters of the daily dungeons, met from the village's daily stages.</summary>
public partial class MonsterTests
{
	/// <summary>From the village, with the gold skulls the hours bring given on the server: the daily panel, today's row
	/// of the dungeon, its stage's start and the stage panel's, until the battle's countdown has ended.</summary>
	internal static void StartDailyStage(GameRun run, int dungeon, int stage)
	{
		lock (run.Store) run.Me.Set("daily_count", 5);
		run.ReloadVillageAtLevel(10, "btn_daily");
		GameRun.Click("btn_daily");
		string row = SaveLoadManager.Instance.GetSaveData("weekend") + "_" + dungeon;
		GameRun.RunUntil(() => GameRun.Under("root_left", row) != null, "the dungeon " + dungeon);
		GameRun.Click("root_left", row);
		GameRun.RunUntil(() => GameRun.Under("root_right", dungeon + "_" + stage) != null, "its stages");
		Player.Click(GameRun.Under("root_right", dungeon + "_" + stage).transform.Find("btn_start").gameObject);
		GameRun.RunUntil(() => Player.FindActive("root_info") != null, "the stage panel");
		GameRun.Click("root_info", "btn_start");
		GameRun.RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && !GameManager.Instance.readying, "the battle");
	}

	/// <summary>The icky slime cave (dungeon 2), played as a player plays (GameRun.PlayBattle) with Hark at level 3, as the
	/// lab brings him in long play: its first stage won opens the second, the icky slime king's, won too. The king's eleven
	/// waves of level-2 icky slimes stand at the hero; at level 1 they felled him in some 1,600 to 1,900 frames.</summary>
	[Fact]
	public void DailyIckySlimeKing_Won()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			lock (run.Store) run.Me.Set("hark", 3);
			foreach (int stage in new[] { 1, 2 })
			{
				StartDailyStage(run, 2, stage);
				GameRun.RunUntil(() => { GameRun.PlayBattle(); return GameManager.Instance.GetGameFinish(); }, "the end of the battle");
				Assert.Equal(GameManager.RESULT_WIN, GameManager.Instance.GetWin());
				if (stage == 2) Assert.IsType<Boss_IckySlime>(GameManager.Instance.bossMonster);
				GameRun.BackToTheVillage();
			}
		}
	}

	/// <summary>The mat house (dungeon 3): its first stage won opens the second, where the mat king (Boss_Mat) calls
	/// mat babies, whom the stage's waves don't bring.</summary>
	[Fact]
	public void DailyMatKing_CallsMatBabies()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// The king calls on one hit in ten outside his combos: a battle may end before he does, so the
			// second stage is played up to five times, with the gold skulls that the hours between would bring.
			bool baby = false;
			foreach (int stage in new[] { 1, 2, 2, 2, 2, 2 })
			{
				StartDailyStage(run, 3, stage);
				if (stage == 2) Assert.DoesNotContain(MonsterManager.Instance.createInfo, c => c.type == DataBase.Instance.monNumber["monster_matbaby"]);
				GameRun.RunUntil(() =>
				{
					GameRun.PlayBattle();
					baby = stage == 2 && MonsterManager.Instance.AliveMonsterList.Any(m => m.name.StartsWith("monster_matbaby"));
					return baby || GameManager.Instance.GetGameFinish();
				}, "the end of the battle or a mat baby");
				if (baby) break;
				if (stage == 1) Assert.Equal(GameManager.RESULT_WIN, GameManager.Instance.GetWin());
				GameRun.BackToTheVillage();
			}
			Assert.True(baby, "no mat baby came out in the battle");
			Assert.IsType<Boss_Mat>(GameManager.Instance.bossMonster);
		}
	}
}
