// Stand-in for the Unity engine: UnityWebRequest and its download handlers (UnityEngine.Networking), real
// HTTP through the same path as WWW (GAME_SERVER_URL). Send() starts it; a coroutine yields the operation.
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal UnityWebRequest request;
		public string text { get { return request.isDone ? TextAsset.Decode(request.result.data) : ""; } }
	}

	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		AssetBundle bundle;
		internal string bundleName;

		/// <summary>The downloaded bundle, or null when the request failed or the bytes are not one.</summary>
		public static AssetBundle GetContent(UnityWebRequest www)
		{
			DownloadHandlerAssetBundle handler = (DownloadHandlerAssetBundle)www.downloadHandler;
			if (handler.bundle == null && www.isDone && www.error == null)
				handler.bundle = AssetBundle.FromBytes(www.result.data, handler.bundleName);
			return handler.bundle;
		}
	}

	public class UnityWebRequest
	{
		readonly string url;
		readonly WWWForm form;
		Task<(byte[] data, string error, long code)> task;
		public DownloadHandler downloadHandler { get; private set; }

		UnityWebRequest(string url, WWWForm form, DownloadHandler handler)
		{
			this.url = url;
			this.form = form;
			downloadHandler = handler;
			handler.request = this;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, formData, new DownloadHandler()); }

		/// <summary>A GET whose handler makes an AssetBundle of the reply (version and crc are not checked).</summary>
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
		{
			return new UnityWebRequest(uri, null, new DownloadHandlerAssetBundle { bundleName = System.IO.Path.GetFileNameWithoutExtension(Caching.Name(uri)) });
		}

		public AsyncOperation Send()
		{
			if (task == null) task = Http.Send(url, form);
			return new AsyncOperation { finished = () => task.IsCompleted };
		}

		internal bool isDone { get { return task != null && task.IsCompleted; } }
		internal (byte[] data, string error, long code) result { get { return task.Result; } }
		public string error { get { return isDone ? task.Result.error : null; } }
	}
}
