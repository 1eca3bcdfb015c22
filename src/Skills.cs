/*
 * Shows one skill window prefab in one of two modes. CallSkillConfig opens it as the "SkillList"
 * window, which lists the equipped active skills (zhudong) or the passive ones (beidong) and
 * switches between three skill groups. CallSkillSelector opens a second copy named
 * "SkillSelector", which lists the skills that can replace one equipped skill. Both modes fill the
 * same scroll list through LoadSkills. When a replacement is picked, the selector writes the new
 * slot array back to Swordman.Instance.Skills, closes itself and refreshes the config window. On
 * close, the config window uploads the configuration only if it changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Skills : MonoBehaviour
{
    private Callback _Callback;
    /// <summary>
    /// Stays "endify" except in a window opened by CallSkillConfig, where it is replaced by a
    /// MakeCfg snapshot. Close uses the sentinel to skip the save for selector windows.
    /// </summary>
    private String cfg = "endify";
    /// <summary>
    /// The equipped skill whose slot the selector will overwrite in SkillSelected.
    /// </summary>
    private Skill orgSkill;
    private static Dictionary<String, int> fg;

    public Skills()
    {

    }


    /// <summary>
    /// Depth 220 keeps the selector above the config window. The name "SkillSelector" keeps
    /// GameObject.Find("SkillList") in SkillSelected from returning the selector itself. The type,
    /// wuxue and group widgets are hidden because the selector only shows the candidate list.
    /// </summary>
    public static Skills CallSkillSelector(GameObject parent, Skill org)
    {
        Swordman.Instance.GetVaildSkill();

        GameObject obj = UILoader.load("Prefab/Skills", NGUITools.GetRoot(parent)).gameObject;
        Skills script = obj.GetComponent<Skills>();

        obj.GetComponent<UIPanel>().depth = 220;
        obj.name = "SkillSelector";

        obj.transform.Find("SkillList/SkillSelector").gameObject.SetActive(true);
        obj.transform.Find("SkillList/SkillType").gameObject.SetActive(false);
        obj.transform.Find("SkillList/wuxue").gameObject.SetActive(false);
        obj.transform.Find("SkillList/SkillGroups").gameObject.SetActive(false);

        script.LoadSkillSelector(org);
        return script;
    }

    /// <summary>
    /// Cfg is taken after the first load so that Close can compare it with the configuration at
    /// exit time.
    /// </summary>
    public static Skills CallSkillConfig(GameObject parent)
    {
        GameObject obj = UILoader.load("Prefab/Skills", NGUITools.GetRoot(parent)).gameObject;
        obj.name = "SkillList";

        Skills script = obj.GetComponent<Skills>();
        script.LoadZhudongSkill();
        script.Cfg = script.MakeCfg();

        return script;
    }

    public List<Skill> MockSkills()
    {
        ApplicationInit.Init();
        return SkillDao.GetAllSkills();
    }


    /// <summary>
    /// Each call rebuilds the list from scratch. It clones the hidden "View" template into a new
    /// "SkillsList" panel one depth above the window panel, gives every item its own
    /// UIDragScrollView tied to the clone's scroll view, and then repositions the grid.
    /// </summary>
    private void LoadSkills(List<Skill> skills)
    {

        Transform opl = this.gameObject.transform.Find("SkillList/List/SkillsList");
        this.gameObject.transform.Find("SkillList/NoSkill").gameObject.SetActive(false);
        if (null != opl)
        {
            // The old clone is destroyed immediately because a deferred Destroy would leave two
            // objects named "SkillsList" under the same parent.
            GameObject.DestroyImmediate(opl.gameObject);
        }

        GameObject view = this.gameObject.transform.Find("SkillList/List/View").gameObject;
        GameObject pl = GameObject.Instantiate(view) as GameObject;
        pl.SetActive(true);
        pl.name = "SkillsList";
        pl.transform.parent = view.transform.parent;
        pl.transform.localScale = Vector3.one;
        view.SetActive(false);
        pl.GetComponent<UIPanel>().depth = this.gameObject.GetComponent<UIPanel>().depth + 1;


        UIScrollView svc = pl.GetComponent<UIScrollView>();
        UIGrid grid = pl.GetComponentInChildren<UIGrid>();

        UIDragScrollView p = pl.GetComponentInChildren<UIDragScrollView>();
        p.scrollView = svc;

        int i = 0;

        if (skills.Count == 0)
        {
            this.gameObject.transform.Find("SkillList/NoSkill").gameObject.SetActive(true);
        }

        for (int j = skills.Count, k = 0; k < j; k++)
        {

            Skill s = skills[k];

            SkillItem w = SkillItem.MakeSkillItem(grid.gameObject, s, _Callback, i);
            w.name = s.DisplayOrder + "_Skill";
            UIDragScrollView pw = w.gameObject.AddComponent<UIDragScrollView>();
            pw.scrollView = svc;
            w.SetupSkillStyle();
            i++;
        }

        grid.Reposition();

        int sdp = Swordman.Instance.Skills.Selected;
        // Groups are indexed 0 to 2, and only the selected group's mask is shown.
        for (int x = 0; x < 3; x++)
        {
            this.gameObject.transform.Find("SkillList/SkillGroups/ChangeSkillGroup" + x + "/Mask").gameObject.SetActive(x == sdp);
        }

    }

    /// <summary>
    /// The scale rises in eight steps from 1.02 to 1.16, falls in seven steps from 1.15 to 1.03,
    /// and then returns to the saved original.
    /// </summary>
    private System.Collections.IEnumerator ButtonFx(GameObject o)
    {
        Transform tf = o.transform;

        Vector3 vs = tf.localScale;

        for (int i = 1; i < 9; i++)
        {
            float sx = 1f + 0.02f * i;
            tf.localScale = new Vector3(sx, sx, sx);
            yield return new WaitForSeconds(0.005f);
        }

        for (int i = 0; i < 7; i++)
        {
            float sx = 1.15f - 0.02f * i;
            tf.localScale = new Vector3(sx, sx, sx);
            yield return new WaitForSeconds(0.005f);
        }

        tf.localScale = vs;
    }

    /// <summary>
    /// Buttons are told apart by object name. A name such as "ChangeSkillGroup2" parses to group 2.
    /// The list is reloaded after the switch even when that group is already selected.
    /// </summary>
    public void Action(GameObject o)
    {
        StartCoroutine("ButtonFx", o);

        String n = o.name;

        switch (n)
        {
            case "zhudong":
                LoadZhudongSkill();
                break;
            case "beidong":
                LoadBeiDongSkill();
                break;
            default:
                break;
        }

        if (n.StartsWith("ChangeSkillGroup"))
        {
            int g = StringUtils.GetIntValue(n.Replace("ChangeSkillGroup", String.Empty));
            ChangeSkillGroup(g);
            LoadZhudongSkill();
        }
    }

    /// <summary>
    /// Only the first slot that holds OrgSkill.id is replaced. For example, with slots {4,9,4} and
    /// org 4, the result is {s.id,9,4}. If no slot matches, the unchanged array is written back.
    /// </summary>
    public void SkillSelected(Skill s)
    {

        LoggerHelper.Log("Selected Skill : " + s.id);

        int org = OrgSkill.id;
        int target = s.id;
        int[] cfg = Swordman.Instance.Skills.GetZhuDongSkill();
        for (int i = 0; i < cfg.Length; i++)
        {
            if (cfg[i] == org)
            {
                cfg[i] = target;
                break;
            }
        }

        Swordman.Instance.Skills.SetZhuDongSkill(cfg);

        this.Exit();
        GameObject r = GameObject.Find("SkillList");

        if (null != r)
        {
            Skills sk = r.GetComponent<Skills>();
            sk.LoadZhudongSkill();
        }
    }

    private void ChangeSkillGroup(int g)
    {

        if (g == Swordman.Instance.Skills.Selected)
        {
            return;
        }

        Swordman.Instance.Skills.Selected = g;
        LoadZhudongSkill();
    }

    /// <summary>
    /// Items are numbered from 0 in slot order, and each item's name is built from that number in
    /// LoadSkills.
    /// </summary>
    private void LoadZhudongSkill()
    {

        int[] cfg = Swordman.Instance.Skills.GetZhuDongSkill();

        List<Skill> skg = SkillDao.GetSkillGroup(cfg);
        int m = 0;
        foreach (Skill s in skg)
        {
            s.st = Skill.Style.PlayerSkill;
            s.DisplayOrder = m;
            m++;
        }

        LoadSkills(skg);
    }

    /// <summary>
    /// Skills with classify 1 are collected first and removed after the scan, so the indexed loop
    /// never runs over a list that is shrinking.
    /// </summary>
    private void LoadBeiDongSkill()
    {

        List<Skill> ss = Swordman.Instance.GetVaildSkill();

        List<Skill> del = new List<Skill>();
        for (int i = ss.Count, j = 0; j < i; j++)
        {
            Skill s = ss[j];
            if (s.classify == 1)
            {
                del.Add(s);
            }
        }

        foreach (Skill sx in del)
        {
            ss.Remove(sx);
        }

        LoadSkills(ss);
    }

    private void LoadAllVaildSkills()
    {

    }

    /// <summary>
    /// A placeholder with id 0 and classify 1 heads the list so the slot can be emptied. For
    /// example, with slots {3,0,7}, skill 3 is dropped, the placeholder stays, and unequipped
    /// classify-1 skills are restyled as selector items.
    /// </summary>
    private void LoadSkillSelector(Skill org)
    {

        List<Skill> ss = new List<Skill>();

        int[] cfg = Swordman.Instance.Skills.GetZhuDongSkill();

        List<Skill> del = new List<Skill>();

        Skill nos = new Skill();
        nos.id = 0;
        nos.name = TextResource.Instance.Text("no.skill");
        nos.classify = 1;
        nos.st = Skill.Style.SkillSelector;
        nos.comment = String.Empty;
        ss.Add(nos);

        ss.AddRange(Swordman.Instance.GetVaildSkill());

        for (int i = ss.Count, j = 0; j < i; j++)
        {

            Skill s = ss[j];

            if (Array.IndexOf(cfg, s.id) < 0 && s.classify == 1)
            {
                s.st = Skill.Style.SkillSelector;
            }
            else if (s.id != 0)
            {
                del.Add(s);
            }
        }

        foreach (Skill sx in del)
        {
            ss.Remove(sx);
        }

        OrgSkill = org;
        LoadSkills(ss);
    }

    void Start()
    {
        TweenAlpha ta = this.gameObject.transform.Find("SkillList").GetComponent<TweenAlpha>();
        TweenScale ts = this.gameObject.transform.Find("SkillList").GetComponent<TweenScale>();

        ta.PlayForward();
        ts.PlayForward();
    }

    void Update()
    {

    }

    public String MakeCfg()
    {

        string cfgs = String.Empty;
        foreach (String s in Swordman.Instance.Skills.SkillConfig)
        {
            cfgs += s + "#";
        }

        return cfgs + "@" + Swordman.Instance.Skills.Selected.ToString();
    }

    public String Cfg
    {
        get { return cfg; }
        set { cfg = value; }
    }

    public Skill OrgSkill
    {
        get { return orgSkill; }
        set { orgSkill = value; }
    }

    /// <summary>
    /// Close runs only after the alpha tween has finished fading the window out.
    /// </summary>
    public void Exit()
    {

        TweenScale scale = this.gameObject.transform.Find("SkillList").GetComponent<TweenScale>();
        TweenAlpha ta = this.gameObject.transform.Find("SkillList").GetComponent<TweenAlpha>();
        ta.SetOnFinished(this.Close);

        scale.PlayReverse();
        ta.PlayReverse();

    }

    public void Done(String s, System.Exception ex)
    {
        Destroy(this.gameObject);

    }

    private void Close()
    {

        // The save is sent only when the window was opened in config mode and the current MakeCfg
        // output differs from the snapshot taken at open.
        if (!Cfg.Equals("endify") && !MakeCfg().Equals(Cfg))
        {
            TelsavanSocket.SendMessageSilently(SwordmanCommand.SaveSkillConfig(MakeCfg()));
        }

        Destroy(this.gameObject);
    }
}
