/*
 * Plays a special-move banner. The skill name is set and the character sprite is chosen by school.
 * Four timers then animate it together: the character slides down, the blink flickers at random,
 * two effect strips sweep apart, and the skill name drops. Once the character finishes, Close runs
 * a second later, cancels any timer still running and destroys the banner.
 */
using System;
using System.Collections;
using UnityEngine;
public class SwordmanStunt : MonoBehaviour
{
    private int _depth;
    private GameObject _Char;
    private UILabel _SkillName;

    private GameObject stunt;
    private GameObject fx;
    private GameObject fxb;
    private GameObject namefx;

    private int _CharStep;
    private int _StuntStep;
    private int _FxStep;
    private int _NameStep;

    public SwordmanStunt()
    {

    }

    void Awake()
    {
        // References are cached in Awake so that SetSkillName, which MakeStunt calls right after
        // loading, can use them before Start.
        _Char = this.gameObject.transform.Find("Stunt/charbox/char").gameObject;
        _SkillName = this.gameObject.transform.Find("Stunt/charbox/SkillName").GetComponent<UILabel>();

        stunt = this.gameObject.transform.Find("Stunt/charbox/blink").gameObject;
        fx = this.gameObject.transform.Find("Stunt/charbox/ft").gameObject;
        fxb = this.gameObject.transform.Find("Stunt/charbox/bt").gameObject;
        namefx = this.gameObject.transform.Find("Stunt/charbox/SkillName").gameObject;
    }


    public static SwordmanStunt MakeStunt(GameObject parent, String skillName)
    {
        GameObject obj = UILoader.load("Prefab/Stunt", NGUITools.GetRoot(parent));
        SwordmanStunt script = obj.GetComponent<SwordmanStunt>();
        script.SetSkillName(skillName);
        return script;
    }

    public void SetPanelDepth(int x)
    {
        this.gameObject.GetComponent<UIPanel>().depth = x;
        // The charbox panel sits one depth above the root panel so it draws on top.
        this.gameObject.transform.Find("Stunt/charbox").GetComponent<UIPanel>().depth = x + 1;
    }

    public void SetSkillName(String skillName)
    {
        _SkillName.text = skillName;
        _Char.GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("character/char" + Swordman.Instance.School);
    }

    void Start()
    {
        Show();
    }

    private void Show()
    {

        // Unity's InvokeRepeating takes the first delay and then the repeat interval. Only the
        // character timer starts late, by 0.16s.
        InvokeRepeating("CharacterInFx", 0.16f, 0.02f);
        InvokeRepeating("StuntOutFx", 0f, 0.03f);
        InvokeRepeating("FxInFx", 0f, 0.03f);
        InvokeRepeating("SkillNameInFx", 0f, 0.03f);
    }

    private void SkillNameInFx()
    {
        Vector3 p = namefx.transform.localPosition;
        namefx.transform.localPosition = new Vector3(p.x, p.y - 5.2f, p.z);
        _NameStep++;
        if (_NameStep > 80)
        {
            CancelInvoke("SkillNameInFx");
        }
    }


    private void StuntOutFx()
    {

        // The integer Range(1, 99) yields 1 to 98, so the blink shows on the 13 values from 86 to
        // 98, about 13% of ticks.
        if (UnityEngine.Random.Range(1, 99) > 85)
        {
            stunt.SetActive(true);
        }
        else
        {
            stunt.SetActive(false);
        }

        _StuntStep++;

        if (_StuntStep > 1000)
        {
            CancelInvoke("StuntOutFx");
        }
    }

    private void FxInFx()
    {
        Vector3 p = fx.transform.localPosition;
        Vector3 p2 = fxb.transform.localPosition;
        fx.transform.localPosition = new Vector3(p.x + 45, p.y, p.z);
        // The back strip moves left by 35 to 39 units a tick, because the integer Range(15, 20)
        // excludes 20.
        fxb.transform.localPosition = new Vector3(p2.x - 20 - UnityEngine.Random.Range(15, 20), p2.y, p2.z);
        _FxStep++;
        if (_FxStep > 200)
        {
            CancelInvoke("FxInFx");
        }
    }


    private void CharacterInFx()
    {
        Vector3 p = _Char.transform.localPosition;

        float y = 380f / 100f;
        _Char.transform.localPosition = new Vector3(p.x, p.y - y, p.z);
        _CharStep++;

        // After 126 ticks of 3.8 units, the character has dropped 478.8 units. Its close is then
        // scheduled one second later, which ends the whole banner.
        if (_CharStep > 125)
        {
            CancelInvoke("CharacterInFx");
            Invoke("Close", 1f);
        }
    }

    private void Close()
    {
        // The flicker and strip timers usually still run at this point, because their tick limits
        // are far longer than the character's, so they are cancelled before destroying.
        string[] cs = {"CharacterInFx", "StuntOutFx", "FxInFx", "SkillNameInFx"};

        for (int i = 0; i < cs.Length; i++)
        {
            if (IsInvoking(cs[i]))
            {
                CancelInvoke(cs[i]);
            }
        }
        Destroy(this.gameObject);
    }

    private IEnumerator CharacterIn()
    {

        long c = Global.getTimestamp();

        Vector3 p = _Char.transform.localPosition;

        for (int i = 0; i < 12; i++)
        {
            _Char.transform.localPosition = new Vector3(p.x, p.y - 30 * i, p.z);
            yield return new WaitForSeconds(0.015f);
        }

        int buzz = 0;

        for (int i = 0; i < 180; i++)
        {
            if (i % 7 == 0)
            {
                buzz = UnityEngine.Random.Range(0, 8) - 4;
            }
            _Char.transform.localPosition = new Vector3(p.x + buzz, p.y - 360 - 0.8f * i, p.z);
            yield return new WaitForSeconds(0.016f);
        }
    }
}
