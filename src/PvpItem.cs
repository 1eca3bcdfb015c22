/*
 * Shows one PvP opponent with head, level, name, rank, combat power and the reward for their rank,
 * and lets the player challenge them. MakePvpItem loads the prefab and calls Load. Load looks up
 * the rank's tier in pvpRanke and reads that row of pvpBonus. Fight needs a remaining attempt; it
 * queues a PvP battle against the stored state and asks an enclosing object to exit.
 */
using UnityEngine;

public class PvpItem : MonoBehaviour
{

    private PvpState state;
    /// <summary>
    /// NGUI format strings: [rrggbb] sets a colour and [-] ends it. {0}, {1} and {2} are filled
    /// with string.Format.
    /// </summary>
    private const string Name = "[000000]{0}[-]";
    private const string PvpStateString = "[6666ff]排名:[-][00ff00] {0}[-] [6633ff]战斗力:[-] [33ff33]{1}[-]";
    private const string PvpBonusString = "[ff3366]排名奖励:[-] [0000ff]铜币[-][00ff00]×{0}[-] [0000ff]宝玉[-][00ff00]×{1}[-] [0000ff]仙缘点[-][00ff00]×{2}[-]";
    /// <summary>
    /// Rising rank limits from 1 to 10000. The last value is a very large end marker.
    /// </summary>
    private long[] pvpRanke = new long[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 
        20, 30, 40, 50, 70, 100, 200, 300, 400, 500, 700, 1000, 2000, 3000, 
        4000, 5000, 7000, 10000, 15000, 9999999 };

    /// <summary>
    /// One row per tier with four columns. Load reads column 1, then 0, then 2 into the reward
    /// text.
    /// </summary>
    private int[,] pvpBonus = new int[,]{
        {550,100000,800,500},
        {500,095000,775,450},
        {450,090000,750,400},
        {400,085000,725,350},
        {350,080000,700,300},
		{340,075000,680,290},
		{330,070000,660,280},
		{320,065000,640,270},
		{310,060000,620,260},
		{300,055000,600,250},
		{250,050000,590,200},
		{200,045000,575,150},
		{150,040000,560,130},
		{130,035000,545,120},
		{110,030000,530,110},
		{100,027500,515,100},
		{90,025000,500,90},
		{80,022500,450,80},
		{70, 020000,425,70},
		{60, 018000,400,60},
		{55, 016000,350,50},
		{55, 014000,300,45},
		{55, 012000,260,40},
		{50, 010000,220,35},
		{50, 009000,180,30},
		{50, 008000,140,25},
		{45, 007000,100,20},
		{45, 005000,50,15},
		{45, 002500,10,10}
    };

    public PvpItem()
    {

    }

    public int GetPvpRanke(int rank)
    {
        // The tier is the index that GameUtils.binarySearch returns for the rank in pvpRanke.
        return GameUtils.binarySearch(pvpRanke, rank);
    }

    public static PvpItem MakePvpItem(GameObject parent, PvpState p)
    {
        GameObject gi = UILoader.load("Prefab/PvpItem", parent);
        PvpItem mi = gi.GetComponent<PvpItem>();
        mi.Load(p);
        return mi;
    }

    private void Load(PvpState p)
    {
        this.state = p;
        int tier = GetPvpRanke(p.rank);
        this.gameObject.transform.Find("Head").GetComponent<UI2DSprite>().nextSprite
            = SpriteUtil.GetSprite("character/head_" + p.avator);
        this.gameObject.transform.Find("Head/border/Lv").GetComponent<UILabel>().text = "Lv." + p.lv;
        this.gameObject.transform.Find("Head/Name").GetComponent<UILabel>().text
            = string.Format(PvpItem.Name, p.battleUnitName);

        this.gameObject.transform.Find("Head/pvpState").GetComponent<UILabel>().text
            = string.Format(PvpItem.PvpStateString, p.rank.ToString(), p.power);

        this.gameObject.transform.Find("Head/Bonus").GetComponent<UILabel>().text
            = string.Format(PvpItem.PvpBonusString,
              pvpBonus[tier, 1].ToString(),
              pvpBonus[tier, 0].ToString(),
              pvpBonus[tier, 2].ToString());

    }

    public void Fight()
    {
        // The attempt count is stored as a string, so "0" is compared as text.
        if (Swordman.Instance.PvpCoin == "0")
        {
            TelsavanToast.MakeToast("没有足够的竞技场挑战次数。", gameObject);
            return;
        }
        Swordman.Instance.AddNextBattle(BattleMode.PVP);
        // The opponent is turned into a battle character now. The queued PvP battle uses it later.
        Swordman.Instance.NextPvpEnemy = this.state.ToCharacter();
        // Every parent object gets the chance to handle "Exit". DontRequireReceiver prevents an
        // error if none of them does.
        SendMessageUpwards("Exit", SendMessageOptions.DontRequireReceiver);
        LoggerHelper.Log("Add this target to fight list");
    }

    public void isMaster()
    {
        // Used for the player's own entry: without the Fight button, the player cannot challenge
        // himself.
        this.gameObject.transform.Find("Fight").gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
