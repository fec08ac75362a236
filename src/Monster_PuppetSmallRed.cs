/*
 * A short-range puppet monster that walks left along its track until it meets an enemy or the
 * player, then alternates between breathing and attacking. The Change* overrides each set
 * stateStr, maxnum and nextState for the state being entered, and refuse entry while a reaction
 * state is active. AnimationLoop is a coroutine that advances the frame counter num once per
 * loopTime, lands the hit on a fixed attack frame, and moves to nextState when the animation runs
 * out. Update runs every frame and decides, in BREATH and WALK, when to attack, stop or move.
 */
using UnityEngine;
using System.Collections;

public class Monster_PuppetSmallRed : BaseMonster
{
	private float hitMove;

	public Monster_PuppetSmallRed()
	{
	}

	/// <summary>
	/// One-time setup: fixes the combat profile and frame counts, points both sprites at the shared
	/// collection, and leaves the object inactive until it is spawned.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();
		this.callCheckEnemy = true;
		this.searchXvalue = 85f;
		this.airType = "short";
		this.tribeType = UnitTribe.PUPPET;
		this.attackLength = "short";
		this.monNameStr = "puppetsmallred";
		// The collection comes from a shared dictionary entry, so this shader swap affects every
		// unit that draws from "monster_puppetsmallred".
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.knockNextState = BaseUnit.MonState.WALK;
		// The hit lands on frame 8 of the attack animation, which runs frames 0 to 16 because the
		// loop resets only once num exceeds attacknum.
		this.attackCheckFrame = 8;
		this.walknum = 15;
		this.hitnum = 9;
		this.attacknum = 16;
		this.breathnum = 19;
		this.spriteWidth = 78;
		this.spriteHeight = 108;
		this.thisSprite = this.moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		this.width = 114;
		this.height = 118;
		this.deadPos = new Vector3(-4f, 48f, 0f);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Per-spawn reset: shows the sprite at full white, re-enables the body collider and plays the
	/// spawn voice.
	/// </summary>
	public override void Init()
	{
		base.Init();
		this.initloopTime = 0.05f;
		this.initSkillHit = true;
		this.thisSprite.gameObject.SetActive(true);
		this.thisSprite.color = Color.white;
		this.bodyCollider.enabled = true;
		AudioManager.Instance.Play(40, false, "voice", 3, -1, false, 0f);
	}

	protected override IEnumerator AnimationLoop()
	{
		for (;;)
		{
			yield return new WaitForSeconds(this.loopTime);
			this.num++;
			// While airborne, the animation holds on frame 5 during airboneState 0 and on the last
			// hit frame during airboneState 1.
			if (this.state == BaseUnit.MonState.AIRBORNE)
			{
				if (this.num >= 5 && this.airboneState == 0)
				{
					this.num = 5;
				}
				if (this.num >= this.hitnum && this.airboneState == 1)
				{
					this.num = this.hitnum;
				}
			}
			// These reaction states freeze on frame 5, below hitnum 9, so the maxnum check below
			// never ends them; leaving them depends on other calls to ChangeState.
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
			// WAKE holds frame 5 only while moveRoot is still offset; once it is back at zero, the
			// animation plays on to its end.
			if (this.state == BaseUnit.MonState.WAKE && this.num > 5 && this.moveRootTrans.localPosition != Vector3.zero)
			{
				this.num = 5;
			}
			// The equality test fires the attack exactly once per pass through the animation. It
			// also clears any queued choice in nextAttack.
			if (this.state == BaseUnit.MonState.ATTACK && this.num == this.attackCheckFrame)
			{
				AudioManager.Instance.Play(0x29, false, "voice", 3, -1, false, 0f);
				this.Attack(0f);
				this.attackPossible = false;
				this.SetAttackPossibleInit();
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			// Example: in WALK with maxnum 15, frames 0 to 15 play; when num reaches 16 it resets
			// to 0 and ChangeState(WALK) restarts the walk.
			if (this.num > this.maxnum)
			{
				this.num = 0;
				this.SetAttackPossibleInit();
				// HIT ignores nextState: it goes back to walking when there is no enemy, and
				// otherwise to breathing.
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
			// Frame names are built as state plus index, for example "attack_8".
			this.thisSprite.SetSprite(this.stateStr + "_" + this.num);
		}
	}

	/// <summary>
	/// Returning false refuses the idle states, so this monster never idles.
	/// </summary>
	public override bool ChangeIdle0()
	{
		return false;
	}

	public override bool ChangeIdle1()
	{
		return false;
	}

	public override bool ChangeWalk()
	{
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		this.nextState = BaseUnit.MonState.WALK;
		return true;
	}

	public override bool ChangeKnockBack()
	{
		// A knockback can't interrupt one already in progress, or any other reaction state; false
		// tells the caller the change was refused.
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		base.ChangeKnockBack();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		// A knockback recovers through WAKE before walking again.
		this.nextState = BaseUnit.MonState.WAKE;
		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(0x2A, false, "voice", 3, -1, false, 0f);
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

	/// <summary>
	/// Death hides the sprite, stops collisions and credits one "puppetsmallred" kill.
	/// </summary>
	public override bool ChangeDead()
	{
		this.ChangeStateInit();
		base.ChangeDead();
		this.thisSprite.gameObject.SetActive(false);
		this.bodyCollider.enabled = false;
		GameManager.Instance.AddSupportHunt("puppetsmallred", 1);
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
		this.stateStr = "breath";
		this.maxnum = this.breathnum;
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
		// The airborne motion runs in the "AirboneMove" coroutine, started by name; afterwards the
		// monster resumes walking.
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
		return true;
	}

	public override bool ChangeWake()
	{
		// Refusing a repeat WAKE keeps a wake that is already running from restarting.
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
		this.BaseUpdate();
		switch (this.state)
		{
		case BaseUnit.MonState.BREATH:
			// When the attack is ready it fires at the player or an enemy; with neither, setting
			// nextState makes the breath animation end in WALK rather than loop.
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
					this.ChangeState(BaseUnit.MonState.ATTACK, false);
				}
			}
			break;
		case BaseUnit.MonState.WALK:
			if (this.enemy || this.helloPlayer)
			{
				this.ChangeState(BaseUnit.MonState.BREATH, false);
			}
			else
			{
				this.pos = this.trans.localPosition;
				// Movement is leftward and scales with game speed, for example speed 40, deltaTime
				// 0.02 and scale 1 move 0.8 units. Outside the infinity stage, x is clamped at
				// -350.
				this.pos.x -= Time.deltaTime * this.speed * GameManager.Instance.gameTimeScale;
				if (DataBase.Instance.selectstage != "infinity" && this.pos.x < -350f)
				{
					this.pos.x = -350f;
				}
				this.trans.localPosition = this.pos;
			}
			break;
		}
	}

	/// <summary>
	/// Places the monster on a column grid at once: x = 640 - col * 55 (col 2 gives 530), y from
	/// the row's track.
	/// </summary>
	public override void SetPositionNow(int _row, int _col)
	{
		this.pos = Vector3.zero;
		this.pos.x = 640 - _col * 55;
		this.pos.y = GameManager.Instance.monTrackY[_row];
		this.row = _row;
		this.SetTrack(this.row);
		this.trans.localPosition = this.pos;
		this.SetSpriteDepth(false, -1);
		this.SetTrackScale(this.pos);
	}

	public override void SetPosition(int _row, int _col)
	{
		this.pos = this.GetSetPos(_row, _col);
		this.row = _row;
		this.SetTrack(this.row);
		this.trans.localPosition = this.pos;
		this.SetSpriteDepth(false, -1);
		// Track scaling is skipped while airborne.
		if (this.state != BaseUnit.MonState.AIRBORNE)
		{
			this.SetTrackScale(this.pos);
		}
	}

	/// <summary>
	/// Records a plain attack choice (nextAttack 0) and attacks now if allowed, otherwise waits in
	/// BREATH.
	/// </summary>
	protected override void CheckAttack()
	{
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
}
