/*
 * Runs two shops, store 1 and store 2, over two tables. Goods holds RC4-encoded JSON goods plus
 * plain filter columns, and GoodsSelling holds the current offer. getSellingGoods reads the
 * unbought offer for today's day index. When none is left, it calls updateSellingGoods, which
 * builds a pool with getGoodsScreen, rolls up to six goods with the shared generator and
 * getRandomId, writes them, and reads them back through getSellingGoods. setGoodsBought,
 * isGoodsBought, getGoodsDiscount and getGoodsRealId then act on single offer rows, found by lid
 * and store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using LitJson;
public class GoodsDao {
    /// <summary>
    /// Keyed by the lid of the decoded goods and filled only by getGoodsByLid. CleanTable does not
    /// empty it.
    /// </summary>
    private static Dictionary<int, Goods> cache = new Dictionary<int, Goods>();
    // One generator for every roll: a new time-seeded one each draw repeats its draws within a tick.
    private static System.Random random = new System.Random();
    public static void AddEncodedRecord(Goods g) {

        DBHelper dbHelper = DBManager.getDBHelper();
        // The lid, id, store, school, trigger and lv columns are stored plain so that the WHERE
        // filters in the lookups can match them. Reads return only the decoded content, which is
        // the whole object as JSON.
        String sql = "insert into Goods (lid, id, store, school, trigger, lv, content) values  (" + g.lid + "," + g.id + "," + g.store + "," + g.school + "," + g.trigger + "," + g.lv + ", '" + RC4.encode(JsonMapper.ToJson(g), "RC4_KEY_PLACEHOLDER") + "')";
        dbHelper.Excute(sql);

        dbHelper.Finish();
    }

    public static void CleanTable() {
        DBHelper dbHelper = DBManager.getDBHelper();
        //删除表数据

        String sql = "Delete from Goods";
        dbHelper.Excute(sql);
        dbHelper.Finish();
    }

    public static Goods getGoodsByLid(int lid) {
        if (cache.ContainsKey(lid)) {
            return cache[lid];
        }

        DBHelper dbHelper = DBManager.getDBHelper();
        String sql = "select content from Goods " +
                     " WHERE lid =" + lid;
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);
        Goods goods = null;
        try {
            if (reader != null && reader.Read()) {
                goods = JsonMapper.ToObject<Goods>(RC4.decode(reader.GetString(0), "RC4_KEY_PLACEHOLDER"));
                cache.Add(goods.lid, goods);
                reader.Close();
            }
        }
        catch (Exception ex) {
            LoggerHelper.LogException(ex);
        }
        finally {
            dbHelper.Finish();
        }
        return goods;
    }

    public static List<int> getSellingGoods(int store) {
        List<int> lids = new List<int>();
        // Day index 0 to 5. For day of year 200, 200 % 6 gives 2. updateSellingGoods and
        // getGoodsScreen compute it the same way, and rows only match while all three agree.
        int day = Global.getDateTime(Global.getServerTimestamp()).DayOfYear % 6;
        DBHelper dbHelper = DBManager.getDBHelper();
        String sql = "select lid from GoodsSelling " +
                     " WHERE day = " + day + " and store = " + store + " and bought = 0";
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);

        try {
            while (reader != null && reader.Read()) {
                lids.Add(reader.GetInt32(0));
            }
            reader.Close();
        }
        catch (Exception ex) {
            LoggerHelper.LogException(ex);
        }
        finally {
            dbHelper.Finish();
        }
        // An empty list means either no offer for today or every offered goods already bought.
        // Both cases trigger a fresh roll for the store.
        if (lids.Count == 0) {
            return updateSellingGoods(store);
        }
        return lids;
    }

    // store: 1=economyShop, 2=fantacyShop
    public static List<int> updateSellingGoods(int store) {
        List<int> lids = new List<int>();//绝对id
        List<int> rlids = new List<int>();//实际id
        int day = Global.getDateTime(Global.getServerTimestamp()).DayOfYear % 6;
        DBHelper dbHelper = DBManager.getDBHelper();

        // The pool holds only goods for this store, the player's school or school 0, the player's
        // level area or lv 0, and today's trigger or trigger 0.
        List<Goods> gs = getGoodsScreen(store);
        List<Skill> vaildSkillSets = Swordman.Instance.GetVaildSkill();
        // Goods whose id equals one of the player's valid skill ids are never offered.
        List<int> vaildSkillIds = new List<int>();
        // Each flag bars one fixed goods id: 999 in store 1 and 998 in store 2.
        bool containsMountBuff = Swordman.Instance.Pets.petList[2] == 1;
        bool containsPetBuff = Swordman.Instance.Pets.petList[0] == 1;
        foreach (Skill skill in vaildSkillSets) {
            vaildSkillIds.Add(skill.id);
        }
        // This delete clears every day's rows for the store, not only today's.
        string sql = "Delete from GoodsSelling WHERE store = " + store;
		if (store == 1) {
			dbHelper.Excute(sql);
			//选择6件商品(经济商店)
			for (int i = 0; i < 6 && gs.Count > 0; i++) {
				// Picks uniformly; a repeat, an already valid skill or the mount buff leaves the
				// pool and the slot is drawn again, so with fewer than six acceptable goods the
				// roll ends with those.
				int index = random.Next(gs.Count);
				Goods goods = gs[index];
				int rid = goods.id;
				if (rlids.Contains(rid) || vaildSkillIds.Contains(rid) || (rid == 999 && containsMountBuff))
				{//已经卖过，重选
					gs.RemoveAt(index);
					i--;
					continue;
				}
				// For goods with a non-zero lv, one dropType entry is chosen, weighted by
				// dropRate. That entry is stored as rid in GoodsSelling, while rlids keeps
				// goods.id for the repeat check.
				int drid = rid;
				if (goods.lv != 0) {
					int gearIndex = getRandomId(goods.dropRate);
					drid = goods.dropType[gearIndex];
				}
				lids.Add(goods.lid);
				rlids.Add(rid);
				sql = "insert into GoodsSelling (lid, rid, bought, day, store, discount) values  (" + goods.lid + "," + drid + ", 0, " + day + "," + store + ", 100)";
				dbHelper.Excute(sql);
			}
		} else if (store == 2) {
			// This has to run before the delete below, because it counts the bought rows of the
			// offer being replaced.
			int fantacyShopBoughtCount = getBuyedCount(store);
			// Each bought goods lowers the discount by 5: 0 bought gives 90, 2 give 80, 6 give 60.
			int discount = 90 - fantacyShopBoughtCount * 5;
			// The slot, 0 to 5, where a forced goods replaces the weighted draw.
			int monsterForGPIndex = random.Next(6);
			Goods guildPointGoods = null;
			// With 6 bought, goods id 209 is forced; with 3 to 5 bought, id 208; with 0 to 2,
			// none. getMustGoods returns null when no row matches, and then no slot is replaced.
			if (fantacyShopBoughtCount == 6)
			{
				guildPointGoods = getMustGoods(209, store);
			} else if (fantacyShopBoughtCount > 2){
				guildPointGoods = getMustGoods(208, store);
			}
			
			dbHelper.Excute(sql);
			
			//选择6件商品(奇幻商店)
			int[] rates = new int[gs.Count];
			for (int i = 0; i < gs.Count; i++) {
				rates[i] = gs[i].proportion;
			}
			for (int i = 0; i < 6 && Array.Exists(rates, r => r > 0); i++) {
				int discountToSet = 100;
				int index = getRandomId(rates);
				Goods goods = gs[index];
				int rid = goods.id;
				// When the forced goods replaces the draw, the drawn index keeps its rate and can
				// come up again in a later slot.
				if (i == monsterForGPIndex && guildPointGoods != null) {
					goods = guildPointGoods;
					rid = guildPointGoods.id;
				}
				if (rlids.Contains(rid) || vaildSkillIds.Contains(rid) || (rid == 998 && containsPetBuff))
				{//已经卖过，重选
					// A rejected pick is not drawn again, and a rejected forced goods gives its slot
					// back to the draw, so the roll ends with fewer than six acceptable goods.
					if (goods == guildPointGoods) {
						guildPointGoods = null;
					} else {
						rates[index] = 0;
					}
					i--;
					continue;
				}
				// Because a rejected pick retries the same i, slots 0 and 1 are the first two
				// accepted goods. Only they get the reduced discount; the rest stay at 100.
				if (i == 0 || i == 1) {
					discountToSet = discount;
				}
				int drid = rid;
				if (goods.lv != 0) {
					int gearIndex = getRandomId(goods.dropRate);
					drid = goods.dropType[gearIndex];
				}
				lids.Add(goods.lid);
				rlids.Add(rid);
				sql = "insert into GoodsSelling (lid, rid, bought, day, store, discount) values  (" + goods.lid + "," + drid + ", 0, " + day + "," + store + "," + discountToSet + ")";
				dbHelper.Excute(sql);
			}
		}
        dbHelper.Finish();
        // Calls back into getSellingGoods, unless no insert landed, for which it would roll again.
        return lids.Count == 0 ? lids : getSellingGoods(store);//重新拉取一遍，保证一致
    }


    /// <summary>
    /// Picks one random row of the given goods id for this store, at lv 0 or the player's level
    /// area. SQLite's ORDER BY random() LIMIT 1 does the picking. The result is not cached.
    /// </summary>
    public static Goods getMustGoods(int id, int store) {
        Goods goods = null;
        DBHelper dbHelper = DBManager.getDBHelper();
        String sql = "SELECT content FROM Goods " +
                     " WHERE id = " + id + " and (lv = 0 or lv = " + getLvArea(Swordman.Instance.GetLevel()) + ") and store = " + store +
                     " ORDER BY random() LIMIT 1";

        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);

        try {
            if (reader != null && reader.Read()) {
                goods = JsonMapper.ToObject<Goods>(RC4.decode(reader.GetString(0), "RC4_KEY_PLACEHOLDER"));
                reader.Close();
            }
        }
        catch (Exception ex) {
            LoggerHelper.LogException(ex);
        }
        finally {
            dbHelper.Finish();
        }
        return goods;
    }

    //设置某个商品已购买
    public static void setGoodsBought(int lid, int store) {
        DBHelper dbHelper = DBManager.getDBHelper();
        // After this, getSellingGoods leaves the lid out and getBuyedCount includes it.
        String sql = "UPDATE GoodsSelling SET bought = 1 WHERE lid = " + lid + " AND store = " + store;

        dbHelper.Excute(sql);

        dbHelper.Finish();
    }

    // store: 1=economyShop, 2=fantacyShop
    public static int getBuyedCount(int store) {
        int count = 0;
        DBHelper dbHelper = DBManager.getDBHelper();
        // The count covers every row of the store, whatever its day.
        String sql = "SELECT count(*) FROM GoodsSelling " +
                     " WHERE store = " + store +
                     " AND bought = 1";
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);
        try {
            if (reader != null && reader.Read()) {
                count = reader.GetInt32(0);
                reader.Close();
            }
        }
        catch (Exception ex) {
            LoggerHelper.LogException(ex);
        }
        finally {
            dbHelper.Finish();
        }
        return count;

    }

    public static bool isGoodsBought(int lid, int store) {
        // Starts true, so a lid with no row for the store, or a failed read, reports as bought.
        bool result = true;
        DBHelper dbHelper = DBManager.getDBHelper();
        String sql = "SELECT bought FROM GoodsSelling " +
                     " WHERE store = " + store +
                     " AND lid = " + lid;
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);
        try {
            if (reader != null && reader.Read()) {
                if (reader.GetInt32(0) == 0) {
                    result = false;
                }
                reader.Close();
            }
        }
        catch (Exception ex) {
            LoggerHelper.LogException(ex);
        }
        finally {
            dbHelper.Finish();
        }
        return result;
    }

    public static List<Goods> getGoodsScreen(int store) {
        List<Goods> gs = new List<Goods>();
        int day = Global.getDateTime(Global.getServerTimestamp()).DayOfYear % 6;
        int lvArea = getLvArea(Swordman.Instance.GetLevel());
        DBHelper dbHelper = DBManager.getDBHelper();
        // Goods with trigger 0 appear every day. On day index 0, both trigger conditions select
        // the same rows.
        String sql = "select content from Goods " +
                     " WHERE store = " + store +
                     " and (school = 0 or school = " + Swordman.Instance.GetSchool() +
                     ") and (lv = 0 or lv = " + lvArea +
                     ") and (trigger = " + day + " or trigger = 0)";
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);

        try {
            while (reader != null && reader.Read()) {
                Goods goods = JsonMapper.ToObject<Goods>(RC4.decode(reader.GetString(0), "RC4_KEY_PLACEHOLDER"));
                gs.Add(goods);
            }
            reader.Close();
        }
        catch (Exception ex) {
            LoggerHelper.LogException(ex);
        }
        finally {
            dbHelper.Finish();
        }
        return gs;
    }

    /// <summary>
    /// Rounds a level to the area values in the lv column. Units 0 to 2 round down to the ten, 3 to
    /// 7 go to the five, and 8 to 9 go up to the next ten. For example, 22 gives 20, 23 gives 25,
    /// and 28 gives 30.
    /// </summary>
    public static int getLvArea(int lv) {//与配置文件对应
        int unit = lv % 10;
        int area = lv - unit;
        if (unit < 3) {//0-2
           
        }
        else if (unit < 8) {//3-7
            area += 5;
        }
        else {//8-9
            area += 10;
        }
        return area;
    }

    /// <summary>
    /// Weighted pick over rates. The draw runs from 0 to sum(rates) - 1 and each index wins on as
    /// many draws as its rate: for rates {10, 30}, index 0 wins on 0 to 9 and index 1 on 10 to 39.
    /// Rates that are all 0 give 0.
    /// </summary>
    public static int getRandomId(int[] rates) {
        int sum = 0;
        foreach (int rate in rates) {
            sum += rate;
        }
        // Next throws for a negative sum, so a negative rate can break the draw.
        int rnd = random.Next(sum);
        for (int i = 0; i < rates.Length; i++) {
            if (rnd < rates[i]) {
                return i;
            } else {
                rnd -= rates[i];
            }
        }
        return 0;
    }

    public static int getGoodsDiscount(int lid, int store) {
        // Stays 100, meaning no discount, when the lid has no row for the store.
        int discount = 100;
        DBHelper dbHelper = DBManager.getDBHelper();
        String sql = "SELECT discount FROM GoodsSelling " +
                     " WHERE store = " + store +
                     " AND lid = " + lid;
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);
        try {
            if (reader != null && reader.Read()) {
                discount = reader.GetInt32(0);
                reader.Close();
            }
        }
        catch (Exception ex) {
            LoggerHelper.LogException(ex);
        }
        finally {
            dbHelper.Finish();
        }
        return discount;
    }

    public static int getGoodsRealId(int lid, int store) {
        // Stays 0 when the lid has no row for the store.
        int rid = 0;
        DBHelper dbHelper = DBManager.getDBHelper();
        String sql = "SELECT rid FROM GoodsSelling " +
                     " WHERE store = " + store +
                     " AND lid = " + lid;
        SqliteDataReader reader = dbHelper.ExecuteQuery(sql);
        try {
            if (reader != null && reader.Read()) {
                rid = reader.GetInt32(0);
                reader.Close();
            }
        }
        catch (Exception ex) {
            LoggerHelper.LogException(ex);
        }
        finally {
            dbHelper.Finish();
        }
        return rid;
    }


}
