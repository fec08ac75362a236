/*
 * Defines the lowest-grade earth pet. It follows the lower grade's flow, but is placed higher,
 * fires at attack frame 4, offsets its bomb collider 35 units in x mirrored by side, and casts a
 * plain shield skill whose first value is 0.
 */
using UnityEngine;
using System.Collections;

public class EarthLowest : BasePet
{
	#region 기본 펫 설치스트립트
	Bullet_Bomb bulletBomb;
	string attackStr;
	
	public void Start()
	{
		BaseInit();
		type = "earth";
		grade = "lowest";
		
		ReadTextFile();
		
		friendly = true;
		isAttackHeight = false;
		skillTypeWhole = false;
		skillTypeRange = true;
		// Player pets sit at x 19 and AI pets at -19. Only player pets take allPosition from the
		// parent here; AI pets keep the value SetAI gave them.
		trans.localPosition = new Vector3(19f, -58f, 0f);
		if (!isAI) {
			allPosition = trans.parent.localPosition;
		} else {
			trans.localPosition = new Vector3(-19f, -58f, 0f);
		}
		num = 0;
		attacknum = 18;
		idlenum = 14;
		maxnum = idlenum;
		stateStr = "idle";
		
		gameObject.SetActive(false);
	}
	#endregion

	#region  오버라이딩 시작
	/// <summary>
	/// Picks the nearest active enemy strictly within range, skipping monster_batbig. Distances
	/// ignore z and the pet's own local offset.
	/// </summary>
	protected override void AttackCheck()
	{
		dis = range;
		tempDistance = 0;
		if (isAI) {
			aiTempList = GameManager.Instance.solidierMng.aliveSolidierList;
		} else if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity") {
			aiTempList = MonsterManager.Instance.AliveMonsterList;
		} else {
			aiTempList = GameManager.Instance.solidierMng.aialiveSolidierList;
		}
		if (aiTempList.Count == 0) {
			return;
		}
		for (int i = 0; i < aiTempList.Count; i++) {
			// 몬스터 필터 설정
			tempObj = aiTempList[i];
			if (tempObj.activeSelf && tempObj.name != "monster_batbig") {
			tempDistance = Vector2.Distance(allPosition, tempObj.transform.localPosition);
			if (tempDistance < dis) {
					dis = tempDistance;
					targetObj = tempObj;
				}
			}
		}
	}

	#endregion 

	#region 애니메이션 루프
	/// <summary>
	/// With idle 14 and attack 18, the loop shows 15 idle frames or 19 attack frames at 0.05
	/// seconds each, and fires at frame 4.
	/// </summary>
	public override IEnumerator AnimationLoop()
	{
		while (true) {
			if (GameManager.Instance.GetGameFinish()) {
				break;
			}
			thisSprite.SetSprite(stateStr + "_" + num);
			yield return new WaitForSeconds(0.05f);
			num++;
			if (state == PetState.ATTACK && num == 4) {
				AudioManager.Instance.Play(91, false, "effect", 1, -1, false, 0f);
				Attack();
				attackPossible = false;
			}
			if (num > maxnum) {
				num = 0;
				SePettAttackPossibleInit();
				ChangeState(PetState.IDLE);
			}
			thisSprite.SetSprite(stateStr + "_" + num);
		}		
	}
	
	public override void Attack()
	{
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
		// The roll happens even when no bomb is free; a roll below attackper adds Airborne.
		rand = Random.Range(0, 100);
		if (rand < attackper) {
			attackStr = "Airborne";
		} else {
			attackStr = string.Empty;
		}
		if (bulletNum != -1) {
			bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
			bulletBomb.Init(elemental, attackType, null, target, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "earth_small_", 12, 0.08f, true, false, false);
			bulletBomb.SetColNumber(5);
			bulletBomb.SetSpritePos(Vector3.up * -108f);
			if (isAI) {
				bulletBomb.SetRotate("sprite", Vector3.up * 180f);
				bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", false, attack, attackStr, 0f, 0f);
				// The collider centre moves 35 in x, positive for AI pets and negative for player
				// pets, matching the flipped sprite.
				bulletBomb.SetCollider(new Vector3(35,0,0), new Vector3(103,55,1));
			} else {
				bulletBomb.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", false, attack, attackStr, 0f, 0f);
				bulletBomb.SetCollider(new Vector3(-35,0,0), new Vector3(103,55,1));
			}
			bulletBomb.SetEgnoreGate();
		}
	}
	
	public override void Skill()
	{
		AudioManager.Instance.Play(92, false, "effect", 1, -1, false, 0f);
		if (isAI) {
			// Goes through the side's skill round script; the first value is 0 and the second is
			// attack times skillper.
			GameManager.Instance.petMng.aiskillRoundScript.SetSkill(isAI, "SolidierShield", 0f, attack * skillper, 10f);
		} else {
			GameManager.Instance.petMng.skillRoundScript.SetSkill(isAI, "SolidierShield", 0f, attack * skillper, 10f);
		}
	}
	#endregion
}
