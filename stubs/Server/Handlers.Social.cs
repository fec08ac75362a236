// Stand-in for the game's server: mail, the stage boards, questions, friends' villages and guilds
// (BBS, FRIEND, GUILD).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Handlers
	{
		/// <summary>[{u id, t date, tg tag, k gift kind, c count, r read}]; listed mail counts as read.</summary>
		string GetMailList(Req r)
		{
			User u = Me(r);
			string reply = Json(u.Mails.Select(m => new Dictionary<string, string> {
				{ "u", m.Id }, { "t", m.Date }, { "tg", m.Tag }, { "k", m.Kind }, { "c", m.Count.ToString() }, { "r", m.Read ? "1" : "0" } }).ToList());
			foreach(Mail m in u.Mails) m.Read = true;
			u.Set("newmail", 0);
			return reply;
		}

		string DeleteMail(Req r)
		{
			User u = Me(r);
			return u.Mails.RemoveAll(m => m.Id == r["mailid"]) > 0 ? "success" : "error";
		}

		/// <summary>Gift kinds besides the currencies whose new value the mail's reply carries.</summary>
		static readonly string[] MailPieces = { "clover", "goldskull", "whiteskull", "rune6", "rune5", "runegold", "runecash", "itemgacha" };

		/// <summary>Takes the gifts of the listed mails. The reply lists what the game sets from the
		/// server ("kind_total", clover with its time, "rune6#uid&amp;name&amp;socket1&amp;socket2",
		/// "itemgacha#item_count&amp;..."); potions, items and shields it adds itself.</summary>
		string BringAllMail(Req r)
		{
			User u = Me(r);
			List<string> reply = new List<string>();
			foreach(string id in r["maillist"].Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				Mail m = u.Mails.FirstOrDefault(x => x.Id == id);
				if(m == null) return "error";
				u.Mails.Remove(m);
				if(m.Kind == string.Empty || m.Kind == "x") continue;
				string piece = Give(u, m.Kind, m.Count);
				if(Currencies.Contains(m.Kind) || MailPieces.Contains(m.Kind)) reply.Add(piece);
			}
			return string.Join("|", reply) + "|";
		}

		/// <summary>Boards are by theme (or monster) and stage.</summary>
		string GetBbs(Req r)
		{
			string board = r["tema"] + "/" + r["stage"];
			return Json(S.Bbs.Where(p => p.Board == board).Select(p => new Dictionary<string, string> {
				{ "uid", p.Id }, { "useruid", p.Uid }, { "nick", p.Nick }, { "info", p.Info }, { "good", p.Good.ToString() }, { "bad", p.Bad.ToString() } }).ToList());
		}

		string SendBbs(Req r)
		{
			User u = Me(r);
			string board = r["tema"] + "/" + r["stage"];
			if(S.Bbs.Any(p => p.Board == board && p.Uid == u.Uid)) return "already";
			S.Bbs.Add(new BbsPost { Id = store.NextId(), Board = board, Uid = u.Uid, Nick = u.S("nick"), Info = r["info"] });
			return "ok";
		}

		string CommandBbs(Req r)
		{
			User u = store.Find(r["useruid"]);
			BbsPost p = S.Bbs.FirstOrDefault(x => x.Id == r["uid"]);
			if(u == null || p == null) return "error";
			if(p.Uid == u.Uid) return "mybbs";
			if(p.Voters.Contains(u.Uid)) return "already";
			p.Voters.Add(u.Uid);
			if(r["select"] == "bad") p.Bad++;
			else p.Good++;
			return "ok";
		}

		string DeleteBbs(Req r)
		{
			return S.Bbs.RemoveAll(p => p.Id == r["uid"]) > 0 ? "ok" : "error";
		}

		/// <summary>A question to the operators, kept with the state.</summary>
		string SendQA(Req r)
		{
			if(r["info"].Trim() == string.Empty) return "error";
			S.Questions.Add(new[] { r["id"], r["qatype"], r["info"], Store.Now });
			return "ok";
		}

		string AskFriend(Req r)
		{
			User u = Me(r), t = store.Find(r["targetid"]);
			if(t == null || t == u) return "error";
			if(!u.Friends.Contains(t.Uid)) u.Friends.Add(t.Uid);
			if(!t.Friends.Contains(u.Uid)) { t.Friends.Add(u.Uid); t.Set("newfriend", 1); }
			return "ok";
		}

		/// <summary>[{uid, nick, level, char}] of the user's friends.</summary>
		string GetFriendList(Req r)
		{
			return Json(Me(r).Friends.Select(store.Find).Where(f => f != null).Select(f => new Dictionary<string, string> {
				{ "uid", f.Uid }, { "nick", f.S("nick") }, { "level", f.S("playerlevel") }, { "char", f.S("selectchar") } }).ToList());
		}

		string GetIgnoreList(Req r)
		{
			return Json(Me(r).Ignored.Select(n => new Dictionary<string, string> { { "targetnick", n } }).ToList());
		}

		/// <summary>A friend's village as getFriendMap's flat map: building&lt;n&gt;buildtype, allindex,
		/// other1, row, col, level, buildtime, and the friend's and the visitor's counters.</summary>
		string GetFriendMap(Req r)
		{
			User me = Me(r), f = store.Find(r["frienduid"]);
			if(f == null) return "error";
			Dictionary<string, string> d = new Dictionary<string, string>();
			int n = 0;
			foreach(Building b in f.Buildings)
			{
				string k = "building" + (++n);
				d[k + "buildtype"] = b.Type;
				d[k + "allindex"] = b.Index;
				d[k + "other1"] = b.Other1;
				d[k + "row"] = b.Row.ToString();
				d[k + "col"] = b.Col.ToString();
				d[k + "level"] = b.Level.ToString();
				d[k + "buildtime"] = b.BuildTime;
			}
			d["buildingcount"] = n.ToString();
			foreach(string c in Chars) d[c] = f.S(c);
			d["selectchar"] = f.S("selectchar");
			d["squirrel"] = f.S("squirrel");
			d["pig"] = f.S("pig");
			d["friendlevel"] = f.S("playerlevel");
			d["nick"] = f.S("nick");
			d["mymaxpumasi"] = me.S("mymaxpumasi");
			d["pumasicount"] = me.S("pumasicount");
			return Json(d);
		}

		/// <summary>Helping on a friend's building: the helper's uid joins the building's other1
		/// ("uid|uid|"), at most three a building and mymaxpumasi helps a day:
		/// "helps_other1_index_type_index".</summary>
		string SendHelpFriend(Req r)
		{
			User me = Me(r), f = store.Find(r["frienduid"]);
			Building b = f?.B(r["buildindex"]);
			if(b == null) return "error";
			List<string> helpers = b.Other1.Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();
			if(helpers.Contains(me.Uid)) return "already";
			if(me.I("pumasicount") >= me.I("mymaxpumasi")) return "pumasifull";
			if(helpers.Count >= 3) return "full";
			b.Other1 += me.Uid + "|";
			me.Add("pumasicount", 1);
			return me.S("pumasicount") + "_" + b.Other1 + "_" + b.Index + "_" + b.Type + "_" + b.Index;
		}

		Guild MyGuild(User u) { return S.Guilds.TryGetValue(u.I("guildindex"), out Guild g) && g.Members.ContainsKey(u.Uid) ? g : null; }

		int GuildRoom(Guild g) { return Tables.Int(tables.Row("guildupgrade", g.Level.ToString()), "supply", 20); }

		void Join(Guild g, User u, int grade)
		{
			g.Members[u.Uid] = grade;
			g.Asks.Remove(u.Uid);
			u.Set("guildindex", g.Index);
			u.Set("guildname", g.Name);
			u.Set("guildprofile", g.Profile);
		}

		void Leave(Guild g, User u)
		{
			g.Members.Remove(u.Uid);
			u.Set("guildindex", -1);
			u.Set("guildname", string.Empty);
			if(g.Owner == u.Uid && g.Members.Count > 0)
			{
				g.Owner = g.Members.OrderBy(m => m.Value).First().Key;
				g.Members[g.Owner] = 0;
			}
			if(g.Members.Count == 0) S.Guilds.Remove(g.Index);
		}

		/// <summary>Why a user can't join: "alreadyguild", "memberfull", "notlevel", "notbugle"; null when it can.</summary>
		string JoinRefusal(Guild g, User u)
		{
			if(MyGuild(u) != null) return "alreadyguild";
			if(g.Members.Count >= GuildRoom(g)) return "memberfull";
			if(u.I("playerlevel") < g.LevelLimit) return "notlevel";
			if(u.I("bugle") < g.BugleLimit) return "notbugle";
			return null;
		}

		string LoadMyGuild(Req r)
		{
			Guild g = MyGuild(Me(r));
			if(g == null) return "-1";
			return Json(new Dictionary<string, string> {
				{ "guildindex", g.Index.ToString() }, { "guildexp", g.Exp.ToString() }, { "guildskill", g.Skill }, { "level", g.Level.ToString() },
				{ "profile", g.Profile.ToString() }, { "guildname", g.Name }, { "guildinfo", g.Info }, { "motto", g.Motto }, { "notice", g.Notice },
				{ "jointype", g.JoinType.ToString() }, { "levellimit", g.LevelLimit.ToString() }, { "buglelimit", g.BugleLimit.ToString() }, { "owneruid", g.Owner } });
		}

		string LoadMember(Req r)
		{
			if(!S.Guilds.TryGetValue(r.Int("guildindex"), out Guild g)) return "error";
			return Json(g.Members.Select(m => store.Find(m.Key)).Where(u => u != null).Select(u => new Dictionary<string, string> {
				{ "useruid", u.Uid }, { "nick", u.S("nick") }, { "logintime", u.S("logintime") }, { "grade", g.Members[u.Uid].ToString() },
				{ "playerlevel", u.S("playerlevel") }, { "donation_exp", Count(g.Donation, u.Uid) }, { "donation_solidier", Count(g.SentSoldiers, u.Uid) },
				{ "bring_solidier", Count(g.GotSoldiers, u.Uid) } }).ToList());
		}

		static string Count(Dictionary<string, int> d, string uid) { return (d.TryGetValue(uid, out int c) ? c : 0).ToString(); }

		static int Add(Dictionary<string, int> d, string uid, int n) { d[uid] = (d.TryGetValue(uid, out int c) ? c : 0) + n; return d[uid]; }

		string RefreshGuild(Req r)
		{
			User u = Me(r);
			Guild g = MyGuild(u);
			if(g == null || g.Owner != u.Uid) return "notowner";
			g.Motto = r["guildmotto"]; g.Info = r["guildinfo"]; g.Notice = r["notice"];
			g.LevelLimit = r.Int("levellimit"); g.BugleLimit = r.Int("booglelimit"); g.JoinType = r.Int("joinlimit"); g.Profile = r.Int("profile");
			foreach(string m in g.Members.Keys) store.Find(m)?.Set("guildprofile", g.Profile);
			return "ok";
		}

		string ExitGuild(Req r)
		{
			User u = Me(r);
			Guild g = MyGuild(u);
			if(g == null) return "error";
			Leave(g, u);
			return "ok";
		}

		/// <summary>Darksoul given to the guild as exp: "darksoul|guild exp|my donations".</summary>
		string Donation(Req r)
		{
			User u = Me(r);
			Guild g = MyGuild(u);
			if(g == null || g.Index != r.Int("guildindex")) return "noguild";
			if(!Pay(u, "darksoul", r.Int("darksoul"))) return "nosoul";
			g.Exp += r.Int("darksoul");
			return u.S("darksoul") + "|" + g.Exp + "|" + Add(g.Donation, u.Uid, r.Int("darksoul"));
		}

		/// <summary>A new guild for its gold price: "guild index|gold".</summary>
		string CreateGuild(Req r)
		{
			User u = Me(r);
			Guild mine = MyGuild(u);
			if(mine != null) return mine.Owner == u.Uid ? "alreadyowner" : "alreadyjoin";
			string name = r["guildname"].Trim();
			if(name == string.Empty || S.Guilds.Values.Any(x => x.Name == name)) return "samename";
			if(!Pay(u, "gold", r.Int("gold"))) return "nomoney";
			Guild g = new Guild { Index = S.Guilds.Count == 0 ? 1 : S.Guilds.Keys.Max() + 1, Name = name, Owner = u.Uid, Motto = r["guildmotto"], Info = r["guildinfo"],
				LevelLimit = r.Int("levellimit"), BugleLimit = r.Int("booglelimit"), JoinType = r.Int("joinlimit"), Profile = r.Int("profile") };
			S.Guilds[g.Index] = g;
			Join(g, u, 0);
			return g.Index + "|" + u.S("gold");
		}

		string GuildList(IEnumerable<Guild> guilds)
		{
			List<Guild> ranked = S.Guilds.Values.OrderByDescending(g => g.Level).ThenByDescending(g => g.Exp).ToList();
			return Json(guilds.Select(g => new Dictionary<string, string> {
				{ "guildindex", g.Index.ToString() }, { "jointype", g.JoinType.ToString() }, { "guildname", g.Name }, { "level", g.Level.ToString() },
				{ "supply", g.Members.Count.ToString() }, { "userbugle", g.Members.Keys.Sum(m => store.Find(m)?.I("bugle") ?? 0).ToString() },
				{ "profile", g.Profile.ToString() }, { "rank", (ranked.IndexOf(g) + 1).ToString() }, { "ownernick", store.Find(g.Owner)?.S("nick") ?? string.Empty },
				{ "guildinfo", g.Info }, { "motto", g.Motto }, { "levellimit", g.LevelLimit.ToString() }, { "buglelimit", g.BugleLimit.ToString() } }).ToList());
		}

		/// <summary>A request to join a guild that approves members.</summary>
		string AskJoin(Req r)
		{
			User u = Me(r);
			if(!S.Guilds.TryGetValue(r.Int("guildindex"), out Guild g)) return "error";
			if(g.Asks.ContainsKey(u.Uid)) return "already";
			string refusal = JoinRefusal(g, u);
			if(refusal != null) return refusal == "alreadyguild" ? "already" : refusal;
			g.Asks[u.Uid] = r["message"];
			return "ok";
		}

		/// <summary>Joins a guild open to all: the guild's profile.</summary>
		string JoinGuild(Req r)
		{
			User u = Me(r);
			if(!S.Guilds.TryGetValue(r.Int("guildindex"), out Guild g) || g.JoinType == 2) return "error";
			string refusal = JoinRefusal(g, u);
			if(refusal != null) return refusal;
			Join(g, u, 100);
			return g.Profile.ToString();
		}

		/// <summary>The owner or a co-owner lets an asking user in.</summary>
		string JoinOK(Req r)
		{
			User u = Me(r), t = store.Find(r["targetuid"]);
			if(!S.Guilds.TryGetValue(r.Int("guildindex"), out Guild g) || t == null) return "error";
			if(!g.Members.TryGetValue(u.Uid, out int grade) || grade > 1) return "owner";
			string refusal = JoinRefusal(g, t);
			if(refusal != null) return refusal;
			Join(g, t, 100);
			return "ok";
		}

		string JoinNO(Req r)
		{
			User u = Me(r);
			if(!S.Guilds.TryGetValue(r.Int("guildindex"), out Guild g)) return "error";
			if(!g.Members.TryGetValue(u.Uid, out int grade) || grade > 1) return "owner";
			g.Asks.Remove(r["targetuid"]);
			return "ok";
		}

		/// <summary>changestr: "uid_grade|" for each member whose grade changes.</summary>
		string ChangeMemberGrade(Req r)
		{
			if(!S.Guilds.TryGetValue(r.Int("guildindex"), out Guild g)) return "error";
			foreach(string[] c in r["changestr"].Split('|', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('_')))
				if(c.Length == 2 && g.Members.ContainsKey(c[0]) && c[0] != g.Owner) g.Members[c[0]] = int.Parse(c[1]);
			return "ok";
		}

		string OutMember(Req r)
		{
			if(!S.Guilds.TryGetValue(r.Int("guildindex"), out Guild g)) return "error";
			foreach(string uid in r["deletestr"].Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				User m = store.Find(uid);
				if(m != null && uid != g.Owner && g.Members.ContainsKey(uid)) Leave(g, m);
			}
			return "ok";
		}

		/// <summary>The next guild level for gold once the exp reaches the level's need: "level|gold|exp".</summary>
		string UpgradeGuild(Req r)
		{
			User u = Me(r);
			Guild g = MyGuild(u);
			if(g == null || g.Index != r.Int("guildindex")) return "error";
			if(g.Level >= tables.Game("guild_maxlevel", 10)) return "guildmax";
			int need = Tables.Int(tables.Row("guildupgrade", g.Level.ToString()), "nextexp", 100 * g.Level);
			if(g.Exp < need) return "noexp";
			if(!Pay(u, "gold", r.Int("gold"))) return "nomoney";
			g.Level++;
			g.Exp -= need;
			return g.Level + "|" + u.S("gold") + "|" + g.Exp;
		}

		string SkillCommit(Req r)
		{
			User u = Me(r);
			Guild g = MyGuild(u);
			if(g == null || g.Index != r.Int("guildindex")) return "noguild";
			g.Skill = r["skillstr"];
			return "ok";
		}

		/// <summary>Asks the guild for support soldiers: the number already received.</summary>
		string AskSolidier(Req r)
		{
			User u = Me(r);
			Guild g = MyGuild(u);
			if(g == null || g.Index != r.Int("guildindex")) return "noguild";
			return u.S("guildsolidier").Split('|', StringSplitOptions.RemoveEmptyEntries).Length.ToString();
		}

		/// <summary>Sends one soldier to a guild member's support list (guildsolidier "name|name|"),
		/// within Rules.GuildSupportmax: "sent by me|received by them".</summary>
		string SolidierSupport(Req r)
		{
			User u = Me(r), t = store.Find(r["targetuid"]);
			Guild g = MyGuild(u);
			if(g == null || t == null || !g.Members.ContainsKey(t.Uid)) return "noguild";
			if(!u.Soldiers.TryGetValue(r["solidier"], out Soldier s) || s.Count <= 0) return "nosolidier";
			int got = t.S("guildsolidier").Split('|', StringSplitOptions.RemoveEmptyEntries).Length;
			if((got + 1) * r.Int("supply", 10) > Rules.GuildSupportmax) return "fullsupply";
			s.Count--;
			t.Set("guildsolidier", t.S("guildsolidier") + r["solidier"] + "|");
			Add(g.GotSoldiers, t.Uid, 1);
			return Add(g.SentSoldiers, u.Uid, 1) + "|" + (got + 1);
		}
	}
}
