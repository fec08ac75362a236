/*
 * Drives a ranged puppet monster as a state machine. Each ChangeX method picks an animation
 * (stateStr, maxnum) and a follow-up state, and AnimationLoop advances frames, switching to
 * nextState when a cycle ends and firing a straight bullet on the attack frame. Update handles
 * per-frame logic: walking left until a soldier is in range, then either charging a bash (BREATH,
 * then ATTACK) or throwing through a pooled throw effect in IDLE0 that decides whether ATTACK
 * follows. childEffect, childEffectScript and skillUse are shared between Update and the Change
 * methods, which release any live throw effect when the monster walks, is disabled or dies.
 */
using UnityEngine;
using System.Collections;

public class Monster_PuppetBigRed : BaseMonster
{
	/// <summary>
	/// Throw effect taken from throwMng while in IDLE0; it is null whenever no throw is pending,
	/// and setting it to null releases this monster's hold on the effect.
	/// </summary>
	GameObject childEffect;
	Monster_GoblinThrowEffect childEffectScript;
	/// <summary>
	/// True once a throw has been started in the current approach; it blocks new soldier checks in
	/// WALK and is reset by ChangeWalk and ChangeBreath.
	/// </summary>
	bool skillUse = false;
	Vector3 dirPos;
	Vector3 searchAttackPos;
	Bullet_Straight bulletStraight;

	public Monster_PuppetBigRed() : base() {}
	#region Main
	public override void OnceInit()
	{
		base.OnceInit();
		
		callCheckEnemy = false;
		airType = "short";
		tribeType = UnitTribe.PUPPET;
		attackLength = "long";
		
		monNameStr = "puppetbigred";

		// Switches the shader on every material of the shared sprite collection before both
		// sprites are given that collection.
		for(int i = 0; i < DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length; i++) DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		
		knockNextState = MonState.WALK;
		attackCheckFrame = 11;
		walknum = 15;
		hitnum = 9;
		attacknum = 18;
		idlenum = 9;
		breathnum = 19;
		spriteWidth = 100;
		spriteHeight = 118;
		width = 153;
		height = 142;
		deadPos = new Vector3(-2f, 70f, 0f);
		// Pooled monsters stay inactive until spawned.
		gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();

		initloopTime = 0.05f;
		initSkillHit = false;
		// The reference is dropped without calling Click, so a reused instance starts with no
		// pending throw.
		childEffect = null;
		skillUse = false;
		
		AudioManager.Instance.Play(40, false);
	}

	public override void SetPositionNow(int _row, int _col)
	{
		pos = Vector3.zero;
		// Columns step 55 units left from x = 640; for example, column 2 gives x = 530.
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
		SetTrackScale(pos);
	}
	#endregion
	#region Change
	/// <summary>
	/// Shared cleanup for interrupting states: it cancels a pending throw by clicking the effect,
	/// then stops the bash and forgets the enemy and player target.
	/// </summary>
	void InitActive()
	{
		if(childEffect != null)
		{
			childEffectScript.Click();
			childEffect = null;
		}
		StopBash();
		ClearEnemy();
		helloPlayer = false;
	}
	
	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		
		// The IDLE0 animation loops into itself; Update's IDLE0 case leaves it once the throw
		// effect reports attack or cancel.
		stateStr = "attackidle";
		maxnum = idlenum;
		nextState = MonState.IDLE0;

		return true;
	}

	public override bool ChangeWalk()
	{
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		searchAttackPos = Vector3.zero;
		isSkillHit = true;
		skillUse = false;

		if(childEffect != null)
		{
			childEffectScript.Click();
			childEffect = null;
		}
		
		nextState = MonState.WALK;
		
		return true;
	}

	public override bool ChangeKnockBack()
	{
		// A monster already knocked back, stunned, airborne, frozen, water-balled or waking cannot
		// be interrupted again; returning false leaves the current state running.
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
		ChangeStateInit();
		base.ChangeKnockBack();

		// Knockback reuses the walk frames rather than a hit animation.
		stateStr = "walk";
		maxnum = walknum;
		
		nextState = MonState.WAKE;
		InitActive();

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
		
		nextState = MonState.WALK;

		return true;
	}
	
	public override bool ChangeDead()
	{
		ChangeStateInit();
		base.ChangeDead();
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		// On death the effect is destroyed, not clicked.
		if(childEffect != null)
		{
			childEffectScript.Destroy();
			childEffect = null;
		}

		GameManager.Instance.AddSupportHunt("puppetbigred", 1);
		
		return true;
	}
	
	public override bool ChangeAttack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
		ChangeStateInit();
		
		stateStr = "attack";
		maxnum = attacknum;

		nextState = MonState.BREATH;
		// A charged bash enlarges the bash sprite for the attack.
		if(bash) BashScaleUp();
		
		return true;
	}
	
	public override bool ChangeBreath()
	{
		ChangeStateInit();
		
		stateStr = "breath";
		maxnum = breathnum;
		skillUse = false;
		isSkillHit = true;
		// BREATH loops into itself; Update's BREATH case decides when to leave.
		nextState = MonState.BREATH;
		
		return true;
	}

	public override bool ChangeAirborne()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
		ChangeStateInit();
		InitActive();
		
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
		InitActive();

		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeIcicle()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
		ChangeStateInit();
		InitActive();

		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeWaterBall()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
	
		ChangeStateInit();
		InitActive();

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
	#region AnimationLoop
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			
			num ++;
			if(state == MonState.AIRBORNE)
			{
				// These states hold frame 5 instead of wrapping. Airborne holds it until
				// airboneState becomes 1, then holds the last hit frame. WAKE holds it until
				// moveRoot is back at the origin.
				if(num >= 5 && airboneState == 0) num = 5;
				if(num >= hitnum && airboneState == 1) num = hitnum;
			}
			if(state == MonState.KNOCKBACK) if(num > 5) num = 5;
			if(state == MonState.STUN) if(num > 5) num = 5;
			if(state == MonState.ICICLE) if(num > 5) num = 5;
			if(state == MonState.WATERBALL) if(num > 5) num = 5;
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) num = 5;

			// The wrap check runs before the attack check, so frame 0 of a new state can never
			// match attackCheckFrame.
			if(num > maxnum)
			{
				num = 0;
				
				SetAttackPossibleInit();
				ChangeState(nextState);
			}

			if(num == attackCheckFrame && state == MonState.ATTACK)
			{
				AudioManager.Instance.Play(41, false);
				AttackBuffCheck();
				
				bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
				
				if(bulletNum != -1)
				{
					// Bullet starts at the monster's world-ish position offset by (12, 47); aiming
					// at start + Vector3.left sends it leftward along the track.
					searchAttackPos = (trans.localPosition + trans.parent.localPosition + new Vector3(12.0f, 47.0f, 0));

					bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
					bulletStraight.Init(elemental, attackType, this, searchAttackPos, searchAttackPos + Vector3.left, GameManager.Instance.GetAtlas("common_effect"), "puppet_bullet_", 0, 0.0f);
					// A bash attack uses the bash skill multiplier from monSkillData; a normal
					// shot uses GetFinalPower(0).
					bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, (bash ? GetFinalPower(DataBase.Instance.monSkillData["bash"]) : GetFinalPower(0.0f)));
					bulletStraight.SetScale(0.7f);
					bulletStraight.SetTurn(string.Empty, 180.0f);
					bulletStraight.SetTargetTrack(track);
					bulletStraight.SetCollider(Vector3.zero, new Vector3(57.0f, 21.0f, 1));
					bulletStraight.SetEgnoreGate();
				}
				
				// The bash is consumed by the shot whether or not a bullet was free (bulletNum -1
				// skips the shot only).
				bash = false;
				
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			
			// Frame sprites are named like "attack_11".
			thisSprite.SetSprite(stateStr+"_"+num);
			if(bashSpriteLife) bashSprite.SetSprite(stateStr+"_"+num);
		}
	}
	#endregion
	void Update()
	{
		BaseUpdate();
		
		switch(state)
		{
		case MonState.BREATH:

			pos = trans.localPosition;
			if(attackPossible)
			{
				// With a bash charged, the attack waits until the skill ping ends (bashping
				// false); without one, the monster resumes walking.
				if(bash)
				{
					if(bashping == false) ChangeState(MonState.ATTACK);
				}
				else
				{
					ChangeState(MonState.WALK);
				}
			}
			break;
		case MonState.WALK:
			pos = trans.localPosition;
			
			// Only a soldier nearer than attackrange on this track triggers an action, and only if
			// no throw has been started yet.
			if(skillUse == false && GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, false, true) < attackrange)
			{
				if(attackPossible)
				{
					searchAttackPos = Vector3.forward;
					
					rand = UnityEngine.Random.Range(0, 100);
					// rand is 0–99, so a bash chance of 30 in monHaveList succeeds for rolls 0–29,
					// unless a NOSKILL buff is active.
					if(rand < DataBase.Instance.monHaveList[monNameStr+"_bash"] && IsBuff(UnitBuffType.NOSKILL) == false)
					{		
						bash = true;
						SetSkillPing(3, MonState.BREATH);
					}
					else
					{
						ChangeState(MonState.IDLE0);
					}
				}
				else
				{
					ChangeState(MonState.BREATH);
				}
			}
			// Movement still applies on the frame a state change happens, because pos is written
			// back after the checks. At speed 40, a 0.02 s frame and time scale 1, x drops by 0.8.
			pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			// Outside the infinity stage the monster cannot pass x = -350.
			if(DataBase.Instance.selectstage != "infinity" && pos.x < -350.0f) pos.x = -350.0f;
			trans.localPosition = pos;
			break;
		case MonState.IDLE0:
			if(skillUse == false && childEffect == null)
			{
				// One throw per approach: skillUse turns true here and stays true until WALK or
				// BREATH resets it.
				childEffect = GameManager.Instance.throwMng.Appear();
				childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
				childEffectScript.Init(GetFinalPower(0.0f), trans.localPosition + (Vector3.up * 20.0f));
				skillUse = true;
			}
			if(childEffect != null)
			{
				if(skillUse && childEffectScript.isAttackPossible)
				{
					// Dropping the reference before changing state keeps InitActive and ChangeWalk
					// from clicking an effect that has already finished.
					childEffect = null;
					ChangeState(MonState.ATTACK);
				}
				if(skillUse && childEffectScript.isCancle)
				{
					childEffect = null;
					
					// A cancelled throw also resets the attack cooldown before falling back to
					// BREATH.
					attackPossible = false;
					SetAttackPossibleInit();
					
					ChangeState(MonState.BREATH);
				}
			}
			break;
		}
	}
}
