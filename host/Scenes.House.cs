// The start's scene table, the village's part for the tutorial panel, the notice, the gold cart,
// the house with its heroes and pets, the state board and the "where to get it" popup: what the Menu
// scene and these UI_MENU prefabs held that the code needs.
using UnityEngine;

static partial class Scenes
{
	static void House(MenuManager menu)
	{
		// The tutorial panel stands hidden; a tutorial shows it while it runs.
		Set(menu, "panel_tuto", TutorialPanel());

		// A notice's close button.
		GameObject notice = Resources.Load("UI_MENU/NOTICE") as GameObject;
		notice.GetComponent<MSBNotice>();
		RealButton(notice, "btn_close", notice, "Close");
		// Its "don't show again" box.
		RealButton(notice, "btn_check", notice, "CheckView");

		GoldCart(menu);
		MyZip();
		// The stage panel's hero opens the house's heroes.
		Button(menu.panel_stageinfo.GetComponent<StageInfo>().root_info, "btn_changehero", menu.gameObject, "OpenChangeChar");
		StateBoard(menu);
		// A tap on a village animal (the pig, the squirrel) opens its menu, whose middle icon catches it.
		(Resources.Load("UI/npc_animal") as GameObject).GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Hit";
		WhereToGet(menu);
	}

	/// <summary>The cart's icon in the village (shown while the cart is in), and its panel: the row
	/// root the offers fill ("root_shop/N" buys offer N), and "btn_reset", new offers for an ad.</summary>
	static void GoldCart(MenuManager menu)
	{
		Set(menu, "obj_goldcart", Button(null, "obj_goldcart", menu.gameObject, "OpenGoldCart").gameObject);
		GameObject cart = Resources.Load("UI_MENU/GOLDCART") as GameObject;
		Put(cart.GetComponent<GoldCart>(), "root_shop", RealPart(cart, "root_shop", typeof(UIScrollView)));
		// The new offers for an ad, while the day's one is not used.
		Put(cart.GetComponent<GoldCart>(), "btn_reset", RealButton(cart, "btn_reset", cart, "ResetView").gameObject);
	}

	/// <summary>The house's panel: the hero's story in its scroll view; "btn_changechar" opens the
	/// four heroes (their "btn" selects one); a pet slot's "pet0/btn_pet" opens the pet tabs
	/// ("menu_all", "menu_air" ...), each a root of rows whose "btn" equips that pet; "pet0/pet_view"
	/// shows the equipped pet; "btn_solidier" and "btn_scroll" lead to the barracks and the blacksmith.</summary>
	static void MyZip()
	{
		GameObject prefab = Resources.Load("UI_MENU/MYZIP") as GameObject;
		MyZip zip = prefab.GetComponent<MyZip>();
		Put(zip, "label_info", RealPart(RealPart(prefab, "scroll_info", typeof(UIScrollView)), "label_info", typeof(UILabel)).GetComponent<UILabel>());
		RealButton(prefab, "btn_changechar", prefab, "ChangeChar");
		// The selected hero's info ("charview").
		RealButton(prefab, "charview", prefab, "ViewChar");
		GameObject back = RealPart(prefab, "inven_back");
		Put(zip, "inven_back", back);
		GameObject chars = RealPart(back, "inven_char");
		Put(zip, "inven_char", chars);
		// The arrays' elements are the prefab's own, not the blanks that stood in them.
		foreach (string field in new[] { "root_char", "petmenuout", "root_pet", "pet_view" }) Put(zip, field, ((System.Array)typeof(MyZip).GetField(field).GetValue(zip)).Clone());
		string[] heroes = { "hark", "frank", "miho", "drain" };
		for (int i = 0; i < heroes.Length; i++)
		{
			zip.root_char[i] = PrefabChild(chars, heroes[i]);
			if (zip.root_char[i] != null) continue;
			// A hero's row grows its labels; its button has the sprite and collider the code sets.
			zip.root_char[i] = Blank(heroes[i]);
			zip.root_char[i].transform.SetParent(chars.transform, false);
			Button(zip.root_char[i], "btn", prefab, "SelectChar").gameObject.AddComponent<UISprite>().gameObject.AddComponent<BoxCollider>();
			// Its "icon_view" shows that hero's info (stats, story, board, skills) in the info window.
			Button(zip.root_char[i], "icon_view", prefab, "ViewChar");
		}
		// A pet slot's view button ("pet0/pet_view", shown while a pet is equipped there) shows the pet's info.
		for (int i = 0; i < 2; i++)
		{
			RealButton(RealPart(prefab, "pet" + i), "btn_pet", prefab, "ChangePet");
			zip.pet_view[i] = RealButton(RealPart(prefab, "pet" + i), "pet_view", prefab, "ViewOutPet").gameObject;
		}
		// The army's and the scrolls' boxes ask to go to the barracks and to the blacksmith.
		RealButton(prefab, "btn_solidier", prefab, "OpenAskBarracks");
		RealButton(prefab, "btn_scroll", prefab, "OpenAskScroll");
		// The tabs share one parent, where ChangePet finds "menu_all"; the roots are in the order of MyZip's PET_* values.
		GameObject tabs = RealPart(back, "inven_menu");
		Put(zip, "inven_menu", tabs);
		GameObject pets = RealPart(back, "inven_pet");
		Put(zip, "inven_pet", pets);
		string[] elements = { "all", "air", "earth", "water", "fire" };
		for (int i = 0; i < elements.Length; i++)
		{
			zip.petmenuout[i] = RealButton(tabs, "menu_" + elements[i], prefab, "ClickPetMenu").gameObject;
			if (zip.petmenuout[i].GetComponent<UISprite>() == null) zip.petmenuout[i].AddComponent<UISprite>();
			zip.root_pet[i] = RealPart(pets, "root_" + elements[i]);
		}
	}

	/// <summary>The state board's village icon and its panel: the root its left rows fill (the stages,
	/// today's daily dungeons, the AI battle: each row's "btn_play"), the right rows of the buildings
	/// and the pig race ("btn_myzip" opens the house ...), and its close button.</summary>
	static void StateBoard(MenuManager menu)
	{
		Button(null, "btn_stateboard", menu.gameObject, "OpenStateBoard");
		GameObject board = Resources.Load("UI_MENU/STATEBOARD") as GameObject;
		Put(board.GetComponent<StateBoard>(), "root_left", RealPart(board, "root_left"));
		foreach (string row in new[] { "pigrace", "myzip", "barracks", "lab", "scroll", "rune" }) RealButton(RealPart(board, row), "btn_" + row, board, "ClickRight");
		RealButton(board, "btn_close", board, "Close");
	}

	/// <summary>The "where to get it" popup (rostWTF, WantItem), hidden until a lost stage or a lacking item opens it:
	/// root_lose holds the ways to grow stronger, root_item the lacking items' three slots (their picture and
	/// name) and the places they are got; each "back_*" button sends OpenWTF (its name tells where), "btn_close" closes it.</summary>
	static void WhereToGet(MenuManager menu)
	{
		GameObject popup = Root("rostWTF");
		popup.SetActive(false);
		Set(menu, "rostWTF", popup);
		WantItem want = popup.AddComponent<WantItem>();
		want.root_lose = Child(popup, "root_lose");
		want.root_item = Child(popup, "root_item");
		for (int i = 0; i < 3; i++)
		{
			want.itemObj[i] = Child(want.root_item, "item" + i);
			want.img_item[i] = Child(want.itemObj[i], "img_item", typeof(UISprite)).GetComponent<UISprite>();
			want.label_item[i] = Child(want.itemObj[i], "label_item", typeof(UILabel)).GetComponent<UILabel>();
		}
		foreach (string place in new[] { "barracks", "item", "myzip", "shop", "rune", "lab", "scroll" }) Button(want.root_lose, "back_" + place, menu.gameObject, "OpenWTF");
		foreach (string place in new[] { "daily", "tema1", "tema2", "tema3", "tema4", "tema5", "tema6", "tema7", "tema8", "tema9", "tema10" }) Button(want.root_item, "back_" + place, menu.gameObject, "OpenWTF");
		Button(popup, "btn_close", popup, "Close");
	}

	/// <summary>The prefab's child of that name, made when the village is first built: a prefab outlives
	/// the scenes, which build it again each time the village loads.</summary>
	static GameObject RealPart(GameObject parent, string name, params System.Type[] scripts)
	{
		return PrefabChild(parent, name) ?? Child(parent, name, scripts);
	}

	static GameObject PrefabChild(GameObject parent, string name)
	{
		foreach (Transform child in parent.transform)
			if (child.name == name) return child.gameObject;
		return null;
	}

	static UIButtonMessage RealButton(GameObject parent, string name, GameObject target, string function)
	{
		return Sends(RealPart(parent, name), target, function);
	}
}
