using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The stage battle, through the game's own scripts as the start (host/) joins them: from the
/// village the stage panel starts stage 1, the monsters of the stage file come, a soldier card
/// sends a soldier down a lane, the hero's shots go where the player touches, the battle is won when
/// every monster has fallen (its result sent to the server), a reward box is picked and the result
/// screen goes back to the village with stage 2 open.
/// </summary>
public class BattleTests
{
	[Fact]
	public void StageOne_FromTheVillage_FightsToAResultAndReturns()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();

			// The tile of the first theme, the box of its stage 1, then the panel's start; its story skipped.
			GameRun.OpenStageOne();
			GameRun.Click("btn_start");
			GameManager game = GameRun.ToTheBattle();
			GameRun.RunUntil(() => !game.readying, "the countdown");

			// The speed button doubles the battle's speed, and a second touch brings it back.
			GameRun.Click("btn_speed");
			Assert.Equal((2f, 2f), (Time.timeScale, game.gameTimeScale));
			GameRun.Click("btn_speed");
			Assert.Equal((1f, 1f), (Time.timeScale, game.gameTimeScale));
			// The fast button too, its choice kept for the next battle's start.
			GameRun.Click("btn_fast");
			Assert.Equal((2f, true), (Time.timeScale, CommonValue.Instance.ingame_fast));
			GameRun.Click("btn_fast");
			Assert.Equal((1f, false), (Time.timeScale, CommonValue.Instance.ingame_fast));

			// A soldier card, then a lane's arrow: the soldier goes out and the card counts it.
			int cards = game.amountSolidier[1];
			GameRun.Click("card_1");
			GameRun.Click("arrow_1");
			Assert.Equal(1, game.mySolidier[1]);
			Assert.Equal(cards - 1, game.amountSolidier[1]);
			GameRun.RunUntil(() => MonsterManager.Instance.AliveMonsterList.Count > 0, "the monsters");
			GameRun.RunUntil(() => { GameRun.PlayBattle(); return game.GetGameFinish(); }, "the end of the battle");
			Assert.Equal(GameManager.RESULT_WIN, game.GetWin());
			Assert.Empty(MonsterManager.Instance.AliveMonsterList);
			Assert.True(game.char_hp > 0);

			// A win: a reward box, the next button, the result with the stage's name and its button back to the
			// village, where stage 2 is open.
			GameRun.Click("real_item1");
			GameRun.RunUntil(() => Array.Exists(Player.FindActive("ItemSelect").GetComponentsInChildren<Transform>(), t => t.name == "btn_next"), "the next button");
			GameRun.Click("ItemSelect", "btn_next");
			GameRun.RunUntil(() => Player.FindActive("resultObj") != null, "the result");
			GameRun.RunUntil(() => GameRun.Text("label_stagename") == "Goblin Forest - 1", "the stage's name");
			GameRun.Click("btn_start");
			GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village again");
			Assert.Equal(2, SaveLoadManager.Instance.GetMaxStage());
		}
	}

	/// <summary>A heal scroll made at the blacksmith, used in stage 1 by its slot ("scroll0") once a soldier is hurt: the
	/// soldier's HP rises, the slot is emptied, and the battle's result takes the scroll off the server's inventory.</summary>
	[Fact]
	public void AScrollMadeAtTheBlacksmith_HealsTheSoldiersInStageOne_AndLeavesTheInventory()
	{
		using (GameRun run = new GameRun())
		{
			SmithTests.MakeScroll(run);
			lock (run.Store) Assert.Single(run.Me.Scrolls);

			GameRun.OpenStageOne();
			GameRun.Click("btn_start");
			GameManager game = GameRun.ToTheBattle();
			GameRun.RunUntil(() => !game.readying, "the countdown");
			Assert.False(game.scroll_back[1].GetComponent<BoxCollider>().enabled); // an empty slot takes no touch
			BaseUnit hurt = null;
			GameRun.RunUntil(() => { GameRun.PlayBattle(); hurt = game.solidierMng.aliveSolidierScriptList.Find(s => s.hp < s.maxhp / 2); return hurt != null; }, "a hurt soldier");
			float hp = hurt.hp;
			GameRun.Click("scroll0");
			GameRun.RunUntil(() => hurt.hp > hp, "the heal");
			Assert.Empty(SaveLoadManager.Instance.scrollInven);
			GameRun.RunUntil(() => !game.scroll_img[0].enabled && game.scroll_back[0].color == Color.white, "the slot rebuilt");
			Assert.False(game.scroll_back[0].GetComponent<BoxCollider>().enabled);
			GameRun.RunUntil(() => { GameRun.PlayBattle(); return game.GetGameFinish(); }, "the end of the battle");
			GameRun.ToTheResult();
			lock (run.Store) Assert.Empty(run.Me.Scrolls);
		}
	}

	/// <summary>A meteo scroll (and a tornado) researched in the blacksmith's lab tab and made there, cast in stage 1: every
	/// monster on the field is hit, and the scroll ends so the slot is rebuilt. Meteo's stat row held four values (it reads
	/// its ticks and the burn's time and chance, att[1] to att[6]) and its first tick threw; the tornado's whirls touch the
	/// monsters' foot colliders, which the scene table's monsters lacked.</summary>
	[Theory]
	[InlineData("meteo")]
	[InlineData("tornado")]
	public void AScrollResearchedAndMade_HitsEveryMonsterInStageOne_AndEnds(string kind)
	{
		using (GameRun run = new GameRun())
		{
			SmithTests.MakeScroll(run, kind);
			GameRun.OpenStageOne();
			GameRun.Click("btn_start");
			GameManager game = GameRun.ToTheBattle();
			GameRun.RunUntil(() => !game.readying && MonsterManager.Instance.AliveMonsterScriptList.Count >= 2, "two monsters");
			Dictionary<BaseUnit, float> hp = MonsterManager.Instance.AliveMonsterScriptList.ToDictionary(m => m, m => m.hp);
			GameRun.Click("scroll0");
			GameRun.RunUntil(() => hp.All(m => m.Key.hp < m.Value), "every monster hit");
			GameRun.RunUntil(() => !game.scroll_img[0].enabled && game.scroll_back[0].color == Color.white, "the slot rebuilt");
			Assert.Empty(SaveLoadManager.Instance.scrollInven);
		}
	}

	[Fact]
	public void TheSoldiersAutoButton_FromLevelFive_SendsThemByThemselves()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(5, "label_gold");
			GameRun.OpenStageOne();
			GameRun.Click("btn_start");
			GameManager game = GameRun.ToTheBattle();
			GameRun.RunUntil(() => !game.readying, "the countdown");

			// No card touched: once switched on, the soldiers go down the lanes by themselves.
			int cards = game.amountSolidier.Sum();
			GameRun.Click("auto_solidier");
			Assert.True(game.auto_solidier.enabled);
			GameRun.RunUntil(() => game.solidierMng.aliveSolidierList.Count >= 3, "three soldiers sent");
			Assert.True(game.amountSolidier.Sum() <= cards - 3, "the cards did not count them");
		}
	}

	[Fact]
	public void AfterAWin_ASecondRewardBoxIsBoughtForCash()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.PlayStageOne();
			GameRun.RunUntil(() => Player.FindActive("ItemSelect") != null, "the reward boxes");
			GameRun.Click("real_item1");
			GameRun.RunUntil(() => GameRun.Under("real_item2", "btn_buy") != null, "the buy buttons");
			int cash;
			Dictionary<string, int> had;
			lock (run.Store)
			{
				cash = run.Me.I("cash");
				had = new Dictionary<string, int>(run.Me.Items);
				foreach (string k in new[] { "gold", "food", "darksoul", "sotang" }) had[k] = run.Me.I(k);
			}

			// The second box's buy button: 10 cash (resultadd_ingame_1) on the server, the box opens.
			GameRun.Click("real_item2", "btn_buy");
			GameRun.RunUntil(() => GameRun.Under("real_item2", "btn_buy") == null, "the second box open");
			// Its item is the player's on the server.
			KeyValuePair<string, int> bought = Assert.Single(GameManager.Instance.addBuyItemList);
			lock (run.Store)
			{
				Assert.Equal(cash - 10, run.Me.I("cash"));
				if (bought.Key != "x") Assert.Equal(had.GetValueOrDefault(bought.Key) + bought.Value, char.IsDigit(bought.Key[0]) ? run.Me.Item(bought.Key) : run.Me.I(bought.Key));
			}
			Assert.Equal(cash - 10, SaveLoadManager.Instance.GetProperty("cash"));
			Assert.NotNull(GameRun.Under("real_item3", "btn_buy"));
			Assert.Equal("20", GameRun.Under("ItemSelect", "card_cashprice2").transform.Find("label").GetComponent<UILabel>().text);
			GameRun.Click("ItemSelect", "btn_next");
			GameRun.RunUntil(() => Player.FindActive("resultObj") != null, "the result");
		}
	}

	[Fact]
	public void APetEquippedInTheHouse_ComesOutOfItsStones_AndItsSkillActs()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// A fire pet, as the lab would have made it in time, equipped in the house's first slot.
			string code = run.GivePet("fire");
			run.ReloadVillageAtLevel(1, "label_gold");
			GameRun.OpenHouse();
			GameRun.Click("pet0", "btn_pet");
			GameRun.Click(code, "btn");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetEquipPet(0) == code, "the pet equipped");

			// In the battle each of its stones picked up brings it out and charges its skill.
			GameRun.OpenStageOne();
			GameRun.Click("btn_start");
			GameManager game = GameRun.ToTheBattle();
			GameRun.RunUntil(() => !game.readying, "the countdown");
			BasePet pet = null;
			GameRun.RunUntil(() =>
			{
				GameObject stone = Array.Find(game.StoneRoot.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("stone"))?.gameObject;
				if (stone != null) Player.Click(stone);
				if (pet == null && Player.FindActive("skill0") != null)
				{
					// Out: its icon shows, and a touch on it before five stones does nothing.
					pet = (BasePet)UnityEngine.Object.FindObjectOfType(typeof(FireLowest));
					Assert.True(pet.gameObject.activeSelf);
					int charged = game.petMng.stonecount[0];
					Player.Touch(new Vector2(100, 100), Player.FindActive("skill0"));
					Assert.Equal(charged, game.petMng.stonecount[0]);
					Assert.NotEqual(BasePet.PetState.SKILL, pet.state);
				}
				GameRun.PlayBattle();
				return game.petMng.stonecount[0] == 5 && MonsterManager.Instance.AliveMonsterList.Count > 0 || game.GetGameFinish();
			}, "five stones");
			Assert.Equal(5, game.petMng.stonecount[0]);

			// Charged, a drag from its icon aims its skill: where the finger lifts (the field's point under it), its
			// fire falls on five of the points of the skill's ring, and the charge is spent.
			Vector3 camera = game.gameCamera.transform.position;
			Player.Drag(new Vector2(100, 100), new Vector2(700, 300), Player.FindActive("skill0"));
			Assert.Equal(BasePet.PetState.SKILL, pet.state);
			Assert.Equal(0, game.petMng.stonecount[0]);
			Assert.Equal(6, game.petMng.skillPosList.Count);
			Assert.Equal(camera.x + 60, game.petMng.skilldragObj.transform.localPosition.x, 1);
		}
	}

	[Fact]
	public void StageOne_AShotsHitAndAMonstersHitOnTheHero_ShowTheirDamage_OnLabelsThatFadeBackToThePool()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.OpenStageOne();
			GameRun.Click("btn_start");
			GameManager game = GameRun.ToTheBattle();
			// From the countdown on, the hero shoots alone till a label has gone back to the pool and been taken
			// again, then holds his fire while the monsters hit him ten times. Each hit, his shot's on a monster and a
			// monster's on him, shows its damage (its whole number) on a label newly shown; each label stays its whole
			// fade (some 1.5 s) before it hides, a label taken again too (5 s after its first showing it once hid midway).
			UILabel[] labels = Player.FindActive("DamageLabelManager").GetComponentsInChildren<UILabel>(true);
			float[] shownAt = new float[labels.Length];
			bool[] faded = new bool[labels.Length];
			int shots = 0, heroHits = 0;
			bool reused = false;
			Dictionary<BaseUnit, float> hp = new Dictionary<BaseUnit, float>();
			float heroHp = game.char_hp;
			string[] before = new string[labels.Length];
			// What the frames since the last look brought.
			void Look()
			{
				List<UILabel> shown = new List<UILabel>();
				for (int i = 0; i < labels.Length; i++)
				{
					bool active = labels[i].gameObject.activeSelf;
					if (active && labels[i].text != before[i])
					{
						shown.Add(labels[i]);
						shownAt[i] = Time.time;
						reused |= faded[i];
					}
					if (!active && before[i] != null)
					{
						Assert.True(Time.time - shownAt[i] > 1.3f, labels[i].name + " hid " + (Time.time - shownAt[i]) + " s after it showed");
						faded[i] = true;
					}
					before[i] = active ? labels[i].text : null;
				}
				// A blow past the last hp takes it to 0 and no further: its label shows the whole blow.
				List<(float, bool)> drops = hp.Where(m => m.Key.hp < m.Value).Select(m => (m.Value - m.Key.hp, m.Key.hp <= 0)).ToList();
				shots += drops.Count;
				if (game.char_hp < heroHp) { drops.Add((heroHp - game.char_hp, game.char_hp <= 0)); heroHits++; }
				foreach ((float drop, bool last) in drops)
					Assert.True(shown.Any(l => int.TryParse(l.text, out int n) && n >= Math.Floor(drop) - 1 && (last || n <= drop + 1)), drop + " hp lost, labels shown: " + string.Join(",", shown.Select(l => l.text)));
				hp = MonsterManager.Instance.AliveMonsterScriptList.ToDictionary(m => m, m => m.hp);
				heroHp = game.char_hp;
			}
			GameRun.RunUntil(() =>
			{
				Look();
				if (!reused) GameRun.PlayBattle(false);
				Look();
				return shots > 0 && heroHits >= 10 && reused || game.GetGameFinish();
			}, "a shot's hit, a label taken again and ten hits on the hero");
			Assert.True(shots > 0 && heroHits >= 10 && reused, "shots " + shots + ", hits on the hero " + heroHits + ", a label taken again: " + reused);
		}
	}

	/// <summary>A soldier's defence in stage 1: a magic blow on full magic defence takes nothing, and a heavy blow
	/// that leaves some hp leaves its temper rune (which keeps a lethal blow at 1 hp) unspent.</summary>
	[Fact]
	public void StageOne_ASoldierWithFullDefenceTakesNothing_AndATemperRuneWaitsForALethalBlow()
	{
		using (GameRun run = new GameRun())
		{
			BaseUnit soldier = SendASoldierInStageOne(run, out _);
			GameRun.RunUntil(() => soldier.isStartAni, "the soldier out");
			soldier.hp = 1000;
			soldier.mdef = 1;
			soldier.Hit(typeElemental.NONE, 60, "no", "long", "m", null, 0, false, false);
			Assert.Equal(1000, soldier.hp);

			FieldInfo temper = typeof(BaseUnit).GetField("isTemper", BindingFlags.NonPublic | BindingFlags.Instance);
			temper.SetValue(soldier, true);
			soldier.hp = 100;
			soldier.Hit(typeElemental.NONE, 60, "no", "short", "p", null, 0, true, false);
			Assert.Equal((40f, true), (soldier.hp, (bool)temper.GetValue(soldier)));
		}
	}

	/// <summary>A water pet's puddle (as WaterLower's skill puts it down, the computer's pet's, on soldiers) where a soldier
	/// walks slows him and hurts him each second; ended, its pooled object put down again far from him hurts him no more.</summary>
	[Fact]
	public void APuddleTakenAgainFromThePool_HurtsNoSoldierOfItsLastUse()
	{
		using (GameRun run = new GameRun())
		{
			BaseUnit soldier = SendASoldierInStageOne(run, out GameManager game);
			int num = game.bulletMng.ActiveBullet("boom");
			Bullet_Bomb puddle = game.bulletMng.GetBulletBomb(num);
			void PutDown(Vector3 at)
			{
				puddle.Init(typeElemental.WATER, "m", null, at, Vector3.zero, game.GetAtlas("common_effect"), "puddle_", 20, 0.12f, false, false, false);
				puddle.SetTargetInfo(num, "Monster", "SolidierShadow", true, 0f, "Puddle", 20f, -0.5f);
				puddle.SetAlphaAnimation(0.05f, 10f, true, false);
				puddle.SetCollider(Vector3.zero, new Vector3(200, 90, 1));
			}
			PutDown(soldier.trans.localPosition);
			GameRun.RunUntil(() => soldier.IsBuff(UnitBuffType.PUDDLESPEED), "the soldier in the puddle");
			puddle.Destroy();
			Assert.False(soldier.IsBuff(UnitBuffType.PUDDLESPEED));
			float hp = soldier.hp;
			Player.Frames(1);
			puddle.gameObject.SetActive(true); // as the pool takes it again
			PutDown(soldier.trans.localPosition + new Vector3(0, 2000, 0));
			Player.Frames(45);
			Assert.Equal(hp, soldier.hp);
		}
	}

	/// <summary>A soldier's invincibility (as the ambitious rune gives it) renewed while it lasts takes the new time, and a
	/// cleanse of bad effects (as the goblin chief's cheer runs it) leaves it on.</summary>
	[Fact]
	public void StageOne_ASoldiersInvincibilityRenewedWhileItLasts_OutlastsTheFirst_AndNoCleanseTakesIt()
	{
		using (GameRun run = new GameRun())
		{
			BaseUnit soldier = SendASoldierInStageOne(run, out _);
			soldier.AddBuff(UnitBuffType.INVINCIBLE, 0f, 1f);
			soldier.AddBuff(UnitBuffType.INVINCIBLE, 0f, 10f);
			Assert.Equal(0, soldier.DeleteUnHappyBuffCount(1));
			Player.Frames(60);
			Assert.True(soldier.IsBuff(UnitBuffType.INVINCIBLE));
		}
	}

	/// <summary>A stun rune (the gabby warrior's headbutt) that lands on a normal hit starts its cooldown, so the hits
	/// right after it stun no more.</summary>
	[Fact]
	public void StageOne_AStunRuneThatLandsOnAHit_WaitsForItsCooldown()
	{
		using (GameRun run = new GameRun())
		{
			BaseSolidier soldier = (BaseSolidier)SendASoldierInStageOne(run, out _);
			soldier.equiprune[0] = "HEADBANG5";
			soldier.skillCoolList["HEADBANG5"] = true;
			MethodInfo roll = typeof(BaseSolidier).GetMethod("NormalAttackSkill", BindingFlags.NonPublic | BindingFlags.Instance);
			FieldInfo effect = typeof(BaseSolidier).GetField("normalAtkAddSkill_name", BindingFlags.NonPublic | BindingFlags.Instance);
			int stuns = 0;
			for (int hit = 0; hit < 200; hit++)
			{
				roll.Invoke(soldier, null);
				if ((string)effect.GetValue(soldier) == "Stun") stuns++;
			}
			Assert.Equal(1, stuns);
			Assert.False(soldier.skillCoolList["HEADBANG5"]);
		}
	}

	/// <summary>From the village: stage 1 started, and card 1's soldier sent down lane 1; the soldier.</summary>
	static BaseUnit SendASoldierInStageOne(GameRun run, out GameManager game)
	{
		run.BootToVillage();
		game = GameRun.StartStageOne();
		GameRun.Click("card_1");
		GameRun.Click("arrow_1");
		return game.solidierMng.aliveSolidierScriptList.Single();
	}
}
