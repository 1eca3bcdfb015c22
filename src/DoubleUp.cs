using UnityEngine;

/// <summary>
/// Short notice that a double reward was granted.
/// </summary>
public class DoubleUp : MonoBehaviour {
	public DoubleUp()
	{

	}

	/// <returns>The double up.</returns>
	/// <param name="type">1为经验，2为铜币</param>
	public static GameObject ShowDoubleUp(int type, GameObject parent)
	{
		// Attached to the UI root so it draws above the caller's panel. Any type other than 1
		// shows the coin text.
		GameObject obj = UILoader.load ("Prefab/DoubleUp",NGUITools.GetRoot(parent));
		if (type == 1) {
			obj.GetComponentInChildren<UILabel>().text ="获得双倍的经验值";
		} else {
			obj.GetComponentInChildren<UILabel>().text = "获得双倍的铜币";
		}
		// Destroys itself after 2 seconds; the returned object must not be used after that.
		Destroy (obj,2);
		return obj;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
