/*
 * A skeleton-tribe monster that picks one of three actions while breathing: a bomb melee attack,
 * an illusion that spawns two copies on other rows, or a defensive cry buff. nextAttack holds the
 * pending choice: -1 none, 0 attack, 1 illusion, 2 cry. SelectAttack and Hit make the choices,
 * Update switches into IDLE0 or SKILL0 once the skill ping ends, and AnimationLoop performs the
 * effects at fixed frames. The cry flags nextcry and callCry are cleared by CallCry, either after
 * the buff duration or when a reaction state interrupts. After an illusion the caster enters SHOW,
 * flickers for at least two seconds and then attacks.
 */
using UnityEngine;
using System.Collections;

public class Monster_ReaperDeathSide : BaseMonster
{
	private float hitMove;

	/// <summary>
	/// Row used to choose where illusion copies appear; set when the monster is positioned.
	/// </summary>
	private int targetRow;

	/// <summary>
	/// When set, this monster ends through NowDeathSet after its next attack finishes, instead of
	/// continuing.
	/// </summary>
	private bool reserv_dead;

	private int targetX;

	private MeshRenderer thisMesh;

	private int skillCheckFrame;

	/// <summary>
	/// True from the moment a cry is triggered until CallCry; while true, Hit rolls no new cry.
	/// </summary>
	private bool callCry;

	/// <summary>
	/// Set by Hit when the cry roll succeeds; consumed by Update in BREATH or WALK.
	/// </summary>
	private bool nextcry;

	/// <summary>
	/// Percent chance, per qualifying hit, of queueing a cry.
	/// </summary>
	private int per_cry;

	private Bullet_Bomb bulletBomb;

	private int create1;

	private int create2;

	/// <summary>
	/// showTime, showwaitTime, showcount and randShowTime drive the SHOW flicker in Update.
	/// </summary>
	private float showTime;

	private float showwaitTime;

	private int showcount;

	private float randShowTime;

	public Monster_ReaperDeathSide()
	{
	}

	public override void OnceInit()
	{
		base.OnceInit();
		this.callCheckEnemy = true;
		// A much wider search range than the puppet's 85, so enemies are noticed from farther
		// away.
		this.searchXvalue = 220f;
		this.airType = "air";
		this.tribeType = UnitTribe.SKELETON;
		this.attackLength = "short";
		this.monNameStr = "reaperdeathside";
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + this.monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + this.monNameStr];
		this.knockNextState = BaseUnit.MonState.WALK;
		this.attackCheckFrame = 13;
		this.skillCheckFrame = 12;
		this.walknum = 19;
		this.hitnum = 9;
		this.attacknum = 27;
		this.idlenum = 29;
		this.breathnum = 22;
		this.spriteWidth = 154;
		this.spriteHeight = 166;
		this.thisMesh = this.thisSprite.GetComponent<MeshRenderer>();
		this.width = 342;
		this.height = 416;
		// Read once per instance; the dictionary value is truncated to an int percentage.
		this.per_cry = (int)DataBase.Instance.monHaveList[this.monNameStr + "_commandcry"];
		this.deadPos = new Vector3(-3f, 54f, 0f);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Per-spawn reset: clears cry and attack choices and resets the buff ring.
	/// </summary>
	public override void Init()
	{
		base.Init();
		this.initloopTime = 0.05f;
		this.initSkillHit = false;
		this.callCry = false;
		this.nextcry = false;
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		this.skillRound.Init();
		AudioManager.Instance.Play(0xD, false, "voice", 3, -1, false, 0f);
	}

	/// <summary>
	/// Clearing both flags re-enables the cry roll in Hit.
	/// </summary>
	private void CallCry()
	{
		this.callCry = false;
		this.nextcry = false;
	}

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
			// Cry skill: on frame 12 the def_mdef buff is shown and started for commandcry_time.
			// On frame 14 the flags are scheduled to clear after that same duration and FinishBuff
			// is called. nextAttack is cleared on every frame of this state.
			if (this.state == BaseUnit.MonState.SKILL0)
			{
				if (this.num == this.skillCheckFrame)
				{
					this.AttackBuffCheck();
					this.skillRoundObj.SetActive(true);
					this.Invoke("SkillRoundEnable", 1f);
					this.skillRound.SetBuff("def_mdef");
					this.skillRound.SetPower(0.3f, DataBase.Instance.monSkillData["commandcry_time"]);
					this.skillRound.StartBuff();
				}
				if (this.num == this.skillCheckFrame + 2)
				{
					this.Invoke("CallCry", DataBase.Instance.monSkillData["commandcry_time"]);
					this.skillRound.FinishBuff();
				}
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			if (this.state == BaseUnit.MonState.ATTACK && this.num == this.attackCheckFrame)
			{
				AudioManager.Instance.Play(0xE, false, "voice", 3, -1, false, 0f);
				this.AttackBuffCheck();
				// ActiveBullet returns -1 when no bomb can be taken; the attack then deals
				// nothing, but the cooldown and choice are still reset below.
				this.bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
				if (this.bulletNum != -1)
				{
					this.bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(this.bulletNum);
					// The bomb's y is the center track in the infinity stage, otherwise this
					// unit's soldier track.
					if (DataBase.Instance.selectstage == "infinity")
					{
						this.bulletBomb.Init(this.elemental, this.attackType, this, new Vector3(this.trans.localPosition.x, (float)GameManager.Instance.aiTrackCenter, 0f), Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f, true, false, false);
					}
					else
					{
						this.bulletBomb.Init(this.elemental, this.attackType, this, new Vector3(this.trans.localPosition.x, (float)GameManager.Instance.solidierTrackY[this.track], 0f), Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f, true, false, false);
					}
					// A bashed attack passes the bash skill value to GetFinalPower instead of 0.
					this.bulletBomb.SetTargetInfo(this.bulletNum, "Monster", "NotMonsterShadow", true, (!this.bash) ? this.GetFinalPower(0f) : this.GetFinalPower(DataBase.Instance.monSkillData["bash"]), string.Empty, 0f, 0f);
					this.bulletBomb.SetOpenCollider();
					this.bulletBomb.SetCollider(new Vector3(-115f, 0f, 0f), new Vector3(145f, 80f, 1f));
					this.bulletBomb.SetEgnoreGate();
				}
				this.attackPossible = false;
				this.SetAttackPossibleInit();
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			if (this.num > this.maxnum)
			{
				this.num = 0;
				this.SetAttackPossibleInit();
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
				else if (this.state == BaseUnit.MonState.ATTACK)
				{
					// Copies made by the illusion end here when reserv_dead is set; others restore
					// full opacity, undoing the 0.75 alpha set for the illusion, and carry on.
					if (this.reserv_dead)
					{
						this.NowDeathSet("nowdeath", string.Empty);
					}
					else
					{
						this.thisSprite.color = Color.white;
						this.thisColor = this.thisSprite.color;
						this.ChangeState(this.nextState, false);
					}
					this.nextAttack = -1;
					this.nextAttackComplete = false;
				}
				else if (this.state == BaseUnit.MonState.IDLE0)
				{
					if (this.nextAttack == 1 && !this.bashping)
					{
						// Copies go three and six rows away, staying on one side near the edges.
						// Examples: row 1 gives rows 4 and 7, row 10 gives rows 7 and 4, and row 5
						// gives rows 2 and 8.
						if (this.targetRow < 3)
						{
							this.create1 = this.targetRow + 3;
							this.create2 = this.targetRow + 6;
						}
						else if (this.targetRow > 8)
						{
							this.create1 = this.targetRow - 3;
							this.create2 = this.targetRow - 6;
						}
						else
						{
							this.create1 = this.targetRow - 3;
							this.create2 = this.targetRow + 3;
						}
						// rand selects the one survivor among the three: copy 1 gets false when
						// rand is 0, copy 2 when rand is 1, and the caster keeps reserv_dead false
						// only when rand is 2.
						this.rand = UnityEngine.Random.Range(0, 3);
						this.pos = this.trans.localPosition;
						this.thisSprite.color = new Color(1f, 1f, 1f, 0.75f);
						this.thisColor = this.thisSprite.color;
						if (DataBase.Instance.selectstage == "infinity")
						{
							// The infinity stage places the copies on AI soldier tracks 0 and 2 at
							// a fixed level of 30.
							MonsterManager.Instance.CreateMonster("monster_reaperdeathside", new Vector3(this.pos.x, (float)GameManager.Instance.aisolidierTrack[0], 0f), 0, (this.rand != 0) ? true : false, 30);
							MonsterManager.Instance.CreateMonster("monster_reaperdeathside", new Vector3(this.pos.x, (float)GameManager.Instance.aisolidierTrack[2], 0f), 2, (this.rand != 1) ? true : false, 30);
						}
						else
						{
							MonsterManager.Instance.CreateMonster("monster_reaperdeathside", new Vector3(this.pos.x, (float)GameManager.Instance.monTrackY[this.create1], 0f), this.create1, (this.rand != 0) ? true : false, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_reaperdeathside"]]);
							MonsterManager.Instance.CreateMonster("monster_reaperdeathside", new Vector3(this.pos.x, (float)GameManager.Instance.monTrackY[this.create2], 0f), this.create2, (this.rand != 1) ? true : false, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_reaperdeathside"]]);
						}
						if (this.rand == 2)
						{
							this.reserv_dead = false;
						}
						else
						{
							this.reserv_dead = true;
						}
						this.nextAttack = -1;
						this.nextAttackComplete = false;
						this.ChangeState(BaseUnit.MonState.SHOW, false);
					}
				}
				else
				{
					this.ChangeState(this.nextState, false);
				}
			}
			this.thisSprite.SetSprite(this.stateStr + "_" + this.num);
			if (this.bashSpriteLife)
			{
				this.bashSprite.SetSprite(this.stateStr + "_" + this.num);
			}
		}
	}

	public override bool ChangeIdle0()
	{
		this.ChangeStateInit();
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		// Entering the illusion cast enables bash and enlarges the bash sprite.
		if (this.nextAttack == 1)
		{
			this.bash = true;
			this.BashScaleUp();
		}
		this.nextState = BaseUnit.MonState.IDLE1;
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
		// Walking again re-enables isSkillHit, which is turned off when a cry starts.
		this.isSkillHit = true;
		return true;
	}

	public override bool ChangeSkill0()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		// The cry reuses the idle animation and returns to BREATH.
		this.stateStr = "idle";
		this.maxnum = this.idlenum;
		this.nextState = BaseUnit.MonState.BREATH;
		return true;
	}

	public override bool ChangeKnockBack()
	{
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		base.ChangeKnockBack();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		// Any reaction state interrupts the cry: its flags clear immediately and the buff ring is
		// hidden.
		this.CallCry();
		this.skillRoundObj.SetActive(false);
		this.nextState = BaseUnit.MonState.WAKE;
		return true;
	}

	/// <summary>
	/// SHOW plays the walk frames in place, resets the flicker timers and picks a first random
	/// interval.
	/// </summary>
	public override bool ChangeShow()
	{
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.showTime = 0f;
		this.showwaitTime = 0f;
		this.showcount = 0;
		this.randShowTime = UnityEngine.Random.Range(0.05f, 0.25f);
		this.nextState = BaseUnit.MonState.SHOW;
		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(0xF, false, "voice", 3, -1, false, 0f);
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

	public override bool ChangeDead()
	{
		this.ChangeStateInit();
		base.ChangeDead();
		this.thisSprite.gameObject.SetActive(false);
		this.bodyCollider.enabled = false;
		// Death credits one "reaperdeathside" kill.
		GameManager.Instance.AddSupportHunt("reaperdeathside", 1);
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
		// A cry choice still pending at attack time enlarges the bash sprite.
		if (this.nextAttack == 2)
		{
			this.BashScaleUp();
		}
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
		this.CallCry();
		this.skillRoundObj.SetActive(false);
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
		this.skillRoundObj.SetActive(false);
		this.CallCry();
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
		this.skillRoundObj.SetActive(false);
		this.CallCry();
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
		this.skillRoundObj.SetActive(false);
		this.CallCry();
		this.nextState = BaseUnit.MonState.WAKE;
		return true;
	}

	public override bool ChangeWake()
	{
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		// Base wake handling runs before ChangeStateInit here.
		base.ChangeWake();
		this.ChangeStateInit();
		return true;
	}

	private void Update()
	{
		this.BaseUpdate();
		switch (this.state)
		{
		case BaseUnit.MonState.BREATH:
			// A queued cry takes priority over any other choice in BREATH. It marks the cry
			// active, records nextAttack 2 and starts a skill ping; SKILL0 begins once the ping
			// ends.
			if (this.nextcry)
			{
				this.nextcry = false;
				this.callCry = true;
				this.nextAttack = 2;
				this.nextAttackComplete = true;
				this.SetSkillPing(3, BaseUnit.MonState.NONE);
				this.isSkillHit = false;
			}
			else
			{
				// With no pending choice, the monster attacks the player directly, lets breath
				// lead into WALK when there is no target, or rolls a choice against an enemy.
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
						this.nextState = BaseUnit.MonState.WALK;
					}
				}
				else if (this.nextAttack == 1)
				{
					if (!this.bashping)
					{
						this.ChangeState(BaseUnit.MonState.IDLE0, false);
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
			break;
		case BaseUnit.MonState.WALK:
			if (this.enemy || this.helloPlayer)
			{
				this.ChangeState(BaseUnit.MonState.BREATH, false);
			}
			else if (this.nextcry)
			{
				this.nextcry = false;
				this.callCry = true;
				this.nextAttack = 2;
				this.nextAttackComplete = true;
				this.SetSkillPing(3, BaseUnit.MonState.BREATH);
				this.isSkillHit = false;
			}
			else
			{
				this.pos = this.trans.localPosition;
				this.pos.x -= Time.deltaTime * this.speed * GameManager.Instance.gameTimeScale;
				if (DataBase.Instance.selectstage != "infinity" && this.pos.x < -350f)
				{
					this.pos.x = -350f;
				}
				this.trans.localPosition = this.pos;
			}
			break;
		case BaseUnit.MonState.SHOW:
			// showwaitTime measures the whole SHOW phase, while showTime times each flicker step.
			this.showwaitTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
			this.showTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
			// Each random interval of 0.05 to 0.25 seconds toggles showcount between 0 (visible)
			// and 1 (hidden).
			if (this.showTime > this.randShowTime)
			{
				this.showcount++;
				this.showTime = 0f;
				this.randShowTime = UnityEngine.Random.Range(0.05f, 0.25f);
			}
			if (this.showcount > 1)
			{
				this.showcount = 0;
			}
			if (this.showcount == 0)
			{
				this.thisMesh.enabled = true;
				// The attack begins only on a visible step after two scaled seconds, so it never
				// starts while the mesh is hidden.
				if (this.showwaitTime >= 2f)
				{
					this.ChangeState(BaseUnit.MonState.ATTACK, false);
				}
			}
			else if (this.showcount == 1)
			{
				this.thisMesh.enabled = false;
			}
			break;
		}
	}

	/// <summary>
	/// Positions a monster at an exact point. It makes the sprite translucent, sets reserv_dead
	/// from _reserv and makes SHOW the next state.
	/// </summary>
	public override void SetPositionNow(Vector3 appearpos, int _row, bool _reserv)
	{
		this.pos = appearpos;
		this.row = _row;
		this.SetTrack(this.row);
		this.thisSprite.color = new Color(1f, 1f, 1f, 0.75f);
		this.thisColor = this.thisSprite.color;
		this.targetRow = _row;
		this.trans.localPosition = this.pos;
		this.SetSpriteDepth(false, -1);
		this.SetTrackScale(this.pos);
		this.reserv_dead = _reserv;
		this.nextState = BaseUnit.MonState.SHOW;
	}

	public override void SetPosition(int _row, int _col)
	{
		this.pos = this.GetSetPos(_row, _col);
		this.row = _row;
		this.SetTrack(this.row);
		this.targetRow = _row;
		this.trans.localPosition = this.pos;
		this.SetSpriteDepth(false, -1);
		if (this.state != BaseUnit.MonState.AIRBORNE)
		{
			this.SetTrackScale(this.pos);
		}
	}

	private void SelectAttack()
	{
		if (!this.nextAttackComplete)
		{
			// Example: with an "_illusion" value of 20, rolls 0 to 19 (20%) choose the illusion
			// unless NOSKILL is active; everything else is a plain attack.
			this.rand = UnityEngine.Random.Range(0, 100);
			if (this.rand < DataBase.Instance.monHaveList[this.monNameStr + "_illusion"] && !this.IsBuff(UnitBuffType.NOSKILL))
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
				// The illusion waits for a skill ping, after which Update moves to IDLE0.
				this.SetSkillPing(3, BaseUnit.MonState.BREATH);
				break;
			}
		}
		else
		{
			this.ChangeState(BaseUnit.MonState.BREATH, false);
		}
		// helloPlayer is cleared after every selection.
		this.helloPlayer = false;
	}

	protected override void CheckAttack()
	{
		this.SelectAttack();
	}

	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		// A cry is rolled only when none is queued or running and the unit has no buffs. Example:
		// per_cry 15 triggers on rolls 0 to 14. The damage is then applied by base.Hit either way.
		if (!this.nextcry && !this.callCry && this.buffList.Count == 0)
		{
			this.rand = UnityEngine.Random.Range(0, 100);
			if (this.rand < this.per_cry && !this.IsBuff(UnitBuffType.NOSKILL))
			{
				this.nextcry = true;
			}
		}
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}
}
