// Stand-in for the game's server: the shops, potions and purchases (SHOP, INFINITY). A purchase with
// real money is granted only for a receipt the billing stand-in paid (GameServer.AcceptReceipt);
// every other receipt is refused, and the platform wallet of buyCash holds nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Handlers
	{
		/// <summary>The balance piece of a reply: "kind_balance", clover also with its time.</summary>
		static string Balance(User u, string kind)
		{
			return kind == "clover" ? "clover_" + u.S("clover") + "_" + u.S("clovertime") : kind + "_" + u.S(kind);
		}

		/// <summary>Items "name_count|" for a price; the reply is the paid currency's balance
		/// ("clover|time" for clover). In the tutorial the items are free.</summary>
		string AddGachaItem(Req r)
		{
			User u = Me(r);
			string kind = r["cashkind"];
			if(r.Int("istuto") != 1 && !Pay(u, kind, r.Int("price"))) return kind;
			foreach(string[] it in r["itemArray"].Split('|', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('_')))
				u.AddItem(it[0], it.Length > 1 ? int.Parse(it[1]) : 1);
			return kind == "clover" ? u.S("clover") + "|" + u.S("clovertime") : u.S(kind);
		}

		/// <summary>An ad watched to its end gives cash once per ad slot cooldown:
		/// "cash|gained|slot time|views".</summary>
		string AdviewResult(Req r)
		{
			User u = Me(r);
			string slot = r["type"] == "popup" ? "popuptime" : r["type"] == "vungle" ? "movie3time" : "movietime";
			int minutes = tables.Game(slot == "popuptime" ? "popuptime" : "movietime", 60);
			if((DateTime.Now - Store.P(u.S(slot))).TotalMinutes < minutes) return "error";
			int gained = Rules.MovieCash;
			u.Add("cash", gained);
			u.Set(slot, Store.Now);
			u.Add("adviewcount", 1);
			return u.S("cash") + "|" + gained + "|" + u.S(slot) + "|" + u.S("adviewcount");
		}

		/// <summary>The level-up pack's present of a level ("lvN-kind_count#..." in its item list), once,
		/// into the mail.</summary>
		string BringLevelupPresent(Req r)
		{
			User u = Me(r);
			int level = r.Int("clicklevel");
			if(u.I("havepack_levelup") != 1) return "noitem";
			if(u.Claimed.Contains("levelpack:" + level)) return "already";
			string present = Tables.Str(tables.RowBy("shop_inapp", "packcode", "levelup"), "itemlist", string.Empty).Split('|').FirstOrDefault(x => x.StartsWith("lv" + level + "-"));
			if(u.I("playerlevel") < level || present == null) return "nolevel";
			u.Claimed.Add("levelpack:" + level);
			foreach(string[] it in present.Split('-')[1].Split('#').Select(x => x.Split('_')))
				store.AddMail(u, "#leveluppack#", it[0], int.Parse(it[1]));
			return "ok";
		}

		/// <summary>Cash bought from the platform wallet: this stand-in's wallet is never paid.</summary>
		string BuyCash(Req r)
		{
			Me(r);
			return "nocash";
		}

		/// <summary>A decoration bought for cash goes to storage (other1 "0"): "cash|index".</summary>
		string BuyDeco(Req r)
		{
			User u = Me(r);
			var row = tables.Row("shop_deco", r["deconame"]);
			if(row == null) return "error";
			if(!Pay(u, "cash", Tables.Int(row, "price", 0))) return "money";
			Building b = new Building { Index = store.NextId(), Type = r["deconame"], Level = 1, Other1 = "0" };
			u.Buildings.Add(b);
			return u.S("cash") + "|" + b.Index;
		}

		/// <summary>A shop item for a price: "paid kind_balance|item_value[_time]". Limited shops
		/// (infinity, season) count what each user bought.</summary>
		string BuyOtherItem(Req r)
		{
			User u = Me(r);
			string kind = r["cashkind"], item = r["itemname"];
			int count = r.Int("itemcount");
			if(!Pay(u, kind, r.Int("price"))) return kind;
			if(r["isShop"] == "2") Bought(u, "infinity:" + item);
			if(r["isShop"] == "3") Bought(u, "season:" + item);
			string paid = Balance(u, kind);
			if(item == "itemgacha" || item == "runecash" || item == "runegold" || item == "rune6")
			{
				store.AddMail(u, "#shop_package#", item, count);
				return paid + "|" + item + "_" + count;
			}
			// The shop's shields ("battleshield_N") last N days each; Give counts a shield in hours.
			if(item.StartsWith("battleshield_")) { count *= 24 * int.Parse(item.Substring(13)); item = "battleshield"; }
			return paid + "|" + Give(u, item, count);
		}

		void Bought(User u, string key)
		{
			u.ShopBought[key] = (u.ShopBought.TryGetValue(key, out int c) ? c : 0) + 1;
		}

		string ShopCounts(Req r, string shop)
		{
			User u = Me(r);
			return Json(u.ShopBought.Where(kv => kv.Key.StartsWith(shop + ":"))
				.Select(kv => new Dictionary<string, string> { { "itemname", kv.Key.Substring(shop.Length + 1) }, { "itemcount", kv.Value.ToString() } }).ToList());
		}

		/// <summary>A pack of the shop_inapp table. "free" is given once; any other pack needs a receipt
		/// the billing stand-in paid, used once. The reply is the list of packs bought.</summary>
		string BuyPackage(Req r)
		{
			User u = Me(r);
			string code = r["packcode"];
			var row = tables.RowBy("shop_inapp", "packcode", code);
			if(row == null && code != "free") return "noPackage";
			bool once = code == "free" || code == "levelup" || code == "monthcash" || code == "star";
			if(once && u.S("mypacklist").Contains(code + "|")) return "noagain";
			if(code != "free" && (r["receipt"] == "no_order" || !S.PaidReceipts.Remove(r["receipt"]))) return "nosign";
			foreach(string[] it in Tables.Str(row, "itemlist", string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('_')))
				if(code != "monthcash" && code != "levelup" && it.Length > 1) store.AddMail(u, "#shop_package#", it[0], int.Parse(it[1]));
			if(code == "levelup") u.Set("havepack_levelup", 1);
			if(code == "monthcash") { u.Set("havepack_monthcash", 1); u.Set("monthcash_start", Store.Now); u.Set("monthcash", string.Empty); }
			if(code == "star") u.Set("banjjack_endtime", Store.T(DateTime.Now.AddDays(1)));
			u.Set("mypacklist", u.S("mypacklist") + code + "|");
			return u.S("mypacklist");
		}

		/// <summary>More boss stage tries of a theme for cash: the cash balance.</summary>
		string BuyStage(Req r)
		{
			User u = Me(r);
			if(!Pay(u, "cash", r.Int("cash"))) return "cash";
			u.Set("boss_" + r.Int("tema") + "_count", tables.Game("join_ingame_bossstage", 3));
			u.Add("boss_" + r.Int("tema") + "_cash", 1);
			return u.S("cash");
		}

		string DeleteItem(Req r)
		{
			User u = Me(r);
			if(u.Item(r["itemname"]) < r.Int("count")) return "error";
			u.AddItem(r["itemname"], -r.Int("count"));
			return u.Item(r["itemname"]).ToString();
		}

		/// <summary>"owned|claimed levels joined by '_'".</summary>
		string GetMyLevelPackage(Req r)
		{
			User u = Me(r);
			return u.I("havepack_levelup") + "|" + string.Join("_", u.Claimed.Where(c => c.StartsWith("levelpack:")).Select(c => c.Substring(10)));
		}

		/// <summary>The monthly pack sends its day's items to the mail each day for 28 days, tagged
		/// "#monthcash#|day" as the mail list reads it: "0#" without the pack, else "1#days sent|".</summary>
		string GetMyMonthPackage(Req r)
		{
			User u = Me(r);
			if(u.I("havepack_monthcash") != 1) return "0#";
			int days = Math.Min(28, (int)(DateTime.Now.Date - Store.P(u.S("monthcash_start")).Date).TotalDays + 1);
			string[] items = Tables.Str(tables.RowBy("shop_inapp", "packcode", "monthcash"), "itemlist", "cash_10|darksoul_10").Split('|', StringSplitOptions.RemoveEmptyEntries);
			for(int d = 1; d <= days; d++)
			{
				if(("|" + u.S("monthcash")).Contains("|" + d + "|")) continue;
				foreach(string[] it in items.Select(x => x.Split('_')).Where(x => x.Length > 1))
					store.AddMail(u, "#monthcash#|" + d, it[0], int.Parse(it[1]));
				u.Set("monthcash", u.S("monthcash") + d + "|");
			}
			return "1#" + u.S("monthcash");
		}

		/// <summary>Drinks a potion for its hours, added to a running one: "start|end|count left".</summary>
		string UsePotion(Req r)
		{
			User u = Me(r);
			if(!u.Potions.TryGetValue(r["potionname"], out Potion p) || p.Count <= 0) return "nopotion";
			p.Count--;
			bool running = p.End != string.Empty && Store.P(p.End) > DateTime.Now;
			if(!running) p.Start = Store.Now;
			p.End = Store.T((running ? Store.P(p.End) : DateTime.Now).AddHours(r.Float("potiontime")));
			return p.Start + "|" + p.End + "|" + p.Count;
		}
	}
}
