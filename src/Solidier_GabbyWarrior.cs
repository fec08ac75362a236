/*
 * Drives one melee soldier of the gabby tribe: one-time setup, per-spawn reset, placement, a
 * per-frame state machine, a sprite animation coroutine, and rune-driven attacks and defences.
 * OnceInit binds sprites and frame counts once, Init clamps rune stats and starts rune timers each
 * spawn, and SetPosition or SetPositionNow place the unit. Update walks the unit and, in BREATH,
 * picks ATTACK, SKILL0 or WALK from the queued nextAttack code and the contact flags. The Change
 * methods set the animation name, frame count and follow-up state, and AnimationLoop fires the
 * queued effect on a trigger frame, then resets nextAttack so Update can choose again. Hit runs
 * the defensive runes before handing the adjusted damage to the base class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Solidier_GabbyWarrior : BaseSolidier {
	float hitMove;

	BaseUnit tempEnemy;
	/// <summary>
	/// Frame count of the attack0 animation; ChangeAttack copies it into maxnum.
	/// </summary>
	int attack0num;
	/// <summary>
	/// Frame count of the skill animation; ChangeSkill0 copies it into maxnum, and the skill effect
	/// fires on frame 11.
	/// </summary>
	int skillnum;
	/// <summary>
	/// True while the hide rune keeps the unit translucent. SetPosition sets it, and the first
	/// ChangeAttack clears it and arms nextHideAttackPer.
	/// </summary>
	public bool isHide;

	/// <summary>
	/// Set to 0.3, 0.4 or 0.5 by ChangeDead on the first, second and third revival.
	/// </summary>
	float ottogiScale;
	/// <summary>
	/// Revival allowance taken from the ottogi rune's attrivalue[3]; it stays zero without that
	/// rune, so ChangeDead never revives.
	/// </summary>
	int maxottogicount;
	/// <summary>
	/// Revivals used so far this spawn; it also indexes the heal fraction in attrivalue.
	/// </summary>
	int nowottogicount;

	/// <summary>
	/// Scratch reference to the last pooled bomb bullet fetched; each rune effect overwrites it.
	/// </summary>
	Bullet_Bomb bulletBomb;
	/// <summary>
	/// Result of the plain Attack call; it is only stored.
	/// </summary>
	int returnpower;
	/// <summary>
	/// Bonus passed to the next plain Attack after leaving hide; it is zeroed once used and at
	/// Init.
	/// </summary>
	float nextHideAttackPer;
	/// <summary>
	/// Scratch key for the rune being checked in Hit; it is reassigned before each rune block.
	/// </summary>
	string temprunename;
	Bullet_Object bulletObj;

	/// <summary>
	/// One-time setup per pooled instance: fixes identity strings, animation frame counts and
	/// sizes, binds the sprites to the collection, then deactivates the object until it is spawned.
	/// </summary>
	public override void OnceInit() {
		base.OnceInit(
		);
		callCheckEnemy = true;

		searchXvalue = 100f;

		airType = "short";

		tribeType = UnitTribe.GABBY;

		attackLength = "short";

		monNameStr = "gabbywarrior";
		
		//커스텀 쉐이더 적용
		for( int k = 0 ; k < DataBase.Instance.gameCollect[ "solidier_" + monNameStr ].materials.Length ; k ++ ) {
			
			// The shader is set on the materials stored in the DataBase collection entry, not on a
			// per-instance copy, so every sprite bound to that entry draws with it.
			DataBase.Instance.gameCollect[ "solidier_" + monNameStr ].materials[ k ].shader = Shader.Find( "tk2d/BlendVertexColor" );
		}
		

		thisSprite.Collection = DataBase.Instance.gameCollect[ "solidier_" + monNameStr ];

		bashSprite.Collection = DataBase.Instance.gameCollect[ "solidier_" + monNameStr ];

		knockNextState = MonState.WALK;

		
		// AnimationLoop wraps to frame 0 after maxnum, and the plain attack lands when the attack
		// animation reaches frame 8.
		attackCheckFrame = 8;
		walknum = 14;
		hitnum = 7;
		attack0num = 14;
		idlenum = 17;
		breathnum = 14;

		skillnum = 13;


		spriteWidth = 76;
		spriteHeight = 140;

		thisSprite = moveRoot.transform.Find ( "sprite" ).GetComponent<tk2dSprite>();


		deadPos = new Vector3 ( 3f, 61f, 0f );

		width = 213;
		height = 209;
		SetSolidierNum();
		
		// The object stays inactive until a manager spawns it and Init runs.
		this.gameObject.SetActive ( false );
	}

	/// <summary>
	/// Per-spawn reset: clears the queued attack and revival state, reads rune stats, clamps each
	/// one to a symmetric range, floors base stats, and starts the heal, speeding and ottogi rune
	/// logic.
	/// </summary>
	public override void Init() {
		base.Init();
		initloopTime = 0.05f;

		initSkillHit = false;
		// -1 means nothing is queued; Update, AnimationLoop and CheckSpeeding all treat it as the
		// idle value.
		nextAttack = -1;
		nextAttackComplete = false;
		nowottogicount = 0;
		maxottogicount = 0;
		ottogiScale = 0f;

		//룬 파워 설정
		RuneStatCheck();

		// Each rune rate is clamped to its own symmetric limit. For example, runepower_per 0.9
		// becomes 0.6 and -0.8 becomes -0.6, while the heal rate is held within ±0.1.
		if ( runepower_per > 0.6f ) {
			runepower_per = 0.6f;
		}
		if ( runepower_per < -0.6f ) {
			runepower_per = -0.6f;
		}
		
		if ( rune_hp_per > 0.45f ) {
			rune_hp_per = 0.45f;
		}
		if ( rune_hp_per < -0.45f ) {
			rune_hp_per = -0.45f;
		}
		
		if ( rune_def_per > 0.5f ) {
			rune_def_per = 0.5f;
		}
		if ( rune_def_per < -0.5f ) {
			rune_def_per = -0.5f;
		}
		
		if ( rune_mdef_per > 0.5f ) {
			rune_mdef_per = 0.5f;
		}
		if ( rune_mdef_per < -0.5f ) {
			rune_mdef_per = -0.5f;
		}
		
		if ( rune_movespeed_per > 0.6f ) {
			rune_movespeed_per = 0.6f;
		}
		if ( rune_movespeed_per < -0.6f ) {
			rune_movespeed_per = -0.6f;
		}
		
		if ( rune_attackterm_per > 0.4f ) {
			rune_attackterm_per = 0.4f;
		}
		if ( rune_attackterm_per < -0.4f ) {
			rune_attackterm_per = -0.4f;
		}
		
		if ( rune_ppass_per > 0.5f ) {
			rune_ppass_per = 0.5f;
		}
		if ( rune_ppass_per < -0.5f ) {
			rune_ppass_per = -0.5f;
		}

		if ( rune_mpass_per > 0.5f ) {
			rune_mpass_per = 0.5f;
		}
		if ( rune_mpass_per < -0.5f ) {
			rune_mpass_per = -0.5f;
		}
		
		if ( elemental_damage_add_per > 0.7f ) {
			elemental_damage_add_per = 0.7f;
		}
		if ( elemental_damage_add_per < -0.7f ) {
			elemental_damage_add_per = -0.7f;
		}
		
		if ( elemental_damage_minus_per > 0.55f ) {
			elemental_damage_minus_per = 0.55f;
		}
		if ( elemental_damage_minus_per < -0.55f ) {
			elemental_damage_minus_per = -0.55f;
		}
		
		if ( rune_socket_doubleattack_per > 0.6f ) {
			rune_socket_doubleattack_per = 0.6f;
		}
		if ( rune_socket_doubleattack_per < -0.6f ) {
			rune_socket_doubleattack_per = -0.6f;
		}
		
		if ( rune_socket_doublecall_per > 0.2f ) {
			rune_socket_doublecall_per = 0.2f;
		}
		if ( rune_socket_doublecall_per < -0.2f ) {
			rune_socket_doublecall_per = -0.2f;
		}
		
		if ( rune_socket_bansa_per > 0.25f ) {
			rune_socket_bansa_per = 0.25f;
		}
		if ( rune_socket_bansa_per < -0.25f ) {
			rune_socket_bansa_per = -0.25f;
		}
		
		if ( rune_socket_blood_per > 0.6f ) {
			rune_socket_blood_per = 0.6f;
		}
		if ( rune_socket_blood_per < -0.6f ) {
			rune_socket_blood_per = -0.6f;
		}
		
		if ( rune_socket_heal_per > 0.1f ) {
			rune_socket_heal_per = 0.1f;
		}
		if ( rune_socket_heal_per < -0.1f ) {
			rune_socket_heal_per = -0.1f;
		}

		// Heal ticks start only for a positive heal rate, first after 3 seconds and then every 3
		// seconds.
		if ( rune_socket_heal_per > 0f ) {
			InvokeRepeating( "RuneSocketHeal", 3f, 3f );
		}

		// Base stat floors are hp and power at least 1, speed at least 10 and attack interval at
		// least 0.5. The current value is overwritten only when its floor applies.
		if( maxhp < 1f ) {
			maxhp = 1f;
			hp = maxhp;
		}
		if( beforepower < 1f ) {
			beforepower = 1f;
			power = beforepower;
		}
		if( beforespeed < 10f ) {
			beforespeed = 10f;
			speed = 10f;
		}
		
		if( beforeAttackTerm < 0.5f ) {
			beforeAttackTerm = 0.5f;
			attackTerm = 0.5f;
		}

		nextHideAttackPer = 0f;

		helloGate = false;//추가 초기화
		
		// The speeding rune is not fired here. CheckSpeeding queues it as nextAttack after the
		// rune's cooltime, and the attack animation then applies it.
		if( IsEquipRune ( RUNELIST.GABY_SPEEDING.ToString() ) ) {
			Invoke( "CheckSpeeding", (float)DataBase.Instance.runeInfoList[RUNELIST.GABY_SPEEDING.ToString()].cooltime );
		}

		if( IsEquipRune ( RUNELIST.GABY_OTTOGI.ToString() ) ) {
			nowottogicount = 0;
			// The revival count comes from attrivalue[3], while ChangeDead reads attrivalue at the
			// current count as the heal fraction, so earlier entries hold per-revival heal rates.
			maxottogicount = (int)DataBase.Instance.runeInfoList[RUNELIST.GABY_OTTOGI.ToString()].attrivalue[3];
		}
	}

	/// <summary>
	/// Coroutine that shows frame stateStr_num every loopTime seconds. It holds frames for
	/// control-loss states, fires queued rune or attack effects on their trigger frames, and
	/// changes to nextState once num passes maxnum.
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		

		thisSprite.SetSprite ( stateStr + "_" + num );
		thisSprite.gameObject.SetActive ( true );
		yield return new WaitForSeconds ( loopTime );

			while ( true ) {
			num ++;
			// While AIRBORNE, frames stop at 5 while airboneState is 0 and at the last hit frame
			// while it is 1.
			if( state == MonState.AIRBORNE ) {
				if( num >= 5 && airboneState == 0 ) {
					num = 5;
				}
				if( num >= hitnum && airboneState == 1 ) {
					num = hitnum;
				}
			}
			// Knockback, stun, icicle and waterball freeze on frame 5 until another state change
			// resets num.
			if( state == MonState.KNOCKBACK ) {
				if( num > 5 ) {
					num = 5;
				}
			}
			if( state == MonState.STUN ) {
				if( num > 5 ) {
					num = 5;
				}
			}
			if( state == MonState.ICICLE ) {
				if( num > 5 ) {
					num = 5;
				}
			}
			if( state == MonState.WATERBALL ) {
				if( num > 5 ) {
					num = 5;
				}
			}
			// WAKE holds frame 5 only while moveRoot is still offset from its origin, so the
			// remaining frames play once it is back at zero.
			if( state == MonState.WAKE ) {
				if( num > 5 ) {//기절은 일어나는 애니를 멈춰준다
					if( moveRootTrans.localPosition != Vector3.zero ) {
						num = 5;
					}
				}
			}
			if( state == MonState.SKILL0 ) {

				// Frame 11 of the skill animation triggers the queued skill rune. Afterwards
				// nextAttack and attack permission are cleared whichever rune ran.
				if( num == 11 ) {
					PlayRuneSound();
					//룬기별로 분리----------------------------------
					if( nextAttack == (int)RUNELIST.GABY_TISSUE ) {
						ShortRuneAttack( nextAttack );
					}
					else if( nextAttack == (int)RUNELIST.GABY_GABYSHAPE ) {
						// The shape rune makes two searches. Each result is kept in monLshort and
						// passed to the next search as its third argument; a null result skips the
						// bomb for that pass.
						BaseUnit monLshort = null;
						BaseUnit monLshort2 = null;
						
						for ( int i = 0 ; i < 2 ; i ++ ) {
							
							monLshort2 = null;
							
							// AI units search player soldiers, and player units search AI soldiers
							// in the aibattle stage or monsters otherwise. The search range is
							// attrivalue[1].
							if ( isAI ) {
								monLshort2 = GameManager.Instance.solidierMng.SearchNearLongSolidier( trans.localPosition, DataBase.Instance.runeInfoList[RUNELIST.GABY_GABYSHAPE.ToString()].attrivalue[1], monLshort );
							}
							else {
								if( DataBase.Instance.selectstage == "aibattle" ) {
									monLshort2 = GameManager.Instance.solidierMng.SearchNearLongAISolidier( trans.localPosition, (int)DataBase.Instance.runeInfoList[RUNELIST.GABY_GABYSHAPE.ToString()].attrivalue[1], monLshort );
								}
								else {
									monLshort2 = MonsterManager.Instance.SearchNearLongMonster( trans.localPosition, (int)(DataBase.Instance.runeInfoList[RUNELIST.GABY_GABYSHAPE.ToString()].attrivalue[1] ), monLshort );
								}
							}
							monLshort = monLshort2;
							
							if( monLshort2 != null ) {
								searchAttackPos = monLshort2.transform.localPosition;
								// Raises the hit point to the target's middle. A target at scale 1
								// with moveRoot y 0 and spriteHeight 140 gets +70.
								searchAttackPos.y += ( monLshort2.moveRootTrans.localPosition.y * monLshort2.transform.localScale.x + monLshort2.spriteHeight / 2 * monLshort2.transform.localScale.x );//솔져 키만큼 더해주어 정중앙을 찾게해줌 
								//기둥 생성
								bulletNum = GameManager.Instance.bulletMng.ActiveBullet( "boom" );
								if( bulletNum != -1 ) { 
									bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb( bulletNum );
									
									bulletBomb.Init( elemental, attackType, this, searchAttackPos, Vector3.zero, GameManager.Instance.GetAtlas( "common_effect" ), "gabbyhead_", 9, 0.08f, true, false, false );
									
									// Damage is GetFinalPower of attrivalue[0] with attrivalue[2]
									// as the last argument. The two target tags swap with the
									// unit's side.
									if( isAI ) {
										bulletBomb.SetTargetInfo( bulletNum, "Monster", "NotMonster", false, GetFinalPower( DataBase.Instance.runeInfoList[RUNELIST.GABY_GABYSHAPE.ToString()].attrivalue[0] ), "NoAttack", 0f, DataBase.Instance.runeInfoList[RUNELIST.GABY_GABYSHAPE.ToString()].attrivalue[2] );
									}
									else {
										bulletBomb.SetTargetInfo( bulletNum, "Solidier", "Monster", false, GetFinalPower( DataBase.Instance.runeInfoList[RUNELIST.GABY_GABYSHAPE.ToString()].attrivalue[0] ), "NoAttack", 0f, DataBase.Instance.runeInfoList[RUNELIST.GABY_GABYSHAPE.ToString()].attrivalue[2] );
									}
									// The bomb is limited to the target's track, drawn one sort
									// order above it, and given a fixed 100 by 100 collider.
									bulletBomb.SetTargetTrack( monLshort2.track );
									bulletBomb.SetColNumber( 3 );
									bulletBomb.SetDeathless();
									bulletBomb.SetDepth( monLshort2.thisSprite.SortingOrder + 1 );
									bulletBomb.SetAI( isAI );
									bulletBomb.SetEgnoreGate();
									bulletBomb.SetEgnorePlayer();
									bulletBomb.SetCollider( Vector3.zero, new Vector3( 100f, 100f, 1f ) );
								}
							}
						}
					}

					// Clearing nextAttack returns BREATH to its normal decision path;
					// attackPossible stays false until it is set again.
					nextAttack = -1;
					nextAttackComplete = false;
					attackPossible = false;
					SetAttackPossibleInit();
				}
			}

			if( state == MonState.ATTACK ) {
				// When nothing is queued, -1 becomes 1000 before the switch. ChangeAttack also
				// excludes 1000 from the bash effect.
				if( num == attackCheckFrame ) {
					AudioManager.Instance.Play ( 57, false, "effect", 4 );

					if( nextAttack == -1 ) {
						nextAttack = 1000;
					}
					// Weapon runes share one melee path, speeding and iceblow have their own
					// effects, and any other code runs the plain Attack.
					switch ( nextAttack ) {
					case (int)RUNELIST.BATON:
					case (int)RUNELIST.BAMBOO:
					case (int)RUNELIST.ELEFANT:
					case (int)RUNELIST.BADUK:
					case (int)RUNELIST.HITHAMMER:
					case (int)RUNELIST.MARBLE_NOR:
					case (int)RUNELIST.MARBLE_RED:
					case (int)RUNELIST.MARBLE_ORE:
					case (int)RUNELIST.DEERHORN:
					case (int)RUNELIST.PENCIL:
					case (int)RUNELIST.TREEBRANCH:
					case (int)RUNELIST.RICECAKE:
					case (int)RUNELIST.WATERMELON:
					case (int)RUNELIST.EGGPLANT:
					case (int)RUNELIST.HOCHIMIN:
					case (int)RUNELIST.SWORD_ICE:
					case (int)RUNELIST.SWORD_PASPA:
					case (int)RUNELIST.SWORD_BROKEN:
					case (int)RUNELIST.HAMMER_WOODEN:
					case (int)RUNELIST.HAMMER_SMALL:
					case (int)RUNELIST.HAMMER_BIG:
					case (int)RUNELIST.AXE_WOODEN:
					case (int)RUNELIST.AXE_ICE:
					case (int)RUNELIST.AXE_PASPA:
					case (int)RUNELIST.LONGSWORD_ICE:
					case (int)RUNELIST.RAPIER_PASPA:
					case (int)RUNELIST.FISH:
					case (int)RUNELIST.FISHROD:
					case (int)RUNELIST.IDOL_WHITE:
					case (int)RUNELIST.IDOL_WOOD:
					case (int)RUNELIST.STATUE_WHITE:
					case (int)RUNELIST.STATUE_WOOD:
					case (int)RUNELIST.POLESWORD_ICE:
					case (int)RUNELIST.POLESWORD_PASPA:
					case (int)RUNELIST.ARMYSWORD_BROKEN:
					case (int)RUNELIST.ARMYSWORD_PASPA:
					case (int)RUNELIST.LAVASOUL_NICKEL:
					case (int)RUNELIST.LAVASOUL_TITANIUM:
					case (int)RUNELIST.LAVASOUL_PLATINUM:
					case (int)RUNELIST.LAVASOUL_WOODEN:
					case (int)RUNELIST.MISTERY_BIG:
					case (int)RUNELIST.MISTERY_GOLD:
					case (int)RUNELIST.MISTERY_RED:
					case (int)RUNELIST.MISTERY_NOR:
						PlayRuneSound();
						ShortRuneAttack( nextAttack );
						break;

					case (int)RUNELIST.GABY_SPEEDING:
						PlayRuneSound();
						// The buff applies only when the rune has a cooldown entry and that entry
						// is true.
						if( skillCoolList.ContainsKey( RUNELIST.GABY_SPEEDING.ToString() ) ) {
						if( skillCoolList[RUNELIST.GABY_SPEEDING.ToString()] ) {
							SetDamageLabel( RUNELIST.GABY_SPEEDING.ToString(), true );
							
							// The side's alive list is copied into an array and the array is
							// walked. Only units on this unit's track get the move speed buff with
							// attrivalue[0] and attrivalue[1].
							if ( isAI ) {
								BaseUnit[] targetlist = new BaseUnit[ GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count ];
								GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo ( targetlist );
								
								for ( int i = 0 ; i < targetlist.Length ; i ++ ) {
									
									if ( targetlist[i].track == track ) {
										targetlist[i].AddBuff ( UnitBuffType.MOVESPEED_PER, DataBase.Instance.runeInfoList[RUNELIST.GABY_SPEEDING.ToString()].attrivalue[0], DataBase.Instance.runeInfoList[RUNELIST.GABY_SPEEDING.ToString()].attrivalue[1], true );
									}
								}
							}
							else {
								BaseUnit[] targetlist = new BaseUnit[ GameManager.Instance.solidierMng.aliveSolidierScriptList.Count ];
								GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo ( targetlist );
								
								for ( int i = 0 ; i < targetlist.Length ; i ++ ) {
									
									if ( targetlist[i].track == track ) {
										targetlist[i].AddBuff ( UnitBuffType.MOVESPEED_PER, DataBase.Instance.runeInfoList[RUNELIST.GABY_SPEEDING.ToString()].attrivalue[0], DataBase.Instance.runeInfoList[RUNELIST.GABY_SPEEDING.ToString()].attrivalue[1], true );
									}
								}
							}							
						}}
						break;
							
					// Iceblow places a bomb 70 units ahead on this soldier track, to the left for
					// AI units because they walk left. Arena stages move it to the shared AI track
					// centre.
					case (int)RUNELIST.GABY_ICEBLOW:
						PlayRuneSound();
						SetDamageLabel( RUNELIST.GABY_ICEBLOW.ToString(), true );
						//기둥 생성
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet( "boom" );
						if( bulletNum != -1 ) {
							bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb( bulletNum );
							
							if ( isAI ) {
								searchAttackPos = new Vector3 ( trans.localPosition.x - 70f, (float)GameManager.Instance.solidierTrackY[ track ], 0f );
							}
							else {
								searchAttackPos = new Vector3 ( trans.localPosition.x + 70f, (float)GameManager.Instance.solidierTrackY[ track ], 0f );
							}
							
							if( DataBase.Instance.selectstage == "aibattle" ||
							    DataBase.Instance.selectstage == "infinity") {
								searchAttackPos.y = GameManager.Instance.aiTrackCenter;
							}
							
							bulletBomb.Init( elemental, "m", null, searchAttackPos, Vector3.zero, GameManager.Instance.GetAtlas( "gameobject" ), "alpha", 2, 0f, true, false, false );
							bulletBomb.SetAI( isAI );
							bulletBomb.SetOpenCollider();
							// The scope count is attrivalue[2] and damage is GetFinalPower of
							// attrivalue[0]. attrivalue[1] is the last argument, next to the
							// CreateIceEarth name.
							bulletBomb.SetScopeCount( (int)DataBase.Instance.runeInfoList[RUNELIST.GABY_ICEBLOW.ToString()].attrivalue[2] );
							
							if( isAI ) {
								bulletBomb.SetTargetInfo( bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower( DataBase.Instance.runeInfoList[RUNELIST.GABY_ICEBLOW.ToString()].attrivalue[0] ), "CreateIceEarth", 0f, DataBase.Instance.runeInfoList[RUNELIST.GABY_ICEBLOW.ToString()].attrivalue[1] );//몬스터의 다리위치 콜라이더를 받아옴
								bulletBomb.SetCollider( new Vector3( 0f, 0f, 0f ), new Vector3( 100f, 110f, 1f ) );
							}
							else {
								bulletBomb.SetTargetInfo( bulletNum, "Solidier", "MonsterFootCollider", true, GetFinalPower( DataBase.Instance.runeInfoList[RUNELIST.GABY_ICEBLOW.ToString()].attrivalue[0] ), "CreateIceEarth", 0f, DataBase.Instance.runeInfoList[RUNELIST.GABY_ICEBLOW.ToString()].attrivalue[1] );
								bulletBomb.SetCollider( new Vector3( 0f, 0f, 0f ), new Vector3( 100f, 110f, 1f ) );
							}
							
							bulletBomb.SetTargetTrack( track );
							bulletBomb.SetGateTrack( track );
							
						}
						break;
						
					default:
						// Only the plain attack clears fastattack here. While fastattack is true,
						// both the reset below and the end-of-animation state change are skipped.
						fastattack = false;
						// The hide bonus is consumed by one plain attack and then zeroed.
						returnpower = Attack( nextHideAttackPer );
						nextHideAttackPer = 0f;
						break;
					}
					
					if( !fastattack ) {
						nextAttack = -1;
						nextAttackComplete = false;

						attackPossible = false;
						SetAttackPossibleInit();
					}
				}
			}

			// After the last frame, HIT goes to WALK without an enemy or to BREATH with one, and
			// other states go to nextState.
			if( num > maxnum ) {
				num = 0;

				SetAttackPossibleInit();
				if( state == MonState.HIT ) {
					if( enemy == null ) {
						ChangeState ( MonState.WALK );
					}
					else {
						ChangeState ( MonState.BREATH );
					}
				}
				else {
					if( !fastattack ) {
						ChangeState ( nextState );
					}
				}
			}

			thisSprite.SetSprite ( stateStr + "_" + num );
			// bashSprite copies the frame only while bashSpriteLife is true.
			if( bashSpriteLife ) {
				bashSprite.SetSprite ( stateStr + "_" + num );
			}
			yield return new WaitForSeconds ( loopTime );
		}
	}
	
	/// <summary>
	/// Both idle variants loop the idle frames and then walk.
	/// </summary>
	public override bool ChangeIdle0() {
		ChangeStateInit();
		stateStr = "idle0";
		maxnum = idlenum;
		
		nextState = MonState.WALK;
		
		return true;
	}
	
	public override bool ChangeIdle1() {
		ChangeStateInit();
		stateStr = "idle1";
		maxnum = idlenum;
		
		nextState = MonState.WALK;
		
		return true;
	}

	/// <summary>
	/// Entering WALK drops any queued attack code, so Update keeps walking until new contact or a
	/// new queued code.
	/// </summary>
	public override bool ChangeWalk() {
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextAttack = -1;
		
		nextState = MonState.WALK;
		
		
		nextAttackComplete = false;
		return true;
	}
	
	public override bool ChangeKnockBack () {
		// A unit that is already in a control-loss state refuses another one, so an ongoing
		// knockback, stun, airborne, icicle, waterball or wake is never restarted. Returning false
		// reports that no change happened.
		if( state == MonState.AIRBORNE || 
		    state == MonState.WAKE ||
		    state == MonState.KNOCKBACK ||
		    state == MonState.WATERBALL ||
		    state == MonState.STUN ||
		    state == MonState.ICICLE ) {
			return false;
		}
		ChangeStateInit();
		
		base.ChangeKnockBack();
		
		stateStr = "hit";
		maxnum = hitnum;
		
		// Knockback plays the hit frames, then goes to WAKE.
		nextState = MonState.WAKE;
		return true;
	}

	/// <summary>
	/// Uses the same guard as knockback. A plain hit aims for BREATH, but AnimationLoop sends HIT
	/// to WALK when enemy is null.
	/// </summary>
	public override bool ChangeHit () {
		if( state == MonState.AIRBORNE || 
		    state == MonState.WAKE ||
		    state == MonState.KNOCKBACK ||
		    state == MonState.WATERBALL ||
		    state == MonState.STUN ||
		    state == MonState.ICICLE ) {
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.BREATH;
		return true;
	}
	
	/// <summary>
	/// Unless NOSKILL is active and while revivals remain, death is cancelled and false is
	/// returned. hp is healed by maxhp times attrivalue[count] and the count advances; for example,
	/// maxhp 200 with attrivalue[0] 0.5 heals 100 on the first revival.
	/// </summary>
	public override bool ChangeDead () {
		if( IsBuff ( UnitBuffType.NOSKILL ) == false ) {
			if( nowottogicount < maxottogicount ) {
				SetDamageLabel( RUNELIST.GABY_OTTOGI.ToString(), true );
				Heal ( maxhp * DataBase.Instance.runeInfoList[RUNELIST.GABY_OTTOGI.ToString()].attrivalue[nowottogicount] );
				// ottogiScale is set only for counts 0 to 2. SetTrackScale then rescales the unit
				// at its current pos.
				switch ( nowottogicount ) {
				case 0:
					ottogiScale = 0.3f;
					break;
				case 1:
					ottogiScale = 0.4f;
					break;
				case 2:
					ottogiScale = 0.5f;
					break;
				}
				
				SetTrackScale( pos );
				nowottogicount ++ ;
				return false;
			}
		}
		
		// Real death hides the sprite and disables the body collider, so hits no longer register
		// on this unit.
		ChangeStateInit();
		
		base.ChangeDead();
		
		thisSprite.gameObject.SetActive ( false );
		
		
		bodyCollider.enabled = false;
		
		// Hit skips GetInsteadUnit when FAIR is equipped; on death the manager's DeadInsteadDelete
		// receives this unit.
		if( IsEquipRune ( RUNELIST.FAIR.ToString() ) ) {
			GameManager.Instance.solidierMng.DeadInsteadDelete( this );
		}
		
		return true;
	}

	/// <summary>
	/// The attack animation runs at 0.02 s per frame, faster than the 0.05 s set at Init.
	/// </summary>
	public override bool ChangeAttack () {
		if( state == MonState.AIRBORNE || 
		    state == MonState.WAKE ||
		    state == MonState.KNOCKBACK ||
		    state == MonState.WATERBALL ||
		    state == MonState.STUN ||
		    state == MonState.ICICLE ) {
			return false;
		}
		ChangeStateInit();
		
		stateStr = "attack0";
		
		
		loopTime = 0.02f;
		
		maxnum = attack0num;
		
		// The bash effect scales up only for queued rune codes, not for -1 or 1000.
		if ( nextAttack != 1000 && nextAttack != -1 ) {
			BashScaleUp ();
		}

		// Attacking breaks hide: full opacity and the shadow return, and the hide rune's
		// attrivalue[0] is stored for the next plain Attack.
		if ( isHide ) {
			isHide = false;
			initColor = Color.white;
			thisColor = Color.white;
			isColoring = false;
			thisSprite.color = initColor;
			
			shadowSprite.GetComponent<MeshRenderer>().enabled = true;

			nextHideAttackPer = DataBase.Instance.runeInfoList[RUNELIST.GABY_HIDE.ToString()].attrivalue[0];
		}

		nextState = MonState.BREATH;
		return true;
	}
	
	/// <summary>
	/// Skill state for the tissue and shape runes. It has no control-loss guard and always shows
	/// the bash effect.
	/// </summary>
	public override bool ChangeSkill0 () {
		
		ChangeStateInit();
		stateStr = "skill";
		maxnum = skillnum;
		
		BashScaleUp ();
		
		nextState = MonState.WALK;
		
		
		return true;
	}
	
	public override bool ChangeBreath () {
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		
		nextState = MonState.BREATH;
		
		return true;
	}
	
	//기절상태로 날아감
	public override bool ChangeAirborne() {
		if( state == MonState.AIRBORNE || 
		    state == MonState.WAKE ||
		    state == MonState.KNOCKBACK ||
		    state == MonState.WATERBALL ||
		    state == MonState.STUN ||
		    state == MonState.ICICLE ) {
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WALK;
		
		StartCoroutine ( "AirboneMove" );
		
		return true;
	}

	public override bool ChangeStun() {

		if( state == MonState.AIRBORNE || 
		    state == MonState.WAKE ||
		    state == MonState.KNOCKBACK ||
		    state == MonState.WATERBALL ||
		    state == MonState.STUN ||
		    state == MonState.ICICLE ) {
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;

		return true;
	}

	public override bool ChangeWaterBall() {
		if( state == MonState.AIRBORNE || 
		    state == MonState.WAKE ||
		    state == MonState.KNOCKBACK ||
		    state == MonState.WATERBALL ||
		    state == MonState.STUN ||
		    state == MonState.ICICLE ) {
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeIcicle() {
		if( state == MonState.AIRBORNE || 
		    state == MonState.WAKE ||
		    state == MonState.KNOCKBACK ||
		    state == MonState.WATERBALL ||
		    state == MonState.STUN ||
		    state == MonState.ICICLE ) {
			return false;
		}
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;
		
		return true;
	}

	/// <summary>
	/// Only a repeated WAKE is refused; a wake may follow any control-loss state.
	/// </summary>
	public override bool ChangeWake() {
		if( state == MonState.WAKE ) {
			return false;
		}
		
		base.ChangeWake();
		
		ChangeStateInit();
		
		return true;
	}
	
	/// <summary>
	/// When _isBansa is true, the reflect, god buff, madness, fair, link, substitute and defence
	/// runes adjust damage and reduction before base Hit applies them. Reflected hits pass _isBansa
	/// false, so a hit sent back from another reflecting unit is not reflected again.
	/// </summary>
	public override void Hit ( typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true ) {
		if ( isInvincible ) {
			return;
		}

		if ( _isBansa ) {
			if ( rune_socket_bansa_per > 0f ) {
			
				if ( attacker ) {
					// Reflect returns _damage times the rate as a long-range hit with no attacker.
					// For example, 100 damage at 0.25 returns 25.
					attacker.Hit ( elem, _damage * rune_socket_bansa_per, "Solidier", "long", attackType, null, 0f, _egnoredef, _egnoremdef, false );
				}
			}

			temprunename = DataBase.Instance.runeenumlist[RUNELIST.GABY_WAROFGOD];
			if( IsEquipRune( temprunename ) ) {
				// The god buff rolls once per hit against appearPer, and only when it is not
				// already active and the rune's cooldown entry is true.
				randf = Constants.GetRandRuneSkillPercent();

				if( !IsBuff ( UnitBuffType.GODBUFF ) ) {
				if( randf < DataBase.Instance.runeInfoList[temprunename].appearPer ) {
					if( skillCoolList.ContainsKey( temprunename ) ) {
					if( skillCoolList[temprunename] ) {

						BashScaleUp();
						PlayRuneSound();
						AddBuff ( UnitBuffType.GODBUFF, DataBase.Instance.runeInfoList[temprunename].attrivalue[2], DataBase.Instance.runeInfoList[temprunename].attrivalue[0], false );

						CompleteDefRune( attacker, temprunename );
						SetDamageLabel( temprunename, true );
					}}
				}}
			}

			temprunename = DataBase.Instance.runeenumlist[RUNELIST.GABY_MADNESS];
			// Madness has no random roll. Every hit while its cooldown entry is true gives units
			// on this track power and attack speed buffs from attrivalue[1] and attrivalue[2],
			// each paired with attrivalue[0].
			if( IsEquipRune( temprunename ) ) {
				if( skillCoolList.ContainsKey( temprunename ) ) {
				if( skillCoolList[temprunename] ) {
					PlayRuneSound();
					if( isAI ) {
						BaseUnit[] targetlist = new BaseUnit[ GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count ];
						GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo ( targetlist );
						
						for ( int i = 0 ; i < targetlist.Length ; i ++ ) {
							
							if ( targetlist[i].track == track ) {
								targetlist[i].AddBuff ( UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList[temprunename].attrivalue[1], DataBase.Instance.runeInfoList[temprunename].attrivalue[0], true );
								targetlist[i].AddBuff ( UnitBuffType.ATTACKSPEED_PER, DataBase.Instance.runeInfoList[temprunename].attrivalue[2], DataBase.Instance.runeInfoList[temprunename].attrivalue[0], true );
							}
						}
					}					
					else {
						BaseUnit[] targetlist = new BaseUnit[ GameManager.Instance.solidierMng.aliveSolidierScriptList.Count ];
						GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo ( targetlist );
						
						for ( int i = 0 ; i < targetlist.Length ; i ++ ) {
							
							if ( targetlist[i].track == track ) {
								targetlist[i].AddBuff ( UnitBuffType.POWER_PER, DataBase.Instance.runeInfoList[temprunename].attrivalue[1], DataBase.Instance.runeInfoList[temprunename].attrivalue[0], true );
								targetlist[i].AddBuff ( UnitBuffType.ATTACKSPEED_PER, DataBase.Instance.runeInfoList[temprunename].attrivalue[2], DataBase.Instance.runeInfoList[temprunename].attrivalue[0], true );
							}
						}
					}
					
					CompleteDefRune( attacker, temprunename );
					SetDamageLabel( temprunename, true );
				}}
			}
			
			Rune_Fair ();
			
			//체력 공유 processing - 체력 공유는 자기 자신까지 영향을 받기 때문에 맨위로 옮김
			_damage = Rune_Link ( _damage, _who, _attackLength, _attackType, attacker );//체력 나누어 가짐
			
			//몬스터일경우 - 솔져가 너무 많을 경우가 있어서 함수화 하여 한번에 처리
			if( !IsEquipRune ( DataBase.Instance.runeenumlist[RUNELIST.FAIR] ) ) {
				// Without FAIR, the manager's GetInsteadUnit receives the full hit and returns the
				// damage this unit still takes.
				_damage = GameManager.Instance.solidierMng.GetInsteadUnit ( isAI, track, elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef );
			}

			//방어 룬***
			_tempReduce += DefenceRune( attacker, _damage, _attackType );//회피----빠져나옴 위험을 감지하여 회피한다 밑에는 evaded에 따르는 변화수치
		}

		// Reached by every hit that is not blocked by invincibility, with damage already adjusted
		// when _isBansa was true.
		base.Hit ( elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa );
	}

	/// <summary>
	/// Per-frame logic covers only WALK and BREATH; other states advance through AnimationLoop and
	/// the Change methods. BaseUpdate runs first each frame.
	/// </summary>
	void Update() {
		BaseUpdate ();

		switch ( state ) {
		case MonState.WALK:
			// Any queued attack code or contact with an enemy, player or AI stops the walk.
			if ( ( nextAttack != -1 ) || enemy || helloPlayer || helloAi ) {
				ChangeState ( MonState.BREATH, false );
			}
			else {
				// At a gate, arena stages compare the relevant gate's hp with its max, and other
				// stages check gatelife. When hp is at or above max, or the gate is not alive,
				// helloGate is cleared; otherwise the unit stops.
				if( helloGate ) {
					//AI인 경우는 공격조건실패이므로 서있도록함
					if( DataBase.Instance.selectstage == "aibattle" ||
					    DataBase.Instance.selectstage == "infinity") {
						if( isAI ) {
							if( GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate] ) {
								helloGate = false;
							}
							else {
								ChangeState ( MonState.BREATH, false );
							}
						}
						else {
							if( GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate] ) {
								helloGate = false;
							}
							else {
								ChangeState ( MonState.BREATH, false );
							}
						}
					}
					else {
						if( !GameManager.Instance.gatelife[enemyGate] ) {
							helloGate = false;
						}
						else {
							ChangeState ( MonState.BREATH, false );
						}
					}
				}
				else {
					// Moves along x by deltaTime times speed times gameTimeScale, leftward for AI
					// units. For example, speed 60 at 60 fps and scale 1 moves 1 unit per frame.
					pos = trans.localPosition;
					if ( isAI ) {
						pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
					}
					else {
						pos.x += Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
					}
					trans.localPosition = pos;
				}
			}
			break;

		case MonState.BREATH:
			// With nothing queued, BREATH attacks once attackPossible allows it. Unit contact
			// comes first, then a standing gate, then enemy; with no target, nextState becomes
			// WALK so the breath loop ends in walking.
			if( nextAttack == -1 ) {
				if ( attackPossible ) {
					if ( helloAi || helloPlayer ) {
						ChangeState ( MonState.ATTACK, false );
					}
					else if( helloGate ) {//몬스터 아니면 피문폿을 가르킴
						if( DataBase.Instance.selectstage == "aibattle" ||
						    DataBase.Instance.selectstage == "infinity") {
							if( isAI ) {
								if( GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate] ) {
									helloGate = false;
									ChangeState ( MonState.WALK, false );
								}
								else {
									ChangeState ( MonState.ATTACK, false );
								}
							}
							else {
								if( GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate] ) {
									helloGate = false;
									ChangeState ( MonState.WALK, false );
								}
								else {
									ChangeState ( MonState.ATTACK, false );
								}
							}
						}
						else {
							if( !GameManager.Instance.gatelife[enemyGate] ) {
								helloGate = false;
								ChangeState ( MonState.WALK, false );
							}
							else {
								ChangeState ( MonState.ATTACK, false );
							}
						}
					}
					else {
						if ( enemy == null ) {
							nextState = MonState.WALK;
						}
						else {
							ChangeState ( MonState.ATTACK, false );
						}
					}
				}
				else {
					// While attackPossible is false, a gate that is refilled or no longer alive
					// sends the unit back to walking at once.
					if( helloGate ) {
						if( DataBase.Instance.selectstage == "aibattle" ||
						    DataBase.Instance.selectstage == "infinity") {
							if( isAI ) {
								if( GameManager.Instance.aigatehp_enemy[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate] ) {
									helloGate = false;
									ChangeState ( MonState.WALK, false );
								}
							}
							else {
								if( GameManager.Instance.aigatehp_me[enemyGate] >= GameManager.Instance.aigateMaxhp[enemyGate] ) {
									helloGate = false;
									ChangeState ( MonState.WALK, false );
								}
							}
						}
						else {
							if( !GameManager.Instance.gatelife[enemyGate] ) {
								helloGate = false;
								ChangeState ( MonState.WALK, false );
							}
						}
					}
					else {
						if ( enemy == null && helloGate == false && helloAi == false && helloPlayer == false ) {
							nextState = MonState.WALK;
						}
					}
				}
			}
			else {
				// Queued ATTACK_1 attacks even during bashping. Tissue and shape go to SKILL0 and
				// any other rune goes to ATTACK, but all of them wait until bashping is false.
				if ( attackPossible ) {
					if ( nextAttack == (int)RUNELIST.ATTACK_1 ) {
						ChangeState ( MonState.ATTACK, false );
					}
					else if ( nextAttack == (int)RUNELIST.GABY_TISSUE ) {
						if ( !bashping ) {
							ChangeState ( MonState.SKILL0, false );
						}
					}
					else if ( nextAttack == (int)RUNELIST.GABY_GABYSHAPE ) {
						if ( !bashping ) {
							ChangeState ( MonState.SKILL0, false );
						}
					}
					else {
						if ( !bashping ) {
							ChangeState ( MonState.ATTACK, false );
						}
					}
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Direct placement sets x to 640 minus 55 per column, so column 2 gives 530. y is a random AI
	/// track in arena stages, otherwise the row's monster track, and row keeps _row unchanged.
	/// </summary>
	public override void SetPositionNow ( int _row, int _col ) {
		pos = Vector3.zero;
		
		if( DataBase.Instance.selectstage == "aibattle" ||
		    DataBase.Instance.selectstage == "infinity") {
			pos.x = 640 - _col * 55;
			pos.y = GameManager.Instance.aisolidierTrack[Random.Range(0,3)];
		}
		else {
			pos.x = 640 - _col * 55;
			pos.y = GameManager.Instance.monTrackY[_row];
		}

		
		if ( isAI ) {
			// AI units are turned 180 degrees about y so they face left, matching their leftward
			// walk.
			trans.localEulerAngles = Vector3.up * 180f;
		}
		
		row = _row;
		
		trans.localPosition = pos;
		SetTrack();
		SetSpriteDepth ( -1 );
		SetTrackScale ( pos );
	}
	
	/// <summary>
	/// Grid placement stores row as _row*3+1, so row 1 becomes 4, then applies hide and the
	/// double-call roll.
	/// </summary>
	public override void SetPosition ( int _row, int _col ) {
		// row, col 에 맞게 위치 조절  ( 0 row 가 맨위 )
		pos = GetSetPos ( _row, _col );
		
		if( isAI ) {
			trans.localEulerAngles = Vector3.up * 180f;
		}
		
		row = _row * 3 + 1;
		
		trans.localPosition = pos;
		SetTrack ();
		SetSpriteDepth ( -1 );
		SetTrackScale ( pos );

		// Hide draws the sprite at 10% opacity and turns off the shadow until ChangeAttack reveals
		// the unit.
		if( IsEquipRune ( RUNELIST.GABY_HIDE.ToString() ) ) {

			isHide = true;

			initColor = new Color ( 1f, 1f, 1f, 0.1f );
			thisColor = new Color ( 1f, 1f, 1f, 0.1f );
			isColoring = true;
			thisSprite.color = initColor;
			
			shadowSprite.GetComponent<MeshRenderer>().enabled = false;
		}
		else {

			isColoring = false;
			initColor = Color.white;
			thisColor = Color.white;
			thisSprite.color = initColor;
			
			shadowSprite.GetComponent<MeshRenderer>().enabled = true;
		}

		//힘악한 방문자
		if( !doublecall ) {
			// doublecall is set before the roll, so this unit rolls only once. With a rate of 0.2,
			// a roll of 0.15 spawns a copy after 0.3 s.
			if( rune_socket_doublecall_per > 0f ) {
				doublecall = true;
				float rand = Random.Range ( 0f, 1f );
				if ( rand < rune_socket_doublecall_per ) {
					Invoke ( "DoubleCall", 0.3f );
				}
			}
		}
	}

	/// <summary>
	/// Spawns another unit with this name on the same side; the player-side copy is given this
	/// unit's track.
	/// </summary>
	void DoubleCall() {
		if ( isAI )
			GameManager.Instance.solidierMng.AICreateSolidier ( monNameStr, false );
		else
			GameManager.Instance.solidierMng.CreateSolidier ( monNameStr, false, track );
	}
	
	/// <summary>
	/// Timer loop for the speeding rune. It queues the rune when NOSKILL is off and nothing else is
	/// queued, then waits the full cooltime; otherwise it retries after 0.5 s, and it reschedules
	/// itself on both paths.
	/// </summary>
	void CheckSpeeding() {
		if( IsBuff ( UnitBuffType.NOSKILL ) == false && nextAttack == -1 ) {
			nextAttack = (int)RUNELIST.GABY_SPEEDING;
			Invoke( "CheckSpeeding", (float)DataBase.Instance.runeInfoList[RUNELIST.GABY_SPEEDING.ToString()].cooltime );
		}
		else {
			Invoke( "CheckSpeeding", 0.5f  );
		}
	}
}
