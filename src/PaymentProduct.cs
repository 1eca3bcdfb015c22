/*
 * Shows one purchasable product in a shop cell and starts its purchase. Awake caches the icon,
 * title, price and comment widgets from named children. SetProductCell then fills the public
 * fields and those widgets through the individual setters. Pay shows a loading mask and, on
 * Android, passes the stored fields to AndroidPay.BuySomething. The payment result comes back
 * through the named callback.
 */
using UnityEngine;

public class PaymentProduct : MonoBehaviour
{
	public string productName;
	public string productID;
	public string title;
	public int price;
	public string comment;
	public int channel;
	/// <summary>
	/// Each widget reference stays null until Awake finds it, and every setter that touches a
	/// widget checks for null first.
	/// </summary>
	private UISprite _icon = null;
	private UILabel _title = null;
	private UILabel _price = null;
	private UILabel _comment = null;

	private void Awake()
	{
		this._icon = gameObject.transform.Find("Product_Icon").GetComponent<UISprite>();
		this._title = gameObject.transform.Find("Product_Title").GetComponent<UILabel>();
		this._price = gameObject.transform.Find("Product_Price").GetComponent<UILabel>();
		this._comment = gameObject.transform.Find("Product_Comment").GetComponent<UILabel>();
	}

	void Start()
	{
	}

	void Update()
	{
	}

	public void Pay()
	{
		// The mask is destroyed after 60 seconds in any case, so it does not block the screen
		// forever if the payment callback never arrives.
		GameObject waitLoading = ScenceLoading.CreateLoadingMask(0.75F);
		waitLoading.name = "waitting_plane";
		Destroy(waitLoading, 60);
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			// The first two arguments name a receiver object and a method, so the Android side
			// reports the result to PaymentCallback on "Payment.Panel".
			AndroidPay.BuySomething("Payment.Panel", "PaymentCallback", productID, productName, comment, price, channel);
		}
		else
		{
			LoggerHelper.Log("Not running in target platform.");
		}
	}

	public void SetProductCell(string productName, string icon, int productID, string title, int price, string comment, int channel)
	{
		this.setProductName(productName);
		this.setProductID(productID);
		this.setProductIcon(icon);
		this.setProductTitle(title);
		this.setProductComment(comment);
		this.setProductPrice(price);
		this.setProductChannel(channel);
	}

	public void setProductName(string productName)
	{
		this.productName = productName;
	}

	public void setProductID(int productID)
	{
		// The int ID is stored as a string because Pay sends productID in that form.
		this.productID = productID.ToString();
	}

	public void setProductIcon(string productIcon)
	{
		// The field is still not stored here, unlike the other setters, so a missing icon widget
		// simply leaves the sprite unchanged.
		if (null == this._icon)
		{
			return;
		}
		_icon.spriteName = productIcon;
	}

	public void setProductTitle(string title)
	{
		this.title = title;
		if (null == this._title)
		{
			return;
		}
		this._title.text = title;

	}

	public void setProductPrice(int price)
	{
		this.price = price;
		if (null == this._price)
		{
			return;
		}
		// The label shows the integer followed by the yuan sign, for example a price of 6 becomes
		// "6元".
		this._price.text = price + "元";
	}

	public void setProductComment(string comment)
	{
		this.comment = comment;
		if (null == this._comment)
		{
			return;
		}
		// This turns the two-character text backslash-n from data into a real line break before
		// display.
		this._comment.text = comment.Replace("\\n", "\n");
	}

	public void setProductChannel(int channel)
	{
		this.channel = channel;
	}
}
