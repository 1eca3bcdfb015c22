using UnityEngine;

/// <summary>
/// The game's tables and small rules: level experience, stage groups, skill slots, gear colours
/// and names, and the battle constants. Static tables sit on the class; the tuning values sit on
/// the one instance from getInstance().
/// </summary>
public class GameUtils
{
	/// <summary>Equipment slots 1 to 13; a gem's slot value names the gem its merge gives.</summary>
	public enum GearPostion { None, Wuqi, Toukui, Yifu, Hushou, Yaodai, Xiezi, Jiezhi, Xiangliang, Pifeng, Huwan, Yupei, Anqi, Zuoqi }

	/// <summary>What an item is made of: values below 5 are gear, the rest bag items.</summary>
	public enum Material { Bu, Pi, Tie, Yu, Jin, Baoshi, Danyao, Xiancao }

	/// <summary>Gear quality; the lower-case name is the border sprite.</summary>
	public enum GearClass { Bai, Lv, Lan, Zi, Chen }

	public static string[] ChineseNumber = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九", "十" };

	/// <summary>Cumulative experience: exp[n] is what reaching level n+1 takes.</summary>
	public static long[] exp = MakeExpTable(100);

	static string[] SchoolNames = { "无门派", "少林", "武当", "峨眉" };

	static GameUtils instance;

	/// <summary>Group names, [0] for a locked group.</summary>
	public string[] StageName = { "未开放", "江南", "塞北", "西域", "东海" };
	/// <summary>Stage id bounds, a pair per group: group n holds the ids above [2n-2] up to [2n-1].</summary>
	public int[] StageGroup = { 0, 10, 10, 20, 20, 30, 30, 40 };
	/// <summary>The level that opens each of the four active-skill slots.</summary>
	public int[] SkillOpenLevel = { 1, 10, 20, 30 };
	/// <summary>NGUI colour codes for the five gear qualities.</summary>
	public string[] gearColor = { "ffffff", "1eff00", "0070dd", "a335ee", "ff8000" };
	public int DodgeRate = 50;
	public int CritRate = 50;
	public int DefRate = 40;

	public static GameUtils getInstance()
	{
		if (instance == null) {
			instance = new GameUtils();
		}
		return instance;
	}

	static long[] MakeExpTable(int levels)
	{
		long[] table = new long[levels];
		for (int i = 1; i < levels; i++) {
			table[i] = table[i - 1] + 100L * i * i;
		}
		return table;
	}

	/// <summary>The index of the last value not above key, or 0 when key is below them all.</summary>
	public static int binarySearch(int[] values, int key)
	{
		long[] longs = new long[values.Length];
		for (int i = 0; i < values.Length; i++) {
			longs[i] = values[i];
		}
		return binarySearch(longs, key);
	}

	public static int binarySearch(long[] values, int key)
	{
		int low = 0, high = values.Length - 1, found = 0;
		while (low <= high) {
			int mid = (low + high) / 2;
			if (values[mid] <= key) {
				found = mid;
				low = mid + 1;
			} else {
				high = mid - 1;
			}
		}
		return found;
	}

	/// <summary>The bonus of a soul level: 1 per level up to 10, then 2 per level.</summary>
	public static int LevelPower(int lv)
	{
		return lv <= 10 ? lv : 10 + (lv - 10) * 2;
	}

	public static string GetSchoolName(int school)
	{
		return school >= 0 && school < SchoolNames.Length ? SchoolNames[school] : SchoolNames[0];
	}

	/// <summary>White and green gear is sold off by itself when it drops.</summary>
	public static bool IsSellAble(Gear g)
	{
		return g.GearClass <= GearClass.Lv;
	}

	public static Color GetClassColor(GearClass c)
	{
		string hex = getInstance().gearColor[(int)c];
		return new Color(System.Convert.ToInt32(hex.Substring(0, 2), 16) / 255f, System.Convert.ToInt32(hex.Substring(2, 2), 16) / 255f, System.Convert.ToInt32(hex.Substring(4, 2), 16) / 255f);
	}

	public static string GetColoredName(string name, GearClass c)
	{
		return "[" + getInstance().gearColor[(int)c] + "]" + name + "[-]";
	}

	/// <summary>Five boss tickets cost 20 cash, and 10 more for each purchase before, up to 200.</summary>
	public int GetBuyBossCoinPrice(int times)
	{
		return Mathf.Min(20 + times * 10, 200);
	}
}
