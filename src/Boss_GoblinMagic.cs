/*
 * Drives a goblin mage boss that drops onto the field, wanders between tracks and uses fireball,
 * fire-magician, heal, meteor, fire-column and strike attacks through the shared bullet manager.
 * Update makes the decisions: from BREATH it either wanders with SelectWalkType or steps through a
 * skill sequence with SelectAttack, then switches to the state that plays the chosen skill. The
 * ChangeX overrides set the sprite prefix, frame count and follow-up state. The AnimationLoop
 * coroutine advances the frame counter, spawns each skill's bullets on a fixed frame and moves to
 * nextState when the animation ends. Interrupting hits fill a weak gauge by 20 toward 100, and a
 * full gauge puts the boss into HOLD for five seconds with triple damage taken. Timed effects run
 * on Invoke timers, and the damage ticks reschedule themselves until their count is reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Boss_GoblinMagic : BaseMonster
{
    private TweenRotation skillRot;
    /// <summary>
    /// Becomes true when the drop-in in SHOW reaches the ground, after which the SHOW branch of
    /// Update does nothing; nothing in this class sets it back to false.
    /// </summary>
    private bool isAround;
    private int targetRow, targetCol;
    /// <summary>
    /// Weak gauge value: each interrupting hit, knockback, airborne or elemental counter adds 20,
    /// so five of them reach weakMax (100) and Update switches to HOLD, which resets it to 0.
    /// </summary>
    private float weakHP;
    private float weakMax;
    private bool jumpMove, jumpAni;
    private Vector3 tempPos;
    /// <summary>
    /// Target of the fire column: the current enemy's position, or a point 100 to the right of the
    /// boss when there is no enemy.
    /// </summary>
    private Vector3 SearchAttackPos;
    /// <summary>
    /// Scratch reference to the most recently configured bomb bullet, reused by the fire column,
    /// strike, fire-magician ticks and the track-change effect.
    /// </summary>
    private Bullet_Bomb bulletBomb;
    private TweenPosition tweenPos;
    /// <summary>
    /// Destination of the current walk tween; SetTweenPos clamps its x before the tween starts.
    /// </summary>
    private Vector3 dirPos;
    private Vector3 walkPos, rushPos;
    /// <summary>
    /// Frame counts per animation; each becomes maxnum in the matching ChangeX method, and
    /// AnimationLoop wraps to nextState once num passes it.
    /// </summary>
    private int shortattacknum, defencenum, stampnum, skillnum, deadnum;

    //walktype
    private const int BACKWARD = 0;			//뒤로걸어감
    /// <summary>
    /// Walk types are drawn with Random.Range(0, MAXWALK), so MAXWALK is the exclusive upper bound
    /// and only 0, 1 and 2 can come out.
    /// </summary>
    private const int FORWARD = 1;			//앞으로걸어감
    private const int TRACKMOVE = 2;		//옆줄으로걸어감
    private const int MAXWALK = 3;			//최대치

    //스킬
    private const int IAMHEAL = 0;
    /// <summary>
    /// These IDs are the values nextAttack takes; the Update switch maps each one to the state that
    /// plays it, and the arrays in skillSetList are built from them.
    /// </summary>
    private const int FIREBALL = 1;
    private const int FIREMAGICIAN = 2;
    private const int METEO = 3;
    private const int FIRECOLUMN = 4;
    private const int STRIKE = 5;


    /// <summary>
    /// Each array is a skill sequence; SelectAttack picks one array at random and walks through it
    /// with skillingCount, one skill per return to BREATH.
    /// </summary>
    List<int[]> skillSetList = new List<int[]>();

    /// <summary>
    /// The walk type chosen last time; SelectWalkType rejects it on the next draw so the same
    /// movement is not picked twice in a row.
    /// </summary>
    int beforeWalk = -1;

    /// <summary>
    /// Index into skillSetList of the running sequence, or -1 when no sequence is active; Update
    /// treats -1 together with no enemy as "wander".
    /// </summary>
    public int nowSkillSet = -1;

    /// <summary>
    /// True means the skill can be chosen in Hit; Hit sets it false and an Invoke restores it after
    /// 5 seconds (heal) or 10 seconds (meteor).
    /// </summary>
    private bool skillcool_iamheal;		//아이엠 힐 스킬 쿨타임유무
    private bool skillcool_meteo;		//미테오 스킬 쿨타임유무

    /// <summary>
    /// When true, the end of an animation cycle in AnimationLoop calls InitAttack(true, -1) to send
    /// the boss toward a random soldier row.
    /// </summary>
    private bool initattack;
    /// <summary>
    /// Soldier track index, 0 to 3, drawn in InitAttack for the walk target's y.
    /// </summary>
    int rand2;

    Bullet_Straight bulletStraight;
    Bullet_Meteo bulletMeteo;

    Vector3 attackPos;
    int randY;
    int randX;

    bool isFireMagician = false;	//파이어매지션이 걸린상태인지
    /// <summary>
    /// Number of damage ticks the fire magician has dealt; ChangeAttack resets it to 0 and
    /// FireMagician_Damage stops after six ticks.
    /// </summary>
    int fireMagicianCount;
    /// <summary>
    /// Kept separately from bulletBomb so StopFireMagician can still close the looping flame visual
    /// after other bombs have reused bulletBomb.
    /// </summary>
    Bullet_Bomb bunefireBomb;

    /// <summary>
    /// Loop condition of MeteoAni; StopMeteoing clears it after the third Meteo_Damage call, which
    /// ends the coroutine at its next check.
    /// </summary>
    bool isMeteoing;
    /// <summary>
    /// Counts Meteo_Damage calls; the meteor skill ends when it reaches 3.
    /// </summary>
    int meteocount;

    string scrollAttackType;

    bool bashfinish;
    /// <summary>
    /// Gate for CheckAttack: true once a walk has arrived (PlayNextPattern) or at the start of a
    /// FORWARD walk, so attacks can only begin then.
    /// </summary>
    bool findOK;
    /// <summary>
    /// Current walk type, or -1 when none is chosen; AnimationLoop and ChangeBreath rely on -1
    /// meaning "pick a new walk".
    /// </summary>
    int walktype;

    int skillingCount;	//시그널을 만들기위한 카운트
    /// <summary>
    /// Compared with hp after base.Hit so the actual HP lost can be reported to GameManager.
    /// </summary>
    float nowHP;	//맞기 전 HP

    /// <summary>
    /// One-time setup: loads the sprite collection, registers the skill sequences and frame counts,
    /// registers as the game's boss and leaves the object inactive.
    /// </summary>
    public override void OnceInit()
    {
        base.OnceInit();
        callCheckEnemy = true;
        searchXvalue = 260f;
        airType = "short";
        tribeType = UnitTribe.GOBLIN;
        attackLength = "long";
        skillcool_iamheal = true;
        skillcool_meteo = true;
        monNameStr = "bossgoblinmagic";
        // Changes the shader on every material of the shared collection, so anything else drawing
        // from that collection is affected too.
        for (int c = 0; c < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; c++)
        {
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[c].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];


        //스킬사용패턴 리스트만들기
        skillSetList.Add(new int[] { 2 });
        // With the line above, five sequences exist: fire magician alone, fireball alone, fire
        // column alone, fireball then heal then fire magician, and fireball then fire column then
        // fire magician; meteor and strike appear in none of them.
        skillSetList.Add(new int[] { 1 });
        skillSetList.Add(new int[] { 4 });
        skillSetList.Add(new int[] { 1, 0, 2 });
        skillSetList.Add(new int[] { 1, 4, 2 });
        knockNextState = MonState.BREATH; //에어본빼왔다가 되돌아감

        #region 변수대입
        // Frame of the ATTACK animation on which the default fireball is spawned in AnimationLoop.
        attackCheckFrame = 12;
        walknum = 19;
        attacknum = 18;
        shortattacknum = 14;
        idlenum = 19;
        breathnum = 13;
        defencenum = 14;
        stampnum = 15;
        skillnum = 16;
        deadnum = 13;
        spriteWidth = 167;
        spriteHeight = 182;
        deadHeight = 148;
        #endregion
        // Registers this instance as the boss and caches the tween components used for movement
        // and the skill rotation.
        GameManager.Instance.bossMonster = this;
        tweenPos = this.GetComponent<TweenPosition>();
        bashPos = new Vector3(-18f, 70f, 0);
        width = 266;
        height = 248;
        skillRot = thisSprite.GetComponent<NGUI360TweenRotation>();
        deadPos = new Vector3(-15f, 95f, 0f);

        // The per-monster HP bar stays hidden because Init shows the shared boss gauge instead,
        // and the object starts inactive.
        hpback.gameObject.SetActive(false);
        hpguage.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Per-spawn reset: sets immunities, puts the boss in SHOW so Update drops it in, and starts
    /// the repeating gate check.
    /// </summary>
    public override void Init()
    {
        base.Init();
        // Only airborne and knockback are left off here; together with ChangeStun, ChangeIcicle
        // and ChangeWaterBall returning false, these are the only crowd-control effects that can
        // take hold.
        egnore_airborn = false;
        egnore_bloodloss = true;
        egnore_burn = true;
        egnore_freeze = true;
        egnore_icicle = true;
        egnore_knockback = false;	//넉백면역
        egnore_poison = true;
        egnore_shork = true;
        egnore_stun = true;
        egnore_waterball = true;
        IamBoss = true;
        GameManager.Instance.isboss = this.gameObject;
        state = MonState.SHOW;
        initloopTime = 0.05f;
        initSkillHit = false;
        walktype = -1;
        weakHP = 0f;
        // With weakHP at 0 and each interrupting hit adding 20, the boss enters HOLD on the fifth
        // one.
        weakMax = 100f;
        isHitDead = false;
        nextAttack = -1;
        nextAttackComplete = false;
        GameManager.Instance.enemyhpGuage.gameObject.SetActive(true);
        GameManager.Instance.enemyhpGuage.Init((int)maxhp, 5, this);
        GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
        beforespeed = speed;
        loopTime = 0.05f;
        stateStr = "breath";
        num = 0;
        maxnum = breathnum;
        initattack = false;
        // Set back to false only when the boss lands in SHOW or when ChangeHide runs.
        GameManager.Instance.dontTouch = true;
        // GateProtected reschedules itself, so this first call starts a check that repeats every
        // 10 seconds.
        Invoke("GateProtected", 10f);	//10초뒤에 문보호 체크
    }

    /// <summary>
    /// Calls the gate check and schedules itself again in 10 seconds; no code in this class stops
    /// the chain.
    /// </summary>
    private void GateProtected()
    {
        GameManager.Instance.GateProtected();
        Invoke("GateProtected", 10f);	//10초뒤에 문보호 체크
    }

    /// <summary>
    /// Endless groggy effect shown during HOLD: each 0.02 s step spins the sprite by 200 degrees
    /// and moves its scale by 0.01, reversing direction when the scale leaves the 0.9 to 1.1 band.
    /// ChangeHold starts it and FinishHold stops it by its name string, so both calls must keep the
    /// string form.
    /// </summary>
    IEnumerator GrogyAni()
    {
        waterballeffect.gameObject.SetActive(true);
        waterballeffect.SetSprite("grogy");
        waterballeffect.transform.localPosition = new Vector3(-13f, 90f, 0f);
        float grogyspeed = -0.01f;
        while (true)
        {
            Vector3 grogyAnble = waterballeffect.transform.localEulerAngles;
            grogyAnble.z += 200f;
            waterballeffect.transform.localEulerAngles = grogyAnble;
            Vector3 grogyScale = waterballeffect.transform.localScale;
            grogyScale.x += grogyspeed;
            grogyScale.y += grogyspeed;
            // The bound check runs after the step, so the written scale can overshoot slightly,
            // for example 0.89 before the direction flips.
            if (grogyScale.x < 0.9f && grogyspeed < 0f)
            {
                grogyspeed *= -1f;
            }
            if (grogyScale.x > 1.1f && grogyspeed > 0f)
            {
                grogyspeed *= -1f;
            }
            waterballeffect.transform.localScale = grogyScale;
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Places the boss on a grid cell: x = 640 - 55 * col, so column 2 gives 530; y comes from the
    /// monster row table. Integer division maps rows 0-2 to track 0, 3-5 to track 1, and so on.
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {
        pos = Vector3.zero;
        pos.x = 640 - 55 * _col;
        pos.y = GameManager.Instance.monTrackY[_row];
        // Raises the sprite root 900 units so the SHOW branch of Update can lower it to 0 as the
        // drop-in.
        moveRootTrans.localPosition = Vector3.up * 900f;
        row = _row;
        targetRow = _row;
        targetCol = _col;
        track = _row / 3;
        trans.localPosition = pos;
        SetSpriteDepth(false);
        // A zero-duration tween to the same point snaps the tween's state to this position, so
        // later walk tweens start from here.
        tweenPos.ResetToBeginning();
        tweenPos.from = pos;
        tweenPos.to = pos;
        tweenPos.duration = 0f;
        tweenPos.Play(true);
        SetTrackScale(pos);
    }

    /// <summary>
    /// Advances the frame counter every loopTime seconds, holds frames for states that freeze on
    /// one pose, spawns skill bullets on fixed frames, and on wrap-around applies the pending
    /// state.
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(loopTime);
            num++;
            if (state == MonState.DEAD)
            {
                // Dead holds on its last frame instead of wrapping, so the corpse pose stays.
                if (num > maxnum)
                {
                    num = maxnum;
                }
            }
            if (state == MonState.AIRBORNE)
            {
                // Airborne freezes at frame 5 in the first phase and on the final hit frame in the
                // second, until the airborne movement changes the phase or state.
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
            if (state == MonState.WAKE)
            {
                // Wake holds frame 5 until the sprite root has come back to zero, so the boss does
                // not stand up mid-air.
                if (num > 5 && moveRootTrans.localPosition != Vector3.zero)
                {
                    num = 5;
                }
            }

            #region 공격
            if (state == MonState.ATTACK)
            {
                switch (nextAttack)
                {
                    // At frame 8 the fire magician starts once; while it is active the frame
                    // resets to 0, so the attack animation loops frames 0-8 until StopFireMagician
                    // clears the flag and lets it play to the end.
                    case FIREMAGICIAN:
                        if (num == 8)
                        {
                            if (!isFireMagician)
                            {
                                FireMagicianAni();
                            }
                            if (isFireMagician)
                            {
                                if (num == 8)
                                {
                                    num = 0;
                                }
                            }
                        }
                        break;
                    default:
                        // Any other nextAttack, including -1 when ATTACK was entered because of
                        // helloPlayer, fires one fireball at frame 12 from (-91, 63) relative to
                        // the boss, flying left at 0.2 power.
                        if (num == attackCheckFrame)
                        {
                            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                            if (bulletNum != -1)
                            {
                                attackPos = trans.localPosition + new Vector3(-91f, 63f, 0f);
                                bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                                bulletStraight.Init(elemental, attackType, this, attackPos, attackPos + Vector3.left * 50f, GameManager.Instance.GetAtlas("common_effect"), "fireball_", 9, 0.05f);
                                bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(0.2f));
                                bulletStraight.SetRotate("sprite", Vector3.forward * 180f);
                                bulletStraight.SetCollider(Vector3.zero, new Vector3(135f, 60f, 1f));
                            }
                            // Clearing nextAttack lets Update pick the next step once the state
                            // returns to BREATH.
                            nextAttack = -1;
                            nextAttackComplete = false;
                        }
                        break;
                }
            }
            #endregion
            #region 스킬
            if (state == MonState.SKILL0)
            {
                // Heal fires on frame 9 of the skill animation; every monster in a snapshot copy
                // of the alive list gets 10% of GetFinalPower(0f).
                if (num == 9)
                {
                    switch (nextAttack)
                    {
                        case 0:
                            BaseUnit[] aliveMonsters = new BaseUnit[MonsterManager.Instance.AliveMonsterScriptList.Count];
                            MonsterManager.Instance.AliveMonsterScriptList.CopyTo(aliveMonsters);
                            for (int c = 0; c < aliveMonsters.Length; c++)
                            {
                                aliveMonsters[c].Heal(GetFinalPower(0f) * 0.1f);
                            }
                            break;
                    }
                    nextAttack = -1;
                    nextAttackComplete = false;
                }
            }
            // The meteor skill does its work in the MeteoAni coroutine and the Meteo_Damage timer,
            // so SKILL1 only loops the animation until StopMeteoing sets BREATH.
            if (state == MonState.SKILL1)
            {
            }
            if (state == MonState.SKILL2)
            {
                // Fire column hits on frame 7 of the stamp animation at full power, shakes the
                // screen and is limited to the boss's current track.
                if (num == 7)
                {
                    switch (nextAttack)
                    {
                        case 4:
                            if (enemy)
                            {
                                SearchAttackPos = enemy.transform.localPosition;
                            }
                            else
                            {
                                // Subtracting Vector3.left adds 100 to x, so a boss at x 200 aims
                                // at x 300.
                                SearchAttackPos = trans.localPosition - Vector3.left * 100f;
                            }
                            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                            if (bulletNum != -1)
                            {
                                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                                bulletBomb.Init(elemental, attackType, null, SearchAttackPos, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "column_fire_", 12, 0.05f, true, false, false);
                                bulletBomb.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_firecolumn_", 9, 0.05f);
                                bulletBomb.Start_Under();
                                bulletBomb.SetSpritePos(new Vector3(-12f, -38f, 0f));
                                bulletBomb.SetColNumber(3);
                                GameManager.Instance.Shake_Game.SetOption(4f, 1500f);
                                GameManager.Instance.Shake_Game.StartLTopRBottomShake(0.5f);
                                bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(1f));
                                bulletBomb.SetTargetTrack(track);
                                bulletBomb.SetCollider(Vector3.zero, new Vector3(120f, 90f, 1f));
                            }
                            break;
                    }
                    nextAttack = -1;
                    nextAttackComplete = false;
                }
            }
            if (state == MonState.IDLE1)
            {
                // Strike on frame 6 of the short attack: an invisible "alpha" bomb 153 units to
                // the left with a 180 x 90 open collider on the boss's track.
                if (num == 6)
                {
                    switch (nextAttack)
                    {
                        case 5:	//힘의 충돌
                            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                            if (bulletNum != -1)
                            {
                                SetTrack();
                                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                                bulletBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.left * 153f, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f, true, false, false);
                                bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0f));
                                bulletBomb.SetOpenCollider();
                                bulletBomb.SetTargetTrack(track);
                                bulletBomb.SetCollider(new Vector3(0f, 0f, 0f), new Vector3(180f, 90f, 1f));
                            }
                            break;
                    }
                    nextAttack = -1;
                    nextAttackComplete = false;
                }
            }
            #endregion

            // End of the animation: the frame wraps, a walk type is chosen first if the next state
            // is WALK without one, so the walk has a destination, and then nextState is applied.
            if (num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();
                if (initattack)
                {
                    InitAttack(true, -1);
                }
                if (nextState == MonState.WALK && walktype == -1)
                {
                    SelectWalkType(-1);
                }
                ChangeState(nextState);
            }

            // Frame sprites are named prefix_frame, for example "attack_12".
            thisSprite.SetSprite(stateStr + "_" + num);

            if (bashSpriteLife == true)
            {
                bashSprite.SetSprite(stateStr + "_" + num);
            }
        }
    }

    /// <summary>
    /// Starts the fire magician: schedules the first damage tick in 0.5 s and spawns a looping
    /// flame visual with zero power and a zero-size collider, so all damage comes from the separate
    /// ticks.
    /// </summary>
    private void FireMagicianAni()
    {
        isFireMagician = true;
        Invoke("FireMagician_Damage", 0.5f);
        bunefireBomb = null;
        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
        if (bulletNum != -1)
        {
            SetTrack();
            bunefireBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
            bunefireBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.left * 153f, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "burnbullet_fire_", 18, 0.02f, true, false, false);
            bunefireBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, 0f);
            bunefireBomb.SetCloseCollider();
            bunefireBomb.SetLooping(3, 10);
            bunefireBomb.SetSpritePos(new Vector3(-426f, 80f, 0f));
            bunefireBomb.SetTurn(string.Empty, 180f);
            bunefireBomb.SetTargetTrack(track);
            bunefireBomb.SetEgnoreGate();
            bunefireBomb.SetCollider(Vector3.zero, Vector3.zero);
        }
    }
    /// <summary>
    /// Each 0.5 s tick spawns an invisible bomb at half power with a "Burn" effect and a 490 x 150
    /// collider offset 150 to the left. Counts 0 to 5 hit, giving six ticks from 0.5 s to 3.0 s;
    /// the call at count 6 stops the skill.
    /// </summary>
    private void FireMagician_Damage()
    {
        if (fireMagicianCount < 6)
        {
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
            if (bulletNum != -1)
            {
                SetTrack();
                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                bulletBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.left * 153f, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 0, 0f, true, false, false);
                bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0f) * 0.5f, "Burn", 0.1f, 10f);
                bulletBomb.SetOpenCollider();
                bulletBomb.SetTargetTrack(track);
                bulletBomb.SetEgnoreGate();
                bulletBomb.SetCollider(new Vector3(-150f, 0f, 0f), new Vector3(490f, 150f, 1f));
            }
            Invoke("FireMagician_Damage", 0.5f);
        }
        else
        {
            StopFireMagician();
        }
        fireMagicianCount++;
    }
    /// <summary>
    /// Closes the flame loop, clears the flag so AnimationLoop lets the attack animation finish,
    /// and sends the boss back to BREATH.
    /// </summary>
    private void StopFireMagician()
    {
        if (bunefireBomb != null)
        {
            bunefireBomb.SetCloseLooping();
        }
        isFireMagician = false;
        nextAttack = -1;
        nextAttackComplete = false;
        nextState = MonState.BREATH;
    }

    #region 메테오 관련

    /// <summary>
    /// Ending the meteor also clears the skill sequence, so the next BREATH starts fresh instead of
    /// continuing a sequence.
    /// </summary>
    private void StopMeteoing()
    {
        isMeteoing = false;
        SetClearAttack();
        nextState = MonState.BREATH;
    }
    /// <summary>
    /// Every 0.2 s drops a purely visual meteor, with zero power, on a random row 0-11 and column
    /// 0-17 (x from 640 down to -295) until isMeteoing is cleared, so about fifteen fall over the
    /// three seconds. Damage is dealt separately by Meteo_Damage.
    /// </summary>
    IEnumerator MeteoAni()	//스크롤 사용
    {
        meteocount = 0;
        Invoke("Meteo_Damage", 1f);
        isMeteoing = true;
        while (isMeteoing)
        {
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("meteo");
            if (bulletNum != -1)
            {
                randY = Random.Range(0, 12);
                randX = Random.Range(0, 18);
                pos = new Vector3(640 - randX * 55, GameManager.Instance.monTrackY[randY], 0);
                bulletMeteo = GameManager.Instance.bulletMng.GetBulletMeteo(bulletNum);
                bulletMeteo.Init(typeElemental.FIRE, scrollAttackType, null, pos, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "meteo_", 11, 0.05f, true, false, false);	//행, 열
                bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_meteo_", 12, 0.05f, 2, true);
                bulletMeteo.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "boom_effect_", 5, 0.1f);
                bulletMeteo.SetBoomPos(Vector3.up * 35f);
                bulletMeteo.SetMeteo("meteo", 1);
                bulletMeteo.SetCloseCollider();
                bulletMeteo.SetTargetInfo(bulletNum, "Monster", "NotSolidierShadow", true, 0f);
                bulletMeteo.SetEgnoreGate();

                GameManager.Instance.Shake_Game.SetOption(10f, 1500f);
                GameManager.Instance.Shake_Game.StartLTopRBottomShake(0.3f);
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Once a second, hits every soldier in a snapshot of the alive list with fire at 0.1 power;
    /// after the third call it ends the meteor, otherwise it schedules itself again.
    /// </summary>
    private void Meteo_Damage()
    {
        BaseUnit[] meteosSolidier = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];	//스킬맞은애들 리스트
        GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(meteosSolidier);
        for (int a = 0; a < meteosSolidier.Length; a++)
        {
            meteosSolidier[a].Hit(typeElemental.FIRE, GetFinalPower(0.1f), "Monster", "long", "m", this, 0f, false, false, true);
        }
        meteocount++;
        if (meteocount >= 3)
        {
            StopMeteoing();
        }
        else
        {
            Invoke("Meteo_Damage", 1f);
        }
    }
    #endregion

    /// <summary>
    /// Resets the attack sequence and picks new movement. With hitchar it walks toward a random
    /// soldier row: rand 2-5 gives x = 640 - 55 * rand, so 3 gives 475. Otherwise SelectWalkType
    /// runs with egnorewalk excluded.
    /// </summary>
    void InitAttack(bool hitchar, int egnorewalk)//애니메이션을 리셋시켜준다
    {
        rand = Random.Range(2, 6);
        rand2 = Random.Range(0, 4);		//줄
        initattack = false;
        SetClearAttack();
        if (hitchar == true)
        {
            dirPos = new Vector3(640 - (rand * 55), GameManager.Instance.solidierTrackY[rand2], 0);
            walktype = TRACKMOVE;
            findOK = false;
            nextState = MonState.WALK;
        }
        else
        {
            SelectWalkType(egnorewalk);
        }
        ClearEnemy();
        helloPlayer = false;
    }
    /// <summary>
    /// Idle plays once and then returns to BREATH.
    /// </summary>
    public override bool ChangeIdle0()
    {
        ChangeStateInit();		// 스테이트 공용번수 리셋
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.BREATH;
        return true;
    }
    /// <summary>
    /// Short-attack animation in IDLE1, on whose frame 6 AnimationLoop spawns the strike; refused
    /// during any crowd-control or chaos state.
    /// </summary>
    public override bool ChangeIdle1()
    {
        if (state == MonState.CHAOS || state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        else
        {
            ChangeStateInit();		// 스테이트 공용번수 리셋
            stateStr = "shortattack";
            maxnum = shortattacknum;
            nextState = MonState.BREATH;
            BashScaleUp();
            return true;
        }
    }
    /// <summary>
    /// Runs at three times walk speed (see SetTweenPos); nextState RUN keeps the animation looping
    /// until the tween arrives.
    /// </summary>
    public override bool ChangeRun()
    {
        ChangeStateInit();		// 스테이트 공용번수 리셋
        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.RUN;
        findOK = false;
        SetTweenPos(true);
        nextAttack = -1;
        nextAttackComplete = false;
        return true;
    }
    /// <summary>
    /// Walk loops its animation while the position tween carries the boss; arrival is handled by
    /// PlayNextPattern through the tween callback.
    /// </summary>
    public override bool ChangeWalk()
    {
        ChangeStateInit();		// 스테이트 공용번수 리셋
        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WALK;
        SetTweenPos(false);
        nextAttack = -1;
        nextAttackComplete = false;
        SetTrack();
        SetSpriteDepth(false);
        return true;
    }
    /// <summary>
    /// Clamps the target x to the range -350 to 60 short of this track's gate, faces right (y -180)
    /// when the target is to the right, and sets the duration to distance / speed (or speed * 3
    /// when running) with a 0.5 s minimum. Example: 300 units at speed 100 takes 3 s walking, 1 s
    /// running; 20 units becomes 0.5 s.
    /// </summary>
    private void SetTweenPos(bool isRun)
    {
        if (dirPos.x < -350f)
        {
            dirPos.x = -350f;
        }
        else if (dirPos.x > GameManager.Instance.gateXpos[track] - 60f)
        {
            dirPos.x = GameManager.Instance.gateXpos[track] - 60f;
        }
        moveRot.ResetToBeginning();
        moveRot.from = Vector3.zero;
        if (trans.localPosition.x < dirPos.x)
        {
            moveRot.to = new Vector3(0f, -180f, 0f);
        }
        else
        {
            moveRot.to = Vector3.zero;
        }
        moveRot.duration = 0f;
        moveRot.Play(true);
        tempf = Vector3.Distance(trans.localPosition, dirPos);
        if (isRun)
        {
            tempf /= speed * 3f;
        }
        else
        {
            tempf /= speed;
        }
        if (tempf < 0.5f)
        {
            tempf = 0.5f;
        }
        pos = trans.localPosition;
        tweenPos.ResetToBeginning();
        tweenPos.from = pos;
        tweenPos.to = dirPos;
        tweenPos.duration = tempf;
        tweenPos.eventReceiver = this.gameObject;
        tweenPos.callWhenFinished = "PlayNextPattern";
        tweenPos.Play(true);
        // Already at the target: PlayNextPattern is called right away instead of waiting for the
        // tween.
        if (pos == dirPos)
        {
            walktype = -1;
            PlayNextPattern();
        }
    }
    /// <summary>
    /// Hits stagger the boss only while bashping is true, when the staggering hit also cancels the
    /// charge and adds 20 to the weak gauge; otherwise it returns false and the boss keeps acting.
    /// </summary>
    public override bool ChangeHit()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        else
        {
            if (bashping == true)
            {
                base.ChangeHit();
                ChangeStateInit();		// 스테이트 공용번수 리셋
                stateStr = "hit";
                maxnum = hitnum;
                SetStop(true);
                StopSkillPing();
                SetClearAttack();
                SetClearWalk();				//걷기 취소
                nextState = MonState.WAKE;
                weakHP += 20f;
                GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Dead plays at 0.1 s per frame and holds the last frame (see AnimationLoop); the body
    /// collider is switched off so nothing else hits it.
    /// </summary>
    public override bool ChangeDead()
    {
        ChangeStateInit();		// 스테이트 공용번수 리셋
        stateStr = "dead";
        maxnum = deadnum;
        loopTime = 0.1f;
        SetStop(false);
        StopSkillPing();
        SetClearAttack();
        SetClearWalk();
        bodyCollider.enabled = false;
        return true;
    }
    /// <summary>
    /// For the fire magician (nextAttack 2) the tick count is reset and nextState stays ATTACK so
    /// the animation can loop; any other attack plays once and returns to BREATH.
    /// </summary>
    public override bool ChangeAttack()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        else
        {
            ChangeStateInit();		// 스테이트 공용번수 리셋
            stateStr = "attack";
            maxnum = attacknum;
            SetStop(true);
            switch (nextAttack)
            {
                case 2://파이어매지션
                    fireMagicianCount = 0;
                    nextState = MonState.ATTACK;
                    break;
                default:
                    nextState = MonState.BREATH;
                    break;
            }
            return true;
        }
    }
    /// <summary>
    /// Ends any running skill sequence so the next BREATH decision starts from scratch.
    /// </summary>
    private void SetClearAttack()
    {
        nextAttack = -1;
        skillingCount = 0;
        nowSkillSet = -1;
        nextAttackComplete = false;
    }
    private void SetClearWalk()
    {
        walktype = -1;
        ClearEnemy();
    }
    /// <summary>
    /// Stops movement in place: optionally resets the facing, cancels any pending PlayNextPattern,
    /// removes the tween's finish callback and disables the tween.
    /// </summary>
    private void SetStop(bool isRotationInit, string _funcName = "")
    {
        if (isRotationInit)
        {
            moveRot.ResetToBeginning();
            moveRot.from = Vector3.zero;
            moveRot.to = Vector3.zero;
            moveRot.duration = 0f;
            moveRot.Play(true);
        }
        CancelInvoke("PlayNextPattern");
        tweenPos.callWhenFinished = string.Empty;
        tweenPos.enabled = false;
    }

    /// <summary>
    /// Skill animation in SKILL0, whose frame 9 applies the heal.
    /// </summary>
    public override bool ChangeSkill0()
    {
        if (state == MonState.CHAOS || state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        else
        {
            ChangeStateInit();		// 스테이트 공용번수 리셋
            stateStr = "skill";
            maxnum = skillnum;
            nextState = MonState.BREATH;
            BashScaleUp();
            return true;
        }
    }
    /// <summary>
    /// Defence animation with nextState SKILL1, so it loops for the whole meteor until StopMeteoing
    /// sets BREATH.
    /// </summary>
    public override bool ChangeSkill1()
    {
        if (state == MonState.CHAOS || state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        else
        {
            ChangeStateInit();		// 스테이트 공용번수 리셋
            stateStr = "defence";
            maxnum = defencenum;
            nextState = MonState.SKILL1;
            BashScaleUp();
            return true;
        }
    }
    /// <summary>
    /// Stamp animation in SKILL2, whose frame 7 spawns the fire column.
    /// </summary>
    public override bool ChangeSkill2()
    {
        if (state == MonState.CHAOS || state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        else
        {
            ChangeStateInit();		// 스테이트 공용번수 리셋
            stateStr = "stamp";
            maxnum = stampnum;
            nextState = MonState.BREATH;
            BashScaleUp();
            return true;
        }
    }
    /// <summary>
    /// Waiting state: movement stops and the walk type is cleared, and Update picks the next action
    /// from BREATH each frame.
    /// </summary>
    public override bool ChangeBreath()
    {
        ChangeStateInit();		// 스테이트 공용번수 리셋
        stateStr = "breath";
        maxnum = breathnum;
        SetStop(true);
        walktype = -1;
        tweenPos.enabled = false;
        nextState = MonState.BREATH;		//대기상태
        return true;
    }

    public override bool ChangeHide()
    {
        ChangeStateInit();		// 스테이트 공용번수 리셋
        stateStr = "breath";
        maxnum = breathnum;
        GameManager.Instance.dontTouch = false;
        nextState = MonState.WALK;
        return true;
    }

    /// <summary>
    /// Groggy for 5 seconds: movement, skill charge, attack sequence and walk are cleared, the weak
    /// gauge resets to 0, and the defence animation loops. Hit triples damage while in HOLD, and
    /// FinishHold ends the state.
    /// </summary>
    public override bool ChangeHold()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        ChangeStateInit();		// 스테이트 공용번수 리셋
        stateStr = "defence";
        maxnum = defencenum;
        nextState = MonState.HOLD;
        SetStop(false);
        StopSkillPing();
        SetClearAttack();
        SetClearWalk();
        weakHP = 0;
        GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
        Invoke("FinishHold", 5f);
        StartCoroutine("GrogyAni");
        return true;
    }

    /// <summary>
    /// Ends the groggy effect and picks a walk with FORWARD excluded, unless the boss died during
    /// HOLD.
    /// </summary>
    void FinishHold()
    {
        StopCoroutine("GrogyAni");
        waterballeffect.gameObject.SetActive(false);
        SetClearAttack();
        SetClearWalk();
        if (state != MonState.DEAD)
        {
            SelectWalkType(1);
        }
    }

    public override bool ChangeKnockBack()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        else
        {
            if (bashping == true)
            {
                base.ChangeKnockBack();
                ChangeStateInit();		// 스테이트 공용번수 리셋
                stateStr = "hit";
                maxnum = hitnum;
                SetStop(true);
                StopSkillPing();
                SetClearAttack();
                SetClearWalk();				//걷기 취소
                nextState = MonState.WAKE;
                weakHP += 20f;
                GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Same rules as ChangeHit, and it also starts the base airborne movement coroutine by name.
    /// </summary>
    public override bool ChangeAirborne()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        else
        {
            if (bashping == true)
            {
                base.ChangeAirborne();
                ChangeStateInit();		// 스테이트 공용번수 리셋
                stateStr = "hit";
                maxnum = hitnum;
                SetStop(true);
                StopSkillPing();
                SetClearAttack();
                SetClearWalk();				//걷기 취소
                nextState = MonState.WAKE;
                weakHP += 20f;
                GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
                StartCoroutine("AirboneMove");
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Always refuses, so stun, icicle and water ball never take hold regardless of the immunity
    /// flags.
    /// </summary>
    public override bool ChangeStun()
    {
        return false;
    }
    public override bool ChangeIcicle()
    {
        return false;
    }
    public override bool ChangeWaterBall()
    {
        return false;
    }
    /// <summary>
    /// Refuses a second wake while already waking so the current one is not restarted.
    /// </summary>
    public override bool ChangeWake()
    {
        if (state == MonState.WAKE)
        {
            return false;
        }
        else
        {
            base.ChangeWake();
            ChangeStateInit();		// 스테이트 공용번수 리셋
            return true;
        }
    }

    /// <summary>
    /// Per-frame decision making; only BREATH, RUN, WALK and SHOW have logic here, and other states
    /// are driven by AnimationLoop and timers.
    /// </summary>
    private void Update()
    {
        BaseUpdate();
        switch (state)
        {
            case MonState.BREATH:
                // A full weak gauge wins over every other choice.
                if (weakHP >= weakMax)
                {
                    ChangeState(MonState.HOLD);
                }
                else
                {
                    if (nextAttack == -1)
                    {
                        if (helloPlayer == true)
                        {
                            ChangeState(MonState.ATTACK);
                        }
                        else
                        {
                            // No enemy and no running sequence means wander; otherwise advance or
                            // start a skill sequence.
                            if (enemy == null && nowSkillSet == -1)					//기본공격패턴
                            {
                                SelectWalkType();
                            }
                            else//어태커발견시 혹은 기술시퀀스중
                            {
                                SelectAttack();
                            }
                        }
                    }
                    else
                    {
                        // A queued skill waits until bashping is false, meaning its charge has
                        // ended, then switches to the state whose animation performs it.
                        switch (nextAttack)//기술처리
                        {
                            case IAMHEAL:
                                if (bashping == false)
                                {
                                    ChangeState(MonState.SKILL0);
                                }
                                break;
                            case FIREBALL:
                                if (bashping == false)
                                {
                                    ChangeState(MonState.ATTACK);
                                }
                                break;
                            case FIREMAGICIAN:
                                if (bashping == false)
                                {
                                    ChangeState(MonState.ATTACK);
                                }
                                break;
                            case METEO:
                                if (bashping == false)
                                {
                                    ChangeState(MonState.SKILL1);
                                    // The meteor coroutine is started by name alongside the SKILL1
                                    // state.
                                    StartCoroutine("MeteoAni");
                                }
                                break;
                            case FIRECOLUMN:
                                if (bashping == false)
                                {
                                    ChangeState(MonState.SKILL2);
                                }
                                break;
                            case STRIKE:
                                if (bashping == false)
                                {
                                    ChangeState(MonState.IDLE1);
                                }
                                break;
                            case 1000:
                                if (bashping == false)
                                {
                                    ChangeState(MonState.ATTACK);
                                }
                                break;
                        }
                    }
                }
                break;
            case MonState.RUN:
                SetTrack();
                SetSpriteDepth(true);
                break;
            case MonState.WALK:
                // During a track change the track is updated every frame so the track-based values
                // follow the boss's y.
                if (walktype == TRACKMOVE)
                {
                    SetTrack();
                }
                if (weakHP >= weakMax)
                {
                    ChangeState(MonState.HOLD);
                }
                else
                {
                    // A queued skill or a nearby player cuts the walk short and returns to BREATH
                    // to act.
                    if (nextAttack != -1)
                    {
                        ChangeState(MonState.BREATH);
                    }
                    else if (helloPlayer == true)
                    {
                        ChangeState(MonState.BREATH);
                    }
                }
                break;
            case MonState.SHOW:
                // Lowers the sprite root at 2000 units per second scaled by gameTimeScale, so the
                // drop from 900 takes about 0.45 s at normal scale; on landing, touch input is
                // allowed again and the first walk is chosen.
                if (isAround == false)
                {
                    tempPos = moveRootTrans.localPosition;
                    tempPos.y -= 2000f * Time.deltaTime * GameManager.Instance.gameTimeScale;
                    if (tempPos.y <= 0f)
                    {
                        tempPos.y = 0f;
                        isAround = true;
                        GameManager.Instance.dontTouch = false;
                        SelectWalkType();
                    }
                    moveRootTrans.localPosition = tempPos;
                }
                break;
        }
    }

    /// <summary>
    /// Finish callback of the walk tween: updates the track, clears the walk, allows CheckAttack to
    /// start attacks and returns to BREATH, unless the boss is dead.
    /// </summary>
    private void PlayNextPattern()
    {
        if (state != MonState.DEAD)
        {
            SetTrack();
            SetClearWalk();
            findOK = true;
            ChangeState(MonState.BREATH);
        }
    }

    /// <summary>
    /// Draws a walk type other than egnorewalk and the previous one. BACKWARD is refused when
    /// tempf, the value it last held, is at or past this track's gate; it is then excluded, or with
    /// egnorewalk 1 the result falls straight to TRACKMOVE.
    /// </summary>
    private void SelectWalkType(int egnorewalk = -1)
    {
        skillingCount = 0;
        nowSkillSet = -1;
        while (true)
        {
            walktype = Random.Range(0, MAXWALK);
            if (walktype != egnorewalk && walktype != beforeWalk)
            {
                if (walktype == BACKWARD && tempf >= GameManager.Instance.gateXpos[track])
                {
                    if (egnorewalk == 1)
                    {
                        walktype = TRACKMOVE;
                        break;
                    }
                    else
                    {
                        beforeWalk = BACKWARD;
                    }
                }
                else
                {
                    break;
                }
            }
        }
        beforeWalk = walktype;
        findOK = false;
        switch (walktype)
        {
            // Forward walks to the left limit x = -350 on the same row, and findOK is set at once
            // so attacks can start mid-walk.
            case FORWARD:
                viewBack = false;
                findOK = true;
                tempf = -350;
                dirPos = new Vector3(tempf, trans.localPosition.y, 0);
                walkPos = dirPos;
                walktype = FORWARD;
                // State is set to NONE first, so ChangeState is called from a state other than
                // WALK even when the boss is already walking.
                state = MonState.NONE;
                ChangeState(MonState.WALK);
                break;
            case BACKWARD:
                viewBack = true;
                // Backward steps 220 to the right, capped at the gate: from x 100 with the gate at
                // 250 the target is 320, capped to 250.
                tempf = trans.localPosition.x + 220f;
                if (tempf > GameManager.Instance.gateXpos[track])
                {
                    tempf = GameManager.Instance.gateXpos[track];
                }
                dirPos = new Vector3(tempf, trans.localPosition.y, 0);
                walkPos = dirPos;
                walktype = BACKWARD;
                state = MonState.NONE;
                ChangeState(MonState.WALK);
                break;
            case TRACKMOVE:
                viewBack = false;
                // Edge tracks 0 and 3 can only move inward; middle tracks pick up or down at
                // random.
                if (track == 0)
                {
                    targetTrack = track + 1;
                }
                else if (track == 3)
                {
                    targetTrack = track - 1;
                }
                else
                {
                    rand = Random.Range(0, 2);
                    if (rand == 0)
                    {
                        targetTrack = track - 1;
                    }
                    else
                    {
                        targetTrack = track + 1;
                    }
                }

                // A puff effect with zero power and a zero-size collider marks the spot the boss
                // leaves.
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                if (bulletNum != -1)
                {
                    bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                    bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "dead_", 4, 0.1f, true, false, false);
                    bulletBomb.SetSpritePos(Vector3.up * 40f);
                    bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, 0f);
                    bulletBomb.SetEgnoreGate();
                    bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
                }

                pos = trans.localPosition;
                dirPos = new Vector3(this.transform.localPosition.x, GameManager.Instance.solidierTrackY[targetTrack], 0);
                // The track change is instant: a zero-duration tween snaps the boss to the new
                // soldier track's y at the same x.
                tweenPos.ResetToBeginning();
                tweenPos.from = pos;
                tweenPos.to = dirPos;
                tweenPos.duration = 0f;
                tweenPos.Play(true);
                SetTrack();
                walkPos = dirPos;
                walktype = TRACKMOVE;
                state = MonState.NONE;
                ChangeState(MonState.WALK);
                break;
        }
    }

    /// <summary>
    /// Advances the running sequence or starts a new one. Example with {1, 0, 2}: the first call
    /// queues fireball (1) and starts a 13-frame charge; after each skill clears nextAttack, BREATH
    /// calls here again for heal (0) and then fire magician (2); the next call finds index 3 past
    /// the end, clears everything and picks a walk with FORWARD excluded.
    /// </summary>
    private void SelectAttack()
    {
        if (nowSkillSet != -1)
        {
            skillingCount++;
            if (skillingCount > skillSetList[nowSkillSet].Length - 1)
            {
                skillingCount = 0;
                nowSkillSet = -1;
                nextAttack = -1;
                nextAttackComplete = false;
                InitAttack(false, 1);
                return;
            }
            nextAttack = skillSetList[nowSkillSet][skillingCount];
        }
        if (nowSkillSet == -1 && nextAttackComplete == false)
        {
            rand = Random.Range(0, skillSetList.Count);
            nowSkillSet = rand;
            skillingCount = 0;
            nextAttack = skillSetList[nowSkillSet][skillingCount];
            // Starts the skill charge, and nextAttackComplete blocks a second sequence from
            // starting before this one ends.
            SetSkillPing(13, MonState.BREATH);
            nextAttackComplete = true;
        }
        if (nextAttack != -1)
        {
            ChangeState(MonState.BREATH);
        }
        helloPlayer = false;
    }

    /// <summary>
    /// Attacks start only after the walk has arrived or a forward walk has begun, and the tween is
    /// stopped so the boss attacks in place.
    /// </summary>
    protected override void CheckAttack()
    {
        if (findOK == true)
        {
            tweenPos.enabled = false;
            SelectAttack();
        }
    }

    /// <summary>
    /// While charging, a hit whose element beats the boss's (air over earth, earth over water, fire
    /// over air, water over fire) cancels the charge and adds 20 to the weak gauge. When idle from
    /// skills, separate 10% rolls may queue heal or meteor, and meteor overwrites heal if both
    /// succeed. The damage then goes through base.Hit and the HP actually lost is reported.
    /// </summary>
    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
        nowHP = hp;
        if (state == MonState.HOLD)
        {
            // HOLD triples incoming damage before it reaches base.Hit.
            _damage *= 3f;
        }
        if (bashping == true)
        {
            switch (elem)
            {
                case typeElemental.AIR:
                    if (elemental == typeElemental.EARTH)
                    {
                        isSkillHit = true;
                    }
                    break;
                case typeElemental.EARTH:
                    if (elemental == typeElemental.WATER)
                    {
                        isSkillHit = true;
                    }
                    break;
                case typeElemental.FIRE:
                    if (elemental == typeElemental.AIR)
                    {
                        isSkillHit = true;
                    }
                    break;
                case typeElemental.WATER:
                    if (elemental == typeElemental.FIRE)
                    {
                        isSkillHit = true;
                    }
                    break;
            }
            if (isSkillHit == true)
            {
                bashping = false;
                StopSkillPing();
                weakHP += 20f;
                GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
            }
        }
        else if (nowSkillSet == -1 && nextAttack == -1)
        {
            rand = Random.Range(0, 100);
            if (rand < 10 && skillcool_iamheal == true)
            {
                nextAttack = IAMHEAL;
                nextAttackComplete = true;
                skillcool_iamheal = false;
                Invoke("SkillCool_IamHeal", 5f);	//5초뒤에 쿨타임세팅
            }
            rand = Random.Range(0, 100);
            if (rand < 10 && skillcool_meteo == true)
            {
                nextAttack = METEO;
                nextAttackComplete = true;
                skillcool_meteo = false;
                Invoke("SkillCool_Meteo", 10f);	//10초뒤에 쿨타임세팅
            }
        }
        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
        GameManager.Instance.EnemyHit(nowHP - hp);
    }
    /// <summary>
    /// Timer targets that make heal and meteor available again after their cooldowns.
    /// </summary>
    private void SkillCool_IamHeal()
    {
        skillcool_iamheal = true;
    }
    private void SkillCool_Meteo()
    {
        skillcool_meteo = true;
    }
}
