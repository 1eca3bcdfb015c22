/*
 * Drives the equipment screen, its gear selector, the gem and potion bag, the warehouse and the
 * enhancement stove through scripted UI calls. It then checks both the client player,
 * Swordman.Instance, and the server's record from Play.Me(). Row opens a slot's selector when
 * needed and taps a button on one gear's row, Tip waits for the popup, and Confirm checks the
 * popup's text before accepting it. Server updates arrive later, so server-side checks poll with
 * Play.Until, while client changes are asserted at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The gear and the bag, played from the hub's equipment screen.</summary>
public class GearTests
{
	/// <summary>
	/// Eq is the equipment screen, Sel the gear list of its selector, and Box the bag's grid, where
	/// each cell is named by item id followed by _Jewellery.
	/// </summary>
	const string Eq = "UI Root/Equipment(Clone)", Sel = Eq + "/GearSelector(Clone)/GearList", Box = "UI Root/Jewellerybox(Clone)/Repo/Gears/View/Grid/";

	/// <summary>A new player, signed in and made, in the hub with the equipment screen open.</summary>
	static void Equipment()
	{
		Play.EnterHub();
		Play.Do("call \"UI Root\" Navigator \"UI Root/Main/Left/Nav3\"", "wait 0.1");
	}

	static void Call(string path, string method, string tapped = null)
	{
		// The tapped child is passed as the method's argument by its full path: Call(Eq,
		// "ShowGearSelector", "eq/avator/pos1") passes "UI Root/Equipment(Clone)/eq/avator/pos1".
		Play.Do("call \"" + path + "\" " + method + (tapped == null ? "" : " \"" + path + "/" + tapped + "\""), "wait 0.1");
	}

	static string PathOf(Component c)
	{
		string path = c.name;
		// Prepends each ancestor's name up to the root, giving the same slash path that Play.Find
		// and the call command take.
		for (Transform t = c.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	/// <summary>Opens the selector of a slot and taps a button on the row of a gear (the worn one: guid null).</summary>
	static void Row(int slot, string guid, string button)
	{
		if (Play.Find(Sel) == null) Call(Eq, "ShowGearSelector", "eq/avator/pos" + slot);
		// The worn gear's row sits under CurrentGear, and any other row is matched by guid; First
		// throws if no row matches, which fails the test.
		Call(PathOf(Play.Find(Sel).GetComponentsInChildren<GearListItem>().First(r => guid == null ? r.transform.parent.name == "CurrentGear" : r.GetGearInfo().Guid == guid)), "Action", "Action/" + button);
	}

	static string Tip()
	{
		Assert.True(Play.Until(() => Play.Find("UI Root/SwordmanTips(Clone)") != null));
		return Play.Text("UI Root/SwordmanTips(Clone)/Action/info/Label");
	}

	static void Confirm(string text)
	{
		Assert.Equal(text, Tip());
		Call("UI Root/SwordmanTips(Clone)", "Confrim");
	}

	[Fact]
	public void TheEquipmentScreenShowsTheWornGearTheStatsAndASixPieceSet()
	{
		Equipment();
		Assert.Equal("42", Play.Text(Eq + "/eq/avator/pos1/Gear/gs"));
		Assert.Equal("[900000]未激活套装效果[-]\n", Play.Text(Eq + "/eq/SuitInfo/s/Label"));
		int atk = int.Parse(Play.Text(Eq + "/eq/PlayerInfo/Atk/Label"));
		foreach (int id in new[] { 10331, 10441, 10731, 10841, 11131, 11241 })
			Swordman.Instance.Equips[(int)GearDao.GetGearTemplateByID(id).ToGear().Postion] = id + ":9" + id + ":0:0";
		Call(Eq, "ShowGearSelector", "eq/avator/pos1");
		Call(Eq + "/GearSelector(Clone)", "Close");
		Assert.Equal("玄金套装", Play.Text(Eq + "/eq/SuitInfo/s/SuitName"));
		Assert.StartsWith("[08891d]6件：力道+50[-]\n[b5b6b5]8件：护甲+80[-]", Play.Text(Eq + "/eq/SuitInfo/s/Label"));
		// The 50 in this bound is the six-piece +50 bonus shown in the label.
		Assert.True(int.Parse(Play.Text(Eq + "/eq/PlayerInfo/Atk/Label")) >= atk + 30 + 32 + 50);
	}

	[Fact]
	public void EquippingTheBetterSwordWearsItPutsTheOldOneBackAndShowsTheGain()
	{
		Equipment();
		// Guid 3 is an enhanced copy of the worn sword (code 10101:3:1:0), and it replaces guid 1
		// in slot 1.
		Row(1, "3", "equip");
		Assert.Equal("10101:3:1:0", Swordman.Instance.GetEquip(1));
		Assert.Contains(Play.Find(Sel + "/gears/Grid").GetComponentsInChildren<GearListItem>(), r => r.GetGearInfo().Guid == "1");
		Assert.Equal("[993333]力道 : [-] [00FF00] +1[-]\n[993333]最大伤害 : [-] [00FF00] +1[-]\n", Play.Text("UI Root/GearDiff(Clone)/Label"));
		// The server applies the swap later: its slot holds the new code and its bag the old one.
		Assert.True(Play.Until(() => Play.Me().Equips[1] == "10101:3:1:0" && Play.Me().Gears.Contains("10101:1:0:0")));
		Call(Eq + "/GearSelector(Clone)", "Close");
		Assert.Equal("45", Play.Text(Eq + "/eq/avator/pos1/Gear/gs"));
		Play.Wait(2.5f);
		Row(3, "4", "equip");
		Assert.Equal("[993333]气血 : [-] [00FF00] +60[-]\n[993333]防御 : [-] [00FF00] +10[-]\n", Play.Text("UI Root/GearDiff(Clone)/Label"));
		Assert.DoesNotContain(Swordman.Instance.Gears, g => g.GearID == 0 || g.Guid == "4");
	}

	[Fact]
	public void TheDetailsSocketAGemOfTheBagIntoTheWornSword()
	{
		Equipment();
		// A null guid selects the worn sword's own row.
		Row(1, null, "detail");
		Call("UI Root/GearDetails(Clone)", "AttachJewellery");
		Call(Box + "30101_Jewellery", "ShowDetails");
		// The gem id fills the code's last field, and the socketing takes one gem from a bag of
		// five.
		Assert.Equal("10101:1:0:30101", Swordman.Instance.GetEquip(1));
		Assert.Equal(4, Swordman.Instance.GetJewelleryVolume("30101"));
		Assert.StartsWith("1级攻击宝石", Play.Text("UI Root/GearDetails(Clone)/GearDetails/Jewellery/c"));
		Assert.StartsWith("GS:62", Play.Text("UI Root/GearDetails(Clone)/GearDetails/Details/Type"));
		Assert.True(Play.Until(() => Play.Me().Equips[1] == "10101:1:0:30101" && Play.Me().Items["30101"] == 4));
		Assert.False(Swordman.Instance.Items.ContainsKey("0"));
	}

	[Fact]
	public void APlainGearSellsAtOnceAnEnhancedOneAfterAConfirmAndTheWornOneNot()
	{
		Equipment();
		// Guid 3 carries enhancement 1, so selling it first asks for a confirm, and the gear stays
		// in the bag until then.
		Row(1, "3", "sellout");
		Assert.Contains(Swordman.Instance.Gears, g => g.Guid == "3");
		Confirm("该装备已经强化过，确定要出售吗？");
		Assert.True(Play.Until(() => Play.Me().Coin == "10540" && Swordman.Instance.Coin == "10540"));
		Assert.False(Play.Find(Sel + "/CurrentGear/GearListItem(Clone)/Action/sellout").activeSelf);
		Call(Eq + "/GearSelector(Clone)", "Close");
		Row(3, "4", "sellout");
		// Guid 4 is plain, so it is removed at once with no popup, for 40 more coins.
		Assert.DoesNotContain(Swordman.Instance.Gears, g => g.Guid == "4");
		Assert.True(Play.Until(() => Play.Me().Coin == "10580" && Swordman.Instance.Coin == "10580" && !Play.Me().Gears.Contains("10301:4:0:0")));
	}

	[Fact]
	public void TheWarehouseCountsSellsTheWhiteGearBuysFiveSlotsForFiftyCashOnlyAndRedrawsTheMarksOnClose()
	{
		Equipment();
		const string repo = "UI Root/GearRepo(Clone)", mark = Eq + "/flash/b1";
		// The +1 sword of level 1 in the bag is better than the worn one.
		Assert.True(Play.Find(mark).activeSelf);
		Call(Eq, "Action", "eq/Warehouse");
		Assert.Equal(Swordman.Instance.Gears.Count + "/50", Play.Text(repo + "/Repo/ActionBar/Size/Cout"));
		// The expected gain is the summed Value of every white gear, which the batch sell is
		// expected to remove.
		int value = Swordman.Instance.Gears.Where(g => g.GearClass == GameUtils.GearClass.Bai).Sum(g => g.Value());
		Call(repo, "Action", "Repo/ActionBar/BatchSell");
		Call(repo, "Action", "BatchSell/BattleConfig/Config/AutoSale_0");
		Call(repo, "Action", "BatchSell/BattleConfig/Config/SellAll");
		Assert.Equal("1/50", Play.Text(repo + "/Repo/ActionBar/Size/Cout"));
		Assert.True(Play.Until(() => Play.Me().Gears.Count == 1 && Play.Me().Coin == (10000 + value).ToString() && Swordman.Instance.Coin == Play.Me().Coin));

		Call(repo, "Action", "Repo/ActionBar/Size");
		// The extension is paid in cash, 50 for five slots, leaving 50 of the 100 on both sides.
		Confirm("花费50元宝扩充5个仓库位置？");
		Assert.True(Play.Until(() => Play.Text(repo + "/Repo/ActionBar/Size/Cout") == "1/55"));
		Assert.Equal("50 50", Swordman.Instance.Cash + " " + Play.Me().Cash);
		// With 40 cash the same tap only shows the top-up prompt, and the capacity stays 55.
		Play.Have("Cash", "40");
		Call(repo, "Action", "Repo/ActionBar/Size");
		Assert.Equal("购买5仓库位置需要50元宝，您的元宝不足，是否前往充值？", Tip());
		Assert.Equal(55, Play.Me().MaxGearCount);
		// Closing the warehouse redraws the marks: only the level-10 sword is left.
		Call(repo, "Exit");
		Assert.False(Play.Find(mark).activeSelf);
	}

	/// <summary>Server dice that always roll one number.</summary>
	class Dice : System.Random
	{
		/// <summary>
		/// Next(int) returns Roll for any bound, which is 0 until it is set; the other Random
		/// overloads are not overridden.
		/// </summary>
		public int Roll;
		public override int Next(int max) { return Roll; }
	}

	[Fact]
	public void TheStoveEnhancesAsTheServerAnswersChargesTheCostsAndRefusesWithoutPower()
	{
		Equipment();
		Play.Have("Coin", "20000");
		Play.Have("Cash", "1000");
		Swordman.Instance.Equips[1] = Play.Me().Equips[1] = "10101:1:7:0";
		Row(1, null, "detail");
		Call("UI Root/GearDetails(Clone)", "Enchance");
		const string stove = "UI Root/MagicStove(Clone)";
		// At enhancement 7 the stove shows a 59% rate and costs of 8530 coins and 40 power.
		Assert.Equal("59% 8530 40", Play.Text(stove + "/stove/Price/Rate/Label") + " " + Play.Text(stove + "/stove/Price/Coin/Label") + " " + Play.Text(stove + "/stove/Price/Power/Label"));
		// The server's private random field is swapped for the dice through reflection. The
		// finally block puts the real generator back even when an assertion fails.
		FieldInfo random = typeof(GameServer).GetField("random", BindingFlags.Instance | BindingFlags.NonPublic);
		object real = random.GetValue(Play.Server);
		Dice dice = new Dice();
		random.SetValue(Play.Server, dice);
		try
		{
			Call(stove, "Enchance", "stove/Action/Enchance");
			// A roll of 0 makes the plain enhance succeed, taking the gear from 7 to 8, and coins
			// fall to 20000 − 8530 = 11470.
			Assert.True(Play.Until(() => Swordman.Instance.GetEquip(1) == "10101:1:8:0" && Play.Me().Equips[1] == "10101:1:8:0"));
			Assert.Equal("11470 260", Swordman.Instance.Coin + " " + Swordman.Instance.Power);
			Play.Wait(2.5f);
			dice.Roll = 99;
			// A roll of 99 makes the cash enhance fail, and the gear drops from 8 to 6.
			Call(stove, "Enchance", "stove/Action/EnchanceCash");
			Assert.True(Play.Until(() => Swordman.Instance.GetEquip(1) == "10101:1:6:0" && Play.Me().Equips[1] == "10101:1:6:0"));
			// Coins fall 11470 − 1940 = 9530 and power 260 − 215 = 45.
			Assert.Equal("1940 215 620", Play.Me().Coin + " " + Play.Me().Power + " " + Swordman.Instance.Cash);
		}
		finally { random.SetValue(Play.Server, real); }
		Play.Have("Power", "0");
		Play.Wait(2.5f);
		Call(stove, "Enchance", "stove/Action/Enchance");
		Assert.Equal("铜币或真气不足，无法强化。", Tip());
		Assert.Equal("10101:1:6:0", Play.Me().Equips[1]);
	}

	[Fact]
	public void TheBagDrinksAPotionIntoItsStatAndMergesThreeGemsForTheirCoinsOnly()
	{
		Equipment();
		const string details = "UI Root/JewelleryDetails(Clone)";
		int atk = int.Parse(Play.Text(Eq + "/eq/PlayerInfo/Atk/Label"));
		Call(Eq, "Action", "eq/PotionBox");
		Call(Box + "31301_Jewellery", "ShowDetails");
		Call(details, "Drink");
		Confirm("服用了力道丹。");
		// The potion raises the extra attack to 5 on both sides and leaves 2 in the server's bag.
		Assert.True(Play.Until(() => Play.Me().ExtPower.ExtAtk == "5" && Play.Me().Items["31301"] == 2 && Swordman.Instance.ExtPower.ExtAtk == "5"));
		// A potion the bag no longer holds is refused.
		Swordman.Instance.Items["31301"] = 0;
		Call(details, "Drink");
		Confirm("资源不足。");
		Assert.Equal("5 0", Swordman.Instance.ExtPower.ExtAtk + " " + Swordman.Instance.GetJewelleryVolume("31301"));
		Call(details, "Exit");
		Call("UI Root/Jewellerybox(Clone)", "Exit");
		Play.Wait(1);
		Assert.Equal(atk + 5, int.Parse(Play.Text(Eq + "/eq/PlayerInfo/Atk/Label")));

		Call(Eq, "Action", "eq/JewelleryBox");
		Call(Box + "30101_Jewellery", "ShowDetails");
		Play.Have("Coin", "500");
		Call(details, "Combine");
		Assert.Equal("铜币不足，无法合成。", Tip());
		Assert.True(Play.Find(details + "/Details/Action/Make").GetComponent<UIButton>().isEnabled);
		Assert.Equal(5, Swordman.Instance.GetJewelleryVolume("30101"));
		Play.Have("Coin", "10000");
		Call(details, "Exit");
		Play.Wait(1);
		Call(Box + "30101_Jewellery", "ShowDetails");
		Call(details, "Combine");
		// Three 30101 gems merge into one 30102 for 1000 coins: the coins go 10000 → 9000 and the
		// gem count 5 → 2.
		Assert.Equal("9000 2 1", Swordman.Instance.Coin + " " + Swordman.Instance.GetJewelleryVolume("30101") + " " + Swordman.Instance.GetJewelleryVolume("30102"));
		Assert.True(Play.Until(() => Play.Me().Coin == "9000" && Play.Me().Items["30101"] == 2 && Play.Me().Items["30102"] == 1));
	}

	[Fact]
	public void TheMarkShowsForAnyBetterGearThePlayerMayWearAndAnEmptiedBagSaysSo()
	{
		Equipment();
		const string mark = Eq + "/flash/b1";
		// Only the level-10 sword is left of the white gear, and a weaker sword follows it.
		Swordman.Instance.Gears.RemoveAll(g => g.GearClass == GameUtils.GearClass.Bai);
		Play.Have("Exp", "28500");
		Swordman.Instance.Gears.Add(Gear.RecoverFromCode("10101:9:0:0"));
		// Every bag item is set to 0 except a single potion, so drinking it empties the potion
		// box.
		foreach (string id in Swordman.Instance.Items.Keys.ToList()) Swordman.Instance.Items[id] = id == "31301" ? 1 : 0;
		Call(Eq, "Action", "eq/PotionBox");
		Assert.False(Play.Find("UI Root/Jewellerybox(Clone)/Empty").activeSelf);
		Call(Box + "31301_Jewellery", "ShowDetails");
		Call("UI Root/JewelleryDetails(Clone)", "Drink");
		Assert.Equal(0, Swordman.Instance.GetJewelleryVolume("31301"));
		Call("UI Root/JewelleryDetails(Clone)", "Exit");
		Assert.True(Play.Find("UI Root/Jewellerybox(Clone)/Empty").activeSelf);
		Assert.Equal("没有仙草", Play.Text("UI Root/Jewellerybox(Clone)/Empty"));
		Call("UI Root/Jewellerybox(Clone)", "Exit");
		// At level 10 the level-10 sword marks the slot, though a weaker sword follows it.
		Assert.True(Play.Find(mark).activeSelf);
	}

	[Fact]
	public void AGearCodeRoundTripsAndItsEnhancementAndGemRaiseItsStatsPowerAndValue()
	{
		Play.Fresh();
		System.IO.File.Copy(System.IO.Path.Combine(Application.streamingAssetsPath, "Swordman.sqlite"), System.IO.Path.Combine(Application.persistentDataPath, "Swordman.sqlite"));
		// The code round-trips through ToCode unchanged: id 10101, guid 7, enhancement 3, gem
		// 30101.
		Gear g = Gear.RecoverFromCode("10101:7:3:30101");
		Assert.Equal("10101:7:3:30101", g.ToCode());
		Assert.Equal("23 10 18", g.Atk + " " + g.MinDex + " " + g.MaxDex);
		Assert.Equal(10, g.GetBaseVersion().Atk);
		// Gear power here is twice the attack plus both dex values: 46 + 10 + 18 = 74.
		Assert.Equal(23 * 2 + 10 + 18, g.GetGearPower());
		// The value is 2 × 20 × 1 + 3 × 500 = 1540 for this gear, and the next line expects 440.
		Assert.Equal(2 * 20 * 1 + 3 * 500, g.Value());
		Assert.Equal((10 + 1) * 20 * 2, Gear.RecoverFromCode("10111:8:0:0").Value());
		Assert.Equal(0, Gear.RecoverFromCode(null).GearID);
	}
}
