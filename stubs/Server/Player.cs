// Stand-in game server: one account's state. Field names are Swordman's, so a reply can hand them
// to the client as they are.
using System.Collections.Generic;
using LitJson;

public class Player
{
	public class ExtPowerInfo
	{
		public string ExtAtk = "0", ExtSpeed = "0", ExtDef = "0", ExtSkill = "0", ExtStamina = "0", ExtHp = "0", ExtMinDex = "0", ExtMaxDex = "0";
	}

	public class SkillInfo
	{
		public List<string> SkillConfig = new List<string> { "0,-1,-1,-1", "0,-1,-1,-1", "0,-1,-1,-1" };
		public int Selected;
	}

	public class PetInfo
	{
		public int p;
		public int[] petList = { 1, 0, 0, 0 };
		public int[] petExp = new int[4];
		public string[] equips = new string[8];
	}

	public string SSOID;
	public string Token;
	public string Uid;
	public string ScreemName = "";
	public string Guild = "";
	public string School = "0";
	public string Lv = "1";
	public string Exp = "0";
	public string Vip = "0";
	public string Root = "0";
	public string Soul = "0";
	public string Step = "1";
	public int MapID = 1;
	public string Coin = "10000";
	public string Cash = "100";
	public string Power = "300";
	public string Meridians = "0";
	public string BossCoin = "5";
	public string Godpoint = "0";
	public string Transmigration = "0";
	public string PvpCoin = "5";
	public string AlchemyLv = "0";
	public string AlchemyExp = "0";
	public int BuyBossCoinTimes;
	/// <summary>A new player wears a sword and a helmet, and has a few gears, gems, potions and herbs.</summary>
	public List<string> Gears = new List<string> { "10101:3:1:0", "10301:4:0:0", "10401:5:0:0", "10501:6:0:0", "10111:7:0:0", "10701:8:0:0" };
	public int MaxGearCount = 50;
	public string[] Equips = { null, "10101:1:0:0", "10201:2:0:0", null, null, null, null, null, null, null, null, null, null, null };
	public Dictionary<string, int> Items = new Dictionary<string, int> { { "31205", 20 }, { "31108", 20 }, { "30101", 5 }, { "30301", 1 }, { "31301", 3 }, { "31307", 2 }, { "31101", 6 }, { "31102", 6 }, { "31103", 6 } };
	public ExtPowerInfo ExtPower = new ExtPowerInfo();
	public SkillInfo Skills = new SkillInfo();
	/// <summary>The skills bought in the shop, learnt whatever the level.</summary>
	public List<int> BoughtSkills = new List<int>();
	public PetInfo Pets = new PetInfo();
	public int[] Jinmai = new int[9];
	public int[] Roads = new int[8];
	public int[] roadsMax = new int[8];
	public JsonData treasure = JsonMapper.ToObject("{\"treasureId\":0,\"treasureList\":[1,-1,-1,1],\"treasureExp\":[0,0,0,0],\"useTime\":0,\"powerHave\":0}");
	/// <summary>The brew: when it ends in server seconds (-1 for none), and its tier.</summary>
	public int AlchemyEnd = -1, AlchemyType;

	/// <summary>The named fields, as the "p" of a reply.</summary>
	public JsonData Fields(params string[] names)
	{
		JsonData p = new JsonData();
		p.SetJsonType(JsonType.Object);
		foreach (string name in names)
		{
			// LitJson reads back only objects and arrays, so texts and numbers are wrapped as they are.
			object v = GetType().GetField(name).GetValue(this);
			p[name] = v is string ? new JsonData((string)v) : v is int ? new JsonData((int)v) : v is JsonData ? (JsonData)v : JsonMapper.ToObject(JsonMapper.ToJson(v));
		}
		return p;
	}

	public int Get(string field) { return int.Parse((string)GetType().GetField(field).GetValue(this)); }
	public void Set(string field, int value) { GetType().GetField(field).SetValue(this, value.ToString()); }
	public void Add(string field, int value) { Set(field, Get(field) + value); }
}
