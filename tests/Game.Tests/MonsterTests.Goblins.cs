using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The monsters of Goblin Forest and Skeleton Hills, in the battles of their stages.</summary>
public partial class MonsterTests
{
	/// <summary>Skeleton Hills' stage 14 brings the reaper mage, whose call brings skeleton heads (the stage's
	/// own waves bring none), and a fallen head's grave.</summary>
	[Fact]
	public void SkeletonHillsStage14_ReaperMage_CallsSkeletonHeads()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			StageTests.ReachStage(run, 14, 2);
			run.ReloadVillageAtLevel(30, "label_gold");
			StageTests.OpenStage("14", "btn_start", "2");
			GameManager game = GameRun.ToTheBattle();
			HashSet<string> came = new HashSet<string>();
			GameRun.RunUntil(() =>
			{
				foreach (BaseUnit monster in MonsterManager.Instance.AliveMonsterScriptList) came.Add(monster.monNameStr);
				GameRun.PlayBattle();
				return game.GetGameFinish();
			}, "the end of the battle");
			Assert.Contains("reapermagic", came);
			Assert.Contains("skeletonhead", came);
			Assert.Contains("grave", came);
		}
	}
}
