/*
 * A pooled projectile for the world battle. BaseInit caches the collider and the three child
 * sprites once, and then hides the object. For each shot, the owner calls SetMenuMng, SetShooter,
 * SetEnemy, Init and SetTargetInfo, plus any optional setters, so that the bullet's flags, target
 * rules and looks are fresh. A trigger contact is first matched against targetType. It then deals
 * damage, with rune-based reduction, to a WorldBattle_Building or a WorldBattle_Character and
 * applies any extra effect. HitCheck then either starts a follow-up "under" or "boom" frame
 * animation or returns the bullet to the manager through Destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
//월드배틀 총알
public class WorldBattle_Bullet_Base : MonoBehaviour {
	//이 총알 위치 저장.
	public Transform trans;

	//총알이 처음 위치했던 곳
	protected Vector3 InitTargetPos;
	//총알 시작위치, 목표위치
	protected Vector3 InitStartPos;

    /// <summary>
    /// These are the children named "sprite", "under" and "boom". "sprite" is the flying body;
    /// "under" and "boom" are follow-up animations stepped by Animation_Under and Animation_Boom.
    /// </summary>
    protected tk2dSprite sprite_sprite;
    protected tk2dSprite sprite_boom;
    protected tk2dSprite sprite_under;

    /// <summary>
    /// This is the base frame name. Animated bullets append the frame index, so "shot" at aniNum 0
    /// is shown as "shot0".
    /// </summary>
    protected string spriteName;
	//그림 번호.
	protected int aniNum;
	//그림 총 갯수.
	protected int aniMaxNum;
	//그림 루프 타임.
	protected float aniLoopTime;
	//그림 한번만 돌기.
	protected bool aniOnceLoop;
	//발사 각도
	protected float angle;

	//이 총알이 적용되는 파워. 처음 들어온 파워 별도 저장.
	protected float beforePower;
	//이 총알이 적용되는 파워.
	protected float power;
	//이 총알 스피드.
	protected float speed;
	/// <summary>
	/// BaseUpdate restores speed to this value whenever Time.timeScale is back to 1. Init and
	/// SetSpeed always write both values together, so the restore point is the last speed chosen.
	/// </summary>
	protected float beforeSpeed;

	//장판이펙트인지
	protected bool isScope;
	//맞았을때 destroy할건지
	public bool isHit;

	//이 총알 속성
	public typeElemental elemental;

	//오브젝트 제거될건지 체크.
	protected bool deathless;

	//어떤 타입이 쏜 총알인지. building, unit
	protected string whosType;

	//몇번 플레이어가 쐈는지.
	public string targetType;

	//내가 땅인지, 유닛인지 체크
	protected string bulletType;
	//특수이펙트 체크. 추가옵션임
	public string effectState;

	//특수이펙트 체크. 추가옵션임
	//이부분은 유지되는 시간
	protected float continuetime;
	//이부분은 특성별로 상이하게 추가되는 값입니다. 특성별로 지정해주세요
	protected float continuepower;
	//대미지를 줄수있는 총알일경우 사용됨. 얼음
	protected float continuedamage;

	//쏜 총알 본인 콜라이더
	protected BoxCollider thisCollider;

	//최대 구해서 이만큼 움직이면 destroy. 현재 체력은 진행한 거리로 나타낸다.
	public float moverange;
	/// <summary>
	/// Init resets this to 0. It also sets moverange to 10000, or to the shooter unit's range when
	/// SetShooter stored a unit.
	/// </summary>
	public float movenow;

	//이펙트 충돌시 충돌한 테이블을 주기위해 사용
	public GameObject colObj;

	//어떤 형태로 공격하는지
	//적은 건물 타입도 가능해서 따로만듦
	//colObj 태그 안쓰고 콜라이더 태그로만 체크해서 j
	public string enemyType;
	/// <summary>
	/// This comes from the shoot type given to SetShooter. Only "building" together with a non-null
	/// building selects the building shooter.
	/// </summary>
	public string myType;

	//적 정보 저장
	//타겟팅 엘리멘탈과, 타겟 포지션 알아야함
	//적 건물
	public GameObject enemyBuild;
	//적 유닛
	public GameObject enemyUnit;

	//내 종족 정보
	//이건 안의 값을 바로 사용하진 않고, 적 종족에게 대미지 줄때 사용
	//내 건물 정보
	public GameObject myBuild;
	//내 유닛
	public GameObject myUnit;

	//적 트랜스폼
	//instantiate로 만든건 제거될수 있기때문에 타겟으로 넣어놔봤자 처음값으로 고정이됨. 이동시 따라갈수 있도록 트랜스폼 별도 저장
	public Transform enemyUnitTrans;
	/// <summary>
	/// SetEnemy clears these and refills them on every call, so a reused bullet never keeps the
	/// previous shot's target components.
	/// </summary>
	public Transform enemyBuildTrans;
	public WorldBattle_Building enemyBuildScript;
	public WorldBattle_Building myBuildScript;
	public WorldBattle_Character enemyUnitScript;
	public WorldBattle_Character myUnitScript;

	//유닛이 타겟일시 방향값 저장
	protected Vector3 enemyBuildPos;
	//유닛크기 보정
	protected float enemyUnitHeight;

	/// <summary>
	/// This is a chance from 0 to 1, compared with Random.Range(0,1) on each hit. With 0.25, about
	/// one hit in four applies the same damage a second time.
	/// </summary>
	private float doubleAttackPer;

	/// <summary>
	/// This is the fraction of power healed back to the shooter unit per hit. For example, power
	/// 200 at 0.1 heals 20. A building shooter gets nothing, since healing needs myUnitScript.
	/// </summary>
	private float bloodPer;

	//체력퍼로 총알 대미지 계산
	private bool isHpPer;

	//밑에놈 밑에놈 밑에놈
	protected bool playUnder;
	/// <summary>
	/// SetUnder or SetBoom raise these when the animation is not deferred to a collision. Either
	/// flag keeps HitCheck from returning the bullet after a hit.
	/// </summary>
	protected bool playBoom;

	//밑,폭발 다음꺼로 넘어가는거 있는지. 있다면 바로 play로 변경하고 부모에서 컬라이더 체크 돌림
	protected bool colNextUnder;
	/// <summary>
	/// These are set through Init. On a hit, the body is hidden, movement stops, and the under or
	/// boom animation starts instead of pooling the bullet. Under wins when both are set.
	/// </summary>
	protected bool colNextBoom;

	//어떤 슈터건지. 나중에 무슨 슈터인지 체크해서 이펙트 표시할지 말지 확인하기 위해서.
	public int myNum;

	//몹 쏘는 슈터 분류
	public bool callInit;
    //몹 쏘는 슈터 분류
    string attackType;

	/// <summary>
	/// These are cached in BaseInit and used by SetRotate and the position setters.
	/// </summary>
	public Transform trans_sprite;
	public Transform trans_under;
    public Transform trans_boom;

    /// <summary>
    /// This decides what happens when the follow-up animation passes its last frame. True returns
    /// the bullet through Destroy; false only hides that sprite.
    /// </summary>
    bool finishUnder;
    bool finishBoom;

	/// <summary>
	/// Destroy hands the bullet to this manager's bulletMng. SetMenuMng must therefore run before
	/// anything can reach Destroy.
	/// </summary>
	protected WorldBattle_Manager menuMng;
	//장판형 총알이면서 히트수가 있는 총알이라면
	//3타를때릴수 있는 장판형 화염방사기
	private bool isScopeCount;
	//최대 몇번때리나
	private int maxScopeCount;
	//현재 때린 횟수
	private int nowScopeCount;

	/// <summary>
	/// SetOpenCollider sets this, and Init clears it.
	/// </summary>
	protected bool opencol;

	/// <summary>
	/// This is the current frame index of each follow-up animation. SetUnder/SetBoom and
	/// Start_Under/Start_Boom restart it at 0.
	/// </summary>
	private int underNum;
	private int boomNum;

	/// <summary>
	/// This is the last frame index. An under value of -1 means one static sprite with no suffix
	/// and no frame coroutine.
	/// </summary>
	private int underMaxNum;
	private int boomMaxNum;

	/// <summary>
	/// This is the frame at which the collider turns on. It stays on for that frame and the next
	/// one, and is off otherwise; -1 leaves the collider alone. For example, 3 enables frames 3 and
	/// 4.
	/// </summary>
	private int underColNum;
	private int boomColNum;

	/// <summary>
	/// Seconds each frame stays visible before the index moves on.
	/// </summary>
	private float underLoopTime;
	private float boomLoopTime;

	private string underName;
	private string boomName;

	//총알이 닿는 종족 체크
	protected string realTargetType;
	/// <summary>
	/// This is a working copy for one contact. OnTriggerEnter resets it to realTargetType and
	/// replaces it with the collider tag when that tag fits targetType. A hit is processed only
	/// when the copy equals the tag.
	/// </summary>
	protected string tempTargetType;
	protected int bulletNum;

	private int rand;
	private float randf;
	/// <summary>
	/// Damage reduction built up during one contact. Rune lookups subtract from it and the shield
	/// rune adds to it. The result goes to the character's SetHp.
	/// </summary>
	private float temppower;
	private float tempreduce;
	/// <summary>
	/// The setters or a matching effectState set these on contact. Only Init clears them.
	/// </summary>
	private bool egnoredef;
	private bool egnoremdef;
	WorldBattle_Character tempchar;

    protected bool callUnderCol;
	/// <summary>
	/// A hit that starts a follow-up animation clears this, and so does Destroy. SetMove writes it
	/// directly.
	/// </summary>
	public bool move = true;

	public void SetMenuMng(WorldBattle_Manager _mng)
	{
		menuMng = _mng;
	}

	/// <summary>
	/// Clears both shooter references first, then stores either the building or the unit. A
	/// "building" type with a null building falls through to the unit branch; with both null, no
	/// shooter is kept. Call this before Init, which reads myUnit to pick moverange.
	/// </summary>
	public void SetShooter(string _shootType, WorldBattle_Building _myBuild, WorldBattle_Character _myUnit)
	{
		myBuildScript = null;
        myUnitScript  = null;

        myBuild       = null;
        myUnit        = null;

        myType        = _shootType;

		if (_shootType == "building" && _myBuild != null)
		{
			myBuild       = _myBuild.gameObject;
            myBuildScript = _myBuild;
		}
		else if (_myUnit != null)
		{
			myUnit       = _myUnit.gameObject;
            myUnitScript = _myUnit;
		}
	}

    //유닛일시 초기화 다른 정보를 보내므로 유닛&건물 리스트 넣어서 검색
    public void SetEnemy(string _enemyType, GameObject _enemyBuild, GameObject _enemyUnit)
    {
		// The objects are stored as given, and component and transform lookups run only for
		// non-null ones. A given building must carry WorldBattle_Building and a unit must carry
		// WorldBattle_Character, because the lookup result is used at once.
		enemyType    = _enemyType;

        enemyUnit    = _enemyUnit;
		enemyBuild   = _enemyBuild;

        enemyUnitTrans  = null;
        enemyBuildTrans = null;

        enemyBuildScript  = null;
        enemyUnitScript   = null;

		if (enemyBuild != null)
		{
			enemyBuildScript  	 = enemyBuild.GetComponent<WorldBattle_Building>();
			enemyBuildTrans   	 = enemyBuild.transform;
			// This center is taken once, when the target is set, and is not tracked afterwards.
			enemyBuildPos     	 = enemyBuildScript.GetWorldCenterPos();
		}

		if (enemyUnit != null)
		{
			enemyUnitScript   = enemyUnit.GetComponent<WorldBattle_Character>();
			enemyUnitTrans    = enemyUnit.transform;
			// Half the sprite height, so 120 gives 60.
			enemyUnitHeight   = enemyUnitScript.spriteheight/2;
		}
    }


	/// <summary>
	/// Runs once before any Init, which uses the cached collider and sprites without null checks.
	/// The children must be named exactly "sprite", "under" and "boom". The object ends up inactive
	/// until a shot uses it.
	/// </summary>
	protected void BaseInit()
	{
		trans         = transform;

		thisCollider = GetComponent<BoxCollider>();

		sprite_sprite = trans.Find("sprite").GetComponent<tk2dSprite>();
		sprite_under  = trans.Find("under")	.GetComponent<tk2dSprite>();
		sprite_boom   = trans.Find("boom")	.GetComponent<tk2dSprite>();

		trans_sprite   = sprite_sprite.transform;
		trans_under    = sprite_under.transform;
        trans_boom     = sprite_boom.transform;

		gameObject.SetActive(false);
	}


	/// <summary>
	/// Resets every per-shot flag and counter so a reused bullet starts clean. It places the bullet
	/// at the start point, shows only the body sprite, loads its first frame and computes the
	/// firing angle. Defaults are speed 1600 and range 10000; SetSpeed and SetMoveRange called
	/// afterwards replace them.
	/// </summary>
	public virtual void Init(typeElemental elem, string _attacktype, Vector3 _StartPos, Vector3 _TargetPos, 
                                                    tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum, float _aniLoopTime, bool _isOnceLoop, 
                                                    bool _colNextUnder = false, bool _colNextBoom = false)
	{

        colNextUnder  = _colNextUnder;
        colNextBoom   = _colNextBoom;
		attackType 	  = _attacktype;

		// The tag is rewritten on every shot because SetTag can change it between uses.
		tag 		  	= "Bullet";
		InitTargetPos 	= _TargetPos;

		speed = 1600.0f;
		beforeSpeed = speed;

		moverange = 10000;
		movenow = 0;
		// A unit shooter limits travel to its own attack range, for example 500 instead of 10000.
		if(myUnit != null)
		{
			moverange = myUnitScript.range;
		}



        move          = true;
		playUnder     = false;
		playBoom      = false;
		isHit         = false;
		deathless     = false;
		opencol 	  = false;

		egnoredef    = false;
		egnoremdef   = false;

		isHpPer 	 = false;

		isScopeCount = false;
		nowScopeCount = 0;

		doubleAttackPer = 0f;
		bloodPer = 0f;

		thisCollider.enabled = true;

		// Vector3 parameters are copies, so zeroing z only flattens the local values.
		// InitTargetPos was already stored above and keeps the caller's z; the start point and the
		// angle use the flattened positions.
		_StartPos.z  = 0;

		_TargetPos.z = 0;

		trans.localPosition 	   = _StartPos;

		trans.localEulerAngles 	   = Vector3.zero;

		trans.localScale    	   = Vector3.one;

		InitStartPos = _StartPos;

		sprite_sprite.transform.localPosition    = Vector3.zero;
		sprite_sprite.transform.localEulerAngles = Vector3.zero;
		sprite_sprite.transform.localScale 	     = Vector3.one;

		sprite_sprite.color = Color.white;

		sprite_sprite.gameObject.SetActive(true);

		sprite_under.transform.localPosition     = Vector3.zero;
		sprite_under.transform.localEulerAngles  = Vector3.zero;
		sprite_under.transform.localScale 	     = Vector3.one;

		sprite_under.color = Color.white;

		sprite_under.gameObject.SetActive(false);

		sprite_boom.transform.localPosition      = Vector3.zero;
		sprite_boom.transform.localEulerAngles   = Vector3.zero;
		sprite_boom.transform.localScale 	     = Vector3.one;

		sprite_boom.color = Color.white;

		sprite_boom.gameObject.SetActive(false);

		spriteName = _spriteName;

		aniNum 	     = 0;
		aniMaxNum    = _aniMaxNum;
		aniLoopTime  = _aniLoopTime;
		aniOnceLoop  = _isOnceLoop;
		elemental    = elem;

		// "alpha" or a frame count of -1 loads one unsuffixed sprite. Any other case shows frame
		// 0, so "fire" becomes "fire0".
		if (spriteName == "alpha" || aniMaxNum == -1)
		{
			sprite_sprite.SetSprite(_atlas, spriteName);
		}
		else
		{
			sprite_sprite.SetSprite(_atlas, spriteName + aniNum);

		}

		angle = DataBase.Instance.GetAngle (_StartPos,_TargetPos);

		// Marks that Init has run for this bullet.
		callInit = true;

	}

	public void SetMoveRange(float _range)
	{
		moverange = _range;
	}

	public void SetDoubleAttack(float f)
	{
		doubleAttackPer = f;
	}

	public void SetBloodPer(float f)
	{
		bloodPer = f;
	}


	/// <summary>
	/// Recomputes the angle from InitStartPos, so it gives a matching heading only after Init has
	/// stored the start point.
	/// </summary>
	public void SetTargetPos(Vector3 _pos)
	{
		InitTargetPos = _pos;

		angle = DataBase.Instance.GetAngle (InitStartPos,_pos);
	}

	public void SetAngle(float _angle)
	{
		angle = _angle;
	}

	public void SetTag(string _tag)
	{
		tag = _tag;
	}

	/// <summary>
	/// Stores the hit rules for this shot. realTargetType and tempTargetType both start from the
	/// target group name. A "Puddle" effect starts PuddleInvoke after 0.1 s, which then reschedules
	/// itself every second until Destroy calls CancelInvoke.
	/// </summary>
	public void SetTargetInfo(int _num, string _whos, string _target, bool _scope, float _power, string _effectstate, float _conpower, float _time)
	{
		myNum           = _num;
		whosType 		= _whos;
		targetType 		= _target;
		isScope    		= _scope;
		power      		= _power;
		beforePower    	= power;
		effectState		= _effectstate;

		realTargetType  = _target;
		tempTargetType  = _target;

		//부가 능력치. 텍스트나 추가이펙트 사용됨.
		continuepower	= _conpower;
		continuetime	= _time;

		// 장판 효과의 특성을 잔류시간마다 체크하는 기능.
		if(effectState == "Puddle")
		{
			Invoke("PuddleInvoke", .1f);
		}
	}

	/// <summary>
	/// Caps hits for an area bullet. Each matching contact raises nowScopeCount, and HitCheck sets
	/// isHit once the count reaches this limit. For example, 3 stops damage after the third
	/// contact.
	/// </summary>
	public void SetScopeCount(int count)
	{
		isScopeCount    = true;
		maxScopeCount   = count;
	}

	/// <summary>
	/// The three floats replace what SetTargetInfo put in continuepower and continuetime, and also
	/// fill continuedamage. Call this after SetTargetInfo or the values are overwritten.
	/// </summary>
	public void SetIce(bool _state1, bool _state2, float _attackspeed, float _speed, float _time)
	{
		continuepower 	= _attackspeed;
		continuedamage  = _speed;
		continuetime 	= _time;
	}
	public void SetPoison(float _power, float _damage, float _time)
	{
		continuepower 	= _power;
		continuedamage  = _damage;
		continuetime 	= _time;
	}


	/// <summary>
	/// Schedules Destroy by name after the given number of seconds. If the bullet is returned
	/// earlier, Destroy's CancelInvoke drops the pending call.
	/// </summary>
	public void SetDestroy(float time)
	{
		Invoke("Destroy", time);
	}

	/// <summary>
	/// Stops HitCheck from returning the bullet after a hit. Init clears the flag on the next shot.
	/// </summary>
	public void SetDeathless()
	{
		deathless = true;
	}

	public void SetDepth(int _depth)
	{
        sprite_sprite.SortingOrder = _depth;
	}

	public void SetCloseCollider()
	{
		thisCollider.enabled = false;
	}

	/// <summary>
	/// Turns on the collider, sets opencol and clears callUnderCol.
	/// </summary>
	public void SetOpenCollider()
	{
		opencol              = true;
        callUnderCol         = false;
		thisCollider.enabled = true;
	}

	public void SetMove(bool _life)
	{
		move = _life;
	}

	/// <summary>
	/// An empty string applies the rotation to all three sprites. Any other unknown name changes
	/// nothing.
	/// </summary>
	public void SetRotate(string _str, Vector3 _rot)
	{
		switch(_str)
		{
		case "sprite":
			trans_sprite.localEulerAngles = _rot;
			break;
		case "under":
			trans_under.localEulerAngles = _rot;
			break;
		case "boom":
			trans_boom.localEulerAngles = _rot;
			break;
		case "":
				trans_sprite.localEulerAngles = _rot;
				trans_under.localEulerAngles = _rot;
				trans_boom.localEulerAngles = _rot;
			break;
		}
	}

	public void SetScale(float _scale)
	{
		sprite_sprite.transform.localScale = Vector3.one * _scale;
		sprite_under.transform.localScale = Vector3.one * _scale;
		sprite_boom.transform.localScale = Vector3.one * _scale;
	}

	/// <summary>
	/// Same name rules as SetRotate: "" scales all three sprites, and an unknown name does nothing.
	/// </summary>
	public void SetScale(string _str, float _scale)
	{
		switch(_str)
		{
		case "sprite":
				sprite_sprite.transform.localScale = Vector3.one * _scale;
			break;
		case "under":
				sprite_under.transform.localScale = Vector3.one * _scale;
			break;
		case "boom":
				sprite_boom.transform.localScale = Vector3.one * _scale;
			break;
		case "":
				sprite_sprite.transform.localScale = Vector3.one * _scale;
				sprite_under.transform.localScale = Vector3.one * _scale;
				sprite_boom.transform.localScale = Vector3.one * _scale;
			break;
		}
	}

    /// <summary>
    /// Unlike the rotate and scale setters, any name other than the three sprite names falls to
    /// default and tints all three sprites.
    /// </summary>
    public void SetColor(string _str, Color _col)
    {
        switch(_str)
        {
            case "sprite":
                sprite_sprite.color = _col;
                break;
            case "under":
                sprite_under.color  = _col;
                break;
            case "boom":
                sprite_boom.color   = _col;
                break;
            default:
                sprite_sprite.color = _col;
                sprite_under.color  = _col;
                sprite_boom.color   = _col;
            break;
        }   
    }


	/// <summary>
	/// Replaces the local rotation with a turn about Y only. The default of 180 shows the flat
	/// sprite mirrored horizontally; "" applies it to all three.
	/// </summary>
	public void SetTurn(string type="",float _turn = 180)
	{
		switch (type)
		{
			case "sprite":
			sprite_sprite.transform.localEulerAngles = Vector3.up * _turn;

			break;
			case "under":
			sprite_under.transform.localEulerAngles = Vector3.up * _turn;

			break;
			case "boom":
			sprite_boom.transform.localEulerAngles = Vector3.up * _turn;

			break;
			case "":
			sprite_sprite.transform.localEulerAngles = Vector3.up * _turn;
			sprite_under.transform.localEulerAngles = Vector3.up * _turn;
			sprite_boom.transform.localEulerAngles = Vector3.up * _turn;
			break;


		}
	}
	/// <summary>
	/// Applies the same Y-axis turn as SetTurn to the named sprite, or to all three for "".
	/// </summary>
	public void SetUpTurn(string type="",float _turn = 180)
	{
		switch (type)
		{
			case "sprite":
			sprite_sprite.transform.localEulerAngles = Vector3.up * _turn;

			break;
			case "under":
			sprite_under.transform.localEulerAngles = Vector3.up * _turn;

			break;
			case "boom":
			sprite_boom.transform.localEulerAngles = Vector3.up * _turn;

			break;
			case "":
			sprite_sprite.transform.localEulerAngles = Vector3.up * _turn;
			sprite_under.transform.localEulerAngles = Vector3.up * _turn;
			sprite_boom.transform.localEulerAngles = Vector3.up * _turn;
			break;


		}
	}

	/// <summary>
	/// Writes both speed and beforeSpeed, so BaseUpdate restores this value and not the Init
	/// default.
	/// </summary>
	public void SetSpeed(float _speed)
	{
		speed = _speed;
		beforeSpeed = _speed;
	}

	/// <summary>
	/// Replaces any tint with white at the given alpha on all three sprites.
	/// </summary>
	public void SetAlpha(float _alpha)
	{
		sprite_sprite.color = new Color(1.0f,1.0f,1.0f,_alpha);
		sprite_under.color  = new Color(1.0f,1.0f,1.0f,_alpha);
		sprite_boom.color   = new Color(1.0f,1.0f,1.0f,_alpha);
	}

	public void SetCollider(Vector3 center, Vector3 size)
	{
        thisCollider.size   = size;
        thisCollider.center = center;
	}
	public void SetBoomPos(Vector3 _pos)
	{
		trans_boom.localPosition = _pos;
	}
	public void SetSpritePos(Vector3 _pos)
	{
		trans_sprite.localPosition = _pos;
	}

	public void SetUnderPos(Vector3 _pos)
	{
		trans_under.localPosition= _pos;
	}



    public void SetColliderLife(bool _life)
    {
        thisCollider.enabled = _life;
    }


    // Colliders관련 체크

	public void SetUnder(tk2dSpriteCollectionData _atlas ,string _underName, int _underMaxNum, float _underTime, int _colNum, bool _finish)
	{
		// Loads frame 0, or the plain name for "alpha" or -1. Call this after Init, which sets
		// colNextUnder. When the under animation is deferred, playUnder stays false and HitCheck
		// starts it on a hit. Otherwise playUnder is raised, which keeps HitCheck from returning
		// the bullet.
		underNum = 0;
		underName = _underName;
		if(_underMaxNum == -1 || underName == "alpha")
		{
            sprite_under.SetSprite(_atlas, _underName);
		}
		else
		{
			sprite_under.SetSprite(_atlas, _underName + underNum);
		}

		underMaxNum  = _underMaxNum;
		underLoopTime = _underTime;
		underColNum = _colNum;
        finishUnder = _finish;

        if (!colNextUnder)
        {
            playUnder = true;
        }

	}
	/// <summary>
	/// Unlike SetUnder, this always appends the frame index and has no static case. A colNum of -1
	/// leaves the collider alone, and finish defaults to only hiding the sprite.
	/// </summary>
	public void SetBoom(tk2dSpriteCollectionData _atlas ,string _boomName, int _boomMaxNum, float _boomTime, int _colNum = -1, bool _finish = false)
	{
		boomNum = 0;
		boomName = _boomName;

        sprite_boom.SetSprite(_atlas, _boomName + boomNum);

		boomMaxNum = _boomMaxNum;
		boomLoopTime = _boomTime;
		boomColNum = _colNum;
        finishBoom = _finish;

        if (!colNextBoom)
        {
            playBoom = true;
        }
	}

	/// <summary>
	/// Clears the bullet's rotation so the effect shows upright, and shows the under sprite from
	/// frame 0. Frames are stepped only when underMaxNum is not -1; otherwise the single sprite
	/// stays visible.
	/// </summary>
	public virtual void Start_Under()
	{

		trans.localEulerAngles = Vector3.zero;

		sprite_under.gameObject.SetActive(true);

		underNum = 0;

		if(underMaxNum != -1)
		{
			StartCoroutine("Animation_Under");
		}


	}

	/// <summary>
	/// Any time scale other than 1 caps speed at 1200, so 1600 drops to 1200. Back at scale 1,
	/// speed returns to beforeSpeed.
	/// </summary>
	public void BaseUpdate()
	{
		if(Time.timeScale == 1)
		{
			speed = beforeSpeed;
		}
		else
		{
			if(speed > 1200)
				speed = 1200;
		}
	}

	/// <summary>
	/// Shows each frame for underLoopTime, then advances. With underMaxNum 3, frames 0 to 3 are
	/// shown; after the fourth wait the index becomes 4, which ends the loop.
	/// </summary>
	IEnumerator Animation_Under()
	{
		while(true)
		{
			if(underName == "alpha")
				sprite_under.SetSprite(underName);
			else
				sprite_under.SetSprite(underName + underNum);

			yield return new WaitForSeconds (underLoopTime);
			underNum++;

			if(underNum > underMaxNum)
			{
				StopCoroutine("Animation_Under");

                // At the end, the bullet either goes back to the manager or only the under sprite
                // is hidden while the bullet lives on.
                if (finishUnder)
                {
                    Destroy();
                }
                else
                {
				    sprite_under.gameObject.SetActive(false);
                }
				break;
			}
			else
			{
				// The check runs after the index advances. With underColNum 2, the collider turns
				// on when the index reaches 2, stays on for 3, and turns off from 4.
				if(underColNum != -1)
				{
					//반드시 해당 프레임에서 죽어서 여러개가 안때려지는 이슈발생.
					if(underNum >= underColNum && underNum <= underColNum + 1)
						thisCollider.enabled = true;
					else
						thisCollider.enabled = false;
				}
			}
		}


	}

	//초기 boomNum은 0부터 실행
	public virtual void Start_Boom()
	{
		// Resets rotation and restarts boom at frame 0. The sorting order puts lower bullets in
		// front: a local y of 100 gives 260 and a y of 200 gives 160.
		trans.localEulerAngles = Vector3.zero;

		boomNum = 0;

		sprite_boom.gameObject.SetActive(true);

        sprite_boom.SortingOrder = 360 - (int)trans.localPosition.y;

		StartCoroutine("Animation_Boom");



	}

	/// <summary>
	/// Steps the frames like Animation_Under, with the same end rule and collider window, but has
	/// no "alpha" case and runs whenever started.
	/// </summary>
	IEnumerator Animation_Boom()
	{
		while(true)
		{

			sprite_boom.SetSprite(boomName + boomNum);
			yield return new WaitForSeconds (boomLoopTime);
			boomNum++;
			
			if(boomNum > boomMaxNum)
			{
				StopCoroutine("Animation_Boom");

                if (finishBoom)
                {
                    Destroy();
                }
                else
                {
				    sprite_boom.gameObject.SetActive(false);
                }
				break;
			}
			else
			{
				if(boomColNum != -1)
				{
					//여러번때릴수 있게
					if(boomNum >= boomColNum && boomNum <= boomColNum + 1)
						thisCollider.enabled = true;
					else
						thisCollider.enabled = false;
				}
			}
		}
	}

	public void SetHpPer()
	{
		isHpPer = true;
    }

    /// <summary>
    /// The GameObject is not destroyed here. This stops movement, every pending Invoke and all
    /// coroutines, then returns the bullet to bulletMng.DeleteBullet under myNum, so an animation
    /// cannot keep running on a reused bullet.
    /// </summary>
    public virtual void Destroy()
    {
		move = false;

        CancelInvoke();

		StopAllCoroutines();

		menuMng.bulletMng.DeleteBullet(myNum, this);

    }

	public void SetEgnoreDef()
	{
		egnoredef = true;
	}
	//마법방어 무시
	public void SetEgnoreMdef()
	{
		egnoremdef = true;
	}

	/// <summary>
	/// A contact first goes through tag matching, then target checks and damage, then the extra
	/// effect, and finally HitCheck. Any early return skips the effect and HitCheck for that
	/// contact.
	/// </summary>
	public virtual void OnTriggerEnter (Collider col)
    {

		//풀링을 위한 초기 체크
		tempTargetType = realTargetType;

		// Destroy does not return from this method, so the checks below still run for the same
		// collider.
		if(col.CompareTag("BulletDestroy"))
		{
			Destroy();
		}
		//1회 들어온이후 충돌체크 제거
		if(isHit == true)
			return;

		// These raise the ignore-defence flags for the rest of this shot, not only for this
		// contact.
		if(effectState == "EgnoreDef")
		{
			egnoredef = true;
		}
		if(effectState == "EgnoreMdef")
		{
			egnoremdef = true;
		}
		if(effectState == "EgnoreDefMdef")
		{
			egnoredef = true;
			egnoremdef = true;
		}

		// 현재 총알 종류를 검사하여 연관된 대상을 지정한다.
		if(targetType == "EnemyBody")
		{
			if(col.CompareTag("world_enemy_body") || col.CompareTag("world_building"))
			{
				tempTargetType = col.tag;
			}
		}
		else if(targetType == "EnemyShadow")
		{
			if(col.CompareTag("world_enemy_shadow") || col.CompareTag("world_building"))
			{
				tempTargetType = col.tag;
			}
		}

		if(targetType == "SolidierBody")
		{
			if(col.CompareTag("world_solidier_body"))
			{
				tempTargetType = col.tag;
			}
		}
		else if(targetType == "SolidierShadow")
		{
			if(col.CompareTag("world_solidier_shadow"))
			{
				tempTargetType = col.tag;
			}
		}
		// Reduction starts from 0 on every contact so that rune values do not pile up across hits.
		tempreduce = 0;
		
		if(tempTargetType == col.tag)
		{

			// The count rises before the target checks below, so a contact later rejected as the
			// wrong target still uses up one allowed hit.
			if(isScopeCount == true)
			{
				nowScopeCount += 1;
			}

			// Every blow rune level subtracts the first attribute value of its rune, looked up by
			// the enum member name. For example, "RUNE_FIREBLOW3" reads the entry named
			// "FIREBLOW3".
			switch(effectState)
			{
			case "RUNE_AIRBLOW5":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.AIRBLOW5.ToString()].attrivalue[0];
				break;
			case "RUNE_AIRBLOW4":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.AIRBLOW4.ToString()].attrivalue[0];
				break;
			case "RUNE_AIRBLOW3":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.AIRBLOW3.ToString()].attrivalue[0];
				break;
			case "RUNE_AIRBLOW2":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.AIRBLOW2.ToString()].attrivalue[0];
				break;
			case "RUNE_AIRBLOW1":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.AIRBLOW1.ToString()].attrivalue[0];
				break;
			case "RUNE_EARTHBLOW5":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.EARTHBLOW5.ToString()].attrivalue[0];
				break;
			case "RUNE_EARTHBLOW4":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.EARTHBLOW4.ToString()].attrivalue[0];
				break;
			case "RUNE_EARTHBLOW3":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.EARTHBLOW3.ToString()].attrivalue[0];
				break;
			case "RUNE_EARTHBLOW2":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.EARTHBLOW2.ToString()].attrivalue[0];
				break;
			case "RUNE_EARTHBLOW1":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.EARTHBLOW1.ToString()].attrivalue[0];
				break;
			case "RUNE_WATERBLOW5":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.WATERBLOW5.ToString()].attrivalue[0];
				break;
			case "RUNE_WATERBLOW4":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.WATERBLOW4.ToString()].attrivalue[0];
				break;
			case "RUNE_WATERBLOW3":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.WATERBLOW3.ToString()].attrivalue[0];
				break;
			case "RUNE_WATERBLOW2":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.WATERBLOW2.ToString()].attrivalue[0];
				break;
			case "RUNE_WATERBLOW1":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.WATERBLOW1.ToString()].attrivalue[0];
				break;
			case "RUNE_FIREBLOW5":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.FIREBLOW5.ToString()].attrivalue[0];
				break;
			case "RUNE_FIREBLOW4":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.FIREBLOW4.ToString()].attrivalue[0];
				break;
			case "RUNE_FIREBLOW3":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.FIREBLOW3.ToString()].attrivalue[0];
				break;
			case "RUNE_FIREBLOW2":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.FIREBLOW2.ToString()].attrivalue[0];
				break;
			case "RUNE_FIREBLOW1":
				tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.FIREBLOW1.ToString()].attrivalue[0];
				break;

			default:
				break;
			}

			// The damage target is the parent of the collider's object, so hit colliders must sit
			// under the object carrying the building or character component.
			colObj = col.gameObject.transform.parent.gameObject;

			// 몇유닛인지 무슨 건물인지 체크해서 데미지 적용.
			if(col.CompareTag("world_building"))
			{
				// A building is hit only when enemyType is "" or "building", and only if it is the
				// assigned enemy building or no building was assigned. The building receives
				// myUnitScript, which is null for a building shooter.
				if(enemyType == "" || enemyType == "building")
				{
					if(enemyBuild == colObj || enemyBuild == null)
					{
						colObj.GetComponent<WorldBattle_Building>().SetHp(myUnitScript, power);

						if(doubleAttackPer > 0)
						{
							randf = UnityEngine.Random.Range(0f,1f);

							if(randf < doubleAttackPer)
							{
								colObj.GetComponent<WorldBattle_Building>().SetHp(myUnitScript, power);
							}
						}

						if(bloodPer > 0 && myUnitScript)
						{
							myUnitScript.HealHP(power * bloodPer);
						}
					}
					else
					{
						return;
					}
				}
				else
				{
					return;
				}
			}
			else if(enemyType == "unit" || enemyType == "")
			{
				// Levels 5 and 4 also subtract the second attribute value when the character has
				// the element the rune beats. For example, AIRBLOW5 against an EARTH character
				// adds to the reduction.
				switch(effectState)
				{
				case "RUNE_AIRBLOW5":
					if(colObj.GetComponent<WorldBattle_Character>().elemental == typeElemental.EARTH)
						tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.AIRBLOW5.ToString()].attrivalue[1];
					break;
				case "RUNE_AIRBLOW4":
					if(colObj.GetComponent<WorldBattle_Character>().elemental == typeElemental.EARTH)
						tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.AIRBLOW4.ToString()].attrivalue[1];
					break;
				case "RUNE_EARTHBLOW5":
					if(colObj.GetComponent<WorldBattle_Character>().elemental == typeElemental.WATER)
						tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.EARTHBLOW5.ToString()].attrivalue[1];
					break;
				case "RUNE_EARTHBLOW4":
					if(colObj.GetComponent<WorldBattle_Character>().elemental == typeElemental.WATER)
						tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.EARTHBLOW4.ToString()].attrivalue[1];
					break;
				case "RUNE_WATERBLOW5":
					if(colObj.GetComponent<WorldBattle_Character>().elemental == typeElemental.FIRE)
						tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.WATERBLOW5.ToString()].attrivalue[1];
					break;
				case "RUNE_WATERBLOW4":
					if(colObj.GetComponent<WorldBattle_Character>().elemental == typeElemental.FIRE)
						tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.WATERBLOW4.ToString()].attrivalue[1];
					break;
				case "RUNE_FIREBLOW5":
					if(colObj.GetComponent<WorldBattle_Character>().elemental == typeElemental.AIR)
						tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.FIREBLOW5.ToString()].attrivalue[1];
					break;
				case "RUNE_FIREBLOW4":
					if(colObj.GetComponent<WorldBattle_Character>().elemental == typeElemental.AIR)
						tempreduce -= DataBase.Instance.runeInfoList[RUNELIST.FIREBLOW4.ToString()].attrivalue[1];
					break;
				default:
					break;
				}

				// With a building shooter, characters whose enemyType is "enemy" take no damage at
				// all. A "boomtower" hitting a "shieldelemental" that wears SH_BIGSHIELD raises
				// the reduction by that rune's first value.
				tempchar = colObj.GetComponent<WorldBattle_Character>();
				if(myBuild)
				{
					// 나중에 보스전을하더라도 보스는 타격효과를 받지 않는다.
					if(tempchar.enemyType == "enemy")
					{
						return;
					}

					if(myBuildScript.myName == "boomtower" && tempchar.GetAnimalName() == "shieldelemental" )
					{
						if(tempchar.IsEquipRune(RUNELIST.SH_BIGSHIELD.ToString()))
						{
							tempreduce += DataBase.Instance.runeInfoList[RUNELIST.SH_BIGSHIELD.ToString()].attrivalue[0];
						}
					}
				}
				
				// Only the assigned unit, or any unit when none is assigned, takes damage. Both
				// shooter references are passed, and one of them is null.
				if(enemyUnit == null || enemyUnit == colObj)
				{
					colObj.GetComponent<WorldBattle_Character>().SetHp(myUnitScript, myBuildScript, "long", attackType, power, tempreduce, egnoredef, egnoremdef);

					if(doubleAttackPer > 0)
					{
						randf = UnityEngine.Random.Range(0f,1f);

						if(randf < doubleAttackPer)
						{
							colObj.GetComponent<WorldBattle_Character>().SetHp(myUnitScript, myBuildScript, "long", attackType, power, tempreduce, egnoredef, egnoremdef);
						}
					}

					if(bloodPer > 0 && myUnitScript)
					{
						myUnitScript.HealHP(power * bloodPer);
					}
				}
				else
				{
					return;
				}
			}
			else
				return;

			// 공격 시 추가 효과 체크
			switch(effectState)
			{
			// Effects are reached only after damage was applied. Buildings only take the stun and
			// burn cases. Burn strength is power times continuepower, so 100 × 0.2 gives 20 over
			// continuetime seconds.
			case "Hurt":
				if(!col.CompareTag("world_building"))
				{

					colObj.GetComponent<WorldBattle_Character>().AddBuff(UnitBuffType.HURT, continuepower, continuetime, true, true);
				}
				break;
			case "mdef_def_down":
				if(!col.CompareTag("world_building"))
				{

					colObj.GetComponent<WorldBattle_Character>().AddBuff(UnitBuffType.DEF_PER, continuepower, continuetime, true, true);
					colObj.GetComponent<WorldBattle_Character>().AddBuff(UnitBuffType.MDEF_PER, continuepower, continuetime, true, true);

				}
				break;
			case "AirBone":
				if(!col.CompareTag("world_building"))
				{
					colObj.GetComponent<WorldBattle_Character>().SetAirbone();
				}
				break;
			case "OverDue":
				if(!col.CompareTag("world_building"))
				{
					colObj.GetComponent<WorldBattle_Character>().SetKnockBack(trans.localPosition);
				}
				break;
			case "NoAttack":
				if(col.CompareTag("world_building"))
				{
					colObj.GetComponent<WorldBattle_Building>().StartStunEffect(continuetime, "stun");
				}
				else
				{
					colObj.GetComponent<WorldBattle_Character>().AddBuff(UnitBuffType.NOATTACK, 0f, continuetime, true, true);
				}
				break;
			case "NoMove":
				if(col.CompareTag("world_building"))
				{
					colObj.GetComponent<WorldBattle_Building>().StartStunEffect(continuetime, "stun");
				}
				else
				{
					colObj.GetComponent<WorldBattle_Character>().AddBuff(UnitBuffType.NOMOVE, 0f, continuetime, true, true);
				}
				break;
			case "Stun":
				if(col.CompareTag("world_building"))
				{
					colObj.GetComponent<WorldBattle_Building>().StartStunEffect(continuetime, "stun");
				}
				else
				{
					colObj.GetComponent<WorldBattle_Character>().StartStunEffect(continuetime);
				}
				break;
			case "Burn":
				if(col.CompareTag("world_building"))
				{
					colObj.GetComponent<WorldBattle_Building>().StartBurnEffect(power * continuepower, continuetime);
				}
				else
				{
					colObj.GetComponent<WorldBattle_Character>().StartBurnEffect(power * continuepower, continuetime);
				}
				break;

			case "CreateIce":
				//얼리기임
				if(col.CompareTag("world_building"))
				{
				}
				else
				{
					colObj.GetComponent<WorldBattle_Character>().StartIcicleEffect(continuetime);
				}
				break;
			default:
				break;
			}
			// Runs only after a contact that dealt damage.
			HitCheck();
		}
    }

    /// <summary>
    /// Empty hook that derived classes can override.
    /// </summary>
    protected virtual void UnderCol()
    {

    }

    /// <summary>
    /// A non-area bullet sets isHit on its first hit, so later contacts return early. An area
    /// bullet stays open unless its scope count has reached the limit. The activeSelf checks keep a
    /// later contact from restarting a follow-up animation that is already playing. Without a
    /// follow-up, the bullet is returned only if nothing keeps it alive.
    /// </summary>
    void HitCheck()
    {
		//1회 히트후 제거 안되게 처리
		//isHit이 유지되다면 빠르게 공격이 닿을때 씹혀버림
		if(isScope == false)
        	isHit = true;
		else
		{
			//장판이라도 일정횟수 판정이 안됐다면 히트인정
			if(isScopeCount == true && nowScopeCount >= maxScopeCount)
			{
				isHit = true;
			}
		}


		//다음 진행될게 있으면 Destroy하지않고 다음거 실행
		if(colNextUnder == true)
		{
			move = false;
			sprite_sprite.gameObject.SetActive(false);
			if(!sprite_under.gameObject.activeSelf)
				Start_Under();
		}
		else if(colNextBoom == true)
		{
			move = false;
			sprite_sprite.gameObject.SetActive(false);
			if(!sprite_boom.gameObject.activeSelf)
				Start_Boom();
		}
		else
		{
			if(playBoom == false && playUnder == false && isScope == false && deathless == false)
			{
				Destroy();
			}
		}
    }

    /// <summary>
    /// Only Puddle and Tornado bullets go past the first check. tempTargetType is not reset here,
    /// so it carries over from the last contact before the tag test.
    /// </summary>
    public virtual void OnTriggerStay (Collider col)
    {
		if(effectState != "Puddle" && effectState != "Tornado")
			return;


		if(targetType == "EnemyBody")
		{
			if(col.CompareTag("world_enemy_body") || col.CompareTag("world_building"))
			{
				tempTargetType = col.tag;
			}
		}
		else if(targetType == "EnemyShadow")
		{
			if(col.CompareTag("world_enemy_shadow") || col.CompareTag("world_building"))
			{
				tempTargetType = col.tag;
			}
		}

		if(targetType == "SolidierBody")
		{
			if(col.CompareTag("world_solidier_body"))
			{
				tempTargetType = col.tag;
			}
		}
		else if(targetType == "SolidierShadow")
		{
			if(col.CompareTag("world_solidier_shadow"))
			{
				tempTargetType = col.tag;
			}
		}
		
		if(tempTargetType == col.tag)
		{
			colObj = col.gameObject.transform.parent.gameObject;
			switch(effectState)
			{
			case "Puddle":
				if(enemyType == "bulding")
				{
				}
				else if(enemyType == "unit")
				{
				}

				break;
			case "Tornado":
				if(enemyType == "bulding")
				{
				}
				else if(enemyType == "unit")
				{

				}

				break;
			}
		}
    }

	// 특수 효과 체크.
	void PuddleInvoke()
	{
		// 꾹눌러서 컬라이더를 얻을때까지 호출을 유지.
		Invoke("PuddleInvoke", 1f);
	}

    /// <summary>
    /// Matches the leaving collider the same way as OnTriggerStay and stores its parent in colObj,
    /// for Tornado and Puddle bullets only.
    /// </summary>
    public virtual void OnTriggerExit (Collider col)
    {
		if(effectState != "Tornado" && effectState != "Puddle")
			return;


		if(targetType == "EnemyBody")
		{
			if(col.CompareTag("world_enemy_body") || col.CompareTag("world_building"))
			{
				tempTargetType = col.tag;
			}
		}
		else if(targetType == "EnemyShadow")
		{
			if(col.CompareTag("world_enemy_shadow") || col.CompareTag("world_building"))
			{
				tempTargetType = col.tag;
			}
		}

		if(targetType == "SolidierBody")
		{
			if(col.CompareTag("world_solidier_body"))
			{
				tempTargetType = col.tag;
			}
		}
		else if(targetType == "SolidierShadow")
		{
			if(col.CompareTag("world_solidier_shadow"))
			{
				tempTargetType = col.tag;
			}
		}
		
		if(tempTargetType == col.tag)
		{
			colObj = col.gameObject.transform.parent.gameObject;

			switch(effectState)
			{

			case "Tornado":
				if(enemyType == "bulding")
				{
				}
				else if(enemyType == "unit")
				{
				}
				break;
			case "Puddle":
				if(enemyType == "bulding")
				{
				}
				else if(enemyType == "unit")
				{
				}

				break;
			}
		}
    }
}
