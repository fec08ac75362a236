/*
 * Drives a skeleton-warrior monster with the same frame-driven loop as the other BaseMonster
 * units, plus a war cry that buffs power and speed through skillRound. The cry is not rolled with
 * the attacks: Hit rolls the warcry chance into nextCry, Update in BREATH or WALK turns it into
 * SetCry, and SetCry queues nextAttack 2 with a warning ping so that BREATH later enters SKILL0.
 * Frames 15 and 19 of SKILL0 start the buff and schedule CallCry after warcry_time, which clears
 * callCry so another cry can be rolled. Disabling states cancel that schedule, clear the flags and
 * hide the buff area.
 */
using System;
using UnityEngine;
using System.Collections;
using tk2dRuntime.TileMap;

public class Monster_SkeletonWarrior : BaseMonster
{
	float hitMove;
	/// <summary>
	/// True from SetCry until CallCry runs; while it is set, Hit rolls no new cry.
	/// </summary>
	bool callCry;
	bool isRevival;
	/// <summary>
	/// A cry requested by Hit that is waiting for BREATH or WALK to start it.
	/// </summary>
	bool nextCry;

	public override void OnceInit()
	{		
		base.OnceInit();

		callCheckEnemy = true;
		searchXvalue = 115f;
		airType = "short";

		tribeType=UnitTribe.SKELETON;
		attackLength="short";
		
		monNameStr="skeletonwarrior";
		for(int i=0;i<DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length;i++) DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader=Shader.Find("tk2d/BlendVertexColor");
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];

		knockNextState=MonState.WALK;
		// Damage frame of the attack animation.
		attackCheckFrame=9;
		
		walknum = 15;
		hitnum = 10;
		attacknum = 17;
		idlenum = 29;
		breathnum = 29;
		
		spriteWidth=60;
		spriteHeight=114;
		width=145;
		height=159;
		
		gameObject.SetActive(false);		
	}
	public override void Init()
	{
		base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;		
		isRevival=false;
		callCry=false;
		nextCry=false;

		nextAttack=-1;
		nextAttackComplete=false;		
		
		// Resets the buff area before the unit is reused.
		skillRound.Init();
		AudioManager.Instance.Play(45, false);
	}
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			num ++;

			if(state==MonState.AIRBORNE)
			{
				// Airborne holds frame 5 while airboneState is 0 and the last hit frame while it
				// is 1; the disabling states below freeze on frame 5.
				if(num>=5&&airboneState==0) num = 5;
				if(num>=hitnum&&airboneState==1) num=hitnum;
			}
			if(state==MonState.KNOCKBACK&&num>5) num=5;
			if(state==MonState.STUN&&num>5) num=5;
			if(state == MonState.ICICLE && num > 5) num = 5;
			if(state == MonState.WATERBALL && num > 5) num = 5;
			// Wake holds at frame 5 until moveRoot returns to zero.
			if(state==MonState.WAKE&&num>5&&moveRootTrans.localPosition!=Vector3.zero) num=5;
			// A bash adds the bash skill value on this frame, then the attack cycle resets so
			// BREATH can choose again.
			if(state==MonState.ATTACK&&num==attackCheckFrame)
			{
				AudioManager.Instance.Play(46, false);
				Attack(bash?DataBase.Instance.monSkillData["bash"]:0);
				bash=false;
				attackPossible = false;
				SetAttackPossibleInit();
				
				nextAttack=-1;
				nextAttackComplete=false;
			}
			if(state==MonState.SKILL0)
			{
				// Frame 15 shows the buff area, schedules SkillRoundEnable by name one second
				// later, and loads the power and speed boosts for warcry_time before starting
				// them.
				if(num==15)
				{
					skillRoundObj.SetActive(true);
					Invoke("SkillRoundEnable",1f);
					skillRound.SetBuff("power_speed");
					skillRound.SetPower(DataBase.Instance.monSkillData["warcry_power"],DataBase.Instance.monSkillData["warcry_time"]);
					skillRound.SetSpeed(DataBase.Instance.monSkillData["warcry_speed"],DataBase.Instance.monSkillData["warcry_time"]);
					skillRound.StartBuff();
				}
				// Frame 19 schedules CallCry after warcry_time seconds, so with a warcry_time of
				// 5, no new cry can be rolled for 5 seconds after this frame.
				if(num==19)
				{					
					Invoke("CallCry",DataBase.Instance.monSkillData["warcry_time"]);	
					skillRound.FinishBuff();
				}				
				
				// Cleared on each SKILL0 tick, so the following BREATH rolls a fresh attack.
				nextAttack=-1;
				nextAttackComplete=false;
			}
			if(num>maxnum)
			{
				num = 0;
				SetAttackPossibleInit();

				// HIT ends in WALK with no enemy and in BREATH otherwise; other states follow
				// nextState.
				if(state==MonState.HIT)
				{					
					if(enemy==null)
					{						
						ChangeState(BaseUnit.MonState.WALK);	
					}
					else
					{						
						ChangeState(BaseUnit.MonState.BREATH);
					}					
				}
				else ChangeState(nextState);
			}
			thisSprite.SetSprite(stateStr+"_"+num);
			if(bashSpriteLife) bashSprite.SetSprite(stateStr+"_"+num);
		}
	}
	/// <summary>
	/// Ends the cry cooldown and drops any pending cry; it also runs directly when a disabling
	/// state interrupts the cry.
	/// </summary>
	void CallCry()
	{		
		callCry=false;		
		nextCry=false;
	}

	public override bool ChangeIdle0()
	{
		ChangeStateInit();		
		stateStr="idle";	
		maxnum = idlenum;		
		nextState = MonState.WALK;
		
		return true;
	}

	public override bool ChangeWalk()
	{
		ChangeStateInit();
		
		stateStr="walk";
		maxnum = walknum;
		nextState = MonState.WALK;
		
		nextAttack=-1;
		nextAttackComplete=false;
		return true;
	}
	public override bool ChangeKnockBack()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		base.ChangeKnockBack();
		stateStr="hit";
		maxnum = hitnum;
		// Cancels the scheduled reset and runs it now, so an interrupted cry leaves no stale
		// flags, and its area is hidden.
		CancelInvoke("CallCry");
        CallCry();
		skillRoundObj.SetActive(false);
        nextState = MonState.WAKE;
		return true;
	}
	public override void HitSound()
	{
		AudioManager.Instance.Play(47, false);
	}
	public override bool ChangeHit()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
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
		bodyCollider.enabled=false;
		// Units spawned as revivals leave no grave.
		if(!isRevival) MonsterManager.Instance.CreateMonster("monster_grave",trans.localPosition,row,true,30);
		GameManager.Instance.AddSupportHunt("skeletonwarrior",1);
		return true;
	}
	public override bool ChangeAttack()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		// A bash roll turns this swing into a bash and enlarges the bash overlay.
		if(nextAttack==1)
		{		
			bash=true;
			BashScaleUp();			
		}		
		nextState = MonState.BREATH;
		return true;
	}
	public override bool ChangeSkill0()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		// The cry reuses the idle frames; its effect comes from frames 15 and 19 in AnimationLoop.
		stateStr = "idle";
		maxnum = idlenum;		
		// The overlay is enlarged on each SKILL0 start, not only after a bash roll.
		BashScaleUp();
		isSkillHit=false;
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
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
        nextState = MonState.WALK;
		CancelInvoke("CallCry");
        CallCry();
		skillRoundObj.SetActive(false);
		StartCoroutine("AirboneMove");
		return true;
	}
	public override bool ChangeStun()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		skillRoundObj.SetActive(false);
		CancelInvoke("CallCry");
		CallCry();
        nextState = MonState.WAKE;
		return true;
	}
	public override bool ChangeIcicle()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		skillRoundObj.SetActive(false);
		CancelInvoke("CallCry");
		CallCry();
        nextState = MonState.WAKE;
		return true;
	}
	public override bool ChangeWaterBall()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		CancelInvoke("CallCry");
		CallCry();
		skillRoundObj.SetActive(false);
        nextState = MonState.WAKE;
		return true;
	}
	public override bool ChangeWake()
	{
		if(state==MonState.WAKE) return false;
		ChangeStateInit();
		base.ChangeWake();
		return true;
	}
	private void Update()
	{
		BaseUpdate();
		switch(state)
		{		
			case BaseUnit.MonState.BREATH:
				// A pending cry comes first: SetCry sets nextAttack to 2, so the branches below
				// wait for the ping and then enter SKILL0.
				if(nextCry) SetCry();
				if(nextAttack==-1)
				{		
					if(attackPossible)
					{						
						if(helloPlayer) ChangeState(BaseUnit.MonState.ATTACK);						
						else if(enemy==null) nextState=BaseUnit.MonState.WALK;
						else SelectAttack();
					}
					else
					{
						// An idle breath with no enemy and no greeting leaves for WALK at once
						// instead of waiting for the breath frames to end.
						if(enemy==null&&helloPlayer==false) ChangeState(BaseUnit.MonState.WALK);
					}
				}
				else if(nextAttack==1)
				{
					if(!bashping) ChangeState(BaseUnit.MonState.ATTACK);					
				}
				else if(nextAttack==2)
				{
					if(!bashping) ChangeState(BaseUnit.MonState.SKILL0);					
				}
				else if(nextAttack==0)
				{
					if(attackPossible) ChangeState(BaseUnit.MonState.ATTACK);					
				}

			break;
		case BaseUnit.MonState.WALK:
			if(enemy||helloPlayer)
			{
				ChangeState(BaseUnit.MonState.BREATH);
				break;	
			}
			// A cry requested while walking stops the walk and queues the cry.
			if(nextCry)
			{
				ChangeState(BaseUnit.MonState.BREATH);
				SetCry();
			}
			pos = trans.localPosition;
			// Moves left by speed times frame time times the game time scale; outside the infinity
			// stage it stops at x = -350.
			pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			if(DataBase.Instance.selectstage!="infinity"&&pos.x<-350f) pos.x=-350f;
			trans.localPosition = pos;
			break;
		}
	}
	/// <summary>
	/// Queues the war cry as attack 2 and marks it chosen, so SelectAttack does not overwrite it,
	/// then starts the warning ping before BREATH.
	/// </summary>
	void SetCry()
	{
		nextCry=false;
		callCry=true;
		isSkillHit=false;		
		nextAttack=2;
		nextAttackComplete=true;				
		SetSkillPing(3,BaseUnit.MonState.BREATH);
	}
	public override void SetPositionNow(Vector3 _pos,int _row,bool _reserv)
	{
		// Stores the revival flag read by ChangeDead, then places the unit on its row at the given
		// position.
		isRevival=_reserv;
		
		pos = _pos;
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;		
		SetSpriteDepth(false);
		SetTrackScale(pos);
	}
	public override void SetPosition(int _row,int _col)
	{
		pos = GetSetPos(_row,_col);
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;		
		SetSpriteDepth(false);

		if(state!=MonState.AIRBORNE)SetTrackScale(pos);
	}
	public override void Hit(typeElemental elem,float _damage,string _who,string _attackLength,string _attackType,BaseUnit attacker,float _tempReduce,bool _egnoredef,bool _egnoremdef,bool _isBansa=true)
	{
		// The cry chance is rolled only when no cry is pending or active and the unit has no
		// buffs; with a warcry chance of 25, rolls 0-24 queue one unless NOSKILL is on.
		if(!nextCry&&!callCry&&buffList.Count==0)
		{
			rand=UnityEngine.Random.Range(0,100);	
			if(rand<DataBase.Instance.monHaveList[monNameStr+"_warcry"]&& !IsBuff(UnitBuffType.NOSKILL))
			{
				nextCry=true;
			}						
		}
		base.Hit(elem,_damage,_who,_attackLength,_attackType,attacker,_tempReduce,_egnoredef,_egnoremdef,_isBansa);
		
	}
	void SelectAttack()
	{				
		if(!nextAttackComplete)
		{		
			// A NOSKILL buff forces a normal attack.
			rand=UnityEngine.Random.Range(0,100);
			if(rand<DataBase.Instance.monHaveList[monNameStr+"_bash"]&&!IsBuff(UnitBuffType.NOSKILL))
			{		
				nextAttack=1;
			}			
			else 
			{		
				nextAttack=0;
			}
			
			nextAttackComplete=true;

			switch(nextAttack)
			{
			case 0:
				if(attackPossible) ChangeState(BaseUnit.MonState.ATTACK);					
				else ChangeState(BaseUnit.MonState.BREATH);					
				break;
			case 1:				
				// A bash first runs the warning ping; Update starts the attack once bashping
				// clears.
				SetSkillPing(3,BaseUnit.MonState.BREATH);
				break;
			}
		}		
		else ChangeState(BaseUnit.MonState.BREATH);
		
		// Clears the greeting, so the next BREATH rolls normally.
		helloPlayer=false;
	}
	protected override void CheckAttack()
	{		
		SelectAttack();
	}
}
