/*
 * Manages the Treasure table of (id, lv, content) rows, where content is RC4-encoded JSON.
 * AddEncodedRecord takes id and lv from the JSON itself and stores the whole object. getTreasure
 * reverses this for one id and lv pair, logging any failure and returning null.
 */
using System.Globalization;
using LitJson;
using Mono.Data.Sqlite;

public class TreasureDao
{
	public TreasureDao ()
	{
	}

	public static void AddEncodedRecord(JsonData r)
	{
		DBHelper sq = DBManager.getDBHelper ();
		// Quotes in the encoded text are doubled so the string literal stays intact.
		string sql = "insert into Treasure (id, lv, content) values  (" + ToIntegerLiteral(r["id"]) + 
			"," + ToIntegerLiteral(r["lv"]) + ", '" +
				RC4.encode(r.ToJson(),"RC4_KEY_PLACEHOLDER").Replace("'", "''") + "')";
		
		sq.Excute (sql);
		
		sq.Finish ();

	}
	
	private static string ToIntegerLiteral(JsonData value)
	{
		// Parsing and reprinting lets only a plain integer reach the SQL. For example, "  42 "
		// becomes 42, while non-numeric text makes long.Parse throw before the statement runs.
		long n = long.Parse(value.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
		return n.ToString(CultureInfo.InvariantCulture);
	}
	
	public static  void CleanTable()
	{
		DBHelper sq = DBManager.getDBHelper ();
		
		string sql = "Delete from Treasure";
		
		sq.Excute (sql);
		
		sq.Finish ();
		
	}

	public static void CreateTable()
	{
		DBHelper sq = DBManager.getDBHelper ();
		string sql = "create table if not exists Treasure (id integer,lv integer,content text) ";
		
		sq.Excute (sql);
		
		sq.Finish ();
	}

	/// <summary>
	/// Gets the treasure.
	/// </summary>
	/// <returns>The treasure.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="lv">Lv.</param>
	public static Treasure getTreasure(int id,int lv)
	{
		
		DBHelper sq = DBManager.getDBHelper ();
		
		string sql = "select content from Treasure  WHERE id =" + id + " and lv = "  + lv;
		
		SqliteDataReader reader = sq.ExecuteQuery (sql);
		Treasure target = null;
		
		try {
			
			if (reader != null && reader.Read ()) {
				
				target = LitJson.JsonMapper.ToObject<Treasure> (RC4.decode (reader.GetString (0),"RC4_KEY_PLACEHOLDER"));

				reader.Close ();
				
			} 
			
		} catch(System.Exception e) {
			
			LoggerHelper.LogException(e);
			
		} finally {

			sq.Finish ();
			
		}
		
		return target;
	}


}
