/*
 * Runs a melee tutorial monster that walks left, pauses once in IDLE0 when it reaches the x
 * position of its target column, and then keeps walking. The trigger callbacks pick up a soldier
 * on the same track, left of the monster, and switch to ATTACK or BREATH depending on the
 * cooldown. AnimationLoop calls Attack(0) on frame 7 of attack0 and restarts the cooldown, and
 * attacks return to BREATH so that Update can chain them. Player contact is tracked through
 * helloPlayer, which the trigger callbacks set and clear.
 */
using UnityEngine;
using System.Collections;

public class Monster_TutoGabbyWarrior : BaseMonster
{
	/// <summary>
	/// Makes the column pause happen only once; Init resets it.
	/// </summary>
	bool idleOnce;
	float hitMove;
	/// <summary>
	/// Set by SetPosition and SetPositionNow; the walk pauses at x = 640 - 55 * targetCol.
	/// </summary>
	int targetCol;
	int targetRow;

	int skillnum;

	int attack0num;
	int attack1num;

	Bullet_Bomb bulletBomb;

	public override void OnceInit()
	{
		base.OnceInit();

		airType = "short";
		attackLength = "short";
		tribeType = UnitTribe.GABBY;
		
		monNameStr = "tutogabbywarrior";

		for( int i = 0; i < DataBase.Instance.gameCollect["monster_gabbywarrior"].materials.Length; i++ )
			DataBase.Instance.gameCollect["monster_gabbywarrior"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_gabbywarrior"];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_gabbywarrior"];

		knockNextState = MonState.WALK;

		// Attack fires on frame 7 of the 14-frame attack0 animation.
		attackCheckFrame = 7;
			
		walknum = 14;
		hitnum = 7;

		skillnum = 13;
		attack0num = 14;
		attack1num = 15;

		idlenum = 18;
		breathnum = 14;
		
		spriteWidth = 74;
		spriteHeight = 130;

		width = 217;
		height = 204;
				
		deadPos = new Vector3(-7, 60, 0);

		gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();

		initloopTime = 0.05f;

		initSkillHit = true;

		idleOnce = false;

		AudioManager.Instance.Play( 31, false, "voice", 3 );
	}

	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(loopTime);

			num++;

			if(state == MonState.AIRBORNE)
			{
				if(num >= 5 && airboneState == 0)
				{
					num = 5;
				}
				if(num >= hitnum && airboneState == 1)
				{
					num = hitnum;
				}
			}

			if(state == MonState.KNOCKBACK)
			{
				if(num > 5)
				{
					num = 5;
				}
			}

			if(state == MonState.STUN)
			{
				if(num > 5)
				{
					num = 5;
				}
			}

			if(state == MonState.ICICLE)
			{
				if(num > 5)
				{
					num = 5;
				}
			}

			if(state == MonState.WATERBALL)
			{
				if(num > 5)
				{
					num = 5;
				}
			}

			if(state == MonState.WAKE)
			{
				if(num > 5 && moveRootTrans.localPosition != Vector3.zero)
				{
					num = 5;
				}
			}

			// Checked before the wraparound, so the hit lands once per attack loop.
			if(state == MonState.ATTACK && num == attackCheckFrame)
			{
				Attack(0.0f);

				attackPossible = false;
				SetAttackPossibleInit();
			}

			if(num > maxnum)
			{
				num = 0;
				ChangeState(nextState);
			}
			
			thisSprite.SetSprite(stateStr + "_" + num);
			if(bashSpriteLife) bashSprite.SetSprite(stateStr + "_" + num);
		}
	}
	
	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		
		stateStr = "idle";
		maxnum = idlenum;
		// After the pause the monster walks on; idleOnce is already set, so it does not pause
		// again.
		nextState = MonState.WALK;

		return true;
	}

	public override bool ChangeWalk()
	{
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;

		return true;
	}
	
	public override bool ChangeKnockBack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();

		base.ChangeKnockBack();
		
		// Hit frames are held at frame 5 by AnimationLoop while in KNOCKBACK.
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play( 33, false, "voice", 3 );
	}

	public override bool ChangeHit()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.BREATH;

		return true;
	}

	public override bool ChangeDead()
	{
		ChangeStateInit();

		base.ChangeDead();
		
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;

		return true;
	}

	public override bool ChangeAttack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		stateStr = "attack0";
		maxnum = attack0num;
		// Returning to BREATH lets Update chain another attack when the cooldown ends.
		nextState = MonState.BREATH;

		return true;
	}

	public override bool ChangeBreath()
	{
		ChangeStateInit();
		
		stateStr = "breath";
		maxnum = breathnum;
		nextState = MonState.BREATH;

		return true;
	}

	public override bool ChangeAirborne()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;

		StartCoroutine("AirboneMove");

		return true;
	}

	public override bool ChangeStun()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeIcicle()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeWaterBall()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeWake()
	{
		if(state == MonState.WAKE)
		{
			return false;
		}

		ChangeStateInit();

		base.ChangeWake();

		return true;
	}

	void Update()
	{
		BaseUpdate();

		switch(state)
		{
			case MonState.BREATH :
				
				if(attackPossible)
				{
					if(helloPlayer)
					{

						ChangeState(MonState.ATTACK);
					}
					else
					{
						if(enemy == null)
						{
							// Only nextState changes here, so the breath loop finishes before
							// AnimationLoop switches to WALK.
							nextState = MonState.WALK;
						}
						else
						{
							ChangeState(MonState.ATTACK);
						}
					}
				}
				else
				{
					if(enemy == null && !helloPlayer)
					{
						ChangeState(MonState.WALK);
					}
				}
				
			break;

			case MonState.WALK :

				// Any soldier enemy or player contact stops the walk.
				if(enemy != null || helloPlayer)
				{
					ChangeState(MonState.BREATH, false);
				}
				else
				{
					pos = trans.localPosition;

					// With targetCol 3 the pause happens the first time x drops to 475 or below.
					if(pos.x <= 640 - 55 * targetCol && !idleOnce)
					{
						idleOnce = true;
						ChangeState(MonState.IDLE0, false);
					}
					else
					{
						pos.x -= Time.deltaTime * speed * GameManager.Instance.tutoMoveTime * GameManager.Instance.gameTimeScale;

						if(pos.x < -350.0f)
						{
							pos.x = -350.0f;
						}

						trans.localPosition = pos;
					}
				}

			break;
		}
	}

	public override void SetPositionNow(int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = 640 - _col * 55;
		pos.y = GameManager.Instance.monTrackY[_row];

		row = _row;

		// Equivalent to row / 3 for rows 0 to 11; a row of 12 or more leaves track unchanged.
		if(_row < 3) track = 0;
		else if(_row < 6) track = 1;
		else if(_row < 9) track = 2;
		else if(_row < 12) track = 3;

		targetCol = _col;
		targetRow = _row;

		trans.localPosition = pos;
		SetSpriteDepth(false, -1);

		SetTrackScale(pos);
	}

	public override void SetPosition(int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = GameManager.Instance.gateXpos[_row / 3] - 60.0f;
		pos.y = GameManager.Instance.monTrackY[_row];

		row = _row;
		track = _row / 3;

		targetCol = _col;
		targetRow = _row;

		trans.localPosition = pos;

		SetSpriteDepth(false, -1);
		
		// Scale is not updated while airborne.
		if(state != MonState.AIRBORNE)
		{
			SetTrackScale(pos);
		}
	}

	protected override void OnTriggerStay(Collider col)
	{
		if(state == MonState.DEAD)
		{
			return;
		}

		base.OnTriggerStay(col);

		// A soldier is adopted only when tutorial attacks are on, no enemy is held, and the
		// monster is walking or breathing.
		if(GameManager.Instance.tutoMonsterAttack && enemy == null && col.CompareTag("MoveRootCol_Solidier") && (state == MonState.WALK || state == MonState.BREATH))
		{
			SetEnemyAll(col.gameObject.transform.parent.gameObject);

			// The soldier is kept only if it is on the same track, to the left, and the monster is
			// left of X_RIGHT for its track; otherwise it is cleared.
			if(enemyScript.track == track && enemyTrans.localPosition.x < trans.localPosition.x && trans.localPosition.x < GameManager.Instance.X_RIGHT[track])
			{
				if(attackPossible)
				{
					ChangeState(MonState.ATTACK, false);
				}
				else
				{
					ChangeState(MonState.BREATH, false);
				}
			}
			else
			{
				ClearEnemy();
			}
		}
		else if(enemy == null)
		{
			ClearEnemy();
		}

		// Player contact counts only when no soldier enemy is held.
		if(enemy == null && col.CompareTag("Player"))
		{
			helloPlayer = true;
		}
	}

	protected override void OnTriggerExit(Collider col)
	{
		if(state == MonState.DEAD)
		{
			return;
		}

		base.OnTriggerExit(col);

		// The enemy is cleared only when the collider that is leaving belongs to the current
		// enemy.
		if(enemy != null && col.CompareTag("MoveRootCol_Solidier") && col.gameObject.transform.parent.gameObject == enemy)
		{
			ClearEnemy();
		}

		if(col.CompareTag("Player"))
		{
			helloPlayer = false;
		}
	}
}
