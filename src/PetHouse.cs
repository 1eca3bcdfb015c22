/*
 * Shows the pet screen. From here the player switches between four pets, levels up the current pet
 * with a consumable, and opens the gear selector for its two slots. Load is the central refresh:
 * it marks the selected pet, rebuilds the avatar and both gear icons, and through Checked updates
 * the stars, level-up price and stats. _Price is computed in Checked and later read by GrowUp, so
 * Load has to run before the level-up button is used. Pet changes and experience gains are applied
 * locally and also sent to the server.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class PetHouse : MonoBehaviour
{

    /// <summary>
    /// Set whenever the player switches pets. Close checks it but takes no action on it.
    /// </summary>
    private bool petChanged;
    public PetHouse()
    {

    }

    /// <summary>
    /// Loads the prefab under the NGUI root of the given parent and fills it at once with Load.
    /// </summary>
    public static PetHouse CallPetHosue(GameObject parent)
    {
        GameObject ui_root = NGUITools.GetRoot(parent);
        GameObject petHouse = UILoader.load("Prefab/PetHouse", ui_root);
        PetHouse ph = petHouse.GetComponent<PetHouse>();
        ph.Load();
        return ph;
    }

    public void ChangePet(GameObject o)
    {

        // The clicked button's name decides the action: "potion" levels up the pet, and "PetN"
        // selects pet N.
        string petID = o.name;
        if (petID.Equals("potion"))
        {
            GrowUp();
            return;
        }
        // "Pet3" becomes 3, then index 2, because pet indices start at 0.
        int index = StringUtils.GetIntValue(petID.Replace("Pet", string.Empty)) - 1;
        // Only pets with a positive entry in petList are open. For a locked pet, a toast with that
        // pet's text is shown instead.
        if (Swordman.Instance.Pets.petList[index] > 0)
        {
            Swordman.Instance.Pets.p = index;
            TelsavanSocket.SendMessageSilently(SwordmanCommand.ChangePet(index));
            petChanged = true;
            Load();
            return;
        }
        else
        {
            TelsavanToast.MakeToast(TextResource.Instance.Text("pet.notopen." + index), gameObject);
            return;
        }
    }

    private void GrowUp()
    {
        // The button is disabled first so that repeated taps cannot spend twice. It is enabled
        // again on the failure path below, or by Load after a success.
        gameObject.transform.Find("Pet/Action/potion").GetComponent<UIButton>().enabled = false;
        int jw = Swordman.Instance.GetJewelleryVolume("31205");
        // _Price comes from Checked for the current pet's class. For example, class 3 costs 15
        // units.
        if (jw < _Price)
        {
            SwordmanTips.SimpleTip(gameObject, TextResource.Instance.Text("pet.grow.notenough.resource"));
            gameObject.transform.Find("Pet/Action/potion").GetComponent<UIButton>().enabled = true;
            return;
        }
        Swordman.Instance.CostJewellery("31205", _Price);
        // Experience is added locally first, so the Load below already shows the new stars without
        // waiting for the server.
        Swordman.Instance.Pets.AddExp();
        TelsavanSocket.SendMessageSilently(SwordmanCommand.AddPetExp(Swordman.Instance.Pets.p));
        GameObject pa = gameObject.transform.Find("Pet/PetAvator").gameObject;
        UILoader.load("Fx/PetFx", pa);
        Load();
    }

    private void Load()
    {
        int petIndex = Swordman.Instance.Pets.p;

        Checked(petIndex + 1);
        Transform t = this.gameObject.transform.Find("Pet/PetAvator/pet");
        if (null != t)
        {
            // DestroyImmediate removes the old avatar right now, so it is no longer present as a
            // child named "pet" when the new one is created under that name.
            GameObject.DestroyImmediate(t.gameObject);
        }
        GameObject pa = gameObject.transform.Find("Pet/PetAvator").gameObject;

        // Pet indices map to prefabs Pet01 to Pet04. For example, index 0 loads "Prefab/Pet01".
        GameObject g = UILoader.load("Prefab/Pet0" + (petIndex + 1), pa);
        g.name = "pet";
        gameObject.transform.Find("Pet/Action/potion").GetComponent<UIButton>().enabled = true;

        Transform pos1 = gameObject.transform.Find("Pet/PetAvator/pos1");
        Transform pos2 = gameObject.transform.Find("Pet/PetAvator/pos2");
        Transform pos1Gear = pos1.Find("Gear");
        Transform pos2Gear = pos2.Find("Gear");
        // Old gear icons named "Gear" are removed at once, before new ones are made under the same
        // name, so each slot shows only one icon.
        if (pos1Gear != null)
        {
            GameObject.DestroyImmediate(pos1Gear.gameObject);
        }
        if (pos2Gear != null)
        {
            GameObject.DestroyImmediate(pos2Gear.gameObject);
        }
        string pos1Code = Swordman.Instance.Pets.GetActivedEquip(GameUtils.GearPostion.Jiezhi);
        string pos2Code = Swordman.Instance.Pets.GetActivedEquip(GameUtils.GearPostion.Xiangliang);
        // If a slot has no active equipment, its hint marker is shown in place of an icon.
        if (!string.IsNullOrEmpty(pos1Code))
        {
            this.gameObject.transform.Find("Pet/PetAvator/pos1/tip").gameObject.SetActive(false);
            Gear g1 = Gear.RecoverFromCode(pos1Code);
            GearIcon gi = GearIcon.MakeGearIcon(pos1.gameObject, g1);
            gi.name = "Gear";
        }
        else
        {
            this.gameObject.transform.Find("Pet/PetAvator/pos1/tip").gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(pos2Code))
        {
            this.gameObject.transform.Find("Pet/PetAvator/pos2/tip").gameObject.SetActive(false);
            Gear g1 = Gear.RecoverFromCode(pos2Code);
            GearIcon gi = GearIcon.MakeGearIcon(pos2.gameObject, g1);
            gi.name = "Gear";
        }
        else
        {
            this.gameObject.transform.Find("Pet/PetAvator/pos2/tip").gameObject.SetActive(true);
        }
    }


    public void ShowGearSelector(GameObject o)
    {
        // The avatar is hidden while the selector is open. SetOnClose(Load) later destroys this
        // hidden avatar and creates a new one.
        Transform t = this.gameObject.transform.Find("Pet/PetAvator/pet");
        if (null != t)
        {
            t.gameObject.SetActive(false);
        }
        string slotName = o.name;
        int petPos = Swordman.Instance.Pets.p;

        // pos1 opens the selector for the Jiezhi slot and pos2 for Xiangliang. Any other name does
        // nothing except hide the avatar.
        if (slotName.Equals("pos1"))
        {
            GameObject petGear = UILoader.load("Prefab/PetGearSelector", this.gameObject);
            PetGearSelector ps = petGear.GetComponent<PetGearSelector>();
            ps.Load(GameUtils.GearPostion.Jiezhi);
            ps.SetOnClose(Load);
        }
        else if (slotName.Equals("pos2"))
        {
            GameObject petGear = UILoader.load("Prefab/PetGearSelector", this.gameObject);
            PetGearSelector ps = petGear.GetComponent<PetGearSelector>();
            ps.Load(GameUtils.GearPostion.Xiangliang);
            ps.SetOnClose(Load);
        }
    }

    /// <summary>
    /// x is 1-based, from 1 to 4, and matches the objects Pet1 to Pet4. The chosen pet is enlarged
    /// to 1.2 and drawn in white, while the others stay at normal size in gray.
    /// </summary>
    private void Checked(int x)
    {
        for (int i = 1; i < 5; i++)
        {

            GameObject gr = this.gameObject.transform.Find("Pet/PetSelector/PetList/Pet" + i).gameObject;
            UI2DSprite hi = gr.GetComponentInChildren<UI2DSprite>();

            UISprite bgSprite = gr.GetComponent<UISprite>();
            if (i == x)
            {
                bgSprite.transform.localScale = new Vector3(1.2F, 1.2F, 1.2F);
                hi.color = Color.white;
             
                gr.transform.Find("Selected").gameObject.SetActive(true);
                // The experience value holds both class and stars: class = cc/10+1 and stars =
                // cc%10. For example, cc=23 gives class 3 with 3 stars.
                int cc = Swordman.Instance.Pets.petExp[x - 1];
                int cl = cc / 10 + 1;


                UIGrid g = this.gameObject.transform.Find("Pet/Stars/Grid").GetComponent<UIGrid>();
                // Above 38 the level-up controls are hidden. At 39, the pet is class 4 with 9
                // stars.
                if (cc > 38)
                {
                    this.gameObject.transform.Find("Pet/Action").gameObject.SetActive(false);

                }
                else
                {
                    this.gameObject.transform.Find("Pet/Action").gameObject.SetActive(true);

                }

                List<Transform> cs = g.GetChildList();
                for (int j = 0; j < cs.Count; j++)
                {
                    // Old stars are destroyed right away so that the following AddChild and
                    // Reposition work only with the new ones.
                    GameObject.DestroyImmediate(cs[j].gameObject);
                }
                int jw = Swordman.Instance.GetJewelleryVolume("31205");
                // The price is 5 per class, and the label shows it as price/owned. For example,
                // class 2 with 7 owned shows "10/7" in red.
                _Price = cl * 5;
                this.gameObject.transform.Find("Pet/Action/potion/icon/Label").GetComponent<UILabel>().text = _Price+"/"+jw;

                if (jw < _Price)
                {
                    this.gameObject.transform.Find("Pet/Action/potion/icon/Label").GetComponent<UILabel>().color = Color.red;
                }
                else
                {
                    this.gameObject.transform.Find("Pet/Action/potion/icon/Label").GetComponent<UILabel>().color = Color.white;
                }
                for (int j = 0; j < cc % 10; j++)
                {
                    GameObject gs = UILoader.load("Prefab/Star", g.gameObject);
                    g.AddChild(gs.transform);

                }
                g.Reposition();
                // The stats box gets the 0-based pet ID and the same class as the name line.
                ShowInfo(x - 1, cc / 10 + 1);
                gameObject.transform.Find("Pet/Stars/Name").GetComponent<UILabel>().text = TextResource.Instance.Text("pet.class.name." + cl) + " " + TextResource.Instance.Text("pet.name." + (x - 1)) + "(Lv. " + Swordman.Instance.GetLevel() + ")";
            }
            else
            {
                gr.transform.Find("Selected").gameObject.SetActive(false);
                bgSprite.transform.localScale = Vector3.one;
                hi.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Written by Checked and read by GrowUp. It holds the consumable count that the current pet's
    /// next level-up costs.
    /// </summary>
    private int _Price;

    private void ShowInfo(int petID, int petClass)
    {
        Character c = Swordman.Instance.GetPetCharacter();
        StringBuilder sb = new StringBuilder ();
        // The stat lines use NGUI colour tags: [rrggbb] starts a colour and [-] ends it.
        sb.Append ("[900000]力道:[-] ").Append (" [004c1b]").Append (c.Atk).Append ("[-]\n");
        sb.Append ("[900000]护甲:[-] ").Append (" [004c1b]").Append (c.Def).Append ("[-]\n");
        sb.Append ("[900000]筋骨:[-] ").Append (" [004c1b]").Append (c.Stamina).Append ("[-]\n");
        sb.Append ("[900000]身法:[-] ").Append (" [004c1b]").Append (c.Speed).Append ("[-]\n");
        sb.Append ("[900000]武学:[-] ").Append (" [004c1b]").Append (c.Skill).Append ("[-]\n");

        // The effect text is looked up by pet ID and class. For example, pet 1 in class 3 uses
        // "pet.effect.1.3".
        sb.Append ("\n[723906]").Append (TextResource.Instance.Text ("pet.effect." + petID + "." + petClass));
        gameObject.transform.Find ("Pet/Info/Detail").GetComponent<UILabel> ().text = sb.ToString ();
    }

    private void Start()
    {
        // Pets 1 to 4 get the avatar sprites 10 to 13, in that order.
        gameObject.transform.Find("Pet/PetSelector/PetList/Pet1/Head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("avator/10");
        gameObject.transform.Find("Pet/PetSelector/PetList/Pet2/Head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("avator/11");
        gameObject.transform.Find("Pet/PetSelector/PetList/Pet3/Head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("avator/12");
        gameObject.transform.Find("Pet/PetSelector/PetList/Pet4/Head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("avator/13");
    }

    private void Update()
    {

    }

    private void ShowGrowProcess()
    {

    }
    public void Close()
    {
        // The panel shrinks back with its scale tween and is destroyed in Exit once the tween has
        // finished.
        TweenScale se = this.gameObject.transform.Find("Pet").GetComponent<TweenScale>();
        se.SetOnFinished(Exit);
        se.PlayReverse();
        if (petChanged)
        {
        }
    }

    private void Exit()
    {
        Destroy(this.gameObject);
    }
}
