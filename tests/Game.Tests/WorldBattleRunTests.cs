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

			GameRun.Click("mainicon_worldbattle");
			GameRun.RunUntil(() => Player.FindActive("btn_search") != null, "the world battle panel");
			GameRun.Click("btn_search");
			GameRun.RunUntil(() => Player.SceneName == "WorldBattle" && SaveLoadManager.Instance.worldbattleMng != null && SaveLoadManager.Instance.worldbattleMng.battleGridList.Count > 0, "the enemy village");
			WorldBattle_Manager mng = SaveLoadManager.Instance.worldbattleMng;
			string target = CommonValue.Instance.worldbattle_id;
			Assert.NotEmpty(mng.buildMng.realBuildingList);

			// The map dragged so that the touch falls on a free cell ("row_col", drawn at col*34, -row*28).
			string[] cell = mng.battleGridList[mng.battleGridList.Count / 2].Split('_');
			Camera camera = mng.worldcamera;
			Vector3 touch = camera.ScreenToWorldPoint(Input.mousePosition) - camera.transform.position;
			camera.GetComponent<WorldBattle_WorldDragCamera>().SetPos(new Vector2(int.Parse(cell[1]) * 34 + 17 - touch.x, -int.Parse(cell[0]) * 28 - 14 - touch.y));
			int before = mng.amountSolidier[0];
			GameRun.Click("card_0");
			GameRun.Click("btn_map");
			GameRun.Click("btn_map");
			Assert.Equal(2, mng.npcMng.solidierList.Count);
			Assert.Equal(before - 2, mng.amountSolidier[0]);

			GameRun.RunUntil(() => mng.loadResult && Player.FindActive("btn_start") != null, "the battle's result");
			Assert.Contains(mng.buildMng.realBuildingList.Values, b => b.GetDead()); // the soldiers walked to buildings and felled some
			lock (store) Assert.Contains(store.State.Battles, b => b.Owner == DataBase.Instance.uid && b.Enemy == target && b.Soldiers.StartsWith("shieldelemental_"));
			GameRun.Click("btn_start");
			GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village again");
		}
	}
}
