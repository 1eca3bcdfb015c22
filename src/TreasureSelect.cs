/*
 * Drives a panel for viewing, equipping (祭出), withdrawing (收回) and leveling four treasures from
 * the JsonData in Swordman.Instance.treasure, whose treasureId, treasureList, treasureExp, useTime
 * and powerHave fields it reads and edits in place. Two indices steer the view: currentTreasure is
 * the one on screen and oldT the one equipped, and Checked redraws everything from them. Levels
 * come from total exp measured against expArray, and TreasureDao supplies per-level names and
 * abilities. Treasure 4 also accrues power by the hour, shown by a countdown and collected through
 * the getPower panel. Each action changes local data first, then silently sends
 * UserCommand.changeTreasure with t set to 1, 2 or 3.
 */
using UnityEngine;
using System;
using LitJson;

public class TreasureSelect : MonoBehaviour
{
    private Transform _treasure;
    private Transform _getPower;
    /// <summary>
    /// 当前法宝
    /// </summary>
    private int currentTreasure;
    /// <summary>
    /// 原始法宝
    /// </summary>
    private int oldT;
    /// <summary>
    /// 加载游戏物体
    /// </summary>
    void Awake()
    {
        gameObject.name = "TreasureSelect";
        ApplicationInit.Init();
    }
    /// <summary>
    /// 初始化游戏物体
    /// </summary>
    void Start()
    {
       
        _treasure = gameObject.transform.Find("Treasure");
        _getPower = gameObject.transform.Find("getPower");
        // With no treasure data yet, init is passed as the finish callback of a message box, which
        // runs it only after the reply to getTreasure arrives; the data must be filled in by then.
        if (Swordman.Instance.treasure == null)
        {
            TelsavanSocket.SendSingleMessage(gameObject, UserCommand.getTreasure(), init);
        }
        else
        {
            init();
        }
    }

    private void init()
    {
        // treasureId is the equipped treasure, with 0 meaning none (as shangZhen sets on
        // withdraw); both the viewed and the equipped index start from it.
        currentTreasure = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureId"].ToString());
        oldT = currentTreasure;
        // Only treasure 4 has the countdown to its next hourly power.
        if (currentTreasure == 4)
        {
            refreshTime();
        }
        Checked(currentTreasure);
    }
    //需要经验
    int[] expArray = { 0, 1000, 4000, 9000, 16000, 25000, 36000, 49000, 64000, 81000, 100000 };
    public void ChangeTreasure(GameObject o)
    {
        string treasure = o.name;
        // Object names end in the treasure number: "Treasure3" gives 3, which indexes
        // treasureList[2].
        int newT = StringUtils.GetIntValue(treasure.Replace("Treasure", string.Empty));
        // Only a positive treasureList entry lets the player view a treasure; 0 or below shows the
        // locked toast.
        if (StringUtils.GetIntValue(Swordman.Instance.treasure["treasureList"][newT - 1].ToString()) > 0)
        {
            currentTreasure = newT;
            Checked(currentTreasure);
            // The timer shows only while treasure 4 is viewed and also equipped; otherwise it is
            // hidden and stopped.
            if (newT == 4 && StringUtils.GetIntValue(Swordman.Instance.treasure["treasureId"].ToString()) == 4)
            {
                refreshTime();
            }
            else
            {
                _treasure.Find("Time").gameObject.SetActive(false);
                CancelInvoke("updateTime");
            }
        }
        else
        {
            TelsavanToast.MakeToast("法宝未开启", gameObject);
            return;
        }

    }

    /// <summary>
    /// Countdown state shared by refreshTime and updateTime.
    /// </summary>
    int minute = 0, second = 0;

    private void refreshTime()
    { 
        // At the power cap no countdown runs, and the label shows the cap text instead.
        if (!getPowerHave())
        { 
            // C# % keeps the dividend's sign, so a useTime in the past gives a negative remainder:
            // 1000 earlier yields -1000, which getNextUpdateTime lifts to 2600, shown as 43:20; an
            // exact multiple of 3600 yields 0 and starts at 00:00.
            int timestemp = (StringUtils.GetIntValue(Swordman.Instance.treasure["useTime"].ToString()) - Global.getServerTimestamp()) % 3600;
            if (timestemp < 0)
            { 
				timestemp = getNextUpdateTime(timestemp);
            }
            minute = timestemp / 60;
			second = timestemp % 60;
            // Cancelling first keeps repeated calls from stacking several one-second timers.
            CancelInvoke("updateTime");
            InvokeRepeating("updateTime", 0.1f, 1f);
        }else
        {  
            CancelInvoke("updateTime");
            _treasure.Find("Time/TimeLeft").GetComponent<UILabel>().text = "已达上限";
        }
        _treasure.Find("Time").gameObject.SetActive(true);
    }

    /// <summary>
    /// Counts down once a second as mm:ss, from 00:00 on to 59:59 for the next hour.
    /// </summary>
    private void updateTime()
    {
        // Example: 01:00 ticks to 00:59, because second 0 becomes 60 and minute 0, and then second
        // drops to 59.
        if (second <= 0)
        {
            second = 60;
            minute--;
        }
        if (minute < 0)
        {
            minute = 59;
        }
        second--;
        _treasure.Find("Time/TimeLeft").GetComponent<UILabel>().text = string.Format("{0:d2}:{1:d2}", minute, second);
    }

    /// <summary>
    /// Adds 3600 until the value is positive, so 0 itself becomes 3600.
    /// </summary>
    private int getNextUpdateTime(int timestemp)
    {
        if (timestemp > 0)
        {
            return timestemp;
        }
        return getNextUpdateTime(timestemp + 3600);
    }


    private void Checked(int x)
    {
        //法宝头像
        UIButton avatorBtn = _treasure.Find("icon").GetComponent<UIButton>();
        // x is 0 when nothing is equipped, giving the default avatar with no Action panel and no
        // equip button.
        if (x == 0)
        {
            _treasure.Find("icon").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("avator/" + 10000);
            _treasure.Find("Action").gameObject.SetActive(false);
            avatorBtn.normalSprite2D = SpriteUtil.GetSprite("avator/" + 10000);
            _treasure.Find("TreasureSelector/TreasureList/up").gameObject.SetActive(false);
        }
        else
        {
            // Avatar sprites are numbered from 9999 + x, so treasure 3 loads avator/10002.
            _treasure.Find("icon").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("avator/" + (9999 + x));
            avatorBtn.normalSprite2D = SpriteUtil.GetSprite("avator/" + (9999 + x));
            _treasure.Find("TreasureSelector/TreasureList/up").gameObject.SetActive(true);
            _treasure.Find("TreasureSelector/TreasureList/up").GetComponent<UIButton>().isEnabled = true;
            // Viewing a treasure other than the equipped one offers equip, disabled and labelled
            // locked if its treasureList entry is negative; viewing the equipped one offers
            // withdraw.
            if (x != oldT)
            {
                if (StringUtils.GetIntValue(Swordman.Instance.treasure["treasureList"][x - 1].ToString()) < 0)
                {
                    _treasure.Find("TreasureSelector/TreasureList/up").GetComponent<UIButton>().isEnabled = false;
                    _treasure.Find("TreasureSelector/TreasureList/up/Label").GetComponent<UILabel>().text = "未开启";
                }
                else
                {
                    _treasure.Find("TreasureSelector/TreasureList/up/Label").GetComponent<UILabel>().text = "祭出";
                }
            }
            else
            {
                _treasure.Find("TreasureSelector/TreasureList/up/Label").GetComponent<UILabel>().text = "收回";
            }
        }
        // Every button state reuses the normal sprite, so hovering or pressing does not swap the
        // avatar.
        avatorBtn.hoverSprite2D = avatorBtn.normalSprite2D;
        avatorBtn.pressedSprite2D = avatorBtn.normalSprite2D;
        avatorBtn.disabledSprite2D = avatorBtn.normalSprite2D;

        // For treasures 1 to 4, the equipped one gets the Selected marker, the viewed one is
        // scaled to 1.2 and untinted, and the rest are grey at normal size; with x = 0 none is
        // viewed, so ShowInfo is skipped.
        for (int i = 1; i < 5; i++)
        {
            GameObject treasures = _treasure.Find("TreasureSelector/TreasureList/Treasure" + i).gameObject;
            UI2DSprite treasureImg = treasures.GetComponentInChildren<UI2DSprite>();
            UISprite ss = treasures.GetComponent<UISprite>();
            if (i == oldT)
            {
                treasures.transform.Find("Selected").gameObject.SetActive(true);
            }
            else
            {
                treasures.transform.Find("Selected").gameObject.SetActive(false);
            }

            if (i == x)
            {
                ss.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                treasureImg.color = Color.white;
                // expArray holds cumulative thresholds growing as 1000·n² for n = 0..10; the level
                // is Global.BinarySearch's result over them for this treasure's total exp, plus
                // one.
                int lv = Global.BinarySearch(expArray, StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][x - 1].ToString())) + 1;

                // Level-up actions appear only when the viewed treasure is the equipped one and lv
                // stays within the 11-entry table.
                if (lv <= expArray.Length && x == oldT && x != 0)
                {
                    _treasure.Find("Action").gameObject.SetActive(true);
                }
                else
                {
                    _treasure.Find("Action").gameObject.SetActive(false);
                }

                int medicineCount = Swordman.Instance.GetJewelleryVolume("31108");
                // Both labels read cost/held, 5 of item 31108 and 200 power, and turn red when the
                // player holds less than the cost.
                _treasure.Find("Action/medicine/icon/Label").GetComponent<UILabel>().text = "5/" + medicineCount;
                _treasure.Find("Action/power/icon/Label").GetComponent<UILabel>().text = "200/" + Swordman.Instance.Power;
                if (medicineCount < 5)
                {
                    _treasure.Find("Action/medicine/icon/Label").GetComponent<UILabel>().color = Color.red;
                }
                else
                {
                    _treasure.Find("Action/medicine/icon/Label").GetComponent<UILabel>().color = Color.white;
                }
                if (Swordman.Instance.GetPower() < 200)
                {
                    _treasure.Find("Action/power/icon/Label").GetComponent<UILabel>().color = Color.red;
                }
                else
                {
                    _treasure.Find("Action/power/icon/Label").GetComponent<UILabel>().color = Color.white;
                }
                // This level's data feeds both the info panel and the name label.
                Treasure t = TreasureDao.getTreasure(x, lv);
                ShowInfo(x - 1, t);
                _treasure.Find("Name").GetComponent<UILabel>().text = t.lvName + "  " + t.name;
            }
            else
            {
                ss.transform.localScale = Vector3.one;
                treasureImg.color = Color.gray;
            }

        }
    }
    private void ShowInfo(int id, Treasure t)
    {
        UISlider proBar = _treasure.Find("ProcessBar").GetComponent<UISlider>();
        // nextT holds the next level's data; null means no higher level, so the bar shows full and
        // the next-level text is blanked.
        Treasure nextT = TreasureDao.getTreasure(t.id, t.lv + 1);

        string curDetail = string.Empty;
        JsonData curArray = t.getAbility(Swordman.Instance.GetSchool());
        // Ability lines are joined with newlines, with no trailing one.
        curDetail += getAbilityString(curArray[0]);
        for (int i = 1; i < curArray.Count; i++)
        {
            curDetail += "\n";
            curDetail += getAbilityString(curArray[i]);
        }

        _treasure.Find("Info/curTitle").GetComponent<UILabel>().text = t.lvName + "属性";
        _treasure.Find("Info/curDetail").GetComponent<UILabel>().text = curDetail;

        if (nextT == null)
        {

            proBar.value = 1;
            _treasure.Find("Info/nextTitle").GetComponent<UILabel>().text = string.Empty;
            _treasure.Find("Info/nextDetail").GetComponent<UILabel>().text = string.Empty;
        }
        else
        {

            string nextDetail = string.Empty;
            JsonData nextArray = nextT.getAbility(Swordman.Instance.GetSchool());
            nextDetail += getAbilityString(nextArray[0]);
            for (int i = 1; i < nextArray.Count; i++)
            {
                nextDetail += "\n";
                nextDetail += getAbilityString(nextArray[i]);
            }
            _treasure.Find("Info/nextTitle").GetComponent<UILabel>().text = nextT.lvName + "属性";
            _treasure.Find("Info/nextDetail").GetComponent<UILabel>().text = nextDetail;
            // The bar is total exp over expArray[t.lv]: level 2 with 2500 exp gives 2500 / 4000 =
            // 0.625.
            proBar.value = (float)StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][id].ToString())
                / (float)expArray[t.lv];
        } 

    }

    /// <summary>
    /// ability is a pair [id, value] and the id picks a label with the value inserted, e.g. [1, 15]
    /// gives 破剑式+15%伤害; an unknown id gives an empty string, which still takes a line in ShowInfo.
    /// </summary>
    private string getAbilityString(JsonData ability)
    {
        string s = string.Empty;
        int id = StringUtils.GetIntValue(ability[0].ToString());
        string value = ability[1].ToString();
        switch (id)
        {
            case 1:
                s = "破剑式+" + value + "%伤害";
                break;
            case 2:
                s = "护剑式+" + value + "%减伤 ";
                break;
            case 3:
                s = "冥剑殇+" + value + "%减攻";
                break;
            case 8:
                s = "剑转流云+" + value + "%流伤";
                break;
            case 10:
                s = "万剑归宗+" + value + "%伤害";
                break;
            case 15:
                s = "扇舞术+" + value + "%伤害";
                break;
            case 16:
                s = "回春术+" + value + "%恢复";
                break;
            case 17:
                s = "蝶弄足+" + value + "%减速";
                break;
            case 22:
                s = "落雪凝霜+" + value + "%流伤";
                break;
            case 24:
                s = "一舞乾坤+" + value + "%伤害";
                break;
            case 29:
                s = "夺魄击+" + value + "%伤害";
                break;
            case 30:
                s = "刺骨翎+" + value + "%伤害";
                break;
            case 31:
                s = "毒蒺藜+" + value + "%减防";
                break;
            case 35:
                s = "惊鸿游龙+" + value + "%闪避";
                break;
            case 38:
                s = "噬魂一击+" + value + "%伤害";
                break;
            case 300:
                s = "历练铜币获取+" + value + "%";
                break;
            case 301:
                s = "神兽气血上限+" + value;
                break;
            case 302:
                s = "自身气血上限+" + value;
                break;
            case 303:
                s = "炼药时间-" + value + "%";
                break;
            case 304:
                s = "装备强化+" + value + "%概率";
                break;
            case 305:
                s = "炼丹成丹+" + value + "枚";
                break;
            case 306:
                s = "地图历练值获取+" + value + "%";
                break;
            // IDs 307 and 308 are also the hourly rate and the cap that getPowerHave reads through
            // getAbilityValue.
            case 307:
                s = "每1小时凝聚" + value + "真气 ";
                break;
            case 308:
                s = "最多可储存" + value + "真气 ";
                break;
            default:
                break;
        }
        return s;
    }


    void Update()
    {
    }

    public void Close()
    {
        // Exit runs only once the reverse scale tween finishes.
        TweenScale ts = _treasure.GetComponent<TweenScale>();
        ts.SetOnFinished(Exit);
        ts.PlayReverse();
    }

    private void Exit()
    {
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
        // On leaving, the equipped treasure is sent again as an equip request (t 1, without the
        // ability list that shangZhen adds); with none equipped, the state is fetched again
        // instead.
        if (oldT != 0)
        {
            JsonData getParam = new JsonData();
            int exp = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][oldT - 1].ToString());
            getParam["t"] = 1;
            getParam["i"] = oldT;
            TelsavanSocket.SendMessageSilently(UserCommand.changeTreasure(getParam));
        }
        else
        {
            TelsavanSocket.SendMessageSilently(UserCommand.getTreasure());
        }
        Destroy(gameObject);
    }

    public void showGetPower()
    {
        // The collect panel opens only while treasure 4 is both equipped and viewed.
        if ((StringUtils.GetIntValue(Swordman.Instance.treasure["treasureId"].ToString())) == 4 && (currentTreasure == 4))
        {
            // Called for its side effect of refreshing count, which the labels here and toGetPower
            // use.
            getPowerHave();
            _getPower.Find("pCount").GetComponent<UILabel>().text = "" + count;
            _getPower.Find("fGet").GetComponent<UILabel>().text = "" + count;
            _getPower.Find("gGet").GetComponent<UILabel>().text = "" + count * 2;

            TweenScale ts = _getPower.GetComponent<TweenScale>();
            ts.PlayForward();
        }


    }
    int count = 0;
    private Boolean getPowerHave()
    {
        int useTime = StringUtils.GetIntValue(Swordman.Instance.treasure["useTime"].ToString());
        // Whole hours since useTime times the hourly value (ability 307), plus stored powerHave,
        // capped at ability 308: 5 hours at 10 with 20 stored gives 70, cut to 60 with true
        // returned if the cap is 60.
        count = (Global.getServerTimestamp() - useTime) / 3600;
        // Uses treasure 4's own exp, treasureExp[3], whichever treasure is being viewed.
        Treasure treasure = TreasureDao.getTreasure(4, Global.BinarySearch(expArray, StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][3].ToString())) + 1);
        count = count * getAbilityValue(treasure.getAbility(Swordman.Instance.GetSchool()), 307);
        count = count + StringUtils.GetIntValue(Swordman.Instance.treasure["powerHave"].ToString());

        // A missing 308 entry gives a cap of 0, so any non-negative count is clamped to 0 and
        // reported as full.
        int max = getAbilityValue(treasure.getAbility(Swordman.Instance.GetSchool()), 308);
        if (count >= max)
        {
            count = max;
            return true;
        }
        return false;


    }

    public void closeGetPower()
    {
        TweenScale ts = _getPower.GetComponent<TweenScale>();

        ts.PlayReverse();
    }

    private int getAbilityValue(JsonData ability, int id)
    {
        int parm = 0;
        for (int i = 0; i < ability.Count; i++)
        {
            // Entries are [id, value]; the first matching id wins, and 0 is returned when none
            // matches.
            if (StringUtils.GetIntValue(ability[i][0].ToString()) == id)
            {
                parm = StringUtils.GetIntValue(ability[i][1].ToString());
                return parm;
            }

        }
        return parm;


    }

    public void medicineUp()
    {
        int medicineCount = Swordman.Instance.GetJewelleryVolume("31108");
        if (medicineCount < 5)
        {
            SwordmanTips.SimpleTip(gameObject, "没有足够的丹药");
            return;
        }

        // The cost and the 200 exp are applied to local data first, and the server is told
        // silently, without waiting for a reply.
        Swordman.Instance.CostJewellery("31108", 5);

        // Exp goes to the equipped treasure (treasureId), not the viewed one; the Action panel
        // only shows when the two match.
        int treasureID = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureId"].ToString());
        int exp = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][treasureID - 1].ToString());
        Swordman.Instance.treasure["treasureExp"][treasureID - 1] = exp + 200;
        Treasure t = TreasureDao.getTreasure(treasureID, Global.BinarySearch(expArray, exp) + 1);

        JsonData getParam = new JsonData();
        getParam["t"] = 2;
        getParam["i"] = treasureID;
        // t 2 is the exp-gain request; ut is 1 here and 2 in powerUp.
        getParam["ut"] = 1;

        TelsavanSocket.SendMessageSilently(UserCommand.changeTreasure(getParam));

        _treasure.Find("zhen").gameObject.SetActive(true);
        _treasure.Find("Action/medicine").GetComponent<UIButton>().enabled = false;
        _treasure.Find("Action/power").GetComponent<UIButton>().enabled = false;
        // Both buttons stay disabled for 2 seconds, after which hideUpAn re-enables them and
        // reruns init to redraw with the new exp.
        Invoke("hideUpAn",2);
    }

    public void powerUp()
    {
        int power = Swordman.Instance.GetPower();
        if (power < 200)
        {
            SwordmanTips.SimpleTip(gameObject, "没有足够的真气。");
            return;
        }
        // Power is kept as text, so the reduced total is written back as a string.
        Swordman.Instance.Power = ""+(Swordman.Instance.GetPower()-200); 
         
        int treasureID = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureId"].ToString());
        int exp = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][treasureID - 1].ToString());
        Swordman.Instance.treasure["treasureExp"][treasureID - 1] = exp + 200;
        Treasure t = TreasureDao.getTreasure(treasureID, Global.BinarySearch(expArray, exp) + 1);

        JsonData getParam = new JsonData();
        getParam["t"] = 2;
        getParam["i"] = treasureID;
        getParam["ut"] = 2;
        TelsavanSocket.SendMessageSilently(UserCommand.changeTreasure(getParam));
        _treasure.Find("zhen").gameObject.SetActive(true);
        _treasure.Find("Action/medicine").GetComponent<UIButton>().enabled = false;
        _treasure.Find("Action/power").GetComponent<UIButton>().enabled = false;
        Invoke("hideUpAn", 2);
    }
    public void toGetPower(GameObject typeObj)
    {
        // The clicked object's name is the multiplier: with count 60, a name of "2" adds 120.
        int gt = StringUtils.GetIntValue(  typeObj.name);
            TelsavanToast.MakeToast("领取成功！", gameObject);
            Swordman.Instance.Power = ""+(Swordman.Instance.GetPower() + count*gt); 
            
           // Collecting empties the store and restarts the hourly clock from now; refreshTime then
           // recomputes count and the countdown from the reset values.
           Swordman.Instance.treasure["powerHave"] = 0;
           Swordman.Instance.treasure["useTime"] = Global.getServerTimestamp();
           refreshTime();

        closeGetPower();

        JsonData getParam = new JsonData();
        getParam["t"] = 3;
        getParam["i"] = 4;
        getParam["gt"] = gt;
        int lv = Global.BinarySearch(expArray, StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][3].ToString())) + 1; 
        TelsavanSocket.SendMessageSilently(UserCommand.changeTreasure(getParam));

          }



    public void shangZhen()
    {
        JsonData getParam = new JsonData();
        int exp = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][currentTreasure - 1].ToString());
        getParam["t"] = 1;
        // Equips when the viewed treasure differs from the equipped one or none is equipped;
        // otherwise it withdraws.
        if (oldT != currentTreasure || oldT == 0)
        {
            Swordman.Instance.treasure["treasureId"] = currentTreasure;
            // Equipping restarts useTime, so treasure 4's accrual counts from this moment.
            Swordman.Instance.treasure["useTime"] = Global.getServerTimestamp();
            getParam["i"] = currentTreasure;
            // Only equip requests carry the ability list for the current level.
            getParam["a"] = TreasureDao.getTreasure(currentTreasure, Global.BinarySearch(expArray, exp) + 1).getAbility(Swordman.Instance.GetSchool());
            TelsavanToast.MakeToast("祭出成功！", gameObject);
            if (currentTreasure == 4)
            {
                refreshTime();
            }
            oldT = currentTreasure;

        }
        else if (oldT == currentTreasure)
        {
            Swordman.Instance.treasure["treasureId"] = 0;
            getParam["i"] = 0;
            TelsavanToast.MakeToast("收回成功！", gameObject);
            if (currentTreasure == 4)
            {
                _treasure.Find("Time").gameObject.SetActive(false);
                CancelInvoke("updateTime");
            }
            oldT = 0;
        }
        // Redraws around the new equipped state; after a withdraw oldT is 0, so the empty view
        // shows.
        Checked(oldT);
        TelsavanSocket.SendMessageSilently(UserCommand.changeTreasure(getParam));
    }

    private void hideUpAn()
    {
        _treasure.Find("zhen").gameObject.SetActive(false);
        TelsavanToast.MakeToast("法宝增加了200经验值。", gameObject); 
        _treasure.Find("Action/medicine").GetComponent<UIButton>().enabled = true;
        _treasure.Find("Action/power").GetComponent<UIButton>().enabled = true;  
        // init resets currentTreasure and oldT from treasureId and redraws with the updated exp.
        init();
    }
}
