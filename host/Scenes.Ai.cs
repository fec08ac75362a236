// The start's scene table, its part for the AI battle: what the UI_MENU prefab AIBATTLE and its rows held
// that AiBattle needs (the village icon btn_ai is in Scenes.Modes.cs).
using UnityEngine;

static partial class Scenes
{
	static void AiBattle()
	{
		AiBattle ai = Prefab<AiBattle>("UI_MENU/AIBATTLE");
		if (ai == null) return;
		// The three tabs (opponents, ranking, battle record), each with the back it shows.
		string[] tabs = { "menu_userlist", "menu_rank", "menu_battlelist" };
		ai.out_menu = new UISprite[3];
		ai.rootback = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject tab = Part(ai, tabs[i]);
			ai.out_menu[i] = tab.GetComponent<UISprite>();
			Sends(tab, ai.gameObject, "ChangeMenu");
			ai.rootback[i] = Part(ai, "rootback_" + i);
		}
		Real(ai, "root_list_user", typeof(UIScrollView));
		Real(ai, "root_list_rank", typeof(UIScrollView));
		Real(ai, "root_list_battle", typeof(UIScrollView));
		// An opponent's row: a tap shows the army, its btn_battle opens the boosters.
		GameObject row = Resources.Load("UI/aibattle_userlist") as GameObject;
		Sends(row, ai.gameObject, "ClickFriend");
		Sends(row.transform.Find("btn_battle").gameObject, ai.gameObject, "StartAI");
		// The boosters: a part of the panel, copied with it; a tick each (found by its parent's name), then the start.
		Object.Destroy(ai.popup_booster);
		ai.popup_booster = Part(ai, "popup_booster");
		foreach (string booster in new[] { "booster_attack", "booster_shield" })
			Sends(ai.popup_booster.transform.Find(booster).Find("btn_check").gameObject, ai.gameObject, "BoosterClick");
		Sends(ai.popup_booster.transform.Find("btn_gamestart").gameObject, ai.gameObject, "BoosterGameStart");
	}

	/// <summary>What the battle scene held for the AI battle: the icon of the opponent's hero on its gauge, and
	/// the three gates between the heroes (the player's at x -350, the opponent's at 1550), the first nearest
	/// the player.</summary>
	static void AiGame(GameManager game)
	{
		Child(game.aihpGuage.gameObject, "icon", typeof(UISprite));
		Elements(game, "aigateObj", 3);
		for (int i = 0; i < 3; i++) game.aigateObj[i].transform.localPosition = new Vector3(120 + 465 * i, 0, 0);
	}
}
