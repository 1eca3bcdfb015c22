/*
 * Plays commerce features from the hub against the in-process game server, Play.Server, and checks
 * that the client's figures in Swordman.Instance match the server's copy from Play.Me(). Tests
 * that need no hub start from Database instead, which gives a fresh local database. Stock rebuilds
 * the goods table from the data file to set up store cases. Helpers find labels and buttons among
 * active objects only, and reach objects by full paths that Play.Do commands name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Player info, arena, shop, top-up and mail, played from the hub.</summary>
public class CommerceTests
{
	/// <summary>A new player, signed in and made, in the hub; with no map battles, which would add
	/// coins and loot meanwhile, unless a duel is to be fought.</summary>
	static void EnterHub(bool battles = false)
	{
		Play.EnterHub();
		// CancelInvoke("Fight") drops only that component's pending Fight calls, so no map battle
		// starts while the test runs.
		if (!battles) Play.Find("UI Root/BattlePanel").GetComponent<BattleField>().CancelInvoke("Fight");
	}

	static bool Shown(string text)
	{
		// Only labels in active objects count, since inactive ones are left out of the search.
		return Play.Find("UI Root").GetComponentsInChildren<UILabel>().Any(l => l.text == text);
	}

	/// <summary>Taps the last shown button of that name.</summary>
	static void Tap(string name)
	{
		Transform t = Play.Find("UI Root").GetComponentsInChildren<UIButton>().Last(b => b.name == name).transform;
		string path = t.name;
		// Builds the button's full path by walking its parents up to the root, because the click
		// command takes a path.
		for (t = t.parent; t != null; t = t.parent) path = t.name + "/" + path;
		Play.Do("click \"" + path + "\"");
	}

	static void Confirm()
	{
		Assert.True(Play.Until(() => Play.Find("UI Root/SwordmanTips(Clone)") != null));
		// Waits for the tips dialog to appear, lets a second of play pass, then calls its Confrim
		// method by that name.
		Play.Do("wait 1", "call \"UI Root/SwordmanTips(Clone)\" Confrim");
	}

	static void Database()
	{
		Play.Fresh();
		// File.Copy without overwrite throws if the file is already there, so this relies on
		// Play.Fresh leaving none in the persistent path.
		File.Copy(Path.Combine(Application.streamingAssetsPath, "Swordman.sqlite"), Path.Combine(Application.persistentDataPath, "Swordman.sqlite"));
	}

	[Fact]
	public void PlayerInfoPagesTheVipAndRenamesForFiftyCashUnlessTheNameIsTakenOrCashShort()
	{
		EnterHub();
		// Signs in a second account. The reply is split at most four ways, so spaces inside its
		// fourth field, the JSON, stay whole; that JSON gives the uid named below.
		string other = Play.Server.Handle("UserLoginGroup 1 {\"d\":{\"ssoid\":\"taken-" + UserInfo.uid + "\"}}").Split(new[] { ' ' }, 4)[3];
		Play.Server.Handle("UpdatePlayerInfo 2 {\"uid\":\"" + LitJson.JsonMapper.ToObject(other)["uid"] + "\",\"d\":{\"name\":\"占名" + UserInfo.uid + "\",\"school\":1}}");
		const string info = "UI Root/PlayerInfo(Clone)";
		Play.Do("call \"UI Root/ui/DashBoard\" CallPlayerInfo");
		Assert.True(Play.Until(() => Play.Text(info + "/info/VIP/Info") == TextResource.Instance.Text("vip.detail.0")));
		Play.Do("call \"" + info + "\" Action \"" + info + "/info/VIP/Right\"");
		Assert.Equal(TextResource.Instance.Text("vip.detail.1"), Play.Text(info + "/info/VIP/Info"));

		Play.Do("type \"" + info + "/info/BaseInfo/Name/ChangeName\" 新名" + UserInfo.uid);
		Confirm();
		Assert.True(Play.Until(() => Swordman.Instance.ScreemName == "新名" + UserInfo.uid));
		// After the rename both the client and the server hold 50 cash and the new name.
		Assert.Equal("50 50 新名" + UserInfo.uid, Swordman.Instance.Cash + " " + Play.Me().Cash + " " + Play.Me().ScreemName);

		Play.Do("type \"" + info + "/info/BaseInfo/Name/ChangeName\" 占名" + UserInfo.uid);
		Confirm();
		Assert.True(Play.Until(() => Shown(TextResource.Instance.Text("name.unvailed"))));
		Assert.Equal("50 50 新名" + UserInfo.uid, Swordman.Instance.Cash + " " + Play.Me().Cash + " " + Play.Me().ScreemName);

		Play.Have("Cash", "40");
		Play.Do("type \"" + info + "/info/BaseInfo/Name/ChangeName\" 穷名");
		Confirm();
		// With 40 cash, below the 50 a rename costs, the top-up panel opens instead and the name
		// stays as it was.
		Assert.True(Play.Until(() => Play.Find("UI Root/Payment.Panel") != null));
		Assert.Equal("新名" + UserInfo.uid, Play.Me().ScreemName);
	}

	[Fact]
	public void TheArenaShowsThreeRivalsDuelsOnATicketSellsTicketsForFiftyCashListsTheTopTwentyAndOpensItsShop()
	{
		EnterHub(true);
		Play.Have("Exp", "28500");
		const string arena = "UI Root/Pvp(Clone)", rival = arena + "/arena/enemys/View/Grid/PvpItem(Clone)";
		Play.Do("call \"UI Root\" Navigator \"UI Root/Main/Left/Nav4\"");
		Assert.True(Play.Until(() => Play.Find(rival) != null));
		// Only three rivals are drawn into the grid.
		Assert.Equal(3, Play.Find(arena + "/arena/enemys/View/Grid").transform.Cast<Transform>().Count());

		Play.Have("PvpCoin", "0");
		Play.Do("call \"" + rival + "\" Fight");
		Assert.True(Shown("没有足够的竞技场挑战次数。"));
		// Without a ticket the duel is refused and no battle is queued; with one, a PVP battle is
		// queued and the ticket is spent on both sides.
		Assert.Empty(Swordman.Instance.NextBattles);
		Play.Have("PvpCoin", "1");
		Play.Do("call \"" + rival + "\" Fight");
		Assert.Contains(BattleMode.PVP, Swordman.Instance.NextBattles);
		Assert.True(Play.Until(() => Swordman.Instance.PvpCoin == "0", 120));
		Assert.Equal("0", Play.Me().PvpCoin);

		Play.Have("Cash", "60");
		Play.Do("wait 1", "call \"UI Root\" Navigator \"UI Root/Main/Left/Nav4\"", "wait 1", "call \"" + arena + "\" Action \"" + arena + "/arena/My/ActionBar/buy\"");
		Confirm();
		Assert.True(Play.Until(() => Play.Text(arena + "/arena/My/ActionBar/chan/times") == "5"));
		// Buying tickets takes 50 of the 60 cash and gives 5 tickets, so a second buy with 10 cash
		// is refused as short.
		Assert.Equal("10 10 5", Swordman.Instance.Cash + " " + Play.Me().Cash + " " + Play.Me().PvpCoin);
		Play.Do("call \"" + arena + "\" Action \"" + arena + "/arena/My/ActionBar/buy\"");
		Assert.True(Play.Until(() => Play.Find("UI Root/SwordmanTips(Clone)") != null));
		Assert.Contains("元宝不足", Play.Text("UI Root/SwordmanTips(Clone)/Action/info/Label"));

		Play.Do("call \"" + arena + "\" Action \"" + arena + "/arena/ActionBar/rank\"");
		Assert.True(Play.Until(() => Play.Find(arena + "/PvpRank/Ranks/View/Grid/PvpRank(Clone)") != null));
		Play.Do("call \"" + arena + "\" HidePvpRank", "call \"" + arena + "\" Action \"" + arena + "/arena/ActionBar/rank\"", "wait 1");
		// The rank list is hidden and opened again, then a second of play passes before its 20
		// rows are counted.
		Assert.Equal(20, Play.Find(arena + "/PvpRank/Ranks/View/Grid").transform.Cast<Transform>().Count());

		Play.Have("Godpoint", "1000");
		Play.Do("call \"" + arena + "\" Action \"" + arena + "/arena/ActionBar/shop\"", "wait 0.5");
		Assert.Equal("仙缘点:1000", Play.Text(arena + "/Shop/shop/money"));
		string bg = Goods(arena + "/Shop", 3);
		int price = GoodsDao.getGoodsByLid(Play.Find(bg).GetComponent<Id>().id).price;
		Play.Do("call \"" + arena + "/Shop\" showGoodsDetail \"" + bg + "\"", "call \"" + arena + "/Shop\" buyGoods");
		// A goods paid in godpoint (token 3) takes its full price from the 1000 on the server, and
		// the shop label follows.
		Assert.True(Play.Until(() => Play.Me().Get("Godpoint") == 1000 - price, 2));
		Assert.Equal("仙缘点:" + (1000 - price), Play.Text(arena + "/Shop/shop/money"));

		// A reply with fewer than three rivals draws none and is not asked for again and again.
		object state = ((System.Collections.IDictionary)typeof(GameServer).GetField("arenas", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Play.Server))[Play.Me()];
		((List<LitJson.JsonData>)state.GetType().GetField("Rivals").GetValue(state)).RemoveRange(2, 3);
		// RemoveRange(2, 3) needs five rivals held and leaves the first two. Leaving and reopening
		// the arena must then show those two, with no socket request left pending under it.
		Play.Do("call \"" + arena + "\" Exit", "wait 1", "call \"UI Root\" Navigator \"UI Root/Main/Left/Nav4\"", "wait 2");
		Assert.Empty(Play.Find(arena).GetComponentsInChildren<TelsavanSocket>(true));
		Assert.Equal(2, Swordman.Instance.PvpEnemys.Count);
	}

	/// <summary>The first shown goods paid with the token (1 coin, 2 cash, 3 godpoint).</summary>
	static string Goods(string shop, int token)
	{
		// Slots are numbered 1 to 6. A slot that is missing or hidden is skipped, and null comes
		// back when no shown goods takes that token.
		for (int i = 1; i < 7; i++)
		{
			GameObject bg = Play.Find(shop + "/shop/goods/" + i + "/Container/bg");
			if (bg != null && bg.activeInHierarchy && GoodsDao.getGoodsByLid(bg.GetComponent<Id>().id).token == token) return shop + "/shop/goods/" + i + "/Container/bg";
		}
		return null;
	}

	[Fact]
	public void TheShopSellsTodaysGoodsForCoinOrCashRefusesWhenShortAndRefreshesForFiftyCash()
	{
		EnterHub();
		// Today's goods, rolled before the shop opens so that both currencies are on offer.
		int day = Global.getDateTime(Global.getServerTimestamp()).DayOfYear;
		ConfigDao.setIntValue("shopUpdate1", day);
		ConfigDao.setIntValue("shopUpdate2", day);
		// Rerolls store 2 until its goods use at least two tokens, so the loop below finds both a
		// coin goods and a cash goods.
		while (GoodsDao.updateSellingGoods(2).Select(l => GoodsDao.getGoodsByLid(l).token).Distinct().Count() < 2) { }
		Play.Do("call \"UI Root\" Navigator \"UI Root/Main/Left/Nav12\"");
		Assert.True(Play.Until(() => Goods("UI Root/Shop", 1) != null));
		Assert.Equal(6, Enumerable.Range(1, 6).Count(i => Play.Find("UI Root/Shop/shop/goods/" + i).activeSelf));

		foreach (int token in new[] { 1, 2 })
		{
			string currency = token == 1 ? "Coin" : "Cash", bg = Goods("UI Root/Shop", token);
			Goods goods = GoodsDao.getGoodsByLid(Play.Find(bg).GetComponent<Id>().id);
			// Integer price after the store-2 discount: for example, 200 at 90 comes to 200 × 90 /
			// 100 = 180.
			int price = goods.price * GoodsDao.getGoodsDiscount(goods.lid, 2) / 100;
			Play.Have(currency, (price - 1).ToString());
			Play.Do("call \"UI Root/Shop\" showGoodsDetail \"" + bg + "\"", "call \"UI Root/Shop\" buyGoods");
			Assert.False(GoodsDao.isGoodsBought(goods.lid, 2));
			Tap("ButtonRight");
			Play.Have(currency, (price + 50).ToString());
			// With price + 50 on hand the buy goes through and leaves exactly 50, which both sides
			// must show.
			Play.Do("call \"UI Root/Shop\" buyGoods", "call \"UI Root/Shop\" hideGoodsDetail", "wait 0.5");
			Assert.True(GoodsDao.isGoodsBought(goods.lid, 2));
			Assert.True(Play.Until(() => Play.Me().Get(currency) == 50, 2));
		}

		Play.Have("Cash", "50");
		Play.Do("call \"UI Root/Shop\" refreshGoodsInfo");
		Tap("ButtonRight");
		Play.Do("wait 0.5");
		// The refresh costs the whole 50 cash and clears the count of goods bought in store 2.
		Assert.Equal("0 0", Swordman.Instance.Cash + " " + Play.Me().Cash);
		Assert.Equal(0, GoodsDao.getBuyedCount(2));
	}

	[Fact]
	public void ASkillBoughtInTheArenaShopIsLearntListedAndNotRolledAgain()
	{
		EnterHub();
		Play.Have("Exp", "28500");
		Play.Have("Godpoint", "1000");
		ConfigDao.setIntValue("shopUpdate3", Global.getDateTime(Global.getServerTimestamp()).DayOfYear);
		// Rerolls store 1 until goods 110 is on offer; it is the goods whose purchase adds skill
		// 4.
		while (!GoodsDao.updateSellingGoods(1).Contains(110)) { }
		const string arena = "UI Root/Pvp(Clone)", shop = arena + "/Shop";
		Play.Do("call \"UI Root\" Navigator \"UI Root/Main/Left/Nav4\"", "wait 1", "call \"" + arena + "\" Action \"" + arena + "/arena/ActionBar/shop\"", "wait 0.5");
		string bg = Enumerable.Range(1, 6).Select(i => shop + "/shop/goods/" + i + "/Container/bg").First(p => Play.Find(p).GetComponent<Id>().id == 110);
		Play.Do("call \"" + shop + "\" showGoodsDetail \"" + bg + "\"", "call \"" + shop + "\" buyGoods");
		Assert.True(Play.Until(() => Swordman.Instance.BoughtSkills.Contains(4), 2));
		Assert.Equal(new List<int> { 4 }, Play.Me().BoughtSkills);
		Play.Do("call \"UI Root\" Navigator \"UI Root/Main/Left/Nav5\"", "wait 1", "call \"UI Root/SkillList\" Action \"UI Root/SkillList/SkillList/SkillType/beidong\"", "wait 0.5");
		Assert.Equal("剑魔体", Play.Text("UI Root/SkillList/SkillList/List/SkillsList/Grid/0_Skill/SkillName/Label"));
		// Once the skill is bought, ten rolls in a row never offer goods 110 again.
		for (int roll = 0; roll < 10; roll++)
			Assert.DoesNotContain(110, GoodsDao.updateSellingGoods(1));
	}

	[Fact]
	public void TopUpListsTheProductsAndAnUnpaidAnswerShowsItsTipAndCreditsNothing()
	{
		EnterHub();
		Play.Do("call \"UI Root\" Navigator \"UI Root/Main/Left/Nav9\"", "wait 0.5");
		Assert.Equal(3, Play.Find("UI Root/Payment.Panel/pay/items/Grid").transform.Cast<Transform>().Count());
		Assert.Equal("60宝玉", Play.Text("UI Root/Payment.Panel/pay/items/Grid/PaymentProduct(Clone)/Product_Title"));
		// The three values are joined into one string, so any credit to cash, coin or VIP changes
		// it.
		string before = Swordman.Instance.Cash + Swordman.Instance.Coin + Swordman.Instance.Vip;
		Play.Do("call \"UI Root/Payment.Panel/pay/items/Grid/PaymentProduct(Clone)\" Pay", "wait 0.5");
		Assert.True(Shown("支付未完成：没有可用的支付服务。"));
		Assert.Null(GameObject.Find("waitting_plane"));
		Assert.Equal(before, Swordman.Instance.Cash + Swordman.Instance.Coin + Swordman.Instance.Vip);
	}

	[Fact]
	public void OnlyASuccessfulPaymentAnswerCreditsTheProduct()
	{
		Database();
		Payment pay = Payment.MakePayment(new GameObject("UI Root"));
		Play.Wait(0.1f);
		foreach (string answer in new[] { "{\"status\":3,\"message\":\"没有应用市场\",\"id\":\"1\"}", "{\"status\":9,\"message\":\"未知\",\"id\":\"1\"}", "不是JSON" })
			pay.PaymentCallback(answer);
		Assert.True(Shown("没有应用市场") && Shown("未知") && Shown("系统异常！"));
		Assert.Equal("0 0 0", Swordman.Instance.Cash + " " + Swordman.Instance.Coin + " " + Swordman.Instance.Vip);
		// Only after this does Pay get a paid answer, and it credits 60 cash and VIP 6 with no
		// coin.
		AndroidPay.AnswerPaidForTest();
		Play.Do("call \"UI Root/Payment.Panel/pay/items/Grid/PaymentProduct(Clone)\" Pay");
		Assert.Equal("60 0 6", Swordman.Instance.Cash + " " + Swordman.Instance.Coin + " " + Swordman.Instance.Vip);
	}

	[Fact]
	public void TheShopRollsSixDistinctGoodsAndDiscountsTheFirstTwoByWhatWasBought()
	{
		Database();
		Swordman.Instance.School = "1";
		Swordman.Instance.Pets.petList[2] = 1;
		for (int roll = 0; roll < 10; roll++)
			Assert.DoesNotContain(107, GoodsDao.updateSellingGoods(1));
		List<int> lids = GoodsDao.updateSellingGoods(2);
		Assert.Equal(6, lids.Distinct().Count());
		// Six distinct goods: the first two at 90 percent, the rest at full price. After three of
		// them are bought, the next roll's first two come at 75 percent.
		Assert.Equal(new[] { 90, 90, 100, 100, 100, 100 }, lids.Select(l => GoodsDao.getGoodsDiscount(l, 2)));
		foreach (int lid in lids.Take(3)) GoodsDao.setGoodsBought(lid, 2);
		lids = GoodsDao.updateSellingGoods(2);
		Assert.Equal(new[] { 75, 75 }, lids.Take(2).Select(l => GoodsDao.getGoodsDiscount(l, 2)));
		Assert.Contains(208, lids.Select(l => GoodsDao.getGoodsByLid(l).id));
		// The weighted pick never falls past the rates nor to a goods of rate 0, and follows the rates.
		Assert.Equal(1, GoodsDao.getRandomId(new[] { 0, 1 }));
		// Weights {1, 3} pick index 0 a quarter of the time: about 4000 / 4 = 1000 picks, accepted
		// within 800 to 1200.
		Assert.InRange(Enumerable.Range(0, 4000).Count(n => GoodsDao.getRandomId(new[] { 1, 3 }) == 0), 800, 1200);

		// Goods 208, drawn already before its forced slot, leaves that slot to the draw.
		Stock(g => { if (g.lid == 212) g.proportion = 1000; return g.lid <= 104 || g.store == 2; });
		for (int roll = 0; roll < 10; roll++)
		{
			foreach (int lid in GoodsDao.getSellingGoods(2).Take(3)) GoodsDao.setGoodsBought(lid, 2);
			// The first three of store 2 are bought before every roll, yet each roll still gives
			// six distinct ids.
			Assert.Equal(6, GoodsDao.updateSellingGoods(2).Select(l => GoodsDao.getGoodsByLid(l).id).Distinct().Count());
		}
		// A store with fewer than six goods for the player offers those, and one with none, none.
		Assert.Equal(4, GoodsDao.updateSellingGoods(1).Count);
		Stock(g => g.store == 2);
		Assert.Empty(GoodsDao.updateSellingGoods(1));
	}

	/// <summary>Imports the goods of the data that keep lets through, as keep changes them.</summary>
	static void Stock(System.Predicate<Goods> keep)
	{
		// The table is emptied first. keep sees each goods before import and may change it, as the
		// caller does with proportion, before its answer decides whether the goods goes in.
		GoodsDao.CleanTable();
		// One JSON goods per line, read from the data folder next to Application.dataPath.
		foreach (string line in File.ReadAllLines(Application.dataPath + "/../data/goods.txt"))
		{
			Goods g = LitJson.JsonMapper.ToObject<Goods>(line);
			if (keep(g)) GoodsDao.AddEncodedRecord(g);
		}
	}

	[Fact]
	public void TheMailBoxListsOpensClaimsIntoTheBagClaimsTheRestOnceAndDeletes()
	{
		EnterHub();
		const string box = "UI Root/MailBox", grid = box + "/Mail/List/View/Grid";
		Play.Do("call \"UI Root\" Navigator \"UI Root/Main/Left/Nav8\"");
		Assert.True(Play.Until(() => Play.Find(grid) != null && Play.Find(grid).transform.Cast<Transform>().Count() == 4));
		string gift = Play.Find(grid).GetComponentsInChildren<MailClick>().First(m => Play.Text(grid + "/" + m.name + "/title") == "师门赠礼").name;
		Play.Do("call \"" + grid + "/" + gift + "\" onClick");
		// The gift's three attachments show counts 1, 3 and 60, in slot order.
		Assert.Equal("X1 X3 X60", string.Join(" ", Enumerable.Range(0, 3).Select(i => Play.Text(box + "/Mail/Info/AttachList/Item" + i + "/Label"))));
		int gears = Play.Me().Gears.Count, potions = Swordman.Instance.GetJewelleryVolume("31307");
		string cash = Play.Me().Cash, godpoint = Play.Me().Godpoint;
		Play.Do("call \"" + box + "\" receive", "wait 0.5");
		// Claiming adds one gear and 60 of item 31307, on the client and the server alike.
		Assert.Equal(gears + 1, Play.Me().Gears.Count);
		Assert.Contains(Swordman.Instance.Gears, g => g.GearID == 10101 && Play.Me().Gears.Last() == g.ToCode());
		Assert.Equal(potions + 60, Swordman.Instance.GetJewelleryVolume("31307"));
		Assert.Equal(potions + 60, Play.Me().Items["31307"]);

		// A mail that came without a gift id is claimed too.
		MailDao.add(LitJson.JsonMapper.ToObject("{\"f\":\"系统\",\"t\":\"补偿\",\"a\":\"206\",\"c\":\"\",\"i\":" + Global.getTimestamp() + ",\"g\":{\"co\":{\"item\":[[206,7]]}}}"));
		int bossCoin = StringUtils.GetIntValue(Swordman.Instance.BossCoin);
		Play.Do("call \"" + box + "\" close", "call \"" + box + "\" receiveAll", "wait 0.5");
		// The mail without a gift id still credits its item 206 × 7 to BossCoin, while the gift
		// claimed earlier adds no second gear.
		Assert.Equal((bossCoin + 7).ToString(), Swordman.Instance.BossCoin);
		Assert.Equal(gears + 1, Play.Me().Gears.Count);
		string credited = (int.Parse(cash) + 50) + " " + (int.Parse(godpoint) + 300) + " 1";
		Assert.Equal(credited, Swordman.Instance.Cash + " " + Swordman.Instance.Godpoint + " " + Swordman.Instance.Pets.petList[2]);
		Assert.Equal(credited, Play.Me().Cash + " " + Play.Me().Godpoint + " " + Play.Me().Pets.petList[2]);

		Play.Do("call \"" + grid + "/" + gift + "\" onClick", "call \"" + box + "\" deleteMail", "wait 0.1");
		// One mail added and one deleted leave the count at 4.
		Assert.Equal(4, MailDao.getMailCount());
		Assert.Null(Play.Find(grid + "/" + gift));
	}
}
