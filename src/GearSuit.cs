/// <summary>
/// A gear set (GearSuit table, RC4 JSON). Wearing 6, 8 or 10 pieces of one set gives the effects
/// named by the text keys t1, t2 and t3, each with its value g1, g2 or g3.
/// </summary>
public class GearSuit
{
	public int id;
	public string name;
	public string t1;
	public string t2;
	public string t3;
	public int g1;
	public int g2;
	public int g3;

	public int GetG1()
	{
		return g1;
	}

	public int GetG2()
	{
		return g2;
	}

	public int GetG3()
	{
		return g3;
	}
}
