// Stand-in for the game's server: reads the game's data tables (Resources/Stage/other/<name>.json,
// { "root": { "<name>": [ { column: value } ] } }) for the prices, times and lists the server's rules need.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public class Tables
	{
		public readonly string Resources;
		readonly Dictionary<string, List<Dictionary<string, string>>> files = new Dictionary<string, List<Dictionary<string, string>>>();

		public Tables(string resources)
		{
			Resources = resources;
			string dir = Path.Combine(resources, "Stage", "other");
			if(!Directory.Exists(dir)) return;
			foreach(string f in Directory.GetFiles(dir, "*.json"))
			{
				try { files[Path.GetFileNameWithoutExtension(f)] = Parse(File.ReadAllText(f)); }
				catch(Exception) { }
			}
		}

		static List<Dictionary<string, string>> Parse(string text)
		{
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
			JToken root = JObject.Parse(text)["root"];
			if(root == null) return rows;
			foreach(JProperty table in root.Children<JProperty>())
			{
				IEnumerable<JToken> items = table.Value is JArray a ? a : new JToken[] { table.Value };
				foreach(JObject o in items.OfType<JObject>())
					rows.Add(o.Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.Null ? string.Empty : p.Value.ToString()));
			}
			return rows;
		}

		public List<Dictionary<string, string>> Rows(string file)
		{
			return files.TryGetValue(file, out var r) ? r : new List<Dictionary<string, string>>();
		}

		/// <summary>Rows of every table whose name starts with prefix (buildstat_*, barracks_* ...),
		/// leaving out the localized texts beside a table (*_string_*).</summary>
		public IEnumerable<Dictionary<string, string>> RowsOf(string prefix)
		{
			return files.Where(f => f.Key.StartsWith(prefix) && (prefix.Contains("_string") || !f.Key.Contains("_string"))).SelectMany(f => f.Value);
		}

		/// <summary>The row of tables named prefix* whose "key" column is key (the game keys its
		/// records so, e.g. buildstat "goldmine_2"); with a level the key is "name_level". Null when none.</summary>
		public Dictionary<string, string> Row(string prefix, string key, int level = -1)
		{
			return RowBy(prefix, "key", level >= 0 ? key + "_" + level : key);
		}

		/// <summary>The first row of tables named prefix* whose column holds value.</summary>
		public Dictionary<string, string> RowBy(string prefix, string column, string value)
		{
			return RowsOf(prefix).FirstOrDefault(r => r.TryGetValue(column, out string v) && v == value);
		}

		public static int Int(Dictionary<string, string> row, string column, int fallback)
		{
			if(row != null && row.TryGetValue(column, out string v) && double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
				return (int)d;
			return fallback;
		}

		public static string Str(Dictionary<string, string> row, string column, string fallback)
		{
			return row != null && row.TryGetValue(column, out string v) && v != string.Empty ? v : fallback;
		}

		/// <summary>A value of the gamedata table: rows of key and value, or one row of columns.</summary>
		public int Game(string key, int fallback)
		{
			foreach(var row in Rows("gamedata"))
			{
				string k = Str(row, "key", Str(row, "name", null));
				if(k == key) return Int(row, "value", fallback);
				if(k == null && row.ContainsKey(key)) return Int(row, key, fallback);
			}
			return fallback;
		}

		/// <summary>Every distinct value of a column over tables named prefix*.</summary>
		public List<string> Column(string prefix, string column)
		{
			return RowsOf(prefix).Select(r => Str(r, column, null)).Where(v => v != null).Distinct().ToList();
		}
	}
}
