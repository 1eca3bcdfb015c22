/// <summary>An effect over rounds: a bleed that hurts each round, or a stun (Xuanyun) whose
/// Damage is the chance in percent to lose the turn.</summary>
public class Dot
{
	public enum DotType { Normal, Xuanyun }

	public DotType Type;
	public int Damage;
	public int Round;
	public string SkillName;

	public static Dot MakeDot(DotType type, int damage, int round, string skillName)
	{
		Dot d = new Dot();
		d.Type = type;
		d.Damage = damage;
		d.Round = round;
		d.SkillName = skillName;
		return d;
	}
}
