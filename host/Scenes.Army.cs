// The start's scene table, the village's army part: the item storage's panel, the barracks' panel
// (UI_MENU/BARRACKS) and the lab's panel (UI_MENU/LAB), with what the code reads of them.
using UnityEngine;

static partial class Scenes
{
	static void Army(MenuManager menu)
	{
		InfoWindow(menu);
		// The item storage's panel stands in the scene with its script: its Start loads the row prefab, then hides it.
		Set(menu, "panel_itemstorage", Root("panel_itemstorage", typeof(ItemStorage)));
		Barracks();
		Lab(menu);
	}

	/// <summary>The info window that the item storage fills (the root of its item rows) and the lab
	/// (an upgrade's two buttons).</summary>
	static void InfoWindow(MenuManager menu)
	{
		GameObject view = Root("panel_viewWindow", typeof(ViewWindow));
		Set(menu, "panel_viewWindow", view);
		Set(view.GetComponent<ViewWindow>(), "root_up_storage", Child(view, "root_up_storage"));
		// The skill buttons of a hero's or a pet's info ("skillbtn_0".."skillbtn_2", as the panels tell them
		// apart) show the skill's text, and a tap on that text ("obj_skillinfo") closes it.
		for (int i = 0; i < 3; i++) view.GetComponent<ViewWindow>().btn_skill[i].name = "skillbtn_" + i;
		GameObject skill = Button(view, "obj_skillinfo", view, "CloseSkillInfo").gameObject;
		Set(view.GetComponent<ViewWindow>(), "obj_skillinfo", skill);
		// Its title, its text and the skill's text, shown with it.
		foreach (string label in new[] { "label_title", "label_infocenter", "label_skillinfo" })
			Set(view.GetComponent<ViewWindow>(), label, Child(label == "label_skillinfo" ? skill : view, label, typeof(UILabel)).GetComponent<UILabel>());
		// Its two buttons of an upgrade: the blue one (with food) and the yellow one (at once, for cash).
		foreach (string kind in new[] { "blue", "now" })
		{
			GameObject holder = Child(view, "obj_upgrade_" + kind);
			Set(view.GetComponent<ViewWindow>(), "obj_upgrade_" + kind, holder);
			Set(view.GetComponent<ViewWindow>(), "btn_upgrade_" + kind, Child(holder, "btn_upgrade_" + kind, typeof(UISprite), typeof(UIButtonMessage), typeof(BoxCollider)).GetComponent<UISprite>());
		}
		// Its other labels under what holds them: the story's ("scrolllabel"), an upgrade's costs and time
		// ("root_down_upgrade", shown for an upgrade), the buttons' texts and the rest.
		ViewWindow script = view.GetComponent<ViewWindow>();
		Put(script, "scrolllabel", Child(view, "scrolllabel", typeof(UIScrollView)).GetComponent<UIScrollView>());
		Put(script, "root_down_upgrade", Child(view, "root_down_upgrade"));
		Put(script, "upgrade_materialitemObj", Child(script.root_down_upgrade, "upgrade_materialitemObj"));
		Put(script, "storage_darksoul", Child(view, "storage_darksoul"));
		foreach (string path in new[] { "scrolllabel/label_infoscroll", "root_down_upgrade/label_upgrade_time", "root_down_upgrade/label_upgrade_gold", "root_down_upgrade/label_upgrade_cash",
			"root_down_upgrade/label_upgrade_item", "root_down_upgrade/upgrade_materialitemObj/upgrade_materialcount", "obj_upgrade_blue/label_btn_blue", "obj_upgrade_now/label_btn_now",
			"storage_darksoul/label_storage_darksoul", "label_empty", "label_deletelabel", "label_scroll", "label_deleteinfo", "title_worldbattle" })
		{
			int cut = path.LastIndexOf('/');
			Put(script, path.Substring(cut + 1), Child(cut < 0 ? view : view.transform.Find(path.Substring(0, cut)).gameObject, path.Substring(cut + 1), typeof(UILabel)).GetComponent<UILabel>());
		}
	}

	/// <summary>The barracks' panel: the soldiers' slots (a tap on one makes a soldier, a press
	/// held makes more) under their scroll view, the arrows to the other barracks, the queue's rows, the army's counts with their discharge buttons and popup, the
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
			counts[i] = PrefabPart(prefab, "label_count" + i, typeof(UILabel)).GetComponent<UILabel>();
			PrefabButton(prefab, "btn_discharge_" + i, prefab, "DisCharge");
		}
		Set(barracks, "label_count", counts);
		Set(barracks, "btn_complete", PrefabButton(prefab, "btn_complete", prefab, "ClickSolidier_Now").GetComponent<UISprite>());
		GameObject discharge = PrefabPart(prefab, "popup_discharge");
		Set(barracks, "popup_discharge", discharge);
		Set(barracks, "label_dischargecount", PrefabPart(discharge, "label_dischargecount", typeof(UIInput)).GetComponent<UIInput>());
		foreach (string step in new[] { "leftleft", "left", "right", "rightright" }) PrefabButton(discharge, step, prefab, "ClickCounting");
		PrefabButton(discharge, "btn_ok", prefab, "DischargeOK");
		PrefabButton(discharge, "btn_close", prefab, "CloseDischarge");
		// The arrows between the village's barracks, shown where it has more than one.
		Set(barracks, "btn_prevbarracks", Button(prefab, "btn_prevbarrack", prefab, "MoveBarracks").gameObject);
		Set(barracks, "btn_nextbarracks", Button(prefab, "btn_nextbarrack", prefab, "MoveBarracks").gameObject);
		// A soldier's slot: a tap on it makes one, and held down it makes one after a second, then
		// one every 0.15 s until it is lifted.
		GameObject slot = Resources.Load("UI/barracks_sollist") as GameObject;
		PrefabButton(slot, "", null, "CreateSolidier");
		UIButtonMessage press = slot.AddComponent<UIButtonMessage>(), release = slot.AddComponent<UIButtonMessage>();
		press.functionName = "ClickStartSolidier";
		press.trigger = UIButtonMessage.Trigger.OnPress;
		release.functionName = "ReleaseStartSolidier";
		release.trigger = UIButtonMessage.Trigger.OnRelease;
	}

	/// <summary>The lab's panel: the tabs of heroes, pets and soldiers, the pets' tabs of the four
	/// elements, the roots of the slots (real objects: the code looks slots up by name), the four
	/// choices of an evolution; and the village's effect of a finished level-up.</summary>
	static void Lab(MenuManager menu)
	{
		// The effect of a finished level-up (moved onto the slot, and back under its root by its DisableParent).
		GameObject effects = Root("root_FullEffect");
		Set(menu, "root_FullEffect", effects);
		Set(menu, "fulleffectParent", effects.transform);
		Set(menu, "fulleffect", Child(effects, "fulleffect", typeof(UISprite), typeof(DisableParent)).GetComponent<UISprite>());
		Set(menu, "fullbackeffect", Child(effects, "fullbackeffect", typeof(UISprite), typeof(DisableParent)).GetComponent<UISprite>());
		GameObject prefab = Resources.Load("UI_MENU/LAB") as GameObject;
		if (prefab.transform.childCount > 0) return;
		Lab lab = prefab.AddComponent<Lab>();
		Set(lab, "item_char", new GameObject[4]);
		Set(lab, "root_char", Child(prefab, "root_char"));
		Set(lab, "root_solidier", Child(prefab, "root_solidier"));
		GameObject pets = Child(prefab, "root_allpet");
		Set(lab, "root_allpet", pets);
		GameObject[] roots = new GameObject[4];
		for (int i = 0; i < 4; i++) roots[i] = Child(pets, "root_pet" + i);
		Set(lab, "root_pet", roots);
		foreach (string tab in new[] { "menu_char", "menu_pet", "menu_solidier" }) PrefabButton(prefab, tab, prefab, "ChangeMenu");
		GameObject petmenu = PrefabPart(prefab, "petmenu");
		Set(lab, "petmenu", petmenu);
		foreach (string tab in new[] { "menu_air", "menu_earth", "menu_water", "menu_fire" }) PrefabButton(petmenu, tab, prefab, "ChangePetMenu");
		// The sprites of those four tabs (the code sizes the array for three).
		Set(lab, "petmenuout", new GameObject[4]);
		// An evolution's choices ("item_evo0".."item_evo3"): a tap on one's back_img picks it, on its icon_view
		// shows the pet it gives.
		GameObject evolution = PrefabPart(prefab, "panel_evelo");
		evolution.SetActive(false);
		Set(lab, "panel_evelo", evolution);
		GameObject[] choices = new GameObject[4];
		UISprite[] images = new UISprite[4];
		for (int i = 0; i < 4; i++)
		{
			choices[i] = PrefabPart(evolution, "item_evo" + i);
			images[i] = PrefabPart(choices[i], "img", typeof(UISprite)).GetComponent<UISprite>();
			PrefabButton(choices[i], "back_img" + i, prefab, "EvolutionPet_Real");
			PrefabButton(choices[i], "icon_view", prefab, "ViewEvolutionPet");
		}
		Set(lab, "item_evelo", choices);
		Set(lab, "sprite_evelo_img", images);
		// The bar under the slots while one is in the lab: its time and finish-now cash, and its button
		// ("btn_downnow") that offers the finish-now again.
		GameObject down = Child(prefab, "root_down");
		Set(lab, "root_down", down);
		Set(lab, "label_downcash", Child(down, "label_downcash", typeof(UILabel)).GetComponent<UILabel>());
		Set(lab, "label_downtime", Child(down, "label_downtime", typeof(UILabel)).GetComponent<UILabel>());
		Set(lab, "btn_downnow", Button(down, "btn_downnow", prefab, "FinishYellowNow"));
	}

	/// <summary>The part of a prefab of that name, with those scripts ("" the prefab itself).</summary>
	static GameObject PrefabPart(GameObject prefab, string name, params System.Type[] scripts)
	{
		GameObject part = name == "" ? prefab : prefab.transform.Find(name).gameObject;
		foreach (System.Type script in scripts) part.GetComponent(script);
		return part;
	}

	/// <summary>A button of a prefab: a click sends function (with the button's object) to target.</summary>
	static GameObject PrefabButton(GameObject prefab, string name, GameObject target, string function)
	{
		return Sends(PrefabPart(prefab, name), target, function).gameObject;
	}
}
