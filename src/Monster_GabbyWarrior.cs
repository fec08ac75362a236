/*
 * Runs one melee monster as a frame-driven state machine. The AnimationLoop coroutine advances
 * sprite frames, lands the attack and skill hits on a fixed frame, and moves to nextState when a
 * clip ends; Update moves the unit for the JUMP, BREATH and WALK states. Hit rolls against two
 * cumulative percentages. A low roll sets nextchange, which leads to SKILL1; when SKILL1 finishes
 * it spawns a "monster_gabbybig" and calls NowDeathSet. A higher roll sets evade, which makes WALK
 * call SetEvade for a parabolic jump that lands with a bomb bullet. The flags evade, evadeJumping,
 * nextchange and nextAttack are shared by Hit, Update and the coroutine, and Init resets them.
 */
using UnityEngine;
using System.Collections;

public class Monster_GabbyWarrior : BaseMonster {
	/// <summary>
	/// Horizontal speed of the evade jump in units per second; SetEvade resets it to 800 each time
	/// and may lower it so the flight lasts at least 0.5 s.
	/// </summary>
	float jumpSpeed = 800.0f;

	/// <summary>
	/// Makes WALK stop for one IDLE0 clip on reaching its column's x; Init clears it, so the pause
	/// happens once per spawn.
	/// </summary>
	bool idleOnce = false;
	float hitMove = 0.0f;
	/// <summary>
	/// Set only by SetPosition; targetCol fixes the WALK stop point 640 - 55 * col, and targetRow
	/// is the spawn row for the big monster outside "infinity".
	/// </summary>
	int targetCol = 0;
	int targetRow = 0;

	int skillnum;
	bool evade = false;
	int attack0num;
	int attack1num;
	/// <summary>
	/// jumpAni covers the take-off frames; the coroutine flips it to jumpMove at frame 7, and
	/// Update moves the unit only while jumpMove is true.
	/// </summary>
	bool jumpMove = false;
	bool jumpAni = false;
	/// <summary>
	/// Cumulative thresholds out of 100 used by Hit: rolls below per_change trigger the change,
	/// rolls from per_change up to per_evade trigger the evade.
	/// </summary>
	int per_change;
	int per_evade;
	Bullet_Bomb bulletBomb;
	/// <summary>
	/// Guards SetEvade so a pending evade starts only one jump; the jump end and every control
	/// state clear it.
	/// </summary>
	bool evadeJumping = false;
	
	/// <summary>
	/// Jump direction in degrees, from DataBase.GetAngle, used with cos/sin in Update.
	/// </summary>
	float angle;
	
	float evade_fTime;        // 보간 시간
	float evade_fmaxtime;    // 몬스터의 최대 jumpTime의 1/2값
	float evade_fg;       // 중력가속도
	float evade_fheight;  // 최고 높이값
	float evade_fv_y;     // 수직속력
	float evade_fv_x;     // 수평속력	
	float evade_fmaxheight;
	Vector3 evade_startPos;
	Vector3 evade_targetPos;
	/// <summary>
	/// Evade destination chosen in Hit (82.5 units to the left), copied and clamped into
	/// evade_targetPos by SetEvade.
	/// </summary>
	Vector3 evadePos;

	/// <summary>
	/// Set by Hit on a change roll and consumed once by BREATH or WALK, which queue SKILL1 as
	/// nextAttack 2.
	/// </summary>
	bool nextchange = false;

	public override void OnceInit() {
		base.OnceInit ();
		callCheckEnemy = true;
		searchXvalue = 165.0f;
		airType = "short";
		tribeType = UnitTribe.GABBY;
		attackLength = "short";
		monNameStr = "gabbywarrior";
		// Switches every material of this monster's shared sprite collection to the tk2d
		// vertex-colour shader before both sprites take the collection.
		for(int c=0; c<DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length; c++) {
			DataBase.Instance.gameCollect["monster_"+monNameStr].materials[c].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		knockNextState = MonState.WALK;
		
		attackCheckFrame = 7;

		//이동 속도(frame)
		walknum = 14;
		//넉백 속도(frame)
		hitnum = 7;
		skillnum = 13;
		attack0num = 14;
		attack1num = 15;
		//대기 속도(frame)
		idlenum = 18;
		breathnum = 14;
		
		//몬스터 사이즈
		spriteWidth = 74;
		spriteHeight = 130;
		width = 217;      // 전체 사이즈
		height = 204;

		deadPos = new Vector3 (3,61,0);
		// Example: _change 10 and _jumpblitz 15 give per_evade 25, so rolls 0–9 change and rolls
		// 10–24 evade.
		per_change = (int)DataBase.Instance.monHaveList[monNameStr + "_change"];
		per_evade = per_change + (int)DataBase.Instance.monHaveList[monNameStr + "_jumpblitz"];
		gameObject.SetActive (false);
	}
	
	public override void Init() {
		base.Init ();
		
		//대기 속도(sec)
		initloopTime = 0.05f;
		initSkillHit = true;
		jumpMove = false;
		jumpAni = false;
		nextchange = false;
		evade = false;
		evadeJumping = false;
		nextAttack = -1;
		nextAttackComplete = false;
		idleOnce = false;
		AudioManager.Instance.Play (31, false, "voice", 3);
	}
	
	/// <summary>
	/// Ticks every loopTime seconds. Each tick increments num, holds num on a pose frame for locked
	/// states, applies hits on attackCheckFrame, and on passing maxnum wraps to 0 and changes
	/// state.
	/// </summary>
	protected override IEnumerator AnimationLoop() {
		while (true) {			
			yield return new WaitForSeconds(loopTime);
			num ++;
			
			if(state == MonState.AIRBORNE )		
			{			
				// airboneState 0 holds frame 5 and airboneState 1 holds the last hit frame, so the
				// pose stays frozen until that state is left elsewhere.
				if(num >= 5 && airboneState == 0 ){
					num = 5;
				}
				
				if(num >= hitnum && airboneState == 1)
				{
					num = hitnum;
				}	
			}
			
			// Knockback, stun, icicle and waterball all freeze on frame 5 and never reach maxnum,
			// so leaving them depends on another ChangeState call.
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

			if(state == MonState.JUMP) {
				// Frame 7 is take-off: flight starts in Update, and num stays pinned at 7 until
				// landing sets jumpAni again, which lets the clip run on to maxnum.
				if(jumpAni && !jumpMove && num == 7) {
					jumpAni = false;
					jumpMove = true;
				}
				if(!jumpAni && num > 7) {
					num = 7;
				}
			}


			// WAKE waits on frame 5 until moveRootTrans has returned to zero height.
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) {
				num = 5;
			}
			// The plain attack deals no extra power; resetting nextAttack lets BREATH pick a fresh
			// attack next time.
			if(state == MonState.ATTACK && num == attackCheckFrame) {
				AudioManager.Instance.Play (32, false, "voice", 3);
				Attack(0.0f);
				
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			// The blitz adds its skill power and stuns enemyScript for blitz_time when an enemy
			// script is set.
			if(state == MonState.SKILL0 && num == attackCheckFrame) {
				AudioManager.Instance.Play (32, false, "voice", 3);
				Attack(DataBase.Instance.monSkillData["blitz_power"]);
				if(enemyScript != null)
				{
					enemyScript.StunSet( DataBase.Instance.monSkillData["blitz_time"], true, false );
				}
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}


			//모션 끝남
			if(num > maxnum)
			{
				// Example: walk has maxnum 14, so frames 0–14 play and the tick that reaches 15
				// wraps to 0.
				num = 0;
				SetAttackPossibleInit();
				
				// Ending a jump clears both evade flags, so the next hit can trigger a new evade.
				if(state == MonState.JUMP) {
					evade = false;
					evadeJumping = false;
					ChangeState( nextState );
				}
				else if(state == MonState.HIT && !evade) {
					if(enemy == null) {
						ChangeState(MonState.WALK);
					}else{
						ChangeState(MonState.BREATH);
					}
				} else if(state == MonState.SKILL1) {
					// In "infinity" the big monster uses this unit's row and level 30; otherwise
					// it uses targetRow and that monster's level from levelInfo.
					if(DataBase.Instance.selectstage == "infinity") {
						MonsterManager.Instance.CreateMonster("monster_gabbybig", trans.localPosition, row, false, 30);
					} else {
						MonsterManager.Instance.CreateMonster("monster_gabbybig", trans.localPosition, targetRow, false, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_gabbybig"]]);
					}
					NowDeathSet("nowdeath");
					nextAttack = -1;
					nextAttackComplete = false;
					ChangeState(nextState);
				} else {
					ChangeState(nextState);
				}
			}
			
			// Frame sprites are named state_frame, for example "walk_3"; the bash overlay mirrors
			// the same frame while it is alive.
			thisSprite.SetSprite(stateStr + "_" + num);
			if(bashSpriteLife) {
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}
	
	//idle on
	public override bool ChangeIdle0() {

		ChangeStateInit ();
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.WALK;
		
		return true;
	}
	
	//walk
	public override bool ChangeWalk() {

		ChangeStateInit ();
		stateStr = "walk";
		maxnum = walknum;
		nextAttack = -1;
		nextAttackComplete = false;
		nextState = MonState.WALK;
		evadeJumping = false;
		
		return true;
	}

	//넉백
	public override bool ChangeKnockBack() {
		
		// Refused with false while already jumping, airborne, waking or locked by knockback,
		// waterball, stun or icicle, so one effect cannot interrupt another.
		if(state == MonState.JUMP ||
		   state == MonState.AIRBORNE ||
		   state == MonState.WAKE ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.STUN ||
		   state == MonState.ICICLE) {
			return false;
		}
		// ChangeStateInit runs before the base knockback setup, so the base values are not cleared
		// afterwards.
		ChangeStateInit ();
		base.ChangeKnockBack ();
		stateStr = "hit";
		maxnum = hitnum;
		evadeJumping = false;
		nextState = MonState.WAKE;
		
		return true;
	}

	public override void HitSound() {

		AudioManager.Instance.Play (33, false, "voice", 3);
	}
	//hit
	public override bool ChangeHit() {
		if(state == MonState.JUMP ||
		   state == MonState.AIRBORNE ||
		   state == MonState.WAKE ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.STUN ||
		   state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit ();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.BREATH;
		
		return true;
	}
	
	//dead
	public override bool ChangeDead() {

		ChangeStateInit ();

		base.ChangeDead ();
		// Hides the sprite and disables the body collider so the corpse takes no more hits, then
		// counts one support hunt.
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		evadeJumping = false;
		GameManager.Instance.AddSupportHunt ("gabbywarrior", 1);
		return true;
	}

	//attack
	public override bool ChangeAttack() {

		if(state == MonState.JUMP ||
		   state == MonState.AIRBORNE ||
		   state == MonState.WAKE ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.STUN ||
		   state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit ();
		stateStr = "attack0";
		maxnum = attack0num;
		nextState = MonState.BREATH;
		
		return true;
	}

	public override bool ChangeSkill0() {

		ChangeStateInit ();
		stateStr = "attack1";
		maxnum = attack1num;
		// The blitz uses the attack1 clip, and BashScaleUp runs before its frames play.
		BashScaleUp ();
		nextState = MonState.WALK;
		
		return true;
	}

	public override bool ChangeSkill1() {
		
		ChangeStateInit ();
		stateStr = "skill";
		maxnum = skillnum;
		BashScaleUp ();
		nextState = MonState.WALK;
		
		return true;
	}

	public override bool ChangeJump() {

		if(state == MonState.JUMP ||
		   state == MonState.AIRBORNE ||
		   state == MonState.WAKE ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.STUN ||
		   state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit ();
		// The jump reuses the walk frames at a 0.03 s tick; tempEgnoreAirborn is set for the whole
		// jump.
		stateStr = "walk";
		maxnum = walknum;
		isSkillHit = false;
		tempEgnoreAirborn = true;

		loopTime = 0.03f;

		jumpMove = false;
		jumpAni = true;
		nextState = MonState.WALK;
		
		return true;
	}

	//breath
	public override bool ChangeBreath() {
		
		ChangeStateInit ();
		stateStr = "breath";
		maxnum = breathnum;
		nextState = MonState.BREATH;
		
		return true;
	}

	//airborne
	public override bool ChangeAirborne() {
		
		if(state == MonState.JUMP ||
		   state == MonState.AIRBORNE ||
		   state == MonState.WAKE ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.STUN ||
		   state == MonState.ICICLE) {
			return false;
		}

		ChangeStateInit ();
		stateStr = "hit";
		maxnum = hitnum;
		evadeJumping = false;
		nextState = MonState.WALK;
		// Starts the AirboneMove coroutine by name.
		StartCoroutine("AirboneMove");
		
		return true;
	}
	public override bool ChangeStun() {
		
		if(state == MonState.JUMP ||
		   state == MonState.AIRBORNE ||
		   state == MonState.WAKE ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.STUN ||
		   state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit ();
		stateStr = "hit";
		maxnum = hitnum;
		evadeJumping = false;
		nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeIcicle() {
		
		if(state == MonState.JUMP ||
		   state == MonState.AIRBORNE ||
		   state == MonState.WAKE ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.STUN ||
		   state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit ();
		stateStr = "hit";
		maxnum = hitnum;
		evadeJumping = false;
		nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeWaterBall() {
		
		if(state == MonState.JUMP ||
		   state == MonState.AIRBORNE ||
		   state == MonState.WAKE ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.STUN ||
		   state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit ();
		stateStr = "hit";
		maxnum = hitnum;
		evadeJumping = false;
		nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeWake() {
		// Returns false when already waking so base.ChangeWake does not run twice.
		if(state == MonState.WAKE) {
			return false;
		}
		ChangeStateInit ();
		base.ChangeWake ();
		
		evadeJumping = false;
		return true;
	}

	void Update() {
		// Shared per-frame base logic runs before this unit's state handling.
		BaseUpdate ();

		switch (state) {
		case MonState.JUMP:
			// Landing is tested only after the peak time has passed and the height offset is back
			// to zero or below.
			if(evade_fTime > evade_fmaxtime) {
				if(moveRootTrans.localPosition.y <= 0) {
					if(jumpMove) {
						// Snaps to the clamped target, resets height, re-picks the track and fires
						// a "boom" bullet; bulletNum -1 means none was free and the blast is
						// skipped.
						trans.localPosition = evade_targetPos;
						moveRootTrans.localPosition = Vector3.zero;
						SetTrack ();
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
						if(bulletNum != -1) {
							bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
							// The blast's y is the AI track centre in "infinity", otherwise this
							// track's soldier line.
							if(DataBase.Instance.selectstage == "infinity") {
								bulletBomb.Init(elemental, attackType, this, new Vector3(trans.localPosition.x, GameManager.Instance.aiTrackCenter, 0.0f), Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0.0f, true, false);
							} else {
								bulletBomb.Init(elemental, attackType, this, new Vector3(trans.localPosition.x, GameManager.Instance.solidierTrackY[track], 0.0f), Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0.0f, true, false);
							}
							bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(DataBase.Instance.monSkillData["jumpblitz"]), "Airborne", 0.0f, 0.0f);
							bulletBomb.SetOpenCollider();
							// The blast hits with a 110 x 70 box and ignores gates.
							bulletBomb.SetCollider(new Vector3(0, 0, 0), new Vector3(110, 70, 1));
							bulletBomb.SetEgnoreGate();
						}
						nextAttack = -1;
						nextAttackComplete = false;
					}
					// Landing stops movement and re-enables jumpAni, so the coroutine plays the
					// remaining frames and then ends the jump.
					jumpMove = false;
					jumpAni = true;
					
					break;
				}
			}

			if(jumpMove) {
				isSkillHit = false;
				
				evade_fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
				pos = trans.localPosition;
				// 3.14 approximates pi to convert degrees. Example: angle 180 at 800 speed with a
				// 0.02 s frame moves x by about -16.
				pos.x = (Mathf.Cos (angle / 180f * 3.14f) * jumpSpeed) * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.x;
				pos.y = (Mathf.Sin (angle / 180f * 3.14f) * jumpSpeed) * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.y;
				trans.localPosition = pos;

				SetTrackScale(pos);
				
				//각도의 방향성으로 보낼 경우 직선 운동이 되버려 x,y 좌표를 따로 변화시킴.
				pos = moveRootTrans.localPosition;
				// Height is v*t - g*t²/2, which peaks at evade_fmaxtime with height evade_fheight
				// and returns to zero at twice that time.
				pos.y = evade_fv_y * evade_fTime - 0.5f * evade_fg * evade_fTime * evade_fTime;
				moveRootTrans.localPosition = pos;
				
				SetSpriteDepth ();
			}
			break;
		case MonState.BREATH:
			// A queued change wins over everything else and schedules SKILL1 through SetSkillPing.
			if(nextchange) {
				nextchange = false;
				nextAttack = 2;
				nextAttackComplete = false;
				isSkillHit = false;
				SetSkillPing(3, MonState.NONE);
			} else {
				// A pending evade is dropped if the player is adjacent; otherwise WALK is entered
				// so SetEvade can start the jump.
				if(evade) {
					if(helloPlayer) {
						evade = false;
					} else {
						ChangeState (MonState.WALK);
						break;
					}
				}
				// nextAttack -1 means nothing chosen, 0 plain attack, 1 blitz, 2 change; 1 and 2
				// wait until bashping clears.
				if(nextAttack == -1) {
					if(attackPossible) {
						if(helloPlayer) {
							ChangeState (MonState.ATTACK);
						} else if(enemy == null) {
							nextState = MonState.WALK;
						} else {
							SelectAttack ();
						}
					} else if(enemy == null && !helloPlayer) {
						ChangeState (MonState.WALK);
					}
				} else if(nextAttack == 1) {
					if(!bashping) {
						ChangeState (MonState.SKILL0);
					}
				} else if(nextAttack == 2) {
					if(!bashping) {
						ChangeState (MonState.SKILL1);
					}
				} else if(nextAttack == 0) {
					if(attackPossible) {
						ChangeState (MonState.ATTACK);
					}
				}
			}
			break;
		case MonState.WALK:
			// While evading, WALK starts the jump once and otherwise does nothing.
			if(evade) {
				if(!evadeJumping) {
					SetEvade();
				}
			} else if(enemy || helloPlayer) {
				ChangeState (MonState.BREATH);
			} else if(nextchange) {
				nextchange = false;
				nextAttack = 2;
				nextAttackComplete = false;
				isSkillHit = false;
				SetSkillPing(3, MonState.BREATH);
			} else {
				pos = trans.localPosition;
				// Example: targetCol 2 gives a stop at x 530, where one idle clip plays before
				// walking on.
				if(pos.x <= 640 - 55 * targetCol && !idleOnce) {
					idleOnce = true;
					ChangeState(MonState.IDLE0);
				} else {
					pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
					// Outside "infinity" the walk is clamped at x -350.
					if(DataBase.Instance.selectstage != "infinity" && pos.x < -350) {
						pos.x = -350;
					}
					trans.localPosition = pos;
				}
			}
			break;
		}
	}

	public override void SetPositionNow(int _row, int _col) {
		// Places the unit at once at its column and row, then starts the spawn effect and hit
		// animation and heads to BREATH.
		pos.x = 640 - 55 * _col;
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		trans.localPosition = pos;
		
		SetSpriteDepth (false);
		SetTrack (row);	

		isSkillHit = false;
		nextState = MonState.BREATH;
		SetEffect("dead", 0.0f);
		StartCoroutine ("HitAnimation");
		SetTrackScale(pos);
	}

	public override void SetPosition(int _row, int _col) {
		pos = GetSetPos (_row, _col);
		
		row = _row;
		SetTrack (row);
		targetCol = _col;
		targetRow = _row;
		trans.localPosition = pos;
		SetSpriteDepth (false);
		// Track scale is skipped while airborne, and targetCol/targetRow are recorded for WALK and
		// SKILL1.
		if(state != MonState.AIRBORNE) {
			SetTrackScale(pos);
		}
	}

	/// <summary>
	/// Rolls once per decision; nextAttackComplete stops re-rolling until an attack resets it, and
	/// helloPlayer is cleared on every call.
	/// </summary>
	void SelectAttack() {
		if(!nextAttackComplete) {
			rand = Random.Range(0, 100);
			// Example: _blitz 20 means rolls 0–19 choose the blitz unless the NOSKILL buff is on.
			if(rand < DataBase.Instance.monHaveList[monNameStr + "_blitz"] && !IsBuff(UnitBuffType.NOSKILL)) {
				nextAttack = 1;
			} else {
				nextAttack = 0;
			}
			
			nextAttackComplete = true;
			switch(nextAttack) {
			case 0:
				if(attackPossible) {
					ChangeState (MonState.ATTACK);
				} else {
					ChangeState (MonState.BREATH);
				}
				break;
			case 1:
				// The blitz is queued through SetSkillPing; BREATH starts SKILL0 once bashping
				// clears.
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		} else {
			ChangeState (MonState.BREATH);
		}
		helloPlayer = false;
	}

	protected override void CheckAttack() {
		SelectAttack ();
	}

	/// <summary>
	/// Sets up the evade flight: clamps the target, picks the direction and duration, then solves
	/// gravity and launch speed for the arc.
	/// </summary>
	void SetEvade() {
		if(evadeJumping) {
			return;
		}

		jumpSpeed = 800;
		evadeJumping = true;
		evade_startPos = trans.localPosition;
		evade_targetPos = evadePos;
		// The landing x is kept between -295 and 60 units short of the gate for this row's group
		// (row / 3).
		if(evade_targetPos.x < -295) {
			evade_targetPos.x = -295;
		} else if(evade_targetPos.x > GameManager.Instance.gateXpos[row / 3] - 60) {
			evade_targetPos.x = GameManager.Instance.gateXpos[row / 3] - 60;
		}
		
		isSkillHit = false;
		angle = DataBase.Instance.GetAngle (evade_startPos, evade_targetPos);
		//이동 거리
		tempf = Vector3.Distance (evade_startPos, evade_targetPos);
		//최소 시간 0.5
		tempf = tempf / jumpSpeed;
		// Example: 82.5 / 800 ≈ 0.10 s is below 0.5, so the time becomes 0.5 s and jumpSpeed
		// becomes 165; the peak comes at 0.25 s.
		if(tempf <= 0.5f) {
			tempf = 0.5f;
			jumpSpeed = Vector3.Distance(evade_startPos, evade_targetPos) / tempf;
		}
		
		evade_fTime = 0.0f;
		evade_fmaxtime = tempf/2.0f;
		
		// Both points are shifted by the same origin, so the height difference below is unchanged.
		Vector3 origin = new Vector3 (640, -360, 0);
		Vector3 tempTargetpos = evade_targetPos + origin;
		Vector3 tempStartPos = evade_startPos + origin;
		
		if(tempStartPos.y > tempTargetpos.y) {
			evade_fmaxheight = (tempStartPos.y - tempTargetpos.y) * 1.5f;
		} else {
			evade_fmaxheight = (tempTargetpos.y - tempStartPos.y) * 1.5f;
		}
		
		// Example: with equal y the height is 200; g = 2 * 200 / 0.0625 = 6400 and v = sqrt(2 *
		// 6400 * 200) = 1600, giving 200 at 0.25 s and 0 at 0.5 s.
		if(evade_fmaxheight < 200) {
			evade_fmaxheight = 200;
		}
		
		evade_fheight = evade_fmaxheight;
		evade_fg = 2.0f * evade_fheight / ( evade_fmaxtime * evade_fmaxtime );
		evade_fv_y = Mathf.Sqrt( 2.0f * evade_fg * evade_fheight );
		
		ChangeState (MonState.JUMP);
	}
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true) {
		rand = Random.Range (0, 100);
		// One roll serves both outcomes; neither happens under the NOSKILL buff.
		if(rand < per_change && !IsBuff(UnitBuffType.NOSKILL)) {
			if(!nextchange) {
				nextchange = true;
			}
		} else if(rand < per_evade && !IsBuff(UnitBuffType.NOSKILL) && (DataBase.Instance.selectstage != "infinity" && (state != MonState.JUMP &&
		                                                                                                              state != MonState.AIRBORNE &&
		                                                                                                              state != MonState.WAKE &&
		                                                                                                              state != MonState.KNOCKBACK &&
		                                                                                                              state != MonState.WATERBALL &&
		                                                                                                              state != MonState.STUN &&
		                                                                                                              state != MonState.ICICLE))) {
			if(!evade) {
				// The evade destination is 82.5 units left of the current spot, with z forced to
				// zero.
				evadePos = trans.localPosition + Vector3.left * 82.5f;
				evadePos.z = 0;
				
				evade = true;
				evadeJumping = false;
			}
		}

		// Damage is always passed on to the base, whatever the roll.
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}
}
