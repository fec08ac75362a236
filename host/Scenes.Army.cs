// The start's scene table, the village's army part: the item storage's panel, the barracks' panel
// (UI_MENU/BARRACKS) and the lab's panel (UI_MENU/LAB), with what the code reads of them.
using UnityEngine;

static partial class Scenes
{
	static void Army(MenuManager menu)
	{
		ItemStorage(menu);
		Barracks();
	}

	/// <summary>The item storage's panel stands in the scene with its script (its Start loads the row
	/// prefab, then hides it); the info window it fills holds the root of the item rows.</summary>
	static void ItemStorage(MenuManager menu)
	{
		Set(menu, "panel_itemstorage", Root("panel_itemstorage", typeof(ItemStorage)));
		GameObject view = Root("panel_viewWindow", typeof(ViewWindow));
		Set(menu, "panel_viewWindow", view);
		Set(view.GetComponent<ViewWindow>(), "root_up_storage", Child(view, "root_up_storage"));
	}

	/// <summary>The barracks' panel: the soldiers' slots (a tap on one makes a soldier) under their
	/// scroll view, the queue's rows, the army's counts with their discharge buttons and popup, the
	/// finish-now button. The prefab is the same on each load of the village.</summary>
	static void Barracks()
	{
		GameObject prefab = Resources.Load("UI_MENU/BARRACKS") as GameObject;
		if (prefab.transform.childCount > 0) return;
		// Added, not grown: a script grown on a prefab gets blank objects for the fields set here.
		Barracks barracks = prefab.AddComponent<Barracks>();
		// The roots of the slots and of the queue's rows are real objects: the code looks rows up by name.
		Set(barracks, "root_sol", Child(Child(prefab, "scroll_sol", typeof(UIScrollView)), "root_sol"));
		Set(barracks, "root_up", Child(prefab, "root_up", typeof(UIScrollView)));
		UILabel[] counts = new UILabel[8];
		for (int i = 0; i < 8; i++)
		{
			counts[i] = Part(prefab, "label_count" + i, typeof(UILabel)).GetComponent<UILabel>();
			PartButton(prefab, "btn_discharge_" + i, prefab, "DisCharge");
		}
		Set(barracks, "label_count", counts);
		Set(barracks, "btn_complete", PartButton(prefab, "btn_complete", prefab, "ClickSolidier_Now").GetComponent<UISprite>());
		barracks.btn_complete.GetComponent<BoxCollider>();
		GameObject discharge = Part(prefab, "popup_discharge");
		Set(barracks, "popup_discharge", discharge);
		Set(barracks, "label_dischargecount", Part(discharge, "label_dischargecount", typeof(UIInput)).GetComponent<UIInput>());
		foreach (string step in new[] { "leftleft", "left", "right", "rightright" }) PartButton(discharge, step, prefab, "ClickCounting");
		PartButton(discharge, "btn_ok", prefab, "DischargeOK");
		PartButton(discharge, "btn_close", prefab, "CloseDischarge");
		// A soldier's slot: a tap on it makes one.
		PartButton(Resources.Load("UI/barracks_sollist") as GameObject, "", null, "CreateSolidier");
	}

	/// <summary>The part of a prefab of that name, with those scripts ("" the prefab itself).</summary>
	static GameObject Part(GameObject prefab, string name, params System.Type[] scripts)
	{
		GameObject part = name == "" ? prefab : prefab.transform.Find(name).gameObject;
		foreach (System.Type script in scripts) part.GetComponent(script);
		return part;
	}

	/// <summary>A button of a prefab: a click sends function (with the button's object) to target.</summary>
	static GameObject PartButton(GameObject prefab, string name, GameObject target, string function)
	{
		UIButtonMessage button = Part(prefab, name, typeof(UIButtonMessage)).GetComponent<UIButtonMessage>();
		button.target = target;
		button.functionName = function;
		return button.gameObject;
	}
}
