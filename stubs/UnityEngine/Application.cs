// Stand-in for Unity's engine: Application with its paths and scene loads, PlayerPrefs in a text
// file, Resources from Resources/, WWW over files and HTTP, and the asset types the game handles.
// Art is a blank placeholder: every texture the game asks for is an empty one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public static class Application
	{
		static string persistent;

		/// <summary>Android, so the game's Android paths run.</summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		/// <summary>Chinese, the language of the only text asset.</summary>
		public static SystemLanguage systemLanguage = SystemLanguage.Chinese;
		/// <summary>Reachable; a run may set it to NotReachable to play a phone with no network.</summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isQuitting { get; private set; }

		/// <summary>The player's own folder: PERSISTENT_DATA_PATH, or ~/.config/unity3d/Telsavan/Swordman.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (persistent == null)
				{
					string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
					persistent = !string.IsNullOrEmpty(env) ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config/unity3d/Telsavan/Swordman");
				}
				Directory.CreateDirectory(persistent);
				return persistent;
			}
			// Unity's persistentDataPath is read-only; here a setter switches the folder and drops
			// the cached prefs so they are read again from the new folder.
			set { persistent = value; PlayerPrefs.Reload(); }
		}
		/// <summary>The folder whose "/../data/" is the repository's data folder.</summary>
		public static string dataPath { get { return Engine.ResourcesPath; } }
		/// <summary>StreamingAssets beside Resources, where the build puts Swordman.sqlite.</summary>
		public static string streamingAssetsPath { get { return Path.GetFullPath(Path.Combine(Engine.ResourcesPath, "../StreamingAssets")); } }

		public static void LoadLevel(string name) { Engine.LoadLevelLater(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return new AsyncOperation(name); }
		/// <summary>
		/// Only logs and raises isQuitting, where Unity's Quit ends the running player.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); isQuitting = true; }
	}

	/// <summary>A scene load that waits for allowSceneActivation, then loads at the end of a frame.</summary>
	public class AsyncOperation : YieldInstruction
	{
		readonly string level;
		bool allow = true;
		internal AsyncOperation(string level) { this.level = level; Engine.LoadLevelLater(level); }
		public bool allowSceneActivation
		{
			set { allow = value; if (value) Engine.LoadLevelLater(level); else Engine.LoadLevelLater(null); }
		}
		public float progress { get { return allow ? 1f : 0.9f; } }
		public bool isDone { get { return allow && Engine.LoadedLevelName == level; } }
	}

	/// <summary>PlayerPrefs, kept as "type key=value" lines in persistentDataPath/PlayerPrefs.txt.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static readonly object gate = new object();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Reload() { lock (gate) prefs = null; }

		static Dictionary<string, object> Prefs()
		{
			if (prefs != null) return prefs;
			prefs = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return prefs;
			foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
			{
				int sp = line.IndexOf(' '), eq = line.IndexOf('=');
				if (sp < 0 || eq < sp) continue;
				string type = line.Substring(0, sp), key = Unescape(line.Substring(sp + 1, eq - sp - 1)), value = Unescape(line.Substring(eq + 1));
				if (type == "int") prefs[key] = int.Parse(value);
				else prefs[key] = value;
			}
			return prefs;
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("=", "\\e"); }
		static string Unescape(string s) { return s.Replace("\\e", "=").Replace("\\n", "\n").Replace("\\\\", "\\"); }

		/// <summary>
		/// Every set writes the whole file at once, where Unity writes PlayerPrefs to disk only on
		/// Save or when the application quits.
		/// </summary>
		static void Set(string key, object value) { lock (gate) { Prefs()[key] = value; Save(); } }
		static T Get<T>(string key, T def) { lock (gate) { object v; return Prefs().TryGetValue(key, out v) && v is T ? (T)v : def; } }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static string GetString(string key) { return Get(key, ""); }
		public static bool HasKey(string key) { lock (gate) return Prefs().ContainsKey(key); }
		public static void DeleteKey(string key) { lock (gate) { Prefs().Remove(key); Save(); } }

		public static void Save()
		{
			lock (gate)
			{
				var sb = new StringBuilder();
				foreach (KeyValuePair<string, object> p in Prefs())
				{
					sb.Append(p.Value is int ? "int" : "string").Append(' ').Append(Escape(p.Key)).Append('=').Append(Escape(p.Value.ToString())).Append('\n');
				}
				File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
			}
		}
	}

	public static class Resources
	{
		/// <summary>A prefab of Resources/objects.txt, a text asset from a file in Resources/, or a blank texture.</summary>
		public static Object Load(string path) { return Load(path, null); }
		public static Object Load(string path, Type type)
		{
			if (type == null || type == typeof(GameObject) || type == typeof(Object))
			{
				GameObject prefab = Engine.Prefab(path);
				if (prefab != null || type == typeof(GameObject)) return prefab;
			}
			foreach (string ext in new[] { ".txt", ".json", ".bytes", "" })
			{
				string file = Path.Combine(Engine.ResourcesPath, path + ext);
				if (File.Exists(file) && (type == null || type == typeof(TextAsset) || type == typeof(Object)))
					return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			if (type == typeof(TextAsset)) return null;
			// A path with no prefab and no file gives a blank 1x1 texture here, where Unity's
			// Resources.Load gives null.
			return new Texture2D(1, 1) { name = Path.GetFileName(path) };
		}
		public static void UnloadAsset(Object o) { }
		public static AsyncOperation UnloadUnusedAssets() { return null; }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// <summary>A texture that holds its size and pixels; an image loaded from a file keeps its PNG size.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public bool LoadImage(byte[] data)
		{
			// Only the PNG header is read here, for the width and height; the pixels stay blank
			// and JPEG data gives false, where Unity decodes PNG and JPEG images into the texture.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			pixels = new Color[width * height];
			return true;
		}
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			if (x < 0 || y < 0 || x + w > width || y + h > height) throw new ArgumentException("Texture rectangle is out of bounds");
			Color[] c = new Color[w * h];
			for (int j = 0; j < h; j++) Array.Copy(pixels, (y + j) * width + x, c, j * w, w);
			return c;
		}
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			for (int j = 0; j < h; j++) Array.Copy(colors, j * w, pixels, (y + j) * width + x, w);
		}
		public void Apply() { }
	}

	public enum TextureFormat { ARGB32 }

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			if (rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
				throw new ArgumentException("Could not create sprite: the rect is outside the texture");
			return new Sprite { texture = texture, name = texture.name };
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
	}

	public class Camera : Behaviour
	{
		public bool isOrthoGraphic = true;
		/// <summary>
		/// Both conversions give the point back unchanged, where Unity maps it through the camera's
		/// view and projection.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p) { return p; }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return p; }
	}

	public class AssetBundle : Object
	{
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	/// <summary>Fetches a URL (http, file:// or a bare path) on a worker thread.</summary>
	public class WWW : IDisposable
	{
		volatile bool done;
		byte[] data;
		public string url { get; private set; }
		public string error { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			new Thread(Fetch) { IsBackground = true }.Start();
		}

		void Fetch()
		{
			try
			{
				if (url.StartsWith("http://") || url.StartsWith("https://"))
					using (var client = new WebClient()) data = client.DownloadData(url);
				else
					data = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
			}
			catch (Exception e) { error = e.Message; data = new byte[0]; }
			done = true;
		}

		public bool isDone { get { return done; } }
		public byte[] bytes { get { return data; } }
		/// <summary>
		/// Gives a new empty bundle whatever was fetched, where Unity builds the bundle from the
		/// downloaded bytes.
		/// </summary>
		public AssetBundle assetBundle { get { return new AssetBundle(); } }
		public void Dispose() { }
	}
}
