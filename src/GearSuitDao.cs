/*
 * Stores gear suits in the GearSuit table as RC4-encoded JSON keyed by SuitID, and turns them back
 * into GearSuit objects. CleanTable and AddEncodedRecord write the table. GetGearSuitByID reads it
 * through a static cache. Each method takes its own DBHelper from DBManager and calls Finish on it
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using LitJson;
public class GearSuitDao
{
    /// <summary>
    /// Filled only by GetGearSuitByID and keyed by the id inside the decoded JSON, not by the
    /// SuitID that was queried. CleanTable leaves it as it is, so suits read earlier keep coming
    /// from here.
    /// </summary>
    private static Dictionary<int, GearSuit> cache = new Dictionary<int, GearSuit>();

    public static void CleanTable()
    {
        DBHelper dbHelper = DBManager.getDBHelper();

        String sql = "Delete  from GearSuit";
        dbHelper.Excute(sql);

        dbHelper.Finish();
    }

    public static void AddEncodedRecord(int id, String content)
    {
        DBHelper dbHelper = DBManager.getDBHelper();

        String sql = "insert into GearSuit (SuitID, Content) values  (" + id + ", '" + RC4.encode(content, "RC4_KEY_PLACEHOLDER") + "')";
        dbHelper.Excute(sql);

        dbHelper.Finish();
    }

    public static GearSuit GetGearSuitByID(int id)
    {
        if (cache.ContainsKey(id))
        {
            return cache[id];
        }

        DBHelper dbHelper = DBManager.getDBHelper();
        String sql = "select Content from GearSuit " +
                     " WHERE SuitID =" + id;

        // Execute query
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);
        GearSuit suit = null;
        try
        {
            if (reader != null && reader.Read())
            {
                suit = JsonMapper.ToObject<GearSuit>(RC4.decode(reader.GetString(0), "RC4_KEY_PLACEHOLDER"));
                // Add throws if this id is already cached. The catch logs it, and the suit
                // assigned just above is still returned.
                cache.Add(suit.id, suit);

                reader.Close();
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
            LoggerHelper.Log("Happend Exception when try to get gear template by id" + id);
        }
        finally
        {
            dbHelper.Finish();
        }
        return suit;
    }

}
