/// <summary>
/// One row of the server table: the game servers a player can choose on the Welcome screen.
/// Status: 0 recommended, 1 normal, 2 high load, 3 registration closed, 4 and above offline.
/// </summary>
public class Server
{
	public int id;
	public string name;
	public string ip;
	public int port;
	public int status;
}
