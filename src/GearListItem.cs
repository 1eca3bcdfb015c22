/*
 * Shows one gear as a list row and carries out what its buttons ask. MakeGearListItem loads the
 * row prefab under a parent and calls SetupGear, which stores the gear and runs Reload. Reload
 * fills in the icon, name, enhancement, jewel, gear power, level limit and a stat text that
 * compares the gear with its base version. Action picks the step from the clicked object's name:
 * selling, the details popup, or equipping on the player or the pet. Equipping and selling change
 * Swordman locally, send a silent socket message, and slide the row 1000 units away before
 * destroying it and repositioning the parent grid.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GearListItem : MonoBehaviour
{
		/// <summary>
		/// Awake caches these child widgets from fixed prefab paths, and Reload assumes Awake has
		/// already run.
		/// </summary>
		private UISprite _ItemBorder;
		private UI2DSprite _ItemIcon;
		private UILabel _GearName;
		private UILabel _GearEnchance;
		private UILabel _GearType;
		private UILabel _GearAtt;
		private UILabel _Lv;
		private Gear _Gear;
		/// <summary>
		/// The grid that Remove repositions after this row is destroyed; it stays null when
		/// SetupGear gets no parent.
		/// </summary>
		private GameObject _Parent;
	    /// <summary>
	    /// Runs after an equip button has done its work, so the owner can refresh its
	    /// current-equipment view.
	    /// </summary>
	    private Callback _callback;
		/// <summary>
		/// Set by IsCurrentEquipment; when true, the details popup is told the gear cannot be sold.
		/// </summary>
		private bool _isCurrent;

		void Awake(){
				_ItemBorder = gameObject.transform.Find ("Icon/item/border").GetComponent<UISprite>();
				_ItemIcon = gameObject.transform.Find("Icon/item").GetComponent<UI2DSprite>();
				_GearAtt = gameObject.transform.Find("Att").GetComponent<UILabel>();
				_GearName = gameObject.transform.Find("GearName").GetComponent<UILabel>();
				_GearEnchance = gameObject.transform.Find("En").GetComponent<UILabel>();
				_GearType = gameObject.transform.Find("Type").GetComponent<UILabel>();
				_Lv = gameObject.transform.Find("Lv").GetComponent<UILabel>();
		}

		/// <summary>
		/// The pet equip button is shown first, then hidden again if the player's level is below
		/// the gear's Limit. The normal equip button is always hidden, so only the pet path stays
		/// open. This needs _Gear set, so call it after SetupGear.
		/// </summary>
		public void TransToPetMode(){
				Transform peteq = gameObject.transform.Find ("Action/peteq");
				if(null!=peteq){
					peteq.gameObject.SetActive(true);
				}
				if (Swordman.Instance.GetLevel () < _Gear.Limit) {
						_Lv.color = Color.red;
						if(null!=peteq){
							peteq.gameObject.SetActive(false);
					}					
				}
				gameObject.transform.Find ("Action/equip").gameObject.SetActive (false);
		}

		public static GearListItem MakeGearListItem(Gear gear,GameObject parent){
				
				GameObject item = UILoader.load("Prefab/GearListItem",parent);
				GearListItem itemScript = item.GetComponent<GearListItem>();
				itemScript.SetupGear(gear,parent);
				return itemScript;
		}

		/// <summary>
		/// Installed as the details popup's close callback; it takes the gear the popup hands back
		/// and redraws the row with it.
		/// </summary>
		public void BackFromGearDetails(Gear g){
				this._Gear = g;
				Reload ();
		}

		public void Reload(){
				Gear gear = this._Gear;
				// Each stat line below prints the base value, then a green bonus of gear minus
				// base worked out by MakePlus.
				Gear baseGear = this._Gear.GetBaseVersion ();
				gear.MakeUp ();
				this._ItemBorder.spriteName = gear.GearClass.ToString().ToLower();
				this._ItemIcon.nextSprite = SpriteUtil.GetSprite("item/" + gear.Icon);
				Color halo_color = GameUtils.GetClassColor (gear.GearClass);
				halo_color.a = 0.5f;
				gameObject.transform.Find ("Icon/halo").GetComponent<UISprite> ().color = halo_color;
				UILabel plusLabel = gameObject.transform.Find ("Icon/item/border/plus").GetComponent<UILabel> ();
				// Enhance is a string; a value that parses to 0 or less gives an empty plus label,
				// and the same test drives the En label below.
				if (StringUtils.GetIntValue (gear.Enhance) > 0) {
						plusLabel.text = "+" + gear.Enhance;
				} else {
						plusLabel.text = string.Empty;
				}
				this._GearName.text = GameUtils.GetColoredName(gear.GearName,gear.GearClass);
				
				if (StringUtils.GetIntValue (gear.Enhance) > 0) {
						this._GearEnchance.text = "+" + gear.Enhance;
				} else {
						this._GearEnchance.text = string.Empty;
				}
				
				// Only ids from 30000 to 30999 get a jewel sprite from that template's icon; any
				// other value hides En/j.
				if (gear.Jewellery > 29999 && gear.Jewellery < 31000) {
					  GearTemplate jt = GearDao.GetGearTemplateByID (gear.Jewellery);
						gameObject.transform.Find ("En/j").gameObject.SetActive (true);
						gameObject.transform.Find ("En/j").GetComponent<UI2DSprite> ().nextSprite = SpriteUtil.GetSprite ("Item/" + jt.icon);
				} else {
						gameObject.transform.Find ("En/j").gameObject.SetActive (false);
				}
				

				
				this._GearType.text = "GS:" + gear.GetGearPower() + "\n" + gear.GetMaterialScreemName() + gear.GetPostionScreemName();
				// A Limit of 0 or less leaves the Lv label text as the prefab has it.
				if (gear.Limit > 0) {
						this._Lv.text = "Lv."  + gear.Limit;
				}



				// If the player's level is too low, the level turns red and the equip button is
				// hidden when the prefab has one.
				if (Swordman.Instance.GetLevel () < gear.Limit) {
						this._Lv.color = Color.red;
						Transform equip = gameObject.transform.Find ("Action/equip");
						if(null!=equip){
								equip.gameObject.SetActive(false);
						}
				}
				// Stats of zero or less are left out, so a gear with only Atk gets a single line.
				string s = string.Empty;
				if (gear.Def > 0|| gear.Hp >0) {
						if (gear.Def > 0) {
								s += "[e18040]护甲:[-] " + baseGear.Def + MakePlus (gear.Def, baseGear.Def) + "\n";
						}
						if (gear.Hp > 0) {
								s += "[e18040]气血:[-] " + baseGear.Hp + MakePlus (gear.Hp, baseGear.Hp) + "\n";
						}
				}
				if (gear.Atk > 0) {
						s += "[e18040]力道:[-] " + baseGear.Atk + MakePlus (gear.Atk, baseGear.Atk) + "\n";
				}
				if (gear.Stamina > 0) {
						s += "[e18040]筋骨:[-] " + baseGear.Stamina + MakePlus (gear.Stamina, baseGear.Stamina) + "\n";
				}
				if (gear.Speed > 0) {
						s += "[e18040]身法:[-] " + baseGear.Speed + MakePlus (gear.Speed, baseGear.Speed) + "\n";
				}
				if (gear.Skill > 0) {
						s += "[e18040]武学:[-] " + baseGear.Skill + MakePlus (gear.Skill, baseGear.Skill) + "\n";
				}
				// Damage shows only when both ends are positive: the base range, then one combined
				// bonus.
				if (gear.MinDex > 0 && gear.MaxDex > 0) {
						s += "[e18040]伤害:[-] " + baseGear.MinDex + " - " + baseGear.MaxDex + MakePlus (gear.MinDex, baseGear.MinDex, gear.MaxDex, baseGear.MaxDex) + "\n";
				}
				if (gear.Crit > 0) {
						// Crit is in hundredths of a percent, so 250 becomes 0.025 and prints as
						// about 2.50%.
						s += string.Format ("[ff0000]提升暴击概率：{0:p} [-] ", 1f * gear.Crit / 10000f);
				}
				if (gear.Suit > 0) {
						// An unknown suit id yields null and adds nothing.
						GearSuit suit = GearSuitDao.GetGearSuitByID (gear.Suit);
						if (suit != null) {
								s += "[FF0000]" + suit.name + "[-]";
						}
				}

				this._GearAtt.text = s;

		}
	
		public void SetupGear(Gear gear){
				this.SetupGear(gear,null);
		}
	
		/// <summary>
		/// A null parent keeps any _Parent stored earlier instead of clearing it.
		/// </summary>
		public void SetupGear(Gear gear,GameObject parent){
				this._Gear = gear;
				if(null!=parent){
					this._Parent = parent;
				}
				Reload();
		}

		/// <summary>
		/// Hides the equip button for the gear already worn; the flag later stops selling from the
		/// details popup.
		/// </summary>
		public void IsCurrentEquipment(bool isCurrent){
				Transform action = this.gameObject.transform.Find("Action/equip");
				action.gameObject.SetActive(!isCurrent);
				_isCurrent = isCurrent;
		}
		
		public void PetCurrentStyle(){
				this.gameObject.transform.Find("Action/detail").gameObject.SetActive(false);
		}

	    public void isSaleAble(bool SaleAble){
		       GameObject btn = gameObject.transform.Find("Action/sellout").gameObject;
			   btn.SetActive(SaleAble);
		}

		/// <summary>
		/// The button's name picks the action, and names not listed are ignored. The callback runs
		/// only after the two equip paths, not after selling or details.
		/// </summary>
		public void Action(GameObject o){
				string action = o.name;
				if(action == "sellout"){
						SellOut();
						return;
				}
				if(action == "detail"){
						ShowDetails();
						return;
				}
				if(action == "peteq"){
						EquipPetGear();
				if(this._callback!=null){
						this._callback.Invoke();
				}
						return;
				}
				if(action == "equip"){
						EquipGear();
				if(this._callback!=null){
						this._callback.Invoke();
				}
						return;
				}
		}
	
		private void ShowDetails(){
				GearDetails details = GearDetails.ShowGearDetail(this._Gear,this.gameObject);
				details.SetOnSell(new Callback(SellOut));
				details.SetOnClose(new Callback<Gear>(BackFromGearDetails));
				if(_isCurrent){
				details.CanSell(false);
			}
		}
	
		private void ShowDiff(Gear oldGear,Gear newGear){
				GearDiff.CallGearDiff(this.gameObject,oldGear,newGear);
		}
	
		/// <summary>
		/// The old pet equipment code is read before GearUp replaces it. GearUp returns the id of
		/// the gear taken off, and only a positive id is sent with the slot and the pet's p value.
		/// The diff popup appears only when an old code was found.
		/// </summary>
		private void EquipPetGear(){
			string old_equipment = Swordman.Instance.Pets.GetActivedEquip(_Gear.Postion);
			int oldGearID = Swordman.Instance.Pets.GearUp(this._Gear);
			if(oldGearID > 0){
					TelsavanSocket.SendMessageSilently(SwordmanCommand.PetGearUp(oldGearID,(int)this._Gear.Postion,Swordman.Instance.Pets.p));
			}
			if (!string.IsNullOrEmpty (old_equipment)) {
					this.ShowDiff (Gear.RecoverFromCode (old_equipment), this._Gear);
			}
				
				// Reparenting to the UI root takes the row out of its grid before it slides up
				// 1000 units over 0.5 s; Remove then destroys it.
				this.gameObject.transform.parent = NGUITools.GetRoot ( this.gameObject).transform;
				Vector3 pos = this.gameObject.transform.localPosition;
				TweenPosition tpos = this.gameObject.AddComponent<TweenPosition> ();
				tpos.to = new Vector3 (pos.x, pos.y + 1000, 0);
				tpos.SetOnFinished (new EventDelegate.Callback (this.Remove));
				tpos.duration = 0.5f;
				tpos.PlayForward ();
		}
	
		private void EquipGear(){
				// Same flow as EquipPetGear but for the player's own slot; here ShowDiff runs
				// without a check on the old code.
				string old_equipment = Swordman.Instance.GetEquip (this._Gear.Postion);
				int oldGearID = Swordman.Instance.GearUp (this._Gear);
				if (oldGearID > 0) {
						TelsavanSocket.SendMessageSilently(SwordmanCommand.GearUp (oldGearID, (int)this._Gear.Postion));
				}
				this.ShowDiff (Gear.RecoverFromCode (old_equipment), this._Gear);
				this.gameObject.transform.parent = NGUITools.GetRoot ( this.gameObject).transform;
				Vector3 pos = this.gameObject.transform.localPosition;
				TweenPosition tpos = this.gameObject.AddComponent<TweenPosition> ();
				tpos.to = new Vector3 (pos.x, pos.y + 1000, 0);
				tpos.SetOnFinished (new EventDelegate.Callback (this.Remove));
				tpos.duration = 0.5f;
				tpos.PlayForward ();
		}
	
		/// <summary>
		/// For a range: min 12 over base 10 and max 20 over base 20 give d1 2, d2 0 and "+2-0". The
		/// text is left empty only when neither end rose.
		/// </summary>
		private string MakePlus(int x,int y,int w,int z){
				int d1 = x - y;
				int d2 = w - z;
				if (d1 > 0 || d2 > 0) {
						return "  [00FF00]+" + d1 + "-" + d2 + "[-]";
				}
				return string.Empty;
		}

		/// <summary>
		/// Only a positive difference shows: Atk 120 over base 100 adds "  [00FF00]+20[-]", while
		/// equal or lower gives an empty string.
		/// </summary>
		private string MakePlus(int x,int y){
				int d1 = x - y;
				if (d1 > 0) {
						return "  [00FF00]+" + d1 + "[-]";
				}
				return string.Empty;
		}

		/// <summary>
		/// Slides the row down 1000 units, shows a toast with the gear's Value, removes the gear by
		/// Guid from the local list, then sends the sell message.
		/// </summary>
		private void Sold(){
				gameObject.transform.parent = NGUITools.GetRoot ( this.gameObject).transform;
				Vector3 pos = gameObject.transform.localPosition;
				TweenPosition tpos = gameObject.AddComponent<TweenPosition> ();
				tpos.to = new Vector3 (pos.x, pos.y - 1000, 0);
				tpos.duration = 0.5f;
				tpos.SetOnFinished (new EventDelegate.Callback (this.Remove));
				tpos.PlayForward ();

				TelsavanToast.MakeToast(TextResource.Instance.FormatedText("gear.soldout",""+this._Gear.Value()),this.gameObject);

				Swordman.Instance.RemoveGear (this._Gear.Guid);
				TelsavanSocket.SendMessageSilently(SwordmanCommand.SelloutGear (this._Gear.Guid));
		}
	
		/// <summary>
		/// Enhanced or jewelled gear needs a two-button confirmation whose confirm runs Sold, while
		/// plain gear is sold at once. Enhancement is checked first, so only its tip shows when
		/// both apply.
		/// </summary>
		private void SellOut(){
				if (StringUtils.GetIntValue (this._Gear.Enhance) > 0) {
						
						SwordmanTips.ShowTips(gameObject,TextResource.Instance.Text("item.sale.enchance"),SwordmanTips.Style.TwoButton,new Callback(Sold));
				
				} else if (this._Gear.Jewellery > 0) {
						SwordmanTips.ShowTips(gameObject,TextResource.Instance.Text("item.sale.jewellery"),SwordmanTips.Style.TwoButton,new Callback(Sold));
				} else {
						Sold ();
				}
		}
	
		/// <summary>
		/// Tween finish handler; it repositions the parent grid so the other rows close the gap,
		/// then destroys this row.
		/// </summary>
		void Remove(){
				if(null!=_Parent){
						_Parent.GetComponent<UIGrid>().Reposition();
				}
				Destroy (this.gameObject);
		}

		
	
		void Start () {
				
		}

		public void SetOnAction(Callback callback){
				this._callback = callback;
		}

		public Gear GetGearInfo(){
				return _Gear ;
		}
}
