using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The blacksmith (scrolls), the black place (runes) and the book, through the game's own scripts as
/// the start joins them, from the village's icons and the buildings' menus.
/// </summary>
public class SmithTests
{
	/// <summary>The player builds a building of that kind (BUILD/CreateWorldBuilding.php, as the build
	/// list sends it), its build time passes and the village loads again: its index.</summary>
	static string Build(GameRun run, string kind, int row, int col)
	{
		string answer;
		using (HttpClient http = new HttpClient())
			answer = http.PostAsync(run.Server.Url + "/SCRIPTS/BUILD/CreateWorldBuilding.php", new FormUrlEncodedContent(new Dictionary<string, string> {
				{ "uid", DataBase.Instance.uid }, { "name", kind }, { "row", row.ToString() }, { "col", col.ToString() } })).Result.Content.ReadAsStringAsync().Result;
		string index = answer.Split('|')[1];
		lock (run.Store) run.Store.State.Users[DataBase.Instance.uid].B(index).BuildTime = Store.T(System.DateTime.Now.AddHours(-1));
		SceneManager.Instance.LoadScene("Menu");
		GameRun.RunUntil(() => SaveLoadManager.Instance.menuMng != null && Player.FindActive(index) != null, "the village with the " + kind);
		GameRun.RunUntil(() => SaveLoadManager.Instance.GetBuildingLevel(kind, index) == 1, "the " + kind + " built");
		return index;
	}

	/// <summary>A touch on the active object child under the active object parent, as the start's "click parent/child".</summary>
	static void Tap(string parent, string child)
	{
		GameObject go = Player.FindActive(parent);
		Assert.True(go != null, parent + " is not active");
		Player.Click(go.transform.Find(child).gameObject);
	}

	[Fact]
	public void Blacksmith()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			string smith = Build(run, "blacksmith", 30, 38);
			Tap(smith, "tile");
			GameRun.Click("buildInfoIcon2");
			Player.Frames(5);
			System.Console.WriteLine("TUTO " + SaveLoadManager.Instance.menuMng.panel_tuto.activeSelf);
			User me = run.Store.State.Users[DataBase.Instance.uid];
			System.Console.WriteLine("ITEMS " + me.Item("200") + " gold " + me.I("gold"));
			GameRun.Click("heal");
			GameRun.RunUntil(() => SaveLoadManager.Instance.scrollWaitList.Count == 1, "queued");
			System.Console.WriteLine("ITEMS " + me.Item("200") + " gold " + me.I("gold"));
			GameRun.Click("heal");
			GameRun.RunUntil(() => SaveLoadManager.Instance.scrollWaitList[0].count == 2, "queued 2");
			System.Console.WriteLine("ITEMS " + me.Item("200") + " gold " + me.I("gold") + " " + Player.FindActive("root_makeup").transform.childCount);
			// The head scroll's 30 seconds pass: it ends by itself into the inventory.
			lock (run.Store) me.MakeStart[smith] = Store.T(System.DateTime.Now.AddSeconds(-31));
			SaveLoadManager.Instance.makeStartTimeList[smith] = DataBase.Instance.serverTime.AddSeconds(-31).ToString();
			GameRun.RunUntil(() => SaveLoadManager.Instance.scrollInven.Count == 1, "the first scroll made");
			Player.Frames(5);
			System.Console.WriteLine("SCROLLS " + me.Scrolls.Count + " " + Player.FindActive("label_make_allcount").GetComponent<UILabel>().text + " wait " + SaveLoadManager.Instance.scrollWaitList[0].count + " rows " + Player.FindActive("root_makeup").transform.childCount);
			GameRun.Click("btn_make_complete");
			Player.Frames(5);
			System.Console.WriteLine("POPUP " + (Player.FindActive("popup_window_btn_blue") != null) + " cash " + me.I("cash"));
			UIButtonMessage bm = Player.FindActive("popup_window_btn_blue").GetComponent<UIButtonMessage>();
			System.Console.WriteLine("BM " + (bm.target == null ? "null" : bm.target.name) + " " + bm.functionName + " same " + (Player.FindActive("popup_window_btn_blue") == SaveLoadManager.Instance.menuMng.popup_window_btn_blue));
			GameRun.Click("popup_window_btn_blue");
			Player.Frames(10);
			System.Console.WriteLine("AFTER " + SaveLoadManager.Instance.scrollInven.Count + " err " + BackGround.Instance.isError);
			GameRun.RunUntil(() => SaveLoadManager.Instance.scrollInven.Count == 2, "the rest made");
			Player.Frames(5);
			System.Console.WriteLine("SCROLLS " + me.Scrolls.Count + " " + Player.FindActive("label_make_allcount").GetComponent<UILabel>().text + " wait " + SaveLoadManager.Instance.scrollWaitList.Count + " rows " + Player.FindActive("root_makeup").transform.childCount+ " cash " + me.I("cash"));
		}
	}
}
