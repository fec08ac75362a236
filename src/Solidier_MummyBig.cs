/*
 * Runs one large mummy soldier unit: one-time asset setup, per-spawn stat clamping and rune
 * timers, a per-frame state machine in Update, and a frame-counting coroutine that deals damage on
 * set frames. Update reads the queued code in nextAttack, attackPossible, bashping and the enemy
 * and gate flags, then calls ChangeState. The Change* overrides pick the animation (stateStr,
 * maxnum) and nextState. AnimationLoop advances num, fires the attack or bullet at its trigger
 * frame and moves on to nextState at the wrap. Hit runs the defensive runes, which hand work to
 * Update through nextAttack or nexthuddle, and timed rune effects rely on Invoke calls keyed by
 * private method names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Most behaviour flows through base-class fields (state, nextState, num, maxnum, nextAttack).
/// nextAttack also serves as a one-slot queue: -1 means nothing is queued, 1000 a plain attack,
/// 1002 a crouch, and other values rune attacks.
/// </summary>
public class Solidier_MummyBig : BaseSolidier
{
    private BaseUnit tempEnemy;
    private int knockbackFrame;
    private int skillCheckFrame;
    private int skillattacknum;
    private int skillidlenum;
    /// <summary>
    /// callhuddle is true while a crouch is active, and Hit adds reduction and reflects damage
    /// while it is set. nexthuddle is a request raised by Hit that Update consumes once, turning it
    /// into callhuddle plus code 1002.
    /// </summary>
    private bool callhuddle;
    private bool nexthuddle;
    /// <summary>
    /// isCrimethorn marks the thorn window that CheckCrimethorn opens and FinishCrimeThorn closes.
    /// </summary>
    private bool isCrimethorn;
    /// <summary>
    /// Seconds that ChangeSkill2 waits before FinishHuddle ends a crouch. It is read from the
    /// MM_CROUCH rune in Init and left unchanged when that rune is not equipped.
    /// </summary>
    private float crouchTime;
    /// <summary>
    /// createThorn is a one-second gate: Hit closes it when a thorn fires and SetCraeteThornTime
    /// reopens it.
    /// </summary>
    private bool createThorn;
    /// <summary>
    /// Set when the flag rune fires. MummyFlag reschedules itself only while this is true, and only
    /// Init clears it.
    /// </summary>
    private bool isFlag;
    /// <summary>
    /// When true, BREATH does not start an attack against a unit or enemy target. In this class it
    /// is only ever set to false, in Init.
    /// </summary>
    private bool notAttack;
    private Bullet_Bomb bulletBomb;
    private int returnpower;
    /// <summary>
    /// Scratch key shared by Hit and CheckCrimethorn. Each rune block reassigns it before reading
    /// it, so its value only matters inside one block.
    /// </summary>
    private string temprunename;
    /// <summary>
    /// Time.time of the last thorn. CrimeThorn drops any request made within 0.5 s of it, and
    /// CheckCrimethorn resets it to 0 when a window opens.
    /// </summary>
    private float crimeTime;
    /// <summary>
    /// Alternates 0, 1, 0, 1 across thorns. On the 0 turns the thorn is turned by 180, so
    /// successive thorns face opposite ways.
    /// </summary>
    private int crimeIndex;
    private Bullet_Meteo bulletMeteo;

    /// <summary>
    /// One-time setup for a pooled instance: it fixes identity, ranges and frame counts, binds both
    /// sprites to the shared collection, and leaves the object inactive until it is spawned.
    /// </summary>
    public override void OnceInit()
    {
        base.OnceInit();
        callCheckEnemy = true;
        searchXvalue = 135;
        airType = "short";
        tribeType = UnitTribe.MUMMY;
        attackLength = "short";
        monNameStr = "mummybig";
        // The shader is changed on every material of the shared collection, so the change reaches
        // every sprite that uses this collection, not just this unit.
        for (int i = 0; i < DataBase.Instance.gameCollect["solidier_" + monNameStr].materials.Length; i++) {
            DataBase.Instance.gameCollect["solidier_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        thisSprite.Collection = DataBase.Instance.gameCollect["solidier_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["solidier_" + monNameStr];
        knockNextState = BaseUnit.MonState.WALK;
        // Attacks deal damage on frame 5. The frame counts below are the last frame index of each
        // animation: AnimationLoop shows frames 0 through maxnum, so walk plays 19 frames (0 to
        // 18).
        attackCheckFrame = 5;
        knockbackFrame = 11;
        skillCheckFrame = 6;
        walknum = 18;
        hitnum = 7;
        attacknum = 14;
        idlenum = 15;
        breathnum = 17;
        skillattacknum = 14;
        skillidlenum = 16;
        spriteWidth = 149;
        spriteHeight = 170;
        thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
        deadPos = new Vector3(17f, 91f, 0f);
        width = 202;
        height = 203;
        SetSolidierNum();
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Runs on each spawn. It reads rune stats, clamps each rune percentage to a symmetric band,
    /// enforces minimum base stats and starts the rune timers.
    /// </summary>
    public override void Init()
    {
        base.Init();
        notAttack = false;
        nextAttack = -1;
        nextAttackComplete = false;
        initSkillHit = false;
        initloopTime = 0.05f;
        // RuneStatCheck fills the rune_* percentages, and each one is then clamped to plus or
        // minus its own limit. For example, a runepower_per of 0.8 becomes 0.6 and one of -0.9
        // becomes -0.6.
        RuneStatCheck();
        if (runepower_per > 0.6f) {
            runepower_per = 0.6f;
        }
        if (runepower_per < -0.6f) {
            runepower_per = -0.6f;
        }
        if (rune_hp_per > 0.45f) {
            rune_hp_per = 0.45f;
        }
        if (rune_hp_per < -0.45f) {
            rune_hp_per = -0.45f;
        }
        if (rune_def_per > 0.5f) {
            rune_def_per = 0.5f;
        }
        if (rune_def_per < -0.5f) {
            rune_def_per = -0.5f;
        }
        if (rune_mdef_per > 0.5f) {
            rune_mdef_per = 0.5f;
        }
        if (rune_mdef_per < -0.5f) {
            rune_mdef_per = -0.5f;
        }
        if (rune_movespeed_per > 0.6f) {
            rune_movespeed_per = 0.6f;
        }
        if (rune_movespeed_per < -0.6f) {
            rune_movespeed_per = -0.6f;
        }
        if (rune_attackterm_per > 0.4f) {
            rune_attackterm_per = 0.4f;
        }
        if (rune_attackterm_per < -0.4f) {
            rune_attackterm_per = -0.4f;
        }
        if (rune_ppass_per > 0.5f) {
            rune_ppass_per = 0.5f;
        }
        if (rune_ppass_per < -0.5f) {
            rune_ppass_per = -0.5f;
        }
        if (rune_mpass_per > 0.5f) {
            rune_mpass_per = 0.5f;
        }
        if (rune_mpass_per < -0.5f) {
            rune_mpass_per = -0.5f;
        }
        if (elemental_damage_add_per > 0.7f) {
            elemental_damage_add_per = 0.7f;
        }
        if (elemental_damage_add_per < -0.7f) {
            elemental_damage_add_per = -0.7f;
        }
        if (elemental_damage_minus_per > 0.55f) {
            elemental_damage_minus_per = 0.55f;
        }
        if (elemental_damage_minus_per < -0.55f) {
            elemental_damage_minus_per = -0.55f;
        }
        if (rune_socket_doubleattack_per > 0.6f) {
            rune_socket_doubleattack_per = 0.6f;
        }
        if (rune_socket_doubleattack_per < -0.6f) {
            rune_socket_doubleattack_per = -0.6f;
        }
        if (rune_socket_doublecall_per > 0.2f) {
            rune_socket_doublecall_per = 0.2f;
        }
        if (rune_socket_doublecall_per < -0.2f) {
            rune_socket_doublecall_per = -0.2f;
        }
        if (rune_socket_bansa_per > 0.25f) {
            rune_socket_bansa_per = 0.25f;
        }
        if (rune_socket_bansa_per < -0.25f) {
            rune_socket_bansa_per = -0.25f;
        }
        if (rune_socket_blood_per > 0.6f) {
            rune_socket_blood_per = 0.6f;
        }
        if (rune_socket_blood_per < -0.6f) {
            rune_socket_blood_per = -0.6f;
        }
        if (rune_socket_heal_per > 0.1f) {
            rune_socket_heal_per = 0.1f;
        }
        if (rune_socket_heal_per < -0.1f) {
            rune_socket_heal_per = -0.1f;
        }
        isFlag = false;
        // Heal ticks start 3 s after spawn and repeat every 3 s. They start only if the clamped
        // rate is positive.
        if (rune_socket_heal_per > 0) {
            InvokeRepeating("RuneSocketHeal", 3f, 3f);
        }
        // Minimums on base stats: hp and power at least 1, speed at least 10, attack interval at
        // least 0.5 s. The current value is reset only when its base was below the minimum.
        if (maxhp < 1) {
            maxhp = 1;
            hp = maxhp;
        }
        if (beforepower < 1) {
            beforepower = 1;
            power = beforepower;
        }
        if (beforespeed < 10) {
            beforespeed = 10;
            speed = 10;
        }
        if (beforeAttackTerm < 0.5f) {
            beforeAttackTerm = 0.5f;
            attackTerm = 0.5f;
        }
        if (IsEquipRune(RUNELIST.MM_CROUCH.ToString())) {
            crouchTime = DataBase.Instance.runeInfoList[RUNELIST.MM_CROUCH.ToString()].attrivalue[0];
        }
        // The crime thorn is not active at spawn; the first CheckCrimethorn runs only after one
        // full cooldown has passed.
        if (IsEquipRune(RUNELIST.MM_CRIMETHORN.ToString())) {
            Invoke("CheckCrimethorn", (float)DataBase.Instance.runeInfoList[RUNELIST.MM_CRIMETHORN.ToString()].cooltime);
        }
        callhuddle = false;
        nexthuddle = false;
    }
    
    /// <summary>
    /// Ends a crouch. It clears both huddle flags and any queued code, calls SetTrackScale with the
    /// current position after ChangeSkill2 had set moveRootTrans.localScale directly, and sets
    /// nextState to BREATH. It runs through Invoke after crouchTime, or directly from the disabling
    /// Change* methods once they cancel that Invoke.
    /// </summary>
    private void FinishHuddle()
    {
        callhuddle = false;
        nexthuddle = false;
        nextAttack = -1;
        nextAttackComplete = false;
        SetTrackScale(trans.localPosition);
        nextState = BaseUnit.MonState.BREATH;
    }
    
    /// <summary>
    /// Frame clock shared by every state. Each tick waits loopTime, advances num, applies per-state
    /// holds and triggers, wraps after maxnum, and then shows the sprite named stateStr_num (for
    /// example "attack_5"). Damage is dealt here on fixed frames, not in the Change* methods.
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        thisSprite.SetSprite(stateStr + "_" + num);
        thisSprite.gameObject.SetActive(true);
        while (true) {
            yield return new WaitForSeconds(loopTime);
            num++;
            // While airborne, an airboneState of 0 holds frame 5 and an airboneState of 1 holds
            // the last hit frame. The pose stays frozen until airboneState or state changes
            // elsewhere.
            if (state == BaseUnit.MonState.AIRBORNE) {
                if (num >= 5 && airboneState == 0) {
                    num = 5;
                }
                if (num >= hitnum && airboneState == 1) {
                    num = hitnum;
                }
            }
            // Rune skills fire on frame 8 of the skillidle animation. Code 54 goes to
            // ShortRuneAttack, and 137, queued by the fear rune in Hit, spawns a bomb at this
            // unit's own position.
            if (state == BaseUnit.MonState.SKILL0 && num == 8) {
                PlayRuneSound();
                switch (nextAttack) {
                case 54:
                    ShortRuneAttack(nextAttack);
                    break;
                case 137:
                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                    if (bulletNum != -1) {
                        bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                        bulletBomb.Init(elemental, attackType, null, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", -1);
                        bulletBomb.SetOpenCollider();
                        bulletBomb.SetDeathless();
                        bulletBomb.SetAI(isAI);
                        // Target tags and collider depend on the side. The AI unit walks left, so
                        // its 220 by 220 area is offset -160 on x, while the player unit's is
                        // offset +160. Power, the "Stun" argument and the hit count come from
                        // MM_FEAR values 0, 1 and 2.
                        if (isAI) {
                            bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.MM_FEAR.ToString()].attrivalue[0]), "Stun", 0, DataBase.Instance.runeInfoList[RUNELIST.MM_FEAR.ToString()].attrivalue[1]);
                            bulletBomb.SetCollider(new Vector3(-160f, 0f, 0f), new Vector3(220f, 220f, 1f));
                        } else {
                            bulletBomb.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.MM_FEAR.ToString()].attrivalue[0]), "Stun", 0, DataBase.Instance.runeInfoList[RUNELIST.MM_FEAR.ToString()].attrivalue[1]);
                            bulletBomb.SetCollider(new Vector3(160f, 0f, 0f), new Vector3(220f, 220f, 1f));
                        }
                        bulletBomb.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.MM_FEAR.ToString()].attrivalue[2]);
                        bulletBomb.SetTargetTrack(track);
                        bulletBomb.SetGateTrack(track);
                        SetDamageLabel(RUNELIST.MM_FEAR.ToString(), true);
                    }
                    break;
                }
                // Clears the queued code and attackPossible and then calls SetAttackPossibleInit.
                // Update starts no new attack or queued action while attackPossible is false.
                fastattack = false;
                nextAttack = -1;
                nextAttackComplete = false;
                attackPossible = false;
                SetAttackPossibleInit();
            }
            // The hit lands on attackCheckFrame. An empty queue is turned into 1000, so the
            // default branch deals a plain Attack(0).
            if (state == BaseUnit.MonState.ATTACK && num == attackCheckFrame) {
                AudioManager.Instance.Play(59, false, "effect", 4, -1, false, 0f);
                if (nextAttack == -1) {
                    nextAttack = 1000;
                }
                // Codes 1 to 53 all go to ShortRuneAttack, with the code passed as its argument.
                switch (nextAttack) {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                case 32:
                case 33:
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 46:
                case 47:
                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                    PlayRuneSound();
                    ShortRuneAttack(nextAttack);
                    break;
                // Spawns a meteo 110 units ahead in the walking direction (to the left for the AI
                // side) on this unit's track, with the "EgnoreDefMdef" tag. Damage comes from
                // MM_KINGOFSWORD value 0 and the hit count from value 1.
                case 131:
                    PlayRuneSound();
                    SetDamageLabel(RUNELIST.MM_KINGOFSWORD.ToString(), true);
                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("meteo");
                    if (bulletNum != -1) {
                        rand = UnityEngine.Random.Range(0, 12);
                        if (isAI) {
                            searchAttackPos = new Vector3(trans.localPosition.x - 110f, (float)GameManager.Instance.solidierTrackY[track], 0f);
                        } else {
                            searchAttackPos = new Vector3(trans.localPosition.x + 110f, (float)GameManager.Instance.solidierTrackY[track], 0f);
                        }
                        // In the aibattle and infinity stages, the effect is placed at the shared
                        // aiTrackCenter y instead of this track's y.
                        if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity") {
                            searchAttackPos.y = GameManager.Instance.aiTrackCenter;
                        }
                        bulletMeteo = GameManager.Instance.bulletMng.GetBulletMeteo(bulletNum);
                        bulletMeteo.Init(elemental, "p", this, searchAttackPos, searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "sword_full_dark");
                        bulletMeteo.SetAI(isAI);
                        bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("gameobject"), "alpha", 2);
                        bulletMeteo.SetMeteo("charm");
                        bulletMeteo.SetMeteoNextName("sword_half_dark");
                        if (isAI) {
                            bulletMeteo.SetTargetInfo(bulletNum, "Monster", "NotMonsterShadow", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.MM_KINGOFSWORD.ToString()].attrivalue[0]), "EgnoreDefMdef");
                        } else {
                            bulletMeteo.SetTargetInfo(bulletNum, "Solidier", "MonsterShadow", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.MM_KINGOFSWORD.ToString()].attrivalue[0]), "EgnoreDefMdef");
                        }
                        bulletMeteo.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.MM_KINGOFSWORD.ToString()].attrivalue[1]);
                        bulletMeteo.SetCollider(Vector3.zero, new Vector3(110f, 90f, 1f));
                    }
                    break;
                // Spawns a ground effect 165 units ahead in the walking direction: a 6-frame
                // animation at 0.08 s per frame, tagged "Airborne". The AI copy is turned 180
                // degrees about y to match its facing.
                case 134:
                    PlayRuneSound();
                    SetDamageLabel(RUNELIST.MM_TABLEBROKEN.ToString(), true);
                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                    if (bulletNum != -1) {
                        bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                        if (isAI) {
                            searchAttackPos = new Vector3(trans.localPosition.x - 165f, (float)GameManager.Instance.solidierTrackY[track], 0f);
                        } else {
                            searchAttackPos = new Vector3(trans.localPosition.x + 165f, (float)GameManager.Instance.solidierTrackY[track], 0f);
                        }
                        if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity") {
                            searchAttackPos.y = GameManager.Instance.aiTrackCenter;
                        }
                        bulletBomb.Init(elemental, attackType, null, searchAttackPos, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "col_earth_0_", 6, 0.08f);
                        bulletBomb.SetAI(isAI);
                        bulletBomb.SetColNumber(4);
                        bulletBomb.SetStop(6, 0.5f);
                        bulletBomb.SetSpritePos(Vector3.up * 78f);
                        bulletBomb.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.MM_TABLEBROKEN.ToString()].attrivalue[1]);
                        if (isAI) {
                            bulletBomb.SetRotate("sprite", Vector3.up * 180f);
                            bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.MM_TABLEBROKEN.ToString()].attrivalue[0]), "Airborne");
                            bulletBomb.SetCollider(new Vector3(0f, 0f, 0f), new Vector3(140f, 110f, 1f));
                        } else {
                            bulletBomb.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.MM_TABLEBROKEN.ToString()].attrivalue[0]), "Airborne");
                            bulletBomb.SetCollider(new Vector3(0f, 0f, 0f), new Vector3(140f, 110f, 1f));
                        }
                        bulletBomb.SetTargetTrack(track);
                        bulletBomb.SetGateTrack(track);
                    }
                    break;
                case 1000:
                default:
                    // fastattack is cleared for a plain attack, so the reset below always runs
                    // after it.
                    fastattack = false;
                    returnpower = Attack(0);
                    break;
                }
                // If fastattack is still true after the branch, the queued code and attackPossible
                // are kept, and the wrap below does not change state.
                if (!fastattack) {
                    nextAttack = -1;
                    nextAttackComplete = false;
                    attackPossible = false;
                    SetAttackPossibleInit();
                }
            }
            // Knockback, stun, icicle and waterball hold on frame 5 until something else changes
            // the state.
            if (state == BaseUnit.MonState.KNOCKBACK && num > 5) {
                num = 5;
            }
            if (state == BaseUnit.MonState.STUN && num > 5) {
                num = 5;
            }
            if (state == BaseUnit.MonState.ICICLE && num > 5) {
                num = 5;
            }
            if (state == BaseUnit.MonState.WATERBALL && num > 5) {
                num = 5;
            }
            // WAKE holds frame 5 only while moveRootTrans is still offset. Once it is back at
            // zero, the animation runs to its end and moves on.
            if (state == BaseUnit.MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) {
                num = 5;
            }
            // After the last frame, HIT always returns to BREATH. Other states go to nextState
            // unless fastattack is set, in which case the same animation replays from frame 0.
            if (num > maxnum) {
                num = 0;
                SetAttackPossibleInit();
                if (state == BaseUnit.MonState.HIT) {
                    ChangeState(BaseUnit.MonState.BREATH, false);
                } else {
                    if (!fastattack) {
                        ChangeState(nextState, false);
                    }
                }
            }
            thisSprite.SetSprite(stateStr + "_" + num);
            if (bashSpriteLife) {
                bashSprite.SetSprite(stateStr + "_" + num);
            }
        }
    }
    
    /// <summary>
    /// Runs the defensive runes before base damage. It may reflect part of the damage, queue
    /// counter skills for Update, spawn a totem or thorn, pass the hit to the manager, or add
    /// reduction. It then forwards the adjusted damage and reduction to base.Hit.
    /// </summary>
    public override void Hit(
        typeElemental elem,
        float _damage, 
        string _who, 
        string _attackLength, 
        string _attackType, 
        BaseUnit attacker, 
        float _tempReduce, 
        bool _egnoredef, 
        bool _egnoremdef,
        bool _isBansa = true)
    {
        if (isInvincible) {
            return;
        }
        // A false _isBansa skips this whole block. The reflection on the next line passes false,
        // so a reflected hit landing on a unit of this type is not reflected again.
        if (_isBansa) {
            // Example: 200 damage with rune_socket_bansa_per at its clamp maximum of 0.25 sends 50
            // back to the attacker. Nothing is sent if the attacker is null or destroyed.
            if (rune_socket_bansa_per > 0f && attacker) {
                attacker.Hit(elem, _damage * rune_socket_bansa_per, "Solidier", "long", attackType, null, 0f, false, false, false);
            }
            // A rune counts as ready when its skillCoolList entry is true. ContainsKey is checked
            // first, so runes with no entry are simply skipped. Fear queues 137, which Update
            // starts as SKILL0 once attackPossible allows.
            temprunename = DataBase.Instance.runeenumlist[RUNELIST.MM_FEAR];
            if (IsEquipRune(temprunename) && skillCoolList.ContainsKey(temprunename) && skillCoolList[temprunename]) {
                nextAttack = 137;
                nextAttackComplete = true;
                CompleteDefRune(null, temprunename);
            }
            // Thorns fire only inside the active window and while createThorn is open. The gate
            // reopens after 1 s, and CrimeThorn applies its own 0.5 s check on top of that.
            temprunename = DataBase.Instance.runeenumlist[RUNELIST.MM_CRIMETHORN];
            if (isCrimethorn && createThorn && attacker) {
                createThorn = false;
                Invoke("SetCraeteThornTime", 1f);
                SetDamageLabel(temprunename, true);
                CrimeThorn(attacker.transform.localPosition);
            }
            // A crouch is requested only when none is active. Update later turns nexthuddle into
            // code 1002 and SKILL2.
            temprunename = DataBase.Instance.runeenumlist[RUNELIST.MM_CROUCH];
            if (IsEquipRune(temprunename) && !callhuddle && skillCoolList.ContainsKey(temprunename) && skillCoolList[temprunename]) {
                nexthuddle = true;
                CompleteDefRune(null, temprunename);
            }
            // The flag spawns a totem 30 units ahead (to the left for the AI side) that is
            // destroyed after MM_FLAG value 0 seconds. It also starts the once-per-second
            // MummyFlag loop and schedules FinishFlag after the same time.
            temprunename = DataBase.Instance.runeenumlist[RUNELIST.MM_FLAG];
            if (IsEquipRune(temprunename) && skillCoolList.ContainsKey(temprunename) && skillCoolList[temprunename]) {
                PlayRuneSound();
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("totem");
                if (bulletNum != -1) {
                    Bullet_Totem bullet = GameManager.Instance.bulletMng.GetBulletTotem(bulletNum);
                    if (isAI) {
                        bullet.Init(elemental, attackType, null, trans.localPosition + Vector3.left * 30f, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "flag_big_", 9, 0.05f, false, false, false);
                        bullet.SetTargetInfo(bulletNum, "Monster", "MonsterShadow", true, 0f, string.Empty);
                        bullet.SetRotate("sprite", Vector3.up * 180f);
                    } else {
                        bullet.Init(elemental, attackType, null, trans.localPosition + Vector3.right * 30f, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "flag_big_", 9, 0.05f, false, false, false);
                        bullet.SetTargetInfo(bulletNum, "Monster", "MonsterShadow", true, 0f, string.Empty);
                        bullet.SetTargetInfo(bulletNum, "Solidier", "SolidierShadow", true, 0f, string.Empty);
                    }
                    bullet.SetEgnoreGate();
                    bullet.SetUnder(GameManager.Instance.GetAtlas("gameobject"), "alpha");
                    bullet.SetScale("under", 0f);
                    bullet.SetTotemDirPos(108);
                    bullet.SetTotemScale(0);
                    bullet.SetTotem();
                    bullet.SetDeathless();
                    bullet.SetDestroy(DataBase.Instance.runeInfoList[temprunename].attrivalue[0]);
                }
                isFlag = true;
                MummyFlag();
                Invoke("FinishFlag", DataBase.Instance.runeInfoList[temprunename].attrivalue[0]);
                SetDamageLabel(temprunename, true);
                CompleteDefRune(null, temprunename);
            }
            // Registers this unit with the manager's AddInsteadUnit for its track, passing
            // MM_BODYGUARD value 0.
            temprunename = DataBase.Instance.runeenumlist[RUNELIST.MM_BODYGUARD];
            if (IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.MM_BODYGUARD]) && skillCoolList.ContainsKey(temprunename) && skillCoolList[temprunename]) {
                GameManager.Instance.solidierMng.AddInsteadUnit(isAI, this, track, DataBase.Instance.runeInfoList[temprunename].attrivalue[0]);
                CompleteDefRune(null, temprunename);
                SetDamageLabel(temprunename, true);
            }
            // Rune_Link may change _damage. When neither FAIR nor MM_BODYGUARD is equipped,
            // GetInsteadUnit receives the hit and its return value replaces _damage.
            Rune_Fair();
            _damage = Rune_Link(_damage, _who, _attackLength, _attackType, attacker);
            if (!IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.FAIR]) && !IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.MM_BODYGUARD])) {
                _damage = GameManager.Instance.solidierMng.GetInsteadUnit(isAI, track, elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef);
            }
            // DefenceRune's result is added to the reduction passed to base.Hit rather than
            // lowering _damage here.
            _tempReduce += DefenceRune(attacker, _damage, _attackType);
        }
        // During a crouch, the reduction grows by MM_CROUCH value 1 and the attacker takes _damage
        // times value 2 as "m" damage. This also runs for reflected hits, and this reflection
        // passes true.
        if (callhuddle) {
            _tempReduce += DataBase.Instance.runeInfoList[RUNELIST.MM_CROUCH.ToString()].attrivalue[1];
            if (attacker) {
                attacker.Hit(elemental, _damage * DataBase.Instance.runeInfoList[RUNELIST.MM_CROUCH.ToString()].attrivalue[2], "Solidier", "long", "m", null, 0f, false, false, true);
            }
        }
        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
    }
    
    /// <summary>
    /// Reopens the one-second thorn gate that Hit closed. The name is the one Hit's Invoke string
    /// uses.
    /// </summary>
    private void SetCraeteThornTime()
    {
        createThorn = true;
    }
    
    /// <summary>
    /// Ends the flag. It cancels the pending MummyFlag call so the loop stops, then removes
    /// MUMMY_FLAG from every live ally on this track, using the same side list that added it.
    /// </summary>
    private void FinishFlag()
    {
        CancelInvoke("MummyFlag");
        if (isAI) {
            // The live list is copied into an array first, so the loop walks a fixed snapshot of
            // the units.
            BaseUnit[] array = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
            GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(array);
            for (int i = 0; i < array.Length; i++) {
                if (array[i].track == track) {
                    array[i].DeleteBuffTimeZero(UnitBuffType.MUMMY_FLAG);
                }
            }
        } else {
            BaseUnit[] array2 = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
            GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(array2);
            for (int j = 0; j < array2.Length; j++) {
                if (array2[j].track == track) {
                    array2[j].DeleteBuffTimeZero(UnitBuffType.MUMMY_FLAG);
                }
            }
        }
    }

    /// <summary>
    /// Buff pulse: while isFlag is true, it gives MUMMY_FLAG with MM_FLAG value 1 to each live ally
    /// on this track that lacks it, so allies arriving later are also covered. It then schedules
    /// itself again in 1 s.
    /// </summary>
    private void MummyFlag()
    {
        if (isFlag) {
            if (isAI) {
                BaseUnit[] array = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
                GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(array);
                for (int i = 0; i < array.Length; i++) {
                    if (array[i].track == track && !array[i].IsBuff(UnitBuffType.MUMMY_FLAG)) {
                        array[i].AddBuff(UnitBuffType.MUMMY_FLAG, DataBase.Instance.runeInfoList[RUNELIST.MM_FLAG.ToString()].attrivalue[1], -1, true);
                    }
                }
            } else {
                BaseUnit[] array2 = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
                GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(array2);
                for (int j = 0; j < array2.Length; j++) {
                    if (array2[j].track == track && !array2[j].IsBuff(UnitBuffType.MUMMY_FLAG)) {
                        array2[j].AddBuff(UnitBuffType.MUMMY_FLAG, DataBase.Instance.runeInfoList[RUNELIST.MM_FLAG.ToString()].attrivalue[1], -1, true);
                    }
                }
            }
            Invoke("MummyFlag", 1f);
        }
    }

    /// <summary>
    /// Spawns a bandage thorn at the attacker's position. The thorn's damage depends on this unit's
    /// own maxhp, not on the hit received.
    /// </summary>
    private void CrimeThorn(Vector3 attackerPos)
    {
        // A call within 0.5 s of the last thorn is dropped. Because CheckCrimethorn sets crimeTime
        // to 0, the first call of a window passes once the game clock is past 0.5 s.
        if (Mathf.Abs(crimeTime - Time.time) < 0.5f) {
            return;
        }
        crimeTime = Time.time;
        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
        if (bulletNum != -1) {
            // Picks one of the three bandage sprite sets, numbered 0 to 2.
            rand = UnityEngine.Random.Range(0, 3);
            bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
            bulletBomb.Init(elemental, "m", this, attackerPos, attackerPos, GameManager.Instance.GetAtlas("common_effect"), "bandage_" + rand + "_", 2, 0.1f);
            if (crimeIndex == 0) {
                bulletBomb.SetUpTurn(string.Empty, 180);
            }
            crimeIndex++;
            if (crimeIndex > 1) {
                crimeIndex = 0;
            }
            if (isAI) {
                // Example: a maxhp of 1000 with MM_CRIMETHORN value 1 at 0.1 gives 100 damage,
                // tagged "OverDue". The hit count comes from value 3.
                bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, maxhp * DataBase.Instance.runeInfoList[RUNELIST.MM_CRIMETHORN.ToString()].attrivalue[1], "OverDue");
            } else {
                bulletBomb.SetTargetInfo(bulletNum, "Solidier", "MonsterShadow", true, maxhp * DataBase.Instance.runeInfoList[RUNELIST.MM_CRIMETHORN.ToString()].attrivalue[1], "OverDue");
            }
            bulletBomb.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.MM_CRIMETHORN.ToString()].attrivalue[3]);
            bulletBomb.SetAI(isAI);
            bulletBomb.SetSpritePos(Vector3.up * 85f);
            bulletBomb.SetColNumber(1);
            bulletBomb.SetStop(2, 0.5f);
            bulletBomb.SetCollider(Vector3.zero, new Vector3(86f, 42f, 1f));
        }
    }

    /// <summary>
    /// Closes the thorn window; the next CheckCrimethorn reopens it.
    /// </summary>
    private void FinishCrimeThorn()
    {
        isCrimethorn = false;
    }
    
    /// <summary>
    /// Each Change* override resets through ChangeStateInit, picks the animation and nextState, and
    /// returns true when the change is accepted. Idle flows into WALK.
    /// </summary>
    public override bool ChangeIdle0()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = BaseUnit.MonState.WALK;
        return true;
    }
    
    /// <summary>
    /// Walking drops any queued code, so a queued rune attack that has not started yet is lost.
    /// </summary>
    public override bool ChangeWalk()
    {
        ChangeStateInit();
        stateStr = "walk";
        maxnum = walknum;
        nextState = BaseUnit.MonState.WALK;
        nextAttack = -1;
        nextAttackComplete = false;
        return true;
    }
    
    /// <summary>
    /// Refused while the unit is already in a disabling state, so the running one is not restarted.
    /// The pending FinishHuddle is cancelled and run now to end any crouch. nextState is set to
    /// WAKE after it, overriding the BREATH it set.
    /// </summary>
    public override bool ChangeKnockBack()
    {
        if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || 
            state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || 
            state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
            return false;
        }
        ChangeStateInit();
        base.ChangeKnockBack();
        base.CancelInvoke("FinishHuddle");
        FinishHuddle();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = BaseUnit.MonState.WAKE;
        return true;
    }
    
    /// <summary>
    /// Plays the hit frames, but state is set to BREATH directly, so Update's BREATH logic keeps
    /// running while those frames play.
    /// </summary>
    public override bool ChangeHit()
    {
        if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || 
            state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || 
            state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
            return false;
        }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        state = BaseUnit.MonState.BREATH;
        return true;
    }
    
    /// <summary>
    /// Hides the sprite and turns off the body collider. DeadInsteadDelete is called under the same
    /// FAIR or MM_BODYGUARD condition that makes Hit skip GetInsteadUnit.
    /// </summary>
    public override bool ChangeDead()
    {
        ChangeStateInit();
        base.ChangeDead();
        thisSprite.gameObject.SetActive(false);
        bodyCollider.enabled = false;
        if (IsEquipRune(RUNELIST.FAIR.ToString()) || IsEquipRune(RUNELIST.MM_BODYGUARD.ToString())) {
            GameManager.Instance.solidierMng.DeadInsteadDelete(this);
        }
        return true;
    }
    
    /// <summary>
    /// Attack frames run at 0.02 s each, so frames 0 to 14 take about 0.3 s and the hit on frame 5
    /// comes about 0.1 s in. BashScaleUp runs only for queued rune codes, not for 1000 or an empty
    /// queue.
    /// </summary>
    public override bool ChangeAttack()
    {
        if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || 
            state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || 
            state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
            return false;
        }
        ChangeStateInit();
        stateStr = "attack";
        loopTime = 0.02f;
        maxnum = attacknum;
        if (nextAttack != 1000 && nextAttack != -1) {
            BashScaleUp();
        }
        nextState = BaseUnit.MonState.BREATH;
        return true;
    }
    
    /// <summary>
    /// SKILL0 and SKILL1 both play skillidle, but AnimationLoop fires rune effects on frame 8 only
    /// for SKILL0.
    /// </summary>
    public override bool ChangeSkill0()
    {
        if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || 
            state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || 
            state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
            return false;
        }
        ChangeStateInit();
        stateStr = "skillidle";
        maxnum = skillidlenum;
        BashScaleUp();
        nextState = BaseUnit.MonState.BREATH;
        return true;
    }
    
    public override bool ChangeSkill1()
    {
        if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || 
            state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || 
            state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
            return false;
        }
        ChangeStateInit();
        stateStr = "skillidle";
        maxnum = skillidlenum;
        BashScaleUp();
        nextState = BaseUnit.MonState.BREATH;
        return true;
    }
    
    /// <summary>
    /// Crouch: it plays the idle frames, enlarges moveRootTrans based on pos.y, and schedules
    /// FinishHuddle after crouchTime. Because nextState is SKILL2, the idle frames repeat until
    /// FinishHuddle sets BREATH.
    /// </summary>
    public override bool ChangeSkill2()
    {
        if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || 
            state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || 
            state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
            return false;
        }
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        BashScaleUp();
        // This works out to (118 - pos.y) / 362 * 0.3, where pos holds the last position written
        // by Update or SetPosition. A pos.y of 0 gives about 0.098 and a scale of about 1.198; a
        // pos.y of -244 gives 0.3 and a scale of 1.4. The local num hides the frame counter field.
        float num = (360f - pos.y - 242f) / 362f * 0.3f;
        pos.x = 1.1f + num;
        pos.y = 1.1f + num;
        pos.z = 1f;
        moveRootTrans.localScale = pos;
        Invoke("FinishHuddle", crouchTime);
        nextState = BaseUnit.MonState.SKILL2;
        return true;
    }
    
    public override bool ChangeBreath()
    {
        ChangeStateInit();
        stateStr = "breath";
        maxnum = breathnum;
        nextState = BaseUnit.MonState.BREATH;
        return true;
    }
    
    /// <summary>
    /// Ends any crouch like the other disabling changes. Movement and the later state change are
    /// left to the AirboneMove coroutine, so nextState is not set here.
    /// </summary>
    public override bool ChangeAirborne()
    {
        if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || 
            state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || 
            state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
            return false;
        }
        ChangeStateInit();
        CancelInvoke("FinishHuddle");
        FinishHuddle();
        stateStr = "hit";
        maxnum = hitnum;
        StartCoroutine("AirboneMove");
        return true;
    }
    
    /// <summary>
    /// Ends any crouch first and then sets WAKE, so WAKE is what remains in nextState.
    /// </summary>
    public override bool ChangeStun()
    {
        if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || 
            state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || 
            state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
            return false;
        }
        ChangeStateInit();
        CancelInvoke("FinishHuddle");
        FinishHuddle();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = BaseUnit.MonState.WAKE;
        return true;
    }
    
    public override bool ChangeWaterBall()
    {
        if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || 
            state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || 
            state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
            return false;
        }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        // Here FinishHuddle runs after nextState is set, so the BREATH it assigns replaces WAKE.
        // The same order applies in ChangeIcicle.
        nextState = BaseUnit.MonState.WAKE;
        CancelInvoke("FinishHuddle");
        FinishHuddle();
        return true;
    }
    
    public override bool ChangeIcicle()
    {
        if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || 
            state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || 
            state == BaseUnit.MonState.STUN || state == BaseUnit.MonState.ICICLE) {
            return false;
        }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = BaseUnit.MonState.WAKE;
        CancelInvoke("FinishHuddle");
        FinishHuddle();
        return true;
    }
    
    /// <summary>
    /// Ignored if the unit is already waking. Otherwise the base wake logic runs before
    /// ChangeStateInit.
    /// </summary>
    public override bool ChangeWake()
    {
        if (state == BaseUnit.MonState.WAKE) {
            return false;
        }
        base.ChangeWake();
        ChangeStateInit();
        return true;
    }

    /// <summary>
    /// Per-frame logic for WALK and BREATH only; other states are driven by AnimationLoop and the
    /// Change* methods. BaseUpdate runs first on every frame.
    /// </summary>
    private void Update()
    {
        BaseUpdate();
        switch (state)
        {
            case BaseUnit.MonState.WALK:
                // Any queued code, an enemy, or contact with a unit or player stops the walk. This
                // is checked before a pending crouch request.
                if (nextAttack != -1 || enemy || helloPlayer || helloAi)
                {
                    ChangeState(BaseUnit.MonState.BREATH, false);
                }
                else if (nexthuddle)
                {
                    // The crouch request from Hit is converted once into callhuddle plus code
                    // 1002. SetSkillPing(3, BREATH) is then called, and BREATH later starts
                    // SKILL2.
                    nexthuddle = false;
                    callhuddle = true;
                    nextAttack = 1002;
                    nextAttackComplete = true;
                    SetSkillPing(3, BaseUnit.MonState.BREATH);
                }
                else if (helloGate)
                {
                    // In the aibattle and infinity stages, a gate whose hp is at or above its
                    // maximum clears helloGate and the walk goes on; otherwise the unit stops.
                    // Other stages check gatelife instead.
                    if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                    {
                        if (isAI)
                        {
                            if (GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                            {
                                helloGate = false;
                            }
                            else
                            {
                                ChangeState(BaseUnit.MonState.BREATH, false);
                            }
                        }
                        else
                        {
                            if (GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                            {
                                helloGate = false;
                            }
                            else
                            {
                                ChangeState(BaseUnit.MonState.BREATH, false);
                            }
                        }
                    }
                    else if (!GameManager.Instance.gatelife[enemyGate])
                    {
                        helloGate = false;
                    }
                    else
                    {
                        ChangeState(BaseUnit.MonState.BREATH, false);
                    }
                }
                else
                {
                    // The AI side moves left and the player side right. For example, a speed of 60
                    // with a 0.016 s frame and a time scale of 1 moves 0.96 units that frame.
                    pos = trans.localPosition;
                    if (isAI)
                    {
                        pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                    }
                    else
                    {
                        pos.x += Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                    }
                    trans.localPosition = pos;
                }
                break;
            // A pending crouch request takes priority over everything else in BREATH.
            case BaseUnit.MonState.BREATH:
                if (nexthuddle)
                {
                    nexthuddle = false;
                    callhuddle = true;
                    nextAttack = 1002;
                    nextAttackComplete = true;
                    SetSkillPing(3, BaseUnit.MonState.NONE);
                }
                else
                {
                    // With nothing queued, the unit attacks a contacted unit or enemy when
                    // attackPossible is true and notAttack is false. A gate is attacked or left
                    // depending on its hp. With no target at all, nextState becomes WALK, so
                    // walking resumes after the breath frames.
                    if (nextAttack == -1)
                    {
                        if (attackPossible)
                        {
                            if (helloAi || helloPlayer)
                            {
                                if (!notAttack)
                                {
                                    ChangeState(BaseUnit.MonState.ATTACK, false);
                                }
                            }
                            else if (helloGate)
                            {
                                if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                                {
                                    if (isAI)
                                    {
                                        if (GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                                        {
                                            helloGate = false;
                                            ChangeState(BaseUnit.MonState.WALK, false);
                                        }
                                        else
                                        {
                                            ChangeState(BaseUnit.MonState.ATTACK, false);
                                        }
                                    }
                                    else
                                    {
                                        if (GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                                        {
                                            helloGate = false;
                                            ChangeState(BaseUnit.MonState.WALK, false);
                                        }
                                        else
                                        {
                                            ChangeState(BaseUnit.MonState.ATTACK, false);
                                        }
                                    }
                                }
                                else if (!GameManager.Instance.gatelife[enemyGate])
                                {
                                    helloGate = false;
                                    ChangeState(BaseUnit.MonState.WALK, false);
                                }
                                else
                                {
                                    ChangeState(BaseUnit.MonState.ATTACK, false);
                                }
                            }
                            else if (enemy == null)
                            {
                                nextState = BaseUnit.MonState.WALK;
                            }
                            else if (!notAttack)
                            {
                                ChangeState(BaseUnit.MonState.ATTACK, false);
                            }
                        }
                        else if (helloGate)
                        {
                            if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                            {
                                if (isAI)
                                {
                                    if (GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                                    {
                                        helloGate = false;
                                        ChangeState(BaseUnit.MonState.WALK, false);
                                    }
                                }
                                else
                                {
                                    if (GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                                    {
                                        helloGate = false;
                                        ChangeState(BaseUnit.MonState.WALK, false);
                                    }
                                }
                            }
                            else if (!GameManager.Instance.gatelife[enemyGate])
                            {
                                helloGate = false;
                                ChangeState(BaseUnit.MonState.WALK, false);
                            }
                        }
                        else if (enemy == null && !helloGate && !helloAi && !helloPlayer)
                        {
                            nextState = BaseUnit.MonState.WALK;
                        }
                    }
                    else if (attackPossible)
                    {
                        // A queued code waits for attackPossible. Code 1000 attacks at once, while
                        // the others also wait for bashping to be false: 1002 goes to SKILL2, 54
                        // and 137 to SKILL0 (handled on frame 8), and anything else to ATTACK
                        // (handled on frame 5).
                        if (nextAttack == 1000)
                        {
                            ChangeState(BaseUnit.MonState.ATTACK, false);
                        }
                        else if (nextAttack == 1002)
                        {
                            if (!bashping)
                            {
                                ChangeState(BaseUnit.MonState.SKILL2, false);
                            }
                        }
                        else if (nextAttack == 54)
                        {
                            if (!bashping)
                            {
                                ChangeState(BaseUnit.MonState.SKILL0, false);
                            }
                        }
                        else if (nextAttack == 137)
                        {
                            if (!bashping)
                            {
                                ChangeState(BaseUnit.MonState.SKILL0, false);
                            }
                        }
                        else
                        {
                            if (!bashping)
                            {
                                ChangeState(BaseUnit.MonState.ATTACK, false);
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Places the unit at a gate rather than a grid cell. The AI side takes the first gate from 0
    /// to 2 with aigateLife 2 and stands 27.5 left of it; the player side takes the last gate with
    /// aigateLife 1 and stands 27.5 right of it. If no gate matches, pos.x keeps its previous
    /// value, and pos.y is not changed here.
    /// </summary>
    public override void SetPositionNow(int _row, int _col)
    {
        if (isAI) {
            for (int i = 0; i <= 2; i++) {
                if (GameManager.Instance.aigateLife[i] == 2) {
                    pos.x = GameManager.Instance.aigateObj[i].transform.localPosition.x - 27.5f;
                    break;
                }
            }
        }
        else {
            for (int j = 2; j >= 0; j--) {
                if (GameManager.Instance.aigateLife[j] == 1) {
                    pos.x = GameManager.Instance.aigateObj[j].transform.localPosition.x + 27.5f;
                    break;
                }
            }
        }
        // AI units are turned 180 degrees about y so they face left, the direction they walk.
        if (isAI) {
            trans.localEulerAngles = Vector3.up * 180;
        }
        row = _row;
        trans.localPosition = pos;
        SetTrack();
        SetSpriteDepth(-1);
        SetTrackScale(pos);
    }
    
    public override void SetPosition(int _row, int _col)
    {
        pos = Vector3.zero;
        pos = GetSetPos(_row, _col);
        if (isAI) {
            trans.localEulerAngles = Vector3.up * 180;
        }
        // Grid rows 0, 1 and 2 map to rows 1, 4 and 7, whereas SetPositionNow stores _row
        // unchanged.
        row = _row * 3 + 1;
        trans.localPosition = pos;
        SetTrack();
        SetSpriteDepth(-1);
        SetTrackScale(pos);
        // The double call is rolled only while doublecall is false. A Random.Range(0, 1f) value
        // below the rate, which is at most 0.2 after clamping, spawns another unit of the same
        // kind 0.3 s later.
        if (!doublecall && rune_socket_doublecall_per > 0f) {
            doublecall = true;
            float num = UnityEngine.Random.Range(0, 1f);
            if (num < rune_socket_doublecall_per) {
                Invoke("DoubleCall", 0.3f);
            }
        }
    }
    
    /// <summary>
    /// Spawns another unit with the same monNameStr through the manager for this side. The player
    /// side also passes this unit's track.
    /// </summary>
    private void DoubleCall()
    {
        if (isAI)
            GameManager.Instance.solidierMng.AICreateSolidier(monNameStr, false);
        else
            GameManager.Instance.solidierMng.CreateSolidier(monNameStr, false, track);
    }

    /// <summary>
    /// Self-rescheduling timer. While NOSKILL is on it retries every 0.5 s. Otherwise it opens the
    /// thorn window for MM_CRIMETHORN value 0 seconds and schedules itself again after the
    /// cooldown, counted from activation. For example, a value 0 of 5 with a cooldown of 15 gives
    /// thorns in the first 5 s of each 15 s cycle.
    /// </summary>
    private void CheckCrimethorn()
    {
        if (!IsBuff(UnitBuffType.NOSKILL)) {
            temprunename = DataBase.Instance.runeenumlist[RUNELIST.MM_CRIMETHORN];
            crimeTime = 0f;
            isCrimethorn = true;
            createThorn = true;
            CompleteDefRune(null, temprunename);
            Invoke("FinishCrimeThorn", DataBase.Instance.runeInfoList[temprunename].attrivalue[0]);
            Invoke("CheckCrimethorn", (float)DataBase.Instance.runeInfoList[RUNELIST.MM_CRIMETHORN.ToString()].cooltime);
        } else {
            Invoke("CheckCrimethorn", 0.5f);
        }
    }
}
