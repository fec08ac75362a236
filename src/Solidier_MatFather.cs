/*
 * A short-range unit that charges along its track at high speed and cannot be damaged, because Hit
 * is empty, isInvincible is set and hp is 1. Its power comes from the saved goblinbig level stats
 * plus a rune bonus. Update moves it while in WALK and turns BREATH straight back into WALK.
 * AnimationLoop steps frames and moves to nextState once a state's last frame passes. Each
 * CheckAttack override hits its target once and calls NowDeathSet with "nowdeath". Knockback,
 * airborne, stun, icicle and waterball changes are all refused by returning false.
 */
using System.Collections;
using UnityEngine;

public class Solidier_MatFather : BaseSolidier
{
	private float hitMove;

	/// <summary>
	/// Power of goblinbig at its saved level. It is the base for this unit's power and is passed
	/// unscaled to the knockback collider.
	/// </summary>
	private float parentpower;

	private int attackmaxnum = 9;

	private BaseUnit tempEnemy;

	public tk2dSprite attackeffect;

	private int attackaninum;

	/// <summary>
	/// Child "knockbackcollider" object. Its collider is disabled in OnceInit, and its script is
	/// given the AI side, power and track.
	/// </summary>
	private GameObject knockObj;

	private BoxCollider knockCol;

	private KnockBackCollider knockScript;

	private Bullet_Bomb bulletBomb;

	private int returnpower;

	public override void OnceInit()
	{
		base.OnceInit();
		callCheckEnemy = true;
		searchXvalue = 120f;
		airType = "short";
		tribeType = UnitTribe.MAT;
		attackLength = "short";
		monNameStr = "matfather";
		// The shader is set on the materials of the collection held in DataBase, so anything else
		// drawing with this collection gets the same shader.
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		knockNextState = MonState.WALK;
		attackCheckFrame = 9;
		walknum = 9;
		hitnum = 9;
		attacknum = 17;
		idlenum = 19;
		breathnum = 19;
		spriteWidth = 156;
		spriteHeight = 134;
		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		width = 178;
		height = 165;
		deadPos = new Vector3(-11f, 60f, 0f);
		knockObj = moveRootTrans.Find("knockbackcollider").gameObject;
		knockCol = knockObj.GetComponent<BoxCollider>();
		knockCol.enabled = false;
		knockScript = knockObj.GetComponent<KnockBackCollider>();
		knockScript.SetAI(isAI);
		// The object is left inactive once the one-time setup ends.
		base.gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();
		initloopTime = 0.05f;
		initSkillHit = false;
		egnore_statebad = true;
		egnore_buff = true;
		// With hp 1, the empty Hit override and invincibility, nothing applied through Hit can
		// reduce hp.
		isInvincible = true;
		inithp = 1f;
		maxhp = inithp;
		hp = maxhp;
		hpguage.ClipRect = new Rect(0f, 0f, 1f, 1f);
		initspeed = 600f;
		beforespeed = initspeed;
		speed = beforespeed;
		parentpower = DataBase.Instance.solidierStatList["goblinbig_" + SaveLoadManager.Instance.GetSolidierLevel("goblinbig")].power;
		// Power is parentpower × (1 + rune value). For example, parentpower 100 and attrivalue[0]
		// 0.2 give 120.
		initpower = parentpower + parentpower * DataBase.Instance.runeInfoList[RUNELIST.GB_BEASTMASTER.ToString()].attrivalue[0];
		beforepower = initpower;
		power = beforepower;
		knockScript.power = parentpower;
		def = 0f;
		mdef = 0f;
		// No attack delay and no attack range, so the unit attacks only when the base class
		// reports contact.
		attackTerm = 0f;
		beforeAttackTerm = attackTerm;
		initAttackTerm = attackTerm;
		attackrange = 0;
		beforeAttackRange = attackrange;
		initAttackRange = attackrange;
		attackType = "p";
		elemental = typeElemental.NONE;
		hpguage.SetSprite("hp_gray");
		AudioManager.Instance.Play(54, false, "voice", 3);
		// Reset to -1 here and on walk; every CheckAttack override sets it to 0.
		nextAttack = -1;
		nextAttackComplete = false;
	}

	protected override IEnumerator AnimationLoop()
	{
		thisSprite.gameObject.SetActive(true);
		while (true)
		{
			yield return new WaitForSeconds(loopTime);
			num++;
			if (state == MonState.AIRBORNE)
			{
				// While airborne, the frame holds at 5 in airboneState 0 and at hitnum in
				// airboneState 1.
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
			// WAKE holds on frame 5 until moveRootTrans returns to its origin.
			if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
			{
				num = 5;
			}
			// For example, attack has maxnum 17. Frame 18 wraps to 0 and switches to nextState
			// BREATH, which Update then turns into WALK.
			if (num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				ChangeState(nextState);
			}
			// Frames are named state plus index, for example "run_3".
			thisSprite.SetSprite(stateStr + "_" + num);
			if (bashSpriteLife)
			{
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}

	/// <summary>
	/// Empty on purpose in effect: incoming hits do nothing to this unit.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
	}

	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		stateStr = "idle";
		maxnum = idlenum;
		return true;
	}

	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "run";
		maxnum = walknum;
		loopTime = 0.02f;
		knockScript.track = track;
		// Walking again clears the attack flags, so a later contact can fire CheckAttack once
		// more.
		nextAttack = -1;
		nextAttackComplete = false;
		return true;
	}

	public override bool ChangeRun()
	{
		ChangeStateInit();
		stateStr = "run";
		maxnum = walknum;
		loopTime = 0.02f;
		nextState = MonState.RUN;
		return true;
	}

	public override bool ChangeKnockBack()
	{
		return false;
	}

	public override bool ChangeHit()
	{
		// Attack and hit are refused in any of these control states. The unit never enters most of
		// them, because their Change methods return false.
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.BREATH;
		return true;
	}

	public override bool ChangeDead()
	{
		ChangeStateInit();
		base.ChangeDead();
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		return true;
	}

	public override bool ChangeAttack()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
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
		return false;
	}

	public override bool ChangeStun()
	{
		return false;
	}

	public override bool ChangeIcicle()
	{
		return false;
	}

	public override bool ChangeWaterBall()
	{
		return false;
	}

	public override bool ChangeWake()
	{
		// Only resets the state; no animation name or frame count is set.
		ChangeStateInit();
		return true;
	}

	private void Update()
	{
		BaseUpdate();
		switch (state)
		{
		case MonState.WALK:
			pos = trans.localPosition;
			if (isAI)
			{
				// AI units move toward -x, player units toward +x. At speed 600, a deltaTime of
				// 0.016 and a time scale of 1, that is 9.6 units per frame.
				pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			}
			else
			{
				pos.x += Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			}
			trans.localPosition = pos;
			break;
		case MonState.BREATH:
			// BREATH lasts no longer than one Update, so an attack leads straight back into
			// running.
			ChangeState(MonState.WALK);
			break;
		}
	}

	public override void SetPositionNow(int _row, int _col)
	{
		pos = Vector3.zero;
		if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
		{
			// x steps back 55 per column: column 2 gives 530. In aibattle and infinity, y is a
			// random one of the first three AI tracks, not the given row.
			pos.x = 640 - _col * 55;
			pos.y = GameManager.Instance.aisolidierTrack[Random.Range(0, 3)];
		}
		else
		{
			pos.x = 640 - _col * 55;
			pos.y = GameManager.Instance.monTrackY[_row];
		}
		if (!isAI)
		{
			// Player units are turned 180° about y to face the enemy side.
			trans.localEulerAngles = Vector3.up * 180f;
		}
		row = _row;
		trans.localPosition = pos;
		SetTrack();
		SetSpriteDepth(-1);
		SetTrackScale(pos);
	}

	public override void SetPosition(int _row, int _col)
	{
		pos = Vector3.zero;
		if (DataBase.Instance.selectstage == "aibattle")
		{
			if (isAI)
			{
				pos.x = 1900f;
			}
			else
			{
				pos.x = -800f;
			}
			pos.y = GameManager.Instance.aisolidierTrack[_row];
		}
		else
		{
			pos.x = -800f;
			pos.y = GameManager.Instance.monTrackY[_row];
		}
		if (!isAI)
		{
			trans.localEulerAngles = Vector3.up * 180f;
		}
		// Unlike SetPositionNow, the stored row is _row×3+1, so _row 1 gives 4.
		row = _row * 3 + 1;
		trans.localPosition = pos;
		SetTrack();
		SetSpriteDepth(-1);
		if (state != MonState.AIRBORNE)
		{
			SetTrackScale(pos);
		}
	}

	protected override void CheckAttack()
	{
		nextAttack = 0;
		NowDeathSet("nowdeath", "no");
		if ((bool)enemyScript)
		{
			// Knocks the enemy back in the unit's travel direction, -7 for AI and 7 for the
			// player. The (bool) cast uses Unity's destroyed-object check.
			enemyScript.KnockbackSet(isAI ? (-7) : 7, 0.01f, true, GetFinalPower());
		}
	}

	protected override void CheckAttack_Gate()
	{
		nextAttack = 0;
		NowDeathSet("nowdeath", "no");
		GameManager.Instance.GateHit(elemental, enemyGate, GetFinalPower());
	}

	protected override void CheckAttack_AIGate()
	{
		nextAttack = 0;
		NowDeathSet("nowdeath", "no");
		// Unlike the other hits, no power is passed, only the side flag.
		GameManager.Instance.AIGateHit(elemental, enemyGate, isAI);
	}

	protected override void CheckAttack_Player()
	{
		nextAttack = 0;
		NowDeathSet("nowdeath", "no");
		GameManager.Instance.Hit(elemental, this, attackType, GetFinalPower());
	}

	protected override void CheckAttack_AIPlayer()
	{
		nextAttack = 0;
		NowDeathSet("nowdeath", "no");
		GameManager.Instance.AIHit(elemental, this, attackType, GetFinalPower());
	}
}
