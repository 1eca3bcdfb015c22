/*
 * Reads and writes the Stage table, where each row's Content is RC4-encoded JSON decoded into
 * Stage objects with LitJson. Every method takes a helper from DBManager, runs one statement and
 * calls Finish. Only GetStage caches; the list queries return fresh objects and leave the cache
 * alone. setValue writes to the config table instead.
 */
using System.Collections.Generic;
using System.Text;
using LitJson;
using Mono.Data.Sqlite;

public class StageDao
{
	
	public StageDao ()
	{
		
	}

	/// <summary>
	/// Filled only by GetStage; CleanTable and AddEncodedRecord leave it as it is, so cached stages
	/// outlive table changes.
	/// </summary>
	private static Dictionary<int,Stage> cache = new Dictionary<int, Stage>();

	/// <summary>
	/// 清除整个记录
	/// </summary>
	public static void CleanTable()
	{
		DBHelper sq = DBManager.getDBHelper();
		
		string sql = "Delete  from Stage";
		
		sq.Excute(sql);
		
		sq.Finish();
		
	}


	public static Stage GetStage(int stageID)
	{

		// A cache hit skips the database entirely. A stage with no row is never cached, so each
		// such call queries again and returns null.
		if(cache.ContainsKey(stageID))
		{

			return cache[stageID];

		}

		DBHelper sq = DBManager.getDBHelper();
		
		string sql = "select Content from Stage  WHERE ID =" + stageID;
		
		SqliteDataReader reader = sq.ExecuteQuery(sql);
		
		Stage stage = null;
		
		if (reader != null && reader.Read())
		{
			
			stage = JsonMapper.ToObject<Stage>( RC4.decode(reader.GetString(0),"RC4_KEY_PLACEHOLDER"));
			
			// Stored under the decoded cid while the lookup above uses stageID, so the two must
			// match for later calls to hit the cache.
			cache.Add(stage.cid,stage);

			reader.Close ();
			
		}
		
		sq.Finish();
		
		return stage;
	}

	/// <summary>
	/// Gets the pve stage group.(BigStageID SmallStage)
	/// </summary>
	/// <returns>The pve stage group.</returns>
	/// <param name="group">Group.</param>
	public static List<Stage> GetPveStageGroup(int group)
	{

		DBHelper sq = DBManager.getDBHelper();

		int[] g = GameUtils.getInstance().StageGroup;

		// StageGroup holds bound pairs: group n covers ids above g[2(n-1)] up to and including
		// g[2(n-1)+1]. Example: group 2 with g[2] = 100 and g[3] = 200 selects ids 101 to 200. A
		// group below 1 makes the index negative.
		string sql = "select Content from Stage  WHERE ID >" +  g[2 * (group - 1)] 
			+ " and ID <= " +  g[2 * (group -1) + 1] + "   order by ID ASC" ;

		SqliteDataReader reader = sq.ExecuteQuery(sql);

		List<Stage> list = new List<Stage>();

		while (reader.Read())
		{
			
			Stage t = JsonMapper.ToObject<Stage>(RC4.decode(reader.GetString(0),"RC4_KEY_PLACEHOLDER"));

			list.Add(t);
			
		}
		
		reader.Close ();
		
		sq.Finish();
		
		return list;

	}

	/// <summary>
	/// Gets all the small pve stages.(所有的小关卡)
	/// </summary>
	/// <returns>The pve stages.</returns>
	public static List<Stage> GetPveStage()
	{
		
		DBHelper sq = DBManager.getDBHelper();
		
		// Only ids below 1000, the set the summary calls small stages.
		string sql = "select Content from Stage  WHERE ID < 1000 order by ID ASC";
		
		SqliteDataReader reader = sq.ExecuteQuery(sql);
		
		List<Stage> list = new List<Stage>();
		
		while (reader.Read())
		{
			
			Stage t = JsonMapper.ToObject<Stage>(RC4.decode(reader.GetString(0),"RC4_KEY_PLACEHOLDER"));
			
			list.Add(t);
			
		}
		
		reader.Close ();
		
		sq.Finish();
		
		return list;
		
	}



	/// <summary>
	/// Gets all record in decoded.
	/// </summary>
	/// <returns>The all record in decoded.</returns>
	public static List<Stage> GetAllRecordInDecoded()
	{
		
		DBHelper sq = DBManager.getDBHelper();
		
		string sql = "select Content from Stage order by ID ASC";
		
		SqliteDataReader reader = sq.ExecuteQuery(sql);
		
		List<Stage> list = new List<Stage> ();
		
		while (reader.Read())
		{
			
			Stage t = JsonMapper.ToObject<Stage>(RC4.decode(reader.GetString(0),"RC4_KEY_PLACEHOLDER"));
			
			list.Add(t);
		}
		
		reader.Close ();
		
		sq.Finish();
		
		return list;
		
	}
	
	/// <summary>
	/// 添加一条加码过的记录
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="content">Content.</param>
	public static  void AddEncodedRecord(int id,string content)
	{
		
		DBHelper sq = DBManager.getDBHelper();
		
		string sql = "insert into Stage (ID, Content) values  (" 
			+ id + ", '" + RC4.encode(content,"RC4_KEY_PLACEHOLDER") + "')";
		
		sq.Excute(sql);
		
		sq.Finish();
	}


	/// <summary>
	/// 设置设备参数
	/// </summary>
	/// <param name="key">键.</param>
	/// <param name="value">值.</param>
	public static void setValue(string key,string value)
	{
		DBHelper helper=DBManager.getDBHelper();
		
		// Key and value are trimmed and single quotes doubled so they fit inside the SQL literals;
		// replace into swaps out a row that conflicts on a unique key.
		string sql="replace into config (`KEY`, `VALUE`) VALUES ('"+key.Trim().Replace("'", "''")+"', '"+value.Trim().Replace("'", "''")+"')";
		
		helper.Excute(sql);
		
		helper.Finish();
	}
	

}
