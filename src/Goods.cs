/// <summary>
/// A shop offer (Goods table, RC4 JSON). store 1 is the arena shop, 2 the fantasy shop; school, lv
/// and trigger (day of the week cycle) filter when it is offered. id is what it sells, number how
/// many, token the currency (1 coin, 2 cash, 3 godpoint). dropType and dropRate list what a random
/// offer may turn into, with weights.
/// </summary>
public class Goods
{
	public int lid;
	public int id;
	public int store;
	public int school;
	public int trigger;
	public int lv;
	public string icon;
	public int price;
	public int token;
	public int number;
	public int proportion;
	public int[] dropType;
	public int[] dropRate;
}
