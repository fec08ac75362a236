/*
 * Water pet of grade "middle0". It throws a boomerang bullet at a random enemy in range, and its
 * skill raises five water columns at distinct random skill positions. AttackCheck gathers every
 * enemy within range into monList and picks one at random. AnimationLoop fires at frame 15 and
 * moves on to ATTACKIDLE, whose frame set ChangeState chooses from the angle to the target.
 * SetBring switches to USETYPE0, which plays an "attbring" animation and then returns to IDLE.
 * Skill enters SKILL and starts CreateIce, which clears isSkilling after its fifth column.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterMiddle0 : BasePet
{
	/// <summary>
	/// Boomerang return offsets, one per attack direction, added to the pet's position in Attack;
	/// the AI side mirrors their X in Start.
	/// </summary>
	Vector3[] bringPosList = new Vector3[5];
	Vector3 mypos;
	Bullet_Straight bulletStraight;
	int skillTargetIndex;
	Bullet_Bomb bulletBomb;
	/// <summary>
	/// Candidates in range, keyed 0 to n-1 in insertion order, so a random int below n indexes them
	/// directly.
	/// </summary>
	Dictionary<int, GameObject> monList = new Dictionary<int, GameObject> ();

	public void Start()
	{	
		BaseInit ();
		type = "water";
		grade = "middle0";
		ReadTextFile ();
		skillTypeWhole = false;
		skillTypeRange = true;		
		loopTime = 0.05f;
		trans.localPosition = new Vector3 (-3f, 39f, 0);
		if (!isAI) {
			allPosition = trans.parent.localPosition;			
		} else {
			trans.localPosition = new Vector3 (3f, 39f, 0);
		}
		attackPosList [0] = new Vector3 (146, -10, 0);
		attackPosList [1] = new Vector3 (131, -46, 0);
		attackPosList [2] = new Vector3 (66, -69, 0);
		attackPosList [3] = new Vector3 (-39, -83, 0);
		attackPosList [4] = new Vector3 (-122, -59, 0);
		bringPosList [0] = new Vector3 (86, 50, 0);
		bringPosList [1] = new Vector3 (110, 38, 0);
		bringPosList [2] = new Vector3 (106, 26, 0);
		bringPosList [3] = new Vector3 (67, 4, 0);
		bringPosList [4] = new Vector3 (2, -3, 0);
		if (isAI) {
			for (int a = 0; a < 5; a++) {
				attackPosList [a].x *= -1;		
				bringPosList [a].x *= -1;
			}
		}		
		num = 0;		
		attacknum = 15;
		idlenum = 15;
		skillnum = 19;
		maxnum = idlenum;
		stateStr = "idle";			
		gameObject.SetActive (false);
	}

	protected override void AttackCheck ()
	{
		dis = range;
		tempDistance = 0;
		// attackCheckNum counts the candidates and also serves as the next key; both it and
		// monList are reset on every check.
		attackCheckNum = 0;
		monList.Clear ();
		if (isAI) {
			aiTempList = GameManager.Instance.solidierMng.aliveSolidierList;
		} else {
			if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily"
				|| DataBase.Instance.selectstage == "infinity") {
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
		// Unlike the nearest-target pets, this scan does not skip inactive objects, and any enemy
		// within range qualifies.
		for (int a = 0; a < aiTempList.Count; a++) {	
			tempObj = aiTempList [a];			
			tempDistance = Vector2.Distance (allPosition, tempObj.transform.localPosition);
			if (tempDistance < range) {
				monList.Add (attackCheckNum, tempObj);
				attackCheckNum++;
			}
		}
		if (monList.Count == 0) {
			return;
		}
		// Random.Range with int bounds excludes the upper bound, so with 3 candidates rand is 0, 1
		// or 2, each a valid key.
		rand = Random.Range (0, attackCheckNum);
		targetObj = monList [rand];	
	}
	

	public override IEnumerator AnimationLoop()
	{
		while (true) {	
			if (GameManager.Instance.GetGameFinish ()) {
				break;
			}
			yield return new WaitForSeconds (loopTime);
			num++;
			if (state == PetState.ATTACK) {
				// Firing at frame 15 also sets nextState, so this cycle ends in ATTACKIDLE instead
				// of IDLE.
				if (num == 15) {
					Attack ();		
					attackPossible = false;
					nextState = PetState.ATTACKIDLE;				
				} 
			}
			if (num > maxnum) {
				num = 0;						
				SePettAttackPossibleInit ();
				// When ATTACKIDLE follows itself, num is set to 11 instead of 0 before the state
				// change.
				if (nextState == PetState.ATTACKIDLE && state == PetState.ATTACKIDLE) {
					num = 11;
				}
				bulletdelay = bulletdelaybefore;
				ChangeState (nextState);
			}
			thisSprite.SetSprite (stateStr + "_" + num);
		}
	}

	public override void Attack()
	{
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("straight");		
		if (bulletNum != -1) {						
			mypos = trans.localPosition + allPosition;
			bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight (bulletNum);
			bulletStraight.Init (elemental, attackType, null, mypos + attackPos, target, 
				GameManager.Instance.GetAtlas ("common_effect"), "turtlehouse_", 5, 0.05f, false, false, false);
			bulletStraight.SetMoveRange (range);
			// The boomerang returns to the pet position plus the bringPosList entry for attDir.
			// Its last argument is the range looked up with the key type + grade + "_" + level,
			// e.g. "watermiddle0_3" for level 3.
			bulletStraight.SetBoomerang (gameObject, "WaterMiddle0", mypos + bringPosList [attDir], DataBase.Instance.petStatList [type + grade + "_" + level].range);		
			if (isAI) {
				// Damage is attack * attackper, so attackper acts as a multiplier here, not as a
				// percent chance.
				bulletStraight.SetTargetInfo (bulletNum, "Monster", "NotMonster", true, attack * attackper, string.Empty, 0f, 0f);
			} else {
				bulletStraight.SetTargetInfo (bulletNum, "Solidier", "Monster", true, attack * attackper, string.Empty, 0f, 0f);
			}
			bulletStraight.SetEgnoreGate ();
			bulletStraight.SetCollider (Vector3.zero, new Vector3 (90, 40, 1));
		}
	}

	public void SetBring()
	{
		ChangeState (PetState.USETYPE0);
	}

	protected override void ChangeState (PetState _state)
	{
		base.ChangeState (_state);
		switch (state) {
		case PetState.ATTACKIDLE:
			// The angle is folded into (-180,180], e.g. 350 becomes -10, which selects attidle90.
			// The bands are (-15,15] for 90, (15,45] for 60, above 45 for 30, (-45,-15] for 120
			// and below -45 for 150.
			angle = DataBase.Instance.GetAngle (allPosition + trans.localPosition, target);
			if (angle > 180) {
				angle -= 360;
			}
			if (angle > -15 && angle <= 15) {
				stateStr = "attidle90";
			} else if (angle > 45) {
				stateStr = "attidle30";
			} else if (angle > 15 && angle <= 45) {
				stateStr = "attidle60";
			} else if (angle > -45 && angle <= -15) {
				stateStr = "attidle120";
			} else if (angle < -45) {
				stateStr = "attidle150";
			}
			// With maxnum 14 and nextState ATTACKIDLE, the pet keeps cycling in attack idle until
			// another state is set.
			maxnum = 14;
			nextState = PetState.ATTACKIDLE;
			break;
		case PetState.SKILL:
			stateStr = "skill";
			maxnum = skillnum;
			break;
		case PetState.USETYPE0:
			// Same angle bands as ATTACKIDLE, but with the attbring frame sets; after maxnum 13 is
			// passed, nextState sends the pet back to IDLE.
			angle = DataBase.Instance.GetAngle (allPosition + trans.localPosition, target);
			if (angle > 180) {
				angle -= 360;
			}
			if (angle > -15 && angle <= 15) {
				stateStr = "attbring90";
			} else if (angle > 45) {
				stateStr = "attbring30";
			} else if (angle > 15 && angle <= 45) {
				stateStr = "attbring60";
			} else if (angle > -45 && angle <= -15) {
				stateStr = "attbring120";
			} else if (angle < -45) {
				stateStr = "attbring150";
			}
			maxnum = 13;
			SePettAttackPossibleInit ();
			nextState = PetState.IDLE;
			break;
		}
	}

	public override void Skill()
	{
		attackPossible = false;
		isSkilling = true;
		ChangeState (PetState.SKILL);
		StartCoroutine ("CreateIce");
	}

	/// <summary>
	/// Resets the side's skill position list, waits 0.55 s, then picks five distinct indices into
	/// that list.
	/// </summary>
	IEnumerator CreateIce()
	{	
		if (isAI) {
			GameManager.Instance.petMng.ResetAISkillPosList ();
		} else {
			GameManager.Instance.petMng.ResetSkillPosList ();
		}
		yield return new WaitForSeconds (0.55f);
		for (int a = 0; a < 5; a++) {	
			if (isAI) {
				autoRandPos [a] = Random.Range (0, GameManager.Instance.petMng.aiskillPosList.Count);	
			} else {
				autoRandPos [a] = Random.Range (0, GameManager.Instance.petMng.skillPosList.Count);	
			}
			// A duplicate index decrements a, so the same slot is drawn again; this relies on the
			// list holding at least five positions.
			for (int b = 0; b < a; b++) {
				if (autoRandPos [b] == autoRandPos [a]) {
					a--;
					break;
				}
			}
		}		
		// The while body runs once because of the break at its end; the five columns are 0.4 s
		// apart, and each one placed also shakes the screen.
		while (true) {	
			for (int a = 0; a < 5; a++) {
				bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
				if (bulletNum != -1) {		
					bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
					if (isAI) {
						bulletBomb.Init (elemental, attackType, null, GameManager.Instance.petMng.aiskillPosList [autoRandPos [a]], 
							Vector3.zero, GameManager.Instance.GetAtlas ("common_effect"), "column_water_", 12, 0.05f, true, false, false);
					} else {
						bulletBomb.Init (elemental, attackType, null, GameManager.Instance.petMng.skillPosList [autoRandPos [a]], 
							Vector3.zero, GameManager.Instance.GetAtlas ("common_effect"), "column_water_", 12, 0.05f, true, false, false);
					}
					bulletBomb.SetColNumber (3);
					bulletBomb.SetSpritePos (new Vector3 (0, -54, 0));
					GameManager.Instance.Shake_Game.SetOption (4, 1500);
					GameManager.Instance.Shake_Game.StartLTopRBottomShake (0.5f);
					bulletBomb.SetScale (string.Empty, 1.5f);
					if (isAI) {
						bulletBomb.SetTargetInfo (bulletNum, "Monster", "NotMonsterFoot", true, attack * skillper, "CreateIceEarth", 0f, 5f);
					} else {
						bulletBomb.SetTargetInfo (bulletNum, "Solidier", "MonsterFootCollider", true, attack * skillper, "CreateIceEarth", 0f, 5f);
					}				
					bulletBomb.SetEgnoreGate ();
					bulletBomb.SetCollider (new Vector3 (0, 17, 0), new Vector3 (116, 75, 1));
				}
				// The 0.4 s wait happens even when no bullet was available, so the timing stays
				// the same.
				yield return new WaitForSeconds (0.4f);
			}
			break;
		}
		// The skill ends only after the fifth wait, about 0.55 + 5 * 0.4 = 2.55 s after CreateIce
		// starts.
		isSkilling = false;	
		SePettAttackPossibleInit ();
	}
}
