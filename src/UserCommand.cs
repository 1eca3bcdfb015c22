/*
 * Builds the requests of the later screens by handing each command name and its name and value
 * pairs to SwordmanCommand.Make, so they all share its conversion: ints as numbers, JsonData
 * nested as given, null kept, and anything else as its ToString text.
 */
using LitJson;

/// <summary>Requests of the player's later screens: alchemy, mail, meridians, roads, shop and treasure.</summary>
public class UserCommand
{
	public static MessageStructure alchemyStatus(int s)
	{
		return SwordmanCommand.Make("alchemyStatus", "s", s);
	}

	public static MessageStructure alchemy(int type)
	{
		return SwordmanCommand.Make("alchemy", "type", type);
	}

	public static MessageStructure alchemyUseCash(int type)
	{
		return SwordmanCommand.Make("alchemyUseCash", "type", type);
	}

	public static MessageStructure MailInfo()
	{
		return SwordmanCommand.Make("MailInfo");
	}

	public static MessageStructure ReciveMail(string gift, JsonData reward)
	{
		// reward is nested into the payload as it is, not turned into text.
		return SwordmanCommand.Make("ReciveMail", "gift", gift, "reward", reward);
	}

	public static MessageStructure AcupointUpgrade(int id)
	{
		return SwordmanCommand.Make("AcupointUpgrade", "id", id);
	}

	public static MessageStructure MeridiansInfo(int type)
	{
		return SwordmanCommand.Make("MeridiansInfo", "type", type);
	}

	public static MessageStructure RoadsInfo()
	{
		return SwordmanCommand.Make("RoadsInfo");
	}

	public static MessageStructure getRoadsReward(Roads roads)
	{
		// roads must not be null, and each of its fields goes through Make's conversion according
		// to its own type.
		return SwordmanCommand.Make("getRoadsReward", "main", roads.main, "sub", roads.sub, "rule", roads.rule, "n", roads.n, "item", roads.item);
	}

	public static MessageStructure refreshGoodsInfo()
	{
		return SwordmanCommand.Make("refreshGoodsInfo");
	}

	public static MessageStructure buyGoods(int lid, int price, int rid, Gear gear, string name)
	{
		// A gear whose GearID is 0 is sent as null, the same as no gear at all.
		return SwordmanCommand.Make("buyGoods", "lid", lid, "price", price, "rid", rid, "gear", gear == null || gear.GearID == 0 ? null : gear.ToCode(), "name", name);
	}

	public static MessageStructure getTreasure()
	{
		return SwordmanCommand.Make("getTreasure");
	}

	public static MessageStructure changeTreasure(JsonData p)
	{
		return SwordmanCommand.Make("changeTreasure", "p", p);
	}
}
