/*
 * Keeps road entries in the Roads table, indexed by a main and a sub number, with the whole JSON
 * RC4-encoded in content. Entries are written with AddEncodedRecord after CleanTable empties the
 * table, and read back decoded into Roads objects by both numbers or by main alone.
 */
using System;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using LitJson;

public class RoadsDao
{
    public static void AddEncodedRecord(JsonData r)
    {

        DBHelper dbHelper = DBManager.getDBHelper();
        // main and sub are copied out of the JSON as plain columns for lookup, while the encoded
        // content keeps the full JSON that getRoads returns.
        String sql = "insert into Roads (main, sub, content) values  (" + r["main"].ToString() + "," + r["sub"].ToString() + ", '" + RC4.encode(r.ToJson(), "RC4_KEY_PLACEHOLDER") + "')";
        dbHelper.Excute(sql);

        dbHelper.Finish();
    }

    public static void CleanTable()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        //删除表数据

        String sql = "Delete from Roads";
        dbHelper.Excute(sql);
        dbHelper.Finish();
    }

    /// <summary>
    /// Returns null when no row matches, or when reading or decoding fails, which is logged.
    /// </summary>
    public static Roads getRoads(int main, int sub)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        String sql = "select content from Roads " +
                     " WHERE main =" + main + " and sub = " + sub;
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);
        Roads roads = null;
        try
        {
            if (reader != null && reader.Read())
            {
                roads = JsonMapper.ToObject<Roads>(RC4.decode(reader.GetString(0), "RC4_KEY_PLACEHOLDER"));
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
        return roads;
    }

    /// <summary>
    /// Reads the entry with sub 1 for the given main.
    /// </summary>
    public static Roads getRoads(int main)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        String sql = "select content from Roads " +
                     " WHERE main =" + main + " and sub = 1";
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);
        Roads roads = null;
        try
        {
            if (reader != null && reader.Read())
            {
                roads = JsonMapper.ToObject<Roads>(RC4.decode(reader.GetString(0), "RC4_KEY_PLACEHOLDER"));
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
        return roads;
    }

}
