/*
 * Drives the three-card item pick shown after a stage, and the paid extra picks that follow it.
 * Init lays out three item icons and resets the cards. Update then steps a timed state machine
 * that drops the icons in, covers them with boxes, gathers and flips the cards, spreads them out
 * again and enables clicks. A card click, or an automatic pick when GetContinueLife() is true,
 * starts a white flash, and midway through the flash SetCard reveals itemlist[fixitemcount] on
 * that card. Each paid extra pick goes through ContinueBoxSelect, then a save coroutine, then
 * FinishContinueBox, and reuses the same flash path. resultStart hands control back to GameManager
 * once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemSelect_New : MonoBehaviour {
	public UISprite[] img_upitem = new UISprite[3];
	public UILabel[] label_upitemcount = new UILabel[3];
	public TweenPosition[] tween_up = new TweenPosition[3];
	public TweenScale[] tween_scale = new TweenScale[3];
	public UISprite[] card_img_back = new UISprite[3];
	public TweenPosition[] card_tween = new TweenPosition[3];
	public UISprite[] card_img_item = new UISprite[3];
	public UILabel[] card_label_name = new UILabel[3];
	public UISprite[] card_effect_blue = new UISprite[3];
	public UISprite[] card_effect_out = new UISprite[3];
	public GameObject[] card_btn_buy = new GameObject[3];
	public GameObject[] card_box_on = new GameObject[3];
	public GameObject[] card_box_empty = new GameObject[3];
	public GameObject btn_next;
	public GameObject[] card_cashprice = new GameObject[3];
	public UILabel[] card_label_cashprice = new UILabel[3];

	public UISprite whiteeffect;

	private string realItemName = string.Empty;
	private int realItemCount;

	/// <summary>
	/// Index into itemlist and itemcount of the item the next reveal shows. Init sets it, and
	/// ContinueBoxSelect re-chooses it.
	/// </summary>
	private int fixitemcount;
	private string[] itemlist = new string[3];
	private int[] itemcount = new int[3];

	/// <summary>
	/// Frame counter for the blue effect, always kept within 0 to 41.
	/// </summary>
	private int bluenum;
	private Color outColor = Color.white;
	private float blue_effect_time;
	/// <summary>
	/// Per-tick alpha step for the outline effect. Its sign flips to make the alpha pulse.
	/// </summary>
	private float outspeed = 0.02f;
	private float out_effect_time;

	/// <summary>
	/// selecttime counts unscaled time toward selectmaxtime while timecheck is true. When it gets
	/// there, state advances by one and timecheck drops, so the new state's case runs.
	/// </summary>
	private float selecttime;
	private float selectmaxtime = 0.3f;
	private bool timecheck = true;


	/// <summary>
	/// Starts at -1, so the first wait of 0.3 s moves the machine into state 0.
	/// </summary>
	private int state = -1;

	/// <summary>
	/// Sub-state machine used inside state 1 for the box pop. It is timed the same way as
	/// selecttime.
	/// </summary>
	private float boxtime;
	private float boxmaxtime = 0;
	private bool boxtimecheck = false;
	private int boxstate = 0; 

	/// <summary>
	/// Flip animation frame (0 to 9) and the number of completed flip loops, used in state 5.
	/// </summary>
	private int cardBackIndex = 0;
	private int tempindex = 0;

	private float temptime;
	private float tempmaxtime = 0f;
	private bool whiteAni;

	/// <summary>
	/// Makes sure SetCard runs only once per flash, even though the flash takes several frames
	/// after crossing the scale threshold.
	/// </summary>
	private bool realchange = false;
	/// <summary>
	/// Tier of the next paid pick. It forms the gamedataList key, e.g. "resultadd_ingame_1", and it
	/// grows after each purchase.
	/// </summary>
	private int resultAdd = 1;

	private int selectBox = 0;
	private GameObject selectContinueBoxObj;

	private bool resultClick = false;

	/// <summary>
	/// mylist holds the item indices already revealed, clicklist the card slots already opened, and
	/// nolist the item indices still available during one paid pick.
	/// </summary>
	private List<int> mylist = new List<int>();
	private List<int> clicklist = new List<int>();
	private List<int> nolist = new List<int>();
	/// <summary>
	/// Relative weights of item indices 0, 1 and 2 when a paid pick chooses among the items not yet
	/// revealed.
	/// </summary>
	private int[] itemrand = {10,30,60};

	private void Start() {
	}

	/// <summary>
	/// Stores the item set and resets every card to a closed, unclickable back. The icon and count
	/// of each item are then shown above its slot. The icon is chosen from the name's prefix before
	/// '_': for example "gold_100" gives "gold", and a numeric prefix such as "2" gives "piece_"
	/// plus Constants.NAMELIST_CHAR[2]. A numeric prefix of 4 or more is used directly as the
	/// sprite name. A prefix that is neither one of the named cases nor a number makes int.Parse
	/// throw.
	/// </summary>
	public void Init(string[] _itemlist, int[] _itemcount, int _fixitemnum, string _realitem, int _realitemcount) {
		fixitemcount = _fixitemnum;

		realItemName = _realitem;
		realItemCount = _realitemcount;
		
		itemlist = _itemlist;
		itemcount = _itemcount;
		
		whiteeffect.enabled = false;
		
		btn_next.SetActive(false);
		for(int i=0; i<3; i++) {
			card_img_back[i].GetComponent<BoxCollider>().enabled = false;
			card_img_item[i].enabled = false;
			card_label_name[i].enabled = false;
			card_effect_blue[i].enabled = false;
			card_effect_out[i].enabled = false;
			card_btn_buy[i].SetActive(false);
			card_box_on[i].SetActive(false);
			card_box_empty[i].SetActive(true);
			card_cashprice[i].SetActive(false);
		}
		for(int i=0; i<3; i++) {
			card_img_back[i].atlas = GameManager.Instance.GetNGUIAtlas("game");
			card_img_back[i].spriteName = "itemselect_card";
			card_img_back[i].transform.localPosition = new Vector3(0, 0, 0);
		}
		for(int i=0; i<3; i++) {
			switch(_itemlist[i].Split('_')[0]) {
				case "gold":
					img_upitem[i].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
					img_upitem[i].spriteName = "bigitem_gold158";
					label_upitemcount[i].text = "x" + _itemcount[i];
					break;
				case "food":
					img_upitem[i].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
					img_upitem[i].spriteName = "bigitem_food158";
					label_upitemcount[i].text = "x" + _itemcount[i];
					break;
				case "darksoul":
					img_upitem[i].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
					img_upitem[i].spriteName = "darksoul_158";
					label_upitemcount[i].text = "x" + _itemcount[i];
					break;
				case "sotang":
					img_upitem[i].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
					img_upitem[i].spriteName = "bigitem_sotang_158";
					label_upitemcount[i].text = "x" + _itemcount[i];
					break;
				case "x":
					img_upitem[i].atlas = GameManager.Instance.GetNGUIAtlas("game");
					img_upitem[i].spriteName = "ggang";
					label_upitemcount[i].text = string.Empty;
					break;
				default:
					if(int.Parse(_itemlist[i].Split('_')[0]) < 4) {
						img_upitem[i].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
						img_upitem[i].spriteName = "piece_" + Constants.NAMELIST_CHAR[int.Parse(_itemlist[i].Split('_')[0])];
						label_upitemcount[i].text = "x" + _itemcount[i];
					}
					else {
						img_upitem[i].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
						img_upitem[i].spriteName = _itemlist[i].Split('_')[0];
						label_upitemcount[i].text = "x" + _itemcount[i];
					}
					break;
			}
			img_upitem[i].MakePixelPerfect();
			label_upitemcount[i].MakePixelPerfect();
			img_upitem[i].transform.localScale = Vector3.one * 0.5f;
		}
	}

	/// <summary>
	/// Animates the two glow layers. Every 0.05 s each card takes the next blue frame in turn, so
	/// cards 0, 1 and 2 show consecutive frames and the counter wraps after 41. The outline alpha
	/// moves by outspeed once per card and reverses at the top (1) and the bottom (0.4).
	/// </summary>
	private void RealCardEffect() {
		blue_effect_time += Time.deltaTime;
		if(blue_effect_time > 0.05f) {
			for(int i=0; i<3; i++) {
				card_effect_blue[i].spriteName = "bigobjeffect_0_" + bluenum;
				bluenum++;
				if(bluenum > 41) {
					bluenum = 0;
				}
			}
			blue_effect_time = 0;
		}

		out_effect_time += Time.deltaTime;
		if(out_effect_time > 0.02f) {
			for(int i=0; i<3; i++) {
				outColor.a += outspeed;
				card_effect_out[i].color = outColor;

				if(outspeed > 0 && outColor.a >= 1) {
					outspeed = -outspeed;
				}
				else if(outspeed < 0 && outColor.a <= 0.4f) {
					outspeed = -outspeed;
				}
			}
		}
	}

	private void Update() {
		RealCardEffect();

		// While timecheck is true, only the wait runs. When it is false, the current state's case
		// runs, and most cases either set timecheck with a new selectmaxtime or bump state
		// directly.
		if(timecheck) {
			selecttime += RealTime.deltaTime;
			if(selecttime >= selectmaxtime) {
				state++;
				timecheck = false;
				selecttime = 0;
			}
		}
		else {
			switch(state) {
				// Slides the three icons from y = 100 down to y = 0 at x = -280, 0 and 280, then
				// waits 1 s.
				case 0:
					for(int i=0; i<3; i++) {
						tween_up[i].from = new Vector3(280 * (i-1), 100, 0);
						tween_up[i].to = new Vector3(280 * (i-1), 0, 0);
						tween_up[i].duration = 0.1f;
						tween_up[i].ResetToBeginning();
						tween_up[i].PlayForward();
					}
					timecheck = true;
					selectmaxtime = 1;
					break;
				case 1:
					// Same timing scheme as the outer wait, but it advances boxstate.
					if(boxtimecheck) {
						boxtime += RealTime.deltaTime;
						if(boxtime >= boxmaxtime) {
							boxstate++;
							boxtimecheck = false;
							boxtime = 0;
						}
					}

					switch(boxstate) {
						case 0:
							for(int i=0; i<3; i++) {
								img_upitem[i].gameObject.SetActive(false);
								label_upitemcount[i].gameObject.SetActive(false);
							}
							boxstate++;
							break;
						// Shows the boxes at 1.3x scale. It then waits 0.1 s before the grow step.
						case 1:
							for(int i=0; i<3; i++) {
								card_box_on[i].gameObject.SetActive(true);
								card_box_on[i].transform.localScale = Vector3.one * 1.3f;
							}
							boxtimecheck = true;
							boxmaxtime = 0.1f;
							break;
					// Grows the boxes at 5 units/s until they pass 1.5x, then plays the pop sound
					// once.
					case 2:
						for(int i=0; i<3; i++) {
							card_box_on[i].transform.localScale += Vector3.one * RealTime.deltaTime * 5;
						}
						if(card_box_on[0].transform.localScale.x > 1.5f) {
							boxstate++;

							AudioManager.Instance.Play(52, false, "effect", 1);
						}
						break;
					// Shrinks the boxes at 10 units/s and snaps them to exactly 1 once they reach
					// 1 or less.
					case 3:
						for(int i=0; i<3; i++) {
							card_box_on[i].transform.localScale -= Vector3.one * RealTime.deltaTime * 10;
						}
						if(card_box_on[0].transform.localScale.x <= 1.0f) {
							for(int i=0; i<3; i++) {
								card_box_on[i].transform.localScale
									= Vector3.one;
							}
							boxstate++;
						}
						break;
					// Hides the empty frames, then waits 0.1 s to leave state 1.
					case 4:
						for(int i=0; i<3; i++) {
							card_box_empty[i].gameObject.SetActive(false);
						}
						timecheck = true;
						selectmaxtime = 0.1f;
						break;
					}
					break;
				case 2:
					state++;
					break;
				// States 3 and 4 slide the left card, then the right card, onto the center over
				// 0.05 s each.
				case 3:
					AudioManager.Instance.Play(49, false, "effect", 5);
					card_tween[0].ResetToBeginning();
					card_tween[0].from = card_tween[0].from;
					card_tween[0].to = new Vector3(0, 0, 0);
					card_tween[0].duration = 0.05f;
					card_tween[0].PlayForward();
					timecheck = true;
					selectmaxtime = 0.1f;
					break;
				case 4:
					AudioManager.Instance.Play(49, false, "effect", 3);
					card_tween[2].ResetToBeginning();
					card_tween[2].from = card_tween[2].from;
					card_tween[2].to = new Vector3(0, 0, 0);
					card_tween[2].duration = 0.05f;
					card_tween[2].PlayForward();
					timecheck = true;
					selectmaxtime = 0.1f;
					break;
				// Plays the flip frames itemselect_ani_0 to 9 at one frame per 0.02 s or more,
				// twice through (tempindex 0 and 1), with the sound on the very first frame. It
				// then restores the plain card back.
				case 5:
					temptime += RealTime.deltaTime;
					for(int i=0; i<3; i++) {
						card_img_back[i].spriteName = "itemselect_ani_" + cardBackIndex;
						card_box_on[i].SetActive(false);
					}
					if(cardBackIndex == 0 && tempindex == 0) {
						AudioManager.Instance.Play(51, false, "effect", 3);
					}
					if(temptime > 0.02f) {
						cardBackIndex++;
						temptime = 0;
					}
					if(cardBackIndex > 9) {
						cardBackIndex = 0;
						tempindex++;
					}
					if(tempindex > 1) {
						for(int i=0; i<3; i++) {
							card_img_back[i].spriteName = "itemselect_card";
						}
						state++;
					}
					break;
				// States 6 and 7 bring the boxes back and spread the left and right cards from
				// card 1's start to x = -280 and x = 280.
				case 6:
					AudioManager.Instance.Play(52, false, "effect", 3);
					for(int i=0; i<3; i++) {
						card_box_empty[i].gameObject.SetActive(true);
						card_box_on[i].gameObject.SetActive(true);
					}
					card_box_on[0].SetActive(true);
					card_tween[0].ResetToBeginning();
					card_tween[0].from = card_tween[1].from;
					card_tween[0].to = new Vector3(-280, 0, 0);
					card_tween[0].duration = 0.1f;
					card_tween[0].PlayForward();
					timecheck = true;
					selectmaxtime = 0.1f;
					break;
				case 7:
					AudioManager.Instance.Play(52, false, "effect", 3);
					card_box_on[2].SetActive(true);
					card_tween[2].ResetToBeginning();
					card_tween[2].from = card_tween[1].from;
					card_tween[2].to = new Vector3(280, 0, 0);
					card_tween[2].duration = 0.1f;
					card_tween[2].PlayForward();
					timecheck = true;
					selectmaxtime = 0.1f;
					break;
				case 8:
					for(int i=0; i<3; i++) {
						card_img_back[i].GetComponent<BoxCollider>().enabled = true;
					}
					state++;
					break;
				// With GetContinueLife() true, a card is picked at random: Range(1, 4) yields 1, 2
				// or 3. state then becomes 10, which no case handles, so the machine stops here.
				case 9:
					if(CommonValue.Instance.GetContinueLife()) {
						BoxSelect("real_item" +UnityEngine.Random.Range(1, 4));
					}
					state++;
					break;
			}
		}

		// The flash grows at 8 units/s. Past 2.5x it reveals the card once and starts fading alpha
		// at 8 per second. At zero alpha it ends, and it goes straight to results when
		// GetContinueLife() is true.
		if(whiteAni) {
			whiteeffect.transform.localScale += Vector3.one * Time.deltaTime * 8;
			if(whiteeffect.transform.localScale.x > 2.5f) {
				if(!realchange) {
					realchange = true;
					SetCard(selectBox, itemlist[fixitemcount], itemcount[fixitemcount]);
				}

				whiteeffect.alpha -= Time.deltaTime * 8;
			}
			if(whiteeffect.alpha <= 0) {
				whiteeffect.enabled = false;
				whiteAni = false;

				if(CommonValue.Instance.GetContinueLife()) {
					resultStart();
				}
			}
		}
	}

	/// <summary>
	/// Reveals itemName and its count on card cardNum, using the same prefix rules as Init, with a
	/// localized or item-table title. Every card not yet in clicklist then gets a buy button and a
	/// price for the current resultAdd tier, and unopened cards keep their buttons after each
	/// reveal.
	/// </summary>
	private void SetCard(int cardNum, string itemName, int itemCount) {
		card_box_empty[cardNum].SetActive(false);
		card_img_back[cardNum].atlas = GameManager.Instance.GetNGUIAtlas("game");
		card_img_back[cardNum].spriteName = "itemselect_card";
		card_img_back[cardNum].MakePixelPerfect();
		card_box_on[cardNum].SetActive(false);
		switch(itemName.Split('_')[0]) {
			case "gold":
				card_img_item[cardNum].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
				card_img_item[cardNum].spriteName = "bigitem_gold158";
				card_label_name[cardNum].text = Language.Instance.GetText(339) + "\nx" + itemCount;
				break;
			case "food":
				card_img_item[cardNum].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
				card_img_item[cardNum].spriteName = "bigitem_food158";
				card_label_name[cardNum].text = Language.Instance.GetText(340) + "\nx" + itemCount;
				break;
			case "darksoul":
				card_img_item[cardNum].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
				card_img_item[cardNum].spriteName = "darksoul_158";
				card_label_name[cardNum].text = Language.Instance.GetText(561) + "\nx" + itemCount;
				break;
			case "sotang":
				card_img_item[cardNum].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
				card_img_item[cardNum].spriteName = "bigitem_sotang_158";
				card_label_name[cardNum].text = Language.Instance.GetText(642) + "\nx" + itemCount;
				break;
			case "x":
				card_img_item[cardNum].atlas = GameManager.Instance.GetNGUIAtlas("game");
				card_img_item[cardNum].spriteName = "ggang";
				card_label_name[cardNum].text = string.Empty;
				break;
			default:
				if(int.Parse(itemName.Split('_')[0]) < 4) {
					card_img_item[cardNum].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
					card_img_item[cardNum].spriteName = "piece_" + Constants.NAMELIST_CHAR[int.Parse(itemName.Split('_')[0])];
					card_label_name[cardNum].text = DataBase.Instance.itemInfoList[itemName.Split('_')[0]].title
					+ "\nx" + itemCount;
				}
				else{
					card_img_item[cardNum].atlas = GameManager.Instance.GetNGUIAtlas("bigicon");
					card_img_item[cardNum].spriteName = itemName.Split('_')[0];
					card_label_name[cardNum].text = DataBase.Instance.itemInfoList[itemName.Split('_')[0]].title
					+ "\nx" + itemCount;
				}
				break;
		}

		
		card_img_item[cardNum].enabled = true;
		card_img_item[cardNum].MakePixelPerfect();
		card_img_item[cardNum].transform.localScale = Vector3.one;
		
		card_label_name[cardNum].enabled = true;
		card_label_name[cardNum].MakePixelPerfect();

		card_effect_blue[cardNum].enabled = true;
		card_effect_out[cardNum].enabled = true;

		for(int i=0; i<3; i++) {
			if(clicklist.Contains(i)) {
				card_btn_buy[i].SetActive(false);
				card_cashprice[i].SetActive(false);
			}
			else {
				card_btn_buy[i].GetComponent<BoxCollider>().enabled = true;
				card_btn_buy[i].SetActive(true);
				card_cashprice[i].SetActive(true);
				if(DataBase.Instance.selectstage == "daily") {
					card_cashprice[i].transform.Find("label").GetComponent<UILabel>().text = DataBase.Instance.gamedataList["resultadd_daily_" + resultAdd] + "";
				} else {
					card_cashprice[i].transform.Find("label").GetComponent<UILabel>().text = DataBase.Instance.gamedataList["resultadd_ingame_" + resultAdd] + "";
				}
			}
		}

		btn_next.SetActive(true);
	}

	/// <summary>
	/// Ignored while GetContinueLife() is true, since state 9 picks a card automatically in that
	/// case. Otherwise the card's object name selects the slot.
	/// </summary>
	private void BoxSelect(GameObject g) {
		if(CommonValue.Instance.GetContinueLife()) {
			return;
		}

		BoxSelect(g.name);
	}

	/// <summary>
	/// Records the item being revealed, maps "real_item1" to "real_item3" onto slot 0 to 2 and
	/// moves the flash over that slot. Any other name leaves selectBox at its previous value. All
	/// card colliders are disabled so that only one pick happens per flash.
	/// </summary>
	private void BoxSelect(string str) {
		mylist.Add(fixitemcount);

		switch(str) {
			case "real_item1":
				selectBox = 0;
				whiteeffect.transform.localPosition = new Vector3(-280, 0, 0);
				break;
			case "real_item2":
				selectBox = 1;
				whiteeffect.transform.localPosition = new Vector3(0, 0, 0);
				break;
			case "real_item3":
				selectBox = 2;
				whiteeffect.transform.localPosition = new Vector3(280, 0, 0);
				break;
		}
		
		clicklist.Add(selectBox);

		for(int i=0; i<3; i++) {
			card_img_back[i].GetComponent<BoxCollider>().enabled = false;
		}

		AudioManager.Instance.Play(50, false, "effect", 1);

		whiteAni = true;
		whiteeffect.enabled = true;
		whiteeffect.alpha = 1;
		realchange = false;
		whiteeffect.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Buy buttons are disabled first, so the purchase cannot be started twice. The next item comes
	/// from the indices not yet in mylist, weighted by itemrand. For example, if only index 2 was
	/// revealed, then nolist = {0, 1} and sumrand = 40, so a roll below 10 (a 25% chance) gives
	/// index 0 and anything else gives index 1. With one index left it is taken directly. With none
	/// left, fixitemcount stays unchanged.
	/// </summary>
	private void ContinueBoxSelect(GameObject g) {
		for(int i=0; i<3; i++) {
			card_btn_buy[i].GetComponent<BoxCollider>().enabled = false;
		}
		int sumrand = 0;
		nolist.Clear();
		for(int i=0; i<3; i++) {
			if(!mylist.Contains(i)) {
				sumrand += itemrand[i];
				nolist.Add(i);
			}
		}
		if(nolist.Count == 2) {
			int rand = UnityEngine.Random.Range(0, sumrand);
			if(rand < itemrand[nolist[0]]) {
				fixitemcount = nolist[0];
			} else {
				fixitemcount = nolist[1];
			}
		} else if(nolist.Count == 1) {
			fixitemcount = nolist[0];
		}

		int i_price = 0;
		if(DataBase.Instance.selectstage == "daily") {
			i_price = int.Parse(DataBase.Instance.gamedataList["resultadd_daily_" + resultAdd]);
		} else {
			i_price = int.Parse(DataBase.Instance.gamedataList["resultadd_ingame_" + resultAdd]);
		}

		// The button's parent is kept as the card to reveal once the purchase callback arrives.
		selectContinueBoxObj = g.transform.parent.gameObject;

		StartCoroutine(SaveLoadManager.Instance.AddBuyGameItem(i_price, itemlist[fixitemcount].Split('_')[0], itemcount[fixitemcount], FinishContinueBox));
	}

	/// <summary>
	/// Runs as the callback of AddBuyGameItem. It moves to the next price tier, adds the bought
	/// count to GameManager.addBuyItemList under the item prefix (creating the entry if it is
	/// missing), and then replays the reveal on the saved card.
	/// </summary>
	private void FinishContinueBox() {
		resultAdd++;
		if(GameManager.Instance.addBuyItemList.ContainsKey(itemlist[fixitemcount].Split('_')[0])) {
			GameManager.Instance.addBuyItemList[itemlist[fixitemcount].Split('_')[0]] += itemcount[fixitemcount];
		} else {
			GameManager.Instance.addBuyItemList.Add(itemlist[fixitemcount].Split('_')[0], itemcount[fixitemcount]);
		}
		BoxSelect(selectContinueBoxObj);
	}
	
	/// <summary>
	/// resultClick lets this run only once, even if both the flash end and a button call it.
	/// </summary>
	public void resultStart() {
		if(resultClick) {
			return;
		}
		resultClick = true;

		GameManager.Instance.resultStart();
		gameObject.SetActive(false);
	}
}
