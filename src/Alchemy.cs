/*
 * Drives the alchemy popup. The player picks one of three recipe tiers, the tier's coin, power,
 * cash, level and material needs are checked against the player, and a timed or cash-paid brew
 * runs through server requests. CallAlchemy instantiates the prefab and calls load, which caches
 * the UI parts, reads the recipes from config, restores the last tier and brew state, and starts a
 * once-per-second checkCooldown. The brew state lives in PlayerPrefs under
 * userinfo.alchemy.timestamp: a negative value (stored as -1) means idle, 0 or a time not later
 * than the server clock means ready to collect, and a later time means brewing. Server replies
 * arrive in the static result field, which the reply callbacks read and then set back to null.
 */
using UnityEngine;

public class Alchemy : MonoBehaviour {
	
	/// <summary>
	/// Recipe config parsed in load, keyed by the tier number as a string; each entry has a
	/// "material" array of [itemId, required count] pairs.
	/// </summary>
	private TelsavanJson _json;
	private UIButton _lvButton1, _lvButton2, _lvButton3;
	private UIProgressBar _expProgressBar;
	private UILabel _expLv, _expValue;
	private Color _orange = new Color(1.0f, 0.6f, 0.0f);
	private UILabel _cooldown, _coinNeed, _cashNeed, _powerNeed;
	/// <summary>
	/// Selected tier, 1 to 3, used to index the cost tables and pick the recipe. It starts at 1, so
	/// a tier rejected while loading still leaves valid indexes.
	/// </summary>
	private int _lastLv = 1;
	private Transform[] _material = new Transform[3];
	private UILabel _buttonLabel;
	/// <summary>
	/// Set by selectLv, false when any of the tier's three materials is short. doAlchemy and
	/// doAlchemyUseCash read it instead of recounting, so it reflects the last selectLv call.
	/// </summary>
	private bool _hasmaterial = true;
	private UI2DSprite _icon;
	/// <summary>
	/// Alchemy level cached by updateExp; getTimeCost shortens brews by it.
	/// </summary>
	private int _lv;

	/// <summary>
	/// Latest server reply for this screen. The callbacks read it and reset it to null once
	/// handled; nothing in this class assigns a reply to it.
	/// </summary>
	public static volatile TelsavanJson result = null;
	
	/// <summary>
	/// Tables indexed by tier 1 to 3, with index 0 unused. _lvLimit is the alchemy level a tier
	/// needs (tier 2 needs 10, tier 3 needs 20), and _timeCost is the base brew time in seconds.
	/// </summary>
	private static readonly int[] _lvLimit = { 0, 0, 10, 20};
	private static readonly int[] _coinCost = { 0, 2000, 5000, 10000};
	private static readonly int[] _cashCost = { 0, 100, 200, 400};
	private static readonly int[] _timeCost = { 0, 3600, 7200, 14400};
	private static readonly int[] _powerCost = { 0, 20, 50, 100 };
	private static readonly int[] _expGet = { 0, 50, 100, 200 };
	/// <summary>
	/// Cumulative exp at which each level starts, with the index equal to the level. There are 31
	/// entries, so level 30 is the top; level 3 spans 630 up to 1360.
	/// </summary>
	private static readonly int[] _lvExp = {
				 0, 100, 270, 630, 1360, 2700, 4950, 8470, 13680, 21060, 
				 31150, 44550, 61920, 83980, 111510, 145350, 186400, 235620, 294030, 362710,
				 442800, 535500, 642070, 763830, 902160, 1058500, 1234350, 1431270, 1650880, 1894860,
				 2164950
				};

	// Use this for initialization
	void Start () {
		ApplicationInit.Init ();
	}

	// set cur material level
	public void setLv(GameObject go) {
		// Button handler. The clicked GameObject's name ("Lv1", "Lv2", "Lv3") picks the tier, and
		// any other name falls to tier 1.
		selectLv (go.name);
	}

	// select material level
	private void selectLv(string name) {
		
		// A tier is checked against the alchemy level, as doAlchemy does, before any button is
		// whitened, so a rejected tier leaves the last one highlighted with its materials.
		int tier = name == "Lv3" ? 3 : name == "Lv2" ? 2 : 1;
		if (StringUtils.IsLessThenIntValue (Swordman.Instance.AlchemyLv, _lvLimit [tier])) {
			TelsavanToast.MakeToast("需要炼丹等级达到" + _lvLimit [tier] + "级", this.gameObject);
			return;
		}
		_lvButton1.defaultColor = Color.white;
		_lvButton2.defaultColor = Color.white;
		_lvButton3.defaultColor = Color.white;

		switch(name) {
		case "Lv2":
			_lastLv = 2;
			_lvButton2.defaultColor = _orange;
			_icon.sprite2D = SpriteUtil.GetSprite("swordman/alchemy2");
			break;
		case "Lv3":
			_lastLv = 3;
			_lvButton3.defaultColor = _orange;
			_icon.sprite2D = SpriteUtil.GetSprite("swordman/alchemy3");
			break;
		default:
			_lastLv = 1;
			_lvButton1.defaultColor = _orange;
			_icon.sprite2D = SpriteUtil.GetSprite("swordman/alchemy1");
			break;
		}

		// Recomputed from scratch for the chosen tier; the loop below clears it if any material is
		// short.
		_hasmaterial = true;
		//format meterial
		LitJson.JsonData data = _json.GetJsonData (_lastLv.ToString ());
		for (int i=0; i<3; i++) {
			// Owned count comes from the player's jewellery store and is shown against the
			// recipe's need. For example, 3 owned of 5 needed shows "3/5" in red.
			int itemId = (int)data["material"][i][0];
			GearTemplate gt = GearDao.GetGearTemplateByID(itemId);
			Gear viewtemp = gt.ToGear();
			_material[i].Find("Icon").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/"+viewtemp.Icon);
			_material[i].Find("Name").GetComponent<UILabel>().text = viewtemp.GearName;
			_material[i].Find("Border").GetComponent<UISprite>().spriteName = viewtemp.GearClass.ToString().ToLower();
			_material[i].Find ("Count").gameObject.SetActive(true);
			int itemCount = Swordman.Instance.GetJewelleryVolume(itemId.ToString());
			_material[i].Find ("Count").GetComponent<UILabel>().text = itemCount + "/" + data["material"][i][1];
			if(itemCount < (int)data["material"][i][1]) {
				_hasmaterial = false;
				_material[i].Find ("Count").GetComponent<UILabel>().color = Color.red;
			} else {
				_material[i].Find ("Count").GetComponent<UILabel>().color = Color.white;
			}
		}
		
		// update money
		_coinNeed.text = _coinCost [_lastLv].ToString ();
		// Each cost turns red when the player holds less than it, otherwise dark blue for coin and
		// power and white for cash.
		if (StringUtils.IsLessThenIntValue (Swordman.Instance.Coin, _coinCost [_lastLv])) {
			_coinNeed.color = Color.red;
		} else {
			_coinNeed.color = new Color (0.07f, 0.098f, 0.235f);
		}
		
		// update power
		_powerNeed.text = _powerCost [_lastLv].ToString ();
		if (StringUtils.IsLessThenIntValue (Swordman.Instance.Power, _powerCost [_lastLv])) {
			_powerNeed.color = Color.red;
		} else {
			_powerNeed.color = new Color (0.07f, 0.098f, 0.235f);
		}
		
		// update cash
		_cashNeed.text = _cashCost [_lastLv].ToString ();
		if (StringUtils.IsLessThenIntValue (Swordman.Instance.Cash, _cashCost [_lastLv])) {
			_cashNeed.color = Color.red;
		} else {
			_cashNeed.color = Color.white;
		}
	}

	/**
	 * update status display when enter
	 */
	private void updateStatus() {
		
		// Runs either as the reply callback of the status request sent by load, or directly from
		// the stored value. A reply whose "s" is other than 1 has its "ret" mapped to a timestamp:
		// 0 is ready, 3 takes the end time "t", and anything else is idle. That timestamp is then
		// stored. A reply without "s", or with s equal to 1, leaves timestamp at 0 and stores
		// nothing, so the collect label shows.
		int timestamp = 0;
		if (result != null) {
			if (result.IsKeyExist ("s") && result.GetIntValue ("s") != 1) {
				
				switch(result.GetIntValue("ret")) {
				case 0:
					timestamp = 0;
					break;
				case 3:
					timestamp = result.GetIntValue ("t");
					break;
				case 2:
					timestamp = -1;
					TelsavanToast.MakeToast("系统异常", this.gameObject);
					break;
				default:
					timestamp = -1;
					break;
				}

				PlayerPrefs.SetInt ("userinfo.alchemy.timestamp", timestamp);
				PlayerPrefs.Save ();
				result = null;
			}
		} else {
			// PlayerPrefs.GetInt gives 0 for an absent key, and 0 displays as ready to collect.
			timestamp = PlayerPrefs.GetInt ("userinfo.alchemy.timestamp");
		}

		if (timestamp < 0) {
			_cooldown.gameObject.SetActive (false);
			_buttonLabel.text = "开始炼丹";
		} else if(timestamp == 0 || timestamp <= Global.getServerTimestamp()) {
			_cooldown.gameObject.SetActive (false);
			_buttonLabel.text = "领取丹药";
		} else {
			_buttonLabel.text = "炼丹中";
		}
	}

	/// <summary>
	/// Main action button, branching on the stored timestamp. Idle (-1) starts a timed brew after
	/// the checks and a confirm dialog. Ready (0 or past the server clock) asks the server to hand
	/// out the product, which getProduct handles. Brewing only shows a toast.
	/// </summary>
	public void doAlchemy() {
		int timestamp = PlayerPrefs.GetInt ("userinfo.alchemy.timestamp");
		
		if (timestamp == -1) {
			
			if (StringUtils.IsLessThenIntValue (Swordman.Instance.Coin, _coinCost [_lastLv])) {
				TelsavanToast.MakeToast ("您的铜币不足！", this.gameObject);
				return;
			} else if (StringUtils.IsLessThenIntValue (Swordman.Instance.Power, _powerCost [_lastLv])) {
				TelsavanToast.MakeToast ("您的真气不足！", this.gameObject);
				return;
			} else if (StringUtils.IsLessThenIntValue (Swordman.Instance.AlchemyLv, _lvLimit [_lastLv])) {
				TelsavanToast.MakeToast ("您的炼丹等级不足！", this.gameObject);
				return;
			} else if(!_hasmaterial) {
				TelsavanToast.MakeToast ("炼丹所需的材料不足！", this.gameObject);
				return;
			}

			// Duration in seconds is split into h:mm:ss for the dialog. Tier 1 at level 5 is 3600
			// - 150 = 3450 s, so hour 0, min 3450/60 = 57, sec 3450%60 = 30, shown as 0:57:30.
			timestamp = getTimeCost(_lastLv.ToString ());
			int hour = timestamp / 3600;
			int min = (timestamp - hour * 3600) / 60;
			int sec = timestamp % 60;

			new UITips(this.gameObject).show("提示", string.Format("是否确定开始炼丹?预计需要{0:d1}:{1:d2}:{2:d2}成丹！", hour, min, sec),
			                                 startAlchemy);
		} else if(timestamp == 0 || timestamp <= Global.getServerTimestamp()) {
			TelsavanSocket.SendSingleMessage(this.gameObject, 
			                              UserCommand.alchemyStatus(1),
			                              getProduct);
		} else {
			TelsavanToast.MakeToast ("丹药正在炼制中请稍后再来领取！", this.gameObject);
		}
	}

	/**
	 * start alchemy
	 */
	private void startAlchemy() {
		// The reply is handled by doAlchemyResult once it arrives.
		TelsavanSocket.SendSingleMessage (this.gameObject, UserCommand.alchemy (_lastLv), doAlchemyResult);
	}

	/**
	 * do alchemy use cash
	 */
	public void doAlchemyUseCash() {
		
		// Same checks as doAlchemy plus a cash check; the cash path still charges coin and power.
		if (StringUtils.IsLessThenIntValue (Swordman.Instance.Coin, _coinCost [_lastLv])) {
			TelsavanToast.MakeToast ("您的铜币不足！", this.gameObject);
			return;
		} else if (StringUtils.IsLessThenIntValue (Swordman.Instance.Power, _powerCost [_lastLv])) {
			TelsavanToast.MakeToast ("您的真气不足！", this.gameObject);
			return;
		} else if (StringUtils.IsLessThenIntValue (Swordman.Instance.AlchemyLv, _lvLimit [_lastLv])) {
			TelsavanToast.MakeToast ("您的炼丹等级不足！", this.gameObject);
			return;
		} else if (StringUtils.IsLessThenIntValue (Swordman.Instance.Cash, _cashCost [_lastLv])) {
			TelsavanToast.MakeToast ("您的宝玉不足！", this.gameObject);
			return;
		} else if (!_hasmaterial) {
			TelsavanToast.MakeToast ("炼丹所需的材料不足！", this.gameObject);
			return;
		}
		
		new UITips (this.gameObject).show ("提示", string.Format ("是否确定开始宝玉炼丹?需要{0}宝玉！", _cashCost [_lastLv].ToString ()),
		                                  startAlchemyUseCash);
		
	}

	/**
	 * start alchemy use cash
	 */
	private void startAlchemyUseCash() {
		// The reply is handled by doAlchemyUseCashResult.
		TelsavanSocket.SendSingleMessage (this.gameObject, UserCommand.alchemyUseCash (_lastLv), doAlchemyUseCashResult);
	}

	/**
	 * get product when alchemy complate
	 */
	private void getProduct() {
		// Reply to alchemyStatus(1). "i" is the product id and "c" its count; id 200 raises
		// Meridians, 201 raises Transmigration, and any other id is added as jewellery.
		if (result != null && result.IsKeyExist ("ret") && 
		    result.GetIntValue ("ret") == 0) {
			
			// update item
			switch (result.GetIntValue ("i")) {
			case 200:
				Swordman.Instance.Meridians = StringUtils.IncreaseIntValue (Swordman.Instance.Meridians, 
				                                                            result.GetIntValue ("c"));
				break;
			case 201:
				Swordman.Instance.Transmigration = 
					StringUtils.IncreaseIntValue (Swordman.Instance.Transmigration, result.GetIntValue ("c"));
				break;
			default:
				Swordman.Instance.AddJewellery (result.GetStringValue ("i"), result.GetIntValue ("c"));
				break;
			}

			// Looked up by the same product id to name it in the dialog.
			GearTemplate gt = GearDao.GetGearTemplateByID (result.GetIntValue ("i"));
			// reset timestamp and forget the last used material level
			PlayerPrefs.SetInt ("userinfo.alchemy.timestamp", -1);
			PlayerPrefs.DeleteKey ("userinfo.alchemy.lv");
			PlayerPrefs.Save ();
			new UITips (this.gameObject).show ("提示", string.Format ("炼丹完成，您获得了{0}枚{1}！", result.GetStringValue ("c"), gt.name));
			result = null;
			
		} else {
			result = null;
			TelsavanToast.MakeToast ("系统异常", this.gameObject);
		}
	}

	/**
	 *  callback of startAlchemy
	 */
	private void doAlchemyResult() {
		// Reply to startAlchemy. "t" is the brew's end time, later compared with
		// Global.getServerTimestamp; storing the tier lets load reselect it next time.
		if (result != null && result.IsKeyExist ("ret") && 
		    result.GetIntValue ("ret") == 0) {
			
			int timestamp = result.GetIntValue ("t");
			
			// update timestamp show last time use which level material
			PlayerPrefs.SetInt ("userinfo.alchemy.lv", _lastLv);
			PlayerPrefs.SetInt ("userinfo.alchemy.timestamp", timestamp);
			PlayerPrefs.Save ();

			// enable countdown
			checkCooldown ();

			// update character
			int type = result.GetIntValue ("type");
			// Coin, power and exp are charged by the tier the server reports in "type", while the
			// materials below are taken from the _lastLv recipe.
			Swordman.Instance.Coin = StringUtils.DecreaseIntValue (Swordman.Instance.Coin, _coinCost [type]);
			Swordman.Instance.Power = StringUtils.DecreaseIntValue (Swordman.Instance.Power, _powerCost [type]);
			Swordman.Instance.AlchemyExp = StringUtils.IncreaseIntValue (Swordman.Instance.AlchemyExp, _expGet [type]);
			GameMaster.BorcastGameMaster (GameMaster.MasterResponse.RefreshDashBoard);

			// update lv
			updateExp ();

			// Materials are deducted locally from the recipe, then selectLv redraws the counts and
			// red marks for the same tier.
			LitJson.JsonData md = _json.GetJsonData (_lastLv.ToString ());
			for (int i = 0; i < 3; i++) {
				int itemId = (int)md["material"][i][0];
				Swordman.Instance.CostJewellery (itemId.ToString (), (int)md["material"][i][1]);
			}

			selectLv ("Lv" + _lastLv);

			// The dialog quotes _cooldown.text, which the checkCooldown call above has just set
			// from the new end time.
			new UITips (this.gameObject).show ("提示", string.Format ("丹药开始炼制，请{0}后回来收取丹药！", _cooldown.text));
			result = null;
			
		} else {
			result = null;
			TelsavanToast.MakeToast ("系统异常", this.gameObject);
		}
	}

	/**
	 * callback of startAlchemyUseCash
	 */
	private void doAlchemyUseCashResult() {

		// A cash brew finishes at once: the product is credited here and the stored timestamp is
		// not changed.
		if (result != null && result.IsKeyExist ("ret") && 
		    result.GetIntValue ("ret") == 0) {
			
			// update item
			switch (result.GetIntValue ("i")) {
			case 200:
				Swordman.Instance.Meridians = StringUtils.IncreaseIntValue (Swordman.Instance.Meridians, 
				                                                            result.GetIntValue ("c"));
				break;
			case 201:
				Swordman.Instance.Transmigration = 
					StringUtils.IncreaseIntValue (Swordman.Instance.Transmigration, result.GetIntValue ("c"));
				break;
			default:
				Swordman.Instance.AddJewellery (result.GetStringValue ("i"), result.GetIntValue ("c"));
				break;
			}

			GearTemplate gt = GearDao.GetGearTemplateByID (result.GetIntValue ("i"));
			// update character
			int type = result.GetIntValue ("type");
			// Cash is deducted in addition to the coin and power that a timed brew charges.
			Swordman.Instance.Cash = StringUtils.DecreaseIntValue (Swordman.Instance.Cash, _cashCost [type]);
			Swordman.Instance.Coin = StringUtils.DecreaseIntValue (Swordman.Instance.Coin, _coinCost [type]);
			Swordman.Instance.Power = StringUtils.DecreaseIntValue (Swordman.Instance.Power, _powerCost [type]);
			Swordman.Instance.AlchemyExp = StringUtils.IncreaseIntValue (Swordman.Instance.AlchemyExp, _expGet [type]);
			GameMaster.BorcastGameMaster (GameMaster.MasterResponse.RefreshDashBoard);

			// update lv
			updateExp ();

			LitJson.JsonData md = _json.GetJsonData (_lastLv.ToString ());
			for (int i = 0; i < 3; i++) {
				int itemId = (int)md["material"][i][0];
				Swordman.Instance.CostJewellery (itemId.ToString (), (int)md["material"][i][1]);
			}

			selectLv ("Lv" + _lastLv);
			
			new UITips (this.gameObject).show ("提示", string.Format ("炼丹完成，您获得了{0}枚{1}！", result.GetStringValue ("c"), gt.name));
			result = null;
			
		} else {
			result = null;
			TelsavanToast.MakeToast ("系统异常", this.gameObject);
		}
	}
	
	/**
	 * check cooldown display
	 */
	private void checkCooldown() {
		// Called every second through InvokeRepeating from load, and directly after a brew starts.
		// Remaining seconds are shown as h:mm:ss; for example, 3725 s gives hour 1, min
		// (3725-3600)/60 = 2, sec 5, shown as 1:02:05.
		int timestamp = PlayerPrefs.GetInt ("userinfo.alchemy.timestamp");
		
		if (timestamp < 0) {
			_cooldown.gameObject.SetActive (false);
			_buttonLabel.text = "开始炼丹";
		} else if(timestamp == 0 || timestamp <= Global.getServerTimestamp()) {
			_cooldown.gameObject.SetActive (false);
			_buttonLabel.text = "领取丹药";
		} else {
			
			timestamp = timestamp - Global.getServerTimestamp();
			int hour = timestamp / 3600;
			int min = (timestamp - hour * 3600) / 60;
			int sec = timestamp % 60;

			_cooldown.gameObject.SetActive (true);
			_cooldown.text = string.Format ("{0:d1}:{1:d2}:{2:d2}", hour, min, sec);
			_buttonLabel.text = "炼丹中";
		}
	}
	
	/// <summary>
	/// Loads the prefab under the UI root of parent and runs load, which fills the UI fields every
	/// handler relies on.
	/// </summary>
	public static void CallAlchemy(GameObject parent) {

		GameObject root = NGUITools.GetRoot(parent);
		GameObject pop = UILoader.load ("Prefab/Alchemy", root);
		Alchemy alchemy = pop.GetComponent<Alchemy> ();
		alchemy.load();
	}
	
	void load() {
		TweenScale ts = this.gameObject.transform.Find("stove").GetComponent<TweenScale>();
		ts.ResetToBeginning();
		ts.PlayForward();
		
		_lvButton1 = this.gameObject.transform.Find ("stove/Lv1").GetComponent<UIButton> ();
		_lvButton2 = this.gameObject.transform.Find ("stove/Lv2").GetComponent<UIButton> ();
		_lvButton3 = this.gameObject.transform.Find ("stove/Lv3").GetComponent<UIButton> ();
		_expProgressBar = this.gameObject.transform.Find ("stove/Exp").GetComponent<UIProgressBar> ();
		_expLv = this.gameObject.transform.Find ("stove/Lv").GetComponent<UILabel> ();
		_expValue = this.gameObject.transform.Find ("stove/ExpValue").GetComponent<UILabel> ();
		_cooldown = this.gameObject.transform.Find ("stove/CoolDown").GetComponent<UILabel> ();
		_material [0] = this.gameObject.transform.Find ("stove/Material/Item1");
		_material [1] = this.gameObject.transform.Find ("stove/Material/Item2");
		_material [2] = this.gameObject.transform.Find ("stove/Material/Item3");
		_coinNeed = this.gameObject.transform.Find ("stove/Material/Coin/Label").GetComponent<UILabel> ();
		_cashNeed = this.gameObject.transform.Find ("stove/Material/Cash/Label").GetComponent<UILabel> ();
		_powerNeed = this.gameObject.transform.Find ("stove/Material/Power/Label").GetComponent<UILabel> ();
		_icon = this.gameObject.transform.Find ("stove/Icon").GetComponent<UI2DSprite> ();
		_buttonLabel = this.gameObject.transform.Find ("stove/Action/Enchance/Label").GetComponent<UILabel> ();
		_lvButton1.defaultColor = Color.white;
		_lvButton2.defaultColor = Color.white;
		_lvButton3.defaultColor = Color.white;
		
		// The config must be parsed before selectLv, which reads the recipe from _json.
		_json = new TelsavanJson (ConfigDao.getValue ("alchemy"));
		// The stored tier is the one the last timed brew used; getProduct deletes it, so after a
		// collection the popup opens on tier 1.
		if (PlayerPrefs.HasKey ("userinfo.alchemy.lv")) {
			selectLv ("Lv" + PlayerPrefs.GetInt ("userinfo.alchemy.lv"));
		} else {
			selectLv ("Lv1");
		}
		
		// update status when enter
		if (!PlayerPrefs.HasKey("userinfo.alchemy.timestamp")) {
			// if no such key request status from server
			TelsavanSocket.SendSingleMessage(this.gameObject, 
			                              UserCommand.alchemyStatus(0),
			                              updateStatus);
		} else {
			// else update status use local value
			updateStatus();
		}
		
		// update lv progress
		updateExp ();
		
		// check cooldown
		InvokeRepeating("checkCooldown", 1, 1);
	}
	
	/**
	 * update exp
	 */
	private void updateExp() {
		// The label pairs the current exp with the next level's threshold, for example "450/1360"
		// at level 3.
		_lv = int.Parse (Swordman.Instance.AlchemyLv);
		_expLv.text = string.Format ("Lv. {0}", _lv);
		_expValue.text = string.Format ("{0}/{1}", Swordman.Instance.AlchemyExp, getNextLvExp (_lv));
		int lvExp = getLvExp (_lv);
		// Fraction of the way through the current level: 450 exp at level 3 gives
		// (450-630)/(1360-630). A negative value means the stored exp is below the level's start.
		// The last level has no next one, so its bar is full.
		_expProgressBar.value = getNextLvExp (_lv) == lvExp ? 1f : (int.Parse (Swordman.Instance.AlchemyExp) - lvExp) * 1f / 
			(getNextLvExp (_lv) - lvExp);
	}
	
	/**
	 * close
	 */
	public void close() {
		// The countdown stops at once; the object is destroyed only when the reverse tween ends
		// and calls exit.
		TweenScale ts = this.gameObject.transform.Find ("stove").GetComponent<TweenScale> ();
		ts.SetOnFinished (exit);
		ts.PlayReverse ();
		
		// stop countdown
		CancelInvoke("checkCooldown");
	}
	
	/**
	 * can only close after tween scale finish
	 */
	private void exit() {
		// Broadcast before destroying, so the dashboard picks up the coin, power and exp changed
		// here.
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
		Destroy (this.gameObject);
	}



	/**
	 * get time cost by lv, reduced by 30 seconds per alchemy level
	 */
	private int getTimeCost(string lv) {
		// Any lv other than "2" or "3" uses tier 1's time. Each alchemy level cuts 30 s using _lv
		// from updateExp, so tier 2 at level 5 is 7200 - 150 = 7050 s.
		int time = 0;
		switch (lv) {
		case "2":
			time = _timeCost[2];
			break;
		case "3":
			time = _timeCost[3];
			break;
		default:
			time = _timeCost[1];
			break;
		}
		
		time -= _lv * 30;
		return time;
	}

	/**
	 * get lv by exp using binarySearch
	 */
	public static int getLv(string exp) {
		// The exp string is converted by StringUtils.GetIntValue and searched in the cumulative
		// table by GameUtils.binarySearch.
		return GameUtils.binarySearch (_lvExp, StringUtils.GetIntValue (exp));
	}
	
	/**
	 * get next lv exp
	 */
	public static int getNextLvExp(int lv) {
		lv++;
		// At the top level the next threshold is the same as the current one, and updateExp shows
		// the bar full.
		if(lv >= _lvExp.Length) {
			lv = _lvExp.Length - 1;
		}
		// For example, lv 3 gives 1360, and lv 30 gives 2164950, the same as getLvExp(30).
		return _lvExp [lv];
	}
	
	/**
	 * get exp by lv
	 */
	public static int getLvExp(int lv) {
		// Levels past 30 read the top threshold; lv 3 gives 630.
		if (lv >= _lvExp.Length) {
			lv = _lvExp.Length - 1;
		}
		return _lvExp [lv];
	}
}
