/*
 * Runs a lane monster that walks left, shoots straight fireball bullets at soldiers within range,
 * and sometimes hops backward after being hit. Update drives the walk, breath, idle and jump
 * behaviour each frame. The AnimationLoop coroutine advances the frame counter num, holds frames
 * for disabled states, spawns bullets on fixed frames and switches to nextState once num passes
 * maxnum. Hit sets evade, which WALK turns into a ballistic jump computed by SetEvade. The
 * nextAttack / nextAttackComplete pair carries the attack choice: -1 means none chosen, 0 a single
 * shot via IDLE1, and 1 a three-shot skill via SKILL1.
 */
using UnityEngine;
using System.Collections;

public class Monster_GabbyArcher : BaseMonster
{
    /// <summary>
    /// Throw effect taken from throwMng while in IDLE0 or IDLE1. While it is non-null, no second
    /// one is requested; InitActive cancels it with Click before dropping it.
    /// </summary>
    private GameObject childEffect;
    private Monster_GoblinThrowEffect childEffectScript;
    /// <summary>
    /// Spawn point of the next bullet: this monster's position plus its parent's position plus a
    /// fixed muzzle offset, recomputed for every shot.
    /// </summary>
    private Vector3 searchAttackPos;
    private int attackidlenum;
    private float targetX;
    private float targetY;
    private int meteocount;
    /// <summary>
    /// Set by Hit when the backevade roll succeeds. WALK turns it into a jump; it is cleared when
    /// the jump animation ends or in BREATH once helloPlayer is true.
    /// </summary>
    private bool evade;
    private int attackloopnum;
    private int attack0num;
    private int attack1num;
    /// <summary>
    /// Animation frame on which the single ATTACK shot is spawned; attack1CheckFrame is the same
    /// for the SKILL1 volley.
    /// </summary>
    private int attack0CheckFrame;
    private int attack1CheckFrame;

    private int jumpnum;
    /// <summary>
    /// A jump has two phases: jumpAni plays the take-off frames until frame 7, then jumpMove lets
    /// Update move the body while the frame is held at 7.
    /// </summary>
    private bool jumpMove;
    private bool jumpAni;

    private string tempstr;
    private Bullet_Straight bulletStraight;

    /// <summary>
    /// Guards SetEvade so the jump curve is computed only once per evade; ChangeWalk, InitActive
    /// and the end of the jump clear it.
    /// </summary>
    private bool evadeJumping;
    /// <summary>
    /// Scaled time since the jump began; compared with evade_fmaxtime, the time to the apex, before
    /// landing is tested.
    /// </summary>
    private float evade_fTime;
    private float evade_fmaxtime;
    /// <summary>
    /// Gravity, apex height and start velocities of the evade arc; SetEvade fills these in from
    /// evade_fmaxtime and evade_fheight.
    /// </summary>
    private float evade_fg;
    private float evade_fheight;
    private float evade_fv_y;
    private float evade_fv_x;
    /// <summary>
    /// Time at which the arc returns to evade_fendheight; used only to derive the horizontal speed
    /// evade_fv_x.
    /// </summary>
    private float evade_fendtime;
    private float evade_fendheight;
    private Vector3 evade_startPos;
    private Vector3 evade_targetPos;

    public Monster_GabbyArcher()
        : base()
    {
    }

    /// <summary>
    /// Sets up a pooled instance once. The shader is set on each material of the shared sprite
    /// collection before that collection is given to both the body and bash sprites. The frame
    /// counts are the last frame index, because AnimationLoop shows frames 0 through maxnum. The
    /// object stays inactive until spawned.
    /// </summary>
    public override void OnceInit()
    {
        base.OnceInit();
        callCheckEnemy = false;
        airType = "short";
        tribeType = UnitTribe.GABBY;

        attackLength = "long";
        monNameStr = "gabbyarcher";
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        knockNextState = MonState.WALK;
        attack0CheckFrame = 9;
        attack1CheckFrame = 9;
        walknum = 14;
        idlenum = 15;
        hitnum = 9;
        attack0num = 12;
        attack1num = 18;
        breathnum = 14;
        jumpnum = 14;


        spriteWidth = 157;
        spriteHeight = 150;
        width = 220;
        height = 195;
        deadPos = new Vector3(-8, 54, 0);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets per-spawn state so a reused instance starts with no pending throw effect, no evade
    /// and no chosen attack.
    /// </summary>
    public override void Init()
    {
        base.Init();
        initloopTime = 0.05f;
        initSkillHit = false;
        isSkillHit = false;
        jumpMove = false;
        jumpAni = false;
        childEffect = null;
        evade = false;
        evadeJumping = false;

        nextAttack = -1;
        nextAttackComplete = false;
        AudioManager.Instance.Play(31, false, "voice", 3);

    }

    /// <summary>
    /// Places the monster straight onto a grid cell: x = 640 - col * 55, so col 2 gives x 530, and
    /// y is the row's track height. It then queues BREATH as the next state and starts the
    /// HitAnimation coroutine.
    /// </summary>
    public override void SetPositionNow(int _row, int _col)
    {
        pos.x = 640 - (_col * 55);
        pos.y = GameManager.Instance.monTrackY[_row];
        row = _row;
        trans.localPosition = pos;
        SetSpriteDepth(false);

        SetTrack(row);
        isSkillHit = false;
        nextState = MonState.BREATH;
        SetEffect("dead", 0, -9999);
        StartCoroutine("HitAnimation");

        SetTrackScale(pos);
    }

    /// <summary>
    /// Places the monster at GetSetPos's position for the cell and sets the moveRot tween to zero
    /// rotation with zero duration, so any rotation left from an earlier use is cleared at once.
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {
        pos = GetSetPos(_row, _col);
        row = _row;
        SetTrack(row);
        moveRot.ResetToBeginning();
        moveRot.from = new Vector3(0, 0, 0);
        moveRot.to = new Vector3(0, 0, 0);
        moveRot.duration = 0;
        moveRot.PlayForward();

        trans.localPosition = pos;
        SetSpriteDepth(false);
        thisSprite.gameObject.SetActive(true);

        SetTrackScale(pos);

    }

    /// <summary>
    /// Cancels the current action when the monster is disabled, killed or woken: it clicks away a
    /// pending throw effect, stops the bash, drops the enemy and clears evadeJumping and
    /// helloPlayer.
    /// </summary>
    private void InitActive()
    {
        if (childEffect != null)
        {
            childEffectScript.Click();
            childEffect = null;
        }
        StopBash();

        ClearEnemy();
        evadeJumping = false;

        helloPlayer = false;
    }

    public override bool ChangeIdle0()
    {
        ChangeStateInit();

        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.IDLE0;

        return true;
    }

    public override bool ChangeIdle1()
    {
        ChangeStateInit();

        stateStr = "breath";
        maxnum = breathnum;
        nextState = MonState.IDLE1;

        return true;
    }


    /// <summary>
    /// Three-shot skill: its bullets spawn on attack1CheckFrame, and after attack1num frames the
    /// monster goes back to WALK.
    /// </summary>
    public override bool ChangeSkill1()
    {
        ChangeStateInit();

        stateStr = "attack1";
        maxnum = attack1num;
        nextState = MonState.WALK;
        bash = true;
        BashScaleUp();

        return true;
    }
    /// <summary>
    /// Refuses to start while already jumping or in any of the disabled states. Otherwise it plays
    /// the jump frames faster (0.03 s per frame) and starts in the take-off phase. The motion uses
    /// the evade_ values, so SetEvade must fill them in before this is called.
    /// </summary>
    public override bool ChangeJump()
    {
        if (state == MonState.JUMP ||
            state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
            return false;
        ChangeStateInit();


        stateStr = "jump";
        maxnum = jumpnum;

        isSkillHit = false;
        loopTime = 0.03f;
        jumpMove = false;
        jumpAni = true;
        tempEgnoreAirborn = true;
        nextState = MonState.WALK;

        return true;
    }


    public override void HitSound()
    {
        AudioManager.Instance.Play(33, false, "voice", 3);
    }

    /// <summary>
    /// A hit reaction is skipped in the same locked states as a jump; otherwise the hit frames play
    /// and the monster returns to BREATH.
    /// </summary>
    public override bool ChangeHit()
    {
        if (state == MonState.JUMP ||
            state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
            return false;
        ChangeStateInit();

        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.BREATH;

        return true;
    }

    /// <summary>
    /// BREATH loops into itself. Update decides when to leave it, based on evade, helloPlayer,
    /// enemy and nextAttack.
    /// </summary>
    public override bool ChangeBreath()
    {
        ChangeStateInit();

        stateStr = "breath";
        maxnum = breathnum;
        nextState = MonState.BREATH;
        if (nextAttack == 1)
        {
            SetSkillPing(3, MonState.NONE);
        }
        return true;
    }

    /// <summary>
    /// Entering WALK makes the monster hittable by skills again and discards any chosen attack. It
    /// also resets evadeJumping, so a later evade computes a new jump.
    /// </summary>
    public override bool ChangeWalk()
    {
        ChangeStateInit();
        stateStr = "walk";
        maxnum = walknum;
        isSkillHit = true;

        nextAttack = -1;
        nextAttackComplete = false;
        evadeJumping = false;
        nextState = MonState.WALK;
        SetTrack();
        SetSpriteDepth(false);

        return true;
    }

    /// <summary>
    /// Knockback reuses the walk frames, which AnimationLoop holds at frame 5, and ends in WAKE.
    /// </summary>
    public override bool ChangeKnockBack()
    {
        if (state == MonState.JUMP ||
            state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
            return false;

        ChangeStateInit();

        base.ChangeKnockBack();

        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WAKE;
        InitActive();
        return true;
    }

    /// <summary>
    /// Hides the body sprite and disables the collider so the dead monster is neither drawn nor
    /// hit, then records one kill for "gabbyarcher".
    /// </summary>
    public override bool ChangeDead()
    {
        ChangeStateInit();

        base.ChangeDead();

        thisSprite.gameObject.SetActive(false);

        bodyCollider.enabled = false;

        InitActive();

        GameManager.Instance.AddSupportHunt("gabbyarcher", 1);
        return true;
    }

    /// <summary>
    /// Single shot: the bullet spawns on attack0CheckFrame, and after attack0num frames the monster
    /// returns to WALK.
    /// </summary>
    public override bool ChangeAttack()
    {
        if (state == MonState.JUMP ||
            state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
            return false;
        ChangeStateInit();

        stateStr = "attack0";
        maxnum = attack0num;
        nextState = MonState.WALK;

        return true;
    }

    /// <summary>
    /// Airborne plays the hit frames while the AirboneMove coroutine moves the body; AnimationLoop
    /// holds the frame according to airboneState.
    /// </summary>
    public override bool ChangeAirborne()
    {
        if (state == MonState.JUMP ||
            state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
            return false;
        ChangeStateInit();

        InitActive();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WALK;
        StartCoroutine("AirboneMove");

        return true;
    }

    /// <summary>
    /// Stun, icicle and water ball all play the hit frames held at frame 5 and go to WAKE
    /// afterwards.
    /// </summary>
    public override bool ChangeStun()
    {
        if (state == MonState.JUMP ||
            state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
            return false;
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = BaseMonster.MonState.WAKE;
        InitActive();
        return true;
    }

    public override bool ChangeIcicle()
    {
        if (state == MonState.JUMP ||
            state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
            return false;
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = BaseMonster.MonState.WAKE;
        InitActive();
        return true;
    }

    public override bool ChangeWaterBall()
    {
        if (state == MonState.JUMP ||
            state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
            return false;
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = BaseMonster.MonState.WAKE;
        InitActive();
        return true;
    }

    /// <summary>
    /// Only a repeated WAKE is refused, so waking can interrupt any other state.
    /// </summary>
    public override bool ChangeWake()
    {
        if (state == MonState.WAKE)
            return false;
        ChangeStateInit();

        base.ChangeWake();
        InitActive();
        return true;
    }



    /// <summary>
    /// Advances one frame every loopTime seconds. Frames are held for states that wait on something
    /// else, and num wraps to 0 with a change to nextState after maxnum. For example, with
    /// attack0num 12, frames 0 to 12 are shown and the thirteenth tick switches to WALK. The sprite
    /// name is built from stateStr and num after any state change, so a new state starts at frame
    /// 0.
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(loopTime);
            num++;
            if (state == MonState.AIRBORNE)
            {
                // In the air, frame 5 is held while airboneState is 0, and the last hit frame
                // while it is 1.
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
                if (num > 5)
                    num = 5;
            if (state == MonState.STUN)
                if (num > 5)
                    num = 5;
            if (state == MonState.ICICLE)
                if (num > 5)
                    num = 5;
            if (state == MonState.WATERBALL)
                if (num > 5)
                    num = 5;
            if (state == MonState.JUMP)
            {
                // num is incremented before this test, so take-off ends exactly when frame 7 is
                // reached. After landing, num is 7 and jumpAni is true again, so the next tick
                // moves to 8 and the rest of the jump frames play without the hold.
                if (jumpAni && !jumpMove &&  num == 7)
                {
                    jumpAni = false;
                    jumpMove = true;
                }
                if(!jumpAni)
                    if (num > 7)
                        num = 7;
            }
            // WAKE holds frame 5 until the moving root has come back to its rest position.
            if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
            {
                num = 5;
            }

            if (num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();
                // Finishing the jump animation ends the evade, so WALK resumes normal movement.
                if (state == MonState.JUMP)
                {
                    evade = false;
                    evadeJumping = false;
                }
                ChangeState(nextState);
            }
            // A pool index of -1 means no bullet was available. The shot is then skipped, but the
            // attack still counts as used and its cooldown restarts.
            if (num == attack0CheckFrame && state == MonState.ATTACK)
            {
                AudioManager.Instance.Play(32, false, "voice", 3);
                AttackBuffCheck();
                searchAttackPos = trans.localPosition + trans.parent.localPosition + new Vector3(-47, 8, 0);

                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                if (bulletNum != -1)
                {
                    // Random.Range(0, 100) gives 0 to 99, so a "_burn" value of 30 gives burn on
                    // 30 rolls out of 100, and 0 never gives burn. The NOSKILL buff blocks it.
                    rand = UnityEngine.Random.Range(0, 100);
                    if (rand < DataBase.Instance.monHaveList[monNameStr + "_burn"] && !IsBuff(UnitBuffType.NOSKILL))
                        tempstr = "Burn";
                    else
                        tempstr = string.Empty;
                    bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                    // The bullet is aimed at a point 50 units to the left of its spawn, and
                    // SetTurn rotates the sprite 180 degrees to face that way.
                    bulletStraight.Init(elemental, attackType, this, searchAttackPos, searchAttackPos + (Vector3.left * 50), GameManager.Instance.GetAtlas("common_effect"), "fireball_", 9, 0.05f);
                    bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(), tempstr, DataBase.Instance.monSkillData["burn_power"], DataBase.Instance.monSkillData["burn_time"]);
                    bulletStraight.SetScale(0.5f);
                    bulletStraight.SetTurn(string.Empty, 180);
                    bulletStraight.SetTargetTrack(track);
                    bulletStraight.SetCollider(Vector3.zero, Vector3.one * 50);
                    bulletStraight.SetEgnoreGate();
                }
                nextAttack = -1;
                nextAttackComplete = false;

                attackPossible = false;
                SetAttackPossibleInit();
            }

            // The volley fires three bullets from the same muzzle, aimed straight left, 20 units
            // up and 20 units down, which gives a small fan. None of them can burn.
            if (num == attack1CheckFrame && state == MonState.SKILL1)
            {
                AudioManager.Instance.Play(32, false, "voice", 3);
                AttackBuffCheck();

                searchAttackPos = trans.localPosition + trans.parent.localPosition + new Vector3(-58, 14, 0);
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                if (bulletNum != -1)
                {
                    bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                    bulletStraight.Init(elemental, attackType, this, searchAttackPos, searchAttackPos + (Vector3.left * 50), GameManager.Instance.GetAtlas("common_effect"), "fireball_", 9, 0.05f);
                    bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower (), string.Empty, 0, 0);
                    bulletStraight.SetScale(0.5f);
                    bulletStraight.SetTurn(string.Empty, 180);
                    bulletStraight.SetCollider(Vector3.zero, Vector3.one * 50);
                    bulletStraight.SetEgnoreGate();
                }

                searchAttackPos = trans.localPosition + trans.parent.localPosition + new Vector3(-58, 14, 0);
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                if (bulletNum != -1)
                {
                    bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                    bulletStraight.Init(elemental, attackType, this, searchAttackPos, searchAttackPos + (Vector3.left * 50) + (Vector3.up * 20), GameManager.Instance.GetAtlas("common_effect"), "fireball_", 9, 0.05f);
                    bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower (), string.Empty, 0, 0);
                    bulletStraight.SetScale(0.5f);
                    bulletStraight.SetTurn(string.Empty, 180);
                    bulletStraight.SetCollider(Vector3.zero, Vector3.one * 50);
                    bulletStraight.SetEgnoreGate();
                }
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                searchAttackPos = trans.localPosition + trans.parent.localPosition + new Vector3(-58, 14, 0);
                if (bulletNum != -1)
                {
                    bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                    bulletStraight.Init(elemental, attackType, this, searchAttackPos, searchAttackPos + (Vector3.left * 50) + (Vector3.up * -20), GameManager.Instance.GetAtlas("common_effect"), "fireball_", 9, 0.05f);
                    bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower (), string.Empty, 0, 0);
                    bulletStraight.SetScale(0.5f);
                    bulletStraight.SetTurn(string.Empty, 180);
                    bulletStraight.SetCollider(Vector3.zero, Vector3.one * 50);
                    bulletStraight.SetEgnoreGate();
                }



                nextAttack = -1;
                nextAttackComplete = false;
                attackPossible = false;
                SetAttackPossibleInit();
            }
            thisSprite.SetSprite(stateStr + "_" + num);
            if (bashSpriteLife)
                bashSprite.SetSprite(stateStr + "_" + num);
        }
    }

    /// <summary>
    /// Runs the per-frame behaviour for the states that act between animation frames; all other
    /// states are left to the base update and AnimationLoop.
    /// </summary>
    void Update()
    {
        BaseUpdate();
        switch (state)
        {
            case MonState.JUMP:
                // Landing is tested only after the apex time has passed, because y is 0 at the
                // start of the arc too. On landing, the body snaps to the track, motion stops and
                // the take-off flags are restored so AnimationLoop plays the landing frames.
                if (evade_fTime > evade_fmaxtime)
                {
                    if (moveRootTrans.localPosition.y <= 0)
                    {
                        SetTrack();
                        SetSpriteDepth(false);
                        jumpMove = false;
                        jumpAni = true;
                        moveRootTrans.localPosition = Vector3.zero;

                        nextAttack = -1;
                        nextAttackComplete = false;
                        break;
                    }
                }
                if (jumpMove)
                {
                    isSkillHit = false;
                    // Moves along the arc x = start + vx * t and y = vy * t - g * t * t / 2, using
                    // game-scaled time so slow motion or pause stretches the jump.
                    evade_fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                    pos = trans.localPosition;
                    pos.x = evade_startPos.x + evade_fv_x * evade_fTime;
                    trans.localPosition = pos;

                    pos = moveRootTrans.localPosition;
                    pos.y = evade_fv_y * evade_fTime - 0.5f * evade_fg * evade_fTime * evade_fTime;
                    moveRootTrans.localPosition = pos;
                    SetSpriteDepth(true);
                }

                break;
            case MonState.BREATH:
                // A pending evade that has not yet met the player sends the monster to WALK, where
                // the jump is started. Once helloPlayer is true, the evade is dropped.
                if (evade)
                {
                    if (helloPlayer)
                    {
                        evade = false;
                    }
                    else
                    {
                        ChangeState(BaseMonster.MonState.WALK);
                        break;
                    }
                }
                if (nextAttack == -1)
                {
                    // With no attack chosen and the cooldown ready, a monster that has met the
                    // player fires at once. Otherwise it needs an enemy, or it walks on.
                    if (attackPossible)
                    {
                        if (helloPlayer)
                        {
                            ChangeState(BaseMonster.MonState.ATTACK);
                        }
                        else
                        {
                            if (enemy == null)
                            {
                                ChangeState(BaseMonster.MonState.WALK);
                                break;
                            }
                            SelectAttackType();
                        }
                    }
                    else
                    {
                        if (!helloPlayer)
                            if (enemy == null)
                            {
                                ChangeState(BaseMonster.MonState.WALK);
                                break;
                            }
                    }
                }

                // The skill waits until bashping is false before SKILL1 starts.
                if (nextAttack == 1)
                    if (bashping == false)
                        ChangeState(BaseMonster.MonState.SKILL1);
                break;
            case MonState.WALK:
                if (evade)
                {

                    if (evadeJumping == false)
                    {
                        SetEvade();
                    }
                }
                else
                {
                    pos = trans.localPosition;
                    // A soldier on this track closer than attackrange stops the walk and picks an
                    // attack. Otherwise the monster moves left by speed times scaled delta time.
                    if (GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, false) < attackrange)
                    {
                        SelectAttackType();
                    }
                    else
                    {
                        pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                        // Outside the "infinity" stage, the walk stops at x -350.
                        if (DataBase.Instance.selectstage != "infinity")
                            if (pos.x < -350)
                            {
                                pos.x = -350;
                            }
                        trans.localPosition = pos;
                        SetTrackScale(pos);
                    }
                }

                break;
            case MonState.IDLE0:
                // When the cooldown is ready, a throw effect is requested near the monster. The
                // effect then decides the outcome: isAttackPossible starts the shot, and isCancle
                // restarts the cooldown and returns to WALK.
                if (childEffect == null)
                    if (attackPossible)
                    {
                        childEffect = GameManager.Instance.throwMng.Appear();
                        childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
                        childEffectScript.Init(GetFinalPower (), trans.localPosition + new Vector3(-20, 30, 0));
                    }
                if (childEffect != null)
                {
                    if (childEffectScript.isAttackPossible)
                    {
                        childEffect = null;

                        ChangeState(BaseMonster.MonState.ATTACK);
                    }
                    if (childEffectScript.isCancle)
                    {
                        childEffect = null;
                        attackPossible = false;
                        SetAttackPossibleInit();
                        ChangeState(BaseMonster.MonState.WALK);
                    }

                }

                break;
            // Same throw-effect handshake as IDLE0, for the breath-looking idle that
            // SelectAttackType enters for a normal shot.
            case MonState.IDLE1:
                if (childEffect == null)
                    if (attackPossible)
                    {
                        childEffect = GameManager.Instance.throwMng.Appear();
                        childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
                        childEffectScript.Init(GetFinalPower (), trans.localPosition + new Vector3(-20, 30, 0));
                    }
                if (childEffect != null)
                {
                    if (childEffectScript.isAttackPossible)
                    {
                        childEffect = null;

                        ChangeState(BaseMonster.MonState.ATTACK);
                    }
                    if (childEffectScript.isCancle)
                    {
                        childEffect = null;
                        attackPossible = false;
                        SetAttackPossibleInit();
                        ChangeState(BaseMonster.MonState.WALK);
                    }

                }

                break;
        }
    }

    /// <summary>
    /// Rolls once per attack cycle; nextAttackComplete blocks repeat rolls until ChangeWalk or a
    /// fired shot resets it. A roll below "_partarrow", with no NOSKILL buff, picks the skill,
    /// which waits through SetSkillPing and BREATH. Any other roll picks the single shot via IDLE1.
    /// </summary>
    private void SelectAttackType()
    {
        if (nextAttackComplete == false)
        {
            rand = UnityEngine.Random.Range(0, 100);
            if (rand < DataBase.Instance.monHaveList[monNameStr + "_partarrow"] && !IsBuff(UnitBuffType.NOSKILL))
            {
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
                    ChangeState(MonState.IDLE1);
                    break;
                case 1:
                    SetSkillPing(3, MonState.BREATH);
                    break;
            }
        }
    }

    /// <summary>
    /// Computes a backward hop of 110 units, with the target clamped between -295 and the track's
    /// right edge. With a time to apex of 0.3 and a height of 140, gravity is 2 * 140 / 0.09 ≈ 3111
    /// and vy = sqrt(2 * 3111 * 140) ≈ 933. The landing time is the root of g * t * t - 2 * vy * t
    /// + 2 * endheight = 0, which is 0.6 when endheight is 0. So vx ≈ 110 / 0.6 ≈ 183 per second.
    /// </summary>
    private void SetEvade()
    {
        if (evadeJumping == true)
            return;
        SetTrack();
        evadeJumping = true;
        isSkillHit = false;
        evade_fTime = 0;
        evade_fmaxtime = 0.3f;
        rand = 110;
        evade_startPos = trans.localPosition;
        evade_targetPos = trans.localPosition + new Vector3(rand, 0, 0);
        if (evade_targetPos.x < -295)
            evade_targetPos.x = -295;
        else if (evade_targetPos.x > GameManager.Instance.X_RIGHT[track])
            evade_targetPos.x = GameManager.Instance.X_RIGHT[track];

        // The same offset is added to start and target, so it cancels in the vx subtraction; only
        // their x difference counts.
        Vector3 move = new Vector3(640, -360, 0);

        Vector3 newTarget = evade_targetPos + move;
        Vector3 newStart = evade_startPos + move;
        evade_fendheight = 0;
        evade_fheight = 140;
        evade_fg = 2 * evade_fheight / (evade_fmaxtime * evade_fmaxtime);
        evade_fv_y = Mathf.Sqrt(2 * evade_fg * evade_fheight);
        float a = evade_fg;
        float b = -2 * evade_fv_y;
        float c = 2 * evade_fendheight;
        evade_fendtime = (-b + Mathf.Sqrt(b * b - 4 * a * c)) / (2 * a);
        evade_fv_x = -(newStart.x - newTarget.x) / evade_fendtime;
        ChangeState(BaseMonster.MonState.JUMP);
    }

    /// <summary>
    /// Before damage is applied, a miss on "_backevade" arms an evade, but only when the monster is
    /// not already evading and not in a locked state. Resetting evadeJumping lets WALK compute a
    /// new jump. The damage always passes to the base Hit.
    /// </summary>
    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
        if (!evade)
        {
            rand = UnityEngine.Random.Range(0, 100);
            if (rand < DataBase.Instance.monHaveList[monNameStr + "_backevade"] && !IsBuff(UnitBuffType.NOSKILL))
            {
                if (state != MonState.JUMP &&
                    state != MonState.AIRBORNE &&
                    state != MonState.WAKE &&
                    state != MonState.KNOCKBACK &&
                    state != MonState.WATERBALL &&
                    state != MonState.STUN &&
                    state != MonState.ICICLE)
                {
                    evade = true;
                    evadeJumping = false;
                }
            }
        }
        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
    }
}
