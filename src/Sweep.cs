/*
 * Settles one sweep of a stage without fighting it. It fills the boss name and avatar, rolls coin,
 * experience and energy rewards, adds any VIP experience bonus, and handles the looted gear. It
 * then applies the rewards to Swordman.Instance, uses up one BossCoin, writes the summary into the
 * info label and uploads the result. Exit plays the scale tween in reverse and destroys the window
 * once it finishes.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Sweep : MonoBehaviour
{
    private Stage _stage;

    private int step;

    public Sweep()
    {

    }

    public static Sweep ShowSweep(GameObject parent, Stage stg)
    {
        GameObject obj = UILoader.load("Prefab/Sweep", NGUITools.GetRoot(parent));
        Sweep script = obj.GetComponent<Sweep>();
        script.GameOff(stg);
        return script;
    }

    public void GameOff(Stage stg)
    {
        _stage = stg;
        this.gameObject.transform.Find("Sweep/Boss/Info").GetComponent<UILabel>().text = stg.name;
        List<Character> chars = Stage.GetEnemy(stg);
        this.gameObject.transform.Find("Sweep/Boss/Head/Icon").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("avator/" + chars[0].AvatorID);
        LoggerHelper.LogObject(stg);

        String info = String.Empty;
        int xpv = stg.exp;
        // Coin varies by ±10% around stg.gold. For example, gold 200 with a roll of 0.95 gives
        // 190.
        int coinv = Mathf.RoundToInt(UnityEngine.Random.Range(0.9f, 1.1f) * stg.gold);
        int powerv = stg.energy;

        info += "[000000]获得历练: [-][ff0000]" + xpv + "[-]\n";

        int vip = Swordman.Instance.GetVIP();

        if (vip > 0)
        {
            // Integer division floors the bonus. With vip 2 and xpv 150 the bonus is 15. With vip
            // 1 and xpv 10 it is 0, so no bonus line is shown.
            int delta = 5 * vip * xpv / 100;

            if (delta > 0)
            {
                info += "[000000]获得VIP专属历练: [-][ff0000]" + delta + "[-]\n";
                xpv += delta;
            }
        }

        info += "[000000]获得铜钱: [-][ff0000]" + coinv + "[-]\n";
        info += "[000000]获得真气: [-][ff0000]" + powerv + "[-]\n";


        Gear g = stg.LootGear();
        if (null == g)
        {
            if (Global.DEV)
                info += "未掉落任何物品。";

        }
        else
        {

            // Gear below the Baoshi material is sold when it is sellable or when the gear store is
            // full. Its value is added to coin, and g is set to null, so the upload reports no
            // item.
            if (g.Material < GameUtils.Material.Baoshi && GameUtils.IsSellAble(g))
            {
                coinv += g.Value();
                info += "[000000]掉落物品 [-][" + GameUtils.getInstance().gearColor[(int)g.GearClass] + "]" + g.GearName + "[-][000000],装备被自动卖出，获得" + g.Value() + " 铜币。[-]";
                g = null;
            }
            else if (g.Material < GameUtils.Material.Baoshi && Swordman.Instance.IsGearRepoFull())
            {
                coinv += g.Value();
                info += "[000000]掉落物品 [-][" + GameUtils.getInstance().gearColor[(int)g.GearClass] + "]" + g.GearName + "[-][000000]由于超过装备库上限装备被自动卖出，获得" + g.Value() + " 铜币。[-]";
                g = null;
            }
            else
            {
                info += "[000000]掉落物品 [-][" + GameUtils.getInstance().gearColor[(int)g.GearClass] + "]" + g.GearName + "[-][000000],[" + Gear.GetMaterialScreemName(g.Material) + Gear.GetPostionScreemName(g.Postion) + "].[-]";
            }
        }



        Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, coinv);
        Swordman.Instance.Exp = StringUtils.IncreaseIntValue(Swordman.Instance.Exp, xpv);
        Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power, powerv);
        // Each sweep uses up one BossCoin.
        Swordman.Instance.BossCoin = StringUtils.IncreaseIntValue(Swordman.Instance.BossCoin, -1);

        this.gameObject.transform.Find("Sweep/Info/Label").GetComponent<UILabel>().text = info;


        // The upload sends the final, boosted totals, including any coin from selling the gear.
        TelsavanSocket.SendMessageSilently(SwordmanCommand.UploadBattleInfo(stg.cid, xpv, coinv, Swordman.Instance.MapID, powerv, g));

    }

    public void Exit()
    {
        TweenScale scale = this.gameObject.transform.Find("Sweep").GetComponent<TweenScale>();
        scale.SetOnFinished(this.Closer);
        scale.PlayReverse();
    }

    private void Closer()
    {
        Destroy(this.gameObject);
    }

    void Start()
    {

    }

    void Update()
    {

    }

}
