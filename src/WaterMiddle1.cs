/*
 * Water pet of grade "middle1". Its attack drops a small ice-ground bomb on a random enemy in
 * range, and its skill sends one wide damaging bullet and eight fish bullets across the field.
 * AttackCheck collects in-range enemies other than objects named monster_batbig into monList and
 * picks one at random. AnimationLoop calls Attack at frame 9 and returns to IDLE after every
 * cycle. ChangeState gives ATTACK and SKILL their frame sets, and Skill starts CreateIce, which
 * spawns every bullet after 0.1 s and then ends the skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterMiddle1 : BasePet
{
	/// <summary>
	/// Fish start points, used by index together with fishScale; the AI side shifts each by 4800 in
	/// X, so -714 becomes 4086.
	/// </summary>
	Vector3[] fishPos = new Vector3[8];
	float[] fishScale = new float[8];
	Bullet_Bomb bulletBomb;
	string attackStr;
	Dictionary<int, GameObject> monList = new Dictionary<int, GameObject> ();
	int skillTargetIndex;
	Bullet_Straight bulletStraight;
	Bullet_Meteo bulletMeteo;

	public void Start()
	{		
		BaseInit ();
		type = "water";
		grade = "middle1";
		ReadTextFile ();
		skillTypeWhole = true;
		skillTypeRange = false;
		isAttackHeight = false;
		loopTime = 0.05f;
		trans.localPosition = new Vector3 (15f, 53f, 0);			
		if (!isAI) {
			allPosition = trans.parent.localPosition;			
		} else {
			trans.localPosition = new Vector3 (-15f, 53f, 0);			
		}
		fishPos [0] = new Vector3 (-714, 0, 0);
		fishPos [1] = new Vector3 (-765, -64, 0);
		fishPos [2] = new Vector3 (-789, -47, 0);
		fishPos [3] = new Vector3 (-815, 3, 0);
		fishPos [4] = new Vector3 (-864, 29, 0);
		fishPos [5] = new Vector3 (-911, 47, 0);
		fishPos [6] = new Vector3 (-878, 28, 0);
		fishPos [7] = new Vector3 (-934, -3, 0);		
		if (isAI) {
			for (int a = 0; a < fishPos.Length; a++) {
				fishPos [a] += new Vector3 (4800, 0, 0);
			}
		}
		fishScale [0] = 1f;
		fishScale [1] = 0.6f;
		fishScale [2] = 0.7f;
		fishScale [3] = 0.45f;
		fishScale [4] = 0.45f;
		fishScale [5] = 0.5f;
		fishScale [6] = 0.65f;
		fishScale [7] = 0.35f;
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
		monList.Clear ();
		attackCheckNum = 0;
		if (isAI) {
			aiTempList = GameManager.Instance.solidierMng.aliveSolidierList;
		} else {
			if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily"
				|| DataBase.Instance.selectstage == "infinity") {
				aiTempList = MonsterManager.Instance.AliveMonsterList;
			} else {
				aiTempList = GameManager.Instance.solidierMng.aialiveSolidierList;
			}
		}
		if (aiTempList.Count == 0) {
			return;
		}
		for (int a = 0; a < aiTempList.Count; a++) {	
			tempObj = aiTempList [a];
			tempDistance = Vector2.Distance (allPosition, tempObj.transform.localPosition);
			// Objects named monster_batbig are never chosen; inactive objects are not skipped.
			if (tempDistance < range && tempObj.name != "monster_batbig") {
				monList.Add (attackCheckNum, tempObj);
				attackCheckNum++;
			}
		}
		if (monList.Count == 0) {
			return;
		}
		// The upper bound is exclusive, so rand is always an existing key from 0 to attackCheckNum
		// - 1.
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
				if (num == 9) {
					Attack ();		
					attackPossible = false;
				} 
			}
			// Every finished cycle, attack or skill alike, restores loopTime and bulletdelay and
			// goes back to IDLE.
			if (num > maxnum) {
				num = 0;
				loopTime = initloopTime;
				SePettAttackPossibleInit ();
				bulletdelay = bulletdelaybefore;
				ChangeState (PetState.IDLE);
			}
			thisSprite.SetSprite (stateStr + "_" + num);
		}
	}

	public override void Attack()
	{		
		// attackper is a percent chance for the CreateIce tag; rand is 0 to 99.
		rand = Random.Range (0, 100);
		if (rand < attackper) {
			attackStr = "CreateIce";
		} else {
			attackStr = string.Empty;
		}
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");		
		if (bulletNum != -1) {
			bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
			// The bomb sits at target itself with a zero direction, and SetSpritePos below draws
			// its sprite 102 units lower.
			bulletBomb.Init (elemental, attackType, null, target, Vector3.zero, GameManager.Instance.GetAtlas ("common_effect"), 
				"iceearth_small_", 12, 0.08f, true, false, false);
			bulletBomb.SetSpritePos (Vector3.up * -102f);
			bulletBomb.SetColNumber (3);
			if (isAI) {
				bulletBomb.SetTargetInfo (bulletNum, "Monster", "NotMonsterFoot", true, attack, attackStr, 0, 3);
				// Only the AI side rotates the sprite 180 degrees around Y.
				bulletBomb.SetRotate ("sprite", Vector3.up * 180);
			} else {
				bulletBomb.SetTargetInfo (bulletNum, "Solidier", "MonsterFootCollider", true, attack, attackStr, 0, 3);
			}
			bulletBomb.SetEgnoreGate ();
			bulletBomb.SetCollider (Vector3.zero, new Vector3 (103, 55, 1));
		}
	}

	protected override void ChangeState (PetState _state)
	{
		base.ChangeState (_state);
		switch (state) {
		// Only ATTACK and SKILL are handled here; other states keep what base.ChangeState set.
		case PetState.ATTACK:
			stateStr = "att";
			maxnum = attacknum;
			break;
		case PetState.SKILL:
			stateStr = "skill";
			maxnum = skillnum;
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

	IEnumerator CreateIce()
	{		
		yield return new WaitForSeconds (0.1f);
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("straight");	
		if (bulletNum != -1) {		
			bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight (bulletNum);
			if (isAI) {
				// This one bullet carries the skill damage (attack * skillper, WaterBall tag) with
				// a 300x800 collider. It starts at X 3800 with speed -600 for the AI, or at X -800
				// with speed 600 for the player.
				bulletStraight.Init (elemental, attackType, null, new Vector3 (3800f, 0, 0), new Vector3 (3800f, 0, 0) + Vector3.left, 
					GameManager.Instance.GetAtlas ("gameobject"), "alpha", 2, 0, false, false, false);
				bulletStraight.SetTargetInfo (bulletNum, "Monster", "NotMonster", true, attack * skillper, "WaterBall", 0, 4f);
				bulletStraight.SetSpeed (-600f);
			} else {
				bulletStraight.Init (elemental, attackType, null, new Vector3 (-800f, 0, 0), new Vector3 (-800f, 0, 0) + Vector3.right, 
					GameManager.Instance.GetAtlas ("gameobject"), "alpha", 2, 0, false, false, false);
				bulletStraight.SetTargetInfo (bulletNum, "Solidier", "Monster", true, attack * skillper, "WaterBall", 0, 4f);
				bulletStraight.SetSpeed (600f);
			}
			bulletStraight.SetEgnoreGate ();
			bulletStraight.SetDeathless ();
			bulletStraight.SetCollider (Vector3.zero, new Vector3 (300, 800, 1));
		}	
		// Each fish starts at fishPos[a] with scale fishScale[a]. The fish do no damage and get a
		// zero-size collider, and the AI side rotates them 180 degrees around Y.
		for (int a = 0; a < 8; a++) {
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("straight");
			if (bulletNum != -1) {			
				bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight (bulletNum);
				if (isAI) {
					bulletStraight.Init (elemental, attackType, null, fishPos [a], fishPos [a] + new Vector3 (-100, 0, 0), 
						GameManager.Instance.GetAtlas ("common_effect"), "fish_small_", 9, 0.05f, false, false, false);
					bulletStraight.SetTargetInfo (bulletNum, "Monster", "NotMonster", false, 0, string.Empty, 0, 0);		
					bulletStraight.SetSpeed (-600f);
					bulletStraight.SetRotate (string.Empty, Vector3.up * 180);
				} else {
					bulletStraight.Init (elemental, attackType, null, fishPos [a], fishPos [a] + new Vector3 (100, 0, 0), 
						GameManager.Instance.GetAtlas ("common_effect"), "fish_small_", 9, 0.05f, false, false, false);
					bulletStraight.SetTargetInfo (bulletNum, "Solidier", "Monster", false, 0, string.Empty, 0, 0);
					bulletStraight.SetSpeed (600f);
				}	
				bulletStraight.SetAngle (0);

				bulletStraight.SetCover (GameManager.Instance.GetAtlas ("common_effect"), Vector3.zero, "fish_small_effect_", 9, 0.05f);
				bulletStraight.SetScale (fishScale [a]);
				bulletStraight.SetEgnoreGate ();
				bulletStraight.SetDeathless ();
				bulletStraight.SetCollider (Vector3.zero, Vector3.zero);
			}
		}
		// The skill flags are cleared right after spawning, without waiting for the bullets to
		// finish.
		isSkilling = false;	
		SePettAttackPossibleInit ();
	}
}
