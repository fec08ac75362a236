/*
 * Runs a ranged goblin spellcaster unit that can fight on either the player side or the AI side,
 * with isAI flipping its facing, movement sign, target tags and searches. OnceInit prepares
 * sprites and frame counts once, and Init clamps rune modifiers and starts rune timers each time
 * the unit is placed. Update runs a per-frame state machine: BREATH decides whether to look for
 * targets or start a queued attack, IDLE1 works out searchAttackPos and calls SelectAttackType,
 * and WALK moves along x. The AnimationLoop coroutine advances frames and, on the check frame,
 * acts on the numeric code in nextAttack. CheckConfusion and CheckPotential are Invoke loops that
 * queue skill codes into the same nextAttack/nextAttackComplete pair that Update and AnimationLoop
 * read and reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class Solidier_GoblinMagic : BaseSolidier
{
	Vector3 dirPos;
	string skillType;
	/// <summary>
	/// Reset to false in Init and by FinishFocus, which also takes addRange back off attackrange.
	/// </summary>
	bool isFocus = false;
	int addRange;
	GameObject tempBuffUnit;
	/// <summary>
	/// True while the fire charmer channel (attack code 130) runs; AnimationLoop uses it to hold
	/// the attack animation on frames 7–8, and ChangeInit uses it to tear down the looping effect.
	/// </summary>
	bool isFireMagician = false;
	/// <summary>
	/// Damage ticks fired so far in the current fire charmer channel, compared against the rune's
	/// attrivalue[1] in FireMagician_Damage.
	/// </summary>
	int fireMagicianCount = 0;
	/// <summary>
	/// Looping visual bullet of the fire charmer channel, with damage 0; kept so ChangeInit and
	/// StopFireMagician can destroy it.
	/// </summary>
	Bullet_Bomb bunefireBomb; 
	/// <summary>
	/// Most recent damage bullet of the fire charmer channel; a new one is fetched from the pool on
	/// each tick.
	/// </summary>
	Bullet_Bomb bulletBomb;
	/// <summary>
	/// Set to 0 when IDLE1 finds no position to attack.
	/// </summary>
	public int actstate = -1;

	BaseUnit tempunit;
	/// <summary>
	/// Landing points of the five hellfire blasts, filled in by HellFire each time it runs.
	/// </summary>
	Vector3[] hellfirePos = new Vector3[5];
	Bullet_Meteo bulletMeteo; 
	/// <summary>
	/// Distance scratch values for SearchMatch; each is reset to 10000 there so that an unfound
	/// target never wins a comparison.
	/// </summary>
	float dirgatetemp = 0.0f;
	float dirchartemp = 0.0f;
	float direnemytemp = 0.0f;
	/// <summary>
	/// Same-track ally picked by SelectAttackType for the heal (124) or shield (123) rune;
	/// AnimationLoop applies the effect to it.
	/// </summary>
	BaseUnit healObj = null;
	BaseUnit healtemp = null;
	/// <summary>
	/// Unit found by CheckConfusion; case 128 in AnimationLoop applies CHAOS to it if it is still
	/// set.
	/// </summary>
	BaseUnit confusionUnit = null;

	// Use this for initialization
	public override void OnceInit()
	{
		// Sets up the fixed identity, sprite collection and animation frame counts once for this
		// unit type. The unit then stays inactive until it is placed.
		base.OnceInit();
		callCheckEnemy = false;
		airType = "short";
		tribeType = UnitTribe.GOBLIN;
		attackLength = "long";

		monNameStr = "goblinmagic";

		// Changes the shader on every material of the shared collection, so every sprite that uses
		// this collection is affected, not only this unit.
		for(int i=0; i<DataBase.Instance.gameCollect[("solidier_" + monNameStr)].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["solidier_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}

		thisSprite.Collection = DataBase.Instance.gameCollect[("solidier_" + monNameStr)];
		bashSprite.Collection = DataBase.Instance.gameCollect[("solidier_" + monNameStr)];
		
		knockNextState = MonState.WALK;
		
		// Frame of the attack animation on which AnimationLoop fires the queued attack.
		attackCheckFrame = 8;
		
		// Last frame index of each animation; the matching one is copied into maxnum by each
		// Change method, and AnimationLoop wraps to 0 after it.
		walknum = 15;
		hitnum = 9;
		attacknum = 32;
		idlenum = 25;
		breathnum = 29;

		spriteWidth = 115;
		spriteHeight = 128;
		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();

		deadPos = new Vector3(3, 63, 0);

		width = 174;
		height = 173;

		SetSolidierNum();
		// Left inactive after setup so the instance can wait until it is placed and Init runs.
		gameObject.SetActive(false);
	}

	public override void Init()
	{
		// Runs on each placement: it resets attack flags, recomputes rune stats and then clamps
		// them. Order matters, because the clamps must run after RuneStatCheck has filled the
		// values.
		base.Init();

		initloopTime = 0.05f;
		initSkillHit = false;

		nextAttack = -1;
		nextAttackComplete = false;
		isFireMagician = false;

		RuneStatCheck();
		
		// Each rune percentage is clamped to a symmetric range; for example runepower_per 0.75
		// becomes 0.6 and -0.8 becomes -0.6.
		if(runepower_per > 0.6f)
		{
			runepower_per = 0.6f;
		}
		if(runepower_per < -0.6f)
		{
			runepower_per = -0.6f;
		}
		if(rune_hp_per > 0.45f)
		{
			rune_hp_per = 0.45f;
		}
		if(rune_hp_per < -0.45f)
		{
			rune_hp_per = -0.45f;
		}
		if(rune_def_per > 0.5f)
		{
			rune_def_per = 0.5f;
		}
		if(rune_def_per < -0.5f)
		{
			rune_def_per= -0.5f;
		}
		if(rune_mdef_per > 0.5f)
		{
			rune_mdef_per = 0.5f;
		}
		if(rune_mdef_per < -0.5f)
		{
			rune_mdef_per = -0.5f;
		}
		if(rune_movespeed_per > 0.6f)
		{
			rune_movespeed_per = 0.6f;
		}
		if(rune_movespeed_per < -0.6f)
		{
			rune_movespeed_per = -0.6f;
		}
		if(rune_attackterm_per > 0.4f)
		{
			rune_attackterm_per = 0.4f;
		}
		if(rune_attackterm_per < -0.4f)
		{
			rune_attackterm_per = -0.4f;
		}
		if(rune_ppass_per > 0.5f)
		{
			rune_ppass_per = 0.5f;
		}
		if(rune_ppass_per < -0.5f)
		{
			rune_ppass_per = -0.5f;
		}
		if(rune_mpass_per > 0.5f)
		{
			rune_mpass_per = 0.5f;
		}
		if(rune_mpass_per < -0.5f)
		{
			rune_mpass_per = -0.5f;
		}
		if(elemental_damage_add_per > 0.7f)
		{
			elemental_damage_add_per = 0.7f;
		}
		if(elemental_damage_add_per < -0.7f)
		{
			elemental_damage_add_per = -0.7f;
		}
		if(elemental_damage_minus_per > 0.55f)
		{
			elemental_damage_minus_per = 0.55f;
		}
		if(elemental_damage_minus_per < -0.55f)
		{
			elemental_damage_minus_per = -0.55f;
		}
		if(rune_socket_doubleattack_per > 0.6f)
		{
			rune_socket_doubleattack_per = 0.6f;
		}
		if(rune_socket_doubleattack_per < -0.6f)
		{
			rune_socket_doubleattack_per = -0.6f;
		}
		if(rune_socket_doublecall_per > 0.2f)
		{
			rune_socket_doublecall_per = 0.2f;
		}
		if(rune_socket_doublecall_per < -0.2f)
		{
			rune_socket_doublecall_per = -0.2f;
		}
		if(rune_socket_bansa_per > 0.25f)
		{
			rune_socket_bansa_per = 0.25f;
		}
		if(rune_socket_bansa_per < -0.25f)
		{
			rune_socket_bansa_per = -0.25f;
		}
		if(rune_socket_blood_per > 0.6f)
		{
			rune_socket_blood_per = 0.6f;
		}
		if(rune_socket_blood_per < -0.6f)
		{
			rune_socket_blood_per = -0.6f;
		}
		if(rune_socket_heal_per > 0.1f)
		{
			rune_socket_heal_per = 0.1f;
		}
		if(rune_socket_heal_per < -0.1f)
		{
			rune_socket_heal_per = -0.1f;
		}
		// Heal ticks run every 3 seconds, starting 3 seconds after Init, and only when the clamped
		// heal percentage is positive.
		if(rune_socket_heal_per > 0)
		{
			InvokeRepeating("RuneSocketHeal", 3, 3);
		}

		// Floors for base stats. The current value (hp, power, speed, attackTerm) is overwritten
		// only when its floor applies, so normal values are left as RuneStatCheck and the base set
		// them.
		if(maxhp < 1)
		{
			maxhp = 1;
			hp = maxhp;
		}
		if(beforepower < 1)
		{
			beforepower = 1;
			power = beforepower;
		}
		if(beforespeed < 10)
		{
			beforespeed = 10;
			speed = 10;
		}
		if(beforeAttackTerm < 0.5f)
		{
			beforeAttackTerm = 0.5f;
			attackTerm = 0.5f;
		}

		isFocus = false;
		helloGate = false;
		
		
		// With the fire charmer rune, attack range comes straight from the rune's attrivalue[3],
		// and the rune and buff range modifiers are zeroed so nothing scales it.
		if(IsEquipRune(RUNELIST.GM_FIRECHARMER.ToString()))
		{
			initAttackRange = (int)DataBase.Instance.runeInfoList[RUNELIST.GM_FIRECHARMER.ToString()].attrivalue[3];
			beforeAttackRange = initAttackRange;
			attackrange = initAttackRange;
			rune_attackrange_per = 0;
			buff_scope_ab = 0;
			buff_scope_per = 0;
		}
		if(IsEquipRune(RUNELIST.GM_CONFUSION.ToString()))
		{
			// The first confusion check runs one cooltime after placement; CheckConfusion then
			// reschedules itself.
			Invoke("CheckConfusion", (float)DataBase.Instance.runeInfoList[RUNELIST.GM_CONFUSION.ToString()].cooltime);
		}
		if(IsEquipRune(RUNELIST.GM_POTENTIALUP.ToString()))
		{
			Invoke("CheckPotential", (float)DataBase.Instance.runeInfoList[RUNELIST.GM_POTENTIALUP.ToString()].cooltime);
		}
	}

	/// <summary>
	/// Places the unit directly beside a gate instead of at a grid cell. The AI scans gates 0→2 for
	/// the first with aigateLife 2 and stands 27.5 to its left; the player scans 2→0 for the first
	/// with aigateLife 1 and stands 27.5 to its right. If no gate matches, pos.x keeps its previous
	/// value.
	/// </summary>
	public override void SetPositionNow(int _row, int _col)
	{
		if(isAI)
		{
			for(int i=0; i<=2; i++)
			{
				if(GameManager.Instance.aigateLife[i] == 2)
				{
					pos.x = GameManager.Instance.aigateObj[i].transform.localPosition.x - 27.5f;
					break;
				}
			}
		}
		else
		{
			for(int i=2; i>=0; i--)
			{
				if(GameManager.Instance.aigateLife[i] == 1)
				{
					pos.x = GameManager.Instance.aigateObj[i].transform.localPosition.x + 27.5f;
					break;
				}
			}
		}
		
		if(isAI)
		{
			// A 180° turn about y makes AI units face left.
			trans.localEulerAngles = Vector3.up * 180.0f;
		}
		
		row = _row;
		trans.localPosition = pos;
		SetTrack();
		SetSpriteDepth(-1);
		SetTrackScale(pos);
	}

	/// <summary>
	/// Places the unit at its grid cell. row is stored in the finer track scale, for example _row 2
	/// becomes 7.
	/// </summary>
	public override void SetPosition(int _row, int _col)
	{
		pos = Vector3.zero;
		pos = GetSetPos(_row, _col);
		
		if(isAI)
		{
			trans.localEulerAngles = Vector3.up * 180.0f;
		}
		
		row = (_row*3) + 1;
		trans.localPosition = pos;
		SetTrack();
		SetSpriteDepth(-1);

		// Track scaling is skipped while airborne so the unit's scale is not changed while it is
		// in the air.
		if(state != MonState.AIRBORNE)
		{
			SetTrackScale(pos);
		}
		
		// The double call roll happens only while doublecall is false, and this sets it true
		// before rolling. The chance equals rune_socket_doublecall_per, at most 0.2 after the Init
		// clamp, and the copy is spawned 0.3 seconds later.
		if(!doublecall && rune_socket_doublecall_per > 0)
		{
			doublecall = true;
			float tempNum = Random.Range(0.0f, 1.0f);
			if(tempNum < rune_socket_doublecall_per)
			{
				Invoke("DoubleCall", 0.3f);
			}
		}
	}
	
	/// <summary>
	/// Spawns one more unit of the same kind on the same side; the player version also passes this
	/// unit's track.
	/// </summary>
	void DoubleCall()
	{
		if(isAI)
			GameManager.Instance.solidierMng.AICreateSolidier(monNameStr, false);
		else
			GameManager.Instance.solidierMng.CreateSolidier(monNameStr, false, track);
	}
	
	
	#region changeState
	/// <summary>
	/// Each Change method resets through ChangeInit, then picks the animation name, its frame count
	/// and the state AnimationLoop moves to when the animation ends.
	/// </summary>
	public override bool ChangeIdle0()
	{
		ChangeInit();
		
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.IDLE0;
		return true;
	}
	
	public override bool ChangeIdle1()
	{
		ChangeInit();
		
		stateStr = "breath";
		maxnum = breathnum;
		nextAttack = -1;
		nextAttackComplete = false;
		
		nextState = MonState.IDLE1;
		
		return true;
	}
	
	public override bool ChangeWalk()
	{
		ChangeInit();
		
		stateStr = "walk";
		maxnum = walknum;
		
		nextState = MonState.WALK;
		
		return true;
	}
	
	public override bool ChangeKnockBack()
	{
		// A knockback is refused while the unit is already airborne, waking, knocked back, in a
		// water ball, stunned or frozen; the false return tells the caller no change happened.
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		
		ChangeInit();
		base.ChangeKnockBack();
		
		// Knockback reuses the walk frames, and WAKE follows it.
		stateStr = "walk";
		maxnum = walknum;
		
		nextState = MonState.WAKE;
		
		return true;
	}
	
	public override bool ChangeHit()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		
		ChangeInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		// Hit returns to BREATH, which looks for targets again.
		nextState = MonState.BREATH;
		
		return true;
	}
	
	public override bool ChangeDead()
	{
		ChangeInit();
		base.ChangeDead();
		
		thisSprite.gameObject.SetActive(false);
		
		if(IsEquipRune(RUNELIST.FAIR.ToString()))
		{
			GameManager.Instance.solidierMng.DeadInsteadDelete(this);
		}
		
		bodyCollider.enabled = false;
		
		return true;
	}
	
	public override bool ChangeAttack() 
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		
		ChangeInit();

		// Attack frames play faster (0.02s) than the initloopTime set in Init (0.05s).
		loopTime = 0.02f;

		// The bash sprite scales up only for rune attacks, not for a normal attack (1000) or when
		// no attack is queued (-1).
		if(nextAttack != 1000 && nextAttack != -1)
		{
			BashScaleUp();
		}

		stateStr = "attack";
		maxnum = attacknum;
		nextState = MonState.BREATH;
		
		return true;
	}
	
	/// <summary>
	/// The earthquake skill (code 54) plays the idle frames, and AnimationLoop fires it on frame 8.
	/// </summary>
	public override bool ChangeSkill0()
	{
		ChangeInit();
		
		stateStr = "idle";
		maxnum = idlenum;
		BashScaleUp();
		
		nextState = MonState.BREATH;
		
		return true;
	}
	
	public override bool ChangeBreath()
	{
		ChangeInit();
		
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
		
		ChangeInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		// AirboneMove moves the unit while airborne; AnimationLoop uses airboneState to hold the
		// frames during the lift.
		StartCoroutine("AirboneMove");
		return true;
	}
	
	public override bool ChangeStun()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		
		ChangeInit();
		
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
		
		ChangeInit();
		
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
		
		ChangeInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	public override bool ChangeWake()
	{
		// Refuses a second WAKE so it does not restart while already waking.
		if(state == MonState.WAKE)
		{
			return false;
		}
		base.ChangeWake();
		
		return true;
	}
	#endregion
	
	/// <summary>
	/// Every state change passes through here. If a fire charmer channel is running, its looping
	/// effect is destroyed so it cannot outlive the attack animation that owns it.
	/// </summary>
	private void ChangeInit()
	{
		ChangeStateInit();

		if(isFireMagician && bunefireBomb != null)
		{
			bunefireBomb.Destroy();
			bunefireBomb = null;
		}
	}
	
	/// <summary>
	/// Incoming damage is changed by runes before the base class applies it. _isBansa is true for
	/// first-hand hits, and the reflected hit is sent with false so reflections never bounce back
	/// again.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		if(isInvincible)
		{
			return;
		}
		
		if(_isBansa)
		{
			if(rune_socket_bansa_per > 0 && attacker)
			{
				attacker.Hit(elem, _damage * rune_socket_bansa_per, "Solidier", "long", attackType, null, 0, _egnoredef, _egnoremdef, false);
			}        
			Rune_Fair();
			
			_damage = Rune_Link(_damage, _who, _attackLength, _attackType, attacker);
			if(!IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.FAIR]))
			{
				//v143 대리출석 어느 캐릭에 위치하더라도 트랙별로 대리출석 한다.
				_damage = GameManager.Instance.solidierMng.GetInsteadUnit(isAI, track, elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef);
			}
			
			// Defence runes add to the reduction factor rather than changing the damage directly.
			_tempReduce += DefenceRune(attacker, _damage, _attackType);
		}
		
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}

	/// <summary>
	/// Takes back the extra range granted by focus and clears the focus state.
	/// </summary>
	void FinishFocus()
	{
		attackrange -= addRange;
		addRange = 0;
		isFocus = false;
	}

	/// <summary>
	/// Plays frames named stateStr_num, one every loopTime seconds, and acts on attack codes at set
	/// frames. It runs until the coroutine is stopped elsewhere.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		thisSprite.SetSprite(stateStr + "_" + num);
		thisSprite.gameObject.SetActive(true);
		
		while (true)
		{
			yield return new WaitForSeconds(loopTime);
			
			num++;

			// Holds the frame while airborne: frame 5 while airboneState is 0 and the last hit
			// frame while it is 1, until the airborne move changes the state.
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
			// Disabled states freeze on frame 5. WAKE also freezes there until moveRoot returns to
			// the origin, so the wake pose lasts as long as the displacement.
			if(state == MonState.KNOCKBACK && num > 5)
			{
				num = 5;
			}
			if(state == MonState.STUN && num > 5)
			{
				num = 5;
			}
			if(state == MonState.ICICLE && num > 5)
			{
				num = 5;
			}
			if(state == MonState.WATERBALL && num > 5)
			{
				num = 5;
			}
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
			{
				num = 5;
			}

			// After the last frame, num wraps to 0 and attack readiness is reset. With fastattack
			// set, the state is not changed here, so the same animation repeats.
			if (num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				if(!fastattack)
				{
					ChangeState(nextState);
				}
			}			

			// The earthquake skill (54) fires on frame 8 of SKILL0, and the queued attack is then
			// cleared so IDLE1 must choose again.
			if(num == 8 && state == MonState.SKILL0)
			{
				PlayRuneSound();
				switch(nextAttack)
				{
				case 54:
					LongRuneAttack(nextAttack);
					break;
				}
				ClearEnemy();
				
				nextAttack = -1;
				nextAttackComplete = false;
				attackPossible = false;
				SetAttackPossibleInit();
			}
			
			if(state == MonState.ATTACK)
			{
				switch(nextAttack)
				{
				// Fire charmer (130): on frame 8 it starts the channel and sets nextState to
				// ATTACK so the animation does not leave. While isFireMagician is true, frame 9
				// jumps back to 7, so frames 7–8 loop until StopFireMagician clears the flag and
				// restores BREATH.
				case 130:
					if(num == 8 && !isFireMagician)
					{
						PlayRuneSound();
						AudioManager.Instance.Play(55, false, "effect", 4);
						nextState = MonState.ATTACK;
						FireMagicianAni();
					}
					
					if(isFireMagician && num == 9)
					{
						num = 7;
					}
					break;

				default:
					// All other codes fire once on attackCheckFrame (8). Codes 1–53 go to the
					// shared long rune attack, 122–128 are this unit's own runes, and any other
					// value, such as 1000, is a normal attack.
					if(num == attackCheckFrame)
					{
						AudioManager.Instance.Play(55, false, "effect", 4);

						switch(nextAttack)
						{
						case 1:
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
						case 7:
						case 8:
						case 9:
						case 10:
						case 11:
						case 12:
						case 13:
						case 14:
						case 15:
						case 16:
						case 17:
						case 18:
						case 19:
						case 20:
						case 21:
						case 22:
						case 23:
						case 24:
						case 25:
						case 26:
						case 27:
						case 28:
						case 29:
						case 30:
						case 31:
						case 32:
						case 33:
						case 34:
						case 35:
						case 36:
						case 37:
						case 38:
						case 39:
						case 40:
						case 41:
						case 42:
						case 43:
						case 44:
						case 45:
						case 46:
						case 47:
						case 48:
						case 49:
						case 50:
						case 51:
						case 52:
						case 53:
							PlayRuneSound();
							LongRuneAttack(nextAttack);
							break;
						case 122:
							PlayRuneSound();
							SetDamageLabel(RUNELIST.GM_METEO.ToString());
							bulletNum = GameManager.Instance.bulletMng.ActiveBullet("meteo");
							
							// The meteor lands at the enemy's x on the enemy's track line. With no
							// enemy it uses whatever searchAttackPos IDLE1 set, and
							// aibattle/infinity always use the centre track line.
							if(enemyScript != null)
							{
								searchAttackPos = enemyTrans.localPosition;
								searchAttackPos.y = GameManager.Instance.solidierTrackY[enemyScript.track];
							}
							
							if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
							{
								searchAttackPos.y = GameManager.Instance.aiTrackCenter;
							}
							
							// ActiveBullet returns -1 when no pooled bullet is free, and the skill
							// is then skipped apart from its label and sound.
							if(bulletNum != -1)
							{
								tempPower = GetFinalPower((DataBase.Instance.runeInfoList[RUNELIST.GM_METEO.ToString()].attrivalue[0]));
								bulletMeteo = GameManager.Instance.bulletMng.GetBulletMeteo(bulletNum);
								bulletMeteo.Init(elemental, attackType, this, searchAttackPos, searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "meteo_", 11, 0.05f, true, false, false);
								bulletMeteo.SetAI(isAI);
								bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_meteo_", 12, 0.05f, 2, true);
								bulletMeteo.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "boom_effect_", 5, 0.1f, -1, false);
								bulletMeteo.SetBoomPos(Vector3.up * 35);                            
								
								bulletMeteo.SetMeteo("meteo", 0);
								
								bulletMeteo.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.GM_METEO.ToString()].attrivalue[2]);
								
								// Target tags swap by side. Damage comes from attrivalue[0]
								// through GetFinalPower, the stun value from attrivalue[1], and
								// the scope count from attrivalue[2].
								if(isAI)
								{
									bulletMeteo.SetTargetInfo(bulletNum, "Monster", "SolidierShadow", true, tempPower, "Stun", 0, DataBase.Instance.runeInfoList[RUNELIST.GM_METEO.ToString()].attrivalue[1]);
								}
								else
								{
									bulletMeteo.SetTargetInfo(bulletNum, "Solidier", "MonsterShadow", true, tempPower, "Stun", 0, DataBase.Instance.runeInfoList[RUNELIST.GM_METEO.ToString()].attrivalue[1]);
								}
								bulletMeteo.SetAI(isAI);
								bulletMeteo.SetTargetTrack(track);
								bulletMeteo.SetCollider(new Vector3(0,0,0), new Vector3(150,73,1));
								bulletMeteo.SetGateTrack(track);
								
							}
							break;
						case 128://혼란
							if(confusionUnit != null)
							{
								PlayRuneSound();
								SetDamageLabel(RUNELIST.GM_CONFUSION.ToString());
								
								// Adds CHAOS with the rune's attrivalue[0] and forces the target
								// into the CHAOS state at once.
								confusionUnit.AddBuff(UnitBuffType.CHAOS, 0, DataBase.Instance.runeInfoList[RUNELIST.GM_CONFUSION.ToString()].attrivalue[0], true);
								confusionUnit.OutChangeState(MonState.CHAOS);
							}
							break;
						case 127://포텐셜 업
							if(IsEquipRune(RUNELIST.GM_POTENTIALUP.ToString()))//초기에 아군들을 쿨타임돌게 했을 수도 있어서 다시 한번 여기서 체크한다.
							{
								if(skillCoolList.ContainsKey(RUNELIST.GM_POTENTIALUP.ToString()))
								{
									if(skillCoolList[RUNELIST.GM_POTENTIALUP.ToString()])
									{
										PlayRuneSound();
										SetDamageLabel(RUNELIST.GM_POTENTIALUP.ToString());
										// Resets skill cooldowns of every living ally on the same
										// track, working over a snapshot array. It skips itself
										// and any unit with the same monNameStr, so goblin magics
										// never reset each other.
										if(isAI)
										{
											BaseUnit[] tempArray = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
											GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(tempArray);
											
											for(int i=0;i<tempArray.Length;i++)
											{
												tempunit = tempArray[i];
												if(tempunit == this)
												{
													continue;
												}
												if(tempunit.monNameStr == monNameStr)
												{
													continue;
												}
												
												if(tempunit.track == track)
												{
													tempunit.InitSkillCool();
												}
											}
										}
										else
										{
											BaseUnit[] tempArray = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
											GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(tempArray);

											for(int i=0;i<tempArray.Length;i++)
											{
												tempunit = tempArray[i];
												if(tempunit == this)
												{
													continue;
												}
												if(tempunit.monNameStr == monNameStr)
												{
													continue;
												}
												
												if(tempunit.track == track)
												{
													tempunit.InitSkillCool();
												}
											}
										}
									}
								}
							}
							break;
						case 126://피닉스
							PlayRuneSound();
							SetDamageLabel(RUNELIST.GM_PHOENIX.ToString());
							bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
							
							if(bulletNum != -1)
							{
								bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
								// The phoenix starts 50 above the caster and flies left for AI and
								// right for the player, up to attackrange. SetPass takes
								// attrivalue[1]; outside aibattle/infinity it ignores gates, and
								// it is destroyed when it meets a gate.
								searchAttackPos = trans.localPosition + Vector3.up*50;
								bulletStraight.Init(elemental, attackType, this, searchAttackPos, searchAttackPos + (isAI?Vector3.left:Vector3.right), GameManager.Instance.GetAtlas("common_effect"), "pnix_", 7, 0.05f, false, false, false);
								bulletStraight.SetAI(isAI);
								bulletStraight.SetMoveRange(attackrange);
								if(isAI)
								{
									bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower((DataBase.Instance.runeInfoList[RUNELIST.GM_PHOENIX.ToString()].attrivalue[0])), string.Empty, 0, 0);
								}
								else
								{
									bulletStraight.SetTargetInfo(bulletNum, "Solidier", "Monster", false, GetFinalPower((DataBase.Instance.runeInfoList[RUNELIST.GM_PHOENIX.ToString()].attrivalue[0])), string.Empty, 0, 0);
								}
								if(DataBase.Instance.selectstage != "aibattle" && DataBase.Instance.selectstage != "infinity")
								{
									bulletStraight.SetEgnoreGate();
								}
								bulletStraight.SetGateMeetDestroy(true);
								bulletStraight.SetPass((int)DataBase.Instance.runeInfoList[RUNELIST.GM_PHOENIX.ToString()].attrivalue[1]);
								bulletStraight.SetTargetTrack(track);
								bulletStraight.SetGateTrack(track);

								bulletStraight.SetScale(0.7f);
								bulletStraight.SetCollider(Vector3.zero, new Vector3(330,140));
							}
							break;
						case 125:
							PlayRuneSound();
							SetDamageLabel(RUNELIST.GM_HELLFIRE.ToString());
							StartCoroutine("HellFire");
							break;
						case 124:
							if(healObj != null)
							{
								PlayRuneSound();
								// Heal amount is power times the rune's attrivalue[0]; for example
								// power 100 and 1.5 heals 150.
								healObj.Buff_Heal((power * DataBase.Instance.runeInfoList[RUNELIST.GM_INTENSIVECAR.ToString()].attrivalue[0]), true);
								SetDamageLabel(RUNELIST.GM_INTENSIVECAR.ToString());
							}
							break;
						case 123:
							SetDamageLabel(RUNELIST.GM_HANDSHIELD.ToString());
							if(healObj != null)
							{
								PlayRuneSound();
								// Shield strength is power times attrivalue[0], and attrivalue[1]
								// is passed as another shield setting.
								healObj.SetShield(track, "shield", 7, DataBase.Instance.runeInfoList[RUNELIST.GM_HANDSHIELD.ToString()].attrivalue[1], (power * DataBase.Instance.runeInfoList[RUNELIST.GM_HANDSHIELD.ToString()].attrivalue[0]), 0, false, 0);
								SetDamageLabel(RUNELIST.GM_HANDSHIELD.ToString());
							}
							break;
						default://일반공격
							// A normal attack clears fastattack, runs the normal-attack add-on
							// skill, and then fires the fireball with the add-on effect values.
							fastattack = false;
							NormalAttackSkill();
							NormalAttack(elemental, attackType, 0, normalAtkAddSkill_name, 0, normalAtkAddSkill_value, normalAtkAddSkill_time);
							break;
						}

						// Unless fastattack is set, the target and the queued attack are dropped,
						// so the next IDLE1 searches and selects again.
						if(!fastattack)
						{
							ClearEnemy();

							nextAttack = -1;
							nextAttackComplete = false;

							attackPossible = false;
							SetAttackPossibleInit();
						}
					}
					break;
				}
			}
			thisSprite.SetSprite((stateStr + "_" + num));
			
			// The bash sprite mirrors the main sprite frame only while it is alive.
			if (bashSpriteLife)
			{
				bashSprite.SetSprite((stateStr + "_" + num));
			}
		}
	}
	
	/// <summary>
	/// Starts the fire charmer channel: it resets the tick count and sets the first damage tick 0.1
	/// seconds later. It also spawns a looping flame 520 units ahead (left for AI, right for
	/// player) that deals no damage itself.
	/// </summary>
	void FireMagicianAni()
	{
		isFireMagician = true;
		fireMagicianCount = 0;
		bunefireBomb = null;
		
		Invoke("FireMagician_Damage", 0.1f);
		
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
		
		if(bulletNum != -1)
		{
			SetTrack();
			bunefireBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
			
			if(isAI)
			{
				bunefireBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.left * 520, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "burnbullet_fire_", 18, 0.02f, true, false, false);
				bunefireBomb.SetTurn(string.Empty, 180);
			}
			else
			{
				bunefireBomb.Init(elemental, attackType, this,trans.localPosition + Vector3.right * 520, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "burnbullet_fire_", 18, 0.02f, true, false, false);
			}
			bunefireBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, 0, string.Empty, 0, 0);
			bunefireBomb.SetCloseCollider();
			// Loops the effect so it lasts through the whole channel until SetCloseLooping or
			// Destroy is called.
			bunefireBomb.SetLooping(3, 10);
			
			bunefireBomb.SetSpritePos(new Vector3(0, 60, 0));
			
			bunefireBomb.SetTargetTrack(track);
			bunefireBomb.SetEgnoreGate();
			
			bunefireBomb.SetCollider(Vector3.zero, Vector3.zero);
		}
	}
	
	/// <summary>
	/// Sends one damage tick of the channel and reschedules itself every 0.5 seconds until
	/// fireMagicianCount reaches the rune's attrivalue[1]. For example, with 4 ticks at 0.1, 0.6,
	/// 1.1 and 1.6s, the call at 2.1s stops the channel.
	/// </summary>
	void FireMagician_Damage()
	{
		
		if(fireMagicianCount < DataBase.Instance.runeInfoList[RUNELIST.GM_FIRECHARMER.ToString()].attrivalue[1])
		{
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
			tempPower = GetFinalPower((DataBase.Instance.runeInfoList[RUNELIST.GM_FIRECHARMER.ToString()].attrivalue[0]));
			if(bulletNum != -1)
			{
				SetTrack();
				bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
				
				if(isAI)
				{
					// Damage comes from an invisible bomb ("alpha" frames) with a 490×150 collider
					// shifted 300 from its centre, carrying power from attrivalue[0] and a Burn
					// effect.
					bulletBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.left * 520, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0, true, false, false);
					bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, tempPower, "Burn", 0.1f, 10);
					bulletBomb.SetCollider(new Vector3(300,0,0), new Vector3(490, 150, 1));
				}
				else
				{
					bulletBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.right * 520, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0, true, false, false);
					bulletBomb.SetTargetInfo(bulletNum, "Solidier", "MonsterFootCollider", true, tempPower, "Burn", 0.1f, 10);
					bulletBomb.SetCollider(new Vector3(-300,0,0), new Vector3(490, 150, 1));
				}
				
				bulletBomb.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.GM_FIRECHARMER.ToString()].attrivalue[2]);
				bulletBomb.SetOpenCollider();
				bulletBomb.SetTargetTrack(track);
				bulletBomb.SetEgnoreGate();
				
			}
			// The count rises even when the pool is empty, so the channel length stays fixed
			// whether or not every tick spawns.
			Invoke("FireMagician_Damage", 0.5f);
		}
		else
		{
			StopFireMagician();
		}
		fireMagicianCount++;
	}
	
	/// <summary>
	/// Ends the channel: it closes and destroys the looping flame, clears the queued attack, and
	/// sets BREATH as the state after the current animation wraps.
	/// </summary>
	void StopFireMagician()
	{
		if(bunefireBomb != null)
		{
			bunefireBomb.SetCloseLooping();
			bunefireBomb.Destroy();
			bunefireBomb = null;
		}
		isFireMagician = false;
		
		nextAttack = -1;
		nextAttackComplete = false;

		nextState = MonState.BREATH;
	}

	/// <summary>
	/// Drops five fire blasts in a row across the target line. For example, centre x 400 gives 400,
	/// 330, 470, 260 and 540, spawned in three waves 0.05s apart: centre, then ±70, then ±140.
	/// </summary>
	IEnumerator HellFire()
	{
		AudioManager.Instance.Play(100, false, "effect", 1);

		if(enemyScript != null)
		{
			searchAttackPos = enemyTrans.localPosition;
			searchAttackPos.y = GameManager.Instance.solidierTrackY[enemyScript.track];
		}
		
		if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
		{
			searchAttackPos.y = GameManager.Instance.aiTrackCenter;
		}

		hellfirePos[0] = searchAttackPos;
		hellfirePos[1] = searchAttackPos + Vector3.left * 70;
		hellfirePos[2] = searchAttackPos + Vector3.right * 70;
		hellfirePos[3] = searchAttackPos + Vector3.left * 140;
		hellfirePos[4] = searchAttackPos + Vector3.right * 140;
		
		for(int i=0; i<5; i++)
		{
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
			
			if(bulletNum != -1)
			{
				Bullet_Bomb tempScript = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
				// Blasts are created with a null owner and GetFinalPower(0). The effect values
				// come from the rune's attrivalue[2] and [3], and the collider shape differs by
				// side.
				tempScript.Init(elemental, "m", null, hellfirePos[i], Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "earthfire_", 14, 0.05f, true, false, false);
				tempScript.SetSpritePos(Vector3.up*-10);
				
				tempScript.SetAI(isAI);
				tempScript.SetColNumber(5);

				if(isAI)
				{
					tempScript.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(0), "RUNE_GM_HELLFIRE", DataBase.Instance.runeInfoList[RUNELIST.GM_HELLFIRE.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.GM_HELLFIRE.ToString()].attrivalue[3]);
					tempScript.SetCollider(new Vector3(0, 35, 0), new Vector3(98, 100, 1));
				}
				else
				{
					tempScript.SetTargetInfo(bulletNum, "Solidier", "Monster", false, GetFinalPower(0), "RUNE_GM_HELLFIRE", DataBase.Instance.runeInfoList[RUNELIST.GM_HELLFIRE.ToString()].attrivalue[2], DataBase.Instance.runeInfoList[RUNELIST.GM_HELLFIRE.ToString()].attrivalue[3]);
					tempScript.SetCollider(new Vector3(0, 0, 0), new Vector3(5, 100, 1));
				}

				tempScript.SetTargetTrack(track);
				tempScript.SetGateTrack(track);
			}
			
			// The pauses come after the first and third blasts, which gives the three waves.
			if(i == 0 || i == 2)
			{
				yield return new WaitForSeconds(0.05f);
			}
		}
	}
	

	/// <summary>
	/// Fires the normal fireball toward searchAttackPos. An AddHitCurse effect is folded into extra
	/// power and cleared, so the shot carries no lasting effect in that case.
	/// </summary>
	protected override void NormalAttack(typeElemental elem, string _attackType, float _addpower, string _effectstate, float _addbloodper, float _continuepower, float _continuetime)
	{
		if(_effectstate == "AddHitCurse")//강화업
		{
			_addpower += _continuepower;
			_effectstate = string.Empty;
		}

		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
		
		if(bulletNum != -1)
		{
			bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
			
			{
				// The spawn offset is (98, 48) for the player and (-98, 48) for the AI, so the
				// ball leaves from the caster's front hand at the same height on either side.
				bulletStraight.Init(elem, _attackType, this, trans.localPosition + (isAI ? -new Vector3(98, -48, 0) : new Vector3(98, 48, 0)), searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "fireball_", 9, 0.05f, false, false, false);
				bulletStraight.SetAI(isAI);
				bulletStraight.SetDoubleAttack(rune_socket_doubleattack_per);
				bulletStraight.SetBloodPer(rune_socket_blood_per + _addbloodper);

				if(isAI)
				{
					bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(_addpower), _effectstate, _continuepower, _continuetime);
				}
				else
				{
					bulletStraight.SetTargetInfo(bulletNum, "Solidier", "Monster", false, GetFinalPower(_addpower), _effectstate, _continuepower, _continuetime);
				}
				
				// Each ignore-defence charge is used up by one shot, until its counter reaches 0.
				if(count_attack_egnoredef > 0)
				{
					count_attack_egnoredef--;
					bulletStraight.SetEgnoreDef();
				}
				if(count_attack_egnoremdef > 0)
				{
					count_attack_egnoremdef--;
					bulletStraight.SetEgnoreMdef();
				}
				
				bulletStraight.SetTurn(string.Empty, 180);
				bulletStraight.SetTargetTrack(track);
				bulletStraight.SetGateTrack(track);
				bulletStraight.SetAI(isAI);
				bulletStraight.SetGateTrack(track);

				bulletStraight.SetScale(0.7f);
				bulletStraight.SetCollider(Vector3.zero, new Vector3(50, 50, 1));
			}
		}
	}
	
	/// <summary>
	/// Per-frame state logic: BREATH and WALK choose what to do next, and IDLE1 sets the aim point
	/// and picks the attack. AnimationLoop runs the attack itself.
	/// </summary>
	void Update()
	{
		BaseUpdate();
		
		switch(state)
		{
		case MonState.BREATH:
			// With nothing queued, any known target sends the unit to IDLE1 to aim. A gate target
			// is dropped when that gate's hp is at or above its maximum (gatelife false outside
			// aibattle/infinity), and with no target it searches again.
			if(nextAttack == -1)
			{
				if(helloPlayer || helloAi)
				{
					ChangeState(MonState.IDLE1);
				}
				else if(helloGate)
				{
					if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
					{
						if(isAI)
						{
							if(GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
							{
								helloGate = false;
							}
							else
							{							
								ChangeState(MonState.IDLE1);
							}
						}
						else
						{
							if(GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
							{
								helloGate = false;
							}
							else
							{							
								ChangeState(MonState.IDLE1);
							}
						}
					}
					else
					{
						if(!GameManager.Instance.gatelife[track])
						{
							helloGate = false;
						}
						else
						{							
							ChangeState(MonState.IDLE1);
						}
					}
				}
				else if(enemy)
				{
					ChangeState(MonState.IDLE1);
				}
				else
				{
					pos = trans.localPosition;
					SearchMatch();
				}
			}
			else if(attackPossible)
			{
				// With an attack queued and ready, normal attacks start at once, while earthquake
				// (54) and other rune attacks wait until bashping is clear.
				if(nextAttack == 1000)
				{
					ChangeState(MonState.ATTACK);
				}
				else if(nextAttack == 54)//지진
				{
					if(!bashping)
					{
						ChangeState(MonState.SKILL0);
					}
				}
				else	//기본 공격
				{
					if(!bashping)
					{
						ChangeState(MonState.ATTACK);
					}
				}
			}
			break;
		case MonState.IDLE1:
			if(attackPossible)
			{
				if(enemy)
				{
					// Aims at a same-track enemy, raised by its moveRoot height plus half its
					// sprite height, both scaled. For example, spriteHeight 128, scale 1 and
					// moveRoot y 0 aim 64 above its position.
					if(enemyScript && enemyScript.track == track)
					{
						searchAttackPos = enemyTrans.localPosition;
						searchAttackPos.y += (enemyScript.moveRootTrans.localPosition.y * enemyScript.transform.localScale.x) + (enemyScript.spriteHeight / 2 * enemyScript.transform.localScale.x);
					}
					else if(enemyScript && enemyScript.state == MonState.DEAD)
					{
						ClearEnemy();
						searchAttackPos = Vector3.zero;
					}
					else
					{
						ClearEnemy();
						searchAttackPos = Vector3.zero;
					}
				}
				else if(helloGate)
				{
					if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
					{
						searchAttackPos = GameManager.Instance.aigateObj[enemyGate].transform.localPosition;
					}
					else
					{
						searchAttackPos = GameManager.Instance.gateObj[track].transform.localPosition;
					}
				}
				else if(helloAi)
				{
					searchAttackPos = GameManager.Instance.aicharPoint;
				}
				else if(helloPlayer)
				{
					searchAttackPos = GameManager.Instance.charPoint;
				}
				else
				{
					searchAttackPos = Vector3.zero;
				}
				
				// Vector3.zero marks "no target", so with nothing to aim at the unit goes back to
				// BREATH instead of attacking.
				if(searchAttackPos != Vector3.zero)
				{
					SelectAttackType();
				}
				else
				{
					actstate = 0;
					ChangeState(MonState.BREATH);
				}
			}
			break;
		case MonState.WALK:
			// Any queued attack or known target stops walking; a gate target is kept only while
			// that gate's hp is below maximum.
			if(nextAttack != -1 || helloPlayer || helloAi || enemy)
			{
				ChangeState(MonState.BREATH);
			}
			else
			{
				if(helloGate)
				{
					if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
					{
						if(isAI)
						{
							if(GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
							{
								helloGate = false;
							}
							else
							{							
								ChangeState(MonState.BREATH);
								break;
							}
						}
						else
						{
							if(GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
							{
								helloGate = false;
							}
							else
							{							
								ChangeState(MonState.BREATH);
								break;
							}
						}
					}
					else
					{
						if(!GameManager.Instance.gatelife[track])
						{
							helloGate = false;
						}
						else
						{							
							ChangeState(MonState.BREATH);
							break;
						}
					}
				}
				
				if(enemy == null && !helloGate && !helloPlayer && !helloAi)
				{
					SearchMatch();
				}
				else
				{
					ChangeState(MonState.BREATH);
					break;
				}
				
				// Moves by speed scaled with frame time and gameTimeScale, left for AI and right
				// for the player; for example speed 60, a 0.02s frame and scale 1 move 1.2 units.
				pos = trans.localPosition;
				if(isAI)
				{
					pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
				}
				else
				{
					pos.x += Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
				}
				trans.localPosition = pos;
			}
			break;
		}
	}
	
	/// <summary>
	/// Finds a target within attackrange and then goes to IDLE1, or to WALK if none is found. The
	/// search depends on side and selectstage.
	/// </summary>
	void SearchMatch()
	{
		pos = trans.localPosition;
		
		if(!isAI)
		{
			// In stage and daily modes, a monster on the track comes first, then this track's gate
			// if it is within range along x.
			if(DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily")
			{
				ClearEnemy();
				if(MonsterManager.Instance.SearchTrackMonster(trans.localPosition, track, true, attackrange, out enemyScript))
				{
					SetEnemy(enemyScript);
					{
						ChangeState(MonState.IDLE1);
					}
				}
				else if(GameManager.Instance.gatelife[track] && (GameManager.Instance.gateXpos[track] - trans.localPosition.x < attackrange))
				{
					helloGate = true;
					ChangeState(MonState.IDLE1);
				}
				else
				{
					ChangeState(MonState.WALK);
				}
			}
			else if(DataBase.Instance.selectstage == "infinity")
			{
				ClearEnemy();
				if(MonsterManager.Instance.SearchTrackMonster(trans.localPosition, track, true, attackrange, out enemyScript))
				{
					SetEnemy(enemyScript);
					ChangeState(MonState.IDLE1);
					return;
				}
				else
				{
					for(int i=0; i<3; i++)
					{
						if(GameManager.Instance.aigatehp_me[i] >= GameManager.Instance.aigateMaxhp[i])
						{
							continue;
						}
						
						if(GameManager.Instance.aigateObj[i].transform.localPosition.x > trans.localPosition.x)
						{
							dirgatetemp = GameManager.Instance.aigateObj[i].transform.localPosition.x - trans.localPosition.x;
							if(dirgatetemp < attackrange)
							{
								ClearEnemy();
								helloAi = false;
								enemyGate = i;
								helloGate = true;
								ChangeState(MonState.IDLE1);
								return;
							}
						}
					}
					{
						ChangeState(MonState.WALK);
					}
				}
			}
			else
			{
				// In other modes it checks an enemy soldier, the enemy character point and enemy
				// gates. A later choice replaces an earlier one only when it is in range and
				// closer than the distances kept so far.
				direnemytemp = 10000;
				dirchartemp = 10000;
				dirgatetemp = 10000;
				
				ClearEnemy();
				
				if(GameManager.Instance.solidierMng.SearchAISolidier(trans.localPosition, track, (float)attackrange, out enemyScript))
				{
					SetEnemy(enemyScript);
					if(enemyTrans)
					{
						direnemytemp = Vector2.Distance(trans.localPosition, enemyTrans.localPosition);
					}
				}
				
				dirchartemp = Vector2.Distance(trans.localPosition, GameManager.Instance.aicharPoint);
				if(dirchartemp < attackrange && dirchartemp < direnemytemp)
				{
					ClearEnemy();
					helloAi = true;
				}
				
				for(int i=0; i<3; i++)
				{
					if(GameManager.Instance.aigatehp_me[i] >= GameManager.Instance.aigateMaxhp[i])
					{
						continue;
					}
					
					if(GameManager.Instance.aigateObj[i].transform.localPosition.x > trans.localPosition.x)
					{
						dirgatetemp = GameManager.Instance.aigateObj[i].transform.localPosition.x - trans.localPosition.x;
						if(dirgatetemp < attackrange && dirgatetemp < direnemytemp && dirgatetemp < dirchartemp)
						{
							ClearEnemy();
							helloAi = false;
							enemyGate = i;
							helloGate = true;
							break;
						}
					}
				}
				if(helloGate || helloAi || enemy)
				{
					ChangeState(MonState.IDLE1);
				}
				else
				{
					ChangeState(MonState.WALK);
				}
			}
		}
		else
		{
			// The AI side runs the same distance comparison against player soldiers, the player
			// character and gates lying behind it at lower x.
			direnemytemp = 10000;
			dirchartemp = 10000;
			dirgatetemp = 10000;
			
			ClearEnemy();
			
			if(GameManager.Instance.solidierMng.SearchSolidier(trans.localPosition, track, attackrange, out enemyScript))
			{
				SetEnemy(enemyScript);
				if(enemyTrans)
				{
					direnemytemp = Vector2.Distance(trans.localPosition, enemyTrans.localPosition);
				}
			}
			
			dirchartemp = Vector2.Distance(trans.localPosition, GameManager.Instance.charPoint);
			if(dirchartemp < attackrange && dirchartemp < direnemytemp)
			{
				ClearEnemy();
				helloPlayer = true;
			}
			
			for(int i=0; i<3; i++)
			{
				if(GameManager.Instance.aigatehp_enemy[i] >= GameManager.Instance.aigateMaxhp[i])
				{
					continue;
				}
				
				if(GameManager.Instance.aigateObj[i].transform.localPosition.x < trans.localPosition.x)
				{
					dirgatetemp = trans.localPosition.x - GameManager.Instance.aigateObj[i].transform.localPosition.x;
					if(dirgatetemp < attackrange && dirgatetemp < direnemytemp && dirgatetemp < dirchartemp)
					{
						ClearEnemy();
						helloPlayer = false;
						enemyGate = i;
						helloGate = true;
						break;
					}
				}
			}
			if(helloGate || helloPlayer || enemy)
			{
				ChangeState(MonState.IDLE1);
			}
			else
			{
				ChangeState(MonState.WALK);
			}
		}
	}
	
	/// <summary>
	/// Runs only once per target cycle while nextAttackComplete is false. It starts from a normal
	/// attack (1000) and lets SearchRuneAttack replace the code with a ready rune.
	/// </summary>
	void SelectAttackType()
	{

		if(!nextAttackComplete)
		{
			nextAttack = 1000;
			SearchRuneAttack();
			
			// Heal and shield need an ally: it picks the same-track living ally (itself included)
			// with the lowest hp ratio, skipping full-hp units for heal and shielded units for
			// shield. If none is left, it falls back to a normal attack.
			if(nextAttack == 124 || nextAttack == 123)
			{
				healObj = null;
				
				if(isAI)
				{
					BaseUnit[] tempArray = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
					GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(tempArray);
					for(int i=0; i<tempArray.Length; i++)
					{
						healtemp = tempArray[i];
						
						if(healtemp.track == track)
						{
							if(nextAttack == 124 && healtemp.hp == healtemp.maxhp)
							{
								continue;
							}
							if(nextAttack == 123 && healtemp.shieldlife)
							{
								continue;
							}
							if(healObj == null)
							{
								healObj = healtemp;
							}
							else
							{
								if((healObj.hp/healObj.maxhp) > (healtemp.hp/healtemp.maxhp))
								{
									healObj = healtemp;
								}
							}
						}
					}
				}
				else
				{
					BaseUnit[] tempArray = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
					GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(tempArray);
					for(int i=0; i<tempArray.Length; i++)
					{
						healtemp = tempArray[i];
						
						if(healtemp.track == track)
						{
							if(nextAttack == 124 && healtemp.hp == healtemp.maxhp)
							{
								continue;
							}
							if(nextAttack == 123 && healtemp.shieldlife)
							{
								continue;
							}
							if(healObj == null)
							{
								healObj = healtemp;
							}
							else
							{
								if((healObj.hp/healObj.maxhp) > (healtemp.hp/healtemp.maxhp))
								{
									healObj = healtemp;
								}
							}
						}
					}
				}
				
				if(healObj == null)
				{
					nextAttack = 1000;
				}
			}

			nextAttackComplete = true;

			// A normal attack starts ATTACK at once; any rune code goes through SetSkillPing, and
			// BREATH then starts the attack once bashping is clear.
			switch(nextAttack)
			{
			case 1000://1000~ : 일반 공격 
				ChangeState(MonState.ATTACK);
				break;
			default:
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		}
	}

	/// <summary>
	/// Looks for a confusion target on the same track, using the search that fits the side and
	/// mode. It retries every 0.5 seconds until it finds one, then queues code 128 and waits a full
	/// cooltime.
	/// </summary>
	void CheckConfusion()
	{
		confusionUnit = null;

		if(isAI)
		{
			confusionUnit = GameManager.Instance.solidierMng.SearchFarAwaySolidier(gameObject.transform.localPosition, track, UnitBuffType.CHAOS);
		}
		else
		{
			if(DataBase.Instance.selectstage == "aibattle")
			{
				confusionUnit = GameManager.Instance.solidierMng.SearchFarAwayAISolidier(gameObject.transform.localPosition, track, UnitBuffType.CHAOS);
			}
			else
			{
				confusionUnit = MonsterManager.Instance.SearchFarAwayMonster(gameObject.transform.localPosition, track, UnitBuffType.CHAOS);
			}
		}

		if(confusionUnit == null)
		{
			Invoke("CheckConfusion", 0.5f);
		}
		else
		{
			// If a target is found while the unit has the NOSKILL buff, the check is retried 0.5
			// seconds later.
			if(!IsBuff(UnitBuffType.NOSKILL))
			{
				fastattack = false;
				// This overwrites any attack already queued and marks it chosen, so
				// SelectAttackType will not replace it.
				nextAttack = 128;
				nextAttackComplete = true;
				SetSkillPing(3, MonState.BREATH);
				Invoke("CheckConfusion", (float)DataBase.Instance.runeInfoList[RUNELIST.GM_CONFUSION.ToString()].cooltime);
			}
			else
			{
				Invoke("CheckConfusion", 0.5f);
			}
		}
	}

	/// <summary>
	/// Queues potential up (127) only when nothing else is queued and NOSKILL is absent. Otherwise
	/// it retries every 0.5 seconds; after queueing, it waits a full cooltime.
	/// </summary>
	void CheckPotential()
	{
		if(!IsBuff(UnitBuffType.NOSKILL) && nextAttack == -1)
		{
			nextAttack = 127;
			nextAttackComplete = true;
			SetSkillPing(3, MonState.BREATH);
			Invoke("CheckPotential", (float)DataBase.Instance.runeInfoList[RUNELIST.GM_POTENTIALUP.ToString()].cooltime);
		}
		else
		{
			Invoke("CheckPotential", 0.5f);
		}
	}
}
