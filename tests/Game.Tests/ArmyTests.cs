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
	/// <summary>The active object of that name under the active object parent.</summary>
	static GameObject Child(string parent, string name) { return Player.FindActive(parent).GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject; }

	/// <summary>A tap on the village's building of that type, then on its menu's icon.</summary>
	static void OpenBuilding(string type, string icon)
	{
		string index = SaveLoadManager.Instance.buildingList.Keys.First(k => k.StartsWith(type + "_")).Split('_')[1];
		Player.Click(Child(index, "tile"));
		GameRun.Click(icon);
	}

	static User Me(GameRun run) { return run.Store.State.Users[DataBase.Instance.uid]; }

	[Fact]
	public void ItemStorageListsTheItemsAndThrowsThreeAway()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			OpenBuilding("itemstorage", "buildInfoIcon0");
			GameRun.RunUntil(() => Player.FindActive("root_up_storage") != null, "the item storage");
			UILabel count = Child("root_up_storage", "100").transform.Find("Label").GetComponent<UILabel>();
			Assert.Equal("x 10", count.text);
			Assert.Equal(6, Player.FindActive("root_up_storage").transform.childCount);

			// Item 100: three steps up in the counting popup, then the blue button throws them away.
			Player.Click(Child("root_up_storage", "100"));
			for (int i = 0; i < 3; i++) Player.Click(Child("popup_window_selectmoney", "right"));
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => count.text == "x 7", "the item's new count");
			lock (run.Store) Assert.Equal(7, Me(run).Item("100"));
		}
	}
}
