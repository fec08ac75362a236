using Xunit;

/// <summary>
/// The rules of the state that scenes hand on through CommonValue: the menu's pending stage
/// openings, continue mode, the soldier slots and the world battle tiers.
/// </summary>
public class CommonValueTests
{
	readonly CommonValue cv = CommonValue.Instance;

	[Fact]
	public void ResetStageOpen_DropsEveryPendingOpeningButTheModeOpening()
	{
		// What a won boss stage leaves for the menu (GameManager.ServerData).
		cv.selectTema = 2;
		cv.nextInfoOpenTema = 3;
		cv.nextInfoOpenStage = 1;
		cv.nextStarOpenTema = 3;
		cv.nextStarOpenStage = 1;
		cv.nextStarRewardStage = 60;
		cv.openMode_Tema = 3;

		cv.ResetStageOpen();

		Assert.Equal(new[] { -1, -1, -1, -1, -1, -1 },
			new[] { cv.selectTema, cv.nextInfoOpenTema, cv.nextInfoOpenStage, cv.nextStarOpenTema, cv.nextStarOpenStage, cv.nextStarRewardStage });
		Assert.Equal(3, cv.openMode_Tema);
		cv.openMode_Tema = -1;
	}

	[Fact]
	public void ContinueStop_KeepsTheResultForTheMenuAfterTheLifeEnds()
	{
		// StageInfo.OKContinue starts the run; a stop condition in GameResult_New ends it.
		cv.SetContinueResult(false);
		cv.SetContinueLife(true);
		Assert.True(cv.GetContinueLife());
		Assert.False(cv.GetContinueResult());

		cv.SetContinueLife(false);
		cv.SetContinueResult(true);
		Assert.False(cv.GetContinueLife());
		Assert.True(cv.GetContinueResult());

		// ContinueResult shows it once.
		cv.SetContinueResult(false);
		Assert.False(cv.GetContinueResult());
	}

	[Fact]
	public void SolidierSlots_FollowTheNameListAndMissNamesOutsideIt()
	{
		// The order of the card slots, the AI's arrays and the world battle's arrays.
		string[] names = { "shieldelemental", "goblinwarrior", "skeletonarcher", "goblinbig", "gabbywarrior", "goblinmagic", "mummybig", "reapermagic" };
		for (int i = 0; i < names.Length; i++) {
			Assert.Equal(i, cv.GetSolidierNum(names[i]));
			Assert.Equal(i, cv.ReturnSolidierNumber(names[i]));
		}
		Assert.Equal(-1, cv.GetSolidierNum("matfather"));
		Assert.True(CommonValue.isStringNull(""));
		Assert.True(CommonValue.isStringNull(null));
		Assert.False(CommonValue.isStringNull("x"));
	}

	[Fact]
	public void WorldBattleTear_BetterRanksKeepMoreInTheExchange()
	{
		Assert.Equal("90", cv.GetWorldBattleTear("tax", 1, 100));
		Assert.Equal("80", cv.GetWorldBattleTear("tax", 2, 100));
		Assert.Equal("60", cv.GetWorldBattleTear("tax", 50, 100));
		Assert.Equal("50", cv.GetWorldBattleTear("tax", 51, 100));
		// Unranked players are in the last tier.
		Assert.Equal("50", cv.GetWorldBattleTear("tax", 0, 0));
		Assert.Equal("5", cv.GetWorldBattleTear("tear", 0, 0));
	}

	[Fact]
	public void RuneGrades_AreNamedFromLowestToPrivate()
	{
		// Grades run from 1 (lowest) to 6 (private).
		for (int grade = 1; grade <= 6; grade++) {
			Assert.NotEqual(string.Empty, cv.GetRuneText("grade", grade));
		}
		Assert.Equal(string.Empty, cv.GetRuneText("grade", 0));
		Assert.Equal(string.Empty, cv.GetRuneText("grade", 7));
	}
}
