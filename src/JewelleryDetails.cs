/*
 * Shows a detail panel for one owned jewellery item and offers actions that depend on its
 * material. ShowDetails loads the panel under the UI root, and SetIcon clones the clicked icon
 * into it and then picks the controls: Baoshi items get the merge controls through CombineCheck,
 * Danyao items get Drink through PotionDrinkAbleCheck, and Xiancao items get no actions. Drink and
 * Combine update the player's local state and send a silent command to the server. They then call
 * Setup and the matching check so the count and buttons show the new Limit. Exit plays the closing
 * tween, runs the optional callback and destroys the panel when the tween ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public class JewelleryDetails : MonoBehaviour{
	
	private Gear _Gear ;
	private JewelleryIcon _Icon ;
	private Callback _Callback;
	/// <summary>
	/// Upper bound for combineVol, which CombineCheck sets to Limit / 3 (10 owned gives 3). It
	/// stays 0 until CombineCheck reaches its Baoshi branch.
	/// </summary>
	private int maxCombine ;
	/// <summary>
	/// Number of merges one press of Make performs; each merge uses 3 items and 1000 coins per gear
	/// level.
	/// </summary>
	private int combineVol = 1; 
	
	public void SetCallBack(Callback call) {
		_Callback = call ;
	}
	
	/// <summary>
	/// Parent is the icon being inspected; SetIcon clones it, so it must carry a JewelleryIcon
	/// component.
	/// </summary>
	public static JewelleryDetails ShowDetails(GameObject parent,Gear g ){
		GameObject obj = UILoader.load("Prefab/JewelleryDetails",NGUITools.GetRoot(parent));
		JewelleryDetails details = obj.GetComponent<JewelleryDetails>();
		details.SetIcon(parent,g);
		return details ;
	}
	/// <summary>
	/// Redraws the name, the comment and the cloned icon's count from _Gear, so it must run after
	/// any change to Limit.
	/// </summary>
	private void Setup()
	{
		UILabel name  = gameObject.transform.Find("Details/Name").GetComponent<UILabel>();
		name.text = _Gear.GearName;
		
		UILabel comment = gameObject.transform.Find("Details/Comment").GetComponent<UILabel>();
		comment.text = _Gear.Comment;
		
		_Icon.SetCount(_Gear.Limit);
		
		
	}
	/// <summary>
	/// Fills the bar in 60 steps of 1/60, waiting 0.015 s per step (at least 0.9 s in all), then
	/// hides the bar and re-enables Make.
	/// </summary>
	IEnumerator ProcessWaiting() {
		UISlider processbar = gameObject.transform.Find("Details/ProcessBar").GetComponent<UISlider>();
		processbar.value = 0.0f;
		processbar.gameObject.SetActive(true);
		for(int i = 0 ; i < 60;i++){
			processbar.value += 0.016666668f;
			yield return new WaitForSeconds(0.015f);
		}
		processbar.gameObject.SetActive(false);
		gameObject.transform.Find("Details/Action/Make").GetComponent<UIButton>().enabled = true;
	}
	
	
	
	public void Drink(){
		
		// The owned count comes from the player's inventory, not from _Gear.Limit, which this
		// method lowers separately.
		int count = Swordman.Instance.GetJewelleryVolume(_Gear.GearID.ToString());
		
		// A potion is drunk only while at least one is owned.
		if(count < 1) {
			SwordmanTips.SimpleTip(gameObject,TextResource.Instance.Text("Common.NoEnoughResource"));
			return ;
		} 
		
		Swordman.Instance.CostJewellery(_Gear.GearID.ToString(),1);
		TelsavanSocket.SendMessageSilently(SwordmanCommand.DrinkPotion(_Gear.GearID));
		_Gear.Limit = _Gear.Limit -1 ;
		int type = _Gear.Type ;
		GearTemplate template = GearDao.GetGearTemplateByID(_Gear.GearID);
		// Type picks which stat gains template.ext: 1 to 6 each raise one stat, 7 raises
		// experience and asks for a dashboard refresh and a level check, 8 raises both dex bounds,
		// and 9 raises five stats at once. Any other type changes no stat.
		switch (type){
		case 1:
			Swordman.Instance.ExtPower.ExtAtk = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtAtk,template.ext);
			break ;
		case 2 : 
			Swordman.Instance.ExtPower.ExtSpeed = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtSpeed,template.ext);
			break ;
		case 3 : 
			Swordman.Instance.ExtPower.ExtDef = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtDef,template.ext);
			break  ;
		case 4:
			Swordman.Instance.ExtPower.ExtSkill = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtSkill ,template.ext);
			break ; 
		case 5:
			Swordman.Instance.ExtPower.ExtStamina = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtStamina , template.ext);
			break ; 
		case 6 :
			Swordman.Instance.ExtPower.ExtHp = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtHp , template.ext);
			break ; 
		case 7 :
			Swordman.Instance.Exp = StringUtils.IncreaseIntValue(Swordman.Instance.Exp , template.ext);
			GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
			GameMaster.BorcastGameMaster(GameMaster.MasterResponse.CheckGameLevel);
			break ;
		case 8:
			Swordman.Instance.ExtPower.ExtMinDex = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtMinDex , template.ext);
			Swordman.Instance.ExtPower.ExtMaxDex = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtMaxDex , template.ext);
			break ;
		case 9:
			Swordman.Instance.ExtPower.ExtAtk = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtAtk , template.ext);
			Swordman.Instance.ExtPower.ExtSpeed = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtSpeed , template.ext);
			Swordman.Instance.ExtPower.ExtDef = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtDef , template.ext);
			Swordman.Instance.ExtPower.ExtSkill = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtSkill , template.ext);
			Swordman.Instance.ExtPower.ExtStamina = StringUtils.IncreaseIntValue(Swordman.Instance.ExtPower.ExtStamina , template.ext);
			break ;
		}
		SwordmanTips.SimpleTip(gameObject,TextResource.Instance.FormatedText("potion.drink" ,template.name));
		// Setup shows the lowered count, and the check hides Drink once Limit reaches 0.
		Setup() ;
		PotionDrinkAbleCheck();
	} 
	
	public void Combine(){
		
		// Cost grows with gear level and merge count; for example, level 2 with combineVol 3 costs
		// 6000 coins.
		int price = 1000 * _Gear.Gearlv * combineVol ;
		if(price > Swordman.Instance.GetCoin()){
			SwordmanTips.SimpleTip(gameObject,TextResource.Instance.Text("jewellery.combine.nocoin"));
			return ;
		}
		// Make is disabled once the merge goes ahead and re-enabled by ProcessWaiting.
		gameObject.transform.Find("Details/Action/Make").GetComponent<UIButton>().enabled = false;
		
		// The bar runs alongside the rest of this method; the state changes below take effect at
		// once rather than after it.
		StartCoroutine("ProcessWaiting");
		
		// The numeric value of Postion serves as the ID of the merged item, both for the inventory
		// add and for the template lookup below.
		int postion = (int)_Gear.Postion;
		Swordman.Instance.AddJewellery(postion.ToString() ,combineVol);
		// Each merge consumes three of this item, so combineVol 3 removes 9 and adds 3 of the
		// result.
		Swordman.Instance.CostJewellery(_Gear.GearID.ToString(),3 * combineVol);
		Swordman.Instance.Coin = StringUtils.DecreaseIntValue(Swordman.Instance.Coin , price);
		_Gear.Limit -= 3 * combineVol ;
		TelsavanSocket.SendMessageSilently(SwordmanCommand.JewelleryCombine(_Gear.GearID,combineVol));
		
		Gear resultGear = GearDao.GetGearTemplateByID(postion).ToGear();
		
		Setup();
		
		TelsavanToast.MakeToast(TextResource.Instance.FormatedText("jewellery.combine.compelted",combineVol.ToString(),resultGear.GearName),gameObject);
		// Reset after the toast so the finished count is shown, and before CombineCheck so the
		// count and price drawn are those of the next merge, which starts again at 1.
		combineVol = 1 ;
		CombineCheck();
	} 
	
	public void SetIcon(GameObject parent,Gear g){
		_Gear = g ;
		// Clones the source icon, together with its JewelleryIcon, into the panel. NoAction
		// disables the clone's button, so clicking it does not open another panel.
		GameObject icon = (GameObject)GameObject.Instantiate(parent);
		icon.SetActive(true);
		icon.name = "Icon";
		icon.transform.parent = gameObject.transform.Find("Details/Icon").transform ;
		icon.transform.localScale = Vector3.one ;
		icon.transform.localPosition = Vector3.zero ;
		JewelleryIcon ji = icon.GetComponent<JewelleryIcon>();
		_Icon = ji ;
		ji.NoAction();
		
		Setup();
		
		if(_Gear.Material == GameUtils.Material.Baoshi){
			CombineCheck();
		} 
		else if(_Gear.Material == GameUtils.Material.Danyao ){
			PotionDrinkAbleCheck();
		}
		else if(_Gear.Material == GameUtils.Material.Xiancao){
			gameObject.transform.Find("Details/Action").gameObject.SetActive(false);
		}
	} 
	
	/// <summary>
	/// Drink shows only for types 1 to 19 while at least one is left; every other case hides it.
	/// </summary>
	private void PotionDrinkAbleCheck(){
		if(_Gear.Type > 0 &&_Gear.Type <20 && _Gear.Limit > 0 ) {
			gameObject.transform.Find("Details/Action/Drink").gameObject.SetActive(true);
			return ;
		} 
		gameObject.transform.Find("Details/Action/Drink").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// A button named jia raises the count, capped at maxCombine; any other name lowers it, never
	/// below 1. CombineCheck then redraws the price and the count.
	/// </summary>
	public void ChangeCombineVol(GameObject o) {
		
		string name = o.name ;
		if(name.Equals("jia")){
			combineVol ++ ;
			if(combineVol>maxCombine) {
				combineVol = maxCombine ;
			}
		} else {
			combineVol -- ;
			if(combineVol<1) {
				combineVol = 1 ;
			}
		}
		CombineCheck();
		
	}
	
	private void CombineCheck(){
		
		// Without a Postion there is no merge result, so the condition text and the action row are
		// hidden.
		if(_Gear.Postion == GameUtils.GearPostion.None) {
			gameObject.transform.Find("Details/cond").gameObject.SetActive(false);
			gameObject.transform.Find("Details/Action").gameObject.SetActive(false);
			return ;
		}
		
		// Fewer than three owned cannot cover a single merge.
		if(_Gear.Limit < 3 ){
			gameObject.transform.Find("Details/cond").gameObject.SetActive(false);
			gameObject.transform.Find("Details/Action").gameObject.SetActive(false);
			return ;
		}
		
		if(_Gear.Material == GameUtils.Material.Baoshi){
			gameObject.transform.Find("Details/Action/Drink").gameObject.SetActive(false);
			gameObject.transform.Find("Details/Action/Make").gameObject.SetActive(true);
			gameObject.transform.Find("Details/Action/Coin").gameObject.SetActive(true);
			gameObject.transform.Find("Details/cond").GetComponent<UILabel>().text = TextResource.Instance.Text("jewellery.combine");
			// The price is drawn for the current combineVol and turns red below when coins fall
			// short. Combine repeats the coin test itself.
			gameObject.transform.Find("Details/Action/Coin/Price").GetComponent<UILabel>().text = (_Gear.Gearlv * 1000 * combineVol).ToString();
			gameObject.transform.Find("Details/Action/Make/vol/Label").GetComponent<UILabel>().text = combineVol.ToString();
			maxCombine = _Gear.Limit / 3 ;
			if(Swordman.Instance.GetCoin() < _Gear.Gearlv*1000*combineVol){
					gameObject.transform.Find("Details/Action/Coin/Price").GetComponent<UILabel>().color = Color.red ;
				} else {
					gameObject.transform.Find("Details/Action/Coin/Price").GetComponent<UILabel>().color = Color.white ;
				}
		}
	}
	
	
	void Start () {
	}
	
	
	void Update () {
	}
	
	/// <summary>
	/// The callback runs at once, while the panel is still closing; Close destroys the panel when
	/// the reverse tween ends.
	/// </summary>
	public void Exit() {
		TweenScale tween = gameObject.transform.Find("Details").GetComponent<TweenScale>();
		tween.SetOnFinished(Close);
		tween.PlayReverse();
		if(_Callback != null ){
			_Callback.Invoke();
		}
	} 
	
	private void Close() {
		Destroy(gameObject) ;
	} 
	
	
}
