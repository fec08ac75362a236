/*
 * Runs the in-play side of a match: per-frame key input, camera zoom, the staged ready countdown,
 * the AI-battle clock, the slide animations of soldier and guild cards, and the end-of-match flow
 * that frames a final target, stops every unit and opens the result or item choice. Number keys
 * and the auto-summon coroutine spend the same per-card stock (amountSolidier), cooldown flag
 * (cardlife) and hide animation (cardmove/cardup), which Update plays out frame by frame.
 * Time.timeScale and gameTimeScale are set together, so logic multiplied by gameTimeScale follows
 * the speed buttons and the slow-motion ending. OpenResult and lastMonster each guard with a flag
 * so they run once per match, and lastMonster ends by starting OpenResult.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public partial class GameManager : MonoBehaviour
{
	/// <summary>
	/// Polls once per frame; each section below is independent, so one frame can handle key input,
	/// zoom, ready staging, the AI-battle clock, card slides and the mask fade together.
	/// </summary>
	void Update(){
		if(Input.GetKeyDown(KeyCode.Alpha1)){
			// A key summons only while its soldier name is still in solKeyboard; the hide branch
			// of the card slide removes the name once that card's stock reaches zero, so an
			// emptied card stops reacting to its key.
			if(solKeyboard.Contains(Constants.NAMELIST_SOLIDIER[0])){
				ClickSolidier(CommonValue.Instance.GetSolidierNum(Constants.NAMELIST_SOLIDIER[0]));
			}
		}
		if(Input.GetKeyDown(KeyCode.Alpha2)){
			if(solKeyboard.Contains(Constants.NAMELIST_SOLIDIER[1])){
				ClickSolidier(CommonValue.Instance.GetSolidierNum(Constants.NAMELIST_SOLIDIER[1]));
			}
		}
		if(Input.GetKeyDown(KeyCode.Alpha3)){
			if(solKeyboard.Contains(Constants.NAMELIST_SOLIDIER[2])){
				ClickSolidier(CommonValue.Instance.GetSolidierNum(Constants.NAMELIST_SOLIDIER[2]));
			}
		}
		if(Input.GetKeyDown(KeyCode.Alpha4)){
			if(solKeyboard.Contains(Constants.NAMELIST_SOLIDIER[3])){
				ClickSolidier(CommonValue.Instance.GetSolidierNum(Constants.NAMELIST_SOLIDIER[3]));
			}
		}
		if(Input.GetKeyDown(KeyCode.Alpha5)){
			if(solKeyboard.Contains(Constants.NAMELIST_SOLIDIER[4])){
				ClickSolidier(CommonValue.Instance.GetSolidierNum(Constants.NAMELIST_SOLIDIER[4]));
			}
		}
		if(Input.GetKeyDown(KeyCode.Alpha6)){
			if(solKeyboard.Contains(Constants.NAMELIST_SOLIDIER[5])){
				ClickSolidier(CommonValue.Instance.GetSolidierNum(Constants.NAMELIST_SOLIDIER[5]));
			}
		}
		if(Input.GetKeyDown(KeyCode.Alpha7)){
			if(solKeyboard.Contains(Constants.NAMELIST_SOLIDIER[6])){
				ClickSolidier(CommonValue.Instance.GetSolidierNum(Constants.NAMELIST_SOLIDIER[6]));
			}
		}
		if(Input.GetKeyDown(KeyCode.Alpha8)){
			if(solKeyboard.Contains(Constants.NAMELIST_SOLIDIER[7])){
				ClickSolidier(CommonValue.Instance.GetSolidierNum(Constants.NAMELIST_SOLIDIER[7]));
			}
		}



		// Raises the zoom factor toward a cap of 2 at zoomspeed per second and clears zoom on
		// reaching it; with zoomspeed 1/1.3, a factor starting at 1 reaches 2 in about 1.3
		// seconds. If the factor is already 2 or more, nothing changes and zoom stays set.
		if(zoom){
			tempf = gameCamera.ZoomFactor;
			if(tempf < 2f){
				tempf += zoomspeed * Time.deltaTime;
				if(tempf > 2f){
					tempf = 2f;
					zoom = false;
				}
				gameCamera.ZoomFactor = tempf;
			}
		}

		// Stages are timed with realtimeSinceStartup, so their delays ignore Time.timeScale, which
		// ReadyStart sets to 1 only at its last step; pause, or appPause other than 1, holds the
		// current stage.
		if(readying && !pause && SceneManager.Instance.appPause == 1){
			// Each time readyTime elapses the timer restarts and ReadyStart advances one stage,
			// which may also change readyTime for the next wait.
			if(Time.realtimeSinceStartup - readyTempTime >= readyTime){
				readyTempTime = Time.realtimeSinceStartup;

				startLabel.gameObject.SetActive(true);

				ReadyStart();
			}
		}

		// Clock counts down except while aitutoing; it turns red between 10 and 30 seconds left
		// and keeps that colour below 10, where only the blinking runs.
		if(DataBase.Instance.selectstage == "aibattle"){
			if(!aitutoing){
				aibattleTime -= Time.deltaTime;
			}
			if(aibattleTime <= 10f){
				// battleAlpha collects time and every 0.25 seconds flips the label alpha between 0
				// and 1, giving a two-per-second blink.
				battleAlpha += Time.deltaTime;
				if(battleAlpha > 0.25f){
					if(label_aibattle_time.alpha == 0f){
						label_aibattle_time.alpha = 1f;
					}else{
						label_aibattle_time.alpha = 0f;
					}
					battleAlpha = 0;
				}
			}else if(aibattleTime <= 30f){
				label_aibattle_time.color = Constants.COLOR_DEFAULTRED;
			}

			// Gates are scored from aigateLife: a value of 2 counts for the enemy, 1 for the
			// player, any other value for neither; more player gates passes 0 to SetWin, fewer
			// passes 1, equal passes 2. While isEnd stays false this block repeats every frame
			// with the clock held at 0, and OpenResult's isGameResult guard makes the repeat calls
			// return at once.
			if(aibattleTime <= 0 && !isEnd){
				aibattleTime = 0;
				myGateCount = 0;
				enemyGateCount = 0;

				for(int i = 0 ; i < 3 ; i++){
					if(aigateLife[i] == 2){
						enemyGateCount++;
					}
					if(aigateLife[i] == 1){
						myGateCount++;
					}
				}

				//서로 소환한 군사수 체크
				mysolcheck = 0;
				aisolcheck = 0;
				// Each side's total is remaining stock over all 8 card types plus that side's
				// units currently alive on the field.
				for(int i = 0 ; i < 8 ; i++){
					mysolcheck = mysolcheck + amountSolidier[i];
					aisolcheck = aisolcheck + aisol_count[i];
				}

				mysolcheck = mysolcheck + solidierMng.aliveSolidierList.Count;	//현재 소환 중인 군사도 카운트
				aisolcheck = aisolcheck + solidierMng.aialiveSolidierList.Count;	//현재 소환 중인 군사도 카운트

				if(myGateCount > enemyGateCount){
					SetWin(0);
				}else if(myGateCount == enemyGateCount){
					SetWin(2);
				}else{
					SetWin(1);
				}

				StartCoroutine(OpenResult(0));
			}

			// Example: 125.7 seconds shows as 2:05, from (int)(125.7/60) = 2 minutes and
			// (int)(125.7 % 60) = 5 seconds padded to two digits.
			label_aibattle_time.text = string.Format("{0:0}:{1:00}", (int)(aibattleTime/60), (int)(aibattleTime%60));
			
			//재사용대기시간
			for(int i = 0 ; i < 8 ; i++){
				// An AI card's cooldown runs only while it is cooling and still has stock;
				// reaching zero sets aisol_coollife, which lets the auto-summon loop spend that
				// card again.
				if(!aisol_coollife[i] && aisol_count[i] > 0){
					aisol_cooltime[i] -= Time.deltaTime*gameTimeScale;
					if(aisol_cooltime[i] <= 0){
						aisol_coollife[i] = true;
					}
				}
			}
		}

		// A raised card slides up at 1000 units per second times gameTimeScale until y = -290; a
		// hidden card slides down to -298 while stock remains or to -400 once empty. From -290 at
		// speed 1, the 8-unit drop takes about 0.008 seconds and the 110-unit drop about 0.11
		// seconds.
		for(int i = 0 ; i < 8 ; i++){
			if(cardmove[i]){
				if(cardup[i]){//은폐해제
					cardPos[i] = cardObj[i].transform.localPosition;
					cardPos[i].y += 1000f * Time.deltaTime * gameTimeScale;

					if(cardPos[i].y > -290){
						cardPos[i].y = -290;
						cardmove[i] = false;
					}

					cardObj[i].transform.localPosition = cardPos[i];
				}else{//은폐
					if(amountSolidier[i] <= 0){
						solKeyboard.Remove(Constants.NAMELIST_SOLIDIER[i]);
						maxDownY = -400;
					}else{
						maxDownY = -298;
					}

					cardPos[i] = cardObj[i].transform.localPosition;
					cardPos[i].y -= 1000f * Time.deltaTime * gameTimeScale;

					if(cardPos[i].y < maxDownY){
						cardPos[i].y = maxDownY;
						cardmove[i] = false;
					}

					cardObj[i].transform.localPosition = cardPos[i];
				}
			}
		}

        //길드카드도 군사카드와 같이 은폐효과 추가
        if (guildcardmove)
        {
            // Guild card follows the same slide, but its hidden depth depends on useGuild: -400
            // once used, otherwise -298.
            if (guildcardup)
            {//은폐해제
                guildcardPos = cardObj_Guild.transform.localPosition;
                guildcardPos.y += 1000f * Time.deltaTime * gameTimeScale;

                if (guildcardPos.y > -290)
                {
                    guildcardPos.y = -290;
                    guildcardmove = false;
                }

                cardObj_Guild.transform.localPosition = guildcardPos;
            }
            else
            {//은폐
                if (useGuild)
                {
                    maxDownY = -400;
                }
                else
                {
                    maxDownY = -298;
                }

                guildcardPos = cardObj_Guild.transform.localPosition;
                guildcardPos.y -= 1000f * Time.deltaTime * gameTimeScale;

                if (guildcardPos.y < maxDownY)
                {
                    guildcardPos.y = maxDownY;
                    guildcardmove = false;
                }

                cardObj_Guild.transform.localPosition = guildcardPos;
            }
        }

        // maskcolor is kept on a 0–255 scale and divided by 255 for Color; at 300 per second, a
        // value of 255 reaches 0 in 0.85 seconds at speed 1, then masklife stops the fade.
        if (masklife)
        {
			maskcolor -= 300 * Time.deltaTime * gameTimeScale;
			if(maskcolor <= 0){
				maskcolor = 0;
				masklife = false;
			}
			mask.color = (new Color(maskcolor/255, maskcolor/255, maskcolor/255));
		}
	
	}

	//게임 시작 전 준비 문구를 단계별로 화면에 띄우는 부분
	void ReadyStart(){
		// One stage per call from Update. From 0, case 0 sets readynum to 7 and the increment at
		// the end makes it 8, so the next call runs case 8. Case 7 runs only when readynum reaches
		// 7 by counting up from 1 to 6, values that change nothing but the counter.
		switch(readynum){
			case 0:
				startLabel.text = Language.Instance.GetText(119);
				readynum = 7;
				readyTime = 0.7f;
				break;
			case 7:
				startLabel.text = Language.Instance.GetText(21);
				readyTime = 0.3f;
				break;
			case 8:
				// Clearing readying stops Update from calling here again; play speed is reset to 1
				// on both scales before the fast option is reapplied.
				readying = false;
				startLabel.gameObject.SetActive(false);
				Time.timeScale = 1f;
				gameTimeScale = 1f;
				// Card colliders are enabled at this step, so cards take input once play begins.
				for(int i = 0 ; i < 8 ; i++){
                    cardObj[i].GetComponent<BoxCollider>().enabled = true;
				}
				
				if(CommonValue.Instance.ingame_fast){
					ChangeFast();
				}
				if(DataBase.Instance.selectstage == "aibattle"){
					AIGameCheck();
				}
				break;
		}
		readynum++;
	}

	//주인공 사망 시 패배 처리
    void DeadStart()
    {
        // Loss is recorded first; lastMonster then sets it again from the target's tag, and a
        // Player-tagged hero is framed 80 units above its position.
        SetWin(1);
		StartCoroutine(lastMonster(heroScript.gameObject));
	}

	//게임 결과 처리
	public IEnumerator OpenResult(float time = 0){
		// isGameResult lets only the first call run; later calls, such as the repeats from the
		// AI-battle clock or the one started at the end of lastMonster, end here.
		if(isGameResult){
			yield break;
		}else{
			isGameResult = true;
		}

		// On a player win, if the closing shot has not run and a last monster is recorded, that
		// monster is framed at half its sprite height; the result flow below continues alongside
		// that camera move.
		if(!islastMonster && GetWin() == 0 && lastMon != null){
			StartCoroutine(lastMonster(lastMon, lastMon.GetComponent<BaseUnit>().spriteHeight / 2));
		}
		GameUIRoot.SetActive(false);

		// Nothing below runs until the ServerData coroutine, started by its method name, has
		// finished.
		yield return StartCoroutine("ServerData");
		isFinish = true;
		solidierMng.AllStop();
		MonsterManager.Instance.AllStop();
		StoneRoot.DeadAllStone();
		throwMng.AllDeadPad();
		ghostMng.AllDeadPad();
		// With gameTimeScale at 0, every Update step multiplied by it (card slides, mask fade, AI
		// cooldowns) stops moving.
		gameTimeScale = 0;

        // Item choice opens only for a player win outside the tutorial, aibattle and infinity
        // stages; the time delay applies only to the other path before resultStart.
        if (GetWin() == 0 && !tutoing && DataBase.Instance.selectstage != "aibattle" && DataBase.Instance.selectstage != "infinity") //게임종료 후 아이템 선택지 불러오기
        {//승리 시
            ItemSelect.SetActive(true);
			ItemSelect.GetComponent<ItemSelect_New>().Init(resultItem, resultItemcount, selectItemNum, oneResultItem[0], oneResultItemCount[0]);
		}else{//그 외
			yield return new WaitForSeconds(time);
			resultStart();
		}
	}

	public void endScenarioAfterLastMonster(){
		// Opens the result with a 1 second wait before resultStart whenever the item choice is not
		// shown.
		StartCoroutine(OpenResult(1f));
	}

    /*
    * 마지막 대상에게 카메라를 이동하고 확대한 뒤 결과를 여는 연출
    */
	public IEnumerator lastMonster(GameObject g, float _height = 0f){
		// islastMonster makes the closing shot run once, and OpenResult reads the same flag to
		// skip starting its own shot.
		if(islastMonster){
			yield break;
		}else{
			islastMonster = true;
		}
		
		StoneRoot.ClickStone();
		GameUIRoot.SetActive(false);
		// Slow motion at 0.4 runs while the target is chosen; Zoom below resets both scales to 1.
		Time.timeScale = 0.4f;
		gameTimeScale = 0.4f;
		// Target tag decides the outcome: an AI hero means the player won and aibattle(true) is
		// called, the player's own hero means a loss with the camera raised 80 units, and anything
		// else counts as a win.
		if(g.tag == "AIPlayer"){
			SetWin(0);
			aibattle(true);
		}else if(g.tag == "Player"){
			SetWin(1);
			_height = 80;
		}else{
			SetWin(0);
		}

		
		
		// Against a boss, a player win always frames the boss, at 0.1 speed; an AI hero boss is
		// cleared when the player wins.
		if(isboss != null){		//보스 상대 때
			if(GetWin() == 0){
				g = isboss;
				Time.timeScale = 0.1f;
				gameTimeScale = 0.1f;
			}
			
			// On a win g already points at isboss, so this branch adds only clearing isboss and
			// setting the win again.
			if(isboss.tag == "AIPlayer" && GetWin() == 0){
				g = isboss;
				isboss = null;
				SetWin(0);
			}
		}
		
		if(g.tag == "AIPlayer"){
			//AI 주인공은 부모 오브젝트 위치를 더해서 카메라 이동 위치를 구함
			Vector3 _view = g.transform.localPosition + g.transform.parent.localPosition;
			// Height is set to 0 for AI heroes, so _height is ignored on this path.
			_view.y = 0;
			lastCamMovePos = _view;
		}else{
			lastCamMovePos = g.transform.localPosition + new Vector3(0, _height, 0);
		}
		pos = gameCamera.transform.localPosition;
		// The tween is reset before from, to and duration are replaced, so it plays the new 1.3
		// second path from the camera's current spot.
		gameCamera.GetComponent<TweenPosition>().ResetToBeginning();
		gameCamera.GetComponent<TweenPosition>().from = pos;
		gameCamera.GetComponent<TweenPosition>().to = lastCamMovePos;
		gameCamera.GetComponent<TweenPosition>().duration = 1.3f;
		gameCamera.GetComponent<TweenPosition>().PlayForward();
		
		// 1/1.3 per second makes a zoom from 1 to 2 last about as long as the 1.3 second camera
		// tween.
		zoomspeed = 1f/1.3f;
		Zoom();
		// Zoom has set the scale back to 1, so this is a 1 second wait, and OpenResult starts
		// before the camera tween ends.
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(OpenResult());
	}
	
	void Zoom(){
		zoom = true;

		Time.timeScale = 1f;
		gameTimeScale = 1f;
	}



    void x2(){
		// Toggles between 2 and 1 and swaps the button sprite; from 4 or 8 it switches to 2.
		if(Time.timeScale != 2f){
			btn_speed.GetComponent<UISprite>().spriteName = "btn_speed2";
			Time.timeScale = 2f;
			gameTimeScale = 2f;
		}else{
			btn_speed.GetComponent<UISprite>().spriteName = "btn_speed1";
			Time.timeScale = 1f;
			gameTimeScale = 1f;
		}
	}
	
	void x4(){
		// x4 and x8 set speed without changing the speed button sprite.
		Time.timeScale = 4f;
		gameTimeScale = 4f;
	}
	
	void x8(){
		Time.timeScale = 8f;
		gameTimeScale = 8f;
	}

	//캐릭터 오토버튼 체크
	void CharAuto()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		// Below player level 5 the toggle is refused; outside the tutorial a warning shows text 17
		// with XX replaced by 5.
		if (SaveLoadManager.Instance.GetPlayerLevel() < 5){
			if(!tutoing){
				SetWarningLabel(Language.Instance.GetText(17).Replace("XX", "5"));
			}
			return;
		}
		
		// charAuto also controls whether AutoAnimation spins this button's two icons, and the
		// state is copied into CommonValue.ingame_auto_char.
		if(charAuto){		//오토가 켜져 있으면
			auto_char.enabled = false;
			
			auto_char_auto1.spriteName = "autonee_off_a";
			auto_char_auto2.spriteName = "autonee_off_b";
			
			charAuto = false;		//오토 꺼짐
			CommonValue.Instance.ingame_auto_char = false;
		}else{
			auto_char.enabled = true;
			
			auto_char_auto1.spriteName = "autonee_on_a";
			auto_char_auto2.spriteName = "autonee_on_b";
			
			charAuto = true;		//오토가 켜짐
			CommonValue.Instance.ingame_auto_char = true;
		}
	}

	//군사 오토버튼 체크
	void SolidierAuto()
	{
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0f);
		// Same level 5 gate as the hero toggle; solAuto is what SolidierAutoSum checks each pass
		// before summoning the player's soldiers.
		if (SaveLoadManager.Instance.GetPlayerLevel() < 5){
			if(!tutoing){
                SetWarningLabel(Language.Instance.GetText(17).Replace("XX", "5"));
			}
			return;
		}
		
		if(solAuto){
			auto_solidier.enabled = false;
			
			auto_solidier_auto1.spriteName = "autonee_off_a";
			auto_solidier_auto2.spriteName = "autonee_off_b";
			
			solAuto = false;
			CommonValue.Instance.ingame_auto_solidier = false;
		}else{
			auto_solidier.enabled = true;
			
			auto_solidier_auto1.spriteName = "autonee_on_a";
			auto_solidier_auto2.spriteName = "autonee_on_b";
			
			solAuto = true;
			CommonValue.Instance.ingame_auto_solidier = true;
		}
	}

	/// <summary>
	/// Endless loop every 0.3 seconds of scaled time. With solAuto on, a pass summons at most one
	/// shield and at most one of cards 1 to 7 for the player; with aiauto on, the same for the AI
	/// side. The whole coroutine returns at once while aitutoing.
	/// </summary>
	IEnumerator SolidierAutoSum()
	{
		if(aitutoing){
			yield break;
		}
		
		bool solAutoFree = false;
		// solAutoFree is read once when the coroutine starts; with either rune equipped, shields
		// are placed on the chosen track and counted in the track totals.
		if(solidierMng.IsEquipRune(false, "shieldelemental", RUNELIST.SH_FRONTMOVE.ToString()) || solidierMng.IsEquipRune(false, "shieldelemental", RUNELIST.SH_RUNSHIELD.ToString())){
			solAutoFree = true;
		}
		
		while (true)
		{
			// During the ready stage the loop checks again once a second and summons nothing.
			if(readying){
				yield return new WaitForSeconds(1f);
				continue;
			}
			if (solAuto)
			{
				for(int i = 0 ; i < 4 ; i++){
					solauto_mon[i] = 0;
					solauto_sol[i] = 0;
				}

				//현재 나와있는 상대 파악
				int listCount = MonsterManager.Instance.AliveMonsterList.Count;

				// Each track's enemy pressure adds beforepower/attackTerm + hp per monster,
				// leaving out the boss; e.g. power 30, attackTerm 1.5 and hp 100 adds 120. The
				// loop counts AliveMonsterList but indexes AliveMonsterScriptList, so the two must
				// stay in step.
				for(int i = 0 ; i < listCount ; i++){
					if(bossMonster != MonsterManager.Instance.AliveMonsterScriptList[i] ){
						solauto_mon[MonsterManager.Instance.AliveMonsterScriptList[i].track] += MonsterManager.Instance.AliveMonsterScriptList[i].beforepower/MonsterManager.Instance.AliveMonsterScriptList[i].attackTerm + MonsterManager.Instance.AliveMonsterScriptList[i].hp;
					}
				}

				//현재 소환해 나와있는 내 군사가 어느 쪽에 얼마나 있는지 파악
				int solList = solidierMng.aliveSolidierList.Count;
				for(int i = 0 ; i < solList ; i++){
					if(solidierMng.aliveSolidierScriptList[i].monNameStr == "shieldelemental" && (!solAutoFree)){//방패병은 계산에서 제외
						continue;
					}
					solauto_sol[solidierMng.aliveSolidierScriptList[i].track] += solidierMng.aliveSolidierScriptList[i].beforepower/solidierMng.aliveSolidierScriptList[i].attackTerm + solidierMng.aliveSolidierScriptList[i].hp;
					
				}
				
				//자동 소환 코드
				solauto_min = solauto_mon[0] - solauto_sol[0];
				// -1 means no track chosen, which skips cards 1 to 7 and the free shield in this
				// pass.
				solauto_track = -1;

				if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity") //AI배틀 군사 자동 소환
				{
					solauto_track = 0;
				}
                else
                {

					//현재 우세하거나 비등비등한 트랙이 있다면 그 쪽으로 보냄 (단, 성문이 파괴되어 있다면 소환 처리 x)
					for(int i = 0 ; i < 4 ; i++){
						// Picks the open gate with the largest enemy-minus-own total, and >= sends
						// ties to the later track; e.g. totals 50, 80, 80, -10 with every gate
						// open pick track 2. The -1 test replaces the start value at the first
						// open gate, and with no gate open the track stays -1.
						if(gatelife[i] && (solauto_track == -1 || solauto_mon[i] - solauto_sol[i] >= solauto_min)){

							solauto_min = solauto_mon[i] - solauto_sol[i];
							solauto_track = i;
						}
					}
				}

				// The shield summon runs whether or not a track was chosen, passing -1 in aibattle
				// and infinity.
				if (cardlife[0] && amountSolidier[0] > 0) { //방패병 자동 소환
                    if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                    {//AI배틀, 무한 모드에서는 방패병을 바로 소환
                        if (solidierMng.CreateSolidier("shieldelemental", true, -1))
                        {
                            cardCoolImgObj[0].enabled = true;
                            cardlife[0] = false;

                            tempcooltime = DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[0] + "_" + SaveLoadManager.Instance.GetSolidierLevel(Constants.NAMELIST_SOLIDIER[0])].cooltime;

                            // The booster multiplies the cooldown by aibooster_cool_per, parsed
                            // with the invariant culture; e.g. 10 seconds times 0.8 gives 8.
                            if (CommonValue.Instance.aibattle_booster_shield){
								tempcooltime *= float.Parse(DataBase.Instance.gamedataList["aibooster_cool_per"], System.Globalization.CultureInfo.InvariantCulture);
							}

                            cardCoolScript[0].Init(0, tempcooltime);
                            amountSolidier[0]--;
                            mySolidier[0]++;

                            cardCounttext[0].text = "" + amountSolidier[0];

                            //군사카드 소환 후 남은 군사가 0이면 은폐처리
                            if (amountSolidier[0] <= 0){
								cardmove[0] = true;
                                cardup[0] = false;
                                cardImgObj[0].GetComponent<UISprite>().spriteName = "gamecard_" + Constants.NAMELIST_SOLIDIER[0] + "_off";
                            }
                        }
                    }
                    else if(!solAutoFree)
                    {
						//그 외 모드에서는 방패병을 순서대로 소환 시도
						for(int i = 0 ; i < 8 ; i+=2)
                        {
							// Tries i = 0, 2, 4, 6 in turn until a creation succeeds.
							if(solidierMng.CreateSolidier("shieldelemental", true, i))
                            {
                                cardCoolImgObj[0].enabled = true;
                                cardlife[0] = false;

                                tempcooltime = DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[0] + "_" + SaveLoadManager.Instance.GetSolidierLevel(Constants.NAMELIST_SOLIDIER[0])].cooltime;
                                
                                if (CommonValue.Instance.aibattle_booster_shield){
                                    tempcooltime *= float.Parse(DataBase.Instance.gamedataList["aibooster_cool_per"], System.Globalization.CultureInfo.InvariantCulture);
                                }

                                cardCoolScript[0].Init(0, tempcooltime);
                                amountSolidier[0]--;
                                mySolidier[0]++;

                                cardCounttext[0].text = "" + amountSolidier[0];

                                if (amountSolidier[0] <= 0){
								cardmove[0] = true;
                                    cardup[0] = false;
                                    cardImgObj[0].GetComponent<UISprite>().spriteName = "gamecard_" + Constants.NAMELIST_SOLIDIER[0] + "_off";
                                }

                                break;
                            }else{
								// When 6 fails, i becomes -1 and the step makes it 0, so the tries
								// start over; the loop exits only through the break after a
								// successful creation.
								if(i == 6){//처음부터 다시 반복
									i=-1;
								}
							}
						}
					}
				}

				if(solauto_track != -1)
				{
					autoSolidierNum = -1;

					// Priority runs from card 7 down to card 1; the && chain calls CreateSolidier
					// only for a card with stock that is off cooldown, and the first success wins.
					if (amountSolidier[7] > 0 && cardlife[7] && solidierMng.CreateSolidier("reapermagic", true, solauto_track))
					{
						autoSolidierNum = 7;
					}
                    else if (amountSolidier[6] > 0 && cardlife[6] && solidierMng.CreateSolidier("mummybig", true, solauto_track))
                    {
                        autoSolidierNum = 6;
                    }
                    else if (amountSolidier[5] > 0 && cardlife[5] && solidierMng.CreateSolidier("goblinmagic", true, solauto_track))
                    {
                        autoSolidierNum = 5;
                    }
                    else if (amountSolidier[4] > 0 && cardlife[4] && solidierMng.CreateSolidier("gabbywarrior", true, solauto_track))
                    {
                        autoSolidierNum = 4;
                    }
                    else if (amountSolidier[3] > 0 && cardlife[3] && solidierMng.CreateSolidier("goblinbig", true, solauto_track))
                    {
                        autoSolidierNum = 3;
                    }
                    else if (amountSolidier[2] > 0 && cardlife[2] && solidierMng.CreateSolidier("skeletonarcher", true, solauto_track))
                    {
                        autoSolidierNum = 2;
                    }
                    else if (amountSolidier[1] > 0 && cardlife[1] && solidierMng.CreateSolidier("goblinwarrior", true, solauto_track))
                    {
                        autoSolidierNum = 1;
                    }

                        // Bookkeeping runs only after a successful creation: stock down, count up,
                        // card hidden when empty, and the cooldown started from the card's level
                        // stats.
                        if (autoSolidierNum != -1) //값이 기본값에서 바뀐 경우만 소환 처리
					{
						amountSolidier[autoSolidierNum]--;
						mySolidier[autoSolidierNum]++;

						cardCounttext[autoSolidierNum].text = "" + amountSolidier[autoSolidierNum];

                        //군사카드 소환 후 남은 군사가 0이면 은폐처리
                        if (amountSolidier[autoSolidierNum] <= 0)
						{
							cardmove[autoSolidierNum] = true;
							cardup[autoSolidierNum] = false;
							cardImgObj[autoSolidierNum].GetComponent<UISprite>().spriteName = "gamecard_" + Constants.NAMELIST_SOLIDIER[autoSolidierNum] + "_off";
						}

						cardCoolImgObj[autoSolidierNum].enabled = true;
						cardlife[autoSolidierNum] = false;

                        tempcooltime = DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[autoSolidierNum] + "_" + SaveLoadManager.Instance.GetSolidierLevel(Constants.NAMELIST_SOLIDIER[autoSolidierNum])].cooltime;

                        if (CommonValue.Instance.aibattle_booster_shield){
							tempcooltime *= float.Parse(DataBase.Instance.gamedataList["aibooster_cool_per"], System.Globalization.CultureInfo.InvariantCulture);
						}

                        cardCoolScript[autoSolidierNum].Init(autoSolidierNum, tempcooltime);
					}

                if (solAutoFree)
                { //방패병 프리 소환권 획득 시 자동 소환 방식
						autoSolidierNum = -1;
						// With the free shield, the shield goes to the chosen track; cardlife[0]
						// stays false if the shield block above already summoned this pass.
						if(amountSolidier[0] > 0 && cardlife[0] && solidierMng.CreateSolidier("shieldelemental", true, solauto_track))
						{
							autoSolidierNum = 0;
						}

						if (autoSolidierNum != -1) //값이 기본값에서 바뀐 경우만 소환 처리
						{
							amountSolidier[autoSolidierNum]--;
							mySolidier[autoSolidierNum]++;

							cardCounttext[autoSolidierNum].text = ""+amountSolidier[autoSolidierNum];

                            //군사카드 소환 후 남은 군사가 0이면 은폐처리
                            if (amountSolidier[autoSolidierNum] <= 0)
							{
								cardmove[autoSolidierNum] = true;
								cardup[autoSolidierNum] = false;
								cardImgObj[autoSolidierNum].GetComponent<UISprite>().spriteName = "gamecard_" + Constants.NAMELIST_SOLIDIER[autoSolidierNum] + "_off";
							}

							cardCoolImgObj[autoSolidierNum].enabled = true;
							cardlife[autoSolidierNum] = false;

                            tempcooltime = DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[autoSolidierNum] + "_" + SaveLoadManager.Instance.GetSolidierLevel(Constants.NAMELIST_SOLIDIER[autoSolidierNum])].cooltime;

                            if (CommonValue.Instance.aibattle_booster_shield){
								tempcooltime *= float.Parse(DataBase.Instance.gamedataList["aibooster_cool_per"], System.Globalization.CultureInfo.InvariantCulture);
							}

                            cardCoolScript[autoSolidierNum].Init(autoSolidierNum, tempcooltime);
						}
					}
				}
			}
			
			
			if(aiauto){
				autoAIsolnum = -1;
				// The AI side does not pick tracks: it tries a shield, then the first of cards 7
				// to 1 that has stock, is off cooldown and is created. Each success resets that
				// card to its full cooldown, which Update counts down.
				if(aisol_count[0] > 0 && aisol_coollife[0] && solidierMng.AICreateSolidier("shieldelemental", true)){//방패병
					autoAIsolnum = 0;
					aisol_count[autoAIsolnum] = aisol_count[autoAIsolnum]-1;
					aisol_usecount[autoAIsolnum] = aisol_usecount[autoAIsolnum]+1;
					aisol_coollife[autoAIsolnum] = false;
					aisol_cooltime[autoAIsolnum] = aisol_maxcooltime[autoAIsolnum];
				}
				
				autoAIsolnum = -1;
				if(aisol_count[7] > 0 && aisol_coollife[7] && solidierMng.AICreateSolidier("reapermagic", true)){
					autoAIsolnum = 7;
				}
				else if (aisol_count[6] > 0 && aisol_coollife[6] && solidierMng.AICreateSolidier("mummybig", true)){
					autoAIsolnum = 6;
                }else if(aisol_count[5] > 0 && aisol_coollife[5] && solidierMng.AICreateSolidier("goblinmagic", true)){
					autoAIsolnum = 5;
				}else if(aisol_count[4] > 0 && aisol_coollife[4] && solidierMng.AICreateSolidier("gabbywarrior", true)){
					autoAIsolnum = 4;
				}else if(aisol_count[3] > 0 && aisol_coollife[3] && solidierMng.AICreateSolidier("goblinbig", true)){
					autoAIsolnum = 3;
				}else if(aisol_count[2] > 0 && aisol_coollife[2] && solidierMng.AICreateSolidier("skeletonarcher", true)){
					autoAIsolnum = 2;
				}else if(aisol_count[1] > 0 && aisol_coollife[1] && solidierMng.AICreateSolidier("goblinwarrior", true)){
					autoAIsolnum = 1;
				}
				if(autoAIsolnum != -1){
					aisol_count[autoAIsolnum] = aisol_count[autoAIsolnum]-1;
					aisol_usecount[autoAIsolnum] = aisol_usecount[autoAIsolnum]+1;
					aisol_coollife[autoAIsolnum] = false;
					aisol_cooltime[autoAIsolnum] = aisol_maxcooltime[autoAIsolnum];
				}
			}
			
			// The wait is in scaled time, so at speed 2 passes come twice as often in real time.
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Turns each active button's two icons by 1 degree in opposite directions, wrapping at 360 and
	/// -360; the 0.01 second wait resumes no more than once a frame, so the spin speed follows the
	/// frame rate.
	/// </summary>
	IEnumerator AutoAnimation(){					//오토 반짝반짝거릴 때 도는 회전 애니메이션
		while(true){
			for(int i = 0 ; i < 2 ; i++){//charAuto와 solAuto의 처리 2가지가 존재하니 체크
				if(i == 0){
					if(!charAuto){
						continue;
					}
					ttrans1 = auto_char_auto1.transform;
					ttrans2 = auto_char_auto2.transform;
				}else if(i == 1){
					if(!solAuto){
						continue;
					}
					ttrans1 = auto_solidier_auto1.transform;
					ttrans2 = auto_solidier_auto2.transform;
				}
				tpos = ttrans1.localEulerAngles;
				tpos.z = tpos.z+1;
				if(tpos.z >= 360f){
					tpos.z = 0;
				}
				ttrans1.localEulerAngles = tpos;
				tpos = ttrans2.localEulerAngles;
				tpos.z = tpos.z-1;
				if(tpos.z <= -360f){
					tpos.z = 0;
				}
				ttrans2.localEulerAngles = tpos;
			}
			yield return new  WaitForSeconds(0.01f);
		}
	}
	
	public void GateProtected(){
		for(int i = 0 ; i < 4 ; i++){
			bulletNum = bulletMng.ActiveBullet("boom");
			// -1 means no bullet was free, so that gate gets no effect; the others still get one.
			if(bulletNum != -1){
				bulletBomb = bulletMng.GetBulletBomb(bulletNum);
				bulletBomb.Init(typeElemental.NONE,"m", bossMonster, gateObj[i].transform.localPosition, Vector3.zero, GetAtlas("gameobject"), "gateprotected_", 8, 0.1f, true, false, false);
				bulletBomb.SetTargetInfo(bulletNum, "Monster", "SolidierShadow", true, 0, "Airborne", 2f, 0);					
				bulletBomb.SetOpenCollider();
				bulletBomb.SetCollider(Vector3.zero,new Vector3(220f,170f,1f));
			}
		}
	}


	
	public void AddCharSkill(float _a){
		heroScript.AddTimeGuage(_a);
	}
	
	public void AddAICharSkill(float _a){
		aiheroScript.AddAITimeGuage(_a);
	}
	
	public void EnemyHit(float _damage){
		enemyhpGuage.Hit(_damage);
	}
	
	//성문 때려질 때 타격 체크 로직
	public void GateHit(typeElemental elem, int _gatenum , float power ){
		// Early returns make hits on a missing index, a destroyed gate or zero power do nothing,
		// and skip the monster count update at the end.
		if(_gatenum == -1){return;}
		if(!gatelife[_gatenum]){return;}		//성문 이미 파괴된 경우
		if(power == 0){return;}		//파워 0인 경우
		
		//해당 성문 히트 연출 처리
		gatestate[_gatenum] = "hit";	
		gatenum[_gatenum] = 0;
        // Against a boss, 30% of power comes off the boss's hp and the enemy gauge while the
        // gate's hp is untouched; otherwise the gate loses exactly 1 hp whatever the power.
        if (bossMonster != null)
        {//보스 상대 시 보스 체력을 직접 깎음
			
			bossMonster.hp -= power * 0.3f;		//보스 상대로 강타당할 때 30% 주도록 처리함
			EnemyHit(power * 0.3f);
		}else{//일반 몹 상대 시 성문 체력을 깎음
			gatehp[_gatenum]--;
		}
		
		// The state rises at each 20% step down in hp ratio; at 80% or more it is left as it was,
		// so this code never lowers it.
		if(gatehp[_gatenum]/gateMaxhp[_gatenum] < 0.2f){
			gatehpstate[_gatenum] = 4;
		}else if(gatehp[_gatenum]/gateMaxhp[_gatenum] < 0.4f){
			gatehpstate[_gatenum] = 3;
		}else if(gatehp[_gatenum]/gateMaxhp[_gatenum] < 0.6f){
			gatehpstate[_gatenum] = 2;
		}else if(gatehp[_gatenum]/gateMaxhp[_gatenum] < 0.8f){
			gatehpstate[_gatenum] = 1;
		}
		
		
		//성문 없애는 처리
		if(gatehp[_gatenum] <= 0 && gatelife[_gatenum]){
			brokenGate++;
			gatelife[_gatenum] = false;
			
			//이 부분이 파괴된 상태로 만드는 처리
			gateSprite[_gatenum].SetSprite("gate5");
			gateObj[_gatenum].GetComponent<BoxCollider>().enabled = false;
            gatecard[_gatenum].SetActive(true);
			gatecard[_gatenum].GetComponent<UpAndHide_TK>().Init(gatecard[_gatenum].transform.localPosition);
			
			dropItemList.Add("400_1");		//성문 파괴 보상 주는 처리
			
			SetWarningLabel(Language.Instance.GetText(473));	//성문 파괴 말풍선
			
			if(brokenGate == 4){				//4 성문 모두 파괴된 경우
				// The stage is cleared only when all four gates are down.
				MonsterManager.Instance.StageClear(1f);
			}
		}

		MonsterManager.Instance.SetMonsterCount();
	}
}
