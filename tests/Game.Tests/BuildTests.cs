using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The village's building jobs through the game's own scripts as the start joins them: the build list
/// (MenuManager.OpenBuilding, Build), the placing preview dragged with a finger (CreateBuilding) and
/// the server's BUILD/*.php.
/// </summary>
public class BuildTests
{
	/// <summary>From the start to the village; the player on the server.</summary>
	static User Village(GameRun run)
	{
		// Booting first lets DataBase hold the player's uid. The User returned is the Store's own
		// record, so changes the game makes show up in it, and Set calls on it reach the server.
		run.BootToVillage();
		lock (run.Store) return run.Store.State.Users[DataBase.Instance.uid];
	}

	static GameServerStandIn.Building First(GameRun run, User user, string type)
	{
		// Enumerable.First throws when the user has no building of that type, so a missing
		// building fails the test here.
		lock (run.Store) return user.Buildings.First(b => b.Type == type);
	}

	/// <summary>The free place for a footprint of size cells (other than where it stands) nearest to
	/// row, col, as a person sees room on the map.</summary>
	static (int r, int c) FreePlace(int row, int col, int size) { return FreePlace(SaveLoadManager.Instance.menuMng.worldmap.map, row, col, size); }

	/// <summary>
	/// Tries each top-left cell from row 22 and col 19 as far as a size-by-size footprint still
	/// ends by row 71 and col 59, reading map[r-22, c-19] and needing every footprint cell to be 0.
	/// For example, size 2 at (30, 25) checks map[8,6], [8,7], [9,6] and [9,7]. Candidates are
	/// ordered by row plus column distance, ties keeping the lower row and then the lower column,
	/// and First throws when no place is free.
	/// </summary>
	static (int r, int c) FreePlace(int[,] map, int row, int col, int size)
	{
		return (from r in Enumerable.Range(22, 51 - size) from c in Enumerable.Range(19, 42 - size)
			where (r, c) != (row, col) && Enumerable.Range(0, size * size).All(k => map[r + k / size - 22, c + k % size - 19] == 0)
			orderby Math.Abs(r - row) + Math.Abs(c - col) select (r, c)).First();
	}

	/// <summary>A finger that goes down on the object and drags it from cell row, col to cell to.</summary>
	static void DragCells(GameObject on, int row, int col, (int r, int c) to)
	{
		// The finger starts at screen (640, 360) and ends 34 pixels right per column and 28 up per
		// row of difference, plus half a cell (17, 14). For example, from cell (10, 10) to (12,
		// 13) it ends at (759, 290).
		Player.Drag(new Vector2(640, 360), new Vector2(640 + (to.c - col) * 34 + 17, 360 - (to.r - row) * 28 - 14), on);
	}

	[Fact]
	public void AGoldStorageAndAnArrowTowerBuiltFromTheListStandWhenTheirTimeIsUp()
	{
		using (GameRun run = new GameRun())
		{
			User user = Village(run);
			Store store = run.Store;
			// The one preview object serves both orders, so each pass checks that it shows after
			// the list click and hides after btn_o.
			CreateBuilding preview = SaveLoadManager.Instance.menuMng.tempBuilding;
			// The client's gold before the orders; each pass lowers it by the price paid, so the
			// next wait looks for the new total.
			int gold = SaveLoadManager.Instance.GetProperty("gold");
			int had;
			// The count before building lets Skip(had) below pick out the two new buildings, which
			// relies on the server appending them at the end.
			lock (store) had = user.Buildings.Count;

			foreach (string name in new[] { "goldstorage", "arrowtower" })
			{
				GameRun.Click("mainicon_build");
				// The arrow tower is listed under the tower tab, so that tab is opened before its
				// entry is clicked.
				if (name == "arrowtower") GameRun.Click("menu_tower");
				GameRun.Click(name);
				Assert.True(preview.gameObject.activeInHierarchy);
				// The preview's cell comes from its local position, e.g. (680, -560) gives row 20,
				// col 20. The building's tiletype is the side of its square footprint.
				int row = -(int)preview.transform.localPosition.y / 28, col = (int)preview.transform.localPosition.x / 34;
				DragCells(preview.tile.gameObject, row, col, FreePlace(row, col, DataBase.Instance.buildinfoList[name].tiletype));
				GameRun.Click("btn_o");
				int cost = DataBase.Instance.buildStatList[name + "_1"].price_gold;
				// A new building costs the price in its level 1 stats row (name_1). The client's
				// gold falling by that much marks the order as done, and the server must then hold
				// the same amount.
				GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("gold") == gold - cost, "the gold paid for " + name);
				gold -= cost;
				lock (store) Assert.Equal(gold, user.I("gold"));
				Assert.False(preview.gameObject.activeInHierarchy);
			}

			// A new building's tap shows no tutorial (all done), so what is bought meanwhile is paid.
			Player.Click(Player.FindActive(First(run, user, "goldstorage").Index).transform.Find("tile").gameObject);
			Assert.False(CommonValue.Instance.isTutoring);
			// The arrow tower finished at once for cash (OpenNowUpgrade, BUILD/LevelUpFinishWorldBuilding.php).
			GameServerStandIn.Building tower = First(run, user, "arrowtower");
			int cash = SaveLoadManager.Instance.GetProperty("cash");
			Player.Click(Player.FindActive(tower.Index).transform.Find("tile").gameObject);
			GameRun.Click("buildInfoIcon1");
			GameRun.Click("btn_upgrade_now");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetBuildingLevel("arrowtower", tower.Index) == 1, "the tower finished at once");
			// After the instant finish, the server's level and cash must match the client's, and
			// the cash must have dropped.
			lock (store) Assert.Equal((1, SaveLoadManager.Instance.GetProperty("cash")), (tower.Level, user.I("cash")));
			Assert.True(SaveLoadManager.Instance.GetProperty("cash") < cash);
			GameServerStandIn.Building[] built;
			lock (store) built = user.Buildings.Skip(had).ToArray();
			Assert.Equal(new[] { "goldstorage", "arrowtower" }, built.Select(b => b.Type));
			// The storage was not finished at once, so it is still level 0 on the server.
			lock (store) Assert.Equal(0, built[0].Level);

			// A minute later the storage stands finished too, on the server and on the map.
			GameRun.RunUntil(() => { lock (store) return built.All(b => b.Level == 1 && SaveLoadManager.Instance.GetBuildingLevel(b.Type, b.Index) == 1); }, "the two buildings finished");
			// Each finished building must stand on the map at the cell the server holds.
			foreach (GameServerStandIn.Building b in built)
			{
				GameObject onMap = Player.FindActive(b.Index);
				Assert.NotNull(onMap);
				Assert.Equal(new Vector3(b.Col * 34, -b.Row * 28, 0), onMap.transform.localPosition);
			}

			// With too little gold the list shows it and nothing is built.
			lock (store) user.Set("gold", 100);
			// The village is reloaded so that the client takes the lowered gold from the server.
			run.ReloadVillageAtLevel(SaveLoadManager.Instance.GetPlayerLevel(), "mainicon_build");
			int count;
			lock (store) count = user.Buildings.Count;
			GameRun.Click("mainicon_build");
			GameRun.Click("foodstorage");
			// Frames let the refusal appear; after it no preview shows, and the server's buildings
			// and gold are unchanged.
			Player.Frames(30);
			Assert.Equal("Not enough gold.", SaveLoadManager.Instance.menuMng.label_window.text);
			Assert.False(SaveLoadManager.Instance.menuMng.tempBuilding.gameObject.activeInHierarchy);
			lock (store) Assert.Equal(count, user.Buildings.Count);
			lock (store) Assert.Equal(100, user.I("gold"));
		}
	}

	[Fact]
	public void ABuildingDraggedToRoomMovesThereAndOntoAnotherSnapsBack()
	{
		using (GameRun run = new GameRun())
		{
			User user = Village(run);
			Store store = run.Store;
			// The food mine's top-left cell lies under the food mine itself, so dragging the gold
			// mine there overlaps it.
			GameServerStandIn.Building mine = First(run, user, "goldmine"), other = First(run, user, "foodmine");
			Transform onMap = Player.FindActive(mine.Index).transform;
			GameObject tile = onMap.Find("tile").gameObject;
			int row = mine.Row, col = mine.Col;

			// Selected, its own cells free; dragged onto the food mine it goes back and nothing is sent.
			Player.Click(tile);
			Player.Frames(2);
			DragCells(tile, row, col, (other.Row, other.Col));
			// After these frames the mine must be back on its old cell, and the server must still
			// hold that cell.
			Player.Frames(30);
			Assert.Equal(new Vector3(col * 34, -row * 28, 0), onMap.localPosition);
			lock (store) Assert.Equal((row, col), (mine.Row, mine.Col));

			(int r, int c) to = FreePlace(row, col, DataBase.Instance.buildinfoList["goldmine"].tiletype);
			Player.Click(tile);
			Player.Frames(2);
			DragCells(tile, row, col, to);
			// The wait is for the server to take the new cell; the map position is checked only
			// after that.
			GameRun.RunUntil(() => { lock (store) return mine.Row == to.r && mine.Col == to.c; }, "the move on the server");
			Assert.Equal(new Vector3(to.c * 34, -to.r * 28, 0), onMap.localPosition);
		}
	}

	[Fact]
	public void AStoneClearedAtOnceAndATreeOverTimeArePaidForAndGiveTheirReward()
	{
		using (GameRun run = new GameRun())
		{
			User user = Village(run);
			// These are the client's amounts before both removals; the server and the client are
			// compared with the totals worked out below.
			int gold = SaveLoadManager.Instance.GetProperty("gold"), cash = SaveLoadManager.Instance.GetProperty("cash");
			GameServerStandIn.Building stone = First(run, user, "stone"), tree = First(run, user, "tree");
			Store store = run.Store;

			// The stone at once: the first removal's gold and the cash for its time.
			int nowCash = SaveLoadManager.Instance.menuMng.GetNowCompleteCash(DataBase.Instance.treeDeleteList[1].time);
			// The cash for finishing at once was worked out from the first tier's time before the
			// stone was clicked.
			Player.Click(Player.FindActive(stone.Index).transform.Find("tile").gameObject);
			GameRun.Click("buildInfoIcon1");
			GameRun.Click("btn_upgrade_now");
			// deletetree counts the removals done, so "1" here means the stone's removal went
			// through.
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetSaveData("deletetree").ToString() == "1", "the stone removed");
			// Each removal takes its tier's price and gives back 100 gold; e.g. a price of 300
			// leaves gold 200 lower.
			gold += -DataBase.Instance.treeDeleteList[1].price + 100;
			cash -= nowCash;
			lock (store) Assert.Equal((gold, cash, 1), (user.I("gold"), user.I("cash"), user.I("deletetree")));
			Assert.Equal((gold, cash), (SaveLoadManager.Instance.GetProperty("gold"), SaveLoadManager.Instance.GetProperty("cash")));

			// The tree over time.
			Player.Click(Player.FindActive(tree.Index).transform.Find("tile").gameObject);
			GameRun.Click("buildInfoIcon1");
			GameRun.Click("btn_upgrade_blue");
			// The server's counter reaching 2 marks the timed removal as started. The tree leaves
			// the map only when its time is up, and no cash is spent, as the assert below checks.
			GameRun.RunUntil(() => { lock (store) return user.I("deletetree") == 2; }, "the tree's removal started");
			GameRun.RunUntil(() => Player.FindActive(tree.Index) == null, "the tree removed");
			gold += -DataBase.Instance.treeDeleteList[2].price + 100;
			lock (store) Assert.Equal((gold, cash, 2), (user.I("gold"), user.I("cash"), user.I("deletetree")));
			Assert.Null(Player.FindActive(tree.Index));
		}
	}

	[Fact]
	public void TheLastRemovalRunningIsFinishedAtOnceForItsCash()
	{
		using (GameRun run = new GameRun())
		{
			User user = Village(run);
			GameServerStandIn.Building tree = First(run, user, "tree");
			// Tiers are keyed from 1, so the count is the key of the last tier. myzip is raised to
			// that tier's myziplevel and the counter is set one short, so the next removal is the
			// last tier.
			int last = DataBase.Instance.treeDeleteList.Count;
			lock (run.Store)
			{
				First(run, user, "myzip").Level = DataBase.Instance.treeDeleteList[last].myziplevel;
				user.Set("deletetree", last - 1);
			}
			// Reloading makes the client read the changed level and counter from the server.
			run.ReloadVillageAtLevel(1, "label_gold");

			GameRun.Click(tree.Index, "tile");
			GameRun.Click("buildInfoIcon1");
			GameRun.Click("btn_upgrade_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.decoDeleteList.ContainsKey("tree_" + tree.Index), "the tree's removal started");
			// The expected cash uses the last tier's full time and is read just after the removal
			// started.
			int cash = SaveLoadManager.Instance.GetProperty("cash") - SaveLoadManager.Instance.menuMng.GetNowCompleteCash(DataBase.Instance.treeDeleteList[last].time);

			// At once from its panel, for the cash of the time left of its own (the last) tier.
			GameRun.Click(tree.Index, "tile");
			GameRun.Click("buildInfoIcon1");
			GameRun.Click("btn_upgrade_now");
			GameRun.RunUntil(() => Player.FindActive(tree.Index) == null, "the tree removed");
			// Starting the last removal raised the counter from last - 1 to last.
			lock (run.Store) Assert.Equal((cash, last), (user.I("cash"), user.I("deletetree")));
		}
	}

	[Fact]
	public void AGoldMineIsUpgradedAtOnceFromItsPanelForItsGoldAndTheCashForItsTime()
	{
		using (GameRun run = new GameRun())
		{
			User user = Village(run);
			GameServerStandIn.Building mine = First(run, user, "goldmine");
			// buildStatList rows are keyed type_level, so goldmine_2 holds the price and time of
			// the upgrade to level 2.
			int gold = SaveLoadManager.Instance.GetProperty("gold") - DataBase.Instance.buildStatList["goldmine_2"].price_gold;
			int cash = SaveLoadManager.Instance.GetProperty("cash") - SaveLoadManager.Instance.menuMng.GetNowCompleteCash(DataBase.Instance.buildStatList["goldmine_2"].time);
			GameRun.Click(mine.Index, "tile");
			GameRun.Click("buildInfoIcon2");
			GameRun.Click("btn_upgrade_now");
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetBuildingLevel("goldmine", mine.Index) == 2, "the mine's level 2");
			// An empty BuildTime on the server means no construction timer is left.
			lock (run.Store) Assert.Equal((2, gold, cash, string.Empty), (mine.Level, user.I("gold"), user.I("cash"), mine.BuildTime));
			Assert.Equal((gold, cash), (SaveLoadManager.Instance.GetProperty("gold"), SaveLoadManager.Instance.GetProperty("cash")));
			// The label shows gold with a group separator, e.g. 12345 as "12,345"; with the
			// "##,##" format an amount of 0 would give an empty string.
			Assert.Equal(gold.ToString("##,##"), GameRun.Text("label_gold"));
		}
	}

	[Fact]
	public void ARematchedLayoutStandsOnBothSides()
	{
		using (GameRun run = new GameRun())
		{
			User user = Village(run);
			// The rematch icon is clicked only once isAllLoad is set.
			GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng.mainUimng.isAllLoad, "the main icons' missions");
			GameRun.Click("mainicon_rematch");
			Rematch rematch = SaveLoadManager.Instance.menuMng.mng_rematch;
			RematchCreateBuilding preview = rematch.rematchBuildingObj.GetComponent<RematchCreateBuilding>();
			// Nine rows are expected in the list of buildings to place anew.
			Assert.Equal(9, rematch.listBuilding.Count);
			string before;
			// Every building's cell before the rematch, to prove at the end that the layout
			// changed.
			lock (run.Store) before = string.Join("|", user.Buildings.Select(b => b.Row + "_" + b.Col));

			// Each row placed anew where the rematch map has room near the middle; OK is refused until all are.
			while (rematch.listBuilding.Count > 0)
			{
				// With one row left, OK is tried once to check that it is refused with text 488
				// while a building is still unplaced.
				if (rematch.listBuilding.Count == 1)
				{
					GameRun.Click("btn_rematchok");
					Assert.Equal(Language.Instance.GetText(488), SaveLoadManager.Instance.menuMng.label_window.text);
				}
				GameObject row = rematch.listBuilding[0];
				Player.Click(row);
				int r0 = -(int)preview.transform.localPosition.y / 28, c0 = (int)preview.transform.localPosition.x / 34;
				// A row's name begins with the building type before the first underscore, which
				// gives its footprint. Free cells are sought on the rematch map, not the village
				// map.
				DragCells(preview.tile.gameObject, r0, c0, FreePlace(SaveLoadManager.Instance.menuMng.worldmap.rematchmap, r0, c0, DataBase.Instance.buildinfoList[row.name.Split('_')[0]].tiletype));
				Player.Click(preview.btn_o);
				Player.Frames(2);
			}
			GameRun.Click("btn_rematchok");
			GameRun.RunUntil(() => !SaveLoadManager.Instance.menuMng.isRematching, "the layout sent");
			// Trees and stones are left out of the check. Every other building must stand at the
			// server's cell both on the map and in the client's buildingList, keyed type_index.
			lock (run.Store)
				foreach (GameServerStandIn.Building b in user.Buildings.Where(b => b.Type != "tree" && b.Type != "stone"))
				{
					Assert.Equal(new Vector3(b.Col * 34, -b.Row * 28, 0), Player.FindActive(b.Index).transform.localPosition);
					Assert.Equal((b.Row, b.Col), (SaveLoadManager.Instance.buildingList[b.Type + "_" + b.Index].row, SaveLoadManager.Instance.buildingList[b.Type + "_" + b.Index].col));
				}
			lock (run.Store) Assert.NotEqual(before, string.Join("|", user.Buildings.Select(b => b.Row + "_" + b.Col)));
		}
	}

	[Fact]
	public void APlacedDecorationsMenuShowsItsBonusAndItIsStoredAndPlacedAgain()
	{
		using (GameRun run = new GameRun())
		{
			User user = Village(run);
			// A flower bed bought in the shop's decoration tab (SHOP/buyDeco.php keeps it stored, not placed).
			GameServerStandIn.Building deco;
			// Other1 holds "0" for a stored decoration and "1" for a placed one. The decoration is
			// added on the server and the village is reloaded so that the client lists it.
			lock (run.Store) user.Buildings.Add(deco = new GameServerStandIn.Building { Index = run.Store.NextId(), Type = "deco1", Level = 1, Other1 = "0" });
			run.ReloadVillageAtLevel(SaveLoadManager.Instance.GetPlayerLevel(), "mainicon_build");
			CreateBuilding preview = SaveLoadManager.Instance.menuMng.tempBuilding;

			// The first pass places the flower bed, checks the bonus list and stores it; the
			// second pass places it again and stops.
			for (int time = 0; time < 2; time++)
			{
				// Placed from the build list's decoration tab (BUILD/decobuild_enable.php).
				GameRun.Click("mainicon_build");
				GameRun.Click("menu_deco");
				GameRun.Click("deco1");
				int row = -(int)preview.transform.localPosition.y / 28, col = (int)preview.transform.localPosition.x / 34;
				(int r, int c) to = FreePlace(row, col, 1);
				DragCells(preview.tile.gameObject, row, col, to);
				GameRun.Click("btn_o");
				GameRun.RunUntil(() => { lock (run.Store) return deco.Other1 == "1"; }, "the flower bed placed");
				GameRun.RunUntil(() => Player.FindActive(deco.Index) != null, "the flower bed on the map");
				lock (run.Store) Assert.Equal(to, (deco.Row, deco.Col));
				if (time == 1) break;

				// Its menu: the bonuses of all decorations, then stored (BUILD/decobuild_disable.php).
				Player.Click(Player.FindActive(deco.Index).transform.Find("tile").gameObject);
				GameRun.Click("buildInfoIcon1");
				// The first row of the decoration list shows its bonus text.
				Assert.Equal("Soldier HP 5%", Player.FindActive("decolist").transform.GetChild(0).Find("label_info").GetComponent<UILabel>().text);
				GameRun.Click("btn_decoallclose");
				Player.Click(Player.FindActive(deco.Index).transform.Find("tile").gameObject);
				GameRun.Click("buildInfoIcon2");
				GameRun.RunUntil(() => Player.FindActive(deco.Index) == null, "the flower bed off the map");
				lock (run.Store) Assert.Equal("0", deco.Other1);
			}
		}
	}

	[Fact]
	public void ACampfireBoughtInTheShopAndPlacedRaisesTheHerosHpInABattle()
	{
		using (GameRun run = new GameRun())
		{
			User user = Village(run);
			// The shop's decoration tab: the campfire (deco6, hero HP +5%) for the player's 100 cash.
			GameRun.Click("mainicon_shop");
			GameRun.Click("menu_deco");
			GameRun.Click("deco6");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => SaveLoadManager.Instance.decoList.ContainsKey("deco6"), "the campfire bought");
			GameServerStandIn.Building deco = First(run, user, "deco6");
			lock (run.Store) Assert.Equal(0, user.I("cash"));
			GameRun.Click("btn_all_close");
			// Placed from the build list's decoration tab.
			GameRun.Click("mainicon_build");
			GameRun.Click("menu_deco");
			GameRun.Click("deco6");
			CreateBuilding preview = SaveLoadManager.Instance.menuMng.tempBuilding;
			int row = -(int)preview.transform.localPosition.y / 28, col = (int)preview.transform.localPosition.x / 34;
			// The campfire takes a two-by-two footprint.
			DragCells(preview.tile.gameObject, row, col, FreePlace(row, col, 2));
			GameRun.Click("btn_o");
			GameRun.RunUntil(() => { lock (run.Store) return deco.Other1 == "1"; }, "the campfire placed");
			GameRun.RunUntil(() => Player.FindActive(deco.Index) != null, "the campfire on the map");

			// In stage 1 the hero (Hark, level 1) stands with 5% more HP.
			GameRun.OpenStageOne();
			GameRun.Click("btn_start");
			GameManager game = GameRun.ToTheBattle();
			// The hero's max HP must equal its level 1 base times 1.05, compared to three decimal
			// places.
			Assert.Equal(DataBase.Instance.charStatList["hark_1"].hp * 1.05f, game.char_maxhp, 3);
		}
	}

	[Fact]
	public void TheBackKeyInAFriendsVillageAsksWhetherToLeaveTheGame()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.Click("mainicon_friend");
			// 501 is the name of the friend's row that the test waits for and opens.
			GameRun.RunUntil(() => Player.FindActive("501") != null, "the friends list");
			GameRun.Click("501");
			GameRun.RunUntil(() => Player.SceneName == "FriendMap" && Player.FindActive("btn_home") != null, "the friend's village");
			Assert.Null(Player.FindActive("popup_exit"));
			// No exit popup shows before the back key; the clicks after it expect one.
			Player.Back();
			// Its link to the community page, where the game is downloaded (its Yes ends the process).
			System.IO.TextWriter console = Console.Out;
			System.IO.StringWriter opened = new System.IO.StringWriter();
			// The link is seen only in what the click writes to the console, so the output is
			// captured and restored in finally, even if the click throws.
			Console.SetOut(opened);
			try { GameRun.Click("btn_exitdownload"); }
			finally { Console.SetOut(console); }
			Assert.Contains("OpenURL: https://community.example/village", opened.ToString());
			GameRun.Click("btn_exitno");
			Assert.Null(Player.FindActive("popup_exit"));
		}
	}
}
