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
		// A ranker's row: a tap shows the army, its btn_friend asks the ranker (the row's name) to be a friend.
		GameObject rank = Resources.Load("UI/aibattle_ranklist") as GameObject;
		Sends(rank, ai.gameObject, "ClickFriend");
		Sends(rank.transform.Find("btn_friend").gameObject, ai.gameObject, "AskFriend");
		// A record's row: a tap shows the army, a lost one's btn_revenge opens the boosters against that opponent
		// (its btn_replay sends nothing: no script of the game handles a replay).
		GameObject record = Resources.Load("UI/aibattle_battlelist") as GameObject;
		Sends(record, ai.gameObject, "ClickFriend");
		Sends(record.transform.Find("btn_revenge").gameObject, ai.gameObject, "StartAI");
		// The boosters: a part of the panel, copied with it; a tick each (found by its parent's name), then the start.
		Object.Destroy(ai.popup_booster);
		ai.popup_booster = Part(ai, "popup_booster");
		foreach (string booster in new[] { "booster_attack", "booster_shield" })
			Sends(ai.popup_booster.transform.Find(booster).Find("btn_check").gameObject, ai.gameObject, "BoosterClick");
		Sends(ai.popup_booster.transform.Find("btn_gamestart").gameObject, ai.gameObject, "BoosterGameStart");
		Sends(ai.popup_booster.transform.Find("btn_close").gameObject, ai.gameObject, "CloseBooster");
		AiRightSide(ai);
	}

	/// <summary>The panel's right side, beside each tab's list: its icons "icon_score" (the player's
	/// score, "inner_myscore", whose "btn_solidier" goes to the barracks) and "icon_result" (the rewards,
	/// "inner_result", with its side tabs "btn_rank" and "btn_join" and its "btn_result"); on the opponents' tab the list's
	/// refresh, "btn_refresh"; on the record's tab the attacks' and defences' icons and the sort by time,
	/// "btn_sort".</summary>
	static void AiRightSide(AiBattle ai)
	{
		GameObject panel = ai.gameObject;
		foreach (string part in new[] { "inner_myscore", "inner_result", "inner_pet" }) Put(ai, part, Part(ai, part));
		string[][] icons = { new[] { "btn_user_score", "btn_user_result" }, new[] { "btn_rank_score", "btn_rank_result" }, new[] { "btn_battle_score", null } };
		for (int i = 0; i < 3; i++)
		{
			Put(ai, icons[i][0], Sends(ai.rootback[i].transform.Find("icon_score").gameObject, panel, "ChangeRightMenu").GetComponent<UISprite>());
			if (icons[i][1] != null) Put(ai, icons[i][1], Sends(ai.rootback[i].transform.Find("icon_result").gameObject, panel, "ChangeRightMenu").GetComponent<UISprite>());
		}
		foreach (string side in new[] { "rank", "join" })
		{
			Put(ai, "btn_result_" + side, Sends(ai.inner_result.transform.Find("btn_" + side).gameObject, panel, "ChangeRight_Result").GetComponent<UISprite>());
			Put(ai, "inner_result_" + side, ai.inner_result.transform.Find("inner_result_" + side).gameObject);
		}
		// The rewards' button, lit while a reward waits: it takes them (AI/getMyAIResult.php) into the village's popup_result.
		Put(ai, "btn_result", Sends(ai.inner_result.transform.Find("btn_result").gameObject, panel, "GetMyAIResult").gameObject);
		Sends(ai.inner_myscore.transform.Find("btn_solidier").gameObject, panel, "GoSolidier");
		Sends(ai.rootback[0].transform.Find("btn_refresh").gameObject, panel, "ClickFriendRefresh");
		Put(ai, "label_refreshtime", ai.rootback[0].transform.Find("label_refreshtime").GetComponent<UILabel>());
		Put(ai, "btn_battle_attack", Sends(ai.rootback[2].transform.Find("icon_list_attack").gameObject, panel, "ChangeBattleList").GetComponent<UISprite>());
		Put(ai, "btn_battle_shield", Sends(ai.rootback[2].transform.Find("icon_list_shield").gameObject, panel, "ChangeBattleList").GetComponent<UISprite>());
		GameObject sort = Sends(ai.rootback[2].transform.Find("btn_sort").gameObject, panel, "ClickBattleSortType").gameObject;
		Put(ai, "battlelist_sort_icon", sort.transform.Find("battlelist_sort_icon").gameObject);
		Put(ai, "battlelist_sort_label", sort.transform.Find("battlelist_sort_label").GetComponent<UILabel>());
	}

	/// <summary>What the battle scene held for the AI battle: the icon of the opponent's hero on its gauge, and
	/// the three gates between the heroes (the blanks that Fill gave GameManager's sized array; the player's at x -350, the opponent's at 1550), the first nearest
	/// the player.</summary>
	static void AiGame(GameManager game)
	{
		Child(game.aihpGuage.gameObject, "icon", typeof(UISprite));
		for (int i = 0; i < 3; i++) game.aigateObj[i].transform.localPosition = new Vector3(120 + 465 * i, 0, 0);
	}
}
