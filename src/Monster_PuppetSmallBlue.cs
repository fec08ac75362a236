/*
 * Drives a melee puppet monster as a state machine. It walks left until an enemy or the player is
 * found, waits in BREATH until an attack is possible, then strikes once on the attack frame.
 * ChangeX methods set the animation and follow-up state, AnimationLoop advances frames and
 * performs the hit, and Update chooses between walking, breathing and attacking. Idle states are
 * refused, and a finished hit animation goes to BREATH or WALK depending on whether an enemy is
 * still held.
 */
using UnityEngine;
using System.Collections;

public class Monster_PuppetSmallBlue : BaseMonster
{
	float hitMove;

	public Monster_PuppetSmallBlue() : base() {}
	#region Main
	public override void OnceInit()
	{
		base.OnceInit();
		
		callCheckEnemy = true;
		// Search distance used by the base enemy check, which runs because callCheckEnemy is true.
		searchXvalue = 85.0f;
		airType = "short";
		tribeType = UnitTribe.PUPPET;
		attackLength = "short";
		
		monNameStr = "puppetsmallblue";

		for(int i = 0; i < DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length; i++) DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];	
		
		knockNextState = MonState.WALK;
		attackCheckFrame = 8;
		walknum = 15;
		hitnum = 9;
		attacknum = 14;
		breathnum = 19;
		spriteWidth = 78;
		spriteHeight = 108;
		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		width = 113;
		height = 116;
		deadPos = new Vector3(-3f, 43f, 0f);
		gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();

		initloopTime = 0.05f;
		initSkillHit = true;

		// Undoes what ChangeDead turned off, so a pooled instance comes back visible and hittable.
		thisSprite.gameObject.SetActive(true);
		thisSprite.color = Color.white;
		bodyCollider.enabled = true;
		
		AudioManager.Instance.Play(40, false);
	}
	#endregion
	#region AnimationLoop
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			
			num ++;
			if(state == MonState.AIRBORNE)
			{
				if(num >= 5 && airboneState == 0) num = 5;
				if(num >= hitnum && airboneState == 1) num = hitnum;
			}
			if(state == MonState.KNOCKBACK) if(num > 5) num = 5;
			if(state == MonState.STUN) if(num > 5) num = 5;
			if(state == MonState.ICICLE) if(num > 5) num = 5;
			if(state == MonState.WATERBALL) if(num > 5) num = 5;
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) num = 5;
			
			// Unlike the ranged puppet, the attack frame is handled before the wrap check, and the
			// base Attack performs the strike.
			if(state == MonState.ATTACK && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(41, false);
				Attack();

				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}

			if(num > maxnum)
			{
				num = 0;
				
				SetAttackPossibleInit();
				// After a hit, the follow-up state is chosen here from enemy rather than from
				// nextState: no enemy leads to WALK, otherwise BREATH.
				if(state == MonState.HIT)
				{
					if(enemy == null)
					{
						ChangeState(MonState.WALK);
					}
					else
					{
						ChangeState(MonState.BREATH);
					}
				}
				else
				{
					ChangeState(nextState);
				}
			}
			
			thisSprite.SetSprite(stateStr+"_"+num);
		}
	}
	#endregion
	#region Change
	/// <summary>
	/// Returning false keeps this monster out of idle states, so callers fall through to other
	/// behaviour.
	/// </summary>
	public override bool ChangeIdle0()
	{
		return false;
	}

	public override bool ChangeIdle1()
	{	
		return false;
	}

	public override bool ChangeWalk()
	{
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		// Walking clears any queued attack index.
		nextAttack = -1;
		nextState = MonState.WALK;
		
		return true;
	}

	public override bool ChangeKnockBack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		
		ChangeStateInit();
		base.ChangeKnockBack();

		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;

		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(42, false);
	}

	public override bool ChangeHit()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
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

		GameManager.Instance.AddSupportHunt("puppetsmallblue", 1);
		
		return true;
	}
	
	public override bool ChangeAttack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
		ChangeStateInit();
		
		stateStr = "attack";
		maxnum = attacknum;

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
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WALK;
		StartCoroutine("AirboneMove");

		return true;
	}

	public override bool ChangeStun()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeIcicle()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeWaterBall()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeWake()
	{	
		if(state == MonState.WAKE) return false;
		
		ChangeStateInit();
		base.ChangeWake();
		
		return true;
	}
	#endregion
	void Update()
	{
		BaseUpdate();
		
		switch(state)
		{
		case MonState.BREATH:
			if(attackPossible)
			{
				// The player target takes priority; otherwise an enemy means attack. With neither,
				// nextState becomes WALK, so the monster walks only after the breath animation
				// ends.
				if(helloPlayer)
				{
					ChangeState(MonState.ATTACK);
				}
				else
				{
					if(enemy == null)
					{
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
				// During cooldown, losing every target returns to walking at once instead of
				// waiting out the animation.
				if(enemy == null && !helloPlayer)
				{
					ChangeState(MonState.WALK);
				}
			}
			break;
		case MonState.WALK:
			// enemy is tested as a Unity object, so a destroyed enemy counts as none.
			if(enemy || helloPlayer)
			{
				ChangeState(MonState.BREATH);
				break;
			}

			pos = trans.localPosition;
			pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			// Same leftward walk and -350 limit as the other puppets, scaled by gameTimeScale.
			if(DataBase.Instance.selectstage != "infinity" && pos.x < -350.0f) pos.x = -350.0f;
			trans.localPosition = pos;

			break;
		}
	}
	
	public override void SetPositionNow(int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = 640 - (_col * (55));
		pos.y = GameManager.Instance.monTrackY[_row];
		
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth(false);
		SetTrackScale(pos);
	}

	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth(false);
		// Track scale is not updated while airborne.
		if(state != MonState.AIRBORNE) SetTrackScale(pos);
	}

	/// <summary>
	/// Override of the base attack check: it marks the first attack as queued (nextAttack 0), then
	/// attacks at once if the cooldown allows or waits in BREATH otherwise.
	/// </summary>
	protected override void CheckAttack()
	{
		nextAttack = 0;
		if(attackPossible)
		{
			ChangeState(MonState.ATTACK);
		}
		else
		{
			ChangeState(MonState.BREATH);
		}
	}
}
