using UnityEngine;

/// <summary>The battle panel: runs the battles of the current map, in the background or in front.</summary>
public class BattleField : MonoBehaviour
{
	public void RunInBackground()
	{
	}

	public void RunInFront()
	{
	}
}
