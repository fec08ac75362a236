// Stand-in for the game's server: the account, inventory, village and book endpoints (USER, MYZIP).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Handlers
	{
		string CheckLoginTime(Req r)
		{
			Me(r).Set("logintime", Store.Now);
			return "ok";
		}

		string CheckNickname(Req r)
		{
			User u = Me(r);
			string nick = r["nick"].Trim();
			if(nick == string.Empty || S.Users.Values.Any(o => o != u && o.S("nick") == nick)) return "overlap";
			u.Set("nick", nick);
			return "ok";
		}

		string SetConnectSec(Req r)
		{
			Me(r).Set("connecttime", Math.Min(10800, r.Int("consec")));
			return "ok";
		}

		/// <summary>The three-hour connect event: its reward goes to the mail once a day.</summary>
		string SetConnectTime(Req r)
		{
			User u = Me(r);
			if(u.I("connectsuccess") == 1 || r.Int("connectsec") < 10800) return "error";
			u.Set("connectsuccess", 1);
			store.AddMail(u, "#connect#", "cash", 180);
			return "ok";
		}

		/// <summary>The tutorial's progress, as TutorialManager reports it.</summary>
		string SetTutorial(Req r)
		{
			User u = Me(r);
			u.Set("tutorial", r["tutorial"]);
			u.Set("tutorialtrigger", r["tutorialtrigger"]);
			return "ok";
		}

		/// <summary>The whole account as the flat string map SetInfo_Inventory reads: the saved values
		/// plus pets, items, potions and guild skills numbered as the game counts them.</summary>
		string GetInventory(Req r)
		{
			User u = store.Login(r["id"]);
			NewDay(u);
			store.Refill(u);
			ResolveBarracks(u);
			u.Set("weekend", (int)DateTime.Now.DayOfWeek);
			u.Set("logintime", Store.Now);
			// The gold cart's first hour starts with the account's first load, as the village reads its times.
			if(u.S("cart_starttime") == string.Empty)
			{
				u.Set("cart_starttime", Store.Now);
				u.Set("cart_endtime", Store.T(DateTime.Now.AddHours(1)));
			}
			u.Set("newmail", u.Mails.Count(m => !m.Read));
			Dictionary<string, string> d = new Dictionary<string, string>(u.Data);
			d["useruid"] = u.Uid;
			d["nowfriendcount"] = u.Friends.Count.ToString();
			Guild g = MyGuild(u);
			d["guildskill"] = g == null ? string.Empty : g.Skill;
			d["petcount"] = u.Pets.Count.ToString();
			for(int i = 0; i < u.Pets.Count; i++) d["pet" + (i + 1)] = u.Pets[i].Code + "_" + u.Pets[i].Type + "_" + u.Pets[i].Grade + "_" + u.Pets[i].Level;
			List<KeyValuePair<string, int>> items = u.Items.ToList();
			d["itemcount"] = items.Count.ToString();
			for(int i = 0; i < items.Count; i++) d["item_" + (i + 1)] = items[i].Key + "|" + items[i].Value;
			List<KeyValuePair<string, Potion>> potions = u.Potions.ToList();
			d["potioncount"] = potions.Count.ToString();
			for(int i = 0; i < potions.Count; i++) d["potion_" + (i + 1)] = potions[i].Key + "|" + potions[i].Value.Start + "|" + potions[i].Value.End + "|" + potions[i].Value.Count;
			return Json(d);
		}

		/// <summary>On the first login of a day: attendance and connect-event counters move on, the day's
		/// attendance present (the attend table's row of the day) and the new event's next day (newattend's
		/// rows, while it is shown) go to the mail, and newattend tells the village to open their pages; the
		/// day's missions and helps start again, and a week of attendance opens that week's present.</summary>
		void NewDay(User u)
		{
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			u.Set("newattend", 0);
			if(u.S("lastlogin") == today) return;
			if(u.S("lastlogin") != string.Empty)
			{
				u.Add("connectday", 1);
				if(u.I("attendcount") < 28)
				{
					u.Add("attendcount", 1);
					Attend(u, "#attend#", tables.Row("attend", u.S("attendcount")), "item", "count");
				}
				var gift = tables.Row("newattend", (u.I("newattend_count") + 1).ToString());
				if(u.I("viewnewattend") == 1 && gift == null) u.Set("viewnewattend", 0);
				else if(u.I("viewnewattend") == 1)
				{
					u.Add("newattend_count", 1);
					Attend(u, "#event#", gift, "itemname", "itemcount");
				}
			}
			u.Set("lastlogin", today);
			u.Set("connectsuccess", 0);
			u.Set("connecttime", 0);
			u.Set("pumasicount", 0);
			u.DailyMissions.Clear();
			for(int w = 1; w <= 4; w++)
				if(u.I("attend_week" + w) == 0 && u.I("attendcount") >= 7 * w) u.Set("attend_week" + w, 1);
		}

		void Attend(User u, string tag, Dictionary<string, string> row, string kind, string count)
		{
			store.AddMail(u, tag, Tables.Str(row, kind, "gold"), Tables.Int(row, count, 1));
			u.Set("newattend", 1);
		}

		/// <summary>buildinglist: buildings joined by '#', fields by '*', "&lt;n&gt;key&amp;value"; mines
		/// also listed as storage entries with their production start.</summary>
		string GetBuilding(Req r)
		{
			User u = Me(r);
			List<string> list = new List<string>();
			Dictionary<string, string> d = new Dictionary<string, string>();
			int n = 0, mines = 0;
			foreach(Building b in u.Buildings)
			{
				n++;
				string s = n + "tp&" + b.Type + "*" + n + "r&" + b.Row + "*" + n + "c&" + b.Col + "*" + n + "lv&" + b.Level + "*" + n + "idx&" + b.Index;
				if(b.BuildTime != string.Empty) s += "*" + n + "bt&" + b.BuildTime;
				if(b.Other1 != string.Empty) s += "*" + n + "o1&" + b.Other1;
				list.Add(s);
				if(b.CreateTime != string.Empty)
				{
					mines++;
					d["storage" + mines + "code"] = b.Index;
					d["storage" + mines + "time"] = b.CreateTime;
				}
			}
			d["buildingcount"] = n.ToString();
			d["buildinglist"] = string.Join("#", list);
			d["storagecount"] = mines.ToString();
			return Json(d);
		}

		/// <summary>Barracks queues finish by time: each head job makes one soldier per build time, as
		/// MenuManager.BarrackCountDown counts them on the device.</summary>
		void ResolveBarracks(User u)
		{
			foreach(string index in u.Makes.Where(m => m.Building == "barracks").Select(m => m.BuildIndex).Distinct().ToList())
			{
				DateTime start = Store.P(u.MakeStart.TryGetValue(index, out string t) ? t : Store.Now);
				MakeJob job;
				while((job = u.Makes.FirstOrDefault(m => m.Building == "barracks" && m.BuildIndex == index)) != null)
				{
					if(!u.Soldiers.TryGetValue(job.Item, out Soldier sol)) { u.Makes.Remove(job); continue; }
					int time = Tables.Int(tables.Row("barracks", job.Item, sol.Level), "bartime", 0);
					if((DateTime.Now - start).TotalSeconds < time) break;
					start = start.AddSeconds(time);
					sol.Count++;
					if(--job.Count <= 0) u.Makes.Remove(job);
				}
				u.MakeStart[index] = Store.T(start);
			}
		}

		/// <summary>Production queues, finished scrolls, runes and each soldier's count, level and runes.</summary>
		string GetMakeWait(Req r)
		{
			User u = Me(r);
			ResolveBarracks(u);
			Dictionary<string, string> d = new Dictionary<string, string>();
			List<string> starts = u.MakeStart.Where(kv => u.Makes.Any(m => m.BuildIndex == kv.Key)).Select(kv => kv.Key + "|" + kv.Value).ToList();
			d["maketimecount"] = starts.Count.ToString();
			for(int i = 0; i < starts.Count; i++) d["maketime_" + (i + 1)] = starts[i];
			d["makecount"] = u.Makes.Count.ToString();
			for(int i = 0; i < u.Makes.Count; i++)
			{
				MakeJob m = u.Makes[i];
				d["make_" + (i + 1)] = m.Building + "|" + m.BuildIndex + "|" + m.Item + "|" + m.ClickTime + "|" + m.Count;
			}
			List<KeyValuePair<string, string>> scrolls = u.Scrolls.ToList();
			d["scrollinvencount"] = scrolls.Count.ToString();
			for(int i = 0; i < scrolls.Count; i++) d["scrollinven" + (i + 1)] = scrolls[i].Key + "|" + scrolls[i].Value;
			d["runeinvencount"] = u.Runes.Count.ToString();
			for(int i = 0; i < u.Runes.Count; i++)
			{
				Rune x = u.Runes[i];
				d["rune" + (i + 1)] = string.Join("|", x.Uid, x.Name, x.S1, x.V1.ToString(System.Globalization.CultureInfo.InvariantCulture), x.C1, x.S2, x.V2.ToString(System.Globalization.CultureInfo.InvariantCulture), x.C2);
			}
			foreach(var kv in u.Soldiers)
			{
				string k = "solidier_" + kv.Key;
				d[k + "_solcount"] = kv.Value.Count.ToString();
				d[k + "_level"] = kv.Value.Level.ToString();
				d[k + "_rune1"] = kv.Value.Rune1;
				d[k + "_uid1"] = kv.Value.Uid1;
				d[k + "_rune2"] = kv.Value.Rune2;
				d[k + "_uid2"] = kv.Value.Uid2;
			}
			return Json(d);
		}

		string SelectChar(Req r)
		{
			User u = Me(r);
			if(u.I(r["selectchar"]) <= 0) return "error";
			u.Set("selectchar", r["selectchar"]);
			return "ok";
		}

		string EquipPet(Req r)
		{
			User u = Me(r);
			if(r["code"] != string.Empty && !u.Pets.Any(p => p.Code == r["code"])) return "error";
			u.Set("equippet" + r.Int("index"), r["code"]);
			return "ok";
		}

		/// <summary>Pets by type and grade with their highest level and whether the gift was taken.</summary>
		string GetPetBook(Req r)
		{
			User u = Me(r);
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach(var g in u.Pets.GroupBy(p => p.Type + "_" + p.Grade))
				d[(d.Count + 1).ToString()] = g.Key + "_" + g.Max(p => p.Level) + "_" + (u.Claimed.Contains("petgift:" + g.Key) ? 1 : 0);
			return Json(d);
		}

		string GetRuneBook(Req r)
		{
			User u = Me(r);
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach(string name in u.RuneBook) d[(d.Count + 1).ToString()] = name;
			return Json(d);
		}

		string GetGiftBook(Req r)
		{
			User u = Me(r);
			List<string> sets = u.Claimed.Where(c => c.StartsWith("bookset:")).Select(c => c.Substring(8)).ToList();
			if(sets.Count == 0) return "[]";
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach(string s in sets) d[(d.Count + 1).ToString()] = s;
			return Json(d);
		}

		/// <summary>A pet book gift: cash once for each pet type and grade owned.</summary>
		string BringPetBook(Req r)
		{
			User u = Me(r);
			string key = r["pettype"] + "_" + r["petgrade"];
			if(u.Claimed.Contains("petgift:" + key) || !u.Pets.Any(p => p.Type + "_" + p.Grade == key)) return "error";
			u.Claimed.Add("petgift:" + key);
			int gift = Rules.PetbookGift;
			u.Add("cash", gift);
			return gift + "|" + u.S("cash");
		}

		/// <summary>A rune book set gift: cash once per set whose runes were all owned.</summary>
		string BringRuneBook(Req r)
		{
			User u = Me(r);
			if(u.Claimed.Contains("bookset:" + r["setname"]) || r.Int("gift_count") < 0) return "error";
			u.Claimed.Add("bookset:" + r["setname"]);
			u.Add("cash", r.Int("gift_count"));
			return u.S("cash");
		}

		/// <summary>A weekly attendance present ("1" ready, "2" taken) goes to the mail.</summary>
		string GetAttendWeekPresent(Req r)
		{
			User u = Me(r);
			string key = "attend_week" + r.Int("week");
			if(u.I(key) == 2) return "already";
			if(u.I(key) != 1) return "notyet";
			u.Set(key, 2);
			store.AddMail(u, "#attend#", "cash", Rules.AttendWeekCash);
			return "ok";
		}

		string GetMovieTime(Req r)
		{
			User u = Me(r);
			return u.S("movietime") + "|" + u.S("popuptime") + "|" + u.S("movie3time") + "|" + u.S("adviewcount");
		}

		/// <summary>A known coupon's reward goes to the mail, once per player (again: "error").</summary>
		string BringCoupon(Req r)
		{
			User u = Me(r);
			if(!Rules.Coupons.TryGetValue(r["code"], out KeyValuePair<string, int> reward)) return "nocoupon";
			if(!u.Claimed.Add("coupon:" + r["code"])) return "error";
			store.AddMail(u, "#coupon#", reward.Key, reward.Value);
			return "ok";
		}

		/// <summary>The gold cart's offers (goldcart table ids with a quantity): one for each price the cart
		/// reads (gold, dark souls, chuu, cash, food, clover), the table's first of each, drawn anew at random on
		/// a reset.</summary>
		string GetSecretStoreList(Req r)
		{
			User u = Me(r);
			bool reset = r.Int("reset") == 1;
			if(reset && u.I("cart_reset") == 1) return "error";
			if(reset || u.CartItems.Count == 0)
			{
				u.CartItems = tables.Rows("goldcart").Select((row, i) => new { id = Tables.Int(row, "key", i + 1), price = Tables.Str(row, "pricetype", "gold") })
					.GroupBy(o => o.price).Select(g => reset ? g.ElementAt(random.Next(g.Count())).id : g.First().id).ToList();
				u.CartBought.Clear();
				if(reset) u.Set("cart_reset", 1);
			}
			return Json(new Dictionary<string, string> {
				{ "buylist", string.Join("|", u.CartBought) },
				{ "itemlist", string.Join("|", u.CartItems.Select(i => i + "_" + (1 + i % 3))) },
				{ "isreset", u.I("cart_reset").ToString() } });
		}

		string SetSecretBuyList(Req r)
		{
			User u = Me(r);
			if(u.CartItems.Contains(r.Int("itemnum")) && !u.CartBought.Contains(r.Int("itemnum"))) u.CartBought.Add(r.Int("itemnum"));
			return string.Join("|", u.CartBought) + "|";
		}
	}
}
