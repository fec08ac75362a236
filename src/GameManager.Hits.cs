/*
 * Runs the combat side of a two-sided match: a contested gate score that can flip a gate's owner,
 * damage to the player hero and the AI hero, timed disaster waves in infinity stages, and the
 * scroll bar the player picks one-shot spells from. Hits go through AIGateHit, Hit and AIHit,
 * which change shared HP and gauge fields at once, while ownership flips, disasters and scroll
 * effects run as coroutines that yield between steps. ChangeAIGate and scrollName act as busy
 * flags, so a second flip or a second scroll is refused while one is running. The pooled bullet
 * fields bulletNum, bulletMeteo, randX, randY and pos are shared by every coroutine here, and each
 * one is set and used with no yield in between.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GameManager :MonoBehaviour {

	/// <summary>
	/// Adds one point to one side of a gate's shared bar (the AI side when isAI is true, the player
	/// side otherwise), refreshes both gauges and the damage stage, and starts an ownership flip
	/// when a side fills the bar.
	/// </summary>
	public void AIGateHit(typeElemental elem, int _gatenum, bool isAI){
		// -1 means no gate, so nothing is touched.
		if(_gatenum == -1) return;

		if(isAI){

			// The two sides share a total of aigateMaxhp, so room for the new point is taken from
			// the other side. Example with max 10, me 6, enemy 4: 4+1+6=11 > 10, so me drops by 1
			// to 5, then enemy rises to 5.
			if(aigatehp_enemy[_gatenum] + 1 + aigatehp_me[_gatenum] > aigateMaxhp[_gatenum]){
				aigatehp_me[_gatenum] -= aigatehp_enemy[_gatenum] + 1 + aigatehp_me[_gatenum] - aigateMaxhp[_gatenum];
				if(aigatehp_me[_gatenum] < 0) aigatehp_me[_gatenum] = 0;
			}
			// The raised side is capped at max even when the other side was already 0 and could
			// give up nothing.
			aigatehp_enemy[_gatenum] ++;
			if(aigatehp_enemy[_gatenum] >= aigateMaxhp[_gatenum]) aigatehp_enemy[_gatenum] = aigateMaxhp[_gatenum];

		}else{
			
			if(aigatehp_me[_gatenum] + 1 + aigatehp_enemy[_gatenum] > aigateMaxhp[_gatenum]){
				aigatehp_enemy[_gatenum] -= aigatehp_me[_gatenum] + 1 + aigatehp_enemy[_gatenum] - aigateMaxhp[_gatenum];
				if(aigatehp_enemy[_gatenum] < 0) aigatehp_enemy[_gatenum] = 0;
			}
			aigatehp_me[_gatenum] ++;
			if(aigatehp_me[_gatenum] >= aigateMaxhp[_gatenum]) aigatehp_me[_gatenum] = aigateMaxhp[_gatenum];			
			
		}
		// The player gauge is clipped from the left edge to its share of max. The enemy gauge
		// starts at 1 minus its share, so the two bars fill in from opposite ends.
		ai_guage_me[_gatenum].ClipRect = new Rect(0, 0, aigatehp_me[_gatenum]/aigateMaxhp[_gatenum], 1);
		ai_guage_enemy[_gatenum].ClipRect = new Rect(1-aigatehp_enemy[_gatenum]/aigateMaxhp[_gatenum], 0, 1, 1);
		// Every hit puts the gate in "hit" and resets aigatenum and aigatehpstate. That makes a
		// ratio of 0.8 or more fall through all branches and keep stage 0.
		aigatestate[_gatenum] = "hit";
		aigatenum[_gatenum] = 0;
		aigatehpstate[_gatenum] = 0;

		// The owner's own side is the gate's life: aigateLife 2 (set by AIGATE_CHANGE_ENEMY) reads
		// the enemy share, and 1 (set by AIGATE_CHANGE_ME) reads the player share. Stages run from
		// 1 at below 0.8 down to 4 at below 0.2, and a share of 0 or less marks the gate dead and
		// turns off its collider.
		if(aigateLife[_gatenum] == 2){
			if(aigatehp_enemy[_gatenum]/aigateMaxhp[_gatenum] <= 0){
				aigatestate[_gatenum] = "dead";
				aigateObj[_gatenum].GetComponent<BoxCollider>().enabled = false;
			}else if(aigatehp_enemy[_gatenum]/aigateMaxhp[_gatenum] < 0.2f){
				aigatehpstate[_gatenum] = 4;
			}else if(aigatehp_enemy[_gatenum]/aigateMaxhp[_gatenum] < 0.4f){
				aigatehpstate[_gatenum] = 3;
			}else if(aigatehp_enemy[_gatenum]/aigateMaxhp[_gatenum] < 0.6f){
				aigatehpstate[_gatenum] = 2;
			}else if(aigatehp_enemy[_gatenum]/aigateMaxhp[_gatenum] < 0.8f){
				aigatehpstate[_gatenum] = 1;
			}
		}else if(aigateLife[_gatenum] == 1){
			// Example with max 10: an enemy-owned gate at enemy 10, me 0 loses one enemy point per
			// player hit, so enemy reaches 0 on the hit that brings me to 10. That one call marks
			// the gate dead and also meets the AIGATE_CHANGE_ME condition below.
			if(aigatehp_me[_gatenum]/aigateMaxhp[_gatenum] <= 0){
				aigatestate[_gatenum] = "dead";
				aigateObj[_gatenum].GetComponent<BoxCollider>().enabled = false;
			}else if(aigatehp_me[_gatenum]/aigateMaxhp[_gatenum] < 0.2f){
				aigatehpstate[_gatenum] = 4;
			}else if(aigatehp_me[_gatenum]/aigateMaxhp[_gatenum] < 0.4f){
				aigatehpstate[_gatenum] = 3;
			}else if(aigatehp_me[_gatenum]/aigateMaxhp[_gatenum] < 0.6f){
				aigatehpstate[_gatenum] = 2;
			}else if(aigatehp_me[_gatenum]/aigateMaxhp[_gatenum] < 0.8f){
				aigatehpstate[_gatenum] = 1;
			}
		}

		//아군에서 적으로 변경
		if(aigateLife[_gatenum] != 2 && aigatehp_enemy[_gatenum] >= aigateMaxhp[_gatenum] && ChangeAIGate[_gatenum] == false){
			// StartCoroutine runs the coroutine up to its first yield before it returns, so
			// ChangeAIGate is already true and the HP is already reset when the next check runs.
			// The other flip therefore cannot also start in this call.
			StartCoroutine(AIGATE_CHANGE_ENEMY(_gatenum));
		}
		//적에서 아군으로 변경
		if(aigateLife[_gatenum] != 1 && aigatehp_me[_gatenum] >= aigateMaxhp[_gatenum] && ChangeAIGate[_gatenum] == false){
			StartCoroutine(AIGATE_CHANGE_ME(_gatenum));
		}
	}

	/// <summary>
	/// Shows a colored, timed message on the AI alert widget. The animation starts before the label
	/// text and color are set, all in the same frame.
	/// </summary>
	private void SetAIAlert(string text, Color color, float time){
		ai_alert.GetComponent<AlertAnimation>().StartAlpha(Color.white, 1.3f, true, time);
		ai_alert_label.text = text;
		ai_alert_label.color = color;
	}

	/// <summary>
	/// Gives a gate to the enemy side. The flag, the owner, the labels and full enemy HP are set at
	/// once, and the explosion and the idle reset follow after 0.2 s and 0.1 s.
	/// </summary>
	IEnumerator AIGATE_CHANGE_ENEMY(int _gatenum) {
		ChangeAIGate[_gatenum] = true;
		aigateLife[_gatenum] = 2;
		SetAIAlert(Language.Instance.GetText(444), Constants.COLOR_DEFAULTRED, 1f);
		// Only gates 2 and 1 get a buff text here. For any other gate the label keeps its old text
		// but is still resized.
		if(_gatenum == 2){
			ai_buff_label.text = Language.Instance.GetText(832);
			ai_buff_label.color = Constants.COLOR_DEFAULTRED;
		}else if(_gatenum == 1){
			ai_buff_label.text = Language.Instance.GetText(833);
			ai_buff_label.color = Constants.COLOR_DEFAULTRED;
		}
		ai_buff_label.MakePixelPerfect();
		// HP is reset before the first yield, so hits that land during the 0.3 s of the animation
		// add to a bar that already belongs to the new owner.
		aigatehp_enemy[_gatenum] = aigateMaxhp[_gatenum];
		aigatehp_me[_gatenum] = 0;
		yield return new WaitForSeconds(0.2f);
		// The explosion is drawn only if the "boom" pool returns a free slot. If it returns -1,
		// the flip goes on with no effect.
		bulletNum = bulletMng.ActiveBullet("boom");
		if(bulletNum != -1){
			bulletBomb = bulletMng.GetBulletBomb(bulletNum);
			bulletBomb.Init(typeElemental.NONE, "m", null, aigateObj[_gatenum].transform.localPosition, Vector3.zero, GetAtlas("common_effect"), "dead_", 4, 0.05f, true, false, false);
			bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonster", true, 0, string.Empty, 0, 0);
			bulletBomb.SetTurn(string.Empty, 180);
			bulletBomb.SetDepth(1000);
			bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
		}
		// The gate becomes hittable again, and ChangeAIGate clears, only after the sprite and
		// facing are switched, which is 0.3 s after the flip began.
		yield return new WaitForSeconds(0.1f);
		ai_git[_gatenum].spriteName = "git_enemy";
		aigateChildObj[_gatenum].transform.localEulerAngles = Vector3.up*0;
		aigatestate[_gatenum] = "idle";
		aigatenum[_gatenum] = 0;
		aigateObj[_gatenum].GetComponent<BoxCollider>().enabled = true;
		ChangeAIGate[_gatenum] = false;
	}

	/// <summary>
	/// Gives a gate to the player side, the mirror of AIGATE_CHANGE_ENEMY. It uses buff texts for
	/// gates 0 and 1, a yellow color and a facing of 180 degrees.
	/// </summary>
	IEnumerator AIGATE_CHANGE_ME(int _gatenum) {

		ChangeAIGate[_gatenum] = true;
		aigateLife[_gatenum] = 1;
		// In the "infinity" stage, winning a gate clears the stage, and the alert is shown only in
		// "aibattle".
		if(DataBase.Instance.selectstage == "infinity"){
			MonsterManager.Instance.StageClear(1.0f);
		}
		if(DataBase.Instance.selectstage == "aibattle"){
			SetAIAlert(Language.Instance.GetText(443), new Color(253f/255, 243f/255f, 0), 1f);
		}
		if(_gatenum == 0){
			ai_buff_label.text = Language.Instance.GetText(832);
			ai_buff_label.color = new Color32(253, 243, 0, 255);
		}else if(_gatenum == 1){
			ai_buff_label.text = Language.Instance.GetText(833);
			ai_buff_label.color = new Color32(253, 243, 0, 255);
		}
		ai_buff_label.MakePixelPerfect();
		aigatehp_me[_gatenum] = aigateMaxhp[_gatenum];
		aigatehp_enemy[_gatenum] = 0;
		yield return new WaitForSeconds(0.2f);
		bulletNum = bulletMng.ActiveBullet("boom");
		if(bulletNum != -1){
			bulletBomb = bulletMng.GetBulletBomb(bulletNum);
			bulletBomb.Init(typeElemental.NONE, "m", null, aigateObj[_gatenum].transform.localPosition, Vector3.zero, GetAtlas("common_effect"), "dead_", 4, 0.05f, true, false, false);
			bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonster", true, 0, string.Empty, 0, 0);
			bulletBomb.SetTurn(string.Empty, 180);
			bulletBomb.SetDepth(1000);
			bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
		}
		yield return new WaitForSeconds(0.1f);
		ai_git[_gatenum].spriteName = "git_me";
		// The child is turned 180 degrees about Y for the player side, while the enemy flip sets
		// 0.
		aigateChildObj[_gatenum].transform.localEulerAngles = Vector3.up*180;
		aigatestate[_gatenum] = "idle";
		aigatenum[_gatenum] = 0;
		aigateObj[_gatenum].GetComponent<BoxCollider>().enabled = true;
		ChangeAIGate[_gatenum] = false;
	}

	/// <summary>
	/// Applies damage (or healing, if the damage is negative) to the player hero after elemental,
	/// defence and attacker passive modifiers. It then handles death, the red flash, the number
	/// popup and the HP gauge.
	/// </summary>
	public void Hit(typeElemental elem, BaseUnit attacker, string _attackType, float _damage, float _damagereduce = 0f, bool ani = true, bool egnoredef = false, bool egnoremdef = false) {
		// While deathless is set, the hit is dropped whole, with no HP change, animation or popup.
		if(deathless) return;
		// damColorType 10 is the neutral popup color. 0 marks an element with the advantage and 20
		// marks a resisted hit.
		_tempReduce = 0;
		damColorType = 10;

		//상성 데미지 보정
		switch(elem){
		// The cycle is AIR over EARTH, EARTH over WATER, WATER over FIRE and FIRE over AIR. An
		// advantage subtracts 0.5 from the reduce term, raising damage. The reverse pairing adds
		// 0.5, lowering it. Any other pairing, or an element without a case, leaves it at 0.
		case typeElemental.AIR :
	        if(char_elemental == typeElemental.EARTH){
				damColorType = 0;
				_tempReduce -= 0.5f;
			}
	        if(char_elemental == typeElemental.FIRE){
				damColorType = 20;
				_tempReduce += 0.5f;
			}
			break;
		case typeElemental.EARTH :
	        if(char_elemental == typeElemental.WATER){
				damColorType = 0;
				_tempReduce -= 0.5f;
			}
	        if(char_elemental == typeElemental.AIR){
				damColorType = 20;
				_tempReduce += 0.5f;
			}			
			break;
		case typeElemental.FIRE :
	        if(char_elemental == typeElemental.AIR){
				damColorType = 0;
				_tempReduce -= 0.5f;
			}			
	        if(char_elemental == typeElemental.WATER){
				damColorType = 20;
				_tempReduce += 0.5f;
			}			
			break;
		case typeElemental.WATER :
	        if(char_elemental == typeElemental.FIRE){
				damColorType = 0;
				_tempReduce -= 0.5f;
			}			
	        if(char_elemental == typeElemental.EARTH){
				damColorType = 20;
				_tempReduce += 0.5f;
			}			
			break;
		}

		// Example: with "m", mdef 0.2, an advantaged element and _damagereduce 0, the percent is
		// (1-0.2)*(1-(-0.5)) = 0.8*1.5 = 1.2.
		float _dampercent = 0;		
		if(_attackType == "m" && !egnoremdef){	//정신공격이면
		_dampercent = (1 - heroScript.mdef) * (1 - (_tempReduce + _damagereduce));
		}else if(_attackType == "p" && !egnoredef){	//물리공격이면
		_dampercent = (1 - heroScript.def) * (1 - (_tempReduce + _damagereduce));
		}
		// The passive bonus follows the attacker's own attackType, not the _attackType passed in.
		// A null attacker adds nothing.
		float _passiveDam = 0;
		if(attacker != null){
			if(attacker.attackType == "m"){
				_passiveDam += attacker.pass_magic;
			}else if(attacker.attackType == "p"){
				_passiveDam += attacker.pass_physics;
			}
		}
		// A percent of 0 means no defence formula was applied: an unknown type or an ignored
		// defence. The damage then gets only the passive factor, so the element and _damagereduce
		// have no effect, and a product that works out to exactly 0 also lands here.
		if(_dampercent != 0){
			_damage *= (_dampercent) * (1 + _passiveDam);
		}else{
			_damage *= (1 + _passiveDam);
		}
		// Negative damage raises HP. It is capped at char_maxhp only in the surviving branch
		// below.
		char_hp -= _damage;
		if(ani) heroScript.StartHit();
		// At 0 HP or below, HP is clamped to 0.
		if(char_hp <= 0){
			char_hp = 0;
			// deadstart makes the DEAD state change and the delayed DeadStart call happen once,
			// even if more hits arrive during the 0.5 s delay.
			if(!deadstart){
				heroScript.ChangeState(BaseHero.HeroState.DEAD);
				deadstart = true;
				Invoke("DeadStart", 0.5f);
			}
		}
		else{
			// The red mask flash is started only by real damage with animation on, and only while
			// the hero is still alive.
			if(char_hp > char_maxhp) char_hp = char_maxhp;
			if(_damage > 0 && ani){
				mask.color = new Color(255f/255, 122f/255, 122f/255);
				maskcolor = 122;
				masklife = true;
			}
		}

		if(_damage > 0 && ani){
			damageObj = dmgMng.Appear();
			if(damageObj != null){
				damageObj.StartAni("Player", damColorType, _damage, heroObj.transform.localPosition + new Vector3(0,200,0), -1);
			}
		}

		// The gauge gets the HP fraction after clamping, so it stays within 0 to 1 as long as
		// char_maxhp is positive.
		hpGuage.value = char_hp/char_maxhp;
	}

	/// <summary>
	/// Ratio of the AI hero's current HP to its max. AIHit lowers aichar_hp without clamping it.
	/// </summary>
	public float GetAIHpPer(){
		return aichar_hp/aichar_maxhp;
	}

	/// <summary>
	/// Same damage formula as Hit, using the AI hero's element, defences and reduce field. There is
	/// no deathless check and no death handling, and the raw result goes straight to the AI gauge.
	/// </summary>
	public void AIHit(typeElemental elem, BaseUnit attacker, string _attackType, float _damage, float _damagereduce = 0f, bool ani = true, bool egnoredef = false, bool egnoremdef = false) {
		_aitempReduce = 0;
		damColorType = 10;

		//상성 데미지 보정
		switch(elem){
		case typeElemental.AIR :
			if(aichar_elemental == typeElemental.EARTH){
				damColorType = 0;
				_aitempReduce -= 0.5f;
			}
			if(aichar_elemental == typeElemental.FIRE){
				damColorType = 20;
				_aitempReduce += 0.5f;
			}
			break;
		case typeElemental.EARTH :
			if(aichar_elemental == typeElemental.WATER){
				damColorType = 0;
				_aitempReduce -= 0.5f;
			}
			if(aichar_elemental == typeElemental.AIR){
				damColorType = 20;
				_aitempReduce += 0.5f;
			}			
			break;
		case typeElemental.FIRE :
			if(aichar_elemental == typeElemental.AIR){
				damColorType = 0;
				_aitempReduce -= 0.5f;
			}			
			if(aichar_elemental == typeElemental.WATER){
				damColorType = 20;
				_aitempReduce += 0.5f;
			}			
			break;
		case typeElemental.WATER :
			if(aichar_elemental == typeElemental.FIRE){
				damColorType = 0;
				_aitempReduce -= 0.5f;
			}			
			if(aichar_elemental == typeElemental.EARTH){
				damColorType = 20;
				_aitempReduce += 0.5f;
			}			
			break;
		}

		float _dampercent = 0;		
		if(_attackType == "m" && !egnoremdef){	//정신공격이면
			_dampercent = (1 - aiheroScript.mdef) * (1 - (_aitempReduce + _damagereduce));
		}else if(_attackType == "p" && !egnoredef){	//물리공격이면
			_dampercent = (1 - aiheroScript.def) * (1 - (_aitempReduce + _damagereduce));
		}
		float _passiveDam = 0;
		if(attacker != null){
			if(attacker.attackType == "m"){
				_passiveDam += attacker.pass_magic;
			}else if(attacker.attackType == "p"){
				_passiveDam += attacker.pass_physics;
			}
		}
		if(_dampercent != 0){
			_damage *= (_dampercent) * (1 + _passiveDam);
		}else{
			_damage *= (1 + _passiveDam);
		}
		// A negative result raises aichar_hp, and no max cap is applied here.
		aichar_hp -= _damage;
		// The gauge gets the change, not a ratio. The player path sets hpGuage.value from a
		// fraction instead.
		aihpGuage.Hit(_damage);
		if(_damage > 0 && ani){
			aiheroScript.StartHit();
			damageObj = dmgMng.Appear();
			if(damageObj != null){
				// The AI hero's local position is added to its parent's, so the popup is placed in
				// the same space as the player's, 200 units above the hero.
				damageObj.StartAni("AIPlayer", damColorType, _damage, aiheroObj.transform.localPosition + aiheroObj.transform.parent.localPosition + new Vector3(0,200,0), -1);
			}
		}
	}


	/// <summary>
	/// Entry point for the electric disaster, started by name so the coroutine re-arms itself
	/// through Invoke.
	/// </summary>
	private void InfinityDisaster_Electric_Start(){
		StartCoroutine("InfinityDisaster_Electric_Animation");
	}

	IEnumerator InfinityDisaster_Electric_Animation() {

		// Each wave opens with a 2 s screen shake before anything hits.
		Shake_Game.SetOption(20, 4000);
		Shake_Game.StartLTopRBottomShake(4f);
		yield return new WaitForSeconds(2f);
		alertAni.StartAlpha(Color.white, 5.0f, false, 0f);
		// The next wave is scheduled from this point, 2 s into the current one, so waves start
		// infinity_disaster_cooltime + 2 s apart. Example: a cooltime of 30 gives a wave every 32
		// s.
		Invoke("InfinityDisaster_Electric_Start", infinity_disaster_cooltime);
		infinity_disaster_electric.SetActive(true);
		yield return new WaitForSeconds(0.4f);
		infinity_disaster_electric.SetActive(false);
		yield return new WaitForSeconds(0.1f);
		infinity_disaster_electric.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		infinity_disaster_electric.SetActive(false);
		yield return new WaitForSeconds(0.1f);
		infinity_disaster_electric.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		infinity_disaster_electric.SetActive(false);

		// The shock loop walks this array, so any change Shock makes to the live list does not
		// change which units are visited.
		BaseUnit[] alitempList = new BaseUnit[solidierMng.aliveSolidierScriptList.Count];	//복사본
		solidierMng.aliveSolidierScriptList.CopyTo(alitempList);
		for(int i=0;i<alitempList.Length;i++){	
			// The shock time is read from gamedataList and parsed again for each unit, and a
			// missing key or a non-numeric value throws here.
			alitempList[i].GetComponent<BaseUnit>().Shock(float.Parse(DataBase.Instance.gamedataList["infinitydisaster_time"]));
		}

		alertAni.StartFinish();
	}

	
	private void InfinityDisaster_Shake_Start(){
		StartCoroutine("InfinityDisaster_Stun_Animation");
	}

	/// <summary>
	/// Stun wave. It shakes, then after 2 s re-arms itself, stuns every live soldier and the hero
	/// for the configured time, and keeps the alert up for 7 s more.
	/// </summary>
	IEnumerator InfinityDisaster_Stun_Animation() {

		Shake_Game.SetOption(20, 2000);
		Shake_Game.StartLTopRBottomShake(10f);
		yield return new WaitForSeconds(2f);
		alertAni.StartAlpha(new Color(79f/255, 62f/255, 52f/255), 5.0f, false, 0f);
		Invoke("InfinityDisaster_Shake_Start", infinity_disaster_cooltime);

		BaseUnit[] alitempList = new BaseUnit[solidierMng.aliveSolidierScriptList.Count];	//복사본
		solidierMng.aliveSolidierScriptList.CopyTo(alitempList);
		for(int i=0;i<alitempList.Length;i++){	
			alitempList[i].GetComponent<BaseUnit>().StunSet(float.Parse(DataBase.Instance.gamedataList["infinitydisaster_time"]), true, false);
		}
		// The hero is stunned after all the soldiers, using the same configured time.
		heroScript.StartStun(float.Parse(DataBase.Instance.gamedataList["infinitydisaster_time"]));

		yield return new WaitForSeconds(7f);
		alertAni.StartFinish();
	}

	private void InfinityDisaster_Icicle_Start(){
		StartCoroutine("InfinityDisaster_Icicle_Animation");
	}

	/// <summary>
	/// Freezes every live soldier and the hero for the configured time. It runs through Invoke 1 s
	/// after the icicle alert appears.
	/// </summary>
	private void InfinityDisaster_Icicle_Hit(){

		BaseUnit[] alitempList = new BaseUnit[solidierMng.aliveSolidierScriptList.Count];	//복사본
		solidierMng.aliveSolidierScriptList.CopyTo(alitempList);
		for(int i=0;i<alitempList.Length;i++){	
			alitempList[i].GetComponent<BaseUnit>().IcicleSet(float.Parse(DataBase.Instance.gamedataList["infinitydisaster_time"]));
		}
		heroScript.StartIcicle(float.Parse(DataBase.Instance.gamedataList["infinitydisaster_time"]));
	}

	/// <summary>
	/// Icicle wave. After the 2 s shake it re-arms itself, schedules the freeze, and rains snow
	/// bullets around the hero until its counter passes 10.
	/// </summary>
	IEnumerator InfinityDisaster_Icicle_Animation() {

		Shake_Game.SetOption(20, 2000);
		Shake_Game.StartLTopRBottomShake(2f);
		yield return new WaitForSeconds(2f);

		float time = 0;

		alertAni.StartAlpha(new Color(140f/255, 140f/255, 140f/255), 5.0f, false, 0f);
		// The freeze is sent 1 s after the alert and is separate from the snow bullets, which keep
		// falling while it runs.
		Invoke("InfinityDisaster_Icicle_Hit", 1f);
		Invoke("InfinityDisaster_Icicle_Start", infinity_disaster_cooltime);

		// Each pass drops one snow bullet at a random point within 600 units left or right and 100
		// units up or down of the hero, cast to whole units. If the pool has no free slot, that
		// pass spawns nothing.
		while(true){
			bulletNum = bulletMng.ActiveBullet("meteo");
			if(bulletNum != -1){
				randY = (int)UnityEngine.Random.Range(heroObj.transform.localPosition.y - 100, heroObj.transform.localPosition.y + 100);
				randX = (int)UnityEngine.Random.Range(heroObj.transform.localPosition.x - 600, heroObj.transform.localPosition.x + 600);
				Vector3 iciclepos = new Vector3(randX, randY, 0);
				bulletMeteo = bulletMng.GetBulletMeteo(bulletNum);
				bulletMeteo.Init(typeElemental.WATER, scrollAttackType, null, iciclepos, Vector3.zero, GetAtlas("common_effect"), "snow", -1, 0f, true, false, false);
				bulletMeteo.SetMeteo("snow", 1);
				bulletMeteo.SetSpeed(800);
				bulletMeteo.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, 0, string.Empty, 0, 0);
					
			}
			yield return new WaitForSeconds(0.1f);
			// The counter rises by 0.2 for each real 0.1 s wait, so the loop ends after about 50
			// passes, roughly 5 s of real time.
			time += 0.2f;
			if(time > 10){
				break;
			}
		}		
		alertAni.StartFinish();
	}

	private void InfinityDisaster_Tornado_Start(){
		StartCoroutine("InfinityDisaster_Tornado_Animation");
	}	

	/// <summary>
	/// Knocks back every live soldier and the hero by -7. The disaster type of the current infinity
	/// stage and type entry decides whether the knockback's flag is set: it is true only for
	/// "airbone".
	/// </summary>
	private void InfinityDisaster_Tornado_Hit(){

		BaseUnit[] alitempList = new BaseUnit[solidierMng.aliveSolidierScriptList.Count];	//복사본
		solidierMng.aliveSolidierScriptList.CopyTo(alitempList);

		// The key is the infinity stage number, an underscore and the saved "infinitytype" value,
		// and a key that is not in infinity_stagelist throws.
		string disasterType = DataBase.Instance.infinity_stagelist[SaveLoadManager.Instance.GetInfinityStage() + "_" + SaveLoadManager.Instance.GetSaveData("infinitytype")].disaster;
		for(int i=0;i<alitempList.Length;i++){
			if(disasterType == "airbone")
				alitempList[i].GetComponent<BaseUnit>().KnockbackSet(-7, 0.01f, true, 0, false);
			else
				alitempList[i].GetComponent<BaseUnit>().KnockbackSet(-7, 0.01f, false, 0, false);
		}
		if(disasterType == "airbone")
			heroScript.SetKnockback(true, -7);
		else
			heroScript.SetKnockback(false, -7);
	}

	/// <summary>
	/// Tornado wave. It re-arms itself, spawns a rain bullet and plays a sound every 0.1 s for
	/// about 10 s, and applies a knockback every 2 s of that.
	/// </summary>
	IEnumerator InfinityDisaster_Tornado_Animation() {

		float time = 0;
		float hittime = 0;

		Shake_Game.SetOption(20, 2000);
		Shake_Game.StartLTopRBottomShake(2f);

		yield return new WaitForSeconds(2f);
		alertAni.StartAlpha(new Color(133f/255, 220f/255, 255f/255), 5.0f, false, 0f);
		// As in the other disasters, the next wave is booked 2 s in, so the period is the cooltime
		// plus 2 s.
		Invoke("InfinityDisaster_Tornado_Start", infinity_disaster_cooltime);

		while(true){
			AudioManager.Instance.Play(53, false, "effect", 1, -1, false, 0);
			bulletNum = bulletMng.ActiveBullet("meteo");
			if(bulletNum != -1){
				randY = (int)UnityEngine.Random.Range(heroObj.transform.localPosition.y - 100, heroObj.transform.localPosition.y + 100);
				randX = (int)UnityEngine.Random.Range(heroObj.transform.localPosition.x - 600, heroObj.transform.localPosition.x + 600);
				Vector3 tornadopos = new Vector3(randX, randY, 0);
				bulletMeteo = bulletMng.GetBulletMeteo(bulletNum);
				bulletMeteo.Init(typeElemental.NONE, string.Empty, null, tornadopos, Vector3.zero, GetAtlas("char"), "rain_", 3, 0.04f, true, false, false);
				bulletMeteo.SetUnder(GetAtlas("common_effect"), "under_airraid_", 11, 0.03f, 1, true);
				bulletMeteo.SetScale("under", 0.5f);
				bulletMeteo.SetMeteo("rain", 2);
				bulletMeteo.SetTargetInfo(bulletNum, "Player", "SolidierShadow", true, 0, string.Empty, 0, 0);
			}
			yield return new WaitForSeconds(0.1f);
			time += 0.1f;
			// Both counters step by 0.1 on each pass, so the knockback fires about every 20
			// passes, about 5 times in one wave.
			hittime += 0.1f;
			if(hittime >= 2){
				hittime = 0;
				InfinityDisaster_Tornado_Hit();
			}
			if(time > 10){
				break;
			}

		}		
		alertAni.StartFinish();
	}

    /// <summary>
    /// Handles a tap on a scroll slot. It picks the scroll in that slot, starts its effect, locks
    /// every other slot and removes the scroll from the inventory.
    /// </summary>
    private void ClickScroll(GameObject g) {
		// The click sound plays before the guards, so a refused tap still makes a sound.
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		if(aitutoing) return;
		if(scrollName != string.Empty) return;
		if(readying) return;
		// The slot index is the name's text after its first six characters, so a name whose
		// seventh character onward is "2" selects slot 2. Any non-numeric remainder throws in the
		// int.Parse calls below.
		scrollstr = g.name.Substring(6);
		// scrollList maps slots to inventory keys. The key is added to a pipe-separated usage
		// string, and its inventory value is the effect type StartScroll runs.
		useScrollStr += scrollList[int.Parse(scrollstr)] + "|";
		scrollName = scrollList[int.Parse(scrollstr)];
		StartScroll(SaveLoadManager.Instance.scrollInven[scrollName]);
		
		scroll_back[int.Parse(scrollstr)].color = new Color(0, 255, 255);
		scroll_back[int.Parse(scrollstr)].gameObject.GetComponent<BoxCollider>().enabled = false;
		// Only slots below the inventory count are locked with the overlay. The count is read
		// before the Remove below, so it still includes the scroll just used.
		for(int i=0;i<4;i++)
		{
			if(i != int.Parse(scrollstr) && i < SaveLoadManager.Instance.scrollInven.Count){
				scroll_not[i].enabled = true;
				scroll_back[i].GetComponent<BoxCollider>().enabled = false;
			}
		}
		// The scroll is removed only after its effect has started, and StartScroll does not read
		// it back from the inventory.
		SaveLoadManager.Instance.scrollInven.Remove(scrollName);
    }


	/// <summary>
	/// Plays the sound for a scroll type and starts its coroutines. "ice" starts two and "tornado"
	/// also calls its effect at once. A type with no case starts nothing and leaves scrollName set.
	/// </summary>
	private void StartScroll(string _name){
		switch(_name){
		case "heal":
			AudioManager.Instance.Play(46, false, "effect", 1, -1, false, 0);
			StartCoroutine("Scroll_Heal_Ani");
			break;
		case "meteo":
			AudioManager.Instance.Play(45, false, "effect", 1, -1, false, 0);
			StartCoroutine("Scroll_Meteo_Ani");
			break;
		case "buff":
			AudioManager.Instance.Play(44, false, "effect", 1, -1, false, 0);
			StartCoroutine("Scroll_Buff_Effect");
			break;
		case "ice":
			AudioManager.Instance.Play(43, false, "effect", 1, -1, false, 0);
			StartCoroutine("Scroll_Ice_Ani");
			StartCoroutine("Scroll_Ice_Ani2");
			break;
		case "electric":
			AudioManager.Instance.Play(47, false, "effect", 1, -1, false, 0);
			StartCoroutine("Scroll_Electroic_Ani");
			break;
		case "tornado":
			AudioManager.Instance.Play(48, false, "effect", 1, -1, false, 0);
			StartCoroutine("Scroll_Tornado_Ani");
			Scroll_Tornado_Effect();
			break;
		}

	}


	/// <summary>
	/// Ends the active scroll: scrollName is cleared so ClickScroll accepts a new tap, and the four
	/// slots are rebuilt from what is left in the inventory.
	/// </summary>
	private void FinishScroll(){
		// scrollstr still holds the slot used last, and the lines below read it.
		scrollName = string.Empty;
		int i=0;
		scroll_back[int.Parse(scrollstr)].color = Color.white;
		scroll_img[int.Parse(scrollstr)].enabled = false;
		// Slots are refilled in the dictionary's enumeration order, so a scroll can move to a
		// different slot than it had before. At most four are shown.
		foreach(KeyValuePair<string, string> data in SaveLoadManager.Instance.scrollInven)
		{
			scroll_img[i].enabled = true;
			scroll_back[i].gameObject.GetComponent<BoxCollider>().enabled = true;
			scroll_img[i].spriteName = "scroll_" + data.Value;
			scrollList[i] = data.Key;
			
			i++;
			if(i==4) break;
		}
		// Slots with no scroll are hidden and get no collider. Their scrollList entry is emptied.
		for(int j=i;j<4;j++)
		{
			scroll_img[j].enabled = false;
			scroll_back[j].enabled = false;
			scroll_back[j].gameObject.GetComponent<BoxCollider>().enabled = false;
			scrollList[j] = string.Empty;
		}
		
		// The overlay is cleared on every slot except the one just used, whose overlay ClickScroll
		// never turned on.
		for(int j=0;j<4;j++)
		{
			if(j != int.Parse(scrollstr)){
				scroll_not[j].enabled = false;
			}
		}
	}

	/// <summary>
	/// Clears the flag that keeps Scroll_Heal_Ani's spawn loop running.
	/// </summary>
	private void StopHealing(){
		isHealiing = false;
	}

	/// <summary>
	/// Heal scroll. It shows the alert for a time taken from the heal stats at the saved level,
	/// then drops rain bullets on a random grid cell every 0.15 s until isHealiing is cleared, and
	/// then ends the scroll.
	/// </summary>
	IEnumerator Scroll_Heal_Ani() {		
		// The alert time is att[1] times att[2] of the stat entry keyed "heal_" plus the saved
		// heal level.
		alertAni.StartAlpha(Color.white, DataBase.Instance.scrollStatList["heal_"+SaveLoadManager.Instance.GetScrollLevel("heal")].att[1]*DataBase.Instance.scrollStatList["heal_"+SaveLoadManager.Instance.GetScrollLevel("heal")].att[2], false, 0f);

		scrollAttackType = DataBase.Instance.scrollInfoList["heal"].attacktype;
		healcount = 0;
		isHealiing = true;
		Scroll_Heal_Effect();
		// isHealiing is set just before Scroll_Heal_Effect runs, and the loop runs until
		// StopHealing clears it.
		while (isHealiing) {
				bulletNum = bulletMng.ActiveBullet("meteo");
				if(bulletNum != -1){
					randY = UnityEngine.Random.Range(0, 12);
					randX = UnityEngine.Random.Range(0, 18);
					// randX is 0 to 17 and randY is 0 to 11, because the integer Random.Range
					// leaves out its upper bound. So x runs from 640 down to 640-17*55 = -295 in
					// steps of 55, and y is one of the first 12 monTrackY rows.
					pos = new Vector3(640-randX*55, monTrackY[randY], 0);
					bulletMeteo = bulletMng.GetBulletMeteo(bulletNum);
					bulletMeteo.Init(typeElemental.WATER, scrollAttackType, null, pos, Vector3.zero, GetAtlas("char"), "rain_", 3, 0.04f, true, false, false);
					bulletMeteo.SetUnder(GetAtlas("common_effect"), "under_airraid_", 11, 0.03f, 1, true);
					bulletMeteo.SetScale("under", 0.2f);
					bulletMeteo.SetMeteo("rain",0);
					bulletMeteo.SetColor(string.Empty, Color.white);
					bulletMeteo.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, 0, string.Empty, 0, 0);
				}
				
			yield return new WaitForSeconds(0.15f);
		}
		alertAni.StartFinish();
		FinishScroll();
	}

	private void StopMeteoing(){
		isMeteoing = false;
	}

	/// <summary>
	/// Meteo scroll. It drops a fire meteor with an explosion onto a random grid cell every 0.2 s,
	/// with a short shake each time, until isMeteoing is cleared, and then ends the scroll.
	/// </summary>
	IEnumerator Scroll_Meteo_Ani() {
		meteocount = 0;
		alertAni.StartAlpha(new Color(144f/255, 31f/255, 31f/255), DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[1] * DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[2], false, 0f);
		scrollAttackType = DataBase.Instance.scrollInfoList["meteo"].attacktype;
		Scroll_Meteo_Effect();
		isMeteoing = true;
		// isMeteoing is set after Scroll_Meteo_Effect has been called, and the loop runs until
		// StopMeteoing clears it.
		while(isMeteoing){
			bulletNum = bulletMng.ActiveBullet("meteo");
			if(bulletNum != -1){
				randY = UnityEngine.Random.Range(0, 12);
				randX = UnityEngine.Random.Range(0, 18);
				pos = new Vector3(640-randX*55, monTrackY[randY], 0);
				bulletMeteo = bulletMng.GetBulletMeteo(bulletNum);
				bulletMeteo.Init(typeElemental.FIRE, scrollAttackType, null, pos, Vector3.zero, GetAtlas("common_effect"), "meteo_", 11, 0.05f, true, false, false);
				bulletMeteo.SetUnder(GetAtlas("common_effect"), "under_meteo_", 12, 0.05f, 2, true);
				bulletMeteo.SetBoom(GetAtlas("common_effect"), "boom_effect_", 5, 0.1f, -1, false);
				bulletMeteo.SetBoomPos(Vector3.up*35);
				bulletMeteo.SetMeteo("meteo",1);
				bulletMeteo.SetTargetInfo(bulletNum, "Solidier", "Monster", true, 0, string.Empty, 0, 0);
				bulletMeteo.SetCollider(Vector3.zero, Vector3.zero);
				// The shake fires only for a meteor that actually spawned, so an empty pool gives
				// no shake either.
				Shake_Game.SetOption(10, 1500);
				Shake_Game.StartLTopRBottomShake(0.3f);
			}
			yield return new WaitForSeconds(0.2f);
		}
		alertAni.StartFinish();
		FinishScroll();
	}

	/// <summary>
	/// Clears isElectring, like the heal and meteo stop methods.
	/// </summary>
	private void StopElectring(){
		isElectring = false;
	}
}
