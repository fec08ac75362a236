/*
 * Drives a flying bee monster that drifts left along its track, bobs up and down while walking or
 * idle, and attacks by swooping down toward its target and climbing back. Update moves it while in
 * WALK and sends it to IDLE0 or IDLE1 once an enemy or the player is in reach. The Change*
 * overrides pick the animation, its frame count and the next state, and AnimationLoop advances
 * frames and lands the hit. Three coroutines move moveRootTrans vertically: WalkMove bobs,
 * AttackMoveDown swoops down and AttackMoveUp climbs back. They coordinate through the idlestate
 * string, the walkmove flag and beforeX.
 */
using UnityEngine;
using System.Collections;

public class Monster_BeeWorker : BaseMonster
{
    /// <summary>
    /// Vertical step per WalkMove tick; its sign is the bob direction, and WalkMove flips it at
    /// each limit.
    /// </summary>
    float walkmoveSpeed = 1f;
    float hitMove;
    /// <summary>
    /// Swoop phase read by AnimationLoop and ChangeIdle1: "none" when not swooping, "down" while
    /// descending, "downwait" at the bottom waiting for the hit, "up" while climbing back.
    /// </summary>
    string idlestate;
    /// <summary>
    /// True while WalkMove runs, so a second copy is not started; callers that stop the coroutine
    /// clear it themselves, since StopInit does not.
    /// </summary>
    bool walkmove = false;
    Vector3 walkMovePos;
    Vector3 movePos;
    /// <summary>
    /// Track x saved when a swoop starts, so AttackMoveUp can put the bee back where it began.
    /// </summary>
    float beforeX;

    public Monster_BeeWorker()
    {}
    public override void OnceInit()
    {
        base.OnceInit();
        callCheckEnemy = true;
        searchXvalue = 190f;
        airType = "air";

        // define animator collection from atlas
        tribeType = UnitTribe.BEE;

        attackLength = "short"; //short, long, wide
        monNameStr = "beeworker";
        // Switches every material of the beeworker collection to the tk2d vertex-colour blend
        // shader before the collection is given to both sprites.
        for(var i = 0 ; i < DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length ; i++){
            DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
        
        knockNextState = MonState.WALK;


        // AnimationLoop wraps num once it passes the count for the current state, so walk plays
        // frames 0 to 11; frame 8 is where the attack is held or lands.
        attackCheckFrame = 8;
        walknum = 11;
        hitnum = 7;
        attacknum = 16;
        idlenum = 11;

        spriteWidth = 107;
        spriteHeight = 80;
        thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();

        width = 138;    //bee worker monster's width
        height = 145;   //bee worker monster's height
        deadPos = new Vector3(8, 53, 0);

        gameObject.SetActive(false);


    }   

    public override void Init()
    {

        base.Init();        // get & set basic component, assign track number and track color

        initloopTime = 0.05f;
        initSkillHit = true;
        
        egnore_airborn = true;

        thisSprite.gameObject.SetActive(true);
        thisSprite.color = Color.white;
        bodyCollider.enabled = true;
        
        // Clears the swoop phase so the first IDLE1 starts a fresh descent.
        idlestate = "none";

        nextState = MonState.IDLE0;
        AudioManager.Instance.Play(3, false, "voice",3,-1,false,0);

    }

    protected override IEnumerator AnimationLoop()
    {
        // Advances one frame every loopTime seconds, clamps the frame for states that hold a pose,
        // then rewinds and switches state once num passes maxnum.
        while(true)
        {
            yield return new WaitForSeconds(loopTime);
            num += 1;
            // change num when airborne or hit
            if(state == MonState.AIRBORNE)
            {
                // Airborne: while airboneState is 0 the frame stops at 5; while it is 1 it stops
                // at the last hit frame, 7.
                if (num >= 5 && airboneState == 0)
                {
                    num = 5;
                }
                if( num >=hitnum && airboneState == 1)
                {
                    num = hitnum;
                }
            }
            // Knockback, stun, icicle and water ball freeze on frame 5 until some other state
            // change replaces them.
            if(state == MonState.KNOCKBACK)
            {
                if(num > 5)
                {
                    num = 5;
                }
            }
            if(state == MonState.STUN)
            {
                if(num > 5)
                {
                    num = 5;
                }
            }
            if(state == MonState.ICICLE)
            {
                if(num > 5)
                {
                    num = 5;
                }
            }
            if(state == MonState.WATERBALL)
            {
                if(num > 5)
                {
                    num = 5;
                }
            }
            
            // Wake holds frame 5 only while the root is still away from moveRotBefore, so the pose
            // lasts until the body has been moved back.
            if(state == MonState.WAKE)
            {
                if(num > 5)
                {
                    if(moveRootTrans.localPosition != moveRotBefore)
                    {
                        num = 5;
                    }
                }
            }

            if(state == MonState.ATTACK)
            {
                // From frame 8 on, the swoop phase decides what happens: while AttackMoveDown is
                // still descending the frame is pinned at 8; once it has reached the bottom the
                // hit is dealt. The voice clip plays on every tick in this range.
                if(num >= attackCheckFrame)
                {
                    AudioManager.Instance.Play(4, false, "voice",3,-1,false,0);
                    if(idlestate == "down")
                    {
                        num = attackCheckFrame;
                    }
                    if(idlestate == "downwait")
                    {
                        // StartCoroutine runs AttackMoveUp up to its first yield at once, which
                        // sets idlestate to "up", so later ticks do not deal the hit again.
                        this.StartCoroutine("AttackMoveUp");
                        Attack();

                        attackPossible = false;
                        SetAttackPossibleInit();

                        if((enemy!=null))
                        {
                            // Poison roll: Range gives 0 to 99, and a value under the percentage
                            // stored for "beeworker_poison" poisons the enemy unless the bee has
                            // the NOSKILL buff; a stored 30 poisons on rolls 0 to 29.
                            rand = UnityEngine.Random.Range(0,100);
                            if(rand < DataBase.Instance.monHaveList[monNameStr+"_poison"] && !IsBuff(UnitBuffType.NOSKILL))
                            {
                                enemyScript.Poison(DataBase.Instance.monSkillData["poison_power"], DataBase.Instance.monSkillData["poison_damage"], DataBase.Instance.monSkillData["poison_time"]);
                            }
                        }

                        nextAttack = -1;
                        nextAttackComplete = false;
                    }
                }
            }

            // A finished HIT goes to WALK when no enemy is set and to IDLE0 otherwise, instead of
            // the WALK that ChangeHit put in nextState.
            if(num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();
                if(state == MonState.HIT)
                {
                    if (enemy == null)
                    {
                        ChangeState(MonState.WALK, false);
                    }
                    else
                    {
                        ChangeState(MonState.IDLE0, false);
                    }
                }
                else
                {
                    ChangeState(nextState, false);
                }
            }

            // Sprite names are the state prefix plus the frame, e.g. "att_8".
            thisSprite.SetSprite(stateStr+"_"+num);
        }
    }

    /// <summary>
    /// Stops the bobbing and clears the swoop phase.
    /// </summary>
    void StopInit()
    {
        this.StopCoroutine("WalkMove");
        idlestate = "none";
    }
    /// <summary>
    /// Used when an enemy is near but the attack is not ready: keeps bobbing, then returns to WALK
    /// so Update checks again.
    /// </summary>
    public override bool ChangeIdle0()                                   // normal_idle
    {
        ChangeStateInit();

        stateStr = "idle";
        maxnum = idlenum;
        monsterNullCheck = false;

        if(!walkmove)
        {
            this.StartCoroutine("WalkMove");
        }
        nextState = MonState.WALK;

        return true;
    }
    /// <summary>
    /// Refused in any of the seven disabling states (airborne, wake, knockback, water ball, stun,
    /// icicle, chaos). Otherwise bobbing stops and a swoop starts, unless one is already under way.
    /// nextState IDLE1 repeats the idle frames until the swoop switches to ATTACK.
    /// </summary>
    public override bool ChangeIdle1()                                   // normal_idle
    {
        if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
        {
            return false;
        }

        ChangeStateInit();

        stateStr = "idle";
        maxnum = idlenum;
        monsterNullCheck = false;
        walkmove = false;
        base.StopCoroutine("WalkMove");
        if(idlestate == "none")
        {
            this.StartCoroutine("AttackMoveDown");
        }
        
        nextState = MonState.IDLE1;


        return true;
    }
    /// <summary>
    /// Restarts bobbing if it is not running and drops any queued attack; Update then moves the bee
    /// left.
    /// </summary>
    public override bool ChangeWalk()
    {
        ChangeStateInit();

        stateStr = "walk";
        maxnum = walknum;

        if(!walkmove)
        {
            this.StartCoroutine("WalkMove");
        }

        monsterNullCheck = true;
        nextAttack = -1;
        nextState = MonState.WALK;
        
        return true;
    }
    /// <summary>
    /// Stops the bob and the swoop, plays the hit frames and leads to WAKE.
    /// </summary>
    public override bool ChangeKnockBack()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
        {
            return false;
        }
        ChangeStateInit();

        base.ChangeKnockBack();
        walkmove = false;
        monsterNullCheck = true;
        StopInit();

        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        return true;
    }
    public override void HitSound()
    {
        AudioManager.Instance.Play(5, false, "voice",3,-1,false,0);
    }

    /// <summary>
    /// Unlike the other hit-type states, this does not stop the bob or swoop coroutines.
    /// </summary>
    public override bool ChangeHit()
    {
        if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
        {
            return false;
        }
        ChangeStateInit();

        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WALK;
        
        return true;
    }

        /// <summary>
        /// Hides the sprite and turns off the collider so it takes no more hits, then adds one
        /// beeworker to GameManager's support hunt count.
        /// </summary>
        public override bool ChangeDead()
    {
        ChangeStateInit();

        base.ChangeDead();
        thisSprite.gameObject.SetActive(false);
        bodyCollider.enabled = false;
        
        GameManager.Instance.AddSupportHunt("beeworker", 1);
        return true;
    }

    /// <summary>
    /// Requested by AttackMoveDown on the swoop's first step; frames advance every 0.01 s, bobbing
    /// stops, and after the attack frames the state goes to IDLE1.
    /// </summary>
    public override bool ChangeAttack()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
        {
            return false;
        }
        ChangeStateInit();

        loopTime = 0.01f;
        stateStr = "att";
        maxnum = attacknum;
        isSkillHit = false;
        walkmove = false;
        monsterNullCheck = false;
        
        StopInit();

        nextState = MonState.IDLE1;

        return true;
    }

    /// <summary>
    /// Only stops movement; no ChangeStateInit call and no animation is set.
    /// </summary>
    public override bool ChangeChaos()
    {
        if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
        {
            return false;
        }
        monsterNullCheck = true;
        StopInit();

        return true;
    }



    /// <summary>
    /// Stun, icicle and water ball share this body: hit frames, movement stopped, then WAKE.
    /// </summary>
    public override bool ChangeStun()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
        {
            return false;
        }
        ChangeStateInit();

        stateStr = "hit";
        maxnum = hitnum;
        StopInit();
        monsterNullCheck = true;
        nextState = MonState.WAKE;

        return true;
    }
    public override bool ChangeIcicle()
    {
        if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
        {
            return false;
        }
        ChangeStateInit();

        stateStr = "hit";
        maxnum = hitnum;
        monsterNullCheck = true;

        StopInit();


        nextState = MonState.WAKE;


        return true;
    }
    public override bool ChangeWaterBall()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
        {
            return false;
        }
        ChangeStateInit();

        stateStr = "hit";
        maxnum = hitnum;
        monsterNullCheck = true;

        StopInit();
        
        nextState = MonState.WAKE;

        return true;
    }

    /// <summary>
    /// Only a repeated WAKE is refused, so wake can follow any disabling state.
    /// </summary>
    public override bool ChangeWake()
    {
        if(state == MonState.WAKE)
        {
            return false;
        }
        ChangeStateInit();
        base.ChangeWake();
        monsterNullCheck = true;

        return true;
    }

    /// <summary>
    /// Bobs the root between y 105 and 135, one step every 0.02 s. With a step of 1, a y of 134.5
    /// becomes 135.5, is clamped to 135 and the step turns to -1. If it is started in a disabling
    /// state it exits at once and leaves walkmove false.
    /// </summary>
    IEnumerator WalkMove()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
        {
            yield break;
        }
        walkmove = true;
        while(true)
        {
            walkMovePos = moveRootTrans.localPosition;
            walkMovePos.y += walkmoveSpeed;
            if(walkMovePos.y >= 135f && walkmoveSpeed > 0)
            {
                walkMovePos.y = 135f;
                walkmoveSpeed *= -1;
            }
            if(walkMovePos.y <= 105f && walkmoveSpeed < 0)
            {
                walkMovePos.y = 105f;
                walkmoveSpeed *= -1;
            }
            moveRootTrans.localPosition = walkMovePos;
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Climbs 4 units and moves right 8 units every 0.01 s. At y 120 it snaps x back to beforeX,
    /// clears the phase and puts the bee back in WALK.
    /// </summary>
    IEnumerator AttackMoveUp()
    {
        float atkSpeed = 4f;
        idlestate = "up";
        while(true)
        {
            movePos = moveRootTrans.localPosition;
            movePos.y += atkSpeed;
            pos = trans.localPosition;
            pos.x += atkSpeed * 2;
            if(movePos.y >= 120f)
            {
                movePos.y = 120f;
                pos.x = beforeX;
                moveRootTrans.localPosition = movePos;
                trans.localPosition = pos;
                idlestate = "none";
                ChangeState(MonState.WALK, false);
                this.StopCoroutine("AttackMoveUp");
                break;
            }
            moveRootTrans.localPosition = movePos;
            trans.localPosition = pos;
            yield return new WaitForSeconds(0.01f);
        }

    }

    /// <summary>
    /// Swoops 4 units down and 8 units left every 0.01 s, saving the starting x first.
    /// </summary>
    IEnumerator AttackMoveDown()
    {
        float atkSpeed = 4f;
        idlestate = "down";
        beforeX = trans.localPosition.x;
        while(true)
        {
            movePos = moveRootTrans.localPosition;
            movePos.y -= atkSpeed;
            pos = trans.localPosition;
            pos.x -= atkSpeed * 2;
            // Outside the infinity stage x never goes below -350, the same limit Update uses.
            if(DataBase.Instance.selectstage != "infinity")
            {
                if(pos.x < -350)
                {
                    pos.x = -350;
                }
            }
            // The first step switches to ATTACK so AnimationLoop can hold and then deal the hit.
            if (state != MonState.ATTACK)
            {
                ChangeState(MonState.ATTACK, false);
            }
            // The swoop stops 5 units to the right of the enemy instead of passing it.
            if((enemy!=null))
            {
                if(pos.x < enemyTrans.localPosition.x)
                {
                    pos.x = enemyTrans.localPosition.x+5f;
                }
            }
            
            
            
            // At 70 or lower the phase becomes "downwait" for AnimationLoop; this last step is not
            // written, so the root stays at its previous height.
            if(movePos.y <= 70f)
            {
                idlestate = "downwait";
                this.StopCoroutine("AttackMoveDown");
                break;
            }
            moveRootTrans.localPosition = movePos;
            trans.localPosition = pos;
            yield return new WaitForSeconds(0.01f);

            
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // Only WALK is handled here. With an enemy or the player in reach the bee goes to IDLE1 if
        // attackPossible is true, else to IDLE0. Otherwise it moves left by speed × deltaTime ×
        // gameTimeScale; a speed of 60 at 1x over 0.02 s moves it 1.2 units.
        BaseUpdate();
        switch(state)
        {
            case MonState.WALK:
            if( (enemy) || helloPlayer)
            {
                if(attackPossible==false)
                {
                    ChangeState(MonState.IDLE0, false);
                }
                else
                {
                    ChangeState(MonState.IDLE1, false);
                }
            }
            else
            {
                pos = trans.localPosition;
                pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                if(DataBase.Instance.selectstage != "infinity")
                {
                    if(pos.x < -350)
                    {
                        pos.x = -350;
                    }
                }
                
                trans.localPosition = pos;
            }
            break;
        }
    }

    /// <summary>
    /// Places the bee on its grid cell, updates depth and track, and rescales it for the track
    /// unless it is airborne.
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {
        pos = GetSetPos( _row,  _col);

        row = _row;

        trans.localPosition = pos;
        SetSpriteDepth();
        SetTrack(row);
        if(state != MonState.AIRBORNE)
        {
            SetTrackScale(pos);
        }
    }

    /// <summary>
    /// Queues an attack with nextAttack 0 and makes the same IDLE0/IDLE1 choice as Update.
    /// </summary>
    protected override void CheckAttack()
    {
        nextAttack = 0;
        if(attackPossible==false)
        {
            ChangeState(MonState.IDLE0, false);
        }
        else
        {
            ChangeState(MonState.IDLE1, false);
        }
    }
}
