/*
 * Drives a large goblin that advances in a zigzag: it moves two rows up or down, then one column
 * left, idling between steps, and hits enemies in melee through Attack. A TweenPosition does all
 * the movement, and ChangeWalk picks each new target from targetRow, targetCol, startUp and
 * forward. Update's WALK case detects arrival at dirPos, sets dirLife, and goes through IDLE0 back
 * into ChangeWalk. In BREATH, SelectAttack rolls once between a normal attack and a blitz, stored
 * in nextAttack, and AnimationLoop applies the damage and stun rolls at attackCheckFrame.
 * Airborne, knockback, stun, icicle and waterball changes are refused with a floating text.
 */
using UnityEngine;
using System.Collections;

public class Monster_GoblinBigBoxer : BaseMonster 
{
    public Monster_GoblinBigBoxer() : base() {}

    /// <summary>
    /// Column of the current walk target, with x = 640 - 55 * targetCol, so each step that raises
    /// it moves the goblin 55 units left.
    /// </summary>
    int targetCol;
    /// <summary>
    /// Row of the current walk target; each vertical step changes it by 2.
    /// </summary>
    int targetRow;    
    int knockbackFrame;
    TweenPosition tweenPos;
    /// <summary>
    /// End point of the running tween; Update compares the live position with it to detect arrival.
    /// </summary>
    Vector3 dirPos;
    /// <summary>
    /// Direction of the next vertical step: true adds 2 to targetRow, false subtracts 2, and each
    /// vertical step flips it.
    /// </summary>
    bool startUp;
    /// <summary>
    /// Set by Update on arrival at dirPos; the next ChangeWalk uses it to advance the target, then
    /// clears it.
    /// </summary>
    bool dirLife;
    /// <summary>
    /// Alternates the kind of step: false means the next step is vertical, true means the next step
    /// is one column forward.
    /// </summary>
    bool forward;

    /// <summary>
    /// Chance out of 100 that each hit stuns the enemy.
    /// </summary>
    int per_stun;
    /// <summary>
    /// Cumulative blitz threshold: per_stun plus the blitz chance.
    /// </summary>
    int per_blitz;    
    bool damredu;

	#region 몬스터 초기화 관련
    public override void OnceInit()
    {
        base.OnceInit( );        
        callCheckEnemy = true;
        searchXvalue = 140.0f;
		airType = "short";
		tribeType = UnitTribe.GOBLIN;
        attackLength = "short";    
        monNameStr = "goblinbigboxer";

        for( int i=0; i < DataBase.Instance.gameCollect[ "monster_" + monNameStr ].materials.Length; i++) {
            DataBase.Instance.gameCollect[ "monster_" + monNameStr ].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }

        thisSprite.Collection = DataBase.Instance.gameCollect[ "monster_" + monNameStr ];
        bashSprite.Collection = DataBase.Instance.gameCollect[ "monster_" + monNameStr ];

        knockNextState = MonState.WALK; //넉백시 다음 스테이트를 뭘로 하냐.

        attackCheckFrame = 11; //때리는 타이밍.
        
        walknum = 15;        
        hitnum = 9;
        attacknum = 24;
        idlenum = 18;
        breathnum = 18;
        spriteWidth = 131;
        spriteHeight = 151;
        // The TweenPosition on this object is the only mover; Update's WALK case never writes the
        // position itself.
        tweenPos = GetComponent<TweenPosition>();
        width = 341;
        height = 211;
        per_stun = (int)DataBase.Instance.monHaveList[monNameStr+"_stun"];
        // SelectAttack compares its roll with this sum, so a stun chance of 10 and a blitz chance
        // of 15 choose a blitz when rand < 25.
        per_blitz = per_stun + (int)DataBase.Instance.monHaveList[monNameStr+"_blitz"];    
        deadPos = new Vector3 ( -9.0f,73.0f,0.0f );

        this.gameObject.SetActive ( false );
    }

    public override void Init()
    {        
        base.Init( );    
        initSkillHit = true;
        initloopTime = 0.05f;

        egnore_airborn = true;
        egnore_statebad = true;
        egnore_stun = true;        
        egnore_waterball = true;
        egnore_icicle = true;
        // Clears any chosen attack and resets the zigzag, so the first ChangeWalk heads straight
        // for the placement target.
        nextAttack = -1;        
        nextAttackComplete = false;
        dirLife = false;
        forward = false;

        AudioManager.Instance.Play( 6,false,"voice",3,-1,false,0.0f );     
    }

    #endregion

    #region 몬스터 매 프레임 처리 루틴
    /// <summary>
    /// On each loopTime tick, num advances, frames hold for the disabling states, and the hit lands
    /// at attackCheckFrame. At clip end the state moves to nextState. The frame is drawn on
    /// thisSprite, and also on bashSprite while bashSpriteLife is set.
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        while(true)
        {
            yield return new WaitForSeconds(loopTime);
            num++;
            
            if ( state == MonState.AIRBORNE ) {
                if ( num >= 5 && airboneState == 0 ) {
                    num = 5;
                }

                if ( num >= hitnum && airboneState == 1 ) {
                    num = hitnum;
                }               
            }
            
            if (state == MonState.ATTACK) {
                // At frame 11 of the "att" clip, a separate 0-99 roll against per_stun stuns the
                // enemy for monSkillData stun, provided an enemy exists and NOSKILL is off.
                if (num == attackCheckFrame) {
                    AudioManager.Instance.Play( 7,false,"voice",3,-1,false,0.0f );                    

                    rand = Random.Range(0,100);
                    if ( rand < per_stun && !IsBuff ( UnitBuffType.NOSKILL ) && enemy != null ) {
                        enemyScript.StunSet(DataBase.Instance.monSkillData["stun"],true);    
                    }

                    // A blitz passes blitz_power to Attack (0 otherwise) and then stuns the enemy
                    // for blitz_time. Clearing bash makes the next attack plain unless a blitz is
                    // chosen again.
                    Attack ( bash ? DataBase.Instance.monSkillData["blitz_power"] : 0 );

                    if ( bash ) {
                        if ( enemy != null ) {
                            enemyScript.StunSet(DataBase.Instance.monSkillData["blitz_time"],true);
                        }

                        bash = false;
                    }

                    // Resetting nextAttack to -1 and nextAttackComplete lets BREATH roll a fresh
                    // attack through SelectAttack.
                    attackPossible = false;
                    SetAttackPossibleInit();
                    nextAttack = -1;
                    nextAttackComplete = false;
                }
            }  
            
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

            if ( state == MonState.WAKE ) {
                if ( num> 5 && moveRootTrans.localPosition != Vector3.zero ) {                    
                    num = 5;
                }
            }

            // Every clip end goes to nextState; ChangeHit sets it to BREATH, so a hit always
            // returns to BREATH.
            if ( num > maxnum ) {            
                num = 0;           
                SetAttackPossibleInit();                
                ChangeState( nextState );             
            }
            
            thisSprite.SetSprite(stateStr + "_" + num);
            if ( bashSpriteLife ) {
                bashSprite.SetSprite(stateStr + "_" + num);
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
    /// IDLE1 is never shown; it goes straight on to WALK.
    /// </summary>
    public override bool ChangeIdle1()
    {                
        ChangeStateInit();
        ChangeState ( MonState.WALK );
        return true;
    }

    /// <summary>
    /// Starts the next zigzag step and plays the tween to the new target. Its duration is distance
    /// divided by speed, with a floor of 0.3 s: 55 units at speed 110 take 0.5 s.
    /// </summary>
    public override bool ChangeWalk()
    {     
        ChangeStateInit();
        stateStr = "walk";        
        maxnum = walknum;
        nextState = MonState.WALK;

        if ( dirLife ) {
            dirLife = false;

            // For example, starting from row 3 with startUp true: a vertical step to row 5, then
            // one column forward, then a vertical step back to row 3.
            if ( !forward ) {
                forward = true;                
                
                if ( startUp ) {
                    startUp = false;
                    targetRow += 2;
                } else {
                    startUp = true;
                    targetRow -= 2;
                }
            } else {
                forward = false;
                                
                targetCol += 1;
            }                         
        }

        pos = trans.localPosition;

        // The infinity stage takes y from aisolidierTrack instead of monTrackY; the same split
        // applies to tweenPos.to and dirPos.
        if ( DataBase.Instance.selectstage != "infinity" ) {
            tempf = Vector3.Distance(trans.localPosition,new Vector3((640-(55*targetCol)),GameManager.Instance.monTrackY [targetRow],0.0f));
        } else {
            tempf = Vector3.Distance(trans.localPosition,new Vector3((640-(55*targetCol)),GameManager.Instance.aisolidierTrack [targetRow],0.0f));
        }        
        tempf = tempf / speed;
        // The floor also covers a zero distance, as right after placement, which would otherwise
        // give a zero duration.
        if ( tempf < 0.3f ) {
            tempf = 0.3f;
        }

        // The tween restarts from the current position, so a walk cut off by a hit or an attack
        // resumes toward the same target.
        tweenPos.ResetToBeginning ();
        
        tweenPos.from = pos;
        if ( DataBase.Instance.selectstage != "infinity" ) {
            tweenPos.to = new Vector3 ( 640 - (targetCol * 55),GameManager.Instance.monTrackY [targetRow],0.0f );
        } else {
            tweenPos.to = new Vector3 ( 640 - (targetCol * 55),GameManager.Instance.aisolidierTrack [targetRow],0.0f );
        }
        tweenPos.duration = tempf;
        
        tweenPos.PlayForward();   

        if ( DataBase.Instance.selectstage != "infinity" ) {
            // dirPos equals tweenPos.to; Update detects arrival by comparing the position with it.
            dirPos = new Vector3 ( 640 - (targetCol * 55),GameManager.Instance.monTrackY [targetRow],0.0f );
        } else {
            dirPos = new Vector3 ( 640 - (targetCol * 55),GameManager.Instance.aisolidierTrack [targetRow],0.0f );
        }

        nextAttack = -1;
        nextAttackComplete = false;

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
    /// Refused in the same six states as ChangeAttack. Otherwise the tween is stopped so the goblin
    /// stays put during the hit clip, and BREATH follows.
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
        tweenPos.enabled = false;
        nextState = MonState.BREATH;

        return true;
    }
    
    /// <summary>
    /// After the base death handling, the sprite is hidden, the collider is disabled and one
    /// goblinbigboxer kill is recorded.
    /// </summary>
    public override bool ChangeDead()
    {        
        ChangeStateInit();
        base.ChangeDead ( );
        
        thisSprite.gameObject.SetActive( false );
        bodyCollider.enabled = false;

        GameManager.Instance.AddSupportHunt( "goblinbigboxer",1 );

        return true;
    }
    
    /// <summary>
    /// A chosen blitz (nextAttack 1) sets bash and calls BashScaleUp before the clip plays. The
    /// tween is stopped so the goblin does not slide while attacking.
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
        stateStr = "att";
        maxnum = attacknum;
        pos = trans.localPosition;        
        bash = false;

        //blitz
        if ( nextAttack == 1 ) {
            bash = true;            
            BashScaleUp();
        }

        tweenPos.enabled = false;
        nextState = MonState.BREATH;        
        
        return true;
    }

    /// <summary>
    /// Breath repeats until Update's BREATH case starts an attack or a walk.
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
    /// Long attacks may be reduced: when the 0-99 roll is below the spring chance and NOSKILL is
    /// off, monSkillData spring is added to _tempReduce before base.Hit.
    /// </summary>
    public override void Hit(typeElemental elem,float _damage,string _who,string _attackLength,string _attackType,BaseUnit attacker,float _tempReduce,bool _egnoredef,bool _egnoremdef,bool _isBansa = true)
    {
        rand = Random.Range(0,100);

        if ( _attackLength == "long" && rand < DataBase.Instance.monHaveList[monNameStr+"_spring"] && !IsBuff ( UnitBuffType.NOSKILL ) ) {
            _tempReduce += DataBase.Instance.monSkillData ["spring"];
        }

        base.Hit( elem, _damage, _who,_attackLength,_attackType,attacker,_tempReduce,_egnoredef,_egnoremdef,_isBansa );        
    }
    #endregion

    #region 플레이어에서 셋팅해주는 정보들.
    /// <summary>
    /// Runs after BaseUpdate each frame. BREATH chooses and launches attacks through nextAttack,
    /// and WALK only watches for contact or arrival. Sprite depth is refreshed every frame because
    /// the tween keeps moving the goblin.
    /// </summary>
    void Update()
    {        
        BaseUpdate ();

        switch(state)
        {
            case MonState.BREATH :        
                // nextAttack -1 means nothing is chosen yet, so SelectAttack rolls once an enemy
                // is set. A value of 1 is a blitz that waits until bashping clears. A value of 0
                // is a normal attack that waits for attackPossible.
                if ( nextAttack == -1 ) {
                    if(attackPossible) {
                        if(helloPlayer) {
                            ChangeState(MonState.ATTACK);
                        }  else if ( enemy == null ) {
                            nextState = MonState.WALK;
                        }   else {                    
                            SelectAttack ();   
                        }
                    }     else if ( enemy == null && !helloPlayer ) {
                        ChangeState(MonState.WALK);
                    }
                } else if ( nextAttack == 1 ) {      
                    if ( !bashping ) {
                        ChangeState ( MonState.ATTACK );   
                    }              
                } else if ( nextAttack == 0 ) {
                    if ( attackPossible ) {
                        ChangeState ( MonState.ATTACK );    
                    }    
                }
                break;   
            
            case MonState.WALK :
                if ( enemy || helloPlayer ) {
                    ChangeState(MonState.BREATH);
                } else {
                    pos = trans.localPosition;

                    // Unity's Vector3 equality is approximate, so this holds once the tween ends
                    // at dirPos. row then takes targetRow, and IDLE0 leads back into ChangeWalk
                    // for the next step.
                    if ( trans.localPosition == dirPos ) {
                        dirLife = true;                        
                        row = targetRow;
                        ChangeState ( MonState.IDLE0 );
                    }

                    // Scale follows y every frame because the tween may be moving the goblin
                    // between rows.
                    SetTrackScale ( pos );
                }
                break;            
        }

        SetSpriteDepth ( false,-1 );
    }
    #endregion
     
    #region 배치에 관한 루틴들이 온다.
    /// <summary>
    /// Places the goblin exactly at column _col on row _row and plays a zero-length tween there.
    /// The first walk target is that same spot, and the zigzag starts on the step after it.
    /// </summary>
    public override void SetPositionNow ( int _row,int _col )
    {
        pos.x = 640 - _col * 55;
        pos.y = GameManager.Instance.monTrackY[_row];        
        row = _row;
        SetTrack(row);

        // The start direction is set from the row's position within its three-row track.
        // SetPosition uses the same assignment.
        if ( (track*3)+1 > row ) {
            startUp = true;
        } else {
            startUp = false;
        }

        targetRow = _row;
        targetCol = _col;
        trans.localPosition = pos;          
        SetSpriteDepth (false,-1);

        tweenPos.ResetToBeginning ();
        
        tweenPos.from = pos;
        tweenPos.to = pos;
        tweenPos.duration = 0;        
        tweenPos.PlayForward();   
        SetTrackScale ( pos );
    }

    /// <summary>
    /// Places the goblin at GetSetPos. In the infinity stage the target row is 0 or 2 at random,
    /// with startUp set so the vertical step lands on the other row. The target column is x
    /// truncated to a column: x 475 gives (640-475)/55 = 3. Elsewhere the goblin first heads for
    /// its track's gate column on its own row.
    /// </summary>
    public override void SetPosition ( int _row,int _col )
    {
        pos = GetSetPos ( _row,_col );
        row = _row;
        SetTrack(row);        

        // For example, with track 1, row 3 gives 4 > 3 and startUp true, so the first vertical
        // step goes to row 5. Row 5 gives false, and the step goes to row 3.
        if ( (track*3)+1 > row ) {
            startUp = true;
        } else {
            startUp = false;
            }

        if ( DataBase.Instance.selectstage == "infinity" ) {
            int targetRow_ = Random.Range(0,2);            

            if ( targetRow_ == 0 ) {
                startUp = true;
                targetRow = 0;
            }

            if ( targetRow_ == 1 ) {
                startUp = false;
                targetRow = 2;
            }            

            int targetCol_ = (int)((640-pos.x)/55);
            targetCol = targetCol_;
        } else {
            targetRow = _row;
            targetCol = GameManager.Instance.gateCol[track];
        }        
        
        trans.localPosition = pos;        
        SetSpriteDepth (false,-1);        
        
        tweenPos.ResetToBeginning ();
        
        tweenPos.from = pos;
        tweenPos.to = pos;
        tweenPos.duration = 0;        
        tweenPos.PlayForward();       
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
    /// Rolls once per attack cycle. A roll below per_blitz with NOSKILL off picks a blitz, which
    /// goes through SetSkillPing(3, BREATH). Otherwise a normal attack starts now if ready, or
    /// BREATH waits. A call made after the choice, before the attack resets nextAttackComplete,
    /// only returns the goblin to BREATH. helloPlayer is cleared in every case.
    /// </summary>
    void SelectAttack (  )
    {        
        if ( !nextAttackComplete ) {
            rand = Random.Range(0,100);

            if ( rand < per_blitz && !IsBuff ( UnitBuffType.NOSKILL ) ) {                
                nextAttack = 1;            
            } else {            
                nextAttack = 0;                
            }

            nextAttackComplete = true;
            switch ( nextAttack ) {
                case 0 :
                    if(attackPossible){
                        ChangeState(MonState.ATTACK);
                    }    else {                    
                        ChangeState(MonState.BREATH);
                    }
                    break;
                case 1 :                                    
                    SetSkillPing ( 3,MonState.BREATH);
                    break;
            }          
        } else {
            ChangeState ( MonState.BREATH );
        }   
        
        helloPlayer = false; 
    }    

    /// <summary>
    /// Attack checks from outside use the same single roll as BREATH.
    /// </summary>
    protected override void CheckAttack()
    {
        SelectAttack ();
    }
}
