/*
 * Builds and maintains a scrollable list of road rows from the player's Roads levels and per-level
 * definitions from RoadsDao, with one row for each road still below its maximum. Start fetches
 * road data from the server when it is missing, then builds the rows. Each row is named by its
 * road index, which clickRoad and updateRoadItem parse back. isFull decides whether a row's
 * condition is met, both for the status label and for granting a claim. A successful claim changes
 * the player's currencies, raises that road's level, reports to the server and redraws or removes
 * the row. Raising road 7 also redraws row 3.
 */
using UnityEngine;

public class RoadList : MonoBehaviour
{

		/// <summary>
		/// Own transform, the root for every path lookup into the panel.
		/// </summary>
		private Transform _boxPanel;
		private UIGrid grid;
		/// <summary>
		/// Bonus text for rule-7 rows, indexed by the current Roads[7] level, so that level must
		/// stay within 0 to 11; for example, level 2 shows 150.
		/// </summary>
		private int[] ablityAdd = {50,100,150,200,250,300,350,400,450,500,550,600};

		// Use this for initialization
		private void Awake ()
		{
				// Renamed so RoadClick can locate this component with GameObject.Find.
				gameObject.name = "GodRoad";
				ApplicationInit.Init ();
		}

		// Use this for initialization
		void Start ()
		{
				_boxPanel = gameObject.transform;
				// Without cached road levels, the list is built only in the server reply callback.
				if (Swordman.Instance.Roads == null) {
					TelsavanSocket.SendSingleMessage (gameObject, UserCommand.RoadsInfo (), new EventDelegate.Callback (initList));
				} else {
					initList();
				}
		}

		private void initList ()
		{
			grid = _boxPanel.Find ("panel/List/View/Grid").GetComponent<UIGrid> ();
			grid.repositionNow = true;
			// Road 7 is created before the loop, and the loop stops one index short of the end of
			// roadsMax; with eight maxima, it covers 0 to 6.
			initItme (7);
			for (int i = 0; i < Swordman.Instance.roadsMax.Length-1; i++) {							//从0开始，修行的最高级是7
					initItme (i);
			}
		}

		private void initItme (int i)
		{
				// Roads at their maximum get no row. The definition looked up is for the next
				// level, and both arguments are 1-based: road 0 at level 2 uses getRoads(1, 3).
				if (Swordman.Instance.Roads [i] < Swordman.Instance.roadsMax [i]) {
						GameObject go = UILoader.load ("Prefab/RoadItem", grid.gameObject);
						// Using the index as the name is how clicks and updates find the road
						// again.
						go.name = "" + i;
						Roads roads = RoadsDao.getRoads (i + 1, Swordman.Instance.Roads [i] + 1);
						go.transform.Find ("icon").GetComponent<UI2DSprite> ().sprite2D = SpriteUtil.GetSprite ("Item/" + roads.icon);
						go.transform.Find ("name").GetComponent<UILabel> ().text = roads.name;
						go.transform.Find ("detail").GetComponent<UILabel> ().text = roads.comment;
						// Item rows show up to three [id, count] pairs from the JSON item list and
						// hide unused slots and the text reward.
						if (roads.rule != 7) {
								for (int j = 0; j < 3; j++) {
										GameObject curItem = go.transform.Find ("Item" + j).gameObject;
										curItem.SetActive (false);
										if (j < roads.item.Count) {
												curItem.SetActive (true);
												curItem.GetComponent<UI2DSprite> ().sprite2D = SpriteUtil.GetSprite ("Item/" + roads.item [j][0]);
												curItem.transform.Find ("Label").GetComponent<UILabel> ().text = roads.item [j][1].ToString ();
										}
								}
								go.transform.Find ("rewardL").gameObject.SetActive (false);
						} else {
								// Rule-7 rows hide all item slots and show the stat bonus text
								// instead.
								for (int j = 0; j < 3; j++) {
										GameObject curItem = go.transform.Find ("Item" + j).gameObject;
										curItem.SetActive (false);
								}
								UILabel reward = go.transform.Find ("rewardL").GetComponent<UILabel>();
								reward.text = "五项基础属性各加"+ablityAdd[Swordman.Instance.Roads[7]];
								go.transform.Find ("rewardL").gameObject.SetActive (true);
						}
				
			
						bool isfull = isFull (roads);
						UILabel status = go.transform.Find ("Status").GetComponent<UILabel> ();
						UIButton btn = go.transform.GetComponent<UIButton> ();
						TweenAlpha tween = go.transform.Find ("Status").GetComponent<TweenAlpha> ();
						// Claimable rows get a green label that pulses through the alpha tween;
						// other rows get a red label that stays still.
						if (isfull) {
								status.text = "可领取";
								tween.enabled = true;
								status.color = UnityEngine.Color.green;
						} else {
								status.text = "未完成";
								tween.enabled = false;
								status.color = UnityEngine.Color.red;
						}
				}
		}

		public void clickRoad(GameObject go){
				// The row name is the road index set when the row was built.
				int i = int.Parse (go.name);
				// This is the same definition the row displays, since the level has not changed
				// yet.
				Roads roads = RoadsDao.getRoads (i + 1, Swordman.Instance.Roads [i] + 1);
				bool isfull = isFull (roads);
				if (isfull) {
						if (roads.rule != 7) {
								// Each reward pair adds its count to the currency its type code
								// selects; unknown codes are skipped.
								for (int j = 0; j < roads.item.Count; j++) {
										int type = StringUtils.GetIntValue (roads.item [j][0].ToString ());
										int number = StringUtils.GetIntValue (roads.item [j][1].ToString ());
										switch (type) {
										case 200://mai
												Swordman.Instance.Meridians = StringUtils.IncreaseIntValue (Swordman.Instance.Meridians, number);
												break;
										case 202://coin
												Swordman.Instance.Coin = StringUtils.IncreaseIntValue (Swordman.Instance.Coin, number);
												break;
										case 203://power
												Swordman.Instance.Power = StringUtils.IncreaseIntValue (Swordman.Instance.Power, number);
												break;
										case 205://cash
												Swordman.Instance.Cash = StringUtils.IncreaseIntValue (Swordman.Instance.Cash, number);
												break;
										default:
												break;
										}
								}
								TelsavanToast.MakeToast ("获取奖励成功！", gameObject);
						} else {
								// Rule 7 spends exactly what isFull required: n*10 coin and n
								// power.
								Swordman.Instance.Coin = StringUtils.IncreaseIntValue (Swordman.Instance.Coin, -(roads.n*10));
								Swordman.Instance.Power = StringUtils.IncreaseIntValue (Swordman.Instance.Power, -roads.n);
								TelsavanToast.MakeToast ("境界提升成功！", gameObject);
						}
						GameMaster.BorcastGameMaster (GameMaster.MasterResponse.RefreshDashBoard);
						// The level is raised after the rewards and before updateRoadItem, so the
						// row is redrawn for the following level, while the server message still
						// carries the claimed definition.
						Swordman.Instance.Roads [i] = Swordman.Instance.Roads [i] + 1;
						TelsavanSocket.SendMessageSilently (UserCommand.getRoadsReward (roads));
						updateRoadItem (go);
				} else {
						TelsavanToast.MakeToast ("条件不足！", gameObject);
				}
		}

		/// <summary>
		/// Redraws an existing row the same way initItme builds one, or removes it once the road
		/// reaches its maximum.
		/// </summary>
		private void updateRoadItem (GameObject go)
		{
				int i = int.Parse (go.name);
				if (Swordman.Instance.Roads [i] < Swordman.Instance.roadsMax [i]) {
						Roads roads = RoadsDao.getRoads (i + 1, Swordman.Instance.Roads [i] + 1);
						go.transform.Find ("icon").GetComponent<UI2DSprite> ().sprite2D = SpriteUtil.GetSprite ("Item/" + roads.icon);
						go.transform.Find ("name").GetComponent<UILabel> ().text = roads.name;
						go.transform.Find ("detail").GetComponent<UILabel> ().text = roads.comment;
						if(roads.rule != 7){
						for (int j = 0; j < 3; j++) {
								GameObject curItem = go.transform.Find ("Item" + j).gameObject;
								curItem.SetActive (false);
								if (j < roads.item.Count) {
										curItem.SetActive (true);
										curItem.GetComponent<UI2DSprite> ().sprite2D = SpriteUtil.GetSprite ("Item/" + roads.item [j][0]);
										curItem.transform.Find ("Label").GetComponent<UILabel> ().text = roads.item [j][1].ToString ();
								}
						}
						go.transform.Find ("rewardL").gameObject.SetActive (false);
						}else{
								for (int j = 0; j < 3; j++) {
										GameObject curItem = go.transform.Find ("Item" + j).gameObject;
										curItem.SetActive (false);
								}
								UILabel reward = go.transform.Find ("rewardL").GetComponent<UILabel>();
								reward.text = "五项基础属性各加"+ablityAdd[Swordman.Instance.Roads[7]];
								go.transform.Find ("rewardL").gameObject.SetActive (true);
						}
					
						bool isfull = isFull (roads);
						UILabel status = go.transform.Find ("Status").GetComponent<UILabel> ();
						UIButton btn = go.transform.GetComponent<UIButton> ();
						TweenAlpha tween = go.transform.Find ("Status").GetComponent<TweenAlpha> ();
						if (isfull) {
								status.text = "可领取";
								tween.enabled = true;
								status.color = UnityEngine.Color.green;
						} else {
								status.text = "未完成";
								tween.enabled = false;
								status.color = UnityEngine.Color.red;
						}
				} else {
						// DestroyImmediate takes the row out of the grid's children now, so
						// Reposition closes the gap in the same frame; Destroy would defer the
						// removal to the end of the frame.
						DestroyImmediate (go);
						grid.Reposition ();
				}
				// Row 3's rule compares Roads[3] with Roads[7], so it is redrawn here. The index
				// was read before any destroy, so this also runs when row 7 was just removed.
				if (i == 7) {															//当为境界提升成功时需要立刻刷新修行道路
					Transform next = _boxPanel.Find ("panel/List/View/Grid/3");
					if(next != null){
						updateRoadItem (next.gameObject);
					}
				}
		}

		/// <summary>
		/// Maps a definition's rule to a check on the player's state; rule 6 and unknown rules are
		/// never met.
		/// </summary>
		private bool isFull (Roads roads)
		{
				bool isfull = false;
				switch (roads.rule) {
				case 0:
						isfull = (Swordman.Instance.Roads [0] == 0);										//领取修行者信物
						break;
				case 1:
						isfull = (Swordman.Instance.GetVIP () >= roads.n);									//vip等级达到
						break;
				case 2:
						isfull = (StringUtils.GetIntValue (Swordman.Instance.Step) >= roads.n);		//攀登至x
						break;
				case 3:
						// Claimable while road 3 trails road 7's level.
						isfull = Swordman.Instance.Roads [3] < Swordman.Instance.Roads [7];
						break;
				case 4:
						// Rules 4 and 5 compare Jinmai entries 7 and 8 with n.
						isfull = Swordman.Instance.Jinmai [7] >= roads.n;
						break;
				case 5:
						isfull = Swordman.Instance.Jinmai [8] >= roads.n;
						break;
				case 6:
						break;
				case 7:						//境界提升
						// Coin and Power are parsed from strings; for example, n = 5 needs at
						// least 50 coin and 5 power.
						isfull = (StringUtils.GetIntValue (Swordman.Instance.Coin) >= roads.n*10) && (StringUtils.GetIntValue (Swordman.Instance.Power) >= roads.n);
						break;
				default:
						break;
				}
						return isfull;
		}

		/// <summary>
		/// Plays the opening scale and alpha tweens backwards, and the alpha tween's finish
		/// callback then destroys the whole list object.
		/// </summary>
		public void close(){
			var panel = _boxPanel.Find ("panel").GetComponent<TweenScale>();
			var alpha = _boxPanel.Find ("panel").GetComponent<TweenAlpha> ();
			alpha.SetOnFinished(new EventDelegate.Callback (exit));
			panel.PlayReverse ();
			alpha.PlayReverse ();
		}
	
		private void exit ()
		{
				Destroy (gameObject);
		}
}
