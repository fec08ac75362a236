/*
 * Drives a large squirrel monster with a frame-stepping coroutine and state switches, plus a
 * chance-based burst attack. When an enemy is in reach, SelectAttack rolls once per attack cycle
 * between a plain attack and a burst. For a burst, SetSkillPing runs first and BREATH waits until
 * bashping clears. ChangeAttack then arms bash, so the hit on frame 11 carries burst power and a
 * stun. That attack frame resets the choice, so the next BREATH rolls again. While walking left,
 * the squirrel stops once for an idle animation when it reaches its placed column.
 */
using System.Collections;
using UnityEngine;

public class Monster_SquirrelBig : BaseMonster
{
	/// <summary>
	/// Set once the one-time idle stop has played; Init clears it.
	/// </summary>
	private bool idleOnce;

	private float hitMove;

	/// <summary>
	/// Column passed to SetPosition or SetPositionNow; WALK idles once on reaching its x.
	/// </summary>
	private int targetCol;

	public override void OnceInit()
	{
		base.OnceInit();
		callCheckEnemy = true;
		searchXvalue = 140f;
		airType = "short";
		attackLength = "short";
		tribeType = UnitTribe.SQUIRREL;
		monNameStr = "squirrelbig";
		// Puts the blend-vertex-color shader on every material of the shared collection.
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		knockNextState = MonState.WALK;
		attackCheckFrame = 11;
		walknum = 21;
		hitnum = 9;
		attacknum = 21;
		idlenum = 21;
		breathnum = 29;
		spriteWidth = 142;
		spriteHeight = 125;
		width = 238;
		height = 156;
		deadPos = new Vector3(2f, 65f, 0f);
		base.gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;
		// Each Init starts with no chosen attack and with the idle stop still to come.
		nextAttack = -1;
		nextAttackComplete = false;
		idleOnce = false;
		AudioManager.Instance.Play(51);
	}

	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(loopTime);
			num++;
			// Control states hold a fixed frame, as described for the slime's loop: frame 5, or
			// the last hit frame in airborne phase 1.
			if (state == MonState.AIRBORNE)
			{
				if (num >= 5 && airboneState == 0)
				{
					num = 5;
				}
				if (num >= hitnum && airboneState == 1)
				{
					num = hitnum;
				}
			}
			if (state == MonState.KNOCKBACK && num > 5)
			{
				num = 5;
			}
			if (state == MonState.STUN && num > 5)
			{
				num = 5;
			}
			if (state == MonState.ICICLE && num > 5)
			{
				num = 5;
			}
			if (state == MonState.WATERBALL && num > 5)
			{
				num = 5;
			}
			if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
			{
				num = 5;
			}
			// On frame 11 the hit lands. A burst adds burst_power and stuns the enemy for
			// burst_time. A plain hit rolls 0..99 against the explosive value for a knockback,
			// unless NOSKILL is active. Afterwards bash, nextAttack and nextAttackComplete are
			// cleared, so the next BREATH rolls a fresh choice.
			if (state == MonState.ATTACK && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(52);
				Attack(bash ? DataBase.Instance.monSkillData["burst_power"] : 0f);
				if (bash)
				{
					if (enemyScript != null)
					{
						enemyScript.StunSet(DataBase.Instance.monSkillData["burst_time"]);
					}
				}
				else
				{
					rand = Random.Range(0, 100);
					if (rand < DataBase.Instance.monHaveList[monNameStr + "_explosive"] && !IsBuff(UnitBuffType.NOSKILL) && enemyScript != null)
					{
						enemyScript.KnockbackSet(-7f, 0.01f);
					}
				}
				bash = false;
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			// HIT only picks its follow-up here. Every finished animation then goes through
			// ChangeState(nextState).
			if (num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				if (state == MonState.HIT)
				{
					if (enemy == null)
					{
						nextState = MonState.WALK;
					}
					else
					{
						nextState = MonState.BREATH;
					}
				}
				ChangeState(nextState);
			}
			thisSprite.SetSprite(stateStr + "_" + num);
			// The bash overlay shows the same frame name while it is live.
			if (bashSpriteLife)
			{
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}

	/// <summary>
	/// Idle plays once and then returns to WALK.
	/// </summary>
	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.WALK;
		return true;
	}

	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		// Walk frames step every 0.02 s. nextAttackComplete is cleared but nextAttack is kept.
		loopTime = 0.02f;
		nextState = MonState.WALK;
		nextAttackComplete = false;
		return true;
	}

	public override bool ChangeKnockBack()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		base.ChangeKnockBack();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(53);
	}

	public override bool ChangeHit()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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
		GameManager.Instance.AddSupportHunt("squirrelbig");
		return true;
	}

	public override bool ChangeAttack()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		nextState = MonState.BREATH;
		bash = false;
		// A queued burst (nextAttack 1) arms bash and calls BashScaleUp before the attack frames
		// run.
		if (nextAttack == 1)
		{
			bash = true;
			BashScaleUp();
		}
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
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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
		if (state == MonState.WAKE)
		{
			return false;
		}
		ChangeStateInit();
		base.ChangeWake();
		return true;
	}

	private void Update()
	{
		BaseUpdate();
		switch (state)
		{
		case MonState.BREATH:
			// nextAttack −1 means nothing is chosen yet, so an enemy with an attack ready makes
			// SelectAttack roll. 1 is a burst waiting for bashping to clear. 0 is a plain attack
			// waiting for attackPossible.
			if (nextAttack == -1)
			{
				if (attackPossible)
				{
					if (helloPlayer)
					{
						ChangeState(MonState.ATTACK);
					}
					else if (enemy == null)
					{
						nextState = MonState.WALK;
					}
					else
					{
						SelectAttack();
					}
				}
				else if (enemy == null && !helloPlayer)
				{
					ChangeState(MonState.WALK);
				}
			}
			else if (nextAttack == 1)
			{
				if (!bashping)
				{
					ChangeState(MonState.ATTACK);
				}
			}
			else if (nextAttack == 0 && attackPossible)
			{
				ChangeState(MonState.ATTACK);
			}
			break;
		case MonState.WALK:
			if ((bool)enemy || helloPlayer)
			{
				ChangeState(MonState.BREATH);
				break;
			}
			pos = trans.localPosition;
			// Example: with targetCol 4, the squirrel idles once when x reaches 420 or less.
			// idleOnce keeps it walking on later passes.
			if (pos.x <= 640 - 55 * targetCol && !idleOnce)
			{
				idleOnce = true;
				ChangeState(MonState.IDLE0);
			}
			else
			{
				pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
				if (DataBase.Instance.selectstage != "infinity" && pos.x < -350f)
				{
					pos.x = -350f;
				}
				trans.localPosition = pos;
			}
			break;
		}
	}

	/// <summary>
	/// Places the squirrel at a cell, with x = 640 − 55·col and y from the row's track, and stores
	/// the column for the idle stop.
	/// </summary>
	public override void SetPositionNow(int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = 640 - _col * 55;
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		SetTrack(row);
		targetCol = _col;
		trans.localPosition = pos;
		SetSpriteDepth(false);
		SetTrackScale(pos);
	}

	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		SetTrack(row);
		targetCol = _col;
		trans.localPosition = pos;
		SetSpriteDepth(false);
		SetTrackScale(pos);
	}

	private void SelectAttack()
	{
		if (!nextAttackComplete)
		{
			// Rolls 0..99 against the burst value; for example, a value of 30 bursts on rolls
			// 0–29, 30 in 100. NOSKILL forces the plain attack.
			rand = Random.Range(0, 100);
			if (rand < DataBase.Instance.monHaveList[monNameStr + "_burst"] && !IsBuff(UnitBuffType.NOSKILL))
			{
				nextAttack = 1;
			}
			else
			{
				nextAttack = 0;
			}
			nextAttackComplete = true;
			switch (nextAttack)
			{
			case 0:
				if (attackPossible)
				{
					ChangeState(MonState.ATTACK);
				}
				else
				{
					ChangeState(MonState.BREATH);
				}
				break;
			case 1:
				// The burst first runs SetSkillPing with 3 and BREATH. BREATH then waits on
				// bashping before attacking.
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		}
		else
		{
			// A choice already made is not rerolled until the attack frame clears
			// nextAttackComplete.
			ChangeState(MonState.BREATH);
		}
		// helloPlayer is cleared on every path through this method.
		helloPlayer = false;
	}

	protected override void CheckAttack()
	{
		SelectAttack();
	}
}
