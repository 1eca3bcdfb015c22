// Stand-in for NGUI's widgets: they hold their state (text, sprite, value, alpha, depth, size),
// which the host prints; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// These widgets only hold their fields and draw nothing, and SetAnchor ignores its arguments here,
/// unlike NGUI, where it ties the rect's edges to the given object.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	protected float mAlpha = 1f;
	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top) { }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public override float alpha { get { return color.a; } set { color.a = value; } }
	public void SetDimensions(int w, int h) { width = w; height = h; }
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 20;
	public Color effectColor = Color.black;
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally }

	public Flip flip = Flip.Nothing;
}

public class UISprite : UIBasicSprite
{
	public string spriteName = "";
}

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D;
	public Sprite nextSprite { set { sprite2D = value; } }
}

public class UIPanel : UIRect
{
	public int depth;
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;
	/// <summary>
	/// This stub always gives manualHeight, whereas NGUI's UIRoot derives the active height from
	/// its scaling style and the screen size.
	/// </summary>
	public int activeHeight { get { return manualHeight; } }
}

/// <summary>A bar with a value between 0 and 1.</summary>
public class UIProgressBar : UIWidgetContainer
{
	float mValue = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }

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
