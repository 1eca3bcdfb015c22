/*
 * Draws one skill entry and responds to clicks on it in three contexts: the player's active skill
 * slots, a plain skill list and a skill picker. Setup fills the icon, name and comment.
 * SetupSkillStyle then reads _Skill.st and the skill id to pick a mode, so it must come after
 * Setup. The mode stored in _ItemStyle decides what OnClicked and GoUp do. Results reach parent
 * objects through SendMessageUpwards.
 */
using UnityEngine;
using System;
using Mono.Data;
using System.Net.Sockets;
using LitJson;

public class SkillItem : MonoBehaviour {
	
	enum ItemStyle
	{
		PlayerSkill,
		FristPlayerSkill,
		SkillList,
		NotOpenSkill,
		SkillSelector	// 技能选择
	}
	private int _Pos;					//位置0~3 一共4个，0代表最常用（系统自动配置为特大型）的技能
	private Skill _Skill;				//技能
	private ItemStyle _ItemStyle;		// 使用状态
	
	public void SetupSkillStyle()
	{
		// For player slots, an id of -1 means the slot is locked and 0 means nothing is configured
		// yet.
		switch (_Skill.st) {
		case Skill.Style.PlayerSkill:
			if (_Skill.id == -1) {
				SetToNotOpenSkill();			// 设置为关闭状态
			}
			else if (_Skill.id == 0) {
				SetToEmptySkill();				// 设置为空白技能
			}
			else {
				SetToPlayerSkill();
			}
			break;
		case Skill.Style.SkillList:
			SetToNormalSkill();
			break;
		case Skill.Style.SkillSelector:
			SetToSelectorItem();	// 设置为技能选择器
			break;
		}	
	}

	//构造一个skillItem
	public static SkillItem MakeSkillItem(GameObject parent,Skill skill,Callback call,int pos)
	{	
		// Calls Setup only, so the caller still picks the style.
		GameObject item=UILoader.load("Prefab/SkillItem",parent).gameObject;					
		SkillItem si=item.GetComponent<SkillItem>();		
		si.Setup(skill,pos);
		return si;		
	}	


	// 设置为技能选择器
	public void SetToSelectorItem() {
		this.gameObject.transform.Find("Tag").gameObject.SetActive(false);
		// Renames the object after the skill id.
		this.gameObject.name = this._Skill.id + "_Skill";
		this._ItemStyle = ItemStyle.SkillSelector;
	}

	public void SetToNormalSkill()
	{
		this.gameObject.transform.Find("Tag").gameObject.SetActive(false);
		this._ItemStyle = ItemStyle.SkillList;
	}
	public void SetToPlayerSkill()
	{	
		if(_Skill.st==Skill.Style.PlayerSkill)
		{
			// Position 0 is fired first: its tag button is disabled and its mode differs from the
			// other slots.
			if(_Pos==0)
			{
				this.gameObject.transform.Find("Tag/Label").GetComponent<UILabel>().text="首先释放";
				this.gameObject.transform.Find("Tag").GetComponent<UIButton>().enabled=false;
				_ItemStyle=ItemStyle.FristPlayerSkill;
			}
			else
			{
				this.gameObject.transform.Find("Tag/Label").GetComponent<UILabel>().text="上移";
				this.gameObject.transform.Find("Tag").GetComponent<UIButton>().enabled=true;
				_ItemStyle=ItemStyle.PlayerSkill;
			}
		}
		else
		{
			this.gameObject.transform.Find("Tag").gameObject.SetActive(false);
		}
	}
	public void SetToNotOpenSkill()
	{
		this.gameObject.transform.Find("skillIcon").gameObject.SetActive(false);
		this.gameObject.transform.Find("SkillName").gameObject.SetActive(false);
		this.gameObject.transform.Find("SkillComment").gameObject.SetActive(false);
		this.gameObject.transform.Find("Tag").gameObject.SetActive(false);
		this.gameObject.transform.Find("NoSkill").gameObject.SetActive(true);
		// openLevel is indexed by _Pos, so the position must be inside that array.
		this.gameObject.transform.Find("NoSkill").GetComponent<UILabel>().text=string.Format("历练等级达到{0}级后开启",openLevel[_Pos]);
		_ItemStyle=ItemStyle.NotOpenSkill;
	}
	/// <summary>
	/// Leaves _ItemStyle alone; on a fresh item that is the enum default PlayerSkill, so a click
	/// still opens the selector.
	/// </summary>
	public void SetToEmptySkill()
	{
		this.gameObject.transform.Find("skillIcon").gameObject.SetActive(false);
		this.gameObject.transform.Find("SkillName").gameObject.SetActive(false);
		this.gameObject.transform.Find("SkillComment").gameObject.SetActive(false);
		this.gameObject.transform.Find("Tag").gameObject.SetActive(false);
		this.gameObject.transform.Find("NoSkill").gameObject.SetActive(true);
		this.gameObject.transform.Find("NoSkill").GetComponent<UILabel>().text="技能尚未配置。";
	}

	/// <summary>
	/// Instance field initializer, so it runs when the component is created, before Setup.
	/// </summary>
	private int[] openLevel = GameUtils.getInstance().SkillOpenLevel;
	public void Setup(Skill skill,int pos)
	{
		this._Pos=pos;
		this._Skill=skill;

		this.gameObject.transform.Find("skillIcon").GetComponent<UI2DSprite>().nextSprite=SpriteUtil.GetSprite("skill_icon/"+skill.icon);
		
		if(!string.IsNullOrEmpty(skill.name)){
			// Strips the "[CC0000]" and "[-]" colour tags from the name; a null or empty name
			// leaves the prefab's label text.
			this.gameObject.transform.Find("SkillName/Label").GetComponent<UILabel>().text=skill.name.Replace("[CC0000]",string.Empty).Replace("[-]",string.Empty);
		}
		this.gameObject.transform.Find("SkillComment").GetComponent<UILabel>().text=skill.comment;
	}
	public void GoUp()
	{
		// Only non-first player slots can move up.
		if(_ItemStyle==ItemStyle.PlayerSkill)
		{
			LoggerHelper.Log("Move up");
			SkillMoveUp(_Skill);
		}
		else
		{
			return;
		}
	}
	public void Close()
	{
		this.SendMessageUpwards("Exit",SendMessageOptions.DontRequireReceiver);
	}
/**このメソッドは廃止予定 **/
	/// <summary>
	/// Obsolete
	/// </summary>
	/// <param name="skill">Skill.</param>
	public void SkillMoveUp(Skill skill)
	{
		int[] skillList=Swordman.Instance.Skills.GetZhuDongSkill();
		int _length=skillList.Length;
		// Starts at 1 because the first entry has nothing above it. Example: [3,7,5] with skill 5
		// becomes [3,5,7].
		for(int i=1;i<_length;i++)
		{
			if(skillList[i]==skill.id)
			{
				int skill_fist=skillList[i-1];
				skillList[i-1]=skill.id;
				skillList[i]=skill_fist;
			}
		}
		Swordman.Instance.Skills.SetZhuDongSkill(skillList);
		// Asks a parent to reload the active skills so the new order is shown.
		this.SendMessageUpwards("LoadZhudongSkill",SendMessageOptions.DontRequireReceiver);
	}
	public void OnClicked()
	{
		switch(_ItemStyle)
		{
		case ItemStyle.FristPlayerSkill:
			Skills.CallSkillSelector(this.gameObject,_Skill);
			break;
		case ItemStyle.PlayerSkill:
			Skills.CallSkillSelector(this.gameObject,_Skill);
			break;
		// The picker passes the chosen skill up to whichever parent handles SkillSelected.
		case ItemStyle.SkillSelector:
			// 从上向下取得Btn事件
			this.SendMessageUpwards("SkillSelected", this._Skill, SendMessageOptions.DontRequireReceiver);
			break;
		// List entries and locked slots ignore clicks.
		default:
			return;
		}
	}
	private void ShowSkillSelector(){}

	// Use this for initialization
	void Start () {}

	
	// Update is called once per frame
	void Update () {}
}
