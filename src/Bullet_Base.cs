/*
 * Runs one pooled projectile from setup to return. BaseInit caches the three child sprites and
 * parks the object inactive. Init resets the per-shot state, and the Set* calls then configure
 * sprite, target, power, effect and collider. OnTriggerEnter keeps only colliders whose tag fits
 * targetType, builds a rune reduction, deals damage through a BaseUnit or GameManager, applies the
 * effectState side effect, and calls HitCheck. HitCheck either keeps flying, switches to the under
 * or boom animation, or sends the bullet back to bulletMng through Destroy. Puddle, DamagePuddle
 * and Tornado bullets instead track the units inside them through OnTriggerStay and OnTriggerExit,
 * and puddles deal damage on a one-second Invoke loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Instances are reused by bulletMng, so every flag that matters must be reset in Init. Several
/// members are virtual, so subclasses can replace the trigger, animation and teardown behaviour.
/// </summary>
public class Bullet_Base : MonoBehaviour
{
	public Transform trans;

	/// <summary>
	/// InitTargetPos is assigned in Init before the target's z is zeroed, so it keeps the caller's
	/// z. SetTargetPos replaces it and recomputes angle from InitStartPos.
	/// </summary>
	protected Vector3 InitTargetPos;
	/// <summary>
	/// Start position with z forced to 0; SetTargetPos reuses it as the origin for the angle.
	/// </summary>
	protected Vector3 InitStartPos;
	/// <summary>
	/// The main flying sprite, found as child "sprite". HitCheck hides it when an under or boom
	/// animation takes over.
	/// </summary>
	protected tk2dSprite sprite_sprite;
	/// <summary>
	/// Explosion sprite, child "boom". It is always addressed by name plus frame number, e.g.
	/// "fire_" with frame 2 gives "fire_2".
	/// </summary>
	protected tk2dSprite sprite_boom;
	/// <summary>
	/// Ground effect sprite, child "under". Its name is used bare when the frame count is -1 or the
	/// name is "alpha".
	/// </summary>
	protected tk2dSprite sprite_under;
	protected string spriteName;
	/// <summary>
	/// Frame index appended to spriteName in Init; aniMaxNum -1 means the name is used without a
	/// number.
	/// </summary>
	protected int aniNum;
	protected int aniMaxNum;
	protected float aniLoopTime;
	protected bool aniOnceLoop;

	/// <summary>
	/// Direction from start to target as computed by DataBase.GetAngle. SetAngle can overwrite it
	/// directly.
	/// </summary>
	protected float angle;

	protected float beforePower;
	/// <summary>
	/// Damage per hit passed to Hit, GateHit and the player hit calls. When isHpPer is set it is
	/// read as a fraction of max hp instead.
	/// </summary>
	protected float power;
	/// <summary>
	/// Current speed. BaseUpdate caps it at 1200 while Time.timeScale is not 1 and restores it from
	/// beforeSpeed at normal time.
	/// </summary>
	protected float speed;
	protected float beforeSpeed;
	/// <summary>
	/// Area bullet: HitCheck does not latch isHit after the first hit unless a scope count or pass
	/// limit says so.
	/// </summary>
	protected bool isScope;
	/// <summary>
	/// Once true, OnTriggerEnter returns early, so a single-target bullet cannot damage twice.
	/// </summary>
	protected bool isHit;
	public typeElemental elemental;
	/// <summary>
	/// Keeps HitCheck from destroying the bullet after a hit; SetPass also sets it.
	/// </summary>
	protected bool deathless;
	protected string whosType;
	/// <summary>
	/// Selects which collider tags count as hits. For example, "NotMonster" accepts Solidier
	/// colliders and the Player's child named bulletcollider.
	/// </summary>
	protected string targetType;
	protected string bulletType;
	protected string attackType;
	/// <summary>
	/// Chooses the rune reduction, the post-hit side effect, and whether the puddle/tornado Stay
	/// and Exit logic runs at all.
	/// </summary>
	protected string effectState;
	/// <summary>
	/// continuetime, continuepower and continuedamage are shared by every effect. SetTargetInfo,
	/// SetIce and SetPoison all write some of them, so the last call before a hit wins.
	/// </summary>
	protected float continuetime;
	protected float continuepower;
	protected float continuedamage;

	protected BoxCollider thisCollider;

	protected GameObject colObj;
	protected BaseSolidier basesol;
	protected BaseHero basehero;

	/// <summary>
	/// Init sets 10000, or the firing unit's attackrange when one is given; movenow is reset to 0
	/// alongside it.
	/// </summary>
	public float moverange;
	public float movenow;
	/// <summary>
	/// -1 accepts any unit. Otherwise OnTriggerEnter ignores BaseUnits whose track differs, without
	/// calling HitCheck.
	/// </summary>
	public int targettrack;
	/// <summary>
	/// Passed as the attacker argument to every Hit call and healed by bloodPer; null for spawned
	/// bullets such as the Volcano bomb.
	/// </summary>
	BaseUnit enemyunit;

	/// <summary>
	/// In aibattle and infinity stages, picks which side's gate hp array is checked and is
	/// forwarded to AIGateHit.
	/// </summary>
	protected bool isAI;
	
	/// <summary>
	/// Forwarded to every Hit call. Setters or effectState switch them on, and only Init switches
	/// them off.
	/// </summary>
	bool egnoredef = false;
	bool egnoremdef = false;

	/// <summary>
	/// Chance from 0 to 1 of repeating the same hit. With 0.25, a Random.Range(0,1) roll below 0.25
	/// adds the second hit about one time in four.
	/// </summary>
	float doubleAttackPer;
	/// <summary>
	/// Lifesteal fraction: enemyunit heals power * bloodPer once per unit hit.
	/// </summary>
	float bloodPer;

	/// <summary>
	/// -1 lets any gate take damage; otherwise only the gate object named "gate" plus this number.
	/// </summary>
	int gatetrack;

	/// <summary>
	/// Makes power a fraction of max hp: PerHit for units, char_maxhp or aichar_maxhp times power
	/// for players.
	/// </summary>
	bool isHpPer = false;

	/// <summary>
	/// Set by SetUnder and SetBoom when the animation is not deferred to a hit. Either one being
	/// true keeps HitCheck from destroying the bullet.
	/// </summary>
	protected bool playUnder;
	protected bool playBoom;

	/// <summary>
	/// When set, a hit hides the main sprite, stops movement and starts the under or boom
	/// animation. Under is chosen first if both are set.
	/// </summary>
	protected bool colNextUnder;
	protected bool colNextBoom;
	
	/// <summary>
	/// Pool slot index that Destroy hands back to bulletMng.DeleteBullet.
	/// </summary>
	public int myNum;

	public bool callInit;
	/// <summary>
	/// Cleared by Destroy and by HitCheck when a hit animation starts.
	/// </summary>
	public bool move = true;

	public Transform trans_sprite;
	public Transform trans_under;
	public Transform trans_boom;

	/// <summary>
	/// When true, the end of that animation calls Destroy; otherwise it only hides its sprite.
	/// </summary>
	bool finishUnder;
	bool finishBoom;

	/// <summary>
	/// Lets an area bullet stop after maxScopeCount valid hits. nowScopeCount is reset in Init,
	/// while maxScopeCount is set only by SetScopeCount.
	/// </summary>
	bool isScopeCount;
	int maxScopeCount;
	int nowScopeCount;

	/// <summary>
	/// Passed through unchanged to BaseUnit.FreezeSlow.
	/// </summary>
	bool continue_state1;
	bool continue_state2;

	/// <summary>
	/// While true, the frame-window logic in both animation coroutines will not re-enable the
	/// collider.
	/// </summary>
	protected bool closecol;
	protected bool opencol;

	bool ignoreGate;
	bool ignorePlayer;

	/// <summary>
	/// Current under and boom frame indices, reset to 0 whenever each animation starts.
	/// </summary>
	int underNum;
	int boomNum;

	int underMaxNum;
	int boomMaxNum;

	/// <summary>
	/// Frame where the collider turns on; -1 leaves the collider alone for the whole animation.
	/// </summary>
	int underColNum;
	int boomColNum;

	float underLoopTime;
	float boomLoopTime;

	string underName;
	string boomName;

	/// <summary>
	/// Pass bullets go through units: HitCheck counts passcount up to maxPasscount before
	/// destroying.
	/// </summary>
	bool isPass;
	int passcount;
	int maxPasscount;
    /// <summary>
    /// Unit resolved from the last trigger. Enter, Stay and Exit all reuse it, so each handler
    /// assigns it before its own use.
    /// </summary>
    BaseUnit baseunit;

	/// <summary>
	/// Units currently held by a Tornado bullet. Destroy calls StopTornado on each one still
	/// listed.
	/// </summary>
	List<BaseUnit> tornadoList = new List<BaseUnit>();

	/// <summary>
	/// puddleList units carry the PUDDLESPEED buff and take the PuddleInvoke ticks;
	/// puddleDamageList units only take the PuddleDamageInvoke ticks.
	/// </summary>
	List<BaseUnit> puddleList = new List<BaseUnit>();
	List<BaseUnit> puddleDamageList = new List<BaseUnit>();

	/// <summary>
	/// realTargetType keeps the configured targetType. tempTargetType is the per-collision working
	/// copy, which is swapped for col.tag when a collider qualifies.
	/// </summary>
	protected string realTargetType;
	protected string tempTargetType;
	/// <summary>
	/// Pool slot of the bomb spawned by the Volcano effect; -1 from ActiveBullet means no bullet
	/// was free.
	/// </summary>
	protected int bulletNum;
	/// <summary>
	/// Knockback direction sign: -1 for Solidier-side tags and +1 for Monster-side tags. It is only
	/// assigned for those tags, so otherwise the previous value remains.
	/// </summary>
	int knockbackSpeed;
	/// <summary>
	/// Accumulated reduction passed to Hit; rune entries subtract from it. It restarts at 0 on
	/// every OnTriggerEnter.
	/// </summary>
	float tempreduce;
	
	protected bool callUnderCol;

	/// <summary>
	/// Must run before any Init. It needs child objects named "sprite", "under" and "boom"; a
	/// missing one makes Find return null and the GetComponent call throw.
	/// </summary>
	protected void BaseInit()
	{
		this.trans = this.transform;
		
		this.thisCollider = GetComponent<BoxCollider>();
		
		this.sprite_sprite = this.trans.Find("sprite").GetComponent<tk2dSprite>();
		this.sprite_under = this.trans.Find("under").GetComponent<tk2dSprite>();
		this.sprite_boom = this.trans.Find("boom").GetComponent<tk2dSprite>();
		
		this.trans_sprite = this.sprite_sprite.transform;
		this.trans_under = this.sprite_under.transform;
		this.trans_boom = this.sprite_boom.transform;

		// Leaves the bullet inactive until the pool hands it out.
		this.gameObject.SetActive(false);

	}

	// 발사체 초기 설정
	public virtual void Init(typeElemental elem, string _attackType, BaseUnit _enemyunit, Vector3 _StartPos, Vector3 _TargetPos, tk2dSpriteCollectionData _atlas, string _spriteName, int _aniMaxNum, float _aniLoopTime, bool _isOnceLoop, bool _colNextUnder = false, bool _colNextBoom = false)
	{
		// Resets per-shot state because the instance may carry flags from its previous use. Init
		// must therefore come before SetTargetInfo, SetUnder, SetBoom and the other setters, or it
		// overwrites them.
		enemyunit = _enemyunit;
		this.attackType = _attackType;

		this.colNextUnder = _colNextUnder;
		this.colNextBoom = _colNextBoom;
		
		// Only tornadoList is cleared here; Destroy already clears all three lists when a bullet
		// is returned.
		tornadoList.Clear();
		
		this.tag = "Bullet";
		this.InitTargetPos = _TargetPos;

		// Default flight range is 10000. It is replaced by the firing unit's attackrange when one
		// is given, and SetMoveRange can override it afterwards.
		moverange = 10000f;
		movenow = 0f;
		if(_enemyunit != null)
		{
			moverange = _enemyunit.attackrange;
		}
		
		// Every shot starts at 1600. SetSpeed changes both values so BaseUpdate restores the new
		// one.
		this.speed = 1600f;
		this.beforeSpeed = speed;

		this.isPass = false;
		this.passcount = 0;
		this.maxPasscount = 0;
		
		this.move = true;

		this.playUnder = false;
		this.playBoom = false;

		this.isHit = false;
		this.deathless = false;

		this.ignoreGate = false;
		this.ignorePlayer = false;

		this.opencol = false;
		this.closecol = false;

		// -1 means no track restriction.
		this.targettrack = -1;
		isHpPer = false;

		egnoredef = false;
		egnoremdef = false;

		isAI = false;
		isScopeCount = false;
		nowScopeCount = 0;

		doubleAttackPer = 0f;
		bloodPer = 0f;

		gatetrack = -1;

		// Re-enables a collider that the last use may have left off through SetCloseCollider or an
		// animation frame window.
		this.thisCollider.enabled = true;
		
		// Projectiles move in the z = 0 plane; both positions are flattened before placement and
		// before the angle is computed.
		_StartPos.z = 0;
		_TargetPos.z = 0;

		this.trans.localPosition = _StartPos;
		this.trans.localEulerAngles = Vector3.zero;
		this.trans.localScale = Vector3.one;
		
		this.InitStartPos = _StartPos;

		// Each child's transform and tint is reset. Only the main sprite starts visible; under and
		// boom stay hidden until their animations start.
		this.sprite_sprite.transform.localPosition = Vector3.zero;
		this.sprite_sprite.transform.localEulerAngles = Vector3.zero;
		this.sprite_sprite.transform.localScale = Vector3.one;
		this.sprite_sprite.color = new Color(1f,1f,1f,1f);
		this.sprite_sprite.gameObject.SetActive(true);

		this.sprite_under.transform.localPosition = Vector3.zero;
		this.sprite_under.transform.localEulerAngles = Vector3.zero;
		this.sprite_under.transform.localScale = Vector3.one;
		this.sprite_under.color = new Color(1f,1f,1f,1f);
		this.sprite_under.gameObject.SetActive(false);
		

		this.sprite_boom.transform.localPosition = Vector3.zero;
		this.sprite_boom.transform.localEulerAngles = Vector3.zero;
		this.sprite_boom.transform.localScale = Vector3.one;
		this.sprite_boom.color = new Color(1f,1f,1f,1f);
		this.sprite_boom.gameObject.SetActive(false);

		this.spriteName = _spriteName;
		this.aniNum = 0;
		this.aniMaxNum = _aniMaxNum;
		this.aniLoopTime = _aniLoopTime;
		this.aniOnceLoop = _isOnceLoop;

		this.elemental = elem;

		// A single-frame sprite uses the name as given; an animated one starts at frame 0, e.g.
		// "arrow_" becomes "arrow_0".
		if(this.spriteName == "alpha" || this.aniMaxNum == -1)
			this.sprite_sprite.SetSprite(_atlas, this.spriteName);
		else
			this.sprite_sprite.SetSprite(_atlas, this.spriteName + this.aniNum);

		// Computed from the flattened positions, so z differences never affect the angle.
		this.angle = DataBase.Instance.GetAngle(_StartPos, _TargetPos);

		// Marks that Init has run for this activation.
		callInit = true;
	}

	public void SetTargetTrack(int t)
	{
		this.targettrack = t;
	}

	public void SetMoveRange(float _range)
	{
		this.moverange = _range;
	}

	public void SetDoubleAttack(float ff)
	{
		this.doubleAttackPer = ff;
	}

	public void SetBloodPer(float ff)
	{
		this.bloodPer = ff;
	}

	public void SetAI(bool _is)
	{
		this.isAI = _is;
	}

	public void SetTargetPos(Vector3 _pos)
	{
		// Unlike assigning InitTargetPos alone, this also re-derives angle from the stored start
		// position.
		this.InitTargetPos = _pos;
		this.angle = DataBase.Instance.GetAngle(this.InitStartPos, _pos);
	}

	public void SetAngle(float _angle)
	{
		this.angle = _angle;
	}

	public void SetTag(string _tag)
	{
		this.tag = _tag;
	}

	/// <summary>
	/// Sets the hit parameters for this shot and must follow Init. Both Puddle types start their
	/// damage loop 0.1 s later, and that loop repeats until Destroy cancels all invokes.
	/// </summary>
	public void SetTargetInfo(int _num, string _whos, string _target, bool _scope, float _power, string _effectstate = "", float _conpower = 0f, float _time = 0f)
	{
		this.myNum = _num;
		this.whosType = _whos;
		this.targetType = _target;
		this.isScope = _scope;
		this.power = _power;
		this.beforePower = power;
		this.effectState = _effectstate;
		this.continuepower = _conpower;
		this.continuetime = _time;

		// Both copies start as the configured target; OnTriggerEnter resets tempTargetType from
		// realTargetType on each collision.
		this.realTargetType = _target;
		this.tempTargetType = _target;

		if(this.effectState == "Puddle")
			Invoke("PuddleInvoke", 0.1f);

		if(this.effectState == "DamagePuddle")
			Invoke("PuddleDamageInvoke", 0.1f);
	}

	/// <summary>
	/// Only consulted inside HitCheck's isScope branch, so it has no effect on single-target
	/// bullets.
	/// </summary>
	public void SetScopeCount(int count)
	{
		this.isScopeCount = true;
		this.maxScopeCount = count;
	}

	/// <summary>
	/// Overwrites continuepower and continuetime that SetTargetInfo also writes. Call it after
	/// SetTargetInfo for these values to reach FreezeSlow.
	/// </summary>
	public void SetIce(bool _state1, bool _state2, float _attackspeed, float _speed, float _time)
	{
		this.continue_state1 = _state1;
		this.continue_state2 = _state2;
		this.continuepower = _attackspeed;
		this.continuedamage = _speed;
		this.continuetime = _time;
	}

	/// <summary>
	/// Same sharing as SetIce: the values reach BaseUnit.Poison only if nothing later overwrites
	/// them.
	/// </summary>
	public void SetPoison(float _power, float _damage, float _time)
	{
		this.continuepower = _power;
		this.continuedamage = _damage;
		this.continuetime = _time;
	}

	public void SetGateTrack(int _track)
	{
		this.gatetrack = _track;
	}

	/// <summary>
	/// Destroy begins with CancelInvoke, so an earlier hit-triggered Destroy also cancels this
	/// timer.
	/// </summary>
	public void SetDestroy(float time)
	{
		Invoke("Destroy", time);
	}

	public void SetDeathless()
	{
		this.deathless = true;
	}

	public void SetDepth(int _depth)
	{
		// Affects only the main sprite. Start_Boom sets the boom sprite's order from its own y
		// position.
		this.sprite_sprite.SortingOrder = _depth;
	}

	/// <summary>
	/// Also called by name through Invoke from the AttackHeal effect. closecol then keeps the
	/// animation frame windows from turning the collider back on.
	/// </summary>
	public void SetCloseCollider()
	{
		this.closecol = true;
		this.thisCollider.enabled = false;
	}

	/// <summary>
	/// Clears closecol's partner flag callUnderCol and re-enables hits; AttackHeal schedules it
	/// continuetime seconds after closing.
	/// </summary>
	public void SetOpenCollider()
	{
		this.opencol = true;
		this.callUnderCol = false;
		this.thisCollider.enabled = true;
	}

	public void SetMove(bool _life)
	{
		this.move = _life;
	}

	/// <summary>
	/// "" rotates all three sprites; any other unmatched string does nothing.
	/// </summary>
	public void SetRotate(string _str, Vector3 _rot)
	{
		switch(_str)
		{
		case "sprite":
			this.trans_sprite.localEulerAngles = _rot;
			break;
		case "under":
			this.trans_under.localEulerAngles = _rot;
			break;
		case "boom":
			this.trans_boom.localEulerAngles = _rot;
			break;
		case "":
			this.trans_sprite.localEulerAngles = _rot;
			this.trans_under.localEulerAngles = _rot;
			this.trans_boom.localEulerAngles = _rot;
			break;
		}
	}

	public void SetScale(float _scale)
	{
		this.sprite_sprite.transform.localScale = Vector3.one * _scale;
		this.sprite_under.transform.localScale = Vector3.one * _scale;
		this.sprite_boom.transform.localScale = Vector3.one * _scale;

	}

	/// <summary>
	/// As with SetRotate, only the three names and "" have an effect.
	/// </summary>
	public void SetScale(string _str, float _scale)
	{
		switch(_str)
		{
		case "sprite":
			this.sprite_sprite.transform.localScale = Vector3.one * _scale;
			break;
		case "under":
			this.sprite_under.transform.localScale = Vector3.one * _scale;
			break;
		case "boom":
			this.sprite_boom.transform.localScale = Vector3.one * _scale;
			break;
		case "":
			this.sprite_sprite.transform.localScale = Vector3.one * _scale;
			this.sprite_under.transform.localScale = Vector3.one * _scale;
			this.sprite_boom.transform.localScale = Vector3.one * _scale;
			break;
		}
	}

	/// <summary>
	/// Unlike SetRotate and SetScale, the default case catches "" and any unknown string and tints
	/// all three sprites.
	/// </summary>
	public void SetColor(string _str, Color _col)
	{
		switch(_str)
		{
		case "sprite":
			this.sprite_sprite.color = _col;
			break;
		case "under":
			this.sprite_under.color = _col;
			break;
		case "boom":
			this.sprite_boom.color = _col;
			break;
		default:
			this.sprite_sprite.color = _col;
			this.sprite_under.color = _col;
			this.sprite_boom.color = _col;
			break;
		}
	}

	/// <summary>
	/// Replaces the whole local rotation with a turn about Y (180 by default mirrors the sprite),
	/// discarding any angle set by SetRotate.
	/// </summary>
	public void SetTurn(string type = "", float _turn = 180f)
	{
		switch(type)
		{
		case "":
			this.sprite_sprite.transform.localEulerAngles = Vector3.up * _turn;
			this.sprite_under.transform.localEulerAngles = Vector3.up * _turn;
			this.sprite_boom.transform.localEulerAngles = Vector3.up * _turn;
			break;
		case "sprite":
			this.sprite_sprite.transform.localEulerAngles = Vector3.up * _turn;
			break;
		case "under":
			this.sprite_under.transform.localEulerAngles = Vector3.up * _turn;
			break;
		case "boom":
			this.sprite_boom.transform.localEulerAngles = Vector3.up * _turn;
			break;
		}
	}

	/// <summary>
	/// Same body as SetTurn, including the 180 default about Y.
	/// </summary>
	public void SetUpTurn(string type = "", float _turn = 180f)
	{
		switch(type)
		{
		case "":
			this.sprite_sprite.transform.localEulerAngles = Vector3.up * _turn;
			this.sprite_under.transform.localEulerAngles = Vector3.up * _turn;
			this.sprite_boom.transform.localEulerAngles = Vector3.up * _turn;
			break;
		case "sprite":
			this.sprite_sprite.transform.localEulerAngles = Vector3.up * _turn;
			break;
		case "under":
			this.sprite_under.transform.localEulerAngles = Vector3.up * _turn;
			break;
		case "boom":
			this.sprite_boom.transform.localEulerAngles = Vector3.up * _turn;
			break;
		}
	}

	/// <summary>
	/// Writing beforeSpeed too keeps BaseUpdate from restoring the old 1600.
	/// </summary>
	public void SetSpeed(float _speed)
	{
		this.speed = _speed;
		this.beforeSpeed = _speed;
	}

	public void SetAlpha(float _alpha)
	{
		// Resets the tint to white while changing alpha, so any color from SetColor is lost.
		this.sprite_sprite.color = new Color(1f,1f,1f,_alpha);
		this.sprite_under.color = new Color(1f,1f,1f,_alpha);
		this.sprite_boom.color = new Color(1f,1f,1f,_alpha);
	}

	public void SetCollider(Vector3 center, Vector3 size)
	{
		// Size and center are in the collider's local space.
		this.thisCollider.size = size;
		this.thisCollider.center = center;
	}

	public void SetBoomPos(Vector3 _pos)
	{
		this.trans_boom.localPosition = _pos;
	}
	
	public void SetSpritePos(Vector3 _pos)
	{
		this.trans_sprite.localPosition = _pos;
	}
	
	public void SetUnderPos(Vector3 _pos)
	{
		this.trans_under.localPosition = _pos;
	}

	public void SetColliderLife(bool _life)
	{
		this.thisCollider.enabled = _life;
	}

	public void SetAniNum(int _num)
	{
		// Only stored; Init has already set the first frame sprite.
		this.aniNum = _num;
	}

	public void SetEgnoreGate()
	{
		ignoreGate = true;
	}

	public void SetEgnorePlayer()
	{
		ignorePlayer = true;
	}

	/// <summary>
	/// Call after Init, because colNextUnder decides whether playUnder is set. With _underMaxNum
	/// -1, Start_Under shows a single frame and starts no coroutine. _colNum opens the collider for
	/// that frame and the next.
	/// </summary>
	public void SetUnder(tk2dSpriteCollectionData _atlas, string _underName, int _underMaxNum = -1, float _underTime = 0f, int _colNum = -1, bool _finish = false)
	{
		this.underNum = 0;
		this.underName = _underName;

		// An "alpha" name or a -1 frame count uses the bare sprite name; otherwise frame 0 is
		// appended.
		if(_underMaxNum == -1 || underName == "alpha")
			this.sprite_under.SetSprite(_atlas, _underName);
		else
			this.sprite_under.SetSprite(_atlas, _underName + this.underNum);

		this.underMaxNum = _underMaxNum;
		this.underLoopTime = _underTime;
		this.underColNum = _colNum;

		finishUnder = _finish;
		
		// If the under is deferred to a hit, playUnder stays false, so HitCheck relies on
		// colNextUnder instead.
		if(!colNextUnder)
			this.playUnder = true;
	}
	
	/// <summary>
	/// Unlike SetUnder, the frame number is always appended, so boom sprites must be numbered from
	/// 0 to _boomMaxNum.
	/// </summary>
	public void SetBoom(tk2dSpriteCollectionData _atlas, string _boomName, int _boomMaxNum, float _boomTime, int _colNum = -1, bool _finish = false)
	{
		this.boomNum = 0;
		this.boomName = _boomName;
		this.sprite_boom.SetSprite(_atlas, _boomName + this.boomNum);
		
		this.boomMaxNum = _boomMaxNum;
		this.boomLoopTime = _boomTime;
		this.boomColNum = _colNum;
		
		finishBoom = _finish;

		if(!colNextBoom)
			this.playBoom = true;
	}

	public virtual void Start_Under()
	{
		// Zeroes the root rotation so the effect is drawn unrotated regardless of the flight
		// angle.
		this.trans.localEulerAngles = Vector3.zero;
		this.sprite_under.gameObject.SetActive(true);
		this.underNum = 0;
		// The coroutine is started by name so that Animation_Under can stop it by name.
		if(this.underMaxNum  != -1)
			StartCoroutine("Animation_Under");
	}

	public void BaseUpdate()
	{
		// Example: a bullet at 1600 is held at 1200 while timeScale is 2 or 0.5, then returns to
		// 1600 when timeScale is back to 1.
		if(Time.timeScale == 1)
			this.speed = beforeSpeed;
		else
		{
			if(speed > 1200)
				speed = 1200;
		}
	}
	
	/// <summary>
	/// Shows frames 0 through underMaxNum, holding each for underLoopTime. With 9 frames at 0.05 s
	/// it ends after about 0.5 s, when underNum reaches 10.
	/// </summary>
	IEnumerator Animation_Under()
	{
		while(true)
		{
			// When the game finishes, the loop stops and leaves the current frame on screen.
			if(GameManager.Instance.GetGameFinish())
				break;

			// "alpha" repeats one unnumbered sprite each step.
			if(underName == "alpha")
				this.sprite_under.SetSprite(this.underName);
			else
				this.sprite_under.SetSprite(this.underName + this.underNum);

			yield return new WaitForSeconds(this.underLoopTime);

			this.underNum++;
			if(this.underNum > this.underMaxNum)
			{
				StopCoroutine("Animation_Under");

				// finishUnder returns the bullet to the pool; otherwise only the under sprite
				// hides and the bullet stays active.
				if(finishUnder)
					Destroy();
				else
					this.sprite_under.gameObject.SetActive(false);
					
				break;
			}
			else if(this.underColNum != -1)
			{
				// The collider is open for two frames. With underColNum 3 it is on while underNum
				// is 3 or 4 and off for every other frame.
				if(this.underNum >= this.underColNum && this.underNum <= this.underColNum+1)
				{
					// A collider closed through SetCloseCollider stays closed even inside the
					// window.
					if(!closecol)
						this.thisCollider.enabled = true;
				}
				else
				{
					this.thisCollider.enabled = false;
				}
			}

		}
	}

	protected virtual void Start_Boom()
	{
		this.trans.localEulerAngles = Vector3.zero;
		
		this.boomNum = 0;

		this.sprite_boom.gameObject.SetActive(true);
		// Lower bullets draw on top. With y = 100 the order is 360 - 100 = 260, and with y = -50
		// it is 410; the cast truncates fractional y.
		this.sprite_boom.SortingOrder = 360 - (int)this.trans.localPosition.y;
		StartCoroutine("Animation_Boom");
	}

	/// <summary>
	/// Same frame and collider-window scheme as Animation_Under, but the sprite name always has a
	/// frame number.
	/// </summary>
	IEnumerator Animation_Boom()
	{
		while(true)
		{
			if(GameManager.Instance.GetGameFinish())
				break;

			this.sprite_boom.SetSprite(boomName + this.boomNum);

			yield return new WaitForSeconds(this.boomLoopTime);

			this.boomNum++;
			
			if(this.boomNum > this.boomMaxNum)
			{
				StopCoroutine("Animation_Boom");
				
				// finishBoom decides between returning the bullet and merely hiding the boom
				// sprite.
				if(finishBoom)
				{
					Destroy();
				}
				else
				{
					this.sprite_boom.gameObject.SetActive(false);
					
				}

				break;
			}
			else if(this.boomColNum != -1)
			{
				// With boomColNum 3 the collider is on during frames 3 and 4 and off for all other
				// frames.
				if(this.boomNum >= this.boomColNum && this.boomNum <= this.boomColNum+1)
				{
					if(!closecol)
						this.thisCollider.enabled = true;
				}
				else
				{
					this.thisCollider.enabled = false;
				}
			}
		}
	}

	public void SetHpPer()
	{
		this.isHpPer = true;
	}

	/// <summary>
	/// deathless keeps HitCheck's generic Destroy branch from firing; the pass counter decides
	/// destruction instead.
	/// </summary>
	public void SetPass(int _maxpass)
	{
		this.isPass = true;
		this.deathless = true;
		this.maxPasscount = _maxpass;
	}

	/// <summary>
	/// Teardown order: stop movement, cancel all Invokes (puddle ticks, timed Destroy, AttackHeal
	/// collider toggles), stop the animations, release effects on units still inside, then return
	/// the slot to bulletMng.
	/// </summary>
	public virtual void Destroy()
	{
		this.move = false;
		CancelInvoke();
		StopAllCoroutines();

		// Units still inside a Tornado or Puddle would otherwise keep the effect, since
		// OnTriggerExit never runs for them.
		for(int i=0;i<tornadoList.Count;i++)
		{
			tornadoList[i].StopTornado();
		}
		for(int i=0;i<puddleList.Count;i++)
		{
			puddleList[i].FinishBuff(UnitBuffType.PUDDLESPEED);
		}

		tornadoList.Clear();
		puddleList.Clear();
		puddleDamageList.Clear();

		GameManager.Instance.bulletMng.DeleteBullet(myNum, this);
	}

	public void SetEgnoreDef()
	{
		egnoredef = true;
	}

	public void SetEgnoreMdef()
	{
		egnoremdef = true;
	}

	/// <summary>
	/// Handles one contact. It filters the contact by tag, applies gate or unit damage, applies the
	/// effectState side effect, and then calls HitCheck.
	/// </summary>
	public virtual void OnTriggerEnter(Collider col)
	{
		GameObject obj = col.gameObject;

        // Starts from the configured target so a tag picked on an earlier contact cannot carry
        // over. The later check tempTargetType == col.tag only passes when targetType equals the
        // tag itself or a branch below substitutes the tag.
        tempTargetType = realTargetType;

		if(col.CompareTag("BulletDestroy") &&  obj.name == "BulletDestroy")
        {
			Destroy();
        }

        // Bullets with no effect and zero power ignore contacts entirely.
        if (effectState == string.Empty && power == 0)
			return;
		
		if (isHit)
			return;

		// These effect states switch defense ignoring on, and it persists for the rest of this
		// shot.
		if (effectState == "EgnoreDef")
			egnoredef = true;

		if (effectState == "EgnoreMdef")
			egnoremdef = true;

		if (effectState == "EgnoreDefMdef")
		{
			egnoredef = true;
			egnoremdef = true;
		}

        // gate collision
		if (!ignoreGate && col.CompareTag("GameGate"))
		{
			// The gate index is the object name after its first four characters, e.g. "gate2"
			// gives 2. In these stages a hit lands only while that gate's hp is below its max: the
			// enemy array for AI bullets and the own-side array otherwise.
			if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
			{
				if((isAI && GameManager.Instance.aigatehp_enemy[int.Parse(obj.name.Substring(4))] < GameManager.Instance.aigateMaxhp[int.Parse(obj.name.Substring(4))])
				   || (!isAI && GameManager.Instance.aigatehp_me[int.Parse(obj.name.Substring(4))] < GameManager.Instance.aigateMaxhp[int.Parse(obj.name.Substring(4))]))
				{
					GameManager.Instance.AIGateHit(elemental, int.Parse(obj.name.Substring(4)), isAI);
					if(doubleAttackPer > 0)
					{
						// The second AIGateHit happens when the 0–1 roll is below doubleAttackPer.
						float dapa = Random.Range(0f, 1f);
						if(dapa < doubleAttackPer)
							GameManager.Instance.AIGateHit(elemental, int.Parse(obj.name.Substring(4)), isAI);
					}
					
					HitCheck();
				}
			}
			else
			{
				// In other stages only Player or Solidier bullets affect gates; others pass
				// through without HitCheck.
				if(this.whosType == "Player" || this.whosType == "Solidier")
				{
					if(gatetrack != -1)
					{
						// With gatetrack set, only the gate named "gate" plus that track takes
						// damage; other gates neither take damage nor trigger HitCheck.
						if(obj.name == "gate"+gatetrack)
						{
							GameManager.Instance.GateHit(elemental, int.Parse(obj.name.Substring(4)), power);
							if(doubleAttackPer > 0)
							{
								float dapa = Random.Range(0f, 1f);
								if(dapa < doubleAttackPer)
									GameManager.Instance.GateHit(elemental, int.Parse(obj.name.Substring(4)), power);
							}
							
							HitCheck();
						}
					}
					else
					{
						GameManager.Instance.GateHit(elemental, int.Parse(obj.name.Substring(4)), power);
						if(doubleAttackPer > 0)
						{
							float dapa = Random.Range(0f, 1f);
							if(dapa < doubleAttackPer)
								GameManager.Instance.GateHit(elemental, int.Parse(obj.name.Substring(4)), power);
						}
						
						HitCheck();
					}
					
				}
			}
		}
        // non gate collision
		if(targetType == "NotMonster")
		{
			// Player qualifies only through its child named bulletcollider, except in infinity
			// where any Player collider counts. Any Solidier collider qualifies. ignorePlayer
			// blocks only the Player cases.
			if((!ignorePlayer && col.CompareTag("Player") && obj.name == "bulletcollider") || 
				col.CompareTag("Solidier") ||
				(!ignorePlayer && col.CompareTag("Player") && DataBase.Instance.selectstage == "infinity"))
			{
                // 적 공격 경우 체크 & 동시공격 시 해당 유닛 체크
					tempTargetType = col.tag;
			}
		}
		else if(targetType == "NotMonsterShadow" || targetType == "SolidierShadow")
		{
			// NotMonsterShadow and SolidierShadow accept SolidierShadow colliders and, unless
			// ignorePlayer is set, any Player collider.
			if (col.CompareTag("SolidierShadow") || (!ignorePlayer && col.CompareTag("Player")))
			{
				tempTargetType = col.tag;
			}
		}
		else if(targetType == "NotMonsterFoot")
		{
			// && binds tighter than ||, so SolidierFootCollider qualifies even when ignorePlayer
			// is set.
			if (!ignorePlayer && col.CompareTag("Player") || col.CompareTag("SolidierFootCollider"))
			{
				tempTargetType = col.tag;
			}
		}
		else if(targetType == "Monster")
		{
			// Monster targeting only substitutes AIPlayer hits on the child named bulletcollider.
			// Monster-tagged colliders already match through targetType itself.
			if(!ignorePlayer && col.CompareTag("AIPlayer") && obj.name == "bulletcollider")
				tempTargetType = col.tag;
		}
		else if(targetType == "MonsterFootCollider" || targetType == "MonsterShadow")
		{
			if(!ignorePlayer && col.CompareTag("AIPlayer"))
				tempTargetType = col.tag;
		}
		
		// Sets the push direction used by the knockback effects below: Solidier-side targets get
		// -1 and Monster-side targets get +1.
		if(tempTargetType == "SolidierShadow"  ||
			tempTargetType == "Solidier"  || 
			tempTargetType == "SolidierFootCollider")
			knockbackSpeed = -1;
		else if(tempTargetType == "MonsterShadow"  ||
			tempTargetType == "Monster"  || 
			tempTargetType == "MonsterFootCollider")
			knockbackSpeed = 1;
		
		tempreduce = 0f;
		
		// The hit only counts when the colliding tag equals the chosen target type.
		if(tempTargetType == col.tag)
		{
			if(isScopeCount)
			{
				// Counted before the track filter below, so a contact rejected by targettrack
				// still uses up a scope count.
				nowScopeCount++;
			}
			
			// Every tier of these runes subtracts its first value for any target. With
			// attrivalue[0] = 10, tempreduce becomes -10 before damage.
			if(effectState == "RUNE_AIRBLOW5")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW5]].attrivalue[0];
			}
			else if(effectState == "RUNE_AIRBLOW4")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW4]].attrivalue[0];
			}
			else if(effectState == "RUNE_AIRBLOW3")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW3]].attrivalue[0];
			}
			else if(effectState == "RUNE_AIRBLOW2")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW2]].attrivalue[0];
			}
			else if(effectState == "RUNE_AIRBLOW1")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW1]].attrivalue[0];
			}
			else if(effectState == "RUNE_EARTHBLOW5")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW5]].attrivalue[0];
			}
			else if(effectState == "RUNE_EARTHBLOW4")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW4]].attrivalue[0];
			}
			else if(effectState == "RUNE_EARTHBLOW3")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW3]].attrivalue[0];
			}
			else if(effectState == "RUNE_EARTHBLOW2")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW2]].attrivalue[0];
			}
			else if(effectState == "RUNE_EARTHBLOW1")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW1]].attrivalue[0];
			}
			else if(effectState == "RUNE_WATERBLOW5")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW5]].attrivalue[0];
			}
			else if(effectState == "RUNE_WATERBLOW4")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW4]].attrivalue[0];
			}
			else if(effectState == "RUNE_WATERBLOW3")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW3]].attrivalue[0];
			}
			else if(effectState == "RUNE_WATERBLOW2")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW2]].attrivalue[0];
			}
			else if(effectState == "RUNE_WATERBLOW1")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW1]].attrivalue[0];
			}
			else if(effectState == "RUNE_FIREBLOW5")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW5]].attrivalue[0];
			}
			else if(effectState == "RUNE_FIREBLOW4")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW4]].attrivalue[0];
			}
			else if(effectState == "RUNE_FIREBLOW3")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW3]].attrivalue[0];
			}
			else if(effectState == "RUNE_FIREBLOW2")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW2]].attrivalue[0];
			}
			else if(effectState == "RUNE_FIREBLOW1")
			{
				tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW1]].attrivalue[0];
			}

			// Shadow and foot colliders sit directly under the unit object; other hit colliders
			// sit two levels down.
			if (col.CompareTag("MonsterShadow") || col.CompareTag("SolidierShadow") || col.CompareTag("SolidierFootCollider") || col.CompareTag("MonsterFootCollider"))
				colObj = obj.transform.parent.gameObject;
			else
				colObj = obj.transform.parent.parent.gameObject;

			// damage setting
			if(tempTargetType != "Player" && tempTargetType != "AIPlayer")
			{
                // Units are resolved through BaseUnit on colObj; Player and AIPlayer hits go
                // through GameManager instead.
                baseunit = colObj.GetComponent<BaseUnit>();

				// A wrong-track unit returns before damage, effects and HitCheck, so the bullet
				// keeps flying.
				if(targettrack != -1)
				{
					if(baseunit.track != targettrack)
					{
						return;
					}
				}

				// Zero power skips damage, but the effectState switch below still runs.
				if (this.power != 0f)
				{
					// Percent damage goes through PerHit and bypasses rune reduction, double
					// attack and lifesteal.
					if(isHpPer)
					{
						baseunit.PerHit(this.elemental, this.power, whosType, "long", this.attackType, enemyunit);
					}
					else
					{
						//values setting
						if(effectState == "RUNE_AIRBLOW5")
						{
							// Tier 4 and 5 runes subtract their second value when the target has
							// the matching element: AIR vs EARTH, EARTH vs WATER, WATER vs FIRE,
							// FIRE vs AIR. With 10 and 5, an EARTH target under AIRBLOW5 gets -15.
							if(baseunit.elemental == typeElemental.EARTH)
								tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW5]].attrivalue[1];
						}
						else if(effectState == "RUNE_AIRBLOW4")
						{
							if(baseunit.elemental == typeElemental.EARTH)
								tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW4]].attrivalue[1];
						}
						else if(effectState == "RUNE_EARTHBLOW5")
						{
							if(baseunit.elemental == typeElemental.WATER)
								tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW5]].attrivalue[1];
						}
						else if(effectState == "RUNE_EARTHBLOW4")
						{
							if(baseunit.elemental == typeElemental.WATER)
								tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW4]].attrivalue[1];
						}
						else if(effectState == "RUNE_WATERBLOW5")
						{
							if(baseunit.elemental == typeElemental.FIRE)
								tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW5]].attrivalue[1];
						}
						else if(effectState == "RUNE_WATERBLOW4")
						{
							if(baseunit.elemental == typeElemental.FIRE)
								tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW4]].attrivalue[1];
						}
						else if(effectState == "RUNE_FIREBLOW5")
						{
							if(baseunit.elemental == typeElemental.AIR)
								tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW5]].attrivalue[1];
						}
						else if(effectState == "RUNE_FIREBLOW4")
						{
							if(baseunit.elemental == typeElemental.AIR)
								tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW4]].attrivalue[1];
						}
						else if(effectState == "RUNE_GM_HELLFIRE")
						{
							// HELLFIRE always subtracts its first value, adds its second against
							// AIR, and also applies Burn with strength power * continuepower.
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GM_HELLFIRE]].attrivalue[0];
							
							if(baseunit.elemental == typeElemental.AIR)
								tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GM_HELLFIRE]].attrivalue[1];

							if(baseunit)
								baseunit.Burn(this.power * this.continuepower, this.continuetime);
						}
						
						if(effectState == "HitMotion")
						{
							// This changes whosType for the rest of this bullet's life, so later
							// hits and the effect hits also report "Player".
							whosType = "Player";
						}
						baseunit.Hit(this.elemental, this.power, whosType, "long", this.attackType, this.enemyunit, tempreduce, egnoredef, egnoremdef, true);
						
						// The repeat uses the same power and reduction as the first hit.
						if(doubleAttackPer > 0)
						{
							float gg = Random.Range(0f, 1f);
							if(gg < doubleAttackPer)
								baseunit.Hit(this.elemental, this.power, whosType, "long", this.attackType, this.enemyunit, tempreduce, egnoredef, egnoremdef, true);
						}

						if(bloodPer > 0 && enemyunit != null)
						{
							// Lifesteal is based on power, not on damage dealt, and applies once
							// even if the double attack fires. For example, 200 * 0.1 heals 20.
							enemyunit.Heal(this.power * bloodPer);
						}
					}
				}
			}
			else if(tempTargetType == "Player")
			{
				if(isHpPer)
				{
					// Percent damage on the player is char_maxhp * power with no reduction. For
					// example, 1000 * 0.05 gives 50.
					GameManager.Instance.Hit(this.elemental, enemyunit, attackType, GameManager.Instance.char_maxhp * power, 0, true, egnoredef, egnoremdef);
				}
				else
				{
					//values setting
					if(effectState == "RUNE_AIRBLOW5")
					{
						// Same element pairing as the unit branch, read from the player
						// character's elemental.
						if(GameManager.Instance.char_elemental == typeElemental.EARTH)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW5]].attrivalue[1];
					}
					else if(effectState == "RUNE_AIRBLOW4")
					{
						if(GameManager.Instance.char_elemental == typeElemental.EARTH)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW4]].attrivalue[1];
					}
					else if(effectState == "RUNE_EARTHBLOW5")
					{
						if(GameManager.Instance.char_elemental == typeElemental.WATER)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW5]].attrivalue[1];
					}
					else if(effectState == "RUNE_EARTHBLOW4")
					{
						if(GameManager.Instance.char_elemental == typeElemental.WATER)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW4]].attrivalue[1];
					}
					else if(effectState == "RUNE_WATERBLOW5")
					{
						if(GameManager.Instance.char_elemental == typeElemental.FIRE)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW5]].attrivalue[1];
					}
					else if(effectState == "RUNE_WATERBLOW4")
					{
						if(GameManager.Instance.char_elemental == typeElemental.FIRE)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW4]].attrivalue[1];
					}
					else if(effectState == "RUNE_FIREBLOW5")
					{
						if(GameManager.Instance.char_elemental == typeElemental.AIR)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW5]].attrivalue[1];
					}
					else if(effectState == "RUNE_FIREBLOW4")
					{
						if(GameManager.Instance.char_elemental == typeElemental.AIR)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW4]].attrivalue[1];
					}
					else if(effectState == "RUNE_GM_HELLFIRE")
					{
						tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GM_HELLFIRE]].attrivalue[0];
						
						if(GameManager.Instance.char_elemental == typeElemental.AIR)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GM_HELLFIRE]].attrivalue[1];
					}

					// The player branch has no lifesteal; only the double attack can repeat the
					// hit.
					GameManager.Instance.Hit(this.elemental, enemyunit, attackType, this.power, tempreduce, true, egnoredef, egnoremdef);
					if(doubleAttackPer > 0)
					{
						float hh = Random.Range(0f, 1f);
						if(hh < doubleAttackPer)
							GameManager.Instance.Hit(this.elemental, enemyunit, attackType, this.power, tempreduce, true, egnoredef, egnoremdef);
					}
				}
			}
			else if(tempTargetType == "AIPlayer")
			{
				if(isHpPer)
				{
					// Mirrors the Player branch using the AI character's max hp.
					GameManager.Instance.AIHit(this.elemental, enemyunit, attackType, GameManager.Instance.aichar_maxhp * power, 0, true, egnoredef, egnoremdef);
				}
				else
				{
					//values setting
					if(effectState == "RUNE_AIRBLOW5")
					{
						// The element pairing is read from aichar_elemental.
						if(GameManager.Instance.aichar_elemental == typeElemental.EARTH)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW5]].attrivalue[1];
					}
					else if(effectState == "RUNE_AIRBLOW4")
					{
						if(GameManager.Instance.aichar_elemental == typeElemental.EARTH)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.AIRBLOW4]].attrivalue[1];
					}
					else if(effectState == "RUNE_EARTHBLOW5")
					{
						if(GameManager.Instance.aichar_elemental == typeElemental.WATER)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW5]].attrivalue[1];
					}
					else if(effectState == "RUNE_EARTHBLOW4")
					{
						if(GameManager.Instance.aichar_elemental == typeElemental.WATER)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.EARTHBLOW4]].attrivalue[1];
					}
					else if(effectState == "RUNE_WATERBLOW5")
					{
						if(GameManager.Instance.aichar_elemental == typeElemental.FIRE)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW5]].attrivalue[1];
					}
					else if(effectState == "RUNE_WATERBLOW4")
					{
						if(GameManager.Instance.aichar_elemental == typeElemental.FIRE)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.WATERBLOW4]].attrivalue[1];
					}
					else if(effectState == "RUNE_FIREBLOW5")
					{
						if(GameManager.Instance.aichar_elemental == typeElemental.AIR)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW5]].attrivalue[1];
					}
					else if(effectState == "RUNE_FIREBLOW4")
					{
						if(GameManager.Instance.aichar_elemental == typeElemental.AIR)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.FIREBLOW4]].attrivalue[1];
					}
					else if(effectState == "RUNE_GM_HELLFIRE")
					{
						tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GM_HELLFIRE]].attrivalue[0];
						
						if(GameManager.Instance.aichar_elemental == typeElemental.AIR)
							tempreduce -= DataBase.Instance.runeInfoList[DataBase.Instance.runeenumlist[RUNELIST.GM_HELLFIRE]].attrivalue[1];
					}
					
					GameManager.Instance.AIHit(this.elemental, enemyunit, attackType, this.power, tempreduce, true, egnoredef, egnoremdef);

					if(doubleAttackPer > 0)
					{
						float ii = Random.Range(0f, 1f);
						if(ii < doubleAttackPer)
							GameManager.Instance.AIHit(this.elemental, enemyunit, attackType, this.power, tempreduce, true, egnoredef, egnoremdef);
					}
				}
			}
			
			// After damage, effectState adds its side effect. Almost every case does nothing for
			// Player and AIPlayer targets and requires a resolved baseunit.
			switch(effectState)
			{
				case "mdef_def_down":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
						{
							// Both defense buffs use the same continuepower and duration.
							baseunit.AddBuff(UnitBuffType.DEF_PER, continuepower, continuetime, true);
							baseunit.AddBuff(UnitBuffType.MDEF_PER, continuepower, continuetime, true);
						}
					}
					break;
					
				case "atkspeed_down":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
						{
							baseunit.AddBuff(UnitBuffType.ATTACKSPEED_PER, continuepower, continuetime, true);
						}
					}
					break;

				case "atkspeed_mvspeed_down":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
						{
							baseunit.AddBuff(UnitBuffType.ATTACKSPEED_PER, continuepower, continuetime, true);
							// Attack speed gets continuepower while move speed gets its negation,
							// both for continuetime.
							baseunit.AddBuff(UnitBuffType.MOVESPEED_PER, -continuepower, continuetime, true);
						}
					}
					break;

				case "Poison":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
						{
							baseunit.Poison(continuepower, continuedamage, continuetime);
						}
					}
					break;

				case "CreateIceEarth":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
						{
							baseunit.IcicleSet(continuetime);
						}
					}
					break;

				// WhirlWind has no contact effect here in either branch.
				case "WhirlWind":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
					}
					break;

				case "BuffOverDue":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
				}
				else
				{
					// Only units with an active positive buff are pushed by 1 in the
					// knockbackSpeed direction and hit again for continuepower.
					if(baseunit && baseunit.IsHappyBuff())
					{
						baseunit.KnockbackSet(1f * knockbackSpeed, 0.01f, false, 0f, false);
						baseunit.Hit(this.elemental, continuepower, whosType, "long", this.attackType, this.enemyunit, tempreduce, egnoredef, egnoremdef, true);
					}
				}
				break;

				case "DebuffOverDue":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit && baseunit.IsUnHappyBuff())
						{
							// Same as BuffOverDue, but for units carrying a negative buff.
							baseunit.KnockbackSet(1f * knockbackSpeed, 0.01f, false, 0f, false);
							baseunit.Hit(this.elemental, continuepower, whosType, "long", this.attackType, this.enemyunit, tempreduce, egnoredef, egnoremdef, true);
						}
					}
					break;

				case "OverDue":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
						{
							baseunit.KnockbackSet(1f * knockbackSpeed, 0.01f, false, 0f, false);
						}
					}
					break;


				case "EndWorld":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                            if(baseunit)
                            {
                                // Pushes 35 units in the knockbackSpeed direction.
                                baseunit.KnockbackSet(35f * knockbackSpeed, 0.01f, false, 0f, false);
                            }
					}
					break;

				case "Airborne":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                            if(baseunit)
                            {
                                // Strength is 7 times continuepower, or plain 7 when continuepower
                                // is 0. For example, continuepower 2 gives 14 toward the
                                // knockbackSpeed sign.
                                baseunit.KnockbackSet(7 * knockbackSpeed * (continuepower==0?1:continuepower), 0.01f, true, 0f, false);
                            }
					}
					break;

				case "Freeze":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                            if(baseunit)
                            {
									// Uses the SetIce values: the two flags, continuepower,
									// continuedamage and continuetime.
									baseunit.FreezeSlow(continue_state1, continue_state2, continuepower, continuedamage, continuetime);
                            }
					}
					break;

				case "Stun":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                            if(baseunit)
                            {
                                baseunit.StunSet(continuetime, true, false);
                            }
					}
					break;

				case "WaterBall":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                            if(baseunit)
								baseunit.WaterBallSet(continuetime, false);
					}
					break;

				case "Curse":
					// The skip branch is taken for every tag except exactly "Monster", so only
					// Monster-tagged colliders are cursed.
					if(tempTargetType != "Monster" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                            if(baseunit)
                            {
								baseunit.GetComponent<BaseUnit>().Curse();
                            }
					}
					break;

				case "Shock":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                            if(baseunit)
                            {
                                baseunit.Shock(continuetime);
                            }
					}
					break;


				case "Burn":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                            if(baseunit)
                            {
                                // Burn strength scales with hit power. For example, power 100 with
                                // continuepower 0.2 gives 20 for continuetime.
                                baseunit.Burn(this.power * this.continuepower, continuetime);
                            }
					}
					break;

				case "NowDeath":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						// Instant kill skips bosses and units already dying.
						if(baseunit && !baseunit.IamBoss && !baseunit.isHitDead)
						{
							baseunit.NowDeathSet("nowdeath", "long");
						}
					}
					break;

				case "BurnAddDamage_Short":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit && baseunit.state_burn)
						{
							// The extra "short" hit of continuepower lands only on burning units
							// and uses no reduction or defense ignoring.
							baseunit.Hit(elemental, continuepower, whosType, "short", attackType, enemyunit, 0f, false, false, true);
						}
					}
					break;

				case "WaterBall_Death":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						// Instant kill applies only to non-boss units currently in the WATERBALL
						// state.
						if(baseunit && baseunit.state == BaseUnit.MonState.WATERBALL && !baseunit.IamBoss && !baseunit.isHitDead)
						{
							baseunit.NowDeathSet("nowdeath", "long");
						}
					}
					break;
				case "Electric_Death":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						// Instant kill applies only to non-boss units currently shocked.
						if(baseunit && baseunit.state_shock && !baseunit.IamBoss && !baseunit.isHitDead)
						{
							baseunit.NowDeathSet("nowdeath", "long");
						}
					}
					break;

				case "Hurt":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
                        {
							baseunit.AddBuff(UnitBuffType.HURT, 0, continuetime, true);
						}
					}
					break;
				case "PowerDown":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
                        {
							baseunit.AddBuff(UnitBuffType.POWER_PER, continuepower, continuetime, true);
						}
					}
					break;

				case "NoAttack":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
                        {
							baseunit.AddBuff(UnitBuffType.NOATTACK, 0, continuetime, true);
						}
					}
					break;

				case "DrainCurse":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
                        {
							baseunit.AddBuff(UnitBuffType.DRAINCURSE, continuepower, continuetime, true);
						}
					}
					break;

				case "MDEF_DOWN":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
                        {
							baseunit.AddBuff(UnitBuffType.MDEF_PER, continuepower, continuetime, true);
						}
					}
					break;

				case "DamageDown":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
                        {
							baseunit.AddBuff(UnitBuffType.DAMAGEREDUCE_PER, continuepower, continuetime, true);
						}
					}
					break;
					
				case "SlowAttackSpeed":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
						if(baseunit)
                        {
							baseunit.AddBuff(UnitBuffType.ATTACKSPEED_PER, continuepower, continuetime, true);
						}
					}
					break;
					
					
				case "Volcano":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                        // Spawns a fire column bomb at the struck unit from the pool. The bomb
                        // hits NotMonsterFoot targets with this bullet's power, its collider opens
                        // at frame 3, and nothing spawns if no slot is free.
                        bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
                        if(bulletNum != -1)
                        {
        					Bullet_Bomb isboom = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);

							// The bomb gets no firing unit and a zero target; its main animation
							// runs 12 frames and its under 9 frames at 0.05 s each.
							isboom.Init(elemental, attackType, null, baseunit.transform.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "column_fire_", 12, 0.05f, true);
        					isboom.SetUnder(GameManager.Instance.GetAtlas("common_effect"), "under_firecolumn_", 9, 0.05f, -1, false);
        					isboom.Start_Under();
        					isboom.SetSpritePos(new Vector3(-12f, -38f, 0));
        					isboom.SetColNumber(3);
        					isboom.SetTargetInfo(bulletNum, "Monster", "NotMonsterFoot", true, power, string.Empty, 0f, 0f);
        					isboom.SetCollider(Vector3.zero, new Vector3(120f, 40f, 1f));
                        }
					}
					break;

				case "AttackHeal":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                        if(baseunit)
                        {
							baseunit.Buff_Heal(continuepower, true);
                        }
                        // Clearing these stops HitCheck from starting the hit animations. Collider
                        // toggling by name closes hits 0.1 s after contact and reopens them after
                        // continuetime, so the same heal can land again.
                        colNextUnder = false;
                        colNextBoom = false;
                        Invoke("SetCloseCollider", 0.1f);
                        Invoke("SetOpenCollider", continuetime);
					}
					break;

				case "Heal":
					if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
					{
					}
					else
					{
                        if(baseunit)
						{
							// Passes false where AttackHeal passes true; the heal amount is
							// continuepower either way.
							baseunit.Buff_Heal(continuepower, false);
						}
					}
					break;
			}

			// Called for every accepted contact, including ones with zero power.
			HitCheck();
		}
	}

	/// <summary>
	/// Empty hook that subclasses can override.
	/// </summary>
	protected virtual void UnderCol()
	{

	}

	/// <summary>
	/// Decides after each accepted hit whether the bullet latches, switches to a hit animation, is
	/// destroyed, or keeps going.
	/// </summary>
	void HitCheck()
	{
		// Single-target bullets latch immediately; area bullets latch only when the scope count is
		// reached or the bullet is a pass bullet.
		if (!isScope)
		{
            isHit = true;
		}
		else
		{
			if(isScopeCount)
			{
				if(nowScopeCount >= maxScopeCount)
				{
					isHit = true;
				}
			}
			else if(isPass)
			{
				isHit = true;
			}
		}

		// Under takes priority over boom; both stop movement and hide the main sprite instead of
		// destroying.
		if (colNextUnder)
		{
			move = false;
			this.sprite_sprite.gameObject.SetActive(false);
			Start_Under();
		}
		else if (colNextBoom)
		{
			move = false;
			this.sprite_sprite.gameObject.SetActive(false);
			Start_Boom();
		}
		else if(!playBoom && !playUnder && !isScope && !deathless)
		{
			Destroy();
		}

		// Pass bullets clear the latch after each hit. With SetPass(3), hits one and two let later
		// contacts through, and the third reaches 3 and destroys the bullet.
		if(isPass && isHit)
		{
			passcount++;
			if(passcount >= maxPasscount)
			{
				isHit = true;
				Destroy();
			}
			isHit = false;
		}
	}

	/// <summary>
	/// Runs on every physics step while overlapping, only for puddle and tornado bullets.
	/// tempTargetType is not reset here, so it keeps the value from the previous trigger callback
	/// unless a branch below replaces it.
	/// </summary>
	public virtual void OnTriggerStay(Collider col)
	{
		if(effectState != "Puddle" && effectState != "DamagePuddle" && effectState != "Tornado")
			return;

		// Only NotMonster and NotMonsterShadow substitute tags; other target types must equal the
		// collider tag directly.
		if(targetType == "NotMonster")
		{
			if (col.CompareTag("Player") || col.CompareTag("Solidier"))
			{
                // 적 공격 경우 체크 & 동시공격 시 해당 유닛 체크
				tempTargetType = col.tag;
			}
		}
		else if(targetType == "NotMonsterShadow")
		{
			if (col.CompareTag("SolidierShadow") || col.CompareTag("Player") || col.CompareTag("SolidierFootCollider"))
			{
				tempTargetType = col.tag;
			}
		}
		if(tempTargetType == col.tag)
		{
			
			// Same parent lookup as OnTriggerEnter: shadow and foot colliders are one level deep,
			// others two.
			if (col.CompareTag("MonsterShadow") || col.CompareTag("SolidierShadow") || col.CompareTag("SolidierFootCollider") || col.CompareTag("MonsterFootCollider"))
				colObj = col.gameObject.transform.parent.gameObject;
			else
				colObj = col.gameObject.transform.parent.parent.gameObject;

			// damage setting
			if(tempTargetType != "Player" && tempTargetType != "AIPlayer")
			{
				baseunit = colObj.GetComponent<BaseUnit>();
			}

			if(effectState == "Puddle")
			{
				if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
				{
				}
				else
				{
					// The list check ensures the buff is added once per unit, not on every physics
					// step.
					if(puddleList.Contains(baseunit) == false)
					{
						puddleList.Add(baseunit);
						// PUDDLESPEED is passed continuetime as its value and -1 as its duration;
						// the buff ends only through OnTriggerExit or Destroy.
						baseunit.AddBuff(UnitBuffType.PUDDLESPEED, continuetime, -1, true);
					}
				}
			}
			else if(effectState == "DamagePuddle")
			{
				if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
				{
				}
				else
				{
					// Units are only listed here; PuddleDamageInvoke deals the damage.
					if(puddleDamageList.Contains(baseunit) == false)
						puddleDamageList.Add(baseunit);
				}
			}

			if(effectState == "Tornado")
			{
				if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
				{
				}
				else
				{
					if(tornadoList.Contains(baseunit) == false)
					{
						// Tornado capture is WaterBallSet with true; Contains ensures it is
						// applied once per entry.
						tornadoList.Add(baseunit);
						baseunit.WaterBallSet(continuetime, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Hits each listed unit for continuepower every second, with no element and no attacker. The
	/// first run comes 0.1 s after SetTargetInfo, so a unit inside for 3 s takes about 3 ticks.
	/// </summary>
	void PuddleInvoke()
	{
		for(int i=0;i<puddleList.Count;i++)
		{
			puddleList[i].Hit(typeElemental.NONE, continuepower, null, "long", attackType, null, 0f, false, false, true);
		}

		// Reschedules itself; only Destroy's CancelInvoke ends the loop.
		Invoke("PuddleInvoke", 1f);
	}

	/// <summary>
	/// Same loop as PuddleInvoke, but the ticks carry the bullet's elemental.
	/// </summary>
	void PuddleDamageInvoke()
	{
		for(int i=0;i<puddleDamageList.Count;i++)
		{
			puddleDamageList[i].Hit(this.elemental, continuepower, null, "long", attackType, null, 0f, false, false, true);
		}

		Invoke("PuddleDamageInvoke", 1f);
	}

	/// <summary>
	/// Mirrors OnTriggerStay's tag matching to release the effect from a unit leaving the area.
	/// </summary>
	public virtual void OnTriggerExit(Collider col)
	{
		if(effectState != "Tornado" && effectState != "Puddle" && effectState != "DamagePuddle")
			return;

		if(targetType == "NotMonster")
		{
			if (col.CompareTag("Player") || col.CompareTag("Solidier"))
			{
                // 적 공격 경우 체크 & 동시공격 시 해당 유닛 체크
				tempTargetType = col.tag;
			}
		}
		else if(targetType == "NotMonsterShadow")
		{
			if (col.CompareTag("SolidierShadow") || col.CompareTag("Player") || col.CompareTag("SolidierFootCollider"))
			{
				tempTargetType = col.tag;
			}
		}
		
		if(tempTargetType == col.tag)
		{
			if (col.CompareTag("MonsterShadow") || col.CompareTag("SolidierShadow") || col.CompareTag("SolidierFootCollider") || col.CompareTag("MonsterFootCollider"))
				colObj = col.gameObject.transform.parent.gameObject;
			else
				colObj = col.gameObject.transform.parent.parent.gameObject;

			// damage setting
			if(tempTargetType != "Player" && tempTargetType != "AIPlayer")
			{
				baseunit = colObj.GetComponent<BaseUnit>();
			}

			if(effectState == "Tornado")
			{
				if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
				{
				}
				else
				{
					// Only units actually captured are released, so an exit without a matching
					// entry does nothing.
					if(tornadoList.Contains(baseunit))
					{
						baseunit.StopTornado();
						tornadoList.Remove(baseunit);
					}
				}
			}
			else if(effectState == "Puddle")
			{
				if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
				{
				}
				else
				{
					if(puddleList.Contains(baseunit))
					{
						// Ends the slow that was applied on entry and stops the PuddleInvoke
						// damage for that unit.
						baseunit.FinishBuff(UnitBuffType.PUDDLESPEED);
						puddleList.Remove(baseunit);
					}
				}
			}
			else if(effectState == "DamagePuddle")
			{
				if(tempTargetType == "Player" || tempTargetType == "AIPlayer")
				{
				}
				else
				{
					// Removing the unit ends its ticks; there is no buff to finish for damage
					// puddles.
					if(puddleDamageList.Contains(baseunit))
						puddleDamageList.Remove(baseunit);
				}
			}
		}
	}
}
