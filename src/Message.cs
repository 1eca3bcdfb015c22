using System.Text;

/// <summary>
/// One line of the socket protocol, as UTF-8 text. A request line is "command sn {json}" and a
/// reply line "command sn code {json}"; sn is "-" for a request sent without a message box.
/// </summary>
public class Message
{
	private readonly string data;

	public Message(byte[] line)
	{
		data = Encoding.UTF8.GetString(line);
	}

	public string getData()
	{
		return data;
	}

	/// <summary>The wire line of a command: the command, then the rest of the message.</summary>
	public static string packMessage(string msg, string command)
	{
		return command + " " + msg + "\n";
	}
}
