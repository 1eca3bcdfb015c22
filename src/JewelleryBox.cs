/*
 * Shows the jewels or potions the player holds as a scrollable icon grid. The call helpers load
 * the prefab under the UI root. Two of them fill it at once, while the empty helper leaves title,
 * tag and loading to the caller. LoadJewelleryBox turns Swordman.Instance.Items, a set of id
 * strings with counts, into gears filtered by id range and makes one clickable icon for each. Exit
 * runs the close callback and destroys the box after the reverse scale tween.
 */
using System.Collections.Generic;
using UnityEngine;

public class JewelleryBox : MonoBehaviour {
		/// <summary>
		/// Given to each icon as its click handler when the grid is built. Set it before loading,
		/// or call ReLoadJewelleryBox after setting it.
		/// </summary>
		private Callback<int> _callback;
		private Callback _OnClose;
		/// <summary>
		/// Remembers the last mode so ReLoadJewelleryBox rebuilds the same kind of list.
		/// </summary>
		private bool _IsJewellery = true;

		public void SetOnClose(Callback c){
				this._OnClose = c;
		}

		public void SetCallBack(Callback<int> c){
				this._callback = c;
		}

		public void SetTitle(string name){
				this.gameObject.transform.Find ("Repo/bg/Label").GetComponent<UILabel>().text = name;
		}

		public void SetTag(string tag){
				this.gameObject.transform.Find ("Empty").GetComponent<UILabel>().text = tag;
		}

		public static JewelleryBox CallEmptyJewelleryBox(GameObject parent){
				GameObject itemObj = UILoader.load ("Prefab/Jewellerybox", NGUITools.GetRoot (parent));
				return itemObj.GetComponent<JewelleryBox> ();
		}
	
		public static JewelleryBox CallPotionBox(GameObject parent){
				GameObject itemObj = UILoader.load ("Prefab/Jewellerybox", NGUITools.GetRoot (parent));
				JewelleryBox itemScript = itemObj.GetComponent<JewelleryBox> ();
				itemScript.LoadJewelleryBox (false);
				itemScript.SetTag("没有仙草");
				itemScript.SetTitle ("仙草囊");
				return itemScript;
		}
	
		public static JewelleryBox CallJewelleryBox(GameObject parent){
				GameObject itemObj = UILoader.load ("Prefab/Jewellerybox", NGUITools.GetRoot (parent));
				JewelleryBox itemScript = itemObj.GetComponent<JewelleryBox> ();
				itemScript.LoadJewelleryBox (true);
				return itemScript;
		}

		public void ReLoadJewelleryBox(){
				LoadJewelleryBox (_IsJewellery);
		}
	
		public void LoadJewelleryBox(bool isJewellery){
				this._IsJewellery = isJewellery;
				List<Gear> gears = new List<Gear> ();
				foreach (KeyValuePair<string,int> kv in Swordman.Instance.Items) {
						// The template lookup runs before the count check, and items with a count
						// below 1 are skipped.
						Gear g = GearDao.GetGearTemplateByID (StringUtils.GetIntValue (kv.Key)).ToGear ();
						if (kv.Value < 1) {
								continue;
						}
						// Limit holds the owned count here and is passed to the icon as its
						// number.
						g.Limit = kv.Value;
						if (isJewellery) {
								// Jewel mode keeps ids 30000 to 30999 and potion mode keeps 31000
								// to 31999; key "30012" with count 3 lands in jewel mode with
								// Limit 3.
								if (g.GearID > 29999 && g.GearID < 31000) {
										gears.Add (g);
								}
						} else {
								if (g.GearID > 30999 && g.GearID < 32000) {
										gears.Add (g);
								}
						}
				}
				gameObject.transform.Find ("Empty").gameObject.SetActive (gears.Count == 0);
				Transform view = gameObject.transform.Find ("Repo/Gears/View");
				if (null != view) {
						// Destroying immediately lets the Find below reach the fresh clone of temp
						// rather than the old view.
						DestroyImmediate (view.gameObject);
				}
				
				GameObject tempview = gameObject.transform.Find ("Repo/Gears/temp").gameObject;
				GameObject gearview = MonoBehaviour.Instantiate (tempview) as GameObject;
				gearview.SetActive (true);
				gearview.name = "View";
				gearview.transform.parent = tempview.transform.parent;
				gearview.transform.localScale = Vector3.one;

				UIScrollView sView = gearview.GetComponent<UIScrollView> ();
				UIGrid gearG = gameObject.transform.Find ("Repo/Gears/View/Grid").GetComponent<UIGrid> ();

				foreach (Gear g in gears) {
						JewelleryIcon icon = JewelleryIcon.MakeJewelleryIcon (gearG.gameObject, g, 10, g.Limit);
						if (null != _callback) {
								icon.SetOnClick (_callback);
						}
						icon.gameObject.name = g.GearID + "_Jewellery";
						UIDragScrollView drsv = icon.transform.Find ("Bg").gameObject.AddComponent<UIDragScrollView> ();
						drsv.scrollView = sView;
						gearG.AddChild (icon.transform);
				}
				gearG.Reposition ();
				// Sets the view's progress bar to 0 after the grid is rebuilt.
				gameObject.transform.Find ("Repo/Gears/View/ui").GetComponent<UIProgressBar> ().value = 0;
				//显示效果
				TweenScale tweenScale = gameObject.transform.Find ("Repo").GetComponent<TweenScale> ();
				tweenScale.PlayForward ();
		}

	
		void Start () {}
	
		void Update () {}

		/// <summary>
		/// The close callback runs right away, before the reverse scale tween; Close destroys the
		/// box when the tween finishes.
		/// </summary>
		public void Exit(){
			if (null != _OnClose) {
				_OnClose.Invoke();
			}
			TweenScale tweenScale = this.gameObject.transform.Find ("Repo").GetComponent<TweenScale> ();
			tweenScale.SetOnFinished (new EventDelegate.Callback (Close));
			tweenScale.PlayReverse ();
		}

		private void Close(){
			Destroy (this.gameObject);
		}
}
