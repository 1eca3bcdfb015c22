/*
 * Shows the player's profile panel with name, soul, rebirth, level, experience, VIP level and
 * character image. It also lets the player browse the perks of every VIP level and change the name
 * for 50 cash. Start opens the panel with a scale tween and fills it in InitPlayerInfoPanel once
 * the tween finishes. A name change goes from submit through a two-button dialog to the server.
 * ChangeName applies the result locally. Exit asks the dashboard to refresh and then destroys the
 * panel after the reverse tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PlayerInfo : MonoBehaviour
{
    /// <summary>
    /// The VIP level currently being browsed with Left and Right. It is not the player's own level,
    /// which is shown separately.
    /// </summary>
    private int vip;
    private int maxVIp = 5;
    public PlayerInfo()
    {

    }

    public static PlayerInfo CallPlayerInfo(GameObject parent)
    {
        GameObject ui_root = NGUITools.GetRoot(parent);
        GameObject playerInfo = UILoader.load("Prefab/PlayerInfo", ui_root);

        return playerInfo.GetComponent<PlayerInfo>();
    }

    private void LoadVipDetails()
    {
        this.gameObject.transform.Find("info/VIP/Info").GetComponent<UILabel>().text = TextResource.Instance.Text("vip.detail." + vip);
    }

    public void Action(GameObject o)
    {
        string role = o.name;
        //start button fx
        StartCoroutine("ButtonFx", o);

        switch (role)
        {
            case "Left":
                // Browsing stays between 0 and maxVIp. For example, 3 becomes 2, 1 becomes 0, and
                // 0 stays 0.
                vip = vip > 1 ? vip - 1 : 0;
                LoadVipDetails();
                break;
            case "Right":
                vip = vip < maxVIp ? vip + 1 : maxVIp;
                LoadVipDetails();
                break;
            case "ChangeName":
                break;
            default:
                break;
        }
    }

    IEnumerator ButtonFx(GameObject o)
    {
        Transform f = o.transform;
        Vector3 originalScale = f.localScale;
        // Eight steps enlarge the button from 1.02 to 1.16, then seven steps shrink it from 1.15
        // to 1.03. Each step waits 0.005 seconds, which in practice means about one frame.
        for (int i = 1; i < 9; i++)
        {
            float scale = 1 + 0.02F * i;
            f.localScale = new Vector3(scale, scale, scale);
            yield return new WaitForSeconds(0.005f);
        }

        for (int i = 0; i < 7; i++)
        {
            float scale = 1.15F - 0.02F * i;
            f.localScale = new Vector3(scale, scale, scale);
            yield return new WaitForSeconds(0.005f);
        }

        // Since the loops set fixed scales, this step restores the scale the button had before.
        f.localScale = originalScale;
    }

    // Use this for initialization
    private void Start()
    {
        TweenScale f = gameObject.transform.Find("info").GetComponent<TweenScale>();
        // The fields are filled only after the opening tween has finished.
        f.SetOnFinished(InitPlayerInfoPanel);
        f.PlayForward();
    }

    public void ShowSoulBuffer()
    {
        int s = Swordman.Instance.GetSoul();
        string c = string.Empty;
        if (s > 0)
        {
            // For a positive soul value, the tip shows its name and a bonus of 50 × LevelPower(s).
            // Otherwise a fixed text says there is no soul.
            c = TextResource.Instance.FormatedText("soul.des", TextResource.Instance.Text("soul.text." + s), (50 * GameUtils.LevelPower(s)).ToString());
        }
        else
        {
            c = TextResource.Instance.Text("soul.des.none");
        }
        SwordmanTips.SimpleTip(gameObject, c);
    }

    private void InitPlayerInfoPanel()
    {
        this.gameObject.transform.Find("info/BaseInfo/Name/Edit").GetComponent<UILabel>().text = Swordman.Instance.ScreemName;
        this.gameObject.transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value = Swordman.Instance.ScreemName;
        this.gameObject.transform.Find("info/BaseInfo/Soul/Label").GetComponent<UILabel>().text = TextResource.Instance.Text("soul.text." + Swordman.Instance.Soul);
        // The rebirth count is turned into a number word from GameUtils.ChineseNumber and given
        // the suffix "转".
        this.gameObject.transform.Find("info/BaseInfo/Root/Label").GetComponent<UILabel>().text = GameUtils.ChineseNumber[StringUtils.GetIntValue(Swordman.Instance.Root)] + "转";
        this.gameObject.transform.Find("info/BaseInfo/Lv/Label").GetComponent<UILabel>().text = "Lv. " + Swordman.Instance.GetLevel();
        string exp = Swordman.Instance.Exp;
        // For values of 10 or more, the first digit goes into its own label "frist" and the rest
        // into "all". For example, "12345" is split into "1" and "2345".
        if (StringUtils.GetIntValue(exp) < 10)
        {
            this.gameObject.transform.Find("info/BaseInfo/Exp/all").GetComponent<UILabel>().text = exp;
        }
        else
        {
            this.gameObject.transform.Find("info/BaseInfo/Exp/frist").GetComponent<UILabel>().text = exp.Substring(0, 1);
            this.gameObject.transform.Find("info/BaseInfo/Exp/all").GetComponent<UILabel>().text = exp.Substring(1, exp.Length - 1);
        }


        this.gameObject.transform.Find("info/VIP/Current/Label").GetComponent<UILabel>().text = Swordman.Instance.GetVIP().ToString();
        this.gameObject.transform.Find("info/Character").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("character/char" + Swordman.Instance.School);
        gameObject.transform.Find("info/Character").GetComponent<TweenScale>().PlayForward();
        // Browsing starts at the player's own VIP level.
        vip = Swordman.Instance.GetVIP();
        LoadVipDetails();
    }

    public void OnChangeNameSubmit()
    {
        this.gameObject.transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().RemoveFocus();
        // If the text is unchanged, nothing is charged or sent.
        if (Swordman.Instance.ScreemName == this.gameObject.transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value)
        {
            LoggerHelper.Log("Name Not Changed");
            return;
        }
        // With less than 50 cash, the dialog offers payment instead of the change. Otherwise it
        // asks for confirmation, and both dialogs undo the input on cancel.
        if (Swordman.Instance.GetCash() < 50)
        {
            SwordmanTips.ShowTips(gameObject, TextResource.Instance.FormatedText("generic.not.have.enough.cash", "改名", "50"),
                 SwordmanTips.Style.TwoButton, ChangeNameCancelled, CallPayment);
        }
        else
        {
            SwordmanTips.ShowTips(gameObject, "改名需要花费50宝玉，确定修改？",
                 SwordmanTips.Style.TwoButton, ChangeNameCancelled, ChangeNameComfirmed);
        }
    }

    public void CallPayment()
    {
        Payment.MakePayment(gameObject);
    }

    public void ChangeNameCancelled()
    {
        // Name label and input field are both reset to the stored name, so the edit is dropped.
        this.gameObject.transform.Find("info/BaseInfo/Name/Edit").GetComponent<UILabel>().text =
        Swordman.Instance.ScreemName;
        this.gameObject.transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value =
           Swordman.Instance.ScreemName;
    }

    public void ChangeNameComfirmed()
    {
        // The server request takes the text from the input field. The answer comes back in
        // ChangeName.
        TelsavanSocket.SendSingleMessage(gameObject,
       SwordmanCommand.PlayerChangeName(this.gameObject.transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value), ChangeName);
    }


    public void ChangeName(string feeback, System.Exception err)
    {

        if (err != null)
        {
            SwordmanTips.SimpleTip(gameObject, TextResource.Instance.Text("system.error"));
        }
        else
        {
            // Answer 1 means success. Then 50 cash is deducted locally and the new name is stored.
            // Answer 2 shows the message that the name is not valid, and other values do nothing.
            switch (StringUtils.GetIntValue(feeback))
            {
                case 1:
                    TelsavanToast.MakeToast(TextResource.Instance.Text("name.changed"), gameObject);
                    Swordman.Instance.Cash = StringUtils.DecreaseIntValue(Swordman.Instance.Cash, 50);
                    Swordman.Instance.ScreemName =
                        gameObject.transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value;
                    break;
                case 2:
                    TelsavanToast.MakeToast(TextResource.Instance.Text("name.unvailed"), gameObject);
                    break;
            }
        }
    }

    public void Exit()
    {
        // The dashboard is told to refresh first, so it shows changes made here, such as the new
        // name.
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
        TweenScale f = gameObject.transform.Find("info").GetComponent<TweenScale>();
        f.SetOnFinished(new EventDelegate.Callback(Closer));
        f.PlayReverse();
    }

    private void Closer()
    {
        Destroy(gameObject);
    }
}
