/*
 * Keeps gear templates as RC4-encoded JSON rows in the Gears table. AddEncodedRecord encodes and
 * inserts; GetGearTemplateByID decodes a row with the same key string and maps it to a
 * GearTemplate. Parsed templates go into a static cache so repeat lookups skip the database.
 * CleanTable empties the table but leaves that cache as it is.
 */
using System;
using System.Data;
using Mono.Data.Sqlite;
using System.Collections.Generic;


//装备数据加解密
public class GearDao
{
    //存储模版
    private static Dictionary<int,GearTemplate> cache = new Dictionary<int ,GearTemplate>();


    public static void CleanTable()
    {
        DBHelper sqlconn = DBManager.getDBHelper();

        string sql = "Delete  from Gears";

        sqlconn.Excute(sql);

        sqlconn.Finish();

    }

    public static void AddEncodedRecord(Int32 id , string content)
    {
        DBHelper sqlconn = DBManager.getDBHelper();

        string sql = "insert into Gears (GID, Content) values  (" + id + ", '" + RC4.encode(content, "RC4_KEY_PLACEHOLDER")+ "')";
       
        sqlconn.Excute(sql);

        sqlconn.Finish();

    }

    public static GearTemplate  GetGearTemplateByID(Int32 id)
    {
        if (cache.ContainsKey(id)) return cache[id]; 
        DBHelper sqlconn = DBManager.getDBHelper();
        string sql = "select Content from Gears  WHERE GID =" + id;
       
        SqliteDataReader reader = sqlconn.ExecuteQuery(sql);



        GearTemplate template = null;

        try
        {
            // A missing row returns null and is not cached, so the same id is queried again on the
            // next call.
            if (reader != null && reader.Read())
            {
                template = LitJson.JsonMapper.ToObject<GearTemplate>(RC4.decode(reader.GetString(0), "RC4_KEY_PLACEHOLDER"));
                // The template is cached under its own gear_id; if Add throws on a key already
                // present, the catch logs it and the parsed template is still returned.
                cache.Add(template.gear_id , template);
                reader.Close();
            }

        }
        catch (Exception e)
        {

            LoggerHelper.LogException(e);
            LoggerHelper.Log("Happend Exception when try to get gear template by id"+id);
        }
        finally
        {
            sqlconn.Finish();
        }

        return template;

    }
}
