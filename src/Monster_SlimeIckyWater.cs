/*
 * A slime enemy whose behaviour is split between a frame-stepping coroutine and a per-frame Update
 * state switch. Each Change* override sets the sprite prefix (stateStr), frame count (maxnum) and
 * the state to enter after the last frame (nextState). AnimationLoop advances frames, fires
 * attack, fury and jump events on fixed frames, and moves to nextState when frames run out. Update
 * chooses attacks in BREATH, walks left in WALK, and moves the unit along parabolic arcs in SKILL0
 * (a sidestep jump after every attack, ending in a ground bomb) and JUMP (the entry hop set up by
 * SetPositionNow). Hit may request fury, which is carried out through BREATH, then SKILL1, and
 * ended by FinishFury.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monster_SlimeIckyWater : BaseMonster
{
    private float hitMove;

    /// <summary>
    /// True while a SKILL0 jump is moving the unit. AnimationLoop sets it at frame 4 and Update
    /// clears it on landing.
    /// </summary>
    private bool jumpMove;

    /// <summary>
    /// True while the SKILL0 take-off or landing frames may play. While it is false, AnimationLoop
    /// holds the sprite at frame 4 for the whole flight.
    /// </summary>
    private bool jumpAni;

    /// <summary>
    /// Direction in degrees from StartPos to TargetPos, used for the ground motion of a SKILL0
    /// jump.
    /// </summary>
    private float angle;

    /// <summary>
    /// Ground speed of a SKILL0 jump: 800, or lowered for short hops so the jump still lasts 0.5
    /// seconds.
    /// </summary>
    private float jumpSpeed;

    private Vector3 evadePos;

    /// <summary>
    /// Set by Hit when the fury roll succeeds, and used up by SetFury in BREATH or WALK.
    /// </summary>
    private bool callFury;

    private bool fury;

    /// <summary>
    /// Peak height of the current arc. It is recomputed by both ChangeSkill0 and SetPositionNow.
    /// </summary>
    private float fmaxheight = 20f;

    private Bullet_Bomb bulletBomb;

    private Vector3 StartPos;

    private Vector3 TargetPos;

    /// <summary>
    /// Arc parameters shared by SKILL0 and JUMP: horizontal speed, initial upward speed and
    /// gravity. They are chosen so the apex is reached at fmaxtime.
    /// </summary>
    private float fv_x;

    private float fv_y;

    private float fg;

    private float fendtime;

    private float fheight;

    private float fendheight;

    private float fmaxtime;

    private float fTime;

    private Vector3 tempTargetPos;

    private Vector3 tempStartPos;

    /// <summary>
    /// Offset added to StartPos and TargetPos before heights are compared. Only differences of the
    /// shifted values are used.
    /// </summary>
    private Vector3 halfPos = new Vector3(640f, -360f, 0f);

    /// <summary>
    /// Coefficients of the quadratic that SetPositionNow solves for the landing time.
    /// </summary>
    private float fa;

    private float fb;

    private float fc;

    /// <summary>
    /// One-time setup: sets the sprite collection, frame counts and collider size, then leaves the
    /// object inactive until it is spawned.
    /// </summary>
    public override void OnceInit()
    {
        base.OnceInit();
        this.callCheckEnemy = true;
        this.airType = "short";
        this.tribeType = UnitTribe.SLIME;
        this.attackLength = "short";
        this.monNameStr = "slimeickywater";
        // Changes the shader on every material of the shared collection, so every sprite that uses
        // this collection is affected.
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials.Length; i++)
        {
            DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
        this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
        this.knockNextState = BaseUnit.MonState.WALK;
        this.attackCheckFrame = 8;
        this.walknum = 13;
        this.hitnum = 9;
        this.attacknum = 13;
        this.breathnum = 13;
        this.spriteWidth = 78;
        this.spriteHeight = 90;
        this.thisSprite = this.moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
        this.width = 160;
        this.height = 145;
        this.deadPos = new Vector3(3f, 33f, 0f);
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on each spawn. The fury and jump flags are cleared here so a reused unit does not start
    /// mid-jump or in fury.
    /// </summary>
    public override void Init()
    {
        base.Init();
        this.initloopTime = 0.05f;
        this.initSkillHit = true;
        base.thisSprite.gameObject.SetActive(true);
        base.thisSprite.color = Color.white;
        this.nextAttack = -1;
        this.fury = false;
        this.callFury = false;
        this.jumpMove = false;
        this.jumpAni = false;
        base.bodyCollider.enabled = true;
        AudioManager.Instance.Play(48, false, "voice", 3, -1, false, 0f);
    }

    /// <summary>
    /// Runs through Invoke after fury_time, or directly from the disabling states. It clears only
    /// the flags; it does not remove the buffs added at SKILL1 frame 7.
    /// </summary>
    private void FinishFury()
    {
        base.isSkillHit = false;
        this.callFury = false;
        this.fury = false;
    }

    /// <summary>
    /// On each tick of loopTime, the loop increments num, clamps it per state, fires frame events,
    /// and on overflow changes state. It then shows the sprite named stateStr + "_" + num, for
    /// example "walk_3".
    /// </summary>
    protected override IEnumerator AnimationLoop()
    {
        for (; ; )
        {
            yield return new WaitForSeconds(this.loopTime);
            this.num++;
            if (base.state == BaseUnit.MonState.AIRBORNE)
            {
                // While airborne, frames stop at 5 in airboneState 0 and at the last hit frame in
                // airboneState 1.
                if (this.num >= 5 && this.airboneState == 0)
                {
                    this.num = 5;
                }
                if (this.num >= this.hitnum && this.airboneState == 1)
                {
                    this.num = this.hitnum;
                }
            }
            // Knockback, stun, icicle and waterball all freeze on frame 5. They never reach maxnum
            // here, so leaving these states is up to other code.
            if (base.state == BaseUnit.MonState.KNOCKBACK && this.num > 5)
            {
                this.num = 5;
            }
            if (base.state == BaseUnit.MonState.STUN && this.num > 5)
            {
                this.num = 5;
            }
            if (base.state == BaseUnit.MonState.ICICLE && this.num > 5)
            {
                this.num = 5;
            }
            if (base.state == BaseUnit.MonState.WATERBALL && this.num > 5)
            {
                this.num = 5;
            }
            // SKILL0 plays frames 1 to 4 as take-off, then hands motion to Update by setting
            // jumpMove. From then on num is held at 4. After landing sets jumpAni again, frames 5
            // to walknum play and the loop moves to nextState (WALK).
            if (base.state == BaseUnit.MonState.SKILL0)
            {
                if (this.jumpAni && !this.jumpMove && this.num == 4)
                {
                    this.jumpAni = false;
                    this.jumpMove = true;
                    this.nextAttackComplete = false;
                }
                if (!this.jumpAni && this.num > 4)
                {
                    this.num = 4;
                }
            }
            // Waking holds frame 5 until the moveRoot offset has returned to zero.
            if (base.state == BaseUnit.MonState.WAKE && this.num > 5 && this.moveRootTrans.localPosition != Vector3.zero)
            {
                this.num = 5;
            }
            // Fury takes effect on frame 7 of SKILL1. Speed and power buffs are added for
            // fury_time, and FinishFury is scheduled for the same delay.
            if (base.state == BaseUnit.MonState.SKILL1 && this.num == 7)
            {
                this.nextAttack = -1;
                this.nextAttackComplete = false;
                this.AddBuff(UnitBuffType.MOVESPEED_PER, DataBase.Instance.monSkillData["fury_speed"], DataBase.Instance.monSkillData["fury_time"], true);
                this.AddBuff(UnitBuffType.POWER_PER, DataBase.Instance.monSkillData["fury_power"], DataBase.Instance.monSkillData["fury_time"], true);
                base.Invoke("FinishFury", DataBase.Instance.monSkillData["fury_time"]);
                this.nextAttack = -1;
                this.nextAttackComplete = false;
            }
            if (base.state == BaseUnit.MonState.ATTACK)
            {
                // The hit lands on attackCheckFrame (8). The bash skill value is passed only when
                // a bash was queued, otherwise 0. nextAttack is reset so the next BREATH rolls
                // again.
                if (this.num == this.attackCheckFrame)
                {
                    AudioManager.Instance.Play(49, false, "voice", 3, -1, false, 0f);
                    float _damage = (!this.bash) ? 0f : DataBase.Instance.monSkillData["bash"];
                    this.Attack(_damage);
                    this.bash = false;
                    this.attackPossible = false;
                    this.SetAttackPossibleInit();
                    this.nextAttack = -1;
                    this.nextAttackComplete = false;
                }
            }
            // After the last frame, HIT goes to WALK when there is no enemy and to BREATH when
            // there is one. Every other state goes to its nextState.
            if (this.num > this.maxnum)
            {
                this.num = 0;
                this.SetAttackPossibleInit();
                if (base.state == BaseUnit.MonState.HIT)
                {
                    if (base.enemy == null)
                    {
                        this.ChangeState(BaseUnit.MonState.WALK, false);
                    }
                    else
                    {
                        this.ChangeState(BaseUnit.MonState.BREATH, false);
                    }
                }
                else
                {
                    this.ChangeState(this.nextState, false);
                }
            }
            this.thisSprite.SetSprite(this.stateStr + "_" + this.num);
        }
    }

    /// <summary>
    /// This monster has no idle states, so both idle requests are refused.
    /// </summary>
    public override bool ChangeIdle0()
    {
        return false;
    }

    public override bool ChangeIdle1()
    {
        return false;
    }

    /// <summary>
    /// Walking loops its own animation; the left-ward motion itself is done in Update.
    /// </summary>
    public override bool ChangeWalk()
    {
        this.ChangeStateInit();
        this.stateStr = "walk";
        this.maxnum = this.walknum;
        this.nextState = BaseUnit.MonState.WALK;
        this.nextAttack = -1;
        this.nextAttackComplete = false;
        this.SetTrack();
        this.SetSpriteDepth(false, -1);
        return true;
    }

    /// <summary>
    /// Refused while already airborne, waking or disabled. Otherwise the hit frames play, then
    /// WAKE, and any fury is ended at once along with its pending timer.
    /// </summary>
    public override bool ChangeKnockBack()
    {
        if (base.state == BaseUnit.MonState.AIRBORNE || base.state == BaseUnit.MonState.WAKE || base.state == BaseUnit.MonState.KNOCKBACK || base.state == BaseUnit.MonState.WATERBALL || base.state == BaseUnit.MonState.STUN || base.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        base.ChangeKnockBack();
        this.stateStr = "hit";
        this.maxnum = this.hitnum;
        this.nextState = BaseUnit.MonState.WAKE;
        base.CancelInvoke("FinishFury");
        this.FinishFury();
        return true;
    }

    /// <summary>
    /// Entered from SetPositionNow. The walk frames loop because nextState is JUMP, while Update
    /// moves the unit and switches to WALK on landing.
    /// </summary>
    public override bool ChangeJump()
    {
        this.ChangeStateInit();
        this.stateStr = "walk";
        this.maxnum = this.walknum;
        base.isSkillHit = false;
        base.tempEgnoreAirborn = true;
        this.nextState = BaseUnit.MonState.JUMP;
        return true;
    }

    /// <summary>
    /// Sets up the sidestep jump to a neighbouring track. It is refused while jumping, airborne,
    /// waking or disabled.
    /// </summary>
    public override bool ChangeSkill0()
    {
        if (base.state == BaseUnit.MonState.JUMP || base.state == BaseUnit.MonState.AIRBORNE || base.state == BaseUnit.MonState.WAKE || base.state == BaseUnit.MonState.KNOCKBACK || base.state == BaseUnit.MonState.WATERBALL || base.state == BaseUnit.MonState.STUN || base.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "walk";
        this.maxnum = this.walknum;
        base.isSkillHit = false;
        base.tempEgnoreAirborn = true;
        this.loopTime = 0.04f;
        this.jumpMove = false;
        this.jumpAni = true;
        this.SetTrack();
        // Tracks 0 and 3 always step inward (to 1 and 2). Any other track picks the track above or
        // below at random, for example track 2 becomes 1 or 3.
        if (this.track == 0)
        {
            this.rand = 1;
        }
        else if (this.track == 3)
        {
            this.rand = 2;
        }
        else
        {
            this.rand = UnityEngine.Random.Range(0, 2);
            if (this.rand == 0)
            {
                this.rand = this.track - 1;
            }
            else
            {
                this.rand = this.track + 1;
            }
        }
        this.evadePos.x = this.trans.localPosition.x;
        this.evadePos.y = GameManager.Instance.solidierTrackY[this.rand];
        this.evadePos.z = 0f;
        this.jumpSpeed = 800f;
        this.StartPos = this.trans.localPosition;
        this.TargetPos = this.evadePos;
        // The landing x keeps the current x but is clamped between -295 and 60 short of the gate
        // for this row's group (row / 3).
        if (this.TargetPos.x < -295f)
        {
            this.TargetPos.x = -295f;
        }
        else if (this.TargetPos.x > GameManager.Instance.gateXpos[this.row / 3] - 60f)
        {
            this.TargetPos.x = GameManager.Instance.gateXpos[this.row / 3] - 60f;
        }
        base.isSkillHit = false;
        this.angle = DataBase.Instance.GetAngle(this.StartPos, this.TargetPos);
        // The jump lasts distance / 800 seconds, but never less than 0.5. For example, a 300-unit
        // hop would take 0.375 s, so it is raised to 0.5 s and the speed becomes 600.
        this.tempf = Vector3.Distance(this.StartPos, this.TargetPos);
        this.tempf /= this.jumpSpeed;
        if (this.tempf <= 0.5f)
        {
            this.tempf = 0.5f;
            this.jumpSpeed = Vector3.Distance(this.StartPos, this.TargetPos) / this.tempf;
        }
        this.fTime = 0f;
        // The apex comes at half the travel time, so the vertical arc returns to 0 when the ground
        // motion ends.
        this.fmaxtime = this.tempf / 2f;
        Vector3 vector = new Vector3(640f, -360f, 0f);
        Vector3 a = this.TargetPos + vector;
        Vector3 a2 = this.StartPos + vector;
        // The peak height is 1.5 times the vertical gap between tracks, with a minimum of 200. For
        // example, a gap of 80 gives 120, which is raised to 200.
        if (a2.y > a.y)
        {
            this.fmaxheight = (a2.y - a.y) * 1.5f;
        }
        else
        {
            this.fmaxheight = (a.y - a2.y) * 1.5f;
        }
        if (this.fmaxheight < 200f)
        {
            this.fmaxheight = 200f;
        }
        this.fheight = this.fmaxheight;
        // These give an apex of fheight at fmaxtime. For a 600-unit hop: fmaxtime = 0.375, fg ≈
        // 2844 and fv_y ≈ 1067.
        this.fg = 2f * this.fheight / (this.fmaxtime * this.fmaxtime);
        this.fv_y = Mathf.Sqrt(2f * this.fg * this.fheight);
        this.nextState = BaseUnit.MonState.WALK;
        return true;
    }

    /// <summary>
    /// The fury roar uses the breath frames; its buffs are applied at frame 7 by AnimationLoop.
    /// </summary>
    public override bool ChangeSkill1()
    {
        this.ChangeStateInit();
        this.stateStr = "breath";
        this.maxnum = this.breathnum;
        base.isSkillHit = false;
        this.nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    public override void HitSound()
    {
        AudioManager.Instance.Play(50, false, "voice", 3, -1, false, 0f);
    }

    public override bool ChangeHit()
    {
        if (base.state == BaseUnit.MonState.AIRBORNE || base.state == BaseUnit.MonState.WAKE || base.state == BaseUnit.MonState.KNOCKBACK || base.state == BaseUnit.MonState.WATERBALL || base.state == BaseUnit.MonState.STUN || base.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "hit";
        this.maxnum = this.hitnum;
        this.nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    /// <summary>
    /// Hides the sprite, turns off the collider, and adds one to both hunt counters.
    /// </summary>
    public override bool ChangeDead()
    {
        this.ChangeStateInit();
        base.ChangeDead();
        base.thisSprite.gameObject.SetActive(false);
        base.bodyCollider.enabled = false;
        GameManager.Instance.AddSupportHunt("slimewater", 1);
        GameManager.Instance.AddMainHunt("slime", 1);
        return true;
    }

    /// <summary>
    /// Refused while airborne, waking or disabled. A bash is used when SelectAttack queued
    /// nextAttack 1. Every attack is followed by a SKILL0 sidestep jump.
    /// </summary>
    public override bool ChangeAttack()
    {
        if (base.state == BaseUnit.MonState.AIRBORNE || base.state == BaseUnit.MonState.WAKE || base.state == BaseUnit.MonState.KNOCKBACK || base.state == BaseUnit.MonState.WATERBALL || base.state == BaseUnit.MonState.STUN || base.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "attack";
        this.maxnum = this.attacknum;
        this.bash = false;
        if (this.nextAttack == 1)
        {
            this.bash = true;
            this.BashScaleUp();
        }
        this.nextState = BaseUnit.MonState.SKILL0;
        return true;
    }

    public override bool ChangeBreath()
    {
        this.ChangeStateInit();
        this.stateStr = "breath";
        this.maxnum = this.breathnum;
        this.nextState = BaseUnit.MonState.BREATH;
        return true;
    }

    /// <summary>
    /// Same guard as hit. Motion comes from the base AirboneMove coroutine, and the unit returns to
    /// WALK afterwards.
    /// </summary>
    public override bool ChangeAirborne()
    {
        if (base.state == BaseUnit.MonState.AIRBORNE || base.state == BaseUnit.MonState.WAKE || base.state == BaseUnit.MonState.KNOCKBACK || base.state == BaseUnit.MonState.WATERBALL || base.state == BaseUnit.MonState.STUN || base.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "hit";
        this.maxnum = this.hitnum;
        this.nextState = BaseUnit.MonState.WALK;
        base.StartCoroutine("AirboneMove");
        return true;
    }

    /// <summary>
    /// Stun, icicle and waterball share the knockback pattern: the same guard, hit frames, then
    /// WAKE, and fury is cancelled.
    /// </summary>
    public override bool ChangeStun()
    {
        if (base.state == BaseUnit.MonState.AIRBORNE || base.state == BaseUnit.MonState.WAKE || base.state == BaseUnit.MonState.KNOCKBACK || base.state == BaseUnit.MonState.WATERBALL || base.state == BaseUnit.MonState.STUN || base.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "hit";
        this.maxnum = this.hitnum;
        this.nextState = BaseUnit.MonState.WAKE;
        base.CancelInvoke("FinishFury");
        this.FinishFury();
        return true;
    }

    public override bool ChangeIcicle()
    {
        if (base.state == BaseUnit.MonState.AIRBORNE || base.state == BaseUnit.MonState.WAKE || base.state == BaseUnit.MonState.KNOCKBACK || base.state == BaseUnit.MonState.WATERBALL || base.state == BaseUnit.MonState.STUN || base.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "hit";
        this.maxnum = this.hitnum;
        this.nextState = BaseUnit.MonState.WAKE;
        base.CancelInvoke("FinishFury");
        this.FinishFury();
        return true;
    }

    public override bool ChangeWaterBall()
    {
        if (base.state == BaseUnit.MonState.AIRBORNE || base.state == BaseUnit.MonState.WAKE || base.state == BaseUnit.MonState.KNOCKBACK || base.state == BaseUnit.MonState.WATERBALL || base.state == BaseUnit.MonState.STUN || base.state == BaseUnit.MonState.ICICLE)
        {
            return false;
        }
        this.ChangeStateInit();
        this.stateStr = "hit";
        this.maxnum = this.hitnum;
        this.nextState = BaseUnit.MonState.WAKE;
        base.CancelInvoke("FinishFury");
        this.FinishFury();
        return true;
    }

    /// <summary>
    /// Only re-entry into WAKE is refused. The base class sets up the wake animation.
    /// </summary>
    public override bool ChangeWake()
    {
        if (base.state == BaseUnit.MonState.WAKE)
        {
            return false;
        }
        this.ChangeStateInit();
        base.ChangeWake();
        return true;
    }

    /// <summary>
    /// Queues the fury roar as nextAttack 2. Setting nextAttackComplete stops SelectAttack from
    /// re-rolling. In BREATH the roar starts once bashping is clear.
    /// </summary>
    private void SetFury()
    {
        this.callFury = false;
        this.fury = true;
        this.nextAttack = 2;
        this.nextAttackComplete = true;
        this.SetSkillPing(3, BaseUnit.MonState.BREATH);
    }

    /// <summary>
    /// A fury roll happens only when no fury is pending and buffList is empty. The roll is 0 to 99
    /// against the percentage in monHaveList, so a value of 20 succeeds on 20 of 100 rolls; NOSKILL
    /// blocks it. The base Hit always runs afterwards.
    /// </summary>
    public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
    {
        if (!this.callFury && this.buffList.Count == 0)
        {
            this.rand = UnityEngine.Random.Range(0, 100);
            if (!this.callFury && this.rand < DataBase.Instance.monHaveList[this.monNameStr + "_fury"] && !this.IsBuff(UnitBuffType.NOSKILL))
            {
                this.callFury = true;
            }
        }
        base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
    }

    private void Update()
    {
        base.BaseUpdate();
        // Only BREATH, WALK, SKILL0 and JUMP have per-frame logic; the other states are driven by
        // AnimationLoop and the base class.
        switch (base.state)
        {
            case BaseUnit.MonState.BREATH:
                // A pending fury always takes priority over choosing a normal attack.
                if (this.callFury)
                {
                    this.SetFury();
                }
                else if (this.nextAttack == -1)
                {
                    if (base.attackPossible)
                    {
                        if (base.helloPlayer)
                        {
                            this.ChangeState(BaseUnit.MonState.ATTACK, false);
                        }
                        else if (base.enemy == null)
                        {
                            this.nextState = BaseUnit.MonState.WALK;
                        }
                        else
                        {
                            this.SelectAttack();
                        }
                    }
                    else if (base.enemy == null && !base.helloPlayer)
                    {
                        this.ChangeState(BaseUnit.MonState.WALK, false);
                    }
                }
                else if (this.nextAttack == 1)
                {
                    if (!this.bashping)
                    {
                        this.ChangeState(BaseUnit.MonState.ATTACK, false);
                    }
                }
                else if (this.nextAttack == 2)
                {
                    if (!this.bashping)
                    {
                        this.ChangeState(BaseUnit.MonState.SKILL1, false);
                    }
                }
                else if (this.nextAttack == 0)
                {
                    if (base.attackPossible)
                    {
                        this.ChangeState(BaseUnit.MonState.ATTACK, false);
                    }
                }
                break;
            case BaseUnit.MonState.WALK:
                // Any enemy or helloPlayer stops the walk. A pending fury also switches to BREATH
                // first, so SetFury's ping ends in BREATH.
                if (base.enemy || base.helloPlayer)
                {
                    this.ChangeState(BaseUnit.MonState.BREATH, false);
                }
                else if (this.callFury)
                {
                    this.ChangeState(BaseUnit.MonState.BREATH, false);
                    this.SetFury();
                }
                else
                {
                    // Moves left at speed × gameTimeScale per second, stopping at x = -350 on
                    // every stage except "infinity".
                    this.pos = this.trans.localPosition;
                    this.pos.x -= Time.deltaTime * this.speed * GameManager.Instance.gameTimeScale;
                    if (DataBase.Instance.selectstage != "infinity" && this.pos.x < -350f)
                    {
                        this.pos.x = -350f;
                    }
                    this.trans.localPosition = this.pos;
                }
                break;
            case BaseUnit.MonState.SKILL0:
                // Landing happens once the apex time has passed and the vertical offset is back at
                // or below 0. The bomb is spawned only if this jump actually moved (jumpMove), so
                // later frames in this branch do nothing.
                if (this.fTime > this.fmaxtime)
                {
                    if (this.moveRootTrans.localPosition.y <= 0f)
                    {
                        if (this.jumpMove)
                        {
                            this.moveRootTrans.localPosition = Vector3.zero;
                            this.SetTrack();
                            this.SetSpriteDepth(false, -1);
                            // ActiveBullet returns -1 when no bomb can be activated, and then the
                            // landing deals no damage. Otherwise a 110 × 70 collider is opened at
                            // the landing spot, with power from the jumpattack skill value.
                            this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                            if (this.bulletNum != -1)
                            {
                                this.bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(this.bulletNum);
                                this.bulletBomb.Init(base.elemental, base.attackType, this, this.trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f, true, false, false);
                                this.bulletBomb.SetTargetInfo(this.bulletNum, "Monster", "NotMonsterFoot", true, base.GetFinalPower(DataBase.Instance.monSkillData["jumpattack"]), string.Empty, 0f, 0f);
                                this.bulletBomb.SetOpenCollider();
                                this.bulletBomb.SetCollider(new Vector3(0f, 0f, 0f), new Vector3(110f, 70f, 1f));
                                this.bulletBomb.SetEgnoreGate();
                            }
                            this.nextAttack = -1;
                            this.nextAttackComplete = false;
                        }
                        // Setting jumpAni lets AnimationLoop play the landing frames and then
                        // switch to WALK.
                        this.jumpMove = false;
                        this.jumpAni = true;
                        return;
                    }
                }
                if (this.jumpMove)
                {
                    base.isSkillHit = false;
                    this.fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                    this.pos = this.trans.localPosition;
                    // The angle is turned into radians (using 3.14) to move the ground position
                    // along the StartPos-to-TargetPos line.
                    this.pos.x = Mathf.Cos(this.angle / 180f * 3.14f) * this.jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + this.pos.x;
                    this.pos.y = Mathf.Sin(this.angle / 180f * 3.14f) * this.jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + this.pos.y;
                    this.trans.localPosition = this.pos;
                    this.SetTrackScale(this.pos);
                    this.pos = this.moveRootTrans.localPosition;
                    // Height goes on moveRoot rather than trans, so track scale and sprite depth
                    // follow the ground position while the sprite rises and falls.
                    this.pos.y = this.fv_y * this.fTime - 0.5f * this.fg * this.fTime * this.fTime;
                    this.moveRootTrans.localPosition = this.pos;
                    this.SetSpriteDepth(false, -1);
                }
                break;
            case BaseUnit.MonState.JUMP:
                // The JUMP arc is applied to trans itself. It ends once the apex time has passed
                // and y has come down to the target row.
                if (this.fTime > this.fmaxtime && this.trans.localPosition.y <= this.TargetPos.y)
                {
                    this.pos = this.trans.localPosition;
                    this.SetTrack();
                    this.SetSpriteDepth(false, -1);
                    base.egnore_statebad = false;
                    this.ChangeState(BaseUnit.MonState.WALK, false);
                }
                else
                {
                    base.isSkillHit = false;
                    this.fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
                    this.pos.x = this.StartPos.x + this.fv_x * this.fTime;
                    this.pos.y = this.StartPos.y + this.fv_y * this.fTime - 0.5f * this.fg * this.fTime * this.fTime;
                    // Clamping y stops the unit from dipping below the target row in the frame
                    // before landing.
                    if (this.pos.y < this.TargetPos.y)
                    {
                        this.pos.y = this.TargetPos.y;
                    }
                    this.trans.localPosition = this.pos;
                    this.SetSpriteDepth(true, -1);
                }
                break;
        }
    }

    /// <summary>
    /// Spawns the unit at a column and row, then sets up a hop to the target cell that uses the
    /// JUMP state.
    /// </summary>
    public override void SetPositionNow(int _row, int _col, int _targetrow, int _targetcol)
    {
        this.pos = Vector3.zero;
        // Columns are 55 units apart, counting from x = 640; for example, column 2 gives x = 530.
        this.pos.x = 640 - _col * 55;
        this.pos.y = GameManager.Instance.monTrackY[_row];
        this.row = _row;
        this.SetTrack(this.row);
        this.trans.localPosition = this.pos;
        this.SetSpriteDepth(false, -1);
        base.egnore_statebad = true;
        this.SetTrackScale(this.pos);
        this.TargetPos = new Vector3(640 - _targetcol * 55, GameManager.Instance.monTrackY[_targetrow], 0f);
        this.StartPos = this.trans.localPosition;
        this.tempTargetPos = this.TargetPos + this.halfPos;
        this.tempStartPos = this.StartPos + this.halfPos;
        this.fmaxtime = 0.3f;
        this.fTime = 0f;
        // The peak is 200 above the higher of start and target, so fheight is the rise above the
        // start.
        if (this.tempStartPos.y > this.tempTargetPos.y)
        {
            this.fmaxheight = this.tempStartPos.y + 200f;
        }
        else
        {
            this.fmaxheight = this.tempTargetPos.y + 200f;
        }
        this.fendheight = this.tempTargetPos.y - this.tempStartPos.y;
        this.fheight = this.fmaxheight - this.tempStartPos.y;
        // The apex is reached at 0.3 s. With start and target on the same row: fheight = 200, fg ≈
        // 4444 and fv_y ≈ 1333.
        this.fg = 2f * this.fheight / (this.fmaxtime * this.fmaxtime);
        this.fv_y = Mathf.Sqrt(2f * this.fg * this.fheight);
        this.fa = this.fg;
        this.fb = -2f * this.fv_y;
        this.fc = 2f * this.fendheight;
        // The root with +sqrt is the later, descending time at which the height equals fendheight.
        // In the same-row example, fendtime = 0.6 s.
        this.fendtime = (-this.fb + Mathf.Sqrt(this.fb * this.fb - 4f * this.fa * this.fc)) / (2f * this.fa);
        // The horizontal speed is chosen so x reaches the target column at fendtime, when y
        // reaches the target row.
        this.fv_x = -(this.tempStartPos.x - this.tempTargetPos.x) / this.fendtime;
        this.ChangeState(BaseUnit.MonState.JUMP, false);
    }

    /// <summary>
    /// Places the unit directly, without a hop.
    /// </summary>
    public override void SetPosition(int _row, int _col)
    {
        this.pos = base.GetSetPos(_row, _col);
        this.row = _row;
        this.SetTrack(this.row);
        this.trans.localPosition = this.pos;
        this.SetSpriteDepth(false, -1);
        this.SetTrackScale(this.pos);
    }

    /// <summary>
    /// Rolls bash against the monHaveList percentage unless NOSKILL is active. A normal attack
    /// starts at once if possible. A bash pings first and is started from BREATH. If an attack is
    /// already queued, the unit only returns to BREATH.
    /// </summary>
    private void SelectAttack()
    {
        if (!this.nextAttackComplete)
        {
            this.rand = UnityEngine.Random.Range(0, 100);
            if (this.rand < DataBase.Instance.monHaveList[this.monNameStr + "_bash"] && !this.IsBuff(UnitBuffType.NOSKILL))
            {
                this.nextAttack = 1;
            }
            else
            {
                this.nextAttack = 0;
            }
            this.nextAttackComplete = true;
            int num = this.nextAttack;
            if (num != 0)
            {
                if (num == 1)
                {
                    this.SetSkillPing(3, BaseUnit.MonState.BREATH);
                }
            }
            else if (base.attackPossible)
            {
                this.ChangeState(BaseUnit.MonState.ATTACK, false);
            }
            else
            {
                this.ChangeState(BaseUnit.MonState.BREATH, false);
            }
        }
        else
        {
            this.ChangeState(BaseUnit.MonState.BREATH, false);
        }
        // helloPlayer is cleared whichever branch ran.
        base.helloPlayer = false;
    }

    /// <summary>
    /// The base class's attack check goes through the same random choice as BREATH.
    /// </summary>
    protected override void CheckAttack()
    {
        this.SelectAttack();
    }
}
