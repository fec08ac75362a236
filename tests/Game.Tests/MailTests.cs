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
	static User Me(GameRun run) { return run.Store.State.Users[DataBase.Instance.uid]; }

	static string Label(string parent, string name)
	{
		return Player.FindActive(parent).GetComponentsInChildren<UILabel>(true).First(l => l.name == name).text;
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
				gold = run.Store.AddMail(Me(run), "#gmpresent1#", "gold", 200).Id;
				food = run.Store.AddMail(Me(run), "#gmpresent1#", "food", 100).Id;
				cash = run.Store.AddMail(Me(run), "#gmpresent1#", "cash", 10).Id;
				more = run.Store.AddMail(Me(run), "#gmpresent1#", "gold", 14).Id;
			}

			GameRun.Click("mainicon_mail");
			GameRun.RunUntil(() => Player.FindActive(more) != null, "the mail list");
			Assert.Equal("x200", Label(gold, "label_count"));
			Assert.Equal("4", SaveLoadManager.Instance.menuMng.label_mailcount.text);

			// Nothing selected: taking does nothing.
			GameRun.Click("btn_bringgift");
			Player.Frames(10);
			lock (run.Store) Assert.Equal(4, Me(run).Mails.Count);

			// One taken: its icon tells the gift, its check selects it, the take button brings it.
			Player.Click(Player.FindActive(gold).transform.Find("icon").gameObject);
			Assert.Equal(Language.Instance.GetText(1601), SaveLoadManager.Instance.menuMng.label_window.text);
			Player.Click(Player.FindActive(gold).transform.Find("back_check").gameObject);
			Assert.True(Player.FindActive(gold).transform.Find("in_check").gameObject.activeSelf);
			GameRun.Click("btn_bringgift");
			GameRun.RunUntil(() => Player.FindActive(gold) == null, "the mail taken");
			Assert.Equal("5,200", SaveLoadManager.Instance.menuMng.label_gold.text);
			lock (run.Store) Assert.Equal(5200, Me(run).I("gold"));

			// One deleted, after its confirm.
			Player.Click(Player.FindActive(food).transform.Find("btn_delete").gameObject);
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => Player.FindActive(food) == null, "the mail deleted");
			lock (run.Store) Assert.DoesNotContain(Me(run).Mails, m => m.Id == food);

			// All the rest taken at once.
			GameRun.Click("btn_selectall");
			GameRun.Click("btn_bringgift");
			GameRun.RunUntil(() => Player.FindActive(cash) == null && Player.FindActive(more) == null, "all taken");
			Assert.Equal("5,214", SaveLoadManager.Instance.menuMng.label_gold.text);
			lock (run.Store) { Assert.Empty(Me(run).Mails); Assert.Equal(110, Me(run).I("cash")); Assert.Equal(5000, Me(run).I("food")); }
		}
	}

	[Fact]
	public void AttendanceWeekReachedClaimedNotYetAndAlready()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// Six days attended, the last one yesterday: today's login is the seventh.
			lock (run.Store) { Me(run).Set("attendcount", 6); Me(run).Set("lastlogin", System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd")); }
			run.ReloadVillageAtLevel(1, "mainicon_attend");
			MenuManager menu = SaveLoadManager.Instance.menuMng;

			GameRun.Click("mainicon_attend");
			Assert.Equal("7", Label("main_day_7", "label_day"));
			Assert.True(Player.FindActive("main_day_7").transform.Find("img_complete").GetComponent<UISprite>().enabled);
			Assert.Equal(string.Empty, Label("week1", "label_text"));
			Assert.Equal(Language.Instance.GetText(103), Label("week2", "label_text"));

			GameRun.Click("week2");
			GameRun.RunUntil(() => menu.label_window.text == Language.Instance.GetText(120), "not yet");
			GameRun.Click("week1");
			GameRun.RunUntil(() => Label("week1", "label_text") == Language.Instance.GetText(104), "the week's present");
			lock (run.Store) { Assert.Equal(2, Me(run).I("attend_week1")); Assert.Contains(Me(run).Mails, m => m.Tag == "#attend#" && m.Kind == "cash"); }
			Assert.Equal("1", menu.label_mailcount.text);
			GameRun.Click("week1");
			GameRun.RunUntil(() => menu.label_window.text == Language.Instance.GetText(304), "already");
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
}
