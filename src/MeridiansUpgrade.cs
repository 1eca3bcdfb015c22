/*
 * Runs the meridian upgrade panel. It reads the player's levels from Swordman.Instance.Jinmai:
 * slots 0–7 hold the eight meridian levels and slot 8 holds the circulation level. MeridiansDao
 * supplies the rows that fill the current-meridian, total-bonus and circulation panels, and the
 * diagram's dots and progress bars are redrawn to match. Start finds the child panels, and
 * initPanel then picks the selected meridian and draws everything; clicks reach
 * showSpecilMeridians, meridiansUpgrade and circulationUpgrade. An upgrade sends a socket command
 * without waiting for a reply, changes the local levels and Swordman resources at once, and lets a
 * repeating updatePro animate a bar and advance the static acupointId (1–8), which stays set
 * across panel instances.
 */
using LitJson;
using UnityEngine;

public class MeridiansUpgrade : MonoBehaviour
{
	/// <summary>
	/// Percent fill of the bar being animated. meridiansUpgrade resets it to 0 and each updatePro
	/// tick adds 5, so a bar is full after 20 ticks.
	/// </summary>
	private int process;

	private Transform _boxPanel;

	private GameObject current;

	private GameObject skillUp;

	private GameObject zhou;

	private GameObject tuLi;

	private GameObject ztButton;

	//当前选中的经脉
	public static int acupointId = 1;

	/// <summary>
	/// Name of the dot tinted green. Dots are named meridian id times ten, so 10 is meridian 1 and
	/// 80 is meridian 8.
	/// </summary>
	private int greenPoint = 10;

	//经脉数组
	private int[] meridiansArray;

	//当前周天等级
	private int circulation;

	public static volatile JsonData result;

	private void Awake ()
	{
		name = "MeridiansUpgrade";
		ApplicationInit.Init();
	}

	private void Start ()
	{
		// Every path found here must exist in the prefab. Transform.Find returns null for a
		// missing child, and reading .gameObject on it throws.
		_boxPanel = gameObject.transform.Find("Meridians");
		current = _boxPanel.Find("Info/Current").gameObject;
		skillUp = _boxPanel.Find("Info/SkillUp").gameObject;
		zhou = _boxPanel.Find("Info/Zhoutian").gameObject;
		tuLi = _boxPanel.Find("Info/Tuli").gameObject;
		ztButton = _boxPanel.Find("Info/Tuli/ztButton").gameObject;

		initPanel();
	}

	//初始化界面//
	private void initPanel ()
	{
		//初始化数据
		initData();
		//选中比较高进度的点为默认点
		int first = meridiansArray [0];
		// Picks the first meridian whose level differs from meridian 1. For example, levels
		// 3,3,2,2,2,2,2,2 stop at i=2 and select meridian 3. When meridians 1 and 8 are equal,
		// acupointId keeps its static value, which is 1 at first or whatever an earlier panel
		// left.
		int last = meridiansArray [7];
		if (first != last) {
			for (int i = 1; i < meridiansArray.Length; i++) {
				if (first != meridiansArray [i]) {
					acupointId = i + 1;
					break;
				}
			}			
		}
		
		// For example, acupointId 3 gives the dot named "30".
		greenPoint = acupointId * 10;
		//初始化左侧面板
		initCurrent();
		initZhoutian();
		initTu();
		showMeridians();
		//绿点起始点
		UISprite gpUISprite = tuLi.transform.Find(greenPoint + "").GetComponent<UISprite>();
		gpUISprite.color = Color.green;
		gpUISprite.gameObject.SetActive(true);
	}
	
	//初始化数据
	private void initData ()
	{
		// The array must hold at least nine entries, because slot 8 is read as the circulation
		// level.
		meridiansArray = Swordman.Instance.Jinmai;
		circulation = meridiansArray [8];
	}

	//初始化经脉面板
	private void initCurrent ()
	{
		// acupointId is 1-based, so meridian 1 uses index 0.
		int gradation = meridiansArray [acupointId - 1]; //当前经脉等级		
		current.transform.Find("lv").GetComponent<UILabel>().text = "lv" + gradation;
		
		//当前经脉的技能
		Meridians currentMeri = null;
		//下一级的技能
		Meridians nextMeri = MeridiansDao.getMeridians(acupointId * 100 + gradation);
		//如果为0级，现有技能置空，否则从数据库取值
		if (gradation < 1 || gradation > 100) {
			// Rows are keyed by meridian id times 100 plus a level. The next row uses the current
			// level and the current row uses level minus one; for meridian 3 at level 5 that is
			// key 305 for next and 304 for current. A level outside 1..100 gets an all-zero row,
			// so level 0 shows +0.
			currentMeri = new Meridians();
			currentMeri.def = 0;
			currentMeri.skill = 0;
			currentMeri.speed = 0;
			currentMeri.stamina = 0;
			currentMeri.strength = 0;
			currentMeri.hp = 0;
			currentMeri.atk = 0;
			currentMeri.maxatk = 0;
		} else {
			currentMeri = MeridiansDao.getMeridians(acupointId * 100 + gradation - 1);
		}
		
		UILabel pre = current.transform.Find("pre").GetComponent<UILabel>();
		UILabel next = current.transform.Find("next").GetComponent<UILabel>();
		UILabel meridiansName = current.transform.Find("name").GetComponent<UILabel>();
		// Each meridian shows only its own single attribute from the two rows. The case number
		// selects both the display name and which field of Meridians is printed.
		switch (acupointId) {
		case 1:
			meridiansName.text = "督脉";
			pre.text = "力道:+" + currentMeri.strength;
			next.text = "力道:+" + nextMeri.strength;
			break;
		case 2:
			meridiansName.text = "任脉";
			pre.text = "武学:+" + currentMeri.skill;
			next.text = "武学:+" + nextMeri.skill;
			break;
		case 3:
			meridiansName.text = "冲脉";
			pre.text = "防御:+" + currentMeri.def;
			next.text = "防御:+" + nextMeri.def;
			break;
		case 4:
			meridiansName.text = "带脉";
			pre.text = "筋骨:+" + currentMeri.stamina;
			next.text = "筋骨:+" + nextMeri.stamina;
			break;
		case 5:
			meridiansName.text = "阴维";
			pre.text = "气血:+" + currentMeri.hp;
			next.text = "气血:+" + nextMeri.hp;
			break;
		case 6:
			meridiansName.text = "阳维";
			pre.text = "身法:+" + currentMeri.speed;
			next.text = "身法:+" + nextMeri.speed;
			break;
		case 7:
			meridiansName.text = "阴跷";
			pre.text = "最小攻击力:+" + currentMeri.atk;
			next.text = "最小攻击力:+" + nextMeri.atk;
			break;
		case 8:
			meridiansName.text = "阳跷";
			pre.text = "最大攻击力:+" + currentMeri.maxatk;
			next.text = "最大攻击力:+" + nextMeri.maxatk;
			break;
		}

		UILabel po = current.transform.Find("power").GetComponent<UILabel>();
		// Costs grow with the level being reached: qi (level+1)*10 and coins (level+1)*1000, so
		// level 5 costs 60 qi and 6000 coins. meridiansUpgrade repeats these formulas, so the two
		// must change together.
		po.text = "消耗真气:" + (gradation + 1) * 10;
		UILabel cn = current.transform.Find("coin").GetComponent<UILabel>();
		cn.text = "消耗铜币:" + (gradation + 1) * 1000;

		UISprite upgradeButton = current.transform.Find("Button").GetComponent<UISprite>();
		UIButton upgrade = current.transform.Find("Button").GetComponent<UIButton>();
		// The button starts green and each failed check below turns it red on its own, so any
		// single shortfall shows red. This colour is only a display; meridiansUpgrade checks
		// everything again when pressed.
		upgradeButton.spriteName = "button_green";
		upgrade.normalSprite = "button_green";
		upgrade.hoverSprite = "button_green";
		
		po.effectColor = Color.black;
		cn.effectColor = Color.black;

		//经脉升级条件判定
		if (StringUtils.GetIntValue(Swordman.Instance.Power) < (gradation + 1) * 10) {
			po.effectColor = Color.red;
			upgradeButton.spriteName = "button_red";
			upgrade.normalSprite = "button_red";
			upgrade.hoverSprite = "button_red";
		}
		if (Swordman.Instance.GetCoin() < (gradation + 1) * 1000) {
			cn.effectColor = Color.red;
			upgradeButton.spriteName = "button_red";
			upgrade.normalSprite = "button_red";
			upgrade.hoverSprite = "button_red";
		}
		//需要				
		UILabel condition = current.transform.Find("condition").GetComponent<UILabel>();
		//当前是否已达顶级
		if (gradation < 100) {
			condition.text = "需要:" + nextMeri.comment;
			condition.effectColor = Color.black;
			// demandid names a 1-based meridian that must already have reached nextMeri.lv before
			// this level can be bought.
			if (meridiansArray [nextMeri.demandid - 1] < nextMeri.lv) {
				condition.effectColor = Color.red;
				upgradeButton.spriteName = "button_red";
				upgrade.normalSprite = "button_red";
				upgrade.hoverSprite = "button_red";
			}
		} else {
			// At level 100 there is no next step, so the next-level, cost and condition texts are
			// blanked and the button stays red.
			condition.text = string.Empty;
			next.text = string.Empty;
			po.text = string.Empty;
			cn.text = string.Empty;
			upgradeButton.spriteName = "button_red";
			upgrade.normalSprite = "button_red";
			upgrade.hoverSprite = "button_red";
			current.transform.Find("label").GetComponent<UILabel>().text = "已至最高";
		}
		// Running last also re-enables the meridian buttons and the upgrade button. This is what
		// unlocks them after meridiansUpgrade disabled them, since updatePro ends by calling
		// initCurrent.
		initSkillUp();
		setBtnClicked(true);
	}

	//初始化经脉属性提升面板
	private void initSkillUp ()
	{
		// For each meridian this shows the row one below its level, which is the bonus already
		// owned. For example, meridian 1 at level 4 reads key 103, and level 0 shows +0 with no
		// lookup.
		int gradation = meridiansArray [0];
		Meridians Meri = null;

		if (gradation == 0) {
			skillUp.transform.Find("li").GetComponent<UILabel>().text = "力道:+0";
		} else {
			gradation--;
			Meri = MeridiansDao.getMeridians(1 * 100 + gradation);
			skillUp.transform.Find("li").GetComponent<UILabel>().text = "力道:+" + Meri.strength;			
		}

		gradation = meridiansArray [1];
		if (gradation == 0) {
			skillUp.transform.Find("wu").GetComponent<UILabel>().text = "武学:+0";
		} else {
			gradation--;
			Meri = MeridiansDao.getMeridians(2 * 100 + gradation);
			skillUp.transform.Find("wu").GetComponent<UILabel>().text = "武学:+" + Meri.skill;			
		}
		
		gradation = meridiansArray [2];
		if (gradation == 0) {
			skillUp.transform.Find("fang").GetComponent<UILabel>().text = "防御:+0";
		} else {
			gradation--;
			Meri = MeridiansDao.getMeridians(3 * 100 + gradation);
			skillUp.transform.Find("fang").GetComponent<UILabel>().text = "防御:+" + Meri.def;			
		}
		
		gradation = meridiansArray [3];
		if (gradation == 0) {
			skillUp.transform.Find("jin").GetComponent<UILabel>().text = "筋骨:+0";
		} else {
			gradation--;
			Meri = MeridiansDao.getMeridians(4 * 100 + gradation);
			skillUp.transform.Find("jin").GetComponent<UILabel>().text = "筋骨:+" + Meri.stamina;			
		}
		
		gradation = meridiansArray [4];
		if (gradation == 0) {
			skillUp.transform.Find("qi").GetComponent<UILabel>().text = "气血:+0";
		} else {
			gradation--;
			Meri = MeridiansDao.getMeridians(5 * 100 + gradation);
			skillUp.transform.Find("qi").GetComponent<UILabel>().text = "气血:+" + Meri.hp;			
		}

		gradation = meridiansArray [5];
		if (gradation == 0) {
			skillUp.transform.Find("shen").GetComponent<UILabel>().text = "身法:+0";
		} else {
			gradation--;
			Meri = MeridiansDao.getMeridians(6 * 100 + gradation);
			skillUp.transform.Find("shen").GetComponent<UILabel>().text = "身法:+" + Meri.speed;			
		}

		gradation = meridiansArray [6];
		if (gradation == 0) {
			skillUp.transform.Find("min").GetComponent<UILabel>().text = "最小攻击力:+0";
		} else {
			gradation--;
			Meri = MeridiansDao.getMeridians(7 * 100 + gradation);
			skillUp.transform.Find("min").GetComponent<UILabel>().text = "最小攻击力:+" + Meri.atk;			
		}

		gradation = meridiansArray [7];
		if (gradation == 0) {
			skillUp.transform.Find("max").GetComponent<UILabel>().text = "最大攻击力:+0";
		} else {
			gradation--;
			Meri = MeridiansDao.getMeridians(8 * 100 + gradation);
			skillUp.transform.Find("max").GetComponent<UILabel>().text = "最大攻击力:+" + Meri.maxatk;			
		}
	}

	//初始化周天面板
	private void initZhoutian ()
	{
		//下一级周天
		Meridians nextCirculation = MeridiansDao.getCirculation(circulation + 1);
		//当前级周天
		Meridians preCirculation = null;
		//如果为0级，现有技能置空，否则从数据库取值
		if (circulation < 1 || circulation > 10) {
			// A circulation level outside 1..10 gets a placeholder row with zero stats. A null
			// nextCirculation means there is no higher row, so the level is at its maximum.
			preCirculation = new Meridians();
			preCirculation.name = "无";
			preCirculation.def = 0;
			preCirculation.skill = 0;
			preCirculation.speed = 0;
			preCirculation.stamina = 0;
			preCirculation.strength = 0;
		} else {
			preCirculation = MeridiansDao.getCirculation(circulation);
		}
		
		zhou.transform.Find("name").GetComponent<UILabel>().text = preCirculation.name;
		zhou.transform.Find("lv").GetComponent<UILabel>().text = "lv" + circulation;
		zhou.transform.Find("preLi").GetComponent<UILabel>().text = "力道:+" + preCirculation.strength;
		zhou.transform.Find("preShen").GetComponent<UILabel>().text = "身法:+" + preCirculation.speed;
		zhou.transform.Find("preFang").GetComponent<UILabel>().text = "防御:+" + preCirculation.def;
		zhou.transform.Find("preWu").GetComponent<UILabel>().text = "武学:+" + preCirculation.skill;
		zhou.transform.Find("preJin").GetComponent<UILabel>().text = "筋骨:+" + preCirculation.stamina;
		
		UISprite upgradeButton = zhou.transform.Find("Button").GetComponent<UISprite>();
		UIButton upgrade = zhou.transform.Find("Button").GetComponent<UIButton>();
		UILabel power = zhou.transform.Find("power").GetComponent<UILabel>();
		UILabel coin = zhou.transform.Find("coin").GetComponent<UILabel>();
		UILabel box = zhou.transform.Find("yao").GetComponent<UILabel>();
		
		UILabel condition = zhou.transform.Find("condition").GetComponent<UILabel>();
		//高级的周天是否存在
		if (nextCirculation != null) {		
			zhou.transform.Find("nextLi").GetComponent<UILabel>().text = "力道:+" + nextCirculation.strength;
			zhou.transform.Find("nextShen").GetComponent<UILabel>().text = "身法:+" + nextCirculation.speed;
			zhou.transform.Find("nextFang").GetComponent<UILabel>().text = "防御:+" + nextCirculation.def;
			zhou.transform.Find("nextWu").GetComponent<UILabel>().text = "武学:+" + nextCirculation.skill;
			zhou.transform.Find("nextJin").GetComponent<UILabel>().text = "筋骨:+" + nextCirculation.stamina;
			//升级条件
			power.text = "消耗真气:" + (circulation + 1) * 500;
			coin.text = "消耗铜币:" + (circulation + 1) * 50000;
			box.text = "消耗通络丹:" + (circulation + 1) * 10;
			upgradeButton.spriteName = "button_green";
			upgrade.normalSprite = "button_green";
			upgrade.hoverSprite = "button_green";
			
			power.effectColor = Color.black;
			box.effectColor = Color.black;
			coin.effectColor = Color.black;
			//	效果颜色
			if (StringUtils.GetIntValue(Swordman.Instance.Power) < (circulation + 1) * 500) {
				power.effectColor = Color.red;
				upgradeButton.spriteName = "button_red";
				upgrade.normalSprite = "button_red";
				upgrade.hoverSprite = "button_red";
			}
			if (Swordman.Instance.GetCoin() < (circulation + 1) * 50000) {
				coin.effectColor = Color.red;
				upgradeButton.spriteName = "button_red";
				upgrade.normalSprite = "button_red";
				upgrade.hoverSprite = "button_red";
			}
			if (Swordman.Instance.GetMeridians() < (circulation + 1) * 10) {
				box.effectColor = Color.red;
				upgradeButton.spriteName = "button_red";
				upgrade.normalSprite = "button_red";
				upgrade.hoverSprite = "button_red";
			}
			//	需要			
			condition.text = "需要:" + nextCirculation.comment;
			condition.effectColor = Color.black;
			// The circulation requirement is checked against meridian 8's level (index 7) only.
			if (meridiansArray [7] < nextCirculation.lv) {
				condition.effectColor = Color.red;
				upgradeButton.spriteName = "button_red";
				upgrade.normalSprite = "button_red";
				upgrade.hoverSprite = "button_red";
			}
		} else {
			//已满级
			zhou.transform.Find("label").GetComponent<UILabel>().text = "已至最高";
			zhou.transform.Find("nextLi").GetComponent<UILabel>().text = string.Empty;
			zhou.transform.Find("nextShen").GetComponent<UILabel>().text = string.Empty;
			zhou.transform.Find("nextFang").GetComponent<UILabel>().text = string.Empty;
			zhou.transform.Find("nextWu").GetComponent<UILabel>().text = string.Empty;
			zhou.transform.Find("nextJin").GetComponent<UILabel>().text = string.Empty;

			upgradeButton.spriteName = "button_red";
			upgrade.normalSprite = "button_red";
			upgrade.hoverSprite = "button_red";
			power.text = string.Empty;
			coin.text = string.Empty;
			box.text = string.Empty;
			condition.text = string.Empty;
		}
	}

	//初始化经脉图
	private void initTu ()
	{
		// Redraws the diagram from the levels. If meridians 1 and 8 are equal, every dot and bar
		// is cleared. Otherwise, when meridian 1 is above 0, dot 1 is shown, and dot i+1 and bar i
		// are lit only when meridian i+1 has caught up to meridian 1's level. When meridian 1 is 0
		// and meridian 8 is not, dots and bars are left as they were.
		int first = meridiansArray [0];
		int last = meridiansArray [7];
		if (first == last) {
			//全学满
			setBtn(false, 1);
			for (int i = 1; i < 8; i++) {
				setBtn(false, i + 1);
				setPro(false, i);
			}
		} else if (first != 0) {
			if (first != last) {
				setBtn(true, 1);
			} else {
				setBtn(false, 1);
			}
			for (int i = 1; i < 8; i++) {
				if (first == meridiansArray [i]) {
					setBtn(true, i + 1);
					setPro(true, i);
				} else {
					setBtn(false, i + 1);
					setPro(false, i);
				}
			}
		}
		
		// Integer division on meridian 8's level. For example, level 27 gives 2, which beats
		// circulation 1, so the circulation marker is shown as available.
		if (last / 10 > circulation) {
			//可以周天
			setZhoutianFull();
		} else {
			setZhoutianNotFull();
		}
	}

	//更新经脉进度条
	private void updatePro ()
	{
		// Runs every 0.05 s after a 0.5 s delay once meridiansUpgrade starts it. For meridians 2–8
		// it fills bar acupointId-1, the bar leading into that dot. When the bar is full, it stops
		// repeating, moves the selection on, wrapping 8 back to 1, and rebuilds the panel.
		// Meridian 1 has no incoming bar, so it finishes on the first tick.
		if (acupointId < 9) {			
			if (acupointId > 1) {
				UISlider processBar = tuLi.transform.Find("processBar_" + (acupointId - 1)).GetComponent<UISlider>();
				process += 5;
				processBar.value = (1f * process) / 100f;

				if (processBar.value >= 1f) {
					TelsavanToast.MakeToast("升级成功", gameObject);
					if (acupointId == 8) {
						//打通周天
						Invoke("zhouTianAn", 0.5f);
						acupointId++;
						if (acupointId >= 9) {
							acupointId = 1;
						}
						CancelInvoke("updatePro");
						//显示脉点
						for (int i = 1; i < 9; i++) {
							UISprite utls = tuLi.transform.Find(i * 10 + "").GetComponent<UISprite>();
							utls.color = Color.white;
							utls.gameObject.SetActive(true);
						}
					} else {
						//转播状态
						acupointId++;
						if (acupointId >= 9) {
							acupointId = 1;
						}
						CancelInvoke("updatePro");
						showGreenPoint(acupointId * 10, true);
					}
					//更新界面
					initCurrent();
				}
			} else {
				acupointId++;
				if (acupointId >= 9) {
					acupointId = 1;
				}
				CancelInvoke("updatePro");
				showGreenPoint(acupointId * 10, true);
				
				initCurrent();
				TelsavanToast.MakeToast("升级成功", gameObject);
			}
		} else {			
			acupointId++;
			if (acupointId >= 9) {
				acupointId = 1;
			}
			CancelInvoke("updatePro");
			showGreenPoint(acupointId * 10, true);
			
			initCurrent();
			TelsavanToast.MakeToast("升级成功", gameObject);
		}
	}

	//播放周天闪亮
	private void zhouTianAn ()
	{		
		// Clones each of the eight dots under tuLi and plays the clone's TweenPosition and
		// TweenScale forward, so every dot prefab must carry both tweens. The original dots and
		// bars 1–7 are then cleared; bars only go up to 7.
		for (int id=1; id<9; id++) {
			GameObject dian = tuLi.transform.Find((id * 10) + "").gameObject;
			GameObject shalou = GameObject.Instantiate(dian,					
			                                           dian.transform.position,
			                                           dian.transform.rotation) as GameObject;
			shalou.transform.parent = tuLi.transform;
			shalou.transform.localScale = dian.transform.localScale;
			TweenPosition tweenPosition = shalou.GetComponent<TweenPosition>();
			TweenScale tweenScale = shalou.GetComponent<TweenScale>();
			tweenPosition.PlayForward();
			tweenScale.PlayForward();
			setBtn(false, id);
			if (id != 8) {
				setPro(false, id);
			}
		}
		GameObject yao = tuLi.transform.Find("zt").gameObject;
		TweenAlpha tweenAlpha = yao.GetComponent<TweenAlpha>();
		// stopAn runs after 1.5 s when a circulation upgrade is available, and after 2 s
		// otherwise.
		if (meridiansArray [7] / 10 > circulation) {
			Invoke("stopAn", 1.5f);
		} else {
			Invoke("stopAn", 2f);
		}
		tweenAlpha.PlayForward();
	}

	//激活周天标志
	public void setZhoutianFull ()
	{
		// Shows the circulation marker as available by switching to the zt_2 sprite and turning on
		// the Light and lvUp children. setZhoutianNotFull below reverses all three.
		UISprite ztButtonUISprite = ztButton.GetComponent<UISprite>();
		UIButton ztUIButton = ztButton.GetComponent<UIButton>();
		ztButtonUISprite.spriteName = "zt_2";
		ztUIButton.normalSprite = "zt_2";
		
		tuLi.transform.Find("Light").gameObject.SetActive(true);
		tuLi.transform.Find("lvUp").gameObject.SetActive(true);
	}

	//周天未激活标志
	public void setZhoutianNotFull ()
	{
		UISprite ztButtonUISprite = ztButton.GetComponent<UISprite>();
		UIButton ztUIButton = ztButton.GetComponent<UIButton>();
		ztButtonUISprite.spriteName = "zt_1";
		ztUIButton.normalSprite = "zt_1";
		
		tuLi.transform.Find("Light").gameObject.SetActive(false);
		tuLi.transform.Find("lvUp").gameObject.SetActive(false);
	}

	//停止周天闪烁
	public void stopAn ()
	{
		GameObject yao = tuLi.transform.Find("zt").gameObject;
		TweenAlpha tweenAlpha = yao.GetComponent<TweenAlpha>();
		// Disabling the TweenAlpha stops the flashing that zhouTianAn started. The green dot then
		// returns to meridian 1, which matches acupointId wrapping to 1 in updatePro.
		tweenAlpha.enabled = false;
		if (meridiansArray [7] / 10 > circulation) {
			//可以周天
			setZhoutianFull();
			initZhoutian();
		}
		showGreenPoint(10, true);
	}
	
	/// <summary>
	/// 设置经脉的进度条
	/// </summary>
	/// <param name="isTrue">处理为100%还是为0%</param>
	/// <param name="id">经脉标示字符串1到8</param>
	private void setPro (bool isTrue, int id)
	{
		// Bar id runs from 1 to 7, and bar id links dot id to dot id+1; updatePro fills bar
		// acupointId-1 when meridian acupointId is raised.
		UISlider processBar = tuLi.transform.Find("processBar_" + id).GetComponent<UISlider>();
		if (isTrue) {
			processBar.value = 1f;
		} else {
			processBar.value = 0f;
		}
	}

	//按钮点击是否生效
	private void setBtnClicked (bool isTrue)
	{
		// Buttons named "1".."8" under tuLi are the meridian selectors whose names
		// showSpecilMeridians parses; they are separate objects from the dots named "10".."80".
		// While disabled, no meridian can be chosen and no second upgrade can start until
		// initCurrent turns them back on.
		for (int i=1; i<9; i++) {
			UIButton button = tuLi.transform.Find(i + "").GetComponent<UIButton>();
			button.enabled = isTrue;
		}
		UIButton upgrade = current.transform.Find("Button").GetComponent<UIButton>();
		upgrade.enabled = isTrue;
	}
	
	/// <summary>
	/// 设置激活的经脉
	/// </summary>
	/// <param name="isTrue">一般显示为true做激活，false点作消失。</param>
	/// <param name="id">经脉标示字符串1到8</param>
	private void setBtn (bool isTrue, int id)
	{
		// The dot for meridian id is the child named id*10.
		GameObject dot = tuLi.transform.Find((id * 10) + "").gameObject;
		dot.SetActive(isTrue);
	}
	
	//显示经脉界面
	private void showMeridians ()
	{
		current.SetActive(true);
		skillUp.SetActive(true);
		zhou.SetActive(false);
		tuLi.SetActive(true);
	}
	
	//显示周天界面
	public void showZhou ()
	{
		current.SetActive(false);
		skillUp.SetActive(false);
		zhou.SetActive(true);
		tuLi.SetActive(true);
	}
	
	//选择经脉点显示经脉
	public void showSpecilMeridians (GameObject go)
	{
		// The clicked object's name must be a number from 1 to 8, because it becomes acupointId
		// and is multiplied by 10 to find the dot.
		acupointId = StringUtils.GetIntValue(go.name);
		showGreenPoint(StringUtils.GetIntValue(go.name) * 10, true);
		initCurrent();
		showMeridians();					    
	}
	
	//定位绿点
	public void showGreenPoint (int id, bool isGreen)
	{
		print(id);
		// initTu runs first and may hide dots. The old green dot is then turned white, and the new
		// one is tinted and forced active so the selection stays visible even if initTu just hid
		// it.
		initTu();
		//恢复绿点
		UISprite gpUISprite = tuLi.transform.Find(greenPoint + "").GetComponent<UISprite>();
		gpUISprite.color = Color.white;

		//设置绿点
		greenPoint = id;
		gpUISprite = tuLi.transform.Find(greenPoint + "").GetComponent<UISprite>();
		if (isGreen) {
			gpUISprite.color = Color.green;
		} else {
			gpUISprite.color = Color.white;
		}
		gpUISprite.gameObject.SetActive(true);		
	}

	//经脉升级请求
	public void meridiansUpgrade ()
	{
		// Checks run in a fixed order: qi, coins, the level-100 cap, then the prerequisite, and
		// the first failure shows a tip. Costs use the level before the upgrade, so level 5 spends
		// 60 qi and 6000 coins.
		int currentlv = meridiansArray [acupointId - 1];
		int consPowerNum = (currentlv + 1) * 10; 
		int consCoinNum = (currentlv + 1) * 1000;
		
		if (StringUtils.GetIntValue(Swordman.Instance.Power) < consPowerNum) {
			new UITips(gameObject).show("提示", "真气不足");
		} else if (Swordman.Instance.GetCoin() < consCoinNum) {
			new UITips(gameObject).show("提示", "铜币不足");
		} else if (currentlv < 100) {
			Meridians nextMeri = MeridiansDao.getMeridians(acupointId * 100 + currentlv);
			if (meridiansArray [nextMeri.demandid - 1] < nextMeri.lv) {
				new UITips(gameObject).show("提示", "需要" + nextMeri.comment);
			} else {
				TelsavanSocket.SendMessageSilently(UserCommand.AcupointUpgrade(acupointId));
				
				setBtnClicked(false);
				// The level is raised locally before updatePro's later initCurrent call, so the
				// refreshed panel shows the new level and its next costs.
				meridiansArray [acupointId - 1] = meridiansArray [acupointId - 1] + 1;
				Swordman.Instance.Jinmai [acupointId - 1] = meridiansArray [acupointId - 1];
				
				process = 0;
				// process must be reset before the repeating updatePro starts, or the bar would
				// begin part-filled.
				InvokeRepeating("updatePro", 0.5f, 0.05f);
				GameObject fx = UILoader.load("Fx/PetFx", tuLi);
				Destroy destroy = fx.GetComponent<Destroy>();
				destroy.delay = 2f;

				// Resources are deducted locally straight after the command is sent. Nothing here
				// waits for or checks a server result.
				Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, -consCoinNum);
				Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power, -consPowerNum);
				GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
			}
		} else {
			TelsavanToast.MakeToast("已至最高", gameObject);
		}
	}

	//周天升级请求
	public void circulationUpgrade ()
	{
		//下一级周天
		Meridians nextCirculation = MeridiansDao.getCirculation(circulation + 1);
		
		if (nextCirculation != null) {
			// The same cost formulas appear in initZhoutian, and the checks run in the order qi,
			// coins, items, then meridian 8's level.
			int consPowerNum = (circulation + 1) * 500; 
			int consCoinNum = (circulation + 1) * 50000;
			int consMeridiansNum = (circulation + 1) * 10;
			
			if (StringUtils.GetIntValue(Swordman.Instance.Power) < consPowerNum) {
				new UITips(gameObject).show("提示", "真气不足");
			} else if (Swordman.Instance.GetCoin() < consCoinNum) {
				new UITips(gameObject).show("提示", "铜币不足");
			} else if (Swordman.Instance.GetMeridians() < consMeridiansNum) {
				new UITips(gameObject).show("提示", "通络丹不足");
			} else if (meridiansArray [7] < nextCirculation.lv) {
				new UITips(gameObject).show("提示", "需要" + nextCirculation.comment);
			} else {
				TelsavanSocket.SendMessageSilently(UserCommand.MeridiansInfo(5));
				// The new circulation level is written to the field, to slot 8 of the local array
				// and to Swordman.Instance.Jinmai. The field is what initZhoutian and initTu read
				// next.
				circulation++;
				meridiansArray [8] = circulation;
				Swordman.Instance.Jinmai [8] = circulation;
				initZhoutian();
				initTu();
				TelsavanToast.MakeToast("升级成功", gameObject);
				GameObject fx = UILoader.load("Fx/PetFx", tuLi);
				Destroy destroy = fx.GetComponent<Destroy>();
				destroy.delay = 2f;

				Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, -consCoinNum);
				Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power, -consPowerNum);
				Swordman.Instance.Meridians = StringUtils.IncreaseIntValue(Swordman.Instance.Meridians, -consMeridiansNum);
				GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
			}
		} else {
			TelsavanToast.MakeToast("已至最高", gameObject);
		}
	}

	public void close ()
	{
		// Plays the open tweens in reverse. When the alpha tween finishes, exit destroys the whole
		// panel object.
		TweenScale tweenScale = _boxPanel.GetComponent<TweenScale>();
		TweenAlpha tweenAlpha = _boxPanel.GetComponent<TweenAlpha>();
		tweenAlpha.SetOnFinished(new EventDelegate.Callback(exit));
		tweenScale.PlayReverse();
		tweenAlpha.PlayReverse();
	}

	private void exit ()
	{
		Destroy(gameObject);
	}
}
