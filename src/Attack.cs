/// <summary>One attack a BattleUnit makes: the attacker's stats, the skill used and what it does.</summary>
public class Attack
{
	/// <summary>Skills that do not strike: a self buff, a bleed, a heal, a life drain.</summary>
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

	public float GetHit()
	{
		throw new System.NotImplementedException();
	}

	public float GetCrit()
	{
		throw new System.NotImplementedException();
	}

	public static Attack MakeAttactWithSkill(Attack attack, int skillId)
	{
		throw new System.NotImplementedException();
	}

	public static Attack MakeFanjiAttack(Attack attack, int percent)
	{
		throw new System.NotImplementedException();
	}
}
