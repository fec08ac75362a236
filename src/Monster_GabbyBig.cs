/*
 * Runs a large melee monster of the GABBY tribe. A coroutine steps through sprite frames for each
 * state and fires attacks, buffs and a bomb on fixed frames. Update decides what to do next while
 * the monster is in WALK or BREATH, and the Change* overrides set the animation name, frame count
 * and follow-up state. Being hit may roll a pending huddle (a defence stance that adds damage
 * reduction) or a cry (fury buffs), which Update later starts. Timed Invokes of FinishDefence and
 * CallCry end these, and crowd-control states cancel those Invokes and run them at once.
 */
using UnityEngine;
using System.Collections;

public class Monster_GabbyBig : BaseMonster
{
    float hitMove;
    public int targetCol;
    public int targetRow;
    Vector3 dirPos;
    /// <summary>
    /// Last frame index of the "skillattack" animation used by SKILL1.
    /// </summary>
    int skillattacknum;
    int defencenum;
    Vector3 searchAttackPos;
    /// <summary>
    /// Frame of SKILL1 on which the earth bomb is spawned.
    /// </summary>
    int skillCheckFrame;
    /// <summary>
    /// Frame of SKILL0 on which the fury buffs are applied.
    /// </summary>
    int buffCheckFrame;
    /// <summary>
    /// Roll thresholds out of 100, and per_cry includes per_huddle. For example, huddle 10 and fury
    /// 15 give per_cry 25, so rolls 0-9 pick huddle and 10-24 pick cry.
    /// </summary>
    int per_huddle;
    int per_cry;
    /// <summary>
    /// The next* flags mean a skill was rolled but not started yet. The call* flags mean the skill
    /// is running until its timer or an interrupt clears them, and while any of the four is set Hit
    /// rolls nothing.
    /// </summary>
    bool callCry;
    bool callHuddle;
    bool nextCry;
    bool nextHuddle;
    /// <summary>
    /// Set only while the huddle bonus is in damagereduction, so FinishDefence removes the bonus
    /// once even when it runs twice.
    /// </summary>
    bool huddleActive;
    Bullet_Bomb bulletBomb;

    public override void OnceInit()
    {
        base.OnceInit();
        callCheckEnemy = true;

        searchXvalue = 130;

        airType = "short";
        

        tribeType = UnitTribe.GABBY;
        attackLength = "short";
        monNameStr = "gabbybig";

        // The shader is replaced on the materials of the collection stored in DataBase, before
        // both sprites are pointed at that same collection.
        for (int i = 0; i < DataBase.Instance.gameCollect[string.Concat("monster_", monNameStr)].materials.Length; i++) {
            DataBase.Instance.gameCollect[string.Concat("monster_", monNameStr)].materials[i].shader = Shader.Find ("tk2d/BlendVertexColor");
        }

        thisSprite.Collection = DataBase.Instance.gameCollect[string.Concat("monster_", monNameStr)];
        bashSprite.Collection = DataBase.Instance.gameCollect[string.Concat("monster_", monNameStr)];
        knockNextState = MonState.WALK;
        attackCheckFrame = 10;
        skillCheckFrame = 10;
        buffCheckFrame = 5;
        walknum = 16;
        hitnum = 9;
        attacknum = 16;
        idlenum = 15;
        breathnum = 19;
        skillattacknum = 18;
        defencenum = 10;
        spriteWidth = 161;
        spriteHeight = 210;
        width = 304;
        height = 349;

        // The int casts truncate the table values. per_cry is stored as a running sum so Hit can
        // use a single roll for both skills.
        per_huddle = (int)DataBase.Instance.monHaveList[monNameStr + "_huddle"];
        per_cry = per_huddle + (int)DataBase.Instance.monHaveList[monNameStr + "_fury"];
            
        deadPos = new Vector3(-3, 92, 0);

        gameObject.SetActive(false);
    }

    public override void Init()
    {
        base.Init();
        initloopTime = 0.05f;
        initSkillHit = true;
        callCry = false;
        nextCry = false;
        callHuddle = false;
        nextHuddle = false;
        huddleActive = false;
        // nextAttack -1 means no attack has been chosen yet, and nextAttackComplete false lets
        // SelectAttack pick again.
        nextAttack = -1;
        nextAttackComplete = false;
        nextState = MonState.WALK;
        AudioManager.Instance.Play (31, false, "voice", 3, -1, false, 0);
    }

    /// <summary>
    /// Runs either from the Invoke scheduled when fury is applied or directly when a crowd-control
    /// state interrupts. In both cases Hit can roll skills again afterwards.
    /// </summary>
    void CallCry()
    {
        callCry = false;
        nextCry = false;
    }

    void CallHuddld()
    {
        callHuddle = false;
        nextHuddle = false;
    }

    /// <summary>
    /// Each tick advances num. Some states hold a frame instead of advancing, and the frame after
    /// maxnum wraps to 0 and switches to nextState, so frames 0 through maxnum are shown.
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        while (true) {
            yield return new WaitForSeconds (loopTime);
            num++;

            if(state == MonState.AIRBORNE) {
                // While airboneState is 0 the animation holds on frame 5. Once it is 1 it holds on
                // the last hit frame, until something outside this loop changes the state.
                if(num >= 5 && airboneState == 0) {
                    num = 5;
                }
                if(num >= hitnum && airboneState == 1) {
                    num = hitnum;
                }
            }

            if (state == MonState.KNOCKBACK && num > 5) {
                num = 5;
            }

            if(state == MonState.STUN && num > 5) {
                num = 5;
            }

            if(state == MonState.ICICLE && num > 5) {
                num = 5;
            }

            if(state == MonState.WATERBALL && num > 5) {
                num = 5;
            }

            // WAKE holds frame 5 until moveRootTrans returns to zero, and only then plays out to
            // the end.
            if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) {
                num = 5;
            }

            // Fury raises power and move speed for fury_time, and CallCry is scheduled for the
            // same delay, so no new cry can be rolled before the buffs run out.
            if(state == MonState.SKILL0 && num == buffCheckFrame) {
                AddBuff(UnitBuffType.POWER_PER, DataBase.Instance.monSkillData["fury_power"], DataBase.Instance.monSkillData["fury_time"], true);
                AddBuff(UnitBuffType.MOVESPEED_PER, DataBase.Instance.monSkillData["fury_speed"], DataBase.Instance.monSkillData["fury_time"], true);                
                Invoke ("CallCry", DataBase.Instance.monSkillData["fury_time"]);
                nextAttack = -1;
                nextAttackComplete = false;          
            }

            if(state == MonState.ATTACK && num == attackCheckFrame) {
                AudioManager.Instance.Play (32, false, "voice", 3, -1, false, 0);
                Attack(0f);
                rand = UnityEngine.Random.Range (0, 100);
                // After the normal hit lands, there is a second roll against the "_overdue" chance
                // that knocks the current enemy back. It is skipped under NOSKILL or when there is
                // no enemyScript.
                if(rand < DataBase.Instance.monHaveList[monNameStr + "_overdue"] && !IsBuff(UnitBuffType.NOSKILL) && enemyScript != null) {
                    enemyScript.KnockbackSet(-1, 0.01f, false, 0f, false);
                }
                // Resetting attack readiness here makes BREATH wait for SetAttackPossibleInit
                // before swinging again.
                attackPossible = false;
                SetAttackPossibleInit();
                nextAttack = -1;
                nextAttackComplete = false; 
            }               

            if(state == MonState.SKILL1 && num == skillCheckFrame) {
                AudioManager.Instance.Play (32, false, "voice", 3, -1, false, 0);
                AttackBuffCheck();

                // If the "boom" pool returns -1, no bomb is spawned, but nextAttack is still reset
                // below so the monster does not get stuck waiting.
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
                if(bulletNum != -1) 
                {                   
                    // The bomb is placed 120 units left of the monster, on the side it walks
                    // toward, and its sprite is drawn 108 units below that point.
                    searchAttackPos = trans.localPosition + Vector3.left * 120;
                    bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                    bulletBomb.Init(elemental, attackType, this, searchAttackPos, searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "earth_small_", 12, 0.03f, true, false, false);    
                    bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(DataBase.Instance.monSkillData["powerearth"]), "Airborne", 0, 0);
                    bulletBomb.SetUpTurn(string.Empty, 180);
                    bulletBomb.SetSpritePos(Vector3.up * -108);
                    bulletBomb.SetColNumber(5);
                    bulletBomb.SetCollider(Vector3.zero, new Vector3(103, 55, 1));
                    bulletBomb.SetEgnoreGate();           
                } 

                nextAttack = -1;
                nextAttackComplete = false; 
            }     

            if (num > maxnum) {
                num = 0;
                SetAttackPossibleInit();

                // A finished HIT goes back to WALK when there is no enemy, otherwise to BREATH.
                // Every other state goes to the nextState its Change* method set.
                if(state == MonState.HIT) {
                    if(enemy == null) {
                        ChangeState(MonState.WALK, false);
                    } else {
                        ChangeState(MonState.BREATH, false);
                    }
                } else {
                    ChangeState (nextState, false);
                }
            }
            thisSprite.SetSprite (stateStr + "_" + num);
            if(bashSpriteLife) {
                bashSprite.SetSprite (stateStr + "_" + num);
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

    /// <summary>
    /// Cry reuses the idle animation. The buffs come from the frame check in AnimationLoop, and the
    /// monster then returns to BREATH.
    /// </summary>
    public override bool ChangeSkill0()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.BREATH;
        return true;
    }

    public override bool ChangeWalk()
    {
        ChangeStateInit();
        stateStr = "walk";
        maxnum = walknum;
        // Walking ticks every 0.02 seconds, faster than initloopTime.
        loopTime = 0.02f;
        nextAttack = -1;
        nextAttackComplete = false;
        nextState = MonState.WALK;
        return true;
    }  

    public override bool ChangeSkill1()
    {
        ChangeStateInit();
        stateStr = "skillattack";
        maxnum = skillattacknum;
        nextState = MonState.WALK;
        return true;
    }

    public override bool ChangeKnockBack()
    {   
        // The same guard appears in every crowd-control entry below: a monster already in one of
        // these six states ignores a new one, and the method returns false.
        if (state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        base.ChangeKnockBack();
        stateStr = "hit";
        maxnum = hitnum;
        pos = trans.localPosition;            

        // Pending timers are cancelled and their handlers run now, which removes the huddle damage
        // reduction and frees the skill flags. nextState is assigned afterwards because
        // FinishDefence sets it to WALK.
        CancelInvoke("FinishDefence");
        FinishDefence();
        CancelInvoke("CallCry");
        CallCry();            
        
        nextState = MonState.WAKE;
        return true;
    }

    public override void HitSound()
    {
        AudioManager.Instance.Play (33, false, "voice", 3, -1, false, 0);
    }

    public override bool ChangeHit()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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
        GameManager.Instance.AddSupportHunt("gabbybig", 1);
        
        return true;
    }

    public override bool ChangeAttack()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "attack"; 
        maxnum = attacknum;
        nextState = MonState.BREATH;      
        return true;
    }

    /// <summary>
    /// The defence animation loops because nextState is SKILL2. It keeps looping until
    /// FinishDefence changes nextState to WALK after huddle_time, and then the current cycle
    /// finishes and the monster walks.
    /// </summary>
    public override bool ChangeSkill2()
    {
        ChangeStateInit();
        stateStr = "defence"; 
        maxnum = defencenum;
        nextState = MonState.SKILL2;
        isSkillHit         = false;

        huddleActive = true;
        // For example, a reduction of 0 plus a huddle_damage of 30 gives 30 until FinishDefence
        // subtracts the 30 again.
        damagereduction += DataBase.Instance.monSkillData["huddle_damage"];
        BashScaleUp();
        
        Invoke ("FinishDefence", DataBase.Instance.monSkillData["huddle_time"]);
        
        return true;
    }

    void FinishDefence()
    {
        CallHuddld();
        nextAttack = -1;
        nextAttackComplete = false;
        // If the timer and an interrupt both reach this method, the guard stops the reduction
        // being subtracted twice, which would otherwise leave it below its starting value.
        if (huddleActive) {
            huddleActive = false;
            damagereduction -= DataBase.Instance.monSkillData["huddle_damage"];
        }
        nextState = MonState.WALK;            
    }

    public override bool ChangeBreath()
    {
        ChangeStateInit();
        stateStr = "breath";
        maxnum = breathnum;
        // BREATH repeats itself, and only Update or a hit moves the monster out of it.
        nextState = MonState.BREATH;
        return true;
    }

    public override bool ChangeAirborne()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";     
        maxnum = hitnum;
        nextState = MonState.WALK;            

        CancelInvoke("FinishDefence");
        FinishDefence();
        CancelInvoke("CallCry");
        CallCry();

        // AirboneMove drives the motion, while AnimationLoop holds frames according to
        // airboneState.
        StartCoroutine ("AirboneMove");
        return true;
    }

    public override bool ChangeStun()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;

        CancelInvoke("FinishDefence");
        FinishDefence();
        CancelInvoke("CallCry");
        CallCry();

        nextState = MonState.WAKE;
        return true;
    }

    public override bool ChangeIcicle()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;

        CancelInvoke("FinishDefence");
        FinishDefence();
        CancelInvoke("CallCry");
        CallCry();

        nextState = MonState.WAKE;
        return true;
    }

    public override bool ChangeWaterBall()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        CancelInvoke("FinishDefence");
        FinishDefence();
        CancelInvoke("CallCry");
        CallCry();

        return true;
    }

    public override bool ChangeWake()
    {
        // Only a repeated WAKE is refused, unlike the other crowd-control entries.
        if (state == MonState.WAKE)
        {
            return false;
        }
        ChangeStateInit();
        base.ChangeWake();
        knockNextState      = MonState.WALK;
        return true;
    }
    
    void Update()
    {
        BaseUpdate();
        #region State Process
        switch (state)
        {
        // Priority in BREATH is a pending huddle first, then a pending cry, then normal attack
        // selection. The nextAttack codes are 0 for a normal attack, 1 for the earth bomb
        // (SKILL1), 2 for cry (SKILL0) and 3 for huddle (SKILL2).
        case MonState.BREATH:
            if(nextHuddle) {
                nextHuddle = false;
                callHuddle = true;
                nextAttack = 3;
                nextAttackComplete = true;
                isSkillHit         = false;
                SetSkillPing(3, MonState.NONE);
            } else if(nextCry) {
                nextCry = false;
                callCry = true;
                nextAttack = 2;
                nextAttackComplete = true;
                isSkillHit         = false;
                SetSkillPing(3, MonState.NONE);
            } else {
                switch(nextAttack) {
                    case -1:
                        if (attackPossible)
                        {
                            if(helloPlayer) {
                                ChangeState(MonState.ATTACK, false);
                            } else if (enemy == null)
                            {
                                nextState = MonState.WALK;
                            }
                            else
                            {
                                SelectAttack();
                            }                            
                        }
                        else
                        {
                            if(enemy == null && !helloPlayer) {
                                ChangeState(MonState.WALK, false);
                            } 
                        }
                    break;
                    case 1:
                        // Skills 1 to 3 wait while bashping is true and start on the first Update
                        // after it clears.
                        if(!bashping) {
                            ChangeState(MonState.SKILL1, false);
                        }
                        break;
                    case 2:
                        if(!bashping) {
                            ChangeState(MonState.SKILL0, false);
                        }                        
                        break;
                    case 3:
                        if(!bashping) {
                            ChangeState(MonState.SKILL2, false);
                        }                        
                        break;
                    case 0:
                        if(attackPossible)
                        {
                            ChangeState(MonState.ATTACK, false);
                        }
                        break;
                }
                break;
            }
            break;
        case MonState.WALK:
            // Seeing an enemy or the player stops walking before any pending skill is checked. The
            // skill is then started from BREATH.
            if (enemy || helloPlayer)
            {
                ChangeState(MonState.BREATH, false);
            }
            else if(nextHuddle) {
                nextHuddle = false;
                callHuddle = true;
                nextAttack = 3;
                nextAttackComplete = true;
                isSkillHit         = false;
                SetSkillPing(3, MonState.BREATH);
            } else if(nextCry) {
                nextCry = false;
                callCry = true;  
                nextAttack = 2;
                nextAttackComplete = true;
                isSkillHit         = false;
                SetSkillPing(3, MonState.BREATH);
            } else
            {
                pos = trans.localPosition;
                // The monster moves left by speed times the frame time, scaled by the game speed.
                // For example, speed 60, delta 0.02 and scale 1 give 1.2 units per frame.
                pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;

                // Outside the "infinity" stage the monster stops at x = -350.
                if(DataBase.Instance.selectstage != "infinity" && pos.x < -350) {
                    pos.x = -350;
                }     
                trans.localPosition = pos;
                SetTrackScale(pos);
            }              
            break;
        }
        #endregion
    }

    public override void SetPositionNow(int _row, int _col)
    {
        pos = GetSetPos(_row, _col);
        row = _row;
        trans.localPosition = pos;
        SetSpriteDepth(false, -1);
        SetTrack(row);
        isSkillHit = false;
        nextState = MonState.BREATH;

        // This overload also plays the "dead" effect and starts HitAnimation, and sets nextState
        // to BREATH so the monster appears ready to act.
        SetEffect("dead", 0, -9999);
        StartCoroutine("HitAnimation");
        SetTrackScale(pos);
    }

    public override void SetPositionNow(Vector3 pos, int _row, bool _reserv)
    {
        row = _row;
        SetTrack(row);
        trans.localPosition = pos;
        SetSpriteDepth(false, -1);
        SetTrackScale(pos);
    }

    public override void SetPosition(int _row, int _col)
    {
        pos = GetSetPos(_row, _col);             
        row = _row;
        targetRow = _row;
        targetCol = _col;
        // Integer division groups rows by three: rows 0-2 give track 0 and rows 3-5 give track 1.
        targetTrack = targetRow / 3;
        trans.localPosition = pos;
        SetSpriteDepth(false, -1);
        SetTrack(row);
        SetTrackScale(pos);
    }

    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
        // The roll happens before base.Hit applies damage, and only when no huddle or cry is
        // pending or running. For example, with per_huddle 10 and per_cry 25, a roll of 17 queues
        // a cry, but only if the monster has no buffs at all.
        if(!nextHuddle && !nextCry && !callHuddle && !callCry) {
            rand = UnityEngine.Random.Range (0, 100);
            if(rand < per_huddle && !IsBuff(UnitBuffType.NOSKILL)) {
                nextHuddle = true;                  
            } else if(rand < per_cry && !IsBuff(UnitBuffType.NOSKILL) && buffList.Count == 0) {
                nextCry = true;     
            }  
        }
        base.Hit (elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
    }

    /// <summary>
    /// A new attack is chosen only when none is pending. Otherwise the monster returns to BREATH,
    /// where Update acts on the stored choice. helloPlayer is cleared on every call.
    /// </summary>
    void SelectAttack()
    {
        if(!nextAttackComplete) {
            rand = UnityEngine.Random.Range (0, 100);
            // A roll below the "_powerearth" chance picks the earth bomb, unless NOSKILL is
            // active.
            if(rand < DataBase.Instance.monHaveList[monNameStr + "_powerearth"] && !IsBuff(UnitBuffType.NOSKILL)) {
                nextAttack = 1;
            } else {
                nextAttack = 0;
            }
            nextAttackComplete = true;

            switch(nextAttack) {   
                case 0:      
                    if(attackPossible)
                    {
                        ChangeState(MonState.ATTACK, false);
                    } else
                    {
                        ChangeState(MonState.BREATH, false);
                    }
                    break;
                case 1:
                    // The earth bomb is not started here. Update's case 1 enters SKILL1 once
                    // bashping is false.
                    SetSkillPing(3, MonState.BREATH);
                    break;
            }    
        } else {
            ChangeState(MonState.BREATH, false);
        }
        helloPlayer = false;
    }

    /// <summary>
    /// Attack checks from the base class are routed through the same random selection.
    /// </summary>
    protected override void CheckAttack()
    {
        SelectAttack();
    }
}
