using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as a player does, through the host's commands, against the stand-in server run
/// in this process on 127.0.0.1:4103. Fresh() gives a new phone: no files, no objects, no state.
/// </summary>
public static class Play
{
	static GameServer server;

	public static GameServer Server { get { return server; } }

	/// <summary>A new phone whose settings point at the local server row, and a started server.</summary>
	public static void Fresh()
	{
		Engine.Reset();
		Messenger.Cleanup();
		SocketManager old = (SocketManager)typeof(SocketManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		if (old != null)
		{
			try { old.close(); } catch (Exception) { }
			typeof(SocketManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
		string dir = Path.Combine(Path.GetTempPath(), "swordman-test-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = dir;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		PlayerPrefs.SetInt("global.server.id", 1);
		typeof(AndroidPay).GetField("paidForTest", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		UserInfo.uid = null;
		UserInfo.token = null;
		Swordman.Reset();
		if (server == null)
		{
			server = new GameServer();
			server.Start();
		}
	}

	/// <summary>Runs the host's commands, one a line, as a player types them; a failing one fails the test.</summary>
	public static void Do(params string[] commands)
	{
		foreach (string c in commands) Host.Run(c, true);
	}

	/// <summary>Runs frames, ten times faster than real time, until the test holds or the game time
	/// is up (and ten real seconds at least, for a slow machine).</summary>
	public static bool Until(Func<bool> done, float seconds = 30f)
	{
		var watch = System.Diagnostics.Stopwatch.StartNew();
		for (float t = 0; t < seconds || watch.Elapsed.TotalSeconds < 10; t += 0.1f)
		{
			if (done()) return true;
			Engine.Run(0.1f, 0.02f, 10f);
		}
		return done();
	}

	public static void Wait(float seconds) { Engine.Run(seconds, 0.02f, 10f); }

	public static GameObject Find(string path) { return Host.Find(path); }

	/// <summary>A new player, signed in with the dev button, made in Register, and in the hub.</summary>
	public static void EnterHub()
	{
		Fresh();
		Do("scene GameLanucher");
		Assert.True(Until(() => Engine.LoadedLevelName == "Welcome"));
		Do("wait 0.1", "call \"UI Root\" LoginDev");
		Assert.True(Until(() => Find("UI Root/LoginServer/login_button").activeSelf));
		Do("call \"UI Root\" tryLogin");
		Assert.True(Until(() => Engine.LoadedLevelName == "Register"));
		Do("wait 0.1", "call \"UI Root\" StartToGame");
		Assert.True(Until(() => Engine.LoadedLevelName == "GameMaster"));
	}

	/// <summary>The signed-in player as the server keeps it.</summary>
	public static Player Me()
	{
		return ((Dictionary<string, Player>)typeof(GameServer).GetField("byUid", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(server))[UserInfo.uid];
	}

	/// <summary>Sets a value on the phone and the server alike.</summary>
	public static void Have(string field, string value)
	{
		typeof(Swordman).GetField(field).SetValue(Swordman.Instance, value);
		typeof(Player).GetField(field).SetValue(Me(), value);
	}

	/// <summary>Whether a label on the screen (a toast, a tip) shows the text.</summary>
	public static bool Shown(string text)
	{
		return Find("UI Root").GetComponentsInChildren<UILabel>(true).Any(l => l.text == text);
	}

	public static string Text(string path)
	{
		GameObject go = Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}
}
