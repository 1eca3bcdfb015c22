/*
 * Shows a modal tip: a character slides in from the right, and then the action box with the
 * message appears. All public ShowTips and SimpleTip variants load the prefab through the private
 * ShowTips and then set the style, the message and optional callbacks. The single-button style
 * removes Cancel. Confrim runs the right callback and Cancel runs the left one, and each then
 * destroys the tip whether or not a callback was set.
 */
using System;
using UnityEngine;

public class SwordmanTips : MonoBehaviour
{
    private Callback leftCallback;
    private Callback rightCallback;

    public SwordmanTips()
    {

    }

    public static SwordmanTips ShowTips(GameObject parent, String msg, SwordmanTips.Style style, Callback confrim)
    {
        SwordmanTips script = ShowTips(parent, msg, style);
        script.RightCallback = confrim;
        return script;
    }

    public static SwordmanTips SimpleTip(GameObject parent, String msg)
    {
        SwordmanTips script = ShowTips(parent);
        script.SetupMessage(msg);
        script.SetStyle(Style.SingleButton);
        return script;
    }

    public static SwordmanTips ShowTips(GameObject parent, String msg, SwordmanTips.Style style, Callback cancel, Callback confrim)
    {
        SwordmanTips script = ShowTips(parent, msg, style);
        script.LeftCallback = cancel;
        script.RightCallback = confrim;
        return script;
    }

    public static SwordmanTips ShowTips(GameObject parent, String msg, SwordmanTips.Style style)
    {
        SwordmanTips script = ShowTips(parent);
        script.SetStyle(style);
        script.SetupMessage(msg);
        return script;
    }

    /// <summary>
    /// The shared loader. Every public factory goes through it and then fills the returned
    /// component.
    /// </summary>
    private static SwordmanTips ShowTips(GameObject parent)
    {

        GameObject go = UILoader.load("Prefab/SwordmanTips", NGUITools.GetRoot(parent));
        return go.GetComponent<SwordmanTips>();
    }


    void Awake()
    {

    }

    void Start()
    {
        WalkIn();
    }

    private void SetStyle(SwordmanTips.Style style)
    {
        switch (style)
        {
            case Style.SingleButton:
                // The Cancel button is destroyed rather than hidden, so only Confrim stays
                // reachable.
                Destroy(this.gameObject.transform.Find("Action/Cancel").gameObject);
                break;
            default:
                break;
        }
    }


    private void ShowInfo()
    {
        this.gameObject.transform.Find("Action").gameObject.SetActive(true);

    }

    public void Confrim()
    {
        if (null != RightCallback)
        {
            RightCallback();
        }
        Destroy(this.gameObject);
    }

    public void Cancel()
    {
        if (null != LeftCallback)
        {
            LeftCallback();
        }
        Destroy(this.gameObject);
    }

    private void WalkIn()
    {
        // A school that parses to 0 is replaced with a random 1 to 3, because the integer Range(1,
        // 4) excludes 4.
        int school = StringUtils.GetIntValue(Swordman.Instance.School);
        if (school == 0)
        {
            school = UnityEngine.Random.Range(1, 4);
        }

        this.gameObject.transform.Find("char").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("character/sister" + school);

        // The start point lies one manual UI width to the right of the sprite's placed position,
        // so the character enters from off screen. For example, a width of 1280 and an x of 100
        // start it at 1380.
        int sw = NGUITools.GetRoot(this.gameObject).GetComponent<UIRoot>().manualWidth;

        TweenPosition pos = this.gameObject.transform.Find("char").GetComponent<TweenPosition>();
        Vector3 pvc = pos.gameObject.transform.localPosition;
        pos.to = pvc;
        pos.from = new Vector3(pvc.x + sw, pvc.y, pvc.z);

        pos.gameObject.SetActive(true);

        // The action box stays inactive until the slide-in tween finishes.
        pos.SetOnFinished(this.ShowInfo);
        pos.ResetToBeginning();
        pos.PlayForward();

        TweenScale scale = this.gameObject.transform.Find("char").GetComponent<TweenScale>();
        scale.ResetToBeginning();
        scale.PlayForward();

    }

    public enum Style
    {
        SingleButton, TwoButton
    }

    public Callback LeftCallback
    {
        get
        {
            return leftCallback;
        }

        set
        {
            leftCallback = value;
        }
    }

    public Callback RightCallback
    {
        get
        {
            return rightCallback;
        }

        set
        {
            rightCallback = value;
        }
    }

    public void SetupMessage(String msg)
    {
        this.gameObject.transform.Find("Action/info/Label").GetComponent<UILabel>().text = msg;
    }

}
