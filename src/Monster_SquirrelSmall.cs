/*
 * Runs a small ranged monster that walks left along its row and stops when a soldier comes within
 * attackrange. It then either arms a bash skill or waits in IDLE0 behind a throw effect until that
 * effect allows the attack. On attack frame 9 the animation loop fires one circle bullet at the
 * nearest soldier, or at the character point when no soldier is found and it lies within 700
 * units. Hit can roll a track evade. The WALK case in Update then calls SetEvade to tween the unit
 * three rows up or down, and the tween calls FinishEvade to clear the evade flags. Crowd-control
 * states and death call InitActive to cancel the pending throw effect and bash.
 */
using UnityEngine;
using System.Collections;

public class Monster_SquirrelSmall : BaseMonster {

	/// <summary>
	/// Throw effect taken from throwMng while waiting in IDLE0; null means none is pending.
	/// </summary>
	GameObject childEffect;
	Monster_GoblinThrowEffect childEffectScript;
	/// <summary>
	/// Row the evade tween aims at. SetEvade moves it by 3 and clamps it to 0..11.
	/// </summary>
	int targetRow;
	int readynum = 19;
	TweenPosition tweenPos;

	GameObject tempEnemy;									// 대상 적
	public bool evade;									// 트랙회피 중
	Bullet_Circle bulletCircle;							// 총알 발사용 객체
	BaseUnit tempEnemyScript;						// tempEnemy 스크립트
	bool evadeJumping;									// 트랙 회피 점프 중복 방지

	public override void OnceInit() {
		base.OnceInit();
		callCheckEnemy = false;
		tribeType = UnitTribe.SQUIRREL;
		airType = "short";
		attackLength = "long";
		
		monNameStr = "squirrelsmall";
		for(int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++) {
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

		knockNextState = MonState.WALK;
		
		attackCheckFrame = 9;						// 공격 판정 프레임

		walknum = 17;
		hitnum = 9;									// 에어본 이전 애니메이션의 마지막 번호
		attacknum = 18;
		idlenum = 18;
		readynum = 19;
		breathnum = 29;

		spriteWidth = 108;
		spriteHeight = 96;

		// SetPosition and SetEvade use this component without a null check, so a TweenPosition has
		// to be on this GameObject.
		tweenPos = GetComponent<TweenPosition>();

		width = 145;								// 너비
		height = 120;								// Z축 물리 크기
		
		deadPos = new Vector3(5, 55, 0);
		
		gameObject.SetActive(false);
	}

	public override void Init() {
		base.Init();

		initloopTime = 0.03f;
		initSkillHit = false;
		
		childEffect = null;
		evade = false;
		evadeJumping = false;

		AudioManager.Instance.Play(51, false, "voice", 3);
	}

	public override void SetPositionNow(int _row, int _col) {
		pos = Vector3.zero;
		// Columns step 55 units left from x 640. Example: column 2 gives 640 - 110 = 530.
		pos.x = 640 - _col * 55; 
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		// A track evade starts from the row the unit is placed on.
		targetRow = _row;
		SetTrack(row);
		
		trans.localPosition = pos;
		
		SetSpriteDepth(false);
		stateStr = "walk";
		maxnum = walknum;
		thisSprite.gameObject.SetActive(true);
		SetTrackScale(pos);
	}

	public override void SetPosition(int _row, int _col) {
		pos = GetSetPos(_row, _col);
		row = _row;
		targetRow = _row;
		SetTrack(row);
		
		trans.localPosition = pos;
		
		SetSpriteDepth(false);


		// Both ends of the tween point at the new position, so replaying it holds the unit where
		// it was placed rather than moving it toward an earlier evade target.
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = tempf;
		tweenPos.PlayForward();

		SetTrackScale(pos);
	}

	/// <summary>
	/// Cancels the attack in progress. A pending throw effect is dismissed through Click and
	/// dropped, StopBash runs, the evade jump guard is released, the enemy is cleared and
	/// helloPlayer is reset.
	/// </summary>
	void InitActive() {
		if(this.childEffect != null) {
			childEffectScript.Click();
			childEffect = null;
		}
		StopBash();
		evadeJumping = false;
		ClearEnemy();
		helloPlayer = false;
	}
	
	/// <summary>
	/// IDLE0 loops the ready frames. It ends only when Update sees the throw effect allow or cancel
	/// the attack.
	/// </summary>
	public override bool ChangeIdle0() {
		ChangeStateInit();
		stateStr = "ready";
		maxnum = readynum;
		
		nextState = MonState.IDLE0;
		
		return true;
	}
	public override bool ChangeIdle1() {
		ChangeStateInit();
		
		stateStr = "idle";
		maxnum = idlenum;
		
		nextState = MonState.IDLE1;
		return true;
	}
	public override bool ChangeRun() {
		ChangeStateInit();
		ChangeWalk();
		loopTime = 0.02f;
		return true;
	}

	public override bool ChangeBreath() {
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		
		nextState = MonState.BREATH;
		
		return true;
	}

	public override bool ChangeWalk() {
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		// isSkillHit, which SetEvade clears for the jump, is set true again here.
		loopTime = 0.02f;
		isSkillHit = true;
		nextState = MonState.WALK;
		SetTrack();
		
		SetSpriteDepth(false);

		return true;
	}

	public override bool ChangeKnockBack() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}	

		ChangeStateInit();
		base.ChangeKnockBack();
		// Knockback reuses the walk frames rather than the hit frames and recovers through WAKE.
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WAKE;

		InitActive();

		return true;
	}

	public override void HitSound() {
		AudioManager.Instance.Play(53, false, "voice", 3);
	}

	public override bool ChangeHit() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		// A plain hit does not call InitActive, so a pending throw effect is kept, and the unit
		// returns to WALK.
		nextState = MonState.WALK;

		return true;
	}

	public override bool ChangeDead() {
		ChangeStateInit();
		base.ChangeDead();
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		InitActive();
		// Each death adds one to the squirrelsmall support-hunt count.
		GameManager.Instance.AddSupportHunt("squirrelsmall", 1);
		
		return true;
	}

	public override bool ChangeAttack() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		
		ChangeStateInit();
		
		stateStr = "attack";
		maxnum = attacknum;
		// With bash armed, BashScaleUp runs before the attack frames. The same flag raises the
		// bullet's power on frame 9.
		if(bash) {
			BashScaleUp();
		}
		
		nextState = MonState.WALK;

		return true;
	}

	public override bool ChangeAirborne() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

		ChangeStateInit();

		InitActive();
		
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

		InitActive();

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

		InitActive();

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

		InitActive();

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
		InitActive();
		return true;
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
				if(num > 5 && moveRootTrans.localPosition != Vector3.zero) {
					num = 5;
				}
			}
			
			if(num > maxnum)
			{
				num = 0;
				// Attack availability is reset on every wrap, before switching to nextState.
				SetAttackPossibleInit();
				ChangeState(nextState, false);
			}

			// Frame 9, matching attackCheckFrame, releases the sound and the shot. Afterwards
			// bash, attackPossible and nextAttack are reset, so the next attack needs a fresh
			// trigger.
			if(num == 9 && state == MonState.ATTACK) {
				AudioManager.Instance.Play(52, false, "voice", 3);
				tempEnemy = GameManager.Instance.solidierMng.SearchNearSolidierObj(trans.localPosition, true);

				if(tempEnemy != null) {
					tempEnemyScript = tempEnemy.GetComponent<BaseUnit>();

					// Aims at the soldier's body rather than its feet. Example: spriteHeight 100,
					// scale 1 and a root y of 0 give tempY 50.
					int tempY = (int)((tempEnemyScript.spriteHeight / 2 * tempEnemy.transform.localScale.x) + (tempEnemyScript.moveRootTrans.localPosition.y * tempEnemy.transform.localScale.x));
					
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
					// ActiveBullet returns -1 when no circle bullet is free. Nothing is fired
					// then, but the attack state is still reset below.
					if(bulletNum != -1) {
						bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
						bulletCircle.Init(elemental, attackType, this, trans.localPosition + new Vector3(-29, 93, 0), tempEnemy.transform.localPosition + new Vector3(0, tempY, 0), GameManager.Instance.GetAtlas("common_effect"), "squirrelani_", 0, 0, false, false, false);
						bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "squirrelani_", 4, 0.05f, 0, true);
						bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, bash ? GetFinalPower(DataBase.Instance.monSkillData["bash"]) : GetFinalPower(0), string.Empty, 0, 0);
						bulletCircle.SetCircle(tempEnemy, 0.5f, 100, tempY);
						bulletCircle.SetCollider(Vector3.zero, Vector3.one * 40);
						bulletCircle.SetEgnoreGate();
					}

					tempEnemy = null;
				}
				else {
					// With no soldier found, the shot goes to charPoint only within 700 units. It
					// is untracked (null target, zero height offset) and always uses base power.
					if(Vector2.Distance(trans.localPosition, GameManager.Instance.charPoint) < 700) {
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
						if(bulletNum != -1) {
							bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
							bulletCircle.Init(elemental, attackType, this, trans.localPosition + new Vector3(-29, 93, 0), GameManager.Instance.charPoint, GameManager.Instance.GetAtlas("common_effect"), "squirrelani_", 0, 0, false, false, false);
							bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "squirrelani_", 4, 0.05f, 0, true);
							bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(0), string.Empty, 0, 0);
							bulletCircle.SetCircle(null, 0.5f, 100, 0);
							bulletCircle.SetCollider(Vector3.zero, Vector3.one * 40);
							bulletCircle.SetEgnoreGate();
						}
					}
				}

				bash = false;
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}

			thisSprite.SetSprite(stateStr + "_" + num);
			if(bashSpriteLife) {
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}

	/// <summary>
	/// Tween callback named in SetEvade. It clears both evade flags, unhooks itself so later tweens
	/// do not call it, and calls SetTrack at the landing position.
	/// </summary>
	void FinishEvade() {
		evade = false;
		evadeJumping = false;
		tweenPos.callWhenFinished = string.Empty;
		SetTrack();
	}

	void Update() {
		BaseUpdate();

			
		switch(state) {
			case MonState.BREATH:
				// If bashping is false, BREATH goes straight to ATTACK. Otherwise the unit leaves
				// for WALK once it is evading or once attackPossible is set.
				if(bashping == false) {
					ChangeState(BaseUnit.MonState.ATTACK);
				}
				else {
					if(evade) {
						ChangeState(MonState.WALK);
					}
					else {
						if(attackPossible) {
							ChangeState(MonState.WALK);
						}
					}
				}
			break;
			
			case MonState.IDLE1:
				if(GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, false) < attackrange) {
					rand = Random.Range(0, 100);
					// monHaveList holds a percent chance. Random.Range(0, 100) yields 0..99, so a
					// value of 30 arms bash on 30 of 100 rolls. The NOSKILL buff blocks the skill.
					if(rand < DataBase.Instance.monHaveList[monNameStr + "_bash"] && IsBuff(UnitBuffType.NOSKILL) == false) {
						bash = true;
						SetSkillPing(3, MonState.BREATH);
					}
					else {
						ChangeState(MonState.IDLE0);
					}
				}
			break;

			case MonState.WALK:
				pos = trans.localPosition;				
				if(evade == false) {
					if(GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, false) < attackrange) {
						rand = Random.Range(0, 100);
						if(rand < DataBase.Instance.monHaveList[monNameStr + "_bash"] && IsBuff(UnitBuffType.NOSKILL) == false) {
							bash = true;
							SetSkillPing(3, MonState.BREATH);
						}
						else {
							ChangeState(MonState.IDLE0);
						}
						// Leaving the switch here keeps the unit from also stepping forward on the
						// tick it stopped.
						break;
					}


					// Movement is scaled by gameTimeScale. Outside the infinity stage, x is
					// clamped at -350.
					pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
					if(DataBase.Instance.selectstage != "infinity" && pos.x < -350) {
						pos.x = -350;
					}
					trans.localPosition = pos;
				}
				else {
					// While evading, forward movement and the soldier search pause. SetEvade
					// starts the jump once, and the depth is refreshed every frame while the tween
					// moves the unit.
					if(evadeJumping == false) {
						SetEvade();
					}
					
					SetTrack();
					SetSpriteDepth(true);
				}

				SetTrackScale(pos);
			break;
			
			case MonState.IDLE0:
				// A throw effect is requested only once attackPossible is set. Its flags then
				// choose between ATTACK and cancelling back to WALK with attack availability
				// reset.
				if(childEffect == null && attackPossible) {
					childEffect = GameManager.Instance.throwMng.Appear();
					childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
					childEffectScript.Init(GetFinalPower(0), trans.localPosition + new Vector3(-20, 30, 0));
				}
				if(childEffect != null) {
					if(childEffectScript.isAttackPossible) {
						childEffect = null;
						ChangeState(MonState.ATTACK);
					}
					if(childEffectScript.isCancle) {
						childEffect = null;
						attackPossible = false;
						SetAttackPossibleInit();
						ChangeState(MonState.WALK);
					}
				}
			break;
		}
	}

	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true) {
		// An evade can be rolled only when the unit is not already evading, the stage is not
		// infinity and the unit is in none of the jump, airborne or crowd-control states.
		if(evade == false && DataBase.Instance.selectstage != "infinity" && state != MonState.JUMP && state != MonState.AIRBORNE && state != MonState.WAKE && state != MonState.KNOCKBACK && state != MonState.WATERBALL && state != MonState.STUN && state != MonState.ICICLE) {
			rand = Random.Range(0, 100);
			if(rand < DataBase.Instance.monHaveList[monNameStr + "_trackevade"] && IsBuff(UnitBuffType.NOSKILL) == false) {
				evade = true;
				evadeJumping = false;
			}
		}

		// The hit is passed to base.Hit in every case, whether or not an evade was rolled.
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}

	void SetEvade() {
		// Guards against a second jump while a tween is running; evadeJumping is released by
		// FinishEvade or InitActive.
		if(evadeJumping == true) {
			return;
		}
		isSkillHit = false;
		evadeJumping = true;
		// Outer tracks 0 and 3 can only move inward, and the other tracks pick a side with equal
		// odds. Example: targetRow 4 on track 1 becomes 1 or 7.
		if(track == 0) {
			targetRow = targetRow + 3;
		}
		else if(track == 3) {
			targetRow = targetRow - 3;
		}
		else {
			if(Random.Range(0, 2) == 0) {
				targetRow = targetRow - 3;
			}
			else {
				targetRow = targetRow + 3;
			}
		}

		// Clamping keeps targetRow inside 0..11 before it indexes monTrackY.
		if(targetRow < 0) {
			targetRow = 0;
		}
		if(targetRow >= 12) {
			targetRow = 11;
		}

		pos = trans.localPosition;
		
		
		// Duration is the vertical distance divided by speed, with a floor of 0.3 s. Example: 60
		// units at speed 100 take 0.6 s, and 20 units would take 0.2 s, raised to 0.3 s.
		tempf = Vector3.Distance(trans.localPosition, new Vector3(pos.x, GameManager.Instance.monTrackY[targetRow], 0));
		tempf = tempf / speed;
		if(tempf < 0.3f) {
			tempf = 0.3f;
		}


		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = new Vector3(pos.x, GameManager.Instance.monTrackY[targetRow], 0);
		tweenPos.duration = tempf;
		// The tween calls FinishEvade by name on this GameObject when it ends, and that call is
		// what clears evade.
		tweenPos.eventReceiver = this.gameObject;
		tweenPos.callWhenFinished = "FinishEvade";
		tweenPos.PlayForward();
	}
}
