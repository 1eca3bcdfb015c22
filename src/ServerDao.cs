/*
 * Keeps the server list in the server table. initServer replaces the table from comma-separated
 * entries, and the lookups read it back into Server objects by column position: id, name, ip, port
 * and status. getServerStatus turns a status number into a display label. Each method takes a
 * DBHelper from DBManager and finishes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

public class ServerDao
{
    public ServerDao()
    {
    }

    public static void initServer(string[] serverInfo)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // The table is cleared first, so after this call it holds only the entries passed in.
        dbHelper.clearTable("server");
        for (int i = 0; i < serverInfo.Length; i++)
        {
            if (!String.IsNullOrEmpty(serverInfo[i]))
            {
                // Each entry must have exactly five fields in column order, such as
                // "7,Name,host,4103,0". Empty entries and entries with any other field count are
                // skipped.
                string[] server = serverInfo[i].Split(new char[] { ',' });
                if (server.Length == 5)
                {
                    dbHelper.InsertIntoPrepare("server", new string[] { "SERVER_ID", "SERVER_NAME", "SERVER_IP", "SERVER_PORT", "SERVER_STATUS" }, server);
                }
            }
        }
        dbHelper.Finish();
    }

    public static Server getServer(int id)
    {
        // Id 0 looks the server up by a fixed ip and port instead of by id.
        if (id == 0)
        {
            return getServerByIp("203.0.113.10", 4103);
        }
        Server server = new Server();
        DBHelper dbHelper = DBManager.getDBHelper();
        SqliteDataReader reader = dbHelper.ExecuteQuery("select * from server where SERVER_ID = " + id);
        if (reader.Read())
        {
            server.id = reader.GetInt32(0);
            server.name = reader.GetString(1);
            server.ip = reader.GetString(2);
            server.port = reader.GetInt32(3);
            server.status = reader.GetInt32(4);
        }
        else
        {
            // The id is set to 0 when no server has the requested id, which callers can test for.
            server.id = 0;
        }
        reader.Dispose();
        dbHelper.Finish();
        return server;
    }

    public static Server getServerByIp(string ip, int port)
    {
        // When no row matches, the Server is returned with none of its fields set here.
        Server server = new Server();
        DBHelper dbHelper = DBManager.getDBHelper();
        SqliteDataReader reader = dbHelper.ExecuteQuery("select * from server where SERVER_IP = '" + (ip ?? string.Empty).Replace("'", "''") + "' and SERVER_PORT = " + port);
        if (reader.Read())
        {
            server.id = reader.GetInt32(0);
            server.name = reader.GetString(1);
            server.ip = reader.GetString(2);
            server.port = reader.GetInt32(3);
            server.status = reader.GetInt32(4);
        }
        reader.Dispose();
        dbHelper.Finish();
        return server;
    }

    public static Server getRecommendServer()
    {
        Server server = new Server();
        DBHelper dbHelper = DBManager.getDBHelper();
        // Picks the lowest status and, among those, the highest id.
        SqliteDataReader reader = dbHelper.ExecuteQuery("select * from server order by SERVER_STATUS ASC, SERVER_ID DESC limit 1");
        if (reader.Read())
        {
            server.id = reader.GetInt32(0);
            server.name = reader.GetString(1);
            server.ip = reader.GetString(2);
            server.port = reader.GetInt32(3);
            server.status = reader.GetInt32(4);
        }
        reader.Dispose();
        dbHelper.Finish();
        return server;
    }

    public static String getServerStatus(int status)
    {
        // Statuses 0 to 3 have their own labels; any other value gets the last label.
        switch(status) {
            case 0:
                return "推荐";
            case 1:
                return "正常";
            case 2:
                return "负载高";
            case 3:
                return "关闭注册";
            default:
                return "离线";
        }
    }

    public static Dictionary<int, Server> getServerList()
    {
        Dictionary<int, Server> serverList = new Dictionary<int, Server>();
        DBHelper dbHelper = DBManager.getDBHelper();
        // The dictionary is keyed by SERVER_ID, and Add throws if an id occurs twice.
        SqliteDataReader reader = dbHelper.ExecuteQuery("select * from server order by SERVER_STATUS ASC");
        while (reader.Read())
        {
            Server server = new Server();
            server.id = reader.GetInt32(0);
            server.name = reader.GetString(1);
            server.ip = reader.GetString(2);
            server.port = reader.GetInt32(3);
            server.status = reader.GetInt32(4);
            serverList.Add(server.id, server);
        }
        reader.Dispose();
        dbHelper.Finish();
        return serverList;
    }
}
