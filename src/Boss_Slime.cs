/*
 * Runs a boss monster as a frame-counted sprite state machine. The AnimationLoop coroutine
 * advances num each tick, fires side effects on certain frames (movement legs, the attack, the
 * slime summon) and switches to nextState when a clip ends, while Update polls the current state
 * every frame to choose the next walk or attack. Movement is split into short tweenPos legs whose
 * finish callbacks (PlayNextPattern, RunBack, FinishRun) chain the next step. Interrupt states are
 * accepted only while bashping is set, and each accepted one adds 20 to weakHP; when weakHP
 * reaches weakMax the boss enters HOLD and takes triple damage for 5 seconds. OnceInit must run
 * before Init, because Init uses knockScript, knockCol and tweenPos, which OnceInit looks up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Boss_Slime : BaseMonster {
	private TweenRotation skillRot;
	/// <summary>
	/// Set once the drop-in entrance of the SHOW state has landed; after that Update stops moving
	/// moveRootTrans.
	/// </summary>
	private bool isAround;
	/// <summary>
	/// Walk type codes kept in walktype and beforeWalk; SelectWalkType draws them from 0 to MAXWALK
	/// - 1.
	/// </summary>
	private const int BACKWARD = 0;
	private const int FORWARD = 1;
	private const int TRACKMOVE_UP = 2;
	private const int TRACKMOVE_DOWN = 3;
	/// <summary>
	/// Grid cell of the boss, set in SetPosition and recomputed before a summon; the RUN branch of
	/// Update also stores an x coordinate in targetCol.
	/// </summary>
	private int targetRow;
	private int targetCol;
	private int bashCheckFrame;
	/// <summary>
	/// Exclusive upper bound for Random.Range in SelectWalkType, so walktype is 0, 1, 2 or 3.
	/// </summary>
	private const int MAXWALK = 4;
	/// <summary>
	/// Gauge that rises by 20 per accepted interrupt or element-counter hit and is reset to 0 when
	/// HOLD starts; with weakMax 100, five rises make BREATH or WALK switch to HOLD.
	/// </summary>
	private float weakHP;
	private float weakMax;
	/// <summary>
	/// Knockback collider child of moveRootTrans; it is enabled only by ChangeRun and disabled by
	/// every SetStop.
	/// </summary>
	private GameObject knockObj;
	private BoxCollider knockCol;
	private KnockBackCollider knockScript;
	private Vector3 tempPos;
	private Bullet_Bomb bulletBomb;
	/// <summary>
	/// True while the summon may be queued; Hit clears it and SkillCool_CallSlime sets it again 40
	/// seconds later.
	/// </summary>
	private bool skillcool_callslime;
	/// <summary>
	/// Attack codes stored in nextAttack, where -1 means nothing is queued.
	/// </summary>
	private const int HEADATTACK = 0;
	private const int RUN = 1;
	private const int CALLSLIME = 2;
	private TweenPosition tweenPos;
	/// <summary>
	/// End point of the current tween leg, or the overall target handed to ChangeRun or ChangeWalk
	/// before the first leg.
	/// </summary>
	private Vector3 dirPos;
	
	private Vector3 walkPos;
	/// <summary>
	/// Position where a RUN began; RunBack steers back to it.
	/// </summary>
	private Vector3 rushPos;
	private int deadnum;
	private int recallnum;
	
	
	
	
	public Boss_Slime ()
	{
	}
	
	/// <summary>
	/// Sets per-type constants, binds both sprites to the boss sprite collection and resolves the
	/// knockback and tween components, then hides the HP bar and leaves the object inactive.
	/// </summary>
	public override void OnceInit ()
	{
		base.OnceInit ();
		callCheckEnemy = true;
		searchXvalue = 150;
		airType = "short";
		tribeType = UnitTribe.SLIME;
		skillcool_callslime = true;
		attackLength = "short";
		monNameStr = "bossslime";
		// The shader is changed on the materials held by the collection itself, before either
		// sprite is bound to that collection.
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; ++i) {
			DataBase.Instance.gameCollect ["monster_" + monNameStr].materials [i].shader = Shader.Find ("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect ["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect ["monster_" + monNameStr];
		
		// Each entry is a sequence of nextAttack codes stepped through by SelectAttack; new int[1]
		// is the single code 0 (HEADATTACK), and BACKWARD's value 0 is likewise read as
		// HEADATTACK.
		skillSetList.Add (new int[1]);
		skillSetList.Add (new int[] { RUN });
		skillSetList.Add (new int[] { RUN, BACKWARD });
		skillSetList.Add (new int[] { BACKWARD, RUN });
		
		knockNextState = MonState.BREATH;
		attackCheckFrame = 7;
		
		bashCheckFrame = 11;
		walknum = 13;
		recallnum = 17;
		hitnum = 9;
		
		attacknum = 14;
		idlenum = 17;
		
		breathnum = 14;
		
		deadnum = 16;
		
		spriteWidth = 193;
		spriteHeight = 228;
		deadHeight = 118;
		GameManager.Instance.bossMonster = this;
		// The child is looked up by name, so a prefab without "knockbackcollider" under
		// moveRootTrans throws here.
		knockObj = moveRootTrans.Find ("knockbackcollider").gameObject;
		knockCol = knockObj.GetComponent<BoxCollider> ();
		knockScript = knockObj.GetComponent<KnockBackCollider> ();
		knockScript.SetAI (true);
		tweenPos = GetComponent<TweenPosition> ();
		
		
		bashPos = new Vector3 (-3, 84, 0);
		width = 353;
		height = 295;
		deadPos = new Vector3 (-7, 111, 0);
		skillRot = thisSprite.GetComponent<NGUI360TweenRotation> ();
		hpback.gameObject.SetActive (false);
		hpguage.gameObject.SetActive (false);
		// The object ends inactive, so Update and coroutines on it do not run until it is
		// activated again.
		gameObject.SetActive (false);
	}
	
	
	
	/// <summary>
	/// Resets per-spawn state and starts the boss in SHOW, where Update lowers moveRootTrans from
	/// the height SetPosition gave it; player input stays blocked through dontTouch until it lands.
	/// </summary>
	public override void Init ()
	{
		
		
		base.Init ();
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
		
		
		IamBoss = true;
		GameManager.Instance.isboss = gameObject;
		// weakHP starts at 0 on each spawn, so five accepted interrupts are needed before HOLD.
		weakHP = 0;
		weakMax = 100;
		
		
		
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
		GameManager.Instance.enemyhpGuage.gameObject.SetActive (true);
		
		GameManager.Instance.enemyhpGuage.Init ((int)maxhp, 5, this);
		// The knockback collider deals 80 percent of GetFinalPower(0); a final power of 500 gives
		// 400.
		knockScript.power = (float)GetFinalPower (0) * 0.8f;
		knockCol.enabled = false;
		beforespeed = speed;
		loopTime = 0.05f;
		stateStr = "breath";
		num = 0;
		maxnum = breathnum;
		GameManager.Instance.dontTouch = true;
		// Starts the self-rescheduling GateProtected chain ten seconds after spawn.
		Invoke ("GateProtected", 10);
		
	}
	
	
	/// <summary>
	/// Set when the attack or summon frame lands while helloPlayer is true; the end of the clip
	/// consumes it by calling InitAttack(true, -1), which sends the boss running to a random spot.
	/// </summary>
	private bool initattack;
	
	/// <summary>
	/// Reschedules itself each time it runs, so once started it repeats every 10 seconds.
	/// </summary>
	private void GateProtected ()
	{
		GameManager.Instance.GateProtected ();
		Invoke ("GateProtected", 10);
	}
	
	/// <summary>
	/// Spins and pulses the grogy effect for HOLD: each 0.02 s step adds 200 degrees of z rotation
	/// and moves the scale by 0.01, flipping direction below 0.9 or above 1.1. The loop never ends
	/// by itself; FinishHold stops it by name.
	/// </summary>
	IEnumerator GrogyAni ()
	{
		waterballeffect.gameObject.SetActive (true);
		waterballeffect.SetSprite ("grogy");
		waterballeffect.transform.localPosition = new Vector3(15, 65, 0);
		float grogyspeed = -0.01f;
		while (true) {
			Vector3 grogyAnble = waterballeffect.transform.localEulerAngles;
			grogyAnble.z += 200;
			waterballeffect.transform.localEulerAngles = grogyAnble;
			Vector3 grogyScale = waterballeffect.transform.localScale;
			grogyScale.x += grogyspeed;
			grogyScale.y += grogyspeed;
			if (grogyScale.x < 0.9f && grogyspeed < 0) {
				grogyspeed *= -1;
			} 
			if (grogyScale.x > 1.1f && grogyspeed > 0) {
				grogyspeed *= -1;
			} 
			waterballeffect.transform.localScale = grogyScale;
			yield return new WaitForSeconds (0.02f);
		}
	}
	
	
	/// <summary>
	/// Converts a grid cell to a local position: x = 640 - 55 * col, so column 4 gives 420, and y
	/// comes from monTrackY[row]. track = row / 3 maps rows 0 to 11 onto tracks 0 to 3.
	/// </summary>
	public override void SetPosition (int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = 640 - 55 * _col;
		pos.y = GameManager.Instance.monTrackY [_row];
		
		// Raising moveRootTrans by 900 is what the SHOW case of Update lowers back to zero for the
		// entrance.
		moveRootTrans.localPosition = Vector3.up * 900;
		
		row = _row;
		targetRow = _row;
		targetCol = _col;
		track = _row / 3;
		trans.localPosition = pos;
		SetSpriteDepth (false);
		
		// A zero-length tween from pos to pos pins the object so a leftover tween cannot pull it
		// elsewhere.
		tweenPos.ResetToBeginning ();
		
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0;
		tweenPos.PlayForward ();
		
		SetTrackScale (pos);
	}
	
	/// <summary>
	/// Ticks at 0.02 s during RUN and at loopTime otherwise (0.05 s normally, 0.1 s once dead).
	/// </summary>
	protected override IEnumerator AnimationLoop ()
	{
		while (true) {
			
			if (state == MonState.RUN) {
				yield return new WaitForSeconds (0.02f);
			} else {
				yield return new WaitForSeconds (loopTime);
			}
			
			num++;
			
			
			
			// Holding states freeze on a fixed frame instead of looping; the dead clip stays on
			// its last frame.
			if (state == MonState.DEAD && num > maxnum) {
				num = maxnum;
			} else if (state == MonState.AIRBORNE) {
				
				if (num >= 5 && airboneState == 0) {
					num = 5;
				} 
				if (num >= hitnum && airboneState == 1) {
					num = hitnum;
				} 
			} else if (state == MonState.KNOCKBACK && num > 5) {
				num = 5;
			} else if (state == MonState.STUN && num > 5) {
				num = 5;
			} else if (state == MonState.ICICLE && num > 5) {
				num = 5;
			} else if (state == MonState.HOLD && num > 5) {
				num = 5;
			} else if (state == MonState.WATERBALL && num > 5) {
				num = 5;
			} else if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) {
				num = 5;
			} 
			
			
			
			
			if (state == MonState.WALK || state == MonState.RUN) {
				
				// Frame 3 of each walk or run clip starts one movement leg and frame 8 halts any
				// leg still playing, clearing its finish callback; a longer move is therefore made
				// from one leg per clip cycle.
				if (num == 3) {
					if (state == MonState.RUN) {
						
						if (isRunForward) {
							SetTweenPos (true);
						} else {
							RunBack ();
						}
					} else {
						SetTweenPos (false);
					}
					
				} else if (num == 8) {
					SetStop(false);
				}
				
			} else if (state == MonState.ATTACK && num == attackCheckFrame) {
				
				
				if (helloPlayer) {
					initattack = true;
				} 
				
				Attack (0);
				nextAttack = -1;
				nextAttackComplete = false;
			} else if (state == MonState.SKILL0 && num == 10) {
				
				
				
				if (helloPlayer) {
					initattack = true;
				} 
				switch (nextAttack) {
				case CALLSLIME:
					// Reverses the SetPosition formula with truncation, so x = -350 gives column
					// 18. The row is found by exact y match in monTrackY; if none matches,
					// targetRow keeps its earlier value.
					targetCol = (int)((640 - trans.localPosition.x) / 55);
					for (int i = 0; i < GameManager.Instance.monTrackY.Length; ++i) {
						if (trans.localPosition.y == GameManager.Instance.monTrackY [i]) {
							targetRow = i;
							break;
						}
					}
					// From column 15 on (x at or below -185) the four slimes are placed at smaller
					// column numbers, that is further right; otherwise at larger ones. Rows are
					// clamped to 0..11.
					if (targetCol >= 15) {
						
						
						MonsterManager.Instance.CreateMonster ("monster_slimeair", targetRow, targetCol, targetRow - 2 < 0 ? 0 : targetRow - 2, targetCol - 1, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeair"]]);
						MonsterManager.Instance.CreateMonster ("monster_slimeearth", targetRow, targetCol, targetRow + 2 > 11 ? 11 : targetRow + 2, targetCol - 1, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeearth"]]);
						
						MonsterManager.Instance.CreateMonster ("monster_slimewater", targetRow, targetCol, targetRow + 3 > 11 ? 11 : targetRow + 3, targetCol - 2, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimewater"]]);
						MonsterManager.Instance.CreateMonster ("monster_slimefire", targetRow, targetCol, targetRow - 3 < 0 ? 0 : targetRow - 3, targetCol - 2, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimefire"]]);
					} else {
						
						
						MonsterManager.Instance.CreateMonster ("monster_slimeair", targetRow, targetCol, targetRow - 2 < 0 ? 0 : targetRow - 2, targetCol + 1, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeair"]]);
						MonsterManager.Instance.CreateMonster ("monster_slimeearth", targetRow, targetCol, targetRow + 2 > 11 ? 11 : targetRow + 2, targetCol + 1, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeearth"]]);
						MonsterManager.Instance.CreateMonster ("monster_slimewater", targetRow, targetCol, targetRow + 3 > 11 ? 11 : targetRow + 3, targetCol + 3, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimewater"]]);
						MonsterManager.Instance.CreateMonster ("monster_slimefire", targetRow, targetCol, targetRow - 3 < 0 ? 0 : targetRow - 3, targetCol + 3, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimefire"]]);
					}
					break;
				}
				
				
				
				nextAttack = -1;
				nextAttackComplete = false;
			}
			
			
			// At the end of a clip the frame counter restarts, a pending initattack is consumed,
			// and a WALK queued without a type gets one before ChangeState applies nextState.
			if (num > maxnum) {
				num = 0;
				SetAttackPossibleInit ();
				
				
				
				
				if (initattack) {
					InitAttack (true, -1);
				} 
				if (nextState == MonState.WALK && walktype == -1) {
					
					SelectWalkType ();
				} 
				ChangeState (nextState);
			}
			
			// Frames are named stateStr + "_" + num, such as "walk_3".
			thisSprite.SetSprite (stateStr + "_" + num);
			if (bashSpriteLife) {
				bashSprite.SetSprite (stateStr + "_" + num);
			}
		}
	}
	
	
	
	/// <summary>
	/// With hitchar the boss is sent running to column 2 to 5 (x 530 down to 365) on a random
	/// soldier track 0 to 3; otherwise it picks a walk other than egnorewalk. Either way the
	/// current skill sequence and enemy are dropped.
	/// </summary>
	private void InitAttack (bool hitchar, int egnorewalk)
	{
		rand = Random.Range (2, 6);
		rand2 = Random.Range (0, 4);
		initattack = false;
		SetClearAttack ();
		if (hitchar) {
			dirPos = new Vector3 (640 - rand * 55, GameManager.Instance.solidierTrackY [rand2], 0);
			findOK = false;
			nextState = MonState.RUN;
		} else {
			
			SelectWalkType (egnorewalk);
		}
		
		ClearEnemy ();
		
		helloPlayer = false;
	}
	
	
	
	public override bool ChangeIdle0 ()
	{
		ChangeStateInit ();
		stateStr = "idle";
		maxnum = idlenum;
		
		nextState = MonState.BREATH;
		return true;
	}
	
	
	/// <summary>
	/// Refused during crowd-control states. A run reuses the walk clip; isRunForward makes frame 3
	/// call SetTweenPos(true), and the knockback collider stays on until the next SetStop.
	/// </summary>
	public override bool ChangeRun ()
	{
		if (state == MonState.CHAOS || state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		ChangeStateInit ();
		stateStr = "walk";
		maxnum = walknum;
		
		isRunForward = true;
		walkStartPos = trans.localPosition;
		realDirPos = dirPos;
		nextState = MonState.RUN;
		findOK = false;
		knockCol.enabled = true;
		
		BashScaleUp ();
		nextAttack = -1;
		nextAttackComplete = false;
		return true;
	}
	
	
	
	/// <summary>
	/// Copies dirPos into realDirPos so the clamped overall target survives while dirPos is
	/// overwritten by each leg.
	/// </summary>
	public override bool ChangeWalk ()
	{
		
		ChangeStateInit ();
		
		
		stateStr = "walk";
		
		maxnum = walknum;
		nextState = MonState.WALK;
		
		walkStartPos = trans.localPosition;
		realDirPos = dirPos;
		nextAttack = -1;
		nextAttackComplete = false;
		SetTrack ();
		SetSpriteDepth (false);
		
		return true;
	}
	
	
	/// <summary>
	/// Moves one leg toward realDirPos after clamping its x to between -350 and 60 short of the
	/// track's gate. A leg covers at most 120 units in 0.12 s when running or 80 units in 0.3 s
	/// when walking; walking from x = 400 toward -350 (750 away) ends the first leg at x = 320.
	/// </summary>
	private void SetTweenPos (bool isRun)
	{
		
		
		if (realDirPos.x < -350) {
			realDirPos.x = -350;
		} else if (realDirPos.x > GameManager.Instance.gateXpos [track] - 60) {
			realDirPos.x = GameManager.Instance.gateXpos [track] - 60;
		}
		
		// Facing is set instantly: rotated 180 degrees about y when the target lies to the right,
		// unrotated otherwise, with the knockback collider mirrored to match.
		moveRot.ResetToBeginning ();
		
		moveRot.from = Vector3.zero;
		if (trans.localPosition.x < realDirPos.x) {
			moveRot.to = new Vector3 (0, -180, 0);
			knockScript.SetRotate (true);
		} else {
			moveRot.to = Vector3.zero;
			knockScript.SetRotate (false);
		}
		moveRot.duration = 0;
		moveRot.PlayForward ();
		// tempf holds the distance here and is then reused for the leg duration.
		tempf = Vector3.Distance (trans.localPosition, realDirPos);
		Vector3 dir = Vector3.Normalize (realDirPos - trans.localPosition);
		if (isRun) {
			if (tempf < 120) {
				dirPos = realDirPos;
			} else {
				dirPos = trans.localPosition + 120 * dir;
			}
			tempf = 0.12f;
		} else {
			if (tempf < 80) {
				dirPos = realDirPos;
			} else {
				dirPos = trans.localPosition + 80 * dir;
			}
			tempf = 0.3f;
		}
		
		pos = trans.localPosition;
		tweenPos.ResetToBeginning ();
		
		tweenPos.from = pos;
		tweenPos.to = dirPos;
		tweenPos.duration = tempf;
		
		tweenPos.eventReceiver = gameObject;
		
		// Only the leg that reaches the target gets a finish callback: PlayNextPattern after a
		// walk, RunBack after a run.
		if (!isRun) {
			if (realDirPos == dirPos) {
				tweenPos.callWhenFinished = "PlayNextPattern";
			} else {
				tweenPos.callWhenFinished = "";
			}
		} else if (realDirPos == dirPos) {
			tweenPos.callWhenFinished = "RunBack";
		} else {
			tweenPos.callWhenFinished = "";
		}
		
		tweenPos.PlayForward ();
		
		// When the boss already stands on the target, the next pattern starts at once instead of
		// waiting for a tween that covers no distance.
		if (pos == dirPos) {
			walktype = -1;
			PlayNextPattern ();
		}
	}
	
	
	/// <summary>
	/// Same leg logic as a run in SetTweenPos, but aimed at rushPos; the leg that arrives calls
	/// FinishRun.
	/// </summary>
	private void RunBack ()
	{
		isRunForward = false;
		moveRot.ResetToBeginning ();
		
		moveRot.from = Vector3.zero;
		if (trans.localPosition.x < rushPos.x) {
			moveRot.to = new Vector3 (0, -180, 0);
			knockScript.SetRotate (true);
		} else {
			moveRot.to = Vector3.zero;
			knockScript.SetRotate (false);
		}
		moveRot.duration = 0;
		moveRot.PlayForward ();
		tempf = Vector3.Distance (trans.localPosition, rushPos);
		Vector3 dir = Vector3.Normalize (rushPos - trans.localPosition);
		if (tempf < 120) {
			dirPos = rushPos;
		} else {
			dirPos = trans.localPosition + 120 * dir;
		}
		tempf = 0.12f;
		
		pos = trans.localPosition;
		tweenPos.ResetToBeginning ();
		
		tweenPos.from = pos;
		tweenPos.to = dirPos;
		tweenPos.duration = tempf;
		
		tweenPos.eventReceiver = gameObject;
		
		if (rushPos == dirPos) {
			tweenPos.callWhenFinished = "FinishRun";
		} else {
			tweenPos.callWhenFinished = "";
		}
		
		tweenPos.PlayForward ();
		
	}
	
	
	/// <summary>
	/// Only queues BREATH; AnimationLoop applies it when the current clip ends.
	/// </summary>
	private void FinishRun ()
	{
		nextAttack = -1;
		nextAttackComplete = false;
		nextState = MonState.BREATH;
	}
	
	
	
	
	/// <summary>
	/// Accepted only while bashping is set: stops movement, drops queued skills and the walk, plays
	/// the hit clip into WAKE and adds 20 to the gauge.
	/// </summary>
	public override bool ChangeHit ()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		if (bashping) {
			base.ChangeHit ();
			ChangeStateInit ();
			stateStr = "hit";
			
			
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing ();
			SetClearAttack ();
			SetClearWalk ();
			nextState = MonState.WAKE;
			
			weakHP += 20;
			GameManager.Instance.enemyhpGuage.SetWeakGuage (weakHP, weakMax);
			return true;
		}
		
		
		return false;
	}
	
	
	
	/// <summary>
	/// The slower loopTime plus the clamp in AnimationLoop leaves the body on its last dead frame;
	/// the body collider is turned off so it takes no more hits.
	/// </summary>
	public override bool ChangeDead ()
	{
		ChangeStateInit ();
		stateStr = "dead";
		maxnum = deadnum;
		
		loopTime = 0.1f;
		SetStop(true);
		StopSkillPing ();
		SetClearAttack ();
		SetClearWalk ();
		bodyCollider.enabled = false;
		GameManager.Instance.AddMainHunt ("slime", 1);
		
		return true;
	}
	
	
	/// <summary>
	/// Plays the recall clip; the summon itself happens on frame 10 in AnimationLoop.
	/// </summary>
	public override bool ChangeSkill0 ()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		ChangeStateInit ();
		stateStr = "recall";
		
		maxnum = recallnum;
		
		SetStop(true);
		
		nextState = MonState.BREATH;
		
		return true;
	}
	
	
	public override bool ChangeAttack ()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		ChangeStateInit ();
		stateStr = "attack";
		maxnum = attacknum;
		SetStop(true);
		
		nextState = MonState.BREATH;
		return true;
	}
	
	
	/// <summary>
	/// Empties the skill sequence so the next SelectAttack picks a fresh set.
	/// </summary>
	private void SetClearAttack ()
	{
		nextAttack = -1;
		skillingCount = 0;
		nowSkillSet = -1;
		nextAttackComplete = false;
	}
	
	
	
	private void SetClearWalk ()
	{
		walktype = -1;
		ClearEnemy ();
	}
	
	
	
	
	
	
	/// <summary>
	/// Always cancels a pending PlayNextPattern, clears the tween's finish callback, disables the
	/// tween and the knockback collider; facing is reset only when isRotationInit is true.
	/// </summary>
	private void SetStop (bool isRotationInit, string _funcName = "")
	{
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
	
	
	
	
	
	/// <summary>
	/// BREATH loops into itself; Update decides each frame what leaves it.
	/// </summary>
	public override bool ChangeBreath ()
	{
		
		
		ChangeStateInit ();
		stateStr = "breath";
		
		maxnum = breathnum;
		
		SetStop(true);
		walktype = -1;
		nextState = MonState.BREATH;
		return true;
	}
	
	
	/// <summary>
	/// Releases dontTouch and moves on to WALK once the breath clip ends.
	/// </summary>
	public override bool ChangeHide ()
	{
		ChangeStateInit ();
		stateStr = "breath";
		
		maxnum = breathnum;
		GameManager.Instance.dontTouch = false;
		nextState = MonState.WALK;
		return true;
	}
	
	
	/// <summary>
	/// Plays the hit clip into HOLD, where AnimationLoop freezes frame 5. The gauge restarts at 0,
	/// Hit triples damage while HOLD lasts, and FinishHold ends it after 5 seconds.
	/// </summary>
	public override bool ChangeHold ()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		
		ChangeStateInit ();
		stateStr = "hit";
		
		maxnum = hitnum;
		
		nextState = MonState.HOLD;
		
		SetStop(false);
		
		StopSkillPing ();
		SetClearAttack ();
		SetClearWalk ();
		
		weakHP = 0;
		GameManager.Instance.enemyhpGuage.SetWeakGuage (weakHP, weakMax);
		Invoke ("FinishHold", 5f);
		StartCoroutine ("GrogyAni");
		return true;
	}
	
	
	/// <summary>
	/// The effect is stopped even if the boss died meanwhile; otherwise it resumes with any walk
	/// except FORWARD (1).
	/// </summary>
	private void FinishHold ()
	{
		StopCoroutine ("GrogyAni");
		waterballeffect.gameObject.SetActive (false);
		if (state == MonState.DEAD)
			return;
		SetClearAttack ();
		SetClearWalk ();
		SelectWalkType (1);
	}
	
	
	
	
	
	
	/// <summary>
	/// Same pattern as ChangeHit, with the base knockback handling run first.
	/// </summary>
	public override bool ChangeKnockBack ()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		if (bashping) {
			ChangeStateInit ();
			base.ChangeKnockBack ();
			
			stateStr = "hit";
			
			maxnum = hitnum;
			
			SetStop(true);
			StopSkillPing ();
			SetClearAttack ();
			SetClearWalk ();
			nextState = MonState.WAKE;
			
			weakHP += 20;
			GameManager.Instance.enemyhpGuage.SetWeakGuage (weakHP, weakMax);
			return true;
		}
		
		
		return false;
		
	}
	
	
	
	
	public override bool ChangeAirborne ()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		if (bashping) {
			// Also starts the AirboneMove coroutine, which WAKE waits on through the moveRootTrans
			// check in AnimationLoop.
			base.ChangeAirborne ();
			
			ChangeStateInit ();
			stateStr = "hit";
			
			maxnum = hitnum;
			SetStop(true);
			StopSkillPing ();
			SetClearAttack ();
			SetClearWalk ();
			nextState = MonState.WAKE;
			
			weakHP += 20;
			GameManager.Instance.enemyhpGuage.SetWeakGuage (weakHP, weakMax);
			StartCoroutine ("AirboneMove");
			return true;
		}
		return false;
	}
	
	
	
	public override bool ChangeStun ()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		if (bashping) {
			base.ChangeStun ();
			ChangeStateInit ();
			stateStr = "hit";
			
			maxnum = hitnum;
			
			SetStop(true);
			StopSkillPing ();
			SetClearAttack ();
			SetClearWalk ();
			nextState = MonState.WAKE;
			
			weakHP += 20;
			GameManager.Instance.enemyhpGuage.SetWeakGuage (weakHP, weakMax);
			return true;
		}
		
		
		return false;
	}
	
	
	public override bool ChangeIcicle ()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		if (bashping) {
			base.ChangeIcicle ();
			ChangeStateInit ();
			stateStr = "hit";
			
			maxnum = hitnum;
			
			SetStop(true);
			StopSkillPing ();
			SetClearAttack ();
			SetClearWalk ();
			nextState = MonState.WAKE;
			
			weakHP += 20;
			GameManager.Instance.enemyhpGuage.SetWeakGuage (weakHP, weakMax);
			return true;
		}
		
		
		
		return false;
		
	}
	
	
	public override bool ChangeWaterBall ()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		if (bashping) {
			base.ChangeWaterBall ();
			ChangeStateInit ();
			stateStr = "hit";
			
			maxnum = hitnum;
			
			SetStop(true);
			StopSkillPing ();
			SetClearAttack ();
			SetClearWalk ();
			nextState = MonState.WAKE;
			
			weakHP += 20;
			GameManager.Instance.enemyhpGuage.SetWeakGuage (weakHP, weakMax);
			return true;
		}
		
		
		
		
		return false;
	}
	
	
	
	/// <summary>
	/// Refuses re-entry so a second wake cannot restart recovery.
	/// </summary>
	public override bool ChangeWake ()
	{
		if (state == MonState.WAKE) {
			return false;
		}
		ChangeStateInit ();
		base.ChangeWake ();
		return true;
	}
	
	
	
	private Vector3 walkStartPos;
	private Vector3 realDirPos;
	private bool isRunForward;
	/// <summary>
	/// Gate for CheckAttack; set when a forward walk starts or when a walk reaches its target.
	/// </summary>
	private bool findOK;
	private int walktype;
	/// <summary>
	/// Index of the current step within skillSetList[nowSkillSet].
	/// </summary>
	private int skillingCount;
	private float nowHP;
	
	
	private List<int[]> skillSetList = new List<int[]> ();
	
	/// <summary>
	/// Last walk type chosen, excluded from the next draw so the same walk never repeats twice in a
	/// row.
	/// </summary>
	private int beforeWalk = -1;
	public int nowSkillSet = -1;
	
	
	
	/// <summary>
	/// BREATH is the decision point: HOLD first when the gauge is full, then the queued attack
	/// (only when bashping is clear), otherwise an attack on a nearby player, a new walk, or the
	/// next skill step.
	/// </summary>
	private void Update ()
	{
		BaseUpdate ();
		switch (state) {
		case MonState.BREATH:
			if (weakHP >= weakMax) {
				ChangeState (MonState.HOLD);
			}
			else if (nextAttack == -1) {
				if (helloPlayer) {
					ChangeState (MonState.ATTACK);
				} else if (enemy == null && nowSkillSet == -1) {
					SelectWalkType ();
				} else {
					SelectAttack ();
				}
			} else if (nextAttack == HEADATTACK) {
				if (!bashping) {
					ChangeState (MonState.ATTACK);
				}
			} else if (nextAttack == CALLSLIME) {
				if (!bashping) {
					ChangeState (MonState.SKILL0);
				}
			} else if (nextAttack == RUN) {
				if (!bashping) {
					// A run heads 220 units left of the start, clamped to -350, and later comes
					// back to rushPos; from x = 100 the target is -120, from x = -200 it is -350.
					rushPos = trans.localPosition;
					targetCol = (int)(trans.localPosition.x - 220);
					if (targetCol < -350) {
						targetCol = -350;
					}
					dirPos = new Vector3 (targetCol, trans.localPosition.y, 0);
					ChangeState (MonState.RUN);
				}
			} else {
				if (!bashping) {
					ChangeState (MonState.ATTACK);
				}
			}
			break;
		case MonState.RUN:
			// While running, track and sprite depth follow the y position every frame, and the
			// knockback collider is given the current track.
			SetTrack ();
			
			SetSpriteDepth (true);
			knockScript.track = track;
			break;
		case MonState.WALK:
			if (walktype == TRACKMOVE_UP || walktype == TRACKMOVE_DOWN) {
				SetTrack ();
			}
			if (weakHP >= weakMax) {
				ChangeState (MonState.HOLD);
			}
			else if (nextAttack != -1) {
				ChangeState (MonState.BREATH);
			} else if (helloPlayer) {
				ChangeState (MonState.BREATH);
			} else {
				SetTrack ();
			}
			break;
		case MonState.SHOW:
			// Lowers the body 2000 units per second scaled by gameTimeScale; from 900 it lands in
			// 0.45 s at scale 1, then input is released and the first walk is chosen.
			if (!isAround) {
				tempPos = moveRootTrans.localPosition;
				tempPos.y -= 2000 * Time.deltaTime * GameManager.Instance.gameTimeScale;
				
				if (tempPos.y <= 0) {
					tempPos.y = 0;
					isAround = true;
					GameManager.Instance.dontTouch = false;
					SelectWalkType ();
				}
				moveRootTrans.localPosition = tempPos;
			}	
			break;
		}
		
	}
	
	
	
	/// <summary>
	/// Marks the walk as finished so CheckAttack may act, then returns to BREATH for the next
	/// decision; ignored once dead.
	/// </summary>
	private void PlayNextPattern ()
	{
		if (state == MonState.DEAD)
			return;
		SetTrack ();
		SetClearWalk ();
		findOK = true;
		ChangeState (MonState.BREATH);
	}
	
	
	
	/// <summary>
	/// Redraws until the walk type differs from egnorewalk and beforeWalk. BACKWARD is also
	/// rejected when tempf, which still holds whatever value was last stored in it, is at or past
	/// the gate, and beforeWalk is then set to BACKWARD so later draws skip it too.
	/// </summary>
	private void SelectWalkType (int egnorewalk = -1)
	{
		skillingCount = 0;
		nowSkillSet = -1;
		while (true) {
			walktype = Random.Range (0, MAXWALK);
			
			if (walktype == egnorewalk || walktype == beforeWalk) {
				continue;
			}
			
			if (walktype == BACKWARD && tempf >= GameManager.Instance.gateXpos [track]) {
				beforeWalk = BACKWARD;
				continue;
			}
			break;
		}
		
		beforeWalk = walktype;
		findOK = false;
		switch (walktype) {
		case FORWARD:
			
			viewBack = false;
			
			findOK = true;
			
			tempf = -350f;
			dirPos = new Vector3 (tempf, trans.localPosition.y, 0);
			walkPos = dirPos;
			walktype = FORWARD;
			// State is set to NONE first, so the current state is never WALK when
			// ChangeState(WALK) is called.
			state = MonState.NONE;
			ChangeState (MonState.WALK);
			break;
		case BACKWARD:
			
			viewBack = true;
			// Walks 220 units right, stopping at the gate x of the current track.
			tempf = trans.localPosition.x + 220;
			if (tempf > GameManager.Instance.gateXpos [track]) {
				tempf = GameManager.Instance.gateXpos [track];
			}
			dirPos = new Vector3 (tempf, trans.localPosition.y, 0);
			walkPos = dirPos;
			walktype = BACKWARD;
			state = MonState.NONE;
			ChangeState (MonState.WALK);
			break;
		case TRACKMOVE_DOWN:
			viewBack = false;
			// DOWN moves to track 1 from track 0 and to the track below otherwise; UP below moves
			// to track 2 from track 3 and to the track above otherwise. Both aim at the
			// solidierTrackY of the new track.
			if (track == 0) {
				targetTrack = track + 1;
			} else if (track == 3) {
				targetTrack = track - 1;
			} else {
				targetTrack = track - 1;
			}
			tempf = GameManager.Instance.solidierTrackY [targetTrack];
			dirPos = new Vector3 (trans.localPosition.x, tempf, 0);
			walktype = TRACKMOVE_DOWN;
			state = MonState.NONE;
			ChangeState (MonState.WALK);
			break;
		case TRACKMOVE_UP:
			viewBack = false;
			if (track == 0) {
				targetTrack = track + 1;
			} else if (track == 3) {
				targetTrack = track - 1;
			} else {
				targetTrack = track + 1;
			}
			tempf = GameManager.Instance.solidierTrackY [targetTrack];
			dirPos = new Vector3 (trans.localPosition.x, tempf, 0);
			walktype = TRACKMOVE_UP;
			state = MonState.NONE;
			ChangeState (MonState.WALK);
			break;
		}
	}
	
	
	
	
	private int rand2;
	
	
	/// <summary>
	/// Steps through a randomly chosen skill sequence, one code per BREATH visit. For {RUN,
	/// BACKWARD}: the first call queues RUN; after the run the next call queues code 0, a head
	/// attack; the call after that finds the sequence exhausted and starts a walk that is not
	/// FORWARD.
	/// </summary>
	private void SelectAttack ()
	{
		if (nowSkillSet != -1) {
			skillingCount++;
			if (skillingCount > skillSetList [nowSkillSet].Length - 1) {
				
				skillingCount = 0;
				nowSkillSet = -1;
				nextAttack = -1;
				nextAttackComplete = false;
				InitAttack (false, 1);
				return;
			}
			nextAttack = skillSetList [nowSkillSet] [skillingCount];
		}
		
		if (nowSkillSet == -1 && !nextAttackComplete) {
			
			
			rand = Random.Range (0, skillSetList.Count);
			nowSkillSet = rand;
			skillingCount = 0;
			
			
			nextAttack = skillSetList [nowSkillSet] [skillingCount];
			
			
			
			
			// Opens the bash window for the new sequence.
			SetSkillPing (13, MonState.BREATH);
			
			nextAttackComplete = true;
		}
		
		
		
		
		if (nextAttack != -1) {
			ChangeState (MonState.BREATH);
		}
		
	}
	
	
	/// <summary>
	/// Ignored until findOK is set, so attacks only start once a walk leg chain has finished or a
	/// forward walk is under way.
	/// </summary>
	protected override void CheckAttack ()
	{
		if (findOK) {
			tweenPos.enabled = false;
			SelectAttack ();
		}
	}
	
	
	
	/// <summary>
	/// Records hp before the base hit so the damage actually taken (nowHP - hp, for example 1000 to
	/// 940 giving 60) is reported to GameManager.
	/// </summary>
	public override void Hit (typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		nowHP = hp;
		if (state == MonState.HOLD) {
			_damage *= 3;
		}
		
		// During a bash window a countering element closes the window and adds 20 to the gauge:
		// AIR against an EARTH boss, EARTH against WATER, FIRE against AIR, WATER against FIRE.
		if (bashping) {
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
				StopSkillPing ();
				weakHP += 20;
				GameManager.Instance.enemyhpGuage.SetWeakGuage (weakHP, weakMax);
			}
		} else {
			// Outside the window, a hit while no skill is queued has a 10 percent chance to queue
			// the slime summon, which then waits out a 40 second cooldown.
			if (nowSkillSet == -1 && nextAttack == -1) {
				rand = Random.Range(0, 100);
				if (rand < 10 && skillcool_callslime) {
					nextAttack = CALLSLIME;
					nextAttackComplete = true;
					skillcool_callslime = false;
					Invoke("SkillCool_CallSlime", 40);
				}
			}
		}
		
		base.Hit (elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
		GameManager.Instance.EnemyHit (nowHP - hp);
	}
	
	/// <summary>
	/// Reopens the summon after the 40 second cooldown started in Hit.
	/// </summary>
	private void SkillCool_CallSlime () {
		skillcool_callslime = true;
	}
}
