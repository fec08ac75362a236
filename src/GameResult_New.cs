/*
 * Drives the post-battle result screen as a timed sequence of steps. Start picks a win or lose
 * palette, fills the resource labels and, for each mode ("stage", "daily", "aibattle",
 * "infinity"), sets the music, the currency icons and whether the next and previous buttons show.
 * Update then steps an integer state machine frame by frame: title pop-in, stage name, experience
 * bar, AI score, lost soldiers, reward tiles built by SetItem, and finally the button slide-ins.
 * GameStart, NextStart and ReplayStart leave the screen. NextStart and ReplayStart check entry
 * costs and the continue-run limits, then call GameReStart, which asks the server to start a stage
 * and stores the reply before loading a scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class GameResult_New : MonoBehaviour
{
	public UISprite resultback;
	public UISprite resultTitle;
	public UISprite resultUp;

	public UISprite backline1;
	public UISprite backline2;
	public UISprite decoline1;
	public UISprite decoline2;

	public GameObject info_clover;
	public GameObject info_itemstorage;
	public GameObject info_clover2;
	public GameObject info_gold;
	public GameObject info_food;

	public UISprite icon_clover;
	public UISprite icon_clover2;
	public UILabel label_clover;
	public UILabel label_clover2;
	public UILabel label_itemstorage;
	public UILabel label_infogold;
	public UILabel label_infofood;
	public ShakeCamera shake;
	public TweenPosition resultUpTween;
	public TweenPosition resultTitleTween;
	public GameObject btn_start;
	public GameObject btn_next;
	public GameObject btn_prev;

	public GameObject img_vs;

	public UILabel label_stagename;

	public GameObject[] solidierIcon;
	public UISprite[] solidierImg;
	public UILabel[] solidierCount;
	public GameObject[] enemysolidierIcon;
	public UISprite[] enemysolidierImg;
	public UILabel[] enemysolidierCount;

	public GameObject itemRoot;
	public GameObject infoRoot;
	GameObject prefab_item;

	/// <summary>
	/// Reward totals keyed by item id. SetItem merges every reward source into this, so an id that
	/// appears in several sources gets one tile with the summed count.
	/// </summary>
	Dictionary<string, int> itemlist = new Dictionary<string, int>();
	/// <summary>
	/// Queue of hidden reward tiles. Update state 12 shows and animates the entry at index 0, then
	/// removes it, until the list is empty.
	/// </summary>
	List<GameObject> itemObjList = new List<GameObject>();

	public UILabel label_solidier;
	public UILabel label_enemysolidier;

	public UILabel label_gate;
	public UILabel label_airank;
	public UILabel label_aiscore;
	public UILabel value_gate;
	public UILabel value_aiscore;
	public UILabel value_airank;

	public UILabel label_nosolidier;
	public UILabel label_noenemysolidier;

	public UISlider expslider;
	public UILabel label_levelup;
	public UILabel label_exp;
	public UISprite bunning_exp;

	/// <summary>
	/// Music source returned by AudioManager in Start. Update lowers its volume while it is above
	/// zero, using voltime as an accumulator and volmount / 60 as the threshold in seconds.
	/// </summary>
	AudioSource bgmsource;
	float voltime;
	float volmount;

	Dictionary<string, WorldBattle_Building>.Enumerator buildEnum;

	/// <summary>
	/// Resets the screen to a blank state, with every label, soldier slot and the experience bar
	/// hidden, so that Update can reveal them one step at a time.
	/// </summary>
	void Start () {

		prefab_item = Resources.Load ("UI/stageinfo_reward") as GameObject;

		expslider.gameObject.SetActive(false);

		img_vs.SetActive(false);

		resultTitle.gameObject.SetActive(false);
		bunning_exp.enabled = false;

		label_solidier.enabled = false;
		label_enemysolidier.enabled = false;

		label_gate.enabled = false;
		label_airank.enabled = false;
		label_aiscore.enabled = false;
		value_gate.enabled = false;
		value_aiscore.enabled = false;
		value_airank.enabled = false;
		label_stagename.enabled = false;
		label_levelup.enabled = false;

		label_nosolidier.enabled = false;
		label_noenemysolidier.enabled = false;

		// Each side has eight soldier slots, matching the eight soldier types that states 9 and 10
		// loop over.
		for(int i = 0; i<8; i++) {
			solidierIcon[i].SetActive(false);
			enemysolidierIcon[i].SetActive(false);
		}

		// GetWin() == 0 selects the blue sprites and effect 5. Any other result, including a draw,
		// gets the red sprites and effect 4.
		if(GameManager.Instance.GetWin() == 0) {
			AudioManager.Instance.Play (5, false, "effect", 1, -1, false, 0f);

			resultback.spriteName  = "checkback_blue";
			resultUp.spriteName  = "result_title_b";
			backline1.spriteName = "checkback_blue_outline";
			backline2.spriteName = "checkback_blue_outline";
			decoline1.spriteName = "checkback_blue_inline";
			decoline2.spriteName = "checkback_blue_inline";
		}
		else {
			AudioManager.Instance.Play (4, false, "effect", 1, -1, false, 0f);

			resultback.spriteName  = "checkback_red";
			resultUp.spriteName  = "result_title_r";
			backline1.spriteName = "checkback_red_outline";
			backline2.spriteName = "checkback_red_outline";
			decoline1.spriteName = "checkback_red_inline";
			decoline2.spriteName = "checkback_red_inline";
		}
		resultUp.MakePixelPerfect ();

		label_itemstorage.text = SaveLoadManager.Instance.GetItemCount().ToString()+"/"+SaveLoadManager.Instance.GetItemStorage();
		label_itemstorage.MakePixelPerfect ();
		label_infogold.text = SaveLoadManager.Instance.GetProperty("gold").ToString();
		label_infogold.MakePixelPerfect ();
		label_infofood.text = SaveLoadManager.Instance.GetProperty("food").ToString();
		label_infofood.MakePixelPerfect ();

		switch (DataBase.Instance.selectstage) {
		case "stage":
			if(SaveLoadManager.Instance.GetNowStage() == Constants.BOSSSTAGE) {
				bgmsource = AudioManager.Instance.SetVolumeStart("bgm", "3", 0f, 0.3f);
			}
			else {
				bgmsource = AudioManager.Instance.SetVolumeStart("bgm", "1", 0f, 0.3f);
			}
			
			// Builds a flat stage number with 60 stages per tema, e.g. tema 2 stage 15 gives 15 +
			// 1 * 60 = 75. Next is hidden when the played stage is at or beyond the furthest
			// unlocked one.
			int maxPlayStage = (SaveLoadManager.Instance.GetMaxStage() + (SaveLoadManager.Instance.GetMaxTema()-1) * 60);
			int nowStage = GameManager.Instance.playstage + (GameManager.Instance.playtema-1) * 60;
			if(maxPlayStage <= nowStage) btn_next.SetActive(false);

			// Flat stage 300 is the last one (tema 5 stage 60 under the 60-per-tema formula), so
			// it never offers a next stage.
			if(nowStage >= 300) btn_next.SetActive(false);

			// Until the "tutorial" save value reads "100", neither stage-navigation button is
			// offered.
			if(SaveLoadManager.Instance.GetSaveData("tutorial") != "100") {
				btn_prev.SetActive(false);
				btn_next.SetActive(false);
			}

			info_clover.SetActive(true);
			icon_clover.spriteName = "icon_clover";
			icon_clover.MakePixelPerfect ();
			info_itemstorage.SetActive(true);
			label_clover.text = SaveLoadManager.Instance.GetSaveData ("clover");
			info_clover2.SetActive(false);
			break;
		case "daily":
			bgmsource = AudioManager.Instance.SetVolumeStart("bgm", "1", 0f, 0.3f);

			btn_next.SetActive(true);
			// Hides next when the week entry for the saved weekday and the current daily tema has
			// deonmax below the following stage, e.g. deonmax 5 and daily stage 5 gives 5 < 6, so
			// next hides. Entries for other days or temas leave the button visible.
			for(int i = 0; i < DataBase.Instance.weekStageList.Count; i++) {
				if(DataBase.Instance.weekStageList[i].day == int.Parse(SaveLoadManager.Instance.GetSaveData("weekend"))) {
					if(DataBase.Instance.weekStageList[i].deon == SaveLoadManager.Instance.GetDailyTema()) {
						if(DataBase.Instance.weekStageList[i].deonmax < SaveLoadManager.Instance.GetDailyStage()+1) {
							btn_next.SetActive(false);
						}
					}
				}
			}
			btn_prev.SetActive(true);

			info_clover.SetActive(true);
			icon_clover.spriteName = "icon_goldskull";
			icon_clover.MakePixelPerfect ();
			info_itemstorage.SetActive(true);
			label_clover.text = SaveLoadManager.Instance.GetSaveData ("daily_count");
			info_clover2.SetActive(false);
			break;
		case "aibattle":
			btn_next.SetActive(false);
			btn_prev.SetActive(false);
			bgmsource = AudioManager.Instance.SetVolumeStart("bgm", "8", 0f, 0.3f);

			info_clover.SetActive(true);
			icon_clover.spriteName = "icon_skull";
			icon_clover.MakePixelPerfect ();
			label_clover.text = SaveLoadManager.Instance.GetSaveData ("ai_count");
			info_itemstorage.SetActive(false);
			info_clover2.SetActive(false);
			break;
		case "infinity":
			btn_next.SetActive(true);
			btn_prev.SetActive(true);

			// Next hides when the current infinity stage has reached either the saved
			// "infinitystage" value or the "infinity_maxstage" game-data limit. Both strings must
			// parse as integers, or int.Parse throws.
			if(SaveLoadManager.Instance.GetInfinityStage() >= int.Parse(SaveLoadManager.Instance.GetSaveData("infinitystage"))) btn_next.SetActive(false);
			if(SaveLoadManager.Instance.GetInfinityStage() >= int.Parse(DataBase.Instance.gamedataList["infinity_maxstage"])) btn_next.SetActive(false);

			bgmsource = AudioManager.Instance.SetVolumeStart("bgm", "1", 0f, 0.3f);
			info_itemstorage.SetActive(false);
			info_clover.SetActive(true);
			icon_clover.spriteName = "icon_clover";
			icon_clover.MakePixelPerfect ();
			label_clover.text = SaveLoadManager.Instance.GetSaveData ("clover");
			info_clover2.SetActive(true);
			icon_clover2.spriteName = "icon_infinitycoin";
			icon_clover2.MakePixelPerfect ();
			label_clover2.text = SaveLoadManager.Instance.GetProperty ("infinitycoin").ToString ();
			break;
		}
	}

	/// <summary>
	/// Leaves the result screen for the menu scene. Update state 16 uses it when a continue run
	/// ends on the gold-cart shop condition.
	/// </summary>
	void ReturnMenu() {
		SceneManager.Instance.LoadScene("Menu");
	}

	/// <summary>
	/// state is the current step of Update's sequence. When a step sets timecheck, Update waits
	/// selectmaxtime seconds of RealTime and then advances state by one itself.
	/// </summary>
	int state = 0;
	bool timecheck = false;
	float selecttime = 0;
	float selectmaxtime = 0;
	int imglineIndex = 0;
	/// <summary>
	/// Number of soldier slots filled so far in states 9 and 10. Used slots are packed from slot 0
	/// regardless of soldier type.
	/// </summary>
	int index;

	void Update () {

		// Each time voltime passes volmount / 60 seconds, the accumulated time is subtracted from
		// the volume and the counter restarts. The fade stops once the volume reaches zero.
		if (bgmsource.volume > 0f) {
			voltime+=RealTime.deltaTime;
			if(voltime > volmount/60f) {
				bgmsource.volume -= voltime;
				voltime = 0f;
			}
		}

		// While a wait is pending, no step code runs. When the wait expires, state moves on and
		// the next frame runs the new step.
		if (timecheck) {
			selecttime+=RealTime.deltaTime;
			if(selecttime >= selectmaxtime) {
				state++;
				timecheck = false;
				selecttime = 0f;
			}
		}
		else {
			switch(state) {
			// Slides the top banner to x = 176 over 0.3 s, keeping its current y, then waits 0.4 s
			// so the slide finishes first.
			case 0:
				AudioManager.Instance.Play (49, false, "effect", 5, -1, false, 0f);
				resultUpTween.ResetToBeginning();
				resultUpTween.from = resultUpTween.transform.localPosition;
				resultUpTween.to = new Vector3(176, resultUpTween.transform.localPosition.y, 0);
				resultUpTween.duration = 0.3f;
				resultUpTween.PlayForward();
				timecheck = true;
				selectmaxtime = 0.4f;
				break;
			case 1:
				// 0 shows the win title, 1 the lose title and 2 the draw title. The title starts
				// at 1.3 scale for the grow and shrink pulse of states 2 and 3.
				if(GameManager.Instance.GetWin() == 0) {
					AudioManager.Instance.Play (5, false, "effect", 1, -1, false, 0f);
					resultTitle.spriteName = "icon_result_win";
				}
				else if(GameManager.Instance.GetWin() == 1) {
					AudioManager.Instance.Play (4, false, "effect", 1, -1, false, 0f);
					resultTitle.spriteName = "icon_result_lose";
				}
				else if(GameManager.Instance.GetWin() == 2) {
					AudioManager.Instance.Play (4, false, "effect", 1, -1, false, 0f);
					resultTitle.spriteName = "icon_result_draw";
				}
				resultTitle.gameObject.SetActive(true);
				resultTitle.transform.localScale = Vector3.one*1.3f;
				timecheck = true;
				selectmaxtime = 0.1f;
				break;
			case 2:
				// Grows at 5 units per second until the x scale passes 1.5. This step sets no
				// wait, so it advances state itself.
				resultTitle.transform.localScale += Vector3.one*RealTime.deltaTime*5;
				if(resultTitle.transform.localScale.x > 1.5f) {
					state++;
				}
				break;
			case 3:
				// Shrinks at 7 units per second. When it reaches 1, it snaps to exactly 1 and
				// fires the landing sound and a 0.5 s camera shake.
				resultTitle.transform.localScale -= Vector3.one*RealTime.deltaTime*7;
				if(resultTitle.transform.localScale.x <= 1) {
					AudioManager.Instance.Play (13, false, "effect", 1, -1, false, 0f);
					shake.SetOption(0.1f, 10f);
					shake.SetBeforePos(Vector3.zero);
					shake.StartLTopRBottomShake(0.5f);
					resultTitle.transform.localScale = Vector3.one;
					state++;
				}
				break;
			case 4:
				img_vs.SetActive(true);
				timecheck = true;
				selectmaxtime = 0.2f;
				break;
			case 5:
				// The stage label text depends on the mode. Temas 1 to 10 use language entries
				// 1300 to 1309, temas 11 to 14 use fixed digit prefixes, and any other tema leaves
				// the prefix empty, e.g. "<tema text> - 12".
				if(DataBase.Instance.selectstage == "stage") {
					label_stagename.enabled = true;

					string tematext = string.Empty;
					switch (SaveLoadManager.Instance.GetNowTema ()) {
					case 1: tematext = Language.Instance.GetText(1300)+" "; break;
					case 2: tematext = Language.Instance.GetText(1301)+" "; break;
					case 3: tematext = Language.Instance.GetText(1302)+" "; break;
					case 4: tematext = Language.Instance.GetText(1303)+" "; break;
					case 5: tematext = Language.Instance.GetText(1304)+" "; break;
					case 6: tematext = Language.Instance.GetText(1305)+" "; break;
					case 7: tematext = Language.Instance.GetText(1306)+" "; break;
					case 8: tematext = Language.Instance.GetText(1307)+" "; break;
					case 9: tematext = Language.Instance.GetText(1308)+" "; break;
					case 10: tematext = Language.Instance.GetText(1309)+" "; break;
					case 11: tematext = "2 "; break;
					case 12: tematext = "3 "; break;
					case 13: tematext = "4 "; break;
					case 14: tematext = "5 "; break;
					}

					label_stagename.text = tematext+"- "+SaveLoadManager.Instance.GetNowStage();
				}
				else if(DataBase.Instance.selectstage == "daily") {
					label_stagename.enabled = true;

					int ntema = SaveLoadManager.Instance.GetDailyTema();
					int nstage = SaveLoadManager.Instance.GetDailyStage();
					
					// Daily stage titles are looked up with a "tema-stage" key, e.g. tema 3 stage
					// 2 gives "3-2". A missing key throws KeyNotFoundException.
					label_stagename.text = DataBase.Instance.weekStageNameList [ntema+"-"+nstage].title;
				}
				else if(DataBase.Instance.selectstage == "infinity") {
					label_stagename.enabled = true;
					
					label_stagename.text = Language.Instance.GetText(727)+" "+ SaveLoadManager.Instance.GetInfinityStage()+Language.Instance.GetText(728);
				}
				else if(DataBase.Instance.selectstage == "aibattle") {
					label_stagename.enabled = true;
					
					label_stagename.text = CommonValue.Instance.game_friendnick;
				}
				timecheck = true;
				selectmaxtime = 0.2f;
				break;
			case 6:
				if(DataBase.Instance.selectstage == "aibattle") {
					label_aiscore.enabled = true;
					value_aiscore.enabled = true;
					label_airank.enabled = true;
					value_airank.enabled = true;
					
					// The score change is shown signed, e.g. before 1000 and after 1025 gives
					// "(+25)". A negative change already carries its own minus sign, so only
					// non-negative values get a "+".
					int plusAi = GameManager.Instance.ai_score - GameManager.Instance.ai_beforescore;
					
					value_aiscore.text = GameManager.Instance.ai_score + "        ("+(plusAi >= 0 ? "+": string.Empty)+plusAi+")";
					value_airank.text = GameManager.Instance.ai_beforerank + " -> " + GameManager.Instance.ai_rank;
				}
				else {
					if(GameManager.Instance.bunning_exp > 0) {
						bunning_exp.enabled = true;
					}

					expslider.gameObject.SetActive(true);
					// The bar starts at the saved exp divided by the saved "maxplayerexp". needExp
					// keeps that maximum so state 7 can print the animated value as a count.
					expslider.value = SaveLoadManager.Instance.GetPlayerExp() / float.Parse(SaveLoadManager.Instance.GetSaveData("maxplayerexp"));
					needExp = int.Parse(SaveLoadManager.Instance.GetSaveData("maxplayerexp"));
					label_exp.text = SaveLoadManager.Instance.GetPlayerExp() + "/" + int.Parse(SaveLoadManager.Instance.GetSaveData("maxplayerexp"));

					// The fill target: 1.0 for a level-up, otherwise resultExp / afterMaxExp, e.g.
					// 30 / 120 = 0.25. A zero afterMaxExp maps to 0 to avoid dividing by zero.
					isLevelUp = CommonValue.Instance.isNextLevelUp;
					levelUpMaxAni = false;
					if(isLevelUp) {
						myGoDirExp = 1f;
					}
					else {
						if(GameManager.Instance.afterMaxExp == 0) {
							myGoDirExp = 0f;
						}
						else {
							myGoDirExp = (float)GameManager.Instance.resultExp / (float)GameManager.Instance.afterMaxExp;
						}
					}
				}
				timecheck = true;
				selectmaxtime = 0.2f;
				break;
			case 7:
				// Only a win outside AI battles animates the bar. Every other case skips straight
				// to state 8.
				if(DataBase.Instance.selectstage != "aibattle" && GameManager.Instance.GetWin() == 0) {
					// Infinity shows the saved exp text at once and returns before the slider
					// animation and the label update below.
					if(DataBase.Instance.selectstage == "infinity") {
						label_exp.text = SaveLoadManager.Instance.GetPlayerExp() + "/" + SaveLoadManager.Instance.GetSaveData("maxplayerexp");
						state++;
						return;
					}
					
					// Without a level-up, the bar fills at 1 unit per second until it reaches the
					// target, then clamps to it.
					if(isLevelUp == false) {
						expslider.value += 1*RealTime.deltaTime;
						if(expslider.value >= myGoDirExp) {
							expslider.value = myGoDirExp;
							state++;
						}
					}
					else {
						// On a level-up, the bar first fills to 1 at double speed, then wraps to 0
						// and switches needExp and the target to the new level. It then fills to
						// resultExp / afterMaxExp at normal speed.
						if(levelUpMaxAni == false) {
							expslider.value += 2f*RealTime.deltaTime;
							if(expslider.value >= 1f) {
								expslider.value = 0;
								levelUpMaxAni = true;
								needExp = GameManager.Instance.afterMaxExp;	
								myGoDirExp = (float)GameManager.Instance.resultExp / (float)GameManager.Instance.afterMaxExp;
							}
						}
						else {
							expslider.value += 1*RealTime.deltaTime;
							if(expslider.value >= myGoDirExp) {
								expslider.value = myGoDirExp;
								state++;
							}
						}
					}
					// Shows the bar position as a count, e.g. needExp 120 at value 0.25 shows
					// "30/120".
					label_exp.text = ((int)(needExp*expslider.value)) + "/" + needExp;
				}
				else state++;
				break;
			case 8:
				if(DataBase.Instance.selectstage == "infinity") {
					label_exp.text = SaveLoadManager.Instance.GetPlayerExp() + "/" + SaveLoadManager.Instance.GetSaveData("maxplayerexp");
				}
				else {
					// Replaces the animated text with the exact final figures, so rounding in the
					// animation never stays on screen.
					label_exp.text = GameManager.Instance.resultExp + "/" + GameManager.Instance.afterMaxExp;
				}

				// The gate count appears only in AI battles. Other modes skip ahead without a
				// wait.
				if(DataBase.Instance.selectstage == "aibattle") {
					label_gate.enabled = true;
					value_gate.enabled = true;

					value_gate.text = ""+GameManager.Instance.myGateCount;

					timecheck = true;
					selectmaxtime = 0.2f;
				}
				else {
					state++;
				}
				break;
			case 9:
				// The new experience is stored here, after the bar animation has read the old
				// saved value in states 6 and 8.
				SaveLoadManager.Instance.SetPlayerExp(GameManager.Instance.resultExp);

				label_solidier.enabled = true;
				index = 0;
				if(DataBase.Instance.selectstage == "infinity") {
					label_nosolidier.enabled = true;
					label_nosolidier.text = Language.Instance.GetText(726);
				}
				else {
					// Goes through all eight soldier types and fills one slot for each type with
					// at least one death, e.g. deaths only in types 2 and 5 fill slots 0 and 1.
					// When no slot is filled, the "no soldiers" label shows instead.
					for(int i = 0; i < 8; i++) {
						if(GameManager.Instance.deadSolidier[i] > 0) {
							solidierIcon[index].SetActive(true);
							solidierImg[index].spriteName = "sol_"+Constants.NAMELIST_SOLIDIER[i];
							solidierCount[index].text = "x"+GameManager.Instance.deadSolidier[i];
							index++;
						}
					}
					if(index == 0) {
						label_nosolidier.enabled = true;
					}
				}
				
				timecheck = true;
				selectmaxtime = 0.3f;
				break;
			case 10:
				// Enemy losses are listed only in AI battles, in the same packed way as the
				// player's.
				if(DataBase.Instance.selectstage == "aibattle") {
					label_enemysolidier.enabled = true;
					index = 0;
					for(int i = 0; i < 8; i++) {
						if(GameManager.Instance.aideadSolidier[i] > 0) {
							enemysolidierIcon[index].SetActive(true);
							enemysolidierImg[index].spriteName = "sol_"+Constants.NAMELIST_SOLIDIER[i];
							enemysolidierCount[index].text = "x"+GameManager.Instance.aideadSolidier[i];
							index++;
						}
					}
					if(index == 0) {
						label_noenemysolidier.enabled = true;
					}
					
					timecheck = true;
					selectmaxtime = 0.3f;
				}
				else {
					state++;
				}
				break;
			case 11:
				// Builds every reward tile at once but leaves the queued ones hidden. State 12
				// then reveals them one by one.
				SetItem();
				
				timecheck = true;
				selectmaxtime = 0.2f;
				break;
			case 12:
				// Runs its own sub-state machine for the front tile (show at 1.3, grow past 1.5,
				// shrink to 1 with a shake, then dequeue), with its own itemtime wait. The main
				// state advances only once the queue is empty.
				if(itemObjList.Count > 0) {
					if(itemtimeuse) {
						itemtime+=RealTime.deltaTime;
						if(itemtime >= itemmaxtime) {
							itemstate++;
							itemtimeuse = false;
							itemtime = 0f;
						}
					}
					
					switch(itemstate) {
					case 0:
						// Step 0 goes straight to step 1, so every tile starts from a fresh reset
						// after the previous one is removed.
						itemstate++;
						break;
					case 1:
						itemObjList[0].gameObject.SetActive(true);
						itemObjList[0].transform.localScale = Vector3.one*1.3f;
						itemtimeuse = true;
						itemmaxtime = 0.1f;
						break;
					case 2:
						itemObjList[0].transform.localScale += Vector3.one*RealTime.deltaTime*5;
						if(itemObjList[0].transform.localScale.x > 1.5f) {
							itemstate++;
							AudioManager.Instance.Play (52, false, "effect", 1, -1, false, 0f);
						}
						break;
					case 3:
						itemObjList[0].transform.localScale -= Vector3.one*RealTime.deltaTime*5;
						if(itemObjList[0].transform.localScale.x <= 1) {
							itemObjList[0].transform.localScale = Vector3.one;
							shake.SetOption(0.1f, 7f);
							shake.SetBeforePos(Vector3.zero);
							shake.StartLTopRBottomShake(0.3f);
							itemstate++;
						}
						break;
					case 4:
						itemObjList.RemoveAt(0);
						itemstate = 0;
						break;
					}
				}
				else {
					state++;
				}
				break;
			case 13:
				AudioManager.Instance.Play (49, false, "effect", 5, -1, false, 0f);
				btn_start.GetComponent<TweenPosition>().ResetToBeginning();
				btn_start.GetComponent<TweenPosition>().from = btn_start.transform.localPosition;
				// The start button slides to x = 475. The next and previous buttons follow at 375
				// and 275, spaced 0.2 s apart.
				btn_start.GetComponent<TweenPosition>().to = new Vector3(475, btn_start.transform.localPosition.y, 0);
				btn_start.GetComponent<TweenPosition>().duration = 0.3f;
				btn_start.GetComponent<TweenPosition>().PlayForward();
				timecheck = true;
				selectmaxtime = 0.2f;
				break;
			case 14:
				// A loss on the furthest unlocked stage keeps next visible but greys its sprite
				// and disables its collider, so the button cannot be pressed.
				if(GameManager.Instance.GetWin() == 1 && SaveLoadManager.Instance.GetMaxTema() == GameManager.Instance.playtema && SaveLoadManager.Instance.GetMaxStage() == GameManager.Instance.playstage) {
					btn_next.GetComponent<UISprite>().spriteName = "btn_next2";
					btn_next.GetComponent<BoxCollider>().enabled = false;
				}

				if(btn_next.activeSelf) {
					AudioManager.Instance.Play (49, false, "effect", 5, -1, false, 0f);
					btn_next.GetComponent<TweenPosition>().ResetToBeginning();
					btn_next.GetComponent<TweenPosition>().from = btn_next.transform.localPosition;
					btn_next.GetComponent<TweenPosition>().to = new Vector3(375, btn_next.transform.localPosition.y, 0);
					btn_next.GetComponent<TweenPosition>().duration = 0.3f;
					btn_next.GetComponent<TweenPosition>().PlayForward();
				}

				timecheck = true;
				selectmaxtime = 0.2f;
				break;
			case 15:
				if(btn_prev.activeSelf) {
					AudioManager.Instance.Play (49, false, "effect", 5, -1, false, 0f);
					btn_prev.GetComponent<TweenPosition>().ResetToBeginning();
					// When the result is not a win, the previous button's tween starts from the
					// next button's position instead of its own.
					btn_prev.GetComponent<TweenPosition>().from = GameManager.Instance.GetWin() == 0 ? btn_prev.transform.localPosition : btn_next.transform.localPosition;
					btn_prev.GetComponent<TweenPosition>().to = new Vector3(275, btn_prev.transform.localPosition.y, 0);
					btn_prev.GetComponent<TweenPosition>().duration = 0.3f;
					btn_prev.GetComponent<TweenPosition>().PlayForward();
				}

				timecheck = true;
				selectmaxtime = 0.2f;
				break;
			case 16:
				// During a continue run, a gold-cart result with the shop option ends the run and
				// returns to the menu. Otherwise the same stage is replayed automatically.
				// Afterwards state moves past every case, so Update only runs the volume fade.
				if(CommonValue.Instance.GetContinueLife()) {
					if(GameManager.Instance.isGoldCart && CommonValue.Instance.continue_shop) {
						CommonValue.Instance.SetContinueResult(true);
						CommonValue.Instance.SetContinueLife(false);
						ReturnMenu();
					}
					else {
						ReplayStart();
					}
				}

				state++;
				break;
			}
		}
	}

	/// <summary>
	/// Merges every reward source into itemlist, then instantiates one prefab tile per entry, laid
	/// out in a centred row. Sources whose id is "x" or whose count is zero are skipped, and
	/// repeated ids are summed.
	/// </summary>
	void SetItem() {
		for (int i = 0; i<GameManager.Instance.fixItem.Length; i++) {
			if (GameManager.Instance.fixItem [i] == "x")
				continue;
			if (GameManager.Instance.realfixItemCount [i] == 0)
				continue;
			if (itemlist.ContainsKey (GameManager.Instance.fixItem [i])) {
				itemlist [GameManager.Instance.fixItem [i]] += GameManager.Instance.realfixItemCount [i];
			} else {
				itemlist.Add (GameManager.Instance.fixItem [i], GameManager.Instance.realfixItemCount [i]);
			}
		}

		if (GameManager.Instance.realResultItem != "x" && GameManager.Instance.realResultItemCount != 0) {
			if (itemlist.ContainsKey (GameManager.Instance.realResultItem)) {
				itemlist [GameManager.Instance.realResultItem] += GameManager.Instance.realResultItemCount;
			} else {
				itemlist.Add (GameManager.Instance.realResultItem, GameManager.Instance.realResultItemCount);
			}
		}
		
		foreach(KeyValuePair<string, int> tmpList in GameManager.Instance.addBuyItemList) {
			if (itemlist.ContainsKey (tmpList.Key)) {
				itemlist [tmpList.Key] += tmpList.Value;
			} else {
				itemlist.Add (tmpList.Key, tmpList.Value);
			}
		}

		for (int i = 0; i<GameManager.Instance.dropItemList.Count; i++) {
			if (GameManager.Instance.dropItemList [i] == "x")
				continue;
			// Drop entries are "id_count" strings, e.g. "a_3" adds 3 under "a". Each must contain
			// an underscore followed by an integer, or Split or int.Parse throws.
			if (int.Parse (GameManager.Instance.dropItemList[i].Split ('_')[1]) == 0)
				continue;
			if (itemlist.ContainsKey (GameManager.Instance.dropItemList [i].Split ('_') [0])) {
				itemlist [GameManager.Instance.dropItemList [i].Split ('_') [0]] += int.Parse (GameManager.Instance.dropItemList [i].Split ('_') [1]);
			} else {
				itemlist.Add (GameManager.Instance.dropItemList [i].Split ('_') [0], int.Parse (GameManager.Instance.dropItemList [i].Split ('_') [1]));
			}
		}
		
		// Gold, food, dark soul and the other currencies are cast to int and added under fixed
		// keys. Their bonus amounts merge into the same key, so one tile shows the combined total.
		if(GameManager.Instance.realgold > 0) {
			if(itemlist.ContainsKey ("gold")) {
				itemlist ["gold"] += ((int)GameManager.Instance.realgold);
			} else {
				itemlist.Add ("gold", (int)GameManager.Instance.realgold);
			}
		}

		if(GameManager.Instance.bunning_gold > 0) {
			if(itemlist.ContainsKey ("gold")) {
				itemlist ["gold"] += ((int)GameManager.Instance.bunning_gold);
			} else {
				itemlist.Add ("gold", (int)GameManager.Instance.bunning_gold);
			}
		}
		
		if(GameManager.Instance.realfood > 0) {
			if(itemlist.ContainsKey ("food")) {
				itemlist ["food"] += ((int)(GameManager.Instance.realfood));
			} else {
				itemlist.Add ("food", (int)GameManager.Instance.realfood);
			}
		}

		if(GameManager.Instance.bunning_food > 0) {
			if(itemlist.ContainsKey ("food")) {
				itemlist ["food"] += ((int)GameManager.Instance.bunning_food);
			} else {
				itemlist.Add ("food", (int)GameManager.Instance.bunning_food);
			}
		}
		
		if(GameManager.Instance.gameinfinitycoin > 0) {
			if(itemlist.ContainsKey ("infinitycoin")) {
				itemlist ["infinitycoin"] += (GameManager.Instance.gameinfinitycoin);
			} else {
				itemlist.Add ("infinitycoin", GameManager.Instance.gameinfinitycoin);
			}
		}
		
		if(GameManager.Instance.gamedarksoul > 0) {
			if(itemlist.ContainsKey ("darksoul")) {
				itemlist ["darksoul"] += (GameManager.Instance.gamedarksoul);
			} else {
				itemlist.Add ("darksoul", GameManager.Instance.gamedarksoul);
			}
		}

		if(GameManager.Instance.bunning_darksoul > 0) {
			if(itemlist.ContainsKey ("darksoul")) {
				itemlist ["darksoul"] += (GameManager.Instance.bunning_darksoul);
			} else {
				itemlist.Add ("darksoul", GameManager.Instance.bunning_darksoul);
			}
		}

		if(GameManager.Instance.gameredsocks > 0) {
			if(itemlist.ContainsKey ("redsocks")) {
				itemlist ["redsocks"] += (GameManager.Instance.gameredsocks);
			} else {
				itemlist.Add ("redsocks", GameManager.Instance.gameredsocks);
			}
		}

		int count = itemlist.Count;
		int index = 0;

		// Resets the tile animation so that state 12 begins at step 0 for the first tile.
		itemstate = 0;
		itemtimeuse = false;

		foreach(KeyValuePair<string, int> tmpList in itemlist) {
			GameObject tmpobj = Instantiate (prefab_item);
			tmpobj.transform.parent = itemRoot.transform;
			tmpobj.transform.localScale = Vector3.one;
			// Tiles are spaced 90 units apart and centred on x = 0. With 4 tiles the offset is -45
			// + (2 - 1) * -90 = -135, giving -135, -45, 45, 135. With 3 tiles the offset is 1 *
			// -90 = -90, giving -90, 0, 90.
			if (itemlist.Count % 2 == 0) {
				tmpobj.transform.localPosition = new Vector3 (90 * index, -150, 0)+Vector3.right* (-45+(itemlist.Count/2-1)*(-90));
			} else {
				tmpobj.transform.localPosition = new Vector3 (90 * index, -150, 0)+Vector3.right* (itemlist.Count/2*(-90));
			}
			tmpobj.transform.Find("Label").gameObject.SetActive(false);
			
			// Keys containing "r*" get a stone sprite from runeInfoList. After '|' is turned into
			// '_', the second and third parts form the lookup key, e.g. "r*|A|B" becomes key
			// "A_B". The count label always shows "x1".
			if(tmpList.Key.Contains("r*")) {
				string item = tmpList.Key.Replace('|', '_');
				string[] temp = item.Split('_');
				
				tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = "stone_" + DataBase.Instance.runeInfoList[temp[1]+"_"+temp[2]].type + "_" + DataBase.Instance.runeInfoList[temp[1]+"_"+temp[2]].grade;
				tmpobj.transform.Find("countlabel").GetComponent<UILabel>().text = "x1";
				tmpobj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect ();
				tmpobj.transform.Find("img").transform.localScale = Vector3.one * 0.4f;
			}
			else {
				switch(tmpList.Key) {
				case "gold":
					tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_gold";
					tmpobj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect ();
					tmpobj.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
					// The "bunning" marker shows on the gold, food and dark soul tiles when that
					// currency received a bonus amount.
					if(GameManager.Instance.bunning_gold > 0) {
						tmpobj.transform.Find("bunning").gameObject.SetActive(true);
					}
					break;
				case "food":
					tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_food";
					tmpobj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect ();
					tmpobj.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
					if(GameManager.Instance.bunning_food > 0) {
						tmpobj.transform.Find("bunning").gameObject.SetActive(true);
					}
					break;
				case "infinitycoin":
					tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_infinitycoin";
					tmpobj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect ();
					tmpobj.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
					break;
				case "redsocks":
					tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = "redsocks";
					tmpobj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect ();
					tmpobj.transform.Find("img").transform.localScale = Vector3.one * 0.4f;
					break;
				case "darksoul":
					tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_darksoul";
					tmpobj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect ();
					tmpobj.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
					if(GameManager.Instance.bunning_darksoul > 0) {
						tmpobj.transform.Find("bunning").gameObject.SetActive(true);
					}
					break;
				case "sotang":
					tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_sotang";
					tmpobj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect ();
					tmpobj.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
					break;
				case "cash":
					tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_cash";
					tmpobj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect ();
					tmpobj.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
					break;
				case "clover":
					tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigicon_clover";
					tmpobj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect ();
					tmpobj.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
					break;
				// Any other key must parse as an integer, or int.Parse throws FormatException.
				// Values 0 to 3 use a character piece sprite, and larger values use the key itself
				// as the sprite name.
				default:
					if(int.Parse(tmpList.Key) < 4) {
						tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = "piece_"+Constants.NAMELIST_CHAR[int.Parse(tmpList.Key)];
					}
					else {
						tmpobj.transform.Find("img").GetComponent<UISprite>().spriteName = tmpList.Key;
					}
					tmpobj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect ();
					tmpobj.transform.Find("img").transform.localScale = Vector3.one * 0.5f;
					break;
				}
				// Only non-rune tiles reach this block: they get their count, are hidden, and are
				// queued for the state-12 reveal.
				tmpobj.transform.Find("countlabel").GetComponent<UILabel>().text = "x"+tmpList.Value;
				tmpobj.SetActive(false);
				itemObjList.Add(tmpobj);
			}
			// index advances for rune tiles too, so they keep their slot in the row layout.
			index++;
		}

	}

	/// <summary>
	/// Returns to the menu, or to the story scene when a story is pending. For "stage" mode it
	/// first resets the tema bookkeeping and, after a loss, sets openLose. The other modes clear
	/// selectTema.
	/// </summary>
	void GameStart() {
		AudioManager.Instance.Play (9, false, "effect", 1, -1, false, 0f);
		
		if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity") {
			CommonValue.Instance.selectTema = -1;
		}
		else if(DataBase.Instance.selectstage == "stage") {
			MaxTemaCheck();

			if(GameManager.Instance.GetWin() == 1) {
				CommonValue.Instance.openLose = true;
			}
		}

		if(CommonValue.Instance.mainstory_nextplay) {
			SceneManager.Instance.LoadScene ("MainStory");
		}
		else {
			SceneManager.Instance.LoadScene ("Menu");
		}
	}
	
	void NextStart() {
		AudioManager.Instance.Play (9, false, "effect", 1, -1, false, 0f);
		
		// Both values use the same flat tema-and-stage numbering as Start, with 60 stages per
		// tema.
		int maxStage = (SaveLoadManager.Instance.GetMaxStage())+((SaveLoadManager.Instance.GetMaxTema()-1)*60);
		int nowStage = CommonValue.Instance.nextInfoOpenStage + (CommonValue.Instance.nextInfoOpenTema-1) * 60;

		// The next stage is worked out only on the first call, so pressing again after a failed
		// check does not move on by one more stage.
		if(firstNext == true) {
			if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity") {
				CommonValue.Instance.selectTema = -1;
			}
			else if(DataBase.Instance.selectstage == "stage") {
				MaxTemaCheck();

				if(maxStage > nowStage) {
					CommonValue.Instance.nextInfoOpenTema = GameManager.Instance.playtema;
					CommonValue.Instance.nextInfoOpenStage = GameManager.Instance.playstage+1;

					if(GameManager.Instance.GetWin() == 1) {
						CommonValue.Instance.openLose = true;
					}

					// A stage past MAX_STAGE rolls over into the next tema, e.g. stage 61 of tema
					// 2 becomes stage 1 of tema 3. On the last real tema the played stage is kept
					// instead.
					if(CommonValue.Instance.nextInfoOpenStage > Constants.MAX_STAGE) {
					   if(CommonValue.Instance.nextInfoOpenTema + 1 > Constants.MAX_REALTEMA) {
							CommonValue.Instance.nextInfoOpenStage = GameManager.Instance.playstage;
					   }
					   else {
							CommonValue.Instance.nextInfoOpenTema ++;
							CommonValue.Instance.nextInfoOpenStage -= 60;
					   }
					}
				}
			}
			firstNext = false;
		}

		// nowStage is recomputed after the next stage has been chosen, and it indexes the next
		// stage's cost in stageScoreList.
		nowStage = CommonValue.Instance.nextInfoOpenStage + (CommonValue.Instance.nextInfoOpenTema-1) * 60;

		bool isPossible = true;

		if(DataBase.Instance.selectstage == "stage") {
			// The current clover or skull balance must cover the target stage's seed cost. If it
			// does not, a continue run ends in the menu, and otherwise a popup explains the
			// shortage.
			if(int.Parse (SaveLoadManager.Instance.GetSaveData("clover")) - DataBase.Instance.stageScoreList[nowStage].seed < 0) {
				isPossible = false;
				if(CommonValue.Instance.GetContinueLife()) {
					CommonValue.Instance.SetContinueLife(false);
					CommonValue.Instance.SetContinueResult(true);
					SceneManager.Instance.LoadScene("Menu");
				}
				else {
					GameManager.Instance.OpenPopupWindow(Language.Instance.GetText(279));
				}
			}
		}
		else if(DataBase.Instance.selectstage == "daily")  {
			if(int.Parse (SaveLoadManager.Instance.GetSaveData("daily_count")) - DataBase.Instance.weekStageInfo[SaveLoadManager.Instance.GetDailyTema()+"_"+((SaveLoadManager.Instance.GetDailyStage())+1)].seed < 0) {
				isPossible = false;
				if(CommonValue.Instance.GetContinueLife()) {
					CommonValue.Instance.SetContinueLife(false);
					CommonValue.Instance.SetContinueResult(true);
					SceneManager.Instance.LoadScene("Menu");
				}
				else {
					GameManager.Instance.OpenPopupWindow(Language.Instance.GetText(230));
				}
			}
		}
		else if(DataBase.Instance.selectstage == "infinity") {
			if(int.Parse (SaveLoadManager.Instance.GetSaveData("clover")) - DataBase.Instance.infinity_seed[SaveLoadManager.Instance.GetInfinityStage()+1].seed < 0) {
				isPossible = false;
				if(CommonValue.Instance.GetContinueLife()) {
					CommonValue.Instance.SetContinueLife(false);
					CommonValue.Instance.SetContinueResult(true);
					SceneManager.Instance.LoadScene("Menu");
				}
				else {
					GameManager.Instance.OpenPopupWindow(Language.Instance.GetText(279));
				}
			}
		}

		if(isPossible) {
			// A continue run also stops once gold, food or item storage is at its maximum, when
			// the matching continue option is set. Checks run in that order and the first match
			// wins.
			if(CommonValue.Instance.GetContinueLife() && CommonValue.Instance.continue_gold && SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold()) {
				CommonValue.Instance.SetContinueLife(false);
				CommonValue.Instance.SetContinueResult(true);
				SceneManager.Instance.LoadScene("Menu");
			}
			else if(CommonValue.Instance.GetContinueLife() && CommonValue.Instance.continue_food && SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood()) {
				CommonValue.Instance.SetContinueLife(false);
				CommonValue.Instance.SetContinueResult(true);
				SceneManager.Instance.LoadScene("Menu");
			}
			else if(CommonValue.Instance.GetContinueLife() && CommonValue.Instance.continue_item && SaveLoadManager.Instance.GetItemCount() >= SaveLoadManager.Instance.GetItemStorage()) {
				CommonValue.Instance.SetContinueLife(false);
				CommonValue.Instance.SetContinueResult(true);
				SceneManager.Instance.LoadScene("Menu");
			}
			else {
				if(DataBase.Instance.selectstage == "stage") {
					if(CommonValue.Instance.mainstory_nextplay) {
						SceneManager.Instance.LoadScene ("MainStory");
					}
					else {
						StartCoroutine(GameReStart (CommonValue.Instance.nextInfoOpenTema, CommonValue.Instance.nextInfoOpenStage, nowStage));
					}
				}
				else if(DataBase.Instance.selectstage == "daily") {
					StartCoroutine(GameReStart (SaveLoadManager.Instance.GetDailyTema(), SaveLoadManager.Instance.GetDailyStage()+1, SaveLoadManager.Instance.GetDailyStage()+1));
				}
				else if(DataBase.Instance.selectstage == "infinity") {
					StartCoroutine(GameReStart (0, SaveLoadManager.Instance.GetInfinityStage()+1, SaveLoadManager.Instance.GetInfinityStage()+1));
				}
			}
		}
	}
	
	/// <summary>
	/// Replays the stage just played. The first call resets the tema bookkeeping and points the
	/// next-info fields at the current stage, then the cost and continue-run checks run as in
	/// NextStart.
	/// </summary>
	void ReplayStart() {
		AudioManager.Instance.Play (9, false, "effect", 1, -1, false, 0f);
		
		if(firstReplay == true) {
			if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity") {
				CommonValue.Instance.selectTema = -1;
			}
			else if(DataBase.Instance.selectstage == "stage") {
				MaxTemaCheck();

				if(GameManager.Instance.GetWin() == 1) {
					CommonValue.Instance.openLose = true;
				}
				
				CommonValue.Instance.nextStarOpenStage = -1;
				CommonValue.Instance.nextInfoOpenTema = GameManager.Instance.playtema;
				CommonValue.Instance.nextInfoOpenStage = GameManager.Instance.playstage;
			}
			firstReplay = false;
		}

		int nowStage = GameManager.Instance.playstage + (GameManager.Instance.playtema-1) * 60;

		bool isPossible = true;

		// In a continue run with the stop-on-lose option, a loss ends the run here. isPossible
		// turns false, so no restart is requested even after the cost checks below.
		if(CommonValue.Instance.GetContinueLife() && CommonValue.Instance.continue_lose && GameManager.Instance.GetWin() == 1) {
			isPossible = false;
			CommonValue.Instance.SetContinueLife(false);
			CommonValue.Instance.SetContinueResult(true);
			SceneManager.Instance.LoadScene("Menu");
		}

		if(DataBase.Instance.selectstage == "stage") {
			if(int.Parse (SaveLoadManager.Instance.GetSaveData("clover")) - DataBase.Instance.stageScoreList[nowStage].seed < 0) {
				isPossible = false;
				if(CommonValue.Instance.GetContinueLife()) {
					CommonValue.Instance.SetContinueLife(false);
					CommonValue.Instance.SetContinueResult(true);
					SceneManager.Instance.LoadScene("Menu");
				}
				else {
					GameManager.Instance.OpenPopupWindow(Language.Instance.GetText(279));
				}
			}
		}
		else if(DataBase.Instance.selectstage == "daily") {
			// Unlike NextStart, the daily and infinity costs are looked up for the current stage,
			// not the following one.
			if(int.Parse (SaveLoadManager.Instance.GetSaveData("daily_count")) - DataBase.Instance.weekStageInfo[SaveLoadManager.Instance.GetDailyTema()+"_"+(SaveLoadManager.Instance.GetDailyStage())].seed < 0) {
				isPossible = false;
				if(CommonValue.Instance.GetContinueLife()) {
					CommonValue.Instance.SetContinueLife(false);
					CommonValue.Instance.SetContinueResult(true);
					SceneManager.Instance.LoadScene("Menu");
				}
				else {
					GameManager.Instance.OpenPopupWindow(Language.Instance.GetText(230));
				}
			}
		}
		else if(DataBase.Instance.selectstage == "infinity") {
			if(int.Parse (SaveLoadManager.Instance.GetSaveData("clover")) - DataBase.Instance.infinity_seed[SaveLoadManager.Instance.GetInfinityStage()].seed < 0) {
				isPossible = false;
				if(CommonValue.Instance.GetContinueLife()) {
					CommonValue.Instance.SetContinueLife(false);
					CommonValue.Instance.SetContinueResult(true);
					SceneManager.Instance.LoadScene("Menu");
				}
				else {
					GameManager.Instance.OpenPopupWindow(Language.Instance.GetText(279));
				}
			}
		}

		if(isPossible) {
			if(CommonValue.Instance.GetContinueLife() && CommonValue.Instance.continue_gold && SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold()) {
				CommonValue.Instance.SetContinueLife(false);
				CommonValue.Instance.SetContinueResult(true);
				SceneManager.Instance.LoadScene("Menu");
			}
			else if(CommonValue.Instance.GetContinueLife() && CommonValue.Instance.continue_food && SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood()) {
				CommonValue.Instance.SetContinueLife(false);
				CommonValue.Instance.SetContinueResult(true);
				SceneManager.Instance.LoadScene("Menu");
			}
			else if(CommonValue.Instance.GetContinueLife() && CommonValue.Instance.continue_item && SaveLoadManager.Instance.GetItemCount() >= SaveLoadManager.Instance.GetItemStorage()) {
				CommonValue.Instance.SetContinueLife(false);
				CommonValue.Instance.SetContinueResult(true);
				SceneManager.Instance.LoadScene("Menu");
			}
			else {
				if(DataBase.Instance.selectstage == "stage") {
					if(CommonValue.Instance.mainstory_nextplay) {
						SceneManager.Instance.LoadScene ("MainStory");
					}
					else {
						StartCoroutine(GameReStart (GameManager.Instance.playtema, GameManager.Instance.playstage, nowStage));
					}
				}
				else if(DataBase.Instance.selectstage == "daily") {
					StartCoroutine(GameReStart (SaveLoadManager.Instance.GetDailyTema(), SaveLoadManager.Instance.GetDailyStage(), SaveLoadManager.Instance.GetDailyStage()));
				}
				else if(DataBase.Instance.selectstage == "infinity") {
					StartCoroutine(GameReStart (0, SaveLoadManager.Instance.GetInfinityStage(), SaveLoadManager.Instance.GetInfinityStage()));
				}
			}
		}
	}
	
	bool gameStart = false;
	/// <summary>
	/// Asks the server to start the given stage, with realstage as the flat stage number sent. The
	/// reply is stored and then the game or story scene is loaded.
	/// </summary>
	IEnumerator GameReStart(int tema, int stage, int realstage) {
		// gameStart blocks a second request while one is pending. The callback clears it whether
		// or not the request succeeds.
		if (gameStart == true)
			yield break;
		
		gameStart = true;
		
		WWWForm form = new WWWForm();
		
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("session", DataBase.Instance.loginsession);
		form.AddField("tema", tema);
		form.AddField("stage", realstage);
		form.AddField("stagetype", DataBase.Instance.selectstage);
		form.AddField("isreplay", 1);
		
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			gameStart = false;
			if (!iserror) {
				// The server answers with a bare keyword for failures and with a JSON object of
				// strings on success. Keywords about missing clovers or daily skulls end a
				// continue run silently, and otherwise show a popup.
				if (wwwtext == "error") {
					BackGround.Instance.OpenErrorPopup ("STAGESTART", 0);
				}
				else if(wwwtext == "noboss") {
					GameManager.Instance.OpenPopupWindow(Language.Instance.GetText(346));
				}
				else if(wwwtext == "noclover") {
					if(CommonValue.Instance.GetContinueLife()) {
						SceneManager.Instance.LoadScene("Menu");
					}
					else {
						GameManager.Instance.OpenPopupWindow(Language.Instance.GetText(279));
					}
				}
				else if(wwwtext == "nodailyskull") {
					if(CommonValue.Instance.GetContinueLife()) {
						SceneManager.Instance.LoadScene("Menu");
					}
					else {
						GameManager.Instance.OpenPopupWindow(Language.Instance.GetText(230));
					}
				}
				else if (wwwtext == "nosession") {
					BackGround.Instance.OpenErrorPopup(string.Empty, 2);
				}
				else {
					Dictionary<string, string>dataDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);

					CommonValue.Instance.worldbattle_guildsolidier = string.Empty;
					if(dataDic.ContainsKey("solidier")) {
						CommonValue.Instance.worldbattle_guildsolidier = dataDic["solidier"];
					}

					CommonValue.Instance.game_friendchar = string.Empty;
					CommonValue.Instance.game_friendpet0 = string.Empty;
					CommonValue.Instance.game_friendpet1 = string.Empty;
					
					// The reply must contain a "sol_" entry for each of the eight soldier types.
					// Each one is stored in PlayerPrefs under "solidier_" plus the same name.
					for(int i = 0; i<8; i++) {
						PlayerPrefs.SetInt("solidier_"+Constants.NAMELIST_SOLIDIER[i], int.Parse (dataDic ["sol_"+Constants.NAMELIST_SOLIDIER[i]]));
						PlayerPrefs.Save ();
					}
					switch(DataBase.Instance.selectstage) {
					case "stage":
						SaveLoadManager.Instance.SetSaveData("clover", dataDic["clover"]);
						SaveLoadManager.Instance.SetNowTema(tema);
						SaveLoadManager.Instance.SetNowStage(stage);

						// Starting the furthest unlocked stage checks whether its flat number is
						// marked "stageopen" in itemResultList. If it is, the story scene is
						// queued to play before the game.
						if(SaveLoadManager.Instance.GetMaxTema() == tema && SaveLoadManager.Instance.GetMaxStage() == stage) {
							int newStage = stage + (tema-1) * 60;
							if(DataBase.Instance.itemResultList [newStage.ToString()].story == "stageopen") {
								CommonValue.Instance.mainstory_nextplay = true;
								CommonValue.Instance.mainstory_replay = false;
								CommonValue.Instance.mainstory_type = DataBase.Instance.itemResultList [newStage.ToString()].story;
								CommonValue.Instance.mainstory_tema = tema;
								CommonValue.Instance.mainstory_stage = newStage;
							}
						}
						
						SaveLoadManager.Instance.SetSaveData("bunning_goldcart", dataDic["bunning_goldcart"]);
						break;
					case "daily":
						SaveLoadManager.Instance.SetSaveData("daily_count", dataDic["daily_count"]);
						SaveLoadManager.Instance.SetDailyTema(tema);
						SaveLoadManager.Instance.SetDailyStage(stage);
						SaveLoadManager.Instance.SetSaveData("bunning_goldcart", dataDic["bunning_goldcart"]);
						break;
					case "infinity":
						SaveLoadManager.Instance.SetSaveData("clover", dataDic["clover"]);
						SaveLoadManager.Instance.SetInfinityStage(stage);
						SaveLoadManager.Instance.SetSaveData("bunning_goldcart", dataDic["bunning_goldcart"]);
						break;
					}
					
					if(CommonValue.Instance.mainstory_nextplay) {
						SceneManager.Instance.LoadScene("MainStory");
					}
					else {
						SceneManager.Instance.LoadScene("Game");
					}
				}
			}
			else {
				BackGround.Instance.OpenErrorPopup ("STAGESTART", 1);
			}
		};
		
		// BackGround runs the web request, and this coroutine waits until the request and its
		// callback have finished.
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/startGame.php", "stageinfo_startgame", sv, true));
	}

	/// <summary>
	/// When the furthest unlocked tema is above 5, points the next-info tema at the selected tema,
	/// clears the stage and star targets to -1 and sets isMaxTema.
	/// </summary>
	void MaxTemaCheck() {
		if(SaveLoadManager.Instance.GetMaxTema() > 5) {
			CommonValue.Instance.nextInfoOpenTema = CommonValue.Instance.selectTema;
			CommonValue.Instance.nextInfoOpenStage = -1;
			CommonValue.Instance.nextStarOpenTema = -1;
			CommonValue.Instance.nextStarOpenStage = -1;

			isMaxTema = true;
		}
	}

	/// <summary>
	/// Step counter and wait timer for the reward reveal in Update state 12. They work like state,
	/// timecheck and selecttime, but apply to one tile at a time.
	/// </summary>
	int itemstate;
	float itemtime = 0;
	float itemmaxtime = 0;
	static Dictionary<string, int> aph;
	bool itemtimeuse = false;
	
	/// <summary>
	/// Make sure the first-call setup in NextStart and ReplayStart runs only once per result
	/// screen.
	/// </summary>
	bool firstNext = true;
	bool firstReplay = true;

	bool isMaxTema = false;
	
	/// <summary>
	/// Experience bar animation values. isLevelUp and levelUpMaxAni choose the fill phase, needExp
	/// is the maximum shown in the label, and myGoDirExp is the slider value (0 to 1) to stop at.
	/// </summary>
	bool isLevelUp;
	bool levelUpMaxAni;
	int needExp;
	float myGoDirExp;
}
