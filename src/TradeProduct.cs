/*
 * Holds one purchasable product as plain fields: the price charged, the coin and cash amounts it
 * grants, display name, icon and comment text, and a title used as the trade's response. Every
 * field is exposed through a plain get/set property with no checks.
 */
using UnityEngine;

public class TradeProduct
{
   
    private int productID;
    private string productName;
    private string productIcon;
    private string comment;
    private int price;  //单位：分
    private int coin;     //玩家能获得的商会GOLD
    private int cash;    //玩家能够获得的钻石
    private string title; //交易成功或失败时的响应
    /// <summary>
    /// Neither constructor sets this, so it stays 0 until the Channel property is assigned.
    /// </summary>
    private int channel; 
    /// <summary>
    /// Leaves strings null and numbers zero, for filling through the properties afterwards.
    /// </summary>
    public TradeProduct() { }
    /// <summary>
    /// Sets every field except channel.
    /// </summary>
    public TradeProduct(int productID, string productName, string productIcon,
        string comment, int price, int coin, int cash, string title)
    {
        this.productID = productID;
        this.productName = productName;
        this.productIcon = productIcon;
        this.comment = comment;
        this.price = price;
        this.coin = coin;
        this.cash = cash;
        this.title = title;
    }
    public string ProductName
    {
        get { return productName; }
        set { productName = value; }
    }
    public string Title
    {
        get { return title; }
        set { title = value; }
    }
    public int Price
    {
        get { return price; }
        set { price = value; }
    }
    public string Comment
    {
        get { return comment; }
        set { comment = value; }
    }
    public int ProductID
    {
        get { return productID; }
        set { productID = value; }
    }
    public string ProductIcon
    {
        get { return productIcon; }
        set { productIcon = value; }
    }
    public int Coin
    {
        get { return coin; }
        set { coin = value; }
    }
    public int Cash
    {
        get { return cash; }
        set { cash = value; }
    }
    public int Channel
    {
        get { return channel; }
        set { channel = value; }
    }
}
