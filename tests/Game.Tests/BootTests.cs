using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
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
	[Fact]
	public async Task BootReachesTheVillageShowingTheServersGold()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();

			// The gold that the server holds for the login the title made.
			string label = Player.FindActive("label_gold").GetComponent<UILabel>().text;
			string inventory;
			using (HttpClient http = new HttpClient())
			{
				HttpResponseMessage reply = await http.PostAsync(run.Server.Url + "/SCRIPTS/MYZIP/getInventory.php",
					new FormUrlEncodedContent(new Dictionary<string, string> { { "id", DataBase.Instance.id } }));
				inventory = await reply.Content.ReadAsStringAsync();
			}
			int gold = int.Parse((string)JObject.Parse(inventory)["gold"]);
			Assert.True(gold > 0);
			Assert.Equal(gold.ToString("##,##"), label);
		}
	}

	/// <summary>The text tables' download failing (the server gone once the title is touched): the error popup, on the title again.</summary>
	[Fact]
	public void TextTablesThatFailToDownload_ShowTheErrorOnTheTitle()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToStart();
			run.Server.Stop();
			GameRun.RunUntil(() => Player.SceneName == "Title" && Player.FindActive("PopupWindow") != null, "the error on the title");
			Assert.Contains("TEXTLOAD_NOCONNECT", GameRun.Text("Popup_info"));
		}
	}

	/// <summary>A pack's download failing (not in the cache, the server gone) while a stage loads: the error popup, on the title again.</summary>
	[Fact]
	public void APackThatFailsToDownload_ShowsTheErrorOnTheTitle()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.OpenStageOne();
			GameRun.Click("btn_start");
			GameRun.RunUntil(() => Player.SceneName == "Loading", "the loading");
			Directory.Delete(Path.Combine(Application.persistentDataPath, "Caching"), true);
			run.Server.Stop();
			GameRun.RunUntil(() => Player.SceneName == "Title" && Player.FindActive("PopupWindow") != null, "the error on the title");
			Assert.Contains("ASSETLOAD_NOCONNECT", GameRun.Text("Popup_info"));
		}
	}
}
