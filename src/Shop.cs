/*
 * Runs one shop window, either of two store types chosen by the static storeType, and handles
 * refreshing its goods, showing them and buying one. MakeShop loads the prefab and sets storeType.
 * Start then runs initData, which loads the goods list and may refresh it once per day, followed
 * by initPanel for the header and initGoods for up to six slots. Clicking a slot calls
 * showGoodsDetail, which stores lid and rid, and initConfirm then stores price. buyGoods and
 * updateBoughtData read those three fields, so a slot must be opened before buying. After a
 * purchase or refresh, the same init chain runs again to redraw.
 */
using System;
using Mono.Data;
using System.Collections.Generic;
using System.Net.Sockets;
using LitJson;

using UnityEngine;

public class Shop : MonoBehaviour {
	
	/// <summary>
	/// Static and volatile, so it is shared by every Shop instance.
	/// </summary>
	public static volatile JsonData result;

	private Transform _shopPanel;
	private Transform _confirmPanel;
	private TweenScale tweenS;
	private TweenAlpha tweenA;
	
	/// <summary>
	/// Listing ids for the current store; the position in this list decides which slot (position +
	/// 1) shows the listing.
	/// </summary>
	private List<int> lids;
	/// <summary>
	/// Real item id behind the selected listing, from GoodsDao.getGoodsRealId; it can differ from
	/// the listing's goods.id and decides what is delivered.
	/// </summary>
	private int rid;
	private int lid;
	/// <summary>
	/// Count of goods already bought in this store; getRespectPoint turns it into a percentage.
	/// </summary>
	private int selled;
	/// <summary>
	/// Discounted price of the selected listing, set only by initConfirm.
	/// </summary>
	private int price;
	/// <summary>
	/// Holds the gear built by the last gear purchase; initConfirm(false) and getGearItem read it
	/// right after updateBoughtData sets it.
	/// </summary>
	private Gear gear=new Gear();
	
	// 商店类型
	public static int storeType=1;	

	void Awake() {
		this.gameObject.name = "Shop";
		// Start depends on shared data that this call sets up.
		ApplicationInit.Init();
	}

	// Use this for initialization
	void Start () {
		_shopPanel=transform.Find("shop");
		_confirmPanel=transform.Find("confirm");
		tweenS = _confirmPanel.GetComponent<TweenScale>();
		tweenA = _confirmPanel.GetComponent<TweenAlpha>();
		
		initData();
		initPanel();
		initGoods();	
	}
	
	//////////////////////////////////////////////////////
	//
	//
	//		函数
	//
	//////////////////////////////////////////////////////
	
	public static void MakeShop(GameObject parent,int store)
	{		
		UILoader.load("Prefab/Shop",parent);
		storeType=store;
	}
	
	//初始化商品格子
	private void initGoods(){
		
		//先把格子都设成隐藏
		for(int i=1;i<7;i++){
			// Every slot starts hidden, so bought listings and slots past lids.Count stay hidden.
			_shopPanel.Find("goods/"+i).gameObject.SetActive(false);
		}
		
		for(int i=0;i<lids.Count;i++){
			int lid=lids[i];
			
			// A listing already bought keeps its slot hidden, so the six slots can have gaps.
			if(!GoodsDao.isGoodsBought(lid,storeType)){				
				Goods goods=GoodsDao.getGoodsByLid(lid);
				int discount=GoodsDao.getGoodsDiscount(lid,storeType);
				
				Color lightColor=Color.white;
				lightColor.a=0.5f;			
				
				Transform container=_shopPanel.Find("goods/"+(i+1)+"/Container");
				// Stores the listing id on the slot's background; showGoodsDetail reads it back
				// when the slot is clicked.
				container.Find("bg").GetComponent<Id>().id=lid;
				// goods.id picks the display: below 200 is a skill, 999 and 998 are the two pets,
				// and anything else is looked up as a gear template.
				if(goods.id<200)
				{
					Skill skill=SkillDao.GetSkill(goods.id);
					lightColor=GetClassColor(3);				
					container.Find("border").GetComponent<UISprite>().spriteName=getClassBorder(3);
					container.Find("name").GetComponent<UILabel>().text=skill.name;
				}
				else if(goods.id==999)
				{										
					lightColor=GetClassColor(3);
					container.Find("name").GetComponent<UILabel>().text="朱雀";
					container.Find("border").GetComponent<UISprite>().spriteName=getClassBorder(3);
				}
				else if(goods.id==998)
				{										
					lightColor=GetClassColor(3);
					container.Find("name").GetComponent<UILabel>().text="青龙";
					container.Find("border").GetComponent<UISprite>().spriteName=getClassBorder(3);
				}
				else
				{		
					GearTemplate template=GearDao.GetGearTemplateByID(goods.id);										
					lightColor=GetClassColor(template.classLevel);				
					container.Find("name").GetComponent<UILabel>().text=template.name;
					container.Find("border").GetComponent<UISprite>().spriteName=getClassBorder(template.classLevel);
				}
				
				
				//折扣
				if(discount==100){
					container.Find("discount").gameObject.SetActive(false);
				}else{
					container.Find("discount").GetComponent<UISprite>().spriteName=""+discount;
					container.Find("discount").gameObject.SetActive(true);
				}
				
				container.Find("lignt").GetComponent<UISprite>().color=lightColor;				
				container.Find("item").GetComponent<UI2DSprite>().sprite2D=SpriteUtil.GetSprite("Item/"+goods.icon);
				// Integer maths truncates: 99 at discount 85 gives 8415/100 = 84; initConfirm uses
				// the same formula, so the slot and the dialog agree.
				container.Find("price").GetComponent<UILabel>().text=""+goods.price*discount/100;
				container.Find("icon").GetComponent<UISprite>().spriteName=getMoneyIcon(goods.token);
				container.Find("count").GetComponent<UILabel>().text=""+goods.number;
				
				_shopPanel.Find("goods/"+(i+1)).gameObject.SetActive(true);	
			}
		}
	}

	//初始化数据
	private void initData(){
		// Reads the bought count before any refresh below, so selled reflects the list as loaded.
		lids=GoodsDao.getSellingGoods(storeType);
		selled=GoodsDao.getBuyedCount(storeType);
		DateTime curr=Global.getDateTime(Global.getServerTimestamp());

		//根据类型判断是否过期！！
		if(storeType==2)
		{
			int hour=curr.Hour;
			if(hour>=12)
			{							
				if(ConfigDao.getIntValue("shopUpdate1")!=curr.DayOfYear)
				{
					doRefreshGoodsDataInfo(false);
					ConfigDao.setIntValue("shopUpdate1",curr.DayOfYear);
				}
			}
			
			if(ConfigDao.getIntValue("shopUpdate2")!=curr.DayOfYear)
			{
				doRefreshGoodsDataInfo(false);
				ConfigDao.setIntValue("shopUpdate2",curr.DayOfYear);
			}
		}
		else if(storeType==1)
		{
			// Store 1 refreshes only on the first visit of each day-of-year.
			if(ConfigDao.getIntValue("shopUpdate3")!=curr.DayOfYear)
			{
				doRefreshGoodsDataInfo(false);
				ConfigDao.setIntValue("shopUpdate3",curr.DayOfYear);
			}
		}
	}

	//如果过期，刷新商品
	private void doRefreshGoodsDataInfo(bool isPay){
		// isPay false is the free timed refresh. isPay true is the paid one, which notifies the
		// server and takes the same 50 Cash that refreshGoodsInfo checks for.
		lids=GoodsDao.updateSellingGoods(storeType);		
		if(isPay)
		{
			TelsavanSocket.SendMessageSilently(UserCommand.refreshGoodsInfo());
			Swordman.Instance.Cash=StringUtils.IncreaseIntValue(Swordman.Instance.Cash,-50);
			//发布数据刷新
			GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
		}
	}


	
	//刷新物品成功
	private void doRefreshGoodsInfo(){
		TelsavanToast.MakeToast("刷新成功",this.gameObject);	

		// Paid refresh first, then initData, which can still run a timed refresh if its day key is
		// stale.
		doRefreshGoodsDataInfo(true);
		initData();
		initPanel();
		initGoods();
	}

	
	//购买
	private void doBuyGoods(){
		TelsavanToast.MakeToast("购买成功",this.gameObject);	
		
		// Marks the listing bought before rebuilding, so initGoods hides its slot and selled
		// counts it.
		GoodsDao.setGoodsBought(lid,storeType);	
		
		updateBoughtData();
		
		// Switches the open dialog to its bought state. This must follow updateBoughtData, since
		// initConfirm(false) shows data from the gear that updateBoughtData just built.
		initConfirm(false);
		initData();
		initPanel();		
		initGoods();		
	}
	
	//更新已经买了之后的数据
	private void updateBoughtData(){
		string skillName=string.Empty;

		//扣费
		Goods goods=GoodsDao.getGoodsByLid(lid);
		int token=goods.token;
		// token 1, 2 and 3 deduct Coin, Cash and Godpoint; any other token deducts nothing.
		switch(token){
		case 1:
			Swordman.Instance.Coin=StringUtils.IncreaseIntValue(Swordman.Instance.Coin,-price);
			break;
		case 2:
			Swordman.Instance.Cash=StringUtils.IncreaseIntValue(Swordman.Instance.Cash,-price);			
			break;
		case 3:
			Swordman.Instance.Godpoint=StringUtils.IncreaseIntValue(Swordman.Instance.Godpoint,-price);			
			break;
		}
		
		//发货
		if(rid>9999&&rid<23000)//武器
		{
			gear=GearDao.GetGearTemplateByID(rid).ToGear();
			skillName=gear.GearName;
		}
		else if(rid>29999&&rid<32000)//宝石
		{
			Swordman.Instance.AddJewellery(""+rid,goods.number);								
		}
		else if(rid>199&&rid<300)//物品	
		{
			switch(rid){
			case 200:
				Swordman.Instance.Meridians=StringUtils.IncreaseIntValue(Swordman.Instance.Meridians,goods.number);
				break;
			case 201:
				Swordman.Instance.Transmigration=StringUtils.IncreaseIntValue(Swordman.Instance.Transmigration,goods.number);
				break;
			case 202:
				Swordman.Instance.Coin=StringUtils.IncreaseIntValue(Swordman.Instance.Coin,goods.number);
				break;
			case 203:
				Swordman.Instance.Power=StringUtils.IncreaseIntValue(Swordman.Instance.Power,goods.number);
				break;
			case 204:
				Swordman.Instance.Godpoint=StringUtils.IncreaseIntValue(Swordman.Instance.Godpoint,goods.number);
				break;
			case 205:
				Swordman.Instance.Cash=StringUtils.IncreaseIntValue(Swordman.Instance.Cash,goods.number);
				break;
			case 206:
				Swordman.Instance.BossCoin=StringUtils.IncreaseIntValue(Swordman.Instance.BossCoin,goods.number);
				break;
			}
		}
		else if(rid==999)//神兽朱雀
		{
			// Pets are unlocked by setting a flag; 999 uses index 1 and 998 uses index 3 of
			// petList.
			Swordman.Instance.Pets.petList[1]=1;
		}
		else if(rid==998)//神兽青龙
		{
			Swordman.Instance.Pets.petList[3]=1;
		}
		else if(rid<200)//技能
		{
			int exp=0;
			// Only skills 65 and 66 carry an exp target. Every other skill leaves exp at 0, so the
			// max below keeps the old value.
			switch(rid){
			case 65:
				exp=Alchemy.getNextLvExp(9);				
				break;
			case 66:
				exp=Alchemy.getNextLvExp(19);
				break;			
			}			
			int oldExp=StringUtils.GetIntValue(Swordman.Instance.AlchemyExp);
			// Raises alchemy exp to at least the target and never lowers it.
			oldExp=(oldExp>exp?oldExp:exp);
			Swordman.Instance.AlchemyExp=""+oldExp;

			Goods g=GoodsDao.getGoodsByLid(lid);
			Skill skill=SkillDao.GetSkill(g.id);
			skillName=skill.name;
		}

		//数据库操作
		TelsavanSocket.SendMessageSilently(UserCommand.buyGoods(lid,price,rid,gear,skillName));
		//发布数据刷新
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
	}
	
	/// <summary>
	/// Button handler. The paid refresh runs only through the tip's confirm callback.
	/// </summary>
	public void refreshGoodsInfo(){				
		if(StringUtils.GetIntValue(Swordman.Instance.Cash)<50){
			new UITips(this.gameObject).show("提示","刷新商品需要50宝玉，宝玉不足。");			
		}else{
			new UITips(this.gameObject).show("提示","刷新商品需要50宝玉，确定刷新？",doRefreshGoodsInfo);
		}	
	}
	
	/// <summary>
	/// Uses price from the last initConfirm, not the listing's base price.
	/// </summary>
	public void buyGoods(){		
		//检查钱是否够
		Goods goods=GoodsDao.getGoodsByLid(lid);	
		int token=goods.token;
		int haveMoney=0;
		string moneyName="代币";
		switch(token){
		case 1:
			haveMoney=StringUtils.GetIntValue(Swordman.Instance.Coin);
			moneyName="铜币";
			break;
		case 2:
			haveMoney=StringUtils.GetIntValue(Swordman.Instance.Cash);
			moneyName="宝玉";
			break;
		case 3:
			haveMoney=StringUtils.GetIntValue(Swordman.Instance.Godpoint);
			moneyName="仙缘点";
			break;
		}
	
		// An unknown token leaves haveMoney at 0, so any positive price shows the shortage tip and
		// a price of 0 still buys.
		if(haveMoney<price){			
			new UITips(this.gameObject).show("提示","购买此商品需要"+price+moneyName+"，"+moneyName+"不足。");
		}else{			
			doBuyGoods();			
		}		
	}

	private void initPanel(){
		
		// Store 1 shows the Godpoint balance and hides the detail node; store 2 shows the respect
		// percentage instead.
		if(storeType==1){
			_shopPanel.Find("bg/Sprite/label").gameObject.GetComponent<UI2DSprite>().sprite2D=SpriteUtil.GetSprite("fonts/biwushangdian");
			_shopPanel.Find("money").gameObject.GetComponent<UILabel>().text="仙缘点:"+StringUtils.GetIntValue(Swordman.Instance.Godpoint);	
			_shopPanel.Find("refreshTime").gameObject.GetComponent<UILabel>().text="0点自动刷新";
			_shopPanel.Find("detail").gameObject.SetActive(false);
		}else if(storeType==2){			
			_shopPanel.Find("bg/Sprite/label").gameObject.GetComponent<UI2DSprite>().sprite2D=SpriteUtil.GetSprite("fonts/jubaoge");
			_shopPanel.Find("money").gameObject.GetComponent<UILabel>().text="尊敬度:"+getRespectPoint()+"%";				
			_shopPanel.Find("refreshTime").gameObject.GetComponent<UILabel>().text="0点,12点自动刷新";
			_shopPanel.Find("detail").gameObject.SetActive(true);
		}
	}
	
    //判断尊敬度
	private int getRespectPoint(){		
		int respectPoint=0;		
		// Bought counts 1 to 6 map to rising percentages ending at 100; 0 and anything above 6
		// fall to the default 0.
		switch(selled){
		case 1:respectPoint=16;break;
		case 2:respectPoint=32;break;
		case 3:respectPoint=50;break;
		case 4:respectPoint=66;break;		
		case 5:respectPoint=82;break;
		case 6:respectPoint=100;break;						
		default:
			respectPoint=0;
			break;
		}
		
		return respectPoint;
	}

	//关闭
	public void close(){
		
		TweenScale ts = _shopPanel.GetComponent<TweenScale>();
		TweenAlpha ta = this._shopPanel.GetComponent<TweenAlpha>();
		// The finish callback is registered before the tweens play in reverse, so the window is
		// destroyed only after the fade-out ends.
		ta.SetOnFinished(this.exit);
		ts.PlayReverse();
		ta.PlayReverse();		
	}
	
	//退出Shop 界面
	private void exit()
	{
		Destroy(this.gameObject);		
	}
	

	//获取颜色
	private Color GetClassColor(int clazz) {
		
		// Classes 0 to 4 get fixed colours; any other class falls back to white, the same as class
		// 0.
		switch(clazz) {
		case 0:
			return new Color(1f,1f,1f,1f);
		case 1:
			return new Color(0.1175f,1f,0f,1f);
		case 2:
			return new Color(0f,0.3175f,1f,1f);			
		case 3:
			return new Color(0.7765f,0f,1f,1f);
		case 4:
			return new Color(1f,0.5f,0f,1f);
		default:
			return Color.white;
		}	
	}
	
	//获取边框
	private string getClassBorder(int clazz) {		
		// Class 0 and unknown classes both use the "bai" border.
		switch(clazz) {
		case 0:
			return "bai";
		case 1:
			return "lv";
		case 2:
			return "lan";		
		case 3:
			return "zi";
		case 4:
			return "chen";
		default:
			return "bai";
		}
	}
	
	//获取货币图标
	private string getMoneyIcon(int token){
		// The same token numbering as the deduction in updateBoughtData; unknown tokens show the
		// "coin" icon.
		switch(token) {
		case 1:
			return "coin";
		case 2:
			return "gold";
		case 3:
			return "godPoint";
		default:
			return "coin";
		}		
	}
	
	//显示购买物品详情
	public void showGoodsDetail(GameObject go){
		// Reads the id that initGoods stored on the slot's background.
		lid=go.GetComponent<Id>().id;
		rid=GoodsDao.getGoodsRealId(lid,storeType);
		
		tweenA.PlayForward();
		tweenS.PlayForward();
		// true draws the dialog as a purchase offer with a buy button.
		initConfirm(true);
	}
	
	//隐藏购买物品详情
	public void hideGoodsDetail(){
		tweenA.PlayReverse();
		tweenS.PlayReverse();
	}
	
	/// <summary>
	/// buyBefore true draws the offer; false draws the state after buying, using rid and the
	/// just-built gear. Both paths set price, which buyGoods and updateBoughtData read.
	/// </summary>
	private void initConfirm(bool buyBefore){		
		Goods goods=GoodsDao.getGoodsByLid(lid);
		int discount=GoodsDao.getGoodsDiscount(lid,storeType);
		
		Color lightColor=Color.white;
		lightColor.a=0.5f;		
		
		
		Transform container=_confirmPanel.Find("Container");
		container.Find("item").GetComponent<UI2DSprite>().sprite2D=SpriteUtil.GetSprite("Item/"+goods.icon);
		
		
		
		if(goods.id<200)
		{			
			Skill skill=SkillDao.GetSkill(goods.id);
			lightColor=GetClassColor(3);
			container.Find("border").GetComponent<UISprite>().spriteName=getClassBorder(3);
			container.Find("name").GetComponent<UILabel>().text=skill.name;
			container.Find("comment").GetComponent<UILabel>().text=skill.comment;
		}
		else if(goods.id==999)
		{						
			lightColor=GetClassColor(3);
			container.Find("name").GetComponent<UILabel>().text="朱雀";
			container.Find("border").GetComponent<UISprite>().spriteName=getClassBorder(3);
			container.Find("comment").GetComponent<UILabel>().text="购买后可解锁神兽朱雀。";
		}
		else if(goods.id==998)
		{						
			lightColor=GetClassColor(3);
			container.Find("name").GetComponent<UILabel>().text="青龙";
			container.Find("border").GetComponent<UISprite>().spriteName=getClassBorder(3);
			container.Find("comment").GetComponent<UILabel>().text="购买后可解锁神兽青龙。";
		}
		else
		{			
			GearTemplate template=GearDao.GetGearTemplateByID(goods.id);
			container.Find("comment").GetComponent<UILabel>().text=template.comment;
					
			// After buying, the name, border and colour come from rid's template, and gear rids
			// show the built gear's stats and icon.
			if(!buyBefore)
			{
				template=GearDao.GetGearTemplateByID(rid);
				//神器的图标修改
				if(rid>9999&&rid<23000)
				{
					container.Find("comment").GetComponent<UILabel>().text=getGearItem();
					container.Find("item").GetComponent<UI2DSprite>().sprite2D=SpriteUtil.GetSprite("Item/"+gear.Icon);
				}
			}
			
			lightColor=GetClassColor(template.classLevel);
			container.Find("name").GetComponent<UILabel>().text=template.name;
			container.Find("border").GetComponent<UISprite>().spriteName=getClassBorder(template.classLevel);
		}		
		
		//折扣
		if(discount==100){
			container.Find("discount").gameObject.SetActive(false);
		}else{
			container.Find("discount").GetComponent<UISprite>().spriteName=""+discount;
			container.Find("discount").gameObject.SetActive(true);
		}
		
		container.Find("lignt").GetComponent<UISprite>().color=lightColor;
		// Example: price 200 at discount 75 gives 150.
		price=goods.price*discount/100;
		container.Find("price").GetComponent<UILabel>().text="价格:"+price;
		container.Find("count").GetComponent<UILabel>().text=""+goods.number;
	
		//我已经有多少个	
		string have=getGoodsHave(goods.id);
		
		//对话框的确认按钮变身
		List<EventDelegate> dels=new List<EventDelegate>();
		// A new list replaces onClick, so only one handler stays attached: hideGoodsDetail after
		// buying, buyGoods before.
		if(!buyBefore)
		{			
			_confirmPanel.Find("ok").GetComponent<UISprite>().spriteName="button_red";
			UIButton btn=_confirmPanel.Find("ok").GetComponent<UIButton>();		
			btn.hoverSprite="button_red";
			btn.normalSprite="button_red";
			
			_confirmPanel.Find("ok/Label").GetComponent<UILabel>().text="已购买";
			dels.Add(new EventDelegate(hideGoodsDetail));
			btn.onClick=dels;	
			
			have=getGoodsHave(rid);
		}else{
			_confirmPanel.Find("ok").GetComponent<UISprite>().spriteName="button_green";			
			UIButton btn=_confirmPanel.Find("ok").GetComponent<UIButton>();	
			btn.hoverSprite="button_green";
			btn.normalSprite="button_green";
			dels.Add(new EventDelegate(buyGoods));
			btn.onClick=dels;

			_confirmPanel.Find("ok/Label").GetComponent<UILabel>().text="购买";			
		}

		// getGoodsHave can return an empty stored string for resources, which is shown as 0.
		if(string.IsNullOrEmpty(have)){
			have="0";
		}
		container.Find("have").GetComponent<UILabel>().text="已有:"+have;
	}

	//读取已经有的物品数量
	private string getGoodsHave(int id){
		// Returns text, not a number, because resource counts are read as stored strings. Ids not
		// covered, including 206, stay "0".
		string have="0";
		if(id==999||id==998)
		{
			have="0";
		}
		else if(id==208||id==209||id==207)
		{
			// These three ids show fixed text instead of a count.
			have="未知";
		}
		else if(id>9999&&id<23000){
			// Counts owned gear entries whose GearID equals the id, one for each copy.
			List<Gear> gears=Swordman.Instance.GetGears();
			int count=0;
			foreach(Gear g in gears)
			{
				if(g.GearID==id)
				{
					count++;
				}
			}
			have=""+count;
		}else if(id>29999&&id<32000){//宝石
			have=Swordman.Instance.GetJewelleryVolume(""+id)+"";
		}else if(id>199&&id<300){//物品				
			switch(id){
			case 200:
				have=Swordman.Instance.Meridians;
				break;
			case 201:
				have=Swordman.Instance.Transmigration;
				break;
			case 202:
				have=Swordman.Instance.Coin;
				break;
			case 203:
				have=Swordman.Instance.Power;
				break;
			case 204:
				have=Swordman.Instance.Godpoint;
				break;
			case 205:
				have=Swordman.Instance.Cash;
				break;
			}
		}		
		return have;
	}
	
	//显示装备详情
	private string getGearItem(){
		string g=string.Empty;
		if(gear.Def>0 || gear.Hp > 0) {			
			if(gear.Def>0){				
				g=g+"[e18040]护甲:[-] "+gear.Def+"\n";				
			}			
			if(gear.Hp>0){
				g=g+"[e18040]气血:[-] "+gear.Hp+"\n";
			}			

		}
		
		
		string tmg=string.Empty;
		if(gear.Atk>0){
			tmg=tmg+"[e18040]力道:[-] "+gear.Atk+"\n";
		}
		g=g+tmg;
		
		
		if(gear.Speed > 0) {
			// tmg is cleared before each stat is added, so g gains every line just once.
			if(!string.IsNullOrEmpty(tmg))
			{
				tmg=string.Empty;
			}
			tmg=tmg+"[e18040]身法:[-] "+gear.Speed+"\n";
			g=g+tmg;
		}
		if(gear.Skill > 0) {			
			if(!string.IsNullOrEmpty(tmg))
			{
				tmg=string.Empty;
			}
			tmg=tmg+"[e18040]武学:[-] "+gear.Skill+"\n";
			g=g+tmg;
		}
		
		// The damage range is shown only when both bounds are positive.
		if(gear.MinDex>0 && gear.MaxDex>0)
		{
			g=g+"[e18040]伤害:[-] "+gear.MinDex+" - "+gear.MaxDex+"\n";
		}
		
		if(gear.Crit>0){
			// Crit is in ten-thousandths: 1500 gives 0.15, shown by the p format as a percentage.
			g=g+string.Format("[ff0000]提升暴击概率：{0:p} [-] ",1.0f*gear.Crit/10000);
		}
		
		return g;
	}
	
}
