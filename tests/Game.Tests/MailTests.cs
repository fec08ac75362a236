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
}
