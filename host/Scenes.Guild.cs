// The start's scene table, the village's guild part: the guild's icon and its panel (UI_MENU/GUILD)
// with the guild list's row (UI/guild_list), the side menu's options with their popup (sound, coupon),
// the help pages (UI_MENU/DOGHELP), the nickname popup (UI/SETNICKNAME); and the chat window that
// the chat client (kept from Dummy on) opens.
using System;
using UnityEngine;

static partial class Scenes
{
	/// <summary>The guild, options, help and nickname parts of the village.</summary>
	static void GuildParts(MenuManager menu)
	{
		Set(menu, "mainicon_guild", Button(null, "mainicon_guild", menu.gameObject, "OpenGuild").gameObject);
		GuildPanel();
		OptionParts(menu);
		HelpPages();
		NicknamePopup();
	}

	/// <summary>The guild panel as its prefab held it: the tabs of a player without a guild (list,
	/// search, create) and of a member (info, members, search, tool), the lists the code fills with
	/// rows, each member list in its clipped scroll panel, the create form and the join request
	/// popup.</summary>
	static void GuildPanel()
	{
		GameObject prefab = Resources.Load("UI_MENU/GUILD") as GameObject;
		if (PartsMade(prefab)) return;
		Guild guild = prefab.AddComponent<Guild>();
		GameObject not = Child(prefab, "rootpanel_not");
		GameObject member = Child(prefab, "rootpanel_member");
		guild.rootpanel_not = not;
		guild.rootpanel_member = member;
		guild.notmenuOut = GuildTabs(not, prefab, "ChangeNotMenu", "menu_list", "menu_search", "menu_create");
		guild.memmenuOut = GuildTabs(member, prefab, "ChangeMemMenu", "menu_info", "menu_member", "menu_search", "menu_tool");

		guild.root_not_list = Child(not, "root_not_list");
		guild.root_not_list_subpanel = Child(guild.root_not_list, "root_not_list_subpanel", typeof(UIPanel), typeof(UIScrollView));
		guild.root_not_list_table = Child(guild.root_not_list_subpanel, "root_not_list_table", typeof(UITable));
		guild.root_search = Child(prefab, "root_search");
		guild.root_searchlist = Child(guild.root_search, "root_searchlist", typeof(UIPanel), typeof(UIScrollView));
		guild.root_search_table = Child(guild.root_searchlist, "root_search_table", typeof(UITable));

		guild.root_not_make = Child(not, "root_not_make");
		guild.create_input_guildname = Child(guild.root_not_make, "create_input_guildname", typeof(UIInput)).GetComponent<UIInput>();
		guild.create_input_guildmotto = Child(guild.root_not_make, "create_input_guildmotto", typeof(UIInput)).GetComponent<UIInput>();
		guild.create_input_guildinfo = Child(guild.root_not_make, "create_input_guildinfo", typeof(UIInput)).GetComponent<UIInput>();
		Button(guild.root_not_make, "btn_create", prefab, "GuildCreate_Create");
		// The create form's limits (each label with its arrows btn_left and btn_right), its price and its picture.
		Put(guild, "create_label_level", Arrows(guild.root_not_make, "create_label_level", prefab, "GuildCreate_LevelCur"));
		Put(guild, "create_label_boogle", Arrows(guild.root_not_make, "create_label_boogle", prefab, "GuildCreate_BoogleCur"));
		Put(guild, "create_label_join", Arrows(guild.root_not_make, "create_label_join", prefab, "GuildCreate_JoinCur"));
		Put(guild, "create_label_price", Child(guild.root_not_make, "create_label_price", typeof(UILabel)).GetComponent<UILabel>());
		Put(guild, "create_img_profile", Button(guild.root_not_make, "create_img_profile", prefab, "GuildCreate_OpenProfile").gameObject.AddComponent<UISprite>());

		// The search tab's filters and its searches by them and by name.
		Put(guild, "label_search_level", Arrows(guild.root_search, "label_search_level", prefab, "GuildSearch_LevelCur"));
		Put(guild, "label_search_boogle", Arrows(guild.root_search, "label_search_boogle", prefab, "GuildSearch_BoogleCur"));
		Button(guild.root_search, "btn_search_term", prefab, "SearchGuild_Terms");
		Put(guild, "input_search_id", Child(guild.root_search, "input_search_id", typeof(UIInput)).GetComponent<UIInput>());
		Button(guild.root_search, "btn_search_id", prefab, "SearchGuild_ID");

		guild.root_mem_info = Child(member, "root_mem_info");
		guild.root_mem_info_memlist = Child(Child(guild.root_mem_info, "scroll_mem_info", typeof(UIPanel), typeof(UIScrollView)), "root_mem_info_memlist", typeof(UIGrid));
		guild.root_mem_member = Child(member, "root_mem_member");
		guild.root_mem_memlist = Child(Child(guild.root_mem_member, "scroll_mem_member", typeof(UIPanel), typeof(UIScrollView)), "root_mem_memlist", typeof(UIGrid));
		guild.root_mem_tool = Child(member, "root_mem_tool");
		GuildInfoTab(guild, prefab);
		GuildToolTab(guild, prefab, guild.memmenuOut[3]);
		GuildPopups(guild, prefab);

		guild.popup_askguild = Child(prefab, "popup_askguild");
		guild.askjoin_input_message = Child(guild.popup_askguild, "askjoin_input_message", typeof(UIInput)).GetComponent<UIInput>();
		Button(guild.popup_askguild, "btn_askjoin", prefab, "OpenAskJoinMessage");
		Button(guild.popup_askguild, "btn_askclose", prefab, "CloseAskJoin");

		// A listed guild's row: its info panel's join button stands first, so that "click
		// <table>/btn_join" finds it before the front's.
		Transform row = (Resources.Load("UI/guild_list") as GameObject).transform;
		row.Find("Tween/guild_list_info/btn_join");
		row.Find("guild_list");
	}

	/// <summary>A member's info tab: the guild's level, exp and terms, its donation, its skills' view and the way out.</summary>
	static void GuildInfoTab(Guild guild, GameObject prefab)
	{
		foreach (string label in new[] { "myguild_label_guildlevel", "myguild_label_guildexp", "myguild_label_terms" })
			Put(guild, label, Child(guild.root_mem_info, label, typeof(UILabel)).GetComponent<UILabel>());
		Button(guild.root_mem_info, "btn_donation", prefab, "OpenDonation");
		Button(guild.root_mem_info, "btn_skillview", prefab, "OpenSkillView");
		Button(guild.root_mem_info, "btn_exit", prefab, "CallExitGuild");
	}

	/// <summary>The master's tool tab (its tab button shown to the master alone): the guild's texts, its
	/// limits and picture saved together, the members' grades and expelling, the skills and the upgrade.</summary>
	static void GuildToolTab(Guild guild, GameObject prefab, GameObject tab)
	{
		GameObject tool = guild.root_mem_tool;
		Put(guild, "ownerTool", tab);
		Put(guild, "tool_label_levellimit", Arrows(tool, "tool_label_levellimit", prefab, "GuildTool_LevelCur"));
		Put(guild, "tool_label_booglelimit", Arrows(tool, "tool_label_booglelimit", prefab, "GuildTool_BoogleCur"));
		Put(guild, "tool_label_joinlimit", Arrows(tool, "tool_label_joinlimit", prefab, "GuildTool_JoinCur"));
		foreach (string input in new[] { "tool_input_guildmotto", "tool_input_guildinfo", "tool_input_guildnotice" })
			Put(guild, input, Child(tool, input, typeof(UIInput)).GetComponent<UIInput>());
		Put(guild, "tool_img_profile", Button(tool, "tool_img_profile", prefab, "GuildTool_OpenProfile").gameObject.AddComponent<UISprite>());
		Button(tool, "btn_refresh", prefab, "GuildTool_Refresh");
		Button(tool, "btn_membergrade", prefab, "GuildTool_OpenMemberGrade");
		Button(tool, "btn_memberout", prefab, "GuildTool_OpenMemberOut");
		Button(tool, "btn_skilltool", prefab, "OpenSkillTool");
		GameObject upgrade = Button(tool, "tool_btn_upgrade", prefab, "GuildUpgrade").gameObject;
		upgrade.AddComponent<BoxCollider>();
		Put(guild, "tool_btn_upgrade", upgrade);
		foreach (string label in new[] { "tool_label_price", "tool_label_level", "tool_label_exp" })
			Put(guild, label, Child(tool, label, typeof(UILabel)).GetComponent<UILabel>());
	}

	/// <summary>The panel's popups: members' grades and expelling (the lists the code fills with a row a
	/// member, named by uid), donation, the skills (a row a skill, whose buttons the row's prefab held)
	/// and the profile pictures (named by number).</summary>
	static void GuildPopups(Guild guild, GameObject prefab)
	{
		GameObject grade = Child(prefab, "popup_membergrade");
		Put(guild, "popup_membergrade", grade);
		Put(guild, "tool_grade_list", Child(grade, "tool_grade_list"));
		Button(grade, "btn_gradeok", prefab, "ChangeMemberGrade");
		Button(grade, "btn_gradeclose", prefab, "CloseMemberGrade");

		GameObject expel = Child(prefab, "popup_memberout");
		Put(guild, "popup_memberout", expel);
		Put(guild, "tool_out_list", Child(expel, "tool_out_list"));
		Button(expel, "btn_outok", prefab, "ChangeMemberOut");
		Button(expel, "btn_outclose", prefab, "CloseMemberOut");

		GameObject donation = Child(prefab, "popup_donation");
		Put(guild, "popup_donation", donation);
		Put(guild, "member_donation_count", Child(donation, "member_donation_count", typeof(UIInput)).GetComponent<UIInput>());
		Put(guild, "label_donation_mydarksoul", Child(donation, "label_donation_mydarksoul", typeof(UILabel)).GetComponent<UILabel>());
		foreach (string step in new[] { "leftleft", "left", "right", "rightright" }) Button(donation, step, prefab, "ClickCounting");
		Button(donation, "btn_donate", prefab, "Donation");
		Button(donation, "btn_donationclose", prefab, "CloseDonation");

		GameObject skills = Child(prefab, "popup_skilltool");
		Put(guild, "popup_skilltool", skills);
		guild.root_guildskill_scroll = Child(skills, "root_guildskill_scroll").transform;
		Put(guild, "member_skill_point", Child(skills, "member_skill_point", typeof(UILabel)).GetComponent<UILabel>());
		Put(guild, "member_skill_btn_clear", Button(skills, "member_skill_btn_clear", prefab, "SkillToolClear").gameObject);
		Put(guild, "member_skill_btn_ok", Button(skills, "member_skill_btn_ok", prefab, "SkillToolCommit").gameObject);
		Button(skills, "btn_skillclose", prefab, "CloseSkillTool");
		Transform skill = (Resources.Load("UI/guildskill") as GameObject).transform;
		Sends(skill.Find("btn_up").gameObject, null, "SkillLevelUp");
		Sends(skill.Find("btn_down").gameObject, null, "SkillLevelDown");
		Sends(skill.Find("img").gameObject, null, "ViewSkillInfo");

		GameObject profile = Child(prefab, "popup_profile");
		Put(guild, "popup_profile", profile);
		GameObject list = Child(profile, "rootpanel_profilelist");
		Put(guild, "rootpanel_profilelist", list);
		for (int i = 0; i < 6; i++)
			Child(Button(list, i.ToString(), prefab, "SelectGuildProfile").gameObject.AddComponent<UISprite>().gameObject, "in", typeof(UISprite));
		Button(profile, "btn_profileok", prefab, "OKProfile");
		Button(profile, "btn_profileclose", prefab, "CloseProfile");
	}

	/// <summary>A limit's label with its arrows, btn_left and btn_right, each sending function with itself.</summary>
	static UILabel Arrows(GameObject parent, string name, GameObject target, string function)
	{
		GameObject label = Child(parent, name, typeof(UILabel));
		Button(label, "btn_left", target, function);
		Button(label, "btn_right", target, function);
		return label.GetComponent<UILabel>();
	}

	/// <summary>A prefab stays loaded from one load of the village to the next: its script and parts
	/// are made once (the script added, not grown, so that no blank stands in for the parts).</summary>
	static bool PartsMade(GameObject prefab) { return prefab.transform.childCount > 0; }

	/// <summary>Tab buttons, each sending function with itself; their sprites show the tab chosen.</summary>
	static GameObject[] GuildTabs(GameObject parent, GameObject target, string function, params string[] names)
	{
		return Array.ConvertAll(names, n => { GameObject tab = Button(parent, n, target, function).gameObject; tab.AddComponent<UISprite>(); return tab; });
	}

	/// <summary>The side menu's option button ("menu_option") opens its panel, which holds the Option
	/// script and its entries (each sending OpenMenu with its own name); the popup they open holds
	/// the sound switches and the coupon entry.</summary>
	static void OptionParts(MenuManager menu)
	{
		MainUI main = (MainUI)UnityEngine.Object.FindObjectOfType(typeof(MainUI));
		Button(main.gameObject, "menu_option", main.gameObject, "ClickOption");
		GameObject side = main.optionPanel[3];
		side.SetActive(false);
		Option option = side.AddComponent<Option>();
		option.menuMng = menu;
		Set(menu, "panel_option", side);
		foreach (string entry in new[] { "sound", "code", "review", "help", "cafe", "personal", "google_reader", "google_achieve" }) Button(side, entry, side, "OpenMenu");
		// The helper hopping in the village (the option's "help" brings it back): a touch opens the help's pages.
		Set(menu, "obj_doghelp", Sends(GameObject.Find("obj_doghelp"), menu.gameObject, "OpenDogHelp_Info").gameObject);

		option.panel_back = Root("option_popup");
		option.panel_back.SetActive(false);
		option.optionTitle = Child(option.panel_back, "optionTitle", typeof(UILabel)).GetComponent<UILabel>();
		Button(option.panel_back, "btn_option_close", side, "Close");
		option.panel_sound = Child(option.panel_back, "panel_sound");
		option.panel_sound.SetActive(false);
		option.sound_bgm = Button(option.panel_sound, "sound_bgm", side, "ClickBGM").gameObject;
		option.sound_bgm.AddComponent<UISprite>();
		option.sound_effect = Button(option.panel_sound, "sound_effect", side, "ClickEffect").gameObject;
		option.sound_effect.AddComponent<UISprite>();
		option.panel_coupon = Child(option.panel_back, "panel_coupon");
		option.panel_coupon.SetActive(false);
		option.input_coupon_code = Child(option.panel_coupon, "input_coupon_code", typeof(UIInput)).GetComponent<UIInput>();
		option.label_coupon_result = Child(option.panel_coupon, "label_coupon_result", typeof(UILabel)).GetComponent<UILabel>();
		Button(option.panel_coupon, "btn_coupon", side, "BringCoupon");
		option.panel_personal = Child(option.panel_back, "panel_personal");
		option.panel_personal.SetActive(false);
		// The side menu's sixth tab ("menu_googleoption") and its panel: the leaderboard's and the achievements' entries.
		main.optionPanel[5] = Child(main.gameObject, "panel_googleoption");
		main.optionPanel[5].SetActive(false);
		Button(main.gameObject, "menu_googleoption", main.gameObject, "ClickOption");
		foreach (string entry in new[] { "google_reader", "google_achieve" }) Button(main.optionPanel[5], entry, side, "OpenMenu");
		QuestionsForm(side);
	}

	/// <summary>The questions form (QnA), a village popup hidden until the option panel's "qna" shows it and sends
	/// it Init: its type box ("title" opens and shuts the three types "bot0".."bot2", each choosing its own), the
	/// question ("label_info"), "btn_send" (SendQA) and "btn_close".</summary>
	static void QuestionsForm(GameObject side)
	{
		GameObject form = Root("popup_qna");
		form.SetActive(false);
		QnA qna = form.AddComponent<QnA>();
		qna.titleComboLabel = Child(Button(form, "title", form, "ClickCombobox").gameObject, "label_title", typeof(UILabel)).GetComponent<UILabel>();
		qna.combobox = new GameObject[3];
		qna.combolabel = new UILabel[3];
		for (int i = 0; i < 3; i++)
		{
			qna.combobox[i] = Button(form, "bot" + i, form, "ClickCombobox").gameObject;
			qna.combolabel[i] = Child(qna.combobox[i], "label_bot", typeof(UILabel)).GetComponent<UILabel>();
		}
		qna.label_info = Child(form, "label_info", typeof(UIInput)).GetComponent<UIInput>();
		Button(form, "btn_send", form, "SendQA");
		Button(form, "btn_close", form, "Close");
		Sends(Child(side, "qna", typeof(UIButtonActivate)), form, "Init").GetComponent<UIButtonActivate>().target = form;
	}

	/// <summary>The help panel: its choice (the pages, or the helper's farewell), the pages' list
	/// that the code fills with a row a page (named by its index) and the page's text.</summary>
	static void HelpPages()
	{
		GameObject prefab = Resources.Load("UI_MENU/DOGHELP") as GameObject;
		if (PartsMade(prefab)) return;
		DogHelp help = prefab.AddComponent<DogHelp>();
		help.panel_select = Child(prefab, "panel_select");
		Button(help.panel_select, "btn_help", prefab, "OpenHelp");
		Button(help.panel_select, "btn_closetuto", prefab, "OpenCloseTutorial");
		help.panel_help = Child(prefab, "panel_help");
		help.leftscroll = Child(help.panel_help, "leftscroll", typeof(UIPanel), typeof(UIScrollView)).GetComponent<UIScrollView>();
		GameObject right = Child(help.panel_help, "rightscroll", typeof(UIPanel), typeof(UIScrollView));
		help.rightscroll = right.GetComponent<UIScrollView>();
		help.label_right = Child(right, "label_right", typeof(UILabel), typeof(BoxCollider)).GetComponent<UILabel>();
		Button(prefab, "btn_doghelp_close", prefab, "Close");
	}

	/// <summary>The nickname popup: the name's input, the line telling what is wrong, the button that checks it.</summary>
	static void NicknamePopup()
	{
		GameObject prefab = Resources.Load("UI/SETNICKNAME") as GameObject;
		if (PartsMade(prefab)) return;
		SettingNickname nick = prefab.AddComponent<SettingNickname>();
		nick.inputname = Child(prefab, "inputname", typeof(UIInput)).GetComponent<UIInput>();
		nick.label_info = Child(prefab, "label_info", typeof(UILabel)).GetComponent<UILabel>();
		Button(prefab, "btn_setnick", prefab, "CheckNickname");
	}

	/// <summary>The chat client's window: the icon that opens it (shown from the first load on), the channel buttons (world, guild),
	/// the lines, the input and the send button; hidden until opened.</summary>
	static void ChatWindow(GameObject client)
	{
		Client chat = client.GetComponent<Client>();
		chat.game_chat_icon = Button(client, "game_chat_icon", client, "OpenChat").gameObject;
		chat.game_chat_icon.SetActive(false);
		chat.ChatPanel = Child(client, "ChatPanel");
		chat.ChatPanel.SetActive(false);
		Button(chat.ChatPanel, "btn_world", client, "ClickWorld");
		Button(chat.ChatPanel, "btn_guild", client, "ClickGuild");
		chat.label_chat = Child(chat.ChatPanel, "label_chat", typeof(UILabel)).GetComponent<UILabel>();
		chat.input_chat = Child(chat.ChatPanel, "input_chat", typeof(UIInput)).GetComponent<UIInput>();
		Button(chat.ChatPanel, "btn_send", client, "SendChat");
		Button(chat.ChatPanel, "btn_chatclose", client, "Close");
		// The guild master's answer to a request to join that came in on the guild's channel.
		chat.label_join = Child(chat.ChatPanel, "label_join", typeof(UILabel)).GetComponent<UILabel>();
		Button(chat.ChatPanel, "btn_joinok", client, "AcceptJoin");
		Button(chat.ChatPanel, "btn_joinno", client, "RefuseJoin");
		// A member's ask for support soldiers, and a button a soldier kind to send one of them.
		Button(chat.ChatPanel, "btn_asksolidier", client, "AskSolidier");
		chat.label_solidier = Child(chat.ChatPanel, "label_solidier", typeof(UILabel)).GetComponent<UILabel>();
		foreach (string kind in new[] { "shieldelemental", "goblinwarrior", "skeletonarcher", "goblinbig", "gabbywarrior", "goblinmagic", "mummybig", "reapermagic" })
			Button(chat.ChatPanel, "support_" + kind, client, "SupportSolidier");
	}
}
