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

	/// <summary>The stage's foes, ready to fight.</summary>
	public static List<Character> GetEnemy(Stage stage)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>A gear from the drop list, or null when nothing drops.</summary>
	public Gear LootGear()
	{
		throw new System.NotImplementedException();
	}
}
