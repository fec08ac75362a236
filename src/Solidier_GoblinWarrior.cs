using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Melee goblin soldier. Unit behaviour runs from two loops: AnimationLoop advances frames and
/// fires attacks and skills on fixed frames, while Update moves the unit and picks the next state.
/// nextAttack carries the pending action between them: -1 means none, 1000 a plain attack, 99 the
/// forward dash, 105 the bomber summon, 54 a skill0 rune attack, and the other listed values short
/// rune attacks.
/// </summary>
public class Solidier_GoblinWarrior : BaseSolidier
{
	private float hitMove;

	private BaseUnit tempEnemy;

	public tk2dSprite attackeffect;

	private int attackmaxnum = 9;

	private int attackaninum;

	private GameObject itemBox;

	private tk2dSprite itemSprite;

	private tk2dSprite boxSprite;

	private GameObject knockObj;

	private BoxCollider knockCol;
    private KnockBackCollider knockScript;

    private int alchemyGold;

	private Bullet_Meteo bulletMeteo;

	private Bullet_Bomb bulletBomb;

	private int returnpower;

	private string temprunename;

	private Bullet_Object bulletObj;

	public Solidier_GoblinWarrior()
	{
	}

	public override void OnceInit()
	{
		base.OnceInit();
		this.callCheckEnemy = true;
		this.searchXvalue = 115f;
		this.airType = "short";
		this.tribeType = UnitTribe.GOBLIN;
		this.attackLength = "short";
		this.monNameStr = "goblinwarrior";
		// The shader swap changes materials on the shared collection in DataBase, so every unit
		// using "solidier_goblinwarrior" sees it, not just this instance.
		for (int i = 0; i < DataBase.Instance.gameCollect[string.Concat("solidier_", this.monNameStr)].materials.Length; i++)
		{
			DataBase.Instance.gameCollect[string.Concat("solidier_", this.monNameStr)].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		this.thisSprite.Collection = DataBase.Instance.gameCollect[string.Concat("solidier_", this.monNameStr)];
		this.bashSprite.Collection = DataBase.Instance.gameCollect[string.Concat("solidier_", this.monNameStr)];
		this.knockNextState = BaseUnit.MonState.WALK;
		this.attackCheckFrame = 12;
		this.walknum = 15;
		this.hitnum = 9;
		this.attacknum = 20;
		this.idlenum = 16;
		this.breathnum = 17;
		this.spriteWidth = 96;
		this.spriteHeight = 124;
		// This lookup runs after the collection is assigned to thisSprite above, so that
		// assignment lands on whatever thisSprite referenced before the lookup.
		this.thisSprite = this.moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		this.itemBox = this.moveRoot.transform.Find("item_back").gameObject;
		this.boxSprite = this.itemBox.GetComponent<tk2dSprite>();
		this.itemSprite = this.itemBox.transform.Find("item_img").GetComponent<tk2dSprite>();
		// Click and up both route to ClickItemBox; the activeSelf check there keeps one tap from
		// paying out twice.
		this.itemBox.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ClickItemBox";
		this.itemBox.GetComponent<tk2dUIItem>().SendMessageOnUpMethodName = "ClickItemBox";
		this.itemBox.SetActive(false);
		this.width = 170;
		this.height = 146;
		this.deadPos = new Vector3(8f, 60f, 0f);
		this.attackeffect.gameObject.SetActive(false);
		this.SetSolidierNum();
		this.knockObj = this.moveRootTrans.Find("knockbackcollider").gameObject;
		this.knockCol = this.knockObj.GetComponent<BoxCollider>();
        this.knockScript = this.knockObj.GetComponent<KnockBackCollider>();
        // The knockback collider needs the side before it is used, so ToTheSky hits the opposing
        // side only.
        this.knockScript.SetAI(isAI);
		base.gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();
		this.initloopTime = 0.05f;
		this.initSkillHit = false;
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		// RuneStatCheck fills the rune percentages first; each is then clamped to a symmetric
		// range, e.g. runepower_per 0.9 becomes 0.6 and -0.8 becomes -0.6.
		this.RuneStatCheck();
		if (this.runepower_per > 0.6f)
		{
			this.runepower_per = 0.6f;
		}
		if (this.runepower_per < -0.6f)
		{
			this.runepower_per = -0.6f;
		}
		if (this.rune_hp_per > 0.45f)
		{
			this.rune_hp_per = 0.45f;
		}
		if (this.rune_hp_per < -0.45f)
		{
			this.rune_hp_per = -0.45f;
		}
		if (this.rune_def_per > 0.5f)
		{
			this.rune_def_per = 0.5f;
		}
		if (this.rune_def_per < -0.5f)
		{
			this.rune_def_per = -0.5f;
		}
		if (this.rune_mdef_per > 0.5f)
		{
			this.rune_mdef_per = 0.5f;
		}
		if (this.rune_mdef_per < -0.5f)
		{
			this.rune_mdef_per = -0.5f;
		}
		if (this.rune_movespeed_per > 0.6f)
		{
			this.rune_movespeed_per = 0.6f;
		}
		if (this.rune_movespeed_per < -0.6f)
		{
			this.rune_movespeed_per = -0.6f;
		}
		if (this.rune_attackterm_per > 0.4f)
		{
			this.rune_attackterm_per = 0.4f;
		}
		if (this.rune_attackterm_per < -0.4f)
		{
			this.rune_attackterm_per = -0.4f;
		}
		if (this.rune_ppass_per > 0.5f)
		{
			this.rune_ppass_per = 0.5f;
		}
		if (this.rune_ppass_per < -0.5f)
		{
			this.rune_ppass_per = -0.5f;
		}
		if (this.rune_mpass_per > 0.5f)
		{
			this.rune_mpass_per = 0.5f;
		}
		if (this.rune_mpass_per < -0.5f)
		{
			this.rune_mpass_per = -0.5f;
		}
		if (this.elemental_damage_add_per > 0.7f)
		{
			this.elemental_damage_add_per = 0.7f;
		}
		if (this.elemental_damage_add_per < -0.7f)
		{
			this.elemental_damage_add_per = -0.7f;
		}
		if (this.elemental_damage_minus_per > 0.55f)
		{
			this.elemental_damage_minus_per = 0.55f;
		}
		if (this.elemental_damage_minus_per < -0.55f)
		{
			this.elemental_damage_minus_per = -0.55f;
		}
		if (this.rune_socket_doubleattack_per > 0.6f)
		{
			this.rune_socket_doubleattack_per = 0.6f;
		}
		if (this.rune_socket_doubleattack_per < -0.6f)
		{
			this.rune_socket_doubleattack_per = -0.6f;
		}
		if (this.rune_socket_doublecall_per > 0.2f)
		{
			this.rune_socket_doublecall_per = 0.2f;
		}
		if (this.rune_socket_doublecall_per < -0.2f)
		{
			this.rune_socket_doublecall_per = -0.2f;
		}
		if (this.rune_socket_bansa_per > 0.25f)
		{
			this.rune_socket_bansa_per = 0.25f;
		}
		if (this.rune_socket_bansa_per < -0.25f)
		{
			this.rune_socket_bansa_per = -0.25f;
		}
		if (this.rune_socket_blood_per > 0.6f)
		{
			this.rune_socket_blood_per = 0.6f;
		}
		if (this.rune_socket_blood_per < -0.6f)
		{
			this.rune_socket_blood_per = -0.6f;
		}
		if (this.rune_socket_heal_per > 0.1f)
		{
			this.rune_socket_heal_per = 0.1f;
		}
		if (this.rune_socket_heal_per < -0.1f)
		{
			this.rune_socket_heal_per = -0.1f;
		}
		if (DataBase.Instance.runeInfoList.ContainsKey(RUNELIST.GW_TOTHESKY.ToString()))
		{
			// The dash collider hits with base power plus the rune's first attribute as a
			// fraction, e.g. power 100 and attrivalue[0] 0.5 gives 150. This reads power before
			// the minimums below are applied.
			this.knockScript.power = this.power + this.power * DataBase.Instance.runeInfoList[RUNELIST.GW_TOTHESKY.ToString()].attrivalue[0];
		}
		this.knockCol.enabled = false;
		// The heal ticks every 3 seconds, first after 3, and is scheduled only for a positive heal
		// percentage; the percentage was already clamped to 0.1 above.
		if (this.rune_socket_heal_per > 0f)
		{
			base.InvokeRepeating("RuneSocketHeal", 3f, 3f);
		}
		// Floors keep stats usable after negative rune modifiers: hp and power at least 1, speed
		// at least 10, attack term at least 0.5. Each raises both the base and the current value.
		if (this.maxhp < 1f)
		{
			this.maxhp = 1f;
			this.hp = this.maxhp;
		}
		if (this.beforepower < 1f)
		{
			this.beforepower = 1f;
			this.power = this.beforepower;
		}
		if (this.beforespeed < 10f)
		{
			this.beforespeed = 10f;
			this.speed = 10f;
		}
		if (this.beforeAttackTerm < 0.5f)
		{
			this.beforeAttackTerm = 0.5f;
			this.attackTerm = 0.5f;
		}
	}

	private void Alchemy()
	{
        // The payout is a tenth of current hp, truncated, e.g. hp 57 gives 5 gold, so it is fixed
        // at the moment the box appears.
        this.alchemyGold = (int)(this.hp * 0.1f);
		this.itemBox.SetActive(true);
	}

	private void ClickItemBox()
	{
		if (this.itemBox.activeSelf)
		{
			this.itemBox.SetActive(false);
			GameManager.Instance.SetInfoGold(this.alchemyGold);
			this.alchemyGold = 0;
			// Once collected, the next box appears 10 seconds later, so this method and Alchemy
			// keep rescheduling each other.
			base.Invoke("Alchemy", 10f);
		}
	}

	protected override IEnumerator AnimationLoop()
	{
		this.thisSprite.SetSprite(string.Concat(this.stateStr, "_", this.num));
		this.thisSprite.gameObject.SetActive(true);
		while (true)
		{
			yield return new WaitForSeconds(this.loopTime);
			this.num++;
			// During airborne, knockback, stun, icicle and water ball the frame stops at 5, or at
			// hitnum while airborne with airboneState 1, so the pose holds until another state
			// change releases it. Wake holds only while moveRoot is still displaced.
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
			// Skill0 fires on frame 4: 105 spawns a goblinbomber on this track, using a different
			// offset for the AI side, and 54 performs a rune attack and starts the attack
			// cooldown. Both clear nextAttack afterwards so the skill fires once.
			if (this.state == BaseUnit.MonState.SKILL0 && this.num == 4)
			{
				this.PlayRuneSound();
				if (this.nextAttack == 105)
				{
					this.SetDamageLabel(RUNELIST.GW_CALL.ToString(), true);
					if (this.isAI)
					{
						GameManager.Instance.solidierMng.AICreateSolidierChild("goblinbomber", this.track, -16);
					}
					else
					{
						GameManager.Instance.solidierMng.CreateSolidierChild("goblinbomber", this.track, 18);
					}
				}
				if (this.nextAttack == 54)
				{
					this.ShortRuneAttack(this.nextAttack);
					this.attackPossible = false;
					this.SetAttackPossibleInit();
				}
				this.nextAttack = -1;
				this.nextAttackComplete = false;
			}
			// The dash starts on frame 8, before the hit frame 12; case 99 below then skips the
			// normal damage.
			if (this.state == BaseUnit.MonState.ATTACK && this.num == 8 && this.nextAttack == 99)
			{
				this.PlayRuneSound();
				base.StartCoroutine("ToTheSky");
				this.SetDamageLabel(RUNELIST.GW_TOTHESKY.ToString(), true);
			}
			if (this.state == BaseUnit.MonState.ATTACK && this.num == this.attackCheckFrame)
			{
				AudioManager.Instance.Play(56, false, "effect", 4, -1, false, 0f);
				// With nothing queued, the hit frame falls back to 1000, a plain attack.
				if (this.nextAttack == -1)
				{
					this.nextAttack = 1000;
				}
				switch (this.nextAttack)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
					case 20:
					case 21:
					case 22:
					case 23:
					case 24:
					case 25:
					case 26:
					case 27:
					case 28:
					case 29:
					case 30:
					case 31:
					case 32:
					case 33:
					case 34:
					case 35:
					case 36:
					case 37:
					case 38:
					case 39:
					case 40:
					case 41:
					case 42:
					case 43:
					case 44:
					case 45:
					case 46:
					case 47:
					case 48:
					case 49:
					case 50:
					case 51:
					case 52:
					case 53:
					case 100:
					case 101:
					case 102:
					case 103:
					{
						this.PlayRuneSound();
						this.ShortRuneAttack(this.nextAttack);
						break;
					}
					case 99:
					{
						break;
					}
					default:
					{
						this.fastattack = false;
						// A plain attack clears fastattack first, so the cooldown and reset below
						// always run after it.
						this.returnpower = this.Attack(0f);
						break;
					}
				}
				if (!this.fastattack)
				{
					// A bomber summon queued by Hit during this swing is kept so that Breath can
					// still start Skill0.
					if (this.nextAttack != 105)
					{
						this.nextAttack = -1;
						this.nextAttackComplete = false;
					}
					this.attackPossible = false;
					this.SetAttackPossibleInit();
				}
			}
			// attackaninum is never changed in the code shown, so this check depends on other code
			// moving it past attackmaxnum.
			if (this.attackaninum > this.attackmaxnum)
			{
				this.attackeffect.gameObject.SetActive(false);
			}
			if (this.num > this.maxnum)
			{
				this.num = 0;
				this.SetAttackPossibleInit();
				this.attackeffect.gameObject.SetActive(false);
				// When a clip ends, hit goes to Walk if there is no enemy and to Breath otherwise.
				// Other states follow nextState unless fastattack is set.
				if (this.state != BaseUnit.MonState.HIT)
				{
					if (!this.fastattack)
					{
						this.ChangeState(this.nextState, false);
					}
				}
				else if (this.enemy == null)
				{
					this.ChangeState(BaseUnit.MonState.WALK, false);
				}
				else
				{
					this.ChangeState(BaseUnit.MonState.BREATH, false);
				}
			}
			this.thisSprite.SetSprite(string.Concat(this.stateStr, "_", this.num));
			if (this.bashSpriteLife)
			{
				this.bashSprite.SetSprite(string.Concat(this.stateStr, "_", this.num));
			}
		}
	}

	/// <summary>
	/// Dash: moves 7 units per step until 100 units total, that is 15 steps or 105 units, with the
	/// knockback collider on only meanwhile. x is clamped at -350 for AI, at 27.5 short of AI gate
	/// 2 in aibattle, and otherwise at 60 short of the track's right edge.
	/// </summary>
	private IEnumerator ToTheSky()
	{
		float allmove = 0f;
		float speed;
		if (this.isAI)
		{
			speed = (float)-7;
		}
		else
		{
			speed = 7f;
		}
		this.knockCol.enabled = true;
		this.knockScript.track = this.track;
		while (true)
		{
			allmove += speed;
			this.pos = this.trans.localPosition;
			this.pos.x = this.pos.x + speed;
			if (this.isAI)
			{
				if (this.pos.x < -350f)
				{
					this.pos.x = (float)-350;
				}
			}
			else if (DataBase.Instance.selectstage == "aibattle")
			{
				if (this.pos.x > GameManager.Instance.aigateObj[2].transform.localPosition.x - 27.5f)
				{
					this.pos.x = GameManager.Instance.aigateObj[2].transform.localPosition.x - 27.5f;
				}
			}
			else if (this.pos.x > GameManager.Instance.X_RIGHT[this.track] - 60f)
			{
				this.pos.x = GameManager.Instance.X_RIGHT[this.track] - 60f;
			}
			this.trans.localPosition = this.pos;
			// The wait is shorter than a typical frame, so in practice about one step runs per
			// frame.
			yield return new WaitForSeconds(0.005f);
			if (Mathf.Abs(allmove) >= 100f)
			{
				break;
			}
		}
		this.knockCol.enabled = false;
		yield break;
	}

	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
        if (isInvincible)
            return;
		// _isBansa false marks reflected damage; skipping the rune handling stops two reflecting
		// units from bouncing damage back and forth forever.
		if (_isBansa)
		{
			if (this.rune_socket_bansa_per > 0f && attacker)
			{
				// The reflected share goes back with attacker null and _isBansa false, so it
				// cannot reflect again. With bansa 0.25 and 80 damage, 20 is returned.
				attacker.Hit(elem, _damage * this.rune_socket_bansa_per, "Solidier", "long", this.attackType, null, 0f, false, false, false);
			}
			this.temprunename = DataBase.Instance.runeenumlist[RUNELIST.GW_CALL];
			if (this.IsEquipRune(this.temprunename))
			{
				this.randf = Constants.GetRandRuneSkillPercent();
				// The summon needs the proc roll, a cooldown entry and a ready cooldown; a missing
				// key skips it rather than throwing.
				if (this.randf < DataBase.Instance.runeInfoList[this.temprunename].appearPer && this.skillCoolList.ContainsKey(this.temprunename) && this.skillCoolList[this.temprunename])
				{
					this.nextAttack = 105;
					this.nextAttackComplete = true;
					this.CompleteDefRune(attacker, this.temprunename);
				}
			}
			this.Rune_Fair();
			_damage = this.Rune_Link(_damage, _who, _attackLength, _attackType, attacker);
			if (!this.IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.FAIR]))
			{
				_damage = GameManager.Instance.solidierMng.GetInsteadUnit(this.isAI, this.track, elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef);
			}
			_tempReduce += this.DefenceRune(attacker, _damage, _attackType);
		}
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}

	private void Stop()
	{
		// Stopping by name works because ToTheSky was started by name. The collider is also
		// switched off, since the coroutine's own cleanup does not run when it is stopped.
		base.StopCoroutine("ToTheSky");
		this.knockCol.enabled = false;
	}

	public override bool ChangeIdle0()
	{
		this.ChangeStateInit();
		this.stateStr = "idle0";
		this.maxnum = this.idlenum;
		this.nextState = BaseUnit.MonState.BREATH;
		this.attackeffect.gameObject.SetActive(false);
		return true;
	}

	public override bool ChangeIdle1()
	{
		this.ChangeStateInit();
		this.stateStr = "idle1";
		this.maxnum = this.idlenum;
		this.nextState = BaseUnit.MonState.BREATH;
		this.attackeffect.gameObject.SetActive(false);
		return true;
	}

	public override bool ChangeSkill0()
	{
		// Skill0 reuses the idle0 frames, and the effect on frame 4 happens well before the clip
		// ends.
		this.ChangeStateInit();
		this.stateStr = "idle0";
		this.maxnum = this.idlenum;
		this.nextState = BaseUnit.MonState.BREATH;
		this.BashScaleUp();
		this.attackeffect.gameObject.SetActive(false);
		return true;
	}

	public override bool ChangeWalk()
	{
		this.ChangeStateInit();
		this.stateStr = "walk";
		this.maxnum = this.walknum;
		this.nextState = BaseUnit.MonState.WALK;
		this.attackeffect.gameObject.SetActive(false);
		// Entering Walk drops any queued action, since Walk only moves while nextAttack is -1.
		this.nextAttack = -1;
		this.nextAttackComplete = false;
		return true;
	}

	public override bool ChangeKnockBack()
	{
		// Control states do not stack: while one is active, new ones are refused until Wake. The
		// same guard appears below.
		if (this.state == BaseUnit.MonState.AIRBORNE || this.state == BaseUnit.MonState.WAKE || this.state == BaseUnit.MonState.KNOCKBACK || this.state == BaseUnit.MonState.WATERBALL || this.state == BaseUnit.MonState.STUN || this.state == BaseUnit.MonState.ICICLE)
		{
			return false;
		}
		this.ChangeStateInit();
		base.ChangeKnockBack();
		this.stateStr = "hit";
		this.maxnum = this.hitnum;
		this.nextState = BaseUnit.MonState.WAKE;
		this.Stop();
		this.attackeffect.gameObject.SetActive(false);
		return true;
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
		this.attackeffect.gameObject.SetActive(false);
		return true;
	}

	public override bool ChangeDead()
	{
		this.ChangeStateInit();
		base.ChangeDead();
		this.thisSprite.gameObject.SetActive(false);
		this.bodyCollider.enabled = false;
		this.attackeffect.gameObject.SetActive(false);
		// Stop here cancels a dash in progress and disables its collider.
		this.Stop();
		if (this.IsEquipRune(RUNELIST.FAIR.ToString()))
		{
			GameManager.Instance.solidierMng.DeadInsteadDelete(this);
		}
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
		// Only a queued rune action gets the enlarged bash sprite. The dash clip also plays
		// faster, 0.015 seconds per frame against 0.02.
		if (this.nextAttack != 1000 && this.nextAttack != -1)
		{
			this.BashScaleUp();
		}
		this.loopTime = 0.02f;
		if (this.nextAttack == 99)
		{
			this.loopTime = 0.015f;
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
		this.attackeffect.gameObject.SetActive(false);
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
		this.nextState = BaseUnit.MonState.WAKE;
		this.Stop();
		this.attackeffect.gameObject.SetActive(false);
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
		this.Stop();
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
		this.Stop();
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
		this.Stop();
		this.nextState = BaseUnit.MonState.WAKE;
		return true;
	}

	public override bool ChangeWake()
	{
		// Refusing re-entry keeps the wake clip from restarting.
		if (this.state == BaseUnit.MonState.WAKE)
		{
			return false;
		}
		base.ChangeWake();
		this.ChangeStateInit();
		return true;
	}

	private void Update()
	{
		this.BaseUpdate();
#if UNITY_EDITOR
		// Pressing C knocks this unit back regardless of its state.
		if (Input.GetKeyDown(KeyCode.C))
		{
            KnockbackSet((float)-7, 0.01f, false, 0f, false);
		}
#endif
		switch (this.state)
		{
			case BaseUnit.MonState.WALK:
			{
				// The unit moves only when nothing is queued and no target is present. The AI side
				// walks toward negative x, scaled by gameTimeScale.
				if (this.nextAttack == -1 && !(this.enemy != null) && !this.helloPlayer && !this.helloAi)
				{
					if (!this.helloGate)
					{
						this.pos = this.trans.localPosition;
						if (this.isAI)
						{
                            this.pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
						}
						else
						{
                            this.pos.x += Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
						}
						this.trans.localPosition = this.pos;
						break;
					}
					else if (!(DataBase.Instance.selectstage == "aibattle") && !(DataBase.Instance.selectstage == "infinity"))
					{
						if (!GameManager.Instance.gatelife[this.enemyGate])
						{
							this.helloGate = false;
						}
						else
						{
							this.ChangeState(BaseUnit.MonState.BREATH, false);
						}
					}
					else if (this.isAI)
					{
						if (GameManager.Instance.aigatehp_enemy[this.enemyGate] >= GameManager.Instance.aigateMaxhp[this.enemyGate])
						{
							this.helloGate = false;
						}
						else
						{
							this.ChangeState(BaseUnit.MonState.BREATH, false);
						}
					}
					else if (GameManager.Instance.aigatehp_me[this.enemyGate] >= GameManager.Instance.aigateMaxhp[this.enemyGate])
					{
						this.helloGate = false;
					}
					else
					{
						this.ChangeState(BaseUnit.MonState.BREATH, false);
					}
				}
				else
				{
					this.ChangeState(BaseUnit.MonState.BREATH, false);
					break;
				}
				break;
			}
			case BaseUnit.MonState.BREATH:
			{
				if (this.nextAttack != -1)
				{
					// 105 goes to Skill0 without waiting for attackPossible. Other queued actions
					// wait for the cooldown and, except 1000, for bashping to clear.
					if (this.nextAttack != 105)
					{
						if (this.attackPossible)
						{
							if (this.nextAttack != 1000)
							{
								if (this.nextAttack == 54)
								{
									if (!this.bashping)
									{
										this.ChangeState(BaseUnit.MonState.SKILL0, false);
									}
								}
								else if (!this.bashping)
								{
									this.ChangeState(BaseUnit.MonState.ATTACK, false);
								}
							}
							else
							{
								this.ChangeState(BaseUnit.MonState.ATTACK, false);
							}
						}
					}
					else
					{
						this.ChangeState(BaseUnit.MonState.SKILL0, false);
					}
				}
				else if (this.attackPossible)
				{
					if (!this.helloAi && !this.helloPlayer)
					{
						if (this.helloGate && !(DataBase.Instance.selectstage == "aibattle") && !(DataBase.Instance.selectstage == "infinity"))
						{
							if (!GameManager.Instance.gatelife[this.enemyGate])
							{
								this.helloGate = false;
								this.ChangeState(BaseUnit.MonState.WALK, false);
							}
							else
							{
								this.ChangeState(BaseUnit.MonState.ATTACK, false);
							}
						}
						else if (this.helloGate && this.isAI)
						{
							if (GameManager.Instance.aigatehp_enemy[this.enemyGate] >= GameManager.Instance.aigateMaxhp[this.enemyGate])
							{
								this.helloGate = false;
								this.ChangeState(BaseUnit.MonState.WALK, false);
							}
							else
							{
								this.ChangeState(BaseUnit.MonState.ATTACK, false);
							}
						}
						else if (this.helloGate && !this.isAI)
						{
							if (GameManager.Instance.aigatehp_me[this.enemyGate] >= GameManager.Instance.aigateMaxhp[this.enemyGate])
							{
								this.helloGate = false;
								this.ChangeState(BaseUnit.MonState.WALK, false);
							}
							else
							{
								this.ChangeState(BaseUnit.MonState.ATTACK, false);
							}
						}
						else if (this.enemy == null)
						{
							// Only nextState is set here, so the unit walks after the breath clip
							// finishes rather than immediately.
							this.nextState = BaseUnit.MonState.WALK;
						}
						else
						{
							this.ChangeState(BaseUnit.MonState.ATTACK, false);
						}
					}
					else
					{
						this.ChangeState(BaseUnit.MonState.ATTACK, false);
					}
				}
				else if (this.helloGate && !(DataBase.Instance.selectstage == "aibattle") && !(DataBase.Instance.selectstage == "infinity"))
				{
					if (!GameManager.Instance.gatelife[this.enemyGate])
					{
						this.helloGate = false;
						this.ChangeState(BaseUnit.MonState.WALK, false);
					}
				}
				else if (this.helloGate && this.isAI)
				{
					if (GameManager.Instance.aigatehp_enemy[this.enemyGate] >= GameManager.Instance.aigateMaxhp[this.enemyGate])
					{
						this.helloGate = false;
						this.ChangeState(BaseUnit.MonState.WALK, false);
					}
				}
				else if (this.helloGate && !this.isAI)
				{
					if (GameManager.Instance.aigatehp_me[this.enemyGate] >= GameManager.Instance.aigateMaxhp[this.enemyGate])
					{
						this.helloGate = false;
						this.ChangeState(BaseUnit.MonState.WALK, false);
					}
				}
				else if (this.enemy == null && !this.helloGate && !this.helloAi && !this.helloPlayer)
				{
					this.nextState = BaseUnit.MonState.WALK;
					break;
				}
				break;
			}
		}
	}

	public override void SetPositionNow(int _row, int _col)
	{
		this.pos = Vector3.zero;
		if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
		{
			// Columns step 55 units left from x 640, e.g. column 2 gives 530. In aibattle and
			// infinity the y value comes from a random track of three.
			this.pos.x = 640 - _col * 55;
			this.pos.y = GameManager.Instance.aisolidierTrack[UnityEngine.Random.Range(0, 3)];
		}
		else
		{
			this.pos.x = 640 - _col * 55;
			this.pos.y = GameManager.Instance.monTrackY[_row];
		}
		if (this.isAI)
		{
			this.trans.localEulerAngles = Vector3.up * 180f;
		}
		this.row = _row;
		this.trans.localPosition = this.pos;
		this.SetTrack();
		this.SetSpriteDepth(-1);
		// The item box draws at the body's order and its image one above it, so the box stays in
		// front of the unit.
		this.boxSprite.SortingOrder = this.thisSprite.SortingOrder;
		this.itemSprite.SortingOrder = this.thisSprite.SortingOrder + 1;
		this.SetTrackScale(this.pos);
	}

	public override void SetPosition(int _row, int _col)
	{
		this.pos = Vector3.zero;
		this.pos = this.GetSetPos(_row, _col);
		if (this.isAI)
		{
			this.trans.localEulerAngles = Vector3.up * 180f;
		}
		// row here is a slot on a track grid three times finer than the input, e.g. input 2 gives
		// 7.
		this.row = _row * 3 + 1;
		this.trans.localPosition = this.pos;
		this.SetTrack();
		this.SetSpriteDepth(-1);
		this.boxSprite.SortingOrder = this.thisSprite.SortingOrder;
		this.itemSprite.SortingOrder = this.thisSprite.SortingOrder + 1;
		if (this.state != BaseUnit.MonState.AIRBORNE)
		{
			this.SetTrackScale(this.pos);
		}
		// This runs at most once per unit because doublecall is set before the roll. With
		// doublecall_per 0.2, one placement in five spawns a copy 0.3 seconds later.
		if (!(this.doublecall || this.rune_socket_doublecall_per <= 0f))
		{
			this.doublecall = true;
			float num = UnityEngine.Random.Range(0f, 1f);
			if (num < this.rune_socket_doublecall_per)
			{
				base.Invoke("DoubleCall", 0.3f);
			}
		}
	}

	private void DoubleCall()
	{
		if (this.isAI)
			GameManager.Instance.solidierMng.AICreateSolidier(this.monNameStr, false);
		else
			GameManager.Instance.solidierMng.CreateSolidier(this.monNameStr, false, this.track);
	}
}
