/// <summary>One attack a BattleUnit makes: the attacker's stats, the skill used and what it does.</summary>
public class Attack
{
	/// <summary>Normal strikes; SelfMagic buffs the caster; Juming strikes and bleeds the caster;
	/// Zhiliao heals the caster; Xixue strikes and heals the caster too.</summary>
	public enum AttackType { Normal, SelfMagic, Juming, Zhiliao, Xixue }

	public string From;
	public int Turn;
	public int Atk;
	public int Speed;
	public int Skill;
	public int Stamina;
	public int MinDex;
	public int MaxDex;
	public int Hp;
	public int Crt;
	public int Hit;
	public int Dodge;
	public int Lv;
	public int Target;
	public int SkillID;
	public string SkillName = string.Empty;
	public int FxID;
	public int Damage;
	public int Count = 1;
	public AttackType Type;
	public Buffer Buffer;
	public Dot Dot;

	/// <summary>The hit rate, lowering the foe's dodge. Hit and Crt count in hundredths of a
	/// percent, as gear's Crit does.</summary>
	public float GetHit()
	{
		return Hit / 10000f;
	}

	/// <summary>The crit rate gear gives, added to the rate that skill gives.</summary>
	public float GetCrit()
	{
		return Crt / 10000f;
	}

	/// <summary>
	/// Sets what the attack does: a plain hit deals the attack power plus a damage rolled between
	/// the two dexterities; a skill (see Skill) scales it and gives its kind, hits, buff and dot.
	/// </summary>
	public static Attack MakeAttactWithSkill(Attack attack, int skillId)
	{
		attack.Damage = attack.Atk + UnityEngine.Random.Range(attack.MinDex, attack.MaxDex + 1);
		Skill s = skillId > 0 ? SkillDao.GetSkill(skillId) : null;
		if (s == null) {
			attack.SkillID = 0;
			return attack;
		}
		attack.SkillName = "[CC0000]" + s.name + "[-]";
		attack.Type = s.type;
		attack.FxID = s.fx;
		attack.Count = System.Math.Max(1, s.count);
		attack.Damage = attack.Damage * s.damage / 100;
		attack.Buffer = s.buff;
		if (s.type == AttackType.Zhiliao) {
			attack.Damage = s.heal;
		}
		if (s.type == AttackType.Xixue) {
			attack.Hp = s.heal;
		}
		if (s.dot != null) {
			int damage = s.dot.Type == Dot.DotType.Normal ? System.Math.Max(1, attack.Damage * s.dot.Damage / 100) : s.dot.Damage;
			attack.Dot = Dot.MakeDot(s.dot.Type, damage, s.dot.Round, attack.SkillName);
		}
		return attack;
	}

	/// <summary>A counter-attack on the attacker: one hit of percent of the attack's damage.</summary>
	public static Attack MakeFanjiAttack(Attack attack, int percent)
	{
		Attack f = new Attack();
		f.From = attack.From;
		f.Turn = attack.Turn;
		f.Lv = attack.Lv;
		f.Skill = attack.Skill;
		f.Crt = attack.Crt;
		f.Hit = attack.Hit;
		f.SkillName = "[CC0000]反击[-]";
		f.Damage = attack.Damage * percent / 100;
		return f;
	}
}
