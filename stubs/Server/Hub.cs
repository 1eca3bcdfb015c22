// Stand-in game server: the hub's commands: the news ticker, the map the player fights on, and the
// boss tickets bought with cash.
using System;
using System.Linq;
using LitJson;

public partial class GameServer
{
	/// <summary>The ticker's news: how many players the server has, and the three most
	/// experienced, as [{"from","content"}].</summary>
	JsonData GetFlashNew(Player player, JsonData d)
	{
		JsonData news = new JsonData();
		news.SetJsonType(JsonType.Array);
		Player[] named = accounts.Values.Where(a => a.ScreemName.Length > 0).ToArray();
		news.Add(News("sys", "本服已有" + named.Length + "位侠客。"));
		foreach (Player p in named.OrderByDescending(a => long.Parse(a.Exp)).Take(3))
			news.Add(News(p.ScreemName, p.ScreemName + "的历练已达" + p.Exp + "。"));
		return Reply(news);
	}

	static JsonData News(string from, string content)
	{
		JsonData item = new JsonData();
		item["from"] = from;
		item["content"] = content;
		return item;
	}

	/// <summary>The level the experience reaches, as the client counts it (GameUtils.exp,
	/// Swordman.GetLevel): level n+1 takes 100 × (1² + … + n²), up to 99.</summary>
	static string LevelOf(string exp)
	{
		long e = long.Parse(exp), need = 0;
		int lv = 1;
		while (lv < 99 && e >= (need += 100L * lv * lv)) lv++;
		return lv.ToString();
	}

	/// <summary>The stage the player now fights on.</summary>
	JsonData ChangePveMap(Player player, JsonData d)
	{
		player.MapID = Int(d, "cid");
		return Reply("0");
	}

	/// <summary>Five boss tickets for 20 cash, 10 more for each purchase before, up to 200 (the
	/// client's GameUtils.GetBuyBossCoinPrice): "0" when bought, "1" when the cash is short. The
	/// client credits the purchase itself on "0".</summary>
	JsonData BuyBossCoin(Player player, JsonData d)
	{
		int price = Math.Min(20 + player.BuyBossCoinTimes * 10, 200);
		if (player.Get("Cash") < price) return Reply("1");
		player.Add("Cash", -price);
		player.Add("BossCoin", 5);
		player.BuyBossCoinTimes++;
		return Reply("0");
	}
}
