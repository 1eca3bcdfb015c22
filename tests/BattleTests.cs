/*
 * Tests battles in two ways. Some play from the hub and watch the battle panel's log. Others drive
 * one BattleUnit by hand under a test Panel, calling TakeAttack and MakeAttack, with
 * UnityEngine.Random seeded first. Fresh must run before Unit, because Unit hangs its units under
 * the static panel. Each unit is a child of that panel found by name through Transform.Find, which
 * makes a missing child. A name used twice after one Fresh therefore gives back the same unit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	/// <summary>Takes what the units send up: log lines and counter-attacks.</summary>
	class Panel : MonoBehaviour
	{
		public List<string> Log = new List<string>();
		public List<Fanji> Counters = new List<Fanji>();
		/// <summary>
		/// AddBattleLog and Fanji are reached only by their names as messages from the units below,
		/// so renaming either leaves that message with no receiver.
		/// </summary>
		void AddBattleLog(string line) { Log.Add(line); }
		void Fanji(Fanji f) { Counters.Add(f); }
	}

	static Panel panel;

	/// <summary>
	/// Play.Fresh comes first and the seed second, so the same seed gives the same rolls every run;
	/// each test uses a seed of its own.
	/// </summary>
	static void Fresh(int seed)
	{
		Play.Fresh();
		Random.InitState(seed);
		panel = new GameObject("Panel").AddComponent<Panel>();
	}

	/// <summary>
	/// The level goes into Character as text. InitBasePower runs before Reset, so the unit is reset
	/// to a character whose base power is already set.
	/// </summary>
	static BattleUnit Unit(string name, int lv, params int[] skills)
	{
		Character c = new Character { Name = name, Lv = lv.ToString(), School = 1, ZhudongSkill = skills };
		c.InitBasePower();
		BattleUnit u = panel.transform.Find(name).GetComponent<BattleUnit>();
		u.Reset(c);
		u.LogName = name;
		return u;
	}

	/// <summary>
	/// Tests change Hit, Crt, Count or Dot on the returned attack to pick the case they need.
	/// </summary>
	static Attack Hit(int damage, int lv)
	{
		return new Attack { From = "foe", Lv = lv, Damage = damage, Count = 1, Hit = 10000 };
	}

	/// <summary>
	/// Hp is kept as text on the unit, so comparisons go through this parse.
	/// </summary>
	static int Hp(BattleUnit u) { return StringUtils.GetIntValue(u.Hp); }

	/// <summary>A new player, signed in and made, in the hub.</summary>
	static UITextList EnterHub()
	{
		Play.EnterHub();
		return Play.Find("UI Root/BattlePanel/Log").GetComponent<UITextList>();
	}

	/// <summary>
	/// The paragraphs are copied to an array before the scan, so lines the game adds meanwhile
	/// don't disturb it.
	/// </summary>
	static bool Logged(UITextList log, string text)
	{
		return log.paragraphs.ToArray().Any(p => p.Contains(text));
	}

	[Fact]
	public void TheMapsBattlesRunTurnByTurnAndAWinsRewardsReachTheServerAndTheDashboard()
	{
		UITextList log = EnterHub();
		Play.Do("call \"UI Root\" Navigator \"UI Root/Main/Left/Nav2\"");
		Assert.True(Play.Until(() => Logged(log, "造成"), 20));
		Assert.True(Play.Until(() => Logged(log, "战斗胜利"), 300));
		string coin = Swordman.Instance.Coin, exp = Swordman.Instance.Exp;
		Assert.True(Play.Until(() => Play.Text("UI Root/ui/DashBoard/frame/coin/Label") == coin, 2.9f));
		// Zeroing the client's values and asking the server again checks that the rewards were
		// stored there: the reply must bring back the same coin and exp the client showed.
		Swordman.Instance.Coin = Swordman.Instance.Exp = "0";
		TelsavanSocket.SendMessageSilently(SwordmanCommand.GetResouceInfo());
		Assert.True(Play.Until(() => Swordman.Instance.Coin != "0" && Swordman.Instance.Exp != "0", 1));
		Assert.Equal(coin + " " + exp, Swordman.Instance.Coin + " " + Swordman.Instance.Exp);
	}

	[Fact]
	public void TheBossOfTheMapReachedPlaysItsStoryBeforeTheFight()
	{
		UITextList log = EnterHub();
		Play.Do("call \"UI Root/ui/DashBoard\" CallMapSelector");
		Assert.True(Play.Until(() => Object.FindObjectOfType<PveMapItem>() != null));
		Object.FindObjectOfType<PveMapItem>().ChallengeBoss();
		Assert.True(Play.Until(() => Play.Text("Theatre(Clone)/Lines/frame/LinesText") == "此山是我开，此树是我栽！", 300));
		Assert.True(Logged(log, "山贼寨主[-] 战斗开始"));
		// No round line ("第") may show while the story plays; rounds begin only after the Theatre
		// object is gone.
		Assert.False(Logged(log, "第"));
		Assert.True(Play.Until(() => Object.FindObjectOfType<Theatre>() == null, 10));
		Assert.True(Play.Until(() => Logged(log, "第"), 10));
	}

	[Fact]
	public void APassiveSkillLearntFightsWithItsFeature()
	{
		EnterHub();
		Play.Have("Exp", "101500");
		BattleUnit me = Play.Find("UI Root/BattlePanel/Player").GetComponent<BattleUnit>();
		// 剑魔体, learnt at level 15, raises the defence with every hit taken.
		Assert.True(Play.Until(() => me.Features.Contains(Skill.Feature.Jianmoti) && me.ExtDef > 0, 120));
	}

	[Fact]
	public void AHitIsDodgedOrCutByDefenceAtMostToAFifthAndDoubledByACrit()
	{
		Fresh(1);
		BattleUnit u = Unit("Dodger", 1);
		u.Dodge = "10000";
		Attack a = Hit(1000, 1);
		a.Hit = 0;
		u.TakeAttack(a);
		Assert.Equal(u.MaxHp, u.Hp);
		Assert.Contains("闪避", panel.Log[panel.Log.Count - 1]);

		u = Unit("Wall", 10);
		u.Def = "1000000";
		int hp = Hp(u);
		u.TakeAttack(Hit(1000, 1));
		// With defence far above the attack, a 1000-damage hit still takes 40 to 60 HP, so the cut
		// has a floor.
		Assert.InRange(hp - Hp(u), 40, 60);

		Attack crit = Hit(1000, 1);
		crit.Crt = 10000;
		hp = Hp(u);
		u.TakeAttack(crit);
		// On the same wall a crit takes 80 to 120, about twice the 40 to 60 of a plain hit.
		Assert.InRange(hp - Hp(u), 80, 120);
		Assert.Contains("暴击", panel.Log[panel.Log.Count - 1]);

		// The three hits of one attack shake the unit, which then stands where it stood.
		u = Unit("Shaken", 10);
		Vector3 at = u.transform.localPosition;
		Attack three = Hit(1000, 1);
		three.Count = 3;
		u.TakeAttack(three);
		// A second of play lets the shake run out before the position is compared.
		Play.Wait(1);
		Assert.Equal(at, u.transform.localPosition);
	}

	[Fact]
	public void ABuffLastsItsRoundsAndABleedHurtsByItsDamageUntilItEnds()
	{
		Fresh(2);
		SkillDao.CacheUp(new Skill { id = 901, name = "怒", type = Attack.AttackType.SelfMagic, buff = new Buffer { ExtAtk = 100, Round = 2 } });
		BattleUnit u = Unit("Caster", 10, 901);
		int atk = StringUtils.GetIntValue(u.Atk);
		u.MakeAttack();
		Assert.Null(u.MakeAttack());
		Assert.Equal(atk, u.ExtAtk);
		// An ExtAtk of 100 comes to the whole base attack: ExtAtk equals atk, and the next attack
		// carries 2 × atk.
		Assert.Equal(2 * atk, u.MakeAttack().Atk);
		u.MakeAttack();
		Assert.Equal(0, u.ExtAtk);

		Attack bleed = Hit(0, 1);
		bleed.Dot = Dot.MakeDot(Dot.DotType.Normal, 30, 2, "毒");
		int hp = Hp(u);
		u.TakeAttack(bleed);
		u.MakeAttack();
		u.MakeAttack();
		u.MakeAttack();
		// A bleed of 30 for 2 rounds hurts twice over three turns, so the unit loses 60 in all.
		Assert.Equal(hp - 60, Hp(u));

		Attack stun = Hit(0, 1);
		stun.Dot = Dot.MakeDot(Dot.DotType.Xuanyun, 100, 1, "晕");
		u.TakeAttack(stun);
		Assert.Null(u.MakeAttack());
		Assert.NotNull(u.MakeAttack());

		// A bleed that kills at the start of the turn leaves no attack.
		u.Hp = "10";
		bleed.Dot = Dot.MakeDot(Dot.DotType.Normal, 30, 2, "毒");
		u.TakeAttack(bleed);
		// Hp 10 is below the bleed's 30, so the start-of-turn tick kills the unit and no attack
		// comes.
		Assert.Null(u.MakeAttack());

		// A buff cast again while it lasts replaces itself, and goes with its last round.
		SkillDao.CacheUp(new Skill { id = 903, name = "再怒", type = Attack.AttackType.SelfMagic, buff = new Buffer { ExtAtk = 100, Round = 3 } });
		u = Unit("Again", 10, 903, 903);
		for (int turn = 0; turn < 4; turn++) u.MakeAttack();
		// Two casts of a 3-round buff: after 4 turns the second cast still holds ExtAtk at atk,
		// and 3 turns later it has gone.
		Assert.Equal(atk, u.ExtAtk);
		for (int turn = 0; turn < 3; turn++) u.MakeAttack();
		Assert.Equal(0, u.ExtAtk);
	}

	[Fact]
	public void AUnitWithTheFlyingSwordCountersEveryHitWithSeventyPercent()
	{
		Fresh(3);
		SkillDao.CacheUp(new Skill { id = 902, name = "飞剑", type = Attack.AttackType.SelfMagic, buff = new Buffer { BuffFeature = Skill.Feature.Feijianzhuiji, Round = 5 } });
		BattleUnit u = Unit("Player", 10, 902);
		u.MakeAttack();
		u.MakeAttack();
		panel.Counters.Clear();
		u.TakeAttack(Hit(100, 1));
		Assert.Single(panel.Counters);
		Assert.True(panel.Counters[0].Target);
		// A 100-damage hit is countered once, for 70, which is seventy percent.
		Assert.Equal(70, panel.Counters[0].Attack.Damage);
	}
}
