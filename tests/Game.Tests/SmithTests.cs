using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The blacksmith (scrolls), the black place (runes) and the book, through the game's own scripts as
/// the start joins them, from the village's icons and the buildings' menus.
/// </summary>
public class SmithTests
{
	/// <summary>From the start to the village, where the player builds a building of that kind
	/// (BUILD/CreateWorldBuilding.php, as the build list sends it) and its build time passes: its
	/// index, once the village has it at level 1.</summary>
	static string BootAndBuild(GameRun run, string kind)
	{
		run.BootToVillage();
		string index = run.Post("BUILD/CreateWorldBuilding.php", "name", kind, "row", "30", "col", "38").Split('|')[1];
		Reload(run, kind, index, 1);
		return index;
	}

	/// <summary>From the start to a village with a blacksmith, whose make tab queues a scroll of that kind, made once its time
	/// has passed; a kind the player has not yet (all but heal) is first researched to level 1 in its lab tab.</summary>
	internal static void MakeScroll(GameRun run, string kind = "heal")
	{
		string smith = BootAndBuild(run, "blacksmith");
		GameRun.Click(smith, "tile");
		GameRun.Click("buildInfoIcon2");
		if (SaveLoadManager.Instance.GetScrollLevel(kind) == 0)
		{
			GameRun.Click("menu_lab");
			GameRun.Click(kind);
			GameRun.Click("btn_upgrade_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.nowSmithLabName == kind, "the research started");
			lock (run.Store) run.Me.Set("smithlab_time", Store.T(System.DateTime.Now.AddSeconds(-61)));
			SaveLoadManager.Instance.smithLabTime = DataBase.Instance.serverTime.AddSeconds(-61).ToString();
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetScrollLevel(kind) == 1, "the research finished");
			GameRun.Click("menu_make");
		}
		GameRun.Click(kind);
		GameRun.RunUntil(() => SaveLoadManager.Instance.scrollWaitList.Count == 1, "the scroll queued");
		lock (run.Store) run.Me.MakeStart[smith] = Store.T(System.DateTime.Now.AddSeconds(-31));
		SaveLoadManager.Instance.makeStartTimeList[smith] = DataBase.Instance.serverTime.AddSeconds(-31).ToString();
		GameRun.RunUntil(() => SaveLoadManager.Instance.scrollInven.Count == 1, "the scroll made");
	}

	/// <summary>The building's upgrade time passes and the village loads again, until the game has
	/// finished the building at that level with the server.</summary>
	static void Reload(GameRun run, string kind, string index, int level)
	{
		lock (run.Store) run.Store.State.Users[DataBase.Instance.uid].B(index).BuildTime = Store.T(System.DateTime.Now.AddHours(-1));
		SceneManager.Instance.LoadScene("Menu");
		GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng != null && Player.FindActive(index) != null, "the village with the " + kind);
		GameRun.RunUntil(() => SaveLoadManager.Instance.GetBuildingLevel(kind, index) == level, "the " + kind + " at level " + level);
	}

	/// <summary>The rune book's list of that soldier's sets, picked from its soldiers' list.</summary>
	static void RuneSet(string soldier)
	{
		GameRun.Click("btn_runesolidier");
		GameRun.Click(soldier);
		Player.Frames(2);
	}


	[Fact]
	public void BlacksmithMakesScrollsFinishesTakesOffAndLevelsThem()
	{
		using (GameRun run = new GameRun())
		{
			string smith = BootAndBuild(run, "blacksmith");
			User me = run.Store.State.Users[DataBase.Instance.uid];
			// A level 2 scroll needs a level 2 blacksmith: the building's upgrade from its menu.
			GameRun.Click(smith, "tile");
			GameRun.Click("buildInfoIcon1");
			GameRun.Click("btn_upgrade_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("blacksmith_" + smith), "the upgrade started");
			Reload(run, "blacksmith", smith, 2);
			int gold = SaveLoadManager.Instance.GetProperty("gold");

			// Two heal scrolls queued, 300 gold and two of item 200 each.
			GameRun.Click(smith, "tile");
			GameRun.Click("buildInfoIcon2");
			GameRun.Click("heal");
			GameRun.RunUntil(() => SaveLoadManager.Instance.scrollWaitList.Count == 1, "the first scroll queued");
			GameRun.Click("heal");
			GameRun.RunUntil(() => SaveLoadManager.Instance.scrollWaitList[0].count == 2, "the second scroll queued");
			lock (run.Store) Assert.Equal(new[] { gold - 600, 6 }, new[] { me.I("gold"), me.Item("200") });
			Assert.Equal(gold - 600, SaveLoadManager.Instance.GetProperty("gold"));
			Assert.Equal("x 2", Player.FindActive("root_makeup").transform.Find("heal/label_createcount").GetComponent<UILabel>().text);

			// The head scroll's 30 seconds pass: it ends by itself into the inventory.
			lock (run.Store) me.MakeStart[smith] = Store.T(System.DateTime.Now.AddSeconds(-31));
			SaveLoadManager.Instance.makeStartTimeList[smith] = DataBase.Instance.serverTime.AddSeconds(-31).ToString();
			GameRun.RunUntil(() => SaveLoadManager.Instance.scrollInven.Count == 1, "the first scroll made");
			Assert.Equal("Scrolls 1 / 4", GameRun.Text("label_make_allcount"));

			// The rest at once for cash.
			GameRun.Click("btn_make_complete");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.scrollInven.Count == 2, "the rest made for cash");
			lock (run.Store) Assert.Equal(new[] { 2, 0, 99 }, new[] { me.Scrolls.Count, me.Makes.Count, me.I("cash") });
			Assert.Equal("Scrolls 2 / 4", GameRun.Text("label_make_allcount"));

			// One more queued, then taken off the queue by its row's close: its items come back.
			GameRun.Click("heal");
			GameRun.RunUntil(() => SaveLoadManager.Instance.scrollWaitList.Count == 1, "the third scroll queued");
			GameRun.Click("root_makeup", "close");
			GameRun.RunUntil(() => SaveLoadManager.Instance.scrollWaitList.Count == 0, "the scroll taken off");
			lock (run.Store) Assert.Equal(new[] { 0, 6 }, new[] { me.Makes.Count, me.Item("200") });

			// The heal scroll levelled up in the lab tab: 1600 gold and six items, then its 60 seconds pass.
			GameRun.Click("menu_lab");
			GameRun.Click("heal");
			GameRun.Click("btn_upgrade_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.nowSmithLabName == "heal", "the level-up started");
			lock (run.Store) Assert.Equal(new[] { gold - 2500, 0 }, new[] { me.I("gold"), me.Item("200") });
			lock (run.Store) me.Set("smithlab_time", Store.T(System.DateTime.Now.AddSeconds(-61)));
			SaveLoadManager.Instance.smithLabTime = DataBase.Instance.serverTime.AddSeconds(-61).ToString();
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetScrollLevel("heal") == 2, "the level-up finished");
			lock (run.Store) Assert.Equal(2, me.I("scroll_heal"));
		}
	}

	[Fact]
	public void BookShowsWhatIsCollectedAndGivesEachRewardOnce()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// A pet bought and raised to its top level in the lab (LAB/addPet, levelUpPet, FinishLab), for the food
			// that the mines bring in time.
			lock (run.Store) run.Me.Add("food", 25000);
			string pet = run.Post("LAB/addPet.php").Split('|')[2];
			for (int level = 2; level <= 10; level++)
			{
				run.Post("LAB/levelUpPet.php", "code", pet, "food", (500 * level).ToString());
				run.Post("LAB/FinishLab.php");
			}
			SceneManager.Instance.LoadScene("Menu");
			GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng != null && Player.FindActive("mainicon_book") != null, "the village again");

			// The pet book shows the pet collected at its top level, with its gift, taken once for cash.
			GameRun.Click("mainicon_book");
			Transform jjuguri = Player.FindActive("panel_AIR").transform.Find("pet_jjugurijjuguri");
			GameRun.RunUntil(() => jjuguri.Find("gift").gameObject.activeSelf, "the pet book's gift");
			Assert.Equal("book_slot_on", jjuguri.Find("slot").GetComponent<UISprite>().spriteName);
			Assert.Equal("book_slot_off", Player.FindActive("panel_AIR").transform.Find("pet_lowest/slot").GetComponent<UISprite>().spriteName);
			Player.Click(jjuguri.Find("gift").gameObject);
			User me = run.Store.State.Users[DataBase.Instance.uid];
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("cash") == 110, "the gift's cash");
			lock (run.Store) Assert.Equal(110, me.I("cash"));
			Assert.False(jjuguri.Find("gift").gameObject.activeSelf);

			// The rune book: the goblin warrior's two attack runes, both held, complete a set whose gift gives its cash once.
			GameRun.RunUntil(() => DataBase.Instance.loadingList.Count == 0, "the book's sets taken");
			GameRun.Click("menu_rune");
			RuneSet("goblinwarrior");
			Transform set = Player.FindActive("rune_goblinwarrior").transform.Find("attack/Grid/1");
			Assert.Equal(new[] { "The goblin warrior's blows", "book_slot_on", "book_slot_on" }, new[] { set.Find("label").GetComponent<UILabel>().text, set.Find("rune_0/slot").GetComponent<UISprite>().spriteName, set.Find("rune_1/slot").GetComponent<UISprite>().spriteName });
			GameRun.Click("rune_goblinwarrior", "gift_on");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("cash") == 130, "the set's cash");
			lock (run.Store) Assert.Equal(130, me.I("cash"));
			Assert.False(set.Find("gift").gameObject.activeSelf);
			// A set not held shows no gift.
			RuneSet("skeletonarcher");
			Assert.False(Player.FindActive("rune_skeletonarcher").transform.Find("attack/Grid/2/gift/gift_on").gameObject.activeSelf);

			// Opened again in a new village, both gifts are gone, and the server refuses them a second time.
			SceneManager.Instance.LoadScene("Menu");
			GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng != null && Player.FindActive("mainicon_book") != null, "the village again");
			GameRun.Click("mainicon_book");
			jjuguri = Player.FindActive("panel_AIR").transform.Find("pet_jjugurijjuguri");
			GameRun.RunUntil(() => jjuguri.Find("slot").GetComponent<UISprite>().spriteName == "book_slot_on", "the pet book again");
			Assert.False(jjuguri.Find("gift").gameObject.activeSelf);
			GameRun.RunUntil(() => DataBase.Instance.loadingList.Count == 0, "the book's sets taken");
			Assert.Equal("error", run.Post("MYZIP/bringPetBook.php", "pettype", "jjuguri", "petgrade", "jjuguri"));
			GameRun.Click("menu_rune");
			RuneSet("goblinwarrior");
			Assert.False(Player.FindActive("rune_goblinwarrior").transform.Find("attack/Grid/1/gift").gameObject.activeSelf);
			Assert.Equal("error", run.Post("MYZIP/bringRuneBook.php", "setname", "1", "gift_count", "20"));
		}
	}

	[Fact]
	public void BookShowsAPetsInfoAndARunesInfo()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			ViewWindow view = SaveLoadManager.Instance.menuMng.mng_viewwindow;
			// Earth pets at level 1, at a middle level and at their top, as the lab would have made them in time.
			run.GivePet("earth");
			run.GivePet("earth", "lower", 5);
			run.GivePet("earth", "middle0", 10);
			// A pet of the air book, not collected: its top level, and its attack's text.
			GameRun.Click("mainicon_book");
			GameRun.RunUntil(() => DataBase.Instance.loadingList.Count == 0, "the book");
			Player.Click(Player.FindActive("panel_AIR").transform.Find("pet_lowest/slot").gameObject);
			Assert.Equal(DataBase.Instance.GetText("petInfo_title", "airlowest") + " Lv. 10", view.label_title.text);
			Assert.Equal(DataBase.Instance.GetText("petInfo_story", "airlowest"), view.label_infocenter.text);
			GameRun.Click("skillbtn_0");
			Assert.NotEmpty(view.label_skillinfo.text);
			// The earth book's pets: each at its level, with that level's power.
			GameRun.Click("menu_earth");
			foreach (var (grade, level) in new[] { ("lowest", 1), ("lower", 5), ("middle0", 10) })
			{
				GameRun.Click("pet_" + grade, "slot");
				Assert.Equal((DataBase.Instance.GetText("petInfo_title", "earth" + grade) + " Lv. " + level, (15 * level).ToString()), (view.label_title.text, Utility.FindChildGameObject(view.root_up_iconscroll, "iconlabel_0").GetComponent<UILabel>().text));
			}

			// The goblin warrior's first attack set: its first rune.
			GameRun.Click("menu_rune");
			RuneSet("goblinwarrior");
			Player.Click(Player.FindActive("rune_goblinwarrior").transform.Find("attack/Grid/1/rune_0/slot").gameObject);
			Assert.Equal("Blow I", view.label_title.text);
			Assert.NotNull(Player.FindActive("panel_viewWindow"));
		}
	}

	[Fact]
	public void BlackPlaceEquipsReleasesChangesAndDeletesRunes()
	{
		using (GameRun run = new GameRun())
		{
			string place = BootAndBuild(run, "blackplace");
			User me = run.Store.State.Users[DataBase.Instance.uid];
			GameRun.Click(place, "tile");
			GameRun.Click("buildInfoIcon2");
			SaveLoadManager._tagRuneInven rune = SaveLoadManager.Instance.runeInven[0];
			string soldier = DataBase.Instance.runeInfoList[rune.name].solidier;
			GameRun.RunUntil(() => Player.FindActive(rune.uid) != null, "the rune rows");
			GameRun.Click(rune.uid);
			Assert.Equal(new[] { "Blow I (Goblin warrior)", "-", "-" }, new[] { GameRun.Text("label_select"), GameRun.Text("label_slot0"), GameRun.Text("label_slot1") });
			// Its pop-up with its options, the two sockets, after its stats.
			Assert.Equal(new[] { "Attack socket", "Defence socket" }, Options());
			GameRun.Click("panel_viewrune", "btn_close");

			// Put in the goblin warrior's first slot, then taken out, on both sides.
			GameRun.Click("equip0");
			GameRun.RunUntil(() => GameRun.Text("label_slot0") == "Blow I", "the rune equipped");
			lock (run.Store) Assert.Equal(new[] { rune.name, rune.uid }, new[] { me.Soldiers[soldier].Rune1, me.Soldiers[soldier].Uid1 });
			Assert.Equal(rune.uid, SaveLoadManager.Instance.GetEquipRuneUID(soldier, 0));
			GameRun.Click("release0");
			GameRun.RunUntil(() => GameRun.Text("label_slot0") == "-", "the rune released");
			lock (run.Store) Assert.Equal("x", me.Soldiers[soldier].Rune1);
			Assert.Equal("x", SaveLoadManager.Instance.GetEquipRune(soldier, 0));

			// Its options: refused without a ticket, changed with one of the two the player then has.
			GameRun.Click("btn_runeoption");
			GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng.label_window.text == "You have no option change tickets.", "the refusal");
			lock (run.Store) Assert.Equal(new[] { "ATK", "DEF" }, new[] { me.Runes[0].S1, me.Runes[0].S2 });
			lock (run.Store) me.Set("runeoptionchange", 2);
			GameRun.Click("btn_runeoption");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("runeoptionchange") == 1, "a ticket used");
			lock (run.Store) Assert.Equal(new[] { "1", me.Runes[0].S1 + me.Runes[0].S2 }, new[] { me.S("runeoptionchange"), SaveLoadManager.Instance.runeInven[0].socket1_name + SaveLoadManager.Instance.runeInven[0].socket2_name });
			Dictionary<string, string> socket = new Dictionary<string, string> { { "ATK", "Attack socket" }, { "DEF", "Defence socket" }, { "SUP", "Support socket" } };
			lock (run.Store) Assert.Equal(new[] { socket[me.Runes[0].S1], socket[me.Runes[0].S2] }, Options());
			GameRun.Click("panel_viewrune", "btn_close");

			// Deleted: its row goes, and the server holds one rune.
			GameRun.Click("btn_runedelete");
			GameRun.RunUntil(() => SaveLoadManager.Instance.runeInven.Count == 1 && Player.FindActive(rune.uid) == null, "the rune deleted");
			lock (run.Store) Assert.DoesNotContain(me.Runes, r => r.Uid == rune.uid);
		}
	}

	/// <summary>The village again through Loading, which takes the account's soldiers and runes anew.</summary>
	static void Again(string place)
	{
		SceneManager.Instance.LoadScene("Menu");
		GameRun.RunUntil(() => Player.SceneName == "Loading", "the loading");
		GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng != null && Player.FindActive(place) != null, "the village again");
	}

	/// <summary>At the black place, a rune of the inventory put in its soldier's first slot (RUNE/setEquipRune.php).</summary>
	static void Equip(string place, SaveLoadManager._tagRuneInven rune)
	{
		GameRun.Click(place, "tile");
		GameRun.Click("buildInfoIcon2");
		GameRun.RunUntil(() => Player.FindActive(rune.uid) != null, "the rune rows");
		GameRun.Click(rune.uid);
		GameRun.Click("panel_viewrune", "btn_close");
		GameRun.Click("equip0");
		GameRun.RunUntil(() => SaveLoadManager.Instance.GetEquipRune(DataBase.Instance.runeInfoList[rune.name].solidier, 0) == rune.name, "the rune equipped");
	}

	/// <summary>Stage 1 started, and once its countdown ends the soldier's card sent down lane 1 until a unit
	/// of that kind comes out.</summary>
	static BaseSolidier SendToStageOne(string soldier, string kind)
	{
		GameRun.OpenStageOne();
		GameRun.Click("btn_start");
		GameManager game = GameRun.ToTheBattle();
		int card = CommonValue.Instance.GetSolidierNum(soldier);
		BaseSolidier unit = null;
		GameRun.RunUntil(() =>
		{
			if (!game.readying && game.amountSolidier[card] > 0 && Player.FindActive("card_" + card) != null)
			{
				Player.Click(Player.FindActive("card_" + card));
				if (Player.FindActive("arrow_1") != null) GameRun.Click("arrow_1");
			}
			unit = game.solidierMng.aliveSolidierScriptList.OfType<BaseSolidier>().FirstOrDefault(u => u.monNameStr == kind);
			return unit != null;
		}, "a " + kind + " in the battle");
		return unit;
	}

	[Fact]
	public void SoldiersOwnRuneDrawnThroughRune6ActsInBattle()
	{
		using (GameRun run = new GameRun())
		{
			string place = BootAndBuild(run, "blackplace");
			// A rune6 ticket by mail, as the season shop sends it for its red socks.
			string mail;
			lock (run.Store) mail = run.Store.AddMail(run.Me, "#shop_package#", "rune6", 1).Id;
			GameRun.Click("mainicon_mail");
			GameRun.RunUntil(() => Player.FindActive(mail) != null, "the mail");
			Player.Click(Player.FindActive(mail).transform.Find("back_check").gameObject);
			GameRun.Click("btn_bringgift");
			GameRun.RunUntil(() => SaveLoadManager.Instance.runeInven.Count == 3, "the rune drawn");
			SaveLoadManager._tagRuneInven rune = SaveLoadManager.Instance.runeInven[2];
			DataBase._tagRuneInfo info = DataBase.Instance.runeInfoList[rune.name];
			// Its card, face down in the reveal, turned over shows its name; the reveal closed.
			GameRun.Click("gachacard_0");
			GameRun.RunUntil(() => Player.FindActive("item_realobj0") != null, "the card turned over");
			Assert.Equal(info.runename, Player.FindActive("item_realobj0").transform.Find("label_name").GetComponent<UILabel>().text);
			GameRun.Click("btn_gachaclose");
			Assert.Null(Player.FindActive("popup_gacha"));
			// A soldier's own rune (its name tells its soldier: GW_ the goblin warrior's ...).
			Assert.Contains(rune.name.Split('_')[0], new[] { "SH", "GW", "SK", "GABY", "GB", "GM", "MM", "RP" });
			lock (run.Store) Assert.Contains(run.Me.Runes, r => r.Uid == rune.uid && r.Name == rune.name);

			Equip(place, rune);
			// Its soldiers, as the barracks would have made them in time.
			lock (run.Store) run.Me.Soldiers[info.solidier].Count = 3;
			Again(place);
			BaseSolidier unit = SendToStageOne(info.solidier, info.solidier);
			// It wears the rune, and the rune's stats are in its own (as RuneStatCheck adds them by the row's addtype order).
			Assert.Equal(rune.name, unit.equiprune[0]);
			Dictionary<string, float> stats = new Dictionary<string, float> { { "hp_p", unit.rune_hp_per }, { "power_p", unit.runepower_per },
				{ "def_p", unit.rune_def_per }, { "mdef_p", unit.rune_mdef_per }, { "movespeed_p", unit.rune_movespeed_per },
				{ "atspeed_p", unit.rune_attackterm_per }, { "ppass_p", unit.rune_ppass_per }, { "mpass_p", unit.rune_mpass_per } };
			for (int k = 0; k < 4; k++)
				if (info.addtype[k] != "x") Assert.Equal(info.addvalue[k], stats[info.addtype[k]], 3);
		}
	}

	[Fact]
	public void RuneSummonsItsUnitInAStageBattle()
	{
		using (GameRun run = new GameRun())
		{
			string place = BootAndBuild(run, "blackplace");
			// The goblin warrior's Call, as a rune6 ticket draws it.
			lock (run.Store) run.Me.Runes.Add(new Rune { Uid = run.Store.NextId(), Name = "GW_CALL", S1 = "ATK", S2 = "DEF" });
			Again(place);
			Equip(place, SaveLoadManager.Instance.runeInven.First(r => r.name == "GW_CALL"));
			// Hit in the battle, the goblin warrior calls a goblin bomber, with its own script, on its lane.
			BaseSolidier bomber = SendToStageOne("goblinwarrior", "goblinbomber");
			Assert.IsType<Solidier_GoblinBomber>(bomber);
			Assert.Equal(1, bomber.track);
		}
	}

	[Fact]
	public void ARuneDrawnAtTheGacha_WornByItsSoldier_ActsInStageOne()
	{
		using (GameRun run = new GameRun())
		{
			string place = BootAndBuild(run, "blackplace");
			User me = run.Me;
			// The shop's rune gacha draws a rune of the public tables for 100 cash.
			GameRun.Click("mainicon_shop");
			GameRun.Click("menu_gacharune");
			GameRun.Click("menu_special");
			GameRun.Click("btn_startgacha");
			GameRun.RunUntil(() => SaveLoadManager.Instance.runeInven.Count == 3 && Player.FindActive("btn_closeGacha") != null, "the rune drawn");
			Assert.Equal(0, SaveLoadManager.Instance.GetProperty("cash"));
			GameRun.Click("btn_closeGacha");
			Player.Back();

			// The gold gacha's six runes, for the gold that the mines bring in time, until one for a soldier of the
			// army that is always on (its stats, read as the soldier comes out); the rest deleted.
			string[] army = { "shieldelemental", "goblinwarrior", "skeletonarcher" };
			System.Func<string, bool> fits = n => { DataBase._tagRuneInfo i = DataBase.Instance.runeInfoList[n];
				return army.Contains(i.solidier) && i.cooltime == 0 && (i.attritype[0] == "power_p" || i.attritype[0] == "atspeed_p"); };
			string uid;
			lock (run.Store) uid = me.Runes.Where(r => fits(r.Name)).Select(r => r.Uid).FirstOrDefault();
			for (int draw = 0; uid == null && draw < 100; draw++)
			{
				lock (run.Store) me.Add("gold", 50000);
				run.Post("RUNE/addGachaRune.php", "cashkind", "gold", "price", "50000", "gachacount", "6", "isShop", "1", "istuto", "0");
				string others;
				lock (run.Store) uid = me.Runes.Skip(3).Where(r => fits(r.Name)).Select(r => r.Uid).FirstOrDefault();
				lock (run.Store) others = string.Join("|", me.Runes.Skip(3).Where(r => r.Uid != uid).Select(r => r.Uid));
				run.Post("RUNE/deleteRune.php", "index", others);
			}
			Assert.NotNull(uid);
			string name;
			lock (run.Store) name = me.Runes.Single(r => r.Uid == uid).Name;
			DataBase._tagRuneInfo rune = DataBase.Instance.runeInfoList[name];
			Assert.DoesNotContain(name, new[] { "BLOW1", "BLOW2", "DEFENCESMASH1", "EYESTAB1" });

			// Worn by its soldier at the black place.
			Reload(run, "blackplace", place, 1);
			GameRun.RunUntil(() => SaveLoadManager.Instance.runeInven.Any(r => r.uid == uid), "the runes loaded");
			Player.Frames(60);
			GameRun.Click(place, "tile");
			GameRun.RunUntil(() => Player.FindActive("buildInfoIcon2") != null, "the black place's menu");
			GameRun.Click("buildInfoIcon2");
			GameRun.RunUntil(() => Player.FindActive(uid) != null, "the rune's row");
			GameRun.Click(uid);
			GameRun.Click("panel_viewrune", "btn_close");
			GameRun.Click("equip0");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetEquipRune(rune.solidier, 0) == name, "the rune worn");

			// In stage 1 that soldier comes out with the rune's power or attack speed.
			GameRun.OpenStageOne();
			GameRun.Click("btn_start");
			GameManager game = GameRun.ToTheBattle();
			GameRun.RunUntil(() => !game.readying, "the countdown");
			BaseSolidier soldier = null;
			GameRun.RunUntil(() => { GameRun.PlayBattle(); soldier = game.solidierMng.aliveSolidierScriptList.OfType<BaseSolidier>().FirstOrDefault(s => s.monNameStr == rune.solidier); return soldier != null; }, "the soldier out");
			Assert.Equal(name, soldier.equiprune[0]);
			Assert.Equal(rune.attrivalue[0], rune.attritype[0] == "power_p" ? soldier.runepower_per : soldier.rune_attackterm_per, 4);
		}
	}

	/// <summary>The rune pop-up's last two rows (the options after its stats): their titles.</summary>
	static string[] Options()
	{
		Transform rows = Player.FindActive("panel_viewrune").GetComponent<ViewRune>().scrollvaluelist.transform;
		return Enumerable.Range(0, 10).Select(i => rows.Find("icontitle_" + i)).Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<UILabel>().text).TakeLast(2).ToArray();
	}
}
