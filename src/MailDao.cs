/*
 * Reads and writes the mail table. Rows map to Mail objects by column position: id, from, title,
 * icon, content, send time, attachment, gift and status. Each public method normally takes a
 * DBHelper from DBManager and finishes it. The getGiftInfo and setStatus overloads that accept a
 * DBHelper leave it open, so a caller can run several calls on one helper and then call Finish
 * itself.
 */
using System.Collections.Generic;
using LitJson;
using Mono.Data.Sqlite;

public class MailDao
{
    public static void removeExpired()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // Drops mail whose MAIL_SEND is more than 2592000 below the current value of
        // Global.getTimestamp.
        dbHelper.Excute("delete from mail where MAIL_SEND < " + (Global.getTimestamp() - 2592000));
        dbHelper.Finish();
    }

    public static void delete(int id)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        dbHelper.Excute("delete from mail where MAIL_ID = " + id);
        dbHelper.Finish();
    }

    public static int getMailCount()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        var reader = dbHelper.ExecuteQuery("select count(*) from mail");
        int count = 0;
        if (reader.Read())
        {
            count = reader.GetInt32(0);
        }
        reader.Dispose();
        dbHelper.Finish();
        return count;
    }

    public static Dictionary<string, Mail> getList()
    {
        Dictionary<string, Mail> mailList = new Dictionary<string, Mail>();
        DBHelper dbHelper = DBManager.getDBHelper();
        // Orders by status, lowest first, then by send time, newest first. Each entry is keyed by
        // the mail id as a string.
        SqliteDataReader reader = dbHelper.ExecuteQuery("select * from mail order by MAIL_STATUS ASC, MAIL_SEND DESC");
        while (reader.Read())
        {
            var info = new Mail();
            info.id = reader.GetInt32(0);
            info.from = reader.GetString(1);
            info.title = reader.GetString(2);
            info.icon = reader.GetString(3);
            info.content = reader.GetString(4);
            info.send = reader.GetInt32(5);
            info.attachment = reader.GetString(6);
            info.gift = reader.GetString(7);
            info.status = reader.GetInt32(8);
            mailList.Add(info.id.ToString(), info);
        }
        reader.Dispose();
        dbHelper.Finish();
        return mailList;
    }

    /// <summary>
    /// Returns null when no mail has that id.
    /// </summary>
    public static Mail getInfo(int id)
    {
        var info = new Mail();
        DBHelper dbHelper = DBManager.getDBHelper();
        SqliteDataReader reader = dbHelper.ExecuteQuery("select * from mail where MAIL_ID = " + id);
        if (reader.Read())
        {
            info.id = reader.GetInt32(0);
            info.from = reader.GetString(1);
            info.title = reader.GetString(2);
            info.icon = reader.GetString(3);
            info.content = reader.GetString(4);
            info.send = reader.GetInt32(5);
            info.attachment = reader.GetString(6);
            info.gift = reader.GetString(7);
            info.status = reader.GetInt32(8);
        }
        else
        {
            info = null;
        }
        reader.Dispose();
        dbHelper.Finish();
        return info;
    }

    public static int getIdByGift(string gift)
    {
        int result = 0;
        DBHelper dbHelper = DBManager.getDBHelper();
        // Null is treated as an empty string, and single quotes are doubled to keep the SQL
        // literal intact. Returns 0 when no mail carries the gift.
        SqliteDataReader reader = dbHelper.ExecuteQuery("select * from mail where MAIL_GIFT = '" + (gift ?? string.Empty).Replace("'", "''") + "'");
        if (reader.Read())
        {
            result = reader.GetInt32(0);
        }

        reader.Dispose();
        dbHelper.Finish();

        return result;
    }

    public static string[] getGiftInfo(string gift)
    {
        string[] result = new string[]{string.Empty, string.Empty};
        DBHelper dbHelper = DBManager.getDBHelper();
        result = getGiftInfo(gift, dbHelper);
        dbHelper.Finish();
        return result;
    }

    /// <summary>
    /// Returns the mail id as a string and the attachment column. Both stay empty when no mail
    /// carries the gift.
    /// </summary>
    public static string[] getGiftInfo(string gift, DBHelper dbHelper)
    {
        string[] result = new string[] { string.Empty, string.Empty };
        SqliteDataReader reader = dbHelper.ExecuteQuery("select * from mail where MAIL_GIFT = '" + (gift ?? string.Empty).Replace("'", "''") + "'");
        if (reader.Read())
        {
            result[0] = reader.GetInt32(0).ToString();
            result[1] = reader.GetString(6);
        }
        reader.Dispose();
        return result;
    }

    /// <summary>
    /// This method and getAllGiftContent use the same filter: any status other than 2 and a
    /// non-empty gift.
    /// </summary>
    public static List<string> getAllGift()
    {
        List<string> MailGifts = new List<string>();
        DBHelper dbHelper = DBManager.getDBHelper();
        SqliteDataReader reader = dbHelper.ExecuteQuery("select MAIL_GIFT from mail where MAIL_STATUS <> 2 and MAIL_GIFT <> ''");
        while (reader.Read())
        {
            MailGifts.Add(reader.GetString(0));
        }
        dbHelper.Finish();
        return MailGifts;
    }

    public static List<string> getAllGiftContent()
    {
        List<string> gifts = new List<string>();
        DBHelper dbHelper = DBManager.getDBHelper();
        SqliteDataReader reader = dbHelper.ExecuteQuery("select MAIL_ATTACHMENT from mail where MAIL_STATUS <> 2 and MAIL_GIFT <> ''");
        while (reader.Read())
        {
            gifts.Add(reader.GetString(0));
        }
        dbHelper.Finish();
        return gifts;
    }

    public static void setStatus(int id, int status)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        setStatus(id, status, dbHelper);
        dbHelper.Finish();
    }

    public static void setStatus(int id, int status, DBHelper dbHelper)
    {
        dbHelper.Excute("update mail set MAIL_STATUS = " + status + " where MAIL_ID = " + id);
    }

    public static void setAllReaded()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // After this, getAllGift and getAllGiftContent return nothing until new mail arrives.
        dbHelper.Excute("update mail set MAIL_STATUS = 2");
        dbHelper.Finish();
    }

    /// <summary>
    /// The JSON keys map to columns by position: f to MAIL_FROM, t to MAIL_TITLE, a to MAIL_ICON, c
    /// to MAIL_CONTENT, i to MAIL_SEND and g to MAIL_ATTACHMENT. g is written as JSON text, and a
    /// missing giftId gives an empty MAIL_GIFT. MAIL_ID and MAIL_STATUS are not written, so the
    /// table supplies them.
    /// </summary>
    public static void add(JsonData info)
    {
        DBHelper dbHelper = DBManager.getDBHelper();

        string[] values = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
        values[0] = info["f"].ToString();
        values[1] = info["t"].ToString();
        values[2] = info["a"].ToString();
        values[3] = info["c"].ToString();
        values[4] = info["i"].ToString();
        values[5] = info["g"].ToJson();
        if (!Global.JsonDataContainsKey(info, "giftId"))
        {
            values[6] = string.Empty;
        }
        else
        {
            values[6] = info["giftId"].ToString();
        }

        dbHelper.InsertIntoPrepare("mail", new string[] { "MAIL_FROM", "MAIL_TITLE", "MAIL_ICON", "MAIL_CONTENT", "MAIL_SEND", "MAIL_ATTACHMENT", "MAIL_GIFT" }, values);

        dbHelper.Finish();
    }

}
