// Stand-in for the game's server: the lab (characters, pets, soldiers), the blacksmith's scrolls,
// the barracks and the runes (LAB, SOLIDIER, RUNE). Food, gold and cash prices are the ones the game
// sends from its tables; item needs come from the charstat, petstat, barracks and scroll tables.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Handlers
	{
		static readonly string[] Chars = { "hark", "frank", "miho", "drain" };

		int LabLevel(User u, string kind, string name)
		{
			switch(kind)
			{
				case "char": return u.I(name);
				case "pet": return u.Pets.Where(p => p.Code == name).Select(p => p.Level).FirstOrDefault();
				default: return u.Soldiers.TryGetValue(name, out Soldier s) ? s.Level : 0;
			}
		}

		void LabRaise(User u, string kind, string name)
		{
			if(kind == "char") u.Add(name, 1);
			else if(kind == "pet") u.Pets.First(p => p.Code == name).Level++;
			else u.Soldiers[name].Level++;
			LabMission(u, kind == "pet" ? "pet_" + u.Pets.First(p => p.Code == name).Grade : kind + "_" + name, LabLevel(u, kind, name));
		}

		/// <summary>The level reached is the count of the accepted lab missions aiming at it (att2 "char_hark",
		/// "solidier_goblinwarrior", "scroll_heal", "pet_jjuguri": their hints' O).</summary>
		void LabMission(User u, string target, int level)
		{
			foreach(var m in u.MainMissions.Where(m => m.Value[1] == 0 && Tables.Str(tables.Row("mainmission", m.Key), "att1", null) == "lab"
				&& Tables.Str(tables.Row("mainmission", m.Key), "att2", null) == target))
				m.Value[0] = Math.Max(m.Value[0], level);
		}

		/// <summary>The item and count a lab level-up of kind needs for the next level.</summary>
		KeyValuePair<string, int> LabItem(User u, string kind, string name)
		{
			int next = LabLevel(u, kind, name) + 1;
			switch(kind)
			{
				case "char": return new KeyValuePair<string, int>(Array.IndexOf(Chars, name).ToString(), Tables.Int(tables.Row("charstat", name, next), "piece", 0));
				case "pet":
				{
					Pet p = u.Pets.First(x => x.Code == name);
					string pet = p.Type + p.Grade, item = Tables.Str(tables.Row("petinfo", pet), "itemname", "x");
					int count = Tables.Int(tables.Row("petstat", pet, next), "itemcount", 0);
					// The jjuguri levels up with food alone (Lab.UpgradePet_Real); the snacks it has go, up to the count, as the game takes them.
					return new KeyValuePair<string, int>(item, pet == "jjugurijjuguri" ? Math.Min(count, u.Item(item)) : count);
				}
				default: return new KeyValuePair<string, int>(Tables.Str(tables.Row("solidierinfo", name), "itemname", "x"), Tables.Int(tables.Row("barracks", name, next), "itemcount", 0));
			}
		}

		/// <summary>A character, pet or soldier level-up: paid with cash it is done at once ("food|cash|now"),
		/// otherwise it takes the lab until FinishLab ("food|now"). notitem=1 when the same thing is
		/// already in the lab, whose items were taken then.</summary>
		string LabLevelUp(Req r, string kind, string name)
		{
			User u = Me(r);
			if(kind == "pet" ? !u.Pets.Any(p => p.Code == name) : kind == "char" ? !Chars.Contains(name) : !u.Soldiers.ContainsKey(name)) return "error";
			bool cash = r.Int("iscash") == 1;
			KeyValuePair<string, int> item = r.Int("notitem") == 1 ? new KeyValuePair<string, int>("x", 0) : LabItem(u, kind, name);
			if(u.Item(item.Key) < item.Value) return "item";
			if(u.I("food") < r.Int("food")) return "money";
			if(cash && !Pay(u, "cash", r.Int("cash"))) return "cash";
			Pay(u, "food", r.Int("food"));
			u.AddItem(item.Key, -item.Value);
			if(cash)
			{
				LabRaise(u, kind, name);
				if(u.S("lab_kind") == kind && u.S("lab_name") == name) { u.Set("lab_kind", string.Empty); u.Set("lab_name", string.Empty); u.Set("lab_time", string.Empty); }
				return u.S("food") + "|" + u.S("cash") + "|" + Store.Now;
			}
			u.Set("lab_kind", kind);
			u.Set("lab_name", name);
			u.Set("lab_time", Store.Now);
			return u.S("food") + "|" + Store.Now;
		}

		/// <summary>A new pet (type and grade jjuguri, level 1) for its level 1 price in food: "food|now|code".</summary>
		string AddPet(Req r)
		{
			User u = Me(r);
			if(!Pay(u, "food", Tables.Int(tables.Row("petstat", "jjugurijjuguri", 1), "price_food", 0))) return "nofood";
			Pet p = new Pet { Code = store.NextId(), Type = "jjuguri", Grade = "jjuguri", Level = 1 };
			u.Pets.Add(p);
			return u.S("food") + "|" + Store.Now + "|" + p.Code;
		}

		/// <summary>Evolves a pet to a new type and grade at level 0 for that pet's level 1 food and items;
		/// it then takes the lab.</summary>
		string EvolutionPet(Req r)
		{
			User u = Me(r);
			Pet p = u.Pets.FirstOrDefault(x => x.Code == r["code"]);
			if(p == null) return "error";
			if(u.S("lab_kind") != string.Empty) return "already";
			string pet = r["type"] + r["grade"];
			string item = Tables.Str(tables.Row("petinfo", pet), "itemname", "x");
			int count = Tables.Int(tables.Row("petstat", pet, 1), "itemcount", 0);
			if(u.Item(item) < count) return "item";
			if(!Pay(u, "food", Tables.Int(tables.Row("petstat", pet, 1), "price_food", 0))) return "money";
			u.AddItem(item, -count);
			p.Type = r["type"];
			p.Grade = r["grade"];
			p.Level = 0;
			u.Set("lab_kind", "pet");
			u.Set("lab_name", p.Code);
			u.Set("lab_time", Store.Now);
			return u.S("food") + "|" + Store.Now;
		}

		/// <summary>The lab's timer is over: its character, pet or soldier gains the level.</summary>
		string FinishLab(Req r)
		{
			User u = Me(r);
			if(u.S("lab_kind") == string.Empty) return "notime";
			LabRaise(u, u.S("lab_kind"), u.S("lab_name"));
			u.Set("lab_kind", string.Empty);
			u.Set("lab_name", string.Empty);
			u.Set("lab_time", string.Empty);
			return Store.Now;
		}

		/// <summary>A scroll level-up at the blacksmith, like the lab's: "gold|now|items" or with cash
		/// "gold|cash|now|items", items being the count left of the scroll's item.</summary>
		string LevelUpScroll(Req r)
		{
			User u = Me(r);
			string name = r["name"];
			if(!u.Data.ContainsKey("scroll_" + name)) return "error";
			string item = Tables.Str(tables.Row("scrollinfo", name), "item", "x");
			int count = Tables.Int(tables.Row("scrollStat", name, u.I("scroll_" + name) + 1), "labcount", 0);
			bool cash = r.Int("iscash") == 1;
			if(u.S("smithlab_name") == name) count = 0;
			if(u.Item(item) < count) return "item";
			if(u.I("gold") < r.Int("gold")) return "money";
			if(cash && !Pay(u, "cash", r.Int("cash"))) return "cash";
			Pay(u, "gold", r.Int("gold"));
			u.AddItem(item, -count);
			if(cash)
			{
				u.Add("scroll_" + name, 1);
				LabMission(u, "scroll_" + name, u.I("scroll_" + name));
				if(u.S("smithlab_name") == name) { u.Set("smithlab_name", string.Empty); u.Set("smithlab_time", string.Empty); }
				return u.S("gold") + "|" + u.S("cash") + "|" + Store.Now + "|" + u.Item(item);
			}
			u.Set("smithlab_name", name);
			u.Set("smithlab_time", Store.Now);
			return u.S("gold") + "|" + Store.Now + "|" + u.Item(item);
		}

		string FinishSmithLab(Req r)
		{
			User u = Me(r);
			if(u.S("smithlab_name") == string.Empty) return "notime";
			u.Add("scroll_" + u.S("smithlab_name"), 1);
			LabMission(u, "scroll_" + u.S("smithlab_name"), u.I("scroll_" + u.S("smithlab_name")));
			u.Set("smithlab_name", string.Empty);
			u.Set("smithlab_time", string.Empty);
			return Store.Now;
		}

		/// <summary>Queues one scroll at a blacksmith for its item and gold: "gold|now". A blacksmith
		/// with an empty queue starts its clock now.</summary>
		string CreateScroll(Req r)
		{
			User u = Me(r);
			string name = r["name"], index = r["buildindex"];
			var stat = tables.Row("scrollStat", name, r.Int("level"));
			string item = Tables.Str(tables.Row("scrollinfo", name), "item", "x");
			int count = r.Int("istuto") == 1 ? 0 : Tables.Int(stat, "itemcount", 0);
			List<MakeJob> queue = u.Makes.Where(m => m.BuildIndex == index).ToList();
			if(queue.Sum(m => m.Count) >= Rules.SmithMaxcount) return "full";
			if(u.Item(item) < count) return "item";
			if(!Pay(u, "gold", Tables.Int(stat, "smithgold", 0))) return "money";
			u.AddItem(item, -count);
			if(queue.Count == 0) u.MakeStart[index] = Store.Now;
			MakeJob job = queue.FirstOrDefault(m => m.Item == name);
			if(job != null) job.Count++;
			else u.Makes.Add(new MakeJob { Building = "blacksmith", BuildIndex = index, Item = name, ClickTime = Store.Now, Count = 1, Level = r.Int("level") });
			return u.S("gold") + "|" + Store.Now;
		}

		/// <summary>Finishes a blacksmith's whole queue for cash: "cash|now|code_name|...".</summary>
		string CreateScrollNow(Req r)
		{
			User u = Me(r);
			if(!Pay(u, "cash", r.Int("cash"))) return "nocash";
			string made = string.Empty;
			foreach(MakeJob job in u.Makes.Where(m => m.BuildIndex == r["buildindex"]).ToList())
			{
				for(int i = 0; i < job.Count; i++)
				{
					string code = store.NextId();
					u.Scrolls[code] = job.Item;
					made += code + "_" + job.Item + "|";
				}
				u.Makes.Remove(job);
			}
			return u.S("cash") + "|" + Store.Now + "|" + made;
		}

		/// <summary>Takes one scroll out of a queue, giving back its level-1 item cost: "gold|now".</summary>
		string DeleteScrollWait(Req r)
		{
			User u = Me(r);
			List<MakeJob> queue = u.Makes.Where(m => m.BuildIndex == r["buildindex"]).ToList();
			MakeJob job = queue.FirstOrDefault(m => m.Item == r["name"]);
			if(job == null) return "error";
			u.AddItem(Tables.Str(tables.Row("scrollinfo", job.Item), "item", "x"), Tables.Int(tables.Row("scrollStat", job.Item, 1), "itemcount", 0));
			if(--job.Count <= 0)
			{
				u.Makes.Remove(job);
				if(queue.IndexOf(job) == 0) u.MakeStart[job.BuildIndex] = Store.Now;
			}
			return u.S("gold") + "|" + Store.Now;
		}

		/// <summary>The head scroll of a queue is done once its smith time has passed:
		/// "now|next start|code"; "nottime" before.</summary>
		string AddScroll(Req r)
		{
			User u = Me(r);
			string index = r["buildindex"];
			MakeJob job = u.Makes.FirstOrDefault(m => m.BuildIndex == index && m.Item == r["name"]);
			if(job == null) return "error";
			DateTime start = Store.P(u.MakeStart.TryGetValue(index, out string t) ? t : Store.Now);
			int time = Tables.Int(tables.Row("scrollStat", job.Item, job.Level), "smithtime", 0);
			if((DateTime.Now - start).TotalSeconds < time) return "nottime";
			string code = store.NextId();
			u.Scrolls[code] = job.Item;
			if(--job.Count <= 0) u.Makes.Remove(job);
			u.MakeStart[index] = Store.T(start.AddSeconds(time));
			return Store.Now + "|" + u.MakeStart[index] + "|" + code;
		}

		/// <summary>Barracks clicks "name_count_buildindex_time|" are queued for their food: "food|now".
		/// The supply of the soldiers, the queued ones and the new ones stays within the village's.</summary>
		string CreateSolidier(Req r)
		{
			User u = Me(r);
			ResolveBarracks(u);
			List<string[]> clicks = r["str"].Split('|', StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split('_')).Where(c => c.Length >= 4 && u.Soldiers.ContainsKey(c[0])).ToList();
			int food = clicks.Sum(c => int.Parse(c[1]) * Tables.Int(tables.Row("barracks", c[0], u.Soldiers[c[0]].Level), "price_buy", 0));
			int army = u.Soldiers.Sum(s => s.Value.Count * SupplyOf(s.Key)) + u.Makes.Where(m => m.Building == "barracks").Sum(m => m.Count * SupplyOf(m.Item))
				+ clicks.Sum(c => int.Parse(c[1]) * SupplyOf(c[0]));
			if(army > Supply(u)) return "full";
			if(!Pay(u, "food", food)) return "nomoney";
			foreach(string[] c in clicks)
			{
				if(!u.Makes.Any(m => m.Building == "barracks" && m.BuildIndex == c[2])) u.MakeStart[c[2]] = Store.Now;
				u.Makes.Add(new MakeJob { Building = "barracks", BuildIndex = c[2], Item = c[0], ClickTime = c[3], Count = int.Parse(c[1]) });
			}
			CountMain(u, "att1", "barracks", clicks.Sum(c => int.Parse(c[1])));
			return u.S("food") + "|" + Store.Now;
		}

		/// <summary>The supply a soldier of the type takes (solidierinfo supply).</summary>
		int SupplyOf(string soldier) { return Tables.Int(tables.Row("solidierinfo", soldier), "supply", 1); }

		/// <summary>Army room: the storage column of tents, barracks and the main house, as GetSupply counts.</summary>
		int Supply(User u)
		{
			return u.Buildings.Where(b => b.Level > 0 && (b.Type == "tent" || b.Type == "barracks" || b.Type == "myzip"))
				.Sum(b => Stat(b.Type, b.Level, "storage", 50));
		}

		/// <summary>Finishes a barracks' queue for cash: the new cash balance.</summary>
		string CreateSolidierNow(Req r)
		{
			User u = Me(r);
			if(!Pay(u, "cash", r.Int("cash"))) return "nomoney";
			foreach(MakeJob job in u.Makes.Where(m => m.Building == "barracks" && m.BuildIndex == r["buildindex"]).ToList())
			{
				u.Soldiers[job.Item].Count += job.Count;
				u.Makes.Remove(job);
			}
			return u.S("cash");
		}

		/// <summary>Soldiers lost in a battle, one field per soldier type.</summary>
		string KillSolidier(Req r)
		{
			User u = Me(r);
			foreach(var kv in u.Soldiers) kv.Value.Count = Math.Max(0, kv.Value.Count - r.Int(kv.Key));
			return "ok";
		}

		string DischargeSolidier(Req r)
		{
			User u = Me(r);
			if(!u.Soldiers.TryGetValue(r["solname"], out Soldier s) || s.Count < r.Int("solcount")) return "error";
			s.Count -= r.Int("solcount");
			return s.Count.ToString();
		}

		string DeleteRune(Req r)
		{
			User u = Me(r);
			foreach(string uid in r["index"].Split('|', StringSplitOptions.RemoveEmptyEntries))
				u.Runes.RemoveAll(x => x.Uid == uid);
			return "ok";
		}

		/// <summary>Draws gachacount runes for their price: "balance|[{uid,runename,socket1,socket2}]".</summary>
		string AddGachaRune(Req r)
		{
			User u = Me(r);
			string kind = r["cashkind"];
			if(u.Runes.Count + r.Int("gachacount") > u.I("runeinven")) return "error";
			if(!Pay(u, kind, r.Int("price"))) return "nomoney";
			var runes = Enumerable.Range(0, r.Int("gachacount")).Select(i => NewRune(u, kind))
				.Select(n => new Dictionary<string, string> { { "uid", n.Uid }, { "runename", n.Name }, { "socket1", n.S1 }, { "socket2", n.S2 } });
			return u.S(kind) + "|" + Json(runes.ToList());
		}

		string SetEquipRune(Req r)
		{
			User u = Me(r);
			if(!u.Soldiers.TryGetValue(r["solidier"], out Soldier s) || !u.Runes.Any(x => x.Uid == r["runeuid"])) return "error";
			if(r.Int("index") == 0) { s.Rune1 = r["runename"]; s.Uid1 = r["runeuid"]; }
			else { s.Rune2 = r["runename"]; s.Uid2 = r["runeuid"]; }
			return "ok";
		}

		string RootUpRune(Req r)
		{
			User u = Me(r);
			if(!u.Soldiers.TryGetValue(r["solname"], out Soldier s)) return "error";
			if(r.Int("slot") == 0) { s.Rune1 = "x"; s.Uid1 = string.Empty; }
			else { s.Rune2 = "x"; s.Uid2 = string.Empty; }
			return "ok";
		}

		/// <summary>Sets a rolled socket ("name#level#big") for the grade's gold price, using a success
		/// item when asked: "gold|success items".</summary>
		string SetSocketRune(Req r)
		{
			User u = Me(r);
			Rune x = u.Runes.FirstOrDefault(n => n.Uid == r["runeuid"]);
			if(x == null || r["socketcode"].Split('#').Length != 3) return "error";
			if(r.Int("successitem") == 1 && u.I("socketsuccess") <= 0) return "nosuccess";
			int price = r.Int("istuto") == 1 ? 0 : Tables.Int(tables.Row("runesocketprice", r["runegrade"]), "price", 0);
			if(!Pay(u, "gold", price)) return "nomoney";
			if(r.Int("successitem") == 1) u.Add("socketsuccess", -1);
			if(r.Int("socketnum") == 1) { x.S1 = r["socketcode"]; x.V1 = r.Float("socketvalue"); x.C1++; }
			else { x.S2 = r["socketcode"]; x.V2 = r.Float("socketvalue"); x.C2++; }
			return u.S("gold") + "|" + u.S("socketsuccess");
		}

		/// <summary>Ten more rune slots for cash: "cash|slots".</summary>
		string AddRuneInven(Req r)
		{
			User u = Me(r);
			if(!Pay(u, "cash", tables.Game("runeinven_add_price", 50))) return "nocash";
			u.Add("runeinven", 10);
			return u.S("cash") + "|" + u.S("runeinven");
		}

		/// <summary>Rolls both sockets' codes again for a ticket, keeping a rolled socket's level:
		/// "tickets|socket1|socket2".</summary>
		string RuneOptionChange(Req r)
		{
			User u = Me(r);
			Rune x = u.Runes.FirstOrDefault(n => n.Uid == r["runeuid"]);
			if(x == null) return "error";
			if(u.I("runeoptionchange") <= 0) return "noticket";
			u.Add("runeoptionchange", -1);
			string[] codes = { "ATK", "DEF", "SUP" };
			string c1 = codes[random.Next(3)], c2 = codes[random.Next(3)];
			x.S1 = Reroll(x.S1, c1); x.V1 = 0; x.C1 = 0;
			x.S2 = Reroll(x.S2, c2); x.V2 = 0; x.C2 = 0;
			return u.S("runeoptionchange") + "|" + c1 + "|" + c2;
		}

		static string Reroll(string socket, string code)
		{
			string[] f = socket.Split('#');
			return f.Length == 3 ? code + "#" + f[1] + "#" + f[2] : code;
		}
	}
}
