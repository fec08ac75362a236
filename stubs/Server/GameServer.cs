// Stand-in for the game's server. Not a rebuild of it: a plain HTTP server on 127.0.0.1 that answers
// the *.php endpoints the game calls, in the format the game's own code parses, from per-user state
// kept in memory and saved to a JSON file; it also serves the version check, the asset list, the
// notices, the content packs (zips made from Resources/) and relays chat on a TCP port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
	public class GameServer
	{
		HttpListener listener;
		Thread loop;
		Store store;
		Bundles bundles;
		ChatRelay chat;
		Dictionary<string, Func<Req, string>> handlers;

		public string Url { get; private set; }
		public int ChatPort { get { return chat.Port; } }

		/// <summary>Starts the server on 127.0.0.1 (port 0 takes a free one). dataDir holds the saved
		/// state (default ./.server under the current directory); resourcesDir is the Resources folder
		/// (default: found next to the assembly or above the current directory).</summary>
		public static GameServer Start(int port = 0, string dataDir = null, string resourcesDir = null, int chatPort = 0)
		{
			GameServer s = new GameServer();
			string res = resourcesDir ?? FindResources();
			Tables tables = new Tables(res);
			s.store = Store.Load(dataDir ?? Path.Combine(Directory.GetCurrentDirectory(), ".server"), tables);
			s.bundles = new Bundles(res, tables);
			s.handlers = new Handlers(s.store, tables).Table();
			s.chat = new ChatRelay(chatPort);
			if(port == 0) port = FreePort();
			s.Url = "http://127.0.0.1:" + port;
			s.listener = new HttpListener();
			s.listener.Prefixes.Add(s.Url + "/");
			s.listener.Start();
			s.loop = new Thread(s.Serve) { IsBackground = true, Name = "GameServerStandIn" };
			s.loop.Start();
			return s;
		}

		/// <summary>Marks a store receipt as paid, as the billing stand-in reports it; only a test's own
		/// call does this. Unknown receipts are refused.</summary>
		public void AcceptReceipt(string receipt)
		{
			lock(store) store.State.PaidReceipts.Add(receipt);
		}

		public void Stop()
		{
			try { listener.Stop(); listener.Close(); } catch(Exception) { }
			chat.Stop();
			lock(store) store.Save();
		}

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		static string FindResources()
		{
			foreach(string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for(DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string r = Path.Combine(d.FullName, "Resources");
					if(Directory.Exists(Path.Combine(r, "Stage"))) return r;
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		void Serve()
		{
			while(listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch(Exception) { return; }
				try { Answer(ctx); }
				catch(Exception e)
				{
					Console.Error.WriteLine("server stand-in: " + ctx.Request.Url.AbsolutePath + ": " + e);
					Write(ctx, Encoding.UTF8.GetBytes("error"), "text/plain");
				}
			}
		}

		/// <summary>The engine keeps the game's path, so a route is found by its last two segments
		/// ("MYZIP/getInventory.php") and a download by its file name.</summary>
		void Answer(HttpListenerContext ctx)
		{
			string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimEnd('/');
			string[] seg = path.Split('/');
			string file = seg[seg.Length - 1];
			string route = seg.Length >= 2 ? seg[seg.Length - 2] + "/" + file : file;

			if(handlers.TryGetValue(route, out Func<Req, string> h))
			{
				Req req = Req.Read(ctx.Request);
				string reply;
				lock(store)
				{
					reply = h(req);
					store.Save();
				}
				Write(ctx, Encoding.UTF8.GetBytes(reply), "text/plain; charset=utf-8");
				return;
			}

			byte[] body = null;
			if(file == "version.txt") body = Encoding.UTF8.GetBytes(Bundles.GameVersion + "\tlive\n");
			else if(file == "notice.txt") body = Encoding.UTF8.GetBytes("The village server is open.\n");
			else if(file == "downloadAssetList.txt") body = Encoding.UTF8.GetBytes(bundles.AssetList());
			else if(file.EndsWith(".unity3d")) body = bundles.Zip(file.Substring(0, file.Length - ".unity3d".Length));

			if(body == null)
			{
				ctx.Response.StatusCode = 404;
				Write(ctx, Encoding.UTF8.GetBytes("not found"), "text/plain");
				return;
			}
			Write(ctx, body, file.EndsWith(".unity3d") ? "application/octet-stream" : "text/plain; charset=utf-8");
		}

		static void Write(HttpListenerContext ctx, byte[] body, string type)
		{
			try
			{
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch(Exception) { }
		}

		/// <summary>Runs the server alone: dotnet run --project stubs/Server -- --port 5123 [--chat-port N]
		/// [--data DIR] [--resources DIR]. Stops on Enter.</summary>
		public static void Main(string[] args)
		{
			int port = 8080, chatPort = 0;
			string data = null, res = null;
			for(int i = 0; i + 1 < args.Length; i++)
			{
				if(args[i] == "--port") port = int.Parse(args[i + 1]);
				if(args[i] == "--chat-port") chatPort = int.Parse(args[i + 1]);
				if(args[i] == "--data") data = args[i + 1];
				if(args[i] == "--resources") res = args[i + 1];
			}
			GameServer s = Start(port, data, res, chatPort);
			Console.WriteLine("server stand-in at " + s.Url + ", chat on 127.0.0.1:" + s.ChatPort + " (Enter stops)");
			// With no input attached (end of input at once), it runs until the process is ended.
			if(Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
			s.Stop();
		}
	}
}
