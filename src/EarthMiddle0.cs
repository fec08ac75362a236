/*
 * Defines the middle earth pet. It loads its stats, targets the nearest enemy in range, plays one
 * non-directional 20-frame attack that drops a bomb at frame 12, and as a skill places a healing
 * totem at its side's skill round position. Its ChangeState reuses the base angle bucketing for
 * attDir and attackPos, but swaps the attack animation name to att.
 */
using UnityEngine;
using System.Collections;

public class EarthMiddle0 : BasePet
{
	#region 기본 펫 설치스트립트
	Bullet_Bomb bulletBomb;
	string attackStr;
	
	public void Start()
	{
		BaseInit();
		type = "earth";
		grade = "middle0";
		
		ReadTextFile();
		
		friendly = true;
		isAttackHeight = false;
		skillTypeWhole = false;
		skillTypeRange = true;
		// Player pets sit at x 6 and AI pets at -6, both at y 37.
		trans.localPosition = new Vector3(6f, 37f, 0f);
		if (!isAI) {
			allPosition = trans.parent.localPosition;
		} else {
			trans.localPosition = new Vector3(-6f, 37f, 0f);
		}
		num = 0;
		attacknum = 20;
		idlenum = 15;
		skillnum = 21;
		maxnum = idlenum;
		stateStr = "idle";
		
		gameObject.SetActive(false);
	}
	#endregion

	#region  오버라이딩 시작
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
	/// Frame 12 out of 0 to 20 fires the bomb; idle runs frames 0 to 15.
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
			if (state == PetState.ATTACK && num == 12) {
				AudioManager.Instance.Play(95, false, "effect", 1, -1, false, 0f);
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
	
	/// <summary>
	/// The base call still sets attDir and attackPos from the angle; only the animation name and
	/// frame count are replaced, and only for ATTACK. The SKILL state keeps its directional name.
	/// </summary>
	protected override void ChangeState(PetState _state)
	{
		base.ChangeState(_state);

		switch (state) {
		case PetState.ATTACK:
			stateStr = "att";
			maxnum = attacknum;
			break;
		}
	}
	
	
	public override void Attack()
	{
		// A roll below attackper adds the NoAttack effect rather than Airborne.
		rand = Random.Range(0, 100);
		if (rand < attackper) {
			attackStr = "NoAttack";
		} else {
			attackStr = string.Empty;
		}
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
		if (bulletNum != -1) {
			bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
			bulletBomb.Init(elemental, attackType, null, target, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "earth_small_", 12, 0.08f, true, false, false);
			// This pet passes 3 to SetColNumber and 3 as the last SetTargetInfo value, where the
			// earth lower and lowest pets pass 5 and 0.
			bulletBomb.SetColNumber(3);
			bulletBomb.SetSpritePos(Vector3.up * -108f);
			if (isAI) {
				bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, attack, attackStr, 0f, 3f);
			} else {
				bulletBomb.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, attack, attackStr, 0f, 3f);
			}
			bulletBomb.SetEgnoreGate();
			bulletBomb.SetCollider(Vector3.zero, new Vector3(103,55,1));
		}
	}

	public override void Skill()
	{
		StartCoroutine("CreateTotem");
	}

	/// <summary>
	/// Resets the side's skill position list, waits 0.7 seconds, and then spawns a pooled totem at
	/// the side's skill round position. The totem applies AttackHeal worth attack times skillper,
	/// and both the totem and its under sprite are scaled by the level's skill_scale. It cannot be
	/// killed and is removed after 10 seconds.
	/// </summary>
	IEnumerator CreateTotem()
	{
		if (isAI) {
			GameManager.Instance.petMng.ResetAISkillPosList();
		} else {
			GameManager.Instance.petMng.ResetSkillPosList();
		}
		yield return new WaitForSeconds(0.7f);
		AudioManager.Instance.Play(96, false, "effect", 1, -1, false, 0f);
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("totem");
		// With no free totem in the pool, the skill only plays its sound.
		if (bulletNum != -1) {
			Bullet_Totem bullet = GameManager.Instance.bulletMng.GetBulletTotem(bulletNum);
			if (isAI) {
					bullet.Init(elemental, attackType, null, GameManager.Instance.petMng.aiskillRoundPos, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "totem_", 15, 0.05f, false, false, false);
					bullet.SetTargetInfo(bulletNum, "Monster", "MonsterShadow", true, 0f, "AttackHeal", attack * skillper, 1f);
					bullet.SetRotate("sprite", Vector3.up * 180f);
			} else {
					bullet.Init(elemental, attackType, null, GameManager.Instance.petMng.skillRoundPos, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "totem_", 15, 0.05f, false, false, false);
					bullet.SetTargetInfo(bulletNum, "Solidier", "SolidierShadow", true, 0f, "AttackHeal", attack * skillper, 1f);
			}
			bullet.SetEgnoreGate();
			bullet.SetUnder(GameManager.Instance.GetAtlas("gameobject"), "target2", -1, 0f, 0, false);
			bullet.SetScale("under", DataBase.Instance.petStatList[type + grade + "_" + level].skill_scale);
			bullet.SetTotemScale(DataBase.Instance.petStatList[type + grade + "_" + level].skill_scale);
			bullet.SetTotem();
			bullet.SetDeathless();
			bullet.SetDestroy(10f);
		}
	}
	#endregion
}
