/*
 * Shows the gear a pet wears in one slot and lists the owned gears that can go there. Load records
 * the slot, rebuilds the current-gear view and fills the grid from Swordman.Instance.GearFilter.
 * Every list item gets LoadCurrentEquipment as its action, so the current-gear view is rebuilt
 * after an item acts. When the view is rebuilt, the gear that was shown before goes back into the
 * list through AddToGrid. Close hides the list, plays the height tween backwards and then destroys
 * the selector.
 */
using UnityEngine;
using System.Collections.Generic;

public class PetGearSelector : MonoBehaviour
{
    private GameUtils.GearPostion _Pos;
    private Callback _callback;

    private void Awake()
    {

    }

    private void LoadCurrentEquipment()
    {
        // The pet equipment store holds two entries per pet: index p*2 for the Jiezhi slot and
        // p*2+1 for the Xiangliang slot. For example, pet 2 uses entries 4 and 5.
        int petPos = Swordman.Instance.Pets.p;
        string currentGearCode = null;
        if (_Pos == GameUtils.GearPostion.Jiezhi)
        {
            currentGearCode = Swordman.Instance.Pets.GetPetEquip(petPos * 2);
        }
        else if (_Pos == GameUtils.GearPostion.Xiangliang)
        {
            currentGearCode = Swordman.Instance.Pets.GetPetEquip(petPos * 2 + 1);
        }
        GameObject currentGear = this.gameObject.transform.Find("GearList/CurrentGear").gameObject;
        if (!string.IsNullOrEmpty(currentGearCode))
        {
            Gear g = Gear.RecoverFromCode(currentGearCode);
            // The placeholder label is shown only when the slot is empty.
            this.gameObject.transform.Find("GearList/CurrentGear/Label").gameObject.SetActive(false);
            GearListItem i = currentGear.GetComponentInChildren<GearListItem>();
            if (i == null)
            {
                i = GearListItem.MakeGearListItem(g, currentGear);
            }
            else
            {
                // The gear shown until now is first added back to the grid, so it can still be
                // chosen after SetupGear replaces it.
                this.AddToGrid(i.GetGearInfo());
                i.SetupGear(g);
            }
            i.IsCurrentEquipment(true);
            i.PetCurrentStyle();
            i.isSaleAble(false);
        }
        else
        {
            this.gameObject.transform.Find("GearList/CurrentGear/Label").gameObject.SetActive(true);
        }
    }

    public void Load(GameUtils.GearPostion postion)
    {
        // _Pos must be set before LoadCurrentEquipment, because it picks the equipment entry from
        // _Pos.
        _Pos = postion;
        LoadCurrentEquipment();
        List<Gear> l = Swordman.Instance.GearFilter(_Pos);
        if (l == null || l.Count == 0)
        {
            this.gameObject.transform.Find("GearList/gears/NoGear").gameObject.SetActive(true);
        }
        else
        {
            UIGrid s = this.gameObject.transform.Find("GearList/gears/Grid").GetComponent<UIGrid>();
            var count = l.Count;
            for (int i = 0; i < count; i++)
            {
                Gear g = l[i];
                GearListItem t = GearListItem.MakeGearListItem(g, s.gameObject);
                t.SetOnAction(LoadCurrentEquipment);
                // The name holds int.MaxValue minus the gear power, so a stronger gear gets a
                // smaller number. For example, power 100 gives "2147483547gs_gear_item".
                t.gameObject.name = (int.MaxValue - g.GetGearPower()) + "gs_gear_item";
                t.TransToPetMode();
                s.Reposition();
            }
        }
    }

    private void AddToGrid(Gear g)
    {
        // A null gear, for example from an empty item, is ignored.
        if (g == null) return;
        UIGrid s = this.gameObject.transform.Find("GearList/gears/Grid").GetComponent<UIGrid>();
        GearListItem t = GearListItem.MakeGearListItem(g, s.gameObject);
        t.SetOnAction(LoadCurrentEquipment);
        t.TransToPetMode();
        s.Reposition();
    }

    public void ShowGears()
    {
        this.gameObject.transform.Find("GearList/gears").gameObject.SetActive(true);
    }

    // Use this for initialization
    private void Start()
    {

    }

    public void SetOnClose(Callback callback)
    {
        _callback = callback;
    }

    public void Close()
    {
        this.gameObject.transform.Find("GearList/gears").gameObject.SetActive(false);
        TweenHeight se = this.gameObject.transform.Find("GearList").GetComponent<TweenHeight>();
        se.SetOnFinished(Exit);
        se.PlayReverse();
        // The close callback runs right away, without waiting for the reverse tween to finish.
        // Exit then destroys the selector when the tween ends.
        if (_callback != null)
        {
            _callback();
        }

    }

    private void Exit()
    {
        Destroy(this.gameObject);
    }
}
