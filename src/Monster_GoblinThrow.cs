/*
 * Drives a goblin monster that walks across a grid of rows and columns and throws a straight
 * projectile at soldiers on its track. Each Change method sets the animation name, the frame count
 * and the state to enter when the animation ends. AnimationLoop advances frames on a timer,
 * performs that transition and fires the bullet on the attack frame. Update polls the current
 * state: a walk tween ends in BREATH, which either launches a pending skill attack, stops near a
 * soldier in IDLE0, or picks a new target cell. In IDLE0 the goblin spawns a
 * Monster_GoblinThrowEffect and attacks only after it reports isAttackPossible, or backs off when
 * it reports isCancle.
 */
using System.Collections;
using UnityEngine;
using System;

public class Monster_GoblinThrow : BaseMonster
{
	/// <summary>
	/// Charge effect taken from the throw manager in IDLE0; while it is non-null a charge is in
	/// progress, and InitActive clicks it and drops the reference when the goblin is disrupted.
	/// </summary>
	private GameObject childEffect;
	private Monster_GoblinThrowEffect childEffectScript;
	/// <summary>
	/// Column index for the walk destination, where x = 640 - 55 * targetCol; raising it moves
	/// left, e.g. 3 gives x = 475.
	/// </summary>
	private int targetCol;
	/// <summary>
	/// Row index into the track Y tables, changed by SelectActive.
	/// </summary>
	private int targetRow;
	private TweenPosition tweenPos;
	private Vector3 dirPos;
	/// <summary>
	/// Bullet spawn point, recomputed on each attack frame.
	/// </summary>
	private Vector3 searchAttackPos;
	/// <summary>
	/// When true, a soldier inside attack range interrupts the walk; outside infinity stages
	/// SelectActive(true) clears it, so the goblin finishes repositioning after an attack before it
	/// looks for soldiers again.
	/// </summary>
	public bool isWalk;
	private Bullet_Straight bulletStraight;
	private bool isBeforeAttack;
	
	public Monster_GoblinThrow()
	{
	}
	
	public override void OnceInit()
	{
		base.OnceInit();
		this.callCheckEnemy = false;
		this.airType = "short";
		this.tribeType = UnitTribe.GOBLIN;
		this.attackLength = "long";
		this.monNameStr = "goblinthrow";
		int a = 0;
		// Switches every material in the shared sprite collection to the tk2d vertex-colour shader
		// before both sprites take that collection.
		while (a < DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials.Length)
		{
			DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials[a].shader = Shader.Find("tk2d/BlendVertexColor");
			a++;
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.knockNextState = BaseUnit.MonState.WALK;
		// Frame counts are last frame indices: AnimationLoop wraps only when num exceeds maxnum,
		// so the attack shows frames 0 to 14 and throws at frame 9.
		this.attackCheckFrame = 9;
		this.walknum = 13;
		this.hitnum = 9;
		this.attacknum = 14;
		this.idlenum = 14;
		this.spriteWidth = 100;
		this.spriteHeight = 118;
		this.tweenPos = base.GetComponent<TweenPosition>();
		this.width = 172;
		this.height = 137;
		this.deadPos = new Vector3(0f, 59f, 0f);
		// Stays hidden until a spawn call positions it.
		base.gameObject.SetActive(false);
	}
	
	public override void Init()
	{
		base.Init();
		this.initloopTime = 0.05f;
		this.initSkillHit = false;
		this.isWalk = false;
		this.childEffect = null;
		AudioManager.Instance.Play(24, false, "voice", 3, -1, false, 0f);
	}
	
	/// <summary>
	/// Spawns at x = _colx on the row's track Y and tweens toward the column two past the track's
	/// gate column. The duration is distance over speed with a 0.3 s floor; e.g. from x = 700 to
	/// targetCol 5 (x = 365) at speed 100 it is 3.35 s.
	/// </summary>
	public override void SetPositionNow(Vector3 _pos, int _row, int _colx)
	{
		this.pos = Vector3.zero;
		this.pos.x = (float)_colx;
		this.pos.y = (float)GameManager.Instance.monTrackY[_row];
		this.row = _row;
		this.targetRow = this.row;
		this.SetTrack(this.row);
		this.targetCol = GameManager.Instance.gateCol[this.track] + 2;
		this.SetSpriteDepth(false, -1);
		this.SetEffect("dead", 0f, -9999);
		base.StartCoroutine("HitAnimation");
		this.trans.localPosition = this.pos;
		this.tempf = Vector3.Distance(this.trans.localPosition, new Vector3((float)(640 - 55 * this.targetCol), (float)GameManager.Instance.monTrackY[_row], 0f));
		this.tempf /= this.speed;
		if (this.tempf < 0.3f)
		{
			this.tempf = 0.3f;
		}
		this.tweenPos.ResetToBeginning();
		this.tweenPos.from = this.pos;
		this.tweenPos.to = new Vector3((float)(640 - this.targetCol * 55), (float)GameManager.Instance.monTrackY[_row], 0f);
		this.tweenPos.duration = this.tempf;
		this.tweenPos.PlayForward();
		this.dirPos = new Vector3((float)(640 - 55 * this.targetCol), (float)GameManager.Instance.monTrackY[_row], 0f);
		this.thisSprite.gameObject.SetActive(true);
		this.SetTrackScale(this.pos);
	}
	
	/// <summary>
	/// Places the goblin directly on a grid cell: the zero-duration tween pins it there, targetCol
	/// resets to 1, and SelectActive(true) starts a walk to a neighbouring row straight away.
	/// </summary>
	public override void SetPosition(int _row, int _col)
	{
		this.pos = this.GetSetPos(_row, _col);
		this.row = _row;
		this.targetRow = this.row;
		this.SetTrack(this.row);
		this.tweenPos.ResetToBeginning();
		this.tweenPos.from = this.pos;
		this.tweenPos.to = this.pos;
		this.tweenPos.duration = 0f;
		this.tweenPos.PlayForward();
		this.trans.localPosition = this.pos;
		this.targetCol = 1;
		this.SelectActive(true);
		this.thisSprite.gameObject.SetActive(true);
		this.SetTrackScale(this.pos);
	}
	
	/// <summary>
	/// Shared cleanup for disrupting states. Clicking the charge effect cancels it if it is still
	/// pulsing, dropping the reference stops Update from waiting on it, and disabling the tween
	/// halts any walk in progress.
	/// </summary>
	private void InitActive()
	{
		if (this.childEffect != null)
		{
			this.childEffectScript.Click();
			this.childEffect = null;
		}
		this.tweenPos.enabled = false;
		this.StopBash();
		this.ClearEnemy();
		this.helloPlayer = false;
		this.isWalk = false;
	}
	
	/// <summary>
	/// Idle and breath both reuse the idle animation and halt the tween; only nextState differs,
	/// and Update decides where BREATH leads before the animation completes.
	/// </summary>
	public override bool ChangeIdle0()
	{
		this.ChangeStateInit();
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		this.tweenPos.enabled = false;
		this.nextState = BaseUnit.MonState.IDLE0;
		return true;
	}
	
	public override bool ChangeBreath()
	{
		this.ChangeStateInit();
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		this.tweenPos.enabled = false;
		this.nextState = BaseUnit.MonState.BREATH;
		return true;
	}
	
	/// <summary>
	/// Builds the tween to the current target cell, taking Y from aisolidierTrack on infinity
	/// stages and from monTrackY otherwise. On arrival the tween calls FinishWalk, which moves to
	/// BREATH. Clearing bash keeps a pending skill from carrying into the new walk.
	/// </summary>
	public override bool ChangeWalk()
	{
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.bash = false;
		this.isSkillHit = true;
		this.isBeforeAttack = false;
		if (DataBase.Instance.selectstage == "infinity")
		{
			this.dirPos = new Vector3((float)(640 - 55 * this.targetCol), (float)GameManager.Instance.aisolidierTrack[this.targetRow], 0f);
		}
		else
		{
			this.dirPos = new Vector3((float)(640 - 55 * this.targetCol), (float)GameManager.Instance.monTrackY[this.targetRow], 0f);
		}
		this.pos = this.trans.localPosition;
		this.tempf = Vector3.Distance(this.trans.localPosition, this.dirPos);
		this.tempf /= this.speed;
		if (this.tempf < 0.3f)
		{
			this.tempf = 0.3f;
		}
		this.tweenPos.ResetToBeginning();
		this.tweenPos.from = this.pos;
		this.tweenPos.to = this.dirPos;
		this.tweenPos.duration = this.tempf;
		this.tweenPos.eventReceiver = base.gameObject;
		this.tweenPos.callWhenFinished = "FinishWalk";
		this.tweenPos.PlayForward();
		this.nextState = BaseUnit.MonState.WALK;
		return true;
	}
	
	private void FinishWalk()
	{
		this.ChangeState(BaseUnit.MonState.BREATH, false);
	}
	
	public override bool ChangeKnockBack()
	{
		// The six disabling states refuse to be replaced, so an airborne or stunned goblin cannot
		// be knocked into another one; the same guard repeats in the methods below.
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		base.ChangeKnockBack();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		// Knockback recovers through WAKE, and AnimationLoop holds frame 5 while the knockback
		// lasts.
		this.nextState = BaseUnit.MonState.WAKE;
		this.InitActive();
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
		GameManager.Instance.AddSupportHunt("goblinthrow", 1);
		return true;
	}
	
	public override bool ChangeAttack()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		// A skill attack scales the bash sprite up before the throw.
		if (this.bash)
		{
			this.BashScaleUp();
		}
		this.tweenPos.enabled = false;
		this.isWalk = false;
		this.isBeforeAttack = true;
		this.stateStr = "attack";
		this.maxnum = this.attacknum;
		// nextState is set, but AnimationLoop ends ATTACK through SelectActive(true) instead of
		// this transition.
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
		this.InitActive();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WALK;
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
		this.InitActive();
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
		this.InitActive();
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
		this.InitActive();
		return true;
	}
	
	public override bool ChangeWake()
	{
		// Unlike the other transitions, waking is refused only when the goblin is already waking.
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		this.ChangeStateInit();
		base.ChangeWake();
		return true;
	}
	
	/// <summary>
	/// Advances one frame per loopTime. Disabled states freeze on frame 5 so the pose holds until
	/// another state change: airborne holds frame 5 in airboneState 0 and the last hit frame in
	/// airboneState 1, and wake holds only while moveRootTrans is off its origin.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		for (;;)
		{
			yield return new WaitForSeconds(this.loopTime);
			this.num++;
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
			// Past the last frame the loop wraps to 0 and transitions; an attack instead
			// re-targets with SelectActive(true), picking a new row and walking there.
			if (this.num > this.maxnum)
			{
				this.num = 0;
				this.SetAttackPossibleInit();
				if (this.state == BaseUnit.MonState.ATTACK)
				{
					this.SelectActive(true);
				}
				else
				{
					this.ChangeState(this.nextState, false);
				}
			}
			// Fires once per attack at attackCheckFrame 9. The bullet starts 63 left and 39 up
			// from the goblin, has its z added to y, and travels left on this goblin's track,
			// ignoring the gate.
			if (this.num == this.attackCheckFrame && this.state == BaseUnit.MonState.ATTACK)
			{
				AudioManager.Instance.Play(25, false, "voice", 3, -1, false, 0f);
				this.searchAttackPos = this.trans.localPosition + new Vector3(-63f, 39f, 0f);
				this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
				// If the bullet pool returns -1 no bullet is thrown, but the attack flags below
				// are still reset.
				if (this.bulletNum != -1)
				{
					this.searchAttackPos.y += this.searchAttackPos.z;
					this.bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(this.bulletNum);
					this.bulletStraight.Init(this.elemental, this.attackType, this, this.searchAttackPos, this.searchAttackPos + Vector3.left, GameManager.Instance.GetAtlas("common_effect"), "ball_", 0, 0f, false, false, true);
					this.bulletStraight.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "ball_", 3, 0.05f, -1, true);
					this.bulletStraight.SetTurn("sprite", 180f);
					// A skill throw deals power times poisoncover_power and applies poison with
					// the skill table values; a normal throw uses GetFinalPower.
					if (this.bash)
					{
						this.bulletStraight.SetTargetInfo(this.bulletNum, "Monster", "NotMonster", false, this.power * DataBase.Instance.monSkillData["poisoncover_power"], "Poison", 0f, 0f);
						this.bulletStraight.SetPoison(DataBase.Instance.monSkillData["poison_power"], DataBase.Instance.monSkillData["poison_damage"], DataBase.Instance.monSkillData["poison_time"]);
						this.bulletStraight.SetCover(GameManager.Instance.GetAtlas("common_effect"), new Vector3(-70f, 0f, 0f), "arrow_poison_", 10, 0.1f);
					}
					else
					{
						this.bulletStraight.SetTargetInfo(this.bulletNum, "Monster", "NotMonster", false, this.GetFinalPower(0f), string.Empty, 0f, 0f);
					}
					this.bulletStraight.SetTargetTrack(this.track);
					this.bulletStraight.SetCollider(new Vector3(30f, 0f, 0f), new Vector3(-24f, 25f, 1f));
					this.bulletStraight.SetEgnoreGate();
				}
				// Clearing bash and the attack flags means IDLE0 must wait for attackPossible
				// again before the next charge.
				this.bash = false;
				this.attackPossible = false;
				this.SetAttackPossibleInit();
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			// Sprite names follow stateStr_num, e.g. attack_9; the bash overlay copies the same
			// frame while it is alive.
			this.thisSprite.SetSprite(this.stateStr + "_" + this.num);
			if (this.bashSpriteLife)
			{
				this.bashSprite.SetSprite(this.stateStr + "_" + this.num);
			}
		}
	}
	
	/// <summary>
	/// Picks the next cell and starts a walk. Without isAttack it steps one column left and sets
	/// isWalk; after an attack it keeps the column. Outside infinity stages the row moves up or
	/// down by one at random and bounces at the edges, so -1 becomes 1 and 12 becomes 10, and
	/// targetCol is capped at 12 (x = -20). Infinity stages pick any row from 0 to 2 and always
	/// allow soldier interruption.
	/// </summary>
	private void SelectActive(bool isAttack = false)
	{
		if (!isAttack)
		{
			this.isWalk = true;
			this.targetCol++;
		}
		else
		{
			this.isWalk = false;
		}
		if (DataBase.Instance.selectstage == "infinity")
		{
			this.isWalk = true;
			this.targetRow = UnityEngine.Random.Range(0, 3);
		}
		else
		{
			this.rand = UnityEngine.Random.Range(0, 2);
			switch (this.rand)
			{
			case 0:
				this.targetRow++;
				break;
			case 1:
				this.targetRow--;
				break;
			}
			if (this.targetRow < 0)
			{
				this.targetRow += 2;
			}
			if (this.targetRow >= 12)
			{
				this.targetRow -= 2;
			}
			if (this.targetCol > 12)
			{
				this.targetCol = 12;
			}
		}
		this.ChangeState(BaseUnit.MonState.WALK, false);
	}
	
	private void Update()
	{
		this.BaseUpdate();
		switch (this.state)
		{
		// BREATH follows a walk. A pending skill attacks once its ping ends; a soldier within
		// attackrange on the track makes the goblin stop and charge; otherwise it advances one
		// more column.
		case BaseUnit.MonState.BREATH:
			if (this.bash)
			{
				if (!this.bashping)
				{
					this.ChangeState(BaseUnit.MonState.ATTACK, false);
				}
			}
			else if (GameManager.Instance.solidierMng.SearchNearSolidier(this.trans.localPosition, (float)this.attackrange, this.track, false, true) < (float)this.attackrange)
			{
				this.ChangeState(BaseUnit.MonState.IDLE0, false);
			}
			else
			{
				this.SelectActive(false);
			}
			break;
		case BaseUnit.MonState.WALK:
		{
			this.pos = this.trans.localPosition;
			// Only walks flagged isWalk stop for soldiers; otherwise scale, track and sprite depth
			// follow the moving position.
			if (this.isWalk && GameManager.Instance.solidierMng.SearchNearSolidier(this.trans.localPosition, (float)this.attackrange, this.track, false, true) < (float)this.attackrange)
			{
				this.ChangeState(BaseUnit.MonState.IDLE0, false);
			}
			else
			{
				this.SetTrackScale(this.pos);
				this.SetTrack();
				this.SetSpriteDepth(false, -1);
			}
			break;
		}
		case BaseUnit.MonState.IDLE0:
			// With an attack ready and no charge running, a 0 to 99 roll below the poisoncover
			// chance starts the skill unless NOSKILL is active, e.g. a chance of 30 picks it on
			// rolls 0 to 29. Otherwise a charge effect spawns at the goblin's position carrying
			// its current power.
			if (this.attackPossible && this.childEffect == null)
			{
				this.rand = UnityEngine.Random.Range(0, 100);
				if (this.rand < DataBase.Instance.monHaveList[this.monNameStr + "_poisoncover"] && !this.IsBuff(UnitBuffType.NOSKILL))
				{
					this.bash = true;
					this.SetSkillPing(3, BaseUnit.MonState.BREATH);
				}
				else
				{
					this.childEffect = GameManager.Instance.throwMng.Appear();
					this.childEffectScript = this.childEffect.GetComponent<Monster_GoblinThrowEffect>();
					this.childEffectScript.Init(this.GetFinalPower(0f), this.trans.localPosition);
				}
			}
			// The goblin attacks once the effect finishes pulsing. If the effect was clicked and
			// played out its cancel frames, the goblin drops the attack, restarts the cooldown and
			// repositions in the same column.
			if (this.childEffect != null)
			{
				if (this.childEffectScript.isAttackPossible)
				{
					this.childEffect = null;
					this.ChangeState(BaseUnit.MonState.ATTACK, false);
				}
				if (this.childEffectScript.isCancle)
				{
					this.childEffect = null;
					this.attackPossible = false;
					this.SetAttackPossibleInit();
					this.SelectActive(true);
				}
			}
			break;
		}
	}
}
