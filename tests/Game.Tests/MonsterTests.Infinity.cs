using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The monsters of the infinity floors and the tutorial, as a player meets them.</summary>
public partial class MonsterTests
{
	[Fact]
	public void OnInfinityFloorFour_TheDoctorDropsInAndCallsHisFourCannons_AndSoldiersSentDownTheLanesWin()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Floors 1 to 3 won, as the village loads it, and floor 4 started.
			lock (run.Store) run.Me.Set("infinitystage", 4);
			run.ReloadVillageAtLevel(300, "btn_infinity");
			GameRun.StartInfinityFloor("4");
			GameManager game = GameRun.ToTheBattle();
			GameRun.RunUntil(() => MonsterManager.Instance.AliveMonsterScriptList.OfType<Monster_Cannon>().Count() == 4, "the cannons");
			Boss_Doctor doctor = MonsterManager.Instance.AliveMonsterScriptList.OfType<Boss_Doctor>().Single();
			Assert.All(MonsterManager.Instance.AliveMonsterScriptList.OfType<Monster_Cannon>(), c => Assert.Same(doctor, c.parentscript));
			Assert.Equal(new[] { 1, 4, 7, 10 }, MonsterManager.Instance.AliveMonsterScriptList.OfType<Monster_Cannon>().Select(c => c.row).OrderBy(r => r));

			// The soldiers stop at a cannon, which never falls: 30% of what it loses goes to the doctor's gauge, wherever he walks.
			GameRun.RunUntil(() => { for (int card = 0; card < 3; card++) GameRun.Click("card_" + card); return game.GetGameFinish(); }, "the end of the battle");
			Assert.Equal(GameManager.RESULT_WIN, game.GetWin());
		}
	}
}
