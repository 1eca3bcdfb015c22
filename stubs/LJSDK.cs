// Stand-in for the publishing channel's sign-in and report SDK (LJSDK). A sign-in service is not
// rebuilt: this one logs its calls and signs nobody in, so the dev and local-account sign-ins
// are the way into the game.
using UnityEngine;

public class LJSDK
{
	static LJSDK instance;
	public static LJSDK Instance { get { return instance ?? (instance = new LJSDK()); } }

	public void Login(string callback)
	{
		Debug.Log("LJSDK.Login(" + callback + "): no channel account here, nobody is signed in");
	}

	public void setExtData(string type, string uid, string name, int lv, int serverId, string serverName, int coin, int vip, string guild)
	{
		Debug.Log("LJSDK.setExtData " + type + " uid=" + uid + " name=" + name + " lv=" + lv + " server=" + serverId + "/" + serverName + " coin=" + coin + " vip=" + vip + " guild=" + guild);
	}
}
