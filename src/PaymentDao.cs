/*
 * Stores purchase receipts in the iap table and reads purchasable products from the product table.
 * Receipts are added, listed as TradeRecord objects with their local IAP_ID, and removed by that
 * id. Products map to TradeProduct by column position, and only rows with USEABLE = 1 are ever
 * returned. Each method takes a DBHelper from DBManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using LitJson;
public class PaymentDao {
    public PaymentDao() {
    }

    public static void addTradeInfo(string iapReceipt) {
        DBHelper dbHelper = DBManager.getDBHelper();
        // The receipt goes inside a double-quoted literal with inner double quotes doubled, and a
        // null receipt is stored as an empty string. The statement runs through ExecuteQuery, and
        // its reader is closed at once.
        var reader = dbHelper.ExecuteQuery("insert into iap (IAP_INFO) values (\"" + (iapReceipt ?? string.Empty).Replace("\"", "\"\"") + "\")");
        reader.Close();
    }

    public static void removeTradeRecord(string tradeID) {
        DBHelper dbHelper = DBManager.getDBHelper();
        int tradeLocalID;
        // A tradeID that does not parse leaves 0, so the delete targets IAP_ID 0.
        int.TryParse(tradeID, out tradeLocalID);
        var reader = dbHelper.ExecuteQuery("DELETE FROM iap where IAP_ID = " + tradeLocalID);
        reader.Close();
    }

    public static List<TradeRecord> getAllTradeRecords() {
        List<TradeRecord> list = new List<TradeRecord>();
        DBHelper dbHelper = DBManager.getDBHelper();
        var reader = dbHelper.ExecuteQuery("select IAP_ID, IAP_INFO from iap");
        while (reader != null && reader.Read()) {
            TradeRecord record = new TradeRecord();
            record.TradeLocalID = reader.GetInt32(0);
            record.TradeReceipt = reader.GetString(1);
            list.Add(record);
        }
        return list;
    }

    public static List<TradeProduct> getAllProducts() {
        DBHelper dbHelper = DBManager.getDBHelper();
        // Only usable products are listed, with the highest PRODUCT_SORT first. Columns 0 to 8
        // feed the fields in the order selected.
        var reader = dbHelper.ExecuteQuery(
            "select " +
            "PRODUCT_NAME, " +
            "PRODUCT_TITLE, " +
            "PRODUCT_COMMENT," +
            "PRODUCT_COIN , " +
            "PRODUCT_CASH , " +
            "PRODUCT_PRICE, " +
            "PRODUCT_ICON , " +
            "PRODUCT_ID, " +
            "CHANNEL from product where USEABLE = 1 order by PRODUCT_SORT desc");
        List<TradeProduct> ret = new List<TradeProduct>();
        while (reader != null && reader.Read()) {
            TradeProduct product = new TradeProduct();
            product.ProductName = reader.GetString(0);
            product.Title = reader.GetString(1);
            product.Comment = reader.GetString(2);
            product.Coin = reader.GetInt32(3);
            product.Cash = reader.GetInt32(4);
            product.Price = reader.GetInt32(5);
            product.ProductIcon = reader.GetString(6);
            product.ProductID = reader.GetInt32(7);
            product.Channel = reader.GetInt32(8);
            ret.Add(product);
        }
        reader.Close();
        return ret;
    }

    public static TradeProduct getProduct(int productID) {
        // The number is formatted and parsed again by the string overload.
        return getProduct(productID.ToString());
    }

    public static TradeProduct getProduct(string productID) {
        DBHelper dbHelper = DBManager.getDBHelper();
        int productNumber;
        // A productID that does not parse becomes 0. The method returns null when no usable
        // product has the resulting id.
        int.TryParse(productID, out productNumber);
        var reader = dbHelper.ExecuteQuery(
            "select " +
            "PRODUCT_NAME, " +
            "PRODUCT_TITLE, " +
            "PRODUCT_COMMENT," +
            "PRODUCT_COIN , " +
            "PRODUCT_CASH , " +
            "PRODUCT_PRICE, " +
            "PRODUCT_ICON , " +
            "PRODUCT_ID, " +
            "CHANNEL from product where USEABLE = 1 and PRODUCT_ID = " + productNumber);
        TradeProduct product = null;
        if (reader != null && reader.Read()) {
            product = new TradeProduct();
            product.ProductName = reader.GetString(0);
            product.Title = reader.GetString(1);
            product.Comment = reader.GetString(2);
            product.Coin = reader.GetInt32(3);
            product.Cash = reader.GetInt32(4);
            product.Price = reader.GetInt32(5);
            product.ProductIcon = reader.GetString(6);
            product.ProductID = reader.GetInt32(7);
            product.Channel = reader.GetInt32(8);
        }
        reader.Close();
        return product;
    }
}
