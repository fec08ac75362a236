/*
 * Drives a smaller ranged monster that walks left until a soldier on its track comes within
 * attackrange, then rolls between a thrown attack and a bash. The throw goes through IDLE0: an
 * effect taken from throwMng is watched until it reports it may attack or was cancelled. The bash
 * goes through SetSkillPing and BREATH. AnimationLoop advances frames, fires a circle or straight
 * bullet on the attack frame according to nextAttack, and starts nextState at the end of each
 * cycle. Reaction states call InitActive to drop a pending throw, stop tweened movement and forget
 * targets. SetEvade and FinishEvade move the monster by three rows with a TweenPosition while
 * evade is set.
 */
using System;
using System.Collections;
using UnityEngine;

public class Monster_EventBlack_Small : BaseMonster
{
	/// <summary>
	/// Live throw effect taken from throwMng during IDLE0, or null when none is pending.
	/// </summary>
	private GameObject childEffect;
	
	private Monster_GoblinThrowEffect childEffectScript;
	
	/// <summary>
	/// Row the evade tween heads for; SetEvade shifts it by 3 from its current value.
	/// </summary>
	private int targetRow;
	
	private int targetCol;
	
	private TweenPosition tweenPos;
	
	/// <summary>
	/// Aim point for the bullet fired on the attack frame, with its z folded into y before use.
	/// </summary>
	private Vector3 searchAttackPos;
	
	/// <summary>
	/// While set, WALK runs the evade jump instead of walking or attacking; FinishEvade clears it.
	/// </summary>
	private bool evade;
	
	private float targetX;
	
	private float targetY;
	
	private bool isRevival;
	
	private int per_ice;
	
	private int per_poison;
	
	/// <summary>
	/// Upper bound of the bash band for the 0 to 99 roll in SelectAttackType.
	/// </summary>
	private int per_bash;
	
	private Bullet_Circle bulletCircle;
	
	private Bullet_Straight bulletStraight;
	
	/// <summary>
	/// True while an evade tween runs, so SetEvade starts only one jump at a time.
	/// </summary>
	private bool evadeJumping;
	
	public Monster_EventBlack_Small()
	{
	}
	
	public override void OnceInit()
	{
		base.OnceInit();
		this.callCheckEnemy = false;
		this.airType = "short";
		this.tribeType = UnitTribe.DEVIL;
		this.attackLength = "long";
		this.monNameStr = "devilblacksmall";
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.knockNextState = BaseUnit.MonState.WALK;
		this.attackCheckFrame = 9;
		this.walknum = 20;
		this.hitnum = 7;
		this.attacknum = 17;
		this.idlenum = 15;
		this.breathnum = 14;
		this.spriteWidth = 307;
		this.spriteHeight = 181;
		// The TweenPosition on this object moves the monster during evades and pins it at its
		// spawn point.
		this.tweenPos = base.GetComponent<TweenPosition>();
		this.width = 175;
		this.height = 180;
		// per_poison is added before the bash chance, making per_bash a running bound: with
		// per_poison 0 and a bash value of 25, rolls 0 to 24 pick the bash.
		this.per_bash = this.per_poison + (int)DataBase.Instance.monHaveList[this.monNameStr + "_bash"];
		this.deadPos = new Vector3(-21f, 60f, 0f);
		base.gameObject.SetActive(false);
	}
	
	public override void Init()
	{
		base.Init();
		this.initSkillHit = false;
		this.initloopTime = 0.05f;
		this.isRevival = false;
		// isSkillHit starts true; ChangeWalk sets it again and only SetEvade clears it.
		this.isSkillHit = true;
		this.evade = false;
		this.evadeJumping = false;
		this.childEffect = null;
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		AudioManager.Instance.Play(0x10, false, "voice", 3, -1, false, 0f);
	}
	
	public override void SetPositionNow(Vector3 _pos, int _row, bool _reserv)
	{
		// The reserve flag is kept as isRevival.
		this.isRevival = _reserv;
		this.pos = _pos;
		this.row = _row;
		this.targetRow = _row;
		this.SetTrack(this.row);
		// The rotation tween is reset to zero with zero duration, so the sprite is upright at
		// once.
		this.moveRot.ResetToBeginning();
		this.moveRot.from = new Vector3(0f, 0f, 0f);
		this.moveRot.to = new Vector3(0f, 0f, 0f);
		this.moveRot.duration = 0f;
		this.moveRot.PlayForward();
		this.trans.localPosition = this.pos;
		this.SetSpriteDepth(false, -1);
		// A zero-length tween from and to the spawn point replaces any tween still running, so the
		// monster stays where it was placed.
		this.tweenPos.ResetToBeginning();
		this.tweenPos.from = this.pos;
		this.tweenPos.to = this.pos;
		this.tweenPos.duration = 0f;
		this.tweenPos.PlayForward();
		// The walk animation is set directly, without going through ChangeState.
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.thisSprite.gameObject.SetActive(true);
		this.SetTrackScale(this.pos);
	}
	
	public override void SetPosition(int _row, int _col)
	{
		this.pos = this.GetSetPos(_row, _col);
		this.row = _row;
		this.targetRow = _row;
		this.targetCol = _col;
		this.SetTrack(this.row);
		this.moveRot.ResetToBeginning();
		this.moveRot.from = new Vector3(0f, 0f, 0f);
		this.moveRot.to = new Vector3(0f, 0f, 0f);
		this.moveRot.duration = 0f;
		this.moveRot.PlayForward();
		this.trans.localPosition = this.pos;
		this.SetSpriteDepth(false, -1);
		this.tweenPos.ResetToBeginning();
		this.tweenPos.from = this.pos;
		this.tweenPos.to = this.pos;
		// From and to are equal, so whatever tempf holds, the tween only holds the spawn position.
		this.tweenPos.duration = this.tempf;
		this.tweenPos.PlayForward();
		this.thisSprite.gameObject.SetActive(true);
		this.SetTrackScale(this.pos);
	}
	
	private void InitActive()
	{
		// A pending throw effect gets Click before the reference is dropped.
		if (this.childEffect != null)
		{
			this.childEffectScript.Click();
			this.childEffect = null;
		}
		this.pos = this.trans.localPosition;
		// Disabling tweenPos stops an evade jump part-way, pos having just taken the spot where it
		// stopped; evadeJumping is cleared so a later evade can start.
		this.tweenPos.enabled = false;
		this.StopBash();
		this.evadeJumping = false;
		// Targets and player contact are forgotten, so after recovery the walk searches afresh.
		this.ClearEnemy();
		this.helloPlayer = false;
	}
	
	public override bool ChangeIdle0()
	{
		this.ChangeStateInit();
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		// IDLE0 loops on itself; Update leaves it when the throw effect resolves.
		this.nextState = BaseUnit.MonState.IDLE0;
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
		// Walking restores isSkillHit, and the attack choice is reset so the next soldier in range
		// triggers a new roll.
		this.isSkillHit = true;
		this.nextState = BaseUnit.MonState.WALK;
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		this.SetTrack();
		this.SetSpriteDepth(false, -1);
		return true;
	}
	
	public override bool ChangeKnockBack()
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
		base.ChangeKnockBack();
		// Knockback reuses the walk animation instead of hit, then goes to WAKE.
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.nextState = BaseUnit.MonState.WAKE;
		this.InitActive();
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
		// A hit stops any evade tween where it is, and the monster returns straight to WALK.
		this.tweenPos.enabled = false;
		this.nextState = BaseUnit.MonState.WALK;
		return true;
	}
	
	public override bool ChangeDead()
	{
		this.ChangeStateInit();
		base.ChangeDead();
		this.thisSprite.gameObject.SetActive(false);
		this.bodyCollider.enabled = false;
		this.InitActive();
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
		if (this.nextAttack == 3)
		{
			this.BashScaleUp();
		}
		// The choice flag is cleared here, and the shot on frame 9 also resets nextAttack.
		this.nextAttackComplete = false;
		this.nextState = BaseUnit.MonState.WALK;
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
		this.InitActive();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WALK;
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
		this.InitActive();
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
		this.InitActive();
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
		this.InitActive();
		return true;
	}
	
	public override bool ChangeWake()
	{
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		this.ChangeStateInit();
		base.ChangeWake();
		this.InitActive();
		return true;
	}
	
	private void FinishEvade()
	{
		this.evade = false;
		this.evadeJumping = false;
		// Clearing the callback keeps the reused tween from calling FinishEvade again when it is
		// next played by a spawn.
		this.tweenPos.callWhenFinished = string.Empty;
		this.SetTrack();
		this.SetSpriteDepth(false, -1);
	}
	
	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(this.loopTime);
			this.num++;
			if (this.state == BaseUnit.MonState.AIRBORNE)
			{
				// Held frames are 5 here rather than 6, for the same crowd-control states.
				if (this.num >= 5 && this.airboneState == 0)
				{
					this.num = 5;
				}
				if (this.num >= this.hitnum && this.airboneState == 1)
				{
					this.num = this.hitnum;
				}
			}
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
			// The end-of-cycle check runs before the attack-frame check, and every cycle end
			// restarts the cooldown with SetAttackPossibleInit before the next state starts.
			if (this.num > this.maxnum)
			{
				this.num = 0;
				this.SetAttackPossibleInit();
				this.ChangeState(this.nextState, false);
			}
			// On ATTACK's check frame the shot leaves. nextAttack 0 throws a circle bullet at base
			// power, and 1 fires a straight bullet on this track with the bash value added. A
			// bullet index of -1 fires nothing.
			if (this.num == this.attackCheckFrame && this.state == BaseUnit.MonState.ATTACK)
			{
				AudioManager.Instance.Play(0x11, false, "voice", 3, -1, false, 0f);
				switch (this.nextAttack)
				{
				case 0:
					this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
					if (this.bulletNum != -1)
					{
						this.bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(this.bulletNum);
						// The aim is the nearest soldier on this track; its z is added to y to
						// give the y aimed at.
						this.searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(this.trans.localPosition, this.track, 0f);
						this.searchAttackPos.y = this.searchAttackPos.y + this.searchAttackPos.z;
						// The circle bullet starts 60 left and 59 up from the monster.
						this.bulletCircle.Init(this.elemental, this.attackType, this, this.trans.localPosition + new Vector3(-60f, 59f, 0f), this.searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "spear_b", -1, 0f, false, false, false);
						this.bulletCircle.SetScale(0.5f);
						this.bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "squirrelani_", 4, 0.05f, 0, true);
						this.bulletCircle.SetTargetInfo(this.bulletNum, "Monster", "NotMonster", false, this.GetFinalPower(0f), string.Empty, 0f, 0f);
						this.bulletCircle.SetCircle(null, 0.5f, 100f, 0f);
						this.bulletCircle.SetCollider(Vector3.zero, Vector3.one * 40f);
						this.bulletCircle.SetEgnoreGate();
					}
					break;
				case 1:
					this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
					if (this.bulletNum != -1)
					{
						this.bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(this.bulletNum);
						this.searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(this.trans.localPosition, this.track, 0f);
						this.searchAttackPos.y = this.searchAttackPos.y + this.searchAttackPos.z;
						// The straight bullet starts 60 left and 80 up from the monster.
						this.bulletStraight.Init(this.elemental, this.attackType, this, this.trans.localPosition + new Vector3(-60f, 80f, 0f), this.searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "spear_b", -1, 0f, false, false, false);
						this.bulletStraight.SetScale(0.5f);
						this.bulletStraight.SetTurn(string.Empty, 180f);
						// The straight bullet is kept to this monster's track.
						this.bulletStraight.SetTargetTrack(this.track);
						this.bulletStraight.SetTargetInfo(this.bulletNum, "Monster", "NotMonster", false, this.GetFinalPower(DataBase.Instance.monSkillData["bash"]), string.Empty, 0f, 0f);
						this.bulletStraight.SetCollider(Vector3.zero, new Vector3(65f, 25f, 1f));
						this.bulletStraight.SetEgnoreGate();
					}
					break;
				}
				// The choice is cleared on the shot, so the next approach in WALK rolls again.
				this.nextAttack = -1;
				this.nextAttackComplete = false;
				// This runs only on the shot frame, so attackPossible stays false until
				// SetAttackPossibleInit's timer sets it again.
				this.attackPossible = false;
				this.SetAttackPossibleInit();
			}
			this.thisSprite.SetSprite(this.stateStr + "_" + this.num);
			if (this.bashSpriteLife)
			{
				this.bashSprite.SetSprite(this.stateStr + "_" + this.num);
			}
		}
	}
	
	private void Update()
	{
		base.BaseUpdate();
		switch (this.state)
		{
		case BaseUnit.MonState.WALK:
		{
			this.pos = this.trans.localPosition;
			if (!this.evade)
			{
				// In this overload SearchNearSolidier returns a distance. Below attackrange the
				// monster stops and rolls, and the break skips movement and SetTrackScale for this
				// frame.
				if (GameManager.Instance.solidierMng.SearchNearSolidier(this.trans.localPosition, (float)this.attackrange, this.track, false, true) < (float)this.attackrange)
				{
					this.SelectAttackType();
					break;
				}
				else
				{
					// Moves left at a speed scaled by game time, clamped at x = -350 outside the
					// infinity stage.
					this.pos.x = this.pos.x - Time.deltaTime * this.speed * GameManager.Instance.gameTimeScale;
					if (DataBase.Instance.selectstage != "infinity" && this.pos.x < -350f)
					{
						this.pos.x = -350f;
					}
					this.trans.localPosition = this.pos;
				}
			}
			else
			{
				// Starts one evade jump, then keeps the track and sprite depth following the
				// tweened position every frame.
				if (!this.evadeJumping)
				{
					this.SetEvade();
				}
				this.SetTrack();
				this.SetSpriteDepth(true, -1);
			}
			this.SetTrackScale(this.pos);
			break;
		}
		case BaseUnit.MonState.IDLE0:
			// A throw effect is spawned only when the cooldown is over. It is placed 20 left and
			// 30 up from the monster and carries the final power.
			if (this.childEffect == null && this.attackPossible)
			{
				this.childEffect = GameManager.Instance.throwMng.Appear();
				this.childEffectScript = this.childEffect.GetComponent<Monster_GoblinThrowEffect>();
				this.childEffectScript.Init(this.GetFinalPower(0f), this.trans.localPosition + new Vector3(-20f, 30f, 0f));
			}
			if (this.childEffect != null)
			{
				// Once the effect is ready the monster attacks, and frame 9 fires the circle
				// bullet because nextAttack is 0.
				if (this.childEffectScript.isAttackPossible)
				{
					this.childEffect = null;
					this.ChangeState(BaseUnit.MonState.ATTACK, false);
				}
				// If the effect is cancelled, the cooldown restarts and the monster walks again.
				if (this.childEffectScript.isCancle)
				{
					this.childEffect = null;
					this.attackPossible = false;
					this.SetAttackPossibleInit();
					this.ChangeState(BaseUnit.MonState.WALK, false);
				}
			}
			break;
		case BaseUnit.MonState.BREATH:
			// Once the ping is over, bash is set and ATTACK starts; frame 9 then fires the
			// straight bullet because nextAttack is still 1.
			if (this.nextAttack == 1 && !this.bashping)
			{
				this.bash = true;
				this.ChangeState(BaseUnit.MonState.ATTACK, false);
			}
			break;
		}
	}
	
	private void SetEvade()
	{
		if (this.evadeJumping)
		{
			return;
		}
		this.isSkillHit = false;
		this.evadeJumping = true;
		// Track 0 always adds 3 and track 3 always subtracts 3, while other tracks pick a
		// direction at random; e.g. targetRow 4 becomes 1 or 7.
		if (this.track == 0)
		{
			this.targetRow += 3;
		}
		else if (this.track == 3)
		{
			this.targetRow -= 3;
		}
		else if (UnityEngine.Random.Range(0, 2) == 0)
		{
			this.targetRow -= 3;
		}
		else
		{
			this.targetRow += 3;
		}
		this.pos = this.trans.localPosition;
		// Duration is distance over speed, at least 0.5 s: 90 units at speed 60 takes 1.5 s, while
		// 20 units gives 0.33 s and is raised to 0.5 s.
		this.tempf = Vector3.Distance(this.trans.localPosition, new Vector3(this.pos.x, (float)GameManager.Instance.monTrackY[this.targetRow], 0f));
		this.tempf /= this.speed;
		if (this.tempf < 0.5f)
		{
			this.tempf = 0.5f;
		}
		this.tweenPos.ResetToBeginning();
		this.tweenPos.from = this.pos;
		this.tweenPos.to = new Vector3(this.pos.x, (float)GameManager.Instance.monTrackY[this.targetRow], 0f);
		this.tweenPos.duration = this.tempf;
		// When the tween ends it calls FinishEvade on this GameObject, which clears both evade
		// flags.
		this.tweenPos.eventReceiver = base.gameObject;
		this.tweenPos.callWhenFinished = "FinishEvade";
		this.tweenPos.PlayForward();
	}
	
	private void SelectAttackType()
	{
		// Rolls only when no choice is pending; otherwise it does nothing, and WALK calls it again
		// next frame with the monster standing still.
		if (!this.nextAttackComplete)
		{
			this.rand = UnityEngine.Random.Range(0, 100);
			// Example: with per_bash 25, a roll of 17 picks the bash and a roll of 25 picks the
			// throw; NOSKILL always forces the throw.
			if (this.rand < this.per_bash && !this.IsBuff(UnitBuffType.NOSKILL))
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
				// The throw goes through IDLE0 and its throw effect.
				this.ChangeState(BaseUnit.MonState.IDLE0, false);
				break;
			case 1:
				// The bash runs SetSkillPing with BREATH, and Update's BREATH case starts the
				// attack once bashping clears.
				this.SetSkillPing(3, BaseUnit.MonState.BREATH);
				break;
			}
		}
	}
}
