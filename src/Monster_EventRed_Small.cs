/*
 * Drives a small ranged devil that walks left along its row and attacks soldiers from a distance.
 * When a soldier comes within attackrange, SelectAttackType rolls a throw or a bash. A throw goes
 * through IDLE0, where a throw effect is spawned and watched until it allows the attack; a bash
 * goes through SetSkillPing and then BREATH. AnimationLoop fires the projectile on frame
 * attackCheckFrame of ATTACK, a circle bullet for the throw or a straight bullet with bash power,
 * and then clears the choice. While evade is set, WALK tweens the monster three rows up or down,
 * and interrupting states call InitActive to drop any pending throw, tween and target.
 */
using UnityEngine;
using System.Collections;

public class Monster_EventRed_Small : BaseMonster{
	
	/// <summary>
	/// Throw effect spawned in IDLE0; a non-null value means a throw is pending, and InitActive
	/// dismisses it.
	/// </summary>
	GameObject childEffect;
	Monster_GoblinThrowEffect childEffectScript;
	/// <summary>
	/// Row index into monTrackY; SetEvade moves it by 3 and tweens to that row's height.
	/// </summary>
	int targetRow;
	int targetCol;
	TweenPosition tweenPos;
	Vector3 searchAttackPos;
	bool evade;
	float targetX;
	float targetY;
	bool isRevival;
	
	int per_ice;
	int per_poison;
	int per_bash;
	
	Bullet_Circle bulletCircle;
	Bullet_Straight bulletStraight;
	
	/// <summary>
	/// Marks an evade jump as started so SetEvade runs only once, until FinishEvade or InitActive
	/// clears it.
	/// </summary>
	bool evadeJumping;
	
	public Monster_EventRed_Small():base(){
	}
	
	public override void OnceInit () {
		base.OnceInit();
		callCheckEnemy = false;
		
		airType = "short";
		tribeType = UnitTribe.DEVIL;
		attackLength = "long";
		
		monNameStr = "devilredsmall";

		for(int i=0;i<DataBase.Instance.gameCollect["monster_"+monNameStr].materials.Length;i++){
			DataBase.Instance.gameCollect["monster_"+monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_"+monNameStr];
		
		knockNextState = MonState.WALK;
		
		attackCheckFrame = 9;
		
		walknum = 20;
		hitnum = 7;
		attacknum = 17;
		idlenum = 15;
		breathnum = 14;
		
		spriteWidth = 307;
		spriteHeight = 181;
		
		// Fetched once; every positioning method below resets this tween.
		tweenPos = GetComponent<TweenPosition>();
		
		width = 175;
		height = 180;

		// per_bash is the top of the bash roll range, stacked on per_poison. With per_poison 0 and
		// a table value of 25, rolls 0-24 choose the bash.
		per_bash = per_poison + (int)DataBase.Instance.monHaveList[monNameStr+"_bash"];
		
		deadPos = new Vector3(-14f,63f,0f);	

		gameObject.SetActive(false);
	}
	
	
	public override void Init () {
		base.Init();
		initloopTime = 0.05f;

		initSkillHit = true;

		// Per-spawn flags are reset so a reused monster starts with no pending throw, jump or
		// attack choice.
		isRevival = false;
		isSkillHit = true;
		evade = false;
		evadeJumping = false;
		childEffect = null;
		
		nextAttack = -1;
		nextAttackComplete = false;

		AudioManager.Instance.Play(16, false, "voice", 3, -1, false, 0);
	}
	
	
	public override void SetPositionNow (Vector3 _pos, int _row, bool _reserv) {
		
		isRevival = _reserv;
		
		pos = _pos;
		row = _row;
		targetRow = _row;
		SetTrack(row);

		// Both tweens are reset to zero-length runs between the same point, so rotation returns to
		// zero and no earlier tween keeps moving the monster.
		moveRot.ResetToBeginning();
		moveRot.from = new Vector3(0,0,0);
		moveRot.to = new Vector3(0,0,0);
		moveRot.duration = 0;
		moveRot.PlayForward();

		trans.localPosition = pos;
		SetSpriteDepth(false,-1);
		
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0;
		tweenPos.PlayForward();
		
		// Sets the walk frames directly rather than going through ChangeWalk.
		stateStr = "walk";
		maxnum = walknum;
		
		thisSprite.gameObject.SetActive(true);
		SetTrackScale(pos);

	}
	public override void SetPosition(int _row,int _col){
		pos = GetSetPos(_row,_col);
		row = _row;
		
		targetRow = _row;
		targetCol = _col;
		SetTrack(row);
		moveRot.ResetToBeginning();
		moveRot.from = new Vector3(0,0,0);
		moveRot.to = new Vector3(0,0,0);
		moveRot.duration = 0;
		moveRot.PlayForward();
		
		trans.localPosition = pos;
		SetSpriteDepth(false,-1);

		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		// From and to are the same point, so the tween keeps the monster in place whatever tempf
		// holds.
		tweenPos.duration = tempf;
		tweenPos.PlayForward();

		thisSprite.gameObject.SetActive(true);
		SetTrackScale(pos);
	}


	void InitActive () {

			// A pending throw effect is dismissed through Click before the reference is dropped.
			if(childEffect != null){
				childEffectScript.Click();
				childEffect = null;
			}
			pos = trans.localPosition;
			// Disabling the tween freezes any evade jump where it is.
			tweenPos.enabled = false;
			StopBash();
			ClearEnemy();
			evadeJumping = false;
			helloPlayer = false;

	}

	
	public override bool ChangeIdle0 () {
		ChangeStateInit();
	
		stateStr = "idle";
		maxnum = idlenum;
		
		nextState = MonState.IDLE0;
		
		return true;
	}
	
	
	public override bool ChangeBreath () {
		ChangeStateInit();
		stateStr = "breath";
		maxnum = breathnum;

		nextState = MonState.BREATH;
		
		return true;
	}
	
	
	public override bool ChangeWalk () {
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		isSkillHit = true;

		nextState = MonState.WALK;
		nextAttack = -1;
		nextAttackComplete = false;
		
		SetTrack();
		SetSpriteDepth(false,-1);
		
		return true;
	}

	
	public override bool ChangeKnockBack () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();
	
		base.ChangeKnockBack();		
		
		// Knockback plays the walk frames, not the hit frames.
		stateStr = "walk";
		maxnum = walknum;
		
		nextState = MonState.WAKE;
		
		InitActive();
		return true;
	}
	
	
	public override void HitSound () {
		AudioManager.Instance.Play(18, false, "voice", 3, -1, false, 0);
	}

	
	public override bool ChangeHit () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();

		stateStr = "hit";
		maxnum = hitnum;
		
		// Stops an evade jump partway; the hit then returns to WALK.
		tweenPos.enabled = false;
		nextState = MonState.WALK;
		
		return true;
	}
	
	
	public override bool ChangeDead () {
		ChangeStateInit();

		base.ChangeDead();
		
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		
		InitActive();
		return true;
	}
	
	
	public override bool ChangeAttack () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();
		stateStr = "attack";
		maxnum = attacknum;
		
		if(nextAttack == 3){
			BashScaleUp();
		}
		
		// Clearing the flag lets the next WALK roll again after the shot.
		nextAttackComplete = false;
		nextState = MonState.WALK;
		
		return true;
	}
	
	
	public override bool ChangeAirborne () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();
		InitActive();
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WALK;

		StartCoroutine("AirboneMove");
		
		return true;
	}
	public override bool ChangeStun () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		InitActive();
		
		return true;
	}
	
	
	public override bool ChangeIcicle () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		InitActive();
		return true;
	}
	
	
	public override bool ChangeWaterBall () {
		if(state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE){
			return false;
		}
		ChangeStateInit();
		
		stateStr = "hit";
		maxnum = hitnum;
		nextState = MonState.WAKE;
		InitActive();
		return true;
	}
	
	
	public override bool ChangeWake () {
		if(state == MonState.WAKE){
			return false;
		}
		ChangeStateInit();

		base.ChangeWake();
		InitActive();
		return true;
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Called by tweenPos when an evade jump ends. Clearing callWhenFinished keeps later tweens
	/// from calling it again, and track and depth are recomputed for the new row.
	/// </summary>
	void FinishEvade () {
		evade = false;
		evadeJumping = false;
		tweenPos.callWhenFinished = string.Empty;
		
		SetTrack();
		SetSpriteDepth(false,-1);
		
	}
	

	protected override IEnumerator AnimationLoop() {
		
		while(true){
			yield return new WaitForSeconds(loopTime);
			num++;
			if(state == MonState.AIRBORNE){
				// Disabled states hold frame 5; airborne holds frame 5 while airboneState is 0 and
				// frame hitnum once it is 1.
				if(num >= 5 && airboneState == 0){
					num = 5;
				}
				if(num >= hitnum && airboneState == 1){
					num = hitnum;
				}
			}
			if(state == MonState.KNOCKBACK && num > 5){
				num = 5;
			}
			if(state == MonState.STUN && num > 5){
				num = 5;
			}
			if(state == MonState.ICICLE && num > 5){
				num = 5;
			}
			if(state == MonState.WATERBALL && num > 5){
				num = 5;
			}
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != Vector3.zero){
				num = 5;
			}
			// The wrap comes before the attack check, and every cycle end restarts the attack
			// timer before moving to nextState.
			if(num > maxnum){
				num = 0;
				SetAttackPossibleInit();
				ChangeState(nextState,false);

			}
			
			// On frame 9 of ATTACK the projectile matching nextAttack is fired. If ActiveBullet
			// returns -1 no shot appears, but the choice is still cleared.
			if(num == attackCheckFrame){
				if(state == MonState.ATTACK){
					AudioManager.Instance.Play(17, false, "voice", 3, -1, false, 0);
					switch(nextAttack){
					case 0:
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
						if(bulletNum != -1){
							bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
							// Aims at the nearest soldier on this track, adding its z to y to get
							// the aim point.
							searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition,track,0);
							searchAttackPos.y += searchAttackPos.z;
							// The shot spawns 60 left of and 59 above the monster.
							bulletCircle.Init(elemental,attackType,this,trans.localPosition+ new Vector3(-60f,59,0),searchAttackPos,GameManager.Instance.GetAtlas("common_effect"),"spear_r",-1,0,false,false,false);
							bulletCircle.SetScale(.5f);
							bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"),"squirrelani_",4,0.05f,0,true);
							bulletCircle.SetTargetInfo(bulletNum,"Monster","NotMonster",false,GetFinalPower(0),"",0,0);
							bulletCircle.SetCircle(null,0.5f,100,0);
							bulletCircle.SetCollider(Vector3.zero,Vector3.one*40);
							bulletCircle.SetEgnoreGate();
						}
						break;
					case 1:
						// The bash shot flies straight along the track with the bash skill power.
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
						if(bulletNum != -1){
							bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
							searchAttackPos = GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition,track,0);
							searchAttackPos.y += searchAttackPos.z;
							bulletStraight.Init(elemental,attackType,this,trans.localPosition+ new Vector3(-60f,59,0),searchAttackPos,GameManager.Instance.GetAtlas("common_effect"),"spear_r",-1,0,false,false,false);
							bulletStraight.SetScale(.5f);

							bulletStraight.SetTargetTrack(track);
							bulletStraight.SetTurn("",180);

							bulletStraight.SetTargetInfo(bulletNum,"Monster","NotMonster",false,GetFinalPower(DataBase.Instance.monSkillData["bash"]),"",0,0);
							bulletStraight.SetCollider(Vector3.zero,new Vector3(65,25,1));
							bulletStraight.SetEgnoreGate();
						}
						break;
					}
					
					nextAttack = -1;
					nextAttackComplete = false;
					// Runs only on the throw frame, so the attack timer restarts after each throw.
					attackPossible = false;
					SetAttackPossibleInit();
				}
				
			}

				// Frame names are stateStr plus the index, and the bash overlay mirrors the same
				// frame while it is alive.
				thisSprite.SetSprite(stateStr+"_"+num);
				if(bashSpriteLife){
					bashSprite.SetSprite(stateStr+"_"+num);
				}
				
			
		}
	}

	
	private void Update () {
		BaseUpdate();
		switch(state){
		case MonState.BREATH:
			// On the bash path, once bashping clears the bash flag is set and the attack fires.
			if(nextAttack == 1){
				if(!bashping){
					bash = true;
					ChangeState(MonState.ATTACK,false);
				}
			}

			break;
		case MonState.WALK:
			pos = trans.localPosition;

			if(!evade){

				// A soldier within attackrange on this track stops the walk for an attack roll,
				// and break skips movement and track scale this frame. If a choice is already
				// pending, SelectAttackType does nothing, so the monster stands until its state
				// changes.
				if(GameManager.Instance.solidierMng.SearchNearSolidier(trans.localPosition,attackrange,track,false,true) < attackrange){
					SelectAttackType();
					break;
				}
				else{
					pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
					// Outside the infinity stage the walk stops at x = -350.
					if(DataBase.Instance.selectstage != "infinity" && pos.x < -350){
						pos.x = -350;
					}
					trans.localPosition = pos;
				}

			}
			else{
				// While evading, the jump starts once, and track and depth are recomputed every
				// frame as the tween carries the monster across rows.
				if(!evadeJumping){
					SetEvade();
				}
				SetTrack();
				SetSpriteDepth(true,-1);
			}
			SetTrackScale(pos);
			break;
		case MonState.IDLE0:
			// A throw effect appears only when the attack timer allows, 20 left of and 30 above
			// the monster, carrying the throw's power.
			if(childEffect == null){
				if(attackPossible){
					childEffect = GameManager.Instance.throwMng.Appear();
					childEffectScript = childEffect.GetComponent<Monster_GoblinThrowEffect>();
					childEffectScript.Init(GetFinalPower(0),trans.localPosition + new Vector3(-20,30,0));
				}
			}
			if(childEffect != null){
				// The effect signals either release, which leads to ATTACK and the circle shot, or
				// cancel, which restarts the timer and resumes walking.
				if(childEffectScript.isAttackPossible){
					childEffect = null;
					ChangeState(MonState.ATTACK,false);
				}
				if(childEffectScript.isCancle){
					childEffect = null;
					attackPossible = false;
					SetAttackPossibleInit();
					ChangeState(MonState.WALK,false);
				}
			}
			
			
			break;
		}
		
		
	}
	
	void SetEvade () {
		if(evadeJumping){
			return;
		}
		// Cleared for the jump; ChangeWalk and Init set it back.
		isSkillHit = false;
		
		
		evadeJumping = true;
		
		// Track 0 adds 3 to the row, track 3 subtracts 3, and any other track picks either
		// direction with even odds.
		if(track == 0){
			targetRow += 3;
		}
		else if(track == 3){
			targetRow -= 3;
		}
		else{
			if(Random.Range(0,2) == 0){
				targetRow -= 3;
			}
			else{
				targetRow += 3;
			}
		}
		
		pos = trans.localPosition;
		
		// Duration is distance over speed with a 0.5 s floor. For example, 90 units at speed 60
		// takes 1.5 s, while speed 300 would give 0.3 s, which is raised to 0.5.
		tempf = Vector3.Distance(trans.localPosition,new Vector3(pos.x,(GameManager.Instance.monTrackY[targetRow]),0));
		tempf = tempf / speed;
		if(tempf < 0.5f){
			tempf = 0.5f;
		}
		
		
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		// Only y changes: x stays the same and z is set to 0.
		tweenPos.to = new Vector3(pos.x,(GameManager.Instance.monTrackY[targetRow]),0);
		tweenPos.duration = tempf;
		tweenPos.eventReceiver = gameObject;
		// FinishEvade is called by name on this GameObject when the jump ends.
		tweenPos.callWhenFinished = "FinishEvade";
		tweenPos.PlayForward();
		
		
	}
	
	void SelectAttackType () {
		// Rolls once per walk cycle; a roll below per_bash picks the bash unless a NOSKILL buff
		// blocks it.
		if(nextAttackComplete == false){
			rand = Random.Range(0,100);
			if(rand < per_bash && IsBuff(UnitBuffType.NOSKILL) == false){
				nextAttack = 1;
			}
			else{ 
				nextAttack = 0;
			}
			
			nextAttackComplete = true;
			
			switch(nextAttack){
			case 0:
				// A throw goes to IDLE0 to spawn its effect, while a bash waits in SetSkillPing
				// and then BREATH.
				ChangeState(MonState.IDLE0,false);
				break;
			case 1:
				SetSkillPing(3,MonState.BREATH);
				break;
			}
			
		}
	}

}
