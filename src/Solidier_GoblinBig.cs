using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Solidier_GoblinBig : BaseSolidier
{
	public tk2dSprite attackeffect;
	int attackaninum;
	int attackmaxnum = 5;
	int knockbackFrame;
	bool attackEffectLife;

	int goblincount;
	int gabbycount;
	Bullet_Bomb bulletBomb;

	bool isSkill;
	int returnpower;
	string temprunename;


	public Solidier_GoblinBig()
	{

	}

	/// <summary>
	/// 한번만 호출됨
	/// </summary>
	public override void OnceInit()
	{
		base.OnceInit();

		callCheckEnemy = true;
		searchXvalue = 150f;

		airType = "short";
		tribeType = UnitTribe.GOBLIN;

		attackLength = "short";
		monNameStr = "goblinbig";
		attackeffect = moveRootTrans.Find("attackeffect").GetComponent<tk2dSprite>();
		attackeffect.gameObject.SetActive(false);
		
		// Changes the shader on the shared collection materials, so every sprite using the
		// "solidier_goblinbig" collection is affected, not just this one.
		for (int i = 0; i < DataBase.Instance.gameCollect["solidier_"+monNameStr].materials.Length; i++)
			DataBase.Instance.gameCollect["solidier_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		
		thisSprite.Collection = DataBase.Instance.gameCollect["solidier_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["solidier_"+monNameStr];
		attackeffect.Collection = DataBase.Instance.gameCollect["solidier_"+monNameStr];

		knockNextState = MonState.WALK;

		attackCheckFrame = 5;
		knockbackFrame = 11;

		walknum = 23;
		hitnum = 9;
		attacknum = 17;
		idlenum = 19;
		breathnum = 23;
		
		spriteWidth = 149;
		spriteHeight = 170;

		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		width = 504;
		height = 365;
		deadPos = new Vector3(-17, 95, 0);

		SetSolidierNum();

		// Starts inactive after one-time setup. Init is expected to run on each reuse.
		gameObject.SetActive(false);
	}


	/// <summary>
	/// 초기화
	/// </summary>
	public override void Init()
	{
		base.Init();
		nextAttack = -1;
		nextAttackComplete = false;
		initSkillHit = false;
		initloopTime = 0.05f;
		attackEffectLife = false;

		RuneStatCheck();

		// Each rune percentage is clamped to a symmetric range, for example power to ±0.6 and
		// double-call to ±0.2. This happens before anything below reads these values.
		if(runepower_per>0.6f) runepower_per = 0.6f;
		if(runepower_per<-0.6f) runepower_per = -0.6f;
		if(rune_hp_per>0.45f) rune_hp_per = 0.45f;
		if(rune_hp_per<-0.45f) rune_hp_per = -0.45f;
		if(rune_def_per>0.5f) rune_def_per = 0.5f;
		if(rune_def_per<-0.5f) rune_def_per = -0.5f;
		if(rune_mdef_per>0.5f) rune_mdef_per = 0.5f;
		if(rune_mdef_per<-0.5f) rune_mdef_per = -0.5f;
		if(rune_movespeed_per>0.6f) rune_movespeed_per = 0.6f;
		if(rune_movespeed_per<-0.6f) rune_movespeed_per = -0.6f;
		if(rune_attackterm_per>0.4f) rune_attackterm_per = 0.4f;
		if(rune_attackterm_per<-0.4f) rune_attackterm_per = -0.4f;
		if(rune_ppass_per>0.5f) rune_ppass_per = 0.5f;
		if(rune_ppass_per<-0.5f) rune_ppass_per = -0.5f;
		if(rune_mpass_per>0.5f) rune_mpass_per = 0.5f;
		if(rune_mpass_per<-0.5f) rune_mpass_per = -0.5f;
		if(elemental_damage_add_per>0.7f) elemental_damage_add_per = 0.7f;
		if(elemental_damage_add_per<-0.7f) elemental_damage_add_per = -0.7f;
		if(elemental_damage_minus_per>0.55f) elemental_damage_minus_per = 0.55f;
		if(elemental_damage_minus_per<-0.55f) elemental_damage_minus_per = -0.55f;
		if(rune_socket_doubleattack_per>0.6f) rune_socket_doubleattack_per = 0.6f;
		if(rune_socket_doubleattack_per<-0.6f) rune_socket_doubleattack_per = -0.6f;
		if(rune_socket_doublecall_per>0.2f) rune_socket_doublecall_per = 0.2f;
		if(rune_socket_doublecall_per<-0.2f) rune_socket_doublecall_per = -0.2f;
		if(rune_socket_bansa_per>0.25f) rune_socket_bansa_per = 0.25f;
		if(rune_socket_bansa_per<-0.25f) rune_socket_bansa_per = -0.25f;
		if(rune_socket_blood_per>0.6f) rune_socket_blood_per = 0.6f;
		if(rune_socket_blood_per<-0.6f) rune_socket_blood_per = -0.6f;
		if(rune_socket_heal_per>0.1f) rune_socket_heal_per = 0.1f;
		if(rune_socket_heal_per<-0.1f) rune_socket_heal_per = -0.1f;

		// Healing starts 3s after Init and then repeats every 3s. Only a positive heal share
		// starts it.
		if(rune_socket_heal_per>0f)
			InvokeRepeating("RuneSocketHeal",3,3);

		// Floors stop negative rune percentages from driving stats below usable minimums: hp 1,
		// power 1, speed 10, attack interval 0.5s. The current value is reset only when its base
		// value was below the floor.
		if(maxhp<1)
		{
			maxhp = 1;
			hp = maxhp;
		}
		if(beforepower<1)
		{
			beforepower = 1;
			power = beforepower;
		}
		if(beforespeed<10)
		{
			beforespeed = 10;
			speed = 10;
		}
		if(beforeAttackTerm<0.5f)
		{
			beforeAttackTerm = 0.5f;
			attackTerm = 0.5f;
		}

		if(IsEquipRune(RUNELIST.GB_MOVEMOVE.ToString()))
		{
			InvokeRepeating("GoblinWarriorCheck",1,1);
		}

		if(IsEquipRune(RUNELIST.GB_CHEERUP.ToString()))
		{
			Invoke("CheckCheerUp",DataBase.Instance.runeInfoList[RUNELIST.GB_CHEERUP.ToString()].cooltime);
		}
	}

	/// <summary>
	/// Reschedules itself every time it runs. After a successful cheer it waits the full rune
	/// cooldown. While silenced, or while another action is queued (nextAttack is not -1), it
	/// retries every 0.5s. This way it never overwrites a queued action.
	/// </summary>
	void CheckCheerUp()
	{
		if(!IsBuff(UnitBuffType.NOSKILL))
		{
			if(nextAttack==-1)
			{
				nextAttack = 120; //환호(사기)

				Invoke("CheckCheerUp",DataBase.Instance.runeInfoList[RUNELIST.GB_CHEERUP.ToString()].cooltime);
			}
			else
			{
				Invoke("CheckCheerUp",0.5f);
			}
		}
		else
		{
			Invoke("CheckCheerUp",0.5f);
		}
	}

	/// <summary>
	/// Runs once a second from Init when the move rune is equipped. It counts allies on this unit's
	/// own side: the AI list for an AI unit, the player list otherwise. Silence (NOSKILL) skips the
	/// whole pass, which leaves existing buffs to expire on their own.
	/// </summary>
	void GoblinWarriorCheck()
	{
		if(IsBuff(UnitBuffType.NOSKILL)) return;

		goblincount = 0;
		gabbycount = 0;

		if(isAI)
		{
			// The live list is copied to an array before the loop, so changes to the list during
			// the pass do not disturb the iteration.
			BaseUnit[] scrTemp = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
			GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(scrTemp);
			for(int i=0; i<scrTemp.Length; i++)
			{
				if(scrTemp[i].monNameStr == "goblinwarrior")
				{
					goblincount++;
				}
				if(scrTemp[i].monNameStr == "gabbywarrior")
				{
					gabbycount++;
				}
			}
			
			// attrivalue[3] is the higher goblin-count threshold and grants strength
			// attrivalue[1]. attrivalue[2] is the lower threshold and grants attrivalue[0]. Below
			// both, the buff is removed. This unit counts only other goblinwarrior units, never
			// itself, but it still receives the buff.
			if(goblincount>=(int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[3])
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if( scrTemp[i].monNameStr == "goblinwarrior" ||
					    scrTemp[i].monNameStr == "goblinbig")
					{
						// A buff that is already present is left alone, so a change of tier shows
						// only after the 3-second buff runs out. Because this check repeats every
						// second, the buff is reapplied within a second of expiring.
						if(!scrTemp[i].IsBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF))
						{
							scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF,DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[1],3,true);
						}
					}
				}
			}
			else if(goblincount>=(int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[2])
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if( scrTemp[i].monNameStr == "goblinwarrior" ||
					    scrTemp[i].monNameStr == "goblinbig")
					{
						if(!scrTemp[i].IsBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF))
						{
							scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF,DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[0],3,true);
						}
					}
				}
			}
			else
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if(scrTemp[i].monNameStr=="goblinwarrior" ||
					   scrTemp[i].monNameStr=="goblinbig")
					{
						scrTemp[i].DeleteBuffTimeZero(UnitBuffType.GOBLINBIG_GOBLIN_BUFF);
					}
				}
			}
			////////////////gabby///////////////////
			if(gabbycount>=(int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[3])
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if(scrTemp[i].monNameStr == "gabbywarrior" ||
					   scrTemp[i].monNameStr == "goblinbig")
					{
						if(!scrTemp[i].IsBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF))
						{
							scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF,DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[1],3,true);
						}
					}
				}
			}
			else if(gabbycount>=(int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[2])
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if(scrTemp[i].monNameStr == "gabbywarrior" ||
					   scrTemp[i].monNameStr == "goblinbig")
					{
						if(!scrTemp[i].IsBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF))
						{
							scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF,DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[0],3,true);
						}
					}
				}
			}
			else
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if(scrTemp[i].monNameStr=="gabbywarrior" ||
					   scrTemp[i].monNameStr=="goblinbig")
					{
						scrTemp[i].DeleteBuffTimeZero(UnitBuffType.GOBLINBIG_GABBY_BUFF);
					}
				}
			}
		}
		else
		{
			BaseUnit[] scrTemp = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
			GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(scrTemp);
			for(int i=0; i<scrTemp.Length; i++)
			{
				if(scrTemp[i].monNameStr == "goblinwarrior")
				{
					goblincount++;
				}
				if(scrTemp[i].monNameStr == "gabbywarrior")
				{
					gabbycount++;
				}
			}
			
			if(goblincount>=(int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[3])
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if(scrTemp[i].monNameStr == "goblinwarrior" ||
					   scrTemp[i].monNameStr == "goblinbig")
					{
						if(!scrTemp[i].IsBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF))
						{
							scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF,DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[1],3,true);
						}
					}
				}
			}
			else if(goblincount>=(int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[2])
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if(scrTemp[i].monNameStr == "goblinwarrior" ||
					   scrTemp[i].monNameStr == "goblinbig")
					{
						if(!scrTemp[i].IsBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF))
						{
							scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_GOBLIN_BUFF,DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[0],3,true);
						}
					}
				}
			}
			else
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if(scrTemp[i].monNameStr=="goblinwarrior" ||
					   scrTemp[i].monNameStr=="goblinbig")
					{
						scrTemp[i].DeleteBuffTimeZero(UnitBuffType.GOBLINBIG_GOBLIN_BUFF);
					}
				}
			}
		////////////////gabby///////////////////
			if(gabbycount>=(int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[3])
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if(scrTemp[i].monNameStr == "gabbywarrior" ||
					   scrTemp[i].monNameStr == "goblinbig")
					{
						if(!scrTemp[i].IsBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF))
						{
							scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF,DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[1],3,true);
						}
					}
				}
			}
			else if(gabbycount>=(int)DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[2])
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if(scrTemp[i].monNameStr == "gabbywarrior" ||
					   scrTemp[i].monNameStr == "goblinbig")
					{
						if(!scrTemp[i].IsBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF))
						{
							scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_GABBY_BUFF,DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_MOVEMOVE]].attrivalue[0],3,true);
						}
					}
				}
			}
			else
			{
				for(int i=0; i<scrTemp.Length; i++)
				{
					if(scrTemp[i].monNameStr=="gabbywarrior" ||
					   scrTemp[i].monNameStr=="goblinbig")
					{
						scrTemp[i].DeleteBuffTimeZero(UnitBuffType.GOBLINBIG_GABBY_BUFF);
					}
				}
			}
		}
	}

	/// <summary>
	/// 애니메이션 루프
	/// </summary>
	protected override IEnumerator AnimationLoop()
	{
		thisSprite.SetSprite(stateStr+"_"+num);
		thisSprite.gameObject.SetActive(true);
		
		while (true)
		{
			yield return new WaitForSeconds(loopTime);
			num++;

			// In disabled states the frame holds at 5 until a state change moves the unit on. WAKE
			// holds only while moveRoot is still displaced, so the wake animation finishes once
			// the body returns to its origin.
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
				if(num > 5 && moveRootTrans.localPosition!=Vector3.zero)
					num = 5;
			}
			if(state== MonState.AIRBORNE)
			{
				// Airborne holds frame 5 while rising (airboneState 0) and the last hit frame once
				// falling (1).
				if(num >= 5 && airboneState==0)
				{
					num = 5;
				}
				if(num >= hitnum && airboneState==1)
				{
					num = hitnum;
				}
			}

			//스킬(액티브 스킬)
			if(state == MonState.SKILL0)
			{
				// Skills resolve once, at frame 4 of SKILL0. nextAttack is cleared right after, so
				// a skill cannot fire twice in one cycle.
				if(num==4)
				{
					PlayRuneSound();
					switch (nextAttack)
					{
						//전쟁외침
					case 119:
						if(isAI)
						{
							// The war cry buffs every unit on the same track in the chosen list,
							// for attrivalue[0] seconds. The list depends on isAI and on the stage
							// type.
							BaseUnit[] scrTemp = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
							GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(scrTemp);
							for(int i=0; i<scrTemp.Length; i++)
							{
								if(scrTemp[i].track==track)
								{
									scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_WARCRY,0,DataBase.Instance.runeInfoList[RUNELIST.GB_WARCRY.ToString()].attrivalue[0],true);
								}
							}
						}
						else
						{
							if(DataBase.Instance.selectstage=="aibattle")
							{
								BaseUnit[] scrTemp = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
								GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(scrTemp);
								for(int i=0; i<scrTemp.Length; i++)
								{
									if(scrTemp[i].track==track)
									{
										scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_WARCRY,0,DataBase.Instance.runeInfoList[RUNELIST.GB_WARCRY.ToString()].attrivalue[0],true);
									}
								}
							}
							else
							{
								BaseUnit[] scrTemp = new BaseUnit[MonsterManager.Instance.AliveMonsterScriptList.Count];
								MonsterManager.Instance.AliveMonsterScriptList.CopyTo(scrTemp);
								for(int i=0; i<scrTemp.Length; i++)
								{
									if(scrTemp[i].track==track)
									{
										scrTemp[i].AddBuff(UnitBuffType.GOBLINBIG_WARCRY,0,DataBase.Instance.runeInfoList[RUNELIST.GB_WARCRY.ToString()].attrivalue[0],true);
									}
								}
							}
						}
						break;
						//비스트마스터 소환
					case 118:
						StartCoroutine("CallBeast");
						break;
						//응원
					case 120:
						SetDamageLabel(RUNELIST.GB_CHEERUP.ToString(),true);
						if(isAI)
						{
							BaseUnit[] scrTemp = new BaseUnit[GameManager.Instance.solidierMng.aialiveSolidierScriptList.Count];
							GameManager.Instance.solidierMng.aialiveSolidierScriptList.CopyTo(scrTemp);
							for(int i=0; i<scrTemp.Length; i++)
							{
								if(scrTemp[i].track==track)
								{
									// Cheer helps only allies carrying a debuff. It removes one
									// debuff, then grants debuff immunity for attrivalue[0]
									// seconds.
									if(scrTemp[i].IsUnHappyBuff())
									{
										scrTemp[i].DeleteUnHappyBuffCount(1);
										scrTemp[i].AddBuff(UnitBuffType.EGNOREDEBUFF,0,DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_CHEERUP]].attrivalue[0],false);
									}
								}
							}
						}
						else
						{
							BaseUnit[] scrTemp = new BaseUnit[GameManager.Instance.solidierMng.aliveSolidierScriptList.Count];
							GameManager.Instance.solidierMng.aliveSolidierScriptList.CopyTo(scrTemp);
							for(int i=0; i<scrTemp.Length; i++)
							{
								if(scrTemp[i].track==track)
								{
									if(scrTemp[i].IsUnHappyBuff())
									{
										scrTemp[i].DeleteUnHappyBuffCount(1);
										scrTemp[i].AddBuff(UnitBuffType.EGNOREDEBUFF,0,DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GB_CHEERUP]].attrivalue[0],false);
									}
								}
							}
						}
						break;
					case 54:
						ShortRuneAttack(nextAttack);
						attackPossible = false;
						SetAttackPossibleInit();
						break;
					}

					nextAttack = -1;
					nextAttackComplete = false;
				}
			}

			if(state == MonState.ATTACK )
			{
				AudioManager.Instance.Play(54,false,"effect",4,-1,false,0);
				isSkill = false;

				// The iron-judge overlay starts at frame 3, two frames before the first blast at
				// attackCheckFrame 5.
				if(num == 3 && nextAttack == 121)
				{
					attackeffect.gameObject.SetActive(true);
					attackEffectLife = true;
					attackaninum = 0;
					attackeffect.SetSprite("skilleffect_"+attackaninum);
				}

				if(num == attackCheckFrame)
				{
					// With no queued action, the swing becomes a plain attack (1000).
					if(nextAttack == -1)
						nextAttack = 1000;

					switch (nextAttack)
					{
						//기본형 때리기들
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
					case 20:
					case 21:
					case 22:
					case 23:
					case 24:
					case 25:
					case 26:
					case 27:
					case 28:
					case 29:
					case 30:
					case 31:
					case 32:
					case 33:
					case 34:
					case 35:
					case 36:
					case 37:
					case 38:
					case 39:
					case 40:
					case 41:
					case 42:
					case 43:
					case 44:
					case 45:
					case 46:
					case 47:
					case 48:
					case 49:
					case 50:
					case 51:
					case 52:
					case 53:
						PlayRuneSound();
						ShortRuneAttack(nextAttack);
						break;
						//철판의 심판
					case 121:
						PlayRuneSound();
						SetDamageLabel(RUNELIST.GB_IRONJUDGE.ToString(),true);
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
						// First iron-judge blast, 520 units ahead. AI units face left, so the
						// offset and collider sign flip. It hits up to attrivalue[2] targets, uses
						// a 490×150 box, and ignores the gate.
						tempPower = GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GB_IRONJUDGE.ToString()].attrivalue[0]);
						if(bulletNum != -1)
						{
							SetTrack();

							bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
							if(isAI)
							{
								bulletBomb.Init(elemental,attackType,this,trans.localPosition+Vector3.left*520,Vector3.zero,GameManager.Instance.GetAtlas("gameobject"),"alpha",2,0,true,false,false);
								bulletBomb.SetTargetInfo(bulletNum,"Monster","NotMonsterFoot",true,tempPower,string.Empty,0,0);
								bulletBomb.SetCollider(new Vector3(300,0,0),new Vector3(490,150,1));
							}
							else
							{
								bulletBomb.Init(elemental,attackType,this,trans.localPosition+Vector3.right*520,Vector3.zero,GameManager.Instance.GetAtlas("gameobject"),"alpha",2,0,true,false,false);
								bulletBomb.SetTargetInfo(bulletNum,"Solidier","MonsterFootCollider",true,tempPower,string.Empty,0,0);
								bulletBomb.SetCollider(new Vector3(-300,0,0),new Vector3(490,150,1));
							}
							bulletBomb.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.GB_IRONJUDGE.ToString()].attrivalue[2]);
							bulletBomb.SetOpenCollider();
							bulletBomb.SetTargetTrack(track);
							bulletBomb.SetEgnoreGate();
						}
						break;
						//기본공격
					case 1000:
					default:
						fastattack = false;
						returnpower = Attack(0);
						break;
					}

					//일반어택이 아니면 초기화해줘야함.
					if(fastattack == false)
					{
						// 121 survives the first hit so that the knockback frame can still fire
						// the second blast. 118 survives so that BREATH can move it on to SKILL0.
						if(nextAttack != 118 && nextAttack != 121)
						{
							nextAttack = -1;
							nextAttackComplete = false;
						}
						attackPossible = false;
						SetAttackPossibleInit();
					}
				}

				// Second hit at frame 11. For iron judge this is a closer blast, 120 units ahead
				// with a 200×150 box, that applies Airborne to up to attrivalue[1] targets.
				if(num == knockbackFrame)
				{
					AudioManager.Instance.Play(54,false,"effect",4,-1,false,0);
					switch (nextAttack)
					{
					case 121:
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
						tempPower = GetFinalPower(DataBase.Instance.runeInfoList[RUNELIST.GB_IRONJUDGE.ToString()].attrivalue[0]);
						if(bulletNum != -1)
						{
							SetTrack();

							bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
							if(isAI)
							{
								bulletBomb.Init(elemental,attackType,this,trans.localPosition+Vector3.left*120,Vector3.zero,GameManager.Instance.GetAtlas("gameobject"),"alpha",2,0,true,false,false);
								bulletBomb.SetTargetInfo(bulletNum,"Monster","NotMonsterFoot",true,tempPower,"Airborne",0,0);
								bulletBomb.SetCollider(new Vector3(0,0,0),new Vector3(200,150,1));
							}
							else
							{
								bulletBomb.Init(elemental,attackType,this,trans.localPosition+Vector3.right*120,Vector3.zero,GameManager.Instance.GetAtlas("gameobject"),"alpha",2,0,true,false,false);
								bulletBomb.SetTargetInfo(bulletNum,"Solidier","MonsterFootCollider",true,tempPower,"Airborne",0,0);
								bulletBomb.SetCollider(new Vector3(0,0,0),new Vector3(200,150,1));
							}
							bulletBomb.SetScopeCount((int)DataBase.Instance.runeInfoList[RUNELIST.GB_IRONJUDGE.ToString()].attrivalue[1]);
							bulletBomb.SetOpenCollider();
							bulletBomb.SetTargetTrack(track);
							bulletBomb.SetEgnoreGate();
						}
						break;
					default:
						Attack(0);
						break;
					}

					//일반어택이 아니면 초기화해줘야함.
					if(fastattack == false)
					{
						if(nextAttack != 118)
						{
							nextAttack = -1;
							nextAttackComplete = false;
						}
						attackPossible = false;
						SetAttackPossibleInit();
					}
				}
			}


			// After the last frame the animation wraps to 0. A plain HIT returns to WALK when
			// there is no enemy and to BREATH otherwise. Other states move to nextState unless a
			// fast attack is chaining.
			if(num > maxnum)
			{
				num = 0;
				SetAttackPossibleInit();
				attackeffect.gameObject.SetActive(false);
				if(state==MonState.HIT)
				{
					if(enemy==null)
						ChangeState(MonState.WALK,false);
					else
						ChangeState(MonState.BREATH,false);
				}
				else
				{
					if(fastattack==false)
					{
						ChangeState(nextState,false);
					}
				}
			}
			
			thisSprite.SetSprite(stateStr+"_"+num);

			
			{
				if(attackEffectLife)
				{
					// The overlay advances one frame per body frame and hides after attackmaxnum
					// (5) frames.
					attackaninum++;
					if(attackaninum >= attackmaxnum)
					{
						attackeffect.gameObject.SetActive(false);
						attackEffectLife = false;
					}
					attackeffect.SetSprite("skilleffect_"+attackaninum);
				}
			}
			
			if(bashSpriteLife)
				bashSprite.SetSprite(stateStr+"_"+num);
		}
	}
					                   
	/// <summary>
	/// Summons three beasts 0.3s apart, middle sub-row first. For example, track 1 gives rows 4, 3
	/// and 5. The infinity stage always uses rows 6, 5 and 7.
	/// </summary>
	IEnumerator CallBeast()
	{
		SetDamageLabel(RUNELIST.GB_BEASTMASTER.ToString(),true);
		if(isAI)
		{
			GameManager.Instance.solidierMng.AICreateSolidierChild("matfather",1,-16);
			yield return new WaitForSeconds(0.3f);

			GameManager.Instance.solidierMng.AICreateSolidierChild("matfather",0,-16);
			yield return new WaitForSeconds(0.3f);
				
			GameManager.Instance.solidierMng.AICreateSolidierChild("matfather",2,-16);
		}
		else
		{
			if(DataBase.Instance.selectstage=="aibattle")
			{
				GameManager.Instance.solidierMng.CreateSolidierChild("matfather",1,18);
					yield return new WaitForSeconds(0.3f);
				
				GameManager.Instance.solidierMng.CreateSolidierChild("matfather",0,18);
					yield return new WaitForSeconds(0.3f);
				
				GameManager.Instance.solidierMng.CreateSolidierChild("matfather",2,18);
			}
			else if(DataBase.Instance.selectstage=="infinity")
			{
				GameManager.Instance.solidierMng.CreateSolidierChild("matfather",6,18);
				yield return new WaitForSeconds(0.3f);
				
				GameManager.Instance.solidierMng.CreateSolidierChild("matfather",5,18);
				yield return new WaitForSeconds(0.3f);
				
				GameManager.Instance.solidierMng.CreateSolidierChild("matfather",7,18);
			}
			else
			{
				GameManager.Instance.solidierMng.CreateSolidierChild("matfather",track*3+1,18);
				yield return new WaitForSeconds(0.3f);
				
				GameManager.Instance.solidierMng.CreateSolidierChild("matfather",track*3,18);
				yield return new WaitForSeconds(0.3f);
				
				GameManager.Instance.solidierMng.CreateSolidierChild("matfather",track*3+2,18);
			}
		}
	}

	/// <summary>
	/// 타입
	/// </summary>	
	public override bool ChangeIdle0()
	{
		ChangeStateInit();
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.WALK;
		attackeffect.gameObject.SetActive(false);
		
		return true;
	}

	public override bool ChangeSkill0()
	{
		ChangeStateInit();
		stateStr = "idle";
		maxnum = idlenum;
		nextState = MonState.BREATH;
		
		nextAttackComplete = false;
		
		BashScaleUp();
		attackeffect.gameObject.SetActive(false);
		
		return true;
	}
	
	public override bool ChangeWalk()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WALK;
		nextAttack = -1;
		nextAttackComplete = false;
		
		attackeffect.gameObject.SetActive(false);
		
		return true;
	}

	public override bool ChangeKnockBack()
	{
		// Disabling states do not stack. While one is active, the change is refused and false is
		// returned.
		if(state == MonState.AIRBORNE ||state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}

		ChangeStateInit();
		
		base.ChangeKnockBack();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		
		attackeffect.gameObject.SetActive(false);
		
		return true;
	}

	public override bool ChangeHit()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		
		attackeffect.gameObject.SetActive(false);
		// The hit sprite plays, but the logical state is set to BREATH straight away, so the unit
		// keeps making decisions while the hit frames show.
		state = MonState.BREATH;
		
		return true;
	}

	public override bool ChangeDead()
	{
		ChangeStateInit();
		
		base.ChangeDead();
		
		thisSprite.gameObject.SetActive(false);
		attackeffect.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		if(IsEquipRune(RUNELIST.FAIR.ToString()))
		{
			GameManager.Instance.solidierMng.DeadInsteadDelete(this);
		}
		
		return true;
	}

	public override bool ChangeAttack()
	{
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		
		ChangeStateInit();
		stateStr = "attack";
		// Attack frames run at 0.02s, faster than the 0.05s default set in Init.
		loopTime = 0.02f;
		maxnum = attacknum;
		
		//때리는 모션 중에 스킬인경우에는 바쉬가 손목만 커지니 스킬은 빼자.
		if(nextAttack != 1000 && nextAttack != -1)
		{
			BashScaleUp();
		}
		nextState = MonState.BREATH;
				
		return true;
	}
	
	public override bool ChangeBreath()
	{
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;
		
		attackeffect.gameObject.SetActive(false);

		nextState = MonState.BREATH;
		return true;
	}

	public override bool ChangeAirborne()
	{
		if(state == MonState.AIRBORNE ||state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		attackeffect.gameObject.SetActive(false);
		
		StartCoroutine("AirboneMove");
		
		return true;
	}

	public override bool ChangeStun()
	{
		if(state == MonState.AIRBORNE ||state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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
		if(state == MonState.AIRBORNE ||state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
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
		if(state == MonState.AIRBORNE ||state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		
		ChangeStateInit();
		stateStr = "hit";
		maxnum = hitnum;
		
		nextState = MonState.WAKE;
		
		return true;
	}

	public override bool ChangeWake()
	{
		// Refuses to re-enter WAKE, so the wake animation is not restarted.
		if(state == MonState.WAKE)
		{
			return false;
		}
		
		base.ChangeWake();
		ChangeStateInit();
		return true;
	}

	/// <summary>
	/// Runs every rune reaction before the base damage step. When _isBansa is false, as on a
	/// reflected hit, all rune logic is skipped and only the base step runs. This keeps two
	/// reflecting units from bouncing damage back and forth forever.
	/// </summary>
	public override void Hit (typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		if(isInvincible)
		{
			return;
		}
		
		if(_isBansa)
		{
			if(rune_socket_bansa_per > 0)
			{
				if(attacker)
				{
					// Reflects a share of the raw incoming damage, before any reduction. The share
					// is capped at 0.25 in Init, so a 100-damage hit sends at most 25 back. The
					// reflected hit passes false for _isBansa, so it never triggers another
					// reflection.
					attacker.Hit(elem,_damage*rune_socket_bansa_per,"Solidier","long",attackType,null, 0, _egnoredef,_egnoremdef,false);
				}
			}
			
			
			//비스트마스터
			temprunename = DataBase.Instance.runeenumlist[RUNELIST.GB_BEASTMASTER];
			if(IsEquipRune(temprunename))
			{
				// A rune fires only when the roll is under its appearPer and its cooldown flag in
				// skillCoolList is true. A rune missing from skillCoolList never fires.
				randf = Constants.GetRandRuneSkillPercent();
				if(randf < DataBase.Instance.runeInfoList[temprunename].appearPer)
				{
					if(skillCoolList.ContainsKey(temprunename))
					{
						if(skillCoolList[temprunename])
						{
							// 118 is queued with nextAttackComplete set. The BREATH branch in
							// Update sends 118 straight to SKILL0 without waiting for
							// attackPossible.
							nextAttack = 118;
							nextAttackComplete = true;
							CompleteDefRune(attacker,temprunename);
						}
					}
				}
			}
			
			
			//짬밥
			temprunename = DataBase.Instance.runeenumlist[RUNELIST.GB_FIGHTFOOD];
			if(IsEquipRune(temprunename))
			{
				randf = Constants.GetRandRuneSkillPercent();
				// The food rune does not fire again while its GODBUFF is still active, even if the
				// roll and cooldown allow it.
				if(!IsBuff(UnitBuffType.GODBUFF))
				{
					if(randf < DataBase.Instance.runeInfoList[temprunename].appearPer)
					{
						if(skillCoolList.ContainsKey(temprunename))
						{
							if(skillCoolList[temprunename])
							{
								PlayRuneSound();
								BashScaleUp();
								AddBuff(UnitBuffType.GODBUFF,
								        DataBase.Instance.runeInfoList[temprunename].attrivalue[2],
								        DataBase.Instance.runeInfoList[temprunename].attrivalue[0],
								        false);
								CompleteDefRune(attacker,temprunename);
							}
						}
					}
				}
			}
			
			
			//전쟁의 외침
			temprunename = DataBase.Instance.runeenumlist[RUNELIST.GB_WARCRY];
			if(IsEquipRune(temprunename))
			{
				randf = Constants.GetRandRuneSkillPercent();
				if(randf < DataBase.Instance.runeInfoList[temprunename].appearPer)
				{
					if(skillCoolList.ContainsKey(temprunename))
					{
						if(skillCoolList[temprunename])
						{
							// The war cry is only queued here. The buff itself is handed out at
							// frame 4 of SKILL0.
							nextAttack = 119;
							nextAttackComplete = true;
							SetDamageLabel(temprunename,true);
							
							CompleteDefRune(attacker,temprunename);
						}
					}
				}
			}


			// Fair runs first, then Link may change the damage. The substitute lookup comes last
			// because, as the comment says, it is what keeps this unit from dying.
			Rune_Fair();
			_damage = Rune_Link(_damage,_who,_attackLength,_attackType,attacker);
			// With the FAIR rune equipped, the substitute step is skipped. ChangeDead then hands
			// this unit to DeadInsteadDelete instead.
			if(!IsEquipRune(DataBase.Instance.runeenumlist[RUNELIST.FAIR]))
			{
				//이건 체크해서 안죽어 주는거라 마지막에
				_damage = GameManager.Instance.solidierMng.GetInsteadUnit(isAI,track,
				                                       elem,_damage,_who,_attackLength,_attackType,attacker,_tempReduce, _egnoredef,_egnoremdef);
			}
			// DefenceRune adds to the reduction rather than changing the damage, so it uses the
			// damage after Link and the substitute step.
			_tempReduce += DefenceRune(attacker,_damage,_attackType);
		}
		
		base.Hit(elem,_damage,_who,_attackLength,_attackType,attacker, _tempReduce, _egnoredef,_egnoremdef,_isBansa);
	}

	void Update()
	{
		BaseUpdate();
		
#if UNITY_EDITOR
		if (Input.GetKeyDown (KeyCode.C))
		{
			StartCoroutine("CallBeast");
		}
#endif

		switch (state)
		{
		case MonState.WALK:
			// Any queued action, enemy or unit contact stops walking. BREATH then decides what to
			// do next.
			if(nextAttack != -1 || enemy != null || helloPlayer || helloAi)
			{
				ChangeState(MonState.BREATH,false);
			}
			else if(helloGate)
			{
				//gate에 닿았으니 혹시나 게이트가 부서져있을수도 있으므로 살아있는지 체고 하밤.
				if(DataBase.Instance.selectstage=="aibattle" || DataBase.Instance.selectstage == "infinity")
				{
					if(isAI)
					{
						if(GameManager.Instance.aigatehp_enemy[enemyGate]>=GameManager.Instance.aigateMaxhp[enemyGate])
						{
							helloGate = false;
						}
						else
						{
							ChangeState(MonState.BREATH,false);
						}
					}
					else
					{
						if(GameManager.Instance.aigatehp_me[enemyGate]>=GameManager.Instance.aigateMaxhp[enemyGate])
						{
							helloGate = false;
						}
						else
						{
							ChangeState(MonState.BREATH,false);
						}
					}
				}
				else
				{
					if(GameManager.Instance.gatelife[enemyGate])
					{
						ChangeState(MonState.BREATH,false);
					}
					else
					{
						helloGate = false;
					}
				}
			}
			else
			{
				pos = trans.localPosition;
				
				if(isAI)
				{
					// Movement scales with the game time scale. For example, speed 100, deltaTime
					// 0.02 and scale 1 give 2 units per frame. AI units move left and player units
					// move right.
					pos.x = pos.x - Time.deltaTime * speed*GameManager.Instance.gameTimeScale;
				}
				else
				{
					pos.x = pos.x + Time.deltaTime * speed*GameManager.Instance.gameTimeScale;
				}
				trans.localPosition = pos;
			}
			break;
			
		case MonState.BREATH:
			// With nothing queued, the unit attacks only when attackPossible is set. Otherwise it
			// just rechecks whether the gate is still standing, so it can go back to walking.
			if(nextAttack == -1)
			{
				if(attackPossible)
				{
					if(helloPlayer || helloAi)
					{
						ChangeState(MonState.ATTACK,false);
					}
					else if(helloGate)
					{
						//gate에 닿았으니 혹시나 게이트가 부서져있을수도 있으므로 살아있는지 체고 하밤.
						if(DataBase.Instance.selectstage=="aibattle" || DataBase.Instance.selectstage == "infinity")
						{
							if(isAI)
							{
								if(GameManager.Instance.aigatehp_enemy[enemyGate]>=GameManager.Instance.aigateMaxhp[enemyGate])
								{
									helloGate = false;
									ChangeState(MonState.WALK,false);
								}
								else
								{
									ChangeState(MonState.ATTACK,false);
								}
							}
							else
							{
								if(GameManager.Instance.aigatehp_me[enemyGate]>=GameManager.Instance.aigateMaxhp[enemyGate])
								{
									helloGate = false;
									ChangeState(MonState.WALK,false);
								}
								else
								{
									ChangeState(MonState.ATTACK,false);
								}
							}
						}
						else
						{
							if(GameManager.Instance.gatelife[enemyGate])
							{
								ChangeState(MonState.ATTACK,false);
							}
							else
							{
								helloGate = false;
								ChangeState(MonState.WALK,false);
							}
						}
					}
					else if(enemy == null)
					{
						nextState = MonState.WALK;
					}
					else//일단 있어야함.
					{
						ChangeState(MonState.ATTACK,false);
					}
				}
				else
				{
					//**닿았을때 attackpossble이 false일때 갑자기 취소되는 버그가 있어서 여기다가넣어줌.
					if(helloGate)
					{
						//gate에 닿았으니 혹시나 게이트가 부서져있을수도 있으므로 살아있는지 체고 하밤.
						if(DataBase.Instance.selectstage=="aibattle" || DataBase.Instance.selectstage == "infinity")
						{
							if(isAI)
							{
								if(GameManager.Instance.aigatehp_enemy[enemyGate]>=GameManager.Instance.aigateMaxhp[enemyGate])
								{
									helloGate = false;
									ChangeState(MonState.WALK,false);
								}
							}
							else
							{
								if(GameManager.Instance.aigatehp_me[enemyGate]>=GameManager.Instance.aigateMaxhp[enemyGate])
								{
									helloGate = false;
									ChangeState(MonState.WALK,false);
								}
							}
						}
						else
						{
							if(!GameManager.Instance.gatelife[enemyGate])
							{
								helloGate = false;
								ChangeState(MonState.WALK,false);
							}
						}
					}
					else if(enemy == null && !helloGate && !helloAi && !helloPlayer)
					{
							nextState = MonState.WALK;
					}
				}
			}
			else if(nextAttack == 118)
			{
				ChangeState(MonState.SKILL0,false);
			}
			else if(attackPossible)
			{
				if(nextAttack == 1000)
				{
					ChangeState(MonState.ATTACK,false);
				}
				else if(nextAttack == 120)
				{
					if(bashping == false)
					{
						ChangeState(MonState.SKILL0,false);
					}
				}
				else if(nextAttack == 54)
				{
					if(bashping == false)
					{
						ChangeState(MonState.SKILL0,false);
					}
				}
				else if(nextAttack == 119)
				{
					if(bashping == false)
					{
						ChangeState(MonState.SKILL0,false);
					}
				}
				else
				{
					if(bashping == false)
					{
						ChangeState(MonState.ATTACK,false);
					}
				}
			}
			
			break;
		}
	}
	
	/// <summary>
	/// 포지션
	/// </summary>/// 
	public override void SetPositionNow(int _row, int _col)
	{
		if(DataBase.Instance.selectstage=="aibattle" || DataBase.Instance.selectstage == "infinity")
		{
			// Columns step 55 units back from x 640. For example, column 2 gives x 530. In
			// aibattle and infinity the track is random among three, regardless of _row.
			pos.x = 640 - _col *55;
			pos.y = GameManager.Instance.aisolidierTrack[Random.Range(0,3)];
		}
		else
		{
			pos.x = 640 - _col *55;
			pos.y = GameManager.Instance.monTrackY[_row];
		}
		// AI units are turned 180° about y so that they face left.
		if(isAI)
			trans.localEulerAngles = Vector3.up * 180;
		
		row = _row;
		trans.localPosition = pos;
		
		SetTrack();
		SetSpriteDepth(-1);
		// The overlay is drawn one sorting step above the body, and must be set after
		// SetSpriteDepth.
		attackeffect.SortingOrder = thisSprite.SortingOrder+1;
		SetTrackScale(pos);
	}
	
	public override void SetPosition(int _row, int _col)
	{
		pos = GetSetPos(_row,_col);
		
		if(isAI)
			trans.localEulerAngles = Vector3.up * 180;
		
		// Each row has three sub-tracks. The unit is placed on the middle one, for example row 2
		// gives track 7.
		row = _row*3+1;
		trans.localPosition = pos;
		
		SetTrack();
		SetSpriteDepth(-1);
		attackeffect.SortingOrder = thisSprite.SortingOrder+1;
		SetTrackScale(pos);
		
		// The double-call roll happens once per unit because doublecall is set before rolling. The
		// chance is at most 0.2 after the clamp in Init.
		if(!doublecall)
		{
			if(rune_socket_doublecall_per > 0)
			{
				doublecall = true;
				var temp = Random.Range(0,1f);
				if(temp<rune_socket_doublecall_per)
				{
					Invoke("DoubleCall",0.3f);
				}
			}
		}
	}

	void DoubleCall()
	{
		if(isAI)
			GameManager.Instance.solidierMng.AICreateSolidier(monNameStr,false);
		else
			GameManager.Instance.solidierMng.CreateSolidier(monNameStr,false,track);
	}
}
