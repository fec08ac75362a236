/*
 * Runs a fire slime enemy as a state machine. Each Change* override picks an animation name, its
 * last frame index (maxnum) and the state that follows it. AnimationLoop advances frames on a
 * timer, fires a straight bullet on the attack frame, and switches to nextState once the last
 * frame has passed. Update moves the unit each frame according to its state. A walking slime that
 * reaches a soldier either charges a bash attack or starts a throw effect in IDLE0 and waits for
 * it to allow or cancel the attack. SetPositionNow spawns the slime mid-air and precomputes a
 * parabolic jump that JUMP then plays back until it lands on its target track.
 */
using UnityEngine;
using System.Collections;

public class Monster_SlimeFire : BaseMonster {
	
	/// <summary>
	/// Throw effect taken from throwMng while in IDLE0; a non-null value means an effect is still
	/// active for this slime.
	/// </summary>
	private GameObject childEffect;
	private Monster_GoblinThrowEffect childEffectScript;
	
	/// <summary>
	/// Set once the throw effect has been started, so IDLE0 spawns only one effect and WALK does
	/// not look for new targets meanwhile.
	/// </summary>
	private bool skillUse;
	
	private Vector3 dirPos;
	private Vector3 searchAttackPos;


	//투창의 포물선 구하기, 시작위치, 도착위치, 속도, 중력, 총시간
	private Vector3 StartPos;
	private Vector3 TargetPos;
	private float fv_x;
	private float fv_y;
	private float fg;
	/// <summary>
	/// Time after launch at which the jump's height equals the target track height on the way down.
	/// </summary>
	private float fendtime;
	private float fheight;
	private float fendheight;
	private float fmaxtime;
	private float fTime = 0;


	float fmaxheight = 20f;
	Vector3 tempTargetPos;
	Vector3 tempStartPos;
	/// <summary>
	/// Added to both the start and target points, so it cancels out of every height difference used
	/// for the jump.
	/// </summary>
	Vector3 halfPos = new Vector3(640,-360,0);
	
	
	/// <summary>
	/// Coefficients of fg*t^2 - 2*fv_y*t + 2*fendheight = 0, which is the jump height equation
	/// solved for the landing time.
	/// </summary>
	float fa;
	float fb;
	float fc;
	
	Bullet_Straight bulletStraight;
	
	
	public override void OnceInit() {
		base.OnceInit();
		
		callCheckEnemy = false;
				
		airType = "short";
		tribeType = UnitTribe.SLIME;
		attackLength = "long";
		
		monNameStr = "slimefire";
		
		// Replaces the shader on every material of the shared sprite collection before the two
		// sprites are bound to it.
		for(int i=0;i<DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length;i++) {
			DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		
		knockNextState = BaseUnit.MonState.WALK;
		attackCheckFrame = 6;
		
		// Each count is the last frame index of its animation: AnimationLoop shows frames 0
		// through the count and changes state only when num goes past it.
		walknum = 14;
		hitnum = 7;
		attacknum = 15;
		idlenum = 9;
		breathnum = 14;
		
		spriteWidth = 100;
		spriteHeight = 118;
		width = 166;
		height = 135;
		
		deadPos = new Vector3(0f, 45f, 0f);
		
		// Stays inactive until it is spawned and Init runs.
		this.gameObject.SetActive(false);
	}
	public override void Init() {
		base.Init();

		
		initloopTime = 0.05f;
		initSkillHit = false;
		
		// Only the reference is dropped here; unlike InitActive, no effect is told to Click.
		childEffect = null;
		skillUse = false;
		AudioManager.Instance.Play(48, false, "voice", 3, -1, false, 0f);
	}
	public override void SetPositionNow(int _row, int _col, int _targetrow, int _targetcol) {
		pos = Vector3.zero;
		// Columns step 55 units leftward from x=640, so column 2 puts the slime at x=530.
		pos.x = 640-(_col*55);
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth(false, -1);
		
		

		// Stays set for the whole jump and is cleared in Update when the slime lands.
		egnore_statebad = true;
		
		SetTrackScale(pos);
		
		
		TargetPos = new Vector3((640-(_targetcol*55)), GameManager.Instance.monTrackY[_targetrow], 0);
		StartPos = trans.localPosition;


		tempTargetPos = TargetPos + halfPos;
		tempStartPos = StartPos + halfPos;
		
		
		// The jump is tuned so the apex comes fmaxtime seconds after launch.
		fmaxtime = 0.3f;
		fTime = 0;

		// The apex is placed 200 units above the higher of the start and target points.
		if(tempStartPos.y > tempTargetPos.y) {
			fmaxheight = tempStartPos.y + 200;
		} else {
			fmaxheight = tempTargetPos.y + 200;
		}


		fendheight = tempTargetPos.y - tempStartPos.y;
		fheight = fmaxheight - tempStartPos.y;
		
		// With h = fheight and t = fmaxtime, g = 2h/t^2 and v = sqrt(2gh) = 2h/t, so the rise
		// lasts v/g = t. Example: equal heights give h=200, g≈4444.4 and v≈1333.3.
		fg = 2 * fheight / (fmaxtime * fmaxtime);		// 중력 가속도
		fv_y = Mathf.Sqrt(2.0f * fg * fheight);    // y 축 초기 속도
		

		fa = fg;
		fb = -2f*fv_y;
		fc = 2f*fendheight;

		// Uses the larger root, which is the descending crossing. In the equal-height example,
		// (2666.7+2666.7)/(2*4444.4) = 0.6 s, twice the apex time.
		fendtime = (-fb + Mathf.Sqrt( fb * fb - 4 * fa * fc )) / ( 2 * fa );

		// Constant horizontal speed that covers the start-to-target distance in exactly fendtime;
		// it is negative when the target lies to the left.
		fv_x = -(tempStartPos.x - tempTargetPos.x)/fendtime;	// x 축 초기 속도
		
		ChangeState(BaseUnit.MonState.JUMP, false);
		
	}	
	public override void SetPosition(int _row, int _col) {
		pos = GetSetPos(_row, _col);
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth(false, -1);
		
		SetTrackScale(pos);
	}
	
	void InitActive() {
		// Tells an effect that is still active to Click before the slime drops it, whenever the
		// slime is interrupted or dies.
		if(childEffect!=null) {
			childEffectScript.Click();
			childEffect = null;
		}

		StopBash();
		ClearEnemy();
		helloPlayer = false;
	}
	
	
	
	/// <summary>
	/// Only sets the animation; Update's IDLE0 case starts and watches the throw effect.
	/// </summary>
	public override bool ChangeIdle0() {
		ChangeStateInit();
		stateStr = "attackidle";
		maxnum = idlenum;
		nextState = BaseUnit.MonState.IDLE0;
		return true;
	}
	public override bool ChangeWalk() {
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		
		searchAttackPos = Vector3.zero;
		// Returning to WALK clears any pending attack and throw state, so the next soldier found
		// starts a fresh decision.
		isSkillHit = true;
		skillUse = false;

		ClearEnemy();
		
		nextAttack = -1;
		nextAttackComplete = false;
		
		
		if(childEffect!=null) {
			childEffectScript.Click();
			childEffect = null;
		}
		
		nextState = BaseUnit.MonState.WALK;
		SetTrack();
		SetSpriteDepth(false, -1);


		
		return true;
	}
	public override bool ChangeKnockBack() {
		// Any disabling state already in progress blocks a new one; the same guard appears in the
		// hit, attack, airborne, stun, icicle and water ball changes.
		if(state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL 
			|| state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
			return false;
		}
		
		ChangeStateInit();
		base.ChangeKnockBack();
		stateStr = "walk";
		maxnum = walknum;
		// Once the knockback animation finishes, the slime goes through WAKE instead of returning
		// straight to walking.
		nextState = BaseUnit.MonState.WAKE;
		
		InitActive();
		
		return true;
	}
	public override bool ChangeJump() {
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		// Both jump setup and the per-frame jump update keep isSkillHit false while the slime is
		// in the air.
		isSkillHit = false;
		
		tempEgnoreAirborn = true;
		
		nextState = BaseUnit.MonState.JUMP;
		
		return true;
	}
	public override void HitSound() {
		AudioManager.Instance.Play(50, false, "voice", 3, -1, false, 0f);
	}
	public override bool ChangeHit() {
		if(state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || state == BaseUnit.MonState.KNOCKBACK 
			|| state == BaseUnit.MonState.WATERBALL || state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.WALK;		
		return true;
	}
	public override bool ChangeDead() {
		ChangeStateInit();
		base.ChangeDead();
		
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		
		InitActive();
		// A kill counts toward both the slimefire and the slime hunt tallies.
		GameManager.Instance.AddSupportHunt("slimefire", 1);
		GameManager.Instance.AddMainHunt("slime", 1);
		return true;
	}
	public override bool ChangeAttack() {
		if(state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		// After firing, the slime rests in BREATH until Update allows another action.
		nextState = BaseUnit.MonState.BREATH;
		
		if(bash) {
		 	BashScaleUp();
		}
		return true;
	}
	
    public override bool ChangeBreath() {
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		
		skillUse = false;
		
		isSkillHit = true;
		nextState = BaseUnit.MonState.BREATH;
		
		return true;
	}
	public override bool ChangeAirborne() {
		if(state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL 
			|| state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		
		InitActive();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.WALK;
		// Started by name, which lets it be stopped by name as well.
		StartCoroutine("AirboneMove");
		
		return true;
	}
	public override bool ChangeStun() {
		if(state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || state == BaseUnit.MonState.KNOCKBACK 
			|| state == BaseUnit.MonState.WATERBALL || state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		InitActive();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.WAKE;
		return true;
	}
	public override bool ChangeIcicle() {
		if(state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || state == BaseUnit.MonState.KNOCKBACK 
			|| state == BaseUnit.MonState.WATERBALL || state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		InitActive();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.WAKE;
		return true;
	}	
	public override bool ChangeWaterBall() {
		if(state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL 
			|| state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		InitActive();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.WAKE;
		return true;
	}
	public override bool ChangeWake() {
		// Only a repeated WAKE is refused here, so WAKE can replace any of the disabling states.
		if(state == BaseUnit.MonState.WAKE) {
			return false;
		}
		ChangeStateInit();
		
		
		base.ChangeWake();
		return true;
	}
	protected override IEnumerator AnimationLoop() {
		while(true) {
			yield return new WaitForSeconds(loopTime);
			num++;
			if(state == BaseUnit.MonState.AIRBORNE) {
				// While airborneState is 0, the animation holds on frame 5; once it is 1, it holds
				// on the last hit frame.
				if(num >= 5 && airboneState == 0) {
					num = 5;
				}
				if(num >= hitnum && airboneState == 1) {
					num = hitnum;
					
				}
			}
			if(state == BaseUnit.MonState.KNOCKBACK && num > 5) {
				num = 5;
			}
			if(state == BaseUnit.MonState.STUN && num > 5) {
				num = 5;
			}
			if(state == BaseUnit.MonState.ICICLE && num > 5) {
				num = 5;
			}
			if(state == BaseUnit.MonState.WATERBALL && num > 5) {
				num = 5;
			}
			// The wake animation holds on frame 5 until the move root has returned to the origin.
			if(state == BaseUnit.MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) {
				num = 5;
			}
			// Passing the last frame wraps num to 0, resets the attack flags and enters nextState;
			// this is the only way an animation ends in the loop.
			if(num > maxnum) {
				num = 0;
				SetAttackPossibleInit();
				ChangeState(nextState, false);
			}
			// The bullet leaves on frame 6 of the attack animation, aimed at the nearest soldier.
			if(num == attackCheckFrame && state == BaseUnit.MonState.ATTACK) {
				AudioManager.Instance.Play(49, false, "voice", 3, -1, false, 0f);
				
				bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
				// ActiveBullet returns -1 when no bullet is available; the shot is skipped, but
				// the attack flags below are still cleared.
				if(bulletNum != -1) {
					searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, -1, 0f);
					// The search result's z is added to y before it is used as the aim point.
					searchAttackPos.y += searchAttackPos.z;
					bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
					bulletStraight.Init(elemental, attackType, this, trans.localPosition + new Vector3(-2,82,0), searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "slimered_bullet_", 0, 0, false, false, false);
					
					// A bash shot uses the "bash" skill value to compute its power; a normal shot
					// uses 0.
					bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, bash?GetFinalPower(DataBase.Instance.monSkillData["bash"]):GetFinalPower(0), string.Empty, 0f, 0);
					bulletStraight.SetCollider(Vector3.zero, new Vector3(42,42,1));
					bulletStraight.SetEgnoreGate();
				}
				// Cleared on every attack frame, so a bash affects at most one shot.
				bash = false;
				
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}		
			// Sprite names are built as "<state>_<frame>", for example "attack_6".
			thisSprite.SetSprite(stateStr+"_"+num);
			if(bashSpriteLife) {
				bashSprite.SetSprite(stateStr+"_"+num);
			}
		}
	}
	void Update() {
		BaseUpdate();
		
		switch(state) {
			case BaseUnit.MonState.BREATH:
				pos = trans.localPosition;
				// A pending bash goes to ATTACK once bashping has cleared; otherwise the slime
				// goes back to walking while monster attacks are allowed.
				if(attackPossible) {
					if(bash) {
						if(!bashping) {
							ChangeState(BaseUnit.MonState.ATTACK, false);
						}
					} else if(GameManager.Instance.tutoMonsterAttack) {
						ChangeState(BaseUnit.MonState.WALK, false);
					}
				}
				break;
			case BaseUnit.MonState.WALK:
				pos = trans.localPosition;				
				// This check runs only while no throw effect is in progress, and it passes when a
				// soldier on the track is closer than attackrange.
				if(!skillUse && (GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, false, false) < attackrange)) {
					if(attackPossible && GameManager.Instance.tutoMonsterAttack) {
						searchAttackPos = Vector3.forward;
						rand = Random.Range(0,100);
						
						// A roll of 0 to 99 below the stored bash chance starts a bash; for
						// example, a chance of 30 bashes on rolls 0 to 29. Under NOSKILL or during
						// the tutorial the slime always throws instead.
						if(rand < (int)DataBase.Instance.monHaveList[monNameStr+"_bash"] && !IsBuff(UnitBuffType.NOSKILL)
							&& !GameManager.Instance.tutoing
						) {
							bash = true;
							SetSkillPing(3, BaseUnit.MonState.BREATH);
						} else {
							ChangeState(BaseUnit.MonState.IDLE0, false);
						}
					} else  {
						ChangeState(BaseUnit.MonState.BREATH, false);
					}
				}

				// Movement continues during the search above, scaled by speed, the tutorial move
				// factor and the game time scale.
				pos.x -= Time.deltaTime*speed*GameManager.Instance.tutoMoveTime*GameManager.Instance.gameTimeScale;
				
				// Outside the infinity stage, the slime stops advancing at x=-350.
				if(DataBase.Instance.selectstage != "infinity" && pos.x < -350) {
					pos.x = -350;
				}
 
				trans.localPosition = pos;
				break;
			case BaseUnit.MonState.IDLE0:
				// Starts a single throw effect at the slime's position, using the same power as a
				// normal shot.
				if(!skillUse) {
					if(childEffect==null) {
						skillUse = true;
						childEffect = GameManager.Instance.throwMng.Appear();
						childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
						childEffectScript.Init(GetFinalPower(0), trans.localPosition);
					}
				}
				if(childEffect != null) {
					if(skillUse && childEffectScript.isAttackPossible == true) {
						childEffect = null;
						
						ChangeState(BaseUnit.MonState.ATTACK, false);
					}
					// A cancelled effect resets the attack cooldown and sends the slime to BREATH
					// without firing.
					if(skillUse && childEffectScript.isCancle == true) {
						childEffect = null;
						
						attackPossible = false;
						SetAttackPossibleInit();
						ChangeState(BaseUnit.MonState.BREATH, false);
					}
				}
				break;
			
			
			case BaseUnit.MonState.JUMP:
				// Landing is checked only after the apex time has passed, so the start point is
				// never mistaken for the landing.
				if(fTime > fmaxtime) {
					if(trans.localPosition.y <= TargetPos.y) {
						
						
						
						pos = trans.localPosition;
						SetTrack();
						SetSpriteDepth(false, -1);
						egnore_statebad = false;
						ChangeState(BaseUnit.MonState.WALK, false);
						
						break;
					}
				}

				isSkillHit = false;
				fTime += Time.deltaTime*GameManager.Instance.gameTimeScale;
				pos.x = StartPos.x + fv_x * fTime;
				pos.y = StartPos.y + fv_y * fTime - 0.5f*fg*fTime*fTime;
				//  트랙보다 낮아졌다면 트랙으로...
				
				if(pos.y < TargetPos.y) {
					pos.y = TargetPos.y;
				}
				
				trans.localPosition = pos;
				
				SetSpriteDepth(true, -1);
				
				break;
		}
	}
}
