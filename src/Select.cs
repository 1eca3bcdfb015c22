/*
 * A scroll list of labels that grows by five whenever checkLast finds the scrollbar past 0.9;
 * select hands the centered child to onSelect and then calls onSubmit.
 */
using UnityEngine;

public class Select : MonoBehaviour {

		private UIScrollView scroll;
		public Callback<GameObject> onSelect;
		public Callback onSubmit;

		/// <summary>
		/// Next label number; it starts at 9, so the first batch is Label9 to Label13.
		/// </summary>
		private int _index = 9;
	// Use this for initialization
	void Start () {
		scroll = gameObject.transform.Find("Scroll").gameObject.GetComponent<UIScrollView>();
	}

	public void checkLast(){
		LoggerHelper.Log("Scroll" + gameObject.transform.Find("ScrollBar").gameObject.GetComponent<UIScrollBar>().value);

		if(gameObject.transform.Find("ScrollBar").gameObject.GetComponent<UIScrollBar>().value > 0.9)
		{
			Transform content = gameObject.transform.Find("Scroll/Content");

			for (int i = 0; i < 5; i++) {
				var go = UILoader.load("Prefab/UI/SelectLabel",content.gameObject);
				go.name = "Label" + _index;
				go.GetComponent<UILabel>().text = "New Label " + _index++;
			}

			content.gameObject.GetComponent<UIGrid>().repositionNow = true;
		}
	}

	public void select(){
		// onSelect runs before onSubmit, and either one may be unset.
		if(onSelect != null){
			onSelect(gameObject.transform.Find("Scroll/Content").gameObject.GetComponent<UICenterOnChild>().centeredObject);
		}
		if(onSubmit != null){
			onSubmit();
		}
	}
}
