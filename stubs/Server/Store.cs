// Stand-in for the game's server: the state it keeps (users, guilds, boards, battle records, the pig
// race), saved as one JSON file in its data folder, and the starting village of a new user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace GameServerStandIn
{
	public class Building
	{
		public string Index, Type, Other1 = string.Empty;
		public int Row, Col, Level;
		/// <summary>Start of the running upgrade (or of a tree's removal); empty when none.</summary>
		public string BuildTime = string.Empty;
		/// <summary>Start of a mine's production.</summary>
		public string CreateTime = string.Empty;
	}

	public class Pet { public string Code, Type, Grade; public int Level; }

	public class Rune
	{
		public string Uid, Name, S1 = "x", S2 = "x";
		public float V1, V2;
		public int C1, C2;
	}

	public class Soldier
	{
		public int Count, Level = 1;
		public string Rune1 = "x", Uid1 = string.Empty, Rune2 = "x", Uid2 = string.Empty;
	}

	public class MakeJob { public string Building, BuildIndex, Item, ClickTime; public int Count, Level; }

	public class Potion { public string Start = string.Empty, End = string.Empty; public int Count; }

	public class Mail { public string Id, Date, Tag, Kind; public int Count; public bool Read; }

	public class User
	{
		public string Uid, Id;
		/// <summary>The flat values getInventory hands back (resources, counters, times, flags).</summary>
		public Dictionary<string, string> Data = new Dictionary<string, string>();
		public List<Building> Buildings = new List<Building>();
		public List<Pet> Pets = new List<Pet>();
		public Dictionary<string, int> Items = new Dictionary<string, int>();
		public Dictionary<string, Potion> Potions = new Dictionary<string, Potion>();
		public List<Rune> Runes = new List<Rune>();
		public HashSet<string> RuneBook = new HashSet<string>();
		public Dictionary<string, Soldier> Soldiers = new Dictionary<string, Soldier>();
		public List<MakeJob> Makes = new List<MakeJob>();
		/// <summary>Start of the head job of each barracks or blacksmith queue, by building index.</summary>
		public Dictionary<string, string> MakeStart = new Dictionary<string, string>();
		/// <summary>Finished scrolls: code to scroll name.</summary>
		public Dictionary<string, string> Scrolls = new Dictionary<string, string>();
		public List<Mail> Mails = new List<Mail>();
		/// <summary>Accepted main missions: name to progress and success.</summary>
		public Dictionary<string, int[]> MainMissions = new Dictionary<string, int[]>();
		/// <summary>Daily and support mission progress by key: now count and claimed (0/1).</summary>
		public Dictionary<string, int[]> DailyMissions = new Dictionary<string, int[]>();
		public Dictionary<string, int[]> SupportMissions = new Dictionary<string, int[]>();
		public List<string> Friends = new List<string>();
		public List<string> Ignored = new List<string>();
		/// <summary>Cleared stages of each daily dungeon.</summary>
		public Dictionary<string, int> DailyCleared = new Dictionary<string, int>();
		/// <summary>Bought counts of the limited shops ("infinity:item", "season:item").</summary>
		public Dictionary<string, int> ShopBought = new Dictionary<string, int>();
		/// <summary>One-time claims: pet book gifts, rune book sets, level pack levels, coupons, BBS votes.</summary>
		public HashSet<string> Claimed = new HashSet<string>();
		public List<int> CartItems = new List<int>(), CartBought = new List<int>();

		public int I(string key) { return Data.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0; }
		public string S(string key) { return Data.TryGetValue(key, out string v) ? v : string.Empty; }
		public void Set(string key, object value) { Data[key] = Convert.ToString(value, CultureInfo.InvariantCulture); }
		public int Add(string key, int delta) { Set(key, I(key) + delta); return I(key); }
		public Building B(string index) { return Buildings.FirstOrDefault(b => b.Index == index); }
		public int Item(string name) { return Items.TryGetValue(name, out int c) ? c : 0; }
		public void AddItem(string name, int count)
		{
			Items[name] = Item(name) + count;
			if(Items[name] <= 0) Items.Remove(name);
		}
	}

	public class Guild
	{
		public int Index, Level = 1, Exp, Profile, JoinType, LevelLimit, BugleLimit;
		public string Name, Owner, Motto = string.Empty, Info = string.Empty, Notice = string.Empty, Skill = string.Empty;
		/// <summary>Members: uid to grade (0 owner, 1 co-owner, 10 elite, 20 normal, 100 newbie).</summary>
		public Dictionary<string, int> Members = new Dictionary<string, int>();
		public Dictionary<string, int> Donation = new Dictionary<string, int>(), SentSoldiers = new Dictionary<string, int>(), GotSoldiers = new Dictionary<string, int>();
		public Dictionary<string, string> Asks = new Dictionary<string, string>();
	}

	public class BbsPost { public string Id, Board, Uid, Nick, Info; public int Good, Bad; public List<string> Voters = new List<string>(); }

	public class BattleRecord
	{
		public int Id;
		public string Owner, Enemy, AttackType, Result = "win", Time, Trophy = string.Empty;
		/// <summary>The attacker's soldiers, "name_dead_used|" per soldier type.</summary>
		public string Soldiers = string.Empty;
		public int Bugle, LootGold, LootFood;
		public bool Reward, Revenge;
	}

	public class AiRecord { public string Id, Attacker, Defender, Result, Time; }

	public class PigTicket { public string Uid; public int Inning; public int[] Count = new int[6], Sold = new int[6]; }

	public class State
	{
		public Dictionary<string, User> Users = new Dictionary<string, User>();
		/// <summary>Login id to uid.</summary>
		public Dictionary<string, string> Logins = new Dictionary<string, string>();
		public Dictionary<int, Guild> Guilds = new Dictionary<int, Guild>();
		public List<BbsPost> Bbs = new List<BbsPost>();
		public List<BattleRecord> Battles = new List<BattleRecord>();
		public List<AiRecord> AiBattles = new List<AiRecord>();
		public List<PigTicket> PigTickets = new List<PigTicket>();
		public HashSet<string> PaidReceipts = new HashSet<string>();
		/// <summary>Questions sent to the operators: id, type, text, time.</summary>
		public List<string[]> Questions = new List<string[]>();
		public int NextUid = 1001, NextId = 100;
	}

	public class Store
	{
		public State State = new State();
		public readonly Tables Tables;
		readonly string file;
		/// <summary>New users start at the tutorial, with no nickname, as the game expects a new player; set, past the
		/// tutorial and named, as the tests of later jobs take them.</summary>
		public bool NewUsersPastStart = false;

		/// <summary>The fixed users the game names (CommonValue.id_haetnim, id_battletuto, id_dreamtuto
		/// of both countries) and a few more villages to battle, visit and rank against.</summary>
		static readonly string[][] Npcs = {
			new[] { "1", "Haetnim" }, new[] { "2", "Dream Keeper" }, new[] { "3", "Battle Coach" }, new[] { "34", "Haetnim" },
			new[] { "92", "Battle Coach" }, new[] { "190", "Dream Keeper" }, new[] { "501", "Goblin Chief" }, new[] { "502", "Slime Farmer" } };

		Store(string dir, Tables tables)
		{
			Directory.CreateDirectory(dir);
			file = Path.Combine(dir, "server-state.json");
			Tables = tables;
		}

		public static Store Load(string dir, Tables tables)
		{
			Store s = new Store(dir, tables);
			if(File.Exists(s.file)) s.State = JsonConvert.DeserializeObject<State>(File.ReadAllText(s.file));
			for(int i = 0; i < Npcs.Length; i++)
			{
				if(s.State.Users.ContainsKey(Npcs[i][0])) continue;
				User u = s.NewUser(Npcs[i][0], string.Empty);
				u.Set("nick", Npcs[i][1]);
				u.Set("playerlevel", 3 + i);
				u.Set("ai_battlescore", 1000 + 50 * i);
				foreach(Soldier sol in u.Soldiers.Values) { sol.Count = 2 + i / 2; sol.Level = 1 + i / 3; }
				// The villages to battle (Goblin Chief, Slime Farmer) hold an arrow tower, a fire magic tower
				// and a post (skeleton archers, goblin mages) beside the main house, numbered apart from the
				// server's counter (5011 ...), so that a new player's indexes stay as they were; Goblin Chief's
				// also an ice and a lightning tower and post A (shield elementals), Slime Farmer's a bomb, a
				// thorn and an element tower and post B (goblin warriors).
				if(Npcs[i][0].StartsWith("50"))
					foreach(string[] v in new[] { new[] { "arrowtower", "45", "45" }, new[] { "firemagictower", "45", "32" }, new[] { Npcs[i][0] == "501" ? "postcc" : "postdd", "40", "38" } }
						.Concat(Npcs[i][0] == "501" ? new[] { new[] { "icemagictower", "55", "44" }, new[] { "electricmagictower", "55", "48" }, new[] { "postaa", "58", "46" } }
							: new[] { new[] { "boomtower", "55", "44" }, new[] { "thornmagictower", "55", "48" }, new[] { "elementaltower", "58", "44" }, new[] { "postbb", "58", "47" } }))
						u.Buildings.Add(new Building { Index = Npcs[i][0] + (u.Buildings.Count - 11), Type = v[0], Row = int.Parse(v[1]), Col = int.Parse(v[2]), Level = 1 });
				s.State.Users[u.Uid] = u;
			}
			return s;
		}

		public void Save()
		{
			File.WriteAllText(file, JsonConvert.SerializeObject(State, Formatting.Indented));
		}

		/// <summary>How far the server's clock runs ahead of this machine's: only a test moves it.</summary>
		public static TimeSpan Ahead;
		public static DateTime Clock { get { return DateTime.Now + Ahead; } }
		public static string Now { get { return T(Clock); } }
		public static string T(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
		public static DateTime P(string t)
		{
			return DateTime.TryParse(t, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : DateTime.Now;
		}

		public User Find(string uid) { return uid != null && State.Users.TryGetValue(uid, out User u) ? u : null; }

		/// <summary>The user of a login id, made with a starting village the first time.</summary>
		public User Login(string id)
		{
			if(string.IsNullOrEmpty(id)) id = "guest";
			if(State.Logins.TryGetValue(id, out string uid) && Find(uid) != null) return Find(uid);
			uid = (State.NextUid++).ToString();
			User u = NewUser(uid, id);
			// The theater (its ads pay cash) comes with the player's village: the build list never offers it (Build.Init skips "movie").
			u.Buildings.Add(new Building { Index = NextId(), Type = "movie", Row = 45, Col = 52, Level = 1 });
			State.Users[uid] = u;
			State.Logins[id] = uid;
			return u;
		}

		public string NextId() { return (State.NextId++).ToString(); }

		/// <summary>Maximum of a refilling counter: clover by the level table, skulls by gamedata.</summary>
		public int MaxOf(User u, string counter)
		{
			switch(counter)
			{
				case "clover": return Tables.Int(Tables.Row("playerExp", u.S("playerlevel")), "clover", 30);
				case "ai_count": return Tables.Game("count_aibattle", 5);
				default: return Tables.Game("count_dailybattle", 5);
			}
		}

		/// <summary>Refills clover (one per 600 s) and the AI and daily skulls (one per 3600 s) up to their
		/// maximum, moving the counter's time on by the periods used.</summary>
		public void Refill(User u)
		{
			u.Set("maxclover", MaxOf(u, "clover"));
			Refill(u, "clover", "clovertime", 600);
			Refill(u, "ai_count", "ai_counttime", 3600);
			Refill(u, "daily_count", "daily_counttime", 3600);
		}

		void Refill(User u, string counter, string time, int period)
		{
			int max = MaxOf(u, counter);
			DateTime from = P(u.S(time));
			if(u.I(counter) >= max) { u.Set(time, Now); return; }
			int n = (int)((DateTime.Now - from).TotalSeconds / period);
			if(n <= 0) return;
			int c = Math.Min(max, u.I(counter) + n);
			u.Set(counter, c);
			u.Set(time, c >= max ? Now : T(from.AddSeconds(n * period)));
		}

		/// <summary>Exp needed for the next level, from the playerExp table (column exp).</summary>
		public int MaxExp(User u) { return Tables.Int(Tables.Row("playerExp", u.S("playerlevel")), "exp", 100 * u.I("playerlevel")); }

		/// <summary>Adds exp, raising the level while the exp reaches the level's need; true on a level-up.</summary>
		public bool AddExp(User u, int exp)
		{
			int before = u.I("playerlevel"), maxLevel = Tables.Game("maxplayerlevel", 50);
			u.Add("exp", exp);
			while(u.I("exp") >= MaxExp(u) && u.I("playerlevel") < maxLevel)
			{
				u.Add("exp", -MaxExp(u));
				u.Add("playerlevel", 1);
			}
			u.Set("maxplayerexp", MaxExp(u));
			u.Set("maxclover", MaxOf(u, "clover"));
			return u.I("playerlevel") > before;
		}

		public Mail AddMail(User u, string tag, string kind, int count)
		{
			Mail m = new Mail { Id = NextId(), Date = Now, Tag = tag, Kind = kind, Count = count };
			u.Mails.Add(m);
			u.Set("newmail", u.Mails.Count);
			return m;
		}

		/// <summary>A new user: resources, counters, soldiers, items, runes, two friends, a starting village around
		/// the main house and the tutorial at its start (or, with NewUsersPastStart, marked done).</summary>
		User NewUser(string uid, string id)
		{
			User u = new User { Uid = uid, Id = id };
			string now = Now, past = "2017-01-01 00:00:00";
			var d = new Dictionary<string, object> {
				{ "nick", NewUsersPastStart ? "Chief" + uid : string.Empty }, { "playerlevel", 1 }, { "exp", 0 }, { "maxtema", 1 }, { "maxstage", 1 }, { "friendcount", 30 },
				{ "gold", 5000 }, { "food", 5000 }, { "cash", 100 }, { "darksoul", 0 }, { "chuu", 0 }, { "sotang", 0 }, { "socketsuccess", 0 },
				{ "runeoptionchange", 0 }, { "infinitycoin", 0 }, { "redsocks", 0 }, { "selectchar", "hark" }, { "hark", 1 }, { "frank", 0 },
				{ "miho", 0 }, { "drain", 0 }, { "scroll_heal", 1 }, { "scroll_meteo", 0 }, { "scroll_buff", 0 }, { "scroll_ice", 0 },
				{ "scroll_electric", 0 }, { "scroll_tornado", 0 }, { "lab_kind", string.Empty }, { "lab_name", string.Empty }, { "lab_time", string.Empty },
				{ "smithlab_name", string.Empty }, { "smithlab_time", string.Empty }, { "equippet0", string.Empty }, { "equippet1", string.Empty },
				{ "clover", 30 }, { "clovertime", now }, { "ai_count", 5 }, { "ai_counttime", now }, { "daily_count", 5 }, { "daily_counttime", now },
				{ "tutorial", NewUsersPastStart ? 100 : 0 }, { "tutorialtrigger", NewUsersPastStart ? "|" + string.Join("|", Enumerable.Range(1, 40)) + "|" : string.Empty }, { "guildindex", -1 },
				{ "guildname", string.Empty }, { "guildprofile", 0 }, { "guildsolidier", string.Empty }, { "guildskill", string.Empty },
				{ "deletetree", 0 }, { "infinitytype", 1 }, { "infinitystage", 1 }, { "rank_infinity", "--" }, { "rank_ai", "--" },
				{ "rank_infinity_char", "hark" }, { "rank_ai_char", "hark" }, { "mypacklist", string.Empty }, { "cart_starttime", string.Empty },
				{ "cart_endtime", string.Empty }, { "banjjack_endtime", T(DateTime.Now.AddDays(7)) }, { "viewnewattend", 1 }, { "runeinven", 50 },
				{ "ai_battlescore", 1000 }, { "ai_attackcount", 0 }, { "ai_shieldcount", 0 }, { "ai_attack_win", 0 }, { "ai_attack_lose", 0 },
				{ "ai_shield_win", 0 }, { "ai_shield_lose", 0 }, { "ai_allcount", 0 }, { "ai_nowwin", 0 }, { "ai_nowround", 0 },
				{ "ai_usertime", past }, { "ai_result_rank_count", 0 }, { "ai_result_join_count", 0 }, { "ai_result_rank_price", 0 },
				{ "ai_result_join_price", 0 }, { "pig", 1 }, { "squirrel", 1 }, { "monthcash", string.Empty }, { "connectsuccess", 0 },
				{ "connecttime", 0 }, { "connectday", 1 }, { "adviewcount", 0 }, { "worldbattle_attacktime", past }, { "movietime", past },
				{ "popuptime", past }, { "movie3time", past }, { "openpackchar", 0 }, { "openbanjjack", 0 }, { "notview_levelup", 0 },
				{ "newsupport", 0 }, { "newmail", 0 }, { "newfriend", 0 }, { "newdaily", 0 }, { "newattend", 0 }, { "newattend_count", 0 },
				{ "havepack_monthcash", 0 }, { "havepack_levelup", 0 }, { "event_pigcreate", 0 }, { "bunning_goldcart", 0 }, { "bugle", 0 },
				{ "attendcount", 1 }, { "attend_week1", 0 }, { "attend_week2", 0 }, { "attend_week3", 0 }, { "attend_week4", 0 },
				{ "logintime", now }, { "pumasicount", 0 }, { "mymaxpumasi", 5 },
			};
			foreach(var kv in d) u.Set(kv.Key, kv.Value);
			u.Friends.AddRange(new[] { "501", "502" }.Where(n => n != uid));
			u.Set("maxclover", 30);
			u.Set("maxplayerexp", MaxExp(u));
			for(int t = 1; t <= 10; t++) { u.Set("boss_" + t + "_count", Tables.Game("join_ingame_bossstage", 3)); u.Set("boss_" + t + "_cash", 0); }
			// The army fits the starting tent's supply.
			int[] army = { 4, 3, 2, 0, 0, 0, 0, 0 };
			string[] names = { "shieldelemental", "goblinwarrior", "skeletonarcher", "goblinbig", "gabbywarrior", "goblinmagic", "mummybig", "reapermagic" };
			for(int i = 0; i < names.Length; i++) u.Soldiers[names[i]] = new Soldier { Count = army[i] };
			// A few hero pieces, soldier and scroll items for the lab, and two runes to equip.
			foreach(string item in new[] { "0", "100", "101", "102", "200", "201", "202", "203", "204", "300" }) u.Items[item] = 10;
			foreach(string rune in Tables.RowsOf("runeinfo_public").Where(r => Tables.Int(r, "appearPer", 0) > 0).Select(r => r["key"]).Take(2))
			{
				u.Runes.Add(new Rune { Uid = NextId(), Name = rune, S1 = "ATK", S2 = "DEF" });
				u.RuneBook.Add(rune);
			}
			// The village: the main house in the middle, its mines, storages and army buildings
			// around it, and trees and stones to clear. Rows run 22..72 and columns 19..60 on the map.
			string[][] village = {
				new[] { "myzip", "45", "38" }, new[] { "goldmine", "40", "32" }, new[] { "foodmine", "40", "44" }, new[] { "goldstorage", "50", "32" },
				new[] { "foodstorage", "50", "44" }, new[] { "barracks", "35", "38" }, new[] { "tent", "55", "38" }, new[] { "itemstorage", "45", "26" },
				new[] { "tree", "30", "28" }, new[] { "tree", "30", "50" }, new[] { "stone", "60", "28" }, new[] { "stone", "60", "50" } };
			foreach(string[] v in village)
			{
				Building b = new Building { Index = NextId(), Type = v[0], Row = int.Parse(v[1]), Col = int.Parse(v[2]), Level = 1 };
				if(v[0] == "goldmine" || v[0] == "foodmine") b.CreateTime = now;
				u.Buildings.Add(b);
			}
			return u;
		}
	}
}
