/*
 * Builds and drives one jewellery slot icon. MakeJewelleryIcon loads the prefab, and Setup stacks
 * its sprites and labels on depths derived from the given depth. A click opens a JewelleryDetails
 * panel whose close reloads the enclosing box. If a selection callback was set, the click instead
 * passes the gear ID to that callback and sends an Exit message up the hierarchy.
 */
using UnityEngine;

public class JewelleryIcon : MonoBehaviour {
	
	private Gear _Gear ;
	private int _Count ;
	
	private Callback<int> _Callback ;
	
	public static JewelleryIcon MakeJewelleryIcon(GameObject parent,Gear g ,int depth, int count){
		GameObject obj = UILoader.load("Prefab/JewelleryIcon",parent);
		JewelleryIcon ji = obj.GetComponent<JewelleryIcon>();
		ji.Setup(g,depth,count);
		return ji ;
	} 
	
	public void SetOnClick(Callback <int> c) {
		_Callback = c ;
	}
	
	public void Reload() {
		SendMessageUpwards("ReLoadJewelleryBox",SendMessageOptions.DontRequireReceiver);
	}
	
	public void ShowDetails() {
		if(_Callback != null){
			_Callback.Invoke(_Gear.GearID);
			SendMessageUpwards("Exit",SendMessageOptions.DontRequireReceiver);
			return ;
		}
		JewelleryDetails jd = JewelleryDetails.ShowDetails(gameObject,_Gear);
		jd.SetCallBack(Reload);
	}
	
	public void NoAction(){
		gameObject.transform.Find("Bg").GetComponent<UIButton>().enabled = false ;
	}
	
	/// <summary>
	/// Depths are layered from the given depth. With depth 10 and a prefab icon depth of 2, the
	/// icon is 12, the glow 11, the border 13, the count bar 15 and its label 16, while the
	/// background is 10, the name bar 11 and the name text 12.
	/// </summary>
	private void Setup(Gear g,int depth , int count) {
		
		_Gear = g ;
		_Count = count;
		UI2DSprite sprite = gameObject.transform.Find("icon").GetComponent<UI2DSprite>();
		sprite.depth = depth+ sprite.depth ;
		sprite.nextSprite = SpriteUtil.GetSprite("item/"+g.Icon);
		gameObject.transform.Find("icon/border").GetComponent<UISprite>().depth = sprite.depth + 1; 
		gameObject.transform.Find("icon/glow").GetComponent<UISprite>().depth = sprite.depth -1 ; 
		gameObject.transform.Find("Bg").GetComponent<UISprite>().depth = depth ;
		UISprite countBar = gameObject.transform.Find("Count").GetComponent<UISprite>();
		countBar.depth = sprite.depth + 3 ;
		UILabel countText = countBar.transform.Find("Label").GetComponent<UILabel>();
		countText.depth = countBar.depth +1 ;
		countText.text = count.ToString();
		UISprite name = gameObject.transform.Find("Name").GetComponent<UISprite>();
		name.depth = depth + 1 ;
		UILabel t = name.transform.Find("Label").GetComponentInChildren<UILabel>();
		t.depth = name.depth + 1;
		t.text = g.GearName ;
	} 
	
	/// <summary>
	/// Only the label changes; _Count keeps the value given to Setup.
	/// </summary>
	public void SetCount(int x) {
		UILabel count = gameObject.transform.Find("Count/Label").GetComponent<UILabel>();
		count.text = x.ToString();
	}
	
	
	void Start () {
	}
	
	
	void Update () {
	}
}
