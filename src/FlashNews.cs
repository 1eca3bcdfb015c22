/// <summary>One news item for the ticker: who it is from and what it says.</summary>
public class FlashNews
{
	public string from;
	public string content;
}
