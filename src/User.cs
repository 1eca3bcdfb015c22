/*
 * Keeps the current player's profile as process-wide static fields, mostly numbers stored as
 * decimal strings, with the defaults shown until something assigns them. The integer helpers
 * convert between these strings and ints. Getters parse with Int32.Parse, and setters and adders
 * write the decimal text back, so AddCoin and AddCash parse, add, then store.
 */
using System;
using LitJson;

public class User {

    public static volatile int changeNameTimes = 0;
    public static volatile JsonData stars; // 主线副本星星

    public static volatile JsonData eliteCount; // 活动副本次数记录

    public static volatile int skillPointUpdate = 0; //最后更新时间

    public static volatile string id = "0";

    public static volatile string name = "Test";

    public static volatile string power = "0";

    public static volatile string avatar = "0";

    public static volatile string ap = "120";

    public static volatile string apMax = "0";

    public static volatile string apUpdate = "0";

    public static volatile string vipTtl = "0";

    public static volatile string coin = "999999";

    public static volatile string cash = "0";

    public static volatile string teamExp = "0";

    public static volatile string vipExp = "0";

    public static volatile string mail = "0";

    public static volatile string sign = "0";

    public static volatile string signed = "0";

    public static volatile string lottery = "0";

    public static volatile string lotteryMax = "0";

    public static volatile string midas = "0";

    public static volatile string midasMax = "0";

    public static volatile string apBuy = "0";

    public static volatile string apBuyMax = "0";


    // 进度
    public static volatile string stage = "0";
    public static volatile string step = "0";
    public static volatile string hstage = "0";
    public static volatile string hstep = "0";

    public static volatile string status = "";

    //竞技场
    public static volatile string pvpRank = "0";
    public static volatile string pvpTime = "0";
    public static volatile string pvpElo = "0"; //elo rating

    public static volatile string Bun = "0";

    public static volatile string BunMax = "0";

    public static volatile string Belle = "0";

    public static volatile string BelleMax = "0";

    // 卡牌限制
    public static volatile string cardLimit = "50";
    public static volatile int cardLimitMax = 200;

    // 奥义
    public static volatile string skillPoint = "0";
    public static volatile int skillPointMax = 10;
    public static string freeCashLottery = "0";
    /// <summary>
    /// Int32.Parse throws if cash holds anything but a plain 32-bit integer, so every caller
    /// depends on cash always being written as digits.
    /// </summary>
    public static int GetCash() {
        return Int32.Parse(cash);
    }

    /// <summary>
    /// Concatenating with an empty string stores the decimal text, for example 250 becomes "250".
    /// </summary>
    public static void SetCash(int c) {
        cash = "" + c;
    }

    public static int GetCoin() {
        return Int32.Parse(coin);
    }

    public static void SetCoin(int c) {
        coin = "" + c;
    }

    /// <summary>
    /// Example: coin "999999" plus 1 parses to 999999, sums to 1000000 and is stored as "1000000".
    /// A negative c subtracts.
    /// </summary>
    public static void AddCoin(int c) {
        int newC = GetCoin() + c;
        coin = "" + newC;
    }

    public static void AddCash(int c) {
        int newC = GetCash() + c;
        cash = "" + newC;
    }

    public static int GetFreeCashLottery() {
        return Int32.Parse(freeCashLottery);
    }

    /// <summary>
    /// Parses the lottery field, with the same Int32.Parse failure cases as GetCash.
    /// </summary>
    public static int GetFreeCoinLottery() {
        return Int32.Parse(lottery);
    }
}
