/// <summary>An arena card: rank, looks and power, with the stats to fight it. It goes to the server
/// and comes back from it as JSON (LitJson maps its public fields).</summary>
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
		avator = c.School.ToString();
		lv = c.Lv;
		battleUnitName = c.Name;
		power = c.GetBattlePower();
		character = c;
	}

	/// <summary>The card's fighter, under the card's name and looks.</summary>
	public Character ToCharacter()
	{
		character.Name = battleUnitName;
		character.AvatorID = StringUtils.GetIntValue(avator);
		return character;
	}
}
