using UnityEngine;
using Xunit;

/// <summary>
/// The rules of the battle manager's members that the battle's units and result screens rest on:
/// the outcome ends the battle, kills count per monster for the missions, gathered resources add
/// up on screen, and pause keeps the speed it stopped.
/// </summary>
public class GameManagerTests
{
	// The manager's object stays inactive so that it does not wake: Awake needs a whole battle.
	static GameManager NewManager()
	{
		Player.Reset();
		GameObject go = new GameObject("GameManager");
		go.SetActive(false);
		return go.AddComponent<GameManager>();
	}

	[Fact]
	public void Outcome_SettingItEndsTheBattleBeforeTheResultFinishes()
	{
		GameManager gm = NewManager();
		Assert.False(gm.GetGameEnd());

		gm.SetWin(GameManager.RESULT_DRAW);

		Assert.Equal(GameManager.RESULT_DRAW, gm.GetWin());
		Assert.True(gm.GetGameEnd());
		Assert.False(gm.GetGameFinish());
	}

	[Fact]
	public void Hunts_AddUpPerMonsterApartForSupportAndMainMissions()
	{
		GameManager gm = NewManager();

		gm.AddSupportHunt("slimewater");
		gm.AddSupportHunt("slimewater", 2);
		gm.AddMainHunt("slime");

		Assert.Equal(3, gm.supportmissionIngame["slimewater"]);
		Assert.Equal(1, gm.mainmissionIngame["slime"]);
		Assert.False(gm.supportmissionIngame.ContainsKey("slime"));
	}

	[Fact]
	public void Gathered_ResourcesAddUpAndGoldIsShown()
	{
		GameManager gm = NewManager();
		gm.info_gold = new GameObject("info_gold").AddComponent<UILabel>();

		gm.SetInfoGold(10);
		gm.SetInfoGold(5);
		gm.SetInfoFood(7);
		gm.SetInfoDarkSoul(3);

		Assert.Equal(15, gm.gamegold);
		Assert.Equal("15", gm.info_gold.text);
		Assert.Equal(7, gm.gamefood);
		Assert.Equal(3, gm.gamedarksoul);
	}

	[Fact]
	public void Pause_StopsTimeResumesAtTheFormerSpeedAndNotOnceDecided()
	{
		GameManager gm = NewManager();
		gm.optionObj = new GameObject("option");
		gm.optionObj.SetActive(false);
		Time.timeScale = 2f;
		gm.gameTimeScale = 2f;
		try {
			gm.ClickPause();
			Assert.True(gm.pause);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(gm.optionObj.activeSelf);

			gm.ClickPause();
			Assert.False(gm.pause);
			Assert.Equal(2f, Time.timeScale);
			Assert.Equal(2f, gm.gameTimeScale);
			Assert.False(gm.optionObj.activeSelf);

			gm.SetWin(GameManager.RESULT_WIN);
			gm.ClickPause();
			Assert.False(gm.pause);
			Assert.Equal(2f, Time.timeScale);
		}
		finally {
			Time.timeScale = 1f;
		}
	}
}
