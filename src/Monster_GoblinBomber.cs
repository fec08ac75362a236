/*
 * A suicide goblin that walks left until it finds a target, tints toward red for attackDelay
 * seconds, then detonates and dies. CheckAttack and the helloPlayer check in Update both lead into
 * IDLE0. IDLE0 schedules SetAttack, which enters ChangeAttack. That method spawns a harmless
 * explosion visual and an invisible damaging blast, then forces DEAD. Crowd-control states reuse
 * the walk or idle clip and recover through WAKE or WALK, and Hit can add damage reduction against
 * long-range attacks.
 */
using UnityEngine;
using System.Collections;

public class Monster_GoblinBomber : BaseMonster
{
	/// <summary>
	/// Cached in OnceInit. Init copies it into thisSprite, and AnimationLoop draws on it directly.
	/// </summary>
	tk2dSprite sprite;
	/// <summary>
	/// Set only when the explosion visual was spawned; ChangeDead then also calls Destroy.
	/// </summary>
	bool isCompleteAttack;

	float hitMove;

	Bullet_Bomb bulletBomb;

	/// <summary>
	/// Seconds from entering IDLE0 until SetAttack detonates.
	/// </summary>
	int attackDelay = 3;


	public Monster_GoblinBomber()
	{
	}
	
	/// <summary>
	/// One-time setup with callCheckEnemy on and a searchXvalue of 125. Only the walk and idle clip
	/// lengths are set, because every other state reuses one of those clips.
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();
		callCheckEnemy = true;
		searchXvalue = 125;
		airType = "short";
		tribeType = UnitTribe.GOBLIN;
		attackLength = "short";
		
		monNameStr = "goblinbomber";
		
		foreach(Material mat in DataBase.Instance.gameCollect["monster_"+monNameStr].materials)
			mat.shader = Shader.Find("tk2d/BlendVertexColor");
		
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		
		knockNextState = MonState.WALK;
		
		attackCheckFrame = 5;

		walknum = 16;
		idlenum = 14;

		spriteWidth = 96;
		spriteHeight = 116;

		sprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		
		// collider
		width = 185;
		height = 152;
		
		// deadpos
		deadPos = new Vector3(-7, 56, 0);
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Per-spawn reset. It points thisSprite back at the cached sprite and clears isCompleteAttack,
	/// so a reused goblin does not count as having detonated.
	/// </summary>
	public override void Init()
	{
		base.Init();

		initloopTime = 0.05f;
		initSkillHit = false;

		thisSprite = sprite;

		thisSprite.gameObject.SetActive(true);
		thisSprite.color = Color.white;

		isCompleteAttack = false;

		bodyCollider.enabled = true;
		
		AudioManager.Instance.Play(24, false, "voice", 3);
	}

	// loop animation, appropriate speed
	protected override IEnumerator AnimationLoop()
	{
		while(true)
		{
			yield return new WaitForSeconds(loopTime);
			
			++ num;

			if(state == MonState.AIRBORNE)
			{
				// Airborne pins the frame at 0. num then never passes maxnum, so AnimationLoop
				// never moves this state on to nextState.
				num = 0;
			}
			if(state == MonState.KNOCKBACK)
			{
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
				if(num > 5 && moveRootTrans.localPosition != Vector3.zero)
					num = 5;
			}

			// A clip shows frames 0..maxnum. The idle clip (maxnum 14) therefore cycles every 15
			// ticks, about 0.3 s at a loopTime of 0.02.
			if(num > maxnum)
			{
				num = 0;
				
				SetAttackPossibleInit();
				ChangeState(nextState);
			}

			sprite.SetSprite(stateStr + "_" + num);
		}
	}

	/// <summary>
	/// Starts the fuse. It loops the idle clip quickly, sets colorchange false while Update tints
	/// the sprite, and schedules SetAttack after attackDelay. CancelInvoke runs first, so at most
	/// one SetAttack is pending and each entry restarts the count.
	/// </summary>
	public override bool ChangeIdle0()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL ||
			state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		ChangeStateInit();
		
		loopTime = 0.02f;
		stateStr = "idle";
		maxnum = idlenum;
		colorchange = false;
		
		nextState = MonState.IDLE0;

		CancelInvoke("SetAttack");
		Invoke("SetAttack", attackDelay);

		return true;
	}
	
	/// <summary>
	/// Restores white, turns colorchange back on and clears nextAttack.
	/// </summary>
	public override bool ChangeWalk()
	{
		ChangeStateInit();
		
		loopTime = 0.02f;
		stateStr = "walk";
		maxnum = walknum;
		thisSprite.color = Color.white;
		colorchange = true;
		nextAttack = -1;
		initColor = Color.white;
		
		nextState = MonState.WALK;

		return true;
	}
	
	/// <summary>
	/// Knockback reuses the walk clip and recovers through WAKE.
	/// </summary>
	public override bool ChangeKnockBack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL ||
			state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		ChangeStateInit();

		base.ChangeKnockBack();
		
		stateStr = "walk";
		maxnum = walknum;
		thisSprite.color = new Color(1, 1, 1);
		
		nextState = MonState.WAKE;

		return true;
	}

	public override void HitSound()
	{
		AudioManager.Instance.Play(26, false, "voice", 3);
	}

	/// <summary>
	/// Sets no clip of its own; only nextState becomes WALK.
	/// </summary>
	public override bool ChangeHit()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL ||
			state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		ChangeStateInit();
		
		nextState = MonState.WALK;

		return true;
	}
	
	/// <summary>
	/// Stops HPAnimation and disables the collider. A goblin that died by detonating is also passed
	/// to Destroy. The kill is counted either way.
	/// </summary>
	public override bool ChangeDead()
	{
		ChangeStateInit();

		base.ChangeDead();

		thisSprite.gameObject.SetActive(false);
		thisSprite.color = new Color(1, 1, 1);
		
		StopCoroutine("HPAnimation");

		bodyCollider.enabled = false;

		if(isCompleteAttack)
			Destroy();
		
		GameManager.Instance.AddSupportHunt("goblinbomber", 1);

		return true;
	}

	/// <summary>
	/// Detonation. The first boom bullet is the explosion visual, with power 0 and a zero collider.
	/// The second uses the alpha sprite with GetFinalPower(0) and a 302.5 by 70 collider, and it
	/// deals the damage. Either bullet is skipped when ActiveBullet returns -1, but the goblin
	/// still dies.
	/// </summary>
	public override bool ChangeAttack()
	{
		ChangeStateInit();

		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
		if(bulletNum != -1)
		{
			isCompleteAttack = true;
			bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
			bulletBomb.Init(elemental, attackType,
			                this, trans.localPosition + new Vector3(-12, 91, 0), Vector3.zero,
			                GameManager.Instance.GetAtlas("common_effect"),
			                "explosion2_", 11, 0.1f, true, false, false);
			
			bulletBomb.SetOpenCollider();
			
			bulletBomb.SetTargetInfo(
				bulletNum,
				"Monster",
				"NotMonster",
				true,
				0,
				string.Empty,
				0,
				0
				);
			bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
			bulletBomb.SetEgnoreGate();
		}

		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
		if(bulletNum != -1)
		{
			bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
			bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero,
			                GameManager.Instance.GetAtlas("gameobject"),
			                "alpha", 2, 0f, true, false, false);

			bulletBomb.SetTargetInfo(
				bulletNum,
				"Monster",
				"NotMonsterShadow",
				true,
				GetFinalPower(0),
				string.Empty,
				0,
				0
				);

			bulletBomb.SetOpenCollider();
			bulletBomb.SetCollider(Vector3.zero, new Vector3(298,70) + new Vector3(4.5f, 0, 1));
			bulletBomb.SetEgnoreGate();
		}
		
		ChangeState(MonState.DEAD);
		
		return true;
	}

	/// <summary>
	/// Has no breath attack.
	/// </summary>
	public override bool ChangeBreath()
	{
		return false;
	}

	/// <summary>
	/// Holds idle frame 0 (see AnimationLoop) while AirboneMove runs, then walks again.
	/// </summary>
	public override bool ChangeAirborne()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL ||
			state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		
		ChangeStateInit();
		
		stateStr = "idle";
		maxnum = idlenum;
		
		nextState = MonState.WALK;
		StartCoroutine("AirboneMove");

		return true;
	}

	/// <summary>
	/// Stun, icicle and waterball all replay the walk clip, held at frame 5 by AnimationLoop, then
	/// recover through WAKE.
	/// </summary>
	public override bool ChangeStun()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL ||
			state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;

		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeIcicle()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL ||
			state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;

		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeWaterBall()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL ||
			state == MonState.STUN || state == MonState.ICICLE)
			return false;
		
		
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;

		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeWake()
	{
		if(state == MonState.WAKE)
			return false;
		
		ChangeStateInit();

		base.ChangeWake();

		thisSprite.color = new Color(1, 1, 1);

		nextState = MonState.WAKE;

		return true;
	}

	/// <summary>
	/// For long-range hits, a roll below the spring chance adds the spring skill value to
	/// _tempReduce unless NOSKILL is active. With a chance of 30, rolls 0..29 trigger it.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		rand = Random.Range(0, 100);
		
		// chance to reduce damage from long range attacks
		if(_attackLength == "long" &&
			rand < DataBase.Instance.monHaveList[monNameStr+"_spring"])
			if(IsBuff(UnitBuffType.NOSKILL) == false)
			{
				_tempReduce += DataBase.Instance.monSkillData["spring"];
			}
		
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}

	/// <summary>
	/// Target of the Invoke in ChangeIdle0.
	/// </summary>
	void SetAttack()
	{
		ChangeState(MonState.ATTACK);
	}
	
	public override void ChangeState(MonState _state, bool isSurely = false)
	{

		base.ChangeState(_state, isSurely);

	}

	void Update()
	{
		BaseUpdate();
		
		// While facing the player and able to attack, the goblin keeps requesting IDLE0.
		if(helloPlayer)
		{
			if(attackPossible)
			{
				ChangeState(MonState.IDLE0);
			}
		}

		switch(state)
		{
		case MonState.WALK:
			pos = trans.localPosition;
			
			// move
			pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			
			if(DataBase.Instance.selectstage != "infinity")
			{
				if(pos.x < -350)
					pos.x = -350;
			}
			
			trans.localPosition = pos;
			break;


		case MonState.IDLE0:
			// The tint fades from white to red as the idle clip plays; at num 7 of 14 the colour
			// is (1, 0.5, 0.5).
			thisSprite.color = new Color(1, 1-(((float)num)/(float)maxnum), 1-(((float)num)/(float)maxnum));

			// With neither an enemy nor the player in front, the goblin goes back to walking.
			if(enemy == null && helloPlayer == false)
				ChangeState(MonState.WALK);
			break;

		}
	}

	/// <summary>
	/// Any detected target starts the fuse instead of a regular attack.
	/// </summary>
	protected override void CheckAttack()
	{
		nextAttack = 0;
		ChangeState(MonState.IDLE0);
	}


	/// <summary>
	/// Places the goblin at column 0 of the given row through GetSetPos.
	/// </summary>
	public override void SetPositionNow(Vector3 _pos, int _row, bool _reserv)
	{
		pos = GetSetPos(_row, 0);
		row = _row;
		SetTrack(row);
		trans.localPosition = pos;
		SetSpriteDepth(false, -1);
		SetTrackScale(pos);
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
}
