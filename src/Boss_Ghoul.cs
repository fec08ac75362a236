/*
 * Drives a boss monster that drops onto the field, walks between tracks, and runs randomly chosen
 * attack sequences until a groggy gauge fills and it is held. Unity's Update and a frame-counting
 * AnimationLoop coroutine share state through the Change* overrides. Those overrides set the clip
 * name, frame count and nextState; AnimationLoop advances frames, fires bullets on key frames and
 * calls ChangeState(nextState) when a clip ends; Update polls BREATH and WALK to pick the next
 * walk or attack. Walks are TweenPosition moves whose finish callback, PlayNextPattern, returns
 * the boss to BREATH. Attacks come from the skillSetList sequences walked by SelectAttack, plus
 * summon and rain skills rolled in Hit, and Invoke timers end the timed skills and the hold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Boss_Ghoul : BaseMonster
{
    /// <summary>
    /// Stays false while SHOW lowers the sprite root from its raised start; Update sets it true
    /// once the drop lands, which ends the drop logic.
    /// </summary>
    private bool isAround = false;
    private int targetRow;
    private int targetCol;

    /// <summary>
    /// Groggy gauge: a ping hit, or a hit or stun taken while bashping is set, adds 20. Five of
    /// them reach weakMax (100), and then BREATH or WALK switches to HOLD, which empties the gauge
    /// again.
    /// </summary>
    private float weakHP;
    private float weakMax;
    private Vector3 SearchAttackPos;

    /// <summary>
    /// Horizontal jump speed in local units per second; ChangeJump resets it to 800 and lowers it
    /// when a jump would otherwise take under 0.5 s.
    /// </summary>
    private float jumpSpeed = 800.0f;

    //jump
    private bool jumpMove = false;
    /// <summary>
    /// jumpAni means the take-off frames are playing; AnimationLoop clears it and sets jumpMove at
    /// frame 5, and Update moves the boss along the arc only while jumpMove is set.
    /// </summary>
    private bool jumpAni = false;

    //기타
    private Vector3 tempPos;
    /// <summary>
    /// Handle for the most recently fired bomb bullet; each bomb attack overwrites it.
    /// </summary>
    private Bullet_Bomb bulletBomb;
    private TweenPosition tweenPos;
    /// <summary>
    /// Destination of the current walk tween; SetTweenPos clamps its x before tweening.
    /// </summary>
    private Vector3 dirPos;
    private Vector3 walkPos;
    private int holdnum;
    /// <summary>
    /// Walk type chosen last time; SelectWalkType rejects it, so the same walk never comes twice in
    /// a row.
    /// </summary>
    private int beforeWalk = -1;

    /// <summary>
    /// Frame counts of the shield, jump, call and dead clips, used as maxnum so each clip ends
    /// after that frame.
    /// </summary>
    private int shieldnum;
    private int jumpnum;
    private int callnum;
    private int deadnum;

    //movetype
    const int BACKWARD = 0;
    /// <summary>
    /// Walk types match the cases in SelectWalkType: 0 walks back 220 units toward the gate x, 1
    /// walks forward to x -350, and 2 and 3 change track. MAXWALK is the exclusive upper bound of
    /// the random pick.
    /// </summary>
    const int FORWARD = 1;

    const int TRACKMOVE_UP = 2;
    const int TRACKMOVE_DOWN = 3;

    const int MAXWALK = 4;

    //spawnType
    const int SHOT = 0;
    const int FASTATTACK = 1;
    const int DINGDING = 2;
    const int CHARMDEFENCE = 3;
    const int ICEMAGICIAN = 4;
    const int CALLCHARM = 5;
    const int CALLGHOUL = 6;

    /// <summary>
    /// Cooldown flags for the summon and rain rolls in Hit; each is cleared when its skill is
    /// rolled and set again by Invoke after 3 s and 10 s.
    /// </summary>
    private bool skillcool_callghoul;
    private bool skillcool_callcharm;

    /// <summary>
    /// Attack sequences, one int array each, whose entries are nextAttack codes: 0 single shot, 1
    /// rapid shot, 2 comet, 3 shield (SKILL1), 4 ice magic. Codes 5 (rain) and 6 (summon) are not
    /// in this list; Hit rolls them.
    /// </summary>
    List<int[]> skillSetList = new List<int[]>();

    /// <summary>
    /// Index into skillSetList of the sequence being played, or -1 when none; skillingCount is the
    /// position within it.
    /// </summary>
    public int nowSkillSet = -1;
    /// <summary>
    /// Set on the attack check frame when helloPlayer is true; at the end of that clip
    /// AnimationLoop calls InitAttack(true) to move the boss off.
    /// </summary>
    private bool initattack = false;

    private int rand3;

    /// <summary>
    /// True while the ice magic runs; AnimationLoop rewinds the SKILL0 clip while it is set.
    /// </summary>
    private bool isIceMagician;
    private int iceMagicianCount;
    private Bullet_Bomb buneiceBomb;

    /// <summary>
    /// Keeps CharmRainAni spawning and the SKILL0 clip looping frames 1 to 7; StopCharmRain clears
    /// it after three damage ticks.
    /// </summary>
    private bool isCharmRain;
    private int randY;
    private int randX;
    private int charmraincount;

    private string scrollAttackType;
    private int rand2;
    private Vector3 searchAttackPos;
    /// <summary>
    /// Shots fired in the current rapid attack; ChangeAttack zeroes it when nextAttack is 1, and
    /// while it is below 3 the attack clip is requested again.
    /// </summary>
    private int fastCount;
    private Bullet_Straight bulletStraight;
    private Bullet_Meteo bulletMeteo;
    private Bullet_Bomb bomb_shield_shadow;
    private Vector3 attackPos;

    /// <summary>
    /// While set, the SKILL0 clip loops frames 1 to 7 and two minions are summoned every 2 s; the
    /// next Hit clears it.
    /// </summary>
    private bool isCallGhoul;
    /// <summary>
    /// While set, Hit ignores all damage and the shield clip loops frames 11 to 13;
    /// FinishCharmDefence clears it 5 s after ChangeSkill1.
    /// </summary>
    private bool isCharmDefence;

    /// <summary>
    /// Jump arc state built by ChangeJump and stepped in Update: elapsed time, time to apex,
    /// gravity, apex height, vertical launch speed, and the clamped start and end positions.
    /// </summary>
    private float evade_fTime;
    private float evade_fmaxtime;
    private float evade_fg;
    private float evade_fheight;
    private float evade_fv_y;
    private float evade_fv_x;
    private float evade_fmaxheight;
    private Vector3 evade_startPos;
    private Vector3 evade_targetPos;
    private float angle;
    private int randJumpTrack;

    /// <summary>
    /// Seconds spent in SKILL0, scaled by gameTimeScale; the summon case spawns a pair once it
    /// reaches 2 and then resets it.
    /// </summary>
    private float recallTime;
    private float rainTime;
    private float shieldTime;

    /// <summary>
    /// Gates CheckAttack: while false the boss keeps walking and cannot start an attack. A forward
    /// walk sets it at once; the other walks set it only when their tween finishes.
    /// </summary>
    private bool findOK;
    /// <summary>
    /// Current walk type from the constants above, or -1 when none is chosen; at the end of a clip
    /// AnimationLoop picks a new one for WALK only while it is -1.
    /// </summary>
    private int walktype;
    private int skillingCount;
    /// <summary>
    /// HP captured before base.Hit, so the difference afterwards is the damage this hit dealt.
    /// </summary>
    private float nowHP;

    /// <summary>
    /// One-time setup when pooled: fixes tribe, ranges, animation frame counts, sprite collection
    /// and the attack sequences, registers this as the game's boss, and leaves the object inactive
    /// until spawned.
    /// </summary>
    public override void OnceInit()
    {
        base.OnceInit();

        callCheckEnemy = true;
        
        searchXvalue = 250.0f;

        //공중유닛인식 'long'롱 'short'숏 'only_short'숏만 'only_long'롱만
        airType = "short";

        //드랍아이템 등 - 속성
        tribeType = UnitTribe.GHOUL;

        initloopTime = 0.05f;

        initSkillHit = false;

        attackLength = "long";

        skillcool_callghoul = true;
        skillcool_callcharm = true;

        //몬스터 캐릭 이름 세팅
        monNameStr = "bossghoul";

        #region 스프라이트 쉐이더 & 컬렉션 바꿔치기.

        // Switches every material of this monster's shared sprite collection to the tk2d
        // BlendVertexColor shader, so the change reaches each sprite that uses that collection.
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
        {
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }

        //몬스터 스프라이트 컬렉션 최초 세팅.
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

        #endregion

        knockNextState = MonState.BREATH;

        
        // The first entry is a one-element array left at 0, which is a single plain shot.
        skillSetList.Add(new int[1]);//평타
        skillSetList.Add(new int[] { 1 });//속사
        skillSetList.Add(new int[] { 3 });//원형
        skillSetList.Add(new int[] { 4 });//얼음
        skillSetList.Add(new int[] { 1, 3 });//속사,원형
        skillSetList.Add(new int[] { 4, 2, 1, 3 });//얼음,혜성,속사,원형
        skillSetList.Add(new int[] { 3, 2, 4 });//원형.혜성.얼음
        skillSetList.Add(new int[] { 0, 1, 3 });//평타,속사,원형

        //공격체크프레임
        attackCheckFrame = 8;

        //애니메이션 프레임숫자
        walknum = 15;
        attacknum = 13;
        idlenum = 19;
        breathnum = 15;
        callnum = 13;
        holdnum = 7;
        shieldnum = 20;
        jumpnum = 10;
        deadnum = 19;

        //스프라이트 기본 픽셀 간격
        spriteWidth = 130;
        spriteHeight = 221;

        //타깃팅 숫자들
        bashPos = new Vector3(-3, 61, 0);
        width = 293;
        height = 262;

        //죽을때 위치 값
        deadHeight = 134;
        deadPos = new Vector3(-5, 98, 0);

        //전역변수에 할당
        GameManager.Instance.bossMonster = this;

        tweenPos = GetComponent<TweenPosition>();

        //풀에서 끌어다 등록했을때 게임오브젝트를 true로 해주기 때문에 정리차원에서 false로 한번 해준다.
        hpback.gameObject.SetActive(false);
        hpguage.gameObject.SetActive(false);
        gameObject.SetActive(false);
            
    }

    /// <summary>
    /// Per-spawn setup: immune to every listed status except stun, marked as boss, groggy gauge
    /// emptied, and state set to SHOW so Update drops it in while touch input stays blocked.
    /// </summary>
    public override void Init()
    {
        base.Init();

        egnore_airborn = true;
        egnore_bloodloss = true;
        egnore_burn = true;
        egnore_freeze = true;
        egnore_icicle = true;
        egnore_knockback = true;
        egnore_poison = true;
        egnore_shork = true;
        egnore_stun = false;
        egnore_waterball = true;
        

        //보스다 왜냐 죽이는 방식이 다르니까.
        IamBoss = true;
        GameManager.Instance.isboss = gameObject;

        isHitDead = false;

        //그로기미터
        weakHP = 0;
        weakMax = 100;

        state = MonState.SHOW;

        initattack = false;
        walktype = -1;
        nextAttack = -1;
        nextAttackComplete = false;
        skillingCount = 0;
        nowSkillSet = -1;

        GameManager.Instance.enemyhpGuage.gameObject.SetActive(true);
        // Shows the boss HP bar and a groggy bar starting at 0 of 100.
        GameManager.Instance.enemyhpGuage.Init((int)maxhp, 5, this);
        GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);

        beforespeed = speed;

        loopTime = 0.05f;
        stateStr = "breath";
        num = 0;
        maxnum = breathnum;

        //다른몬스터 잡히면 터치 안되게 수호자때문에 추가
        GameManager.Instance.dontTouch = true;

        // GateProtected reschedules itself, so the call repeats every 10 s.
        Invoke("GateProtected", 10.0f);
    }

    private void GateProtected()
    {
        GameManager.Instance.GateProtected();

        Invoke("GateProtected", 10.0f);
    }

    /// <summary>
    /// Spins the groggy effect 200 degrees and changes its scale by 0.01 every 0.02 s. The scale
    /// change reverses below 0.9 or above 1.1, so the effect pulses between about 0.9 and 1.1 until
    /// FinishHold stops it.
    /// </summary>
    IEnumerator GrogyAni()
    {
        waterballeffect.gameObject.SetActive(true);
        waterballeffect.SetSprite("grogy");
        waterballeffect.transform.localPosition = new Vector3(-22, 71, 0);
        float grogyspeed = -0.01f;

        while (true)
        {
            Vector3 grogyAnble = waterballeffect.transform.localEulerAngles;
            grogyAnble.z += 200.0f;
            waterballeffect.transform.localEulerAngles = grogyAnble;

            Vector3 grogyScale = waterballeffect.transform.localScale;
            grogyScale.x += grogyspeed;
            grogyScale.y += grogyspeed;

            if (grogyScale.x < 0.9f && grogyspeed < 0)
            {
                grogyspeed *= -1;
            }
            if (grogyScale.x > 1.1f && grogyspeed > 0)
            {
                grogyspeed *= -1;
            }

            waterballeffect.transform.localScale = grogyScale;

            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Places the boss on the spawn grid. Column c gives x = 640 - 55c (column 4 gives 420), and
    /// row r gives y from monTrackY and track r / 3, so rows 0 to 11 map to tracks 0 to 3 (row 7 is
    /// track 2).
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {
        pos = Vector3.zero;
        pos.x = 640 - 55 * _col;
        pos.y = GameManager.Instance.monTrackY[_row];

        // Raises the sprite root 900 units so SHOW can drop it to ground level at zero.
        moveRootTrans.localPosition = Vector3.up * 900.0f;

        row = _row;
        targetRow = _row;
        targetCol = _col;

        track = _row / 3;


        trans.localPosition = pos;

        SetSpriteDepth(false);

        // Resets the position tween to a zero-length move onto pos, so both its from and to hold
        // the spawn point.
        tweenPos.ResetToBeginning();
        tweenPos.from = pos;
        tweenPos.to = pos;
        tweenPos.duration = 0.0f;
        tweenPos.PlayForward();


        SetTrackScale(pos);
    }

    /// <summary>
    /// Advances one frame every loopTime seconds. Per-state checks then hold a clip on a frame,
    /// loop part of it, or fire attacks on key frames. Once num passes maxnum it restarts at 0,
    /// SetAttackPossibleInit runs, and ChangeState(nextState) follows. The sprite and bash sprite
    /// are then set to stateStr_num, for example "walk_3".
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(loopTime);
            num++;

            // On death the last frame is held.
            if (state == MonState.DEAD)
            {
                if (num > maxnum)
                {
                    num = maxnum;
                }
            }

            if (state == MonState.AIRBORNE)
            {
                // Airborne holds frame 5 while airboneState is 0 and the last hit frame once it is
                // 1.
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

            // The shield clip loops frames 11 to 13 until FinishCharmDefence clears
            // isCharmDefence, so it cannot reach maxnum during the shield.
            if (state == MonState.SKILL1)
            {
                if (isCharmDefence)
                {
                    if (num > 13)
                    {
                        num = 11;
                    }
                }
            }

            if (state == MonState.SKILL0)
            {
                if (isCallGhoul)
                {
                    if (num > 7)
                    {
                        num = 1;
                    }
                }

                if (isCharmRain)
                {
                    if(num > 7)
                    {
                        num = 1;
                    }
                }
            }

            // Frame 5 is take-off: setting jumpMove starts the arc in Update, and the clip then
            // holds at frame 5 until landing sets jumpAni again.
            if (state == MonState.JUMP)
            {
                if (jumpAni)
                {
                    if (!jumpMove)
                    {
                        if (num == 5)
                        {
                            jumpAni = false;
                            jumpMove = true;
                        }
                    }
                }
                else
                {
                    if (num > 5)
                    {
                        num = 5;
                    }
                }
            }

            // While waking, frame 5 is held until the sprite root is back at ground level.
            if (state == MonState.WAKE)
            {
                if (num > 5)
                {
                    if (moveRootTrans.localPosition != Vector3.zero)
                    {
                        num = 5;
                    }
                }
            }

            if (state == MonState.ATTACK)
            {
                // Attack check frame (8): fires the shot for the current nextAttack.
                if (num == attackCheckFrame)
                {

                    // Touching the player on this frame schedules a move away at the end of the
                    // clip.
                    if (helloPlayer)
                    {
                        initattack = true;
                    }

                    switch (nextAttack)
                    {
                        //일반평타
                        case 0:
                        // The default also covers nextAttack -1, so an attack entered without a
                        // chosen code still fires a plain shot.
                        default:
                            {
                                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                                if (bulletNum != -1)
                                {
                                    // Muzzle offset from the boss origin; the bullet aims 50 units
                                    // to the left, down the track.
                                    attackPos = trans.localPosition + new Vector3(-115, 74, 0);
                                    bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                                    bulletStraight.Init(elemental
                        , attackType
                        , this,
                            attackPos,
                            attackPos + Vector3.left * 50.0f, //start to target
                            GameManager.Instance.GetAtlas("common_effect")
                            ,
                            "charm_"
                            , 5,
                            0.05f,
                            false,
                            false,
                            true
                            );

                                    bulletStraight.SetBoom(
                                        GameManager.Instance.GetAtlas("common_effect")
                                        , "whitepong_"
                                        , 8
                                        , 0.05f
                                        , -1
                                        , true
                                        );

                                    bulletStraight.SetBoomPos(new Vector3(27, 12, 0));
                                    bulletStraight.SetScale(0.5f);
                                    bulletStraight.SetColor("boom", new Color(175.0f / 255.0f, 175.0f / 255.0f, 40.0f / 255.0f));

                                    bulletStraight.SetTargetInfo(bulletNum
                                                                 , "Monster"
                                                                 , "NotMonster"
                                                                 , false
                                                                 , GetFinalPower(0f)
                                                                 , ""
                                                                 , 0, 0);


                                    bulletStraight.SetTargetTrack(track);

                                    bulletStraight.SetRotate("sprite", Vector3.forward * 180.0f);

                                    bulletStraight.SetCollider(Vector3.zero, new Vector3(90, 40, 1));
                                }

                                nextState = MonState.BREATH;
                                nextAttack = -1;
                                nextAttackComplete = false;
                            }
                            break;

                        //속사
                        case 1:
                            {

                                // Same bullet as the plain shot except that it counts shots and
                                // passes -0.2 to GetFinalPower.
                                fastCount++;

                                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                                if (bulletNum != -1)
                                {
                                    attackPos = trans.localPosition + new Vector3(-115, 74, 0);
                                    bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                                    bulletStraight.Init(elemental
                        , attackType
                        , this,
                            attackPos,
                            attackPos + Vector3.left * 50.0f, //start to target
                            GameManager.Instance.GetAtlas("common_effect")
                            ,
                            "charm_"
                            , 5,
                            0.05f,
                            false,
                            false,
                            true
                            );

                                    bulletStraight.SetBoom(
                                        GameManager.Instance.GetAtlas("common_effect")
                                        , "whitepong_"
                                        , 8
                                        , 0.05f
                                        , -1
                                        , true
                                        );

                                    bulletStraight.SetBoomPos(new Vector3(27, 12, 0));
                                    bulletStraight.SetScale(0.5f);
                                    bulletStraight.SetColor("boom", new Color(175.0f / 255.0f, 175.0f / 255.0f, 40.0f / 255.0f));

                                    bulletStraight.SetTargetInfo(bulletNum
                                                                 , "Monster"
                                                                 , "NotMonster"
                                                                 , false
                                                                 , GetFinalPower(-0.2f)
                                                                 , ""
                                                                 , 0, 0);


                                    bulletStraight.SetTargetTrack(track);

                                    bulletStraight.SetRotate("sprite", Vector3.forward * 180.0f);

                                    bulletStraight.SetCollider(Vector3.zero, new Vector3(90, 40, 1));
                                }

                                // Below three shots the attack clip is requested again; the third
                                // shot ends the attack and returns to BREATH.
                                if(fastCount < 3)
                                {
                                    nextState = MonState.ATTACK;
                                }
                                else
                                {
                                    nextState = MonState.BREATH;
                                    nextAttack = -1;
                                    nextAttackComplete = false;
                                }
                            }
                            break;
                    }
                }
            }

            if (state == MonState.SKILL0)
            {

                switch(nextAttack)
                {
                    //혜성
                    case 2:
                        {
                            // The comet drops at frame 6 of the call clip, 153 units in front,
                            // with a 180 by 90 collider that applies Stun.
                            if (num == 6)
                            {
                                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                                if (bulletNum != -1)
                                {
                                    SetTrack();
                                    bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                                    bulletBomb.Init(elemental
                    , attackType, this
                    , trans.localPosition + Vector3.left * 153
                    , Vector3.zero
                    , GameManager.Instance.GetAtlas("gameobject")
                    , "alpha"
                    , 2, 0.0f
                    , true, false, false);
                                    bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0f), "Stun", 0.0f, 3.0f);
                                    bulletBomb.SetOpenCollider();
                                    bulletBomb.SetTargetTrack(track);

                                    bulletBomb.SetCollider(new Vector3(0, 0, 0), new Vector3(180, 90, 1));
                                }

                                nextAttack = -1;
                                nextAttackComplete = false;
                                nextState = MonState.BREATH;
                            }
                        }
                        break;

                    case 4:
                        {
                            // Ice magic starts at frame 8. While it runs the clip is rewound to 0,
                            // so frames 0 to 8 keep replaying until StopIceMagician clears the
                            // flag.
                            if (num == 8)
                            {
                                if (isIceMagician == false)
                                {
                                    IceMagicianAni();
                                }

                                if (isIceMagician)
                                {
                                    num = 0;
                                }
                            }
                        }
                        break;

                    case 6:
                        {
                            // Summons two minions every 2 s of SKILL0. Each gets lane 0 to 3, row
                            // lane*3+1, and black or red at even odds, and spawns 82.5 units in
                            // front of the boss.
                            if (isCallGhoul)
                            {
                                if (recallTime >= 2)
                                {
                                    //분신으로 소환.

                                    //rand = 랩 0~3
                                    rand = Random.Range(0, 4);
                                    rand3 = Random.Range(0, 2);
                                    MonsterManager.Instance.CreateMonster(rand3 == 0 ? "monster_ghoulsmallblack" : "monster_ghoulsmallred", new Vector3(trans.localPosition.x - 82.5f, GameManager.Instance.solidierTrackY[rand], 0.0f), rand * 3 + 1, false, MonsterManager.Instance.levelInfo[rand3 == 0 ? DataBase.Instance.monNumber["monster_ghoulsmallblack"] : DataBase.Instance.monNumber["monster_ghoulsmallred"]]);

                                    //rand = 랩 0~3
                                    rand = Random.Range(0, 4);
                                    rand3 = Random.Range(0, 2);
                                    MonsterManager.Instance.CreateMonster(rand3 == 0 ? "monster_ghoulsmallblack" : "monster_ghoulsmallred", new Vector3(trans.localPosition.x - 82.5f, GameManager.Instance.solidierTrackY[rand], 0.0f), rand * 3 + 1, false, MonsterManager.Instance.levelInfo[rand3 == 0 ? DataBase.Instance.monNumber["monster_ghoulsmallblack"] : DataBase.Instance.monNumber["monster_ghoulsmallred"]]);

                                    recallTime = 0;
                                }
                            }
                        }
                        break;
                }
            }

            // End of clip. InitAttack runs before the walk check, so the walk type it sets for its
            // move is kept rather than replaced.
            if (num > maxnum)
            {
                num = 0;

                SetAttackPossibleInit();
                if(initattack)
                {
                    InitAttack(true, -1);
                }
                

                if (nextState == MonState.WALK)
                {
                    if(walktype == -1)
                    {
                        SelectWalkType(); 
                    }
                }

                ChangeState(nextState);
                    
            }

            thisSprite.SetSprite(stateStr + "_" + num);
            
            if (bashSpriteLife)
            {
                bashSprite.SetSprite(stateStr + "_" + num);
            }
        }
    }

    /// <summary>
    /// 아이스 메지션 시작
    /// </summary>
    void IceMagicianAni()
    {
        // Starts the ice magic: the first damage tick is due in 0.5 s, and a looping water-burst
        // effect is placed in front of the boss.
        isIceMagician = true;
        iceMagicianCount = 0;
        Invoke("IceMagician_Damage", 0.5f);
        buneiceBomb = null;

        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
        if (bulletNum != -1)
        {
            SetTrack();
            buneiceBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
            buneiceBomb.Init(elemental, attackType, this
                , trans.localPosition + Vector3.left * 153
                , Vector3.zero
                , GameManager.Instance.GetAtlas("common_effect")
                  , "burnbullet_water_"
                , 18, 0.02f,
               true, false, false);
            // The effect bullet has zero power and a zero-size collider, so it is only visual; the
            // damage comes from IceMagician_Damage.
            buneiceBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, 0, "", 0.0f, 0.0f);
            buneiceBomb.SetCloseCollider();
            buneiceBomb.SetLooping(3, 10);
            buneiceBomb.SetSpritePos(new Vector3(-376, 110, 0));
            buneiceBomb.SetTurn("", 180);
            buneiceBomb.SetTargetTrack(track);
            buneiceBomb.SetEgnoreGate();


            buneiceBomb.SetCollider(Vector3.zero, Vector3.zero);
        }


    }

    /// <summary>
    /// 아이스 메지션 데미지
    /// </summary>
    void IceMagician_Damage()
    {
        
        // Calls with count 0 to 5 each fire a half-power bomb with CreateIceEarth over a 490 by
        // 150 area and schedule the next call 0.5 s later, and the seventh call stops the skill.
        // With the first call 0.5 s after the start, hits land from 0.5 s to 3.0 s and the skill
        // ends at 3.5 s.
        if (iceMagicianCount < 6)
        {
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
            if (bulletNum != -1)
            {
                SetTrack();
                bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                bulletBomb.Init(elemental, attackType, this
                    , trans.localPosition + Vector3.left * 153
                    , Vector3.zero
                    , GameManager.Instance.GetAtlas("gameobject")
                    , "alpha"
                    , 0, 0.0f
                    , true, false, false);
                bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0f) * 0.5f, "CreateIceEarth", 0.0f, 3.0f);
                bulletBomb.SetOpenCollider();
                bulletBomb.SetTargetTrack(track);
                bulletBomb.SetEgnoreGate();

                bulletBomb.SetCollider(new Vector3(-150, 0, 0), new Vector3(490, 150, 1));
            }

            
            Invoke("IceMagician_Damage", 0.5f);
        }
        else
        {
            StopIceMagician();
        }
        iceMagicianCount++;
    }

    /// <summary>
    /// 아이스 메지션 중지.
    /// </summary>
    void StopIceMagician()
    {
        // buneiceBomb is cleared by each IceMagicianAni and set only when a pooled bullet was
        // free.
        if (buneiceBomb != null)
        {
            buneiceBomb.SetCloseLooping();
        }
        // Clearing nextAttack returns BREATH to the next entry of the sequence.
        isIceMagician = false;
        nextAttack = -1;
        nextAttackComplete = false;
        nextState = MonState.BREATH;
    }

    /// <summary>
    /// 참매력 레인 강제 종료
    /// </summary>
    void StopCharmRain()
    {
        // Ends the rain and drops the whole sequence through SetClearAttack, so SelectAttack draws
        // a new one.
        isCharmRain = false;
        SetClearAttack();
        nextState = MonState.BREATH;
    }

    /// <summary>
    /// Every 0.2 s while isCharmRain holds, drops a zero-power charm meteor on a random grid cell
    /// (row 0 to 11, column 0 to 17, x = 640 - 55 × column) and shakes the screen. The damage comes
    /// from CharmRain_Damage, which is first due 1 s after the start.
    /// </summary>
    IEnumerator CharmRainAni()
    {
        
        charmraincount = 0;
        Invoke("CharmRain_Damage", 1.0f);
        isCharmRain = true;
        while (isCharmRain)
        {
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("meteo");
            if (bulletNum != -1)
            {
                
                randY = Random.Range(0, 12);
                randX = Random.Range(0, 18);
                pos = new Vector3(640 - randX * 55, GameManager.Instance.monTrackY[randY], 0);
                bulletMeteo = GameManager.Instance.bulletMng.GetBulletMeteo(bulletNum);
                bulletMeteo.Init(
                    typeElemental.FIRE
                    , "m"
                    , null
                    , pos
                    , Vector3.zero
                    , GameManager.Instance.GetAtlas("common_effect")
                    , "charmrain"
                    , -1, 0.0f
                    , false, false, false
                    );
                bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0.0f, 0, false );

                bulletMeteo.SetScale(0.5f);
                
                bulletMeteo.SetMeteo("charm", 0);
                bulletMeteo.SetRotate("sprite", Vector3.forward * -90.0f);
                
                bulletMeteo.SetBoomPos(Vector3.up * 35.0f);
                bulletMeteo.SetCloseCollider();

                bulletMeteo.SetTargetInfo(bulletNum, "Monster", "NotSolidierShadow", true, 0.0f, "", 0, 0.0f);

                bulletMeteo.SetEgnoreGate();

                GameManager.Instance.Shake_Game.SetOption(10.0f, 1500.0f);
                GameManager.Instance.Shake_Game.StartLTopRBottomShake(0.3f);
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Hits each alive soldier once with fire damage from GetFinalPower(0.1), once per second; the
    /// third tick ends the rain about 3 s after it started.
    /// </summary>
    void CharmRain_Damage()
    {
        // Copies the alive list into an array first, so soldiers removed from the list during Hit
        // do not disturb the loop.
        BaseUnit[] solidiers = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
        GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(solidiers);
        for (int i = 0; i < solidiers.Length; i++)
        {
            solidiers[i].Hit(typeElemental.FIRE, GetFinalPower(0.1f), "Monster", "long", "m", this, 0f, false, false, true);
        }

        charmraincount++;
        if(charmraincount >= 3)
        {
            StopCharmRain();
        }
        else
        {
            Invoke("CharmRain_Damage", 1.0f);
        }
    }

    /// <summary>
    /// Ends the current attack and starts a walk. After touching a character it moves to x = 640 -
    /// 55 × rand, with rand 2 to 5 (rand 3 gives 475), on soldier track rand2 (0 to 3) as a
    /// track-move walk. Otherwise SelectWalkType picks a walk other than egnorewalk. The enemy and
    /// helloPlayer are cleared either way.
    /// </summary>
    void InitAttack(bool hitchar, int egnorewalk)
    {

        rand = Random.Range(2, 6);
        rand2 = Random.Range(0, 4);

        initattack = false;

        SetClearAttack();

        if (hitchar)
        {
            dirPos = new Vector3(640 - rand * 55, GameManager.Instance.solidierTrackY[rand2], 0);
            walktype = TRACKMOVE_UP;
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
    /// Plays the shield clip once, then BREATH.
    /// </summary>
    public override bool ChangeIdle0()
    {
        ChangeStateInit();
        stateStr = "shield";
        maxnum = shieldnum;
        nextState = MonState.BREATH;
        return true;
    }

    /// <summary>
    /// Plays the call clip and repeats it, since nextState stays IDLE1; a landed jump enters this
    /// state.
    /// </summary>
    public override bool ChangeIdle1()
    {
        ChangeStateInit();
        stateStr = "call";
        maxnum = callnum;
        nextState = MonState.IDLE1;
        return true;
    }

    /// <summary>
    /// Walk clip with a tween at three times speed; SetTweenPos(true) divides the distance by speed
    /// * 3.
    /// </summary>
    public override bool ChangeRun()
    {
        ChangeStateInit();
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
    /// Starts the walk tween toward dirPos, which SelectWalkType or InitAttack set beforehand.
    /// </summary>
    public override bool ChangeWalk()
    {
        ChangeStateInit();
        stateStr = "walk";
        maxnum = walknum;
        nextState = MonState.WALK;

        SetTweenPos();

        nextAttack = -1;
        nextAttackComplete = false;

        SetTrack();
        SetSpriteDepth(false);
        return true;
    }

    /// <summary>
    /// Clamps dirPos.x to -350 .. gateXpos[track] - 60, faces the sprite toward the target, and
    /// tweens there in distance / speed seconds, at least 0.5 s. For example, 110 units at speed
    /// 100 takes 1.1 s, and 30 units takes 0.5 s. The tween calls PlayNextPattern when it finishes.
    /// </summary>
    void SetTweenPos(bool isRun = false)
    {
        

        if (dirPos.x < -350.0f)
        {
            dirPos.x = -350.0f;
        }
        else
        {
            if (dirPos.x > GameManager.Instance.gateXpos[track] - 60.0f)
            {
                dirPos.x = GameManager.Instance.gateXpos[track] - 60.0f;
            }
        }

        //방향전환
        moveRot.ResetToBeginning();
        moveRot.from = Vector3.zero;

        // Moving toward higher x turns the sprite 180 degrees about y; otherwise it keeps the
        // default facing.
        if (trans.localPosition.x < dirPos.x)
        {
            moveRot.to = new Vector3(0, -180, 0);
        }
        else
        {
            moveRot.to = Vector3.zero;
        }

        moveRot.duration = 0.0f;
        moveRot.PlayForward();

        //거리
        tempf = Vector3.Distance(trans.localPosition, dirPos);
        //시간 = 거리 / 속도

        if (isRun)
        {
            tempf = tempf / (speed * 3.0f);
        }
        else
        {
            tempf = tempf / speed;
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
        tweenPos.eventReceiver = gameObject;
        tweenPos.callWhenFinished = "PlayNextPattern";
        tweenPos.PlayForward();


        // A zero-distance walk ends at once instead of waiting out the 0.5 s tween.
        if (pos == dirPos)
        {
            walktype = -1;
            PlayNextPattern();
            return;
        }
    }

    /// <summary>
    /// Ignored during jumps, status states and waking, and while bashping is not set. Inside a ping
    /// it interrupts everything, plays the hit clip, adds 20 to the groggy gauge and wakes
    /// afterwards.
    /// </summary>
    public override bool ChangeHit()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE
                           || state == MonState.KNOCKBACK || state == MonState.WATERBALL
                           || state == MonState.STUN
                           || state == MonState.ICICLE)
        {
            return false;
        }

        if (bashping)
        {
            base.ChangeHit();

            ChangeStateInit();
            stateStr = "hit";
            maxnum = hitnum;
            SetStop(true);
            StopSkillPing();
            SetClearAttack();
            SetClearWalk();
            nextState = MonState.WAKE;

            weakHP += 20.0f;
            GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Slows the clip to 0.1 s per frame, stops movement and disables the body collider;
    /// AnimationLoop holds the last frame.
    /// </summary>
    public override bool ChangeDead()
    {
        ChangeStateInit();
        stateStr = "dead";
        maxnum = deadnum;

        loopTime = 0.1f;

        SetStop();

        bodyCollider.enabled = false;

        return true;
    }


    /// <summary>
    /// Starts the attack clip with the facing reset to the default; AnimationLoop fires on frame 8.
    /// Refused during jumps, waking and status states.
    /// </summary>
    public override bool ChangeAttack()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE
                          || state == MonState.KNOCKBACK || state == MonState.WATERBALL
                          || state == MonState.STUN
                          || state == MonState.ICICLE
                          )
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "attack";
        maxnum = attacknum;

        SetStop(true);

        BashScaleUp();

        if(nextAttack == 1)
        {
            fastCount = 0;
        }

        nextState = MonState.BREATH;

        return true;
    }

    /// <summary>
    /// Drops the current attack and the whole sequence, so the next SelectAttack draws a new one.
    /// </summary>
    void SetClearAttack()
    {
        nextAttack = -1;

        skillingCount = 0;
        nowSkillSet = -1;
        nextAttackComplete = false;
    }

    /// <summary>
    /// Forgets the walk type and the current target enemy.
    /// </summary>
    void SetClearWalk()
    {
        walktype = -1;
        ClearEnemy();
    }
    
    /// <summary>
    /// The call clip serves comet, ice magic, rain and summon; nextState SKILL0 keeps replaying it
    /// until the active skill sets another nextState.
    /// </summary>
    public override bool ChangeSkill0()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE
                           || state == MonState.KNOCKBACK || state == MonState.WATERBALL
                           || state == MonState.STUN
                           || state == MonState.ICICLE)
        {
            return false;
        }


        ChangeStateInit();

        stateStr = "call";
        maxnum = callnum;
        BashScaleUp();
        nextState = MonState.SKILL0;

        
        SetStop(true);


        if(nextAttack == 4)
        {
            iceMagicianCount = 0;
        }

        return true;
    }

    /// <summary>
    /// Shield skill: plays the shield clip and makes Hit ignore damage for 5 s.
    /// </summary>
    public override bool ChangeSkill1()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE
                          || state == MonState.KNOCKBACK || state == MonState.WATERBALL
                          || state == MonState.STUN
                          || state == MonState.ICICLE)
        {
            return false;
        }


        ChangeStateInit();

        stateStr = "shield";
        maxnum = shieldnum;

        BashScaleUp();

        nextState = MonState.BREATH;

        isCharmDefence = true;
        Invoke("FinishCharmDefence", 5.0f);

        
        SetStop(true);

        return true;
    }

    /// <summary>
    /// Ends the shield; clearing nextAttack lets BREATH move to the next entry of the sequence.
    /// </summary>
    void FinishCharmDefence()
    {
        isCharmDefence = false;
        nextAttack = -1;
        nextAttackComplete = false;
    }

    /// <summary>
    /// Halts any walk: cancels a pending PlayNextPattern, removes the tween's finish callback and
    /// disables the tween, so an interrupted walk cannot later send the boss back to BREATH.
    /// </summary>
    private void SetStop(bool isRotationInit = false, string _funcName = "")
    {
        if (isRotationInit)
        {
            //방향전환
            moveRot.ResetToBeginning();
            moveRot.from = Vector3.zero;
            moveRot.to = Vector3.zero;
            moveRot.duration = 0.0f;
            moveRot.PlayForward();
        }

        CancelInvoke("PlayNextPattern");
        tweenPos.callWhenFinished = "";
        tweenPos.enabled = false;
    }

    /// <summary>
    /// Idle clip; stops movement and clears the walk type so the BREATH logic in Update chooses the
    /// next action.
    /// </summary>
    public override bool ChangeBreath()
    {
        ChangeStateInit();
        stateStr = "breath";
        maxnum = breathnum;
        SetStop(true);

        walktype = -1;
        nextState = MonState.BREATH;
        

        return true;
    }

    /// <summary>
    /// Re-enables touch and walks after one breath clip.
    /// </summary>
    public override bool ChangeHide()
    {
        ChangeStateInit();
        stateStr = "breath";
        maxnum = breathnum;

        GameManager.Instance.dontTouch = false;
        nextState = MonState.WALK;

        return true;
    }

    /// <summary>
    /// Jumps to a random other soldier track (0 to 3) at the same x, clamped to -295 .. gate - 60.
    /// Ground speed is 800, and a jump shorter than 0.5 s is stretched to 0.5 s with the speed
    /// lowered to fit. The height h is 1.5 times the vertical distance, at least 200. With g = 2h /
    /// t² and launch speed sqrt(2gh), the arc peaks at h after t, half the jump, and returns to 0
    /// at the end. For example, 240 units takes 0.3 s, stretched to 0.5 s at speed 480, giving t
    /// 0.25, h 360, g 11520 and launch speed 2880.
    /// </summary>
    public override bool ChangeJump()
    {
        ChangeStateInit();
        stateStr = "jump";
        maxnum = jumpnum;

        SetTrack();
        tempEgnoreAirborn = true;

        #region 이동 셋팅

        // Retries until the track differs from the current one.
        while (true)
        {
            //랩 0~3
            randJumpTrack = Random.Range(0, 4);

            if (randJumpTrack != track)
                break;
        }

        dirPos = new Vector3(trans.localPosition.x, GameManager.Instance.solidierTrackY[randJumpTrack], 0);
        jumpSpeed = 800.0f;
        // The jump clip runs faster, at 0.03 s per frame.
        loopTime = 0.03f;

        jumpMove = false;
        jumpAni = true;

        evade_startPos = trans.localPosition;
        evade_targetPos = dirPos;

        if (evade_targetPos.x < -295.0f)
        {
            evade_targetPos.x = -295.0f;
        }
        else
        {
            if (evade_targetPos.x > GameManager.Instance.gateXpos[(int)(row / 3)] - 60.0f)
            {
                evade_targetPos.x = GameManager.Instance.gateXpos[(int)(row / 3)] - 60.0f;
            }
        }

        angle = DataBase.Instance.GetAngle(evade_startPos, evade_targetPos);
        tempf = Vector3.Distance(evade_startPos, evade_targetPos);

        tempf = tempf / jumpSpeed;

        if (tempf <= 0.5f)
        {
            tempf = 0.5f;
            jumpSpeed = Vector3.Distance(evade_startPos, evade_targetPos) / tempf;
        }

        evade_fTime = 0.0f;
        evade_fmaxtime = tempf / 2.0f;

        // Adding the same offset to both points leaves their y difference unchanged.
        Vector3 mPos = new Vector3(640, -360.0f, 0.0f);

        Vector3 targetTrans = evade_targetPos + mPos;
        Vector3 startTrans = evade_startPos + mPos;

        if (startTrans.y > targetTrans.y)
        {
            evade_fmaxheight = (startTrans.y - targetTrans.y) * 1.5f;
        }
        else
        {
            evade_fmaxheight = (targetTrans.y - startTrans.y) * 1.5f;
        }

        if (evade_fmaxheight < 200.0f)
        {
            evade_fmaxheight = 200.0f;
        }

        evade_fheight = evade_fmaxheight;
        evade_fg = 2 * evade_fheight / (evade_fmaxtime * evade_fmaxtime);
        evade_fv_y = Mathf.Sqrt(2.0f * evade_fg * evade_fheight);

        #endregion

        nextState = MonState.BREATH;

        return true;
    }

    /// <summary>
    /// Groggy hold: loops the hold clip (nextState HOLD), cancels everything, empties the gauge,
    /// starts the spinning groggy effect and schedules FinishHold in 5 s. Hit triples damage while
    /// held.
    /// </summary>
    public override bool ChangeHold()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE
                          || state == MonState.KNOCKBACK || state == MonState.WATERBALL
                          || state == MonState.STUN
                          || state == MonState.ICICLE)
        {
            return false;
        }

        ChangeStateInit();
        stateStr = "hold";
        maxnum = holdnum;
        
        nextState = MonState.HOLD;

        SetStop(true);

        StopSkillPing();

        SetClearAttack();
        SetClearWalk();

        weakHP = 0f;
        GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);

        Invoke("FinishHold", 5.0f);

        StartCoroutine("GrogyAni");

        return true;
    }

    /// <summary>
    /// Ends the hold unless the boss is dead, clearing attacks and choosing any walk except forward
    /// (type 1).
    /// </summary>
    void FinishHold()
    {
        StopCoroutine("GrogyAni");
        waterballeffect.gameObject.SetActive(false);
        if (state == MonState.DEAD)
        {
            return;
        }

        SetClearAttack();
        SetClearWalk();
        SelectWalkType(1);
    }

    /// <summary>
    /// Knockback, airborne, icicle and waterball are refused, so these states never apply to this
    /// boss.
    /// </summary>
    public override bool ChangeKnockBack()
    {
        return false;
    }

    public override bool ChangeAirborne()
    {
        return false;
    }

    /// <summary>
    /// Like ChangeHit: a stun lands only while bashping is set, and then it adds 20 to the groggy
    /// gauge.
    /// </summary>
    public override bool ChangeStun()
    {
        if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE
                           || state == MonState.KNOCKBACK || state == MonState.WATERBALL
                           || state == MonState.STUN
                           || state == MonState.ICICLE)
        {
            return false;
        }

        if (bashping)
        {
            base.ChangeStun();

            ChangeStateInit();
            stateStr = "hit";
            maxnum = hitnum;
            SetStop(true);
            StopSkillPing();
            SetClearAttack();
            SetClearWalk();
            nextState = MonState.WAKE;

            weakHP += 20.0f;
            GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);

            return true;
        }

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
    /// A request to wake while already waking is refused.
    /// </summary>
    public override bool ChangeWake()
    {
        if (state == MonState.WAKE)
        {
            return false;
        }

        base.ChangeWake();

        ChangeStateInit();

        return true;
    }
    #region 업데이트 & 펑션

    /// <summary>
    /// Per-frame driver after BaseUpdate: counts skill timers and makes the BREATH decision. It
    /// also aborts walks when an attack or the player demands attention, steps the jump and death
    /// arcs, and drops the boss in during SHOW.
    /// </summary>
    void Update()
    {
        BaseUpdate();

        switch (state)
        {
            case MonState.HOLD:
                break;

            case MonState.SKILL1:
                rainTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                break;

            case MonState.SKILL0:
                recallTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                break;

            case MonState.BREATH:
                {
                    // A full groggy gauge takes priority over any attack.
                    if (weakHP >= weakMax)
                    {
                        ChangeState(MonState.HOLD);
                    }
                    else
                    {
                        // With no attack queued, touching the player gives a plain attack, and no
                        // enemy with no sequence means a walk. Anything else advances or draws a
                        // sequence.
                        if (nextAttack == -1)
                        {
                            if (helloPlayer)
                            {
                                ChangeState(MonState.ATTACK);
                            }
                            else if(enemy == null && nowSkillSet == -1)
                            {
                                SelectWalkType();
                            }
                            else
                            {
                                SelectAttack();
                            }
                        }
                        else if (nextAttack == 0) //평타
                        {
                            // Queued attacks wait until the ping started by SelectAttack clears
                            // bashping, then switch to the clip for that code.
                            if (bashping == false)
                            {
                                ChangeState(MonState.ATTACK);
                            }
                        }
                        else if (nextAttack == 1) //속사
                        {
                            if (bashping == false)
                            {
                                ChangeState(MonState.ATTACK);
                            }
                        }
                        else if (nextAttack == 2) //혜성
                        {
                            if (bashping == false)
                            {
                                ChangeState(MonState.SKILL0);
                            }
                        }
                        else if (nextAttack == 3) //원형
                        {
                            if (bashping == false)
                            {
                                ChangeState(MonState.SKILL1);
                            }
                        }
                        else if (nextAttack == 4) //아이스매지션
                        {
                            if (bashping == false)
                            {
                                ChangeState(MonState.SKILL0);
                            }
                        }
                        else if (nextAttack == 5) //레인
                        {
                            if (bashping == false)
                            {
                                ChangeState(MonState.SKILL0);
                                StartCoroutine("CharmRainAni");
                            }
                        }
                        else if (nextAttack == 6) //분신
                        {
                            if (bashping == false)
                            {
                                // The summon starts with its timer at 0, so the first pair appears
                                // after 2 s in SKILL0.
                                isCallGhoul = true;
                                recallTime = 0;
                                ChangeState(MonState.SKILL0);
                            }
                        }
                    }

                    
                }
                break;

            case MonState.RUN:
                {
                    SetTrack();
                    SetSpriteDepth(true);
                }
                break;

            case MonState.WALK:
                //수직
                if (walktype == TRACKMOVE_UP || walktype == TRACKMOVE_DOWN)
                {
                    // Vertical walks refresh the track each frame as y changes.
                    SetTrack();
                }
                
                if (weakHP >= weakMax)
                {
                    ChangeState(MonState.HOLD);
                    return;
                }

                // A queued attack or contact with the player stops the walk and hands control back
                // to BREATH.
                if (nextAttack != -1)
                {
                    ChangeState(MonState.BREATH);
                    return;
                }
                if (helloPlayer)
                {
                    ChangeState(MonState.BREATH);
                    return;
                }

                break;

            // Landing: past the apex, once the sprite root is at or below ground level, the boss
            // snaps to the target, lands and plays IDLE1.
            case MonState.JUMP:
                //수평비행
                if(evade_fTime > evade_fmaxtime)
                {
                    if (moveRootTrans.localPosition.y <= 0)
                    {
                        trans.localPosition = evade_targetPos;
                        moveRootTrans.localPosition = Vector3.zero;

                        SetTrack();
                        SetSpriteDepth(false);
                       

                        nextState = MonState.IDLE1;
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
                    // Moves along the start-to-target angle (degrees converted with 3.14) at
                    // jumpSpeed, while the sprite root's y follows v t - g t² / 2.
                    pos.x = Mathf.Cos(angle / 180.0f * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.x;
                    pos.y = Mathf.Sin(angle / 180.0f * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.y;
                    trans.localPosition = pos;

                    SetTrackScale(pos);

                    pos = moveRootTrans.localPosition;
                    pos.y = (evade_fv_y * evade_fTime) - (0.5f * evade_fg * evade_fTime * evade_fTime);
                    moveRootTrans.localPosition = pos;

                    SetSpriteDepth(true);


                }

                break;


            case MonState.SHOW:
                // Lowers the sprite root 2000 units per second of scaled time; at ground level the
                // drop ends, touch returns and the first walk is chosen.
                if (isAround == false)
                {
                    tempPos = moveRootTrans.localPosition;
                    tempPos.y -= 2000 * Time.deltaTime * GameManager.Instance.gameTimeScale;
                    if (tempPos.y <= 0.0f)
                    {
                        tempPos.y = 0.0f;
                        isAround = true;
                        GameManager.Instance.dontTouch = false;

                        SelectWalkType();
                    }
                    moveRootTrans.localPosition = tempPos;
                }
                break;

            case MonState.DEAD:
                
                // The death branch reuses the arc fields ChangeJump left; without jumpMove nothing
                // moves.
                if (evade_fTime > evade_fmaxtime)
                {
                    if (moveRootTrans.localPosition.y <= 0)
                    {
                        moveRootTrans.localPosition = Vector3.zero;

                        SetTrack();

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
                    pos.x = Mathf.Cos(angle / 180.0f * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.x;
                    pos.y = Mathf.Sin(angle / 180.0f * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.y;
                    trans.localPosition = pos;

                    SetTrackScale(pos);

                    pos = moveRootTrans.localPosition;
                    pos.y = (evade_fv_y * evade_fTime) - (0.5f * evade_fg * evade_fTime * evade_fTime);
                    moveRootTrans.localPosition = pos;

                    SetSpriteDepth(false);
                }

                break;
        }


    }

    //다음 패턴 진행
    void PlayNextPattern()
    {
        // The walk tween has finished: clears the walk, allows attacks through findOK and returns
        // to BREATH. Ignored after death.
        if (state == MonState.DEAD)
        {
            return;
        }
		
        SetTrack();
        SetClearWalk();

        findOK = true;

        ChangeState(MonState.BREATH);
        
    }

    /// <summary>
    /// Picks a random walk type 0 to 3 other than egnorewalk and the previous one. Type 0 is
    /// skipped while tempf, as left by earlier code, is at or past the gate x. Each type sets
    /// dirPos and enters WALK, and type 1 also sets findOK so attacks can start mid-walk.
    /// </summary>
    void SelectWalkType(int egnorewalk = -1)
    {
        skillingCount = 0;
        nowSkillSet = -1;

        while (true)
        {
            walktype = Random.Range(0, MAXWALK);

            if(walktype == egnorewalk || walktype == beforeWalk)
            {
                continue;
            }

            if(walktype == 0)
            {
                // Marking 0 as the previous walk rejects later draws of 0 at the first check.
                if(tempf >= GameManager.Instance.gateXpos[track])
                {
                    beforeWalk = 0;
                    continue;
                }
            }

            break;
        }

        beforeWalk = walktype;

        findOK = false;

        switch (walktype)
        {
            case 1:
                viewBack = false;

                findOK = true;
                tempf = -350.0f;
                dirPos = new Vector3(tempf, trans.localPosition.y, 0);

                walkPos = dirPos;

                walktype = 1;
                // The state is set to NONE before the WALK request, so the request is made from
                // NONE rather than from the current state.
                state = MonState.NONE;
                ChangeState(MonState.WALK);
                break;

            case 0:
                viewBack = true;
                // Backward walk: 220 units toward higher x, capped at the gate x, which
                // SetTweenPos then caps further at gate - 60.
                tempf = trans.localPosition.x + 220;
                if (tempf > GameManager.Instance.gateXpos[track])
                {
                    tempf = GameManager.Instance.gateXpos[track];
                }

                dirPos = new Vector3(tempf, trans.localPosition.y, 0);

                walkPos = dirPos;

                walktype = 0;

					state = MonState.NONE;
				ChangeState(MonState.WALK);
                break;

            case 2:
                viewBack = false;
                // Track 0 moves to 1 and track 3 to 2; tracks 1 and 2 move down one index here and
                // up one index in type 3.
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
                    targetTrack = track - 1;
                }

                tempf = GameManager.Instance.solidierTrackY[targetTrack];
                dirPos = new Vector3(trans.localPosition.x, tempf, 0);

                walktype = 2;
                state = MonState.NONE;
                ChangeState(MonState.WALK);

                break;

            case 3:

                viewBack = false;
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
                    targetTrack = track + 1;
                }

                tempf = GameManager.Instance.solidierTrackY[targetTrack];
                dirPos = new Vector3(trans.localPosition.x, tempf, 0);

                walktype = 3;
					state = MonState.NONE;
				ChangeState(MonState.WALK);

                break;
        }
    }

    /// <summary>
    /// Advances the current sequence: the next entry becomes nextAttack, and past the last entry
    /// the sequence ends with a walk that is not forward. With no sequence it draws one of the
    /// eight at random, calls SetSkillPing(13, BREATH) and queues the first entry. For example, set
    /// {4, 2, 1, 3} plays ice magic, comet, rapid shot and shield, and the fifth call ends it.
    /// </summary>
    void SelectAttack()
    {
        if(nowSkillSet != -1)
        {
            skillingCount++;
            if(skillingCount > skillSetList[nowSkillSet].Length - 1)
            {
                skillingCount = 0;
                nowSkillSet = -1;
                nextAttack = -1;
                nextAttackComplete = false;
                InitAttack(false, 1);
                return;
            }
            else
            {
                nextAttack = skillSetList[nowSkillSet][skillingCount];
            }

        }

        if (nowSkillSet == -1 && nextAttackComplete == false)
        {

            rand = Random.Range(0, skillSetList.Count);
            nowSkillSet = rand;
            skillingCount = 0;
            nextAttack = skillSetList[nowSkillSet][skillingCount];

            SetSkillPing(13, MonState.BREATH);

            nextAttackComplete = true;
         }

        if (nextAttack != -1)
        {
            ChangeState(MonState.BREATH);
        }
    }

    /// <summary>
    /// Attacks begin only once findOK is set, and the walk tween is frozen where it stands before
    /// the attack is chosen.
    /// </summary>
    protected override void CheckAttack()
    {
        if (findOK)
        {
            tweenPos.enabled = false;
            SelectAttack();
        }
    }

    /// <summary>
    /// Damage entry point. The shield blocks everything, the first hit cancels a summon, and a held
    /// boss takes triple damage. A hit while bashping is set checks the element weakness table, and
    /// otherwise a hit may roll the rain or summon skill. The HP lost is reported to GameManager
    /// afterwards.
    /// </summary>
    public override void Hit(
        typeElemental elem
        , float _damage
        , string _who
        , string _attackLength
        , string _attackType
        , BaseUnit attacker
        , float _tempReduce
        , bool _egnoredef
        , bool _egnoremdef
        , bool _isBansa = true)
    {
        if (isCharmDefence)
        {
            return;
        }

        // The first hit during the summon cancels it and deals no damage. nextAttackComplete =
        // false lets SelectAttack draw a new set afterwards.
        if (isCallGhoul)
        {
            isCallGhoul = false;

            nextAttack = -1;
            nextAttackComplete = false;
            
            nextState = MonState.BREATH;
            return;
        }


        nowHP = hp;

        #region 그로기 상태면 추가 데미지
        if (state == MonState.HOLD)
        {
            _damage *= 3.0f;
        }
        #endregion

        #region 공격시 핑보스 위크테이블

        // Weakness table: the ping breaks when the hit's element beats the boss's element, where
        // air beats earth, earth beats water, fire beats air and water beats fire. Breaking it
        // ends the ping and adds 20 to the groggy gauge.
        if (bashping)
        {
            switch (elem)
            {
                case typeElemental.AIR:
                    {
                        if (elemental == typeElemental.EARTH)
                        {
                            isSkillHit = true;
                        }
                    }
                    break;

                case typeElemental.EARTH:
                    {
                        if (elemental == typeElemental.WATER)
                        {
                            isSkillHit = true;
                        }
                    }
                    break;

                case typeElemental.FIRE:
                    {
                        if (elemental == typeElemental.AIR)
                        {
                            isSkillHit = true;
                        }
                    }
                    break;

                case typeElemental.WATER:
                    {
                        if (elemental == typeElemental.FIRE)
                        {
                            isSkillHit = true;
                        }
                    }
                    break;
            }

            if (isSkillHit)
            {
                bashping = false;
                StopSkillPing();
                
                weakHP += 20.0f;
                GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
            }
        }
        #endregion
        else
        {
            #region 확률 체크

            // With nothing queued, each hit has a 10% chance of the summon (3 s cooldown) and a
            // separate 10% chance of the rain (10 s cooldown). If both succeed the rain wins,
            // since it is assigned last.
            if (nowSkillSet == -1 && nextAttack == -1)
            {
                rand = Random.Range(0, 100);
                if (rand < 10 && skillcool_callghoul)
                {
                    nextAttack = 6;
                    nextAttackComplete = true;
                    skillcool_callghoul = false;
                    Invoke("SkillCool_CallGhoul", 3.0f);
                }

                rand = Random.Range(0, 100);
                if (rand < 10 && skillcool_callcharm)
                {
                    nextAttack = 5;
                    nextAttackComplete = true;
                    skillcool_callcharm = false;
                    Invoke("SkillCool_CallCharm", 10.0f);
                }
            }
            #endregion
        }

        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);

        GameManager.Instance.EnemyHit(nowHP - hp);
    }

    void SkillCool_CallGhoul()
    {
        skillcool_callghoul = true;
    }

    void SkillCool_CallCharm()
    {
        skillcool_callcharm = true;
    }

    #endregion
}
