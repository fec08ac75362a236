// The start's scene table, its blacksmith, black place and book part: what the UI_MENU prefabs
// BLACKSMITH, BLACKPLACE and BOOK held that their scripts need, and the village's book icon.
using UnityEngine;

static partial class Scenes
{
	static void Smith(MenuManager menu)
	{
		Button(null, "mainicon_book", menu.gameObject, "OpenBook");
		BlackSmith();
		BlackPlace();
		RunePopup(menu);
		Book();
	}

	/// <summary>The black place's panel: the grid its rune rows (named after the rune's uid) fill, the
	/// buttons that put the picked rune in its soldier's slot ("equip0", "equip1") or empty a slot
	/// ("release0", "release1"), change its options ("btn_runeoption") or delete it ("btn_runedelete").</summary>
	static void BlackPlace()
	{
		GameObject place = Resources.Load("UI_MENU/BLACKPLACE") as GameObject;
		BlackPlace script = place.GetComponent<BlackPlace>();
		if (script.grid.transform.root == place.transform) return;
		Put(script, "grid", Child(place, "grid", typeof(UIGrid)).GetComponent<UIGrid>());
		for (int i = 0; i < 2; i++)
		{
			PrefabButton(place, "equip" + i, "ClickEquip");
			PrefabButton(place, "release" + i, "ClickRelease");
		}
		PrefabButton(place, "btn_runeoption", "ClickOption");
		PrefabButton(place, "btn_runedelete", "ClickDelete");
	}

	/// <summary>The rune pop-up (its Start hides it): the list whose rows ("icon_0", "icontitle_0",
	/// "iconlabel_0" ...) show a rune's stats and options, and its close button.</summary>
	static void RunePopup(MenuManager menu)
	{
		GameObject view = Root("panel_viewrune", typeof(ViewRune));
		Set(menu, "panel_viewrune", view);
		ViewRune rune = view.GetComponent<ViewRune>();
		rune.menuMng = menu;
		GameObject rows = Blank("scrollvaluelist");
		rows.transform.SetParent(view.transform, false);
		rune.scrollvaluelist = rows.GetComponent<UIScrollView>();
		rune.btn_close = Button(view, "btn_close", view, "Close");
	}


	/// <summary>The book's panel: its pet and rune tabs ("menu_pet", "menu_rune") over their panels; the
	/// pet book's four element tabs ("menu_air" ...) over a panel each ("panel_AIR" ...), whose pets'
	/// gifts ("gift", hidden until a pet is at its top level) take the pet book's reward; the rune book's
	/// three kind tabs ("menu_attack" ...) over each soldier's rune lists ("rune_shieldelemental" ...),
	/// whose grids the sets' rows fill; a pet's or a rune's "slot" shows its info.</summary>
	static void Book()
	{
		GameObject book = Resources.Load("UI_MENU/BOOK") as GameObject;
		Book script = book.GetComponent<Book>();
		if (script.menupanel[0].transform.root == book.transform) return;
		string[] tabs = { "pet", "rune" }, elements = { "air", "earth", "water", "fire" }, kinds = { "attack", "defence", "support" };
		string[] pets = { "jjugurijjuguri", "lowest", "lower", "middle0", "middle1", "lock0", "lock1", "lock2", "lock3", "lock4", "lock5", "lock6", "lock7", "lock8", "lock9" };
		string[] soldiers = { "shieldelemental", "goblinwarrior", "skeletonarcher", "goblinbig", "gabbywarrior", "goblinmagic", "mummybig", "reapermagic" };
		Put(script, "menuout", System.Array.ConvertAll(tabs, t => PrefabButton(book, "menu_" + t, "ChangeMenu")));
		Put(script, "menupanel", System.Array.ConvertAll(tabs, t => book.transform.Find("panel_" + t).gameObject));
		Put(script, "petmenuout", System.Array.ConvertAll(elements, e => PrefabButton(book, "panel_pet/menu_" + e, "ChangePetMenu")));
		Put(script, "petpanel", System.Array.ConvertAll(elements, e => book.transform.Find("panel_pet/panel_" + e.ToUpper()).gameObject));
		foreach (GameObject panel in script.petpanel)
			foreach (string pet in pets) PrefabButton(book, "panel_pet/" + panel.name + "/pet_" + pet + "/gift", "giftclick").SetActive(false);
		// A pet's slot shows its info (the locked ones, "lock0" .., are no pet of the tables).
		foreach (GameObject panel in script.petpanel)
			for (int i = 0; i < 5; i++) PrefabButton(book, "panel_pet/" + panel.name + "/pet_" + pets[i] + "/slot", "petPopup");
		Put(script, "runemenuout", System.Array.ConvertAll(kinds, k => PrefabButton(book, "panel_rune/menu_" + k, "ChangeRuneMenu")));
		Put(script, "runelist", System.Array.ConvertAll(soldiers, s => book.transform.Find("panel_rune/rune_" + s).gameObject));
		// The soldiers' list ("btn_runesolidier" opens it, "x" closes it) picks whose runes show; a set's gift
		// ("gift_on" of its row) takes the rune book's reward.
		PrefabButton(book, "panel_rune/btn_runesolidier", "OpenChangeList");
		Put(script, "runeHide", book.transform.Find("panel_rune/runeHide").gameObject);
		foreach (string soldier in soldiers) PrefabButton(book, "panel_rune/runeHide/" + soldier, "ChangeRuneList");
		PrefabButton(book, "panel_rune/runeHide/x", "ChangeRuneList");
		GameObject set = Resources.Load("UI/book_rune") as GameObject;
		set.transform.Find("gift/gift_on").GetComponent<UIButtonMessage>().functionName = "giftclick_rune";
		// A rune's slot in a set ("rune_0/slot" .. "rune_4/slot") shows that rune's info.
		for (int i = 0; i < 5; i++) set.transform.Find("rune_" + i + "/slot").GetComponent<UIButtonMessage>().functionName = "runePopup";
	}

	/// <summary>The blacksmith's panel: its two tabs ("menu_make", "menu_lab"), the make panel with the
	/// scroll cards' root and the queue's root, the button that finishes the queue for cash
	/// ("btn_make_complete"), and the lab panel with its cards' root; a queue row's "close" takes it off.</summary>
	static void BlackSmith()
	{
		GameObject smith = Resources.Load("UI_MENU/BLACKSMITH") as GameObject;
		BlackSmith blacksmith = smith.GetComponent<BlackSmith>();
		// The prefab keeps what the first village set in it.
		if (blacksmith.root_makeup != smith.transform) return;
		GameObject[] tabs = { Button(smith, "menu_lab", smith, "ChangeMenu").gameObject, Button(smith, "menu_make", smith, "ChangeMenu").gameObject };
		foreach (GameObject tab in tabs) tab.AddComponent<UISprite>();
		Put(blacksmith, "outmenu", tabs);
		GameObject make = Child(smith, "panel_make");
		Put(blacksmith, "panel_make", make);
		Put(blacksmith, "root_makescroll", Child(make, "root_makescroll").transform);
		Put(blacksmith, "root_makeup", Child(make, "root_makeup", typeof(UIScrollView)).transform);
		Put(blacksmith, "btn_make_complete", Button(make, "btn_make_complete", smith, "ClickScroll_Now").gameObject.AddComponent<UISprite>());
		blacksmith.btn_make_complete.gameObject.AddComponent<BoxCollider>();
		GameObject lab = Child(smith, "panel_lab");
		Put(blacksmith, "panel_lab", lab);
		Put(blacksmith, "root_lab_scroll", Child(lab, "root_lab_scroll"));
		// The bar under the lab's cards while a scroll levels up: its time and finish-now cash, and its
		// button ("btn_lab_downnow") that offers the finish-now again.
		GameObject down = Child(lab, "root_lab_down");
		Put(blacksmith, "root_lab_down", down);
		Put(blacksmith, "label_lab_downcash", Child(down, "label_lab_downcash", typeof(UILabel)).GetComponent<UILabel>());
		Put(blacksmith, "label_lab_downtime", Child(down, "label_lab_downtime", typeof(UILabel)).GetComponent<UILabel>());
		Button(down, "btn_lab_downnow", smith, "FinishYellowNow");
		(Resources.Load("UI/smith_createlist") as GameObject).transform.Find("close").GetComponent<UIButtonMessage>().functionName = "DeleteWaitList";
	}

}
