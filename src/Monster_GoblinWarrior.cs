/*
 * A goblin melee monster that walks left along its track row, stops to fight an enemy, and
 * sometimes summons two bomber goblins. OnceInit sets up sprites and frame counts once, and Init
 * resets the per-spawn flags. Each frame, Update makes decisions in the WALK and BREATH states.
 * The AnimationLoop coroutine advances frames, fires the attack or summon on a fixed frame, and
 * moves to nextState once the frame passes maxnum. Hit can arm callBomb, which Update consumes;
 * because callReady is cleared when it arms, only the next Init can allow another summon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monster_GoblinWarrior : BaseMonster
{
	bool idleOnce;
	float hitMove;
	/// <summary>
	/// Column set by SetPosition; walking pauses once x reaches 640 - 55 * targetCol, so column 4
	/// stops at 420.
	/// </summary>
	int targetCol;
	/// <summary>
	/// Rows for the two summoned bombers outside the infinity stage, filled at the SKILL0 spawn
	/// frame.
	/// </summary>
	int createrow1;
	int createrow2;
	/// <summary>
	/// SKILL0 animation frame at which the bombers are created.
	/// </summary>
	int skillCheckFrame;
	/// <summary>
	/// Armed by Hit and consumed by Update, which queues the summon as nextAttack 2.
	/// </summary>
	bool callBomb;
	/// <summary>
	/// Lets callBomb arm at most once between Init calls.
	/// </summary>
	bool callReady;
	public Monster_GoblinWarrior()
	{

	}

	public override void OnceInit()
	{
		base.OnceInit();
        this.callCheckEnemy = true;
        this.searchXvalue = 110f;
		this.airType = "short";
		this.tribeType = UnitTribe.GOBLIN;
		this.attackLength = "short";
		this.monNameStr = "goblinwarrior";
		// The shader is set on every material of the shared collection before it is assigned to
		// both the body and bash sprites.
		for (int i = 0; i < DataBase.Instance.gameCollect ["monster_" + this.monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect ["monster_" + this.monNameStr].materials [i].shader = Shader.Find ("tk2d/BlendVertexColor");
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect ["monster_" + this.monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect ["monster_" + this.monNameStr];
		this.knockNextState = MonState.WALK;
		this.attackCheckFrame = 5;
		this.skillCheckFrame = 6;
		this.walknum = 15;
		this.hitnum = 9;
		this.attacknum = 13;
		this.idlenum = 16;
		this.breathnum = 17;
		this.spriteWidth = 110;
        this.spriteHeight = 114;
        this.width = 175;
        this.height = 180;

		this.deadPos = new Vector3(8, 60, 0);
        this.gameObject.SetActive (false);
	}

	public override void Init()
	{
		base.Init();
		this.initloopTime = 0.05f;
		this.initSkillHit = true;

		this.nextAttack = -1;
		this.nextAttackComplete = false;
		callBomb = false;
		callReady = true;
		idleOnce = false;
		// Voice clip played on each spawn.
		AudioManager.Instance.Play (24, false, "voice", 3);
	}

	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(this.loopTime);

			this.num++;
			// In the disabling states the frame counter is clamped so the pose holds until some
			// other call changes the state; while airborne it holds frame 5 or hitnum, depending
			// on airboneState.
			if (state == MonState.AIRBORNE)
			{
				if (num >= 5 && airboneState == 0)
				{
					num = 5;
				}
				if (num >= hitnum && airboneState == 1)
				{
					num = hitnum;
				}
			}

			if (state == MonState.KNOCKBACK)
			{
				if (num > 5)
				{
					num = 5;
				}
			}
			if (state == MonState.STUN)
			{
				if (num > 5)
				{
					num = 5;
				}
			}
			if (state == MonState.ICICLE)
			{
				if (num > 5)
				{
					num = 5;
				}
			}
			if (state == MonState.WATERBALL)
			{
				if (num > 5)
				{
					num = 5;
				}
			}
			if (state == MonState.WAKE)
			{
				// WAKE holds frame 5 until moveRootTrans is back at its local origin.
				if (num > 5 && this.moveRootTrans.localPosition != Vector3.zero)
				{
					num = 5;
				}
			}

			// Damage lands on attackCheckFrame: a bash adds the "bash" skill value, otherwise 0 is
			// passed. Resetting nextAttack makes BREATH choose again.
			if (state == MonState.ATTACK && num == this.attackCheckFrame)
			{
				AudioManager.Instance.Play (25, false, "voice", 3);
				Attack(bash ? DataBase.Instance.monSkillData["bash"] : 0);
				this.bash = false;
				this.attackPossible = false;
				SetAttackPossibleInit();
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			if (state == MonState.SKILL0 && num == skillCheckFrame)
			{
				this.pos = this.trans.localPosition;
				// Rows come in groups of three, and both bombers stay inside the warrior's group:
				// row 4 spawns on 3 and 5, row 6 on 7 and 8, row 11 on 10 and 9.
				if (this.row == 1 || this.row == 4 || this.row == 7 || this.row == 10)
				{
					this.createrow1 = this.row - 1;
					this.createrow2 = this.row + 1;
				}
				else if (this.row == 0 || this.row == 3 || this.row == 6 || this.row == 9)
				{
					this.createrow1 = this.row + 1;
					this.createrow2 = this.row + 2;
				}
				else if (this.row == 2 || this.row == 5 || this.row == 8 || this.row == 11)
				{
					this.createrow1 = this.row - 1;
					this.createrow2 = this.row - 2;
				}
				// The infinity stage ignores the computed rows and uses fixed tracks 0 and 2 at
				// level 30; other stages take the bomber's level from levelInfo.
				if(DataBase.Instance.selectstage == "infinity"){	
					MonsterManager.Instance.CreateMonster ("monster_goblinbomber", new Vector3(this.pos.x, GameManager.Instance.aisolidierTrack[0], 0), 0, false,30);
					MonsterManager.Instance.CreateMonster ("monster_goblinbomber", new Vector3(this.pos.x, GameManager.Instance.aisolidierTrack[2], 0), 2, false,30);				
				}else{					
					MonsterManager.Instance.CreateMonster ("monster_goblinbomber", new Vector3(this.pos.x, GameManager.Instance.monTrackY[createrow1], 0), createrow1, false,MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_goblinbomber"]]);
                    MonsterManager.Instance.CreateMonster("monster_goblinbomber", new Vector3(this.pos.x, GameManager.Instance.monTrackY[createrow2], 0), createrow2, false, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_goblinbomber"]]);
                }
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			// Passing maxnum wraps the frame to 0 and changes state. HIT goes to WALK with no
			// enemy and to BREATH with one; every other state follows the nextState its Change
			// method set.
			if (num > this.maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				if (state == MonState.HIT)
				{
					if (enemy == null)
					{
						ChangeState(MonState.WALK, false);
					}
					else
					{
						ChangeState(MonState.BREATH, false);
					}
				}
				else
				{
					ChangeState(nextState, false);
				}
			}
			
			// Frame sprites are named stateStr_num, such as "attack_5"; the bash sprite mirrors
			// the body while it is alive.
			this.thisSprite.SetSprite (this.stateStr + "_" + num);
			if (bashSpriteLife)
				this.bashSprite.SetSprite (this.stateStr + "_" + num);
		}
	}

	public override bool ChangeIdle1()
	{
		this.ChangeStateInit();
		this.stateStr = "idle1";
		this.maxnum = this.idlenum;
		this.nextState = MonState.WALK;
		return true;
	}
	
	public override bool ChangeSkill0()
	{
		this.ChangeStateInit();
		// The summon reuses the idle0 animation with idlenum frames, so the spawn at frame 6 falls
		// inside it.
		this.stateStr = "idle0";
		this.maxnum = this.idlenum;
		this.isSkillHit = false;
		BashScaleUp();
		this.nextState = MonState.BREATH;
		return true;
	}
	
	public override bool ChangeWalk()
	{
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.nextState = MonState.WALK;
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		return true;
	}
	
	public override bool ChangeKnockBack()
	{
		// None of the six disabling states can be interrupted; returning false tells the caller
		// that the state did not change.
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		this.ChangeStateInit();
		base.ChangeKnockBack();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		// Once the hit animation ends, the knockback recovers through WAKE.
		this.nextState = MonState.WAKE;
		return true;
	}
	
	public override void HitSound()
	{
		AudioManager.Instance.Play (26, false, "voice", 3);
	}
	
	public override bool ChangeHit()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = MonState.BREATH;	
		return true;
	}
	
	public override bool ChangeDead()
	{
		this.ChangeStateInit();
		base.ChangeDead();
		this.thisSprite.gameObject.SetActive (false);
		this.bodyCollider.enabled = false;
		// Adds the kill to the support hunt tally.
		GameManager.Instance.AddSupportHunt ("goblinwarrior", 1);
		return true;
	}
	
	public override bool ChangeAttack()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		this.ChangeStateInit();
		this.stateStr = "attack";
		this.maxnum = this.attacknum;
		this.bash = false;
		// nextAttack 1, which SelectAttack chooses, turns this swing into a bash and scales up the
		// bash sprite.
		if(nextAttack == 1){
			this.bash = true;
			BashScaleUp();
		}
		this.nextState = MonState.BREATH;
		return true;
	}
	
	public override bool ChangeBreath()
	{
		this.ChangeStateInit();
		this.stateStr = "breath";
		this.maxnum = this.breathnum;
		this.nextState = MonState.BREATH;
		return true;
	}

	public override bool ChangeAirborne()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = MonState.WALK;
		// The airborne movement runs in a separate coroutine, started by name.
		StartCoroutine("AirboneMove");
		return true;
	}

	public override bool ChangeStun()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = MonState.WAKE;
		return true;
    }
    public override bool ChangeIcicle()
    {
        if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
            return false;
        this.ChangeStateInit();
        this.stateStr = "hit";
        this.maxnum = this.hitnum;
        this.nextState = MonState.WAKE;
        return true;
    }

    public override bool ChangeWaterBall()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		this.ChangeStateInit();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = MonState.WAKE;
		return true;
	}

	public override bool ChangeWake()
	{
		// WAKE only refuses to re-enter itself, unlike the other disabling states.
		if (state == MonState.WAKE)
			return false;
		this.ChangeStateInit();
		base.ChangeWake();
		return true;
	}
	
	public override void Hit (typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		// Rolls 0–99 against the monster's callbomb percentage; a value of 20 arms the summon on
		// rolls 0–19. The NOSKILL buff blocks it, and the damage in base.Hit is applied either
		// way.
		if(callReady){
			if(!callBomb){
				rand = Random.Range(0,100);
				if (!callBomb && rand < DataBase.Instance.monHaveList [monNameStr + "_callbomb"] && !IsBuff (UnitBuffType.NOSKILL)) {
					callReady = false;
					callBomb = true;
				}
			}
		}
		base.Hit (elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}
	
	void Update()
	{
		// Only BREATH and WALK make decisions here, after BaseUpdate runs.
		this.BaseUpdate();
		switch (this.state)
		{
		case BaseUnit.MonState.BREATH :
			// A queued summon takes priority. Later, while bashping is false, the nextAttack 2
			// branch switches to SKILL0.
			if (callBomb){
				callBomb = false;
				nextAttack = 2;
				nextAttackComplete = true;
				isSkillHit = false;
				SetSkillPing(3, MonState.NONE);
			}else{
				// nextAttack -1 means nothing has been chosen yet. helloPlayer forces a plain
				// attack; otherwise an enemy triggers the SelectAttack roll, and having no enemy
				// falls back to WALK.
				if (this.nextAttack == -1)
				{
					if (this.attackPossible == true)
					{
						if (helloPlayer)
						{
							ChangeState(MonState.ATTACK, false);
						}
						else
						{
							if (this.enemy == null)
								this.nextState = MonState.WALK;
							else
								SelectAttack();
						}
					}
					else
					{
						if (this.enemy == null && helloPlayer == false)
							ChangeState(MonState.WALK, false);
					}
				}
				else if (this.nextAttack == 1)
				{
					if (!bashping)
					{
						ChangeState(MonState.ATTACK, false);
					}
				}
				else if (this.nextAttack == 2)
				{
					if (!bashping)
					{
						ChangeState(MonState.SKILL0, false);
					}
				}
				else if (this.nextAttack == 0)
				{
					// A chosen plain attack waits here until attackPossible is true.
					if (this.attackPossible)
						ChangeState(MonState.ATTACK, false);
				}
				break;
			}
			break;
		case BaseUnit.MonState.WALK :
			// Seeing an enemy, or helloPlayer, stops the walk into BREATH.
			if (enemy != null || helloPlayer){
				ChangeState(BaseUnit.MonState.BREATH, false);
			}else{
				if (callBomb){
					callBomb = false;
					nextAttack = 2;
					nextAttackComplete = true;
					isSkillHit = false;
					// Unlike the BREATH path, a summon queued while walking pings back into
					// BREATH.
					SetSkillPing(3, MonState.BREATH);
				}
				this.pos = this.trans.localPosition;
				// Pauses only once, at the target column; targetCol 2 stops at x <= 530.
				if (pos.x <= 640 - 55 * targetCol && !idleOnce)
				{
					idleOnce = true;
					ChangeState(BaseUnit.MonState.IDLE1, false);
				}
				else
				{
					// Moves left by speed scaled by the frame time and gameTimeScale; outside the
					// infinity stage x never goes below -350.
					this.pos.x -= Time.deltaTime * this.speed * GameManager.Instance.gameTimeScale;
					if (DataBase.Instance.selectstage != "infinity" && pos.x < -350)
					{
						this.pos.x = -350;
                    }
                    this.trans.localPosition = this.pos;
					return;
				}
			}
			break;
		default :
			return;
		}
	}

	public override void SetPositionNow(Vector3 pos, int _row, int _colx)
	{
		// The pos argument is overwritten and rebuilt from _colx and the row's track height.
		pos = Vector3.zero;
		pos.x = _colx;
		pos.y = GameManager.Instance.monTrackY[_row]; 
		this.row = _row;
		this.SetTrack(this.row);
		// targetCol 0 and idleOnce true mean this placement never pauses in IDLE1.
		this.targetCol = 0;
		this.idleOnce = true;
		this.trans.localPosition = pos;
		this.SetSpriteDepth(false, -1);
		this.SetEffect("dead", 0, -9999);
		StartCoroutine("HitAnimation");
		SetTrackScale(pos);
	}

	public override void SetPosition(int _row, int _col)
	{
		this.pos = this.GetSetPos(_row, _col);
		this.row = _row;
		this.SetTrack(this.row);
		this.targetCol = _col;
		this.trans.localPosition = this.pos;
		this.SetSpriteDepth(false, -1);
		// Track scaling is skipped while airborne.
		if (state != MonState.AIRBORNE)
			SetTrackScale(pos);
	}

	void SelectAttack()
	{
		// The attack roll happens once per cycle; if a choice is already pending, the monster just
		// returns to BREATH.
		if (!nextAttackComplete)
		{
			rand = Random.Range(0, 100);
			// Rolls 0–99 against the bash percentage, unless the NOSKILL buff is active.
			if (rand < DataBase.Instance.monHaveList [monNameStr + "_bash"] && !IsBuff (UnitBuffType.NOSKILL))
			{
				this.nextAttack = 1;
			}
			else
			{
				this.nextAttack = 0;
			}
			this.nextAttackComplete = true;
			switch (nextAttack)
			{
			case 0 :
				if (this.attackPossible) 
				{
					ChangeState(MonState.ATTACK, false);
				} 
				else
				{
					ChangeState(MonState.BREATH, false);
				}
				break;
			case 1 :				
				// A bash first pings; afterward BREATH sees nextAttack 1 and starts the attack.
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		}
		else
		{
			ChangeState(MonState.BREATH, false);
		}
		// helloPlayer is cleared here whichever way the attack was chosen.
		this.helloPlayer = false;
	}
	
	protected override void CheckAttack()
	{
		// The base attack check is routed into the bash-or-plain roll.
		SelectAttack ();
	}
}
