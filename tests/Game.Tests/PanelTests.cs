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
	public void TheQuestionsFormSendsAQuestionOfEachType_AndNoneWithItsTextEmpty()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.Click("menu_option");
			for (int type = 0; type < 3; type++)
			{
				GameRun.Click("qna");
				GameRun.Click("popup_qna", "title");
				GameRun.Click("popup_qna", "bot" + type);
				Assert.Null(GameRun.Under("popup_qna", "bot0"));
				GameRun.Under("popup_qna", "label_info").GetComponent<UIInput>().value = "question " + type;
				GameRun.Click("popup_qna", "btn_send");
				GameRun.RunUntil(() => Player.FindActive("popup_window") != null, "the answer");
				Assert.Equal(Language.Instance.GetText(432), GameRun.Text("label_window"));
				Assert.Null(Player.FindActive("popup_qna"));
				lock (run.Store) Assert.Equal(new[] { DataBase.Instance.id, type.ToString(), "question " + type }, run.Store.State.Questions[type][..3]);
				GameRun.Click("popup_window_btn_close");
			}

			// With its text empty the server refuses it, and the form stays open.
			GameRun.Click("qna");
			GameRun.Click("popup_qna", "btn_send");
			Player.Frames(30);
			Assert.NotNull(Player.FindActive("popup_qna"));
			lock (run.Store) Assert.Equal(3, run.Store.State.Questions.Count);
			GameRun.Click("popup_qna", "btn_close");
			Assert.Null(Player.FindActive("popup_qna"));
		}
	}

	[Fact]
	public void TheTopBarShowsItsMaximumsTheAchievementsSayNobodySignedInAndAMessageCloses()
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

			// Nobody signs in: the achievements icon says so.
			GameRun.Click("mainicon_achievement");
			Assert.Equal("nmo", Player.FindActive("PopupWindow").GetComponentInChildren<UILabel>().text);
			GameRun.Click("popup_button");
			Assert.Null(Player.FindActive("PopupWindow"));

			// A message (the rematch sent before every building is placed) closes with its button.
			Player.Frames(60);
			GameRun.Click("mainicon_rematch");
			GameRun.Click("btn_rematchok");
			Assert.Equal("Place every building first.", GameRun.Text("label_window"));
			GameRun.Click("popup_window_btn_close");
			Assert.Null(Player.FindActive("popup_window"));
		}
	}

	[Fact]
	public void TheStagePanelShowsItsMonstersAndRewardsGoesToPotionsBarracksAndTheStagesBesideAndItsStory()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// The stage line closes with its button.
			GameRun.Click("bosstileboxRoot", "1");
			GameRun.RunUntil(() => GameRun.Under("stagelinebox", "1") != null, "the stage line");
			GameRun.Click("stagebtn");
			Assert.Null(Player.FindActive("stagelinebox"));

			GameRun.OpenStageOne();
			StageInfo stage = SaveLoadManager.Instance.menuMng.panel_stageinfo.GetComponent<StageInfo>();
			// A monster's row shows it in the info window, a reward's row the item; gold shows nothing.
			GameObject monster = stage.scroll_enemy.transform.GetChild(0).gameObject;
			GameRun.Click("scroll_enemy", monster.name);
			Assert.Equal(DataBase.Instance.GetText("monsterInfo_title", "monster_" + monster.name.Split('_')[1]), GameRun.Under("panel_viewWindow", "label_title").GetComponent<UILabel>().text);
			GameRun.Click("panel_viewWindow", "btn_close");
			Assert.Null(Player.FindActive("panel_viewWindow"));
			GameRun.Click("scroll_reward", "gold");
			Assert.Null(Player.FindActive("panel_viewWindow"));
			Transform item = System.Array.Find(stage.scroll_reward.GetComponentsInChildren<Transform>(), t => t.parent == stage.scroll_reward.transform && int.TryParse(t.name, out _));
			GameRun.Click("scroll_reward", item.name);
			Assert.Equal(DataBase.Instance.GetText("itemInfo", item.name), GameRun.Under("panel_viewWindow", "label_title").GetComponent<UILabel>().text);
			GameRun.Click("panel_viewWindow", "btn_close");

			// The potions' button goes to the shop's potions, the barracks' to the barracks.
			GameRun.Click("btn_changepotion");
			Assert.NotNull(Player.FindActive("potionattack"));
			Assert.Null(Player.FindActive("panel_stageinfo"));
			GameRun.Click("btn_all_close");
			GameRun.OpenStageOne();
			GameRun.Click("btn_changebarracks");
			GameRun.RunUntil(() => Player.FindActive("root_sol") != null, "the barracks");
			GameRun.Click("btn_all_close");

			// Once stage 1 is cleared, stage 2's panel goes back to it, whose story plays again.
			GameRun.PlayStageOne();
			GameRun.BackToTheVillage();
			// The line shows stage 2 opening (its box takes no touch until then), then its panel opens.
			GameRun.RunUntil(() => Player.FindActive("panel_stageinfo") == null, "the village's start");
			GameRun.Click("bosstileboxRoot", "1");
			GameRun.RunUntil(() => GameRun.Under("stagelinebox", "2")?.GetComponent<tk2dUIItem>().enabled == true, "stage 2 open");
			GameRun.Click("stagelinebox", "2");
			GameRun.RunUntil(() => GameRun.Under("panel_stageinfo", "btn_start") != null, "stage 2's panel");
			stage = SaveLoadManager.Instance.menuMng.panel_stageinfo.GetComponent<StageInfo>();
			Assert.Null(GameRun.Under("panel_stageinfo", "btn_right"));
			Assert.Null(GameRun.Under("panel_stageinfo", "btn_story"));
			string two = stage.label_title.text;
			GameRun.Click("panel_stageinfo", "btn_left");
			GameRun.RunUntil(() => stage.label_title.text != two, "stage 1's panel");
			Assert.Null(GameRun.Under("panel_stageinfo", "btn_left"));
			GameRun.Click("panel_stageinfo", "btn_story");
			GameRun.RunUntil(() => Player.SceneName == "MainStory" && Player.FindActive("btn_skip") != null, "the story");
			GameRun.Click("btn_skip");
			GameRun.RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village again");
		}
	}
}
