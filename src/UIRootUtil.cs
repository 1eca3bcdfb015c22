/*
 * Destroys the GameObject it sits on when ExitScene is called.
 */
using UnityEngine;

public class UIRootUtil : MonoBehaviour {
	public UIRootUtil() {
	}

	public void ExitScene() {
		Destroy(gameObject);
	}
}
