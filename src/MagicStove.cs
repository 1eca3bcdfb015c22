/*
 * Runs the enhancement screen for one gear item. CallMagicStove loads the panel, and Load plays
 * the opening tween before Refresh draws the icon, the success rate, the costs and which options
 * are affordable. Enchance checks the flags Refresh set, locks both buttons and sends the request
 * to the server with Enchanced as the reply handler. Enchanced shows success or failure, adjusts
 * and saves the gear's enhance level, and calls Refresh again after two seconds. Close reverses
 * the tween and hands the gear to the optional callback before destroying the panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MagicStove : MonoBehaviour {

	private Gear _Gear ;
	
	private Callback <Gear> _Callback ;
	
	/// <summary>
	/// Each table is indexed by enhance level 0 to 15, the range Refresh clamps to. Rate is in
	/// percent; cash and power are the cost of one attempt.
	/// </summary>
	static int[] EnchanceRate = {100,100,100,90,81,73,66,59,53,48,43,39,35,31,28,25}; 
	static int[] CashCost ={20,20,20,20,50,100,160,260,380,520,700,900,1100,1300,1600,2000}; 
	static int[] PowerCost = {20,20,20,20,25,30,35,40,45,50,55,60,65,70,75,80};
	
	public void SetOnClose(Callback <Gear> c){
		_Callback = c ;
	} 
	
	public static MagicStove CallMagicStove(GameObject parent,Gear g ){
		GameObject uiRoot = NGUITools.GetRoot(parent);
		GameObject stoveObj = UILoader.load("Prefab/MagicStove",uiRoot);
		MagicStove stove = stoveObj.GetComponent<MagicStove>();
		stove.Load(g);
		return stove ;
	}
	
	private void Load(Gear g) {
		TweenScale ani = gameObject.transform.Find("stove").GetComponent<TweenScale>();
		ani.ResetToBeginning();
		ani.PlayForward();
		_Gear = g ;
		Refresh();
	} 
	private void Refresh() {
		gameObject.transform.Find("stove/Interacter/Success").gameObject.SetActive(false);
		gameObject.transform.Find("stove/Interacter/Failure").gameObject.SetActive(false);
		
		gameObject.transform.Find("stove/Action/Enchance").GetComponent<UIButton>().enabled = true; 
		gameObject.transform.Find("stove/Action/EnchanceCash").GetComponent<UIButton>().enabled = true;
		
		Transform icon = gameObject.transform.Find("stove/Stove/Icon");
		Transform oldIcon = icon.Find("Icon");
		if(null != oldIcon){
			Destroy(oldIcon.gameObject);	
		} 
		GearIcon gearIcon = GearIcon.MakeGearIcon(icon.gameObject,_Gear);
		gearIcon.name = "Icon";
		
		// Levels above 15 read the last table entry, and from level 15 on NoEnchance hides every
		// action.
		int enchance = StringUtils.GetIntValue(_Gear.Enhance);
		enchance = enchance>15?15:enchance ;
		int vipLevel = Swordman.Instance.GetVIP();
		// The bonus label shows two percent per VIP level; for example, VIP 3 shows +6%.
		gameObject.transform.Find("stove/Price/Rate/vipPlus").GetComponent<UILabel>().text ="+" + vipLevel*2+"%";
		gameObject.transform.Find("stove/Price/Rate/Label").GetComponent<UILabel>().text = EnchanceRate[enchance] + "%" ;
		
		int coinPrice = GetCoinPrice();
		int cashPrice = CashCost[enchance] ;
		int powerCost = PowerCost[enchance] ;
		
		
		
		gameObject.transform.Find("stove/Price/Coin/Label").GetComponent<UILabel>().text = coinPrice.ToString() ;
		gameObject.transform.Find("stove/Price/Cash/Label").GetComponent<UILabel>().text =  cashPrice .ToString() ;
		gameObject.transform.Find("stove/Price/Power/Label").GetComponent<UILabel>().text = powerCost.ToString() ;
		// A shortfall in coin or power blocks both options, while a shortfall in cash blocks only
		// the cash option.
		canEnchance = true ;
		canEnchanceWithCash = true ;
		if(coinPrice > Swordman.Instance.GetCoin()) {
			gameObject.transform.Find("stove/Price/Coin/Label").GetComponent<UILabel>().color = Color.red ;
			canEnchance = false ;
			canEnchanceWithCash = false ;
		}
		
		if(powerCost > Swordman.Instance.GetPower()){
			gameObject.transform.Find("stove/Price/Power/Label").GetComponent<UILabel>().color = Color.red;
			canEnchance = false ;
			canEnchanceWithCash = false ;
		}
		
		if(cashPrice > Swordman.Instance.GetCash()){
			gameObject.transform.Find("stove/Price/Cash/Label").GetComponent<UILabel>().color = Color.red ;
			canEnchanceWithCash = false ;
		}
		
		
		if(enchance > 14) {
			NoEnchance();
		}
	} 
	public void NoEnchance() {
		gameObject.transform.Find("stove/Price/NoEnchance").gameObject.SetActive(true);
		gameObject.transform.Find("stove/Action").gameObject.SetActive(false);
		gameObject.transform.Find("stove/Price/Rate/vipPlus").gameObject.SetActive(false );
		gameObject.transform.Find("stove/Price/Rate/Label").gameObject.SetActive(false );
		gameObject.transform.Find("stove/Price/Label").gameObject.SetActive(false );
		gameObject.transform.Find("stove/Price/Cash").gameObject.SetActive(false );
		gameObject.transform.Find("stove/Price/Coin").gameObject.SetActive(false );
		gameObject.transform.Find("stove/Price/Power").gameObject.SetActive(false );
		
		
	} 
	
	private static Dictionary <String,Int32 > fe;
	private bool canEnchance = true ;
	private bool canEnchanceWithCash = true ;
	
	public void Enchance(GameObject o) {
		string objName = o.name ;
		int useCash = 0 ;
		// The button's name picks the mode: EnchanceCash sends useCash 1, and any other name sends
		// 0.
		if(objName == "EnchanceCash") {
			useCash = 1 ; 
		}
		
		if(!canEnchance ) {
			SwordmanTips.SimpleTip(gameObject,TextResource.Instance.Text("enchance.noresource"));
			return ;
		} 
		
		if(!canEnchanceWithCash && useCash == 1 ){
			SwordmanTips.ShowTips(gameObject,TextResource.Instance.Text("enchance.nocash"),SwordmanTips.Style.TwoButton,CallPayment);
			return ;
		}
		
		// Both buttons stay disabled until the delayed Refresh after the server reply re-enables
		// them.
		gameObject.transform.Find("stove/Action/Enchance").GetComponent<UIButton>().enabled = false; 
		gameObject.transform.Find("stove/Action/EnchanceCash").GetComponent<UIButton>().enabled = false;
		
		
		int postion = (int)_Gear.Postion ;
		TelsavanSocket.SimpleMessageWithCallBack(gameObject ,  SwordmanCommand.EnchanceGear  (postion,_Gear.Guid,useCash)    , Enchanced);
		ShowFx();
	} 
	
	private void CallPayment(){
		Payment.MakePayment(gameObject);
	}
	
	/// <summary>
	/// act is the server result. 1 raises the level by one. 0 drops it by two above level 6, by one
	/// above level 2, and leaves levels 0 to 2 unchanged, so level 8 falls to 6 and level 4 to 3.
	/// Any other reply leaves the level as it was.
	/// </summary>
	public void Enchanced(String act,Exception err){
		int enchance = StringUtils.GetIntValue(_Gear.Enhance) ;
		ShutdownFx();
		switch(act){
			case "1": 
					GameObject interacter = gameObject.transform.Find("stove/Interacter/Success").gameObject;
					interacter.SetActive(true);
					TweenScale ani = interacter.GetComponent<TweenScale>();
					ani.ResetToBeginning();
					ani.PlayForward();
					_Gear.Enhance = StringUtils.IncreaseIntValue(_Gear.Enhance , 1 ) ;
					break ;
			case "0" :
					GameObject failure = gameObject.transform.Find("stove/Interacter/Failure").gameObject;
					failure.SetActive(true);
					TweenScale _ani = failure.GetComponent<TweenScale>();
					_ani.ResetToBeginning();
					_ani.PlayForward();
					if(enchance>6){
						_Gear.Enhance = (enchance - 2).ToString();
					}
					else if (enchance > 2){
						_Gear.Enhance = (enchance - 1).ToString() ;	
					}
					break ;
			default: break ;	
		}
		_Gear.MakeUp();
		Swordman.Instance.SaveGear(_Gear);
		// Delayed so the success or failure animation plays before Refresh hides it.
		Invoke("Refresh",2.0f);
		
	} 
	public void ShowFx() {
		GameObject stoveIcon = gameObject.transform.Find("stove/Stove/Icon").gameObject;
		GameObject fx = UILoader.load("Fx/stove",stoveIcon);
		// Named FX so that ShutdownFx can find it and remove it.
		fx.name = "FX";
	} 
	
	
	public void ShutdownFx() {
		Transform stoveIcon = gameObject.transform.Find("stove/Stove/Icon/FX");
		if(stoveIcon != null){
			GameObject fx = stoveIcon.gameObject;
			DestroyImmediate(fx);
		}
	} 
	
	
	
	
	void Awake() {
		
	} 
	
	void Start () {
	}
	
	
	public int GetCoinPrice(){ 
		// Coin cost rises with gear level and enhance level; for example, level 10 at enhance 3
		// costs 60*30 + 3000 = 4800. Unlike the table lookups, this uses the enhance level without
		// clamping.
		return ((_Gear.Gearlv + 50) * 30 ) + (StringUtils.GetIntValue(_Gear.Enhance) * 1000);
	}
	
	public  void Close() {
		TweenScale ani = gameObject.transform.Find("stove").GetComponent<TweenScale>();
		ani.SetOnFinished(Exit);
		ani.PlayReverse();
	} 
	
	/// <summary>
	/// Hands over the gear after any enhancement changes, so the caller can update its copy.
	/// </summary>
	private void Exit() {
		if(_Callback != null ) {
			_Callback.Invoke(_Gear);
		}
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
		Destroy(gameObject);
	} 
	
		
}
