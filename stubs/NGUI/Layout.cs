// Stand-in for NGUI's layout classes: grids that place their children, scroll views, centring,
// and NGUITools.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its active children out in a row.</summary>
public class UIGrid : UIWidgetContainer
{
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
			if (t.gameObject.activeSelf) list.Add(t);
		return list;
	}

	public void AddChild(Transform t) { t.parent = transform; Reposition(); }

	public void Reposition()
	{
		int x = 0;
		foreach (Transform t in GetChildList()) t.localPosition = new Vector3(200f * x++, 0, t.localPosition.z);
	}
}

public class UIScrollView : MonoBehaviour { }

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
}
