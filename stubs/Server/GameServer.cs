// Stand-in for the game's server: a plain TCP line server on 127.0.0.1:4103 that keeps each
// account's state in memory and answers every command the client sends. A request line is
// "command sn {json}" with the json {"uid","tk","d"}; the reply is "command sn code {json}", code 0
// for success, the json holding "ret" (what the client's screen reads), "p" (the player's values
// by Swordman field name, always with MailCount, the mails not yet claimed) and "st" (the server's
// clock). Each command is a method of GameServer of the same name, taking the player and the
// request's "d"; the areas sit in files of their own.
// Start: mono stubs/Server/bin/Server.exe [--resource-version N] [--game-version N] [--hotfix-port N]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using LitJson;

public partial class GameServer
{
	public const int Port = 4103;
	static readonly string DataDir = FindData();
	readonly object gate = new object();
	readonly Dictionary<string, Player> accounts = new Dictionary<string, Player>();
	readonly Dictionary<string, Player> byUid = new Dictionary<string, Player>();
	readonly Random random = new Random();
	TcpListener listener;
	int nextUid = 10000;
	int nextGuid = 1000;

	public static int Main(string[] args)
	{
		GameServer server = new GameServer();
		for (int i = 0; i + 1 < args.Length; i += 2)
			server.Option(args[i].TrimStart('-'), args[i + 1]);
		server.Start();
		Console.WriteLine("Game server on 127.0.0.1:" + Port);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	/// <summary>Takes a setting given on the command line.</summary>
	public void Option(string name, string value)
	{
		switch (name)
		{
			case "resource-version": ResourceVersion = int.Parse(value); break;
			case "game-version": GameVersion = int.Parse(value); break;
			case "hotfix-port": HotfixPort = int.Parse(value); break;
			default: throw new ArgumentException("unknown setting " + name);
		}
	}

	public void Start()
	{
		listener = new TcpListener(IPAddress.Loopback, Port);
		listener.Start();
		new Thread(Accept) { IsBackground = true }.Start();
		Started();
	}

	partial void Started();

	static string FindData()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
			if (Directory.Exists(Path.Combine(d.FullName, "data")) && File.Exists(Path.Combine(d.FullName, "data/gear.txt")))
				return Path.Combine(d.FullName, "data");
		return Path.GetFullPath("data");
	}

	void Accept()
	{
		while (true)
		{
			TcpClient client;
			try { client = listener.AcceptTcpClient(); }
			catch (Exception) { return; }
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		using (var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false)))
		{
			var stream = client.GetStream();
			string line;
			try
			{
				while ((line = reader.ReadLine()) != null)
				{
					if (line.Trim().Length == 0) continue;
					string reply = Handle(line);
					if (reply == null) break;
					byte[] bytes = new UTF8Encoding(false).GetBytes(reply + "\n");
					stream.Write(bytes, 0, bytes.Length);
				}
			}
			catch (IOException) { }
		}
	}

	/// <summary>The reply line to a request line; null for the closing command i999.</summary>
	public string Handle(string line)
	{
		string[] head = line.Split(new[] { ' ' }, 3);
		string command = head[0], sn = head.Length > 1 ? head[1] : "-";
		if (command == "i999") return null;
		JsonData body = head.Length > 2 && head[2].Trim().Length > 0 ? JsonMapper.ToObject(head[2]) : new JsonData();
		JsonData d = Has(body, "d") ? body["d"] : null;
		int code = 0;
		JsonData reply;
		lock (gate)
		{
			MethodInfo m = GetType().GetMethod(command, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Player player = Has(body, "uid") ? Find((string)body["uid"]) : null;
			if (m == null) { code = 404; reply = Reply("unknown command"); }
			else if (player == null && m.GetParameters()[0].ParameterType == typeof(Player) && !Open.Contains(command)) { code = 401; reply = Reply("not signed in"); }
			else
			{
				if (player != null) player.Lv = LevelOf(player.Exp);
				try { reply = (JsonData)m.Invoke(this, new object[] { player, d }); }
				catch (TargetInvocationException e) { code = 500; reply = Reply(e.InnerException.Message); Console.WriteLine(e.InnerException); }
			}
			if (player != null && Has(reply, "p")) reply["p"]["MailCount"] = Mailbox(player).Count;
		}
		reply["st"] = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
		Console.WriteLine("<< " + line + "\n>> " + command + " " + sn + " " + code + " " + reply.ToJson());
		return command + " " + sn + " " + code + " " + reply.ToJson();
	}

	/// <summary>Commands that need no signed-in player.</summary>
	static readonly string[] Open = { "GetSystemUpdateMessage", "UserLoginGroup" };

	Player Find(string uid)
	{
		Player p;
		return uid != null && byUid.TryGetValue(uid, out p) ? p : null;
	}

	// ---- helpers for the command files ----

	public static bool Has(JsonData o, string key)
	{
		return o != null && o.IsObject && ((System.Collections.IDictionary)o).Contains(key);
	}

	/// <summary>A reply whose ret is the given value (a text, number or JSON).</summary>
	public static JsonData Reply(object ret)
	{
		JsonData r = new JsonData();
		r.SetJsonType(JsonType.Object);
		r["ret"] = ret is JsonData ? (JsonData)ret : ret is int ? new JsonData((int)ret) : new JsonData(ret == null ? "" : ret.ToString());
		return r;
	}

	/// <summary>A reply carrying the named fields of the player in "p".</summary>
	public static JsonData Reply(object ret, Player player, params string[] fields)
	{
		JsonData r = Reply(ret);
		r["p"] = player.Fields(fields);
		return r;
	}

	public static int Int(JsonData d, string key) { return Has(d, key) && d[key] != null ? (d[key].IsInt ? (int)d[key] : int.Parse(d[key].ToString())) : 0; }
	public static string Str(JsonData d, string key) { return Has(d, key) && d[key] != null ? d[key].ToString() : null; }

	public string NewGuid() { return (nextGuid++).ToString(); }

	/// <summary>A gear code, "GearID:Guid:Enhance:Jewellery", for a new gear of the template.</summary>
	public string NewGear(int gearId) { return gearId + ":" + NewGuid() + ":0:0"; }

	/// <summary>The rows of a data file, one JSON object a line.</summary>
	public List<JsonData> Data(string file)
	{
		return File.ReadAllLines(Path.Combine(DataDir, file), Encoding.UTF8).Where(l => l.Trim().Length > 0).Select(l => JsonMapper.ToObject(l)).ToList();
	}
}
