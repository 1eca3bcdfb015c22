/// <summary>
/// Empty class with only a public parameterless constructor.
/// </summary>
public class TipsDao
{
	public TipsDao ()
	{
	}
}
