/// <summary>A counter-attack a BattleUnit sends up to the battle: the attack, and whether the
/// unit countering is on the player's side.</summary>
public class Fanji
{
	public Attack Attack;
	public bool Target;
}
