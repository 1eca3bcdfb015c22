/*
 * Drives an icon widget that has a frame sprite, a main sprite, an info label and a count label,
 * all found by child path in Awake. The setters swap sprites and depths. The info text is stored
 * by setLabText and written only when ShowInfo or ShowInfoWithSunShine runs.
 */
using UnityEngine;

public class SanIcon : MonoBehaviour
{

		public static int NORMAL_FRAME = 1;
		public static int GOOD_FRAME = 2;
		public static int RARE_FRAME = 3;
		public static int EPIC_FRAME = 4;
		private UI2DSprite _frame;
		private UI2DSprite _main;
		private UILabel _info;
		private UILabel _count;
		private string lab;

		private void Awake ()
		{
				_frame = gameObject.transform.Find ("Icon_frame").GetComponent<UI2DSprite> ();
				_main = gameObject.transform.Find ("Icon_frame/icon_main").GetComponent<UI2DSprite> ();
				_info = gameObject.transform.Find ("info").GetComponent<UILabel> ();
				_count = gameObject.transform.Find ("ct").GetComponent<UILabel> ();
				// The frame starts one depth above the main icon; setFrame and setMainIcon later
				// set depths 1 and 2, which puts the main icon on top.
				_frame.GetComponent<UIWidget> ().depth = _main.GetComponent<UIWidget> ().depth + 1;
				_count.gameObject.SetActive (false);
		}

		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
	
		}

		public void SetCountNumber (int x)
		{
				// Zero or negative counts leave the label as it was, so it stays hidden unless an
				// earlier call showed it.
				if (x > 0) {
						_count.gameObject.SetActive (true);
						_count.text = "x" + x;
				}
		}
		public void setFrame (string frameLevel)
		{
				_frame.nextSprite = SpriteUtil.GetSprite ("icons/" + frameLevel);
				_frame.depth = 1;
		}
		 
		public void setMainIcon (string iconID)
		{
				_main.nextSprite = SpriteUtil.GetSprite (iconID);
				_main.depth = 2;
				_main.transform.localScale = new Vector3 (0.95f, 0.95f, 0.95f);
		}
	
		public void setLabText (string text)
		{
				lab = text;
		}

		public void SetSize (int size)
		{
		}

		public void ShowInfoWithSunShine ()
		{
				// The effect is parented to the frame, sized to twice its width and height and
				// drawn two depths below it.
				GameObject effect = GameObject.Instantiate (Resources.Load ("UiEffect/sunshine")) as GameObject;
				effect.transform.parent = _frame.transform;
				effect.transform.localScale = _frame.transform.localScale;
				effect.transform.localPosition = Vector3.zero;
				UIWidget uiw = effect.GetComponent<UIWidget> ();
				UIWidget widget = _frame.GetComponent<UIWidget> ();
				uiw.height = widget.height * 2;
				uiw.width = widget.width * 2;
				uiw.depth = widget.depth - 2;
				ShowInfo ();
		}

		public void ShowInfo ()
		{
				// Without text from setLabText, the label shows a placeholder.
				if (string.IsNullOrEmpty (lab)) {
						_info.text = "BUG!";
				} else {
						_info.text = lab;
				}
		}
}
