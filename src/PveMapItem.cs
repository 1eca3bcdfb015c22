/*
 * Drives one stage entry in a PvE map list. Awake caches the name, comment and background widgets,
 * so Setup must run after it to fill them from a Stage and record the map ID and boss ID. SetMap
 * makes this stage the current map and tells the server. ChallengeBoss and TrySweep first check
 * boss coins, then either queue a boss battle or open the sweep view. On success, each action
 * sends Exit upwards so a parent can close the list.
 */
using UnityEngine;

public class PveMapItem : MonoBehaviour {
    private int boss;
    private int mapid;

    private UILabel _StageName;
    private UILabel _Comment;
    private UI2DSprite _Bg;
    private Stage _Stage;

    public void SetMap() {
        Swordman.Instance.MapID = mapid;
        this.SendMessageUpwards("Exit", SendMessageOptions.DontRequireReceiver);
		TelsavanToast.MakeToast("关卡切换为："+this._StageName.text,this.gameObject);
        TelsavanSocket.SendMessageSilently(SwordmanCommand.ChangePveMap(mapid));
    }

    public void Setup(Stage s) {
        _Stage = s;
        Setup(s.name, s.icon, s.cid, s.comment);
        gameObject.transform.Find("Lv").GetComponent<UILabel>().text = TextResource.Instance.Text("mapitem.recommendedlv")+s.lv;
        gameObject.transform.Find("boss/Label").GetComponent<UILabel>().text = TextResource.Instance.Text("mapitem.boss");
        // Check Boss
        if (s.targetID > 0) {
            // When the stage has no positive target, boss keeps its earlier value, which is 0 on a
            // fresh item.
            boss = s.targetID;
        }
        // Check sweep
		if (StringUtils.GetIntValue (Swordman.Instance.Step) <= s.cid) {
			this.gameObject.transform.Find("Sweep").gameObject.SetActive(false);
		}
    }
    
    private void Setup(string name, string stagebg, int cid, string comment) {
        _StageName.text = name;
        // The background is picked by cid, so cid 7 loads "misc/stage/stage7".
        _Bg.nextSprite = SpriteUtil.GetSprite("misc/stage/stage" + cid);
        mapid = cid;
        _Comment.text = comment;
    }

    public void ChallengeBoss() {
		// With no coin, nothing is queued and Exit is not sent.
		if (StringUtils.GetIntValue (Swordman.Instance.BossCoin) < 1) {
			TelsavanToast.MakeToast(TextResource.Instance.Text("battle.noBossCoin"),this.gameObject);
			return;
		}
        Stage s = StageDao.GetStage(boss);
        if (s != null) {
            Swordman.Instance.AddNextBattle(boss);
			TelsavanToast.MakeToast(TextResource.Instance.Text("mapitem.addBoss")+s.name,this.gameObject);
			// The coin is deducted only after the boss stage was found and queued.
			Swordman.Instance.BossCoin = StringUtils.DecreaseIntValue(Swordman.Instance.BossCoin,1);
        }
        this.SendMessageUpwards("Exit", SendMessageOptions.DontRequireReceiver);
    }

    public void TrySweep() {
		int vipLvl = Swordman.Instance.GetVIP();
		// Below VIP 2, only a tip is shown and the list stays open.
		if(vipLvl < 2) {
			SwordmanTips.SimpleTip(this.gameObject,TextResource.Instance.Text("vip.sweep"));
		} else {
			if (StringUtils.GetIntValue (Swordman.Instance.BossCoin) < 1) {
				TelsavanToast.MakeToast(TextResource.Instance.Text("battle.noBossCoin"),this.gameObject);
			} else {			
				// This looks the target up from the stored Stage, not from the boss field.
				Stage s = StageDao.GetStage(_Stage.targetID);
				Sweep.ShowSweep(this.gameObject, s);
				this.SendMessageUpwards("Exit", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

    void Awake() {
        _StageName = gameObject.transform.Find("name").GetComponent<UILabel>();
        _Comment = gameObject.transform.Find("Comment").GetComponent<UILabel>();
        _Bg = gameObject.transform.Find("bg").GetComponent<UI2DSprite>();
    }

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {
	}
}
