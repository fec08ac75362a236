/*
 * Drives a lower-grade air pet. Start sets its offsets and frame counts, then hides it.
 * AttackCheck picks the nearest target. AnimationLoop steps frames every 0.05 seconds and fires
 * Attack on frame 6 of the attack animation. Attack launches one pooled straight bullet that may
 * stun. Skill starts CreateAir, which drops five meteor bullets on distinct skill positions. isAI
 * sets the side: it mirrors offsets on x and swaps the tags its bullets hit.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
public class AirLower : BasePet
{
	Bullet_Straight bulletStraight;
	string attackStr;
	Bullet_Meteo bulletMeteo;

	public AirLower()
	{

	}
	public void Start()
	{
		BaseInit();

		type="air";
		grade="lower";


		ReadTextFile();
		skillTypeWhole=false;
		skillTypeRange=true;
		// Offsets are written for the player side; the AI copy mirrors x, so 19 becomes -19, and
		// only the player side reads allPosition from the parent here.
		trans.localPosition=new Vector3(19f,-43f,0f);
		if(!isAI){
			allPosition=trans.parent.localPosition;
		}else{
			trans.localPosition=new Vector3(-19f,-43f,0f);
		}
		attackPosList[0]=new Vector3(63f,85f,0f);
		attackPosList[1]=new Vector3(80f,72f,0f);
		attackPosList[2]=new Vector3(69f,62f,0f);
		attackPosList[3]=new Vector3(51f,50f,0f);
		attackPosList[4]=new Vector3(58f,35f,0f);
		if(isAI){
			for(int i=0; i<5; i++){
				attackPosList[i].x*=-1;
			}
		}
		num=0;
		attacknum=13;
		idlenum=14;

		// Animation starts on the idle strip, frames 0 to 14, with the object inactive.
		maxnum=idlenum;
		stateStr="idle";
		gameObject.SetActive(false);
	}	

	protected override void AttackCheck(){
		
		// Starting dis at range means only an active object strictly closer than range is chosen,
		// and each closer hit shrinks dis: with range 300 and distances 250 then 120, the target
		// ends as the second.
		dis=range;
		tempDistance=0;
		if(isAI){
			aiTempList=GameManager.Instance.solidierMng.aliveSolidierList;
		}else{
			if(DataBase.Instance.selectstage=="stage"||DataBase.Instance.selectstage=="daily"||DataBase.Instance.selectstage=="infinity"){
				// In stage, daily and infinity modes a bat within range is targeted first, and the
				// list scan is then skipped.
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
		// A null or empty list returns at once and leaves targetObj unchanged.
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
			// Frames are named stateStr_num, e.g. idle_3; the sprite is set again after num
			// changes so the new frame shows without waiting a step.
			thisSprite.SetSprite(stateStr+"_"+num);
			yield return new WaitForSeconds(0.05f);
			num++;
			// num reaches 6 once per pass, so each attack animation fires one bullet.
			if(state==PetState.ATTACK && num==6){
				Attack();
				AudioManager.Instance.Play(85,false,"effect");
				attackPossible=false;
			}
			// After the last frame num wraps to 0 and the pet goes back to idle, so an attack
			// animation plays once per ATTACK state.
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
		// Integer Random.Range excludes 100, so rand is 0 to 99 and attackper acts as a percent:
		// attackper 30 stuns on 30 of 100 values.
		rand=UnityEngine.Random.Range(0,100);
		if(rand<attackper){
			attackStr="Stun";
		}else{
			attackStr=string.Empty;
		}
		bulletNum=GameManager.Instance.bulletMng.ActiveBullet("straight");
		// ActiveBullet gives -1 when no straight bullet is free, and the shot is then dropped with
		// no retry.
		if(bulletNum != -1){
			bulletStraight=GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
			bulletStraight.Init(
				elemental,
				attackType,
				null,
				allPosition+trans.localPosition+attackPos,
				target,
				GameManager.Instance.GetAtlas("common_effect"),
				"windball_",
				7,
				0.05f,
				false,
				false,
				false
				);
			bulletStraight.SetMoveRange(range);
			if(isAI){
				bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,attack,attackStr,0,3);
			}else{
				bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",false,attack,attackStr,0,3);
			}
			bulletStraight.SetEgnoreGate();
			bulletStraight.SetCollider(new Vector3(-34,0,0),new Vector3(60,25,1));
		}
	}

	public override void Skill()
	{
		isSkilling=true;
		AudioManager.Instance.Play(86,false,"effect");
		StartCoroutine("CreateAir");
	}

	IEnumerator CreateAir()
	{
		
		if(isAI){
			GameManager.Instance.petMng.ResetAISkillPosList();
		}else{
			GameManager.Instance.petMng.ResetSkillPosList();
		}
		// Draws five distinct indexes by rejection: a repeat undoes i with i-- and redraws, so the
		// list needs at least five entries or this never ends.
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
		// Runs one pass: five meteors 0.2 seconds apart, each dealing attack*skillper with a stun;
		// a missing pool bullet skips its meteor but not the wait, so isSkilling stays true about
		// one second.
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
							"windball_",
							7,
							0.02f,
							true,
							false,
							false
							);
						bulletMeteo.SetTargetInfo(bulletNum,"Monster","NotMonster",true,attack*skillper,"Stun",0,3);
					}else{
						bulletMeteo.Init(
							elemental,
							attackType,
							null,
							GameManager.Instance.petMng.skillPosList[autoRandPos[i]],
							Vector3.zero,
							GameManager.Instance.GetAtlas("common_effect"),
							"windball_",
							7,
							0.02f,
							true,
							false,
							false
							);
						bulletMeteo.SetTargetInfo(bulletNum,"Solidier","Monster",true,attack*skillper,"Stun",0,3);
					}
					bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("common_effect"),"under_airraid_",11,0.03f,1,true);
					bulletMeteo.SetBoom(GameManager.Instance.GetAtlas("common_effect"),"boom_ice_",5,0.03f,-1,false);
					bulletMeteo.SetSpritePos(Vector3.up*70);
					bulletMeteo.SetBoomPos(Vector3.up*35);
					bulletMeteo.SetColor("boom",new Color(1,233/255f,1,146/255f));
					bulletMeteo.SetScale("boom",0.7f);
					bulletMeteo.SetMeteoHeight(70);
					bulletMeteo.SetMeteo("airraid");
					bulletMeteo.SetRotate("sprite",new Vector3(0,0,-90));
					bulletMeteo.SetEgnoreGate();
					bulletMeteo.SetCollider(new Vector3(0,3,0),new Vector3(111,73,1));
				}
				yield return new WaitForSeconds(0.2f);
			}
			break;
		}
		isSkilling=false;
	}
}
