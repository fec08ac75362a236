// The start: plays the Unity player's part for the game's scripts. Starts the game server's stand-in
// on a free port of 127.0.0.1, points the game at it, registers the scene table (Scenes.cs), loads
// the first scene and reads typed commands, one a line, until `quit` or the end of the input:
//   frames N          runs N frames (each 1/30 s of game time and of real time)
//   click NAME        what a touch on the active object of that name sends
//                     (NAME/CHILD/...: the active object CHILD under the active object NAME, and so on)
//   input NAME TEXT   sets the UIInput of that object to TEXT and submits it
//   show NAME         the object's active state and the texts of the UILabels under it ("(off)" after
//                     the name of a label switched off or under an inactive object: not seen)
//   scene             the loaded scene
//   touch X Y [NAME]  a tap at the screen point X Y (pixels from the bottom left) over two frames: the
//                     finger goes down, then lifts; NAME, the object under it (there are no colliders
//                     to find it by), gets the press and the click
//   drag X1 Y1 X2 Y2 [NAME [N]]  the finger goes down at X1 Y1, moves to X2 Y2 over ten frames (or N),
//                     rests a frame and lifts; NAME, the object it went down on, gets the press and the release
//   right X Y         the mouse's right button at the screen point X Y: the pointer moves there and rests
//                     five frames, then the button is held a frame
//   back              the back key, for one frame
//   quit
// Each scene that loads is printed as "scene: NAME".
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using GameServerStandIn;
using UnityEngine;

static class Program
{
	static string shownScene;

	static void Main()
	{
		string data = Path.Combine(Directory.GetCurrentDirectory(), ".host");
		// A second player online with the first: GAME_SERVER_URL and GAME_CHAT_ADDRESS set to the first start's.
		GameServer server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
		{
			server = GameServer.Start(0, Path.Combine(data, "server"));
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
			Environment.SetEnvironmentVariable("GAME_CHAT_ADDRESS", "127.0.0.1:" + server.ChatPort);
		}
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_PATH")))
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(data, "persistent"));
		Console.WriteLine("server stand-in at " + Environment.GetEnvironmentVariable("GAME_SERVER_URL") + ", chat on " + Environment.GetEnvironmentVariable("GAME_CHAT_ADDRESS"));

		Scenes.Register();
		Player.Start("SplashDummy");
		PrintScene();

		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try { Run(line.Trim()); }
			catch (Exception e) { Console.WriteLine("error: " + e); }
		}
		Player.Quit();
		if (server != null) server.Stop();
	}

	static void Run(string line)
	{
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string name = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
		case "frames":
			int n;
			if (!int.TryParse(name, out n)) { Console.WriteLine("frames N"); return; }
			// A frame also lasts 1/30 s of real time, as on a device, so that the server's answers
			// (which come on other threads) arrive after as many frames as they would there.
			Stopwatch clock = Stopwatch.StartNew();
			for (int i = 0; i < n; i++)
			{
				Player.Frame();
				PrintScene();
				int wait = (int)((i + 1) * 1000L / 30 - clock.ElapsedMilliseconds);
				if (wait > 0) Thread.Sleep(wait);
			}
			break;
		case "click":
			GameObject button = Find(name);
			if (button != null && Player.Locked(button)) Console.WriteLine(name + ": locked (its collider is off), the touch reaches nothing");
			else if (button != null) Player.Click(button);
			break;
		case "input":
			GameObject field = Find(name);
			UIInput input = field == null ? null : field.GetComponent<UIInput>();
			if (field != null && input == null) Console.WriteLine(name + " has no UIInput");
			if (input == null) return;
			input.value = words.Length > 2 ? words[2] : "";
			input.Submit();
			break;
		case "show":
			GameObject shown = Find(name);
			if (shown == null) return;
			Console.WriteLine(name + ": active");
			foreach (UILabel label in shown.GetComponentsInChildren<UILabel>(true))
				Console.WriteLine("  " + label.name + (label.enabled && label.gameObject.activeInHierarchy ? "" : " (off)") + ": " + label.text);
			break;
		case "scene":
			Console.WriteLine("scene: " + Player.SceneName);
			break;
		case "touch":
		case "drag":
		case "right":
			string[] args = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int count = words[0] == "drag" ? 4 : 2;
			float[] at = new float[count];
			for (int i = 0; i < count; i++)
				if (i + 1 >= args.Length || !float.TryParse(args[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out at[i]))
				{
					Console.WriteLine(words[0] == "touch" ? "touch X Y [NAME]" : words[0] == "drag" ? "drag X1 Y1 X2 Y2 [NAME]" : "right X Y");
					return;
				}
			if (words[0] == "right")
			{
				Player.Right(new Vector2(at[0], at[1]));
				PrintScene();
				break;
			}
			GameObject on = args.Length > count + 1 ? Find(args[count + 1]) : null;
			if (args.Length > count + 1 && on == null) return;
			if (count == 2) Player.Touch(new Vector2(at[0], at[1]), on);
			else Player.Drag(new Vector2(at[0], at[1]), new Vector2(at[2], at[3]), on, args.Length > 6 && int.TryParse(args[6], out int steps) ? steps : 10);
			PrintScene();
			break;
		case "back":
			Player.Back();
			PrintScene();
			break;
		default:
			Console.WriteLine("commands: frames N, click NAME, input NAME TEXT, show NAME, scene, touch X Y [NAME], drag X1 Y1 X2 Y2 [NAME], right X Y, back, quit");
			break;
		}
	}

	/// <summary>The active object of that name; "A/B/C": the active object C under the active object B under the active object A.</summary>
	static GameObject Find(string name)
	{
		string[] path = name.Split('/');
		GameObject go = Player.FindActive(path[0]);
		for (int i = 1; i < path.Length && go != null; i++) go = Array.Find(go.GetComponentsInChildren<Transform>(), t => t.name == path[i])?.gameObject;
		if (go == null) Console.WriteLine(name + ": no active object of that name");
		return go;
	}

	static void PrintScene()
	{
		if (Player.SceneName == shownScene) return;
		shownScene = Player.SceneName;
		Console.WriteLine("scene: " + shownScene);
	}
}
