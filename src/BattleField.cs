using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle panel: fights the battles of the current map one after another, turn by turn, hidden
/// behind the hub (RunInBackground) or in front of it (RunInFront). A battle queued with
/// Swordman.AddNextBattle, a boss stage id or BattleMode.PVP against Swordman.NextPvpEnemy, comes
/// before the next map battle. Player and Dog are the player's side, Enemy1 to Enemy3 the foes;
/// the units send their log lines, counter-attacks and crit blinks up here. A won stage is credited
/// and uploaded as a sweep is; the boss of the map the player has reached (Step) also moves Step on
/// to the next map, and its story (the text asset Story/cid) plays before the fight.
/// </summary>
public class BattleField : MonoBehaviour
{
	/// <summary>Seconds between two battles.</summary>
	private const float Pause = 3f;

	private BattleUnit[] _Units;
	private BattleUnit[] _Players;
	private BattleUnit[] _Enemies;
	private UITextList _Log;
	private Stage _Stage;
	private bool _Breaking;
	private int _Step;
	private bool _Front;
	private bool _Fighting;
	private float _Next;
	private BattleUnit _Attacker;
	private BattleUnit _Defender;
	private SwordmanStunt _Stunt;

	void Awake()
	{
		_Players = new BattleUnit[] { Unit("Player"), Unit("Dog") };
		_Enemies = new BattleUnit[] { Unit("Enemy1"), Unit("Enemy2"), Unit("Enemy3") };
		_Units = new BattleUnit[] { _Players[0], _Players[1], _Enemies[0], _Enemies[1], _Enemies[2] };
		_Log = transform.Find("Log").GetComponent<UITextList>();
	}

	private BattleUnit Unit(string name)
	{
		return transform.Find(name).GetComponent<BattleUnit>();
	}

	public void RunInBackground()
	{
		Run(false);
	}

	public void RunInFront()
	{
		Run(true);
	}

	private void Run(bool front)
	{
		_Front = front;
		GetComponent<UIPanel>().alpha = front ? 1f : 0f;
		if (!IsInvoking("Fight")) {
			InvokeRepeating("Fight", 1f, 0.02f);
		}
	}

	/// <summary>One step of the battle: each living unit whose turn it is attacks a living foe.</summary>
	private void Fight()
	{
		if (!_Fighting) {
			if (Time.time >= _Next) {
				NextBattle();
			}
			return;
		}
		_Step++;
		foreach (BattleUnit u in _Units) {
			if (!_Fighting || !Alive(u) || !u.IsAttackAble(_Step)) {
				continue;
			}
			Attack att = u.MakeAttack();
			u.Refresh();
			_Attacker = u;
			BattleUnit foe = Foe(Array.IndexOf(_Players, u) < 0 ? _Players : _Enemies);
			if (att != null && foe != null) {
				if (_Front && att.SkillID > 0 && u == _Players[0] && _Stunt == null) {
					_Stunt = SwordmanStunt.MakeStunt(gameObject, att.SkillName.Replace("[CC0000]", string.Empty).Replace("[-]", string.Empty));
				}
				_Defender = foe;
				foe.TakeAttack(att);
				_Defender = null;
			}
			CheckOver();
		}
	}

	private void NextBattle()
	{
		Swordman me = Swordman.Instance;
		int battle = me.MapID;
		lock (me.NextBattles) {
			if (me.NextBattles.Count > 0) {
				battle = me.NextBattles.Dequeue();
			}
		}
		List<Character> foes;
		if (battle == BattleMode.PVP) {
			_Stage = null;
			_Breaking = false;
			foes = new List<Character> { me.NextPvpEnemy };
		} else {
			_Stage = StageDao.GetStage(battle);
			Stage reached = StageDao.GetStage(StringUtils.GetIntValue(me.Step));
			_Breaking = reached != null && reached.targetID == _Stage.cid;
			foes = Stage.GetEnemy(_Stage);
		}
		_Log.Clear();
		AddBattleLog("[FFCC00]" + (_Stage == null ? "竞技场切磋" : _Stage.name) + "[-] 战斗开始");
		Setup(_Players[0], me.GetCharacter(), "[00CC00]");
		// The passive skills learnt give their features for the whole battle.
		foreach (Skill skill in me.GetVaildSkill().FindAll(s => s.classify != 1 && s.buff != null)) {
			_Players[0].Features.Add(skill.buff.BuffFeature);
		}
		Setup(_Players[1], me.Pets.petList[me.Pets.p] > 0 ? me.GetPetCharacter() : null, "[00CC00]");
		for (int i = 0; i < _Enemies.Length; i++) {
			Setup(_Enemies[i], i < foes.Count ? foes[i] : null, "[CC6600]");
		}
		int speed = 0;
		foreach (BattleUnit u in Array.FindAll(_Units, Alive)) {
			speed += StringUtils.GetIntValue(u.Speed);
		}
		foreach (BattleUnit u in Array.FindAll(_Units, Alive)) {
			u.SetupTurn(speed);
		}
		foreach (BattleUnit u in _Players) {
			u.FloppyAvator(_Stage == null);
		}
		_Step = 0;
		_Fighting = true;

		TextAsset story = _Breaking ? Resources.Load("Story/" + _Stage.cid, typeof(TextAsset)) as TextAsset : null;
		if (story != null) {
			_Fighting = false;
			_Next = float.MaxValue;
			Theatre theatre = Theatre.MakeTheatre(gameObject, true, delegate { _Fighting = true; });
			theatre.SetContent(story.text);
			theatre.Play();
		}
	}

	private void Setup(BattleUnit u, Character c, string color)
	{
		if (c == null) {
			u.gameObject.SetActive(false);
			return;
		}
		u.Reset(c);
		u.LogName = color + c.Name + "[-]";
	}

	private bool Alive(BattleUnit u)
	{
		return u.gameObject.activeSelf && StringUtils.GetIntValue(u.Hp) > 0;
	}

	private BattleUnit Foe(BattleUnit[] side)
	{
		BattleUnit[] alive = Array.FindAll(side, Alive);
		return alive.Length > 0 ? alive[UnityEngine.Random.Range(0, alive.Length)] : null;
	}

	private void CheckOver()
	{
		bool won = !Array.Exists(_Enemies, Alive);
		if (!won && Array.Exists(_Players, Alive)) {
			return;
		}
		_Fighting = false;
		_Next = Time.time + Pause;
		AddBattleLog(won ? "[00CC00]战斗胜利！[-]" : "[CC0000]战斗失败。[-]");
		if (_Stage == null) {
			TelsavanSocket.SendMessageSilently(SwordmanCommand.UploadPvpInfo(Swordman.Instance.NextPvpEnemy.Name, won ? 1 : 0));
		} else if (won) {
			Reward();
		}
	}

	/// <summary>A won stage's rewards, as a sweep gives them, with a chance of double experience
	/// or coins.</summary>
	private void Reward()
	{
		Swordman me = Swordman.Instance;
		int xpv = _Stage.exp + 5 * me.GetVIP() * _Stage.exp / 100;
		int coinv = Mathf.RoundToInt(UnityEngine.Random.Range(0.9f, 1.1f) * _Stage.gold);
		int powerv = _Stage.energy;
		if (UnityEngine.Random.Range(0, 100) < 5) {
			xpv *= 2;
			DoubleUp.ShowDoubleUp(1, gameObject);
		}
		if (UnityEngine.Random.Range(0, 100) < 5) {
			coinv *= 2;
			DoubleUp.ShowDoubleUp(2, gameObject);
		}
		Gear g = _Stage.LootGear();
		if (g != null) {
			string loot = "[000000]掉落物品 [-]" + GameUtils.GetColoredName(g.GearName, g.GearClass);
			if (g.Material < GameUtils.Material.Baoshi && (GameUtils.IsSellAble(g) || me.IsGearRepoFull())) {
				coinv += g.Value();
				loot += "[000000]，自动卖出，获得" + g.Value() + "铜币。[-]";
				g = null;
			}
			AddBattleLog(loot);
		}
		AddBattleLog("[000000]获得历练: [-][ff0000]" + xpv + "[-][000000] 铜钱: [-][ff0000]" + coinv + "[-][000000] 真气: [-][ff0000]" + powerv + "[-]");

		me.Coin = StringUtils.IncreaseIntValue(me.Coin, coinv);
		me.Exp = StringUtils.IncreaseIntValue(me.Exp, xpv);
		me.Power = StringUtils.IncreaseIntValue(me.Power, powerv);
		Stage next = StageDao.GetPveStage().Find(s => s.cid > StringUtils.GetIntValue(me.Step));
		if (_Breaking && next != null) {
			me.Step = next.cid.ToString();
			GameMaster.BorcastGameMaster(GameMaster.MasterResponse.NewStep);
		}
		TelsavanSocket.SendMessageSilently(SwordmanCommand.UploadBattleInfo(_Stage.cid, xpv, coinv, me.MapID, powerv, g));
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.CheckGameLevel);
	}

	public void AddBattleLog(string line)
	{
		_Log.Add(line);
	}

	/// <summary>A unit counters the attack it took by hitting its attacker back; a counter-attack
	/// is not countered.</summary>
	public void Fanji(Fanji f)
	{
		BattleUnit from = _Defender;
		if (from == null || !Alive(_Attacker)) {
			return;
		}
		f.Attack.From = from.LogName;
		_Defender = null;
		_Attacker.TakeAttack(f.Attack);
		_Defender = from;
	}

	/// <summary>A crit flashes the panel.</summary>
	public void Blink()
	{
		TweenAlpha blink = transform.Find("Blink").GetComponent<TweenAlpha>();
		blink.ResetToBeginning();
		blink.PlayForward();
	}
}
