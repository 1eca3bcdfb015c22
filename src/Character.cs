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

	/// <summary>Sets the stats a character of its school has at its level.</summary>
	public void InitBasePower()
	{
		throw new System.NotImplementedException();
	}

	public float GetCritRate()
	{
		throw new System.NotImplementedException();
	}

	public float GetHitRate()
	{
		throw new System.NotImplementedException();
	}

	public float GetDodgeRate()
	{
		throw new System.NotImplementedException();
	}

	public float GetPvpRate()
	{
		throw new System.NotImplementedException();
	}

	public int GetBattlePower()
	{
		throw new System.NotImplementedException();
	}
}
