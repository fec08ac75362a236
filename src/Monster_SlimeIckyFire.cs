/*
 * Runs a fire-spitting slime enemy as a frame-driven state machine. Each Change* method sets the
 * sprite prefix (stateStr), the frame count (maxnum) and the state to enter next (nextState).
 * AnimationLoop steps the frames, switches to nextState after the last frame, and fires a straight
 * bullet at attackCheckFrame during ATTACK. Update handles per-frame behaviour for BREATH, WALK,
 * IDLE0 and JUMP. SelectAttack rolls which of three attacks comes next, and SetPositionNow
 * precomputes the parabolic jump that Update then plays out.
 */
using UnityEngine;
using System.Collections;

public class Monster_SlimeIckyFire : BaseMonster {

	/// <summary>
	/// Overwritten in SetPositionNow before any jump reads it.
	/// </summary>
	float fmaxheight = 20f;

	/// <summary>
	/// Added to both jump endpoints before the peak height is chosen in SetPositionNow.
	/// </summary>
	Vector3 halfPos = new Vector3(640, -360, 0);

	/// <summary>
	/// Runs once per instance: it loads this monster's sprite collection, sets the frame counts and
	/// sizes, then deactivates the object until it is spawned.
	/// </summary>
	public override void OnceInit () { 
		base.OnceInit();
		callCheckEnemy = false; 
//타입
		airType = "short";
//타입
		tribeType = UnitTribe.SLIME;
//공격범위
		attackLength = "long";

		monNameStr = "slimeickyfire";

		// Every material in the collection gets the same shader before both sprites are bound to
		// that collection.
		for(int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++) {
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
//다음 상태값
		knockNextState = BaseUnit.MonState.WALK;

//공격판정 나오는 프레임 수
		attackCheckFrame = 6;

		walknum = 13;
		hitnum = 7;
		attacknum = 15;
		idlenum = 9;
		breathnum = 13;
//가로
		spriteWidth = 100;
//세로
		spriteHeight = 118;

//콜라이더 가로
		width = 166;
//콜라이더 세로
		height = 135;

		deadPos = new Vector3(0, 45, 0);



		per_bash = 0;
		// The attack roll thresholds are cumulative. With per_bash at 0 and a stored fast-attack
		// value of 30, a roll of 0–29 picks the fast attack and 30–99 the basic attack.
		per_fastattack = per_bash + (int)DataBase.Instance.monHaveList[monNameStr + "_fastattack"];

		gameObject.SetActive(false);	
	}


	
	/// <summary>
	/// Resets the per-spawn fields (loop speed, thrown effect, fast-attack count, skill flag) and
	/// plays spawn voice 48.
	/// </summary>
	public override void Init () { 
		base.Init();
	
		initloopTime = 0.05f;

		initSkillHit = false;

		childEffect = null;

		fastattack = 0;
		skillUse = false;

		AudioManager.Instance.Play(48, false, "voice", 3, -1, false);
	}

//특정위치로 배치하기
	public override void SetPositionNow (int _row, int _col, int _targetrow, int _targetcol) {
		pos = Vector3.zero;
//x는 열값
		pos.x = 640 - (_col * 55);
//y값은 트랙에 맞춤
		pos.y = GameManager.Instance.monTrackY[_row];
//row를 현재 해당하는 트랙으로 지정
		row = _row;	
//스킬 트랙 체크	
		SetTrack(row);	

		trans.localPosition = pos;
//스프라이트의 뎁스를 세팅
		SetSpriteDepth(false);
//점프 무시
		egnore_statebad = true;

//트랙에 따른 스케일 조정
		SetTrackScale(pos);

		// The target spot is computed with the same column and track formula as the start spot.
		TargetPos = new Vector3(640 - (_targetcol * 55), GameManager.Instance.monTrackY[_targetrow], 0);
		
		StartPos = trans.localPosition;
		
		tempTargetPos = TargetPos + halfPos;
		tempStartPos = StartPos + halfPos;
		
		fmaxtime = 0.3f;
		fTime = 0;
		
		// The arc peaks 200 units above the higher of the start and target points, so the slime
		// always rises before landing.
		if(tempStartPos.y > tempTargetPos.y) {
				fmaxheight = tempStartPos.y + 200f;
		}else{
				fmaxheight = tempTargetPos.y + 200f;
		}
		
		fendheight = tempTargetPos.y - tempStartPos.y;
		
		fheight = fmaxheight - tempStartPos.y;
		// fg is the gravity that reaches the peak in fmaxtime, and fv_y = sqrt(2·fg·fheight)
		// equals fg·fmaxtime, the launch speed that stops exactly at the peak.
		fg = 2 * fheight / (fmaxtime * fmaxtime);
		fv_y = Mathf.Sqrt(2 * fg * fheight);
		
		fa = fg;
		fb = -2 * fv_y;
		// These are the coefficients of fg·t² − 2·fv_y·t + 2·fendheight = 0, which is the time the
		// height change equals fendheight.
		fc = 2 * fendheight;
		
		// The + root is the later crossing, on the way down. Example: start 100 above target, so
		// fheight = 200 and fmaxtime = 0.3; then fg ≈ 4444, fv_y ≈ 1333 and fendtime ≈ 0.667 s.
		fendtime = (-fb + Mathf.Sqrt(fb*fb-4*fa*fc)) / (2 * fa);
		
		// Horizontal speed is constant so that x arrives at the target exactly at fendtime.
		fv_x = -(tempStartPos.x - tempTargetPos.x) / fendtime;

//점프상태로 이동
		ChangeState(BaseUnit.MonState.JUMP);
	}

//특정위치로 배치하기
	public override void SetPosition (int _row, int _col) {
		// Places the monster immediately on the grid with no jump and no state change.
		pos = GetSetPos(_row, _col);
//row를 현재 해당하는 트랙으로 지정
		row = _row;
//스킬 트랙 체크	
		SetTrack(row);	

		trans.localPosition = pos;
//스프라이트의 뎁스를 세팅
		SetSpriteDepth(false);

//트랙에 따른 스케일 조정
		SetTrackScale(pos);	
	}


//비활성화될때 호출
	void InitActive() {
//생성되어있으면
		if(childEffect != null) {
			// Any thrown effect still alive is dismissed and released before the interrupted state
			// continues.
			childEffectScript.Click();
			childEffect = null;
		}
		StopBash();
//공격한 몬스터 초기화
		ClearEnemy();
		helloPlayer = false;
	}

	/// <summary>
	/// IDLE0 plays the attack-idle frames and repeats itself. Update leaves it only when the thrown
	/// effect reports it is ready or cancelled.
	/// </summary>
	public override bool ChangeIdle0 () {
		ChangeStateInit();

		stateStr = "attackidle";
		maxnum = idlenum;

		nextState = BaseUnit.MonState.IDLE0;

		return true;
	}


//이동하기
	public override bool ChangeWalk () {
		ChangeStateInit();

		stateStr = "walk";
		maxnum = walknum;

		// Entering WALK drops any pending attack choice, pending throw effect and attacked-enemy
		// list, so the next contact rolls a fresh attack.
		searchAttackPos = Vector3.zero;
		isSkillHit = true;
		skillUse = false;

//공격한 몬스터 초기화
		ClearEnemy();

		nextAttack = -1;
		nextAttackComplete = false;

		if(childEffect != null) {
			childEffectScript.Click();
			childEffect = null;
		}
				
		nextState = BaseUnit.MonState.WALK;
//현재 트랙으로 스킬 판정
		SetTrack();

//스프라이트의 뎁스를 세팅
		SetSpriteDepth(false);

		return true;
	}

//넉백공격 당하기
	public override bool ChangeKnockBack () {
//특정 상태일 경우는 패스
		if(state == BaseUnit.MonState.AIRBORNE ||
			state == BaseUnit.MonState.WAKE ||
			state == BaseUnit.MonState.KNOCKBACK ||
			state == BaseUnit.MonState.WATERBALL ||
			state == BaseUnit.MonState.STUN ||
			state == BaseUnit.MonState.ICICLE) return false;

		ChangeStateInit();
		// The base knockback runs first. Its animation settings are then replaced with the walk
		// frames, and WAKE follows.
		base.ChangeKnockBack();

		stateStr = "walk";
		maxnum = walknum;
		nextState = BaseUnit.MonState.WAKE;

		InitActive();

		return true;
	}

//점프하기
	public override bool ChangeJump () {
		ChangeStateInit();

		stateStr = "walk";
		maxnum = walknum;

		isSkillHit = false;

		// Set together with egnore_statebad in SetPositionNow for the duration of the jump.
		tempEgnoreAirborn = true;

		nextState = BaseUnit.MonState.JUMP;

		return true;
	}

//공격당하기
	public override void HitSound () {
		AudioManager.Instance.Play(50, false, "voice", 3, -1, false);
	}	
	
	/// <summary>
	/// An ordinary hit plays the hit frames once and then returns to WALK.
	/// </summary>
	public override bool ChangeHit () {
//특정 상태일 경우는 패스
		if(state == BaseUnit.MonState.AIRBORNE ||
			state == BaseUnit.MonState.WAKE ||
			state == BaseUnit.MonState.KNOCKBACK ||
			state == BaseUnit.MonState.WATERBALL ||
			state == BaseUnit.MonState.STUN ||
			state == BaseUnit.MonState.ICICLE) return false;

		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.WALK;

		return true;
	}

//죽기
	public override bool ChangeDead () {
		ChangeStateInit();
		base.ChangeDead();

//스프라이트를 사라지게 하고
		thisSprite.gameObject.SetActive(false);
//충돌체 off
		bodyCollider.enabled = false;

//비활성화될때 호출
		InitActive();

		// Each death adds one to the "slimefire" support hunt count and one to the "slime" main
		// hunt count.
		GameManager.Instance.AddSupportHunt("slimefire", 1);
		GameManager.Instance.AddMainHunt("slime", 1);

		return true;
	}

//기본공격하기
	public override bool ChangeAttack () {
//특정 상태일 경우는 패스
		if(state == BaseUnit.MonState.AIRBORNE ||
			state == BaseUnit.MonState.WAKE ||
			state == BaseUnit.MonState.KNOCKBACK ||
			state == BaseUnit.MonState.WATERBALL ||
			state == BaseUnit.MonState.STUN ||
			state == BaseUnit.MonState.ICICLE) return false;
		ChangeStateInit();

		stateStr = "attack";
		maxnum = attacknum;

		// After the attack frames the slime goes to BREATH. For the fast attack, AnimationLoop
		// overrides this with ATTACK until three shots have fired.
		nextState = BaseUnit.MonState.BREATH;

		if(nextAttack == 1) {
			BashScaleUp();
		}

		return true;
	}

//숨쉬기
	public override bool ChangeBreath () {
		ChangeStateInit();

		stateStr = "breath";
		maxnum = breathnum;

		skillUse = false;
		isSkillHit = true;

		// BREATH loops onto itself, so Update decides when to attack or walk again.
		nextState = BaseUnit.MonState.BREATH;
		
		return true;
	}

	public override bool ChangeAirborne () {
//특정 상태일 경우는 패스
		if(state == BaseUnit.MonState.AIRBORNE ||
			state == BaseUnit.MonState.WAKE ||
			state == BaseUnit.MonState.KNOCKBACK ||
			state == BaseUnit.MonState.WATERBALL ||
			state == BaseUnit.MonState.STUN ||
			state == BaseUnit.MonState.ICICLE) return false;
		ChangeStateInit();

//비활성화될때 호출
		InitActive();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.WALK;

		// Airborne motion runs in a coroutine while the hit frames play.
		StartCoroutine("AirboneMove");

		return true;
	}

	public override bool ChangeStun () {
//특정 상태일 경우는 패스
		if(state == BaseUnit.MonState.AIRBORNE ||
			state == BaseUnit.MonState.WAKE ||
			state == BaseUnit.MonState.KNOCKBACK ||
			state == BaseUnit.MonState.WATERBALL ||
			state == BaseUnit.MonState.STUN ||
			state == BaseUnit.MonState.ICICLE) return false;
		ChangeStateInit();

//비활성화될때 호출
		InitActive();


		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.WAKE;

		return true;
	}

	public override bool ChangeIcicle () {
//특정 상태일 경우는 패스
		if(state == BaseUnit.MonState.AIRBORNE ||
			state == BaseUnit.MonState.WAKE ||
			state == BaseUnit.MonState.KNOCKBACK ||
			state == BaseUnit.MonState.WATERBALL ||
			state == BaseUnit.MonState.STUN ||
			state == BaseUnit.MonState.ICICLE) return false;
		ChangeStateInit();

//비활성화될때 호출
		InitActive();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.WAKE;

		return true;
	}

	public override bool ChangeWaterBall () {
//특정 상태일 경우는 패스
		if(state == BaseUnit.MonState.AIRBORNE ||
			state == BaseUnit.MonState.WAKE ||
			state == BaseUnit.MonState.KNOCKBACK ||
			state == BaseUnit.MonState.WATERBALL ||
			state == BaseUnit.MonState.STUN ||
			state == BaseUnit.MonState.ICICLE) return false;
		ChangeStateInit();

//비활성화될때 호출
		InitActive();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.WAKE;

		return true;
	}

//기상하기
	public override bool ChangeWake () {
//같은 상태로 중복 전환되지 않게 하고 반환
		if(state == BaseUnit.MonState.WAKE)
			return false;
		ChangeStateInit();
		base.ChangeWake();		

		return true;
	}

//이미지 뽑기
	protected override IEnumerator AnimationLoop () {
		while(true) {
			yield return new WaitForSeconds(loopTime);
			num += 1;

//공중에 날아가는 상태일 경우
			if(state == BaseUnit.MonState.AIRBORNE) {
//올라가는 모션까지만
				if(num >= 5 && airboneState == 0) {
					num = 5;
				}
//날아가는 모션까지만(마지막 공중에 멈춰있음)
				if(num >= hitnum && airboneState == 1) {
					num = hitnum;
				}
			}
//넉백은 구르기 전까지만
			if(state == BaseUnit.MonState.KNOCKBACK && num > 5) {
				num = 5;
			}
//기절은 구르기 전까지만
			if(state == BaseUnit.MonState.STUN && num > 5) {
				num = 5;
			}
//빙결은 구르기 전까지만
			if(state == BaseUnit.MonState.ICICLE && num > 5) {
				num = 5;
			}
//물방울은 구르기 전까지만
			if(state == BaseUnit.MonState.WATERBALL && num > 5) {
				num = 5;
			}
//넉백후 기상하는 상태에서는 구르기 전까지만
			if(state == BaseUnit.MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) {
				num = 5;
			}
//체크
			if(num > maxnum) {
//초기화
				num = 0;

//기본공격 범위 초기화
				SetAttackPossibleInit();

//지정된 상태로 변경
				ChangeState(nextState);
			}
//공격 체크
			if(num == attackCheckFrame) {
//공격중일때만
				if(state == BaseUnit.MonState.ATTACK) {
					AudioManager.Instance.Play(49, false, "voice", 3, -1, false);

					// All three attacks spawn the same bullet from an offset of (-2, 82) toward
					// the nearest soldier. Only the power differs: base, "bash", or
					// "fastattack_power".
					switch(nextAttack) {
					case 0:
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
						// ActiveBullet returns -1 when no bullet is available. The attack still
						// ends and clears its state, just without a projectile.
						if(bulletNum != -1) {
							searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, -1, 0);
							// Adding z to y before aiming gives the y the bullet is sent toward.
							searchAttackPos.y += searchAttackPos.z;

							bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
							bulletStraight.Init(elemental, attackType, this, trans.localPosition + new Vector3(-2, 82, 0), searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "slimered_bullet_", 0, 0, false, false, false);
							bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(0), "Burn", 0.3f, 10f);
							bulletStraight.SetCollider(Vector3.zero, new Vector3(42, 42, 1));
							bulletStraight.SetEgnoreGate();
						}
						nextAttack = -1;
						nextAttackComplete = false;
						break;

					case 1:
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
						if(bulletNum != -1) {
							searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, -1, 0);
							searchAttackPos.y += searchAttackPos.z;

							bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
							bulletStraight.Init(elemental, attackType, this, trans.localPosition + new Vector3(-2, 82, 0), searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "slimered_bullet_", 0, 0, false, false, false);
							bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(DataBase.Instance.monSkillData["bash"]), "Burn", 0.3f, 10f);
							bulletStraight.SetCollider(Vector3.zero, new Vector3(42, 42, 1));
							bulletStraight.SetEgnoreGate();
						}
						nextAttack = -1;
						nextAttackComplete = false;
						break;

					case 2:
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
						if(bulletNum != -1) {
							searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, -1, 0);
							searchAttackPos.y += searchAttackPos.z;

							bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
							bulletStraight.Init(elemental, attackType, this, trans.localPosition + new Vector3(-2, 82, 0), searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "slimered_bullet_", 0, 0, false, false, false);
							bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(DataBase.Instance.monSkillData["fastattack_power"]), "Burn", 0.3f, 10f);
							bulletStraight.SetCollider(Vector3.zero, new Vector3(42, 42, 1));
							bulletStraight.SetEgnoreGate();
						}
						// Each fast shot counts up. Shots 1 and 2 chain into another ATTACK, and
						// the third sends the slime to BREATH and clears the pending attack.
						fastattack++;
						if(fastattack < 3) {
							nextState = BaseUnit.MonState.ATTACK;
						}else{
							nextState = BaseUnit.MonState.BREATH;

							nextAttack = -1;
							nextAttackComplete = false;
						}
						break;
					}

//다음 공격 초기화
					attackPossible = false;
					SetAttackPossibleInit();
				}
			}

			thisSprite.SetSprite(stateStr + "_" + num);
			if(bashSpriteLife) bashSprite.SetSprite(stateStr + "_" + num);		
		}
	}


	/// <summary>
	/// BaseUpdate runs first every frame, then the branch for the current state.
	/// </summary>
	void Update () {
		BaseUpdate();
		switch(state) {
			case BaseUnit.MonState.BREATH:
				pos = trans.localPosition;

//공격 범위 지정에 따른 변경
				if(nextAttack == -1) {
					// With no attack chosen: helloPlayer leads to IDLE0, a soldier within
					// attackrange leads to an attack roll, and otherwise the slime walks.
					if(attackPossible) {	
						if(helloPlayer) {
							ChangeState(BaseUnit.MonState.IDLE0);
						}else if(skillUse == false && GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, false) < attackrange) {
							if(attackPossible && GameManager.Instance.tutoMonsterAttack) {
								searchAttackPos = Vector3.forward;
								SelectAttack();
							}
						}else{
							ChangeState(BaseUnit.MonState.WALK);
						}
					}
				}else if(nextAttack == 1) {
					// Skill attacks wait until bashping clears before starting the attack frames.
					if(!bashping) {
						ChangeState(BaseUnit.MonState.ATTACK);
					}
				}else if(nextAttack == 2) {
					if(!bashping) {
						ChangeState(BaseUnit.MonState.ATTACK);
					}
				}else if(nextAttack == 0 && attackPossible) {
					ChangeState(BaseUnit.MonState.ATTACK);
				}
				break;
			case BaseUnit.MonState.WALK:
				pos = trans.localPosition;

//앞에 몬스터가 일정거리 있는지 체크해서 상태 변경
				if(skillUse == false && GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, false) < attackrange) {
//공격
					if(attackPossible && GameManager.Instance.tutoMonsterAttack) {
						searchAttackPos = Vector3.forward;
						SelectAttack();
					}else{
						ChangeState(BaseUnit.MonState.BREATH);
					}
				}
				// Movement is leftward and scales with speed, frame time and both game time
				// multipliers. It runs this frame even if a state change was just requested above.
				pos.x -= Time.deltaTime * speed * GameManager.Instance.tutoMoveTime * GameManager.Instance.gameTimeScale;
//무한모드가 아닐때는 이동 제한
				if(DataBase.Instance.selectstage != "infinity") {
					// Outside the "infinity" stage, x stops at -350.
					if(pos.x < -350f) {
						pos.x = -350f;
					}
				}
//이동
				trans.localPosition = pos;
				break;
			case BaseUnit.MonState.IDLE0:
//생성후 공격 체크
				if(!skillUse && childEffect == null) {
					skillUse = true;
					childEffect = GameManager.Instance.throwMng.Appear();
					childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
					childEffectScript.Init(GetFinalPower(0), trans.localPosition);
				}
//생성되어있으면
				if(childEffect != null) {
//자기가 던짐
					if(skillUse && childEffectScript.isAttackPossible) {
						childEffect = null;
						ChangeState(BaseUnit.MonState.ATTACK);
					}

//자기가 없앰
					if(skillUse && childEffectScript.isCancle) {
						childEffect = null;
//기본공격 초기화
						attackPossible = false;
						SetAttackPossibleInit();
						ChangeState(BaseUnit.MonState.BREATH);
					}					
				}
				break;

			case BaseUnit.MonState.JUMP:
				// The jump may end only after fmaxtime has passed (the peak) and once y is at or
				// below the target, so the launch point is never taken as a landing.
				if(fTime > fmaxtime) {
					if(trans.localPosition.y <= TargetPos.y) {
						pos = trans.localPosition;
						SetTrack();
						SetSpriteDepth(false);						

						egnore_statebad = false;
						ChangeState(BaseUnit.MonState.WALK);

						break;
					}
				}
//스킬 체크는 안되게
				isSkillHit = false;

				fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
				
				pos.x = StartPos.x + (fv_x * fTime); 
				// Position follows x = x0 + vx·t and y = y0 + vy·t − ½·g·t², with the same
				// constants computed in SetPositionNow.
				pos.y = StartPos.y + (fv_y * fTime) - 0.5f * fg * fTime * fTime;
				
				// y is clamped so the descent never sinks below the target track.
				if(pos.y < TargetPos.y) {
					pos.y = TargetPos.y;
				}
				
				trans.localPosition = pos;
				
//스프라이트의 뎁스를 세팅(점프중에는 어떤 몬스터보다 우선 순위로)
				SetSpriteDepth(true);
				break;
		}		
	}


//공격 선택
	void SelectAttack () {
		// The roll happens once per engagement. nextAttackComplete stays true until the attack
		// finishes or WALK clears it.
		if(nextAttackComplete == false) {
			rand = Random.Range(0, 100);
			// Skill attacks are skipped while the NOSKILL buff is active, and the roll falls
			// through to the basic attack.
			if(rand < per_bash && !IsBuff(UnitBuffType.NOSKILL)) {
				nextAttack = 1;
			}else if(rand < per_fastattack && !IsBuff(UnitBuffType.NOSKILL)) {
				fastattack = 0;
				nextAttack = 2;
			}else{
				nextAttack = 0;
			}
			nextAttackComplete = true;

			switch(nextAttack) {
				case 0:
					if(attackPossible){ 
						ChangeState(BaseUnit.MonState.ATTACK);
					}else{
						ChangeState(BaseUnit.MonState.BREATH);
					}
					break;
				case 1:
					// Both skill attacks start a ping with argument 3 and BREATH, and Update
					// starts ATTACK once bashping clears.
					SetSkillPing(3, BaseUnit.MonState.BREATH);
					break;
				case 2:
					SetSkillPing(3, BaseUnit.MonState.BREATH);
					break;
			}
		}
	}	


//스킬 발동
	bool skillUse;

//몬스터 던지기
	GameObject childEffect;
	/// <summary>
	/// Holds the script of the effect that childEffect points to. It is used only while childEffect
	/// is non-null.
	/// </summary>
	Monster_GoblinThrowEffect childEffectScript;

	Bullet_Straight bulletStraight;

	Vector3 dirPos;
	Vector3 searchAttackPos;

//점프 이동
	Vector3 StartPos;
	Vector3 TargetPos;
	float fv_x;
	float fv_y;
	float fg;
	float fendtime;
	float fheight;
	float fendheight;
	/// <summary>
	/// Time to reach the peak. fendtime is when the landing height is reached.
	/// </summary>
	float fmaxtime;
	float fTime;
	Vector3 tempTargetPos;
	Vector3 tempStartPos;
	float fa;
	float fb;
	float fc;

//강공격 비율
	int per_bash;
//기본 공격속도 비율
	int per_fastattack;

//공격속도 체크
	int fastattack;
}
