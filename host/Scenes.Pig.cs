// The start's scene table, the pig race's part: the race's buttons and the popups they open (the
// racers, the bet, the cash-in of won tickets, the ranking at the finish, the error popup), the finish
// line the leader crosses and the racer's box that crosses it.
using UnityEngine;

static partial class Scenes
{
	/// <summary>"btn_playerroster" (the racers), "btn_buy" (the bet) and "btn_sell" (the cash-in) each
	/// send OpenMenu with their name. The bet's popup holds a row a racer ("buy_0" .. "buy_5", the code
	/// reads the index after four letters) with "btn_leftleft", "btn_left", "btn_right" and
	/// "btn_rightright" (SetBuyCount), "gold", "btn_ok" (BuyTicket); the cash-in's "sell_grid", which
	/// the code fills with a row each won ticket ("inning_racer", whose buttons it joins to Regulate),
	/// "gold" and "btn_ok" (SellTicket); each popup's "btn_close" closes it (ParentClose). The ranking is
	/// named "_RANKING_", as OpenMenu tells it from the others.</summary>
	static void PigPopups(PigManager pig)
	{
		GameObject root = pig.gameObject;
		Set(pig, "panel_tuto", TutorialPanel());
		pig.TKcamera.gameObject.AddComponent<TweenPosition>();
		foreach (string name in new[] { "btn_playerroster", "btn_buy", "btn_sell" })
		{
			GameObject button = Button(root, name, root, "OpenMenu").gameObject;
			button.AddComponent<UISprite>();
			button.AddComponent<BoxCollider>();
			if (name != "btn_playerroster") Set(pig, name, button);
		}
		pig.timeLabel = Child(root, "timeLabel", typeof(UILabel)).GetComponent<UILabel>();
		pig.label_gold = Child(root, "label_gold", typeof(UILabel)).GetComponent<UILabel>();

		pig.Popup_player = Popup(root, "Popup_player");
		pig.roters_list = Rows(pig.Popup_player, "roter_", null, null);
		pig.Popup_buy = Popup(root, "Popup_buy");
		pig.buy_list = Rows(pig.Popup_buy, "buy_", root, "SetBuyCount");
		Child(pig.Popup_buy, "gold", typeof(UILabel));
		Button(pig.Popup_buy, "btn_ok", root, "BuyTicket");
		pig.Popup_sell = Popup(root, "Popup_sell");
		pig.sell_scroll = Child(pig.Popup_sell, "sell_scroll", typeof(UIScrollView)).GetComponent<UIScrollView>();
		pig.sell_grid = Child(pig.sell_scroll.gameObject, "sell_grid");
		Child(pig.Popup_sell, "gold", typeof(UILabel));
		Button(pig.Popup_sell, "btn_ok", root, "SellTicket");
		pig.popup_ranking = Popup(root, "_RANKING_");
		pig.rank_list = Rows(pig.popup_ranking, "rank_", null, null);

		pig.errorWindow = Popup(root, "errorWindow");
		pig.errorInfo = Child(pig.errorWindow, "errorInfo", typeof(UILabel)).GetComponent<UILabel>();
		pig.errorBtn = Button(pig.errorWindow, "errorBtn", root, "ParentClose").gameObject;
		// The note that fades in and out (its label, sides and frame are art: a blank grows them).
		pig.popup_invokeObj = Blank("popup_invokeObj");
		pig.popup_invokeObj.transform.SetParent(root.transform, false);
		pig.popup_invokeObj.SetActive(false);

		pig.pigRoot = Child(root, "pigRoot");
		// The finish line across the six lanes, short of the track's end (1990); the racer's box.
		BoxCollider line = Child(pig.pigRoot, "FinishCollider", typeof(BoxCollider)).GetComponent<BoxCollider>();
		line.transform.localPosition = new Vector3(1900, -105, 0);
		line.size = new Vector3(60, 500, 10);
		(Resources.Load("UI/pigplayer") as GameObject).GetComponent<BoxCollider>();
	}

	/// <summary>A popup, hidden, with its "btn_close".</summary>
	static GameObject Popup(GameObject root, string name)
	{
		GameObject popup = Child(root, name);
		Button(popup, "btn_close", root, "ParentClose");
		popup.SetActive(false);
		return popup;
	}

	/// <summary>A row a racer, named prefix + index; with the four count buttons where they send function.</summary>
	static GameObject[] Rows(GameObject popup, string prefix, GameObject target, string function)
	{
		GameObject[] rows = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			rows[i] = Blank(prefix + i);
			rows[i].transform.SetParent(popup.transform, false);
			if (function != null)
				foreach (string name in new[] { "btn_leftleft", "btn_left", "btn_right", "btn_rightright" }) Button(rows[i], name, target, function);
		}
		return rows;
	}
}
