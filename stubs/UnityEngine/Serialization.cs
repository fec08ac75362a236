// Stand-in for the Unity engine: what its serialization does. Instantiate copies a hierarchy with its
// components and their fields, pointing references inside the copy at the copies; a script's inspector
// fields that no scene filled get what Unity would give them: a blank placeholder object named after the
// field (on a placeholder prefab, its own transform and tweens), an empty string, array, list or
// [Serializable] object; the empty elements of an array the script sized itself get placeholders too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		static readonly Assembly engine = typeof(Object).Assembly;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<(Type, bool), FieldInfo[]> fieldCache = new Dictionary<(Type, bool), FieldInfo[]>();

		/// <summary>The fields Unity keeps for a type: a game script's public or [SerializeField] ones of a type
		/// Unity serializes (inspectorOnly: and not [HideInInspector]); all fields of a stand-in component
		/// (their state is what the prefab held), unless inspectorOnly.</summary>
		static FieldInfo[] Fields(Type type, bool inspectorOnly)
		{
			if (!fieldCache.TryGetValue((type, inspectorOnly), out FieldInfo[] fields))
				fieldCache[(type, inspectorOnly)] = fields = new List<FieldInfo>(FindFields(type, inspectorOnly)).ToArray();
			return fields;
		}
		static IEnumerable<FieldInfo> FindFields(Type type, bool inspectorOnly)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					bool serialized = ((f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), true))
						&& Serializable(f.FieldType);
					if (t.Assembly == engine ? !inspectorOnly : serialized && !(inspectorOnly && f.IsDefined(typeof(HideInInspector), true)))
						yield return f;
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == engine && t.IsValueType) return true;
			return t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		// ---- placeholders for inspector fields

		/// <summary>Fills the still-empty inspector fields of a game script as it wakes.</summary>
		internal static void FillInspectorFields(MonoBehaviour mb)
		{
			foreach (FieldInfo f in Fields(mb.GetType(), true))
			{
				object current = f.GetValue(mb);
				if (current is Array sized && sized.Rank == 1 && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
				{
					// an array the script sized itself: the prefab held each element
					for (int i = 0; i < sized.Length; i++)
						if (sized.GetValue(i) == null) sized.SetValue(Blank(f.FieldType.GetElementType(), f.Name + i, mb.gameObject), i);
					continue;
				}
				if (current != null) continue;
				// a script on a placeholder prefab: its own transform and tweens, as prefabs wire them
				object value = mb.gameObject.isPlaceholder && (f.FieldType == typeof(Transform) || typeof(global::UITweener).IsAssignableFrom(f.FieldType))
					? mb.gameObject.GetComponent(f.FieldType)
					: Blank(f.FieldType, f.Name, mb.gameObject);
				if (value != null) f.SetValue(mb, value);
			}
		}

		/// <summary>A component grown on a placeholder prefab from a bundle: its empty lists and arrays of art
		/// (clips, textures ...) hold the bundle's art, in name order.</summary>
		internal static void FillArtLists(Component c, string[] art)
		{
			foreach (FieldInfo f in Fields(c.GetType(), true))
			{
				Type item = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : null;
				if (item == null || !typeof(Object).IsAssignableFrom(item) || typeof(Component).IsAssignableFrom(item) || item == typeof(GameObject)) continue;
				if (f.GetValue(c) is IList list && list.Count > 0) continue;
				Array assets = Array.CreateInstance(item, art.Length);
				for (int i = 0; i < art.Length; i++) assets.SetValue(NewAsset(item, art[i]), i);
				f.SetValue(c, f.FieldType.IsArray ? assets : Activator.CreateInstance(f.FieldType, assets));
			}
		}

		static object Blank(Type type, string name, GameObject owner)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsAbstract) return null;
			if (!typeof(Object).IsAssignableFrom(type))
				return type.IsClass && type.GetConstructor(Declared, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : null;
			if (typeof(Component).IsAssignableFrom(type) && type.Assembly != engine)
				return Object.FindObjectOfType(type); // a game script: the scene's own, never a new one
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				// a prefab's field holds a part of the prefab, copied with it
				GameObject g = new GameObject(name, owner.isAsset) { isPlaceholder = true, fieldOwner = owner };
				if (owner.isAsset) g.transform.SetParent(owner.transform, false);
				if (type == typeof(GameObject)) return g;
				return type == typeof(Transform) ? g.transform : g.AddComponent(type);
			}
			return NewAsset(type, name);
		}

		/// <summary>A blank asset (texture, material, clip, text ...) of that type.</summary>
		internal static Object NewAsset(Type type, string name)
		{
			if (type.IsAbstract || type.GetConstructor(Declared, null, Type.EmptyTypes, null) == null) return null;
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		// ---- Instantiate

		internal static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			List<Component> sources = new List<Component>();
			GameObject root;
			Player.holdWake++;
			try
			{
				root = CopyTree(source, null, map, sources);
				root.name = source.name + "(Clone)";
				foreach (Component c in sources)
				{
					Component d = (Component)map[c];
					if (c is Transform) continue;
					if (c is Behaviour b) ((Behaviour)d).enabledState = b.enabledState;
					foreach (FieldInfo f in Fields(c.GetType(), false))
						f.SetValue(d, Remap(f.GetValue(c), map, 0));
				}
			}
			finally { Player.holdWake--; }
			if (root.activeInHierarchy) Player.ActiveChanged(root, true);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject g = new GameObject(source.name) { isPlaceholder = source.isPlaceholder, art = source.art, tag = source.tag, layer = source.layer };
			if (parent != null) g.transform.SetParent(parent, false);
			g.activeSelfState = source.activeSelfState;
			map[source] = g;
			foreach (Component c in source.components)
			{
				if (c.destroyed) continue;
				Component d = c is Transform ? g.transform : g.AddComponent(c.GetType());
				if (c is Transform t)
				{
					g.transform.localPosition = t.localPosition;
					g.transform.localRotation = t.localRotation;
					g.transform.localScale = t.localScale;
				}
				map[c] = d;
				sources.Add(c);
			}
			foreach (Transform child in source.transform.children)
				if (!child.destroyed) CopyTree(child.gameObject, g.transform, map, sources);
			return g;
		}

		/// <summary>A field's value in the copy: references into the copied hierarchy point at the copies;
		/// arrays, lists and [Serializable] objects are copied as Unity copies them.</summary>
		static object Remap(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || depth > 8) return value;
			if (value is Object o) return map.TryGetValue(o, out object copy) ? copy : o;
			Type type = value.GetType();
			if (value is Array array)
			{
				if (array.Rank != 1) return value;
				Array a = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) a.SetValue(Remap(array.GetValue(i), map, depth + 1), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(Remap(item, map, depth + 1));
				return list;
			}
			if (type.IsClass && Serializable(type) && type.GetConstructor(Declared, null, Type.EmptyTypes, null) != null)
			{
				object c = Activator.CreateInstance(type, true);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Declared))
						if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(c, Remap(f.GetValue(value), map, depth + 1));
				return c;
			}
			return value;
		}
	}
}
