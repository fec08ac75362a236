/*
 * Runs a boss monster that drops in from above, spawns four cannon monsters, and then alternates
 * between walk patterns and skill sets that order those cannons to fire or buff every living
 * monster. Update makes the per-frame decisions: in BREATH it starts a queued attack, picks a
 * walk, or picks a skill. AnimationLoop advances the sprite frames, fires cannon orders on a set
 * frame, and moves to nextState when an animation ends. The Change* overrides set the sprite name,
 * frame count and follow-up state. The fields nextAttack, nowSkillSet, skillingCount and walktype
 * carry the plan between these methods. A weak gauge rises by 20 on counter hits; when it is full
 * the boss is held groggy for 5 seconds and takes triple damage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Boss_Doctor : BaseMonster 
{
	private int defencenum;
	private int antenanum;
	private int deadnum;

	/// <summary>
	/// Walk pattern ids. MAXWALK is the exclusive upper bound passed to Random.Range in
	/// SelectWalkType, so the picks are 0 to 3.
	/// </summary>
	private const int BACKWARD = 0;
	private const int TRACKMOVE_UP = 1;
	private const int TRACKMOVE_DOWN = 2;
	private const int FORWARD = 3;
	private const int MAXWALK = 4;
	
	/// <summary>
	/// Last walk pattern chosen. SelectWalkType excludes it, so the same pattern never comes twice
	/// in a row.
	/// </summary>
	int beforeWalk = -1;
	
	private int targetRow;
	private int targetCol;
	
	/// <summary>
	/// Weak gauge. Each counter hit adds 20, so five of them reach weakMax (100), and Update then
	/// switches to HOLD.
	/// </summary>
	float weakHP;
	float weakMax;
	
	Vector3 SearchAttackPos = Vector3.zero;
	
	Vector3 tempPos = Vector3.zero;
	
	Bullet_Bomb bulletBomb;
	TweenPosition tweenPos;
	
	Vector3 dirPos = Vector3.zero;
	Vector3 walkPos = Vector3.zero;	
	Vector3 searchAttackPos = Vector3.zero;
	
	/// <summary>
	/// 스킬셋
	/// </summary>
	List<int[]> skillSetList = new List<int[]>();

	int attacks = 0;
	/// <summary>
	/// Soldier track index (0 to 3) that InitAttack picks as a walk target.
	/// </summary>
	int rand2 = 0;
	
	Bullet_Meteo bulletMeteo;
	
	/// <summary>
	/// 스킬셋 종류
	/// </summary>
	private const int THREEBBUNG = 0;
	/// <summary>
	/// These values are used both as nextAttack and as entries of skillSetList. BUFF is in no skill
	/// set; it is only queued from Hit.
	/// </summary>
	private const int RANDOM_STRAIGHT = 1;
	private const int ALLBBUNG = 2;
	private const int CIRCLEBBUNG = 3;
	private const int RANDOM_CIRCLE = 4;
	private const int BUFF = 5;
	
	/// <summary>
	/// True while the buff skill may be triggered. Hit clears it, and SkillCool_Buff sets it again
	/// 15 seconds later.
	/// </summary>
	bool skillcool_buff; // 버프 광역 쿨타임	

	public override void OnceInit ()
	{
		base.OnceInit ();

		callCheckEnemy = true;
		searchXvalue = 390f;
		
		airType = "short";
		tribeType = UnitTribe.GOBLIN;
		attackLength = "long";

		skillcool_buff = true;

		monNameStr = "bossdoctor";
		
		// Changes the shader on the materials of the shared collection itself, so every sprite
		// that uses this collection is affected, not just this boss.
		for(int i=0; i<DataBase.Instance.gameCollect[ "monster_"+monNameStr ].materials.Length ; i++)
		{
			DataBase.Instance.gameCollect[ "monster_"+monNameStr ].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}

		thisSprite.Collection = DataBase.Instance.gameCollect[ "monster_"+monNameStr ];
		
		bashSprite.Collection = DataBase.Instance.gameCollect[ "monster_"+monNameStr ];
		
		knockNextState = MonState.BREATH;
		
		// The first five sets are single skills. The last three are combos played in order, e.g.
		// {0,1,2} is THREEBBUNG, then RANDOM_STRAIGHT, then ALLBBUNG. SelectAttack picks a set by
		// index.
		skillSetList.Add( new int[]{0} );
		skillSetList.Add( new int[]{1} );
		skillSetList.Add( new int[]{2} );
		skillSetList.Add( new int[]{3} );
		skillSetList.Add( new int[]{4} );

		skillSetList.Add( new int[]{0,1,2} );
		skillSetList.Add( new int[]{3,0,4} );
		skillSetList.Add( new int[]{1,4} );
		
		// Frame of the attack animation on which AnimationLoop issues the cannon orders.
		attackCheckFrame = 8;
		
		walknum = 15;
		attacknum = 17;
		breathnum = 15;
		
		defencenum = 15;
		antenanum = 19;
		deadnum = 15;
		
		spriteWidth = 131;
		spriteHeight = 189;
		deadHeight = 135;
		
		GameManager.Instance.bossMonster = this;
		
		tweenPos = GetComponent<TweenPosition>();
		
		bashPos = new Vector3( -10f, 56f, 0f );
		width = 208;
		height = 203;
		
		deadPos = new Vector3( -8f, 82f, 0f );
		
		// The boss uses the shared enemy gauge that Init turns on, not its own bar, and it stays
		// inactive until something activates it.
		hpback.gameObject.SetActive(false);
		hpguage.gameObject.SetActive(false);
		
		gameObject.SetActive(false);
	}
	public override void Init ()
	{
		base.Init ();
		
		// Immune to most status effects. Icicle is still let through, and ChangeIcicle handles it
		// like a hit.
		egnore_airborn = true;
		egnore_bloodloss = true;
		egnore_burn = true;
		egnore_freeze = true;
		egnore_icicle = false;
		egnore_knockback= true;
		egnore_poison = true;
		egnore_shork = true;
		egnore_stun = true;
		egnore_waterball = true;
		
		IamBoss = true;
		
		GameManager.Instance.isboss = this.gameObject;
		
		isHitDead = false;

		weakHP = 0;
		weakMax = 100;

		// 초기 정지 설정
		initloopTime = 0.05f;
		initSkillHit = false;
		// SHOW makes Update lower moveRootTrans from the 900 height set in SetPosition down to 0.
		state = MonState.SHOW;
		
		nextAttack = -1;
		nextAttackComplete = false;
		GameManager.Instance.enemyhpGuage.gameObject.SetActive(true);
		GameManager.Instance.enemyhpGuage.Init((int)maxhp, 5, this);
		GameManager.Instance.enemyhpGuage.SetWeakGuage( weakHP, weakMax );

		beforespeed = speed;
		attacks = 0;
		
		loopTime = 0.05f;
		stateStr = "breath";
		num = 0;
		maxnum = breathnum;
		
		// Blocks touch input during the entrance. It is released when the boss lands in SHOW, or
		// in ChangeHide.
		GameManager.Instance.dontTouch = true;
		
		// GateProtected schedules itself again each time, so it runs every 10 seconds. Nothing in
		// this class cancels it.
		Invoke( "GateProtected", 10f );
	}
	
	void GateProtected()
	{
		GameManager.Instance.GateProtected();
		Invoke( "GateProtected", 10f );
	}

	/// <summary>
	/// Endless loop. Each 0.02 s step turns the groggy effect by 200 degrees and moves its scale by
	/// 0.01. Only FinishHold stops it, by name, which works because ChangeHold starts it by name.
	/// </summary>
	IEnumerator GrogyAni()
	{
		waterballeffect.gameObject.SetActive(true);
		waterballeffect.SetSprite( "grogy" );
		waterballeffect.transform.localPosition = new Vector3( -20, 45, 0 );
		
		float grogyspeed = -0.01f;
		
		while( true )
		{
			Vector3 grogyAnble = waterballeffect.transform.localEulerAngles;
			grogyAnble.z += 200f;
			waterballeffect.transform.localEulerAngles = grogyAnble;
		
			Vector3 grogyScale = waterballeffect.transform.localScale;
			grogyScale.x += grogyspeed;
			grogyScale.y += grogyspeed;
			
			// Flips the direction once a bound is passed. From a scale of 1.0 it shrinks to just
			// under 0.9, then grows to just over 1.1, and so on.
			if( grogyScale.x < 0.9f &&  grogyspeed < 0 )
				grogyspeed = grogyspeed * -1f;
			if( grogyScale.x > 1.1f &&  grogyspeed > 0  )
				grogyspeed = grogyspeed * -1f;
			
			waterballeffect.transform.localScale = grogyScale;
			yield return new WaitForSeconds( 0.02f );
		}
	}
	
	/// <summary>
	/// Filled when the boss lands in SHOW. The cannons sit on rows 1, 4, 7 and 10, so index i
	/// matches track i (row/3).
	/// </summary>
	Monster_Cannon[] cannon = new Monster_Cannon[4];
	
	public override void SetPosition (int _row,int _col)
	{
		pos = Vector3.zero;

		// Column to x, e.g. col 4 gives 640 - 220 = 420.
		pos.x = 640 - 55*_col;
		pos.y = GameManager.Instance.monTrackY[ _row ];
		
		// Starts the body 900 units above its position, so the SHOW state can drop it into place.
		moveRootTrans.localPosition = Vector3.up * 900f ;

		row = _row;

		targetRow = _row;
		targetCol = _col;
		
		// Three rows per track: rows 0 to 2 are track 0, rows 9 to 11 are track 3.
		track = _row/3 ;
		trans.localPosition = pos;

		SetSpriteDepth(false, -1);
		
		// A zero-duration tween from pos to pos pins the tween to the spawn position, so later
		// walks start from here.
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0;
		tweenPos.PlayForward();	
		
		SetTrackScale(pos);
	}
	
	/// <summary>
	/// Builds a random order of cannons 0 to 3 by drawing again until all four are distinct, e.g.
	/// 2,0,3,1. It then orders each cannon that is not dead, in that order, 0.3 s apart.
	/// </summary>
	IEnumerator StartRandomShot( int type, MonState states )
	{
		List<int> listData = new List<int>();
		
		while( true )
		{
			int rand = Random.Range( 0, 4 );
			if( listData.Contains( rand ) == false )
			{
				listData.Add(rand);
			}
			
			if( listData.Count >= 4 )
				break;
		}
		
		for( int i =0; i<4; i++)
		{
			if( cannon[ listData[i] ].state != MonState.DEAD )
			{
				cannon[ listData[i] ].SetAttackType( type, Vector3.zero );
				cannon[ listData[i] ].ChangeState( states, false );
			}
			yield return new WaitForSeconds(.3f);
		}	
	}
	
	/// <summary>
	/// Advances one frame every loopTime. It holds frames in some states and applies attacks on
	/// fixed frames. After the last frame it wraps to 0 and enters nextState.
	/// </summary>
	protected override IEnumerator AnimationLoop ()
	{
		while (true)
		{
			yield return new WaitForSeconds (loopTime);
			num++;
			// Holds the last death frame so the corpse stays on it.
			if( state == MonState.DEAD )
			{
				if( num > maxnum )
					num = maxnum;
			}

            if (state == MonState.AIRBORNE) 
			{
                if (num >= 5 && airboneState == 0) 
				{
                    num = 5;
                }
                if (num >= hitnum && airboneState == 1) 
				{
                    num = hitnum;
                }
            }

            if (state == MonState.KNOCKBACK) 
			{
				if( num > 5 )
					num = 5;
            }

            if (state == MonState.STUN) 
			{
				if( num >5 )
					num = 5;
            }

            if (state == MonState.ICICLE) 
			{
				if( num >5 )
					num = 5;
            }

            if (state == MonState.WATERBALL) 
			{
				if( num >5 )
					num = 5;
            }
            
			// Holds frame 5 of the wake animation until moveRootTrans is back at zero.
			if( state == MonState.WAKE  )
			{
				if( num >5 && moveRootTrans.localPosition != Vector3.zero )
				{
					num = 5;					
				}
			}
			
			if( state == MonState.SKILL0 )
			{
				// Frame 13 of the antenna animation applies the buff. It loops over an array copy
				// of the alive list, not the list itself.
				if( num == 13 )
				{
					switch( nextAttack )
					{
						case BUFF:
							BaseUnit[] addBuffMon = new BaseUnit[ MonsterManager.Instance.AliveMonsterScriptList.Count ];
							MonsterManager.Instance.AliveMonsterScriptList.CopyTo(addBuffMon );
							for( int i = 0; i < addBuffMon.Length; i++ )
								addBuffMon[i].AddBuff( UnitBuffType.BOSS_DOCTOR_BUFF, 0f, 10f, true );
							break;
					}
					nextAttack = -1;
					nextAttackComplete = false;
				}
			}

			if (state == MonState.ATTACK)
            {
				if( num == attackCheckFrame )
				{
					// Contact with the player during the attack marks a re-target, which runs when
					// this animation ends.
					if( helloPlayer )
						initattack = true;
					
					switch( nextAttack )
					{
						case THREEBBUNG: 
							// Only the cannon on the boss's current track fires.
							if( cannon[ track ].state != MonState.DEAD )
							{
								cannon[ track ].SetAttackType( 0, Vector3.zero );
								cannon[ track ].ChangeState( MonState.IDLE0, false );
							}
							break;
						case RANDOM_STRAIGHT: 
							StartCoroutine( StartRandomShot( 0 ,MonState.IDLE0 ));
							break;
						case ALLBBUNG:
							for( int i =0; i<4; i++)
							{
								if( cannon[i].state != MonState.DEAD )
								{
									// Each cannon that is not dead gets a 50/50 pick between type
									// 1 in IDLE0 and type 3 in IDLE1.
									rand = Random.Range(0, 2);
									if( rand == 0 )
									{
										cannon[i].SetAttackType( 1, Vector3.zero );
										cannon[i].ChangeState( MonState.IDLE0, false );
									}
									if( rand == 1 )
									{
										cannon[i].SetAttackType( 3, Vector3.zero );
										cannon[i].ChangeState( MonState.IDLE1, false );
									}
								}
							}	
							break;
						case CIRCLEBBUNG:
							for( int i =0; i<4; i++)
							{
								if( cannon[i].state != MonState.DEAD )
								{
									cannon[i].SetAttackType( 3, Vector3.zero );
									cannon[i].ChangeState( MonState.IDLE1, false );
								}
							}
							break;
						case RANDOM_CIRCLE:
							StartCoroutine( StartRandomShot( 3 ,MonState.IDLE1 ));
							break;		
					}
					// Clearing the queue lets Update in BREATH ask SelectAttack for the next skill
					// of the set.
					nextAttack = -1;
					nextAttackComplete = false;
				}
			}
            
			// End of the animation. If the next state is WALK but no walk type is chosen yet, one
			// is picked before the switch, so ChangeWalk has a target.
			if (num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();

                if (initattack)
					InitAttack(true, -1);
				
				if( nextState == MonState.WALK && walktype == -1 )
				{
					SelectWalkType( -1 );
				}
				
                ChangeState(nextState, false);
            }

			// Frame names look like "attack_8". D1 only sets a minimum of one digit, so frame 13
			// becomes "attack_13".
			thisSprite.SetSprite (stateStr + "_" + num.ToString("D1"));	
			if( bashSpriteLife == true )
				bashSprite.SetSprite( stateStr + "_" + num.ToString("D1"));
		}
	}
	
	bool initattack = false;

    /// <summary>
    /// With hitchar, picks column 2 to 5 and soldier track 0 to 3 as the target. For example, rand
    /// 3 and rand2 1 give x 475 at soldierTrackY[1], walked as TRACKMOVE_UP. Without it, a walk is
    /// picked that skips egnorewalk.
    /// </summary>
    void InitAttack(bool hitchar, int egnorewalk)
    {
        rand = UnityEngine.Random.Range(2, 6);
        rand2 = UnityEngine.Random.Range(0, 4);
        initattack = false;

        SetClearAttack();

        if (hitchar)
        {
            dirPos = new Vector3((float)(640 - rand * 55), (float)GameManager.Instance.solidierTrackY[rand2], 0);
            walktype = TRACKMOVE_UP;
            findOK = false;
            nextState = MonState.WALK;
        }
        else {
            SelectWalkType(egnorewalk);
        }

        ClearEnemy();
        helloPlayer = false;
    }

	/// <summary>
	/// Drops any skill set in progress, so the next SelectAttack starts a new one.
	/// </summary>
	void SetClearAttack()
	{
		nextAttack = -1;
		skillingCount = 0;
		nowSkillSet =-1;
		nextAttackComplete = false;
	}
	
	void SetClearWalk()
	{
		walktype = -1;
	
		ClearEnemy();
	}

	/// <summary>
	/// Walks toward dirPos, which SelectWalkType or InitAttack set beforehand.
	/// </summary>
	public override bool ChangeWalk ()
	{
		ChangeStateInit ();
		
		stateStr = "walk";
		maxnum = walknum;
		
		nextState = MonState.WALK;
		
		SetTweenPos();
		
		nextAttack = -1;
		nextAttackComplete = false;

		SetTrack();

		SetSpriteDepth(false, -1);

		return true;
	}

	/// <summary>
	/// Clamps the target x to between -350 and 60 short of the current track's gate. The duration
	/// is distance / speed with a 0.5 s minimum: 100 units at speed 50 take 2 s, 10 units take 0.5
	/// s, not 0.2 s. When the tween finishes it calls PlayNextPattern, or calls it at once if the
	/// boss is already at the target.
	/// </summary>
	void SetTweenPos()
	{
		// 트윈 위치 설정
        if( dirPos.x < -350f )
        {
            dirPos.x = -350f;
        }
		else if( dirPos.x > GameManager.Instance.gateXpos[track] - 60f )
		{
			dirPos.x = GameManager.Instance.gateXpos[track] - 60f;
		}

		// 몬스터 방향 전환
		moveRot.ResetToBeginning();
		moveRot.from = Vector3.zero;
		if (trans.localPosition.x < dirPos.x)
        {
            // Turns the sprite 180 degrees on Y to face right when the target lies to the right.
            moveRot.to = new Vector3(0, -180, 0);
        }
		else
        {
			moveRot.to = Vector3.zero;
        }
		
		moveRot.duration = 0f;
		moveRot.PlayForward();	
		
		tempf = Vector3.Distance( trans.localPosition, dirPos );
		tempf = tempf / speed;
		
		if( tempf < 0.5f )
		{
			tempf = 0.5f;
		}

		pos = trans.localPosition;
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = dirPos;
		
		tweenPos.duration = tempf;

		
		tweenPos.eventReceiver = gameObject;
		tweenPos.callWhenFinished = "PlayNextPattern";
		
		tweenPos.PlayForward();		
		
		if( pos == dirPos )
		{
			walktype = -1;
			PlayNextPattern();
		}
	}

	/// <summary>
	/// A hit is only taken during a bashping window and not in the listed disabled states. It adds
	/// 20 to the weak gauge, drops the current plan, and recovers through WAKE.
	/// </summary>
	public override bool ChangeHit ()
	{
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE
            || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN
            || state == MonState.ICICLE)
        {
            return false;
        }

		if (bashping)
        {
            base.ChangeHit();

            ChangeStateInit ();

			stateStr = "hit";
			maxnum = hitnum;
			
			SetStop( true );
			
			StopSkillPing();
			
			SetClearAttack();
			SetClearWalk();
			
			nextState = MonState.WAKE;
			
			weakHP += 20f;
			
			GameManager.Instance.enemyhpGuage.SetWeakGuage( weakHP, weakMax );
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Plays the death frames at half speed (0.1 s) and turns off the body collider.
	/// </summary>
	public override bool ChangeDead ()
	{
		ChangeStateInit ();

		stateStr = "dead";
		maxnum = deadnum;
			
		loopTime = 0.1f;
			
		SetStop( false );
		
		bodyCollider.enabled = false;
		
		return true;
	}

	/// <summary>
	/// After the attack animation, BREATH lets Update choose the next step.
	/// </summary>
	public override bool ChangeAttack ()
	{
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK
            || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

		ChangeStateInit ();
		
		stateStr = "attack";
		isSkillHit = false;
		maxnum = attacknum;
		BashScaleUp ();

		SetStop( true );
		
		nextState = MonState.BREATH;
		
		return true;
	}
	
	/// <summary>
	/// Cancels a pending PlayNextPattern and disables the walk tween, so an interrupted walk does
	/// not later push the boss back to BREATH. The flag also resets the facing.
	/// </summary>
	void SetStop( bool isRotationInit, string _funcName = "" )
	{
		if( isRotationInit == true )
		{
			moveRot.ResetToBeginning();
			moveRot.from = Vector3.zero;
			moveRot.to = Vector3.zero;
			moveRot.duration = 0f;
			moveRot.PlayForward();		
		}
		CancelInvoke("PlayNextPattern");
		
		tweenPos.enabled = false;
	}
	
	public override bool ChangeSkill0 ()
	{
		ChangeStateInit ();

		stateStr = "antenna";
		isSkillHit = false;
		maxnum = antenanum;
		BashScaleUp ();
		
		SetStop( true );
		
		nextState = MonState.BREATH;

		return true;
	}
	
	public override bool ChangeBreath ()
	{
		ChangeStateInit ();

		stateStr = "breath";
		maxnum = breathnum;

		SetStop( true );

		walktype = -1;
		nextState = MonState.BREATH;

		return true;
	}
	
	/// <summary>
	/// Ends the touch block and walks next.
	/// </summary>
	public override bool ChangeHide ()
	{
		ChangeStateInit ();

		stateStr = "breath";
		maxnum = breathnum;
		
		
		GameManager.Instance.dontTouch = false;
		nextState = MonState.WALK;

		return true;
	}
	
	/// <summary>
	/// Groggy state. It empties the weak gauge, schedules FinishHold after 5 seconds, and starts
	/// GrogyAni. Hit triples damage while in HOLD.
	/// </summary>
	public override bool ChangeHold ()
	{
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE
            || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN
            || state == MonState.ICICLE)
        {
            return false;
        }

		ChangeStateInit ();

		stateStr = "defence";
		maxnum = defencenum;
			
		nextState = MonState.HOLD;

		SetStop( false );
		
		StopSkillPing();
		
		// 공격받을 패턴은 다 초기화
		SetClearAttack();
		SetClearWalk();

		weakHP = 0;
		GameManager.Instance.enemyhpGuage.SetWeakGuage( weakHP, weakMax );

		Invoke( "FinishHold", 5f );
		
		StartCoroutine("GrogyAni");
		
		return true;
	}
	
	/// <summary>
	/// Ends the groggy state. If the boss is not dead, it starts a walk that is never FORWARD.
	/// </summary>
	void FinishHold()
	{
		StopCoroutine("GrogyAni");
		waterballeffect.gameObject.SetActive(false);
		
		// 공격받을 패턴은 다 초기화
		SetClearAttack();
		SetClearWalk();
		
		if( state == MonState.DEAD )
			return;
		
		SelectWalkType( 3 );
	}
	
	/// <summary>
	/// Knockback, airborne, stun and waterball are always refused.
	/// </summary>
	public override bool ChangeKnockBack ()
	{
		return false;
	}

	public override bool ChangeAirborne ()
	{
		return false;
	}
	
	public override bool ChangeStun ()
	{
		return false;
	}
	
	/// <summary>
	/// Handles icicle just like ChangeHit: only during bashping, adding 20 to the weak gauge.
	/// </summary>
	public override bool ChangeIcicle ()
	{
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE
            || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN
            || state == MonState.ICICLE)
        {
            return false;
        }

        if (bashping)
        {
            base.ChangeIcicle();

            ChangeStateInit ();

			stateStr = "hit";
			maxnum = hitnum;
			
			SetStop( true );
			
			StopSkillPing();
			
			SetClearAttack();
			SetClearWalk();
			
			nextState = MonState.WAKE;
			
			weakHP += 20f;
			
			GameManager.Instance.enemyhpGuage.SetWeakGuage( weakHP, weakMax );
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public override bool ChangeWaterBall ()
	{
		return false;
	}
	
	/// <summary>
	/// Refuses to restart WAKE while already waking.
	/// </summary>
	public override bool ChangeWake ()
	{
		if (state == MonState.WAKE)
            return false;
		
        base.ChangeWake();
        ChangeStateInit();
		
		return true;
	}
	
	bool straightwalk = false;

	/// <summary>
	/// SetStraightWalk and FinishStraightWalk schedule each other, so straightwalk flips every 10
	/// seconds.
	/// </summary>
	void SetStraightWalk()
	{
		straightwalk = true;
		Invoke( "FinishStraightWalk", 10f );
	}
	
	void FinishStraightWalk()
	{
		straightwalk = false;
		Invoke( "SetStraightWalk", 10f );
	}
	
	bool findOK;
	int walktype = 0;
	bool isCall = false;
	int skillingCount = 0;
	
	bool isDontHit = false;
	public int nowSkillSet = -1;

	float nowHP = 0;
	
	void Update()
	{
		BaseUpdate();

		switch (state)
		{
			case MonState.BREATH:

				// A full weak gauge takes priority over any queued attack.
				if (weakHP >= weakMax)
				{
					ChangeState( MonState.HOLD, false );
				}
                else if (nextAttack == -1)
                {
					// Player contact starts an attack. With no enemy and no skill set running the
					// boss walks; otherwise SelectAttack continues or starts a set.
					if (helloPlayer)
					{
						ChangeState(MonState.ATTACK, false);
					}
					else if (enemy == null && nowSkillSet == -1 )
					{
						SelectWalkType(-1);
					}
					else
					{
						SelectAttack();
					}
                }
                else
                {
					// A queued skill waits until the bashping window is over. BUFF uses the
					// antenna animation (SKILL0), the others use ATTACK.
					switch( nextAttack )
					{
						case THREEBBUNG:
							if( bashping == false )
								ChangeState( MonState.ATTACK, false );
							break;
						case RANDOM_STRAIGHT:
							if( bashping == false )
								ChangeState( MonState.ATTACK, false );
							break;							
						case ALLBBUNG:
							if( bashping == false )
								ChangeState( MonState.ATTACK, false );
							break;	
						case CIRCLEBBUNG:
							if( bashping == false )
								ChangeState( MonState.ATTACK, false );
							break;	
						case RANDOM_CIRCLE:
							if( bashping == false )
								ChangeState( MonState.ATTACK, false );
							break;										
						case BUFF:
							if( bashping == false )
								ChangeState( MonState.SKILL0, false );
							break;	
					}
                }

				break;
				
			case MonState.WALK:
				
				// During track moves, SetTrack runs every frame, so track follows the current y.
				if( walktype == TRACKMOVE_UP || walktype == TRACKMOVE_DOWN )
				{
					SetTrack();
				}
				
				{
					// A walk ends early if the gauge is full, an attack is queued, or the player
					// is in contact.
					if (weakHP >= weakMax)
					{
						ChangeState( MonState.HOLD, false );
					}
					else if (nextAttack != -1)
					{
						ChangeState( MonState.BREATH, false );
					}
					else if (helloPlayer)
					{
						ChangeState( MonState.BREATH, false );
					}
					else
					{
						break;
					}
				}
				
				break;		
		
			case MonState.SHOW:
			
				if( isAround == false )
				{
				    // Drops at 2000 units per second times the game time scale, so from 900 it
				    // lands in 0.45 s at scale 1.
				    tempPos = moveRootTrans.localPosition;
					tempPos.y -= 2000 * Time.deltaTime * GameManager.Instance.gameTimeScale;
					
					if( tempPos.y <= 0 )
					{
						tempPos.y = 0;
						isAround = true;
						
						// Spawns one cannon on each of the four tracks, three columns beyond that
						// track's gate column, and links it back to this boss.
						cannon[0] = MonsterManager.Instance.CreateMonster("monster_cannon", 1, GameManager.Instance.gateCol[0] +3, 1 ) as Monster_Cannon;
						cannon[1] = MonsterManager.Instance.CreateMonster("monster_cannon", 4, GameManager.Instance.gateCol[1] +3, 1 ) as Monster_Cannon;
						cannon[2] = MonsterManager.Instance.CreateMonster("monster_cannon", 7, GameManager.Instance.gateCol[2] +3, 1 ) as Monster_Cannon;
						cannon[3] = MonsterManager.Instance.CreateMonster("monster_cannon", 10,GameManager.Instance.gateCol[3] +3, 1 ) as Monster_Cannon;
						
						for( int i =0; i<cannon.Length; i++)
						{
							cannon[i].SetCannonParent( this );
						}
						
						GameManager.Instance.dontTouch = false;
						
						SelectWalkType( -1);
					}
					moveRootTrans.localPosition = tempPos;
				}
				
				break;
			default:
				
				break;
		}
	}
	
	
	bool isAround = false;
	
	/// <summary>
	/// Runs as the tween's finish callback. It settles the track, clears the walk, and returns to
	/// BREATH with findOK set.
	/// </summary>
	void PlayNextPattern()
	{
		if( state == MonState.DEAD )
			return;
		
		SetTrack();
		SetClearWalk();
		
		findOK = true;

		ChangeState(MonState.BREATH, false);
	}
	
	/// <summary>
	/// 걷는 패턴 선택
	/// </summary>
	void SelectWalkType( int egnorewalk = -1 )
	{
		skillingCount = 0;
		nowSkillSet = -1;

		while( true )
		{
			walktype = Random.Range( 0, MAXWALK);
			
			if( walktype == egnorewalk )
				continue;
			
			if( walktype == beforeWalk )
				continue;
			
			if( walktype == BACKWARD )
			{
				if( tempf >= GameManager.Instance.gateXpos[track] )
				{
					beforeWalk = BACKWARD;
					continue;
				}
			}
			break;
		}
		
		beforeWalk = walktype;
		
		findOK = false;

		switch( walktype )
		{
			
			// Heads to x -350 on the current y. findOK lets CheckAttack interrupt this walk.
			case FORWARD:
				
				viewBack = false;
				findOK = true;
				tempf = -350;
				
				dirPos = new Vector3( tempf, trans.localPosition.y, 0 );
				walkPos = dirPos;

				walktype = FORWARD;
				state = MonState.NONE;
				ChangeState(MonState.WALK, false);
				
				break;
			case BACKWARD:
				
				viewBack = true;
	        	// Steps back 220 units, capped at the gate x: from x 100 with the gate at 250 the
	        	// target is 250.
	        	tempf = trans.localPosition.x + 220;
				
				if( tempf > GameManager.Instance.gateXpos[track] )
					tempf = GameManager.Instance.gateXpos[track];
				
				dirPos = new Vector3( tempf, trans.localPosition.y, 0 );
				walkPos = dirPos;

				walktype = BACKWARD;
				state = MonState.NONE;
				ChangeState(MonState.WALK, false);
				break;
			case TRACKMOVE_UP:
				
				viewBack = false;

				// Up means track - 1, except that track 0 has to go to 1.
				if( track == 0 )
				{
					targetTrack = track +1;
				}
				else if( track == 3)
				{
					targetTrack = track -1;
				}
				else
				{
					targetTrack = track - 1;
                }

                tempf = GameManager.Instance.solidierTrackY[ targetTrack ];
				
				dirPos = new Vector3( trans.localPosition.x, tempf, 0 );

				walktype = TRACKMOVE_UP;
				state = MonState.NONE;
				ChangeState(MonState.WALK, false);
				break;
				
			case TRACKMOVE_DOWN:
			
				viewBack = false;

				// Down means track + 1, except that track 3 has to go to 2.
				if( track == 0 )
				{
					targetTrack = track +1;
				}
				else if( track == 3)
				{
					targetTrack = track -1;
				}
				else
				{
					targetTrack = track + 1;
                }
                tempf = GameManager.Instance.solidierTrackY[ targetTrack ];
				
				dirPos = new Vector3( trans.localPosition.x, tempf, 0 );

				walktype = TRACKMOVE_DOWN;
				state = MonState.NONE;
				ChangeState(MonState.WALK, false);
				break;
		}
	}

    /// <summary>
    /// Moves to the next skill of the running set. When the set is used up, it clears the plan and
    /// walks (never FORWARD). If no set is running, it picks a random set and queues its first
    /// skill. For set {3,0,4} the calls give CIRCLEBBUNG, THREEBBUNG, RANDOM_CIRCLE, and then
    /// skillingCount 3 &gt; 2 ends the set.
    /// </summary>
    void SelectAttack()
    {
		if( nowSkillSet != -1 )
		{
			skillingCount++;
			if( skillingCount > skillSetList[ nowSkillSet].Length -1 )
			{
				skillingCount = 0;
				nowSkillSet = -1;
				nextAttack = -1;
				nextAttackComplete = false;

				InitAttack(false, FORWARD);
				return;
			}
			
			nextAttack = skillSetList[ nowSkillSet ][ skillingCount ];
		}
		
		if( nowSkillSet == -1 && nextAttackComplete == false )
		{
			// 스킬셋을 선택
			rand = Random.Range(0, skillSetList.Count );

			nowSkillSet = rand;
			nextAttack = skillSetList[ nowSkillSet ][ skillingCount ];

			SetSkillPing( 13, MonState.BREATH );
			nextAttackComplete = true;
		}
						
		if( nextAttack != -1 )
		{
			ChangeState( MonState.BREATH, false);
		}
    }
	
	void SkillCool_Buff()
	{
		skillcool_buff = true;
	}	
	
	/// <summary>
	/// Only acts once findOK is set. It stops the walk tween where it is and moves on to an attack.
	/// </summary>
	protected override void CheckAttack()
    {
		if( findOK == true )
		{
			tweenPos.enabled = false;

			SelectAttack();
		}
	}
	
	/// <summary>
	/// Records hp before base.Hit so the damage actually taken (nowHP - hp) is reported. In HOLD,
	/// damage is tripled: 50 becomes 150.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
		nowHP = hp;
		if( state == MonState.HOLD )
		{
			_damage *= 3;
		}

		if( bashping == true )
		{
			// Counter hits during bashping: AIR beats EARTH, EARTH beats WATER, FIRE beats AIR,
			// WATER beats FIRE. A counter closes the window and adds 20 to the weak gauge.
			switch( elem )
			{
				case typeElemental.AIR:
					if( elemental == typeElemental.EARTH )
						isSkillHit = true;
					break;
				case typeElemental.EARTH:
					if( elemental == typeElemental.WATER )
						isSkillHit = true;
					break;
				case typeElemental.FIRE:	
					if( elemental == typeElemental.AIR )
						isSkillHit = true;
					break;
				case typeElemental.WATER:
					if( elemental == typeElemental.FIRE )
						isSkillHit = true;
					break;
			}
			
			if( isSkillHit == true )
			{
				bashping = false;
				
				StopSkillPing();	
				
				weakHP += 20f;
				
				GameManager.Instance.enemyhpGuage.SetWeakGuage( weakHP, weakMax );
			}
		}
		else
		{
			// When nothing is planned, each hit has a 10% chance to queue BUFF, provided the
			// 15-second cooldown is over.
			if( nowSkillSet == -1 && nextAttack == -1 )
			{
				rand = Random.Range(0, 100);
				if( rand < 10 )
				{
					if( skillcool_buff == true )
					{
						nextAttack = BUFF;	
						nextAttackComplete = true;
						skillcool_buff = false;
						Invoke( "SkillCool_Buff", 15);
					}									
				}	
			}
		}

		base.Hit( elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa );
		GameManager.Instance.EnemyHit( nowHP - hp );
	}
	
	/// <summary>
	/// Shorthand for GetFinalPower with argument 0.
	/// </summary>
	public float GetFinalPower()
	{
		return GetFinalPower(0);
	}
}
