// The start's scene table, the village's main missions: the icon that opens them and what their
// panel (MenuManager's panel_mainmission) held that the code needs.
using UnityEngine;

static partial class Scenes
{
	/// <summary>The main missions' icon ("mainicon_mainmission") and panel: its two tabs ("menu_1" the
	/// missions on offer, "menu_2" those taken), the row roots of each, the button that takes all
	/// ("btn_allok"), "btn_close", and the selected mission's side ("emptyRight", hidden while the tab
	/// has none, when "emptyLabel" tells why) with its title, progress, and its button ("btn_start",
	/// whose function and label the code sets); a row (UI/mainmission, named after its mission)
	/// selects it.</summary>
	static void MainMissions(MenuManager menu)
	{
		Set(menu, "mainicon_mainmission", Button(null, "mainicon_mainmission", menu.gameObject, "OpenMainMission").gameObject);
		GameObject panel = Root("panel_mainmission", typeof(MainMission));
		Set(menu, "panel_mainmission", panel);
		MainMission mission = panel.GetComponent<MainMission>();
		mission.btn_menu = new[] { Button(panel, "menu_1", panel, "ChangeLeftMenu").gameObject.AddComponent<UISprite>(), Button(panel, "menu_2", panel, "ChangeLeftMenu").gameObject.AddComponent<UISprite>() };
		mission.scrollview_left_poissible = Child(panel, "scrollview_left_poissible", typeof(UIScrollView)).GetComponent<UIScrollView>();
		mission.scrollview_left_ing = Child(panel, "scrollview_left_ing", typeof(UIScrollView)).GetComponent<UIScrollView>();
		mission.scrollview_left_grid = Child(mission.scrollview_left_ing.gameObject, "scrollview_left_grid", typeof(UICenterOnChild));
		mission.btn_allok = Button(panel, "btn_allok", panel, "ClickAllRight").gameObject;
		mission.emptyRight = Child(panel, "emptyRight");
		mission.btn_start = Button(mission.emptyRight, "btn_start", panel, null).gameObject.AddComponent<UISprite>();
		mission.btn_start.gameObject.AddComponent<BoxCollider>();
		Button(panel, "btn_close", panel, "Close");
		foreach (string label in new[] { "label_title", "label_hint", "label_btn" }) Set(mission, label, Child(mission.emptyRight, label, typeof(UILabel)).GetComponent<UILabel>());
		mission.emptyLabel = Child(panel, "emptyLabel", typeof(UILabel)).GetComponent<UILabel>();
		(Resources.Load("UI/mainmission") as GameObject).GetComponent<UIButtonMessage>().functionName = "SelectMission";
	}
}
