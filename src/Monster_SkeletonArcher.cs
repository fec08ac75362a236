/*
 * A skeleton archer enemy that walks left along its row, stops when a soldier is in range, and
 * fires straight bullets. A roll in SelectAttackType picks a plain shot, an ice arrow, a poison
 * arrow or a bash shot. Plain shots wait in IDLE0 for a throw effect to allow them. Skill shots
 * pass through SetSkillPing into BREATH, and Update then switches to ATTACK. AnimationLoop
 * advances the frames, launches the bullet on frame 12 of the attack, and moves to nextState when
 * the animation ends. Taking a hit can start a dodge that tweens the archer three rows up or down,
 * which FinishEvade ends.
 */
using System.Collections;
using UnityEngine;

public class Monster_SkeletonArcher : BaseMonster
{
	/// <summary>
	/// Set by Hit when the dodge roll succeeds, and cleared only by FinishEvade. While it is set,
	/// WALK neither attacks nor advances, and BREATH drops back to WALK.
	/// </summary>
	public bool evade = false;
	/// <summary>
	/// True while the dodge tween is running. ChangeHit leaves that tween running, and SetEvade
	/// returns early, so a running dodge is never restarted.
	/// </summary>
	public bool evadeJumping = false;

	GameObject childEffect = null;
	/// <summary>
	/// Script on childEffect. It is read only while childEffect is non-null.
	/// </summary>
	Monster_GoblinThrowEffect childEffectScript;

	/// <summary>
	/// Row the dodge moves toward, kept within 0..11 and stepped by 3 in SetEvade.
	/// </summary>
	int targetRow = 0;
	/// <summary>
	/// Cleared only when Hit starts a new dodge, so a resumed dodge keeps its earlier targetRow.
	/// </summary>
	bool evadeRowSet = false;
	int targetCol = 0;

	TweenPosition tweenPos = null;

	Vector3 searchAttackPos = Vector3.zero;

	float targetX = 0;
	float targetY = 0;

	/// <summary>
	/// When true, ChangeDead skips creating the grave monster.
	/// </summary>
	bool isRevival = false;

	/// <summary>
	/// Cumulative percent thresholds for SelectAttackType. For example, values of 10, 15 and 5 give
	/// 10, 25 and 30, so a roll of 0–9 picks ice, 10–24 poison, 25–29 bash and 30–99 a plain shot.
	/// </summary>
	int per_ice = 0;
	int per_poison = 0;
	int per_bash = 0;

	Bullet_Straight bulletStraight;

	public override void OnceInit()
	{
		base.OnceInit();

		callCheckEnemy = false;

		airType = "short";

		tribeType = UnitTribe.SKELETON;

		attackLength = "long";

		monNameStr = "skeletonarcher";

		// Changes the shader on every material of the shared sprite collection, which affects each
		// sprite that uses it, not only this instance.
		for(int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find ("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

		knockNextState = MonState.WALK;

		// Frame of the attack animation on which the bullet is launched. It must not exceed
		// attacknum, or AnimationLoop wraps the frame to 0 before reaching it.
		attackCheckFrame = 12;

		walknum = 15;
		hitnum = 10;
		attacknum = 20;
		idlenum = 29;
		breathnum = 29;

		spriteWidth = 66;
		spriteHeight = 112;

		tweenPos = GetComponent<TweenPosition>();

		width = 122;
		height = 121;

		// Each threshold adds its chance to the previous one, so the three ranges do not overlap.
		// The sum should stay at or below 100, because rand stops at 99.
		per_ice = (int)DataBase.Instance.monHaveList[monNameStr + "_icearrow"];
		per_poison = per_ice + (int)DataBase.Instance.monHaveList[monNameStr + "_poisonarrow"];
		per_bash = per_poison + (int)DataBase.Instance.monHaveList[monNameStr + "_bash"];

		deadPos = new Vector3(7, 63, 0);

		gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();

		initloopTime = 0.05f;
		initSkillHit = false;

		isRevival = false;

		isSkillHit = true;

		evade = false;
		evadeJumping = false;

		childEffect = null;

		nextAttack = -1;
		nextAttackComplete = false;

		// Clears the per-spawn attack and dodge flags so that a reused instance starts fresh.
		AudioManager.Instance.Play(45, false, "voice", 3, -1, false, 0);
	}

	public override void SetPositionNow(Vector3 _pos, int _row, bool _reserv)
	{
		// The reserve flag becomes isRevival, which decides in ChangeDead whether a grave is
		// spawned.
		isRevival = _reserv;
		pos = _pos;
		row = _row;
		targetRow = _row;

		SetTrack(row);
		
		moveRot.ResetToBeginning();
		moveRot.from = new Vector3(0, 0, 0);
		moveRot.to = new Vector3(0, 0, 0);
		// Zero-length tweens snap the rotation and position to pos and overwrite any movement left
		// over from an earlier use.
		moveRot.duration = 0f;
		moveRot.PlayForward();		
		
		trans.localPosition = pos;
		SetSpriteDepth(false, -1);
		
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0f;
		tweenPos.PlayForward();

		stateStr = "walk";
		maxnum = walknum;
		thisSprite.transform.gameObject.SetActive(true);

		SetTrackScale(pos);
	}

	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		targetRow = _row;
		targetCol = _col;

		SetTrack(row);
		
		moveRot.ResetToBeginning();
		moveRot.from = new Vector3(0, 0, 0);
		moveRot.to = new Vector3(0, 0, 0);
		moveRot.duration = 0f;
		moveRot.PlayForward();		
		
		trans.localPosition = pos;
		SetSpriteDepth(false, -1);
		
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		// The duration is whatever tempf currently holds. Because from and to are equal, the tween
		// does not move the object.
		tweenPos.duration = tempf;
		tweenPos.PlayForward();
		
		thisSprite.transform.gameObject.SetActive(true);

		SetTrackScale(pos);
	}

	/// <summary>
	/// Cancels the in-flight activity when the archer is disabled, killed or woken. It releases the
	/// pending throw effect, stops any dodge tween where it is, and syncs pos to the real position.
	/// It leaves evade set, so the next WALK resumes the dodge.
	/// </summary>
	void InitActive()
	{
		if(childEffect != null)
		{
			childEffectScript.Click();
			childEffect = null;
		}
		
		tweenPos.enabled = false;

		pos = trans.localPosition;

		StopBash();
		evadeJumping = false;

		ClearEnemy();

		helloPlayer = false;
	}

	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.IDLE0;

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

	public override bool ChangeWalk()
	{	
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		// Walking makes the archer hittable by skills again, which SetEvade turns off. Clearing
		// nextAttack here lets SelectAttackType roll again when a soldier comes into range.
		isSkillHit = true;
		nextState = MonState.WALK;

		nextAttack = -1;
		nextAttackComplete = false;

		SetTrack();
		SetSpriteDepth(false, -1);

		return true;
	}

	public override bool ChangeKnockBack()
	{
		// A request is refused while the archer is already airborne, waking, knocked back or held
		// by a control effect. The same guard appears in the other Change methods.
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL 
		   || state == MonState.STUN || state == MonState.ICICLE)	return false;
		
		ChangeStateInit();
		base.ChangeKnockBack();

		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WAKE;

		InitActive();

		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(47, false, "voice", 3, -1, false, 0);
	}

	public override bool ChangeHit()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL 
		   || state == MonState.STUN || state == MonState.ICICLE)	return false;
		
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		// During a dodge jump the tween keeps running, so a hit does not stop the row change
		// partway.
		if(!evadeJumping) tweenPos.enabled = false;
		nextState = MonState.WALK;
		
		return true;
	}
	
	public override bool ChangeDead()
	{
		ChangeStateInit();

		base.ChangeDead();

		thisSprite.transform.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		
		InitActive();
		
		// A revived archer leaves no grave, which prevents an endless cycle of grave and skeleton.
		if(!isRevival) MonsterManager.Instance.CreateMonster("monster_grave", trans.localPosition, row, true, 30);
		GameManager.Instance.AddSupportHunt("skeletonarcher", 1);

		return true;
	}

	public override bool ChangeAttack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL 
		   || state == MonState.STUN || state == MonState.ICICLE)	return false;
		
		ChangeStateInit();

		stateStr = "attack";
		maxnum = attacknum;

		// A bash attack is chosen in SelectAttackType as nextAttack 3, and BashScaleUp runs as the
		// attack begins.
		if(nextAttack == 3) BashScaleUp();

		nextAttackComplete = false;
		nextState = MonState.WALK;

		return true;
	}

	public override bool ChangeAirborne()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL 
		   || state == MonState.STUN || state == MonState.ICICLE)	return false;
		
		ChangeStateInit();
		
		InitActive();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
		
		// Plays the hit frames, while the AirboneMove coroutine handles the movement.
		StartCoroutine("AirboneMove");
		
		return true;
	}

	public override bool ChangeStun()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL 
		   || state == MonState.STUN || state == MonState.ICICLE)	return false;
		
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		InitActive();
		
		return true;
	}

	public override bool ChangeIcicle()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL 
		   || state == MonState.STUN || state == MonState.ICICLE)	return false;
		
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		InitActive();
		
		return true;
	}

	public override bool ChangeWaterBall()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL 
		   || state == MonState.STUN || state == MonState.ICICLE)	return false;
		
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		InitActive();
		
		return true;
	}

	public override bool ChangeWake()
	{
		if(state == MonState.WAKE)	return false;
		ChangeStateInit();
		base.ChangeWake();
		InitActive();

		return true;
	}

	void FinishEvade()
	{
		evade = false;
		evadeJumping = false;
		tweenPos.callWhenFinished = string.Empty;
		SetTrack();
		SetSpriteDepth(false, -1);
	}

	/// <summary>
	/// Advances one frame every loopTime seconds. Control states stop the frame count at 5 to hold
	/// a pose until their effect ends. When the count passes maxnum, it wraps to 0 and the state
	/// changes to nextState.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			
			num++;

			if(state == MonState.AIRBORNE)
			{
				// Airborne holds frame 5 while rising (airboneState 0) and the last hit frame
				// during phase 1.
				if(num >= 5 && airboneState == 0) num = 5;
				if(num >= hitnum && airboneState == 1) num = hitnum;
			}

			if(state == MonState.KNOCKBACK && num > 5) num = 5;
			if(state == MonState.STUN && num > 5) num = 5;
			if(state == MonState.ICICLE && num > 5) num = 5;
			if(state == MonState.WATERBALL && num > 5) num = 5;
			// Waking holds frame 5 until the movement root has returned to zero.
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) num = 5;

			if(num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				ChangeState(nextState);
			}

			if(num == attackCheckFrame && state == MonState.ATTACK)
			{
				AudioManager.Instance.Play(46, false, "voice", 3, -1, false, 0);
				
				AttackBuffCheck();
				
				// If no bullet is free the result is -1 and nothing is fired. The attack flags
				// below are still reset, so the shot is lost rather than retried.
				bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");

				if(bulletNum != -1)
				{
					bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);

					searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, track, 0);
					// Adds the z part of the search result into y before it is used as the
					// bullet's target.
					searchAttackPos.y += searchAttackPos.z;

					// All four cases start from the same point, (-60, 59) from the archer. Ice and
					// poison add a cover animation and an on-hit effect, and bash uses the bash
					// power value.
					switch(nextAttack)
					{
					case 0:
						bulletStraight.Init(elemental, attackType, this, 
						                    trans.localPosition + new Vector3(-60, 59, 0), 
						                    searchAttackPos,
						                    GameManager.Instance.GetAtlas("common_effect"), "skeleton_bullet_",
						                    0, 0);
						bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, power, string.Empty, 0, 0);
						bulletStraight.SetCollider(Vector3.zero, new Vector3(65, 25, 1));
						break;
					case 1:
						bulletStraight.Init(elemental, attackType, this, 
						                    trans.localPosition + new Vector3(-60, 59, 0), 
						                    searchAttackPos,
						                    GameManager.Instance.GetAtlas("common_effect"), "skeleton_bullet_",
						                    0, 0);
						bulletStraight.SetCover(GameManager.Instance.GetAtlas("common_effect"), 
						                        new Vector3(-45, 0, 0), "arrow_ice_", 10, 0.1f);
						bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, 
						                             GetFinalPower(DataBase.Instance.monSkillData["icearrow_power"]), 
						                             "CreateIceEarth", 0, DataBase.Instance.monSkillData["icearrow_time"]);
						bulletStraight.SetCollider(Vector3.zero, new Vector3(65, 25, 1));
						break;
					case 2:
						bulletStraight.Init(elemental, attackType, this, 
						                    trans.localPosition + new Vector3(-60, 59, 0), 
						                    searchAttackPos,
						                    GameManager.Instance.GetAtlas("common_effect"), "skeleton_bullet_",
						                    0, 0);
						bulletStraight.SetCover(GameManager.Instance.GetAtlas("common_effect"), 
						                        new Vector3(-45, 0, 0), "arrow_poison_", 10, 0.1f);
						bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, 
						                             GetFinalPower(DataBase.Instance.monSkillData["poisonarrow_power"]), 
						                             "Poison", 0, 0);
						bulletStraight.SetPoison(DataBase.Instance.monSkillData["poison_power"], 
						                         DataBase.Instance.monSkillData["poison_damage"],
						                         DataBase.Instance.monSkillData["poison_time"]);
						bulletStraight.SetCollider(Vector3.zero, new Vector3(65, 25, 1));
						break;
					case 3:
						bulletStraight.Init(elemental, attackType, this, 
						                    trans.localPosition + new Vector3(-60, 59, 0), 
						                    searchAttackPos,
						                    GameManager.Instance.GetAtlas("common_effect"), "skeleton_bullet_",
						                    0, 0);
						bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(DataBase.Instance.monSkillData["bash"]), string.Empty, 0, 0);
						bulletStraight.SetCollider(Vector3.zero, new Vector3(65, 25, 1));
						break;
					}

					// Applied after every case, so this setting is the same for all four shot
					// types.
					bulletStraight.SetEgnoreGate();

					bulletStraight.SetTargetTrack(track);
				}

				// Resetting here means the next approach to a soldier rolls a new attack type.
				nextAttack = -1;
				nextAttackComplete = false;
				attackPossible = false;
				SetAttackPossibleInit();
			}
			
			// Sprite names are built as state plus frame, for example "attack_12". The bash
			// overlay copies the same frame while it is alive.
			thisSprite.SetSprite(stateStr + "_" + num);
			if(bashSpriteLife) bashSprite.SetSprite(stateStr + "_" + num);
		}
	}

	void Update()
	{
		BaseUpdate();

		switch(state)
		{
		case MonState.BREATH:
			// A dodge that starts during the skill wind-up cancels the attack and returns to WALK,
			// where the dodge plays out.
			if(evade)
			{
				ChangeState(MonState.WALK);
			}
			else
			{
				if(nextAttack == 1)
				{
					if(!bashping) ChangeState(MonState.ATTACK);
				}
				else if(nextAttack == 2)
				{
					if(!bashping) ChangeState(MonState.ATTACK);
				}
				else if(nextAttack == 3)
				{
					if(!bashping)
					{
						// The bash flag is raised only for nextAttack 3, just before the attack
						// state begins.
						bash = true;
						ChangeState(MonState.ATTACK);
					}
				}
			}
			break;
		case MonState.WALK:
			pos = trans.localPosition;
			if(!evade)
			{
				// A soldier closer than attackrange on this track stops the walk and starts attack
				// selection. SelectAttackType acts only once per approach.
				if(GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, false, true) < attackrange)
				{
					SelectAttackType();
				}
				else
				{
					pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
					// Outside the infinity stage the archer stops at x = -350 instead of walking
					// further left.
					if(DataBase.Instance.selectstage != "infinity" && pos.x < -350) pos.x = -350;
					trans.localPosition = pos;
				}
			}
			else
			{
				if(!evadeJumping)
				{
					// The dodge starts once. While it runs, the track and depth are refreshed
					// every frame to follow the tween's y position.
					SetEvade();
				}
				SetTrack();
				SetSpriteDepth(false, -1);
			}
			SetTrackScale(pos);
			break;
		case MonState.IDLE0:
			// A plain shot waits for a throw effect. The effect is created once, when attacking is
			// allowed, and Update then polls it each frame.
			if(childEffect == null && attackPossible)
			{
				childEffect = GameManager.Instance.throwMng.Appear();
				childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
				childEffectScript.Init(GetFinalPower(0), trans.localPosition + new Vector3(-20, 30, 0));
			}
			
			if(childEffect != null)
			{
				// The effect signals either that firing may go ahead or that it was cancelled. On
				// cancel, the archer resets its attack permission and walks on.
				if(childEffectScript.isAttackPossible)
				{
					childEffect = null;
					ChangeState(MonState.ATTACK);
				}
				
				if(childEffectScript.isCancle)
				{
					childEffect = null;
					attackPossible = false;
					SetAttackPossibleInit();
					ChangeState(MonState.WALK);
				}
			}
			break;
		}
	}

	public override void Hit(typeElemental elem, float _damage, string _who, 
	                         string _attackLength, string _attackType, BaseUnit attacker,
	                         float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		// The dodge roll happens only when the archer is not already dodging, not on the infinity
		// stage, and not jumping, airborne or held by a control effect.
		if(!evade && DataBase.Instance.selectstage != "infinity" && state != MonState.JUMP && state != MonState.AIRBORNE && state != MonState.WAKE && 
		   state != MonState.KNOCKBACK && state != MonState.WATERBALL && state != MonState.STUN && state != MonState.ICICLE)
		{
			rand = Random.Range(0, 100);
			// trackevade acts as a percent chance. For example, 20 makes rolls 0–19 (20 of the
			// 100) start a dodge, unless a NOSKILL buff blocks skills.
			if(rand < DataBase.Instance.monHaveList[monNameStr + "_trackevade"] && !IsBuff(UnitBuffType.NOSKILL))
			{
				evade = true;
				evadeJumping = false;
				evadeRowSet = false;
			}	
		}

		
		// Damage is always applied, including on the hit that starts the dodge.
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}

	void SetEvade()
	{
		if(evadeJumping) return;

		// The archer cannot be hit by skills for the rest of the dodge. ChangeWalk turns this back
		// on.
		isSkillHit = false;
		evadeJumping = true;

		SetTrack();

		// A dodge cut short by another state goes on to the row it picked.
		if(!evadeRowSet)
		{
			evadeRowSet = true;
			// From the end tracks the dodge can only go inward. From the others it picks up or
			// down at random.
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
				if(Random.Range(0, 2) == 0)	targetRow -= 3;
				else								targetRow += 3;
			}
		}
		
		// A clamp keeps targetRow within the bounds of monTrackY.
		if(targetRow < 0) targetRow = 0;
		if(targetRow > 11) targetRow = 11;

		pos = trans.localPosition;
		
		tempf = Vector3.Distance(trans.localPosition, 
		                         new Vector3(pos.x, GameManager.Instance.monTrackY[targetRow], 0)
		                         );		
		// The duration is distance divided by speed, with a minimum of 0.3 seconds. For example,
		// 60 units at speed 100 takes 0.6 seconds, while 20 units gives 0.2, which is raised to
		// 0.3.
		tempf = tempf / speed;
		if(tempf < 0.3f)	tempf = 0.3f;
		
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = new Vector3(pos.x, GameManager.Instance.monTrackY[targetRow], 0);
		tweenPos.duration = tempf;
			
		tweenPos.eventReceiver = gameObject;
		// FinishEvade is called when the tween completes. It clears this callback so that later
		// position tweens do not end a dodge.
		tweenPos.callWhenFinished = "FinishEvade";
		tweenPos.PlayForward();
	}

	void SelectAttackType()
	{
		// nextAttackComplete is set after the first roll, so the roll is not repeated every WALK
		// frame while the soldier stays in range.
		if(!nextAttackComplete)
		{
			rand = Random.Range(0, 100);
			
			// NOSKILL turns every skill roll into a plain shot.
			if(rand < per_ice && !IsBuff(UnitBuffType.NOSKILL))	nextAttack = 1;
			else if(rand < per_poison && !IsBuff(UnitBuffType.NOSKILL)) nextAttack = 2;
			else if(rand < per_bash && !IsBuff(UnitBuffType.NOSKILL)) nextAttack = 3;
			else	nextAttack = 0;
			
			nextAttackComplete = true;
			
			switch(nextAttack)
			{
			case 0:
				ChangeState(MonState.IDLE0);
				break;
			case 1: case 2: case 3:
				// Skill shots pass through SetSkillPing and land in BREATH. The BREATH case in
				// Update then starts the attack once bashping is false.
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		}
	}
}
