using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

/// <summary>
/// The chat client that SaveLoadManager.client keeps across scenes: the chat window (ChatPanel),
/// the last line shown over the map (mapMsgObj) and the icon that opens the window.
/// It talks to the chat server over TCP, one JSON object a line in UTF-8: it joins the "world"
/// channel and, while the player has a guild, "guild:&lt;guildindex&gt;"; it sends "msg" lines and
/// "notice" lines (with a "kind"), and shows the lines the server relays from the other clients.
/// The address is GAME_CHAT_ADDRESS ("host:port") when it is set, else 127.0.0.1 and
/// CommonValue.chatport. Connecting, reading and writing run on background threads; the lines
/// received are handled in Update, on the game's frames.
/// </summary>
public class Client : MonoBehaviour
{
	public GameObject ChatPanel;
	public GameObject mapMsgObj;
	public GameObject game_chat_icon;
	public UILabel label_mapmsg;
	public UILabel label_chat;
	public UIInput input_chat;
	public UILabel label_join;
	public UILabel label_solidier;

	// Lines kept per channel for the window; older lines are dropped.
	private const int MAXLINE = 30;

	private List<string> worldLines = new List<string>();
	private List<string> guildLines = new List<string>();
	private string viewChanel = "world";
	private int guildIndex = -1;
	private string nowScene;

	private Thread netThread;
	private TcpClient tcp;
	private BlockingCollection<string> outbox;
	private ConcurrentQueue<string> received = new ConcurrentQueue<string>();
	private volatile bool connected;

	// Requests to join the guild ("join" notices: the asker's uid and line), answered one at a time.
	private List<JObject> joinAsks = new List<JObject>();
	// Members' asks for support soldiers ("solidier" notices), answered one at a time.
	private List<JObject> solidierAsks = new List<JObject>();

	/// <summary>
	/// First connection, made by LoadingManager on the first load: the guild channel comes from
	/// the saved guild index.
	/// </summary>
	public void Init()
	{
		string saved = SaveLoadManager.Instance.GetSaveData("guildindex");
		if (!int.TryParse(saved, out guildIndex))
			guildIndex = -1;
		ConnectStart();
	}

	/// <summary>
	/// Called on each later load: connects again if the connection was lost or closed.
	/// </summary>
	public void ConnectCheck()
	{
		if (!connected && (netThread == null || !netThread.IsAlive))
			ConnectStart();
	}

	/// <summary>
	/// Drops the connection (errors, going back to Title); ConnectCheck makes a new one.
	/// </summary>
	public void ConnectExit()
	{
		connected = false;
		if (outbox != null)
			outbox.CompleteAdding();
		TcpClient closing = tcp;
		tcp = null;
		if (closing != null)
			closing.Close();
	}

	public void DepthInit(string scene)
	{
		nowScene = scene;
		RemoteClose();
	}

	/// <summary>
	/// The back key or the close button: closes the window.
	/// </summary>
	public void Close()
	{
		AudioManager.Instance.Play((int)AudioManager._soundEffect.UI_CLOSE);
		RemoteClose();
	}

	/// <summary>
	/// Closes the window without a sound, as a scene load does.
	/// </summary>
	public void RemoteClose()
	{
		ChatPanel.SetActive(false);
	}

	void OpenChat()
	{
		ChatPanel.SetActive(true);
		RefreshChat();
	}

	/// <summary>
	/// The guild master's answer to the oldest request shown (GUILD/joinOK.php, joinNO.php).
	/// </summary>
	void AcceptJoin()
	{
		AnswerJoin(true);
	}

	void RefuseJoin()
	{
		AnswerJoin(false);
	}

	/// <summary>
	/// Asks the guild for support soldiers (GUILD/askSolidier.php, then a notice to the guild).
	/// </summary>
	void AskSolidier()
	{
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.AskSolidier(guildIndex));
	}

	/// <summary>
	/// A soldier button ("support_" and the soldier's name) sends one of those soldiers to the member
	/// of the oldest ask (GUILD/solidierSupport.php).
	/// </summary>
	void SupportSolidier(GameObject g)
	{
		if (solidierAsks.Count == 0)
			return;
		string uid = (string)solidierAsks[0]["uid"];
		solidierAsks.RemoveAt(0);
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.Solidier_OK(guildIndex, g.name.Substring("support_".Length), uid, (sent, got) => { }));
		RefreshChat();
	}

	void AnswerJoin(bool ok)
	{
		if (joinAsks.Count == 0)
			return;
		string uid = (string)joinAsks[0]["uid"];
		joinAsks.RemoveAt(0);
		SaveLoadManager.Instance.StartCoroutine(ok ? SaveLoadManager.Instance.JoinGuild_OK(guildIndex, uid) : SaveLoadManager.Instance.JoinGuild_NO(guildIndex, uid));
		RefreshChat();
	}

	void ClickWorld()
	{
		viewChanel = "world";
		RefreshChat();
	}

	void ClickGuild()
	{
		if (guildIndex < 0)
			return;
		viewChanel = "guild";
		RefreshChat();
	}

	/// <summary>
	/// The send button: sends the input's text to the channel shown. The server relays it to the
	/// others only, so the own line is added here.
	/// </summary>
	void SendChat()
	{
		string text = input_chat.value;
		if (text == null || text.Trim() == string.Empty)
			return;
		string chanel = viewChanel == "guild" ? GuildChanel(guildIndex) : "world";
		JObject jo = Line("msg", chanel);
		jo["text"] = text;
		Send(jo);
		input_chat.value = string.Empty;
		AddLine(chanel, DataBase.Instance.nick + " : " + text);
	}

	/// <summary>
	/// Joining or leaving a guild (-1) changes the guild channel: the connection is made again
	/// with the new channels.
	/// </summary>
	public void ChangeChanel_Guild(int _guildindex)
	{
		if (guildIndex == _guildindex)
			return;
		guildIndex = _guildindex;
		guildLines.Clear();
		joinAsks.Clear();
		solidierAsks.Clear();
		if (guildIndex < 0)
			viewChanel = "world";
		ConnectExit();
		ConnectStart();
		RefreshChat();
	}

	/// <summary>
	/// A new nickname: the channels are joined again under it.
	/// </summary>
	public void ChangeNickname()
	{
		foreach (string line in JoinLines())
			SendRaw(line);
	}

	/// <summary>
	/// Gacha results go to the whole world: kind 0 a soldier's rune, 1 a rune, 3 an item gacha.
	/// </summary>
	public void Notice_Gacha(int kind, string soltitle, string runename)
	{
		string text = DataBase.Instance.nick;
		if (!string.IsNullOrEmpty(soltitle))
			text += " " + soltitle;
		if (!string.IsNullOrEmpty(runename))
			text += " " + runename;
		SendNotice("world", "gacha", text, kind.ToString());
	}

	/// <summary>
	/// A request to join a guild, with the player's message, to that guild's channel.
	/// </summary>
	public void Notice_Join(int _guildindex, string message)
	{
		SendNotice(GuildChanel(_guildindex), "join", DataBase.Instance.nick + " : " + message, string.Empty);
	}

	/// <summary>
	/// Members removed from the guild: the uids go to the guild channel, and a removed member
	/// leaves the channel when it reads its own uid there.
	/// </summary>
	public void Notice_OutMember(string uids)
	{
		SendNotice(GuildChanel(guildIndex), "outmember", uids, string.Empty);
	}

	public void Notice_Solidier(int _guildindex, int count)
	{
		SendNotice(GuildChanel(_guildindex), "solidier", DataBase.Instance.nick + " : " + count, count.ToString());
	}

	public void Notice_SupportSolidier(int _guildindex, string target, int count, int maxcount)
	{
		SendNotice(GuildChanel(_guildindex), "supportsolidier", DataBase.Instance.nick + " > " + target + " : " + count + "/" + maxcount, target);
	}

	void Update()
	{
		string line;
		while (received.TryDequeue(out line))
			Receive(line);
	}

	void OnApplicationQuit()
	{
		ConnectExit();
	}

	void OnDestroy()
	{
		ConnectExit();
	}

	/// <summary>
	/// One line from the server: a message or a notice of another client. Lines that are not JSON
	/// objects are skipped.
	/// </summary>
	void Receive(string line)
	{
		JObject jo;
		try
		{
			jo = JObject.Parse(line);
		}
		catch (Exception)
		{
			return;
		}
		string chanel = (string)jo["channel"] ?? "world";
		string text = (string)jo["text"] ?? string.Empty;
		switch ((string)jo["type"])
		{
		case "msg":
			AddLine(chanel, (string)jo["nick"] + " : " + text);
			break;
		case "notice":
			if ((string)jo["kind"] == "outmember")
			{
				if (Array.IndexOf(text.Split('|', ',', ' '), DataBase.Instance.uid) >= 0)
				{
					SaveLoadManager.Instance.SetSaveData("guildindex", "-1");
					ChangeChanel_Guild(-1);
				}
				break;
			}
			if ((string)jo["kind"] == "join" && chanel == GuildChanel(guildIndex))
				joinAsks.Add(jo);
			if ((string)jo["kind"] == "solidier" && chanel == GuildChanel(guildIndex))
				solidierAsks.Add(jo);
			AddLine(chanel, "[" + text + "]");
			break;
		}
	}

	void AddLine(string chanel, string text)
	{
		List<string> lines = chanel == "world" ? worldLines : guildLines;
		lines.Add(text);
		if (lines.Count > MAXLINE)
			lines.RemoveAt(0);
		label_mapmsg.text = text;
		RefreshChat();
	}

	void RefreshChat()
	{
		label_chat.text = string.Join("\n", viewChanel == "guild" ? guildLines : worldLines);
		label_join.text = joinAsks.Count == 0 ? string.Empty : (string)joinAsks[0]["text"];
		label_solidier.text = solidierAsks.Count == 0 ? string.Empty : (string)solidierAsks[0]["text"];
	}

	static string GuildChanel(int index)
	{
		return "guild:" + index;
	}

	JObject Line(string type, string chanel)
	{
		JObject jo = new JObject();
		jo["type"] = type;
		jo["channel"] = chanel;
		jo["uid"] = DataBase.Instance.uid;
		jo["nick"] = DataBase.Instance.nick;
		return jo;
	}

	void SendNotice(string chanel, string kind, string text, string value)
	{
		JObject jo = Line("notice", chanel);
		jo["kind"] = kind;
		jo["text"] = text;
		if (value != string.Empty)
			jo["value"] = value;
		Send(jo);
	}

	void Send(JObject jo)
	{
		SendRaw(jo.ToString(Newtonsoft.Json.Formatting.None));
	}

	void SendRaw(string line)
	{
		BlockingCollection<string> box = outbox;
		if (box == null)
			return;
		try
		{
			box.TryAdd(line);
		}
		catch (InvalidOperationException)
		{
			// The connection has just closed; the line is lost like any line sent offline.
		}
	}

	List<string> JoinLines()
	{
		List<string> lines = new List<string>();
		lines.Add(Line("join", "world").ToString(Newtonsoft.Json.Formatting.None));
		if (guildIndex >= 0)
			lines.Add(Line("join", GuildChanel(guildIndex)).ToString(Newtonsoft.Json.Formatting.None));
		return lines;
	}

	/// <summary>
	/// Starts the connection thread; the join lines wait in the outbox until it is connected.
	/// </summary>
	void ConnectStart()
	{
		string host = "127.0.0.1";
		int port = CommonValue.Instance.chatport;
		string address = Environment.GetEnvironmentVariable("GAME_CHAT_ADDRESS");
		if (!string.IsNullOrEmpty(address))
		{
			int colon = address.LastIndexOf(':');
			host = address.Substring(0, colon);
			port = int.Parse(address.Substring(colon + 1));
		}

		BlockingCollection<string> box = new BlockingCollection<string>();
		foreach (string line in JoinLines())
			box.Add(line);
		outbox = box;
		TcpClient c = new TcpClient();
		tcp = c;
		netThread = new Thread(() => Run(c, host, port, box));
		netThread.IsBackground = true;
		netThread.Start();
	}

	/// <summary>
	/// Background thread: connects, hands the outbox to a writer thread and reads lines until the
	/// server or ConnectExit closes the socket.
	/// </summary>
	void Run(TcpClient c, string host, int port, BlockingCollection<string> box)
	{
		try
		{
			c.Connect(host, port);
			connected = true;
			NetworkStream stream = c.GetStream();
			Thread writer = new Thread(() => Write(stream, box));
			writer.IsBackground = true;
			writer.Start();

			StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
			string line;
			while ((line = reader.ReadLine()) != null)
				received.Enqueue(line);
		}
		catch (Exception e)
		{
			// No server, or the server closed it: the chat stays offline until ConnectCheck.
			// (ConnectExit closing it on purpose says nothing.)
			if (tcp == c)
				Debug.Log("chat: " + e.Message);
		}
		finally
		{
			if (tcp == c)
				connected = false;
			box.CompleteAdding();
			c.Close();
		}
	}

	static void Write(NetworkStream stream, BlockingCollection<string> box)
	{
		UTF8Encoding utf8 = new UTF8Encoding(false);
		try
		{
			foreach (string line in box.GetConsumingEnumerable())
			{
				byte[] bytes = utf8.GetBytes(line + "\n");
				stream.Write(bytes, 0, bytes.Length);
			}
		}
		catch (IOException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
	}
}
