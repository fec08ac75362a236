/*
 * A small ghoul enemy run by a frame-counter animation coroutine and a per-frame Update switch on
 * its state. The Change* methods set the sprite prefix, the frame count and nextState.
 * AnimationLoop steps num, holds frames for disabled states, fires the melee hit or stun skill at
 * its check frame, and at the end of each cycle moves to nextState. Update walks the ghoul left,
 * stops in BREATH near an enemy, and picks an attack there via SelectAttack. Hit may set up a jump
 * to another track: WALK then calls SetEvade to plan a ballistic arc, and JUMP lands by spawning
 * an area bomb.
 */
using UnityEngine;
using System.Collections;

public class Monster_GhoulSmallRed : BaseMonster
{
	/// <summary>
	/// Set when the walk first reaches its column, so the idle animation plays at most once per
	/// Init.
	/// </summary>
	bool idleOnce;
	float hitMove;
    /// <summary>
    /// Column from SetPosition; WALK stops at x = 640 - 55 * targetCol.
    /// </summary>
    int targetCol;
    int skillCheckFrame;

	/// <summary>
	/// Set by Hit when the jump roll succeeds; cleared when the jump animation ends or when BREATH
	/// finds the player nearby.
	/// </summary>
	bool evade;	

	int attack0num;
	int attack1num;
	int jumpnum;

	/// <summary>
	/// Horizontal jump speed in units per second; SetEvade resets it to 800 and may lower it so a
	/// short jump still lasts 0.5 s.
	/// </summary>
	float jumpSpeed = 800;
	/// <summary>
	/// jumpAni is true while wind-up or landing frames play, and jumpMove while Update moves the
	/// body; AnimationLoop and Update hand control back and forth through these two flags.
	/// </summary>
	bool jumpMove;
	bool jumpAni;

	Bullet_Bomb bulletBomb;

	/// <summary>
	/// Guards SetEvade so the arc is planned only once per evade.
	/// </summary>
	bool evadeJumping;

	/// <summary>
	/// Arc parameters written by SetEvade and read each frame by the JUMP case of Update.
	/// </summary>
	float angle;
	float evade_fTime;
	float evade_fmaxtime;
	float evade_fg;
	float evade_fheight;
	float evade_fv_y;
	float evade_fv_x;
	float evade_fmaxheight;
	Vector3 evade_startPos;
	Vector3 evade_targetPos;
	Vector3 evadePos;
	
	public override void OnceInit()
	{
		base.OnceInit();

		callCheckEnemy = true;
		searchXvalue = 95;
		
		airType = "short";
		tribeType = UnitTribe.GHOUL;
		attackLength = "short";
		monNameStr = "ghoulsmallred";
		
		// Every material of the shared sprite collection gets its shader replaced before the
		// collection is assigned to both sprites.
		for(int i = 0; i < DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");			
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		
		knockNextState = MonState.WALK;
        
		// Frame numbers: the attack lands on frame 10 and the skill on frame 8; the other values
		// are the last frame of each animation.
		attackCheckFrame = 10;
        skillCheckFrame = 8;
		walknum = 12;
		hitnum = 9;
		attack0num = 14;
		attack1num = 12;
		idlenum = 22;
		jumpnum = 9;
		breathnum = 15;

		spriteWidth = 85;
		spriteHeight = 139;
		width = 173;
		height = 171;

		deadPos = new Vector3(0, 80, 0);
		
		gameObject.SetActive(false);
    }

	public override void Init()
	{
		base.Init();

		initloopTime = 0.05f;

		initSkillHit = true;		
		jumpMove = false;
		jumpAni = false;

		evade = false;
		evadeJumping = false;

		nextAttack = -1;
		nextAttackComplete = false;
		
		idleOnce = false;

        AudioManager.Instance.Play(9, false, "voice");
	}
	
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			
			num++;
			
			// 넉백 중단
			if(state == MonState.AIRBORNE)
			{			
				// Airborne frames hold at 5 while airboneState is 0 and at the last hit frame
				// while it is 1.
				if(num >= 5 && airboneState == 0)
					num = 5;
				if(num >= hitnum && airboneState == 1)
					num = hitnum;
			}
			else if(state == MonState.KNOCKBACK && num > 5)
				num = 5;
			else if(state == MonState.STUN && num > 5)
				num = 5;
			else if(state == MonState.ICICLE && num > 5)
				num = 5;
			else if(state == MonState.WATERBALL && num > 5)
				num = 5;

			else if(state == MonState.JUMP)
			{
				// At frame 6 of the wind-up, the animation hands over to movement; while jumpAni
				// is false the frame stays at 6 until Update lands and sets jumpAni again.
				if(jumpAni && !jumpMove && num == 6)
				{
					jumpAni = false;
					jumpMove = true;
				}

				if(!jumpAni && num > 6)
					num = 6;
			}
			else if(state == MonState.WAKE && num > 5)
			{
                // Wake holds frame 5 until the vertical offset of moveRootTrans has returned to
                // zero.
                if(moveRootTrans.localPosition != Vector3.zero)
					num = 5;
			}

			// 공격
			if(state == MonState.ATTACK)
			{				
				if(num == attackCheckFrame)
				{
                    AudioManager.Instance.Play(10, false, "voice");
					Attack();
					
					// The monHaveList value is a percent chance; on success, and without the
					// NOSKILL buff, the target is knocked back.
					rand = Random.Range(0, 100);
					if(rand < DataBase.Instance.monHaveList[monNameStr+"_overdue"] && !IsBuff(UnitBuffType.NOSKILL) && enemyScript != null)
					{
						enemyScript.KnockbackSet(-1, 0.01f);
					}
					// Resetting nextAttack makes BREATH choose a fresh attack next time.
					attackPossible = false;
					SetAttackPossibleInit();
					nextAttack = -1;
					nextAttackComplete = false;
				}
			}
			if(state == MonState.SKILL0)
            {
                if (num == skillCheckFrame)
                {
                    AudioManager.Instance.Play(10, false, "voice");
                    // The stun skill hits with blitz_power and stuns for blitz_time.
                    Attack(DataBase.Instance.monSkillData["blitz_power"]);
                    if (enemyScript != null)
                    {
                        enemyScript.StunSet(DataBase.Instance.monSkillData["blitz_time"]);
                    }
                    attackPossible = false;
                    SetAttackPossibleInit();
                    nextAttack = -1;
                    nextAttackComplete = false;
                }
            }
			
			// 끝
			if(num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				
				// The end of a jump clears both evade flags before moving on.
				if(state == MonState.JUMP)
				{
					evade = false;
					evadeJumping = false;
					ChangeState(nextState);
				}
				else if(state == MonState.HIT && !evade)
				{
					if(enemy == null)
					{
						ChangeState(MonState.WALK);
					}
					else
					{
						ChangeState(MonState.BREATH);
					}					
				}
				else
				{
					ChangeState(nextState);
				}				
			}
			
			// Sprite names are the state prefix plus the frame, for example "walk_3".
			thisSprite.SetSprite(stateStr+"_"+num);
			if(bashSpriteLife)
        	{
            	bashSprite.SetSprite(stateStr+"_"+num);
        	}
		}
	}
	
	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.WALK;
		
		return true;
	}
	
	public override bool ChangeWalk()
	{
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;

		nextAttack = -1;
		nextAttackComplete = false;

		evadeJumping = false;

		SetTrack();
		SetSpriteDepth();
		
		return true;
	}
	
	#region Damaged
	public override bool ChangeKnockBack()
	{
		// The same guard appears in several Change methods: it refuses the change during a jump or
		// any disabled state, so these cannot be stacked or interrupt a jump.
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		base.ChangeKnockBack();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		evadeJumping = false;

		return true;
	}
    public override void HitSound()
    {
        AudioManager.Instance.Play(11, false, "voice");
    }
	public override bool ChangeHit()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.BREATH;
		
		return true;
	}
	
	public override bool ChangeDead()
	{
		ChangeStateInit();
		
		base.ChangeDead();
		
		thisSprite.gameObject.SetActive(false);
		
		bodyCollider.enabled = false;
		
		evadeJumping = false;

		GameManager.Instance.AddSupportHunt("ghoulsmall", 1);
		return true;
	}
	#endregion

	#region Attack
	public override bool ChangeAttack()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "attack0";
		maxnum = attack0num;
		nextAttackComplete = false;
		nextState = MonState.BREATH;
		
		return true;
	}
	/// <summary>
	/// Unlike the melee attack, the skill has no state guard.
	/// </summary>
	public override bool ChangeSkill0()
	{
		ChangeStateInit();
		
		stateStr = "attack1";
		maxnum = attack1num;
		BashScaleUp();
		nextState = MonState.WALK;
		
		return true;
	}
	public override bool ChangeJump()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "jump";
		maxnum = jumpnum;

		isSkillHit = false;
		tempEgnoreAirborn = true;

		// A jump animates faster than the initial 0.05 s loop.
		loopTime = 0.03f;

		jumpMove = false;
		jumpAni = true;

		nextState = MonState.WALK;

		return true;
	}
		
	public override bool ChangeBreath()
	{
		ChangeStateInit();
		
		stateStr = "breath";
		maxnum = breathnum;
		nextState = MonState.BREATH;
		
		return true;
	}
#endregion

	#region AirBorn
	public override bool ChangeAirborne()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
		
		evadeJumping = false;

		// The airborne flight runs in a separate coroutine started by name.
		StartCoroutine("AirboneMove");

		return true;
	}
	public override bool ChangeStun()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		evadeJumping = false;

		return true;
	}
	public override bool ChangeIcicle()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		evadeJumping = false;
		
		return true;
	}
	public override bool ChangeWaterBall()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		evadeJumping = false;
		
		return true;
	}
	public override bool ChangeWake()
	{
		if(state == MonState.WAKE)
		{
			return false;
		}
		ChangeStateInit();
		
		base.ChangeWake();
		
		evadeJumping = false;

		return true;
	}
	#endregion
	
	void Update()
	{
		BaseUpdate();
		
		switch(state)
		{
		case MonState.JUMP:
			// Landing is checked only past the peak time; by the arc formula below, the height is
			// back to 0 at twice evade_fmaxtime.
			if(evade_fTime > evade_fmaxtime)
			{			
				if(moveRootTrans.localPosition.y <= 0)
				{
					if(jumpMove)
					{
						// The ground position snaps to the exact target, and the height offset is
						// reset.
						trans.localPosition = evade_targetPos;
						moveRootTrans.localPosition = Vector3.zero;
						
						SetTrack();

						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
						// A result of -1 from ActiveBullet means no bomb was spawned.
						if(bulletNum != -1)
						{
							bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
							bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0, true, false, false);
							bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(DataBase.Instance.monSkillData["jumpattack"]), "OverDue", 0, 0);
							bulletBomb.SetOpenCollider();
							// The bomb hits a 110 x 70 area centred on the landing point.
							bulletBomb.SetCollider(new Vector3(0,0,0), new Vector3(110,70,1));
							bulletBomb.SetEgnoreGate();
						}

						nextAttack = -1;
						nextAttackComplete = false;
					}
					// Movement stops, and jumpAni lets AnimationLoop play the remaining landing
					// frames.
					jumpMove = false;
					jumpAni = true;
					break;
				}
			}
			if(jumpMove)
			{
				isSkillHit = false;

				evade_fTime += Time.deltaTime*GameManager.Instance.gameTimeScale;			
				
				pos = trans.localPosition;
				
				// The angle is in degrees, converted with 3.14, and the step is scaled by frame
				// time and gameTimeScale.
				pos.x = Mathf.Cos(angle/180*3.14f) * jumpSpeed * Time.deltaTime*GameManager.Instance.gameTimeScale + pos.x;
				pos.y = Mathf.Sin(angle/180*3.14f) * jumpSpeed * Time.deltaTime*GameManager.Instance.gameTimeScale + pos.y;
				
				trans.localPosition = pos;
				
				SetTrackScale(pos);
				
				pos = moveRootTrans.localPosition;
				
				// The height follows y = v t - g t^2 / 2 on moveRootTrans, apart from the ground
				// path of trans.
				pos.y = evade_fv_y*evade_fTime - 0.5f*evade_fg*evade_fTime*evade_fTime;
				
				moveRootTrans.localPosition = pos;
				
				SetSpriteDepth(true);
			}
			break;
			
		case MonState.BREATH:
			// When an evade is pending, it is cancelled if the player is near; otherwise WALK
			// starts the jump.
			if(evade)
			{
				if(helloPlayer)
				{
					evade = false;
				}
				else
				{
					ChangeState(MonState.WALK);
				}
			}
			else
			{
				// A nextAttack of -1 means no attack has been chosen yet; 0 is the melee attack
				// and 1 the stun skill.
				if(nextAttack == -1)
				{
					if(attackPossible)
					{
						if(helloPlayer)
						{
							ChangeState(MonState.ATTACK);
						}
						else
						{
							if(enemy == null)
							{
								nextState = MonState.WALK;
							}
							else
							{
								SelectAttack();
							}
						}

					}
					else
					{
						if(enemy == null && !helloPlayer)
						{
							nextState = MonState.WALK;
						}
					}
				}
				else if(nextAttack == 1)	// 번쩍!
				{
					// The skill waits until bashping clears.
					if(!bashping)
					{
						ChangeState(MonState.SKILL0);
					}
				}
				else if(nextAttack == 0)
				{
					if(attackPossible)
					{
						ChangeState(MonState.ATTACK);
					}
				}
			}
			break;
		case MonState.WALK:
			if(evade)
			{			
				if(!evadeJumping)
				{
					SetEvade();
				}	
			}
			else
			{
				if(enemy || helloPlayer)
				{
					ChangeState(MonState.BREATH);
				}
				else
				{
					pos = trans.localPosition;
				
					// For example, column 2 stops the walk at x = 530.
					if(pos.x <= 640-(55*targetCol) && !idleOnce)
					{
						idleOnce = true;
						ChangeState(MonState.IDLE0);
					}
					else
					{
						pos.x -= Time.deltaTime*speed*GameManager.Instance.gameTimeScale;
						
						// Outside the infinity stage, the walk is clamped at x = -350.
						if(DataBase.Instance.selectstage != "infinity" && pos.x < -350)
						{
							pos.x = -350;
						}
                        trans.localPosition = pos;
					}
				}
			}
			break;
		}
	}
	
	public override void SetPositionNow(Vector3 _pos, int _row, bool _reserv)
	{		
		pos = _pos;
		row = _row;
		trans.localPosition = pos;
		
		SetSpriteDepth();
		SetTrack(row);
		
		SetEffect("create", 0f);
		
		// The hit animation is started by name when a monster is placed at once.
		StartCoroutine("HitAnimation");
		
		SetTrackScale(pos);
	}
	
	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		SetTrack(row);
		targetCol = _col;
		trans.localPosition = pos;
		SetSpriteDepth();
		// The track scale is not applied while airborne.
		if(state != MonState.AIRBORNE)
		{
			SetTrackScale(pos);
		}
    }

	void SelectAttack()
	{
		// Once a choice is made, it is not rolled again until an attack or a walk resets
		// nextAttackComplete.
		if(!nextAttackComplete)
		{
			rand = Random.Range(0, 100);
			
			// The blitz value is a percent chance of choosing the stun skill.
			if(rand < DataBase.Instance.monHaveList[monNameStr+"_blitz"] && !IsBuff(UnitBuffType.NOSKILL))
			{
				nextAttack = 1;	// 번쩍!
			}
			else
			{
				nextAttack = 0;
			}
			nextAttackComplete = true;
			
			switch(nextAttack)
			{
			case 0:
				if(attackPossible)
				{
					ChangeState(MonState.ATTACK);
				}
				else
				{			
					ChangeState(MonState.BREATH);
				}
				break;
			case 1:
				// The skill first goes through SetSkillPing with 3 and BREATH; BREATH then starts
				// it.
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		}
		else
		{
			ChangeState(MonState.BREATH);
		}
		// helloPlayer is cleared after every selection.
		helloPlayer = false;
	}
	
	// 공격 체크
    protected override void CheckAttack()
	{
		SelectAttack();
	}

	void SetEvade()
	{
		if(evadeJumping) return;
		
		jumpSpeed = 800;

		evadeJumping = true;
		// 자신의 위치
		evade_startPos = trans.localPosition;
		
		// 목표지점
		evade_targetPos = evadePos;
		
		// The landing x is clamped between -295 and 60 units short of the gate x for this row's
		// group (row / 3).
		if(evade_targetPos.x < -295)
		{
			evade_targetPos.x = -295;
		}
		else if(evade_targetPos.x > GameManager.Instance.gateXpos[row/3]-60)
		{
			evade_targetPos.x = GameManager.Instance.gateXpos[row/3]-60;
		}
		
		isSkillHit = false;
		
		// 목표지점과의 각도
		angle = DataBase.Instance.GetAngle (evade_startPos, evade_targetPos);
		// 목표지점가의 거리
		tempf = Vector3.Distance(evade_startPos, evade_targetPos);
		// tempf / jumpSpeed를 하면 총 걸리는 시간
		tempf = tempf / jumpSpeed;
		
		// Flights shorter than 0.5 s are stretched: for example, 100 units gives 0.125 s, so the
		// time becomes 0.5 s and jumpSpeed 200.
		if(tempf <= 0.5f)
		{
			tempf = 0.5f;
			jumpSpeed = Vector3.Distance(evade_startPos, evade_targetPos) / tempf;
		}
		
		evade_fTime = 0;
		
		// evade_fmaxtime is the time to the peak, half the total flight.
		evade_fmaxtime = tempf * 0.5f;
		
		// 착지 위치의 높이 차에 따른 점프뛰는 최대 높이 선정
		// 현재 유닛의 지점에서 targetPosition에 찍혀진 위치의 땅 높이의 차이를 구한다
		Vector3 o = new Vector3(640, -360, 0);
		Vector3 tempPos = evade_targetPos + o;
		Vector3 tempStartPos = evade_startPos + o;
		
		// The peak height is 1.5 times the vertical gap, with a minimum of 200.
		if(tempStartPos.y > tempPos.y)
		{
			evade_fmaxheight = (tempStartPos.y-tempPos.y) * 1.5f;
		}
		else
		{
			evade_fmaxheight = (tempPos.y-tempStartPos.y) * 1.5f;
		}
		
		if(evade_fmaxheight < 200)
		{
			evade_fmaxheight = 200;
		}
		
		evade_fheight = evade_fmaxheight;
		
		// With peak height h and peak time T, g = 2h / T^2 and v = 2h / T, so the arc peaks at h
		// at time T; for example, h = 200 and T = 0.25 give g = 6400 and v = 1600.
		evade_fg = 2 * evade_fheight / (evade_fmaxtime * evade_fmaxtime);
		
		evade_fv_y = Mathf.Sqrt(2 * evade_fg * evade_fheight);
		
		ChangeState(MonState.JUMP);
	}
	
	// 피격
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		// The jump roll is skipped while an evade is pending and in the infinity stage.
		if(!evade && DataBase.Instance.selectstage != "infinity")
		{
			rand = Random.Range(0, 100);
			
			if(rand < DataBase.Instance.monHaveList[monNameStr+"_jumpattack"] && !IsBuff(UnitBuffType.NOSKILL) && state != MonState.JUMP && state != MonState.AIRBORNE && state != MonState.WAKE && state != MonState.KNOCKBACK && state != MonState.WATERBALL && state != MonState.STUN && state != MonState.ICICLE)
			{
				SetTrack();
				// A random track from 0 to 3 other than the current one is chosen, and the x
				// position is kept.
				while(true)
				{
					rand = Random.Range(0, 4);
					if(rand != track)
						break;
				}
				
				evadePos.x = trans.localPosition.x;
				evadePos.y = GameManager.Instance.solidierTrackY[rand];
				evadePos.z = 0;
				
				evade = true;
				evadeJumping = false;
			}
		}
		
        // Damage is always passed to the base class, whether or not a jump was set up.
        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}
}
