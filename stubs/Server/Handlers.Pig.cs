// Stand-in for the game's server: the pig race (PIGRACE, MYZIP/getPigTimeList). A race (inning) runs
// every 20 minutes: tickets are sold until five minutes before its end, then it is run. Its six
// racers, their condition and the winner follow from the inning's number.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Handlers
	{
		const int PigPeriod = 1200, PigBreak = 300;
		static readonly DateTime PigEpoch = new DateTime(2017, 1, 1);
		static readonly string[] Conditions = { "worst", "bad", "normal", "good", "best" };

		static int Inning() { return (int)((Store.Clock - PigEpoch).TotalSeconds / PigPeriod) + 1; }
		static DateTime PigEnd(int inning) { return PigEpoch.AddSeconds((double)inning * PigPeriod - PigBreak); }
		static DateTime PigBreakEnd(int inning) { return PigEpoch.AddSeconds((double)inning * PigPeriod); }

		/// <summary>The six racers (pig ids 1..10) of an inning.</summary>
		static int[] Racers(int inning)
		{
			Random rnd = new Random(inning);
			return Enumerable.Range(1, 10).OrderBy(i => rnd.Next()).Take(6).ToArray();
		}

		/// <summary>The winning slot, 1..6.</summary>
		static int Winner(int inning) { return 1 + new Random(inning * 7).Next(6); }

		string PigName(int id) { return Tables.Str(tables.Rows("pigRace" + id).FirstOrDefault(), "name", "Pig " + id); }

		string GetPigTimeList(Req r) { return Store.T(PigEnd(Inning())); }

		/// <summary>Each pig's picture and record over the last hundred races.</summary>
		string GetPigRacer(Req r)
		{
			int now = Inning();
			return Json(Enumerable.Range(1, 10).Select(id =>
			{
				int win = 0, lose = 0;
				for(int n = Math.Max(1, now - 100); n < now; n++)
				{
					int slot = Array.IndexOf(Racers(n), id);
					if(slot < 0) continue;
					if(slot + 1 == Winner(n)) win++; else lose++;
				}
				return new Dictionary<string, string> { { "pigid", id.ToString() }, { "img", id.ToString() }, { "win", win.ToString() }, { "lose", lose.ToString() }, { "name", PigName(id) } };
			}).ToList());
		}

		int[] PigTotals(int inning)
		{
			int[] t = new int[6];
			foreach(PigTicket p in S.PigTickets.Where(x => x.Inning == inning))
				for(int i = 0; i < 6; i++) t[i] += p.Count[i] + p.Sold[i];
			return t;
		}

		/// <summary>"id_place#..|inning_0_end_break_winner|id_condition_tickets" for the six racers.</summary>
		string GetPigRaceInfo(Req r)
		{
			int n = Inning(), w = Winner(n);
			int[] racers = Racers(n), totals = PigTotals(n);
			Random rnd = new Random(n);
			// Each racer's finishing place: the winner first, the others in lane order.
			string grades = string.Join("#", racers.Select((id, i) => id + "_" + (i + 1 == w ? 1 : i + 1 < w ? i + 2 : i + 1)));
			string race = n + "_0_" + Store.T(PigEnd(n)) + "_" + Store.T(PigBreakEnd(n)) + "_" + Winner(n);
			return grades + "|" + race + "|" + string.Join("|", racers.Select((id, i) => id + "_" + Conditions[rnd.Next(5)] + "_" + totals[i]));
		}

		/// <summary>What a winning ticket pays: 80% of the race's pool shared by the winner's tickets.</summary>
		float PigRate(int inning)
		{
			int[] t = PigTotals(inning);
			int won = t[Winner(inning) - 1];
			return won == 0 ? 1.1f : Math.Max(1.1f, 0.8f * t.Sum() / won);
		}

		string GetPigTicket(Req r)
		{
			User u = Me(r);
			return Json(S.PigTickets.Where(p => p.Uid == u.Uid).Select(p =>
			{
				int slot = Winner(p.Inning), id = Racers(p.Inning)[slot - 1];
				var d = new Dictionary<string, string> { { "inning", p.Inning.ToString() }, { "winner", id.ToString() }, { "winnernum", slot.ToString() },
					{ "winnername", PigName(id) }, { "winlate", PigRate(p.Inning).ToString(System.Globalization.CultureInfo.InvariantCulture) } };
				for(int i = 0; i < 6; i++) d["racer" + (i + 1)] = p.Count[i].ToString();
				return d;
			}).ToList());
		}

		/// <summary>Buys tickets of the running race for gold: "gold|my tickets c1_c2_.._c6".</summary>
		string AddPigTicket(Req r)
		{
			User u = Me(r);
			int n = r.Int("inning");
			if(n != Inning() || Store.Clock >= PigEnd(n)) return "beforeinn";
			if(!Pay(u, "gold", r.Int("gold"))) return "money";
			PigTicket t = S.PigTickets.FirstOrDefault(p => p.Uid == u.Uid && p.Inning == n);
			if(t == null) S.PigTickets.Add(t = new PigTicket { Uid = u.Uid, Inning = n });
			for(int i = 0; i < 6; i++) t.Count[i] += Math.Max(0, r.Int("count" + (i + 1)));
			return u.S("gold") + "|" + string.Join("_", t.Count);
		}

		/// <summary>Cashes winning tickets of finished races for the gold the game computed: the gold.</summary>
		string SellPigTicket(Req r)
		{
			User u = Me(r);
			for(int i = 0; i < r.Int("allcount"); i++)
			{
				int n = r.Int("inning" + i);
				PigTicket t = S.PigTickets.FirstOrDefault(p => p.Uid == u.Uid && p.Inning == n);
				if(t == null || Store.Clock < PigEnd(n) || t.Count[Winner(n) - 1] < r.Int("count" + i)) return "notenough";
			}
			for(int i = 0; i < r.Int("allcount"); i++)
			{
				PigTicket t = S.PigTickets.First(p => p.Uid == u.Uid && p.Inning == r.Int("inning" + i));
				t.Count[Winner(t.Inning) - 1] -= r.Int("count" + i);
				t.Sold[Winner(t.Inning) - 1] += r.Int("count" + i);
			}
			u.Add("gold", r.Int("gold"));
			return u.S("gold");
		}
	}
}
