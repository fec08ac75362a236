using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The player (UnityEngine.Player) is one per process: the tests that drive it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The boot job, through the game's own scripts as the start (host/) joins them: from the splash
/// through the terms, the version check and download, the title and the loading to the village,
/// against the game server's stand-in.
/// </summary>
public class BootTests
{
	/// <summary>Runs frames until the condition holds; the requests run on other threads, so each
	/// frame leaves them a moment.</summary>
	static void RunUntil(Func<bool> done, string what)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "timed out waiting for " + what + " in scene " + Player.SceneName);
			Player.Frame();
			Thread.Sleep(1);
		}
	}

	static void Click(string name)
	{
		GameObject button = Player.FindActive(name);
		Assert.True(button != null, name + " is not active in scene " + Player.SceneName);
		Player.Click(button);
	}

	[Fact]
	public async Task BootReachesTheVillageShowingTheServersGold()
	{
		string dir = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));
		GameServer server = GameServer.Start(0, Path.Combine(dir, "server"));
		try
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
			Environment.SetEnvironmentVariable("GAME_CHAT_ADDRESS", "127.0.0.1:" + server.ChatPort);
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(dir, "persistent"));
			Player.Reset();
			Scenes.Register();
			Player.Start("SplashDummy");

			RunUntil(() => Player.FindActive("btn_promiss") != null, "the terms panel");
			Click("btn_promiss1");
			Click("btn_promiss2");
			Click("btn_promiss");
			RunUntil(() => Player.FindActive("popupBtn") != null, "the download prompt");
			Click("popupBtn");
			RunUntil(() => Player.SceneName == "Title", "the title");
			Click("btn_start");
			RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village");
			Player.Frames(2);

			// The gold that the server holds for the login the title made.
			string label = Player.FindActive("label_gold").GetComponent<UILabel>().text;
			string inventory;
			using (HttpClient http = new HttpClient())
			{
				HttpResponseMessage reply = await http.PostAsync(server.Url + "/SCRIPTS/MYZIP/getInventory.php",
					new FormUrlEncodedContent(new Dictionary<string, string> { { "id", DataBase.Instance.id } }));
				inventory = await reply.Content.ReadAsStringAsync();
			}
			int gold = int.Parse((string)JObject.Parse(inventory)["gold"]);
			Assert.True(gold > 0);
			Assert.Equal(gold.ToString("##,##"), label);
		}
		finally
		{
			Player.Quit();
			Player.Reset();
			server.Stop();
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}
	}
}
