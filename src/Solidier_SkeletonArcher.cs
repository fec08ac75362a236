/*
 * A skeleton archer soldier that can fight on either side. isAI flips its facing, walk direction,
 * target tags and which gate hit points it reads. OnceInit prepares the shared sprite collection
 * and frame limits. Init resets per-spawn state and clamps rune values. The Update state machine
 * (WALK, BREATH, IDLE0) searches for targets, aims and picks an attack, while the AnimationLoop
 * coroutine steps frames and releases the arrow at fixed frames. They share nextAttack,
 * nextAttackComplete, attackPossible, the enemy and hello flags, and searchAttackPos, which IDLE0
 * must set before a shot.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The archer built on BaseSolidier: the base supplies state, stats, rune data and bullet fields,
/// and this class supplies the archer's frame counts, arrow firing, target search and spawn
/// placement.
/// </summary>
public class Solidier_SkeletonArcher : BaseSolidier {
	private float hitMove;
	private BaseUnit tempEnemy;
	private int attackaninum;
	private bool isFrontMove;

	/// <summary>
	/// X position where walking stops: player units stop when x &gt;= targetX and AI units when x
	/// &lt;= targetX. SetPosition puts it 55 past the spawn point, or at ±10000 when the front-move
	/// rune is equipped.
	/// </summary>
	public float targetX = 0;

	private int attackmaxnum=9;

	/// <summary>
	/// One-time setup: fixes type strings, switches each material of the collection to the tk2d
	/// blend shader, gives the collection to both sprites, sets the last frame index of each
	/// animation and the sizes, then deactivates the object.
	/// </summary>
	public override void OnceInit() {
		base.OnceInit();
		
		callCheckEnemy = false;

		airType = "short";
		tribeType = UnitTribe.SKELETON;
		attackLength = "long";

 		monNameStr = "skeletonarcher";
		
		// The collection is the one object stored in DataBase.Instance.gameCollect, so this shader
		// change is seen by every sprite that uses that same collection.
		for(int i = 0; i < DataBase.Instance.gameCollect["solidier_"+monNameStr].materials.Length; i++) {
			DataBase.Instance.gameCollect["solidier_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}

		thisSprite.Collection = DataBase.Instance.gameCollect["solidier_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["solidier_"+monNameStr];
		
		knockNextState = MonState.WALK;
		// Last frame index of each animation; AnimationLoop wraps once num passes it, so walk
		// plays frames 0..15 (16 frames) and attack 0..26, with the arrow leaving at frame 18.
		attackCheckFrame = 18;
		walknum = 15;
		hitnum = 9;
		attacknum = 26;
		idlenum = 29;
		breathnum = 29;

		spriteWidth = 66;
		spriteHeight = 130;

		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		deadPos = new Vector3(7,63,0);

		width = 157;
		height = 141;
		SetSolidierNum();

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Per-spawn reset after base.Init: clears the chosen attack, reads rune stats, clamps every
	/// rune percentage to a symmetric range, schedules periodic healing when the heal rune is
	/// positive, and enforces floors on base stats.
	/// </summary>
	public override void Init() {
		base.Init();
		isFrontMove = false;
		initloopTime = 0.05f;
		initSkillHit = false;

		nextAttack = -1;
		nextAttackComplete = false;

		// Runs before the clamps below, so the clamps see whatever rune totals it produces.
		RuneStatCheck();
		if(IsEquipRune(RUNELIST.SK_FRONTMOVE.ToString())) {
			isFrontMove = true;
		}

		//limit
		if(runepower_per > 0.6f) runepower_per = 0.6f;
		if(runepower_per < -0.6f) runepower_per = -0.6f;
		// Each pair clamps one rune percentage to ±limit. For example, an hp value of 0.7 becomes
		// 0.45 and −0.8 becomes −0.45.
		if(rune_hp_per > 0.45f) rune_hp_per = 0.45f;
		if(rune_hp_per < -0.45f) rune_hp_per = -0.45f;
		if(rune_def_per > 0.5f) rune_def_per = 0.5f;
		if(rune_def_per < -0.5f) rune_def_per = -0.5f;
		if(rune_mdef_per > 0.5f) rune_mdef_per = 0.5f;
		if(rune_mdef_per < -0.5f) rune_mdef_per = -0.5f;
		if(rune_movespeed_per > 0.6f) rune_movespeed_per = 0.6f;
		if(rune_movespeed_per < -0.6f) rune_movespeed_per = -0.6f;
		if(rune_attackterm_per > 0.4f) rune_attackterm_per = 0.4f;
		if(rune_attackterm_per < -0.4f) rune_attackterm_per = -0.4f;
		if(rune_ppass_per > 0.5f) rune_ppass_per = 0.5f;
		if(rune_ppass_per < -0.5f) rune_ppass_per = -0.5f;
		if(rune_mpass_per > 0.5f) rune_mpass_per = 0.5f;
		if(rune_mpass_per < -0.5f) rune_mpass_per = -0.5f;
		if(elemental_damage_add_per > 0.7f) elemental_damage_add_per = 0.7f;
		if(elemental_damage_add_per < -0.7f) elemental_damage_add_per = -0.7f;
		if(elemental_damage_minus_per > 0.55f) elemental_damage_minus_per = 0.55f;
		if(elemental_damage_minus_per < -0.55f) elemental_damage_minus_per = -0.55f;
		if(rune_socket_doubleattack_per > 0.6f) rune_socket_doubleattack_per = 0.6f; 
		if(rune_socket_doubleattack_per < -0.6f) rune_socket_doubleattack_per = -0.6f;
		if(rune_socket_doublecall_per > 0.2f) rune_socket_doublecall_per = 0.2f;  
		if(rune_socket_doublecall_per < -0.2f) rune_socket_doublecall_per = -0.2f;  
		if(rune_socket_bansa_per > 0.25f) rune_socket_bansa_per = 0.25f;  
		if(rune_socket_bansa_per < -0.25f) rune_socket_bansa_per = -0.25f;  
		if(rune_socket_blood_per > 0.6f) rune_socket_blood_per = 0.6f;  
		if(rune_socket_blood_per < -0.6f) rune_socket_blood_per = -0.6f;  
		if(rune_socket_heal_per > 0.1f) rune_socket_heal_per = 0.1f;  
		if(rune_socket_heal_per < -0.1f) rune_socket_heal_per = -0.1f;  
		// Uses the clamped value, so at most 0.1. Healing starts 3 s after Init and repeats every
		// 3 s. A value of 0 or below schedules nothing.
		if(rune_socket_heal_per > 0) InvokeRepeating("RuneSocketHeal",3,3f);

		// Floors keep stats usable after negative runes: max HP at least 1, power at least 1,
		// speed at least 10, attack interval at least 0.5 s. When a floor applies, the current
		// value is reset to it too.
		if(maxhp<1) {maxhp=1; hp = maxhp;}
		if(beforepower<1) {beforepower=1; power = beforepower;}
		if(beforespeed < 10) {beforespeed = 10; speed = 10;}
		if(beforeAttackTerm < 0.5f) {beforeAttackTerm = 0.5f; attackTerm = 0.5f;}

		// Update's WALK and the search code only look for a new target while this flag is false.
		helloGate = false;
	}

	#region AnimationRoutins
	/// <summary>
	/// Coroutine that adds one to num every loopTime seconds and shows sprite stateStr_num.
	/// Disabling states hold on a frame. Passing maxnum wraps num to 0 and moves to nextState.
	/// SKILL0 and ATTACK release their shots at fixed frames.
	/// </summary>
	protected override IEnumerator AnimationLoop() {
		thisSprite.SetSprite(stateStr+"_"+num);
		thisSprite.gameObject.SetActive(true);
		
		while(true)	{    
			yield return new WaitForSeconds(loopTime);
			num++;
			
			// Airborne holds frame 5 while airboneState is 0 and the last hit frame (hitnum, 9)
			// while it is 1. Other values let the animation run to its end.
			if(state==MonState.AIRBORNE) {
				if(num>=5) {
					if(airboneState==0) num = 5;
				}
				if(num>=hitnum) {
					if(airboneState==1) num = hitnum;
				}
			}
			if(state==MonState.KNOCKBACK) { if(num>5) num=5; }
			if(state==MonState.STUN) { if(num>5) num=5; }
			if(state==MonState.ICICLE) { if(num>5) num=5; }
			if(state==MonState.WATERBALL) { if(num>5) num=5; }
			// Wake holds frame 5 until moveRootTrans is back at local zero, then lets the
			// animation finish.
			if(state==MonState.WAKE) { if(num>5 && moveRootTrans.localPosition!=Vector3.zero ) num=5; }
			
			// With attack's maxnum 26, frame 26 is shown, the next tick makes num 27, and it wraps
			// to 0. attackPossible is reset at every wrap, but the state only changes when
			// fastattack is off, so rapid shot replays the attack from frame 0.
			if(num > maxnum) {
				num = 0;
				SetAttackPossibleInit();
				
				if(!fastattack) ChangeState(nextState);
			}	
			
			
			// SKILL0 uses the idle frames (0..29), so frame 18 is reached. It releases rune 54 and
			// then clears the chosen attack whatever its value was.
			if(num == 18 && state==MonState.SKILL0) {
				PlayRuneSound();
				switch(nextAttack) {
					case 54:
					LongRuneAttack(nextAttack);
					attackPossible = false;
					SetAttackPossibleInit();
					break;
				}
				
				nextAttack = -1;
				nextAttackComplete = false;
			}
			
			
			// Frame 9 of the attack plays one sound. Frame attackCheckFrame (18) plays another and
			// releases the shot that nextAttack names.
			if(state==MonState.ATTACK) {
				if(num==9) {
					AudioManager.Instance.Play(68,false,"effect",3,-1,false);
				} else if( num == attackCheckFrame) {
					AudioManager.Instance.Play(69,false,"effect",3,-1,false);

					// Fires only when bulletNum, left from the last ActiveBullet call, is not -1.
					// Otherwise only the cleanup below runs.
					if(bulletNum!=-1) {
						switch(nextAttack) {

							// rune
							case 1:  case 2: 
							case 3: case 4: 
							case 5: case 6: 
							case 7: case 8: 
							case 9: case 10: 
							case 11: case 12: 
							case 13: case 14: 
							case 15: case 16: 
							case 17: case 18: 
							case 19: case 20: 
							case 21: case 22: 
							case 23: case 24: 
							case 25: case 26: 
							case 27: case 28: 
							case 29: case 30: 
							case 31: case 32: 
							case 33: case 34: 
							case 35: case 36: 
							case 37: case 38: 
							case 39: case 40: 
							case 41: case 42: 
							case 43: case 44: 
							case 45: case 46: 
							case 47: case 48: 
							case 49: case 50: 
							case 51: case 52:  case 53: 
							// Rune ids 1 to 53 all go to the base LongRuneAttack with the id
							// unchanged.
							PlayRuneSound();
							LongRuneAttack(nextAttack);
							break;

							// Ice arrow: a straight bullet leaves from the archer's position plus
							// (106,67), or (−106,67) for the AI unit, which is turned 180°. It is
							// aimed at searchAttackPos, with the rune's first value as extra power
							// and "CreateIceEarth" with the rune's second value as its effect.
							case 106:
							PlayRuneSound();
							SetDamageLabel(RUNELIST.SK_ICEARROW.ToString());
							
							bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
							
							if(bulletNum!=-1) {
								tempPower = GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.SK_ICEARROW.ToString()].attrivalue[0]);

								bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
								bulletStraight.Init(elemental,attackType,this,trans.localPosition+(isAI?-new Vector3(106,-67,0):new Vector3(106,67,0)),searchAttackPos,GameManager.Instance.GetAtlas("common_effect"),"skeleton_bullet_",0,0,false,false,false);
								bulletStraight.SetCover(GameManager.Instance.GetAtlas("common_effect"),new Vector3(-45,0,0),"arrow_ice_",10,0.1f);

								if(isAI) {
									// The tag pair depends on side: AI archers pass
									// "Monster"/"NotMonster", player archers "Solidier"/"Monster".
									// NormalAttack uses the same pairs.
									bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",
		                             false,tempPower,"CreateIceEarth",0,
									                             DataBase.Instance.runeInfoList[RUNELIST.SK_ICEARROW.ToString()].attrivalue[1]);
								} else {
									bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",
		                             false,tempPower,"CreateIceEarth",0,
									                             DataBase.Instance.runeInfoList[RUNELIST.SK_ICEARROW.ToString()].attrivalue[1]);
								}
								bulletStraight.SetAI(isAI);
								bulletStraight.SetTargetTrack(track);
								bulletStraight.SetGateTrack(track);
							}
							break;
							// Rapid shot: each pass fires one arrow with the rune's first value as
							// extra power and adds to fastcount. While fastcount is below the
							// rune's second value, nextAttack is set back to 107 and fastattack is
							// left as it is. For example, with a value of 3, shots one and two
							// re-arm 107 and shot three turns fastattack off.
							case 107:
							PlayRuneSound();
							SetDamageLabel(RUNELIST.SK_RAPIDSHOT.ToString());

							NormalAttack(elemental,"m",DataBase.Instance.runeInfoList[RUNELIST.SK_RAPIDSHOT.ToString()].attrivalue[0],"",0f,0f,0f);
							
							fastcount++;
							if(fastcount < DataBase.Instance.runeInfoList[RUNELIST.SK_RAPIDSHOT.ToString()].attrivalue[1]) {
								nextAttack = 107;
							} else {
								fastattack = false;
							}
							break;

							// Last shot: a straight arrow that passes through targets. Its pass
							// count is the rune's second value cut to an int, so 2.9 gives 2. It
							// is destroyed on meeting a gate, and outside aibattle and infinity
							// SetEgnoreGate is also called. No double-attack or blood values are
							// attached here.
							case 108:
							PlayRuneSound();
							SetDamageLabel(RUNELIST.SK_LASTSHOT.ToString());

							bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
							
							if(bulletNum!=-1) {
								bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
								bulletStraight.Init(elemental,"m",this,trans.localPosition+(isAI?-new Vector3(106,-67,0):new Vector3(106,67,0)),searchAttackPos,GameManager.Instance.GetAtlas("common_effect"),"skeleton_bullet_",0,0,false,false,false);
								
								if(isAI) {
									bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.SK_LASTSHOT.ToString()].attrivalue[0]));
								} else {
									bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",false,GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.SK_LASTSHOT.ToString()].attrivalue[0]));
								}

								if(DataBase.Instance.selectstage!="aibattle" && DataBase.Instance.selectstage != "infinity") {
									bulletStraight.SetEgnoreGate();
								}

								bulletStraight.SetTargetTrack(track);
								bulletStraight.SetPass((int)DataBase.Instance.runeInfoList[RUNELIST.SK_LASTSHOT.ToString()].attrivalue[1]);
								bulletStraight.SetGateMeetDestroy(true);
								bulletStraight.SetAI(isAI);
								bulletStraight.SetGateTrack(track);
								bulletStraight.SetCollider(Vector3.zero,new Vector3(46,20,0));
							}
							break;

							// normal
							default:
							// Any other nextAttack, including 1000, is a normal shot. It ends
							// rapid fire and lets NormalAttackSkill fill the normalAtkAddSkill
							// fields. With the critical-shot rune, a roll under appearPer changes
							// the added effect name to "HitMotion".
							fastattack = false;
							NormalAttackSkill();
							
							if(IsEquipRune(RUNELIST.SK_CRITICALSHOT.ToString())) {
								randf = Constants.GetRandRuneSkillPercent();
								if(randf < DataBase.Instance.runeInfoList[RUNELIST.SK_CRITICALSHOT.ToString()].appearPer) {
									normalAtkAddSkill_name = "HitMotion";
								}
							}
							
							NormalAttack(elemental,attackType,0,normalAtkAddSkill_name,0,normalAtkAddSkill_value,normalAtkAddSkill_time);
							break;

						}
					}
				
					// When the sequence ends, the target is dropped and attackPossible reset, so a
					// new search is needed before the next shot.
					if(!fastattack) {
						ClearEnemy();
						nextAttack = -1;
						nextAttackComplete = false;
						
						attackPossible = false;
						SetAttackPossibleInit();
					}
				}

			}
			
			// Drawn after all holds and wraps, so the shown frame is the adjusted num. The bash
			// overlay mirrors it while it is active.
			thisSprite.SetSprite(stateStr+"_"+num);

			if(bashSpriteLife) bashSprite.SetSprite(stateStr+"_"+num);
		}
	}
	#endregion

	#region Attack
	/// <summary>
	/// Fires one straight arrow from the muzzle offset toward searchAttackPos. An "AddHitCurse"
	/// effect is folded into flat power and dropped, so addpower 10 with continuepower 5 fires at
	/// GetFinalPower(15) with no effect. Rune double-attack and blood shares are attached. With no
	/// free bullet (-1), nothing fires and no ignore count is spent.
	/// </summary>
	protected override void NormalAttack(typeElemental elem,string _attackType,float _addpower,string _effectstate,float _addbloodper,float continuepower,float continuetime) {
		if(_effectstate == "AddHitCurse") {
			_addpower += continuepower;
			_effectstate = "";
		}
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
		if(bulletNum!=-1) {
			bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
			bulletStraight.Init(elem,_attackType,this,trans.localPosition+(isAI?-new Vector3(106,-67,0):new Vector3(106,67,0)),searchAttackPos,GameManager.Instance.GetAtlas("common_effect"),"skeleton_bullet_",0,0,false,false,false);

			bulletStraight.SetDoubleAttack(rune_socket_doubleattack_per);
			bulletStraight.SetBloodPer(rune_socket_blood_per + _addbloodper);
			if(isAI) {
				bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,GetFinalPower(_addpower),_effectstate,continuepower,continuetime);
			} else {
				bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",false,GetFinalPower(_addpower),_effectstate,continuepower,continuetime);
			}
			// Each counter lasts a set number of arrows: with count_attack_egnoredef at 2, the
			// next two arrows ignore defence.
			if(count_attack_egnoredef > 0) {
				count_attack_egnoredef--;
				bulletStraight.SetEgnoreDef();
			}
			if(count_attack_egnoremdef > 0) {
				count_attack_egnoremdef--;
				bulletStraight.SetEgnoreMdef();
			}
			bulletStraight.SetAI(isAI);
			bulletStraight.SetTargetTrack(track);

			bulletStraight.SetGateTrack(track);
			
			bulletStraight.SetCollider(Vector3.zero,new Vector3(46,20,0));
		}
	}
	#endregion
	
	#region ChangeState
	/// <summary>
	/// Idle loops into itself. Entering it discards any chosen attack and unlocks SelectAttackType
	/// for a new pick.
	/// </summary>
	public override bool ChangeIdle0() {
		ChangeStateInit();
		
		stateStr = "idle";
		maxnum = idlenum;
		nextAttack = -1;
		nextAttackComplete = false;
		
		nextState = MonState.IDLE0;
		
		return true;
	}
	
	/// <summary>
	/// Walk loops into itself; the actual movement happens in Update's WALK case.
	/// </summary>
	public override bool ChangeWalk() {
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		
		nextState = MonState.WALK;
		
		return true;
	}
	
	/// <summary>
	/// Refused (false) while in any disabled state: airborne, wake, knockback, waterball, stun or
	/// icicle. Otherwise the base knockback runs first, then the walk frames play once and the unit
	/// goes to WAKE.
	/// </summary>
	public override bool ChangeKnockBack() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

		base.ChangeKnockBack();
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	/// <summary>
	/// Same guard. A hit flinch plays the hit frames once and returns to WALK.
	/// </summary>
	public override bool ChangeHit() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
		
		return true;
	}
	
	/// <summary>
	/// Hides the sprite and turns off the body collider. With the FAIR rune, the solidier manager
	/// is also told through DeadInsteadDelete.
	/// </summary>
	public override bool ChangeDead() {
		ChangeStateInit();
		base.ChangeDead();

		thisSprite.gameObject.SetActive(false);

		if(IsEquipRune(RUNELIST.FAIR.ToString())) {
			GameManager.Instance.solidierMng.DeadInsteadDelete(this);
		}

		bodyCollider.enabled = false;
		
		return true;
	}

	/// <summary>
	/// Same guard. Attack runs at 0.02 s per frame, so its 27 frames take about 0.54 s and the
	/// arrow leaves after about 0.36 s. Rune attacks (not 1000 and not -1) also scale up the bash
	/// overlay. BREATH follows.
	/// </summary>
	public override bool ChangeAttack() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

		ChangeStateInit();
		
		stateStr = "attack";
		loopTime = 0.02f;
		maxnum = attacknum;
		if(nextAttack!=1000 && nextAttack!=-1) BashScaleUp();
		
		nextState = MonState.BREATH;
		
		return true;
	}

	/// <summary>
	/// The skill shows the idle frames with the bash overlay scaled up. AnimationLoop releases it
	/// at frame 18, then BREATH follows.
	/// </summary>
	public override bool ChangeSkill0() {
		ChangeStateInit();
		
		stateStr = "idle";
		maxnum = idlenum;
		
		BashScaleUp();
		nextState = MonState.BREATH;
		
		return true;
	}
	
	/// <summary>
	/// BREATH is the waiting state; it loops into itself while Update decides whether to attack,
	/// idle or search.
	/// </summary>
	public override bool ChangeBreath() {
		ChangeStateInit();
		
		stateStr = "breath";
		maxnum = breathnum;
		
		nextState = MonState.BREATH;
		
		return true;
	}

	/// <summary>
	/// Plays the hit frames and starts AirboneMove by name. AnimationLoop holds frames according to
	/// airboneState, then the unit walks.
	/// </summary>
	public override bool ChangeAirborne() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;
	
		StartCoroutine("AirboneMove");

		return true;
	}
	
	/// <summary>
	/// Stun, waterball and icicle share one shape: hit frames held at frame 5 by AnimationLoop,
	/// then WAKE.
	/// </summary>
	public override bool ChangeStun() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;

		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	public override bool ChangeWaterBall() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	public override bool ChangeIcicle() {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK
		   || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE) return false;
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		return true;
	}

	/// <summary>
	/// Only WAKE itself blocks this, so a knocked-back, stunned, frozen or bubbled unit can still
	/// move on to WAKE.
	/// </summary>
	public override bool ChangeWake() {
		if(state==MonState.WAKE) return false;

		base.ChangeWake();
		ChangeStateInit();	
		
		return true;
	}
	#endregion

	#region Walking
	public void SetTargetX(float x) {
		targetX = x;
	}
	#endregion

	#region Update
	/// <summary>
	/// Per-frame state driver after BaseUpdate. WALK moves toward targetX and hands over to BREATH
	/// once anything needs attention. BREATH waits for attackPossible, then starts the chosen
	/// attack or searches. IDLE0 aims and picks an attack, falling back to WALK when nothing is
	/// left to aim at.
	/// </summary>
	void Update () {
		BaseUpdate();
		
		switch(state) {
			case MonState.WALK :
			// A chosen attack or any target stops walking so BREATH can handle it.
			if(nextAttack != -1 || helloPlayer || helloAi || enemy) {
				ChangeState(MonState.BREATH);
			} else if(helloGate) {
                // A gate target is kept only while the gate can still be hurt. In aibattle and
                // infinity, the gate at enemyGate is dropped once its hit points are back at max
                // (aigatehp_enemy for AI units, aigatehp_me for player units). Elsewhere it is
                // dropped once gatelife for this track is false.
                if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                {
                    if (isAI)
                    {
                        if (GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                        {
                            helloGate = false;
                        }
                        else
                        {
                            ChangeState(MonState.BREATH);
                        }
                    }
                    else
                    {
						if(GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                        {
                            helloGate = false;
                        }
                        else
                        {
                            ChangeState(MonState.BREATH);
                        }
                    }
                }
                else
                {
					if(!GameManager.Instance.gatelife[track]) {
						helloGate = false;
					} else {
						ChangeState(MonState.BREATH);
					}
				}
			} else {
				// With no target, the unit searches. The move below still runs this frame even if
				// SearchAttack changed state.
				if(enemy==null && !helloGate && !helloPlayer && !helloAi) {
					SearchAttack();
				} else {
					if(!isAI) {
						if(trans.localPosition.x >= targetX) {
							ChangeState(MonState.BREATH);
							break;
						}
					}
					if(isAI) {
						if(trans.localPosition.x <= targetX) {
							ChangeState(MonState.BREATH);
							break;
						}
					}	
				}

				// Moves along x by speed times gameTimeScale; AI units go toward smaller x, player
				// units toward larger x. Speed 60, scale 1 and a 0.016 s frame give about 0.96
				// units.
				pos = trans.localPosition;
				
				if(isAI) pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
				else pos.x += Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
				
				trans.localPosition = pos;
			}
			break;
				
			case MonState.BREATH :
			// With no attack chosen: an existing target leads to IDLE0. A gate target is rechecked
			// first, but IDLE0 is entered either way. With no target the unit searches.
			if(nextAttack==-1) {
				if(attackPossible) {
					if(helloPlayer || helloAi) {
						ChangeState(MonState.IDLE0);
					} else if(helloGate) {
                        if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                        {
                            if (isAI)
                            {
                                if (GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                                {
                                    helloGate = false;
                                }
                            }
                            else
                            {
								if(GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate])
                                {
                                    helloGate = false;
                                }
                            }
                        }
                        else
                        {
                            if (!GameManager.Instance.gatelife[track])
                            {
                                helloGate = false;
                            }
                        }
						ChangeState(MonState.IDLE0);
					} else if(enemy) {
						ChangeState(MonState.IDLE0);
					} else {
						SearchAttack();
					}
				}
			} else {
				// With an attack chosen: 1000 goes straight to ATTACK. Rune 54 goes to SKILL0 and
				// any other rune to ATTACK, both only once bashping is false.
				if(attackPossible) {
					if(nextAttack==1000) {
						ChangeState(MonState.ATTACK); 
					} else if(nextAttack==54) {
						if(!bashping) ChangeState(MonState.SKILL0);
					} else {
						if(!bashping) ChangeState(MonState.ATTACK); 
					}
				}
			}
			break;
			
			// Sets searchAttackPos, the point the arrow flies to. An enemy on this track is aimed
			// at its sprite centre; a gate uses the gate object's position; the AI or player
			// character uses its stored point. An enemy on another track is dropped.
			case MonState.IDLE0 :
			if(attackPossible) {
				if(enemy) {
					if(enemyScript && enemyScript.track==track) {
						searchAttackPos = enemyTrans.localPosition;
						// The aim rises by moveRoot y plus half spriteHeight, both times the x
						// scale. For example, y 20, height 130 and scale 0.8 raise it by 16 + 52 =
						// 68.
						searchAttackPos.y += enemyScript.moveRootTrans.localPosition.y*enemyScript.transform.localScale.x
							+ (enemyScript.spriteHeight/2)*enemyScript.transform.localScale.x;
					} else if(enemyScript && enemyScript.state==MonState.DEAD) {
						ClearEnemy();
						searchAttackPos = Vector3.zero;
					} else {
						ClearEnemy();
						searchAttackPos = Vector3.zero;
					}
				} else if(helloGate) {
                    if (DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
                    {
                        searchAttackPos = GameManager.Instance.aigateObj[enemyGate].transform.localPosition;
                    }
                    else
                    {
                        searchAttackPos = GameManager.Instance.gateObj[track].transform.localPosition;
                    }
				} else if(helloAi) {
					searchAttackPos = GameManager.Instance.aicharPoint;
				} else if(helloPlayer) {
					searchAttackPos = GameManager.Instance.charPoint;
				} else {
					searchAttackPos = Vector3.zero;
				}
				
				// Vector3.zero is the "nothing to aim at" value, which sends the unit back to WALK
				// instead of picking an attack.
				if(searchAttackPos != Vector3.zero) {
					SelectAttackType();
				} else {
					ChangeState(MonState.WALK);
				}
			}
			break;	
		}
	}
	#endregion
	
	#region Monster Function
	/// <summary>
	/// Looks within attackrange for something to shoot and sets enemy, helloGate, helloAi or
	/// helloPlayer, moving to IDLE0. If nothing is found, the unit walks until it reaches targetX
	/// and then breathes. The targets searched depend on side and stage name.
	/// </summary>
	private void SearchAttack() {
		pos = trans.localPosition;
		
		if(!isAI) {
            if (DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily")
            {
                ClearEnemy();
                // In stage and daily, monsters on this track come first, then a live gate when
                // gateXpos[track] minus x is under attackrange. For example, a gate at 900, an
                // archer at 700 and range 250 give 200 < 250, so the gate is targeted.
                if (MonsterManager.Instance.SearchTrackMonster(trans.localPosition, track, true, attackrange, out enemyScript))
                {
                    SetEnemy(enemyScript);
                    ChangeState(MonState.IDLE0);
                }
                else
                {
                    if (GameManager.Instance.gatelife[track])
                    {
                        if (GameManager.Instance.gateXpos[track] - trans.localPosition.x < attackrange)
                        {
                            helloGate = true;
                            ChangeState(MonState.IDLE0);
                        }
                        else
                        {
                            if (!isAI)
                            {
                                if (trans.localPosition.x >= targetX)
                                {
                                    ChangeState(MonState.BREATH);
                                }
                                else
                                {
                                    ChangeState(MonState.WALK);
                                }
                            }
                            else
                            {
                                if (trans.localPosition.x <= targetX)
                                {
                                    ChangeState(MonState.BREATH);
                                }
                                else
                                {
                                    ChangeState(MonState.WALK);
                                }
                            }
                        }
                    } else {
						if (!isAI)
						{
							if (trans.localPosition.x >= targetX)
							{
								ChangeState(MonState.BREATH);
							}
							else
							{
								ChangeState(MonState.WALK);
							}
						}
						else
						{
							if (trans.localPosition.x <= targetX)
							{
								ChangeState(MonState.BREATH);
							}
							else
							{
								ChangeState(MonState.WALK);
							}
						}
					}
                }
            } else if(DataBase.Instance.selectstage == "infinity") {
				ClearEnemy();
				if (MonsterManager.Instance.SearchTrackMonster(trans.localPosition, track, true, attackrange, out enemyScript))
				{
					SetEnemy(enemyScript);
					ChangeState(MonState.IDLE0);
				} else {
					// infinity check
					for (int i = 0; i < 3; i++)
					{
						// Checks the three gates in index order and takes the first one below max
						// hit points that lies ahead in +x within range. It returns at once, so
						// the walking fallback is skipped.
						if (GameManager.Instance.aigatehp_me[i] < GameManager.Instance.aigateMaxhp[i])
						{
							if (GameManager.Instance.aigateObj[i].transform.localPosition.x > trans.localPosition.x)
							{
								if (GameManager.Instance.aigateObj[i].transform.localPosition.x - trans.localPosition.x < attackrange)
								{
									enemyGate = i;
									helloGate = true;
									ChangeState(MonState.IDLE0);
									return;
								}
							}
						}
					}
					if (!isAI)
					{
						if (trans.localPosition.x >= targetX)
						{
							ChangeState(MonState.BREATH);
						}
						else
						{
							ChangeState(MonState.WALK);
						}
					}
					else
					{
						if (trans.localPosition.x <= targetX)
						{
							ChangeState(MonState.BREATH);
						}
						else
						{
							ChangeState(MonState.WALK);
						}
					}
				}
			} else  {
				ClearEnemy();
				// Against the AI side: AI soldiers on this track first, then the AI character by
				// 2D distance, then damaged gates ahead. That loop breaks rather than returns, so
				// the check below decides the fallback.
				if(GameManager.Instance.solidierMng.SearchAISolidier(trans.localPosition,track,(float)attackrange,out enemyScript)) {
					SetEnemy(enemyScript);
					ChangeState(MonState.IDLE0);
				} else {
					if(Vector2.Distance(trans.localPosition,GameManager.Instance.aicharPoint) < attackrange) {
						helloAi = true;
						ChangeState(MonState.IDLE0);
					} else {
						
						// ai check
						for(int i = 0; i < 3; i++) {
							if(GameManager.Instance.aigatehp_me[i] < GameManager.Instance.aigateMaxhp[i]) {
								if(GameManager.Instance.aigateObj[i].transform.localPosition.x > trans.localPosition.x) {
									if(GameManager.Instance.aigateObj[i].transform.localPosition.x-trans.localPosition.x<attackrange) {
										enemyGate = i;
										helloGate = true;
										ChangeState(MonState.IDLE0);
										break;
									}
								}
							}
						}
					}
                    // Falls back to walking or breathing only when no search above set a target.
                    if (!helloGate && !helloAi && !helloPlayer && !enemy)
                    {
                        if (!isAI)
                        {
                            if (trans.localPosition.x >= targetX)
                            {
                                ChangeState(MonState.BREATH);
                            }
                            else
                            {
                                ChangeState(MonState.WALK);
                            }
                        }
                        else
                        {
                            if (trans.localPosition.x <= targetX)
                            {
                                ChangeState(MonState.BREATH);
                            }
                            else
                            {
                                ChangeState(MonState.WALK);
                            }
                        }
                    }
				}
			}
		} else {
			ClearEnemy();
			// AI archers look for player soldiers, then the player character, then gates below max
			// in aigatehp_enemy that lie behind in −x within range.
			if(GameManager.Instance.solidierMng.SearchSolidier(trans.localPosition,track,(float)attackrange,out enemyScript)) {
					SetEnemy(enemyScript);
					ChangeState(MonState.IDLE0);
			} else {
				if(Vector2.Distance(trans.localPosition,GameManager.Instance.charPoint) < attackrange) {
					helloPlayer = true;
					ChangeState(MonState.IDLE0);
				} else {

					// player check
					for(int i = 0; i < 3; i++) {
						if(GameManager.Instance.aigatehp_enemy[i] < GameManager.Instance.aigateMaxhp[i]) {
							if(GameManager.Instance.aigateObj[i].transform.localPosition.x < trans.localPosition.x) {
								if(trans.localPosition.x-GameManager.Instance.aigateObj[i].transform.localPosition.x < attackrange) {
									enemyGate = i;
									helloGate = true;
									ChangeState(MonState.IDLE0);
									break;
								}
							}
						}
					}
				}
                if (!helloGate && !helloAi && !helloPlayer && !enemy)
                {
                    if (!isAI)
                    {
                        if (trans.localPosition.x >= targetX)
                        {
                            ChangeState(MonState.BREATH);
                        }
                        else
                        {
                            ChangeState(MonState.WALK);
                        }
                    }
                    else
                    {
                        if (trans.localPosition.x <= targetX)
                        {
                            ChangeState(MonState.BREATH);
                        }
                        else
                        {
                            ChangeState(MonState.WALK);
                        }
                    }
                }
			}
		}
	}
	
	/// <summary>
	/// Picks the attack once per cycle. nextAttack starts at 1000 (normal) and SearchRuneAttack may
	/// swap in a rune id. nextAttackComplete then blocks another pick until the attack ends or idle
	/// resets it. A normal shot starts at once; a rune attack calls SetSkillPing(3, BREATH) first.
	/// </summary>
	private void SelectAttackType() {
		if(!nextAttackComplete) {

			nextAttack = 1000;

			SearchRuneAttack();

			nextAttackComplete = true;
			
			switch(nextAttack) {
				case 1000 : // normal
				ChangeState(MonState.ATTACK);
				break;
				default :
				SetSkillPing(3,MonState.BREATH);
				break;
			}
		}
	}
	#endregion
	
	#region Damage
	/// <summary>
	/// Ignored while invincible. When _isBansa is true and the bansa rune is positive, damage times
	/// its share is sent back to the attacker with _isBansa false, so 100 at 0.25 returns 25.
	/// Rune_Fair runs and Rune_Link may change the damage. Without FAIR, the damage becomes what
	/// GetInsteadUnit returns. DefenceRune adds to the reduction before base.Hit applies it.
	/// </summary>
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker,float _tempReduce,bool _egnoredef,bool _egnoremdef,bool _isBansa=true) {
		if(isInvincible) return;
		
		if(_isBansa) {
			if(rune_socket_bansa_per > 0 && attacker) {
				attacker.Hit(elem,_damage*rune_socket_bansa_per,"Solidier","long",attackType,null,0,false,false,false);
			}
			Rune_Fair();
			_damage = Rune_Link(_damage,_who,_attackLength,_attackType,attacker);
			if(!IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.FAIR])) {
				_damage = GameManager.Instance.solidierMng.GetInsteadUnit(isAI,track,elem,_damage,_who,_attackLength,_attackType,attacker,_tempReduce,_egnoredef,_egnoremdef);
			}
			_tempReduce += DefenceRune(attacker,_damage,_attackType);
		}
		base.Hit(elem,_damage,_who,_attackLength,_attackType,attacker,_tempReduce,_egnoredef,_egnoremdef, _isBansa);
	}
	#endregion
	
	#region Change Position
	/// <summary>
	/// Places the unit by column: x is 640 − col × 55, so column 3 gives 475. y is one of the three
	/// AI tracks chosen at random in aibattle or infinity, or monTrackY[row] elsewhere. AI units
	/// turn 180° around y. targetX is left as it is.
	/// </summary>
	public override void SetPositionNow(int _row,int _col) {
		pos = Vector3.zero;
		if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity") {
			pos.x = 640-_col*(55);

			pos.y = GameManager.Instance.aisolidierTrack[Random.Range(0,3)];
		} else {
			pos.x = 640-_col*(55);

			pos.y = GameManager.Instance.monTrackY[_row];
		}
		if(isAI) {
			trans.localEulerAngles = Vector3.up*180;
		}
		row = _row;
		trans.localPosition = pos;

		SetTrack();
		SetSpriteDepth(-1);
		
		SetTrackScale(pos);
	}

	/// <summary>
	/// Spawn placement from GetSetPos. The stop point is 55 ahead in the walk direction, or ±10000
	/// with front-move. row is stored as row × 3 + 1, so row 2 becomes 7. Track scaling is skipped
	/// while airborne. The double-call rune is rolled once per unit through the doublecall flag,
	/// and a roll under its share creates another archer after 0.3 s.
	/// </summary>
	public override void SetPosition(int _row,int _col) {
		pos = Vector3.zero;
		pos = GetSetPos(_row,_col);
		
		if(isAI) {
			trans.localEulerAngles = Vector3.up*180;
			if(IsEquipRune(RUNELIST.SK_FRONTMOVE.ToString())) {
				SetTargetX(-10000);
			} else {
				SetTargetX(pos.x-55);
			}
		} else {
			if(IsEquipRune(RUNELIST.SK_FRONTMOVE.ToString())) {
				SetTargetX(10000);
			} else {
				SetTargetX(pos.x+55);
			}
		}

		row = _row * 3 + 1;
		
		trans.localPosition = pos;
	
		SetTrack();
		SetSpriteDepth(-1);
		
		if(state!=MonState.AIRBORNE) {
			SetTrackScale(pos);
		}

		if(!doublecall && rune_socket_doublecall_per>0) {
			doublecall = true;
			float percent = Random.Range(0f,1f);
			if(percent < rune_socket_doublecall_per) {
				Invoke("DoubleCall",0.3f);
			}
		}
	}

	/// <summary>
	/// Player copies are created on this unit's track; the AI call passes no track.
	/// </summary>
	private void DoubleCall() {
		// The summoned archer is made as a double call (no card) on the same side as this one.
		if(isAI)
			GameManager.Instance.solidierMng.AICreateSolidier(monNameStr,false);
		else
			GameManager.Instance.solidierMng.CreateSolidier(monNameStr,false,track);
	}
	#endregion
}
