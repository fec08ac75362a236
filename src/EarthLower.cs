/*
 * Defines the lower-grade earth pet. It loads the earth lower stats, scans for the nearest enemy
 * within range, plays an 18-frame attack that launches a pooled bomb at frame 7, and casts a
 * shield-hammer skill through its side's skill round script. Start places the pet, mirrored in x
 * for an AI pet, and deactivates it.
 */
using UnityEngine;
using System.Collections;

public class EarthLower : BasePet
{
	#region 기본 펫 설치스트립트
	Bullet_Bomb bulletBomb;
	string attackStr;
	
	public void Start()
	{
		BaseInit();
		type = "earth";
		grade = "lower";
		
		ReadTextFile();
		
		friendly = true;
		isAttackHeight = false;
		skillTypeWhole = false;
		skillTypeRange = true;
		trans.localPosition = new Vector3(19f, -74f, 0f);
		if (!isAI) {
			allPosition = trans.parent.localPosition;
		} else {
			trans.localPosition = new Vector3(-19f, -74f, 0f);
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
	/// Picks the nearest active enemy strictly inside range, skipping monster_batbig. Distance is
	/// measured in x and y from allPosition alone; for example, with range 300 and enemies at 250
	/// and 180, the one at 180 wins. The list to search depends on side and stage mode.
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
			tempDistance = Vector2.Distance(allPosition, aiTempList[i].transform.localPosition);
			if (tempDistance < dis) {
					dis = tempDistance;
					targetObj = aiTempList[i];
				}
			}
		}
	}
	#endregion 

	#region 애니메이션 루프
	/// <summary>
	/// Advances one frame every 0.05 seconds until the game ends. Idle plays frames 0 to 14 and
	/// attack plays 0 to 18; past the last frame, the cooldown is rearmed and the pet returns to
	/// idle.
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
			if (state == PetState.ATTACK && num == 7) {
				AudioManager.Instance.Play(93, false, "effect", 1, -1, false, 0f);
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
		// attackper works as a percent. For example, with 25, rolls 0 to 24 out of 0 to 99 add the
		// Airborne effect.
		rand = Random.Range(0, 100);
		if (rand < attackper) {
			attackStr = "Airborne";
		} else {
			attackStr = string.Empty;
		}
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
		// A value of -1 means the pool had no free bomb, so nothing is fired.
		if (bulletNum != -1) {
			bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
			bulletBomb.Init(elemental, attackType, null, target, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "earth_small_", 12, 0.08f, true, false, false);
			bulletBomb.SetColNumber(5);
			bulletBomb.SetSpritePos(Vector3.up * -108f);
			// AI and player pets pass opposite target strings, and the AI bomb sprite is turned
			// 180 degrees.
			if (isAI) {
				bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, attack, attackStr, 0f, 0f);
				bulletBomb.SetRotate("sprite", Vector3.up * 180f);
			} else {
				bulletBomb.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, attack, attackStr, 0f, 0f);
			}
			bulletBomb.SetEgnoreGate();
			bulletBomb.SetCollider(Vector3.zero, new Vector3(103,55,1));
		}
	}

	public override void Skill()
	{
		AudioManager.Instance.Play(94, false, "effect", 1, -1, false, 0f);
		if (isAI) {
			// Both skill values scale from power: attack is multiplied by skillper2 and by
			// skillper, and 10 is passed last.
			GameManager.Instance.petMng.aiskillRoundScript.SetSkill(isAI, "SolidierShieldHammer", attack * skillper2, attack * skillper, 10f);
		} else {
			GameManager.Instance.petMng.skillRoundScript.SetSkill(isAI, "SolidierShieldHammer", attack * skillper2, attack * skillper, 10f);
		}
	}
	#endregion
}
