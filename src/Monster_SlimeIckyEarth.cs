/*
 * Drives a slime monster that walks left along its track, rushes once at a nearby soldier, then
 * trades melee or bash attacks. The Change methods only set the sprite prefix (stateStr), the last
 * frame (maxnum) and the follow-up state (nextState). AnimationLoop steps the frames and calls
 * ChangeState(nextState) when a cycle wraps. Update moves the body each frame by state and makes
 * the attack choices. SetPositionNow works out a ballistic jump that Update's JUMP case then
 * plays. knockCol is enabled only during RUN, and RushCheck is the collider's callback that ends a
 * rush.
 */
using UnityEngine;
using System.Collections;

public class Monster_SlimeIckyEarth : BaseMonster {
	float hitMove;

	GameObject knockObj;
	BoxCollider knockCol;
	KnockBackCollider knockScript;

	/// <summary>
	/// Set true by Init and cleared when a rush starts, so each Init allows at most one rush.
	/// </summary>
	bool isRush;
	/// <summary>
	/// Distance covered in the current RUN, reset by ChangeRun and compared against 330 in Update.
	/// </summary>
	float runmove;

	#region JUMP --------------------------------------------------

	/// <summary>
	/// Overwritten by SetPositionNow before every jump.
	/// </summary>
	float fmaxheight = 20f;

	/// <summary>
	/// Added to both jump endpoints before heights are computed; the offset cancels in every
	/// difference taken from them.
	/// </summary>
	Vector3 halfPos = new Vector3(640f, -360f, 0f);
	Vector3 StartPos;
	Vector3 TargetPos;
	float fv_x;
	float fv_y;
	float fg;
	float fendtime;
	float fheight;
	float fendheight;
	float fmaxtime;
	float fTime;
	Vector3 tempTargetPos;
	Vector3 tempStartPos;

	/// <summary>
	/// Coefficients of the quadratic whose positive root is the landing time.
	/// </summary>
	float fa;
	float fb;
	float fc;

	#endregion

	public Monster_SlimeIckyEarth()
	{

	}

	public override void OnceInit()
	{
		base.OnceInit();

		callCheckEnemy = true;

		airType = "short";
		tribeType = UnitTribe.SLIME;
		attackLength="short";
		
		monNameStr = "slimeickyearth";
		
		//collection밑에 있는 재질 재지정.

		for(int i=0; i<DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length; i++)
		{
			// Re-points each material's shader before the collection is given to both sprites
			// below.
			DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}

		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];


		knockNextState = MonState.WALK;


		attackCheckFrame = 10;

		//몬스터 별로
		walknum = 13;
		hitnum = 9;
		attacknum = 15;
		breathnum = 14;
		
		spriteWidth = 99;
		spriteHeight = 100;
		
		knockObj = trans.Find("knockbackcollider").gameObject;
		knockCol = knockObj.GetComponent<BoxCollider>();
		knockScript = knockObj.GetComponent<KnockBackCollider>();
		
		knockScript.SetAI(true);
		// RushCheck becomes the collider's callback, which is how a rush ends on contact.
		knockScript.SetCallBack(RushCheck);

		//---------------------------------------------
		
		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		
		width = 103+40;
		height = 100+27;

		deadPos = new Vector3(6, 47, 0);


		gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();	

		//재정의
		initloopTime = 0.05f;
		initSkillHit = true;

		thisSprite.transform.gameObject.SetActive(true);
		thisSprite.color = Color.white;

		nextAttack = -1;

		isRush = true;
		
		// Knockback power is 1.5 times body power, e.g. power 20 gives 30.
		knockScript.power = power + (power*0.5f);

		// The knockback collider stays off outside RUN, so only a rush can knock anything back.
		knockCol.enabled = false;
		bodyCollider.enabled = true;
		
		AudioManager.Instance.Play(48, false, "voice", 3, -1, false);
	}

	protected override IEnumerator AnimationLoop() 
	{
		while(true) 
		{
			// Frames advance once per loopTime; ChangeRun shortens it to 0.02 so the rush animates
			// faster.
			yield return new WaitForSeconds(loopTime);
			num = num + 1;

			if(state == MonState.AIRBORNE)
			{
				// Airborne holds frame 5 while airboneState is 0, then holds the last hit frame
				// once it becomes 1.
				if(num >= 5 && airboneState == 0)
				{
					num = 5;
				}

				if(num >= hitnum && airboneState == 1)
				{
					num = hitnum;
				}
			}

			if(state == MonState.KNOCKBACK)
			{
				// These four states freeze on frame 5 and never pass maxnum (hitnum 9), so they
				// never wrap here and must be left by other code.
				if(num > 5)
					num = 5;
			}

			if(state == MonState.STUN)
			{
				if(num > 5)
					num = 5;
			}

			if(state == MonState.ICICLE)
			{
				if(num > 5)
					num = 5;
			}

			if(state == MonState.WATERBALL)
			{
				if(num > 5)
					num = 5;
			}

			if(state == MonState.WAKE)
			{
				// Wake holds frame 5 until the moveRoot offset has returned to zero.
				if(num > 5 && moveRootTrans.localPosition!=Vector3.zero)
				{
					num = 5;
				}
			}

			// Exact equality fires the hit once per cycle, on frame 10 of 15; a bash deals the
			// bash skill value and a plain attack passes 0.
			if(state == MonState.ATTACK && num== attackCheckFrame)
			{
				AudioManager.Instance.Play(49, false, "voice", 3, -1, false);

				Attack(bash ? DataBase.Instance.monSkillData["bash"] : 0);

				bash = false;

				attackPossible = false;
				SetAttackPossibleInit();

				nextAttack = -1;
				nextAttackComplete = false;
			}


			// E.g. walk with maxnum 13 shows frames 0 to 13 and then wraps.
			if(num > maxnum)
			{
				num = 0;

				SetAttackPossibleInit();
				
				// HIT ignores nextState and picks WALK or BREATH by whether an enemy is present.
				if(state == MonState.HIT)
				{
					if(enemy==null)
					{
						ChangeState(MonState.WALK);
					}else
					{
						ChangeState(MonState.BREATH);
					}
				}else
				{
					ChangeState(nextState);
				}
			}

			// Sprite names are the prefix plus frame, e.g. "walk_7".
			thisSprite.SetSprite(stateStr+"_"+num);
		}
	}


	//---------------------------------------------------------------

	public override bool ChangeIdle0()
	{
		// Both idle overrides do nothing and return false.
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
		
		knockCol.enabled = false;
		
		// Pointing nextState at WALK makes the walk cycle repeat.
		nextState = MonState.WALK;

		nextAttack = -1;
		nextAttackComplete = false;

		SetTrack();
		
		SetSpriteDepth(false, -1);
		return true;
	}

	void RushCheck()
	{
		knockCol.enabled = false;

		// Undoes the boost ChangeRun added, so it pairs with a preceding ChangeRun.
		speed -= beforespeed;

		nextAttack = -1;
		nextAttackComplete = false;
		
		attackPossible = false;
		SetAttackPossibleInit();
		
		ChangeState(MonState.BREATH);
	}

	public override bool ChangeRun()
	{
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		
		nextState = MonState.RUN;

		nextAttack = -1;
		nextAttackComplete = false;

		knockCol.enabled = true;
		
		SetTrack();
		
		// Set after SetTrack so the collider hits on the monster's current track.
		knockScript.track = track;

		runmove = 0;

		speed += beforespeed;
		loopTime = 0.02f;

		return true;
	}

	public override bool ChangeKnockBack()
	{
		// Refuses while already airborne, waking or disabled, so these effects do not stack or
		// restart.
		if(state==MonState.AIRBORNE || state==MonState.WAKE || state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)
		{
			return false;
		}
		
		ChangeStateInit();
		
		base.ChangeKnockBack();

		knockCol.enabled = false;
		
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeJump()
	{
		ChangeStateInit();

		// The jump reuses walk frames; movement comes from Update's JUMP case.
		stateStr = "walk";
		maxnum = walknum;
		
		knockCol.enabled = false;

		isSkillHit = false;
		tempEgnoreAirborn = true;

		nextState = MonState.JUMP;

		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(50, false, "voice", 3, -1, false);
	}

	public override bool ChangeHit()
	{
		if(state==MonState.AIRBORNE || state==MonState.WAKE || state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)
		{
			return false;
		}
		
		ChangeStateInit();
		
		knockCol.enabled = false;

		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.BREATH;
		
		return true;
	}

	public override bool ChangeDead()
	{
		ChangeStateInit();
		
		base.ChangeDead();
		
		thisSprite.transform.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		knockCol.enabled = false;

		GameManager.Instance.AddSupportHunt("slimeearth", 1);
		GameManager.Instance.AddMainHunt("slime", 1);
		
		return true;
	}

	public override bool ChangeAttack()
	{
		if(state==MonState.AIRBORNE || state==MonState.WAKE || state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)
		{
			return false;
		}
		
		ChangeStateInit();
		
		stateStr = "attack";
		maxnum = attacknum;
		
		bash = false;
		
		// nextAttack 1 means SelectAttack chose a bash.
		if(nextAttack==1)
		{
			bash = true;
			BashScaleUp();
		}

		nextState = MonState.BREATH;
		
		return true;
	}

	public override bool ChangeBreath()
	{
		ChangeStateInit();
		
		stateStr = "breath";

		knockCol.enabled = false;
		
		maxnum = breathnum;
		
		nextState = MonState.BREATH;
		return true;
	}

	public override bool ChangeAirborne()
	{
		if(state==MonState.AIRBORNE || state==MonState.WAKE || state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;

		nextState = MonState.WALK;

		// Started by name, so the string must match a coroutine method on this object.
		StartCoroutine("AirboneMove");
		
		return true;
	}

	public override bool ChangeStun()
	{
		if(state==MonState.AIRBORNE || state==MonState.WAKE || state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";

		knockCol.enabled = false;

		maxnum = hitnum;		
		nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeIcicle()
	{
		if(state==MonState.AIRBORNE || state==MonState.WAKE || state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";

		knockCol.enabled = false;

		maxnum = hitnum;		
		nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeWaterBall()
	{
		if(state==MonState.AIRBORNE || state==MonState.WAKE || state==MonState.KNOCKBACK || state==MonState.WATERBALL || state==MonState.STUN || state==MonState.ICICLE)
		{
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";

		knockCol.enabled = false;

		maxnum = hitnum;		
		nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeWake() 
	{
		// Only re-entering WAKE is refused.
		if(state==MonState.WAKE)
		{
			return false;
		}
		
		ChangeStateInit();
		
		base.ChangeWake();
		
		knockCol.enabled = false;
		
		return true;
	}

	void Update() 
	{
	  	BaseUpdate();
	  
	  	switch (state) 
		{
		case MonState.BREATH:
			// -1 means no attack chosen yet; 1 and 2 wait until bashping is false; 0 waits for
			// attackPossible.
			if(nextAttack == -1)
			{
				if(attackPossible)
				{
					if(helloPlayer)
						ChangeState(MonState.ATTACK);
					else if(enemy==null)
						nextState = MonState.WALK;
					else
						SelectAttack();
				}else
				{
					if(enemy==null && !helloPlayer)
						ChangeState(MonState.WALK);
				}
			}else if(nextAttack == 1)
			{
				if(!bashping)
				{
					ChangeState(MonState.ATTACK);
				}
			}else if(nextAttack == 2)
			{
				if(!bashping)
				{
					ChangeState(MonState.SKILL0);
				}
			}else if(nextAttack == 0)
			{
				if(attackPossible)
				{
					ChangeState(MonState.ATTACK);
				}
			}
			break;
		case MonState.WALK:
			if(enemy || helloPlayer)
			{
				ChangeState(MonState.BREATH);
			}else
			{
				pos = trans.localPosition;
				
				// Rushes when the nearest soldier on this track is within attackrange.
				if(isRush && GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition, attackrange, track, true, true) < attackrange)
				{
					isRush = false;
					ChangeState(MonState.RUN);
				}else
				{
					pos.x -= Time.deltaTime*speed*GameManager.Instance.gameTimeScale;
				
					// Outside the infinity stage the monster stops at x = -350.
					if(DataBase.Instance.selectstage!="infinity" && pos.x < -350)
					{
						pos.x = -350;
					}
				
					trans.localPosition = pos;
				}
			}
			break;
		case MonState.RUN:
			pos = trans.localPosition;
			pos.x -= Time.deltaTime*speed*GameManager.Instance.gameTimeScale;

			// E.g. speed 100 at time scale 1 passes 330 after about 3.3 seconds.
			runmove += Time.deltaTime*speed*GameManager.Instance.gameTimeScale;
				

			if(DataBase.Instance.selectstage!="infinity" && pos.x < -350)
			{
				pos.x = -350;

				// Reaching the edge ends the rush in BREATH.
				ChangeState(MonState.BREATH);
			}
			
			trans.localPosition = pos;


			if(runmove > 330)
			{
				// A rush that runs more than 330 units without contact ends through StunSet.
				StunSet(2f, true, false);
			}
			break;
		case MonState.JUMP:

			// Landing is only checked after fmaxtime, the apex time, so the rise is never cut
			// short.
			if(fTime > fmaxtime)
			{
				if(trans.localPosition.y <= TargetPos.y)
				{
					pos = trans.localPosition;

					SetTrack();
					SetSpriteDepth(false, -1);
					
					egnore_statebad = false;

					ChangeState(MonState.WALK);
					break;
				}
			}

			isSkillHit = false;
			
			fTime += Time.deltaTime*GameManager.Instance.gameTimeScale;

			// Projectile motion: x = x0 + vx·t, y = y0 + vy·t − g·t²/2, clamped at the target
			// height.
			pos.x = StartPos.x + (fv_x*fTime);
			pos.y = StartPos.y + (fv_y*fTime) - ((0.5f*fg)*fTime*fTime);

			if(pos.y < TargetPos.y)
			{
				pos.y = TargetPos.y;
			}

			trans.localPosition = pos;
			SetSpriteDepth(true, -1);
			
			break;
      	}
	}

	public override void SetPositionNow(int _row, int _col, int _targetrow, int _targetcol)
	{
		pos = Vector3.zero;
		
		// Columns are 55 units apart from x = 640, e.g. column 2 gives 530.
		pos.x = 640-(_col*55);
		pos.y = GameManager.Instance.monTrackY[_row];

		row = _row;

		SetTrack(row);

		trans.localPosition = pos;
		
		SetSpriteDepth(false, -1);
		egnore_statebad = true;
		
		SetTrackScale(pos);
		
		//target pos
		
		TargetPos = new Vector3(640-(_targetcol*55), GameManager.Instance.monTrackY[_targetrow], 0);

		StartPos = trans.localPosition;
		
		tempTargetPos = TargetPos + halfPos;
		tempStartPos = StartPos + halfPos;
		
		// Time to the apex, which lies 200 above the higher endpoint.
		fmaxtime = 0.3f;
		fTime = 0;
		
		if(tempStartPos.y > tempTargetPos.y)
		{
			fmaxheight = tempStartPos.y + 200f;
		}else
		{
			fmaxheight = tempTargetPos.y + 200f;
		}
		
		fendheight = tempTargetPos.y - tempStartPos.y;
		
		
		fheight = fmaxheight - tempStartPos.y;
		
		
		// Chosen so the apex comes at fmaxtime: t = vy/g = 0.3. E.g. start y 100 and target y 50
		// give fheight 200, g ≈ 4444 and vy ≈ 1333.
		fg = (2*(fheight)) / (fmaxtime*fmaxtime);
		
		fv_y = Mathf.Sqrt(2*fg*fheight );
		
		fa = fg;
		fb = -2*fv_y;
		fc = 2*fendheight;
		
		// Solves vy·t − g·t²/2 = fendheight with the positive root, the descending crossing. The
		// example gives fendtime ≈ 0.635, and fv_x spans the x distance in that time.
		fendtime = (-fb + Mathf.Sqrt( fb*fb - 4*fa*fc ) ) / (2*fa); 
		
		fv_x = -(tempStartPos.x - tempTargetPos.x)/fendtime;

		ChangeState(MonState.JUMP);
	}

	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row, _col);
		
		row = _row;
		SetTrack(row);
		
		trans.localPosition = pos;
		
		SetSpriteDepth(false, -1);
		
		SetTrackScale(pos);
	}

	void SelectAttack()
	{
		if(nextAttackComplete==false)
		{
			// E.g. a stored bash value of 30 makes rolls 0 to 29 pick a bash, unless a NOSKILL
			// buff forces a plain attack.
			rand = Random.Range(0,100);

			if(rand < DataBase.Instance.monHaveList[monNameStr+"_bash"])
			{
				if(IsBuff(UnitBuffType.NOSKILL))
				{
					nextAttack = 0;
				}else
				{
					nextAttack = 1;
				}
			}else
			{
				nextAttack = 0;
			}

			// Latches the choice until the attack fires or walk or run resets it; later calls just
			// return to BREATH.
			nextAttackComplete = true;


			switch(nextAttack)
			{
			case 0:
				if(attackPossible)
				{
					ChangeState(MonState.ATTACK);
				}else
				{
					ChangeState(MonState.BREATH);
				}
				break;
			case 1:
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		}else
		{
			ChangeState(MonState.BREATH);
		}

		// Cleared on every path, so a player greeting triggers at most one selection.
		helloPlayer = false;
	}

	protected override void CheckAttack()
	{
		SelectAttack();
	}
}
