using UnityEngine;

/// <summary>Start-up that every scene runs first; the socket is opened once, on the first call.</summary>
public class ApplicationInit
{
	/// <summary>The root object of the scene's screens.</summary>
	public static GameObject uiRoot;

	private static bool done;

	public static void Init()
	{
		if (done) {
			return;
		}
		done = true;
		SocketManager.GetInstance();
	}
}
