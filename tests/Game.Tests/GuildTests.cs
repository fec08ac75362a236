using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The guild (Guild.cs, GUILD/*.php), its chat (Client.cs over the server's chat relay), the options
/// (Option.cs, DogHelp.cs, MYZIP/bringCoupon.php) and the nickname (SettingNickname.cs,
/// USER/checkNickname.php), through the game's own scripts as the start joins them.
/// </summary>
public class GuildTests
{
	static string Text(int index) { return Language.Instance.GetText(index); }

	static UILabel Label(string name) { return Player.FindActive(name).GetComponent<UILabel>(); }

	static void Type(string name, string text) { Player.FindActive(name).GetComponent<UIInput>().value = text; }

	/// <summary>A guild building on the player's account (building it is the build list's job), and the
	/// village again with its icon.</summary>
	static void WithGuildBuilding(GameRun run)
	{
		lock (run.Store) run.Store.State.Users[DataBase.Instance.uid].Buildings.Add(new GameServerStandIn.Building { Index = run.Store.NextId(), Type = "guild", Row = 45, Col = 52, Level = 1 });
		run.ReloadVillageAtLevel(1, "mainicon_guild");
	}

	[Fact]
	public void CreateAGuildForItsGoldAndSeeItsMembers()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			WithGuildBuilding(run);
			User me;
			lock (run.Store) me = run.Store.Find(DataBase.Instance.uid);
			GameRun.Click("mainicon_guild");
			GameRun.Click("menu_create");

			// An empty name is refused before the server.
			GameRun.Click("btn_create");
			Assert.Equal(Text(777), Label("label_window").text);
			lock (run.Store) Assert.Empty(run.Store.State.Guilds);

			Type("create_input_guildname", "Wolves");
			GameRun.Click("btn_create");
			GameRun.RunUntil(() => Player.FindActive("menu_member") != null, "the guild's tabs");
			GameRun.Click("menu_member");
			GameRun.RunUntil(() => Player.FindActive("root_mem_memlist").transform.childCount == 1, "the member list");
			lock (run.Store)
			{
				GameServerStandIn.Guild guild = run.Store.State.Guilds.Values.Single();
				Assert.Equal("Wolves", guild.Name);
				Assert.Equal(me.Uid, guild.Owner);
				Assert.Equal(4000, me.I("gold"));
			}
			Assert.Equal("4,000", Label("label_gold").text);
			Assert.Equal("Wolves", Label("myguild_label_guildname").text);
			Assert.EndsWith(me.S("nick"), Player.FindActive("root_mem_memlist").transform.GetChild(0).Find("label_nick").GetComponent<UILabel>().text);
		}
	}

	/// <summary>Another account's guild, made through the server: its index.</summary>
	static string CreateGuild(GameRun run, User owner, string name, int joinType)
	{
		using (HttpClient http = new HttpClient())
			return http.PostAsync(run.Server.Url + "/SCRIPTS/GUILD/createGuild.php", new FormUrlEncodedContent(new Dictionary<string, string> {
				{ "owneruid", owner.Uid }, { "guildname", name }, { "gold", "1000" }, { "joinlimit", joinType.ToString() } })).Result.Content.ReadAsStringAsync().Result.Split('|')[0];
	}

	[Fact]
	public void AskToJoinAListedGuildJoinAnotherAndChatWithItsOwner()
	{
		using (GameRun run = new GameRun())
		{
			// Two other players' guilds: one open to all, one that takes requests.
			User owner, third;
			lock (run.Store) { owner = run.Store.Login("second-player"); third = run.Store.Login("third-player"); }
			string index = CreateGuild(run, owner, "Owls", 0), asked = CreateGuild(run, third, "Bats", 1);

			run.BootToVillage();
			WithGuildBuilding(run);
			GameRun.Click("mainicon_guild");
			GameRun.RunUntil(() => Player.FindActive("root_not_list_table").transform.childCount == 2, "the guild list");
			Transform table = Player.FindActive("root_not_list_table").transform;
			Assert.Equal("Bats", table.Find(asked + "/guild_list/label_guildname").GetComponent<UILabel>().text);
			Player.Click(table.Find(asked + "/Tween/guild_list_info/btn_join").gameObject);
			Type("askjoin_input_message", "let me in");
			GameRun.Click("btn_askjoin");
			GameRun.RunUntil(() => Label("label_window").text == Text(803), "the request's answer");
			lock (run.Store) Assert.Equal("let me in", run.Store.State.Guilds[int.Parse(asked)].Asks[DataBase.Instance.uid]);

			Player.Click(table.Find(index + "/Tween/guild_list_info/btn_join").gameObject);
			GameRun.RunUntil(() => Player.FindActive("menu_member") != null, "the guild's tabs");
			GameRun.Click("menu_member");
			GameRun.RunUntil(() => Player.FindActive("root_mem_memlist").transform.childCount == 2, "the member list");
			lock (run.Store) Assert.Equal(100, run.Store.State.Guilds[int.Parse(index)].Members[DataBase.Instance.uid]);

			// The owner on the guild's chat channel, from another device.
			using (TcpClient other = new TcpClient("127.0.0.1", run.Server.ChatPort))
			{
				StreamReader read = new StreamReader(other.GetStream());
				StreamWriter write = new StreamWriter(other.GetStream()) { AutoFlush = true, NewLine = "\n" };
				// The owner's join and line come in order: once the line is shown, the owner hears the guild.
				write.WriteLine("{\"type\":\"join\",\"channel\":\"guild:" + index + "\"}");
				write.WriteLine("{\"type\":\"msg\",\"channel\":\"guild:" + index + "\",\"nick\":\"" + owner.S("nick") + "\",\"text\":\"welcome\"}");
				GameRun.Click("game_chat_icon");
				GameRun.Click("btn_guild");
				GameRun.RunUntil(() => Label("label_chat").text == owner.S("nick") + " : welcome", "the owner's line");

				// An empty line is not sent; the first line the owner gets is the typed one.
				GameRun.Click("btn_send");
				Type("input_chat", "hello owls");
				GameRun.Click("btn_send");
				System.Threading.Tasks.Task<string> line = read.ReadLineAsync();
				GameRun.RunUntil(() => line.IsCompleted, "the line at the owner");
				Assert.Equal("hello owls", (string)JObject.Parse(line.Result)["text"]);
				Assert.EndsWith("\n" + DataBase.Instance.nick + " : hello owls", Label("label_chat").text);
			}
		}
	}

	[Fact]
	public void OptionsStoreTheSoundSwitchesOpenTheLinksHelpPagesAndCouponEntry()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.Click("menu_option");
			GameRun.Click("sound");
			GameRun.Click("sound_bgm");
			GameRun.Click("sound_effect");
			Assert.Equal(0, PlayerPrefs.GetInt("option_bgm", 1));
			Assert.Equal(0, PlayerPrefs.GetInt("option_effect", 1));
			GameRun.Click("btn_option_close");
			Assert.Null(Player.FindActive("sound_bgm"));
			// Opened again, the switches show what was stored.
			GameRun.Click("sound");
			Assert.Equal("option_sound_off", Player.FindActive("sound_bgm").GetComponent<UISprite>().spriteName);
			Assert.Equal("option_sound_off", Player.FindActive("sound_effect").GetComponent<UISprite>().spriteName);
			GameRun.Click("sound_bgm");
			Assert.Equal(1, PlayerPrefs.GetInt("option_bgm", 0));
			GameRun.Click("btn_option_close");

			TextWriter console = Console.Out;
			StringWriter opened = new StringWriter();
			Console.SetOut(opened);
			try
			{
				GameRun.Click("review");
				GameRun.Click("cafe");
			}
			finally { Console.SetOut(console); }
			Assert.Contains("OpenURL: market://details?id=", opened.ToString());
			Assert.Contains("OpenURL: https://community.example/village", opened.ToString());

			GameRun.Click("help");
			GameRun.Click("btn_help");
			Player.Click(Player.FindActive("leftscroll").transform.Find("1").gameObject);
			Assert.Equal(DataBase.Instance.doghelpList[1].info, Label("label_right").text);
			GameRun.Click("btn_doghelp_close");

			// The help closed the side menu.
			GameRun.Click("menu_option");
			GameRun.Click("code");
			Assert.NotNull(Player.FindActive("input_coupon_code"));
		}
	}

	[Fact]
	public void ACouponGivesItsRewardOncePerPlayer()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			User me;
			lock (run.Store) me = run.Store.Find(DataBase.Instance.uid);
			GameRun.Click("menu_option");
			GameRun.Click("code");
			Type("input_coupon_code", "welcome100");
			GameRun.Click("btn_coupon");
			GameRun.RunUntil(() => Player.FindActive("input_coupon_code") == null, "the coupon's answer");
			lock (run.Store) Assert.Single(me.Mails, m => m.Tag == "#coupon#" && m.Kind == "cash" && m.Count == 100);

			foreach (string code in new[] { "WELCOME100", "NOSUCHCODE" })
			{
				GameRun.Click("code");
				Type("input_coupon_code", code);
				GameRun.Click("btn_coupon");
				GameRun.RunUntil(() => Label("label_coupon_result").text != string.Empty, "the coupon's answer");
				Assert.Equal(Text(489), Label("label_coupon_result").text);
				GameRun.Click("btn_option_close");
			}
			lock (run.Store) Assert.Single(me.Mails);
		}
	}

	[Fact]
	public void ANewPlayerSetsANickname()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			User me;
			// A new account is asked at the tutorial's end (TutorialTests plays up to the popup); here,
			// past the tutorial, the user's nick is emptied on the server and the village loaded again.
			lock (run.Store) (me = run.Store.Find(DataBase.Instance.uid)).Set("nick", string.Empty);
			run.ReloadVillageAtLevel(1, "btn_setnick");
			UILabel info = Player.FindActive("btn_setnick").transform.parent.Find("label_info").GetComponent<UILabel>();

			// Empty and refused names are not sent.
			GameRun.Click("btn_setnick");
			Assert.Equal(Text(427), info.text);
			Type("inputname", "bad name!");
			GameRun.Click("btn_setnick");
			Assert.Equal(Text(424), info.text);
			GameRun.RunUntil(() => info.text == Text(423), "the hint again");

			// Another player's name: the server answers "overlap".
			Type("inputname", "Haetnim");
			GameRun.Click("btn_setnick");
			Assert.Equal(Text(423), info.text);
			GameRun.RunUntil(() => info.text == Text(424), "the server's answer");
			lock (run.Store) Assert.Equal(string.Empty, me.S("nick"));

			Type("inputname", "Hero7");
			GameRun.Click("btn_setnick");
			GameRun.RunUntil(() => Player.FindActive("btn_setnick") == null, "the popup closed");
			Assert.Equal("Hero7", Label("label_nickname").text);
			lock (run.Store) Assert.Equal("Hero7", me.S("nick"));
		}
	}
}
