/*
 * A fire pet that attacks a random target in range, and whose skill fires five shots, one per
 * animation cycle, at five distinct random skill positions. AttackCheck gathers in-range targets
 * into monList and picks one at random. AnimationLoop fires at frame 10 in ATTACK or SKILL. Skill
 * resets the position list, fills autoRandPos with indices that do not repeat, speeds loopTime to
 * 0.01 s and enters SKILL. AnimationLoop then walks skillTargetIndex through autoRandPos; after
 * the last entry it restores timing and sets IDLE as the next state. Attack reads the target and
 * attackreal set by the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class FireLowest : BasePet
{

    /// <summary>
    /// Damage for the next Attack. It is attack in the ATTACK state and attack × skillper in the
    /// SKILL state.
    /// </summary>
    float attackreal = 0;

    Bullet_Circle bulletCircle;
    string attackStr;
    /// <summary>
    /// Index into autoRandPos for the next skill shot. Skill resets it to 0.
    /// </summary>
    int skillTargetIndex = 0;
    /// <summary>
    /// Maps keys 0..attackCheckNum-1 to the targets found in range during the current check.
    /// </summary>
    Dictionary<int, GameObject> monList = new Dictionary<int, GameObject>();

    // Use this for initialization
    public void Start()
    {
        BaseInit();
        type = "fire";
        grade = "lowest";
        ReadTextFile();

        skillTypeWhole = false;
        skillTypeRange = true;
        isAttackHeight = false;
        // Seconds per animation frame. Skill lowers it to 0.01, and the end of the skill restores
        // initloopTime.
        loopTime = 0.05f;
        trans.localPosition = new Vector3(-1, -20, 0);
        if (!isAI)
            allPosition = trans.parent.localPosition;
        else
        {
            trans.localPosition = new Vector3(1, -20, 0);
        }
        num = 0;
        attacknum = 18;
        idlenum = 14;
        skillnum = 15;
        maxnum = idlenum;

        stateStr = "idle";

        gameObject.SetActive(false);
    }

    protected override void AttackCheck()
    {
        dis = range;
        tempDistance = 0;
        monList.Clear();
        attackCheckNum = 0;
        // attackPossible is cleared at the start of every check, even when a target is found.
        attackPossible = false;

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
            tempDistance = Vector2.Distance(allPosition, tempObj.transform.localPosition);
            // Only objects strictly inside range are collected.
            if (tempDistance < range)
            {
                // Keys follow insertion order. With three targets the keys are 0, 1 and 2, and
                // Random.Range(0, 3) always picks one of them.
                monList.Add(attackCheckNum, tempObj);
                attackCheckNum++;
            }
        }

        // When no target is in range, targetObj keeps its previous value.
        if (monList.Count == 0)
            return;

        rand = Random.Range(0, attackCheckNum);
        targetObj = monList[rand];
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
                if (num == 10)
                {
                    rand = Random.Range(0, 100);
                    // The skill uses a fixed 10% Burn chance instead of attackper.
                    if (rand < 10)
                    {
                        attackStr = "Burn";
                    }
                    else
                        attackStr = "";
                    attackreal = attack * skillper;
                    if (isAI)
                    {
                        // Aims at the skill position picked for this shot. autoRandPos holds
                        // indices into the position list.
                        target = GameManager.Instance.petMng.aiskillPosList[autoRandPos[skillTargetIndex]];
                    }
                    else
                    {
                        target = GameManager.Instance.petMng.skillPosList[autoRandPos[skillTargetIndex]];
                    }
                    skillTargetIndex++;
                    // The last shot restores the normal frame time and bullet delay and queues
                    // IDLE. The state itself changes only when this cycle wraps.
                    if (skillTargetIndex >= autoRandPos.Length)
                    {
                        isSkilling = false;
                        loopTime = initloopTime;
                        bulletdelay = bulletdelaybefore;
                        attackPossible = false;
                        nextState = PetState.IDLE;
                    }
                    else
                    {
                        nextState = PetState.SKILL;
                    }
                    AudioManager.Instance.Play(97, false, "effect", 5, -1, false, 0.0f);
                    Attack();
                }
            }

            if (state == PetState.ATTACK)
            {
                if (num == 10)
                {
                    rand = Random.Range(0, 100);
                    if (rand < attackper)
                    {
                        attackStr = "Burn";
                    }
                    else
                        attackStr = "";
                    attackreal = attack;
                    AudioManager.Instance.Play(97, false, "effect", 5, -1, false, 0.0f);
                    Attack();
                    attackPossible = false;
                    nextState = PetState.IDLE;
                }
            } 
           
            // The wrap applies nextState. In the SKILL state this restarts the skill animation for
            // the next shot.
            if (num > maxnum)
            {
                num = 0;
                SePettAttackPossibleInit();
                ChangeState(nextState);
            }

            thisSprite.SetSprite(stateStr + "_" + num);
        }
        yield break;
    }

    /// <summary>
    /// Fires a circle bullet at target. Nothing spawns when the pool returns -1.
    /// </summary>
    public override void Attack()
    {
        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
        if (bulletNum != -1)
        {
            bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
            if (isAI)
            {
                
                // The AI side spawns from local x 1 + 2 = 3, the player side from -1 - 2 = -3.
                // Both are 52 units above the pet.
                bulletCircle.Init(elemental, attackType, null, allPosition + trans.localPosition + new Vector3(2, 52, 0), target,
                    GameManager.Instance.GetAtlas("common_effect"), "fire_0_", 9, 0.1f, false, false);
            }
            else
            {
                bulletCircle.Init(elemental, attackType, null, allPosition + trans.localPosition + new Vector3(-2, 52, 0), target,
                    GameManager.Instance.GetAtlas("common_effect"), "fire_0_", 9, 0.1f, false, false);
            }

            bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_meteo_", 12, 0.05f, 1, true);
            bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "boom_effect_", 5, 0.1f, -1, false);
            bulletCircle.SetBoomPos(Vector3.up * 35);
            bulletCircle.SetScale(0.8f);
            bulletCircle.SetDepth(360 - (int)(trans.localPosition.y + allPosition.y));
            bulletCircle.SetScopeCount(3);

            if(isAI)
            {
                // The damage value is attackreal, so the same method serves both attack and skill.
                bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, attackreal, attackStr, 0.05f, 10f);
            }
            else
            {
                bulletCircle.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, attackreal, attackStr, 0.05f, 10f);
            }
            bulletCircle.SetCircle(null, 0.5f, 200, 0);
            bulletCircle.SetEgnoreGate();
            bulletCircle.SetCollider(Vector3.zero, new Vector3(105, 72, 1));
        }
    }

    public override void Skill()
    {

        if(isAI)
        {       
            GameManager.Instance.petMng.ResetAISkillPosList();
        }
        else
        {
            GameManager.Instance.petMng.ResetSkillPosList();
        }


        // Picks five distinct indices by rejection. On a duplicate, i-- makes the loop redraw the
        // same slot; draws 4, 2, 4 redraw the third slot. The loop ends only if the list holds at
        // least five positions.
        for (int i = 0; i < 5; i++)
        {
            if (isAI)
            {
                autoRandPos[i] = Random.Range(0, GameManager.Instance.petMng.aiskillPosList.Count);
            }
            else
            {
                autoRandPos[i] = Random.Range(0, GameManager.Instance.petMng.skillPosList.Count);
            }

            for (int j = 0; j < i; j++)
            {
                if (autoRandPos[j] == autoRandPos[i])
                {
                    i--;
                    break;
                }
            }
        }
        skillTargetIndex = 0;
        // Frames advance every 0.01 s during the skill instead of the normal loopTime.
        loopTime = 0.01f;
        attackPossible = true;
        ChangeState(PetState.SKILL);
        // Set after ChangeState so that each wrap during the skill re-enters SKILL.
        nextState = PetState.SKILL;
    }
}
