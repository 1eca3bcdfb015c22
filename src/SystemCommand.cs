using LitJson;

/// <summary>Requests about the game itself: versions, resources and the server list.</summary>
public class SystemCommand
{
	public static MessageStructure GetSystemUpdateMessage()
	{
		JsonData d = new JsonData();
		d["platform"] = UnityEngine.Application.platform.ToString();
		return new MessageStructure("GetSystemUpdateMessage", d);
	}
}
