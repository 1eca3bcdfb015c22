using System.Collections.Generic;

/// <summary>
/// A stage of the map (Stage table, RC4 JSON): cid is its id and the progress a player must pass,
/// targetID its boss stage. enemy lists its foes as "name#avator#lv"; a won battle gives exp,
/// gold (coins) and energy (power), and may drop one of dropType.
/// </summary>
public class Stage
{
	public int cid;
	public string name;
	public string icon;
	public string comment;
	public int lv;
	public int targetID;
	public int exp;
	public int gold;
	public int energy;
	public int quantity;
	public int[] dropType;
	public List<string> enemy;

	/// <summary>The stage's foes, ready to fight: quantity of them, drawn from the enemy list.</summary>
	public static List<Character> GetEnemy(Stage stage)
	{
		List<string> pool = new List<string>(stage.enemy);
		List<Character> foes = new List<Character>();
		while (pool.Count > 0 && foes.Count < stage.quantity) {
			int i = UnityEngine.Random.Range(0, pool.Count);
			string[] e = pool[i].Split('#');
			pool.RemoveAt(i);
			Character c = new Character();
			c.Name = e[0];
			c.AvatorID = StringUtils.GetIntValue(e[1]);
			c.Lv = e[2];
			c.InitBasePower();
			foes.Add(c);
		}
		return foes;
	}

	/// <summary>A gear from the drop list, or null when nothing drops (an id of 0 drops nothing).</summary>
	public Gear LootGear()
	{
		if (dropType == null || dropType.Length == 0) {
			return null;
		}
		GearTemplate t = GearDao.GetGearTemplateByID(dropType[UnityEngine.Random.Range(0, dropType.Length)]);
		return t == null ? null : t.ToGear();
	}
}
