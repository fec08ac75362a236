/*
 * Runs a boss monster as a frame-driven state machine. AnimationLoop advances the frame counter
 * num every loopTime and, once it passes maxnum, switches to nextState, firing bullets on fixed
 * frames of each attack animation. Update picks what comes next while breathing or walking: an
 * attack from a random skill set, a random walk, or a forced HOLD once the weak gauge is full. The
 * boss can also hide as a stone in one of four stone feet and reappear at a random one. OnceInit
 * must run first, and SetPosition must build the stone feet before the IDLE1 fade branch touches
 * stoneObj.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Boss_Mummy : BaseMonster 
{
	int targetRow;
	int targetCol;
	/// <summary>
	/// Weak gauge value; every qualifying hit adds 20, so with weakMax at 100 the fifth such hit
	/// makes Update switch to HOLD.
	/// </summary>
	float weakHP;
	float weakMax;
	
	bool jumpMove;
	bool jumpAni;
	Vector3 tempPos;
	Bullet_Bomb bulletBomb;
	TweenPosition tweenPos;

	/// <summary>
	/// Destination for tweenPos when walking, clamped in SetTweenPos before use.
	/// </summary>
	Vector3 dirPos;
	Vector3 walkPos;
	Vector3 rushPos;
	
	/// <summary>
	/// Walk kinds stored in walktype. MAXWALK is the exclusive upper bound for Random.Range, so a
	/// random walk is always 0 to 3.
	/// </summary>
	const int BACKWARD = 0;
	const int FORWARD = 1;
	const int TRACKMOVE_UP = 2;
	const int TRACKMOVE_DOWN = 3;
	const int MAXWALK = 4;
	
	/// <summary>
	/// Last frame index for each animation. num runs from 0 up to this value, so an animation with
	/// 15 here shows 16 frames.
	/// </summary>
	int holdnum;
	int attack1num = 20;
	int attack2num = 15;
	int attack3num = 15;
	int stoneupnum;
	int stonedownnum;
	int defencenum;
	int deadnum;
	
	/// <summary>
	/// One stone foot per track, indexed the same way as solidierTrackY and gateCol.
	/// </summary>
	GameObject[] hurdleObj = new GameObject[4];
	tk2dSprite[] stoneObj = new tk2dSprite[4];
	/// <summary>
	/// Alpha carrier for the IDLE1 fade. Its alpha is lowered on the body sprite and raised on the
	/// stone sprite.
	/// </summary>
	Color alphaColor = Color.white;
	GameObject prefab_stonefoot;

	/// <summary>
	/// Attack ids kept in nextAttack and skillSetList. Update maps them to states: UPSHOT to
	/// ATTACK, PINSHOT to SKILL0, CRUSHSHOT and STONECOLUMN to SKILL1, POISONMAGICIAN and HEYHEY to
	/// SKILL2, DONTHIT to SKILL3, and STONE to IDLE1.
	/// </summary>
	const int UPSHOT = 0;
	const int PINSHOT = 1;
	const int CRUSHSHOT = 2;
	const int POISONMAGICIAN = 3;
	const int DONTHIT = 4;
	const int HEYHEY = 5;
	const int STONECOLUMN = 6;
	const int STONE = 7;

	/// <summary>
	/// Cooldown flags for the two skills Hit can queue. Hit clears a flag when it queues the skill,
	/// and an Invoke sets it back after 1 or 5 seconds.
	/// </summary>
	bool skillcool_stone = true;
	bool skillcool_heyhey = true;

	/// <summary>
	/// Set on an attack's fire frame when helloPlayer is true. At the end of that animation cycle
	/// it makes AnimationLoop call InitAttack(true), so the boss walks away after hitting the
	/// player.
	/// </summary>
	bool initattack;

	/// <summary>
	/// Index (0 to 3) of the stone foot the boss hides in or appears from.
	/// </summary>
	int emptyFoot;
	int recallTrack;

	Vector3 searchAttackPos;
	/// <summary>
	/// -1 means no walk is chosen. AnimationLoop only calls SelectWalkType on entering WALK while
	/// this is still -1.
	/// </summary>
	public int walktype = -1;
	/// <summary>
	/// Previous walk kind; SelectWalkType rejects a repeat of it.
	/// </summary>
	int beforeWalk = -1;

	/// <summary>
	/// IDLE1 phase: 0 fades the body out, 1 fades the stone in and relocates the boss, 2 means the
	/// relocation is done and the IDLE2 switch is pending.
	/// </summary>
	int stonestate;
	int rand2;

	/// <summary>
	/// Attack combos. nowSkillSet indexes the running combo, or is -1 when none runs, and
	/// skillingCount is the position inside it.
	/// </summary>
	List<int[]> skillSetList = new List<int[]>();
	public int nowSkillSet = -1;

	/// <summary>
	/// True while the poison channel loops frames 11 to 13 of SKILL2. poisonMagicianCount counts
	/// its damage ticks.
	/// </summary>
	bool isPoisonMagician;
	int poisonMagicianCount;

	Bullet_Bomb bunefireBomb;
	Bullet_Meteo bulletMeteo;
	Bullet_Straight bulletStraight;
	Bullet_Circle bulletCircle;

	/// <summary>
	/// Allows CheckAttack to start an attack. It is set when a walk tween arrives and on a FORWARD
	/// walk, and cleared on other walk starts.
	/// </summary>
	bool findOK;
	int skillingCount;
	/// <summary>
	/// HP before base.Hit, so Hit can report the exact HP lost.
	/// </summary>
	float nowHP;

	public override void OnceInit()
	{
		base.OnceInit();
		
		callCheckEnemy = true;
		searchXvalue = 240f;

		airType = "short";
		tribeType = UnitTribe.MUMMY;
		attackLength = "short";

		skillcool_stone = true;
		skillcool_heyhey = true;

		monNameStr = "bossmummy";
		
		// Puts the boss collection's materials on the vertex-color blend shader, which the alpha
		// fades of thisSprite in IDLE1 depend on.
		for(int a = 0 ; a < DataBase.Instance.gameCollect["monster_" + monNameStr].materials.Length ; a ++)
		{
			DataBase.Instance.gameCollect["monster_" + monNameStr].materials[a].shader = Shader.Find("tk2d/BlendVertexColor");
		}

		thisSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		bashSprite.Collection = DataBase.Instance.gameCollect["monster_" + monNameStr];
		
		knockNextState = BaseUnit.MonState.BREATH;

		// Nine combos picked at random by SelectAttack. STONE and HEYHEY appear in none of them;
		// they are only queued by Hit.
		skillSetList.Add(new int[1]{UPSHOT});
		skillSetList.Add(new int[1]{PINSHOT});
		skillSetList.Add(new int[1]{CRUSHSHOT});
		skillSetList.Add(new int[1]{POISONMAGICIAN});
		skillSetList.Add(new int[2]{UPSHOT, PINSHOT});
		skillSetList.Add(new int[3]{PINSHOT, UPSHOT, POISONMAGICIAN});
		skillSetList.Add(new int[2]{POISONMAGICIAN, CRUSHSHOT});
		skillSetList.Add(new int[3]{PINSHOT, PINSHOT, STONECOLUMN});
		skillSetList.Add(new int[3]{CRUSHSHOT, PINSHOT, PINSHOT});

		attackCheckFrame = 9;

		walknum = 19;
		breathnum = 15;
		attacknum = 16;
		attack1num = 20;
		attack2num = 15;
		attack3num = 15;
		stoneupnum = 15;
		stonedownnum = 15;
		defencenum = 11;
		deadnum = 15;

		spriteWidth = 252;
		spriteHeight = 259;
		deadHeight = 196;

		GameManager.Instance.bossMonster = this;

		tweenPos = GetComponent<TweenPosition>();

		width = 439;
		height = 398;

		prefab_stonefoot = Resources.Load ("Hurdle/mummystone") as GameObject;
		
		deadPos = new Vector3(7f, 134f, 0f);

		// The boss uses the shared enemy HP gauge that Init turns on, so its own bar stays hidden.
		hpback.gameObject.SetActive(false);
		hpguage.gameObject.SetActive(false);

		// Stays inactive until spawned; Init and SetPosition prepare it later.
		gameObject.SetActive(false);
	}
	
	public override void Init()
	{
		base.Init();
		
		// Immune to every listed status except stun, which ChangeStun still filters through
		// bashping.
		egnore_airborn = true;		
		egnore_bloodloss = true;
		egnore_burn = true;
		egnore_freeze = true;
		egnore_icicle = true;
		egnore_knockback = true;
		egnore_poison = true;
		egnore_shork = true;
		egnore_stun = false;
		egnore_waterball = true;
		
		IamBoss = true;

		GameManager.Instance.isboss = gameObject;

		alphaColor = new Color(1f, 1f, 1f, 0f);

		jumpMove = false;
		jumpAni = false;

		isHitDead = false;

		// Weak gauge starts empty each spawn and is pushed to the shared gauge below.
		weakHP = 0f;
		weakMax = 100f;

		initattack = false;
		initloopTime = 0.05f;
		initSkillHit = false;
		
		nextAttack = -1;
		nextAttackComplete = false;

		GameManager.Instance.enemyhpGuage.gameObject.SetActive(true);
		GameManager.Instance.enemyhpGuage.Init((int)maxhp, 5, this, null);
		GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);

		beforespeed = speed;
		
		loopTime = 0.05f;

		stateStr = "stonedown";
		num = 0;
		maxnum = stonedownnum;

		GameManager.Instance.dontTouch = false;

		emptyFoot = Random.Range(0, 4);

		thisSprite.color = new Color(1f, 1f, 1f, 0f);
		thisSprite.enabled = false;
		
		// The boss starts hidden. IDLE1 with stonestate 1 and alpha 0 makes AnimationLoop fade the
		// stone in at emptyFoot, then move the body to a random foot and emerge through IDLE2.
		// These assignments replace the stonedown setup just above.
		stonestate = 1;
		state = BaseUnit.MonState.IDLE1;
		stateStr = "stoneup";
		bodyCollider.enabled = false;
		num = stonedownnum;
		maxnum = stonedownnum;

		// Starts a 10-second repeating call. GateProtected reschedules itself each time, so it
		// keeps firing for as long as the object runs invokes.
		Invoke("GateProtected", 10f);
	}

	/// <summary>
	/// Called every 10 seconds through Invoke; each call queues the next one.
	/// </summary>
	void GateProtected()
	{
		GameManager.Instance.GateProtected();

		Invoke("GateProtected", 10f);
	}

	/// <summary>
	/// Grogy effect for HOLD. Each 0.02 s step spins it 200 degrees and changes its scale by 0.01,
	/// bouncing between about 0.9 and 1.1. It loops forever until FinishHold stops it by name,
	/// which works because ChangeHold starts it by name.
	/// </summary>
	IEnumerator GrogyAni()
	{
		waterballeffect.gameObject.SetActive(true);
		waterballeffect.SetSprite("grogy");
		
		waterballeffect.transform.localPosition = new Vector3(2f, 81f, 0f);
		
		float grogyspeed = -0.01f;

		Vector3 grogyAnble;
		Vector3 grogyScale;
		
		while (true)
		{
			grogyAnble = waterballeffect.transform.localEulerAngles;
			
			grogyAnble.z += 200f;
			
			waterballeffect.transform.localEulerAngles = grogyAnble;
			
			grogyScale = waterballeffect.transform.localScale;
			
			grogyScale.x += grogyspeed;
			grogyScale.y += grogyspeed;
			
			if (grogyScale.x < 0.9f && grogyspeed < 0f)
			{
				grogyspeed *= -1f;
			}
			
			if (grogyScale.x > 1.1f && grogyspeed > 0f)
			{
				grogyspeed *= -1f;
			}
			
			waterballeffect.transform.localScale = grogyScale;
			
			yield return new WaitForSeconds(0.02f);
		}
	}

	public override void SetPosition(int _row, int _col)
	{
		row = _row;
		targetRow = _row;
		targetCol = _col;
		
		// Three rows per track; for example, row 7 gives track 2.
		track = _row / 3;

		// Builds all four stone feet. Each call to SetPosition instantiates a fresh set.
		for (int a = 0; a < 4; a++)
		{
			hurdleObj[a] = Instantiate(prefab_stonefoot) as GameObject;

			hurdleObj[a].transform.parent = trans.parent.parent;
			
			// X comes from the gate column: with gateCol 5 it is 640 - 55*8 = 200. Y is the
			// track's y.
			hurdleObj[a].transform.localPosition = new Vector3((640 - (55 * (GameManager.Instance.gateCol[a] + 3))), GameManager.Instance.solidierTrackY[a], 0);
			
			stoneObj[a] = hurdleObj[a].transform.Find("stone").GetComponent<tk2dSprite>();

			// The stone sorts one below the depth of its track.
			stoneObj[a].SortingOrder = (360 - GameManager.Instance.solidierTrackY[a]) - 1;

			hurdleObj[a].transform.Find("foot").GetComponent<tk2dSprite>().SortingOrder = (a + 1);

			// Smaller y means a larger scale. For y = 0, tempf = 118/362*0.3 ≈ 0.098, so the foot
			// is scaled to about 0.898.
			tempf = (360f - hurdleObj[a].transform.localPosition.y - 242) / 362f * .3f;
			pos.x = .8f + tempf;
			pos.y = .8f + tempf;
			hurdleObj[a].transform.localScale = pos;
		}
		
		emptyFoot = Random.Range(0, 4);

		// Places the boss on a random foot. A zero-duration tween with from equal to to snaps it
		// there without moving.
		pos = hurdleObj[emptyFoot].transform.localPosition;
		
		state = BaseUnit.MonState.IDLE1;
		stateStr = "stoneup";
		bodyCollider.enabled = false;
		num = stonedownnum;
		maxnum = stonedownnum;

		SetSpriteDepth(false);
		
		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = pos;
		tweenPos.duration = 0;
		tweenPos.PlayForward();
		SetTrackScale(pos);
	}
	
	protected override IEnumerator AnimationLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(loopTime);
			
			// One tick per loopTime (0.05 s, or 0.1 s once dead). The state checks below act on
			// this new frame number before the sprite is set.
			num++;
			
			// The dead animation holds its last frame instead of wrapping.
			if (state == BaseUnit.MonState.DEAD)
			{
				if (num > maxnum)
				{
					num = maxnum;
				}
			}
			
			// Control states freeze on a fixed frame until something else changes state. WAKE
			// stays frozen only while moveRootTrans is still offset.
			if (state == BaseUnit.MonState.AIRBORNE)
			{
				if (num >= 5 && airboneState == 0)
				{
					num = 5;
				}
				
				if (num >= hitnum && airboneState == 1)
				{
					num = hitnum;
				}
			}

			if (state == BaseUnit.MonState.KNOCKBACK)
			{
				if (num > 5)
				{
					num = 5;
				}
			}

			if (state == BaseUnit.MonState.STUN)
			{
				if (num > 5)
				{
					num = 5;
				}
			}

			if (state == BaseUnit.MonState.ICICLE)
			{
				if (num > 5)
				{
					num = 5;
				}
			}

			if (state == BaseUnit.MonState.WATERBALL)
			{
				if (num > 5)
				{
					num = 5;
				}
			}
			
			if (state == BaseUnit.MonState.WAKE)
			{
				if (num > 5 && moveRootTrans.localPosition != Vector3.zero)
				{
					num = 5;
				}
			}

			// Fire frame of attack0. The default case also catches nextAttack -1, which is how
			// Update's helloPlayer path ends here, so every attack0 fires this invisible airborne
			// bomb 153 units ahead.
			if (state == BaseUnit.MonState.ATTACK && num == 9)
			{
				if (helloPlayer)
				{
					initattack = true;
				}
				
				switch (nextAttack)
				{
				case UPSHOT:
				default:
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");

					if (bulletNum != -1)
					{
						SetTrack();
						
						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
						
						bulletBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.left * 153, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0, true, false);
						
						bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0), "Airborne", 0, 0);
						
						bulletBomb.SetOpenCollider();
						
						bulletBomb.SetTargetTrack(track);

						bulletBomb.SetCollider(new Vector3(0, 0, 0), new Vector3(180, 90, 1));
					}
					
					nextAttack = -1;
					nextAttackComplete = false;
					break;
				}
			}
			
			// Fire frame of attack1. nextAttack is cleared afterwards even if no pin shot was set
			// up.
			if (state == BaseUnit.MonState.SKILL0 && num == 11)
			{
				if (helloPlayer)
				{
					initattack = true;
				}
				
				switch (nextAttack)
				{
				case PINSHOT:
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
					
					if (bulletNum != -1)
					{
						SetTrack();
						
						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
						
						bulletBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.left * 153, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0, true, false);
						
						bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(1), string.Empty, 0, 0);
						
						bulletBomb.SetOpenCollider();
						
						bulletBomb.SetTargetTrack(track);

						bulletBomb.SetCollider(new Vector3(0, 0, 0), new Vector3(180, 90, 1));
					}
					break;
				}

				nextAttack = -1;
				nextAttackComplete = false;
			}
			
			// Fire frame of attack2, shared by CRUSHSHOT and STONECOLUMN.
			if (state == BaseUnit.MonState.SKILL1 && num == 9)
			{				
				if (helloPlayer)
				{
					initattack = true;
				}
				
				switch (nextAttack)
				{
				case CRUSHSHOT:
					SetTrack();

					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
						
					if (bulletNum != -1)
					{
						bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
						
						// A rolling boulder starts 173 left and 71 up from the boss. It moves left
						// at speed 700 with a shadow below it, bounces, and ignores the gate.
						bulletCircle.Init(elemental, attackType, this, trans.localPosition + new Vector3(-173, 71, 0), Vector3.left, GameManager.Instance.GetAtlas("common_effect"), "earthmid_skill_", 5, 0.05f, false, false);
						
						bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "shadow", -1, 0, -1, false);
						
						bulletCircle.ViewUner();
						
						bulletCircle.SetUnderPos(Vector3.up * -88f);
						
						bulletCircle.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(1.5f), "Airborne", 0f, 0f);
						
						bulletCircle.SetPass(4);
						
						bulletCircle.SetColliderLife(true);
						bulletCircle.SetScale(0.8f);
						bulletCircle.SetScale("under", 1f);
						
						bulletCircle.Bounce(0.2f, 200f, 0.6f);
						
						bulletCircle.SetSpeed(700);
						
						bulletCircle.SetDepth(360 - (GameManager.Instance.solidierTrackY[track] + 67));
						
						bulletCircle.SetEgnoreGate();
						bulletCircle.SetTargetTrack(track);

						bulletCircle.SetCollider(new Vector3(0, -75, 0), new Vector3(180, 500, 1));
					}
					
					nextAttack = -1;
					nextAttackComplete = false;
					break;
				case STONECOLUMN:
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
					
					if (bulletNum != -1)
					{
						// The stone column lands 185 units ahead of the boss on its current track,
						// and spawns and targets the same point.
						searchAttackPos = new Vector3(trans.localPosition.x - 110 - 75, GameManager.Instance.solidierTrackY[track], 0);

						bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
						
						bulletBomb.Init(elemental, attackType, this, searchAttackPos, searchAttackPos, GameManager.Instance.GetAtlas("common_effect"), "earth_big_", 12, 0.03f, true, false);
						
						bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0.5f), "Airborne", 0, 0);
						
						bulletBomb.SetTurn(string.Empty, 180);
						
						bulletBomb.SetSpritePos(Vector3.up * -155f);
						
						bulletBomb.SetColNumber(5);
						
						bulletBomb.SetTargetTrack(track);

						
						bulletBomb.SetCollider(Vector3.zero, new Vector3(180, 90, 1));
					}
					break;
				}

				nextAttack = -1;
				nextAttackComplete = false;
			}
			
			if (state == BaseUnit.MonState.SKILL2)
			{
				switch (nextAttack)
				{
				case POISONMAGICIAN:
					// On the first pass through frame 13 the channel starts. The next check then
					// sends num back to 11, so frames 11 to 13 loop until StopPoisonMagician
					// clears isPoisonMagician. After that, frame 13 passes and the animation ends
					// at 16.
					if (num == 13)
					{
						if (!isPoisonMagician)
						{
							PoisonMagicianAni();
						}

						if(isPoisonMagician)
						{
							if(num == 13)
								num = 11;
						}

					}
					break;
				case HEYHEY:
					if (num == 12)
					{
						// Iterates a snapshot copy of the alive list, so changes to that list
						// during AddBuff don't affect this loop.
						BaseUnit[] AliveMonster = new BaseUnit[MonsterManager.Instance.AliveMonsterScriptList.Count];
						MonsterManager.Instance.AliveMonsterScriptList.CopyTo(AliveMonster);

						int monCount = AliveMonster.Length;
						
						for(int i = 0 ; i < monCount ; i ++)
						{
							AliveMonster[i].AddBuff(UnitBuffType.BOSS_MUMMY_BUFF, 0, 5, true);
						}
						
						nextAttack = -1;
						nextAttackComplete = false;

					}
					break;
				}
			}
			
			if (state == BaseUnit.MonState.IDLE1)
			{
				// The stone sequence runs with num pinned at maxnum, so the generic end-of-cycle
				// switch below cannot fire until stonestate reaches 2.
				if (num >= maxnum && stonestate != 2)
				{
					num = maxnum;
					
					if (stonestate == 0)
					{
						// Body fade: from 1, at 0.1 per tick, it takes about ten ticks to reach
						// zero. The stone then appears at the same foot with alpha 0.
						alphaColor.a = alphaColor.a - .1f;
						thisSprite.color = alphaColor;
						
						if (alphaColor.a <= 0f)
						{
							stonestate = 1;
							
							thisSprite.enabled = false;
							
							shadowSprite.gameObject.SetActive(false);
							
							stoneObj[emptyFoot].gameObject.SetActive(true);
							
							stoneObj[emptyFoot].color = alphaColor;

							// Pauses the whole loop for half a second between the fade-out and the
							// fade-in.
							yield return new WaitForSeconds(0.5f);
							
						}
					}
					
					if (stonestate == 1)
					{
						// Stone fade-in: at 0.05 per 0.05 s tick, about twenty ticks (roughly one
						// second).
						alphaColor.a = alphaColor.a + 0.05f;
						
						stoneObj[emptyFoot].color = alphaColor;
						
						if (alphaColor.a >= 1f)
						{
							yield return new WaitForSeconds(0.5f);
							
							// The boss re-emerges at a random foot, possibly the same one. That
							// foot's stone is hidden, while the stone left at the previous foot
							// stays visible.
							emptyFoot = Random.Range(0, 4);
							
							trans.localPosition = hurdleObj[emptyFoot].transform.localPosition;
							
							pos = trans.localPosition;
							
							tweenPos.ResetToBeginning();
							tweenPos.from = pos;
							tweenPos.to = pos;
							tweenPos.duration = 0;
							tweenPos.PlayForward();
							
							SetSpriteDepth (false);
							
							shadowSprite.gameObject.SetActive(true);
							
							SetTrackScale(pos);
							
							stoneObj[emptyFoot].gameObject.SetActive(false);
							
							thisSprite.enabled = true;
							thisSprite.color = Color.white;
							colorchange = false;
							
							stonestate = 2;
							// The next tick passes maxnum with stonestate 2, so the check below
							// switches to IDLE2 (stonedown).
							nextState = BaseUnit.MonState.IDLE2;
						}
					}
				}
			}
			
			// End of an animation cycle. A pending initattack replaces nextState with WALK through
			// InitAttack before the switch.
			if (num > maxnum)
			{
				num = 0;
				
				SetAttackPossibleInit();
				
				if (initattack)
				{
					InitAttack(true, -1);
				}
				
				if (nextState == BaseUnit.MonState.WALK && walktype == -1)
				{
					SelectWalkType();
				}
				
				ChangeState(nextState);
			}
			
			// Frames are named state plus index, for example "walk_7".
			thisSprite.SetSprite(stateStr + "_" + num);
			
			if (bashSpriteLife)
			{
				bashSprite.SetSprite(stateStr + "_" + num);
			}
		}
	}
	
	//마녀도 throw2로 헷갈리니까 따로 함수를 뺴자.
	void PoisonMagicianAni()
	{
		isPoisonMagician = true;
		
		// The damage ticks start half a second in. PoisonMagician_Damage then reschedules itself.
		Invoke("PoisonMagician_Damage", .5f);
		bunefireBomb = null;
		
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
		
		if (bulletNum != -1)
		{
			SetTrack();

			bunefireBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
			bunefireBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.left * 153, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "burnbullet_earth_", 18, .02f, true, false);
			// The visible breath carries zero power and a closed collider. The actual poison
			// damage comes from the separate ticks in PoisonMagician_Damage.
			bunefireBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, 0, string.Empty, 0, 0);
			bunefireBomb.SetCloseCollider();
			
			// Keeps the breath animation looping until StopPoisonMagician calls SetCloseLooping.
			bunefireBomb.SetLooping(3, 10);
			
			bunefireBomb.SetSpritePos(new Vector3(-496, 120, 0));
			
			bunefireBomb.SetTurn(string.Empty, 180);
		
			bunefireBomb.SetTargetTrack(track);

			bunefireBomb.SetEgnoreGate();
			
			bunefireBomb.SetCollider(Vector3.zero, Vector3.zero);
		}
	}
	
	void PoisonMagician_Damage()
	{
		// Counts 0 to 5 each fire a bomb and reschedule, so six ticks land about 0.5 s apart. The
		// seventh call, at count 6, ends the channel. ChangeSkill2 resets the count.
		if (poisonMagicianCount < 6)
		{
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
			
			if (bulletNum != -1)
			{
				SetTrack();
				
				bulletBomb = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
				bulletBomb.Init(elemental, attackType, this, trans.localPosition + Vector3.left * 153, Vector3.zero, GameManager.Instance.GetAtlas("gameobject"), "alpha", 0, 0, true, false);
				// Each tick deals half of base power and applies Poison. The collider is shifted
				// 240 units ahead and is 400 wide, covering the area in front.
				bulletBomb.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, GetFinalPower(0f) * 0.5f, "Poison", 0.2f, 10);
				bulletBomb.SetOpenCollider();
				bulletBomb.SetTargetTrack(track);

				bulletBomb.SetEgnoreGate();

				bulletBomb.SetCollider(new Vector3(-240, 0, 0), new Vector3(400, 150, 1));
			}
			
			Invoke("PoisonMagician_Damage", .5f);
		}
		else
		{
			StopPoisonMagician();
		}
		
		poisonMagicianCount++;
	}

	/// <summary>
	/// Resets the combo. With hitchar it walks to a random spot; otherwise it picks a random walk
	/// that avoids egnorewalk.
	/// </summary>
	void InitAttack(bool hitchar, int egnorewalk)
	{
		rand = Random.Range(2, 6);
		rand2 = Random.Range(0, 4);
		initattack = false;
		SetClearAttack();

		if (hitchar)
		{
			// rand 2 to 5 gives x from 530 down to 365; for example, rand 4 gives 640 - 220 = 420.
			// rand2 picks one of the four track y values. Setting walktype here stops
			// AnimationLoop from calling SelectWalkType, so ChangeWalk tweens straight to this
			// point.
			dirPos = new Vector3(640 - (rand * 55), GameManager.Instance.solidierTrackY[rand2], 0);
			walktype = TRACKMOVE_UP;
			findOK = false;
			nextState = BaseUnit.MonState.WALK;
		}
		else
		{
			SelectWalkType(egnorewalk);
		}

		ClearEnemy();
		helloPlayer = false;
	}

	//PoisonMagician
	void StopPoisonMagician()
	{
		if (bunefireBomb != null)
		{
			bunefireBomb.SetCloseLooping();
		}
		
		isPoisonMagician = false;
		
		nextAttack = -1;
		nextAttackComplete = false;

		nextState = BaseUnit.MonState.BREATH;
	}

	/// <summary>
	/// STONE skill entry. The collider goes off and stonestate 0 makes AnimationLoop fade the body
	/// out, then hide and relocate it.
	/// </summary>
	public override bool ChangeIdle1()
	{
		ChangeStateInit();
		SetStop(true);
		
		stateStr = "stoneup";
		bodyCollider.enabled = false;

		maxnum = stoneupnum;
		
		isSkillHit = false;
		
		alphaColor = Color.white;
		
		initColor = Color.white;
		
		thisSprite.color = Color.white;
		colorchange = false;
		
		colorchange = false;
		
		stonestate = 0;
		
		nextState = BaseUnit.MonState.IDLE2;
		
		return true;
	}
	
	/// <summary>
	/// Emergence animation; afterwards HIDE walks the boss forward.
	/// </summary>
	public override bool ChangeIdle2()
	{
		ChangeStateInit();

		stateStr = "stonedown";

		maxnum = stonedownnum;

		nextState = BaseUnit.MonState.HIDE;
		
		isSkillHit = false;
		
		return true;
	}

	/// <summary>
	/// Same as a walk, but SetTweenPos(true) uses triple speed.
	/// </summary>
	public override bool ChangeRun()
	{
		ChangeStateInit();
		stateStr = "walk";
		maxnum = walknum;

		nextState = BaseUnit.MonState.RUN;
		
		findOK = false;
		
		SetTweenPos(true);
		
		nextAttack = -1;
		nextAttackComplete = false;
		
		return true;
	}
	
	/// <summary>
	/// ChangeWalk only starts the tween to dirPos, which the caller has already set. Arrival
	/// triggers PlayNextPattern.
	/// </summary>
	public override bool ChangeWalk()
	{
		ChangeStateInit();

		stateStr = "walk";
		maxnum = walknum;

		nextState = BaseUnit.MonState.WALK;
		SetTweenPos(false);

		initColor = Color.white;
		
		thisSprite.color = Color.white;
		colorchange = false;
		
		nextAttack = -1;
		nextAttackComplete = false;
		
		SetTrack();

		SetSpriteDepth(false);

		return true;
	}

	/// <summary>
	/// Clamps the destination to between x -350 and 60 short of this track's gate. It faces right
	/// (y rotation -180) when the target lies to the right. Duration is distance over speed, or
	/// over speed*3 when running, with a minimum of 0.5 s. Example: 300 units at speed 100 takes 3
	/// s walking and 1 s running.
	/// </summary>
	void SetTweenPos(bool _isRun)
	{
		if (dirPos.x < -350)
		{
			dirPos.x = -350;
		}
		else if (dirPos.x > (GameManager.Instance.gateXpos[track] - 60))
		{
			dirPos.x = GameManager.Instance.gateXpos[track] - 60;
		}

		moveRot.ResetToBeginning();
		moveRot.from = Vector3.zero;
		if (trans.localPosition.x < dirPos.x)
		{
			moveRot.to = new Vector3(0, -180f, 0);
		}
		else
		{
			moveRot.to = Vector3.zero;
		}
		moveRot.duration = 0;
		moveRot.PlayForward();

		tempf = Vector3.Distance(trans.localPosition, dirPos);
		
		if (_isRun)
		{
			tempf = tempf / (speed * 3);
		}
		else
		{
			tempf = tempf / speed;
		}
		
		if (tempf < 0.5f)
		{
			tempf = 0.5f;
		}

		pos = trans.localPosition;

		tweenPos.ResetToBeginning();
		tweenPos.from = pos;
		tweenPos.to = dirPos;
		tweenPos.duration = tempf;
		// On arrival the tween calls PlayNextPattern, which returns the boss to BREATH.
		tweenPos.eventReceiver = gameObject;
		tweenPos.callWhenFinished = "PlayNextPattern";
		tweenPos.PlayForward();
		
		// Already at the target, for example after clamping: the pattern advances at once instead
		// of waiting.
		if (pos == dirPos)
		{
			walktype = -1;
			
			PlayNextPattern();
		}
	}
	
	/// <summary>
	/// Hits interrupt the boss only while bashping is set. A successful interrupt cancels the
	/// attack and walk and adds 20 to the weak gauge. Any other hit returns false, and the current
	/// action continues.
	/// </summary>
	public override bool ChangeHit()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		else
		{
			if (bashping)
			{
				base.ChangeHit();
				
				ChangeStateInit();

				stateStr = "hit";
				maxnum = hitnum;
				SetStop(true);
				
				StopSkillPing();
				SetClearAttack();
				SetClearWalk();

				nextState = BaseUnit.MonState.WAKE;
				
				weakHP += 20;
				
				GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
				
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// The dead animation plays at half speed and holds its last frame in AnimationLoop.
	/// </summary>
	public override bool ChangeDead()
	{
		ChangeStateInit();

		stateStr = "dead";

		maxnum = deadnum;
		
		loopTime = 0.1f;
		
		SetStop(false);
		bodyCollider.enabled = false;
		
		return true;
	}
	
	public override bool ChangeAttack()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		else
		{
			ChangeStateInit();

			stateStr = "attack0";

			maxnum = attacknum;
			SetStop(true);

			nextState = BaseUnit.MonState.BREATH;
			
			return true;
		}
	}

	public override bool ChangeSkill0()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		else
		{
			ChangeStateInit();

			stateStr = "attack1";

			maxnum = attack1num;
			SetStop(true);

			nextState = BaseUnit.MonState.BREATH;

			return true;
		}
	}

	public override bool ChangeSkill1()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		else
		{
			ChangeStateInit();

			stateStr = "attack2";

			maxnum = attack2num;
			SetStop(true);

			nextState = BaseUnit.MonState.BREATH;
			
			return true;
		}
	}
	
	public override bool ChangeSkill2()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		else
		{
			ChangeStateInit();

			stateStr = "attack3";

			maxnum = attack3num;
			SetStop(true);

			// Poison loops back into SKILL2 so the channel can continue. Every other SKILL2 use,
			// such as HEYHEY, goes back to BREATH.
			if (nextAttack == POISONMAGICIAN)
			{
				poisonMagicianCount = 0;
				nextState = BaseUnit.MonState.SKILL2;
			}

			else
			{
				nextState = BaseUnit.MonState.BREATH;
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Defence repeats itself as nextState until FinishDefence, 5 seconds later, switches nextState
	/// to BREATH. The cycle in progress finishes first.
	/// </summary>
	public override bool ChangeSkill3()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		else
		{
			ChangeStateInit();

			stateStr = "defence";

			maxnum = defencenum;

			Invoke("FinishDefence", 5);
			SetStop(true);

			nextState = BaseUnit.MonState.SKILL3;

			return true;
		}
	}

	void FinishDefence()
	{
		nextAttack = -1;
		nextAttackComplete = false;

		nextState = BaseUnit.MonState.BREATH;
	}

	/// <summary>
	/// Halts any position tween and drops its finish callback and queued PlayNextPattern calls, so
	/// an interrupted walk cannot later force BREATH. It resets the facing only when asked.
	/// </summary>
	void SetStop(bool isRotationInit, string _funcName = "")
	{
		if (isRotationInit)
		{
			moveRot.ResetToBeginning();
			moveRot.from = Vector3.zero;
			moveRot.to = Vector3.zero;
			moveRot.duration = 0;
			moveRot.PlayForward();
		}
		
		CancelInvoke("PlayNextPattern");
		tweenPos.callWhenFinished = string.Empty;
		tweenPos.enabled = false;
	}

	public override bool ChangeBreath()
	{
		ChangeStateInit();

		stateStr = "breath";

		maxnum = breathnum;
		SetStop(true);

		// BREATH is the decision state read by Update. The collider is on here, after IDLE1 turned
		// it off.
		bodyCollider.enabled = true;
		
		initColor = Color.white;
		
		thisSprite.color = Color.white;
		colorchange = false;
		
		nextState = BaseUnit.MonState.BREATH;
		
		return true;
	}

	/// <summary>
	/// After emerging, the boss walks 275 units left of where it stands, clamped by SetTweenPos.
	/// </summary>
	public override bool ChangeHide()
	{
		ChangeStateInit();

		stateStr = "walk";
		maxnum = walknum;

		colorchange = true;
		
		dirPos = trans.localPosition;
		dirPos += Vector3.left * 275f;
		
		isSkillHit = false;

		SetTweenPos(false);
		
		bodyCollider.enabled = true;

		nextState = BaseUnit.MonState.WALK;

		return true;
	}

	/// <summary>
	/// Stagger entered when the weak gauge fills. It clears the gauge and all plans, loops defence,
	/// spins the grogy effect, and FinishHold ends it after 5 seconds. Hit triples damage while it
	/// lasts.
	/// </summary>
	public override bool ChangeHold()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK || state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		else
		{
			ChangeStateInit();

			stateStr = "defence";
			maxnum = defencenum;

			nextState = BaseUnit.MonState.HOLD;
			SetStop(false);
			
			StopSkillPing();
			SetClearAttack();
			SetClearWalk();

			weakHP = 0;
			GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			
			Invoke("FinishHold", 5);
			StartCoroutine("GrogyAni");

			return true;
		}
	}
	
	void FinishHold()
	{
		// Stops the grogy effect even if the boss died during HOLD, but only a living boss gets a
		// new walk.
		StopCoroutine("GrogyAni");
		
		waterballeffect.gameObject.SetActive(false);

		if (state == BaseUnit.MonState.DEAD)
		{
			return;
		}

		SetClearAttack();
		SetClearWalk();

		// Excludes FORWARD, so after the stagger the boss backs off or changes track.
		SelectWalkType(1);
	}
	
	/// <summary>
	/// Knockback, airborne, icicle and waterball never change the boss's state.
	/// </summary>
	public override bool ChangeKnockBack()
	{
		return false;
	}
	
	public override bool ChangeAirborne()
	{
		return false;
	}
	
	public override bool ChangeStun()
	{
		if (state == MonState.JUMP || state == MonState.AIRBORNE || state == MonState.WAKE || state == MonState.KNOCKBACK
	    	||  state == MonState.WATERBALL || state == MonState.STUN || state == MonState.ICICLE)
		{
			return false;
		}
		else
		{
			if (bashping)
			{
				base.ChangeStun();
				ChangeStateInit();

				stateStr = "hit";
				maxnum = hitnum;
				SetStop(true);
				
				StopSkillPing();
				SetClearAttack();
				SetClearWalk();

				nextState = BaseUnit.MonState.WAKE;
				
				weakHP += 20;
				
				GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
				
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	public override bool ChangeIcicle()
	{
		return false;
	}
	
	public override bool ChangeWaterBall()
	{
		return false;
	}
	
	/// <summary>
	/// Refuses to re-enter WAKE, so repeated wake requests don't restart it.
	/// </summary>
	public override bool ChangeWake()
	{
		if (state == MonState.WAKE)
		{
			return false;
		}
		else
		{
			ChangeStateInit();
			base.ChangeWake();
			
			return true;
		}
	}

	/// <summary>
	/// Resets combo progress, so the next SelectAttack starts a fresh random set.
	/// </summary>
	void SetClearAttack()
	{
		nextAttack = -1;

		skillingCount = 0;
		nowSkillSet = -1;
		nextAttackComplete = false;
	}

	void SetClearWalk()
	{
		walktype = -1;

		ClearEnemy();
	}

	void Update()
	{
		BaseUpdate();
		
		switch (state)
		{
		// Decision point. A full weak gauge wins first. With no attack queued, the boss attacks if
		// the player is near, walks if there is no enemy and no combo, and otherwise continues or
		// starts a combo. A queued attack waits while bashping is set and then enters its
		// animation state.
		case BaseUnit.MonState.BREATH:
			if (weakHP >= weakMax)
			{
				ChangeState(BaseUnit.MonState.HOLD);
			}
			else if (nextAttack == -1)
			{
				if (helloPlayer)
				{
					ChangeState(BaseUnit.MonState.ATTACK);
				}
				else if (enemy == null && nowSkillSet == -1)
				{
					SelectWalkType ();
				}
				else
				{
					SelectAttack();
				}
			}
			else if (nextAttack == UPSHOT)
			{
				if (!bashping)
				{
					ChangeState(BaseUnit.MonState.ATTACK);
				}
			}
			else if (nextAttack == PINSHOT)
			{
				if (!bashping)
				{
					ChangeState(BaseUnit.MonState.SKILL0);
				}
			}
			else if (nextAttack == CRUSHSHOT)
			{
				if (!bashping)
				{
					ChangeState(BaseUnit.MonState.SKILL1);
				}
			}
			else if (nextAttack == POISONMAGICIAN)
			{
				if (!bashping)
				{
					ChangeState(BaseUnit.MonState.SKILL2);
				}
			}
			else if (nextAttack == DONTHIT)
			{
				if (!bashping)
				{
					ChangeState(BaseUnit.MonState.SKILL3);
				}
			}
			else if (nextAttack == HEYHEY)
			{
				if (!bashping)
				{
					ChangeState(BaseUnit.MonState.SKILL2);
				}
			}
			else if (nextAttack == STONECOLUMN)
			{
				if (!bashping)
				{
					ChangeState(BaseUnit.MonState.SKILL1);
				}
			}
			else if (nextAttack == STONE)
			{
				if (!bashping)
				{
					ChangeState(BaseUnit.MonState.IDLE1);
				}
			}
			break;
		case BaseUnit.MonState.RUN:
			SetTrack();
			SetSpriteDepth(true);
			break;
		case BaseUnit.MonState.WALK:
			// Track changes move y, so the track, and with it the walk limits and targets, is
			// recomputed every frame.
			if (walktype == TRACKMOVE_UP || walktype == TRACKMOVE_DOWN)
			{
				SetTrack();
			}
		
			if (weakHP >= weakMax)
			{
				ChangeState(BaseUnit.MonState.HOLD);
			}
			else if (nextAttack != -1)
			{
				ChangeState(BaseUnit.MonState.BREATH);
			}
			else if (helloPlayer)
			{
				ChangeState(BaseUnit.MonState.BREATH);
			}
			break;
		}
	}

	/// <summary>
	/// Tween-finished callback from SetTweenPos. It does nothing once dead or jumping. findOK lets
	/// CheckAttack start attacks again.
	/// </summary>
	void PlayNextPattern()
	{
		if (state == BaseUnit.MonState.DEAD || state == BaseUnit.MonState.JUMP)
		{
			return;
		}

		SetTrack();
		SetClearWalk();

		findOK = true;

		ChangeState(BaseUnit.MonState.BREATH);
	}

	/// <summary>
	/// Draws walk kinds until one is neither egnorewalk nor the previous walk. BACKWARD is also
	/// rejected when tempf, left over from earlier use, is at or past the gate. That rejection
	/// records BACKWARD as the previous walk, which unblocks the earlier one, so the draw cannot
	/// stall on all four values.
	/// </summary>
	void SelectWalkType(int egnorewalk = -1)
	{
		skillingCount  = 0;
		nowSkillSet = -1;
		
		while (true)
		{
			walktype = Random.Range(BACKWARD, MAXWALK);
			if (walktype != egnorewalk)
			{
				if (walktype != beforeWalk)
				{
					if (walktype == BACKWARD && tempf >= GameManager.Instance.gateXpos[track])
					{
						beforeWalk = BACKWARD;
					}
					else
					{
						break;
					}
				}
			}
		}
		
		beforeWalk = walktype;
		
		findOK = false;
		
		switch (walktype)
		{
		// Walks to the left limit at x -350 on the same row. findOK is on, so CheckAttack may
		// start an attack mid-walk.
		case FORWARD:
			viewBack = false;
			findOK = true;
			tempf = -350f;
			dirPos = new Vector3(tempf, trans.localPosition.y, 0);
			walkPos = dirPos;
			walktype = FORWARD;
			state = MonState.NONE;
			ChangeState(BaseUnit.MonState.WALK);
			break;
		case BACKWARD:
			viewBack = true;
			// Backs off 220 units, capped at the gate x. SetTweenPos then pulls it a further 60
			// short of the gate.
			tempf = trans.localPosition.x + 220f;
			if (tempf > GameManager.Instance.gateXpos[track])
			{
				tempf = GameManager.Instance.gateXpos[track];
			}
			dirPos = new Vector3(tempf, trans.localPosition.y, 0);
			walkPos = dirPos;
			walktype = BACKWARD;
			state = MonState.NONE;
			ChangeState(BaseUnit.MonState.WALK);
			break;
		case TRACKMOVE_UP:
			viewBack = false;
			
			// Goes one track up; from track 0 it goes down to track 1 instead.
			if (track == 0)
			{
				targetTrack = track + 1;
			}
			else if (track == 3)
			{
				targetTrack = track - 1;
			}
			else
			{
				targetTrack = track - 1;
			}
			
			tempf = GameManager.Instance.solidierTrackY[targetTrack];
			dirPos = new Vector3(trans.localPosition.x, tempf, 0);
			walktype = TRACKMOVE_UP;
			state = MonState.NONE;
			ChangeState(BaseUnit.MonState.WALK);
			break;
		case TRACKMOVE_DOWN:
			viewBack = false;
			
			// Goes one track down; from track 3 it goes up to track 2 instead.
			if (track == 0)
			{
				targetTrack = track + 1;
			}
			else if (track == 3)
			{
				targetTrack = track - 1;
			}
			else
			{
				targetTrack = track + 1;
			}
			
			tempf = GameManager.Instance.solidierTrackY[targetTrack];
			dirPos = new Vector3(trans.localPosition.x, tempf, 0);
			walktype = TRACKMOVE_DOWN;
			state = MonState.NONE;
			ChangeState(BaseUnit.MonState.WALK);
			break;
		}
	}

	/// <summary>
	/// Advances the running combo, or starts a random one. Example, set 7 {PINSHOT, PINSHOT,
	/// STONECOLUMN}: the first call picks it at index 0, and later calls return index 1, then 2.
	/// The fourth call finds index 3 past the end, resets the combo and walks anywhere but FORWARD.
	/// No set is chosen while nextAttackComplete is true with no combo, as when Hit queued STONE or
	/// HEYHEY.
	/// </summary>
	void SelectAttack()
	{
		if (nowSkillSet != -1)
		{
			skillingCount++;
			
			if (skillingCount > skillSetList[nowSkillSet].Length - 1)
			{
				skillingCount = 0;
				nowSkillSet = -1;
				nextAttack = -1;
				nextAttackComplete = false;
				InitAttack(false, 1);
				return;
			}
			
			nextAttack = skillSetList[nowSkillSet][skillingCount];
		}

		if((nowSkillSet == -1) && (! nextAttackComplete))
		{
			rand = Random.Range(0, skillSetList.Count);
			nowSkillSet = rand;
			skillingCount = 0;
			nextAttack = skillSetList[nowSkillSet][skillingCount];
			SetSkillPing(13, BaseUnit.MonState.BREATH);
			nextAttackComplete = true;
		}
		
		if (nextAttack != -1)
		{
			ChangeState(BaseUnit.MonState.BREATH);
		}
	}

	/// <summary>
	/// Only attacks once a walk has arrived or during a FORWARD walk. It freezes the tween before
	/// choosing.
	/// </summary>
	protected override void CheckAttack()
	{
		if (findOK)
		{
			tweenPos.enabled = false;
			
			SelectAttack();
		}
	}
	
	public override void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float _tempReduce, 
	                         bool _egnoredef, bool _egnoremdef, bool _isBansa = true)
	{
		nowHP = hp;
		
		if (state == MonState.HOLD)
		{
			// HOLD triples incoming damage: 100 becomes 300.
			_damage = _damage * 3;
		}
		
		if (bashping)
		{
			// While bashping, an element that counters the boss's own breaks the window: air beats
			// earth, earth beats water, fire beats air, water beats fire. Breaking it also adds 20
			// to the weak gauge.
			switch (elem)
			{
			case typeElemental.AIR:
				if (elemental == typeElemental.EARTH)
				{
					isSkillHit = true;
				}
				break;
			case typeElemental.EARTH:
				if (elemental == typeElemental.WATER)
				{
					isSkillHit = true;
				}
				break;
			case typeElemental.FIRE:
				if (elemental == typeElemental.AIR)
				{
					isSkillHit = true;
				}
				break;
			case typeElemental.WATER:
				if (elemental == typeElemental.FIRE)
				{
					isSkillHit = true;
				}
				break;
			}
			
			if (isSkillHit)
			{
				bashping = false;
				
				StopSkillPing();
				
				weakHP += 20;
				
				GameManager.Instance.enemyhpGuage.SetWeakGuage(weakHP, weakMax);
			}
		}
		else if (nowSkillSet == -1 && nextAttack == -1)
		{
			// With no combo or attack queued, each hit has a 10% chance to queue STONE and a
			// separate 10% chance to queue HEYHEY. If both succeed, HEYHEY replaces STONE but both
			// cooldowns start.
			rand = Random.Range(0, 100);
			if (rand < 10 && skillcool_stone)
			{
				nextAttack = STONE;
				nextAttackComplete = true;
				
				skillcool_stone = false;
				
				Invoke("SkillCool_Stone", 1);
			}
			
			rand = Random.Range(0, 100);
			if (rand < 10 && skillcool_heyhey)
			{
				nextAttack = HEYHEY;
				nextAttackComplete = true;
				
				skillcool_heyhey = false;
				
				Invoke("SkillCool_HeyHey", 5);
			}
		}
		
		base.Hit(elem, _damage, _who, _attackLength, _attackType, attacker, _tempReduce, _egnoredef, _egnoremdef, _isBansa);
		
		// Reports the HP actually lost through base.Hit, after any tripling and reductions.
		GameManager.Instance.EnemyHit(nowHP - hp);
	}
	
	void SkillCool_Stone()
	{
		skillcool_stone = true;
	}
	
	void SkillCool_HeyHey()
	{
		skillcool_heyhey = true;
	}
}
