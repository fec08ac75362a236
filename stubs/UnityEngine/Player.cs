// Stand-in for the Unity engine: the player loop that the start program (host/) and the tests drive.
// Scenes are built by code registered by name (no scene files); each frame lasts 1/30 s times Time.timeScale.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		internal const float FrameSeconds = 1f / 30f;

		internal static readonly List<GameObject> objects = new List<GameObject>();        // scene objects, in creation order
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // their scripts, in order added
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static GameObject adding;  // the object a component is being created for
		internal static bool inEndOfFrame;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static int holdWake; // while a scene builds or a copy is made: Awake waits
		static string pendingScene;
		static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();

		internal sealed class Invocation { internal MonoBehaviour owner; internal string methodName; internal float due, repeatRate; }

		/// <summary>The name of the loaded scene.</summary>
		public static string SceneName { get; private set; }

		/// <summary>Registers a scene: build creates its root objects and adds their scripts. Their Awake and
		/// OnEnable run when build returns, so build may set their fields first.</summary>
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Loads the first scene at once; frames then run with Frame.</summary>
		public static void Start(string firstScene) { LoadSceneNow(firstScene); }

		/// <summary>One frame: Start, Update, Invoke, coroutines, LateUpdate, Start, contacts, end of frame, Destroy, scene loading.</summary>
		public static void Frame()
		{
			Time.BeginFrame();
			StartPending();
			Send("FixedUpdate");
			Send("Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || Time.time < i.due) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.repeatRate > 0f) i.due += i.repeatRate; else invokes.Remove(i);
				Messages.Call(i.owner, i.methodName, null, true);
			}
			Coroutine.RunAll(false);
			Send("LateUpdate");
			StartPending(); // what was switched on or made this frame: Start before a contact reaches it, as in Unity
			Physics.Contacts(objects);
			inEndOfFrame = true;
			Coroutine.RunAll(true);
			inEndOfFrame = false;
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadSceneNow(name);
			}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			Input.EndFrame();
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		/// <summary>Start on every awake, enabled script that hasn't had it; what a Start makes (a copied prefab)
		/// starts too, before the first Update.</summary>
		static void StartPending()
		{
			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (!mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled)
					{
						mb.started = any = true;
						if (Messages.Life(mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
					}
			}
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Messages.Life(mb, message);
		}

		/// <summary>Destroys everything at once (no messages) and clears the player's state; for tests.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			invokes.Clear();
			Coroutine.running.Clear();
			pendingScene = null;
			pendingLoads.Clear();
			SceneName = null;
			Time.Reset();
			Random.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
			Input.Reset();
			Physics.touched = null;
		}

		/// <summary>Sends OnApplicationQuit to the scripts and saves PlayerPrefs.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Life(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>The application going to the background (true) or coming back (false): OnApplicationPause.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					Messages.Life(mb, "OnApplicationPause", paused);
					Messages.Life(mb, "OnApplicationFocus", !paused);
				}
		}

		/// <summary>The active object of that name, or null.</summary>
		public static GameObject FindActive(string name) { return GameObject.Find(name); }

		/// <summary>What a touch on the object sends: "OnClick" to its scripts.</summary>
		public static void Click(GameObject go)
		{
			if (go != null && go.activeInHierarchy && !Locked(go)) go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		}

		// ---- the finger, the mouse's right button and the back key (screen points in pixels from the bottom left)

		/// <summary>A button the game has locked by turning off its collider (or its tk2dUIItem): a touch on it
		/// reaches nothing, as on a device.</summary>
		public static bool Locked(GameObject go)
		{
			foreach (Component c in go.components)
				if (!c.destroyed && (c is Collider collider && !collider.enabled || c is tk2dUIItem item && !item.enabled)) return true;
			return false;
		}

		/// <summary>A tap at a point, over two frames: the finger goes down, then lifts. With an object
		/// under it (there are no colliders to find one by), that object gets the press ("OnPress" true as
		/// the finger goes down) and the click as it lifts, and rays cast meanwhile hit its collider.</summary>
		public static void Touch(Vector2 at, GameObject on)
		{
			if (on != null && Locked(on)) on = null;
			Physics.touched = on;
			Input.Set(at, true);
			if (on != null) on.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			Frame();
			Input.Set(at, false);
			Click(on);
			Frame();
			Physics.touched = null;
		}

		/// <summary>A drag from one point to another: the finger goes down, moves there over steps frames,
		/// rests a frame and lifts. The object under it gets the press and, as it lifts, the release
		/// ("OnPress" false); no click. Rays cast meanwhile hit its collider.</summary>
		public static void Drag(Vector2 from, Vector2 to, GameObject on, int steps = 10)
		{
			if (on != null && Locked(on)) on = null;
			Physics.touched = on;
			Input.Set(from, true);
			if (on != null) on.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			Frame();
			for (int i = 1; i <= steps; i++)
			{
				Input.Set(from + (to - from) * ((float)i / steps), true);
				Frame();
			}
			Frame();
			Input.Set(to, false);
			if (on != null) on.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			Frame();
			Physics.touched = null;
		}

		/// <summary>The mouse's right button at a point: the pointer (no finger down) moves there and rests five
		/// frames, then the button is held for one.</summary>
		public static void Right(Vector2 at)
		{
			Input.Set(at, false);
			for (int i = 0; i < 5; i++) Frame();
			Input.right = true;
			Frame();
		}

		/// <summary>The back key, down for one frame.</summary>
		public static void Back()
		{
			Input.back = true;
			Frame();
		}

		// ---- scenes

		internal static bool RequestScene(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return false;
			}
			pendingScene = name;
			return true;
		}

		static void LoadSceneNow(string name)
		{
			if (!scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			// As Unity unloads a scene: OnDisable on all its objects, then they are destroyed (OnDestroy).
			List<GameObject> unloaded = objects.FindAll(g => !g.destroyed && g.transform.parentTransform == null && !Kept(g));
			foreach (GameObject g in unloaded)
				if (!g.destroyed && g.activeInHierarchy) ActiveChanged(g, false);
			foreach (GameObject g in unloaded) DestroyNow(g);
			SceneName = name;
			holdWake++;
			try { build(); }
			finally { holdWake--; }
			// As a scene file is read: every script's fields are filled before the first Awake.
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.awoken && !mb.destroyed && !mb.transform.root.gameObject.isAsset) Serialization.FillInspectorFields(mb);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
			foreach (AsyncOperation op in pendingLoads) op.finished = () => true;
			pendingLoads.Clear();
		}

		/// <summary>Kept by DontDestroyOnLoad, or a placeholder for a field of a kept script or of a prefab's.</summary>
		static bool Kept(GameObject g)
		{
			if (g.keep || g.isAsset) return true;
			GameObject owner = g.fieldOwner;
			return owner != null && !owner.destroyed && (owner.transform.root.gameObject.isAsset || Kept(owner.transform.root.gameObject));
		}

		/// <summary>The operation is done once the scene is loaded at the end of the frame; null for an unknown scene.</summary>
		internal static AsyncOperation LoadAsync(string name)
		{
			if (!RequestScene(name)) return null;
			AsyncOperation op = new AsyncOperation { finished = () => false };
			pendingLoads.Add(op);
			return op;
		}

		// ---- life cycle

		internal static Component NewComponent(GameObject g, Type type)
		{
			GameObject before = adding;
			adding = g;
			try { return (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			finally { adding = before; }
		}

		/// <summary>Awake (with placeholders for its empty inspector fields), then OnEnable if enabled.</summary>
		internal static void Wake(MonoBehaviour mb)
		{
			if (holdWake > 0) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Serialization.FillInspectorFields(mb);
				Messages.Life(mb, "Awake");
			}
			if (mb.enabledState && !mb.onEnableSent && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.onEnableSent = true;
				Messages.Life(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnableSent) return;
			mb.onEnableSent = false;
			Messages.Life(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.gameObject == null || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabledState) Wake(mb); else Disable(mb);
		}

		/// <summary>The object's activeInHierarchy turned to nowActive: wake or disable its scripts and its children's.</summary>
		internal static void ActiveChanged(GameObject g, bool nowActive)
		{
			if (g.isAsset) return;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					if (nowActive) Wake(mb);
					else { Disable(mb); Coroutine.Stop(mb, _ => true); }
				}
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.activeSelfState && !child.destroyed) ActiveChanged(child.gameObject, nowActive);
		}

		internal static void SetKeep(GameObject g, bool keep)
		{
			g.keep = keep;
			foreach (Transform child in g.transform.children) SetKeep(child.gameObject, keep);
		}

		// ---- destruction

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject g)
			{
				if (g.activeInHierarchy) ActiveChanged(g, false);
				DestroyTree(g);
				g.transform.parentTransform?.children.Remove(g.transform);
				g.transform.parentTransform = null;
			}
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb) { Disable(mb); Coroutine.Stop(mb, _ => true); }
				c.owner.components.Remove(c);
				DestroyComponent(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject g)
		{
			foreach (Transform child in g.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in g.components.ToArray()) DestroyComponent(c);
			g.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				mb.destroyed = false; // OnDestroy still sees itself alive
				if (mb.awoken) Messages.Life(mb, "OnDestroy");
				mb.destroyed = true;
				invokes.RemoveAll(i => i.owner == (object)mb);
			}
		}
	}
}
