// Stand-in for the Unity engine: GameObject, a named holder of components with an active state.
// A placeholder (what a scene or prefab would have held) grows the component that GetComponent asks for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfState = true;
		internal bool isAsset;       // a prefab or art from Resources or an AssetBundle: not in the scene, no life cycle
		internal bool isPlaceholder; // stands for what a scene or prefab held: grows the components and children asked of it
		internal bool keep;          // DontDestroyOnLoad
		internal string[] art; // a placeholder prefab from a bundle: the bundle's art, which the prefab's lists of art refer to
		internal GameObject fieldOwner; // a placeholder for a script's field: kept while that script's object is
		Transform transformComponent;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			if (!asset) Player.objects.Add(this);
			transformComponent = (Transform)AddComponent(typeof(Transform));
		}

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public bool activeSelf { get { return activeSelfState; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset || !activeSelfState) return false;
				Transform p = transformComponent.parentTransform;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfState == value) return;
			bool was = activeInHierarchy;
			activeSelfState = value;
			if (was != activeInHierarchy) Player.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = Player.NewComponent(this, type);
			components.Add(c);
			if (c is MonoBehaviour mb && !isAsset)
			{
				Player.behaviours.Add(mb);
				if (activeInHierarchy) Player.Wake(mb);
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return Grow(type);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (!c.destroyed && c is T t) list.Add(t);
			if (list.Count == 0 && Grow(typeof(T)) is T grown) list.Add(grown);
			return list.ToArray();
		}

		/// <summary>The first T on this object or its active children, depth first.</summary>
		public T GetComponentInChildren<T>()
		{
			T found = FindInChildren<T>(this);
			if (found == null && Grow(typeof(T)) is T grown) return grown;
			return found;
		}
		static T FindInChildren<T>(GameObject g)
		{
			if (!g.activeInHierarchy && !g.isAsset) return default(T);
			foreach (Component c in g.components)
				if (!c.destroyed && c is T t) return t;
			foreach (Transform child in g.transform.children)
			{
				T found = FindInChildren<T>(child.gameObject);
				if (found != null) return found;
			}
			return default(T);
		}

		/// <summary>Every T on this object and its children (active ones only, unless includeInactive).</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			CollectInChildren(this, includeInactive, list);
			return list.ToArray();
		}
		static void CollectInChildren<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !g.activeInHierarchy && !g.isAsset) return;
			foreach (Component c in g.components)
				if (!c.destroyed && c is T t) list.Add(t);
			foreach (Transform child in g.transform.children) CollectInChildren(child.gameObject, includeInactive, list);
		}

		internal T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parentTransform)
				if (t.gameObject.activeInHierarchy || t.gameObject.isAsset)
					foreach (Component c in t.gameObject.components)
						if (!c.destroyed && c is T found) return found;
			return Grow(typeof(T)) is T grown ? grown : default(T);
		}

		/// <summary>A placeholder grows a component of a concrete type that it lacks; other objects answer null.</summary>
		Component Grow(Type type)
		{
			if (!isPlaceholder || destroyed || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return null;
			Component grown = AddComponent(type);
			if (art != null) Serialization.FillArtLists(grown, art);
			// a script grown on a prefab: its inspector fields as the prefab held them (a prefab never wakes)
			if (isAsset && grown is MonoBehaviour mb) Serialization.FillInspectorFields(mb);
			return grown;
		}

		/// <summary>Calls the method on every script of this active object that has it (disabled scripts too, as Unity does).</summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Received(Deliver(methodName, value), methodName, options);
		}

		/// <summary>SendMessage to this object and each of its parents.</summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = transform; t != null; t = t.parentTransform)
				received |= t.gameObject.Deliver(methodName, value);
			Received(received, methodName, options);
		}

		bool Deliver(string methodName, object value)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed && Messages.Send(mb, methodName, value)) received = true;
			return received;
		}
		static void Received(bool received, string methodName, SendMessageOptions options)
		{
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>SendMessage to this object and its active children.</summary>
		public void BroadcastMessage(string methodName, object value = null)
		{
			Deliver(methodName, value);
			foreach (Transform child in transform.children.ToArray()) child.gameObject.BroadcastMessage(methodName, value);
		}

		/// <summary>The first active object of that name.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject g in Player.objects)
				if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
	}
}
