/*
 * Lists the gears for one equipment position, together with the gear worn there now. Load stores
 * the position, fills the current-gear area, then adds a row for each gear from GearFilter or
 * shows NoGear. Each row's action callback reruns LoadCurrentEquipment, which reuses the current
 * row and moves its previous gear back into the list. Close hides the list, runs the close
 * callback, and destroys the object once the height tween finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GearSelector : MonoBehaviour {
	private GameUtils.GearPostion _Pos;
	private Callback _callback;
	
	void Awake(){
	}
	
	private void LoadCurrentEquipment(){
		string equip = Swordman.Instance.GetEquip(this._Pos);
		//获取当前武器的位置
		GameObject gridObj = gameObject.transform.Find("GearList/CurrentGear").gameObject;
		if(!string.IsNullOrEmpty(equip)){
			
			Gear currentGear = Gear.RecoverFromCode(equip);
			gameObject.transform.Find("GearList/CurrentGear/Label").gameObject.SetActive(false);
			// The first call makes a new row. Later calls put the previously worn gear back in the
			// grid and show the new gear in the same row.
			GearListItem itemScript = gridObj.GetComponentInChildren<GearListItem>();
			if(null == itemScript){
				 itemScript = GearListItem.MakeGearListItem(currentGear,gridObj);
			}else{
					AddToGrid(itemScript.GetGearInfo());
					itemScript.SetupGear(currentGear);
			}
			// Hiding the equip and sell buttons keeps the worn gear from being equipped again or
			// sold.
			itemScript.IsCurrentEquipment(true);
			itemScript.isSaleAble(false);
			
		}else{
			gameObject.transform.Find("GearList/CurrentGear/Label").gameObject.SetActive(true);
		}
		
	}
	
	public void Load(GameUtils.GearPostion postion){
		this._Pos = postion;
		this.LoadCurrentEquipment();
		List<Gear> gears = Swordman.Instance.GearFilter(this._Pos);
		
		
		if(null == gears || gears.Count == 0){
			gameObject.transform.Find("GearList/gears/NoGear").gameObject.SetActive(true);
			return;
		}
		
		UIGrid grid = gameObject.transform.Find("GearList/gears/Grid").GetComponent<UIGrid>();
		int gears_count = gears.Count;
		
		for(int i =0; i < gears_count;i++){
			Gear gear = gears[i];
			GearListItem itemScript = GearListItem.MakeGearListItem(gear,grid.gameObject);
			itemScript.SetOnAction(new Callback(this.LoadCurrentEquipment));
			// Names are built so that higher gear power gives a lexically smaller ten-digit
			// prefix; power 500 gives "2147483147gs_gear_item".
			itemScript.gameObject.name = (int.MaxValue - gear.GetGearPower()) + "gs_gear_item";
			grid.Reposition();
		}
		
	}
	
	private void AddToGrid(Gear g){
		
		if(null == g){
			return;
		}
		UIGrid grid = gameObject.transform.Find("GearList/gears/Grid").GetComponent<UIGrid>();
		GearListItem itemScript = GearListItem.MakeGearListItem(g,grid.gameObject);
		itemScript.SetOnAction(new Callback(this.LoadCurrentEquipment));
		grid.Reposition();
	}
	
	public void ShowGears(){
		gameObject.transform.Find("GearList/gears").gameObject.SetActive(true);
	}
	
	
	
	
	void Start () {
		
	}
	
	public void SetOnClose(Callback callback){
		this._callback = callback;
	}
	
	public void Close(){
		gameObject.transform.Find("GearList/gears").gameObject.SetActive(false);
		TweenHeight th = gameObject.transform.Find("GearList").GetComponent<TweenHeight>();
		th.SetOnFinished(new EventDelegate.Callback(Exit));
		th.PlayReverse();
		if(this._callback != null){
			this._callback.Invoke();
		}
	}
	
	private void Exit(){
		Destroy(this.gameObject);
	}
	
}
