// Stand-in for the Android billing bridge. A billing service is not rebuilt: every purchase is
// answered unpaid, through the receiver object's callback as the store would answer. Only a
// test's own call to AnswerPaidForTest makes the next purchase answer paid.
using UnityEngine;

public class AndroidPay
{
	static bool paidForTest;

	/// <summary>For a test only: the next purchase is answered as paid.</summary>
	public static void AnswerPaidForTest() { paidForTest = true; }

	public static void BuySomething(string receiver, string callback, string productId, string name, string comment, int price, int channel)
	{
		int status = paidForTest ? 0 : 1;
		paidForTest = false;
		string message = status == 0 ? "支付成功" : "支付未完成：没有可用的支付服务。";
		Debug.Log("AndroidPay.BuySomething " + productId + " " + name + " " + price + ": status " + status);
		GameObject target = GameObject.Find(receiver);
		if (target == null) return;
		target.SendMessage(callback, "{\"platform\":2,\"status\":" + status + ",\"message\":\"" + message + "\",\"id\":\"" + productId + "\"}");
	}
}
