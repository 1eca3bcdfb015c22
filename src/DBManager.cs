using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Hands out DBHelpers over the game's database, persistentDataPath/Swordman.sqlite. All helpers
/// share one connection, opened on first use, so helpers may nest and a reader left open holds no
/// lock against the next write.
/// </summary>
public class DBManager
{
	private static SqliteConnection connection;
	private static string openPath;
	internal static readonly object Gate = new object();

	public static DBHelper getDBHelper()
	{
		lock (Gate) {
			string path = Path.Combine(Application.persistentDataPath, "Swordman.sqlite");
			if (connection == null || openPath != path) {
				if (connection != null) {
					connection.Close();
				}
				connection = new SqliteConnection("Data Source=" + path);
				connection.Open();
				openPath = path;
			}
			return new DBHelper(connection);
		}
	}
}
