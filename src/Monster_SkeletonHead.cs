/*
 * Drives a skeleton-head monster on top of BaseMonster. OnceInit loads its sprite collection and
 * frame counts, and Init and the two positioning methods prepare a spawn. AnimationLoop advances
 * the frame counter num and fires attacks and skill hits on set frames, while Update decides what
 * comes next in BREATH and WALK. A revival spawn first plays an appear animation (SHOW) on a
 * separate head sprite, then the body sprite takes over. SelectAttack rolls nextAttack (0 normal,
 * 1 bash, 2 skill) once per attack cycle, Update waits for bashping to clear before acting on it,
 * and the attack frames reset it to -1.
 */
using System;
using UnityEngine;
using System.Collections;
using tk2dRuntime.TileMap;

public class Monster_SkeletonHead : BaseMonster
{
	float hitMove;
	/// <summary>
	/// Last frame index of the appear animation played on headsprite during SHOW.
	/// </summary>
	int shownum;
	/// <summary>
	/// Cumulative roll thresholds out of 100 for SelectAttack: with a bash chance of 20 and a cry
	/// chance of 15, per_bash is 20 and per_cry is 35, so rolls 0-19 bash, 20-34 use the skill and
	/// 35-99 give a normal attack.
	/// </summary>
	int per_bash;
	int per_cry;

	bool isDead;
	bool isGraveDead;
	/// <summary>
	/// Set from the _reserv flag of SetPositionNow; when true, ChangeDead skips spawning a grave.
	/// </summary>
	bool isRevival;
	/// <summary>
	/// Separate child sprite that shows the appear frames while the body sprite is hidden.
	/// </summary>
	tk2dSprite headsprite;
	/// <summary>
	/// Spawn point of the zero-power burst on frame 12 of SKILL0.
	/// </summary>
	Vector3 searchAttackPos;
	Bullet_Bomb bulletBomb;
	
	public override void OnceInit()
	{		
		base.OnceInit();

		callCheckEnemy = true;
		searchXvalue = 115f;
		airType = "short";

		tribeType=UnitTribe.SKELETON;
		attackLength="short";
		
		monNameStr="skeletonhead";
		// Swaps the shader on the materials of the shared collection, so the change reaches every
		// user of that collection, not only this instance.
		for(int i=0;i<DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length;i++) DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader=Shader.Find("tk2d/BlendVertexColor");
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];

		knockNextState=MonState.WALK;
		attackCheckFrame=10;		
		
		walknum = 15;
		hitnum = 9;
		attacknum = 24;
		idlenum = 29;
		breathnum = 22;
		shownum = 22;
		
		spriteWidth=59;
		spriteHeight=108;
		// The "headsprite" child must exist under moveRoot for this lookup to succeed.
		headsprite = moveRoot.transform.Find("headsprite").GetComponent<tk2dSprite>();
		per_bash = (int)DataBase.Instance.monHaveList[monNameStr+"_bash"];
		// Added to per_bash so the cry band starts where the bash band ends; both values come from
		// monHaveList and are truncated to int.
		per_cry = per_bash + (int)DataBase.Instance.monHaveList[monNameStr+"_deadcry"];
		width=150;
		height=151;

		deadPos=new Vector3(-8, 54, 0);

		// Stays inactive until a spawn call positions and enables it.
		gameObject.SetActive(false);		
	}
	public override void Init()
	{
		base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;		
		isRevival = false;

		nextAttack=-1;
		nextAttackComplete=false;

		// Both sprites start hidden; SetPositionNow shows the head for an appear, and SetPosition
		// shows the body directly.
		thisSprite.gameObject.SetActive(false);
		headsprite.gameObject.SetActive(false);
		headsprite.SetSprite("skeletonappear_0");
		AudioManager.Instance.Play(45, false);
	}
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			// One frame per loopTime; frames are named stateStr_num, and num runs 0..maxnum before
			// the state ends.
			yield return new WaitForSeconds(loopTime);
			num ++;

			if(state==MonState.AIRBORNE)
			{
				// Airborne holds on frame 5 while airboneState is 0 and on the last hit frame
				// while it is 1, so the pose stays still until AirboneMove moves the unit on.
				if(num>=5&&airboneState==0)
				{
					num = 5;
				}
				if(num>=hitnum&&airboneState==1)
				{
					num=hitnum;
				}
			}
			// Knockback and the disabling states freeze on frame 5 until something else changes
			// the state.
			if(state==MonState.KNOCKBACK&&num>5)
			{
				num=5;
			}
			if(state==MonState.STUN&&num>5)
			{
				num=5;
			}
			if(state == MonState.ICICLE && num > 5)
			{
				num = 5;
			}
			if(state == MonState.WATERBALL && num > 5)
			{
				num = 5;
			}
			// Wake holds at frame 5 while moveRoot is still displaced and resumes only once it is
			// back at zero.
			if(state==MonState.WAKE&&num>5&&moveRootTrans.localPosition!=Vector3.zero)
			{
				num=5;
			}
			// Damage lands on the attack check frame; a bash adds the bash skill value, then the
			// cycle flags reset so Update can pick a new attack.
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
				// Frame 12 spawns a zero-power burst 200 units left and 50 up as the visible part
				// of the skill.
				if(num==12)
				{
					AttackBuffCheck();

					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");					
					if(bulletNum!=-1)
					{
						searchAttackPos=trans.localPosition+new Vector3(-200,50,0);
						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
						bulletBomb.Init(elemental, attackType, this, searchAttackPos,searchAttackPos,GameManager.Instance.GetAtlas("char"),"fra_effect_", 10, 0.05f, true, false, false);
						bulletBomb.SetTargetInfo(bulletNum,"Monster","NotMonster",true, 0, "" , 0, 0);
						bulletBomb.SetColNumber(3);
						bulletBomb.SetTurn("",180f);
						bulletBomb.SetScale(0.7f);
						bulletBomb.SetCollider(Vector3.zero,Vector3.zero);
						bulletBomb.SetEgnoreGate();
					}
				}
				else if(num==15)
				{
					// Frame 15 spawns the damaging part: an invisible bullet with the deadcry
					// power that stuns its targets for deadcry_time, using an explicit collider
					// box instead of the sprite bounds.
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");					
					if(bulletNum!=-1)
					{						
						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);						
						bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero,GameManager.Instance.GetAtlas("gameobject"),"alpha", 2, 0, true, false, false);
						bulletBomb.SetTargetInfo(bulletNum,"Monster","NotMonsterShadow",true, GetFinalPower(DataBase.Instance.monSkillData["deadcry_power"]) , "Stun" , 0, DataBase.Instance.monSkillData["deadcry_time"]);
						bulletBomb.SetOpenCollider();
						bulletBomb.SetCollider(new Vector3(-110,0,0),new Vector3(220,70,1));
						bulletBomb.SetEgnoreGate();
					}
				}
				
				// Cleared on every tick of SKILL0, so the following BREATH rolls a fresh attack.
				nextAttack=-1;
				nextAttackComplete=false;
			}
			// At the end of a state's frames, num wraps to 0 and the unit moves to nextState; HIT
			// is the exception and goes to WALK with no enemy and to BREATH otherwise.
			if(num>maxnum)
			{
				num = 0;
				SetAttackPossibleInit();

				// The appear animation ends here, so the head is hidden and the body takes over.
				if(state==MonState.SHOW)
				{
					headsprite.gameObject.SetActive(false);
					thisSprite.gameObject.SetActive(true);
				}

				if(state==MonState.HIT)
				{					
					if(enemy==null)
					{						
						ChangeState(MonState.WALK);	
					}
					else
					{						
						ChangeState(MonState.BREATH);
					}					
				}
				else ChangeState(nextState);
			}
			// SHOW frames live on headsprite; all other states draw on the body sprite.
			if(state == MonState.SHOW)
			{
				headsprite.SetSprite(stateStr+"_"+num);
			}
			else
			{
				thisSprite.SetSprite(stateStr+"_"+num);
			}
			// bashSprite mirrors the body frames while the bash overlay is alive.
			if(bashSpriteLife) bashSprite.SetSprite(stateStr+"_"+num);
		}
	}

	public override bool ChangeIdle0()
	{
		ChangeStateInit();		
		stateStr="idle";	
		maxnum = idlenum;		
		isSkillHit = false;
		egnore_statebad=false;
		nextState = MonState.WALK;
		
		return true;
	}

	public override bool ChangeShow()
	{
		ChangeStateInit();		
		// The appear state ignores bad-state effects and airborne; after it the unit idles once
		// and then walks.
		stateStr="skeletonappear";	
		isSkillHit = false;
		egnore_statebad = true;
		tempEgnoreAirborn = true;
		maxnum = shownum;		
		nextState = MonState.IDLE0;
		return true;
	}
	public override bool ChangeWalk()
	{
		ChangeStateInit();		
		stateStr="walk";
		maxnum = walknum;
		egnore_statebad=false;
		nextState = MonState.WALK;		
		nextAttack=-1;
		nextAttackComplete=false;
		return true;
	}
	public override bool ChangeKnockBack()
	{
		// While already in AIRBORNE, WAKE, KNOCKBACK, WATERBALL, STUN or ICICLE, the unit refuses
		// this change, and the false return tells the caller nothing happened.
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		base.ChangeKnockBack();
		stateStr="hit";
		maxnum = hitnum;	
		// After the hit pose, WAKE plays the recovery.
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
		// The body sprite and collider go off at once, so the corpse neither draws nor takes hits.
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled=false;
		
		// A grave is spawned only for a first-life death; units spawned as revivals leave none.
		if(!isRevival) MonsterManager.Instance.CreateMonster("monster_grave",trans.localPosition,row,true,30);
		GameManager.Instance.AddSupportHunt("skeletonhead",1);
		return true;
	}
	public override bool ChangeAttack()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		// A bash choice from SelectAttack turns this swing into a bash and enlarges the bash
		// overlay.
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
		// The skill reuses the idle frames; its effects come from frames 12 and 15 in
		// AnimationLoop.
		stateStr = "idle";
		maxnum = idlenum;
		if(nextAttack==2)
		{		
			bash=true;
			BashScaleUp();			
		}		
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
		StartCoroutine("AirboneMove");
		return true;
	}
	public override bool ChangeStun()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}
	public override bool ChangeIcicle()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}
	public override bool ChangeWaterBall()
	{
		if(state==MonState.AIRBORNE||state==MonState.WAKE||state==MonState.KNOCKBACK||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE) return false;
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}
	public override bool ChangeWake()
	{
		// Guards against restarting a wake that is already running.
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
				
				// A nextAttack of -1 means nothing is chosen yet. A player greeting forces a
				// normal attack, a missing enemy lets the breath cycle end in WALK, and otherwise
				// SelectAttack rolls.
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
						if(enemy==null&&helloPlayer==false) nextState=BaseUnit.MonState.WALK;
					}
				}
				else if(nextAttack==1)
				{
					// Bash and skill wait until the SetSkillPing warning has finished.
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
			pos = trans.localPosition;
			// Walks left at a speed scaled by the game time scale: a speed of 60, a 0.02 s frame
			// and a scale of 1 move it 1.2 units.
			pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			// Outside the infinity stage it stops at x = -350.
			if(DataBase.Instance.selectstage!="infinity"&&pos.x<-350f) pos.x=-350f;
			trans.localPosition = pos;
			break;
		}
	}
	public override void SetPositionNow(Vector3 _pos,int _row,bool _reserv)
	{
		// A revival spawn stores the flag for ChangeDead and starts from the first appear frame on
		// the head sprite, drawn at the body's sorting order.
		isRevival = _reserv;
		row = _row;
		SetTrack(row);
		pos = _pos;
		trans.localPosition = _pos;
		SetSpriteDepth(false);

		thisSprite.gameObject.SetActive(false);
		headsprite.gameObject.SetActive(true);
		headsprite.SortingOrder = thisSprite.SortingOrder;
		headsprite.SetSprite("skeletonappear_0");

		// The current state's frames end into SHOW.
		nextState = MonState.SHOW;
		egnore_statebad = true;
		isSkillHit = false;
		
		SetTrackScale(pos);
	}
	public override void SetPosition(int _row,int _col)
	{
		pos = GetSetPos(_row,_col);
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		thisSprite.gameObject.SetActive(true);
		headsprite.gameObject.SetActive(false);
		SetSpriteDepth(false);

		if(state!=MonState.AIRBORNE)SetTrackScale(pos);
	}
	void SelectAttack()
	{				
		// Rolls only once per cycle; a repeat call while a choice is pending just returns to
		// BREATH.
		if(!nextAttackComplete)
		{		
			rand=UnityEngine.Random.Range(0,100);
			// A NOSKILL buff turns bash and cry rolls into normal attacks.
			if(rand<per_bash&&!IsBuff(UnitBuffType.NOSKILL)) { nextAttack=1; }
			else if(rand<per_cry&&!IsBuff(UnitBuffType.NOSKILL)) { nextAttack=2; }
			else { nextAttack=0; }
			
			nextAttackComplete=true;

			switch(nextAttack)
			{
			case 0:
				if(attackPossible) ChangeState(BaseUnit.MonState.ATTACK);					
				else ChangeState(BaseUnit.MonState.BREATH);					
				break;
			case 1:
			case 2:
				// Special attacks first run SetSkillPing and return to BREATH, where Update starts
				// them once bashping clears.
				SetSkillPing(3,BaseUnit.MonState.BREATH);
				break;
			}
		}		
		else ChangeState(BaseUnit.MonState.BREATH);
		
		// The greeting is consumed, so the next BREATH rolls normally.
		helloPlayer=false;
	}
	protected override void CheckAttack()
	{		
		// The base attack check routes into the roll here.
		SelectAttack();
	}
}
