/*
 * Shows one leaderboard entry built from a "#"-separated string, together with its position.
 * MakeRankItem loads the prefab and calls Load.
 */
using UnityEngine;

public class PvpRankItem : MonoBehaviour
{
    public PvpRankItem()
    {

    }

    public static PvpRankItem MakePvpRankItem(string w, GameObject parent, int pos)
    {
        GameObject gi = UILoader.load("Prefab/PvpRank", parent);
        PvpRankItem mi = gi.GetComponent<PvpRankItem>();
        mi.Load(w, pos);
        return mi;
    }

    private void Load(string w, int pos)
    {
        // For an empty string, the prefab keeps its default texts.
        if (string.IsNullOrEmpty(w))
        {
            return;
        }
        LoggerHelper.Log(w);
        // Field order: name, avatar ID, combat power, level. At least four fields are expected.
        string[] c = w.Split('#');
        this.gameObject.transform.Find("detail/Head/Name").GetComponent<UILabel>().text = "[000000]" + c[0] + "[-]";
        this.gameObject.transform.Find("detail/Head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("character/head_" + c[1]);
        this.gameObject.transform.Find("detail/Head/pvpState").GetComponent<UILabel>().text = string.Format("[6633ff]战斗力:[-] [33ff33]{0}[-]", c[2]);
        this.gameObject.transform.Find("detail/Head/border/Lv").GetComponent<UILabel>().text = "Lv. " + c[3];
        UILabel r = this.gameObject.transform.Find("detail/Rank").GetComponent<UILabel>();
        // The top positions get larger text: position 1 gets size 55, 2 gets 44 and 3 gets 33. All
        // from 4 onward get 22.
        if (pos < 4)
        {
            r.fontSize = 66 - (pos * 11);
        }
        else
        {
            r.fontSize = 22;
        }
        r.text = pos.ToString();
    }

    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }
}
