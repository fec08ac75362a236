/*
 * Runs a slime boss as a frame-counted state machine. AnimationLoop advances sprite frames and
 * decides the next state at the end of each cycle, while Update moves the body and picks skills.
 * Every hop splits into two parts: tweenPos slides the root horizontally, and a parabola on
 * moveRootTrans adds the height. JumpInit must run before each launch to set the arc and facing.
 * Hit and the trigger callbacks queue attacks through nextAttack and nextAttackComplete, and
 * Invoke timers restore skill cooldowns. Water hits fill a weak gauge that stuns the boss for five
 * seconds once it is full.
 */
using UnityEngine;
using System.Collections;

public class Boss_IckySlime : BaseMonster
{
	TweenRotation skillRot;

	/// <summary>
	/// Becomes true once the entry drop has reached the ground; until then the SHOW state keeps
	/// falling and the frame is pinned.
	/// </summary>
	bool isAround;
	int targetRow;
	int targetCol;

	/// <summary>
	/// Weak gauge, filled 5 per water hit; reaching weakMax (100, so 20 hits) switches the boss to
	/// HOLD.
	/// </summary>
	float weakHP;
	float weakMax;

	float fmaxheight = 20.0f;
	/// <summary>
	/// Added to both the start and target points in JumpInit before their vertical gap is measured.
	/// </summary>
	Vector3 halfPos = new Vector3 (640, -360, 0);

	/// <summary>
	/// Child collider that pushes units back during the rush; it is enabled only while the rush is
	/// airborne.
	/// </summary>
	GameObject knockObj;
	BoxCollider knockCol;
	KnockBackCollider knockScript;	
	/// <summary>
	/// jumpAni means waiting for launch frame 5; jumpMove means the arc is in flight. Landing sets
	/// them back to true and false.
	/// </summary>
	bool jumpMove;
	bool jumpAni;
	TweenPosition tweenPos;
	/// <summary>
	/// Walk pattern ids, drawn with Random.Range(0, MAXWALK) in SelectWalkType.
	/// </summary>
	const int FORWARD = 0;
	const int BACKWARD = 1;
	const int TRACKMOVE = 2;
	const int MAXWALK = 3;

	Vector3 rollingPos;
	Vector3 rushPos;
	Vector3 rapidPos;
	Vector3 walkPos;
	Vector3 dirPos;
	Vector3 beforeRollingPos;
	Vector3 tempPos;

	Bullet_Bomb bulletBomb;
	/// <summary>
	/// Current walk pattern, or -1 to make SelectWalkType roll a new one.
	/// </summary>
	public int walktype;

	GameObject beforeRapid;
	GameObject tempEnemy;
	bool rollingRestore;
	/// <summary>
	/// Counts the extra hops of the rapid chain; the chain stops after index 3.
	/// </summary>
	int rapidIndex;
	int maxHeightY = 200;

	int deadnum;

	/// <summary>
	/// Set for the second leg of the rolling skill: a slower, spinning jump that drops an "OverDue"
	/// bomb on landing.
	/// </summary>
	bool specialSkill;
	/// <summary>
	/// When true, the next landing ends the current pattern through FinishWalkJump.
	/// </summary>
	bool finishWalkJump;

	int maxAttackCount = 2;
	int maxHitCount = 2;
	/// <summary>
	/// Roll chances out of 100 per attack skill (indexed ROLLING/RAPID) and per hit reaction
	/// (indexed RUSH/RECALL).
	/// </summary>
	int[] perAttack = new int[2];
	int[] perHit = new int[2];

	/// <summary>
	/// Cooldown flags: false while a skill is on cooldown, set back to true by the FinishSkill_*
	/// timers.
	/// </summary>
	bool[] attackCool = new bool[2];
	bool[] hitCool = new bool[2];
	/// <summary>
	/// Marks a multi-step skill in progress so landings and animation cycles know to continue it.
	/// </summary>
	bool[] attackIng = new bool[2];
	bool[] hitIng = new bool[2];

	/// <summary>
	/// Id of the plain melee attack, kept apart from the skill ids 0 to 3.
	/// </summary>
	int normalAttack = 4;

	int[] perWalk = new int[]{ 40, 40, 40 };
	int beforeWalk = -1;

	/// <summary>
	/// One-time setup: sprite data, frame counts, collider references and roll chances. The object
	/// is then deactivated until Init shows it.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();

		airType = "short";
		tribeType = UnitTribe.SLIME;

		perAttack[FORWARD] = 0;
		perAttack[BACKWARD] = 0;

		// RAPID and RECALL are both 1, so this sets the recall chance to 30; the rush chance is
		// 20.
		perHit[RAPID] = 30;
		perHit[RUSH] = 20;

		isHitDead = false;

		for (int i = 0;i < maxAttackCount; i++) {
			attackCool [i] = true;
			hitCool [i] = true;
		}
            
		weakHP = 0.0f;
		weakMax = 100;

		initloopTime = 0.05f;
		initSkillHit = false;
		attackLength = "short";
		monNameStr = "bossickyslime";
		// Swaps the shader on every material of this monster's sprite collection before both
		// sprites use it.
		for(int i=0; i<DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length; i++) {
			DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}

		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];

		knockNextState = MonState.BREATH;
		attackCheckFrame = 7;
		egnore_statebad = true;

		walknum  = 14;
		hitnum = 9;
		attacknum = 14;

		idlenum = 17;
		breathnum = 14;
		deadnum = 16;
		spriteWidth = 193;
		spriteHeight = 228;
		deadHeight = 118;

		GameManager.Instance.bossMonster = this;
		knockObj = trans.Find ("knockbackcollider").gameObject;
		knockCol = knockObj.GetComponent<BoxCollider> ();
		knockScript = knockObj.GetComponent<KnockBackCollider> ();
		knockScript.SetAI (true);
		tweenPos = GetComponent<TweenPosition> ();

		bashPos = new Vector3 (0, 87, 0);

		width = 353;
		height = 295;

		skillRot = thisSprite.GetComponent<NGUI360TweenRotation>();

		deadPos = new Vector3 (-7, 111, 0);

		hpback.gameObject.SetActive (false);
		hpguage.gameObject.SetActive (false);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Starts a fight: shows the boss gauge, enters SHOW with the recall frames, starts the 10 s
	/// straight-walk toggle and the 10 s gate-protection repeat.
	/// </summary>
	public override void Init()
	{
		base.Init();

		IamBoss = true;
		GameManager.Instance.isboss = gameObject;
		nextAttack = -1;
		nextAttackComplete = false;

		state = MonState.SHOW;
		egnore_statebad = true;


		GameManager.Instance.enemyhpGuage.gameObject.SetActive (true);
		GameManager.Instance.enemyhpGuage.Init((int)maxhp, 5,this, null);
		GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
		// The knockback collider hits at half the boss's power and stays off until a rush
		// launches.
		knockScript.power = power * 0.5f;
		knockCol.enabled = false;

		beforespeed = speed;
		attacks = 0;

		loopTime = 0.05f;
		stateStr = "recall";
		num = 8;
		maxnum = idlenum;

		GameManager.Instance.dontTouch = true;

		FinishStraightWalk ();
		Invoke ("GateProtected", 10);
	}

	/// <summary>
	/// Calls itself again after each run, so it fires every 10 seconds until the invoke is
	/// cancelled.
	/// </summary>
	void GateProtected()
	{
		GameManager.Instance.GateProtected ();
		Invoke ("GateProtected", 10);
	}

	/// <summary>
	/// Inverse of the column formula used by SKILL0: x = 640 - 55*col, so column 4 gives x = 420.
	/// Track is row/3, which maps rows 0-2 to track 0.
	/// </summary>
	public override void SetPosition(int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = 640 - 55 * _col;
		pos.y = GameManager.Instance.monTrackY[_row];

		// Lifts the visual root 900 units so the SHOW state can drop the boss in.
		moveRootTrans.localPosition = Vector3.up * 900;
		row = _row;

		targetRow = _row;
		targetCol = _col;
		track = _row / 3;

		trans.localPosition = pos;
		SetSpriteDepth (false, -1);

		// A zero-length tween from pos to pos pins the tween at the spawn point.
		tweenPos.ResetToBeginning ();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0;
		tweenPos.PlayForward ();

		SetTrackScale(pos);
	}

	/// <summary>
	/// Halts horizontal movement and the fallback PlayNextPattern timer; it can also reset facing
	/// to the left, with the knockback collider unrotated to match.
	/// </summary>
	void SetStop(bool isRotationInit, string _funcName="")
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
		tweenPos.enabled = false;
	}

	/// <summary>
	/// Adds the weak-gauge and stun rules, then may queue a reactive skill.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef,  bool _isBansa=true)
	{
		if (state == MonState.HOLD) {
			// While stunned, _tempReduce is lowered by 2 before the base damage handling.
			_tempReduce += -2f;
		} else if (elem == typeElemental.WATER) {
			weakHP += 5.0f;
			GameManager.Instance.enemyhpGuage.SetWeakGuage (weakHP, weakMax);
			if (weakHP >= weakMax) {
				nextState = MonState.HOLD;
			}
		}

		// HP is saved before base.Hit so the amount lost can be reported.
		nowHP = hp;
		base.Hit (elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
		GameManager.Instance.EnemyHit (nowHP - hp);
		// Burn ticks, an already queued attack, or a rush in progress skip the reaction roll.
		if (_attackLength != "burn" && !nextAttackComplete && !hitIng [RUSH]) {
			nextAttack = -1;
			rand = Random.Range (0, 100);
			// One roll picks the reaction. Under 20 it tries the rush; under 40 (when no rush was
			// chosen) it rolls again against perHit[1] = 30 for the recall. For example, roll 30
			// then 12 queues RECALL_ATTACK if its cooldown is ready.
			if (rand < perHit [RUSH] && hitCool [RUSH]) {
				nextAttack = RUSH_ATTACK;
			} 
			if( nextAttack == -1 && rand < perHit[RUSH] + 20) {
				for (int i = 1; i < maxHitCount; i++) {
					rand = Random.Range (0, 100);
					if (rand < perHit [i] && hitCool [i]) {
						// Hit reaction ids are offset by maxAttackCount, so index 1 becomes
						// RECALL_ATTACK (3).
						nextAttack = i + maxAttackCount;
					}
				}
			}
			switch (nextAttack) {
			case RUSH_ATTACK:
				hitCool [RUSH] = false;
				finishWalkJump = false;
				nextAttackComplete = true;
				break;
			case RECALL_ATTACK:
				hitCool [RECALL] = false;
				finishWalkJump = true;
				nextAttackComplete = true;
				break;
			}
		}
	}

	/// <summary>
	/// Cooldown-end callbacks, each scheduled with Invoke when its skill starts.
	/// </summary>
	void FinishSkill_Recall() {
		hitCool [RECALL] = true;
	}
	void FinishSkill_Rush() {
		hitCool [RUSH] = true;
	}

	void FinishSkill_Rolling() {
		attackCool [ROLLING] = true;
	}

	void FinishSkill_Rapid() {
		attackCool [RAPID] = true;
	}
        
	/// <summary>
	/// Advances one frame every loopTime. In the middle of a cycle it fires timed events; at the
	/// end of a cycle it applies nextState.
	/// </summary>
	protected override IEnumerator AnimationLoop() {
		while (true) {
			yield return new WaitForSeconds (loopTime);
			num++;
			// The frame stays at 8 until the entry drop lands.
			if (state == MonState.SHOW && !isAround) {
				num = 8;
			}

			if (state == MonState.DEAD && num > maxnum) {
				num = maxnum;
			}

			// Frame 7 of the attack animation deals the hit. Touching the player sets the count
			// straight to 2, which forces the retreat jump below.
			if (state == MonState.ATTACK && num == attackCheckFrame) {
				if (helloPlayer) {
					attacks = 2;
				} else {
					attacks++;
				}
				Attack (0);
				attackPossible = false;
				SetAttackPossibleInit ();

				nextAttack = -1;
				nextAttackComplete = false;
			}

			if (state == MonState.WALK || state == MonState.JUMP) {
				// Frame 5 is the launch frame: it starts the horizontal tween and, below, holds
				// the animation at 5 until landing sets jumpAni again.
				if (jumpAni && !jumpMove && num == 5) {
					// Second rolling leg: flags the return jump and spins the sprite in a loop
					// while airborne.
					if (specialSkill) {
						rollingRestore = true;
						skillRot.ResetToBeginning ();
						skillRot.from = trans.localEulerAngles;
						skillRot.to = new Vector3 (0, 0, 360);
						skillRot.style = UITweener.Style.Loop;
						skillRot.duration = 0.2f;
						skillRot.PlayForward ();
					}
					if (hitIng [RUSH]) {
						knockCol.enabled = true;
					}
					SetTweenPos (state == MonState.WALK ? false : true);
					jumpAni = false;
					jumpMove = true;
				}
				if (!jumpAni && num > 5) {
					num = 5;
				} 
			}

			// Frame 10 of the recall summons four slimes around the boss's grid cell. Column =
			// (640 - x) / 55, so x = -200 gives 15, and the minions are then placed at lower
			// columns. Rows are clamped to 0..11.
			if (num == 10 && state == MonState.SKILL0) {
				targetCol = (int)((640 - trans.localPosition.x) / 55);
				for(int j=0;j<GameManager.Instance.monTrackY.Length;j++) {
					// The row is found by exact match against the track y values, so it stays at
					// its old value if y is between tracks.
					if(trans.localPosition.y == GameManager.Instance.monTrackY[j]) {
						targetRow = j;
						break;
					}
				}

				if (targetCol >= 15) {
					MonsterManager.Instance.CreateMonster ("monster_slimeickyair", targetRow, targetCol, targetRow - 2 < 0 ? 0 : targetRow - 2, targetCol - 1, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeickyair"]]);
					MonsterManager.Instance.CreateMonster ("monster_slimeickyearth", targetRow, targetCol, targetRow + 2 > 11 ? 11 : targetRow + 2, targetCol - 1, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeickyearth"]]);
					MonsterManager.Instance.CreateMonster ("monster_slimeickywater", targetRow, targetCol, targetRow + 3 > 11 ? 11 : targetRow + 3, targetCol - 2, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeickywater"]]);
					MonsterManager.Instance.CreateMonster ("monster_slimeickyfire", targetRow, targetCol, targetRow - 3 < 0 ? 0 : targetRow - 3, targetCol - 2, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeickyfire"]]);
				} else { 
					MonsterManager.Instance.CreateMonster ("monster_slimeickyair", targetRow, targetCol, targetRow - 2 < 0 ? 0 : targetRow - 2, targetCol + 1, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeickyair"]]);
					MonsterManager.Instance.CreateMonster ("monster_slimeickyearth", targetRow, targetCol, targetRow + 2 > 11 ? 11 : targetRow + 2, targetCol + 1, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeickyearth"]]);
					MonsterManager.Instance.CreateMonster ("monster_slimeickywater", targetRow, targetCol, targetRow + 3 > 11 ? 11 : targetRow + 3, targetCol + 3, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeickywater"]]);
					MonsterManager.Instance.CreateMonster ("monster_slimeickyfire", targetRow, targetCol, targetRow - 3 < 0 ? 0 : targetRow - 3, targetCol + 3, MonsterManager.Instance.levelInfo [DataBase.Instance.monNumber ["monster_slimeickyfire"]]);
				}
				nextAttack = -1;
				nextAttackComplete = false;
			}
			// End of an animation cycle.
			if (num > maxnum) {
				num = 0;
				SetAttackPossibleInit ();
				if (state == MonState.JUMP || state == MonState.SKILL0) {
					nextAttack = -1;
					nextAttackComplete = false;
				}
				// Walking continues with a new pattern roll, or re-arms the hop toward the current
				// target. A rush instead restarts the walk state from NONE.
				if (nextState == MonState.WALK) {
					if (!hitIng [RUSH]) {
						if (walktype == -1) {
							SelectWalkType ();
						} else {
							JumpInit (false);
						}
					} else {
						state = MonState.NONE;
						ChangeState (MonState.WALK, false);
					}
				} else if (nextState == MonState.JUMP) {
					// The rapid chain hops to a new soldier, never the one just hit, for up to
					// three more hops. It then returns to where it started, as it also does when
					// no soldier is found (Vector3.zero).
					if (attackIng [RAPID]) {
						if (rapidIndex < 3) {
							rapidIndex++;
							dirPos = GameManager.Instance.solidierMng.SearchJumpSolidier (trans.localPosition, 1280f, false, true, true, beforeRapid, out tempEnemy);
							dirPos.z = 0;
							beforeRapid = tempEnemy;
							if (dirPos == Vector3.zero) {
								attackIng [RAPID] = false;
								dirPos = rapidPos;
								attacks++;
							}
						} else {
							attacks++;
							attackIng [RAPID] = false;
							dirPos = rapidPos;
						}
					}
					JumpInit (true);
				}
				// After two attack rounds the boss retreats to a random spot. rand 2..5 gives x of
				// 530, 475, 420 or 365, with a random soldier track y, and it drops its target.
				if (attacks == 2) {
					rand = Random.Range (2, 6);
					rand2 = Random.Range (0, 4);
					attacks = 0;
					dirPos = new Vector3 (640 - (rand * 55), GameManager.Instance.solidierTrackY [rand2], 0);
					nextState = MonState.JUMP;
					ClearEnemy ();
					helloPlayer = false;

					nextAttack = -1;
					nextAttackComplete = false;
				}

				ChangeState (nextState, false);
			} 
			thisSprite.SetSprite (stateStr + "_" + num);
		}
	}

	/// <summary>
	/// The Change* methods pick the animation name and frame count, and set the state the next
	/// cycle should switch to.
	/// </summary>
	public override bool ChangeBreath()
	{
		stateStr = "breath";
		maxnum = breathnum;
		// Passing true also resets facing. walktype -1 forces a fresh pattern roll on the next
		// walk.
		SetStop (true);
		walktype = -1;
		nextState = MonState.BREATH;
		return true;
	}

	public override bool ChangeAttack()
	{
		stateStr = "attack";
		maxnum = attacknum;
		SetStop (true);
		nextState = MonState.BREATH;
		return true;
	}

	public override bool ChangeSkill0()
	{
		stateStr = "recall";
		maxnum = idlenum;
		nextState = MonState.BREATH;
		return true;
	}

	/// <summary>
	/// Leaving HIDE allows touch input again and leads into walking.
	/// </summary>
	public override bool ChangeHide()
	{
		stateStr = "breath";
		maxnum = breathnum;
		GameManager.Instance.dontTouch = false;
		nextState = MonState.WALK;
		return true;
	}

	public override bool ChangeJump()
	{
		stateStr = "walk";
		maxnum = walknum;
		jumpMove = false;
		jumpAni = true;
		JumpInit (true);
		// Long jumps use the 2000 (or 1000 for the special skill) speed and a minimum arc height
		// of 300.
		tempEgnoreAirborn = true;
		nextState = MonState.JUMP;
		return true;
	}

	public override bool ChangeDead()
	{
		stateStr = "dead";
		maxnum = deadnum;
		// The death animation runs at half the normal frame rate.
		loopTime = 0.1f;
		SetStop (false);
		bodyCollider.enabled = false;
		return true;
	}

	public override bool ChangeWalk()
	{
		stateStr = "walk";
		maxnum = walknum;
		jumpMove = false;
		jumpAni = true;
		// Short hops use speed 800 and a minimum height of 200. During a rush the frame rate goes
		// to 0.005 s so launch frame 5 comes almost at once.
		JumpInit (false);
		nextState = MonState.WALK;
		if (hitIng [RUSH]) {
			loopTime = 0.005f;
		}
		SetTrack ();
		SetSpriteDepth (false, -1);
		return true;
	}

	/// <summary>
	/// Stun for 5 s: empties the weak gauge, plays the stun effect and schedules FinishHold.
	/// </summary>
	public override bool ChangeHold()
	{
		stateStr = "breath";
		maxnum = breathnum;
		nextState = MonState.HOLD;
		SetStop (false);
		weakHP = 0;
		GameManager.Instance.enemyhpGuage.SetWeakGuage (weakHP, weakMax);
		stunMaxTime = 5f;

		StartCoroutine ("StunEffectLoop");
		Invoke ("FinishHold", 5f);
		return true;
	}

	/// <summary>
	/// Ends the stun, clears any queued attack and returns to breathing.
	/// </summary>
	void FinishHold()
	{
		nextAttack = -1;
		nextAttackComplete = false;
		walktype = -1;
		StopCoroutine ("StunEffectLoop");
		isStuning = false;
		stuneffect.gameObject.SetActive (false);
		ChangeState (MonState.BREATH, false);
	}

	/// <summary>
	/// Sets up the horizontal half of a hop. Duration is distance/speed, but never less than jumpf,
	/// the vertical arc time. For example, 440 units on a long jump is 0.22 s, which is raised to
	/// 0.5 s.
	/// </summary>
	void SetTweenPos(bool _long) {
		// The target is kept between x = -350 and 60 units short of this track's gate.
		if (dirPos.x < -350) {
			dirPos.x = -350;
		} else if (dirPos.x > GameManager.Instance.gateXpos [track] - 60) {
				dirPos.x = GameManager.Instance.gateXpos [track] - 60;
		}
		tempf = Vector3.Distance (trans.localPosition, dirPos);
		if (_long) {
			if (specialSkill) {
				tempf = tempf / 1000;
			} else {
				tempf = tempf / 2000;
			}
		} else {
			tempf = tempf / speed;
		}

		if (tempf <= jumpf) {
			tempf = jumpf;
		}
		pos = trans.localPosition;
		tweenPos.ResetToBeginning ();
		tweenPos.from = pos;
		tweenPos.to = dirPos;
		tweenPos.duration = tempf;
		tweenPos.eventReceiver = gameObject;
		tweenPos.callWhenFinished = "PlayNextPattern";
		tweenPos.PlayForward ();

		// With no distance to cover the tween sends no useful move, so the pattern is marked
		// finished now.
		if (pos == dirPos) {
			walktype = -1;
			finishWalkJump = true;
		}
	}

	/// <summary>
	/// Tween-finished callback and the 5 s fallback timer from SelectWalkType: both mark the
	/// pattern done so the next landing ends it.
	/// </summary>
	void PlayNextPattern() {
		if (state == MonState.DEAD) {
			return;
		}
		walktype = -1;
		finishWalkJump = true;
	}

	/// <summary>
	/// Called after a landing that ends a pattern. A rush turns into a jump back to where it
	/// started. Otherwise, unless a rapid chain is running, a queued skill shows its warning ping
	/// and the boss returns to breathing.
	/// </summary>
	void FinishWalkJump() {
		finishWalkJump = false;
		if (hitIng [RUSH]) {
			nextAttack = -1;
			nextAttackComplete = false;
			hitIng [RUSH] = false;
			knockCol.enabled = false;
			dirPos = rushPos;
			ChangeState (MonState.JUMP, false);
		} else if (!attackIng [RAPID]) {
			if (nextAttack != -1 && nextAttack != normalAttack) {
				SetSkillPing (3, MonState.NONE);
			}
			ChangeState (MonState.BREATH, false);
		}
	}

	Vector3 StartPos;
	Vector3 TargetPos;
	float fv_x, fv_y, jumpf, fg, fheight, fmaxtime, fTime;
	Vector3 tempTargetPos;
	Vector3 tempStartPos;
	float jumpSpeed;

	/// <summary>
	/// Separate index sets for attackCool/attackIng and hitCool/hitIng, so ROLLING and RUSH share
	/// 0, and RAPID and RECALL share 1.
	/// </summary>
	const int ROLLING = 0;
	const int RAPID = 1;
	const int RUSH = 0;
	const int RECALL = 1;
	const int RUSH_ATTACK = 2;
	const int RECALL_ATTACK = 3;

	int attacks;

	float nowHP;
	int rand2;

	bool straightwalk;
	Vector3 finishRushPos;
	int walkCount;

	/// <summary>
	/// Computes a ballistic arc that lands exactly when the flight time jumpf runs out. Height is
	/// 1.5 times the vertical gap, but at least maxHeightY. With t = jumpf/2: g = 2h/t² and v =
	/// sqrt(2gh). Example: jumpf 0.5, h 300 gives t 0.25, g 9600 and v 2400, so y returns to 0 at
	/// 0.5 s.
	/// </summary>
	void JumpInit(bool _long) {
		StartPos = trans.localPosition;
		TargetPos = dirPos;
		if (_long) {
			if (specialSkill) {
				jumpSpeed = 1000;
			} else {
				jumpSpeed = 2000;
			}
			maxHeightY = 300;
		} else {
			jumpSpeed = 800;
			maxHeightY = 200;
		}
		if (TargetPos.x < -350) {
			TargetPos.x = -350;
		} else if (TargetPos.x > GameManager.Instance.gateXpos [track] - 60) {
				TargetPos.x = GameManager.Instance.gateXpos [track] - 60;
		}

		jumpf = Vector3.Distance (StartPos, TargetPos);
		jumpf = jumpf / jumpSpeed;
		// A rush always takes 0.3 s; other hops take at least 0.5 s, and jumpSpeed is recomputed
		// to match.
		if (hitIng [RUSH]) {
			jumpf = 0.3f;
			jumpSpeed = Vector3.Distance (StartPos, TargetPos) / jumpf;
		} else if (jumpf <= 0.5f) {
			jumpf = 0.5f;
			jumpSpeed = Vector3.Distance (StartPos, TargetPos) / jumpf;
		}
		fTime = 0;
		fmaxtime = jumpf / 2;
		tempTargetPos = TargetPos + halfPos;
		tempStartPos = StartPos + halfPos;
		if (tempStartPos.y > tempTargetPos.y) {
			fmaxheight = (tempStartPos.y - tempTargetPos.y) * 1.5f;
		} else {
			fmaxheight = (tempTargetPos.y - tempStartPos.y) * 1.5f;
		}
		if (fmaxheight < maxHeightY) {
			fmaxheight = maxHeightY;
		}
		fheight = fmaxheight;
		fg = 2 * fheight / (fmaxtime * fmaxtime);
		fv_y = Mathf.Sqrt (2 * fg * fheight);

		moveRot.ResetToBeginning ();
		moveRot.from = Vector3.zero;
		// Faces right (180° around Y) when the target is to the right, and the knockback collider
		// is flipped with it.
		if (trans.localPosition.x < dirPos.x) {
			moveRot.to = new Vector3 (0, -180, 0);
			knockScript.SetRotate (true);
		} else {
			moveRot.to = Vector3.zero;
			knockScript.SetRotate (false);
		}
		moveRot.duration = 0;
		moveRot.PlayForward ();
	}

	/// <summary>
	/// These two alternate every 10 s; while straightwalk is true, every new walk pattern is
	/// FORWARD.
	/// </summary>
	void SetStraightWalk() {
		straightwalk = true;
		Invoke ("FinishStraightWalk", 10f);
	}

	void FinishStraightWalk() {
		straightwalk = false;
		Invoke("SetStraightWalk", 10f);
	}

	/// <summary>
	/// Per-frame logic: state decisions while breathing, the entry drop, and the vertical arc for
	/// jump, walk and death.
	/// </summary>
	void Update () {
		BaseUpdate ();

		switch (state) {
		case MonState.BREATH:
			// A full weak gauge beats everything else. With nothing queued, touching the player
			// means a melee attack, no target means walking, and a target means a skill roll.
			if (weakHP >= weakMax) {
				ChangeState (MonState.HOLD, false);
			} else if(nextAttack == -1) {
				if (attackPossible) {
					if (helloPlayer) {
						ChangeState (MonState.ATTACK, false);
					}else if (enemy == null) {
						nextState = MonState.WALK;
					} else {
						SelectAttack ();
					}
				} else {
					if (enemy == null) {
						nextState = MonState.WALK;
					}
				}
			} else {
				// Queued skills start only once bashping is false; each one begins with
				// BashScaleUp.
				if (nextAttack == ROLLING) {
					if (!bashping) {
						Invoke ("FinishSkill_Rolling", 4f);
				        BashScaleUp();
						attackIng [0] = true;
						specialSkill = false;
						// Rolling leg one: a long jump 220 units toward the gate, capped at the
						// gate x. The landing then sends it to the target's stored x.
						targetCol = (int)trans.localPosition.x + 220;
						if (targetCol >= GameManager.Instance.gateXpos [track]) {
							targetCol = (int)GameManager.Instance.gateXpos [track];
						}
						dirPos = new Vector3 (targetCol, trans.localPosition.y, 0);
						ChangeState (MonState.JUMP, false);
						attackPossible = false;
		                SetAttackPossibleInit();
					}
				} else if (nextAttack == RAPID) {
					if (!bashping) {
						// The first rapid hop saves the return point and starts the 8 s cooldown.
						// If no soldier is found the skill ends at once.
						if (rapidIndex == 0) {
							BashScaleUp();
							beforeRapid = null;
							rapidPos = trans.localPosition;
							Invoke ("FinishSkill_Rapid", 8f);
						}
						dirPos = GameManager.Instance.solidierMng.SearchJumpSolidier (trans.localPosition, 1280f, false, true, true, beforeRapid, out tempEnemy);
						dirPos.z = 0;
						if (dirPos == Vector3.zero) {
							attackIng [1] = false;
							FinishWalkJump ();
						} else {
							attackIng [1] = true;
							beforeRapid = tempEnemy;
							ChangeState (MonState.JUMP, false);
						}
						attackPossible = false;
						SetAttackPossibleInit();
					}
				} else if (nextAttack == RUSH_ATTACK) {
					if (!bashping) {
						BashScaleUp();
						hitIng [RUSH] = true;

						// Rush: a 4 s speed buff and a fast hop 275 units forward (clamped at
						// -350). FinishWalkJump later brings it back to rushPos.
						AddBuff (UnitBuffType.MOVESPEED_PER, 1, 4f, false);
						rushPos = trans.localPosition;
						targetCol = (int)(trans.localPosition.x - 275f);
						if (targetCol < -350) {
							targetCol = -350;
						}
						dirPos = new Vector3 (targetCol, trans.localPosition.y, 0);
						ChangeState (MonState.WALK, false);
						nextAttack = -1;
						nextAttackComplete = false;
		                Invoke("FinishSkill_Rush", 4f);
					}
				} else if (nextAttack == RECALL_ATTACK) {
					if (!bashping) {
						BashScaleUp();
						ChangeState (MonState.SKILL0, false);
						Invoke ("FinishSkill_Recall", 40f);
					}
				} else if (nextAttack == normalAttack && attackPossible) {
					ChangeState (MonState.ATTACK, false);
					attackPossible = false;
					SetAttackPossibleInit ();
				}
			}
			break;
		// Entry drop: lowers the visual root at 2000 units/s scaled by game speed, so the 900-unit
		// lift takes about 0.45 s at normal speed.
		case MonState.SHOW:
			if (!isAround) {
				tempPos = moveRootTrans.localPosition;
				tempPos.y -= 2000 * Time.deltaTime * GameManager.Instance.gameTimeScale;
				if (tempPos.y <= 0) {
					tempPos.y = 0;
					isAround = true;

					GameManager.Instance.dontTouch = false;
					SelectWalkType();
				}
				moveRootTrans.localPosition = tempPos;
			}
			break;
		case MonState.JUMP:
			// Landing is only checked after the apex. At launch y is also 0, so checking y alone
			// would end the jump at once.
			if (fTime > fmaxtime) {
				if (moveRootTrans.localPosition.y <= 0) {
					if (jumpMove) {

						SetTrack ();
						SetSpriteDepth (false, -1);
						skillRot.style = UITweener.Style.Once;
						skillRot.PlayForward ();
						// A rapid hop landing drops a stun bomb at the landing spot.
						if (attackIng [1]) {
							bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
							if (bulletNum != -1) {
								bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
								bulletBomb.Init (elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas ("gameobject"), "alpha", 2, 0, true, false, false);
								bulletBomb.SetTargetInfo (bulletNum, "Monster", "NotMonsterFoot", true, power, "Stun", 0, 3);
								bulletBomb.SetOpenCollider ();
								bulletBomb.SetCollider (new Vector3 (0, 0, 0), new Vector3 (170, 80, 1));
							}
						}
						if (specialSkill) {
							specialSkill = false;
							bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
							if (bulletNum != -1) {
								bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
								bulletBomb.Init (elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas ("gameobject"), "alpha", 2, 0, true, false, false);
								bulletBomb.SetTargetInfo (bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower (2), "OverDue", 0, 0);
								bulletBomb.SetOpenCollider ();
								bulletBomb.SetCollider (new Vector3 (0, 0, 0), new Vector3 (170, 80, 1));
							}
						}
						moveRootTrans.localPosition = Vector3.zero;
						GameManager.Instance.Shake_Game.SetOption (10, 1500);
						GameManager.Instance.Shake_Game.StartLTopRBottomShake (0.5f);

						// The rolling chain: the first landing jumps to the target's x as the
						// special leg. After the special landing it jumps back to
						// beforeRollingPos. A plain landing ends the pattern.
						if (attackIng [ROLLING]) {
							dirPos = new Vector3 (rollingPos.x, trans.localPosition.y, 0);
							attackIng [ROLLING] = false;
							specialSkill = true;
							JumpInit (true);
						} else if (rollingRestore) {
							dirPos = beforeRollingPos;
							rollingRestore = false;
							JumpInit (true);
						} else if (!attackIng [1]) {
							FinishWalkJump ();
						}
					}
					// Reset for the next launch. The break skips the arc update while the boss is
					// on the ground.
					jumpMove = false;
					jumpAni = true;
					break;
				}
			}
			if (jumpMove) {
				isSkillHit = false;
				fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
				pos = moveRootTrans.localPosition;
				// Height follows y = v·t − g·t²/2 and is clamped at ground level.
				pos.y = fv_y * fTime - 0.5f * fg * fTime * fTime;
				if (pos.y < 0) {
					pos.y = 0;
				}
				moveRootTrans.localPosition = pos;
				SetTrackScale (trans.localPosition);
				SetSpriteDepth (true, -1);
			}
			break;
		case MonState.WALK:
			if (weakHP >= weakMax) {
				ChangeState (MonState.HOLD, false);
			} else {
				// Touching the player ends the walk at the next landing and leads into breathing.
				if (helloPlayer) {
					finishWalkJump = true;
					nextState = MonState.BREATH;
				}

				if (hitIng [RUSH]) {
					knockScript.track = track;
				}
				if (fTime > fmaxtime) {
					if (moveRootTrans.localPosition.y <= 0) {
						if (jumpMove) {
							moveRootTrans.localPosition = Vector3.zero;
							SetTrack ();

							SetSpriteDepth (false, -1);
							GameManager.Instance.Shake_Game.SetOption (10, 1000);
							GameManager.Instance.Shake_Game.StartLTopRBottomShake (0.7f);
						}
						jumpMove = false;
						jumpAni = true;
						if (finishWalkJump) {
							if (hitIng [RUSH]) {
								FinishWalkJump ();
								finishWalkJump = false;
							} else if (!attackIng [1]) {
								FinishWalkJump ();
								finishWalkJump = false;
							}
						} else {
							tweenPos.enabled = false;
							if (nextAttack != -1) {
								ChangeState (MonState.BREATH, false);
								break;
							}
						}
					}
				}
				if (jumpMove) {
					fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
					pos = moveRootTrans.localPosition;
					pos.y = fv_y * fTime - 0.5f * fg * fTime * fTime;
					if (pos.y < 0) {
						pos.y = 0;
					}
					moveRootTrans.localPosition = pos;
					SetSpriteDepth (true, -1);
					SetTrackScale (trans.localPosition);
				}
			}
			break;
		// A jump in progress at death still falls to the ground; it then stops the tween and
		// shakes once.
		case MonState.DEAD:
			if (fTime > fmaxtime) {
				if (moveRootTrans.localPosition.y <= 0) {
					if (jumpMove) {
						SetTrack ();
						moveRootTrans.localPosition = Vector3.zero;
						GameManager.Instance.Shake_Game.SetOption (10, 1500);
						GameManager.Instance.Shake_Game.StartLTopRBottomShake (0.5f);
						tweenPos.enabled = false;
					}
					jumpMove = false;
					jumpAni = true;
					break;
				}
			}
			if (jumpMove) {
				isSkillHit = false;
				fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
				pos = moveRootTrans.localPosition;
				pos.y = fv_y * fTime - 0.5f * fg * fTime * fTime;
				if (pos.y < 0) {
					pos.y = 0;
				}
				moveRootTrans.localPosition = pos;
				SetTrackScale (trans.localPosition);
				SetSpriteDepth (true, -1);
			}
			break;
		}
		// Lower positions (smaller y) draw in front.
		thisSprite.SortingOrder = 360 - (int)trans.localPosition.y;
	}

	/// <summary>
	/// Repeats the current pattern toward the stored walkPos if one is set. Otherwise it rolls a
	/// new one, and no pattern may repeat more than three times in a row. Example: picks A, A, A
	/// leave walkCount at 2, so the next call rerolls until it gets a pattern other than A.
	/// </summary>
	void SelectWalkType() {
		if (walktype != -1) {
			switch (walktype) {
			case FORWARD:
				dirPos = walkPos;
				state = MonState.NONE;
				ChangeState (MonState.WALK, false);
				return;
			case BACKWARD:
				dirPos = walkPos;
				state = MonState.NONE;
				ChangeState (MonState.WALK, false);
				return;
			case TRACKMOVE:
				dirPos = walkPos;
				state = MonState.NONE;
				ChangeState (MonState.WALK, false);
				return;
			}
		}
		while (true) {
			walktype = -1;

			walktype = Random.Range (0, MAXWALK);
			if (walktype != -1) {
				if (walkCount < 2) {
					if (walktype == beforeWalk) {
						walkCount++;
					} else {
						walkCount = 0;
						beforeWalk = walktype;
					}
					break;
				} else {
					if (walktype != beforeWalk) {
						walkCount = 0;
						beforeWalk = walktype;
						break;
					}
				}
			}
		}
		if (straightwalk) {
			walktype = FORWARD;
		}

		switch (walktype) {
		case FORWARD:
			// FORWARD moves two columns (110 units) left, no further than -350. BACKWARD moves one
			// column right, no further than the gate.
			tempf = trans.localPosition.x - 110;
			if (tempf < -350) {
				tempf = -350;
			}
			dirPos = new Vector3 (tempf, trans.localPosition.y, 0);
			walkPos = dirPos;
			walktype = FORWARD;
			state = MonState.NONE;
			ChangeState (MonState.WALK, false);
			break;
		case BACKWARD:
			tempf = trans.localPosition.x + 55;
			if (tempf > GameManager.Instance.gateXpos [track]) {
				tempf = GameManager.Instance.gateXpos [track];
			}
			dirPos = new Vector3 (tempf, trans.localPosition.y, 0);
			walkPos = dirPos;
			walktype = BACKWARD;
			state = MonState.NONE;
			ChangeState (MonState.WALK, false);
			break;
		case TRACKMOVE:
			// TRACKMOVE jumps to a neighbouring track among 0..3, picking randomly when both
			// neighbours exist.
			if (track == 0) {
				targetTrack = track + 1;
			} else if (track == 3) {
				targetTrack = track - 1;
			} else {
				rand = Random.Range (0, 2);
				if (rand == 0) {
					targetTrack = track - 1;
				} else {
					targetTrack = track + 1;
				}
			}
			tempf = GameManager.Instance.solidierTrackY [targetTrack];
			dirPos = new Vector3 (trans.localPosition.x, tempf, 0);
			walktype = TRACKMOVE;
			state = MonState.NONE;
			ChangeState (MonState.JUMP, false);
			break;
		}
		// Fallback: ends the pattern after 5 s even if the tween callback never arrives.
		CancelInvoke ("PlayNextPattern");
		Invoke ("PlayNextPattern", 5.0f);
	}

	/// <summary>
	/// Locks in one choice per engagement. While both perAttack entries stay 0, the roll always
	/// ends on normalAttack. Choosing rolling stores the target's and the boss's own positions for
	/// its two legs.
	/// </summary>
	void SelectAttack() {
		if (attackPossible && !nextAttackComplete) {
			nextAttack = normalAttack;
			rand = Random.Range (0, 100);
			if (rand < perAttack [ROLLING] && attackCool [ROLLING]) {
				nextAttack = ROLLING;
			}
			if (nextAttack == normalAttack) {
				if (rand < perAttack [0] + 20) {
					for (int i = 1; i < maxAttackCount; i++) {
						rand = Random.Range (0, 100);
						if (rand < perAttack [i] && attackCool [i]) {
							nextAttack = i;
							break;
						} else {
							nextAttack = normalAttack;
						}
					}
				} else {
					nextAttack = normalAttack;
				}
			}
			switch (nextAttack) {
			case ROLLING:
				attackCool [ROLLING] = false;
				rollingPos = enemyTrans.localPosition;
				beforeRollingPos = trans.localPosition;
				break;
			case RAPID:
				beforeRapid = null;
				rapidIndex = 0;
				attackCool [1] = false;
				break;
			}
			finishWalkJump = true;
			nextAttackComplete = true;
		}
		helloPlayer = false;
	}

	/// <summary>
	/// Only takes a target while walking or breathing and not rushing. The target must be on the
	/// same track, left of that track's X_RIGHT, and to the boss's left; anything else is dropped
	/// at once.
	/// </summary>
	protected override void OnTriggerStay(Collider col) {
		if (state == MonState.DEAD) {
			return;
		}
		base.OnTriggerStay (col);
		if (enemy == null) {
			if (state == MonState.WALK || state == MonState.BREATH) {
				if (!hitIng [RUSH]) {
					SetEnemyAll (col.gameObject.transform.parent.gameObject);
					helloPlayer = false;
					bool keepEnemy = false;
					if (enemyScript.track == track) {
						if (enemyTrans.localPosition.x < GameManager.Instance.X_RIGHT [track]) {
							if (enemyTrans.localPosition.x < trans.localPosition.x) {
								if (attackPossible) {
									SelectAttack ();
								} else {
									nextState = MonState.BREATH;
								}
								keepEnemy = true;
							}
						}
					}
					if (!keepEnemy) {
						ClearEnemy ();
					}
				}
			}	
		}

		// Touching the player cancels both straight-walk timers and restarts the non-straight 10 s
		// phase.
		if (col.CompareTag("Player")) {
			helloPlayer = true;
			CancelInvoke ("FinishStraightWalk");
			CancelInvoke ("SetStraightWalk");
			FinishStraightWalk ();
		}
	}

	protected override void OnTriggerExit(Collider col) {
		if (state == MonState.DEAD) {
			return;
		}
		base.OnTriggerExit (col);
		if (enemy != null) {
			// Matches the parent object, the same object SetEnemyAll received in OnTriggerStay.
			if (col.gameObject.transform.parent.gameObject == enemy) {
				ClearEnemy ();
			}
		}
		if (col.CompareTag("Player")) {
			helloPlayer = false;
		}
	}
}
