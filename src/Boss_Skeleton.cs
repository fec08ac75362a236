/*
 * Runs a boss monster that drops in from above, roams its lane by walking and by jumping between
 * tracks, and plays attack chains taken from a fixed list of skill sets. Update reads the current
 * state each frame and decides what comes next. The AnimationLoop coroutine steps sprite frames,
 * fires bombs, meteors, summons and curses on set frames, and calls ChangeState with nextState
 * when a clip ends. The Change* overrides set up each clip's sprite prefix, frame count and
 * follow-up state, and most refuse to run during jump, wake, knockback and similar control states.
 * Certain hits raise a weak gauge; when it is full the boss enters HOLD for five seconds. Invoke
 * timers drive the repeating GateProtected call, the DeadKing damage ticks and the skill
 * cooldowns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boss_Skeleton : BaseMonster
{
    private TweenRotation skillRot;
    /// <summary>
    /// Becomes true once the SHOW drop reaches ground level; after that the SHOW branch of Update
    /// no longer moves the root.
    /// </summary>
    private bool isAround;
    private int targetRow;
    private int targetCol;
    /// <summary>
    /// Weak gauge. Each qualifying hit adds 20, so with weakMax at 100 the fifth such hit makes
    /// Update switch from BREATH or WALK to HOLD, and HOLD sets it back to 0.
    /// </summary>
    private float weakHP;
    private float weakMax;
    /// <summary>
    /// jumpAni is true while the jump wind-up frames play. At frame 7 AnimationLoop hands over to
    /// jumpMove, and only while jumpMove is set does Update move the body along the arc.
    /// </summary>
    private bool jumpMove;
    private bool jumpAni;
    private Vector3 tempPos;
    private Bullet_Bomb bulletBomb;
    /// <summary>
    /// Position tween used for walking; its finish callback PlayNextPattern is what ends a walk.
    /// </summary>
    private TweenPosition tweenPos;
    /// <summary>
    /// Destination of the current walk or jump, clamped before it is used.
    /// </summary>
    private Vector3 dirPos;
    private Vector3 walkPos;
    private Vector3 rushPos;
    private int holdnum;
    private int attackidlenum;
    private int attackloopnum;
    private int jumpnum;
    private int deadnum;
    private int attackgaronum;
    private int handwashnum;
    /// <summary>
    /// Walk type codes chosen by SelectWalkType: 0 and 1 walk along the current row, while 2 and 3
    /// jump to a neighbouring track. MAXWALK equals the number of these codes.
    /// </summary>
    private const int BACKWARD = 0;
    private const int FORWARD = 1;
    private const int TRACKMOVE_UP = 2;
    private const int TRACKMOVE_DOWN = 3;
    private const int MAXWALK = 4;
    /// <summary>
    /// Codes held in nextAttack. Update sends 0 to ATTACK, 1 to SKILL2 and 3 to SKILL1. It sends 2,
    /// 4 and 5 to SKILL0, whose clip leads into the repeating IDLE1 clip, where 4 summons heads and
    /// 5 curses soldiers; 2 starts the meteors from SKILL0 frame 12.
    /// </summary>
    private const int SMASHATTACK = 0;
    private const int SEPARATION = 1;
    private const int DEADKING = 2;
    private const int GETOUT = 3;
    private const int SLAVERECALL = 4;
    private const int DEADCURSE = 5;
    /// <summary>
    /// True while the skill is ready. Hit clears it when it schedules that skill, and an Invoke
    /// restores it 10 seconds later.
    /// </summary>
    private bool skillcool_deadking;
    private bool skillcool_deadcurse;
    /// <summary>
    /// Each entry is a sequence of nextAttack codes that is played in order. OnceInit adds seven
    /// sets: four single codes and three chains of three.
    /// </summary>
    private List<int[]> skillSetList = new List<int[]>();
    /// <summary>
    /// The value -1 means no walk has been chosen; AnimationLoop then picks one before entering
    /// WALK.
    /// </summary>
    public int walktype = -1;
    /// <summary>
    /// The last walk type chosen, which is excluded from the next draw so the same walk never
    /// repeats twice in a row.
    /// </summary>
    private int beforeWalk = -1;
    /// <summary>
    /// Set on an attack frame when helloPlayer is true. At the end of that clip AnimationLoop calls
    /// InitAttack(true), which sends the boss walking to a random spot.
    /// </summary>
    private bool initattack;
    /// <summary>
    /// Track index for the next summoned head. ChangeIdle1 sets it to 0, each summon advances it,
    /// and reaching 4 releases the IDLE1 loop.
    /// </summary>
    private int recallTrack;
    private int rand2;
    /// <summary>
    /// isDeadKing keeps DeadKingAni spawning meteors; deadkingCount counts the damage ticks up to
    /// 3.
    /// </summary>
    private bool isDeadKing;
    private int deadkingCount;
    private Bullet_Meteo bulletMeteo;
    /// <summary>
    /// Random row and column of the next meteor.
    /// </summary>
    private int randY;
    private int randX;
    /// <summary>
    /// Jump arc values set by ChangeJump: fTime is elapsed flight time, fmaxtime is the time to the
    /// apex, fg is gravity, fv_y is the starting upward speed and fmaxheight is the peak height.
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
    /// <summary>
    /// Speed along the straight line to the target: 800 by default, or higher when the jump has to
    /// finish in 0.5 s.
    /// </summary>
    private float jumpSpeed = 800f;
    /// <summary>
    /// Direction from the jump start to the target, in degrees as Update converts it.
    /// </summary>
    private float angle;
    private int randJumpTrack;
    /// <summary>
    /// Set when a walk reaches its end, and at the start of a type-1 walk. CheckAttack picks an
    /// attack only while it is true.
    /// </summary>
    private bool findOK;
    /// <summary>
    /// Position within the current skill set; -1 in nowSkillSet means no set is running.
    /// </summary>
    private int skillingCount;
    public int nowSkillSet = -1;
    /// <summary>
    /// Hit points before the current hit, so Hit can report how much was actually lost.
    /// </summary>
    private float nowHP;

    /// <summary>
    /// One-time setup: registers this as the GameManager boss, binds both sprites to the shared
    /// collection, fills the skill sets and sets the per-clip frame counts. It then hides its own
    /// bar and deactivates the object until it is spawned.
    /// </summary>
    public override void OnceInit()
    {
        base.OnceInit();
        this.callCheckEnemy = true;
        this.searchXvalue = 240f;
        this.airType = "short";
        this.tribeType = UnitTribe.SKELETON;
        this.attackLength = "short";
        this.skillcool_deadking = true;
        this.skillcool_deadcurse = true;
        this.monNameStr = "bossskeleton";
        // The shader is replaced on every material of the shared collection before the sprites
        // bind to it, so the change reaches every sprite that uses that collection.
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials.Length; i++)
        {
            DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
        this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
        // new int[1] is {0}, a single plain attack. Sets get indices 0 to 6 in the order they are
        // added, and SelectAttack picks among those indices at random.
        this.skillSetList.Add(new int[1]);
        this.skillSetList.Add(new int[]
        {
            1
        });
        this.skillSetList.Add(new int[]
        {
            3
        });
        this.skillSetList.Add(new int[]
        {
            4
        });
        this.skillSetList.Add(new int[]
        {
            0,
            1,
            3
        });
        this.skillSetList.Add(new int[]
        {
            1,
            0,
            3
        });
        this.skillSetList.Add(new int[]
        {
            3,
            1,
            3
        });
        this.knockNextState = BaseUnit.MonState.BREATH;
        this.attackCheckFrame = 7;
        // A clip ends once num exceeds maxnum, so a count of N shows frames 0 to N; walk with 19
        // shows 20 frames.
        this.walknum = 19;
        this.attacknum = 16;
        this.breathnum = 15;
        this.holdnum = 11;
        this.attackidlenum = 15;
        this.attackloopnum = 7;
        this.jumpnum = 12;
        this.deadnum = 17;
        this.attackgaronum = 17;
        this.handwashnum = 14;
        this.hitnum = 7;
        this.spriteWidth = 199;
        this.spriteHeight = 230;
        this.deadHeight = 246;
        GameManager.Instance.bossMonster = this;
        this.tweenPos = base.GetComponent<TweenPosition>();
        this.bashPos = new Vector3(10f, 69f, 0f);
        this.width = 575;
        this.height = 373;
        this.skillRot = this.thisSprite.GetComponent<NGUI360TweenRotation>();
        this.deadPos = new Vector3(9f, 105f, 0f);
        // Its own bars stay hidden because Init shows the shared enemyhpGuage for this boss.
        this.hpback.gameObject.SetActive(false);
        this.hpguage.gameObject.SetActive(false);
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Per-spawn reset. It makes the boss ignore most status effects but not knockback or stun,
    /// clears all walk and chain state, shows the boss gauge and starts in SHOW with the breath
    /// clip.
    /// </summary>
    public override void Init()
    {
        base.Init();
        this.egnore_airborn = true;
        this.egnore_bloodloss = true;
        this.egnore_burn = true;
        this.egnore_freeze = true;
        this.egnore_icicle = true;
        this.egnore_knockback = false;
        this.egnore_poison = true;
        this.egnore_shork = true;
        this.egnore_stun = false;
        this.egnore_waterball = true;
        this.IamBoss = true;
        GameManager.Instance.isboss = base.gameObject;
        this.jumpMove = false;
        this.jumpAni = false;
        this.isHitDead = false;
        this.initattack = false;
        this.weakHP = 0f;
        this.weakMax = 100f;
        this.initloopTime = 0.05f;
        this.initSkillHit = false;
        // SHOW makes Update lower moveRootTrans from the 900 height that SetPosition gives it.
        this.state = BaseUnit.MonState.SHOW;
        this.walktype = -1;
        this.nextAttack = -1;
        this.nextAttackComplete = false;
        this.initattack = false;
        this.skillingCount = 0;
        this.nowSkillSet = -1;
        GameManager.Instance.enemyhpGuage.gameObject.SetActive(true);
        GameManager.Instance.enemyhpGuage.Init((int)this.maxhp, 5, this, null);
        GameManager.Instance.enemyhpGuage.SetWeakGuage(this.weakHP, this.weakMax);
        this.beforespeed = this.speed;
        this.loopTime = 0.05f;
        this.stateStr = "breath";
        this.num = 0;
        this.maxnum = this.breathnum;
        // Raised here and cleared by the SHOW branch of Update once the drop lands, or by
        // ChangeHide.
        GameManager.Instance.dontTouch = true;
        // First call comes 10 s after spawn, and GateProtected reschedules itself each time it
        // runs.
        base.Invoke("GateProtected", 10f);
    }

    private void GateProtected()
    {
        GameManager.Instance.GateProtected();
        base.Invoke("GateProtected", 10f);
    }

    /// <summary>
    /// Endless effect shown during HOLD. Every 0.02 s it turns the effect 200 degrees and changes
    /// its scale by 0.01, bouncing between roughly 0.9 and 1.1. FinishHold stops it by name.
    /// </summary>
    private IEnumerator GrogyAni()
    {
        this.waterballeffect.gameObject.SetActive(true);
        this.waterballeffect.SetSprite("grogy");
        this.waterballeffect.transform.localPosition = new Vector3(4f, 55f, 0f);
        float grogyspeed = -0.01f;
        while (true)
        {
            Vector3 grogyAnble = this.waterballeffect.transform.localEulerAngles;
            grogyAnble.z += 200f;
            this.waterballeffect.transform.localEulerAngles = grogyAnble;
            Vector3 grogyScale = this.waterballeffect.transform.localScale;
            grogyScale.x += grogyspeed;
            grogyScale.y += grogyspeed;
            // The sign flips only when the scale has passed a bound while still moving toward it,
            // so it cannot flip back and forth on consecutive steps.
            if (grogyScale.x < 0.9f && grogyspeed < 0f)
            {
                grogyspeed *= -1f;
            }
            if (grogyScale.x > 1.1f && grogyspeed > 0f)
            {
                grogyspeed *= -1f;
            }
            this.waterballeffect.transform.localScale = grogyScale;
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Places the boss on a grid cell. For example, column 2 gives x = 640 - 110 = 530, and row 7
    /// gives track 7 / 3 = 2 through integer division. The root is raised 900 so the SHOW state can
    /// drop it in.
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {
        this.pos = Vector3.zero;
        this.pos.x = 640 - 55 * _col;
        this.pos.y = GameManager.Instance.monTrackY[_row];
        this.moveRootTrans.localPosition = Vector3.up * 900f;
        this.row = _row;
        this.targetRow = _row;
        this.targetCol = _col;
        this.track = _row / 3;
        this.trans.localPosition = this.pos;
        this.SetSpriteDepth(false, -1);
        // A zero-duration tween from pos to pos makes the tween itself hold the new spot.
        this.tweenPos.ResetToBeginning();
        this.tweenPos.from = this.pos;
        this.tweenPos.to = this.pos;
        this.tweenPos.duration = 0f;
        this.tweenPos.PlayForward();
        this.SetTrackScale(this.pos);
    }

    /// <summary>
    /// Advances one frame every loopTime. Per-state clamps hold certain poses, set frames fire the
    /// attacks, and the end of a clip moves to nextState.
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        for (;;)
        {
            yield return new WaitForSeconds(this.loopTime);
            this.num++;
            // DEAD holds its last frame.
            if (this.state == BaseUnit.MonState.DEAD && this.num > this.maxnum)
            {
                this.num = this.maxnum;
            }
            // While airborne the clip holds frame 5 when airboneState is 0, and frame hitnum when
            // it is 1.
            if (this.state == BaseUnit.MonState.AIRBORNE)
            {
                if (this.num >= 5 && this.airboneState == 0)
                {
                    this.num = 5;
                }
                if (this.num >= this.hitnum && this.airboneState == 1)
                {
                    this.num = this.hitnum;
                }
            }
            // These control states freeze on frame 5 until the state changes.
            if (this.state == BaseUnit.MonState.KNOCKBACK && this.num > 5)
            {
                this.num = 5;
            }
            if (this.state == BaseUnit.MonState.STUN && this.num > 5)
            {
                this.num = 5;
            }
            if (this.state == BaseUnit.MonState.ICICLE && this.num > 5)
            {
                this.num = 5;
            }
            if (this.state == BaseUnit.MonState.WATERBALL && this.num > 5)
            {
                this.num = 5;
            }
            // Frames 0 to 7 are the wind-up. At frame 7 jumpMove takes over so Update starts the
            // flight, and after that the clip holds frame 7 until landing sets jumpAni again.
            if (this.state == BaseUnit.MonState.JUMP)
            {
                if (this.jumpAni && !this.jumpMove && this.num == 7)
                {
                    this.jumpAni = false;
                    this.jumpMove = true;
                }
                if (!this.jumpAni && this.num > 7)
                {
                    this.num = 7;
                }
            }
            // WAKE holds frame 5 until the root is back at zero height.
            if (this.state == BaseUnit.MonState.WAKE && this.num > 5 && this.moveRootTrans.localPosition != Vector3.zero)
            {
                this.num = 5;
            }
            // On frame 7 of the plain attack a bomb is placed 153 units left of the boss, on its
            // track, with a 180 by 90 collider and power GetFinalPower(0). If the pool returns -1
            // no bomb appears, but the code is still cleared.
            if (this.state == BaseUnit.MonState.ATTACK && this.num == this.attackCheckFrame)
            {
                if (this.helloPlayer)
                {
                    this.initattack = true;
                }
                this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                if (this.bulletNum != -1)
                {
                    this.SetTrack();
                    this.bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(this.bulletNum);
                    this.bulletBomb.Init(this.elemental, this.attackType, this, this.trans.localPosition + Vector3.left * 153f, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f, true, false, false);
                    this.bulletBomb.SetTargetInfo(this.bulletNum, "Monster", "NotMonsterFoot", true, this.GetFinalPower(0f), string.Empty, 0f, 0f);
                    this.bulletBomb.SetOpenCollider();
                    this.bulletBomb.SetTargetTrack(this.track);
                    this.bulletBomb.SetCollider(new Vector3(0f, 0f, 0f), new Vector3(180f, 90f, 1f));
                }
                // Clearing the code lets the BREATH branch of Update ask SelectAttack for the next
                // step of the chain.
                this.nextAttack = -1;
                this.nextAttackComplete = false;
            }
            // On frame 9 of SKILL1 it fires only for code 3: a bomb at GetFinalPower(1) plus a
            // second bomb with a 10-frame effect, zero power and a zero-size collider, turned 180
            // and offset.
            if (this.state == BaseUnit.MonState.SKILL1 && this.num == 9)
            {
                if (this.helloPlayer)
                {
                    this.initattack = true;
                }
                if (this.nextAttack == 3)
                {
                    this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                    if (this.bulletNum != -1)
                    {
                        this.SetTrack();
                        this.bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(this.bulletNum);
                        this.bulletBomb.Init(this.elemental, this.attackType, this, this.trans.localPosition + Vector3.left * 153f, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f, true, false, false);
                        this.bulletBomb.SetTargetInfo(this.bulletNum, "Monster", "NotMonsterFoot", true, this.GetFinalPower(1f), string.Empty, 0f, 0f);
                        this.bulletBomb.SetOpenCollider();
                        this.bulletBomb.SetTargetTrack(this.track);
                        this.bulletBomb.SetCollider(new Vector3(0f, 0f, 0f), new Vector3(180f, 90f, 1f));
                    }
                    this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                    if (this.bulletNum != -1)
                    {
                        this.SetTrack();
                        this.bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(this.bulletNum);
                        this.bulletBomb.Init(this.elemental, this.attackType, this, this.trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("char"), "fra_effect_", 10, 0.05f, true, false, false);
                        this.bulletBomb.SetTargetInfo(this.bulletNum, "Monster", "NotMonsterFoot", true, 0f, string.Empty, 0f, 0f);
                        this.bulletBomb.SetCloseCollider();
                        this.bulletBomb.SetAniNum(4);
                        this.bulletBomb.SetTurn(string.Empty, 180f);
                        this.bulletBomb.SetSpritePos(new Vector3(-300f, 100f, 0f));
                        this.bulletBomb.SetTargetTrack(this.track);
                        this.bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
                    }
                }
                this.nextAttack = -1;
                this.nextAttackComplete = false;
            }
            // On frame 9 of SKILL2 with code 1 it fires the same bomb as the plain attack.
            if (this.state == BaseUnit.MonState.SKILL2 && this.num == 9)
            {
                if (this.helloPlayer)
                {
                    this.initattack = true;
                }
                if (this.nextAttack == 1)
                {
                    this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                    if (this.bulletNum != -1)
                    {
                        this.SetTrack();
                        this.bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(this.bulletNum);
                        this.bulletBomb.Init(this.elemental, this.attackType, this, this.trans.localPosition + Vector3.left * 153f, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f, true, false, false);
                        this.bulletBomb.SetTargetInfo(this.bulletNum, "Monster", "NotMonsterFoot", true, this.GetFinalPower(0f), string.Empty, 0f, 0f);
                        this.bulletBomb.SetOpenCollider();
                        this.bulletBomb.SetTargetTrack(this.track);
                        this.bulletBomb.SetCollider(new Vector3(0f, 0f, 0f), new Vector3(180f, 90f, 1f));
                    }
                }
                this.nextAttack = -1;
                this.nextAttackComplete = false;
            }
            // Frame 12 of SKILL0 with code 2 starts the meteor coroutine, and the clip then
            // carries on into IDLE1.
            if (this.state == BaseUnit.MonState.SKILL0 && this.num == 12 && this.nextAttack == 2)
            {
                base.StartCoroutine("DeadKingAni");
            }
            // Frame 4 of each IDLE1 loop acts on codes 4 and 5. ChangeIdle1 sets nextState to
            // IDLE1, so the loop repeats until something sets nextState to BREATH.
            if (this.state == BaseUnit.MonState.IDLE1 && this.num == 4)
            {
                switch (this.nextAttack)
                {
                case 4:
                    // Code 4 summons a skeletonhead 82.5 units left of the boss on track
                    // recallTrack, at row recallTrack * 3 + 1 (track 2 gives row 7), and shakes
                    // the screen. When recallTrack reaches 4 the loop is sent back to BREATH.
                    MonsterManager.Instance.CreateMonster("monster_skeletonhead", new Vector3(this.trans.localPosition.x - 82.5f, GameManager.Instance.solidierTrackY[this.recallTrack], 0f), this.recallTrack * 3 + 1, false, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_skeletonhead"]]);
                    GameManager.Instance.Shake_Game.SetOption(10f, 1500f);
                    GameManager.Instance.Shake_Game.StartLTopRBottomShake(0.2f);
                    this.recallTrack++;
                    if (this.recallTrack == 4)
                    {
                        this.nextState = BaseUnit.MonState.BREATH;
                        this.nextAttack = -1;
                        this.nextAttackComplete = false;
                    }
                    break;
                case 5:
                {
                    // Code 5 copies the alive list into an array and adds the
                    // BOSS_SKELETON_DEADCURSE buff to each soldier in it, then returns to BREATH
                    // straight away.
                    BaseUnit[] list = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
                    GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(list);
                    for (int i = 0; i < list.Length; i++)
                    {
                        list[i].AddBuff(UnitBuffType.BOSS_SKELETON_DEADCURSE, 0f, 6f, false);
                    }
                    this.nextAttack = -1;
                    this.nextAttackComplete = false;
                    this.nextState = BaseUnit.MonState.BREATH;
                    break;
                }
                }
            }
            // At the end of a clip, a pending initattack sends the boss to a new spot through
            // InitAttack(true), and WALK is never entered without a walk type.
            if (this.num > this.maxnum)
            {
                this.num = 0;
                this.SetAttackPossibleInit();
                if (this.initattack)
                {
                    this.InitAttack(true, -1);
                }
                if (this.nextState == BaseUnit.MonState.WALK && this.walktype == -1)
                {
                    this.SelectWalkType(-1);
                }
                this.ChangeState(this.nextState, false);
            }
            // Frame names are stateStr, an underscore and num, for example "attack_7".
            this.thisSprite.SetSprite(this.stateStr + "_" + this.num);
            if (this.bashSpriteLife)
            {
                this.bashSprite.SetSprite(this.stateStr + "_" + this.num);
            }
        }
    }

    /// <summary>
    /// While isDeadKing is set, it spawns a meteor at a random cell every 0.2 s with power 0 and
    /// shakes the screen. The damage comes from the DeadKing_Damage ticks, the first one scheduled
    /// 1 s after the start.
    /// </summary>
    private IEnumerator DeadKingAni()
    {
        this.deadkingCount = 0;
        base.Invoke("DeadKing_Damage", 1f);
        this.isDeadKing = true;
        while (this.isDeadKing)
        {
            this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("meteo");
            if (this.bulletNum != -1)
            {
                // Random.Range with ints excludes its upper bound, so rows are 0 to 11 and columns
                // 0 to 17, which puts x between 640 and 640 - 935 = -295.
                this.randY = UnityEngine.Random.Range(0, 12);
                this.randX = UnityEngine.Random.Range(0, 18);
                this.pos = new Vector3(640 - this.randX * 55, GameManager.Instance.monTrackY[this.randY], 0f);
                this.bulletMeteo = GameManager.Instance.bulletMng.GetBulletMeteo(this.bulletNum);
                this.bulletMeteo.Init(typeElemental.FIRE, "m", null, this.pos, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "sword_full_dark", -1, 0f, false, false, false);
                this.bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f, 0, false);
                this.bulletMeteo.SetMeteo("charm", 0);
                this.bulletMeteo.SetSpeed(2000f);
                this.bulletMeteo.SetScale(0.8f);
                this.bulletMeteo.SetCloseCollider();
                this.bulletMeteo.SetEgnoreGate();
                this.bulletMeteo.SetMeteoNextName("sword_half_dark");
                this.bulletMeteo.SetTargetInfo(this.bulletNum, "Solidier", "NotMonsterShadow", true, 0f, string.Empty, 0f, 0f);
                this.bulletMeteo.SetCollider(Vector3.zero, Vector3.zero);
                GameManager.Instance.Shake_Game.SetOption(10f, 1500f);
                GameManager.Instance.Shake_Game.StartLTopRBottomShake(0.3f);
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Hits every living soldier once with GetFinalPower(0) as a "long" attack. It reschedules
    /// itself each second and stops after the third tick, so ticks land about 1, 2 and 3 s after
    /// the start.
    /// </summary>
    private void DeadKing_Damage()
    {
        // The loop runs over a copy, so changes made to the live list during Hit do not affect
        // which soldiers are visited.
        BaseUnit[] list = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
        GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(list);
        for (int i = 0; i < list.Length; i++)
        {
            list[i].GetComponent<BaseUnit>().Hit(this.elemental, this.GetFinalPower(0f), "Monster", "long", this.attackType, this, 0f, false, false, true);
        }
        this.deadkingCount++;
        if (this.deadkingCount == 3)
        {
            this.StopDeadKing();
        }
        else
        {
            base.Invoke("DeadKing_Damage", 1f);
        }
    }

    /// <summary>
    /// Ends the meteor loop at its next check, clears the chain, and sets nextState to BREATH so
    /// the IDLE1 loop ends when its clip finishes.
    /// </summary>
    private void StopDeadKing()
    {
        this.isDeadKing = false;
        this.SetClearAttack();
        this.nextState = BaseUnit.MonState.BREATH;
    }

    /// <summary>
    /// With hitchar true it picks a random spot: rand 2 to 5 gives x = 640 - 55 * rand, from 530
    /// down to 365 (for example rand 4 gives 420), and rand2 picks one of four soldier track
    /// heights. It only sets nextState; AnimationLoop performs the change. Otherwise SelectWalkType
    /// changes state directly, skipping type egnorewalk.
    /// </summary>
    private void InitAttack(bool hitchar, int egnorewalk)
    {
        this.rand = UnityEngine.Random.Range(2, 6);
        this.rand2 = UnityEngine.Random.Range(0, 4);
        this.initattack = false;
        this.SetClearAttack();
        if (hitchar)
        {
            this.dirPos = new Vector3(640 - this.rand * 55, GameManager.Instance.solidierTrackY[this.rand2], 0f);
            // Walk type 2 makes the WALK branch of Update call SetTrack each frame, so the track
            // follows the boss as its height changes.
            this.walktype = TRACKMOVE_UP;
            this.findOK = false;
            this.nextState = BaseUnit.MonState.WALK;
        }
        else
        {
            this.SelectWalkType(egnorewalk);
        }
        this.ClearEnemy();
        this.helloPlayer = false;
    }

    /// <summary>
    /// Starts the repeating attackloop clip used by codes 2, 4 and 5, and resets the summon track.
    /// </summary>
    public override bool ChangeIdle1()
    {
        if (this.state == BaseUnit.MonState.CHAOS || this.state == BaseUnit.MonState.JUMP || this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.BashScaleUp();
        this.stateStr = "attackloop";
        this.recallTrack = 0;
        this.maxnum = this.attackloopnum;
        this.nextState = BaseUnit.MonState.IDLE1;
        return true;
    }

    /// <summary>
    /// The attackidle clip leads into IDLE1, so codes 2, 4 and 5 all pass through the attackloop
    /// clip.
    /// </summary>
    public override bool ChangeSkill0()
    {
        if (this.state == BaseUnit.MonState.CHAOS || this.state == BaseUnit.MonState.JUMP || this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "attackidle";
        this.maxnum = this.attackidlenum;
        this.BashScaleUp();
        this.nextState = BaseUnit.MonState.IDLE1;
        return true;
    }

    /// <summary>
    /// The handwash clip, used by code 3, returns to BREATH when it ends.
    /// </summary>
    public override bool ChangeSkill1()
    {
        if (this.state == BaseUnit.MonState.CHAOS || this.state == BaseUnit.MonState.JUMP || this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "handwash";
        this.maxnum = this.handwashnum;
        this.BashScaleUp();
        this.nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    /// <summary>
    /// The attackgaro clip, used by code 1, returns to BREATH when it ends.
    /// </summary>
    public override bool ChangeSkill2()
    {
        if (this.state == BaseUnit.MonState.CHAOS || this.state == BaseUnit.MonState.JUMP || this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "attackgaro";
        this.maxnum = this.attackgaronum;
        this.BashScaleUp();
        this.nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    /// <summary>
    /// Same walk as ChangeWalk but the tween runs at three times the speed, and nextState is RUN.
    /// </summary>
    public override bool ChangeRun()
    {
        this.ChangeStateInit();
        this.stateStr = "walk";
        this.maxnum = this.walknum;
        this.nextState = BaseUnit.MonState.RUN;
        this.findOK = false;
        this.SetTweenPos(true);
        this.nextAttack = -1;
        this.nextAttackComplete = false;
        return true;
    }

    /// <summary>
    /// Starts a tween toward dirPos at normal speed and drops any pending code, so the walk has to
    /// finish before the next attack.
    /// </summary>
    public override bool ChangeWalk()
    {
        this.ChangeStateInit();
        this.stateStr = "walk";
        this.maxnum = this.walknum;
        this.nextState = BaseUnit.MonState.WALK;
        this.SetTweenPos(false);
        this.nextAttack = -1;
        this.nextAttackComplete = false;
        this.SetTrack();
        this.SetSpriteDepth(false, -1);
        return true;
    }

    /// <summary>
    /// Clamps the target x between -350 and the gate position minus 60, and faces the boss right (y
    /// -180) or left. Duration is distance / speed, or distance / (3 * speed) when running, with a
    /// floor of 0.5 s. With speed 100, a 220-unit walk takes 2.2 s and a 20-unit walk takes 0.5 s.
    /// </summary>
    private void SetTweenPos(bool _isRun)
    {
        if (this.dirPos.x < -350f)
        {
            this.dirPos.x = -350f;
        }
        else if (this.dirPos.x > GameManager.Instance.gateXpos[this.track] - 60f)
        {
            this.dirPos.x = GameManager.Instance.gateXpos[this.track] - 60f;
        }
        this.moveRot.ResetToBeginning();
        this.moveRot.from = Vector3.zero;
        if (this.trans.localPosition.x < this.dirPos.x)
        {
            this.moveRot.to = new Vector3(0f, -180f, 0f);
        }
        else
        {
            this.moveRot.to = Vector3.zero;
        }
        this.moveRot.duration = 0f;
        this.moveRot.PlayForward();
        this.tempf = Vector3.Distance(this.trans.localPosition, this.dirPos);
        if (_isRun)
        {
            this.tempf /= this.speed * 3f;
        }
        else
        {
            this.tempf /= this.speed;
        }
        if (this.tempf < 0.5f)
        {
            this.tempf = 0.5f;
        }
        this.pos = this.trans.localPosition;
        this.tweenPos.ResetToBeginning();
        this.tweenPos.from = this.pos;
        this.tweenPos.to = this.dirPos;
        this.tweenPos.duration = this.tempf;
        this.tweenPos.eventReceiver = base.gameObject;
        this.tweenPos.callWhenFinished = "PlayNextPattern";
        this.tweenPos.PlayForward();
        // When no distance is left, PlayNextPattern runs at once instead of waiting for the
        // tween's callback.
        if (this.pos == this.dirPos)
        {
            this.PlayNextPattern();
        }
    }

    /// <summary>
    /// Reacts only while bashping is set. It plays the hit clip, stops movement and skills, clears
    /// the chain and walk, goes to WAKE and adds 20 to the weak gauge. Otherwise it returns false
    /// and the boss keeps acting.
    /// </summary>
    public override bool ChangeHit()
    {
        if (this.state == BaseUnit.MonState.JUMP || this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        if (this.bashping)
        {
            this.ChangeStateInit();
            base.ChangeHit();
            this.stateStr = "hit";
            this.maxnum = this.hitnum;
            this.SetStop(true, string.Empty);
            this.StopSkillPing();
            this.SetClearAttack();
            this.SetClearWalk();
            this.nextState = BaseUnit.MonState.WAKE;
            this.weakHP += 20f;
            GameManager.Instance.enemyhpGuage.SetWeakGuage(this.weakHP, this.weakMax);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Plays the dead clip at half speed (loopTime 0.1), stops movement without resetting facing,
    /// and disables the body collider.
    /// </summary>
    public override bool ChangeDead()
    {
        this.ChangeStateInit();
        this.stateStr = "dead";
        this.maxnum = this.deadnum;
        this.loopTime = 0.1f;
        this.SetStop(false, string.Empty);
        this.StopSkillPing();
        this.SetClearAttack();
        this.SetClearWalk();
        this.bodyCollider.enabled = false;
        return true;
    }

    /// <summary>
    /// Plays the plain attack clip with movement stopped and facing reset, then returns to BREATH.
    /// </summary>
    public override bool ChangeAttack()
    {
        if (this.state == BaseUnit.MonState.CHAOS || this.state == BaseUnit.MonState.JUMP || this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "attack";
        this.maxnum = this.attacknum;
        this.SetStop(true, string.Empty);
        this.nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    /// <summary>
    /// Ends any running chain or pending code.
    /// </summary>
    private void SetClearAttack()
    {
        this.nextAttack = -1;
        this.skillingCount = 0;
        this.nowSkillSet = -1;
        this.nextAttackComplete = false;
    }

    /// <summary>
    /// A walktype of -1 makes the next entry into WALK pick a fresh walk.
    /// </summary>
    private void SetClearWalk()
    {
        this.walktype = -1;
        this.ClearEnemy();
    }

    /// <summary>
    /// Cancels a pending PlayNextPattern and disables the tween with its callback cleared, so a
    /// stopped walk cannot end itself later.
    /// </summary>
    private void SetStop(bool isRotationInit, string _funcName = "")
    {
        if (isRotationInit)
        {
            this.moveRot.ResetToBeginning();
            this.moveRot.from = Vector3.zero;
            this.moveRot.to = Vector3.zero;
            this.moveRot.duration = 0f;
            this.moveRot.PlayForward();
        }
        base.CancelInvoke("PlayNextPattern");
        this.tweenPos.callWhenFinished = string.Empty;
        this.tweenPos.enabled = false;
    }

    /// <summary>
    /// Sets up a parabolic jump toward dirPos. For example, a 400-unit move with a 100-unit height
    /// gap gives flight 400 / 800 = 0.5 s and apex time 0.25 s. The height is 150, raised to the
    /// minimum of 200, so fg = 400 / 0.0625 = 6400 and fv_y = sqrt(2 * 6400 * 200) = 1600.
    /// </summary>
    public override bool ChangeJump()
    {
        this.ChangeStateInit();
        this.stateStr = "jump";
        this.maxnum = this.jumpnum;
        this.SetTrack();
        this.tempEgnoreAirborn = true;
        this.jumpSpeed = 800f;
        this.loopTime = 0.03f;
        this.jumpMove = false;
        this.jumpAni = true;
        this.evade_startPos = this.trans.localPosition;
        this.evade_targetPos = this.dirPos;
        if (this.evade_targetPos.x < -295f)
        {
            this.evade_targetPos.x = -295f;
        }
        else if (this.evade_targetPos.x > GameManager.Instance.gateXpos[this.row / 3] - 60f)
        {
            this.evade_targetPos.x = -295f;
        }
        this.angle = DataBase.Instance.GetAngle(this.evade_startPos, this.evade_targetPos);
        this.tempf = Vector3.Distance(this.evade_startPos, this.evade_targetPos);
        this.tempf /= this.jumpSpeed;
        if (this.tempf <= 0.5f)
        {
            this.tempf = 0.5f;
            // Raises the speed so the flight lasts exactly 0.5 s; a 200-unit jump gets 400 units
            // per second.
            this.jumpSpeed = Vector3.Distance(this.evade_startPos, this.evade_targetPos) / this.tempf;
        }
        this.evade_fTime = 0f;
        this.evade_fmaxtime = this.tempf / 2f;
        // Adding the same offset to both points leaves their y difference unchanged, so only the
        // height gap sets the arc.
        Vector3 plusPos = new Vector3(640f, -360f, 0f);
        Vector3 targetPos = this.evade_targetPos + plusPos;
        Vector3 thisPos = this.evade_startPos + plusPos;
        if (thisPos.y > targetPos.y)
        {
            this.evade_fmaxheight = (thisPos.y - targetPos.y) * 1.5f;
        }
        else
        {
            this.evade_fmaxheight = (targetPos.y - thisPos.y) * 1.5f;
        }
        if (this.evade_fmaxheight < 200f)
        {
            this.evade_fmaxheight = 200f;
        }
        this.evade_fheight = this.evade_fmaxheight;
        // These two formulas make the height reach evade_fheight exactly at evade_fmaxtime,
        // because the rise time fv_y / fg equals 0.25 s in the example.
        this.evade_fg = 2f * this.evade_fheight / (this.evade_fmaxtime * this.evade_fmaxtime);
        this.evade_fv_y = Mathf.Sqrt(2f * this.evade_fg * this.evade_fheight);
        this.nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    /// <summary>
    /// Idle clip that loops into itself. It stops movement and clears the walk so the BREATH branch
    /// of Update chooses the next action.
    /// </summary>
    public override bool ChangeBreath()
    {
        this.ChangeStateInit();
        this.stateStr = "breath";
        this.maxnum = this.breathnum;
        this.SetStop(true, string.Empty);
        this.SetClearWalk();
        this.nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    /// <summary>
    /// Breath clip that leads into WALK, and clears dontTouch.
    /// </summary>
    public override bool ChangeHide()
    {
        this.ChangeStateInit();
        this.stateStr = "breath";
        this.maxnum = this.breathnum;
        GameManager.Instance.dontTouch = false;
        this.nextState = BaseUnit.MonState.WALK;
        return true;
    }

    /// <summary>
    /// Stuns the boss for 5 s. It stops all movement and skills, empties the weak gauge and starts
    /// the grogy effect; Hit triples damage while in HOLD.
    /// </summary>
    public override bool ChangeHold()
    {
        if (this.state == BaseUnit.MonState.JUMP || this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "hold";
        this.maxnum = this.holdnum;
        this.nextState = BaseUnit.MonState.HOLD;
        this.SetStop(true, string.Empty);
        this.StopSkillPing();
        this.SetClearAttack();
        this.SetClearWalk();
        this.weakHP = 0f;
        GameManager.Instance.enemyhpGuage.SetWeakGuage(this.weakHP, this.weakMax);
        base.Invoke("FinishHold", 5f);
        base.StartCoroutine("GrogyAni");
        return true;
    }

    /// <summary>
    /// Removes the effect, and unless the boss is dead it clears state and picks a walk other than
    /// type 1.
    /// </summary>
    private void FinishHold()
    {
        base.StopCoroutine("GrogyAni");
        this.waterballeffect.gameObject.SetActive(false);
        if (this.state == BaseUnit.MonState.DEAD)
        {
            return;
        }
        this.SetClearAttack();
        this.SetClearWalk();
        this.SelectWalkType(1);
    }

    /// <summary>
    /// Same reaction as ChangeHit, but it also requires isknockAir to be false.
    /// </summary>
    public override bool ChangeKnockBack()
    {
        if (this.state == BaseUnit.MonState.JUMP || this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        if (this.bashping && !this.isknockAir)
        {
            base.ChangeKnockBack();
            this.ChangeStateInit();
            this.stateStr = "hit";
            this.maxnum = this.hitnum;
            this.SetStop(true, string.Empty);
            this.StopSkillPing();
            this.SetClearAttack();
            this.SetClearWalk();
            this.nextState = BaseUnit.MonState.WAKE;
            this.weakHP += 20f;
            GameManager.Instance.enemyhpGuage.SetWeakGuage(this.weakHP, this.weakMax);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false, so airborne effects never change the boss's state here.
    /// </summary>
    public override bool ChangeAirborne()
    {
        return false;
    }

    public override bool ChangeStun()
    {
        if (this.state == BaseUnit.MonState.JUMP || this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        if (this.bashping)
        {
            base.ChangeStun();
            this.ChangeStateInit();
            this.stateStr = "hit";
            this.maxnum = this.hitnum;
            this.SetStop(true, string.Empty);
            this.StopSkillPing();
            this.SetClearAttack();
            this.SetClearWalk();
            this.nextState = BaseUnit.MonState.WAKE;
            this.weakHP += 20f;
            GameManager.Instance.enemyhpGuage.SetWeakGuage(this.weakHP, this.weakMax);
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
    /// A second wake request while already in WAKE is refused.
    /// </summary>
    public override bool ChangeWake()
    {
        if (this.state == BaseUnit.MonState.WAKE)
        {
            return false;
        }
        base.ChangeWake();
        this.ChangeStateInit();
        return true;
    }

    /// <summary>
    /// Per-frame decisions for the current state; AnimationLoop handles frame timing.
    /// </summary>
    private void Update()
    {
        this.BaseUpdate();
        switch (this.state)
        {
        case BaseUnit.MonState.BREATH:
            // A full weak gauge is checked before anything else.
            if (this.weakHP >= this.weakMax)
            {
                this.ChangeState(BaseUnit.MonState.HOLD, false);
            }
            else if (this.nextAttack == -1)
            {
                if (this.helloPlayer)
                {
                    this.ChangeState(BaseUnit.MonState.ATTACK, false);
                }
                else if (this.enemy == null && this.nowSkillSet == -1)
                {
                    this.SelectWalkType(-1);
                }
                else
                {
                    this.SelectAttack();
                }
            }
            else if (this.nextAttack == 0)
            {
                if (!this.bashping)
                {
                    this.ChangeState(BaseUnit.MonState.ATTACK, false);
                }
            }
            else if (this.nextAttack == 1)
            {
                if (!this.bashping)
                {
                    this.ChangeState(BaseUnit.MonState.SKILL2, false);
                }
            }
            else if (this.nextAttack == 2)
            {
                if (!this.bashping)
                {
                    this.ChangeState(BaseUnit.MonState.SKILL0, false);
                }
            }
            else if (this.nextAttack == 3)
            {
                if (!this.bashping)
                {
                    this.ChangeState(BaseUnit.MonState.SKILL1, false);
                }
            }
            else if (this.nextAttack == 4)
            {
                if (!this.bashping)
                {
                    this.ChangeState(BaseUnit.MonState.SKILL0, false);
                }
            }
            else if (this.nextAttack == 5)
            {
                if (!this.bashping)
                {
                    this.ChangeState(BaseUnit.MonState.SKILL0, false);
                }
            }
            else if (!this.bashping)
            {
                this.BashScaleUp();
                this.ChangeState(BaseUnit.MonState.ATTACK, false);
            }
            break;
        case BaseUnit.MonState.RUN:
            this.SetTrack();
            this.SetSpriteDepth(true, -1);
            break;
        case BaseUnit.MonState.WALK:
            // Only walk types 2 and 3 move vertically, so only they need the track updated each
            // frame.
            if (this.walktype == 2 || this.walktype == 3)
            {
                this.SetTrack();
            }
            if (this.weakHP >= this.weakMax)
            {
                this.ChangeState(BaseUnit.MonState.HOLD, false);
            }
            else if (this.nextAttack != -1)
            {
                this.ChangeState(BaseUnit.MonState.BREATH, false);
            }
            else if (this.helloPlayer)
            {
                this.ChangeState(BaseUnit.MonState.BREATH, false);
            }
            break;
        case BaseUnit.MonState.SHOW:
            // Drops the root at 2000 units per second scaled by gameTimeScale; from 900 that takes
            // about 0.45 s at scale 1. On landing it clears dontTouch and starts a walk.
            if (!this.isAround)
            {
                this.tempPos = this.moveRootTrans.localPosition;
                this.tempPos.y -= 2000f * Time.deltaTime * GameManager.Instance.gameTimeScale;
                if (this.tempPos.y <= 0f)
                {
                    this.tempPos.y = 0f;
                    this.isAround = true;
                    GameManager.Instance.dontTouch = false;
                    this.SelectWalkType(-1);
                }
                this.moveRootTrans.localPosition = this.tempPos;
            }
            break;
        case BaseUnit.MonState.JUMP:
            // The height formula returns to 0 at twice evade_fmaxtime, which equals the flight
            // time the ground motion needs, so landing comes after the apex when the height is
            // back at 0.
            if (this.evade_fTime > this.evade_fmaxtime && this.moveRootTrans.localPosition.y <= 0f)
            {
                if (this.jumpMove)
                {
                    this.moveRootTrans.localPosition = Vector3.zero;
                    this.SetTrack();
                    this.SetSpriteDepth(false, -1);
                    this.ChangeState(BaseUnit.MonState.BREATH, false);
                }
                this.jumpMove = false;
                this.jumpAni = true;
            }
            else if (this.jumpMove)
            {
                this.isSkillHit = false;
                this.evade_fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                this.pos = this.trans.localPosition;
                // The angle is converted to radians using 3.14 in place of pi, and the move per
                // frame is jumpSpeed * deltaTime along that direction.
                this.pos.x = Mathf.Cos(this.angle / 180f * 3.14f) * this.jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + this.pos.x;
                this.pos.y = Mathf.Sin(this.angle / 180f * 3.14f) * this.jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + this.pos.y;
                this.trans.localPosition = this.pos;
                this.SetTrackScale(this.pos);
                this.pos = this.moveRootTrans.localPosition;
                // Height from elapsed time, y = v * t - g * t * t / 2. In the example above: t =
                // 0.25 gives 400 - 200 = 200 (the apex), and t = 0.5 gives 800 - 800 = 0.
                this.pos.y = this.evade_fv_y * this.evade_fTime - 0.5f * this.evade_fg * this.evade_fTime * this.evade_fTime;
                this.moveRootTrans.localPosition = this.pos;
                this.SetSpriteDepth(true, -1);
            }
            break;
        case BaseUnit.MonState.DEAD:
            // A jump in progress keeps its arc after death and lands with the root at zero,
            // without any state change.
            if (this.evade_fTime > this.evade_fmaxtime && this.moveRootTrans.localPosition.y <= 0f)
            {
                if (this.jumpMove)
                {
                    this.moveRootTrans.localPosition = Vector3.zero;
                }
                this.jumpMove = false;
                this.jumpAni = true;
            }
            else if (this.jumpMove)
            {
                this.isSkillHit = false;
                this.evade_fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                this.pos = this.trans.localPosition;
                this.pos.x = Mathf.Cos(this.angle / 180f * 3.14f) * this.jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + this.pos.x;
                this.pos.y = Mathf.Sin(this.angle / 180f * 3.14f) * this.jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + this.pos.y;
                this.trans.localPosition = this.pos;
                this.SetTrackScale(this.pos);
                this.pos = this.moveRootTrans.localPosition;
                this.pos.y = this.evade_fv_y * this.evade_fTime - 0.5f * this.evade_fg * this.evade_fTime * this.evade_fTime;
                this.moveRootTrans.localPosition = this.pos;
                this.SetSpriteDepth(true, -1);
            }
            break;
        }
    }

    /// <summary>
    /// Tween-finish callback. It is ignored in DEAD and JUMP; otherwise it updates the track, sets
    /// findOK so CheckAttack may pick an attack, and goes to BREATH.
    /// </summary>
    private void PlayNextPattern()
    {
        if (this.state == BaseUnit.MonState.DEAD || this.state == BaseUnit.MonState.JUMP)
        {
            return;
        }
        this.SetTrack();
        this.SetClearWalk();
        this.findOK = true;
        this.ChangeState(BaseUnit.MonState.BREATH, false);
    }

    /// <summary>
    /// Draws walk types from 0 to 3, skipping egnorewalk and the previous type. Type 1 walks to x
    /// -350, type 0 walks 220 to the right capped at the gate, and types 2 and 3 jump to a
    /// neighbouring track.
    /// </summary>
    private void SelectWalkType(int egnorewalk = -1)
    {
        this.skillingCount = 0;
        this.nowSkillSet = -1;
        for (;;)
        {
            this.walktype = UnityEngine.Random.Range(0, 4);
            if (this.walktype == egnorewalk || this.walktype == this.beforeWalk)
            {
                continue;
            }
            // tempf holds whatever value was last written to it. When it is at or past the gate,
            // type 0 is refused and beforeWalk becomes 0, so later draws skip it too.
            if (this.walktype == 0 && this.tempf >= GameManager.Instance.gateXpos[this.track])
            {
                this.beforeWalk = 0;
                continue;
            }
            break;
        }
        this.beforeWalk = this.walktype;
        this.findOK = false;
        switch (this.walktype)
        {
        case 1:
            this.viewBack = false;
            this.findOK = true;
            this.tempf = -350f;
            this.dirPos = new Vector3(this.tempf, this.trans.localPosition.y, 0f);
            this.walkPos = this.dirPos;
            this.walktype = 1;
            this.state = BaseUnit.MonState.NONE;
            this.ChangeState(BaseUnit.MonState.WALK, false);
            break;
        case 0:
            this.viewBack = true;
            // For example, at x 300 with the gate at 450 the target is 520, which is capped to
            // 450.
            this.tempf = this.trans.localPosition.x + 220f;
            if (this.tempf > GameManager.Instance.gateXpos[this.track])
            {
                this.tempf = GameManager.Instance.gateXpos[this.track];
            }
            this.dirPos = new Vector3(this.tempf, this.trans.localPosition.y, 0f);
            this.walkPos = this.dirPos;
            this.walktype = 0;
            this.state = BaseUnit.MonState.NONE;
            this.ChangeState(BaseUnit.MonState.WALK, false);
            break;
        case 2:
            this.viewBack = false;
            // Track 0 always goes to 1 and track 3 to 2. Between them, type 2 goes to the lower
            // index and type 3 to the higher one.
            if (this.track == 0)
            {
                this.targetTrack = this.track + 1;
            }
            else if (this.track == 3)
            {
                this.targetTrack = this.track - 1;
            }
            else
            {
                this.targetTrack = this.track - 1;
            }
            this.tempf = GameManager.Instance.solidierTrackY[this.targetTrack];
            this.dirPos = new Vector3(this.trans.localPosition.x, this.tempf, 0f);
            this.walktype = 2;
            this.state = BaseUnit.MonState.NONE;
            this.ChangeState(BaseUnit.MonState.JUMP, false);
            break;
        case 3:
            this.viewBack = false;
            if (this.track == 0)
            {
                this.targetTrack = this.track + 1;
            }
            else if (this.track == 3)
            {
                this.targetTrack = this.track - 1;
            }
            else
            {
                this.targetTrack = this.track + 1;
            }
            this.tempf = GameManager.Instance.solidierTrackY[this.targetTrack];
            this.dirPos = new Vector3(this.trans.localPosition.x, this.tempf, 0f);
            this.walktype = 3;
            this.state = BaseUnit.MonState.NONE;
            this.ChangeState(BaseUnit.MonState.JUMP, false);
            break;
        }
    }

    /// <summary>
    /// Moves through the running set one code per call. For set {1, 0, 3}: code 1 runs SKILL2, then
    /// 0, then 3, and the fourth call passes the end, clears the set and starts a walk other than
    /// type 1.
    /// </summary>
    private void SelectAttack()
    {
        if (this.nowSkillSet != -1)
        {
            this.skillingCount++;
            if (this.skillingCount > this.skillSetList[this.nowSkillSet].Length - 1)
            {
                this.skillingCount = 0;
                this.nowSkillSet = -1;
                this.nextAttack = -1;
                this.nextAttackComplete = false;
                this.InitAttack(false, 1);
                return;
            }
            this.nextAttack = this.skillSetList[this.nowSkillSet][this.skillingCount];
        }
        // nextAttackComplete stops a code scheduled by Hit (2 or 5) from being replaced by a
        // random set.
        if (this.nowSkillSet == -1 && !this.nextAttackComplete)
        {
            this.rand = UnityEngine.Random.Range(0, this.skillSetList.Count);
            this.nowSkillSet = this.rand;
            this.skillingCount = 0;
            this.nextAttack = this.skillSetList[this.nowSkillSet][this.skillingCount];
            this.SetSkillPing(13, BaseUnit.MonState.BREATH);
            this.nextAttackComplete = true;
        }
        // Re-entering BREATH lets Update dispatch the chosen code.
        if (this.nextAttack != -1)
        {
            this.ChangeState(BaseUnit.MonState.BREATH, false);
        }
    }

    protected override void CheckAttack()
    {
        // Acts only after a walk has reached its end: it halts the tween and picks an attack.
        if (this.findOK)
        {
            this.tweenPos.enabled = false;
            this.SelectAttack();
        }
    }

    /// <summary>
    /// Triples damage in HOLD. While bashping is set, a matching element ends it and adds 20 to the
    /// weak gauge. With no skill pending, two separate 10 percent rolls can schedule DeadKing (2)
    /// and DeadCurse (5); if both pass, 5 wins but both cooldowns start.
    /// </summary>
    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
        this.nowHP = this.hp;
        if (this.state == BaseUnit.MonState.HOLD)
        {
            _damage *= 3f;
        }
        if (this.bashping)
        {
            // Matching pairs, attack element against the boss element: AIR against EARTH, EARTH
            // against WATER, FIRE against AIR and WATER against FIRE.
            switch (elem)
            {
            case typeElemental.AIR:
                if (this.elemental == typeElemental.EARTH)
                {
                    this.isSkillHit = true;
                }
                break;
            case typeElemental.EARTH:
                if (this.elemental == typeElemental.WATER)
                {
                    this.isSkillHit = true;
                }
                break;
            case typeElemental.FIRE:
                if (this.elemental == typeElemental.AIR)
                {
                    this.isSkillHit = true;
                }
                break;
            case typeElemental.WATER:
                if (this.elemental == typeElemental.FIRE)
                {
                    this.isSkillHit = true;
                }
                break;
            }
            if (this.isSkillHit)
            {
                this.bashping = false;
                this.StopSkillPing();
                this.weakHP += 20f;
                GameManager.Instance.enemyhpGuage.SetWeakGuage(this.weakHP, this.weakMax);
            }
        }
        else if (this.nowSkillSet == -1 && this.nextAttack == -1)
        {
            this.rand = UnityEngine.Random.Range(0, 100);
            if (this.rand < 10 && this.skillcool_deadking)
            {
                this.nextAttack = 2;
                this.nextAttackComplete = true;
                this.skillcool_deadking = false;
                base.Invoke("SkillCool_DeadKing", 10f);
            }
            this.rand = UnityEngine.Random.Range(0, 100);
            if (this.rand < 10 && this.skillcool_deadcurse)
            {
                this.nextAttack = 5;
                this.nextAttackComplete = true;
                this.skillcool_deadcurse = false;
                base.Invoke("SkillCool_DeadCurse", 10f);
            }
        }
        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
        // Reports the actual loss; a drop from 1000 to 940 reports 60.
        GameManager.Instance.EnemyHit(this.nowHP - this.hp);
    }

    private void SkillCool_DeadKing()
    {
        this.skillcool_deadking = true;
    }

    private void SkillCool_DeadCurse()
    {
        this.skillcool_deadcurse = true;
    }
}
