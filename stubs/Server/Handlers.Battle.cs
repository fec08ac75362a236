// Stand-in for the game's server: AI battles against other villages' armies, their ranking, and the
// world battle (AI, WORLDBATTLE). Opponents are the other users, the fixed ones included.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Handlers
	{
		IEnumerable<User> Opponents(User me)
		{
			return S.Users.Values.Where(o => o != me).OrderBy(o => Math.Abs(o.I("ai_battlescore") - me.I("ai_battlescore"))).Take(5);
		}

		/// <summary>A rune's part of an army record: name, then each socket's name and value.</summary>
		static string[] RuneFields(User o, string name, string uid)
		{
			Rune x = o.Runes.FirstOrDefault(n => n.Uid == uid);
			if(name == "x" || x == null) return new[] { "x", "x", "0", "x", "0" };
			return new[] { name, x.S1.Split('#')[0], x.V1.ToString(System.Globalization.CultureInfo.InvariantCulture), x.S2.Split('#')[0], x.V2.ToString(System.Globalization.CultureInfo.InvariantCulture) };
		}

		/// <summary>An opponent as the AI lists read it: u, n, sc, pv, bs, supply, pets, the character's
		/// level and each soldier's level, count and runes.</summary>
		Dictionary<string, string> AiUser(User o, User me)
		{
			Dictionary<string, string> d = new Dictionary<string, string> {
				{ "u", o.Uid }, { "n", o.S("nick") }, { "sc", o.S("selectchar") }, { "pv", o.S("playerlevel") }, { "bs", o.S("ai_battlescore") },
				{ "supply", o.Soldiers.Values.Sum(s => s.Count).ToString() } };
			d[o.S("selectchar")] = o.S(o.S("selectchar"));
			d["userfightlist"] = me != null && S.AiBattles.Any(b => b.Attacker == me.Uid && b.Defender == o.Uid && Store.P(b.Time) >= Store.P(me.S("ai_usertime"))) ? "1" : "0";
			for(int i = 0; i < 2; i++)
			{
				Pet p = o.Pets.FirstOrDefault(x => x.Code == o.S("equippet" + i));
				d["equippet" + i + "_str"] = p == null ? string.Empty : p.Type + p.Grade + "_" + p.Level;
			}
			foreach(var kv in o.Soldiers)
			{
				d[kv.Key + "_level"] = kv.Value.Level.ToString();
				d[kv.Key + "_count"] = kv.Value.Count.ToString();
				string[] r1 = RuneFields(o, kv.Value.Rune1, kv.Value.Uid1), r2 = RuneFields(o, kv.Value.Rune2, kv.Value.Uid2);
				string[] names = { string.Empty, "_soc1", "_val1", "_soc2", "_val2" };
				for(int i = 0; i < 5; i++)
				{
					d[kv.Key + "_rune1" + names[i]] = r1[i];
					d[kv.Key + "_rune2" + names[i]] = r2[i];
				}
			}
			return d;
		}

		/// <summary>"cash\nrefresh time\n[opponents]"; a paid refresh costs cashvalue, a click restarts
		/// the refresh clock.</summary>
		string RefreshList(Req r)
		{
			User u = Me(r);
			if(!Pay(u, "cash", r.Int("cashvalue"))) return "error";
			if(r.Int("isclick") == 1) u.Set("ai_usertime", Store.Now);
			return u.S("cash") + "\n" + u.S("ai_usertime") + "\n" + Json(Opponents(u).Select(o => AiUser(o, u)));
		}

		int AiRank(User u) { return 1 + S.Users.Values.Count(o => o.I("ai_battlescore") > u.I("ai_battlescore")); }

		string AiRanking(Req r)
		{
			return Json(S.Users.Values.OrderByDescending(o => o.I("ai_battlescore")).Take(20).Select(o =>
			{
				var d = AiUser(o, null);
				d["rk"] = AiRank(o).ToString();
				return d;
			}));
		}

		/// <summary>"rank|{ai_* values}". A day on which the player fought (ai_rankday) pays, once it is over, the rank
		/// reward of the rank then held.</summary>
		string GetMyRanking(Req r)
		{
			User u = Me(r);
			store.Refill(u);
			if(u.S("ai_rankday") != string.Empty && string.CompareOrdinal(u.S("ai_rankday"), Store.Clock.ToString("yyyy-MM-dd")) < 0)
			{
				u.Add("ai_result_rank_count", 1);
				u.Add("ai_result_rank_price", Rules.AibattleRankprice[Math.Min(AiRank(u), Rules.AibattleRankprice.Length) - 1]);
				u.Set("ai_rankday", string.Empty);
			}
			return AiRank(u) + "|" + Json(u.Data.Where(kv => kv.Key.StartsWith("ai_")).ToDictionary(kv => kv.Key, kv => kv.Value));
		}

		/// <summary>Takes the AI battle rewards (rank and join prices, in cash) into the mail, tagged as the mail list reads
		/// them (#aibattle1# the rank's, #aibattle2# the join's): "rank price|join price".</summary>
		string GetMyAIResult(Req r)
		{
			User u = Me(r);
			int rank = u.I("ai_result_rank_price"), join = u.I("ai_result_join_price");
			if(u.I("ai_result_rank_count") == 0 && u.I("ai_result_join_count") == 0) return "error";
			if(rank > 0) store.AddMail(u, "#aibattle1#", "cash", rank);
			if(join > 0) store.AddMail(u, "#aibattle2#", "cash", join);
			foreach(string k in new[] { "ai_result_rank_count", "ai_result_join_count", "ai_result_rank_price", "ai_result_join_price" }) u.Set(k, 0);
			return rank + "|" + join;
		}

		/// <summary>The user's AI battles, as attacker and defender, with the other side's army.</summary>
		string AiBattleList(Req r)
		{
			User u = Me(r);
			return Json(S.AiBattles.Where(b => b.Attacker == u.Uid || b.Defender == u.Uid).Select(b =>
			{
				bool attack = b.Attacker == u.Uid;
				User o = store.Find(attack ? b.Defender : b.Attacker);
				var d = AiUser(o, null);
				d["battleuid"] = o.Uid;
				d["battletime"] = b.Time;
				d["attacktype"] = attack ? "attack" : "shield";
				d["result"] = attack || b.Result == "draw" ? b.Result : b.Result == "win" ? "lose" : "win";
				return d;
			}).Where(d => d != null).ToList());
		}

		/// <summary>An AI battle's result: the attacker's score moves by 30 (win) or 20 (loss), the
		/// defender's by two thirds of that the other way; the counters and the battle list keep it.</summary>
		void AiResult(User u, string result, User enemy, Dictionary<string, string> d)
		{
			int beforeScore = u.I("ai_battlescore"), beforeRank = AiRank(u);
			int change = result == "win" ? 30 : result == "lose" ? -20 : 0;
			u.Set("ai_battlescore", Math.Max(0, beforeScore + change));
			u.Add("ai_attackcount", 1);
			u.Add("ai_allcount", 1);
			u.Add("ai_result_join_count", 1);
			u.Add("ai_result_join_price", Rules.AibattleJoinprice);
			u.Set("ai_rankday", Store.Clock.ToString("yyyy-MM-dd"));
			if(result == "win") { u.Add("ai_attack_win", 1); u.Add("ai_nowwin", 1); }
			else { if(result == "lose") u.Add("ai_attack_lose", 1); u.Set("ai_nowwin", 0); }
			if(enemy != null)
			{
				enemy.Set("ai_battlescore", Math.Max(0, enemy.I("ai_battlescore") - change * 2 / 3));
				enemy.Add("ai_shieldcount", 1);
				if(result == "win") enemy.Add("ai_shield_lose", 1);
				if(result == "lose") enemy.Add("ai_shield_win", 1);
				S.AiBattles.Add(new AiRecord { Id = store.NextId(), Attacker = u.Uid, Defender = enemy.Uid, Result = result, Time = Store.Now });
			}
			d["nowwin"] = u.S("ai_nowwin");
			d["beforescore"] = beforeScore.ToString();
			d["score"] = u.S("ai_battlescore");
			d["beforeranking"] = beforeRank.ToString();
			d["ranking"] = AiRank(u).ToString();
			d["aibattlecount"] = u.S("ai_count");
		}

		static bool Shielded(User u)
		{
			return u.Potions.TryGetValue("battleshield", out Potion p) && p.End != string.Empty && Store.P(p.End) > DateTime.Now;
		}

		/// <summary>A village to attack, for the search price after the first search: "uid", on the first
		/// search also "|{sol_*: my soldier counts}".</summary>
		string SearchUser(Req r)
		{
			User u = Me(r);
			ResolveBarracks(u);
			List<User> found = S.Users.Values.Where(o => o != u && o.Uid != r["beforeid"] && !Shielded(o)).ToList();
			if(found.Count == 0) return "notuser";
			string kind = r["pricetype"] == string.Empty ? "gold" : r["pricetype"];
			if(r.Int("first") != 1 && !Pay(u, kind, Rules.WorldbattleSearchprice)) return "nomoney";
			User t = found[random.Next(found.Count)];
			if(r.Int("first") != 1) return t.Uid;
			return t.Uid + "|" + Json(u.Soldiers.ToDictionary(kv => "sol_" + kv.Key, kv => kv.Value.Count.ToString()));
		}

		/// <summary>The target's village and army as getEnemyMap's flat map: b_&lt;n&gt;tp, idx, r, c, lv,
		/// o1, bt, ct; resources, guild, and sol_* "level|rune1|s1|v1|s2|v2|rune2|s1|v1|s2|v2".</summary>
		string GetEnemyMap(Req r)
		{
			User t = store.Find(r["targetuid"]);
			if(t == null) return "notuser";
			Dictionary<string, string> d = new Dictionary<string, string>();
			int n = 0;
			foreach(Building b in t.Buildings.Where(b => b.Other1 != "0"))
			{
				string k = "b_" + (++n);
				d[k + "tp"] = b.Type;
				d[k + "idx"] = b.Index;
				d[k + "r"] = b.Row.ToString();
				d[k + "c"] = b.Col.ToString();
				d[k + "lv"] = b.Level.ToString();
				d[k + "o1"] = "1";
				d[k + "bt"] = b.BuildTime;
				if(b.CreateTime != string.Empty) d[k + "ct"] = b.CreateTime;
			}
			d["buildingcount"] = n.ToString();
			Guild g = MyGuild(t);
			d["playerlevel"] = t.S("playerlevel");
			d["gold"] = t.S("gold");
			d["food"] = t.S("food");
			d["nick"] = t.S("nick");
			d["guildname"] = g == null ? string.Empty : g.Name;
			d["guildprofile"] = g == null ? "0" : g.Profile.ToString();
			d["guildsolidier"] = t.S("guildsolidier");
			foreach(var kv in t.Soldiers)
				d["sol_" + kv.Key] = kv.Value.Level + "|" + string.Join("|", RuneFields(t, kv.Value.Rune1, kv.Value.Uid1)) + "|" + string.Join("|", RuneFields(t, kv.Value.Rune2, kv.Value.Uid2));
			d["myranking"] = AiRank(t).ToString();
			d["allrankcount"] = S.Users.Count.ToString();
			return Json(d);
		}

		/// <summary>An attack starts: the attacker's last attack time.</summary>
		string StartAttack(Req r)
		{
			User u = Me(r);
			if(store.Find(r["targetuid"]) == null) return "error";
			u.Set("worldbattle_attacktime", Store.Now);
			return "ok";
		}

		/// <summary>An attack's end: the loot moves from the defender to the attacker (with the rank's
		/// bonus), bugles follow the result, lost soldiers and the scrolls cast are gone, and both sides' battle lists get
		/// the battle. A friendly battle changes nothing. Reply: {gold, food, bugle, teargold,
		/// tearfood, sotang, redsocks}.</summary>
		string EndAttack(Req r)
		{
			User u = Me(r), t = store.Find(r["targetuid"]);
			if(t == null) return "error";
			bool win = r["result"] == "win", friendly = r.Int("isfriend") == 1;
			int gold = 0, food = 0, tearGold = 0, tearFood = 0, bugle = 0;
			if(!friendly)
			{
				gold = Math.Min(t.I("gold"), Math.Max(0, r.Int("lootgold")));
				food = Math.Min(t.I("food"), Math.Max(0, r.Int("lootfood")));
				tearGold = gold * Rules.TearPercent / 100;
				tearFood = food * Rules.TearPercent / 100;
				t.Add("gold", -gold);
				t.Add("food", -food);
				u.Add("gold", gold + tearGold);
				u.Add("food", food + tearFood);
				bugle = win ? Rules.BugleWin : -Math.Min(Rules.BugleLose, u.I("bugle"));
				u.Add("bugle", bugle);
				t.Set("bugle", Math.Max(0, t.I("bugle") - bugle));
				if(win) u.Add("sotang", 1);
				CountMain(u, "att1", "worldbattle", 1);
				string sols = r["solidier"];
				S.Battles.Add(new BattleRecord { Id = S.Battles.Count + 1, Owner = u.Uid, Enemy = t.Uid, AttackType = "attack", Result = win ? "win" : "lose", Time = Store.Now,
					Bugle = Math.Abs(bugle), LootGold = gold, LootFood = food, Trophy = r["trophy"], Soldiers = sols });
				S.Battles.Add(new BattleRecord { Id = S.Battles.Count + 1, Owner = t.Uid, Enemy = u.Uid, AttackType = "shield", Result = win ? "lose" : "win", Time = Store.Now,
					Bugle = Math.Abs(bugle), LootGold = gold, LootFood = food, Trophy = r["trophy"], Soldiers = sols });
			}
			foreach(string[] s in r["solidier"].Split('|', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('_')))
				if(s.Length == 3 && u.Soldiers.TryGetValue(s[0], out Soldier sol)) sol.Count = Math.Max(0, sol.Count - int.Parse(s[1]));
			foreach(string code in r["scroll"].Split('|', StringSplitOptions.RemoveEmptyEntries)) u.Scrolls.Remove(code);
			return Json(new Dictionary<string, string> {
				{ "gold", u.S("gold") }, { "food", u.S("food") }, { "bugle", bugle.ToString() }, { "teargold", tearGold.ToString() },
				{ "tearfood", tearFood.ToString() }, { "sotang", win && !friendly ? "1" : "0" }, { "redsocks", "0" } });
		}

		/// <summary>Trades all of one resource for the other at the rate the game computed: "gold|food".</summary>
		string Exchange(Req r)
		{
			User u = Me(r);
			string minus = r["minustype"], plus = r["plustype"];
			if((minus != "gold" && minus != "food") || (plus != "gold" && plus != "food") || minus == plus) return "error";
			if(!Pay(u, minus, r.Int("minuscount"))) return "notenough";
			u.Add(plus, r.Int("pluscount"));
			return u.S("gold") + "|" + u.S("food");
		}

		/// <summary>The player's world battles, the latest first.</summary>
		string LoadBattleList(Req r)
		{
			User u = Me(r);
			return Json(S.Battles.Where(b => b.Owner == u.Uid).OrderByDescending(b => b.Id).Select(b =>
			{
				User e = store.Find(b.Enemy);
				return new Dictionary<string, string> {
					{ "uid", b.Id.ToString() }, { "battleuid", b.Enemy }, { "attacktype", b.AttackType }, { "result", b.Result }, { "bugle", b.Bugle.ToString() },
					{ "bringreward", b.Reward ? "1" : "0" }, { "revenge", b.Revenge ? "1" : "0" }, { "battletime", b.Time }, { "nick", e?.S("nick") ?? string.Empty },
					{ "playerlevel", e?.S("playerlevel") ?? "1" }, { "lootgold", b.LootGold.ToString() }, { "lootfood", b.LootFood.ToString() },
					{ "enemychar", e?.S("selectchar") ?? "hark" }, { "enemysolidier", b.Soldiers }, { "trophy", b.Trophy } };
			}).ToList());
		}

		/// <summary>A held defence's reward (gamedata worldbattle_shield, in cash) goes to the mail, once.</summary>
		string BringBattleReward(Req r)
		{
			User u = Me(r);
			BattleRecord b = S.Battles.FirstOrDefault(x => x.Id == r.Int("worlduid") && x.Owner == u.Uid && x.AttackType == "shield" && x.Result == "win");
			if(b == null) return "error";
			if(b.Reward) return "already";
			b.Reward = true;
			store.AddMail(u, "#battleshield#", "cash", tables.Game("worldbattle_shield", 10));
			return "ok";
		}

		/// <summary>A revenge on a lost defence, once, unless the attacker is shielded.</summary>
		string CheckRevenge(Req r)
		{
			User u = Me(r), t = store.Find(r["targetuid"]);
			BattleRecord b = S.Battles.FirstOrDefault(x => x.Id.ToString() == r["revengeCode"] && x.Owner == u.Uid);
			if(t == null || b == null) return "error";
			if(Shielded(t)) return "shield";
			if(b.Revenge || b.AttackType != "shield" || b.Result != "lose") return "noattack";
			b.Revenge = true;
			return "ok";
		}
	}
}
