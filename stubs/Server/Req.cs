// Stand-in for the game's server: one request's form fields (WWWForm posts, url-encoded or multipart).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace GameServerStandIn
{
	public class Req
	{
		public Dictionary<string, string> Fields = new Dictionary<string, string>();

		public string this[string key]
		{
			get { return Fields.TryGetValue(key, out string v) ? v : string.Empty; }
		}

		public bool Has(string key) { return Fields.ContainsKey(key); }

		public int Int(string key, int fallback = 0)
		{
			return int.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : fallback;
		}

		public float Float(string key)
		{
			return float.TryParse(this[key], NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;
		}

		public static Req Read(HttpListenerRequest r)
		{
			Req q = new Req();
			AddPairs(q, r.Url.Query.TrimStart('?'));
			if(!r.HasEntityBody) return q;
			byte[] body;
			using(MemoryStream m = new MemoryStream())
			{
				r.InputStream.CopyTo(m);
				body = m.ToArray();
			}
			string type = r.ContentType ?? string.Empty;
			int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if(type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
				AddParts(q, Encoding.UTF8.GetString(body), type.Substring(b + 9).Trim('"'));
			else
				AddPairs(q, Encoding.UTF8.GetString(body));
			return q;
		}

		static void AddPairs(Req q, string text)
		{
			foreach(string pair in text.Split('&'))
			{
				if(pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				string v = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
				q.Fields[k] = v;
			}
		}

		static void AddParts(Req q, string text, string boundary)
		{
			foreach(string part in text.Split("--" + boundary))
			{
				int head = part.IndexOf("\r\n\r\n");
				if(head < 0) continue;
				string headers = part.Substring(0, head);
				int n = headers.IndexOf("name=\"");
				if(n < 0) continue;
				string name = headers.Substring(n + 6, headers.IndexOf('"', n + 6) - n - 6);
				string value = part.Substring(head + 4);
				if(value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
				q.Fields[name] = value;
			}
		}
	}
}
