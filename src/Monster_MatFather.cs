/*
 * Drives one lane-based monster through a fixed route of grid waypoints, attacks and hit
 * reactions. Init and SetPosition choose between route mode and a walk-left mode. ChangeRun tweens
 * toward the next waypoint, and Update switches to IDLE0 on arrival. IDLE0 clears isRandPos so the
 * next RUN reads a new waypoint. Once the route is used up, BREATH handles attack choice through
 * SelectAttack. AnimationLoop steps sprite frames, lands the hit on attackCheckFrame and applies
 * nextState when a cycle ends, so the Change* methods only prepare state and never finish it.
 */
using System.Collections;
using UnityEngine;

public class Monster_MatFather : BaseMonster {
    private float hitMove;
    public int targetCol;
    public int targetRow;
    private Vector3 dirPos;
    private int touchnum;
    private TweenPosition tweenPos;
    private bool isRandPos;
    /// <summary>
    /// Child collider that ChangeRun enables while the monster is moving. KnockBackCollider gets
    /// this monster's power in Init and its track from Update during RUN.
    /// </summary>
    private GameObject knockObj;
    private BoxCollider knockCol;
    private KnockBackCollider knockScript;

    /// <summary>
    /// Cumulative thresholds on a 0-99 roll. With charge 20 and bash 30, per_charge is 20 and
    /// per_bash is 50: rolls 0-19 charge, 20-49 bash, 50-99 plain attack.
    /// </summary>
    private int per_charge;
    private int per_bash;

    /// <summary>
    /// Selects one of posArr's seven rows. SetPosition picks it with Random.Range(0, 7), which
    /// covers 0 to 6.
    /// </summary>
    public int selectArr;
    /// <summary>
    /// Next waypoint pair to read. A value above maxPosIndex means the route is finished, and the
    /// state choices then switch from RUN to BREATH or WALK.
    /// </summary>
    public int selectPosIndex;

    public int maxPosIndex;

    /// <summary>
    /// Each row holds five (row, col) pairs stored flat. Pair k is at columns 2k and 2k+1. With
    /// maxPosIndex 3, only pairs 0 to 3 are read.
    /// </summary>
    private int[,] posArr = new int[7, 10] {
            { 0,12, 11,5, 3,7, 9,11 ,7,4},
            { 11,12, 3,8, 10,5, 1,4, 3,10 },
            { 7,9, 0,6, 7,4, 2,10, 2,3},
            { 5,11, 10,3, 2,9, 1,3,11,5 },
            { 3,8, 7,5, 3,2,7,11,5,3},
            { 2,11,9,4,9,11,7,7,9,4},
            { 9,12,11,3,0,11,3,6,4,3 }
        };

    public override void OnceInit() {
        base.OnceInit();

        callCheckEnemy = true;
        searchXvalue = 140;

        airType = "short";
        tribeType = UnitTribe.MAT;

        attackLength = "short";

        monNameStr = "matfather";
        // Sets the tk2d blend shader on every material of the shared collection before both
        // sprites are bound to it.
        for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++) {
            DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

        knockNextState = MonState.RUN;

        attackCheckFrame = 9;

        walknum = 9;
        hitnum = 9;
        attacknum = 17;
        idlenum = 19;
        breathnum = 19;

        spriteWidth = 156;
        spriteHeight = 134;

        tweenPos = GetComponent<TweenPosition>();

        width = 178;
        height = 165;

        knockObj = moveRootTrans.Find("knockbackcollider").gameObject;
        knockCol = knockObj.GetComponent<BoxCollider>();
        knockScript = knockObj.GetComponent<KnockBackCollider>();
        knockScript.SetAI(true);

        // Both values are read as ints and added together so SelectAttack can compare a single
        // roll against increasing bounds.
        per_charge = (int)DataBase.Instance.monHaveList[monNameStr + "_charge"];
        per_bash = (int)DataBase.Instance.monHaveList[monNameStr + "_charge"] + (int)DataBase.Instance.monHaveList[monNameStr + "_bash"];

        deadPos = new Vector3(-11, 60, 0);

        // Setup leaves the object inactive, so it does not run until something activates it again.
        gameObject.SetActive(false);
    }
    public override void Init() {
        base.Init();
        initloopTime = 0.05f;
        initSkillHit = true;

        nextAttack = -1;
        nextAttackComplete = false;
        moveRot.ResetToBeginning();
        moveRot.from = Vector3.zero;
        moveRot.to = Vector3.zero;
        moveRot.duration = 0;
        moveRot.PlayForward();

        // Four waypoints per route (indices 0 to 3). In infinity mode, selectPosIndex starts at 4,
        // so the route is already spent and the monster walks.
        maxPosIndex = 3;
        selectPosIndex = 0;
        knockScript.power = power;
        if (DataBase.Instance.selectstage == "infinity") {
            selectPosIndex = maxPosIndex + 1;
            nextState = MonState.WALK;
        } else {
            nextState = MonState.RUN;
        }
        AudioManager.Instance.Play(54);
    }
    protected override IEnumerator AnimationLoop() {
        while (true) {
            yield return new WaitForSeconds(loopTime);
            num++;

            if (state == MonState.AIRBORNE) {
                // While airborne, the frame is held at 5 for phase 0 and at hitnum for phase 1, so
                // the pose stays frozen until airboneState changes.
                if (num >= 5 && airboneState == 0) {
                    num = 5;
                }
                if (num >= hitnum && airboneState == 1) {
                    num = hitnum;
                }
            }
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
            // WAKE holds frame 5 only until moveRootTrans has returned to the origin, then lets
            // the animation finish.
            if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) {
                num = 5;
            }

            // The hit lands once per cycle at this frame. A bash uses the "bash" skill value.
            // Clearing nextAttack and nextAttackComplete makes the next BREATH roll a fresh
            // attack.
            if (state == MonState.ATTACK && num == attackCheckFrame) {
                AudioManager.Instance.Play(55);
                Attack(bash ? DataBase.Instance.monSkillData["bash"] : 0);
                bash = false;
                attackPossible = false;
                SetAttackPossibleInit();
                nextAttack = -1;
                nextAttackComplete = false;
            }
            if (num > maxnum) {
                num = 0;
                SetAttackPossibleInit();
                // When a HIT cycle ends, this overrides whatever nextState ChangeHit set. It
                // resumes the route while waypoints remain, otherwise it goes to BREATH.
                if (state == MonState.HIT) {
                    if (selectPosIndex <= maxPosIndex) {
                        nextState = MonState.RUN;
                    } else {
                        nextState = MonState.BREATH;
                    }
                }
                if (state == MonState.WAKE) {
                    if (selectPosIndex > maxPosIndex) {
                        knockNextState = MonState.BREATH;
                    } else {
                        knockNextState = MonState.RUN;
                    }
                }
                ChangeState(nextState, false);

            }
            thisSprite.SetSprite(stateStr + "_" + num);
            if (bashSpriteLife) {
                bashSprite.SetSprite(stateStr + "_" + num);
            }
        }
    }
    /// <summary>
    /// Disables the tween as well as the collider, so a stunned or hit monster stops mid-route.
    /// isRandPos is left as is, so the next RUN heads for the same target.
    /// </summary>
    void SetStop() {
        knockCol.enabled = false;
        tweenPos.enabled = false;
    }

    public override bool ChangeIdle0() {
        ChangeStateInit();
        stateStr = "idle";
        maxnum = idlenum;
        // Clearing this makes the next ChangeRun read a new waypoint from posArr.
        isRandPos = false;
        moveRot.ResetToBeginning();
        moveRot.from = Vector3.zero;
        moveRot.to = Vector3.zero;
        moveRot.duration = 0;
        moveRot.PlayForward();

        knockCol.enabled = false;

        if (selectPosIndex > maxPosIndex) {
            nextState = MonState.BREATH;
        } else {
            nextState = MonState.RUN;
        }
        return true;
    }
    /// <summary>
    /// Used for the walk-left mode: the run frames play, but movement comes from Update instead of
    /// a tween. dirPos is set to the current spot.
    /// </summary>
    public override bool ChangeWalk() {
        ChangeStateInit();
        stateStr = "run";
        maxnum = walknum;
        loopTime = 0.02f;
        moveRot.ResetToBeginning();
        moveRot.from = trans.localEulerAngles;
        moveRot.to = Vector3.zero;
        moveRot.duration = 0;
        moveRot.PlayForward();
        dirPos = trans.localPosition;
        pos = trans.localPosition;
        SetSpriteDepth(false);
        SetTrack();

        tweenPos.enabled = false;
        knockCol.enabled = false;
        nextAttack = -1;
        nextAttackComplete = false;
        return true;
    }
    public override bool ChangeRun() {
        ChangeStateInit();
        stateStr = "run";
        maxnum = walknum;
        loopTime = 0.02f;
        knockCol.enabled = true;
        if (!isRandPos) {
            isRandPos = true;
            // Example: selectArr 0 with selectPosIndex 0 reads row 0 and col 12. That gives x =
            // 640 - 12*55 = -20 and targetTrack = 0/3 = 0, and the index then becomes 1.
            targetRow = posArr[selectArr, selectPosIndex * 2];
            targetCol = posArr[selectArr, (selectPosIndex * 2) + 1];
            targetTrack = targetRow / 3;
            selectPosIndex++;
        }
        pos = trans.localPosition;
        tempf = Vector3.Distance(trans.localPosition, new Vector3(640 - (55 * targetCol), GameManager.Instance.monTrackY[targetRow]));
        // Duration is distance / (speed*3). Distance 300 with speed 100 gives 1.0s. Any result
        // under 0.3 becomes 0.2, so durations are either 0.2 or at least 0.3.
        tempf = tempf / (speed * 3);
        if (tempf < 0.3f) {
            tempf = 0.2f;
        }

        tweenPos.ResetToBeginning();
        tweenPos.from = pos;
        tweenPos.to = new Vector3(640 - targetCol * 55, GameManager.Instance.monTrackY[targetRow]);
        tweenPos.duration = tempf;
        tweenPos.PlayForward();

        moveRot.ResetToBeginning();
        moveRot.from = trans.localEulerAngles;
        // The turn is instant (duration 0). The sprite flips to -180 on Y only when the target is
        // to the right of the current x.
        if (trans.localPosition.x < 640 - (55 * targetCol)) {
            moveRot.to = new Vector3(0, -180, 0);
        } else {
            moveRot.to = Vector3.zero;
        }
        moveRot.duration = 0;
        moveRot.PlayForward();
        // Update compares the exact position with dirPos to detect arrival, so this must match
        // tweenPos.to.
        dirPos = new Vector3(640 - targetCol * 55, GameManager.Instance.monTrackY[targetRow]);

        if (selectPosIndex > maxPosIndex) {
            nextState = MonState.BREATH;
        } else {
            nextState = MonState.RUN;
        }
        return true;
    }
    public override bool ChangeKnockBack() {
        // Returns false while any disabling state is active, so a new hit neither restarts nor
        // stacks the reaction. ChangeHit, ChangeAttack, ChangeAirborne, ChangeStun, ChangeIcicle
        // and ChangeWaterBall use the same guard.
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) { return false; }
        ChangeStateInit();
        base.ChangeKnockBack();
        stateStr = "hit";
        maxnum = hitnum;
        SetStop();
        // Recovery goes through WAKE, and ChangeWake decides between RUN and BREATH.
        nextState = MonState.WAKE;
        return true;

    }
    public override void HitSound() {
        AudioManager.Instance.Play(56);
    }
    public override bool ChangeHit() {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) { return false; }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        SetStop();
        nextState = MonState.BREATH;
        return true;
    }
    public override bool ChangeDead() {
        ChangeStateInit();
        base.ChangeDead();
        thisSprite.gameObject.SetActive(false);
        knockCol.enabled = false;

        // Counts this kill for the "matfather" support hunt record.
        GameManager.Instance.AddSupportHunt("matfather", 1);
        return true;
    }
    public override bool ChangeAttack() {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) { return false; }
        ChangeStateInit();
        stateStr = "attack";
        maxnum = attacknum;
        knockCol.enabled = false;
        nextState = MonState.BREATH;
        bash = false;
        // Only a bash scales the sprite up. A plain attack (nextAttack 0) leaves bash false, so
        // Attack deals the 0 skill value.
        if (nextAttack == 1) {
            bash = true;
            BashScaleUp();
        }
        return true;
    }
    public override bool ChangeBreath() {
        ChangeStateInit();
        stateStr = "breath";
        maxnum = breathnum;
        knockCol.enabled = false;
        // BREATH loops back to itself. Leaving it depends on Update or SelectAttack changing
        // state.
        nextState = MonState.BREATH;
        return true;
    }
    public override bool ChangeAirborne() {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) { return false; }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        SetStop();
        if (selectPosIndex > maxPosIndex) {
            nextState = MonState.BREATH;
        } else {
            nextState = MonState.RUN;
        }
        // Runs the coroutine by name. The hit frames are clamped in AnimationLoop according to
        // airboneState.
        StartCoroutine("AirboneMove");
        return true;
    }
    public override bool ChangeStun() {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) { return false; }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        SetStop();
        nextState = MonState.WAKE;
        return true;
    }
    public override bool ChangeIcicle() {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) { return false; }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        SetStop();
        nextState = MonState.WAKE;
        return true;
    }
    public override bool ChangeWaterBall() {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) { return false; }
        ChangeStateInit();
        stateStr = "hit";
        maxnum = hitnum;
        SetStop();
        nextState = MonState.WAKE;
        return true;
    }
    public override bool ChangeWake() {
        // Unlike the other reactions, this only rejects a repeat WAKE. The next state is chosen
        // from how far the route has progressed.
        if (state == MonState.WAKE) { return false; }
        ChangeStateInit();
        base.ChangeWake();
        knockCol.enabled = false;
        if (selectPosIndex > maxPosIndex) {
            knockNextState = MonState.BREATH;
        } else {
            knockNextState = MonState.RUN;
        }
        return true;

    }

    void Update() {
        BaseUpdate();

        // This check runs before the state switch, so the player coming into range can start an
        // attack from any state. ChangeAttack still refuses while the monster is disabled.
        if (helloPlayer && attackPossible) {
            ChangeState(MonState.ATTACK, false);
        }

		switch (state) {
			case MonState.BREATH:
                // -1 means no attack has been rolled. 0 is plain, 1 is bash and 2 is charge, all
                // set by SelectAttack.
                if (nextAttack == -1) {
                    if (attackPossible) {
                        if (helloPlayer) {
                            ChangeState(MonState.ATTACK, false);
                        } else {
                            if (enemy == null) {
                                if (selectPosIndex > maxPosIndex) {
                                    knockNextState = MonState.WALK;
                                } else {
                                    knockNextState = MonState.RUN;
                                }
                                // Only nextState is set here, so the move to WALK or RUN waits
                                // until the current BREATH cycle ends in AnimationLoop.
                                nextState = knockNextState;
                            } else {
                                SelectAttack();
                            }
                        }
                    } else {
                        if (enemy == null && !helloPlayer) {
                            if (selectPosIndex > maxPosIndex) {
                                knockNextState = MonState.WALK;
                            } else {
                                knockNextState = MonState.RUN;
                            }
                            ChangeState(knockNextState, false);
                        }
                    }   
                } else if (nextAttack == 1) {
                    // bashping is checked so the bash starts only after the warning ping from
                    // SetSkillPing has finished.
                    if (!bashping) {
                        ChangeState(MonState.ATTACK, false);
                    }
                } else if (nextAttack == 0) {
                    if (attackPossible) {
                        ChangeState(MonState.ATTACK, false);
                    }
                } else if(nextAttack == 2){
                    if (!bashping) {
                        // Charge restarts the waypoint route from index 0 with the sprite scaled
                        // up. The run collider is on during RUN, so the route itself carries the
                        // knockback.
                        selectPosIndex = 0;
                        nextAttack = -1;
                        nextAttackComplete = false;
                        BashScaleUp();
                        ChangeState(MonState.RUN, false);
                    }
                }
				break;
			case MonState.RUN:
                SetTrack();
                SetSpriteDepth(true);
                knockScript.track = track;
                pos = trans.localPosition;
                // Arrival needs an exact match with dirPos. When it happens, IDLE0 clears
                // isRandPos for the next waypoint.
                if (trans.localPosition == dirPos) {
                    ChangeState(MonState.IDLE0, false);
                }
                SetTrackScale(pos);
                break;
			case MonState.WALK:
                    if (enemy || helloPlayer) {
                        ChangeState(MonState.BREATH, false);
                    } else {
                        pos = trans.localPosition;
                        // Walks left at speed scaled by frame time and gameTimeScale. Outside
                        // infinity mode, x stops at -350.
                        pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
                        if (DataBase.Instance.selectstage != "infinity" && pos.x < -350) {
                            pos.x = -350;
                        }
                        trans.localPosition = pos;
                        // A reset route index (as charge does) switches walking back to route
                        // running.
                        if (selectPosIndex == 0) {
                            ChangeState(MonState.RUN, false);
                        }
                        SetTrackScale(pos);
                    }
				break;
		}
    }
    /// <summary>
    /// Places the monster directly at a grid cell using the same x = 640 - col*55 mapping. It
    /// leaves the route index and selected row alone.
    /// </summary>
    public override void SetPositionNow(int _row, int _col) {
        pos = Vector3.zero;
        pos.x = 640 - _col * 55;
        pos.y = GameManager.Instance.monTrackY[_row];
        row = _row;
        SetTrack(row);

        targetCol = 3;
        trans.localPosition = pos;
        SetSpriteDepth(false);
        SetTrackScale(pos);
    }
    public override void SetPosition(int _row, int _col) {
        pos = GetSetPos(_row, _col);
        // Setting this makes the first RUN head for (_row, col 3) instead of reading posArr.
        // Waypoints are read only after the first arrival.
        isRandPos = true;

        if (DataBase.Instance.selectstage != "infinity") {
            
            targetRow = _row;
            targetCol = 3;
            selectArr = Random.Range(0, 7);
            selectPosIndex = 0;
            
        } else {
            targetRow = 1;
            // This is far above maxPosIndex, so the route checks always choose BREATH or WALK
            // here.
            selectPosIndex = 10000;
        }
        // Integer division groups rows in threes: row 11 gives track 3.
        targetTrack = targetRow / 3;
        trans.localPosition = pos;
        SetSpriteDepth(false);
        SetTrack();

        // A zero-length tween from pos to pos pins the tween at the spawn point, so an earlier
        // tween cannot pull the monster away.
        tweenPos.ResetToBeginning();
        tweenPos.from = pos;
        tweenPos.to = pos;
        tweenPos.duration = 0;
        tweenPos.PlayForward();
        SetTrackScale(pos);
    }

    void SelectAttack() {
        // Rolls only once per attack. While nextAttackComplete is true, the monster returns to
        // BREATH until the attack frame clears it.
        if (!nextAttackComplete) {
            rand = Random.Range(0, 100);
            // Charge is skipped in infinity mode and under NOSKILL. In infinity, a low roll falls
            // through to the bash check instead.
            if (rand < per_charge && !IsBuff(UnitBuffType.NOSKILL) && DataBase.Instance.selectstage != "infinity") {
                nextAttack = 2;
            } else if (rand < per_bash && !IsBuff(UnitBuffType.NOSKILL)) {
                nextAttack = 1;
            } else {
                nextAttack = 0;
            }
            nextAttackComplete = true;
            switch (nextAttack) {
                case 0:
                    if (attackPossible) {
                        ChangeState(MonState.ATTACK, false);
                    } else {
                        ChangeState(MonState.BREATH, false);
                    }
                    break;
                case 1:
                    // Bash and charge both start a ping of 3 that returns to BREATH. Update then
                    // acts on nextAttack once bashping is false.
                    SetSkillPing(3, MonState.BREATH);
                    break;
                case 2:
                    SetSkillPing(3, MonState.BREATH);
                    break;
            }
        } else {
            ChangeState(MonState.BREATH, false);
        }
        // Always cleared, so the player has to be detected again before Update forces another
        // attack.
        helloPlayer = false;
    }
    protected override void CheckAttack() {
        // Enemy checks from the base class go straight to the same attack roll used in BREATH.
        SelectAttack();
    }
}
