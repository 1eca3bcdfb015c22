using System.Collections.Generic;
using System.Text;
using LitJson;
using Mono.Data.Sqlite;


/// <summary>
/// 技能表
/// </summary>
public class SkillDao
{

	/// <summary>
	/// Process-wide cache keyed by skill id; entries are added by the load methods and never
	/// removed, including by CleanTable.
	/// </summary>
	private static Dictionary<int, Skill> cache = new Dictionary<int, Skill>();


	/// <summary>
	/// 获取技能组 包括技能的显示排序.如果技能ID小于1则为空技能
	/// </summary>
	/// <returns>The skill group.</returns>
	/// <param name="skillIDs">Skill I ds.</param>
	public static List<Skill> GetSkillGroup(int[] skillIDs)
	{

		int length = skillIDs.Length;

		List<Skill> list = new List<Skill>();

		for (int i = 0; i < length; i++)
		{

			Skill skill = null;
				
			// IDs below 1 mark an empty slot: a blank Skill keeps its position so DisplayOrder
			// still matches the array index.
			if(skillIDs[i] < 1)
			{
				skill = new Skill();
				skill.DisplayOrder = i;
				skill.id = skillIDs[i];
			}
			else
			{
				// LoadSkill always hits the database and returns null when no row matches; such an id
				// keeps its slot as an empty skill.
				skill = LoadSkill (skillIDs[i]) ?? new Skill();
				skill.DisplayOrder = i;
			}
				
			list.Add(skill);

		}

		return list;
	}

	/// <summary>
	/// 技能是否可用 (游戏开始的时会判断這个告诉玩家新技能可用)
	/// </summary>
	/// <returns>The available skill, or null.</returns>
	/// <param name="school">School.</param>
	/// <param name="level">Level.</param>
	public static Skill GetAvailableSkil(int school,int level)
	{
		DBHelper sq = DBManager.getDBHelper();
		
		string sql = "select Content from Skills  WHERE School =" + school +" and Level =" + level;
		
		SqliteDataReader reader = sq.ExecuteQuery(sql);
		
		Skill skill = null;
		
		if (reader != null && reader.Read())
		{
			
			// Only the first row matching school and level is used; any further matches are
			// ignored.
			skill = LitJson.JsonMapper.ToObject<Skill> (RC4.decode (reader.GetString(0),"RC4_KEY_PLACEHOLDER"));
			
			// CacheUp keeps the first instance seen for an id, so a skill already cached is not
			// replaced here.
			CacheUp(skill);
			
			reader.Close ();
			
		}
		
		// The reader is closed only when a row was read; Finish runs either way.
		sq.Finish();
		
		return skill;
	}

	/// <summary>
	/// 清除整个记录
	/// </summary>
	public static void CleanTable()
	{
		DBHelper sq = DBManager.getDBHelper();
		
		string sql = "Delete  from Skills";
		
		sq.Excute(sql);
		
		sq.Finish();
		
	}

	/// <summary>
	/// 添加一条加码过的记录
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="content">Content.</param>
	public static void AddEncodedRecord(int id,string content)
	{
		
		Skill sk = LitJson.JsonMapper.ToObject<Skill> (content);
		
		DBHelper sq = DBManager.getDBHelper();
		
		// The plain JSON supplies Level and School; only Content is stored encoded, so those two
		// columns stay queryable.
		string sql = "insert into Skills (ID, Content,Level, School) values  (" 
			+ id + ", '" + RC4.encode(content,"RC4_KEY_PLACEHOLDER") + "'," + sk.lv + "," + sk.school + ")";
		
		sq.Excute(sql);
		
		sq.Finish();
	}

	/// <summary>
	/// 加载一个技能到内存
	/// </summary>
	/// <returns>The skill.</returns>
	/// <param name="id">Identifier.</param>
	public static Skill LoadSkill(int id)
	{
		DBHelper sq = DBManager.getDBHelper();
		
		string sql = "select Content from Skills  WHERE ID =" + id;
		
		SqliteDataReader reader = sq.ExecuteQuery(sql);
		
		Skill skill = null;
		
		if (reader != null && reader.Read())
		{
			
			skill = LitJson.JsonMapper.ToObject<Skill> (RC4.decode (reader.GetString(0),"RC4_KEY_PLACEHOLDER"));
			
			CacheUp(skill);
			
			reader.Close ();
			
		}
		
		sq.Finish();
		
		return skill;
	}

	/// <summary>
	/// Gets the skill.
	/// </summary>
	/// <returns>The skill.</returns>
	/// <param name="id">Identifier.</param>
	public static Skill GetSkill(int id)
	{
		
		// A cache hit skips the database, so rows changed after first load are not seen until
		// restart.
		if(cache.ContainsKey(id))
		{
			return cache[id];
		}
		
		DBHelper sq = DBManager.getDBHelper();
		
		string sql = "select Content from Skills  WHERE ID =" + id;
		
		SqliteDataReader reader = sq.ExecuteQuery(sql);
		
		Skill skill = null;
		
		if (reader != null && reader.Read())
		{
			
			skill = LitJson.JsonMapper.ToObject<Skill> (RC4.decode (reader.GetString(0),"RC4_KEY_PLACEHOLDER"));
			
			CacheUp(skill);
			
			reader.Close ();
			
		}
		
		sq.Finish();
		
		return skill;
	}


	/// <summary>
	/// Gets the skill by level and school.
	/// </summary>
	/// <returns>The skill by level and school.</returns>
	/// <param name="lv">Lv.</param>
	/// <param name="school">School.</param>
	public static Skill GetSkillByLvAndSchool(int lv,int school)
	{
		
		DBHelper sq = DBManager.getDBHelper();
		
		string sql = "select Content from Skills  WHERE Level =" + lv + " and School = " + school;
		
		SqliteDataReader reader = sq.ExecuteQuery(sql);
		
		Skill skill = null;
		
		if (reader != null && reader.Read())
		{
			
			skill = LitJson.JsonMapper.ToObject<Skill> (RC4.decode (reader.GetString(0),"RC4_KEY_PLACEHOLDER"));
			
			CacheUp(skill);
			
			reader.Close ();
			
		}
		
		sq.Finish();
		
		return skill;
	}


	/// <summary>
	/// Caches up.
	/// </summary>
	/// <param name="sk">Sk.</param>
	public static void CacheUp(Skill sk)
	{
		// First writer wins: a later copy with the same id is dropped, so callers can end up
		// holding different instances.
		if(!cache.ContainsKey(sk.id))
		{
			cache[sk.id] = sk;
		}
	}

	/// <summary>
	/// Gets all record in decoded.
	/// </summary>
	/// <returns>The all record in decoded.</returns>
	public static List<Skill> GetAllSkills()
	{
		
		DBHelper sq = DBManager.getDBHelper();
		
		string sql = "select Content from Skills order by ID ASC";
		
		SqliteDataReader reader = sq.ExecuteQuery(sql);
		
		List<Skill> list = new List<Skill> ();
		
		// Unlike the single-row lookups, a null reader is not checked here.
		while (reader.Read())
		{
			
			Skill t = LitJson.JsonMapper.ToObject<Skill> (RC4.decode (reader.GetString(0),"RC4_KEY_PLACEHOLDER"));
			
			list.Add(t);
		}
			
		reader.Close ();
		
		sq.Finish();
		
		return list;
		
	}
}
