// Stand-in game server: the gear and the bag: wearing, socketing, selling and enhancing gear, the
// warehouse size, drinking potions and merging gems. A gear is its code "GearID:Guid:Enhance:Jewellery"
// in the bag (Gears) or in a slot (Equips). The client changes its own state first and tells the
// server, which replays the change; what the client does not take or credit itself (a sold gear's
// coins, the warehouse slots, an enhancement's costs) is handed back in the reply's "p".
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public partial class GameServer
{
	/// <summary>Enhancing by the level before it (0 to 15): the success percent, the cash and the power.</summary>
	static readonly int[] EnchanceRate = { 100, 100, 100, 90, 81, 73, 66, 59, 53, 48, 43, 39, 35, 31, 28, 25 };
	static readonly int[] EnchanceCash = { 20, 20, 20, 20, 50, 100, 160, 260, 380, 520, 700, 900, 1100, 1300, 1600, 2000 };
	static readonly int[] EnchancePower = { 20, 20, 20, 20, 25, 30, 35, 40, 45, 50, 55, 60, 65, 70, 75, 80 };

	/// <summary>The ExtPower stats a potion raises, by its type (7 gives experience instead).</summary>
	static readonly string[][] PotionStats = { null, new[] { "ExtAtk" }, new[] { "ExtSpeed" }, new[] { "ExtDef" }, new[] { "ExtSkill" }, new[] { "ExtStamina" }, new[] { "ExtHp" }, null, new[] { "ExtMinDex", "ExtMaxDex" }, new[] { "ExtAtk", "ExtSpeed", "ExtDef", "ExtSkill", "ExtStamina" } };

	Dictionary<int, JsonData> gearRows;

	/// <summary>The row of data/gear.txt for a gear or item id; null for none.</summary>
	JsonData GearRow(int id)
	{
		if (gearRows == null) gearRows = Data("gear.txt").ToDictionary(g => Int(g, "gear_id"));
		JsonData row;
		return gearRows.TryGetValue(id, out row) ? row : null;
	}

	static string GuidOf(string code)
	{
		string[] parts = (code ?? "").Split(':');
		return parts.Length > 1 ? parts[1] : null;
	}

	/// <summary>The parts of the code of the player's gear with the guid, in the bag or worn; null for none.</summary>
	static string[] GearParts(Player player, string guid)
	{
		string code = player.Gears.Concat(player.Equips).FirstOrDefault(c => GuidOf(c) == guid);
		return code == null ? null : code.Split(':');
	}

	/// <summary>Writes a gear's changed code back where it is.</summary>
	static void SaveGear(Player player, string[] parts)
	{
		string code = string.Join(":", parts);
		int i = player.Gears.FindIndex(c => GuidOf(c) == parts[1]);
		if (i >= 0) player.Gears[i] = code;
		i = Array.FindIndex(player.Equips, c => GuidOf(c) == parts[1]);
		if (i >= 0) player.Equips[i] = code;
	}

	/// <summary>The coins a gear sells for, as Gear.Value: by level and quality, and 500 an enhancement.</summary>
	int GearValue(string code)
	{
		string[] parts = code.Split(':');
		JsonData t = GearRow(int.Parse(parts[0]));
		return t == null ? 0 : (Int(t, "lv") + 1) * 20 * (Int(t, "classLevel") + 1) + int.Parse(parts[2]) * 500;
	}

	static int BagCount(Player player, int id)
	{
		int n;
		return player.Items.TryGetValue(id.ToString(), out n) ? n : 0;
	}

	static void BagAdd(Player player, int id, int n)
	{
		if (id > 0) player.Items[id.ToString()] = BagCount(player, id) + n;
	}

	/// <summary>Wears the bag's gear with the guid in slot pos; the gear worn there goes back to the bag.</summary>
	JsonData GearUp(Player player, JsonData d)
	{
		int pos = Int(d, "pos");
		int i = player.Gears.FindIndex(c => GuidOf(c) == Str(d, "guid"));
		if (i < 0 || pos < 1 || pos >= player.Equips.Length) return Reply("1");
		string old = player.Equips[pos];
		player.Equips[pos] = player.Gears[i];
		player.Gears.RemoveAt(i);
		if (!string.IsNullOrEmpty(old)) player.Gears.Add(old);
		return Reply("0");
	}

	/// <summary>Sockets a gem of the bag in a gear; the gem it held goes back to the bag.</summary>
	JsonData AttachJewellery(Player player, JsonData d)
	{
		int id = Int(d, "id");
		string[] gear = GearParts(player, Str(d, "guid"));
		if (gear == null || BagCount(player, id) < 1) return Reply("1");
		BagAdd(player, int.Parse(gear[3]), 1);
		BagAdd(player, id, -1);
		gear[3] = id.ToString();
		SaveGear(player, gear);
		return Reply("0");
	}

	/// <summary>Sells the bag's gear of a list of guids ("g1,g2,"), which the client has credited already.</summary>
	JsonData SellGear(Player player, JsonData d)
	{
		foreach (string guid in (Str(d, "guids") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			Sell(player, guid);
		return Reply("0", player, "Coin");
	}

	/// <summary>Sells one gear of the bag; the client credits nothing, so the coins come back in the reply.</summary>
	JsonData SelloutGear(Player player, JsonData d)
	{
		return Reply(Sell(player, Str(d, "guid")) ? "0" : "1", player, "Coin");
	}

	bool Sell(Player player, string guid)
	{
		int i = player.Gears.FindIndex(c => GuidOf(c) == guid);
		if (i < 0) return false;
		player.Add("Coin", GearValue(player.Gears[i]));
		player.Gears.RemoveAt(i);
		return true;
	}

	/// <summary>Five more warehouse slots for 50 cash.</summary>
	JsonData BuyRepoPostion(Player player, JsonData d)
	{
		if (player.Get("Cash") < 50) return Reply("1", player, "Cash", "MaxGearCount");
		player.Add("Cash", -50);
		player.MaxGearCount += 5;
		return Reply("0", player, "Cash", "MaxGearCount");
	}

	/// <summary>Enhances a gear by the rate table: "1" one level up, "0" failed (above 6 two levels
	/// down, from 3 to 6 one), "2" refused for want of coin, power or (with cash 1) cash, or at level 15.
	/// The costs are taken here and handed back.</summary>
	JsonData EnchanceGear(Player player, JsonData d)
	{
		string[] gear = GearParts(player, Str(d, "guid"));
		JsonData t = gear == null ? null : GearRow(int.Parse(gear[0]));
		if (t == null) return Reply("2");
		int enh = int.Parse(gear[2]);
		if (enh >= 15) return Reply("2", player, "Coin", "Power", "Cash");
		int coin = (Int(t, "lv") + 50) * 30 + 1000 * enh, power = EnchancePower[enh], cash = Int(d, "cash") == 1 ? EnchanceCash[enh] : 0;
		if (player.Get("Coin") < coin || player.Get("Power") < power || player.Get("Cash") < cash) return Reply("2", player, "Coin", "Power", "Cash");
		player.Add("Coin", -coin);
		player.Add("Power", -power);
		player.Add("Cash", -cash);
		bool success = random.Next(100) < EnchanceRate[enh];
		gear[2] = (success ? enh + 1 : enh > 6 ? enh - 2 : enh > 2 ? enh - 1 : enh).ToString();
		SaveGear(player, gear);
		return Reply(success ? "1" : "0", player, "Coin", "Power", "Cash");
	}

	/// <summary>Drinks a potion of the bag: its stat rises by the potion's ext (type 7: the experience).</summary>
	JsonData DrinkPotion(Player player, JsonData d)
	{
		int id = Int(d, "id");
		JsonData t = GearRow(id);
		if (t == null || BagCount(player, id) < 1) return Reply("1");
		BagAdd(player, id, -1);
		int type = Int(t, "type"), ext = Int(t, "ext");
		if (type == 7) player.Add("Exp", ext);
		else if (type > 0 && type < PotionStats.Length)
			foreach (string stat in PotionStats[type])
			{
				var field = typeof(Player.ExtPowerInfo).GetField(stat);
				field.SetValue(player.ExtPower, (int.Parse((string)field.GetValue(player.ExtPower)) + ext).ToString());
			}
		return Reply("0");
	}

	/// <summary>Merges 3 x vol gems into vol of the gem the template names (its postion), for 1000 coins
	/// a gem level a merge.</summary>
	JsonData JewelleryCombine(Player player, JsonData d)
	{
		int id = Int(d, "id"), vol = Int(d, "vol");
		JsonData t = GearRow(id);
		if (t == null || vol < 1 || Int(t, "postion") == 0 || BagCount(player, id) < 3 * vol) return Reply("1");
		int price = 1000 * Int(t, "lv") * vol;
		if (player.Get("Coin") < price) return Reply("1");
		player.Add("Coin", -price);
		BagAdd(player, id, -3 * vol);
		BagAdd(player, Int(t, "postion"), vol);
		return Reply("0");
	}
}
