// The start's scene table, the world battle beyond its map and soldier cards: the hero's card, the
// result's labels and its exchange of gold and food; and in the village, the side menu's record of
// the player's world battles with its detail popup (trophies, reward, revenge).
using UnityEngine;

static partial class Scenes
{
	/// <summary>The defender's name over the map (under the manager: the world battle panel's prefab has a
	/// label_nick of its own), the hero's card ("card_char", sent once), the result's labels (under infoRoot, which
	/// the result shows when it counts up), its search for another village ("btn_search") and its two
	/// exchange buttons, which open panel_exchange: "btn_exchange" trades (WORLDBATTLE/exchange.php),
	/// "btn_exchangeclose" closes it.</summary>
	static void WorldBattleParts(WorldBattle_Manager manager, WorldBattle_Result result)
	{
		Set(manager, "label_nick", Child(manager.gameObject, "label_nick", typeof(UILabel)).GetComponent<UILabel>());
		Set(manager, "charCardObj", Button(manager.gameObject, "card_char", manager.gameObject, "ClickChar").gameObject);
		GameObject info = Child(result.gameObject, "infoRoot");
		Set(result, "infoRoot", info);
		foreach (string label in new[] { "label_score", "label_complete", "label_gold", "label_food", "label_nosolidier" })
			Set(result, label, Child(info, label, typeof(UILabel)).GetComponent<UILabel>());
		Set(result, "btn_search", Button(result.gameObject, "btn_search", result.gameObject, "SearchWorldbattle").gameObject);
		result.btn_search.AddComponent<TweenPosition>();
		Set(result, "btn_exchange_gold", Button(info, "btn_exchange_gold", result.gameObject, "ClickExchange_gold_to_food").gameObject);
		Set(result, "btn_exchange_food", Button(info, "btn_exchange_food", result.gameObject, "ClickExchange_food_to_gold").gameObject);
		GameObject exchange = Child(result.gameObject, "panel_exchange");
		Set(result, "panel_exchange", exchange);
		foreach (string label in new[] { "label_mymoney_up", "label_mymoney_down", "label_exchange_smalltitle", "label_exchange_tax" })
			Set(result, label, Child(exchange, label, typeof(UILabel)).GetComponent<UILabel>());
		Button(exchange, "btn_exchange", result.gameObject, "ExchangeStart");
		Button(exchange, "btn_exchangeclose", result.gameObject, "CloseExchange");
		// The result's trophy captions hold their texts (750 looter ... 754 fastwin) through their ChangeLanguage, as the record's do.
		for (int i = 0; i < WbTrophies.Length; i++) result.boogleLabelObj[i].AddComponent<ChangeLanguage>().code = 750 + i;
		// So does "No soldiers were lost." (726), which the result turns on when none fell.
		result.label_nosolidier.gameObject.AddComponent<ChangeLanguage>().code = 726;
		Set(Object.FindObjectOfType(typeof(WorldBattle_BulletManager)), "menuMng", manager);
		ScrollSlots(manager.gameObject, manager.scroll_back, manager.scroll_img, manager.scroll_not);
		WorldBattleBodies();
	}

	/// <summary>What the bullets touch: a soldier's body ("img", its sprite) and shadow ("shadow"), which his
	/// side's tags mark, and a building's tile ("tile", tagged "world_building"), each a child of the one its
	/// hit goes to, in their prefabs.</summary>
	static void WorldBattleBodies()
	{
		GameObject npc = (GameObject)Resources.Load("UI/npc_worldbattlesolidier");
		WorldBattle_Character character = npc.GetComponent<WorldBattle_Character>();
		foreach (string[] part in new[] { new[] { "img", "sprite" }, new[] { "shadow", "shadowSprite" } })
		{
			npc.transform.Find(part[0]).GetComponent<BoxCollider>();
			Set(character, part[1], npc.transform.Find(part[0]).GetComponent<tk2dSprite>());
		}
		foreach (string tile in new[] { "UI/tile_worldbattlenormal", "UI/tile_worldbattletree" })
		{
			GameObject prefab = (GameObject)Resources.Load(tile);
			Set(prefab.GetComponent<WorldBattle_Building>(), "tile", prefab.transform.Find("tile").GetComponent<tk2dSprite>());
		}
	}

	static readonly string[] WbTrophies = { "looter", "defence", "myzip", "conqueror", "fastwin" };

	/// <summary>MainUI's side menu button of the world battle record ("menu_worldbattle"), its panel
	/// (hidden until opened) with the root the rows fill (UI/worldbattle_record, whose "icon_view" the
	/// code points at OpenWorldBattleInfo), and the detail popup: its labels, the eight soldier slots,
	/// the five trophies ("result_looter" ...) that each show their caption for two seconds,
	/// "btn_bringreward", "btn_revenge" and "btn_battleinfoclose".</summary>
	static void WorldBattleRecord()
	{
		MainUI ui = (MainUI)Object.FindObjectOfType(typeof(MainUI));
		ui.optionPanel[4] = Child(ui.gameObject, "panel_worldbattle");
		ui.optionPanel[4].SetActive(false);
		Button(ui.gameObject, "menu_worldbattle", ui.gameObject, "ClickOption");
		ui.root_worldbattle = Child(ui.optionPanel[4], "root_worldbattle", typeof(UIScrollView));
		GameObject popup = Child(ui.gameObject, "popup_battleinfo");
		ui.popup_battleinfo = popup;
		foreach (string label in new[] { "nickname", "level", "gold", "food", "titleloot" })
			Set(ui, "label_worldbattle_" + label, Child(popup, "label_worldbattle_" + label, typeof(UILabel)).GetComponent<UILabel>());
		ui.img_worldbattle_solidier = new UISprite[8];
		ui.label_worldbattle_solidier = new UILabel[8];
		for (int i = 0; i < 8; i++)
		{
			ui.img_worldbattle_solidier[i] = Child(popup, "img_worldbattle_solidier" + i, typeof(UISprite)).GetComponent<UISprite>();
			ui.label_worldbattle_solidier[i] = Child(popup, "label_worldbattle_solidier" + i, typeof(UILabel)).GetComponent<UILabel>();
		}
		for (int i = 0; i < WbTrophies.Length; i++)
		{
			string trophy = WbTrophies[i];
			Set(ui, "img_worldbattle_result_" + trophy, Button(popup, "result_" + trophy, ui.gameObject, "ClickWbLabel").gameObject.AddComponent<UISprite>());
			// Its caption holds its text (750 looter ... 754 fastwin) through its ChangeLanguage, set on Start.
			GameObject caption = Child(popup, "label_worldbattle_result_" + trophy, typeof(UILabel), typeof(DisableObject), typeof(ChangeLanguage));
			caption.GetComponent<ChangeLanguage>().code = 750 + i;
			caption.SetActive(false);
			Set(ui, "label_worldbattle_result_" + trophy, caption.GetComponent<UILabel>());
		}
		ui.btn_bringreward = Button(popup, "btn_bringreward", ui.gameObject, "BringWorldbattleReward").gameObject;
		ui.btn_revenge = Button(popup, "btn_revenge", ui.gameObject, "RevengeBattle").gameObject;
		Button(popup, "btn_battleinfoclose", ui.gameObject, "CloseWorldBattleInfo");
	}
}
