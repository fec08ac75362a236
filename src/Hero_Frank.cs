/*
 * Drives one playable hero, either player- or AI-controlled, as a frame-counter state machine.
 * Init places the hero and starts the LoopAnimation coroutine, which advances aniNum on each tick,
 * spawns bullets on set frames and moves between states. Update fills the time gauge, handles
 * touch input and drags the time-skill target. Its input then flows through ClickAttack (manual)
 * or AutoAttack (auto or AI) into ChangeState. The Change* overrides veto or accept a state and
 * set the animation name and tick speed that the loop reads. The time skill needs SkillClick, a
 * drag release in Update, and then the ATTACK case firing a circle bullet at frame 12.
 */
using UnityEngine;
using System;
using System.Collections;

public class Hero_Frank : BaseHero
{
    private int spriteState;

    public GameObject skillRoundObj;
    public GameObject dragClickCol;
    // time skill random target vars
    private int[] autoRandIndex = new int[6];
    /// <summary>
    /// Positions copied from those six indices and handed to the circle bullet through SetPotan.
    /// </summary>
    private Vector3[] autoRandPos = new Vector3[6];
    // next time attack true
    private bool nextTimeAttack;
    /// <summary>
    /// True between SkillClick and mouse release, while Update moves skillRoundObj with the
    /// pointer.
    /// </summary>
    private bool skilldrag;
    /// <summary>
    /// Blocks a second SkillClick until SkillObjDisable clears it, one second after the drag is
    /// released.
    /// </summary>
    private bool skilling;
    /// <summary>
    /// Time-skill target. For the player it is relative to the hero's local position; in
    /// AITimeAttackSkill it is a position returned by SearchNearSolidier.
    /// </summary>
    private Vector3 skilldragPos;
    // rand var
    private int rand;
    private string randStr;

    /// <summary>
    /// Pool slot returned by bulletMng.ActiveBullet. The value -1 means no bullet was available,
    /// and the spawn is skipped.
    /// </summary>
    private int bulletNum;
    private Bullet_Straight bulletStraight;
    private Bullet_Circle bulletCircle;

    // click attack var
    private RaycastHit[] hit;
    private bool attackok;

    public Hero_Frank() { }

    // sprite init
    public override void Init(bool _isAI = false)
    {
        base.Init(_isAI);
        // Switches every material of the "char_frank" collection to the tk2d BlendVertexColor
        // shader before the sprite is given that collection.
        for (int i = 0; i < DataBase.Instance.gameCollect["char_frank"].materials.Length; i++) { DataBase.Instance.gameCollect["char_frank"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor"); }
        sprite.Collection = DataBase.Instance.gameCollect["char_frank"];
        skilling = false;
        skilldrag = false;
        // Frame count for a normal attack. ChangeAttack resets it to 18 or 20 on each attack.
        aniMaxNum = 18;

        // Spawn points for the hammer bullet, one per attack direction. The ATTACK case picks one
        // with bulletdir.
        bulletPointList[0] = new Vector3(-486, 119, 0);
        bulletPointList[1] = new Vector3(-492, 119, 0);
        bulletPointList[2] = new Vector3(-484, 119, 0);
        bulletPointList[3] = new Vector3(-460, 119, 0);
        bulletPointList[4] = new Vector3(-413, 119, 0);
        skillObj = trans.Find("fra_skill").gameObject;

        if (isAI)
        {
            // Rotates the skill effect to mirror it for the AI side.
            skillObj.transform.localEulerAngles = new Vector3(0, -180, 180);
            for (int i = 0; i < bulletPointList.Length; i++)
            {
                // AI spawn points are moved by the AI root's local position, because the AI hero
                // sits under that root.
                bulletPointList[i] += GameManager.Instance.root_aichar.transform.localPosition;
            }
            this.tag = "AIPlayer";
            // aicharPoint combines a fixed offset with the parent's position. AutoAttack and the
            // time skill measure AI ranges and targets from this point.
            GameManager.Instance.aicharPoint = new Vector3(-424, 3, 0) + trans.parent.localPosition;
            trans.localPosition = new Vector3(-434, -113, 0);
            beforeCharPos = trans.localPosition;
        }
        else
        {
            // The time gauge and the looping skill-drag hint exist only outside "aibattle" stages.
            if(DataBase.Instance.selectstage != "aibattle")
            {
                GameManager.Instance.fra_guage_time.SetActive(true);
                GameManager.Instance.charSkillLoop.SetInit("skill_drag_", 5, 0.2f);
            }

            // Infinity stages place the hero 20 units further right than other stages: -380
            // against -400.
            if(DataBase.Instance.selectstage == "infinity")
            {
                GameManager.Instance.charPoint = new Vector3(-380, 3, 0);
                trans.localPosition = new Vector3(-380, -113, 0);
            }
            else
            {
                GameManager.Instance.charPoint = new Vector3(-400, 3, 0);
                trans.localPosition = new Vector3(-400, -113, 0);
            }

            // The position saved at start. The ATTACK case later adds trans.localPosition -
            // beforeCharPos to the spawn point, so the hammer follows a hero that has walked.
            beforeCharPoint = GameManager.Instance.charPoint;
            beforeCharPos = trans.localPosition;
        }
        if (DataBase.Instance.selectstage == "infinity")
        {
            // Lower sprites draw on top: with y = -113, the order is 360 + 113 = 473. In infinity
            // stages the shadow's y is subtracted as well.
            sprite.SortingOrder = 360 - (int)(trans.localPosition.y) - (int)(shadow.transform.localPosition.y);
        }
        else
        {
            sprite.SortingOrder = 360 - (int)(trans.localPosition.y);
        }
        nextTimeAttack = false;
        ChangeState(HeroState.IDLE);
        // The coroutine runs until GetGameFinish returns true.
        StartCoroutine("LoopAnimation");
    }

    public override void ChangeInit(bool isFriend, int _level)
    {
        base.ChangeInit(isFriend, _level);
        // The base reinit runs first. The gauge is then shown again and the skill button is
        // pointed at this hero, so its UIButtonMessage reaches this object.
        GameManager.Instance.fra_guage_time.SetActive(true);

        GameManager.Instance.uiCharSkill.GetComponent<UIButtonMessage>().target = gameObject;
        // State is set to NONE first, so the next ChangeState to IDLE is a real transition.
        state = HeroState.NONE;
        ChangeState(HeroState.IDLE);
        if (isFriend == true)
        {
            // In the friend case the gauge value is reset to 10, the timed attack is cleared, and
            // the skill button collider is turned off until the gauge allows the skill again.
            time = 10;
            timeattack = false;
            GameManager.Instance.charSkillLoop.SetInit("skill_drag_", 5, 0.2f);
            GameManager.Instance.charSkillLoop.Stop();
            GameManager.Instance.uiCharSkill.GetComponent<BoxCollider>().enabled = false;
        }
    }

    // animation loop
    public override IEnumerator LoopAnimation()
    {
        while (true)
        {
            // The game-finish check runs before each wait. The loop therefore stops at most one
            // tick after the game ends.
            if (GameManager.Instance.GetGameFinish() == true)
            {
                break;
            }
            // loopSpeed is set by the Change* methods and sets the frame rate for each state, from
            // 0.02 s per frame (normal attack) to 0.08 s (collect).
            yield return new WaitForSeconds(loopSpeed);

            // per status case func
            switch (state)
            {
                case HeroState.DEAD:
                    aniNum++;
                    // The "die" animation plays through frame 33. It then switches to the 0–14
                    // "idle" loop while the state stays DEAD.
                    if (aniNum > 33 && aniStr == "die")
                    {
                        // animatino end dead
                        aniStr = "idle";
                        aniNum = 0;
                        aniMaxNum = 14;
                    }

                    if ((aniStr == "idle") && (aniNum > aniMaxNum))
                    {
                        aniNum = 0;
                    }
                    break;

                case HeroState.COLLECT:
                    aniNum++;
                    // Holding collect for more than ten frames releases the shot. Letting go
                    // earlier sends ClickAttack or AutoAttack back to IDLE, which cancels it.
                    if (aniNum > 10)
                    {
                        ChangeState(HeroState.SHOOT);
                    }
                    break;
                case HeroState.SHOOT:
                    aniNum++;
                    // Frame 4 of the shoot animation turns on the skill effect and initialises it
                    // for the current side.
                    if (aniNum == 4)
                    {
                        skillObj.SetActive(true);
                        skillObj.GetComponent<Fra_Skill>().Init(isAI);
                    }

                    // next status
                    if (aniNum > 25)
                    {
                        ChangeState(HeroState.IDLE);
                    }
                    break;

                case HeroState.ATTACK:
                    aniNum++;
                    // The hammer bullet is spawned only on frame 5 of a normal attack. The time
                    // attack uses frame 12 below.
                    if (nextTimeAttack == false && aniNum == 5)
                    {
                        // sound
                        AudioManager.Instance.Play(36, false, "effect", 3, -1, false, 0f);

                        // big bullet make
                        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                        if (bulletNum != -1)
                        {
                            bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                            // Spawn point example: the hero moved from x -400 to -380 and
                            // bulletdir is 0. The bullet then starts at (-486 + 20, 119) = (-466,
                            // 119) and heads for attackPos.
                            bulletStraight.Init(elemental, attackType, null, bulletPointList[bulletdir] + (trans.localPosition - beforeCharPos), attackPos, GameManager.Instance.GetAtlas("char"), "frank_hammer");
                            bulletStraight.SetMoveRange(range);
                            bulletStraight.SetAngleRotate(false);
                            bulletStraight.SetAniRotate(true);
                            rand = UnityEngine.Random.Range(0, 100);
                            // Random.Range(0, 100) returns 0–99, so values 0–9 give the "Stun"
                            // effect: a 10% chance per hammer.
                            if (rand < 10)
                            {
                                randStr = "Stun";
                            }
                            else
                            {
                                randStr = string.Empty;
                            }

                            if (isAI == true)
                            {
                                // The two sides differ only in the tag strings, which select whose
                                // bullet this is and what it may hit.
                                bulletStraight.SetTargetInfo(bulletNum, "AIPlayer", "NotMonster", false, power, randStr, 0, 3);
                            }
                            else
                            {
                                bulletStraight.SetTargetInfo(bulletNum, "Player", "Monster", false, power, randStr, 0, 3);
                            }
                            // A 25×25 collider centred on the bullet.
                            bulletStraight.SetCollider(Vector3.zero, Vector3.one * 25);
                            bulletStraight.SetEgnoreGate();
                            bulletStraight.SetAI(isAI);
                        }
                    }

                    if (nextTimeAttack == true && aniNum == 12)
                    {
                        // time skill attack
                        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");

                        if (isAI == true)
                        {
                            if (bulletNum != -1)
                            {
                                // The AI's skilldragPos already holds a position from the search,
                                // so its x is used as given. The target y is the AI hero line,
                                // aicharPoint.y.
                                tempf = skilldragPos.x;
                                bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
                                // The AI bullet starts up and to the right of the hero (+99, +212)
                                // and includes the parent's offset. The player version below
                                // mirrors this to -99.
                                bulletCircle.Init(elemental, attackType, null, trans.localPosition + trans.parent.localPosition + new Vector3(99, 212, 0), new Vector3(tempf, GameManager.Instance.aicharPoint.y, 0), GameManager.Instance.GetAtlas("common_effect"), "fra_songgotsss");
                                bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "explosion_", 9, 0.1f, 0, true);
                                // The circle bullet deals a tenth of the hero's power and applies
                                // "Airborne". It also receives the six random positions picked
                                // when the skill was aimed.
                                bulletCircle.SetTargetInfo(bulletNum, "AIPlayer", "NotMonsterShadow", false, power * 0.1f, "Airborne", 0, 0);
                                bulletCircle.SetPotan(autoRandPos);
                                bulletCircle.SetCircle(null, 0.5f, 200, 0);
                                bulletCircle.SetCollider(Vector3.zero, Vector3.zero);
                                bulletCircle.SetEgnoreGate();
                                bulletCircle.SetAI(isAI);
                            }
                        }
                        else
                        {
                            if (bulletNum != -1)
                            {
                                // The player's skilldragPos is relative to the hero, so the hero's
                                // x is added back. For example, a drag of 150 from a hero at -400
                                // targets x -250.
                                tempf = skilldragPos.x + trans.localPosition.x;
                                bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
                                bulletCircle.Init(elemental, attackType, null, trans.localPosition + new Vector3(-99, 212, 0), new Vector3(tempf, trans.localPosition.y, 0), GameManager.Instance.GetAtlas("common_effect"), "fra_songgotsss");
                                bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "explosion_", 9, 0.1f, 0, true);

                                bulletCircle.SetTargetInfo(bulletNum, "Player", "MonsterShadow", false, power * 0.1f, "Airborne", 0, 0);
                                bulletCircle.SetPotan(autoRandPos);
                                bulletCircle.SetCircle(null, 0.5f, 200, 0);
                                bulletCircle.SetCollider(Vector3.zero, Vector3.zero);
                                bulletCircle.SetEgnoreGate();
                                bulletCircle.SetAI(isAI);
                            }
                        }

                        // timeAttack reset
                        nextTimeAttack = false;
                        timeattack = false;
                        if (isAI == false)
                        {
                            GameManager.Instance.charSkillLoop.Stop();
                            GameManager.Instance.uiCharSkill.GetComponent<BoxCollider>().enabled = false;
                        }
                    }

                    // attack end
                    if (aniNum > aniMaxNum)
                    {
                        ChangeState(HeroState.IDLE);
                    }
                    break;

                case HeroState.IDLE:
                    aniNum++;
                    // Idle loops frames 0–14 and walk loops frames 0–9.
                    if (aniNum > 14) { aniNum = 0; }
                    break;
                case HeroState.WALK:
                    aniNum++;
                    if (aniNum > 9) { aniNum = 0; }
                    break;
            }

            // sprite control
            sprite.SetSprite("fra_" + aniStr + "_" + aniNum);
        }
    }

    // state control func
    public override bool ChangeIdle()
    {
        // anistr
        loopSpeed = 0.05f;
        aniStr = "idle";
        return true;
    }

    public override bool ChangeAttack()
    {
        // Attacks are refused while stunned, knocked back or frozen. The caller's ChangeState gets
        // false.
        if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }

        // attack Angle
        SelectAttackDir();

        // attack animationm
        loopSpeed = 0.02f;

        //if time attack
        if (nextTimeAttack == true)
        {
            AudioManager.Instance.Play(38, false, "effect", 1, -1, false, 0f);
            loopSpeed = 0.06f;
            aniStr = "time";
            aniMaxNum = 20;
        }
        else { aniMaxNum = 18; }
        return true;
    }

    public override bool ChangeWalk()
    {
        // Walking can only start from IDLE.
        if (state != HeroState.IDLE)
        {
            return false;
        }
        // anistr
        loopSpeed = 0.05f;
        aniStr = "walk";
        return true;
    }

    public override bool ChangeShoot()
    {
        if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }

        // damage
        if (isAI == true)
        {
            GameManager.Instance.AIHit(elemental, null, attackType, GameManager.Instance.aichar_maxhp * 0.1f, 0, true);
        }
        else
        {
            GameManager.Instance.Hit(elemental, null, attackType, GameManager.Instance.char_maxhp * 0.1f, 0, false);
        }

        loopSpeed = 0.05f;
        aniStr = "shoot";
        return true;
    }

    public override bool ChangeCollect()
    {
        if (state == HeroState.STUN ||
            state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }

        // sound
        collectSound = AudioManager.Instance.Play(37, false, "effect", 2, -1, false, 0f);

        // anistr
        loopSpeed = 0.08f;
        aniStr = "collect";
        return true;
    }

    public override bool ChangeIcicle()
    {
        // shooting no
        if (state == HeroState.SHOOT)
        {
            return false;
        }

        if (state == HeroState.STUN ||
            state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }
        return true;
    }

    public override bool ChangeKnockback()
    {
        if (state == HeroState.SHOOT)
        {
            return false;
        }

        if (state == HeroState.STUN ||
            state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }
        return true;
    }

    public override bool ChangeAirborne()
    {
        if (state == HeroState.SHOOT)
        {
            return false;
        }

        if (state == HeroState.STUN ||
            state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }
        return true;
    }

    public override bool ChangeStun()
    {
        if (state == HeroState.SHOOT)
        {
            return false;
        }

        if (state == HeroState.STUN ||
            state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
        {
            return false;
        }
        return true;
    }

    public override bool ChangeDead()
    {
        // Death is always accepted, whatever the current state.
        AudioManager.Instance.Play(20, false, "voice", 1, -1, false, 0f);
        loopSpeed = 0.05f;
        aniStr = "die";
        return true;
    }

    // skill funcs
    public void SkillClick()
    {
        // skilling blocks re-entry until SkillObjDisable runs, one second after the drag ends.
        if (skilling == true)
        {
            return;
        }

        if (state == HeroState.STUN || state == HeroState.ICICLE || state == HeroState.KNOCKBACK)
        {
            return;
        }

        skilling = true;
        skilldrag = true;
        // The screen point is converted to world space and placed on mousePoint.
        // mousePoint.localPosition then gives it in the same local space as the hero, and
        // subtracting the hero's position makes it relative.
        skilldragPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mousePoint.position = skilldragPos;
        skilldragPos = mousePoint.localPosition - trans.localPosition;
        skilldragPos.z = 0;
        skillRoundObj.SetActive(true);
        skillRoundObj.transform.localPosition = skilldragPos;
        // The ring's scale comes from the "frank_skillrange" game-data string. float.Parse throws
        // if the entry is not a number.
        skillRoundObj.transform.localScale = Vector3.one * (float.Parse(DataBase.Instance.gamedataList["frank_skillrange"]));
    }

    private IEnumerator SkillObjDisable()
    {
        // The ring stays visible for one second after release before skilling is cleared.
        yield return new WaitForSeconds(1);
        skillRoundObj.SetActive(false);
        skilling = false;
    }

    private void Update()
    {
        // Pressing D adds 1000 to the time gauge.
        if (Input.GetKeyDown(KeyCode.D))
        {
            AddTimeGuage(1000f);
        }

        // basic func
        if (isTimeAttackCheck == true)
        {
            // The gauge fills in cooltime seconds. With cooltime 10, each second adds 0.1.
            AddTimeGuage(Time.deltaTime * (1f / cooltime));
        }


        // In infinity stages, a held press on a move control walks the hero, and the frame ends
        // there, skipping attack input. Releasing while walking calls HeroUp.
        if (DataBase.Instance.selectstage == "infinity")
        {
            if (Input.GetMouseButton(0))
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

            if (Input.GetMouseButtonUp(0))
            {
                if (state == HeroState.WALK)
                {
                    HeroUp();
                    return;
                }
            }
        }

        if (isAI == false)
        {
            if (skilldrag == true)
            {
                // While dragging, the ring follows the pointer, using the same hero-relative
                // conversion as SkillClick.
                if (Input.GetMouseButton(0))
                {
                    skilldragPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    mousePoint.position = skilldragPos;
                    skilldragPos = mousePoint.localPosition - trans.localPosition;
                    skilldragPos.z = 0;
                    skillRoundObj.transform.localPosition = skilldragPos;
                }
                if (Input.GetMouseButtonUp(0))
                {
                    if (skillRoundObj.activeSelf == true)
                    {
                        StartCoroutine("SkillObjDisable");
                    }

                    // The pet manager's drag object copies the ring's position and scale.
                    // ResetSkillPosList rebuilds skillPosList, and the random picks below draw
                    // from it.
                    GameManager.Instance.petMng.skilldragObj.transform.localPosition = mousePoint.localPosition;
                    GameManager.Instance.petMng.skilldragObj.transform.localScale = skillRoundObj.transform.localScale;
                    GameManager.Instance.petMng.ResetSkillPosList();
                    // each ran num
                    for (int i = 0; i < autoRandIndex.Length; i++)
                    {
                        // A duplicate index moves i back one step so the slot is drawn again. The
                        // loop can only finish once six different indices exist, so skillPosList
                        // needs at least six entries.
                        autoRandIndex[i] = UnityEngine.Random.Range(0, GameManager.Instance.petMng.skillPosList.Count);
                        for (int j = 0; j < i; j++)
                        {
                            if (autoRandIndex[j] == autoRandIndex[i])
                            {
                                i--;
                                break;
                            }
                        }

                        autoRandPos[i] = GameManager.Instance.petMng.skillPosList[autoRandIndex[i]];
                    }

                    // Firing the skill empties the gauge and queues the time attack. ChangeAttack
                    // and the ATTACK case use nextTimeAttack.
                    time = 0;
                    guage_time.fillAmount = time / 1f;
                    nextTimeAttack = true;
                    ChangeState(HeroState.ATTACK);
                    skilldrag = false;
                }
            }
            // end click
        }
        // end isAI

        if (isAI == false && GameManager.Instance.charAuto == false)
        {
            ClickAttack();
        }
        else
        {
            AutoAttack();
        }
    }

    private void SkillCheck()
    {
        //ai skill activate
        if (autoHPSkill == true && GameManager.Instance.GetAIHpPer() > 0.5f &&
            state != HeroState.COLLECT && state != HeroState.SHOOT
             && GameManager.Instance.solidierMng.aliveSolidierList.Count > GameManager.Instance.solidierMng.aialiveSolidierList.Count * 1.5f)
        {
            ChangeState(HeroState.COLLECT);
            autoHPSkill = false;
        }
    }

    public override void AITimeAttackSkill()
    {
        // The target is the soldier nearest the AI hero. Getting charPoint back counts as no
        // target, and the method exits without resetting the gauge.
        skilldragPos = GameManager.Instance.solidierMng.SearchNearSolidier(GameManager.Instance.aicharPoint);
        if (skilldragPos == GameManager.Instance.charPoint)
        {
            return;
        }
        // Only the x of the found soldier is kept. y moves to the AI track centre, and z is
        // cleared.
        skilldragPos.y = GameManager.Instance.aiTrackCenter;
        skilldragPos.z = 0;
        // Stops any pending Invoke of this method so the skill is not aimed again.
        CancelInvoke("AITimeAttackSkill");
        GameManager.Instance.petMng.skilldragObj.transform.localPosition = skilldragPos;
        // Same range scale and random-position picking as the player's drag release in Update,
        // including the need for six distinct skillPosList entries.
        GameManager.Instance.petMng.skilldragObj.transform.localScale = Vector3.one * (float.Parse(DataBase.Instance.gamedataList["frank_skillrange"]));
        GameManager.Instance.petMng.ResetSkillPosList();

        // each ran num
        for (int i = 0; i < autoRandIndex.Length; i++)
        {
            autoRandIndex[i] = UnityEngine.Random.Range(0, GameManager.Instance.petMng.skillPosList.Count);

            for (int j = 0; j < i; j++)
            {
                if (autoRandIndex[j] == autoRandIndex[i])
                {
                    i--;
                    break;
                }
            }

            autoRandPos[i] = GameManager.Instance.petMng.skillPosList[autoRandIndex[i]];
        }

        time = 0;
        // The AI has no gauge to update on screen, so only time is reset.
        if (isAI == false)
        {
            guage_time.fillAmount = time / 1f;
        }
        nextTimeAttack = true;
        ChangeState(HeroState.ATTACK);
        skilldrag = false;
    }

    private void ClickAttack()
    {
        if (Input.GetMouseButtonDown(0) && press == false)
        {
            // On press, hits on tagged UI objects through the UI camera, DontTouch hits through
            // the main camera, or a global dontTouch flag mark this touch as not for the hero. The
            // flag stays set until release.
            ray = GameManager.Instance.uiCamera.ScreenPointToRay(Input.mousePosition);
            hit = Physics.RaycastAll(ray);
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].collider.CompareTag("SoulStone") || hit[i].collider.CompareTag("MagicEffect") || hit[i].collider.CompareTag("ElementSkillUI") || hit[i].collider.CompareTag("DontTouch"))
                {
                    noClickOtherObj = true;
                }
            }

            ray = GameManager.Instance.mainCamera.ScreenPointToRay(Input.mousePosition);
            hit = Physics.RaycastAll(ray);
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].collider.CompareTag("DontTouch"))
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
            if (GameManager.Instance.isScroll == true) { pressNewClick = false; }
            if (DataBase.Instance.selectstage != "aibattle")
            {
                // RealTime.deltaTime is added each frame the button is held. After 0.3 s, with no
                // skill drag active and collecting allowed, the press turns into COLLECT.
                pressTime += RealTime.deltaTime;
                if (pressTime >= 0.3f && GameManager.Instance.petMng.skilldragObj.activeSelf == false && state != HeroState.COLLECT && state != HeroState.SHOOT
                    && GameManager.Instance.dontTouch == false && GameManager.Instance.isScroll == false && GameManager.Instance.collectTouch == true
                    && DataBase.Instance.selectstage != "aibattle")
                {
                    // pressNewClick marks this press as used for collect, so release does not also
                    // fire an attack.
                    pressNewClick = true;
                    ChangeState(HeroState.COLLECT);
                }
            }

        }
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing during collect destroys the charge sound and returns to IDLE. This cancels
            // the shot unless the COLLECT case already moved to SHOOT.
            if (state == HeroState.COLLECT)
            {
                if (collectSound != null) { Destroy(collectSound.gameObject); }
                ChangeState(HeroState.IDLE);
            }
            else if (state == HeroState.IDLE && attackLife == true && pressNewClick == false && noClickOtherObj == false
                && GameManager.Instance.isScroll == false && GameManager.Instance.tutoHeroAttack == true)
            {
                pressTime = 0;
                pos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
                mousePoint.position = pos;
                attackPos = mousePoint.localPosition;
                // Only taps at or to the right of the hero attack. Taps behind the hero are
                // ignored.
                if (pos.x >= trans.position.x)
                {
                    attackLife = false;
                    angle = DataBase.Instance.GetAngle(trans.position, pos);

                    GameManager.Instance.SetHeroAttackPos(mousePoint.localPosition);
                    ChangeState(HeroState.ATTACK);
                    // attackLife stays false from here until attackTrue is invoked, attackSpeed
                    // seconds later.
                    Invoke("attackTrue", attackSpeed);
                }
            }
            // Every release clears the per-touch flags, whatever the branch taken.
            GameManager.Instance.isScroll = false;
            noClickOtherObj = false;
            press = false;
            pressNewClick = false;
        }
    }

    private void AutoAttack()
    {
        // attackok starts true, and each search below can veto it.
        attackok = true;
        if (state != HeroState.COLLECT && state != HeroState.SHOOT && attackLife == true)
        {
            if (isAI == true)
            {
                attackPos = GameManager.Instance.solidierMng.SearchNearSolidierAndGate(GameManager.Instance.aicharPoint, range);
                // For the AI, a target further than range from aicharPoint is treated as out of
                // reach.
                if (Vector2.Distance(GameManager.Instance.aicharPoint, attackPos) > range)
                {
                    attackok = false;
                }
            }
            else
            {
                if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity")
                {
                    attackPos = MonsterManager.Instance.SearchNearMonster(trans.localPosition, (int)range);
                    // The monster search returns Vector3.zero when nothing is found.
                    if (attackPos == Vector3.zero)
                    {
                        attackok = false;
                    }
                }
                else
                {
                    attackPos = GameManager.Instance.solidierMng.SearchAISolidier(trans.localPosition, -1, range);
                    if (Vector2.Distance(GameManager.Instance.charPoint, attackPos) > range)
                    {
                        attackok = false;
                    }
                }
            }

            if (attackok == true)
            {
                attackLife = false;
                // The target's z is added to its y before the angle is computed. For example,
                // (300, -50, 20) becomes y -30.
                attackPos.y += attackPos.z;
                angle = DataBase.Instance.GetAngle(trans.localPosition, attackPos);
                GameManager.Instance.SetHeroAttackPos(attackPos);
                ChangeState(HeroState.ATTACK);
                Invoke("attackTrue", attackSpeed);
            }
        }

        // The AI attacks only through the search above. The input code below is for a player in
        // auto mode, who can still charge collect but does not tap-attack.
        if (isAI == true) { return; }

        if (Input.GetMouseButtonDown(0) && press == false)
        {
            ray = GameManager.Instance.uiCamera.ScreenPointToRay(Input.mousePosition);
            hit = Physics.RaycastAll(ray);
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].collider.CompareTag("SoulStone") || hit[i].collider.CompareTag("MagicEffect")
                    || hit[i].collider.CompareTag("ElementSkillUI") || hit[i].collider.CompareTag("DontTouch"))
                {
                    noClickOtherObj = true;
                }
            }

            // This main-camera ray starts from the mouse position plus the camera transform's
            // local position, and it checks the same four tags as the UI ray.
            ray = mainCamera.ScreenPointToRay(Input.mousePosition + mainCameraTrans.localPosition);
            hit = Physics.RaycastAll(ray);
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].collider.CompareTag("SoulStone") || hit[i].collider.CompareTag("MagicEffect")
                    || hit[i].collider.CompareTag("ElementSkillUI") || hit[i].collider.CompareTag("DontTouch"))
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

        // Same 0.3 s hold-to-collect rule as ClickAttack, but without the scroll and collectTouch
        // conditions.
        if (Input.GetMouseButton(0) && press == true && pressNewClick == false && noClickOtherObj == false && DataBase.Instance.selectstage != "aibattle")
        {
            pressTime += RealTime.deltaTime;
            if (pressTime >= 0.3f && GameManager.Instance.petMng.skilldragObj.activeSelf == false && state != HeroState.COLLECT && state != HeroState.SHOOT
                && GameManager.Instance.dontTouch == false && DataBase.Instance.selectstage != "aibattle")
            {
                pressNewClick = true;
                ChangeState(HeroState.COLLECT);
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // Release cancels collect as in ClickAttack. Autos attack by themselves, so release
            // has no tap-attack branch.
            if (state == HeroState.COLLECT)
            {
                if (collectSound != null) { Destroy(collectSound.gameObject); }
                ChangeState(HeroState.IDLE);
            }

            noClickOtherObj = false;
            press = false;
            pressNewClick = false;
        }
    }

}
