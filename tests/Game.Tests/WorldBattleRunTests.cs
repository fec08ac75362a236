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

			// The map dragged towards the village; the free cell ("row_col", drawn at col*34, -row*28)
			// nearest the screen's middle, touched where it shows.
			Player.Drag(new Vector2(1000, 60), new Vector2(440, 660), null);
			Player.Frames(30);
			Camera camera = mng.worldcamera;
			Vector3 origin = camera.ScreenToWorldPoint(Vector3.zero), unit = camera.ScreenToWorldPoint(Vector3.one) - origin;
			Vector2 point = mng.battleGridList.Select(c => c.Split('_').Select(int.Parse).ToArray())
				.Select(c => mng.npcMng.transform.position + new Vector3(c[1] * 34 + 17, -c[0] * 28 - 14, 0f))
				.Select(w => new Vector2((w.x - origin.x) / unit.x, (w.y - origin.y) / unit.y))
				.OrderBy(p => Mathf.Abs(p.x - 640) + Mathf.Abs(p.y - 360)).First();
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
}
