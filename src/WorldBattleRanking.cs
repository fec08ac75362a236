using UnityEngine;
using System.Collections;

/// <summary>
/// The world battle panel of the village (UI_MENU/WORLDBATTLE): the player's world battle score
/// (the "bugle" save value) and the search that starts a battle against another village, as the
/// result screen's search does: a warning first when the gold or food storage is full, then
/// SaveLoadManager.SetInfo_WorldBattleUser finds a target and the WorldBattle scene loads.
/// </summary>
public class WorldBattleRanking : MonoBehaviour
{
	public UILabel label_bugle;
	public UILabel label_nick;

	private MenuManager menuMng;

	public void StartInit(MenuManager _menu)
	{
		menuMng = _menu;
	}

	public void Init()
	{
		label_nick.text = DataBase.Instance.nick;
		label_bugle.text = SaveLoadManager.Instance.GetSaveData("bugle");
	}

	/// <summary>
	/// The search button.
	/// </summary>
	void SearchWorldbattle()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		CommonValue.Instance.worldbattle_fullgold = SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold();
		CommonValue.Instance.worldbattle_fullfood = SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood();

		string comment = " ";
		if (CommonValue.Instance.worldbattle_fullgold)
			comment += Language.Instance.GetText(339) + " ";
		if (CommonValue.Instance.worldbattle_fullfood)
			comment += Language.Instance.GetText(340) + " ";

		if (CommonValue.Instance.worldbattle_fullgold || CommonValue.Instance.worldbattle_fullfood)
			menuMng.OpenPopupWindow(Language.Instance.GetText(349) + "\n\n" + comment, gameObject, "StartWorldBattle");
		else
			StartWorldBattle();
	}

	void StartWorldBattle()
	{
		// What the battle scene needs of the player's own village, as a revenge battle sets it.
		CommonValue.Instance.worldbattle_mygold = SaveLoadManager.Instance.GetProperty("gold");
		CommonValue.Instance.worldbattle_myfood = SaveLoadManager.Instance.GetProperty("food");
		CommonValue.Instance.worldbattle_mycost = SaveLoadManager.Instance.GetSupply();
		CommonValue.Instance.worldbattle_myziplevel = SaveLoadManager.Instance.GetMyzipLevel();
		CommonValue.Instance.worldbattle_maxgold = SaveLoadManager.Instance.GetMaxGold();
		CommonValue.Instance.worldbattle_maxfood = SaveLoadManager.Instance.GetMaxFood();
		CommonValue.Instance.worldbattle_isFriendly = false;
		CommonValue.Instance.worldbattle_isRevenge = false;
		StartCoroutine(RealOpenWorldBattle());
	}

	IEnumerator RealOpenWorldBattle()
	{
		yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_WorldBattleUser(1, Constants.CODE_GOLD));
		if (CommonValue.Instance.worldbattle_id != string.Empty)
			SceneManager.Instance.LoadScene("WorldBattle");
	}

	public void Close()
	{
		AudioManager.Instance.Play(72);
		menuMng.ClosePopupWorldCheck(gameObject);
		gameObject.SetActive(false);
	}
}
