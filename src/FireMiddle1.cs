/*
 * Drives a fire pet that picks a random enemy within range, fires a fireball on frame 10 of its
 * attack animation, and launches one large skill projectile. Start sets layout and frame counts
 * and leaves the object inactive. AttackCheck fills targetObj, AnimationLoop advances a frame
 * counter every loopTime seconds and calls Attack, and Skill switches to the skill animation and
 * starts the CreateIce coroutine. For an AI-side pet, positions are mirrored on x and the target
 * tags given to each bullet are swapped.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class FireMiddle1 : BasePet
{
    private Bullet_Straight bulletStraight;

    private string attackStr;
    private int skillTargetIndex;

    /// <summary>
    /// Candidates within range, keyed 0, 1, 2 in the order found, so a random key below the count
    /// hits an entry; it is cleared at the start of every AttackCheck.
    /// </summary>
    Dictionary<int, GameObject> monList = new Dictionary<int, GameObject>();

    public void Start()
    {
        BaseInit();
        type = "fire";
        grade = "middle1";

        ReadTextFile();
        skillTypeWhole = false;
        skillTypeRange = false;

        loopTime = 0.05f;

        // Non-AI pets take their group offset from the parent; AI pets keep allPosition as already
        // set and sit mirrored at x = -7.
        trans.localPosition = new Vector3(7f, 45f, 0);
        if (!isAI)
        {
            allPosition = trans.parent.localPosition;
        }
        else
        {
            trans.localPosition = new Vector3(-7f, 45f, 0);
        }
        
        
        // Offsets are written for the player side; the loop below negates x for AI, so (9, -9)
        // becomes (-9, -9).
        attackPosList[0] = new Vector3(-6f, 15f, 0);
        attackPosList[1] = new Vector3(0, 0, 0);
        attackPosList[2] = new Vector3(9f, -9f, 0);
        attackPosList[3] = new Vector3(9f, -25f, 0);
        attackPosList[4] = new Vector3(-23f, -36f, 0);

        if (isAI)
        {
            for (int i = 0; i < 5; i++)
            {
                attackPosList[i].x *= -1;
            }
        }

        // With maxnum 15 the loop resets only after num reaches 16, so frames 0 to 15 play per
        // cycle.
        num = 0;
        attacknum = 15;
        idlenum = 15;
        skillnum = 15;
        maxnum = idlenum;
        stateStr = "idle";

        // The pet stays hidden until another component enables it.
        gameObject.SetActive(false);
    }
    protected override void AttackCheck()
    {
        // dis stays at range and is never narrowed here, so every candidate strictly closer than
        // range qualifies, not just the nearest.
        dis = range;
        tempDistance = 0;

        monList.Clear();

        attackCheckNum = 0;

        if (isAI)
        {
            aiTempList = GameManager.Instance.solidierMng.aliveSolidierList;
        }
        else
        {
            // In stage, daily and infinity modes a bat within range takes priority and returns at
            // once, skipping the random pick.
            if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity")
            {
                if (MonsterManager.Instance.SearchBat(allPosition, range) < range)
                {
                    targetObj = MonsterManager.Instance.batObj;
                    return;
                }
                else {
                    aiTempList = MonsterManager.Instance.AliveMonsterList;
                }
            }
            else
            {
                aiTempList = GameManager.Instance.solidierMng.aialiveSolidierList;
            }

        }

        // With no list or no entries, targetObj is left as it was.
        if (aiTempList == null || aiTempList.Count == 0)
        {
            return;
        }

        for (int o = 0; o < aiTempList.Count; o++)
        {
            tempObj = aiTempList[o];

            // Distance is measured from the group position allPosition, not from the pet's own
            // offset.
            tempDistance = Vector2.Distance(allPosition, tempObj.transform.localPosition);

            if (tempDistance < dis)
            {
                monList.Add(attackCheckNum, tempObj);
                attackCheckNum += 1;
            }
        }

        if (monList.Count == 0)
        {
            return;
        }

        // Integer Random.Range excludes the upper bound: with three candidates it returns 0, 1 or
        // 2, matching the keys.
        rand = UnityEngine.Random.Range(0, attackCheckNum);
        targetObj = monList[rand];
    }

    public override IEnumerator AnimationLoop()
    {
        while (true)
        {
            if (GameManager.Instance.GetGameFinish())
            {
                break;
            }

            yield return new WaitForSeconds(loopTime);

            num++;

            // The shot leaves on frame 10 of the attack, and further attacks stay blocked until
            // SePettAttackPossibleInit runs at the end of the cycle.
            if (state == PetState.ATTACK && num == 10)
            {
                Attack();
                attackPossible = false;
            }

            // Past maxnum the cycle ends: counter and bullet delay reset and the pet returns to
            // idle whatever state it was in.
            if (num > maxnum)
            {
                num = 0;
                bulletdelay = bulletdelaybefore;
                SePettAttackPossibleInit();

                ChangeState(PetState.IDLE);

            }

            thisSprite.SetSprite(stateStr + "_" + num);
        }
    }

    public override void Attack()
    {
        // A roll of 0 to 99 below attackper tags the shot with MDEF_DOWN; attackper 30 gives a 30
        // percent chance.
        rand = UnityEngine.Random.Range(0, 100);
        if (rand < attackper)
        {
            attackStr = "MDEF_DOWN";
        }
        else
        {
            attackStr = string.Empty;
        }


        // -1 means the pool had no straight bullet free, and the shot is skipped.
        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");

        if (bulletNum != -1)
        {
            bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
            bulletStraight.Init(elemental, attackType, null, allPosition + trans.localPosition + attackPos, target, GameManager.Instance.GetAtlas("common_effect"), "fireball_", 9, 0.05f, false, false, false);
            bulletStraight.SetMoveRange(range);
            // Depth falls as y rises: with local y 45 and group y 100 it is 360 - 145 = 215.
            bulletStraight.SetDepth(360 - (int)(trans.localPosition.y + allPosition.y));

            if (isAI)
            {
                bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, attack, attackStr, -0.2f, 6f);
            }
            else
            {
                // Player-side fireballs are turned by 180 degrees; AI-side ones keep their
                // orientation.
                bulletStraight.SetTurn(string.Empty, 180f);
                bulletStraight.SetTargetInfo(bulletNum, "Solidier", "Monster", false, attack, attackStr, -0.2f, 6f);
            }

            bulletStraight.SetEgnoreGate();
            bulletStraight.SetCollider(Vector3.zero, new Vector3(130f, 70f, 1f));
        }
    }

    override protected void ChangeState(PetState _state)
    {
        // The base class handles every state; this override only adds the skill sprite prefix and
        // frame count for SKILL.
        base.ChangeState(_state);

        switch (state)
        {
            case PetState.SKILL:
                stateStr = "skill";
                maxnum = skillnum;
                break;
        }  
    }

    public override void Skill()
    {
        attackPossible = false;
        isSkilling = true;
        ChangeState(PetState.SKILL);

        // Started by name as a coroutine so the shot can wait; attack stays blocked until it
        // finishes.
        StartCoroutine("CreateIce");
    }

    IEnumerator CreateIce()
    {
        if (isAI)
        {
            GameManager.Instance.petMng.ResetAISkillPosList();
        }
        else
        {
            GameManager.Instance.petMng.ResetSkillPosList();
        }

        yield return new WaitForSeconds(0.25f);

        // Draws five distinct indices into autoRandPos: on a repeat, s is decremented and the
        // break ends the check, so the loop step redraws the same slot.
        for (int s = 0; s < 5; s++)
        {
            if (isAI)
            {
                autoRandPos[s] = UnityEngine.Random.Range(0, GameManager.Instance.petMng.aiskillPosList.Count);
            }
            else
            {
                autoRandPos[s] = UnityEngine.Random.Range(0, GameManager.Instance.petMng.skillPosList.Count);
            }
            for (int q = 0; q < s; q++)
            {
                if (autoRandPos[q] == autoRandPos[s])
                {
                    s--;
                    break;
                }
            }


        }
        rand = UnityEngine.Random.Range(0, 100);
        // A roll below 10 gives a 10 percent chance to tag the skill shot with Burn.
        if (rand < 10)
        {
            attackStr = "Burn";
        }
        else
        {
            attackStr = string.Empty;
        }

        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
        if (bulletNum != -1)
        {
            attackPos = trans.localPosition;

            bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
            // Fires from the pet's own position toward the shared skill round point with damage
            // attack times skillper; the bullet is made deathless, scaled to 0.7 and given a 330
            // by 140 box.
            bulletStraight.Init(elemental, attackType, null, trans.localPosition + allPosition, GameManager.Instance.petMng.skillRoundPos, GameManager.Instance.GetAtlas("common_effect"), "pnix_", 7, 0.05f, false, false, false);
            bulletStraight.SetMoveRange(range);
            bulletStraight.SetTargetInfo(bulletNum, isAI ? "Monster" : "Solidier", isAI ? "NotMonster" : "Monster", true, attack * skillper, attackStr, 0.1f, 10f);
            bulletStraight.SetDeathless();
            bulletStraight.SetScale(0.7f);

            bulletStraight.SetEgnoreGate();
            bulletStraight.SetCollider(Vector3.zero, new Vector3(330f, 140f));
        }

        // Skilling ends as soon as the projectile is launched, not when it lands.
        isSkilling = false;
        SePettAttackPossibleInit();
    }




}
