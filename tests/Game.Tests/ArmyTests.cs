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
			Player.Click(Child("root_sol", "shieldelemental"));
			Player.Click(Child("root_sol", "shieldelemental"));
			Assert.Equal(food - 100, SaveLoadManager.Instance.GetProperty("food"));
			Assert.Equal("Army 18 / 20", army.text);
			Assert.Equal("x 2", Child("root_up", "shieldelemental").transform.Find("label_createcount").GetComponent<UILabel>().text);
			GameRun.RunUntil(() => { lock (run.Store) return Me(run).Makes.Sum(m => m.Count) == 2; }, "the queue on the server");
			lock (run.Store) Assert.Equal(food - 100, Me(run).I("food"));

			// The first is made when its 10 seconds are over; the second is finished at once for cash.
			GameRun.RunUntil(() => count.text == "x 5", "the first soldier made");
			GameRun.Click("btn_complete");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => count.text == "x 6", "the queue finished at once");
			Assert.True(SaveLoadManager.Instance.GetProperty("cash") < cash);
			lock (run.Store) Assert.Equal((6, SaveLoadManager.Instance.GetProperty("cash"), 0), (Me(run).Soldiers["shieldelemental"].Count, Me(run).I("cash"), Me(run).Makes.Count));

			// A skeleton archer (3 supply) would pass the tent's 20.
			Player.Click(Child("root_sol", "skeletonarcher"));
			Assert.Equal("Not enough army supply.", Player.FindActive("label_window").GetComponent<UILabel>().text);

			// Two shield elementals discharged.
			GameRun.Click("btn_discharge_0");
			Player.Click(Child("popup_discharge", "right"));
			Player.Click(Child("popup_discharge", "right"));
			Player.Click(Child("popup_discharge", "btn_ok"));
			GameRun.RunUntil(() => count.text == "x 4", "the discharge");
			Assert.Equal("Army 16 / 20", army.text);
			lock (run.Store) Assert.Equal(4, Me(run).Soldiers["shieldelemental"].Count);
		}
	}
}
