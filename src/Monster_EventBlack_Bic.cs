/*
 * Drives one large melee monster through a frame-counted state machine. OnceInit sets up sprites
 * and frame counts once, and Init resets the attack choice for each spawn. The AnimationLoop
 * coroutine advances a frame every loopTime seconds, lands the hit on the attack frame and starts
 * nextState when a cycle ends. Update walks the monster left until an enemy or player contact puts
 * it into BREATH, where SelectAttack rolls between a normal hit and a bash that first runs
 * SetSkillPing. Each ChangeX override sets stateStr, maxnum and nextState, and AnimationLoop reads
 * them to build sprite names and pick the following state.
 */
using System;
using System.Collections;
using UnityEngine;

public class Monster_EventBlack_Bic : BaseMonster
{
	/// <summary>
	/// Set once the walk has stopped at the targetCol line, so IDLE1 is entered only once per
	/// spawn; SetPositionNow sets it up front so that stop is skipped.
	/// </summary>
	private bool idleOnce;
	
	private float hitMove;
	
	/// <summary>
	/// Column given to SetPosition; Update turns it into the x where the walk pauses, 640 - 55 *
	/// targetCol.
	/// </summary>
	private int targetCol;
	
	private int createrow1;
	
	private int createrow2;
	
	public Monster_EventBlack_Bic()
	{
	}
	
	public override void OnceInit()
	{
		base.OnceInit();
		this.callCheckEnemy = true;
		this.searchXvalue = 200f;
		this.airType = "short";
		this.tribeType = UnitTribe.DEVIL;
		this.attackLength = "short";
		this.monNameStr = "devilblackbig";
		// Every material of the collection gets the tk2d/BlendVertexColor shader before both the
		// body and bash sprites are pointed at that same collection.
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.knockNextState = BaseUnit.MonState.WALK;
		// Frame counts are last frame indices: AnimationLoop wraps only once num goes past maxnum,
		// so a walk of 16 plays frames 0 to 16.
		this.attackCheckFrame = 8;
		this.walknum = 16;
		this.hitnum = 7;
		this.attacknum = 14;
		this.idlenum = 15;
		this.breathnum = 14;
		this.spriteWidth = 307;
		this.spriteHeight = 181;
		this.width = 175;
		this.height = 180;
		this.deadPos = new Vector3(-10f, 83f, 0f);
		base.gameObject.SetActive(false);
	}
	
	public override void Init()
	{
		base.Init();
		this.initloopTime = 0.05f;
		this.initSkillHit = true;
		// -1 means no attack is chosen yet; Update's BREATH case reads it to decide whether to
		// roll, wait for a bash, or strike.
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		this.idleOnce = false;
		AudioManager.Instance.Play(0x10, false, "voice", 3, -1, false, 0f);
	}
	
	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			// Frames advance once per loopTime seconds, so at 0.05 s a breath cycle of frames 0 to
			// 14 takes 0.75 s.
			yield return new WaitForSeconds(this.loopTime);
			this.num++;
			// Crowd-control states freeze on a held frame instead of cycling: airborne holds frame
			// 6 while airboneState is 0 and the last hit frame when it is 1, and the others hold
			// frame 6.
			if (this.state == BaseUnit.MonState.AIRBORNE)
			{
				if (this.num >= 6 && this.airboneState == 0)
				{
					this.num = 6;
				}
				if (this.num >= this.hitnum && this.airboneState == 1)
				{
					this.num = this.hitnum;
				}
			}
			if (this.state == BaseUnit.MonState.KNOCKBACK && this.num > 6)
			{
				this.num = 6;
			}
			if (this.state == BaseUnit.MonState.STUN && this.num > 6)
			{
				this.num = 6;
			}
			if (this.state == BaseUnit.MonState.ICICLE && this.num > 6)
			{
				this.num = 6;
			}
			if (this.state == BaseUnit.MonState.WATERBALL && this.num > 6)
			{
				this.num = 6;
			}
			// Wake holds frame 6 only while moveRootTrans is away from zero, so the get-up plays
			// on once the body is back at its root.
			if (this.state == BaseUnit.MonState.WAKE && this.num > 6 && this.moveRootTrans.localPosition != Vector3.zero)
			{
				this.num = 6;
			}
			// Damage lands on attackCheckFrame, not at the end of the cycle. A pending bash adds
			// the monSkillData bash value, and the cooldown and choice are reset so BREATH will
			// roll again.
			if (this.state == BaseUnit.MonState.ATTACK && this.num == this.attackCheckFrame)
			{
				AudioManager.Instance.Play(0x11, false, "voice", 3, -1, false, 0f);
				this.Attack((!this.bash) ? 0f : DataBase.Instance.monSkillData["bash"]);
				this.bash = false;
				this.attackPossible = false;
				this.SetAttackPossibleInit();
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			// When the cycle passes maxnum, the frame wraps to 0. HIT ignores nextState and
			// returns to WALK when no enemy is held, else to BREATH; every other state follows
			// nextState.
			if (this.num > this.maxnum)
			{
				this.num = 0;
				if (this.state == BaseUnit.MonState.HIT)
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
				else
				{
					this.ChangeState(this.nextState, false);
				}
			}
			// Sprite names are stateStr plus the frame index, e.g. "attack_8"; the bash overlay
			// shows the same frame while it is alive.
			this.thisSprite.SetSprite(this.stateStr + "_" + this.num);
			if (this.bashSpriteLife)
			{
				this.bashSprite.SetSprite(this.stateStr + "_" + this.num);
			}
		}
	}
	
	public override bool ChangeSkill0()
	{
		// Plays the idle animation with the bash overlay scaled up, then settles into BREATH;
		// Update enters this state when nextAttack is 2.
		this.ChangeStateInit();
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		this.isSkillHit = false;
		this.BashScaleUp();
		this.nextState = BaseUnit.MonState.BREATH;
		return true;
	}
	
	public override bool ChangeBreath()
	{
		this.ChangeStateInit();
		this.stateStr = "breath";
		this.maxnum = this.breathnum;
		this.nextState = BaseUnit.MonState.BREATH;
		return true;
	}
	
	public override bool ChangeWalk()
	{
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.nextState = BaseUnit.MonState.WALK;
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		return true;
	}
	
	public override bool ChangeKnockBack()
	{
		// Each of the six crowd-control states blocks a new reaction, so an airborne or stunned
		// monster cannot be thrown into another one; the following overrides repeat the same six
		// checks.
		if (this.state == BaseUnit.MonState.AIRBORNE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.KNOCKBACK)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WATERBALL)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.STUN)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		base.ChangeKnockBack();
		// The hit animation and the WAKE follow-up are assigned after the base call, so these are
		// the values left in place.
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WAKE;
		return true;
	}
	
	public override void HitSound()
	{
		AudioManager.Instance.Play(0x12, false, "voice", 3, -1, false, 0f);
	}
	
	public override bool ChangeHit()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.KNOCKBACK)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WATERBALL)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.STUN)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		// This BREATH is not used for HIT, since AnimationLoop picks WALK or BREATH itself when
		// the hit cycle ends.
		this.nextState = BaseUnit.MonState.BREATH;
		return true;
	}
	
	public override bool ChangeDead()
	{
		this.ChangeStateInit();
		base.ChangeDead();
		// Hiding the body sprite and disabling bodyCollider stop the dead monster from drawing or
		// colliding.
		this.thisSprite.gameObject.SetActive(false);
		this.bodyCollider.enabled = false;
		return true;
	}
	
	public override bool ChangeAttack()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.KNOCKBACK)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WATERBALL)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.STUN)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "attack";
		this.maxnum = this.attacknum;
		this.bash = false;
		// A bash chosen by SelectAttack (nextAttack 1) becomes the bash flag here, and
		// AnimationLoop uses it up on the attack frame.
		if (this.nextAttack == 1)
		{
			this.bash = true;
			this.BashScaleUp();
		}
		this.nextState = BaseUnit.MonState.BREATH;
		return true;
	}
	
	public override bool ChangeAirborne()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.KNOCKBACK)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WATERBALL)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.STUN)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WALK;
		// AirboneMove runs by name alongside the hit animation, which holds on AnimationLoop's
		// airborne frames before WALK follows.
		base.StartCoroutine("AirboneMove");
		return true;
	}
	
	public override bool ChangeStun()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.KNOCKBACK)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WATERBALL)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.STUN)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WAKE;
		return true;
	}
	
	public override bool ChangeIcicle()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.KNOCKBACK)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WATERBALL)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.STUN)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WAKE;
		return true;
	}
	
	public override bool ChangeWaterBall()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.KNOCKBACK)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.WATERBALL)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.STUN)
		{
			return false;
		}
		if (this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WAKE;
		return true;
	}
	
	public override bool ChangeWake()
	{
		// Only a repeat wake is refused, so wake can follow any crowd-control state.
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		this.ChangeStateInit();
		base.ChangeWake();
		return true;
	}
	
	private void Update()
	{
		base.BaseUpdate();
		switch (this.state)
		{
		case BaseUnit.MonState.WALK:
			// A held enemy or player contact stops the walk and hands control to the attack logic
			// in BREATH.
			if (this.enemy || this.helloPlayer)
			{
				this.ChangeState(BaseUnit.MonState.BREATH, false);
			}
			else
			{
				this.pos = this.trans.localPosition;
				// Example: targetCol 3 gives a stop line at x = 475. The first time x reaches it,
				// the monster switches to IDLE1, and idleOnce keeps later walks from stopping
				// there again.
				if (this.pos.x <= 640f - 55f * (float)this.targetCol && !this.idleOnce)
				{
					this.idleOnce = true;
					this.ChangeState(BaseUnit.MonState.IDLE1, false);
				}
				else
				{
					this.pos.x = this.pos.x - Time.deltaTime * this.speed * GameManager.Instance.gameTimeScale;
					// Outside the infinity stage the walk is clamped at x = -350.
					if (DataBase.Instance.selectstage != "infinity" && this.pos.x < -350f)
					{
						this.pos.x = -350f;
					}
					this.trans.localPosition = this.pos;
				}
			}
			break;
		case BaseUnit.MonState.BREATH:
			// With nothing chosen and the cooldown over, player contact attacks at once, no enemy
			// queues WALK after this breath cycle, and otherwise SelectAttack rolls. While cooling
			// down with nothing in reach, the monster walks at once.
			if (this.nextAttack == -1)
			{
				if (this.attackPossible)
				{
					if (this.helloPlayer)
					{
						this.ChangeState(BaseUnit.MonState.ATTACK, false);
					}
					else if (this.enemy == null)
					{
						this.nextState = BaseUnit.MonState.WALK;
					}
					else
					{
						this.SelectAttack();
					}
				}
				else if (this.enemy == null && !this.helloPlayer)
				{
					this.ChangeState(BaseUnit.MonState.WALK, false);
				}
			}
			else if (this.nextAttack == 1)
			{
				// A chosen bash waits for bashping to clear before attacking, and ChangeAttack
				// then sets the bash flag.
				if (!this.bashping)
				{
					this.ChangeState(BaseUnit.MonState.ATTACK, false);
				}
			}
			else if (this.nextAttack == 2)
			{
				if (!this.bashping)
				{
					this.ChangeState(BaseUnit.MonState.SKILL0, false);
				}
			}
			else if (this.nextAttack == 0 && this.attackPossible)
			{
				this.ChangeState(BaseUnit.MonState.ATTACK, false);
			}
			break;
		}
	}
	
	public override void SetPositionNow(Vector3 pos, int _row, int _colx)
	{
		// The passed position is discarded; x comes from _colx and y from the row's monTrackY
		// entry.
		pos = Vector3.zero;
		pos.x = (float)_colx;
		pos.y = GameManager.Instance.monTrackY[_row];
		this.row = _row;
		// With targetCol 0 and idleOnce true, a monster placed this way never makes the IDLE1
		// stop.
		this.targetCol = 0;
		this.idleOnce = true;
		this.trans.localPosition = pos;
		this.SetSpriteDepth(false, -1);
		this.SetTrack(this.row);
		this.SetEffect("dead", 0f, -9999);
		base.StartCoroutine("HitAnimation");
		this.SetTrackScale(pos);
	}
	
	public override void SetPosition(int _row, int _col)
	{
		this.pos = this.GetSetPos(_row, _col);
		this.row = _row;
		this.SetTrack(this.row);
		this.targetCol = _col;
		this.trans.localPosition = this.pos;
		this.SetSpriteDepth(false, -1);
		// Track scale is not applied while airborne.
		if (this.state != BaseUnit.MonState.AIRBORNE)
		{
			this.SetTrackScale(this.pos);
		}
	}
	
	private void SelectAttack()
	{
		// Rolls only when no choice is pending; otherwise it goes back to BREATH, where Update
		// carries out the pending choice.
		if (!this.nextAttackComplete)
		{
			this.rand = UnityEngine.Random.Range(0, 100);
			// The bash entry acts as a percent chance: with 30, rolls 0 to 29 pick the bash. A
			// NOSKILL buff forces the normal hit.
			if ((float)this.rand < DataBase.Instance.monHaveList[this.monNameStr + "_bash"] && !this.IsBuff(UnitBuffType.NOSKILL))
			{
				this.nextAttack = 1;
			}
			else
			{
				this.nextAttack = 0;
			}
			this.nextAttackComplete = true;
			switch (this.nextAttack)
			{
			case 0:
				if (this.attackPossible)
				{
					this.ChangeState(BaseUnit.MonState.ATTACK, false);
				}
				else
				{
					this.ChangeState(BaseUnit.MonState.BREATH, false);
				}
				break;
			case 1:
				// The bash first runs SetSkillPing with BREATH, and Update's BREATH case attacks
				// once bashping is false.
				this.SetSkillPing(3, BaseUnit.MonState.BREATH);
				break;
			}
		}
		else
		{
			this.ChangeState(BaseUnit.MonState.BREATH, false);
		}
		// Player contact is used up by every call, whichever branch ran.
		this.helloPlayer = false;
	}
	
	protected override void CheckAttack()
	{
		this.SelectAttack();
	}
}
