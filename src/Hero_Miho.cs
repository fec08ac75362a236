/*
 * A two-form hero (white and red) whose frames advance in the LoopAnimation coroutine. At set
 * frames that coroutine fires bullets or finishes a form change. Update polls input every frame
 * and handles three things: click or automatic attacks, a long press that switches form through
 * COLLECT and SHOOT, and a drag that places a healing area and starts a meteo rain. isRed,
 * isHealty and power carry the form state between these paths. Leaving red halves power until
 * Healty restores it. Timers use Invoke and CancelInvoke with method names as strings, so renaming
 * those methods silently breaks them.
 */
using UnityEngine;
using System.Collections;
public class Hero_Miho : BaseHero
{

	/// <summary>
	/// Shown only while ChangeAni plays its five change frames, and hidden again afterwards.
	/// </summary>
	public tk2dSprite changeEffect;
	/// <summary>
	/// Visible while power is halved after leaving red form; HealtyAnimation animates it and Healty
	/// hides it.
	/// </summary>
	public tk2dSprite healtyimg;
	public GameObject skillRoundObj;
	public GameObject dragClickCol;

	/// <summary>
	/// Cached from skillRoundObj in Init; SetHeal and SkillObjDisable use it, so Init must run
	/// before either.
	/// </summary>
	HeroSkillRound heroskill;
	/// <summary>
	/// Set when a white SHOOT sequence finishes and cleared when a red SHOOT sequence finishes; it
	/// selects sprite prefixes, bullet type and muzzle points.
	/// </summary>
	bool isRed;
	/// <summary>
	/// False during the seven seconds after red form is cancelled; from white form, a long press
	/// only starts a change while this is true.
	/// </summary>
	bool isHealty;
	int attackWhiteMaxNum;
	int attackRedMaxNum;

	Bullet_Circle bulletCircle;

	int rand;
	Bullet_Straight bulletStraight;
	/// <summary>
	/// Red muzzle points indexed by bulletdir, like bulletPointList; entries 3 and 4 hold the same
	/// point.
	/// </summary>
	Vector3[] redbulletPointList = new Vector3[5];
	int changenum;
	/// <summary>
	/// skilldrag is true from SkillClick until the release that places the skill; skilling stays
	/// true until SkillObjDisable runs after the tenth heal tick.
	/// </summary>
	bool skilldrag;
	bool skilling;
	/// <summary>
	/// Pointer position relative to the hero in local space, with z forced to 0, so it can place
	/// skillRoundObj, a child of the hero.
	/// </summary>
	Vector3 skilldragPos;
	/// <summary>
	/// Pool slot from ActiveBullet, or -1 when none is free; LoopAnimation and Rain share it, and
	/// each reads it straight after assigning it.
	/// </summary>
	int bulletNum;
	
	Bullet_Meteo bulletMeteo;
	int healcount;
	/// <summary>
	/// Thirteen distinct indices into petMng.skillPosList, chosen when a skill is placed; Rain
	/// cycles through them in order.
	/// </summary>
	int[] autoRandPos = new int[13];

	
	RaycastHit[] hit;
	bool attackok;
	/// <summary>
	/// True while a COLLECT is running to leave red form; releasing the pointer then does not
	/// cancel that COLLECT back to IDLE.
	/// </summary>
	bool isCancleing;
	int healtynum;

	public override void Init(bool _isAI = false)
	{
		base.Init (_isAI);
		// Every material in the character collection gets the blend shader before the sprite is
		// given that collection.
		for(int a=0; a<DataBase.Instance.gameCollect ["char_miho"].materials.Length; a++)
		{
			DataBase.Instance.gameCollect ["char_miho"].materials[a].shader = Shader.Find("tk2d/BlendVertexColor");
		}
		
		sprite.Collection = DataBase.Instance.gameCollect ["char_miho"];
		skilling = false;
		skilldrag = false;
		isHealty = true;
		heroskill = skillRoundObj.GetComponent<HeroSkillRound>();
		healtyimg.gameObject.SetActive(false);
		changeEffect.gameObject.SetActive (false);
		isRed = false;
		sprite.transform.localPosition = new Vector3 (0, -3, 0);
		attackWhiteMaxNum = 13;
		attackRedMaxNum = 13;
		// White muzzle points, one per bulletdir; the AI branch shifts these and the red points by
		// the AI root's position.
		bulletPointList[0] = new Vector3 (-378, -50f ,0);
		bulletPointList[1] = new Vector3 (-359, -41 ,0);
		bulletPointList[2] = new Vector3 (-347, -29 ,0);
		bulletPointList[3] = new Vector3 (-354, -13 ,0);
		bulletPointList[4] = new Vector3 (-369, -5 ,0);
		
		redbulletPointList[4] = new Vector3 (-398, -23 ,0);
		redbulletPointList[3] = new Vector3 (-398, -23 ,0);
		redbulletPointList[2] = new Vector3 (-416, -27 ,0);
		redbulletPointList[1] = new Vector3 (-439, -26 ,0);
		redbulletPointList[0] = new Vector3 (-464, -23 ,0);
		
		if(isAI)
		{
			// The loop indexes redbulletPointList with bulletPointList's length, so the red array
			// must be at least as long.
			for(int a=0;a<bulletPointList.Length; a++)
			{
				bulletPointList[a] += GameManager.Instance.root_aichar.transform.localPosition;
				redbulletPointList[a] += GameManager.Instance.root_aichar.transform.localPosition;
			}
			
			tag = "AIPlayer";
			// aicharPoint is also the "no target" value returned by the AI searches in
			// AITimeAttackSkill and AutoAttack.
			GameManager.Instance.aicharPoint = new Vector3 (-414, -13 ,0) + trans.parent.localPosition;
			trans.localPosition = new Vector3 (-423, -110 ,0);
			beforeCharPos = trans.localPosition;
		}
		else
		{
			// Outside aibattle the player gets the skill gauge and the looping drag hint.
			if(DataBase.Instance.selectstage != "aibattle")
			{
				GameManager.Instance.fra_guage_time.SetActive (true);
				GameManager.Instance.charSkillLoop.SetInit("skill_drag_", 5, 0.2f);
			}
			if(DataBase.Instance.selectstage == "infinity")
			{
				GameManager.Instance.charPoint = new Vector3 (-380, -13 ,0);
				trans.localPosition = new Vector3 (-380, -110 ,0);
			}
			else
			{
				GameManager.Instance.charPoint = new Vector3 (-411, -13 ,0);
				trans.localPosition = new Vector3 (-411, -110 ,0);
			}
			// beforeCharPos is the reference for muzzle offsets: bullets spawn at the muzzle point
			// plus (trans.localPosition - beforeCharPos), so they follow the hero after it walks.
			beforeCharPoint = GameManager.Instance.charPoint;
			beforeCharPos = trans.localPosition;
		}
		
		// Lower heroes draw in front; with y = -110 the order is 360 + 110 = 470, and in infinity
		// the shadow's local y is subtracted as well.
		if(DataBase.Instance.selectstage == "infinity")
			sprite.SortingOrder = 360 - (int)trans.localPosition.y - (int)shadow.transform.localPosition.y;
		else
			sprite.SortingOrder = 360 - (int)trans.localPosition.y;

		ChangeState (HeroState.IDLE);
		StartCoroutine ("LoopAnimation");
	}

	public override void ChangeInit(bool isFriend, int _level)
	{
		base.ChangeInit(isFriend,  _level);
		// The state is set to NONE before IDLE is requested; CancleRed uses the same pattern to
		// re-enter COLLECT.
		state = HeroState.NONE;
		ChangeState (HeroState.IDLE);
		GameManager.Instance.fra_guage_time.SetActive (true);
		GameManager.Instance.uiCharSkill.GetComponent<UIButtonMessage>().target = gameObject;
		// A friend switch starts with the gauge at 10 and timeattack off, and the skill button
		// stays disabled with its hint stopped.
		if(isFriend)
		{
			time = 10;
			timeattack = false;
			GameManager.Instance.charSkillLoop.SetInit("skill_drag_", 5, 0.2f);
			GameManager.Instance.charSkillLoop.Stop();
			GameManager.Instance.uiCharSkill.GetComponent<BoxCollider>().enabled = false;
		}
	}

	void SkillCheck()
	{
		//수집, 발사 아니고, 내 부대수가 상대보다 1.5배 많을때
		if(autoHPSkill && GameManager.Instance.GetAIHpPer () > 0.5f &&
		   state != HeroState.COLLECT && state != HeroState.SHOOT &&
		   GameManager.Instance.solidierMng.aliveSolidierList.Count > GameManager.Instance.solidierMng.aialiveSolidierList.Count * 1.5f)
		{
			// The switch starts only when the AI's HP is above 50% and alive soldiers exceed 1.5
			// times the AI's count, e.g. 16 against 10 (16 > 15). autoHPSkill is then cleared, so
			// this fires once until that flag is set again.
			ChangeState(HeroState.COLLECT);
			
			autoHPSkill = false;
		}
		
	}

	/// <summary>
	/// Each tick waits loopSpeed seconds, advances aniNum for the current state, then shows "miho_"
	/// + aniStr + "_" + aniNum, so every frame name reached must exist in the collection.
	/// </summary>
	public override IEnumerator LoopAnimation ()
	{
		while (true)
		{
			if(GameManager.Instance.GetGameFinish())
				break;
			
			yield return new WaitForSeconds(loopSpeed);
			
			switch(state)
			{
			// The die frames play up to frame 22, after which the idle frames 0 to 15 loop.
			case HeroState.DEAD:
				aniNum ++;
				if(aniNum > 21 && aniStr == "die")
				{
					aniStr = "idle";
					aniMaxNum = 15;
					aniNum = 0;
				}
				
				if(aniStr == "idle" && aniNum > aniMaxNum)
				{
					aniNum = 0;
				}
				break;
			// A red hero collects for 8 frames and a white one for 11 before SHOOT. The red case
			// marks isCancleing so a pointer release cannot abort the exit from red.
			case HeroState.COLLECT:
				if(isRed)
					isCancleing = true;

				aniNum ++;
				if(isRed)
				{
					if(aniNum > 7)
					{
						ChangeState(HeroState.SHOOT);
					}
				}
				else
				{
					if(aniNum > 10)
					{
						ChangeState(HeroState.SHOOT);
						
					}
					
				}
				break;
			case HeroState.SHOOT:
				isCancleing = false;
				aniNum ++;
				if(!isRed)
				{
					// White SHOOT: frame 6 plays the change effect, and after frame 7 the hero
					// turns red.
					if(aniNum == 6)
					{
						AudioManager.Instance.Play(42, false, "effect", 2);
						StartCoroutine ("ChangeAni");
					}

					if(aniNum > 7)
					{
						// Any pending CancleRed is removed before a new one is scheduled, so red
						// form always ends 15 seconds after the latest change unless a long press
						// ends it sooner.
						CancelInvoke("CancleRed");
						isRed = true;
						AudioManager.Instance.Play(42, false, "effect", 1);
						Invoke ("CancleRed", 15);
						sprite.transform.localPosition = new Vector3 (-28, -49, 0);
						ChangeState(HeroState.IDLE);
					}
				}
				else
				{
					// Red SHOOT ends two frames later than white, returns to white and starts the
					// hpdown indicator. StopCoroutine comes first, so only one HealtyAnimation
					// runs.
					if(aniNum == 8)
					{
						AudioManager.Instance.Play(42, false, "effect", 2);
						StartCoroutine ("ChangeAni");
					}
					if(aniNum > 9)
					{
						AudioManager.Instance.Play(42, false, "effect", 1);
						isRed = false;
						sprite.transform.localPosition = new Vector3 (0, -3, 0);
						ChangeState(HeroState.IDLE);
						healtyimg.gameObject.SetActive(true);
						StopCoroutine("HealtyAnimation");
						StartCoroutine("HealtyAnimation");
					}
				}
				
				break;
			case HeroState.ATTACK:
				aniNum ++;
				if(isRed)
				{
					// Red attacks fire a circle bullet on frame 8 with 1.2 times power, a 175 by
					// 65 collider and scope count 3.
					if(aniNum == 8)
					{
						AudioManager.Instance.Play(41, false, "effect", 3);
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("circle");
						if(bulletNum != -1)
						{
							bulletCircle = GameManager.Instance.bulletMng.GetBulletCircle(bulletNum);
							bulletCircle.Init(elemental, attackType, null, redbulletPointList[bulletdir] + (trans.localPosition - beforeCharPos), attackPos, GameManager.Instance.GetAtlas("common_effect"), "mihobullet_", 9, 0.05f, false, false, false);
							bulletCircle.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "miho_under_", 12, 0.05f, 2, true);
							bulletCircle.SetBoom(GameManager.Instance.GetAtlas("common_effect"), "miho_boom_", 11, 0.05f, -1, false);
							bulletCircle.SetBoomPos(new Vector3(0, 40, 0));
							bulletCircle.SetCircle(null, 0.5f, 200, 0);
							bulletCircle.SetScale("sprite", 0.8f);
							bulletCircle.SetScale("under", 0.6f);
							bulletCircle.SetScale("boom", 0.6f);
							bulletCircle.SetScopeCount(3);
							// rand is drawn from 0 to 99, so values 0 to 9 (10% of shots) pass
							// "NoAttack" as the extra tag.
							rand = Random.Range(0, 100);
							if(isAI)
							{
								bulletCircle.SetTargetInfo(bulletNum, "AIPlayer", "NotMonsterFoot", true, power * 1.2f, rand<10?"NoAttack":string.Empty, 0, 5f);
							}
							else
							{
								bulletCircle.SetTargetInfo(bulletNum, "Player", "MonsterFootCollider", true, power * 1.2f, rand<10?"NoAttack":string.Empty, 0, 5f);
							}
							bulletCircle.SetCollider(Vector3.zero, new Vector3(175, 65, 1));
							bulletCircle.SetEgnoreGate();
							bulletCircle.SetAI(isAI);
						}
					}
				}
				else
				{
					// White attacks fire a straight bullet on frame 6 that travels up to range,
					// with a 45-unit cube collider.
					if(aniNum == 6)
					{
						AudioManager.Instance.Play(40, false, "effect", 3);
						bulletNum = GameManager.Instance.bulletMng.ActiveBullet("straight");
						if(bulletNum != -1)
						{
							bulletStraight = GameManager.Instance.bulletMng.GetBulletStraight(bulletNum);
							bulletStraight.Init(elemental, attackType, null, bulletPointList[bulletdir] + (trans.localPosition - beforeCharPos), attackPos, GameManager.Instance.GetAtlas("common_effect"), "mihobullet_", 9, 0.05f, false, false, false);
							bulletStraight.SetMoveRange(range);
							rand = Random.Range(0, 100);
							if(isAI)
							{
								bulletStraight.SetTargetInfo(bulletNum, "AIPlayer", "NotMonster", false, power, rand<10?"NoAttack":string.Empty, 0, 5f);
							}
							else
							{
								bulletStraight.SetTargetInfo(bulletNum, "Player", "Monster", false, power, rand<10?"NoAttack":string.Empty, 0, 5f);
							}
							bulletStraight.SetScale(0.8f);
							bulletStraight.SetCollider(Vector3.zero, Vector3.one * 45);
							bulletStraight.SetEgnoreGate();
							bulletStraight.SetAI(isAI);
						}
					}
				}

				// Both caps are 13, so either form returns to IDLE after frame 14; at loopSpeed
				// 0.02 that is about 0.28 s.
				if(aniNum > (isRed?attackRedMaxNum:attackWhiteMaxNum))
				{
					ChangeState(HeroState.IDLE);
				}
				
				break;
			case HeroState.IDLE:
				aniNum ++;
				if(aniNum > 15) 
				{
					aniNum = 0;
				}
				break;
			case HeroState.WALK:
				aniNum ++;
				if(aniNum > 9)
				{
					aniNum = 0;
				}
				break;
			}
			sprite.SetSprite("miho_" + aniStr + "_" + aniNum);
		}
	}
	
	IEnumerator ChangeAni()
	{
		// Plays dead_0 to dead_4 at 0.05 s each and then hides the effect.
		changeEffect.gameObject.SetActive (true);
		changenum = 0;
		while (true)
		{
			if(GameManager.Instance.GetGameFinish())
				break;
			
			changeEffect.SetSprite ("dead_" + changenum);
			yield return new WaitForSeconds(0.05f);
			changenum ++;
			if(changenum > 4)
			{
				changeEffect.gameObject.SetActive (false);
				yield break;
			}
		}
	}
	
	public override bool ChangeIdle()
	{
		loopSpeed = 0.05f;
		aniStr = "idle";
		// Red frames use the red_ prefix and an offset sprite position; white frames restore the
		// default offset.
		if(isRed)
		{
			aniStr = "red_" + aniStr;
			sprite.transform.localPosition = new Vector3 (-28, -49, 0);
		}
		else
		{
			sprite.transform.localPosition = new Vector3 (0, -3, 0);
		}
		return true;
	}
	
	public override bool ChangeAttack()
	{
		if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
			return false;

		// The red prefix is added in front of whatever aniStr holds after SelectAttackDir.
		SelectAttackDir ();
		loopSpeed = 0.02f;
		
		if(isRed)
		{
			aniStr = "red_att_" + aniStr;
		}
		return true;
	}
	
	public override bool ChangeWalk()
	{
		//idle 에서만 바뀜
		if(state != HeroState.IDLE)
			return false;
		loopSpeed = 0.05f;
		aniStr = "walk";
		if(isRed)
		{
			aniStr = "red_" + aniStr;
		}
		return true;
	}
	
	public override bool ChangeShoot()
	{
		if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
			return false;

		loopSpeed = 0.07f;
		aniStr = "shoot";
		if(isRed)
		{
			aniStr = "red_" + aniStr;
		}
		return true;
	}
	
	public override bool ChangeCollect()
	{
		if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
			return false;

		loopSpeed = 0.07f;
		aniStr = "skillidle";
		if(isRed)
		{
			aniStr = "red_" + aniStr;
		}
		return true;
	}

	public override bool ChangeIcicle()
	{
		// Icicle, knockback, airborne and stun are all refused during SHOOT, so a form change
		// cannot be interrupted halfway. They are also refused while another disabling state is
		// active.
		if(state == HeroState.SHOOT) return false;
		if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
			return false;
		return true;
	}

	public override bool ChangeKnockback()
	{
		if(state == HeroState.SHOOT) return false;
		if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
			return false;
		return true;
	}

	public override bool ChangeAirborne()
	{
		if(state == HeroState.SHOOT) return false;
		if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
			return false;
		return true;
	}

	public override bool ChangeStun()
	{
		if(state == HeroState.SHOOT) return false;
		if (state == HeroState.STUN || state == HeroState.KNOCKBACK || state == HeroState.ICICLE)
			return false;
		return true;
	}
	
	public override bool ChangeDead()
	{
		AudioManager.Instance.Play (35, false, "voice", 1);
		// The sprite offset is reset because death uses the plain "die" frames without the red
		// prefix.
		sprite.transform.localPosition = new Vector3 (0, -3, 0);
		loopSpeed = 0.05f;
		aniStr = "die";
		
		return true;
	}
	
	public void SkillClick()
	{
		// Ignored while a skill is active or the hero is disabled.
		if(skilling) return;
		
		if (state == HeroState.STUN || state == HeroState.ICICLE || state == HeroState.KNOCKBACK)
			return;

		skilling = true;
		skilldrag = true;
		// The screen point is converted to world space and written into mousePoint, and
		// mousePoint's localPosition then gives the point in the hero's parent space; subtracting
		// the hero's position gives the offset.
		skilldragPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		mousePoint.position = skilldragPos;
		skilldragPos = mousePoint.localPosition - trans.localPosition;
		skilldragPos.z = 0;
		
		skillRoundObj.SetActive(true);
		skillRoundObj.transform.localPosition = skilldragPos;
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.D))
			AddTimeGuage(1000);
		
		// Each frame adds deltaTime / cooltime, so a full cooltime adds 1 in total.
		if(isTimeAttackCheck)
		{
			AddTimeGuage(Time.deltaTime * (1f/cooltime));
		}
		
		// In infinity, holding the pointer on a move button or releasing it while walking returns
		// early. That skips attack input and drag handling for that frame.
		if(DataBase.Instance.selectstage == "infinity")
		{
			if(Input.GetMouseButton(0))
			{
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
			
			if(Input.GetMouseButtonUp(0))
			{
				if(state == HeroState.WALK)
				{
					HeroUp();
					return;
				}
				
			}
		}
		
		if(!isAI && !GameManager.Instance.charAuto)
		{
			ClickAttack ();
		}
		else
		{
			AutoAttack();
		}
		
		//skilldrag
		if(!isAI && skilldrag)
		{
			if(Input.GetMouseButton(0))
			{
				skilldragPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				mousePoint.position = skilldragPos;
				skilldragPos = mousePoint.localPosition - trans.localPosition;
				skilldragPos.z = 0;
				
				skillRoundObj.transform.localPosition = skilldragPos;
			}
			
			// On release the heal ticks start, the drag area's position and scale are copied to
			// the pet manager's object, and the target positions are rebuilt. Rain then starts and
			// the gauge and skill button reset.
			if(Input.GetMouseButtonUp(0))
			{
				heroskill.FinishBuff();
				healcount = 0;
				SetHeal();
				
				GameManager.Instance.petMng.skilldragObj.transform.localPosition = mousePoint.localPosition;
				GameManager.Instance.petMng.skilldragObj.transform.localScale = skillRoundObj.transform.localScale;
				GameManager.Instance.petMng.ResetSkillPosList();

				// On a duplicate index, a-- makes the same slot draw again; skillPosList therefore
				// needs at least 13 entries or this loop cannot finish.
				for(int a=0; a<13; a++)
				{
					autoRandPos[a] = UnityEngine.Random.Range(0, GameManager.Instance.petMng.skillPosList.Count);
					for(int b=0; b<a; b++)
					{
						if(autoRandPos[b] == autoRandPos[a])
						{
							a --;
							break;
						}
					}
				}

				StartCoroutine("Rain");
				
				
				time = 0;
				guage_time.fillAmount = time/1f;
				skilldrag = false;
				timeattack = false;
				GameManager.Instance.charSkillLoop.Stop();
				GameManager.Instance.uiCharSkill.GetComponent<BoxCollider>().enabled = false;
			}
			
		}
	}
	
	public override void AITimeAttackSkill()
	{
		skilldragPos = GameManager.Instance.solidierMng.SearchAISolidier_HpBuff(GameManager.Instance.aicharPoint);
		// The search returns aicharPoint when it finds nothing, and then no skill is cast.
		if(skilldragPos == GameManager.Instance.aicharPoint)
			return;
		//높이 지정해줌
		skilldragPos.y = GameManager.Instance.aiTrackCenter;
		// Clears any pending repeat of this method so the skill is not cast twice.
		CancelInvoke ("AITimeAttackSkill");
		skillRoundObj.SetActive(true);
		// The AI side places its ring at aicharPoint minus the target, the reverse of the player's
		// target-minus-hero offset.
		skillRoundObj.transform.localPosition = GameManager.Instance.aicharPoint - skilldragPos;
		
		healcount = 0;
		SetHeal ();
		GameManager.Instance.petMng.skilldragObj.transform.localPosition = skilldragPos;
		GameManager.Instance.petMng.skilldragObj.transform.localScale = Vector3.one;
		GameManager.Instance.petMng.ResetSkillPosList();
		
		for(int a=0; a<13; a++)
		{
			autoRandPos[a] = UnityEngine.Random.Range(0, GameManager.Instance.petMng.skillPosList.Count);
			for(int b=0; b<a; b++)
			{
				if(autoRandPos[b] == autoRandPos[a])
				{
					a --;
					break;
				}
			}
		}
		
		StartCoroutine("Rain");
		
		time = 0;
		skilldrag = false;
		timeattack = false;
	}
	
	/// <summary>
	/// Drops one zero-power meteo every 0.3 s at the next of the 13 chosen positions, wrapping back
	/// to the first. The tenth SetHeal tick stops it about 9 s in, after roughly thirty drops.
	/// </summary>
	IEnumerator Rain()
	{
		int rainindex = 0;
		AudioManager.Instance.Play (53, false, "effect", 1);
		while(true)
		{
			if(GameManager.Instance.GetGameFinish())
				break;
			
			AudioManager.Instance.Play (53, false, "effect", 1);
			bulletNum = GameManager.Instance.bulletMng.ActiveBullet("meteo");
			if(bulletNum != -1)
			{
				bulletMeteo = GameManager.Instance.bulletMng.GetBulletMeteo(bulletNum);
				bulletMeteo.Init(elemental, attackType, null, GameManager.Instance.petMng.skillPosList[autoRandPos[rainindex]], Vector3.zero, GameManager.Instance.GetAtlas("char"), "rain_", 3, 0.04f, true, false, false);
				bulletMeteo.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_airraid_", 11, 0.03f, 1, true);
				bulletMeteo.SetScale("under", 0.5f);
				bulletMeteo.SetMeteo("rain", 0);
				bulletMeteo.SetAI(isAI);
				if(isAI)
				{
					bulletMeteo.SetTargetInfo(bulletNum, "AIPlayer", "MonsterShadow", true, 0, string.Empty, 0, 0);
				}
				else
				{
					bulletMeteo.SetTargetInfo(bulletNum, "Player", "SolidierShadow", true, 0, string.Empty, 0, 0);
				}
				bulletMeteo.SetEgnoreGate();
			}
			
			rainindex ++;
			if(rainindex >= autoRandPos.Length)
			{
				rainindex = 0;
			}
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	/// <summary>
	/// Applies a heal of 20% of power per tick, then reschedules itself one second later. The tenth
	/// call, about 9 s after the first, ends the rain and the skill.
	/// </summary>
	void SetHeal()
	{
		heroskill.SetBuff (isAI, "heal");
		heroskill.SetHeal (power * 0.2f);
		heroskill.StartBuff ();
		healcount ++;
		if(healcount >= 10)
		{
			StopCoroutine("Rain");
			SkillObjDisable();
		}
		else
		{
			Invoke("SetHeal", 1);
		}
	}
	
	void SkillObjDisable()
	{
		heroskill.FinishBuff ();
		skillRoundObj.SetActive(false);
		// Clearing skilling lets SkillClick start a new skill.
		skilling = false;
	}
	
	void ClickAttack()
	{

		// The long-press check below runs on this press only when it did not start over a blocking
		// UI or world object.
		if(state != HeroState.COLLECT) //수집 차단
		{
			if(Input.GetMouseButtonDown(0) && !press)
			{
				// 오브젝트가 클릭위치아래에 있는지.
				ray = GameManager.Instance.uiCamera.ScreenPointToRay(Input.mousePosition);
				hit = Physics.RaycastAll(ray);
				for(int a=0; a<hit.Length; a++)
				{
					// A press that lands on any of these tags sets noClickOtherObj, which
					// suppresses both the long press and the click attack until release.
					if(hit[a].collider.CompareTag("SoulStone") || hit[a].collider.CompareTag("MagicEffect") || hit[a].collider.CompareTag("ElementSkillUI") || hit[a].collider.CompareTag("DontTouch"))
					{
						noClickOtherObj = true;
					}
				}
				ray = GameManager.Instance.mainCamera.ScreenPointToRay(Input.mousePosition);
				hit = Physics.RaycastAll(ray);
				for(int a=0; a<hit.Length; a++)
				{
					if(hit[a].collider.CompareTag("DontTouch"))
					{
						noClickOtherObj = true;
					}
				}
				
				if(GameManager.Instance.dontTouch)
				{
					noClickOtherObj = true;
				}
				
				press = true;
				pressTime = 0;
			}
		}
		//수집 느낌표 클릭
		if(Input.GetMouseButton(0) && press)
		{
			if(!pressNewClick && !noClickOtherObj)  // 수집 후 수집누르고 바로 클릭 차단
			{
				if(GameManager.Instance.isScroll)
				{
					pressNewClick = false;
				}
				if(DataBase.Instance.selectstage != "aibattle")
				{
					pressTime += RealTime.deltaTime;
					// Holding for 0.3 s starts a form change when nothing else is blocking it.
					// From red, or from white while isHealty, COLLECT begins; CancleRed only acts
					// when red, so from white the COLLECT leads to SHOOT and red form.
					if(pressTime >= 0.3f && !GameManager.Instance.petMng.skilldragObj.activeSelf && state != HeroState.COLLECT && state != HeroState.SHOOT 
					   && !GameManager.Instance.dontTouch && !GameManager.Instance.isScroll && DataBase.Instance.selectstage != "aibattle")
					{
						
						pressNewClick = true;
						if(isRed)
						{
							CancelInvoke("CancleRed");
							ChangeState(HeroState.COLLECT);
							CancleRed();
						}
						else if(isHealty)
						{
							CancelInvoke("CancleRed");
							ChangeState(HeroState.COLLECT);
							CancleRed();
						}
						else
						{
							// Otherwise the hero is white with power still halved, and only a
							// warning is shown.
							GameManager.Instance.SetWarningLabel(Language.Instance.GetText(120));
						}
						
						
					}
				}
				
			}
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			// Releasing during a normal COLLECT aborts it and destroys its sound; an exit-from-red
			// COLLECT keeps going.
			if(!isCancleing && state == HeroState.COLLECT)
			{
				if(collectSound != null)
					Destroy(collectSound.gameObject);
				ChangeState(HeroState.IDLE);
			}
			else if(state == HeroState.IDLE && attackLife)
			{
				if(!pressNewClick && !noClickOtherObj) // 이동마우스 누른후 클릭, 스크롤 차단
				{
					if(!GameManager.Instance.isScroll)
					{
						//끝난후 초기화
						pressTime = 0;
						
						pos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
						
						mousePoint.position = pos;
						attackPos = mousePoint.localPosition;
						
						// Only points at or to the right of the hero start an attack.
						if(pos.x >= trans.position.x)
						{
							attackLife = false;
							angle = DataBase.Instance.GetAngle (trans.position, pos);
							//마우스포지션이 사거리보다 멀리있을때 사거리중심으로 바꿈
							//마우스포지션이 사거리보다 멀리때만
							//캐릭터에서 멀리있을때만 빨간색이니까 적위치는 안봐도됨
							if(isRed)
							{
								// A red target farther than range is moved onto the circle of
								// radius range around the hero at the same angle. For example,
								// with angle 0 and range 300 it lands 300 units to the right of
								// the hero.
								if(Vector2.Distance (GameManager.Instance.charPoint, attackPos) > range)
								{
									attackPos = new Vector3(trans.localPosition.x + Mathf.Cos(angle/180f*3.14f) * range, trans.localPosition.y + Mathf.Sin(angle/180f*3.14f) * range, 0);
								}
							}
							
							GameManager.Instance.SetHeroAttackPos(mousePoint.localPosition);
							ChangeState(HeroState.ATTACK);
							// attackLife was cleared above, and attackTrue is scheduled
							// attackSpeed seconds later.
							Invoke("attackTrue", attackSpeed);
						}
					}
					
				}

			}
			
			
			
			// Every release clears the scroll, block and press flags, whatever state the hero is
			// in.
			GameManager.Instance.isScroll = false;
			
			noClickOtherObj = false;
			press = false;
			pressNewClick = false;
		}
	}
	
	void AutoAttack()
	{
		// attackok starts true each call; a search that returns its "no target" value turns it
		// off.
		attackok = true;
		
		if(state != HeroState.COLLECT && state != HeroState.SHOOT
		   && attackLife)
		{
			if(isAI)
			{
				//attack범위를 적부대 또는 게이트만
				attackPos = GameManager.Instance.solidierMng.SearchNearSolidierAndGate(GameManager.Instance.aicharPoint, range);
				// The search returns the player's hero point (charPoint) when nothing is in range,
				// so equality with that point means "no target".
				if(attackPos == GameManager.Instance.charPoint)
				{
					attackok = false;
				}
				
			}
			//몬스터
			else
			{
				if(DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity")
				{
					attackPos = MonsterManager.Instance.SearchNearMonster(trans.localPosition, (int)range);
					// The monster search returns Vector3.zero when nothing is in range.
					if(attackPos == Vector3.zero)
					{
						attackok = false;
					}
				}
				else
				{
					attackPos = GameManager.Instance.solidierMng.SearchAISolidier(trans.localPosition, -1, range);
					if(attackPos == GameManager.Instance.aicharPoint)
					{
						attackok = false;
					}
				}
				
			}
			
			if(attackok)
			{
				attackLife = false;
				if(!isRed)
				{
					// In white form the target's z is added to its y before aiming.
					attackPos.y += attackPos.z;
				}
				angle = DataBase.Instance.GetAngle (trans.localPosition, attackPos);
				// The red range clamp applies here only in aibattle and measures distance from
				// aicharPoint.
				if(isRed && DataBase.Instance.selectstage == "aibattle")
				{
					//캐릭터에서 멀리있을때만 빨간색이니까 적위치는 안봐도됨
					if(Vector2.Distance (GameManager.Instance.aicharPoint, attackPos) > range)
					{
						attackPos = new Vector3(trans.localPosition.x + Mathf.Cos(angle/180f*3.14f) * range, trans.localPosition.y + Mathf.Sin(angle/180f*3.14f) * range, 0);
					}
				}
				GameManager.Instance.SetHeroAttackPos(attackPos);
				ChangeState(HeroState.ATTACK);
				Invoke("attackTrue", attackSpeed);
			}
			
		}
		
		// The AI stops here; a player in auto mode still gets the press, long-press and release
		// handling below.
		if(isAI) return;
		
		//click
		if(state != HeroState.COLLECT) //수집 차단
		{
			if(Input.GetMouseButtonDown(0) && !press)
			{
				// 오브젝트가 클릭위치아래에 있는지.
				ray = GameManager.Instance.uiCamera.ScreenPointToRay(Input.mousePosition);
				hit = Physics.RaycastAll(ray);
				for(int a=0; a<hit.Length; a++)
				{
					if(hit[a].collider.CompareTag("SoulStone") || hit[a].collider.CompareTag("MagicEffect") || hit[a].collider.CompareTag("ElementSkillUI") || hit[a].collider.CompareTag("DontTouch"))
					{
						noClickOtherObj = true;
					}
				}
				// This main-camera ray adds the camera transform's local position to the mouse
				// position; it checks the same four tags as the UI ray.
				ray = mainCamera.ScreenPointToRay(Input.mousePosition + mainCameraTrans.localPosition);
				hit = Physics.RaycastAll(ray);
				for(int a=0; a<hit.Length; a++)
				{
					if(hit[a].collider.CompareTag("SoulStone") || hit[a].collider.CompareTag("MagicEffect") || hit[a].collider.CompareTag("ElementSkillUI") || hit[a].collider.CompareTag("DontTouch"))
					{
						noClickOtherObj = true;
					}
				}
				
				if(GameManager.Instance.dontTouch)
				{
					noClickOtherObj = true;
				}
				press = true;
				pressTime = 0;
			}
		}
		//수집 느낌표 클릭
		if(Input.GetMouseButton(0) && press && !pressNewClick && !noClickOtherObj && DataBase.Instance.selectstage != "aibattle")  // 수집 후 수집누르고 바로 클릭 차단
		{
			pressTime += RealTime.deltaTime;
			if(pressTime >= 0.3f && !GameManager.Instance.petMng.skilldragObj.activeSelf && state != HeroState.COLLECT && state != HeroState.SHOOT 
			   && !GameManager.Instance.dontTouch && DataBase.Instance.selectstage != "aibattle")
			{
				
				pressNewClick = true;
				if(isRed)
				{
					CancelInvoke("CancleRed");
					ChangeState(HeroState.COLLECT);
					CancleRed();
				}
				else if(isHealty)
				{
					CancelInvoke("CancleRed");
					ChangeState(HeroState.COLLECT);
					CancleRed();
				}
				else
				{
					GameManager.Instance.SetWarningLabel(Language.Instance.GetText(120));
				}
			}
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			if(!isCancleing && state == HeroState.COLLECT)
			{
				if(collectSound != null)
					Destroy(collectSound.gameObject);
				ChangeState(HeroState.IDLE);
			}
			
			noClickOtherObj = false;
			press = false;
			pressNewClick = false;
		}
		
		
	}
	
	void CancleRed()
	{
		// Only acts in red form. The state is forced to NONE and then COLLECT, so the red collect
		// and shoot frames play and end in white. Power is halved until Healty runs seven seconds
		// later, e.g. 100 drops to 50.
		if(isRed)
		{
			isCancleing = true;
			state = HeroState.NONE;
			ChangeState(HeroState.COLLECT);
			
			isHealty = false;
			power = beforePower * 0.5f;
			Invoke("Healty", 7);
		}
	}
	
	IEnumerator HealtyAnimation()
	{
		
		healtynum = 0;
		// Alternates hpdown_0 and hpdown_1 every 0.2 s until isHealty becomes true.
		while(!isHealty)
		{
			healtyimg.SetSprite("hpdown_" + healtynum);
			yield return new WaitForSeconds(0.2f);
			healtynum ++;
			if(healtynum > 1)
			{
				healtynum = 0;
			}
		}
	}
	
	void Healty()
	{
		healtyimg.gameObject.SetActive(false);
		isHealty = true;
		power = beforePower;
		
		// An AI hero schedules its return to red 30 seconds after recovering.
		if(isAI)
		{
			Invoke("ChangeAIRed", 30f);
		}
	}
	
	void ChangeAIRed()
	{
		// Only starts from white, where COLLECT leads to SHOOT and then red form.
		if(!isRed)
		{
			ChangeState(HeroState.COLLECT);
		}
	}
	
}
