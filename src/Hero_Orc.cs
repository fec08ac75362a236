/*
 * Drives the orc hero. A coroutine advances the sprite frames for each state and fires the timed
 * actions, while Update turns mouse input or auto-targeting into state changes. A tap ahead of the
 * hero or a target found automatically starts ATTACK, which spawns a pooled straight bullet on
 * frame 7. Holding the button for 0.3 s starts COLLECT, which becomes SHOOT after its sixth frame
 * unless the button is released first. SHOOT costs 10% of max HP, makes the sprite hop using a
 * per-frame height table, and launches the Orc_Skill sweep on frame 7. Init must run first,
 * because it caches the skill objects, positions and jump table that the loop reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hero_Orc : BaseHero
{
    /// <summary>
    /// Height the sprite has risen during SHOOT, summed from skillJumpY on each tick. It drives the
    /// shadow scale and is reset to zero in ChangeShoot.
    /// </summary>
    float moveSkillJump;

    /// <summary>
    /// Vertical offset added to the sprite on each SHOOT frame, indexed by aniNum from 0 to 14 and
    /// filled in Init.
    /// </summary>
    float[] skillJumpY = new float[15];

    /// <summary>
    /// Charging effect shown during COLLECT. It is started in ChangeCollect and stopped on release
    /// or when SHOOT begins.
    /// </summary>
    GameObject skillEffect;

    /// <summary>
    /// Counts the ticks spent holding SHOOT frame 5, from 1 up to 4, before that frame may advance.
    /// </summary>
    int shootDown;

    /// <summary>
    /// True while frame 5 is being held, which keeps aniNum from incrementing.
    /// </summary>
    bool isShootDown;

    /// <summary>
    /// Pool index returned by ActiveBullet, or -1 when no bullet was available.
    /// </summary>
    int bulletNum;

    Bullet_Straight bulletStraight;

    /// <summary>
    /// Reused buffer for the RaycastAll results that check what a press landed on.
    /// </summary>
    RaycastHit[] hit;

    /// <summary>
    /// AutoAttack clears this when no target is found or the target is out of range, which skips
    /// the attack for that frame.
    /// </summary>
    bool attackok;

    public override void Init(bool _isAI = false)
    {
        base.Init(_isAI);

        // Switches every material of the char_hark collection to the tk2d vertex-colour blend
        // shader before the sprite is given that collection.
        for (int i = 0; i < DataBase.Instance.gameCollect["char_hark"].materials.Length; i++)
        {
            DataBase.Instance.gameCollect["char_hark"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }

        sprite.Collection = DataBase.Instance.gameCollect["char_hark"];
        // Last ATTACK frame. LoopAnimation returns to IDLE once aniNum passes it.
        aniMaxNum = 19;

        // Bullet spawn points, one per attack direction. The attack frame picks one by bulletdir
        // and shifts it by how far the hero has moved since Init.
        bulletPointList[0] = new Vector3(-504, 71, 0);
        bulletPointList[1] = new Vector3(-504, 71, 0);
        bulletPointList[2] = new Vector3(-436, 65, 0);
        bulletPointList[3] = new Vector3(-382, 66, 0);
        bulletPointList[4] = new Vector3(-363, 70, 0);

        if (isAI == true)
        {
            for (int i = 0; i < bulletPointList.Length; i++)
            {
                // For the AI hero, each spawn point is shifted by the AI character root's local
                // position.
                bulletPointList[i] += GameManager.Instance.root_aichar.transform.localPosition;
            }
            tag = "AIPlayer";
            // aicharPoint is the point from which AutoAttack measures the AI hero's range to its
            // target.
            GameManager.Instance.aicharPoint = new Vector3(-414f, -11f, 0f) + trans.parent.localPosition;
            trans.localPosition = new Vector3(-433f, -118f, 0f);
            beforeCharPos = trans.localPosition;
        }
        else
        {
            // The infinity stage starts the hero at x -380 instead of -414. charPoint, which
            // AutoAttack's battle branch uses for range checks, follows the same x.
            if (DataBase.Instance.selectstage == "infinity")
            {
                trans.localPosition = new Vector3(-380f, -118f, 0f);
                GameManager.Instance.charPoint = new Vector3(-380f, -11f, 0f);
            }
            else
            {
                trans.localPosition = new Vector3(-414f, -118f, 0f);
                GameManager.Instance.charPoint = new Vector3(-414f, -11f, 0f);
            }

            beforeCharPoint = GameManager.Instance.charPoint;
            // beforeCharPos records the starting position. Bullet origins and Infinity_CamPos
            // subtract it from the current position to get how far the hero has walked.
            beforeCharPos = trans.localPosition;

            if (DataBase.Instance.selectstage == "infinity")
            {
                // Only in the infinity stage, the two pet houses are placed 80 units left of the
                // hero, one at y 45 and one at y -165.
                GameManager.Instance.petMng.petHouseObj[0].transform.localPosition = new Vector3(trans.localPosition.x - 80, 45, 0);
                GameManager.Instance.petMng.petHouseObj[1].transform.localPosition = new Vector3(trans.localPosition.x - 80, -165, 0);
            }

        }
        // Both skill children must exist under the hero; if Find returns null, reading gameObject
        // throws here.
        skillObj = trans.Find("orc_skill").gameObject;
        skillEffect = trans.Find("orc_skill_effect").gameObject;
        // BaseInit caches the effect's sprite, which its Init needs later. The effect stays hidden
        // until COLLECT.
        skillEffect.GetComponent<Orc_SkillEffect>().BaseInit();
        skillEffect.SetActive(false);

        if (DataBase.Instance.selectstage == "infinity")
        {
            // Lower sprites draw on top: with y = -118 the order is 360 + 118 = 478. The infinity
            // stage also subtracts the shadow's local y.
            sprite.SortingOrder = 360 - (int)trans.localPosition.y - (int)shadow.transform.localPosition.y;
        }
        else
        {
            sprite.SortingOrder = 360 - (int)trans.localPosition.y;
        }

        // The hop rises 40 + 65 + 25 = 130 over frames 1–3. Frame 5's -32.5 is applied on four
        // held ticks, 4 × -32.5 = -130, which brings it back down before the smaller bounces of
        // frames 6–12.
        skillJumpY[0] = 0;
        skillJumpY[1] = 40;
        skillJumpY[2] = 65;
        skillJumpY[3] = 25;
        skillJumpY[4] = 0;
        skillJumpY[5] = -32.5f;
        skillJumpY[6] = -20;
        skillJumpY[7] = -10;
        skillJumpY[8] = 10;
        skillJumpY[9] = -10;
        skillJumpY[10] = 10;
        skillJumpY[11] = 10;
        skillJumpY[12] = 10;
        skillJumpY[13] = 0;
        skillJumpY[14] = 0;

        // state is set to NONE first so that ChangeState(IDLE) always starts from a state other
        // than IDLE. LoopAnimation then runs until GetGameFinish reports the end.
        state = HeroState.NONE;
        ChangeState(HeroState.IDLE);
        StartCoroutine("LoopAnimation");
    }

    /// <summary>
    /// Returns to IDLE after base.ChangeInit, stops charSkillLoop and disables the BoxCollider on
    /// the skill UI object.
    /// </summary>
    public override void ChangeInit(bool isFriend, int _level)
    {
        base.ChangeInit(isFriend, _level);
        state = HeroState.NONE;
        ChangeState(HeroState.IDLE);
        GameManager.Instance.charSkillLoop.Stop();
        GameManager.Instance.uiCharSkill.GetComponent<BoxCollider>().enabled = false;
    }

    /// <summary>
    /// Triggers COLLECT automatically once per autoHPSkill flag. Three conditions must all hold:
    /// GetAIHpPer is above 0.5, the hero is not already collecting or shooting, and the player side
    /// has more than 1.5 times the AI's alive soldiers. For example, 10 against 6 passes, because
    /// 10 &gt; 9.
    /// </summary>
    void SkillCheck()
    {

        if (autoHPSkill == true &&
               GameManager.Instance.GetAIHpPer() > 0.5f &&
               state != HeroState.COLLECT && state != HeroState.SHOOT &&
               (GameManager.Instance.solidierMng.aliveSolidierList.Count >
               GameManager.Instance.solidierMng.aialiveSolidierList.Count * 1.5f))
        {
            ChangeState(BaseHero.HeroState.COLLECT);
            autoHPSkill = false;
        }
    }

    /// <summary>
    /// Ticks every loopSpeed seconds. Each ChangeX method sets loopSpeed and aniStr for its state,
    /// and every tick ends by showing the sprite named orc_ + aniStr + _ + aniNum.
    /// </summary>
    public override IEnumerator LoopAnimation()
    {
        while (true)
        {
            if (GameManager.Instance.GetGameFinish())
            {
                break;
            }
            yield return new WaitForSeconds(loopSpeed);
            // STUN holds the current frame unchanged.
            if (state == HeroState.STUN)
            {

            }
            else if (state == HeroState.COLLECT)
            {
                // COLLECT plays frames up to 5. Going past 5 moves into SHOOT, so a hold that
                // outlasts the collect animation fires the skill.
                aniNum++;
                if (aniNum > 5)
                {
                    ChangeState(HeroState.SHOOT);
                }
            }
            else if (state == HeroState.SHOOT)
            {
                // Frame 5 is held: the tick that reaches it sets shootDown to 1, and three more
                // ticks at 0.025 s raise it to 4. The next tick clears the hold and lets aniNum
                // advance to 6.
                if (isShootDown == true)
                {
                    if (shootDown == 4)
                    {
                        isShootDown = false;
                        shootDown = 0;
                    }
                }

                if (isShootDown == false)
                {
                    aniNum++;
                }

                if (aniNum == 5)
                {
                    loopSpeed = 0.025f;
                    isShootDown = true;
                    shootDown++;
                }
                else if (aniNum == 6)
                {
                    loopSpeed = 0.05f;
                }
                else if (aniNum == 7)
                {
                    // Frame 7 launches Orc_Skill with the hero's power. moveSkillJump is lowered
                    // by 10 here, on top of that frame's table offset.
                    skillObj.SetActive(true);
                    skillObj.GetComponent<Orc_Skill>().Init(isAI, (int)power);
                    moveSkillJump -= 10;
                }
                else if (aniNum > 14)
                {
                    ChangeState(HeroState.IDLE);
                }

                // Every SHOOT tick, held ones included, adds the frame's table offset to both the
                // sprite position and moveSkillJump.
                pos = Vector3.zero;
                pos.y = skillJumpY[aniNum];

                moveSkillJump += skillJumpY[aniNum];
                spritetrans.localPosition += pos;

                // The shadow shrinks as the hop rises: moveSkillJump 0 gives scale 1.0, and 130
                // gives (0/130)·0.4 + 0.6 = 0.6.
                tempf = (130 - moveSkillJump) / 130 * 0.4f + 0.6f;
                pos.x = tempf;
                pos.y = tempf;
                pos.z = tempf;
                shadow.transform.localScale = pos;
            }
            else if (state == HeroState.ATTACK)
            {
                aniNum++;
                // Frame 7 releases the bullet. If the pool returns -1, nothing is fired, but the
                // animation still runs on to aniMaxNum.
                if (aniNum == 7)
                {
                    AudioManager.Instance.Play(1, false, "effect", 3, -1, false, 0);
                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                    if (bulletNum != -1)
                    {
                        bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                        // The origin is the direction's spawn point plus the hero's displacement
                        // since Init, so after walking 50 units right it also moves 50 right.
                        // attackPos is the target chosen by a tap or by AutoAttack.
                        bulletStraight.Init(
                            elemental, attackType, null, bulletPointList[bulletdir] + ((Vector3)trans.localPosition - beforeCharPos),
                            attackPos, GameManager.Instance.GetAtlas("char"), "orcball_", 7, 0.05f, false, false, true);

                        bulletStraight.SetMoveRange(range);

                        bulletStraight.SetBoom(GameManager.Instance.GetAtlas("common_effect"),
                            "whitepong_", 8, 0.05f, -1, true);
                        bulletStraight.SetBoomPos(new Vector3(27, 12, 0));
                        bulletStraight.SetScale(0.5f);
                        bulletStraight.SetColor("boom", new Color(79 / 255f, 79 / 255f, 79 / 255f));

                        // The tags passed here differ by side: AI bullets use AIPlayer and
                        // NotMonster, player bullets use Player and Monster.
                        if (isAI == true)
                        {
                            bulletStraight.SetTargetInfo(bulletNum, "AIPlayer",
                                "NotMonster", false, power, string.Empty, 0, 0);
                        }
                        else
                        {
                            bulletStraight.SetTargetInfo(bulletNum, "Player",
                                "Monster", false, power, string.Empty, 0, 0);
                        }

                        bulletStraight.SetCollider(Vector3.zero, Vector3.one * 35);
                        bulletStraight.SetEgnoreGate();
                        bulletStraight.SetAI(isAI);
                    }
                }
                else if (aniNum > aniMaxNum)
                {
                    ChangeState(HeroState.IDLE);
                }
            }
            else if (state == HeroState.IDLE)
            {
                aniNum++;
                if (aniNum > 14)
                {
                    aniNum = 0;
                }
            }
            else if (state == HeroState.DEAD)
            {
                // Plays die frames 0–33, then switches aniStr to idle with aniMaxNum 14 and loops
                // those frames for as long as DEAD lasts.
                aniNum++;
                if (aniNum > 33 && aniStr == "die")
                {
                    aniNum = 0;
                    aniStr = "idle";
                    aniMaxNum = 14;
                }

                if (aniStr == "idle" && aniNum > aniMaxNum)
                {
                    aniNum = 0;
                }
            }
            else if (state == HeroState.WALK)
            {
                // Walk loops frames 0–9, just as idle loops frames 0–14.
                aniNum++;
                if (aniNum > 9)
                {
                    aniNum = 0;
                }
            }
            sprite.SetSprite("orc_" + aniStr + "_" + aniNum);
        }
    }

    /// <summary>
    /// Each ChangeX method sets the tick speed and animation name for its state; returning false
    /// refuses the change.
    /// </summary>
    public override bool ChangeIdle()
    {

        loopSpeed = 0.05f;
        aniStr = "idle";

        return true;
    }

    public override bool ChangeAttack()
    {
        // Attack is refused while stunned, knocked back or frozen. SelectAttackDir runs before
        // frame 7 spawns the bullet from bulletPointList[bulletdir].
        if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }
        else
        {
            SelectAttackDir();
            loopSpeed = 0.02f;
            return true;
        }
    }

    public override bool ChangeWalk()
    {
        // Walking may only start from IDLE.
        if (state != HeroState.IDLE)
        {
            return false;
        }
        else
        {
            loopSpeed = 0.05f;
            aniStr = "walk";
            return true;
        }
    }

    /// <summary>
    /// Starting SHOOT stops the charging effect and takes 10% of the side's max HP through the
    /// matching Hit call. It also resets moveSkillJump so the hop and shadow start from the ground.
    /// </summary>
    public override bool ChangeShoot()
    {
        if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }
        else
        {
            loopSpeed = 0.05f;
            skillEffect.GetComponent<Orc_SkillEffect>().Stop();
            if (isAI == true)
            {
                GameManager.Instance.AIHit(elemental, null, attackType, GameManager.Instance.aichar_maxhp * 0.1f, 0, true, false);
            }
            else
            {
                GameManager.Instance.Hit(elemental, null, attackType, GameManager.Instance.char_maxhp * 0.1f, 0, false, false);
            }
            moveSkillJump = 0;
            aniStr = "shoot";
            return true;
        }
    }

    public override bool ChangeCollect()
    {
        if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }

        loopSpeed = 0.1f;
        // The sound handle is kept so that a release can destroy it. The effect is activated
        // before its Init so its coroutine can start.
        collectSound = AudioManager.Instance.Play(39, false, "effect", 2, -1, false, 0);
        aniStr = "collect";
        skillEffect.SetActive(true);
        skillEffect.GetComponent<Orc_SkillEffect>().Init();

        return true;
    }

    /// <summary>
    /// Icicle, knockback, airborne and stun are all refused during SHOOT, as well as during any of
    /// the three disabling states.
    /// </summary>
    public override bool ChangeIcicle()
    {
        if (state == HeroState.SHOOT)
        {
            return false;
        }
        if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public override bool ChangeKnockback()
    {
        if (state == HeroState.SHOOT)
        {
            return false;
        }
        if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public override bool ChangeAirborne()
    {
        if (state == HeroState.SHOOT)
        {
            return false;
        }
        if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }
        else
        {
            return true;
        }
    }


    public override bool ChangeStun()
    {
        if (state == HeroState.SHOOT)
        {
            return false;
        }
        if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public override bool ChangeDead()
    {
        // Death is never refused. It plays voice clip 30 and starts the die animation.
        AudioManager.Instance.Play(30, false, "voice", 1, -1, false, 0);
        loopSpeed = 0.05f;
        aniStr = "die";

        return true;
    }

    void Update()
    {
        // In the infinity stage, holding the button while a move flag is set walks the hero and
        // skips attack handling for that frame, and releasing while walking calls HeroUp.
        // Otherwise input goes to ClickAttack, or to AutoAttack when auto mode is on and for the
        // AI.
        if (DataBase.Instance.selectstage == "infinity")
        {
            if (Input.GetMouseButton(0) == true)
            {
                if (leftmove_on == true)
                {
                    HeroLeft();
                    return;
                }
                else if (rightmove_on == true)
                {
                    HeroRight();
                    return;
                }
            }

            if (Input.GetMouseButtonUp(0) == true)
            {
                if (state == HeroState.WALK)
                {
                    HeroUp();
                    return;
                }
            }
        }


        if (isAI == false && GameManager.Instance.charAuto == false)
        {
            ClickAttack();
        }
        else
        {
            AutoAttack();
        }
    }

    void ClickAttack()
    {
        // On press, records whether the press landed on a blocking tag through either camera, or
        // whether dontTouch is set. noClickOtherObj then suppresses both the long press and the
        // tap attack until release.
        if (Input.GetMouseButtonDown(0) && press == false)
        {
            ray = GameManager.Instance.uiCamera.ScreenPointToRay(Input.mousePosition);
            hit = Physics.RaycastAll(ray);
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].collider.CompareTag("SoulStone") ||
                    hit[i].collider.CompareTag("MagicEffect") ||
                    hit[i].collider.CompareTag("ElementSkillUI") ||
                    hit[i].collider.CompareTag("DontTouch"))
                {
                    noClickOtherObj = true;
                }
            }

            ray = GameManager.Instance.mainCamera.ScreenPointToRay(Input.mousePosition );
            hit = Physics.RaycastAll(ray);
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].collider.CompareTag("DontTouch") || hit[i].collider.CompareTag("ElementSkillUI"))
                {
                    noClickOtherObj = true;
                }
            }

            if (GameManager.Instance.dontTouch == true)
            {
                noClickOtherObj = true;
            }

            press = true;
            pressTime = 0;
        }

        if (Input.GetMouseButton(0) == true && press == true && pressNewClick == false && noClickOtherObj == false)
        {
            if (GameManager.Instance.isScroll == true)
            {
                pressNewClick = false;
            }
            // Outside aibattle, holding for 0.3 s of real time triggers COLLECT. pressNewClick
            // marks the press as used, so its release does not also fire an attack.
            if (DataBase.Instance.selectstage != "aibattle")
            {
                pressTime += RealTime.deltaTime;
                //길게 누르고 있고 있고 pressTime 타임보다 길면 강제 콜렉트
                if (pressTime >= 0.3f && GameManager.Instance.petMng.skilldragObj.activeSelf == false
                    && state != HeroState.COLLECT && state != BaseHero.HeroState.SHOOT
                    && GameManager.Instance.dontTouch == false
                    && GameManager.Instance.isScroll == false
                    && GameManager.Instance.collectTouch == true
                    && DataBase.Instance.selectstage != "aibattle")
                {
                    pressNewClick = true;
                    ChangeState(BaseHero.HeroState.COLLECT);
                }
            }
        }

        // Release either cancels a charge that has not yet become SHOOT or fires a tap attack. The
        // flags are cleared in every case so the next press starts fresh.
        if (Input.GetMouseButtonUp(0) == true)
        {
            if (state == HeroState.COLLECT)
            {
                if (collectSound != null)
                {
                    Destroy(collectSound.gameObject);
                }
                skillEffect.GetComponent<Orc_SkillEffect>().Stop();
                ChangeState(HeroState.IDLE);
            }
            else if (state == HeroState.IDLE && attackLife == true &&
                pressNewClick == false && noClickOtherObj == false
                && GameManager.Instance.isScroll == false && GameManager.Instance.tutoHeroAttack == true)
            {
                pressTime = 0;
                pos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
                mousePoint.position = pos;
                attackPos = mousePoint.localPosition;
                // Only taps at or to the right of the hero attack. attackLife is cleared and
                // attackTrue is invoked after attackSpeed seconds; the branch above requires
                // attackLife to be true.
                if (pos.x >= trans.position.x)
                {
                    attackLife = false;
                    angle = DataBase.Instance.GetAngle(trans.position, pos);
                    GameManager.Instance.SetHeroAttackPos(mousePoint.localPosition);
                    ChangeState(BaseHero.HeroState.ATTACK);
                    Invoke("attackTrue", attackSpeed);
                }
            }

            GameManager.Instance.isScroll = false;
            noClickOtherObj = false;
            press = false;
            pressNewClick = false;
        }
    }

    /// <summary>
    /// Picks a target whenever the hero is free and attackLife is set. The AI stops after
    /// targeting, while a player in auto mode still gets the long-press COLLECT and
    /// release-to-cancel, handled as in ClickAttack.
    /// </summary>
    void AutoAttack()
    {
        attackok = true;
        if (state != HeroState.COLLECT && state != HeroState.SHOOT && attackLife == true)
        {
            if (isAI == true)
            {
                // The AI's range is measured from aicharPoint; a result farther than range cancels
                // the attack.
                attackPos = GameManager.Instance.solidierMng.SearchNearSolidierAndGate(GameManager.Instance.aicharPoint, this.range);
                if (Vector2.Distance(GameManager.Instance.aicharPoint, attackPos) > range)
                {
                    attackok = false;
                }
            }
            else if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily" ||
                DataBase.Instance.selectstage == "infinity")
            {
                // Monster stages treat a zero vector from SearchNearMonster as no target.
                attackPos = MonsterManager.Instance.SearchNearMonster(trans.localPosition, (int)this.range);
                if (attackPos == Vector3.zero)
                {
                    attackok = false;
                }
            }
            else
            {
                // Other modes target AI soldiers and check range from charPoint.
                attackPos = GameManager.Instance.solidierMng.SearchAISolidier(trans.localPosition, -1, this.range);
                if (Vector2.Distance(GameManager.Instance.charPoint, attackPos) > range)
                {
                    attackok = false;
                }
            }

            if (attackok == true)
            {
                attackLife = false;
                attackPos.y += attackPos.z;
                angle = DataBase.Instance.GetAngle(trans.localPosition, attackPos);
                GameManager.Instance.SetHeroAttackPos(attackPos);
                ChangeState(HeroState.ATTACK);
                Invoke("attackTrue", this.attackSpeed);
            }
        }

        if (isAI == true)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0) && press == false)
        {
            ray = GameManager.Instance.uiCamera.ScreenPointToRay(Input.mousePosition);
            hit = Physics.RaycastAll(ray);
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].collider.CompareTag("SoulStone") ||
                    hit[i].collider.CompareTag("MagicEffect") ||
                    hit[i].collider.CompareTag("ElementSkillUI") ||
                    hit[i].collider.CompareTag("DontTouch"))
                {
                    noClickOtherObj = true;
                }
            }

            ray = mainCamera.ScreenPointToRay(Input.mousePosition + mainCameraTrans.localPosition);
            hit = Physics.RaycastAll(ray);
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].collider.CompareTag("SoulStone") ||
                    hit[i].collider.CompareTag("MagicEffect") ||
                    hit[i].collider.CompareTag("ElementSkillUI") ||
                    hit[i].collider.CompareTag("DontTouch"))
                {
                    noClickOtherObj = true;
                }
            }
            if (GameManager.Instance.dontTouch == true)
            {
                noClickOtherObj = true;
            }
            press = true;
            pressTime = 0;
        }

        if (Input.GetMouseButton(0) == true && press == true && pressNewClick == false && noClickOtherObj == false
            && DataBase.Instance.selectstage != "aibattle")
        {
            pressTime += RealTime.deltaTime;
            //길게 누르고 있고 있고 pressTime 타임보다 길면 강제 콜렉트
            if (pressTime >= 0.3f && GameManager.Instance.petMng.skilldragObj.activeSelf == false
               && state != HeroState.COLLECT && state != BaseHero.HeroState.SHOOT
               && GameManager.Instance.dontTouch == false && DataBase.Instance.selectstage != "aibattle")
            {
                pressNewClick = true;
                ChangeState(BaseHero.HeroState.COLLECT);
            }
        }

        if (Input.GetMouseButtonUp(0) == true)
        {
            if (state == HeroState.COLLECT)
            {
                if (collectSound != null)
                {
                    Destroy(collectSound.gameObject);
                }
                skillEffect.GetComponent<Orc_SkillEffect>().Stop();
                ChangeState(HeroState.IDLE);
            }

            noClickOtherObj = false;
            press = false;
            pressNewClick = false;
        }
    }
}
