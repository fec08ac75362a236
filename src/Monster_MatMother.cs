/*
 * A monster unit that walks left along its track row, stops once at the x of its assigned column,
 * and then fights from a looping breath state. A coroutine (AnimationLoop) steps the frame
 * counter, holds frames during disabled states, lands the attack on a set frame, and moves to
 * nextState when a clip ends. Each Hit may roll a self-heal. Update turns that roll into a skill
 * ping, and once bashping clears it starts a repeating HPRestore and idles. Every crowd-control
 * state change and the end of HPRestore call FinishHeal, which clears the shared heal flags
 * (nextheal, callheal, bash, hpCount).
 */
using UnityEngine;
using System.Collections;

public class Monster_MatMother : BaseMonster {
    /// <summary>
    /// Set the first time the unit reaches its column in WALK, so it enters IDLE0 only once per
    /// spawn; Init resets it.
    /// </summary>
    bool idleOnce;
    float hitMove;
    /// <summary>
    /// Column given to SetPosition or SetPositionNow; the walk stops at x = 640 - 55*targetCol, so
    /// column 4 stops at x 420.
    /// </summary>
    int targetCol;

    #region == 스킬 ==

    // 회복 스킬
    bool callheal;
    /// <summary>
    /// Counts HPRestore ticks since the current heal began; it is compared against heal_time.
    /// </summary>
    int hpCount;
    /// <summary>
    /// Set by a successful roll in Hit and consumed in Update, which clears it and sets callheal
    /// instead.
    /// </summary>
    bool nextheal;

    #endregion

    public Monster_MatMother()
    {
    }

	public override void OnceInit()
	{
		base.OnceInit ();

		callCheckEnemy = true;
		searchXvalue = 120;
		airType = "short";
		tribeType = UnitTribe.MAT;
		attackLength = "short";
		monNameStr = "matmother";

		// The collection key is built from monNameStr, so the name must be assigned first; the
		// same collection is then given to both sprites.
		foreach( Material material in DataBase.Instance.gameCollect["monster_"+monNameStr].materials)
		{
			material.shader = Shader.Find( "tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		knockNextState = BaseUnit.MonState.WALK;
		attackCheckFrame = 7;
		walknum = 15;
		hitnum = 9;
		attacknum = 12;
		idlenum = 17;
		breathnum = 18;
		spriteWidth = 139;
		spriteHeight = 99;
		width = 156;
		height = 113;
		deadPos = new Vector3( -5, 47, 0);

		// 개별 컴포넌트 초기화
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Per-spawn reset of the heal flags, so a reused unit does not start in the middle of a heal.
	/// </summary>
	public override void Init()
	{
		base.Init();

		initloopTime = 0.05f;
		initSkillHit = true;
		nextState = BaseUnit.MonState.WALK;
		nextheal = false;
		bash = false;
		callheal = false;
		hpCount = 0;
		idleOnce = false;
		AudioManager.Instance.Play( 54, false, "voice", 3);
	}

    protected override IEnumerator AnimationLoop()
    {
		while(true)
		{
			yield return new WaitForSeconds( loopTime);
			num++;

			// 특수 애니메이션 제한 ///////////////////////
			// 공중에 떠있음 ( 1타 0 ~ 4 프레임), 지면에 붙음(1타 5 프레임)
			if( state == BaseUnit.MonState.AIRBORNE) {
				// While airboneState is 0 the clip holds on frame 5; once it is 1 the clip plays
				// on to hitnum (9) and holds there.
				if(num >= 5 && airboneState == 0) { num = 5;	}
				if(num >= hitnum && airboneState == 1) { num = hitnum;	}
			}
			// 넉백 ( 1타 0 ~ 4 )
			if( state == MonState.KNOCKBACK && num > 5) { num = 5; }
			// 기절 ( 1타 0 ~ 4 )
			if( state == MonState.STUN && num > 5) { num = 5;	}
			// 얼음 ( 1타 0 ~ 4 )
			if( state == MonState.ICICLE && num > 5) { num = 5;	}
			// 물폭탄 ( 1타 0 ~ 4 )
			if( state == MonState.WATERBALL && num > 5) { num = 5;	}
			// 기상 ( 1타 0 ~ 4 )
			if( state == BaseUnit.MonState.WAKE && num > 5)
			{
				// WAKE holds frame 5 only while moveRootTrans is still displaced; once it is back
				// at zero, frames run on to maxnum and the loop calls ChangeState(nextState).
				if( moveRootTrans.localPosition != Vector3.zero)
					num = 5;
			}
			// 특수 애니메이션 제한 ///////////////////////

			if( state==BaseUnit.MonState.ATTACK && num==attackCheckFrame)
			{
				AudioManager.Instance.Play( 55, false, "voice", 3);
				Attack(0);
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}

			// For example, walk (walknum 15) shows frames 0 to 15, then resets to 0 and calls
			// ChangeState(nextState, false); WALK's nextState is WALK, so the clip loops.
			if( num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				ChangeState(nextState, false);
			}
			thisSprite.SetSprite(stateStr+"_"+num);
		}


    }

    public override bool ChangeIdle0()
    {
        ChangeStateInit();

        stateStr = "idle";
        maxnum = idlenum;
        nextState = BaseUnit.MonState.WALK;
        return true;
    }

    public override bool ChangeIdle1()
    {
        ChangeStateInit();

        stateStr = "breath";
        maxnum = breathnum;
        isSkillHit = false;
        // nextState is IDLE1, so the breath clip repeats until HPRestore calls ChangeState(WALK).
        nextState = BaseUnit.MonState.IDLE1;
        return true;
    }

    public override bool ChangeWalk()
    {
        ChangeStateInit();

        stateStr = "walk";
        maxnum = walknum;
        loopTime = 0.02f;
        nextAttack = -1;
        // Resets the rotation tween to zero with zero duration, which clears any tilt left from an
        // earlier state.
        moveRot.ResetToBeginning();
        moveRot.from.Set(0, 0, 0);
        moveRot.to.Set(0, 0, 0);
        moveRot.duration = 0;
        moveRot.PlayForward();
        nextState = BaseUnit.MonState.WALK;
        return true;
    }

    public override bool ChangeKnockBack()
    {
        // Refused while already airborne, waking, knocked back, water-balled, stunned or frozen,
        // so these clips are not restarted.
        if(state==BaseUnit.MonState.AIRBORNE
        || state==BaseUnit.MonState.WAKE
        || state==BaseUnit.MonState.KNOCKBACK
        || state==BaseUnit.MonState.WATERBALL
        || state==BaseUnit.MonState.STUN
        || state==BaseUnit.MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        base.ChangeKnockBack();

        stateStr = "hit";
        maxnum = hitnum;

        // 회복 멈춤
        CancelInvoke("HPRestore");
		// Besides stopping the invoke, this clears the heal flags so the next Hit can roll again.
		FinishHeal();

        nextState = BaseUnit.MonState.WAKE;
        return true;
    }

	public override void HitSound()
	{
		AudioManager.Instance.Play( 56, false, "voice", 3);
	}

    public override bool ChangeHit()
    {
        if(state==BaseUnit.MonState.AIRBORNE
        || state==BaseUnit.MonState.WAKE
        || state==BaseUnit.MonState.KNOCKBACK
        || state==BaseUnit.MonState.WATERBALL
        || state==BaseUnit.MonState.STUN
        || state==BaseUnit.MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        // A plain hit returns to BREATH and, unlike the crowd-control changes, does not cancel a
        // running heal.
        nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    public override bool ChangeDead()
    {
        ChangeStateInit();

        base.ChangeDead();

        thisSprite.gameObject.SetActive(false);

		// 서포트 헌터
		GameManager.Instance.AddSupportHunt("matmother",1);

        return true;
    }

    public override bool ChangeAttack()
    {
        if(state==BaseUnit.MonState.AIRBORNE
        || state==BaseUnit.MonState.WAKE
        || state==BaseUnit.MonState.KNOCKBACK
        || state==BaseUnit.MonState.WATERBALL
        || state==BaseUnit.MonState.STUN
        || state==BaseUnit.MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "attack";
        maxnum = attacknum;
        // Returning to BREATH lets Update decide from there whether to attack again or walk.
        nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    public override bool ChangeBreath()
    {
        ChangeStateInit();
        stateStr = "breath";
        maxnum = breathnum;
        // Breath loops on itself; only Update or CheckAttack move the unit out of it.
        nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    public override bool ChangeAirborne()
    {
        if(state==BaseUnit.MonState.AIRBORNE
        || state==BaseUnit.MonState.WAKE
        || state==BaseUnit.MonState.KNOCKBACK
        || state==BaseUnit.MonState.WATERBALL
        || state==BaseUnit.MonState.STUN
        || state==BaseUnit.MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = BaseUnit.MonState.WALK;
        StartCoroutine( "AirboneMove");

        // 회복 멈춤
        CancelInvoke("HPRestore");
		FinishHeal();

        return true;
    }

    public override bool ChangeStun()
    {
        if(state==BaseUnit.MonState.AIRBORNE
        || state==BaseUnit.MonState.WAKE
        || state==BaseUnit.MonState.KNOCKBACK
        || state==BaseUnit.MonState.WATERBALL
        || state==BaseUnit.MonState.STUN
        || state==BaseUnit.MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = BaseUnit.MonState.WAKE;

        // 회복 멈춤
        CancelInvoke("HPRestore");
		FinishHeal();

        return true;
    }

    public override bool ChangeIcicle()
    {
        if(state==BaseUnit.MonState.AIRBORNE
        || state==BaseUnit.MonState.WAKE
        || state==BaseUnit.MonState.KNOCKBACK
        || state==BaseUnit.MonState.WATERBALL
        || state==BaseUnit.MonState.STUN
        || state==BaseUnit.MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = BaseUnit.MonState.WAKE;

        // 회복 멈춤
        CancelInvoke("HPRestore");
        FinishHeal();

        return true;
    }

    public override bool ChangeWaterBall()
    {
        if(state==BaseUnit.MonState.AIRBORNE
        || state==BaseUnit.MonState.WAKE
        || state==BaseUnit.MonState.KNOCKBACK
        || state==BaseUnit.MonState.WATERBALL
        || state==BaseUnit.MonState.STUN
        || state==BaseUnit.MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = BaseUnit.MonState.WAKE;

        // 회복 멈춤
        CancelInvoke("HPRestore");
        FinishHeal();

        return true;
    }

    public override bool ChangeWake()
    {
        // Re-entering WAKE is refused so the wake clip is not reset.
        if(state==BaseUnit.MonState.WAKE) return false;

        ChangeStateInit();

        base.ChangeWake();
        return true;
    }

    /// <summary>
    /// Only BREATH and WALK have per-frame logic; other states advance through AnimationLoop and
    /// their nextState.
    /// </summary>
    void Update()
    {
        BaseUpdate();

        switch(state)
        {
            case BaseUnit.MonState.BREATH :
			    // Starting a heal sets callheal and bash, so the following frames take the else
			    // branch and wait for bashping to clear.
			    if( nextheal)
			    {
				    // 회복 시작
				    callheal = true;
				    nextheal = false;
				    bash = true;
                    isSkillHit = false;
				    SetSkillPing( 3, BaseUnit.MonState.NONE);
			    }
                else
				if( !callheal && !bash)
				{
                    // The unit attacks when an attack is possible and it has a target or
                    // helloPlayer is set; with neither, only nextState becomes WALK, so the
                    // current breath clip finishes first.
                    if( attackPossible)
                    {
                        if(helloPlayer)
                        {
                            ChangeState( MonState.ATTACK);
                        }
                        else if( enemy==null)
                        {
                            nextState = MonState.WALK;
                        }
                        else
                        {
                            ChangeState( MonState.ATTACK);
                        }
                    }
                    else if( enemy==null && !helloPlayer)
                    {
                        ChangeState( MonState.WALK);
                    }
				}
				else
				{
					// When bashping clears, the rotation is zeroed, HPRestore is scheduled after
					// 0.1 s and then every 1 s, and the unit idles in the IDLE1 breath loop.
					if(!bashping)
					{
						bash = false;

						moveRot.ResetToBeginning();
						moveRot.from.Set(0, 0, 0);
						moveRot.to.Set(0, 0, 0);
						moveRot.duration = 0;
						moveRot.PlayForward();

						InvokeRepeating("HPRestore",0.1f,1.0f);
						ChangeState( MonState.IDLE1);
					}
				}
                break;

            case BaseUnit.MonState.WALK :
			    if( nextheal)
			    {
				    // 회복 시작
				    callheal = true;
				    nextheal = false;
				    bash = true;
                    isSkillHit = false;
				    // The same heal start as in BREATH, but the ping is given BREATH rather than
				    // NONE.
				    SetSkillPing( 3, MonState.BREATH);
			    }
                else
				if( enemy || helloPlayer)
				{
					ChangeState(MonState.BREATH);
				}
				else
				{
					pos = trans.localPosition;
					// With targetCol 4 the unit stops at x <= 420 once; after that, idleOnce is
					// true and it keeps walking left.
					if( pos.x <= 640 - 55*targetCol && !idleOnce)
					{
						idleOnce = true;
						// 도착후 전투대기 상태 진입
						ChangeState(MonState.IDLE0);
					}
					else
					{
						// Steps are scaled by deltaTime, speed and gameTimeScale, so the game's
						// time scale also speeds up or slows down the walk.
						pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;

						// 적 타워 공격
						if( DataBase.Instance.selectstage != "infinity" && pos.x < -350)
						{
							pos.x = -350;
						}
						trans.localPosition = pos;
					}
				}
                break;
        }
    }

    /// <summary>
    /// No heal roll is made while a heal is pending or running. Random.Range(0,100) yields 0 to 99
    /// and the test is &lt;=, so a chance of 30 passes on 31 of the 100 values.
    /// </summary>
    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
		if( !nextheal && !callheal)
		{
			rand = Random.Range(0,100);
			if( rand <= DataBase.Instance.monHaveList[monNameStr+"_heal"])
			{
				nextheal = true;
			}
		}

		base.Hit( elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
    }


	/// <summary>
	/// Clears all heal state and stops the repeating invoke; it is shared by the crowd-control
	/// changes and the end of HPRestore.
	/// </summary>
	void FinishHeal()
	{
		bash = false;
		hpCount = 0;
		nextheal = false;
		callheal = false;

		CancelInvoke("HPRestore");
	}

	void HPRestore()
	{
		// Each tick restores 2% of maxhp, so with maxhp 1000 it restores 20 per second.
		Heal(maxhp*0.02f);
		hpCount++;

		// The heal ends after heal_time ticks or at full HP; any overshoot is clamped to maxhp
		// before the unit walks on.
		if( hpCount >= DataBase.Instance.monSkillData["heal_time"] || hp >= maxhp )
		{
			// HP회복 종료
			if( hp > maxhp)
			{
				// 최고치 보정
				hp = maxhp;
			}

			FinishHeal();

            ChangeState(MonState.WALK);
		}
	}

    /// <summary>
    /// Places the unit directly on its column, x = 640 - 55*col (column 2 gives 530), with y taken
    /// from the row's track.
    /// </summary>
    public override void SetPositionNow(int _row, int _col)
    {
        pos = Vector3.zero;
        pos.x = 640 - _col*55;
        pos.y = GameManager.Instance.monTrackY[_row];

        row = _row;
        SetTrack(row);

        // Stored so that WALK stops at this same column's x.
        targetCol = _col;

        moveRot.ResetToBeginning();
        moveRot.from.Set(0, 0, 0);
        moveRot.to.Set(0, 0, 0);
        moveRot.duration = 0;
        moveRot.PlayForward();

        trans.localPosition = pos;

        SetSpriteDepth(false, -1);
		SetTrackScale( pos);
    }

    public override void SetPosition(int _row, int _col)
    {
        // Unlike SetPositionNow, the start comes from GetSetPos; targetCol still sets where the
        // walk will stop.
        pos = GetSetPos(_row, _col);

        row = _row;
        SetTrack(row);

        targetCol = _col;

        moveRot.ResetToBeginning();
        moveRot.from.Set(0, 0, 0);
        moveRot.to.Set(0, 0, 0);
        moveRot.duration = 0;
        moveRot.PlayForward();

        trans.localPosition = pos;

        SetSpriteDepth(false, -1);
		SetTrackScale( pos);
    }

    protected override void CheckAttack()
    {
        // nextAttack is set to 0, then the unit attacks if it can and otherwise waits in BREATH.
        nextAttack = 0;
        if(attackPossible)
        {
            ChangeState(BaseUnit.MonState.ATTACK);
        }
        else
        {
            ChangeState(BaseUnit.MonState.BREATH);
        }
    }
}
