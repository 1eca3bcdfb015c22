/*
 * Gear icon widget. Three factories load a prefab under parent and fill it through FullySetup or
 * Setup. Both set sprites and NGUI depths as offsets from one base depth so the parts stack in a
 * fixed order. FullySetup also stores the gear, which ShowGearDetail opens in GearDetails. Only
 * MakeFullGearIcon marks the icon as not sellable.
 */
using UnityEngine;
public class GearIcon : MonoBehaviour {
	Gear _Gear;
	bool noSell;

	public GearIcon()
	{

	}

	public static GearIcon MakeFullGearIcon(GameObject parent, Gear g,int depth)
	{
		GameObject o = UILoader.load ("Prefab/FullGearIcon", parent);
		GearIcon gi = o.GetComponent<GearIcon> ();
		gi.FullySetup (g,depth);
		// Set after setup; the other factories leave noSell false, so their detail popup shows the
		// sell button.
		gi.noSell = true;
		return gi;
	}

	public static GearIcon CreateGearIcon(GameObject parent, Gear gear,int depth){
		GameObject o = UILoader.load ("Prefab/GearIcon", parent);
		GearIcon gi = o.GetComponent<GearIcon> ();
		// CreateGearIcon offsets the depth by one, while MakeGearIcon takes the parent's UIWidget
		// depth, so that parent must carry a UIWidget.
		gi.Setup (gear,depth+1);
		return gi;
	}

	public static GearIcon MakeGearIcon(GameObject parent, Gear gear)
	{
		GameObject o = UILoader.load ("Prefab/GearIcon", parent);
		GearIcon gi = o.GetComponent<GearIcon> ();
		gi.Setup (gear,parent.GetComponent<UIWidget>().depth);
		return gi;
	}
	public void ShowGearDetail()
	{

		GearDetails gd = GearDetails.ShowGearDetail (_Gear,gameObject);
		gd.CanSell (!noSell);

	}

	public void FullySetup(Gear g,int depth)
	{
		_Gear = g;
		Color c =  GameUtils.GetClassColor(g.GearClass);
		// The halo uses the class colour at a quarter alpha.
		c.a = 0.25f;
		UI2DSprite icon = transform.Find ("icon").GetComponent<UI2DSprite> ();
		icon.nextSprite =SpriteUtil.GetSprite("item/"+ g.Icon);
		// Example with depth 10: root and bg 11, halo 12, icon 13, border 14, plus 15, gear power
		// 20.
		icon.depth = depth + 3;

		UISprite border =transform.Find ("border").GetComponent<UISprite> ();
		border.spriteName = g.GearClass.ToString ().ToLower ();
		border.depth = depth + 4;

		UISprite halo = transform.Find ("halo").GetComponent<UISprite> ();
		halo.color =c;
		halo.depth = depth + 2;

		GetComponent<UIWidget> ().depth = depth + 1;
		transform.Find ("bg").GetComponent<UIWidget> ().depth = depth + 1;

		transform.Find ("gs").GetComponent<UILabel> ().text = g.GetGearPower ().ToString();
		transform.Find ("gs").GetComponent<UIWidget> ().depth = depth + 10;


		UILabel plus = transform.Find ("border/plus").GetComponent<UILabel> ();
		// The plus label is written only when Enhance parses above zero; otherwise it keeps its
		// prefab text.
		if (StringUtils.GetIntValue (g.Enhance) > 0) {
			plus.text = "+"+g.Enhance;
		}
		plus.depth = depth + 5;

		// A level limit is shown only when positive, and only FullySetup does this.
		if (g.Limit > 0) {
			transform.Find ("bg/Label").GetComponent<UILabel>().text = "Lv."+g.Limit;
		}

	}
	public void Setup(Gear g,int depth)
	{
		Color c =  GameUtils.GetClassColor(g.GearClass);
		c.a = 0.25f;
		UI2DSprite icon = transform.Find ("icon").GetComponent<UI2DSprite> ();
		icon.nextSprite =SpriteUtil.GetSprite("item/"+ g.Icon);
		icon.depth = depth + 3;

		UISprite border =transform.Find ("border").GetComponent<UISprite> ();
		border.spriteName = g.GearClass.ToString ().ToLower ();
		border.depth = depth + 4;

		UISprite halo = transform.Find ("halo").GetComponent<UISprite> ();
		halo.color =c;
		halo.depth = depth + 2;

		// Unlike FullySetup, this sets no bg depth and no limit label.
		GetComponent<UIWidget> ().depth = depth + 1;
		transform.Find ("gs").GetComponent<UILabel> ().text = g.GetGearPower ().ToString();
		transform.Find ("gs").GetComponent<UIWidget> ().depth = depth + 10;

	
		UILabel plus = transform.Find ("border/plus").GetComponent<UILabel> ();
		if (StringUtils.GetIntValue (g.Enhance) > 0) {
			plus.text = "+"+g.Enhance;
		}
		plus.depth = depth + 5;
	
	}

	// Use this for initialization
	void Start () {
		

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
