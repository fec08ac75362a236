/*
 * Tests for three parts of the world battle, run against small hand-built inputs. The path tests
 * use int grids where 0 is open and 1 is a wall, and read each Vector2 step as x = column, y =
 * row. The building test fills DataBase.Instance with stats, then checks the gold and conquest
 * labels after each hit. The chat test points the Client at a loopback TcpListener through
 * GAME_CHAT_ADDRESS, trades newline-ended JSON with it, and clears that variable in finally so
 * later tests do not reach the closed port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the world battle and the chat rest on: path finding over a tile grid, a
/// building's damage, loot and fall, and a chat message's round trip through a local listener.
/// </summary>
public class WorldBattleTests
{
	/// <summary>
	/// Builds a rows-by-cols grid of zeros, reading blocked as (row, column) pairs; for example,
	/// Grid(5, 5, 0, 2) sets map[0, 2] to 1.
	/// </summary>
	static int[,] Grid(int rows, int cols, params int[] blocked)
	{
		int[,] map = new int[rows, cols];
		for (int i = 0; i < blocked.Length; i += 2)
			map[blocked[i], blocked[i + 1]] = 1;
		return map;
	}

	[Fact]
	public void PathGoesAroundWallsInSingleSteps()
	{
		// A wall in column 2 from row 0 to row 3; the way round is through row 4.
		int[,] map = Grid(5, 5, 0, 2, 1, 2, 2, 2, 3, 2);
		// The start and end arrays are given as {x, y}, so the end {4, 0} matches Vector2(4, 0):
		// column 4, row 0.
		List<Vector2> path = new WorldBattle_AStar(map, new[] { 0, 0 }, new[] { 4, 0 }, "DiagonalFree").result;

		Assert.NotEmpty(path);
		Assert.Equal(new Vector2(4, 0), path[path.Count - 1]);
		// The returned path does not repeat the start, so the first step is compared with (0, 0)
		// itself.
		Vector2 before = new Vector2(0, 0);
		foreach (Vector2 step in path)
		{
			Assert.Equal(0, map[(int)step.y, (int)step.x]);
			// A step may change each axis by at most one, so diagonal moves are allowed.
			Assert.True(Math.Abs(step.x - before.x) <= 1 && Math.Abs(step.y - before.y) <= 1);
			Assert.NotEqual(before, step);
			before = step;
		}
		// Column 2 is blocked in rows 0 to 3, so every way across it passes through row 4.
		Assert.Contains(path, p => p.y == 4);

		// On an open grid a diagonal line is the shortest way, with both heuristics.
		Assert.Equal(4, new Astar(Grid(5, 5), new[] { 0, 0 }, new[] { 4, 4 }, "EuclideanFree").result.Count);
		// The count leaves out the start: (0,0) to (4,4) takes four diagonal steps.
		Assert.Equal(4, new Astar(Grid(5, 5), new[] { 0, 0 }, new[] { 4, 4 }, "DiagonalFree").result.Count);
	}

	[Fact]
	public void NoPathToAnEnclosedBlockedOrOffGridEnd()
	{
		// (2,2) walled in on all eight sides.
		int[,] closed = Grid(5, 5, 1, 1, 1, 2, 1, 3, 2, 1, 2, 3, 3, 1, 3, 2, 3, 3);
		// Each call gets an empty list: an end sealed off by walls, an end that is a wall, an end
		// past the five columns, and an end equal to the start.
		Assert.Empty(new Astar(closed, new[] { 0, 0 }, new[] { 2, 2 }, "DiagonalFree").result);
		Assert.Empty(new Astar(closed, new[] { 0, 0 }, new[] { 1, 1 }, "DiagonalFree").result);
		Assert.Empty(new Astar(closed, new[] { 0, 0 }, new[] { 9, 0 }, "DiagonalFree").result);
		Assert.Empty(new Astar(closed, new[] { 0, 0 }, new[] { 0, 0 }, "DiagonalFree").result);
	}

	/// <summary>
	/// Registers the building under "name_code", for example "goldstorage_1".
	/// </summary>
	static WorldBattle_Building NewBuilding(WorldBattle_Manager mng, string name, string code)
	{
		WorldBattle_Building build = new GameObject(name).AddComponent<WorldBattle_Building>();
		build.BaseInit(mng);
		build.BeforePosInit(30, 20);
		build.Init(DataBase.Instance.buildinfoList[name].type, 2, name, code, 1, false);
		mng.buildMng.realBuildingList.Add(name + "_" + code, build);
		return build;
	}

	[Fact]
	public void BuildingGivesLootAsItLosesHpAndFallsAtZero()
	{
		Player.Reset();
		DataBase.Instance.buildinfoList["goldstorage"] = new DataBase._tagBuildInfo { type = "storage", tiletype = 2 };
		DataBase.Instance.buildinfoList["myzip"] = new DataBase._tagBuildInfo { type = "myzip", tiletype = 2 };
		DataBase.Instance.buildStatList["goldstorage_1"] = new BuildStatData { hp = 200, imglevel = 1 };
		DataBase.Instance.buildStatList["myzip_1"] = new BuildStatData { hp = 500, imglevel = 1 };

		GameObject keeper = new GameObject("SaveLoadManager");
		keeper.AddComponent<SaveLoadManager>().client = keeper.AddComponent<Client>();
		WorldBattle_BuildingManager buildMng = new GameObject("buildMng").AddComponent<WorldBattle_BuildingManager>();
		WorldBattle_Manager mng = new GameObject("WorldBattle_Manager").AddComponent<WorldBattle_Manager>();
		buildMng.menuMng = mng;
		mng.loadResult = true;

		WorldBattle_Building storage = NewBuilding(mng, "goldstorage", "1");
		NewBuilding(mng, "myzip", "2");
		storage.SetMount(999);
		// With position (30, 20), the second value gives x = 20*34+34 and the first gives y =
		// -(30*28+28).
		Assert.Equal(new Vector3(20 * 34 + 34, -30 * 28 - 28, 0), storage.GetWorldCenterPos());

		// 50 of 200 hp is a quarter, and 999 * 50 / 200 = 249.75, which rounds down to 249.
		storage.SetHp(null, 50);
		Assert.False(storage.GetDead());
		Assert.Equal("249", mng.label_my_gold.text);

		// The last hit takes all that is left, what the shares rounded down included; a fallen
		// building takes no more.
		storage.SetHp(null, 1000);
		// The 1000 damage is more than the 150 hp left, so the remaining gold is paid out and the
		// total reaches 999.
		Assert.True(storage.GetDead());
		Assert.Equal("999", mng.label_my_gold.text);
		// One of the two registered buildings has fallen, which gives 50%.
		Assert.Equal("50%", mng.label_conquestpercent.text);
		storage.SetHp(null, 100);
		Assert.Equal("999", mng.label_my_gold.text);
	}

	[Fact]
	public void ChatMessageGoesOutAndComesBack()
	{
		Player.Reset();
		// Port 0 lets the OS pick a free port, which is then read from LocalEndpoint.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		Environment.SetEnvironmentVariable("GAME_CHAT_ADDRESS", "127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
		DataBase.Instance.uid = "u1";
		DataBase.Instance.nick = "kim";

		GameObject keeper = new GameObject("SaveLoadManager");
		Client client = keeper.AddComponent<Client>();
		keeper.AddComponent<SaveLoadManager>().client = client;
		try
		{
			client.Init();
			System.Threading.Tasks.Task<TcpClient> accept = server.AcceptTcpClientAsync();
			Assert.True(accept.Wait(5000));
			TcpClient peer = accept.Result;
			peer.ReceiveTimeout = 5000;
			StreamReader reader = new StreamReader(peer.GetStream(), Encoding.UTF8);
			// UTF-8 without a byte-order mark and "\n" line endings, so each JSON object arrives
			// as one clean line.
			StreamWriter writer = new StreamWriter(peer.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };

			JObject join = JObject.Parse(reader.ReadLine());
			Assert.Equal("join", (string)join["type"]);
			Assert.Equal("world", (string)join["channel"]);
			Assert.Equal("kim", (string)join["nick"]);

			// A line from another player shows on one of the game's frames.
			writer.WriteLine("{\"type\":\"msg\",\"channel\":\"world\",\"nick\":\"lee\",\"text\":\"hello\"}");
			// Polls for up to 250 × 20 ms = 5 s, calling Player.Frame so that received text
			// reaches the label.
			for (int i = 0; i < 250 && !(client.label_chat.text ?? string.Empty).Contains("lee : hello"); i++)
			{
				System.Threading.Thread.Sleep(20);
				Player.Frame();
			}
			Assert.Contains("lee : hello", client.label_chat.text);

			// The send button sends the input's text to the channel shown.
			client.input_chat.value = "hi";
			client.SendMessage("SendChat");
			JObject msg = JObject.Parse(reader.ReadLine());
			Assert.Equal("msg", (string)msg["type"]);
			Assert.Equal("world", (string)msg["channel"]);
			Assert.Equal("kim", (string)msg["nick"]);
			Assert.Equal("hi", (string)msg["text"]);
			// The listener echoes nothing back, so this line comes from the client itself.
			Assert.Contains("kim : hi", client.label_chat.text);
			peer.Close();
		}
		finally
		{
			client.ConnectExit();
			server.Stop();
			Environment.SetEnvironmentVariable("GAME_CHAT_ADDRESS", null);
		}
	}
}
