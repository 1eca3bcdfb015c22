/// <summary>
/// A skill template (Skills table, RC4 JSON). lv and school are the level and school that learn
/// it; classify 1 marks an active skill, any other value a passive one.
/// </summary>
public class Skill
{
	/// <summary>Special effects a skill or buff can carry in battle.</summary>
	public enum Feature { Shaluxin, Qianlizhuihun, DamageFree, Jianmoti, Huandiewu, Feijianzhuiji, Juese }

	/// <summary>Where a skill item is shown: the player's slots, the skill list, or the selector.</summary>
	public enum Style { PlayerSkill, SkillList, SkillSelector }

	public int id;
	public string name;
	public string comment;
	public string icon;
	public int lv;
	public int school;
	public int classify;
	public int DisplayOrder;
	public Style st;
}
