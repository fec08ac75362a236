using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The pig race, through the game's own scripts as the start joins them: from the village of a
/// level 15 player the race's icon, its confirm popup, the race loaded from the server (PIGRACE/*.php),
/// a bet refused past the gold held, a bet on two racers, the race run on the server's clock, the won
/// tickets cashed in over two sales at the same rate, and home again.
/// </summary>
public class PigRaceTests
{
	[Fact]
	public void BetOnTheRaceRunItAndCashTheWin()
	{
		using (GameRun run = new GameRun())
		{
			try
			{
				run.BootToVillage();
				// The server's clock ten seconds into a race's betting (a race every 20 minutes from 2017-01-01).
				Store.Ahead = TimeSpan.FromSeconds(1210 - (DateTime.Now - new DateTime(2017, 1, 1)).TotalSeconds % 1200);
				run.ReloadVillageAtLevel(15, "mainicon_pigrace");
				GameRun.Click("mainicon_pigrace");
				GameRun.RunUntil(() => Player.FindActive("popup_window_btn_blue") != null, "the confirm popup");
				GameRun.Click("popup_window_btn_blue");
				GameRun.RunUntil(() => PigManager.Instance != null && PigManager.Instance.pigRoot.GetComponentsInChildren<PigPlayer>().Length == 6, "the racers");
				PigManager pig = PigManager.Instance;
				GameRun.RunUntil(() => GameRun.Text("timeLabel").Contains("buy your tickets! It starts in 14"), "the time to the race");
				int won = pig.realwinner, lost = (won + 1) % 6, gold = run.Me.I("gold");

				// Ten tickets (10,000 gold) on the winner are more than the player holds: refused.
				GameRun.Click("btn_buy");
				GameRun.RunUntil(() => Player.FindActive("Popup_buy") != null, "the bet");
				GameRun.Click("buy_" + won, "btn_rightright");
				Assert.Equal("10000", GameRun.Text("gold"));
				GameRun.Click("btn_ok");
				GameRun.RunUntil(() => Player.FindActive("errorWindow") != null, "the refusal");
				Assert.Equal(Language.Instance.GetText(93), GameRun.Text("errorInfo"));
				GameRun.Click("errorBtn");
				// Two tickets on the winner and one on another racer.
				GameRun.Click("buy_" + won, "btn_leftleft");
				GameRun.Click("buy_" + won, "btn_right");
				GameRun.Click("buy_" + won, "btn_right");
				GameRun.Click("buy_" + lost, "btn_right");
				Assert.Equal("3000", GameRun.Text("gold"));
				GameRun.Click("btn_ok");
				GameRun.RunUntil(() => Player.FindActive("Popup_buy") == null && run.Me.I("gold") == gold - 3000, "the bet on the server");
				lock (run.Store) Assert.Equal(1, run.Store.State.PigTickets.Single(t => t.Uid == run.Me.Uid).Count[lost]);

				// The race's start, two seconds ahead on both clocks; the leader crosses the line and the ranking shows.
				DateTime start = ((DateTime)typeof(PigManager).GetField("endTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(pig)).AddSeconds(-2);
				Store.Ahead += start - DataBase.Instance.serverTime;
				DataBase.Instance.serverTime = start;
				GameRun.RunUntil(() => Player.FindActive("_RANKING_") != null && !Player.Locked(Player.FindActive("btn_sell")), "the ranking and the cash-in");
				PigPlayer winner = pig.pigRoot.GetComponentsInChildren<PigPlayer>()[won];
				Assert.Equal(winner.playernum + ". " + winner.playername, GameRun.Under("rank_0", "name").GetComponent<UILabel>().text);

				// The won tickets are cashed one at a time, each at the race's rate (80% of the pool of 3 on the 2 winning tickets: 1.2),
				// which the first sale leaves as it was; the lost one has no row.
				// The server's clock as far on as the game's, which ran its frames faster than real time.
				Store.Ahead += DataBase.Instance.serverTime - Store.Clock;
				for(int sale = 1; sale <= 2; sale++)
				{
					GameRun.Click("btn_sell");
					GameRun.RunUntil(() => Player.FindActive("Popup_sell") != null, "the cash-in");
					string row = pig.sell_grid.transform.GetChild(0).name;
					Assert.Equal(1, pig.sell_grid.transform.childCount);
					Assert.EndsWith("_" + won, row);
					GameRun.Click(row, "btn_right");
					Assert.Equal("1200", GameRun.Text("gold"));
					GameRun.Click("btn_ok");
					GameRun.RunUntil(() => Player.FindActive("Popup_sell") == null, "the gold cashed");
					Assert.Equal(gold - 3000 + 1200 * sale, run.Me.I("gold"));
				}
				Assert.Equal((gold - 600).ToString("#,#"), GameRun.Text("label_gold"));

				GameRun.Click("btn_home");
				GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village again");
			}
			finally { Store.Ahead = TimeSpan.Zero; }
		}
	}
}
