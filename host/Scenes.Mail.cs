// The start's scene table, the village's mail, missions and events: the icons that open them and what
// their UI_MENU prefabs held that the code needs.
using UnityEngine;

static partial class Scenes
{
	static readonly string[] MailTabs = { "back_time", "back_gold", "back_food", "back_clover", "back_cash", "back_other" };

	static void MailAndEvents(MenuManager menu)
	{
		MailPanel(menu);
		Events(menu);
		Missions(menu);
		MainMissions(menu);
	}

	/// <summary>MainUI's side menu buttons of the daily and support missions ("menu_dailymission",
	/// "menu_supportmission"), their panels (hidden until opened; the rows fill root_dailymission and
	/// the support panel itself, named after their mission) and the mission popup with its claim
	/// button ("btn_bring", whose function the code sets) and "btn_missionclose".</summary>
	static void Missions(MenuManager menu)
	{
		MainUI ui = (MainUI)UnityEngine.Object.FindObjectOfType(typeof(MainUI));
		string[] kinds = { "dailymission", "supportmission" };
		for (int i = 0; i < kinds.Length; i++)
		{
			ui.optionPanel[i] = Child(ui.gameObject, "panel_" + kinds[i]);
			ui.optionPanel[i].SetActive(false);
			Set(menu, "mainicon_" + kinds[i], Button(ui.gameObject, "menu_" + kinds[i], ui.gameObject, "ClickOption").gameObject);
		}
		ui.root_dailymission = Child(ui.optionPanel[0], "root_dailymission", typeof(UIScrollView));
		ui.popup_mission = Child(ui.gameObject, "popup_mission");
		ui.popup_mission.SetActive(false);
		ui.btn_bring = Button(ui.popup_mission, "btn_bring", ui.gameObject, null).gameObject.AddComponent<UISprite>();
		ui.btn_bring.gameObject.AddComponent<BoxCollider>();
		Button(ui.popup_mission, "btn_missionclose", ui.gameObject, "MissionClose");
	}

	/// <summary>The attendance icon ("mainicon_attend", UI_MENU/ATTEND: its four week gifts "week1..4"
	/// under root_attend, each claiming its week), the new event's icon (obj_newattend, UI_MENU/ATTEND_NEWEVENT: the days under its scroll view)
	/// and the banners' pull tab (MainEvent's btn_down, which the code turns between ClickDown and
	/// ClickUp) with the arrows between the banners ("btn_eventleft", "btn_eventright").</summary>
	static void Events(MenuManager menu)
	{
		Button(null, "mainicon_attend", menu.gameObject, "OpenEvent");
		GameObject attend = Resources.Load("UI_MENU/ATTEND") as GameObject;
		EventPage page = attend.GetComponent<EventPage>();
		page.root_attend = attend.transform.Find("root_attend").gameObject;
		for (int i = 1; i <= 4; i++)
		{
			UIButtonMessage week = page.root_attend.transform.Find("week" + i).GetComponent<UIButtonMessage>();
			week.target = attend;
			week.functionName = "ClickWeek";
		}
		GameObject newevent = Resources.Load("UI_MENU/ATTEND_NEWEVENT") as GameObject;
		newevent.GetComponent<Attend_NewEvent>().scrollview = newevent.transform.Find("scrollview").GetComponent<UIScrollView>();
		Set(menu, "obj_newattend", Button(null, "obj_newattend", menu.gameObject, "OpenNewEvent").gameObject);
		MainEvent banners = (MainEvent)UnityEngine.Object.FindObjectOfType(typeof(MainEvent));
		banners.btn_down = Button(banners.gameObject, "btn_down", banners.gameObject, "ClickDown");
		Button(banners.gameObject, "btn_eventleft", banners.gameObject, "ClickLeft");
		Button(banners.gameObject, "btn_eventright", banners.gameObject, "ClickRight");
	}

	/// <summary>The mail icon ("mainicon_mail") and UI_MENU/MAIL: its six tabs (the sprites the code
	/// marks, named as the tab each sends), select all ("btn_selectall"), take the selected
	/// ("btn_bringgift"), the date order ("btn_dateorder"), the list again ("btn_refresh"), the delete of
	/// the mail last touched ("btn_maildelete"), the row root and the ten cards of a ticket's reveal; a row (UI/mailitem,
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
		// The date order's button (turns the rows newest or oldest first), the list fetched again, and
		// the delete of the mail last touched.
		Button(panel, "btn_dateorder", panel, "ClickDateOrder");
		Button(panel, "btn_refresh", panel, "NowMailCheck");
		Button(panel, "btn_maildelete", panel, "DeleteMail_Popup");
		mail.root_mail = Child(panel, "root_mail", typeof(UIScrollView)).transform;
		Elements(mail, "item_realobj", 10);
		Elements(mail, "item_gachaani", 10);
		// The reveal (popup_gacha) holds the cards: a touch turns one over (ClickGachaCard reads its index after the
		// name's first ten letters, gachacard_N), and its close.
		Put(mail, "popup_gacha", Child(panel, "popup_gacha"));
		for (int i = 0; i < 10; i++)
		{
			mail.item_gachaani[i].name = "gachacard_" + i;
			mail.item_gachaani[i].transform.SetParent(mail.popup_gacha.transform, false);
			mail.item_realobj[i].transform.SetParent(mail.popup_gacha.transform, false);
			Sends(mail.item_gachaani[i].gameObject, panel, "ClickGachaCard");
		}
		Put(mail, "gacha_closebtn", Button(mail.popup_gacha, "btn_gachaclose", panel, "CloseGachaPopup").gameObject);
		GameObject row = Resources.Load("UI/mailitem") as GameObject;
		row.transform.Find("back_check").GetComponent<UIButtonMessage>().functionName = "ClickCheckMail";
		row.transform.Find("icon").GetComponent<UIButtonMessage>().functionName = "ViewMailItem";
		row.transform.Find("in_check").gameObject.SetActive(false);
	}
}
