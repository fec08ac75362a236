using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// A world battle, through the game's own scripts as the start joins them: from the village of a
/// level 5 player the world battle panel and its search (WORLDBATTLE/searchUser.php), the enemy
/// village loaded from the server, soldiers placed on the map, the battle's end reported
/// (WORLDBATTLE/endAttack.php) and back to the village from the result.
/// </summary>
public class WorldBattleRunTests
{
	[Fact]
	public void SearchAVillageAttackItAndComeHome()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(5, "mainicon_worldbattle");
			Store store = run.Store;

			WorldBattle_Manager mng = Search();
			string target = CommonValue.Instance.worldbattle_id;
			Assert.NotEmpty(mng.buildMng.realBuildingList);

			// The map dragged towards the village; the free cell nearest the screen's middle, touched where it shows.
			Vector2 point = FreeCell(mng);
			Assert.InRange(point.x, 0f, 1280f);
			Assert.InRange(point.y, 0f, 720f);
			int before = mng.amountSolidier[0];
			GameRun.Click("card_0");
			Player.Touch(point, Player.FindActive("btn_map"));
			Player.Touch(point, Player.FindActive("btn_map"));
			Assert.Equal(2, mng.npcMng.solidierList.Count);
			Assert.Equal(before - 2, mng.amountSolidier[0]);

			GameRun.RunUntil(() => mng.loadResult && Player.FindActive("btn_start") != null, "the battle's result");
			Assert.Contains(mng.buildMng.realBuildingList.Values, b => b.GetDead()); // the soldiers walked to buildings and felled some
			lock (store) Assert.Contains(store.State.Battles, b => b.Owner == DataBase.Instance.uid && b.Enemy == target && b.Soldiers.StartsWith("shieldelemental_"));
			GameRun.Click("btn_start");
			GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village again");
		}
	}

	/// <summary>The player's hero (card_char) goes in once with the soldiers; the village falls, the result
	/// shows its labels, the looted gold is traded for food (WORLDBATTLE/exchange.php) at the rank's
	/// rate, on the result and on the server, and the result's search finds another village.</summary>
	[Fact]
	public void HeroAndSoldiersWinThenTradeTheLootedGoldForFood()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			lock (run.Store) foreach (Soldier s in run.Me.Soldiers.Values) s.Count = 20; // as the barracks make them
			run.ReloadVillageAtLevel(5, "mainicon_worldbattle");
			WorldBattle_Manager mng = Search();
			Vector2 point = FreeCell(mng);
			GameRun.Click("card_0");
			for (int i = 0; i < 20; i++) Player.Touch(point, Player.FindActive("btn_map"));
			GameRun.Click("card_char");
			Player.Touch(point, Player.FindActive("btn_map"));
			Assert.True(mng.useChar && mng.npcMng.solidierList.Contains(mng.npcMng.charObj));
			GameRun.Click("card_char"); // sent once: the card takes no second pick
			Assert.False(mng.isChar);

			GameRun.RunUntil(() => mng.loadResult && Player.FindActive("label_food") != null && GameRun.Text("label_food") != string.Empty
				&& Player.FindActive("btn_exchange_gold") != null, "the result's exchange");
			Assert.True(mng.iswin);
			Assert.Equal("100%", GameRun.Text("label_complete"));
			Assert.Equal("Every building was destroyed!", GameRun.Text("label_bigbugle")); // the last trophy's banner
			Assert.Equal("Conqueror: every building destroyed", GameRun.Text("boogleLabelObj3"));
			int gold, food, loot = int.Parse(GameRun.Text("label_gold").Split('(')[0]), lootFood = int.Parse(GameRun.Text("label_food").Split('(')[0]);
			lock (run.Store) { gold = run.Me.I("gold"); food = run.Me.I("food"); }
			Assert.True(loot > 0);
			GameRun.Click("btn_exchange_gold");
			Assert.Equal(loot.ToString(), GameRun.Text("label_mymoney_up"));
			int got = int.Parse(GameRun.Text("label_mymoney_down"));
			int rate = int.Parse(new string(GameRun.Text("label_exchange_tax").Where(char.IsDigit).ToArray())); // "Rate 50%", by the rank
			Assert.Equal(loot * rate / 100, got);
			GameRun.Click("btn_exchangeclose");
			Assert.Null(Player.FindActive("panel_exchange"));
			GameRun.Click("btn_exchange_gold");
			GameRun.Click("btn_exchange");
			GameRun.RunUntil(() => Player.FindActive("panel_exchange") == null, "the trade");
			Assert.Equal("0", GameRun.Text("label_gold"));
			Assert.Equal((lootFood + got).ToString(), GameRun.Text("label_food"));
			Assert.Null(Player.FindActive("btn_exchange_food"));
			lock (run.Store) { Assert.Equal(gold - loot, run.Me.I("gold")); Assert.Equal(food + got, run.Me.I("food")); }
			// The result's search: another village than this one.
			string target = CommonValue.Instance.worldbattle_id;
			GameRun.Click("btn_search");
			GameRun.RunUntil(() => SaveLoadManager.Instance.worldbattleMng != null && SaveLoadManager.Instance.worldbattleMng != mng, "another village");
			Assert.NotEqual(target, CommonValue.Instance.worldbattle_id);
		}
	}

	/// <summary>Another player's attack on this village (posted as that player's game ends it,
	/// WORLDBATTLE/endAttack.php) is listed in the village's world battle record (menu_worldbattle,
	/// WORLDBATTLE/loadBattleList.php); its detail shows the attacker, the loot, his soldiers and the
	/// trophies, whose captions show on a tap; a held defence's reward comes by mail
	/// (WORLDBATTLE/bringBattleReward.php) and revenge on a lost one (WORLDBATTLE/checkRevenge.php)
	/// loads the attacker's village.</summary>
	[Fact]
	public void AnAttackOnTheVillageIsListedAndAvenged()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.Post("WORLDBATTLE/endAttack.php", "uid", "502", "targetuid", DataBase.Instance.uid, "result", "lose", "solidier", "mummybig_3_3|");
			run.Post("WORLDBATTLE/endAttack.php", "uid", "501", "targetuid", DataBase.Instance.uid, "result", "win", "trophy", "0|3|",
				"lootgold", "300", "lootfood", "200", "solidier", "goblinwarrior_2_5|");
			GameRun.Click("menu_worldbattle");
			GameRun.RunUntil(() => GameRun.Under("root_worldbattle", "1") != null, "the record's rows");
			Assert.Null(GameRun.Under("root_worldbattle", "2"));
			// The held defence's reward, once, by mail.
			GameObject held = GameRun.Under("root_worldbattle", "1"); // the latest first
			Player.Click(held.transform.Find("icon_view").gameObject);
			Assert.Null(Player.FindActive("btn_revenge"));
			GameRun.Click("btn_bringreward");
			GameRun.RunUntil(() => !held.transform.Find("label_cash").gameObject.activeSelf, "the reward");
			lock (run.Store) Assert.Single(run.Me.Mails, m => m.Tag == "#battleshield#");

			GameObject row = GameRun.Under("root_worldbattle", "0");
			Assert.Equal(Language.Instance.GetText(842), row.transform.Find("label_title").GetComponent<UILabel>().text); // defence lost
			Player.Click(row.transform.Find("icon_view").gameObject);
			Assert.Equal("Goblin Chief", GameRun.Text("label_worldbattle_nickname"));
			Assert.Equal("300", GameRun.Text("label_worldbattle_gold"));
			Assert.EndsWith("2[-]/5", GameRun.Text("label_worldbattle_solidier0"));
			Assert.Null(Player.FindActive("btn_bringreward"));
			GameRun.Click("result_looter");
			Player.Frames(1);
			Assert.Equal("Looter: every mine and storage destroyed", GameRun.Text("label_worldbattle_result_looter"));
			GameRun.RunUntil(() => Player.FindActive("label_worldbattle_result_looter") == null, "the caption's end");
			GameRun.Click("btn_battleinfoclose");
			Assert.Null(Player.FindActive("popup_battleinfo"));

			Player.Click(row.transform.Find("icon_view").gameObject);
			GameRun.Click("btn_revenge");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => Player.SceneName == "WorldBattle" && SaveLoadManager.Instance.worldbattleMng != null && SaveLoadManager.Instance.worldbattleMng.battleGridList.Count > 0, "the attacker's village");
			Assert.Equal("501", CommonValue.Instance.worldbattle_id);
			Assert.Equal("Goblin Chief", GameRun.Under("WorldBattle_Manager", "label_nick").GetComponent<UILabel>().text);
			lock (run.Store) Assert.True(run.Store.State.Battles.Single(b => b.Owner == DataBase.Instance.uid && b.Result == "lose").Revenge);
		}
	}

	/// <summary>A village with towers (the stand-in's Goblin Chief or Slime Farmer: an arrow tower, a fire magic
	/// tower and a post beside the main house), searched again (btn_exit, the result's btn_search) until found. The
	/// whole army and the hero go in: the towers shoot the soldiers that come near, one falls to a tower's shot,
	/// the post sends out its defenders, and the result counts the fallen (solidierCountN), as does the record.</summary>
	[Fact]
	public void ATowerFellsASoldierAndTheResultCountsIt()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(5, "mainicon_worldbattle");
			WorldBattle_Manager mng = SearchTowers();
			Vector2 point = FreeCell(mng);
			for (int card = 0; card < 3; card++)
			{
				GameRun.Click("card_" + card);
				while (mng.amountSolidier[card] > 0) Player.Touch(point, Player.FindActive("btn_map"));
			}
			GameRun.Click("card_char");
			Player.Touch(point, Player.FindActive("btn_map"));
			WorldBattle_Character[] sent = mng.npcMng.solidierList.Where(s => s.GetAnimalName() != string.Empty).ToArray();
			string[] names = sent.Select(s => s.GetAnimalName()).ToArray();
			WorldBattle_Bullet_Base[] shots = mng.bulletMng.root_straight.GetComponentsInChildren<WorldBattle_Bullet_Base>(true);
			// A soldier falls in the frame after a tower's shot flew at him. (A fallen soldier's object may come back
			// as a post's defender, so each is counted as it falls.)
			GameObject[] aimed = new GameObject[0];
			WorldBattle_Character felled = null;
			System.Collections.Generic.HashSet<int> fallen = new System.Collections.Generic.HashSet<int>();
			bool defended = false;
			GameRun.RunUntil(() =>
			{
				defended |= mng.npcMng.AIsolidierList.Count > 0; // the post's defenders came out
				felled = felled ?? sent.FirstOrDefault(s => s.GetDead() && aimed.Contains(s.gameObject) && !fallen.Contains(System.Array.IndexOf(sent, s)));
				fallen.UnionWith(Enumerable.Range(0, sent.Length).Where(i => sent[i].GetDead() && sent[i].enemyType == "our"));
				aimed = shots.Where(b => b.gameObject.activeSelf && b.myBuild != null).Select(b => b.enemyUnit).ToArray();
				return mng.loadResult && Player.FindActive("solidierCount0") != null && GameRun.Text("solidierCount0") != string.Empty;
			}, "the result's count of the soldiers lost");
			Assert.NotNull(felled);
			Assert.True(defended);
			string name = names[System.Array.IndexOf(sent, felled)];
			int lost = fallen.Count(i => names[i] == name);
			Assert.Contains(Enumerable.Range(0, 8).Where(i => Player.FindActive("solidierCount" + i) != null), i => GameRun.Text("solidierCount" + i) == "x" + lost);
			Assert.False(Player.FindActive("label_nosolidier").GetComponent<UILabel>().enabled);
			lock (run.Store) Assert.Contains(run.Store.State.Battles, b => b.Owner == DataBase.Instance.uid && b.Soldiers.Contains(name + "_" + lost + "_" + names.Count(n => n == name)));
		}
	}

	/// <summary>A heal scroll made at the blacksmith, its slot ("scroll0") picked in a world battle and cast by a touch on the
	/// map where a soldier hurt by the towers stands: the soldiers in its circle heal, the slot is emptied once it ends, and
	/// the attack's end (WORLDBATTLE/endAttack.php) takes the scroll off the server's inventory.</summary>
	[Fact]
	public void AHealScrollCastOnTheMapHealsTheSoldiersInItsCircle_AndLeavesTheInventory()
	{
		using (GameRun run = new GameRun())
		{
			SmithTests.MakeScroll(run);
			run.ReloadVillageAtLevel(5, "mainicon_worldbattle");
			WorldBattle_Manager mng = SearchTowers();
			Vector2 point = FreeCell(mng);
			GameRun.Click("card_0");
			while (mng.amountSolidier[0] > 0) Player.Touch(point, Player.FindActive("btn_map"));
			WorldBattle_Character hurt = null;
			GameRun.RunUntil(() => (hurt = mng.npcMng.solidierList.FirstOrDefault(s => !s.GetDead() && s.hp < s.maxhp)) != null, "a hurt soldier");
			float hp = hurt.hp;
			Camera camera = mng.worldcamera;
			Vector3 origin = camera.ScreenToWorldPoint(Vector3.zero), unit = camera.ScreenToWorldPoint(Vector3.one) - origin, at = hurt.transform.position;
			GameRun.Click("scroll0");
			Player.Touch(new Vector2((at.x - origin.x) / unit.x, (at.y - origin.y) / unit.y), Player.FindActive("btn_map"));
			Assert.Empty(SaveLoadManager.Instance.scrollInven);
			GameRun.RunUntil(() => hurt.hp > hp, "the heal");
			GameRun.RunUntil(() => !mng.skillRound.gameObject.activeInHierarchy, "the scroll's end");
			Assert.False(mng.scroll_img[0].enabled || mng.scroll_back[0].GetComponent<BoxCollider>().enabled);
			GameRun.Click("btn_exit");
			GameRun.RunUntil(() => mng.loadResult && Player.FindActive("btn_start") != null, "the result");
			lock (run.Store) Assert.Empty(run.Me.Scrolls);
		}
	}

	/// <summary>The map's drags reach the whole village: each building of one of the stand-in's villages (its towers stand
	/// at x 1088 .. 1530, y -1260), dragged towards the screen's middle, comes on screen and stays there once the drag ends.</summary>
	[Fact]
	public void ADragBringsEachBuildingOnScreen()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(5, "mainicon_worldbattle");
			WorldBattle_Manager mng = SearchTowers();
			Camera camera = mng.worldcamera;
			System.Func<Vector3, Vector2> screen = w =>
			{
				Vector3 origin = camera.ScreenToWorldPoint(Vector3.zero), unit = camera.ScreenToWorldPoint(Vector3.one) - origin;
				return new Vector2((w.x - origin.x) / unit.x, (w.y - origin.y) / unit.y);
			};
			foreach (WorldBattle_Building building in mng.buildMng.realBuildingList.Values)
			{
				for (int i = 0; i < 3; i++)
				{
					Vector2 at = screen(building.transform.position);
					Vector2 move = new Vector2(Mathf.Clamp(640 - at.x, -600, 600), Mathf.Clamp(360 - at.y, -330, 330));
					Player.Drag(new Vector2(640, 360) - move / 2, new Vector2(640, 360) + move / 2, null);
					Player.Frames(30);
				}
				Assert.InRange(screen(building.transform.position).x, 0f, 1280f);
				Assert.InRange(screen(building.transform.position).y, 0f, 720f);
			}
		}
	}

	/// <summary>The stand-in's two tower villages (Goblin Chief's, Slime Farmer's) hold, between them, every tower and post
	/// kind the world battle knows: twenty shield elementals and the hero attack each, and on the way every tower shoots at
	/// them and every post sends out its defenders.</summary>
	[Fact]
	public void EveryTowerAndPostKindOfTheStandInsVillagesActs()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			lock (run.Store) foreach (Soldier s in run.Me.Soldiers.Values) s.Count = 40;
			run.ReloadVillageAtLevel(5, "mainicon_worldbattle");
			System.Collections.Generic.HashSet<string> acted = new System.Collections.Generic.HashSet<string>();
			foreach (string village in new[] { "501", "502" })
			{
				WorldBattle_Manager mng = SearchTowers(village);
				Vector2 point = FreeCell(mng);
				GameRun.Click("card_0");
				for (int i = 0; i < 20; i++) Player.Touch(point, Player.FindActive("btn_map"));
				GameRun.Click("card_char");
				Player.Touch(point, Player.FindActive("btn_map"));
				WorldBattle_Bullet_Base[] shots = mng.bulletMng.root_straight.GetComponentsInChildren<WorldBattle_Bullet_Base>(true);
				GameRun.RunUntil(() =>
				{
					acted.UnionWith(shots.Where(b => b.gameObject.activeSelf && b.myBuildScript != null).Select(b => b.myBuildScript.GetBuildName()));
					acted.UnionWith(mng.npcMng.AIsolidierList.Select(d => "defender " + d.GetAnimalName()));
					return mng.loadResult && Player.FindActive("btn_start") != null;
				}, "the battle's result");
				GameRun.Click("btn_start");
				GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("mainicon_worldbattle") != null, "the village again");
			}
			Assert.Equal(new[] { "arrowtower", "boomtower", "defender goblinmagic", "defender goblinwarrior", "defender shieldelemental", "defender skeletonarcher",
				"electricmagictower", "elementaltower", "firemagictower", "icemagictower", "thornmagictower" }, acted.OrderBy(a => a, System.StringComparer.Ordinal));
		}
	}

	/// <summary>A double call's copy (what NpcManager.CreateDouble sends 0.3 s after a soldier) comes also after the
	/// card's last soldier, whose sending put the card away.</summary>
	[Fact]
	public void ADoubleCallsCopyComesAfterTheCardsLastSoldier()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(5, "mainicon_worldbattle");
			WorldBattle_Manager mng = Search();
			Vector3 at = CellPoint(mng.battleGridList.First());
			GameRun.Click("card_0");
			while (mng.amountSolidier[0] > 0) mng.PutOnMap(at);
			Assert.Equal(-1, mng.solidierNum);
			int sent = mng.npcMng.solidierList.Count;
			Assert.True(mng.npcMng.Create(at, mng.npcMng.solidierList[sent - 1].GetAnimalName(), true));
			Assert.Equal(sent + 1, mng.npcMng.solidierList.Count);
		}
	}

	/// <summary>A shield elemental wearing the sky soldier rune drops in by balloon, kept from bad effects: that guard
	/// counts as no bad effect, and an invincibility given meanwhile (as the ambitious rune gives it) holds.</summary>
	[Fact]
	public void ASkySoldierDroppingIn_CarriesNoBadEffect_AndTakesInvincibility()
	{
		using (GameRun run = new GameRun())
		{
			WorldBattle_Manager mng = SearchWithShieldRune(run, "SH_SKYSOLDIER");
			GameRun.Click("card_0");
			mng.PutOnMap(CellPoint(mng.battleGridList.First()));
			WorldBattle_Character soldier = mng.npcMng.solidierList.Single();
			Assert.True(soldier.GetState() == "sky" && soldier.IsBuff(UnitBuffType.EGNORE_STATEBAD));
			Assert.False(soldier.IsUnHappyBuff());
			soldier.AddBuff(UnitBuffType.INVINCIBLE, 0f, 5f, false, true);
			Assert.True(soldier.IsBuff(UnitBuffType.INVINCIBLE));
		}
	}

	/// <summary>A stun rune that lands on a world battle soldier's normal hit starts its cooldown, so the hits right after
	/// it stun no more.</summary>
	[Fact]
	public void AStunRuneThatLandsOnAHit_WaitsForItsCooldown()
	{
		using (GameRun run = new GameRun())
		{
			WorldBattle_Manager mng = SearchWithShieldRune(run, "HEADBANG5");
			GameRun.Click("card_0");
			mng.PutOnMap(CellPoint(mng.battleGridList.First()));
			WorldBattle_Character soldier = mng.npcMng.solidierList.Single();
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			var cool = (System.Collections.Generic.Dictionary<string, bool>)typeof(WorldBattle_Character).GetField("skillCoolList", flags).GetValue(soldier);
			cool["HEADBANG5"] = true;
			System.Reflection.MethodInfo roll = typeof(WorldBattle_Character).GetMethod("NormalAttackSkill", flags);
			System.Reflection.FieldInfo effect = typeof(WorldBattle_Character).GetField("normalAtkAddSkill_name", flags);
			int stuns = 0;
			for (int hit = 0; hit < 200; hit++)
			{
				roll.Invoke(soldier, null);
				if ((string)effect.GetValue(soldier) == "Stun") stuns++;
			}
			Assert.Equal(1, stuns);
			Assert.False(cool["HEADBANG5"]);
		}
	}

	/// <summary>A shield elemental's push shield that throws back its attacker starts its cooldown.</summary>
	[Fact]
	public void APushShieldThatThrowsBackItsAttacker_WaitsForItsCooldown()
	{
		using (GameRun run = new GameRun())
		{
			WorldBattle_Manager mng = SearchWithShieldRune(run, "SH_PUSHSHIELD");
			// Two cells of the same row, the attacker's two columns on.
			var points = mng.battleGridList.Select(c => CellPoint(c)).ToList();
			string[] cells = mng.battleGridList.Where(c => points.Contains(CellPoint(c, 4))).ToArray();
			string cell = cells[cells.Length / 2];
			GameRun.Click("card_0");
			mng.PutOnMap(CellPoint(cell));
			mng.PutOnMap(CellPoint(cell, 2));
			WorldBattle_Character soldier = mng.npcMng.solidierList[0], attacker = mng.npcMng.solidierList[1];
			var cool = (System.Collections.Generic.Dictionary<string, bool>)typeof(WorldBattle_Character)
				.GetField("skillCoolList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(soldier);
			cool["SH_PUSHSHIELD"] = true;
			soldier.SetHp(attacker, null, "short", "p", 1f, 0f, false, false);
			Assert.False(cool["SH_PUSHSHIELD"]);
		}
	}

	/// <summary>From the village at level 5: the world battle panel's search, with card 0's shield elemental wearing RUNE.</summary>
	static WorldBattle_Manager SearchWithShieldRune(GameRun run, string rune)
	{
		run.BootToVillage();
		run.ReloadVillageAtLevel(5, "mainicon_worldbattle");
		PlayerPrefs.SetString("solidierrune_shieldelemental_0", rune);
		return Search();
	}

	/// <summary>The map point of a cell ("row_col", drawn at col*34, -row*28), COLS columns on.</summary>
	static Vector3 CellPoint(string cell, int cols = 0)
	{
		int[] c = cell.Split('_').Select(int.Parse).ToArray();
		return new Vector3((c[1] + cols) * 34 + 17, -c[0] * 28 - 14, 0f);
	}

	/// <summary>From the village: the world battle panel's search, until the enemy village is loaded; given up (btn_exit)
	/// and repeated from the result until the village's id is one wanted: by default a village without towers (not
	/// the stand-in's own, ids 50...).</summary>
	static WorldBattle_Manager Search(System.Func<string, bool> wanted = null)
	{
		GameRun.Click("mainicon_worldbattle");
		GameRun.RunUntil(() => Player.FindActive("btn_search") != null, "the world battle panel");
		GameRun.Click("btn_search");
		GameRun.RunUntil(() => Player.SceneName == "WorldBattle" && SaveLoadManager.Instance.worldbattleMng != null && SaveLoadManager.Instance.worldbattleMng.battleGridList.Count > 0, "the enemy village");
		WorldBattle_Manager mng = SaveLoadManager.Instance.worldbattleMng;
		while (!(wanted ?? (id => !id.StartsWith("50")))(CommonValue.Instance.worldbattle_id))
		{
			GameRun.Click("btn_exit");
			GameRun.RunUntil(() => mng.loadResult && Player.FindActive("btn_search") != null, "the result");
			GameRun.Click("btn_search");
			GameRun.RunUntil(() => SaveLoadManager.Instance.worldbattleMng != null && SaveLoadManager.Instance.worldbattleMng != mng && SaveLoadManager.Instance.worldbattleMng.battleGridList.Count > 0, "another village");
			mng = SaveLoadManager.Instance.worldbattleMng;
		}
		return mng;
	}

	/// <summary>From the village: the search until it lands on one of the stand-in's own villages (Goblin Chief's or
	/// Slime Farmer's, ids 50...; or the one named), which hold towers.</summary>
	static WorldBattle_Manager SearchTowers(string id = "50")
	{
		return Search(t => t.StartsWith(id));
	}

	/// <summary>The free cell ("row_col", drawn at col*34, -row*28) nearest the screen's middle, at its screen point,
	/// once the map is dragged towards the village.</summary>
	static Vector2 FreeCell(WorldBattle_Manager mng)
	{
		Player.Drag(new Vector2(1000, 60), new Vector2(440, 660), null);
		Player.Frames(30);
		Camera camera = mng.worldcamera;
		Vector3 origin = camera.ScreenToWorldPoint(Vector3.zero), unit = camera.ScreenToWorldPoint(Vector3.one) - origin;
		return mng.battleGridList.Select(c => mng.npcMng.transform.position + CellPoint(c))
			.Select(w => new Vector2((w.x - origin.x) / unit.x, (w.y - origin.y) / unit.y))
			.OrderBy(p => Mathf.Abs(p.x - 640) + Mathf.Abs(p.y - 360)).First();
	}
}
