/*
 * Drives a pet that lobs a ball at the nearest active enemy within range on frame 4 of its attack
 * animation, and whose skill fires three half-damage balls in a row at one skill point. Start sets
 * layout and frame counts and leaves the object inactive; AttackCheck sets targetObj, and
 * AnimationLoop advances num every loopTime seconds, fires through Attack and, once num passes
 * maxnum, switches to nextState. Skill speeds the loop to 0.01 s and keeps nextState at SKILL
 * until the third shot, then the normal loop time returns and the pet goes idle.
 */
using UnityEngine;
using System.Collections;

public class LowestLowest : BasePet
{
    /// <summary>
    /// Damage handed to the next shot: full attack for a normal shot, half of it during the skill.
    /// </summary>
    private float attackreal;
    private Bullet_Straight bulletStraight;
    /// <summary>
    /// Skill target copied from the pet manager when the skill starts and reused for all three
    /// shots.
    /// </summary>
    private Vector3 skillPos;
    /// <summary>
    /// Counts skill shots; reaching 3 ends the skill.
    /// </summary>
    private int skillTargetIndex;

    public void Start()
    {
        BaseInit();
        type = "jjuguri";
        grade = "jjuguri";

        ReadTextFile();
        skillTypeWhole = false;
        skillTypeRange = false;

        loopTime = 0.05f;

        // AI pets mirror to x = -2 and keep allPosition as already set.
        trans.localPosition = new Vector3(2f, -15f, 0);
        if (!isAI)
        {
            allPosition = trans.parent.localPosition;
        }
        else
        {
            trans.localPosition = new Vector3(-2f, -15f, 0);
        }

        attackPosList[0] = new Vector3(15f, 42f, 0f);
        attackPosList[1] = new Vector3(21f, 35f, 0f);
        attackPosList[2] = new Vector3(23f, 30f, 0f);
        attackPosList[3] = new Vector3(18f, 25f, 0f);
        attackPosList[4] = new Vector3(11f, 23f, 0f);

        // Negates x for AI, so (15, 42) becomes (-15, 42).
        if (isAI)
        {
            for (int i = 0; i < 5; i++)
            {
                attackPosList[i].x *= -1;
            }
        }
   
        num = 0;
        attacknum = 12;
        idlenum = 14;
        maxnum = idlenum;
        stateStr = "idle";

        gameObject.SetActive(false);
    }

    protected override void AttackCheck()
    {
        // dis shrinks to each closer hit, so the loop ends holding the nearest active target
        // strictly inside range.
        dis = range;
        tempDistance = 0;

        if (isAI)
        {
            aiTempList = GameManager.Instance.solidierMng.aliveSolidierList;
        }
        else
        {
            if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity")
            {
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


        if (aiTempList == null || aiTempList.Count == 0)
        {
            return;
        }


        for (int o = 0; o < aiTempList.Count; o++)
        {
            tempObj = aiTempList[o];

            // Inactive entries are skipped even while they remain in the list.
            if (tempObj.activeSelf)
            {
                tempDistance = Vector2.Distance(allPosition, aiTempList[o].transform.localPosition);

                if (tempDistance < dis)
                {
                    dis = tempDistance;
                    targetObj = aiTempList[o];
                }
            }
        }
    }

    public override IEnumerator AnimationLoop()
    {
        while (true)
        {
            if (GameManager.Instance.GetGameFinish())
            {
                break;
            }

            thisSprite.SetSprite(stateStr + "_" + num);

            yield return new WaitForSeconds(loopTime);

            num++;

            // On frame 4 of each skill cycle: the first and second shots keep nextState at SKILL,
            // and the third (index 2 to 3) restores loop time, bullet delay and attack permission
            // and sets IDLE.
            if (state == PetState.SKILL && num == 4)
            {
                target = skillPos;
                attackreal = attack * 0.5f;
                skillTargetIndex++;

                if (skillTargetIndex >= 3)
                {
                    isSkilling = false;
                    loopTime = initloopTime;
                    bulletdelay = bulletdelaybefore;
                    attackPossible = true;
                    nextState = PetState.IDLE;
                }
                else
                {
                    nextState = PetState.SKILL;
                }

                AudioManager.Instance.Play(82, false, "effect", 3);

                Attack();
                
            }

            if (state == PetState.ATTACK && num == 4)
            {
                attackreal = attack;

                AudioManager.Instance.Play(82, false, "effect", 1);

                Attack();
                attackPossible = false;
                nextState = PetState.IDLE;
            }

            // The nextState chosen on frame 4 decides whether the skill repeats or the pet idles.
            if (num > maxnum)
            {
                num = 0;

                SePettAttackPossibleInit();

                ChangeState(nextState);
            }

            thisSprite.SetSprite(stateStr + "_" + num);
        }
    }

    public override void Attack()
    {
        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");

        if (bulletNum != -1)
        {
            bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
            // Spawn point sits 52 above the pet, shifted x -2 for the player side and +2 for AI.
            bulletStraight.Init(elemental, attackType, null,                                                      // 타겟한테 투사체가 가도록 구현
                allPosition + trans.localPosition + (!isAI ? new Vector3(-2f, 52f, 0f) : new Vector3(2f, 52f, 0f)), 
                target, 
                GameManager.Instance.GetAtlas("common_effect"), "ball_", 0, 0f, false, false, true);          

            bulletStraight.SetMoveRange(range);
            // Adds a 3-frame explosion from the same ball sprites when the shot ends.
            bulletStraight.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "ball_", 3, 0.05f, -1, true);

            if (isAI)
            {
                bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, attackreal, string.Empty, 0f, 0f);
            }
            else
            {
                bulletStraight.SetTargetInfo(bulletNum, "Solidier", "Monster", false, attackreal, string.Empty, 0f, 0f);
            }

           
            bulletStraight.SetEgnoreGate();
            bulletStraight.SetCollider(Vector3.zero, new Vector3(-24f, 20f, 1f));
        }
    }

    public override void Skill()
    {
        if (isAI)
        {
            GameManager.Instance.petMng.ResetAISkillPosList();
        }
        else
        {
            GameManager.Instance.petMng.ResetSkillPosList();
        }

        skillPos = GameManager.Instance.petMng.skillRoundPos;
        skillTargetIndex = 0;
        // 0.01 s per frame runs the skill animation five times faster than the normal 0.05 s loop.
        loopTime = 0.01f;
        attackPossible = false;
        ChangeState(PetState.SKILL);
        // Set after ChangeState so the first cycle end re-enters SKILL instead of idling.
        nextState = PetState.SKILL;
    }
}
