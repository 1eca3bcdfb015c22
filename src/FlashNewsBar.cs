/*
 * Shows server news as animated labels. GetNews requests news 1 s after Start and then every 120
 * s. ShowNews runs every 20 s from 10 s on, dequeues at most one item from
 * Swordman.Instance.FlashNews and clones the hidden "Sample" child to show it.
 */
using UnityEngine;

public class FlashNewsBar : MonoBehaviour {
	GameObject _Sample;

	public FlashNewsBar()
	{

	}

	void ShowNews () {

		if (Swordman.Instance.FlashNews.Count > 0) {
			FlashNews news = Swordman.Instance.FlashNews.Dequeue();
			GameObject Clone = Object.Instantiate (_Sample) as GameObject;
			Clone.SetActive (true);
			Clone.name = news.from;
			Clone.GetComponent<UILabel>().text = news.content;
			Clone.transform.parent = gameObject.transform;
			Clone.transform.localScale = Vector3.one;
			Clone.GetComponent<TweenPosition>().PlayForward();
		}
	}

	public void Desmiss(GameObject o)
	{
		Destroy (o);
	}
	void Start()
	{
		_Sample = transform.Find("Sample").gameObject;
		InvokeRepeating ("ShowNews", 10.0f, 20.0f);
		InvokeRepeating ("GetNews", 1.0f, 120.0f);
	}

	void GetNews()
	{
		TelsavanSocket.SendMessageSilently (SwordmanCommand.GetFlashNew());
	}

	void Update () {
		
	}
}
