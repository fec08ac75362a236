// Stand-in for the Unity engine: time, input, screen, application, log and device services, headless.
// Time advances a fixed 1/30 s times timeScale a frame; the one finger (which is also the mouse's left
// button) and the back key are what the player (Player.Touch, Drag, Back) feeds them.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; } = Player.FrameSeconds;
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float unscaledTime { get { return realtimeSinceStartup; } }
		public static float unscaledDeltaTime { get { return Player.FrameSeconds; } }
		internal static int frameCount { get; private set; }

		internal static void BeginFrame()
		{
			frameCount++;
			deltaTime = Player.FrameSeconds * timeScale;
			time += deltaTime;
			realtimeSinceStartup += Player.FrameSeconds;
		}
		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = Player.FrameSeconds;
			time = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		internal Touch(Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			fingerId = 0;
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.phase = phase;
		}
		public int fingerId { get; }
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public TouchPhase phase { get; }
	}

	public enum KeyCode { None = 0, Escape = 27, Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, C = 99, D = 100, F = 102, I = 105, J = 106, F9 = 290 }

	/// <summary>One finger, which is also the mouse's left button, and the back key, as the player sets
	/// them for the frame: pressed in the frame it goes down (Began), held while it moves (Moved) or
	/// stays (Stationary), and still counted in the frame it lifts (Ended); the mouse's right button, held a frame.</summary>
	public static class Input
	{
		internal static bool held, down, up, back, right;
		internal static Vector2 position, delta;

		public static int touchCount { get { return held || up ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
			TouchPhase phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : delta.x != 0f || delta.y != 0f ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch(position, delta, phase);
		}
		public static Vector3 mousePosition { get { return position; } }
		public static bool GetMouseButton(int button) { return button == 0 ? held : button == 1 && right; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && back; }

		/// <summary>The finger for the next frame: at a point, held or not; whether it went down, lifted
		/// or moved follows from where it was.</summary>
		internal static void Set(Vector2 at, bool press)
		{
			down = press && !held;
			up = !press && held;
			delta = held && press ? at - position : Vector2.zero;
			held = press;
			position = at;
		}

		/// <summary>After a frame: what lasts one frame is over; a held finger stays where it is.</summary>
		internal static void EndFrame() { down = up = back = right = false; delta = Vector2.zero; }

		internal static void Reset() { EndFrame(); held = false; position = Vector2.zero; }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		/// <summary>The device the build runs on: the splash sets an Android build.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>The folder beside the assembly (where Resources/ is copied).</summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		/// <summary>GAME_DATA_PATH, else ./.persistent under the current directory; created on first use.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), ".persistent");
				path = Path.GetFullPath(path);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }	}

	public static class Handheld
	{
		public static void Vibrate() { }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }
	}
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	/// <summary>Game services sign-in: no user is signed in here.</summary>
	public static class Social
	{
		public sealed class LocalUser { public bool authenticated { get { return false; } } }
		public static LocalUser localUser { get; } = new LocalUser();
		public static void ShowAchievementsUI() { }
		public static void ShowLeaderboardUI() { }
	}

	/// <summary>Java calls of the Android player: there is no Java here; they answer nothing.</summary>
	public class AndroidJavaObject
	{
		/// <summary>An object field (UnityPlayer.currentActivity) is a Java object that answers nothing.</summary>
		public T GetStatic<T>(string fieldName) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
	public static class AndroidJNI { public static int AttachCurrentThread() { return 0; } }

	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
}
