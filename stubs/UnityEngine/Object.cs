// Stand-in for Unity's engine (UnityEngine.dll): the object model. GameObjects keep a real
// hierarchy of names, parents, active state and components; the frame loop lives in Engine.cs.
// A plain stand-in that lets the game's scripts run outside Unity, nothing more.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return this == o as Object; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { if (!ReferenceEquals(o, null)) Engine.DestroyLater(o, t); }
		public static void DestroyImmediate(Object o) { if (!ReferenceEquals(o, null)) Engine.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject) return Engine.Clone((GameObject)original, null);
			if (original is Component) return Engine.Clone(((Component)original).gameObject, null).GetComponent(original.GetType());
			// Any other Object comes back as itself in this stub, whereas Unity's Instantiate
			// makes a copy of it.
			return original;
		}
		/// <summary>
		/// The rotation argument is ignored here, while Unity sets the clone's rotation as well as
		/// its position.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			if (o is GameObject) ((GameObject)o).transform.position = position;
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type t)
		{
			foreach (GameObject root in Engine.Roots())
				foreach (Component c in root.GetComponentsInChildren(t, false)) return c;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true;
		// Made on first lookup by Transform.Find: GetComponent adds what it asks for.
		internal bool made;
		// A prefab asset (Resources.Load): it sits outside the scene and runs no scripts.
		internal bool asset;
		internal bool keep;
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			if (inScene) Engine.AddRoot(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.activeSelf_ || t.gameObject.asset) return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelf_ == value) return;
			activeSelf_ = value;
			if (value && activeInHierarchy) Engine.Awaken(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			if (t == typeof(Transform)) return transform;
			Component c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(Type t)
		{
			foreach (Component c in components)
				if (t.IsInstanceOfType(c) && !c.destroyed) return c;
			// Where Engine.AddsOnLookup allows, a missing component is added and returned; Unity
			// returns null instead.
			return Engine.AddsOnLookup(this, t) ? AddOnLookup(t) : null;
		}
		public T GetComponentInChildren<T>() where T : class { return GetComponentInChildren(typeof(T)) as T; }
		public Component GetComponentInChildren(Type t)
		{
			foreach (Component c in GetComponentsInChildren(t, false)) return c;
			// As in GetComponent, a missing component may be added here, where Unity returns null.
			return Engine.AddsOnLookup(this, t) ? AddOnLookup(t) : null;
		}
		Component AddOnLookup(Type t)
		{
			Component c = AddComponent(t);
			c.OnAddedByLookup();
			return c;
		}
		public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
		{
			List<T> list = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive)) list.Add(c as T);
			return list.ToArray();
		}
		internal List<Component> GetComponentsInChildren(Type t, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			if (!includeInactive && !activeInHierarchy && !asset) return found;
			foreach (Component c in components)
				if (t.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			foreach (Transform child in transform.children.ToArray())
				found.AddRange(child.gameObject.GetComponentsInChildren(t, includeInactive));
			return found;
		}
		public T[] GetComponents<T>() where T : class
		{
			List<T> list = new List<T>();
			foreach (Component c in components) if (c is T && !c.destroyed) list.Add(c as T);
			return list.ToArray();
		}

		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, method, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver on " + name);
		}
		public void SendMessageUpwards(string method, SendMessageOptions options) { SendMessageUpwards(method, null, options); }
		public void SendMessageUpwards(string method, object value, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = transform; t != null; t = t.parent) any |= Engine.Send(t.gameObject, method, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + method + " has no receiver on " + name);
		}

		public static GameObject Find(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			// Slashes at the start are trimmed, so "/Name" matches at any depth, while in Unity a
			// leading slash limits the search to root objects.
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject root in Engine.Roots())
			{
				Transform found = FindIn(root.transform, parts, 0);
				if (found != null) return found.gameObject;
			}
			return null;
		}
		static Transform FindIn(Transform t, string[] parts, int i)
		{
			// An object named by the last part, anywhere below, whose path ends with the other parts.
			if (!t.gameObject.activeSelf_) return null;
			if (t.name == parts[parts.Length - 1])
			{
				Transform up = t;
				int k = parts.Length - 2;
				while (k >= 0 && up.parent != null && up.parent.name == parts[k]) { up = up.parent; k--; }
				if (k < 0) return t;
			}
			foreach (Transform child in t.children.ToArray())
			{
				Transform f = FindIn(child, parts, i);
				if (f != null) return f;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } internal set { go = value; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		/// <summary>Called when a lookup adds the component, as if the prefab had held it all along.</summary>
		protected internal virtual void OnAddedByLookup() { }

		public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return go.GetComponentInChildren<T>(); }
		public void SendMessage(string method, object value, SendMessageOptions o) { go.SendMessage(method, value, o); }
		public void SendMessageUpwards(string method, object value, SendMessageOptions o) { go.SendMessageUpwards(method, value, o); }
		public void SendMessageUpwards(string method, SendMessageOptions o) { go.SendMessageUpwards(method, o); }
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;
		/// <summary>
		/// localEulerAngles is a separate field here, not kept in step with localRotation as it is
		/// in Unity.
		/// </summary>
		public Vector3 localEulerAngles;

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value); }
		}
		public void SetParent(Transform p)
		{
			if (_parent == p && !ReferenceEquals(p, null)) return;
			bool wasActive = gameObject.activeInHierarchy;
			if (_parent != null) _parent.children.Remove(this); else Engine.RemoveRoot(gameObject);
			_parent = p;
			if (p != null) p.children.Add(this); else Engine.AddRoot(gameObject);
			if (!wasActive && gameObject.activeInHierarchy) Engine.Awaken(gameObject);
		}
		internal void SetParentQuiet(Transform p) { _parent = p; p.children.Add(this); }
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 position
		{
			// Position only adds up the parents' local positions; parent rotation and scale are
			// ignored, which Unity applies.
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
		/// <summary>
		/// World rotation is just the local rotation here; Unity combines it with every parent's
		/// rotation.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } }

		/// <summary>Finds a child by a "/"-separated path; a child that is not there yet is made.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part && !c.destroyed) { next = c; break; }
				if (next == null)
				{
					// Unity's Transform.Find returns null for a missing child; this stub makes one
					// instead and marks it as made.
					GameObject made = new GameObject(part, false) { made = true };
					made.transform.SetParent(t);
					next = made.transform;
				}
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; if (value && gameObject.activeInHierarchy) Engine.Awaken(this); }
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Engine.Invocation> invokes = new List<Engine.Invocation>();
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public void Invoke(string method, float time) { Engine.AddInvoke(this, method, time, -1f); }
		public void InvokeRepeating(string method, float time, float repeatRate) { Engine.AddInvoke(this, method, time, repeatRate); }
		public void CancelInvoke() { lock (invokes) invokes.Clear(); }
		public void CancelInvoke(string method) { lock (invokes) invokes.RemoveAll(i => i.method == method); }
		public bool IsInvoking(string method) { lock (invokes) return invokes.Exists(i => i.method == method); }

		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), method, value);
			if (m == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			return Engine.StartCoroutine(this, e, method);
		}
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.done = true; }

		public static void print(object message) { Debug.Log(message); }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
