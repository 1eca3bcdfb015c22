/*
 * Empty component; its constructor, Start and Update do nothing.
 */
using LitJson;
using UnityEngine;

public class Item : MonoBehaviour {
		public Item() {
		
		}
	
		void Start () {
				
		}
	
		void Update () {
				
		}
}
