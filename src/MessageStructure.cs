using LitJson;

/// <summary>
/// A request to the game server: its command and payload, and the serial number a message box
/// gives it. The signed-in player's uid and token ride along with every request.
/// </summary>
public class MessageStructure
{
	public string sn;

	private readonly string command;
	private readonly JsonData data;

	public MessageStructure(string command, JsonData data)
	{
		this.command = command;
		this.data = data;
	}

	public string toCommand()
	{
		JsonData body = new JsonData();
		body["uid"] = UserInfo.uid ?? string.Empty;
		body["tk"] = UserInfo.token ?? string.Empty;
		body["d"] = data;
		return Message.packMessage((string.IsNullOrEmpty(sn) ? "-" : sn) + " " + body.ToJson(), command);
	}
}
