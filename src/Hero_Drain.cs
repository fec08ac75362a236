/*
 * Runs the drain hero as a sprite-frame state machine on top of BaseHero. LoopAnimation advances
 * aniNum for the current state every loopSpeed seconds, fires the gameplay event on a fixed frame,
 * and shows "dra_<aniStr>_<aniNum>". The Change* overrides either refuse a transition or set
 * aniStr and loopSpeed for it. Update routes input: a tap sends a bat bullet (ATTACK). Holding for
 * 0.3 s starts the drain skill (COLLECT), which is cancelled if released before frame 7.
 * SkillClick starts the bat swarm (SHOOT), whose Bats coroutine launches a wide hitbox and twelve
 * bats. The AI side mirrors all of this, with tags and directions swapped.
 */
using UnityEngine;
using System.Collections;

public class Hero_Drain : BaseHero {
	
	private bool isSkillFinish;
	private int bulletNum;
	private Bullet_Straight bulletStraight;
	private Vector3 tempPos;
	private RaycastHit[] hit;
	
	private int[] batPos = new int[12];
	private float[] batScale = new float[12];
	
	bool attackok;

	public override void Init(bool _isAI = false)
	{
		base.Init(_isAI);

        // Sets the tk2d/BlendVertexColor shader on each material of the "char_drain" collection
        // before the sprite is switched to that collection.
        for(int i=0; i<DataBase.Instance.gameCollect["char_drain"].materials.Length; i++)
	    {
	  	  DataBase.Instance.gameCollect["char_drain"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
	    }
		
		sprite.Collection = DataBase.Instance.gameCollect["char_drain"];

		// The ATTACK state returns to IDLE once aniNum passes aniMaxNum. The DEAD state later
		// changes this value to 15 for its idle loop.
		aniMaxNum = 12;

		skillObj = trans.Find("skill").gameObject;

		// The five spawn points are picked by bulletdir in the ATTACK frame. On the AI side, each
		// one is shifted by root_aichar's local position.
		bulletPointList[0] = new Vector3(-420f, -4f, 0);
		bulletPointList[1] = new Vector3(-405f, -9f, 0);
		bulletPointList[2] = new Vector3(-393f, -4f, 0);
		bulletPointList[3] = new Vector3(-390f, 0f, 0);
		bulletPointList[4] = new Vector3(-389f, 11f, 0);
		if(isAI)
		{
			for(int i=0; i<bulletPointList.Length; i++)
			{
				bulletPointList[i] += GameManager.Instance.root_aichar.transform.localPosition;
			}
			tag = "AIPlayer";

			GameManager.Instance.aicharPoint = new Vector3(-414f, -7f, 0) + trans.parent.localPosition;
			trans.localPosition = new Vector3(-424f, -107f, 0);
			beforeCharPos = trans.localPosition;
		}
		else
		{
			if(DataBase.Instance.selectstage != "aibattle")
			{
				GameManager.Instance.fra_guage_time.SetActive(true);
				GameManager.Instance.charSkillLoop.SetInit("skill_click_", 2, 0.1f);
			}
			if(DataBase.Instance.selectstage == "infinity")
			{
				trans.localPosition = new Vector3(-380f, -107f, 0);
				GameManager.Instance.charPoint = new Vector3(-380f, 7f, 0);
			}
			else
			{
				trans.localPosition = new Vector3(-414f, -107f, 0);
				GameManager.Instance.charPoint = new Vector3(-414f, 7f, 0);
			}
			// These starting positions are kept so that the ATTACK frame can add
			// (trans.localPosition - beforeCharPos) to the spawn point. If the hero has walked 30
			// units right, bullets start 30 units further right.
			beforeCharPoint = GameManager.Instance.charPoint;
			beforeCharPos = trans.localPosition;
		}

		if(DataBase.Instance.selectstage == "infinity")
		{
			// Lower heroes draw on top. At y = -107, outside infinity mode, the order is 360 + 107
			// = 467. Infinity mode also subtracts the shadow's local y.
			sprite.SortingOrder = 360 - (int)trans.localPosition.y - (int)shadow.transform.localPosition.y;
		}
		else
		{
			sprite.SortingOrder = 360 - (int)trans.localPosition.y;
		}
		
		// batPos holds each track index from 0 to 11 exactly once. It sets the order in which Bats
		// sends one bat along each monTrackY lane. batScale gives the size of the bat launched at
		// the same step.
		batPos[0] = 3;
		batPos[1] = 10;
		batPos[2] = 5;
		batPos[3] = 6;
		batPos[4] = 7;
		batPos[5] = 0;
		batPos[6] = 1;
		batPos[7] = 9;
		batPos[8] = 4;
		batPos[9] = 11;
		batPos[10] = 2;
		batPos[11] = 8;

		batScale[0] = 1f;
		batScale[1] = 1f;
		batScale[2] = 1f;
		batScale[3] = 0.8f;
		batScale[4] = 1f;
		batScale[5] = 0.7f;
		batScale[6] = 0.8f;
		batScale[7] = 1f;
		batScale[8] = 1f;
		batScale[9] = 1f;
		batScale[10] = 1f;
		batScale[11] = 1f;
		
		ChangeState(HeroState.IDLE);
		StartCoroutine("LoopAnimation");
    }
	
	public override void ChangeInit(bool isFriend, int _level)
	{
		base.ChangeInit(isFriend, _level);
		// Forces NONE first, so the IDLE change below starts from NONE rather than from the state
		// the hero had before.
		state = HeroState.NONE;
		ChangeState(HeroState.IDLE);
		
		GameManager.Instance.fra_guage_time.SetActive(true);
		
		GameManager.Instance.uiCharSkill.GetComponent<UIButtonMessage>().target = gameObject;
		// A friend hero starts with time at 10, its skill loop stopped and the skill button's
		// collider disabled.
		if(isFriend)
		{
			time = 10f;
			timeattack = false;
			GameManager.Instance.charSkillLoop.SetInit("skill_click_", 2, 0.1f);
			GameManager.Instance.charSkillLoop.Stop();
			GameManager.Instance.uiCharSkill.GetComponent<BoxCollider>().enabled = false;
		}
	}
		
	void SkillCheck()
	{
		// Uses the drain skill automatically only when autoHPSkill is set, the AI's HP ratio is
		// above 0.5, no skill is running, and the player's soldiers outnumber the AI's by more
		// than 1.5 times. For example, 7 against 4 works, since 7 > 6. The flag is then cleared.
		if(autoHPSkill && GameManager.Instance.GetAIHpPer() > 0.5f && state!=HeroState.COLLECT && state != HeroState.SHOOT
		   && GameManager.Instance.solidierMng.aliveSolidierList.Count > GameManager.Instance.solidierMng.aialiveSolidierList.Count * 1.5f)
		{
			ChangeState(HeroState.COLLECT);
			autoHPSkill = false;
		}
	}
	
	public override IEnumerator LoopAnimation()
	{
		while(true){
			if(GameManager.Instance.GetGameFinish())
				break;
			
			// The loop waits first and then advances the frame. It reads loopSpeed again on every
			// pass, so a speed set by a Change* method applies from the next frame.
			yield return new WaitForSeconds(loopSpeed);
			switch(state)
			{
			case HeroState.DEAD:
				aniNum++;
				// Die frames run while aniNum is 34 or less. At 35, the animation switches to idle
				// frame 0 and then loops idle frames 0 to 15.
				if(aniNum > 34 && aniStr == "die")
				{
					aniStr = "idle";
					aniNum = 0;
					aniMaxNum = 15;
				}
				
				if(aniStr == "idle" && aniNum > aniMaxNum)
				{
					aniNum =0;
				}
				break;
			case HeroState.COLLECT:
				aniNum++;
				
				// On frame 7 the drain takes effect. isSkillFinish becomes true, so releasing the
				// mouse no longer cancels it. Hit or AIHit gets 10% of the side's max HP (1000
				// gives 100). The rest of the animation then runs at 0.05 s instead of 0.1 s.
				if(aniNum == 7)
				{
					isSkillFinish = true;
					if(isAI)
					{
						GameManager.Instance.AIHit(elemental, null, attackType, GameManager.Instance.aichar_maxhp*0.1f, 0f, true, false, false);
					}
					else
					{
						GameManager.Instance.Hit(elemental, null, attackType, GameManager.Instance.char_maxhp*0.1f, 0f);
					}
				}
				if(aniNum == 7)
				{
					loopSpeed = 0.05f;
				}
				if(aniNum > 20)
				{
					ChangeState(HeroState.IDLE);
				}
				break;
			case HeroState.SHOOT:
				aniNum++;
				
				// Frame 13 of the ability animation starts the bat swarm. At 0.08 s per frame,
				// that is about 1 s after the skill begins.
				if(aniNum == 13)
				{
					StartCoroutine("Bats");
				}
				if(aniNum > 20)
				{
					ChangeState(HeroState.IDLE);
				}
				break;
			case HeroState.ATTACK:
				aniNum++;
				if(aniNum == 7)
				{
					AudioManager.Instance.Play(33,false,"effect",3);
					// ActiveBullet returns -1 when no straight bullet is available, and then this
					// attack fires nothing. The target tag pair is swapped on the AI side, so each
					// side only hits the other.
					bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");

					if(bulletNum != -1)
					{
						bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
						bulletStraight.Init(elemental, attackType, null, bulletPointList[bulletdir] + (trans.localPosition - beforeCharPos), attackPos, GameManager.Instance.GetAtlas("char"), "bat_", 1, 0.05f);
						bulletStraight.SetMoveRange(range);
						bulletStraight.SetScale(0.4f);
						bulletStraight.SetCite(3, 300);
						if(isAI)
						{
							bulletStraight.SetTargetInfo(bulletNum, "AIPlayer", "NotMonster", false, power);
						}
						else
						{
							bulletStraight.SetTargetInfo(bulletNum, "Player", "Monster", false, power);
						}
						bulletStraight.SetAI(isAI);
						bulletStraight.SetEgnoreGate();
						bulletStraight.SetCollider(Vector3.zero, Vector3.one * 20f);
					}
				}
				if(aniNum > aniMaxNum)
				{
					ChangeState(HeroState.IDLE);
				}
				break;
			case HeroState.IDLE:
				aniNum++;
				if(aniNum > 15)
				{
					aniNum = 0;
				}
				break;
			case HeroState.WALK:
				aniNum++;
				if(aniNum > 9)
				{
					aniNum = 0;
				}
				break;
			}
			
			sprite.SetSprite("dra_"+aniStr+"_"+aniNum);
		}
	}
	
	public override bool ChangeIdle()
	{
		loopSpeed = 0.05f;
		aniStr = "idle";
		
		return true;
	}
	
	public override bool ChangeAttack()
	{
		// Attacks are refused while the hero is stunned, knocked back or frozen. SelectAttackDir
		// runs before the very fast 0.02 s frame rate is set.
		if(state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE) return false;
		
		SelectAttackDir();
		
		loopSpeed = 0.02f;
		return true;
	}
	
	public override bool ChangeWalk()
	{
		// Walking can only start from IDLE.
		if(state != HeroState.IDLE)
			return false;
		
		aniStr = "walk";
		
		loopSpeed = 0.05f;
		return true;
	}
	
	public override bool ChangeShoot()
	{
		if(state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE) return false;
		
		loopSpeed = 0.08f;
		aniStr = "ability";
		return true;
	}
	
	public override bool ChangeCollect()
	{
		if(state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE) return false;
		
		collectSound = AudioManager.Instance.Play(34,false,"effect",2);
		skillObj.GetComponent<Drain_Skill>().Init(isAI);
		
		loopSpeed = 0.1f;
		aniStr = "ability";
		isSkillFinish = false;
		
		return true;
	}
	
	public override bool ChangeIcicle()
	{
		// Refusing these effects during SHOOT means the bat swarm cannot be interrupted. An effect
		// that is already active also blocks a second one.
		if(state == HeroState.SHOOT) return false;
		
		if(state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE) return false;
		
		return true;
	}
	
	public override bool ChangeKnockback()
	{
		if(state == HeroState.SHOOT) return false;
		
		if(state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE) return false;
		
		return true;
	}
	
	public override bool ChangeAirborne()
	{
		if(state == HeroState.SHOOT) return false;
		
		if(state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE) return false;
		
		return true;
	}
	
	public override bool ChangeStun()
	{
		if(state == HeroState.SHOOT) return false;
		
		if(state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE) return false;
		
		return true;
	}
	
	public override bool ChangeDead()
	{
		// Death is always accepted, whatever the current state.
		AudioManager.Instance.Play(19,false,"voice",1);
		
		loopSpeed = 0.05f;
		aniStr = "die";
		
		
		return true;
	}

	private void SkillClick()
	{
		// Ignored while the hero is stunned, frozen or knocked back. Otherwise it stops the
		// skill-ready loop, disables the skill button and enters SHOOT. Setting time to 0 empties
		// the player's gauge, since fillAmount becomes 0 / 1.
		if(state == HeroState.STUN || state == HeroState.ICICLE || state == HeroState.KNOCKBACK) return;
		timeattack = false;
		GameManager.Instance.charSkillLoop.Stop();
		GameManager.Instance.uiCharSkill.GetComponent<BoxCollider>().enabled = false;
		ChangeState(HeroState.SHOOT);
		time = 0f;
		if(!isAI) guage_time.fillAmount = time / 1f;
	}

	public override void AITimeAttackSkill()
	{
		SkillClick();
	}
	
	IEnumerator Bats()
	{
		AudioManager.Instance.Play(35,false,"effect",1);
		
		// Both branches first send an invisible "alpha" bullet that cannot die, with a 300 by 720
		// collider dealing 1.5 times power. They then send twelve damage-free bats, one per lane,
		// 0.04 s apart. Each bat carries "DrainCurse" with the values -0.2 and 6 and has a
		// zero-size collider. The AI launches from the right moving left (x 2000 and 1800). The
		// player launches from the left moving right (x -950 and -750).
		if(isAI)
		{
			tempPos = new Vector3 (2000, 0, 0);
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.Init(elemental, attackType, null, tempPos, tempPos + Vector3.left, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f);
				bulletStraight.SetDeathless();
				bulletStraight.SetTargetInfo(bulletNum, "Monster", "SolidierShadow", true, power * 1.5f);
				bulletStraight.SetCollider(Vector3.zero, new Vector3(300, 720, 0));
				bulletStraight.SetEgnoreGate();
				bulletStraight.SetAI(isAI);
			}
			
			for(int i = 0; i < batPos.Length; i++)
			{
				// The launch ends early if the game finishes partway through the twelve bats.
				if(GameManager.Instance.GetGameFinish()) break;
				tempPos = new Vector3(1800, GameManager.Instance.monTrackY[batPos[i]], 0);
				bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
				if(bulletNum != -1)
				{
					bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
					bulletStraight.Init(elemental, attackType, null, tempPos, tempPos + Vector3.left, GameManager.Instance.GetAtlas("char"), "bat_", 1, 0.05f);
					bulletStraight.SetScale(batScale[i]);
					bulletStraight.SetDeathless();
					bulletStraight.SetTargetInfo(bulletNum, "Monster", "SolidierShadow", true, 0f, "DrainCurse", -0.2f, 6f);
					bulletStraight.SetCollider(Vector3.zero, Vector3.zero);
					bulletStraight.SetEgnoreGate();
					bulletStraight.SetAI(isAI);
				}
				yield return new WaitForSeconds(0.04f);
			}
		}
		else
		{
			tempPos = new Vector3 (-950, 0, 0);
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
			if(bulletNum != -1)
			{
				bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
				bulletStraight.Init(elemental, attackType, null, tempPos, tempPos + Vector3.right, GameManager.Instance.GetAtlas("gameobject"), "alpha", 2, 0f);
				bulletStraight.SetDeathless();
				bulletStraight.SetTargetInfo(bulletNum, "Solidier", "MonsterShadow", true, power * 1.5f);
				bulletStraight.SetCollider(Vector3.zero, new Vector3(300, 720, 0));
				bulletStraight.SetEgnoreGate();
				bulletStraight.SetAI(isAI);
			}
			
			for(int i = 0; i < batPos.Length; i++)
			{
				if(GameManager.Instance.GetGameFinish()) break;
				tempPos = new Vector3(-750, GameManager.Instance.monTrackY[batPos[i]], 0);
				bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
				if(bulletNum != -1)
				{
					bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
					bulletStraight.Init(elemental, attackType, null, tempPos, tempPos + Vector3.right, GameManager.Instance.GetAtlas("char"), "bat_", 1, 0.05f);
					bulletStraight.SetScale(batScale[i]);
					bulletStraight.SetDeathless();
					bulletStraight.SetTargetInfo(bulletNum, "Solidier", "MonsterShadow", true, 0f, "DrainCurse", -0.2f, 6f);
					bulletStraight.SetCollider(Vector3.zero, Vector3.zero);
					bulletStraight.SetEgnoreGate();
					bulletStraight.SetAI(isAI);
				}
				yield return new WaitForSeconds(0.04f);
			}
		}
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.D))
		{
			// Pressing D adds 1000 to the gauge through AddTimeGuage.
			AddTimeGuage(1000f);
		}
		if(isTimeAttackCheck == true)
		{
			// This fills the gauge at 1/cooltime per second. With cooltime 20, each second adds
			// 0.05, so 1 takes 20 seconds.
			AddTimeGuage(Time.deltaTime * (1f/cooltime));
		}
		if(DataBase.Instance.selectstage == "infinity")
		{
			if(Input.GetMouseButton(0))
			{
				// In infinity mode, holding the mouse while a move flag is on walks the hero and
				// returns. No attack input is read during that frame.
				if(leftmove_on)
				{
					HeroLeft();
					return;
				}
				else if(rightmove_on)
				{
					HeroRight();
					return;
				}
			}
			if(Input.GetMouseButtonUp(0) && state == HeroState.WALK)
			{
				HeroUp();
				return;
			}
		}
		
		// Only a player hero with charAuto off uses tap attacks. The AI, and a player on auto, go
		// through AutoAttack.
		if(!isAI && !GameManager.Instance.charAuto)
		{
			ClickAttack();
		}
		else
		{
			AutoAttack();
		}
	}
	
	private void ClickAttack()
	{
		if(Input.GetMouseButtonDown(0) && !press)
		{
			// On press, hits on the UI camera or the main camera with blocking tags, or the
			// dontTouch flag, set noClickOtherObj. That blocks both the long press and the tap
			// attack until the mouse is released.
			ray = GameManager.Instance.uiCamera.ScreenPointToRay (Input.mousePosition);
			hit = Physics.RaycastAll(ray);
			for(int i=0; i<hit.Length; i++)
			{
				if(hit[i].collider.CompareTag("SoulStone") || hit[i].collider.CompareTag("MagicEffect") || hit[i].collider.CompareTag("ElementSkillUI") || hit[i].collider.CompareTag("DontTouch"))
				{
					noClickOtherObj = true;
				}
			}
			
			ray = GameManager.Instance.mainCamera.ScreenPointToRay (Input.mousePosition);
			hit = Physics.RaycastAll(ray);
			for(int i=0; i<hit.Length; i++)
			{
				if(hit[i].collider.CompareTag("DontTouch"))
				{
					noClickOtherObj = true;
				}
			}
			
			if(GameManager.Instance.dontTouch)
			{
				noClickOtherObj = true;
			}
			
			press = true;
			pressTime = 0f;
		}
		if(Input.GetMouseButton(0) && press && !pressNewClick && !noClickOtherObj)
		{
			if(GameManager.Instance.isScroll)
			{
				pressNewClick = false;
			}
			if(DataBase.Instance.selectstage != "aibattle")
			{
				pressTime += RealTime.deltaTime;
				// After 0.3 s of holding, counted with RealTime.deltaTime, the drain skill starts.
				// pressNewClick marks the press as used, so the release does not also fire an
				// attack.
				if(pressTime >= 0.3f && !GameManager.Instance.petMng.skilldragObj.activeSelf
				&& state != HeroState.COLLECT && state != HeroState.SHOOT && !GameManager.Instance.dontTouch && !GameManager.Instance.isScroll
				&& DataBase.Instance.selectstage != "aibattle")
				{
					pressNewClick = true;
					ChangeState(HeroState.COLLECT);
				}
			}
		}
		if(Input.GetMouseButtonUp(0))
		{
			// Releasing before frame 7 cancels the drain: the sound object is destroyed,
			// Drain_Skill is stopped and the hero returns to IDLE.
			if(state == HeroState.COLLECT && !isSkillFinish)
			{
				if(collectSound != null)
				{
					Destroy(collectSound.gameObject);
				}
				skillObj.GetComponent<Drain_Skill>().Stop();
				ChangeState(HeroState.IDLE);
			}
			else if(state == HeroState.IDLE && attackLife && !pressNewClick && !noClickOtherObj && !GameManager.Instance.isScroll)
			{
				pressTime = 0f;
				pos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
				mousePoint.position = pos;
				attackPos = mousePoint.localPosition;
				// A tap fires only when it is at or to the right of the hero. attackLife stays
				// false until attackTrue runs attackSpeed seconds later, which limits the attack
				// rate.
				if(pos.x >= trans.position.x)
				{
					attackLife = false;
					angle = DataBase.Instance.GetAngle(trans.position, pos);
					GameManager.Instance.SetHeroAttackPos(mousePoint.localPosition);
					ChangeState(HeroState.ATTACK);
					Invoke("attackTrue", attackSpeed);
				}
			}
			// Every release clears the press flags, so each new press starts fresh.
			GameManager.Instance.isScroll = false;
			noClickOtherObj = false;
			press = false;
			pressNewClick = false;
		}
	}
	
	private void AutoAttack()
	{
		attackok = true;
		if(state != HeroState.COLLECT && state != HeroState.SHOOT && attackLife)
		{
			if(isAI)
			{
				// The AI aims at the nearest player soldier or gate from aicharPoint. A result
				// beyond range cancels the attack.
				attackPos = GameManager.Instance.solidierMng.SearchNearSolidierAndGate(GameManager.Instance.aicharPoint, range);
				if(Vector2.Distance(GameManager.Instance.aicharPoint, attackPos) > range) attackok = false;
			}
			else
			{
				if(DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity")
				{
					attackPos = MonsterManager.Instance.SearchNearMonster(trans.localPosition, (int)range);
					// In stage, daily and infinity modes, Vector3.zero from SearchNearMonster
					// means there is no target in range.
					if(attackPos == Vector3.zero) attackok = false;
				}
				else
				{
					attackPos = GameManager.Instance.solidierMng.SearchAISolidier(trans.localPosition, -1, range);
					if(Vector2.Distance(GameManager.Instance.charPoint, attackPos) > range) attackok = false;
				}
			}
			if(attackok)
			{
				attackLife = false;
				// z is folded into y before aiming. A target at (500, 20, 15) is aimed at (500,
				// 35, 15).
				attackPos.y += attackPos.z;
				angle = DataBase.Instance.GetAngle(trans.localPosition, attackPos);
				GameManager.Instance.SetHeroAttackPos(attackPos);
				ChangeState(HeroState.ATTACK);
				Invoke("attackTrue", attackSpeed);
			}
		}

		// The AI stops here. The rest handles the player's long-press drain while on auto, and has
		// no tap attack.
		if(isAI) return;
			
		if(Input.GetMouseButtonDown(0) && !press)
		{
			ray = GameManager.Instance.uiCamera.ScreenPointToRay (Input.mousePosition);
			hit = Physics.RaycastAll(ray);
			for(int i=0; i<hit.Length; i++)
			{
				if(hit[i].collider.CompareTag("SoulStone") || hit[i].collider.CompareTag("MagicEffect") || hit[i].collider.CompareTag("ElementSkillUI") || hit[i].collider.CompareTag("DontTouch"))
				{
					noClickOtherObj = true;
				}
			}
			
			// This second ray uses the main camera, with the mouse position shifted by the camera
			// transform's local position.
			ray = mainCamera.ScreenPointToRay (Input.mousePosition + mainCameraTrans.localPosition);
			hit = Physics.RaycastAll(ray);
			for(int i=0; i<hit.Length; i++)
			{
				if(hit[i].collider.CompareTag("SoulStone") || hit[i].collider.CompareTag("MagicEffect") || hit[i].collider.CompareTag("ElementSkillUI") || hit[i].collider.CompareTag("DontTouch"))
				{
					noClickOtherObj = true;
				}
			}
			
			if(GameManager.Instance.dontTouch)
			{
				noClickOtherObj = true;
			}
			
			press = true;
			pressTime = 0f;
		}
		if(Input.GetMouseButton(0) && press && !pressNewClick && !noClickOtherObj && DataBase.Instance.selectstage != "aibattle")
		{
			pressTime += RealTime.deltaTime;
			if(pressTime >= 0.3f && !GameManager.Instance.petMng.skilldragObj.activeSelf
			   && state!=HeroState.COLLECT && state != HeroState.SHOOT && !GameManager.Instance.dontTouch
				&& DataBase.Instance.selectstage != "aibattle")
			{
				pressNewClick = true;
				ChangeState(HeroState.COLLECT);
			}
		}
		if(Input.GetMouseButtonUp(0))
		{
			// As in manual mode, releasing before frame 7 cancels the drain and returns the hero
			// to IDLE.
			if(state == HeroState.COLLECT && !isSkillFinish)
			{
				if(collectSound != null)
				{
					Destroy(collectSound.gameObject);
				}
				skillObj.GetComponent<Drain_Skill>().Stop();
				ChangeState(HeroState.IDLE);
			}
			noClickOtherObj = false;
			press = false;
			pressNewClick = false;
		}
	}
}
