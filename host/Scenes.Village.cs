// The start's scene table, the village's building part: the build list (UI_MENU/BUILD), the preview of a
// building being placed, a building's drag, the rematch panel, the decorations' bonuses.
using UnityEngine;

static partial class Scenes
{
	/// <summary>The build icon to the build list, whose four tabs (their buttons show which is open)
	/// hold their rows (named after the building, a click on one places it) under their scroll views; the placing preview's O (build
	/// here) and X (give up) buttons and the camera its drag reads.</summary>
	static void Village(MenuManager menu)
	{
		Set(menu, "mainicon_build", Button(null, "mainicon_build", menu.gameObject, "OpenBuilding").gameObject);
		// The message popup stands hidden until a message opens it (the back key closes it first).
		Set(menu, "popup_window", Root("popup_window"));
		menu.popup_window.SetActive(false);
		// Its blue button, whose functions close it as their button's parent (AiBattle.StartFreeRefresh).
		Set(menu, "popup_window_btn_blue", Button(menu.popup_window, "popup_window_btn_blue", null, null).gameObject);
		GameObject list = Resources.Load("UI_MENU/BUILD") as GameObject;
		Build build = list.GetComponent<Build>();
		string[] tabs = { "menu_tower", "menu_storage", "menu_support", "menu_deco" };
		for (int i = 0; i < tabs.Length; i++)
		{
			Transform scroll = list.transform.Find("scroll_" + tabs[i]);
			scroll.GetComponent<UIScrollView>();
			build.root[i] = scroll.Find("root").gameObject;
			build.outsprite[i] = PrefabButton(list, tabs[i], "Change");
		}
		PrefabButton(list, "btn_close", "Close");

		Preview(menu, menu.tempBuilding);
		Move();
		Rematch(menu);
		// The decorations' bonuses (UI_MENU/POPUP_DECOALL): a row a bonus under its list, and its close button.
		GameObject decos = Resources.Load("UI_MENU/POPUP_DECOALL") as GameObject;
		decos.GetComponent<AllDecoInfo>().listroot = decos.transform.Find("decolist").gameObject;
		decos.GetComponent<AllDecoInfo>().listroot.GetComponent<UIScrollView>();
		PrefabButton(decos, "btn_decoallclose", "Close");
	}

	/// <summary>A building being placed (CreateBuilding, RematchCreateBuilding): its tile, which a
	/// finger drags, the building over it, its O (place here) and X (give up) buttons, the map and the
	/// camera its drag reads.</summary>
	static void Preview(MenuManager menu, MonoBehaviour preview)
	{
		Set(preview, "menuMng", menu);
		Set(preview, "uicamera", menu.worldcamera.GetComponent<Camera>());
		Set(preview, "worldmap", UnityEngine.Object.FindObjectOfType(typeof(WorldMap)));
		foreach (string part in new[] { "tile", "tower" }) Set(preview, part, Child(preview.gameObject, part, typeof(tk2dSprite), typeof(BoxCollider), typeof(tk2dUIItem)).GetComponent<tk2dSprite>());
		preview.transform.Find("tile").GetComponent<tk2dUIItem>().SendMessageOnDownMethodName = "Down";
		Set(preview, "btn_o", Button(preview.gameObject, "btn_o", preview.gameObject, "Create").gameObject);
		Set(preview, "btn_x", Button(preview.gameObject, "btn_x", preview.gameObject, "Close").gameObject);
	}

	/// <summary>The rematch icon to the rematch panel (the Rematch object): its list of the village's
	/// buildings (a click on a row places that building anew with the rematch preview), the placed
	/// buildings' root that BuildManager fills, and its OK (send the layout), return (all back to the
	/// list) and close buttons.</summary>
	static void Rematch(MenuManager menu)
	{
		Set(menu, "mainicon_rematch", Button(null, "mainicon_rematch", menu.gameObject, "OpenRematch").gameObject);
		Rematch rematch = (Rematch)UnityEngine.Object.FindObjectOfType(typeof(Rematch));
		Set(menu, "mng_rematch", rematch);
		Set(menu, "panel_rematch", rematch.gameObject);
		Set(rematch, "menuMng", menu);
		Set(rematch, "scrollview_buildlist", Child(rematch.gameObject, "scrollview_buildlist", typeof(UIScrollView)));
		GameObject placed = Root("rematchBuildingList");
		Set(rematch, "rematchBuildingList", placed);
		Set(UnityEngine.Object.FindObjectOfType(typeof(BuildManager)), "rematchBuildList", placed);
		GameObject preview = Root("RematchCreateBuilding", typeof(RematchCreateBuilding));
		Preview(menu, preview.GetComponent<RematchCreateBuilding>());
		preview.SetActive(false);
		Set(rematch, "rematchBuildingObj", preview);
		Button(rematch.gameObject, "btn_rematchok", rematch.gameObject, "RematchOK");
		Button(rematch.gameObject, "btn_rematchreturn", rematch.gameObject, "Return");
		Button(rematch.gameObject, "btn_rematchclose", rematch.gameObject, "Close");
		(Resources.Load("UI/prefab_rematchlist") as GameObject).GetComponent<UIButtonMessage>().functionName = "CreateRematch";
	}

	/// <summary>A building's tile: a finger going down on a selected building lifts it to be dragged, and
	/// lifting the finger drops it there.</summary>
	static void Move()
	{
		foreach (string tile in new[] { "tile_normal", "tile_storage", "tile_statue", "tile_rematch" })
		{
			tk2dUIItem item = (Resources.Load("UI/" + tile) as GameObject).GetComponent<Building>().tile.GetComponent<tk2dUIItem>();
			item.SendMessageOnDownMethodName = "MouseDown";
			item.SendMessageOnUpMethodName = "MouseUp";
		}
	}

}
