using System.Collections.Generic;
using System.Reflection;
using Xunit;

/// <summary>
/// The pig race, through the game's own scripts as the start joins them: from the village of a
/// level 15 player the race's icon, its confirm popup, the race loaded from the server (PIGRACE/*.php), its start on the clock, and home again.
/// </summary>
public class PigRaceTests
{
	[Fact]
	public void OpenThePigRaceRunItAndComeHome()
	{
		using (GameRun run = new GameRun())
		{
			run.BootToVillage();
			run.ReloadVillageAtLevel(15, "mainicon_pigrace");

			GameRun.Click("mainicon_pigrace");
			GameRun.RunUntil(() => UnityEngine.Player.FindActive("popup_window_btn_blue") != null, "the confirm popup");
			GameRun.Click("popup_window_btn_blue");
			GameRun.RunUntil(() => UnityEngine.Player.SceneName == "PigRacing", "the race");
			// The race's racers placed from the server; the clock moved to two seconds before its start.
			FieldInfo pigs = typeof(PigManager).GetField("pigList", BindingFlags.Instance | BindingFlags.NonPublic);
			GameRun.RunUntil(() => PigManager.Instance != null && ((List<UnityEngine.GameObject>)pigs.GetValue(PigManager.Instance)).Count == 6, "the racers");
			DataBase.Instance.serverTime = ((System.DateTime)typeof(PigManager).GetField("endTime", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PigManager.Instance)).AddSeconds(-2);
			GameRun.RunUntil(() => PigManager.Instance.startLabel.enabled, "the start count");
			FieldInfo running = typeof(PigManager).GetField("startRun", BindingFlags.Instance | BindingFlags.NonPublic);
			GameRun.RunUntil(() => (bool)running.GetValue(PigManager.Instance) && !PigManager.Instance.startLabel.enabled, "the pigs released");
			GameRun.RunUntil(() => ((List<UnityEngine.GameObject>)pigs.GetValue(PigManager.Instance)).TrueForAll(p => p.transform.localPosition.x > -520), "the pigs running");

			GameRun.Click("btn_home");
			GameRun.RunUntil(() => UnityEngine.Player.SceneName == "Menu" && UnityEngine.Player.FindActive("label_gold") != null, "the village again");
		}
	}
}
