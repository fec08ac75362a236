using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using Xunit;

/// <summary>
/// Visiting a friend's village, through the game's own scripts as the start joins them: from the
/// village the friends list, a friend's row, the friend's village loaded from the server, a help on
/// the friend's upgrading building, and home again.
/// </summary>
public class FriendTests
{
	[Fact]
	public void VisitFriendHelpHisUpgradeAndComeHome()
	{
		using (GameRun run = new GameRun())
		{
			// The friend (the village 501 that every new account has as a friend) upgrades his gold mine.
			Store store = run.Store;
			GameServerStandIn.Building mine;
			lock (store) mine = store.State.Users["501"].Buildings.First(b => b.Type == "goldmine");
			using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
				Assert.StartsWith("3000|", http.PostAsync(run.Server.Url + "/SCRIPTS/BUILD/LevelUpBuilding.php", new System.Net.Http.FormUrlEncodedContent(
					new Dictionary<string, string> { { "uid", "501" }, { "code", mine.Index } })).Result.Content.ReadAsStringAsync().Result);

			run.BootToVillage();
			GameRun.Click("mainicon_friend");
			GameRun.RunUntil(() => UnityEngine.Player.FindActive("501") != null, "the friends list");
			GameRun.Click("501");
			GameRun.RunUntil(() => UnityEngine.Player.SceneName == "FriendMap" && UnityEngine.Player.FindActive(mine.Index) != null, "the friend's village");
			Assert.Equal("Goblin Chief", SaveLoadManager.Instance.friendMng.label_nick.text);
			Assert.Equal("5 / 5", SaveLoadManager.Instance.friendMng.label_pumasi.text);

			// The upgrading mine offers the help; the help is counted on both sides.
			GameRun.Click(mine.Index);
			GameRun.Click("buildInfoIcon1");
			GameRun.RunUntil(() => SaveLoadManager.Instance.friendMng.label_pumasi.text == "4 / 5", "the help's answer");
			lock (store) Assert.Equal(DataBase.Instance.uid + "|", mine.Other1);

			GameRun.Click("btn_home");
			GameRun.RunUntil(() => UnityEngine.Player.SceneName == "Menu" && UnityEngine.Player.FindActive("label_gold") != null, "the village again");
		}
	}
}
