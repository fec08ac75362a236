using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// One run of the game for a test, as the start (host/) joins it: the server stand-in on a free port, a
/// data folder of its own, a fresh player with the scene table, started on the splash. The game's
/// singletons are made anew, as in a new process.
/// </summary>
sealed class GameRun : IDisposable
{
	public readonly GameServer Server;
	/// <summary>The server stand-in's state, for what a test sets up or reads back on the server's side.</summary>
	public readonly Store Store;
	readonly string dir, workingDirectory = Directory.GetCurrentDirectory(); // the tool build moves it into dir

	/// <summary>pastStart: new accounts start past the tutorial (and named), as the tests of later
	/// jobs take them; false: as the server makes them, at the tutorial's start.</summary>
	public GameRun(bool pastStart = true)
	{
		dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		Server = GameServer.Start(0, Path.Combine(dir, "server"));
		Store = (Store)typeof(GameServer).GetField("store", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Server);
		Store.NewUsersPastStart = pastStart;
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
		Environment.SetEnvironmentVariable("GAME_CHAT_ADDRESS", "127.0.0.1:" + Server.ChatPort);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(dir, "persistent"));
		foreach (Type type in typeof(DataBase).Assembly.GetTypes())
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.FieldType == type && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
		Player.Reset();
		Scenes.Register();
		Player.Start("SplashDummy");
	}

	/// <summary>Runs frames until the condition holds, at most 30000 (some 17 minutes of game time; the longest
	/// battle of the tests took 6305), however slow the machine; the requests run on other threads, so each
	/// frame leaves them a moment.</summary>
	public static void RunUntil(Func<bool> done, string what)
	{
		for (int frame = 0; !done(); frame++)
		{
			Assert.True(frame < 30000, "timed out waiting for " + what + " in scene " + Player.SceneName);
			Player.Frame();
			Thread.Sleep(1);
		}
	}

	public static void Click(string name)
	{
		GameObject button = Player.FindActive(name);
		Assert.True(button != null, name + " is not active in scene " + Player.SceneName);
		Player.Click(button);
	}

	/// <summary>The first active object of that name under the active object parent; null where either is not.</summary>
	public static GameObject Under(string parent, string name)
	{
		GameObject root = Player.FindActive(parent);
		return root == null ? null : Array.Find(root.GetComponentsInChildren<Transform>(), t => t.name == name)?.gameObject;
	}

	/// <summary>As the start's "click parent/name": a touch on the active object name under the active object parent.</summary>
	public static void Click(string parent, string name)
	{
		GameObject button = Under(parent, name);
		Assert.True(button != null, name + " is not active under " + parent + " in scene " + Player.SceneName);
		Player.Click(button);
	}

	/// <summary>From the village: theme 1's tile, then the box of its stage 1, which opens the stage panel.</summary>
	public static void OpenStageOne()
	{
		Click("bosstileboxRoot", "1");
		RunUntil(() => Under("stagelinebox", "1") != null, "the stage line");
		Click("stagelinebox", "1");
		RunUntil(() => Player.FindActive("btn_start") != null, "the stage panel");
	}

	/// <summary>From the village: the infinity dungeon's icon, the floor's icon on its first page, then the floor's panel's start.</summary>
	public static void StartInfinityFloor(string floor)
	{
		Click("btn_infinity");
		RunUntil(() => Under("INFINITY(Clone)", floor) != null, "the floors");
		Click("INFINITY(Clone)", floor);
		RunUntil(() => Player.FindActive("root_info") != null, "the stage panel");
		Click("root_info", "btn_start");
	}

	/// <summary>From the village: the house's menu, then its icon to the house. The house's index.</summary>
	public static string OpenHouse()
	{
		string house = SaveLoadManager.Instance.buildingList.Keys.First(k => k.StartsWith("myzip_")).Split('_')[1];
		Click(house, "tile");
		Click("buildInfoIcon2");
		RunUntil(() => Player.FindActive("MYZIP(Clone)") != null, "the house");
		return house;
	}

	/// <summary>A started stage: its story, where it opens with one, skipped to its end, then the battle in
	/// its countdown.</summary>
	public static GameManager ToTheBattle()
	{
		RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && GameManager.Instance.readying
			|| Player.SceneName == "MainStory" && Player.FindActive("btn_nextclick") != null, "the battle");
		if (Player.SceneName == "MainStory") Click("btn_skip");
		RunUntil(() => Player.SceneName == "Game" && GameManager.Instance != null && GameManager.Instance.readying, "the battle");
		return GameManager.Instance;
	}

	/// <summary>From the village (or from its stage panel, opened): stage 1 started and played to its end (PlayBattle).</summary>
	public static GameManager PlayStageOne(bool opened = false)
	{
		if (!opened) OpenStageOne();
		Click("btn_start");
		GameManager game = ToTheBattle();
		RunUntil(() => { PlayBattle(); return game.GetGameFinish(); }, "the end of the battle");
		return game;
	}

	/// <summary>From the village: stage 1 started, its story skipped, the battle past its countdown.</summary>
	public static GameManager StartStageOne()
	{
		OpenStageOne();
		Click("btn_start");
		GameManager game = ToTheBattle();
		RunUntil(() => !game.readying, "the countdown");
		return game;
	}

	/// <summary>A battle's end: a win's reward box where the mode gives one, then the result.</summary>
	public static void ToTheResult()
	{
		RunUntil(() => Player.FindActive("resultObj") != null || Player.FindActive("ItemSelect") != null, "the result");
		if (Player.FindActive("ItemSelect") != null)
		{
			Click("real_item1");
			RunUntil(() => Under("ItemSelect", "btn_next") != null, "the next button");
			Click("ItemSelect", "btn_next");
			RunUntil(() => Player.FindActive("resultObj") != null, "the result");
		}
	}

	/// <summary>A battle's end (ToTheResult), and the result's button back to the village.</summary>
	public static void BackToTheVillage()
	{
		ToTheResult();
		Click("resultObj", "btn_start");
		RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village again");
	}

	/// <summary>In a battle, as a player plays it: a soldier card that is ready sends its soldier down the lane of
	/// the monster nearest the hero, and once the hero can shoot again a touch on that monster, at its screen
	/// point (the battle's camera is pixel-perfect), sends the hero's shot there. Without soldiers, the hero's shots alone.</summary>
	public static void PlayBattle(bool soldiers = true)
	{
		GameManager game = GameManager.Instance;
		BaseUnit near = null;
		foreach (BaseUnit monster in MonsterManager.Instance.AliveMonsterScriptList)
			if (monster.state != BaseUnit.MonState.DEAD && (near == null || monster.trans.localPosition.x < near.trans.localPosition.x)) near = monster;
		if (near == null) return;
		for (int card = 0; card < 8 && soldiers; card++)
		{
			if (game.amountSolidier[card] == 0) continue;
			Player.Click(Player.FindActive("card_" + card));
			if (Player.FindActive("arrow_0") == null) continue;
			Click("arrow_" + near.track);
			break;
		}
		if (game.heroScript.state != BaseHero.HeroState.IDLE || !game.heroScript.attackLife) return;
		Vector3 aim = MonsterManager.Instance.SearchNearMonster(game.heroTrans.localPosition);
		if (aim == Vector3.zero) return;
		Vector3 camera = game.gameCamera.transform.position;
		Player.Touch(new Vector2(aim.x - camera.x + 640, aim.y + aim.z - camera.y + 360), null);
	}

	/// <summary>The text of the active label of that name.</summary>
	public static string Text(string name) { return Player.FindActive(name).GetComponent<UILabel>().text; }

	/// <summary>The player on the server.</summary>
	public User Me { get { lock (Store) return Store.State.Users[DataBase.Instance.uid]; } }

	/// <summary>A pet of that element and grade (its lowest, at level 1, unless named), given to the player on the
	/// server as the lab would make it in time; its code.</summary>
	public string GivePet(string type, string grade = "lowest", int level = 1)
	{
		lock (Store)
		{
			string code = Store.NextId();
			Me.Pets.Add(new Pet { Code = code, Type = type, Grade = grade, Level = level });
			return code;
		}
	}

	/// <summary>A request to the server stand-in as a panel sends it, for the player: what a step that
	/// another panel takes would send.</summary>
	public string Post(string path, params string[] fields)
	{
		Dictionary<string, string> form = new Dictionary<string, string> { { "uid", DataBase.Instance.uid } };
		for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
		using (HttpClient http = new HttpClient())
			return http.PostAsync(Server.Url + "/SCRIPTS/" + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
	}

	/// <summary>From the splash to the village: the terms accepted, the download taken, the title touched.</summary>
	public void BootToVillage()
	{
		BootToStart();
		RunUntil(() => Player.SceneName == "Menu" && Player.FindActive("label_gold") != null, "the village");
		Player.Frames(2);
	}

	/// <summary>From the splash to the title's touch: the terms accepted, the download taken.</summary>
	public void BootToStart()
	{
		RunUntil(() => Player.FindActive("btn_promiss") != null, "the terms panel");
		Click("btn_promiss1");
		Click("btn_promiss2");
		Click("btn_promiss");
		RunUntil(() => Player.FindActive("popupBtn") != null, "the download prompt");
		Click("popupBtn");
		RunUntil(() => Player.SceneName == "Title", "the title");
		Click("btn_start");
	}

	/// <summary>The player at that level on the server and in PlayerPrefs, then the village again, through
	/// Loading, until its Start has run (it sets menuMng anew) and the icon shows.</summary>
	public void ReloadVillageAtLevel(int level, string icon)
	{
		lock (Store) Store.State.Users[DataBase.Instance.uid].Set("playerlevel", level);
		PlayerPrefs.SetInt("playerlevel", level);
		SceneManager.Instance.LoadScene("Menu");
		RunUntil(() => SaveLoadManager.Instance.menuMng != null && Player.FindActive(icon) != null, icon);
	}

	public void Dispose()
	{
		Player.Quit();
		Player.Reset();
		Server.Stop();
		Directory.SetCurrentDirectory(workingDirectory);
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}
}
