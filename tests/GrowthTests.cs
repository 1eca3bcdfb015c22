/*
 * Plays the hub's growth screens from the client. Each test enters the hub, opens a screen through
 * Nav and taps its handlers. It then checks the client's Swordman.Instance against the server's
 * Player, which Hub returns. Many tests set a value on both sides, or on one side only, to reach a
 * case such as a missing resource, a higher level or a finished timer. Server changes arrive
 * later, so those checks poll with Play.Until, and Synced compares the coins and power of both
 * sides.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The growth screens from the hub: skills, meridians, the pet house, treasures, the road and alchemy.</summary>
public class GrowthTests
{
	/// <summary>A new player, made and in the hub; its account on the server.</summary>
	static Player Hub()
	{
		Play.EnterHub();
		return Play.Me();
	}

	static void Nav(int n) { Play.Do("call \"UI Root\" Navigator \"UI Root/Main/Left/Nav" + n + "\"", "wait 1"); }

	/// <summary>A tap on a button wired to METHOD of the screen at path, the button named by tapped.</summary>
	static void Tap(string screen, string method, string tapped = null)
	{
		Play.Do("call \"" + screen + "\" " + method + (tapped == null ? "" : " \"" + screen + "/" + tapped + "\""), "wait 0.5");
	}

	/// <summary>Taps the confirm button of the last tip under the screen.</summary>
	static void Confirm(string screen)
	{
		// Last picks the final TIPS child in hierarchy order and throws if there is none.
		Transform tip = Play.Find(screen).GetComponentsInChildren<Transform>().Last(t => t.name.StartsWith("TIPS"));
		Play.Do("click \"" + screen + "/" + tip.name + "/Anchor/ButtonRight\"", "wait 1");
	}

	static bool Synced(Player me) { return me.Coin == Swordman.Instance.Coin && me.Power == Swordman.Instance.Power; }

	[Fact]
	public void ASkillIsChosenForASlotInTheSelectedGroupAndSavedOnClose()
	{
		Player me = Hub();
		Nav(5);
		string list = "UI Root/SkillList/SkillList/List/SkillsList/Grid/";
		Skill learnt = Swordman.Instance.GetVaildSkill().First(s => s.classify == 1);
		Assert.Equal("历练等级达到10级后开启", Play.Text(list + "1_Skill/NoSkill"));
		Tap("UI Root/SkillList", "Action", "SkillList/SkillType/beidong");
		// The beidong tab holds no learnt skill, so its empty marker shows.
		Assert.True(Play.Find("UI Root/SkillList/SkillList/NoSkill").activeSelf);
		Tap("UI Root/SkillList", "Action", "SkillList/SkillGroups/ChangeSkillGroup1");
		Tap(list + "0_Skill", "OnClicked");
		Tap("UI Root/SkillSelector/SkillList/List/SkillsList/Grid/" + learnt.id + "_Skill", "OnClicked");
		Assert.True(Play.Until(() => Play.Text(list + "0_Skill/SkillName/Label") == learnt.name));
		Tap("UI Root/SkillList", "Exit");
		// Closing saves the choice: the server records group 1 as selected and the skill in slot 0
		// of that group only.
		Assert.True(Play.Until(() => me.Skills.Selected == 1));
		Assert.Equal(new[] { "0,-1,-1,-1", learnt.id + ",-1,-1,-1", "0,-1,-1,-1" }, me.Skills.SkillConfig);
		// Level 10 opens the second slot, empty, in every group.
		Swordman.Instance.Exp = "28500";
		// The broadcast makes the client recheck its level after the raised Exp, which opens slot
		// 1.
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.CheckGameLevel);
		Play.Do("wait 3");
		Nav(5);
		Assert.Equal("技能尚未配置。", Play.Text(list + "1_Skill/NoSkill"));
		// A skill id that the skills table does not hold leaves its slot empty.
		Tap("UI Root/SkillList", "Exit");
		Swordman.Instance.Skills.SkillConfig[Swordman.Instance.Skills.Selected] = "99999,-1,-1,-1";
		Nav(5);
		Assert.Equal("技能尚未配置。", Play.Text(list + "0_Skill/NoSkill"));
	}

	[Fact]
	public void AnAcupointRisesForPowerAndCoinsOnceItsPrerequisiteIsMetAndTheCirculationForPills()
	{
		Player me = Hub();
		me.Exp = Swordman.Instance.Exp = "3000";
		Nav(7);
		string m = "UI Root/MeridiansUpgrade";
		Tap(m, "showSpecilMeridians", "Meridians/Info/Tuli/2");
		Tap(m, "meridiansUpgrade");
		// Acupoint 2 is refused until acupoint 1 is at level 1.
		Assert.True(Play.Shown("需要督脉1级"));
		Tap(m, "showSpecilMeridians", "Meridians/Info/Tuli/1");
		Tap(m, "meridiansUpgrade");
		// The screen's acupoint n is stored at Jinmai[n - 1]: acupoint 1 at index 0 here, and
		// acupoint 8 at index 7 below.
		Assert.True(Play.Until(() => me.Jinmai[0] == 1 && Synced(me)));
		Assert.Equal(1, Swordman.Instance.Jinmai[0]);
		me.Power = Swordman.Instance.Power = "5";
		Tap(m, "showSpecilMeridians", "Meridians/Info/Tuli/8");
		Tap(m, "meridiansUpgrade");
		Assert.True(Play.Shown("真气不足"));
		Assert.Equal(0, me.Jinmai[7]);
		// The first circulation needs 阳跷 at 1, 500 power, 50000 coins and 10 meridian pills.
		me.Jinmai[7] = Swordman.Instance.Jinmai[7] = 1;
		me.Power = Swordman.Instance.Power = "500";
		me.Coin = Swordman.Instance.Coin = "50000";
		me.Meridians = Swordman.Instance.Meridians = "10";
		Tap(m, "circulationUpgrade");
		// The circulation level is stored at Jinmai[8], and all ten pills are used.
		Assert.True(Play.Until(() => me.Jinmai[8] == 1 && me.Meridians == "0" && Synced(me)));
	}

	[Fact]
	public void ThePetHouseSwitchesOnlyToOwnedPetsGrowsThemWithHerbsAndPutsOnARing()
	{
		Player me = Hub();
		Nav(6);
		string h = "UI Root/PetHouse(Clone)";
		Tap(h, "ChangePet", "Pet/PetSelector/PetList/Pet2");
		// Pet2 is not owned, so ChangePet only shows the not-open text.
		Assert.True(Play.Shown(TextResource.Instance.Text("pet.notopen.1")));
		Tap(h, "ChangePet", "Pet/Action/potion");
		// One feed raises the first pet's exp to 1 and leaves 15 herbs on the server.
		Assert.True(Play.Until(() => me.Pets.petExp[0] == 1 && me.Items["31205"] == 15));
		Assert.Equal("5/15", Play.Text(h + "/Pet/Action/potion/icon/Label"));
		// Only the client's herb count is cut, to 4; the feed is refused and the exp stays 1.
		Swordman.Instance.Items["31205"] = 4;
		Tap(h, "ChangePet", "Pet/Action/potion");
		Assert.True(Play.Shown(TextResource.Instance.Text("pet.grow.notenough.resource")));
		Assert.Equal(1, Swordman.Instance.Pets.petExp[0]);
		Tap(h, "ShowGearSelector", "Pet/PetAvator/pos1");
		GearListItem ring = Play.Find(h + "/PetGearSelector(Clone)/GearList/gears/Grid").GetComponentInChildren<GearListItem>();
		// Action is called in process with the row's peteq child, not through Play.Do.
		ring.Action(ring.transform.Find("Action/peteq").gameObject);
		Tap(h + "/PetGearSelector(Clone)", "Close");
		// The server moves the ring's code from the bag to the first pet's slot.
		Assert.True(Play.Until(() => me.Pets.equips[0] == "10701:8:0:0" && !me.Gears.Contains("10701:8:0:0")));
		Assert.NotNull(Play.Find(h + "/Pet/PetAvator/pos1/Gear"));
	}

	[Fact]
	public void ATreasureIsEquippedLevelledWithPillsRefusedWithoutPowerGathersEnergyAndIsRecalled()
	{
		Player me = Hub();
		Nav(13);
		string t = "UI Root/TreasureSelect";
		Tap(t, "ChangeTreasure", "Treasure/TreasureSelector/TreasureList/Treasure2");
		Assert.True(Play.Shown("法宝未开启"));
		Tap(t, "ChangeTreasure", "Treasure/TreasureSelector/TreasureList/Treasure4");
		Tap(t, "shangZhen");
		Tap(t, "medicineUp");
		// Treasure 4's exp is held at index 3 of treasureExp; the pills bring it to 200 and leave
		// 15 on the server.
		Assert.True(Play.Until(() => (int)me.treasure["treasureId"] == 4 && (int)me.treasure["treasureExp"][3] == 200 && me.Items["31108"] == 15));
		// One minute to the next hour's energy counts down as mm:ss to 00:00.
		Swordman.Instance.treasure["useTime"] = Global.getServerTimestamp() - 3540;
		Tap(t, "ChangeTreasure", "Treasure/TreasureSelector/TreasureList/Treasure4");
		// 3540 seconds ago is 60 seconds short of an hour; after the re-select and the waits, the
		// countdown reads 00:55.
		Assert.True(Play.Until(() => Play.Text(t + "/Treasure/Time/TimeLeft") == "00:55"));
		me.Power = Swordman.Instance.Power = "100";
		Play.Do("wait 2");
		Tap(t, "powerUp");
		Assert.True(Play.Shown("没有足够的真气。"));
		// Two hours at 10 an hour.
		int before = Global.getServerTimestamp() - 7300;
		me.treasure["useTime"] = before;
		Swordman.Instance.treasure["useTime"] = before;
		Tap(t, "showGetPower");
		// 7300 seconds hold two full hours, so 20 energy is waiting.
		Assert.Equal("20", Play.Text(t + "/getPower/pCount"));
		Tap(t, "toGetPower", "getPower/1");
		Assert.True(Play.Until(() => Swordman.Instance.GetPower() >= 120 && Synced(me)));
		Tap(t, "shangZhen");
		Assert.True(Play.Until(() => (int)me.treasure["treasureId"] == 0));
		// Recalling sets treasureId to 0 but keeps the treasure's exp.
		Assert.Equal(200, (int)me.treasure["treasureExp"][3]);
	}

	[Fact]
	public void AMetRoadGoalPaysAndMovesOnAndAnUnmetOneAnswersConditionsShort()
	{
		Player me = Hub();
		me.Vip = Swordman.Instance.Vip = "10";
		Nav(14);
		string g = "UI Root/GodRoad/panel/List/View/Grid/";
		Tap(g + "4", "onClick");
		Assert.True(Play.Shown("条件不足！"));
		Assert.Equal("未完成", Play.Text(g + "3/Status"));
		foreach (string row in new[] { "0", "1", "7" }) Tap(g + row, "onClick");
		// Rows 0, 1 and 7 pay out, each marked by 1 at its index in Roads, and the rewards leave
		// coins, power and cash in step on both sides.
		Assert.True(Play.Until(() => me.Roads.SequenceEqual(new[] { 1, 1, 0, 0, 0, 0, 0, 1 }) && Synced(me) && me.Cash == Swordman.Instance.Cash));
		Assert.True(Play.Find(g + "0") == null || !Play.Find(g + "0").activeInHierarchy);
		// After these claims, row 3 changes its status and row 7 shows its next goal.
		Assert.Equal("可领取", Play.Text(g + "3/Status"));
		Assert.Equal("境界提升·二", Play.Text(g + "7/name"));
	}

	[Fact]
	public void ATimedBrewIsTimedByTheServerAndCollectedWhenReadyAndACashBrewGivesAtOnce()
	{
		Player me = Hub();
		Nav(11);
		string a = "UI Root/Alchemy(Clone)";
		Tap(a, "doAlchemy");
		Confirm(a);
		// The confirmed brew starts a server timer and takes its materials, leaving 3 of 31101.
		Assert.True(Play.Until(() => me.AlchemyEnd > 0 && me.Items["31101"] == 3 && Synced(me)));
		// The end lies an hour ahead, with 10 seconds allowed for the round trip.
		Assert.InRange(me.AlchemyEnd - Global.getServerTimestamp(), 3590, 3600);
		Assert.Equal("炼丹中", Play.Text(a + "/stove/Action/Enchance/Label"));
		Tap(a, "doAlchemy");
		Assert.True(Play.Shown("丹药正在炼制中请稍后再来领取！"));
		// The end is moved into the past both on the server and in the stored PlayerPrefs copy.
		me.AlchemyEnd = Global.getServerTimestamp() - 1;
		PlayerPrefs.SetInt("userinfo.alchemy.timestamp", me.AlchemyEnd);
		Tap(a, "doAlchemy");
		// Collecting gives 4 of 31307 and clears the end to -1 on both sides and in PlayerPrefs.
		Assert.True(Play.Until(() => Swordman.Instance.GetJewelleryVolume("31307") == 4 && me.Items["31307"] == 4 && me.AlchemyEnd == -1));
		Assert.Equal(-1, PlayerPrefs.GetInt("userinfo.alchemy.timestamp"));
		Tap(a, "doAlchemyUseCash");
		Confirm(a);
		Assert.True(Play.Until(() => me.Items["31307"] == 6 && me.Cash == "0" && Swordman.Instance.Cash == "0"));
		Tap(a, "doAlchemyUseCash");
		Assert.True(Play.Shown("您的宝玉不足！"));
	}

	[Fact]
	public void TheStoveShowsTheServersStateOnANewPhoneAndHigherTiersNeedTheAlchemyLevel()
	{
		Player me = Hub();
		me.AlchemyEnd = Global.getServerTimestamp() + 600;
		Nav(11);
		string a = "UI Root/Alchemy(Clone)";
		Assert.Equal("炼丹中", Play.Text(a + "/stove/Action/Enchance/Label"));
		Tap(a, "close");
		// With the stored key deleted, the stove can learn of the finished brew only from the
		// server.
		PlayerPrefs.DeleteKey("userinfo.alchemy.timestamp");
		me.AlchemyEnd = Global.getServerTimestamp() - 1;
		Nav(11);
		Assert.Equal("领取丹药", Play.Text(a + "/stove/Action/Enchance/Label"));
		// The tiers ask for the alchemy level, not the character's; a refused one keeps the last
		// tier lit with its materials.
		System.Func<string> chosen = () => string.Concat(Enumerable.Range(1, 3).Where(i => Play.Find(a + "/stove/Lv" + i).GetComponent<UIButton>().defaultColor.Equals(Color.white) == false)) + " " + Play.Text(a + "/stove/Material/Item1/Name");
		Swordman.Instance.Exp = "28500";
		Tap(a, "setLv", "stove/Lv2");
		Assert.True(Play.Shown("需要炼丹等级达到10级"));
		// An Exp of 28500 alone does not open tier 2, so tier 1 stays chosen.
		Assert.Equal("1 紫苏", chosen());
		Play.Have("AlchemyLv", "10");
		Tap(a, "setLv", "stove/Lv2");
		Tap(a, "setLv", "stove/Lv3");
		Assert.True(Play.Shown("需要炼丹等级达到20级"));
		// With alchemy level 10 tier 2 opens, and the refused tier 3 leaves it chosen.
		Assert.Equal("2 当归", chosen());
		// The server, too, lets a level-1 character brew tier 2 on the alchemy level alone.
		Swordman.Instance.Items["31104"] = me.Items["31104"] = 3;
		me.AlchemyEnd = -1;
		PlayerPrefs.SetInt("userinfo.alchemy.timestamp", -1);
		Tap(a, "close");
		Nav(11);
		Tap(a, "setLv", "stove/Lv2");
		Tap(a, "doAlchemy");
		Confirm(a);
		// The tier-2 brew starts and uses all three of 31104.
		Assert.True(Play.Until(() => me.AlchemyEnd > 0 && me.Items["31104"] == 0 && Synced(me)));
	}
}
