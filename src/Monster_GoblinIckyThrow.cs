/*
 * Runs a ranged goblin on top of BaseMonster that walks left until a soldier on its track is
 * within attack range and then rolls an attack. A plain attack first goes to idle, where a throw
 * effect object taken from throwMng is watched: the goblin throws when the effect says it can and
 * rests on cooldown when the effect cancels. Stun and burst skills wait for the skill ping and
 * then throw. AnimationLoop launches a straight bullet on attackCheckFrame and uses the fastattack
 * counter to repeat the attack for a burst. Knockback, airborne, stun, ice, water ball and death
 * all call InitActive to drop a pending throw effect and clear targets.
 */
using UnityEngine;
using System.Collections;

public class Monster_GoblinIckyThrow : BaseMonster
{
    /// <summary>
    /// The pending throw effect, null when none is waiting; InitActive clicks it and drops the
    /// reference.
    /// </summary>
    GameObject childEffect;
    Monster_GoblinThrowEffect childEffectScript;

    int targetCol = 0;
    int targetRow = 0;
    Vector3 dirPos;

    Vector3 searchAttackPos;

    /// <summary>
    /// Cumulative thresholds: with stun 10 and fastattack 15, rolls 0 to 9 stun, 10 to 24 burst and
    /// 25 to 99 throw plainly.
    /// </summary>
    int per_stun = 0;
    int per_fastattack = 0;

    /// <summary>
    /// Starting at 3 makes any throw before a burst roll a single throw.
    /// </summary>
    int fastattack = 3;


    Bullet_Straight bulletStraight;

    bool isBeforeAttack = false;

    public Monster_GoblinIckyThrow()
    {
    }

    // 최초1회
    public override void OnceInit()
    {
        base.OnceInit();

        callCheckEnemy = false;

        airType = "short";
        tribeType = UnitTribe.GOBLIN;

        attackLength = "long";

        monNameStr = "goblinickythrow";

        // 애니별 스프라이트 구조체 최초 1회 할당
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
        {
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

        knockNextState = MonState.WALK;

        // Frame of the attack strip on which the bullet is launched.
        attackCheckFrame = 9;

        walknum = 12;
        hitnum = 8;
        attacknum = 14;

        idlenum = 14;

        spriteWidth = 100;
        spriteHeight = 118;

        width = 172;
        height = 137;
        deadPos = new Vector3(0f, 59, 0f);

        // Values are truncated to int, and per_fastattack adds onto per_stun so one roll can test
        // both.
        per_stun = (int)(DataBase.Instance.monHaveList[monNameStr + "_stun"]);
        per_fastattack = per_stun + (int)(DataBase.Instance.monHaveList[monNameStr + "_fastattack"]);

        gameObject.SetActive(false);
    }

    // 잡 생성, 소멸 마다 (active, parent 변경시도 여러번 불러주기)
    public override void Init()
    {
        base.Init();//최초에 무조건

        initloopTime = 0.05f;
        initSkillHit = false;

        // A reused goblin must not keep the effect reference from its previous spawn.
        childEffect = null;
        AudioManager.Instance.Play(24);
    }


    /// <summary>
    /// Places the goblin at a pixel x given directly by _colx, then plays the "dead" effect and the
    /// hit animation.
    /// </summary>
    public override void SetPositionNow(Vector3 _pos, int _row, int _colx)
    {
        pos = Vector3.zero;
        pos.x = _colx;
        pos.y = (float)GameManager.Instance.monTrackY[_row];
        row = _row;

        // SetTrack must run first because the gate column is read by the track it sets.
        SetTrack(row);
        targetCol = GameManager.Instance.gateCol[track] + 2;

        SetSpriteDepth(false);
        SetEffect("dead");
        StartCoroutine("HitAnimation");

        trans.localPosition = pos;

        thisSprite.gameObject.SetActive(true);
        SetTrackScale(pos);
    }

    /// <summary>
    /// Places the goblin by grid row and column and shows its body sprite.
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {
        pos = GetSetPos(_row, _col);
        row = _row;
        targetRow = row;
        SetTrack(row);

        trans.localPosition = pos;
        targetCol = 1;

        thisSprite.gameObject.SetActive(true);
        SetTrackScale(pos);
    }

    /// <summary>
    /// Clicks any pending throw effect, stops the bash, clears the enemy and forgets the spotted
    /// player.
    /// </summary>
    void InitActive()
    {
        if (childEffect != null)
        {
            childEffectScript.Click();
            childEffect = null;
        }

        StopBash();

        ClearEnemy();

        helloPlayer = false;
    }

    /// <summary>
    /// The idle strip loops on itself; the IDLE0 case in Update leaves it when the throw effect is
    /// ready or cancels.
    /// </summary>
    public override bool ChangeIdle0()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.IDLE0;

        return true;
    }
    /// <summary>
    /// Resting reuses the idle strip.
    /// </summary>
    public override bool ChangeBreath()
    {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        nextState = MonState.BREATH;

        return true;
    }
    /// <summary>
    /// A fresh walk clears bash, marks the skill hit flag and recomputes track and depth.
    /// </summary>
    public override bool ChangeWalk()
    {
        ChangeStateInit();
        stateStr = "walk";
        maxnum = walknum;
        bash = false;
        isSkillHit = true;

        isBeforeAttack = false;

        nextState = MonState.WALK;

        SetTrack();
        SetSpriteDepth(false);

        return true;
    }

    void FinishWalk()
    {
        ChangeState(MonState.BREATH, false);
    }


    /// <summary>
    /// The knockback plays the walk strip and ends in the wake state, and it drops any pending
    /// throw effect.
    /// </summary>
    public override bool ChangeKnockBack()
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
        base.ChangeKnockBack();
        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WAKE;

        InitActive();

        return true;
    }
    public override void HitSound()
    {
        AudioManager.Instance.Play(26);
    }
    /// <summary>
    /// A hit ends in a walk, and it does not cancel the throw effect.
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
        nextState = MonState.WALK;

        return true;
    }
    /// <summary>
    /// Hides the body, turns off its collider and counts the kill under "goblinthrow".
    /// </summary>
    public override bool ChangeDead()
    {
        ChangeStateInit();
        base.ChangeDead();

        thisSprite.gameObject.SetActive(false);
        bodyCollider.enabled = false;

        InitActive();
        GameManager.Instance.AddSupportHunt("goblinthrow", 1);

        return true;
    }

    /// <summary>
    /// The bash scale applies only when bash was set before this call.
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
        if (bash)
        {
            BashScaleUp();
        }
        isBeforeAttack = true;
        stateStr = "attack";
        maxnum = attacknum;
        nextState = MonState.BREATH;

        return true;
    }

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

        InitActive();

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

        InitActive();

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

        InitActive();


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

        InitActive();

        return true;
    }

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
    /// Same frame clamping as other monsters, but here the state switch is checked before the throw
    /// frame.
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(loopTime);
            num++;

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

            if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
            {
                num = 5;
            }

            // Because num is reset to 0 here, a state change never lands on the throw frame in the
            // same tick.
            if (num > maxnum)
            {
                num = 0;
                SetAttackPossibleInit();
                ChangeState(nextState, false);
            }


            if (num == attackCheckFrame && state == MonState.ATTACK)
            {
                AudioManager.Instance.Play(25);
                AttackBuffCheck();
                // The bullet starts 63 units left of and 39 units above the body, and the z depth
                // is then folded into y.
                searchAttackPos = trans.localPosition + new Vector3(-63, 39, 0);
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                searchAttackPos.y += searchAttackPos.z;
                // The bullet is set up only when the pool returned one.
                if (bulletNum != -1)
                {
                    bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                    bulletStraight.Init(elemental, attackType, this, searchAttackPos, searchAttackPos + Vector3.left, GameManager.Instance.GetAtlas("common_effect"), "ball_", 0, 0f, false, false, true);
                    bulletStraight.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "ball_",3,0.05f,-1,true);
                    bulletStraight.SetTurn(string.Empty, 180f);
                    // Skill 1 adds a stun lasting the "stun" skill value; plain and burst throws
                    // apply "Airborne".
                    switch (nextAttack)
                    {
                        case 0:
                            bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(0f), "Airborne");
                            break;
                        case 1:
                            bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(0f), "Stun", 0f, DataBase.Instance.monSkillData["stun"]);
                            break;
                        case 2:
                            bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(0f), "Airborne");
                            break;
                    }
                    bulletStraight.SetCollider(new Vector3(30, 0, 0), new Vector3(-24, 25, 1));
                    bulletStraight.SetEgnoreGate();
                }

                // The count starts at 0 only for a burst, so a burst makes three throws. Other
                // attacks keep a count of 3 or more and stop after one throw.
                fastattack++;
                if (fastattack < 3)
                {
                    nextState = MonState.ATTACK;
                }
                else
                {
                    // The last throw starts the cooldown and clears the choice so the next rest
                    // rolls again.
                    nextState = MonState.BREATH;
                    attackPossible = false;
                    SetAttackPossibleInit();
                    nextAttack = -1;
                    nextAttackComplete = false;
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
    /// Runs the shared base update, then drives rest, walk and idle by state.
    /// </summary>
    private void Update()
    {
        BaseUpdate();

        switch (state)
        {
            case MonState.BREATH:

                if (nextAttack == -1)
                {
                    if (attackPossible)
                    {
                        // The search result is compared with attackrange; a smaller value means a
                        // soldier on this track is close enough to throw at.
                        if (GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, (float)attackrange, track, false) < attackrange)
                        {
                            SelectAttack();
                        }
                        else
                        {
                            // On cooldown the goblin keeps resting; off cooldown with no soldier
                            // in reach it walks on.
                            ChangeState(MonState.WALK, false);
                        }
                    }
                }
                else if (nextAttack == 1)
                {
                    // Both skills wait for the skill ping to end before attacking.
                    if (!bashping)
                    {
                        ChangeState(MonState.ATTACK, false);
                    }
                }
                else if (nextAttack == 2)
                {
                    if (!bashping)
                    {
                        ChangeState(MonState.ATTACK, false);
                    }
                }
                else if (nextAttack == 0)
                {
                    // A plain choice attacks at once with no cooldown check.
                    ChangeState(MonState.ATTACK, false);
                }
                break;


            case MonState.WALK:
                pos = trans.localPosition;
                // Moves left by speed scaled with frame time and the game time scale, and stops at
                // x -350 outside the "infinity" stage.
                pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                if (DataBase.Instance.selectstage != "infinity")
                {
                    if (pos.x < -350)
                    {
                        pos.x = -350;
                    }
                }
                trans.localPosition = pos;

                // The range check runs after each step, and the track scale is updated only while
                // no soldier is in reach.
                if (GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, (float)attackrange, track, false) < attackrange)
                {
                    SelectAttack();
                }
                else
                {
                    SetTrackScale(pos);
                }
                break;


            case MonState.IDLE0:
                if (attackPossible)
                {
                    // Only one throw effect is requested at a time, and only while the cooldown
                    // allows an attack.
                    if (childEffect == null)
                    {
                        childEffect = GameManager.Instance.throwMng.Appear();
                        childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
                        childEffectScript.Init(GetFinalPower(0f), trans.localPosition);
                    }
                }
                if (childEffect != null)
                {
                    // The effect says the throw can go, so the goblin attacks and forgets the
                    // effect.
                    if (childEffectScript.isAttackPossible)
                    {
                        childEffect = null;
                        ChangeState(MonState.ATTACK, false);
                    }

                    // A cancelled effect starts the cooldown and sends the goblin back to rest.
                    if (childEffectScript.isCancle)
                    {
                        childEffect = null;

                        attackPossible = false;
                        SetAttackPossibleInit();

                        ChangeState(MonState.BREATH, false);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Unlike the hammer goblin, a pending choice is left alone here and the spotted-player flag is
    /// not cleared.
    /// </summary>
    void SelectAttack()
    {
        if (!nextAttackComplete)
        {
            rand = UnityEngine.Random.Range(0, 100);
            if (rand < per_stun && !IsBuff(UnitBuffType.NOSKILL))
            {
                nextAttack = 1;
            }
            else if (rand < per_fastattack && !IsBuff(UnitBuffType.NOSKILL))
            {
                // Resetting the counter to 0 is what makes this attack a three-throw burst.
                fastattack = 0;
                nextAttack = 2;
            }
            else
            {
                nextAttack = 0;
            }
            nextAttackComplete = true;
            switch (nextAttack)
            {
                case 0:
                    // A plain throw goes through idle so it waits for the throw effect.
                    ChangeState(MonState.IDLE0, false);
                    break;
                case 1:
                case 2:
                    // Skills start a skill ping of 3 that returns to the rest state, where Update
                    // waits for it to end.
                    SetSkillPing(3, MonState.BREATH);
                    break;
            }
        }
    }
}
