/*
 * Drives the lowest-grade air pet. It uses the same targeting and frame loop as the other air
 * pets, but fires its straight bullet on frame 3 with a chance of an OverDue effect. Its skill,
 * CreateAir, first launches one bullet drawn with the alpha sprite and a 300 by 800 collider that
 * carries all the skill damage. It then spawns nine smoke bullets along a fixed column with no
 * damage or collider. isAI mirrors the attack offsets and shifts the smoke column 4800 along x.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
public class AirLowest : BasePet
{
	Bullet_Straight bulletStraight;

	string attackStr;

	/// <summary>
	/// Nine start points for the skill smoke; some entries repeat, so those heights get two puffs.
	/// On the AI side x moves from -770 to 4030.
	/// </summary>
	Vector3[] skillPos=new Vector3[9];
	public AirLowest()
	{

	}
	public void Start()
	{
		BaseInit();

		type="air";
		grade="lowest";
		ReadTextFile();
		skillTypeWhole=true;
		skillTypeRange=false;
		trans.localPosition=new Vector3(5,-45,0);
		if(!isAI){
			allPosition=trans.parent.localPosition;
		}else{
			trans.localPosition=new Vector3(-5,-45,0);
		}
		attackPosList[0]=new Vector3(20,74,0);
		attackPosList[1]=new Vector3(35,63,0);
		attackPosList[2]=new Vector3(35,63,0);
		attackPosList[3]=new Vector3(35,53,0);
		attackPosList[4]=new Vector3(35,46,0);
		num=0;
		attacknum=14;
		idlenum=14;


		maxnum=idlenum;
		stateStr="idle";
		skillPos[0]=new Vector3(-770,95,0);
		skillPos[1]=new Vector3(-770,-49,0);
		skillPos[2]=new Vector3(-770,-235,0);
		skillPos[3]=new Vector3(-770,-105,0);
		skillPos[4]=new Vector3(-770,95,0);
		skillPos[5]=new Vector3(-770,-179,0);
		skillPos[6]=new Vector3(-770,38,0);
		skillPos[7]=new Vector3(-770,-49,0);
		skillPos[8]=new Vector3(-770,-105,0);
		if(isAI){
			// This mirrors every entry of attackPosList, where the sibling pets loop over five.
			for(int i=0; i<attackPosList.Length; i++){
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
			// The shot leaves on frame 3, earlier than the other air pets.
			if(state==PetState.ATTACK && num==3){
				Attack();
				AudioManager.Instance.Play(83,false,"effect");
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
			// The effect roll happens only once a bullet is obtained; rand is 0 to 99, so
			// attackper 20 gives OverDue on 20 of 100 values.
			rand=UnityEngine.Random.Range(0,100);
			if(rand<attackper){
				attackStr="OverDue";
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
				"air_lowest_bullet_",
				7,
				0.01f,
				false,
				false,
				false
				);
			
			bulletStraight.SetMoveRange(range);
			if(isAI){

				bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,attack,attackStr,0,0);
				// The collider offset flips with the side: +60 for the AI copy, -60 for the
				// player.
				bulletStraight.SetCollider(new Vector3(60,-5,0),new Vector3(88,30,1));
			}else{
				bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",false,attack,attackStr,0,0);
				bulletStraight.SetCollider(new Vector3(-60,-5,0),new Vector3(88,30,1));
			}

			bulletStraight.SetEgnoreGate();
			
		}
	}

	public override void Skill()
	{
		isSkilling=true;
		AudioManager.Instance.Play(84,false,"effect");
		StartCoroutine("CreateAir");
	}

	IEnumerator CreateAir()
	{
		int temp=0;
		// This first bullet carries the whole skill damage, attack*skillper with OverDue. It
		// starts at x -800 for the player, or 3800 for the AI, aims one unit right or left, and
		// has a tall 300 by 800 collider.
		bulletNum=GameManager.Instance.bulletMng.ActiveBullet("straight");
		if(bulletNum != -1){
			bulletStraight=GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
			if(isAI){
				bulletStraight.Init(
					elemental,
					attackType,
					null,
					new Vector3(3800,0,0),
					new Vector3(3800,0,0)+Vector3.left,
					GameManager.Instance.GetAtlas("gameobject"),
					"alpha",
					2,
					0,
					false,
					false,
					false
					);
				bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",true,attack*skillper,"OverDue",0,0);
			}else{
				bulletStraight.Init(
					elemental,
					attackType,
					null,
					new Vector3(-800,0,0),
					new Vector3(-800,0,0)+Vector3.right,
					GameManager.Instance.GetAtlas("gameobject"),
					"alpha",
					2,
					0,
					false,
					false,
					false
					);
				bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",true,attack*skillper,"OverDue",0,0);
			}
			bulletStraight.SetEgnoreGate();
			bulletStraight.SetCollider(Vector3.zero,new Vector3(300,800,1));
		}
		while(true){
			// temp counts spawned smoke bullets alongside i; after the ninth, the coroutine stops
			// by name and the loop ends with no final wait, so the puffs span eight waits, 0.4
			// seconds.
			for(int i=0; i<9; i++){
				bulletNum=GameManager.Instance.bulletMng.ActiveBullet("straight");
				if(bulletNum != -1){
					bulletStraight=GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
					// Each puff aims 100 units along x, leftward for the AI copy and rightward for
					// the player.
					if(isAI){
						bulletStraight.Init(
							elemental,
							attackType,
							null,
							skillPos[temp],
							skillPos[temp]-Vector3.right*100,
							GameManager.Instance.GetAtlas("common_effect"),
							"smoke_",
							12,
							0.05f,
							false,
							false,
							false
							);
						// Smoke gets zero damage, an empty effect, a zero collider and
						// SetDeathless, so it cannot strike anything.
						bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,0,string.Empty,0,0);
					}else{
						bulletStraight.Init(
							elemental,
							attackType,
							null,
							skillPos[temp],
							skillPos[temp]+Vector3.right*100,
							GameManager.Instance.GetAtlas("common_effect"),
							"smoke_",
							12,
							0.05f,
							false,
							false,
							false
							);
						bulletStraight.SetTargetInfo(bulletNum,"Solidier","Monster",false,0,string.Empty,0,0);
					}
					bulletStraight.SetCollider(Vector3.zero,Vector3.zero);
					bulletStraight.SetDeathless();
					bulletStraight.SetEgnoreGate();
				}
				
				temp++;
				if(temp==9){
					StopCoroutine("CreateAir");
					break;
				}
				yield return new WaitForSeconds(0.05f);
			}
			if(temp==9)
				break;
		}
		isSkilling=false;
	}
}
