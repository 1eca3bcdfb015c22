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

	public EventDelegate(Callback call) { callback = call; }
	/// <summary>A call set in the inspector, with an object reference for the method's argument.</summary>
	public EventDelegate(MonoBehaviour target, string methodName, Object parameter) { this.target = target; this.methodName = methodName; this.parameter = parameter; }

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
			if (list[i] == del) i++;
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback call)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Same(call)) return d;
		EventDelegate del = new EventDelegate(call);
		list.Add(del);
		return del;
	}
	public static EventDelegate Set(List<EventDelegate> list, Callback call)
	{
		if (list == null) return null;
		list.Clear();
		EventDelegate del = new EventDelegate(call);
		list.Add(del);
		return del;
	}
}

/// <summary>A button: a tap (OnClick) runs its onClick delegates while it is enabled.</summary>
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool _isEnabled = true;
	public Color defaultColor = Color.white;
	public string normalSprite;
	public string hoverSprite;
	public Sprite normalSprite2D;
	public Sprite hoverSprite2D;
	public Sprite pressedSprite2D;
	public Sprite disabledSprite2D;

	public bool isEnabled { get { return enabled && _isEnabled; } set { _isEnabled = value; } }

	protected virtual void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

/// <summary>Delegates for presses on any object.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);

	public BoolDelegate onPress;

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
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public UILabel label;
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (label != null) label.text = mValue;
		}
	}

	public void Submit() { EventDelegate.Execute(onSubmit); }
	public void RemoveFocus() { }
}
