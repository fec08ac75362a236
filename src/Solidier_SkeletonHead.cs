/*
 * A summoned skeleton unit whose stats are taken from the player's current reapermagic level and
 * scaled by the RP_MARIONETTE rune value. It first plays an appear animation on a separate head
 * sprite, then swaps to the body sprite. The AnimationLoop coroutine advances the shared frame
 * counter num, holds it in place during crowd-control states, fires the attack on a fixed frame,
 * and moves to nextState once num passes maxnum. The Change overrides set stateStr, maxnum and
 * nextState for each state. Update decides each frame between walking, breathing and attacking,
 * using the enemy, player, AI and gate flags and any queued nextAttack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Solidier_SkeletonHead : BaseSolidier
{
	private float hitMove = 0f;
	/// <summary>
	/// Frame count of the appear animation, used as maxnum by ChangeShow.
	/// </summary>
	private int shownum;
	/// <summary>
	/// Separate sprite under moveRoot, drawn only while the unit is in the SHOW state.
	/// </summary>
	private tk2dSprite headsprite;
	/// <summary>
	/// Scratch value holding whichever reapermagic stat Init is about to scale; it is reused for
	/// hp, power and range.
	/// </summary>
	private float parentstat;
	private Bullet_Bomb bulletBomb;

	/// <summary>
	/// One-time setup: points both sprites at the shared monster collection, records frame counts
	/// and sizes, then deactivates the object until it is spawned.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();
		
		callCheckEnemy = true;
		searchXvalue = 100f;
		airType = "short";
		
		tribeType = UnitTribe.SKELETON;

		attackLength = "short";

		monNameStr = "skeletonhead";
		
		Shader shaderVertex = Shader.Find("tk2d/BlendVertexColor");
		
		// The shader is set on the materials of the shared collection entry, so every sprite using
		// that collection is affected.
		for (int i = 0 ; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length ; i++)
		{
				DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = shaderVertex;
		}


		thisSprite.Collection		= DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection		= DataBase.Instance.gameCollect["monster_" + monNameStr];
		
		knockNextState = MonState.WALK;

		// AnimationLoop shows frames up to and including each count before rolling over, e.g.
		// walknum 15 gives walk_1 through walk_15, then walk_0.
		attackCheckFrame = 10;
		walknum			= 15;
		hitnum			= 9;
		attacknum		= 24;
		idlenum			= 29;
		breathnum		= 22;
		
		shownum			= 22;

		spriteWidth		= 59;
		spriteHeight	= 108;

		headsprite = moveRoot.transform.Find("headsprite").GetComponent<tk2dSprite>();

		width = 150;
		height = 151;
		
		deadPos = new Vector3(-8f, 54f, 0f);



		gameObject.SetActive(false);
		
	}


	/// <summary>
	/// Per-spawn reset. Hp, power and range are reapermagic stats multiplied by the rune value;
	/// speed and attack speed are copied unscaled.
	/// </summary>
	public override void Init()
	{
		
		base.Init();
		
		initloopTime = 0.05f;
		initSkillHit = false;
		nextAttack = -1;
		nextAttackComplete = false;

		// Both sprites stay hidden until SetPosition or SetPositionNow shows the head sprite.
		thisSprite.gameObject.SetActive(false);
		headsprite.gameObject.SetActive(false);
		headsprite.SetSprite("skeletonappear_0");

		
		AudioManager.Instance.Play(45, false, "voice", 3, -1, false, 0f);

		parentstat = DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].hp;
		// For example, a reapermagic hp of 200 with a rune value of 0.5 gives inithp 100.
		inithp				= parentstat* DataBase.Instance.runeInfoList["RP_MARIONETTE"].attrivalue[0];
		maxhp				= inithp;
		hp					= maxhp;
		hpguage.ClipRect = new Rect(0f, 0f, 1f, 1f);

		initspeed			= DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].movespeed;
		beforespeed			= initspeed;
		speed				= beforespeed;

		parentstat = DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].power;
		initpower			= parentstat * DataBase.Instance.runeInfoList["RP_MARIONETTE"].attrivalue[0];
		beforepower			= initpower;
		power				= beforepower;

		def = 0;
		mdef = 0;
		
		attackTerm				= DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].attackspeed;
		beforeAttackTerm		= attackTerm;

		initAttackTerm			= attackTerm;

		parentstat = DataBase.Instance.solidierStatList["reapermagic_" + SaveLoadManager.Instance.GetSolidierLevel("reapermagic")].range;
		// The int cast truncates, e.g. 151 × 0.5 = 75.5 becomes 75.
		attackrange				= (int)(parentstat * DataBase.Instance.runeInfoList["RP_MARIONETTE"].attrivalue[0]);
		beforeAttackRange		= attackrange;

		initAttackRange			= attackrange;
		
		attackType				= "p";
		elemental				= typeElemental.NONE;
		
		hpguage.SetSprite("hp_gray");
	}
	
	/// <summary>
	/// Advances one frame every loopTime seconds and drives state rollover.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			
			num ++;

			if (state == MonState.AIRBORNE)
			{
				// While airborne, phase 0 holds frame 5 and phase 1 holds the last hit frame.
				if (num >= 5 && airboneState == 0)
					num = 5;
				if (num >= hitnum && airboneState == 1)
					num = hitnum;
			}
			// These states use maxnum = hitnum (9), and num never goes above 5 here, so the
			// rollover below never fires for them.
			if (state == MonState.KNOCKBACK && num > 5) {
				num = 5;
			}
			if (state == MonState.STUN && num > 5) {
				num = 5;
			}
			if (state == MonState.ICICLE && num > 5) {
				num = 5;
			}
			if (state == MonState.WATERBALL && num > 5) {
				num = 5;
			}
			// WAKE holds frame 5 until moveRoot has returned to its local origin.
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
			{
				num = 5;
			}

			// One hit per attack cycle, on frame 10 of 24. Clearing nextAttack returns Update's
			// BREATH branch to normal targeting.
			if(state == MonState.ATTACK && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(46, false, "voice", 3, -1, false, 0f);
				Attack(0f);
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
				
			}

			// Rollover: num goes back to 0 and the unit moves on to its next state.
			if(num > maxnum)
			{
				num = 0;

				SetAttackPossibleInit();

				// The end of the appear animation swaps the head sprite for the body sprite.
				if(state == MonState.SHOW)
				{
					headsprite.gameObject.SetActive(false);
					thisSprite.gameObject.SetActive(true);
				}

				// HIT ignores nextState: it goes to WALK when there is no enemy and to BREATH
				// otherwise.
				if(state == MonState.HIT)
				{
					if(enemy == null)
						ChangeState(MonState.WALK);
					else
						ChangeState(MonState.BREATH);
				}
				else
				{
					ChangeState(nextState);
				}
				
			}


			// During SHOW, frames such as skeletonappear_3 are drawn on headsprite rather than
			// thisSprite.
			if (state == MonState.SHOW)
				headsprite.SetSprite(stateStr + "_" + num);
			else
				thisSprite.SetSprite(stateStr + "_" + num);
		}
	}
	
	/// <summary>
	/// Idle leads to walking and clears the egnore_statebad flag that was set while appearing.
	/// </summary>
	public override bool ChangeIdle0()
	{


		ChangeStateInit();
		
		stateStr = "idle";
		maxnum = idlenum;

		isSkillHit = false;

		egnore_statebad = false;
		
		nextState = MonState.WALK;
		
		return true;
	}




	/// <summary>
	/// Plays the appear frames, then IDLE0. Both ignore flags are set for the duration.
	/// </summary>
	public override bool ChangeShow()
	{

		ChangeStateInit();

		stateStr = "skeletonappear";

		isSkillHit = false;

		egnore_statebad = true;
		tempEgnoreAirborn = true;
		maxnum = shownum;
		nextState = MonState.IDLE0;



		
		return true;
	}

	
	/// <summary>
	/// Walk loops on itself and drops any queued attack.
	/// </summary>
	public override bool ChangeWalk()
	{
		

		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;

		egnore_statebad = false;
		
		nextState = MonState.WALK;
		
		nextAttack = -1;
		nextAttackComplete = false;
		
		return true;
	}

	public override bool ChangeKnockBack()
	{
		// The same six-state guard is used by every crowd-control and attack change: none of them
		// can replace another of these states or stack on it.
		if (state == MonState.AIRBORNE)						return false;
		if (state == MonState.WAKE)	return false;
		if (state == MonState.KNOCKBACK)	return false;
		if (state == MonState.WATERBALL)	return false;
		if (state == MonState.STUN)	return false;
		if (state == MonState.ICICLE)	return false;
		
		// ChangeStateInit runs before the base knockback, and stateStr and maxnum are set
		// afterwards so the hit frames are used.
		ChangeStateInit();

		base.ChangeKnockBack();

		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}
	public override void HitSound(){
		
		AudioManager.Instance.Play(47, false, "voice", 3, -1, false, 0f);
		
	}
	/// <summary>
	/// nextState is BREATH here, but AnimationLoop's HIT rollover picks WALK or BREATH itself.
	/// </summary>
	public override bool ChangeHit()
	{
		if (state == MonState.AIRBORNE)						return false;
		if (state == MonState.WAKE)	return false;
		if (state == MonState.KNOCKBACK)	return false;
		if (state == MonState.WATERBALL)	return false;
		if (state == MonState.STUN)	return false;
		if (state == MonState.ICICLE)	return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.BREATH;
		
		
		return true;
	}
	/// <summary>
	/// Hides the body and disables the collider so the corpse takes no further hits, then counts
	/// one skeletonhead toward the hunt tally.
	/// </summary>
	public override bool ChangeDead()
	{
		ChangeStateInit();

		base.ChangeDead();

		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;

		GameManager.Instance.AddSupportHunt("skeletonhead", 1);

		return true;
	}
	public override bool ChangeAttack()
	{
		if (state == MonState.AIRBORNE)						return false;
		if (state == MonState.WAKE)	return false;
		if (state == MonState.KNOCKBACK)	return false;
		if (state == MonState.WATERBALL)	return false;
		if (state == MonState.STUN)	return false;
		if (state == MonState.ICICLE)	return false;
		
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

	/// <summary>
	/// Starts the base AirboneMove coroutine by name. AnimationLoop holds its frames according to
	/// airboneState.
	/// </summary>
	public override bool ChangeAirborne()
	{
		if (state == MonState.AIRBORNE)						return false;
		if (state == MonState.WAKE)	return false;
		if (state == MonState.KNOCKBACK)	return false;
		if (state == MonState.WATERBALL)	return false;
		if (state == MonState.STUN)	return false;
		if (state == MonState.ICICLE)	return false;
		
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
		
		StartCoroutine("AirboneMove");
		
		
		return true;
	}

	/// <summary>
	/// Stun, icicle and water ball reuse the hit frames and name WAKE as their next state.
	/// </summary>
	public override bool ChangeStun()
	{
		if (state == MonState.AIRBORNE)						return false;
		if (state == MonState.WAKE)	return false;
		if (state == MonState.KNOCKBACK)	return false;
		if (state == MonState.WATERBALL)	return false;
		if (state == MonState.STUN)	return false;
		if (state == MonState.ICICLE)	return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeIcicle()
	{
		if (state == MonState.AIRBORNE)						return false;
		if (state == MonState.WAKE)	return false;
		if (state == MonState.KNOCKBACK)	return false;
		if (state == MonState.WATERBALL)	return false;
		if (state == MonState.STUN)	return false;
		if (state == MonState.ICICLE)	return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;		
	}

	public override bool ChangeWaterBall()
	{
		if (state == MonState.AIRBORNE)						return false;
		if (state == MonState.WAKE)	return false;
		if (state == MonState.KNOCKBACK)	return false;
		if (state == MonState.WATERBALL)	return false;
		if (state == MonState.STUN)	return false;
		if (state == MonState.ICICLE)	return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;		
	}

	/// <summary>
	/// Only re-entering WAKE is refused. The base method does the rest.
	/// </summary>
	public override bool ChangeWake()
	{
		if (state == MonState.WAKE)							return false;
		
		ChangeStateInit();

		base.ChangeWake();

		return true;
	}
	
	/// <summary>
	/// Per-frame behaviour; only WALK and BREATH have logic here.
	/// </summary>
	void Update () {
		
		BaseUpdate();
		
		switch(state)
		{
			case MonState.WALK:
				// Any target flag or queued attack stops the walk and puts the unit into BREATH.
				if ((nextAttack != -1) || enemy || helloPlayer || helloAi) {
					ChangeState(MonState.BREATH);
				}
				else if (helloGate) {
					
					// In aibattle and infinity stages the gate entry is read from aigatehp_enemy
					// or aigatehp_me depending on isAI. Once that entry reaches aigateMaxhp the
					// gate flag is dropped and walking continues. Other stages use gatelife
					// instead.
					if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
					{
						if (isAI)
						{
							if (GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate]) {
								
								helloGate = false;
							}
							else {
								ChangeState(MonState.BREATH);
							}
						}
						else
						{
							if (GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate]) {
								
								helloGate = false;
							}
							else {
								ChangeState(MonState.BREATH);
							}
						}
					}
					else
					{
						if (GameManager.Instance.gatelife[enemyGate] == false) {
							helloGate = false;
						}
						else {
							ChangeState(MonState.BREATH);
						}
					}
				}
				else
				{
					// AI units move toward negative x, player units toward positive x. For
					// example, speed 60, a deltaTime of 0.02 and a time scale of 1 move the unit
					// 1.2 units.
					pos = trans.localPosition;

					if (isAI)
						pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
					else
						pos.x += Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
					
					trans.localPosition = pos;

				}
					
			break;
			
			case MonState.BREATH:

				// With nothing queued and attackPossible set, player or AI targets come first,
				// then the gate, then enemy. With no target, nextState becomes WALK so the breath
				// cycle rolls over into walking.
				if (nextAttack == -1)
				{
					if(attackPossible)
					{
						if (helloAi || helloPlayer)
						{
							ChangeState(MonState.ATTACK);
						}
						else if (helloGate) {
							if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
							{
								if (isAI)
								{
									if (GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate]) {
										helloGate = false;
										ChangeState(MonState.WALK);
									}
									else {
										ChangeState(MonState.ATTACK);
									}
								}
								else
								{
									if (GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate]) {
										helloGate = false;
										ChangeState(MonState.WALK);
									}
									else {
										ChangeState(MonState.ATTACK);
									}
								}
							}
							else
							{
								if (GameManager.Instance.gatelife[enemyGate] == false) {
									helloGate = false;
									ChangeState(MonState.WALK);
								}
								else {
									ChangeState(MonState.ATTACK);
								}
							}
						}
						else if (enemy == null)
							nextState = MonState.WALK;
						else
							ChangeState(MonState.ATTACK);
					}
					else
					{
						// During cooldown the unit leaves BREATH early only when its gate target
						// is finished.
						if (helloGate) {
							if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
							{
								if (isAI)
								{
									if (GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate]) {
										helloGate = false;
										ChangeState(MonState.WALK);
									}
								}
								else
								{
									if (GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate]) {
										helloGate = false;
										ChangeState(MonState.WALK);
									}
								}
							}
							else
							{
								if (GameManager.Instance.gatelife[enemyGate] == false) {
									helloGate = false;
									ChangeState(MonState.WALK);
								}
							}
						}
						else if (enemy == null && !helloGate && !helloAi && !helloPlayer)
						{
							nextState = MonState.WALK;
						}
						
					}
				}
				else if (nextAttack == (int)SkillIndex.MARIONETTE)
				{
					// MARIONETTE goes to SKILL0 whether or not attackPossible is set.
					ChangeState(MonState.SKILL0);
				}
				else
				{
					// Queued attacks wait for attackPossible. BASH and unlisted skills also wait
					// until bashping is false.
					if(attackPossible)
					{
						if (nextAttack == (int)SkillIndex.ACTIVE_STUN)
						{
							ChangeState(MonState.ATTACK);
						}
						else if (nextAttack == (int)SkillIndex.BASH)
						{
							if (bashping == false) {
								ChangeState(MonState.SKILL0);
							}
						}
						else
						{
							if (bashping == false) {
								ChangeState(MonState.ATTACK);
							}
						}
					}
				}
			break;
		}
	}
	
	/// <summary>
	/// Places the unit at an exact position with only the head sprite visible at the first appear
	/// frame, and queues SHOW.
	/// </summary>
	public override void SetPositionNow(Vector3 _pos, int _row, bool _reserv)
	{
		row = _row;
		pos = _pos;
		
		trans.localPosition = _pos;

		SetSpriteDepth(-1);
		SetTrack();
		
		thisSprite.gameObject.SetActive(false);
		headsprite.gameObject.SetActive(true);

		// The head copies the body's sorting order so it draws at the same depth.
		headsprite.SortingOrder = thisSprite.SortingOrder;
		headsprite.SetSprite("skeletonappear_0");
		nextState = MonState.SHOW;
		egnore_statebad = true;

		isSkillHit = false;

		SetTrackScale(pos);
		
	}
	
	/// <summary>
	/// Grid placement. Player-side units are mirrored by a 180° Y rotation on both sprites, and
	/// track scaling is skipped while airborne.
	/// </summary>
	public override void SetPosition(int _row, int _col)
	{
		row = _row;
		pos = GetSetPos(_row, _col);
		
		if (!isAI) {
			thisSprite.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
			headsprite.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		}

		trans.localPosition = pos;

		thisSprite.gameObject.SetActive(true);

		headsprite.gameObject.SetActive(true);
		headsprite.SortingOrder = thisSprite.SortingOrder;
		headsprite.SetSprite("skeletonappear_0");
		SetTrack();

		SetSpriteDepth(-1);
		
		nextState = MonState.SHOW;
		egnore_statebad = true;

		isSkillHit = false;

		if (state != MonState.AIRBORNE)
			SetTrackScale(pos);
		
	}
	
	/// <summary>
	/// The first call queues ACTIVE_STUN. nextAttackComplete blocks requeueing until the attack
	/// frame or ChangeWalk clears it. This method also drops helloPlayer.
	/// </summary>
	void SelectAttack()
	{
		if (!nextAttackComplete) {
			nextAttack = (int)SkillIndex.ACTIVE_STUN;
			nextAttackComplete = true;
			
			if (attackPossible) {
				ChangeState(MonState.ATTACK);
				
			}
			else
			{
				ChangeState(MonState.BREATH);
			}
		}
		else {
			ChangeState(MonState.BREATH);
		}

		helloPlayer = false;
	}
	
	
	/// <summary>
	/// Same queueing as SelectAttack, but helloPlayer is left unchanged.
	/// </summary>
	protected override void CheckAttack()
	{
		if (!nextAttackComplete) {
			nextAttack = (int)SkillIndex.ACTIVE_STUN;
			nextAttackComplete = true;
			
			if (attackPossible) {
				ChangeState(MonState.ATTACK);
				
			}
			else
			{
				ChangeState(MonState.BREATH);
			}
		}
		else {
			ChangeState(MonState.BREATH);
		}
	}
}
