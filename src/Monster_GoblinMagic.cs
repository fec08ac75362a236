/*
 * A goblin spellcaster enemy walks left along its track until a soldier is within attack range. It
 * then rolls one of three attacks: a thrown effect followed by a plain fireball, a strengthened
 * fireball, or a meteor. Update makes the per-state decisions: the walk and target search, the
 * wait on the thrown effect, and the wait for the skill warning to end. The AnimationLoop
 * coroutine advances one frame per loopTime, fires bullets on fixed frames and switches to
 * nextState when an animation ends. The fields nextAttack and nextAttackComplete carry the rolled
 * attack through these state changes, and interrupting states call InitActive to drop pending
 * effects.
 */
using UnityEngine;
using System.Collections;
public class Monster_GoblinMagic : BaseMonster {
	/// <summary>
	/// Thrown effect taken from throwMng while in IDLE0; non-null only while the monster waits on
	/// it, and cleared when it becomes ready, cancels, or InitActive runs.
	/// </summary>
	GameObject childEffect;
	Monster_GoblinThrowEffect childEffectScript;
	/// <summary>
	/// Spawn grid cell; SetPositionNow tweens toward x = 640 - targetCol*55 on the track height of
	/// targetRow.
	/// </summary>
	int targetRow;
	int targetCol;
	TweenPosition tweenPos;
	/// <summary>
	/// In WALK this holds the nearest soldier position; an ATTACK frame overwrites it with the
	/// muzzle position, and the meteor uses it as both start and end point.
	/// </summary>
	Vector3 searchAttackPos;
	int attackidlenum;
	float targetX;
	float targetY;
	/// <summary>
	/// Cumulative roll thresholds out of 100: with strengthcast 20 and meteo 15, per_bash is 20 and
	/// per_meteo is 35, so rolls 0-19 choose 1, 20-34 choose 2 and 35-99 choose 0.
	/// </summary>
	int per_bash;
	int per_meteo;
	/// <summary>
	/// Whether the current meteor applies Burn, rolled again for each meteor.
	/// </summary>
	bool meteoburn;
	Bullet_Straight bulletStraight;
	Bullet_Meteo bulletMeteo;

	public Monster_GoblinMagic() : base() {
	}
	//이미지 인터페이스변수 초기화
	public override void OnceInit() {
		base.OnceInit();
		/////////////////////기본 설정/////////////////////
		callCheckEnemy = false;
		airType = "short";
		tribeType = UnitTribe.GOBLIN;
		attackLength = "long";
		monNameStr = "goblinmagic";
		// Every material of the collection is switched to the tk2d vertex-color blend shader
		// before the collection is given to both sprites.
		for(int i = 0; i < DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length; i++) {
			DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];

		knockNextState = MonState.WALK;
		attackCheckFrame = 8;
		//스프라이트 프레임결정
		walknum = 15;
		hitnum = 9;
		attacknum = 20;
		idlenum = 25;
		attackidlenum = 14;
		breathnum = 29;
		spriteWidth = 100;
		spriteHeight = 128;

		tweenPos = this.GetComponent<TweenPosition>();

		////////////////////몹 파라미터//////////////////////
		//크기 설정
		width = 156;
		height = 166;

		////////////////////스킬 설정/////////////////////
		per_bash = (int)DataBase.Instance.monHaveList[monNameStr+"_strengthcast"];
		// Adds the meteo chance onto per_bash so the two skills share one 0-99 roll in
		// SelectAttackType.
		per_meteo = per_bash + (int)DataBase.Instance.monHaveList[monNameStr+"_meteo"];
		//사망시 이팩트 위치조정
		deadPos = new Vector3(3f, 63f,0f);
		// The object stays inactive until it is spawned.
		gameObject.SetActive(false);
	}
	//변수 초기화
	public override void Init() {
		base.Init();
		initloopTime = 0.05f;//일정간격으로 애니메이션실행(현재0.05초마다 동작)		
		initSkillHit = false;
		state = MonState.WALK;
		isSkillHit = true;
		childEffect = null;
		// -1 means no attack is chosen; SelectAttackType will roll on the next range check.
		nextAttack = -1;
		nextAttackComplete = false;

		AudioManager.Instance.Play((int)AudioManager._soundEffect.monster_idle2, false,
		                           "voice", 3, -1, false, 0f);
	}
	//소환시 트윈이 필요없는 경우(현재 홀만 존재)
	public override void SetPositionNow(int _row, int _col) {
		//출현 위치 지정
		pos = Vector3.zero;
		// Column spacing is 55 units from x = 640, so column 2 gives x = 530.
		pos.x = 640-(_col*55);//가로배치 조정 필요
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		targetRow = _row;
		targetCol = _col;
		SetTrack(row);
		
		// Rotation is reset to zero with no duration, so the sprite is upright at once.
		moveRot.ResetToBeginning();
		moveRot.from = new Vector3(0f, 0f, 0f);
		moveRot.to = new Vector3(0f, 0f, 0f);
		moveRot.duration = 0f;
		moveRot.PlayForward();

		trans.localPosition = pos;
		SetSpriteDepth(false, -1);
		
		// pos was just set to this same target, so the distance is 0 and tempf is clamped up to
		// 0.3 s; the tween then holds the monster in place.
		tempf = Vector3.Distance(trans.localPosition, new Vector3(640-(55*targetCol), GameManager.Instance.monTrackY[targetRow], 0f));
		tempf = tempf / speed;
		if(tempf < 0.3f) {
			tempf = 0.3f;
		}
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = new Vector3(640-(targetCol*55), GameManager.Instance.monTrackY[targetRow], 0f);
		tweenPos.duration = tempf;
		tweenPos.PlayForward();
		
		stateStr = "walk";
		maxnum = walknum;
		thisSprite.gameObject.SetActive(true);

		SetTrackScale(pos);
	}
	//소환시 트윈이 필요없는 경우(현재 홀만 존재)
	public override void SetPosition(int _row, int _col) {
		//출현 위치 지정
		pos = GetSetPos(_row, _col);
		row = _row;
		targetRow = _row;
		targetCol = _col;
		SetTrack(row);
		
		moveRot.ResetToBeginning();
		moveRot.from = new Vector3(0f, 0f, 0f);
		moveRot.to = new Vector3(0f, 0f, 0f);
		moveRot.duration = 0f;
		moveRot.PlayForward();

		trans.localPosition = pos;
		SetSpriteDepth(false, -1);

		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		// from and to are equal, so the tween only pins the position; the duration reuses whatever
		// tempf holds.
		tweenPos.duration = tempf;
		tweenPos.PlayForward();

		loopTime = 0.05f;
		stateStr = "walk";
		maxnum = walknum;
		thisSprite.gameObject.SetActive(true);

		SetTrackScale(pos);
	}
	//기존의 사용하던 스킬등을 초기화
	void InitActive() {
		// Click is called on the pending thrown effect before the reference is dropped, so the
		// effect is not left waiting on this monster.
		if(childEffect != null) {
			childEffectScript.Click();
			childEffect = null;
		}
		//강제 이동했을경우 원복하는 변수
		pos = trans.localPosition;
		tweenPos.enabled = false;

		StopBash();
		ClearEnemy();
		helloPlayer = false;
	}
	/////////////////////////////상태전환/////////////////////////////
	//기본대기 모션 전환
	public override bool ChangeIdle0() {
		// IDLE0 plays the "attackidle" frames while Update waits for the thrown effect.
		ChangeStateInit();
		stateStr = "attackidle";
		maxnum = attackidlenum;
		nextState = MonState.IDLE0;
		return true;
	}
	//공격대기 모션 전환
	public override bool ChangeIdle1() {
		ChangeStateInit();
		stateStr = "idle";
		maxnum = idlenum;
		// pos is set 200 units left of the current position; the transform itself is not moved
		// here.
		pos = trans.localPosition + (Vector3.left * 200f);
		// The meteor choice shows the bash scale-up before casting.
		if(nextAttack == 2) {
			BashScaleUp();
		}
		nextAttackComplete = false;
		nextState = MonState.IDLE1;
		return true;
	}
	//정지 모션 전환
	public override bool ChangeBreath() {
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		nextState = MonState.BREATH;
		return true;
	}
	//이동 모션 전환
	public override bool ChangeWalk() {
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		// Clearing the choice and nextAttackComplete makes the next in-range check roll a fresh
		// attack.
		isSkillHit = true;
		nextAttack = -1;
		nextAttackComplete = false;
		nextState = MonState.WALK;
		return true;
	}
	//넉백 모션 전환
	public override bool ChangeKnockBack() {
		// A monster already in a disabling state refuses the change and returns false; the same
		// guard is repeated in the other reaction states.
		if(state==MonState.AIRBORNE||state == MonState.WAKE||state == MonState.KNOCKBACK||state == MonState.WATERBALL||state == MonState.STUN||state == MonState.ICICLE) {
			return false;
		}else {	
			ChangeStateInit();
			base.ChangeKnockBack();
			// Knockback reuses the walk frames, and AnimationLoop holds them at frame 5.
			stateStr = "walk";
			maxnum = walknum;
			nextState = MonState.WAKE;
			// Runs after base.ChangeKnockBack so the pending effect, bash and enemy link are
			// dropped for the knockback.
			InitActive();
		}
		return true;
	}
	//피격 모션 전환
	public override void HitSound() {
		AudioManager.Instance.Play((int)AudioManager._soundEffect.monster_hit2, false,
		                           "voice", 3, -1, false, 0f);
	}
	public override bool ChangeHit() {
		if(state==MonState.AIRBORNE||state == MonState.WAKE||state == MonState.KNOCKBACK||state == MonState.WATERBALL||state == MonState.STUN||state == MonState.ICICLE) {
			return false;
		}else {	
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			// Stops the spawn tween so the hit plays in place.
			tweenPos.enabled = false;
			nextState = MonState.WALK;
		}
		return true;
	}
	//사망 모션 전환
	public override bool ChangeDead() {
		ChangeStateInit();
		base.ChangeDead();
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		InitActive();
		// Records the kill for hunt support under this monster's name.
		GameManager.Instance.AddSupportHunt("goblinmagic", 1);
		return true;
	}
	//공격 모션 전환
	public override bool ChangeAttack() {
		if(state==MonState.AIRBORNE||state == MonState.WAKE||state == MonState.KNOCKBACK||state == MonState.WATERBALL||state == MonState.STUN||state == MonState.ICICLE) {
			return false;
		}else {	
			ChangeStateInit();
			stateStr = "attack";
			maxnum = attacknum;	
			// Only the strengthened cast (1) shows the bash scale-up; the plain fireball (0) does
			// not.
			if(nextAttack == 1) {
				BashScaleUp();
			}
			nextAttackComplete = false;
			// After the attack animation the monster returns to WALK, which resets the attack
			// choice.
			nextState = MonState.WALK;
		}
		return true;
	}
	//에어본 모션 전환
	public override bool ChangeAirborne() {
		if(state==MonState.AIRBORNE||state == MonState.WAKE||state == MonState.KNOCKBACK||state == MonState.WATERBALL||state == MonState.STUN||state == MonState.ICICLE) {
			return false;
		}else {	
			ChangeStateInit();
			InitActive();
			stateStr = "hit";
			maxnum = hitnum;
			nextState = MonState.WALK;
			// The airborne motion runs as a separate coroutine started by name.
			StartCoroutine("AirboneMove");
		}
		return true;
	}
	//스턴 모션 전환
	public override bool ChangeStun() {
		if(state==MonState.AIRBORNE||state == MonState.WAKE||state == MonState.KNOCKBACK||state == MonState.WATERBALL||state == MonState.STUN||state == MonState.ICICLE) {
			return false;
		}else {	
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			nextState = MonState.WAKE;
			InitActive();
		}
		return true;
	}
	//얼음 모션 전환
	public override bool ChangeIcicle() {
		if(state==MonState.AIRBORNE||state == MonState.WAKE||state == MonState.KNOCKBACK||state == MonState.WATERBALL||state == MonState.STUN||state == MonState.ICICLE) {
			return false;
		}else {	
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			nextState = MonState.WAKE;
			InitActive();
		}
		return true;
	}
	//수포탄 모션 전환
	public override bool ChangeWaterBall() {
		//수포탄
		if(state==MonState.AIRBORNE||state == MonState.WAKE||state == MonState.KNOCKBACK||state == MonState.WATERBALL||state == MonState.STUN||state == MonState.ICICLE) {
			return false;
		}else {	
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			nextState = MonState.WAKE;
			InitActive();
		}
		return true;
	}
	//기상 모션 전환
	public override bool ChangeWake() {
		// Only a repeated wake is refused; any other state may enter WAKE.
		if(state == MonState.WAKE) {
			return false;
		}else {	
			ChangeStateInit();
			base.ChangeWake();
		}
		return true;
	}
	//애니메이션(루핑)
	protected override IEnumerator AnimationLoop() {
		while(true) {
			// The delay is read on each pass, so changing loopTime changes animation speed at
			// once.
			yield return new WaitForSeconds(loopTime);
			num ++;

			////////////////////상태별 루핑제외(넉백, 대기)//////////////////////
			//넉다운일경우 마지막 사망 이미지에서 루핑 제외하고 사망처리
			if(state==MonState.AIRBORNE) {
				// Phase 0 of the airborne holds at frame 5 and phase 1 holds at the last hit
				// frame, so the loop does not wrap while airborne.
				if(num>=5 && airboneState == 0) {
					num = 5;
				}
				if(num>=hitnum && airboneState == 1) {
					num = hitnum;
				}
			}
			//넉백 마지막 사망 이미지에서 루핑 제외하고 사망처리
			if(state==MonState.KNOCKBACK) {
				if(num > 5) {
					num = 5;
				}
			}
			//스턴 마지막 사망 이미지에서 루핑 제외하고 사망처리
			if(state == MonState.STUN) {
				if(num > 5) {
					num = 5;
				}
			}
			//냉기 마지막 사망 이미지에서 루핑 제외하고 사망처리
			if(state == MonState.ICICLE) {
				if(num > 5) {
					num = 5;
				}
			}
			//수포탄 마지막 사망 이미지에서 루핑 제외하고 사망처리
			if(state == MonState.WATERBALL) {
				if(num > 5) {
					num = 5;
				}
			}
			//몹이 기상중일때 마지막 이미지에서 루핑 제외하고 기상처리 그레이치킨은 예외
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) {
				num = 5;
			}
			//몹이 수포스킬 개별 변경 사용
			if(state == MonState.IDLE1 && nextAttack == 2) {
				if(num > 17) {
					num = 8;
				}
				if(num == 8) {
					AudioManager.Instance.Play((int)AudioManager._soundEffect.monster_attack2, false,
					                           "voice", 3, -1, false, 0f);
					// ActiveBullet returns -1 when no bullet is free; the meteor is skipped, but
					// the state is still reset below.
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("meteo");
					if(bulletNum != -1) {
						// Burn applies when a 0-99 roll is below meteo_burnpercent, so a value of
						// 30 gives a 30% chance.
						rand = Random.Range(0, 100);
						if(rand < DataBase.Instance.monSkillData["meteo_burnpercent"]) {
							meteoburn = true;
						}else {
							meteoburn = false;
						}
						bulletMeteo = GameManager.Instance.bulletMng.GetBulletMeteo(bulletNum);
						bulletMeteo.Init(elemental, attackType,
						                 this, searchAttackPos, searchAttackPos,
						                 GameManager.Instance.GetAtlas("common_effect"), "meteo_", 11, 0.05f, true, false, false);
						bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_meteo_", 12, 0.05f, 2, true);
						bulletMeteo.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "boom_effect_", 5, 0.1f, -1, false);
						bulletMeteo.SetBoomPos(Vector3.up * 35f);
						bulletMeteo.SetMeteo("meteo", 0);
						bulletMeteo.SetTargetInfo(bulletNum, "Monster", "NotMonster",
						                          true, GetFinalPower(DataBase.Instance.monSkillData["meteo_power"]),
						                          (meteoburn)?"Burn":string.Empty, DataBase.Instance.monSkillData["burn_power"], DataBase.Instance.monSkillData["burn_time"]);
						bulletMeteo.SetCollider(new Vector3(0f, 3f, 0f), new Vector3(150f, 78f, 1f));
						bulletMeteo.SetEgnoreGate();
					}
					// Hides the skill warning marker once the meteor is cast.
					GameManager.Instance.skillRoundObj.SetActive(false);
					nextAttack = -1;
					attackPossible = false;
					SetAttackPossibleInit();
					nextState = MonState.WALK;
				}
			}




			////////////////////기본 상태////////////////////
			//애니메이션 갱신 마지막 이미지라면 처음으로 돌아가기
			if(num > maxnum) {
				num = 0;
				//공격 마무리후 다음 상태전환+++++++++UPDATE CHANGE
				SetAttackPossibleInit();
				ChangeState(nextState, false);
			}

			////////////////////공격 버튼 생성////////////////////
			//공격 체크 프레임일경우※공격가능 스프라이트가 적을경우 오류발생하므로 주의
			if(num == attackCheckFrame && state == MonState.ATTACK) {
				AudioManager.Instance.Play((int)AudioManager._soundEffect.monster_attack2, false,
				                           "voice", 3, -1, false, 0f);
				bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
				if(bulletNum != -1) {
					bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
					// Muzzle point is 60 left and 39 up from the monster, in the parent's space.
					searchAttackPos = trans.localPosition + trans.parent.localPosition + new Vector3(-60f, 39f, 0f);
					bulletStraight.SetTargetTrack(track);
					switch(nextAttack) {
					// Plain fireball thrown after the effect: base power, shrunk to 0.6 scale.
					case 0:
						bulletStraight.Init(elemental, attackType,
						                    this, searchAttackPos, searchAttackPos+(Vector3.left * 50f),
						                    GameManager.Instance.GetAtlas("common_effect"), "fireball_", 9, 0.05f, false, false, false);
						bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster",
						                             false, GetFinalPower(0f),
						                             string.Empty, 0f, 0f);
						bulletStraight.SetTurn(string.Empty, 180f);
						bulletStraight.SetScale(0.6f);
						bulletStraight.SetCollider(new Vector3(15f, 0f, 0f), new Vector3(65f, 32f, 1f));
						break;
					// Strengthened cast: strengthcast power, collider shifted 40 left, and it
					// ignores the gate.
					case 1:
						bulletStraight.Init(elemental, attackType,
						                    this, searchAttackPos, searchAttackPos+(Vector3.left * 50f),
						                    GameManager.Instance.GetAtlas("common_effect"), "fireball_", 9, 0.05f, false, false, false);
						bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster",
						                             false, GetFinalPower(DataBase.Instance.monSkillData["strengthcast"]),
						                             string.Empty, 0f, 0f);
						bulletStraight.SetTurn(string.Empty, 180f);
						bulletStraight.SetCollider(new Vector3(-40f, 0f, 0f), new Vector3(65f, 32f, 1f));
						bulletStraight.SetEgnoreGate();
						break;
					}
					// The choice is cleared only when a bullet was obtained; attack permission is
					// reset either way.
					nextAttack = -1;
				}
				attackPossible = false;
				SetAttackPossibleInit();
			}

			// Frame names follow "state_frame", for example "attack_8".
			thisSprite.SetSprite(stateStr+"_"+num);
			//죽었을경우 넉백이미지 붙여있는상태
			if(bashSpriteLife) {
				bashSprite.SetSprite(stateStr+"_"+num);
			}
		}
	}
	/////////////////////////////상태별 루틴////////////////////////////
	//상태별 처리(상황 체크등)
	void Update() {
		BaseUpdate();
		switch(state) {
		//마법공격 오픈
		case MonState.BREATH:
			if(nextAttack == 1) {
				if(!bashping) {
					ChangeState(MonState.ATTACK, false);
				}
			}else if(nextAttack == 2) {
				if(!bashping) {
					ChangeState(MonState.IDLE1, false);
				}
			}
			break;
			//이동중
		case MonState.WALK:
			//이동
			pos = trans.localPosition;
			// Looks for the nearest soldier on this track within attackrange; the 2D distance
			// check then decides whether to attack or keep walking.
			searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, track, (float)attackrange);
			if(Vector2.Distance(searchAttackPos, trans.localPosition) < attackrange) {
				SelectAttackType();
			}else {
				// Moves left by speed times frame time and game time scale; outside the infinity
				// stage x is clamped at -350.
				pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
				if(DataBase.Instance.selectstage != "infinity" && pos.x < -350f) {
					pos.x = -350f;
				}
				trans.localPosition = pos;
				SetTrackScale(pos);
			}
			break;
			//대기중 스킬이펙트 오픈
		case MonState.IDLE0:
			// The thrown effect is created only once attack permission is granted, offset 20 left
			// and 30 up.
			if(childEffect == null) {
				if(attackPossible) {
					childEffect = GameManager.Instance.throwMng.Appear();
					childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
					childEffectScript.Init(GetFinalPower(0f), trans.localPosition + new Vector3(-20f, 30f, 0f));
				}
			}
			if(childEffect != null) {
				// When the effect reports ready, ATTACK fires the plain fireball on its check
				// frame.
				if(childEffectScript.isAttackPossible) { 
					childEffect = null;
					ChangeState(MonState.ATTACK, false);
				}

				// A cancelled effect sends the monster back to walking with attack permission
				// reset.
				if(childEffectScript.isCancle) {
					//이펙트 자율 소멸 이므로 따로 제거 안함
					childEffect = null;
					attackPossible = false;
					SetAttackPossibleInit();
					ChangeState(MonState.WALK, false);
				}
			}
			break;
		}
	}
	//스킬 랜덤선정
	void SelectAttackType() {
		// Rolls only once per approach; nextAttackComplete is cleared by ChangeWalk, ChangeIdle1
		// and ChangeAttack.
		if(!nextAttackComplete) {
			rand = Random.Range(0, 100);
			// The NOSKILL buff blocks both skills, so every roll falls through to the plain attack
			// 0.
			if(rand < per_bash && !IsBuff(UnitBuffType.NOSKILL)) {
				nextAttack = 1;
			}else if(rand < per_meteo && !IsBuff(UnitBuffType.NOSKILL)) {
				nextAttack = 2;
			}else {
				nextAttack = 0;
			}
			nextAttackComplete = true;
			switch(nextAttack) {
			case 0:
				ChangeState(MonState.IDLE0, false);
				break;
			case 1:
			case 2:
				// Both skills first show a warning of 3, then enter BREATH, where Update waits for
				// it to end.
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		}
	}

}
