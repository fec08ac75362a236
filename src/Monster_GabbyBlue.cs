/*
 * Runs a ranged monster that walks left along its track and stops when a soldier comes within
 * range. It then either spawns a throw effect and fires a straight bullet once that effect reports
 * back, or fires a fast volley of three bullets. Each Change method sets a sprite prefix, a frame
 * count and a follow-up state. The AnimationLoop coroutine advances the frames, fires on the
 * attack frame and moves to nextState when the frames run out, while Update handles per-frame work
 * for the walk, idle, breath and jump states. Hit may roll an evade before passing damage on, and
 * the WALK branch of Update turns that into a backward hop or a jump to another track, both flown
 * on the same parabolic arc.
 */
using System.Collections;
using UnityEngine;

public class Monster_GabbyBlue : BaseMonster
{
    /// <summary>
    /// Throw effect taken from throwMng while idling. Non-null means one is pending for this
    /// monster, and InitActive clicks and releases it when an action is interrupted.
    /// </summary>
    private GameObject childEffect;

    private Monster_GoblinThrowEffect childEffectScript;

    /// <summary>
    /// Set once the throw effect has been spawned, so the idle branch does not spawn a second one.
    /// ChangeWalk clears it.
    /// </summary>
    private bool skillUse;

    private Vector3 searchAttackPos;

    private float targetX;

    private float targetY;

    private int meteocount;

    /// <summary>
    /// Raised by Hit when an evade roll succeeds. The WALK branch of Update turns it into a jump,
    /// and AnimationLoop clears it when the jump's frames run out.
    /// </summary>
    public bool evade;

    private int attackloopnum;

    private int skillattacknum;

    /// <summary>
    /// Counts bullets fired in the current fast volley. SelectAttackType zeroes it, and the chain
    /// back into ATTACK stops once it reaches 3, so a volley fires three shots.
    /// </summary>
    private int fastattack;

    /// <summary>
    /// jumpMove and jumpAni split a jump into phases. Take-off frames play while jumpAni is set,
    /// frame 8 switches to jumpMove so Update moves the body, and landing sets jumpAni again so the
    /// remaining frames play.
    /// </summary>
    private bool jumpMove;

    private bool jumpAni;

    /// <summary>
    /// Percent thresholds for a single roll in Hit: a roll below per_backevade gives a backward
    /// hop, and a roll from there up to per_jumpevade gives a jump attack.
    /// </summary>
    private int per_backevade;

    private int per_jumpevade;

    private Bullet_Straight bulletStraight;

    /// <summary>
    /// True from the moment an evade jump is planned until it ends, so neither the WALK branch nor
    /// the SetEvade methods plan a second jump.
    /// </summary>
    public bool evadeJumping;

    private float angle;

    private float jumpSpeed;

    private float evade_fTime;

    /// <summary>
    /// Time to the top of the arc. With the gravity and launch speed derived from it, the body is
    /// back at height zero after twice this time.
    /// </summary>
    private float evade_fmaxtime;

    private float evade_fg;

    private float evade_fheight;

    private float evade_fv_y;

    private float evade_fv_x;

    private float evade_fendtime;

    private float evade_fendheight;

    private float evade_fmaxheight;

    private Vector3 evade_startPos;

    private Vector3 evade_targetPos;

    /// <summary>
    /// Landing point of a jump-attack evade, chosen in Hit: it keeps the current x and takes the y
    /// of another soldier track.
    /// </summary>
    private Vector3 evadePos;

    /// <summary>
    /// Selects the jump attack over the backward hop, both when WALK plans the evade and in how
    /// Update moves x and y during the flight.
    /// </summary>
    private bool isJumpAttack;

    /// <summary>
    /// One-time setup: points every material of the sprite collection at the tk2d BlendVertexColor
    /// shader, sets frame counts and sizes, reads the evade chances, and leaves the object inactive
    /// until it is placed.
    /// </summary>
    public override void OnceInit()
    {
        base.OnceInit();
        callCheckEnemy = false;
        airType = "short";
        tribeType = UnitTribe.GABBY;
        attackLength = "long";
        monNameStr = "gabbyblue";
        for (var i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
        {
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }

        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        knockNextState = MonState.WALK;
        attackCheckFrame = 6;
        walknum = 15;
        idlenum = 12;
        hitnum = 8;
        attacknum = 12;
        skillattacknum = 11;
        breathnum = 12;
        spriteWidth = 100;
        spriteHeight = 115;
        width = 129;
        height = 151;
        per_backevade = (int)DataBase.Instance.monHaveList[monNameStr + "_backevade"];
        // per_jumpevade is stacked on per_backevade so that one 0–99 roll covers both. For
        // example, backevade 20 and jumpattack 15 give 0–19 for the hop and 20–34 for the jump
        // attack.
        per_jumpevade = per_backevade + (int)DataBase.Instance.monHaveList[monNameStr + "_jumpattack"];
        deadPos = new Vector3(-7f, 48f, 0f);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Per-spawn reset of the attack, evade and jump flags before the monster acts, followed by a
    /// voice clip.
    /// </summary>
    public override void Init()
    {
        base.Init();
        initloopTime = 0.05f;
        initSkillHit = false;
        jumpMove = false;
        jumpAni = false;
        childEffect = null;
        evade = false;
        evadeJumping = false;
        // -1 means no attack has been picked yet; 0 is the normal attack and 1 is the fast volley.
        nextAttack = -1;
        nextAttackComplete = false;
        skillUse = false;
        AudioManager.Instance.Play((int)AudioManager._soundEffect.ELF_MALE_BOSS1_WAR2, false, "voice", 3);
    }

    /// <summary>
    /// Places the monster on a grid cell and starts it walking. Columns are 55 units apart counting
    /// from x = 640, so column 2 gives x = 530, and y comes from the row's entry in monTrackY.
    /// </summary>
    public override void SetPositionNow(int _row, int _col)
    {
        pos = Vector3.zero;
        pos.x = 640 - (_col * 55);
        pos.y = GameManager.Instance.monTrackY[_row];
        row = _row;
        base.SetTrack(row);
        // A zero-duration tween from and to zero rotation clears any tilt left from an earlier use
        // of this object.
        moveRot.ResetToBeginning();
        moveRot.from = new Vector3(0f, 0f, 0f);
        moveRot.to = new Vector3(0f, 0f, 0f);
        moveRot.duration = 0f;
        moveRot.PlayForward();
        trans.localPosition = pos;
        SetTrack();
        SetSpriteDepth(false);
        stateStr = "walk";
        maxnum = walknum;
        thisSprite.gameObject.SetActive(true);
        base.SetTrackScale(pos);
    }

    /// <summary>
    /// Places the monster at GetSetPos without choosing an animation. Track is the row divided by
    /// 3, so row 7 lands on track 2.
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {
        pos = GetSetPos(_row, _col);
        row = _row;
        track = _row / 3;
        moveRot.ResetToBeginning();
        moveRot.from = new Vector3(0f, 0f, 0f);
        moveRot.to = new Vector3(0f, 0f, 0f);
        moveRot.duration = 0f;
        moveRot.PlayForward();
        trans.localPosition = pos;
        SetSpriteDepth(false);
        thisSprite.gameObject.SetActive(true);
        base.SetTrackScale(pos);
    }

    /// <summary>
    /// Drops everything tied to an interrupted action: a pending throw effect is clicked and
    /// released, bash is stopped, and the enemy target and evade-jump flag are cleared.
    /// </summary>
    private void InitActive()
    {
        if (childEffect != null)
        {
            childEffectScript.Click();
            childEffect = null;
        }

        StopBash();
        evadeJumping = false;
        ClearEnemy();
        helloPlayer = false;
    }

    /// <summary>
    /// Plays the idle frames, then holds in attackidle (IDLE1) while Update waits on the throw
    /// effect.
    /// </summary>
    public override bool ChangeIdle0()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.IDLE1;
        return true;
    }

    public override bool ChangeIdle1()
    {
        ChangeStateInit();
        stateStr = "attackidle";
        maxnum = breathnum;
        nextState = MonState.IDLE1;
        return true;
    }

    /// <summary>
    /// Plays the idle frames and then enters BREATH, where Update picks the follow-up attack.
    /// </summary>
    public override bool ChangeSkill0()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.BREATH;
        return true;
    }

    public override bool ChangeSkill2()
    {
        ChangeStateInit();
        stateStr = "skillattack";
        maxnum = skillattacknum;
        nextState = MonState.WALK;
        return true;
    }

    /// <summary>
    /// Every Change method guarded by this seven-state list returns false while in one of those
    /// states, so a jump, airborne, knock-back, stun, ice, water ball or wake is not cut short.
    /// </summary>
    public override bool ChangeJump()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        // A jump reuses the walk frames at a faster 0.03 s per frame. With jumpAni set and
        // jumpMove clear, the take-off frames play before Update starts moving the body.
        ChangeStateInit();
        stateStr = "walk";
        maxnum = walknum;
        loopTime = 0.03f;
        jumpMove = false;
        jumpAni = true;
        tempEgnoreAirborn = true;
        isSkillHit = false;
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

    /// <summary>
    /// Returning to walk ends an attack cycle. skillUse, nextAttack and nextAttackComplete are
    /// reset so the next soldier in range triggers a fresh SelectAttackType roll.
    /// </summary>
    public override bool ChangeWalk()
    {
        ChangeStateInit();
        stateStr = "walk";
        maxnum = walknum;
        skillUse = false;
        nextAttack = -1;
        nextAttackComplete = false;
        nextState = MonState.WALK;
        evadeJumping = false;
        SetTrack();
        SetSpriteDepth(false);
        return true;
    }

    /// <summary>
    /// Knock-back shows walk frames, which AnimationLoop holds at frame 5, then wakes. InitActive
    /// cancels any pending throw.
    /// </summary>
    public override bool ChangeKnockBack()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        base.ChangeKnockBack();
        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WAKE;
        InitActive();
        return true;
    }

    public override void HitSound()
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.ELF_MALE_BOSS1_WAR4, false, "voice", 3);
    }

    public override bool ChangeHit()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.BREATH;
        return true;
    }

    /// <summary>
    /// Hides the sprite and disables the body collider so no further hits land, releases any
    /// pending effect, and adds one support hunt under "gabbyblue".
    /// </summary>
    public override bool ChangeDead()
    {
        ChangeStateInit();
        base.ChangeDead();
        thisSprite.gameObject.SetActive(false);
        bodyCollider.enabled = false;
        InitActive();
        GameManager.Instance.AddSupportHunt("gabbyblue", 1);
        return true;
    }

    /// <summary>
    /// For the fast volley (nextAttack 1) the bash sprite is scaled up. The shot itself is fired by
    /// AnimationLoop on attackCheckFrame, which may also send nextState back to ATTACK.
    /// </summary>
    public override bool ChangeAttack()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        if (nextAttack == 1)
        {
            BashScaleUp();
        }

        nextAttackComplete = false;
        stateStr = "attack0";
        maxnum = attacknum;
        nextState = MonState.WALK;
        return true;
    }

    /// <summary>
    /// Clears the current action and starts the AirboneMove coroutine by name. AnimationLoop then
    /// holds frames according to airboneState.
    /// </summary>
    public override bool ChangeAirborne()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        InitActive();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WALK;
        StartCoroutine("AirboneMove");
        return true;
    }

    public override bool ChangeStun()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;
        InitActive();
        return true;
    }

    public override bool ChangeIcicle()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;
        InitActive();
        return true;
    }

    public override bool ChangeWaterBall()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;
        InitActive();
        return true;
    }

    /// <summary>
    /// Wake is refused only while already waking, so it can follow any of the locked states.
    /// </summary>
    public override bool ChangeWake()
    {
        if (state == MonState.WAKE)
        {
            return false;
        }

        ChangeStateInit();
        base.ChangeWake();
        InitActive();
        return true;
    }

    /// <summary>
    /// Each loopTime tick advances num, applies per-state frame holds, switches state when num
    /// passes maxnum, and fires the bullet on the attack frame. It then shows the sprite named
    /// stateStr_num, for example "attack0_6".
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(loopTime);
            num++;
            // While airborne, frame 5 is held during airboneState 0 and the last hit frame during
            // airboneState 1.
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

            // These states hold frame 5, which is below their maxnum, so they do not end by
            // running out of frames.
            if (state == MonState.KNOCKBACK && num > 5)
            {
                num = 5;
            }

            if (state == MonState.STUN && num > 5)
            {
                num = 5;
            }

            if (state == MonState.ICICLE && num > 5)
            {
                num = 5;
            }

            if (state == MonState.WATERBALL && num > 5)
            {
                num = 5;
            }

            if (state == MonState.JUMP)
            {
                // Frame 8 of the take-off hands over to Update's flight. While flying (jumpAni
                // clear) the frame stays at 8 until landing sets jumpAni again.
                if (jumpAni && !jumpMove && num == 8)
                {
                    jumpAni = false;
                    jumpMove = true;
                }

                if (!jumpAni && num > 8)
                {
                    num = 8;
                }
            }

            // Waking holds frame 5 until moveRootTrans is back at zero, that is, until the body
            // has come down.
            if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
            {
                num = 5;
            }

            // Passing maxnum wraps the frames and moves to nextState. A jump that ends this way
            // also clears evade and evadeJumping, which completes the evade started in Hit.
            if (num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();
                if (state == MonState.JUMP)
                {
                    evade = false;
                    evadeJumping = false;
                }

                ChangeState(nextState);
            }

            // Shot frame: if the pool has a free straight bullet, it is launched leftward from 91
            // units left and 25 up of the monster, along its own track. With no free bullet (-1),
            // nothing is fired and nextState stays WALK as set by ChangeAttack.
            if (num == attackCheckFrame && state == MonState.ATTACK)
            {
                AudioManager.Instance.Play((int)AudioManager._soundEffect.ELF_MALE_BOSS1_WAR3, false, "voice", 3);
                attackPossible = false;
                SetAttackPossibleInit();
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                if (bulletNum != -1)
                {
                    searchAttackPos = trans.localPosition + new Vector3(-91f, 25f, 0f);
                    bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                    bulletStraight.Init(elemental, attackType, this, searchAttackPos, searchAttackPos + Vector3.left, GameManager.Instance.GetAtlas("common_effect"), "iceball_", 9, 0.05f);
                    bulletStraight.SetTurn(string.Empty, 180f);
                    bulletStraight.SetTargetTrack(track);
                    switch (nextAttack)
                    {
                        case -1:
                        case 0:
                            {
                                // Normal shot: a single roll against the createice chance decides
                                // both the CreateIceEarth effect name and its createice value, and
                                // NOSKILL blocks it. For example, a chance of 30 and a roll of 12
                                // attach the effect.
                                rand = Random.Range(0, 100);
                                bulletStraight.SetTargetInfo(
                                    bulletNum,
                                    "Monster",
                                    "NotMonster",
                                    false,
                                    GetFinalPower(0f),
                                    rand < DataBase.Instance.monHaveList[monNameStr + "_createice"] && !IsBuff(UnitBuffType.NOSKILL) ? "CreateIceEarth" : string.Empty,
                                    0f,
                                    rand < DataBase.Instance.monHaveList[monNameStr + "_createice"] && !IsBuff(UnitBuffType.NOSKILL) ? DataBase.Instance.monSkillData["createice"] : 0f);
                                nextAttack = -1;
                                nextAttackComplete = false;
                                break;
                            }

                        // A volley shot uses fastattack_power and carries no extra effect.
                        case 1:
                            {
                                bulletStraight.SetTargetInfo(
                                    bulletNum,
                                    "Monster",
                                    "NotMonster",
                                    false,
                                    GetFinalPower(DataBase.Instance.monSkillData["fastattack_power"]),
                                    string.Empty,
                                    0f,
                                    0f);
                                break;
                            }
                    }

                    bulletStraight.SetEgnoreGate();
                    // Volley chain: fastattack goes 1, 2, 3 over the three shots. The first two
                    // send the animation back into ATTACK; the third ends in WALK and clears the
                    // attack choice.
                    fastattack++;
                    if (nextAttack == 1 && fastattack < 3)
                    {
                        nextState = MonState.ATTACK;
                    }
                    else
                    {
                        nextState = MonState.WALK;
                        nextAttack = -1;
                        nextAttackComplete = false;
                    }

                    bulletStraight.SetScale(0.5f);
                    bulletStraight.SetCollider(Vector3.zero, Vector3.one * 50f);
                }
            }

            thisSprite.SetSprite(stateStr + "_" + num);
            if (bashSpriteLife)
            {
                bashSprite.SetSprite(stateStr + "_" + num);
            }
        }
    }

    /// <summary>
    /// Per-frame behaviour after the base update: flight in JUMP, choice of follow-up in BREATH,
    /// movement and range check in WALK, and waiting on the throw effect in IDLE0 and IDLE1.
    /// </summary>
    private void Update()
    {
        BaseUpdate();
        switch (state)
        {
            case MonState.JUMP:
                {
                    // Landing: once the arc time has passed and the body is at or below the
                    // ground, the position snaps to evade_targetPos and the vertical offset is
                    // zeroed. jumpAni then lets AnimationLoop play the remaining frames, and JUMP
                    // ends when those run out.
                    if (evade_fTime > evade_fmaxtime && moveRootTrans.localPosition.y <= 0f)
                    {
                        SetTrack();
                        SetSpriteDepth(false);
                        trans.localPosition = evade_targetPos;
                        jumpMove = false;
                        jumpAni = true;
                        moveRootTrans.localPosition = Vector3.zero;
                        nextAttack = -1;
                        nextAttackComplete = false;
                        break;
                    }

                    if (jumpMove)
                    {
                        isSkillHit = false;
                        // Flight time is scaled by gameTimeScale, so a slowed game also slows the
                        // arc.
                        evade_fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                        if (isJumpAttack)
                        {
                            if (jumpMove)
                            {
                                pos = trans.localPosition;
                                // The jump attack moves along angle (in degrees, converted using
                                // 3.14 for pi) at jumpSpeed, covering start to target in the
                                // planned time. SetTrackScale follows the changing y.
                                pos.x = (Mathf.Cos((angle / 180f) * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale) + pos.x;
                                pos.y = (Mathf.Sin((angle / 180f) * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale) + pos.y;
                                trans.localPosition = pos;
                                base.SetTrackScale(pos);
                            }
                        }
                        else
                        {
                            // The backward hop sets x directly from elapsed time, so it reaches
                            // the target x exactly when the arc lands.
                            pos = trans.localPosition;
                            pos.x = evade_startPos.x + evade_fv_x * evade_fTime;
                            trans.localPosition = pos;
                        }

                        pos = moveRootTrans.localPosition;
                        // Height above the track is v·t − ½·g·t², drawn on moveRootTrans so the
                        // track position stays separate. It peaks at evade_fheight at
                        // evade_fmaxtime and returns to zero at twice that time.
                        pos.y = (evade_fv_y * evade_fTime) - (0.5f * evade_fg * evade_fTime * evade_fTime);
                        moveRootTrans.localPosition = pos;
                        SetSpriteDepth(true);
                    }

                    break;
                }

            case MonState.BREATH:
                {
                    // An evade, or an attack not yet chosen, sends the monster back to walking.
                    // Otherwise it waits until bashping is false and then attacks, whether normal
                    // or volley.
                    if (evade)
                    {
                        ChangeState(MonState.WALK);
                    }

                    if (nextAttack == -1)
                    {
                        ChangeState(MonState.WALK);
                    }
                    else if (nextAttack == 1)
                    {
                        if (!bashping)
                        {
                            ChangeState(MonState.ATTACK);
                        }
                    }
                    else if (nextAttack == 0 && !bashping)
                    {
                        ChangeState(MonState.ATTACK);
                    }

                    break;
                }

            case MonState.WALK:
                {
                    // Evades start only from WALK, so a flag raised by Hit during another state
                    // waits until the monster walks again.
                    if (evade)
                    {
                        if (!evadeJumping)
                        {
                            if (!isJumpAttack)
                            {
                                SetEvadeBackWard();
                            }
                            else
                            {
                                SetEvadeJumpAttack();
                            }
                        }
                    }
                    else
                    {
                        pos = trans.localPosition;
                        // Unless skillUse is set, a soldier on this track closer than attackrange
                        // stops the walk for this frame and starts the attack choice.
                        if (!skillUse && GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, (float)attackrange, track, false, true) < attackrange)
                        {
                            SelectAttackType();
                            break;
                        }

                        // Walks left at speed units per second, scaled by gameTimeScale. Outside
                        // the infinity stage, x never goes below -350.
                        pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                        if (DataBase.Instance.selectstage != "infinity" && pos.x < -350f)
                        {
                            pos.x = -350f;
                        }

                        trans.localPosition = pos;
                        base.SetTrackScale(pos);
                    }

                    break;
                }

            case MonState.IDLE0:
            case MonState.IDLE1:
                {
                    // Once attackPossible is set, a single throw effect is spawned 20 units left
                    // and 30 up of the monster with the base power. skillUse keeps a second one
                    // from spawning.
                    if (!skillUse && childEffect == null && attackPossible)
                    {
                        childEffect = GameManager.Instance.throwMng.Appear();
                        childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
                        childEffectScript.Init(GetFinalPower(0f), trans.localPosition + new Vector3(-20f, 30f, 0f));
                        skillUse = true;
                    }

                    if (childEffect != null)
                    {
                        // The effect reports back through its flags: isAttackPossible leads into
                        // ATTACK, while isCancle drops the effect, resets attack readiness and
                        // returns to walking.
                        if (skillUse && childEffectScript.isAttackPossible)
                        {
                            childEffect = null;
                            searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, -1, 0f);
                            ChangeState(MonState.ATTACK);
                        }

                        if (skillUse && childEffectScript.isCancle)
                        {
                            childEffect = null;
                            attackPossible = false;
                            SetAttackPossibleInit();
                            ChangeState(MonState.WALK);
                        }
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Runs once per approach, because nextAttackComplete blocks rerolls until ChangeWalk clears
    /// it. A roll under the fastattack chance without NOSKILL picks the volley and calls
    /// SetSkillPing(3, BREATH); any other roll goes to IDLE0 for the throw-then-shoot attack.
    /// </summary>
    private void SelectAttackType()
    {
        if (!nextAttackComplete)
        {
            rand = Random.Range(0, 100);
            if (rand < DataBase.Instance.monHaveList[monNameStr + "_fastattack"] && !IsBuff(UnitBuffType.NOSKILL))
            {
                fastattack = 0;
                nextAttack = 1;
            }
            else
            {
                nextAttack = 0;
            }

            nextAttackComplete = true;
            switch (nextAttack)
            {
                case 0:
                    {
                        ChangeState(MonState.IDLE0);
                        break;
                    }

                case 1:
                    {
                        SetSkillPing(3, MonState.BREATH);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Plans a hop toward positive x, the opposite of the walk, by a whole number of 55-unit
    /// columns drawn between backevade_min and backevade_max and truncated to an int.
    /// </summary>
    private void SetEvadeBackWard()
    {
        if (evadeJumping)
        {
            return;
        }

        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return;
        }

        evadeJumping = true;
        evade_fTime = 0f;
        evade_fmaxtime = 0.3f;
        isSkillHit = false;
        evade_startPos = trans.localPosition;
        rand = (int)Random.Range(DataBase.Instance.monSkillData["backevade_min"], DataBase.Instance.monSkillData["backevade_max"]);
        evade_targetPos = trans.localPosition + new Vector3(rand * 55, 0f, 0f);
        // The target is kept between x = -295 and 60 units before the gate of this track (row /
        // 3).
        if (evade_targetPos.x < -295f)
        {
            evade_targetPos.x = -295f;
        }
        else if (evade_targetPos.x > GameManager.Instance.gateXpos[row / 3] - 60f)
        {
            evade_targetPos.x = GameManager.Instance.gateXpos[row / 3] - 60f;
        }

        var _pivot1 = new Vector3(640f, -360f, 0f);
        var _pos1 = evade_targetPos + _pivot1;
        var _pos2 = evade_startPos + _pivot1;
        // Arc fitting: with peak height h = 140 at time T = 0.3, g = 2h/T² ≈ 3111 and launch speed
        // v = √(2gh) = 2h/T ≈ 933. The peak therefore comes at T and the body is on the ground
        // again at 2T.
        evade_fendheight = 0f;
        evade_fheight = 140f;
        evade_fg = 2f * evade_fheight / (evade_fmaxtime * evade_fmaxtime);
        evade_fv_y = Mathf.Sqrt(2f * evade_fg * evade_fheight);
        var _ten = evade_fg;
        var _thalf = -2f * evade_fv_y;
        var _the = 2f * evade_fendheight;
        // Landing time solves g·t² − 2v·t + 2·endheight = 0; with endheight 0 this is 2v/g = 0.6
        // s. v_x spreads the x distance over that time, so 3 columns (165 units) give 275 units
        // per second. The pivot offsets cancel in the difference.
        evade_fendtime = (-_thalf + Mathf.Sqrt((_thalf * _thalf) - (4f * _ten * _the))) / (2f * _ten);
        evade_fv_x = -(_pos2.x - _pos1.x) / evade_fendtime;
        ChangeState(MonState.JUMP);
    }

    /// <summary>
    /// Plans a straight-line jump to evadePos, clamped the same way as the hop. The flight time is
    /// the distance divided by 800, but at least 0.5 s.
    /// </summary>
    private void SetEvadeJumpAttack()
    {
        if (evadeJumping)
        {
            return;
        }

        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return;
        }

        jumpSpeed = 800f;
        evadeJumping = true;
        evade_startPos = trans.localPosition;
        evade_targetPos = evadePos;
        if (evade_targetPos.x < -295f)
        {
            evade_targetPos.x = -295f;
        }
        else if (evade_targetPos.x > GameManager.Instance.gateXpos[row / 3] - 60f)
        {
            evade_targetPos.x = GameManager.Instance.gateXpos[row / 3] - 60f;
        }

        isSkillHit = false;
        angle = DataBase.Instance.GetAngle(evade_startPos, evade_targetPos);
        tempf = Vector3.Distance(evade_startPos, evade_targetPos);
        tempf = tempf / jumpSpeed;
        // For example, a 200-unit jump would take 0.25 s, so it is stretched to 0.5 s and
        // jumpSpeed drops to 400.
        if (tempf <= 0.5f)
        {
            tempf = 0.5f;
            jumpSpeed = Vector3.Distance(evade_startPos, evade_targetPos) / tempf;
        }

        evade_fTime = 0f;
        // The arc peaks at half the flight time, so the body lands just as the straight-line
        // travel ends. Peak height is 1.5 times the vertical distance, with a minimum of 200: a
        // 100-unit track change gives 150, which is raised to 200.
        evade_fmaxtime = tempf / 2f;
        var _pivot1 = new Vector3(640f, -360f, 0f);
        var _pos1 = evade_targetPos + _pivot1;
        var _pos2 = evade_startPos + _pivot1;
        if (_pos2.y > _pos1.y)
        {
            evade_fmaxheight = (_pos2.y - _pos1.y) * 1.5f;
        }
        else
        {
            evade_fmaxheight = (_pos1.y - _pos2.y) * 1.5f;
        }

        if (evade_fmaxheight < 200f)
        {
            evade_fmaxheight = 200f;
        }

        evade_fheight = evade_fmaxheight;
        evade_fg = 2f * evade_fheight / (evade_fmaxtime * evade_fmaxtime);
        evade_fv_y = Mathf.Sqrt(2f * evade_fg * evade_fheight);
        ChangeState(MonState.JUMP);
    }

    private void FinishEvade()
    {
        evade = false;
        isJumpAttack = false;
    }

    /// <summary>
    /// A hit taken while not evading and not in a locked state may roll an evade. base.Hit still
    /// receives the damage in every case.
    /// </summary>
    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
        if (!evade && state != MonState.JUMP && state != MonState.AIRBORNE && state != MonState.WAKE && state != MonState.KNOCKBACK && state != MonState.WATERBALL && state != MonState.STUN && state != MonState.ICICLE)
        {
            rand = Random.Range(0, 100);
            if (rand < per_backevade && !IsBuff(UnitBuffType.NOSKILL))
            {
                evade = true;
                evadeJumping = false;
                isJumpAttack = false;
            }
            else if (rand < per_jumpevade && !IsBuff(UnitBuffType.NOSKILL) && DataBase.Instance.selectstage != "infinity")
            {
                // The jump attack is not rolled in the infinity stage. A track from 0–3 other than
                // the current one is found by rerolling, and evadePos keeps the current x with
                // that track's soldier y.
                evade = true;
                evadeJumping = false;
                isJumpAttack = true;
                // SetTrack refreshes track first, so the reroll excludes the track the monster is
                // actually on.
                SetTrack();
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
                evadePos.z = 0f;
            }
        }

        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
    }
}
