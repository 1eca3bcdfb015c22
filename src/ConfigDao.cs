/*
 * Keeps settings as text in the SQLite config table, one VALUE per KEY. The typed setters convert
 * their value to text and all write through setValue. The typed getters all read through getValue;
 * the int, bool and JSON getters fall back to 0, false or null when the row is missing or
 * unparsable. Each call takes a helper from DBManager and releases it with Finish.
 */
using System;
using System.Data;
using Mono.Data.Sqlite;

public class Config
{


}

public class ConfigDao
{

    public static void setValue(string key, string value)
    {
        DBHelper mydb = DBManager.getDBHelper();
        // Key and value are trimmed and their single quotes doubled so they stay inside the SQL
        // literals; REPLACE INTO overwrites rather than duplicates only where the table's schema
        // makes KEY unique.
        String sql = "replace into config (`KEY`, `VALUE`) VALUES ('" + key.Trim().Replace("'", "''") + "', '" + value.Trim().Replace("'", "''") + "')";
        mydb.Excute(sql);
        mydb.Finish();
    }


   public static void setIntValue(string key , int value )
   {
       setValue(key, value.ToString());
   }

   public static void setBoolValue(string key , bool value)
   {
       if(value)
       {
           // Stored as lowercase "true" or "false", the exact text getBoolValue compares against.
           setValue(key, "true");
       }
       else
       {
           setValue(key, "false");
       }
   }
   public static void setStringValue(string key , string value)
   {
       setValue(key, value);
   }
   public static int getIntValue( string key )
   {
       string status = getValue(key);
       // A missing key gives 0, and so does text that int.TryParse rejects, such as "abc" or a
       // number beyond Int32 range, so 0 cannot tell these cases apart.
       if (string.IsNullOrEmpty(status))
       {
           return 0;
       }

       int i;
       if (int.TryParse(status, out i))
       {
           return i;
       }else
       {
           return 0 ;
       }
   }

   public static Boolean getBoolValue(string key)
   {
       string status = getValue(key);
       // The comparison is case-sensitive: only "true" counts, so "True" or "1" read as false.
       if (!string.IsNullOrEmpty(status) && status.Equals("true"))
       {
           return true;
       }
       return false;
   }

   public static string getStringValue(string key)
   {
       return getValue(key);
   }
   public static LitJson.JsonData getJsonValue(string key)
   {
       string status = getValue(key);
       if (!String.IsNullOrEmpty(status) && !status.Equals(string.Empty))
       {
           return LitJson.JsonMapper.ToObject(status);
       }
       return null;
   }

    public static string getValue(String key)
    {
        DBHelper mydb = DBManager.getDBHelper();
        String sql = "select VALUE from config where KEY = '" + key.Trim().Replace("'", "''") + "';";
        SqliteDataReader reader = mydb.ExecuteQuery(sql);
        string rlt = string.Empty;
        // Only the first matching row is read; with no row the result stays empty, which the typed
        // getters treat as unset.
        if (reader.Read())
        {
            rlt = reader.GetString(0).Trim();
        }
        LoggerHelper.Log("Config ->" + key + " // " + rlt);
        reader.Dispose();
        mydb.Finish();
        return rlt;
    }

    public static void remove(String key)
    {
        DBHelper mydb = DBManager.getDBHelper();
        mydb.Excute("DELETE FROM config WHERE KEY = '" + key.Trim().Replace("'", "''") + "';");
        mydb.Finish();
    }
}
