/*
 * Turns a login reply into a result string: runTask picks a handler by command ID. Each handler
 * returns "login_error" when a required key is missing or ret is not "0", and null otherwise;
 * handler 2 also copies the name and token into UserInfo.
 */
using LitJson;

public class AuthCommandHandler
{
    public AuthCommandHandler()
    {
    }

    /// <summary>
    /// Any ID other than 1, 2 or 3 returns null without reading msg, the same value a successful
    /// check returns.
    /// </summary>
    public static string runTask(int commandID,JsonData msg)
	{
        switch (commandID)
        {
            case 1:
                return loginGroup(msg);
            case 2:
                return loginServer(msg);
            case 3:
                return loginLJ(msg);
            default:
                return null;
        }
	}

    private static string loginGroup(JsonData msg)
    {
        if (!Global.JsonDataContainsKey(msg, "ret") || msg["ret"].ToString() != "0")
        {
            return "login_error";
        }

        return null;
    }

    private static string loginServer(JsonData msg)
    {
        if (!Global.JsonDataContainsKey(msg, "n") || !Global.JsonDataContainsKey(msg,"token") || !Global.JsonDataContainsKey(msg, "tvaild"))
        {
            return "login_error";
        }

        UserInfo.name = msg["n"].ToString();
        UserInfo.token = msg["token"].ToString();

        // Adds to the value already held rather than replacing it; after the start time
        // Welcome.tryLogin stores, the result is that time plus the reply's tvaild.
        UserInfo.tokenVaild += (int) msg["tvaild"];

        return null;
    }

    private static string loginLJ(JsonData msg)
    {

        if (!Global.JsonDataContainsKey(msg, "ret") || msg["ret"].ToString() != "0")
        {
            return "login_error";
        }

        return null;
        
    }
}
