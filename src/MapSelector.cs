/*
 * Runs the map-selection popup. Start unlocks the stage-group tabs from the player's progress,
 * scales the ChangeMap panel in and shows the stage list when that tween ends. A tab press shrinks
 * the list background and destroys the old "maplist" clone. Shortly after, it grows the background
 * again and clones the hidden "t" template into a fresh list. Only stages whose cid is at most the
 * player's Step are listed, and Exit destroys the whole popup after the reverse scale tween.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MapSelector : MonoBehaviour
{

	/// <summary>
	/// Group whose stages ShowMapItems lists; Start leaves it on the highest unlocked group and a
	/// tab press overwrites it.
	/// </summary>
	private int _StageGroup = 1;

	private UIGrid _items;

	private GameObject Close;

	void Awake ()
	{
		
		Close = this.gameObject.transform.Find ("Close").gameObject;
		
	}


	// Use this for initialization
	void Start ()
	{
		
		InitStageGroupNav ();



		TweenScale tween = this.gameObject.transform.Find ("ChangeMap").GetComponent<TweenScale> ();
		
		tween.ResetToBeginning ();
		
		tween.SetOnFinished (ShowMapList);

		tween.PlayForward();
		
	}

	void InitStageGroupNav ()
	{

		// Tab n (2 to 4) unlocks when Step is strictly above StageGroup[2(n-1)], the same lower
		// bound StageDao.GetPveStageGroup uses for group n. Example: with StageGroup[2] = 20, a
		// Step of 21 unlocks pve2 and a Step of 20 does not.
		int i = StringUtils.GetIntValue(Swordman.Instance.Step);

		// Build the button.		
		this.gameObject.transform.Find ("ChangeMap/top/pve1/Label").GetComponent<UILabel> ().text
			= GameUtils.getInstance ().StageName [1];
		
		this.gameObject.transform.Find ("ChangeMap/top/pve1").GetComponent<UIButton> ().enabled = true;

		if (i > GameUtils.getInstance ().StageGroup [2]) {

			this.gameObject.transform.Find ("ChangeMap/top/pve2/Label").GetComponent<UILabel> ().text
					= GameUtils.getInstance ().StageName [2];
			
			this.gameObject.transform.Find ("ChangeMap/top/pve2").GetComponent<UIButton> ().enabled = true;
			
			// Later unlocked tabs overwrite this, so the highest unlocked group is the one listed
			// first.
			_StageGroup = 2;
			
		} else {
			
			this.gameObject.transform.Find ("ChangeMap/top/pve2/Label").GetComponent<UILabel> ().text
					= GameUtils.getInstance ().StageName [0];
			
			this.gameObject.transform.Find ("ChangeMap/top/pve2").GetComponent<UIButton> ().enabled = false;

			// Locked tabs show StageName[0], a disabled button and the scene_close sprite.
			this.gameObject.transform.Find ("ChangeMap/top/pve2").GetComponent<UISprite> ().spriteName = "scene_close";

		}
		
		if (i > GameUtils.getInstance().StageGroup[4]) {
			
			this.gameObject.transform.Find ("ChangeMap/top/pve3/Label").GetComponent<UILabel> ().text
					= GameUtils.getInstance ().StageName [3];
			
			this.gameObject.transform.Find ("ChangeMap/top/pve3").GetComponent<UIButton> ().enabled = true;
			
			_StageGroup = 3;
			
		} else {

			this.gameObject.transform.Find ("ChangeMap/top/pve3/Label").GetComponent<UILabel> ().text
					= GameUtils.getInstance ().StageName [0];
			
			this.gameObject.transform.Find ("ChangeMap/top/pve3").GetComponent<UIButton> ().enabled = false;
			
			this.gameObject.transform.Find ("ChangeMap/top/pve3").GetComponent<UISprite> ().spriteName = "scene_close";
			
		}
		
		if (i > GameUtils.getInstance().StageGroup[6]) {
			
			this.gameObject.transform.Find ("ChangeMap/top/pve4/Label").GetComponent<UILabel> ().text
					= GameUtils.getInstance ().StageName [4];
			
			this.gameObject.transform.Find ("ChangeMap/top/pve4").GetComponent<UIButton> ().enabled = true;
			
			_StageGroup = 4;
			
		} else {
			
			this.gameObject.transform.Find ("ChangeMap/top/pve4/Label").GetComponent<UILabel> ().text
					= GameUtils.getInstance ().StageName [0];
			
			this.gameObject.transform.Find ("ChangeMap/top/pve4").GetComponent<UIButton> ().enabled = false;
			
			this.gameObject.transform.Find ("ChangeMap/top/pve4").GetComponent<UISprite> ().spriteName = "scene_close";
			
		}

	}
	
	public void ChangeStageGroup (GameObject go)
	{
		
		string k = go.name;
		
		_StageGroup = StringUtils.GetIntValue (k.Replace ("pve", string.Empty));
		
		TweenHeight tween = this.gameObject.transform.Find ("ChangeMap/mapSelector/background")
			.GetComponent<TweenHeight> ();
		
		tween.SetOnFinished (CleanUp);
		
		tween.PlayReverse();
		
	}
	
	void CleanUp ()
	{
		
		GameObject go = this.gameObject.transform.Find ("ChangeMap/mapSelector/maplist").gameObject;
		
		Destroy (go);
		
		// The 0.1 s delay starts the rebuild after the old list, which Destroy removes at frame
		// end, is gone.
		Invoke ("ShowMapList", 0.1f);
		
	}

	void ShowMapList ()
	{

		// The first-open tip shows once; the flag is set right after showing it.
		if (!UserInfo.CheckPlayerLocalState(UserInfo.PlayerState.FRIST_TIME_SHOW_MAP_LIST))
		{

			SwordmanTips.SimpleTip(this.gameObject, TextResource.Instance.Text("Prefs.fristTimeMapList"));
			
			UserInfo.SetPlayerState(UserInfo.PlayerState.FRIST_TIME_SHOW_MAP_LIST , true);

		}

		TweenHeight tween = this.gameObject.transform.Find ("ChangeMap/mapSelector/background")
			.GetComponent<TweenHeight> ();
		
		tween.SetOnFinished (ShowMapItems);

		// Reset so the grow animation replays from its start after each tab switch, not only on
		// first open.
		tween.ResetToBeginning ();

		tween.PlayForward();
		
	}

	void ShowBossCoin ()
	{
		
		this.gameObject.transform.Find ("ChangeMap/mapSelector/BossCoin/bc").GetComponent<UILabel> ().text
			= Swordman.Instance.BossCoin;
		
	}

	public void TryBuyBossCoin ()
	{

		// Price depends on BuyBossCoinTimes; ConfirmBuyCoin recomputes it from the same count
		// before incrementing it, so the deducted amount matches.
		int price = GameUtils.getInstance ().GetBuyBossCoinPrice (Swordman.Instance.BuyBossCoinTimes);
		
		if (StringUtils.GetIntValue(Swordman.Instance.Cash) < price) {
			
			SwordmanTips.ShowTips (this.gameObject, TextResource.Instance.FormatedText ("generic.not.have.enough.cash",
			                                                                "购买5次挑战机会", price.ToString()),
					SwordmanTips.Style.TwoButton, CallPayment);
			
		} else {
			
			SwordmanTips.ShowTips (gameObject, TextResource.Instance.Text ("battle.buyBossCoinDetail"),
			                       SwordmanTips.Style.TwoButton, BuyCoin);
			
		}
		
	}
	
	void CallPayment ()
	{
		
		Payment.MakePayment (this.gameObject);
		
	}
	
	void BuyCoin ()
	{
		
		TelsavanSocket.SendSingleMessage (this.gameObject, SwordmanCommand.BuyBossCoin (), ConfirmBuyCoin);
		
	}
	
	void ConfirmBuyCoin (string rep, Exception err)
	{
		
		if (err != null) {
			
			SwordmanTips.SimpleTip (this.gameObject, TextResource.Instance.Text ("system.error"));
			
			
		} else {
			
			// A reply of "0" means success; any other value, or an error, shows the generic error
			// tip.
			int i = StringUtils.GetIntValue(rep);
			
			int price = GameUtils.getInstance ().GetBuyBossCoinPrice (Swordman.Instance.BuyBossCoinTimes);
			
			if (i == 0) {
				
				Swordman.Instance.BossCoin
					= StringUtils.IncreaseIntValue(Swordman.Instance.BossCoin,5);
				
				Swordman.Instance.Cash
					= StringUtils.IncreaseIntValue(Swordman.Instance.Cash, -price);

				Swordman.Instance.BuyBossCoinTimes += 1;
				
			} else {
				
				SwordmanTips.SimpleTip (this.gameObject, TextResource.Instance.Text ("system.error"));
				
			}
			
		}
		
		ShowBossCoin ();
		
	}

	void ShowMapItems()
	{

		ShowBossCoin ();

		int step = StringUtils.GetIntValue(Swordman.Instance.Step);
		
		List<Stage> list = StageDao.GetPveStageGroup (_StageGroup);
		
		// Clone the Prafab.
		GameObject go0 = this.gameObject.transform.Find ("ChangeMap/mapSelector/t").gameObject;
		
		// Each call makes a new copy of the hidden template "t". CleanUp destroyed the previous
		// one; on the first call from Start none exists yet.
		GameObject go = GameObject.Instantiate (go0) as GameObject;
		
		go.SetActive (true);
		
		// Named "maplist" so the Finds below, CleanUp and RefreshMapList reach it by path.
		go.name = "maplist";
		
		go.transform.parent = go0.transform.parent;
		
		go.transform.localScale = Vector3.one;
		
		// Instantiate
		
		UIGrid grid = this.gameObject.transform.Find ("ChangeMap/mapSelector/maplist/Grid").GetComponent<UIGrid> ();
		
		UIDragScrollView scroll = this.gameObject.transform.Find ("ChangeMap/mapSelector/maplist/ui").GetComponent<UIDragScrollView> ();
		
		for (int i = 0; i < list.Count; i++) {
			
			Stage stage = list [i];
			
			// Stages past the player's Step are skipped; GetPveStageGroup itself returns the whole
			// id range of the group.
			if (stage.cid > step)
				continue;

			GameObject item = UILoader.load ("Prefab/pveitem", grid.gameObject);

			item.GetComponent<PveMapItem> ().Setup (stage);
			
			item.AddComponent<UIDragScrollView> ().scrollView = scroll.scrollView;
			
			item.name = "Stage_" + stage.cid;
			
			grid.AddChild(item.transform);

		}

		Close.SetActive (true);

		grid.Reposition ();

		Invoke ("RefreshMapList", .1f);

	}

	void RefreshMapList()
	{
		
		UIProgressBar pro = this.gameObject.transform.Find ("ChangeMap/mapSelector/maplist/ui").GetComponent<UIProgressBar> ();

		// Sets the list's bar to 1, the end of its 0 to 1 range.
		pro.value = 1;

	}

	public void Exit()
	{
		
		TweenScale tween = this.gameObject.transform.Find ("ChangeMap")
			.GetComponent<TweenScale> ();
		
		tween.SetOnFinished (Closer);
		
		tween.PlayReverse ();
		
	}

	void Closer ()
	{

		Destroy (this.gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
