/*
 * Runs a shield elemental soldier along its track to a target X, makes it attack there, and then
 * leaves it idle. OnceInit wires sprite collections and the clickable soul-stone box. Init resets
 * rune-driven state, clamps the rune stats and starts the alchemy stone timer. Update moves the
 * unit in WALK and switches to ATTACK on arrival. AnimationLoop advances frames, and at attack
 * frame 10, with the run-shield rune equipped, it spawns a bomb bullet. After that run-shield
 * attack, isRunShieldUse blocks further attacks and walking until Init runs again.
 */
using UnityEngine;
using System.Collections;

public class Solidier_ShieldElemental : BaseSolidier
{
	/// <summary>
	/// Destination x on the track. Player units move rightward until they reach it and AI units
	/// move leftward; then they attack. Set through SetTargetX.
	/// </summary>
	float targetX;

	/// <summary>
	/// Holder for the alchemy soul stone. It starts hidden, CreateStone shows it, and ClickItemBox
	/// hides it again.
	/// </summary>
	GameObject itemBox;
	tk2dSprite itemSprite;
	tk2dSprite boxSprite;

	/// <summary>
	/// Set by ChangeAttack only when the run-shield rune is equipped. While true, ChangeAttack
	/// refuses and Update keeps the unit in IDLE0. Only Init clears it.
	/// </summary>
	bool isRunShieldUse = false;

	/// <summary>
	/// Multiplier on walk speed: 1 normally, 5 with the run-shield rune. For example, speed 10 at
	/// game time scale 1 covers 50 units per second.
	/// </summary>
	float runshieldSpeed = 1f;

	/// <summary>
	/// Element of the stone currently shown. ClickItemBox compares it with the types of the
	/// equipped pets.
	/// </summary>
	string stoneType;

	Bullet_Bomb bulletBomb;

	/// <summary>
	/// Gate index used instead of track when ChangeDead removes the unit in aibattle, or in
	/// infinity for player units. Set through SetMyGateNum.
	/// </summary>
	int myAIBattleGateNum;

	/// <summary>
	/// Cached types of pet slots 0 and 1. An empty slot keeps whatever value it held before, or
	/// null if it was never filled.
	/// </summary>
	string[] petType = new string[2];

	string temprunename;

	Bullet_Meteo bulletMeteo;

	/// <summary>
	/// Runs once per object. It switches every material of this unit's shared sprite collection to
	/// the blend vertex color shader and gives the collection to both sprites. It also sets frame
	/// counts and sizes, routes item box input to ClickItemBox, and leaves the object inactive.
	/// </summary>
	public override void OnceInit ()
	{
		base.OnceInit ();

		callCheckEnemy = true;
		searchXvalue = 120f;
		
		airType = "short";
		tribeType = UnitTribe.ELEMENTAL;
		attackLength = "short";
		
		monNameStr = "shieldelemental";
		for(int i=0;i< DataBase.Instance.gameCollect["solidier_"+monNameStr].materials.Length;i++)
		{
			DataBase.Instance.gameCollect["solidier_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["solidier_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["solidier_"+monNameStr];

		knockNextState = MonState.WALK;
		attackCheckFrame = 5;

		walknum = 15;
		hitnum = 10;
		attacknum = 21;
		idlenum = 14;

		spriteWidth = 68;
		spriteHeight = 104;
		
		// thisSprite is looked up again from moveRoot's "sprite" child after the collection was
		// assigned through the earlier reference.
		thisSprite = moveRoot.transform.Find ("sprite").GetComponent <tk2dSprite> ();
		
		itemBox = moveRoot.transform.Find ("item_back").gameObject;
		boxSprite = itemBox.GetComponent <tk2dSprite> ();

		itemSprite = itemBox.transform.Find ("item_img").GetComponent <tk2dSprite>();

		// Both click and release call ClickItemBox. The activeSelf check there hides the box on
		// the first call, so the second call does nothing.
		itemBox.GetComponent <tk2dUIItem> ().SendMessageOnClickMethodName = "ClickItemBox";
		itemBox.GetComponent <tk2dUIItem> ().SendMessageOnUpMethodName = "ClickItemBox";

		itemBox.SetActive (false);

		deadPos = new Vector3 (10f, 43f, 0);
		width = 156;
		height = 169;

		SetSolidierNum ();
		gameObject.SetActive (false);
	}

	public override void Init ()
	{
		base.Init ();

		initSkillHit = false;

		initloopTime = 0.05f;
		isRunShieldUse = false;
		
		runshieldSpeed = 1f;

		// The faster run speed belongs with the run-shield charge, which ends in the bomb attack
		// in AnimationLoop.
		if (IsEquipRune (RUNELIST.SH_RUNSHIELD.ToString ())) {
			runshieldSpeed = 5f;
		}

		// RuneStatCheck fills the rune percentages, and each one below is clamped to a symmetric
		// range. For example, runepower_per 0.8 becomes 0.6 and -0.9 becomes -0.6.
		RuneStatCheck ();

		// output 제한
		if (runepower_per > 0.6f)
			runepower_per = 0.6f;
		if (runepower_per < -0.6f)
			runepower_per = -0.6f;
		
		if (rune_hp_per > 0.45f)
			rune_hp_per = 0.45f;
		if (rune_hp_per < -0.45f)
			rune_hp_per = -0.45f;
		
		
		if (rune_def_per > 0.5f)
			rune_def_per = 0.5f;
		if (rune_def_per < -0.5f)
			rune_def_per = -0.5f;

		if (rune_mdef_per > 0.5f)
			rune_mdef_per = 0.5f;
		if (rune_mdef_per < -0.5f)
			rune_mdef_per = -0.5f;
		
		if (rune_movespeed_per > 0.6f)
			rune_movespeed_per = 0.6f;
		if (rune_movespeed_per < -0.6f)
			rune_movespeed_per = -0.6f;
		
		if (rune_attackterm_per > 0.4f)
			rune_attackterm_per = 0.4f;
		if (rune_attackterm_per < -0.4f)
			rune_attackterm_per = -0.4f;
		
		
		if (rune_ppass_per > 0.5f)
			rune_ppass_per = 0.5f;
		if (rune_ppass_per < -0.5f)
			rune_ppass_per = -0.5f;

		if (rune_mpass_per > 0.5f)
			rune_mpass_per = 0.5f;
		if (rune_mpass_per < -0.5f)
			rune_mpass_per = -0.5f;
		
		// 특유 능력치 제어
		if (elemental_damage_add_per > 0.7f)
			elemental_damage_add_per = 0.7f;
		if (elemental_damage_add_per < -0.7f)
			elemental_damage_add_per = -0.7f;
		
		// 원소피해량 감소
		if (elemental_damage_minus_per > 0.55f)
			elemental_damage_minus_per = 0.55f;
		if (elemental_damage_minus_per < -0.55f)
			elemental_damage_minus_per = -0.55f;
		
		//더블어택
		if (rune_socket_doubleattack_per > 0.6f)
			rune_socket_doubleattack_per = 0.6f;
		if (rune_socket_doubleattack_per < -0.6f)
			rune_socket_doubleattack_per = -0.6f;
		
		//더블생산
		if (rune_socket_doublecall_per > 0.2f)
			rune_socket_doublecall_per = 0.2f;
		if (rune_socket_doublecall_per < -0.2f)
			rune_socket_doublecall_per = -0.2f;
		
		//반사
		if (rune_socket_bansa_per > 0.25f)
			rune_socket_bansa_per = 0.25f;
		if (rune_socket_bansa_per < -0.25f)
			rune_socket_bansa_per = -0.25f;
		
		//흡혈
		if (rune_socket_blood_per > 0.6f)
			rune_socket_blood_per = 0.6f;
		if (rune_socket_blood_per < -0.6f)
			rune_socket_blood_per = -0.6f;
		
		//회복
		if (rune_socket_heal_per > 0.1f)
			rune_socket_heal_per = 0.1f;
		if (rune_socket_heal_per < -0.1f)
			rune_socket_heal_per = -0.1f;

		// Only a positive heal stat starts the heal timer, which first fires after 3 s and then
		// every 3 s.
		if (rune_socket_heal_per > 0)
			InvokeRepeating ("RuneSocketHeal", 3f, 3f);

		// Only player units get soul stones. The first stone appears after the alchemy rune's
		// cooltime.
		if (!isAI) {
			// 연금술사
			if (IsEquipRune (RUNELIST.SH_ALCHEMY.ToString ())) {
				Invoke ("CreateStone", DataBase.Instance.runeInfoList [RUNELIST.SH_ALCHEMY.ToString ()].cooltime);
			}		
		}

		// Floors applied after the rune adjustments: maxhp and power at least 1, speed at least
		// 10, attack term at least 0.5. Each floor also resets the live value, so a maxhp floor
		// refills hp to 1.
		if (maxhp < 1) {
			maxhp = 1;
			hp = maxhp;
		}

		if (beforepower < 1) {
			beforepower = 1;
			power = beforepower;
		}

		if (beforespeed < 10) {
			beforespeed = 10;
			speed = 10;
		}

		if (beforeAttackTerm < 0.5f) {
			beforeAttackTerm = 0.5f;
			attackTerm = 0.5f;
		}
		
		thisSprite.color = Color.white;
	}

	/// <summary>
	/// While the NOSKILL buff is active, it retries every 0.5 s instead of showing the box.
	/// Random.Range with int bounds excludes 4, so rand is 0 to 3 and every case below is reached.
	/// </summary>
	void CreateStone ()
	{
		if (IsBuff (UnitBuffType.NOSKILL)) {
			Invoke ("CreateStone", 0.5f);
			return;
		}

		itemBox.SetActive (true);

		rand = Random.Range (0, 4);
		switch (rand) {
		case 0:
			stoneType = "air";
			itemSprite.SetSprite ("soulstone_air");
			break;

		case 1:
			stoneType = "earth";
			itemSprite.SetSprite ("soulstone_earth");
			break;

		case 2:
			stoneType = "fire";
			itemSprite.SetSprite ("soulstone_fire");
			break;

		case 3:
			stoneType = "water";
			itemSprite.SetSprite ("soulstone_water");
			break;
		}
	}

	/// <summary>
	/// Consumes the shown stone. A pet whose type matches the stone is initialised and gets a skill
	/// count. If both pets match, both fire.
	/// </summary>
	void ClickItemBox ()
	{
		if (itemBox.activeSelf) {
			itemBox.SetActive (false);

			// Pet types are read on every click, so a pet changed between stones is picked up.
			if (SaveLoadManager.Instance.GetEquipPet (0) != string.Empty) {
				petType [0] = SaveLoadManager.Instance.GetPetType (SaveLoadManager.Instance.GetEquipPet (0));
			}
			if (SaveLoadManager.Instance.GetEquipPet (1) != string.Empty) {
				petType [1] = SaveLoadManager.Instance.GetPetType (SaveLoadManager.Instance.GetEquipPet (1));
			}
			if (stoneType == petType [0]) {
				GameManager.Instance.petMng.PetInit (0);
				GameManager.Instance.petMng.AddSkillCount (0);
			}
			if (stoneType == petType [1]) {
				GameManager.Instance.petMng.PetInit (1);
				GameManager.Instance.petMng.AddSkillCount (1);
			}
	
			// 연금술사
			if (!isAI) {
				// Schedules the next stone. The box becomes active only through CreateStone, so
				// each click leads to at most one new stone.
				Invoke ("CreateStone", DataBase.Instance.runeInfoList [RUNELIST.SH_ALCHEMY.ToString ()].cooltime);
			}
		}
	}

	/// <summary>
	/// Heals 3% of maxhp every 5 s, for example 6 hp per tick at maxhp 200. Under NOSKILL it skips
	/// the heal and checks again after 0.5 s.
	/// </summary>
	void Recorvery ()
	{
		if (!IsBuff(UnitBuffType.NOSKILL))
		{
			Heal (maxhp * 0.03f);
			Invoke ("Recorvery", 5f);
		}
		else
			Invoke ("Recorvery", 0.5f);
	}
	
	/// <summary>
	/// Each loopTime tick advances num. Crowd-control states hold frame 5, airborne holds frame 5
	/// or hitnum depending on airboneState, and WAKE holds frame 5 until moveRoot returns to its
	/// origin.
	/// </summary>
	protected override IEnumerator AnimationLoop ()
	{
		thisSprite.SetSprite (stateStr + "_" + num);
		thisSprite.gameObject.SetActive (true);

		while (true) {
			yield return new WaitForSeconds (loopTime);
			num++;

			if (state == MonState.AIRBORNE) {
				if (num >= 5 && airboneState == 0) {
					num = 5;
				}
				
				if (num >= hitnum && airboneState == 1) {
					num = hitnum;
				}
			}
			
			if (state == MonState.KNOCKBACK && num > 5) {
				num = 5;
			}
			
			if (state == MonState.STUN && num > 5) {
				num = 5;
			}
			
			if (state == MonState.ICICLE && num > 5) {
				num = 5;
			}

			if (state == MonState.WATERBALL && num > 5) {
				num = 5;
			}
			
			if (state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero) {
				num = 5;
			}

			// num rises by one per tick, so frame 10 is reached once per attack cycle. With
			// run-shield, a "boom" bullet appears 120 units in front: to the left for AI units, to
			// the right for player units. Its damage is maxhp times the rune's first attrivalue;
			// for example, 500 × 0.4 gives 200. Target tags swap with the side.
			if (state == MonState.ATTACK && num == 10) {
				if (IsEquipRune (RUNELIST.SH_RUNSHIELD.ToString ())) {
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet ("boom");

					// ActiveBullet returns -1 when no bullet is available, and then no bomb is
					// made this attack.
					if (bulletNum != -1) {
						// Refreshes track so the value handed to SetTargetTrack matches the
						// current position.
						SetTrack ();
						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb (bulletNum);

						if (isAI) {
							bulletBomb.Init (elemental, attackType, this, trans.localPosition + Vector3.left * 120f, Vector3.zero, GameManager.Instance.GetAtlas ("gameobject"), "alpha", 2, 0, true, false);
							bulletBomb.SetTargetInfo (bulletNum, "Monster", "NotMonsterFoot", true, maxhp * DataBase.Instance.runeInfoList [RUNELIST.SH_RUNSHIELD.ToString ()].attrivalue [0], "Airborne", 0, 0);
							bulletBomb.SetCollider (new Vector3 (0, 0, 0), new Vector3 (200f, 150f, 1f));
						} else {
							bulletBomb.Init (elemental, attackType, this, trans.localPosition + Vector3.right * 120f, Vector3.zero, GameManager.Instance.GetAtlas ("gameobject"), "alpha", 2, 0, true, false);
							bulletBomb.SetTargetInfo (bulletNum, "Solidier", "MonsterFootCollider", true, maxhp * DataBase.Instance.runeInfoList [RUNELIST.SH_RUNSHIELD.ToString ()].attrivalue [0], "Airborne", 0, 0);
							bulletBomb.SetCollider (new Vector3 (0, 0, 0), new Vector3 (200f, 150f, 1f));
						}
						bulletBomb.SetScopeCount ((int)DataBase.Instance.runeInfoList [RUNELIST.GB_IRONJUDGE.ToString ()].attrivalue [1]);
						bulletBomb.SetOpenCollider ();
						bulletBomb.SetTargetTrack (track);
						bulletBomb.SetEgnoreGate ();
					}
				}
			}

			// maxnum is inclusive. With attacknum 21, frames 0 to 21 play, and when num reaches 22
			// it wraps to 0 and nextState begins.
			if (num > maxnum) {
				num = 0;

				SetAttackPossibleInit ();

				ChangeState (nextState, false);
			}

			// The sprite is set after any wrap, so the first frame of the new state shows at once.
			thisSprite.SetSprite (stateStr + "_" + num);
			if (bashSpriteLife) {
				bashSprite.SetSprite (stateStr + "_" + num);
			}
		}
	}

	/// <summary>
	/// With the front-move rune, entering idle turns enemy checking back on.
	/// </summary>
	public override bool ChangeIdle0 ()
	{
		ChangeStateInit ();
		
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.IDLE0;

		if (IsEquipRune (RUNELIST.SH_FRONTMOVE.ToString ())) {
			isCheckEnemy = true;
		}
		
		return true;
	}
	
	public override bool ChangeWalk ()
	{
		ChangeStateInit ();
		
		stateStr = "run";
		maxnum = walknum;
		nextState = MonState.WALK;
		
		return true;
	}
	
	/// <summary>
	/// Refuses while the unit is already in any disabling state, so a new effect neither stacks on
	/// one in progress nor restarts it. Otherwise it clears the target and plays hit frames, then
	/// WAKE.
	/// </summary>
	public override bool ChangeKnockBack ()
	{
		if (state == MonState.CHAOS || state == MonState.AIRBORNE || state == MonState.WAKE 
			|| state == MonState.KNOCKBACK || state == MonState.WATERBALL
			|| state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		
		ChangeStateInit ();
		
		ClearEnemy ();
		
		base.ChangeKnockBack ();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	/// <summary>
	/// Keeps the current stateStr and maxnum and only changes what follows to IDLE0. The same
	/// disabling states block it.
	/// </summary>
	public override bool ChangeHit ()
	{
		if (state == MonState.CHAOS || state == MonState.AIRBORNE || state == MonState.WAKE 
			|| state == MonState.KNOCKBACK || state == MonState.WATERBALL
			|| state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}
		
		ChangeStateInit ();
		
		nextState = MonState.IDLE0;
		
		return true;
	}
	
	/// <summary>
	/// AI units are removed by gate number only in aibattle. Player units are removed by gate
	/// number in aibattle or infinity. In every other case, track is the key.
	/// </summary>
	public override bool ChangeDead ()
	{
		ChangeStateInit ();
		
		base.ChangeDead ();
		
		if (isAI) {
			GameManager.Instance.solidierMng.DeleteAIShieldElemental (gameObject, DataBase.Instance.selectstage == "aibattle" ? myAIBattleGateNum : track);
		} else {
			GameManager.Instance.solidierMng.DeleteShieldElemental (gameObject, DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity" ? myAIBattleGateNum : track);
		}
		
		thisSprite.gameObject.SetActive (false);
		
		bodyCollider.enabled = false;

		// With the FAIR rune, the unit is also handed to DeadInsteadDelete after the normal
		// removal.
		if (IsEquipRune (RUNELIST.FAIR.ToString ())) {
			GameManager.Instance.solidierMng.DeadInsteadDelete (this);
		}

		return true;
	}
	
	/// <summary>
	/// The sound plays only once the isRunShieldUse guard has passed.
	/// </summary>
	public override bool ChangeAttack ()
	{
		if (isRunShieldUse)
			return false;

		AudioManager.Instance.Play (60, false, "effect", 4);

		ChangeStateInit ();
		
		stateStr = "runatt";
		maxnum = attacknum;

		// With run-shield, this attack is the unit's only one until Init. When no enemy remains,
		// the unit goes to IDLE0.
		if (IsEquipRune (RUNELIST.SH_RUNSHIELD.ToString ())) {
			isRunShieldUse = true;
			noEnemyNextState = MonState.IDLE0;
		}

		nextState = MonState.IDLE0;
		
		return true;
	}
	
	public override bool ChangeStun ()
	{
		if (state == MonState.CHAOS || state == MonState.AIRBORNE || state == MonState.WAKE 
			|| state == MonState.KNOCKBACK || state == MonState.WATERBALL
			|| state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

		ChangeStateInit ();
		
		ClearEnemy ();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	public override bool ChangeWaterBall ()
	{
		if (state == MonState.CHAOS || state == MonState.AIRBORNE || state == MonState.WAKE 
			|| state == MonState.KNOCKBACK || state == MonState.WATERBALL
			|| state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

		ChangeStateInit ();
		
		ClearEnemy ();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	public override bool ChangeIcicle ()
	{
		if (state == MonState.CHAOS || state == MonState.AIRBORNE || state == MonState.WAKE 
			|| state == MonState.KNOCKBACK || state == MonState.WATERBALL
			|| state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

		ChangeStateInit ();
		
		ClearEnemy ();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	/// <summary>
	/// This unit never enters the breath state.
	/// </summary>
	public override bool ChangeBreath ()
	{
		return false;
	}
	
	/// <summary>
	/// Unlike the other disabling states, airborne returns to WALK instead of WAKE and starts the
	/// AirboneMove coroutine.
	/// </summary>
	public override bool ChangeAirborne ()
	{
		if (state == MonState.CHAOS || state == MonState.AIRBORNE || state == MonState.WAKE 
			|| state == MonState.KNOCKBACK || state == MonState.WATERBALL
			|| state == MonState.STUN || state == MonState.ICICLE) {
			return false;
		}

		ChangeStateInit ();
		
		ClearEnemy ();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;

		StartCoroutine ("AirboneMove");
		
		return true;
	}
	
	/// <summary>
	/// A second wake request while already waking is refused. The base wake runs before the local
	/// state reset.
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
	
	void Update ()
	{
		BaseUpdate ();
		
		switch (state) {
		case MonState.WALK:
			pos = trans.localPosition;

			// When the charge is spent, IDLE0 is requested, but the position step below still runs
			// for this frame.
			if (isRunShieldUse) {
				ChangeState (MonState.IDLE0, false);
			}

			if (isAI) {
				// On arrival the unit snaps exactly to targetX. For example, a player at 98 with
				// target 100 and a step of 5 moves to 103 on one frame, then is snapped back to
				// 100 and switched to ATTACK on the next.
				if (pos.x <= targetX) {
					pos.x = targetX;
					trans.localPosition = pos;
					ChangeState (MonState.ATTACK, false);
				} else {
					pos.x -= Time.deltaTime * runshieldSpeed * speed * GameManager.Instance.gameTimeScale;
				}
			} else {
				if (pos.x >= targetX) {
					pos.x = targetX;
					trans.localPosition = pos;
					ChangeState (MonState.ATTACK, false);
				} else {
					pos.x += Time.deltaTime * runshieldSpeed * speed * GameManager.Instance.gameTimeScale;
				}
			}
			trans.localPosition = pos;
			break;
			
		// A unit stopped at a gate resumes walking once that gate falls. In aibattle and infinity
		// this reads aigateLife codes: AI units wait for 2 and player units for 1. Other stages
		// read the gatelife flag.
		case MonState.IDLE0:
			// 게이트땜에 멈춘경우
			if (helloGate) {
				if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity") {
					if (isAI && enemyGate != -1 && GameManager.Instance.aigateLife [enemyGate] == 2) {		//	기계군
						helloGate = false;

						if (!isRunShieldUse) {
							ChangeState (MonState.WALK, false);
						}
					} else if (!isAI && enemyGate != -1 && GameManager.Instance.aigateLife [enemyGate] == 1) {
						helloGate = false;

						if (!isRunShieldUse) {
							ChangeState (MonState.WALK, false);
						}
					}
				} else {
					if (!GameManager.Instance.gatelife [enemyGate]) {
						helloGate = false;

						if (!isRunShieldUse) {
							ChangeState (MonState.WALK, false);
						}
					}
				}
			}

			// 둘다 적이 없을때 AtPoint로 이동할 수 있도록 함.
			if (!helloAi && !helloPlayer && !helloGate && enemy == null && !isRunShieldUse) {
				// A unit walks only if it is still short of targetX in its own direction.
				if (!isAI) {
					if (trans.localPosition.x < targetX) {
						ChangeState (MonState.WALK, false);
					}
				}
				if (isAI) {
					if (trans.localPosition.x > targetX) {
						ChangeState (MonState.WALK, false);
					}
				}
			}

			break;
		}
	}
	
	public void SetTargetX (float x)
	{
		targetX = x;
	}
	
	public void SetMyGateNum (int x)
	{
		myAIBattleGateNum = x;
	}
	
	/// <summary>
	/// Places the unit at the grid slot and turns AI units 180° around y. It resets moveRot with a
	/// zero-length tween. The row is _row * 3 + 1, so _row 2 gives row 7, and track is _row itself.
	/// </summary>
	public override void SetPosition (int _row, int _col)
	{
		pos = Vector3.zero;
		
		pos = GetSetPos (_row, _col);

		if (isAI) {
			trans.localEulerAngles = Vector3.up * 180f;
		} 
		
		moveRot.ResetToBeginning ();
		moveRot.from = new Vector3 (0, 0, 0);
		moveRot.to = new Vector3 (0, 0, 0);
		moveRot.duration = 0f;
		moveRot.PlayForward ();
		
		row = _row * 3 + 1;
		track = _row;
		
		// 생성될때 일단 생성 위치로...
		trans.localPosition = pos;
		
		SetTrack ();
		
		SetSpriteDepth (-1);

		// The item box sorts with the body, and the stone image sorts one layer above it.
		boxSprite.SortingOrder = thisSprite.SortingOrder;
		itemSprite.SortingOrder = thisSprite.SortingOrder + 1;

		SetTrackScale (pos);
		
		// The doublecall flag is set before rolling, so each unit rolls at most once. With a 0.2
		// stat, the twin appears in about one spawn of five, 0.3 s later.
		if (!doublecall && rune_socket_doublecall_per > 0) {
			doublecall = true;
			
			float doubleValue = Random.Range (0f, 1f);
			if (doubleValue < rune_socket_doublecall_per) {
				Invoke ("DoubleCall", 0.3f);
			}
		}
	}

	/// <summary>
	/// The twin is created on this unit's side, as a double call, so it makes no roll of its own.
	/// </summary>
	void DoubleCall ()
	{
		if (isAI)
			GameManager.Instance.solidierMng.AICreateSolidier (monNameStr, false);
		else
			GameManager.Instance.solidierMng.CreateSolidier (monNameStr, false, track);
	}

	/// <summary>
	/// Invincible units ignore the hit entirely. When _isBansa is true, reflect, counter runes,
	/// FAIR handling, possible damage substitution and defence runes are applied before the base
	/// class resolves the hit.
	/// </summary>
	public override void Hit (typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker,
		float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		if (isInvincible) {
			return;
		}

		if (_isBansa) {
			// The reflected hit carries a fraction of the damage, for example 25 of 100 at 0.25.
			// It passes a null attacker and _isBansa false, so reflections never bounce back and
			// forth.
			if (rune_socket_bansa_per > 0 && attacker) {
				attacker.Hit (elem, _damage * rune_socket_bansa_per, "Solidier", "long", attackType, null, 0f, false, false, false);
			}

			// 반격룬
			temprunename = DataBase.Instance.runeenumlist [RUNELIST.SH_ICESHIELD];
			// Each counter rune fires only when its entry in skillCoolList is true.
			// CompleteDefRune then runs for that rune.
			if (IsEquipRune (temprunename)
					&& skillCoolList.ContainsKey (temprunename) && skillCoolList [temprunename]
					&& attacker != null) {
				PlayRuneSound ();

				attacker.IcicleSet (DataBase.Instance.runeInfoList [temprunename].attrivalue [0]);
				
				SetDamageLabel (temprunename, true);

				CompleteDefRune (attacker, temprunename);
			}

			// 넉백
			temprunename = DataBase.Instance.runeenumlist [RUNELIST.SH_PUSHSHIELD];
			if (IsEquipRune (temprunename)
					&& skillCoolList.ContainsKey (temprunename) && skillCoolList [temprunename]
					&& attacker != null) {
				PlayRuneSound ();

				// The push is always away from this unit: negative for AI units, positive for
				// player units.
				if (isAI) {
					attacker.KnockbackSet (-7f, 0.01f, true, 0, false);
				} else {
					attacker.KnockbackSet (7f, 0.01f, true, 0, false);
				}

				SetDamageLabel (temprunename, true);		

				CompleteDefRune (attacker, temprunename);
			}
			
			// 까미유
			Rune_Fair ();		

			// 대신 맞고 해라ㅇㅅㅇ
			if (!IsEquipRune (DataBase.Instance.runeenumlist [RUNELIST.FAIR])) {
				// Without FAIR, GetInsteadUnit may replace the damage value with the amount
				// another unit on the same track absorbs.
				_damage = GameManager.Instance.solidierMng.GetInsteadUnit (isAI, track, elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef);
			}
			
			// The defence rune's result is added to the reduction that base.Hit receives.
			_tempReduce += DefenceRune(attacker, _damage, _attackType);	
		}

		base.Hit (elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
	}

	/// <summary>
	/// Only this generic check tests isRunShieldUse. The other CheckAttack variants rely on the
	/// guard inside ChangeAttack.
	/// </summary>
	protected override void CheckAttack ()
	{
		if (!isRunShieldUse) {
			ChangeState (MonState.ATTACK, false);
		}
	}
	
	protected override void CheckAttack_AIPlayer ()
	{
		ChangeState (MonState.ATTACK, false);
	}
	
	protected override void CheckAttack_Player ()
	{
		ChangeState (MonState.ATTACK, false);
	}
	
	protected override void CheckAttack_AIGate ()
	{
		ChangeState (MonState.ATTACK, false);
	}
	
	protected override void CheckAttack_Gate ()
	{
		ChangeState (MonState.ATTACK, false);
	}
	
}
