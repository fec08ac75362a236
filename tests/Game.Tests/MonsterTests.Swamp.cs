using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The kinds of themes 3 to 5 (Mummy Desert, Gabby Swamp, Ghost Castle) and the bees, in their stages' battles.
/// </summary>
public partial class MonsterTests
{
	[Fact]
	public void GhostCastlesStageTen_ItsGhostMother_CallsHerBabies()
	{
		using (GameRun run = new GameRun())
		{
			// Ghost Castle (theme 5) open to its stage 10, as the battles before would bring, past the levels' openings.
			run.BootToVillage();
			StageTests.ReachStage(run, 10, 5);
			run.ReloadVillageAtLevel(30, "label_gold");
			StageTests.OpenStage("10", "btn_start", "5");
			GameManager game = GameRun.ToTheBattle();
			Assert.Equal(250, SaveLoadManager.Instance.GetNowStage() + 60 * (SaveLoadManager.Instance.GetNowTema() - 1));

			// Played: the mother, once hit, bursts and calls four babies around her.
			Func<string, int> alive = kind => MonsterManager.Instance.AliveMonsterList.Count(m => m.name.StartsWith(kind + "_"));
			bool mother = false;
			GameRun.RunUntil(() =>
			{
				GameRun.PlayBattle();
				mother |= alive("monster_ghostmother") > 0;
				return alive("monster_ghostbaby") > 0 || game.GetGameFinish();
			}, "the babies");
			Assert.True(mother, "no ghost mother came");
			Assert.True(alive("monster_ghostbaby") > 0, "the mother called no baby");
		}
	}
}
