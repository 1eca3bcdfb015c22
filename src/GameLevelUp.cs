/*
 * Level-up popup. ShowGameLevelUp reports the level change through LJSDK, loads the prefab under
 * the UI root and calls Init. Init plays the scale-in tween and schedules Close after 2.5 seconds.
 * Setup runs when that tween finishes and compares stats computed for the old and new level. Close
 * fades the panel and destroys it, and from and to must be set by Init before Setup reads them.
 */
using UnityEngine;

public class GameLevelUp : MonoBehaviour {
	int from,to;
	
	
	public static GameLevelUp ShowGameLevelUp(int from,int to, GameObject parent)
	{

		Server server = ServerDao.getServer (Global.LAST_SERVER);
		// Lv, Coin and Vip are read with int.Parse, which throws on a non-numeric string, and
		// server must be found for its id and name.
		LJSDK.Instance.setExtData ("levelUp", Swordman.Instance.Uid, Swordman.Instance.ScreemName, int.Parse(Swordman.Instance.Lv), server.id, server.name, int.Parse(Swordman.Instance.Coin),int.Parse(Swordman.Instance.Vip),Swordman.Instance.Guild);

		GameObject replaceParent = NGUITools.GetRoot (parent);
		GameObject obj = UILoader.load ("Prefab/GameLevelUp",replaceParent);
		GameLevelUp gameLevelUp = obj.GetComponent<GameLevelUp> ();
		gameLevelUp.Init (from, to);
		return gameLevelUp;
	}

	public void Init(int from,int to)
	{
		this.from = from;
		this.to = to;

		TweenScale scaler = transform.Find ("Info").GetComponent<TweenScale> ();
		scaler.ResetToBeginning ();
		// Setup is only the finish callback, so the stat labels stay unfilled until the scale-in
		// completes.
		scaler.SetOnFinished (Setup);
		scaler.PlayForward ();

		// Close is timed on its own, apart from the scale tween, so a tween longer than 2.5 s
		// would start the fade before Setup has run.
		Invoke ("Close", 2.5f);

	}

	public void Close()
	{
		TweenAlpha fader = transform.Find ("Info").GetComponent<TweenAlpha> ();
		fader.ResetToBeginning ();
		fader.SetOnFinished (Exit);
		fader.PlayForward ();
	}

	void Exit()
	{
		Destroy (gameObject);
	}
	public void Setup () {
	
		// These two Character objects only get a level and a school before InitBasePower, and they
		// exist just to supply the from and to figures.
		Character cfrom = new Character ();
		Character cto = new Character ();
		int school = StringUtils.GetIntValue (Swordman.Instance.School);
		cfrom.Lv = from.ToString ();
		cto.Lv = to.ToString();
		cfrom.School = school;
		cto.School = school;
		cfrom.InitBasePower ();
		cto.InitBasePower();

		transform.Find ("Info/lv_from").GetComponent<UILabel> ().text = TextResource.Instance.FormatedText("gamemaster.levelup",from.ToString());
		transform.Find ("Info/lv_from/to").GetComponent<UILabel> ().text = to.ToString();

		transform.Find ("Info/atk/from").GetComponent<UILabel> ().text = cfrom.Atk;
		transform.Find ("Info/atk/to").GetComponent<UILabel> ().text = cto.Atk;


		transform.Find ("Info/HP/from").GetComponent<UILabel> ().text = cfrom.Hp;
		transform.Find ("Info/HP/to").GetComponent<UILabel> ().text =cto.Hp;

		transform.Find ("Info/speed/from").GetComponent<UILabel> ().text = cfrom.Speed;
		transform.Find ("Info/speed/to").GetComponent<UILabel> ().text =cto.Speed;

		transform.Find ("Info/skill/from").GetComponent<UILabel> ().text = cfrom.Skill;
		transform.Find ("Info/skill/to").GetComponent<UILabel> ().text = cto.Skill;

		transform.Find ("Info/sta/from").GetComponent<UILabel> ().text = cfrom.Stamina;
		transform.Find ("Info/sta/to").GetComponent<UILabel> ().text = cto.Stamina;

		transform.Find ("Info/def/from").GetComponent<UILabel> ().text = cfrom.Def;
		transform.Find ("Info/def/to").GetComponent<UILabel> ().text = cto.Def;

		// Every skill learned at a level passed, from + 1 up to to, is named; the icon is the
		// last one's.
		Skill skill = null;
		string names = "";
		// Example: from 9 to 12 checks levels 10, 11 and 12. If 10 and 12 give skills A and B, the
		// label lists A、B and the icon is B's.
		for (int lv = from + 1; lv <= to; lv++) {
			Skill learned = SkillDao.GetSkillByLvAndSchool (lv, school);
			if (learned != null) {
				skill = learned;
				names += (names.Length > 0 ? "、" : "") + learned.name;
			}
		}
		if (skill == null) {
			// If from is not below to, the loop never runs and the Skills group stays hidden.
			transform.Find ("Info/Skills").gameObject.SetActive(false);
		} else {
			transform.Find ("Info/Skills/Skill_Icon").GetComponent<UI2DSprite> ().nextSprite = SpriteUtil.GetSprite ("skill_icon/" + skill.icon);
			transform.Find ("Info/Skills/Skill_Icon/Label").GetComponent<UILabel> ().text = "习得新技能"+names;
		}
	}

	// Use this for initialization
	void Awake () {
	}
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
