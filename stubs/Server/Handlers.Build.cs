// Stand-in for the game's server: building, upgrading, moving and clearing the village (BUILD).
// Prices, times and outputs come from the buildstat tables (columns price_gold, time, exp, range, storage).
using System;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Handlers
	{
		static readonly string[] Towers = { "arrowtower", "boomtower", "icemagictower", "thornmagictower", "firemagictower", "electricmagictower" };

		/// <summary>Towers also report the count of item 400 they use.</summary>
		static string TowerTail(User u, string type) { return Towers.Contains(type) ? "|" + u.Item("400") : "|"; }

		int Stat(string type, int level, string column, int fallback) { return Tables.Int(tables.Row("buildstat", type, level), column, fallback); }

		string CreateWorldBuilding(Req r)
		{
			User u = Me(r);
			string type = r["name"];
			int myzip = u.Buildings.Where(b => b.Type == "myzip").Select(b => b.Level).DefaultIfEmpty(1).Max();
			if(u.Buildings.Count(b => b.Type == type) >= Tables.Int(tables.Row("myzipBuilding", type, myzip), "count", int.MaxValue)) return "noadd";
			if(!Pay(u, "gold", Stat(type, 1, "price_gold", 0))) return "money";
			Building n = new Building { Index = store.NextId(), Type = type, Row = r.Int("row"), Col = r.Int("col"), Level = 0, BuildTime = Store.Now };
			u.Buildings.Add(n);
			return u.S("gold") + "|" + n.Index + "|" + Store.Now + TowerTail(u, type);
		}

		/// <summary>Places a stored decoration (other1 "0") back on the map.</summary>
		string DecoEnable(Req r)
		{
			User u = Me(r);
			Building b = u.Buildings.FirstOrDefault(x => x.Type == r["deconame"] && x.Other1 == "0");
			if(b == null) return "nodeco";
			b.Other1 = "1";
			b.Row = r.Int("row");
			b.Col = r.Int("col");
			return Store.Now + "|" + b.Index;
		}

		string DecoDisable(Req r)
		{
			Building b = Me(r).B(r["code"]);
			if(b == null) return "error";
			b.Other1 = "0";
			return "ok";
		}

		/// <summary>Starts clearing a tree or stone: "gold|start|removal count". The treedelete table
		/// prices the n-th removal and allows as many as its rows the main house's level reaches.</summary>
		string DeleteBuilding(Req r)
		{
			User u = Me(r);
			Building b = u.B(r["code"]);
			if(b == null) return "error";
			if(b.Type == "myzip") return "myzip";
			if(RemovalsUsed(u)) return "count";
			if(!Pay(u, "gold", Tables.Int(tables.Row("treedelete", (u.I("deletetree") + 1).ToString()), "price", 0))) return "money";
			b.BuildTime = Store.Now;
			u.Add("deletetree", 1);
			return u.S("gold") + "|" + Store.Now + "|" + u.S("deletetree");
		}

		bool RemovalsUsed(User u)
		{
			int myzip = u.Buildings.Where(x => x.Type == "myzip").Select(x => x.Level).DefaultIfEmpty(1).Max();
			var rows = tables.Rows("treedelete");
			return rows.Count > 0 && u.I("deletetree") >= rows.Count(x => Tables.Int(x, "myziplevel", 0) <= myzip);
		}

		/// <summary>Finishes a clearing and gives its reward: "kind|amount|cash|gold|food|now|removal count".
		/// Cash pays for the time left; one not started (cleared at once) also pays the gold the request
		/// names and counts as a removal.</summary>
		string DeleteFinishBuilding(Req r)
		{
			User u = Me(r);
			Building b = u.B(r["code"]);
			if(b == null) return "nobuild";
			if(b.Type == "myzip") return "myzip";
			bool started = b.BuildTime != string.Empty;
			if(!started && RemovalsUsed(u)) return "count";
			if(!started && (r.Int("gold") < 0 || u.I("gold") < r.Int("gold"))) return "gold";
			if(!Pay(u, "cash", r.Int("cash"))) return "cash";
			if(!started)
			{
				Pay(u, "gold", r.Int("gold"));
				u.Add("deletetree", 1);
			}
			u.Buildings.Remove(b);
			CountMain(u, "att1", "deletebuild", 1);
			int reward = Rules.TreedeleteGold;
			u.Add("gold", reward);
			return "gold|" + reward + "|" + u.S("cash") + "|" + u.S("gold") + "|" + u.S("food") + "|" + Store.Now + "|" + u.S("deletetree");
		}

		/// <summary>Collects a mine: its production per hour (the range column, as the game reads it) since
		/// the last collection, up to the mine's storage and the village's room: "total|gained|now".</summary>
		string BringMine(Req r)
		{
			User u = Me(r);
			Building b = u.B(r["index"]);
			if(b == null || b.Level <= 0) return "error";
			string kind = b.Type == "goldmine" ? "gold" : "food";
			int room = MaxOf(u, kind) - u.I(kind);
			if(room <= 0) return "full";
			double hours = (DateTime.Now - Store.P(b.CreateTime)).TotalHours;
			int gained = Math.Min(room, Math.Min(Stat(b.Type, b.Level, "storage", 1000), (int)(hours * Stat(b.Type, b.Level, "range", 100))));
			u.Add(kind, gained);
			b.CreateTime = Store.Now;
			return u.S(kind) + "|" + gained + "|" + Store.Now;
		}

		string LevelUpBuilding(Req r)
		{
			User u = Me(r);
			Building b = u.B(r["code"]);
			if(b == null || b.BuildTime != string.Empty) return "error";
			if(!Pay(u, "gold", Stat(b.Type, b.Level + 1, "price_gold", 0))) return "gold";
			b.BuildTime = Store.Now;
			CountDaily(u, "dm_build");
			return u.S("gold") + "|" + Store.Now + TowerTail(u, b.Type);
		}

		/// <summary>Finishes an upgrade (cash pays for the time left; one not started, upgraded at once, also
		/// pays the gold the request names): the level rises and the level's exp is given:
		/// "exp|level|gold|cash|now|clover|maxclover|maxexp[|item 400]".</summary>
		string LevelUpFinishBuilding(Req r)
		{
			User u = Me(r);
			Building b = u.B(r["code"]);
			if(b == null) return "nobuild";
			bool started = b.BuildTime != string.Empty;
			if(!started && (r.Int("gold") < 0 || u.I("gold") < r.Int("gold"))) return "gold";
			if(!Pay(u, "cash", r.Int("cash"))) return "cash";
			if(!started)
			{
				Pay(u, "gold", r.Int("gold"));
				CountDaily(u, "dm_build");
			}
			b.BuildTime = string.Empty;
			b.Level++;
			if(b.Type == "goldmine" || b.Type == "foodmine") b.CreateTime = Store.Now;
			if(store.AddExp(u, Stat(b.Type, b.Level, "exp", 0))) u.Set("clover", Math.Max(u.I("clover"), u.I("maxclover")));
			u.Set("clovertime", Store.Now);
			return string.Join("|", u.S("exp"), u.S("playerlevel"), u.S("gold"), u.S("cash"), Store.Now, u.S("clover"), u.S("maxclover"), u.S("maxplayerexp")) + TowerTail(u, b.Type);
		}

		string MoveBuilding(Req r)
		{
			Building b = Me(r).B(r["code"]);
			if(b == null) return "error";
			b.Row = r.Int("row");
			b.Col = r.Int("col");
			return Store.Now;
		}

		/// <summary>Killing a village pig gives food, a squirrel gold: "total|gained|now|respawn seconds".</summary>
		string PigDelete(Req r)
		{
			User u = Me(r);
			string animal = r["animaltype"], kind = r["resulttype"];
			if(u.I(animal) <= 0 || (kind != "gold" && kind != "food")) return "animal";
			int gained = Rules.AnimalGain;
			if(u.I(kind) + gained > MaxOf(u, kind)) return "nomount";
			u.Add(kind, gained);
			return u.S(kind) + "|" + gained + "|" + Store.Now + "|" + Rules.AnimalRespawn;
		}

		/// <summary>movelist: "index_row_col|" for each building placed again (Rematch names each placed
		/// building after its index).</summary>
		string RematchBuilding(Req r)
		{
			User u = Me(r);
			foreach(string item in r["movelist"].Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] f = item.Split('_');
				if(f.Length < 3) return "error";
				Building b = u.B(f[f.Length - 3]);
				if(b == null) return "error";
				b.Row = int.Parse(f[f.Length - 2]);
				b.Col = int.Parse(f[f.Length - 1]);
			}
			return "ok";
		}
	}
}
