// The start's scene table, the village's army part: the item storage's panel, the barracks' panel
// (UI_MENU/BARRACKS) and the lab's panel (UI_MENU/LAB), with what the code reads of them.
using UnityEngine;

static partial class Scenes
{
	static void Army(MenuManager menu)
	{
		ItemStorage(menu);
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
}
