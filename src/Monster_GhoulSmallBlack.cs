/*
 * A monster that walks left to a column stop, fights from a breathing stance and can dodge a hit
 * by jumping to another track. Unity calls Update every frame, and it moves the unit according to
 * its state. The AnimationLoop coroutine advances the frame counter `num`, deals damage on set
 * frames and switches to nextState when the frames run out. Hit can arm `evade` and pick a new
 * track; WALK then plans the jump in SetEvade, and the landing spawns a bomb bullet. The Change*
 * overrides set stateStr, maxnum and nextState, and most of them refuse while the unit is jumping,
 * airborne, waking, knocked back, stunned, iced or water-balled.
 */
using UnityEngine;
using System.Collections;

public class Monster_GhoulSmallBlack : BaseMonster
{
	/// <summary>
	/// Set the first time WALK reaches the column stop, so IDLE0 plays once per Init.
	/// </summary>
	bool idleOnce;
	float hitMove;
	/// <summary>
	/// Column given to SetPosition; WALK stops at x = 640 - 55 * targetCol, so column 4 stops at x
	/// 420.
	/// </summary>
	int targetCol;
	int skillCheckFrame;
	
	/// <summary>
	/// Armed by Hit; while it is true, WALK starts the evade jump instead of walking, and it is
	/// cleared when the jump ends or a player is met in BREATH.
	/// </summary>
	private bool evade;
	private int attack0num;
	private int attack1num;
	private int jumpnum;
	/// <summary>
	/// SetEvade resets this to 800 and lowers it for short jumps so each jump lasts at least 0.5 s.
	/// </summary>
	private float jumpSpeed = 800;
	
	// 회피 점프 2
	private bool jumpMove;
	/// <summary>
	/// While true, jump frames 0 to 6 play in place; at frame 6 the loop hands over to jumpMove,
	/// and the frame is held at 6 until landing.
	/// </summary>
	private bool jumpAni;
	private Bullet_Bomb bulletBomb;
	/// <summary>
	/// Stops SetEvade from planning a new jump while one is under way; most state changes clear it.
	/// </summary>
	private bool evadeJumping;
	float angle;
	/// <summary>
	/// Time since take-off, then the apex time, gravity, apex height and launch speeds of the jump
	/// parabola that SetEvade computes.
	/// </summary>
	float evade_fTime;
	float evade_fmaxtime;
	float evade_fg;
	float evade_fheight;
	float evade_fv_y;
	float evade_fv_x;
	float evade_fmaxheight;
	Vector3 evade_startPos;
	Vector3 evade_targetPos;
	
	/// <summary>
	/// Destination chosen by Hit: same x, y of another track.
	/// </summary>
	Vector3 evadePos;
	
	/// <summary>
	/// One-time setup: the shader is set on the looked-up sprite collection and the collection is
	/// given to both sprites, frame counts and sizes are fixed, and the object is left inactive.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();
		
		callCheckEnemy = true;
		searchXvalue = 95f;
		
		airType = "short";
		tribeType = UnitTribe.GHOUL;
		attackLength = "short";
		
		monNameStr = "ghoulsmallblack";
		
		for(int mn = 0; mn < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; mn++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[mn].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		
		knockNextState = MonState.WALK;
		
		attackCheckFrame = 10;
		skillCheckFrame = 8;
		walknum = 12;
		hitnum = 9;
		
		attack0num = 14;
		attack1num = 12;
		idlenum = 22;
		jumpnum = 9;
		breathnum = 15;
		
		spriteWidth = 85;
		spriteHeight = 139;
		width = 173;
		height = 171;
		
		deadPos = new Vector3(0f, 80f, 0f);
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Per-spawn reset of jump, evade and attack-choice flags, with a 0.05 s frame time.
	/// </summary>
	public override void Init()
	{
		base.Init();
		
		initloopTime = 0.05f;
		initSkillHit = true;
		
		jumpMove = false;
		jumpAni = false;
		evade = false;
		evadeJumping = false;
		
		nextAttack = -1;
		nextAttackComplete = false;
		idleOnce = false;
		AudioManager.Instance.Play(9, false, "voice", 3);
	}
	
	/// <summary>
	/// Each tick adds one frame, holds frames for states that must freeze, fires attacks on their
	/// check frames, and past maxnum wraps to frame 0 and changes state.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			
			num ++;
			
			if(state == MonState.AIRBORNE)
			{
				// Airborne holds frame 5 during phase 0 and the last hit frame during phase 1.
				if(num >= 5 && airboneState == 0)
				{
					num = 5;
				}
				if(num >= hitnum && airboneState == 1)
				{
					num = hitnum;
				}
			}
			
			if(state == MonState.KNOCKBACK)
			{
				if(num > 5)
				{
					num = 5;
				}
			}
			
			if(state == MonState.STUN)
			{
				if(num > 5)
				{
					num = 5;
				}
			}
			
			if(state == MonState.ICICLE)
			{
				if(num > 5)
				{
					num = 5;
				}
			}
			
			if(state == MonState.WATERBALL)
			{
				if(num > 5)
				{
					num = 5;
				}
			}
			
			if(state == MonState.JUMP)
			{
				// At frame 6 the jump turns from animation into movement; Update then moves the
				// unit while this clamp keeps frame 6 on screen.
				if(jumpAni)
				{
					if(!jumpMove && num == 6)
					{
						jumpAni = false;
						jumpMove = true;
					}
				}
				if(!jumpAni)
				{
					if(num > 6)
					{
						num = 6;
					}
				}
			}
			
			if(state == MonState.WAKE)
			{
				// Waking holds frame 5 until the body's height offset is back to zero.
				if(num > 5 && moveRootTrans.localPosition != Vector3.zero)
				{
					num = 5;
				}
			}
			if(state == MonState.ATTACK && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(10, false, "voice", 3);
				Attack(0f);
				
				rand = Random.Range(0,100);
				// rand is 0 to 99, so a stored value of 30 knocks the enemy back on about 30% of
				// attacks; 0 never does and 100 always does.
				if(rand < DataBase.Instance.monHaveList[monNameStr + "_overdue"])
				{
					if(!IsBuff(UnitBuffType.NOSKILL))
					{
						if(enemyScript != null)
						{
							enemyScript.KnockbackSet(-1, 0.01f);
						}
					}
				}
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			
			if(state == MonState.SKILL0 && num == skillCheckFrame)
			{
				AudioManager.Instance.Play(10, false, "voice", 3);
				// Skill damage and stun time both come from the "blitz" entries of monSkillData.
				Attack(DataBase.Instance.monSkillData["blitz_power"]);
				
				if(enemyScript != null)
				{
					enemyScript.StunSet(DataBase.Instance.monSkillData["blitz_time"]);
				}
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			
			// With walknum 12, frames 0 to 12 show and the tick that reaches 13 wraps to 0 and
			// changes state.
			if(num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				
				if(state == MonState.JUMP)
				{
					// An ended jump also ends the evade, so WALK goes back to walking.
					evade = false;
					evadeJumping = false;
					ChangeState(nextState);
				}
				else if(state == MonState.HIT && !evade)
				{
					// A finished hit without an evade picks WALK or BREATH by whether an enemy
					// exists, ignoring nextState.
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
			
			// Sprite names are stateStr and frame, such as "walk_3".
			thisSprite.SetSprite(stateStr + "_" + num);
			
			if(bashSpriteLife)
			{
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}
	
	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		
		stateStr = "idle";
		maxnum = idlenum;
		
		nextState = MonState.WALK;
		
		return true;
	}
	
	/// <summary>
	/// Clearing the attack choice makes the next BREATH roll a new attack.
	/// </summary>
	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;
		
		nextAttack = -1;
		nextAttackComplete = false;
		
		evadeJumping = false;
		
		SetTrack();
		SetSpriteDepth();
		
		return true;
	}
	
	public override bool ChangeKnockBack()
	{
		// Locked states ignore knockback; the caller sees false.
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		base.ChangeKnockBack();
		
		stateStr = "hit";
		maxnum = hitnum;
		evadeJumping = false;
		// After knockback the unit must wake before acting again.
		nextState = MonState.WAKE;
		
		return true;
	}
	
	public override void HitSound()
	{
		AudioManager.Instance.Play(11, false, "voice", 3);
	}
	
	public override bool ChangeHit()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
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
		
		// The body is hidden and its collider disabled; the kill counts toward the "ghoulsmall"
		// hunt.
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		evadeJumping = false;
		
		GameManager.Instance.AddSupportHunt("ghoulsmall", 1);
		
		return true;
	}
	
	public override bool ChangeAttack()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "attack0";
		maxnum = attack0num;
		nextAttackComplete = false;
		
		nextState = MonState.BREATH;
		
		return true;
	}
	
	/// <summary>
	/// Unlike ATTACK, this has no locked-state check.
	/// </summary>
	public override bool ChangeSkill0()
	{
		ChangeStateInit();
		
		stateStr = "attack1";
		maxnum = attack1num;
		BashScaleUp();
		
		nextState = MonState.WALK;
		
		return true;
	}
	
	public override bool ChangeJump()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "jump";
		maxnum = jumpnum;
		isSkillHit = false;
		
		tempEgnoreAirborn = true;
		
		// Jump frames tick every 0.03 s instead of 0.05 s.
		loopTime = 0.03f;
		jumpMove = false;
		jumpAni = true;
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
	
	public override bool ChangeAirborne()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
		evadeJumping = false;
		
		// Height during airborne is driven by the AirboneMove coroutine started here.
		StartCoroutine("AirboneMove");
		
		return true;
	}
	public override bool ChangeStun()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		evadeJumping = false;
		return true;
	}
	public override bool ChangeIcicle()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		evadeJumping = false;
		return true;
	}
	public override bool ChangeWaterBall()
	{
		if(state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		evadeJumping = false;
		return true;
	}
	
	public override bool ChangeWake()
	{
		// Only a repeat WAKE is refused.
		if(state == MonState.WAKE)
		{
			return false;
		}
		ChangeStateInit();
		
		base.ChangeWake();
		evadeJumping = false;
		return true;
	}

	private void Update()
	{
		BaseUpdate();
		
		switch(state)
		{
		case MonState.JUMP:
		{
			// Landing: the apex time has passed and the height is back at or below the ground.
			if(evade_fTime > evade_fmaxtime)
			{
				if(moveRootTrans.localPosition.y <= 0)
				{
					if(jumpMove)
					{
						// Snaps exactly onto the target and spawns a bomb with a 110 by 70
						// collider whose power comes from "jumpattack".
						trans.localPosition = evade_targetPos;
						moveRootTrans.localPosition = Vector3.zero;
						SetTrack();
						
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
						// -1 means no bomb was available, so none is set up.
						if(bulletNum != - 1)
						{
							bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
							bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0, true);
							bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(DataBase.Instance.monSkillData["jumpattack"]), "OverDue");
							bulletBomb.SetOpenCollider();
							bulletBomb.SetCollider(new Vector3(0f, 0f, 0f), new Vector3(110f, 70f, 1f));
							bulletBomb.SetEgnoreGate();
						}
						
						nextAttack = -1;
						nextAttackComplete = false;
					}
					
					// jumpAni true lets frames run on from 7 to jumpnum, where the loop sends JUMP
					// to WALK; Update keeps returning here until then.
					jumpMove = false;
					jumpAni = true;
					return;
				}
			}
			
			// The ground position moves straight toward the target at jumpSpeed along angle; the
			// height on moveRootTrans follows y = v t - g t^2 / 2.
			if(jumpMove)
			{
				isSkillHit = false;
				evade_fTime = evade_fTime + Time.deltaTime * GameManager.Instance.gameTimeScale;
				
				pos = trans.localPosition;
				pos.x = Mathf.Cos(angle / 180f * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.x;
				pos.y = Mathf.Sin(angle / 180f * 3.14f) * jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + pos.y;
				trans.localPosition = pos;
				SetTrackScale(pos);
				
				pos = moveRootTrans.localPosition;
				// With v 1600 and g 6400, t 0.25 gives 400 - 200 = 200 at the apex and t 0.5 gives
				// 0 again.
				pos.y = evade_fv_y * evade_fTime - ((0.5f * evade_fg) * evade_fTime * evade_fTime);
				moveRootTrans.localPosition = pos;
				SetSpriteDepth(true);
			}
			break;
		}
		case MonState.BREATH:
		{
			// A player next to the unit cancels the evade; otherwise WALK takes over and starts
			// the jump.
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
			else
			{
				// -1 means no attack chosen yet; with an enemy present but no player in contact,
				// SelectAttack rolls one.
				if(nextAttack == -1)
				{
					if(attackPossible)
					{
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
								SelectAttack();
							}
						}
					}
					else
					{
						if(enemy == null && !helloPlayer)
						{
							nextState = MonState.WALK;
						}
					}
				}
				else if(nextAttack == 1)
				{
					// The skill starts only after the bash ping has finished.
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
			}
			break;
		}
		case MonState.WALK:
		{
			if(evade)
			{
				if(!evadeJumping)
				{
					SetEvade();
				}
			}
			else
			{
				// enemy is tested as a Unity object, true when set and not destroyed.
				if(enemy || helloPlayer)
				{
					ChangeState(MonState.BREATH);
					return;
				}
				pos = trans.localPosition;
				if(pos.x <= 640 - 55 * targetCol && !idleOnce)
				{
					idleOnce = true;
					ChangeState(MonState.IDLE0);
				}
				else
				{
					pos.x = pos.x -  Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
					// Outside the "infinity" stage the walk stops at x -350.
					if(DataBase.Instance.selectstage != "infinity" && pos.x < -350)
					{
						pos.x = -350;
					}
					trans.localPosition = pos;
				}
			}
			break;
		}
		}
	}
	
	/// <summary>
	/// Places the unit at once, plays the "create" effect and starts HitAnimation.
	/// </summary>
	public override void SetPositionNow(Vector3 _pos, int _row, bool _reserv)
	{
		pos = _pos;
		row = _row;
		trans.localPosition = pos;
		SetSpriteDepth();
		SetTrack(row);
		SetEffect("create");
		StartCoroutine("HitAnimation");
		SetTrackScale(pos);
	}
	
	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		SetTrack(row);
		targetCol = _col;
		
		trans.localPosition = pos;
		SetSpriteDepth();
		
		// While airborne the track scale is not reset from the new position.
		if(state != MonState.AIRBORNE)
		{
			SetTrackScale(pos);
		}
	}
	
	/// <summary>
	/// Rolls the attack once per cycle: under the "_blitz" percentage and without NOSKILL it is the
	/// skill, otherwise the normal attack; a cycle already rolled just returns to BREATH.
	/// </summary>
	private void SelectAttack()
	{
		if(!nextAttackComplete)
		{
			rand = Random.Range(0,100);
			if(rand < DataBase.Instance.monHaveList[monNameStr + "_blitz"])
			{
				if(!IsBuff(UnitBuffType.NOSKILL))
				{
					nextAttack = 1;
				}
				else
				{
					nextAttack = 0;
				}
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
				// The skill is announced by a ping with 3 and BREATH, and BREATH starts SKILL0
				// when it ends.
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		}
		else
		{
			ChangeState(MonState.BREATH);
		}
		// Contact with the player is consumed here, so it must be seen again to force an attack.
		helloPlayer = false;
	}
	
	protected override void CheckAttack()
	{
		SelectAttack();
	}
	
	/// <summary>
	/// With a 300 distance, 300 / 800 = 0.375 is raised to 0.5 and jumpSpeed becomes 600; apex time
	/// is 0.25, a 100 rise gives 150 and is raised to 200, so g = 2*200/0.0625 = 6400 and v = 1600,
	/// landing after 0.5 s at 300.
	/// </summary>
	void SetEvade()
	{
		if(evadeJumping)
		{
			return;
		}
		
		jumpSpeed = 800f;
		evadeJumping = true;
		evade_startPos = trans.localPosition;
		evade_targetPos = evadePos;
		// The target x stays between -295 and 60 short of the gate for this row group, row / 3.
		if(evade_targetPos.x < -295)
		{
			evade_targetPos.x = -295;
		}
		else if(evade_targetPos.x > GameManager.Instance.gateXpos[row / 3] - 60)
		{
			evade_targetPos.x = GameManager.Instance.gateXpos[row / 3] - 60;
		}
		isSkillHit = false;
		
		angle = DataBase.Instance.GetAngle(evade_startPos, evade_targetPos);
		tempf = Vector3.Distance(evade_startPos, evade_targetPos);
		tempf = tempf / jumpSpeed;

		if(tempf <= 0.5f)
		{
			tempf = 0.5f;
			jumpSpeed = (Vector3.Distance(evade_startPos, evade_targetPos)) / tempf;
		}
		evade_fTime = 0f;
		evade_fmaxtime = tempf / 2f;
		// The same offset is added to both points, so only the height difference matters.
		Vector3 worldCenter = new Vector3(640f, -360f, 0f);
		Vector3 a = evade_targetPos + worldCenter;
		Vector3 b = evade_startPos + worldCenter;
		if(b.y > a.y)
		{
			evade_fmaxheight = (b.y - a.y) * 1.5f;
		}
		else
		{
			evade_fmaxheight = (a.y - b.y) * 1.5f;
		}
		if(evade_fmaxheight < 200f)
		{
			evade_fmaxheight = 200f;
		}
		
		evade_fheight = evade_fmaxheight;
		evade_fg = 2 * evade_fheight / (evade_fmaxtime * evade_fmaxtime);
		evade_fv_y = Mathf.Sqrt(2 * evade_fg * evade_fheight);
		ChangeState(MonState.JUMP);
	}

	/// <summary>
	/// Before normal damage, a hit may arm an evade jump when the "_jumpattack" roll passes, the
	/// stage is not "infinity", NOSKILL is absent and the unit is not locked.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		if(!evade)
		{
			if(DataBase.Instance.selectstage != "infinity")
			{
				rand = Random.Range(0,100);
				if(rand < DataBase.Instance.monHaveList[monNameStr + "_jumpattack"])
				{
					if(!IsBuff(UnitBuffType.NOSKILL))
					{
						if(state != MonState.JUMP && state != MonState.AIRBORNE && state != MonState.WAKE && state != MonState.KNOCKBACK && state != MonState.WATERBALL && state != MonState.STUN && state != MonState.ICICLE)
						{
							SetTrack();
							// Draws tracks 0 to 3 until one differs from the current track.
							while(true)
							{
								rand = Random.Range(0,4);
								if(rand != track)
								{
									break;
								}
							}
							
							evadePos.x = trans.localPosition.x;
							evadePos.y = GameManager.Instance.solidierTrackY[rand];
							evadePos.z = 0;
							
							evade = true;
							evadeJumping = false;
						}
					}
				}
			}
		}
		// Damage is applied whether or not an evade was armed.
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef,  _isBansa);
	}
}
