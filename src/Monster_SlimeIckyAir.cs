using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Monster_SlimeIckyAir
public class Monster_SlimeIckyAir : BaseMonster
{
	// hit move.
	float hitMove;
	
	private bool isPartition;

	// start position.
	private Vector3 StartPos;
	// target position.
	private Vector3 TargetPos;

	// variable.
	private float fv_x;
	private float fv_y;
	private float fg;
	private float fendtime;
	// height.
	private float fheight;
	// end height.
	private float fendheight;
	// max height.
	private float fmaxheight = 20.0f;
	// half position.
	private Vector3 halfPos = new Vector3 (640.0f, -360.0f, 0.0f);
	private float fmaxtime;
	private float fTime;
	private Vector3 tempTargetPos;
	private Vector3 tempStartPos;
	private float fa;
	private float fb;
	private float fc;
	
	// Once Init.
	public override void OnceInit()
	{
		// Base Call.
		base.OnceInit();
		
		callCheckEnemy = true;
		
		// set air type. ( long, short )
		airType = "short";
		
		// set attack length ( long, short )
		attackLength = "short";
		
		// set tribe.
		tribeType = UnitTribe.SLIME;
		
		// set easy seq name.
		monNameStr = "slimeickyair";
		
		// Sets the shader on the shared collection materials, so every user of this collection
		// gets it.
		for ( int i = 0; i < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length; i++ )
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		
		// set next state.
		knockNextState = MonState.WALK;
		
		// set attack check frame.
		attackCheckFrame = 7;

		// animation num.
		walknum = 13;
		hitnum = 9;
		attacknum = 15;
		breathnum = 13;
		
		// sprite height,width
		spriteWidth = 80;
		spriteHeight = 91;
		
		
		// decide render.
		thisSprite = moveRoot.transform.Find ("sprite").GetComponent<tk2dSprite>();

		// setting dead position.
		deadPos = new Vector3 (3.0f, 34.0f, 0.0f);
		
		width = 161;
		height = 117;

		// set disable.
		gameObject.SetActive(false);
	}
	
	// Init
	public override void Init()
	{
		// Base call. 
		base.Init ();

		// setting init loop time.
		initloopTime = 0.05f;

		initSkillHit = true;

		// enable_sprite.
		thisSprite.gameObject.SetActive(true);

		thisSprite.color = Color.white;
		
		// setting attack type: bash, attack, ice
		nextAttack = -1;
		nextAttackComplete = false;

		isPartition = true;

		bodyCollider.enabled = true;

		// Spawn voice is played on every Init, so copies from a split play it too.
		AudioManager.Instance.Play(48, false, "voice", 3, -1, false, 0.0f);
	}
	
	// override animation loop.
	protected override IEnumerator AnimationLoop ()
	{
		while (true) 
		{
			// setting loop time.
			yield return new WaitForSeconds(loopTime);
			
			// next frame.
			num++;
			
			///////////////////////////
			
			// Airborne
			if ( state == MonState.AIRBORNE )
			{
				// Airborne holds frame 5 while rising (airboneState 0) and the last hit frame
				// after that.
				if ( num >= 5 && airboneState == 0 )
					num = 5;
				if ( num >= hitnum && airboneState == 1 )
					num = hitnum;	
			}			
			
			// knockback set frame.
			if ( state == MonState.KNOCKBACK && num > 5 ) num = 5;
			
			// stun set frame.
			if ( state == MonState.STUN && num > 5 ) num = 5;
			
			// icicle set frame.
			if ( state == MonState.ICICLE && num > 5 )
				num = 5;
			
			// waterball set frame.
			if ( state == MonState.WATERBALL && num > 5 )
				num = 5;
			
			// wake set frame.
			if ( state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero )
				num = 5;
				
			///////////////////////////
			
			// attack processing.
			if ( state == MonState.ATTACK && num == attackCheckFrame )
			{
				AudioManager.Instance.Play(49, false, "voice", 3, -1, false, 0.0f);
				
				if ( bash )
					Attack(DataBase.Instance.monSkillData["bash"]);
				else
					Attack(0.0f);
				
				// 플레이어 프로즌.
				if ( enemyScript != null )
					enemyScript.FreezeSlow(false, false, DataBase.Instance.monSkillData["ice_power"], DataBase.Instance.monSkillData["ice_speed"], DataBase.Instance.monSkillData["ice_time"]);
				
				// Reset here so each attack clears bash and restarts selection from -1 before the
				// next round.
				bash = false;
	
				attackPossible = false;
	
				SetAttackPossibleInit();
				
				nextAttack = -1;
				nextAttackComplete = false;
			}
			
			///////////////////////////
			
			// max num & callback.
			if ( num > maxnum )
			{
				// Reset before the state change, because ChangeState may set num of its own.
				num = 0;
				
				SetAttackPossibleInit();
				
				// hit case.
				if ( state == MonState.HIT)
				{
					// if enemy is null.
					if ( enemy == null )
						ChangeState(MonState.WALK);
					else
						ChangeState(MonState.BREATH);
				}
				else
					ChangeState(nextState);
				
				
			}

			//////////////////////////
			
			// animation
			thisSprite.SetSprite(stateStr + "_" + num);
		}
	}

	// override change idle0.
	public override bool ChangeIdle0()
	{
		// This monster has no idle states.
		return false;
	}
	
	// override change idle1.
	public override bool ChangeIdle1()
	{
		return false;
	}
	
	// override change walk.
	public override bool ChangeWalk()
	{
		// Base call.
		ChangeStateInit();

		stateStr = "walk";
		maxnum = walknum;
		nextAttack = -1;
		nextState = MonState.WALK;
		
		// set track.
		SetTrack();
		
		// set sprite depth.
		SetSpriteDepth();
		
		return true;
	}
	
	// override knockback.
	public override bool ChangeKnockBack()
	{
		// if current state is airborne, return false.
		if ( state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE )
			return false;
		
		// State is reset before the base call so that the base can put its own values in place.
		ChangeStateInit();

		// Base call.
		base.ChangeKnockBack();

		stateStr = "hit";
		maxnum = hitnum;
		// Knockback, stun, water ball and icicle all play the hit frames, then go through wake.
		nextState = MonState.WAKE;
		
		return true;
	}
	
	// change jump.
	public override bool ChangeJump()
	{
		ChangeStateInit();

		stateStr = "walk";
		maxnum = walknum;

		isSkillHit = false;
		
		// The jump plays the walk frames and is not interrupted by airborne effects.
		tempEgnoreAirborn = true;
		
		nextState = MonState.JUMP;
		
		return true;
	}

	public override void HitSound()
	{
		// set hit sound.
		AudioManager.Instance.Play(50, false, "voice", 3, -1, false, 0.0f);
	}

	// override hit.
	public override bool ChangeHit()
	{
		// if current state is airborne, return false.
		if ( state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE )
			return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.BREATH;

		return true;
	}
	
	// override dead.
	public override bool ChangeDead()
	{
		ChangeStateInit();

		// Base call.
		base.ChangeDead();

		// disable sprite.
		thisSprite.gameObject.SetActive(false);
		
		bodyCollider.enabled = false;
		
		GameManager.Instance.AddSupportHunt("slimeair", 1);
		GameManager.Instance.AddMainHunt("slime", 1);
		
		// partition.
		if ( isPartition )
		{
			rand = Random.Range(0,100);
			// Roll in 0..99 against the partition chance from the data table; it is skipped under
			// NOSKILL.
			if ( rand < DataBase.Instance.monHaveList[monNameStr + "_partition"] && !IsBuff(UnitBuffType.NOSKILL) )
			{
				// find x index.
				int findX = (int)((640.0f - trans.localPosition.x) / 55);
				
				// find y index.
				int findY = 0;
				for ( int i = 0; i < GameManager.Instance.monTrackY.Length; i++ )
				{
					// Exact float match on the lane height; if none matches, findY stays 0.
					if ( trans.localPosition.y == GameManager.Instance.monTrackY[i] )
					{
						findY = i;
						break;
					}
				}

				// calc left title.
				int resultY = findY - 1;
				// Both copies share this x, clamped between one column before the gate of this
				// track and 17. The right copy below reuses it.
				int resultX = findX;
				if ( resultY < 0 )
					resultY = 0;
				// Lanes are clamped to 0..11, so on an edge lane one copy lands on the dead
				// slime's own lane.
				if ( resultY > 11 )
					resultY = 11;
				if ( resultX < GameManager.Instance.gateCol[track] - 1 )
					resultX = GameManager.Instance.gateCol[track] - 1;
				if ( resultX > 17 )
					resultX = 17;

				// In infinity mode both copies go from row 0 to row 0 at level 30, ignoring the
				// lanes found above.
				if(DataBase.Instance.selectstage == "infinity")
				{
					MonsterManager.Instance.CreateMonster("monster_slimeickyair", 0, findX, 0, resultX, 30);
				}
				else
				{
					// createmonster
					MonsterManager.Instance.CreateMonster("monster_slimeickyair", findY, findX, resultY, resultX, 
					                                      MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_slimeickyair"]]);
				}



				// calc right title.
				resultY = findY + 1;
				if ( resultY < 0 )
					resultY = 0;
				if ( resultY > 11 )
					resultY = 11;

				if(DataBase.Instance.selectstage == "infinity")
				{
					MonsterManager.Instance.CreateMonster("monster_slimeickyair", 0, findX, 0, resultX, 30);
				}
				else
				{
					// createmonster
					MonsterManager.Instance.CreateMonster("monster_slimeickyair", findY, findX, resultY, resultX, 
					                                      MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber["monster_slimeickyair"]]);
				}

			}
		}
		
		return true;
	}
	
	// override attack.
	public override bool ChangeAttack()
	{
		// if current state is airborne, return false.
		if ( state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE )
			return false;

		ChangeStateInit();

		stateStr = "attack";
		maxnum = attacknum;

		bash = false;
		if ( nextAttack == 1)
		{
			// set bash.
			bash = true;
			
			// bash scale up.
			BashScaleUp();
		}
		
		nextState = MonState.BREATH;

		return true;
	}
	
	// override breath.
	public override bool ChangeBreath()
	{
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;

		nextState = MonState.BREATH;
		
		return true;
	}
	
	// override airborne.
	public override bool ChangeAirborne()
	{
		// if current state is airborne, return false.
		if ( state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE )
			return false;
		
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;

		nextState = MonState.WALK;
		
		// start coroutine.
		base.StartCoroutine("AirboneMove");
		
		return true;
	}
	
	// override stun.
	public override bool ChangeStun()
	{
		// if current state is airborne, return false.
		if ( state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE )
			return false;
		
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;

		nextState = MonState.WAKE;
		
		return true;
	}
	
	// override waterball.
	public override bool ChangeWaterBall()
	{
		// if current state is airborne, return false.
		if ( state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE )
			return false;
		
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;

		nextState = MonState.WAKE;
		
		return true;
	}
	
	// override icicle.
	public override bool ChangeIcicle()
	{
		// if current state is airborne, return false.
		if ( state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE )
			return false;
		
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;

		nextState = MonState.WAKE;
		
		return true;
	}
	
	// override change wake.
	public override bool ChangeWake()
	{
		// if current state is wake, return false.
		if ( state == MonState.WAKE )
			return false;
		
		ChangeStateInit();

		// Base call.
		base.ChangeWake();
		
		return true;
	}

	//---------------state table--------------//
	
	// Update.
	void Update()
	{
		// Base Call.
		BaseUpdate();
		
		switch ( state )
		{
		case MonState.BREATH:
			
			// -1 -> next attack didn't setting. 0 -> attack didn't setting 1 - 3 bash, attack, ice.
			if ( nextAttack == -1 )
			{
				if ( attackPossible )
				{
					// When helloPlayer is set it attacks at once and skips selection.
					if ( helloPlayer )
						ChangeState(MonState.ATTACK);
					else
					{
						if ( enemy == null )
							nextState = MonState.WALK;
						else
							SelectAttack();
					}
				}
				else
				{
					if ( enemy == null && !helloPlayer )
						ChangeState(MonState.WALK);
				}
			}
			else if ( nextAttack == 1 )
			{
				// Bash and skill wait until the SetSkillPing delay has passed.
				if ( !bashping )
					ChangeState(MonState.ATTACK);
			}
			else if ( nextAttack == 2 )
			{
				if ( !bashping )
					ChangeState(MonState.SKILL0);
			}
			else if ( nextAttack == 0 )
			{
				if ( attackPossible )
					ChangeState(MonState.ATTACK);
			}
			
			break;
		case MonState.WALK:
			
			if ( enemy || helloPlayer )
				ChangeState(MonState.BREATH);
			else
			{
				pos = trans.localPosition;
				pos.x -= Time.deltaTime * speed * GameManager.Instance.tutoMoveTime * GameManager.Instance.gameTimeScale;
				// Outside infinity mode the slime never walks past x = -350.
				if ( DataBase.Instance.selectstage != "infinity" && pos.x < -350.0f )
					pos.x = -350.0f;
				trans.localPosition = pos;
			}
			
			break;
			
		case MonState.JUMP:


			// move end.
			if ( fTime > fmaxtime && trans.localPosition.y <= TargetPos.y)
			{
				pos = trans.localPosition;
				
				SetTrack();
				
				// set sprite depth.
				SetSpriteDepth();
				
				egnore_statebad = false;

				ChangeState(MonState.WALK);
				break;
			}
			
			isSkillHit = false;

			// update time.
			fTime += Time.deltaTime * GameManager.Instance.gameTimeScale;
			
			// calc new position.
			pos.x = StartPos.x + fv_x * fTime;
			pos.y = StartPos.y + (fv_y * fTime) - (0.5f * fg * fTime * fTime);
			
			// Clamped so the arc never dips below the target lane between frames.
			if ( pos.y < TargetPos.y ) pos.y = TargetPos.y;
			
			// move.
			trans.localPosition = pos;
			
			// set sprite depth.
			SetSpriteDepth(true);
			
			break;
		}
	}
	
	// set position.
	public override void SetPositionNow(int _row, int _col, int _targetrow, int _targetcol)
	{
		// calc position.
		pos = Vector3.zero;
		pos.x = 640 - _col * 55;
		pos.y = GameManager.Instance.monTrackY[_row];
		
		row = _row;

		SetTrack(row);
		
		// Spawned copies clear this flag so they never split again.
		isPartition = false;

		// change the local position
		trans.localPosition = pos;
		
		// set sprite depth.
		SetSpriteDepth();
		
		// Kept set for the whole jump and cleared in Update once the landing is reached.
		egnore_statebad = true;
		
		// track scale processing.
		SetTrackScale(pos);

		TargetPos = new Vector3(640 - _targetcol * 55, GameManager.Instance.monTrackY[_targetrow], 0.0f);
		
		StartPos = trans.localPosition;
		
		// halfPos is added to both ends; the x and y offsets cancel in every difference used
		// below.
		tempTargetPos = TargetPos + halfPos;
		tempStartPos = StartPos + halfPos;
		
		// calc max height.
		fmaxtime = 0.30f;
		
		// 시간.
		fTime = 0.0f;
		
		// The peak is always 200 above the higher of start and target, so fheight and the
		// discriminant stay positive for any pair of rows.
		if ( tempStartPos.y > tempTargetPos.y )
			fmaxheight = tempStartPos.y + 200.0f;
		else
			fmaxheight = tempTargetPos.y + 200.0f;
		
		fendheight = tempTargetPos.y - tempStartPos.y;
		
		fheight = fmaxheight - tempStartPos.y;
		
		// Chosen so the arc peaks fheight above the start; fmaxtime is a fixed 0.30 and the launch
		// speed below follows from g and that height.
		fg = 2.0f * fheight / (fmaxtime * fmaxtime);
		
		// With g from the line above, v_y works out to 2·fheight/fmaxtime. Example: fheight 200
		// gives g ≈ 4444 and v_y ≈ 1333.
		fv_y = Mathf.Sqrt(2.0f * fg * fheight);
		
		fa = fg;
		
		fb = -2.0f * fv_y;
		fc = 2.0f * fendheight;
		
		// Larger root of g·t² − 2·v_y·t + 2·d = 0, the time at which the arc's height equals the
		// end height d; taking the larger root lands on the way down.
		fendtime = (-fb + Mathf.Sqrt (fb * fb - 4.0f * fa * fc)) / (2.0f * fa);
		// Horizontal speed needed to cover start-to-target x in exactly fendtime.
		fv_x = -(tempStartPos.x - tempTargetPos.x) / fendtime;
		
		ChangeState(MonState.JUMP);
	}

	// set position.
	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos (_row, _col);
		
		row = _row;
		
		SetTrack(_row);
		
		// change the local position
		trans.localPosition = pos;
		
		// set sprite depth.
		SetSpriteDepth();
		
		// track scale processing.
		if ( state != MonState.AIRBORNE )
			SetTrackScale(pos);
	}

	// select normal attack or skill.
	private void SelectAttack()
	{
		// Only one roll happens per attack cycle; nextAttackComplete is cleared again after the
		// hit.
		if ( !nextAttackComplete )
		{
			rand = Random.Range(0,100);
			// Bash chance comes from the data table and needs no NOSKILL buff.
			if ( rand < DataBase.Instance.monHaveList[monNameStr + "_bash"] && !IsBuff(UnitBuffType.NOSKILL) )
				nextAttack = 1;
			else
				nextAttack = 0;
			
			nextAttackComplete = true;
			switch ( nextAttack )
			{
			case 0:
				if ( attackPossible )
					ChangeState (MonState.ATTACK);
				else
					ChangeState(MonState.BREATH);
				break;
			case 1:
				// skill off set & percent set.
				SetSkillPing(3, MonState.BREATH);
				break;
			}
		}
		else
			ChangeState (MonState.BREATH);
		
		// Cleared so the next breath goes through normal selection.
		helloPlayer = false;
	}


	
	// check attack.
	protected override void CheckAttack()
	{
		// select attack.
		SelectAttack ();
	}
}
