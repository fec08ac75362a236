/*
 * Runs a small flying bee monster as a frame-based state machine on top of BaseMonster. OnceInit
 * binds the sprite collection, frame counts and sizes. Init resets the per-spawn flags.
 * AnimationLoop steps frames every loopTime and lands the hit on a fixed frame, while the Change*
 * overrides pick the animation, frame count and follow-up state. Update walks it left; in IDLE1 it
 * sinks to local y 140, takes a throw effect from the game manager's throwMng, then dives at an
 * enemy or the player point with a position tween. Four coroutines move moveRoot's local y every
 * 0.02 s and share the idlestate string ("none", "down", "downwait", "up") as the phase marker.
 */
using UnityEngine;
using System.Collections;

public class Monster_BeeSmall : BaseMonster 
{
	/// <summary>
	/// Throw effect taken from throwMng during IDLE1; null means none is pending. InitActive clicks
	/// it and drops it.
	/// </summary>
	GameObject childEffect;
	Monster_GoblinThrowEffect childEffectScript;
	/// <summary>
	/// Set once a throw effect has been spawned, so IDLE1 spawns at most one until ChangeIdle1,
	/// ChangeWalk, InitActive or Init clears it.
	/// </summary>
	bool skillUse;
	float hitMove;
	public string idlestate;
	TweenPosition tweenPos;
	/// <summary>
	/// Target local y for AttackReadyMove; both callers set it to 60.
	/// </summary>
	float attackReadyY;
	/// <summary>
	/// Keeps the dive in Update from restarting; AttackReadyMove clears it when moveRoot reaches
	/// attackReadyY.
	/// </summary>
	bool attackReady;
	/// <summary>
	/// Dive target used when helloPlayer is set, filled by CheckAttack_Player.
	/// </summary>
	Vector3 playerPos;

	public override void OnceInit()
	{
		base.OnceInit();

		callCheckEnemy = true;
		
		searchXvalue = 85f;

		airType = "air";

		tribeType = UnitTribe.BEE;

		attackLength = "long";
		
		monNameStr = "beesmall";

		// The shader is set on the collection stored in the dictionary, so every sprite bound to
		// "monster_beesmall" draws with it.
		for(int i=0 ; i<DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length ; i++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		
		knockNextState = MonState.WALK;
		
		attackCheckFrame = 8;
		
		walknum = 11;		
		hitnum = 7;
		attacknum = 16;
		idlenum = 11;
		
		spriteWidth = 99;
		spriteHeight = 82;

		tweenPos = GetComponent<TweenPosition>();
		
		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		
		width = 144;
		height = 137;

		deadPos = new Vector3(3, 57, 0 );

		
		this.gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();
		
		initloopTime = 0.05f;
		
		initSkillHit = true;

		egnore_airborn = true;

		childEffect = null;

		thisSprite.gameObject.SetActive(true);
			
		thisSprite.color = Color.white;

		// The check box is "round" wide and centred half of that to the left, so it reaches
		// leftward from the monster: round 300 gives center x -150, size 300, covering x -300 to 0
		// locally.
		trans.Find("checkRoot").GetComponent<BoxCollider>().center = Vector3.left * (DataBase.Instance.monsterStatList["monster_" + monNameStr + "_" + level].round/2f);
		trans.Find("checkRoot").GetComponent<BoxCollider>().size = new Vector3(DataBase.Instance.monsterStatList["monster_" + monNameStr + "_" + level].round, 400, 0 );

		bodyCollider.enabled = true;

		skillUse = false;

		noEnemyNextState = MonState.BREATH;
		
		idlestate = "none";

		AudioManager.Instance.Play(3, false, "voice", 3, -1, false);
	}
	
	/// <summary>
	/// Each tick raises num, clamps it for held poses, fires the hit on attackCheckFrame, wraps
	/// after maxnum and then shows sprite "&lt;stateStr&gt;_&lt;num&gt;".
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
				
			num++;
			
			// Airborne phase 0 holds frame 5 and phase 1 holds the last hit frame until the state
			// changes.
			if( state == MonState.AIRBORNE )
			{
				if( num >= 5 && airboneState == 0)
				{
					num = 5;
				}
				else if( num >= hitnum && airboneState == 1)
				{
					num = hitnum;
				}
			}

			if( state == MonState.KNOCKBACK && num > 5)
			{
				num = 5;
			}

			if( state == MonState.STUN && num > 5)
			{
				num = 5;
			}

			if( state == MonState.ICICLE && num > 5)
			{
				num = 5;
			}
			
			if( state == MonState.WATERBALL && num > 5)
			{
				num = 5;
			}

			// WAKE holds frame 5 only while moveRoot is still away from moveRotBefore.
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != moveRotBefore )
			{
				num = 5;
			}
			
			// The attack fires once, on frame 8 of the 16-frame "att" animation. Poison needs rand
			// (0–99) below the stored chance: a chance of 30 lets 30 of the 100 values apply it,
			// and never while NOSKILL is on.
			if( state == MonState.ATTACK && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(4, false, "voice", 3, -1, false);
				
				Attack (0);
				
				attackPossible = false;
				
				SetAttackPossibleInit();


				if(enemy != null)
				{
					rand = Random.Range(0, 100);
							
					if(rand<DataBase.Instance.monHaveList[monNameStr + "_poison"] && IsBuff(UnitBuffType.NOSKILL) == false) 
					{
						enemyScript.Poison(DataBase.Instance.monSkillData["poison_power"], DataBase.Instance.monSkillData["poison_damage"], DataBase.Instance.monSkillData["poison_time"]);
					}
				}
			}
			
			
			// num is raised before this check, so with attacknum 16 frames 1–16 play, and on 17
			// num resets to 0 and the state changes. HIT goes to BREATH instead of the WALK that
			// ChangeHit stored.
			if( num > maxnum )
			{
				num = 0;
				
				SetAttackPossibleInit();

				if( state == MonState.HIT)
				{
					ChangeState(MonState.BREATH);
				}
				else if( state == MonState.ATTACK )
				{
					ChangeState(nextState);
				}
				else
				{
					ChangeState(nextState);
				}
			}
			
			thisSprite.SetSprite( stateStr + "_" + num );
		}
	}

	/// <summary>
	/// Clicks any pending throw effect and drops it, then clears the spawn flag, the target and
	/// helloPlayer. Knockback, death, chaos, stun, icicle and water ball all call it.
	/// </summary>
	void InitActive()
	{
		if(childEffect != null)
		{	
			childEffectScript.Click ();
			childEffect = null;
		}
		
		skillUse = false;

		ClearEnemy();

		helloPlayer = false;

	}
	
	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		
		stateStr = "idle";
		
		maxnum = idlenum;

		nextState = MonState.IDLE0;
		
		return true;

	}
	
	/// <summary>
	/// Refuses with false in any crowd-control state. Otherwise it re-reads the height: at 140 or
	/// more it is "downwait", at 90 or less "none", and in between it keeps the old phase. "none"
	/// starts the sink to 140 and "downwait" the climb back to 90. A mid-move "down" or "up" starts
	/// nothing, so the running coroutine carries on.
	/// </summary>
	public override bool ChangeIdle1()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
			return false;
		
		ChangeStateInit();
		
		stateStr = "idle";
		
		maxnum = idlenum;

		isSkillHit = false;

		skillUse = false;

		if( moveRootTrans.localPosition.y >= 140)
		{
			idlestate = "downwait";
		}
		else if( moveRootTrans.localPosition.y <= 90)
		{
			idlestate = "none";
		}

		if(idlestate == "none")
		{
			StopCoroutine("AttackMoveUp");
			StartCoroutine("AttackMoveDown");
		}
		else if(idlestate == "downwait")
		{
			StopCoroutine("AttackMoveDown");
			StartCoroutine("AttackMoveUp");
		}

		nextState = MonState.IDLE1;
	
		return true;
	}
	
	public override bool ChangeWalk()
	{
		ChangeStateInit();
		
		stateStr = "walk";
		
		maxnum = walknum;
		
		skillUse = false;
		
		nextState = MonState.WALK;
		
		SetTrack();

		SetSpriteDepth(false, -1);
				
		return true;

	}

	public override bool ChangeKnockBack()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			return false;

		
		ChangeStateInit();
		
		base.ChangeKnockBack();
		
		stateStr = "hit";
		
		maxnum = hitnum;

		// After the hit frames finish, AnimationLoop moves on to WAKE.
		nextState = MonState.WAKE;

		InitActive();

		return true;

	}
	
	
	public override void HitSound()
	{
		AudioManager.Instance.Play(5, false, "voice", 3, -1, false);
	}
	
	public override bool ChangeHit()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		
		maxnum = hitnum;
		
		nextState = MonState.WALK;

		return true;
	}
	
	public override bool ChangeDead()
	{
		ChangeStateInit();
		
		base.ChangeDead();

		InitActive();

		thisSprite.gameObject.SetActive(false);
		
		bodyCollider.enabled = false;

		GameManager.Instance.AddSupportHunt("beesmall", 1);

		return true;
	}
	
	public override bool ChangeBreath()
	{
		ChangeStateInit();
		
		stateStr = "idle";
		
		maxnum = idlenum;

		nextState = MonState.BREATH;
		
		return true;

	}
	
	public override bool ChangeAttack()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			return false;
		
		ChangeStateInit();
		
		stateStr = "att";
		
		maxnum = attacknum;

		isSkillHit = false;

		nextState = MonState.BREATH;

		return true;
	}

	/// <summary>
	/// Unlike the other guarded overrides, this sets no animation or next state; it only flags
	/// monsterNullCheck and cancels activity.
	/// </summary>
	public override bool ChangeChaos()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			return false;
		
		monsterNullCheck = true;

		
		InitActive();

				
		return true;
	}

	public override bool ChangeStun()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			return false;
		
		
		ChangeStateInit();
		
		InitActive();
		
		stateStr = "hit";
		
		maxnum = hitnum;
		
		nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeIcicle()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			return false;
		
		
		ChangeStateInit();
		
		InitActive();
		
		
		stateStr = "hit";
		
		maxnum = hitnum;
		
		nextState = MonState.WAKE;
		


		return true;
	}

	public override bool ChangeWaterBall()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			return false;
		
		
		ChangeStateInit();
		
		InitActive();
		
		stateStr = "hit";
		
		maxnum = hitnum;
		
		nextState = MonState.WAKE;
		
		
		
		return true;
	}
	
	
	public override bool ChangeWake()
	{
		if( state == MonState.WAKE )
			return false;
		ChangeStateInit();
		
		base.ChangeWake();

		// Resets the phase so the next IDLE1 starts by sinking to 140 again.
		idlestate = "none";
		
		return true;

	}

	IEnumerator AttackReadyMove()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			yield break;

		// Speed is a fifth of the starting gap, so the descent takes five steps: from 140 to 60
		// that is 16 per step, 140→124→108→92→76→60. At or below the target, the first step
		// already snaps to it.
		float atkSpeed = (moveRootTrans.localPosition.y - attackReadyY) * 0.2f;

		while(true)
		{
			pos = moveRootTrans.localPosition;

			pos.y -= atkSpeed;

			if(pos.y <= attackReadyY)
			{
				pos.y = attackReadyY;
			
				moveRootTrans.localPosition = pos;

				attackReady = false;

				StopCoroutine("AttackReadyMove");
				break;
			}

			moveRootTrans.localPosition = pos;

			yield return new WaitForSeconds(0.02f);
		}
	}

	IEnumerator AttackFinishMove()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			yield break;

		// Climbs toward 90 in 2.5 steps: from 60 that is 12 steps, about 0.24 s, and then walking
		// resumes. Starting above 90 snaps to 90 at once.
		float atkSpeed = 2.5f;

		while(true)
		{
			pos = moveRootTrans.localPosition;
			
			pos.y += atkSpeed;

			if(pos.y >= 90)
			{
				pos.y = 90;
				
				moveRootTrans.localPosition = pos;

				idlestate = "none";

				ChangeState(MonState.WALK);

				StopCoroutine("AttackFinishMove");
				break;
			}

			moveRootTrans.localPosition = pos;

			yield return new WaitForSeconds(0.02f);
		}
	}

	/// <summary>
	/// "Up" lowers local y, 2.5 per step, down to 90: from 140 that is 20 steps, about 0.4 s, and
	/// then it walks again.
	/// </summary>
	IEnumerator AttackMoveUp()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			yield break;

		float atkSpeed = 2.5f;
		idlestate = "up";

		while(true)
		{
			pos = moveRootTrans.localPosition;
			
			pos.y -= atkSpeed;

			if(pos.y <= 90)
			{
				pos.y = 90;
				
				moveRootTrans.localPosition = pos;

				ChangeState(MonState.WALK);
				idlestate = "none";

				StopCoroutine("AttackMoveUp");
				break;
			}

			moveRootTrans.localPosition = pos;

			yield return new WaitForSeconds(0.02f);
		}
	}

	/// <summary>
	/// Raises local y to 140 and marks "downwait", which the IDLE1 branch of Update waits for
	/// before throwing.
	/// </summary>
	IEnumerator AttackMoveDown()
	{
		if( state == MonState.AIRBORNE || state == MonState.WAKE
		   || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE|| state == MonState.CHAOS)
			yield break;

		float atkSpeed = 2.5f;
		idlestate = "down";

		while(true)
		{
			pos = moveRootTrans.localPosition;
			
			pos.y += atkSpeed;

			if(pos.y >= 140)
			{
				pos.y = 140;
				
				moveRootTrans.localPosition = pos;

				idlestate = "downwait";

				StopCoroutine("AttackMoveDown");
				break;
			}

			moveRootTrans.localPosition = pos;

			yield return new WaitForSeconds(0.02f);
		}
	}
	
	void Update () 
	{
		BaseUpdate();

		switch ( state )
		{
			case MonState.WALK:
			
				pos = trans.localPosition;
				// Moves left at speed units per second, scaled by gameTimeScale; on any stage but
				// "infinity" it stops at x -350.
				pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;

				if( DataBase.Instance.selectstage != "infinity" )
				{
					if(pos.x < -350)
						pos.x = -350;
				}

				trans.localPosition = pos;

				break;
			
			case MonState.BREATH :
				
				// Attacks when a target or the player is in reach and attackPossible is set. With
				// neither, it goes back to IDLE0 and climbs to 90.
				if ( enemy )
				{
					if( attackPossible )
					{
						ChangeState( MonState.ATTACK );
					}
				}
				else if( helloPlayer )
				{
					if(attackPossible)
					{
						
						ChangeState( MonState.ATTACK );
					}
				}
				else
				{
					ChangeState( MonState.IDLE0 );
					StartCoroutine("AttackFinishMove");
				}
				
				break;
			
			case MonState.IDLE1 :
				
				if( enemyScript != null )
				{
					// A dead target is dropped and the bee climbs back to walking height.
					if(enemyScript.state == MonState.DEAD)
					{
						ClearEnemy();

						ChangeState(MonState.IDLE0);
						StartCoroutine("AttackFinishMove");
					}
				}
				
				if(idlestate == "downwait" && attackPossible)
				{
					if(!skillUse && childEffect == null)
					{
						childEffect = GameManager.Instance.throwMng.Appear();
						childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
						// The throw effect starts 100 units above the bee's position and carries
						// the bee's attack power.
						childEffectScript.Init ( GetFinalPower(0), trans.localPosition + Vector3.up * 100);
						
						skillUse = true;
					}

					if(childEffect != null)
					{
						// Once the effect reports isAttackPossible, the bee either cools down and
						// climbs when it has no target, or dives when the enemy is to its left or
						// the player is targeted.
						if(childEffectScript.isAttackPossible)
						{
							childEffect = null;

							if(enemy == null && !helloPlayer)
							{
								attackPossible = false;
								
								SetAttackPossibleInit();

								if(moveRootTrans.localPosition.y >= 140)
								{
									idlestate = "downwait";
								}
								else if(moveRootTrans.localPosition.y <= 90)
								{
									idlestate = "none";
								}
								
								if(idlestate == "downwait")
								{
									StopCoroutine("AttackMoveDown");
									StartCoroutine("AttackMoveUp");
								}
							}
							else if((enemy != null && trans.localPosition.x > enemyScript.transform.localPosition.x) || helloPlayer)
							{
								if(!attackReady)
								{
									attackReady = true;
									attackReadyY = 60;
									StartCoroutine("AttackReadyMove");

									pos = trans.localPosition;
									tweenPos.ResetToBeginning();
									tweenPos.from = pos;

									if(enemy != null)
									{
										pos = enemyTrans.localPosition;
										pos.y = trans.localPosition.y;
										// The tween end is the enemy's x plus half its sprite
										// width plus a lead of 0.4 × its speed: enemy x 0, width
										// 100, speed 50 gives x 70. The tween moves the root
										// sideways over 0.4 s while AttackReadyMove lowers
										// moveRoot to 60.
										tweenPos.to = pos + ( enemyScript.spriteWidth / 2 ) * Vector3.right + enemyScript.speed * 0.4f * Vector3.right;
									}
									else if(helloPlayer)
									{
										pos = playerPos;
										pos.y = trans.localPosition.y;
										tweenPos.to = pos + 30 * Vector3.right;
									}

									tweenPos.duration = 0.4f;
									tweenPos.PlayForward();

									moveRoot.tag = "MoveRootCol_Monster";

									ChangeState( MonState.ATTACK );
								}
							}
						}

						// A cancelled throw drops the target and the player flag, restarts the
						// cooldown and climbs back if the bee is waiting low.
						if(childEffectScript.isCancle)
						{
							childEffect = null;
							
							ClearEnemy();

							helloPlayer = false;
							
							attackPossible = false;
							
							SetAttackPossibleInit();
							
							if(idlestate == "downwait")
							{
								StopCoroutine("AttackMoveDown");
								StartCoroutine("AttackMoveUp");
							}
						}
					}
				}
				
				break;
			}
	

	}

	public override void SetPositionNow( int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		
		row = _row;
		
		trans.localPosition = pos;

		SetSpriteDepth(false, -1);
		
		SetTrack( row );

		SetTrackScale( pos );
	}

	public override void SetPosition( int _row, int _col )
	{
		pos = GetSetPos(_row, _col);
		
		row = _row;
		
		SetTrack( row );

		trans.localPosition = pos;

		SetSpriteDepth(false, -1);

		// A zero-length tween from pos to pos makes the TweenPosition hold the new spot instead of
		// an earlier dive target.
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0;
		tweenPos.PlayForward();

		// Track scale is skipped while airborne.
		if( state != MonState.AIRBORNE)
		{
			SetTrackScale( pos );
		}
	}	

	protected override void CheckAttack()
	{
		// Syncs the phase with the current height so ChangeIdle1 picks the right movement.
		if(moveRootTrans.localPosition.y >= 140)
		{
			idlestate = "downwait";
		}
		else if(moveRootTrans.localPosition.y <= 90)
		{
			idlestate = "none";
		}

		ChangeState(MonState.IDLE1);
	}

	protected override void CheckAttack_Player()
	{
		// Off the "infinity" stage the player point is fixed at x -350, which matches the walk
		// clamp; otherwise it is the manager's charPoint x, at the bee's own height.
		if( DataBase.Instance.selectstage != "infinity" )
		{
			playerPos = new Vector3(-350f, trans.localPosition.y, 0f);
		}
		else
		{
			playerPos = new Vector3(GameManager.Instance.charPoint.x, trans.localPosition.y, 0f);
		}

		attackReadyY = 60;

		if(moveRootTrans.localPosition.y >= 140)
		{
			idlestate = "downwait";
		}
		else if(moveRootTrans.localPosition.y <= 90)
		{
			idlestate = "none";
		}
		ChangeState(MonState.IDLE1, false);
	}
	
}
