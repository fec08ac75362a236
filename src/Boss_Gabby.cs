/*
 * Runs a boss monster that drops in from above, then alternates between walking patterns and
 * action sequences drawn at random from skillSetList. A weak gauge fills when certain hits land,
 * and a full gauge puts the boss into a groggy HOLD state. Update checks the state every frame and
 * queues the next move through nextAttack, nextAttackComplete, nowSkillSet, skillingCount and
 * walktype. The AnimationLoop coroutine advances sprite frames, fires each action's effect on a
 * set frame, and switches to nextState after the last frame. Movement runs on TweenPosition, whose
 * finish callbacks (PlayNextPattern, RunBack, FinishRun) hand control back to the state machine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Boss_Gabby : BaseMonster
{
	/// <summary>
	/// Stays false until the SHOW drop-in reaches the ground; after that, Update stops moving
	/// moveRootTrans.
	/// </summary>
	bool isAround = false;

	int targetRow = 0;
	int targetCol = 0;

	/// <summary>
	/// Weak gauge. Each qualifying hit adds 20, so five hits reach weakMax (100), and the next
	/// BREATH or WALK update switches to HOLD.
	/// </summary>
	float weakHP=0f;
	float weakMax=100f;

	GameObject knockObj;
	BoxCollider knockCol;
	KnockBackCollider knockScript;

	bool jumpMove=false;
	bool jumpAni=false;

	Vector3 tempPos;

	Bullet_Bomb bulletBomb;

	TweenPosition tweenPos;

	/// <summary>
	/// Walk types drawn by Random.Range(0, MAXWALK), which yields values 0 to 3.
	/// </summary>
	const int BACKWARD=0;
	const int FORWARD=1;
	const int TRACKMOVE_UP=2;
	const int TRACKMOVE_DOWN=3;
	const int MAXWALK=4;
	/// <summary>
	/// Action codes stored in nextAttack and skillSetList. Update maps them to states: 0 ATTACK, 1
	/// IDLE0, 2 SKILL0, 3 SKILL3, 4 SKILL2, 5 SKILL1, 6 IDLE2, 7 RUN.
	/// </summary>
	const int BBANG = 0;
	const int DEADBBANG = 1;
	const int ONEDRINK = 2;
	const int CONTINUEDRINK = 3;
	const int CALL = 4;
	const int CRY = 5;
	const int DONTHIT = 6;
	const int RUN = 7;

	Vector3 dirPos;
	Vector3 walkPos;
	/// <summary>
	/// Frame counts per animation. OnceInit assigns them all again.
	/// </summary>
	int swingnum=15;
	int swingidlenum=12;
	int crynum = 11;
	int recallnum = 14;
	int deadnum=19;
	int defencenum=11;
	int drinknum=10;
	int runnum=9;

	/// <summary>
	/// Each entry is a sequence of action codes. SelectAttack picks one entry at random and steps
	/// through it, one code per call.
	/// </summary>
	List<int[]> skillSetList=new List<int[]>();
	/// <summary>
	/// The previous walk type, which SelectWalkType will not pick twice in a row.
	/// </summary>
	int beforeWalk=-1;
	public int nowSkillSet=-1;

	/// <summary>
	/// Cooldown flags. Hit clears one when it queues its skill, and a delayed Invoke sets it back.
	/// </summary>
	bool skillcool_call=true;
	bool skillcool_cry=true;

	/// <summary>
	/// Prefab keys for the summon skill. Only index 2 is used, because the summon code sets rand to
	/// 2.
	/// </summary>
	string [] randMon = new string[]{"monster_gabbyarcher","monster_gabbybig","monster_gabbywarrior"};
	/// <summary>
	/// Set when the player is in reach on an attack frame. At the end of the animation, InitAttack
	/// then moves the boss to a random spot.
	/// </summary>
	bool initattack=false;
	int rand2=0;

	Vector3 searchAttackPos;

	bool isCryLooping=false;
	/// <summary>
	/// True while the repeating drink heal runs. The next Hit cancels the heal.
	/// </summary>
	bool isOneDring=false;

	/// <summary>
	/// Position saved before a run; RunBack tweens back to it.
	/// </summary>
	Vector3 rushPos;
	/// <summary>
	/// Gates CheckAttack. When true, the boss may stop and start an action.
	/// </summary>
	bool findOK=false;

	/// <summary>
	/// -1 means no walk type is chosen yet.
	/// </summary>
	int walktype=-1;

	int skillingCount=0;
		/// <summary>
		/// hp taken before base.Hit, so the damage actually dealt can be reported.
		/// </summary>
		float nowHP=0;

	/// <summary>
	/// isCall marks an active summon and makes the next hit end it. isDontHit makes Hit ignore all
	/// damage.
	/// </summary>
	bool isCall=false;
	bool isDontHit=false;
	/// <summary>
	/// One-time setup: sprite collection and shader, skill sets, frame counts, the knockback child
	/// collider, and the boss registration. The object is then disabled until it is spawned.
	/// </summary>
	public override void OnceInit ()
	{
        base.OnceInit();
		callCheckEnemy=true;
		searchXvalue = 280;
		airType = "short";
		tribeType=UnitTribe.GABBY;
		attackLength="short";
		skillcool_cry=true;
		skillcool_call=true;

		monNameStr="bossgabby";
		// The shader is set on the material objects held by the DataBase collection, not on
		// per-instance copies.
		for(int i=0;i<DataBase.Instance.gameCollect
            ["monster_" + monNameStr].materials.Length ;++i)
        {
            DataBase.Instance.gameCollect
            ["monster_" + monNameStr].materials[i].shader=Shader.Find
            ("tk2d/BlendVertexColor");
        }
        thisSprite.Collection = DataBase.Instance.gameCollect
        ["monster_" + monNameStr];
        bashSprite.Collection = DataBase.Instance.gameCollect
        ["monster_" + monNameStr];
		knockNextState=MonState.BREATH;

		// Five single-action sets (codes 0 to 3 and RUN) and three combos. For example, {RUN,2,3}
		// runs, then drinks, then applies the buff.
		skillSetList.Add (new int[]{0});
		skillSetList.Add (new int[]{1});
		skillSetList.Add (new int[]{2});
		skillSetList.Add (new int[]{3});
		skillSetList.Add (new int[]{RUN});
		skillSetList.Add (new int[]{0,1,DONTHIT});
		skillSetList.Add (new int[]{RUN,2,3});
		skillSetList.Add (new int[]{RUN,0,1,DONTHIT});

		attackCheckFrame = 8;
		attacknum = 15;
		swingidlenum = 12;
		swingnum=15;
		walknum=16;
		breathnum=15;
		crynum = 11;
		recallnum = 14;
		deadnum=19;
		defencenum=11;
		runnum=9;
		drinknum=10;
		spriteWidth=229;
		spriteHeight=322;
		deadHeight=248;

		GameManager.Instance.bossMonster=this;

		// Requires a child named "knockbackcollider". Its BoxCollider is only enabled while
		// running.
		knockObj = trans.Find ("knockbackcollider").gameObject;
		knockCol = knockObj.GetComponent<BoxCollider> ();
		knockScript = knockObj.GetComponent<KnockBackCollider> ();
		knockScript.SetAI (true);


		tweenPos=GetComponent<TweenPosition>();

		bashPos = new Vector3 (0, 93f, 0);
		width = 662;
		height = 532;
		deadPos = new Vector3 (7, 123f, 0);
		hpback.gameObject.SetActive (false);
		hpguage.gameObject.SetActive (false);
		// The boss stays inactive until it is spawned.
		gameObject.SetActive (false);

	
	}

	/// <summary>
	/// Per-spawn reset. The boss starts in SHOW with moveRootTrans raised by SetPosition, and
	/// Update lowers it.
	/// </summary>
	public override void Init ()
	{	
		base.Init ();

		// Immune to every status listed here except airborne and knockback.
		egnore_airborn=false;
		egnore_bloodloss=true;
		egnore_burn=true;
		egnore_freeze=true;
		egnore_icicle=true;
		egnore_knockback=false;
		egnore_poison=true;
		egnore_shork=true;
		egnore_stun=true;
		egnore_waterball=true;
		IamBoss=true;
		GameManager.Instance.isboss=gameObject;

		jumpMove = false;
		jumpAni = false;

		isHitDead = false;

		weakHP=0f;
		weakMax=100f;

		initloopTime=0.05f;
		initSkillHit=false;

		state = MonState.SHOW;
		knockScript.power = GetFinalPower(0);
		knockCol.enabled = false;
		skillingCount = 0;
		nowSkillSet=-1;
		nextAttack = -1;
		nextAttackComplete = false;

		GameManager.Instance.enemyhpGuage.gameObject.SetActive (true);
		// Shows the boss HP bar sized to maxhp, then sets the weak gauge to 0 of 100.
		GameManager.Instance.enemyhpGuage.Init ((int)maxhp, 5, this, null);
		GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP,weakMax);

		beforespeed=speed;
		loopTime = 0.05f;
		stateStr = "breath";
		num = 0;
		maxnum = breathnum;

		// Stays set during the drop-in. Update clears it on landing.
		GameManager.Instance.dontTouch = true;
		// GateProtected schedules itself again each time it runs, so the call repeats every 10
		// seconds.
		Invoke("GateProtected",10f);
	}

	void GateProtected()
	{
		GameManager.Instance.GateProtected ();
		Invoke("GateProtected",10f);
	}


	/// <summary>
	/// Endless groggy effect. Every 0.02 s it adds 200 degrees of spin and changes the scale by
	/// 0.01, reversing direction below 0.9 and above 1.1, so the scale swings between about 0.9 and
	/// 1.1. FinishHold stops it.
	/// </summary>
	IEnumerator GrogyAni()
	{
		waterballeffect.gameObject.SetActive (true);
		waterballeffect.SetSprite ("grogy");
		waterballeffect.transform.localPosition=new Vector3(0f,75f,0f);
		float grogyspeed=0f;
		grogyspeed=-0.01f;
		while (true) {
			Vector3 grogyAnble= waterballeffect.transform.localEulerAngles;
			grogyAnble.z+=200f;
			waterballeffect.transform.localEulerAngles=grogyAnble;

		
			Vector3 grogyScale= waterballeffect.transform.localScale;
			grogyScale.x+=grogyspeed;
			grogyScale.y+=grogyspeed;

			if(grogyScale.x<0.9f&&grogyspeed<0)
			{
				grogyspeed*=-1f;
			}
			if(grogyScale.x>1.1f&&grogyspeed>0)
			{
				grogyspeed*=-1f;
			}
			waterballeffect.transform.localScale=grogyScale;

			yield return new WaitForSeconds (0.02f);
		}
	}
	





	/// <summary>
	/// Places the boss by grid cell. x = 640 - 55 * col, so col 3 gives 475. track = row / 3, so
	/// rows 0 to 2 map to track 0. The root is lifted 900 units for the drop-in, and the tween is
	/// reset with zero duration so no old target remains.
	/// </summary>
	public override void SetPosition (int _row, int _col)
	{
		pos = Vector3.zero;
		pos.x = 640-55*_col;
		pos.y = GameManager.Instance.monTrackY[_row];

		moveRootTrans.localPosition = Vector3.up*900f;

		row=_row;
		targetRow=_row;
		targetCol=_col;
		track=_row/3;

		trans.localPosition = pos;
		SetSpriteDepth (false, -1);

		tweenPos.ResetToBeginning ();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0f;
		tweenPos.PlayForward ();

		SetTrackScale (pos);
	}


	/// <summary>
	/// Each loopTime tick advances num. Some states hold on a fixed frame, some frames trigger
	/// effects, and once num passes maxnum the frame wraps to 0 and the state changes to nextState.
	/// </summary>
	protected override IEnumerator AnimationLoop ()
	{
		while (true) {
			yield return new WaitForSeconds(loopTime);
			num++;

			if(state==MonState.DEAD)
			{
				// Dead holds its last frame instead of wrapping.
				if(num>maxnum)num=maxnum;

			}
			if (state == MonState.AIRBORNE)
			{
				// Airborne holds frame 5 in its first phase and frame hitnum in its second.
				if(num>=5 && airboneState==0) num=5;
				if(num>=hitnum && airboneState==1) num=hitnum;
			}

			if(state==MonState.KNOCKBACK&&num>5)
			{
				num=5;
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
			if(state==MonState.JUMP)
			{
				// At frame 7 the jump switches from its animation phase to its move phase.
				// Otherwise it holds frame 7 while jumpAni is false.
				if(jumpAni&&!jumpMove&&num==7){
					jumpAni=false;
					jumpMove=true;
				}
				if(!jumpAni)
				if(num>7)num=7;
			}
			// Wake holds frame 5 until the root is back at the origin.
			if(state==MonState.WAKE&&num>5)
			{
				if(moveRootTrans.localPosition!=Vector3.zero)
				{
					num=5;
				}
			}
			// At attackCheckFrame (8), spawns a bomb 153 units left of the boss on its current
			// track, with a 180 x 90 collider and GetFinalPower(0). If the pool returns -1, no
			// bomb is spawned, but the queued action is still cleared.
			if (state == MonState.ATTACK) {
				if(num==attackCheckFrame)
				{
					if(helloPlayer)
					{
						initattack=true;
					}
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
					if (bulletNum != -1) {
						SetTrack();
						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
						bulletBomb.Init (elemental, attackType, this, trans.localPosition + Vector3.left * 153, Vector3.zero, GameManager.Instance.GetAtlas ("gameobject"), "alpha", 2, 0, true, false, false);
						bulletBomb.SetTargetInfo (bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0), string.Empty, 0, 0);
						bulletBomb.SetOpenCollider();
						bulletBomb.SetTargetTrack (track);
						bulletBomb.SetCollider(new Vector3(0f,0f,0f),new Vector3(180f,90f,1f));
					}
					nextAttack = -1;
					nextAttackComplete = false;
				}
			}
			// Frame 10 of the special attack. Action 1 hits every alive soldier with
			// GetFinalPower(2), stuns each for 2 s, and shakes the screen.
			if(state==MonState.IDLE1)
			{
				if(num==10)
				{
				if(helloPlayer)
				{
					initattack=true;
				}
				switch(nextAttack)
				{
						
				case 1:
					if(helloPlayer)
					{
						initattack=true;
					}
					// Hits are applied over a copied array, so the loop is unaffected if the
					// soldier list changes during Hit.
					BaseUnit [] array1 = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
					GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(array1);
					for (int i=0;i<array1.Length;i++)
					{
						array1[i].GetComponent<BaseUnit>().Hit(elemental,GetFinalPower(2),"Monster","long","p",this,0,false,false,true);
						array1[i].StunSet(2f,true);
					}

					GameManager.Instance.Shake_Game.SetOption(20f,2000f);
					GameManager.Instance.Shake_Game.StartLTopRBottomShake(1f);
					break;
							
							
						
				case -1:
					break;
				}
				nextAttack = -1;
				nextAttackComplete = false;
				}
				}
			// Buff action 3 applies the 10 s boss buff on frame 7 of SKILL3.
			if(state==MonState.SKILL3)
			{
				switch(nextAttack)
				{
				case 3:
					if(num==7)
					{
						AddBuff(UnitBuffType.BOSS_GABBY_BUFF,0,10f,true);
						nextAttack = -1;
						nextAttackComplete = false;
					}
					break;
			}
			}
			// Howl at frame 5. Every alive soldier takes GetFinalPower(0) and a 2 s stun, and a
			// visual bomb spawns with zero power and zero collider. The queued action is cleared
			// here even if it is not 5.
			if(state==MonState.SKILL1&& num == 5)
			{
				switch(nextAttack)
				{
				case 5://howl
					

					BaseUnit [] array1 = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
					GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(array1);
					for (int i=0;i<array1.Length;i++)
					{
						array1[i].Hit(elemental,GetFinalPower(0),"Monster","long","m",this,0,false,false,true);
						array1[i].StunSet(2f,true);
					}
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
					if (bulletNum != -1) {
						SetTrack();
						 bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
					bulletBomb.Init (elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas ("char"), "fra_effect_", 10, 0.05f, true, false, false);
					bulletBomb.SetTargetInfo (bulletNum, "Monster", "NotMonsterFoot", true, 0, string.Empty, 0, 0);
						bulletBomb.SetCloseCollider();
						bulletBomb.SetAniNum(4);
						bulletBomb.SetTurn(string.Empty,180);
						bulletBomb.SetSpritePos(new Vector3(-311,200,0));
						bulletBomb.SetTargetTrack (track);
						bulletBomb.SetCollider(Vector3.zero,Vector3.zero);
					}
					break;
				}
				nextAttack = -1;
				nextAttackComplete = false;
			}
			// Summon at frame 6. nextAttack stays 4 and ChangeSkill2 sets nextState to SKILL2, so
			// the animation re-enters SKILL2 until Hit, seeing isCall, sets nextState to BREATH.
			if(state==MonState.SKILL2&& num == 6)
			{
				switch(nextAttack)
				{
				case 4://re call
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");
					if (bulletNum != -1) {
						searchAttackPos.x = trans.localPosition.x+-130;
						searchAttackPos.y = trans.localPosition.y+76;
						searchAttackPos.z = 0;
						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);
						bulletBomb.Init (elemental, attackType, this, searchAttackPos, searchAttackPos, GameManager.Instance.GetAtlas ("common_effect"), "dead_", 4, 0.05f, true, false, false);
						bulletBomb.SetTargetInfo (bulletNum, "Monster", "NotMonster", true, 0, string.Empty, 0, 0);
						bulletBomb.SetTurn(string.Empty,180);
						bulletBomb.SetCollider(Vector3.zero,Vector3.zero);
					}

						
					// Summons three columns behind the boss, capped at column 17. For example, x =
					// 310 gives (640 - 310) / 55 = 6, so column 9; x = -300 gives 17, and since 20
					// > 18 the result is 17.
					targetCol = (int)((640-trans.localPosition.x) / 55);
					if(targetCol+3>18)
					{
						targetCol=17;
					}
					else
					{
						targetCol=targetCol+3;
					}
					rand = 2;
					// Spawns on row track * 3 + 1, the middle row of the boss's track.
					MonsterManager.Instance.CreateMonster(randMon[rand],(track*3)+1,targetCol,
					                                      MonsterManager.Instance.levelInfo[DataBase.Instance.monNumber[randMon[rand]]]);

				break;
				}
			}
			// When the frame wraps, a pending relocation runs first. A WALK with no walk type then
			// picks one, so ChangeWalk has a target.
			if(num>maxnum)
			{
				num=0;
				SetAttackPossibleInit();
				if(initattack)
				InitAttack(true,-1);

				if(nextState==MonState.WALK&&walktype==-1)
				{ 
					SelectWalkType(-1);
				}
				ChangeState(nextState,false);
			}
			// Frame sprites are named state_frame, for example "walk_3".
			thisSprite.SetSprite(stateStr+"_"+num);
			if(bashSpriteLife)
				bashSprite.SetSprite(stateStr+"_"+num);
		}
	}

	/// <summary>
	/// With hitchar, walks to a random spot: column 2 to 5 (rand 4 gives x = 420) on one of the
	/// four soldier tracks. dirPos is set here and walktype is not -1, so the frame wrap skips
	/// SelectWalkType. Without hitchar, picks a normal walk, excluding egnorewalk.
	/// </summary>
	void InitAttack(bool hitchar, int egnorewalk)
	{   rand = Random.Range( 2, 6);
		rand2 = Random.Range( 0, 4);
		initattack=false;
		SetClearAttack();
		if(hitchar)
		{
			dirPos = new Vector3(640-rand*55,GameManager.Instance.solidierTrackY[rand2],0f);
			walktype=TRACKMOVE_UP;
			findOK=false;
			nextState=MonState.WALK;
		}
		else
		{
			SelectWalkType(egnorewalk);
		}

		ClearEnemy();
		helloPlayer=false;
	}
	/// <summary>
	/// First half of action 1: a wind-up, then IDLE1 plays the strike, then BREATH.
	/// </summary>
	public override bool ChangeIdle0()
	{
		ChangeStateInit ();
		stateStr = "specialidle";
		maxnum = swingidlenum;
		SetStop (true);
		nextState = MonState.IDLE1;
		return true;
	}
	public override bool ChangeIdle1()
	{
		ChangeStateInit ();
		stateStr = "specialattack";
		maxnum = swingnum;
		SetStop (true);
		nextState = MonState.BREATH;
		return true;
	}

	/// <summary>
	/// Guard action 6. Stays in IDLE2 until FinishDontHit, after 5 s, clears isDontHit and points
	/// nextState back to BREATH.
	/// </summary>
	public override bool ChangeIdle2()
	{
		ChangeStateInit ();
		stateStr = "defence";
		maxnum = defencenum;
		SetStop (true);
		Invoke ("FinishDontHit",5f);
		nextState = MonState.IDLE2;
		return true;
	}
	void FinishDontHit()
	{
		isDontHit = false;
	
		nextAttack = -1;
		nextAttackComplete = false;
		nextState = MonState.BREATH;
	}
	/// <summary>
	/// Action 7. Runs to dirPos at five times walking speed with the knockback collider on, then
	/// RunBack and FinishRun return to BREATH.
	/// </summary>
	public override bool ChangeRun ()
	{
		if (state == MonState.CHAOS
		    || state == MonState.JUMP
		    || state == MonState.AIRBORNE
		    || state == MonState.WAKE
		    || state == MonState.KNOCKBACK
		    || state == MonState.WATERBALL
		    || state == MonState.STUN
		    || state == MonState.ICICLE) {
			return false;
		}
		
		ChangeStateInit ();
		stateStr = "run";
		maxnum = runnum;
		nextState = MonState.RUN;
		findOK = false;
		knockCol.enabled = true;
		SetTweenPos (true);
		BashScaleUp ();
		nextAttack = -1;
		nextAttackComplete = false;
		return true;
	}
	/// <summary>
	/// Action 2 loops in SKILL0 and heals 1% of maxhp at once and every 3 s until a hit cancels it;
	/// with maxhp 10000 that is 100 per tick. Any other queued code plays one drink and returns to
	/// BREATH.
	/// </summary>
	public override bool ChangeSkill0 ()	// ~drink
	{
	if (state == MonState.CHAOS
	    || state == MonState.JUMP
	    || state == MonState.AIRBORNE
	    || state == MonState.WAKE
	    || state == MonState.KNOCKBACK
	    || state == MonState.WATERBALL
	    || state == MonState.STUN
	    || state == MonState.ICICLE) {
		return false;
	}
		
		ChangeStateInit ();
		stateStr = "drink";
		maxnum = drinknum;
		nextState = MonState.BREATH;

		if (nextAttack == 2) {
			nextState = MonState.SKILL0;
			isOneDring = true;

			OneDrinkHeal();
		}
		SetStop (true);

		BashScaleUp ();
		return true;
	}
	/// <summary>
	/// Buff action 3. The buff itself is applied on frame 7 by AnimationLoop.
	/// </summary>
	public override bool ChangeSkill3 ()
	{
	if (state == MonState.CHAOS
	    || state == MonState.JUMP
	    || state == MonState.AIRBORNE
	    || state == MonState.WAKE
	    || state == MonState.KNOCKBACK
	    || state == MonState.WATERBALL
	    || state == MonState.STUN
	    || state == MonState.ICICLE) {
		return false;
	}
		
		ChangeStateInit ();
		stateStr = "specialidle";
		maxnum = swingidlenum;
		nextState = MonState.BREATH;
		SetStop (true);
		BashScaleUp ();
		return true;
	}
	void OneDrinkHeal()
	{
		Heal (maxhp * 0.01f);
		Invoke ("OneDrinkHeal",3f);
	}
	/// <summary>
	/// Howl action 5. Its damage is applied on frame 5 by AnimationLoop.
	/// </summary>
	public override bool ChangeSkill1()	// ~Special Attack
	{		

	if (state == MonState.CHAOS
	    || state == MonState.JUMP
	    || state == MonState.AIRBORNE
	    || state == MonState.WAKE
	    || state == MonState.KNOCKBACK
	    || state == MonState.WATERBALL
	    || state == MonState.STUN
	    || state == MonState.ICICLE) {
		return false;
	}
		ChangeStateInit ();
		stateStr = "howling";
		maxnum = crynum;
		nextState = MonState.BREATH;
		SetStop (true);
		BashScaleUp ();
		return true;
	}	
	/// <summary>
	/// Summon action 4. It keeps looping, because nextState is SKILL2.
	/// </summary>
	public override bool ChangeSkill2 ()	// ~monster_add
	{
	if (state == MonState.CHAOS
	    || state == MonState.JUMP
	    || state == MonState.AIRBORNE
	    || state == MonState.WAKE
	    || state == MonState.KNOCKBACK
	    || state == MonState.WATERBALL
	    || state == MonState.STUN
	    || state == MonState.ICICLE) {
		return false;
	}
		ChangeStateInit ();
		stateStr = "hor";
		maxnum = recallnum;
		nextState = MonState.SKILL2;

		SetStop (true);
		BashScaleUp ();



		return true;
	}	



	/// <summary>
	/// Tweens toward the dirPos chosen earlier by SelectWalkType or InitAttack. PlayNextPattern
	/// runs on arrival.
	/// </summary>
	public override bool ChangeWalk()
	{
		ChangeStateInit ();
		stateStr = "walk";
		maxnum = walknum;
		knockCol.enabled = false;
		nextState = MonState.WALK;
		SetTweenPos (false);
		nextAttack = -1;
		nextAttackComplete = false;
		SetTrack ();
		SetSpriteDepth (false, -1);
		
		return true;
	}
	/// <summary>
	/// Clamps the target x to the range -350 to gate x - 60, faces the boss toward it, and sets the
	/// duration to distance / speed (divided by 5 extra when running), with at least 0.3 s. For
	/// example, 300 units at speed 100 takes 3 s walking and 0.6 s running.
	/// </summary>
	void SetTweenPos(bool isRun)
	{
		if (dirPos.x < -350) {
			dirPos.x = -350;
		}else if(dirPos.x > GameManager.Instance.gateXpos[track]-60)
		{
			dirPos.x=GameManager.Instance.gateXpos[track]-60;
		}

		moveRot.ResetToBeginning ();
		moveRot.from = Vector3.zero;
		// Moving right flips the boss 180 degrees around y and mirrors the knockback collider to
		// match.
		if (trans.localPosition.x < dirPos.x) {
			moveRot.to = new Vector3(0f,-180f,0f);
			knockScript.SetRotate(true);
		} else {
			moveRot.to = Vector3.zero;
			knockScript.SetRotate(false);
		}
		moveRot.duration = 0;
		moveRot.PlayForward ();


		tempf = Vector3.Distance (trans.localPosition, dirPos);
		if (isRun) {
			tempf = tempf / (speed * 5);
		}else
		{
			tempf = tempf / (speed);
		}
		if (tempf < 0.3f)
			tempf = 0.3f;
		pos = trans.localPosition;



		tweenPos.ResetToBeginning ();
		tweenPos.from = pos;
		tweenPos.to = dirPos;
		tweenPos.duration = tempf;
		tweenPos.eventReceiver = gameObject;
		if (!isRun) {
			tweenPos.callWhenFinished = "PlayNextPattern";}
		else
		{
			tweenPos.callWhenFinished="RunBack";
		}
		tweenPos.PlayForward ();
		// Already at the target, so the next pattern starts now rather than after the minimum
		// tween.
		if (pos == dirPos) {
			walktype=-1;
			PlayNextPattern();
		}
	}
	/// <summary>
	/// Second leg of a run: returns to rushPos at three times speed, with at least 0.5 s, then
	/// FinishRun queues BREATH.
	/// </summary>
	void RunBack()
	{
		moveRot.ResetToBeginning ();
		moveRot.from = Vector3.zero;
		if (trans.localPosition.x < rushPos.x) {
			moveRot.to = new Vector3(0f,-180f,0f);
			knockScript.SetRotate(true);
		} else {
			moveRot.to = Vector3.zero;
			knockScript.SetRotate(false);
		}
		moveRot.duration = 0;
		moveRot.PlayForward ();
		tempf = Vector3.Distance (trans.localPosition, rushPos);
		tempf = tempf / (speed * 3);

		if (tempf < 0.5f)
			tempf = 0.5f;
		pos = trans.localPosition;
		
		tweenPos.ResetToBeginning ();
		tweenPos.from = pos;
		tweenPos.to = rushPos;
		tweenPos.duration = tempf;
		tweenPos.eventReceiver = gameObject;
		tweenPos.callWhenFinished = "FinishRun";
		tweenPos.PlayForward ();


	}
	void FinishRun()
	{
		nextAttack = -1;
		nextAttackComplete = false;
		nextState = MonState.BREATH;
	}
	/// <summary>
	/// Only reacts during the skill ping window (bashping). Then it plays the hit animation,
	/// cancels the current plan, and adds 20 to the weak gauge. Otherwise it returns false and no
	/// hit animation plays.
	/// </summary>
	public override bool ChangeHit()
	{
		if (state == MonState.JUMP 
		    || state == MonState.AIRBORNE 
		    || state == MonState.WAKE
		    || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL 
		    || state == MonState.STUN
		    || state == MonState.ICICLE) {
			return false;
		}

			if (bashping ) {

				ChangeStateInit ();
				base.ChangeHit ();
				stateStr = "hit";
				maxnum = hitnum;
				SetStop (true);
				StopSkillPing ();
				SetClearAttack ();
				SetClearWalk ();
				nextState = MonState.WAKE;
				weakHP+=20f;
				GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP,weakMax);
				return true;
			}
		return false;
	}

	/// <summary>
	/// Slows the frame rate to 0.1 s and disables the body collider. AnimationLoop holds the last
	/// frame.
	/// </summary>
	public override bool ChangeDead()
	{
		ChangeStateInit ();
		stateStr = "dead";
		
		maxnum = deadnum;
		SetStop (true);
		StopSkillPing ();


		SetClearAttack ();
		SetClearWalk ();
		loopTime = 0.1f;
		bodyCollider.enabled = false;
		return true;
	}
	public override bool ChangeAttack()
	{
		if (state == MonState.JUMP 
		    || state == MonState.AIRBORNE 
		    || state == MonState.WAKE
		    || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL 
		    || state == MonState.STUN
		    || state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit ();
		stateStr = "attack";
		maxnum = attacknum;

		SetStop (true);
		nextState = MonState.BREATH;
		return true;
	}
	/// <summary>
	/// Resets facing, disables the knockback collider, and clears and disables the tween, so a
	/// pending PlayNextPattern, RunBack or FinishRun call does not fire.
	/// </summary>
	void SetStop(bool isRotationInit, string _funcName="")
	{
		if (isRotationInit) {

			moveRot.ResetToBeginning ();
			moveRot.from = Vector3.zero;
			moveRot.to = Vector3.zero;
			moveRot.duration = 0f;
			moveRot.PlayForward ();	
			knockScript.SetRotate(false);
		}
		knockCol.enabled = false;
		CancelInvoke ("PlayNextPattern");
		tweenPos.callWhenFinished = string.Empty;
		tweenPos.enabled = false;
	}


	/// <summary>
	/// Clearing walktype makes the next walk choose a fresh type.
	/// </summary>
	public override bool ChangeBreath()
	{
		ChangeStateInit ();
		stateStr = "breath";
		maxnum = breathnum;
		SetStop (true);
		walktype = -1;
		nextState = MonState.BREATH;
		return true;
	}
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
	/// Groggy state when the weak gauge is full. The gauge resets to 0, the effect spins, and
	/// FinishHold runs after 5 s. Hit triples damage while in HOLD.
	/// </summary>
	public override bool ChangeHold()
	{
		if (state == MonState.JUMP 
		    || state == MonState.AIRBORNE 
		    || state == MonState.WAKE
		    || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL 
		    || state == MonState.STUN
		    || state == MonState.ICICLE) {
			return false;
		}
		ChangeStateInit ();
		stateStr = "defence";
		maxnum = defencenum;
		nextState = MonState.HOLD;
		SetStop (true);
		StopSkillPing ();
		SetClearAttack ();
		SetClearWalk ();
		weakHP=0f;
		GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP,weakMax);
		
		Invoke ("FinishHold",5f);

		StartCoroutine("GrogyAni");
		return true;
	}

	/// <summary>
	/// A boss that died during the hold is left alone. Otherwise it starts a new walk that is never
	/// FORWARD (type 1).
	/// </summary>
	void FinishHold()
	{
		StopCoroutine("GrogyAni");
		waterballeffect.gameObject.SetActive (false);
		if (state == MonState.DEAD)
			return;
		SetClearAttack ();
		SetClearWalk ();
		SelectWalkType (1);
	}
	/// <summary>
	/// Same rule as ChangeHit: only reacts during bashping and adds 20 to the weak gauge.
	/// </summary>
	public override bool ChangeKnockBack()
	{
		if (state == MonState.JUMP 
		    || state == MonState.AIRBORNE 
	    || state == MonState.WAKE
	    || state == MonState.KNOCKBACK 
	    || state == MonState.WATERBALL 
	    || state == MonState.STUN
	    || state == MonState.ICICLE) {
		return false;
	}
		if (bashping) {
			base.ChangeKnockBack ();
			ChangeStateInit ();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop (true);
			StopSkillPing ();
			SetClearAttack ();
			SetClearWalk ();
			nextState = MonState.WAKE;
			weakHP+=20f;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP,weakMax);
			return true;
		}
		return false;
	}
	/// <summary>
	/// Same rule as ChangeHit, and also starts the airborne movement coroutine.
	/// </summary>
	public override bool ChangeAirborne()
	{
		if (state == MonState.JUMP 
		    || state == MonState.AIRBORNE 
		    || state == MonState.WAKE
		    || state == MonState.KNOCKBACK 
		    || state == MonState.WATERBALL 
		    || state == MonState.STUN
		    || state == MonState.ICICLE) {
			return false;
		}
		if (bashping) {
			base.ChangeAirborne();
			ChangeStateInit ();
			stateStr = "hit";
			maxnum = hitnum;
			SetStop (true);
			StopSkillPing ();
			SetClearAttack ();
			SetClearWalk ();
			nextState = MonState.WAKE;
			weakHP+=20f;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP,weakMax);
			StartCoroutine ("AirboneMove");
			return true;
		}
		return false;
	}
	/// <summary>
	/// The boss cannot be stunned, frozen by icicle or trapped in a water ball.
	/// </summary>
	public override bool ChangeStun() {
		return false;
	}
	public override bool ChangeIcicle() {
		return false;
	}
	public override bool ChangeWaterBall() {
		return false;
	}


	/// <summary>
	/// Refuses to enter WAKE while already waking.
	/// </summary>
	public override bool ChangeWake ()
	{
		if (state == MonState.WAKE) {
			return false;
		}
		
		base.ChangeWake ();
		ChangeStateInit ();
		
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
		ClearEnemy ();
	}


	/// <summary>
	/// BREATH is the decision point. A full weak gauge goes to HOLD. With no queued action, the
	/// player in reach triggers ATTACK, no enemy and no skill set starts a walk, and anything else
	/// calls SelectAttack. A queued code starts its state only once bashping is false, so the skill
	/// ping window ends first.
	/// </summary>
	void Update()
	{
		BaseUpdate ();
		switch (state) {
		case MonState.BREATH:
			if(weakHP>=weakMax)
			{
				ChangeState(MonState.HOLD,false);
			}
			else
			{
				if(nextAttack==-1)
				{
					if(helloPlayer)
					{
						ChangeState(MonState.ATTACK,false);
					}
					else
					{
				if(enemy==null
				   &&nowSkillSet==-1)
				{
					SelectWalkType(-1);
				}
				else
				{
					SelectAttack();
				}
					}
				}
				else
				{
					if(nextAttack==0)
					{
						if(!bashping)
						{
							ChangeState(MonState.ATTACK,false);
						}
					}
					else if(nextAttack==1)
					{
						if(!bashping)
						{
							ChangeState(MonState.IDLE0,false);
						}
					}
					else if(nextAttack==2)
					{
						if(!bashping)
						{
							ChangeState(MonState.SKILL0,false);
						}
					}
					else if(nextAttack==3)
					{
						if(!bashping)
						{
							ChangeState(MonState.SKILL3,false);
						}
					}
					else if(nextAttack==4)
					{
						if(!bashping)
						{
							isCall=true;
							ChangeState(MonState.SKILL2,false);
						}
					}
					else if(nextAttack==5)
					{
						if(!bashping)
						{
							ChangeState(MonState.SKILL1,false);
						}
					}
					else if(nextAttack==6)
					{
						if(!bashping)
						{
							isDontHit=true;
							ChangeState(MonState.IDLE2,false);
						}
					}
					else if(nextAttack==7)
					{
						if(!bashping)
						{
							// Saves the start point, then runs 220 units left, clamped at -350.
							// Here targetCol holds an x coordinate: x = -200 gives -420, clamped
							// to -350.
							rushPos=trans.localPosition;
							targetCol = (int)(trans.localPosition.x - 220);
							if(targetCol<-350)
							{
								targetCol=-350;
							}
							dirPos = new Vector3(targetCol,trans.localPosition.y,0);
							ChangeState(MonState.RUN,false);
						}
					}
				}
			}
			break;
		// The run can cross tracks, so the track, draw depth and knockback track are updated every
		// frame.
		case MonState.RUN:
			SetTrack();
			SetSpriteDepth (true, -1);
			knockScript.track=track;
			break;
		case MonState.WALK:
			// Only vertical walks change track. Any walk ends in BREATH once an action is queued
			// or the player is in reach.
			if(walktype==TRACKMOVE_UP||walktype==TRACKMOVE_DOWN)
			{
				SetTrack ();
			}
			if(weakHP>=weakMax)
			{
				ChangeState(MonState.HOLD,false);
			}
			else
			{	if(nextAttack!=-1)
				{
					ChangeState(MonState.BREATH,false);
				}
				else if(helloPlayer)
				{
					ChangeState(MonState.BREATH,false);
				}
			}



			break;
		case MonState.SHOW:
			// Lowers the root at 2000 units per second times gameTimeScale. From 900 units that
			// takes about 0.45 s at scale 1, and landing starts the first walk.
			if(!isAround)
			{
				tempPos=moveRootTrans.localPosition;
				tempPos.y-=2000f*Time.deltaTime*GameManager.Instance.gameTimeScale;
				if(tempPos.y<=0)
				{
					tempPos.y=0;
					isAround=true;
					GameManager.Instance.dontTouch=false;
					SelectWalkType(-1);
				}
				moveRootTrans.localPosition=tempPos;
			}
			break;
		}
	}
	/// <summary>
	/// Tween finish callback. findOK lets CheckAttack pick an action from BREATH.
	/// </summary>
	void PlayNextPattern()
	{
		if (state == MonState.DEAD)
			return;

		SetTrack();
		SetClearWalk ();
		findOK = true;
		ChangeState (MonState.BREATH, false);
	}
	/// <summary>
	/// Rerolls until the walk type is neither egnorewalk nor the previous one. BACKWARD is also
	/// rerolled when tempf is at or past the track's gate x.
	/// </summary>
	void SelectWalkType(int egnorewalk=-1)
	{
		skillingCount=0;
		nowSkillSet=-1;
		while(true)
		{
		walktype = Random.Range (0, MAXWALK);

		if(walktype==egnorewalk||walktype==beforeWalk)
			{
				continue;
			}
			
		if(walktype==BACKWARD)
			{

				if(tempf>=GameManager.Instance.gateXpos[track])
				{
					// Marks BACKWARD as the previous type, so the reroll loop cannot pick it
					// again.
					beforeWalk=BACKWARD;
				continue;
				}
			}
			break;
		}

		beforeWalk=walktype;

		findOK = false;
		switch (walktype) {
		// Walks to x = -350 with findOK already true, so an action can interrupt the walk.
		case FORWARD:
			viewBack=false;
			findOK = true;
			tempf = -350;
			dirPos = new Vector3 (tempf, trans.localPosition.y, 0);
			walkPos = dirPos;
			walktype = FORWARD;
			state=MonState.NONE;
			ChangeState(MonState.WALK,false); 
			break;
		case BACKWARD:
			viewBack=true;
			
			// Walks 220 units right, capped at the gate: x = 100 with gate 250 gives 320, capped
			// to 250.
			tempf = trans.localPosition.x+220;
			if(tempf>GameManager.Instance.gateXpos[track])
			{
				tempf=GameManager.Instance.gateXpos[track];
			}
			dirPos=new Vector3(tempf,trans.localPosition.y,0);
			walkPos=dirPos;
			walktype = BACKWARD;
			state=MonState.NONE;
			ChangeState(MonState.WALK,false); 
			break;
		case TRACKMOVE_UP:
			viewBack=false;
			// Up means track - 1, except that track 0 goes to 1. For example, track 2 goes to 1.
			if(track ==0)
			{
				targetTrack = track+1;
			}
			else if(track == 3)
			{
				targetTrack = track-1;
			}
			else
			{
				targetTrack = track-1;
			}
			tempf = GameManager.Instance.solidierTrackY[targetTrack];	
			dirPos = new Vector3 (trans.localPosition.x, tempf, 0);

			
			walktype = 2;
			state=MonState.NONE;
			ChangeState(MonState.WALK,false); 
			break;
		case TRACKMOVE_DOWN:
			viewBack=false;
			// Down means track + 1, except that track 3 goes to 2. For example, track 2 goes to 3.
			if(track ==0)
			{
				targetTrack = track+1;
			}
			else if(track == 3)
			{
				targetTrack = track-1;
			}
			else
			{
				targetTrack = track+1;
			}
			tempf = GameManager.Instance.solidierTrackY[targetTrack];	
			dirPos = new Vector3 (trans.localPosition.x, tempf, 0);

			
			walktype = 3;
			state=MonState.NONE;
			ChangeState(MonState.WALK,false); 
			break;
		}
	}
	/// <summary>
	/// Steps through the current skill set. With {RUN,0,1,DONTHIT}, successive calls queue 7, 0, 1
	/// and 6. The fifth call passes the end, clears the set and starts a non-FORWARD walk through
	/// InitAttack.
	/// </summary>
	void SelectAttack ()
	{
		if (nowSkillSet != -1) {
			skillingCount++;
			if(skillingCount>skillSetList[nowSkillSet].Length-1)
			{
				skillingCount=0;
				nowSkillSet=-1;
				nextAttack=-1;
				nextAttackComplete=false;
			
				InitAttack(false,1);
				return;
			}
			else
			{
			
				nextAttack=skillSetList[nowSkillSet][skillingCount];
			}
		}

		// A new set is drawn only when none is active and nothing is queued. A howl or summon
		// queued by Hit sets nextAttackComplete, so it skips this draw.
		if (nowSkillSet == -1&&!nextAttackComplete) {
			rand = Random.Range (0, skillSetList.Count);
			nowSkillSet = rand;
			nextAttack=skillSetList[nowSkillSet][skillingCount];
			
			// Opens the skill ping window. BREATH waits for it to end before starting the queued
			// action.
			SetSkillPing (13, MonState.BREATH);
			nextAttackComplete=true;
		}

		if (nextAttack != -1) {
			ChangeState (MonState.BREATH, false);
		}
	}
	/// <summary>
	/// Stops the tween in place and picks an action, but only once findOK is set.
	/// </summary>
	protected override void CheckAttack()
	{
		if(findOK)
		{
			tweenPos.enabled = false;
			SelectAttack();
		}
	}

	/// <summary>
	/// Damage entry. Guard ignores every hit, and a summon makes the first hit end the summon with
	/// no damage taken. A drink heal is cancelled, but that hit still deals damage.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker,
	                         float _tempReduce,bool _egnoredef ,bool _egnoremdef, bool _isBansa = true)
	{
		if(isDontHit)
		{
			return;
		}

		if(isCall)
		{
			isCall=false;
			nextAttack=-1;
			nextAttackComplete=true;
			nextState=MonState.BREATH;
			return;
		}
		if(isOneDring)
		{
			isOneDring=false;
			nextAttack=-1;
			nextAttackComplete=true;
			nextState=MonState.BREATH;
			CancelInvoke("OneDrinkHeal");
		}
		nowHP = hp;
		// Damage is tripled while groggy.
		if (state == MonState.HOLD) {
			_damage*=3f;
		}
		// During the ping window, an element that counters the boss's element closes the window
		// and adds 20 to the weak gauge: AIR beats EARTH, EARTH beats WATER, FIRE beats AIR and
		// WATER beats FIRE.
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
				weakHP+=20f;
				GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP,weakMax);
			}

		} else {
			// When idle, each hit has a 10% chance to queue a howl (10 s cooldown), then a
			// separate 10% chance to queue a summon (3 s cooldown). If both rolls succeed, the
			// summon replaces the howl.
			if(nowSkillSet==-1&&nextAttack==-1)
			{
				rand = Random.Range (0, 100);
				if(rand<10&&skillcool_cry)
				{
					nextAttack=5;
					nextAttackComplete=true;
					skillcool_cry=false;
					Invoke("SkillCool_Cry",10);
				}
				rand = Random.Range (0, 100);
				if(rand<10&&skillcool_call)
				{
					nextAttack=4;
					nextAttackComplete=true;
					skillcool_call=false;
					Invoke("SkillCool_Call",3);
				}
			}
		}


		base.Hit (elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce,_egnoredef,_egnoremdef,_isBansa);
		// Reports the hp actually lost: hp going from 5000 to 4700 reports 300.
		GameManager.Instance.EnemyHit (nowHP-hp);
	}
	void SkillCool_Cry()
	{
		skillcool_cry=true;
	}
	void SkillCool_Call()
	{
		skillcool_call=true;
	}
}
