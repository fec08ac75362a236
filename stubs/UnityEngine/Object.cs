// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object.
// A destroyed object compares equal to null, as in Unity. Destroy takes effect at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objectName; }
		internal virtual void SetName(string value) { objectName = value ?? ""; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		internal Object Copy() { return (Object)MemberwiseClone(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Serialization.Clone(original); }
		public static Object Instantiate(Object original) { return Serialization.Clone(original); }

		/// <summary>Destroys the object at the end of the frame, or t seconds of game time later.</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj == null) return;
			Player.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		/// <summary>Destroys the object at once.</summary>
		public static void DestroyImmediate(Object obj)
		{
			if (obj != null) Player.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) Player.SetKeep(g.transform.root.gameObject, true);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject g in Player.objects)
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) return g;
				foreach (Component c in g.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
	}
}
