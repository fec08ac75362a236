// The start's scene table: the shop (UI_MENU/SHOP), the theater's ads, the season shop
// (UI_MENU/SEASONSHOP) and the packages, with the village icons that open them.
using System;
using System.Linq;
using UnityEngine;

static partial class Scenes
{
	/// <summary>The shop: the village icon and the top bar's gold and cash icons that open it, the
	/// close button of the big panels (it closes the panel it targets), the side menu's potion list,
	/// the shop's prefab; the theater's ads, the season shop and the packages.</summary>
	static void Shop(MenuManager menu)
	{
		Button(null, "mainicon_shop", menu.gameObject, "OpenShop");
		Button(null, "btn_addgold", menu.gameObject, "OpenGold");
		Button(null, "btn_addcash", menu.gameObject, "OpenCash");
		Set(menu, "btn_all_close", Button(null, "btn_all_close", null, "Close"));
		// The side menu's potion list (MainUI.ClickOption opens it by the button's name).
		Button(null, "menu_itemlist", GameObject.Find("MainUI"), "ClickOption");
		ShopPrefab();
		Movies(menu);
		SeasonShopPrefab(menu);
		Packages(menu);
	}

	/// <summary>UI_MENU/SHOP as the prefab held it: its seven tabs ("menu_gold" ... "menu_deco", each
	/// sending its own name to ChangeMenu), the six panels with their scroll views and the roots the
	/// shop fills with its items ("gold10", "clover20", "potionattack" ...), the pack info panel with
	/// its buy and close buttons, and the gacha: its start button, its choices, the reveal ("real_item0"..
	/// under gacha_back, each with its view icon) and its next and close buttons.</summary>
	static void ShopPrefab()
	{
		GameObject prefab = Prefab("SHOP", typeof(Shop));
		if (prefab == null) return;
		Shop shop = prefab.GetComponent<Shop>();
		Set(shop, "shake", prefab.AddComponent<ShakeCamera>());
		string[] tabs = { "gold", "cash", "potion", "package", "gacharune", "gachaitem", "deco" };
		UISprite[] outmenu = new UISprite[tabs.Length];
		for (int i = 0; i < tabs.Length; i++) outmenu[i] = Button(prefab, "menu_" + tabs[i], prefab, "ChangeMenu").gameObject.AddComponent<UISprite>();
		Set(shop, "outmenu", outmenu);
		// The panels of gold (and food), cash, potions, packages, the gachas and decorations.
		string[] panels = { "gold", "cash", "potion", "package", "gacha", "deco" };
		GameObject[] panel = new GameObject[panels.Length];
		UIScrollView[] scroll = new UIScrollView[panels.Length];
		for (int i = 0; i < panels.Length; i++)
		{
			panel[i] = Child(prefab, "panel_" + panels[i]);
			scroll[i] = Child(panel[i], "scroll_" + panels[i], typeof(UIScrollView)).GetComponent<UIScrollView>();
			if (i != 4) Set(shop, "root_" + panels[i], Child(scroll[i].gameObject, "list_" + panels[i]));
		}
		Set(shop, "panel", panel);
		Set(shop, "scrollview", scroll);
		// A pack's (or a cash pack's) contents, its buy button (the shop names its function) and close.
		GameObject info = Child(prefab, "panel_packinfo");
		Set(shop, "panel_package", info);
		Set(shop, "btn_packinfo_buy", Button(info, "btn_packinfo_buy", prefab, null));
		Button(info, "btn_packinfo_close", prefab, "ClosePackInfo");
		Set(shop, "label_packinfo_title", Child(info, "label_packinfo_title", typeof(UILabel)).GetComponent<UILabel>());
		Set(shop, "label_packinfo_price", Child(info, "label_packinfo_price", typeof(UILabel)).GetComponent<UILabel>());
		Set(shop, "root_package_info", Child(Child(info, "scroll_packinfo", typeof(UIScrollView)), "root_package_info", typeof(UIGrid)));
		// The gacha: normal (gold) and special (cash), ten or thirty-three items, the start button.
		GameObject gacha = panel[4];
		Button(gacha, "menu_normal", prefab, "ChangeGachaMenu");
		Button(gacha, "menu_special", prefab, "ChangeGachaMenu");
		Button(gacha, "btn_startgacha", prefab, "StartNewGacha");
		GameObject items = Blank("gacharoot_item");
		items.transform.SetParent(gacha.transform, false);
		Set(shop, "gacharoot_item", items);
		Set(shop, "gacha_item_selectcount0", Button(items, "selectcount_0", prefab, "SelectBringCount").gameObject);
		Set(shop, "gacha_item_selectcount1", Button(items, "selectcount_1", prefab, "SelectBringCount").gameObject);
		Set(shop, "label_itemstorage", Child(gacha, "label_itemstorage", typeof(UILabel)).GetComponent<UILabel>());
		Set(shop, "gacha_item_cash", Child(gacha, "gacha_item_cash", typeof(UILabel)).GetComponent<UILabel>());
		Elements(shop, "gacha_smalleffect", 4);
		// The item gacha's choices, a row each ("check_itemtype", "check_char", "check_elemental",
		// "check_solidier"): its small buttons ("back_" and the kind, hero, element or soldier, with its
		// icon "in") choose one, and the big box of the choice made ("real_back") clears it.
		string[][] choices = { new[] { "itemtype", "char", "elemental", "solidier", "scroll" }, new[] { "char", "hark", "frank", "miho", "drain" },
			new[] { "elemental", "air", "earth", "water", "fire" },
			new[] { "solidier", "shieldelemental", "goblinwarrior", "skeletonarcher", "goblinbig", "gabbywarrior", "goblinmagic", "mummybig", "reapermagic" } };
		foreach (string[] choice in choices)
		{
			GameObject row = Child(items, "check_" + choice[0]);
			foreach (string kind in choice.Skip(1))
			{
				GameObject small = Button(row, "back_" + kind, prefab, "ClickRightSmallBtn").gameObject;
				small.AddComponent<UISprite>();
				Child(small, "in", typeof(UISprite));
			}
			Set(shop, "gacha_item_real_back_" + choice[0], Button(row, "real_back", prefab, "ClickBigCheck").gameObject.AddComponent<UISprite>());
		}
		// The reveal: the items ("real_item0".."real_item10", grown with their parts), then next or close.
		GameObject reveal = Blank("gacha_back");
		reveal.transform.SetParent(prefab.transform, false);
		Set(shop, "gacha_back", reveal.GetComponent<UISprite>());
		Set(shop, "btn_nextGacha", Button(reveal, "btn_nextGacha", prefab, "ResetNext").gameObject);
		Set(shop, "btn_closeGacha", Button(reveal, "btn_closeGacha", prefab, "GachaClose").gameObject);
		// Each revealed item's view icon ("icon_view") shows what it is.
		for (int i = 0; i < 11; i++) Sends(reveal.transform.Find("real_item" + i).Find("icon_view").gameObject, prefab, "OpenGachaInfo");
	}

	/// <summary>The theater's ad panel (its Start hides it, so it stands active): the three ads'
	/// buttons ("btn_movie", "btn_popup", "btn_movie3", locked by their colliders while the ad cools
	/// down), their cooldown labels and the close button.</summary>
	static void Movies(MenuManager menu)
	{
		GameObject panel = Root("panel_movie", typeof(Movie));
		Set(menu, "panel_movie", panel);
		Movie movie = panel.GetComponent<Movie>();
		foreach (string[] ad in new[] { new[] { "movie", "ViewMovie" }, new[] { "popup", "ViewPopup" }, new[] { "movie3", "ViewMovie3" } })
		{
			GameObject button = Button(panel, "btn_" + ad[0], panel, ad[1]).gameObject;
			Set(movie, "btn_" + ad[0], button.AddComponent<UISprite>());
			button.AddComponent<BoxCollider>();
			Set(movie, "label_time_" + ad[0], Child(panel, "label_time_" + ad[0], typeof(UILabel)).GetComponent<UILabel>());
		}
		Set(movie, "label_mycashcount", Child(panel, "label_mycashcount", typeof(UILabel)).GetComponent<UILabel>());
		Button(panel, "btn_movieclose", panel, "Close");
	}

	/// <summary>The season shop's village icon and UI_MENU/SEASONSHOP: the scroll view it fills with its
	/// items (named after their keys) and the red socks' label.</summary>
	static void SeasonShopPrefab(MenuManager menu)
	{
		Button(null, "mainicon_seasonshop", menu.gameObject, "OpenSeasonShop");
		GameObject prefab = Prefab("SEASONSHOP", typeof(SeasonShop));
		if (prefab == null) return;
		SeasonShop shop = prefab.GetComponent<SeasonShop>();
		Set(shop, "scroll_shop", Child(prefab, "scroll_seasonshop", typeof(UIScrollView)).GetComponent<UIScrollView>());
		Set(shop, "label_coin", Child(prefab, "label_redsocks", typeof(UILabel)).GetComponent<UILabel>());
	}

	/// <summary>The packages: the village icons of the shop's package tab, the monthly, level-up and
	/// character packs (the first two with the mark of an owned pack) and the star pack's sale (shown
	/// while it lasts); the level-up pack's panel with its levels' rows ("1" .. "40", each with its
	/// "button" that takes the level's present); the monthly, star and character packs' prefabs with
	/// their buy and close buttons.</summary>
	static void Packages(MenuManager menu)
	{
		Button(null, "mainicon_package", menu.gameObject, "OpenShopPack");
		Set(menu, "obj_pack_monthcash", Child(Button(null, "mainicon_packmonth", menu.gameObject, "OpenMonthPack").gameObject, "obj_pack_monthcash"));
		Set(menu, "obj_pack_levelup", Child(Button(null, "mainicon_packlevelup", menu.gameObject, "OpenLevelupPack").gameObject, "obj_pack_levelup"));
		Button(null, "mainicon_packchar", menu.gameObject, "OpenCharacterPack");
		GameObject star = Button(null, "obj_banjjack", menu.gameObject, "OpenBanjjackPack").gameObject;
		Set(menu, "obj_banjjack", star);
		Set(menu, "label_banjjack_time", Child(star, "label_banjjack_time", typeof(UILabel)).GetComponent<UILabel>());

		// The level-up pack's panel stands in the scene (its Start fills it, then hides it).
		GameObject level = Root("panel_packlevel", typeof(Package_Levelup));
		Set(menu, "panel_packlevel", level);
		Package_Levelup levelup = level.GetComponent<Package_Levelup>();
		GameObject rows = Child(level, "scroll_packlevel", typeof(UIScrollView));
		Set(levelup, "scrollview", rows.GetComponent<UIScrollView>());
		Set(levelup, "transScroll", rows.transform);
		foreach (int lv in new[] { 1, 5, 10, 15, 20, 25, 30, 35, 40 })
		{
			GameObject row = Child(rows, lv.ToString());
			foreach (string label in new[] { "label_name", "label_gold", "label_food", "label_cash" }) Child(row, label, typeof(UILabel));
			GameObject take = Button(row, "button", level, "BringLevelPresent").gameObject;
			take.AddComponent<UISprite>();
			take.AddComponent<BoxCollider>();
			Child(take, "label_btn", typeof(UILabel));
		}
		Button(level, "btn_packlevel_close", level, "ClosePackInfo");

		GameObject month = Prefab("MONTH_PACKAGE", typeof(Package_Month));
		if (month != null) Button(month, "btn_packmonth_close", month, "ClosePackInfo");
		GameObject starPack = Prefab("BANJJACK_PACKAGE", typeof(Package_BanJjack));
		if (starPack != null)
		{
			Package_BanJjack sale = starPack.GetComponent<Package_BanJjack>();
			sale.itemroot_view = Child(starPack, "scroll_banjjack", typeof(UIScrollView)).GetComponent<UIScrollView>();
			sale.itemroot_trans = Child(sale.itemroot_view.gameObject, "root_banjjack").transform;
			sale.label_time = Child(starPack, "label_banjjack_left", typeof(UILabel)).GetComponent<UILabel>();
			Button(starPack, "btn_banjjack_buy", starPack, "BuyPackage");
			Button(starPack, "btn_banjjack_close", starPack, "ClosePackInfo");
		}
		GameObject character = Prefab("CHARACTER_PACKAGE", typeof(Package_Character));
		if (character != null)
		{
			foreach (string hero in new[] { "hark", "frank", "miho", "drain" })
				Set(character.GetComponent<Package_Character>(), "label_" + hero, Child(character, "label_" + hero, typeof(UILabel)).GetComponent<UILabel>());
			Button(character, "btn_packchar_buy", character, "BuyPackage");
			Button(character, "btn_packchar_close", character, "ClosePackInfo");
		}
	}

	/// <summary>A UI_MENU prefab with its script, the first time the village loads (null once it is set
	/// up: the loaded prefab stays). The script is added as to a prefab, with no fields filled yet.</summary>
	static GameObject Prefab(string name, Type script)
	{
		GameObject prefab = Resources.Load("UI_MENU/" + name) as GameObject;
		if (prefab.GetComponentsInChildren<MonoBehaviour>(true).Length > 0) return null;
		prefab.AddComponent(script);
		return prefab;
	}
}
