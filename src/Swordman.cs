using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The player's state. The info replies fill it (MessageHandler), the screens read and change it,
/// and the changes reach the server through the silent commands. Currencies and stats are numeric
/// strings, changed through StringUtils; each has an int getter beside it.
/// </summary>
public class Swordman
{
	/// <summary>Extra stats gained from potions.</summary>
	public class ExtPowerInfo
	{
		public string ExtAtk = "0";
		public string ExtSpeed = "0";
		public string ExtDef = "0";
		public string ExtSkill = "0";
		public string ExtStamina = "0";
		public string ExtHp = "0";
		public string ExtMinDex = "0";
		public string ExtMaxDex = "0";
	}

	/// <summary>The active-skill configuration: three groups of four slots, -1 locked, 0 empty.</summary>
	public class SkillInfo
	{
		public List<string> SkillConfig = new List<string> { "0,-1,-1,-1", "0,-1,-1,-1", "0,-1,-1,-1" };
		public int Selected;

		public int[] GetZhuDongSkill()
		{
			string[] ids = SkillConfig[Selected].Split(',');
			int[] skills = new int[ids.Length];
			for (int i = 0; i < ids.Length; i++) {
				skills[i] = StringUtils.GetIntValue(ids[i]);
			}
			return skills;
		}

		public void SetZhuDongSkill(int[] skills)
		{
			SkillConfig[Selected] = string.Join(",", Array.ConvertAll(skills, s => s.ToString()));
		}

		/// <summary>Opens the slots the level has reached and locks the others, in every group.</summary>
		public void Reset(int lvScore, int vip, int school)
		{
			int[] open = GameUtils.getInstance().SkillOpenLevel;
			for (int g = 0; g < SkillConfig.Count; g++) {
				string[] ids = SkillConfig[g].Split(',');
				int[] skills = new int[open.Length];
				for (int i = 0; i < open.Length; i++) {
					int id = i < ids.Length ? StringUtils.GetIntValue(ids[i]) : -1;
					skills[i] = lvScore < open[i] ? -1 : Math.Max(id, 0);
				}
				SkillConfig[g] = string.Join(",", Array.ConvertAll(skills, s => s.ToString()));
			}
		}
	}

	/// <summary>The pets: which are owned (petList), their growth (petExp), the one out (p) and
	/// the ring and necklace each wears (equips[2p], equips[2p+1], gear codes).</summary>
	public class PetInfo
	{
		public int p;
		public int[] petList = new int[4];
		public int[] petExp = new int[4];
		public string[] equips = new string[8];

		public void AddExp()
		{
			petExp[p]++;
		}

		public string GetPetEquip(int slot)
		{
			return equips[slot];
		}

		public string GetActivedEquip(GameUtils.GearPostion pos)
		{
			return equips[p * 2 + (pos == GameUtils.GearPostion.Jiezhi ? 0 : 1)];
		}

		/// <summary>Puts the gear on the pet out; the old one goes back to the bag. Returns the id
		/// of the gear put on, which the server is told of.</summary>
		public int GearUp(Gear g)
		{
			int slot = p * 2 + (g.Postion == GameUtils.GearPostion.Jiezhi ? 0 : 1);
			Gear old = Gear.RecoverFromCode(equips[slot]);
			Instance.RemoveGear(g.Guid);
			if (old != null && old.GearID > 0) {
				Instance.Gears.Add(old);
			}
			equips[slot] = g.ToCode();
			return StringUtils.GetIntValue(g.Guid);
		}
	}

	private static Swordman instance;

	public static Swordman Instance
	{
		get
		{
			if (instance == null) {
				instance = new Swordman();
			}
			return instance;
		}
	}

	/// <summary>Forgets the player, as at start-up or a new sign-in.</summary>
	public static void Reset()
	{
		instance = new Swordman();
	}

	public string Uid = "0";
	public string ScreemName = string.Empty;
	public string Guild = string.Empty;
	public string School = "0";
	public string Lv = "1";
	public string Exp = "0";
	public string Vip = "0";
	public string Root = "0";
	public string Soul = "0";
	public string Step = "0";
	public int MapID = 1;

	public string Coin = "0";
	public string Cash = "0";
	public string Power = "0";
	public string Meridians = "0";
	public string BossCoin = "0";
	public string Godpoint = "0";
	public string Transmigration = "0";
	public string PvpCoin = "0";
	public string AlchemyLv = "0";
	public string AlchemyExp = "0";
	public int BuyBossCoinTimes;

	public List<Gear> Gears = new List<Gear>();
	public int MaxGearCount = 50;
	/// <summary>The codes of the gear worn in slots 1 to 13 (index 0 unused).</summary>
	public string[] Equips = new string[14];
	/// <summary>Bag items by template id: gems, herbs and potions, with their counts.</summary>
	public Dictionary<string, int> Items = new Dictionary<string, int>();

	public ExtPowerInfo ExtPower = new ExtPowerInfo();
	public SkillInfo Skills = new SkillInfo();
	/// <summary>The skills bought in the shop, learnt whatever the level.</summary>
	public List<int> BoughtSkills = new List<int>();
	public PetInfo Pets = new PetInfo();

	/// <summary>Acupoint levels 0 to 7, and the circulation at 8.</summary>
	public int[] Jinmai = new int[9];
	public int[] Roads;
	public int[] roadsMax;
	public JsonData treasure;

	public List<PvpState> PvpEnemys = new List<PvpState>();
	public Character NextPvpEnemy;
	public JsonData OfflineReward;
	public Queue<FlashNews> FlashNews = new Queue<FlashNews>();
	public int MailCount;

	/// <summary>Battles waiting to be fought: a boss stage id, or BattleMode.PVP.</summary>
	public Queue<int> NextBattles = new Queue<int>();

	/// <summary>VIP levels by the points topped up.</summary>
	static readonly int[] VipPoints = { 0, 10, 100, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000 };

	public int GetSchool() { return StringUtils.GetIntValue(School); }
	public int GetCoin() { return StringUtils.GetIntValue(Coin); }
	public int GetCash() { return StringUtils.GetIntValue(Cash); }
	public int GetPower() { return StringUtils.GetIntValue(Power); }
	public int GetMeridians() { return StringUtils.GetIntValue(Meridians); }
	public int GetSoul() { return StringUtils.GetIntValue(Soul); }

	/// <summary>The level the experience has reached, at most the last one whose next level the
	/// table holds (the dashboard reads exp[lv]); Lv follows it.</summary>
	public int GetLevel()
	{
		int lv = Math.Min(GameUtils.binarySearch(GameUtils.exp, (int)Math.Min(StringUtils.GetLongValue(Exp), int.MaxValue)) + 1, GameUtils.exp.Length - 1);
		Lv = lv.ToString();
		return lv;
	}

	public int GetVIP()
	{
		return GameUtils.binarySearch(VipPoints, StringUtils.GetIntValue(Vip));
	}

	/// <summary>The level that opens skills: the level, and 100 for each rebirth.</summary>
	public int GetLvScore()
	{
		return GetLevel() + StringUtils.GetIntValue(Root) * 100;
	}

	public List<Gear> GetGears()
	{
		return Gears;
	}

	public bool IsGearRepoFull()
	{
		return Gears.Count >= MaxGearCount;
	}

	/// <summary>The owned gear for a slot.</summary>
	public List<Gear> GearFilter(GameUtils.GearPostion pos)
	{
		return Gears.FindAll(g => g.Postion == pos);
	}

	public string GetEquip(int pos)
	{
		return pos > 0 && pos < Equips.Length ? Equips[pos] : null;
	}

	public string GetEquip(GameUtils.GearPostion pos)
	{
		return GetEquip((int)pos);
	}

	/// <summary>Wears the gear; the one worn before goes back to the bag. Returns the id of the
	/// gear put on, which the server is told of.</summary>
	public int GearUp(Gear g)
	{
		int pos = (int)g.Postion;
		Gear old = Gear.RecoverFromCode(GetEquip(pos));
		RemoveGear(g.Guid);
		if (old != null && old.GearID > 0) {
			Gears.Add(old);
		}
		Equips[pos] = g.ToCode();
		return StringUtils.GetIntValue(g.Guid);
	}

	/// <summary>Writes a changed gear back where it is: in the bag or in its slot.</summary>
	public void SaveGear(Gear g)
	{
		int i = Gears.FindIndex(x => x.Guid == g.Guid);
		if (i >= 0) {
			Gears[i] = g;
			return;
		}
		for (int pos = 1; pos < Equips.Length; pos++) {
			Gear worn = Gear.RecoverFromCode(Equips[pos]);
			if (worn != null && worn.Guid == g.Guid) {
				Equips[pos] = g.ToCode();
			}
		}
	}

	public void RemoveGear(string guid)
	{
		Gears.RemoveAll(g => g.Guid == guid);
	}

	public int GetJewelleryVolume(string id)
	{
		int n;
		return Items.TryGetValue(id, out n) ? n : 0;
	}

	/// <summary>Adds to an item's count; id "0" (no gem, as a gear without one gives back) adds nothing.</summary>
	public void AddJewellery(string id, int n)
	{
		if (StringUtils.GetIntValue(id) <= 0) {
			return;
		}
		Items[id] = GetJewelleryVolume(id) + n;
	}

	public void CostJewellery(string id, int n)
	{
		Items[id] = GetJewelleryVolume(id) - n;
	}

	public void AddNextBattle(int battle)
	{
		lock (NextBattles) {
			NextBattles.Enqueue(battle);
		}
	}

	/// <summary>The skills the player has learnt: the school's skills up to the level and the skills
	/// bought, as list items.</summary>
	public List<Skill> GetVaildSkill()
	{
		int school = GetSchool();
		int lv = GetLevel();
		List<Skill> skills = SkillDao.GetAllSkills().FindAll(s => s.school == school && s.lv <= lv || BoughtSkills.Contains(s.id));
		foreach (Skill s in skills) {
			s.st = Skill.Style.SkillList;
		}
		return skills;
	}

	/// <summary>The player's battle stats: base by level and school, with gear, meridians and potions.</summary>
	public Character GetCharacter()
	{
		Character c = new Character();
		c.Name = ScreemName;
		c.Lv = GetLevel().ToString();
		c.School = GetSchool();
		c.AvatorID = c.School;
		c.InitBasePower();
		for (int pos = 1; pos < Equips.Length; pos++) {
			AddGear(c, Equips[pos]);
		}
		// An acupoint at level n gives row id*100+n-1: 督脉 atk, 任脉 skill, 冲脉 def, 带脉 stamina,
		// 阴维 hp, 阳维 speed, 阴跷 min and 阳跷 max damage; strength is atk.
		for (int i = 0; i < 8; i++) {
			Meridians m = Jinmai[i] > 0 ? MeridiansDao.getMeridians((i + 1) * 100 + Jinmai[i] - 1) : null;
			if (m != null) {
				c.Add(m.hp, m.strength, m.def, m.speed, m.skill, m.stamina, m.atk, m.maxatk);
			}
		}
		Meridians circle = Jinmai[8] > 0 ? MeridiansDao.getCirculation(Jinmai[8]) : null;
		if (circle != null) {
			c.Add(0, circle.strength, circle.def, circle.speed, circle.skill, circle.stamina, 0, 0);
		}
		c.Add(StringUtils.GetIntValue(ExtPower.ExtHp), StringUtils.GetIntValue(ExtPower.ExtAtk), StringUtils.GetIntValue(ExtPower.ExtDef),
			StringUtils.GetIntValue(ExtPower.ExtSpeed), StringUtils.GetIntValue(ExtPower.ExtSkill), StringUtils.GetIntValue(ExtPower.ExtStamina),
			StringUtils.GetIntValue(ExtPower.ExtMinDex), StringUtils.GetIntValue(ExtPower.ExtMaxDex));
		c.ZhudongSkill = Skills.GetZhuDongSkill();
		return c;
	}

	/// <summary>The stats of the pet out, with its gear: a fighter of the player's level, as strong
	/// as one of half that level and one percent more for each growth.</summary>
	public Character GetPetCharacter()
	{
		int lv = GetLevel();
		Character c = new Character();
		c.Name = TextResource.Instance.Text("pet.name." + Pets.p);
		c.AvatorID = 10 + Pets.p;
		c.Lv = Math.Max(1, lv * (50 + Pets.petExp[Pets.p]) / 100).ToString();
		c.InitBasePower();
		c.Lv = lv.ToString();
		AddGear(c, Pets.GetActivedEquip(GameUtils.GearPostion.Jiezhi));
		AddGear(c, Pets.GetActivedEquip(GameUtils.GearPostion.Xiangliang));
		return c;
	}

	static void AddGear(Character c, string code)
	{
		Gear g = Gear.RecoverFromCode(code);
		if (g != null) {
			c.Add(g);
		}
	}
}
