/*
 * Drives a hero that is either player-controlled or AI-controlled. Init pulls stats from game-wide
 * managers and data tables, picks an element that skins the HP and time gauges, and turns the AI
 * copy to face the other way. ChangeState is a state machine that passes each request to a virtual
 * Change* hook that subclasses override; a hook returning true commits the new state and resets
 * the animation frame. Walking, stun, ice and knockback all go through ChangeState and heroMove,
 * which clamps the position, drags pets and camera along, and publishes the hero's x to the game
 * manager. Coroutines animate the hit, stun and ice effects, and OnDisable stops every coroutine
 * on this component.
 */
using UnityEngine;
using System.Collections;

public class BaseHero : MonoBehaviour {

	public HeroState state = HeroState.NONE;//영웅 상태
	public HeroState beforestate;//이전 영웅 상태
	protected float beforeSpriteY;

	public bool attackLife;//공격 판정
	public typeElemental elemental;//자신이 가진 속성

	/// <summary>
	/// Five slots, matching the five bulletdir values 0 to 4 that SelectAttackDir and GetBulletDir
	/// produce.
	/// </summary>
	protected Vector3[] bulletPointList = new Vector3[5];
	protected bool isMoveLife = true;//움직일수 있는가
	public float attackSpeed;//공격포인트에 도달하기까지 걸리는 시간
	public float beforeAttackSpeed;
	protected float angle;//각도
	protected int bulletdir;
	/// <summary>
	/// heroMove never lets the hero's x drop below this x.
	/// </summary>
	public Vector3 beforeCharPoint;//전진할수 있는 한계선
	public Vector3 beforeCharPos;//이전 영웅 위치
	protected AudioSource collectSound;
	protected GameObject skillObj;

	public tk2dSprite sprite;
	public Transform spritetrans;
	public GameObject shadow;
	public GameObject finder;
	public tk2dSprite hiteffect;
	public tk2dSprite stuneffect;
	public tk2dSprite icicleeffect;
	private int effectNum;//이펙트 재생 번호
	protected int aniMaxNum;//루프 애니메이션 프레임 갯수
	protected int aniNum;//이펙트 재생 번호
	protected float loopSpeed;//루프 애니메이션 주기
	protected string aniStr;//재생할 애니메이션명
	
	[HideInInspector]
	public UISprite guage_time;//시간 게이지

	protected bool autoHPSkill;//체력 일정 이하로 떨어지면 사용하는 스킬여부


	public float range;//공격사거리
	public float power;//공격력
	public float beforePower;
	public float attackani;//공격애니메이션 재생시간
	public float def;//방어력
	public float mdef;//마법방어율
	public float cooltime;//쿨타임

	public string attackType;//공격타입 - long/short

	protected Transform mousePoint;//마우스 포인팅 부모
	protected Transform trans;
	
	//마우스 포인트 부분
	protected bool press;
	protected bool pressNewClick;
	protected float pressTime;
	protected bool noClickOtherObj;//다른 개체를 방해 하지 않기 위함
	
	protected Ray ray;
	protected Transform mainCameraTrans;
	protected Camera mainCamera;
	protected Vector3 pos;
	protected float tempf;
	protected Vector3 attackPos;//공격할 위치
	
	protected bool timeattack;
	protected bool beforetimeattack;
	
	protected string heroName;
	
	/// <summary>
	/// Skill gauge in the range 0 to 1, filled by AddTimeGuage or AddAITimeGuage; reaching 1 sets
	/// timeattack.
	/// </summary>
	protected float time;//게이지
	protected float beforetime;
	
	protected bool isAI;
	/// <summary>
	/// False only in the "aibattle" stage, true in every other stage.
	/// </summary>
	protected bool isTimeAttackCheck;
	
	/// <summary>
	/// Result of the last Change* hook that ChangeState ran.
	/// </summary>
	bool isChangeState;

	public virtual void Init(bool _isAI=false)
	{
		isAI = _isAI;
		mainCameraTrans = Camera.main.transform;
		mainCamera = Camera.main;

		trans = transform;
		// Player and AI heroes both start at this spot; the AI branch below changes only the
		// facing, not the position.
		trans.localPosition = new Vector3(-414, -107, 0);//가끔 이상한 구석에 있는것 방지
		
		if(DataBase.Instance.selectstage=="aibattle")
		{
			isTimeAttackCheck = false;
		}else
		{
			isTimeAttackCheck = true;
		}

		// The player branch reads char_* stats and wires UI buttons to this object; the AI branch
		// reads aichar_* stats and sets up the AI HP gauge.
		if(!isAI)
		{
			mousePoint = GameObject.Find("_CHAR_").transform.Find("mousePoint").transform;//마우스 클릭한 곳으로 이동하기 위함
			heroName = SaveLoadManager.Instance.GetSelectChar();

			
			power = GameManager.Instance.char_power;
			range = GameManager.Instance.char_range;
			// Cooldown is looked up by name and level; for a hero at level 3 the key is heroName
			// followed by "_3".
			cooltime = DataBase.Instance.charStatList[heroName+"_"+SaveLoadManager.Instance.GetCharLevel(heroName)].cooltime;
			attackSpeed = GameManager.Instance.char_attackani;
			def = GameManager.Instance.char_def;
			mdef = GameManager.Instance.char_mdef;

			guage_time = GameManager.Instance.fra_guage_time.GetComponent<UISprite>();
			guage_time.fillAmount = 0;
			
			// The skill button sends its messages to this hero, and its collider stays off until
			// AddTimeGuage fills the gauge.
			GameManager.Instance.uiCharSkill.GetComponent<UIButtonMessage>().target = gameObject;	
			GameManager.Instance.uiCharSkill.GetComponent<BoxCollider>().enabled = false;		

			// An element string outside these four cases leaves elemental and the gauge sprites as
			// they were.
			switch(DataBase.Instance.charInfoList[heroName].elemental)
			{
			case "fire":
				elemental = typeElemental.FIRE;
				
				GameManager.Instance.hpGuage.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "hpbar_0";
				
				if(guage_time!=null)
					guage_time.spriteName = "guage_fra";
				break;
			case "earth":
				elemental = typeElemental.EARTH;
				
				GameManager.Instance.hpGuage.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "hpbar_earth";
				
				if(guage_time!=null)
					guage_time.spriteName = "guage_earth";
				break;
			case "water":
				elemental = typeElemental.WATER;
				
				GameManager.Instance.hpGuage.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "hpbar_water";
				
				if(guage_time!=null)
					guage_time.spriteName = "guage_water";
				break;
			case "air":
				elemental = typeElemental.AIR;
				
				GameManager.Instance.hpGuage.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "hpbar_air";
				
				if(guage_time!=null)
					guage_time.spriteName = "guage_air";
				break;
			}
			// Only in the "infinity" stage, every UIButtonMessage on the left and right hero
			// buttons is pointed at this object, so those buttons' messages reach this hero.
			if(DataBase.Instance.selectstage=="infinity")
			{			
				UIButtonMessage[] btnArr =  GameManager.Instance.btn_heroleft.GetComponents<UIButtonMessage>();	
				for(int i=0;i<btnArr.Length;i++)
				{
					btnArr[i].target = gameObject;
				}		
				
				btnArr =  GameManager.Instance.btn_heroright.GetComponents<UIButtonMessage>();	
				for(int i=0;i<btnArr.Length;i++)
				{
					btnArr[i].target = gameObject;
				}		
			}
			
		}else
		{
			heroName = CommonValue.Instance.game_aichar;

			// Rotates 180 degrees about y, so the AI hero faces the opposite way to the player.
			trans.localEulerAngles = Vector2.up*180;
			power = GameManager.Instance.aichar_power;
			range = GameManager.Instance.aichar_range;
			// The AI hero has no cooldown.
			cooltime = 0;
			attackSpeed = GameManager.Instance.aichar_attackani;
			def = GameManager.Instance.aichar_def; 
			mdef = GameManager.Instance.aichar_mdef;

			mousePoint = GameObject.Find("_AICHAR_").transform.Find("mousePoint").transform;//마우스 클릭한 곳으로 이동하기 위함

			GameManager.Instance.aihpGuage.gameObject.SetActive(true);
			GameManager.Instance.aihpGuage.transform.Find("icon").GetComponent<UISprite>().spriteName = "icon_char_"+CommonValue.Instance.game_aichar;
			GameManager.Instance.aihpGuage.Init((int)GameManager.Instance.aichar_maxhp,1,null,gameObject);

			switch(DataBase.Instance.charInfoList[CommonValue.Instance.game_aichar].elemental)
			{
			case "fire":
				elemental = typeElemental.FIRE;
				
				if(guage_time!=null)
					guage_time.spriteName = "guage_fra";
				break;
			case "earth":
				elemental = typeElemental.EARTH;
				
				if(guage_time!=null)
					guage_time.spriteName = "guage_earth";
				break;
			case "water":
				elemental = typeElemental.WATER;
				
				if(guage_time!=null)
					guage_time.spriteName = "guage_water";
				break;
			case "air":
				elemental = typeElemental.AIR;
				
				if(guage_time!=null)
					guage_time.spriteName = "guage_air";
				break;
			}			
		}

		// Read after both branches because heroName is set in either one.
		attackType = DataBase.Instance.charInfoList[heroName].attacktype;//영웅 공격 타입
		// Snapshots of attackSpeed and power, taken after the stats are loaded.
		beforeAttackSpeed = attackSpeed;		
		attackLife = true;
		beforePower = power;
		autoHPSkill = true;
		stuneffect.gameObject.SetActive(false);
		icicleeffect.gameObject.SetActive(false);
		hiteffect.gameObject.SetActive(false);
		// Rest height of the sprite; KnockbackMove snaps the sprite back to it when a knockback
		// ends.
		beforeSpriteY = spritetrans.localPosition.y;
	}

	public virtual void SaveLoad(int _level)
	{
	}

	/*For Debug*/	
	public void SetHp()
	{
		// Debug helper that overwrites HP and power with fixed values, setting power and
		// beforePower together.
		GameManager.Instance.char_hp = 3000;
		GameManager.Instance.char_maxhp = 3000;
		power = 250;
		beforePower = 250;
	}
		
	public void SetPower()
	{
		power = 10000;
		beforePower = 10000;
	}
	//-------------------------------------------		
	
	public virtual void ChangeInit(bool isFriend, int _level)
	{
		// Swaps in the friend's or the selected hero, but the stats still come from the char_*
		// values.
		if(isFriend)
		{
			heroName = CommonValue.Instance.game_friendchar;	
		}else
		{
			heroName = SaveLoadManager.Instance.GetSelectChar();
		}
		

		power = GameManager.Instance.char_power;
		range = GameManager.Instance.char_range;
		cooltime = DataBase.Instance.charStatList[heroName+"_"+SaveLoadManager.Instance.GetCharLevel(heroName)].cooltime;
		attackSpeed = GameManager.Instance.char_attackani;

		// The element comes from GameManager here; the data-table string below only picks the
		// gauge sprites.
		elemental = GameManager.Instance.char_elemental;

		attackLife = true;
		hiteffect.gameObject.SetActive(false);

		// Forcing NONE first lets the IDLE request run even when the hero is already IDLE or DEAD,
		// both of which ChangeState would otherwise refuse.
		state = HeroState.NONE;
		ChangeState(HeroState.IDLE);
	
		switch(DataBase.Instance.charInfoList[heroName].elemental)
		{
		case "fire":
			GameManager.Instance.hpGuage.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "hpbar_0";
				
			if(guage_time!=null)
				guage_time.spriteName = "guage_fra";
			break;
		case "earth":
			GameManager.Instance.hpGuage.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "hpbar_earth";
			
			if(guage_time!=null)
				guage_time.spriteName = "guage_earth";
			break;
		case "water":
			GameManager.Instance.hpGuage.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "hpbar_water";
				
			if(guage_time!=null)
				guage_time.spriteName = "guage_water";
			break;
		case "air":
			GameManager.Instance.hpGuage.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "hpbar_air";
			
			if(guage_time!=null)
				guage_time.spriteName = "guage_air";
			break;
		}
	}

	protected void SetAutoHPSkill()
	{
		autoHPSkill = true;
	}

	void attackTrue()
	{
		attackLife = true;
	}
	
	/// <summary>
	/// A stun, ice or knockback in progress is cut off here and never reaches its ChangeState(IDLE)
	/// step.
	/// </summary>
	protected void OnDisable()
	{
		StopAllCoroutines();
	}
	
	public void StartHit()
	{
		// A hit while the effect is already showing does not restart it.
		if(!hiteffect.gameObject.activeSelf)
		{
			effectNum = 0;		
			hiteffect.gameObject.SetActive(true);
			StartCoroutine("HitAnimation");
		}
	}

	/// <summary>
	/// Does nothing for the "hark" hero, for the AI, or once the gauge is full.
	/// </summary>
	public void AddTimeGuage(float _amount)
	{
		if(heroName=="hark")
			return;
		if(isAI)
			return;
		if(timeattack)
			return;

		time += _amount;
		// Mirrors time onto the gauge; two calls of 0.3 each give a fill of 0.6.
		guage_time.fillAmount = time / 1;
		
		
		// Caps the gauge at 1, starts the skill loop animation and enables the skill button; later
		// calls return early while timeattack stays true.
		if(time>=1)
		{	
			time = 1;
			timeattack = true;

			GameManager.Instance.charSkillLoop.StartAni();
			GameManager.Instance.uiCharSkill.GetComponent<BoxCollider>().enabled = true;
		}
	}

	public virtual void AITimeAttackSkill()
	{
	}

	/// <summary>
	/// Same accumulation as AddTimeGuage but with no UI updates and no isAI check.
	/// </summary>
	public void AddAITimeGuage(float _amount)
	{
		if(heroName=="hark")
			return;
		if(timeattack)
			return;

		time += _amount;

		if(time>=1)
		{	
			time = 1;
			timeattack = true;

		}
	}
	
	/// <summary>
	/// Shows frames hit_0_0 to hit_0_3, one every 0.1 s; after the fourth frame effectNum reaches
	/// 4, so the effect hides and the coroutine stops, about 0.4 s in all.
	/// </summary>
	IEnumerator HitAnimation()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.1f);		
			hiteffect.GetComponent<tk2dSprite>().SetSprite("hit_0_"+effectNum);
									
			effectNum ++;
			
			if(effectNum>3)
			{	
				effectNum = 0;				
				hiteffect.gameObject.SetActive(false);
				StopCoroutine("HitAnimation");
			}
		}
	}

	/// <summary>
	/// The base version only waits one loopSpeed period; subclasses override it.
	/// </summary>
	public virtual IEnumerator LoopAnimation()
	{
		yield return new WaitForSeconds(loopSpeed);		
	}

	/// <summary>
	/// Every Change* hook returns false here, so the base class alone never changes state; a
	/// subclass must override a hook to allow that transition.
	/// </summary>
	public virtual bool ChangeIdle()
	{
		return false;
	}
	
	public virtual bool ChangeAttack()
	{
		return false;
	}
	
	public virtual bool ChangeWalk()
	{
		return false;
	}
		
	public virtual bool ChangeIcicle()
	{
		return false;
	}
	
	public virtual bool ChangeKnockback()
	{
		return false;
	}	

	public virtual bool ChangeShoot()
	{
		return false;
	}

	public virtual bool ChangeCollect()
	{
		return false;
	}
	
	public virtual bool ChangeAirborne()
	{
		return false;
	}	
	

	public virtual bool ChangeStun()
	{
		return false;
	}
	
	public virtual bool ChangeDead()
	{			
		return false;
	}
		
	/// <summary>
	/// Refuses when the object is inactive or the hero is DEAD. Asking for the current state
	/// returns false, so callers that only need the hero to be in a state should check state
	/// instead of the return value.
	/// </summary>
	public virtual bool ChangeState(HeroState _state)
	{
		if(!gameObject.activeSelf)
			return false;
		if(state==HeroState.DEAD)
			return false;

		// Overwritten even when the request is then rejected.
		beforestate = state;

		if(beforestate!=_state)
		{
			isChangeState = false;
			
			switch(_state)
			{
			case HeroState.IDLE:
					isChangeState = ChangeIdle();
				break;
			case HeroState.WALK:
				// While stunned, knocked back or frozen, every request except IDLE and DEAD is
				// dropped. That is why only the IDLE request from SetStun, SetIcicle or
				// KnockbackMove can end those states.
				if(state==HeroState.STUN || state==HeroState.KNOCKBACK || state==HeroState.ICICLE)
					break;

					isChangeState = ChangeWalk();
				break;
			case HeroState.ATTACK:
				if(state==HeroState.STUN || state==HeroState.KNOCKBACK || state==HeroState.ICICLE)
					break;
				
					isChangeState = ChangeAttack();
				break;
			case HeroState.KNOCKBACK:
				if(state==HeroState.STUN || state==HeroState.KNOCKBACK || state==HeroState.ICICLE)
					break;
				
					isChangeState = ChangeKnockback();
				break;
			case HeroState.STUN:
				if(state==HeroState.STUN || state==HeroState.KNOCKBACK || state==HeroState.ICICLE)
					break;
				
					isChangeState = ChangeStun();
				break;					
			case HeroState.ICICLE:
				if(state==HeroState.STUN || state==HeroState.KNOCKBACK || state==HeroState.ICICLE)
					break;
				
					isChangeState = ChangeIcicle();
				break;
			case HeroState.COLLECT:
				if(state==HeroState.STUN || state==HeroState.KNOCKBACK || state==HeroState.ICICLE)
					break;
					
					isChangeState = ChangeCollect();
				break;
			case HeroState.SHOOT:
				if(state==HeroState.STUN || state==HeroState.KNOCKBACK || state==HeroState.ICICLE)
					break;
				
					isChangeState = ChangeShoot();
				break;			
			case HeroState.DEAD:			
					isChangeState = ChangeDead();
				break;
			}	
			
			// Commits only if the hook accepted the change; resetting aniNum starts the new
			// animation at frame 0.
			if(isChangeState)
			{
				aniNum = 0;
				state = _state;
				
				return true;
			}
		}
		
		return false;
	}
	
	protected void SelectAttackDir()
	{
		// In the "infinity" stage, angles from 90 to 270 face the hero left and all others face it
		// right.
		if(DataBase.Instance.selectstage=="infinity")
		{
			if(angle>=90 && angle<=270)
			{	
				trans.localEulerAngles = Vector3.up*180;
			}else
			{
				trans.localEulerAngles = Vector3.up*0;
			}
		}
		
		// Folds the angle into (-180, 180] and keeps it there. For example, 350 becomes -10, which
		// falls in the middle band and gives "90" with bulletdir 2.
		if(angle>180)
			angle -=360;
		
		// Bands: above 45 gives "30" and 4; 15 to 45 gives "60" and 3; -15 to 15 gives "90" and 2;
		// -45 to -15 gives "120" and 1; -45 or below gives "150" and 0.
		if(angle>-15 && angle<=15)
		{
			aniStr = "90";	
			bulletdir = 2;
		}else if(angle>15 && angle<=45)
		{
			aniStr = "60";	
			bulletdir = 3;
		}else if(angle>45)
		{
			aniStr = "30";	
			bulletdir = 4;
		}
		else if(angle>-45 && angle<=-15)
		{			
			aniStr = "120";		
			bulletdir = 1;
		}else if(angle<=-45)
		{
			aniStr = "150";
			bulletdir = 0;
		}
	}

	/// <summary>
	/// Same angle bands and in-place folding as SelectAttackDir, but it returns only the bullet
	/// direction, with no animation name and no change of facing.
	/// </summary>
	protected int GetBulletDir()
	{
	if(angle>180)
			angle -=360;
		
		if(angle>-15 && angle<=15)
		{
			return 2;
		}else if(angle>15 && angle<=45)
		{
			return 3;	
		}else if(angle>45)
		{
			return 4;	
		}
		else if(angle>-45 && angle<=-15)
		{			
			return 1;
		}else if(angle<=-45)
		{
			return 0;
		}

		return 0;
	}

	/// <summary>
	/// Set true by HeroBtnOver_* and false by HeroBtnOut_*.
	/// </summary>
	protected bool leftmove_on;
	protected bool rightmove_on;
	protected void HeroBtnOver_Left()
	{
		leftmove_on = true;
	}

	protected void HeroBtnOver_Right()
	{
		rightmove_on = true;
	}

	protected void HeroBtnOut_Left()
	{
		leftmove_on = false;
	}

	protected void HeroBtnOut_Right()
	{
		rightmove_on = false;
	}

	protected void HeroLeft()
	{	
		ChangeState(HeroState.WALK);
		
		// Checks state rather than ChangeState's result, because asking for WALK while already
		// walking returns false.
		if(state == HeroState.WALK)
		{	
			trans.localEulerAngles = Vector3.up*180;
			movepos = trans.localPosition;
		
			// Moves 80 units per second, scaled by gameTimeScale; at 60 fps and scale 1 that is
			// about 1.33 units per frame.
			movepos.x -= 80*Time.deltaTime*GameManager.Instance.gameTimeScale;
			
			// The step is blocked if any alive monster stands left of the new x and less than 60
			// units from it.
			for(int i=0;i<MonsterManager.Instance.AliveMonsterTransformList.Count;i++)
			{
				if(MonsterManager.Instance.AliveMonsterTransformList[i].localPosition.x < movepos.x)
				{
					if(MonsterManager.Instance.AliveMonsterTransformList[i].localPosition.x+60>movepos.x)
					{
						return;
					}
				}	
			}
			
			
			heroMove(movepos);
		}	
	}

	Vector3 movepos;
	protected void HeroRight()
	{
		ChangeState(HeroState.WALK);
	
		if(state == HeroState.WALK)
		{
			trans.localEulerAngles = Vector3.up*0;
			movepos = trans.localPosition;
			
			movepos.x += 80*Time.deltaTime*GameManager.Instance.gameTimeScale;
			
			for(int i=0;i<MonsterManager.Instance.AliveMonsterList.Count;i++)
			{
				// Mirrors HeroLeft: the step is blocked if a monster lies right of the new x and
				// less than 60 units from it.
				if(MonsterManager.Instance.AliveMonsterTransformList[i].localPosition.x-60 < movepos.x)
				{
					if(MonsterManager.Instance.AliveMonsterTransformList[i].localPosition.x>movepos.x)
					{
						return;
					}
				}	
			}

			// Unless the finish gate's life entry equals 1, the hero cannot come within 60 units
			// of that gate.
			if(GameManager.Instance.aigateLife[GameManager.Instance.infinity_finishgate]!=1)
			{
				if(movepos.x+60 > GameManager.Instance.aigateObj[GameManager.Instance.infinity_finishgate].transform.localPosition.x)
				{
					return;
				}
			}
			
			
			heroMove(movepos);
		}
	
	}


	/// <summary>
	/// Faces right and requests IDLE.
	/// </summary>
	protected void HeroUp()
	{
		trans.localEulerAngles = Vector3.up*0;
		ChangeState(HeroState.IDLE);
	}


	Vector3 campos = Vector3.zero;
	public void heroMove(Vector3 _movepos)
	{
		// Clamps x to the advance limit; y and z are taken from _movepos unchanged.
		if(_movepos.x < beforeCharPoint.x)
		{
			_movepos.x = beforeCharPoint.x;
		}

		trans.localPosition = _movepos;		

		// Both pet houses trail 80 units behind the hero at fixed heights of 45 and -165.
		GameManager.Instance.petMng.petHouseTrans[0].localPosition = new Vector3(_movepos.x-80, 45,0);
		GameManager.Instance.petMng.petHouseTrans[1].localPosition = new Vector3(_movepos.x-80, -165,0);
			
		GameManager.Instance.petMng.SetPetTrans();
		
		// campos y and z stay at zero; only x follows the hero, clamped to the range 0 to maxX, so
		// a hero at x = -30 puts the camera at 0.
		campos.x = _movepos.x;
		
		if(campos.x<0)
		{
			campos.x = 0;
		}
		if(campos.x > GameManager.Instance.dragMng.maxX)
		{
			campos.x = GameManager.Instance.dragMng.maxX;
		}
		
		GameManager.Instance.gameCameraTrans.localPosition = campos;
		GameManager.Instance.dragMng.trans.localPosition = campos;

		GameManager.Instance.charPoint.x = trans.localPosition.x;
		GameManager.Instance.charPoint.y = 0;
	}



	public void StartStun(float time)
	{
		// The stun timer starts only if the transition is accepted, so a stun that arrives during
		// another stun, a knockback or ice is dropped rather than extended.
		if(ChangeState(HeroState.STUN))
		{
			StartCoroutine(SetStun(time));
		}
	}
	int stunNum;
	/// <summary>
	/// After the given time it hides the effect and returns to IDLE, which ChangeState allows out
	/// of STUN.
	/// </summary>
	IEnumerator SetStun(float time)
	{
		StartCoroutine("StunEffect");
		yield return new WaitForSeconds(time);		
		StopCoroutine("StunEffect");
		stuneffect.gameObject.SetActive(false);
		ChangeState(HeroState.IDLE);
	}


	/// <summary>
	/// Cycles stun_0 to stun_2 every 0.05 s, drawn one sorting order above the hero, until SetStun
	/// stops it.
	/// </summary>
	IEnumerator StunEffect()
	{
		stunNum = 0;
		stuneffect.gameObject.SetActive(true);

		while(true)
		{
			stuneffect.SetSprite("stun_"+stunNum);
			stuneffect.SortingOrder = sprite.SortingOrder + 1;
			yield return new WaitForSeconds(0.05f);
			stunNum ++;
			
			if(stunNum>2)
			{
				stunNum = 0;
			}
		}
	}

	public void StartIcicle(float _time)
	{
		if(ChangeState(HeroState.ICICLE))
		{
			StartCoroutine(SetIcicle(_time));
		}
	}
	
	/// <summary>
	/// Waits for IcicleEffect to finish before hiding the effect and requesting IDLE.
	/// </summary>
	IEnumerator SetIcicle(float _time)
	{
		yield return StartCoroutine(IcicleEffect(_time));
		icicleeffect.gameObject.SetActive(false);

		ChangeState(HeroState.IDLE);
	}
		
	int icicleNum;
	/// <summary>
	/// Plays ice_0 to ice_2 once, which takes 0.15 s, then holds the last frame for _time, so a
	/// freeze lasts about _time plus 0.15 s.
	/// </summary>
	IEnumerator IcicleEffect(float _time)
	{
		icicleNum = 0;
		icicleeffect.gameObject.SetActive(true);
		
		while(true)
		{
			icicleeffect.SetSprite("ice_"+icicleNum);
			icicleeffect.SortingOrder = sprite.SortingOrder + 1;
			yield return new WaitForSeconds(0.05f);
			icicleNum ++;
			
			if(icicleNum==3)
			{
				yield return new WaitForSeconds(_time);
				icicleeffect.gameObject.SetActive(false);
				break;
			}
		}
	}

	bool isknockAir;
	float knockbackSpeed;
	/// <summary>
	/// Each 0.01 s step raises the sprite by 8 times knockaccel. knockaccel starts at 2 and drops
	/// by 0.2 per step, so the sprite rises, then falls, and the knockback ends once knockaccel
	/// reaches -2, about 20 steps later.
	/// </summary>
	float knockbackupspeed = 8.0f;
	float knockaccel = 2.0f;
	float knockmaxaccel = 2.0f;
	float knockaccelSpeed = 0.2f;
	Vector3 knockAirPos;
	Vector3 knockPos;

	/// <summary>
	/// The knockback coroutine starts only if ChangeState accepts KNOCKBACK; isAir adds the
	/// vertical arc to the sideways push.
	/// </summary>
	public void SetKnockback(bool isAir, float _knockspeed)
	{
		if(isAir)
		{
			if(ChangeState(HeroState.KNOCKBACK))
			{
				isknockAir = isAir;
				knockbackSpeed = _knockspeed;		
				StartCoroutine("KnockbackMove");	
			}
		}else
		{
			if(ChangeState(HeroState.KNOCKBACK))
			{
				isknockAir = isAir;
				knockbackSpeed = _knockspeed;		
				StartCoroutine("KnockbackMove");	
			}
		}
	}
	
	IEnumerator KnockbackMove()
	{
		knockPos = trans.localPosition;
		
		while(true)
		{
			// The push is knockbackSpeed units per step, not scaled by time, and it goes through
			// heroMove, so the clamp, pets and camera all follow.
			if(knockbackSpeed!=0)
			{
				knockPos = trans.localPosition;

				knockPos.x += knockbackSpeed;
				
				heroMove(knockPos);
			}
			
			if(isknockAir)
			{
				knockAirPos = spritetrans.localPosition;
				
				knockAirPos.y += knockbackupspeed*knockaccel;
				
				spritetrans.localPosition = knockAirPos;
			}
			
			//떨어지는 속도 가급적 느리게
			if(knockaccel<=-knockmaxaccel)
			{
				// knockaccel is a field, so it is reset to 2 here for the next knockback; the
				// sprite snaps back to its rest height.
				knockaccel = knockmaxaccel;
				knockAirPos.y = beforeSpriteY;
				spritetrans.localPosition = knockAirPos;
				
				//넉백 종료
				ChangeState(HeroState.IDLE);
				break;
			}
			
			knockaccel -= knockaccelSpeed;

			yield return new WaitForSeconds(0.01f);
			
		}
	}

	/// <summary>
	/// ChangeState has no case for NONE or AIRBONE, so requests for either state always return
	/// false.
	/// </summary>
	public enum HeroState
	{
		NONE = 0,
		IDLE = 1,
		ATTACK = 2,
		DEAD = 3,
		WALK = 4,
		STUN = 5,
		KNOCKBACK = 6,
		ICICLE = 7,
		AIRBONE = 8,
		COLLECT = 9,
		SHOOT = 10,
	}
}
