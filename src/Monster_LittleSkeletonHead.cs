/*
 * A skeleton-head monster that rises from a separate head sprite, walks left and attacks soldiers
 * on its track or the player. The AnimationLoop coroutine advances the frame counter each
 * loopTime, holds frames in control states, fires Attack at attackCheckFrame and switches to
 * nextState when a sequence ends. The Change overrides set stateStr, maxnum and nextState, and
 * return false for knockback, airborne, stun, icicle, waterball and wake. The trigger callbacks
 * fill enemy or helloPlayer, which Update reads to choose between walking, breathing and
 * attacking. On death it spawns a monster_grave unless SetPositionNow was called with _reserv
 * true.
 */
using UnityEngine;
using System.Collections;

public class Monster_LittleSkeletonHead : BaseMonster {
	
	private float hitMove;
	private int shownum;
	private bool isDead;
	private bool isGraveDead = false;

	private tk2dSprite headsprite;

	private bool isRevival;

	private Vector3 searchAttackPos;

	private Bullet_Bomb bulletBomb;

	public override void OnceInit () {
		base.OnceInit();
		initloopTime = 0.05f;
		
		initSkillHit = true;
	
		egnore_statebad = true;
		
		airType = "short";
		attackLength  = "short";

		tribeType = UnitTribe.SKELETON;
		
		monNameStr = "littleskeletonhead";
		
		knockNextState = BaseUnit.MonState.WALK;
		
		attackCheckFrame = 10;
		
		egnore_statebad =true;
		
		walknum = 15;
		hitnum = 9;
		attacknum = 24;
		idlenum = 29;
		breathnum = 22;
		shownum = 22;

		spriteWidth = 59;
		spriteHeight = 108;

		// Init and SetPositionNow switch this head sprite against thisSprite, so only one of them
		// shows at a time.
		headsprite = moveRoot.transform.Find("headsprite").GetComponent<tk2dSprite>();
		
		width = 150;
		height = 151;
		
		gameObject.SetActive(false);
		
	}
	
	public override void Init () {
		base.Init ();
		egnore_statebad = true;

		isRevival = false;

		thisSprite.gameObject.SetActive(false);
		headsprite.gameObject.SetActive(false);

		headsprite.SetSprite("skeletonappear_0");
		
	}
	
	protected override IEnumerator AnimationLoop () {
		while(true) {
			yield return new WaitForSeconds(loopTime);
			num++;
			if (state ==  BaseUnit.MonState.AIRBORNE) {
				// While airborne, airboneState 0 holds at frame 5 and state 1 holds at hitnum (9).
				if (num >= 5 && airboneState == 0) {
					num = 5;
				}
				if (num >=  hitnum && airboneState == 1) {
					num = hitnum;
				}
			}

			if (state == BaseUnit.MonState.KNOCKBACK && num > 5) {
				num = 5;
			}
			if (state == BaseUnit.MonState.STUN && num > 5) {
				num = 5;
			}
			if (state == BaseUnit.MonState.ICICLE && num > 5) {
				num = 5;
			}
			if (state == BaseUnit.MonState.WATERBALL && num > 5) {
				num = 5;
			}
			// WAKE holds at frame 5 only while moveRoot is still offset from zero.
			if (state == BaseUnit.MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) {
				num = 5;
			}
			
			
			// The attack lands once per swing, on the frame equal to attackCheckFrame (10), and
			// then clears attackPossible.
			if (state == BaseUnit.MonState.ATTACK && num == attackCheckFrame ) {

				Attack(0);
				attackPossible = false;
				SetAttackPossibleInit();
			}
			// With walknum 15, frames 0 to 15 play; when num reaches 16 it resets to 0 and the
			// state moves on.
			if (num > maxnum) {
				num = 0;
				// The end of SHOW hands display over from the head sprite to the body sprite.
				if (state == BaseUnit.MonState.SHOW) {
					headsprite.gameObject.SetActive(false);
					thisSprite.gameObject.SetActive(true);
				}

				// HIT ignores nextState: it goes to WALK without an enemy and to BREATH with one.
				if (state == BaseUnit.MonState.HIT) {
					if (enemy == null) {
						ChangeState (BaseUnit.MonState.WALK ,false);
					} else {
						ChangeState (BaseUnit.MonState.BREATH,false);
					}
				}
				else {
					ChangeState(nextState ,false);
				}


			}

			// SHOW frames come from the head sprite as skeletonappear_N; all other states use
			// thisSprite.
			if (state == BaseUnit.MonState.SHOW) {
				headsprite.SetSprite(stateStr + "_"+num);
			}
			else {
				thisSprite.SetSprite(stateStr + "_"+num );
			}


		}
		
	}

	public override bool ChangeIdle0 () {
		stateStr = "idle";
		maxnum = idlenum;
		isSkillHit = false;
		nextState = BaseUnit.MonState.WALK;
		return true;
	}

	public override bool ChangeShow ()
	{
		
		stateStr = "skeletonappear";

		isSkillHit = false;
		tempEgnoreAirborn = true;
		
		maxnum = shownum;
		nextState = BaseUnit.MonState.IDLE0;
		return true;
	}
	
	public override bool ChangeWalk ()
	{
		
		stateStr = "walk";
		maxnum = walknum;
		nextState = BaseUnit.MonState.WALK;
		return true;
	}

	public override bool ChangeKnockBack () {
		return false;
	}


	public override bool ChangeHit ()
	{
		// A hit cannot interrupt any of the listed control states.
		if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || state == BaseUnit.MonState.STUN  || state == BaseUnit.MonState.ICICLE) {
			return false;
		}

		stateStr = "hit";
		maxnum = hitnum;
		nextState = BaseUnit.MonState.BREATH;
		return true;
	}


	public override bool ChangeDead ()
	{
		base.ChangeDead();
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;

		// isRevival comes from SetPositionNow's _reserv; the grave spawns at this position and row
		// only when it is false.
		if (!isRevival) {
			MonsterManager.Instance.CreateMonster("monster_grave",trans.localPosition,row,true,1);
		}

		return true;	}

	public override bool ChangeAttack ()
	{
		if (state == BaseUnit.MonState.AIRBORNE || state == BaseUnit.MonState.WAKE || state == BaseUnit.MonState.KNOCKBACK || state == BaseUnit.MonState.WATERBALL || state == BaseUnit.MonState.STUN  || state == BaseUnit.MonState.ICICLE ) {
			return false;
		}
	
		stateStr = "attack";
		maxnum = attacknum;
		
		nextState = BaseUnit.MonState.BREATH;
		
		return true;
	}
	
	public override bool ChangeBreath ()
	{
		stateStr = "breath";
		maxnum = breathnum;
		nextState = BaseUnit.MonState.BREATH;
		return true;
	}
	
	public override bool ChangeAirborne ()
	{
		return false;
	}

	public override bool ChangeStun ()
	{
		return false;
	}

	public override bool ChangeIcicle ()
	{
		return false;
	}

	public override bool ChangeWaterBall ()
	{
		return false;
	}

	public override bool ChangeWake ()
	{
		return false;
	}
	
	
	void Update() {
		
		BaseUpdate();
		
		switch (state) {
		case BaseUnit.MonState.BREATH :
			// In BREATH the monster attacks once attackPossible is set and either the player is
			// near or an enemy is held.
			if (attackPossible) {
				if (helloPlayer) {
					ChangeState(BaseUnit.MonState.ATTACK);
				}
				else {
					if (enemy == null) {
						// ChangeBreath loops BREATH into itself, so with no target nextState is
						// switched to WALK and the next sequence end leaves breath.
						nextState = BaseUnit.MonState.WALK;
						return;
					}
					else {
						if (attackPossible) {
							ChangeState(BaseUnit.MonState.ATTACK);
						}
					}
				}

			}
			else {
				if (enemy == null && !helloPlayer) {
					nextState = BaseUnit.MonState.WALK;
					return;
				}
			}
			break;
		case BaseUnit.MonState.WALK :
			// enemy is tested with Unity's object-to-bool conversion, so a destroyed enemy counts
			// as absent.
			if (enemy || helloPlayer) {
				ChangeState(BaseUnit.MonState.BREATH);
			}
			else {
				pos = trans.localPosition;
				pos.x -= (Time.deltaTime*speed * GameManager.Instance.gameTimeScale);
				// Walking stops at x = -350.
				if (pos.x < -350f) {
					pos.x = -350f;
				}
				trans.localPosition = pos;
			}
			break;
			
		}
	}

	/// <summary>
	/// Used for spawns through the grave path: the unit shows the head sprite at its first frame
	/// and enters SHOW next.
	/// </summary>
	public override void SetPositionNow (Vector3 _pos,int _row,bool _reserv) {
		
		isRevival = _reserv;

		
		row = _row;
		SetTrack(row);
		
		pos = _pos;
		trans.localPosition = _pos;
		SetSpriteDepth(false,-1);
		thisSprite.gameObject.SetActive(false);
		headsprite.gameObject.SetActive(true);
		headsprite.SortingOrder = thisSprite.SortingOrder;
		
		headsprite.SetSprite("skeletonappear_0");
		
		nextState = BaseUnit.MonState.SHOW;
		
		isSkillHit = false;
		
		SetTrackScale(pos);
	}
	
	public override void SetPosition(int _row,int _col) {
		
		
		pos = Vector3.zero;
		
		// A row of 5 gives x = gateXpos[1] - 60, since the gate index is row / 3; y comes from
		// monTrackY for that row.
		pos.x = GameManager.Instance.gateXpos[_row/3] -60;
		pos.y = GameManager.Instance.monTrackY[_row];
		
		row = _row;
		SetTrack(row);
		
		trans.localPosition = pos;
		
		thisSprite.gameObject.SetActive(true);
		headsprite.gameObject.SetActive(false);
		SetSpriteDepth(false,-1);
		
		// Track scaling is skipped while airborne.
		if (state != BaseUnit.MonState.AIRBORNE) {
			SetTrackScale(pos);
		}
	}



	protected override void OnTriggerStay(Collider col) {
	if (state == BaseUnit.MonState.DEAD) {
		return;
	}

	
	base.OnTriggerStay(col);
	
	if (enemy == null) {
		// A soldier becomes the enemy only in WALK or BREATH, on the same track, to the left, and
		// while this unit is left of X_RIGHT for its track; otherwise it is cleared again.
		if (col.CompareTag("MoveRootCol_Solidier")) {
			
			if (state == BaseUnit.MonState.WALK || state == BaseUnit.MonState.BREATH) {
				
				
				SetEnemyAll(col.gameObject.transform.parent.gameObject);
				if (enemyScript.track == track) {
					if (enemyTrans.localPosition.x < trans.localPosition.x) {
						if (trans.localPosition.x < GameManager.Instance.X_RIGHT[track]) {
							
							if (attackPossible) {
								ChangeState(BaseUnit.MonState.ATTACK);
							}
							else {
								ChangeState(BaseUnit.MonState.BREATH);
							}
							return;
						}
					}
				}
				ClearEnemy();
			}
			
		}
	}
	
	// The player counts as near only when no soldier is held.
	if (enemy == null ) {
		if (col.CompareTag("Player")) {
			
			
			
			helloPlayer = true;
		}
	}
	
	
}

	protected override void OnTriggerExit(Collider col) {

	if (state == BaseUnit.MonState.DEAD) {
		return;
	}

	
	base.OnTriggerExit (col);
	
	// The enemy is dropped only when the collider leaving belongs to that same enemy.
	if (enemy != null && col.CompareTag("MoveRootCol_Solidier")) {
		if (col.gameObject.transform.parent.gameObject == enemy.gameObject) {
			ClearEnemy();
		}
	}
	if (col.CompareTag("Player")) {
		helloPlayer = false;
	}

}

}
