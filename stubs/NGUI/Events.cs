// Stand-in for NGUI's event classes: EventDelegate lists, UIButton, UIEventListener and UIInput.
// They hold their state and run their delegates; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	Callback callback;
	MonoBehaviour target;
	string methodName;
	Object parameter;
	public bool oneShot;

	public EventDelegate() { }
	public EventDelegate(Callback call) { callback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }
	/// <summary>A call set in the inspector, with an object reference for the method's argument.</summary>
	public EventDelegate(MonoBehaviour target, string methodName, Object parameter) : this(target, methodName) { this.parameter = parameter; }

	public bool isValid { get { return callback != null || target != null && !string.IsNullOrEmpty(methodName); } }

	public bool Execute()
	{
		if (callback != null) { callback(); return true; }
		if (target != null) { target.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver); return true; }
		return false;
	}

	bool Same(Callback call) { return callback != null && callback.Equals(call); }

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null) { list.RemoveAt(i); continue; }
			del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			if (del.oneShot) list.RemoveAt(i); else i++;
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback call) { return Add(list, call, false); }
	public static EventDelegate Add(List<EventDelegate> list, Callback call, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Same(call)) return d;
		EventDelegate del = new EventDelegate(call) { oneShot = oneShot };
		list.Add(del);
		return del;
	}
	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }
	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		if (!list.Contains(ev)) list.Add(new EventDelegate { callback = ev.callback, target = ev.target, methodName = ev.methodName, parameter = ev.parameter, oneShot = oneShot });
	}
	public static EventDelegate Set(List<EventDelegate> list, Callback call)
	{
		if (list == null) return null;
		list.Clear();
		EventDelegate del = new EventDelegate(call);
		list.Add(del);
		return del;
	}
	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}
	public static bool Remove(List<EventDelegate> list, Callback call)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Same(call)) { list.RemoveAt(i); return true; }
		return false;
	}

	public override string ToString() { return callback != null ? callback.Method.Name : target != null ? target.GetType().Name + "." + methodName : "[delegate]"; }
}

/// <summary>A button: a tap (OnClick) runs its onClick delegates while it is enabled.</summary>
public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool _isEnabled = true;
	public Color defaultColor = Color.white;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public Sprite normalSprite2D;
	public Sprite hoverSprite2D;
	public Sprite pressedSprite2D;
	public Sprite disabledSprite2D;

	public bool isEnabled { get { return enabled && _isEnabled; } set { _isEnabled = value; } }

	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try { EventDelegate.Execute(onClick); }
			finally { current = null; }
		}
	}
}

/// <summary>Delegates for taps, presses and submits on any object.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void StringDelegate(GameObject go, string text);

	public object parameter;
	public VoidDelegate onClick;
	public VoidDelegate onSubmit;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onPress;
	public BoolDelegate onHover;
	public BoolDelegate onSelect;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
	void OnPress(bool pressed) { if (onPress != null) onPress(gameObject, pressed); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener ?? go.AddComponent<UIEventListener>();
	}
}

/// <summary>A text input: typing sets its value, and Submit runs its onSubmit delegates.</summary>
public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public UILabel label;
	public int characterLimit;
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
	public bool isSelected { get; set; }

	public void Submit()
	{
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = null; }
	}
	public void RemoveFocus() { isSelected = false; }
}
