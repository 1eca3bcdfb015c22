// Stand-in game server: the arena. Each player holds a rank (from 15000 up to 1) and five rivals
// ranked near it, made from the player's own card under other names, those ranked higher a little
// stronger; ranks 1 to 20 belong to the server's champions. Duel tickets (PvpCoin) cost 50 cash for
// five, and a duel uses one; a duel won against a rival ranked higher swaps the two ranks.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public partial class GameServer
{
	class ArenaState
	{
		public int Rank = 15000;
		public JsonData Card;
		public List<JsonData> Rivals;
	}

	static readonly string[] Champions = {
		"沈听雪", "林惊鸿", "苏问天", "陆长歌", "江寒舟", "顾青衫", "萧若尘", "白暮云", "楚天阔", "柳如烟",
		"宋清河", "秦无衣", "韩千山", "谢流风", "温如玉", "程北辰", "方寸心", "孟南星", "周不语", "许飞白" };

	static readonly string[] RivalNames = { "铁无双", "燕南归", "唐小刀", "司徒明", "慕容秋", "上官月", "岳青峰", "卓一航", "聂风行", "凌霜" };

	/// <summary>Card fields that are not strength and stay as they are on a rival.</summary>
	static readonly string[] Looks = { "rank", "avator", "lv", "Lv", "battleUnitName", "Name", "School", "AvatorID" };

	readonly Dictionary<Player, ArenaState> arenas = new Dictionary<Player, ArenaState>();

	ArenaState ArenaOf(Player player)
	{
		ArenaState a;
		if (!arenas.TryGetValue(player, out a)) arenas[player] = a = new ArenaState();
		return a;
	}

	/// <summary>The rivals, in "p" as PvpEnemys; the player's card, when sent, is kept to make them from.</summary>
	JsonData GetPvpState(Player player, JsonData d)
	{
		ArenaState a = ArenaOf(player);
		if (Has(d, "mine") && d["mine"] != null) a.Card = d["mine"];
		if (a.Card == null) return Reply("1");
		if (a.Rivals == null) a.Rivals = MakeRivals(a);
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (JsonData rival in a.Rivals) list.Add(rival);
		JsonData r = Reply("0");
		r["p"] = new JsonData();
		r["p"]["PvpEnemys"] = list;
		return r;
	}

	List<JsonData> MakeRivals(ArenaState a)
	{
		var rivals = new List<JsonData>();
		int step = Math.Max(1, a.Rank / 20), name = random.Next(RivalNames.Length);
		for (int i = 1; i <= 5; i++)
		{
			int rank = a.Rank - i * step;
			if (rank < 1) rank = a.Rank + i * step;
			JsonData rival = Scale(JsonMapper.ToObject(a.Card.ToJson()), rank < a.Rank ? 1 + 0.03 * i : 1 - 0.03 * i);
			rival["rank"] = rank;
			rival["battleUnitName"] = rank <= Champions.Length ? Champions[rank - 1] : RivalNames[(name + i) % RivalNames.Length];
			rival["avator"] = (random.Next(3) + 1).ToString();
			if (Has(rival, "character") && rival["character"] != null) rival["character"]["Name"] = rival["battleUnitName"];
			rivals.Add(rival);
		}
		return rivals;
	}

	/// <summary>The card with each number of strength in it (a number or a numeric text) times f.</summary>
	static JsonData Scale(JsonData o, double f)
	{
		foreach (string key in o.Keys.ToList())
		{
			JsonData v = o[key];
			int n;
			if (v == null || Looks.Contains(key)) continue;
			if (v.IsObject) Scale(v, f);
			else if (v.IsInt) o[key] = (int)((int)v * f);
			else if (v.IsString && int.TryParse((string)v, out n)) o[key] = ((int)(n * f)).ToString();
		}
		return o;
	}

	/// <summary>The top twenty as "name#head#power#lv", the player among them when ranked there.</summary>
	JsonData GetPvpTop20(Player player, JsonData d)
	{
		ArenaState a = ArenaOf(player);
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		for (int i = 0; i < Champions.Length; i++)
		{
			if (a.Rank == i + 1 && a.Card != null)
				list.Add(player.ScreemName + "#" + player.School + "#" + Str(a.Card, "power") + "#" + player.Lv);
			else
				list.Add(Champions[i] + "#" + (i % 3 + 1) + "#" + (200000 - i * 7000) + "#" + (80 - i));
		}
		return Reply(list);
	}

	/// <summary>Five duel tickets for 50 cash.</summary>
	JsonData BuyPvpCoin(Player player, JsonData d)
	{
		if (player.Get("Cash") < 50) return Reply("1");
		player.Add("Cash", -50);
		player.Add("PvpCoin", 5);
		return Reply("0", player, "PvpCoin", "Cash");
	}

	/// <summary>A duel fought against the named rival: it uses a ticket, and a win over a rival
	/// ranked higher takes the rival's rank. False when no ticket is left.</summary>
	public bool Duel(Player player, string rival, bool won)
	{
		if (player.Get("PvpCoin") < 1) return false;
		player.Add("PvpCoin", -1);
		ArenaState a = ArenaOf(player);
		JsonData beaten = a.Rivals == null ? null : a.Rivals.FirstOrDefault(r => (string)r["battleUnitName"] == rival);
		if (won && beaten != null && (int)beaten["rank"] < a.Rank)
		{
			a.Rank = (int)beaten["rank"];
			a.Rivals = null;
		}
		return true;
	}
}
