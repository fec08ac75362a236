using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

	/// <summary>Goblin Forest's stage 16 brings the icky throwing goblins: each attack throws one ball, but for the
	/// burst (one roll in ten), which throws three; the first after the spawn too.</summary>
	[Fact]
	public void GoblinForestStage16_AnIckyThrowersAttack_ThrowsOneBall_ButTheBurst()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			StageTests.ReachStage(run, 16);
			run.ReloadVillageAtLevel(30, "label_gold");
			StageTests.OpenStage("16", "btn_start");
			GameManager game = GameRun.ToTheBattle();
			FieldInfo owner = typeof(Bullet_Base).GetField("enemyunit", BindingFlags.Instance | BindingFlags.NonPublic);
			// The balls of each thrower's attack under way, and whether it is the burst (nextAttack 2).
			Dictionary<BaseUnit, int> balls = new Dictionary<BaseUnit, int>();
			HashSet<BaseUnit> burst = new HashSet<BaseUnit>();
			HashSet<GameObject> flying = new HashSet<GameObject>();
			List<int> others = new List<int>();
			GameRun.RunUntil(() =>
			{
				foreach (Transform bullet in game.bulletMng.root_straight)
				{
					if (!bullet.gameObject.activeSelf) flying.Remove(bullet.gameObject);
					else if (flying.Add(bullet.gameObject) && owner.GetValue(bullet.GetComponent<Bullet_Straight>()) is Monster_GoblinIckyThrow thrower)
					{
						if (!balls.ContainsKey(thrower) && thrower.nextAttack == 2) burst.Add(thrower);
						balls[thrower] = balls.TryGetValue(thrower, out int n) ? n + 1 : 1;
					}
				}
				foreach (BaseUnit thrower in balls.Keys.Where(t => t.state != BaseUnit.MonState.ATTACK).ToList())
				{
					if (!burst.Remove(thrower)) others.Add(balls[thrower]);
					balls.Remove(thrower);
				}
				GameRun.PlayBattle();
				return game.GetGameFinish();
			}, "the end of the battle");
			Assert.NotEmpty(others);
			Assert.All(others, n => Assert.Equal(1, n));
		}
	}
}
