/*
 * A fire pet that shoots straight bullets at its nearest target, and whose skill fires repeated
 * straight shots at the skill round position, one per animation cycle, (int)skillper2 times. Start
 * places the pet and mirrors attack offsets for the AI side. AnimationLoop fires at frame 7 in
 * ATTACK or SKILL and chooses the next state. Skill fixes skillPos, speeds frames to 0.01 s and
 * enters SKILL. Attack reads target and tempattack, which the loop sets before each call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class FireMiddle0 : BasePet
{

    /// <summary>
    /// Damage for the next Attack. It is attack in ATTACK and attack × skillper in SKILL.
    /// </summary>
    float tempattack = 0;

    Bullet_Straight bulletStraight;
    /// <summary>
    /// Vector3 is a struct, so this copy keeps the position the skill had at its start.
    /// </summary>
    Vector3 skillPos = Vector3.zero;
    int skillTargetIndex = 0;
    Dictionary<int, GameObject> monList = new Dictionary<int, GameObject>();

    
    public void Start()
    {
        BaseInit();
        type = "fire";
        grade = "middle0";
        ReadTextFile();

        skillTypeWhole = false;
        skillTypeRange = false;
        loopTime = 0.05f;
        trans.localPosition = new Vector3(7, 45, 0);
        if (!isAI)
            allPosition = trans.parent.localPosition;
        else
        {
            trans.localPosition = new Vector3(-7, 45, 0);
        }

        // These offsets face right for the player side. For the AI they are mirrored in x below,
        // for example (29, -12) becomes (-29, -12).
        attackPosList[0] = new Vector3(29, -12, 0);
        attackPosList[1] = new Vector3(44, -22, 0);
        attackPosList[2] = new Vector3(52, -33, 0);
        attackPosList[3] = new Vector3(50, -39, 0);
        attackPosList[4] = new Vector3(32, -49, 0);

        if (isAI)
        {
            for (int i = 0; i < 5; i++)
            {
                attackPosList[i].x *= -1;
            }
        }

        num = 0;
        attacknum = 14;
        idlenum = 15;
        skillnum = 16;
        maxnum = idlenum;

        stateStr = "idle";

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Nearest active enemy strictly inside range; a bat in range is chosen first, and the scan
    /// below is then skipped.
    /// </summary>
    protected override void AttackCheck()
    {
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
            return;

        for (int i = 0; i < aiTempList.Count; i++)
        {
            tempObj = aiTempList[i];
            if (tempObj.activeSelf)
            {
                tempDistance = Vector2.Distance(allPosition, tempObj.transform.localPosition);
                if (tempDistance < dis)
                {
                    dis = tempDistance;
                    targetObj = aiTempList[i];
                }
            }
        }
    }

    public override IEnumerator AnimationLoop()
    {
        while (true)
        {
            if (GameManager.Instance.GetGameFinish())
                break;
            yield return new WaitForSeconds(loopTime);

            num++;

            if (state == PetState.SKILL)
            {
                if (num == 7)
                {
                    target = skillPos;
                    skillTargetIndex++;
                    // The index increments before the compare, so the skill fires exactly
                    // (int)skillper2 shots. A skillper2 of 3.7 gives 3 shots, and a value below 1
                    // still fires one.
                    if (skillTargetIndex >= (int)skillper2)
                    {
                        isSkilling = false;
                        loopTime = initloopTime;
                        bulletdelay = bulletdelaybefore;
                        // The end of the skill re-enables attacks, while a normal attack clears
                        // attackPossible.
                        attackPossible = true;
                        nextState = PetState.IDLE;
                    }
                    else
                    {
                        nextState = PetState.SKILL;
                    }
                    tempattack = attack * skillper;
                    Attack();
                }
            }

            if (state == PetState.ATTACK)
            {
                if (num == 7)
                {
                    tempattack = attack;
                    Attack();
                    attackPossible = false;
                    nextState = PetState.IDLE;
                }
            }

           
            if (num > maxnum)
            {
                num = 0;
                // Bullet delay is restored on every wrap, not only at the end of the skill.
                bulletdelay = bulletdelaybefore;
                SePettAttackPossibleInit();
                ChangeState(nextState);
            }

            thisSprite.SetSprite(stateStr + "_" + num);
        }
        yield break;
    }

    public override void Attack()
    {
        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
        if (bulletNum != -1)
        {
            bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
            bulletStraight.Init(elemental, attackType, null, allPosition + trans.localPosition + attackPos, target,
                GameManager.Instance.GetAtlas("common_effect"), "firecite_", 5, 0.05f, false, false);
            // The bullet's travel is limited to the pet's own range.
            bulletStraight.SetMoveRange(range);

            bulletStraight.SetCite(3, range);
            if (isAI)
            {
                bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, tempattack, "", 0, 0);
            }
            else
            {
                bulletStraight.SetTargetInfo(bulletNum, "Solidier", "Monster", false, tempattack, "", 0, 0);
            }
            bulletStraight.SetEgnoreGate();
            bulletStraight.SetCollider(Vector3.zero, new Vector3(30, 30, 1));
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
        // Read once here. Every skill shot then targets this same point.
        skillPos = GameManager.Instance.petMng.skillRoundPos;

        skillTargetIndex = 0;
        // Frames advance every 0.01 s during the skill. The final skill shot restores
        // initloopTime.
        loopTime = 0.01f;
        attackPossible = false;
        ChangeState(PetState.SKILL);
        nextState = PetState.SKILL;
    }

}
