// Stand-in for the Unity engine: AssetBundle and Caching. A bundle's bytes are a zip archive, one entry an
// asset: LoadAsset(name) matches the entry's file name without extension, case-insensitive. Text entries
// (.txt .json .xml .csv .bytes or no extension) are TextAssets; prefabs and art are blank placeholders.
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".xml", ".csv", ".bytes", "" };
		Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		readonly HashSet<string> textNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		Object main;

		/// <summary>The bundle in these bytes, or null when they are not a zip archive.</summary>
		internal static AssetBundle FromBytes(byte[] data, string name)
		{
			AssetBundle bundle = new AssetBundle { name = name };
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						if (entry.Name.Length == 0) continue;
						string assetName = Path.GetFileNameWithoutExtension(entry.Name);
						using (MemoryStream m = new MemoryStream())
						{
							using (Stream s = entry.Open()) s.CopyTo(m);
							bundle.entries[assetName] = m.ToArray();
						}
						if (Array.IndexOf(textExtensions, Path.GetExtension(entry.Name).ToLowerInvariant()) >= 0) bundle.textNames.Add(assetName);
					}
			}
			catch (InvalidDataException) { return null; }
			return bundle;
		}

		/// <summary>The prefab the bundle was built around: a placeholder.</summary>
		public Object mainAsset { get { return main ?? (main = Resources.Placeholder(typeof(GameObject), name)); } }

		/// <summary>A text entry as TextAsset; asked as a prefab or art, a placeholder; asked as text and missing, null.</summary>
		public Object LoadAsset(string name, Type type)
		{
			if (entries == null) return null;
			string key = type.FullName + ":" + name;
			if (loaded.TryGetValue(key, out Object found)) return found;
			Object asset;
			if (textNames.Contains(name) && type.IsAssignableFrom(typeof(TextAsset)))
				asset = new TextAsset(entries[name]) { name = name };
			else if (type == typeof(TextAsset))
				return null;
			else
				asset = Resources.Placeholder(type, name);
			if (asset is GameObject prefab)
				prefab.art = entries.Keys.Where(k => !textNames.Contains(k)).OrderBy(k => k, StringComparer.Ordinal).ToArray();
			return loaded[key] = asset;
		}

		/// <summary>Frees the bundle; with true, the assets loaded from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			entries = null;
			if (unloadAllLoadedObjects)
				foreach (Object o in loaded.Values) Player.DestroyNow(o);
		}
	}

	/// <summary>Downloaded bundles kept on disk under persistentDataPath/Caching/name/version, by file name.</summary>
	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return File.Exists(FilePath(Name(url), version)); }

		internal static string Name(string url)
		{
			string path = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.AbsolutePath : url;
			return Path.GetFileName(path);
		}
		internal static string FilePath(string name, int version)
		{
			return Path.Combine(Application.persistentDataPath, "Caching", name, version.ToString());
		}
		internal static void Store(string name, int version, byte[] data)
		{
			string file = FilePath(name, version);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, data);
		}
	}
}
