using UnityEngine;
using Xunit;

/// <summary>
/// The village's menus and panels, through the game's own scripts as the start (host/) joins them: the
/// options' switches (Option), the top bar's maximums and the message popup's close button (MenuManager),
/// and the stage panel's other buttons (StageInfo).
/// </summary>
public class PanelTests
{
	[Fact]
	public void TheOptionsSwitchesAreStoredAndShownAgain()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.Click("menu_option");
			GameRun.Click("sound");
			Assert.True(Player.FindActive("check_charauto") != null);
			foreach (string button in new[] { "sound_push", "sound_vibe", "btn_barracks", "btn_charauto", "btn_solauto" }) GameRun.Click(button);
			foreach (string option in new[] { "push", "viberate", "barracks", "charauto", "solauto" }) Assert.Equal(0, PlayerPrefs.GetInt("option_" + option, 1));
			Assert.False(CommonValue.Instance.ingame_auto_char);
			Assert.False(CommonValue.Instance.ingame_auto_solidier);
			GameRun.Click("btn_option_close");

			// Opened again, the switches show what was stored.
			GameRun.Click("sound");
			Assert.Equal("option_sound_off", Player.FindActive("sound_push").GetComponent<UISprite>().spriteName);
			Assert.Equal("option_sound_off", Player.FindActive("sound_vibe").GetComponent<UISprite>().spriteName);
			foreach (string check in new[] { "check_barracks", "check_charauto", "check_solauto" }) Assert.Null(Player.FindActive(check));
			GameRun.Click("btn_charauto");
			Assert.NotNull(Player.FindActive("check_charauto"));
			Assert.Equal(1, PlayerPrefs.GetInt("option_charauto", 0));
			Assert.True(CommonValue.Instance.ingame_auto_char);
		}
	}

	[Fact]
	public void TheTopBarShowsItsMaximumsAndAMessageCloses()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.Click("slider_gold");
			Assert.Equal("Held: " + SaveLoadManager.Instance.GetProperty("gold") + "\nMax: " + SaveLoadManager.Instance.GetMaxGold(), GameRun.Text("label_maxgold"));
			GameRun.Click("slider_food");
			Assert.Equal("Held: " + SaveLoadManager.Instance.GetProperty("food") + "\nMax: " + SaveLoadManager.Instance.GetMaxFood(), GameRun.Text("label_maxfood"));
			GameRun.Click("slider_charexp");
			Assert.StartsWith("Exp: " + SaveLoadManager.Instance.GetPlayerExp() + "\nNext: ", GameRun.Text("label_maxexp"));
			// Two seconds later each is hidden again.
			Player.Frames(61);
			foreach (string back in new[] { "backmax_gold", "backmax_food", "backmax_exp" }) Assert.Null(Player.FindActive(back));

			// A message (the rematch sent before every building is placed) closes with its button.
			Player.Frames(60);
			GameRun.Click("mainicon_rematch");
			GameRun.Click("btn_rematchok");
			Assert.Equal("Place every building first.", GameRun.Text("label_window"));
			GameRun.Click("popup_window_btn_close");
			Assert.Null(Player.FindActive("popup_window"));
		}
	}
}
