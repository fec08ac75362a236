/*
 * Drives a tutorial boss monster as a frame-indexed sprite state machine on top of BaseMonster.
 * OnceInit loads the sprite collection and frame counts once, and Init resets the per-spawn flags.
 * Each Change* override sets the animation name, its last frame and the state to enter when that
 * animation ends. AnimationLoop advances one frame per loopTime, holds some states on a fixed
 * frame and hands over to nextState after the last frame. Update walks the boss left each frame
 * until x reaches 400 and then switches it to BREATH.
 */
using UnityEngine;
using System.Collections;

public class Boss_TutoGabby : BaseMonster {

	bool idleOnce;
	/// <summary>
	/// Limits the screen shake to once per spawn: it is set on attack frame 8 and cleared only in
	/// Init.
	/// </summary>
	bool shake;
	int specialidle;
	int specialattack;

	public override void OnceInit() {
		base.OnceInit();
		airType = "short";
		attackLength = "short";
		tribeType = UnitTribe.GABBY;
		monNameStr = "bosstutogabby";
		// The shader is changed on the collection's materials, so every sprite drawn from
		// monster_bossgabby is affected, not only this instance.
		for(int i = 0; i < DataBase.Instance.gameCollect["monster_bossgabby"].materials.Length; i++) {
			DataBase.Instance.gameCollect["monster_bossgabby"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");}
		
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_bossgabby"];
		knockNextState = MonState.WALK;
		
		attackCheckFrame = 5;						// 공격 판정 프레임

		walknum = 16;
		hitnum = 5;									// 에어본 이전 애니메이션의 마지막 번호
		breathnum = 15;

		specialidle = 12;
		specialattack = 15;
		attacknum = 15;

		spriteWidth = 229;
		spriteHeight = 322;

		width = 662;								// 너비
		height = 532;								// Z축 물리 크기
		
		deadPos = new Vector3(7, 123, 0);
		
		gameObject.SetActive(false);
	}

	public override void Init() {
		base.Init();

		initloopTime = 0.05f;
		initSkillHit = true;
		egnore_statebad = true;

		shake = false;
		
		idleOnce = false;
	}

	protected override IEnumerator AnimationLoop() {
		while(true) {
			yield return new WaitForSeconds(loopTime);
			num++;
			
			if(state == MonState.AIRBORNE)
			{
				if(num >= 5 && airboneState == 0) // 5 == airborne num
				{
					num = 5;
				}	
				if(num >= hitnum && airboneState == 1) // hitnum == airboneend num
				{
					num = hitnum;
				}
			}

			if(state == MonState.KNOCKBACK) {
				if(num > 5) {
					num = 5;
				}
			}

			if(state == MonState.STUN) {
				if(num > 5) {
					num = 5;
				}
			}
			if(state == MonState.ICICLE) {
				if(num > 5) {
					num = 5;
				}
			}
			if(state == MonState.WATERBALL) {
				if(num > 5) {
					num = 5;
				}
			}
			if(state == MonState.WAKE) {
				// WAKE holds frame 5 until the moving root is back at the origin, then plays on.
				if(num > 5 && moveRootTrans.localPosition != Vector3.zero) {
					num = 5;
				}
			}
			if(state == MonState.ATTACK) {
				if(num == 8 && !shake) {
					shake = true;
					GameManager.Instance.Shake_Game.SetOption(30, 3000);
					GameManager.Instance.Shake_Game.StartLTopRBottomShake(1f);
				}

				// Attack frames stop at 10, below attacknum 15, so num never passes maxnum in
				// ATTACK and the loop never moves on to nextState; the boss stays in ATTACK until
				// another Change* call replaces it.
				if(num > 10) {
					num = 10;
				}
			}
			// Example: walk has maxnum 16, so walk_0 to walk_16 play, and the tick that reaches 17
			// resets num to 0 and re-enters nextState, which is WALK again.
			if(num > maxnum)
			{
				num = 0;
				
				ChangeState(nextState, false);
			}
			thisSprite.SetSprite(stateStr + "_" + num);
			if(bashSpriteLife) {
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}

	/// <summary>
	/// Plays specialidle frames 0 to 12 and then goes straight into ATTACK.
	/// </summary>
	public override bool ChangeIdle0() {
		ChangeStateInit();

		stateStr = "specialidle";
		maxnum = specialidle;
		
		nextState = MonState.ATTACK;
		
		return true;
	}
	public override bool ChangeWalk() {
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		
		nextState = MonState.WALK;

		return true;
	}

	public override bool ChangeKnockBack() {
		// Any crowd-control or recovery state already running makes this call return false without
		// changing anything, so a second effect cannot restart the current one.
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}	
		
		ChangeStateInit();
		base.ChangeKnockBack();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeHit() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		// An ordinary hit plays the hit frames and then settles into BREATH instead of resuming
		// the walk.
		nextState = MonState.BREATH;

		return true;
	}

	public override bool ChangeDead() {
		ChangeStateInit();
		base.ChangeDead();
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		return true;
	}

	public override bool ChangeBreath() {
		ChangeStateInit();
		
		stateStr = "breath";
		maxnum = breathnum;
		nextState = MonState.BREATH;
		
		return true;
	}
	
	public override bool ChangeAttack() {
		ChangeStateInit();
		
		stateStr = "attack";
		maxnum = attacknum;
		nextState = MonState.ATTACK;

		return true;
	}
	public override bool ChangeAirborne() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}	
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;

		StartCoroutine("AirboneMove");

		return true;
	}

	public override bool ChangeStun() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}	
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeIcicle() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}	
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}
	public override bool ChangeWaterBall() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}	
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}
	public override bool ChangeWake() {
		if(state == MonState.WAKE) {
			return false;
		}
		ChangeStateInit();
		base.ChangeWake();

		return true;
	}

	void Update() {
		BaseUpdate();
		
		switch(state) {
			case MonState.WALK:
				pos = trans.localPosition;
				
				// BREATH's nextState is BREATH, so after crossing x 400 the animation loop keeps
				// the boss breathing in place.
				if(pos.x <= 400) {
					ChangeState(MonState.BREATH);
				}
				else {
					pos.x -= Time.deltaTime * speed;
					if(pos.x < -350) {
						pos.x = -350;
					}
					trans.localPosition = pos;
				}
			break;
		}
	}

	public override void SetPosition(int _row, int _col) {
		pos = Vector3.zero;
		// Example: row 7 gives track 7 / 3 = 2, so the boss spawns at gateXpos[2] - 60, just left
		// of that track's gate.
		pos.x = GameManager.Instance.gateXpos[_row / 3] - 60; 
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		track = _row / 3;
		
		trans.localPosition = pos;
		
		SetSpriteDepth(false);

		// An airborne boss keeps its current scale. In every other state it is rescaled for the
		// row's Y.
		if(state != MonState.AIRBORNE) {
			SetTrackScale(pos);
		}
	}
}
