/*
 * Builds the request messages the client sends about the player, each a MessageStructure holding a
 * command name and a JSON object payload. Every method here, and every one in UserCommand, passes
 * Make the command name followed by alternating field names and values, and Make converts each
 * value and fills the object. The public methods only pick the fields and prepare the values Make
 * cannot convert itself: a Gear becomes its ToCode result and a PvpState becomes JsonData.
 */
using LitJson;

/// <summary>Requests about the player: sign-in, the player's data, gear, pets, map and battle.</summary>
public class SwordmanCommand
{
	/// <summary>A request whose payload holds the given name and value pairs.</summary>
	internal static MessageStructure Make(string command, params object[] pairs)
	{
		JsonData d = new JsonData();
		// The data is typed as an object first, so a request with no fields, such as
		// UserLoginServer, still carries an empty object.
		d.SetJsonType(JsonType.Object);
		// Pairs are read two at a time, names at even indexes and values at odd ones, so the count
		// must be even: an odd count makes pairs[i + 1] run past the end.
		for (int i = 0; i < pairs.Length; i += 2) {
			object v = pairs[i + 1];
			// JsonData is nested as it is, null stays null, an int becomes a JSON number and
			// anything else becomes its ToString text. For example, ("name", "a", "school", 3)
			// gives {"name":"a","school":3}, while a bool true would be sent as the string "True".
			d[(string)pairs[i]] = v is JsonData ? (JsonData)v : v == null ? null : v is int ? new JsonData((int)v) : new JsonData(v.ToString());
		}
		return new MessageStructure(command, d);
	}

	public static MessageStructure UserLoginGroup()
	{
		return Make("UserLoginGroup", "ssoid", UserInfo.getSSOID(), "channel", UserInfo.getSSOChannel(), "name", UserInfo.getName(), "inv", UserInfo.getInvID(), "push", UserInfo.getPushToken());
	}

	public static MessageStructure UserLoginServer()
	{
		return Make("UserLoginServer");
	}

	public static MessageStructure GetPlayerInfo()
	{
		return Make("GetPlayerInfo");
	}

	public static MessageStructure GetResouceInfo()
	{
		return Make("GetResouceInfo");
	}

	public static MessageStructure GetGearsInfo()
	{
		return Make("GetGearsInfo");
	}

	public static MessageStructure GetEquipmentInfo()
	{
		return Make("GetEquipmentInfo");
	}

	public static MessageStructure UpdatePlayerInfo(string name, int school)
	{
		return Make("UpdatePlayerInfo", "name", name, "school", school);
	}

	public static MessageStructure OfflineBattle(int type)
	{
		return Make("OfflineBattle", "type", type);
	}

	public static MessageStructure GetFlashNew()
	{
		return Make("GetFlashNew");
	}

	public static MessageStructure ChangePveMap(int cid)
	{
		return Make("ChangePveMap", "cid", cid);
	}

	public static MessageStructure BuyBossCoin()
	{
		return Make("BuyBossCoin");
	}

	public static MessageStructure UploadBattleInfo(int cid, int exp, int coin, int mapId, int power, Gear gear)
	{
		// When there is no gear, the gear field is sent as null and ToCode is not called.
		return Make("UploadBattleInfo", "cid", cid, "exp", exp, "coin", coin, "map", mapId, "power", power, "gear", gear == null ? null : gear.ToCode());
	}

	public static MessageStructure GearUp(int guid, int pos)
	{
		return Make("GearUp", "guid", guid, "pos", pos);
	}

	public static MessageStructure PetGearUp(int guid, int pos, int pet)
	{
		return Make("PetGearUp", "guid", guid, "pos", pos, "pet", pet);
	}

	public static MessageStructure AttachJewellery(int id, string guid, int pos)
	{
		return Make("AttachJewellery", "id", id, "guid", guid, "pos", pos);
	}

	public static MessageStructure SellGear(string guids)
	{
		return Make("SellGear", "guids", guids);
	}

	public static MessageStructure SelloutGear(string guid)
	{
		return Make("SelloutGear", "guid", guid);
	}

	public static MessageStructure BuyRepoPostion()
	{
		return Make("BuyRepoPostion");
	}

	public static MessageStructure EnchanceGear(int pos, string guid, int useCash)
	{
		return Make("EnchanceGear", "pos", pos, "guid", guid, "cash", useCash);
	}

	public static MessageStructure DrinkPotion(int id)
	{
		return Make("DrinkPotion", "id", id);
	}

	public static MessageStructure JewelleryCombine(int id, int vol)
	{
		return Make("JewelleryCombine", "id", id, "vol", vol);
	}

	public static MessageStructure ChangePet(int pet)
	{
		return Make("ChangePet", "pet", pet);
	}

	public static MessageStructure AddPetExp(int pet)
	{
		return Make("AddPetExp", "pet", pet);
	}

	public static MessageStructure SaveSkillConfig(string cfg)
	{
		return Make("SaveSkillConfig", "cfg", cfg);
	}

	public static MessageStructure PlayerChangeName(string name)
	{
		return Make("PlayerChangeName", "name", name);
	}

	public static MessageStructure GetPvpState(PvpState mine)
	{
		// Serialising mine to JSON text and parsing it back gives JsonData, which Make nests as an
		// object instead of sending the PvpState's ToString text.
		return Make("GetPvpState", "mine", mine == null ? null : JsonMapper.ToObject(JsonMapper.ToJson(mine)));
	}

	public static MessageStructure GetPvpTop20()
	{
		return Make("GetPvpTop20");
	}

	public static MessageStructure BuyPvpCoin()
	{
		return Make("BuyPvpCoin");
	}

	/// <summary>A duel fought against the named rival: it uses a ticket, 1 for a win.</summary>
	public static MessageStructure UploadPvpInfo(string name, int win)
	{
		return Make("UploadPvpInfo", "name", name, "win", win);
	}
}
