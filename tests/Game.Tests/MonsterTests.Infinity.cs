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

	/// <summary>Infinity floor 4's doctor, dazed (HOLD, which a full gauge brings) and felled there by a hit (three times as hard
	/// while dazed), stays dead past the daze's end five seconds on.</summary>
	[Fact]
	public void OnInfinityFloorFour_TheDoctorFelledWhileDazed_StaysDead()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			lock (run.Store) run.Me.Set("infinitystage", 4);
			run.ReloadVillageAtLevel(300, "btn_infinity");
			GameRun.StartInfinityFloor("4");
			GameRun.ToTheBattle();
			GameRun.RunUntil(() => MonsterManager.Instance.AliveMonsterScriptList.OfType<Boss_Doctor>().Any(d => d.state == BaseUnit.MonState.WALK), "the doctor walking");
			Boss_Doctor doctor = MonsterManager.Instance.AliveMonsterScriptList.OfType<Boss_Doctor>().Single();
			doctor.ChangeState(BaseUnit.MonState.HOLD);
			Assert.Equal(BaseUnit.MonState.HOLD, doctor.state);
			doctor.Hit(typeElemental.NONE, doctor.hp, "Player", "long", "p", null, 0f, true, true);
			GameRun.RunUntil(() => doctor.state == BaseUnit.MonState.DEAD, "the doctor's fall");
			Player.Frames(200);
			Assert.Equal(BaseUnit.MonState.DEAD, doctor.state);
		}
	}

	/// <summary>Infinity floor 1's disaster, named in its stage panel: some 50 seconds into the battle (its cooldown, 60, less 10 a
	/// ten floors) lightning strikes and shocks the soldiers on the field; the floor's row named "meteo", which no case takes.</summary>
	[Fact]
	public void OnInfinityFloorOne_ItsDisaster_LightningShocksTheSoldiers()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(300, "btn_infinity");
			GameRun.Click("btn_infinity");
			GameRun.RunUntil(() => GameRun.Under("INFINITY(Clone)", "1") != null, "the floors");
			GameRun.Click("INFINITY(Clone)", "1");
			GameRun.RunUntil(() => Player.FindActive("root_info") != null, "the stage panel");
			GameRun.RunUntil(() => GameRun.Text("info_infinity_disaster") == "Disaster: lightning", "the disaster named");
			GameRun.Click("root_info", "btn_start");
			GameManager game = GameRun.ToTheBattle();
			GameRun.RunUntil(() => !game.readying, "the countdown");
			int frame = 0;
			GameRun.RunUntil(() =>
			{
				if (++frame % 130 == 0) for (int card = 0; card < 3; card++) GameRun.Click("card_" + card);
				return game.solidierMng.aliveSolidierScriptList.Any(s => s.state_shock);
			}, "a soldier shocked");
			Assert.InRange(frame, 1450, 1600);
		}
	}
	/// <summary>Infinity floor 1's springs, laid on the soldiers' way: a soldier walking onto one (his shadow on its box) is
	/// thrown (up and some 20 points forward in this dungeon), the spring playing (its box off meanwhile); its prefab and the soldiers' shadows held no box.</summary>
	[Fact]
	public void OnInfinityFloorOne_ASpringThrowsTheSoldierWhoWalksOntoIt()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(300, "btn_infinity");
			GameRun.StartInfinityFloor("1");
			GameManager game = GameRun.ToTheBattle();
			GameRun.RunUntil(() => !game.readying, "the countdown");
			Transform hurdles = MonsterManager.Instance.root_hurdle;
			Assert.Equal(3, hurdles.childCount);
			int frame = 0;
			Transform spring = null;
			GameRun.RunUntil(() =>
			{
				if (++frame % 130 == 0) for (int card = 0; card < 3; card++) GameRun.Click("card_" + card);
				for (int i = 0; i < hurdles.childCount; i++)
					if (!hurdles.GetChild(i).GetComponent<BoxCollider>().enabled) spring = hurdles.GetChild(i);
				return spring != null || frame > 1400;
			}, "a spring played");
			Assert.NotNull(spring);
			Assert.Contains(game.solidierMng.aliveSolidierScriptList, s => s.state == BaseUnit.MonState.KNOCKBACK
				&& Mathf.Abs(s.transform.localPosition.x - spring.localPosition.x) < 80);
		}
	}
}
