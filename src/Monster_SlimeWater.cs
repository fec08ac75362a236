/*
 * Drives a slime monster as a frame-based state machine. A coroutine steps sprite frames every
 * loopTime and switches state when an animation ends, while Update moves the body in WALK and JUMP
 * and chooses attacks in BREATH. The Change overrides set the animation name, frame count and
 * follow-up state for each state. They refuse new hits, attacks and crowd effects while a control
 * state is running. SetPositionNow precomputes a parabolic jump from one grid cell to another and
 * starts JUMP; the JUMP branch of Update then follows the arc until it lands and the slime walks
 * on.
 */
using System.Collections;
using UnityEngine;

public class Monster_SlimeWater : BaseMonster
{
	private float hitMove;

	private Vector3 StartPos;

	private Vector3 TargetPos;

	/// <summary>
	/// Jump arc values filled by SetPositionNow and read by the JUMP branch of Update: horizontal
	/// speed, initial vertical speed and gravity, in local units per second.
	/// </summary>
	private float fv_x;

	private float fv_y;

	private float fg;

	private float fendtime;

	private float fmaxheight = 20f;

	private float fheight;

	private float fendheight;

	private float fmaxtime;

	/// <summary>
	/// Seconds elapsed in the current jump, scaled by gameTimeScale and reset to 0 before each
	/// jump.
	/// </summary>
	private float fTime;

	private Vector3 tempTargetPos;

	private Vector3 tempStartPos;

	/// <summary>
	/// Coefficients of the quadratic that SetPositionNow solves for the landing time.
	/// </summary>
	private float fa;

	private float fb;

	private float fc;

	/// <summary>
	/// Offset added to both ends of the jump; it cancels out in every difference taken from them.
	/// </summary>
	private Vector3 halfPos = new Vector3(640f, -360f, 0f);

	public override void OnceInit()
	{
		base.OnceInit();
		callCheckEnemy = true;
		searchXvalue = 90f;
		airType = "short";
		tribeType = UnitTribe.SLIME;
		attackLength = "short";
		monNameStr = "slimewater";
		// Sets the blend-vertex-color shader on every material of the shared collection, so the
		// change reaches every sprite that uses that collection.
		for (int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		knockNextState = MonState.WALK;
		attackCheckFrame = 8;
		walknum = 14;
		hitnum = 9;
		attacknum = 13;
		breathnum = 14;
		spriteWidth = 78;
		spriteHeight = 90;
		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		width = 160;
		height = 145;
		deadPos = new Vector3(3f, 33f, 0f);
		base.gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();
		initloopTime = 0.05f;
		initSkillHit = true;
		thisSprite.gameObject.SetActive(true);
		thisSprite.color = Color.white;
		bodyCollider.enabled = true;
		AudioManager.Instance.Play(48);
	}

	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			// Each pass advances one frame after loopTime seconds, and shows the frame named
			// stateStr_num.
			yield return new WaitForSeconds(loopTime);
			num++;
			// Control states hold frame 5 instead of playing through. While airborne, phase 0
			// holds frame 5 and phase 1 holds the last hit frame.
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
			// WAKE holds frame 5 until moveRootTrans is back at its local origin.
			if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero)
			{
				num = 5;
			}
			// Fires once per attack cycle on frame 8, then clears the chosen attack so the next
			// BREATH decides again.
			if (state == MonState.ATTACK && num == attackCheckFrame)
			{
				AudioManager.Instance.Play(49);
				Attack();
				attackPossible = false;
				SetAttackPossibleInit();
				nextAttack = -1;
				nextAttackComplete = false;
			}
			// Frames run from 0 to maxnum, so walk plays 15 frames before wrapping. A finished HIT
			// goes to WALK when no enemy is in range and to BREATH otherwise.
			if (num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				if (state == MonState.HIT)
				{
					if (enemy == null)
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
			thisSprite.SetSprite(stateStr + "_" + num);
		}
	}

	/// <summary>
	/// The slime sets no idle frame count, and both idle requests return false.
	/// </summary>
	public override bool ChangeIdle0()
	{
		return false;
	}

	public override bool ChangeIdle1()
	{
		return false;
	}

	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;
		nextAttack = -1;
		nextAttackComplete = false;
		SetTrack();
		SetSpriteDepth(false);
		return true;
	}

	public override bool ChangeKnockBack()
	{
		// A new knockback is refused while any of the six control states is running; the other
		// Change methods repeat this guard, so these effects do not stack.
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		base.ChangeKnockBack();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}

	/// <summary>
	/// A jump reuses the walk frames. nextState JUMP keeps the state when the animation wraps, and
	/// Update ends it on landing.
	/// </summary>
	public override bool ChangeJump()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		isSkillHit = false;
		tempEgnoreAirborn = true;
		nextState = MonState.JUMP;
		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(50);
	}

	public override bool ChangeHit()
	{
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

	/// <summary>
	/// Hides the sprite, disables the body collider, and adds the kill to both hunt tallies.
	/// </summary>
	public override bool ChangeDead()
	{
		ChangeStateInit();
		base.ChangeDead();
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		GameManager.Instance.AddSupportHunt("slimewater");
		GameManager.Instance.AddMainHunt("slime");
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
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
		// Starts the AirboneMove coroutine by name. After the hit frames, the slime returns to
		// WALK.
		StartCoroutine("AirboneMove");
		return true;
	}

	public override bool ChangeStun()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}

	public override bool ChangeIcicle()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}

	public override bool ChangeWaterBall()
	{
		if (state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		return true;
	}

	/// <summary>
	/// Only a repeated WAKE is refused, so WAKE can take over from any control state.
	/// </summary>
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

	private void Update()
	{
		BaseUpdate();
		switch (state)
		{
		case MonState.BREATH:
			// With an attack ready, a player contact or an enemy triggers ATTACK. With neither,
			// WALK is only queued, so the breath animation finishes first. With no attack ready
			// and nothing to fight, the slime walks at once.
			if (attackPossible)
			{
				if (helloPlayer)
				{
					ChangeState(MonState.ATTACK);
				}
				else if (enemy == null)
				{
					nextState = MonState.WALK;
				}
				else
				{
					ChangeState(MonState.ATTACK);
				}
			}
			else if (enemy == null && !helloPlayer)
			{
				ChangeState(MonState.WALK);
			}
			break;
		case MonState.WALK:
			if ((bool)enemy || helloPlayer)
			{
				ChangeState(MonState.BREATH);
				break;
			}
			pos = trans.localPosition;
			// Moves left at speed units per second, scaled by gameTimeScale. Outside the infinity
			// stage, x stops at -350.
			pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			if (DataBase.Instance.selectstage != "infinity" && pos.x < -350f)
			{
				pos.x = -350f;
			}
			trans.localPosition = pos;
			break;
		case MonState.JUMP:
			// The apex comes at fmaxtime. When the target row is higher, the clamp below already
			// holds y at the target before the apex, so the time check keeps the landing test from
			// passing early.
			if (fTime > fmaxtime && trans.localPosition.y <= TargetPos.y)
			{
				pos = trans.localPosition;
				SetTrack();
				SetSpriteDepth(false);
				// Clears the flag that SetPositionNow set for the length of the jump.
				egnore_statebad = false;
				ChangeState(MonState.WALK);
			}
			else
			{
				isSkillHit = false;
				fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
				// Projectile motion: x changes linearly and y = start + vy·t − g·t²/2, never below
				// the landing row.
				pos.x = StartPos.x + fv_x * fTime;
				pos.y = StartPos.y + fv_y * fTime - 0.5f * fg * fTime * fTime;
				if (pos.y < TargetPos.y)
				{
					pos.y = TargetPos.y;
				}
				trans.localPosition = pos;
				SetSpriteDepth(true);
			}
			break;
		}
	}

	/// <summary>
	/// Places the slime at a cell, with x = 640 − 55·col and y from the row's track, and launches a
	/// jump to the target cell.
	/// </summary>
	public override void SetPositionNow(int _row, int _col, int _targetrow, int _targetcol)
	{
		pos = Vector3.zero;
		pos.x = 640 - _col * 55;
		pos.y = GameManager.Instance.monTrackY[_row];
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth(false);
		egnore_statebad = true;
		SetTrackScale(pos);
		TargetPos = new Vector3(640 - _targetcol * 55, GameManager.Instance.monTrackY[_targetrow]);
		StartPos = trans.localPosition;
		tempTargetPos = TargetPos + halfPos;
		tempStartPos = StartPos + halfPos;
		fmaxtime = 0.3f;
		fTime = 0f;
		// The apex sits 200 units above the higher end. Gravity and vertical speed are chosen so
		// the apex is reached in 0.3 s, since vy = g·t and h = g·t²/2.
		fmaxheight = ((!(tempStartPos.y > tempTargetPos.y)) ? (tempTargetPos.y + 200f) : (tempStartPos.y + 200f));
		fendheight = tempTargetPos.y - tempStartPos.y;
		fheight = fmaxheight - tempStartPos.y;
		fg = 2f * fheight / (fmaxtime * fmaxtime);
		fv_y = Mathf.Sqrt(2f * fg * fheight);
		fa = fg;
		fb = -2f * fv_y;
		fc = 2f * fendheight;
		// Landing time is the later root of g·t² − 2·vy·t + 2·dy = 0. The discriminant is
		// 8·g·(higher end + 200 − target), at least 1600·g, so the root always exists. Example:
		// same row, col 0 to col 4: g ≈ 4444, vy ≈ 1333, landing at 0.6 s, and fv_x = −220 / 0.6 ≈
		// −366.7.
		fendtime = (0f - fb + Mathf.Sqrt(fb * fb - 4f * fa * fc)) / (2f * fa);
		fv_x = (0f - (tempStartPos.x - tempTargetPos.x)) / fendtime;
		ChangeState(MonState.JUMP);
	}

	/// <summary>
	/// Places the slime at the cell given by GetSetPos, without jumping.
	/// </summary>
	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth(false);
		SetTrackScale(pos);
	}

	protected override void CheckAttack()
	{
		// Records the plain attack as chosen, then attacks if ready or waits in BREATH.
		nextAttack = 0;
		if (attackPossible)
		{
			ChangeState(MonState.ATTACK);
		}
		else
		{
			ChangeState(MonState.BREATH);
		}
	}
}
