/*
 * A long-range ghoul monster run by a frame-driven state machine. The Change* overrides set the
 * animation name, the frame count and the follow-up state. AnimationLoop advances one frame per
 * tick and spawns bullets on set frames, while Update moves the unit or picks actions for each
 * state. SelectAttackType rolls against cumulative percentages loaded in OnceInit to choose a
 * plain throw, a circle bomb or a fast double shot; nextAttack and nextAttackComplete carry that
 * choice across states and are cleared after every shot. Outside the "infinity" stage, Hit can
 * mark an evade; the next WALK update then runs SetEvade, whose parabolic jump Update plays out,
 * ending in a ground bomb.
 */
using UnityEngine;
using System;
using System.Collections;

public class Monster_GhoulFire : BaseMonster {
    /// <summary>
    /// Throw wind-up taken from throwMng while idling; non-null means a throw is pending, and
    /// InitActive calls Click on its script and drops it when the monster is interrupted.
    /// </summary>
    private GameObject childEffect;
    private Monster_GoblinThrowEffect childEffectScript;
    /// <summary>
    /// Target of the attack0 and circle bullets. It is set from the nearest soldier when the throw
    /// is ready, from a long-type search in SelectAttackType case 1, and overwritten per shot in
    /// SKILL2.
    /// </summary>
    private Vector3 searchAttackPos;
    private int attackidlenum;
    private float targetX;
    private float targetY;
    private int meteocount;
    public bool evade;

    private int attackloopnum;

    private int attack0num;
    private int attack1num;
    private int skillattacknum;
    private int skillAttackCheckFrame;
    private int fastAttack0CheckFrame;
    private int fastAttack1CheckFrame;
    /// <summary>
    /// Cumulative thresholds on a 0–99 roll. For example, fastattack 20 and boomcircle 30 give
    /// per_fast 20 and per_boom 50: rolls 0–19 choose the fast shot, 20–49 the circle bomb and
    /// 50–99 the plain throw.
    /// </summary>
    private int per_fast;
    private int per_boom;
    private bool jumpMove;
    private bool jumpAni;
    private string tempstr;
    /// <summary>
    /// Result of the SKILL1 retarget; a zero vector means no match, so the earlier searchAttackPos
    /// is kept.
    /// </summary>
    private Vector3 searchAttackPos2;

    private Bullet_Circle bulletCircle;
    private Bullet_Straight bulletStraight;
    private Bullet_Bomb bulletBomb;

    public override void OnceInit () {
        base.OnceInit ();
        callCheckEnemy = false;
        airType = "short";
        tribeType = UnitTribe.GHOUL;

        attackLength = "long";
        monNameStr = "ghoulfire";
        // Each material of the shared collection gets its shader replaced before the collection is
        // handed to both the main and the bash sprite.
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++) {
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        knockNextState = MonState.WALK;

        // Frames on which AnimationLoop spawns projectiles: attack0 on frame 6, SKILL1 on frame
        // 11, and SKILL2 on frames 4 and 10. Each must not exceed its animation's frame count, or
        // the shot never fires.
        attackCheckFrame = 6;
        skillAttackCheckFrame = 11;

        fastAttack0CheckFrame = 4;
        fastAttack1CheckFrame = 10;

        walknum = 12;
        idlenum = 14;
        attack0num = 12;
        attack1num = 17;
        skillattacknum = 13;
        breathnum = 7;
        hitnum = 12;

        spriteWidth = 157;
        spriteHeight = 150;

        width = 220;
        height = 195;

        // per_boom adds onto per_fast, so the circle-bomb chance is measured above the fast-shot
        // range rather than from zero.
        per_fast = (int) DataBase.Instance.monHaveList[monNameStr + "_fastattack"];
        per_boom = per_fast + (int) DataBase.Instance.monHaveList[monNameStr + "_boomcircle"];

        deadPos = new Vector3(-3f, 90f, 0f);

        // The object stays inactive after one-time setup until it is activated elsewhere.
        gameObject.SetActive(false);
    }

    public override void Init () {
        base.Init ();

        // Per-spawn reset: jump flags, a pending throw and the chosen attack are cleared so a
        // reused monster starts fresh.
        initloopTime = 0.05f;
        initSkillHit = false;
        isSkillHit = false;

        jumpMove = false;
        jumpAni = false;

        childEffect = null;

        evade = false;
        evadeJumping = false;

        // A value of -1 means no attack is chosen; a false nextAttackComplete lets
        // SelectAttackType roll again.
        nextAttack = -1;
        nextAttackComplete = false;

        AudioManager.Instance.Play (9, false, "voice", 3);
    }

    public override void SetPositionNow (int _row, int _col) {
        pos = Vector3.zero;
        // Columns step 55 units left from x 640, so column 2 gives x = 640 - 110 = 530.
        pos.x = 640 - _col * 55;
        pos.y = GameManager.Instance.monTrackY[_row];
        row = _row;
        SetTrack (row);
        // The rotation tween restarts with zero from, to and duration, which snaps the body back
        // to no rotation.
        moveRot.ResetToBeginning ();
        moveRot.from = new Vector3 (0f, 0f, 0f);
        moveRot.to = new Vector3 (0f, 0f, 0f);
        moveRot.duration = 0f;
        moveRot.PlayForward ();
        trans.localPosition = pos;
        SetSpriteDepth (false, -1);
        stateStr = "walk";
        maxnum = walknum;
        thisSprite.gameObject.SetActive (true);
        SetTrackScale (pos);
    }

    public override void SetPosition (int _row, int _col) {
        // Same placement as SetPositionNow, but the position comes from GetSetPos and the walk
        // animation is not forced.
        pos = GetSetPos (_row, _col);
        row = _row;
        SetTrack (row);
        moveRot.ResetToBeginning ();
        moveRot.from = new Vector3 (0f, 0f, 0f);
        moveRot.to = new Vector3 (0f, 0f, 0f);
        moveRot.duration = 0f;
        moveRot.PlayForward ();
        trans.localPosition = pos;
        SetSpriteDepth (false, -1);
        thisSprite.gameObject.SetActive (true);
        SetTrackScale (pos);
    }

    /// <summary>
    /// Interruption cleanup shared by the knockback, dead, airborne, stun, icicle, water-ball and
    /// wake changes: it releases a pending throw, stops bash, ends any evade jump and drops the
    /// enemy.
    /// </summary>
    private void InitActive () {
        if (childEffect != null) {
            childEffectScript.Click ();
            childEffect = null;
        }

        StopBash ();
        evadeJumping = false;

        ClearEnemy ();
        helloPlayer = false;
    }

    /// <summary>
    /// IDLE0 plays the idle frames once and then hands off to IDLE1, which loops the breath frames;
    /// in both states Update waits on the throw effect.
    /// </summary>
    public override bool ChangeIdle0 () {
        ChangeStateInit ();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.IDLE1;
        return true;
    }

    public override bool ChangeIdle1 () {
        ChangeStateInit ();
        stateStr = "skillidle";
        maxnum = breathnum;
        nextState = MonState.IDLE1;
        return true;
    }

    /// <summary>
    /// SKILL0 reuses the idle frames and then falls into BREATH, where Update dispatches SKILL1 or
    /// SKILL2 from nextAttack.
    /// </summary>
    public override bool ChangeSkill0 () {
        ChangeStateInit ();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.BREATH;
        return true;
    }

    /// <summary>
    /// SKILL1 plays attack1 frames and fires the circle bomb on skillAttackCheckFrame.
    /// </summary>
    public override bool ChangeSkill1 () {
        ChangeStateInit ();
        stateStr = "attack1";
        maxnum = attack1num;
        nextState = MonState.BREATH;
        return true;
    }

    /// <summary>
    /// SKILL2 plays skillattack frames and fires two straight shots.
    /// </summary>
    public override bool ChangeSkill2 () {
        ChangeStateInit ();
        stateStr = "skillattack";
        maxnum = skillattacknum;
        nextState = MonState.BREATH;
        return true;
    }

    public override bool ChangeJump () {
        // The same guard appears in the jump, knockback, attack, airborne, stun, icicle and
        // water-ball changes: the call returns false and leaves the state alone while the monster
        // is already jumping or disabled.
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
            return false;
        }
        ChangeStateInit ();

        stateStr = "walk";
        maxnum = walknum;
        isSkillHit = false;
        tempEgnoreAirborn = true;

        // Jump frames run faster. jumpAni true means the wind-up plays until frame 7, where
        // AnimationLoop switches to jumpMove and the actual flight starts.
        loopTime = 0.04f;
        jumpMove = false;
        jumpAni = true;

        // While flying, the frame is held at 7, below walknum, so WALK is only reached after
        // landing, when frames run on to 13 and wrap.
        nextState = MonState.WALK;
        return true;
    }

    public override bool ChangeBreath () {
        ChangeStateInit ();
        stateStr = "skillidle";
        maxnum = breathnum;
        nextState = MonState.BREATH;
        return true;
    }

    public override bool ChangeWalk () {
        ChangeStateInit ();
        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WALK;
        // Entering WALK discards any chosen attack so the next enemy in range triggers a fresh
        // roll.
        nextAttack = -1;
        nextAttackComplete = false;

        evadeJumping = false;
        SetTrack ();
        SetSpriteDepth (false, -1);
        return true;
    }

    public override bool ChangeKnockBack () {
        // base.ChangeKnockBack runs after ChangeStateInit and before the animation fields are set.
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
            return false;
        }
        ChangeStateInit ();
        base.ChangeKnockBack ();

        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WAKE;
        InitActive ();

        return true;
    }

    public override bool ChangeDead () {
        ChangeStateInit ();
        base.ChangeDead ();
        // The dead monster hides its sprite and disables its collider before the hunt count is
        // reported.
        thisSprite.gameObject.SetActive (false);
        bodyCollider.enabled = false;
        InitActive ();
        GameManager.Instance.AddSupportHunt ("ghoulfire", 1);
        return true;
    }

    public override bool ChangeAttack () {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
            return false;
        }
        ChangeStateInit ();

        stateStr = "attack0";
        maxnum = attack0num;
        nextState = MonState.BREATH;
        return true;
    }

    public override bool ChangeAirborne () {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
            return false;
        }
        ChangeStateInit ();
        InitActive ();
        stateStr = "walk";
        maxnum = hitnum;
        nextState = MonState.WALK;
        // The airborne motion is run by the AirboneMove coroutine, started by name.
        StartCoroutine ("AirboneMove");
        return true;
    }

    public override bool ChangeStun () {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
            return false;
        }
        ChangeStateInit ();
        nextState = MonState.WAKE;
        InitActive ();
        return true;
    }

    public override bool ChangeIcicle () {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
            return false;
        }

        ChangeStateInit ();
        stateStr = "walk";
        maxnum = hitnum;
        nextState = MonState.WAKE;
        InitActive ();
        return true;
    }

    public override bool ChangeWaterBall () {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
            return false;
        }

        ChangeStateInit ();
        stateStr = "walk";
        maxnum = hitnum;
        nextState = MonState.WAKE;
        InitActive ();
        return true;
    }

    public override bool ChangeWake () {
        // Wake is rejected only when the monster is already waking, so it can cut short any other
        // state.
        if (state == MonState.WAKE) {
            return false;
        }
        ChangeStateInit ();
        base.ChangeWake ();
        InitActive ();
        return true;
    }

    /// <summary>
    /// Each tick advances num once. Clamps then hold a pose, the wrap past maxnum switches state,
    /// frame events fire, and finally the sprite named stateStr_num is shown. Because events are
    /// checked after the wrap, each check frame fires once per cycle.
    /// </summary>
    protected override IEnumerator AnimationLoop () {
        while (true) {
            yield return new WaitForSeconds (loopTime);
            num += 1;

            // Airborne holds frame 5 while airboneState is 0 and the last hit frame while it is 1,
            // so the pose lasts as long as that phase.
            if (state == MonState.AIRBORNE) {
                if (num >= 5 && airboneState == 0) {
                    num = 5;
                }

                if (num >= hitnum && airboneState == 1) {
                    num = hitnum;
                }
            }
            // The disabled states (knockback, stun, icicle, water ball) freeze on frame 5 until
            // they are changed from outside.
            if (state == MonState.KNOCKBACK && num > 5) {
                num = 5;
            }

            if (state == MonState.STUN && num > 5) {
                num = 5;
            }

            if (state == MonState.ICICLE && num > 5) {
                num = 5;
            }

            if (state == MonState.WATERBALL && num > 5) {
                num = 5;
            }

            if (state == MonState.JUMP) {
                // Frame 7 of the wind-up starts the flight; after that, num stays at 7 until
                // Update lands the jump and sets jumpAni back to true.
                if (jumpAni && !jumpMove && num == 7) {
                    jumpAni = false;
                    jumpMove = true;
                    nextAttackComplete = false;
                }
                if (!jumpAni && num > 7) {
                    num = 7;
                }
            }

            if (state == MonState.WAKE) {
                // Waking holds frame 5 until moveRootTrans returns to the origin, that is, until
                // the body is back on the ground.
                if (num > 5 && moveRootTrans.localPosition != Vector3.zero) {
                    num = 5;
                }
            }

            if (num > maxnum) {
                num = 0;
                // Attack readiness is re-initialised on every wrap; a wrapping jump also clears
                // both evade flags so WALK does not evade again.
                SetAttackPossibleInit ();
                if (state == MonState.JUMP) {
                    evade = false;
                    evadeJumping = false;
                }
                ChangeState (nextState);
            }

            if (num == attackCheckFrame && state == MonState.ATTACK) {
                AudioManager.Instance.Play (10, false, "voice", 3);
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("straight");
                if (bulletNum != -1) {
                    // A roll below the "_burn" chance, with no NOSKILL buff, adds Burn using
                    // burn_power and a duration of GetFinalPower(0) times burn_time; otherwise
                    // both extra values are 0.
                    rand = UnityEngine.Random.Range (0, 100);
                    if (rand < DataBase.Instance.monHaveList[monNameStr + "_burn"] && !IsBuff (UnitBuffType.NOSKILL)) {
                        tempstr = "Burn";
                    } else {
                        tempstr = string.Empty;
                    }
                    bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight (bulletNum);
                    // The throw starts at offset (-91, 71) from the monster and flies toward
                    // searchAttackPos, limited to the monster's track.
                    bulletStraight.Init (elemental, attackType, this, trans.localPosition + new Vector3 (-91f, 71f, 0f), searchAttackPos, GameManager.Instance.GetAtlas ("common_effect"), "fusain_", 0, 0f);
                    bulletStraight.SetTargetInfo (bulletNum, "Monster", "NotMonster", false, GetFinalPower (0f), tempstr, tempstr != string.Empty ? DataBase.Instance.monSkillData["burn_power"] : 0f, tempstr != string.Empty ? GetFinalPower (0f) * DataBase.Instance.monSkillData["burn_time"] : 0f);
                    bulletStraight.SetScale (0.5f);
                    bulletStraight.SetTargetTrack (track);
                    bulletStraight.SetCollider (Vector3.zero, Vector3.one * 50f);
                    bulletStraight.SetEgnoreGate ();
                }

                // Clearing the choice after the shot makes the next BREATH update roll a new
                // attack if a soldier is still in range.
                nextAttack = -1;
                nextAttackComplete = false;
                attackPossible = false;
                SetAttackPossibleInit ();
            }

            if (num == skillAttackCheckFrame && state == MonState.SKILL1) {
                AudioManager.Instance.Play (10, false, "voice", 3);
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("circle");
                if (bulletNum != -1) {
                    // Searches within 600 for a long-type soldier; the zero-vector check keeps the
                    // old target when nothing is found.
                    searchAttackPos2 = GameManager.Instance.solidierMng.SearchTypeSolidier (trans.localPosition, "long", true, false, 600);
                    if (searchAttackPos2 != Vector3.zero) {
                        searchAttackPos = searchAttackPos2;
                    }
                    bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle (bulletNum);
                    bulletCircle.Init (elemental, attackType, this, trans.localPosition + new Vector3 (0f, 80f, 0f), searchAttackPos, GameManager.Instance.GetAtlas ("common_effect"), "fusain_", 0, 0f);
                    bulletCircle.SetBoom (GameManager.Instance.GetAtlas ("common_effect"), "explosion_", 9, 0.1f, 0, true);
                    // The circle bomb aims at "NotMonsterFoot" with the boomcircle multiplier and
                    // explodes with a 9-frame animation.
                    bulletCircle.SetTargetInfo (bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower (DataBase.Instance.monSkillData["boomcircle"]), string.Empty, 0f, 0f);
                    bulletCircle.SetScale (0.5f);
                    bulletCircle.SetCircle (null, 0.5f, 200f, 0f);
                    bulletCircle.SetCollider (Vector3.zero, new Vector3 (85f, 85f, 1f));
                    bulletCircle.SetEgnoreGate ();
                }

                nextAttack = -1;
                nextAttackComplete = false;
                attackPossible = false;
                SetAttackPossibleInit ();
            }

            if (state == MonState.SKILL2) {
                if (num == fastAttack0CheckFrame || num == fastAttack1CheckFrame) {
                    AudioManager.Instance.Play (10, false, "voice", 3);
                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("straight");
                    if (bulletNum != -1) {
                        // Each shot starts at a fixed offset for its frame and aims one unit to
                        // its left, so both fly straight left along the track.
                        searchAttackPos = trans.localPosition + (num == fastAttack0CheckFrame ? new Vector3 (-82f, 57f, 0f) : new Vector3 (-94f, 55f, 0f));
                        bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight (bulletNum);
                        bulletStraight.Init (elemental, attackType, this, searchAttackPos, searchAttackPos + Vector3.left, GameManager.Instance.GetAtlas ("common_effect"), "fusain_", 0, 0f);
                        bulletStraight.SetTargetInfo (bulletNum, "Monster", "NotMonster", false, GetFinalPower (DataBase.Instance.monSkillData["fastattack_power"]), string.Empty, 0f, 0f);
                        bulletStraight.SetScale (0.5f);
                        bulletStraight.SetTargetTrack (track);
                        bulletStraight.SetCollider (Vector3.zero, Vector3.one * 50f);
                        bulletStraight.SetEgnoreGate ();
                    }

                    nextAttack = -1;
                    nextAttackComplete = false;
                    attackPossible = false;
                    SetAttackPossibleInit ();
                }
            }

            thisSprite.SetSprite (stateStr + "_" + num);

            if (bashSpriteLife) {
                bashSprite.SetSprite (stateStr + "_" + num);
            }
        }
    }

    private void Update () {
        BaseUpdate ();
        switch (state) {
            case MonState.JUMP:
                // Landing is detected once flight time passes the apex time and the height has
                // dropped back to zero. With y = v·t - g·t²/2, this happens at about twice
                // evade_fmaxtime, which is the whole flight time.
                if (evade_fTime > evade_fmaxtime) {
                    if (moveRootTrans.localPosition.y <= 0f) {
                        if (jumpMove) {
                            // Snapping to evade_targetPos removes any drift from the per-frame
                            // integration before the landing bomb spawns.
                            trans.localPosition = evade_targetPos;
                            moveRootTrans.localPosition = Vector3.zero;
                            SetTrack ();
                            bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
                            if (bulletNum != -1) {
                                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
                                bulletBomb.Init (elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas ("gameobject"), "alpha", 2, 0f, true);
                                // The landing bomb hits "NotMonsterFoot" targets with the
                                // jumpattack multiplier and applies Airborne.
                                bulletBomb.SetTargetInfo (bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower (DataBase.Instance.monSkillData["jumpattack"]), "Airborne", 0f, 0f);
                                bulletBomb.SetOpenCollider ();
                                bulletBomb.SetCollider (new Vector3 (0f, 0f, 0f), new Vector3 (110f, 70f, 1f));
                                bulletBomb.SetEgnoreGate ();
                            }
                            nextAttack = -1;
                            nextAttackComplete = false;
                        }
                        // After landing, jumpAni is true again, so AnimationLoop stops holding
                        // frame 7 and the jump animation runs out into WALK.
                        jumpMove = false;
                        jumpAni = true;

                        break;
                    }
                }

                if (jumpMove) {
                    isSkillHit = false;
                    // Flight time uses the game time scale, so the arc stretches with slow motion
                    // just like the horizontal step.
                    evade_fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                    pos = trans.localPosition;
                    // Horizontal motion follows angle at jumpSpeed, so over the whole flight time
                    // it covers the start-to-target distance; the height is applied separately to
                    // moveRootTrans.
                    pos.x = (Mathf.Cos (angle / 180f * 3.14f) * jumpSpeed) * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.x;
                    pos.y = (Mathf.Sin (angle / 180f * 3.14f) * jumpSpeed) * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.y;
                    trans.localPosition = pos;
                    SetTrackScale (pos);

                    pos = moveRootTrans.localPosition;
                    pos.y = evade_fv_y * evade_fTime - 0.5f * evade_fg * evade_fTime * evade_fTime;
                    moveRootTrans.localPosition = pos;
                    SetSpriteDepth (true, -1);
                }
                break;
            case MonState.BREATH:
                // With an evade pending, BREATH returns to WALK, where SetEvade runs.
                if (evade) {
                    ChangeState (MonState.WALK);
                } else {
                    // With no choice made, a soldier inside attackrange triggers a roll with
                    // notReady true; otherwise the monster walks. A chosen skill waits until
                    // bashping is false.
                    if (nextAttack == -1) {
                        if (GameManager.Instance.solidierMng.SearchNearSolidier (trans.localPosition, attackrange, track, false) < attackrange) {
                            SelectAttackType (true);
                        } else {
                            ChangeState (MonState.WALK);
                        }
                    } else {
                        if (nextAttack == 1) {
                            if (!bashping) {
                                ChangeState (MonState.SKILL1);
                            }
                        } else if (nextAttack == 2) {
                            if (!bashping) {
                                ChangeState (MonState.SKILL2);
                            }
                        }
                    }
                }
                break;
            case MonState.WALK:
                if (evade) {
                    if (!evadeJumping) {
                        // evadeJumping makes SetEvade run only once per evade, even though WALK
                        // updates every frame until the jump state takes over.
                        SetEvade ();
                    }
                } else if (helloPlayer) {
                    ChangeState (MonState.BREATH);
                } else {
                    pos = trans.localPosition;
                    // A soldier in range stops movement and starts attack selection; otherwise the
                    // monster steps left at speed times the game time scale.
                    if (GameManager.Instance.solidierMng.SearchNearSolidier (trans.localPosition, attackrange, track, false) < attackrange) {
                        SelectAttackType ();
                    } else {

                        //이동
                        pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;

                        // Outside the "infinity" stage, leftward movement stops at x -350.
                        if (DataBase.Instance.selectstage != "infinity") {
                            if (pos.x < -350f) {
                                pos.x = -350f;
                            }
                        }

                        trans.localPosition = pos;
                        SetTrackScale (pos);
                    }
                }
                break;
            case MonState.IDLE0:
            case MonState.IDLE1:

                if (childEffect == null) {
                    // A throw effect is requested only while attackPossible is true, and it is
                    // placed at offset (-20, 30).
                    if (attackPossible) {
                        childEffect = GameManager.Instance.throwMng.Appear ();
                        childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect> ();
                        childEffectScript.Init (GetFinalPower (0f), trans.localPosition + new Vector3 (-20f, 30f, 0f));
                    }
                }
                if (childEffect != null) {
                    // A ready throw targets the nearest soldier and enters ATTACK, whose frame 6
                    // fires the straight bullet.
                    if (childEffectScript.isAttackPossible) {
                        childEffect = null;
                        searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier (trans.localPosition);
                        ChangeState (MonState.ATTACK);
                    }

                    // A cancelled throw drops readiness and the chosen attack and returns to
                    // BREATH, which may roll again.
                    if (childEffectScript.isCancle) {
                        childEffect = null;
                        attackPossible = false;
                        SetAttackPossibleInit ();
                        nextAttack = -1;
                        nextAttackComplete = false;
                        ChangeState (MonState.BREATH);
                    }
                }

                break;
        }
    }

    //퍼센테이지 대입해서 다음 공격타입을 지정함
    private void SelectAttackType (bool notReady = false) {
        // Rolls only when no attack is pending, so repeated calls from WALK or BREATH keep the
        // first choice until it is cleared. A NOSKILL buff forces the plain throw.
        if (!nextAttackComplete) {
            rand = UnityEngine.Random.Range (0, 100);

            if (rand < per_fast && !IsBuff (UnitBuffType.NOSKILL)) {
                nextAttack = 2;
            } else if (rand < per_boom && !IsBuff (UnitBuffType.NOSKILL)) {
                nextAttack = 1;
            } else {
                nextAttack = 0;
            }

            nextAttackComplete = true;

            switch (nextAttack) {
                case 0:
                    // notReady is true from BREATH: the plain throw goes to IDLE1 and the skills
                    // return to BREATH after the ping. From WALK, the throw goes to IDLE0 and the
                    // skills go to SKILL0.
                    if (notReady) {
                        ChangeState (MonState.IDLE1);
                    } else {
                        ChangeState (MonState.IDLE0);
                    }
                    break;
                case 1:
                    // The circle bomb gets its initial target here; SKILL1 may replace it with a
                    // wider search when it fires.
                    searchAttackPos = GameManager.Instance.solidierMng.SearchTypeSolidier (trans.localPosition, "long", false, false, attackrange);
                    if (notReady) {
                        SetSkillPing (3, MonState.BREATH);
                    } else {
                        SetSkillPing (3, MonState.SKILL0);
                    }
                    break;
                case 2:
                    if (notReady) {
                        SetSkillPing (3, MonState.BREATH);
                    } else {
                        SetSkillPing (3, MonState.SKILL0);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Evade jump state, filled by SetEvade and advanced in Update's JUMP case.
    /// </summary>
    private bool evadeJumping;
    private float angle;
    private float jumpSpeed = 800f;

    private float evade_fTime;
    private float evade_fmaxtime;
    private float evade_fg;
    private float evade_fheight;
    private float evade_fv_y;
    private float evade_fv_x;
    private float evade_fmaxheight;

    private Vector3 evade_startPos;
    private Vector3 evade_targetPos;

    private Vector3 evadePos;

    private void SetEvade () {
        // The guard makes a second call during the same evade a no-op.
        if (evadeJumping) {
            return;
        }

        jumpSpeed = 800f;
        evadeJumping = true;
        evade_startPos = trans.localPosition;
        evade_targetPos = evadePos;

        // The target x is clamped between -295 and 60 short of the gate x for this row's group
        // (row / 3).
        if (evade_targetPos.x < -295f) {
            evade_targetPos.x = -295f;
        } else if (evade_targetPos.x > GameManager.Instance.gateXpos[row / 3] - 60f) {
            evade_targetPos.x = GameManager.Instance.gateXpos[row / 3] - 60f;
        }

        isSkillHit = false;

        // tempf becomes the flight time at 800 units per second, with a minimum of 0.5 s. For
        // example, 300 units gives 0.375 s, which is raised to 0.5 s, so jumpSpeed drops to 600 to
        // still arrive on time.
        angle = DataBase.Instance.GetAngle (evade_startPos, evade_targetPos);

        tempf = Vector3.Distance (evade_startPos, evade_targetPos);
        tempf = tempf / jumpSpeed;
        if (tempf <= 0.5f) {
            tempf = 0.5f;
            jumpSpeed = Vector3.Distance (evade_startPos, evade_targetPos) / tempf;
        }

        evade_fTime = 0f;
        // evade_fmaxtime is the time to the apex, half of the flight.
        evade_fmaxtime = tempf / 2f;

        Vector3 temp1 = new Vector3 (640f, -360f, 0f);
        Vector3 temp2 = evade_targetPos + temp1;
        Vector3 temp3 = evade_startPos + temp1;

        // The same offset is added to both points, so the difference in y is unchanged; the apex
        // height is 1.5 times the vertical gap, with a minimum of 200.
        if (temp3.y > temp2.y) {
            evade_fmaxheight = (temp3.y - temp2.y) * 1.5f;
        } else {
            evade_fmaxheight = (temp2.y - temp3.y) * 1.5f;
        }

        if (evade_fmaxheight < 200f) {
            evade_fmaxheight = 200f;
        }

        evade_fheight = evade_fmaxheight;

        // g = 2h/T² and v = 2h/T put the apex at time T with height h. For example, h = 200 and T
        // = 0.25 give g = 6400 and v = 1600, landing at 0.5 s.
        evade_fg = 2f * evade_fheight / (evade_fmaxtime * evade_fmaxtime);
        evade_fv_y = (float) Math.Sqrt (2f * evade_fg * evade_fheight);
        ChangeState (MonState.JUMP);
    }

    public override void Hit (typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true) {
        //무한던전이 아니고 회피중이 아닐때 확률로 회피
        if (!evade) {
            if (DataBase.Instance.selectstage != "infinity") {
                rand = UnityEngine.Random.Range (0, 100);
                if (rand < DataBase.Instance.monHaveList[monNameStr + "_jumpattack"] && !IsBuff (UnitBuffType.NOSKILL)) {
                    if (state != MonState.JUMP) {
                        if (state != MonState.AIRBORNE) {
                            if (state != MonState.WAKE) {
                                if (state != MonState.KNOCKBACK) {
                                    if (state != MonState.WATERBALL) {
                                        if (state != MonState.STUN) {
                                            if (state != MonState.ICICLE) {
                                                // The track is refreshed before a different track
                                                // index from 0 to 3 is drawn, so the evade always
                                                // hops to another lane at the same x.
                                                SetTrack ();
                                                while (true) {
                                                    rand = UnityEngine.Random.Range (0, 4);
                                                    if (rand != track) {
                                                        break;
                                                    }
                                                }

                                                evadePos.x = trans.localPosition.x;
                                                evadePos.y = GameManager.Instance.solidierTrackY[rand];
                                                evadePos.z = 0f;

                                                evade = true;
                                                evadeJumping = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Damage is always passed to the base even when an evade is set; the jump itself starts on
        // the next WALK update.
        base.Hit (elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
    }
}
