/*
 * A fire pet that strikes its nearest target with a circle bullet that may carry Burn, and for its
 * skill lays seven bombs in a line toward a skill position. Start places the pet and sets frame
 * counts. AttackCheck picks targetObj. AnimationLoop plays a sound and fires at frame 12 of the
 * attack. Skill starts CreateMeteo, which turns the direction to the skill position into an angle
 * and steps outward along it for each bomb.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class FireLower : BasePet
{

    Bullet_Circle bulletCircle;
    string attackStr;
    Bullet_Straight bulletStraight;
    Bullet_Bomb bulletBoom;
    /// <summary>
    /// Holds the offset of the next bomb from the pet during CreateMeteo. It is first used briefly
    /// for the pet's own position.
    /// </summary>
    Vector3 tempPos = Vector3.zero;
    /// <summary>
    /// Direction of the bomb line in degrees. It is converted to radians before the cos/sin calls.
    /// </summary>
    float tempangle = 0;
    Dictionary<int, GameObject> monList = new Dictionary<int, GameObject>();


    // Use this for initialization
    public void Start()
    {
        BaseInit();
        type = "fire";
        grade = "lower";
        ReadTextFile();

        skillTypeWhole = false;
        skillTypeRange = false;
        isAttackHeight = false;
        trans.localPosition = new Vector3(2, -24, 0);
        if (!isAI)
            allPosition = trans.parent.localPosition;
        else
        {
            trans.localPosition = new Vector3(-2, -24, 0);
        }
        num = 0;
        attacknum = 24;
        idlenum = 14;
        maxnum = idlenum;

        stateStr = "idle";
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Nearest active enemy strictly inside range. If nothing qualifies, targetObj keeps its
    /// previous value.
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
                // A bat in range is chosen first, and the loop below is then skipped.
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

        // A missing or empty list returns here with no change to targetObj.
        if (aiTempList == null || aiTempList.Count == 0)
            return;

        for (int i = 0; i < aiTempList.Count; i++)
        {
            tempObj = aiTempList[i];
            if (tempObj.activeSelf)
            {
                tempDistance = Vector2.Distance(allPosition, tempObj.transform.localPosition);
                // Because dis shrinks with each hit, the last assignment is the closest object.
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
            yield return new WaitForSeconds(0.05f);

            num++;
            if (state == PetState.ATTACK)
            {
                // At frame 12 of the attack, the sound plays just before the bullet spawns.
                if (num == 12)
                {
                    AudioManager.Instance.Play(99, false, "effect", 1, -1, false, 0.0f);
                    Attack();
                    attackPossible = false;
                }
            }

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
    /// The Burn roll happens only when the pool returns a bullet.
    /// </summary>
    public override void Attack()
    {
        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
        if (bulletNum != -1)
        {
            rand = Random.Range(0, 100);
            if (rand < attackper)
            {
                attackStr = "Burn";
            }
            else
                attackStr = "";

            bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
            // The x offset is the opposite of the pet's local x (AI -2 + 2, player 2 - 2). The
            // bullet therefore starts at allPosition.x, 24 + 52 = 28 units above the parent on the
            // player side.
            bulletCircle.Init(elemental, attackType, null, allPosition + trans.localPosition + (isAI ? new Vector3(2, 52, 0) : new Vector3(-2, 52, 0)), target,
                GameManager.Instance.GetAtlas("common_effect"), "fire_1_", 9, 0.1f, false, false);
            
            bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_meteo_", 12, 0.05f, 2, true);
            bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "boom_effect_", 5, 0.1f, -1, false);
            bulletCircle.SetBoomPos(Vector3.up * 35);
            bulletCircle.SetDepth(360 - (int)(trans.localPosition.y + allPosition.y));

            bulletCircle.SetScopeCount(3);
            if (isAI)
            {
                bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, attack, attackStr, 0.08f, 10f);
            }
            else
            {
                bulletCircle.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, attack, attackStr, 0.08f, 10f);
            }
            // No target object is passed here, so the bullet works from the target position given
            // to Init.
            bulletCircle.SetCircle(null, 0.5f, 200, 0);
            bulletCircle.SetEgnoreGate();
            bulletCircle.SetCollider(new Vector3(0, -32, 0), new Vector3(130, 104, 1));
        }
    }

    /// <summary>
    /// Sets isSkilling, but does not change the animation state or attackPossible.
    /// </summary>
    public override void Skill()
    {
        isSkilling = true;
        StartCoroutine("CreateMeteo");
        CreateMeteo();
    }

    IEnumerator CreateMeteo()
    {

        // The angle is measured from the pet's position to the skill round position. The AI side
        // uses its own skill round position.
        tempPos = allPosition + trans.localPosition;
        if(isAI)
            tempangle = DataBase.Instance.GetAngle(tempPos, GameManager.Instance.petMng.aiskillRoundPos);
        else
            tempangle = DataBase.Instance.GetAngle(tempPos, GameManager.Instance.petMng.skillRoundPos);

        tempPos = Vector3.zero;
        // The first bomb sits 100 units from the pet along the angle, with 3.14 used for pi. At
        // angle 0 this is (100, 0).
        tempPos.x = Mathf.Cos(tempangle / 180 * 3.14f) * 100;
        tempPos.y = Mathf.Sin(tempangle / 180 * 3.14f) * 100;

        AudioManager.Instance.Play(100, false, "effect", 1, -1, false, 0.0f);
        for (int i = 0; i < 7; i++)
        {
            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
            // If the pool is empty, this bomb is skipped, but the position still advances, so
            // later bombs keep their spacing.
            if (bulletNum != -1)
            {
                bulletBoom = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
                bulletBoom.Init(elemental, attackType, null, allPosition + trans.localPosition + tempPos,
            Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "earthfire_", 14, 0.05f, true, false);

                bulletBoom.SetSpritePos(Vector3.up * -10);
                bulletBoom.SetColNumber(5);

                if (isAI)
                {
                    bulletBoom.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, attack, "", 0, 0);
                    bulletBoom.SetCollider(new Vector3(0, 35, 0), new Vector3(160, 100, 1));
                }
                else
                {
                    bulletBoom.SetTargetInfo(bulletNum, "Solidier", "Monster", false, attack, "", 0, 0);
                    bulletBoom.SetCollider(new Vector3(0, 35, 0), new Vector3(160, 100, 1));
                }
                bulletBoom.SetEgnoreGate();
            }
            // Each later bomb is 130 units further along the line, so the seven sit at 100, 230,
            // …, 880 units.
            tempPos.x += Mathf.Cos(tempangle / 180 * 3.14f) * 130;
            tempPos.y += Mathf.Sin(tempangle / 180 * 3.14f) * 130;

            // The bombs are spaced 0.05 s apart, so all seven appear over about 0.35 s.
            yield return new WaitForSeconds(0.05f);

        }
        // Cleared only after the last wait, so the skill counts as running for the whole sequence.
        isSkilling = false;

        yield break;
    }
}
