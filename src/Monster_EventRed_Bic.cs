/*
 * Drives a large devil monster that walks left along its row, can pause once at a column-based x,
 * and melees what it meets. OnceInit sets sprites, sizes and frame counts once, and Init resets
 * the attack choice for each spawn. Update steers the WALK and BREATH states, and SelectAttack
 * rolls between a plain hit and a bash. AnimationLoop advances frames, lands the hit on frame
 * attackCheckFrame and moves to nextState when a cycle ends. The Change* overrides set the
 * animation name, frame count and follow-up state, while nextAttack and nextAttackComplete carry
 * the pending choice between all of these.
 */
using UnityEngine;
using System.Collections;

public class Monster_EventRed_Bic : BaseMonster{
	/// <summary>
	/// Cleared by Init and set after the single IDLE1 pause, so the walk pauses at most once per
	/// spawn.
	/// </summary>
	bool idleOnce;
	float hitMove;
	/// <summary>
	/// Grid column stored by SetPosition; Update turns it into the x at which the walk pauses.
	/// </summary>
	int targetCol;

	int createrow1;
	int createrow2;

	
	public Monster_EventRed_Bic():base(){
	}
	
	
	public override void OnceInit () {
		base.OnceInit();
		callCheckEnemy = true;
		searchXvalue = 200f;
		airType = "short";
		tribeType = UnitTribe.DEVIL;
		attackLength = "short";
		
		monNameStr = "devilredbig";
		// Every material of the shared collection gets the vertex-color blend shader before both
		// sprites take that collection.
		for(int i=0;i<DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length;i++){
			DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		
		knockNextState = MonState.WALK;
		
		// Frame of the attack animation on which AnimationLoop deals damage; it has to fall within
		// 0..attacknum to ever fire.
		attackCheckFrame = 8;
		
		walknum = 16;
		hitnum = 7;
		attacknum = 14;
		idlenum = 15;
		breathnum = 14;
		
		spriteWidth = 307;
		spriteHeight = 181;
		width = 175;
		height = 180;
		
		deadPos = new Vector3(-10f,72f,0f);	

		// The object stays hidden until it is activated for a spawn.
		gameObject.SetActive(false);
	}
	
	
	public override void Init () {
		base.Init();
		initloopTime = 0.05f;
		
		initSkillHit = true;
		
		// -1 means no attack has been chosen, and Update's BREATH branch reads it to decide
		// whether to roll.
		nextAttack = -1;
		nextAttackComplete = false;
		idleOnce = false;

		AudioManager.Instance.Play(16, false, "voice", 3, -1, false, 0);
	}
	
	protected override IEnumerator AnimationLoop() {
		while(true){
			yield return new WaitForSeconds(loopTime);
			num++;
			if(state == MonState.AIRBORNE){
				// While airborne the hit animation holds frame 6 during airboneState 0 and frame
				// hitnum in airboneState 1. The disabled states below also freeze on frame 6 until
				// the state changes.
				if(num >= 6 && airboneState == 0){
					num = 6;
				}
				if(num >= hitnum && airboneState == 1){
					num = hitnum;
				}
			}		
			if(state == MonState.KNOCKBACK && num > 6){
				num = 6;
			}
			if(state == MonState.STUN && num > 6){
				num = 6;
			}
			if(state == MonState.ICICLE && num > 6){
				num = 6;
			}
			if(state == MonState.WATERBALL && num > 6){
				num = 6;
			}
			// Waking holds frame 6 until the move root is back at zero, then plays on.
			if(state == MonState.WAKE && num > 6 && moveRootTrans.localPosition != Vector3.zero){
				num = 6;
			}
			// Damage lands once per swing, on frame 8 of 14: bash swings pass the bash skill value
			// and plain swings pass 0. The choice is then cleared so the next BREATH rolls again.
			if(state == MonState.ATTACK && num == attackCheckFrame){
				AudioManager.Instance.Play(17, false, "voice", 3, -1, false, 0);
				Attack(bash ? DataBase.Instance.monSkillData["bash"] : 0);
				bash = false;
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			// At the end of a cycle a hit returns to WALK when nothing is targeted and to BREATH
			// otherwise; every other state follows nextState.
			if(num > maxnum){
				num = 0;
				if(state == MonState.HIT){
					if(enemy == null){
						ChangeState(MonState.WALK,false);
					}
					else{
						ChangeState(MonState.BREATH,false);
					}
				}
				else{
					ChangeState(nextState,false);
				}
			}
			// Frame names are stateStr plus the index, for example attack_8, and the bash overlay
			// mirrors the same frame while it is alive.
			thisSprite.SetSprite(stateStr+"_"+num);
			if(bashSpriteLife){
				bashSprite.SetSprite(stateStr+"_"+num);
			}
		}
	}
	
	
	/// <summary>
	/// SKILL0 reuses the idle frames and enlarges the bash overlay before going back to BREATH.
	/// </summary>
	public override bool ChangeSkill0 () {
		ChangeStateInit();

		stateStr = "idle";
		maxnum = idlenum;
		isSkillHit = false;
		BashScaleUp();

		nextState = MonState.BREATH;
		
		return true;
	}
	
	
	public override bool ChangeWalk () {
		ChangeStateInit();

		stateStr = "walk";
		maxnum = walknum;
		
		nextState = MonState.WALK;
		nextAttack = -1;
		nextAttackComplete = false;
		
		return true;
	}

	
	public override bool ChangeKnockBack () {
		// Refused while already knocked back, airborne, waking, stunned, frozen or in a water
		// ball, so a second effect can't restart a disabled animation.
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();
	
		base.ChangeKnockBack();		
		
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;
		
		return true;
	}
	
	
	public override void HitSound () {
		AudioManager.Instance.Play(18, false, "voice", 3, -1, false, 0);
	}
	
	
	public override bool ChangeHit () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.BREATH;
		
		return true;
	}
	
	
	public override bool ChangeDead () {
		ChangeStateInit();

		base.ChangeDead();
		
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		
		return true;
	}
	
	
	public override bool ChangeAttack () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		
		bash = false;
		if(nextAttack == 1){
			bash = true;
			BashScaleUp();
		}
		
		nextState = MonState.BREATH;
		
		return true;
	}
	
	
	public override bool ChangeBreath () {
		ChangeStateInit();
		
		stateStr = "breath";
		maxnum = breathnum;
		nextState = MonState.BREATH;
		
		return true;
	}
	
	
	public override bool ChangeAirborne () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;

		StartCoroutine("AirboneMove");
		
		return true;
	}
	public override bool ChangeStun () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}
	public override bool ChangeIcicle () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	
	public override bool ChangeWaterBall () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	
	public override bool ChangeWake () {
		// Unlike the other reactions, wake is refused only while already waking.
		if(state == MonState.WAKE){
			return false;
		}
		ChangeStateInit();

		base.ChangeWake();
		
		return true;
	}
	private void Update () {
		BaseUpdate();
		switch(state){
		case MonState.BREATH:
			// With no choice pending and the attack timer ready, player contact attacks at once,
			// no enemy means walking after this cycle, and otherwise a new attack is rolled. While
			// the timer runs, losing the enemy returns to WALK immediately.
			if(nextAttack == -1){
				if(attackPossible){
					if(helloPlayer){
						ChangeState(MonState.ATTACK,false);
					}
					else if(enemy == null){
						nextState = MonState.WALK;
					}
					else{
						SelectAttack();
					}
				}
				else{
					if(enemy == null && !helloPlayer){
						ChangeState(MonState.WALK,false);
					}
				}
			} else if(nextAttack == 1){
				if(!bashping){
					ChangeState(MonState.ATTACK,false);
				}
			} else if(nextAttack == 2){
				if(!bashping){
					ChangeState(MonState.SKILL0,false);
				}
			} else if(nextAttack == 0){
				if(attackPossible){
					ChangeState(MonState.ATTACK,false);
				}

			}
			break;
		case MonState.WALK:
			if(enemy || helloPlayer){
				ChangeState(MonState.BREATH,false);
			}
			else{
				pos = trans.localPosition;
				// Pauses once at x = 640 - 55 * targetCol; for example, column 4 stops at 420.
				if(pos.x <= 640-55*targetCol && !idleOnce){
					idleOnce = true;
					ChangeState(MonState.IDLE1,false);
				}
				else{
					pos.x -= Time.deltaTime*speed*GameManager.Instance.gameTimeScale;
					// Outside the infinity stage the walk stops at x = -350.
					if(DataBase.Instance.selectstage != "infinity" && pos.x < -350){
						pos.x = -350;
					}
					trans.localPosition = pos;
				}
			}
			break;
		}
	}

	public override void SetPositionNow (Vector3 pos, int _row, int _colx) {
		// The incoming pos is discarded: x comes from _colx and y from the row's track height.
		pos = Vector3.zero;
		pos.x = _colx;
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		
		targetCol = 0;
		
		// Marked as already paused, so a monster placed here never takes the IDLE1 stop.
		idleOnce = true;
		

		trans.localPosition = pos;
		SetSpriteDepth(false,-1);
		SetTrack(row);
		
		SetEffect("dead",0,-9999);
		
		StartCoroutine("HitAnimation");
		SetTrackScale(pos);
	}
	public override void SetPosition (int _row, int _col) {
		pos = GetSetPos(_row, _col);
		row = _row;
		SetTrack(row);
		targetCol = _col;
		trans.localPosition = pos;
		SetSpriteDepth(false,-1);
		// Track scale is not updated while airborne.
		if(state != MonState.AIRBORNE){
			SetTrackScale(pos);
		}
	}

	
	void SelectAttack () {
		// Rolls only once per cycle; if a choice is already pending it just returns to BREATH.
		if(nextAttackComplete == false){
			rand = Random.Range(0,100);
			// Bash chance is the percentage stored in monHaveList, so a value of 30 means rolls
			// 0-29 bash. A NOSKILL buff forces the plain attack.
			if(rand < DataBase.Instance.monHaveList[monNameStr+"_bash"] && IsBuff(UnitBuffType.NOSKILL) == false){
				nextAttack = 1;
			}else{
				nextAttack = 0;
			}
			nextAttackComplete = true;

			switch(nextAttack){
			case 0:
				if(attackPossible){
					ChangeState(MonState.ATTACK,false);
				}
				else{
					ChangeState(MonState.BREATH,false);
				}
				break;
			case 1:
				// A bash does not attack here: SetSkillPing runs with BREATH as the follow-up, and
				// Update starts the swing once bashping clears.
				SetSkillPing(3,MonState.BREATH);
				break;

			}

		}
		else{
			ChangeState(MonState.BREATH,false);
		}
		// Player contact is consumed on every call, whatever was chosen.
		helloPlayer = false;
	}

	
	/// <summary>
	/// Base attack checks go through the same once-per-cycle roll.
	/// </summary>
	protected override void CheckAttack () {
		SelectAttack();
	}
	

}
