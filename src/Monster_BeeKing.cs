/*
 * A flying boss that walks left along its track, stops when a soldier comes within attackrange,
 * lowers its sprite root and then attacks. Update picks the attack through SelectAttackType. The
 * normal shot waits on a throw-effect object until it reports isAttackPossible or isCancle, while
 * both skills wait in BREATH for the skill ping. AnimationLoop fires the chosen bullets on frame
 * attackCheckFrame and returns to IDLE1, which starts AttackMoveUp and, once at the top, WALK
 * again. The seven disabling states block most transitions, and InitActive clears the pending
 * effect, bash and enemy.
 */
using System.Collections;
using UnityEngine;

public class Monster_BeeKing : BaseMonster
{
	private GameObject childEffect;

	private Monster_GoblinThrowEffect childEffectScript;

	private float hitMove;

	private Vector3 searchAttackPos;

	private string idlestate = "none";

	private int per_pass;

	private int per_fastattack;

	private Bullet_Straight bulletStraight;

	/// <summary>
	/// Sets the shader on the collection's own materials, so every sprite sharing that collection
	/// draws with it. per_fastattack and per_pass are cumulative percentage thresholds read by
	/// SelectAttackType.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();
		callCheckEnemy = false;
		airType = "air";
		tribeType = UnitTribe.BEE;
		attackLength = "long";
		monNameStr = "beeking";
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		knockNextState = MonState.WALK;
		attackCheckFrame = 8;
		walknum = 11;
		hitnum = 7;
		attacknum = 16;
		idlenum = 11;
		spriteWidth = 138;
		spriteHeight = 100;
		width = 197;
		height = 181;
		per_fastattack = (int)DataBase.Instance.monHaveList[monNameStr + "_fastattack"];
		per_pass = (int)DataBase.Instance.monHaveList[monNameStr + "_fastattack"] + (int)DataBase.Instance.monHaveList[monNameStr + "_passattack"];
		deadPos = new Vector3(6f, 57f, 0f);
		base.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// A nextAttack of -1 means no attack is chosen. An idlestate of "none" lets the next IDLE1
	/// start AttackMoveDown.
	/// </summary>
	public override void Init()
	{
		base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;
		egnore_airborn = true;
		childEffect = null;
		nextAttack = -1;
		nextAttackComplete = false;
		idlestate = "none";
		AudioManager.Instance.Play(3, isLoop: false, "voice", 3);
	}

	/// <summary>
	/// Waits loopTime per frame, which is set per state and drops to 0.03 for the fast attack.
	/// Knockback, stun, icicle and waterball hold at frame 5. AIRBORNE holds at 5 while
	/// airboneState is 0 and at hitnum when it is 1, and WAKE holds at 5 until moveRoot is back at
	/// moveRotBefore.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(loopTime);
			num++;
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
			if (state == MonState.KNOCKBACK && num > 5)
			{
				num = 5;
			}
			if (state == MonState.STUN && num > 5)
			{
				num = 5;
			}
			if (state == MonState.ICICLE && num > 5)
			{
				num = 5;
			}
			if (state == MonState.WATERBALL && num > 5)
			{
				num = 5;
			}
			if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != moveRotBefore)
			{
				num = 5;
			}
			if (state == MonState.ATTACK && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(4, isLoop: false, "voice", 3);
                switch (nextAttack)
                {
                    case 0:
                        {
                            // Every shot starts 30 units left of and 40 units above the bee and
                            // aims 100 units further left, so it flies straight left on the bee's
                            // track.
                            searchAttackPos = new Vector3(-30f, 40f, 0f) + trans.localPosition + new Vector3(-100f, 0f, 0f);
                            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                            if (bulletNum != -1)
                            {
                                bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                                bulletStraight.Init(elemental, attackType, this, trans.localPosition + new Vector3(-30f, 40f, 0f), searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "bee_", 0, 0f, false, false);
                                bulletStraight.SetTurn("", 180f);
                                rand = Random.Range(0, 100);
                                // The poison roll compares 0–99 with the monster's poison
                                // percentage. A value of 25, for example, poisons on rolls 0–24,
                                // and NOSKILL blocks poison entirely.
                                if ((float)rand < DataBase.Instance.monHaveList[monNameStr + "_poison"] && !IsBuff(UnitBuffType.NOSKILL))
                                {
                                    bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(0f), "Poison");
                                    bulletStraight.SetPoison(DataBase.Instance.monSkillData["poison_power"], DataBase.Instance.monSkillData["poison_damage"], DataBase.Instance.monSkillData["poison_time"]);
                                }
                                else
                                {
                                    bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(0f), "");
                                }
                                bulletStraight.SetTargetTrack(track);
                                bulletStraight.SetCollider(Vector3.zero, new Vector3(40f, 25f, 1f));
                                bulletStraight.SetEgnoreGate();
                            }
                            break;
                        }
                    case 1:
                        // The yield inside this loop pauses the whole animation, so with a
                        // fastattack_count of 3 the frames stall for about 0.45 s while the shots
                        // go out 0.15 s apart.
                        for (int i = 0; i < DataBase.Instance.monSkillData["fastattack_count"]; i++)
                        {
                            searchAttackPos = new Vector3(-30f, 40f, 0f) + trans.localPosition + new Vector3(-100f, 0f, 0f);
                            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                            if (bulletNum != -1)
                            {
                                bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                                bulletStraight.Init(elemental, attackType, this, trans.localPosition + new Vector3(-30f, 40f, 0f), searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "bee_", 0, 0f, false, false);
                                bulletStraight.SetTurn("", 180f);
                                bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(DataBase.Instance.monSkillData["fastattack_power"]), "");
                                bulletStraight.SetCollider(Vector3.zero, new Vector3(40f, 25f, 1f));
                                bulletStraight.SetTargetTrack(track);
                                bulletStraight.SetEgnoreGate();
                            }
                            yield return new WaitForSeconds(0.15f);
                        }
                        break;
                    case 2:
                        {
                            searchAttackPos = new Vector3(-30f, 40f, 0f) + trans.localPosition + new Vector3(-100f, 0f, 0f);
                            bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
                            if (bulletNum != -1)
                            {
                                bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
                                bulletStraight.Init(elemental, attackType, this, trans.localPosition + new Vector3(-30f, 40f, 0f), searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "bee_", 0, 0f, false, false);
                                bulletStraight.SetTurn("", 180f);
                                bulletStraight.SetTargetInfo(bulletNum, "Monster", "NotMonster", false, GetFinalPower(DataBase.Instance.monSkillData["passattack_power"]), "");
                                bulletStraight.SetPass((int)DataBase.Instance.monSkillData["passattack_count"]);
                                bulletStraight.SetCollider(Vector3.zero, new Vector3(40f, 25f, 1f));
                                bulletStraight.SetTargetTrack(track);
                                bulletStraight.SetEgnoreGate();
                            }
                            break;
                        }
                }
                // Clearing the choice makes the next SelectAttackType roll again. attackPossible
                // is cleared, so IDLE1 starts no further attack until it is set again.
                nextAttack = -1;
                nextAttackComplete = false;
				attackPossible = false;
				SetAttackPossibleInit();
			}
			if (num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				if (state == MonState.ATTACK)
				{
					ChangeState(nextState);
				}
				else
				{
					ChangeState(nextState);
				}
			}
			thisSprite.SetSprite(stateStr + "_" + num);
			if (bashSpriteLife)
			{
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}

	/// <summary>
	/// Called from knockback, chaos, stun, waterball, icicle and death. It clicks and drops any
	/// pending throw effect, so Update no longer polls it.
	/// </summary>
	private void InitActive()
	{
		if (childEffect != null)
		{
			childEffectScript.Click();
			childEffect = null;
		}
		StopBash();
		ClearEnemy();
		helloPlayer = false;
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
	/// A move starts only when the root rests at one end: "none" lowers it and "downwait" raises
	/// it. While "down" or "up" is running, no second coroutine starts. The coroutines are started
	/// by name so they can stop themselves with StopCoroutine.
	/// </summary>
	public override bool ChangeIdle1()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "idle";
		maxnum = idlenum;
		if (idlestate == "none")
		{
			StartCoroutine("AttackMoveDown");
		}
		else if (idlestate == "downwait")
		{
			StartCoroutine("AttackMoveUp");
		}
		nextState = MonState.IDLE1;
		return true;
	}

	public override bool ChangeBreath()
	{
		ChangeStateInit();
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.BREATH;
		return true;
	}

	/// <summary>
	/// Walking cancels any pending throw effect, hides the bash sprite and clears the chosen
	/// attack, so the next stop rolls a new one.
	/// </summary>
	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		if (childEffect != null)
		{
			childEffectScript.Click();
			childEffect = null;
		}
		if (bashSpriteLife)
		{
			bashSprite.gameObject.SetActive(value: false);
		}
		nextAttack = -1;
		nextAttackComplete = false;
		nextState = MonState.WALK;
		SetTrack();
		SetSpriteDepth();
		return true;
	}

	/// <summary>
	/// Resetting idlestate to "none" makes the first IDLE1 after recovery lower the root again.
	/// Stun, waterball and icicle do the same.
	/// </summary>
	public override bool ChangeKnockBack()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
		{
			return false;
		}
		ChangeStateInit();
		base.ChangeKnockBack();
		stateStr = "hit";
		maxnum = hitnum;
		idlestate = "none";
		InitActive();
		nextState = MonState.WAKE;
		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(5, isLoop: false, "voice", 3);
	}

	public override bool ChangeHit()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
		return true;
	}

	public override bool ChangeDead()
	{
		ChangeStateInit();
		base.ChangeDead();
		InitActive();
		thisSprite.gameObject.SetActive(value: false);
		bodyCollider.enabled = false;
		GameManager.Instance.AddSupportHunt("beeking");
		return true;
	}

	/// <summary>
	/// Skill attacks (1 and 2) scale up the bash sprite, and the fast attack shortens the frame
	/// time to 0.03 s. The IDLE1 that follows raises the root again through AttackMoveUp.
	/// </summary>
	public override bool ChangeAttack()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "att";
		maxnum = attacknum;
		isSkillHit = false;
		nextState = MonState.IDLE1;
		if (nextAttack > 0)
		{
			BashScaleUp();
		}
		if (nextAttack == 1)
		{
			loopTime = 0.03f;
		}
		nextAttackComplete = false;
		return true;
	}

	/// <summary>
	/// Chaos keeps the current animation values. It only sets monsterNullCheck and clears pending
	/// actions through InitActive.
	/// </summary>
	public override bool ChangeChaos()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
		{
			return false;
		}
		monsterNullCheck = true;
		InitActive();
		return true;
	}

	public override bool ChangeStun()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
		{
			return false;
		}
		ChangeStateInit();
		InitActive();
		idlestate = "none";
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}

	public override bool ChangeWaterBall()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
		{
			return false;
		}
		ChangeStateInit();
		InitActive();
		idlestate = "none";
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}

	public override bool ChangeIcicle()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
		{
			return false;
		}
		ChangeStateInit();
		InitActive();
		idlestate = "none";
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}

	public override bool ChangeWake()
	{
		if (state == MonState.WAKE)
		{
			return false;
		}
		ChangeStateInit();
		base.ChangeWake();
		return true;
	}

	/// <summary>
	/// Moves 2.5 units every 0.02 s, not scaled by gameTimeScale, so going from 50 to 110 takes 24
	/// steps, about 0.48 s, before WALK. If a disabling state is active, it exits without changing
	/// idlestate.
	/// </summary>
	private IEnumerator AttackMoveUp()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
		{
			yield break;
		}
		float atkSpeed = 2.5f;
		idlestate = "up";
		while (true)
		{
			pos = moveRootTrans.localPosition;
			pos.y += atkSpeed;
			if (pos.y >= 110f)
			{
				pos.y = 110f;
				moveRootTrans.localPosition = pos;
				ChangeState(MonState.WALK);
				idlestate = "none";
				StopCoroutine("AttackMoveUp");
				break;
			}
			moveRootTrans.localPosition = pos;
			yield return new WaitForSeconds(0.02f);
		}
	}

	/// <summary>
	/// Mirrors AttackMoveUp downward to 50 and ends in "downwait", the state that Update's IDLE1
	/// case waits for before attacking.
	/// </summary>
	private IEnumerator AttackMoveDown()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE || state == MonState.CHAOS)
		{
			yield break;
		}
		float atkSpeed = 2.5f;
		idlestate = "down";
		while (true)
		{
			pos = moveRootTrans.localPosition;
			pos.y -= atkSpeed;
			if (pos.y <= 50f)
			{
				pos.y = 50f;
				moveRootTrans.localPosition = pos;
				idlestate = "downwait";
				StopCoroutine("AttackMoveDown");
				break;
			}
			moveRootTrans.localPosition = pos;
			yield return new WaitForSeconds(0.02f);
		}
	}

	private void Update()
	{
		BaseUpdate();
		switch (state)
		{
		case MonState.BREATH:
			// Skill attacks wait here until the bash ping from SetSkillPing has finished.
			if (nextAttack != -1 && !bashping)
			{
				ChangeState(MonState.ATTACK);
			}
			break;
		case MonState.WALK:
			pos = trans.localPosition;
			// SelectAttackType runs right after entering IDLE1 because ChangeWalk cleared the
			// choice. The later call in IDLE1 keeps this roll, since nextAttackComplete is set.
			if (GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, false) < (float)attackrange)
			{
				ChangeState(MonState.IDLE1);
				SelectAttackType();
			}
			else
			{
				pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
				// Outside the "infinity" stage, the bee never walks past x = -350.
				if (DataBase.Instance.selectstage != "infinity" && pos.x < -350f)
				{
					pos.x = -350f;
				}
				trans.localPosition = pos;
			}
			break;
		case MonState.IDLE1:
			// Attacks begin only once the root has fully descended and attackPossible is set.
			if (idlestate != "downwait" || !attackPossible)
			{
				break;
			}
			if (childEffect == null)
			{
				SelectAttackType();
				switch (nextAttack)
				{
				case 0:
					childEffect = GameManager.Instance.throwMng.Appear();
					childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
					childEffectScript.Init(GetFinalPower(0f), trans.localPosition + Vector3.up * 60f);
					break;
				case 1:
				case 2:
					SetSkillPing(3, MonState.BREATH);
					break;
				}
				// Skills leave here and continue from BREATH. Only the normal attack goes on to
				// poll its throw effect.
				if (nextAttack != 0)
				{
					break;
				}
			}
			if (childEffect != null)
			{
				if (childEffectScript.isAttackPossible)
				{
					childEffect = null;
					ChangeState(MonState.ATTACK);
				}
				// A cancelled throw clears attackPossible and sends the bee back up, which ends in
				// WALK.
				if (childEffectScript.isCancle)
				{
					childEffect = null;
					attackPossible = false;
					SetAttackPossibleInit();
					if (idlestate == "downwait")
					{
						StartCoroutine("AttackMoveUp");
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Rolls 0–99 against the cumulative thresholds. With fastattack 20 and passattack 15, per_pass
	/// is 35, so rolls 0–19 pick the fast burst (1), 20–34 the pass shot (2) and 35–99 the normal
	/// shot (0). NOSKILL forces 0, and nothing is rerolled until nextAttackComplete is cleared.
	/// </summary>
	private void SelectAttackType()
	{
		if (!nextAttackComplete)
		{
			rand = Random.Range(0, 100);
			if ((float)rand < (float)per_fastattack && !IsBuff(UnitBuffType.NOSKILL))
			{
				nextAttack = 1;
			}
			else if ((float)rand < (float)per_pass && !IsBuff(UnitBuffType.NOSKILL))
			{
				nextAttack = 2;
			}
			else
			{
				nextAttack = 0;
			}
			nextAttackComplete = true;
		}
	}

	/// <summary>
	/// x is set to 640 - col * 55, so column 4 gives 420, and y comes from the row's monTrackY
	/// entry.
	/// </summary>
	public override void SetPositionNow(int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = 640 - _col * 55;
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		trans.localPosition = pos;
		SetSpriteDepth();
		SetTrack(row);
		SetTrackScale(pos);
	}

	/// <summary>
	/// track is row / 3 with integer division, so rows 0–2 give track 0 and rows 3–5 give track 1.
	/// Track scaling is skipped while AIRBORNE.
	/// </summary>
	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		track = _row / 3;
		trans.localPosition = pos;
		SetSpriteDepth();
		if (state != MonState.AIRBORNE)
		{
			SetTrackScale(pos);
		}
	}
}
