/*
 * Drives a large goblin that walks left along its track, pauses once at its assigned column, and
 * attacks by spawning bomb bullets instead of striking directly. OnceInit sets fixed sprite, frame
 * and size data, and Init resets the per-spawn flags. Each frame, Update picks the next state from
 * enemy and player contact. The AnimationLoop coroutine advances frames, fires the bombs on fixed
 * frames and switches state when a clip ends, reading the stateStr, maxnum and nextState that each
 * Change method sets. Airborne, knockback, stun, icicle and waterball changes are refused with a
 * floating text.
 */
using UnityEngine;
using System.Collections;

public class Monster_GoblinBig : BaseMonster 
{
    public Monster_GoblinBig() : base() {}

    /// <summary>
    /// Set when the walk first reaches the target column, so the IDLE0 pause happens only once per
    /// spawn; Init clears it.
    /// </summary>
    bool idleOnce;
    /// <summary>
    /// Column given at placement; the walk pauses at x = 640 - 55 * targetCol, so column 4 gives x
    /// 420.
    /// </summary>
    int targetCol;
    /// <summary>
    /// Second attack frame; a second bomb is spawned here, after the one at attackCheckFrame.
    /// </summary>
    int knockbackFrame;
    /// <summary>
    /// Extra effect passed to each bomb: "Airborne" when the explosive roll succeeds, otherwise
    /// empty.
    /// </summary>
    string typestr;
    Bullet_Bomb bulletBomb;

	#region 몬스터 초기화 관련
    public override void OnceInit()
    {
        base.OnceInit( );
		callCheckEnemy = true;
        searchXvalue = 200.0f;
		airType = "short";
		tribeType = UnitTribe.GOBLIN;
        attackLength = "short";    
        monNameStr = "goblinbig";

        // The shader is replaced on every material of the shared collection, so the change reaches
        // every sprite using that collection, not only this one.
        for( int i=0; i < DataBase.Instance.gameCollect[ "monster_" + monNameStr ].materials.Length; i++) {
            DataBase.Instance.gameCollect[ "monster_" + monNameStr ].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }

        thisSprite.Collection = DataBase.Instance.gameCollect[ "monster_" + monNameStr ];
        bashSprite.Collection = DataBase.Instance.gameCollect[ "monster_" + monNameStr ];

        knockNextState = MonState.WALK; //넉백시 다음 스테이트를 뭘로 하냐.    

        attackCheckFrame = 5; //때리는 타이밍.
        knockbackFrame = 11;

        // These are the last frame indices of each clip; AnimationLoop ends a clip once num passes
        // them, so a walk of 21 plays frames 0 to 21.
        walknum = 21;        
        hitnum = 9;
        attacknum = 21;
        idlenum = 20;
        breathnum = 22;
        spriteWidth = 149;
        spriteHeight = 170;
        thisSprite = moveRoot.transform.Find ("sprite").GetComponent<tk2dSprite>();
        width = 403;
        height = 304;
        bashPos = new Vector3 ( 3.0f,70.0f,0.0f );
        deadPos = new Vector3 ( 4.0f,85.0f,0.0f );

        // The object stays inactive after this one-time setup.
        this.gameObject.SetActive ( false );
    }

    public override void Init()
    {        
        base.Init( );    
        initSkillHit = true;
        initloopTime = 0.05f;

        // Sets the egnore flags for five conditions. Separately, the Change methods for those same
        // conditions below refuse the change and return false.
        egnore_airborn = true;
        egnore_knockback = true;
        egnore_stun = true;
        egnore_waterball = true;
        egnore_icicle = true;
		// Shows the sprite again and re-enables the collider that ChangeDead turned off, and
		// resets the colour and the one-time idle flag.
		thisSprite.gameObject.SetActive(true);
        thisSprite.color = Color.white;		
        idleOnce = false;
        bodyCollider.enabled = true;

        AudioManager.Instance.Play( 6,false,"voice",3,-1,false,0.0f );     
    }
	#endregion
    
	#region 몬스터 매 프레임 처리 루틴
    /// <summary>
    /// On each loopTime tick, num advances by one and per-state frame holds apply. Attacks fire on
    /// set frames, and the clip ends by switching state once num passes maxnum. The frame drawn is
    /// named stateStr_num, for example "attack_5".
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        while(true)
        {
            yield return new WaitForSeconds(loopTime);
            num++;
            
            // The airborne clip holds at frame 5 while airboneState is 0, and at the last hit
            // frame once it is 1.
            if ( state == MonState.AIRBORNE ) {
                if ( num >= 5 && airboneState == 0 ) {
                    num = 5;
                }

                if ( num >= hitnum && airboneState == 1 ) {
                    num = hitnum;
                }
            } 
            
            if (state == MonState.ATTACK) {
                // At attackCheckFrame a bomb is requested from the bullet manager. When
                // ActiveBullet returns -1, no bomb is made, but the attack bookkeeping below still
                // runs.
                if (num == attackCheckFrame) {
                    AudioManager.Instance.Play( 7,false,"voice",3,-1,false,0.0f );

                    AttackBuffCheck();
                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");

                    if ( bulletNum != -1 ) {
                        // rand runs from 0 to 99, so an explosive chance of 30 gives "Airborne" on
                        // 30 of 100 rolls, unless the NOSKILL buff is on.
                        rand = Random.Range(0,100);

                        if ( rand < DataBase.Instance.monHaveList[monNameStr+"_explosive"] && !IsBuff ( UnitBuffType.NOSKILL ) ) {
                            typestr = "Airborne";
                        }  else {
                            typestr = string.Empty;
                        }

                        bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                        // The bomb starts at the goblin's local position with zero offset and
                        // takes its power from GetFinalPower. Its collider is offset -120 on x,
                        // sized 135 by 70, and scaled by the goblin's x scale.
                        bulletBomb.Init(elemental,attackType,this,trans.localPosition,Vector3.zero,GameManager.Instance.GetAtlas("gameobject"),"alpha",2,0.0f,true,false,false);
                        bulletBomb.SetTargetInfo(bulletNum,"Monster","NotMonster",true,GetFinalPower(),typestr,0,0);
                        bulletBomb.SetOpenCollider();
                        bulletBomb.SetScale ( trans.localScale.x );                        
                        bulletBomb.SetCollider(new Vector3(-120.0f,0.0f,0.0f),new Vector3(135.0f,70.0f,1.0f));
                        bulletBomb.SetEgnoreGate();
                    }

                    // Resets the attack flags, so the next attack has to wait for attackPossible
                    // and a fresh choice.
                    attackPossible = false;
                    SetAttackPossibleInit();
                    nextAttack = -1;
                    nextAttackComplete = false;
                }

                // The same roll and setup repeat at frame 11 for a second bomb. The only
                // difference is the second target tag, "NotMonsterShadow" instead of "NotMonster".
                if (num == knockbackFrame) {
                    AudioManager.Instance.Play( 7,false,"voice",3,-1,false,0.0f );

                    AttackBuffCheck();
                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");

                    if ( bulletNum != -1 ) {
                        rand = Random.Range(0,100);

                        if ( rand < DataBase.Instance.monHaveList[monNameStr+"_explosive"] && !IsBuff ( UnitBuffType.NOSKILL ) ) {
                            typestr = "Airborne";
                        }  else {
                            typestr = string.Empty;
                        }

                        bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                        bulletBomb.Init(elemental,attackType,this,trans.localPosition,Vector3.zero,GameManager.Instance.GetAtlas("gameobject"),"alpha",2,0.0f,true,false,false);
                        bulletBomb.SetTargetInfo(bulletNum,"Monster","NotMonsterShadow",true,GetFinalPower(),typestr,0,0);
                        bulletBomb.SetOpenCollider();                        
                        bulletBomb.SetScale ( trans.localScale.x );
                        bulletBomb.SetCollider(new Vector3(-120.0f,0.0f,0.0f),new Vector3(135.0f,70.0f,1.0f));
                        bulletBomb.SetEgnoreGate();
                    }                    

                    attackPossible = false;
                    SetAttackPossibleInit();
                    nextAttack = -1;
                    nextAttackComplete = false;
                }
            }
            
            // Knockback, stun, icicle and waterball clips hold at frame 5 until something else
            // changes the state.
            if ( state == MonState.KNOCKBACK ) {
                if ( num > 5 ) {
                    num = 5;
                }
            }

            if ( state == MonState.STUN ) {
                if ( num >5 ) {
                    num = 5;
                }
            }

            if ( state == MonState.ICICLE ) {
                if ( num >5 ) {
                    num = 5;
                }
            }

            if ( state == MonState.WATERBALL ) {
                if ( num >5 ) {
                    num = 5;
                }
            }

            // Wake holds at frame 5 until moveRootTrans is back at the origin, then plays on to
            // maxnum.
            if ( state == MonState.WAKE ) {
                if ( num> 5 && moveRootTrans.localPosition != Vector3.zero ) {                    
                    num = 5;
                }
            }

            // At clip end num wraps to 0. A HIT ends in WALK with no enemy and in BREATH
            // otherwise; every other state goes to the nextState set by its Change method.
            if ( num > maxnum ) {            
                num = 0;           
                SetAttackPossibleInit(); 

                if ( state == MonState.HIT ) {
                    if ( enemy == null ) {
                        ChangeState ( MonState.WALK );
                    }  else {
                        ChangeState ( MonState.BREATH );
                    }
                } else {
                    ChangeState( nextState );                    
                }                
            }
            
            thisSprite.SetSprite(stateStr + "_" + num);            
        }
    }
    
    /// <summary>
    /// Idle plays once and goes back to WALK; Update's WALK case enters it at the target column.
    /// </summary>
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
        return true;
    }

    /// <summary>
    /// Refuses knockback: a floating text appears spriteHeight above the goblin and the method
    /// returns false. ChangeAirborne, ChangeStun, ChangeIcicle and ChangeWaterBall below do the
    /// same.
    /// </summary>
    public override bool ChangeKnockBack()
    {                
        //defensive
        DamageEffect demoEffect = GameManager.Instance.dmgMng.Appear ();
        if ( demoEffect != null ) {
            demoEffect.StartAni ( gameObject.name,102,Language.Instance.GetText(206),trans.localPosition + Vector3.up * spriteHeight );            
        } 

        return false;
    }

    public override void HitSound()
    {
        AudioManager.Instance.Play( 8,false,"voice",3,-1,false,0.0f );
    }

    /// <summary>
    /// The hit clip is refused while airborne, waking, knocked back, in waterball, stunned or in
    /// icicle; otherwise it plays for hitnum frames.
    /// </summary>
    public override bool ChangeHit()
    {        
        if ( state == MonState.AIRBORNE || state == MonState.WAKE ||
             state == MonState.KNOCKBACK ||
             state == MonState.WATERBALL ||
             state == MonState.STUN ||
             state == MonState.ICICLE ) {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        state = MonState.BREATH;

        return true;
    }
    
    /// <summary>
    /// After the base death handling, the sprite is hidden, the body collider is disabled and one
    /// goblinbig kill is recorded through AddSupportHunt.
    /// </summary>
    public override bool ChangeDead()
    {        
        ChangeStateInit();
        base.ChangeDead ( );
        
        thisSprite.gameObject.SetActive( false );
        bodyCollider.enabled = false;

        GameManager.Instance.AddSupportHunt( "goblinbig",1 );

        return true;
    }
    
    /// <summary>
    /// Attack is refused in the same six states as ChangeHit. After the attack clip the goblin
    /// returns to BREATH, where Update decides whether to attack again.
    /// </summary>
    public override bool ChangeAttack()
    {
        if ( state == MonState.AIRBORNE || state == MonState.WAKE ||
             state == MonState.KNOCKBACK ||
             state == MonState.WATERBALL ||
             state == MonState.STUN ||
             state == MonState.ICICLE ) {
            return false;
        }

        ChangeStateInit();
        stateStr = "attack";
        maxnum = attacknum;
        nextState = MonState.BREATH;        
        
        return true;
    }

    /// <summary>
    /// Breath repeats on itself until Update changes the state or sets nextState to WALK.
    /// </summary>
    public override bool ChangeBreath()
    {        
        ChangeStateInit();
        stateStr = "breath";
        maxnum = breathnum;        
        nextState = MonState.BREATH;                
        return true;
    }

    public override bool ChangeAirborne()
    {                
        DamageEffect demoEffect = GameManager.Instance.dmgMng.Appear ();
        if ( demoEffect != null ) {
            demoEffect.StartAni ( gameObject.name,102,Language.Instance.GetText(206),trans.localPosition + Vector3.up * spriteHeight );            
        } 

        return false;
    }    

    public override bool ChangeStun()
    {        
        DamageEffect demoEffect = GameManager.Instance.dmgMng.Appear ();
        if ( demoEffect != null ) {
            demoEffect.StartAni ( gameObject.name,102,Language.Instance.GetText(206),trans.localPosition + Vector3.up * spriteHeight );            
        }

        return false;
    }

    public override bool ChangeIcicle()
    {        
        DamageEffect demoEffect = GameManager.Instance.dmgMng.Appear ();
        if ( demoEffect != null ) {
            demoEffect.StartAni ( gameObject.name,102,Language.Instance.GetText(206),trans.localPosition + Vector3.up * spriteHeight );            
        }

        return false;
    }

    public override bool ChangeWaterBall()
    {        
        DamageEffect demoEffect = GameManager.Instance.dmgMng.Appear ();
        if ( demoEffect != null ) {
            demoEffect.StartAni ( gameObject.name,102,Language.Instance.GetText(206),trans.localPosition + Vector3.up * spriteHeight );            
        }

        return false;
    }

    /// <summary>
    /// A wake request while already waking is refused, so base.ChangeWake does not start over.
    /// </summary>
    public override bool ChangeWake()
    {        
        if ( state == MonState.WAKE ) {
            return false;
        }

        ChangeStateInit();
        base.ChangeWake ();
        return true;
    }
    #endregion

    #region 몬스터 공격을 당했을 경우
    /// <summary>
    /// Long attacks may be softened. When the 0-99 roll is below the spring chance (for example 20,
    /// meaning rolls 0 to 19) and NOSKILL is off, monSkillData spring is added to _tempReduce
    /// before base.Hit. Short attacks never get this reduction.
    /// </summary>
    public override void Hit(typeElemental elem,float _damage,string _who,string _attackLength,string _attackType,BaseUnit attacker,float _tempReduce,bool _egnoredef,bool _egnoremdef,bool _isBansa = true)
    {
        rand = Random.Range(0,100);
       
        if ( _attackLength == "long" && rand < DataBase.Instance.monHaveList[monNameStr+"_spring"] && !IsBuff ( UnitBuffType.NOSKILL ) ) {
            _tempReduce += DataBase.Instance.monSkillData ["spring"];
        }  

        base.Hit(elem,_damage,_who,_attackLength,_attackType,attacker,_tempReduce,_egnoredef,_egnoremdef,_isBansa);
    }
    #endregion

    #region 플레이어에서 셋팅해주는 정보들.
    /// <summary>
    /// Runs after BaseUpdate each frame and handles only BREATH and WALK; clip timing for every
    /// state stays in AnimationLoop.
    /// </summary>
    void Update()
    {            
        BaseUpdate ();

        switch(state)
        {
            // With an attack ready, the goblin attacks when helloPlayer or an enemy is set. With
            // no enemy, only nextState becomes WALK, so the breath clip finishes first. With no
            // attack ready and no target at all, it walks at once.
            case MonState.BREATH :        
                if(attackPossible) {
                    if(helloPlayer) {
                        ChangeState(MonState.ATTACK);
                    }  else if ( enemy == null ) {
                        nextState = MonState.WALK;
                    }    else {                    
                        ChangeState(MonState.ATTACK);    
                    }
                }    else if ( enemy == null && !helloPlayer ) {
                    ChangeState(MonState.WALK);
                }
                break;   
            
            // Any enemy or player contact stops the walk.
            case MonState.WALK :
                if ( enemy || helloPlayer ) {
                    ChangeState(MonState.BREATH);
                } else {
                    pos = trans.localPosition;

                    // The first time x reaches the target column the goblin idles once; afterwards
                    // it keeps walking left past it.
                    if ( pos.x <= (640-(55*targetCol)) && !idleOnce ) {
                        idleOnce = true;
                        ChangeState ( MonState.IDLE0 );
                    } else {
                        // Moves left by speed times frame time times the game time scale. Outside
                        // the infinity stage x is clamped at -350, so a step that would reach -352
                        // ends at -350.
                        pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                        if ( DataBase.Instance.selectstage != "infinity" && pos.x < -350.0f ) {
                            pos.x = -350.0f;
                        }
                        trans.localPosition = pos;
                    }                    
                }
                break;
        }
    }
    #endregion
     
    #region 배치에 관한 루틴들이 온다.
    /// <summary>
    /// Places the goblin directly at column _col, with x = 640 - 55 * _col (column 2 gives 530) and
    /// y from the row's track. targetCol keeps the column as the one idle stop.
    /// </summary>
    public override void SetPositionNow ( int _row,int _col )
    {
        pos.x = 640 - _col * 55;
        pos.y = GameManager.Instance.monTrackY[_row];        
        row = _row;
        targetCol = _col;
        SetTrack(row);        
        trans.localPosition = pos;          
        SetSpriteDepth (false,-1);

        SetTrackScale ( pos );
    }

    /// <summary>
    /// Same as SetPositionNow, except the position comes from GetSetPos; the idle stop is still 640
    /// - 55 * _col.
    /// </summary>
    public override void SetPosition ( int _row,int _col )
    {
        pos = GetSetPos ( _row,_col );
        row = _row;
        SetTrack(row);
        targetCol = _col;
        trans.localPosition = pos;        
        SetSpriteDepth (false,-1);

        SetTrackScale ( pos );
    }
    #endregion  
      
    #region 컨디션에 따른 강제 업데이트
    /// <summary>
    /// Knockback and wake forced from outside are dropped; every other state goes to the base
    /// handling.
    /// </summary>
    public override void OutChangeState( MonState _state )
    {
        if ( _state == MonState.KNOCKBACK ||
             _state == MonState.WAKE ) {
            return;
        }

        base.OutChangeState ( _state );
    }
    #endregion

    /// <summary>
    /// Marks a normal attack, then attacks now if ready, or waits in BREATH.
    /// </summary>
    protected override void CheckAttack()
    {
        nextAttack = 0;
        if(attackPossible) {
            ChangeState(MonState.ATTACK);
        }    
        else {                    
            ChangeState(MonState.BREATH);
        }
    }
}
//고블린 몹
