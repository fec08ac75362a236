// The start's scene table, the village's building part: the build list (UI_MENU/BUILD) and the preview
// of a building being placed.
using UnityEngine;

static partial class Scenes
{
	/// <summary>The build icon to the build list, whose four tabs (their buttons show which is open)
	/// hold their rows (named after the building, a click on one places it) under their scroll views; the placing preview's O (build
	/// here) and X (give up) buttons and the camera its drag reads.</summary>
	static void Village(MenuManager menu)
	{
		Set(menu, "mainicon_build", Button(null, "mainicon_build", menu.gameObject, "OpenBuilding").gameObject);
		GameObject list = Resources.Load("UI_MENU/BUILD") as GameObject;
		Build build = list.GetComponent<Build>();
		string[] tabs = { "menu_tower", "menu_storage", "menu_support", "menu_deco" };
		for (int i = 0; i < tabs.Length; i++)
		{
			Transform scroll = list.transform.Find("scroll_" + tabs[i]);
			scroll.GetComponent<UIScrollView>();
			build.root[i] = scroll.Find("root").gameObject;
			build.outsprite[i] = Prefab(list, tabs[i], "Change").gameObject;
		}
		Prefab(list, "btn_close", "Close");

		CreateBuilding create = menu.tempBuilding;
		Set(create, "uicamera", menu.worldcamera.GetComponent<Camera>());
		Set(create, "worldmap", UnityEngine.Object.FindObjectOfType(typeof(WorldMap)));
		foreach (string part in new[] { "tile", "tower" }) Set(create, part, Child(create.gameObject, part, typeof(tk2dSprite), typeof(BoxCollider), typeof(tk2dUIItem)).GetComponent<tk2dSprite>());
		create.tile.GetComponent<tk2dUIItem>().SendMessageOnDownMethodName = "Down";
		Set(create, "btn_o", Button(create.gameObject, "btn_o", create.gameObject, "Create").gameObject);
		Set(create, "btn_x", Button(create.gameObject, "btn_x", create.gameObject, "Close").gameObject);
		Move();
	}

	/// <summary>A building's tile: a finger going down on a selected building lifts it to be dragged, and
	/// lifting the finger drops it there.</summary>
	static void Move()
	{
		foreach (string tile in new[] { "tile_normal", "tile_storage", "tile_statue" })
		{
			tk2dUIItem item = (Resources.Load("UI/" + tile) as GameObject).GetComponent<Building>().tile.GetComponent<tk2dUIItem>();
			item.SendMessageOnDownMethodName = "MouseDown";
			item.SendMessageOnUpMethodName = "MouseUp";
		}
	}

	/// <summary>A button of a UI_MENU prefab: a click sends function to the prefab's script.</summary>
	static UIButtonMessage Prefab(GameObject prefab, string name, string function)
	{
		UIButtonMessage button = prefab.transform.Find(name).GetComponent<UIButtonMessage>();
		button.target = prefab;
		button.functionName = function;
		return button;
	}
}
