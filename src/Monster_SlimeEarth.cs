/*
 * Runs a slime monster as a frame-stepped state machine over BaseMonster with tk2d sprites.
 * OnceInit fixes resources, sizes and frame counts, and Init prepares each spawn. The
 * AnimationLoop coroutine steps frames, triggers the attack on frame 10, and on reaching the end
 * of an animation applies nextState, which the Change* overrides store together with stateStr and
 * maxnum. Update walks the monster left, settles into breathing when a target appears, and flies
 * the jump arc that SetPositionNow plans from one grid cell to another.
 */
using UnityEngine;
using System.Collections;

public class Monster_SlimeEarth : BaseMonster
{

    float hitMove;
    /// <summary>
    /// Replaced on each SetPositionNow call, so this starting 20 only lasts until a jump is
    /// planned.
    /// </summary>
    float fmaxheight = 20f;
    /// <summary>
    /// Jump endpoints in local coordinates; flight positions are computed from StartPos, and
    /// landing is judged against TargetPos.y.
    /// </summary>
    Vector3 StartPos;
    Vector3 TargetPos;
    /// <summary>
    /// Horizontal speed and launch upward speed, in units per second of scaled time.
    /// </summary>
    float fv_x;
    float fv_y;
    /// <summary>
    /// Gravity of the arc, chosen so upward speed reaches zero exactly at fmaxtime.
    /// </summary>
    float fg;
    /// <summary>
    /// Moment the arc comes back down to the target height; x reaches the target column at the same
    /// moment.
    /// </summary>
    float fendtime;
    /// <summary>
    /// Rise from start to peak, and the target height relative to the start (positive for an upward
    /// jump).
    /// </summary>
    float fheight;
    float fendheight;
    /// <summary>
    /// Time to the peak, also the minimum flight time before a landing counts.
    /// </summary>
    float fmaxtime;
    /// <summary>
    /// Elapsed flight time, reset by SetPositionNow.
    /// </summary>
    float fTime;
    /// <summary>
    /// Endpoint copies offset by halfPos, used only in the arc math.
    /// </summary>
    Vector3 tempTargetPos;
    Vector3 tempStartPos;
    /// <summary>
    /// Quadratic coefficients for fg·t² − 2·fv_y·t + 2·fendheight = 0, the landing-time equation.
    /// </summary>
    float fa;
    float fb;
    float fc;

    //좌표 0,0이 타일의 중앙으로 옮기는 값임. 포물선공식 테스트 하기위해서 필요함.
    Vector3 halfPos = new Vector3(640, -360, 0);

    public Monster_SlimeEarth()
    {

    }

    /// <summary>
    /// Runs once: after base.OnceInit, sets fixed values, binds both sprites to the
    /// "monster_slimeearth" collection, and deactivates the object.
    /// </summary>
    public override void OnceInit()
    {
        base.OnceInit();


        callCheckEnemy = true;
        searchXvalue = 90;

        //공중유닛타입
        airType = "short";
        //기본 종족. 애니메이션, 작은종족 grow등에서 사용함.
        tribeType = UnitTribe.SLIME;
        //몬스터 공격범위
        attackLength = "short";
        //리소스이름
        monNameStr = "slimeearth";
        //리소스 재질변경
        for (int _i = 0; _i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; _i++)
        {
            // Every material in the collection gets the shader before either sprite is given the
            // collection.
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[_i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        //리소스 콜랙션 입력
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        // Both sprites use one collection, so frame names resolve in the same set.
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

       
        //넉백후 다음 상태
        knockNextState = MonState.WALK;

        //이 프레임이 되면 공격모션 실행
        attackCheckFrame = 10;

        //애니메이션 최대 프레임
        walknum = 14;
        // Each count becomes maxnum for its state, and frames 0 to that value are shown, so
        // attacknum 15 gives sixteen attack frames.
        hitnum = 9;
        attacknum = 15;
        breathnum = 14;

        //스프라이트 사이즈
        spriteWidth = 99;
        spriteHeight = 100;

        thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();

        width = 143;
        height = 127;

        deadPos = new Vector3(6, 47, 0);


        // Setup ends with the object inactive; it stays hidden until activated elsewhere.
        this.gameObject.SetActive(false);


    }

    #region INIT

    /// <summary>
    /// Prepares a spawn after the base reset: sets the frame interval, brings back the sprite,
    /// white tint and collider that ChangeDead turned off, and plays the spawn voice clip.
    /// </summary>
    public override void Init()
    {
        base.Init();

        initloopTime = 0.05f;
        initSkillHit = true;

        thisSprite.gameObject.SetActive(true);
        thisSprite.color = Color.white;
        bodyCollider.enabled = true;

        AudioManager.Instance.Play(48, false, "voice", 3);
    }
    #endregion

    #region ANIMATION 'STATE==ANY"
    /// <summary>
    /// Loops for as long as the coroutine runs, one frame per loopTime. Each pass clamps num for
    /// holding states, fires the attack, rolls over at the end of an animation, and draws
    /// stateStr_num, e.g. "hit_5".
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(loopTime);

            num++;

            //공중몬스터일 경우
            if (state == MonState.AIRBORNE)
            {
                // Airborne holds frame 5 while airboneState is 0 and the final hit frame while it
                // is 1. Since maxnum equals hitnum in that state, the loop cannot leave the
                // airborne state for either value.
                if (num >= 5 && airboneState == 0)
                {
                    num = 5;
                }
                if (num >= hitnum && airboneState == 1)
                {
                    num = hitnum;
                }
            }

            //넉백 상태의 경우 처음 다섯프레임까지 반복
            if (state == MonState.KNOCKBACK && num > 5)
            {
                // Knockback, stun, icicle and waterball run the hit frames with maxnum 9; pinning
                // num at 5 means none of them finishes here.
                num = 5;
            }

            //기절 상태인 경우 5프레임까지 반복
            if (state == MonState.STUN && num > 5)
            {
                num = 5;
            }

            //고드름 상태인 경우 5프레임까지 반복
            if (state == MonState.ICICLE && num > 5)
            {
                num = 5;
            }

            //물 상태인 경우 5프레임까지 반복
            if (state == MonState.WATERBALL && num > 5)
            {
                num = 5;
            }

            //일어나는 상태에서 아직 제자리로 돌아오지 않았으면 5프레임까지 반복
            if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
            {
                // Wake waits at frame 5 until moveRootTrans is back at zero.
                num = 5;
            }

            //공격을 1프레임 부터 하지 않고 약1초후에 함. 기존에는 1프레임부터했으나, AI경우 적이 죽어도 계속 공격하는 형식이었음.
            if (state == MonState.ATTACK && num == attackCheckFrame)
            {
                // The attack lands on frame attackCheckFrame, which is 10 for this monster; the
                // queued attack is then cleared.
                AudioManager.Instance.Play(49, false, "voice", 3);
                Attack();
                SetAttackPossibleInit();

                nextAttack = -1;
                nextAttackComplete = false;
            }


            //현재 상태의 애니메이션이 끝나면
            if (num > maxnum)
            {
                // Rolls over after maxnum: with breathnum 14, breath shows frames 1 to 14, then 0,
                // and restarts via nextState BREATH.
                num = 0;
                //공격초기화
                SetAttackPossibleInit();

                // A completed hit picks its own next state from enemy: WALK when there is none,
                // BREATH otherwise. All other states use nextState.
                if (state == MonState.HIT)
                {
                    if (enemy == null)
                    {
                        ChangeState(MonState.WALK);
                    }
                    else
                    {
                        ChangeState(MonState.BREATH);
                    }
                }
                else
                {
                    //이모션에서 다음 모션으로 바로 가기보다는 한프레임의 공백을 주기위해서 이렇게 처리함.
                    ChangeState(nextState);
                }
            }


            thisSprite.SetSprite(stateStr + "_" + num);
            
        }

    }
    #endregion

    #region STATE CHANGE "STATE == ANY"
    //몬스터는 Idle없음.
    public override bool ChangeIdle0()
    {
        // Both idle states are refused for this monster.
        return false;
    }
    public override bool ChangeIdle1()
    {
        return false;
    }

    /// <summary>
    /// Walk loops on itself; the track and flat sprite depth are reset here as well as on landing.
    /// </summary>
    public override bool ChangeWalk()
    {
        ChangeStateInit();

        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WALK;
        // Clears both the queued attack index and its completion flag.
        nextAttack = -1;
        nextAttackComplete = false;


        SetTrack();
        SetSpriteDepth(false);

        return true;
    }



    public override bool ChangeKnockBack()
    {

        // Refused while in AIRBORNE, WAKE, KNOCKBACK, WATERBALL, STUN or ICICLE; hit, attack,
        // airborne, stun, icicle and waterball share this guard.
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        ChangeStateInit();

        // base.ChangeKnockBack runs before this override sets its own animation fields, so the hit
        // frames and WAKE follow-up below take effect.
        base.ChangeKnockBack();

        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WAKE;

        return true;

    }

    /// <summary>
    /// The jump shows walk frames; isSkillHit is cleared here and again by Update on every flight
    /// frame.
    /// </summary>
    public override bool ChangeJump()
    {
        ChangeStateInit();

        stateStr = "walk";
        maxnum = walknum;

        isSkillHit = false;
        tempEgnoreAirborn = true;

        nextState = MonState.JUMP;


        return true;

    }

    public override void HitSound()
    {
        AudioManager.Instance.Play(50, false, "voice", 3);
    }

    /// <summary>
    /// The BREATH follow-up set here is not used, because AnimationLoop decides the next state
    /// after a hit from enemy.
    /// </summary>
    public override bool ChangeHit()
    {

        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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
    /// No guard, so death applies from any state. It turns off the sprite and collider, which Init
    /// turns back on, and counts one kill under "slimeearth" for support and "slime" for main.
    /// </summary>
    public override bool ChangeDead()
    {
        ChangeStateInit();
        base.ChangeDead();

        thisSprite.gameObject.SetActive(false);
        bodyCollider.enabled = false;

        GameManager.Instance.AddSupportHunt("slimeearth", 1);
        GameManager.Instance.AddMainHunt("slime", 1);

        return true;

    }



    /// <summary>
    /// The attack frames start here, while the attack itself fires on frame 10 in AnimationLoop;
    /// breathing follows.
    /// </summary>
    public override bool ChangeAttack()
    {

        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        ChangeStateInit();

        stateStr = "attack";
        maxnum = attacknum;
        nextState = MonState.BREATH;

        return true;

    }

    /// <summary>
    /// Breath repeats until Update's BREATH case moves on.
    /// </summary>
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

        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
        {
            return false;
        }
        ChangeStateInit();

        stateStr = "hit";
        maxnum = hitnum;
        nextState = MonState.WALK;


        // The coroutine is started by its string name, so it must match the AirboneMove method
        // exactly.
        StartCoroutine("AirboneMove");


        return true;

    }

    /// <summary>
    /// Stun, icicle and waterball all show the hit frames and follow with WAKE.
    /// </summary>
    public override bool ChangeStun()
    {

        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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

        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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

        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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
    /// Refuses only re-entering WAKE, so wake can interrupt any state; base.ChangeWake sets the
    /// animation fields.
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
    #endregion

    /// <summary>
    /// BaseUpdate runs every frame before the state switch; only BREATH, WALK and JUMP have cases
    /// here.
    /// </summary>
    void Update()
    {
        BaseUpdate();

        switch (state)
        {
            #region ANY
            #endregion

            #region COOP
            #endregion

            #region PVP
            #endregion


            #region STATE

            case MonState.BREATH:

                // A ready attack is used whenever helloPlayer is set or an enemy is present. With
                // neither, the change to WALK is deferred through nextState until the breath
                // frames end. When no attack is ready and there is no target of either kind, the
                // monster walks immediately.
                if (attackPossible)
                {
                    if (helloPlayer)
                    {
                        ChangeState(MonState.ATTACK);
                    }
                    else if (enemy == null)
                    {
                        nextState = MonState.WALK;
                    }
                    else
                    {

                        ChangeState(MonState.ATTACK);
                    }
                }
                else
                {
                    if (enemy == null && helloPlayer == false)
                    {
                        ChangeState(MonState.WALK);
                    }
                }

                break;
            case MonState.WALK:

                if (enemy == null && helloPlayer == false)
                {
                    pos = trans.localPosition;
                    // Leftward step is speed × deltaTime × gameTimeScale; e.g. speed 50, deltaTime
                    // 0.02 and scale 1.5 move it 1.5 units.
                    pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                    // x is floored at −350 except on the "infinity" stage.
                    if(DataBase.Instance.selectstage != "infinity")
                    {
                        if(pos.x < -350)
                        {
                            pos.x = -350;
                        }
                    }

                    trans.localPosition = pos;
                }
                else
                {
                    ChangeState(MonState.BREATH);
                }

                break;


            case MonState.JUMP:

                // An upward jump starts below the target height, so the clamp below sets y to the
                // target at once. Waiting past fmaxtime keeps that from counting as a landing.
                if (fTime > fmaxtime)
                {
                    // On touchdown, the track, depth and egnore_statebad are reset, and the method
                    // returns before any more motion is applied.
                    if (trans.localPosition.y <= TargetPos.y)
                    {
                        pos = trans.localPosition;
                        SetTrack();
                        SetSpriteDepth(false);
                        egnore_statebad = false;
                        ChangeState(MonState.WALK);
                        return;
                    }
                }

                isSkillHit = false;
                // Position comes from the closed-form arc at time t, not from per-frame steps, so
                // the path is the same at any frame rate.
                fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                pos.x = StartPos.x + fv_x * fTime;
                pos.y = StartPos.y + fv_y * fTime - 0.5f * fg * fTime * fTime;

                // y is clamped to the target height, which the landing check above then detects.
                if (pos.y < TargetPos.y)
                {
                    pos.y = TargetPos.y;
                }


                trans.localPosition = pos;
                SetSpriteDepth(true);
                break;


            #endregion


        }

    }

    /// <summary>
    /// Sets the start cell, with x = 640 − 55·column and y from monTrackY[row], then plans the arc
    /// to the target cell and switches to JUMP; both row values index monTrackY.
    /// </summary>
    public override void SetPositionNow(int _row, int _col, int _targetrow, int _targetcol)
    {

        pos = Vector3.zero;
        pos.x = (640 - _col * 55);
        pos.y = GameManager.Instance.monTrackY[_row];

        row = _row;
        SetTrack(row);
        trans.localPosition = pos;

        SetSpriteDepth(false);
        // Set for the flight and cleared by Update on landing.
        egnore_statebad = true;


        SetTrackScale(pos);

        //여기위로 기존의 세팅처리

     


        TargetPos = new Vector3((640 - _targetcol * 55), GameManager.Instance.monTrackY[_targetrow], 0);
        // Taken from the transform just positioned, so it is the start cell.
        StartPos = trans.localPosition;



        //포물선공식 시작
        tempTargetPos = TargetPos + halfPos;
        // The same offset is added to both points, so the differences used below do not change.
        tempStartPos = StartPos + halfPos;

        // Peak time is fixed at 0.3 seconds of scaled time for every jump.
        fmaxtime = 0.3f;
        fTime = 0;


        // Peak height is 200 above the higher endpoint, so fheight − fendheight is at least 200.
        if (tempStartPos.y > tempTargetPos.y)
        {
            fmaxheight = tempStartPos.y + 200;
        }
        else
        {
            fmaxheight = tempTargetPos.y + 200;
        }

        // Upward example: start y 0 and target y 100 give fheight 300 and fendheight 100; fg =
        // 600/0.09 ≈ 6667 and fv_y = 2000.
        fendheight = tempTargetPos.y - tempStartPos.y;
        //끝지점 높이

        fheight = fmaxheight - tempStartPos.y;
        //최고 높이

        fg = 2 * fheight / (fmaxtime * fmaxtime);
        //중력값

        fv_y = Mathf.Sqrt(2 * fg * fheight);
        //y초기 v값

        fa = fg;
        fb = -2 * fv_y;
        fc = 2 * fendheight;

        // The discriminant is 8·fg·(fheight − fendheight) > 0, and "+" selects the descending
        // crossing. Example: (4000 + 3266)/13333 ≈ 0.545 s. The x speed then divides the column
        // distance by this time: column 5 to 3 (365 to 475) gives about +202 per second.
        fendtime = (-fb + Mathf.Sqrt(fb * fb - 4 * fa * fc)) / (2 * fa);
        //2차방정식에 의한 끝지점 도달시간.v

        fv_x = -(tempStartPos.x - tempTargetPos.x) / fendtime;
        //x도달 v값


        ChangeState(MonState.JUMP);

    }

    /// <summary>
    /// Moves straight to the cell given by GetSetPos and applies track scale unconditionally.
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {
        pos = GetSetPos(_row, _col);

        row = _row;
        SetTrack(row);
        trans.localPosition = pos;

        SetSpriteDepth(false);

            SetTrackScale(pos);
    }


    /// <summary>
    /// Sets nextAttack to 0, then attacks if allowed and breathes otherwise.
    /// </summary>
    protected override void CheckAttack()
    {
        nextAttack = 0;

        if (attackPossible)
        {
            ChangeState(MonState.ATTACK);
        }
        else
        {
            ChangeState(MonState.BREATH);
        }

    }

}
