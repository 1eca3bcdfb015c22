/*
 * Drives the equipment screen. Awake caches the stat labels, Start sets the avatar and calls Load,
 * and Load rebuilds the icons in slots 1 to 13. Load also counts worn pieces per suit into the
 * shared suits dictionary and flags slots where a stronger owned gear may be worn, then calls
 * SetupPlayerInfo to fill stats and suit text from that dictionary. Load is the close callback for
 * the gear selector, warehouse, jewellery and potion panels, so the screen refreshes when they
 * close.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Equipment : MonoBehaviour
{
    private UILabel _Offense;
    private UILabel _HP;
    private UILabel _Atk;
    private UILabel _Speed;
    private UILabel _Skill;
    private UILabel _Def;
    private UILabel _Stamina;
    private UILabel _Crit;
    private UILabel _Hit;
    private UILabel _Dodge;
    private UILabel _Pvp;
    private UILabel _Name;
    private UILabel _BattlePower;

    /// <summary>
    /// Suit ID to number of worn pieces. Load clears and refills it before calling SetupPlayerInfo,
    /// which only reads it, so the counts always match the last Load.
    /// </summary>
    private Dictionary<int, int> suits = new Dictionary<int, int>();
    #region Unity stuff
    private void Awake()
    {
        ApplicationInit.Init();

        _Offense = transform.Find("eq/PlayerInfo/Offense/Label").GetComponent<UILabel>();
        _HP = transform.Find("eq/PlayerInfo/Hp/Label").GetComponent<UILabel>();
        _Atk = transform.Find("eq/PlayerInfo/Atk/Label").GetComponent<UILabel>();
        _Speed = transform.Find("eq/PlayerInfo/Speed/Label").GetComponent<UILabel>();
        _Skill = transform.Find("eq/PlayerInfo/Skill/Label").GetComponent<UILabel>();
        _Def = transform.Find("eq/PlayerInfo/Def/Label").GetComponent<UILabel>();
        _Stamina = transform.Find("eq/PlayerInfo/Stamina/Label").GetComponent<UILabel>();
        _Crit = transform.Find("eq/PlayerInfo/Crit/Label").GetComponent<UILabel>();
        _Hit = transform.Find("eq/PlayerInfo/Hit/Label").GetComponent<UILabel>();
        _Dodge = transform.Find("eq/PlayerInfo/Dodge/Label").GetComponent<UILabel>();
        _Pvp = transform.Find("eq/PlayerInfo/Pvp/Label").GetComponent<UILabel>();
        _Name = transform.Find("eq/bg/ScreenName/Label").GetComponent<UILabel>();
        _BattlePower = transform.Find("eq/PlayerInfo/Power/Label").GetComponent<UILabel>();
    }
    #endregion

    #region Public methods
    public void ShowGearSelector(GameObject pos)
    {
        GameObject eqSele = UILoader.load("Prefab/GearSelector",gameObject);
        GearSelector gSele = eqSele.GetComponent<GearSelector>();
        string postion = pos.name;
        // Slot objects are named "pos" plus a number: "pos3" becomes "3", then 3, then that
        // GearPostion value.
        GameUtils.GearPostion gp = ((GameUtils.GearPostion)StringUtils.GetIntValue(postion.Replace("pos",string.Empty)));
        gSele.Load(gp);
        gSele.SetOnClose(Load);
    }

    public void Exit()
    {
        TweenScale ts = transform.Find("eq").GetComponent<TweenScale>();
        // Plays the opening scale tween backwards and destroys the whole screen only once it
        // finishes.
        ts.SetOnFinished(Close);
        ts.PlayReverse();
    }
    #endregion

    private void Close()
    {
        Destroy(gameObject);
    }

    #region Tips
    private void Start()
    {
       
        UI2DSprite avator = transform.Find("eq/avator").GetComponent<UI2DSprite>();
        avator.nextSprite = SpriteUtil.GetSprite("character/char" + Swordman.Instance.School);

        Load();
        // The description panel stays visible only while the info area is held down.
        UIEventListener.Get(transform.Find("eq/PlayerInfo").gameObject).onPress = ShowTips;
    }

    private void ShowTips(GameObject go,bool pressed)
    {
        transform.Find("flash/des").gameObject.SetActive(pressed);
    }

    private void Update()
    {
        
    }

    private void Load()
    {
        transform.Find("flash/des/Title").GetComponent<UILabel>().text = TextResource.Instance.Text("des.title");
        transform.Find("flash/des/Title/Content").GetComponent<UILabel>().text = TextResource.Instance.Text("des.content");

        suits.Clear();

        List<Gear> equiped = Swordman.Instance.Gears;
        int level = Swordman.Instance.GetLevel();
        // Slots run from 1 to 13. A slot with no "pos" object or no equipped code is skipped, so
        // its marker keeps its last state.
        for(int i=1;i<14;i++){
	
		    Transform pos = gameObject.transform.Find("eq/avator/pos"+i);
		    bool hasBetter = false;
		    if(null != pos){
			
			    string gc = Swordman.Instance.GetEquip(i);
			    if(!string.IsNullOrEmpty(gc)){
				    Transform gearSelf = pos.Find("Gear");
				
				    if(gearSelf != null){
					    // DestroyImmediate removes the old icon at once, so the new icon, also
					    // named "Gear", never sits beside it in the same frame.
					    UnityEngine.Object.DestroyImmediate(gearSelf.gameObject);
				    }

				    Gear gearObj = Gear.RecoverFromCode(gc);
				    GearIcon icon = GearIcon.MakeGearIcon(pos.gameObject,gearObj);
				    icon.name = "Gear";

                    // Only gear with a suit ID above 0 counts towards a suit.
                    if (gearObj.Suit > 0)
                    {
                        int suitId = gearObj.Suit;

                        if (suits.ContainsKey(suitId))
                        {
                            suits[suitId] = suits[suitId] + 1;
                        }
                        else
                        {
                            suits[suitId] = 1;
                        }
                    }

				 

				    // Any owned gear of the slot that the player may wear (a limit up to the level, as
				    // the gear list allows) and that is stronger than the worn one marks the slot.
				    for(int j=0;j<equiped.Count;j++){
					    Gear gear =  equiped[j];
					    if(gearObj.Postion == gear.Postion && level >=gear.Limit){
						    // The |= keeps the flag true once any stronger gear is found for this
						    // slot.
						    hasBetter |= gearObj.GetGearPower() < gear.GetGearPower();

					    }
				    }
				    transform.Find("flash/b"+i).gameObject.SetActive(hasBetter);
			    }
		    }
	    }

        SetupPlayerInfo();
    }

    IEnumerator ButtonFx(GameObject o)
    {
        Transform anchor = o.transform;
		Vector3 oScale = anchor.localScale;

		// Grows the scale in 8 steps from 1.02 to 1.16, then shrinks it in 7 steps from 1.15 to
		// 1.03, and finally restores the saved scale. The steps set absolute values and ignore the
		// starting scale. A 0.005 s wait is shorter than a frame, so each step lasts about one
		// frame.
		for (int i = 1; i < 9; i++) {
			float sc = 1+0.02f*i;
			anchor.localScale = new Vector3(sc,sc,sc);
			yield return new WaitForSeconds(0.005f);
		}

		for (int i = 0; i < 7; i++) {
			float sc = 1.15f - 0.02f*i;
			anchor.localScale = new Vector3(sc,sc,sc);
			yield return new WaitForSeconds(0.005f);
		}
        anchor.localScale = oScale;
    }

    public void Action(GameObject o)
    {
        string oName = o.name;
        // Started by name, so the press effect runs alongside whichever panel the switch opens.
        StartCoroutine("ButtonFx",o);
        switch (oName)
        {
            case "Warehouse":
                GearRepo.CallGearRepo(gameObject).SetOnClose(Load);
                break;
            case "JewelleryBox":
                JewelleryBox ab = JewelleryBox.CallJewelleryBox(gameObject);
                ab.SetOnClose(Load);
                break;
            case "PotionBox":

                JewelleryBox pb = JewelleryBox.CallPotionBox(gameObject);
                pb.SetOnClose(Load);
                break;
            default:
                break;
        }
    }

    private void SetupPlayerInfo()
    {
        Character ch = Swordman.Instance.GetCharacter();
        // Offense is the integer average of the two values: 10 and 15 give 25 / 2 = 12.
        _Offense.text = ((StringUtils.GetIntValue(ch.MinDex)+ StringUtils.GetIntValue(ch.MaxDex))/2).ToString();
        _HP.text = ch.Maxhp;
        _Atk.text = ch.Atk;
        _Speed.text = ch.Speed;
        _Skill.text = ch.Skill;
        _Stamina.text = ch.Stamina;
        _Def.text = ch.Def;
        // The p0 format multiplies by 100 with no decimals: a rate of 0.256 shows as about 26
        // percent, with the sign placed by the current culture.
        _Crit.text = string.Format("{0:p0}", ch.GetCritRate());
        _Hit.text = string.Format("{0:p0}", ch.GetHitRate());
        _Dodge.text = string.Format("{0:p0}", ch.GetDodgeRate());
        _Pvp.text = string.Format("{0:p0}", ch.GetPvpRate());
        _Name.text = string.Format("Lv. {0} {1}",ch.Lv, Swordman.Instance.ScreemName);
        _BattlePower.text = ch.GetBattlePower().ToString();
       

        // The [RRGGBB] ... [-] pairs are label colour tags. This red "none" line stays unless some
        // suit reaches 6 pieces.
        string suitInfo = "[900000]"+TextResource.Instance.Text("suit.effect.none") + "[-]\n";

        if (suits.Count > 0)
        {
            transform.Find("eq/SuitInfo").gameObject.SetActive(true);

            foreach (KeyValuePair<int, int> suit in suits)
            {
                int sid = suit.Key;
                int count = suit.Value;

                // Suits with fewer than 6 worn pieces add nothing.
                if (count < 6)
                {
                    continue;
                }
                GearSuit gearSuit = GearSuitDao.GetGearSuitByID(sid);

                if (count > 5)
                {
                    // Uses = rather than +=, so the "none" line is dropped. The tiers are 6, 8 and
                    // 10 pieces: reached tiers are green and the rest grey. For example, 8 pieces
                    // gives tiers one and two green and tier three grey.
                    suitInfo = "[08891d]" + TextResource.Instance.FormatedText("suit.effect."+ gearSuit.t1, "6", gearSuit.GetG1()) + "[-]\n";
                }
                if (count > 7)
                {
                    suitInfo = suitInfo + "[08891d]" + TextResource.Instance.FormatedText("suit.effect."+ gearSuit.t2, "8", gearSuit.GetG2()) + "[-]\n";
                }
                else
                {
                    suitInfo = suitInfo + "[b5b6b5]" + TextResource.Instance.FormatedText("suit.effect."+ gearSuit.t2, "8", gearSuit.GetG2()) + "[-]\n";
                }

                if (count > 9)
                {
                    suitInfo = suitInfo + "[08891d]" + TextResource.Instance.FormatedText("suit.effect."+ gearSuit.t3, "10", gearSuit.GetG3()) + "[-]\n";
                }
                else
                {
                    suitInfo = suitInfo + "[b5b6b5]" + TextResource.Instance.FormatedText("suit.effect."+ gearSuit.t3, "10", gearSuit.GetG3()) + "[-]\n";
                }

                transform.Find("eq/SuitInfo/s/SuitName").GetComponent<UILabel>().text = gearSuit.name;
            }

        }else {
            // The suit panel is shown in both branches; here it holds only the "none" line.
            transform.Find("eq/SuitInfo").gameObject.SetActive(true);
        }

        transform.Find("eq/SuitInfo/s/Label").GetComponent<UILabel>().text = suitInfo;
    }
    #endregion
}
