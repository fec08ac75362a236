/*
 * Drives a middle-grade air pet that throws pooled circle bullets. AttackCheck picks a random
 * object within range rather than the nearest, and AnimationLoop fires on frame 12 of each pass.
 * Skill picks five distinct skill positions, speeds frames to 0.01 seconds and enters SKILL. Each
 * skill pass then aims one whirling bullet at the next position until skillTargetIndex reaches the
 * end of autoRandPos. At that point the loop restores timing and returns to idle. finalAttack and
 * attackStr carry the damage and effect from the loop into Attack.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
public class AirMiddle1 : BasePet
{
	Bullet_Circle bulletCircle;
	string attackStr;
	int skillTargetIndex;
	/// <summary>
	/// Candidates in range, keyed 0, 1, 2 in the order found, so a random key selects one of them.
	/// </summary>
	Dictionary<int, GameObject> monList=new Dictionary<int, GameObject>();
	float finalAttack=1f;

	public AirMiddle1()
	{

	}
	public void Start()
	{
		BaseInit();

		type="air";
		grade="middle1";
		ReadTextFile();
		skillTypeWhole=false;
		skillTypeRange=true;
		isAttackHeight=false;
		loopTime=0.05f;
		trans.localPosition=new Vector3(-26f,50f,0f);
		if(!isAI){
			allPosition=trans.parent.localPosition;
		}else{
			trans.localPosition=new Vector3(26f,50f,0f);
		}

		num=0;
		attacknum=18;
		idlenum=23;
		maxnum=idlenum;
		stateStr="idle";
		gameObject.SetActive(false);
	}	

	protected override void AttackCheck(){
		
		dis=range;
		tempDistance=0;
		// Each check rebuilds the candidate set and clears attackPossible.
		monList.Clear();
		attackCheckNum=0;
		attackPossible=false;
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
		// Unlike the nearest-target pets, inactive objects are not skipped; with three objects in
		// range the keys are 0 to 2, and Random.Range(0,3) picks each with equal chance.
		for(int i=0; i<aiTempList.Count; i++){	
			tempObj=aiTempList[i];
			tempDistance=Vector2.Distance(allPosition,tempObj.transform.localPosition);
			if(tempDistance<range){
				monList.Add(attackCheckNum,tempObj);
				attackCheckNum++;
			}	
		}
		if(monList.Count==0){
			return;
		}
		rand=UnityEngine.Random.Range(0,attackCheckNum);
		targetObj=monList[rand];
	}

	public override IEnumerator AnimationLoop()
	{
		while(true){
			if (GameManager.Instance.GetGameFinish()){
				break;
			}
			yield return new WaitForSeconds(loopTime);
			num++;

			// On frame 12 of a skill pass the next chosen position becomes the target. After the
			// last one, the frame time, bullet delay and attack flag are restored and the
			// following pass goes to idle; otherwise SKILL repeats.
			if(state==PetState.SKILL && num==12){
				attackStr="Skill";
				finalAttack=attack*skillper;
				if(isAI){
					target=GameManager.Instance.petMng.aiskillPosList[autoRandPos[skillTargetIndex]];
				}else{
					target=GameManager.Instance.petMng.skillPosList[autoRandPos[skillTargetIndex]];
				}
				skillTargetIndex++;
				if(skillTargetIndex>=autoRandPos.Length){
					isSkilling=false;
					loopTime=initloopTime;
					bulletdelay=bulletdelaybefore;
					attackPossible=true;
					nextState=PetState.IDLE;
				}else{
					nextState=PetState.SKILL;
				}
				Attack();
			}
			if(state==PetState.ATTACK && num==12){
				rand=UnityEngine.Random.Range(0,100);
				if(rand<attackper){
					attackStr="Airborne";
				}else{
					attackStr=string.Empty;
				}
				finalAttack=attack;
				Attack();
				AudioManager.Instance.Play(89,false,"effect");
				nextState=PetState.IDLE;
			}
			// The nextState chosen above decides where the wrap leads, so skill passes chain
			// without a new Skill call.
			if(num>maxnum){
				num=0;
				SePettAttackPossibleInit();
				ChangeState(nextState);
			}
			thisSprite.SetSprite(stateStr+"_"+num);
		}
	}	

	public override void Attack()
	{
		bulletNum=GameManager.Instance.bulletMng.ActiveBullet("circle");
		if(bulletNum != -1){
			bulletCircle=GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
			bulletCircle.Init(
				elemental,
				attackType,
				null,
				allPosition+trans.localPosition+(isAI?new Vector3(2,52,0):new Vector3(-2,52,0)),
				target,
				GameManager.Instance.GetAtlas("common_effect"),
				"windcircleball_",
				12,
				0.05f,
				false,
				false,
				false
				);
			bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"),"under_airraid_",11,0.03f,1,true);
			bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"),"boom_ice_",5,0.03f,-1,false);
			// Depth grows as the pet sits lower: a combined y of -50 gives 410.
			bulletCircle.SetDepth(360-(int)(trans.localPosition.y+allPosition.y));
			bulletCircle.SetUnderPos(Vector3.up*-40);
			bulletCircle.SetBoomPos(Vector3.up*15);
			bulletCircle.SetScopeCount(3);
			// The Skill marker is cleared here so no status effect passes to the bullet, and the
			// skill bullet gets SetWhirl(5) instead.
			if(attackStr=="Skill"){
				attackStr=string.Empty;
				bulletCircle.SetWhirl(5);
			}
			bulletCircle.SetColor("boom",new Color(1,233/255f,1,146/255f));
			if(isAI){
				bulletCircle.SetTargetInfo(bulletNum,"Monster","NotMonsterFoot",true,finalAttack,attackStr,0,0);
			}else{
				bulletCircle.SetTargetInfo(bulletNum,"Solidier","MonsterFootCollider",true,finalAttack,attackStr,0,0);
			}
			bulletCircle.SetCircle(null,0.5f,200,0);
			bulletCircle.SetEgnoreGate();
			bulletCircle.SetCollider(new Vector3(0,-35,0),new Vector3(177,66,1));
		}
	}


	public override void Skill()
	{
		
		if(isAI){
			GameManager.Instance.petMng.ResetAISkillPosList();
		}else{
			GameManager.Instance.petMng.ResetSkillPosList();
		}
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
		skillTargetIndex=0;
		// During the skill, frames run at 0.01 seconds instead of 0.05, five times faster;
		// AnimationLoop restores initloopTime after the last position.
		loopTime=0.01f;
		attackPossible=false;
		ChangeState(PetState.SKILL);
		nextState=PetState.SKILL;
		AudioManager.Instance.Play(90,false,"effect");
	}



}
