/*
 * Exercises a new player's hub through scripted UI calls, checking the client's Swordman, the
 * labels on screen and the server-side Player together. Hub enters the hub and returns the
 * server's record. Changes made only on that record reach the client after a fetch; changes made
 * on both sides act at once. Call and OpenMap drive the UI by object path and pause for it to
 * settle, and the map tests address the selector's objects under the Map prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The hub: the dashboard and its upkeep, the level-up panel, the story card, the news, the map and the sweep.</summary>
public class HubTests
{
	/// <summary>
	/// Path prefix of the map selector's inner objects; the stage rows, the boss coin label and the
	/// rest hang below it.
	/// </summary>
	const string Map = "UI Root/MapSelector(Clone)/ChangeMap/mapSelector/";

	/// <summary>A new player, made and in the hub; its account on the server.</summary>
	static Player Hub()
	{
		// The player returned is the server's record, so edits to it stay unseen by the client
		// until it fetches again.
		Play.EnterHub();
		return Play.Me();
	}

	static void Call(string path, string method, string arg = null)
	{
		// Builds a script line such as call "UI Root" Navigator "UI Root/Main/Left/Nav4", quoting
		// the path and the optional argument.
		Play.Do("call \"" + path + "\" " + method + (arg == null ? "" : " \"" + arg + "\""));
		// The half-second pause lets the UI react before the next step reads it.
		Play.Wait(0.5f);
	}

	/// <summary>Opens the map selector from the dashboard's map, past the first time's tip.</summary>
	static void OpenMap()
	{
		Call("UI Root/ui/DashBoard", "CallMapSelector");
		// Two seconds for the selector to open; the tip only appears the first time, hence the
		// check before confirming it.
		Play.Wait(2);
		if (Play.Find("UI Root/SwordmanTips(Clone)") != null) Call("UI Root/SwordmanTips(Clone)", "Confrim");
	}

	[Fact]
	public void TheDashBoardShowsThePlayerGatesTheScreensAndRedrawsAfterTheResourceFetch()
	{
		Player me = Hub();
		Assert.True(Play.Until(() => Play.Text("UI Root/ui/DashBoard/frame/level") == "等级:1"));
		Assert.Equal("地图:竹林小径", Play.Text("UI Root/ui/DashBoard/frame/mapInfo"));
		Assert.Equal(me.Cash, Play.Text("UI Root/ui/DashBoard/frame/cash/Label"));
		// Zeroing the first pet slot makes the pet screen refuse with its text, while the level-1
		// player meets the two level tips on the other screens.
		Swordman.Instance.Pets.petList[0] = 0;
		foreach (int n in new[] { 4, 6, 7 }) Call("UI Root", "Navigator", "UI Root/Main/Left/Nav" + n);
		Assert.True(Play.Shown("10级以后开放") && Play.Shown("5级以后开放") && Play.Shown(TextResource.Instance.Text("pet.cannt.use")));
		// The pet's toast stays its two seconds before it fades, where the others fade after one.
		Play.Wait(1.5f);
		Assert.True(Play.Shown(TextResource.Instance.Text("pet.cannt.use")));

		// After a network error the hub signs in again, silently.
		string token = me.Token;
		// The broadcast stands in for a failed request; a new token on the server that also
		// reaches UserInfo shows a fresh sign-in took place.
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.NetWorkError);
		Assert.True(Play.Until(() => me.Token != token && UserInfo.token == me.Token));

		// The top level shows with its experience bar, and the level-up panel with it.
		me.Cash = "777";
		me.Vip = "100";
		me.Exp = "999999999";
		// Only the server record changed, so the label turns to 777 only after the client's next
		// fetch; the 130 passed to Until leaves room for it.
		Assert.True(Play.Until(() => Play.Text("UI Root/ui/DashBoard/frame/cash/Label") == "777", 130));
		Assert.Equal("VIP 2", Play.Text("UI Root/ui/DashBoard/frame/vip"));
		Assert.Equal("等级:99", Play.Text("UI Root/ui/DashBoard/frame/level"));
		// Experience of 999999999 caps the player at level 99, whose bar ends in 980k.
		Assert.EndsWith("k/980k", Play.Text("UI Root/ui/DashBoard/frame/expProcess/Label"));
		Assert.True(Play.Until(() => Play.Text("UI Root/GameLevelUp(Clone)/Info/lv_from/to") == "99"));
		Assert.StartsWith("恭喜！等级从", Play.Text("UI Root/GameLevelUp(Clone)/Info/lv_from"));
		// The skills of the levels passed on the way, from level 5 and 10 on, are named.
		Assert.StartsWith("习得新技能护剑式、冥剑殇", Play.Text("UI Root/GameLevelUp(Clone)/Info/Skills/Skill_Icon/Label"));
	}

	[Fact]
	public void AnExperiencePillShowsTheLevelItReachesBesideItsBar()
	{
		Hub();
		// Stopping the panel's Fight keeps battles from adding experience, so it stays exactly at
		// the pill's 500.
		Play.Find("UI Root/BattlePanel").GetComponent<BattleField>().CancelInvoke("Fight");
		Call("UI Root", "Navigator", "UI Root/Main/Left/Nav3");
		Call("UI Root/Equipment(Clone)", "Action", "UI Root/Equipment(Clone)/eq/PotionBox");
		Call("UI Root/Jewellerybox(Clone)/Repo/Gears/View/Grid/31307_Jewellery", "ShowDetails");
		Call("UI Root/JewelleryDetails(Clone)", "Drink");
		Assert.Equal("500", Swordman.Instance.Exp);
		// 500 experience puts the player at the very start of level 3, so the bar reads 0 of that
		// level's 900.
		Assert.True(Play.Until(() => Play.Text("UI Root/ui/DashBoard/frame/expProcess/Label") == "0/900"));
		Assert.Equal("等级:3", Play.Text("UI Root/ui/DashBoard/frame/level"));
	}

	[Fact]
	public void TheMailMarkShowsWhileMailsWaitAndGoesOnceTheyAreClaimed()
	{
		Hub();
		const string mark = "UI Root/Main/Left/Nav8/Mark", box = "UI Root/MailBox", grid = box + "/Mail/List/View/Grid";
		Assert.True(Play.Until(() => Play.Find(mark) != null && Play.Find(mark).activeSelf));
		Call("UI Root", "Navigator", "UI Root/Main/Left/Nav8");
		// The mailbox holds four rows for a new player.
		Assert.True(Play.Until(() => Play.Find(grid) != null && Play.Find(grid).transform.Cast<Transform>().Count() == 4));
		// The mount mail is picked by its title label rather than by its place in the grid.
		string mount = Play.Find(grid).GetComponentsInChildren<MailClick>().First(m => Play.Text(grid + "/" + m.name + "/title") == "坐骑").name;
		Call(grid + "/" + mount, "onClick");
		Call(box, "receive");
		// Claiming one mail leaves two waiting, so the mark stays lit; receiveAll brings the count
		// to zero and hides it.
		Assert.True(Play.Until(() => Swordman.Instance.MailCount == 2 && Play.Find(mark).activeSelf));
		Call(box, "receiveAll");
		Assert.True(Play.Until(() => Swordman.Instance.MailCount == 0 && !Play.Find(mark).activeSelf));
	}

	[Fact]
	public void TheBattlesWonWhileAwayAreShownOnReturn()
	{
		Player me = Hub();
		// lastBattle is private to GameServer and keyed by uid; backdating this player's entry one
		// hour makes the next hub entry count an hour away.
		var last = (Dictionary<string, DateTime>)typeof(GameServer).GetField("lastBattle", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Play.Server);
		last[me.Uid] = DateTime.UtcNow.AddHours(-1);
		Play.Do("scene GameMaster");
		Assert.True(Play.Until(() => Play.Find("UI Root/AutoLevelUp(Clone)") != null));
		// One hour away gives 60 minutes and 60 battles, one battle a minute.
		Assert.StartsWith("[000000]离线60分钟，战斗60场", Play.Text("UI Root/AutoLevelUp(Clone)/Info"));
	}

	[Fact]
	public void TheStoryCardPlaysOnceAStepAndANewStepShowsTheBanner()
	{
		Hub();
		Assert.True(Play.Until(() => Play.Text("UI Root/StoryMode(Clone)/Title") == "第一章 竹林初行"));
		Call("UI Root/StoryMode(Clone)", "Close");
		Play.Do("scene GameMaster");
		// Five seconds is long enough for the card to have appeared had it been going to; the step
		// it belongs to has already played.
		Play.Wait(5);
		Assert.Null(Play.Find("UI Root/StoryMode(Clone)"));

		// A won boss moves the step on, as the battle panel does.
		Swordman.Instance.Step = "2";
		// Raising the step to 2 and broadcasting NewStep brings the StageBreak banner first, then
		// the card of chapter two.
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.NewStep);
		Assert.True(Play.Until(() => Play.Find("UI Root/StageBreak(Clone)") != null));
		Assert.True(Play.Until(() => Play.Text("UI Root/StoryMode(Clone)/Title") == "第二章 古道风尘"));
	}

	[Fact]
	public void TheNewsBarShowsTheServersNewsEachUntilItsTweenEnds()
	{
		Hub();
		Assert.True(Play.Until(() => Play.Text("UI Root/ui/FlashNewsBar/sys") != null));
		Assert.Matches("^本服已有\\d+位侠客。$", Play.Text("UI Root/ui/FlashNewsBar/sys"));
		// The news label is removed once its tween ends, within the five-second limit passed here.
		Assert.True(Play.Until(() => Play.Find("UI Root/ui/FlashNewsBar/sys") == null, 5));
	}

	[Fact]
	public void AStageIsChosenItsBossChallengedAndTicketsBoughtButNotWithoutCash()
	{
		Player me = Hub();
		// The step is set on both the server and the client so stage 2 is open on each side at
		// once.
		me.Step = Swordman.Instance.Step = "2";
		OpenMap();
		Call(Map + "maplist/Grid/Stage_2", "SetMap");
		// The client's map changes at once; the server's follows shortly, hence the wait.
		Assert.Equal(2, Swordman.Instance.MapID);
		Assert.True(Play.Until(() => me.MapID == 2));

		// Get reads a field of the server record as an integer, giving the base for the sums
		// below.
		int cash = me.Get("Cash"), coins = me.Get("BossCoin");
		OpenMap();
		Call("UI Root/MapSelector(Clone)", "TryBuyBossCoin");
		Call("UI Root/SwordmanTips(Clone)", "Confrim");
		// The first purchase gives 5 coins for 20 cash, checked on the label, the client and the
		// server alike.
		Assert.True(Play.Until(() => Play.Text(Map + "BossCoin/bc") == (coins + 5).ToString()));
		Assert.Equal((cash - 20).ToString(), Swordman.Instance.Cash);
		Assert.Equal(cash - 20, me.Get("Cash"));
		Assert.Equal(coins + 5, me.Get("BossCoin"));

		Call(Map + "maplist/Grid/Stage_2", "ChallengeBoss");
		// A boss challenge spends one coin (5 bought minus 1 leaves coins + 4) and queues battle
		// 1001.
		Assert.Equal((coins + 4).ToString(), Swordman.Instance.BossCoin);
		Assert.Contains(1001, Swordman.Instance.NextBattles);

		// The second purchase costs 30: refused by the client's check.
		me.Cash = Swordman.Instance.Cash = "29";
		OpenMap();
		Call("UI Root/MapSelector(Clone)", "TryBuyBossCoin");
		Assert.True(Play.Shown("购买5次挑战机会需要30元宝，您的元宝不足，是否前往充值？"));
		Assert.Equal("29", me.Cash);
	}

	[Fact]
	public void ASweepNeedsVipTwoAndATicketAndGivesTheBossRewards()
	{
		Player me = Hub();
		me.Step = Swordman.Instance.Step = "2";
		OpenMap();
		Call(Map + "maplist/Grid/Stage_1", "TrySweep");
		// A new player is below VIP 2, so the first sweep is refused.
		Assert.True(Play.Shown("VIP2及以上才能扫荡。"));
		Call("UI Root/SwordmanTips(Clone)", "Confrim");
		me.Vip = Swordman.Instance.Vip = "100";
		// Zeroing only the client's coins shows the ticket check reads the client-side count.
		Swordman.Instance.BossCoin = "0";
		Call(Map + "maplist/Grid/Stage_1", "TrySweep");
		Assert.True(Play.Shown("挑战令不足。"));

		int coins = me.Get("BossCoin");
		// Copying the server's count back restores the coins before the sweep that succeeds.
		Swordman.Instance.BossCoin = me.BossCoin;
		Call(Map + "maplist/Grid/Stage_1", "TrySweep");
		Assert.Equal("山贼寨主", Play.Text("UI Root/Sweep(Clone)/Sweep/Boss/Info"));
		// The sweep of stage 1 fights its boss and lists the VIP reward of 10.
		Assert.Contains("获得VIP专属历练: [-][ff0000]10[-]", Play.Text("UI Root/Sweep(Clone)/Sweep/Info/Label"));
		Assert.Equal((coins - 1).ToString(), Swordman.Instance.BossCoin);
		// The coin spent shows at once on the client and, after a wait, on the server.
		Assert.True(Play.Until(() => me.Get("BossCoin") == coins - 1));
	}
}
