// Stand-in for NGUI's widgets: they hold their state (text, sprite, value, alpha, depth, size),
// which the host prints; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	protected float mAlpha = 1f;
	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }
	public GameObject anchorTarget { get; private set; }

	public void SetAnchor(GameObject go) { anchorTarget = go; }
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top) { anchorTarget = go; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;
	public Pivot pivot = Pivot.Center;

	public override float alpha { get { return color.a; } set { color.a = value; } }
	public void SetDimensions(int w, int h) { width = w; height = h; }
	public void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	public string text = "";
	public int fontSize = 20;
	public Overflow overflowMethod;
	public bool supportEncoding = true;
	public Color effectColor = Color.black;
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

	public Flip flip = Flip.Nothing;
	public Type type = Type.Simple;
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public string spriteName = "";
}

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D;
	public Sprite sprite { get { return sprite2D; } set { sprite2D = value; } }
	public Sprite nextSprite { get { return sprite2D; } set { sprite2D = value; } }
}

public class UIPanel : UIRect
{
	public int depth;
	public Vector2 clipOffset;
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public int activeHeight { get { return manualHeight; } }
}

/// <summary>A bar with a value between 0 and 1; setting it runs onChange.</summary>
public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public int numberOfSteps;
	protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
	public float alpha = 1f;
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider
{
	public float barSize = 1f;
}

public class UIWidgetContainer : MonoBehaviour { }

/// <summary>A list of text lines, as a log shows them.</summary>
public class UITextList : MonoBehaviour
{
	public int paragraphHistory = 100;
	public readonly List<string> paragraphs = new List<string>();

	public void Add(string text)
	{
		lock (paragraphs)
		{
			paragraphs.Add(text);
			while (paragraphs.Count > paragraphHistory) paragraphs.RemoveAt(0);
		}
	}
	public void Clear() { lock (paragraphs) paragraphs.Clear(); }
}
