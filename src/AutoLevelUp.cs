using LitJson;
using UnityEngine;

/// <summary>Shows what the player gained while away: the offline battles' experience and coins.</summary>
public class AutoLevelUp : MonoBehaviour
{
	public static void Show(JsonData reward, GameObject parent)
	{
		throw new System.NotImplementedException();
	}
}
