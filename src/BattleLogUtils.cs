/// <summary>
/// The lines of the battle log. Names and skill names come with their NGUI colour codes (a skill
/// name as "[CC0000]name[-]"); an empty skill name is a plain attack.
/// </summary>
public class BattleLogUtils
{
	public static string MakeSelfMagic(string turn, string from, string skill)
	{
		// Every line here except the damage-over-time one starts with the grey turn label from
		// Turn.
		return Turn(turn) + from + "施展" + skill + "，自身得到增益。";
	}

	public static string MakeCannotAttackBattleLog(string turn, string who, string skill)
	{
		return Turn(turn) + who + "受" + skill + "影响，无法攻击。";
	}

	public static string CastSkill(string turn, string who, string skill)
	{
		return Turn(turn) + who + "施展了" + skill + "！";
	}

	public static string MakeDotDamageBattleLog(string who, string skill, string damage)
	{
		// This line has no turn label, and the damage is wrapped in the same red code as in the
		// attack lines.
		return who + "受到" + skill + "的持续伤害，损失[FF0000]" + damage + "[-]点气血。";
	}

	public static string MakeDodgeAttackBattleLog(string turn, string from, string who, string skill)
	{
		// An empty skill falls back to the fixed word for an attack; a null skill throws on
		// Length, as it does in Use.
		return Turn(turn) + who + "闪避了" + from + "的" + (skill.Length > 0 ? skill : "攻击") + "。";
	}

	public static string MakeTakeNoDamageAttack(string turn, string damage, string who, string skill, int heal)
	{
		return Turn(turn) + who + "化解了" + (skill.Length > 0 ? skill : "攻击") + "的" + damage + "点伤害，反而恢复了[00CC00]" + heal + "[-]点气血。";
	}

	public static string MakeTakeCritAttackBattleLog(string turn, string from, string who, string damage, string skill)
	{
		return Turn(turn) + from + Use(skill) + "暴击了" + who + "，造成[FF0000]" + damage + "[-]点伤害！";
	}

	public static string MakeTakeAttackBattleLog(string turn, string from, string who, string damage, string skill)
	{
		return Turn(turn) + from + Use(skill) + "攻击了" + who + "，造成[FF0000]" + damage + "[-]点伤害。";
	}

	static string Turn(string turn)
	{
		// For turn "3" this gives "[999999]第3招[-] ": grey text, then the colour reset, then a
		// space before the rest of the line.
		return "[999999]第" + turn + "招[-] ";
	}

	static string Use(string skill)
	{
		// With an empty skill, the attacker's name runs straight into the verb that follows.
		return skill.Length > 0 ? "使用" + skill : string.Empty;
	}
}
