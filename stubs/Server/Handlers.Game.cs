// Stand-in for the game's server: starting and ending battles, the sweep, daily dungeons and the
// missions (GAME, DAILY, MISSION, MYZIP missions). Entry costs (clover or skulls) come from the stage
// tables' seed column; what a battle won is what the game reports, added to the user's state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Handlers
	{
		/// <summary>A stage's entry cost: stagescore (absolute stage), weekStageInfo (dungeon_stage)
		/// or infinity_seed (stage) seed column.</summary>
		int Seed(string type, int tema, int stage)
		{
			switch(type)
			{
				case "stage": return Tables.Int(tables.Row("stagescore", stage.ToString()), "seed", 1);
				case "daily": return Tables.Int(tables.Row("weekStageInfo", tema + "_" + stage), "seed", 1);
				case "infinity": return Tables.Int(tables.Row("infinity_seed", stage.ToString()), "seed", 1);
			}
			return 0;
		}

		/// <summary>Takes the entry cost and remembers what is played: {clover, daily_count,
		/// bunning_goldcart, sol_*[, solidier]}. stage is absolute for stages (60 a theme).</summary>
		string StartGame(Req r)
		{
			User u = Me(r);
			store.Refill(u);
			ResolveBarracks(u);
			string type = r["stagetype"];
			int tema = r.Int("tema"), stage = r.Int("stage");
			int seed = Seed(type, tema, stage);
			if(type == "stage")
			{
				bool boss = stage % 60 == 0 && stage > 0;
				if(boss && u.I("boss_" + tema + "_count") <= 0) return "noboss";
				if(!Pay(u, "clover", seed)) return "noclover";
				if(boss) u.Add("boss_" + tema + "_count", -1);
			}
			else if(type == "daily" && !Pay(u, "daily_count", seed)) return "nodailyskull";
			else if(type == "infinity" && !Pay(u, "clover", seed)) return "noclover";
			else if(type == "aibattle")
			{
				if(u.I("ai_count") <= 0) return "noskull";
				int boosters = r.Int("boosterattack") + r.Int("boostershield");
				if(!Pay(u, "cash", boosters * tables.Game("aibooster_price", 10))) return "nocash";
				u.Add("ai_count", -1);
			}
			u.Set("play_type", type);
			u.Set("play_tema", tema);
			u.Set("play_stage", stage);
			u.Set("play_ai", r["friendid"]);
			Dictionary<string, string> d = new Dictionary<string, string> {
				{ "clover", u.S("clover") }, { "daily_count", u.S("daily_count") }, { "bunning_goldcart", u.S("bunning_goldcart") } };
			foreach(var kv in u.Soldiers) d["sol_" + kv.Key] = kv.Value.Count.ToString();
			if(u.S("guildsolidier") != string.Empty) d["solidier"] = u.S("guildsolidier");
			return Json(d);
		}

		/// <summary>Gives a battle's reward item: numbers are inventory items, the rest currencies or
		/// other rewards.</summary>
		void Reward(User u, string item, int count)
		{
			if(item == "x" || item == string.Empty || count <= 0) return;
			if(item.Contains("r*")) { NewRune(u); return; }
			Give(u, item, count);
		}

		/// <summary>A battle's end: resources, items, lost soldiers, used scrolls, mission kills, the
		/// stage reached, exp, infinity and AI scores. The reply is the JSON GameManager reads.</summary>
		string GameResult(Req r)
		{
			User u = Me(r);
			string type = r["stagetype"];
			bool win = r.Int("iswin") == 1;
			foreach(string k in new[] { "gold", "food", "darksoul", "chuu", "redsocks" }) u.Add(k, Math.Max(0, r.Int(k)));
			foreach(string k in new[] { "fixitem1", "fixitem2", "fixitem3" })
				if(r.Has(k)) Reward(u, r[k].Split('_')[0], r[k].Split('_').Length > 1 ? int.Parse(r[k].Split('_')[1]) : 0);
			Reward(u, r["additem"], r.Int("additemcount"));
			foreach(string[] drop in r["droplist"].Split('|', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('_')))
				if(drop.Length > 1) Reward(u, drop[0], int.Parse(drop[1]));
			string[] dead = r["solidier"].Split('|');
			for(int i = 0; i < SoldierNames.Length && i < dead.Length; i++)
				if(int.TryParse(dead[i], out int n)) u.Soldiers[SoldierNames[i]].Count = Math.Max(0, u.Soldiers[SoldierNames[i]].Count - n);
			foreach(string code in r["scroll"].Split('|', StringSplitOptions.RemoveEmptyEntries)) u.Scrolls.Remove(code);
			foreach(var f in r.Fields.Where(f => f.Key.StartsWith("mission") || f.Key.StartsWith("mainmission")).ToList())
			{
				int cut = f.Value.LastIndexOf('_');
				if(cut > 0 && int.TryParse(f.Value.Substring(cut + 1), out int kills)) Hunt(u, f.Key.StartsWith("main"), f.Value.Substring(0, cut), kills);
			}
			CountDaily(u, "dm_stage");

			Dictionary<string, string> d = new Dictionary<string, string>();
			bool levelup = false;
			if(type == "stage" && win)
			{
				if(r.Int("maxtema") * 100 + r.Int("maxstage") > u.I("maxtema") * 100 + u.I("maxstage"))
				{
					// A theme cleared opens the next: its reward (temaclear cash) by mail, twice while tema2plus runs.
					if(r.Int("maxtema") > u.I("maxtema"))
						for(int i = Running("tema2plus") ? 2 : 1; i > 0; i--) store.AddMail(u, "#cleartema#", "cash", tables.Game("temaclear", 5));
					u.Set("maxtema", r.Int("maxtema"));
					u.Set("maxstage", r.Int("maxstage"));
				}
			}
			if(type == "stage") levelup = store.AddExp(u, Math.Max(0, r.Int("exp")));
			if(type == "daily" && win)
			{
				string deon = u.S("play_tema");
				u.DailyCleared[deon] = Math.Max(u.DailyCleared.TryGetValue(deon, out int c) ? c : 0, u.I("play_stage"));
			}
			if(type == "infinity")
			{
				int stage = r.Int("playstage"), coin = 0;
				if(win)
				{
					var row = tables.Row("infinity_seed", stage.ToString());
					coin = stage >= u.I("infinitystage") ? Tables.Int(row, "firstresult", 10) : Tables.Int(row, "secondresult", 5);
					if(stage >= u.I("infinitystage")) u.Set("infinitystage", stage + 1);
					u.Add("infinitycoin", coin);
				}
				d["maxinfinity"] = u.S("infinitystage");
				d["infinitycoin"] = u.S("infinitycoin");
				d["addinfinitycoin"] = coin.ToString();
			}
			if(type == "aibattle") AiResult(u, r["airesult"], store.Find(r["aiuser"]), d);
			if(type == "aibattle" && win) CountMain(u, "att1", "aibattle", 1);
			d["gold"] = u.S("gold");
			d["food"] = u.S("food");
			d["clover"] = u.S("clover");
			d["goldskull"] = u.S("daily_count");
			d["playerlevel"] = u.S("playerlevel");
			d["exp"] = u.S("exp");
			d["maxplayerexp"] = u.S("maxplayerexp");
			d["islevelup"] = levelup ? "1" : "0";
			foreach(string k in new[] { "bunning_gold", "bunning_food", "bunning_darksoul", "bunning_exp" }) d[k] = "0";
			return Json(d);
		}

		/// <summary>Whether the gameevent table's event runs now: strictly between its start and end, as the game counts it.</summary>
		bool Running(string name)
		{
			var row = tables.Row("gameevent", name);
			return row != null && Store.P(row["starttime"]) < Store.Clock && Store.Clock < Store.P(row["endtime"]);
		}

		/// <summary>Kills counted toward accepted main missions (by the table's att2) or the support
		/// missions (by the monster they hunt).</summary>
		void Hunt(User u, bool main, string name, int kills)
		{
			if(main)
			{
				CountMain(u, "att2", name, kills);
				return;
			}
			foreach(var m in u.SupportMissions.Where(m => SupportQuest(m.Key)[3] == name))
				m.Value[0] += kills;
		}

		/// <summary>Steps toward the accepted, unclaimed main missions whose column (att1: the kind, such as "rune" or
		/// "barracks"; att2: what is hunted) holds that value.</summary>
		void CountMain(User u, string column, string value, int count)
		{
			foreach(var m in u.MainMissions.Where(m => m.Value[1] == 0 && Tables.Str(tables.Row("mainmission", m.Key), column, null) == value))
				m.Value[0] += count;
		}

		string GetBossStage(Req r)
		{
			User u = Me(r);
			return u.S("boss_" + r.Int("tema") + "_count") + "|" + u.S("boss_" + r.Int("tema") + "_cash");
		}

		/// <summary>The map type of an infinity stage: one of the types infinity_stagelist holds for
		/// it, drawn once and kept.</summary>
		string GetInfinityStage(Req r)
		{
			User u = Me(r);
			string key = "infinitytype_" + r.Int("stage");
			if(u.S(key) == string.Empty)
			{
				List<string> types = tables.Column("infinity_stagelist", "key").Where(k => k.StartsWith(r["stage"] + "_")).Select(k => k.Substring(k.IndexOf('_') + 1)).ToList();
				u.Set(key, types.Count > 0 ? types[random.Next(types.Count)] : "1");
			}
			u.Set("infinitytype", u.S(key));
			return u.S(key);
		}

		/// <summary>A sweep of a cleared stage, sotangcount times, for a sweep ticket and the clover each;
		/// allsotang is the tickets its rewards give back.</summary>
		string SotangResult(Req r)
		{
			User u = Me(r);
			store.Refill(u);
			int times = Math.Max(1, r.Int("sotangcount"));
			if(u.I("sotang") < times) return "notsotang";
			if(!Pay(u, "clover", Seed("stage", 0, r.Int("stage")) * times)) return "noclover";
			u.Add("sotang", r.Int("allsotang") - times);
			u.Add("gold", r.Int("allgold"));
			u.Add("food", r.Int("allfood"));
			u.Add("darksoul", r.Int("alldarksoul"));
			foreach(string[] it in r["itemstr"].Split('|', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('_')))
				if(it.Length > 1) u.AddItem(it[0], int.Parse(it[1]));
			bool levelup = store.AddExp(u, r.Int("exp"));
			return Json(new Dictionary<string, string> {
				{ "mygold", u.S("gold") }, { "myfood", u.S("food") }, { "mydarksoul", u.S("darksoul") }, { "mysotang", u.S("sotang") },
				{ "myclover", u.S("clover") }, { "myclovertime", u.S("clovertime") }, { "mymaxclover", u.S("maxclover") },
				{ "mylevel", u.S("playerlevel") }, { "myexp", u.S("exp") }, { "myneedexp", u.S("maxplayerexp") }, { "islevelup", levelup ? "1" : "0" },
				{ "addgold", r["allgold"] }, { "addfood", r["allfood"] }, { "adddarksoul", r["alldarksoul"] } });
		}

		/// <summary>Cleared stages of today's dungeons: "&lt;dungeon&gt;_stage".</summary>
		string GetDailyStage(Req r)
		{
			User u = Me(r);
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach(string deon in r["deonlist"].Split('|', StringSplitOptions.RemoveEmptyEntries))
				d[deon + "_stage"] = (u.DailyCleared.TryGetValue(deon, out int c) ? c : 0).ToString();
			return Json(d);
		}

		/// <summary>A reward box bought after a battle: its cash paid, its item given; gold, food and dark souls
		/// are told back as the result's bonus.</summary>
		string BuyGameItem(Req r)
		{
			User u = Me(r);
			if(!Pay(u, "cash", r.Int("cash"))) return "nocash";
			Reward(u, r["itemname"], r.Int("itemcount"));
			Dictionary<string, string> d = new Dictionary<string, string> { { "cash", u.S("cash") } };
			foreach(string k in new[] { "gold", "food", "darksoul" }) d["bunning_" + k] = r["itemname"] == k ? r.Int("itemcount").ToString() : "0";
			return Json(d);
		}

		string AgreeMission(Req r)
		{
			User u = Me(r);
			List<string> names = r["missionName"].Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();
			if(names.Count == 0 || names.Any(n => u.MainMissions.ContainsKey(n))) return "already";
			foreach(string n in names) u.MainMissions[n] = new[] { 0, 0 };
			return "ok";
		}

		/// <summary>A main mission's reward (the table's restype and rescount) goes to the mail, once.</summary>
		string CompleteMainMission(Req r)
		{
			User u = Me(r);
			if(!u.MainMissions.TryGetValue(r["misname"], out int[] m)) return "error";
			if(m[1] == 1) return "already";
			m[1] = 1;
			var row = tables.Row("mainmission", r["misname"]);
			store.AddMail(u, "#mainmission#", Tables.Str(row, "resulttype", "gold"), Tables.Int(row, "resultcount", 100));
			return "ok";
		}

		string GetMainMission(Req r)
		{
			User u = Me(r);
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach(var m in u.MainMissions) d[(d.Count + 1).ToString()] = m.Key + "|" + m.Value[0] + "|0|" + m.Value[1];
			return Json(d);
		}

		/// <summary>A quest animal killed in the village counts for the accepted mission hunting it:
		/// the mission's new count.</summary>
		string QuestMobDelete(Req r)
		{
			User u = Me(r);
			var m = u.MainMissions.FirstOrDefault(x => x.Value[1] == 0 && Tables.Str(tables.Row("mainmission", x.Key), "att1", null) == "killanimal"
				&& Tables.Str(tables.Row("mainmission", x.Key), "att2", null) == r["animaltype"]);
			if(m.Key == null) return "animal";
			m.Value[0]++;
			return m.Value[0].ToString();
		}

		/// <summary>A step toward the day's mission of that key.</summary>
		void CountDaily(User u, string key)
		{
			if(!u.DailyMissions.ContainsKey(key)) u.DailyMissions[key] = new[] { 0, 0 };
			u.DailyMissions[key][0]++;
		}

		/// <summary>Daily missions (the dailymission table's keys): each counts the day's steps up to
		/// its Rules.DailymissionGoal and gives Rules.DailymissionGold to the mail:
		/// "key|now|max|restype|rescount|claimed".</summary>
		string SelectDailyMission(Req r)
		{
			User u = Me(r);
			Dictionary<string, string> d = new Dictionary<string, string>();
			int i = 0;
			foreach(string key in tables.Column("dailymission", "key"))
			{
				if(!u.DailyMissions.ContainsKey(key)) u.DailyMissions[key] = new[] { 0, 0 };
				int[] m = u.DailyMissions[key];
				int max = Rules.DailymissionGoal[key];
				d["dailymission" + (++i)] = string.Join("|", key, Math.Min(m[0], max), max, "gold", Rules.DailymissionGold, m[1]);
			}
			d["dailymissioncount"] = i.ToString();
			return Json(d);
		}

		string CompleteDailyMission(Req r)
		{
			User u = Me(r);
			if(!u.DailyMissions.TryGetValue(r["misKey"], out int[] m)) return "error";
			if(m[1] == 1) return "already";
			if(m[0] < Rules.DailymissionGoal[r["misKey"]]) return "not";
			m[1] = 1;
			store.AddMail(u, "#dailymission#", "gold", Rules.DailymissionGold);
			return "ok";
		}

		/// <summary>The support quest of slot 0..4: a key "tema_questkind_questindex" of the
		/// supportmission_questlist table (in turn), a title of supportmission_title for the same
		/// theme and kind, and a monster of monsterinfo to hunt (questdir, in turn):
		/// { tema, kind, questindex, questdir, titlenum }.</summary>
		string[] SupportQuest(string slot)
		{
			int i = int.Parse(slot);
			List<string> keys = tables.Column("supportmission_questlist", "key");
			List<string> monsters = tables.Column("monsterinfo", "key").Select(m => m.Replace("monster_", string.Empty)).ToList();
			string[] k = keys.Count > 0 ? keys[i % keys.Count].Split('_') : new string[0];
			if(k.Length != 3) k = new[] { "1", "1", "1" };
			string title = tables.Column("supportmission_title", "key").Where(t => t.StartsWith(k[0] + "_" + k[1] + "_")).Select(t => t.Split('_')[2]).FirstOrDefault() ?? "1";
			return new[] { k[0], k[1], k[2], monsters.Count > 0 ? monsters[i % monsters.Count] : "goblinwarrior", title };
		}

		/// <summary>Five support missions, m0..m4, each to hunt Rules.SupportmissionCount of its
		/// monster for Rules.SupportmissionGold: "tema|kind|questindex|questtype|questdir|now|max|restype|rescount|title|claimed".</summary>
		string SelectSupportMission(Req r)
		{
			User u = Me(r);
			Dictionary<string, string> d = new Dictionary<string, string>();
			int max = Rules.SupportmissionCount;
			for(int i = 0; i < 5; i++)
			{
				if(!u.SupportMissions.ContainsKey(i.ToString())) u.SupportMissions[i.ToString()] = new[] { 0, 0 };
				int[] m = u.SupportMissions[i.ToString()];
				string[] q = SupportQuest(i.ToString());
				d["m" + i] = string.Join("|", q[0], q[1], q[2], "hunt", q[3], Math.Min(m[0], max), max, "gold", Rules.SupportmissionGold, q[4], m[1]);
			}
			return Json(d);
		}

		string CompleteSupportMission(Req r)
		{
			User u = Me(r);
			if(!u.SupportMissions.TryGetValue(r["missionnum"], out int[] m)) return "error";
			if(m[1] == 1) return "already";
			if(m[0] < Rules.SupportmissionCount) return "not";
			m[1] = 1;
			store.AddMail(u, "#supportmission#", "gold", Rules.SupportmissionGold);
			return "ok";
		}
	}
}
