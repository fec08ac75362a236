/*
 * A large goblin that walks left along its track, stops when a soldier comes within attack range,
 * and then attacks in one of two ways: a thrown effect that launches one circle bullet, or a burst
 * of three circle bullets. Update runs the WALK, BREATH and IDLE1 states each frame, and
 * AnimationLoop steps the sprite frames and moves to nextState when a clip ends. The Change*
 * overrides set up each clip. Knockback, airborne, stun, icicle and waterball are refused with a
 * floating text instead of a state change. A hit can set evade, which makes WALK tween the goblin
 * three rows over until FinishEvade clears the flags.
 */
using UnityEngine;
using System.Collections;

public class Monster_GoblinBigHook : BaseMonster
{
	/// <summary>
	/// Column the goblin steers toward. The positioning methods seed it at least two columns past
	/// the gate column of its track, and SelectActive shifts it by two.
	/// </summary>
	private int targetCol;
	private int attackidlenum;					// attackidle sprite num
	/// <summary>
	/// Throw effect taken from the throw pool for a normal attack. While it is non-null, IDLE1
	/// polls its flags and rolls no new attack. It is cleared once it fires or cancels, or released
	/// with Click when the goblin walks or dies.
	/// </summary>
	private GameObject childEffect;
	private Monster_GoblinThrowEffect childEffectScript;
	private Vector3 dirpos;
	/// <summary>
	/// Set by Hit on a successful evade roll. While it is true, WALK stops moving left and starts
	/// the row-change tween instead.
	/// </summary>
	public bool evade = false;
	
	/// <summary>
	/// Row index into monTrackY that the evade tween moves toward. It starts at the spawn row and
	/// shifts by three with each evade.
	/// </summary>
	private int targetRow;
	private TweenPosition tweenPos;

	/// <summary>
	/// Nearest soldier's position at the moment of firing, used as the circle bullet's destination.
	/// </summary>
	Vector3 searchAttackPos;
	/// <summary>
	/// Lets BREATH start FastAttack only once per fast-attack roll. IDLE1 resets it when it rolls a
	/// new one.
	/// </summary>
	bool isBashAttack;
	Bullet_Circle bulletCircle;

	/// <summary>
	/// True while the evade tween runs, so the WALK case does not restart SetEvade every frame.
	/// </summary>
	bool evadeJumping;

	public Monster_GoblinBigHook()
	{
	}
	
	/// <summary>
	/// One-time setup. It points both sprites at this monster's tk2d collection after switching its
	/// materials to the vertex-colour blend shader. It also records the last frame index of each
	/// clip and the sprite and collider sizes, then leaves the object inactive until it is spawned.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();
		
		callCheckEnemy = false;
		airType = "short";
		tribeType = UnitTribe.GOBLIN;
		attackLength = "long";
		
		monNameStr = "goblinbighook";
		
		foreach(Material mat in DataBase.Instance.gameCollect["monster_"+monNameStr].materials)
			mat.shader = Shader.Find("tk2d/BlendVertexColor");
		
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		
		knockNextState = MonState.WALK;
		
		attackCheckFrame = 5;
		
		walknum = 25;
		hitnum = 9;
		attackidlenum = 14;
		attacknum = 28;
		idlenum = 22;
		breathnum = 22;
		
		spriteWidth = 149;
		spriteHeight = 205;

		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();

		tweenPos = GetComponent<TweenPosition>();

		// collider
		width = 341;
		height = 279;
		
		// deadpos
		deadPos = new Vector3(-2, 100, 0);
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Per-spawn reset. The egnore_ flags are raised for the same five effects whose Change*
	/// overrides below refuse the state.
	/// </summary>
	public override void Init()
	{
		base.Init();
		
		initSkillHit = false;
		initloopTime = 0.05f;

		egnore_airborn = true;
		egnore_knockback = true;
		egnore_icicle = true;
		egnore_stun = true;
		egnore_waterball = true;

		childEffect = null;
		
		thisSprite.gameObject.SetActive(true);
		thisSprite.color = Color.white;

		evade = false;
		evadeJumping = false;

		bodyCollider.enabled = true;
		
		AudioManager.Instance.Play(6, false, "voice", 3);
	}
	
	// loop animation, appropriate speed
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			
			// Each loopTime tick advances num by one. Knockback, stun, icicle and waterball hold
			// at frame 5. Airborne holds at 5 or at hitnum, depending on airboneState. Wake holds
			// at 5 until moveRoot is back at zero.
			++ num;
			
			if(state == MonState.AIRBORNE)
			{
				if(num >= 5 && airboneState == 0)
					num = 5;
				if(num >= hitnum && airboneState == 1)
					num = hitnum;
			}
			if(state == MonState.KNOCKBACK)
			{
				if(num > 5)
					num = 5;
			}
			if(state == MonState.STUN)
			{
				if(num > 5)
					num = 5;
			}
			if(state == MonState.ICICLE)
			{
				if(num > 5)
					num = 5;
			}
			if(state == MonState.WATERBALL)
			{
				if(num > 5)
					num = 5;
			}
			if(state == MonState.WAKE)
			{
				if(num > 5 && moveRootTrans.localPosition != Vector3.zero)
					num = 5;
			}


			// Because num wraps only after passing maxnum, a clip shows frames 0 through maxnum.
			// The attack clip (maxnum 28) therefore shows 29 frames before the switch to
			// nextState.
			if(num > maxnum)
			{
				num = 0;
				
				SetAttackPossibleInit();
				ChangeState(nextState);
			}

			thisSprite.SetSprite(stateStr + "_" + num);
		}
	}

	/// <summary>
	/// Releases any pending throw effect and clears bash, enemy and evade-jump state. ChangeDead
	/// calls it so nothing keeps firing after death.
	/// </summary>
	void InitActive()
	{
		if(childEffect != null)
		{
			childEffectScript.Click();
			childEffect = null;
		}

		pos = trans.localPosition;
		StopBash();
		ClearEnemy();
		helloPlayer = false;

		evadeJumping = false;
	}

	/// <summary>
	/// Called by name from the TweenPosition when the evade move ends. It clears the evade flags
	/// and the pending attack and unhooks the callback, so the later spawn-hold tweens do not call
	/// it. SetTrack then runs for the row that was reached.
	/// </summary>
	void FinishEvade()
	{
		evade = false;
		evadeJumping = false;
		nextAttack = -1;
		nextAttackComplete = false;
		tweenPos.callWhenFinished = string.Empty;
		
		SetTrack();
	}
	
	/// <summary>
	/// Wind-up before an attack: plays the idle clip once, after which AnimationLoop switches to
	/// ATTACK.
	/// </summary>
	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		
		stateStr = "idle";
		
		maxnum = idlenum;
		
		pos = trans.localPosition;
		nextState = MonState.ATTACK;
		
		return true;
	}
	
	/// <summary>
	/// Attack-idle loop in which Update's IDLE1 case picks the next attack. nextState is IDLE1
	/// itself, so the clip repeats until SelectActive or Update moves on.
	/// </summary>
	public override bool ChangeIdle1()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL ||
			state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		
		ChangeStateInit();
		
		stateStr = "attackidle";
		
		maxnum = attackidlenum;
		
		nextState = MonState.IDLE1;

		return true;
	}
	
	/// <summary>
	/// Walking turns isSkillHit back on (SetEvade turns it off). It also releases a throw effect
	/// that is still waiting, so a goblin sent back to WALK never fires a stale throw.
	/// </summary>
	public override bool ChangeWalk()
	{
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		isSkillHit = true;

		if(childEffect != null)
		{
			childEffectScript.Click();
			childEffect = null;
		}

		nextState = MonState.WALK;

		return true;
	}
	
	/// <summary>
	/// Knockback is never entered. Text 206 is shown above the head and false is returned, and
	/// airborne, stun, icicle and waterball below follow the same pattern.
	/// </summary>
	public override bool ChangeKnockBack()
	{
		DamageEffect damageEffect = GameManager.Instance.dmgMng.Appear();
		if(damageEffect != null)
			damageEffect.StartAni(
				gameObject.name,
				102,
				Language.Instance.GetText(206),
				trans.localPosition + Vector3.up*spriteHeight);;

		return false;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(8, false, "voice", 3);
	}

	/// <summary>
	/// The hit reaction plays only outside crowd-control states, and the goblin walks again
	/// afterwards.
	/// </summary>
	public override bool ChangeHit()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL ||
			state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WALK;

		return true;
	}
	
	/// <summary>
	/// Hides the sprite and disables the body collider. InitActive then drops the throw effect and
	/// stops any bash before the kill is counted.
	/// </summary>
	public override bool ChangeDead()
	{
		base.ChangeDead();

		ChangeStateInit();

		thisSprite.gameObject.SetActive(false);
		pos = trans.localPosition;

		bodyCollider.enabled = false;
		
		InitActive();

		GameManager.Instance.AddSupportHunt("goblinbighook", 1);

		return true;
	}

	/// <summary>
	/// Plays the attack clip, then hands over to IDLE1, where the projectile is actually chosen.
	/// </summary>
	public override bool ChangeAttack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL ||
			state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		ChangeStateInit();
		
		stateStr = "attack";
		maxnum = attacknum;
		
		nextState = MonState.IDLE1;
		
		return true;
	}

	/// <summary>
	/// BREATH reuses the attack-idle clip and loops on itself; Update's BREATH case decides when to
	/// leave.
	/// </summary>
	public override bool ChangeBreath()
	{
		ChangeStateInit();

		stateStr = "attackidle";
		maxnum = attackidlenum;

		nextState = MonState.BREATH;

		return true;
	}

	public override bool ChangeAirborne()
	{
		DamageEffect damageEffect = GameManager.Instance.dmgMng.Appear();
		if(damageEffect != null)
			damageEffect.StartAni(
				gameObject.name,
				102,
				Language.Instance.GetText(206),
				trans.localPosition + Vector3.up*spriteHeight);;
		
		return false;
	}

	public override bool ChangeStun()
	{
		DamageEffect damageEffect = GameManager.Instance.dmgMng.Appear();
		if(damageEffect != null)
			damageEffect.StartAni(
				gameObject.name,
				102,
				Language.Instance.GetText(206),
				trans.localPosition + Vector3.up*spriteHeight);;
		
		return false;
	}

	public override bool ChangeIcicle()
	{
		DamageEffect damageEffect = GameManager.Instance.dmgMng.Appear();
		if(damageEffect != null)
			damageEffect.StartAni(
				gameObject.name,
				102,
				Language.Instance.GetText(206),
				trans.localPosition + Vector3.up*spriteHeight);;
		
		return false;
	}

	public override bool ChangeWaterBall()
	{
		DamageEffect damageEffect = GameManager.Instance.dmgMng.Appear();
		if(damageEffect != null)
			damageEffect.StartAni(
				gameObject.name,
				102,
				Language.Instance.GetText(206),
				trans.localPosition + Vector3.up*spriteHeight);;
		
		return false;
	}

	public override bool ChangeWake()
	{
		// Returning false while already waking keeps the wake clip from restarting.
		if(state == MonState.WAKE)
			return false;
		
		ChangeStateInit();
		
		base.ChangeWake();
		
		return true;
	}

	void Update()
	{
		BaseUpdate();


		switch(state)
		{
		// Entered through SetSkillPing(3, BREATH). Evade comes first. A pending fast attack starts
		// FastAttack once bashping has cleared. Otherwise the goblin winds up again if a soldier
		// is in range, or walks on.
		case MonState.BREATH:
			if(evade)
			{
				ChangeState(MonState.WALK);
			}
			else if(bash)
			{
				if(!bashping && !isBashAttack)
				{
					isBashAttack = true;
					StartCoroutine("FastAttack");
				}
			}
			else if(GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, -1, false, true) < attackrange)
			{
				ChangeState(MonState.IDLE0);
			}
			else
			{
				ChangeState(MonState.WALK);
			}
			break;


		case MonState.WALK:
			pos = trans.localPosition;

			if(evade == false)
			{
				// attack
				if(GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, -1, false, true) < attackrange)
				{
					ChangeState(MonState.IDLE0);
					break;
				}

				// move
				pos.x -= speed * Time.deltaTime * GameManager.Instance.gameTimeScale;
				
				
				// Outside the infinity stage, the goblin stops at x = -350 instead of walking
				// further left.
				if(DataBase.Instance.selectstage != "infinity")
				{
					if(pos.x < -350)
						pos.x = -350;
				}
				
				trans.localPosition = pos;
			}
			else
			{
				// While evading, the goblin holds its x position and SetEvade starts the row tween
				// only once.
				if(evadeJumping == false)
					SetEvade();
			}

			SetTrackScale(pos);
			break;
			
			
		case MonState.IDLE1:
			// A new attack is rolled only when attackPossible is set and no throw effect is
			// pending, so only one attack is prepared at a time.
			if(attackPossible)
			{
				if(childEffect == null)
				{
					bash = false;
					// Random.Range gives 0..99. With a fastattack chance of 20, rolls 0..19 choose
					// the fast attack, and a chance of 0 never does.
					rand = Random.Range(0, 100);
					
					// 3 times hit very fast
					if(rand < DataBase.Instance.monHaveList[monNameStr+"_fastattack"] && !IsBuff(UnitBuffType.NOSKILL))
					{
						bash = true;
						isBashAttack = false;
						SetSkillPing(3, MonState.BREATH);
					}
					else
					{
						// Normal attack: takes a throw effect from the pool and starts it at an
						// offset in front of the goblin with this attack's power. Its flags are
						// polled below on every frame.
						childEffect = GameManager.Instance.throwMng.Appear();
						childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
						
						childEffectScript.Init(GetFinalPower(0),
						                       trans.localPosition + new Vector3(-125, 100, 0));
					}
				}
			}
			
			if(childEffect != null)
			{
				// When the throw reports it is ready, one circle bullet is fired at base power
				// from the hand offset toward the nearest soldier. SelectActive then picks the
				// next move.
				if(childEffectScript.isAttackPossible)
				{
					attackPossible = false;
					SetAttackPossibleInit();
					
					childEffect = null;
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
					// ActiveBullet returns -1 when no circle bullet is free. The shot is skipped,
					// but the follow-up still runs.
					if(bulletNum != -1)
					{
						searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, -1, 0);
						bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
						bulletCircle.Init(elemental, attackType,
						                  this,
						                  trans.localPosition + new Vector3(-138, 119, 0),
						                  searchAttackPos,
						                  GameManager.Instance.GetAtlas("common_effect"),
						                  "bighook_",
						                  3,
						                  0.05f,
						                  false, false, false);
						bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_meteo_",
						                      12, 0.1f, 2, true);
						bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"),
						                     "boom_effect_", 5, 0.1f, -1, false);
						bulletCircle.SetBoomPos(Vector3.up*35);
						bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true,
						                           GetFinalPower(0), string.Empty, 0, 0);
						bulletCircle.SetCircle(null, 0.5f, 200, 0);
						bulletCircle.SetCollider(Vector3.zero, new Vector3(98, 112, 1));
						bulletCircle.SetEgnoreGate();
					}
					
					
					attackPossible = false;
					SetAttackPossibleInit();
					
					StartCoroutine("SelectActive");
				}
				
				// A cancelled throw fires nothing but still moves on through SelectActive.
				if(childEffectScript.isCancle)
				{
					childEffect = null;
					StartCoroutine("SelectActive");
					
					attackPossible = false;
					SetAttackPossibleInit();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Fires three circle bullets 0.2 s apart. Each one aims at whichever soldier is nearest when
	/// it fires and uses the fastattack_power skill value. Afterwards it clears bash and hands over
	/// to SelectActive.
	/// </summary>
	IEnumerator FastAttack()
	{
		for(int i=0; i<3; ++i)
		{
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
			if(bulletNum != -1)
			{
				searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, -1, 0);
				bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
				bulletCircle.Init(elemental, attackType,
				                  this,
				                  trans.localPosition + new Vector3(-138, 119, 0),
				                  searchAttackPos,
				                  GameManager.Instance.GetAtlas("common_effect"),
				                  "bighook_",
				                  3,
				                  0.05f,
				                  false, false, false);
				bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_meteo_",
				                      12, 0.1f, 2, true);
				bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"),
				                     "boom_effect_", 5, 0.1f, -1, false);
				bulletCircle.SetBoomPos(Vector3.up*35);
				bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true,
				                           GetFinalPower(DataBase.Instance.monSkillData["fastattack_power"]), string.Empty, 0, 0);
				bulletCircle.SetCircle(null, 0.5f, 200, 0);
				bulletCircle.SetCollider(Vector3.zero, new Vector3(98, 112, 1));
				bulletCircle.SetEgnoreGate();
			}
			
			yield return new WaitForSeconds(0.2f);
		}
		
		bash = false;
		attackPossible = false;
		SetAttackPossibleInit();
		
		StartCoroutine("SelectActive");
	}

	IEnumerator SelectActive()
	{
		// Of rolls 0..99, values 0..32 and 33..65 each shift targetCol by two and walk after 0.5
		// s. Values 66..99 stay in IDLE1 for another attack.
		rand = Random.Range(0, 100);

		if(rand < 33)
		{
			// First branch: a column below 12 moves up by two, and 12 or more moves down by two.
			if(targetCol < 12)
				targetCol += 2;
			else
				targetCol -= 2;
			
			yield return new WaitForSeconds(0.5f);
			
			ChangeState(MonState.WALK);
		}
		else if(rand < 66)
		{
			// Second branch, with a floor of 4. For example, targetCol 5 drops to 3 and is then
			// raised back to 4.
			if(targetCol < 4)
				targetCol += 2;
			else
				targetCol -= 2;

			if(targetCol < 4)
				targetCol = 4;
			
			yield return new WaitForSeconds(0.5f);
			
			ChangeState(MonState.WALK);
		}
		else
		{
			ChangeState(MonState.IDLE1);
		}
	}

	/// <summary>
	/// Outside the infinity stage, and when not already evading, a roll against the trackevade
	/// chance can start an evade. The roll is not allowed under NOSKILL, while jumping, or in any
	/// crowd-control state. The damage is applied afterwards either way.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		if(!evade)
		if(DataBase.Instance.selectstage != "infinity")
		{
			rand = Random.Range(0, 100);
			
			if(rand < DataBase.Instance.monHaveList[monNameStr+"_trackevade"] && IsBuff(UnitBuffType.NOSKILL) == false &&
				state != MonState.JUMP && state != MonState.AIRBORNE &&
				state != MonState.WAKE && state != MonState.KNOCKBACK &&
				state != MonState.WATERBALL && state != MonState.STUN &&
				state != MonState.ICICLE)
			{
				evade = true;
				evadeJumping = false;
			}
		}

		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}

	/// <summary>
	/// Picks a row three away: up in index from track 0, down from track 3, and at random
	/// otherwise. It then tweens straight there. The duration is distance / speed with a 0.3 s
	/// floor, so a 150-unit move at speed 100 takes 1.5 s and a 20-unit move takes 0.3 s.
	/// </summary>
	void SetEvade()
	{
		if(evadeJumping)
			return;
		
		isSkillHit = false;
		
		evadeJumping = true;
		
		if(track == 0)
		{
			targetRow += 3;
		}
		else if(track == 3)
		{
			targetRow -= 3;
		}
		else
		{
			if(Random.Range(0, 2) == 0)
				targetRow -= 3;
			else
				targetRow += 3;
		}
		
		pos = trans.localPosition;
		
		// move
		tempf = Vector3.Distance(trans.localPosition, new Vector3(pos.x, GameManager.Instance.monTrackY[targetRow], 0));
		
		tempf = tempf / speed;
		if(tempf < 0.3f)
			tempf = 0.3f;
		
		// The tween is reset before from, to and duration are changed, so it restarts from the
		// current position. FinishEvade is reached through eventReceiver and callWhenFinished.
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = new Vector3(pos.x, GameManager.Instance.monTrackY[targetRow], 0);
		tweenPos.duration = tempf;
		
		tweenPos.eventReceiver = gameObject;
		tweenPos.callWhenFinished = "FinishEvade";
		
		tweenPos.PlayForward();
	}

	/// <summary>
	/// Places the goblin on an exact grid cell: x = 640 - col*55 (column 4 gives 420), and y is the
	/// row's track height. targetCol is kept at least two columns past the gate of its track. The
	/// tween is restarted with from and to both at pos, which holds the goblin in place.
	/// </summary>
	public override void SetPositionNow(int _row, int _col)
	{
		pos.x = 640 - _col*55;
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		targetRow = _row;
		SetTrack(row);

		targetCol = _col;
		if(targetCol < GameManager.Instance.gateCol[track] + 2)
			targetCol = GameManager.Instance.gateCol[track] + 2;

		trans.localPosition = pos;

		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = tempf;
		
		tweenPos.PlayForward();
		
		SetSpriteDepth(false, -1);
		
		dirpos = pos;
		SetTrackScale(pos);
	}
	
	/// <summary>
	/// Like SetPositionNow, but the position comes from GetSetPos and targetCol starts exactly two
	/// columns past the gate column.
	/// </summary>
	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		SetTrack(row);
		targetRow = _row;

		targetCol = GameManager.Instance.gateCol[track] + 2;

		dirpos = pos;
		trans.localPosition = pos;
		
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = tempf;
		
		tweenPos.PlayForward();
		
		SetSpriteDepth(false, -1);
		
		SetTrackScale(pos);
	}

	/// <summary>
	/// External requests for KNOCKBACK or WAKE are dropped; all other states go to the base
	/// handling.
	/// </summary>
	public override void OutChangeState(MonState _state)
	{
		if(_state == MonState.KNOCKBACK || _state == MonState.WAKE)
			return;

		base.OutChangeState(_state);
	}
}
