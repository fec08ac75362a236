using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The village's army jobs, through the game's own scripts as the start (host/) joins them: the item
/// storage's list and its throwing away, the barracks' soldiers, the lab's level-ups and pets.
/// </summary>
public class ArmyTests
{
	/// <summary>A tap on the village's building of that type, then on its menu's icon.</summary>
	static void OpenBuilding(string type, string icon)
	{
		string index = SaveLoadManager.Instance.buildingList.Keys.First(k => k.StartsWith(type + "_")).Split('_')[1];
		GameRun.Click(index, "tile");
		GameRun.Click(icon);
	}


	/// <summary>The village with a lab of that level, then its panel open. After what give gives, the lab is
	/// built and raised on the server through the build requests a player's build list and upgrade send, its
	/// times passed (the build list is not this test's job), and the game loads the village again.</summary>
	static void OpenLab(GameRun run, int level, Action<User> give = null)
	{
		run.BootToVillage();
		if (give != null) lock (run.Store) give(run.Me);
		string lab = run.Post("BUILD/CreateWorldBuilding.php", "name", "lab", "row", "50", "col", "56").Split('|')[1];
		run.Post("BUILD/LevelUpFinishWorldBuilding.php", "code", lab, "cash", "0");
		for (int i = 1; i < level; i++)
		{
			run.Post("BUILD/LevelUpBuilding.php", "code", lab);
			run.Post("BUILD/LevelUpFinishWorldBuilding.php", "code", lab, "cash", "0");
		}
		SceneManager.Instance.LoadScene("Menu");
		GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive(lab) != null, "the village with its lab");
		OpenBuilding("lab", "buildInfoIcon2");
		GameRun.RunUntil(() => Player.FindActive("root_char") != null, "the lab");
	}

	static string Popup() { return Player.FindActive("label_window").GetComponent<UILabel>().text; }

	[Fact]
	public void ItemStorageListsTheItemsAndThrowsThreeAway()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			OpenBuilding("itemstorage", "buildInfoIcon0");
			GameRun.RunUntil(() => Player.FindActive("root_up_storage") != null, "the item storage");
			UILabel count = GameRun.Under("root_up_storage", "100").transform.Find("Label").GetComponent<UILabel>();
			Assert.Equal("x 10", count.text);
			Assert.Equal(10, Player.FindActive("root_up_storage").transform.childCount);

			// Item 100: three steps up in the counting popup, then the blue button throws them away.
			GameRun.Click("root_up_storage", "100");
			for (int i = 0; i < 3; i++) GameRun.Click("popup_window_selectmoney", "right");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => count.text == "x 7", "the item's new count");
			lock (run.Store) Assert.Equal(7, run.Me.Item("100"));
		}
	}

	[Fact]
	public void BarracksMakesFinishesRefusesAndDischargesSoldiers()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			OpenBuilding("barracks", "buildInfoIcon2");
			GameRun.RunUntil(() => Player.FindActive("root_sol") != null, "the barracks");
			UILabel army = Player.FindActive("label_allcount").GetComponent<UILabel>(), count = Player.FindActive("label_count0").GetComponent<UILabel>();
			Assert.Equal("Army 16 / 20", army.text);
			int food = SaveLoadManager.Instance.GetProperty("food"), cash = SaveLoadManager.Instance.GetProperty("cash");

			// Two shield elementals (50 food and 1 supply each) go in the queue, on both sides.
			GameRun.Click("root_sol", "shieldelemental");
			GameRun.Click("root_sol", "shieldelemental");
			Assert.Equal(food - 100, SaveLoadManager.Instance.GetProperty("food"));
			Assert.Equal("Army 18 / 20", army.text);
			Assert.Equal("x 2", GameRun.Under("root_up", "shieldelemental").transform.Find("label_createcount").GetComponent<UILabel>().text);
			GameRun.RunUntil(() => { lock (run.Store) return run.Me.Makes.Sum(m => m.Count) == 2; }, "the queue on the server");
			lock (run.Store) Assert.Equal(food - 100, run.Me.I("food"));

			// The first is made when its 10 seconds are over; the second is finished at once for cash.
			GameRun.RunUntil(() => count.text == "x 5", "the first soldier made");
			GameRun.Click("btn_complete");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => count.text == "x 6", "the queue finished at once");
			Assert.True(SaveLoadManager.Instance.GetProperty("cash") < cash);
			lock (run.Store) Assert.Equal((6, SaveLoadManager.Instance.GetProperty("cash"), 0), (run.Me.Soldiers["shieldelemental"].Count, run.Me.I("cash"), run.Me.Makes.Count));

			// A skeleton archer (3 supply) would pass the tent's 20.
			GameRun.Click("root_sol", "skeletonarcher");
			Assert.Equal("Not enough army supply.", Player.FindActive("label_window").GetComponent<UILabel>().text);

			// Two shield elementals discharged.
			GameRun.Click("btn_discharge_0");
			GameRun.Click("popup_discharge", "right");
			GameRun.Click("popup_discharge", "right");
			GameRun.Click("popup_discharge", "btn_ok");
			GameRun.RunUntil(() => count.text == "x 4", "the discharge");
			Assert.Equal("Army 16 / 20", army.text);
			lock (run.Store) Assert.Equal(4, run.Me.Soldiers["shieldelemental"].Count);
		}
	}

	[Fact]
	public void BarracksSlotHeldQueuesSoldiersAndTheArrowsGoToTheOtherBarracks()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// A second barracks, which a house of level 2 allows: the house raised and the barracks built and
			// finished on the server as the upgrade and the build list would (not this test's job).
			string house = SaveLoadManager.Instance.GetBuildIndexs("myzip");
			run.Post("BUILD/LevelUpBuilding.php", "code", house);
			run.Post("BUILD/LevelUpFinishWorldBuilding.php", "code", house, "cash", "0");
			string second = run.Post("BUILD/CreateWorldBuilding.php", "name", "barracks", "row", "50", "col", "56").Split('|')[1];
			run.Post("BUILD/LevelUpFinishWorldBuilding.php", "code", second, "cash", "0");
			SceneManager.Instance.LoadScene("Menu");
			GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive(second) != null, "the village with its second barracks");
			string first = SaveLoadManager.Instance.GetBuildIndexs("barracks").Split('|')[0];
			GameRun.Click(first, "tile");
			GameRun.Click("buildInfoIcon2");
			GameRun.RunUntil(() => Player.FindActive("root_sol") != null, "the barracks");
			UILabel army = Player.FindActive("label_allcount").GetComponent<UILabel>();
			Func<string> Title = () => GameRun.Under("panel_all", "label_title").GetComponent<UILabel>().text;

			// Held two seconds, the shield elemental's slot queues one after a second, then one every 0.15 s
			// until the supply is full (16 of 20 at the start, 1 each).
			Player.Drag(new Vector2(640, 360), new Vector2(640, 360), GameRun.Under("root_sol", "shieldelemental"), 58);
			Assert.Equal("Army 20 / 20", army.text);
			Assert.Equal("Not enough army supply.", Popup());
			GameRun.RunUntil(() => { lock (run.Store) return run.Me.Makes.Sum(m => m.Count) == 4; }, "the queue on the server");
			lock (run.Store) Assert.All(run.Me.Makes, m => Assert.Equal(first, m.BuildIndex));

			// The arrows go round the two barracks, a frame or two apart: the idle one shows no queue, the first
			// its own, which goes on.
			Assert.Equal("Barracks 1", Title());
			for (int i = 0; i < 6; i++)
			{
				GameRun.Click(i % 3 == 0 ? "btn_prevbarrack" : "btn_nextbarrack");
				Player.Frames(1 + i % 2);
				Assert.Equal(i % 2 == 0 ? "Barracks 2" : "Barracks 1", Title());
				Assert.Equal(i % 2 == 1, GameRun.Under("root_up", "shieldelemental") != null);
			}
			UILabel queued = GameRun.Under("root_up", "shieldelemental").transform.Find("label_createcount").GetComponent<UILabel>();
			GameRun.RunUntil(() => queued.text == "x 3", "the first soldier made");
		}
	}

	[Fact]
	public void LabLevelsUpAHeroByItsTimeAndASoldierAtOnce()
	{
		using (GameRun run = new GameRun())
		{
			OpenLab(run, 2);
			int food = SaveLoadManager.Instance.GetProperty("food"), cash = SaveLoadManager.Instance.GetProperty("cash");

			// Frank has none of his 5 pieces.
			GameRun.Click("root_char", "frank");
			GameRun.Click("panel_viewWindow", "btn_upgrade_blue");
			Assert.Equal("Not enough items.", Popup());

			// Hark's level 2 takes 2000 food and his 10 pieces, then the lab's 120 seconds.
			GameRun.Click("root_char", "hark");
			GameRun.Click("panel_viewWindow", "btn_upgrade_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.nowLabKind == "char", "the hero in the lab");
			Assert.Equal(food - 2000, SaveLoadManager.Instance.GetProperty("food"));
			lock (run.Store) Assert.Equal((food - 2000, 0, "hark"), (run.Me.I("food"), run.Me.Item("0"), run.Me.S("lab_name")));
			DataBase.Instance.serverTime = DataBase.Instance.serverTime.AddSeconds(121);
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetCharLevel("hark") == 2, "the hero's level 2");
			lock (run.Store) Assert.Equal((2, ""), (run.Me.I("hark"), run.Me.S("lab_name")));

			// The shield elemental's level 2 (1600 food, 6 of item 100) goes in the lab, then is finished at once for cash.
			GameRun.Click("menu_solidier");
			GameRun.Click("root_solidier", "shieldelemental");
			GameRun.Click("panel_viewWindow", "btn_upgrade_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.nowLabKind == "solidier", "the soldier in the lab");
			GameRun.Click("root_solidier", "shieldelemental");
			GameRun.Click("panel_viewWindow", "btn_upgrade_now");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetSolidierLevel("shieldelemental") == 2, "the soldier's level 2");
			Assert.True(SaveLoadManager.Instance.GetProperty("cash") < cash);
			lock (run.Store) Assert.Equal((2, food - 3600, 4, SaveLoadManager.Instance.GetProperty("cash"), ""), (run.Me.Soldiers["shieldelemental"].Level, run.Me.I("food"), run.Me.Item("100"), run.Me.I("cash"), run.Me.S("lab_kind")));

			// The goblin warrior's 1600 food is more than the 1400 left.
			GameRun.Click("root_solidier", "goblinwarrior");
			GameRun.Click("panel_viewWindow", "btn_upgrade_blue");
			Assert.Equal("Not enough food.", Popup());
		}
	}

	/// <summary>The window of the hero in the lab, closed, then a hero's window that isn't in the lab: it stays open.</summary>
	[Fact]
	public void AfterTheLabHerosWindowCloses_AnotherHerosWindowStaysOpen()
	{
		using (GameRun run = new GameRun())
		{
			OpenLab(run, 2);
			GameRun.Click("root_char", "hark");
			GameRun.Click("panel_viewWindow", "btn_upgrade_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.nowLabKind == "char", "the hero in the lab");
			GameRun.Click("root_char", "hark");
			GameRun.Click("panel_viewWindow", "btn_close");
			Assert.Null(Player.FindActive("panel_viewWindow"));
			GameRun.Click("root_char", "frank");
			Assert.NotNull(Player.FindActive("panel_viewWindow"));
		}
	}

	[Fact]
	public void ALabLevelUpRefusedForItems_ShowsTheLackingItemAndWhereToGetIt()
	{
		using (GameRun run = new GameRun())
		{
			OpenLab(run, 2);
			// Frank has none of his 5 pieces: the popup's blue button shows them in the "where to get it" popup.
			GameRun.Click("root_char", "frank");
			GameRun.Click("panel_viewWindow", "btn_upgrade_blue");
			Assert.Equal("Not enough items.", Popup());
			GameRun.Click("popup_window_btn_blue");
			Assert.Null(GameRun.Under("rostWTF", "root_lose"));
			string piece = GameRun.Under("rostWTF", "item0").GetComponentInChildren<UISprite>().spriteName;
			Assert.Equal(DataBase.Instance.GetText("itemInfo", piece), GameRun.Under("rostWTF", "item0").GetComponentInChildren<UILabel>().text);
			Assert.Null(GameRun.Under("rostWTF", "item1"));

			// Its first theme's button closes the lab and opens theme 1's stage line.
			GameRun.Click("rostWTF", "back_tema1");
			GameRun.RunUntil(() => GameRun.Under("stagelinebox", "1") != null, "theme 1's stage line");
			Assert.Null(Player.FindActive("root_char"));
			Assert.Null(Player.FindActive("rostWTF"));
		}
	}

	[Fact]
	public void LabMakesAPetLevelsItUpAndEvolvesIt()
	{
		using (GameRun run = new GameRun())
		{
			// A lab of level 3, which levels 3 to 10 need (its 4500 gold), and the food of the pet's levels,
			// as the mines bring in time; two of the air pets' item 304, as battles bring.
			OpenLab(run, 3, u => { u.Add("gold", 2000); u.Add("food", 25000); u.AddItem("304", 2); });
			int food = SaveLoadManager.Instance.GetProperty("food");

			// A new pet for 500 food: its slot stands in every element's tab.
			GameRun.Click("LAB(Clone)", "menu_pet");
			GameRun.Click("root_pet0", "lab_pet(Clone)");
			GameRun.RunUntil(() => SaveLoadManager.Instance.petInven.Count == 1, "the new pet");
			string pet = SaveLoadManager.Instance.petInven.Keys.Single();
			lock (run.Store) Assert.Equal((food - 500, "jjuguri", 1), (run.Me.I("food"), run.Me.Pets.Single().Type, run.Me.Pets.Single().Level));

			// Each level N up to its top, 10, in the lab for 500 N food and the lab's 60 N seconds (and the 10
			// of item 300 it has, up to 2 N a level: the jjuguri levels with food alone).
			for (int level = 2; level <= 10; level++)
			{
				GameRun.Click("root_pet0", pet);
				GameRun.Click("panel_viewWindow", "btn_upgrade_blue");
				GameRun.RunUntil(() => SaveLoadManager.Instance.nowLabKind == "pet", "the pet in the lab");
				// Half the time, a tap (ten minutes untouched send the village back to the title), then the rest.
				DataBase.Instance.serverTime = DataBase.Instance.serverTime.AddSeconds(30 * level);
				Player.Touch(new Vector2(640, 360), null);
				DataBase.Instance.serverTime = DataBase.Instance.serverTime.AddSeconds(30 * level + 1);
				GameRun.RunUntil(() => SaveLoadManager.Instance.GetPetLevel(pet) == level, "the pet's level " + level);
			}

			// At its top level it evolves into the air pet (500 food, 2 of item 304), which then takes the lab's 60 seconds.
			GameRun.Click("root_pet0", pet);
			// The air choice's view shows the air pet it gives, at level 1.
			GameRun.Click("item_evo0", "icon_view");
			Assert.Equal("airlowest Lv. 1", GameRun.Text("label_title"));
			GameRun.Click("panel_evelo", "back_img0");
			GameRun.Click("panel_viewWindow", "btn_upgrade_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetPetType(pet) == "air", "the evolution");
			DataBase.Instance.serverTime = DataBase.Instance.serverTime.AddSeconds(61);
			GameRun.RunUntil(() => SaveLoadManager.Instance.nowLabKind == "" && SaveLoadManager.Instance.GetPetLevel(pet) == 1, "the air pet's level 1");
			Assert.Equal(food - 28000, SaveLoadManager.Instance.GetProperty("food"));
			lock (run.Store)
			{
				Pet p = run.Me.Pets.Single();
				Assert.Equal(("air", "lowest", 1, food - 28000, 0, 0), (p.Type, p.Grade, p.Level, run.Me.I("food"), run.Me.Item("304"), run.Me.Item("300")));
			}
		}
	}
}
