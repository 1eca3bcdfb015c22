// Stand-in for Unity's engine: the frame loop that plays Unity's part. It runs Awake on add, Start
// before the first Update, Update each frame, the Invoke timers and the coroutines, and ends destroys
// and scene loads at the end of a frame. Scenes and prefabs are built from Resources/objects.txt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static string pendingLevel;

		internal class Invocation { public string method; public float time, rate; }

		public static string LoadedLevelName { get; private set; }

		/// <summary>The root objects of the scene, including those kept with DontDestroyOnLoad.</summary>
		public static GameObject[] Roots() { lock (roots) return roots.Where(r => !r.destroyed).ToArray(); }
		internal static void AddRoot(GameObject go) { lock (roots) if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { lock (roots) roots.Remove(go); }

		internal static bool AddsOnLookup(GameObject go, Type t)
		{
			// An object made on lookup gets any component it is asked for; NGUI widgets and tweens,
			// which the object list does not name, are added to any object.
			if (t.IsAbstract || t.IsInterface || !typeof(Component).IsAssignableFrom(t)) return false;
			return go.made || t.Assembly.GetName().Name == "Assembly-CSharp-firstpass";
		}

		internal static void Awaken(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Awaken(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf_) Awaken(child.gameObject);
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			lock (behaviours) behaviours.Add(mb);
			Call(mb, "Awake");
		}

		static void Call(MonoBehaviour mb, string method)
		{
			MethodInfo m = FindMethod(mb.GetType(), method, null);
			if (m == null) return;
			try
			{
				object r = m.Invoke(mb, null);
				if (r is IEnumerator) StartCoroutine(mb, (IEnumerator)r, method);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static MethodInfo FindMethod(Type t, string name, object arg)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo best = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 0 && best == null) best = m;
					if (p.Length == 1 && (arg == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(arg))) return m;
				}
				if (best != null) return best;
			}
			return null;
		}

		/// <summary>Calls a method on every script of the object, as SendMessage does.</summary>
		internal static bool Send(GameObject go, string method, object value)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), method, value);
				if (m == null) continue;
				any = true;
				try
				{
					object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { value });
					if (r is IEnumerator) StartCoroutine(mb, (IEnumerator)r, method);
				}
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
			return any;
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
		{
			lock (mb.invokes) mb.invokes.Add(new Invocation { method = method, time = Time.time + time, rate = rate });
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
		{
			Coroutine c = new Coroutine { routine = routine, method = method, owner = mb };
			mb.coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.done) return;
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); return; }
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { Finish(c); return; }
			object y = c.routine.Current;
			c.wait = y;
			c.until = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : 0f;
			if (y is IEnumerator) c.wait = StartCoroutine(c.owner, (IEnumerator)y, null);
		}

		static void Finish(Coroutine c) { c.done = true; c.owner.coroutines.Remove(c); }

		static bool Ready(Coroutine c)
		{
			object y = c.wait;
			if (y is WaitForSeconds) return Time.time >= c.until;
			if (y is WWW) return ((WWW)y).isDone;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			if (y is Coroutine) return ((Coroutine)y).done;
			// Any other yielded value resumes at the next coroutine pass. A WaitForEndOfFrame, if
			// yielded, would therefore wait a frame, whereas Unity resumes it at the end of the
			// current frame.
			return true;
		}

		/// <summary>Runs one frame: Start, Update, timers, coroutines, then destroys and a scene load.</summary>
		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			MonoBehaviour[] live;
			lock (behaviours) { behaviours.RemoveAll(b => b.destroyed); live = behaviours.ToArray(); }
			// This frame calls only Start and Update on scripts, plus their due Invoke methods;
			// Unity also runs FixedUpdate and LateUpdate each frame.
			foreach (MonoBehaviour mb in live)
				if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
			foreach (MonoBehaviour mb in live)
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "Update");
			foreach (MonoBehaviour mb in live)
			{
				Invocation[] due;
				lock (mb.invokes) due = mb.invokes.Where(i => i.time <= Time.time).ToArray();
				foreach (Invocation i in due)
				{
					if (mb.destroyed) break;
					lock (mb.invokes)
					{
						if (!mb.invokes.Contains(i)) continue;
						if (i.rate > 0) i.time += Math.Max(i.rate, deltaTime * 0.5f); else mb.invokes.Remove(i);
					}
					MethodInfo m = FindMethod(mb.GetType(), i.method, null);
					if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + i.method + " couldn't be called."); continue; }
					try { m.Invoke(mb, null); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				}
			}
			// Suppose a script in this frame's list starts a coroutine during its Start or Update,
			// and that coroutine yields null or a wait that is already over. Ready is then true,
			// so it is stepped again in this same pass, whereas Unity would resume it only in the
			// next frame.
			foreach (MonoBehaviour mb in live)
				foreach (Coroutine c in mb.coroutines.ToArray())
					if (!c.done && Ready(c)) Step(c);
			EndOfFrame();
		}

		static void EndOfFrame()
		{
			KeyValuePair<Object, float>[] due;
			lock (pendingDestroys)
			{
				due = pendingDestroys.Where(p => p.Value <= Time.time).ToArray();
				foreach (var p in due) pendingDestroys.Remove(p);
			}
			foreach (var p in due) DestroyNow(p.Key);
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level);
			}
		}

		/// <summary>Runs frames of the given length for the seconds of game time, at the given
		/// speed against real time (1: real time, as a player sees it).</summary>
		public static void Run(float seconds, float frame = 0.02f, float speed = 1f)
		{
			var watch = System.Diagnostics.Stopwatch.StartNew();
			double next = 0;
			for (float t = 0; t < seconds; t += frame)
			{
				Frame(frame);
				next += frame / speed;
				double wait = next - watch.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
		}

		internal static void DestroyLater(Object o, float t)
		{
			lock (pendingDestroys) pendingDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyNow(c);
				Transform p = go.transform.parent;
				if (p != null) p.children.RemoveAll(c => ReferenceEquals(c, go.transform)); else RemoveRoot(go);
				go.destroyed = true;
				return;
			}
			// A Transform passed here on its own is only marked destroyed and stays on its object;
			// Unity refuses to destroy a Transform, logs an error and leaves it as it is.
			Component comp = o as Component;
			if (comp != null)
			{
				comp.destroyed = true;
				if (comp is MonoBehaviour)
				{
					MonoBehaviour mb = (MonoBehaviour)comp;
					mb.CancelInvoke();
					mb.StopAllCoroutines();
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				// By reference: a destroyed object equals any other destroyed one, as it equals null.
				if (!(comp is Transform)) comp.gameObject.components.RemoveAll(c => ReferenceEquals(c, comp));
				return;
			}
			o.destroyed = true;
		}

		/// <summary>Instantiate: copies the hierarchy; engine and NGUI components keep their state,
		/// the game's scripts their public fields, as Unity's serialisation does.</summary>
		internal static GameObject Clone(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>();
			GameObject copy = CloneTree(original, map);
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Value is Component && !(pair.Value is Transform)) Remap((Component)pair.Value, map);
			copy.name = original.name + "(Clone)";
			if (parent != null) copy.transform.SetParent(parent); else AddRoot(copy);
			if (copy.activeInHierarchy) Awaken(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject o, Dictionary<object, object> map)
		{
			GameObject c = new GameObject(o.name, false) { activeSelf_ = o.activeSelf_, made = o.made, layer = o.layer };
			map[o] = c;
			map[o.transform] = c.transform;
			c.transform.localPosition = o.transform.localPosition;
			c.transform.localScale = o.transform.localScale;
			c.transform.localRotation = o.transform.localRotation;
			foreach (Component comp in o.components)
			{
				if (comp is Transform || comp.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(comp.GetType(), true);
				map[comp] = n;
				n.gameObject = c;
				CopyFields(comp, n);
				c.components.Add(n);
			}
			foreach (Transform child in o.transform.children)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.SetParentQuiet(c.transform);
			}
			return c;
		}

		static bool IsScript(Type t) { return t.Assembly.GetName().Name == "Assembly-CSharp"; }

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static void CopyFields(Component from, Component to)
		{
			bool script = IsScript(from.GetType());
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				// A script's public fields are copied whatever their type and even when marked
				// [NonSerialized]: a dictionary or a plain class object ends up shared by
				// reference. Its private fields are skipped even with [SerializeField]. Unity's
				// Instantiate copies [SerializeField] private fields and leaves non-serialised
				// fields at their initial values.
				if (script && !f.IsPublic) continue;
				if (f.IsStatic || f.IsInitOnly && script) continue;
				object v = f.GetValue(from);
				// Lists are copied, not shared, as a serialised copy would be, and so are the
				// [Serializable] objects in them (an event list's delegates).
				if (v is IList && !(v is Array) && v.GetType().IsGenericType)
				{
					IList list = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in (IList)v) list.Add(ByValue(e) ? memberwiseClone.Invoke(e, null) : e);
					v = list;
				}
				f.SetValue(to, v);
			}
			// Only a disabled one is copied: enabling would wake the copy before its children are there.
			if (from is Behaviour && !((Behaviour)from).enabled) ((Behaviour)to).enabled = false;
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static bool ByValue(object e) { return e != null && !(e is Object) && !(e is string) && e.GetType().IsSerializable; }

		static void Remap(object c, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (f.IsStatic || f.IsInitOnly) continue;
				object v = f.GetValue(c);
				object m;
				if (v != null && (v is Object) && map.TryGetValue(v, out m)) f.SetValue(c, m);
				else if (v is IList && !(v is Array) && v.GetType().IsGenericType) foreach (object e in (IList)v) if (ByValue(e)) Remap(e, map);
			}
		}

		// ---- scenes and prefabs from Resources/objects.txt ----

		static Dictionary<string, List<string>> entries;
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The repository's Resources folder (found upwards from the program), or RESOURCES_PATH.</summary>
		public static string ResourcesPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("RESOURCES_PATH");
				if (!string.IsNullOrEmpty(env)) return env;
				for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
					if (File.Exists(Path.Combine(d.FullName, "Resources/objects.txt"))) return Path.Combine(d.FullName, "Resources");
				return Path.GetFullPath("Resources");
			}
		}

		static Dictionary<string, List<string>> Entries()
		{
			if (entries != null) return entries;
			var map = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			List<string> current = null;
			foreach (string raw in File.ReadAllLines(Path.Combine(ResourcesPath, "objects.txt")))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (line.StartsWith("scene ") || line.StartsWith("prefab "))
					map[line] = current = new List<string>();
				else if (current != null) current.Add(line);
			}
			return entries = map;
		}

		internal static GameObject Prefab(string path)
		{
			GameObject p;
			if (prefabs.TryGetValue(path, out p)) return p;
			List<string> lines;
			if (!Entries().TryGetValue("prefab " + path, out lines))
			{
				string dir = path.Contains("/") ? path.Substring(0, path.LastIndexOf('/') + 1) : "";
				if (!Entries().TryGetValue("prefab " + dir + "*", out lines)) return null;
			}
			List<GameObject> built = Build(lines, true);
			p = built.Count > 0 ? built[0] : null;
			if (p != null && lines.Count > 0 && lines[0].Split(':')[0].Trim() == "*") p.name = path.Substring(path.LastIndexOf('/') + 1);
			prefabs[path] = p;
			return p;
		}

		/// <summary>Builds objects from lines "path: Script Script ..."; the word "inactive" leaves an object off.</summary>
		static List<GameObject> Build(List<string> lines, bool asset)
		{
			var made = new List<GameObject>();
			var all = new List<KeyValuePair<GameObject, string[]>>();
			foreach (string line in lines)
			{
				int colon = line.IndexOf(':');
				string path = (colon < 0 ? line : line.Substring(0, colon)).Trim().Trim('"');
				string[] words = colon < 0 ? new string[0] : Regex.Matches(line.Substring(colon + 1), "(\"[^\"]*\"|[^ ,\"])+").Cast<Match>().Select(m => m.Value.Replace("\"", "")).ToArray();
				string[] parts = path.Split('/');
				GameObject root = made.FirstOrDefault(g => g.name == parts[0]);
				if (root == null)
				{
					root = new GameObject(parts[0], false) { asset = asset };
					made.Add(root);
				}
				GameObject go = parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts, 1, parts.Length - 1)).gameObject;
				go.made = false;
				all.Add(new KeyValuePair<GameObject, string[]>(go, words));
			}
			foreach (var pair in all)
				foreach (string word in pair.Value)
				{
					if (word == "inactive") { pair.Key.activeSelf_ = false; continue; }
					if (word.Contains("="))
					{
						// "field=path": the last script's field holds the object at path (from a root), or its
						// component of the field's type, as an inspector reference. "list=Script.Method": the
						// last script's event list calls that method of the entry's script, given this object.
						string[] kv = word.Split('='), at = kv[1].Split('/'), call = kv[1].Split('.');
						Component last = pair.Key.components[pair.Key.components.Count - 1];
						FieldInfo f = last.GetType().GetField(kv[0]);
						if (typeof(IList).IsAssignableFrom(f.FieldType))
						{
							Component script = all.SelectMany(p => p.Key.components).First(c => c.GetType().Name == call[0]);
							((IList)f.GetValue(last)).Add(Activator.CreateInstance(f.FieldType.GetGenericArguments()[0], script, call[1], pair.Key));
							continue;
						}
						Transform target = made.First(g => g.name == at[0]).transform;
						if (at.Length > 1) target = target.Find(string.Join("/", at, 1, at.Length - 1));
						f.SetValue(last, typeof(Component).IsAssignableFrom(f.FieldType) ? (object)target.gameObject.GetComponent(f.FieldType) : target.gameObject);
						continue;
					}
					Type t = FindType(word);
					if (t == null) throw new Exception("objects.txt: no script " + word);
					Component c = (Component)Activator.CreateInstance(t, true);
					c.gameObject = pair.Key;
					pair.Key.components.Add(c);
				}
			return made;
		}

		static Type FindType(string name)
		{
			foreach (string scripts in new[] { "Assembly-CSharp", "Assembly-CSharp-firstpass" })
				try { Assembly.Load(scripts); } catch (IOException) { }
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		internal static void LoadLevelLater(string name) { pendingLevel = name; }

		/// <summary>Destroys the scene's objects but those kept, and builds the named scene.</summary>
		public static void LoadLevelNow(string name)
		{
			List<string> lines;
			if (!Entries().TryGetValue("scene " + name, out lines))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: it is not in Resources/objects.txt");
				return;
			}
			foreach (GameObject root in Roots()) if (!root.keep) DestroyNow(root);
			LoadedLevelName = name;
			List<GameObject> built = Build(lines, false);
			foreach (GameObject root in built) AddRoot(root);
			foreach (GameObject root in built) if (root.activeSelf_) Awaken(root);
		}

		/// <summary>Clears everything: the objects, timers and pending loads (for a test's fresh start).</summary>
		public static void Reset()
		{
			foreach (GameObject root in Roots()) DestroyNow(root);
			lock (behaviours) behaviours.Clear();
			lock (pendingDestroys) pendingDestroys.Clear();
			pendingLevel = null;
			prefabs.Clear();
			entries = null;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal string method;
		internal MonoBehaviour owner;
		internal object wait;
		internal float until;
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
