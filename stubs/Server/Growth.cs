// Stand-in game server: the player's growth: the skill groups, the meridians, the pets, the
// treasures, the cultivation road and the alchemy stove. The client changes its own state first and
// tells the server, which replays the change after the same checks; a refused change answers "1"
// with the player's true values in "p". Brews are timed here, by the server's clock.
using System;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;

public partial class GameServer
{
	/// <summary>The treasure levels by experience, as the treasure screen counts them.</summary>
	static readonly int[] TreasureLevelExp = { 0, 1000, 4000, 9000, 16000, 25000, 36000, 49000, 64000, 81000, 100000 };

	/// <summary>VIP levels by the points topped up, as the client counts them.</summary>
	static readonly int[] VipLevelPoints = { 0, 10, 100, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000 };

	/// <summary>The stove's tiers 1 to 3: the alchemy level needed, the coins, cash, power, seconds and exp.</summary>
	static readonly int[] AlchemyLvLimit = { 0, 0, 10, 20 };
	static readonly int[] AlchemyCoin = { 0, 2000, 5000, 10000 };
	static readonly int[] AlchemyCash = { 0, 100, 200, 400 };
	static readonly int[] AlchemyPower = { 0, 20, 50, 100 };
	static readonly int[] AlchemyTime = { 0, 3600, 7200, 14400 };
	static readonly int[] AlchemyExpGet = { 0, 50, 100, 200 };
	/// <summary>What a brew of each tier gives: the item and the count.</summary>
	static readonly int[][] AlchemyProduct = { null, new[] { 31307, 2 }, new[] { 31301, 2 }, new[] { 31309, 2 } };
	/// <summary>The exp each alchemy level starts at.</summary>
	static readonly int[] AlchemyLvExp = {
		0, 100, 270, 630, 1360, 2700, 4950, 8470, 13680, 21060,
		31150, 44550, 61920, 83980, 111510, 145350, 186400, 235620, 294030, 362710,
		442800, 535500, 642070, 763830, 902160, 1058500, 1234350, 1431270, 1650880, 1894860,
		2164950 };

	static int Clock() { return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; }

	static int ItemCount(Player player, string id)
	{
		int n;
		return player.Items.TryGetValue(id, out n) ? n : 0;
	}

	static void ItemAdd(Player player, string id, int n) { player.Items[id] = ItemCount(player, id) + n; }

	/// <summary>Stores the skill groups, "group#group#group#@selected".</summary>
	JsonData SaveSkillConfig(Player player, JsonData d)
	{
		string[] cfg = (Str(d, "cfg") ?? "").Split('@');
		string[] groups = cfg[0].Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
		int selected;
		if (cfg.Length != 2 || groups.Length != 3 || !int.TryParse(cfg[1], out selected) || selected < 0 || selected > 2) return Reply("1", player, "Skills");
		player.Skills.SkillConfig = groups.ToList();
		player.Skills.Selected = selected;
		return Reply("0");
	}

	JsonData MeridianRow(int id) { return Data("meridians.txt").FirstOrDefault(r => Int(r, "id") == id); }

	/// <summary>Raises acupoint id (1 to 8) a level for (lv+1)*10 power and (lv+1)*1000 coins, once the acupoint its row names has its level.</summary>
	JsonData AcupointUpgrade(Player player, JsonData d)
	{
		int id = Int(d, "id");
		int lv = id > 0 && id < 9 ? player.Jinmai[id - 1] : 100;
		JsonData row = lv < 100 ? MeridianRow(id * 100 + lv) : null;
		if (row == null || Int(row, "demandid") > 0 && player.Jinmai[Int(row, "demandid") - 1] < Int(row, "lv")
			|| player.Get("Power") < (lv + 1) * 10 || player.Get("Coin") < (lv + 1) * 1000)
			return Reply("1", player, "Jinmai", "Coin", "Power");
		player.Jinmai[id - 1]++;
		player.Add("Power", -(lv + 1) * 10);
		player.Add("Coin", -(lv + 1) * 1000);
		return Reply("0");
	}

	/// <summary>Raises the circulation (Jinmai[8]) for (c+1)*500 power, (c+1)*50000 coins and (c+1)*10 meridian pills, once the eighth acupoint has the next row's level.</summary>
	JsonData MeridiansInfo(Player player, JsonData d)
	{
		int c = player.Jinmai[8];
		JsonData row = MeridianRow((c + 1) * 1000);
		if (row == null || player.Jinmai[7] < Int(row, "lv") || player.Get("Power") < (c + 1) * 500
			|| player.Get("Coin") < (c + 1) * 50000 || player.Get("Meridians") < (c + 1) * 10)
			return Reply("1", player, "Jinmai", "Coin", "Power", "Meridians");
		player.Jinmai[8]++;
		player.Add("Power", -(c + 1) * 500);
		player.Add("Coin", -(c + 1) * 50000);
		player.Add("Meridians", -(c + 1) * 10);
		return Reply("0");
	}

	static bool OwnsPet(Player player, int pet) { return pet >= 0 && pet < 4 && player.Pets.petList[pet] > 0; }

	/// <summary>Sends an owned pet out.</summary>
	JsonData ChangePet(Player player, JsonData d)
	{
		if (!OwnsPet(player, Int(d, "pet"))) return Reply("1", player, "Pets");
		player.Pets.p = Int(d, "pet");
		return Reply("0");
	}

	/// <summary>Grows a pet a star for five herbs (31205) a class; it grows no more above 38.</summary>
	JsonData AddPetExp(Player player, JsonData d)
	{
		int pet = Int(d, "pet");
		int price = OwnsPet(player, pet) ? (player.Pets.petExp[pet] / 10 + 1) * 5 : 0;
		if (price == 0 || player.Pets.petExp[pet] > 38 || ItemCount(player, "31205") < price) return Reply("1", player, "Pets", "Items");
		ItemAdd(player, "31205", -price);
		player.Pets.petExp[pet]++;
		return Reply("0");
	}

	/// <summary>Puts the bag's gear with the guid on a pet, as its ring (pos 7) or necklace (8); the one it wore goes back to the bag.</summary>
	JsonData PetGearUp(Player player, JsonData d)
	{
		int pet = Int(d, "pet"), pos = Int(d, "pos");
		int i = player.Gears.FindIndex(c => c.Split(':').Length > 1 && c.Split(':')[1] == Str(d, "guid"));
		if (i < 0 || !OwnsPet(player, pet) || pos != 7 && pos != 8) return Reply("1", player, "Pets", "Gears");
		int slot = pet * 2 + pos - 7;
		string old = player.Pets.equips[slot];
		player.Pets.equips[slot] = player.Gears[i];
		player.Gears.RemoveAt(i);
		if (!string.IsNullOrEmpty(old)) player.Gears.Add(old);
		return Reply("0");
	}

	JsonData getTreasure(Player player, JsonData d)
	{
		return Reply("0", player, "treasure");
	}

	/// <summary>The abilities of a treasure at the level its exp gives, for the player's school.</summary>
	JsonData TreasureAbility(Player player, int id)
	{
		int lv = TreasureLevelExp.Count(e => e <= (int)player.treasure["treasureExp"][id - 1]);
		JsonData a = Data("treasure.txt").First(r => Int(r, "id") == id && Int(r, "lv") == lv)["ability"];
		return Has(a, "0") ? a["0"] : a[player.School];
	}

	static int AbilityValue(JsonData abilities, int id)
	{
		foreach (JsonData a in abilities)
			if ((int)a[0] == id) return (int)a[1];
		return 0;
	}

	/// <summary>t 1 equips slot i (0 recalls), t 2 gives the equipped one 200 exp for five 31108 (ut 1) or 200 power (ut 2), t 3 collects slot 4's energy, gt times.</summary>
	JsonData changeTreasure(Player player, JsonData d)
	{
		JsonData p = d["p"], t = player.treasure;
		int i = Int(p, "i"), now = Clock(), on = (int)t["treasureId"];
		switch (Int(p, "t"))
		{
			case 1:
				if (i < 0 || i > 4 || i > 0 && (int)t["treasureList"][i - 1] <= 0) break;
				if (i > 0 && i != on) t["useTime"] = now;
				t["treasureId"] = i;
				return Reply("0");
			case 2:
				if (i < 1 || i != on) break;
				if (Int(p, "ut") == 1 && ItemCount(player, "31108") >= 5) ItemAdd(player, "31108", -5);
				else if (Int(p, "ut") == 2 && player.Get("Power") >= 200) player.Add("Power", -200);
				else break;
				t["treasureExp"][i - 1] = (int)t["treasureExp"][i - 1] + 200;
				return Reply("0");
			case 3:
				int gt = Int(p, "gt");
				if (i != 4 || on != 4 || gt < 1 || gt > 2) break;
				JsonData a = TreasureAbility(player, 4);
				int count = Math.Min((now - (int)t["useTime"]) / 3600 * AbilityValue(a, 307) + (int)t["powerHave"], AbilityValue(a, 308));
				player.Add("Power", count * gt);
				t["powerHave"] = 0;
				t["useTime"] = now;
				return Reply("0");
		}
		return Reply("1", player, "treasure", "Power", "Items");
	}

	/// <summary>The road's levels and, for each track, its last level in the data.</summary>
	JsonData RoadsInfo(Player player, JsonData d)
	{
		var rows = Data("roads.txt");
		for (int i = 0; i < player.roadsMax.Length; i++)
			player.roadsMax[i] = rows.Where(r => Int(r, "main") == i + 1).Select(r => Int(r, "sub")).DefaultIfEmpty(0).Max();
		return Reply("0", player, "Roads", "roadsMax");
	}

	/// <summary>Whether the player meets a road level's rule, as the road list checks it.</summary>
	static bool RoadMet(Player player, JsonData row)
	{
		int n = Int(row, "n");
		switch (Int(row, "rule"))
		{
			case 0: return player.Roads[0] == 0;
			case 1: return VipLevelPoints.Count(v => v <= player.Get("Vip")) - 1 >= n;
			case 2: return player.Get("Step") >= n;
			case 3: return player.Roads[3] < player.Roads[7];
			case 4: return player.Jinmai[7] >= n;
			case 5: return player.Jinmai[8] >= n;
			case 7: return player.Get("Coin") >= n * 10 && player.Get("Power") >= n;
			default: return false;
		}
	}

	/// <summary>Pays the track's next level once its rule is met (rule 7 costs 10n coins and n power instead) and moves the track on.</summary>
	JsonData getRoadsReward(Player player, JsonData d)
	{
		int main = Int(d, "main");
		JsonData row = main > 0 && main <= player.Roads.Length
			? Data("roads.txt").FirstOrDefault(r => Int(r, "main") == main && Int(r, "sub") == player.Roads[main - 1] + 1) : null;
		if (row == null || Int(row, "sub") != Int(d, "sub") || !RoadMet(player, row))
			return Reply("1", player, "Roads", "Coin", "Power", "Cash", "Meridians");
		if (Int(row, "rule") == 7)
		{
			player.Add("Coin", -Int(row, "n") * 10);
			player.Add("Power", -Int(row, "n"));
		}
		else
			foreach (JsonData item in row["item"])
			{
				string field = (int)item[0] == 200 ? "Meridians" : (int)item[0] == 202 ? "Coin" : (int)item[0] == 203 ? "Power" : (int)item[0] == 205 ? "Cash" : null;
				if (field != null) player.Add(field, (int)item[1]);
			}
		player.Roads[main - 1]++;
		return Reply("0");
	}

	/// <summary>The materials of each tier, from the "alchemy" row of the config data.</summary>
	JsonData AlchemyRecipes()
	{
		string row = File.ReadAllLines(Path.Combine(DataDir, "config.txt"), Encoding.UTF8).First(l => l.Contains("'alchemy'"));
		return JsonMapper.ToObject(row.Substring(row.IndexOf('{'), row.LastIndexOf('}') - row.IndexOf('{') + 1));
	}

	/// <summary>Takes what a brew of the tier costs (and its cash for a cash brew) and gives its exp; false when the player lacks any of it or the alchemy level.</summary>
	bool AlchemyPay(Player player, int type, bool cash)
	{
		if (type < 1 || type > 3) return false;
		JsonData materials = AlchemyRecipes()[type.ToString()]["material"];
		if (player.Get("AlchemyLv") < AlchemyLvLimit[type]
			|| player.Get("Coin") < AlchemyCoin[type] || player.Get("Power") < AlchemyPower[type] || cash && player.Get("Cash") < AlchemyCash[type]
			|| materials.Cast<JsonData>().Any(m => ItemCount(player, m[0].ToString()) < (int)m[1]))
			return false;
		foreach (JsonData m in materials) ItemAdd(player, m[0].ToString(), -(int)m[1]);
		player.Add("Coin", -AlchemyCoin[type]);
		player.Add("Power", -AlchemyPower[type]);
		if (cash) player.Add("Cash", -AlchemyCash[type]);
		player.Add("AlchemyExp", AlchemyExpGet[type]);
		return true;
	}

	/// <summary>Gives the product of a brew of the tier, into the reply's "i" and "c".</summary>
	static void AlchemyGive(Player player, int type, JsonData r)
	{
		int id = AlchemyProduct[type][0], c = AlchemyProduct[type][1];
		if (id == 200) player.Add("Meridians", c);
		else if (id == 201) player.Add("Transmigration", c);
		else ItemAdd(player, id.ToString(), c);
		r["i"] = id;
		r["c"] = c;
	}

	/// <summary>s 0 tells the stove's state (ret 0 ready, 3 brewing until t, 1 idle); s 1 hands over a ready brew.</summary>
	JsonData alchemyStatus(Player player, JsonData d)
	{
		JsonData r = new JsonData();
		r["s"] = Int(d, "s");
		bool ready = player.AlchemyEnd >= 0 && player.AlchemyEnd <= Clock();
		if (Int(d, "s") == 1)
		{
			r["ret"] = ready ? 0 : 1;
			if (ready) AlchemyGive(player, player.AlchemyType, r);
			if (ready) player.AlchemyEnd = -1;
			return Reply(r);
		}
		r["ret"] = player.AlchemyEnd < 0 ? 1 : ready ? 0 : 3;
		r["t"] = player.AlchemyEnd;
		return Reply(r);
	}

	/// <summary>Starts a timed brew of the tier on an idle stove: its time less 30 s an alchemy level.</summary>
	JsonData alchemy(Player player, JsonData d)
	{
		JsonData r = new JsonData();
		int type = Int(d, "type"), lv = player.Get("AlchemyLv");
		if (player.AlchemyEnd >= 0 || !AlchemyPay(player, type, false))
		{
			r["ret"] = 1;
			return Reply(r);
		}
		player.AlchemyEnd = Clock() + AlchemyTime[type] - lv * 30;
		player.AlchemyType = type;
		player.Set("AlchemyLv", AlchemyLvExp.Count(e => e <= player.Get("AlchemyExp")) - 1);
		r["ret"] = 0;
		r["t"] = player.AlchemyEnd;
		r["type"] = type;
		return Reply(r, player, "AlchemyLv");
	}

	/// <summary>A brew paid with cash: done at once.</summary>
	JsonData alchemyUseCash(Player player, JsonData d)
	{
		JsonData r = new JsonData();
		int type = Int(d, "type");
		if (!AlchemyPay(player, type, true))
		{
			r["ret"] = 1;
			return Reply(r);
		}
		player.Set("AlchemyLv", AlchemyLvExp.Count(e => e <= player.Get("AlchemyExp")) - 1);
		AlchemyGive(player, type, r);
		r["ret"] = 0;
		r["type"] = type;
		return Reply(r, player, "AlchemyLv");
	}
}
