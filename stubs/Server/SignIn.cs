// Stand-in game server: the start and sign-in commands: versions and the server list, the group
// and server sign-ins, the player's data, and a new character.
using System;
using LitJson;

public partial class GameServer
{
	/// <summary>The resource version the update reply names (setting resource-version).</summary>
	public int ResourceVersion;

	/// <summary>The game version the update reply names (setting game-version); above 1 asks for an upgrade.</summary>
	public int GameVersion = 1;

	/// <summary>The server list: one row, this server on 127.0.0.1.</summary>
	JsonData Servers()
	{
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		list.Add("1,本地服务器,127.0.0.1," + Port + ",0");
		return list;
	}

	JsonData GetSystemUpdateMessage(Player player, JsonData d)
	{
		JsonData r = Reply("0");
		r["gv"] = GameVersion;
		r["rv"] = ResourceVersion;
		r["sql"] = "";
		r["servers"] = Servers();
		return r;
	}

	/// <summary>Signs in by the channel's account id; a new id gets a new account with no character.</summary>
	JsonData UserLoginGroup(Player player, JsonData d)
	{
		string ssoid = Str(d, "ssoid");
		if (string.IsNullOrEmpty(ssoid)) return Reply("1");
		if (!accounts.TryGetValue(ssoid, out player))
		{
			player = new Player { SSOID = ssoid, Uid = (nextUid++).ToString() };
			accounts[ssoid] = player;
			byUid[player.Uid] = player;
		}
		JsonData r = Reply("0");
		r["uid"] = player.Uid;
		r["rc4"] = Guid.NewGuid().ToString("N").Substring(0, 16);
		r["acc"] = Str(d, "name") ?? ssoid;
		r["servers"] = Servers();
		return r;
	}

	JsonData UserLoginServer(Player player, JsonData d)
	{
		player.Token = Guid.NewGuid().ToString("N");
		JsonData r = Reply("0");
		r["n"] = player.ScreemName;
		r["token"] = player.Token;
		r["tvaild"] = 86400;
		return r;
	}

	JsonData GetPlayerInfo(Player player, JsonData d)
	{
		return Reply("0", player, "Uid", "ScreemName", "Guild", "School", "Lv", "Exp", "Vip", "Root", "Soul", "Step", "MapID", "BuyBossCoinTimes");
	}

	JsonData GetResouceInfo(Player player, JsonData d)
	{
		return Reply("0", player, "Coin", "Cash", "Power", "Meridians", "BossCoin", "Godpoint", "Transmigration", "PvpCoin", "AlchemyLv", "AlchemyExp", "Exp", "Lv", "Vip");
	}

	JsonData GetGearsInfo(Player player, JsonData d)
	{
		return Reply("0", player, "Gears", "MaxGearCount", "Items");
	}

	JsonData GetEquipmentInfo(Player player, JsonData d)
	{
		return Reply("0", player, "Equips", "Pets", "Skills", "BoughtSkills", "ExtPower", "Jinmai");
	}

	/// <summary>Creates the character: its name and school (1 to 3).</summary>
	JsonData UpdatePlayerInfo(Player player, JsonData d)
	{
		player.ScreemName = Str(d, "name");
		player.School = Int(d, "school").ToString();
		return Reply("0");
	}
}
