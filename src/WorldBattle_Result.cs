/*
 * Shows the world-battle result screen after a battle ends, then lets the player start another
 * battle or convert the loot between gold and food. Before Start runs, Init must have stored the
 * loot totals, because the StartResult coroutine reads them while it reveals the screen step by
 * step on timed waits. The two exchange click handlers fill in the exchange panel and record the
 * direction and amounts in shared fields. ExchangeStart later sends those same fields to the
 * server and redraws the labels from them. Update slowly lowers the volume of the music source
 * that StartResult picked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the battle outcome, counters and building list from menuMng and its buildMng. It writes
/// the bugle score and the gold and food properties through the save manager.
/// </summary>
public class WorldBattle_Result : MonoBehaviour {

	/// <summary>
	/// Holds the battle outcome, bugle delta, dead-soldier counts, item rewards and popup helper
	/// that this screen reads.
	/// </summary>
	public WorldBattle_Manager menuMng;

	/// <summary>
	/// Line sprites that slide to x = 0 one after another. Element 0 moves before the title and the
	/// rest move after it, so the array needs at least one entry.
	/// </summary>
	public TweenPosition[] imgline;

	public UISprite resultTitle;
	public UISprite resultBack;
	public TweenPosition resultTitleTween;
	public GameObject btn_start;
	public GameObject btn_search;
	/// <summary>
	/// Parallel to boogleLabelObj, and both need at least five entries because StartResult writes
	/// indexes 0 to 4 directly.
	/// </summary>
	public GameObject[] boogleObj;
	public GameObject[] boogleLabelObj;
	public UILabel label_score;
	public UILabel label_complete;
	public UILabel label_gold;
	public UILabel label_food;
	public UILabel label_nosolidier;
	public GameObject btn_exchange_gold;
	public GameObject btn_exchange_food;
	/// <summary>
	/// Icon slots that are filled in order, one per soldier type with losses, so they must cover as
	/// many types as can have losses at once.
	/// </summary>
	public GameObject[] solidierIcon;
	public UISprite[] solidierImg;
	public UILabel[] solidierCount;
	public GameObject boogleRoot;
	public GameObject infoRoot;

	/// <summary>
	/// Music source that Update fades out; it stays null when neither track could be started.
	/// </summary>
	AudioSource bgmsource;
	/// <summary>
	/// Time gathered since the last volume step, reset to zero after each step.
	/// </summary>
	float voltime = 0.0f;
	/// <summary>
	/// Starting volume divided by 0.3; sets how long Update waits between steps.
	/// </summary>
	float volmount = 0.0f;

	/// <summary>
	/// Base loot amounts from Init. The exchange panel uses them as the full amount to convert.
	/// </summary>
	int rootgold;
	int rootfood;
	/// <summary>
	/// Extra amounts that StartResult only appends to the gold and food labels as "(+n)".
	/// </summary>
	int teargold;
	int tearfood;
	int bunninggold;
	int bunningfood;

	public GameObject label_inforesult;
	public GameObject[] resultitem_obj;
	public UISprite[] resultitem_img;
	public UILabel[] resultitem_label;

	public GameObject panel_exchange;
	public UILabel label_mymoney_up;
	public UILabel label_mymoney_down;
	public UISprite back_exchangemoney_up;
	public UISprite back_exchangemoney_down;
	public UISprite img_exchangemoney_up;
	public UISprite img_exchangemoney_down;
	public UILabel label_exchange_smalltitle;
	public UILabel label_exchange_tax;

	public GameObject bunning_gold;
	public GameObject bunning_food;

	/// <summary>
	/// Kept as a field but only used inside StartResult to walk the building list once.
	/// </summary>
	Dictionary<string, WorldBattle_Building>.Enumerator buildEnum;

	/// <summary>
	/// Direction and amounts of a pending exchange. The click handlers set them and ExchangeStart
	/// sends and reads them, so a click handler must run before ExchangeStart.
	/// </summary>
	string exchange_minustype;
	string exchange_plustype;
	int exchange_count_before;
	int exchange_count_after;
	/// <summary>
	/// Percentage of the source amount that is credited to the other resource.
	/// </summary>
	float exchange_per;


	// Use this for initialization
	void Start () {
		
		// Hides every section that StartResult reveals later, so the screen starts empty and the
		// reveal order holds.
		infoRoot.SetActive (false);
		boogleRoot.SetActive (false);

		panel_exchange.SetActive (false);

		btn_exchange_gold.SetActive (false);
		btn_exchange_food.SetActive (false);
	
		label_inforesult.SetActive(false);
		for (int i = 0; i < resultitem_obj.Length; i++) {
			resultitem_obj[i].SetActive(false);
		}

		// Picks the red lose style or the blue win style for the title, the background and every
		// line sprite.
		if (menuMng.iswin == false) {
			resultTitle.spriteName = "battle_lose";
			resultBack.spriteName = "checkback_red";
			for(int i = 0; i < imgline.Length ; i++){
				imgline[i].GetComponent<UISprite>().spriteName = "checkback_red_outline";
			}
		} else {
			resultTitle.spriteName = "battle_win";
			resultBack.spriteName = "checkback_blue";
			for(int i = 0; i < imgline.Length ; i++){
				imgline[i].GetComponent<UISprite>().spriteName = "checkback_blue_outline";
			}
		}

		// Friendly and revenge battles get no search button, so only the start button is left.
		if (CommonValue.Instance.worldbattle_isFriendly == true || CommonValue.Instance.worldbattle_isRevenge == true) {
			btn_search.SetActive (false);
		}

		resultTitle.MakePixelPerfect ();

		StartCoroutine ("StartResult");
	}


	/// <summary>
	/// Must run before Start's coroutine reaches the gold and food labels, because the values are
	/// only read there.
	/// </summary>
	public void Init(int _gold, int _food, int _tgold, int _tfood, int _bgold, int _bfood){
		rootgold = _gold;
		rootfood = _food;
		teargold = _tgold;
		tearfood = _tfood;
		bunninggold = _bgold;
		bunningfood = _bfood;
	}


	/// <summary>
	/// Runs the timed reveal: lines and title first, then badges, score, completion, gold, food,
	/// lost soldiers, exchange buttons and item rewards, and finally it slides the buttons in. Each
	/// wait adds 0.2 to 0.3 seconds between steps.
	/// </summary>
	IEnumerator StartResult(){
		bgmsource = null;
		
		// Tries track "7" first and falls back to track "8" when no source comes back.
		bgmsource = AudioManager.Instance.SetVolumeStart ("bgm", "7", 0.0f, 0.3f);
		if(bgmsource == null)
			bgmsource = AudioManager.Instance.SetVolumeStart ("bgm", "8", 0.0f, 0.3f);
		
		AudioManager.Instance.AllStopDelayMusic ();
		
		if (bgmsource != null) {
			// For example, a start volume of 0.3 gives volmount 1, so Update lowers the volume
			// about every 1/60 second.
			volmount = bgmsource.volume / 0.3f;
		}
		label_nosolidier.enabled = false;
		
		imgline [0].ResetToBeginning ();
		imgline [0].from = imgline[0].transform.localPosition;
		imgline [0].to = new Vector3 (0, imgline [0].transform.localPosition.y, 0);
		imgline [0].duration = 0.3f;
		imgline [0].PlayForward ();		
		
		yield return new WaitForSeconds (0.2f);
		
		if (menuMng.iswin == false) {
			AudioManager.Instance.Play (4, false, "effect", 1, -1, false, 0.0f);
		} else {
			AudioManager.Instance.Play (5, false, "effect", 1, -1, false, 0.0f);
		}
		
		resultTitleTween.ResetToBeginning ();
		resultTitleTween.from = resultTitleTween.transform.localPosition;
		resultTitleTween.to = new Vector3 (0, resultTitleTween.transform.localPosition.y, 0);
		resultTitleTween.duration = 0.3f;
		resultTitleTween.PlayForward ();
		
		yield return new WaitForSeconds (0.2f);

		for (int i = 1; i < imgline.Length; i++) {
			imgline [i].ResetToBeginning ();
			imgline [i].from = imgline[i].transform.localPosition;
			imgline [i].to = new Vector3 (0, imgline [i].transform.localPosition.y, 0);
			imgline [i].duration = 0.3f;
			imgline [i].PlayForward ();

			yield return new WaitForSeconds (0.2f);
		}

		yield return new WaitForSeconds (0.3f);

		boogleRoot.SetActive (true);

		for (int i = 0; i < boogleObj.Length; i++) {
			boogleObj [i].GetComponent<UISprite> ().spriteName = "worldbattle_result_back";
			boogleLabelObj[i].SetActive(false);
		}

		// Badge slots are fixed: 0 looter, 1 defence, 2 myzip, 3 conqueror, 4 fast win. The
		// tutorial lights all five.
		if(menuMng.isTutoing || menuMng.buildMng.checkLooter == true){
			boogleObj [0].GetComponent<UISprite> ().spriteName = "worldbattle_result_looter";
			boogleLabelObj[0].SetActive(true);
		}
		if(menuMng.isTutoing || menuMng.buildMng.checkDefence == true){
			boogleObj [1].GetComponent<UISprite> ().spriteName = "worldbattle_result_defence";
			boogleLabelObj[1].SetActive(true);
		}
		if(menuMng.isTutoing || menuMng.buildMng.checkMyzip == true){
			boogleObj [2].GetComponent<UISprite> ().spriteName = "worldbattle_result_myzip";
			boogleLabelObj[2].SetActive(true);
		}
		if(menuMng.isTutoing || menuMng.buildMng.checkConqueror == true){
			boogleObj [3].GetComponent<UISprite> ().spriteName = "worldbattle_result_conqueror";
			boogleLabelObj[3].SetActive(true);
		}
		if(menuMng.isTutoing || menuMng.buildMng.checkFast == true){
			boogleObj [4].GetComponent<UISprite> ().spriteName = "worldbattle_result_fastwin";
			boogleLabelObj[4].SetActive(true);
		}

		yield return new WaitForSeconds (0.3f);

		infoRoot.SetActive (true);

		// Shows the saved bugle value from before this battle, with the change in brackets. For
		// example, a saved value of 120 and a bugle of -15 show "120(-15)", and a bugle of 20
		// shows "120(+20)". The tutorial shows the value without the change.
		if (menuMng.isTutoing == true) {
			label_score.text = SaveLoadManager.Instance.GetSaveData ("bugle");
		} else {
			label_score.text = SaveLoadManager.Instance.GetSaveData ("bugle") + "(" + (menuMng.bugle > 0 ? "+" : string.Empty) +  menuMng.bugle + ")";
		}

		// Saves the sum even during the tutorial, so this line must stay after the label is built
		// or the label would show the updated value.
		SaveLoadManager.Instance.SetSaveData ("bugle", (int.Parse(SaveLoadManager.Instance.GetSaveData ("bugle")) + menuMng.bugle).ToString());

		yield return new WaitForSeconds (0.2f);

		buildEnum = menuMng.buildMng.realBuildingList.GetEnumerator ();

		// Counts buildings whose GetDead returns true.
		int lifebuild = 0;
		while (buildEnum.MoveNext ()) {
			if(buildEnum.Current.Value.GetDead() == true){
				lifebuild++;
			}
		}

		// The float ratio is cut to a whole percent. For example, 2 of 3 buildings gives 66.66,
		// shown as "66%".
		label_complete.text = (int)((float)lifebuild / (float)menuMng.buildMng.realBuildingList.Count * 100.0f ) + "%";

		yield return new WaitForSeconds (0.2f);

		label_gold.text = rootgold.ToString ();
		if (teargold > 0) {
			label_gold.text += "(+" + teargold + ")";
		}
		if (bunninggold > 0) {
			bunning_gold.SetActive (true);
			label_gold.text += "(+" + bunninggold + ")";		
		}

		// Red marks gold that earned nothing or a store already flagged as full; otherwise the
		// label is yellow.
		if(CommonValue.Instance.worldbattle_fullgold == true || rootgold == 0){
			label_gold.color = Constants.BUILDCOLOR_RED;
		}else{
			label_gold.color = Color.yellow;
		}

		yield return new WaitForSeconds (0.2f);

		label_food.text = rootfood.ToString ();
		if (tearfood > 0) {
			label_food.text += "(+" + tearfood + ")";
		}
		if (bunningfood > 0) {
			bunning_food.SetActive (true);
			label_food.text += "(+" + bunningfood + ")";		
		}

		if(CommonValue.Instance.worldbattle_fullfood == true || rootfood == 0){
			label_food.color = Constants.BUILDCOLOR_RED;
		}else{
			label_food.color = Color.yellow;
		}

		yield return new WaitForSeconds (0.2f);

		// Packs each of the 8 soldier types with losses into the next free icon slot. For example,
		// losses only in types 1 and 5 fill slots 0 and 1.
		int index = 0;	
		for (int i = 0; i < 8; i++) {
			if(menuMng.deadSolidier[i] > 0){
				solidierIcon[index].SetActive(true);
				solidierImg[index].spriteName = "sol_"+ Constants.NAMELIST_SOLIDIER[i];
				solidierCount[index].text = "x" + menuMng.deadSolidier[i];
				index++;
			}
		}

		if (index == 0) {
			label_nosolidier.enabled = true;
		}

		btn_exchange_gold.SetActive (true);
		btn_exchange_food.SetActive (true);

		// Exchange is only offered after a win that was neither friendly nor revenge.
		if (menuMng.iswin == false || CommonValue.Instance.worldbattle_isFriendly == true || CommonValue.Instance.worldbattle_isRevenge == true) {
			btn_exchange_gold.SetActive (false);
			btn_exchange_food.SetActive (false);
		}

		if (CommonValue.Instance.worldbattle_isFriendly == false) {
			// arrindex packs the rewards into consecutive slots, so when sotang is absent the red
			// socks take slot 0.
			int arrindex = 0;
			if (menuMng.iswin == true) {
				if (menuMng.bringsotang == true) {
					label_inforesult.SetActive(true);
					resultitem_obj[arrindex].SetActive(true);
					resultitem_label[arrindex].text = "x1";
					resultitem_label[arrindex].MakePixelPerfect();
					resultitem_img[arrindex].spriteName = "bigitem_sotang";
					resultitem_img[arrindex].MakePixelPerfect();
					resultitem_img[arrindex].transform.localScale = Vector3.one*0.5f;

					arrindex++;
				}

				if (menuMng.gameredsocks > 0) {
					label_inforesult.SetActive(true);
					resultitem_obj[arrindex].SetActive(true);
					resultitem_label[arrindex].text = "x"+menuMng.gameredsocks;
					resultitem_label[arrindex].MakePixelPerfect();
					resultitem_img[arrindex].spriteName = "redsocks";
					resultitem_img[arrindex].MakePixelPerfect();
					resultitem_img[arrindex].transform.localScale = Vector3.one*0.25f;

					arrindex++;
				}
			}
		}

		// Slides the start button to x = 475 and the search button to x = 375, keeping each
		// button's y.
		btn_start.GetComponent<TweenPosition> ().ResetToBeginning ();
		btn_start.GetComponent<TweenPosition> ().from = btn_start.transform.localPosition;
		btn_start.GetComponent<TweenPosition> ().to = new Vector3 (475, btn_start.transform.localPosition.y, 0);
		btn_start.GetComponent<TweenPosition> ().duration = 0.3f;
		btn_start.GetComponent<TweenPosition> ().PlayForward ();

		btn_search.GetComponent<TweenPosition> ().ResetToBeginning ();
		btn_search.GetComponent<TweenPosition> ().from = btn_search.transform.localPosition;
		btn_search.GetComponent<TweenPosition> ().to = new Vector3 (375, btn_search.transform.localPosition.y, 0);
		btn_search.GetComponent<TweenPosition> ().duration = 0.3f;
		btn_search.GetComponent<TweenPosition> ().PlayForward ();		
	}

	void ReturnMenu(){
		// Clears the battle id so no battle is selected when the menu loads.
		CommonValue.Instance.worldbattle_id = string.Empty;
		SceneManager.Instance.LoadScene ("Menu");
	}

	/// <summary>
	/// Compares the saved gold and food with the world-battle maximums. It refreshes the flags that
	/// color the labels and trigger the full warning.
	/// </summary>
	void CheckFull(){
		if(SaveLoadManager.Instance.GetProperty("gold") >= CommonValue.Instance.worldbattle_maxgold){
			CommonValue.Instance.worldbattle_fullgold = true;
		}else{
			CommonValue.Instance.worldbattle_fullgold = false;
		}
		
		if(SaveLoadManager.Instance.GetProperty("food") >= CommonValue.Instance.worldbattle_maxfood){
			CommonValue.Instance.worldbattle_fullfood = true;
		}else{
			CommonValue.Instance.worldbattle_fullfood = false;
		}
	}
	
	/// <summary>
	/// When either store is full, asks for confirmation in a popup that calls StartWorldBattle on
	/// this object. Otherwise it starts at once. The variable isfullgold is set for food as well.
	/// </summary>
	void SearchWorldbattle() {
		CheckFull ();
		bool isfullgold = false;
		string comment = " ";
		
		if (CommonValue.Instance.worldbattle_fullgold == true) {
			isfullgold = true;
			comment += Language.Instance.GetText(339) + " ";
		}
		if (CommonValue.Instance.worldbattle_fullfood == true) {
			isfullgold = true;
			comment += Language.Instance.GetText(340) + " ";
		}
		
		if (isfullgold == true) {
			menuMng.OpenPopupWindow(Language.Instance.GetText(349) + "\n\n" + comment, Language.Instance.GetText(450), gameObject,"StartWorldBattle");
		} else {
			StartWorldBattle();
		}
	}
	
	void StartWorldBattle(){

		StartCoroutine (RealOpenWorldBattle ());
	
	}

	/// <summary>
	/// Waits for the user info request and loads the battle scene only if that request left a
	/// battle id set.
	/// </summary>
	IEnumerator RealOpenWorldBattle(){
		yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_WorldBattleUser (1, "gold"));
		
		if (CommonValue.Instance.worldbattle_id != string.Empty) {
			SceneManager.Instance.LoadScene ("WorldBattle");		
		}
	}



	/// <summary>
	/// Fills in the panel for converting all rootgold to food. For example, 1000 gold at a rate of
	/// 80 shows 800 food, and the result is cut to an integer.
	/// </summary>
	void ClickExchange_gold_to_food(){
		panel_exchange.SetActive (true);
		exchange_per = float.Parse (CommonValue.Instance.GetWorldBattleTear ("tax", CommonValue.Instance.worldbattle_myrank, CommonValue.Instance.worldbattle_allrankcount));
		label_exchange_smalltitle.text = Language.Instance.GetText (872);
		label_exchange_smalltitle.MakePixelPerfect ();

		exchange_minustype = "gold";
		exchange_plustype = "food";

		exchange_count_before = rootgold;
		back_exchangemoney_up.spriteName = "back_gold";
		label_mymoney_up.text = rootgold.ToString();
		img_exchangemoney_up.spriteName = "icon_gold";
		
		back_exchangemoney_down.spriteName = "back_food";
		exchange_count_after = (int)(exchange_count_before * (exchange_per / 100.0f));
		label_mymoney_down.text = exchange_count_after.ToString();
		img_exchangemoney_down.spriteName = "icon_food";
		
		label_exchange_tax.text = Language.Instance.GetText (876).Replace ("X", exchange_per.ToString()); 
		
		back_exchangemoney_up.MakePixelPerfect ();
		back_exchangemoney_down.MakePixelPerfect ();
		label_mymoney_up.MakePixelPerfect ();
		label_mymoney_down.MakePixelPerfect ();
	}

	/// <summary>
	/// Mirrors the gold handler with food as the source. Because both handlers always use the full
	/// root amount, the label math in ExchangeStart assumes the whole source was spent.
	/// </summary>
	void ClickExchange_food_to_gold(){
		panel_exchange.SetActive (true);
		exchange_per = float.Parse (CommonValue.Instance.GetWorldBattleTear ("tax", CommonValue.Instance.worldbattle_myrank, CommonValue.Instance.worldbattle_allrankcount));
		label_exchange_smalltitle.text = Language.Instance.GetText (873);
		label_exchange_smalltitle.MakePixelPerfect ();
		
		exchange_minustype = "food";
		exchange_plustype = "gold";

		exchange_count_before = rootfood;		
		back_exchangemoney_up.spriteName = "back_food";
		label_mymoney_up.text = rootfood.ToString();
		img_exchangemoney_up.spriteName = "icon_food";
		
		back_exchangemoney_down.spriteName = "back_gold";
		exchange_count_after = (int)(exchange_count_before * (exchange_per / 100.0f));
		label_mymoney_down.text = exchange_count_after.ToString();
		img_exchangemoney_down.spriteName = "icon_gold";
		
		
		label_exchange_tax.text = Language.Instance.GetText (876).Replace ("X", exchange_per.ToString()); 
		
		back_exchangemoney_up.MakePixelPerfect ();
		back_exchangemoney_down.MakePixelPerfect ();
		label_mymoney_up.MakePixelPerfect ();
		label_mymoney_down.MakePixelPerfect ();
	}

	void ClickExchange(GameObject g){

	}
	
	/// <summary>
	/// Posts the pending exchange. "error" and "notenough" replies only show popups. Any other
	/// reply is read as "gold|food", stored as the new properties, and then the exchange buttons
	/// are hidden.
	/// </summary>
	IEnumerator ExchangeStart(){		
		WWWForm form = new WWWForm ();
		form.AddField ("useruid", DataBase.Instance.uid);
		form.AddField ("minustype", exchange_minustype);
		form.AddField ("plustype", exchange_plustype);
		form.AddField ("minuscount", exchange_count_before);
		form.AddField ("pluscount", exchange_count_after);

		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			if (iserror == false) {
				if(wwwtext == "error"){
					BackGround.Instance.OpenErrorPopup("WBEXCHANGE", 0);
				}else if(wwwtext == "notenough"){
					menuMng.OpenPopupWindow (Language.Instance.GetText (877));
				}else{
					panel_exchange.SetActive(false);
					btn_exchange_food.SetActive(false);
					btn_exchange_gold.SetActive(false);
	
					// The reply is expected to hold at least two numbers separated by '|'. Any
					// other text makes int.Parse or the index throw.
					SaveLoadManager.Instance.SetProperty("gold", int.Parse(wwwtext.Split('|')[0]));
					SaveLoadManager.Instance.SetProperty("food", int.Parse(wwwtext.Split('|')[1]));

					// Runs after the new properties are stored, so the full flags match the
					// amounts returned by the server.
					CheckFull();

					panel_exchange.SetActive(false);
		
					// The labels are rebuilt from the local amounts, not from the server reply:
					// the source shows 0 and the target shows its root amount plus the credited
					// amount.
					if(exchange_minustype == "gold"){
						label_gold.text = 0.ToString();
						label_gold.color = Color.red;
						label_food.text = (rootfood + exchange_count_after).ToString();
						label_food.color = Color.yellow;
						
						menuMng.label_my_gold.text = "0";
						menuMng.label_my_food.text =(rootfood + exchange_count_after).ToString();
					}
					if(exchange_minustype == "food"){
						label_food.text = 0.ToString();	
						label_food.color = Color.red;
						label_gold.text = (rootgold + exchange_count_after).ToString();
						label_gold.color = Color.yellow;
						
						menuMng.label_my_gold.text = (rootgold + exchange_count_after).ToString();
						menuMng.label_my_food.text =0.ToString();
					}
				}
			} else {
				BackGround.Instance.OpenErrorPopup("WBEXCHANGE", 1);
			}
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "WORLDBATTLE/exchange.php", "wb_result", sv, true));
	}

	void CloseExchange(){
		panel_exchange.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {

			// Fades only while a source exists and is still audible.
			if(bgmsource != null && bgmsource.volume > 0.0f){
			
				voltime += RealTime.deltaTime;
			
				// When the gathered time passes volmount / 60 seconds, the whole gathered time is
				// subtracted from the volume. The volume therefore drops by about the elapsed time
				// at each step and reaches zero in roughly the starting volume in seconds.
				if(voltime > (volmount / 60.0f)){
					bgmsource.volume -= voltime;
					voltime = 0.0f;
				}
			}
	}
}
