/*
 * Forwards a row click to the GodRoad list, passing its assigned object.
 */
using UnityEngine;

public class RoadClick : MonoBehaviour {

	public GameObject go;

	public void onClick(){
		if(go != null){
			GameObject.Find("GodRoad").GetComponent<RoadList> ().clickRoad (go);
		}
	}
}
