/*
 * Drives one small mummy monster. AnimationLoop steps the frame counter num up to maxnum and
 * applies attacks on a set frame. The Change* methods choose the animation (stateStr, maxnum) and
 * the follow-up nextState, and Update acts on the current state each frame. In BREATH,
 * SelectAttack rolls between a plain attack (nextAttack 0) and the blitz skill (nextAttack 1), and
 * that choice is kept until an attack fires or the monster walks again. A hit can set evade, after
 * which WALK runs SetEvade to tween the monster three rows over, and FinishEvade clears the flags
 * when the tween ends.
 */
using System.Collections;
using UnityEngine;

public class Monster_MummySmall : BaseMonster
{
	private float hitMove;
	
	/// <summary>
	/// Row the monster is on or jumping to. SetPosition and SetPositionNow reset it to the placed
	/// row, and SetEvade shifts it by three, where it stays after the jump.
	/// </summary>
	private int targetRow;
	/// <summary>
	/// Fetched only in OnceInit. SetPosition replays it with equal start and end points, and
	/// SetEvade uses it for the row jump with FinishEvade as the finish callback.
	/// </summary>
	private TweenPosition tweenPos;
	
	/// <summary>
	/// Set by Hit on a successful roll. While it is true, WALK runs the row jump instead of moving
	/// forward, a finished HIT follows nextState, and BREATH drops back to WALK unless helloPlayer
	/// is set.
	/// </summary>
	private bool evade;
	private int attack0num;
	private int attack1num;
	
	/// <summary>
	/// True while a row-jump tween is running, so SetEvade starts it only once. The knockback,
	/// airborne, stun, icicle, water ball, wake and dead transitions clear it, so a later WALK with
	/// evade still set starts a new tween from the current position.
	/// </summary>
	private bool evadeJumping;
	/// <summary>
	/// Stops the target row from being shifted twice for one evade. Hit clears it each time a new
	/// evade is rolled.
	/// </summary>
	private bool evadeRowSet;
	
	/// <summary>
	/// Sets the fixed per-type data: the frame count of each animation, sizes, search range and
	/// tribe. Every material of the shared monster_mummysmall collection is switched to the
	/// tk2d/BlendVertexColor shader before that collection is assigned to both sprites, and the
	/// GameObject is left inactive.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();
		callCheckEnemy = true;
		searchXvalue = 105;
		airType = "short";
		tribeType = UnitTribe.MUMMY;
		
		attackLength = "short";
		
		monNameStr = "mummysmall";
		
		for(int i=0 ; i<DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length ; i++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		
		knockNextState = MonState.WALK;
		// Frame on which AnimationLoop applies damage within the 0 to 14 attack frames.
		attackCheckFrame = 8;
		
		walknum = 13;
		hitnum = 7;
		attacknum = 14;
		idlenum = 10;
		breathnum = 14;
		spriteWidth = 74;
		spriteHeight = 121;
		
		tweenPos = GetComponent<TweenPosition>();
		width = 156;
		height = 151;
		deadPos = new Vector3(-3f,56f,0);
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Per-spawn reset: clears the evade flags and any stored attack choice, then plays the spawn
	/// voice.
	/// </summary>
	public override void Init()
	{
		base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;
		evade = false;
		evadeJumping = false;
		
		nextAttack = -1;
		nextAttackComplete = false;
		
		AudioManager.Instance.Play(36 ,false, "voice", 3);
	}
	
	/// <summary>
	/// Advances one frame every loopTime seconds. Disabling states hold on frame 5: airborne holds
	/// at 5 or at hitnum depending on airboneState, and WAKE holds at 5 while moveRootTrans is away
	/// from its origin. Past maxnum the counter wraps to 0 and the state moves on. For example, an
	/// attack with attacknum 14 shows frames 0 to 14, hits on frame 8, and on the next tick changes
	/// to nextState.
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
			
			// Plain attack frame: deals damage, then clears attackPossible and the stored choice
			// so the next BREATH rolls again.
			if(state == MonState.ATTACK && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(37 ,false, "voice", 3);
				
				Attack();
				
				rand = Random.Range(0,100);
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			// The blitz reuses the attack frames but deals the blitz_power damage and stuns the
			// current enemy for blitz_time when there is one.
			if(state == MonState.SKILL0 && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(37 ,false, "voice", 3);
				
				Attack(DataBase.Instance.monSkillData["blitz_power"]);
				
				if(enemyScript != null)
				{
					enemyScript.StunSet(DataBase.Instance.monSkillData["blitz_time"], true, false);
				}
				
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			if(num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				// A finished HIT normally goes to WALK with no enemy or to BREATH with one. While
				// evading it follows nextState, which ChangeHit sets to BREATH, and BREATH can
				// then send it on to WALK where the jump runs.
				if(state == MonState.HIT && !evade)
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
			// Frame names take the form stateStr_num, for example attack_8. The bash sprite
			// mirrors the same frame while bashSpriteLife is set.
			thisSprite.SetSprite(stateStr + "_" + num);
			if(bashSpriteLife)
			{
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}
	/// <summary>
	/// Called by name from tweenPos when the jump ends. Clearing callWhenFinished keeps later
	/// tweens from calling it again, and the track and depth are then refreshed for the new row.
	/// </summary>
	private void FinishEvade()
	{
		evade = false;
		evadeJumping = false;
		tweenPos.callWhenFinished = string.Empty;
		SetTrack();
		SetSpriteDepth();
	}
	#region state Function.
	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.WALK;		
		return true;
	}
	/// <summary>
	/// Entering WALK drops any stored attack choice, so the next BREATH rolls afresh.
	/// </summary>
	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;
		nextAttack = -1;
		nextAttackComplete = false;

		SetTrack();
		SetSpriteDepth();
		return true;
	}
	/// <summary>
	/// Airborne, wake, knockback, water ball, stun and icicle refuse this change while active by
	/// returning false. Knockback ends in WAKE and clears evadeJumping.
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
		
		evadeJumping = false;
		return true;
	}
	public override void HitSound()
	{
		AudioManager.Instance.Play(38 ,false, "voice", 3);
	}
	/// <summary>
	/// Shares the disabling-state guard. A plain hit leaves evadeJumping as it is and ends in
	/// BREATH.
	/// </summary>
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
	/// Hides the main sprite, disables the body collider and reports mummysmall with a count of 1
	/// to GameManager.AddSupportHunt.
	/// </summary>
	public override bool ChangeDead()
	{
		ChangeStateInit();
		base.ChangeDead();
		
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		evadeJumping = false;
		GameManager.Instance.AddSupportHunt("mummysmall", 1);
		return true;
	}
	public override bool ChangeAttack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		nextState = MonState.BREATH;

		return true;
	}
	/// <summary>
	/// The skill has no disabling-state guard. It plays the attack frames, clears isSkillHit and
	/// calls BashScaleUp, and returns to WALK rather than BREATH.
	/// </summary>
	public override bool ChangeSkill0()
	{
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		isSkillHit = false;
		BashScaleUp();
		nextState = MonState.WALK;
		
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
	/// Starts the AirboneMove coroutine by name. Meanwhile AnimationLoop holds frames according to
	/// airboneState.
	/// </summary>
	public override bool ChangeAirborne()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE  || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
		evadeJumping = false;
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
		evadeJumping = false;
		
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
		evadeJumping = false;
		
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
		evadeJumping = false;
		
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

		evadeJumping = false;
		return true;
	}
	
	#endregion state Function.
	#region update.
	/// <summary>
	/// Runs after BaseUpdate. Only BREATH and WALK act here.
	/// </summary>
	void Update()
	{
		BaseUpdate();
		
		switch(state)
		{
			case MonState.JUMP:
				
				break;
			case MonState.BREATH:
				// An evading monster waiting in BREATH returns to WALK so the jump can run. If
				// helloPlayer is set, the evade is dropped instead.
				if(evade)
				{
					if(helloPlayer)
					{
						evade = false;
					}
					else
					{
						ChangeState(MonState.WALK);
					}
				}
				else if(nextAttack == -1)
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
				}
				else if(nextAttack == 1)
				{
					if(!bashping)
					{
						ChangeState(MonState.SKILL0);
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
				// While evading, the monster does not move forward. It starts the jump once and
				// updates track and depth every frame as y changes.
				if(evade)
				{
					if(!evadeJumping)
						SetEvade();
					SetTrack();
					SetSpriteDepth(true);
					return;
				}
				if(enemy || helloPlayer)
				{
					ChangeState(MonState.BREATH);
					return;
				}
				pos = trans.localPosition;
				// Moves left by speed times gameTimeScale units per second. For example, speed 60
				// at scale 1 over 0.5 s moves 30 units. Outside the infinity stage, x stops at
				// -350.
				pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
				if(DataBase.Instance.selectstage != "infinity" && pos.x < -350)
					pos.x = -350;
				trans.localPosition = pos;
				
				SetTrack();
				break;
		}
	}
	#endregion update.
	#region function
	/// <summary>
	/// Places the monster directly. Column 0 sits at x 640 and each column is 55 units further
	/// left, so column 4 gives 420. The y value is the track height from monTrackY.
	/// </summary>
	public override void SetPositionNow(int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = 640-_col*55;
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		SetTrack(row);
		targetRow = _row;
		trans.localPosition = pos;
		SetSpriteDepth();
		SetTrackScale(pos);
	}
	/// <summary>
	/// Places the monster at GetSetPos and replays the tween with from and to both set to this
	/// point, so the tween holds it there. Track scale is skipped while airborne.
	/// </summary>
	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		SetTrack(row);
		targetRow = _row;
		trans.localPosition = pos;
		SetSpriteDepth();
		
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = tempf;
		tweenPos.PlayForward();
		if(state != MonState.AIRBORNE)
		{
			SetTrackScale(pos);
		}
	}
	/// <summary>
	/// Rolls 0 to 99 once per choice. A roll below the monHaveList mummysmall_blitz value, with no
	/// NOSKILL buff, picks the blitz (value 30, roll 12 gives the blitz); any other roll picks the
	/// plain attack. nextAttackComplete blocks a second roll until an attack fires or WALK clears
	/// it, and helloPlayer is cleared on every call.
	/// </summary>
	private void SelectAttack()
	{
		if(!nextAttackComplete)
		{
			rand = Random.Range(0, 100);
			if(rand < DataBase.Instance.monHaveList[monNameStr+"_blitz"] && !IsBuff(UnitBuffType.NOSKILL))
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
	/// <summary>
	/// Routes the base attack check to the same roll.
	/// </summary>
	protected override void CheckAttack()
	{
		SelectAttack();
	}
	/// <summary>
	/// Tweens straight up or down to the target row's y at the current x. The tween takes distance
	/// / speed seconds but at least 0.3: a 90-unit move at speed 100 takes 0.9 s, and a 20-unit
	/// move takes 0.3 s.
	/// </summary>
	private void SetEvade()
	{
		if(evadeJumping)
			return;
		isSkillHit = false;
		evadeJumping = true;
		// Lane groups are three rows apart. Track 0 can only move down and track 3 only up; the
		// middle tracks pick a direction at random. A jump cut short by another state goes on to
		// the row it picked.
		if(!evadeRowSet)
		{
			evadeRowSet = true;
			if(track == 0)
				targetRow += 3;
			else if(track == 3)
				targetRow -= 3;
			else
			{
				if(Random.Range(0, 2) == 0)
					targetRow -= 3;
				else
					targetRow += 3;
			}
		}
			
		pos = trans.localPosition;
		tempf = Vector3.Distance(trans.localPosition, new Vector3(pos.x, GameManager.Instance.monTrackY[targetRow],0));
		tempf = tempf / speed;
		if(tempf < 0.3f)
		{
			tempf = 0.3f;
		}
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = new Vector3(pos.x, GameManager.Instance.monTrackY[targetRow],0);
		tweenPos.duration = tempf;
		// FinishEvade is invoked by name on this object when the tween ends.
		tweenPos.eventReceiver = gameObject;
		tweenPos.callWhenFinished = "FinishEvade";
		tweenPos.PlayForward();
	}
	
	#endregion function	
	/// <summary>
	/// Before damage is applied, rolls for an evade. The roll happens only outside the infinity
	/// stage, when not already evading, not in JUMP or a disabling state, and without a NOSKILL
	/// buff. A roll below mummysmall_trackevade sets evade and clears both jump flags, so the next
	/// WALK picks a fresh row. Damage always goes through base.Hit afterwards.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		if( !evade && DataBase.Instance.selectstage != "infinity" && state != MonState.JUMP && state != MonState.AIRBORNE && state != MonState.WAKE && state != MonState.KNOCKBACK && state != MonState.WATERBALL && state != MonState.STUN && state != MonState.ICICLE)
		{
			rand=Random.Range(0, 100);
			if(rand < DataBase.Instance.monHaveList[monNameStr+"_trackevade"] && !IsBuff(UnitBuffType.NOSKILL))
			{
				evade = true;
				evadeJumping = false;
				evadeRowSet = false;
			}
		}
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker , _tempReduce, _egnoredef, _egnoremdef, _isBansa);
		
	}
}
