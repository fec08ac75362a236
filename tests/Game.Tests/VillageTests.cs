using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The village's mine job, through the game's own scripts as the start (host/) joins them: the
/// buildings come from the server, and a tap on a stocked gold mine's bubble collects it
/// (Building.ClickMine, SaveLoadManager.SetClickMine, BUILD/bringMine.php) into the top bar.
/// </summary>
public class VillageTests
{
	[Fact]
	public void TappingAStockedGoldMinesBubbleCollectsItsGold()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// The gold mine that BuildManager built from the server's list, named after its index.
			string mine = SaveLoadManager.Instance.buildingList.Keys.First(k => k.StartsWith("goldmine_")).Split('_')[1];
			// Two hours pass: the mine was last emptied then, as the server and the game count it.
			Store store = run.Store;
			lock (store) store.State.Users[DataBase.Instance.uid].B(mine).CreateTime = DateTime.Now.AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss");
			SaveLoadManager.Instance.mineCreateList["goldmine_" + mine] = DataBase.Instance.serverTime.AddHours(-2);
			Transform bubble = Player.FindActive(mine).transform.Find("talkItem");
			GameRun.RunUntil(() => bubble.gameObject.activeInHierarchy, "the mine's bubble");
			UILabel label = Player.FindActive("label_gold").GetComponent<UILabel>();
			int before = SaveLoadManager.Instance.GetProperty("gold");
			Player.Click(bubble.gameObject);
			GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("gold") != before, "the collected gold");
			Player.Frames(2);

			// Two hours of a level 1 mine (100 an hour in the range column), as the server counts it.
			Assert.Equal(before + 200, SaveLoadManager.Instance.GetProperty("gold"));
			lock (store) Assert.Equal(before + 200, store.State.Users[DataBase.Instance.uid].I("gold"));
			Assert.Equal(SaveLoadManager.Instance.GetProperty("gold").ToString("##,##"), label.text);
			Assert.False(bubble.gameObject.activeSelf);
		}
	}

	/// <summary>A mine whose index is part of another building's index (5 of the house's 15) gets its
	/// production time on load, and the house gets none.</summary>
	[Fact]
	public void AMinesTime_GoesToTheMine_WhenItsIndexIsPartOfAnothers()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			lock (run.Store)
			{
				run.Me.Buildings.First(b => b.Type == "myzip").Index = "15";
				run.Me.Buildings.First(b => b.Type == "goldmine").Index = "5";
			}
			run.ReloadVillageAtLevel(run.Me.I("playerlevel"), "label_gold");
			Assert.True(SaveLoadManager.Instance.mineCreateList.ContainsKey("goldmine_5"));
			Assert.False(SaveLoadManager.Instance.mineCreateList.ContainsKey("myzip_15"));
		}
	}
}
