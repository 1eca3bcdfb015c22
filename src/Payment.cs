/*
 * Runs the recharge panel. On Android, Awake loads a helper child prefab; on iPhone, Start creates
 * an AppStore object. The product grid is filled from PaymentDao. Payment results arrive as JSON
 * text in PaymentCallback, which sends them to the success or failure handlers; both clear the
 * waiting overlay and show a tip. A success adds the product's coin and cash to Swordman and adds
 * its price to Vip. Static helpers clear the overlay, resend stored trade receipts and create the
 * panel under the UI root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telsavan.ProtocolMessage;
using LitJson;

using UnityEngine;

public class Payment : MonoBehaviour
{
	private GameObject _productContainer;
	private int _vlv = 1;

	/// <summary>
	/// The numbers must match the "status" field sent to PaymentCallback: 0 Success, 1 Failed, 2
	/// Exception, 3 Noapp.
	/// </summary>
	public enum Status
	{
		Success = 0,
		Failed,
		Exception,
		Noapp
	}

	void Awake ()
	{
		ApplicationInit.Init();
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
		} else if (Application.platform == RuntimePlatform.Android) {
			UILoader.load("Payment/Android", gameObject).name = "Android";
		}
	}

	void Start ()
	{
		// GameObject.Find only finds active objects, so the pay/items/Grid path must be active
		// when Start runs.
		_productContainer = GameObject.Find("pay/items/Grid");
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			//初始化AppStore
			Instantiate(Resources.Load("Payment/AppStore"));
		} else {
			LoggerHelper.Log("Unknow platform, dont load any IAP support class.");
		}

		InitProductList();
	}

	void Update ()
	{

	}

	private void Exit ()
	{
		Destroy(gameObject);
	}

	public void Goodbye ()
	{
		TweenScale tweenScale = gameObject.transform.Find("pay").GetComponent<TweenScale>();
		tweenScale.SetOnFinished(new EventDelegate.Callback(Exit));
		tweenScale.PlayReverse();
	}

	private void InitProductList ()
	{
		UIGrid grid = _productContainer.GetComponent<UIGrid>();
		List<TradeProduct> productCells = PaymentDao.getAllProducts();
		int size = productCells.Count;
		for (int i = 0; i < size; i++) {
			GameObject singleProduct = UILoader.load("Prefab/PaymentProduct", _productContainer);
			// UIDragScrollView lets a drag that starts on a product cell scroll the product list.
			singleProduct.AddComponent<UIDragScrollView>();
			PaymentProduct productController = singleProduct.GetComponent<PaymentProduct>();
			productController.SetProductCell(productCells[i].ProductName, productCells[i].ProductIcon,
				productCells[i].ProductID, productCells[i].Title, productCells[i].Price,
				productCells[i].Comment, productCells[i].Channel);
		}

		// Lays out the grid once, after every cell has been added.
		grid.Reposition();
	}

	#region Verify result response.
	/// <summary>
	/// 回收所有正在转圈的UI元素，没有办法。写成函数预备多次调用
	/// </summary>
	public static void ClearWaittingPlane ()
	{
		GameObject wp = GameObject.Find("waitting_plane");
		if (wp != null) {
			Destroy(wp);
		}
		// Unloading is requested even when no overlay was found.
		Resources.UnloadUnusedAssets();//强制卸载，指望着释放掉纹理
	}

	public void PaymentComplete (string pid)
	{
		LoggerHelper.Log("Payment Complete" + pid);
		new UITips().show("提示", "您购买的商品支付成功，我们会尽快将商品发放到您的账号中！");
		ClearWaittingPlane();
		TradeProduct ptp = PaymentDao.getProduct(pid);
		Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, ptp.Coin);
		Swordman.Instance.Cash = StringUtils.IncreaseIntValue(Swordman.Instance.Cash, ptp.Cash);
		// Vip grows by the product's price, so it adds up the total price paid.
		Swordman.Instance.Vip = StringUtils.IncreaseIntValue(Swordman.Instance.Vip, ptp.Price);
	}

	public void PaymentFailed (string pid, string msg)
	{
		ClearWaittingPlane();
		new UITips().show("提示", msg);
	}

	/*
	 * Payment statusCal
	 * Payment.Status
	 * Payment.Status.Success = 0,
	 * Payment.Status.Failed = 1,
	 * Payment.Status.Exception = 2,
	 * Payment.Status.Noapp = 3;
	 */
	public void PaymentCallback (string msg)
	{
		// Defaults are kept when msg does not parse or gives an empty table. Status stays
		// Exception and the generic message is shown by the default branch.
		Payment.Status status = Payment.Status.Exception;
		Hashtable resultObj = (Hashtable)MiniJSON.jsonDecode(msg);
		int platform = 0;
		string response = "系统异常！";
		string pid = string.Empty;
		if (resultObj != null && resultObj.Count > 0) {
			platform = Convert.ToInt32(resultObj["platform"]);
			int s = Convert.ToInt32(resultObj["status"]);
			// Only defined status numbers are cast. For example, a status of 7 stays Exception.
			if (Enum.IsDefined(typeof(Payment.Status), s)) {
				status = (Payment.Status)s;
			}
			response = resultObj["message"].ToString();
			pid = resultObj["id"].ToString();
		}

		switch (status) {
		case Payment.Status.Success:
				//成功
			PaymentComplete(pid);
			break;
		case Payment.Status.Failed:
				//失败
				//close waitting plane
			PaymentFailed(pid, response);
			break;
		case Payment.Status.Noapp:
				//没有安装对应市场的app
			ClearWaittingPlane();
			new UITips().show("提示", response);
			break;
		default:
				//不明状态
			ClearWaittingPlane();
			new UITips().show("提示", response);
			break;
		}
	}

	/// <summary>
	/// 发送所有本地记录的支付凭证。
	/// </summary>
	public static void SendAllTradeRecords ()
	{
		List<TradeRecord> records = PaymentDao.getAllTradeRecords();
		int size = records.Count;
		if (size > 0) {
			for (int i=0; i<size; i++) {
				// Every stored receipt is sent each call. Records are not removed here, so
				// repeated calls send them again.
				TelsavanSocket.SendMessageSilently(PaymentCommand.SendIosIapReceipt(records[i].TradeReceipt, records[i].TradeLocalID));
			}
		}
	}

	public void TradeConfirmed ()
	{
		UITips tip = new UITips();
		tip.show("充值完成", "商品将在一分钟之内到账。");
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
		LoggerHelper.Log("Trade all done.");
	}
	#endregion

	// 设置VIP等级
	private void setVipLv (int lv, Transform root)
	{
		root.gameObject.GetComponent<UILabel>().text = "VIP" + lv;
	}

	public static Payment MakePayment (GameObject parent)
	{
		// The panel is created under the NGUI root of the given object, and the returned component
		// sits on the new instance.
		GameObject root = NGUITools.GetRoot(parent);
		GameObject go = UILoader.load("Prefab/Payments", root);
		go.name = "Payment.Panel";
		return go.GetComponent<Payment>();
	}
}
