/*
 * Drives a ghost monster that walks left along its track until something triggers one skill
 * attack: being hit, reaching its attack check, or meeting the player. The frame coroutine
 * AnimationLoop does the attack work. On frame 18 it fires two bombs, and on frame 19 it spawns
 * four ghost babies. When the skill animation ends it calls NowDeathSet instead of changing state.
 * The isSetAttack flag is cleared only in SetPosition, so the attack starts at most once per
 * placement. The Change* overrides refuse most transitions while an attack or disabling state
 * runs, so those states play out.
 */
using UnityEngine;
using System.Collections;

public class Monster_GhostMother : BaseMonster {
	int readycount;
	
	int readynum, targetCol;
	/// <summary>
	/// Set by SetAttack and cleared only by SetPosition, so Hit, CheckAttack and the BREATH state
	/// can start the attack at most once per placement.
	/// </summary>
	bool isSetAttack;
	Bullet_Bomb bulletBomb;
	
	public override void OnceInit(){
		base.OnceInit();
		callCheckEnemy = true;
		searchXvalue = 100f;
		airType = "air";
		tribeType = UnitTribe.GHOST;
		
		attackLength = "long";
		
		monNameStr = "ghostmother";
		// Switches every material of the shared collection to the vertex-color blend shader before
		// both sprites take that collection.
		for(int i=0;i<DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length;i++){
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		knockNextState = MonState.WALK;
		
		attackCheckFrame = 5;
				
		walknum = 15;
		idlenum = 14;
		readynum = 14;
		attacknum = 19;
		
		spriteWidth = 102;
		spriteHeight = 108;
		
		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();

		width = 197;
		height = 127;
		
		deadPos = new Vector3(-6f, 40f, 0f);
		
		gameObject.SetActive(false);
	}
	
	public override void Init(){
		base.Init();
		
		initSkillHit = false;
		initloopTime = 0.05f;
		egnore_airborn = true;
		loopTime = 0.05f;
		
		thisSprite.gameObject.SetActive(true);
		thisSprite.color = Color.white;
		
		stateStr = "walk";
		maxnum = walknum;
		state = MonState.WALK;
		
		bodyCollider.enabled = true;
		
		readycount = 0;
		
		// A zero-duration rotation tween snaps the transform's current euler angles straight back
		// to (0,0,0).
		moveRot.ResetToBeginning();
		moveRot.from = trans.localEulerAngles;
		moveRot.to = new Vector3(0f, 0f, 0f);
		moveRot.duration = 0f;
		moveRot.PlayForward();
		
		AudioManager.Instance.Play(21, false, "voice", 3, -1, false, 0f);
	}
	
	public override void SetPosition(int _row, int _col){
		pos = GetSetPos(_row, _col);
		trans.localPosition = pos;
		
		// Re-arms the single attack for the new placement.
		isSetAttack = false;
		
		row = _row;
		SetTrack(row);
		SetSpriteDepth(false, -1);
		SetTrackScale(pos);
	}
	
	/// <summary>
	/// Ignores outside state requests while any of these seven states plays, so the attack or a
	/// disabling animation is not cut short.
	/// </summary>
	public override void OutChangeState(MonState _state){
		if(state == MonState.ATTACK || state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN ||
			state == MonState.ICICLE) return;
		
		base.OutChangeState(_state);
	}
	
	public override bool ChangeIdle0(){
		ChangeStateInit();
		loopTime = 0.08f;
		stateStr = "idle0";
		maxnum = idlenum;
		nextState = MonState.WALK;
		return true;
	}
	
	public override bool ChangeIdle1(){
		ChangeStateInit();
		stateStr = "skill";
		maxnum = readynum;
		return true;
	}
	
	public override bool ChangeBreath(){
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.BREATH;
		return true;
	}
	
	public override bool ChangeWalk(){
		ChangeStateInit();
		
		stateStr = "walk";
		maxnum = walknum;
		
		nextAttack = -1;
		nextAttackComplete = false;
		
		
		nextState = MonState.WALK;
		
		SetTrack();
		SetSpriteDepth(false, -1);
		return true;
	}
	
	/// <summary>
	/// Returns false and changes nothing when already attacking or disabled, using the same state
	/// list as OutChangeState.
	/// </summary>
	public override bool ChangeKnockBack(){
		if(state == MonState.ATTACK || state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN ||
			state == MonState.ICICLE) return false;
				
		ChangeStateInit();
		base.ChangeKnockBack();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WAKE;
		return true;
	}
	
	public override bool ChangeDead(){
		ChangeStateInit();
		base.ChangeDead();
		thisSprite.gameObject.SetActive(false);
		bodyCollider.enabled = false;
		GameManager.Instance.AddSupportHunt("ghostmother", 1);
		return true;
	}
	
	/// <summary>
	/// ATTACK is left out of this guard, unlike the others, so a call made while already attacking
	/// still passes and reruns ChangeStateInit.
	/// </summary>
	public override bool ChangeAttack(){
		if(state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN ||
			state == MonState.ICICLE) return false;
		
		ChangeStateInit();
		stateStr = "skill";
		maxnum = attacknum;
		return true;
	}
	
	/// <summary>
	/// Always refuses, so this monster never enters AIRBORNE.
	/// </summary>
	public override bool ChangeAirborne(){
		return false;
	}
	
	/// <summary>
	/// Leaves stateStr and maxnum as they were, so the current animation keeps playing under STUN
	/// while AnimationLoop holds it at frame 5.
	/// </summary>
	public override bool ChangeStun(){
		if(state == MonState.ATTACK || state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN ||
			state == MonState.ICICLE) return false;
		
		ChangeStateInit();
		
		nextState = MonState.WAKE;
		return true;
	}
	
	public override bool ChangeIcicle(){
		if(state == MonState.ATTACK || state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN ||
			state == MonState.ICICLE) return false;
		
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WAKE;
		return true;
	}
	
	public override bool ChangeWaterBall(){
		if(state == MonState.ATTACK || state == MonState.AIRBORNE || state == MonState.WAKE ||
			state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN ||
			state == MonState.ICICLE) return false;
		
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;
		nextState = MonState.WAKE;
		
		return true;
	}
	
	public override bool ChangeWake(){
		if(state == MonState.WAKE) return false;
		
		ChangeStateInit();
		base.ChangeWake();
		return true;
	}
	
	/// <summary>
	/// The flag is set before the state change is requested.
	/// </summary>
	void SetAttack(){
		isSetAttack = true;
		ChangeState(MonState.ATTACK, false);
	}
	
	/// <summary>
	/// Advances one frame every loopTime seconds and draws stateStr_num. Frames 18 and 19 of the
	/// skill animation carry the attack. Passing maxnum either ends the monster (ATTACK) or moves
	/// to nextState.
	/// </summary>
	protected override IEnumerator AnimationLoop(){
		while (true){
			yield return new WaitForSeconds(loopTime);
			num++;
			
			if(state == MonState.ATTACK){
				if(num == 18){
					AudioManager.Instance.Play(23, false, "voice", 3, -1, false, 0f);
					
					// First bomb: the explosion2_ effect, 11 frames at 0.1 s, placed 169 units
					// above the monster with a zero-size collider.
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
					if(bulletNum != -1){
						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
						bulletBomb.Init(elemental, attackType, this, trans.localPosition + new Vector3(-2f, 169f, 0f), Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "explosion2_", 11, 0.1f, true, false, false);
						bulletBomb.SetOpenCollider();
						
						bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonster", true, 0f, string.Empty, 0f, 0f);
						bulletBomb.SetCollider(Vector3.zero, Vector3.zero);
						bulletBomb.SetEgnoreGate();
					}
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
					if(bulletNum != -1){
						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
						// Second bomb: the alpha sprite at the monster's own position, with a
						// 302.5 by 70 collider, SetHpPer, and 0.2 where the first bomb passes 0.
						bulletBomb.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f, true, false, false);
						bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterShadow", true, 0.2f, string.Empty, 0f, 0f);
						bulletBomb.SetOpenCollider();
						
						bulletBomb.SetHpPer();
						bulletBomb.SetCollider(Vector3.zero, new Vector3(302.5f, 70f, 1f));
						bulletBomb.SetEgnoreGate();
					}
					
					nextAttack = -1;
					nextAttackComplete = false;
				}
				else if(num == 19){
					// In the infinity stage the babies go to fixed rows 0, 2, 1 and 1 around
					// targetCol, with no clamping.
					if(DataBase.Instance.selectstage == "infinity"){
						// Converts local x to a grid column, 55 units per column counting leftward
						// from x = 640. For x = 90, (90 - 640) / -55 = 10; the int cast truncates
						// toward zero.
						targetCol = (int)((trans.localPosition.x - 640f)/-55);
						int[] c = new int[4];
						c[0] = targetCol;
						c[1] = targetCol - 3;
						c[2] = targetCol - 1;
						c[3] = targetCol - 1;
						MonsterManager.Instance.CreateMonster("monster_ghostbaby", 0, c[0], level);
						MonsterManager.Instance.CreateMonster("monster_ghostbaby", 2, c[1], level);
						MonsterManager.Instance.CreateMonster("monster_ghostbaby", 1, c[2], level);
						MonsterManager.Instance.CreateMonster("monster_ghostbaby", 1, c[3], level);
					}
					else{
						targetCol = (int)((trans.localPosition.x - 640f)/-55);
						// Shifts the group back three columns when its far end, targetCol + 3,
						// would pass gateCol[track] + 2. With gateCol 3 and targetCol 10, 13 > 5,
						// so targetCol becomes 7 and the babies get columns 7, 10, 8 and 8.
						if(targetCol + 3 > GameManager.Instance.gateCol[track] + 2){
							targetCol -= 3;
						}
						
						int[] c = new int[4];
						int[] r = new int[4];
						c[0] = targetCol;
						c[1] = targetCol + 3;
						c[2] = targetCol + 1;
						c[3] = targetCol + 1;
						
						// Two babies share the monster's row; the other two go one row index lower
						// and one higher.
						r[0] = row;
						r[1] = row;
						r[2] = row - 1;
						r[3] = row + 1;
						
						// Columns are clamped to at least gateCol[track] + 1 and at most 17, and rows
						// to 0..11, before spawning.
						for(int i=0;i<4;i++){
							if(c[i] < GameManager.Instance.gateCol[track] + 1){
								c[i] = GameManager.Instance.gateCol[track] + 1;
							}
							if(c[i] >= 18){
								c[i] = 17;
							}
							
							if(r[i] < 0) r[i] = 0;
							if(r[i] >= 12) r[i] = 11;
						}
						
						MonsterManager.Instance.CreateMonster("monster_ghostbaby", r[0], c[0], level);
						MonsterManager.Instance.CreateMonster("monster_ghostbaby", r[1], c[1], level);
						MonsterManager.Instance.CreateMonster("monster_ghostbaby", r[2], c[2], level);
						MonsterManager.Instance.CreateMonster("monster_ghostbaby", r[3], c[3], level);
					}
					
					nextAttack = -1;
					nextAttackComplete = false;
				}
			}
			
			// These states hold at frame 5, so num cannot pass maxnum here and the
			// end-of-animation step does not fire for them. WAKE holds only while moveRootTrans is
			// away from moveRotBefore.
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
			if(state == MonState.WAKE && num > 5 && moveRootTrans.localPosition != moveRotBefore){
				num = 5;
			}
			
			// In ATTACK maxnum is attacknum (19), so frame 19 spawns the babies and the next tick
			// ends the monster through NowDeathSet instead of a state change.
			if (num > maxnum){
				num = 0;
				SetAttackPossibleInit();
				if(state == MonState.ATTACK){
					NowDeathSet("nowdeath", string.Empty);
				}
				else ChangeState(nextState, false);
			}
			thisSprite.SetSprite(stateStr + "_" + num);
		}
	}
	
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, bool _egnoredef, bool _egnoremdef, bool _isBansa = true){
		// rand is 0..99, so the monHaveList entry acts as a percent chance. On success, a
		// long-range hit adds the spring value to the reduction passed to base.Hit, unless NOSKILL
		// is active.
		rand = UnityEngine.Random.Range(0, 100);
		if(_attackLength == "long" && rand < DataBase.Instance.monHaveList[monNameStr + "_spring"] && !IsBuff(UnitBuffType.NOSKILL)){
			_tempReduce += DataBase.Instance.monSkillData["spring"];
		}
		
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
		
		// Any hit starts the one attack after the damage is applied.
		if(!isSetAttack){
			SetAttack();
		}
	}
	
	void Update(){
		BaseUpdate();
		
		switch(state){
		case MonState.BREATH:
			// BREATH is entered from CheckAttack_Player, and this case turns it into the attack on
			// the next Update.
			if(!isSetAttack){
				SetAttack();
			}
			break;
			
		case MonState.WALK:
			pos = trans.localPosition;
			// Moves left at speed times frame time and game time scale. Outside the infinity
			// stage, x stops at -350.
			pos.x -= Time.deltaTime * speed * GameManager.Instance.gameTimeScale;
			if(DataBase.Instance.selectstage != "infinity" && pos.x < -350f) pos.x = -350f;
			trans.localPosition = pos;
			break;
		}
	}
	
	protected override void CheckAttack(){
		if(!isSetAttack){
			SetAttack();
		}
	}
	
	/// <summary>
	/// Meeting the player goes through BREATH, whose Update case then calls SetAttack.
	/// </summary>
	protected override void CheckAttack_Player(){
		ChangeState(MonState.BREATH, false);
	}
}
