/*
 * Player status panel. Awake caches the labels and the experience slider under "frame" once.
 * RefreshDashBoard fills them from the Swordman.Instance singleton, and Start does a first refresh
 * and sets the avatar. Awake must run before any refresh, because every setter writes into those
 * cached references. The experience bar shows progress within the current level only, using
 * GameUtils.exp as thresholds indexed by level.
 */
using XFramework;
using UnityEngine;
public class DashBoard : MonoBehaviour {

	private UILabel name,level,soul,root,coin,cash,power,map;
	private UI2DSprite avator;
	private UISlider _ExpProcess;
	private UILabel _ExpProcessLabel;
	private UILabel vip;
	void Awake () {
		// Paths are relative to this object, and Transform.Find returns null for a missing child,
		// so a renamed prefab node makes GetComponent throw here.
		name = transform.Find ("frame/name").GetComponent<UILabel> ();
		level = transform.Find ("frame/level").GetComponent<UILabel> ();
		soul = transform.Find ("frame/soul").GetComponent<UILabel> ();
		root = transform.Find ("frame/root").GetComponent<UILabel> ();
		coin = transform.Find ("frame/coin/Label").GetComponent<UILabel> ();
		cash = transform.Find ("frame/cash/Label").GetComponent<UILabel> ();
		power = transform.Find ("frame/skill/power").GetComponent<UILabel> ();
		vip = transform.Find ("frame/vip").GetComponent<UILabel> ();
		map = transform.Find ("frame/mapInfo").GetComponent<UILabel> ();
		_ExpProcess = transform.Find ("frame/expProcess").GetComponent<UISlider>();
		_ExpProcessLabel = transform.Find ("frame/expProcess/Label").GetComponent<UILabel>();
	}

	private void SetupLevel(int lv)
	{
		level.text = "等级:" + lv;
	}

	private void SetupSoul(int slv)
	{
		soul.text = "境界:" + TextResource.Instance.Text ("soul.text."+slv);
	}

	private void SetupRoot(int r)
	{
		// ChineseNumber is indexed directly by the root value, so r must lie within that array's
		// bounds.
		root.text = "转生:" + GameUtils.ChineseNumber[r] + "转";
	}
	private void SetupMapName(int mapid)
	{
		Stage stage = StageDao.GetStage (mapid);
		map.text = "地图:" + stage.name;
	}
	public void RefreshDashBoard()
	{
		SetupLevel (Swordman.Instance.GetLevel ());
		SetupRoot (StringUtils.GetIntValue (Swordman.Instance.Root));
		SetupSoul (StringUtils.GetIntValue (Swordman.Instance.Soul));
		SetupMapName (Swordman.Instance.MapID);

		// With Global.DEV set, the name label shows the screen name, then "@", then the uid.
		if (Global.DEV) {
			name.text = Swordman.Instance.ScreemName+"@"+Swordman.Instance.Uid;
		} else {
			name.text = Swordman.Instance.ScreemName;
		}
		
		power.text = Swordman.Instance.Power;
		cash.text = Swordman.Instance.Cash;
		coin.text = Swordman.Instance.Coin;
		vip.text = "VIP "+Swordman.Instance.GetVIP();

		int lv = Swordman.Instance.GetLevel ();
		// lv must be at least 1 for the lower index. Example: with exp[lv-1]=1000, exp[lv]=3000
		// and Exp=1500, total is 2000, progress is 500 and the slider gets 0.25.
		long totalLevelRequired = GameUtils.exp [lv] - GameUtils.exp [lv - 1];

		long currLevelExp = StringUtils.GetLongValue(Swordman.Instance.Exp) - GameUtils.exp [lv - 1];
		// Multiplying by 1f forces float division, since long division would give 0 until the
		// level is complete.
		_ExpProcess.value = (1f*currLevelExp)/totalLevelRequired;
		// Past 100000 both numbers are shown in thousands, truncated: 125500 of 250000 reads
		// "125k/250k".
		if (totalLevelRequired > 100000) {
			_ExpProcessLabel.text = currLevelExp/1000+"k/"+ totalLevelRequired/1000 +"k";
		} else {
			_ExpProcessLabel.text = currLevelExp+"/"+ totalLevelRequired;
		}
	}

	public void CallPlayerInfo()
	{
		PlayerInfo.CallPlayerInfo (gameObject);
	}

	public void CallMapSelector()
	{
		UILoader.load ("Prefab/MapSelector", NGUITools.GetRoot (gameObject));
	}

	public void CallPayment()
	{
		Payment.MakePayment (gameObject);
	}

	// Use this for initialization
	void Start () {
		RefreshDashBoard ();
		// The avatar is set here, not in RefreshDashBoard, so later refreshes leave it unchanged.
		transform.Find ("frame/avator").GetComponent<UI2DSprite> ().nextSprite = SpriteUtil.GetSprite("character/head_"+Swordman.Instance.School);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
