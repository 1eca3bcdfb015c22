/*
 * Runs the arena popup, which shows the player's own entry and challenge-coin count, three
 * opponents picked at random, a ranking list, and a purchase of more challenge coins. CallArena
 * loads the prefab, and Load sends a state request whose reply calls Refresh, which draws
 * opponents from the list cached on Swordman. Buttons go through Action, which plays a scale pulse
 * and dispatches by the button's name. The ranking and purchase requests each have a callback that
 * acts only when no error is reported.
 */
using UnityEngine;
using System.Collections;

public class Arena : MonoBehaviour {
	
	/// <summary>
	/// Raw ranking reply. Once it is set, ShowPvpRank sends no new request and the grid LoadRank
	/// built is shown again.
	/// </summary>
	string _pvpRank;

	public static Arena CallArena(GameObject parent){

		GameObject root = NGUITools.GetRoot (parent);
		GameObject pop = UILoader.load ("Prefab/Pvp", root);
		Arena arena = pop.GetComponent<Arena>();
		arena.Load();
		return arena;
	}

	// load gui
	void Load(){
		// get pvp state
		GetPvpInfo ();

		// playfx
		TweenScale ts = this.gameObject.transform.Find("arena").GetComponent<TweenScale>();
		TweenAlpha ta = this.gameObject.transform.Find("arena").GetComponent<TweenAlpha>();
		ts.PlayForward();
		ta.PlayForward();
	}

	// get pvp  infomation
	void GetPvpInfo(){

		Character ch = Swordman.Instance.GetCharacter ();
		PvpState mypvp = new PvpState ();
		mypvp.FromCharacter (ch);
		TelsavanSocket.SimpleMessageWithCallBack (this.gameObject, 
		                                        SwordmanCommand.GetPvpState (mypvp), 
		                                        Refresh);

		// The player's own row is drawn from local data at once, without waiting for the reply.
		UpdatePlayerPvpInfo (mypvp);

	// update pvpcoin
		UpdatePvpInfo ();
	}


	// update pvp info like pvpcoin
	void UpdatePvpInfo(){
		// Shows Swordman.PvpCoin as it stands; nothing in this class changes that value.
		this.gameObject.transform.Find ("arena/My/ActionBar/chan/times").GetComponent<UILabel> ().text = Swordman.Instance.PvpCoin;
	}

	// update player pvpinfo
	void UpdatePlayerPvpInfo(PvpState player){
		GameObject p = this.gameObject.transform.Find ("arena/My").gameObject;
		PvpItem pi = PvpItem.MakePvpItem (p, player);
		pi.isMaster ();
	}

	// refresh pvp info
	public void Refresh(string info, System.Exception err){
		// Refresh reads the opponent list cached on Swordman, not the reply it is handed.
		System.Collections.Generic.List<PvpState> pts = Swordman.Instance.PvpEnemys;
		// Indices already placed, so the same opponent never fills two slots.
		System.Collections.Generic.HashSet<int> intset = new System.Collections.Generic.HashSet<int> ();
		// Fewer than three cached opponents cannot fill three distinct slots, so a tap (info null)
		// asks for the state again; a reply that leaves fewer than three, or fails, ends here.
		if (pts.Count < 3) {
			if (null == info && null == err) {
				GetPvpInfo ();
			}
			return;
		} else {
			// refresh sever stored enemys
			TelsavanSocket.SendMessageSilently (SwordmanCommand.GetPvpState(null));
		}

		// DestroyImmediate removes the old View now; Destroy would wait until the frame ends, and
		// the Find for View/Grid below could then reach the old one instead of the new clone.
		Transform v = this.gameObject.transform.Find ("arena/enemys/View");
		if (null != v) {
			GameObject.DestroyImmediate (v.gameObject);
		}
		// The hidden "temp" object is the template whose clone becomes the new View.
		GameObject tempe = this.gameObject.transform.Find ("arena/enemys/temp").gameObject;
		GameObject enemye = Object.Instantiate (tempe) as GameObject;
		enemye.SetActive (true);
		enemye.name = "View";
		enemye.transform.parent = tempe.transform.parent;
		enemye.transform.localScale = Vector3.one;
		GameObject grid = this.gameObject.transform.Find ("arena/enemys/View/Grid").gameObject;
		for (int i = 0; i < 3; i++) {
			// Random.Range with ints excludes the upper bound, so any index of pts can come up. A
			// repeat undoes the step and draws again, which is possible to finish because at least
			// three opponents exist here.
			int index = Random.Range(0, pts.Count);
			if(intset.Contains(index)) {
				i--;
			} else {
				intset.Add(index);
				PvpState pstat = pts[ index ];
				PvpItem.MakePvpItem (grid, pstat);
			}
		}
		grid.GetComponent<UIGrid> ().Reposition ();
	}


	// player exit
	public void Exit(){
		// UI animation
		TweenScale ts = this.gameObject.transform.Find("arena").GetComponent<TweenScale>();
		TweenAlpha ta = this.gameObject.transform.Find("arena").GetComponent<TweenAlpha>();
		ta.PlayReverse();
		ts.SetOnFinished (Closer);
		ts.PlayReverse();
	}

	// close
	void Closer(){
		Object.Destroy (this.gameObject);
	}


	// gui back end action
	public void Action(GameObject o){
		// The pulse coroutine is started by name and runs alongside the action.
		StartCoroutine ("ButtonFx", o);
		switch (o.name) {
			case "buy":
			TryBuyPvpCoin ();
				break;
			case "refresh":
			// Null info and err mark this as a tap, which lets Refresh ask for the state again
			// when opponents are short.
			Refresh (null, null);
				break;
			case "rank":
			ShowPvpRank ();
				break;
			case "shop":
			Shop.MakeShop (this.gameObject, 1);
				break;
			default:
				break;
		}
	}


	#region rank list
	public void HidePvpRank() {
		GameObject pvprank = this.gameObject.transform.Find ("PvpRank").gameObject;
		pvprank.SetActive (false);
	}

	public void ShowPvpRank() {
		GameObject pvprank = this.gameObject.transform.Find ("PvpRank").gameObject;
		pvprank.SetActive (true);

		// fx
		TweenScale ts = pvprank.transform.Find("Ranks").GetComponent<TweenScale>();
		ts.ResetToBeginning ();
		ts.PlayForward();
		// get data
		if (string.IsNullOrEmpty (_pvpRank)) {
			TelsavanSocket.SimpleMessageWithCallBack (this.gameObject, SwordmanCommand.GetPvpTop20 (), LoadRank);
		}
	}

	public void LoadRank(string act, System.Exception err){
		if (null == err) {
			_pvpRank = act;
			// The reply is a JSON array of strings, one per entry; position i gets rank i+1.
			string[] rank = LitJson.JsonMapper.ToObject<string[]> (act);
			
			UIGrid ug = this.gameObject.transform.Find ("PvpRank/Ranks/View/Grid").GetComponent<UIGrid>();
			
			for (int i=0; i<rank.Length; i++) {
				PvpRankItem.MakePvpRankItem (rank[i], ug.gameObject, (i+1));
			}
			ug.Reposition();
		}
	}
	#endregion

	#region buy  pvp coin

	void TryBuyPvpCoin() {

		// With under 50 cash, the payment prompt replaces the purchase confirmation.
		if (StringUtils.GetIntValue (Swordman.Instance.Cash) < 50) {
			SwordmanTips.ShowTips (this.gameObject, 
			                           TextResource.Instance.FormatedText ("generic.not.have.enough.cash", new string[] { "购买5次挑战机会", "50" }), 
			                           SwordmanTips.Style.TwoButton,
			                           CallPayment);
			return;
		}

		SwordmanTips.ShowTips (this.gameObject, TextResource.Instance.Text("battle.buyBossCoinDetail"), 
		                       SwordmanTips.Style.TwoButton, BuyPvpCoin);

	}

	// buy pvpcoin
	void BuyPvpCoin(){
		TelsavanSocket.SimpleMessageWithCallBack (this.gameObject, SwordmanCommand.BuyPvpCoin(), BuyPvpCoinDone);
	}

	// buy pvpcoin done
	void BuyPvpCoinDone(string ret, System.Exception err){
		if (null == err) { 
			TelsavanToast.MakeToast(TextResource.Instance.Text("pvp.buyPvpCoinConfrim"), this.gameObject);
			UpdatePvpInfo ();
		}
	}
	#endregion
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	#region funcs
	IEnumerator ButtonFx(GameObject o){

		Transform ot = o.transform;
		Vector3 s = ot.localScale;
		// Scale rises from 1.02 to 1.16 in eight steps, then falls from 1.15 to 1.03 in seven, and
		// finally returns to the saved scale. The values are absolute, not relative to the saved
		// scale.
		for (int i=1; i<9; i++) { 
			float sc = 1.0f + 0.02f*i;
			ot.localScale = new Vector3(sc, sc, sc);
			yield return  new WaitForSeconds(0.005f);
		}
		for (int i=0; i<7; i++) {
			float sc = 1.15f - 0.02f*i;
			ot.localScale = new Vector3(sc, sc, sc);
			yield return  new WaitForSeconds(0.005f);
		}
		ot.localScale = s;
	}

	void CallPayment(){
		Payment.MakePayment (this.gameObject);
	}
	#endregion
}
