/*
 * Water pet of grade "lower". Its normal attack fires a straight iceball bullet, and its skill
 * drops a single puddle bomb. Start sets the pet's placement and one muzzle offset per attack
 * direction, mirrors X for the AI side, then deactivates the object. AttackCheck picks the nearest
 * active enemy within range, or on stage, daily and infinity modes a bat that is within range.
 * AnimationLoop steps a frame every 0.05 seconds; at frame 10 it calls Attack in ATTACK state and
 * starts SkillAttack in SKILL state. Skill only sets the state that AnimationLoop reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterLower : BasePet
{
	Bullet_Straight bulletStraight;
	string attackStr;
	Bullet_Bomb bulletBomb;

	public void Start()
	{		
		BaseInit ();
		type = "water";
		grade = "lower";
		ReadTextFile ();
		skillTypeWhole = false;
		skillTypeRange = true;	
		// The AI side uses the mirrored X offset (-3 instead of 3), and only the player side
		// copies the parent position into allPosition here.
		trans.localPosition = new Vector3 (3f, -36f, 0);
		if (!isAI) {
			allPosition = trans.parent.localPosition;			
		} else {
			trans.localPosition = new Vector3 (-3f, -36f, 0);
		}
		// Five muzzle offsets, one per attack direction; for the AI the loop below negates each X,
		// so (43,52) becomes (-43,52).
		attackPosList [0] = new Vector3 (43, 52, 0);
		attackPosList [1] = new Vector3 (31, 44, 0);
		attackPosList [2] = new Vector3 (42, 50, 0);
		attackPosList [3] = new Vector3 (42, 38, 0);
		attackPosList [4] = new Vector3 (42, 38, 0);
		if (isAI) {
			for (int a = 0; a < 5; a++) {
				attackPosList [a].x *= -1;
			}
		}		
		num = 0;		
		attacknum = 18;
		idlenum = 14;		
		maxnum = idlenum;
		stateStr = "idle";		
		gameObject.SetActive (false);
	}

	protected override void AttackCheck ()
	{
		// dis starts at range, so only a target strictly closer than range is picked, and each
		// closer hit shrinks dis; if nothing qualifies, targetObj keeps whatever value it had
		// before.
		dis = range;
		tempDistance = 0;
		if (isAI) {
			aiTempList = GameManager.Instance.solidierMng.aliveSolidierList;
		} else {
			if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily"
				|| DataBase.Instance.selectstage == "infinity") {
				// A bat found closer than range wins outright and the list scan is skipped.
				if (MonsterManager.Instance.SearchBat (allPosition, range) < range) {
					targetObj = MonsterManager.Instance.batObj;
					return;
				} else {
					aiTempList = MonsterManager.Instance.AliveMonsterList;
				}
			} else {
				aiTempList = GameManager.Instance.solidierMng.aialiveSolidierList;
			}
		}	
		if (aiTempList == null || aiTempList.Count == 0) {
			return;
		}
		for (int a = 0; a < aiTempList.Count; a++) {	
			tempObj = aiTempList [a];
			if (tempObj.activeSelf) {
				tempDistance = Vector2.Distance (allPosition, aiTempList [a].transform.localPosition);
				if (tempDistance < dis) {
					dis = tempDistance;
					targetObj = aiTempList [a];
				}
			}
		}	
	}
	

	public override IEnumerator AnimationLoop()
	{
		while (true) {
			if (GameManager.Instance.GetGameFinish ()) {
				break;
			}
			// The frame is set before the wait and again after num and the state may have changed,
			// so a wrap to 0 shows its new frame at once.
			thisSprite.SetSprite (stateStr + "_" + num);
			yield return new WaitForSeconds (0.05f);
			num++;
			if (state == PetState.ATTACK) {
				// num equals 10 only once per cycle, so each attack cycle shoots at most once, and
				// attackPossible is cleared right after.
				if (num == 10) {
					Attack ();
					attackPossible = false;
				} 
			}
			if (state == PetState.SKILL) {
				if (num == 10) {
					StartCoroutine ("SkillAttack");
				}
			}
			// Past the last frame the counter wraps, attack availability is re-initialised and the
			// pet returns to IDLE; this ends both attack and skill cycles.
			if (num > maxnum) {
				num = 0;
				SePettAttackPossibleInit ();
				ChangeState (PetState.IDLE);
			}
			thisSprite.SetSprite (stateStr + "_" + num);
		}
	}

	public override void Attack()
	{
		// attackper works as a percent chance here: rand is 0 to 99, so an attackper of 30 tags
		// about 30 of every 100 shots with Freeze.
		rand = Random.Range (0, 100);
		if (rand < attackper) {
			attackStr = "Freeze";
		} else {
			attackStr = string.Empty;
		}
		// A result of -1 means no bullet was handed out, and the shot is skipped.
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("straight");		
		if (bulletNum != -1) {
			bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight (bulletNum);
			bulletStraight.Init (elemental, attackType, null, allPosition + trans.localPosition + attackPos, target, 
				GameManager.Instance.GetAtlas ("common_effect"), "iceball_", 9, 0f, false, false, false);
			bulletStraight.SetMoveRange (range);		
			if (isAI) {
				// The AI bullet is rotated 180 degrees around Y and gets a collider offset of -50
				// X where the player's is +50, matching the mirrored firing direction.
				bulletStraight.SetTargetInfo (bulletNum, "Monster", "NotMonster", false, attack, attackStr, 0.3f, 10f);
				bulletStraight.SetRotate ("sprite", Vector3.up * 180);
				bulletStraight.SetCollider (new Vector3 (50, 0, 0), new Vector3 (50, 50, 1));
			} else {
				bulletStraight.SetTargetInfo (bulletNum, "Solidier", "Monster", false, attack, attackStr, 0.3f, 10f);
				bulletStraight.SetCollider (new Vector3 (-50, 0, 0), new Vector3 (50, 50, 1));
			}
			bulletStraight.SetEgnoreGate ();
			bulletStraight.SetTurn (string.Empty, 180);
		}		
	}

	IEnumerator SkillAttack()
	{	
		if (isAI) {
			GameManager.Instance.petMng.ResetAISkillPosList ();
		} else {
			GameManager.Instance.petMng.ResetSkillPosList ();
		}
		// The puddle goes to the side's skill round position, read after that side's skill
		// position list is reset.
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
		bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
		if (isAI) {
			bulletBomb.Init (elemental, attackType, null, GameManager.Instance.petMng.aiskillRoundPos, Vector3.zero, 
				GameManager.Instance.GetAtlas ("common_effect"), "puddle_", 20, 0.12f, false, false, false);
			bulletBomb.SetTargetInfo (bulletNum, "Monster", "SolidierShadow", true, 0f, "Puddle", attack * skillper, -0.5f);	
		} else {
			bulletBomb.Init (elemental, attackType, null, GameManager.Instance.petMng.skillRoundPos, Vector3.zero, 
				GameManager.Instance.GetAtlas ("common_effect"), "puddle_", 20, 0.12f, false, false, false);
			bulletBomb.SetTargetInfo (bulletNum, "Solidier", "MonsterShadow", true, 0f, "Puddle", attack * skillper, -0.5f);	
		}
		bulletBomb.SetAlphaAnimation (0.05f, 10f, true, false);
		bulletBomb.SetDepth (1);
		bulletBomb.SetEgnoreGate ();
		bulletBomb.SetCollider (Vector3.zero, new Vector3 (200, 90, 1));
		// This wait only delays the end of the coroutine; nothing runs after it.
		yield return new WaitForSeconds (0.4f);
	}

	public override void Skill()
	{
		// The puddle itself is launched by AnimationLoop at frame 10 of the SKILL cycle, not here.
		ChangeState (PetState.SKILL);
		attackPossible = true;
		isSkilling = true;
	}
}
