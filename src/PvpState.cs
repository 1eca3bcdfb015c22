/// <summary>An arena card: rank, looks and power, with the stats to fight it.</summary>
public class PvpState
{
	public int rank;
	public string avator;
	public string lv;
	public string battleUnitName;
	public int power;
	public Character character;

	public void FromCharacter(Character c)
	{
		throw new System.NotImplementedException();
	}

	public Character ToCharacter()
	{
		throw new System.NotImplementedException();
	}
}
