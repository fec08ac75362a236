/*
 * Runs the scroll (support skill) attacks during a battle. Each scroll pairs a repeating effect
 * method, which hits or heals a snapshot of living units, with a coroutine that spawns pooled
 * meteo bullets at random monster-track positions. Each effect method counts its ticks and
 * reschedules itself with Invoke by name until the count equals att[1] of the scroll's current
 * level stats, and then calls its Stop method. The visual coroutines loop while their flag is set,
 * then end the alert fade and call FinishScroll. Scratch fields such as bulletNum, pos, rand,
 * scrollPower and scrollAttackType are shared by all of these methods and overwritten on every
 * use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//======================================================================
// 
/// <summary>
/// Game manager. 게임의 Scheme을 컨트롤한다.
/// 아군 조준 상태에 따른 총알 collider 설정
/// 보조기술 (Scroll) attack time을 제어 및 effect 처리
/// </summary>
//======================================================================
public partial class GameManager : MonoBehaviour {

	//==========================================================
	// electric scroll animation
	//==========================================================
	private IEnumerator Scroll_Electroic_Ani() {
		// Starts the tinted alert overlay fade. StartFinish after the loop closes it.
		alertAni.StartAlpha(new Color(103/255f, 51/255f, 91/255f, 255/255f), 1.3f, false, 0f);
		scrollAttackType = DataBase.Instance.scrollInfoList["electric"].attacktype;
		isElectring = true;
		// The counter must be reset before the first tick, because Scroll_Electroic_Effect stops
		// only when electringcount equals att[1]. A leftover count past that value would never
		// match, and the ticks would keep rescheduling.
		electringcount = 0;
		// The first damage tick runs at once. Later ticks come from the Invoke inside the effect
		// method.
		Scroll_Electroic_Effect();
		while(isElectring){
			// ActiveBullet returns -1 when it gives no free meteo bullet. That pass then spawns
			// nothing, but the loop keeps running.
			bulletNum = bulletMng.ActiveBullet("meteo");
			if (bulletNum != -1) {
				randY=UnityEngine.Random.Range(0,12);
				randX=UnityEngine.Random.Range(0,18);
				// Range with int arguments excludes the upper bound, so randX is 0..17 and randY
				// is 0..11. x runs from 640 (randX 0) down to 640 - 17*55 = -295, and monTrackY
				// needs at least 12 entries.
				pos = new Vector3(640 - randX * 55, monTrackY[randY], 0);
				bulletMeteo = bulletMng.GetBulletMeteo(bulletNum);
				bulletMeteo.Init(typeElemental.AIR, scrollAttackType, null, pos, Vector3.zero, GetAtlas("common_effect"), "electric_", 13, 0.05f, true, false, false);
				bulletMeteo.SetUnder(GetAtlas("common_effect"), "under_electric_", 10, 0.05f,1,true);
				bulletMeteo.SetScale("under", 1.5f);
				bulletMeteo.SetMeteo("electric", 0);
				bulletMeteo.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, 0f, string.Empty, 0f, 0f);
				bulletMeteo.SetCollider(Vector3.zero, Vector3.zero);
				// Every spawned bolt also triggers a short diagonal screen shake.
				Shake_Game.SetOption(10f, 1500f);
				Shake_Game.StartLTopRBottomShake(0.3f);
			}
			// The flag is checked only after each 0.2 s wait, so one more bolt can spawn after the
			// stop is requested.
			yield return new WaitForSeconds(0.2f);
		}
		alertAni.StartFinish();
		FinishScroll();
	}

	// iceelectric으로 통일하니 특정 구간에서 실행되는 buff가 꼬이는 현상 발생, ice만 분리
	private void StopIceing() {
		// Clears only the loop flag. Scroll_Ice_Ani and Scroll_Ice_Ani2 leave their loops at their
		// next check.
		isiceing = false;
	}

	//==========================================================
	// ice scroll animation
	//==========================================================
	private IEnumerator Scroll_Ice_Ani () {
		alertAni.StartAlpha(new Color(43/255f, 103/255f, 133/255f, 255/255f), 1.3f, false, 0f);

		scrollAttackType = DataBase.Instance.scrollInfoList["ice"].attacktype;
		isiceing = true;
		// Same reset as the electric scroll: Scroll_Ice_Effect stops only when icecount equals
		// att[1].
		icecount = 0;
		Scroll_Ice_Effect();
		while(isiceing){
			bulletNum = bulletMng.ActiveBullet("meteo");
			if (bulletNum != -1) {
				randY=UnityEngine.Random.Range(0,12);
				randX=UnityEngine.Random.Range(0,18);
				pos = new Vector3(640 - randX*55, monTrackY[randY], 0);
				bulletMeteo = bulletMng.GetBulletMeteo(bulletNum);
				// Unlike the electric bolt, this bolt passes pos as both start and end position.
				bulletMeteo.Init(typeElemental.WATER, scrollAttackType, null, pos, pos, GetAtlas("common_effect"), "iceelectric_", 12, 0.05f, true, false, false);
				bulletMeteo.SetUnder(GetAtlas("common_effect"), "under_iceelectric_", 11, 0.05f, 0, true);
				bulletMeteo.SetBoom(GetAtlas("common_effect"), "boom_ice_", 5, 0.1f, 0, false);
				// The ice burst is drawn 35 units above the impact point.
				bulletMeteo.SetBoomPos(Vector3.up * 35);
				bulletMeteo.SetTargetInfo(bulletNum, "Monster", "NotMonster", true, 0f, string.Empty, 0f, 0f);
				bulletMeteo.SetMeteo("ice", 1);
				bulletMeteo.SetCollider(Vector3.zero, Vector3.zero);
				Shake_Game.SetOption(10f, 1500f);
				Shake_Game.StartLTopRBottomShake(0.3f);
			}
			yield return new WaitForSeconds(0.2f);
		}
		// Cancels any Scroll_Ice_Effect tick that is still pending, so none fires after the loop
		// ends. This applies when isiceing was cleared before icecount reached att[1].
		CancelInvoke("Scroll_Ice_Effect");
		alertAni.StartFinish();
		FinishScroll();
	}

	//==========================================================
	// tornado scroll animation
	//==========================================================
	private IEnumerator Scroll_Tornado_Ani() {
		scrollAttackType = DataBase.Instance.scrollInfoList["tornado"].attacktype;

		// The tornado rain has a fixed length: 60 spawns every 0.1 s, about 6 seconds, with no
		// flag check. This coroutine starts no alert fade of its own, but it still calls
		// StartFinish.
		for(int i=0;i<60;i++){
			bulletNum = bulletMng.ActiveBullet("meteo");
			if (bulletNum != -1) {
				randY=UnityEngine.Random.Range(0,12);
				randX=UnityEngine.Random.Range(0,18);
				pos = new Vector3(640 - randX * 55, monTrackY[randY], 0);
				bulletMeteo = bulletMng.GetBulletMeteo(bulletNum);
				bulletMeteo.Init(typeElemental.AIR, scrollAttackType, null, pos, Vector3.zero, GetAtlas("char"), "rain_", 3, 0.04f, true, false, false);
				bulletMeteo.SetUnder(GetAtlas("common_effect"), "under_airraid_", 11, 0.03f,1,true);
				bulletMeteo.SetScale("under", 0.2f);
				bulletMeteo.SetMeteo("rain", 1);
				bulletMeteo.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, 0f, string.Empty, 0f, 0f);
			}
			yield return new WaitForSeconds(0.1f);
		}
		alertAni.StartFinish();
		FinishScroll();
	}

	/// <summary>
	/// Snow variant of the ice visuals, driven by the same isiceing flag. Snow bullets are given a
	/// speed of 800. Unlike Scroll_Ice_Ani, this method neither ends the alert fade nor calls
	/// FinishScroll.
	/// </summary>
	private IEnumerator Scroll_Ice_Ani2 () {
		scrollAttackType = DataBase.Instance.scrollInfoList["ice"].attacktype;
		while(isiceing){
			bulletNum = bulletMng.ActiveBullet("meteo");
			if (bulletNum != -1) {
				randY=UnityEngine.Random.Range(0,12);
				randX=UnityEngine.Random.Range(0,18);
				pos = new Vector3(640 - randX * 55, monTrackY[randY], 0);
				bulletMeteo = bulletMng.GetBulletMeteo(bulletNum);
				bulletMeteo.Init(typeElemental.WATER, scrollAttackType, null, pos, Vector3.zero, GetAtlas("common_effect"), "snow", -1, 0f, true, false, false);
				bulletMeteo.SetMeteo("snow", 1);
				bulletMeteo.SetSpeed(800f);
				bulletMeteo.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, 0f, string.Empty, 0f, 0f);
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	//==========================================================
	// heal effect, 아군 체력을 회복한다.
	//==========================================================
	private void Scroll_Heal_Effect () {
		// Heal amount is the selected character's power times att[0]. For example, power 100 and
		// att[0] 0.2 heal 20 per tick.
		scrollPower = DataBase.Instance.charStatList[selectChar + "_" + selectCharLevel].power * DataBase.Instance.scrollStatList["heal_" + SaveLoadManager.Instance.GetScrollLevel("heal")].att[0];
		BaseUnit[] idle = new BaseUnit[solidierMng.aliveSolidierScriptList.Count];
		// The loop runs over a copied array, so changes to the alive list during the heals do not
		// affect the iteration.
		solidierMng.aliveSolidierScriptList.CopyTo(idle);
		for (int i=0;i<idle.Length;i++) {
			idle[i].Buff_Heal(scrollPower, true);
		}
		healcount++;
		// att[1] is the tick count and att[2] the delay between ticks. With att[1] = 5 and att[2]
		// = 1, five heals land one second apart. healcount must be reset before the first call.
		if (healcount == DataBase.Instance.scrollStatList["heal_" + SaveLoadManager.Instance.GetScrollLevel("heal")].att[1]) {
			StopHealing();
		}
		else {
			Invoke("Scroll_Heal_Effect", DataBase.Instance.scrollStatList["heal_" + SaveLoadManager.Instance.GetScrollLevel("heal")].att[2]);
		}
	}

	//==========================================================
	// meteo effect 
	//==========================================================
	private void Scroll_Meteo_Effect () {
		BaseUnit[] idle = new BaseUnit[MonsterManager.Instance.AliveMonsterScriptList.Count];
		MonsterManager.Instance.AliveMonsterScriptList.CopyTo(idle);
		// Damage per tick is att[0] times the character's power, computed once and used for every
		// monster.
		scrollPower = DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[0] * DataBase.Instance.charStatList[selectChar + "_" + selectCharLevel].power;
		scrollAttackType = DataBase.Instance.scrollInfoList["meteo"].attacktype;
		for (int i=0;i<idle.Length;i++) {
			idle[i].GetComponent<BaseUnit>().Hit(typeElemental.FIRE, scrollPower, "Player", "long", scrollAttackType, null, 0f, false, false, true);
			//화상
			rand = UnityEngine.Random.Range(0, 100);
			// rand is 0..99, so att[6] acts as a percent burn chance. With att[6] = 30, rolls 0–29
			// burn, which is 30%. The burn uses scrollPower × att[3] and att[4].
			if (rand < DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[6]) {
				idle[i].GetComponent<BaseUnit>().Burn(scrollPower * DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[3], DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[4]);
			}
		}
		meteocount++;
		if (meteocount == DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[1]) {
			StopMeteoing();
		}
		else {
			Invoke("Scroll_Meteo_Effect" , DataBase.Instance.scrollStatList["meteo_" + SaveLoadManager.Instance.GetScrollLevel("meteo")].att[2]);
		}
	}

	//==========================================================
	// electric effect
	//==========================================================
	private void Scroll_Electroic_Effect () {
		BaseUnit[] idle = new BaseUnit[MonsterManager.Instance.AliveMonsterScriptList.Count];
		MonsterManager.Instance.AliveMonsterScriptList.CopyTo(idle);
		scrollAttackType = DataBase.Instance.scrollInfoList["electric"].attacktype;
		for (int i=0;i<idle.Length;i++) {
			// Recomputed for each monster but gives the same value each time, since the inputs do
			// not change inside the loop.
			scrollPower = DataBase.Instance.charStatList[selectChar + "_" + selectCharLevel].power * DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[0];
			idle[i].GetComponent<BaseUnit>().Hit(typeElemental.AIR, scrollPower, "Player", "long", scrollAttackType, null, 0f, false, false, true);
			rand = UnityEngine.Random.Range(0, 100);
			if (rand < DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[6]) {
				// Shock is rolled with the att[6] percent chance and is applied after the hit.
				idle[i].GetComponent<BaseUnit>().Shock(DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[4]);
			}
		}
		electringcount++;
		// Same stop rule as the other effect methods: tick count att[1] and reschedule delay
		// att[2].
		if (electringcount == DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[1]) {
			StopElectring();
		}
		else {
			Invoke("Scroll_Electroic_Effect" , DataBase.Instance.scrollStatList["electric_" + SaveLoadManager.Instance.GetScrollLevel("electric")].att[2]);
		}
	}

	//==========================================================
	// ice effect
	//==========================================================
	private void Scroll_Ice_Effect () {
		BaseUnit[] idle = new BaseUnit[MonsterManager.Instance.AliveMonsterScriptList.Count];
		MonsterManager.Instance.AliveMonsterScriptList.CopyTo(idle);
		scrollPower = DataBase.Instance.charStatList[selectChar + "_" + selectCharLevel].power * DataBase.Instance.scrollStatList["ice_" + SaveLoadManager.Instance.GetScrollLevel("ice")].att[0];
		scrollAttackType = DataBase.Instance.scrollInfoList["ice"].attacktype;
		for (int i=0;i<idle.Length;i++) {
			// Monsters already in ICICLE state are skipped completely. They take no damage and get
			// no new freeze roll. For other monsters the freeze roll comes before the hit.
			if(idle[i].GetComponent<BaseUnit>().state != BaseUnit.MonState.ICICLE) {
				rand = UnityEngine.Random.Range(0, 100);
				if ( rand <  DataBase.Instance.scrollStatList["ice_" + SaveLoadManager.Instance.GetScrollLevel("ice")].att[6]) {
					idle[i].GetComponent<BaseUnit>().IcicleSet(DataBase.Instance.scrollStatList["ice_" + SaveLoadManager.Instance.GetScrollLevel("ice")].att[4]);
				}
				idle[i].GetComponent<BaseUnit>().Hit(typeElemental.WATER, scrollPower, "Player", "long", scrollAttackType, null, 0f, false, false, true);
			}
		}
		icecount++;
		if (icecount == DataBase.Instance.scrollStatList["ice_" + SaveLoadManager.Instance.GetScrollLevel("ice")].att[1]) {
			StopIceing();
		}
		else {
			Invoke("Scroll_Ice_Effect" , DataBase.Instance.scrollStatList["ice_" + SaveLoadManager.Instance.GetScrollLevel("ice")].att[2]);
		}
	}

	private IEnumerator Scroll_Buff_Effect () {
		// Ends immediately without yielding any frame.
		yield break;
	}

	//==========================================================
	// tornado effect
	//==========================================================
	private void Scroll_Tornado_Effect () {
		// The fade length is att[0] × att[2]. att[0] is also the power multiplier on the next
		// line.
		alertAni.StartAlpha(Color.white, DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[0] * DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[2], false, 0f);
		scrollPower = DataBase.Instance.charStatList[selectChar + "_" + selectCharLevel].power * DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[0];
		scrollAttackType = DataBase.Instance.scrollInfoList["tornado"].attacktype;
		// Sends one tornado down each of the four soldier tracks, so solidierTrackY and X_RIGHT
		// need at least four entries. pos is computed even when no bullet is free.
		for (int i=0; i<4; i++) {
			bulletNum = bulletMng.ActiveBullet("straight");
			pos = new Vector3(X_LEFT, solidierTrackY[i], 0);
			if (bulletNum != -1) {
				bulletStraight = bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.Init(typeElemental.AIR, scrollAttackType, null, pos, pos+Vector3.right, GetAtlas("common_effect"), "tornado_", 20, 0.05f, false, false, false);
				// Unlike the meteo bullets, this bullet carries the scroll damage directly,
				// together with the "Airborne" argument.
				bulletStraight.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, scrollPower, "Airborne", 0f, 0f);
				bulletStraight.SetDeathless();
				// The start and end points share y, so the travel distance is |X_RIGHT[i] - 100 -
				// X_LEFT|. att[3] is passed alongside it.
				bulletStraight.SetMoveAmount(Vector3.Distance(pos, new Vector3(X_RIGHT[i] - 100, pos.y, 0)), DataBase.Instance.scrollStatList["tornado_" + SaveLoadManager.Instance.GetScrollLevel("tornado")].att[3]);
				bulletStraight.SetWaitStart(1f);
				bulletStraight.SetColliderLife(true);
				bulletStraight.SetSpeed(250f);
				// Tracks with smaller y get larger depth values. For example, y = -100 gives depth
				// 460.
				bulletStraight.SetDepth(360 - solidierTrackY[i]);
				bulletStraight.SetCollider(Vector3.zero, new Vector3(130, 110, 1));
			}
		}
	}

	//==========================================================
	// gate 상태 초기화 및 gate animation 시작
	//==========================================================
	private void InitGates () {
		// Every player gate is reset to full state (hp stage 0, "idle") before its animation
		// starts.
		for(int i=0; i<gatestate.Length; i++){
			gatehpstate[i] = 0;
			gatestate[i] = "idle";
		}
		// The AI battle and infinity stages also use three opposing gates and run a separate
		// animation coroutine.
		if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity"){
			for(int i=0; i<3; i++){
				aigatestate[i] = "idle";
				aigatenum[i] = 0;
				aigatehpstate[i] = 0;
			}
			// The coroutine is started by name, so it can be stopped with StopCoroutine using the
			// same string.
			base.StartCoroutine("AIGateAnimation");
		}
		else{
			base.StartCoroutine("GateAnimation");
		}
	}

    public void SetSolidierCardLabel(int _index, float time)
    {
        cardcooltext[_index].enabled = true;
        // Shows the remaining cooldown with one decimal, for example 3.14 becomes "3.1".
        cardcooltext[_index].text = string.Format("{0:F1}", time);

        // At zero or below, the card turns ready: its sprite switches to the "_on" name built from
        // NAMELIST_SOLIDIER[_index], the timer label and cooldown image are hidden, and cardlife
        // is set to true. The label is enabled and written above, then hidden again here.
        if (time <= 0f)
        {
            cardImgObj[_index].GetComponent<UISprite>().spriteName = "gamecard_" +
                                                                     Constants.NAMELIST_SOLIDIER[_index] + "_on";
            cardcooltext[_index].enabled = false;
            cardCoolImgObj[_index].enabled = false;
            cardlife[_index] = true;
        }
    }
}
