// The host: plays Unity's part for the game's scripts. It loads a scene from Resources/objects.txt,
// runs frames in real time and reads typed commands, each standing for a player's tap:
//   show [PATH]            the active objects under PATH, with label texts, inputs and values
//   call PATH METHOD [ARG] a public method of the object's scripts, as a button's wiring calls it;
//                          ARG is the path of the tapped object, or a text
//   click PATH             a tap on a button: its onClick delegates and OnClick
//   type PATH TEXT         types into an input and submits it
//   activate PATH          shows an object
//   wait SECONDS           runs frames for that long
//   scene NAME             loads a scene
//   quit
// PATH is "/"-separated names from a root object, quoted when it holds a space.
// Start: mono host/bin/Host.exe [SCENE] [--offline] [--server-id=N]   (--offline: the phone has no network;
// --server-id: the server row the first connect uses, PlayerPrefs global.server.id; a new player
// gets row 1, the local server)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Host
{
	static readonly BlockingCollection<string> input = new BlockingCollection<string>();

	public static int Main(string[] args)
	{
		Console.OutputEncoding = new UTF8Encoding(false);
		string scene = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "GameLanucher";
		if (args.Contains("--offline")) Application.internetReachability = NetworkReachability.NotReachable;
		string server = args.FirstOrDefault(a => a.StartsWith("--server-id="));
		if (server != null) PlayerPrefs.SetInt("global.server.id", int.Parse(server.Substring("--server-id=".Length)));
		else if (!PlayerPrefs.HasKey("global.server.id")) PlayerPrefs.SetInt("global.server.id", 1);
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) input.Add(line);
			input.Add("quit");
		}) { IsBackground = true }.Start();

		Engine.LoadLevelNow(scene);
		while (!Application.isQuitting)
		{
			string line;
			if (input.TryTake(out line, 20))
			{
				Console.WriteLine("> " + line);
				if (!Run(line)) break;
			}
			else Engine.Frame(0.02f);
		}
		// As in Unity, quitting ends the process, whatever threads the game left (the socket's).
		Environment.Exit(0);
		return 0;
	}

	/// <summary>Runs one command line; false for quit. A failing command is printed, or thrown when strict.</summary>
	public static bool Run(string line, bool strict = false)
	{
		List<string> words = Split(line);
		if (words.Count == 0 || words[0].StartsWith("#")) return true;
		try
		{
			switch (words[0])
			{
				case "quit": return false;
				case "wait": Engine.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
				case "scene": Engine.LoadLevelNow(words[1]); break;
				case "show": Show(words.Count > 1 ? Lookup(words[1]).transform : null); break;
				case "activate": Lookup(words[1]).SetActive(true); break;
				case "click": Lookup(words[1]).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); break;
				case "type":
					UIInput field = Lookup(words[1]).GetComponent<UIInput>();
					field.value = words.Count > 2 ? words[2] : "";
					field.Submit();
					break;
				case "call": Call(Lookup(words[1]), words[2], words.Count > 3 ? words[3] : null); break;
				default: throw new ArgumentException("unknown command " + words[0]);
			}
		}
		catch (Exception e)
		{
			if (strict) throw;
			Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e));
		}
		Engine.Frame(0.02f);
		return true;
	}

	static List<string> Split(string line)
	{
		var words = new List<string>();
		var word = new StringBuilder();
		bool quoted = false, any = false;
		foreach (char c in line.Trim())
		{
			if (c == '"') { quoted = !quoted; any = true; }
			else if (c == ' ' && !quoted) { if (any) words.Add(word.ToString()); word.Clear(); any = false; }
			else { word.Append(c); any = true; }
		}
		if (any) words.Add(word.ToString());
		return words;
	}

	/// <summary>The object at a path of names from a root, active or not; nothing is made.</summary>
	public static GameObject Find(string path)
	{
		string[] names = path.Trim('/').Split('/');
		foreach (GameObject root in Engine.Roots())
		{
			if (root.name != names[0]) continue;
			Transform t = root.transform;
			for (int i = 1; i < names.Length && t != null; i++)
			{
				Transform next = null;
				foreach (Transform child in t) if (child.name == names[i]) { next = child; break; }
				t = next;
			}
			if (t != null) return t.gameObject;
		}
		return null;
	}

	static GameObject Lookup(string path)
	{
		GameObject go = Find(path);
		if (go == null) throw new ArgumentException("no object " + path);
		return go;
	}

	static void Call(GameObject go, string method, string arg)
	{
		GameObject tapped = arg == null ? null : Find(arg);
		bool found = false;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == method))
			{
				ParameterInfo[] p = m.GetParameters();
				object[] values;
				if (p.Length == 0) values = null;
				else if (p.Length == 1 && p[0].ParameterType == typeof(GameObject)) values = new object[] { tapped };
				else if (p.Length == 1 && p[0].ParameterType == typeof(string)) values = new object[] { arg };
				else continue;
				found = true;
				m.Invoke(mb, values);
				break;
			}
		if (!found) throw new MissingMethodException("no public " + method + " on " + go.name);
	}

	static void Show(Transform top)
	{
		if (top != null) Print(top, 0);
		else foreach (GameObject root in Engine.Roots()) if (root.activeSelf) Print(root.transform, 0);
	}

	static void Print(Transform t, int depth)
	{
		GameObject go = t.gameObject;
		var sb = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is UILabel && ((UILabel)c).text.Length > 0) sb.Append("  \"").Append(((UILabel)c).text.Replace("\n", "\\n")).Append('"');
			else if (c is UIInput) sb.Append("  input \"").Append(((UIInput)c).value).Append('"');
			else if (c is UIProgressBar) sb.Append("  value ").Append(((UIProgressBar)c).value.ToString("0.00"));
			else if (c is UISprite && ((UISprite)c).spriteName.Length > 0) sb.Append("  sprite ").Append(((UISprite)c).spriteName);
			else if (c is UIButton && !((UIButton)c).isEnabled) sb.Append("  (disabled)");
			else if (c is UITextList) foreach (string p in ((UITextList)c).paragraphs.ToArray()) sb.Append("\n").Append(' ', depth * 2 + 4).Append(p.Trim());
		}
		Console.WriteLine(sb.ToString());
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) Print(child, depth + 1);
	}
}
