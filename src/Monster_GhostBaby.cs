/*
 * Drives a small melee ghost that walks left along its row and attacks whatever it meets. Update
 * moves it while in WALK and switches to BREATH when enemy or helloPlayer is set. BREATH leads to
 * ATTACK when an attack is allowed and back to WALK when nothing is in reach. AnimationLoop
 * advances frames, calls Attack on frame 8 of ATTACK and enters the nextState set by the Change*
 * methods. Knockback, stun, icicle and water ball all end in WAKE.
 */
using System.Collections;
using UnityEngine;

public class Monster_GhostBaby : BaseMonster
{
    private int targetRow;
    private int targetCol;

    // 로드 시 초기값

    // Data.cs -> FillMonsters(true) -> FillMonSkillData
    // Data.cs -> FillMonsters(false) -> FillMonSkillData

    public override void OnceInit()
    {
        base.OnceInit();
        // Unlike the ranged ghost, this one sets callCheckEnemy, a short attackLength and no hit
        // or teleport frame counts.
        this.callCheckEnemy = true;
        this.searchXvalue = 90;
        this.airType = "air";
        this.tribeType = UnitTribe.GHOST;

        // ProcessByState -> if(state == MonState.ATTACK) -> case UnitAttackType.NORMAL :
        this.attackLength = "short";

        // DataManager.cs -> DataInit -> FillMonSkillData
        this.monNameStr = "ghostbaby";

        // Switches every material of this collection to the vertex-colour blend shader before the
        // sprites are given it.
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
        {
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }

        this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

        // Update
        this.knockNextState = MonState.WALK;

        // AnimationLoop에서 
        this.attackCheckFrame = 8; // if (this.num == this.attackCheckFrame && this.state == MonState.ATTACK)

        // Only walk and attack counts are set; every other state either reuses walk frames or
        // leaves maxnum as it was.
        this.walknum = 15;
        this.attacknum = 13;

        this.spriteWidth = 62;
        this.spriteHeight = 65;
        // Binds thisSprite to the tk2dSprite on moveRoot's child named sprite; AnimationLoop, Init
        // and ChangeDead use this reference.
        this.thisSprite = this.moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();

        this.width = 111;
        this.height = 112;
        this.deadPos = new Vector3(-1, 34, 0);

        this.gameObject.SetActive(false);
    }

    // AddMonster(this.isSetPosition = true, Monster_.monOrder) -> GetMonster(_kind="Ghostbaby") -> Init()
    public override void Init()
    {
        base.Init();
        this.egnore_airborn = true;
        this.initloopTime = 0.05f; // AnimationLoop

        this.initSkillHit = false;

        // Undoes ChangeDead, which hid the sprite and disabled the collider, so a reused monster
        // is visible and hittable again.
        this.thisSprite.gameObject.SetActive(true);
        this.thisSprite.color = Color.white;
        this.bodyCollider.enabled = true;

        // Spawns straight into WALK.
        this.ChangeState(MonState.WALK, false);

        AudioManager.Instance.Play((int)AudioManager._soundEffect.GHOST_MOVE, false, "voice");
    }

    // Init()이나 SetPositionRandom()에서 호출
    public override void SetPositionNow(int _row, int _col)
    {
        this.pos = Vector3.zero;
        // x depends only on the column: each column sits 55 units further left of 640, so column 4
        // gives x 420.
        this.pos.x = 640 - _col * 55;

        // selectstage != infinity 일 때 행렬을 값을 행 좌표로 변환하고 해당 행에 몬스터를 배치
        if (DataBase.Instance.selectstage != "infinity")
        {
            this.pos.y = GameManager.Instance.monTrackY[_row];

        }
        else
        {
            this.pos.y = GameManager.Instance.aisolidierTrack[_row];
        }

        this.row = _row;

        this.trans.localPosition = this.pos;

        // 비슷한 위치의 몬스터를 교차로 배치 시 겹치는 효과를 피하기 위해 강제로 -1 하였음.
        this.SetSpriteDepth(false, -1);

        // Row행으로 Track을 변환
        this.SetTrack(this.row);

        // Track행에 따라 Scale값을 변환.
        this.SetTrackScale(this.pos);
    }

    // ChangeState 끝에 StartCoroutine(AnimationLoop());이 있어서 몬스터 init(코루틴 시작) 때에만 호출됨.
    protected override IEnumerator AnimationLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(this.loopTime);

            this.num++;

            // 일반 몬스터 패턴
            if (this.state == MonState.ATTACK && this.num == this.attackCheckFrame)
            {
                AudioManager.Instance.Play((int)AudioManager._soundEffect.GHOST_ATTACK, false, "voice");

                this.Attack(0f);
                this.SetAttackPossibleInit();

                this.nextAttack = -1;
                this.nextAttackComplete = false;
            }

            // 조건 없으면 MonState.WAKE로 state가 바뀌었을 때 0->1하는 사이에 한번 프레임이 돌게 됨
            if (this.state == MonState.KNOCKBACK && this.num > 5)
                this.num = 5;

            // 조건 없으면 MonState.WAKE로 state가 바뀌었을 때 0->1하는 사이에 한번 프레임이 돌게 됨
            if (this.state == MonState.STUN && this.num > 5)
                this.num = 5;

            // Icicle and water ball also hold at frame 5, so these states never finish through
            // this loop.
            if (this.state == MonState.ICICLE && this.num > 5)
                this.num = 5;

            if (this.state == MonState.WATERBALL && this.num > 5)
                this.num = 5;

            // WAKE holds at frame 5 until moveRootTrans returns to moveRotBefore.
            if (this.state == MonState.WAKE && this.num > 5 && this.moveRootTrans.localPosition != this.moveRotBefore)
                this.num = 5;

            // With walknum 15, frames 0 to 15 play before the rollover. WALK and BREATH name
            // themselves as nextState, so they loop.
            if (this.num > this.maxnum)
            {
                this.num = 0;

                this.SetAttackPossibleInit();

                this.ChangeState(this.nextState, false);
            }

            // There are no reversed or bash frames here; every state shows stateStr_num.
            this.thisSprite.SetSprite(this.stateStr + "_" + this.num);
            this.thisSprite.MakePixelPerfect();
        }
    }

    // AnimationLoop -> NextState -> ChangeState/Ghostbaby.ChangeWalk()
    public override bool ChangeWalk()
    {
        // WALK loops on itself and clears any pending attack, so the next one is chosen fresh.
        this.ChangeStateInit();

        this.stateStr = "walk";
        this.maxnum = this.walknum;
        this.nextState = MonState.WALK;

        this.nextAttack = -1;
        this.nextAttackComplete = false;

        return true;
    }

    // MonsterCollision->CheckEnemy->KnockBackHelper->ProcessByState()->KNOCKBACK->base.ChangeKnockBack()
    public override bool ChangeKnockBack()
    {
        if (this.state == MonState.AIRBORNE || this.state == MonState.WAKE || this.state == MonState.KNOCKBACK
           || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;

        this.ChangeStateInit();

        base.ChangeKnockBack();

        // Knockback reuses the walk frames and ends in WAKE.
        this.stateStr = "walk";
        this.maxnum = this.walknum;

        this.nextState = MonState.WAKE;

        return true;
    }

    public override bool ChangeDead()
    {
        this.ChangeStateInit();

        base.ChangeDead();

        // Hides the sprite and disables the collider; Init turns both back on.
        this.thisSprite.gameObject.SetActive(false);
        this.bodyCollider.enabled = false;

        return true;
    }

    // AnimationLoop -> NextState -> ChangeState/Ghostbaby.ChangeAttack()
    public override bool ChangeAttack()
    {
        if (this.state == MonState.AIRBORNE || this.state == MonState.WAKE || this.state == MonState.KNOCKBACK
           || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;

        this.ChangeStateInit();

        this.stateStr = "attack";
        this.maxnum = this.attacknum;

        // After attacking, the ghost goes to BREATH, where Update chooses between another attack
        // and walking on.
        this.nextState = MonState.BREATH;

        return true;
    }

    // AnimationLoop -> NextState -> ChangeState/Ghostbaby.ChangeBreath(), ChangeState -> BreathHelper
    public override bool ChangeBreath()
    {
        // BREATH shows walk frames without moving, because only the WALK case of Update changes x.
        // It loops until Update leaves it.
        this.ChangeStateInit();

        this.stateStr = "walk";
        this.maxnum = this.walknum;

        this.nextState = MonState.BREATH;

        return true;
    }

    // MonsterCollision.cs -> OnCollsionEnter
    public override bool ChangeAirborne()
    {
        // Always refuses airborne, in line with egnore_airborn.
        return false;
    }

    // SkillHelper, StunHelper
    public override bool ChangeStun()
    {
        if (this.state == MonState.AIRBORNE || this.state == MonState.WAKE || this.state == MonState.KNOCKBACK
           || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;

        this.ChangeStateInit();

        // Only nextState is set; stateStr and maxnum are not changed here, so the stun keeps the
        // animation name and count the previous state left.
        this.nextState = MonState.WAKE;

        return true;
    }

    // SkillHelper, IciclePingHelper
    public override bool ChangeIcicle()
    {
        if (this.state == MonState.AIRBORNE || this.state == MonState.WAKE || this.state == MonState.KNOCKBACK
           || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;

        this.ChangeStateInit();

        this.stateStr = "walk";
        this.maxnum = this.walknum;

        this.nextState = MonState.WAKE;

        return true;
    }

    // SkillHelper, WaterBallHelper
    public override bool ChangeWaterBall()
    {
        if (this.state == MonState.AIRBORNE || this.state == MonState.WAKE || this.state == MonState.KNOCKBACK
           || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;

        this.ChangeStateInit();

        this.stateStr = "walk";
        this.maxnum = this.walknum;

        this.nextState = MonState.WAKE;

        return true;
    }

    // SkillHelper, GobalFuncHelper
    public override bool ChangeWake()
    {
        // A second WAKE is refused so a running wake sequence is not restarted.
        if (this.state == MonState.WAKE)
            return false;

        this.ChangeStateInit();

        base.ChangeWake();

        return true;
    }

    void Update()
    {
        this.BaseUpdate();

        switch (this.state)
        {
            case MonState.WALK:
                // An enemy or helloPlayer stops the walk and hands over to BREATH.
                if ((bool)enemy || helloPlayer)
                {
                    this.ChangeState(MonState.BREATH, false);
                }
                else
                {
                    this.pos = this.trans.localPosition;
                    // Moves left by speed per second, scaled by gameTimeScale. For example, speed
                    // 40 at scale 1 over 0.5 s moves 20 units.
                    this.pos.x -= Time.deltaTime * this.speed * GameManager.Instance.gameTimeScale;

                    // Outside the infinity stage, x stops at -350.
                    if (DataBase.Instance.selectstage != "infinity")
                    {
                        if (this.pos.x < -350)
                            this.pos.x = -350;
                    }

                    this.trans.localPosition = this.pos;
                }

                break;

            case MonState.BREATH:
                if (this.attackPossible)
                {
                    if (this.helloPlayer)
                    {
                        this.ChangeState(MonState.ATTACK, false);
                    }
                    else if (this.enemy == null)
                    {
                        // Only nextState changes here: the ghost keeps its BREATH frames until the
                        // cycle ends, and AnimationLoop then switches to WALK.
                        this.nextState = MonState.WALK;
                    }
                    else
                    {
                        this.ChangeState(MonState.ATTACK, false);
                    }
                }
                else
                {
                    // With no attack ready and nothing in reach, walking resumes at once.
                    if (this.enemy == null && !this.helloPlayer)
                    {
                        this.ChangeState(MonState.WALK, false);
                    }
                }

                break;
        }
    }

    protected override void CheckAttack()
    {
        // Marks an attack as chosen, then attacks now if allowed or waits in BREATH.
        this.nextAttack = 0;

        if (this.attackPossible)
        {
            this.ChangeState(MonState.ATTACK, false);
        }
        else
        {
            this.ChangeState(MonState.BREATH, false);
        }
    }
}
