using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop and the theater's ads, through the game's own scripts as the start joins them: the shop's
/// village icon, its tabs and items with their confirm popup (SHOP/buyOtherItem.php), cash through
/// the platform's wallet (SHOP/buyCash.php, never paid here), the day shields, the item gacha
/// (SHOP/addGachaItem.php) and its reveal, and the three ads (SHOP/adviewResult_movie.php).
/// </summary>
public class ShopTests
{
	/// <summary>An item of the open tab bought through its confirm popup, until the cash left shows.</summary>
	static void Buy(string item, int cashLeft)
	{
		GameRun.Click(item);
		GameRun.Click("popup_window_btn_blue");
		GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("cash") == cashLeft, item + "'s purchase");
		Player.Frames(2);
	}

	[Fact]
	public void GoldFoodCloverAndAPotionAreBoughtForCashButNotWithTooLittleAndCashStaysUnpaid()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			User me = run.Me;
			GameRun.Click("mainicon_shop");
			GameRun.Click("menu_gold");
			// A tenth of the storages (8000) for 8 cash each: 100 cash, 5000 gold and food at the start.
			Buy("gold10", 92);
			Buy("food10", 84);
			lock (run.Store) Assert.Equal(new[] { 5800, 5800, 84 }, new[] { me.I("gold"), me.I("food"), me.I("cash") });
			Assert.Equal(new[] { "5,800", "5,800", "84" }, new[] { GameRun.Text("label_gold"), GameRun.Text("label_food"), GameRun.Text("label_cash") });

			GameRun.Click("menu_potion");
			Buy("clover20", 64);
			Buy("potionattack", 54);
			lock (run.Store) Assert.Equal(new[] { 50, 1 }, new[] { me.I("clover"), me.Potions["potionattack"].Count });
			Assert.Equal("50 / 30", GameRun.Text("label_clover"));

			// The gold chest costs 80: the shop sends the player to the cash tab and the server nothing.
			GameRun.Click("menu_gold");
			GameRun.Click("gold100");
			GameRun.Click("popup_window_btn_blue");
			Player.Frames(30);
			Assert.Equal("Not enough cash.", GameRun.Text("label_window"));
			lock (run.Store) Assert.Equal(new[] { 5800, 54 }, new[] { me.I("gold"), me.I("cash") });

			// The popup's blue button leads to cash for money: the platform's wallet holds none, nothing is granted.
			GameRun.Click("popup_window_btn_blue");
			GameRun.Click("cash100");
			Assert.Equal("x100", Player.FindActive("root_package_info").transform.GetChild(0).Find("label_much").GetComponent<UILabel>().text);
			GameRun.Click("btn_packinfo_buy");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => Player.FindActive("label_window").GetComponent<UILabel>().text == "Not enough platform cash.", "the wallet's answer");
			lock (run.Store) Assert.Equal(new[] { "54", string.Empty }, new[] { me.S("cash"), me.S("mypacklist") });

			// The potion in the side menu's list.
			GameRun.Click("btn_all_close");
			GameRun.Click("menu_itemlist");
			Assert.Equal("1", Player.FindActive("potionattack").transform.Find("count").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void ABoughtShieldShowsItsTimeAndHidesThePlayerFromTheWorldBattleSearch()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			User me = run.Me;
			GameRun.Click("mainicon_shop");
			GameRun.Click("menu_potion");
			Buy("battleshield_1", 90);
			Potion shield;
			lock (run.Store) shield = me.Potions["battleshield"];
			Assert.InRange(Store.P(shield.End) - DateTime.Now, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
			// A day left (the game's clock, a second either way).
			Assert.Equal(shield.End, SaveLoadManager.Instance.potionList["battleshield"].endtime);
			Assert.Matches("^( 23h 59m|1d)$", GameRun.Text("label_worldattacktime"));

			// Another player's searches pass the shielded player by, and find him once it is over.
			Func<bool> found = () => Enumerable.Range(0, 150).Any(i => Search(run) == me.Uid);
			Assert.False(found());
			lock (run.Store) shield.End = Store.T(DateTime.Now.AddMinutes(-1));
			Assert.True(found());
		}
	}

	static string Search(GameRun run)
	{
		using (HttpClient http = new HttpClient())
			return http.PostAsync(run.Server.Url + "/SCRIPTS/WORLDBATTLE/searchUser.php", new FormUrlEncodedContent(new Dictionary<string, string> {
				{ "uid", "501" }, { "first", "1" }, { "beforeid", "" }, { "pricetype", "" } })).Result.Content.ReadAsStringAsync().Result.Split('|')[0];
	}

	[Fact]
	public void TheItemGachaTakesItsCashRevealsTenItemsIntoStorageAndIsRefusedWithoutCash()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			User me = run.Me;
			int items;
			lock (run.Store) items = me.Items.Values.Sum();
			GameRun.Click("mainicon_shop");
			GameRun.Click("menu_gachaitem");
			GameRun.Click("btn_startgacha");
			GameRun.RunUntil(() => Player.FindActive("btn_closeGacha") != null, "the end of the reveal");
			Transform reveal = Player.FindActive("gacha_back").transform;
			Assert.Equal(10, Enumerable.Range(0, 10).Count(i => reveal.Find("real_item" + i).gameObject.activeSelf));
			GameRun.Click("btn_closeGacha");
			Assert.Null(Player.FindActive("gacha_back"));
			lock (run.Store) Assert.Equal(0, me.I("cash"));
			lock (run.Store) Assert.Equal(SaveLoadManager.Instance.GetItemCount(), me.Items.Values.Sum());
			Assert.InRange(SaveLoadManager.Instance.GetItemCount() - items, 10, 30);

			GameRun.Click("btn_startgacha");
			Player.Frames(30);
			Assert.Equal("Not enough cash.", GameRun.Text("label_window"));
			Assert.Null(Player.FindActive("btn_closeGacha"));
		}
	}

	[Fact]
	public void TheItemGachasChoicesAddToItsPriceAndARevealedItemShowsWhatItIs()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.Click("mainicon_shop");
			GameRun.Click("menu_gachaitem");
			Assert.Equal("100", GameRun.Text("gacha_item_cash"));
			// A hero's pieces chosen (50 cash more), then a soldier's, which the big box clears again.
			GameRun.Click("check_char", "back_hark");
			GameRun.Click("check_solidier", "back_goblinmagic");
			Assert.Equal("200", GameRun.Text("gacha_item_cash"));
			GameRun.Click("check_solidier", "real_back");
			Assert.Equal(("150", "hark", ""), (GameRun.Text("gacha_item_cash"), Shop().addgacha_item_char, Shop().addgacha_item_solidier));
			// 150 cash is more than the player's 100: the shop sends him to the cash tab, the server nothing.
			GameRun.Click("btn_startgacha");
			Player.Frames(30);
			Assert.Equal("Not enough cash.", GameRun.Text("label_window"));
			lock (run.Store) Assert.Equal(100, run.Me.I("cash"));

			// Without a choice it is 100; the first revealed item's view shows its name.
			GameRun.Click("popup_window_btn_blue");
			GameRun.Click("menu_gachaitem");
			GameRun.Click("btn_startgacha");
			GameRun.RunUntil(() => Player.FindActive("btn_closeGacha") != null, "the end of the reveal");
			lock (run.Store) Assert.Equal(0, run.Me.I("cash"));
			GameRun.Click("real_item0", "icon_view");
			string name = Player.FindActive("real_item0").transform.Find("label_name").GetComponent<UILabel>().text.Split('\n')[0];
			Assert.NotEqual(string.Empty, name);
			Assert.Equal(name, SaveLoadManager.Instance.menuMng.mng_viewwindow.label_title.text);
		}
	}

	static Shop Shop() { return SaveLoadManager.Instance.menuMng.mng_shop; }

	[Fact]
	public void TheTheatersThreeAdsEachGiveCashAndCoolDown()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// The theater that stands in the player's village from the start.
			string theater;
			lock (run.Store) theater = run.Me.Buildings.Single(b => b.Type == "movie").Index;
			GameRun.Click(theater, "tile");
			GameRun.Click("buildInfoIcon1");
			GameRun.RunUntil(() => GameRun.Text("label_time_movie").Length > 0 && Player.FindActive("btn_movie").GetComponent<BoxCollider>().enabled, "the ads ready");
			string[] ads = { "movie", "popup", "movie3" };
			for (int i = 0; i < ads.Length; i++)
			{
				GameRun.Click("btn_" + ads[i]);
				GameRun.RunUntil(() => SaveLoadManager.Instance.GetProperty("cash") == 105 + 5 * i, ads[i] + "'s cash");
			}
			Player.Frames(31);
			lock (run.Store) Assert.Equal(new[] { 115, 3 }, new[] { run.Me.I("cash"), run.Me.I("adviewcount") });
			Assert.Equal("115", GameRun.Text("label_cash"));
			Assert.Equal(new[] { "00:59", "00:29", "00:59" }, ads.Select(ad => GameRun.Text("label_time_" + ad).Substring(0, 5)).ToArray());
			Assert.All(ads, ad => Assert.False(Player.FindActive("btn_" + ad).GetComponent<BoxCollider>().enabled));
		}
	}

	[Fact]
	public void TheSeasonShopSellsForRedSocksWonInABattleCountsWhatIsLeftAndRefusesTooFew()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			User me = run.Me;
			// While the redsocks event runs, a daily stage won brings five times its seed (2) in red socks.
			MonsterTests.StartDailyStage(run, 1, 1);
			GameRun.RunUntil(() => { GameRun.PlayBattle(); return GameManager.Instance.GetGameFinish(); }, "the end of the battle");
			Assert.Equal(GameManager.RESULT_WIN, GameManager.Instance.GetWin());
			GameRun.BackToTheVillage();
			lock (run.Store) Assert.Equal(10, me.I("redsocks"));
			GameRun.Click("mainicon_seasonshop");
			GameRun.RunUntil(() => Player.FindActive("sotang") != null, "the season shop's items");
			Assert.Equal(new[] { "Sweep ticket", "5", "10 left" }, Labels("sotang"));
			GameRun.Click("sotang");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => Labels("sotang")[2] == "9 left", "the sweep ticket's purchase");
			Assert.Equal("5", GameRun.Text("label_redsocks"));
			lock (run.Store) Assert.Equal(new[] { 5, 1, 1 }, new[] { me.I("redsocks"), me.I("sotang"), me.ShopBought["season:sotang"] });

			GameRun.Click("socketsuccess");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => GameRun.Text("label_window") == "Not enough red socks.", "the refusal");
			Assert.Equal("5 left", Labels("socketsuccess")[2]);
			lock (run.Store) Assert.Equal(new[] { 5, 0 }, new[] { me.I("redsocks"), me.I("socketsuccess") });
		}
	}

	[Fact]
	public void EachPackShowsItsContentsBuyingEndsUnpaidAndAPaidLevelupPackGivesItsPresent()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			User me = run.Me;
			// The shop's package tab: the star pack's contents; bought, it ends unpaid.
			GameRun.Click("mainicon_package");
			GameRun.Click("star");
			Assert.Equal(new[] { "x300", "x1", "x2" }, Player.FindActive("root_package_info").GetComponentsInChildren<UILabel>().Where(l => l.name == "label_much").Select(l => l.text));
			GameRun.Click("btn_packinfo_buy");
			GameRun.Click("popup_window_btn_blue");
			GameRun.Click("btn_all_close");
			// The star pack's sale, with its time left; bought there, it ends unpaid too.
			GameRun.Click("obj_banjjack");
			Assert.Equal(3, Player.FindActive("root_banjjack").transform.childCount);
			Assert.Matches("^Time left (167:59:..|168:00:00)$", GameRun.Text("label_banjjack_left"));
			GameRun.Click("btn_banjjack_buy");
			GameRun.Click("popup_window_btn_blue");
			GameRun.Click("btn_banjjack_close");
			Player.Frames(30);
			lock (run.Store) Assert.Equal(new[] { string.Empty, "100", "0" }, new[] { me.S("mypacklist"), me.S("cash"), me.Mails.Count.ToString() });
			// The character packs; the monthly and level-up packs to a player who has none.
			GameRun.Click("mainicon_packchar");
			Assert.Equal("Hark\npack", GameRun.Text("label_hark"));
			GameRun.Click("btn_packchar_close");
			foreach (string pack in new[] { "mainicon_packmonth", "mainicon_packlevelup" })
			{
				GameRun.Click(pack);
				GameRun.RunUntil(() => Player.FindActive("popup_window") != null, pack + "'s answer");
				Assert.Equal("You have no monthly package.", GameRun.Text("label_window"));
				GameRun.Click("popup_window_btn_blue");
				Assert.NotNull(Player.FindActive("levelup"));
				GameRun.Click("btn_all_close");
			}

			// The level-up pack paid with the store's receipt (the shop's package tab, as the popup leads).
			PayPack(run, "levelup");
			lock (run.Store) Assert.Equal(new[] { "levelup|", "1" }, new[] { me.S("mypacklist"), me.S("havepack_levelup") });
			GameRun.Click("btn_all_close");
			GameRun.Click("mainicon_packlevelup");
			GameRun.RunUntil(() => Player.FindActive("panel_packlevel") != null, "the level-up pack's panel");
			GameObject level1 = Player.FindActive("panel_packlevel").transform.Find("scroll_packlevel/1/button").gameObject;
			Assert.True(level1.GetComponent<BoxCollider>().enabled);
			Player.Click(level1);
			GameRun.RunUntil(() => !level1.GetComponent<BoxCollider>().enabled, "the level 1 present taken");
			lock (run.Store) Assert.Equal(new[] { "cash 10", "gold 100", "food 100" }, me.Mails.Select(m => m.Kind + " " + m.Count));
		}
	}

	/// <summary>The monthly pack, paid with the store's receipt: its panel (mainicon_packmonth) sends the day's items
	/// to the mail, and the mail list tells them as the pack's day ("#monthcash#|1").</summary>
	[Fact]
	public void APaidMonthlyPacksDayComesByMailAsItsDay()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			PayPack(run, "monthcash");
			GameRun.Click("btn_all_close");
			GameRun.Click("mainicon_packmonth");
			GameRun.RunUntil(() => { lock (run.Store) return run.Me.Mails.Count == 2; }, "the day's mails");
			string mail;
			lock (run.Store) mail = run.Me.Mails[0].Id;
			GameRun.Click("mainicon_mail");
			GameRun.RunUntil(() => Player.FindActive(mail) != null, "the mail list");
			Assert.Equal("Monthly package day 1", Player.FindActive(mail).transform.Find("label_info").GetComponent<UILabel>().text);
		}
	}

	/// <summary>A pack of the shop's package tab bought and paid with the store's receipt, until its mark shows.</summary>
	static void PayPack(GameRun run, string pack)
	{
		run.Server.AcceptReceipt("order-" + pack);
		UnityEngine.Purchasing.UnityPurchasing.PayWithTestReceipt("{\"Payload\":\"{\\\"json\\\":\\\"order\\\",\\\"signature\\\":\\\"signed\\\"}\",\"TransactionID\":\"order-" + pack + "\"}");
		try
		{
			GameRun.Click("mainicon_package");
			GameRun.Click(pack);
			GameRun.Click("btn_packinfo_buy");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => Player.FindActive("obj_pack_" + pack) != null, "the pack's mark");
		}
		finally { UnityEngine.Purchasing.UnityPurchasing.PayWithTestReceipt(null); }
	}

	static string[] Labels(string row)
	{
		Transform t = Player.FindActive(row).transform;
		return new[] { "label_name", "label_input", "label_much" }.Select(l => t.Find(l).GetComponent<UILabel>().text).ToArray();
	}

	/// <summary>The options' entries that restore the store's purchases and sign in with Facebook: the
	/// billing stand-in has nothing to restore and the Java side signs nobody in, so nothing comes and
	/// nothing fails.</summary>
	[Fact]
	public void Options_RestorePurchases_AndFacebookSignIn_BringNothing()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			int cash = run.Me.I("cash");
			GameRun.Click("menu_option");
			GameRun.RunUntil(() => Player.FindActive("btn_restore") != null, "the options");
			System.IO.TextWriter console = Console.Out;
			System.IO.StringWriter log = new System.IO.StringWriter();
			Console.SetOut(log);
			try
			{
				GameRun.Click("btn_restore");
				GameRun.Click("btn_facebook");
				Player.Frames(30);
			}
			finally { Console.SetOut(console); }
			Assert.DoesNotContain("Exception", log.ToString());
			Assert.Equal(cash, run.Me.I("cash"));
			Assert.Equal(cash, SaveLoadManager.Instance.GetProperty("cash"));
		}
	}
}
