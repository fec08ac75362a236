/*
 * Drives one red gabby monster as a frame-animated state machine that walks left, leaps at
 * soldiers in a parabolic arc and raises a damage-reducing guard after being hit. OnceInit loads
 * the sprite data and per-type tables once, and Init resets per-spawn state. Each Change* method
 * sets the animation name, frame count and follow-up state. AnimationLoop advances frames and
 * moves to nextState after the last frame, while Update applies movement and queued skills for the
 * current state. The two loops share the jumpAni/jumpMove flags, which hand a jump from the
 * wind-up animation to the flight and back again on landing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_GabbyRed : BaseMonster {    
    /// <summary>
    /// Horizontal jump speed in units per second, reset to 800 by each ChangeJump and lowered there
    /// when a short jump would end too quickly.
    /// </summary>
    float jumpSpeed = 800f;    
    /// <summary>
    /// Jump target from the soldier search, or the retreat point after a landing; a zero vector
    /// from the search means no target was found.
    /// </summary>
    Vector3 dirPos;
    float targetX;
    float targetY;
    
    /// <summary>
    /// Frame counts for the jump and defence animations; AnimationLoop wraps and changes state once
    /// the frame counter passes them.
    /// </summary>
    int jumpnum;
    int defencenum;
    
    GameObject tempEnemy;
    int hpCount;
    
    /// <summary>
    /// Running totals of the huddle, heal and jump-attack chances, so each value is the upper bound
    /// of a range; with 10, 20 and 30 they become 10, 30 and 60.
    /// </summary>
    int per_huddle;
    int per_heal;
    int per_evade;

    /// <summary>
    /// jumpAni holds the wind-up frames and jumpMove enables the flight in Update, and each jump
    /// flips them in turn between AnimationLoop and Update.
    /// </summary>
    bool jumpMove;
    bool jumpAni;
    bool evade;
    bool callheal;
    bool callhuddle;
    /// <summary>
    /// A hit sets nexthuddle and the WALK or BREATH update turns it into a skill call; a queued
    /// heal is checked first.
    /// </summary>
    bool nextheal;
    bool nexthuddle;

    /// <summary>
    /// Distance still to walk backwards after a jump; WALK subtracts the ground covered and faces
    /// forward again at zero.
    /// </summary>
    float allBack;
    /// <summary>
    /// Arc state for a jump: elapsed time, time to the peak, gravity, peak height, launch velocity
    /// and peak height limit.
    /// </summary>
    float evade_fTime, evade_fmaxtime, evade_fg, evade_fheight, evade_fv_y, evade_fv_x, evade_fmaxheight;
    Vector3 evade_startPos, evade_targetPos;
    float angle;
    bool isBack;
    bool evadeJumping;
    Bullet_Bomb bulletBomb;
        
    public override void OnceInit()
    {
        base.OnceInit();

        callCheckEnemy = true;
        airType = "short";
        tribeType = UnitTribe.GABBY;
        attackLength = "long";
        monNameStr = "gabbyred"; 

        // Every material in this monster's sprite collection is switched to the same vertex-color
        // blend shader before the collection is given to both sprites.
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
        {
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];        

        knockNextState = MonState.WALK;

        // Frame counts per animation; a state with frame count n shows frames 0 to n, since the
        // loop wraps only after the counter passes n.
        attackCheckFrame = 12;
        walknum = 19;
        hitnum = 9;
        idlenum = 20;
        breathnum = 12;
        jumpnum = 26;
        defencenum = 9;        

        spriteWidth = 131;
        spriteHeight = 166;
        width = 122;
        height = 121;
        deadPos = new Vector3(-8, 65, 0);

        per_huddle = (int)(DataBase.Instance.monHaveList[monNameStr + "_huddle"]);
        per_heal = per_huddle + (int)(DataBase.Instance.monHaveList[monNameStr + "_heal"]);
        per_evade = per_heal + (int)(DataBase.Instance.monHaveList[monNameStr + "_jumpattack"]);

        // The pooled monster stays inactive until it is placed and started.
        gameObject.SetActive(false);        
	}

    public override void Init()
    {
        base.Init();
        initloopTime = 0.05f;
        initSkillHit = false;
        isSkillHit = true;

        jumpMove = false;
        jumpAni = false;
        callheal = false;
        nextheal = false;
        callhuddle = false;
        nexthuddle = false;
        evadeJumping = false;

        evade = false;
        
        // -1 means no skill is queued; 0 is the guard skill and 1 is the heal.
        nextAttack = -1;
        nextAttackComplete = false;
        isBack = false;
        hpCount = 0;

        nextState = MonState.WALK;
        // Each spawn begins in WALK with the walk voice.
        AudioManager.Instance.Play((int)AudioManager._soundEffect.WALK, false, "voice");
    }

    void FinishHeal()
    {
        callheal = false;
        nextheal = false;
    }

    void FinishHuddle()
    {
        // Clearing nextAttack here lets BREATH fall back to a normal target search after the guard
        // ends.
        nextAttack = -1;
        nextAttackComplete = false;

        callhuddle = false;
        nexthuddle = false;
    }

    public override void SetPositionNow(int _row, int _col)
    {
        pos = Vector3.zero;
        // Columns are 55 units apart counting left from x = 640, so column 2 lands at x = 530;
        // integer division groups three rows per track, so row 5 is track 1.
        pos.x = 640 - _col * 55;
        pos.y = GameManager.Instance.monTrackY[_row];
        row = _row;
        track = _row / 3;

        // A zero-length rotation tween resets facing at once, so the sprite faces forward whatever
        // it faced before.
        moveRot.ResetToBeginning();
        moveRot.from = new Vector3(0, 0, 0);
        moveRot.to = new Vector3(0, 0, 0);
        moveRot.duration = 0;
        moveRot.PlayForward();

        trans.localPosition = pos;
        SetSpriteDepth(false, -1);
        thisSprite.gameObject.SetActive(true);
        SetTrackScale(pos);
    }

    public override void SetPosition(int _row, int _col)
    {
        // Same as SetPositionNow except that the position comes from GetSetPos.
        pos = GetSetPos(_row, _col);
        row = _row;
        track = _row / 3;

        moveRot.ResetToBeginning();
        moveRot.from = new Vector3(0, 0, 0);
        moveRot.to = new Vector3(0, 0, 0);
        moveRot.duration = 0;
        moveRot.PlayForward();

        trans.localPosition = pos;
        SetSpriteDepth(false, -1);
        thisSprite.gameObject.SetActive(true);
        SetTrackScale(pos);
    }

    void InitActive()
    {
        StopBash();
        evadeJumping = false;

        ClearEnemy();
        helloPlayer = false;
        CancelInvoke("HPRestore");
        bool guardUp = IsInvoking("FinishDefence");
        CancelInvoke("FinishDefence");
        FinishHeal();
        // FinishDefence subtracts the huddle reduction, so it is called here only while a guard is
        // up; damagereduction therefore depends on SKILL0 and this path staying paired.
        if (guardUp)
            FinishDefence();
        else
            FinishHuddle();
    }

    public override bool ChangeIdle0()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.IDLE0;

        return true;
    }

    public override bool ChangeWalk()
    {
        ChangeStateInit();
        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WALK;
        isSkillHit = true;

        loopTime = 0.02f;

        moveRot.ResetToBeginning();
        moveRot.from = new Vector3(0, 0, 0);

        // While retreating after a jump the body turns 180 degrees around y, so it faces the way
        // it walks.
        if (isBack)
        {
            moveRot.to = new Vector3(0, 180, 0);
        }
        else
        {
            moveRot.to = Vector3.zero;
        }
        moveRot.duration = 0;
        moveRot.PlayForward();

        // Entering WALK drops any queued skill and ends the jump, which lets the WALK update start
        // a new jump.
        nextAttack = -1;
        nextAttackComplete = false;

        evadeJumping = false;
        SetTrack();
        SetSpriteDepth(false, -1);

        return true;
    }

    public override bool ChangeKnockBack()
    {
        // A monster already jumping, in the air, waking or disabled ignores knockback, so these
        // effects do not interrupt each other.
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

        ChangeStateInit();
        base.ChangeKnockBack();
        stateStr = "walk";
        maxnum = walknum;
        // After the knockback the monster goes to WAKE, which holds its frames until the body
        // returns to the ground.
        nextState = MonState.WAKE;

        // Interrupting cancels any guard, heal or jump in progress.
        InitActive();        

        return true;
    }

    public override void HitSound()
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.HIT, false, "voice");
    }

    public override bool ChangeHit()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WALK;

        return true;
    }

    public override bool ChangeDead()
    {
        ChangeStateInit();
        base.ChangeDead();

        // The sprite and collider are turned off at once so the dead monster can no longer be
        // drawn or hit.
        thisSprite.gameObject.SetActive(false);
        bodyCollider.enabled = false;

        InitActive();        

        // Each death adds one to the gabbyred hunt count.
        GameManager.Instance.AddSupportHunt("gabbyred", 1);

        return true;
    }

    public override bool ChangeJump()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;

        ChangeStateInit();
        stateStr = "jump";
        maxnum = jumpnum;
        jumpSpeed = 800;
        loopTime = 0.03f;

        jumpMove = false;
        jumpAni = true;

        isSkillHit = false;
        // The arc is computed once here and then played back by Update after the wind-up reaches
        // frame 11.
        tempEgnoreAirborn = true;

        moveRot.ResetToBeginning();
        moveRot.from = new Vector3(0, 0, 0);
        moveRot.to = new Vector3(0, 0, 0);
        moveRot.duration = 0;
        moveRot.PlayForward();
        evadeJumping = true;

        // The jump runs from the current position to dirPos flattened to z = 0.
        evade_startPos = trans.localPosition;
        dirPos.z = 0;
        evade_targetPos = dirPos;

        // A target left of -295 or within 60 units of this track's gate x is replaced by x = -295.
        if(evade_targetPos.x < -295f)
        {
            evade_targetPos.x = -295f;
        }
        else if(evade_targetPos.x > GameManager.Instance.gateXpos[row / 3] - 60)
        {
            evade_targetPos.x = -295f;
        }

        angle = DataBase.Instance.GetAngle(evade_startPos, evade_targetPos);
        // Flight time is distance divided by speed, with a 0.5 second floor; a 200 unit jump gives
        // 200 / 800 = 0.25, so the time becomes 0.5 and jumpSpeed drops to 400 so the ground path
        // still ends on the target.
        tempf = Vector3.Distance(evade_startPos, evade_targetPos);
        tempf = tempf / jumpSpeed;

        if (tempf <= 0.5f)
        {
            tempf = 0.5f;
            jumpSpeed = Vector3.Distance(evade_startPos, evade_targetPos) / tempf;
        }

        evade_fTime = 0;
        // The peak is reached at half the flight time, and Update checks for landing only after
        // this.
        evade_fmaxtime = tempf / 2;

        // The same offset is added to both points, so the y difference used for the height does
        // not change.
        Vector3 tempPos3 = new Vector3(640, -360, 0);
        Vector3 tempPos4 = evade_targetPos + tempPos3;
        Vector3 tempPos5 = evade_startPos + tempPos3;

        // Peak height is 1.5 times the height difference between start and target, at least 200.
        if (tempPos5.y > tempPos4.y)
            evade_fmaxheight = (tempPos5.y - tempPos4.y) * 1.5f;
        else
            evade_fmaxheight = (tempPos4.y - tempPos5.y) * 1.5f;

        if (evade_fmaxheight < 200)
            evade_fmaxheight = 200;

        evade_fheight = evade_fmaxheight;
        // For a rise of h in time t: g = 2h/t² and v = sqrt(2gh) = 2h/t; with h = 200 and t =
        // 0.25, g = 6400 and v = 1600, so the height returns to 0 at t = 0.5.
        evade_fg = 2 * evade_fheight / (evade_fmaxtime * evade_fmaxtime);
        evade_fv_y = Mathf.Sqrt(2 * evade_fg * evade_fheight);

        // After landing and the remaining jump frames, the monster catches its breath before
        // acting again.
        nextState = MonState.BREATH;

        return true;
    }

    public override bool ChangeSkill0()
    {
        ChangeStateInit();
        stateStr = "defence";
        maxnum = defencenum;        
        nextState = MonState.SKILL0;
        // A guard already running is not stacked: the reduction is added and its end timer started
        // only once, so FinishDefence removes it exactly once.
        bool guardUp = IsInvoking("FinishDefence");
        if (!guardUp)
            damagereduction += DataBase.Instance.monSkillData["huddle_damage"];

        BashScaleUp();
        if (!guardUp)
            Invoke("FinishDefence", DataBase.Instance.monSkillData["huddle_time"]);

        return true;
    }

    void FinishDefence()
    {
        FinishHuddle();

        nextAttack = -1;
        nextAttackComplete = false;
        // Removes the reduction that ChangeSkill0 added and returns the monster to walking.
        damagereduction -= DataBase.Instance.monSkillData["huddle_damage"];
        nextState = MonState.WALK;
    }

    public override bool ChangeBreath()
    {        
        ChangeStateInit();
        stateStr = "breath";
        maxnum = breathnum;
        nextState = MonState.BREATH;

        return true;
    }

    public override bool ChangeSkill1()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.SKILL1;
        // The heal is also blocked while isSkillHit is false.
        isSkillHit = false;
        // Heals once per second starting at once, until HPRestore cancels the repeat.
        InvokeRepeating("HPRestore", 0, 1);

        return true;
    }

    public override bool ChangeAirborne()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WALK;

        // The AirboneMove coroutine handles the launch itself; AnimationLoop holds the frames
        // while airboneState lasts.
        StartCoroutine("AirboneMove");

        InitActive();

        return true;
    }

    public override bool ChangeStun()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        InitActive();

        return true;
    }

    public override bool ChangeIcicle()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        InitActive();

        return true;
    }

    public override bool ChangeWaterBall()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        InitActive();

        return true;
    }

    public override bool ChangeWake()
    {
        // Only a second WAKE is refused, so any interrupted state can recover through here.
        if (state == MonState.WAKE) return false;

        ChangeStateInit();
        base.ChangeWake();

        InitActive();

        return true;
    }    

    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {

            // One frame per loopTime seconds, so 0.02 s per frame in WALK and 0.03 s in JUMP.
            yield return new WaitForSeconds(loopTime);
            num++;

            if (state == MonState.AIRBORNE)
            {
                // While airborne the frame holds at 5 in the first airboneState and at the last
                // hit frame in the next.
                if (num >= 5 && airboneState == 0)
                    num = 5;

                if (num >= hitnum && airboneState == 1)
                    num = hitnum;
            }

            if (state == MonState.KNOCKBACK && num > 5)
                num = 5;

            // Knockback, stun, icicle and water ball hold at frame 5 until their own timers change
            // the state.
            if((state == MonState.STUN && num > 5) || (state == MonState.ICICLE && num > 5) || (state == MonState.WATERBALL && num > 5))
            {
                num = 5;
            }

            if (state == MonState.JUMP)
            {
                // At frame 11 of the wind-up control passes to Update's flight; from then the
                // frame stays at 11 until the landing in Update sets jumpAni back to true and the
                // rest of the jump frames play.
                if (jumpAni && !jumpMove && num == 11)
                {
                    jumpAni = false;
                    jumpMove = true;
                }

                if (!jumpAni && num > 11)
                {
                    num = 11;
                }
            }

            // Waking holds frame 5 until the body, lifted on moveRootTrans, is back on the ground.
            if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
            {
                num = 5;
            }                             

            // Past the last frame the counter wraps and the monster enters nextState, which may
            // have been changed during the animation.
            if (num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();

                if (state == MonState.JUMP)
                {
                    attackPossible = false;
                    SetAttackPossibleInit();

                    // After an attack jump the monster walks back 55 × 4 = 220 units before
                    // turning forward again; a jump with evade set skips this.
                    if (!evade)
                    {                        
                        isBack = true;
                        allBack = 220;
                        dirPos = trans.localPosition + Vector3.right * 55f * 4;
                        nextState = MonState.WALK;
                    }

                    evade = false;
                    evadeJumping = false;
                }

                ChangeState(nextState);                
            }
            // Frames are named by state and number, such as walk_3, and the bash sprite copies the
            // frame while it is shown.
            thisSprite.SetSprite(stateStr + "_" + num);
            if (bashSpriteLife)
                bashSprite.SetSprite(stateStr + "_" + num);
        }
    }
    
    void Update()
    {        
        BaseUpdate();        

        switch (state)
        {
            case MonState.JUMP:
                // The launch and the landing both have height 0, so the landing is checked only
                // after the peak; otherwise the first frame of flight would count as a landing.
                if (evade_fTime > evade_fmaxtime)
                {
                    if (moveRootTrans.localPosition.y <= 0)
                    {
                        if (jumpMove)
                        {
                            // On landing the ground position snaps to the target and the lifted
                            // body is reset, so small per-frame errors in the flight do not
                            // remain.
                            trans.localPosition = evade_targetPos;
                            moveRootTrans.localPosition = Vector3.zero;
                            SetTrack();
                            SetSpriteDepth(false, -1);

                            if (!evade)
                            {
                                // Landing spawns a pooled bomb at the landing point with a 110 by
                                // 70 collider, using GetFinalPower(0) and an airborne effect; if
                                // the pool returns -1 no bomb is made.
                                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                                if (bulletNum != -1)
                                {
                                    bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                                    bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha",
                                        2, 0, true, false, false);
                                    bulletBomb.SetOpenCollider();
                                    bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterShadow", true, GetFinalPower(0), "Airborne", 0, 0);
                                    bulletBomb.SetCollider(new Vector3(0, 0, 0), new Vector3(110, 70, 1));
                                    bulletBomb.SetEgnoreGate();
                                }
                            }
                            else
                            {
                                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                                if (bulletNum != -1)
                                {
                                    bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                                    bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha",
                                        2, 0, true, false, false);
                                    bulletBomb.SetOpenCollider();
                                    bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterShadow", true, GetFinalPower(0), "Airborne", 0, 0);
                                    bulletBomb.SetCollider(new Vector3(0, 0, 0), new Vector3(110, 70, 1));
                                    bulletBomb.SetEgnoreGate();
                                }
                            }

                            AudioManager.Instance.Play((int)AudioManager._soundEffect.ATTACK, false, "voice");
                        }
                        // Releasing jumpAni lets AnimationLoop play the rest of the jump frames.
                        jumpMove = false;
                        jumpAni = true;
                        break;

                    }
                }

                if (jumpMove)
                {
                    isSkillHit = false;
                    // Elapsed time follows the game time scale, so both the ground path and the
                    // height slow down with the game.
                    evade_fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                    pos = trans.localPosition;
                    // The ground position moves straight along the launch angle at jumpSpeed,
                    // while the parabola height is applied only to moveRootTrans, so trans stays
                    // on the ground plane for track and scale.
                    pos.x = Mathf.Cos(angle / 180 * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.x;
                    pos.y = Mathf.Sin(angle / 180 * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.y;
                    trans.localPosition = pos;
                    SetTrackScale(pos);

                    pos = moveRootTrans.localPosition;
                    pos.y = evade_fv_y * evade_fTime - 0.5f * evade_fg * evade_fTime * evade_fTime;
                    moveRootTrans.localPosition = pos;

                    SetSpriteDepth(true, -1);
                }

                break;                

            case MonState.BREATH:
                if(evade)
                    ChangeState(MonState.WALK);

                // A queued heal outranks a queued guard; either one becomes nextAttack and is
                // started by the code below once the bash ping ends.
                if (nextheal)
                {
                    nextheal = false;
                    callheal = true;
                    nextAttack = 1;
                    nextAttackComplete = true;
                    SetSkillPing(3, MonState.NONE);                    
                }
                else if (nexthuddle)
                {
                    nexthuddle = false;
                    callhuddle = true;
                    nextAttack = 0;
                    nextAttackComplete = true;
                    SetSkillPing(3, MonState.NONE);                    
                }
                else
                {
                    // With nothing queued the monster walks on when no player is near, and
                    // otherwise searches attackrange for a soldier to jump at.
                    if (nextAttack == -1)
                    {
                        if (!helloPlayer)
                        {
                            ChangeState(MonState.WALK);
                        }
                        else
                        {
                            if (attackPossible)
                            {
                                dirPos = GameManager.Instance.solidierMng.SearchJumpSolidier(trans.localPosition, attackrange, true, false, false, null, out tempEnemy);

                                if (dirPos != Vector3.zero)
                                {                                    
                                    ChangeState(MonState.JUMP);
                                    break;
                                }
                            }
                        }
                    }
                    else if (nextAttack == 0)
                    {
                        // A queued skill starts only after bashping has ended.
                        if (!bashping)
                        {
                            ChangeState(MonState.SKILL0);
                        }
                    }
                    else if (nextAttack == 1)
                    {
                        if (!bashping)
                        {
                            ChangeState(MonState.SKILL1);
                        }
                    }
                }
                break;

            case MonState.WALK:
                // With evade set the monster jumps toward dirPos, unless a jump is already in
                // flight.
                if (evade)
                {
                    if(!evadeJumping)
                        ChangeState(MonState.JUMP);
                }
                else
                {
                    if (helloPlayer)
                    {
                        ChangeState(MonState.BREATH);
                    }
                    else
                    {
                        if (nextheal)
                        {
                            nextheal = false;
                            callheal = true;
                            nextAttack = 1;
                            nextAttackComplete = true;
                            SetSkillPing(3, MonState.BREATH);                            
                        }
                        else if (nexthuddle)
                        {
                            nexthuddle = false;
                            callhuddle = true;
                            nextAttack = 0;
                            nextAttackComplete = true;
                            SetSkillPing(3, MonState.BREATH);                            
                        }
                        else
                        {
                            // On the forward path a ready attack tries a jump first; if no soldier
                            // is in range it keeps walking, and if attacks are not ready it waits
                            // in BREATH.
                            pos = trans.localPosition;

                            if (!isBack)
                            {
                                if (attackPossible)
                                {
                                    dirPos = GameManager.Instance.solidierMng.SearchJumpSolidier(trans.localPosition, attackrange, true, false, false, null, out tempEnemy);

                                    if (dirPos != Vector3.zero)
                                    {                                        
                                        ChangeState(MonState.JUMP);
                                        break;
                                    }
                                }
                                else
                                {                                    
                                    ChangeState(MonState.BREATH);
                                    break;
                                }
                            }

                            if (!isBack)
                            {
                                pos.x -= speed * Time.deltaTime * GameManager.Instance.gameTimeScale;
                            }
                            else
                            {
                                pos.x += speed * Time.deltaTime * GameManager.Instance.gameTimeScale;
                                // The retreat uses up allBack at walking speed; when it reaches 0
                                // the facing is reset with a zero-length tween.
                                allBack -= speed * Time.deltaTime * GameManager.Instance.gameTimeScale;
                                if (allBack <= 0)
                                {
                                    isBack = false;
                                    moveRot.ResetToBeginning();
                                    moveRot.from = Vector3.zero;
                                    moveRot.to = Vector3.zero;
                                    moveRot.duration = 0;
                                    moveRot.PlayForward();
                                }
                            }

                            // Outside the infinity stage the monster stops at x = -350.
                            if (DataBase.Instance.selectstage != "infinity" && pos.x < -350f)
                            {
                                pos.x = -350f;
                            }

                            trans.localPosition = pos;
                            SetTrackScale(pos);
                        }
                    }
                }
                break;
        }
    }    

    void HPRestore()
    {
        // Each tick heals the heal_hp fraction of max HP; with heal_hp 0.05 and heal_time 5 up to
        // 25 % comes back.
        Heal(maxhp * DataBase.Instance.monSkillData["heal_hp"]);
        hpCount++;

        // The repeat stops after heal_time ticks or at full HP, clamps any overshoot, clears the
        // queue and returns to WALK.
        if (hpCount >= DataBase.Instance.monSkillData["heal_time"] || hp >= maxhp)
        {
            if (hp > maxhp)
                hp = maxhp;
            nextAttack = -1;
            nextAttackComplete = false;
            hpCount = 0;
            CancelInvoke("HPRestore");
            ChangeState(MonState.WALK);
        }
    }        
    
    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
        // Every hit, before base damage is applied, queues the guard, which WALK or BREATH starts
        // on its next update.
        nexthuddle = true;
        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);        
    }    
}
