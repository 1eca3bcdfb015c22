// Stand-in game server: the battles. A won battle's rewards, as the client credits them; a duel's
// outcome; and what the player's battles won while away, one battle a minute of the map's stage.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public partial class GameServer
{
	/// <summary>When each player (by uid) last fought or was last given the offline reward.</summary>
	readonly Dictionary<string, DateTime> lastBattle = new Dictionary<string, DateTime>();

	/// <summary>At most eight hours of battles are given for the time away.</summary>
	const int MaxOfflineBattles = 8 * 60;

	JsonData StageRow(int cid)
	{
		return Data("stage.txt").Find(s => (int)s["cid"] == cid);
	}

	/// <summary>A won stage: exp, coins and power, and the loot: a new gear, or a bag item (a herb or
	/// gem, material 5 and above) counted in the bag. A boss stage takes a boss ticket; the boss of
	/// the map the player has reached (Step) moves Step on to the next map (the next stage id below
	/// 1000).</summary>
	JsonData UploadBattleInfo(Player player, JsonData d)
	{
		int cid = Int(d, "cid");
		lastBattle[player.Uid] = DateTime.UtcNow;
		player.Exp = (long.Parse(player.Exp) + Int(d, "exp")).ToString();
		player.Add("Coin", Int(d, "coin"));
		player.Add("Power", Int(d, "power"));
		if (Data("stage.txt").Exists(s => (int)s["targetID"] == cid)) player.Add("BossCoin", -1);
		JsonData reached = StageRow(player.Get("Step"));
		List<int> maps = Data("stage.txt").Select(s => (int)s["cid"]).Where(c => c < 1000 && c > player.Get("Step")).ToList();
		if (reached != null && (int)reached["targetID"] == cid && maps.Count > 0) player.Step = maps.Min().ToString();
		string gear = Str(d, "gear");
		if (gear == null) return Reply("0");
		string id = gear.Split(':')[0];
		JsonData template = Data("gear.txt").Find(g => g["gear_id"].ToString() == id);
		if ((int)template["material"] < 5)
		{
			player.Gears.Add(NewGear(int.Parse(id)));
			return Reply("0", player, "Gears");
		}
		int n;
		player.Items.TryGetValue(id, out n);
		player.Items[id] = n + 1;
		return Reply("0", player, "Items");
	}

	/// <summary>A duel against an arena rival: it uses a ticket, and a win may take the rival's rank.</summary>
	JsonData UploadPvpInfo(Player player, JsonData d)
	{
		return Reply(Duel(player, Str(d, "name"), Int(d, "win") == 1) ? "0" : "1", player, "PvpCoin");
	}

	/// <summary>The battles won since the player last fought, credited here: "reward" holds
	/// {time, battle, exp, coin}, with none for less than a minute away or a first sign-in. As the
	/// hub's first reply, it always carries the player's values.</summary>
	JsonData OfflineBattle(Player player, JsonData d)
	{
		DateTime last;
		bool seen = lastBattle.TryGetValue(player.Uid, out last);
		lastBattle[player.Uid] = DateTime.UtcNow;
		int time = seen ? (int)(DateTime.UtcNow - last).TotalSeconds : 0;
		int battles = Math.Min(time / 60, MaxOfflineBattles);
		JsonData stage = StageRow(player.MapID);
		if (battles < 1 || stage == null) return Reply("0", player);
		JsonData reward = new JsonData();
		reward["time"] = time;
		reward["battle"] = battles;
		reward["exp"] = battles * (int)stage["exp"];
		reward["coin"] = battles * (int)stage["gold"];
		player.Exp = (long.Parse(player.Exp) + (int)reward["exp"]).ToString();
		player.Add("Coin", (int)reward["coin"]);
		JsonData r = Reply("0", player, "Exp", "Coin");
		r["reward"] = reward;
		return r;
	}
}
