using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start-up that every scene runs first. It keeps one object through every scene that runs, on
/// the main thread, the work other threads hand it: the socket's replies reach the screens this way.
/// </summary>
public class ApplicationInit : MonoBehaviour
{
	/// <summary>The root object of the scene's screens.</summary>
	public static GameObject uiRoot;

	private static ApplicationInit instance;
	private static readonly Queue<Action> posted = new Queue<Action>();

	public static void Init()
	{
		if (instance != null) {
			return;
		}
		GameObject go = new GameObject("ApplicationInit");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<ApplicationInit>();
	}

	/// <summary>Runs the action on the main thread, in the next frame.</summary>
	public static void Post(Action action)
	{
		lock (posted) {
			posted.Enqueue(action);
		}
	}

	void Update()
	{
		while (true) {
			Action action;
			lock (posted) {
				if (posted.Count == 0) {
					return;
				}
				action = posted.Dequeue();
			}
			action();
		}
	}
}
