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
	/// <summary>The preview dragged by a finger on its tile to the nearest free place for a footprint of
	/// size cells, as a person moves it where the map shows room.</summary>
	static void DragToFreePlace(CreateBuilding preview, int size)
	{
		int[,] map = SaveLoadManager.Instance.menuMng.worldmap.map;
		int row0 = -(int)preview.transform.localPosition.y / 28, col0 = (int)preview.transform.localPosition.x / 34;
		var free = from r in Enumerable.Range(22, 51 - size) from c in Enumerable.Range(19, 42 - size)
			where Enumerable.Range(0, size * size).All(k => map[r + k / size - 22, c + k % size - 19] == 0)
			orderby Math.Abs(r - row0) + Math.Abs(c - col0) select new { r, c };
		var to = free.First();
		Player.Drag(new Vector2(640, 360), new Vector2(640 + (to.c - col0) * 34 + 17, 360 - (to.r - row0) * 28 - 14), preview.tile.gameObject);
	}

	[Fact]
	public void AGoldStorageAndAnArrowTowerBuiltFromTheListStandWhenTheirTimeIsUp()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			Store store = run.Store;
			User user;
			lock (store) user = store.State.Users[DataBase.Instance.uid];
			CreateBuilding preview = SaveLoadManager.Instance.menuMng.tempBuilding;
			int gold = SaveLoadManager.Instance.GetProperty("gold");

			foreach (string name in new[] { "goldstorage", "arrowtower" })
			{
				GameRun.Click("mainicon_build");
				if (name == "arrowtower") GameRun.Click("menu_tower");
				GameRun.Click(name);
				Assert.True(preview.gameObject.activeInHierarchy);
				DragToFreePlace(preview, DataBase.Instance.buildinfoList[name].tiletype);
				GameRun.Click("btn_o");
				int cost = DataBase.Instance.buildStatList[name + "_1"].price_gold;
				GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("gold") == gold - cost, "the gold paid for " + name);
				gold -= cost;
				lock (store) Assert.Equal(gold, user.I("gold"));
				Assert.False(preview.gameObject.activeInHierarchy);
			}

			// A minute later each stands finished, on the server and on the map.
			GameRun.RunUntil(() => { lock (store) return user.Buildings.Count(b => (b.Type == "goldstorage" || b.Type == "arrowtower") && b.Level == 1 && SaveLoadManager.Instance.GetBuildingLevel(b.Type, b.Index) == 1) == 2; }, "the two buildings finished");
			GameServerStandIn.Building[] built;
			lock (store) built = user.Buildings.Where(b => b.Type == "goldstorage" || b.Type == "arrowtower").ToArray();
			foreach (GameServerStandIn.Building b in built)
			{
				GameObject onMap = Player.FindActive(b.Index);
				Assert.NotNull(onMap);
				Assert.Equal(new Vector3(b.Col * 34, -b.Row * 28, 0), onMap.transform.localPosition);
			}

			// With too little gold the list shows it and nothing is built.
			lock (store) user.Set("gold", 100);
			run.ReloadVillageAtLevel(SaveLoadManager.Instance.GetPlayerLevel(), "mainicon_build");
			int count;
			lock (store) count = user.Buildings.Count;
			GameRun.Click("mainicon_build");
			GameRun.Click("foodstorage");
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
			run.BootToVillage();
			Store store = run.Store;
			GameServerStandIn.Building mine, other;
			lock (store)
			{
				User user = store.State.Users[DataBase.Instance.uid];
				mine = user.Buildings.First(b => b.Type == "goldmine");
				other = user.Buildings.First(b => b.Type == "foodmine");
			}
			Transform onMap = Player.FindActive(mine.Index).transform;
			GameObject tile = onMap.Find("tile").gameObject;
			int row = mine.Row, col = mine.Col, size = DataBase.Instance.buildinfoList["goldmine"].tiletype;

			// Selected, its own cells free; dragged onto the food mine it goes back and nothing is sent.
			Player.Click(tile);
			Player.Frames(2);
			Player.Drag(new Vector2(640, 360), new Vector2(640 + (other.Col - col) * 34 + 17, 360 - (other.Row - row) * 28 - 14), tile);
			Player.Frames(30);
			Assert.Equal(new Vector3(col * 34, -row * 28, 0), onMap.localPosition);
			lock (store) Assert.Equal((row, col), (mine.Row, mine.Col));

			int[,] map = SaveLoadManager.Instance.menuMng.worldmap.map;
			var free = from r in Enumerable.Range(22, 51 - size) from c in Enumerable.Range(19, 42 - size)
				where (r, c) != (row, col) && Enumerable.Range(0, size * size).All(k => map[r + k / size - 22, c + k % size - 19] == 0)
				orderby Math.Abs(r - row) + Math.Abs(c - col) select (r, c);
			(int r, int c) to = free.First();
			Player.Click(tile);
			Player.Frames(2);
			Player.Drag(new Vector2(640, 360), new Vector2(640 + (to.c - col) * 34 + 17, 360 - (to.r - row) * 28 - 14), tile);
			GameRun.RunUntil(() => { lock (store) return mine.Row == to.r && mine.Col == to.c; }, "the move on the server");
			Assert.Equal(new Vector3(to.c * 34, -to.r * 28, 0), onMap.localPosition);
		}
	}
}
