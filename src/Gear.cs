using System;

/// <summary>
/// One gear or bag item. A worn or owned gear travels as a code, "GearID:Guid:Enhance:Jewellery";
/// its stats come from the template, raised by enhancement and the socketed gem (MakeUp). For bag
/// items Limit holds the count.
/// </summary>
public class Gear
{
	public int GearID;
	public string Guid = "0";
	public string GearName;
	public string Comment;
	public string Icon;
	public GameUtils.GearClass GearClass;
	public GameUtils.GearPostion Postion;
	public GameUtils.Material Material;
	public int Type;
	public int Gearlv;
	public int Limit;
	public int Suit;
	public string Enhance = "0";
	public int Jewellery;
	public int Hp;
	public int Def;
	public int Atk;
	public int Speed;
	public int Skill;
	public int MinDex;
	public int MaxDex;
	public int Stamina;
	public int Crit;

	static string[] MaterialNames = { "布", "皮", "铁", "玉", "金", "宝石", "丹药", "仙草" };
	static string[] PostionNames = { "", "武器", "头盔", "衣服", "护手", "腰带", "鞋子", "戒指", "项链", "披风", "护腕", "玉佩", "暗器", "坐骑" };

	/// <summary>The gear a code names, with its stats made up; a blank gear (no stats) for an empty
	/// slot's code, null for an unknown template.</summary>
	public static Gear RecoverFromCode(string code)
	{
		if (string.IsNullOrEmpty(code)) {
			return new Gear();
		}
		string[] parts = code.Split(':');
		GearTemplate template = GearDao.GetGearTemplateByID(StringUtils.GetIntValue(parts[0]));
		if (template == null) {
			return null;
		}
		Gear g = template.ToGear();
		if (parts.Length > 1) g.Guid = parts[1];
		if (parts.Length > 2) g.Enhance = parts[2];
		if (parts.Length > 3) g.Jewellery = StringUtils.GetIntValue(parts[3]);
		g.MakeUp();
		return g;
	}

	public string ToCode()
	{
		return GearID + ":" + Guid + ":" + Enhance + ":" + Jewellery;
	}

	/// <summary>The same gear with its template's stats: no enhancement and no gem.</summary>
	public Gear GetBaseVersion()
	{
		Gear g = GearDao.GetGearTemplateByID(GearID).ToGear();
		g.Guid = Guid;
		g.Enhance = Enhance;
		g.Jewellery = Jewellery;
		return g;
	}

	/// <summary>Sets the stats from the template: +10% a level of enhancement, then the gem's bonus.</summary>
	public void MakeUp()
	{
		Gear b = GearDao.GetGearTemplateByID(GearID).ToGear();
		int enh = StringUtils.GetIntValue(Enhance);
		Hp = Raise(b.Hp, enh);
		Def = Raise(b.Def, enh);
		Atk = Raise(b.Atk, enh);
		Speed = Raise(b.Speed, enh);
		Skill = Raise(b.Skill, enh);
		MinDex = Raise(b.MinDex, enh);
		MaxDex = Raise(b.MaxDex, enh);
		Stamina = Raise(b.Stamina, enh);
		Crit = Raise(b.Crit, enh);
		if (Jewellery > 0) {
			GearTemplate gem = GearDao.GetGearTemplateByID(Jewellery);
			if (gem != null) {
				AddStat(gem.type, gem.ext);
			}
		}
	}

	static int Raise(int stat, int enhance)
	{
		return stat + stat * enhance / 10;
	}

	/// <summary>Stat types of gems and potions, as a potion raises them: 1 atk, 2 speed, 3 def,
	/// 4 skill, 5 stamina, 6 hp, 7 experience (potions only), 8 both damages, 9 atk, speed, def,
	/// skill and stamina.</summary>
	void AddStat(int type, int value)
	{
		switch (type) {
		case 1: Atk += value; break;
		case 2: Speed += value; break;
		case 3: Def += value; break;
		case 4: Skill += value; break;
		case 5: Stamina += value; break;
		case 6: Hp += value; break;
		case 8: MinDex += value; MaxDex += value; break;
		case 9: Atk += value; Speed += value; Def += value; Skill += value; Stamina += value; break;
		}
	}

	public int GetGearPower()
	{
		return Atk * 2 + Def * 2 + Hp / 5 + Speed + Skill + Stamina + MinDex + MaxDex + Crit / 100;
	}

	/// <summary>The coins a sale gives: by level and quality, and 500 for each enhancement.</summary>
	public int Value()
	{
		return (Gearlv + 1) * 20 * ((int)GearClass + 1) + StringUtils.GetIntValue(Enhance) * 500;
	}

	public string GetMaterialScreemName()
	{
		return GetMaterialScreemName(Material);
	}

	public string GetPostionScreemName()
	{
		return GetPostionScreemName(Postion);
	}

	public static string GetMaterialScreemName(GameUtils.Material m)
	{
		return MaterialNames[(int)m];
	}

	public static string GetPostionScreemName(GameUtils.GearPostion p)
	{
		return (int)p < PostionNames.Length ? PostionNames[(int)p] : string.Empty;
	}
}
