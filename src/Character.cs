/// <summary>
/// Battle stats of a fighter: the player, a pet, a foe or an arena opponent. Stats are numeric
/// strings, as BattleUnit holds them.
/// </summary>
public class Character
{
	public string Name;
	public string Lv = "1";
	public int School;
	public int AvatorID;
	public string Hp = "0";
	public string Maxhp = "0";
	public string Atk = "0";
	public string Def = "0";
	public string Speed = "0";
	public string Skill = "0";
	public string Stamina = "0";
	public string MinDex = "0";
	public string MaxDex = "0";
	public string Crt = "0";
	public string Dodge = "0";
	public string Hit = "0";
	public string Pvp = "0";
	public int[] ZhudongSkill;

	/// <summary>Stats a level gives by school (none, 少林, 武当, 峨眉): hp, atk, def, speed, skill,
	/// stamina, min and max damage.</summary>
	static readonly int[,] Growth = {
		{ 40, 4, 3, 3, 3, 3, 2, 4 },
		{ 50, 4, 5, 2, 3, 4, 2, 4 },
		{ 40, 4, 3, 3, 5, 3, 2, 4 },
		{ 35, 5, 3, 5, 3, 3, 3, 5 },
	};

	/// <summary>Sets the stats a character of its school has at its level.</summary>
	public void InitBasePower()
	{
		int lv = StringUtils.GetIntValue(Lv);
		int s = School >= 0 && School < Growth.GetLength(0) ? School : 0;
		Hp = (100 + Growth[s, 0] * lv).ToString();
		Maxhp = Hp;
		Atk = (10 + Growth[s, 1] * lv).ToString();
		Def = (10 + Growth[s, 2] * lv).ToString();
		Speed = (10 + Growth[s, 3] * lv).ToString();
		Skill = (10 + Growth[s, 4] * lv).ToString();
		Stamina = (10 + Growth[s, 5] * lv).ToString();
		MinDex = (Growth[s, 6] * lv).ToString();
		MaxDex = (Growth[s, 7] * lv).ToString();
	}

	public float GetCritRate()
	{
		return BattleUnit.GetCritRate(StringUtils.GetIntValue(Skill), StringUtils.GetIntValue(Lv)) + StringUtils.GetIntValue(Crt) / 10000f;
	}

	public float GetHitRate()
	{
		return StringUtils.GetIntValue(Hit) / 10000f;
	}

	public float GetDodgeRate()
	{
		return BattleUnit.GetDodgeRate(StringUtils.GetIntValue(Skill), StringUtils.GetIntValue(Lv)) + StringUtils.GetIntValue(Dodge) / 10000f;
	}

	public float GetPvpRate()
	{
		return BattleUnit.GetPvpRate(StringUtils.GetIntValue(Stamina), StringUtils.GetIntValue(Lv)) + StringUtils.GetIntValue(Pvp) / 10000f;
	}

	/// <summary>The power shown for the stats, weighed as a gear's power is.</summary>
	public int GetBattlePower()
	{
		return StringUtils.GetIntValue(Atk) * 2 + StringUtils.GetIntValue(Def) * 2 + StringUtils.GetIntValue(Maxhp) / 5
			+ StringUtils.GetIntValue(Speed) + StringUtils.GetIntValue(Skill) + StringUtils.GetIntValue(Stamina)
			+ StringUtils.GetIntValue(MinDex) + StringUtils.GetIntValue(MaxDex) + StringUtils.GetIntValue(Crt) / 100;
	}

	/// <summary>Adds a gear's stats.</summary>
	public void Add(Gear g)
	{
		Add(g.Hp, g.Atk, g.Def, g.Speed, g.Skill, g.Stamina, g.MinDex, g.MaxDex);
		Crt = StringUtils.IncreaseIntValue(Crt, g.Crit);
	}

	public void Add(int hp, int atk, int def, int speed, int skill, int stamina, int minDex, int maxDex)
	{
		Hp = StringUtils.IncreaseIntValue(Hp, hp);
		Maxhp = Hp;
		Atk = StringUtils.IncreaseIntValue(Atk, atk);
		Def = StringUtils.IncreaseIntValue(Def, def);
		Speed = StringUtils.IncreaseIntValue(Speed, speed);
		Skill = StringUtils.IncreaseIntValue(Skill, skill);
		Stamina = StringUtils.IncreaseIntValue(Stamina, stamina);
		MinDex = StringUtils.IncreaseIntValue(MinDex, minDex);
		MaxDex = StringUtils.IncreaseIntValue(MaxDex, maxDex);
	}
}
