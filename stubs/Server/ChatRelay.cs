// Stand-in for the game's chat server: TCP on 127.0.0.1, one JSON object a line (UTF-8). A "join"
// puts the client in a channel ("world", or one "guild:<name>" at a time); each "msg" and "notice"
// line is relayed unchanged to the other clients of its channel, and "world" notices to every client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public class ChatRelay
	{
		class Client
		{
			public TcpClient Tcp;
			public StreamWriter Out;
			public HashSet<string> Channels = new HashSet<string>();
		}

		readonly TcpListener listener;
		readonly List<Client> clients = new List<Client>();
		public int Port { get; private set; }

		public ChatRelay(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(Accept) { IsBackground = true, Name = "ChatRelay" }.Start();
		}

		public void Stop()
		{
			listener.Stop();
			lock(clients)
			{
				foreach(Client c in clients) c.Tcp.Close();
				clients.Clear();
			}
		}

		void Accept()
		{
			while(true)
			{
				TcpClient tcp;
				try { tcp = listener.AcceptTcpClient(); } catch(Exception) { return; }
				Client c = new Client { Tcp = tcp, Out = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
				lock(clients) clients.Add(c);
				new Thread(() => Read(c)) { IsBackground = true }.Start();
			}
		}

		void Read(Client c)
		{
			try
			{
				StreamReader reader = new StreamReader(c.Tcp.GetStream(), Encoding.UTF8);
				string line;
				while((line = reader.ReadLine()) != null) Handle(c, line);
			}
			catch(Exception) { }
			lock(clients) clients.Remove(c);
			c.Tcp.Close();
		}

		void Handle(Client c, string line)
		{
			JObject o;
			try { o = JObject.Parse(line); } catch(Exception) { return; }
			string type = (string)o["type"], channel = (string)o["channel"] ?? "world";
			lock(clients)
			{
				if(type == "join")
				{
					if(channel.StartsWith("guild:")) c.Channels.RemoveWhere(x => x.StartsWith("guild:"));
					c.Channels.Add(channel);
					return;
				}
				if(type != "msg" && type != "notice") return;
				bool all = type == "notice" && channel == "world";
				foreach(Client other in clients.Where(x => x != c && (all || x.Channels.Contains(channel))).ToList())
				{
					try { other.Out.WriteLine(line); } catch(Exception) { }
				}
			}
		}
	}
}
