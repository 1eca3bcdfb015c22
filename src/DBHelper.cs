/*
 * Runs SQL on a SQLite connection it is handed and keeps every command and reader it makes, so
 * that Finish can close them all while the connection stays open. Each public call holds the lock
 * on DBManager.Gate while it creates or runs a command. A reader from ExecuteQuery is read after
 * that lock is released, and it must be read before Finish, which also empties both lists so the
 * helper can be used again.
 */
using System.Collections.Generic;
using Mono.Data.Sqlite;

/// <summary>
/// One unit of work on the database. Finish closes the commands and readers this helper made and
/// leaves the shared connection open.
/// </summary>
public class DBHelper
{
	private readonly SqliteConnection connection;
	private readonly List<SqliteCommand> commands = new List<SqliteCommand>();
	private readonly List<SqliteDataReader> readers = new List<SqliteDataReader>();

	public DBHelper(SqliteConnection connection)
	{
		this.connection = connection;
	}

	SqliteCommand Command(string sql)
	{
		SqliteCommand cmd = connection.CreateCommand();
		cmd.CommandText = sql;
		commands.Add(cmd);
		return cmd;
	}

	public void Excute(string sql)
	{
		lock (DBManager.Gate) {
			Command(sql).ExecuteNonQuery();
		}
	}

	public SqliteDataReader ExecuteQuery(string sql)
	{
		lock (DBManager.Gate) {
			SqliteDataReader reader = Command(sql).ExecuteReader();
			readers.Add(reader);
			return reader;
		}
	}

	/// <summary>Inserts one row, its values passed as parameters.</summary>
	public void InsertIntoPrepare(string table, string[] columns, string[] values)
	{
		lock (DBManager.Gate) {
			string[] names = new string[columns.Length];
			for (int i = 0; i < names.Length; i++) {
				// Placeholders follow the column order: columns {"a","b"} give "insert into t
				// (a,b) values (@p0,@p1)", and values[i] is bound to @pi, so values needs at least
				// as many entries as columns.
				names[i] = "@p" + i;
			}
			SqliteCommand cmd = Command("insert into " + table + " (" + string.Join(",", columns) + ") values (" + string.Join(",", names) + ")");
			for (int i = 0; i < names.Length; i++) {
				cmd.Parameters.AddWithValue(names[i], values[i]);
			}
			cmd.ExecuteNonQuery();
		}
	}

	public void clearTable(string table)
	{
		Excute("delete from " + table);
	}

	public void Finish()
	{
		lock (DBManager.Gate) {
			foreach (SqliteDataReader reader in readers) {
				if (!reader.IsClosed) {
					reader.Close();
				}
			}
			foreach (SqliteCommand cmd in commands) {
				cmd.Dispose();
			}
			readers.Clear();
			commands.Clear();
		}
	}
}
