/*
 * Runs one combatant in a turn-based battle view: it holds the unit's stats, acts on its turn,
 * takes hits and keeps its health label and bar up to date. Reset loads a Character, and SetupTurn
 * must then set the action interval before IsAttackAble is polled each global step. On a true
 * step, MakeAttack first expires buffs and runs damage-over-time effects, then builds an Attack
 * from base stats plus Ext bonuses and resolves self-targeted skill types on the spot. The
 * opponent's TakeAttack rolls dodge, defence and crits, then lowers Hp through ShowDamage or
 * ShowCrit, and Refresh redraws the unit and marks it dead. Battle log lines, counter attacks and
 * screen blinks go to parent objects through SendMessageUpwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUnit : MonoBehaviour
{
    /// <summary>
    /// Reset sets Normal and Refresh sets Dead once Hp falls below 1; no code in this class sets
    /// EmptyUnit.
    /// </summary>
    public enum UnitState
    {
        Normal,
        EmptyUnit,
        Dead,
    }

    #region Game Object Variables
    /// <summary>
    /// Cached in Awake. _Name is the parent for skill-name popups and effect objects.
    /// </summary>
    private GameObject _Head;
    private GameObject _Name;
    #endregion

    #region Basic Status Attibute
    /// <summary>
    /// Base stats are kept as strings and parsed with StringUtils each time they are used. The Ext
    /// fields below are added on top.
    /// </summary>
    private string minDex;
    private string maxDex;
    private string crt;
    private string dodge;
    private string hit;
    private string pvp;
    /// <summary>
    /// Set by Reset and again at the start of each Buzz, which moves the unit back here when the
    /// shake ends.
    /// </summary>
    private Vector3 orgPostion;
    /// <summary>
    /// True while a Buzz shake runs. Further Buzz calls return at once until it is cleared.
    /// </summary>
    private bool buzzing = false;
    private string hp;
    private string maxHp;
    private string atk;
    private string speed;
    private string skill;
    private string stamina;
    private string def;
    private string lv;
    private string battleUnitName;
    private string avator;
    private UnitState state = UnitState.Normal;
    /// <summary>
    /// The "hp/maxHp" label, cached in Awake from the HpInfo child.
    /// </summary>
    private UILabel _HPState;
    /// <summary>
    /// turn is the number of global steps between this unit's actions, set by SetupTurn. attTurn
    /// counts this unit's own actions and picks between attack turns and skill turns.
    /// </summary>
    private int turn = 0;
    private int attTurn = 0;
    private string logName;
    /// <summary>
    /// Active skill IDs, indexed by the skill turn that MakeAttack computes.
    /// </summary>
    private int[] skills = null;
    #endregion

    #region Ext Attribute
    /// <summary>
    /// Flat bonuses from buffs and features, added to the parsed base stats in MakeAttack and
    /// TakeAttack. Clean sets them all back to zero.
    /// </summary>
    private int extAtk = 0;
    private int extSpeed = 0;
    private int extSkill = 0;
    private int extStamina = 0;
    private int extDef = 0;
    private int extMinDex = 0;
    private int extMaxDex = 0;
    private int extMaxHp = 0;
    private int extHit = 0;
    private int extCrt = 0;
    private int extDodge = 0;
    private int extPvp = 0;
    /// <summary>
    /// Both reduce the defender's damage reduction in TakeAttack, in units of 1/10000.
    /// </summary>
    private int extDismiss = 0;
    private int dismiss = 0;
    #endregion

    /// <summary>
    /// Keyed by type, so a unit carries at most one effect of each type. AddDot decides which one
    /// stays.
    /// </summary>
    private Dictionary<Dot.DotType, Dot> dots = new Dictionary<Dot.DotType, Dot>();
    /// <summary>
    /// Keyed by the skill ID that cast the buff, so casting the same skill again replaces the old
    /// buff instead of stacking with it.
    /// </summary>
    private Dictionary<int, Buffer> buffers = new Dictionary<int, Buffer>();
    /// <summary>
    /// Features come from buffs and are checked in MakeAttack and TakeAttack. Because this is a
    /// set, two buffs with the same feature share one entry, and removing either buff removes it.
    /// </summary>
    private HashSet<Skill.Feature> features = new HashSet<Skill.Feature>();

    public void Reset(Character c)
    {
        Clean();

        orgPostion = this.gameObject.transform.localPosition;

        //基本属性
        this.Hp = c.Hp;
        this.MaxHp = this.Hp;
        this.Lv = c.Lv;
        this.Name = c.Name;
        this.MaxHp = c.Maxhp;
        this.Avator = c.AvatorID.ToString();
        this.Stamina = c.Stamina;
        this.Atk = c.Atk;
        this.Speed = c.Speed;
        this.Skill = c.Skill;
        this.Def = c.Def;
        // Turn is left at 0, so SetupTurn must run before IsAttackAble, which takes step % Turn
        // and would divide by zero.
        this.AttTurn = 0;
        this.Turn = 0;
        this.MinDex = c.MinDex;
        this.MaxDex = c.MaxDex;
        this.Crt = c.Crt;
        this.Dodge = c.Dodge;
        this.Hit = c.Hit;
        this.Pvp = c.Pvp;

        //主动技能
        this.skills = c.ZhudongSkill;

        // Sets the bar straight to full with no animation, before Refresh animates it towards the
        // real ratio.
        this.gameObject.transform.Find("ProcessBar").GetComponent<UISlider>().value = 1f;

        HiddenDead();
        this.gameObject.SetActive(true);

        Refresh();

        // This runs after Refresh, so it replaces the Dead state that Refresh sets when the loaded
        // Hp is below 1.
        state = UnitState.Normal;
    }

    /// <summary>
    /// Returns the Attack to send to the opponent. It returns null when the action stays on this
    /// unit (a self buff or a heal), or when a stun or a bleed stops the unit from acting.
    /// </summary>
    public Attack MakeAttack()
    {
        // The counter goes up first, so a unit's first action is number 1, which is an attack
        // turn.
        attTurn++;
        // Buffs tick before the attack is built, so an expiring buff's bonus is gone from this
        // action.
        CheckBuffer();

        // A stunned unit, or one that its bleed has just killed, makes no attack; the caller's
        // Refresh then marks it dead.
        if (CheckDot() || StringUtils.GetIntValue(this.Hp) < 1)
        {
            return null;
        }

        // Raises the base Crt string, not extCrt, so the bonus builds up by 50 on every action.
        // Clean does not undo it; Reset reloads Crt.
        if (this.Features.Contains(global::Skill.Feature.Shaluxin))
        {
            this.Crt = StringUtils.IncreaseIntValue(this.Crt, 50);
        }

        // Each combat value is the base plus its Ext bonus. Hp carries the base MaxHp without
        // ExtMaxHp, and Lv is what the defender uses in its rate formulas.
        Attack attack = new Attack();
        attack.From = this.LogName;
        attack.Turn = attTurn;
        attack.Atk = StringUtils.GetIntValue(Atk) + extAtk;
        attack.Speed = StringUtils.GetIntValue(Speed) + extSpeed;
        attack.Skill = StringUtils.GetIntValue(Skill) + extSkill;
        attack.Stamina = StringUtils.GetIntValue(Stamina) + extStamina;

        attack.MinDex = StringUtils.GetIntValue(MinDex) + extMinDex;
        attack.MaxDex = StringUtils.GetIntValue(MaxDex) + extMaxDex;
        attack.Hp = StringUtils.GetIntValue(MaxHp);
        attack.Crt = StringUtils.GetIntValue(Crt) + extCrt;
        attack.Hit = StringUtils.GetIntValue(Hit) + extHit;
        attack.Dodge = StringUtils.GetIntValue(Dodge) + extDodge;
        attack.Lv = StringUtils.GetIntValue(Lv);
        attack.Target = 1;

        // Odd actions are plain attacks, and even actions use a skill. The skill index cycles
        // through 0 to 4: action 2 uses 0, action 4 uses 1, action 10 uses 4, and action 12 wraps
        // back to 0.
        if ((attTurn - 1) % 2 == 0)
        {
            //攻击回合
        }
        else
        {
            //技能回合
            int skillTurn = ((attTurn - 1) / 2) % 5;
            attack.SkillID = GetSkillID(skillTurn);
        }

        // The attack is replaced by the result of this call, and the result's Type chooses the
        // branch below.
        attack = Attack.MakeAttactWithSkill(attack, attack.SkillID);

        // Lunge animation: a unit with positive x moves 60 left and any other unit moves 60 right.
        // The local orgPostion hides the field, so Buzz's saved position is not changed here.
        TweenPosition tween = this.gameObject.GetComponent<TweenPosition>();
        Vector3 orgPostion = this.gameObject.transform.localPosition;

        if (null != tween)
        {
            tween.from = orgPostion;
            if (orgPostion.x > 0)
            {
                tween.to = new Vector3(orgPostion.x - 60, orgPostion.y, orgPostion.z);
            }
            else
            {
                tween.to = new Vector3(orgPostion.x + 60, orgPostion.y, orgPostion.z);
            }
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        // A self buff changes only this unit, so null is returned and the opponent receives
        // nothing.
        if (attack.Type == Attack.AttackType.SelfMagic)
        {
            //加Buff
            AddBuff(attack.Buffer, attack.SkillID);
            this.SendMessageUpwards("AddBattleLog", BattleLogUtils.MakeSelfMagic(attTurn.ToString(), attack.From, attack.SkillName), SendMessageOptions.DontRequireReceiver);
            PlayFx(attack.FxID);
            attack = null;
        }
        else if (attack.Type == Attack.AttackType.Juming)
        {
            //添加流血DOT
            AddDot(attack.Dot);
            attack.Dot = null;
        }
        else if (attack.Type == Attack.AttackType.Zhiliao)
        {
            //治疗
            int heal = StringUtils.GetIntValue(this.MaxHp) * attack.Damage / 100;
            ShowHeal(heal);
            string log = BattleLogUtils.MakeCannotAttackBattleLog(attTurn.ToString(), this.LogName, attack.SkillName);
            if (attack.Dot != null && this.dots.ContainsKey(Dot.DotType.Normal))
            {
                dots.Remove(Dot.DotType.Normal);
                log += "并且移除了一个流血效果。";
            }
            this.SendMessageUpwards("AddBattleLog", log, SendMessageOptions.DontRequireReceiver);
            attack = null;
        }
        else if (attack.Type == Attack.AttackType.Xixue)
        {
            //吸血
            int heal = StringUtils.GetIntValue(this.MaxHp) * attack.Hp / 100;
            ShowHeal(heal);
            this.SendMessageUpwards("AddBattleLog", BattleLogUtils.MakeCannotAttackBattleLog(attTurn.ToString(), this.LogName, attack.SkillName), SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            // Only casts that carry a buff or a bleed are logged here. Plain hits are logged by
            // the target in TakeAttack.
            if (attack.Buffer != null || attack.Dot != null)
            {
                this.SendMessageUpwards("AddBattleLog", BattleLogUtils.CastSkill(attTurn.ToString(), this.LogName, attack.SkillName), SendMessageOptions.DontRequireReceiver);
            }
        }

        // Adds Lv × 2 to ExtSpeed after every action, and the bonus builds up. It changes
        // attack.Speed on later actions but not Turn, because SetupTurn reads only the base Speed.
        if (this.Features.Contains(global::Skill.Feature.Qianlizhuihun))
        {
            this.ExtSpeed += StringUtils.GetIntValue(this.Lv) * 2;
        }

        // Shows the skill name with the colour markup stripped. Null attacks and plain attacks
        // (SkillID 0) show nothing.
        if (null != attack && attack.SkillID > 0)
        {
            SkillNameFx.Show(_Name, attack.SkillName.Replace("[-]", string.Empty).Replace("[CC0000]", string.Empty));
        }
        return attack;
    }

    /// <summary>
    /// 水平翻转头像，如果是pvp，那么玩家朝向右边
    /// </summary>
    /// <param name="isPvp">If set to <c>true</c> is pvp.</param>
    public void FloppyAvator(bool isPvp)
    {
        // Mirrors the avatar sprite under border/head when isPvp is true, and clears the mirroring
        // otherwise.
        if (isPvp)
        {
            this.gameObject.transform.Find("border/head").GetComponent<UI2DSprite>().flip = UIBasicSprite.Flip.Horizontally;
        }
        else
        {
            this.gameObject.transform.Find("border/head").GetComponent<UI2DSprite>().flip = UIBasicSprite.Flip.Nothing;
        }
    }

    /// <summary>
    /// 检查所有持续效果
    /// </summary>
    private bool CheckDot()
    {
        // Runs every damage-over-time effect once and returns true if a stun succeeded.
        bool isXuanyun = false;

        if (this.Dots.Count < 1)
        {
            return false;
        }

        // The keys are copied first, because the loop removes entries and writes them back, which
        // it could not do while enumerating the live Keys.
        List<Dot.DotType> keys = new List<Dot.DotType>();
        foreach (Dot.DotType t in this.Dots.Keys)
        {
            keys.Add(t);
        }

        for (int i = 0; i < keys.Count; ++i)
        {
            Dot.DotType type = keys[i];
            Dot d = this.Dots[type];

            // An effect acts once for each Round it starts with. With Round 2 it acts, drops to 1,
            // acts again, drops to 0, and is removed on the next check without acting.
            if (d.Round < 1)
            {
                RemoveDot(d);
                continue;
            }

            // For a stun, Damage is the percent chance: 30 stuns on 30 of 100 rolls, and 100
            // always stuns.
            if (type == Dot.DotType.Xuanyun && Random.Range(0, 100) < d.Damage)
            {
                isXuanyun = true;
                this.SendMessageUpwards("AddBattleLog", BattleLogUtils.MakeCannotAttackBattleLog(attTurn.ToString(), this.LogName, d.SkillName), SendMessageOptions.DontRequireReceiver);
            }
            if (type == Dot.DotType.Normal)
            {
                // A bleed deals its Damage as a flat amount through ShowDamage, which lowers Hp.
                ShowDamage(d.Damage);
                this.SendMessageUpwards("AddBattleLog", BattleLogUtils.MakeDotDamageBattleLog(LogName, d.SkillName, d.Damage.ToString()), SendMessageOptions.DontRequireReceiver);
            }

            d.Round--;
            // Written back through AddDot. Its Damage is unchanged, so the >= test passes and the
            // entry is replaced with the updated round count.
            AddDot(d);
        }

        return isXuanyun;
    }

    private void RemoveDot(Dot d)
    {
        if (this.Dots.ContainsKey(d.Type))
        {
            this.Dots.Remove(d.Type);
        }
    }

    /// <summary>
    /// The upper limit for heals: base MaxHp plus the buff bonus.
    /// </summary>
    private int GetMaxHP()
    {
        return StringUtils.GetIntValue(this.MaxHp) + this.ExtMaxHp;
    }

    /// <summary>
    /// Turns a buff template into flat amounts. Most fields are percentages of the current base
    /// stat: Atk 200 with ExtAtk 15 gives 30, with integer division. Crt, Hit, Dodge and Dismiss
    /// are copied as flat values.
    /// </summary>
    private void AddBuff(Buffer buffer, int skillID)
    {
        Buffer buf = new Buffer();
        buf.ExtAtk = StringUtils.GetIntValue(Atk) * buffer.ExtAtk / 100;
        buf.ExtSpeed = StringUtils.GetIntValue(Speed) * buffer.ExtSpeed / 100;
        buf.ExtSkill = StringUtils.GetIntValue(Skill) * buffer.ExtSkill / 100;
        buf.ExtDef = StringUtils.GetIntValue(Def) * buffer.ExtDef / 100;
        buf.ExtCrt = buffer.ExtCrt;
        buf.ExtHit = buffer.ExtHit;
        buf.ExtDodge = buffer.ExtDodge;
        buf.ExtMinDex = StringUtils.GetIntValue(MinDex) * buffer.ExtMinDex / 100;
        buf.ExtMaxDex = StringUtils.GetIntValue(MaxDex) * buffer.ExtMaxDex / 100;
        buf.ExtMaxHp = StringUtils.GetIntValue(MaxHp) * buffer.ExtMaxHp / 100;
        buf.ExtStamina = StringUtils.GetIntValue(Stamina) * buffer.ExtStamina / 100;
        buf.ExtDismiss = buffer.ExtDismiss;
        buf.BuffFeature = buffer.BuffFeature;
        buf.Round = buffer.Round;

        // A buff cast again while it lasts replaces the old one, whose stats go first.
        UnImplicitBuffer(skillID);
        ImplicitBuffer(buf);

        this.Buffers[skillID] = buf;
    }

    /// <summary>
    /// Adds the buff's stored amounts to the Ext bonuses and turns on its feature.
    /// </summary>
    private void ImplicitBuffer(Buffer newBuffer)
    {
        this.ExtAtk += newBuffer.ExtAtk;
        this.ExtSpeed += newBuffer.ExtSpeed;
        this.ExtSkill += newBuffer.ExtSkill;
        this.ExtDef += newBuffer.ExtDef;
        this.ExtCrt += newBuffer.ExtCrt;
        this.ExtHit += newBuffer.ExtHit;
        this.ExtDodge += newBuffer.ExtDodge;
        this.ExtMinDex += newBuffer.ExtMinDex;
        this.ExtMaxDex += newBuffer.ExtMaxDex;
        this.ExtMaxHp += newBuffer.ExtMaxHp;
        this.ExtStamina += newBuffer.ExtStamina;
        this.ExtDismiss += newBuffer.ExtDismiss;
        this.Features.Add(newBuffer.BuffFeature);
    }

    /// <summary>
    /// Takes away exactly the amounts the buff added, then clamps each bonus at zero. Bonuses that
    /// features added separately (Jianmoti, Huandiewu, Qianlizhuihun) are left in place. Also drops
    /// the buff's feature and the buff itself.
    /// </summary>
    private void UnImplicitBuffer(int key)
    {
        if (!Buffers.ContainsKey(key))
        {
            return;
        }

        Buffer oldBuffer = Buffers[key];

        this.ExtAtk -= oldBuffer.ExtAtk;
        this.ExtSpeed -= oldBuffer.ExtSpeed;
        this.ExtSkill -= oldBuffer.ExtSkill;
        this.ExtDef -= oldBuffer.ExtDef;
        this.ExtCrt -= oldBuffer.ExtCrt;
        this.ExtHit -= oldBuffer.ExtHit;
        this.ExtDodge -= oldBuffer.ExtDodge;
        this.ExtMinDex -= oldBuffer.ExtMinDex;
        this.ExtMaxDex -= oldBuffer.ExtMaxDex;
        this.ExtMaxHp -= oldBuffer.ExtMaxHp;
        this.ExtStamina -= oldBuffer.ExtStamina;
        this.ExtDismiss -= oldBuffer.ExtDismiss;

        this.Features.Remove(oldBuffer.BuffFeature);

        this.ExtAtk = this.ExtAtk < 0 ? 0 : this.ExtAtk;
        this.ExtSpeed = this.ExtSpeed < 0 ? 0 : this.ExtSpeed;
        this.ExtSkill = this.ExtSkill < 0 ? 0 : this.ExtSkill;
        this.ExtDef = this.ExtDef < 0 ? 0 : this.ExtDef;
        this.ExtCrt = this.ExtCrt < 0 ? 0 : this.ExtCrt;
        this.ExtHit = this.ExtHit < 0 ? 0 : this.ExtHit;
        this.ExtDodge = this.ExtDodge < 0 ? 0 : this.ExtDodge;
        this.ExtMinDex = this.ExtMinDex < 0 ? 0 : this.ExtMinDex;
        this.ExtMaxDex = this.ExtMaxDex < 0 ? 0 : this.ExtMaxDex;
        this.ExtMaxHp = this.ExtMaxHp < 0 ? 0 : this.ExtMaxHp;
        this.ExtStamina = this.ExtStamina < 0 ? 0 : this.ExtStamina;
        this.ExtDismiss = this.ExtDismiss < 0 ? 0 : this.ExtDismiss;

        Buffers.Remove(key);
    }

    private void CheckBuffer()
    {
        // Buffs that expire are collected and removed after the loop, because UnImplicitBuffer
        // removes entries from Buffers.
        List<int> removeBuffers = new List<int>();
        List<int> keys = new List<int>();
        foreach (int k in this.Buffers.Keys)
        {
            keys.Add(k);
        }

        for (int i = 0; i < keys.Count; ++i)
        {
            int key = keys[i];
            Buffer b = this.Buffers[key];
            // The round count drops before it is checked. A buff cast with Round 3 lasts through
            // the next two of this unit's actions and is gone before the third is built.
            b.Round--;
            if (b.Round < 1)
            {
                removeBuffers.Add(key);
            }
            else
            {
                // Writes the updated buff back under the same key.
                this.Buffers[key] = b;
            }
        }

        foreach (int key in removeBuffers)
        {
            UnImplicitBuffer(key);
        }
    }

    /// <summary>
    /// A new effect of a type the unit already has replaces the old one only if its Damage is at
    /// least as high. A bleed of 50 stays when a bleed of 30 arrives, even if the new one would
    /// last longer.
    /// </summary>
    private void AddDot(Dot dot)
    {
        if (this.Dots.ContainsKey(dot.Type))
        {
            if (dot.Damage >= this.Dots[dot.Type].Damage)
            {
                this.Dots[dot.Type] = dot;
            }
        }
        else
        {
            this.Dots[dot.Type] = dot;
        }
    }

    /// <summary>
    /// Returns 0 (no skill) when the unit has no skill list or the index is past its end. For
    /// example, with 3 skills, skill turns 3 and 4 become plain attacks.
    /// </summary>
    private int GetSkillID(int turn)
    {
        if (this.skills == null)
        {
            return 0;
        }
        if (turn >= skills.Length)
        {
            return 0;
        }
        return this.skills[turn];
    }

    /// <summary>
    /// 根据闪避属性获取闪避率
    /// </summary>
    /// <returns>The dodge rate.</returns>
    /// <param name="skill">Skill.</param>
    /// <param name="lv">Lv.</param>
    public static float GetDodgeRate(int skill, int lv)
    {
        // The rate rises with skill and falls with level. It is 0.5 when skill equals the
        // GameUtils DodgeRate times lv, and it stays between 0 and 1 for positive inputs.
        return 1f * skill / (skill + GameUtils.getInstance().DodgeRate * lv);
    }

    /// <summary>
    /// 根据暴击属性获取暴击率
    /// </summary>
    /// <returns>The crit rate.</returns>
    /// <param name="skill">Skill.</param>
    /// <param name="lv">Lv.</param>
    public static float GetCritRate(int skill, int lv)
    {
        // Same form as GetDodgeRate, using the GameUtils CritRate factor.
        return 1f * skill / (skill + GameUtils.getInstance().CritRate * lv);
    }

    /// <summary>
    /// 根据体力计算pvp胜率
    /// </summary>
    /// <returns>The pvp rate.</returns>
    /// <param name="stamina">Stamina.</param>
    /// <param name="lv">Lv.</param>
    public static float GetPvpRate(int stamina, int lv)
    {
        // The factor is fixed here: stamina 600 at lv 2 gives 600 / (600 + 600) = 0.5.
        int PvpRate = 300;
        return 1f * stamina / (stamina + PvpRate * lv);
    }

    public void TakeAttack(Attack att)
    {
        // The effect is applied before the dodge roll, so a dodged hit still leaves its bleed or
        // stun on the unit.
        if (att.Dot != null)
        {
            AddDot(att.Dot);
        }

        //计算伤害
        int def = StringUtils.GetIntValue(Def) + ExtDef;
        int skill = StringUtils.GetIntValue(Skill) + ExtSkill;

        // Reduction is def / (def + DefRate × the attacker's Lv), scaled down by the combined
        // Dismiss. A combined Dismiss of 2000 keeps 0.8 of the reduction.
        float defRate = 1f * def / (def + GameUtils.getInstance().DefRate * att.Lv) * (1 - (Dismiss + ExtDismiss) / (1f * 10000));
        if (defRate > 0.95f)
        {
            //最多扣伤95%
            defRate = 0.95f;
        }

        // Uses the dodge formula with this unit's Skill and the attacker's Lv, subtracts the
        // attacker's hit bonus, and adds the base Dodge (not ExtDodge) in units of 1/10000.
        // Because the roll lies between 0.001 and 0.999, a rate at or below 0.001 never dodges and
        // one above 0.999 always does.
        float dodeRate = 1f * skill / (skill + GameUtils.getInstance().DodgeRate * att.Lv) - att.GetHit() + StringUtils.GetIntValue(Dodge) / (10000 * 1f);
        if (UnityEngine.Random.Range(0.001f, 0.999f) < dodeRate)
        {
            //闪避
            this.SendMessageUpwards("AddBattleLog", BattleLogUtils.MakeDodgeAttackBattleLog(att.Turn.ToString(), att.From, this.LogName, att.SkillName), SendMessageOptions.DontRequireReceiver);
            ShowDodge();
            return;
        }

        // Damage before variance: att.Damage 100 against a defRate of 0.4 gives 60.
        int damage = Mathf.RoundToInt(att.Damage * (1 - defRate));

        //出现伤害，触发特效
        PlayFx(att.FxID);

        //考虑暴击
        float critRate = 1f * att.Skill / (att.Skill + GameUtils.getInstance().CritRate * StringUtils.GetIntValue(Lv)) + att.GetCrit();
        //判断
        if (Features.Contains(global::Skill.Feature.DamageFree))
        {
            //无伤害
            int heal = Mathf.RoundToInt(0.2f * damage);
            // DamageFree skips all hits and heals 20% of the damage that was computed (60 gives
            // 12). It returns before the feature reactions below.
            ShowHeal(heal);
            this.SendMessageUpwards("AddBattleLog", BattleLogUtils.MakeTakeNoDamageAttack(att.Turn.ToString(), damage.ToString(), this.LogName, att.SkillName, heal), SendMessageOptions.DontRequireReceiver);
            Refresh();
            return;
        }

        // Each hit that lands (not dodged and not DamageFree) adds Lv × 2 to ExtDef, and this
        // builds up until Clean.
        if (Features.Contains(global::Skill.Feature.Jianmoti))
        {
            this.ExtDef += StringUtils.GetIntValue(Lv) * 2;
        }
        if (Features.Contains(global::Skill.Feature.Huandiewu))
        {
            this.extAtk += StringUtils.GetIntValue(Lv) * 2;
        }
        // Sends a counter attack to the parent, built from the incoming attack with 70 passed to
        // MakeFanjiAttack. Target tells the handler whether this unit is the player's side.
        if (Features.Contains(global::Skill.Feature.Feijianzhuiji))
        {
            Fanji f = new Fanji();
            f.Attack = Attack.MakeFanjiAttack(att, 70);
            f.Target = this.isPlayer();
            this.SendMessageUpwards("Fanji", f, SendMessageOptions.DontRequireReceiver);
        }
        // An integer roll from 0 to 99 below 10 triggers on 10% of hits. The counter carries a
        // stun of Damage 100 for one round, which CheckDot always applies.
        if (Features.Contains(global::Skill.Feature.Juese) && Random.Range(0, 100) < 10)
        {
            Fanji f = new Fanji();
            f.Attack = Attack.MakeFanjiAttack(att, 0);
            f.Target = this.isPlayer();
            Dot d = Dot.MakeDot(Dot.DotType.Xuanyun, 100, 1, SkillDao.GetSkill(28).name);
            f.Attack.Dot = d;
            this.SendMessageUpwards("Fanji", f, SendMessageOptions.DontRequireReceiver);
        }

        // Each of att.Count hits rolls between 0.8 and 1.2 of the damage, so 60 becomes 48 to 72.
        // A crit doubles the rolled value, so 60 becomes 120. The crit rate combines the
        // attacker's Skill with this unit's Lv, plus the attacker's own crit bonus.
        for (int i = 0; i < att.Count; ++i)
        {
            int finalDamage = Mathf.RoundToInt(Random.Range(0.8f, 1.2f) * damage);
            if (Random.Range(0.001f, 0.999f) < critRate)
            {
                finalDamage += finalDamage;
                // Unlike ShowDamage, ShowCrit has no check for values below 1.
                ShowCrit(finalDamage, i);
                if (finalDamage > 0)
                {
                    this.SendMessageUpwards("AddBattleLog", BattleLogUtils.MakeTakeCritAttackBattleLog(att.Turn.ToString(), att.From, this.LogName, finalDamage.ToString(), att.SkillName), SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                ShowDamage(finalDamage, i);
                if (finalDamage > 0)
                {
                    this.SendMessageUpwards("AddBattleLog", BattleLogUtils.MakeTakeAttackBattleLog(att.Turn.ToString(), att.From, this.LogName, finalDamage.ToString(), att.SkillName), SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        // A single Refresh after all hits updates the label and checks for death.
        Refresh();
    }

    /// <summary>
    /// 判断是玩家还是怪物
    /// </summary>
    /// <returns><c>true</c>, if player was ised, <c>false</c> otherwise.</returns>
    private bool isPlayer()
    {
        // The side is decided only by the GameObject name, so renaming the object changes which
        // side counters target and how effects are mirrored.
        return this.gameObject.name == "Player" || this.gameObject.name == "Dog";
    }

    /// <summary>
    /// Show特效fx
    /// </summary>
    /// <param name="fxid">特效id</param>
    private void PlayFx(int fxid)
    {
        // An fxid below 1 means there is no effect. The effect is loaded under the name object,
        // its depths are raised to 200/201 to draw on top, and it is turned 180° around Y for the
        // player's side.
        if (fxid < 1)
        {
            return;
        }
        GameObject fx = UILoader.load("Fx/" + fxid, _Name);
        fx.GetComponent<UIWidget>().depth = 200;
        fx.transform.Find("fx").GetComponent<UIWidget>().depth = 201;
        fx.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        if (this.isPlayer())
        {
            fx.transform.localEulerAngles = new Vector3(0, 180, 0);
        }
    }

    /// <summary>
    /// 受击
    /// </summary>
    private IEnumerator Buzz()
    {
        // One shake at a time: the hits of one attack start several in the same frame, and a
        // later one would take the shaken position for the unit's own.
        if (buzzing)
        {
            yield break;
        }
        buzzing = true;
        orgPostion = this.gameObject.transform.localPosition;
        // Four steps at 0.06 s each (−8, +8, −8, +8 on x), about 0.24 s in total, then back to the
        // saved position.
        for (int i = 0; i < 4; ++i)
        {
            if (i % 2 == 0)
            {
                this.gameObject.transform.localPosition = new Vector3(orgPostion.x - 8, orgPostion.y, orgPostion.z);
            }
            else
            {
                this.gameObject.transform.localPosition = new Vector3(orgPostion.x + 8, orgPostion.y, orgPostion.z);
            }
            yield return new WaitForSeconds(0.06f);
        }
        this.gameObject.transform.localPosition = orgPostion;
        buzzing = false;
    }

    /// <summary>
    /// 显示伤害飘血
    /// </summary>
    /// <param name="damage">伤血血量</param>
    private void ShowDamage(int damage)
    {
        // Bleed ticks come through here with no stagger delay.
        if (damage < 1)
        {
            return;
        }
        ShowDamage(damage, 0);
    }

    /// <summary>
    /// Hp drops at once, while the popup is delayed by 0.15 s × count so several hits appear one
    /// after another. The x jitter comes from an integer roll from 0 to 49, which gives −25 to +24.
    /// The popup is destroyed after 1 s.
    /// </summary>
    private void ShowDamage(int damage, int count)
    {
        if (damage < 1)
        {
            return;
        }

        // Starting Buzz by name lets StopCoroutine("Buzz") stop it. The buzzing flag keeps
        // overlapping shakes out.
        this.StartCoroutine("Buzz");

        Hp = StringUtils.DecreaseIntValue(Hp, damage);
        GameObject dex = UILoader.load("Prefab/Dex", this.gameObject.transform.Find("name").gameObject);
        Object.Destroy(dex, 1f);
        dex.GetComponent<UILabel>().depth = this.gameObject.GetComponent<UIWidget>().depth + 50;
        dex.GetComponent<UILabel>().text = damage.ToString();
        TweenPosition pos = dex.GetComponent<TweenPosition>();
        Vector3 to = pos.to;
        pos.delay = 0.15f * count;
        pos.to = new Vector3(to.x + Random.Range(0, 50) - 25, to.y, to.z);
        pos.ResetToBeginning();
        pos.PlayForward();
    }

    /// <summary>
    /// Adds the heal and clamps the result at GetMaxHP, so MaxHp 500 plus ExtMaxHp 50 caps Hp at
    /// 550. Then Refresh runs.
    /// </summary>
    private void ShowHeal(int heal)
    {
        GameObject dex = UILoader.load("Prefab/Heal", this.gameObject.transform.Find("name").gameObject);
        Object.Destroy(dex, 1f);
        dex.GetComponent<UILabel>().depth = this.gameObject.GetComponent<UIWidget>().depth + 50;
        dex.GetComponent<UILabel>().text = "+" + heal;

        int hp = StringUtils.GetIntValue(Hp) + heal;
        if (hp > GetMaxHP())
        {
            Hp = GetMaxHP().ToString();
        }
        else
        {
            Hp = hp.ToString();
        }
        Refresh();
    }

    /// <summary>
    /// Asks a parent to "Blink" and subtracts the damage. Its label depth is +5, not the +50 used
    /// by the other popups.
    /// </summary>
    private void ShowCrit(int damage, int count)
    {
        this.SendMessageUpwards("Blink", SendMessageOptions.DontRequireReceiver);
        Hp = StringUtils.DecreaseIntValue(Hp, damage);
        GameObject crt = UILoader.load("Prefab/Crt", this.gameObject.transform.Find("name").gameObject);
        Object.Destroy(crt, 1f);
        crt.GetComponent<UILabel>().depth = this.gameObject.GetComponent<UIWidget>().depth + 5;
        crt.GetComponent<UILabel>().text = damage.ToString();
        TweenScale scale = crt.GetComponent<TweenScale>();
        scale.delay = 0.15f * count;
        scale.ResetToBeginning();
        scale.PlayForward();
    }

    private void ShowDodge()
    {
        // Shows a "dodge" popup that is destroyed after 1 s.
        GameObject dodge = UILoader.load("Prefab/Dodge", this.gameObject.transform.Find("name").gameObject);
        Object.Destroy(dodge, 1f);
        dodge.GetComponent<UILabel>().depth = this.gameObject.GetComponent<UIWidget>().depth + 50;
        dodge.GetComponent<UILabel>().text = "闪避";
    }

    /// <summary>
    /// 隐藏战亡标记
    /// </summary>
    private void HiddenDead()
    {
        // Turns off the deadMark child.
        GameObject deadMark = this.gameObject.transform.Find("deadMark").gameObject;
        if (null != deadMark)
        {
            deadMark.SetActive(false);
        }
    }

    private void ShowDead()
    {
        // Turns on the deadMark child, which Refresh calls once Hp drops below 1.
        GameObject deadMark = this.gameObject.transform.Find("deadMark").gameObject;
        if (null != deadMark)
        {
            deadMark.SetActive(true);
        }
    }

    private void ShowHidden()
    {
        // Deactivates the whole unit object.
        this.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Awake()
    {
        // These children (HpInfo, border and name) must exist, because every later display call
        // uses them.
        _HPState = this.gameObject.transform.Find("HpInfo").GetComponent<UILabel>();
        _Head = this.gameObject.transform.Find("border").gameObject;
        _Name = this.gameObject.transform.Find("name").gameObject;
    }

    void Start()
    {
    }

    public void Refresh()
    {
        // The label clamps negative Hp to zero: Hp −30 with MaxHp 500 shows "0/500".
        int hp = StringUtils.GetIntValue(Hp);
        int maxHp = StringUtils.GetIntValue(MaxHp);
        if (hp < 0)
        {
            hp = 0;
        }
        this._HPState.text = hp + "/" + maxHp;

        // Only Reset brings a dead unit back to Normal; Refresh never clears Dead.
        if (StringUtils.GetIntValue(Hp) < 1)
        {
            state = UnitState.Dead;
            ShowDead();
        }

        this.StartCoroutine("ShowHpProcess");
    }

    private IEnumerator ShowHpProcess()
    {
        UISlider hpProcess = this.gameObject.transform.Find("ProcessBar").GetComponent<UISlider>();

        int h = StringUtils.GetIntValue(Hp);
        int m = StringUtils.GetIntValue(MaxHp);
        // val is the target fraction. Moving from 1.0 to 0.5, the first step moves 0.5 / 20 =
        // 0.025, and step i = 19 moves whatever remains divided by 1, so the bar ends exactly on
        // val.
        float val = 1f * h / m;

        // Each step moves the bar a share of what is left to the value, so two runs at once (a
        // heal's Refresh and the hit's) end on it instead of adding the change twice.
        for (int i = 0; i < 20; ++i)
        {
            hpProcess.value += (val - hpProcess.value) / (20 - i);
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// 判断是否是出手时间
    /// </summary>
    /// <returns><c>true</c>, if attack able was ised, <c>false</c> otherwise.</returns>
    /// <param name="step">Step.</param>
    public bool IsAttackAble(int step)
    {
        // The Atb slider shows progress through the current interval: with Turn 40, step 50 shows
        // 0.25. The method returns true on steps 0, 40, 80 and so on.
        this.gameObject.transform.Find("Atb").GetComponent<UISlider>().value = 1f * (step % Turn) / Turn;
        return (step % Turn) == 0;
    }

    /// <summary>
    /// 根据速度计算攻击频率
    /// </summary>
    public void SetupTurn(int sumSpeed)
    {
        int unitSpeed = StringUtils.GetIntValue(Speed);
        // A unit with a larger share of the total speed gets a shorter interval. With a total of
        // 300, speed 100 gives round(1 + 66.67) = 68 and speed 200 gives round(1 + 33.33) = 34.
        // The interval never goes below 25, so a lone unit (share 1) waits 25 steps.
        int turn = Mathf.RoundToInt(1 + 100f * (sumSpeed - unitSpeed) / sumSpeed);
        turn = turn < 25 ? 25 : turn;
        this.Turn = turn;
    }

    #region Propertis
    public string Hp
    {
        get
        {
            return hp;
        }
        set
        {
            hp = value;
        }
    }

    public string MaxHp
    {
        get
        {
            return maxHp;
        }
        set
        {
            maxHp = value;
        }
    }

    public string Atk
    {
        get
        {
            return atk;
        }
        set
        {
            atk = value;
        }
    }

    public string Lv
    {
        get
        {
            return lv;
        }
        set
        {
            lv = value;
            // Also shows "Lv" plus the value on the level label.
            this.gameObject.transform.Find("level").GetComponent<UILabel>().text = "Lv" + lv;
        }
    }

    public string Name
    {
        get
        {
            return battleUnitName;
        }
        set
        {
            battleUnitName = value;
            // Also writes the name label.
            this.gameObject.transform.Find("name").GetComponent<UILabel>().text = battleUnitName;
        }
    }

    public string Speed
    {
        get
        {
            return speed;
        }
        set
        {
            speed = value;
        }
    }

    public UnitState State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
        }
    }

    public int Turn
    {
        get
        {
            return turn;
        }
        set
        {
            turn = value;
        }
    }

    public string Avator
    {
        get
        {
            return avator;
        }
        set
        {
            avator = value;
            // Also loads the "avator/" sprite for this ID into the head sprite.
            this.gameObject.transform.Find("border/head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("avator/" + avator);
        }
    }

    public string Skill
    {
        get
        {
            return skill;
        }
        set
        {
            skill = value;
        }
    }

    public int AttTurn
    {
        get
        {
            return attTurn;
        }
        set
        {
            attTurn = value;
        }
    }

    public string Stamina
    {
        get
        {
            return stamina;
        }
        set
        {
            stamina = value;
        }
    }

    public string LogName
    {
        get
        {
            return logName;
        }
        set
        {
            // Reset leaves this unchanged, and it names the unit in every battle log line and in
            // attack.From.
            logName = value;
        }
    }

    public string MinDex
    {
        get
        {
            return minDex;
        }
        set
        {
            minDex = value;
        }
    }

    public string MaxDex
    {
        get
        {
            return maxDex;
        }
        set
        {
            maxDex = value;
        }
    }

    public string Crt
    {
        get
        {
            return crt;
        }
        set
        {
            crt = value;
        }
    }

    public string Dodge
    {
        get
        {
            return dodge;
        }
        set
        {
            dodge = value;
        }
    }

    public string Hit
    {
        get
        {
            return hit;
        }
        set
        {
            hit = value;
        }
    }

    public string Pvp
    {
        get
        {
            return pvp;
        }
        set
        {
            pvp = value;
        }
    }

    public string Def
    {
        get
        {
            return def;
        }
        set
        {
            def = value;
        }
    }

    public int ExtStamina
    {
        get
        {
            return extStamina;
        }
        set
        {
            extStamina = value;
        }
    }

    public int ExtAtk
    {
        get
        {
            return extAtk;
        }
        set
        {
            extAtk = value;
        }
    }

    public int ExtSpeed
    {
        get
        {
            return extSpeed;
        }
        set
        {
            extSpeed = value;
        }
    }

    public int ExtSkill
    {
        get
        {
            return extSkill;
        }
        set
        {
            extSkill = value;
        }
    }

    public int ExtDef
    {
        get
        {
            return extDef;
        }
        set
        {
            extDef = value;
        }
    }

    public int ExtCrt
    {
        get
        {
            return extCrt;
        }
        set
        {
            extCrt = value;
        }
    }

    public int ExtMinDex
    {
        get
        {
            return extMinDex;
        }
        set
        {
            extMinDex = value;
        }
    }

    public int ExtMaxDex
    {
        get
        {
            return extMaxDex;
        }
        set
        {
            extMaxDex = value;
        }
    }

    public int ExtDodge
    {
        get
        {
            return extDodge;
        }
        set
        {
            extDodge = value;
        }
    }

    public int ExtPvp
    {
        get
        {
            return extPvp;
        }
        set
        {
            extPvp = value;
        }
    }

    public int ExtHit
    {
        get
        {
            return extHit;
        }
        set
        {
            extHit = value;
        }
    }

    public int ExtMaxHp
    {
        get
        {
            return extMaxHp;
        }
        set
        {
            extMaxHp = value;
        }
    }

    public Dictionary<Dot.DotType, Dot> Dots
    {
        get
        {
            return dots;
        }
        set
        {
            // The setters replace a whole collection, which is then the one that AddDot, CheckDot
            // and the other methods use.
            dots = value;
        }
    }

    public Dictionary<int, Buffer> Buffers
    {
        get
        {
            return buffers;
        }
        set
        {
            buffers = value;
        }
    }

    public HashSet<Skill.Feature> Features
    {
        get
        {
            return features;
        }
        set
        {
            features = value;
        }
    }

    public int ExtDismiss
    {
        get
        {
            return extDismiss;
        }
        set
        {
            extDismiss = value;
        }
    }

    public int Dismiss
    {
        get
        {
            return dismiss;
        }
        set
        {
            // Reset does not set this, and Clean returns it to zero.
            dismiss = value;
        }
    }

    #endregion
    /// <summary>
    /// Clears only bonuses, effects and features, not base stats, Hp or turn counters. New
    /// collections are created rather than the old ones emptied, so collections handed out earlier
    /// through Dots, Buffers or Features keep their old contents.
    /// </summary>
    public void Clean()
    {
        this.extAtk = 0;
        this.extSpeed = 0;
        this.extSkill = 0;
        this.extStamina = 0;
        this.extDef = 0;
        this.extMinDex = 0;
        this.extMaxDex = 0;
        this.extMaxHp = 0;
        this.extHit = 0;
        this.extCrt = 0;
        this.extDodge = 0;
        this.extPvp = 0;
        this.extDismiss = 0;
        this.dismiss = 0;
        this.dots = new Dictionary<Dot.DotType, Dot>();
        this.buffers = new Dictionary<int, Buffer>();
        this.features = new HashSet<Skill.Feature>();
    }
}
