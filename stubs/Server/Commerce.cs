// Stand-in game server: the shop, the mail box, the rename and the store receipts. The shop and the
// mail credit on the client first and tell the server, which replays the same change; a gear the
// client cannot make (a bought or mailed one) is made here with a new guid and handed back in the bag,
// and a bought skill is learnt here and handed back with the skills bought.
// No store receipt is verified here, so none credits anything.
using System.Collections.Generic;
using System.Linq;
using LitJson;

public partial class GameServer
{
	/// <summary>The currencies by a goods' token: 1 coin, 2 cash, 3 godpoint.</summary>
	static readonly string[] Tokens = { null, "Coin", "Cash", "Godpoint" };

	/// <summary>The resources 200 to 206 by id.</summary>
	static readonly string[] Resources = { "Meridians", "Transmigration", "Coin", "Power", "Godpoint", "Cash", "BossCoin" };

	/// <summary>The mails waiting for each player, made on the first look.</summary>
	readonly Dictionary<Player, List<JsonData>> mailboxes = new Dictionary<Player, List<JsonData>>();
	int nextGift = 1;

	/// <summary>Adds n of an item id to the bag: a gear (one, with a new guid), a gem, herb or potion, or a resource.</summary>
	void Credit(Player player, int id, int n)
	{
		if (id > 9999 && id < 23000)
			player.Gears.Add(NewGear(id));
		else if (id > 29999 && id < 32000)
			BagAdd(player, id, n);
		else if (id > 199 && id < 200 + Resources.Length)
			player.Add(Resources[id - 200], n);
	}

	/// <summary>Refreshes the shop's goods for 50 cash.</summary>
	JsonData refreshGoodsInfo(Player player, JsonData d)
	{
		if (player.Get("Cash") < 50) return Reply("1");
		player.Add("Cash", -50);
		return Reply("0");
	}

	/// <summary>Records a purchase: the price in the goods' currency, and what it gives.</summary>
	JsonData buyGoods(Player player, JsonData d)
	{
		JsonData goods = Data("goods.txt").FirstOrDefault(g => Int(g, "lid") == Int(d, "lid"));
		if (goods == null || Int(goods, "token") < 1 || Int(goods, "token") >= Tokens.Length) return Reply("1");
		string currency = Tokens[Int(goods, "token")];
		int price = Int(d, "price"), rid = Int(d, "rid");
		if (price < 0 || player.Get(currency) < price) return Reply("1");
		player.Add(currency, -price);
		Credit(player, rid, Int(goods, "number"));
		if (rid == 999) player.Pets.petList[1] = 1;
		if (rid == 998) player.Pets.petList[3] = 1;
		// Skills 65 and 66 raise the alchemy exp to the start of levels 10 and 20, and the level with it;
		// any other skill is learnt.
		if (rid < 200 && rid != 65 && rid != 66) player.BoughtSkills.Add(rid);
		if (rid == 65 || rid == 66) player.Set("AlchemyExp", System.Math.Max(player.Get("AlchemyExp"), rid == 65 ? 31150 : 442800));
		player.Set("AlchemyLv", AlchemyLvExp.Count(e => e <= player.Get("AlchemyExp")) - 1);
		return Reply("0", player, "Gears", "AlchemyLv", "BoughtSkills");
	}

	/// <summary>The player's mails: a welcome with resources, a gift of gear and gems, a mount, and a notice.</summary>
	List<JsonData> Mailbox(Player player)
	{
		List<JsonData> box;
		if (mailboxes.TryGetValue(player, out box)) return box;
		List<JsonData> gears = Data("gear.txt");
		int gear = gears.Select(g => Int(g, "gear_id")).FirstOrDefault(id => id > 9999 && id < 23000);
		int gem = gears.Select(g => Int(g, "gear_id")).FirstOrDefault(id => id > 29999 && id < 32000);
		int now = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
		box = new List<JsonData>
		{
			Mail("欢迎来到江湖", "送上一些盘缠，祝少侠一路顺风。", 202, now - 3600, new[] { 202, 5000 }, new[] { 205, 50 }, new[] { 204, 300 }),
			Mail("师门赠礼", "师门为你备下一件兵器、几块宝石和一些经验丹。", gear, now - 1800, new[] { gear, 1 }, new[] { gem, 3 }, new[] { 31307, 60 }),
			Mail("坐骑", "一匹良驹，助你行走江湖。", 999, now - 600, new[] { 999, 1 }),
			Mail("公告", "本服已开启竞技场与聚宝阁。", 0, now),
		};
		mailboxes[player] = box;
		return box;
	}

	JsonData Mail(string title, string content, int icon, int sent, params int[][] items)
	{
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (int[] item in items)
		{
			JsonData pair = new JsonData();
			pair.Add(item[0]);
			pair.Add(item[1]);
			list.Add(pair);
		}
		JsonData mail = new JsonData();
		mail["f"] = "系统";
		mail["t"] = title;
		mail["a"] = icon.ToString();
		mail["c"] = content;
		mail["i"] = sent;
		mail["g"] = new JsonData();
		mail["g"]["co"] = new JsonData();
		mail["g"]["co"]["item"] = list;
		mail["giftId"] = "gift" + nextGift++;
		return mail;
	}

	/// <summary>Hands the player the mails; those with nothing to claim are delivered once.</summary>
	JsonData MailInfo(Player player, JsonData d)
	{
		List<JsonData> box = Mailbox(player);
		JsonData mails = new JsonData();
		mails.SetJsonType(JsonType.Array);
		foreach (JsonData mail in box) mails.Add(mail);
		box.RemoveAll(m => m["g"]["co"]["item"].Count == 0);
		JsonData r = Reply("0");
		r["mails"] = mails;
		return r;
	}

	/// <summary>Claims a mail's attachments, which the client has already added but for the gear; the mail is then forgotten.</summary>
	JsonData ReciveMail(Player player, JsonData d)
	{
		List<JsonData> box = Mailbox(player);
		JsonData mail = box.FirstOrDefault(m => (string)m["giftId"] == Str(d, "gift"));
		if (mail == null) return Reply("1");
		box.Remove(mail);
		foreach (JsonData item in mail["g"]["co"]["item"])
		{
			if ((int)item[0] == 999) player.Pets.petList[2] = 1;
			else Credit(player, (int)item[0], (int)item[1]);
		}
		return Reply("0", player, "Gears");
	}

	/// <summary>Renames the player for 50 cash: "1" done, "2" the name is empty or another's, "3" too little cash.</summary>
	JsonData PlayerChangeName(Player player, JsonData d)
	{
		string name = Str(d, "name");
		if (string.IsNullOrEmpty(name) || accounts.Values.Any(a => a != player && a.ScreemName == name)) return Reply("2");
		if (player.Get("Cash") < 50) return Reply("3");
		player.ScreemName = name;
		player.Add("Cash", -50);
		return Reply("1");
	}

	/// <summary>A store receipt to verify: there is no store here, so it is refused and credits nothing.</summary>
	JsonData SendIosIapReceipt(Player player, JsonData d)
	{
		JsonData r = Reply("1");
		r["id"] = Int(d, "id");
		return r;
	}
}
