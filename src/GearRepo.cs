/*
 * Shows the player's gear storage as a scrollable icon grid and handles its action bar.
 * CallGearRepo loads the prefab under the UI root and runs Load, which rebuilds the grid from
 * Swordman.Instance.Gears and shows the used/max slot count. Action opens batch sell, ticks gear
 * classes in shouldSell, sells every ticked class and buys more slots with cash; selling reloads
 * the grid. Exit runs the close callback and reverses the scale tween before destroying the
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GearRepo : MonoBehaviour {
		/// <summary>
		/// One flag per gear class, indexed by the class's int value and by the number in an
		/// AutoSale_ name; 1 marks the class for SellAll. Both indexes must stay within 0 to 4.
		/// </summary>
		private int[] shouldSell = new int[5];
		private Callback _OnClose;

		public void SetOnClose(Callback c){
				this._OnClose = c;
		}
	
		public static GearRepo CallGearRepo(GameObject parent){
				GameObject itemObj = UILoader.load("Prefab/GearRepo",NGUITools.GetRoot(parent));
				GearRepo  gearRepoScript = itemObj.GetComponent<GearRepo>();
				gearRepoScript.Load();
				return gearRepoScript;
		}
	
		public void Load(){
				List<Gear> gears = Swordman.Instance.Gears;
				// DestroyImmediate is used here rather than Destroy: Destroy would leave the old
				// view in place until the frame ends, and the Find of Repo/Gears/View/Grid below
				// would hit it instead of the new clone.
				Transform view = gameObject.transform.Find("Repo/Gears/View");
				if(null!=view){
						DestroyImmediate(view.gameObject);
				}
				
				// The hidden temp object is a template, so cloning it gives an empty grid each
				// time Load runs.
				GameObject tempview  = gameObject.transform.Find("Repo/Gears/temp").gameObject;
				GameObject gearview = MonoBehaviour.Instantiate(tempview ) as GameObject;
				gearview.SetActive(true);
				gearview.name = "View";
				gearview.transform.parent = tempview.transform.parent;
				gearview.transform.localScale = Vector3.one;
				
				
				UIScrollView sView = gearview.GetComponent<UIScrollView>();
				UIGrid gearG = gameObject.transform.Find("Repo/Gears/View/Grid").GetComponent<UIGrid>();
				int gears_count = gears.Count;
				for(int i = 0; i< gears_count; i++){
						Gear g = gears[i];
				 		GearIcon icon = GearIcon.MakeFullGearIcon(gearG.gameObject,g,10);
						// A drag component on each icon's bg lets a drag that starts on an icon
						// scroll the view.
						UIDragScrollView drsv = icon.transform.Find("bg").gameObject.AddComponent<UIDragScrollView>();
						drsv.scrollView = sView;

						gearG.AddChild(icon.transform);
				}
				TweenScale tweenScale = gameObject.transform.Find("Repo").GetComponent<TweenScale>();
				tweenScale.PlayForward();
				
				gameObject.transform.Find("Repo/ActionBar/Size/Cout").GetComponent<UILabel>().text = Swordman.Instance.Gears.Count+"/"+Swordman.Instance.MaxGearCount;
				
		}
	
		public void Exit(){
				if(null != _OnClose){
						_OnClose.Invoke();
				}
				TweenScale tweenScale = gameObject.transform.Find("Repo").GetComponent<TweenScale>();
				tweenScale.SetOnFinished(new EventDelegate.Callback(this.Close));
				tweenScale.PlayReverse();
		}

		private void Close(){
				Destroy(this.gameObject);
		}

		private void BuyRepo(){
				TelsavanSocket.SendSingleMessage(this.gameObject,SwordmanCommand.BuyRepoPostion(),new EventDelegate.Callback(this.BuyRepoComfirm));
		}

		/// <summary>
		/// Handles the server reply: it redraws the count label and tells the dashboard to refresh.
		/// </summary>
		private void BuyRepoComfirm(){
				TelsavanToast.MakeToast(TextResource.Instance.Text("repo.buyRepoConfrim"),this.gameObject);
				gameObject.transform.Find("Repo/ActionBar/Size/Cout").GetComponent<UILabel>().text = Swordman.Instance.Gears.Count+"/"+Swordman.Instance.MaxGearCount;
				GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
		}
	
		public void Action(GameObject o){
				string action = o.name;
				if(action == "BatchSell"){
						// Opening batch sell clears every tick and flag, so earlier choices never
						// carry over.
						gameObject.transform.Find("BatchSell/BattleConfig").gameObject.SetActive(true);
						for(int i = 0; i < shouldSell.Length; i++){
								gameObject.transform.Find("BatchSell/BattleConfig/Config/AutoSale_"+i+"/Sprite").GetComponent<UISprite>().spriteName = "unchecked";
								shouldSell[i] = 0;
						}
						return;
				}
				if(action == "Size"){
						// Cash is a string. Below 50, the tip (filled with the purchase text and
						// the price 50) offers payment; otherwise it asks to confirm the slot
						// purchase.
						if(StringUtils.GetIntValue(Swordman.Instance.Cash) < 50){
								SwordmanTips.ShowTips(this.gameObject,TextResource.Instance.FormatedText("generic.not.have.enough.cash",new string[]{"购买5仓库位置","50"}),SwordmanTips.Style.TwoButton, new Callback(this.CallPayment));
								return;
						}
						SwordmanTips.ShowTips(this.gameObject,TextResource.Instance.Text("repo.buyRepo"), SwordmanTips.Style.TwoButton, new Callback(this.BuyRepo));
						return;
				}
				if(action.StartsWith("AutoSale_")){
						// "AutoSale_3" gives index 3; the sprite name holds the checked state, and
						// the flag follows it.
						int index = StringUtils.GetIntValue(action.Replace("AutoSale_",""));
						UISprite ss = gameObject.transform.Find("BatchSell/BattleConfig/Config/AutoSale_"+index+"/Sprite").GetComponent<UISprite>();
						if(ss.spriteName.Equals("unchecked")){
								ss.spriteName = "checked";
								shouldSell[index] = 1;
						}else{
								ss.spriteName = "unchecked";
								shouldSell[index] = 0;
						}
						return;
				}
				if(action == "SellAll"){
						int count = Swordman.Instance.Gears.Count;
					
						List<Gear> gearsShouldInRepo = new List<Gear>();
						string guids = string.Empty;
						int value = 0;
						// Each ticked gear adds its Guid and a comma, so two gears give "a,b,",
						// and their Values add up into value; the rest form the new list.
						for(int i = 0; i <count; i++){
								Gear g = Swordman.Instance.Gears[i];
								int gear_class = (int)g.GearClass;
								if(shouldSell[gear_class] == 1){
										guids += g.Guid + ",";
										value +=g.Value();
								}else{
										gearsShouldInRepo.Add(g);
								}
						}

						// The local list and coin total change before the server is told, and Load
						// then redraws.
						Swordman.Instance.Gears = gearsShouldInRepo;
						Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin,value);
						TelsavanSocket.SendMessageSilently(SwordmanCommand.SellGear(guids));
						gameObject.transform.Find("BatchSell/BattleConfig").gameObject.SetActive(false);
						TelsavanToast.MakeToast(TextResource.Instance.FormatedText("gear.soldout",""+value),this.gameObject);
						this.Load();
						return;
				}
		}

		IEnumerator ButtonFx(GameObject o){
				Transform t = o.transform;
				Vector3 s = t.localScale;
				// Grows the scale from 1.02 to 1.16 in eight steps, shrinks it from 1.15 to 1.03
				// in seven, then restores the saved scale.
				for(int i = 1;i < 9;i ++){
						float sc = 1 + 0.02f * i;
						t.localScale = new Vector3(sc,sc,sc);
						yield return new WaitForSeconds(0.005f);
				}
				for(int i = 0;i < 7;i ++){
						float sc = 1.15f - 0.02f * i;
						t.localScale = new Vector3(sc,sc,sc);
						yield return new WaitForSeconds(0.005f);
				}
				t.localScale = s;
		}
	
		void Start () {
				
		}
	
		void Update () {
				
		}

		private void CallPayment(){
				Payment.MakePayment(this.gameObject);
		}
}
