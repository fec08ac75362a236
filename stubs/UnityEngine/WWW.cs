// Stand-in for the Unity engine: WWW and WWWForm. Requests are real HTTP (HttpClient) on a background task,
// sent to GAME_SERVER_URL (default http://127.0.0.1:8080) whatever host the game names, keeping the path
// and query. A coroutine that yields a WWW resumes when it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		internal HttpContent Content()
		{
			return new ByteArrayContent(Encoding.UTF8.GetBytes(body.ToString()))
			{
				Headers = { { "Content-Type", "application/x-www-form-urlencoded" } }
			};
		}
	}

	/// <summary>The HTTP side shared by WWW and UnityWebRequest.</summary>
	internal static class Http
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		/// <summary>The game's URL pointed at GAME_SERVER_URL, keeping its path and query.</summary>
		internal static Uri Redirect(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			Uri baseUri = new Uri(string.IsNullOrEmpty(server) ? "http://127.0.0.1:8080" : server);
			string pathAndQuery = Uri.TryCreate(url, UriKind.Absolute, out Uri given) && given.Scheme.StartsWith("http")
				? given.PathAndQuery : "/" + url.TrimStart('/');
			return new Uri(baseUri.GetLeftPart(UriPartial.Authority) + pathAndQuery);
		}

		/// <summary>Runs the request; gives the body and null, or what there is and the error.</summary>
		internal static Task<(byte[] data, string error, long code)> Send(string url, WWWForm form)
		{
			return Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = form == null
						? await client.GetAsync(Redirect(url))
						: await client.PostAsync(Redirect(url), form.Content()))
					{
						byte[] data = await response.Content.ReadAsByteArrayAsync();
						string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
						return (data, error, (long)(int)response.StatusCode);
					}
				}
				catch (Exception e) { return (new byte[0], e.Message, 0L); }
			});
		}
	}

	public class WWW : IDisposable
	{
		readonly Task<(byte[] data, string error, long code)> request;
		AssetBundle bundle;
		readonly string bundleName;

		public WWW(string url)
		{
			request = Http.Send(url, null);
		}

		WWW(Task<(byte[], string, long)> request, string bundleName)
		{
			this.request = request;
			this.bundleName = bundleName;
		}

		public bool isDone { get { return request.IsCompleted; } }
		public string error { get { return isDone ? request.Result.error : null; } }
		public byte[] bytes { get { return isDone ? request.Result.data : new byte[0]; } }
		public string text { get { return isDone ? TextAsset.Decode(request.Result.data) : ""; } }

		public Texture2D texture { get { return Texture2D.FromImage(bytes); } }

		/// <summary>The downloaded bundle (a zip of named assets), or null when it isn't one.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && request.Result.error == null)
					bundle = AssetBundle.FromBytes(request.Result.data, bundleName ?? "bundle");
				return bundle;
			}
		}

		/// <summary>The bundle from the cache (persistentDataPath/Caching) when that version is there, else
		/// downloaded and cached.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string name = Caching.Name(url);
			string cached = Caching.FilePath(name, version);
			Task<(byte[], string, long)> task = File.Exists(cached)
				? Task.FromResult((File.ReadAllBytes(cached), (string)null, 200L))
				: Http.Send(url, null).ContinueWith(t =>
				{
					var r = t.Result;
					if (r.error == null)
					{
						if (AssetBundle.FromBytes(r.data, name) == null) return (r.data, "'" + name + "' is not a valid AssetBundle.", r.code);
						Caching.Store(name, version, r.data);
					}
					return r;
				});
			return new WWW(task, Path.GetFileNameWithoutExtension(name));
		}

		/// <summary>Undoes %xx escapes and '+' for spaces.</summary>
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		public void Dispose() { }
	}
}
