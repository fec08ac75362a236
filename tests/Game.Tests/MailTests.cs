using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Mail, missions and events, through the game's own scripts as the start joins them: the village's
/// icons, the panels' buttons, the result in the top bar and on the server.
/// </summary>
public class MailTests
{

	static string Label(string parent, string name)
	{
		return Player.FindActive(parent)?.GetComponentsInChildren<UILabel>(true).FirstOrDefault(l => l.name == name)?.text;
	}

	[Fact]
	public void MailListedTakenOneDeletedOneAndAllTaken()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Presents from the team (what only the operators send).
			string gold, food, cash, more;
			lock (run.Store)
			{
				gold = run.Store.AddMail(run.Me, "#gmpresent1#", "gold", 200).Id;
				food = run.Store.AddMail(run.Me, "#gmpresent1#", "food", 100).Id;
				cash = run.Store.AddMail(run.Me, "#gmpresent1#", "cash", 10).Id;
				more = run.Store.AddMail(run.Me, "#gmpresent1#", "gold", 14).Id;
			}

			GameRun.Click("mainicon_mail");
			GameRun.RunUntil(() => Player.FindActive(more) != null, "the mail list");
			Assert.Equal("x200", Label(gold, "label_count"));
			Assert.Equal("4", SaveLoadManager.Instance.menuMng.label_mailcount.text);

			// Nothing selected: taking does nothing.
			GameRun.Click("btn_bringgift");
			Player.Frames(10);
			lock (run.Store) Assert.Equal(4, run.Me.Mails.Count);

			// One taken: its icon tells the gift, its check selects it, the take button brings it.
			Player.Click(Player.FindActive(gold).transform.Find("icon").gameObject);
			Assert.Equal(Language.Instance.GetText(1601), SaveLoadManager.Instance.menuMng.label_window.text);
			Player.Click(Player.FindActive(gold).transform.Find("back_check").gameObject);
			Assert.True(Player.FindActive(gold).transform.Find("in_check").gameObject.activeSelf);
			GameRun.Click("btn_bringgift");
			GameRun.RunUntil(() => Player.FindActive(gold) == null, "the mail taken");
			Assert.Equal("5,200", SaveLoadManager.Instance.menuMng.label_gold.text);
			lock (run.Store) Assert.Equal(5200, run.Me.I("gold"));

			// One deleted, after its confirm.
			Player.Click(Player.FindActive(food).transform.Find("btn_delete").gameObject);
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => Player.FindActive(food) == null, "the mail deleted");
			lock (run.Store) Assert.DoesNotContain(run.Me.Mails, m => m.Id == food);

			// All the rest taken at once.
			GameRun.Click("btn_selectall");
			GameRun.Click("btn_bringgift");
			GameRun.RunUntil(() => Player.FindActive(cash) == null && Player.FindActive(more) == null, "all taken");
			Assert.Equal("5,214", SaveLoadManager.Instance.menuMng.label_gold.text);
			lock (run.Store) { Assert.Empty(run.Me.Mails); Assert.Equal(110, run.Me.I("cash")); Assert.Equal(5000, run.Me.I("food")); }
		}
	}

	[Fact]
	public void MailOrderedByDateFetchedAgainAndTheTouchedOneDeleted()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Presents from the team, one sent yesterday.
			string old, recent, later;
			lock (run.Store)
			{
				GameServerStandIn.Mail first = run.Store.AddMail(run.Me, "#gmpresent1#", "gold", 200);
				first.Date = Store.T(System.DateTime.Now.AddDays(-1));
				old = first.Id;
				recent = run.Store.AddMail(run.Me, "#gmpresent1#", "food", 100).Id;
			}
			GameRun.Click("mainicon_mail");
			GameRun.RunUntil(() => Player.FindActive(old) != null && Player.FindActive(recent) != null, "the mail list");
			System.Func<string, float> Y = id => Player.FindActive(id).transform.localPosition.y;

			// Newest first, then the date order turns it round, and back.
			Assert.True(Y(recent) > Y(old));
			GameRun.Click("btn_dateorder");
			Assert.True(Y(old) > Y(recent));
			GameRun.Click("btn_dateorder");
			Assert.True(Y(recent) > Y(old));

			// A mail that came while the list was open shows once it is fetched again.
			lock (run.Store) later = run.Store.AddMail(run.Me, "#gmpresent1#", "cash", 10).Id;
			Player.Frames(5);
			Assert.Null(Player.FindActive(later));
			GameRun.Click("btn_refresh");
			GameRun.RunUntil(() => Player.FindActive(later) != null, "the list fetched again");

			// The delete takes the mail last touched, after its confirm.
			Player.Click(Player.FindActive(old).transform.Find("back_check").gameObject);
			GameRun.Click("btn_maildelete");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => Player.FindActive(old) == null, "the mail deleted");
			lock (run.Store) Assert.Equal(new[] { recent, later }, run.Me.Mails.Select(m => m.Id));
		}
	}

	[Fact]
	public void AttendanceDaysPresentComesOnTheDaysStart_WeekReachedClaimedAndLocked()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Six days attended, the last one yesterday: today's login is the seventh.
			lock (run.Store) { run.Me.Set("attendcount", 6); run.Me.Set("lastlogin", System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd")); }
			run.ReloadVillageAtLevel(1, "mainicon_attend");
			MenuManager menu = SaveLoadManager.Instance.menuMng;
			// The day's start opens the attendance and the new event's pages by itself; the seventh day's
			// present (10 clovers) and the new event's first (a rune ticket) are in the mail.
			Assert.Equal("Clover", Label("main_day_7", "label_name"));
			Assert.Equal(Language.Instance.GetText(104), Label("ATTEND_NEWEVENT(Clone)", "label_btn"));
			string day;
			lock (run.Store) { day = run.Me.Mails.Single(m => m.Tag == "#attend#" && m.Kind == "clover" && m.Count == 10).Id; Assert.Contains(run.Me.Mails, m => m.Tag == "#event#" && m.Kind == "runecash"); }
			GameRun.Click("mainicon_mail");
			GameRun.RunUntil(() => Player.FindActive(day) != null, "the mail list");
			Player.Click(Player.FindActive(day).transform.Find("back_check").gameObject);
			GameRun.Click("btn_bringgift");
			GameRun.RunUntil(() => Player.FindActive(day) == null, "the day's present taken");
			lock (run.Store) Assert.Equal(40, run.Me.I("clover"));
			Assert.Equal("Menu", Player.SceneName);
			GameRun.Click("mainicon_attend");
			Assert.Equal("7", Label("main_day_7", "label_day"));
			Assert.True(Player.FindActive("main_day_7").transform.Find("img_complete").GetComponent<UISprite>().enabled);
			Assert.Equal(string.Empty, Label("week1", "label_text"));
			Assert.Equal(Language.Instance.GetText(103), Label("week2", "label_text"));

			// A week not reached takes no touch (its collider is off).
			Assert.True(Player.Locked(Player.FindActive("week2")));
			GameRun.Click("week1");
			GameRun.RunUntil(() => Label("week1", "label_text") == Language.Instance.GetText(104), "the week's present");
			lock (run.Store) { Assert.Equal(2, run.Me.I("attend_week1")); Assert.Contains(run.Me.Mails, m => m.Tag == "#attend#" && m.Kind == "cash"); }
			// The week's present beside the new event's rune ticket.
			Assert.Equal("2", menu.label_mailcount.text);
			// Claimed, it takes no touch either.
			Assert.True(Player.Locked(Player.FindActive("week1")));
		}
	}

	[Fact]
	public void NewEventAndBannersShowFromTheirIcons()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.Click("obj_newattend");
			Assert.Equal("x1", Label("ATTEND_NEWEVENT(Clone)", "label_much"));

			MainEvent banners = SaveLoadManager.Instance.menuMng.mainEvent;
			GameRun.Click("btn_down");
			GameRun.RunUntil(() => banners.updownState == "open", "the banners down");
			Assert.Equal(360f, banners.transform.localPosition.y);
			// One banner of the event table's two shows; the arrow shows the other.
			GameObject shown = banners.transform.Find("0").gameObject.activeSelf ? banners.transform.Find("0").gameObject : banners.transform.Find("1").gameObject;
			Assert.True(shown.activeSelf);
			GameRun.Click("btn_eventright");
			Assert.False(shown.activeSelf);
			GameRun.Click("btn_down");
			GameRun.RunUntil(() => banners.updownState == "close", "the banners up");
		}
	}

	/// <summary>An unfinished mission's popup: its claim button is off and sends nothing.</summary>
	static void Refused(MainUI ui, string panel, string row, System.Func<int> claimed)
	{
		GameRun.Click(panel, row);
		Assert.False(ui.btn_bring.GetComponent<BoxCollider>().enabled);
		GameRun.Click("btn_bring");
		Player.Frames(10);
		Assert.Equal(0, claimed());
		GameRun.Click("btn_missionclose");
	}

	[Fact]
	public void MissionFinishedByAnUpgradeClaimedUnfinishedRefused()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			MainUI ui = SaveLoadManager.Instance.menuMng.mainUimng;
			// The day's mission of an upgrade: the gold mine's upgrade paid.
			string mine = SaveLoadManager.Instance.buildingList.Keys.First(k => k.StartsWith("goldmine_")).Split('_')[1];
			GameRun.Click(mine, "tile");
			GameRun.Click("buildInfoIcon2");
			GameRun.Click("btn_upgrade_blue");
			GameRun.RunUntil(() => { lock (run.Store) return run.Me.DailyMissions.TryGetValue("dm_build", out int[] m) && m[0] == 1; }, "the upgrade");
			// Its answer back (till then the loading cover takes the touches): the side menu drops the selection its callback refreshes.
			GameRun.RunUntil(() => SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("goldmine_" + mine), "the upgrade's answer");

			GameRun.Click("menu_dailymission");
			GameRun.RunUntil(() => Label("dm_build", "label_value") == "Buildings upgraded: 1 / 1", "the day's missions");
			Refused(ui, "panel_dailymission", "dm_stage", () => { lock (run.Store) return run.Me.DailyMissions["dm_stage"][1]; });
			// Finished: claimed, its reward by mail.
			GameRun.Click("panel_dailymission", "dm_build");
			Assert.True(ui.btn_bring.GetComponent<BoxCollider>().enabled);
			GameRun.Click("btn_bring");
			GameRun.RunUntil(() => SaveLoadManager.Instance.dailymissionInven["dm_build"].success == 1 && Player.FindActive("popup_mission") == null, "the claim");
			lock (run.Store) Assert.Contains(run.Me.Mails, m => m.Tag == "#dailymission#" && m.Count == 300);

			// The support missions, none hunted yet.
			GameRun.Click("menu_supportmission");
			GameRun.RunUntil(() => Label("panel_supportmission", "label_value") == "Defeat Goblin warrior: 0 / 1", "the support missions");
			Refused(ui, "panel_supportmission", "0", () => { lock (run.Store) return run.Me.SupportMissions["0"][1]; });
		}
	}
}
