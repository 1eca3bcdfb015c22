/// <summary>The lines of the battle log.</summary>
public class BattleLogUtils
{
	public static string MakeSelfMagic(string turn, string from, string skill) { throw new System.NotImplementedException(); }
	public static string MakeCannotAttackBattleLog(string turn, string who, string skill) { throw new System.NotImplementedException(); }
	public static string CastSkill(string turn, string who, string skill) { throw new System.NotImplementedException(); }
	public static string MakeDotDamageBattleLog(string who, string skill, string damage) { throw new System.NotImplementedException(); }
	public static string MakeDodgeAttackBattleLog(string turn, string from, string who, string skill) { throw new System.NotImplementedException(); }
	public static string MakeTakeNoDamageAttack(string turn, string damage, string who, string skill, int heal) { throw new System.NotImplementedException(); }
	public static string MakeTakeCritAttackBattleLog(string turn, string from, string who, string damage, string skill) { throw new System.NotImplementedException(); }
	public static string MakeTakeAttackBattleLog(string turn, string from, string who, string damage, string skill) { throw new System.NotImplementedException(); }
}
