/*
 * Runs the new-player screen: choosing one of three characters, which sets the school, rolling a
 * random name, and registering with the server. Awake initializes the application and saves each
 * character's starting position and scale as three display slots. ChangeChar later rotates the
 * characters through those slots with tweens. StartToGame sends the name and school. JumpToMain is
 * then reached twice through socket completion callbacks: first it fetches player, resource, gear
 * and equipment info, then it reports role creation to the SDK and loads GameMaster.
 */
using UnityEngine;

public class RegisterNewPlayer : MonoBehaviour {

    private UILabel SchoolName;
    private UILabel SchoolDescription;
    private UILabel PlayerName;
    private GameObject Char1;
    private GameObject Char2;
    private GameObject Char3;
    private Vector3 Pos1;
    private Vector3 Pos2;
    private Vector3 Pos3;
    private Vector3 Scale1;
    private Vector3 Scale2;
    private Vector3 Scale3;
    /// <summary>
    /// This flag switches JumpToMain between its fetch phase and its scene-load phase.
    /// </summary>
    private bool prepareToJump = true;
    /// <summary>
    /// 999 is a multiple of 3, so step % 3 starts at 0, matching school 1. The remainder stays in 0
    /// to 2 for the first 999 net left presses.
    /// </summary>
    private int step = 999;
    private int _School = 1;

    private void Awake() {
        ApplicationInit.Init();
        ApplicationInit.uiRoot = this.gameObject;
        SchoolName = gameObject.transform.Find("ChoosePlayer/School/Label").GetComponent<UILabel>();
        SchoolDescription = gameObject.transform.Find("ChoosePlayer/Des/Label").GetComponent<UILabel>();
        PlayerName = gameObject.transform.Find("Input_Name/NewName").GetComponent<UILabel>();
        Char1 = gameObject.transform.Find("ChoosePlayer/char1").gameObject;
        Char2 = gameObject.transform.Find("ChoosePlayer/char2").gameObject;
        Char3 = gameObject.transform.Find("ChoosePlayer/char3").gameObject;
        // Slot 1 is the front slot and gets depth 80 in ChangeChar.
        Pos1 = Char1.transform.localPosition;
        Pos2 = Char2.transform.localPosition;
        Pos3 = Char3.transform.localPosition;
        Scale1 = Char1.transform.localScale;
        Scale2 = Char2.transform.localScale;
        Scale3 = Char3.transform.localScale;
    }

    // Use this for initialization
    void Start () {
        RandomPlayerName();
        RefreshDescription();
    }

    public void StartToGame() {
		TelsavanSocket socket = TelsavanSocket.MakeSocketMessageBox(this.gameObject);
	    // JumpToMain runs when the update reply finishes.
	    socket.AddOnFinished(JumpToMain);
        socket.SendMessage(SwordmanCommand.UpdatePlayerInfo(PlayerName.text,_School));
        // Local name and school are set right after sending, without waiting for the reply.
        Swordman.Instance.ScreemName = PlayerName.text;
        Swordman.Instance.School = _School.ToString();
    }

    public void JumpToMain() {
        if (this.prepareToJump) {
            TelsavanSocket socket = TelsavanSocket.MakeSocketMessageBox(this.gameObject);
            socket.AddMessage(SwordmanCommand.GetPlayerInfo());
            socket.AddMessage(SwordmanCommand.GetResouceInfo());
            socket.AddMessage(SwordmanCommand.GetGearsInfo());
            socket.AddMessage(SwordmanCommand.GetEquipmentInfo());
            // It registers itself again; with the flag cleared below, that second call loads the
            // scene.
            socket.AddOnFinished(JumpToMain);
            socket.SendMessages();
            this.prepareToJump = false;
        } else {
            Server server = ServerDao.getServer(Global.LAST_SERVER);
            // int.Parse throws if Lv, Coin or Vip is not numeric text.
            LJSDK.Instance.setExtData("createRole",Swordman.Instance.Uid,Swordman.Instance.ScreemName,int.Parse(Swordman.Instance.Lv),server.id,server.name,int.Parse(Swordman.Instance.Coin),int.Parse(Swordman.Instance.Vip),Swordman.Instance.Guild);
	       ScenceLoading.Loading(this.gameObject, "GameMaster");
	    }
	}

    public void RandomPlayerName() {
        PlayerName.text = NameUtils.GetName();
    }

    public void ChangeChar(GameObject go) {
        // Any button not named "Right" steps left.
        if (go.name == "Right") {
            step++;
        } else {
            step--;
        }
        // From 999, one Right gives 1000 % 3 = 1, bringing char3 to the front with school 3. One
        // Left gives 998 % 3 = 2, bringing char2 forward with school 2.
        int currentStep = step % 3;
        switch (currentStep) {
            case 1:
                // Depth 80 draws the front character above the two side ones at 40.
                GoChange(Char1, Pos2, Scale2, 40);
                GoChange(Char2, Pos3, Scale3, 40);
                GoChange(Char3, Pos1, Scale1, 80);
                _School = 3;
                break;
            case 2:
                GoChange(Char1, Pos3, Scale3, 40);
                GoChange(Char2, Pos1, Scale1, 80);
                GoChange(Char3, Pos2, Scale2, 40);
                _School = 2;
                break;
            case 0:
                GoChange(Char1, Pos1, Scale1, 80);
                GoChange(Char2, Pos2, Scale2, 40);
                GoChange(Char3, Pos3, Scale3, 40);
                _School = 1;
                break;
            default:
                break;
        }
        RefreshDescription();
    }

    private void RefreshDescription() {
        SchoolName.text = GameUtils.GetSchoolName(_School);
        SchoolDescription.text = TextResource.Instance.Text("school.des." + _School);
    }

    /// <summary>
    /// Each tween starts from the current transform, so switching mid-animation continues from
    /// where the character is.
    /// </summary>
    public void GoChange(GameObject chars, Vector3 pos, Vector3 scale, int depth) {
        chars.GetComponent<UIWidget>().depth = depth;
        TweenPosition tp = chars.GetComponent<TweenPosition>();
        tp.from = chars.transform.localPosition;
        tp.to = pos;
        // Resetting before PlayForward replays the tween with the new endpoints on every switch.
        tp.ResetToBeginning();
        tp.PlayForward();
        TweenScale ts = chars.GetComponent<TweenScale>();
        ts.from = chars.transform.localScale;
        ts.to = scale;
        ts.ResetToBeginning();
        ts.PlayForward();
    }

	// Update is called once per frame
	void Update () {
	}
}
