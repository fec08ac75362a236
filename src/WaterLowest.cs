/*
 * Water pet of grade "lowest". It shoots a straight water ball, and its skill fires a rapid burst
 * at a list of enemy positions in turn. Start and AttackCheck follow the other water pets:
 * placement, mirrored muzzle offsets and a search for the nearest active target. Skill fills
 * skillTargetList from the side's distance sort, sets skillshot and shortens the frame delay.
 * AnimationLoop then re-enters ATTACK after every cycle while skillshot holds. Attack consumes one
 * stored position per shot and restores normal timing after the last one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterLowest : BasePet
{
	string attackTag;
	/// <summary>
	/// Positions returned by the distance sort in Skill; skillTargetIndex is the next one to shoot.
	/// </summary>
	Vector3[] skillTargetList;
	int skillTargetIndex;
	bool skillshot;
	Bullet_Straight bulletStraight;
	float attackreal;

	public void Start()
	{
		BaseInit ();
		type = "water";
		grade = "lowest";
		ReadTextFile ();
		skillTypeWhole = true;
		skillTypeRange = false;
		trans.localPosition = new Vector3 (10f, -35f, 0);
		if (!isAI) {
			allPosition = trans.parent.localPosition;			
		} else {
			trans.localPosition = new Vector3 (-10f, -35f, 0);
		}
		attackPosList [0] = new Vector3 (53, 81, 0);
		attackPosList [1] = new Vector3 (65, 67, 0);
		attackPosList [2] = new Vector3 (65, 58, 0);
		attackPosList [3] = new Vector3 (60, 41, 0);
		attackPosList [4] = new Vector3 (27, 29, 0);
		if (isAI) {
			for (int a = 0; a < 5; a++) {
				attackPosList [a].x *= -1;
			}
		}		
		num = 0;		
		attacknum = 17;
		idlenum = 14;		
		maxnum = idlenum;
		stateStr = "idle";			
		gameObject.SetActive (false);
	}

	protected override void AttackCheck ()
	{
		dis = range;
		tempDistance = 0;
		if (isAI) {
			aiTempList = GameManager.Instance.solidierMng.aliveSolidierList;
		} else {
			if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity") {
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
			thisSprite.SetSprite (stateStr + "_" + num);
			// loopTime is 0.01 during a skill burst and is set back to initloopTime when the burst
			// ends.
			yield return new WaitForSeconds (loopTime);
			num++;
			if (state == PetState.ATTACK) {
				if (num == 8) {	
					// Skill shots always carry the WaterBall tag and do attack * skillper; normal
					// shots do plain attack and roll attackper as a percent chance for the tag.
					if (skillshot) {
						attackTag = "WaterBall";
						attackreal = attack * skillper;
					} else {
						attackreal = attack;
						rand = Random.Range (0, 100);
						if (rand < attackper) {
							attackTag = "WaterBall";
						} else {
							attackTag = string.Empty;
						}
					}
					Attack ();		
					attackPossible = false;
					// During a burst, attackPossible is set back to true and bulletdelay restored,
					// so the next cycle may fire again.
					if (skillshot) {
						attackPossible = true;
						bulletdelay = bulletdelaybefore;
					}
				} 
			} 
			if (num > maxnum) {
				num = 0;
				SePettAttackPossibleInit ();
				// While skillshot holds, each finished cycle starts another ATTACK cycle, so one
				// stored position is shot per cycle.
				if (skillshot) {
					ChangeState (PetState.ATTACK);
				} else {					
					ChangeState (PetState.IDLE);	
				}
			}
			thisSprite.SetSprite (stateStr + "_" + num);
		}
	}

	public override void Attack()
	{
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("straight");		
		if (bulletNum != -1) {
			bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight (bulletNum);
			if (skillshot) {	
				// Each skill shot aims at the next stored position. After the last one, the skill
				// flags are cleared, timings restored and the state set to IDLE. With three
				// positions, indices 0, 1 and 2 are used, and the third shot ends the burst.
				if (skillTargetList.Length > 0) {
					target = skillTargetList [skillTargetIndex];
					skillTargetIndex++;				
					if (skillTargetIndex >= skillTargetList.Length) {
						skillshot = false;
						isSkilling = false;	
						loopTime = initloopTime;
						bulletdelay = bulletdelaybefore;
						ChangeState (PetState.IDLE);						
					}
				}
			}
			// The bullet is built after target may have been replaced, so a skill shot flies to
			// the stored position.
			bulletStraight.Init (elemental, attackType, null, allPosition + trans.localPosition + attackPos, target, 
				GameManager.Instance.GetAtlas ("common_effect"), "waterball", -1, 0f, false, false, false);
			bulletStraight.SetMoveRange (range);
			bulletStraight.SetScale (0.1f);
			if (isAI) {
				bulletStraight.SetTargetInfo (bulletNum, "Monster", "NotMonster", false, attackreal, attackTag, 0f, skillper2);
			} else {
				// Only the player side turns the bullet by 180; skillper2 is passed as the last
				// SetTargetInfo value on both sides.
				bulletStraight.SetTurn (string.Empty, 180);
				bulletStraight.SetTargetInfo (bulletNum, "Solidier", "Monster", false, attackreal, attackTag, 0f, skillper2);
			}
			bulletStraight.SetEgnoreGate ();
			bulletStraight.SetCollider (new Vector3 (0, 0, 0), new Vector3 (50, 50, 1));
		}	
	}
	

	public override void Skill()
	{
		if (isAI) {
			// Both sides sort from the pet's world position.
			skillTargetList = GameManager.Instance.solidierMng.SortSolidierDistance (trans.localPosition + allPosition, 5);
		} else {
			skillTargetList = MonsterManager.Instance.SortMonsterDistance (trans.localPosition + allPosition, 5);
		}
		// An empty list changes nothing, so no burst starts.
		if (skillTargetList.Length > 0) {
			skillshot = true;
			skillTargetIndex = 0;
			// These faster timings last until Attack restores them after the last target.
			loopTime = 0.01f;
			bulletdelay = 0.1f;
			isSkilling = true;
			attackPossible = true;		
			ChangeState (PetState.ATTACK);
		}
	}
}
