// Stand-in for the Unity engine: Resources and TextAsset. Resources.Load("A/b") reads Resources/A/b.<any
// extension> beside the assembly as a TextAsset; missing text is null. Prefabs and art, which are not
// here, load as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] data) { this.data = data; }

		public byte[] bytes { get { return data; } }
		/// <summary>The bytes as UTF-8, without a byte order mark.</summary>
		public string text { get { return Decode(data); } }
		/// <summary>As in Unity, the text.</summary>
		public override string ToString() { return text; }
		internal static string Decode(byte[] data)
		{
			int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(data, skip, data.Length - skip);
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static void Reset() { loaded.Clear(); }

		/// <summary>Text if Resources/path.* exists, else a placeholder prefab.</summary>
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>Text is read afresh each time (the tool scene writes it); a placeholder is the same each time.</summary>
		public static Object Load(string path, Type type)
		{
			string file = FindFile(path);
			if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			if (type == typeof(TextAsset)) return null;
			string key = type.FullName + ":" + path;
			if (!loaded.TryGetValue(key, out Object found) || found == null)
				loaded[key] = found = Placeholder(type, Path.GetFileName(path));
			return found;
		}

		/// <summary>A blank prefab (a placeholder GameObject, not in the scene) or a blank asset of that type.</summary>
		internal static Object Placeholder(Type type, string name)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = new GameObject(name, true) { isPlaceholder = true };
				return type == typeof(Object) || type == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(type);
			}
			return Serialization.NewAsset(type, name);
		}

		static string FindFile(string path)
		{
			foreach (string root in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(Resources).Assembly.Location) })
			{
				string full = Path.Combine(root, "Resources", path);
				string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
				if (!Directory.Exists(dir)) continue;
				foreach (string file in Directory.GetFiles(dir))
					if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) return file;
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { finished = () => true }; }
	}
}
