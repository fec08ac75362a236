/*
 * An earth pet that idles on a looping sprite, hits its chosen target with one circle bullet, and
 * for its skill sends ground bullets along one or four tracks. Start places the pet and sets its
 * frame counts, mirroring x for the AI side. AttackCheck picks targetObj. AnimationLoop advances
 * num every 0.05 s, calls Attack at frame 12 of the attack animation and returns to IDLE after the
 * last frame. Skill switches to the SKILL animation and starts CreateStone, which spawns the
 * ground bullets after half a second and then re-enables attacks. The AI and player sides differ
 * in spawn side, direction and the tag strings given to SetTargetInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EarthMiddle1 : BasePet
{

    /// <summary>
    /// Holds the pooled bullet that was last activated. It is overwritten on each Attack and each
    /// spawn in CreateStone, so it keeps no per-bullet state between calls.
    /// </summary>
    Bullet_Circle bulletCircle;
    /// <summary>
    /// Status effect sent with the hit: "Stun" when the roll in Attack is below attackper,
    /// otherwise empty.
    /// </summary>
    string attackStr;
    Dictionary<int, GameObject> monList = new Dictionary<int, GameObject>();

    public void Start()
    {
        BaseInit();
        type = "earth";
        grade = "middle1";
        ReadTextFile();

        skillTypeWhole = true;
        skillTypeRange = false;
        isAttackHeight = true;

        // This is the local offset under the parent. The AI side mirrors it to x = -2 below.
        trans.localPosition = new Vector3(2, 31, 0);
        // Only the player side copies the parent's position into allPosition here. The targeting
        // and spawn code later measures from allPosition.
        if (!isAI)
            allPosition = trans.parent.localPosition;
        else
        {
            trans.localPosition = new Vector3(-2, 31, 0);
        }

        // These five attack offsets are written for the player side, which faces right.
        attackPosList[0] = new Vector3(81, 31, 0);
        attackPosList[1] = new Vector3(87, 25, 0);
        attackPosList[2] = new Vector3(70, 15, 0);
        attackPosList[3] = new Vector3(35, 12, 0);
        attackPosList[4] = new Vector3(-8, 12, 0);

        if (isAI)
        {
            // AI pets face the other way, so each x is negated and y is kept. For example, (81,
            // 31) becomes (-81, 31).
            for (int i = 0; i < 5; i++)
            {
                attackPosList[i].x *= -1;
            }
        }

        // num is the current frame and maxnum the last frame of the current animation. Idle uses
        // maxnum = 15, so sprites idle_1..idle_15 play, then num wraps and idle_0 is shown.
        num = 0;
        attacknum = 20;
        idlenum = 15;
        maxnum = idlenum;

        stateStr = "idle";

        // The pet starts hidden and has to be activated from outside this class.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Picks the nearest active enemy into targetObj. If nothing qualifies, targetObj keeps its
    /// previous value.
    /// </summary>
    protected override void AttackCheck()
    {
        // dis starts at range, so only targets strictly closer than range can win, and each closer
        // one lowers the bar.
        dis = range;
        tempDistance = 0;
        monList.Clear();

        // AI pets target the player's soldiers. The player pet targets monsters in stage, daily
        // and infinity modes, and the AI's soldiers in any other mode.
        if (isAI)
        {
            aiTempList = GameManager.Instance.solidierMng.aliveSolidierList;
        }
        else
        {
            if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily"  || DataBase.Instance.selectstage == "infinity")
            {
                // A bat within range becomes the target, and the scan below is skipped.
                if (MonsterManager.Instance.SearchBat(allPosition, range) < range)
                {
                    targetObj = MonsterManager.Instance.batObj;
                    return;
                }
                else
                {
                    aiTempList = MonsterManager.Instance.AliveMonsterList;
                }
            }
            else
            {
                aiTempList = GameManager.Instance.solidierMng.aialiveSolidierList;
            }
        }

        // A missing or empty list leaves targetObj unchanged.
        if (aiTempList == null || aiTempList.Count == 0)
            return;

        for (int i = 0; i < aiTempList.Count; i++)
        {
            tempObj = aiTempList[i];
            if (tempObj.activeSelf)
            {
                tempDistance = Vector2.Distance(allPosition, tempObj.transform.localPosition);
                // Example with range 300 and distances 250, 120, 180: the first object wins, then
                // the second replaces it with dis 120, and the third is rejected.
                if (tempDistance < dis)
                {
                    dis = tempDistance;
                    targetObj = aiTempList[i];
                }
            }
        }
    }

    /// <summary>
    /// The loop runs until the game reports that it is finished. Each tick waits 0.05 s, advances
    /// num and shows the sprite stateStr_num, for example "attack_12".
    /// </summary>
    public override IEnumerator AnimationLoop()
    {
        while (true)
        {
            if (GameManager.Instance.GetGameFinish())
                break;
            yield return new WaitForSeconds(0.05f);

            num++;

            if (state == PetState.ATTACK)
            {
                // Attack fires once per attack cycle, at frame 12, about 0.6 s after the cycle
                // starts.
                if (num == 12)
                {
                    Attack();
                    attackPossible = false;
                }
            }

            // After the last frame, num wraps to 0, the base re-initialises attack possibility and
            // the state goes to IDLE. This also ends the skill animation.
            if (num > maxnum)
            {
                num = 0;
                SePettAttackPossibleInit();
                ChangeState(PetState.IDLE);
            }

            thisSprite.SetSprite(stateStr + "_" + num);
        }
        yield break;
    }

    /// <summary>
    /// Rolls the stun chance first, then takes a free circle bullet from the pool. When the pool
    /// returns -1, nothing is fired.
    /// </summary>
    public override void Attack()
    {
        // The int overload of Random.Range excludes 100, so rand is 0..99. An attackper of 30
        // gives a 30% chance.
        rand = Random.Range(0, 100);
        if (rand < attackper)
        {
            attackStr = "Stun";
        }
        else
            attackStr = "";

        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
        if (bulletNum != -1)
        {
            bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
            // The spawn point is the parent position plus the pet's local offset plus attackPos.
            bulletCircle.Init(elemental, attackType, null, allPosition + trans.localPosition + attackPos, target,
                GameManager.Instance.GetAtlas("common_effect"), "earchmid_normal_", 0, 0.0f, false, false);

            bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "earthmid_broken_", 8, 0.05f, 0, true);
            if (isAI)
            {
                // The AI and player sides pass opposite tag strings, so each side's bullets look
                // for the other side.
                bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, attack, attackStr, 0, 3);
            }
            else
            {
                bulletCircle.SetTargetInfo(bulletNum, "Solidier", "Monster", false, attack, attackStr, 0, 3);
            }

            bulletCircle.SetCircle(targetObj, 0.5f, 200, height);
            // Depth is 360 minus the combined y. For example, a combined y of 131 gives depth 229.
            bulletCircle.SetDepth(360 - (int)(trans.localPosition.y + allPosition.y));
            bulletCircle.SetRotation(false);
            bulletCircle.SetScale(0.7f);
            bulletCircle.SetEgnoreGate();
            bulletCircle.SetCollider(new Vector3(0, 0, 0), new Vector3(50, 50, 1));
        }
    }

    /// <summary>
    /// After the base change, SKILL replaces stateStr and sets 20 frames. Other states keep what
    /// the base set.
    /// </summary>
    protected override void ChangeState(PetState _state)
    {
        base.ChangeState(_state);
        if (state == PetState.SKILL)
        {
            stateStr = "skill";
            maxnum = 20;
        }
    }

    /// <summary>
    /// Blocks attacks and marks the pet as skilling before the SKILL animation starts. CreateStone
    /// is started by its name.
    /// </summary>
    public override void Skill()
    {
        attackPossible = false;
        isSkilling = true;
        ChangeState(PetState.SKILL);
        StartCoroutine("CreateStone");
    }

    /// <summary>
    /// Waits 0.5 s, then spawns the ground bullets. The branch depends on side and mode.
    /// </summary>
    IEnumerator CreateStone()
    {
        yield return new WaitForSeconds(0.5f);

        // AI pet: one bullet starts at x = 3800 on the AI track line (aiTrackCenter + 67) and
        // moves left at speed 700.
        if (isAI)
        {
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
            if (bulletNum != -1)
            {
                bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
                bulletCircle.Init(elemental, attackType, null, new Vector3(3800, GameManager.Instance.aiTrackCenter + 67, 0),
                                Vector3.left, GameManager.Instance.GetAtlas("common_effect"), "earthmid_skill_", 5, 0.05f, false, false);
                bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "shadow", -1, 0, -1);
                bulletCircle.ViewUner();
                bulletCircle.SetUnderPos(Vector3.up * -88);
                bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, attack * skillper, "Airborne", 0, 0);

                bulletCircle.SetDeathless();
                bulletCircle.SetColliderLife(true);
                bulletCircle.SetScale(0.8f);
                bulletCircle.SetScale("under", 1);
                bulletCircle.Bounce(0.2f, 200, 0.6f);
                bulletCircle.SetSpeed(700f);
                bulletCircle.SetDepth(360 - (GameManager.Instance.aiTrackCenter + 67));
                bulletCircle.SetEgnoreGate();
                bulletCircle.SetCollider(new Vector3(0, -75, 0), new Vector3(180, 110, 1));
            }
        }
        else
        {
            // Player pet in aibattle or infinity mode: one bullet starts at x = -800 on the AI
            // track line and moves right.
            if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
            {
                bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
                if (bulletNum != -1)
                {
                    bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
                    bulletCircle.Init(elemental, attackType, null, new Vector3(-800, GameManager.Instance.aiTrackCenter + 67, 0),
                                    Vector3.right, GameManager.Instance.GetAtlas("common_effect"), "earthmid_skill_", 5, 0.05f, false, false);
                    bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "shadow", -1, 0, -1);
                    bulletCircle.ViewUner();
                    bulletCircle.SetUnderPos(Vector3.up * -88);


                    if (isAI)
                    {
                        bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, attack * skillper, "Airborne", 0, 0);
                    }
                    else
                    {
                        bulletCircle.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, attack * skillper, "Airborne", 0, 0);
                    }


                    bulletCircle.SetDeathless();

                    bulletCircle.SetColliderLife(true);
                    bulletCircle.SetScale(0.8f);
                    bulletCircle.SetScale("under", 1);
                    bulletCircle.Bounce(0.2f, 200, 0.6f);
                    bulletCircle.SetSpeed(-700f);
                    bulletCircle.SetDepth(360 - (GameManager.Instance.aiTrackCenter + 67));
                    bulletCircle.SetEgnoreGate();
                    bulletCircle.SetCollider(new Vector3(0, -75, 0), new Vector3(180, 110, 1));
                }
            }
            else
            {
                // Other modes: one bullet per soldier track, for four tracks, 0.2 s apart.
                // solidierTrackY must hold at least four entries.
                for (int i = 0; i < 4; i++)
                {
                    bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
                    if (bulletNum != -1)
                    {
                        bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
                        bulletCircle.Init(elemental, attackType, null, new Vector3(-800, GameManager.Instance.solidierTrackY[i] + 67, 0),
                                        Vector3.right, GameManager.Instance.GetAtlas("common_effect"), "earthmid_skill_", 5, 0.05f, false, false);
                        bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "shadow", -1, 0, -1);
                        bulletCircle.ViewUner();
                        bulletCircle.SetUnderPos(Vector3.up * -88);

                        if (isAI)
                        {
                            bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, attack * skillper, "Airborne", 0, 0);
                        }
                        else
                        {
                            bulletCircle.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, attack * skillper, "Airborne", 0, 0);
                        }

                        bulletCircle.SetDeathless();

                        bulletCircle.SetColliderLife(true);
                        bulletCircle.SetScale(0.8f);
                        bulletCircle.SetScale("under", 1);
                        bulletCircle.Bounce(0.2f, 200, 0.6f);
                        bulletCircle.SetSpeed(-700f);
                        // Depth follows each bullet's own track y, so each of the four bullets
                        // gets a different depth.
                        bulletCircle.SetDepth(360 - (GameManager.Instance.solidierTrackY[i] + 67));
                        bulletCircle.SetEgnoreGate();
                        bulletCircle.SetCollider(new Vector3(0, -75, 0), new Vector3(180, 110, 1));
                    }
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
        // Runs only after all spawns finish. On the four-track path that is 0.5 + 4 × 0.2 = 1.3 s
        // after Skill.
        SePettAttackPossibleInit();
        isSkilling = false;
        yield break;
    }
}
