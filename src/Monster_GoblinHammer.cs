/*
 * Runs a melee goblin on top of BaseMonster. Update decides each frame whether to walk, rest or
 * start an attack. The AnimationLoop coroutine advances the frame counter, deals damage on fixed
 * frames and switches to nextState once the counter passes maxnum. The Change* overrides pick the
 * sprite strip, its last frame and the follow-up state, and most of them refuse to run while the
 * goblin is airborne, knocked back, stunned, iced, in a water ball or waking. The attack choice is
 * shared through nextAttack and nextAttackComplete: SelectAttack rolls once, and the hit frames,
 * the jump landing or a new walk clear the choice so a later rest can roll again.
 */
using UnityEngine;
using System.Collections;

public class Monster_GoblinHammer : BaseMonster
{
    /// <summary>
    /// Set the first time the walk reaches its column, so the idle pause happens at most once per
    /// Init; Init clears it again.
    /// </summary>
    bool idleOnce = false;
    float hitMove = 0f;
    /// <summary>
    /// Column from SetPosition or SetPositionNow; the walk pauses for idle once x is at or below
    /// 640 - 55 * targetCol, so column 2 pauses at x 530.
    /// </summary>
    int targetCol = 0;
    /// <summary>
    /// Last frame index of the "skill" strip that the jump plays.
    /// </summary>
    int skillnum = 0;
    /// <summary>
    /// Frames of the attack strip that deal damage; with 4 and 11 one attack animation hits twice.
    /// </summary>
    int attackCheckFrame1 = 0;
    int attackCheckFrame2 = 0;
    /// <summary>
    /// Vertical step per frame during the jump. ChangeJump sets it to 25, and the loop flips its
    /// sign at frame 10: frames 6 to 10 rise 5 × 25 = 125 and frames 11 to 15 fall 125, so the
    /// goblin lands where it started.
    /// </summary>
    private float jumpspeed = 10f;
    /// <summary>
    /// The two thresholds are cumulative percentages: with bash 20 and powerearth 15, per_earth is
    /// 35, so rolls 0 to 19 bash, 20 to 34 jump and 35 to 99 attack plainly.
    /// </summary>
    int per_bash = 0;
    int per_earth = 0;

    Vector3 searchAttackPos;
    Bullet_Bomb bulletBomb;

    public Monster_GoblinHammer()
    {
    }

    // 최초1회
    public override void OnceInit()
    {
        base.OnceInit();

        callCheckEnemy = true;
        searchXvalue = 115f;
        airType = "short";
        tribeType = UnitTribe.GOBLIN;

        attackLength = "short";

        monNameStr = "goblinhammer";

        // 애니별 스프라이트 구조체 최초 1회 할당
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
        {
            // The collection is fetched by key and then handed to both sprites, so each of its
            // materials gets this shader before either sprite draws.
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        // The bash sprite uses the same collection so it can show the same frame names as the body
        // in the loop.
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

        knockNextState = MonState.WALK;

        attackCheckFrame1 = 4;
        attackCheckFrame2 = 11;

        // These counts become maxnum, and the loop shows frames 0 through maxnum inclusive, so a
        // walknum of 15 plays 16 frames.
        walknum = 15;
        hitnum = 9;
        skillnum = 20;

        attacknum = 13;

        idlenum = 29;
        breathnum = 22;

        spriteWidth = 102;
        spriteHeight = 125;

        width = 178;
        height = 175;

        // Values are truncated to int; per_earth adds onto per_bash so SelectAttack can test both
        // with one roll.
        per_bash = (int)(DataBase.Instance.monHaveList[monNameStr + "_bash"]);
        per_earth = per_bash + (int)(DataBase.Instance.monHaveList[monNameStr + "_powerearth"]);


        deadPos = new Vector3(-3f, 59, 0f);
        // The goblin stays inactive after the one-time setup until it is placed.
        gameObject.SetActive(false);
    }

    // 잡 생성, 소멸 마다 (active, parent 변경시도 여러번 불러주기)
    public override void Init()
    {
        base.Init();//최초에 무조건

        // Default frame interval; ChangeJump sets its own faster interval.
        initloopTime = 0.05f;
        initSkillHit = true;
        // Clearing the choice makes the first rest after spawning roll a new attack.
        nextAttack = -1;
        nextAttackComplete = false;
        idleOnce = false;

        AudioManager.Instance.Play(24);
    }

    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {
            // At a loopTime of 0.05 the strip advances 20 frames a second.
            yield return new WaitForSeconds(loopTime);
            num++;

            if (state == MonState.AIRBORNE)
            {
                // While airborne the frame holds at 5 during phase 0, and once airboneState is 1
                // it holds at the last hit frame.
                if (num >= 5 && airboneState == 0)
                {
                    num = 5;
                }
                if (num >= hitnum && airboneState == 1)
                {
                    num = hitnum;
                }
            }

            // Holding frame 5 keeps num from passing maxnum, so the loop never leaves these states
            // itself; something else has to change the state.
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

            // Waking holds at frame 5 until the move root is back at zero, so the wake strip
            // cannot finish mid-move.
            if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
            {
                num = 5;
            }

            if (state == MonState.ATTACK)
            {
                // Both hit frames call Attack, with the bash damage only when ChangeAttack set
                // bash.
                if ((num == attackCheckFrame1 || num == attackCheckFrame2))
                {
                    AudioManager.Instance.Play(25);
                    Attack(bash ? DataBase.Instance.monSkillData["bash"] : 0f);
                    attackPossible = false;
                    SetAttackPossibleInit();
                    // The choice is cleared on the first hit frame, so the second hit uses the
                    // same bash flag but the next rest rolls again.
                    nextAttack = -1;
                    nextAttackComplete = false;
                }
            }

            if (state == MonState.JUMP)
            {
                // The jump moves only on frames 6 to 15 and moves the root transform, not the body
                // transform.
                if (num <= 15 && num >= 6)
                {
                    moveRootTrans.position += Vector3.up * jumpspeed;
                }
                if (num == 10)
                {
                    jumpspeed = -jumpspeed;
                    // Adds a 0.1 second pause at the top of the jump.
                    yield return new WaitForSeconds(0.1f);
                }
                if (num == 14)
                {
                    AudioManager.Instance.Play(25);
                    // The shockwave lands 100 units left of the goblin, toward its targets.
                    searchAttackPos = trans.localPosition + Vector3.left * 100;
                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");

                    // When the pool returns -1 nothing is launched, but the choice below is still
                    // cleared.
                    if (bulletNum != -1)
                    {
                        bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                        bulletBomb.Init(elemental, attackType, this, searchAttackPos, searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "earth_small_", 12, 0.03f, true, false, false);
                        bulletBomb.SetSpritePos(Vector3.up * -108);
                        // The bomb deals the powerearth power and applies the "Airborne" effect.
                        bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(DataBase.Instance.monSkillData["powerearth"]), "Airborne");
                        bulletBomb.SetColNumber(5);
                        bulletBomb.SetUpTurn(string.Empty, 180f);
                        bulletBomb.SetCollider(Vector3.zero, new Vector3(111, 73, 1));
                        bulletBomb.SetEgnoreGate();
                    }

                    nextAttack = -1;
                    nextAttackComplete = false;
                }

                if (num == 15)
                {
                    // Holds the landing frame for a second before the strip ends and the goblin
                    // goes to the wake state.
                    yield return new WaitForSeconds(1f);
                }
            }


            // The strip has finished: frames restart at 0 and the queued state takes over.
            if (num > maxnum)
            {
                num = 0;

                SetAttackPossibleInit();

                // A finished hit overrides the BREATH set by ChangeHit: with no enemy the goblin
                // walks on instead of resting.
                if (state == MonState.HIT)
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

            // Frames are named "<strip>_<frame>", for example "attack_4".
            thisSprite.SetSprite(stateStr + "_" + num);
            if (bashSpriteLife)
            {
                bashSprite.SetSprite(stateStr + "_" + num);
            }
        }
    }

    /// <summary>
    /// After the one idle pause the goblin walks on.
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
        // A new walk drops any attack chosen earlier.
        nextAttackComplete = false;

        return true;
    }

    public override bool ChangeKnockBack()
    {
        // Returning false tells the caller the state did not change, so a knockback cannot
        // interrupt another disabling state.
        if (state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
        {
            return false;
        }
        ChangeStateInit();
        base.ChangeKnockBack();
        stateStr = "hit";
        maxnum = hitnum;
        // After a knockback the goblin wakes before doing anything else.
        nextState = MonState.WAKE;

        return true;
    }
    public override void HitSound()
    {
        AudioManager.Instance.Play(26);
    }
    /// <summary>
    /// Uses the same guard as the knockback; a finished hit is redirected by the loop.
    /// </summary>
    public override bool ChangeHit()
    {
        if (state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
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
    /// Hides the body and turns off its collider so the dead goblin takes no more hits, then counts
    /// one hammer goblin kill.
    /// </summary>
    public override bool ChangeDead()
    {
        ChangeStateInit();
        base.ChangeDead();

        thisSprite.gameObject.SetActive(false);
        bodyCollider.enabled = false;

        GameManager.Instance.AddSupportHunt("goblinhammer", 1);

        return true;
    }

    /// <summary>
    /// Bash is used only when SelectAttack chose skill 1; a plain attack always clears it.
    /// </summary>
    public override bool ChangeAttack()
    {
        if (state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
        {
            return false;
        }
        ChangeStateInit();
        stateStr = "attack";
        maxnum = attacknum;
        bash = false;
        if (nextAttack == 1)
        {
            bash = true;
            BashScaleUp();
        }

        nextState = MonState.BREATH;

        return true;
    }

    /// <summary>
    /// Unlike the other guards, this one also rejects a second jump while one is already running.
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
        {
            return false;
        }
        ChangeStateInit();
        stateStr = "skill";
        maxnum = skillnum;
        // A 0.02 interval plays the jump at 50 frames a second.
        loopTime = 0.02f;
        tempEgnoreAirborn = true;
        jumpspeed = 25f;
        // The jump ends in the wake state.
        nextState = MonState.WAKE;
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
    /// The airborne motion itself runs in the AirboneMove coroutine started by name.
    /// </summary>
    public override bool ChangeAirborne()
    {
        if (state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
        {
            return false;
        }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WALK;

        StartCoroutine("AirboneMove");

        return true;
    }
    public override bool ChangeStun()
    {
        if (state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
        {
            return false;
        }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        return true;
    }

    public override bool ChangeIcicle()
    {
        if (state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
        {
            return false;
        }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        return true;
    }

    public override bool ChangeWaterBall()
    {
        if (state == MonState.AIRBORNE ||
            state == MonState.WAKE ||
            state == MonState.KNOCKBACK ||
            state == MonState.WATERBALL ||
            state == MonState.STUN ||
            state == MonState.ICICLE)
        {
            return false;
        }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        return true;
    }

    /// <summary>
    /// Only a repeat wake is rejected; the rest is left to the base class.
    /// </summary>
    public override bool ChangeWake()
    {
        if (state == MonState.WAKE)
        {
            return false;
        }
        ChangeStateInit();
        base.ChangeWake();

        return true;
    }

    /// <summary>
    /// Runs the shared base update first, then handles the two states that decide behavior.
    /// </summary>
    private void Update()
    {
        BaseUpdate();

        switch (state)
        {
            case MonState.BREATH:
                // 공격을 하지 않았다면
                if (nextAttack == -1)
                {
                    // No attack chosen yet: attack at once if a player was spotted, otherwise roll
                    // against the enemy, or queue a walk when there is none.
                    if (attackPossible)
                    {
                        // 인식범위가 작으므로 발견하면 인식 중일때라도 무조건 어택함
                        if (helloPlayer)
                        {
                            ChangeState(MonState.ATTACK, false);
                        }
                        else if (enemy == null)
                        {
                            // Only queues the walk; the goblin keeps resting until the breath
                            // strip finishes.
                            nextState = MonState.WALK;
                        }
                        else
                        {
                            SelectAttack();
                        }
                    }
                    else
                    {
                        // While on cooldown the goblin leaves the rest early if no target remains.
                        if (enemy == null && !helloPlayer)
                        {
                            ChangeState(MonState.WALK, false);
                        }
                    }
                }
                else if (nextAttack == 1)
                {
                    // A chosen skill waits for the skill ping to end before it starts.
                    if (!bashping)
                    {
                        ChangeState(MonState.ATTACK, false);
                    }
                }
                else if (nextAttack == 2)
                {
                    if (!bashping)
                    {
                        ChangeState(MonState.JUMP, false);
                    }
                }
                else if (nextAttack == 0 && attackPossible)
                {
                    ChangeState(MonState.ATTACK, false);
                }
                break;


            case MonState.WALK:
                // Any target stops the walk; the enemy check relies on Unity's object-to-bool
                // test.
                if (enemy || helloPlayer)
                {
                    ChangeState(MonState.BREATH, false);
                }
                else
                {
                    pos = trans.localPosition;
                    // For targetCol 3 the goblin stops for idle at x 475, but only the first time.
                    if (pos.x <= 640 - (55 * targetCol) && !idleOnce)
                    {
                        idleOnce = true;
                        ChangeState(MonState.IDLE0, false);
                    }
                    else
                    {
                        // Moves left by speed scaled with frame time and the game time scale.
                        pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                        if (DataBase.Instance.selectstage != "infinity")
                        {
                            // Outside the "infinity" stage the goblin cannot go past x -350.
                            if (pos.x < -350)
                            {
                                pos.x = -350;
                            }
                        }
                        trans.localPosition = pos;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Places the goblin immediately: x is 640 - 55 × column, so column 3 gives 475, and y comes
    /// from the row's track height.
    /// </summary>
    public override void SetPositionNow(int _row, int _col)
    {
        pos = Vector3.zero;
        pos.x = 640 -  (_col * 55);
        pos.y = (float)GameManager.Instance.monTrackY[_row];
        row = _row;
        targetCol = _col;

        trans.localPosition = pos;
        SetSpriteDepth(false);
        SetTrack(row);
        SetTrackScale(pos);
    }

    /// <summary>
    /// Keeps the track scale unchanged while the goblin is airborne.
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {

        pos = GetSetPos(_row, _col);
        row = _row;
        SetTrack(row);

        targetCol = _col;
        trans.localPosition = pos;
        SetSpriteDepth(false);

        if (state != MonState.AIRBORNE)
        {
            SetTrackScale(pos);
        }
    }

    /// <summary>
    /// Rolls 0 to 99 once per choice; a NOSKILL buff forces a plain attack whatever the roll.
    /// </summary>
    void SelectAttack()
    {
        if (!nextAttackComplete)
        {
            rand = UnityEngine.Random.Range(0, 100);
            if (rand < per_bash && !IsBuff(UnitBuffType.NOSKILL))
            {
                nextAttack = 1;
            }
            else if (rand < per_earth && !IsBuff(UnitBuffType.NOSKILL))
            {
                nextAttack = 2;
            }
            else
            {
                nextAttack = 0;
            }
            nextAttackComplete = true;
            switch (nextAttack)
            {
                // A plain attack starts at once if the cooldown allows it, otherwise the goblin
                // rests.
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
                case 2:
                    // Skills start a skill ping of 3 that returns to the rest state, where Update
                    // waits for it to end.
                    SetSkillPing(3, MonState.BREATH);
                    break;
            }
        }
        else
        {
            // A choice is already pending, so the goblin keeps resting until it plays out.
            ChangeState(MonState.BREATH, false);
        }
        // The spotted-player flag is cleared after each choice, so a later rest has to spot the
        // player again.
        helloPlayer = false;
    }
    /// <summary>
    /// The base class's attack check is routed into the same choice logic.
    /// </summary>
    protected override void CheckAttack()
    {
        SelectAttack();
    }
}
