using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The village's house jobs through the game's own scripts as the start joins them: the tutorial
/// panel hidden after the tutorial, the notice, the gold cart, the house's heroes and pets, the state
/// board and the animals.
/// </summary>
public class HouseTests
{

	static string PopupText() { return Player.FindActive("label_window")?.GetComponent<UILabel>().text; }

	[Fact]
	public void TheNoticeOpensAndTheGoldCartSellsForItsPrice()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Past the tutorial its panel is hidden, so the notice opens and purchases are not the tutorial's free ones.
			Assert.Null(Player.FindActive("panel_tuto"));
			// Its box "don't show again", ticked, is kept for the next start.
			MSBNotice notice = Player.FindActive("NOTICE(Clone)").GetComponent<MSBNotice>();
			GameRun.Click("NOTICE(Clone)", "btn_check");
			Assert.True(notice.checkicon.activeSelf);
			Assert.Equal(0, SaveLoadManager.Instance.GetOption(DataBase.Instance.gameNoticeList[0]));
			GameRun.Click("NOTICE(Clone)", "btn_close");
			Player.Frames(2);
			Assert.Null(Player.FindActive("NOTICE(Clone)"));

			// The cart came with the account's first load; its offers come from the server.
			GameRun.Click("obj_goldcart");
			GameRun.RunUntil(() => GameRun.Under("GOLDCART(Clone)", "3") != null, "the cart's offers");
			User user = run.Store.State.Users[DataBase.Instance.uid];
			int pieces = SaveLoadManager.Instance.GetItemInven("0");
			// Offer 1: two hero pieces at 1000 gold each.
			GameRun.Click("GOLDCART(Clone)", "1");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("gold") != 5000, "the purchase");
			// The bought offer is on the server's bought list, and its slot takes no more touches.
			GameRun.RunUntil(() => { lock (run.Store) return user.CartBought.Contains(1); }, "the cart's bought list");
			Assert.Equal(string.Empty, Player.FindActive("GOLDCART(Clone)").GetComponentsInChildren<UIButtonMessage>().First(b => b.name == "1").functionName);
			Assert.Equal(3000, SaveLoadManager.Instance.GetProperty("gold"));
			Assert.Equal("3,000", Player.FindActive("label_gold").GetComponent<UILabel>().text);
			lock (run.Store) Assert.Equal(3000, user.I("gold"));
			Assert.Equal(pieces + 2, SaveLoadManager.Instance.GetItemInven("0"));
			lock (run.Store) Assert.Equal(pieces + 2, user.Item("0"));

			// Offer 3 costs five dark souls, which a new player lacks.
			// (The cart takes touches again once its purchase has ended.)
			GameRun.RunUntil(() => { GameRun.Click("GOLDCART(Clone)", "3"); return Player.FindActive("popup_window") != null; }, "the confirm popup");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => PopupText() == "Not enough dark souls.", "the dark souls refused");
			lock (run.Store) Assert.Equal(3000, user.I("gold"));

			// An ad watched brings new offers, none of them bought, once: the button then hides.
			GameRun.Click("GOLDCART(Clone)", "btn_reset");
			Transform offers = GameRun.Under("GOLDCART(Clone)", "root_shop").transform;
			// (The table has three offers, so the new ones may stand in the old order: the bought one's mark tells them apart.)
			GameRun.RunUntil(() => { lock (run.Store) return user.I("cart_reset") == 1 && offers.Cast<Transform>().Select(t => t.name).SequenceEqual(user.CartItems.Select(i => i.ToString()))
				&& offers.Cast<Transform>().All(t => t.GetComponent<UIButtonMessage>().functionName == "BuyItem"); }, "the new offers, none bought");
			Assert.Null(GameRun.Under("GOLDCART(Clone)", "btn_reset"));
		}
	}

	[Fact]
	public void TheGoldCartSellsGoldWhileTheItemStorageIsFull()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			User user = run.Store.State.Users[DataBase.Instance.uid];
			lock (run.Store) user.Items["0"] = SaveLoadManager.Instance.GetItemStorage();
			run.ReloadVillageAtLevel(1, "obj_goldcart");
			Assert.True(SaveLoadManager.Instance.GetItemCount() >= SaveLoadManager.Instance.GetItemStorage());
			int gold = SaveLoadManager.Instance.GetProperty("gold");

			// Offer 11: gold for clovers, which takes no room in the item storage.
			GameRun.Click("obj_goldcart");
			GameRun.RunUntil(() => GameRun.Under("GOLDCART(Clone)", "11") != null, "the cart's offers");
			GameRun.Click("GOLDCART(Clone)", "11");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => PopupText() == "Storage is full." || SaveLoadManager.Instance.GetProperty("gold") != gold, "the purchase");
			Assert.NotEqual("Storage is full.", PopupText());
			GameRun.RunUntil(() => { lock (run.Store) return user.CartBought.Contains(11); }, "the cart's bought list");
		}
	}

	[Fact]
	public void TheHouseChangesTheHeroForTheBattleAndEquipsAPet()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// A second hero and a pet, as the lab would have given them in time.
			User user = run.Store.State.Users[DataBase.Instance.uid];
			lock (run.Store) user.Set("frank", 1);
			string pet = run.GivePet("water");
			run.ReloadVillageAtLevel(1, "label_gold");

			// The house's menu, its icon to the house, the heroes, Frank.
			GameRun.OpenHouse();
			GameRun.Click("MYZIP(Clone)", "btn_changechar");
			GameRun.Click("frank", "btn");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetSelectChar() == "frank", "the hero changed");
			lock (run.Store) Assert.Equal("frank", user.S("selectchar"));
			GameRun.RunUntil(() => Player.FindActive("label_charname")?.GetComponent<UILabel>().text == "Frank", "the hero's name");

			// The first pet slot, then the pet's row in its tab.
			GameRun.Click("pet0", "btn_pet");
			GameRun.Click(pet, "btn");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetEquipPet(0) == pet, "the pet equipped");
			lock (run.Store) Assert.Equal(pet, user.S("equippet0"));
			Assert.All(Player.FindActive("MYZIP(Clone)").GetComponentsInChildren<Transform>(true).Where(t => t.name == pet), row => Assert.True(row.Find("icon_check").gameObject.activeSelf));

			// The battle brings Frank.
			GameRun.OpenStageOne();
			GameRun.Click("btn_start");
			// Stage 1 opens with its story, skipped to its end.
			GameRun.RunUntil(() => Player.SceneName == "MainStory" && Player.FindActive("btn_nextclick") != null, "the story");
			GameRun.Click("btn_skip");
			GameRun.RunUntil(() => Player.SceneName == "Game" && (BaseHero)UnityEngine.Object.FindObjectOfType(typeof(BaseHero)) != null, "the battle's hero");
			Assert.Equal("frank", typeof(BaseHero).GetField("heroName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue((BaseHero)UnityEngine.Object.FindObjectOfType(typeof(BaseHero))));
		}
	}

	[Fact]
	public void TheHouseShowsTheSelectedHerosInfoAndARowsHeroWithTheirSkills()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.OpenHouse();
			GameRun.Click("MYZIP(Clone)", "charview");
			Assert.Equal(DataBase.Instance.GetText("charInfo_name", "hark") + " Lv. 1", GameRun.Under("panel_viewWindow", "label_title").GetComponent<UILabel>().text);
			Assert.Null(GameRun.Under("panel_viewWindow", "skillbtn_2"));
			GameRun.Click("panel_viewWindow", "skillbtn_1");
			Assert.Equal(DataBase.Instance.GetText("charInfo_skillinfo1", "hark"), GameRun.Under("panel_viewWindow", "label_skillinfo").GetComponent<UILabel>().text);

			// A row's view shows its hero, one not yet had too: Frank's three skills.
			GameRun.Click("MYZIP(Clone)", "btn_changechar");
			GameRun.Click("frank", "icon_view");
			Assert.StartsWith(DataBase.Instance.GetText("charInfo_name", "frank"), GameRun.Under("panel_viewWindow", "label_title").GetComponent<UILabel>().text);
			GameRun.Click("panel_viewWindow", "skillbtn_2");
			Assert.Equal(DataBase.Instance.GetText("charInfo_skillinfo2", "frank"), GameRun.Under("panel_viewWindow", "label_skillinfo").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void TheHouseShowsItsPetLeadsToTheBarracksAndTheBlacksmithAndIsUpgraded()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// A pet, as the lab would have given it in time.
			User user = run.Store.State.Users[DataBase.Instance.uid];
			string pet = run.GivePet("water");
			run.ReloadVillageAtLevel(1, "label_gold");
			string house = GameRun.OpenHouse();

			// The slot's view shows only with a pet in it; then the pet's info, its skill's text, and a tap closes that.
			Assert.Null(GameRun.Under("pet0", "pet_view"));
			GameRun.Click("pet0", "btn_pet");
			GameRun.Click(pet, "btn");
			GameRun.RunUntil(() => GameRun.Under("pet0", "pet_view") != null, "the pet equipped");
			GameRun.Click("pet0", "pet_view");
			ViewWindow view = SaveLoadManager.Instance.menuMng.mng_viewwindow;
			Assert.Equal(DataBase.Instance.GetText("petInfo_title", "waterlowest") + " Lv. 1", view.label_title.text);
			GameRun.Click("skillbtn_0");
			Assert.NotEmpty(view.label_skillinfo.text);
			Assert.NotNull(Player.FindActive("obj_skillinfo"));
			GameRun.Click("obj_skillinfo");
			Assert.Null(Player.FindActive("obj_skillinfo"));

			// The scrolls' box leads to the blacksmith, which the village lacks; the army's to the barracks.
			GameRun.Click("MYZIP(Clone)", "btn_scroll");
			Assert.Equal("Make scrolls at the blacksmith?", PopupText());
			GameRun.Click("popup_window_btn_blue");
			Assert.Equal("You have no blacksmith.", PopupText());
			GameRun.Click("MYZIP(Clone)", "btn_solidier");
			Assert.Equal("Make soldiers at the barracks?", PopupText());
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => Player.FindActive("root_sol") != null, "the barracks");
			Assert.Null(Player.FindActive("MYZIP(Clone)"));

			// The house's upgrade, for its 2,000 gold.
			GameRun.Click(house, "tile");
			GameRun.Click("buildInfoIcon1");
			GameRun.Click("btn_upgrade_blue");
			GameRun.RunUntil(() => GameRun.Text("label_gold") == "3,000", "the upgrade paid");
			lock (run.Store) Assert.Equal(3000, user.I("gold"));
		}
	}

	[Fact]
	public void TheStateBoardShowsTheArmyAndTheStagesAndOpensTheHouse()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.Click("btn_stateboard");
			GameRun.RunUntil(() => GameRun.Under("STATEBOARD(Clone)", "ai") != null, "the board's rows");
			StateBoard board = Player.FindActive("STATEBOARD(Clone)").GetComponent<StateBoard>();
			// The starting army (4, 3 and 2 soldiers of supply 1, 2 and 3) in the supply of 20.
			Assert.Equal("Army : 16 / 20", board.label_barracks.text);
			Assert.Equal("1 - 1", board.root_left.transform.Find("stage/label_time").GetComponent<UILabel>().text);
			GameRun.Click("btn_myzip");
			GameRun.RunUntil(() => Player.FindActive("MYZIP(Clone)") != null, "the house");
			Assert.False(board.gameObject.activeSelf);
		}
	}

	[Fact]
	public void ACaughtPigsFoodShowsOnceTheWorkerHasTakenIt()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			NPC_Character pig = Player.FindActive("NPCManager").GetComponentsInChildren<NPC_Character>().First(n => n.GetAnimalName() == "pig");
			Player.Click(pig.gameObject);
			GameRun.Click("buildInfoIcon1");
			User user = run.Store.State.Users[DataBase.Instance.uid];
			GameRun.RunUntil(() => SaveLoadManager.Instance.killList.Count == 1, "the pig caught");
			// The server gave the food; the top bar holds it back while the worker takes the pig.
			lock (run.Store) Assert.Equal(5100, user.I("food"));
			UILabel food = Player.FindActive("label_food").GetComponent<UILabel>();
			Assert.Equal("5,000", food.text);
			GameRun.RunUntil(() => SaveLoadManager.Instance.killList.Count == 0, "the pig taken");
			Player.Frames(2);
			Assert.Equal("5,100", food.text);
		}
	}
}
