/*
 * Drives one large puppet monster that walks left, stops to breathe when an enemy or helloPlayer
 * appears, and attacks on frame 8 of its attack animation. SelectAttack rolls between a plain
 * attack (nextAttack 0) and a bash (nextAttack 1). Both use the ATTACK state: ChangeAttack sets
 * the bash flag from the stored choice, and AnimationLoop reads it to add the bash damage. Update,
 * AnimationLoop and the Change* methods share num, maxnum, stateStr, nextState and the stored
 * choice. Disabling states refuse hit and attack changes until they end.
 */
using System.Collections;
using UnityEngine;

public class Monster_PuppetBigBlue : BaseMonster
{
	private float hitMove;
	
	
	/// <summary>
	/// Sets the fixed per-type data: frame counts, sizes, search range and tribe. The shared
	/// monster_puppetbigblue materials are switched to the tk2d/BlendVertexColor shader before the
	/// collection is assigned to both sprites, and the GameObject is left inactive.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();
		callCheckEnemy = true;
		searchXvalue = 85;
		airType = "short";
		tribeType = UnitTribe.PUPPET;
		
		attackLength = "short";
		
		monNameStr = "puppetbigblue";
		
		for(int i=0 ; i<DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length ; i++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		
		knockNextState = MonState.WALK;
		attackCheckFrame = 8;
		
		walknum = 15;
		hitnum = 9;
		attacknum = 15;
		breathnum = 19;
		spriteWidth = 100;
		spriteHeight = 131;
		
		width = 156;
		height = 143;
		deadPos = new Vector3(2f,64f,0);
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Per-spawn reset of the stored attack choice, followed by the spawn voice.
	/// </summary>
	public override void Init()
	{
		base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;
		nextAttack = -1;
		nextAttackComplete = false;
		
		AudioManager.Instance.Play(40 ,false, "voice", 3);
	}
	
	/// <summary>
	/// Advances one frame every loopTime seconds, holding disabling states on frame 5 (airborne
	/// depends on airboneState). Past maxnum it wraps to 0 and changes state, so an attack with
	/// attacknum 15 shows frames 0 to 15 and hits on frame 8.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			num++;
			if(state == MonState.AIRBORNE)
			{
				if(num >= 5 && airboneState == 0)
					num = 5;
				if(num >= hitnum && airboneState == 1)
					num = hitnum;
			}
			if(state == MonState.KNOCKBACK && num > 5)
				num = 5;
			if(state == MonState.STUN && num > 5)
				num = 5;
			if(state == MonState.ICICLE && num > 5)
				num = 5;
			if(state == MonState.WATERBALL && num > 5)
				num = 5;
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
				num = 5;
			
			// A bash adds the bash skill value and a plain attack passes 0. Afterwards the bash
			// flag, attackPossible and the stored choice are reset so the next BREATH rolls again.
			if(state == MonState.ATTACK && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(41 ,false, "voice", 3);
				
				Attack(bash ? DataBase.Instance.monSkillData["bash"] : 0);
				bash = false;
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			if(num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				// A finished HIT goes to WALK with no enemy and to BREATH with one. Other states
				// follow nextState.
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
			thisSprite.SetSprite(stateStr + "_" + num);
			if(bashSpriteLife)
			{
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}
	#region state Function.
	/// <summary>
	/// Returning false refuses both idle states.
	/// </summary>
	public override bool ChangeIdle0()
	{
		return false;
	}
	public override bool ChangeIdle1()
	{
		return false;
	}
	/// <summary>
	/// Entering WALK drops any stored attack choice.
	/// </summary>
	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;
		nextAttack = -1;
		nextAttackComplete = false;

		return true;
	}
	/// <summary>
	/// Airborne, wake, knockback, water ball, stun and icicle refuse this change while active.
	/// Knockback ends in WAKE.
	/// </summary>
	public override bool ChangeKnockBack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		
		base.ChangeKnockBack();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}
	public override void HitSound()
	{
		AudioManager.Instance.Play(42 ,false, "voice", 3);
	}
	public override bool ChangeHit()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.BREATH;
		return true;
	}
	/// <summary>
	/// Hides the main sprite, disables the body collider and reports puppetbigblue with a count of
	/// 1 to GameManager.AddSupportHunt.
	/// </summary>
	public override bool ChangeDead()
	{
		ChangeStateInit();
		base.ChangeDead();
		
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		GameManager.Instance.AddSupportHunt("puppetbigblue", 1);
		return true;
	}
	/// <summary>
	/// Also serves the bash. bash is set, and BashScaleUp called, only when the stored choice is 1;
	/// otherwise bash is cleared so a stale flag cannot boost a plain attack.
	/// </summary>
	public override bool ChangeAttack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		nextState = MonState.BREATH;
		bash = false;
		if(nextAttack == 1)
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
	/// <summary>
	/// Starts the AirboneMove coroutine by name and returns to WALK once the hit frames end.
	/// </summary>
	public override bool ChangeAirborne()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
		StartCoroutine("AirboneMove");
		
		return true;
	}
	/// <summary>
	/// Stun, icicle and water ball share the knockback guard and all end in WAKE.
	/// </summary>
	public override bool ChangeStun()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}
	public override bool ChangeIcicle()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}	
	public override bool ChangeWaterBall()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}	
	/// <summary>
	/// Only a repeated WAKE is refused.
	/// </summary>
	public override bool ChangeWake()
	{
		if(state == MonState.WAKE)
			return false;
		ChangeStateInit();
		
		base.ChangeWake();

		return true;
	}
	
	#endregion state Function.
	#region update.
	/// <summary>
	/// Runs after BaseUpdate. When helloPlayer and attackPossible are both set, an attack is
	/// requested before the state switch, whatever the current state, and ChangeAttack's guard
	/// refuses it during disabling states.
	/// </summary>
	void Update()
	{
		BaseUpdate();
		
		
		if(helloPlayer)
		{
			if(attackPossible)
			{
				ChangeState(MonState.ATTACK);
			}
		}
		
		switch(state)
		{
			case MonState.JUMP:
				
				break;
			case MonState.BREATH:
				// No choice is stored yet. With an attack ready, helloPlayer attacks at once, an
				// enemy triggers the roll, and no enemy only sets nextState to WALK. With no
				// attack ready, the monster walks again once the enemy and helloPlayer are both
				// gone.
				if(nextAttack == -1)
				{
					if(attackPossible)
					{
						if(helloPlayer)
						{
							ChangeState(MonState.ATTACK);
						}
						else if(enemy == null)
						{
							nextState = MonState.WALK;
						}
						else
						{
							SelectAttack();
						}
					}
					else
					{
						if(enemy == null && !helloPlayer)
						{
							ChangeState(MonState.WALK);
						}
					}
				}
				else if(nextAttack == 1)
				{
					if(!bashping)
					{
						ChangeState(MonState.ATTACK);
					}
				}
				else if(nextAttack == 0)
				{
					if(attackPossible)
					{
						ChangeState(MonState.ATTACK);
					}
				}
				break;
			case MonState.WALK:
				if(enemy || helloPlayer)
				{
					ChangeState(MonState.BREATH);
					return;
				}
				pos = trans.localPosition;
				// Moves left by speed times gameTimeScale units per second, clamped at x -350
				// outside the infinity stage.
				pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
				if(DataBase.Instance.selectstage != "infinity" && pos.x < -350)
					pos.x = -350;
				trans.localPosition = pos;
				
				break;
		}
	}
	#endregion update.
	#region function
	/// <summary>
	/// Column 0 sits at x 640 and each column is 55 units further left; y comes from monTrackY for
	/// the row.
	/// </summary>
	public override void SetPositionNow(int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = 640-_col*55;
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth();
		SetTrackScale(pos);
	}
	/// <summary>
	/// Places the monster at GetSetPos at once and applies track scale in every state.
	/// </summary>
	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth();
		SetTrackScale(pos);
	}
	/// <summary>
	/// Rolls 0 to 99 once per choice. A roll below monHaveList puppetbigblue_bash, with no NOSKILL
	/// buff, picks the bash, which goes through SetSkillPing with BREATH; any other roll picks the
	/// plain attack, which starts now if attackPossible. nextAttackComplete blocks a second roll
	/// until an attack fires or WALK clears it, and helloPlayer is cleared on every call.
	/// </summary>
	private void SelectAttack()
	{
		if(!nextAttackComplete)
		{
			rand = Random.Range(0, 100);
			if(rand < DataBase.Instance.monHaveList[monNameStr+"_bash"] && !IsBuff(UnitBuffType.NOSKILL))
			{
				nextAttack = 1;
			}
			else
			{
				nextAttack = 0;
			}
			nextAttackComplete = true;
			switch(nextAttack)
			{
				case 0:
					if(attackPossible)
					{
						ChangeState(MonState.ATTACK);
					}
					else
					{
						ChangeState(MonState.BREATH);
					}
					break;
				case 1:
					SetSkillPing(3, MonState.BREATH);
					break;
			}
		}
		else
		{
			ChangeState(MonState.BREATH);
		}
		helloPlayer = false;
	}
	
	#endregion function
	/// <summary>
	/// Routes the base attack check to the same roll.
	/// </summary>
	protected override void CheckAttack()
	{
		SelectAttack();
	}
	
}
