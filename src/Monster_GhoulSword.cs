/*
 * Drives a ghoul melee monster through two loops: the AnimationLoop coroutine advances the frame
 * counter num every loopTime and fires attacks on fixed frames, while Update moves the unit
 * according to its current state. Each Change override picks a sprite prefix, a frame count maxnum
 * and a nextState, which AnimationLoop passes to ChangeState once num passes maxnum. In BREATH,
 * SelectAttack chooses between a melee swing and a boomerang throw. When Hit rolls the jump
 * chance, it sets evade and a landing point on another track. WALK then calls SetEvade to plan a
 * parabolic jump, and Update flies it until landing spawns a bomb bullet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_GhoulSword : BaseMonster
{
    /// <summary>
    /// Set the first time the walking monster reaches its target column, so it idles there only
    /// once per spawn; Init clears it.
    /// </summary>
    bool idleOnce = false;
    float hitMove = 0.0f;

    /// <summary>
    /// Column given by SetPosition or SetPositionNow; WALK idles once x &lt;= 640 - 55 * targetCol,
    /// e.g. column 2 gives 530.
    /// </summary>
    int targetCol = -1;

    /// <summary>
    /// Frame of SKILL0 on which the boomerang is thrown.
    /// </summary>
    int skillCheckFrame = 0;

    /// <summary>
    /// Set by Hit when the jump roll succeeds; BREATH then switches to WALK, WALK starts SetEvade,
    /// and the end of the jump animation clears it.
    /// </summary>
    bool evade = false;
    int attack0num = 0;
    int attack1num = 0;
    int jumpnum = 0;
    /// <summary>
    /// jumpAni is true while takeoff or landing frames play; at frame 6 of takeoff AnimationLoop
    /// swaps to jumpMove, during which Update flies the unit and the frame is held at 6.
    /// </summary>
    bool jumpMove = false;
    bool jumpAni = false;

    /// <summary>
    /// Boomerang spawn point, 100 left of and 43 above the monster.
    /// </summary>
    Vector3 searchAttackPos = Vector3.zero;

    Bullet_Straight bulletStraight;
    Bullet_Bomb bulletBomb;

    /// <summary>
    /// Keeps SetEvade from planning a second jump during one evade.
    /// </summary>
    bool evadeJumping = false;
    /// <summary>
    /// Ground-plane travel speed; SetEvade resets it to 800 and lowers it for short jumps.
    /// </summary>
    float jumpSpeed = 800.0f;
    /// <summary>
    /// Travel direction in degrees, from DataBase.GetAngle between start and landing point.
    /// </summary>
    float angle = 0.0f;

    #region jump
    /// <summary>
    /// evade_fTime is scaled time since liftoff; evade_fmaxtime is the time to the apex, so the arc
    /// returns to height 0 near twice that value.
    /// </summary>
    float evade_fTime = 0.0f;
    float evade_fmaxtime = 0.0f;
    float evade_fg = 0.0f;
    float evade_fheight = 0.0f;
    float evade_fv_y = 0.0f;
    float evade_fv_x = 0.0f;
    float evade_fmaxheight = 0.0f;

    Vector3 evade_startPos = Vector3.zero;
    Vector3 evade_targetPos = Vector3.zero;

    /// <summary>
    /// Landing point chosen in Hit: current x, y of a different soldier track.
    /// </summary>
    Vector3 evadePos = Vector3.zero;
    #endregion

    // 한번만 초기화
    public override void OnceInit()
    {
        base.OnceInit();
        callCheckEnemy = true;
        searchXvalue = 180;
        airType = "short";
        tribeType = UnitTribe.GHOUL;

        attackLength = "short";

        monNameStr = "ghoulsword";
        // Switches every material of this monster's sprite collection to the blend shader before
        // both sprites are given that collection.
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
        {
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

        // Next state after knockback handling in the base class.
        knockNextState = BaseMonster.MonState.WALK;

        // Frame of attack0 on which Attack() lands the melee hit.
        attackCheckFrame = 5;
        skillCheckFrame = 8;

        walknum = 12;
        hitnum = 8;
        attack0num = 10;
        attack1num = 17;
        idlenum = 22;
        jumpnum = 9;
        breathnum = 14;

        spriteWidth = 184;
        spriteHeight = 152;

        width = 257;
        height = 270;

        deadPos = new Vector3(-3, 73 , 0);

        // The object stays inactive after setup until something activates it.
        gameObject.SetActive(false);
    }


    public override void Init()
    {
        // Runs on each spawn; the jump and evade flags are cleared so a reused monster never
        // starts mid-jump.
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

        AudioManager.Instance.Play(9, false, "voice", 3);
    }
    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {

            // loopTime sets the frame rate; ChangeJump lowers it to 0.04 s to play jump frames
            // faster.
            yield return new WaitForSeconds(loopTime);
            num++;
            // Holds the hit pose at frame 5 while airboneState is 0 and at the last hit frame
            // while it is 1, so the loop never ends the airborne state by itself.
            if (state == MonState.AIRBORNE)
            {
                if ((num >= 5) && (airboneState == 0))
                {
                    num = 5;
                }
                if ((num >= hitnum) && (airboneState == 1))
                {
                    num = hitnum;
                }
            }

            // Knockback, stun, icicle and waterball all freeze on frame 5, below hitnum, so these
            // states only end through a ChangeState call from outside this loop.
            if (state == MonState.KNOCKBACK)
            {
                if (num > 5)
                {
                    num = 5;
                }
            }

            if (state == MonState.STUN)
            {
                if (num > 5)
                {
                    num = 5;
                }
            }

            if (state == MonState.ICICLE)
            {
                if (num > 5)
                {
                    num = 5;
                }
            }

            if (state == MonState.WATERBALL)
            {
                if (num > 5)
                {
                    num = 5;
                }
            }


            if (state == MonState.JUMP)
            {

                // Takeoff frames 0 to 6 play first; on frame 6 flight begins and Update takes over
                // movement.
                if (jumpAni && !jumpMove && num == 6)
                {
                    jumpAni = false;
                    jumpMove = true;

                }
                // During flight the frame is held at 6; after landing Update sets jumpAni again,
                // letting frames run on to jumpnum and end the jump.
                if (!jumpAni)
                {
                    if (num > 6)
                    {
                        num = 6;
                    }
                }

            }

            if (state == MonState.WAKE)
            {
                // Holds the wake pose while the body still has a height offset, so the rest of the
                // animation plays only once it is back on the ground.
                if (num > 5 && moveRootTrans.localPosition != Vector3.zero)
                {
                    num = 5;
                }
            }

            if (state == MonState.ATTACK)
            {

                // One swing per ATTACK cycle; clearing nextAttack and nextAttackComplete makes
                // BREATH choose a fresh attack afterwards.
                if (num == attackCheckFrame)
                {
                    AudioManager.Instance.Play(10, false, "voice", 3);

                    Attack();
                    nextAttack = -1;
                    nextAttackComplete = false;
                    attackPossible = false;
                    SetAttackPossibleInit();
                }
            }

            if (state == MonState.SKILL0)
            {
                if (num == skillCheckFrame)
                {
                    AudioManager.Instance.Play(10, false, "voice", 3);


                    // ActiveBullet returns -1 when no straight bullet is free; no boomerang is
                    // thrown then, but the attack state is still reset below.
                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                    if (bulletNum != -1)
                    {
                        searchAttackPos = trans.localPosition + new Vector3(-100, 43, 0);
                            bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                            bulletStraight.Init(elemental, attackType, this, searchAttackPos, searchAttackPos + Vector3.left, GameManager.Instance.GetAtlas("common_effect"), "axe_", 0, 0, false);
                        // Boomerang range is the distance from the monster to a point 220 left of
                        // the spawn point: with the spawn at (-100, 43) relative to the monster
                        // this is sqrt(320² + 43²), about 323.
                        bulletStraight.SetBoomerang(gameObject, "GhoulSword", searchAttackPos, Vector3.Distance(trans.localPosition,searchAttackPos + Vector3.left * 220) );
                        // The boomerang hits targets tagged other than Monster, with the power
                        // from GetFinalPower(0).
                        bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", true, GetFinalPower(0));
                        
                        bulletStraight.SetCollider(new Vector3(0, 0, 0), new Vector3(90, 40, 1));
                        
                        bulletStraight.SetEgnoreGate();

                    }

                    nextAttack = -1;
                    nextAttackComplete = false;
                    attackPossible = false;
                    SetAttackPossibleInit();
                }
            }

            

            // When the cycle ends, a finished JUMP clears both evade flags before going to
            // nextState (WALK).
            if (num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();

                if (state == MonState.JUMP)
                {
                    evade = false;
                    evadeJumping = false;
                    ChangeState(nextState, false);
                }
                else if (state == MonState.HIT && !evade)
                {
                    if (enemy == null)
                    {
                        ChangeState(MonState.WALK, false);
                    }
                    else
                    {
                        ChangeState(MonState.BREATH, false);
                    }
                }
                else
                {
                    ChangeState(nextState, false);
                }
            }

            // Sprite names are the state prefix plus frame, e.g. "attack0_5"; the bash overlay
            // mirrors the same frame while bashSpriteLife is set.
            thisSprite.SetSprite(stateStr + "_" + num);
            if (bashSpriteLife == true)
            {
                bashSprite.SetSprite(stateStr + "_" + num);
            }



        }
    }
    /// <summary>
    /// Forces the monster straight into its standby BREATH state.
    /// </summary>
    public void SetBring()
    {
        ChangeState(MonState.BREATH, false);
    }

    #region changestate
    public override bool ChangeIdle0()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;

        // After idlenum idle frames the monster resumes walking.
        nextState = MonState.WALK;

        return true;
    }


    public override bool ChangeWalk()
    {
        ChangeStateInit();
        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WALK;

        // Entering WALK drops any pending attack choice so BREATH picks again later.
        nextAttack = -1;
        nextAttackComplete = false;

        evadeJumping = false;

        return true;
    }

    public override bool ChangeKnockBack()
    {
        // Returns false while jumping, airborne, waking or under any crowd-control state, so these
        // states cannot interrupt one another; the same guard is repeated in the other Change
        // methods.
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;
        ChangeStateInit();

        base.ChangeKnockBack();

        stateStr = "hit";
        maxnum = hitnum;


        evadeJumping = false;
        nextState = MonState.WAKE;
        return true;
    }

    
    public override void HitSound()
    {
        AudioManager.Instance.Play(9, false, "voice", 3);


    }
    public override bool ChangeHit()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;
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

        // Adds one ghoulsword kill to the hunt count.
        GameManager.Instance.AddSupportHunt("ghoulsword", 1);

        return true;
    }


    public override bool ChangeAttack()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;
        ChangeStateInit();

        stateStr = "attack0";
        maxnum = attack0num;

        nextAttackComplete = false;
        nextState = MonState.BREATH;

        return true;
    }

    /// <summary>
    /// Has no state guard, unlike ChangeAttack; after the attack1 frames the monster moves to
    /// SKILL1.
    /// </summary>
    public override bool ChangeSkill0()
    {
        ChangeStateInit();

        stateStr = "attack1";
        maxnum = attack1num;
        nextState = MonState.SKILL1;

        return true;
    }

    /// <summary>
    /// SKILL1 names itself as the next state, so breath frames keep repeating in SKILL1 until
    /// another call changes state.
    /// </summary>
    public override bool ChangeSkill1()
    {
        ChangeStateInit();

        stateStr = "breath";
        maxnum = breathnum;
        nextState = MonState.SKILL1;

        return true;
    }

    public override bool ChangeJump()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;
        ChangeStateInit();

        stateStr = "jump";
        maxnum = jumpnum;
        loopTime = 0.04f;


        jumpMove = false;
        jumpAni = true;

        // Makes the unit immune to skill hits and airborne effects during the jump.
        isSkillHit = false;
        tempEgnoreAirborn = true;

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

    public override bool ChangeAirborne()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;
        ChangeStateInit();

        stateStr = "hit";
        maxnum = hitnum;

        nextState = MonState.WALK;

        evadeJumping = false;

        // Airborne motion is run by the AirboneMove coroutine, started by name.
        StartCoroutine("AirboneMove");
        return true;
    }

    public override bool ChangeStun()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;
        ChangeStateInit();

        stateStr = "hit";
        maxnum = hitnum;

        nextState = MonState.WAKE;

        evadeJumping = false;
        return true;
    }

    public override bool ChangeIcicle()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;
        ChangeStateInit();

        stateStr = "hit";
        maxnum = hitnum;

        nextState = MonState.WAKE;

        evadeJumping = false;
        return true;
    }
    public override bool ChangeWaterBall()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;
        ChangeStateInit();

        stateStr = "hit";
        maxnum = hitnum;

        nextState = MonState.WAKE;

        evadeJumping = false;
        return true;
    }

    /// <summary>
    /// Only re-entering WAKE is refused, so waking can interrupt any other state.
    /// </summary>
    public override bool ChangeWake()
    {
        if (state == MonState.WAKE)
            return false;
        ChangeStateInit();
        base.ChangeWake();
        evadeJumping = false;
        return true;
    }
    #endregion

    private void Update()
    {
        // Base per-frame work runs before the state-specific movement.
        BaseUpdate();
        switch (state)
        {

            case MonState.JUMP:

                // Landing is only tested after the apex time has passed and once the arc height is
                // back at or below zero.
                if (evade_fTime > evade_fmaxtime)
                {
                    if (moveRootTrans.localPosition.y <= 0)
                    {
                        // The bomb is spawned only on the first landing frame; afterwards jumpMove
                        // is false and later frames just break.
                        if (jumpMove)
                        {
                            nextAttackComplete = false;

                            // Snaps onto the planned landing point and zeroes the height offset so
                            // rounding in the flight cannot leave the unit off its track.
                            trans.localPosition = evade_targetPos;
                            moveRootTrans.localPosition = Vector3.zero;
                            SetTrack();

                            SetSpriteDepth(false);
                            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                            if (bulletNum != -1)
                            {
                                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                                bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0, true);
                                // The landing bomb hits foot colliders of non-monsters with the
                                // jumpattack skill power and applies Airborne.
                                bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(DataBase.Instance.monSkillData["jumpattack"]), "Airborne", 0, 0);
                                bulletBomb.SetOpenCollider();
                                bulletBomb.SetCollider(new Vector3(0, 0, 0), new Vector3(110, 70, 1));
                                bulletBomb.SetEgnoreGate();
                            }

                            nextAttack = -1;
                            nextAttackComplete = false;
                        }
                        jumpMove = false;
                        jumpAni = true;
                        break;
                    }
                }

                if (jumpMove)
                {

                    isSkillHit = false;
                    evade_fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                    pos = trans.localPosition;

                    // Ground motion moves along angle at jumpSpeed, both scaled by game time;
                    // height is handled separately on moveRootTrans.
                    pos.x = Mathf.Cos(angle / 180f * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.x;
                    pos.y = Mathf.Sin(angle / 180f * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.y;
                    trans.localPosition = pos;
                    SetTrackScale(pos);
                    pos = moveRootTrans.localPosition;


                    // Projectile height y = v·t − g·t²/2, which peaks at evade_fmaxtime and
                    // returns to zero near twice that time.
                    pos.y = evade_fv_y * evade_fTime - 0.5f * evade_fg * evade_fTime * evade_fTime;
                    moveRootTrans.localPosition = pos;
                    SetSpriteDepth(true);
                }
                break;

            case MonState.BREATH:
                // A pending evade takes priority: WALK is where the jump is started.
                if (evade)
                {
                    ChangeState(MonState.WALK, false);
                    break;
                }
                if (nextAttack == -1)
                {
                    if (attackPossible)
                    {
                        // helloPlayer skips the attack choice and swings at once.
                        if (helloPlayer)
                        {
                            ChangeState(MonState.ATTACK, false);
                        }
                        else if (enemy == null)
                        {
                            // With no enemy only nextState is set, so the monster walks again when
                            // the breath cycle ends.
                            nextState = MonState.WALK;
                        }
                        else
                        {
                            SelectAttack();
                        }
                    }
                    else
                    {
                        if (enemy == null && !helloPlayer)
                        {
                            ChangeState(MonState.WALK, false);
                        }
                    }
                }
                else if (nextAttack == 1)
                {
                    // Boomerang waits until the skill ping started by SelectAttack is over.
                    if (!bashping)
                    {
                        ChangeState(MonState.SKILL0, false);
                    }
                }
                else if (nextAttack == 0)
                {
                    if (attackPossible)
                    {
                        ChangeState(MonState.ATTACK, false);
                    }
                }


                break;

            case MonState.WALK:
                if (evade)
                {
                    
                    // SetEvade runs once per evade; evadeJumping stays set until the jump
                    // finishes.
                    if (!evadeJumping)
                    {
                        SetEvade();
                    }
                }
                else
                {
                    if (enemy || helloPlayer)
                    {
                        ChangeState(MonState.BREATH, false);
                    }
                    else
                    {
                        pos = trans.localPosition;
                        // Stops once at the target column, e.g. column 4 stops at x 420, then
                        // keeps walking after the idle.
                        if (pos.x <= 640 - 55 * targetCol && !idleOnce)
                        {
                            idleOnce = true;
                            ChangeState(MonState.IDLE0, false);
                        }
                        else
                        {
                            pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                            // Outside the infinity stage the monster cannot walk past x = -350.
                            if (DataBase.Instance.selectstage != "infinity")
                            {
                                if (pos.x < -350)
                                {
                                    pos.x = -350;
                                }
                            }
                            trans.localPosition = pos;
                        }
                        
                    }
                        
                }
                
                break;
        }
    }

    public override void SetPositionNow(int _row, int _col)
    {

        pos = Vector3.zero;
        // Columns are 55 units apart, counting left from x = 640; column 3 gives x 475.
        pos.x = 640 - _col * 55;
        pos.y = GameManager.Instance.monTrackY[_row];
        this.row = _row;
        SetTrack(row);

        this.targetCol = _col;

        trans.localPosition = pos;

        SetSpriteDepth(false);
        SetTrackScale(pos);
        
      

    }

    public override void SetPosition(int _row, int _col)
    {

        pos = GetSetPos(_row, _col);
        this.row = _row;
        SetTrack(row);
        this.targetCol = _col;

        trans.localPosition = pos;

        SetSpriteDepth(false);
        // Track scale is left alone while airborne so the scale set by the airborne motion is
        // kept.
        if (state != MonState.AIRBORNE)
        {
            SetTrackScale(pos);
        }
    }

    void SelectAttack()
    {
        if (!nextAttackComplete)
        {
            // rand is 0 to 99, so a boomerang value of 30 gives a 30% chance; a NOSKILL buff
            // always forces the melee swing.
            rand = Random.Range(0, 100);
            if ((rand < DataBase.Instance.monHaveList[monNameStr + "_" + "boomerang"]) && !(IsBuff(UnitBuffType.NOSKILL)))
            {
                nextAttack = 1;
            }
            else
            {
                nextAttack = 0;
            }


            

            // Marks the choice as made; a second call before BREATH clears it only returns to
            // BREATH.
            nextAttackComplete = true;

            switch (nextAttack)
            {
                case 0:
                    if (attackPossible)
                    {
                        ChangeState(MonState.ATTACK, false);
                    }
                    else
                    {
                        ChangeState(MonState.BREATH, false);
                    }


                    break;

                case 1:
                    // The boomerang first runs a skill ping of 3, returning to BREATH, where
                    // nextAttack 1 then starts SKILL0.
                    SetSkillPing(3, MonState.BREATH);
                    break;

            }
        }
        else
        {
            ChangeState(MonState.BREATH, false);
        }

        // Cleared on every call so the direct-attack shortcut in BREATH fires only once.
        helloPlayer = false;
    }

    protected override void CheckAttack()
    {
        SelectAttack();
    }

    void SetEvade()
    {
        if (evadeJumping)
        {
            return;
        }

        jumpSpeed = 800;
        evadeJumping = true;
        evade_startPos = trans.localPosition;
        evade_targetPos = evadePos;
        // Landing x is kept between -295 and 60 short of the gate for this row's group (row / 3).
        if (evade_targetPos.x < -295)
        {

            evade_targetPos.x = -295;
        }
        else if (evade_targetPos.x > GameManager.Instance.gateXpos[row / 3] - 60)
        {
            evade_targetPos.x = GameManager.Instance.gateXpos[row / 3] - 60;
        }
        isSkillHit = false;
        angle = DataBase.Instance.GetAngle(evade_startPos, evade_targetPos);
        tempf = Vector3.Distance(evade_startPos, evade_targetPos);

        // Flight time is distance / 800 with a minimum of 0.5 s; e.g. a 200-unit jump would take
        // 0.25 s, so it becomes 0.5 s and jumpSpeed drops to 400.
        tempf = tempf / jumpSpeed;
        if (tempf <= 0.5f)
        {
            tempf = 0.5f;
            jumpSpeed = Vector3.Distance(evade_startPos, evade_targetPos) / tempf;

        }
        evade_fTime = 0.0f;
        // Half the flight time is the time to the apex.
        evade_fmaxtime = (tempf / 2f);

        // Both points get the same offset, which cancels in the height difference below.
        Vector3 tempPos = new Vector3(640, -360, 0);
        Vector3 targetPos = (evade_targetPos + tempPos);
        Vector3 startPos = (evade_startPos + tempPos);

        if (startPos.y > targetPos.y)
        {
            // Apex height is 1.5 times the vertical gap between tracks, but at least 200.
            evade_fmaxheight = ((startPos.y - targetPos.y) * 1.5f);
        }
        else
        {
            evade_fmaxheight = ((targetPos.y - startPos.y) * 1.5f);
        }

        if (evade_fmaxheight < 200)
        {
            evade_fmaxheight = 200;
        }

        evade_fheight = evade_fmaxheight;
        // g = 2h/T² and v = sqrt(2gh) = 2h/T put the apex at time T with height h; for h = 200 and
        // T = 0.25, g = 6400 and v = 1600.
        evade_fg = 2f * evade_fheight / (evade_fmaxtime * evade_fmaxtime);
        evade_fv_y = Mathf.Sqrt(2 * evade_fg * evade_fheight);
        
        ChangeState(MonState.JUMP, false);

    }

    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
        
        // The jump roll happens before damage is applied, only when no evade is already pending
        // and not in the infinity stage.
        if (!evade && DataBase.Instance.selectstage != "infinity")
        {
            rand = Random.Range(0, 100);
            // The chance is the ghoulsword jumpattack percentage from monHaveList, blocked by the
            // NOSKILL buff.
            if ((rand < DataBase.Instance.monHaveList[monNameStr + "_" + "jumpattack"]) && !(IsBuff(UnitBuffType.NOSKILL)))
            {
                if (state != MonState.JUMP && state != MonState.AIRBORNE && state != MonState.WAKE && state != MonState.KNOCKBACK && state != MonState.WATERBALL && state != MonState.STUN && state != MonState.ICICLE)
                {
                    SetTrack();
                    // Redraws until the track differs from the current one, so the landing is
                    // always on another of the four soldier tracks.
                    while (true)
                    {
                        rand = Random.Range(0, 4);
                        if (rand != track)
                        {
                            break;
                        }
                    }
                    evadePos.x = trans.localPosition.x;
                    evadePos.y = GameManager.Instance.solidierTrackY[rand];
                    evadePos.z = 0;
                    evade = true;
                    evadeJumping = false;
                    // Only sets the flags here; the jump itself is started later from WALK via
                    // BREATH.
                    isSkillHit = false;
                }
            }
        }
        // Base hit handling runs whether or not an evade was set up.
        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
    }
}
