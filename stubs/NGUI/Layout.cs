// Stand-in for NGUI's layout classes: grids that place their children, scroll views, centring,
// and NGUITools. Positions are kept so the host can show the order a player would see.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its active children out in rows or columns; sorted by name when sorting is on.</summary>
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public bool sorted { get { return sorting == Sorting.Alphabetic; } set { sorting = value ? Sorting.Alphabetic : Sorting.None; } }
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	public void AddChild(Transform t) { t.parent = transform; Reposition(); }

	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z)
				: new Vector3(cellWidth * y, -cellHeight * x, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Vertical;
	public UIScrollBar verticalScrollBar;
	public UIScrollBar horizontalScrollBar;

	public void ResetPosition() { }
	public void UpdatePosition() { }
	public void UpdateScrollbars() { }
	public void MoveRelative(Vector3 relative) { transform.localPosition = transform.localPosition + relative; }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>Centres the scroll view on a child; with nothing dragged, the first active child.</summary>
public class UICenterOnChild : MonoBehaviour
{
	GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get
		{
			if (mCenteredObject == null)
				foreach (Transform t in transform)
					if (t.gameObject.activeSelf) { mCenteredObject = t.gameObject; break; }
			return mCenteredObject;
		}
	}
	public void CenterOn(Transform target) { mCenteredObject = target == null ? null : target.gameObject; }
	public void Recenter() { mCenteredObject = null; }
}

public static class NGUITools
{
	/// <summary>The top-most object above the given one.</summary>
	public static GameObject GetRoot(GameObject go)
	{
		Transform t = go.transform;
		while (t.parent != null) t = t.parent;
		return t.gameObject;
	}

	public static Camera FindCameraForLayer(int layer) { return Object.FindObjectOfType<Camera>(); }

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
	public static void Destroy(Object obj) { if (obj != null) Object.Destroy(obj); }
}
