/// <summary>A buff a skill gives its caster for some rounds: stat raises in percent, and a feature.</summary>
public class Buffer
{
	public int ExtAtk;
	public int ExtSpeed;
	public int ExtSkill;
	public int ExtDef;
	public int ExtCrt;
	public int ExtHit;
	public int ExtDodge;
	public int ExtMinDex;
	public int ExtMaxDex;
	public int ExtMaxHp;
	public int ExtStamina;
	public int ExtDismiss;
	public int Round;
	public Skill.Feature BuffFeature;
}
