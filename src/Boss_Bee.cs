/*
 * Drives a flying boss that drops in from above, roams between spots and tracks, and runs combos
 * of attack codes until its weak gauge fills and it is held stunned for a while. Update reads the
 * current state each frame: BREATH decides the next action from nextAttack, WALK waits for its
 * tween or for an attack request, SHOW lowers the body into place and DEAD lowers it again.
 * AnimationLoop steps the sprite frame on a timer, fires projectiles on fixed frames of ATTACK,
 * SKILL0 and SKILL1, starts the rush during RUN, and on the last frame switches to nextState.
 * Tween callbacks (PlayNextPattern, RunBack, FinishRun) and Invoke timers hand control back to
 * BREATH. The fields nextAttack, nowSkillSet and skillingCount carry combo progress between
 * SelectAttack, Hit and the state handlers.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Boss_Bee : BaseMonster {
	/// <summary>
	/// Becomes true once the SHOW drop lands, after which Update stops lowering the body.
	/// </summary>
	private bool isAround = false;

	// 이동타입
	private int targetRow;			// row가꺼가 아니라도 목표한 row
	/// <summary>
	/// Set to the spawn column in SetPosition, but the RUN start in AnimationLoop reuses it as the
	/// rush target x, clamped to -350.
	/// </summary>
	private int targetCol;

	// 체력정보
	private float weakHP;
	/// <summary>
	/// Each bash-window hit adds 20 to weakHP, so with weakMax at 100 five such hits bring Update
	/// to HOLD.
	/// </summary>
	private float weakMax;

	// 임시

	private Vector3 tempPos;
	/// <summary>
	/// Child object "knockbackcollider"; its collider is switched on only while the rush is under
	/// way.
	/// </summary>
	private GameObject knockObj;

	private BoxCollider knockCol;
	private KnockBackCollider knockScript;
	private Bullet_Bomb bulletBomb;

	// Move Info
	private TweenPosition tweenPos;
	/// <summary>
	/// Destination for SetTweenPos, which clamps its x before tweening.
	/// </summary>
	private Vector3 dirPos;
	private Vector3 walkPos;

	// sprite info
	private int roundbashnum;
	private int crynum;
	/// <summary>
	/// Last frame index of each animation; AnimationLoop plays frames 0 through maxnum inclusive
	/// before wrapping.
	/// </summary>
	private int defencenum;
	private int runnum;
	private int flyattacknum;
	private int flynum;
	private int holdnum;
	private int skillattacknum;
	private int stingattacknum;
	private int deadnum;

	/// <summary>
	/// walktype values, with -1 meaning none chosen.
	/// </summary>
	private const int BACKWARD = 0;
	private const int FORWARD = 1;
	private const int TRACKMOVE_UP = 2;
	private const int TRACKMOVE_DOWN = 3;
	/// <summary>
	/// Exclusive upper bound for the random walk choice, so Random.Range yields 0 to 3.
	/// </summary>
	private const int MAXWALK = 4;

	/// <summary>
	/// Attack codes stored in nextAttack (-1 for none); the combos in skillSetList are lists of
	/// these values.
	/// </summary>
	private const int RUN = 0;
	private const int DEFENCE = 1;
	private const int CUT = 2;
	private const int PIN = 3;
	private const int THROWPIN = 4;

	/// <summary>
	/// Cleared when Hit queues that skill and set again by an Invoke 5 s (defence) or 3 s (throw
	/// pin) later.
	/// </summary>
	private bool skillcool_defence;
	private bool skillcool_throwpin;

	/// <summary>
	/// Set when an attack frame fires while helloPlayer is true; at the end of that animation it
	/// makes InitAttack move the boss to a random spot.
	/// </summary>
	private bool initattack;
	/// <summary>
	/// Random soldier track index 0 to 3 used by InitAttack.
	/// </summary>
	private int rand2;

	private Vector3 attackPos;
	private Bullet_Straight bulletStraight;

	// RUN 스킬 전용
	private bool isRunFinishCheck = false;
	/// <summary>
	/// isRunStart is set at frame 13 of RUN and isRunFinishCheck by FinishRun; between the two the
	/// frame is pinned at 13.
	/// </summary>
	private bool isRunStart = false;

	/// <summary>
	/// Position where the rush began, which RunBack tweens back to.
	/// </summary>
	private Vector3 rushPos;

	/// <summary>
	/// Gate for CheckAttack: only when true does it stop the tween and call SelectAttack.
	/// </summary>
	private bool findOK;

	private int walktype;

	// 방어
	private bool isDefence;

	/// <summary>
	/// Index of the current step inside skillSetList[nowSkillSet].
	/// </summary>
	private int skillingCount;
	/// <summary>
	/// hp before base.Hit, so the drop can be reported afterwards.
	/// </summary>
	private float nowHP;

	/// <summary>
	/// Attack combos; each int[] is a sequence of the attack codes above.
	/// </summary>
	private List<int[]> skillSetList = new List<int[]> ();

	// extra
	private int numspeed = 1;

	/// <summary>
	/// Index of the running combo, or -1 when none is active.
	/// </summary>
	public int nowSkillSet = -1;

	// Static Override
	public override void OnceInit() {
		// Sets up per-type data, combos and frame counts, caches the knockback child, and ends by
		// deactivating the GameObject.
		base.OnceInit();

		callCheckEnemy = true;
		searchXvalue = 260f;

		airType = "air";
		tribeType = UnitTribe.BEE;

		attackLength = "short";

		skillcool_defence = true;
		skillcool_throwpin = true;

		// 기본 Sprite Setting
		monNameStr = "bossbee";
		// 기본 Sprite Setting
		for (int i = 0; i < DataBase.Instance.gameCollect ["monster_" + monNameStr].materials.Length; i++) {
			// Changes the shader on every material of the shared collection, so any sprite that
			// uses that collection is affected.
			DataBase.Instance.gameCollect ["monster_" + monNameStr].materials [i].shader = Shader.Find ("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect ["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect ["monster_" + monNameStr];

		knockNextState = MonState.BREATH;

		// Combos by code, e.g. {0, 3, 2, 1} means RUN, PIN, CUT, DEFENCE; the last three sets are
		// single attacks.
		skillSetList.Add (new int[] { 2, 3 });
		skillSetList.Add (new int[] { 3, 3, 2 });
		skillSetList.Add (new int[] { 0, 2, 3 });
		skillSetList.Add (new int[] { 0, 3, 2, 1 });

		skillSetList.Add (new int[] { 2 });
		skillSetList.Add (new int[] { 3 });
		skillSetList.Add (new int[] { 0 });

		attackCheckFrame = 11;

		// These are last frame indices, so walk plays frames 0 to 15.
		walknum = 15;
		attacknum = 18;
		idlenum = 19;
		breathnum = 15;
		defencenum = 12;
		flynum = 14;
		holdnum = 15;
		skillattacknum = 16;
		stingattacknum = 16;
		deadnum = 17;
		flyattacknum = 15;

		spriteWidth = 254;
		spriteHeight = 195;

		deadHeight = 182;

		GameManager.Instance.bossMonster = this;

		// Find Component
		tweenPos = GetComponent<TweenPosition> ();

		bashPos = new Vector3 (14f, 74f, 0f);
		width = 510;
		height = 345;
		deadPos = new Vector3 (1f, 96f, 0f);

		// Requires a child named knockbackcollider under moveRootTrans, or the .gameObject access
		// throws.
		knockObj = moveRootTrans.Find ("knockbackcollider").gameObject;
		knockCol = knockObj.GetComponent<BoxCollider> ();
		knockScript = knockObj.GetComponent<KnockBackCollider> ();
		knockScript.SetAI (true);
		// The boss shows its health on the shared enemyhpGuage set up in Init rather than on its
		// own bar.
		hpback.gameObject.SetActive (false);
		hpguage.gameObject.SetActive (false);

		gameObject.SetActive (false);
	}

	// Dynamic Override
	public override void Init() {
		base.Init();

		// Only airborne and knockback are not ignored, matching ChangeStun, ChangeIcicle and
		// ChangeWaterBall, which always refuse.
		egnore_airborn = false;
		egnore_bloodloss = true;
		egnore_burn = true;
		egnore_freeze = true;
		egnore_icicle = true;
		egnore_knockback = false;
		egnore_poison = true;
		egnore_shork = true;
		egnore_stun = true;
		egnore_waterball = true;

		IamBoss = true;

		GameManager.Instance.isboss = gameObject;

		isHitDead = false;

		weakHP = 0f;
		weakMax = 100f;

		initloopTime = 0.05f;
		initSkillHit = false;
		// SHOW makes Update lower moveRootTrans from the 900 offset set in SetPosition down to 0.
		state = MonState.SHOW;

		initattack = false;

		nextAttack = -1;
		nextAttackComplete = false;

		// Knockback power is fixed once per Init; the collider stays off until a rush starts.
		knockScript.power = GetFinalPower(0f);
		knockCol.enabled = false;

		GameManager.Instance.enemyhpGuage.gameObject.SetActive(true);
		GameManager.Instance.enemyhpGuage.Init((int)maxhp, 5, this, null);
		GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);

		beforespeed = speed;

		loopTime = 0.05f;
		stateStr = "breath";
		num = 0;
		maxnum = breathnum;

		// Touch input stays blocked during the entrance until the SHOW drop lands or ChangeHide
		// runs.
		GameManager.Instance.dontTouch = true;

		Invoke("GateProtected", 10f);
	}

	private void GateProtected() {
		// Re-arms itself every 10 seconds; the only CancelInvoke in this class targets
		// PlayNextPattern, so this repeat is not stopped here.
		GameManager.Instance.GateProtected();
		Invoke("GateProtected", 10f);
	}

	private IEnumerator GrogyAni() {
		// Spins the effect 200 degrees each 0.02 s step and swings its scale between about 0.9 and
		// 1.1; it loops until FinishHold stops it by name.
		waterballeffect.gameObject.SetActive(true);
		waterballeffect.SetSprite("grogy");
		waterballeffect.transform.localPosition = new Vector3(0, 62, 0);
		float grogyspeed = -0.01f;
		while (true) {
			Vector3 grogyAnble = waterballeffect.transform.localEulerAngles;
			grogyAnble.z += 200f;
			waterballeffect.transform.localEulerAngles = grogyAnble;
			Vector3 grogyScale = waterballeffect.transform.localScale;
			grogyScale.x += grogyspeed;
			grogyScale.y += grogyspeed;
			// Starting at scale 1.0 and shrinking by 0.01 per step, the scale falls below 0.9
			// after 11 steps, then grows until it passes 1.1.
			if (grogyScale.x < 0.9f && grogyspeed < 0f) {
				grogyspeed *= -1;
			}
			if (grogyScale.x > 1.1f && grogyspeed > 0f) {
				grogyspeed *= -1;
			}
			waterballeffect.transform.localScale = grogyScale;
			yield return new WaitForSeconds(0.02f);
		}
	}

	// Position 잡기
	public override void SetPosition(int _row, int _col) {
		pos = Vector3.zero;

		// Column to x: col 4 gives 640 - 220 = 420.
		pos.x = 640 - 55 * _col;
		pos.y = GameManager.Instance.monTrackY [_row];

		// Lifts the visible body 900 units so the SHOW state can drop it into place.
		moveRootTrans.localPosition = Vector3.up * 900;
		row = _row;
		targetRow = _row;
		targetCol = _col;

		// Three rows per track, so rows 0-2 map to track 0 and rows 3-5 to track 1.
		track = _row / 3;

		trans.localPosition = pos;

		SetSpriteDepth();

		// A zero-length tween pins the tween start and end at the spawn point, so a later tween
		// starts from here.
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0f;
		tweenPos.PlayForward();

		SetTrackScale(pos);
	}

	// Index Sprite
	protected override IEnumerator AnimationLoop() {
		while (true) {
			yield return new WaitForSeconds(loopTime);

			// numspeed is -1 only during the defence ping-pong, so frames normally count up.
			num += numspeed;

			// Holding the last frame keeps DEAD from ever reaching the wrap-around below.
			if (state == MonState.DEAD) {
				if (num > maxnum) {
					num = maxnum;
				}
			}

			if (state == MonState.AIRBORNE) {
				// While airborne, frame 5 is held in phase 0 and the hit frame in phase 1.
				if (num >= 5 && airboneState == 0) {
					num = 5;
				}
				if (num >= hitnum && airboneState == 1) {
					num = hitnum;
				}
			}

			// 넉백
			if (state == MonState.KNOCKBACK) {
				if (num > 5) {
					num = 5;
				}
			}

			// 기절
			if (state == MonState.STUN) {
				if (num > 5) {
					num = 5;
				}
			}

			// 굳기
			if (state == MonState.ICICLE) {
				if (num > 5) {
					num = 5;
				}
			}

			// 물구슬
			if (state == MonState.WATERBALL) {
				if (num > 5) {
					num = 5;
				}
			}

			// Frames ping-pong between 4 and 8 while defending, so with defencenum 12 the
			// animation cannot end until FinishDefence resets numspeed and isDefence.
			if (isDefence) {
				if (numspeed > 0 && num == 8) {
					numspeed *= -1;
				}
				if (numspeed < 0 && num == 4) {
					numspeed *= -1;
				}
			}

			// 각성
			if (state == MonState.WAKE) {
				// WAKE holds frame 5 until the body returns to its zero offset.
				if (num > 5 && moveRootTrans.localPosition != Vector3.zero) {
					num = 5;
				}
			}

			// 런
			if (!isRunStart && !isRunFinishCheck && state == MonState.RUN && num == 13) {
				// At frame 13 the rush begins: the knockback collider turns on and the boss dashes
				// 220 units left, e.g. x 300 goes to 80 and x -200 is clamped from -420 to -350,
				// over a fixed 0.25 s.
				isRunStart = true;
				knockCol.enabled = true;
				rushPos = trans.localPosition;
				targetCol = (int)(trans.localPosition.x - 220);
				if (targetCol < -350) {
					targetCol = -350;
				}
				dirPos = new Vector3(targetCol, trans.localPosition.y, 0);
				SetTweenPos(true);
			}
			if (isRunStart && !isRunFinishCheck) {
				// Pins the frame until FinishRun sets isRunFinishCheck; then frames continue to
				// skillattacknum and the state switches to the BREATH set by FinishRun.
				num = 13;
			}

			// 공격
			// when Attack 
			if (state == MonState.ATTACK && num == 11) {
				if (helloPlayer) initattack = true;
				switch (nextAttack) {
					case CUT:
					default:
						// ActiveBullet returns -1 when no bullet is available, and the shot is
						// skipped.
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
						if (bulletNum != -1) {
							SetTrack ();
							bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
							bulletBomb.Init(
								elemental, attackType, this
								, trans.localPosition + Vector3.left * 153
								, Vector3.zero
								, GameManager.Instance.GetAtlas("gameobject")
								, "alpha"
								, 2
								, 0f
								, true, false, false
							);
							bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0f), "", 0f, 0f);
							bulletBomb.SetOpenCollider();
							bulletBomb.SetTargetTrack(track);
							bulletBomb.SetCollider(new Vector3(0f, 0f, 0), new Vector3(180, 90, 1));
						}
						break;
				}
				nextAttack = -1;
				nextAttackComplete = false;
			}

			// Frame 10 fires only for PIN, with GetFinalPower(0.2f); nextAttack is cleared either
			// way.
			if (state == MonState.SKILL0 && num == 10) {
			// when Skill0 
				if (helloPlayer) initattack = true;
				switch (nextAttack) {
					case PIN:
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
						if (bulletNum != -1) {
							SetTrack ();
							bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
							bulletBomb.Init(
								elemental, attackType, this
								, trans.localPosition + Vector3.left * 153
								, Vector3.zero
								, GameManager.Instance.GetAtlas("gameobject")
								, "alpha"
								, 2
								, 0f
								, true, false, false
							);
							bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0.2f), "", 0f, 0f);
							bulletBomb.SetOpenCollider();
							bulletBomb.SetTargetTrack(track);
							bulletBomb.SetCollider(new Vector3(0f, 0f, 0), new Vector3(180, 90, 1));
						}
						break;
				}
				nextAttack = -1;
				nextAttackComplete = false;
			}

			// At frame 8 THROWPIN launches a straight bullet from 120 left and 100 up, aimed left,
			// scaled 0.6 and turned 180 degrees.
			if (state == MonState.SKILL1 && num == 8) {
				// when Skill1 
				if (helloPlayer) initattack = true;
				switch (nextAttack) {
					case THROWPIN:
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
						if (bulletNum != -1) {
							attackPos = trans.localPosition + new Vector3(-120, 100, 0);
							bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight (bulletNum);
							bulletStraight.Init(
								elemental, attackType, this
								, attackPos, attackPos + Vector3.left * 50
								, GameManager.Instance.GetAtlas("common_effect")
								, "beequeen"
								, -1
								, 0f
								, false, false, true
							);
							bulletStraight.SetScale(.6f);
							bulletStraight.SetTurn("sprite", 180f);
							bulletStraight.SetTargetInfo (bulletNum, "Monster", "NotMonster", false, GetFinalPower (0f), "", 0f, 0f);
							bulletStraight.SetTargetTrack (track);
							bulletStraight.SetCollider (Vector3.zero, new Vector3 (90, 40, 1));
						}
						break;
				}
				nextAttack = -1;
				nextAttackComplete = false;
			}

			// when End
			if (num > maxnum) {
				// Runs once per cycle: frame wraps to 0, attack state resets, a pending hit
				// reaction moves the boss, and a WALK with no type gets one before the state
				// change.
				num = 0;
				SetAttackPossibleInit();
				if (initattack) {
					InitAttack(true, -1);
				}
				if (nextState == MonState.WALK && walktype == -1) {
					SelectWalkType();
				}
				ChangeState(nextState);
			}

			// Frame names join state and index, e.g. "walk_7".
			thisSprite.SetSprite(stateStr + "_" + num);
			if (bashSpriteLife) bashSprite.SetSprite(stateStr + "_" + num);
		}
	}

	private void InitAttack(bool hitchar, int egnorewalk) {
		// rand is 2 to 5 and rand2 0 to 3, so the spot's x is one of 530, 475, 420 or 365 on a
		// random soldier track.
		rand = UnityEngine.Random.Range(2, 6);
		rand2 = UnityEngine.Random.Range(0, 4);

		initattack = false;
		SetClearAttack();
		// After a hit, nextState becomes WALK with walktype set, so the wrap-around in
		// AnimationLoop skips SelectWalkType and changes straight to WALK.
		if (hitchar) {
			dirPos = new Vector3(640 - rand * 55, GameManager.Instance.solidierTrackY[rand2], 0);
			walktype = TRACKMOVE_UP;
			findOK = false;
			nextState = MonState.WALK;
		} else {
			SelectWalkType(egnorewalk);
		}
		ClearEnemy ();
		helloPlayer = false;
	}

	public override bool ChangeRun() {
		// Refuses during control-loss states; otherwise plays the skillattack animation that leads
		// into RUN, whose frame 13 starts the dash.
		if (state == MonState.CHAOS ||
			state == MonState.JUMP || state == MonState.AIRBORNE ||
			state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		stateStr = "skillattack";
		maxnum = skillattacknum;
		nextState = MonState.RUN;

		BashScaleUp();

		findOK = false;
		nextAttack = -1;
		nextAttackComplete = false;

		isRunStart = false;
		isRunFinishCheck = false;
		return true;
	}

	public override bool ChangeWalk() {
		// Starts the tween to dirPos; when it ends, PlayNextPattern returns to BREATH.
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;

		SetTweenPos(false);
		nextAttack = -1;
		nextAttackComplete = false;

		SetTrack ();
		SetSpriteDepth();
		return true;
	}

	// Tween Part
	private void SetTweenPos(bool isRun) {
		// Keeps the target between -350 and 60 units short of the current track's gate.
		if (dirPos.x < -350) {
			dirPos.x = -350;
		} else if (dirPos.x > GameManager.Instance.gateXpos [track] - 60) {
			dirPos.x = GameManager.Instance.gateXpos [track] - 60;
		}

		// rotation
		moveRot.ResetToBeginning();
		moveRot.from = Vector3.zero;
		// Moving right turns the body 180 degrees about y and flips the knockback script to match.
		if (trans.localPosition.x < dirPos.x) {
			moveRot.to = new Vector3(0, -180, 0);
			knockScript.SetRotate (true);
		} else {
			moveRot.to = Vector3.zero;
			knockScript.SetRotate (false);
		}
		moveRot.duration = 0;
		moveRot.PlayForward();

		tempf = Vector3.Distance(trans.localPosition, dirPos);
		if (isRun) {
			tempf = 0.25f;
		} else {
			// Walk time is distance over speed with a 0.5 s floor, e.g. 220 units at speed 100
			// takes 2.2 s and 20 units takes 0.5 s.
			tempf = tempf / speed;
			if (tempf < 0.5f) {
				tempf = 0.5f;
			}
		}
		pos = trans.localPosition;

		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = dirPos;
		tweenPos.duration = tempf;
		tweenPos.eventReceiver = gameObject;
		if (!isRun) {
			tweenPos.callWhenFinished = "PlayNextPattern";
		} else {
			tweenPos.callWhenFinished = "RunBack";
		}
		tweenPos.PlayForward();
		// If already at the target, the tween gives no movement, so the walk is finished at once
		// by calling PlayNextPattern.
		if (!isRun && pos == dirPos) {
			walktype = -1;
			PlayNextPattern ();
		}
	}

	private void RunBack() {
		// rotation
		moveRot.ResetToBeginning();
		// Turns toward rushPos and returns there in 0.25 s, then FinishRun ends the rush.
		moveRot.from = Vector3.zero;
		if (trans.localPosition.x < rushPos.x) {
			moveRot.to = new Vector3(0, -180, 0);
			knockScript.SetRotate (true);
		} else {
			moveRot.to = Vector3.zero;
			knockScript.SetRotate (false);
		}

		moveRot.duration = 0;
		moveRot.PlayForward();

		tempf = 0.25f;
		pos = trans.localPosition;

		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = rushPos;
		tweenPos.duration = tempf;
		tweenPos.eventReceiver = gameObject;
		tweenPos.callWhenFinished = "FinishRun";
		tweenPos.PlayForward();
	}

	private void FinishRun() {
		// Releases the frame-13 lock in AnimationLoop and sends the boss to BREATH after the
		// animation ends.
		isRunFinishCheck = true;
		nextAttack = -1;
		nextAttackComplete = false;
		nextState = MonState.BREATH;
	}

	private void SetClearAttack() {
		// Drops the current combo and pending attack so the next SelectAttack starts a fresh
		// combo.
		nextAttack = -1;
		skillingCount = 0;
		nowSkillSet = -1;
		nextAttackComplete = false;
	}

	private void SetClearWalk() {
		walktype = -1;
		ClearEnemy ();
	}

	public override bool ChangeAttack() {
		// Each attack state stops movement and plays one animation whose fire frame spawns the
		// shot, then returns to BREATH.
		if (state == MonState.AIRBORNE ||
			state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		stateStr = "cutattack";
		maxnum = attacknum;
		SetStop(true);
		nextState = MonState.BREATH;
		return true;
	}

	public override bool ChangeSkill0() {
		if (state == MonState.AIRBORNE ||
			state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		stateStr = "stingattack";
		maxnum = stingattacknum;
		SetStop(true);
		nextState = MonState.BREATH;
		return true;
	}

	public override bool ChangeSkill1() {
		if (state == MonState.AIRBORNE ||
			state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		stateStr = "flyattack";
		maxnum = flyattacknum;
		SetStop(true);
		nextState = MonState.BREATH;
		return true;
	}

	// 8번칸
	public override bool ChangeSkill2() {
		// Defence lasts 5 s; during it Hit ignores all damage and the frames ping-pong.
		if (state == MonState.AIRBORNE ||
			state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		stateStr = "defence";
		maxnum = defencenum;
		isDefence = true;
		SetStop(true);
		Invoke("FinishDefence", 5f);
		nextState = MonState.BREATH;
		return true;
	}

	private void FinishDefence() {
		// Back to forward frames, so the defence animation can reach its end and change to BREATH.
		numspeed = 1;
		isDefence = false;
		nextAttack = -1;
		nextAttackComplete = false;
	}

	public override bool ChangeHit() {
		// Reacts only while bashping is set: plays the hit animation into WAKE, cancels combo and
		// walk, and adds 20 to the weak gauge; otherwise it returns false.
		if (state == MonState.AIRBORNE ||
			state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		if (bashping) {
			base.ChangeHit();
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing();
			SetClearAttack();
			SetClearWalk();
			nextState = MonState.WAKE;
			weakHP += 20;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			return true;
		}
		return false;
	}

	public override bool ChangeDead() {
		// loopTime 0.1 halves the frame rate, and the body collider turns off so the dead boss
		// takes no more hits.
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

	private void SetStop(bool isRotationInit, string _funcName = "") {
		// Cancels a pending PlayNextPattern Invoke and blanks the tween callback, so an
		// interrupted walk or rush cannot fire its finish handler later.
		if (isRotationInit) {
			moveRot.ResetToBeginning ();
			moveRot.from = Vector3.zero;
			moveRot.to = Vector3.zero;
			moveRot.duration = 0;
			moveRot.PlayForward ();
			knockScript.SetRotate (false);
		}
		CancelInvoke ("PlayNextPattern");
		tweenPos.callWhenFinished = "";
		tweenPos.enabled = false;
		knockCol.enabled = false;
	}

	public override bool ChangeBreath() {
		// nextState BREATH makes the breath animation loop until Update picks an action.
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		SetStop (true);
		walktype = -1;
		nextState = MonState.BREATH;
		return true;
	}

	// Extra State
	public override bool ChangeHide() {
		// Lifts the touch block and sends the boss walking after the breath animation.
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;

		GameManager.Instance.dontTouch = false;
		nextState = MonState.WALK;

		return true;
	}

	public override bool ChangeHold() {
		// The hold animation loops on itself for 5 s, with the weak gauge reset to 0; Hit triples
		// damage during HOLD.
		if (state == MonState.JUMP ||
			state == MonState.AIRBORNE ||
			state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit();
		stateStr = "hold";
		maxnum = holdnum;
		nextState = MonState.HOLD;

		SetStop(true);
		StopSkillPing();
		SetClearAttack();
		SetClearWalk();
		weakHP = 0;
		GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
		Invoke("FinishHold", 5f);

		StartCoroutine("GrogyAni");

		return true;
	}

	private void FinishHold() {
		// The effect is stopped even after death, but the walk is only chosen if the boss is
		// alive, and never FORWARD (code 1).
		StopCoroutine("GrogyAni");
		waterballeffect.gameObject.SetActive(false);
		if (state == MonState.DEAD)
			return;
		SetClearAttack();
		SetClearWalk();
		SelectWalkType(1);
	}

	public override bool ChangeKnockBack() {
		// Same reaction as ChangeHit: only during bashping, into WAKE with +20 weak.
		if (state == MonState.JUMP ||
			state == MonState.AIRBORNE ||
			state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

		if (bashping) {
			base.ChangeKnockBack();
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing();
			SetClearAttack();
			SetClearWalk();
			nextState = MonState.WAKE;
			weakHP += 20;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			return true;
		}
		return false;
	}
	public override bool ChangeAirborne() {
		// Same as ChangeHit, plus the airborne movement coroutine.
		if (state == MonState.JUMP || state == MonState.AIRBORNE ||
			state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

		if (bashping) {
			base.ChangeAirborne();
			ChangeStateInit();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing();
			SetClearAttack();
			SetClearWalk();
			nextState = MonState.WAKE;
			weakHP += 20;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			StartCoroutine("AirboneMove");
			return true;
		}
		return false;
	}

	public override bool ChangeStun() {
		// Stun, icicle and water ball never take effect on this boss.
		return false;
	}

	public override bool ChangeIcicle() {
		return false;
	}
	public override bool ChangeWaterBall() {
		return false;
	}

	public override bool ChangeWake() {
		// Refuses re-entry so an ongoing wake is not restarted.
		if (state == MonState.WAKE) {
			return false;
		}
		base.ChangeWake ();
		ChangeStateInit();
		return true;
	}

	// Update
	void Update() {
		BaseUpdate();
		switch (state) {
			case MonState.BREATH:
				// A full weak gauge takes priority over every pending action.
				if (weakHP >= weakMax) {
					ChangeState(MonState.HOLD);
					return;
				}
				// With nothing queued, a nearby player gets a CUT attack, no enemy and no combo
				// starts a new walk, and otherwise the combo moves on.
				if (nextAttack == -1) {
					if (helloPlayer) {
						ChangeState(MonState.ATTACK);
					} else {
						if (enemy == null && nowSkillSet == -1) {
							SelectWalkType();
						} else {
							SelectAttack ();
						}
					}
				} else if (nextAttack == RUN) {
					// Queued attacks wait in BREATH while bashping is set.
					if (!bashping) ChangeState(MonState.RUN);
				} else if (nextAttack == CUT) {
					if (!bashping) ChangeState(MonState.ATTACK);
				} else if (nextAttack == PIN) {
					if (!bashping) ChangeState(MonState.SKILL0);
				} else if (nextAttack == THROWPIN) {
					if (!bashping) ChangeState(MonState.SKILL1);
				} else if (nextAttack == DEFENCE) {
					if (!bashping) ChangeState(MonState.SKILL2);
				}
				break;

			case MonState.RUN:
				// Track and draw depth follow the dash as it crosses rows; the knockback collider
				// uses the same track.
				SetTrack();
				SetSpriteDepth(true);
				knockScript.track = track;
				break;

			case MonState.WALK:
				// Only vertical moves change track mid-walk; a queued attack or nearby player
				// breaks off the walk into BREATH.
				if (walktype == TRACKMOVE_UP || walktype == TRACKMOVE_DOWN) {
					SetTrack();
				}
				if (weakHP >= weakMax) {
					ChangeState(MonState.HOLD);
				} else if (nextAttack != -1 || helloPlayer) {
					ChangeState(MonState.BREATH);
				}

				break;

			case MonState.SHOW:
				// Drops at 2000 units per second of game time, so the 900 offset lands in about
				// 0.45 s at scale 1, then a first walk is chosen.
				if (!isAround) {
					tempPos = moveRootTrans.localPosition;
					tempPos.y -= 2000f * Time.deltaTime * GameManager.Instance.gameTimeScale;
					if (tempPos.y <= 0) {
						tempPos.y = 0;
						isAround = true;
						GameManager.Instance.dontTouch = false;
						SelectWalkType ();
					}
					moveRootTrans.localPosition = tempPos;
				}
				break;

			case MonState.DEAD:
				// Sinks the dead body at 500 units per second until it reaches the zero offset.
				tempPos = moveRootTrans.localPosition;
				tempPos.y -= 500f * Time.deltaTime * GameManager.Instance.gameTimeScale;
				if (tempPos.y <= 0) {
					tempPos.y = 0;
					walktype = -1;
				}
				moveRootTrans.localPosition = tempPos;
				break;
		}
	}

	private void PlayNextPattern() {
		// Called when a walk tween ends; findOK lets CheckAttack advance the combo.
		if (state == MonState.DEAD)
			return;
		SetTrack();
		SetClearWalk();
		findOK = true;
		ChangeState(MonState.BREATH);
	}

	/// <summary>
	/// Last walk chosen; it is excluded next time, so the same walk type never repeats twice in a
	/// row.
	/// </summary>
	private int beforeWalk = -1;
	/// <summary>
	/// Picks a random walk type other than egnorewalk and the previous one, sets dirPos, and forces
	/// state to NONE so the WALK change starts from a different state.
	/// </summary>
	private void SelectWalkType(int egnorewalk = -1) {
		skillingCount = 0;
		nowSkillSet = -1;
		// walk = 0, run = 1, trackup = 2, trackdown = 3
		while (true) {
			walktype = UnityEngine.Random.Range (0, MAXWALK);
			if (walktype != egnorewalk && walktype != beforeWalk) {
				// BACKWARD is rejected when tempf is at or past the gate x, and beforeWalk is set
				// to BACKWARD so the retry excludes it.
				if (walktype == BACKWARD && tempf >= GameManager.Instance.gateXpos [track]) {
					beforeWalk = BACKWARD;
					continue;
				}
				break;
			}
		}
		beforeWalk = walktype;
		findOK = false;

		switch (walktype) {
			// FORWARD heads for x -350 and is the one walk that sets findOK, so an attack follows
			// when it arrives.
			case FORWARD:
				viewBack = false;
				findOK = true;
				tempf = -350;
				dirPos = new Vector3(tempf, trans.localPosition.y, 0);
				walkPos = dirPos;
				walktype = FORWARD;
				state = MonState.NONE;
				ChangeState(MonState.WALK);
				break;

			// BACKWARD moves 220 right, capped at the gate, e.g. x 100 goes to 320.
			case BACKWARD:
				viewBack = true;
				tempf = trans.localPosition.x + 220;
				if (tempf > GameManager.Instance.gateXpos [track]) {
					tempf = GameManager.Instance.gateXpos [track];
				}
				dirPos = new Vector3(tempf, trans.localPosition.y, 0);
				walkPos = dirPos;
				walktype = BACKWARD;
				state = MonState.NONE;
				ChangeState(MonState.WALK);
				break;

			// Edge tracks are forced inward (0 to 1, 3 to 2); otherwise UP goes to track - 1, e.g.
			// 2 to 1.
			case TRACKMOVE_UP:
				viewBack = false;
				if (track == 0) {
					targetTrack = track + 1;
				} else if (track == 3) {
					targetTrack = track - 1;
				} else {
					targetTrack = track - 1;
				}
				tempf = GameManager.Instance.solidierTrackY[targetTrack];
				dirPos = new Vector3(trans.localPosition.x, tempf, 0);
				walktype = TRACKMOVE_UP;
				state = MonState.NONE;
				ChangeState(MonState.WALK);
				break;

			// DOWN matches UP at the edges but goes to track + 1 in between.
			case TRACKMOVE_DOWN:
				viewBack = false;
				if (track == 0) {
					targetTrack = track + 1;
				} else if (track == 3) {
					targetTrack = track - 1;
				} else {
					targetTrack = track + 1;
				}

				tempf = GameManager.Instance.solidierTrackY[targetTrack];
				dirPos = new Vector3(trans.localPosition.x, tempf, 0);
				walktype = TRACKMOVE_DOWN;
				state = MonState.NONE;
				ChangeState(MonState.WALK);
				break;
			}
	}

	private void SelectAttack() {
		// Steps through the running combo, e.g. {3, 3, 2}: later calls give PIN then CUT, and the
		// call after the last step ends the combo and walks anywhere but FORWARD.
		if (nowSkillSet != -1) {
			skillingCount++;
			if (skillingCount > skillSetList [nowSkillSet].Length - 1) {
				skillingCount = 0;
				nowSkillSet = -1;
				nextAttack = -1;
				nextAttackComplete = false;
				InitAttack(false, 1);
				return;
			}
			nextAttack = skillSetList [nowSkillSet] [skillingCount];
		}

		if (nowSkillSet == -1 && !nextAttackComplete) {
			// Any of the seven combos, 0 to 6.
			rand = UnityEngine.Random.Range (0, skillSetList.Count);
			nowSkillSet = rand;
			skillingCount = 0;
			nextAttack = skillSetList [nowSkillSet] [skillingCount];
			SetSkillPing (13);
			nextAttackComplete = true;
		}

		if (nextAttack != -1) {
			ChangeState(MonState.BREATH);
		}
	}

	protected override void CheckAttack() {
		// Attack check
		if (findOK) {
			// Runs only after a walk finished (findOK), halting the tween before choosing the next
			// attack.
			tweenPos.enabled = false;

			SelectAttack ();
		}
	}

	public override void Hit(
		typeElemental elem
		, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker
		, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true
	) {
		// Defence blocks every hit before any bookkeeping.
		if (isDefence) {
			return;
		}
		nowHP = hp;
		// Held targets take triple damage, e.g. 40 becomes 120.
		if (state == MonState.HOLD) {
			_damage *= 3;
		}
		// During the bash window, an attack of the element strong against the boss (air on earth,
		// earth on water, fire on air, water on fire) ends the window and adds 20 weak.
		if (bashping) {
			// Element Check
			switch (elem) {
				case typeElemental.AIR:
					if (elemental == typeElemental.EARTH) {
						isSkillHit = true;
					}
					break;
				case typeElemental.EARTH:
					if (elemental == typeElemental.WATER) {
						isSkillHit = true;
					}
					break;
				case typeElemental.FIRE:
					if (elemental == typeElemental.AIR) {
						isSkillHit = true;
					}
					break;
				case typeElemental.WATER:
					if (elemental == typeElemental.FIRE) {
						isSkillHit = true;
					}
					break;
			}

			if (isSkillHit) {
				bashping = false;
				StopSkillPing();
				weakHP += 20;
				GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			}
		} else if (nowSkillSet == -1 && nextAttack == -1) {
			// When idle, two separate 10% rolls may queue DEFENCE or THROWPIN; if both pass,
			// THROWPIN overwrites nextAttack while both cooldowns are used.
			rand = UnityEngine.Random.Range (0, 100);
			if (rand < 10) {
				if (skillcool_defence) {
					nextAttack = DEFENCE;
					nextAttackComplete = true;
					skillcool_defence = false;
					Invoke ("SkillCool_Defence", 5f);
				}
			}
			rand = UnityEngine.Random.Range (0, 100);
			if (rand < 10) {
				if (skillcool_throwpin) {
					nextAttack = THROWPIN;
					nextAttackComplete = true;
					skillcool_throwpin = false;
					Invoke ("SkillCool_ThrowPin", 3f);
				}
			}
		}
		// Damage is applied last, so the triple HOLD damage and queued skills are in place first.
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
		// Reports the hp actually lost, taken from the snapshot before base.Hit.
		GameManager.Instance.EnemyHit(nowHP - hp);
	}

	private void SkillCool_Defence() {
		// Ends the 5 s defence cooldown started in Hit.
		skillcool_defence = true;
	}

	private void SkillCool_ThrowPin() {
		// Ends the 3 s throw-pin cooldown started in Hit.
		skillcool_throwpin = true;
	}

}
