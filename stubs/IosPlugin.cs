// Stand-in for the native iOS plug-in: it only logs, as there is no iOS here.
using UnityEngine;

public class IosPlugin
{
	public static void RedirectToUpdatePage(string appId) { Debug.Log("IosPlugin.RedirectToUpdatePage " + appId); }
	public static void NoCloud(string path) { Debug.Log("IosPlugin.NoCloud " + path); }
}
