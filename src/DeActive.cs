/*
 * Component whose Run method deactivates the GameObject it is attached to.
 */
using UnityEngine;

public class DeActive : MonoBehaviour {
	
	public void Run()
	{
		this.gameObject.SetActive(false);
	}

}
