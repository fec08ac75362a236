/*
 * Drives a middle-grade air pet. It fires a straight lightning bullet with a shock cover on frame
 * 10 of the attack animation, with a chance of a Shock effect. Skill switches to the skill
 * animation through the ChangeState override and starts CreateElectric. After 0.45 seconds,
 * CreateElectric strikes five distinct skill positions with electric meteor bullets that apply
 * PowerDown. Targeting and the frame loop follow the other air pets, and isAI mirrors offsets and
 * swaps the tags its bullets hit.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
public class AirMiddle0 : BasePet
{
	Bullet_Straight bulletStraight;
	string attackStr;
	Bullet_Meteo bulletMeteo;
	Vector3[] skillPos=new Vector3[9];

	public AirMiddle0()
	{

	}
	public void Start()
	{
		BaseInit();

		type="air";
		grade="middle0";
		ReadTextFile();
		skillTypeWhole=false;
		skillTypeRange=true;
		// The pet sits 55 above its parent; the AI copy only flips x, to -4.
		trans.localPosition=new Vector3(4f,55f,0f);
		if(!isAI){
			allPosition=trans.parent.localPosition;
		}else{
			trans.localPosition=new Vector3(-4f,55f,0f);
		}
		attackPosList[0]=new Vector3(57f,23f,0f);
		attackPosList[1]=new Vector3(59f,13f,0f);
		attackPosList[2]=new Vector3(47f,3f,0f);
		attackPosList[3]=new Vector3(18f,3f,0f);
		attackPosList[4]=new Vector3(-9f,3f,0f);
		num=0;
		attacknum=16;
		idlenum=15;
		maxnum=idlenum;
		stateStr="idle";
		skillPos[0]=new Vector3(-493,95,0);
		skillPos[1]=new Vector3(-493,-49,0);
		skillPos[2]=new Vector3(-493,-235,0);
		skillPos[3]=new Vector3(-493,-105,0);
		skillPos[4]=new Vector3(-493,95,0);
		skillPos[5]=new Vector3(-493,-179,0);
		skillPos[6]=new Vector3(-493,38,0);
		skillPos[7]=new Vector3(-493,-49,0);
		skillPos[8]=new Vector3(-493,-105,0);
		if(isAI){
			for(int i=0; i<5; i++){
				attackPosList[i].x*=-1;
			}
			for(int i=0; i<skillPos.Length; i++){
				skillPos[i]+=new Vector3(4800,0,0);
			}
		}
		gameObject.SetActive(false);
	}	

	protected override void AttackCheck(){
		
		dis=range;
		tempDistance=0;
		if(isAI){
			aiTempList=GameManager.Instance.solidierMng.aliveSolidierList;
		}else{
			if(DataBase.Instance.selectstage=="stage"||DataBase.Instance.selectstage=="daily"||DataBase.Instance.selectstage=="infinity"){
				if(MonsterManager.Instance.SearchBat(allPosition, range)<range){
					targetObj=MonsterManager.Instance.batObj;
					return;
				}else{
					aiTempList=MonsterManager.Instance.AliveMonsterList;
				}
			}else{
				aiTempList=GameManager.Instance.solidierMng.aialiveSolidierList;
			}
		}
		if(aiTempList==null || aiTempList.Count==0){
			return;
		}
		for(int i=0; i<aiTempList.Count; i++){			
			tempObj=aiTempList[i];
			if(tempObj.activeSelf){
				tempDistance=Vector2.Distance(allPosition,tempObj.transform.localPosition);
				if(tempDistance<dis){
					dis=tempDistance;
					targetObj=aiTempList[i];
				}
			}
			
		}

	}

	public override IEnumerator AnimationLoop()
	{
		while(true){
			if (GameManager.Instance.GetGameFinish()){
				break;
			}
			thisSprite.SetSprite(stateStr+"_"+num);
			yield return new WaitForSeconds(0.05f);
			num++;
			// Attack fires when num steps to 10, half a second into the pass at 0.05 seconds per
			// frame.
			if(state==PetState.ATTACK && num==10){
				Attack();
				AudioManager.Instance.Play(87,false,"effect");
				attackPossible=false;
			}
			if(num>maxnum){
				num=0;
				SePettAttackPossibleInit();
				ChangeState(PetState.IDLE);
			}
			thisSprite.SetSprite(stateStr+"_"+num);
		}
	}	

	public override void Attack()
	{	
		bulletNum=GameManager.Instance.bulletMng.ActiveBullet("straight");
		if(bulletNum != -1){
			// rand is 0 to 99, so attackper 25 adds Shock on 25 of 100 shots; no roll happens when
			// no bullet is free.
			rand=UnityEngine.Random.Range(0,100);
			if(rand<attackper){
				attackStr="Shock";
			}else{
				attackStr=string.Empty;
			}
			
			bulletStraight=GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
			bulletStraight.Init(
				elemental,
				attackType,
				null,
				allPosition+trans.localPosition+attackPos,
				target,
				GameManager.Instance.GetAtlas("common_effect"),
				"lightning_",
				0,
				0,
				false,
				false,
				false
				);
			bulletStraight.SetMoveRange(range);
			bulletStraight.SetCover(GameManager.Instance.GetAtlas("common_effect"),Vector3.zero,"shock_",11,0.05f);
			if(isAI){
				bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,attack,attackStr,0,10);
			}else{
				bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",false,attack,attackStr,0,10);
			}
			bulletStraight.SetEgnoreGate();
			bulletStraight.SetCollider(new Vector3(0,0,0),new Vector3(120,25,1));
		}
	}
	protected override void ChangeState(PetState _state)
	{
		// The base change runs first; for SKILL this then sets the strip and length, so the skill
		// plays frames 0 to 21, 22 frames or 1.1 seconds at 0.05 each, before AnimationLoop wraps
		// num and returns to idle.
		base.ChangeState(_state);
		if(state==PetState.SKILL){
			stateStr="skill";
			maxnum=21;
		}
	}

	public override void Skill()
	{		
		// Clearing attackPossible and entering SKILL first keeps AnimationLoop from firing Attack
		// during the skill strip, since that check needs state ATTACK.
		attackPossible=false;
		isSkilling=true;
		ChangeState(PetState.SKILL);
		AudioManager.Instance.Play(88,false,"effect");
		StartCoroutine("CreateElectric");
	}

	IEnumerator CreateElectric()
	{
		// The list is reset before the 0.45 second wait, and the indexes into it are drawn after
		// it.
		if(isAI){
			GameManager.Instance.petMng.ResetAISkillPosList();
		}else{
			GameManager.Instance.petMng.ResetSkillPosList();
		}
		yield return new WaitForSeconds(0.45f);
		// Five distinct indexes by rejection; a repeat redraws, so the list needs at least five
		// entries.
		for(int i=0; i<5; i++){
			if(isAI){
				autoRandPos[i]=UnityEngine.Random.Range(0,GameManager.Instance.petMng.aiskillPosList.Count);
			}else{
				autoRandPos[i]=UnityEngine.Random.Range(0,GameManager.Instance.petMng.skillPosList.Count);
			}
			for(int j=0;j<i;j++){
				if(autoRandPos[j]==autoRandPos[i]){
					i--;
					break;
				}
			}
		}
		// One pass: five strikes 0.4 seconds apart, each dealing attack*skillper with PowerDown of
		// -skillper2; with the opening wait, isSkilling lasts about 2.45 seconds, past the 1.1
		// second animation.
		while(true){
			for(int i=0; i<5; i++){
				bulletNum=GameManager.Instance.bulletMng.ActiveBullet("meteo");
				if(bulletNum != -1){
					bulletMeteo=GameManager.Instance.bulletMng.GetBulletMeteo(bulletNum);
					if(isAI){
						bulletMeteo.Init(
							elemental,
							attackType,
							null,
							GameManager.Instance.petMng.aiskillPosList[autoRandPos[i]],
							Vector3.zero,
							GameManager.Instance.GetAtlas("common_effect"),
							"electric_",
							13,
							0.05f,
							true,
							false,
							false
							);
					}else{
						bulletMeteo.Init(
							elemental,
							attackType,
							null,
							GameManager.Instance.petMng.skillPosList[autoRandPos[i]],
							Vector3.zero,
							GameManager.Instance.GetAtlas("common_effect"),
							"electric_",
							13,
							0.05f,
							true,
							false,
							false
							);
					}
					bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("common_effect"),"under_electric_",10,0.05f,1,true);
					bulletMeteo.SetScale("under",1.5f);
					bulletMeteo.SetMeteo("electric");
					if(isAI){
						// Meteors aim at foot tags, NotMonsterFoot or MonsterFootCollider by side,
						// not the body tags the straight bullet uses.
						bulletMeteo.SetTargetInfo(bulletNum,"Monster","NotMonsterFoot",true,attack*skillper,"PowerDown",-skillper2,10);
					}else{
						bulletMeteo.SetTargetInfo(bulletNum,"Solidier","MonsterFootCollider",true,attack*skillper,"PowerDown",-skillper2,10);
					}
					bulletMeteo.SetEgnoreGate();
					bulletMeteo.SetCollider(new Vector3(0,3,0),new Vector3(150,95,1));
				}
				yield return new WaitForSeconds(0.4f);
			}
			break;
		}
		isSkilling=false;
	}


}
