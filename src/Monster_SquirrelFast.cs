/*
 * A monster whose behaviour comes from two loops: an AnimationLoop coroutine that steps animation
 * frames and fires attack and skill effects on set frames, and an Update state machine that picks
 * the next action while in BREATH or WALK. Hit may roll a chance to queue a fury shout. Update
 * arms the shout through SetShout and later enters SKILL0. AnimationLoop then applies the fury
 * buffs and schedules FinishShout to clear the shout flags. The Change* overrides set stateStr,
 * maxnum and nextState, which AnimationLoop uses to name sprites and to pick the state once the
 * frames run out.
 */
using UnityEngine;
using System.Collections;

public class Monster_SquirrelFast : BaseMonster {
	float hitMove = 0;

	private int createrow1;

	private int createrow2;

	/// <summary>
	/// Number of frames in the shout animation, used as maxnum by ChangeSkill0.
	/// </summary>
	private int shoutnum;

	/// <summary>
	/// Frame of the shout animation on which the fury buffs are applied.
	/// </summary>
	private int skillCheckFrame;

	/// <summary>
	/// True from SetShout until FinishShout; while set, Hit rolls no new shout.
	/// </summary>
	private bool shout;

	/// <summary>
	/// True once Hit has queued a shout that Update has not yet started.
	/// </summary>
	private bool nextshout;

	public Monster_SquirrelFast() : base()
	{
	}

	public override void OnceInit() {
		base.OnceInit();
		this.callCheckEnemy = true;
		this.searchXvalue = 105f;
		this.airType = "short";
		this.tribeType = UnitTribe.SQUIRREL;
		this.attackLength = "short";
		this.monNameStr = "squirrelfast";
		// Sets the shader on every material of the shared sprite collection before both sprites
		// are bound to it.
		for(int i=0;i<DataBase.Instance.gameCollect["monster_"+this.monNameStr].materials.Length;i++)
		{
			DataBase.Instance.gameCollect["monster_"+this.monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+this.monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+this.monNameStr];
		this.knockNextState = MonState.WALK;
		this.attackCheckFrame = 10;
		this.skillCheckFrame = 10;
		this.shoutnum = 22;
		this.walknum = 17;
		this.hitnum = 9;
		this.attacknum = 21;
		this.idlenum = 22;
		this.breathnum = 22;
		this.spriteWidth = 108;
		this.spriteHeight = 96;
		this.width = 180;
		this.height = 140;
		this.deadPos = new Vector3(3, 54, 0);
		this.gameObject.SetActive(false);
	}

	public override void Init() {
		base.Init ();
		this.initloopTime = 0.05f;
		this.initSkillHit = true;
		this.shout = false;
		this.nextshout = false;
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		AudioManager.Instance.Play(51);
	}

	private void FinishShout() {
		this.isSkillHit =false;
		this.nextshout = false;
		this.shout = false;
	}

	protected override IEnumerator AnimationLoop() {
		while (true) {
			// Each tick waits loopTime, then advances the frame counter before any state-specific
			// clamping.
			yield return new WaitForSeconds (loopTime);
			num++;
			if(this.state == MonState.AIRBORNE)
			{
				// An airborne unit with airboneState 0 holds on frame 5, and with airboneState 1
				// holds on the last hit frame (9), so these frames hold until something else
				// changes the state.
				if(num >= 5 && this.airboneState == 0)
				{
					num=5;
				}
				if(num >= this.hitnum && this.airboneState == 1)
				{
					num=this.hitnum;
				}
			}
			if(this.state == MonState.KNOCKBACK && num>5)
			{
				num=5;
			}
			if(this.state == MonState.STUN && num >5)
			{
				num=5;
			}
			if(this.state == MonState.ICICLE && num>5)
			{
				num=5;
			}
			if(this.state == MonState.WATERBALL && num>5)
			{
				num=5;
			}
			// WAKE holds on frame 5 until moveRootTrans is back at its local origin, so the wake
			// animation cannot finish mid-motion.
			if(this.state == MonState.WAKE && num > 5 && this.moveRootTrans.localPosition != Vector3.zero)
			{
				num=5;
			}
			// The hit resolves once, on frame 10 of the 21-frame attack. A bash passes
			// monSkillData["bash"] and a plain swing passes 0. Resetting nextAttack to -1 lets
			// Update choose again from BREATH.
			if(state == MonState.ATTACK && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(52);
				this.Attack(bash?DataBase.Instance.monSkillData["bash"]:0);
				bash =false;
				this.attackPossible = false;
				this.SetAttackPossibleInit();
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			if(state == MonState.SKILL0 && num == this.skillCheckFrame)
			{
				this.nextAttack = -1;
				this.nextAttackComplete = false;
				// Speed and power buffs last fury_time. FinishShout is invoked after the same
				// duration, so Hit can queue a new shout only after the fury ends.
				this.AddBuff(UnitBuffType.MOVESPEED_PER,DataBase.Instance.monSkillData["fury_speed"],DataBase.Instance.monSkillData["fury_time"],true);
				this.AddBuff(UnitBuffType.POWER_PER,DataBase.Instance.monSkillData["fury_power"],DataBase.Instance.monSkillData["fury_time"],true);
				Invoke ("FinishShout", (float)DataBase.Instance.monSkillData["fury_time"]);
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			// With walknum 17, frame 17 is drawn, the next tick makes num 18, and the cycle
			// restarts at 0 in nextState. A finished HIT instead goes to WALK with no enemy and to
			// BREATH with one.
			if(num > maxnum)
			{
				num = 0;
				this.SetAttackPossibleInit();
				if(state == MonState.HIT)
				{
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
			// Sprite names are built as stateStr, underscore, frame, for example "attack_10".
			thisSprite.SetSprite(stateStr+"_"+num);
			if(bashSpriteLife)
			{
				bashSprite.SetSprite(stateStr+"_"+num);
			}
		}
	}

	public override bool ChangeIdle1()
	{
		ChangeStateInit();
		stateStr = "idle1";
		maxnum = idlenum;
		nextState = MonState.WALK;
		return true;
	}

	public override bool ChangeSkill0() {
		this.ChangeStateInit();
		this.stateStr = "shout";
		this.maxnum = this.shoutnum;
		this.isSkillHit =false;
		nextState = MonState.BREATH;
		return true;
	}

	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		return true;
	}

	public override bool ChangeKnockBack()
	{
		// Disabling states cannot be re-entered or interrupted by a knockback. The same guard
		// appears in the other hit-type changes.
		if(state ==MonState.AIRBORNE||state==MonState.WAKE || state == MonState.KNOCKBACK
		   ||state==MonState.WATERBALL ||state==MonState.STUN||state==MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		base.ChangeKnockBack ();
		stateStr = "hit";
		// Drops the pending timed FinishShout and clears the shout flags now, so a knocked-back
		// unit does not keep a queued or active shout.
		this.CancelInvoke("FinishShout");
		this.FinishShout ();
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}

	public override void HitSound () {
		AudioManager.Instance.Play(53);
	}

	public override bool ChangeHit ()
	{
		if(state ==MonState.AIRBORNE||state==MonState.WAKE || state == MonState.KNOCKBACK||state==MonState.WATERBALL
		   ||state==MonState.STUN||state==MonState.ICICLE
		   ) {
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.BREATH;
		return true;
	}

	public override bool ChangeDead() {
		ChangeStateInit ();
		base.ChangeDead ();
		this.thisSprite.gameObject.SetActive(false);
		this.bodyCollider.enabled = false;
		GameManager.Instance.AddSupportHunt("squirrelfast",1);
		return true;
	}
	
	public override bool ChangeAttack()
	{
		if(state ==MonState.AIRBORNE || state ==MonState.WAKE || state == MonState.KNOCKBACK
		   ||state==MonState.WATERBALL ||state==MonState.STUN ||state==MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		this.bash = false;
		// SelectAttack sets nextAttack to 1, which turns this swing into a bash and scales up the
		// bash sprite.
		if(this.nextAttack == 1)
		{
			bash = true;
			this.BashScaleUp();
		}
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

	public override bool ChangeAirborne()
	{
		if(state ==MonState.AIRBORNE || state==MonState.WAKE ||state==MonState.KNOCKBACK
		   ||state==MonState.WATERBALL||state==MonState.STUN ||state==MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		this.stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
		// The airborne motion runs in a separate coroutine started by name, while AnimationLoop
		// holds the hit frames.
		StartCoroutine("AirboneMove");
		return true;
	}
	
	public override bool ChangeStun()
	{
		if(state ==MonState.AIRBORNE ||state==MonState.WAKE ||state==MonState.KNOCKBACK ||state==MonState.WATERBALL ||state==MonState.STUN ||state==MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		this.CancelInvoke("FinishShout");
		this.FinishShout ();
		nextState = MonState.WAKE;
		return true;
	}
	
	public override bool ChangeIcicle()
	{
		if(state ==MonState.AIRBORNE||state==MonState.WAKE || state == MonState.KNOCKBACK
		   ||state==MonState.WATERBALL||state==MonState.STUN||state==MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		this.CancelInvoke("FinishShout");
		this.FinishShout ();
		nextState = MonState.WAKE;
		return true;
	}
	
	public override bool ChangeWaterBall()
	{
		if(state ==MonState.AIRBORNE||state==MonState.WAKE ||state==MonState.KNOCKBACK ||state==MonState.WATERBALL||state==MonState.STUN ||state==MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		this.CancelInvoke("FinishShout");
		this.FinishShout ();
		nextState = MonState.WAKE;
		return true;
	}

	public override bool ChangeWake() {
		// Repeated WAKE requests are ignored, so base.ChangeWake runs only once per recovery.
		if(state == MonState.WAKE)
		{
			return false;
		}
		ChangeStateInit();
		base.ChangeWake();
		return true;
	}

	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		// The fury roll is made only when no shout is queued or active and the unit has no buffs.
		// If monHaveList["squirrelfast_fury"] is 30, a rand of 0 to 29 queues a shout, which is a
		// 30 in 100 chance per hit.
		if(this.nextshout == false && this.shout ==false &&this.buffList.Count <1)
		{
			rand = Random.Range(0,100);
			if(rand<DataBase.Instance.monHaveList[monNameStr+"_fury"] && this.IsBuff(UnitBuffType.NOSKILL) == false)
			{
				this.nextshout = true;
			}
		}
		base.Hit(elem,_damage,_who,_attackLength,_attackType, attacker,_tempReduce,_egnoredef,_egnoremdef,_isBansa);
	}

	/// <summary>
	/// Marking the choice complete with nextAttack 2 stops SelectAttack from rerolling. Update
	/// moves to SKILL0 once bashping clears.
	/// </summary>
	private void SetShout() {
		this.nextshout = false;
		this.shout = true;
		this.nextAttack = 2;
		this.nextAttackComplete = true;
		this.SetSkillPing(3,MonState.BREATH);
	}

	private void Update() {
		this.BaseUpdate();
		switch(state) {
			case MonState.BREATH:
				if(this.nextshout) {
					this.SetShout();
				}else {
					// -1 means no action is chosen yet. helloPlayer forces a plain attack;
					// otherwise an enemy triggers SelectAttack, and no enemy leads back to
					// walking.
					if(this.nextAttack == -1) {
						if(attackPossible) {
							if(this.helloPlayer) {
								ChangeState(MonState.ATTACK);
							}else {
								if(enemy == null)
								{
									this.nextState = MonState.WALK;
								}else {
									SelectAttack ();
								}
							}
						}else {
							if(enemy == null && this.helloPlayer == false) {
								ChangeState(MonState.WALK);
							}
						}
					}else if(this.nextAttack == 1) {
						// A bash or shout waits in BREATH until bashping goes false, while a plain
						// attack (0) waits only for attackPossible.
						if(!this.bashping)
						{
							ChangeState(MonState.ATTACK);
						}
					}else if(this.nextAttack == 0) {
						if(attackPossible) {
							ChangeState(MonState.ATTACK);
						}
					}else if(this.nextAttack == 2) {
						if(!this.bashping) {
							ChangeState(MonState.SKILL0);
						}
					}
				}
				break;
			case MonState.WALK:
				// Any enemy or helloPlayer stops the walk and hands the decision to BREATH.
				if(this.enemy || this.helloPlayer) {
					ChangeState(MonState.BREATH);
				}else {
					pos = trans.localPosition;
					// A shout queued while walking switches to BREATH and arms it in the same
					// frame.
					if(this.nextshout)
					{
						ChangeState(MonState.BREATH);
						this.SetShout();
					}else {
						// The unit moves left by speed times deltaTime times gameTimeScale.
						// Outside the "infinity" stage it stops at x = -350; for example, -348
						// minus 5 is clamped to -350.
						pos.x -= Time.deltaTime * speed*GameManager.Instance.gameTimeScale;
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

	public override void SetPositionNow(int _row,int _col) {
		pos = Vector3.zero;
		pos = GetSetPos(_row,_col);
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth(false,-1);
		SetTrackScale(pos);
	}

	public override void SetPosition(int _row,int _col) {
		pos = GetSetPos(_row,_col);
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth(false,-1);
		// Unlike SetPositionNow, the track scale is left alone while airborne.
		if(this.state != MonState.AIRBORNE)
		{
			SetTrackScale(pos);
		}
	}

	/// <summary>
	/// Picks one action per decision. A roll below "squirrelfast_bash" with no NOSKILL buff flags a
	/// bash and starts SetSkillPing. Otherwise it attacks if possible, else returns to BREATH. If a
	/// choice already exists, it returns to BREATH. helloPlayer is cleared on every path.
	/// </summary>
	private void SelectAttack() {
		if(this.nextAttackComplete == false) {
			rand = Random.Range(0,100);
			if(rand<DataBase.Instance.monHaveList[monNameStr+"_bash"] && this.IsBuff(UnitBuffType.NOSKILL) == false)
			{
				this.nextAttack = 1;
			}else {
				this.nextAttack = 0;
			}
			this.nextAttackComplete = true;
			switch(this.nextAttack) {
				case 0:
					if(attackPossible) {
						ChangeState(MonState.ATTACK);
					}else {
						ChangeState(MonState.BREATH);
					}
					break;
				case 1:
					bash = true;
					this.SetSkillPing(3,MonState.BREATH);
					break;
			}
		}else {
			ChangeState(MonState.BREATH);
		}
		this.helloPlayer =false;
	}

	/// <summary>
	/// The base attack check goes straight into the same choice logic.
	/// </summary>
	protected override void CheckAttack() {
		SelectAttack();
	}

}
