/*
 * Pairs a local trade ID with its receipt string as a plain data holder. The parameterless
 * constructor leaves the ID 0 and the receipt null.
 */
using UnityEngine;

public class TradeRecord
{
    
    private int tradeLocalID;
    private string tradeReceipt;
    public TradeRecord() { }
    public TradeRecord(int tradeLocalID, string tradeReceipt)
    {
        this.tradeLocalID = tradeLocalID;
        this.tradeReceipt = tradeReceipt;
    }
    public int TradeLocalID
    {
        get { return tradeLocalID; }
        set { tradeLocalID = value; }
    }
    public string TradeReceipt
    {
        get { return tradeReceipt; }
        set { tradeReceipt = value; }
    }
}
