/*
 * Drives a flying goblin monster through a sprite-frame state machine: the AnimationLoop coroutine
 * advances frames and, when a state's animation ends, switches to nextState, while Update runs
 * per-frame behaviour for walking, breathing, showing and jumping. Hit rolls one random number
 * against cumulative thresholds and either flags a one-time call for two more of this monster or
 * flags an evasive jump to another track. A call passes through SHOW, which waits for the skill
 * ping to clear, then HIDE, whose finished animation spawns the pair. An evade passes through
 * BREATH or WALK into SetEvade, which plans a parabolic jump that Update plays out in JUMP.
 * Spawned wings arrive through SetPositionNow, which tweens them in from off screen and marks them
 * as having already called.
 */
using System.Collections;
using UnityEngine;

public class Monster_GoblinWing : BaseMonster
{
	/// <summary>
	/// Set by Hit when a call roll succeeds; BREATH or WALK consumes it once and switches to SHOW.
	/// </summary>
	private bool readyFriend;
	/// <summary>
	/// Limits calling to once per Init: Hit only sets readyFriend while this is false, and wings
	/// spawned through SetPositionNow start with it true, so they cannot call again.
	/// </summary>
	private bool callFriend;
	private float hitMove;
	/// <summary>
	/// Rows and x positions of the two wings spawned when the HIDE animation ends.
	/// </summary>
	private int createrow1;
	private int createrow2;
	private int createcol1;
	private int createcol2;
	/// <summary>
	/// Pending evade requested by Hit; cleared on landing, or by BREATH when helloPlayer is set.
	/// </summary>
	private bool evade;
	/// <summary>
	/// Entry tween used by SetPositionNow; FinishCall disables it when it completes.
	/// </summary>
	private TweenPosition tweenPos;
	private int per_friend;
	private int per_evade;
	/// <summary>
	/// Resting local position of the moving root, captured once in OnceInit; a jump ends when the
	/// arc height falls back to its y, and the root is then snapped back to it.
	/// </summary>
	private Vector3 beforeMovePos;
	/// <summary>
	/// True from SetEvade until the jump lands or a disabling state interrupts it, so WALK does not
	/// restart the jump on every frame.
	/// </summary>
	private bool evadeJumping;
	/// <summary>
	/// Direction of ground travel in degrees, from the jump's start toward its target.
	/// </summary>
	private float angle;
	/// <summary>
	/// Jump timing fields: elapsed time, half the total flight time, gravity, peak height and
	/// launch vertical speed; SetEvade derives them and Update consumes them.
	/// </summary>
	private float evade_fTime;
	private float evade_fmaxtime;
	private float evade_fg;
	private float evade_fheight;
	private float evade_fv_y;
	private float evade_fv_x;
	private float evade_fmaxheight;
	private Vector3 evade_startPos;
	private Vector3 evade_targetPos;
	/// <summary>
	/// Ground speed of the jump in units per second; SetEvade resets it to 800 and lowers it for
	/// short jumps.
	/// </summary>
	private float jumpSpeed = 800f;
	private Vector3 evadePos;

	public Monster_GoblinWing()
	{
	}

	public override void OnceInit()
	{
		base.OnceInit();
		this.callCheckEnemy = true;
		this.searchXvalue = 115f;
		this.airType = "air";
		this.tribeType = UnitTribe.GOBLIN;
		this.attackLength = "short";
		this.monNameStr = "goblinwing";
		// Switches every material of the shared sprite collection to the vertex-colour blend
		// shader before both sprites are given the collection.
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.knockNextState = BaseUnit.MonState.WALK;
		// The attack lands on frame 5; the counts below are the last frame index of each
		// animation, and AnimationLoop wraps when num passes it.
		this.attackCheckFrame = 5;
		this.walknum = 9;
		this.hitnum = 10;
		this.attacknum = 17;
		this.idlenum = 16;
		this.breathnum = 9;
		this.spriteWidth = 128;
		this.spriteHeight = 119;
		this.tweenPos = base.trans.GetComponent<TweenPosition>();
		this.beforeMovePos = this.moveRot.transform.localPosition;
		this.width = 151;
		this.height = 169;
		this.deadPos = new Vector3(-2f, 40f, 0f);
		// Percent chances from the shared table, stored as cumulative thresholds for one roll in
		// Hit: with 10 for calling and 15 for evading, per_evade is 25, so rolls 0–9 call, 10–24
		// evade and 25–99 do neither.
		this.per_friend = (int)DataBase.Instance.monHaveList[this.monNameStr + "_callwing"];
		this.per_evade = this.per_friend + (int)DataBase.Instance.monHaveList[this.monNameStr + "_jumpevade"];
		base.gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();
		this.initloopTime = 0.05f;
		this.initSkillHit = true;
		this.tweenPos.enabled = false;
		// Each Init starts with no pending call or evade and with one call available.
		this.readyFriend = false;
		this.callFriend = false;
		this.evade = false;
		this.evadeJumping = false;
		// A zero-duration tween from and to zero snaps the rotation root back to facing forward,
		// undoing the 180-degree turn made in SHOW.
		this.moveRot.ResetToBeginning();
		this.moveRot.from = new Vector3(0f, 0f, 0f);
		this.moveRot.to = new Vector3(0f, 0f, 0f);
		this.moveRot.duration = 0f;
		this.moveRot.PlayForward();
		AudioManager.Instance.Play(24, false, "voice", 3, -1, false, 0f);
	}

	protected override IEnumerator AnimationLoop()
	{
		for (;;)
		{
			// Frames advance every loopTime seconds; num is the frame index used in the sprite
			// name.
			yield return new WaitForSeconds(this.loopTime);
			this.num++;
			if (this.state == BaseUnit.MonState.AIRBORNE)
			{
				// While airborne the frame holds at 5 while airboneState is 0, and at the last hit
				// frame while it is 1.
				if (this.num >= 5 && this.airboneState == 0)
				{
					this.num = 5;
				}
				if (this.num >= this.hitnum && this.airboneState == 1)
				{
					this.num = this.hitnum;
				}
			}
			// Disabling states freeze on frame 5 until another state replaces them; WAKE holds
			// only while the moving root is still away from its zero position.
			if (this.state == BaseUnit.MonState.KNOCKBACK && this.num > 5)
			{
				this.num = 5;
			}
			if (this.state == BaseUnit.MonState.STUN && this.num > 5)
			{
				this.num = 5;
			}
			if (this.state == BaseUnit.MonState.ICICLE && this.num > 5)
			{
				this.num = 5;
			}
			if (this.state == BaseUnit.MonState.WATERBALL && this.num > 5)
			{
				this.num = 5;
			}
			if (this.state == BaseUnit.MonState.WAKE && this.num > 5 && this.moveRootTrans.localPosition != Vector3.zero)
			{
				this.num = 5;
			}
			// The hit lands exactly once per attack animation, on attackCheckFrame, and the
			// pending attack is cleared.
			if (this.state == BaseUnit.MonState.ATTACK && this.num == this.attackCheckFrame)
			{
				AudioManager.Instance.Play(25, false, "voice", 3, -1, false, 0f);
				this.Attack(0f);
				this.SetAttackPossibleInit();
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			if (this.num > this.maxnum)
			{
				this.num = 0;
				this.SetAttackPossibleInit();
				// A plain hit returns to WALK with no enemy, or to BREATH with one. With an evade
				// pending it falls through to nextState, which is BREATH, and BREATH then routes
				// on to the evade.
				if (this.state == BaseUnit.MonState.HIT && !this.evade)
				{
					if (this.enemy == null)
					{
						this.ChangeState(BaseUnit.MonState.WALK, false);
					}
					else
					{
						this.ChangeState(BaseUnit.MonState.BREATH, false);
					}
				}
				else if (this.state == BaseUnit.MonState.HIDE)
				{
					// Ending HIDE spawns the called pair: rotation is snapped back to forward, and
					// the current row and x are read.
					this.moveRot.ResetToBeginning();
					this.moveRot.from = new Vector3(0f, 0f, 0f);
					this.moveRot.to = new Vector3(0f, 0f, 0f);
					this.moveRot.duration = 0f;
					this.moveRot.PlayForward();
					this.pos = this.trans.localPosition;
					this.SetTrack();
					// Rows are grouped in threes per track, and the pair fills the other two rows
					// of the caller's group. For a middle row, one wing goes above and one below,
					// both at x + 55: row 4 at x 100 spawns rows 3 and 5 at x 155.
					if (this.row == 1 || this.row == 4 || this.row == 7 || this.row == 10)
					{
						this.createrow1 = this.row - 1;
						this.createcol1 = (int)this.pos.x + 55;
						this.createrow2 = this.row + 1;
						this.createcol2 = (int)this.pos.x + 55;
					}
					else if (this.row == 0 || this.row == 3 || this.row == 6 || this.row == 9)
					{
						// For the first row of a group, the two rows below get x + 55 and x + 110,
						// each raised to at least -350: row 3 at x -420 gives row 4 at -350 and
						// row 5 at -310.
						this.createrow1 = this.row + 1;
						this.createcol1 = (int)this.pos.x + 55;
						if (this.createcol1 < -350)
						{
							this.createcol1 = -350;
						}
						this.createrow2 = this.row + 2;
						this.createcol2 = (int)this.pos.x + 110;
						if (this.createcol2 < -350)
						{
							this.createcol2 = -350;
						}
					}
					else if (this.row == 2 || this.row == 5 || this.row == 8 || this.row == 11)
					{
						// For the last row of a group, the two rows above get x - 55 and x - 110,
						// each capped at the track's gate x minus half the sprite width (64): row
						// 5 at x 100, far from the gate, gives row 4 at 45 and row 3 at -10.
						this.createrow1 = this.row - 1;
						this.createcol1 = (int)this.pos.x - 55;
						if (this.createcol1 > (int)GameManager.Instance.gateXpos[this.track] - this.spriteWidth / 2)
						{
							this.createcol1 = (int)GameManager.Instance.gateXpos[this.track] - this.spriteWidth / 2;
						}
						this.createrow2 = this.row - 2;
						this.createcol2 = (int)this.pos.x - 110;
						if (this.createcol2 > (int)GameManager.Instance.gateXpos[this.track] - this.spriteWidth / 2)
						{
							this.createcol2 = (int)GameManager.Instance.gateXpos[this.track] - this.spriteWidth / 2;
						}
					}
					// In the infinity stage the pair goes to rows 0 and 2 at the AI track heights
					// and level 30; otherwise they use the computed rows, those rows' track
					// heights and the stage's level for this monster.
					if (DataBase.Instance.selectstage == "infinity")
					{
						MonsterManager.Instance.CreateMonster("monster_goblinwing", new Vector3((float)this.createcol1, (float)GameManager.Instance.aisolidierTrack[0], 0f), 0, false, 30);
						MonsterManager.Instance.CreateMonster("monster_goblinwing", new Vector3((float)this.createcol2, (float)GameManager.Instance.aisolidierTrack[2], 0f), 2, false, 30);
					}
					else
					{
						MonsterManager.Instance.CreateMonster("monster_goblinwing", new Vector3((float)this.createcol1, GameManager.Instance.monTrackY[this.createrow1], 0f), this.createrow1, false, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_goblinwing"]]);
						MonsterManager.Instance.CreateMonster("monster_goblinwing", new Vector3((float)this.createcol2, GameManager.Instance.monTrackY[this.createrow2], 0f), this.createrow2, false, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_goblinwing"]]);
					}
					// After spawning, the caller drops any pending attack and continues in BREATH.
					this.nextAttack = -1;
					this.nextAttackComplete = false;
					this.ChangeState(BaseUnit.MonState.BREATH, false);
				}
				else
				{
					this.ChangeState(this.nextState, false);
				}
			}
			// Sprite names are the state's prefix plus the frame, such as walk_3; the bash sprite
			// mirrors the frames only during HIDE.
			this.thisSprite.SetSprite(this.stateStr + "_" + this.num);
			if (this.state == BaseUnit.MonState.HIDE)
			{
				this.bashSprite.SetSprite(this.stateStr + "_" + this.num);
			}
		}
	}

	/// <summary>
	/// Each Change method sets the sprite prefix, the last frame and the state AnimationLoop moves
	/// to when the animation ends; returning false refuses the change.
	/// </summary>
	public override bool ChangeIdle0()
	{
		this.ChangeStateInit();
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		this.nextState = BaseUnit.MonState.WALK;
		return true;
	}

	/// <summary>
	/// Loops the walk animation in IDLE1, which an entering wing holds while its entry tween runs.
	/// </summary>
	public override bool ChangeIdle1()
	{
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.nextState = BaseUnit.MonState.IDLE1;
		return true;
	}

	public override bool ChangeIdle2()
	{
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.isSkillHit = false;
		this.nextState = BaseUnit.MonState.IDLE2;
		return true;
	}

	public override bool ChangeJump()
	{
		// Refused while already jumping or in a disabling state; the jump loops the walk animation
		// until Update lands it.
		if (this.state == BaseUnit.MonState.JUMP || this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.isSkillHit = false;
		this.tempEgnoreAirborn = true;
		this.nextState = BaseUnit.MonState.JUMP;
		return true;
	}

	public override bool ChangeWalk()
	{
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		// Resets facing, clears any pending attack and any jump in progress, then re-reads the
		// track and sprite depth.
		this.moveRot.ResetToBeginning();
		this.moveRot.from = Vector3.zero;
		this.moveRot.to = Vector3.zero;
		this.moveRot.duration = 0f;
		this.moveRot.PlayForward();
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		this.nextState = BaseUnit.MonState.WALK;
		this.evadeJumping = false;
		this.SetTrack();
		this.SetSpriteDepth(false, -1);
		return true;
	}

	public override bool ChangeKnockBack()
	{
		// Disabling states cannot interrupt one another; knockback recovers through WAKE.
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		base.ChangeKnockBack();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WAKE;
		this.evadeJumping = false;
		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(26, false, "voice", 3, -1, false, 0f);
	}

	public override bool ChangeHit()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.BREATH;
		return true;
	}

	public override bool ChangeShow()
	{
		this.ChangeStateInit();
		this.isSkillHit = false;
		// Turns the wing 180 degrees at once and starts a skill ping; Update moves on to HIDE once
		// the ping clears.
		this.moveRot.ResetToBeginning();
		this.moveRot.from = new Vector3(0f, 0f, 0f);
		this.moveRot.to = new Vector3(0f, 180f, 0f);
		this.moveRot.duration = 0f;
		this.moveRot.PlayForward();
		this.SetSkillPing(3, BaseUnit.MonState.NONE);
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.nextState = BaseUnit.MonState.SHOW;
		return true;
	}

	public override bool ChangeHide()
	{
		this.ChangeStateInit();
		this.isSkillHit = false;
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		// The bash sprite is shown and scaled up while the idle animation plays; the end of this
		// animation is handled in AnimationLoop, which spawns the pair and goes to BREATH.
		this.bashSprite.gameObject.SetActive(true);
		this.BashScaleUp();
		this.nextState = BaseUnit.MonState.WALK;
		return true;
	}

	public override bool ChangeDead()
	{
		this.ChangeStateInit();
		base.ChangeDead();
		this.thisSprite.gameObject.SetActive(false);
		this.bodyCollider.enabled = false;
		this.evadeJumping = false;
		// Reports one goblinwing to AddSupportHunt on death.
		GameManager.Instance.AddSupportHunt("goblinwing", 1);
		return true;
	}

	public override bool ChangeAttack()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "attack";
		this.maxnum = this.attacknum;
		this.nextState = BaseUnit.MonState.BREATH;
		return true;
	}

	public override bool ChangeBreath()
	{
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.nextState = BaseUnit.MonState.BREATH;
		return true;
	}

	public override bool ChangeAirborne()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WALK;
		this.evadeJumping = false;
		// The airborne flight runs in the AirboneMove coroutine, started by name, while the hit
		// frames play; afterwards the wing returns to WALK.
		base.StartCoroutine("AirboneMove");
		return true;
	}

	public override bool ChangeStun()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WAKE;
		this.evadeJumping = false;
		return true;
	}

	public override bool ChangeIcicle()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WAKE;
		this.evadeJumping = false;
		return true;
	}

	public override bool ChangeWaterBall()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WAKE;
		this.evadeJumping = false;
		return true;
	}

	public override bool ChangeWake()
	{
		// Only a repeated WAKE is refused, so wake can follow any disabling state.
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		this.ChangeStateInit();
		base.ChangeWake();
		this.evadeJumping = false;
		return true;
	}

	private void Update()
	{
		this.BaseUpdate();
		BaseUnit.MonState monState = this.state;
		switch (monState)
		{
		case BaseUnit.MonState.SHOW:
			// SHOW ends as soon as the skill ping started by ChangeShow is no longer active.
			if (!this.bashping)
			{
				this.ChangeState(BaseUnit.MonState.HIDE, false);
			}
			break;
		case BaseUnit.MonState.JUMP:
			// Landing: once past the peak time and with the arc height back at the rest height,
			// the wing snaps onto the target and the rest position, clears the evade and walks.
			if (this.evade_fTime > this.evade_fmaxtime && this.moveRootTrans.localPosition.y <= this.beforeMovePos.y)
			{
				this.SetTrack();
				this.SetSpriteDepth(false, -1);
				this.trans.localPosition = this.evade_targetPos;
				this.moveRootTrans.localPosition = this.beforeMovePos;
				this.evade = false;
				this.evadeJumping = false;
				this.ChangeState(BaseUnit.MonState.WALK, false);
			}
			else
			{
				this.isSkillHit = false;
				this.evade_fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
				this.pos = this.trans.localPosition;
				// Ground position moves along angle at jumpSpeed, scaled by game speed; degrees
				// are turned to radians using 3.14.
				this.pos.x = (Mathf.Cos(this.angle / 180f * 3.14f) * this.jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + this.pos.x);
				this.pos.y = (Mathf.Sin(this.angle / 180f * 3.14f) * this.jumpSpeed * Time.deltaTime * GameManager.Instance.gameTimeScale + this.pos.y);
				this.trans.localPosition = this.pos;
				this.SetTrackScale(this.pos);
				this.pos = this.moveRootTrans.localPosition;
				// Height is the ballistic arc v·t − ½g·t², applied to the moving root separately
				// from ground travel.
				this.pos.y = (this.evade_fv_y * this.evade_fTime - 0.5f * this.evade_fg * this.evade_fTime * this.evade_fTime);
				this.moveRootTrans.localPosition = this.pos;
				this.SetTrack();
				this.SetSpriteDepth(true, -1);
			}
			break;
		case BaseUnit.MonState.BREATH:
			// An evade is started from WALK, but if the player is in contact the evade is dropped
			// instead.
			if (this.evade)
			{
				if (this.helloPlayer)
				{
					this.evade = false;
				}
				else
				{
					this.ChangeState(BaseUnit.MonState.WALK, false);
					break;
				}
			}
			// Calling takes priority over attacking.
			if (this.readyFriend)
			{
				this.readyFriend = false;
				this.ChangeState(BaseUnit.MonState.SHOW, false);
			}
			else if (this.attackPossible)
			{
				if (this.helloPlayer)
				{
					this.ChangeState(BaseUnit.MonState.ATTACK, false);
				}
				else if (this.enemy == null)
				{
					// With no target, the current breath animation finishes and the wing then
					// walks.
					this.nextState = BaseUnit.MonState.WALK;
				}
				else
				{
					this.ChangeState(BaseUnit.MonState.ATTACK, false);
				}
			}
			else if (this.enemy == null && !this.helloPlayer)
			{
				// Not ready to attack and with nothing to fight, the wing walks on.
				this.ChangeState(BaseUnit.MonState.WALK, false);
			}
			break;
		case BaseUnit.MonState.WALK:
			if (this.evade)
			{
				// The guard sets the jump up only once; SetEvade switches the state to JUMP.
				if (!this.evadeJumping)
				{
					this.SetEvade();
				}
				this.SetTrack();
				this.SetSpriteDepth(true, -1);
			}
			else if (this.enemy || this.helloPlayer)
			{
				this.ChangeState(BaseUnit.MonState.BREATH, false);
			}
			else if (this.readyFriend)
			{
				this.readyFriend = false;
				this.ChangeState(BaseUnit.MonState.SHOW, false);
			}
			else
			{
				// Walks left by speed per second, scaled by game speed; outside infinity, x stops
				// at -350.
				this.pos = this.trans.localPosition;
				this.pos.x -= Time.deltaTime * this.speed * GameManager.Instance.gameTimeScale;
				if (DataBase.Instance.selectstage != "infinity" && this.pos.x < -350f)
				{
					this.pos.x = -350f;
				}
				this.trans.localPosition = this.pos;
			}
			break;
		case BaseUnit.MonState.IDLE1:
			this.pos = this.trans.localPosition;
			// Sorting order 360 − y draws lower wings in front: y 100 gives 260, and y 200 gives
			// 160.
			this.thisSprite.SortingOrder = 360 - (int)this.pos.y;
			this.SetTrackScale(this.pos);
			break;
		}
	}

	/// <summary>
	/// Tween finish callback named in SetPositionNow; clearing the name keeps a later use of the
	/// tween from calling it again.
	/// </summary>
	private void FinishCall()
	{
		this.tweenPos.enabled = false;
		this.tweenPos.callWhenFinished = string.Empty;
		this.ChangeState(BaseUnit.MonState.WALK, false);
	}

	public override void SetPositionNow(Vector3 _pos, int _row, bool _reserv)
	{
		Vector3 a;
		if (DataBase.Instance.selectstage == "infinity")
		{
			this.trans.localPosition = new Vector3(GameManager.Instance.dragMng.maxX + 200f, 500f, 0f);
			a = new Vector3(GameManager.Instance.dragMng.maxX + 200f, 500f, 0f);
		}
		else
		{
			this.trans.localPosition = new Vector3(700f, 500f, 0f);
			a = new Vector3(700f, 500f, 0f);
		}
		// The passed position is replaced by the row's slot at column 0; the wing starts at x 700
		// (or 200 past the drag maximum in infinity), y 500, and tweens there over 1.5 seconds.
		_pos = this.GetSetPos(_row, 0);
		this.SetSpriteDepth(false, -1);
		this.tweenPos.ResetToBeginning();
		this.tweenPos.from = a;
		this.tweenPos.to = _pos;
		this.tweenPos.duration = 1.5f;
		this.tweenPos.eventReceiver = base.gameObject;
		this.tweenPos.callWhenFinished = "FinishCall";
		this.tweenPos.PlayForward();
		this.row = _row;
		// Spawned wings cannot call more wings.
		this.callFriend = true;
		this.SetTrack(this.row);
		this.SetTrackScale(this.pos);
		this.SetTrack();
		// Holds IDLE1 until FinishCall switches the wing to WALK.
		this.ChangeState(BaseUnit.MonState.IDLE1, false);
	}

	public override void SetPosition(int _row, int _col)
	{
		this.pos = this.GetSetPos(_row, _col);
		this.row = _row;
		this.SetTrack(this.row);
		this.trans.localPosition = this.pos;
		this.SetSpriteDepth(false, -1);
		// Scale is left alone while airborne.
		if (this.state != BaseUnit.MonState.AIRBORNE)
		{
			this.SetTrackScale(this.pos);
		}
	}

	protected override void CheckAttack()
	{
		// Attacks now if possible, otherwise waits in BREATH.
		this.nextAttack = 0;
		if (this.attackPossible)
		{
			this.ChangeState(BaseUnit.MonState.ATTACK, false);
		}
		else
		{
			this.ChangeState(BaseUnit.MonState.BREATH, false);
		}
	}

	private void SetEvade()
	{
		if (this.evadeJumping)
		{
			return;
		}
		// Plans the evade jump: clamps the target x, derives travel time from distance and
		// jumpSpeed, then picks an arc whose height returns to zero as ground travel ends.
		this.SetTrack();
		this.jumpSpeed = 800f;
		this.evadeJumping = true;
		this.evade_startPos = this.trans.localPosition;
		this.evade_targetPos = this.evadePos;
		// Target x is kept between -295 and 60 short of the gate of track row / 3.
		if (this.evade_targetPos.x < -295f)
		{
			this.evade_targetPos.x = -295f;
		}
		else if (this.evade_targetPos.x > GameManager.Instance.gateXpos[this.row / 3] - 60f)
		{
			this.evade_targetPos.x = GameManager.Instance.gateXpos[this.row / 3] - 60f;
		}
		this.isSkillHit = false;
		this.angle = DataBase.Instance.GetAngle(this.evade_startPos, this.evade_targetPos);
		this.tempf = Vector3.Distance(this.evade_startPos, this.evade_targetPos);
		this.tempf /= this.jumpSpeed;
		// Jumps shorter than 0.5 seconds are stretched to 0.5 by slowing down: a distance of 100
		// gives 0.125 seconds, so tempf becomes 0.5 and jumpSpeed becomes 200.
		if (this.tempf <= 0.5f)
		{
			this.tempf = 0.5f;
			this.jumpSpeed = Vector3.Distance(this.evade_startPos, this.evade_targetPos) / this.tempf;
		}
		this.evade_fTime = 0f;
		// Peak time is half the flight, so the arc lands just as ground travel finishes.
		this.evade_fmaxtime = this.tempf / 2f;
		// The shared offset cancels in the vertical difference; peak height is 1.5 times the
		// vertical distance, with a minimum of 200.
		Vector3 b = new Vector3(640f, -360f, 0f);
		Vector3 vector = this.evade_targetPos + b;
		Vector3 vector2 = this.evade_startPos + b;
		if (vector2.y > vector.y)
		{
			this.evade_fmaxheight = (vector2.y - vector.y) * 1.5f;
		}
		else
		{
			this.evade_fmaxheight = (vector.y - vector2.y) * 1.5f;
		}
		if (this.evade_fmaxheight < 200f)
		{
			this.evade_fmaxheight = 200f;
		}
		this.evade_fheight = this.evade_fmaxheight;
		// g = 2h/T² and v = √(2gh) = 2h/T put the peak h at t = T and the landing at 2T. For a
		// distance of 800: total time 1 second, T 0.5, h 200, so g is 1600 and v is 800.
		this.evade_fg = 2f * this.evade_fheight / (this.evade_fmaxtime * this.evade_fmaxtime);
		this.evade_fv_y = Mathf.Sqrt(2f * this.evade_fg * this.evade_fheight);
		this.ChangeState(BaseUnit.MonState.JUMP, false);
	}

	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		// One roll in 0–99 picks at most one reaction. A roll below per_friend takes the call
		// branch even when a call was already made, so such a roll neither calls nor evades.
		this.rand = Random.Range(0, 100);
		if (this.rand < this.per_friend && !this.IsBuff(UnitBuffType.NOSKILL))
		{
			if (!this.callFriend)
			{
				this.callFriend = true;
				this.readyFriend = true;
			}
		}
		else if (this.rand < this.per_evade && !this.evade && !this.IsBuff(UnitBuffType.NOSKILL) && DataBase.Instance.selectstage != "infinity" && this.state != BaseUnit.MonState.JUMP && this.state != BaseUnit.MonState.AIRBORNE && this.state != BaseUnit.MonState.WAKE && this.state != BaseUnit.MonState.KNOCKBACK && this.state != BaseUnit.MonState.WATERBALL && this.state != BaseUnit.MonState.STUN && this.state != BaseUnit.MonState.ICICLE)
		{
			// No evade is flagged in infinity, while already evading, jumping or in a disabling
			// state, or under NOSKILL.
			this.SetTrack();
			// Redraws among tracks 0–3 until the draw differs from the current track; the target
			// keeps the current x at that track's soldier height.
			for (;;)
			{
				this.rand = Random.Range(0, 4);
				if (this.rand != this.track)
				{
					break;
				}
			}
			this.evadePos.x = this.trans.localPosition.x;
			this.evadePos.y = GameManager.Instance.solidierTrackY[this.rand];
			this.evadePos.z = 0f;
			this.evade = true;
			this.evadeJumping = false;
		}
		// Damage is applied after the reaction roll in every case.
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}
}
