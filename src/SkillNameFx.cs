using UnityEngine;
using Mono.Data;
using System.Net.Sockets;
using LitJson;

public class SkillNameFx : MonoBehaviour {
		
	//构造一个skillItem
	public static void Show(GameObject parent,string skillName){	
		// Only sets the text and starts the tween. Close destroys the effect, presumably called
		// when the tween finishes.
		GameObject item=UILoader.load("Prefab/SkillName",parent);
		item.transform.Find("Label").GetComponent<UILabel>().text=skillName;
		item.transform.Find("Label").GetComponent<TweenPosition>().PlayForward();
	}

	public void Close(){		
		Destroy(this.gameObject);
	}

	// Use this for initialization
	void Start () {

	}
	
	
	// Update is called once per frame
	void Update () {
		
	}
}
