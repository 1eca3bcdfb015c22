/// <summary>
/// A gear or bag item template (Gears table, RC4 JSON). classLevel is the quality, postion the
/// slot (for a gem: the gem its merge gives), material what it is, type the stat a gem or potion
/// raises by ext, lv its level and limit the level that may wear it; the stats are its base.
/// </summary>
public class GearTemplate
{
	public int gear_id;
	public string name;
	public string comment;
	public string icon;
	public int classLevel;
	public int postion;
	public int material;
	public int type;
	public int lv;
	public int limit;
	public int suit;
	public int ext;
	public int hp;
	public int def;
	public int atk;
	public int speed;
	public int skill;
	public int mindex;
	public int maxdex;
	public int stamina;
	public int crit;

	/// <summary>A new gear of this template, with its base stats and no enhancement.</summary>
	public Gear ToGear()
	{
		Gear g = new Gear();
		g.GearID = gear_id;
		g.GearName = name;
		g.Comment = comment;
		g.Icon = icon;
		g.GearClass = (GameUtils.GearClass)classLevel;
		g.Postion = (GameUtils.GearPostion)postion;
		g.Material = (GameUtils.Material)material;
		g.Type = type;
		g.Gearlv = lv;
		g.Limit = limit;
		g.Suit = suit;
		g.Hp = hp;
		g.Def = def;
		g.Atk = atk;
		g.Speed = speed;
		g.Skill = skill;
		g.MinDex = mindex;
		g.MaxDex = maxdex;
		g.Stamina = stamina;
		g.Crit = crit;
		return g;
	}
}
