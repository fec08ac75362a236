/*
 * Runs a boss monster that drops in from above, wanders between columns and tracks, and fights by
 * stepping through fixed sequences of attack codes. Update polls the current state every frame and
 * chooses the next transition, above all from BREATH, which acts as the decision point.
 * AnimationLoop advances animation frames, fires each attack's effect on a set frame and applies
 * nextState once an animation ends. Movement runs through tweenPos, whose finish callbacks
 * (PlayNextPattern, RunBack) return control to the state machine. The methods share nextAttack,
 * nextAttackComplete, nowSkillSet, skillingCount, walktype and weakHP, so an interruption clears
 * them together.
 */
using UnityEngine;
using System.Collections;

public class Boss_Mat : BaseMonster
{
	private TweenRotation skillRot;

	/// <summary>
	/// Becomes true once the SHOW descent reaches the ground, which stops Update from moving
	/// moveRootTrans again.
	/// </summary>
	private bool isAround;

	/// <summary>
	/// Grid row and column: set by SetPosition and recomputed from the current position before
	/// spawning helpers. The rush branch in Update also stores a raw x coordinate in targetCol.
	/// </summary>
	private int targetRow;

	private int targetCol;

	private int bashCheckFrame;

	/// <summary>
	/// Weak gauge. Each qualifying hit adds 20, so five such hits reach weakMax (100), and BREATH
	/// or WALK then switch to HOLD.
	/// </summary>
	private float weakHP;

	private float weakMax;

	private GameObject knockObj;

	private BoxCollider knockCol;

	private KnockBackCollider knockScript;

	private Vector3 tempPos;

	private Bullet_Bomb bulletBomb;

	private TweenPosition tweenPos;

	private Vector3 dirPos;

	private Vector3 walkPos;

	private Vector3 rushPos;

	private int crynum;

	private int roundbashnum;

	private int defencenum;

	private int runnum;

	private int deadnum;

	/// <summary>
	/// Each array is a sequence of nextAttack codes. SelectAttack picks one array at random and
	/// plays its codes in order. Codes 4 and 5 never appear here and are queued only by Hit.
	/// </summary>
	private System.Collections.Generic.List<int[]> skillSetList = new System.Collections.Generic.List<int[]>();

	/// <summary>
	/// The previous walk type, which SelectWalkType refuses to draw again so the same walk never
	/// repeats twice in a row.
	/// </summary>
	private int beforeWalk = -1;

	[HideInInspector]
	public int nowSkillSet = -1;

	private const int BACKWARD = 0;

	private const int FORWARD = 1;

	private const int TRACKMOVE_UP = 2;

	private const int TRACKMOVE_DOWN = 3;

	/// <summary>
	/// Exclusive upper bound for Random.Range, so walk types are drawn from 0 to 3.
	/// </summary>
	private const int MAXWALK = 4;

	/// <summary>
	/// True means the skill is available. Using it clears the flag, and a delayed Invoke restores
	/// it after 20 s (cry) or 40 s (call).
	/// </summary>
	private bool skillcool_cry;

	private bool skillcool_callmat;

	/// <summary>
	/// nextAttack holds these values as literals. Update maps 0 to ATTACK, 1 and 5 to SKILL2, 2 to
	/// IDLE1, 3 to RUN and 4 to SKILL0.
	/// </summary>
	private const int HEADATTACK = 0;

	private const int ROUNDATTACK = 1;

	private const int DEFENCE = 2;

	private const int RUN = 3;

	private const int CRY = 4;

	private const int CALLMAT = 5;

	/// <summary>
	/// Set when an attack frame lands while helloPlayer is true. At the end of that animation it
	/// makes InitAttack send the boss walking to a random spot.
	/// </summary>
	private bool initattack;

	private int rand2;

	/// <summary>
	/// Gates CheckAttack. It becomes true when a walk tween arrives (PlayNextPattern) or
	/// immediately for a FORWARD walk.
	/// </summary>
	private bool findOK;

	/// <summary>
	/// -1 means no walk is chosen yet. AnimationLoop picks one before it enters WALK.
	/// </summary>
	private int walktype;

	private int skillingCount;

	/// <summary>
	/// HP before base.Hit runs, so the damage actually taken can be reported afterwards.
	/// </summary>
	private float nowHP;

	/// <summary>
	/// One-time setup: stats, frame counts, sprite collection, skill sets and the knockback
	/// collider. It registers itself as the boss and ends by deactivating its own game object.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();
		callCheckEnemy = true;
		searchXvalue = 220f;
		airType = "short";
		tribeType = UnitTribe.MAT;
		skillcool_cry = true;
		skillcool_callmat = true;
		attackLength = "short";
		monNameStr = "bossmat";
		// Changes the shader on every material of the shared "monster_bossmat" collection, which
		// affects every sprite drawn from that collection, not just this instance.
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

		// For example, set 4 runs rush (3), head attack (0) and then defence (2).
		skillSetList.Add(new int[] { 1 });
		skillSetList.Add(new int[] { 3, 1 });
		skillSetList.Add(new int[] { 0 });
		skillSetList.Add(new int[] { 2, 3 });
		skillSetList.Add(new int[] { 3, 0, 2 });

		// Frame counts are last frame indices. AnimationLoop plays frames 0 through maxnum, so
		// walk shows frames 0–15.
		knockNextState = MonState.BREATH;
		attackCheckFrame = 10;
		bashCheckFrame = 11;
		walknum = 15;
		hitnum = 9;
		attacknum = 17;
		idlenum = 19;
		breathnum = 19;
		roundbashnum = 16;
		defencenum = 14;
		runnum = 9;
		deadnum = 19;
		crynum = 17;
		spriteWidth = 310;
		spriteHeight = 220;
		deadHeight = 142;
		GameManager.Instance.bossMonster = this;
		// Child collider that pushes units during RUN. It stays disabled except between ChangeRun
		// and the next SetStop.
		knockObj = moveRootTrans.Find("knockbackcollider").gameObject;
		knockCol = knockObj.GetComponent<BoxCollider>();
		knockScript = knockObj.GetComponent<KnockBackCollider>();
		knockScript.SetAI(true);
		tweenPos = GetComponent<TweenPosition>();
		bashPos = new Vector3(-3f, 84f, 0f);
		width = 379;
		height = 357;
		deadPos = new Vector3(-17f, 100f, 0f);
		skillRot = thisSprite.GetComponent<NGUI360TweenRotation>();
		// The boss hides its own bar and reports HP through GameManager's enemyhpGuage, which Init
		// enables.
		hpback.gameObject.SetActive(false);
		hpguage.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Per-spawn reset. The boss starts in SHOW, held 900 units up by SetPosition, and dontTouch
	/// stays set until Update lands it.
	/// </summary>
	public override void Init()
	{
		base.Init();
		IamBoss = true;
		GameManager.Instance.isboss = gameObject;
		egnore_airborn = false;
		egnore_bloodloss = true;
		egnore_burn = true;
		egnore_freeze = true;
		egnore_icicle = false;
		egnore_knockback = false;
		egnore_poison = true;
		egnore_shork = true;
		egnore_stun = false;
		egnore_waterball = true;
		weakHP = 0f;
		weakMax = 100f;
		initloopTime = 0.05f;
		initSkillHit = false;
		isHitDead = false;
		initattack = false;

		skillingCount = 0;
		nowSkillSet = -1;

		state = MonState.SHOW;
		walktype = -1;
		nextAttack = -1;
		nextAttackComplete = false;
		GameManager.Instance.enemyhpGuage.gameObject.SetActive(true);
		GameManager.Instance.enemyhpGuage.Init((int)maxhp, 5, this);
		// Knockback contact deals 80% of the boss's base final power.
		knockScript.power = GetFinalPower(0f) * 0.8f;
		knockCol.enabled = false;
		beforespeed = speed;
		loopTime = 0.05f;
		stateStr = "breath";
		num = 0;
		maxnum = breathnum;
		GameManager.Instance.dontTouch = true;
		// GateProtected reschedules itself, so it repeats every 10 seconds. Nothing in this class
		// cancels it.
		Invoke("GateProtected", 10f);
	}

	void GateProtected()
	{
		GameManager.Instance.GateProtected();
		Invoke("GateProtected", 10f);
	}

	/// <summary>
	/// Groggy effect for HOLD. Every 0.02 s it spins the effect by 200° and changes its scale by
	/// 0.01, reversing direction once the scale passes below 0.9 or above 1.1. It loops until
	/// FinishHold stops it.
	/// </summary>
	private IEnumerator GrogyAni()
	{
		waterballeffect.gameObject.SetActive(true);
		waterballeffect.SetSprite("grogy");
		waterballeffect.transform.localPosition = new Vector3(-11f, 92f, 0f);
		float grogyspeed = -0.01f;
		while (true)
		{
			Vector3 grogyAnble = waterballeffect.transform.localEulerAngles;
			grogyAnble.z += 200f;
			waterballeffect.transform.localEulerAngles = grogyAnble;
			Vector3 grogyScale = waterballeffect.transform.localScale;
			grogyScale.x += grogyspeed;
			grogyScale.y += grogyspeed;
			if (grogyScale.x < 0.9f && grogyspeed < 0f)
			{
				grogyspeed *= -1f;
			}
			if (grogyScale.x > 1.1f && grogyspeed > 0f)
			{
				grogyspeed *= -1f;
			}
			waterballeffect.transform.localScale = grogyScale;
			yield return new WaitForSeconds(0.02f);
		}
	}

	/// <summary>
	/// Column to x is 640 - 55*col, so column 15 gives -185. The y value comes from monTrackY, and
	/// track = row/3, so rows 0–2 are track 0 and rows 9–11 are track 3.
	/// </summary>
	public override void SetPosition(int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = 640 - 55 * _col;
		pos.y = GameManager.Instance.monTrackY[_row];
		// Lifts the visible root 900 units so the SHOW state can drop it down into place.
		moveRootTrans.localPosition = Vector3.up * 900f;
		row = _row;
		targetRow = _row;
		targetCol = _col;
		track = _row / 3;
		trans.localPosition = pos;
		SetSpriteDepth(false);

		// A zero-length tween from pos to pos, so tweenPos holds the new spot instead of replaying
		// stale from/to values.
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0f;
		tweenPos.PlayForward();

		SetTrackScale(pos);
	}

	/// <summary>
	/// Each loopTime tick advances num. Some states freeze on a frame until another method changes
	/// state, the boss changes its attack effects on frame 10, and overrunning maxnum applies
	/// nextState.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(loopTime);
			num++;
			// Death holds its last frame instead of looping.
			if (state == MonState.DEAD)
			{
				if (num > maxnum)
				{
					num = maxnum;
				}
			}
			if (state == MonState.AIRBORNE)
			{
				// Airborne holds frame 5 in phase 0 and the hit pose in phase 1.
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
			if (state == MonState.HOLD)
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
			// WAKE holds frame 5 until moveRootTrans has returned to zero.
			if (state == MonState.WAKE)
			{
				if (num > 5 && moveRootTrans.localPosition != Vector3.zero)
				{
					num = 5;
				}
			}
			if (state == MonState.ATTACK)
			{
				// The head attack lands on frame 10 by spawning a "boom" bullet 153 units left of
				// the boss with a 180×90 collider. If ActiveBullet returns -1, no bullet is
				// spawned, but the queued attack is still cleared.
				if (num == attackCheckFrame)
				{
					if (helloPlayer)
					{
						initattack = true;
					}
					switch (nextAttack)
					{
						case 0:
							break;
					}
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
					if (bulletNum != -1)
					{
						SetTrack();
						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
						bulletBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.left * 153f, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f);
						bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0f));
						bulletBomb.SetOpenCollider();
						bulletBomb.SetTargetTrack(track);
						bulletBomb.SetCollider(new Vector3(0f, 0f, 0f), new Vector3(180f, 90f, 1f));
					}
					nextAttack = -1;
					nextAttackComplete = false;
				}
			}
			if (state == MonState.SKILL0)
			{
				// Cry (code 4) damages every alive soldier at power factor 0.2 and stuns each one
				// for 2 s. The list is copied first, so soldiers that change the list while being
				// hit do not upset the loop.
				if (num == 10)
				{
					switch (nextAttack)
					{
						case 4:
							BaseUnit[] atklist = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
							GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(atklist);
							for (int i = 0; i < atklist.Length; i++)
							{
								atklist[i].Hit(elemental, GetFinalPower(0.2f), "Monster", "long", "m", this, 0f, false, false);
								atklist[i].StunSet(2f, true);
							}
							// The effect bullet has zero power and a zero-size collider, so it
							// only shows the effect. The cry's damage comes from the loop above.
							bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
							if (bulletNum != -1)
							{
								SetTrack();
								bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
								bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("char"), "fra_effect_", 10, 0.05f);
								bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, 0f);
								bulletBomb.SetCloseCollider();
								bulletBomb.SetAniNum(4);
								bulletBomb.SetTurn(string.Empty, 180f);
								bulletBomb.SetSpritePos(new Vector3(-392f, 160f, 0f));
								bulletBomb.SetTargetTrack(track);
								bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
							}
							break;
					}
					nextAttack = -1;
					nextAttackComplete = false;
				}
			}
			if (state == MonState.SKILL2)
			{
				// SKILL2 shares the bash animation between round attack (1) and calling helpers
				// (5).
				if (num == 10)
				{
					if (helloPlayer)
					{
						initattack = true;
					}
					switch (nextAttack)
					{
						case 1:
							BaseUnit[] doinglist1 = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
							GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(doinglist1);
							for (int i = 0; i < doinglist1.Length; i++)
							{
								// Knocks every alive soldier back and then hits it at power factor
								// 0.1.
								doinglist1[i].KnockbackSet(-7f, 0.01f, true, 0f, false);
								doinglist1[i].Hit(elemental, GetFinalPower(0.1f), "Monster", "long", "p", this, 0f, false, false);
							}
							break;
						case 5:
							// Reverses SetPosition: x = -185 gives (640 + 185) / 55 = 15. The row
							// is found by exact equality with a track y, so if no track matches,
							// targetRow keeps its previous value.
							targetCol = (int)((640f - trans.localPosition.x) / 55f);
							for (int i = 0; i < GameManager.Instance.monTrackY.Length; i++)
							{
								if (trans.localPosition.y == GameManager.Instance.monTrackY[i])
								{
									targetRow = i;
									break;
								}
							}
							// From column 15 on, helpers spawn at columns -1 and -2 from the boss;
							// otherwise they spawn at +1 and +3. Rows are offset by ±2 and ±3 and
							// clamped to 0–11. For example, row 1, column 10 gives rows 0, 3, 4
							// and 0 at columns 11, 11, 13 and 13.
							if (targetCol >= 15)
							{
								MonsterManager.Instance.CreateMonster("monster_matbaby", this.transform.localPosition, (targetRow - 2) < 0 ? 0 : targetRow - 2, targetCol - 1, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_matbaby"]]);
								MonsterManager.Instance.CreateMonster("monster_matbaby", this.transform.localPosition, (targetRow + 2) > 11 ? 11 : targetRow + 2, targetCol - 1, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_matbaby"]]);
								MonsterManager.Instance.CreateMonster("monster_matbaby", this.transform.localPosition, (targetRow + 3) > 11 ? 11 : targetRow + 3, targetCol - 2, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_matbaby"]]);
								MonsterManager.Instance.CreateMonster("monster_matbaby", this.transform.localPosition, (targetRow - 3) < 0 ? 0 : targetRow - 3, targetCol - 2, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_matbaby"]]);
							}
							else
							{
								MonsterManager.Instance.CreateMonster("monster_matbaby", this.transform.localPosition, (targetRow - 2) < 0 ? 0 : targetRow - 2, targetCol + 1, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_matbaby"]]);
								MonsterManager.Instance.CreateMonster("monster_matbaby", this.transform.localPosition, (targetRow + 2) > 11 ? 11 : targetRow + 2, targetCol + 1, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_matbaby"]]);
								MonsterManager.Instance.CreateMonster("monster_matbaby", this.transform.localPosition, (targetRow + 3) > 11 ? 11 : targetRow + 3, targetCol + 3, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_matbaby"]]);
								MonsterManager.Instance.CreateMonster("monster_matbaby", this.transform.localPosition, (targetRow - 3) < 0 ? 0 : targetRow - 3, targetCol + 3, MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_matbaby"]]);
							}
							break;
					}
					nextAttack = -1;
					nextAttackComplete = false;
				}
			}
			// When the animation ends: frame 0, a pending InitAttack, a walk type if WALK has
			// none, and then the transition to nextState.
			if (num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				if (initattack)
				{
					InitAttack(true, -1);
				}
				if (nextState == MonState.WALK && walktype == -1)
				{
					SelectWalkType();
				}
				ChangeState(nextState, false);
			}
			// Sprite names are stateStr plus frame, such as "bash_10". bashSprite mirrors the
			// frame while bashSpriteLife is set.
			thisSprite.SetSprite(stateStr + "_" + num);
			if (bashSpriteLife)
			{
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}

	/// <summary>
	/// Random.Range on ints excludes the upper bound: rand 2–5 gives x from 530 down to 365 (rand 3
	/// gives 475), and rand2 picks soldier track 0–3. With hitchar, the boss walks there. Otherwise
	/// it draws a new walk type that skips egnorewalk.
	/// </summary>
	private void InitAttack(bool hitchar, int egnorewalk)
	{
		rand = Random.Range(2, 6);
		rand2 = Random.Range(0, 4);
		initattack = false;
		SetClearAttack();
		if (hitchar)
		{
			dirPos = new Vector3(640 - rand * 55, GameManager.Instance.solidierTrackY[rand2], 0f);
			findOK = false;
			nextState = MonState.WALK;
		}
		else
		{
			SelectWalkType(egnorewalk);
		}
		ClearEnemy();
		helloPlayer = false;
	}

	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.BREATH;
		return true;
	}

	/// <summary>
	/// Defence loops by setting nextState to IDLE1. FinishDefence breaks the loop after the same 6
	/// s that the buff lasts.
	/// </summary>
	public override bool ChangeIdle1() // 방어력 up
	{
		if (state == MonState.CHAOS || state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "defence";
		maxnum = defencenum;
		SetStop(true);
		AddBuff(UnitBuffType.BOSS_MAT_DEFENCE, 0f, 6f, true);
		Invoke("FinishDefence", 6f);
		nextState = MonState.IDLE1;
		return true;
	}

	void FinishDefence()
	{
		nextAttack = -1;
		nextAttackComplete = false;
		nextState = MonState.BREATH;
	}

	/// <summary>
	/// Rush: the run animation loops while the knockback collider is on. The tween goes to dirPos
	/// at triple speed, and RunBack then returns the boss to rushPos.
	/// </summary>
	public override bool ChangeRun()
	{
		if (state == MonState.CHAOS || state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "run";
		maxnum = runnum;
		nextState = MonState.RUN;
		findOK = false;
		knockCol.enabled = true;
		SetTweenPos(true);
		BashScaleUp();
		nextAttack = -1;
		nextAttackComplete = false;
		return true;
	}

	/// <summary>
	/// Cry animation. The effect itself fires from AnimationLoop on frame 10.
	/// </summary>
	public override bool ChangeSkill0()
	{
		if (state == MonState.CHAOS || state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "cry";
		maxnum = crynum;
		nextState = MonState.BREATH;
		SetStop(true);
		BashScaleUp();
		return true;
	}

	public override bool ChangeSkill2() // 광역기
	{
		if (state == MonState.CHAOS || state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "bash";
		maxnum = roundbashnum;
		nextState = MonState.BREATH;
		SetStop(true);
		BashScaleUp();
		return true;
	}

	/// <summary>
	/// Starts a walk tween toward dirPos, which was prepared by SelectWalkType or InitAttack.
	/// </summary>
	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;
		SetTweenPos(false);
		nextAttack = -1;
		nextAttackComplete = false;
		SetTrack();
		SetSpriteDepth(false);
		return true;
	}

	/// <summary>
	/// Clamps the target x to the range from -350 to 60 short of the track's gate. The sprite turns
	/// 180° on y when the target lies to the right. Duration is distance / (speed × 3) for running
	/// or / speed for walking, with a floor of 0.5 s. For example, a distance of 300 at speed 100
	/// takes 1 s running and 3 s walking.
	/// </summary>
	private void SetTweenPos(bool isRun)
	{
		if (dirPos.x < -350f)
		{
			dirPos.x = -350f;
		}
		else if (dirPos.x > GameManager.Instance.gateXpos[track] - 60f)
		{
			dirPos.x = GameManager.Instance.gateXpos[track] - 60f;
		}
		moveRot.ResetToBeginning();
		moveRot.from = Vector3.zero;
		if (trans.localPosition.x < dirPos.x)
		{
			moveRot.to = new Vector3(0f, -180f, 0f);
			knockScript.SetRotate(true);
		}
		else
		{
			moveRot.to = Vector3.zero;
			knockScript.SetRotate(false);
		}
		moveRot.duration = 0f;
		moveRot.PlayForward();

		tempf = Vector3.Distance(trans.localPosition, dirPos);
		if (isRun)
		{
			tempf = tempf / (speed * 3f);
		}
		else
		{
			tempf = tempf / (speed * 1f);
		}
		if (tempf < 0.5f)
		{
			tempf = 0.5f;
		}
		pos = trans.localPosition;
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = dirPos;
		tweenPos.duration = tempf;
		tweenPos.eventReceiver = gameObject;
		if (!isRun)
		{
			tweenPos.callWhenFinished = "PlayNextPattern";
		}
		else
		{
			tweenPos.callWhenFinished = "RunBack";
		}
		tweenPos.PlayForward();
		// A zero-distance move can't progress, so the next pattern starts right away.
		if (pos == dirPos)
		{
			walktype = -1;
			PlayNextPattern();
		}
	}

	/// <summary>
	/// Return leg of the rush: faces and tweens back to rushPos at triple speed, then ends in
	/// FinishRun.
	/// </summary>
	void RunBack()
	{
		moveRot.ResetToBeginning();
		moveRot.from = Vector3.zero;
		if (trans.localPosition.x < rushPos.x)
		{
			moveRot.to = new Vector3(0f, -180f, 0f);
			knockScript.SetRotate(true);
		}
		else
		{
			moveRot.to = Vector3.zero;
			knockScript.SetRotate(false);
		}
		moveRot.duration = 0f;
		moveRot.PlayForward();

		tempf = Vector3.Distance(trans.localPosition, rushPos);
		tempf = tempf / (speed * 3f);

		if (tempf < 0.5f)
		{
			tempf = 0.5f;
		}
		pos = trans.localPosition;
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = rushPos;
		tweenPos.duration = tempf;
		tweenPos.eventReceiver = gameObject;
		tweenPos.callWhenFinished = "FinishRun";
		tweenPos.PlayForward();
	}

	void FinishRun()
	{
		nextAttack = -1;
		nextAttackComplete = false;
		nextState = MonState.BREATH;
	}

	/// <summary>
	/// Reacts only while bashping is set. Otherwise it returns false and the state is unchanged.
	/// When it reacts, it cancels any move or sequence, adds 20 to the weak gauge and wakes up
	/// afterwards.
	/// </summary>
	public override bool ChangeHit()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		if (bashping)
		{
			base.ChangeHit();
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing();
			SetClearAttack();
			SetClearWalk();
			nextState = MonState.WAKE;
			weakHP += 20f;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Death plays at half speed (0.1 s per frame) and disables the body collider.
	/// </summary>
	public override bool ChangeDead()
	{
		ChangeStateInit();
		stateStr = "dead";
		maxnum = deadnum;
		loopTime = 0.1f;
		SetStop(true);
		StopSkillPing();
		SetClearAttack();
		SetClearWalk();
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
		SetStop(true);
		nextState = MonState.BREATH;
		return true;
	}

	void SetClearAttack()
	{
		nextAttack = -1;
		skillingCount = 0;
		nowSkillSet = -1;
		nextAttackComplete = false;
	}

	void SetClearWalk()
	{
		walktype = -1;
		ClearEnemy();
	}

	/// <summary>
	/// Halts the move tween and clears its callback, so an interrupted walk or rush cannot later
	/// fire PlayNextPattern or RunBack. It also turns the knockback collider off. Passing true also
	/// turns the sprite back to its default facing.
	/// </summary>
	void SetStop(bool isRotationInit, string _funcName = "")
	{
		if (isRotationInit)
		{
			moveRot.ResetToBeginning();
			moveRot.from = Vector3.zero;
			moveRot.to = Vector3.zero;
			moveRot.duration = 0f;
			moveRot.PlayForward();
			knockScript.SetRotate(false);
		}
		CancelInvoke("PlayNextPattern");
		tweenPos.callWhenFinished = string.Empty;
		tweenPos.enabled = false;
		knockCol.enabled = false;
	}

	public override bool ChangeBreath()
	{
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		SetStop(true);
		walktype = -1;
		nextState = MonState.BREATH;
		return true;
	}

	/// <summary>
	/// Clears dontTouch and sets the next state to WALK.
	/// </summary>
	public override bool ChangeHide()
	{
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		GameManager.Instance.dontTouch = false;
		nextState = MonState.WALK;
		return true;
	}

	/// <summary>
	/// Groggy state: resets the weak gauge, keeps the current facing, cancels all plans and holds
	/// frame 5 until FinishHold runs 5 s later. Hit triples damage while in HOLD.
	/// </summary>
	public override bool ChangeHold()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.HOLD;
		SetStop(false);
		StopSkillPing();
		SetClearAttack();
		SetClearWalk();
		weakHP = 0f;
		GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
		Invoke("FinishHold", 5f);
		StartCoroutine("GrogyAni");
		return true;
	}

	/// <summary>
	/// Returns a living boss to walking but excludes FORWARD (1).
	/// </summary>
	void FinishHold()
	{
		StopCoroutine("GrogyAni");
		waterballeffect.gameObject.SetActive(false);
		if (state == MonState.DEAD)
		{
			return;
		}
		SetClearAttack();
		SetClearWalk();
		SelectWalkType(1);
	}

	public override bool ChangeKnockBack()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		if (bashping)
		{
			base.ChangeKnockBack();
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing();
			SetClearAttack();
			SetClearWalk();
			nextState = MonState.WAKE;
			weakHP += 20f;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);

			return true;
		}
		return false;
	}

	public override bool ChangeAirborne()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		if (bashping)
		{
			base.ChangeAirborne();
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing();
			SetClearAttack();
			SetClearWalk();
			nextState = MonState.WAKE;
			weakHP += 20f;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			StartCoroutine("AirboneMove");
			return true;
		}
		return false;
	}

	public override bool ChangeStun()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		if (bashping)
		{
			base.ChangeStun();
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing();
			SetClearAttack();
			SetClearWalk();
			nextState = MonState.WAKE;
			weakHP += 20f;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			return true;
		}
		return false;
	}

	public override bool ChangeIcicle()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		if (bashping)
		{
			base.ChangeIcicle();
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing();
			SetClearAttack();
			SetClearWalk();
			nextState = MonState.WAKE;
			weakHP += 20f;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			return true;
		}
		return false;
	}

	public override bool ChangeWaterBall()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		if (bashping)
		{
			base.ChangeWaterBall();
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing();
			SetClearAttack();
			SetClearWalk();
			nextState = MonState.WAKE;
			weakHP += 20f;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Refuses to re-enter WAKE. Otherwise the base wake logic runs.
	/// </summary>
	public override bool ChangeWake()
	{
		if (state == MonState.WAKE)
		{
			return false;
		}
		base.ChangeWake();
		ChangeStateInit();
		return true;
	}

	/// <summary>
	/// BREATH makes the decisions. A full weak gauge goes first, then a queued attack code. With
	/// nothing queued, helloPlayer leads to a head attack, no enemy and no set lead to a walk, and
	/// anything else goes to SelectAttack.
	/// </summary>
	void Update()
	{
		BaseUpdate();
		switch (state)
		{
			case MonState.BREATH:
				if (weakHP >= weakMax)
				{
					ChangeState(MonState.HOLD, false);
				}
				else
				{
					if (nextAttack == -1)
					{
						if (helloPlayer)
						{
							ChangeState(MonState.ATTACK, false);
						}
						else
						{
							if (enemy == null && nowSkillSet == -1)
							{
								SelectWalkType();
							}
							else
							{
								SelectAttack();
							}
						}
					}
					else
					{
						// While bashping is set, queued codes wait and the boss stays in BREATH.
						if (nextAttack == 0)
						{
							if (!bashping)
							{
								ChangeState(MonState.ATTACK, false);
							}
						}
						else if (nextAttack == 4)
						{
							if (!bashping)
							{
								ChangeState(MonState.SKILL0, false);
							}
						}
						else if (nextAttack == 1)
						{
							if (!bashping)
							{
								ChangeState(MonState.SKILL2, false);
							}
						}
						else if (nextAttack == 2)
						{
							if (!bashping)
							{
								ChangeState(MonState.IDLE1, false);
							}
						}
						else if (nextAttack == 5)
						{
							if (!bashping)
							{
								ChangeState(MonState.SKILL2, false);
							}
						}
						else if (nextAttack == 3)
						{
							if (!bashping)
							{
								// The rush target lies 220 units left, clamped at -350: from x =
								// 100 it goes to -120. The start is kept in rushPos for the return
								// leg.
								rushPos = trans.localPosition;
								targetCol = (int)(trans.localPosition.x - 220f);
								if (targetCol < -350)
								{
									targetCol = -350;
								}
								dirPos = new Vector3(targetCol, trans.localPosition.y, 0f);
								ChangeState(MonState.RUN, false);
							}
						}
						else
						{
							if (!bashping)
							{
								ChangeState(MonState.ATTACK, false);
							}
						}
					}
				}
				break;
			case MonState.RUN:
				// Keeps the track, draw depth and knockback collider's track in step as the rush
				// moves.
				SetTrack();
				SetSpriteDepth(true);
				knockScript.track = track;
				break;
			case MonState.WALK:
				if (walktype == TRACKMOVE_UP || walktype == TRACKMOVE_DOWN)
				{
					SetTrack();
				}
				if (weakHP >= weakMax)
				{
					ChangeState(MonState.HOLD, false);
				}
				else
				{
					// A queued attack or helloPlayer cuts the walk short and returns to BREATH.
					if (nextAttack != -1)
					{
						ChangeState(MonState.BREATH, false);
						return;
					}
					if (helloPlayer)
					{
						ChangeState(MonState.BREATH, false);
						return;
					}
				}
				break;
			case MonState.SHOW:
				if (!isAround)
				{
					tempPos = moveRootTrans.localPosition;
					// Falls at 2000 units per second of scaled time, so the 900-unit drop takes
					// 0.45 s at scale 1.
					tempPos.y -= 2000f * Time.deltaTime * GameManager.Instance.gameTimeScale;
					if (tempPos.y <= 0f)
					{
						tempPos.y = 0f;
						isAround = true;
						GameManager.Instance.dontTouch = false;
						SelectWalkType();
					}
					moveRootTrans.localPosition = tempPos;
				}
				break;
		}
	}

	/// <summary>
	/// Walk tween arrival: updates the track, clears the walk, enables CheckAttack through findOK
	/// and goes to BREATH.
	/// </summary>
	void PlayNextPattern()
	{
		if (state == MonState.DEAD)
		{
			return;
		}
		SetTrack();
		SetClearWalk();
		findOK = true;
		ChangeState(MonState.BREATH, false);
	}

	void SelectWalkType(int egnorewalk = -1)
	{
		skillingCount = 0;
		nowSkillSet = -1;
		// Draws again until the type is neither egnorewalk nor the previous walk. A BACKWARD draw
		// that fails the tempf check is also rejected.
		while (true)
		{
			walktype = Random.Range(BACKWARD, MAXWALK);
			if (walktype == egnorewalk || walktype == beforeWalk)
			{
				continue;
			}
			if (walktype == BACKWARD)
			{
				// Range 밖으로 이동하지 않도록
				if (tempf >= GameManager.Instance.gateXpos[track])
				{
					beforeWalk = BACKWARD;
					continue;
				}
			}
			break;
		}
		beforeWalk = walktype;
		findOK = false;
		switch (walktype)
		{
			case FORWARD: // 뒤로
				viewBack = false;
				findOK = true;
				tempf = -350f;
				dirPos = new Vector3(tempf, trans.localPosition.y, 0f);
				walkPos = dirPos;
				walktype = 1;
				// state is set to NONE first, so ChangeState(WALK) starts from a neutral state
				// even when the boss is already walking.
				state = MonState.NONE;
				ChangeState(MonState.WALK, false);
				break;
			case BACKWARD: // 앞으로
				viewBack = true;
				tempf = trans.localPosition.x + 220f;
				if (tempf > GameManager.Instance.gateXpos[track])
				{
					tempf = GameManager.Instance.gateXpos[track];
				}
				dirPos = new Vector3(tempf, trans.localPosition.y, 0f);
				walkPos = dirPos;
				walktype = 0;
				state = MonState.NONE;
				ChangeState(MonState.WALK, false);
				break;
			case TRACKMOVE_UP: // 위로
				viewBack = false;
				// Edge tracks ignore direction: track 0 always goes down to 1, and track 3 always
				// goes up to 2.
				if (track == 0)
				{
					targetTrack = track + 1;
				}
				else if (track == 3)
				{
					targetTrack = track - 1;
				}
				else
				{
					targetTrack = track - 1;
				}
				tempf = GameManager.Instance.solidierTrackY[targetTrack];
				dirPos = new Vector3(trans.localPosition.x, tempf, 0f);
				walktype = 2;
				state = MonState.NONE;
				ChangeState(MonState.WALK, false);
				break;
			case TRACKMOVE_DOWN: // 아래로
				viewBack = false;
				if (track == 0)
				{
					targetTrack = track + 1;
				}
				else if (track == 3)
				{
					targetTrack = track - 1;
				}
				else
				{
					targetTrack = track + 1;
				}
				tempf = GameManager.Instance.solidierTrackY[targetTrack];
				dirPos = new Vector3(trans.localPosition.x, tempf, 0f);
				walktype = 3;
				state = MonState.NONE;
				ChangeState(MonState.WALK, false);
				break;
		}
	}

	/// <summary>
	/// Advances the active set or starts a new one. For set {2,3}, the first call queues 2
	/// (defence), the next call queues 3 (rush), and the third call runs past the end, clears the
	/// set and starts a walk that excludes FORWARD.
	/// </summary>
	private void SelectAttack()
	{
		if (nowSkillSet != -1)
		{
			skillingCount++;
			if (skillingCount > skillSetList[nowSkillSet].Length - 1)
			{
				skillingCount = 0;
				nowSkillSet = -1;
				nextAttack = -1;
				nextAttackComplete = false;
				InitAttack(false, 1);
				return;
			}
			nextAttack = skillSetList[nowSkillSet][skillingCount];
		}
		// Skipped when Hit has already queued code 4 or 5 with nextAttackComplete set, so that
		// code is kept instead of a new set.
		if (nowSkillSet == -1 && !nextAttackComplete)
		{
			rand = Random.Range(0, skillSetList.Count);
			nowSkillSet = rand;
			skillingCount = 0;
			nextAttack = skillSetList[nowSkillSet][skillingCount];
			SetSkillPing(13, MonState.BREATH);
			nextAttackComplete = true;
		}
		if (nextAttack != -1)
		{
			ChangeState(MonState.BREATH, false);
		}
	}

	/// <summary>
	/// Acts only after a walk has arrived or when findOK was set directly. It stops any tween still
	/// running before attacks are chosen.
	/// </summary>
	protected override void CheckAttack()
	{
		if (findOK)
		{
			tweenPos.enabled = false;
			SelectAttack();
		}
	}

	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		// HP is recorded before any change, so EnemyHit later receives the real loss after
		// base.Hit.
		nowHP = hp;
		if (state == MonState.HOLD)
		{
			_damage *= 3f;
		}
		// While bashping is set, an attacker element that counters the boss's element (AIR against
		// EARTH, EARTH against WATER, FIRE against AIR, WATER against FIRE) cancels it and adds 20
		// to the weak gauge.
		if (bashping)
		{
			switch (elem)
			{
				case typeElemental.AIR:
					if (elemental == typeElemental.EARTH)
					{
						isSkillHit = true;
					}
					break;
				case typeElemental.EARTH:
					if (elemental == typeElemental.WATER)
					{
						isSkillHit = true;
					}
					break;
				case typeElemental.FIRE:
					if (elemental == typeElemental.AIR)
					{
						isSkillHit = true;
					}
					break;
				case typeElemental.WATER:
					if (elemental == typeElemental.FIRE)
					{
						isSkillHit = true;
					}
					break;
			}
			if (isSkillHit)
			{
				bashping = false;
				StopSkillPing();
				weakHP += 20f;
				GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			}
		}
		else
		{
			// When idle, each hit rolls 10% for cry and then 10% for calling helpers, each gated
			// by its cooldown. Both rolls happen, so a call result overwrites a cry queued by the
			// same hit.
			if (nowSkillSet == -1 && nextAttack == -1)
			{
				rand = Random.Range(0, 100);
				if (rand < 10 && skillcool_cry)
				{
					nextAttack = 4;
					nextAttackComplete = true;
					skillcool_cry = false;
					Invoke("SkillCool_Cry", 20f);
				}
				rand = Random.Range(0, 100);
				if (rand < 10 && skillcool_callmat)
				{
					nextAttack = 5;
					nextAttackComplete = true;
					skillcool_callmat = false;
					Invoke("SkillCool_CallMat", 40f);
				}
			}
		}
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
		GameManager.Instance.EnemyHit(nowHP - hp);
	}

	void SkillCool_Cry()
	{
		skillcool_cry = true;
	}

	void SkillCool_CallMat()
	{
		skillcool_callmat = true;
	}
}
