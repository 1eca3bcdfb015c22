/// <summary>Kinds of battle queued with Swordman.AddNextBattle besides a boss stage id.</summary>
public class BattleMode
{
	public const int PVP = -1;
}
