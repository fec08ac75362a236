// The start's scene table, the village's mail, missions and events: the icons that open them and what
// their UI_MENU prefabs held that the code needs.
using UnityEngine;

static partial class Scenes
{
	static readonly string[] MailTabs = { "back_time", "back_gold", "back_food", "back_clover", "back_cash", "back_other" };

	static void MailAndEvents(MenuManager menu)
	{
		MailPanel(menu);
	}

	/// <summary>The mail icon ("mainicon_mail") and UI_MENU/MAIL: its six tabs (the sprites the code
	/// marks, named as the tab each sends), select all ("btn_selectall"), take the selected
	/// ("btn_bringgift"), the row root and the ten cards of a ticket's reveal; a row (UI/mailitem,
	/// named after the mail's id) holds "back_check" that selects it, "icon" that tells its gift, and
	/// "btn_delete", with its check mark hidden.</summary>
	static void MailPanel(MenuManager menu)
	{
		Button(null, "mainicon_mail", menu.gameObject, "OpenMail");
		GameObject panel = Resources.Load("UI_MENU/MAIL") as GameObject;
		Mail mail = panel.GetComponent<Mail>();
		if (mail.selectback != null && mail.selectback.Length == MailTabs.Length) return;
		UISprite[] tabs = new UISprite[MailTabs.Length];
		for (int i = 0; i < tabs.Length; i++)
			tabs[i] = Button(panel, MailTabs[i], panel, "ClickSortMenu").gameObject.AddComponent<UISprite>();
		mail.selectback = tabs;
		Button(panel, "btn_selectall", panel, "SelectAll");
		Button(panel, "btn_bringgift", panel, "BringAllGift");
		Button(panel, "btn_close", panel, "Close");
		mail.root_mail = Child(panel, "root_mail", typeof(UIScrollView)).transform;
		Elements(mail, "item_realobj", 10);
		Elements(mail, "item_gachaani", 10);
		GameObject row = Resources.Load("UI/mailitem") as GameObject;
		row.transform.Find("back_check").GetComponent<UIButtonMessage>().functionName = "ClickCheckMail";
		row.transform.Find("icon").GetComponent<UIButtonMessage>().functionName = "ViewMailItem";
		row.transform.Find("in_check").gameObject.SetActive(false);
	}
}
