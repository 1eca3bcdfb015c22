/*
 * Detail popup for one gear item, loaded by ShowGearDetail and filled by Load. From it the player
 * can attach a jewel through a JewelleryBox, enhance through MagicStove, or sell through a
 * callback set by the caller. _Gear holds the item shown and is replaced on every Load. Attach and
 * the stove's close callback call Load again to redraw. Close passes the current gear to _OnClose
 * before the reverse scale tween destroys the object.
 */
using UnityEngine;

public class GearDetails : MonoBehaviour {

	private GearListItem _BaseDetails;
	private Gear _Gear;
	private Callback _OnSell;
	private Callback<Gear> _OnClose;
	public GearDetails()
	{

	}


	public void SetOnClose(Callback<Gear> c)
	{
		_OnClose = c;
	}

	public void CanSell(bool can)
	{
		// This only toggles the button; SellOut still does nothing unless SetOnSell gave a
		// callback.
		transform.Find ("GearDetails/Details/Action/sellout").gameObject.SetActive(can);
	}
	void Awake()
	{
		_BaseDetails = transform.Find ("GearDetails/Details").GetComponent<GearListItem> ();
	}

	// Use this for initialization
	void Start () {

	}

	public void AttachJewellery()
	{
		JewelleryBox box = JewelleryBox.CallEmptyJewelleryBox (gameObject);
		box.SetCallBack (Attach);
		box.LoadJewelleryBox (true);
	}

	public void Attach(int id)
	{

		int oldJewellery = _Gear.Jewellery;
		//给装备添加宝石
		_Gear.Jewellery = id;
		//先将装备上的旧宝石归还到背包里
		Swordman.Instance.AddJewellery (oldJewellery.ToString (), 1);
		//将指定的宝石从背包里去除
		Swordman.Instance.CostJewellery (id.ToString (), 1);
		// Local inventory and gear are changed first, then the message is sent and the gear saved.
		TelsavanSocket.SendMessageSilently (SwordmanCommand.AttachJewellery (id, _Gear.Guid,(int) _Gear.Postion));
		Swordman.Instance.SaveGear(_Gear);
		TelsavanToast.MakeToast(TextResource.Instance.Text("jewellery.attachment.success"),gameObject);
		// Reloading redraws the jewel slot from the updated _Gear.
		Load (_Gear);

	}

	public void Enchance()
	{
		MagicStove stove = MagicStove.CallMagicStove(gameObject, _Gear);
		stove.SetOnClose (Load);
	}

	public void SellOut()
	{
		if (_OnSell != null) {
			_OnSell();
			// Close sits inside the check, so without a sell callback the popup stays open.
			Close();
		}
	}

	public void SetOnSell(Callback callback)
	{
		_OnSell = callback;
	}

	public static GearDetails ShowGearDetail(Gear g,GameObject o)
	{	
		GameObject pr = NGUITools.GetRoot(o);
		GameObject obj = UILoader.load ("Prefab/GearDetails", pr);
		GearDetails detail = obj.GetComponent<GearDetails> ();
		detail.Load (g);
		return detail;
	}

	public void Load(Gear g)
	{
		_Gear = g;
		_BaseDetails.SetupGear(g);
		// Only values of 30000 or more show the jewel icon and text. Lower values hide the icon
		// but do not clear the text label.
		if (g.Jewellery > 29999) {
			GearTemplate t = GearDao.GetGearTemplateByID (g.Jewellery);
			transform.Find ("GearDetails/Jewellery/icon").gameObject.SetActive (true);
			transform.Find ("GearDetails/Jewellery/c").GetComponent<UILabel> ().text = t.name + "\n\n" + t.comment;
			transform.Find ("GearDetails/Jewellery/icon").GetComponent<UI2DSprite> ().nextSprite = SpriteUtil.GetSprite ("Item/" + t.icon);
		} else {
			transform.Find ("GearDetails/Jewellery/icon").gameObject.SetActive (false);
		}


	}

	public void Close()
	{
		if (_OnClose != null) {
			// The callback gets the gear before the closing tween starts.
			_OnClose(_Gear);
		}
		TweenScale s = transform.Find ("GearDetails").GetComponent<TweenScale> ();
		s.SetOnFinished (Exit);
		s.PlayReverse ();
	}

	void Exit()
	{

		Destroy (gameObject);
	}
}
