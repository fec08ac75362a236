// The start's scene table, the village's menus and panels: the options' other switches, the top bar's
// maximums, the achievements icon, the message popup's close button, the stage line's close and the
// stage panel's other buttons (the stages beside it, its monsters and rewards, its story again, the
// potions and the barracks), and the boards of the stage panel and the info window.
using UnityEngine;

static partial class Scenes
{
	static void Panels(MenuManager menu)
	{
		OptionSwitches(menu.panel_option.GetComponent<Option>());
		// A tap on the gold, food or exp bar shows its maximum for two seconds, over the bar.
		foreach (string[] bar in new[] { new[] { "gold", "gold", "OpenMaxGold" }, new[] { "food", "food", "OpenMaxFood" }, new[] { "charexp", "exp", "OpenMaxExp" } })
		{
			GameObject slider = Button(null, "slider_" + bar[0], menu.gameObject, bar[2]).gameObject;
			Set(menu, "slider_" + bar[0], slider.AddComponent<UISlider>());
			GameObject back = Child(slider, "backmax_" + bar[1]);
			back.SetActive(false);
			Set(menu, "backmax_" + bar[1], back);
			Set(menu, "label_max" + bar[1], Child(back, "label_max" + bar[1], typeof(UILabel)).GetComponent<UILabel>());
		}
		// The village's achievements icon (nobody signs in, so it says so).
		Button(null, "mainicon_achievement", menu.gameObject, "OpenAchevementBoard");
		// The rewards' popup (an AI battle's, the time online's), hidden until a reward shows it, its labels
		// (the reward, the mail's note) and its close.
		GameObject result = Root("popup_result", typeof(ResultPopup));
		result.SetActive(false);
		Set(menu, "popup_result", result);
		Button(result, "btn_resultclose", result, "Close");
		foreach (string label in new[] { "label_info", "label_mail" }) Put(result.GetComponent<ResultPopup>(), label, Child(result, label, typeof(UILabel)).GetComponent<UILabel>());
		// The message popup's close button.
		Button(menu.popup_window, "popup_window_btn_close", menu.gameObject, "ClosePopupWindow");
		// The stage line's close button, which moves to the open theme's line.
		tk2dUIItem line = Root("stagebtn", typeof(tk2dUIItem)).GetComponent<tk2dUIItem>();
		Set(menu, "stagebtn", line.transform);
		line.sendMessageTarget = menu.gameObject;
		line.SendMessageOnClickMethodName = "CloseLine";
		StagePanel(menu, menu.panel_stageinfo.GetComponent<StageInfo>());
	}

	/// <summary>The sound popup's other switches, stored as the music's are: the push messages and the
	/// vibration (their knobs), the barracks' message, the hero's and the soldiers' auto (their ticks).</summary>
	static void OptionSwitches(Option option)
	{
		option.sound_push = Button(option.panel_sound, "sound_push", option.gameObject, "ClickPush").gameObject;
		option.sound_push.AddComponent<UISprite>();
		option.sound_vibe = Button(option.panel_sound, "sound_vibe", option.gameObject, "ClickViberate").gameObject;
		option.sound_vibe.AddComponent<UISprite>();
		foreach (string[] check in new[] { new[] { "barracks", "ClickBarracks" }, new[] { "charauto", "ClickCharAuto" }, new[] { "solauto", "ClickSolAuto" } })
			Set(option, "check_" + check[0], Child(Button(option.panel_sound, "btn_" + check[0], option.gameObject, check[1]).gameObject, "check_" + check[0]));
	}

	/// <summary>The stage panel's arrows to the stage before and after ("btn_left", "btn_right"), its story
	/// button ("btn_story"), the potions' and the barracks' buttons, its monster and reward rows (each
	/// named after what it shows) and the info window they open, with its title and close button.</summary>
	static void StagePanel(MenuManager menu, StageInfo stage)
	{
		foreach (string arrow in new[] { "btn_left", "btn_right" }) Set(stage, arrow, Button(stage.root_info, arrow, stage.gameObject, "StageMove").gameObject);
		Set(stage, "label_title", Child(stage.root_info, "label_title", typeof(UILabel)).GetComponent<UILabel>());
		Set(stage, "btn_story", Button(stage.root_info, "btn_story", stage.gameObject, "OpenStory").gameObject);
		Button(stage.root_info, "btn_changepotion", menu.gameObject, "OpenChangePotion");
		Button(stage.root_info, "btn_changebarracks", menu.gameObject, "OpenChangeBarracks");
		(Resources.Load("UI/stageinfo_enemy") as GameObject).GetComponent<UIButtonMessage>().functionName = "OpenMonsterInfo";
		(Resources.Load("UI/stageinfo_reward") as GameObject).GetComponent<UIButtonMessage>().functionName = "OpenItemInfo";
		ViewWindow view = menu.panel_viewWindow.GetComponent<ViewWindow>();
		Set(view, "btn_close", Button(view.gameObject, "btn_close", view.gameObject, "Close"));
		// The boards: the stage's ("btn_bbs" in its view) and the info window's ("icon_bbs", shown for a hero, pet or soldier).
		Button(stage.root_info, "btn_bbs", stage.gameObject, "OpenBBS");
		// Its close ("btn_close"): from the board back to the stage's view, else the panel shut.
		Button(stage.gameObject, "btn_close", stage.gameObject, "Close");
		Put(stage, "root_bbsscroll", Board(stage, "root_bbsscroll").transform);
		Put(view, "icon_bbs", Button(view.gameObject, "icon_bbs", view.gameObject, "OpenBBS").gameObject);
		Put(view, "root_in_bbsscroll", Board(view, "root_in_bbsscroll"));
		// A comment's row: its like and dislike ("icon_good", "icon_bad") and the writer's delete ("btn_delete").
		GameObject row = Resources.Load("UI/bbsitem") as GameObject;
		foreach (string button in new[] { "icon_good", "icon_bad", "btn_delete" }) row.transform.Find(button).GetComponent<UIButtonMessage>().functionName = button == "btn_delete" ? "DeleteBBS" : "CommandBBS";
	}

	/// <summary>A board of the panel of that script: its root (hidden until opened), the comment's input
	/// ("bbs_input") and its "btn_write", and the root that the comments' rows fill (a real object: the code
	/// looks rows up by name).</summary>
	static GameObject Board(Component script, string rows)
	{
		GameObject board = Child(script.gameObject, "root_bbs", typeof(UIPanel), typeof(TweenPosition), typeof(TweenScale));
		board.SetActive(false);
		Put(script, "root_bbs", board);
		Put(script, "bbs_input", Child(board, "bbs_input", typeof(UIInput)).GetComponent<UIInput>());
		Button(board, "btn_write", script.gameObject, "WriteBBS");
		return Child(board, rows, typeof(UIPanel), typeof(UIScrollView));
	}
}
