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
	/// <summary>
	/// The language text at that index, as the game itself shows it; asserts compare labels with it
	/// rather than with fixed wording, so they follow whatever texts Language has loaded.
	/// </summary>
	static string Text(int index) { return Language.Instance.GetText(index); }

	/// <summary>
	/// Neither this nor Type checks for a missing object: an inactive or absent name fails the test
	/// with a null dereference, not an assert message.
	/// </summary>
	static UILabel Label(string name) { return Player.FindActive(name).GetComponent<UILabel>(); }

	/// <summary>
	/// Sets the input's value directly, as if the typing were done; the panel reads it when its
	/// button is clicked next.
	/// </summary>
	static void Type(string name, string text) { Player.FindActive(name).GetComponent<UIInput>().value = text; }

	/// <summary>A guild building on the player's account (building it is the build list's job), and the
	/// village again with its icon.</summary>
	static void WithGuildBuilding(GameRun run)
	{
		// The building goes straight into the Store with a fresh index from NextId; the client
		// does not see it until the village is loaded again.
		lock (run.Store) run.Store.State.Users[DataBase.Instance.uid].Buildings.Add(new GameServerStandIn.Building { Index = run.Store.NextId(), Type = "guild", Row = 45, Col = 52, Level = 1 });
		// Reloads Menu (and sets playerlevel to 1 on both sides) and waits until the guild icon is
		// active, which only happens once the new building list is read.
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
			// Kept as a reference: later reads of its fields, such as gold, take the Store's lock
			// again.
			lock (run.Store) me = run.Store.Find(DataBase.Instance.uid);
			GameRun.Click("mainicon_guild");
			GameRun.Click("menu_create");

			// An empty name is refused before the server.
			GameRun.Click("btn_create");
			// The refusal shows in the window label at once, with no round trip, and the Store
			// still holds no guild.
			Assert.Equal(Text(777), Label("label_window").text);
			lock (run.Store) Assert.Empty(run.Store.State.Guilds);

			Type("create_input_guildname", "Wolves");
			GameRun.Click("btn_create");
			// The create request's answer turns the panel into the member's tabs, so waiting for
			// menu_member covers the whole round trip.
			GameRun.RunUntil(() => Player.FindActive("menu_member") != null, "the guild's tabs");
			GameRun.Click("menu_member");
			// The member list is filled from a later fetch; one row means the founder alone.
			GameRun.RunUntil(() => Player.FindActive("root_mem_memlist").transform.childCount == 1, "the member list");
			lock (run.Store)
			{
				GameServerStandIn.Guild guild = run.Store.State.Guilds.Values.Single();
				Assert.Equal("Wolves", guild.Name);
				Assert.Equal(me.Uid, guild.Owner);
				// The gold the server holds after the founding; the village label must show the
				// same amount, with a thousands separator ("4,000").
				Assert.Equal(4000, me.I("gold"));
			}
			Assert.Equal("4,000", Label("label_gold").text);
			Assert.Equal("Wolves", Label("myguild_label_guildname").text);
			// EndsWith because the row's nick label carries other text before the nick.
			Assert.EndsWith(me.S("nick"), Player.FindActive("root_mem_memlist").transform.GetChild(0).Find("label_nick").GetComponent<UILabel>().text);
		}
	}

	/// <summary>Another account's guild, made through the server: its index.</summary>
	static string CreateGuild(GameRun run, User owner, string name, int joinType)
	{
		// Posts as the owner's panel would; the reply's first '|'-separated field is the new
		// guild's index, and joinType travels as joinlimit.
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
			// Rows are named by guild index, so paths like asked + "/guild_list/..." pick a
			// guild's row out of the table.
			GameRun.RunUntil(() => Player.FindActive("root_not_list_table").transform.childCount == 2, "the guild list");
			Transform table = Player.FindActive("root_not_list_table").transform;
			Assert.Equal("Bats", table.Find(asked + "/guild_list/label_guildname").GetComponent<UILabel>().text);
			// On a guild that takes requests, the row's join button opens the message input
			// instead of joining.
			Player.Click(table.Find(asked + "/Tween/guild_list_info/btn_join").gameObject);
			Type("askjoin_input_message", "let me in");
			GameRun.Click("btn_askjoin");
			GameRun.RunUntil(() => Label("label_window").text == Text(803), "the request's answer");
			// The request is stored on the guild's Asks, keyed by the asker's uid, with the typed
			// message.
			lock (run.Store) Assert.Equal("let me in", run.Store.State.Guilds[int.Parse(asked)].Asks[DataBase.Instance.uid]);

			// The same button on the open guild joins at once and switches to the guild's tabs.
			Player.Click(table.Find(index + "/Tween/guild_list_info/btn_join").gameObject);
			GameRun.RunUntil(() => Player.FindActive("menu_member") != null, "the guild's tabs");
			GameRun.Click("menu_member");
			GameRun.RunUntil(() => Player.FindActive("root_mem_memlist").transform.childCount == 2, "the member list");
			// Members maps uid to a grade value; a plain join stores 100, while the elite grade in
			// a later test stores 10.
			lock (run.Store) Assert.Equal(100, run.Store.State.Guilds[int.Parse(index)].Members[DataBase.Instance.uid]);

			// The owner on the guild's chat channel, from another device.
			using (TcpClient other = new TcpClient("127.0.0.1", run.Server.ChatPort))
			{
				StreamReader read = new StreamReader(other.GetStream());
				// AutoFlush and "\n" make each WriteLine leave as one line, which is how the relay
				// separates messages.
				StreamWriter write = new StreamWriter(other.GetStream()) { AutoFlush = true, NewLine = "\n" };
				// The owner's join and line come in order: once the line is shown, the owner hears the guild.
				write.WriteLine("{\"type\":\"join\",\"channel\":\"guild:" + index + "\"}");
				// The JSON is built by concatenation, so this only holds for a nick with no quotes
				// or backslashes.
				write.WriteLine("{\"type\":\"msg\",\"channel\":\"guild:" + index + "\",\"nick\":\"" + owner.S("nick") + "\",\"text\":\"welcome\"}");
				GameRun.Click("game_chat_icon");
				GameRun.Click("btn_guild");
				// The chat label shows a line as "nick : text".
				GameRun.RunUntil(() => Label("label_chat").text == owner.S("nick") + " : welcome", "the owner's line");

				// An empty line is not sent; the first line the owner gets is the typed one.
				GameRun.Click("btn_send");
				Type("input_chat", "hello owls");
				GameRun.Click("btn_send");
				// The read starts after both sends; frames keep running meanwhile, which the
				// client's send needs, and the first line that arrives must be the typed one,
				// showing the empty send went nowhere.
				System.Threading.Tasks.Task<string> line = read.ReadLineAsync();
				GameRun.RunUntil(() => line.IsCompleted, "the line at the owner");
				Assert.Equal("hello owls", (string)JObject.Parse(line.Result)["text"]);
				// Lines are appended to label_chat after a newline, so the player's own line
				// follows the owner's.
				Assert.EndsWith("\n" + DataBase.Instance.nick + " : hello owls", Label("label_chat").text);
			}
		}
	}

	/// <summary>The notice that fades (OpenPopupInvoke), while it shows.</summary>
	static string Notice() { return Player.FindActive("popup_invokeObj")?.transform.Find("label").GetComponent<UILabel>().text; }

	/// <summary>A request to join, as another player's panel sends it (GUILD/askJoin.php, then its notice on
	/// the guild's chat channel, Client.Notice_Join).</summary>
	static void AskToJoin(GameRun run, StreamWriter chat, User asker, string index, string message)
	{
		// The reply must be exactly "ok"; then the notice goes to the channel as one unindented
		// JSON line (Formatting.None), kind "join", with the "nick : message" text the panel
		// shows.
		using (HttpClient http = new HttpClient())
			Assert.Equal("ok", http.PostAsync(run.Server.Url + "/SCRIPTS/GUILD/askJoin.php", new FormUrlEncodedContent(new Dictionary<string, string> {
				{ "uid", asker.Uid }, { "guildindex", index }, { "message", message } })).Result.Content.ReadAsStringAsync().Result);
		chat.WriteLine(new JObject { ["type"] = "notice", ["channel"] = "guild:" + index, ["uid"] = asker.Uid, ["nick"] = asker.S("nick"),
			["kind"] = "join", ["text"] = asker.S("nick") + " : " + message }.ToString(Newtonsoft.Json.Formatting.None));
	}

	[Fact]
	public void AGuildFoundedWithLimitsTakesRequestsAndAsksForSoldiersThatItsMasterAnswersGradesAndExpels()
	{
		using (GameRun run = new GameRun())
		{
			User second, third;
			// Both askers at level 10, equal to the level limit the guild below is founded with.
			lock (run.Store) { second = run.Store.Login("second-player"); third = run.Store.Login("third-player"); second.Set("playerlevel", 10); third.Set("playerlevel", 10); }
			run.BootToVillage();
			WithGuildBuilding(run);
			GameRun.Click("mainicon_guild");
			GameRun.Click("menu_create");
			// Left from 0 stays at 0, so 0 is the lower bound; the two right clicks then reach the
			// limit of 10 checked below (a step of 5).
			GameRun.Click("create_label_level", "btn_left");
			Assert.Equal("0", Label("create_label_level").text);
			GameRun.Click("create_label_level", "btn_right");
			GameRun.Click("create_label_level", "btn_right");
			// One step right makes the join type 1, the value the Store holds afterwards.
			GameRun.Click("create_label_join", "btn_right");
			Assert.Equal(Text(745), Label("create_label_join").text);
			GameRun.Click("create_img_profile");
			// The profile list's item "3" sets both the sprite name shown and the guild's Profile.
			GameRun.Click("rootpanel_profilelist", "3");
			GameRun.Click("btn_profileok");
			Assert.Null(Player.FindActive("popup_profile"));
			Assert.Equal("3", Player.FindActive("create_img_profile").GetComponent<UISprite>().spriteName);
			Type("create_input_guildname", "Wolves");
			GameRun.Click("btn_create");
			GameRun.RunUntil(() => Player.FindActive("menu_tool") != null, "the master's tool tab");
			GameServerStandIn.Guild guild;
			lock (run.Store) guild = run.Store.State.Guilds.Values.Single();
			Assert.Equal((10, 1, 3), (guild.LevelLimit, guild.JoinType, guild.Profile));
			// The terms label has three lines: the level text with 10, another text with 0, and
			// the text of join type 1.
			Assert.Equal(Text(43) + " 10\n" + Text(758) + " 0\n" + Text(745), Label("myguild_label_terms").text);

			// The askers on the guild's channel: once the master's greeting reaches them, the master hears it.
			using (TcpClient other = new TcpClient("127.0.0.1", run.Server.ChatPort))
			{
				StreamReader read = new StreamReader(other.GetStream());
				StreamWriter write = new StreamWriter(other.GetStream()) { AutoFlush = true, NewLine = "\n" };
				write.WriteLine("{\"type\":\"join\",\"channel\":\"guild:" + guild.Index + "\"}");
				GameRun.Click("game_chat_icon");
				GameRun.Click("btn_guild");
				// (The askers' join and the master's line come on two connections: until the join is in, a line is lost.)
				System.Threading.Tasks.Task<string> greeting = read.ReadLineAsync();
				int frame = 0;
				GameRun.RunUntil(() =>
				{
					// The greeting is resent every 30 frames, since a line sent before the relay
					// has taken the join is lost; the first one that reaches the reader ends the
					// wait.
					if (frame++ % 30 == 0) { Type("input_chat", "hello"); GameRun.Click("btn_send"); }
					return greeting.IsCompleted;
				}, "the master's greeting");
				// Two requests are queued; the panel shows one at a time, the second only after
				// the first is answered.
				AskToJoin(run, write, second, guild.Index.ToString(), "let me in");
				AskToJoin(run, write, third, guild.Index.ToString(), "me too");
				GameRun.RunUntil(() => Label("label_join").text == second.S("nick") + " : let me in", "the first request");
				GameRun.Click("btn_joinok");
				GameRun.RunUntil(() => Notice() == Text(809), "the acceptance");
				GameRun.RunUntil(() => Label("label_join").text == third.S("nick") + " : me too", "the second request");
				GameRun.Click("btn_joinno");
				GameRun.RunUntil(() => Notice() == Text(810), "the refusal");
				lock (run.Store)
				{
					// Both sides sorted because a dictionary's key order is not fixed.
					Assert.Equal(new[] { DataBase.Instance.uid, second.Uid }.OrderBy(k => k), guild.Members.Keys.OrderBy(k => k));
					Assert.Empty(guild.Asks);
				}

				// Support soldiers: the master's ask reaches the guild; the new member's ask is answered with a goblin warrior.
				GameRun.Click("btn_asksolidier");
				System.Threading.Tasks.Task<string> ask = read.ReadLineAsync();
				GameRun.RunUntil(() =>
				{
					// Lines of another kind, such as late greetings, are dropped by starting a new
					// read until a "solidier" notice arrives.
					if (ask.IsCompleted && (string)JObject.Parse(ask.Result)["kind"] != "solidier") ask = read.ReadLineAsync();
					return ask.IsCompleted;
				}, "the master's ask");
				using (HttpClient http = new HttpClient())
					Assert.Equal("0", http.PostAsync(run.Server.Url + "/SCRIPTS/GUILD/askSolidier.php", new FormUrlEncodedContent(new Dictionary<string, string> {
						{ "uid", second.Uid }, { "guildindex", guild.Index.ToString() } })).Result.Content.ReadAsStringAsync().Result);
				write.WriteLine(new JObject { ["type"] = "notice", ["channel"] = "guild:" + guild.Index, ["uid"] = second.Uid, ["nick"] = second.S("nick"),
					["kind"] = "solidier", ["text"] = second.S("nick") + " : 0", ["value"] = "0" }.ToString(Newtonsoft.Json.Formatting.None));
				GameRun.RunUntil(() => Label("label_solidier").text == second.S("nick") + " : 0", "the member's ask");
				GameRun.Click("support_goblinwarrior");
				GameRun.RunUntil(() => Notice() == Text(817), "the soldier sent");
				// After the goblin warrior is sent, the member's guildsolidier reads
				// "goblinwarrior|" and the master's count for that soldier is 2.
				lock (run.Store) Assert.Equal(("goblinwarrior|", 2), (second.S("guildsolidier"), run.Store.Find(DataBase.Instance.uid).Soldiers["goblinwarrior"].Count));
			}
			GameRun.Click("btn_chatclose");

			// The guild opened again lists the new member, a newbie, who is made elite, then expelled.
			GameRun.Click("btn_all_close");
			GameRun.Click("mainicon_guild");
			// Waits until the member info list exists with one row and the tool tab is active,
			// which come from separate loads.
			GameRun.RunUntil(() => Player.FindActive("root_mem_info_memlist") != null && Player.FindActive("root_mem_info_memlist").transform.childCount == 1 && Player.FindActive("menu_tool") != null, "the members");
			GameRun.Click("menu_tool");
			GameRun.Click("btn_membergrade");
			GameRun.RunUntil(() => Under("tool_grade_list", "btn_right") != null, "the grades' list");
			// Rows of the grade list are named by uid.
			Transform row = Player.FindActive("tool_grade_list").transform.Find(second.Uid);
			Player.Click(row.Find("btn_right").gameObject);
			// Two steps right bring the row to the grade text at 787; once saved, the Store holds
			// 10 for that member.
			Player.Click(row.Find("btn_right").gameObject);
			Assert.Equal(Text(787), row.Find("label_grade").GetComponent<UILabel>().text);
			GameRun.Click("btn_gradeok");
			GameRun.RunUntil(() => Player.FindActive("popup_membergrade") == null, "the grades saved");
			lock (run.Store) Assert.Equal(10, guild.Members[second.Uid]);

			GameRun.Click("btn_memberout");
			GameRun.RunUntil(() => Under("tool_out_list", "back_check") != null, "the members' list");
			// back_check marks the row; the expulsion then asks for confirmation (791) and the
			// blue button confirms it.
			Player.Click(Player.FindActive("tool_out_list").transform.Find(second.Uid + "/back_check").gameObject);
			GameRun.Click("btn_outok");
			Assert.Equal(Text(791), Label("label_window").text);
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => Label("label_window").text == Text(792), "the member expelled");
			lock (run.Store)
			{
				Assert.Equal(new[] { DataBase.Instance.uid }, guild.Members.Keys.ToArray());
				// An expelled account's guildindex goes back to -1, the same as after leaving.
				Assert.Equal(-1, second.I("guildindex"));
			}
		}
	}

	/// <summary>
	/// Shorthand for GameRun.Under, used by the waits below.
	/// </summary>
	static GameObject Under(string parent, string name) { return GameRun.Under(parent, name); }

	[Fact]
	public void TheMasterSavesTheSettingsSpendsASkillPointAndUpgradesWithDonations()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			WithGuildBuilding(run);
			User me;
			// The darksoul that battles bring.
			lock (run.Store) (me = run.Store.Find(DataBase.Instance.uid)).Set("darksoul", 150);
			SaveLoadManager.Instance.SetProperty("darksoul", 150);
			GameRun.Click("mainicon_guild");
			GameRun.Click("menu_create");
			Type("create_input_guildname", "Wolves");
			GameRun.Click("btn_create");
			GameRun.RunUntil(() => Player.FindActive("menu_tool") != null, "the master's tool tab");
			GameServerStandIn.Guild guild;
			lock (run.Store) guild = run.Store.State.Guilds.Values.Single();

			GameRun.Click("menu_tool");
			// One step each on level limit, bugle limit and join type; the saved result in the
			// Store is (5, 20, 2) with profile 2 and the typed notice.
			GameRun.Click("tool_label_levellimit", "btn_right");
			GameRun.Click("tool_label_booglelimit", "btn_right");
			GameRun.Click("tool_label_joinlimit", "btn_left");
			Type("tool_input_guildnotice", "war at nine");
			GameRun.Click("tool_img_profile");
			GameRun.Click("rootpanel_profilelist", "2");
			GameRun.Click("btn_profileok");
			// btn_refresh sends all the settings in one request; the window text 782 is its
			// answer.
			GameRun.Click("btn_refresh");
			GameRun.RunUntil(() => Label("label_window").text == Text(782), "the settings saved");
			lock (run.Store) Assert.Equal((5, 20, 2, 2, "war at nine"), (guild.LevelLimit, guild.BugleLimit, guild.JoinType, guild.Profile, guild.Notice));

			// A point of the guild's one: the second tier needs the first.
			GameRun.Click("btn_skilltool");
			// A new guild at level 1 has one skill point.
			Assert.Equal(Text(694) + " : 1", Label("member_skill_point").text);
			Transform skills = Player.FindActive("root_guildskill_scroll").transform;
			// attack_2 is refused (text 709) while attack_1 has no point; the point is then spent
			// on attack_1, showing 1 of 5.
			Player.Click(skills.Find("attack_2/btn_up").gameObject);
			Assert.Equal(Text(709), Label("label_window").text);
			Player.Click(skills.Find("attack_1/btn_up").gameObject);
			Assert.Equal("1/5", skills.Find("attack_1/label_count").GetComponent<UILabel>().text);
			Assert.Equal(Text(694) + " : 0", Label("member_skill_point").text);
			// The skill's image opens its description in the window label.
			Player.Click(skills.Find("attack_1/img").gameObject);
			Assert.StartsWith("Soldier power +2", Label("label_window").text);
			GameRun.Click("member_skill_btn_ok");
			GameRun.RunUntil(() => Player.FindActive("popup_skilltool") == null, "the skills committed");
			// Committed skills travel as "name_level|" entries; the client keeps the same level in
			// myGuildSkill.
			lock (run.Store) Assert.Equal("solidierattackper_1|", guild.Skill);
			Assert.Equal(1, SaveLoadManager.Instance.myGuildSkill["solidierattackper"]);

			// Upgrading without the exp is refused; 100 darksoul donated give it.
			GameRun.Click("tool_btn_upgrade");
			// Without exp the upgrade is refused with text 849 before any request.
			Assert.Equal(Text(849), Label("label_window").text);
			GameRun.Click("menu_info");
			GameRun.Click("btn_donation");
			GameRun.Click("btn_donate");
			// The arrow buttons change the amount in the donation input, here to 19; the typed 100
			// then replaces it.
			GameRun.Click("rightright");
			GameRun.Click("rightright");
			GameRun.Click("left");
			Assert.Equal("19", Player.FindActive("member_donation_count").GetComponent<UIInput>().value);
			Type("member_donation_count", "100");
			GameRun.Click("btn_donate");
			GameRun.RunUntil(() => Player.FindActive("popup_donation") == null, "the donation");
			// The exp label reads "(exp / needed)": 100 of 100 after the donation.
			Assert.Equal("(100 / 100)", Label("myguild_label_guildexp").text);
			lock (run.Store) Assert.Equal((50, 100), (me.I("darksoul"), guild.Exp));
			GameRun.Click("menu_tool");
			GameRun.Click("tool_btn_upgrade");
			GameRun.RunUntil(() => Notice() == Text(793), "the upgrade");
			// The upgrade raises the guild to level 2 and charges the gold, leaving 2000.
			lock (run.Store) Assert.Equal((2, 2000), (guild.Level, me.I("gold")));
			Assert.Equal(Text(43) + " 2", Label("tool_label_level").text);

			// Level 2's second point in the second tier: the first tier then keeps its point; Clear frees both.
			GameRun.Click("btn_skilltool");
			// At level 2 the second point goes into attack_2; taking attack_1's point back is then
			// refused (710), so both stay at 1/5, and Clear returns both points.
			Player.Click(skills.Find("attack_2/btn_up").gameObject);
			Player.Click(skills.Find("attack_1/btn_down").gameObject);
			Assert.Equal(Text(710), Label("label_window").text);
			Assert.Equal(("1/5", "1/5"), (skills.Find("attack_1/label_count").GetComponent<UILabel>().text, skills.Find("attack_2/label_count").GetComponent<UILabel>().text));
			GameRun.Click("member_skill_btn_clear");
			Assert.Equal(Text(694) + " : 2", Label("member_skill_point").text);
		}
	}

	[Fact]
	public void TheToolTabShowsThePriceOfTheNextLevelThatTheUpgradeCharges()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			WithGuildBuilding(run);
			GameRun.Click("mainicon_guild");
			GameRun.Click("menu_create");
			Type("create_input_guildname", "Wolves");
			GameRun.Click("btn_create");
			GameRun.RunUntil(() => Player.FindActive("menu_tool") != null, "the master's tool tab");
			GameRun.Click("menu_tool");
			// Index 2 of guildUpgradeList is the level after a new guild's level 1, and the tool
			// tab shows its price.
			Assert.Equal(DataBase.Instance.guildUpgradeList[2].price.ToString(), Label("tool_label_price").text);
		}
	}

	[Fact]
	public void SearchFiltersNarrowTheListAndAMemberViewsTheSkillsAndLeaves()
	{
		using (GameRun run = new GameRun())
		{
			User owner, other;
			lock (run.Store) { owner = run.Store.Login("second-player"); other = run.Store.Login("third-player"); }
			string owls = CreateGuild(run, owner, "Owls", 0), bats = CreateGuild(run, other, "Bats", 0);
			// Bats' level limit is raised to 20; Wait makes it land before the client boots and
			// lists the guilds.
			using (HttpClient http = new HttpClient())
				http.PostAsync(run.Server.Url + "/SCRIPTS/GUILD/refreshGuild.php", new FormUrlEncodedContent(new Dictionary<string, string> {
					{ "uid", other.Uid }, { "guildmotto", "" }, { "guildinfo", "" }, { "notice", "" }, { "levellimit", "20" }, { "booglelimit", "0" }, { "joinlimit", "0" }, { "profile", "0" } })).Wait();
			// Owls gets attack level 2 directly in the Store, for the read-only skill view below.
			lock (run.Store) run.Store.State.Guilds[int.Parse(owls)].Skill = "solidierattackper_2|";

			run.BootToVillage();
			WithGuildBuilding(run);
			GameRun.Click("mainicon_guild");
			GameRun.Click("menu_search");
			GameRun.RunUntil(() => Player.FindActive("root_search_table").transform.childCount == 2, "the listed guilds");
			// One step right sets the search level to 5, which keeps Owls and leaves out Bats with
			// its limit of 20.
			GameRun.Click("label_search_level", "btn_right");
			GameRun.Click("btn_search_term");
			GameRun.RunUntil(() => Player.FindActive("root_search_table").transform.childCount == 1, "the guilds of a level-5 limit");
			Transform row = Player.FindActive("root_search_table").transform.GetChild(0);
			Assert.Equal(owls, row.name);
			// A partial name, "Bat", finds Bats alone.
			Type("input_search_id", "Bat");
			GameRun.Click("btn_search_id");
			GameRun.RunUntil(() => Player.FindActive("root_search_table").transform.childCount == 1 && Player.FindActive("root_search_table").transform.GetChild(0).name == bats, "the guild by its name");
			// The term search again shows Owls, so the level choice is kept across searches.
			GameRun.Click("btn_search_term");
			GameRun.RunUntil(() => Player.FindActive("root_search_table").transform.childCount == 1 && Player.FindActive("root_search_table").transform.GetChild(0).name == owls, "the guilds of a level-5 limit");
			row = Player.FindActive("root_search_table").transform.GetChild(0);
			// Owls is open to all, so its row's button joins at once.
			Player.Click(row.Find("Tween/guild_list_info/btn_join").gameObject);
			GameRun.RunUntil(() => Player.FindActive("btn_exit") != null, "the member's tabs");
			lock (run.Store) Assert.True(run.Store.State.Guilds[int.Parse(owls)].Members.ContainsKey(DataBase.Instance.uid));

			// From the village's next load, the guild's skills in the read-only view.
			run.ReloadVillageAtLevel(1, "mainicon_guild");
			GameRun.Click("mainicon_guild");
			GameRun.RunUntil(() => Player.FindActive("btn_skillview") != null, "the member's tabs");
			GameRun.Click("btn_skillview");
			Transform skill = Player.FindActive("root_guildskill_scroll").transform.Find("attack_1");
			// Owls' "solidierattackper_2|" shows as the "_on" sprite with "2/5", and the view has
			// no up buttons.
			Assert.Equal(("solidierattackper_on", "2/5"), (skill.Find("img").GetComponent<UISprite>().spriteName, skill.Find("label_count").GetComponent<UILabel>().text));
			Assert.Null(Under("root_guildskill_scroll", "btn_up"));
			GameRun.Click("btn_skillclose");

			GameRun.Click("btn_exit");
			// Leaving asks for confirmation first; once done, the create tab is offered again.
			Assert.Equal(Text(783), Label("label_window").text);
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => Notice() == Text(784), "the guild left");
			Assert.NotNull(Player.FindActive("menu_create"));
			lock (run.Store)
			{
				Assert.False(run.Store.State.Guilds[int.Parse(owls)].Members.ContainsKey(DataBase.Instance.uid));
				Assert.Equal(-1, run.Store.Find(DataBase.Instance.uid).I("guildindex"));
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
			// GetInt defaults to 1 here, so 0 proves the off state was written; the later check
			// defaults to 0 for the same reason.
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

			// Console is captured because the player writes each OpenURL call there; the finally
			// restores it even when a click fails.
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
			// The help's left list item "1" shows doghelpList[1].info on the right.
			Player.Click(Player.FindActive("leftscroll").transform.Find("1").gameObject);
			Assert.Equal(DataBase.Instance.doghelpList[1].info, Label("label_right").text);
			GameRun.Click("btn_doghelp_close");
			// The helper in the village (the help brought it back) opens the help on its pages, the choice hidden.
			GameRun.Click("obj_doghelp");
			Assert.NotNull(Player.FindActive("leftscroll"));
			Assert.Null(Player.FindActive("panel_select"));
			GameRun.Click("btn_doghelp_close");

			// The help closed the side menu.
			GameRun.Click("menu_option");
			GameRun.Click("code");
			Assert.NotNull(Player.FindActive("input_coupon_code"));

			// Its farewell hides it, on the village's next load too; the help brings it back hopping, with its choice.
			GameRun.Click("help");
			// The farewell hides the helper; after the reload it stays hidden until the help is
			// opened again.
			GameRun.Click("btn_closetuto");
			run.ReloadVillageAtLevel(1, "menu_option");
			Assert.Null(Player.FindActive("obj_doghelp"));
			GameRun.Click("menu_option");
			GameRun.Click("help");
			Assert.NotNull(Player.FindActive("panel_select"));
			// A change of x over 30 frames shows the helper moving.
			float x = Player.FindActive("obj_doghelp").transform.localPosition.x;
			Player.Frames(30);
			Assert.NotEqual(x, Player.FindActive("obj_doghelp").transform.localPosition.x);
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
			// The coupon becomes one mail tagged "#coupon#", cash, 100, once the input closes.
			lock (run.Store) Assert.Single(me.Mails, m => m.Tag == "#coupon#" && m.Kind == "cash" && m.Count == 100);

			// The uppercase form and an unknown code both get the result text 489, and the mail
			// count stays at one.
			foreach (string code in new[] { "WELCOME100", "NOSUCHCODE" })
			{
				GameRun.Click("code");
				Type("input_coupon_code", code);
				GameRun.Click("btn_coupon");
				// The result label is empty until the server's answer fills it.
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
			// An empty name gets text 427 at once, and a name with other characters gets 424 at
			// once; the hint (423) comes back by itself.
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
			// An accepted nick closes the popup and is shown in the village label and stored on
			// the server.
			Assert.Equal("Hero7", Label("label_nickname").text);
			lock (run.Store) Assert.Equal("Hero7", me.S("nick"));
		}
	}
}
