/*
 * Drives a flying skeleton caster monster on a grid of lanes: it walks left until a soldier is
 * within range, then picks a basic throw, an ice meteor, a skeleton summon or a repeated area
 * heal. Update runs per-frame decisions by state, while the AnimationLoop coroutine advances
 * frames, fires the skill payloads on fixed frames and moves to nextState when an animation wraps.
 * nextAttack (-1 none, 0 basic, 1 storm, 2 summon, 3 heal) and nextAttackComplete are shared
 * between both loops and the Change* methods. Hit only raises the nextHeal flag; Update turns it
 * into a heal cast on the next WALK or BREATH frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_ReaperMagic : BaseMonster {
	/// <summary>
	/// Throw effect taken from throwMng while in IDLE0; non-null means a throw is still pending and
	/// must be cancelled with Click when the monster is interrupted.
	/// </summary>
	GameObject childEffect;
	Monster_GoblinThrowEffect childEffectScript;

	private int targetRow;

	private Vector3 searchAttackPos;

	private int attackidlenum;

	/// <summary>
	/// Two summon lane indices, computed in ChangeIdle1 and read when the summon fires on frame 8.
	/// </summary>
	private int[] callrow = new int[2];

	private float targetX;
	private float targetY;

	private int meteocount;

	private int attackloopnum;

	private int healCount;

	/// <summary>
	/// Cumulative roll thresholds out of 100: per_storm is the storm chance and per_call adds the
	/// summon chance on top of it.
	/// </summary>
	private int per_storm;
	private int per_call;

	/// <summary>
	/// callHeal is true while a heal cycle runs, and nextHeal while one is requested but not yet
	/// started; Hit rolls for a new heal only when both are false.
	/// </summary>
	private bool callHeal = false;
	private bool nextHeal = false;

	private int temp1;
	private int temp2;

	private string tempstr;

	Bullet_Straight bulletStraight;
	Bullet_Meteo bulletMeteo;

	private int[] skillPosIndexs = new int[5];

	/// <summary>
	/// One-time setup: points all materials of the sprite collection at the BlendVertexColor
	/// shader, assigns it to both sprites, sets frame counts and sizes, reads the skill chances,
	/// then leaves the object inactive.
	/// </summary>
	public override void OnceInit(){
		base.OnceInit ();

		callCheckEnemy = false;

		airType = "air";
		tribeType = UnitTribe.SKELETON;
		attackLength = "long";

		monNameStr = "reapermagic";
		for(int i=0; i<DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length; i++){
			DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];

		knockNextState = MonState.WALK;

		attackCheckFrame = 10;

		walknum = 19;
		hitnum = 10;
		attacknum = 22;
		idlenum = 28;
		attackloopnum = 14;
		attackidlenum = 15;
		breathnum = 28;

		spriteWidth = 88;
		spriteHeight = 148;
		width = 245;
		height = 184;

		// Example: storm chance 20 and summon chance 15 give per_storm 20 and per_call 35, so a
		// roll of 27 picks the summon and 40 picks the basic attack.
		per_storm = (int)DataBase.Instance.monHaveList[monNameStr+"_icestorm"];
		per_call = per_storm + (int)DataBase.Instance.monHaveList[monNameStr+"_callhead"];

		deadPos = new Vector3(0f, 107f, 0f);

		skillRoundObj.transform.localScale = Vector3.one * 0.7f;

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Per-spawn reset so that no heal, skill or pending attack carries over from an earlier use of
	/// the pooled object.
	/// </summary>
	public override void Init(){
		base.Init ();
		initloopTime = 0.05f;

		initSkillHit = false;
		isSkillHit = false;

		healCount = 0;
		callHeal = false;

		childEffect = null;

		nextAttack = -1;
		nextAttackComplete = false;
		skillRound.Init ();

		AudioManager.Instance.Play (13, false, "voice", 3, -1, false, 0f);
	}

	private void FinishHeal(){
		nextHeal = false;
		callHeal = false;
	}

	public override void SetPositionNow(int _row, int _col){
		pos = Vector3.zero;
		// Columns step 55 units leftward from x 640; column 2 gives x 530.
		pos.x = 640 - _col*55;
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		targetRow = row;
		SetTrack (_row);

		moveRot.ResetToBeginning ();

		moveRot.from = new Vector3(0, 0, 0f);
		moveRot.to = new Vector3 (0, 0, 0f);
		moveRot.duration = 0f;
		moveRot.PlayForward ();

		trans.localPosition = pos;
		SetSpriteDepth (false, -1);
		stateStr = "walk";
		maxnum = walknum;
		thisSprite.gameObject.SetActive (true);

		SetTrackScale (pos);
	}

	/// <summary>
	/// Same lane setup as SetPositionNow, but the position comes from GetSetPos and the current
	/// animation state is kept.
	/// </summary>
	public override void SetPosition(int _row, int _col){
		pos = GetSetPos (_row, _col);
		row = _row;
		targetRow = row;
		SetTrack (_row);
		
		moveRot.ResetToBeginning ();
		
		moveRot.from = new Vector3(0, 0, 0f);
		moveRot.to = new Vector3 (0, 0, 0f);
		moveRot.duration = 0f;
		moveRot.PlayForward ();
		
		trans.localPosition = pos;
		SetSpriteDepth (false, -1);
		thisSprite.gameObject.SetActive (true);

		SetTrackScale (pos);
	}

	/// <summary>
	/// Shared cleanup for interruptions and death: cancels a pending throw, ends any heal and hides
	/// the skill ring.
	/// </summary>
	private void InitActive(){
		if(childEffect!=null){
			childEffectScript.Click();
			childEffect = null;
		}
		FinishHeal ();
		skillRoundObj.SetActive (false);
		StopBash();
		ClearEnemy();
		helloPlayer = false;
	}
	
	/// <summary>
	/// Basic-attack wind-up; Update waits in IDLE0 for the throw effect to resolve.
	/// </summary>
	public override bool ChangeIdle0(){
		ChangeStateInit();
		stateStr = "attackidle";
		maxnum = attackidlenum;
		
		nextState = MonState.IDLE0;
		return true;
	}

	/// <summary>
	/// Enters the skill loop animation and prepares the chosen skill; its effect lands in
	/// AnimationLoop or HealSkill.
	/// </summary>
	public override bool ChangeIdle1(){
		ChangeStateInit();
		stateStr = "attackloop";
		maxnum = attackloopnum;

		// Summon lanes are track*3 and track*3+2, clamped to 0..11; track 1 gives lanes 3 and 5,
		// while track 4 gives 12 and 14, both clamped to 11.
		if (nextAttack == 2){
			temp1 = targetRow;
			temp2 = targetRow + 3;
			callrow[0] = track*3;
			callrow[1] = track*3+2;
			if (callrow[0]< 0){
				callrow[0] = 0;
			}
			if (callrow[0]> 11){
				callrow[0] = 11;
			}
			if (callrow[1]< 0){
				callrow[1] = 0;
			}
			if (callrow[1]> 11){
				callrow[1] = 11;
			}
		}
		else if (nextAttack == 3){
			// The heal starts half a second in and then repeats on its own through Invoke,
			// independent of the frame counter.
			Invoke("HealSkill", 0.5f);
			skillRoundObj.SetActive (true);
		}
		
		nextAttackComplete = false;
		nextState = MonState.IDLE1;
		
		return true;
	}
	
	/// <summary>
	/// Skill intro: plays attackidle with the bash effect scaled up, then proceeds to IDLE1, which
	/// runs ChangeIdle1.
	/// </summary>
	public override bool ChangeShow()
	{
		ChangeStateInit();
		stateStr = "attackidle";
		maxnum = attackidlenum;
		BashScaleUp();
		
		nextState = MonState.IDLE1;
		return true;
	}
	public override bool ChangeBreath(){
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		
		nextState = MonState.BREATH;
		
		return true;
	}
	/// <summary>
	/// Returning to walk clears the chosen attack so the next soldier in range triggers a fresh
	/// roll.
	/// </summary>
	public override bool ChangeWalk(){
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		
		isSkillHit = true;
		
		nextState = MonState.WALK;
		nextAttack = -1;
		nextAttackComplete = false;
		return true;
	}
	
	public override bool ChangeKnockBack(){
		// While airborne, waking, knocked back, in a water ball, stunned or iced, further
		// disabling changes are refused so the current one is not restarted.
		if(state == MonState.AIRBORNE || state==MonState.WAKE ||
		   state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)	return false;
		
		ChangeStateInit();
		base.ChangeKnockBack();
		
		InitActive();
		
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WAKE;
		
		return true;
	}
	public override void HitSound(){
		AudioManager.Instance.Play(15, false, "voice", 3, -1, false, 0f);
	}
	/// <summary>
	/// A plain hit does not call InitActive, so a pending throw or running heal continues.
	/// </summary>
	public override bool ChangeHit(){
		if(state == MonState.AIRBORNE || state==MonState.WAKE ||
		   state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)	return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WALK;
		
		return true;
	}

	/// <summary>
	/// Hides the body, disables the collider and cleans up active skills before reporting the kill
	/// to GameManager.
	/// </summary>
	public override bool ChangeDead(){
		ChangeStateInit();
		base.ChangeDead();

		thisSprite.gameObject.SetActive (false);
		bodyCollider.enabled = false;

		InitActive ();

		GameManager.Instance.AddSupportHunt("reapermagic", 1);

		return true;
	}

	public override bool ChangeAttack(){
		if(state == MonState.AIRBORNE || state==MonState.WAKE ||
		   state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)	return false;
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		
		nextState = MonState.WALK;
		nextAttackComplete = false;
		return true;
	}
	/// <summary>
	/// Starts the AirboneMove coroutine; AnimationLoop holds its frames while airboneState is 0 or
	/// 1.
	/// </summary>
	public override bool ChangeAirborne() {
		if(state == MonState.AIRBORNE || state==MonState.WAKE ||
		   state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)	return false;
		
		ChangeStateInit();

		InitActive ();
		
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WALK;
		
		StartCoroutine("AirboneMove");
		return true;
	}

	public override bool ChangeStun() {
		if(state == MonState.AIRBORNE || state==MonState.WAKE ||
		   state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)	return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;

		InitActive ();
		
		return true;
	}
	public override bool ChangeIcicle() {
		if(state == MonState.AIRBORNE || state==MonState.WAKE ||
		   state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)	return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;

		InitActive ();
		
		return true;
	}
	public override bool ChangeWaterBall() {
		if(state == MonState.AIRBORNE || state==MonState.WAKE ||
		   state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)	return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;

		InitActive ();
		
		return true;
	}

	/// <summary>
	/// Only a repeated wake is refused, so wake can follow any of the disabling states.
	/// </summary>
	public override bool ChangeWake() {
		if(state == MonState.WAKE)	return false;
		ChangeStateInit();
		
		base.ChangeWake();
		return true;
	}

	/// <summary>
	/// Every loopTime seconds advances num, holds frames for disabled states, fires skills on their
	/// trigger frames, and on wrap applies nextState.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			num++;
			
			if(state == MonState.AIRBORNE)
			{
				if(num >= 5 && airboneState == 0)
				num = 5;
				if(num >= hitnum && airboneState == 1)
					num = hitnum;
			}
			
			if(state == MonState.KNOCKBACK && num > 5)
			{
			    num = 5;
			}
			
			if(state == MonState.STUN && num > 5)
			{
				num = 5;
			}
			if(state == MonState.ICICLE && num > 5)
			{
				num = 5;
			}
			if(state == MonState.WATERBALL && num > 5)
			{
				num = 5;
			}
			// Waking stays on frame 5 until the move root has returned to the origin.
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
			{
				num = 5;
			}
			
			// Frame 8 of the skill loop is where the storm or summon takes effect; nextAttack is
			// reset so it fires only once per loop.
			if (state == MonState.IDLE1){
				if (nextAttack == 1){
					if (num == 8){
						AudioManager.Instance.Play(14, false, "voice", 3, -1, false, 0f);
						//투사체 발사
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("meteo");
						if (bulletNum != -1){
							// A roll below icestorm_percent tags the meteor with CreateIce;
							// otherwise the tag is empty.
							rand = Random.Range(0, 100);
							if (rand<DataBase.Instance.monSkillData["icestorm_percent"]){
								tempstr = "CreateIce";
							}else{
								tempstr = "";
							}

							bulletMeteo = GameManager.Instance.bulletMng.GetBulletMeteo (bulletNum);
							bulletMeteo.Init (elemental, attackType, this, searchAttackPos, searchAttackPos, GameManager.Instance.GetAtlas ("common_effect"), "iceelectric_", 12, 0.05f, true, false, false);
							bulletMeteo.SetUnder (GameManager.Instance.GetAtlas ("common_effect"), "under_iceelectric_", 11, 0.05f, 1, true);
							bulletMeteo.SetBoom (GameManager.Instance.GetAtlas ("common_effect"), "boom_ice_", 5, 0.1f, 0, false);
							bulletMeteo.SetBoomPos (Vector3.up*35f);
							bulletMeteo.SetTargetInfo (bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower (DataBase.Instance.monSkillData["icestorm_damage"]), tempstr, 0f, 5f);
							bulletMeteo.SetIce (false, false, DataBase.Instance.monSkillData["ice_power"], DataBase.Instance.monSkillData["ice_speed"], DataBase.Instance.monSkillData["ice_time"]);
							bulletMeteo.SetMeteo ("ice", 0);
							bulletMeteo.SetCollider (Vector3.zero, new Vector3(150f, 78f, 1f));
							bulletMeteo.SetEgnoreGate ();
						}
						
						// Setting nextState to BREATH makes the wrap send the monster to BREATH,
						// where Update sees nextAttack -1 and returns it to WALK.
						nextAttack = -1;
						nextState = MonState.BREATH;
					}					
				}
				else if (nextAttack == 2){
					if (num == 8){
						AudioManager.Instance.Play(14, false, "voice", 3, -1, false, 0f);
						//몹들 소환
						pos = trans.localPosition;
						// Random.Range with ints excludes the upper bound, so each head spawns
						// either 110 or 165 units left of the caster.
						temp1 = (int)pos.x - 55*Random.Range(2,4);
						temp2 = (int)pos.x - 55*Random.Range(2,4);
						// The infinity stage spawns on soldier tracks 0 and 2 at level 30; other
						// stages use the computed lanes and the level listed for skeletonhead.
						if(DataBase.Instance.selectstage=="infinity"){
							MonsterManager.Instance.CreateMonster("monster_skeletonhead", new Vector3(temp1 , GameManager.Instance.aisolidierTrack[0], 0f), 0, false, 30);
							MonsterManager.Instance.CreateMonster("monster_skeletonhead", new Vector3(temp2 , GameManager.Instance.aisolidierTrack[2], 0f), 2, false, 30);
						}else{
							MonsterManager.Instance.CreateMonster("monster_skeletonhead", new Vector3(temp1 , GameManager.Instance.monTrackY[callrow[0]], 0f), callrow[0], false, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_skeletonhead"]]);
							MonsterManager.Instance.CreateMonster("monster_skeletonhead", new Vector3(temp2 , GameManager.Instance.monTrackY[callrow[1]], 0f), callrow[1], false, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_skeletonhead"]]);
						}
					   
						nextAttack = -1;
						nextState = MonState.BREATH;
					}
				}
			}

			// Wrap point: frame 0 restarts the animation, and IDLE1 reloads attackloop so the loop
			// keeps playing while a heal runs.
			if(num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();

				if(state == MonState.IDLE1){
					stateStr = "attackloop";
					maxnum = attackloopnum;
				}	
				
				// The heal ends on the first wrap after healCount reaches rangeheal_time, so the
				// last heal tick and this check must agree on the same count.
				if (nextAttack == 3){
					if (healCount == (int)DataBase.Instance.monSkillData["rangeheal_time"]){
						healCount = 0;
						
						nextAttack = -1;
						nextAttackComplete = false;
						nextState = MonState.WALK;
					}
				}
				
				ChangeState(nextState);
			}
			
			// Frame 10 of the ATTACK animation releases the basic projectile.
			if(num == attackCheckFrame)
			{
				if(state == MonState.ATTACK)
				{
					AudioManager.Instance.Play(14, false, "voice", 3, -1, false, 0f);

					// Start point is 60 left of and 60 above the body, in the parent's space; the
					// second point 50 units further left gives the travel direction.
					searchAttackPos = trans.localPosition + trans.parent.localPosition + new Vector3(-60f, 60f, 0f);

					bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("straight");
					if (bulletNum != -1){
						bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight (bulletNum);
						bulletStraight.Init (elemental, attackType, this, searchAttackPos, searchAttackPos+ Vector3.left*50f, GameManager.Instance.GetAtlas ("common_effect"), "iceball_", 9, 0.05f, false, false, false);
						bulletStraight.SetTargetInfo (bulletNum, "Monster", "NotMonster", false, GetFinalPower (0f), "", 0f, 0f);
						bulletStraight.SetScale (0.6f);
						bulletStraight.SetTurn ("", 180f);
						bulletStraight.SetTargetTrack (track);
						bulletStraight.SetCollider (new Vector3(15f, 0f, 0f), new Vector3(65f, 32f, 1f));
						bulletStraight.SetEgnoreGate ();
					}

					nextAttack = -1;
					attackPossible = false;
					SetAttackPossibleInit();
				}
			}
			// Frames are named by state and number, such as walk_3; the bash overlay mirrors the
			// body frame while bashSpriteLife is set.
			thisSprite.SetSprite(stateStr+"_" +num);
			if(bashSpriteLife)
				bashSprite.SetSprite(stateStr+"_" +num);

		}
	}

	/// <summary>
	/// Each tick heals through the skill ring and reschedules itself one second later until
	/// rangeheal_time ticks are done; with 3, ticks fall at 0.5, 1.5 and 2.5 seconds after IDLE1
	/// starts.
	/// </summary>
	private void HealSkill(){
		skillRound.SetBuff ("heal");
		skillRound.SetHeal (DataBase.Instance.monSkillData["rangeheal_hp"]);
		skillRound.StartBuff ();

		healCount++;

		// After the last tick, the ring and its buff are switched off half a second later.
		if (healCount<(int)DataBase.Instance.monSkillData["rangeheal_time"]){
			Invoke ("HealSkill", 1f);
		}else{
			FinishHeal();
			callHeal = false;
			Invoke ("SkillRoundEnable", 0.5f);
			skillRound.Invoke ("FinishBuff", 0.5f);
		}
	}

	/// <summary>
	/// A hit only sets nextHeal on a successful roll under the rangeheal chance, and never while
	/// under NOSKILL; damage is always passed to the base.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true){
		if (!nextHeal && !callHeal){
			rand = Random.Range(0, 100);
			if (rand < DataBase.Instance.monHaveList[monNameStr+"_rangeheal"] && !IsBuff(UnitBuffType.NOSKILL)){
				nextHeal = true;
			}
		}

		base.Hit (elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}

	/// <summary>
	/// Turns a requested heal into the chosen attack; nextAttackComplete blocks SelectAttackType
	/// from rolling over it.
	/// </summary>
	private void SetHeal(){
		nextHeal = false;
		callHeal = true;
		nextAttack = 3;
		nextAttackComplete = true;
		
		healCount = 0;
		
		SetSkillPing(3, MonState.BREATH);
	}

	/// <summary>
	/// Per-frame decisions: BREATH dispatches the chosen skill, WALK moves or engages, and IDLE0
	/// waits on the throw effect.
	/// </summary>
	void Update(){
		BaseUpdate ();

		switch(state) {
		case MonState.BREATH:
			// A pending heal takes priority over any skill already chosen.
			if (nextHeal){
				SetHeal ();
			}else{
				// Skills wait until bashping clears, presumably after the skill ping set by
				// SetSkillPing, before entering SHOW.
				if(nextAttack == -1)
					ChangeState(MonState.WALK);
				else if (nextAttack == 1)
				{
					if(!bashping){					
						ChangeState(MonState.SHOW);
					}
				}
				else if (nextAttack == 2){
					if (!bashping){			
						ChangeState(MonState.SHOW);
					}
				}
				else if (nextAttack == 3){
					if (!bashping){			
						ChangeState(MonState.SHOW);
					}
				}
				
				break;
			}
			break;

		// In WALK a pending heal goes straight to BREATH; otherwise the nearest soldier on this
		// track decides between attacking and moving.
		case MonState.WALK:
			if (nextHeal){
				SetHeal ();
				ChangeState(MonState.BREATH);
			}else{
				
				pos = trans.localPosition;

				searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier (trans.localPosition, track, attackrange);
				// Distance is measured in x and y only, and attackrange is also the search radius.
				if (Vector2.Distance ((Vector2)trans.localPosition, (Vector2)searchAttackPos) < attackrange){
					SelectAttackType ();
				}else{				
					pos.x -= Time.deltaTime*speed * GameManager.Instance.gameTimeScale;
					// Outside the infinity stage, movement stops at x -350.
					if (DataBase.Instance.selectstage != "infinity"){
						if (pos.x < -350f){
							pos.x = -350f;
						}
					}
					trans.localPosition = pos;
					SetTrackScale (pos);
				}
			}
			break;
			
		// Requests one throw effect when an attack is allowed, then attacks once the effect
		// reports isAttackPossible or goes back to walk on isCancle.
		case MonState.IDLE0:
			if(childEffect == null && attackPossible)
			{
				childEffect = GameManager.Instance.throwMng.Appear();
				childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
				childEffectScript.Init(GetFinalPower(0f), trans.localPosition +new Vector3(-20f, 90f, 0f));
			}
			if(childEffect!=null)
			{
				if(childEffectScript.isAttackPossible)
				{
					childEffect = null;
					ChangeState(MonState.ATTACK);
				}
				if(childEffectScript.isCancle)
				{
					childEffect = null;
					attackPossible = false;
					SetAttackPossibleInit();
					ChangeState(MonState.WALK);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Rolls once per engagement: below per_storm picks the storm, below per_call the summon,
	/// otherwise the basic attack; NOSKILL forces the basic attack.
	/// </summary>
	private void SelectAttackType(){
		// nextAttackComplete stays true until walk or a skill resets it, so repeated WALK frames
		// in range do not reroll.
		if (!nextAttackComplete){
			rand = Random.Range(0, 100);
			if (rand < per_storm && !IsBuff(UnitBuffType.NOSKILL)){
				nextAttack = 1;
			}else if (rand < per_call && !IsBuff(UnitBuffType.NOSKILL)){
				nextAttack = 2;
			}
			else {
				nextAttack = 0;
			}

			nextAttackComplete = true;

			switch (nextAttack){
			case 0:
				ChangeState(MonState.IDLE0);
				break;
			case 1:
				SetSkillPing(3, MonState.BREATH);
				break;
			case 2:
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		}
	}
}
