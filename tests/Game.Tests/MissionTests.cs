using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The main missions, through the game's own scripts as the start joins them: one taken from the
/// village's icon, hunted in a battle and claimed, its reward by mail.
/// </summary>
public class MissionTests
{
	static string Label(string name) { return GameRun.Under("panel_mainmission", name).GetComponent<UILabel>().text; }

	[Fact]
	public void MainMission_Taken_HuntedInABattle_IsClaimed_NotBefore()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// The missions on offer; the slimes' one taken: it moves to the tab of those taken.
			GameRun.Click("mainicon_mainmission");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_poissible", "kill_slime") != null, "the missions");
			GameRun.Click("scrollview_left_poissible", "kill_slime");
			Assert.Equal("Defeat slimes", Label("label_title"));
			GameRun.Click("panel_mainmission", "btn_start");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_grid", "kill_slime") != null, "the mission taken");
			lock (run.Store) Assert.Equal(new[] { 0, 0 }, run.Me.MainMissions["kill_slime"]);

			// Not hunted yet: "0 / 3", and its button opens stage 1's panel instead of claiming.
			Assert.Equal("0 / 3", Label("label_hint"));
			Assert.Equal("Go", Label("label_btn"));
			GameRun.Click("panel_mainmission", "btn_start");
			Assert.Null(Player.FindActive("panel_mainmission"));
			GameRun.RunUntil(() => Player.FindActive("btn_start") != null, "the stage panel");
			lock (run.Store) Assert.Equal(0, run.Me.MainMissions["kill_slime"][1]);

			// Stage 1 won: its fire slimes fall, and the result tells the server how many.
			Assert.Equal(GameManager.RESULT_WIN, GameRun.PlayStageOne(true).GetWin());
			GameRun.BackToTheVillage();
			// The village opens the stage line at the next stage.
			GameRun.RunUntil(() => GameRun.Under("stagelinebox", "2") != null, "the stage line");
			lock (run.Store) Assert.True(run.Me.MainMissions["kill_slime"][0] >= 3);

			// The tab of those taken shows it finished; its button claims it, 300 gold by mail.
			GameRun.Click("mainicon_mainmission");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_poissible", "build_goldmine") != null, "the missions");
			GameRun.Click("panel_mainmission", "menu_2");
			Assert.True(GameRun.Under("scrollview_left_grid", "kill_slime").transform.Find("complete").gameObject.activeSelf);
			Assert.Equal("3 / 3", Label("label_hint"));
			Assert.Equal("Done", Label("label_btn"));
			GameRun.Click("panel_mainmission", "btn_start");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_grid", "kill_slime") == null, "the claim");
			Assert.Equal("All missions completed.", Label("emptyLabel"));
			lock (run.Store)
			{
				Assert.Equal(1, run.Me.MainMissions["kill_slime"][1]);
				Assert.Contains(run.Me.Mails, m => m.Tag == "#mainmission#" && m.Count == 300);
			}
		}
	}

	/// <summary>A mission of a kind the server counts (deletebuild): taken, a tree cleared at once from its menu
	/// (BUILD/deleteFinishBuilding.php counts it), then shown done and claimed.</summary>
	[Fact]
	public void ClearingATree_CountsTowardTheLandMission_WhichIsThenClaimed()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			GameRun.Click("mainicon_mainmission");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_poissible", "clear_tree") != null, "the missions");
			GameRun.Click("scrollview_left_poissible", "clear_tree");
			Assert.Equal("Clear the land", Label("label_title"));
			GameRun.Click("panel_mainmission", "btn_start");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_grid", "clear_tree") != null, "the mission taken");
			Assert.Equal("0 / 1", Label("label_hint"));
			GameRun.Click("panel_mainmission", "btn_start"); // Go: to the map

			string tree;
			lock (run.Store) tree = run.Me.Buildings.First(b => b.Type == "tree").Index;
			GameRun.Click(tree, "tile");
			GameRun.Click("buildInfoIcon1");
			GameRun.Click("btn_upgrade_now");
			GameRun.RunUntil(() => Player.FindActive(tree) == null, "the tree cleared");
			lock (run.Store) Assert.Equal(new[] { 1, 0 }, run.Me.MainMissions["clear_tree"]);

			GameRun.Click("mainicon_mainmission");
			GameRun.RunUntil(() => SaveLoadManager.Instance.mainmissionList["clear_tree"].nowcount == 1, "the count loaded");
			GameRun.Click("panel_mainmission", "menu_2");
			Assert.Equal("1 / 1", Label("label_hint"));
			Assert.Equal("Done", Label("label_btn"));
			GameRun.Click("panel_mainmission", "btn_start");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_grid", "clear_tree") == null, "the claim");
			lock (run.Store) Assert.Contains(run.Me.Mails, m => m.Tag == "#mainmission#" && m.Count == 300);
		}
	}
	/// <summary>The first pet's mission (lab, petcount_jjuguri): taken, a pet made in the lab (a jjuguri, the grade the lab
	/// makes) counts at once, and it is claimed; aimed at the lowest grade it waited for the pet's tenth level and evolution.</summary>
	[Fact]
	public void APetMadeInTheLab_CountsTowardTheFirstPetsMission_WhichIsThenClaimed()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			// A lab on the account (building it is the build list's job), and the player at level 3.
			string lab = run.Post("BUILD/CreateWorldBuilding.php", "name", "lab", "row", "50", "col", "56").Split('|')[1];
			run.Post("BUILD/LevelUpFinishWorldBuilding.php", "code", lab, "cash", "0");
			run.ReloadVillageAtLevel(3, lab);
			GameRun.Click("mainicon_mainmission");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_poissible", "pet_first") != null, "the missions");
			GameRun.Click("scrollview_left_poissible", "pet_first");
			GameRun.Click("panel_mainmission", "btn_start");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_grid", "pet_first") != null, "the mission taken");
			Assert.Equal(("0 / 1", "Go"), (Label("label_hint"), Label("label_btn")));
			GameRun.Click("panel_mainmission", "btn_close");

			GameRun.Click(lab, "tile");
			GameRun.Click("buildInfoIcon2");
			GameRun.Click("LAB(Clone)", "menu_pet");
			GameRun.Click("root_pet0", "lab_pet(Clone)");
			GameRun.RunUntil(() => SaveLoadManager.Instance.petInven.Count == 1, "the new pet");
			GameRun.Click("btn_all_close");

			GameRun.Click("mainicon_mainmission");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_poissible", "build_goldmine") != null, "the missions");
			GameRun.Click("panel_mainmission", "menu_2");
			GameRun.Click("scrollview_left_grid", "pet_first");
			Assert.Equal(("1 / 1", "Done"), (Label("label_hint"), Label("label_btn")));
			GameRun.Click("panel_mainmission", "btn_start");
			GameRun.RunUntil(() => GameRun.Under("scrollview_left_grid", "pet_first") == null, "the claim");
			lock (run.Store) Assert.Contains(run.Me.Mails, m => m.Tag == "#mainmission#" && m.Kind == "gold" && m.Count == 500);
		}
	}
}
