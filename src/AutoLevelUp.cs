using LitJson;
using UnityEngine;

/// <summary>
/// Shows what the player gained while away: the offline battles' experience and coins.
/// The reward is the "reward" object of the OfflineBattle reply, beside its "ret", and the server
/// has already credited it (the reply's "p" carries the new Exp and Coin):
/// {"time": seconds away, "battle": battles fought, "exp": experience, "coin": coins}.
/// A reply without "reward" shows nothing (MessageHandler only broadcasts OfflineBattle with one).
/// </summary>
public class AutoLevelUp : MonoBehaviour
{
	public static void Show(JsonData reward, GameObject parent)
	{
		GameObject obj = UILoader.load("Prefab/AutoLevelUp", NGUITools.GetRoot(parent));
		obj.transform.Find("Info").GetComponent<UILabel>().text = "[000000]离线" + (int)reward["time"] / 60 + "分钟，战斗" + reward["battle"] + "场[-]\n"
			+ "[000000]获得历练: [-][ff0000]" + reward["exp"] + "[-]\n"
			+ "[000000]获得铜钱: [-][ff0000]" + reward["coin"] + "[-]";
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
