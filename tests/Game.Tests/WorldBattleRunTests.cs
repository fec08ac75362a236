using System.Reflection;
using GameServerStandIn;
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
	public void SearchAttackAVillageAndComeHome()
	{
		var __w = new System.IO.StreamWriter("/tmp/wb-log.txt") { AutoFlush = true }; System.Console.SetOut(__w);
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			Store store = (Store)typeof(GameServer).GetField("store", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(run.Server);
			lock (store) store.State.Users[DataBase.Instance.uid].Set("playerlevel", 5);
			UnityEngine.PlayerPrefs.SetInt("playerlevel", 5);
			SceneManager.Instance.LoadScene("Menu");
			GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng != null && UnityEngine.Player.FindActive("mainicon_worldbattle") != null, "the world battle icon");

			GameRun.Click("mainicon_worldbattle");
			GameRun.RunUntil(() => UnityEngine.Player.FindActive("btn_search") != null, "the world battle panel");
			GameRun.Click("btn_search");
			string last = ""; GameRun.RunUntil(() => { if (UnityEngine.Player.SceneName != last) { last = UnityEngine.Player.SceneName; __w.WriteLine("scene " + last + " id=" + CommonValue.Instance.worldbattle_id + " popup " + (UnityEngine.Player.FindActive("PopupWindow") != null ? UnityEngine.Player.FindActive("Popup_info").GetComponent<UILabel>().text : "")); } return UnityEngine.Player.SceneName == "WorldBattle" && SaveLoadManager.Instance.worldbattleMng != null && SaveLoadManager.Instance.worldbattleMng.battleGridList.Count > 0; }, "the enemy village");
			WorldBattle_Manager mng = SaveLoadManager.Instance.worldbattleMng;
			System.Console.WriteLine("target " + CommonValue.Instance.worldbattle_id + " buildings " + mng.buildMng.realBuildingList.Count + " sol " + string.Join(",", mng.amountSolidier));

			GameRun.Click("card_0");
			GameRun.Click("btn_map");
			GameRun.Click("btn_map");
			System.Console.WriteLine("placed " + mng.npcMng.solidierList.Count + " sol " + string.Join(",", mng.amountSolidier));
			GameRun.RunUntil(() => mng.loadResult, "the battle's end");
			GameRun.RunUntil(() => UnityEngine.Player.FindActive("btn_start") != null, "the result");
			GameRun.Click("btn_start");
			GameRun.RunUntil(() => UnityEngine.Player.SceneName == "Menu" && UnityEngine.Player.FindActive("label_gold") != null, "the village again");
		}
	}
}
