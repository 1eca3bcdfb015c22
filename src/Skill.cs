/// <summary>
/// A skill template (Skills table, RC4 JSON). lv and school are the level and school that learn
/// it; classify 1 marks an active skill, any other value a passive one.
/// </summary>
public class Skill
{
	/// <summary>Special effects a skill or buff can carry in battle; None for a buff that only raises stats.</summary>
	public enum Feature { None, Shaluxin, Qianlizhuihun, DamageFree, Jianmoti, Huandiewu, Feijianzhuiji, Juese }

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

	/// <summary>
	/// What the skill does in battle (Attack.MakeAttactWithSkill): the kind of attack, its damage in
	/// percent of a plain hit and its hits, the effect shown (Fx/fx), the percent of max HP a heal or
	/// a life drain gives back, the buff the caster gets, and the dot: a bleed (Damage in percent of
	/// the hit) or a stun (Damage the chance in percent) on the foe, the caster's own bleed for
	/// Juming, and for a heal any dot means a bleed is cleansed.
	/// </summary>
	public Attack.AttackType type;
	public int damage;
	public int count;
	public int fx;
	public int heal;
	public Buffer buff;
	public Dot dot;
}
