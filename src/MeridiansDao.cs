/*
 * Keeps meridian definitions in the Meridian table as RC4-encoded JSON keyed by ID. getMeridians
 * decodes rows into Meridians objects through a static cache. getCirculation reads a circulation
 * through the same lookup, and CleanTable empties both the table and the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using LitJson;

public class MeridiansDao
{
    /// <summary>
    /// Decoded meridians are cached by their own id until CleanTable empties the table.
    /// </summary>
    private static Dictionary<int, Meridians> cache = new Dictionary<int, Meridians>();

    /// <summary>
    /// 获取某个圈的情况
    /// </summary>
    public static Meridians getCirculation(int id)
    {
        // A circulation is the meridian whose id is its number times 1000: circulation 3 reads id
        // 3000.
        id *= 1000;
        return getMeridians(id);
    }

    public static void CleanTable()
    {
        DBHelper dbHelper = DBManager.getDBHelper();

        String sql = "Delete  from Meridian";
        dbHelper.Excute(sql);

        dbHelper.Finish();
        // The rows read before are gone with the table.
        cache.Clear();
    }

    public static void AddEncodedRecord(int id, String content)
    {
        // Parsing first means content that cannot be mapped to Meridians throws before anything is
        // written.
        Meridians meridian = JsonMapper.ToObject<Meridians>(content);
        DBHelper dbHelper = DBManager.getDBHelper();

        String sql = "insert into Meridian (ID, Content) values  (" + id + ", '" + RC4.encode(content, "RC4_KEY_PLACEHOLDER") + "')";
        dbHelper.Excute(sql);

        dbHelper.Finish();
    }

    public static Meridians getMeridians(int id)
    {
        if (cache.ContainsKey(id))
        {
            return cache[id];
        }

        DBHelper dbHelper = DBManager.getDBHelper();
        String sql = "select Content from Meridian " +
                     " WHERE ID =" + id;

        // Execute query
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);
        Meridians meridians = null;
        try
        {
            if (reader != null && reader.Read())
            {
                meridians = JsonMapper.ToObject<Meridians>(RC4.decode(reader.GetString(0), "RC4_KEY_PLACEHOLDER"));
                // Cached under the id in the decoded JSON, so a lookup by a different id misses
                // it.
                cache.Add(meridians.id, meridians);

                reader.Close();

            }

        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
        }
        finally
        {
            dbHelper.Finish();
        }
        return meridians;
    }
}
