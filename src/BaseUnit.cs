/*
 * Shared combat behaviour for one battlefield unit, where typeNameStr "solidier" or "monster"
 * picks its side: movement state, crowd control, timed buffs, status effects, shields and damage.
 * OnceInit caches the child sprites under "moveRoot" and must run before Init, which clears
 * per-life state and starts the 0.1 s TimeCheckBuff ticker. Apart from Init's reset to NONE, state
 * changes go through ChangeState, which asks a virtual Change* hook and, when the hook returns
 * true, commits the state and starts the matching motion coroutine. Crowd control from outside
 * enters through the *Set methods and OutChangeState, which screen immunities first. BuffSum
 * rebuilds speed, attack interval, range and maximum HP from the before* base values whenever
 * buffList changes and on every ticker pass, and Hit turns raw damage into a defense-scaled
 * amount, spends it on a shield, then on HP, and passes lethal results to the survival runes or
 * NowDeathSet.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseUnit : MonoBehaviour
{
	/// <summary>
	/// Compared with "solidier" and "monster" throughout: it sets the popup side in Hit, the
	/// knockback direction, the spawn position in GetSetPos, the head bomb's target layers and the
	/// source string used when a knockback also deals damage.
	/// </summary>
	[HideInInspector]
	public string typeNameStr;
	[HideInInspector]
	public UnitTribe tribeType;
	[HideInInspector]
	public string attackType;
	[HideInInspector]
	public string monNameStr;
	[HideInInspector]
	public int width;
	[HideInInspector]
	public int height;
	[HideInInspector]
	public int spriteHeight;
	[HideInInspector]
	public int spriteWidth;
	[HideInInspector]
	public int deadHeight;
	[HideInInspector]
	public string airType;
	[HideInInspector]
	public int AirY;
	[HideInInspector]
	public int aiY;

	public bool helloGate = false;
	public bool helloAi = false;
	public bool helloPlayer = false;
	[HideInInspector]
	protected int infinitySpecial = -1;
	/// <summary>
	/// When true, OnceInit looks up only the core children (effect, HP bar, shadow, sprite) and
	/// skips the stun, symbol, state, heal, bash, waterball, headbomb and curse children.
	/// </summary>
	protected bool isLittle = false;
	protected bool isCostCur = true;

	public int track;
	public int targetTrack;
	public int row;
	/// <summary>
	/// state is the committed state; ChangeState copies it into beforeState on every call that
	/// passes its first checks, and nextState is the state HitAnimation enters once the spawn
	/// effect finishes, which Init sets to WALK.
	/// </summary>
	public MonState state;
	public MonState beforeState;
	public MonState nextState;
	/// <summary>
	/// ChangeState resets loopTime to initloopTime on every real state change, and BuffSum rescales
	/// initloopTime while the unit walks, jumps or runs, so loopTime is the per-state working copy
	/// of the frame interval.
	/// </summary>
	public float initloopTime = 0.05f;
	public float loopTime = 0.05f;
	protected int level;
	protected int walknum = 0;
	protected int attacknum = 0;
	protected int hitnum = 0;
	protected int idlenum = 0;
	protected int breathnum = 0;
	protected string stateStr;
	public bool isSkillHit = false;
	public bool initSkillHit = false;
	protected Color thisColor = Color.white;
	protected int num = 0;
	protected int maxnum = 0;
	[HideInInspector]
	public string attackLength;
	/// <summary>
	/// FreezeSlow is resisted when a rolled rune percent falls below this value; Init sets it to 0,
	/// so the field default only holds before the first Init.
	/// </summary>
	protected float stateperfreeze = 100f;
	public float speed;
	public float initspeed = 0f;
	/// <summary>
	/// beforespeed is the unbuffed move speed; BuffSum rebuilds speed from it, so writing speed
	/// directly lasts only until the next buff tick.
	/// </summary>
	public float beforespeed;
	protected float searchXvalue = 50f;
	/// <summary>
	/// Knockback arc: knockaccel starts at knockmaxaccel and drops by knockaccelSpeed each step,
	/// and each step raises moveRoot by knockbackupspeed times knockaccel, so going from 2 to -2 in
	/// steps of 0.2 takes about twenty steps of rising then falling.
	/// </summary>
	private float knockbackupspeed = 8f;
	protected MonState knockNextState;
	private float knockaccel = 2f;
	private float knockmaxaccel = 2f;
	private float knockaccelSpeed = 0.2f;
	/// <summary>
	/// Airborne arc used by AirboneMove: accel runs from maxaccel down to -maxaccel in steps of
	/// accelSpeed, so 5 to -5 at 0.25 is forty steps of 0.03 s plus a 0.4 s hang near the top.
	/// </summary>
	private float accel = 5f;
	private float maxaccel = 5f;
	private float accelSpeed = 0.25f;
	/// <summary>
	/// Set while an AttackPossible call is queued so SetAttackPossibleInit does not schedule a
	/// second one.
	/// </summary>
	private bool callAtkPossible = false;
	/// <summary>
	/// egnore_statebad blocks every crowd-control and damage-over-time effect at once, while the
	/// narrower flags below each block one effect; Init clears them all, so any immunity has to be
	/// set again after Init.
	/// </summary>
	public bool egnore_statebad = false;
	protected bool buff_egnore_statebad = false;
	protected bool egnore_knockback = false;
	protected bool egnore_icicle = false;
	protected bool egnore_stun = false;
	protected bool egnore_waterball = false;
	protected bool egnore_burn = false;
	protected bool egnore_poison = false;
	protected bool egnore_shork = false;
	protected bool egnore_freeze = false;
	protected bool egnore_bloodloss = false;
	/// <summary>
	/// maxhp is recomputed by BuffSum from inithp and the rune and buff percentages, and hp is
	/// clamped down to it each time.
	/// </summary>
	public float inithp = 0;
	public float maxhp = 0;
	public float hp = 0;
	public float initpower = 0;
	public float beforepower = 0;
	public float power = 0;
	public float def = 0;
	public float mdef = 0;
	[HideInInspector]
	public float elemental_damage_add_per = 0;	// 자기가 원소 공격시 추가되는 데미지. ex) 0.1 -> 10%의 추가피해
	[HideInInspector]
	public float elemental_damage_minus_per = 0;// 원소 공격 받을시 감소되는 데미지. ex) 0.1 -> 10%의 감소피해
	public float potionpower_per = 0f;
	public float runepower_add = 0f;
	public float runepower_per = 0f;
	public float guildpower = 0;
	public float rune_attackrange_per = 0;	// 공격시 범위 상승치 비율(1 = 100%, 2 = 200%)
	public float rune_hp_per = 0; // 룬효과 hp변경 비율
	public float rune_hp_ab = 0; // 룬효과 hp변경 수치
	public float guild_def_per = 0;
	public float guild_mdef_per = 0;
	public float rune_def_per = 0;	// 방어비율(0.2면 20%의 데미지 감소)
	public float rune_mdef_per = 0;
	public float potion_def = 0;
	public float potion_mdef = 0;
	public float rune_ppass_per = 0;
	public float rune_mpass_per = 0;
	[HideInInspector]
	public bool monsterNullCheck;
	/// <summary>
	/// These belong to the attacker: Hit adds them, plus rune_ppass_per or rune_mpass_per, to the
	/// damage multiplier, so 0.1 makes a hit 10% stronger after the defender's reduction.
	/// </summary>
	public float pass_physics = 0;
	public float pass_magic = 0;
	public typeElemental elemental;
	/// <summary>
	/// When false, Hit floors hp at 0 but never calls NowDeathSet, leaving the unit alive at zero
	/// HP; OnceInit sets it to true.
	/// </summary>
	public bool isHitDead;
	public float initAttackTerm = 0;
	public float beforeAttackTerm = 0;
	/// <summary>
	/// Delay in seconds before AttackPossible re-enables attacking, rebuilt by BuffSum from
	/// beforeAttackTerm, so a larger value means slower attacks.
	/// </summary>
	public float attackTerm = 0;
	public int attackrange = 0;				// 공격범위를 저장
	public int initAttackRange = 0;			// 최초 공격범위를 저장
	public int beforeAttackRange = 0;		// 이전 공격범위 기록용 변수
	protected int attackCheckFrame = 0;
	public bool attackPossible;
	[HideInInspector]
	public bool isAI = false;
	protected bool isTemper = false;		// 뎀퍼 체크
	protected bool isReverseCall = false;	// 역소환 체크
	protected bool isByeSprite = false;		// 바이에 스프라이트 체크
	/// <summary>
	/// Keeps HeadBombSet from stacking a second bomb on the same unit; Init clears it in case the
	/// coroutine was cut off by deactivation.
	/// </summary>
	bool isHeadBomb = false;
	protected bool callCheckEnemy = false;	// 적 체크코루틴
	protected bool isCheckEnemy = false;	// 적 체크코루틴 있을때만
	protected MonState noEnemyNextState; // 적을찾지 못했을때 갈 상태

	[HideInInspector]
	public bool egnore_airborn;
	[HideInInspector]
	public bool tempEgnoreAirborn = false;
	[HideInInspector]
	public float knockbackSpeed;
	private float knockLoopTime;
	protected bool isknockAir = false;
	/// <summary>
	/// Added to the per-hit reduction inside Hit's defense product, so 0.2 removes a further 20% of
	/// the remaining damage.
	/// </summary>
	protected float damagereduction = 0f;
	protected float healhp = 0f;
	public Color initColor;
	protected Color damageColor;
	/// <summary>
	/// Gates every tint and color fade: Hit's red flash, the poison and freeze tints and
	/// BaseUpdate's restart of DamageColor.
	/// </summary>
	protected bool colorchange;
	private float damageTime = 0f;
	protected bool isColoring = false;
	/// <summary>
	/// Last popup taken from dmgMng.Appear; the immunity notices in OutChangeState and the *Set
	/// methods reuse it and show nothing until a popup has been taken at least once.
	/// </summary>
	private DamageEffect damageObj;
	private float airboneSpeed = 0f;
	/// <summary>
	/// While shieldlife is true, Hit spends damage on shieldhp instead of hp.
	/// </summary>
	public bool shieldlife = false;
	protected float shieldhp = 0;
	protected bool itemdrop;
	protected int bulletNum = 0;
	protected float randf;
	protected bool isStateEfcLoop = false;
	protected bool isHealEfcLoop = false;
	public int nextAttack;
	protected bool nextAttackComplete = false;

	public float rune_attackterm_ab = 0;
	public float potion_attackterm_per = 0;
	public float rune_attackterm_per =0;
	public float rune_movespeed_ab = 0;
	public float potion_movespeed_per = 0;
	public float rune_movespeed_per = 0;

	protected Vector3 pos;
	protected float tempf;
	protected Vector3 thisLocalPos;
	protected Vector3 moveRotBefore;
	protected Vector3 bashPos;
	protected Vector3 waterballPos;
	protected Vector3 iciclePos;
	protected Vector3 hitPos;
	protected Vector3 deadPos;
	int effectNum = 0;
	string effectName;
	float effectTime = 0f;
	protected Transform searchTempTrans;

	public Transform trans;
	[HideInInspector]
	public tk2dSprite thisSprite;
	[HideInInspector]
	public GameObject moveRoot;
	[HideInInspector]
	public Transform moveRootTrans;
	protected int enemyGate = 0;
	protected BoxCollider bodyCollider;
	public GameObject enemy;
	public Transform enemyTrans;
	public BaseUnit enemyScript;
	protected GameObject effect;
	protected Transform effecttrans;

	protected Vector2 shadowBefore;

	protected TweenRotation moveRot;
	protected tk2dClippedSprite hpguage;
	protected tk2dSprite hpback;

	/// <summary>
	/// Three icon slots above the HP bar; RealSort fills them with the first three visible buffs in
	/// list order.
	/// </summary>
	protected tk2dSprite[] symbolObj = new tk2dSprite[3];

	protected tk2dSprite waterballeffect;
	protected tk2dSprite headeffect;
	[HideInInspector]
	public float waterballScale;
	protected tk2dSprite basheffect;
	protected tk2dSprite stuneffect;		// 스턴이펙트
	protected tk2dSprite stateeffect;		// 상태효과
	protected tk2dSprite healeffect;		// 힐 효과
	protected tk2dSprite shieldObj;			// 보호막오브젝트
	protected tk2dSprite shadowSprite;		// 그림자 스프라이트
	protected tk2dSprite effectSprite;
	protected tk2dSprite symbolLine;

	protected HammerDamage hamDmg;

	protected Vector3 beforeMoveRootPos;
	private Vector3 wakePos;				// 깰떄 업데이트를 위한 위치 저장변수

	protected int airboneState = 0;		// 0 : 첫 도약 타입, 1 : 도약에서 1번째 떨어질때, 2 : 도약 마지막 떨어질때

	private Vector3 knockAirPos;
	private Vector3 knockPos;
	protected Vector3 stunAirPos;

	protected bool isstunAir;
	protected bool isTornado;

	/// <summary>
	/// Shared by StunMove, IcicleAni and the WATERBALL state, which reuses StunMove.
	/// </summary>
	protected float stunTime = 0f;
	protected float stunMaxTime = 0f;

	protected int icicleNum = 0;
	private float tornadoSpeed = 1f;
	private float tempTime = 0f;
	/// <summary>
	/// Absolute moveRoot height where the stun lift stops, set to the starting height plus 50 when
	/// StunMove begins.
	/// </summary>
	private float airY = 0f;
	
	[HideInInspector]
	public bool isStartAni = false;

	protected int rand;
	float hammerdmg;
	bool stunImageView;
	int per1 = 0;
	int per2 = 0;

	float trackf;

	#region 버프 관련 변수
	string buffName;
	int[] buffnum = new int[3];
	/// <summary>
	/// AddBuff removes an existing entry of the same type before adding, so the list holds at most
	/// one entry per type added through it.
	/// </summary>
	protected List<_tagBuffState> buffList = new List<_tagBuffState>();
	public float buff_power_per;
	public float buff_power_ab;
	public float buff_attackspeed_per;
	public float buff_attackspeed_ab;
	public float buff_movespeed_per;
	public float buff_movespeed_ab;
	public float buff_def_per;
	public float buff_mdef_per;
	public float buff_scope_per;
	public float buff_scope_ab;
	public float buff_damagereduce_per;
	public float buff_damagereduce_ab;
	public float buff_hp_per;
	protected bool egnore_buff;
	private _tagBuffState tempBuff;

	/// <summary>
	/// Scratch shared by AddBuff and TimeCheckBuff to remember which index to remove after the scan
	/// loop ends.
	/// </summary>
	private bool isBuffDelete = false;
	private int deleteBuffIndex = 0;

	/// <summary>
	/// Cleared and rebuilt by every BuffSum pass, so they reflect only the current buff list.
	/// </summary>
	protected bool noAttack;
	protected bool noMove;
	protected bool isInvincible;
	protected bool isFightFood;
	protected bool isWarOfGod;

	/// <summary>
	/// Side bonuses for the "aibattle" stage, set in BuffSum from gate states and added to the buff
	/// percentages.
	/// </summary>
	public float aibuff_movespeed;
	public float aibuff_power;
	public float aibuff_def;
	public float aibuff_mdef;

	/// <summary>
	/// One SortBuffEffect animation runs at a time; later calls return at once and rely on the
	/// running one's closing RealSort to show their icon.
	/// </summary>
	private bool isBuffEffecting = false;
	private int tempBuffNum = 0;

	private int buffindex = 0;

	#endregion

	public bool IamBoss = false;
	public bool bossDead;

	public float effectorscale_set = 2f;

	protected tk2dSprite bashSprite;
	protected tk2dSprite curseeffect;
	protected TweenScale bashScale;
	protected int bashnum = 0;
	protected bool bashping = false;
	protected bool bashSpriteLife;
	int bashcount = 0;
	protected Color bashColor = Color.white;
	protected bool bash;
	int bashloopcount = 3;

	/// <summary>
	/// Position for the zero-damage and immunity popups; it is recomputed only when a hit's damage
	/// comes out at zero or less.
	/// </summary>
	Vector2 Moverotpos;
	bool outheal;
	bool isChangeState;
	protected GameObject tempObj;

	Vector3 checkPos1;
	Vector3 checkPos2;
	Vector3 colPos;
	Rect checkRect1;
	Rect checkRect2;
	/// <summary>
	/// Clip rectangle for the HP gauge; Hit, HealHit and SetHp set its width to hp/maxhp.
	/// </summary>
	Rect rect = new Rect(0f,0f,1f,1f);
	string stateefcstr;
	int stateefcmaxnum = 0;
	int healefcmaxnum = 0;
	float burnDamage = 0f;
	float healDamage = 0f;
	public bool state_burn = false;
	public bool state_bloodloss = false;
	public bool state_shock = false;
	public bool state_poison = false;
	public bool state_freezeslow = false;

	int curseNum = 0;
	int effnum = 0;
	int healeffnum = 0;
	int steffnum = 0;
	protected bool isStuning = false;

	float r;
	float g;
	float b;

	/// <summary>
	/// When set, NowDeathSet starts GameManager.lastMonster for this unit, as boss deaths also do.
	/// </summary>
	public bool nalast = false;
	[HideInInspector]
	public bool isNoDeadCount = false;
	string shieldname;
	int maxshieldnum = 0;
	/// <summary>
	/// haveshield blocks a second SetShield until FinishShield runs; shieldinvincible keeps
	/// shieldhp from dropping.
	/// </summary>
	private bool shieldinvincible;
	private bool haveshield = false;
	int shieldtrack = -1;
	/// <summary>
	/// Frame interval captured by ReadTextFile; BuffSum scales initloopTime from it by the ratio of
	/// base to current speed.
	/// </summary>
	float beforeAniSpeed = 0.05f;

	/// <summary>
	/// Caches components once per object. moveRoot holds every visual, and moveRotBefore records
	/// its resting local position, which Init, the WAKE landing and the knockback landing restore.
	/// Children are found by fixed names; Transform.Find returns null for a missing name, so the
	/// chained calls throw for a prefab that lacks one.
	/// </summary>
	public virtual void OnceInit() {
		trans = transform;
		isHitDead = true;
		airboneSpeed = 3f;
		runepower_add = 0f;
		runepower_per = 0f;
		potionpower_per = 0f;
		guildpower = 0f;
		rune_def_per = 0f;
		rune_mdef_per = 0f;
		potion_mdef = 0f;
		potion_def = 0f;
		pass_physics = 0f;
		pass_magic = 0f;
		moveRoot = trans.Find("moveRoot").gameObject;
		moveRootTrans = moveRoot.transform;
		moveRotBefore = moveRootTrans.localPosition;
		moveRot = moveRoot.GetComponent<TweenRotation>();
		effect = moveRoot.transform.Find("effect").gameObject;
		effect.SetActive(false);
		effecttrans = effect.transform;
		effectSprite = effect.GetComponent<tk2dSprite>();
		hpback = moveRoot.transform.Find("hp_back").GetComponent<tk2dSprite>();
		hpguage = moveRoot.transform.Find("hp_guage").GetComponent<tk2dClippedSprite>();

		shadowSprite = trans.Find("shadow").GetComponent<tk2dSprite>();
		shadowBefore = Vector2.one;

		if(!isLittle) {
			stuneffect = moveRoot.transform.Find("stuneffect").GetComponent<tk2dSprite>();
			stuneffect.gameObject.SetActive(false);

			symbolLine = moveRootTrans.Find("symbolline").GetComponent<tk2dSprite>();
			symbolLine.gameObject.SetActive(false);

			symbolObj[0] = moveRootTrans.Find("symbol0").GetComponent<tk2dSprite>();
			symbolObj[0].gameObject.SetActive(false);
			symbolObj[1] = moveRootTrans.Find("symbol1").GetComponent<tk2dSprite>();
			symbolObj[1].gameObject.SetActive(false);
			symbolObj[2] = moveRootTrans.Find("symbol2").GetComponent<tk2dSprite>();
			symbolObj[2].gameObject.SetActive(false);

			// Stacks all three buff icons 10 units above the HP background; RealSort later spreads
			// them on x.
			for(int i = 0; i < symbolObj.Length; i++) {
				symbolObj[i].transform.localPosition = new Vector3(0f, hpback.transform.localPosition.y + 10f, 0f);
			}

			stateeffect = moveRoot.transform.Find("stateeffect").GetComponent<tk2dSprite>();
			stateeffect.gameObject.SetActive(false);

			healeffect = moveRoot.transform.Find("healeffect").GetComponent<tk2dSprite>();
			healeffect.gameObject.SetActive(false);

			bashSprite = moveRoot.transform.Find("bashsprite").GetComponent<tk2dSprite>();
			bashScale = bashSprite.GetComponent<TweenScale>();

			waterballeffect = moveRootTrans.Find("waterball").GetComponent<tk2dSprite>();
			waterballeffect.gameObject.SetActive(false);
			waterballScale = waterballeffect.transform.localScale.x;

			headeffect = moveRootTrans.Find("headbomb").GetComponent<tk2dSprite>();
			headeffect.gameObject.SetActive(false);

			basheffect = moveRootTrans.Find("basheffect").GetComponent<tk2dSprite>();
			basheffect.gameObject.SetActive(false);

			// Effect home positions are read from the prefab so later code can move the effects
			// and put them back; the ice offset is fixed instead.
			bashPos = basheffect.transform.localPosition;
			waterballPos = waterballeffect.transform.localPosition;
			iciclePos = new Vector3(0f, -12f, 0f);

			hitPos = effect.transform.localPosition;
			// The death and spawn effects reuse the hit effect's position.
			deadPos = hitPos;

			curseeffect = moveRoot.transform.Find("curseeffect").GetComponent<tk2dSprite>();
			curseeffect.transform.localScale = Vector3.one;
		}
		thisSprite = moveRoot.transform.Find("sprite").GetComponent<tk2dSprite>();
		bodyCollider = thisSprite.gameObject.GetComponent<BoxCollider>();
	}

	public void SetLevel(int _level) {
		level = _level;
	}

	/// <summary>
	/// Destroy only deactivates the object, so Init must undo everything a previous life left
	/// behind. It sets state to NONE, which makes OutChangeState ignore crowd control until
	/// HitAnimation finishes the spawn effect and enters nextState. StopAllCoroutines and
	/// CancelInvoke run before InvokeRepeating, so exactly one TimeCheckBuff ticker exists
	/// afterwards.
	/// </summary>
	public virtual void Init() {
		isNoDeadCount = false;
		isStartAni = false;
		moveRootTrans.localPosition = moveRotBefore;
		egnore_statebad = false;
		egnore_knockback = false;
		egnore_icicle = false;
		egnore_stun = false;
		egnore_waterball = false;
		egnore_burn = false;
		egnore_poison = false;
		egnore_shork = false;
		egnore_freeze = false;
		egnore_bloodloss = false;
		egnore_airborn = false;

		isTemper = false;
		isReverseCall = false;
		isByeSprite = false;
		isHeadBomb = false;
		stateperfreeze = 0f;
		shieldlife = false;
		damagereduction = 0f;
		nextAttack = -1;
		nextAttackComplete = false;
		isStuning = false;
		colorchange = true;
		// egnore_airborn was cleared above, so this also clears the airborne block.
		tempEgnoreAirborn = egnore_airborn;
		num = 0;
		maxnum = 0;
		monsterNullCheck = true;
		itemdrop = true;
		isStateEfcLoop = false;
		isHealEfcLoop = false;
		damageTime = 0f;
		isColoring = false;
		isTornado = false;
		thisColor = Color.white;
		damageColor = Color.white;

		bash = false;
		bashping = false;
		bashScale.enabled = false;
		bashSprite.gameObject.SetActive(false);
		thisSprite.color = Color.white;
		bashSpriteLife = false;
		bodyCollider.enabled = true;

		callAtkPossible = false;

		ClearEnemy();
		attackPossible = true;
		nextState = MonState.WALK;
		effect.SetActive(false);

		if(shieldObj != null) {
			shieldObj.gameObject.SetActive(false);
		}
		healeffect.gameObject.SetActive(false);
		stateeffect.gameObject.SetActive(false);
		stuneffect.gameObject.SetActive(false);
		symbolLine.gameObject.SetActive(false);
		symbolObj[0].gameObject.SetActive(false);
		symbolObj[1].gameObject.SetActive(false);
		symbolObj[2].gameObject.SetActive(false);
		shadowSprite.gameObject.SetActive(true);
		waterballeffect.gameObject.SetActive(false);
		basheffect.gameObject.SetActive(false);
		curseeffect.gameObject.SetActive(false);
		state = MonState.NONE;
		noEnemyNextState = MonState.WALK;
		initColor = Color.white;
		StopAllCoroutines();
		CancelInvoke();
		InvokeRepeating("TimeCheckBuff", 0.1f, 0.1f);
	}

	/// <summary>
	/// Restarts the DamageColor fade whenever the sprite no longer matches initColor and no fade is
	/// running, then advances the WAKE landing: moveRoot drops 500 units per second times
	/// gameTimeScale, about 8.3 per frame at 60 fps and scale 1, and snaps to its rest height
	/// before switching to knockNextState.
	/// </summary>
	public void BaseUpdate() {
		if(!isColoring && thisSprite.color != initColor && colorchange) {
			StartCoroutine("DamageColor");
		}
		switch(state) {
		case MonState.WAKE:
		{
			wakePos = moveRootTrans.localPosition;
			wakePos.y -= Time.deltaTime * 500f * GameManager.Instance.gameTimeScale;
			if(wakePos.y < moveRotBefore.y) {
				wakePos.y = moveRotBefore.y;
				moveRootTrans.localPosition = wakePos;
				ChangeState(knockNextState);
			}else {		
				moveRootTrans.localPosition = wakePos;
			}
		}
			break;
		}
	}

	/// <summary>
	/// Entry point for crowd control from outside. It drops requests while the unit is inactive,
	/// dead or still in NONE, answers immune units with a popup for the five crowd-control states,
	/// and refuses a new knockback or airborne while one of those motions is already playing. It
	/// then calls ChangeState with isSurely true, which skips ChangeState's own blocking lists, so
	/// these checks are the only guard on this path.
	/// </summary>
	public virtual void OutChangeState(MonState _state) {
		if(!gameObject.activeSelf) {
			return;
		}
		if(state == MonState.DEAD || state == MonState.NONE) {
			return;
		}
		if(egnore_statebad || buff_egnore_statebad) {
			if(_state == MonState.KNOCKBACK || 
				_state == MonState.AIRBORNE ||
				_state == MonState.STUN ||
				_state == MonState.ICICLE ||
				_state == MonState.WATERBALL ){
				if(damageObj != null) {
					damageObj.StartAni(gameObject.name, 102, Language.Instance.GetText(206), Moverotpos);
				}
				return;
			}
		}
		if(_state == MonState.KNOCKBACK) {
			if(state == MonState.KNOCKBACK || state == MonState.WAKE || state == MonState.AIRBORNE || state == MonState.ICICLE) {
				return;
			}
		}
		if(_state == MonState.AIRBORNE) {
			if(state == MonState.KNOCKBACK || state == MonState.WAKE || state == MonState.AIRBORNE || state == MonState.ICICLE) {
				return;
			}
		}

		ChangeState(_state, true);
	}

	/// <summary>
	/// The base attack does nothing and reports 0.
	/// </summary>
	protected virtual int Attack(float _power=0.0f) {
		return 0;
	}

	/// <summary>
	/// Lifts moveRoot by airboneSpeed times accel every 0.03 s; with airboneSpeed 3 from OnceInit
	/// the first step rises 15 units and the fall mirrors the rise. The shadow shrinks to 0.6 of
	/// its size at the top, where accel is 0, and is back to full size on landing. When accel
	/// reaches -maxaccel it resets accel, puts moveRoot at height 0, queues the next attack and
	/// switches to WAKE.
	/// </summary>
	IEnumerator AirboneMove() {
		while(true) {
			thisLocalPos = moveRootTrans.localPosition;
			thisLocalPos.y += airboneSpeed * accel;
			moveRootTrans.localPosition = thisLocalPos;
			if(accel <= -maxaccel) {
				accel = maxaccel;
				thisLocalPos.y = 0f;
				moveRootTrans.localPosition = thisLocalPos;
				shadowSprite.scale = shadowBefore;
				StopCoroutine("AirboneMove");
				SetAttackPossibleInit();
				ChangeState(MonState.WAKE, false);
			}else {		
				accel -= accelSpeed;
			}

			// airboneState is 0 while rising and becomes 1 once accel has fallen to -2.5, halfway
			// down.
			if(accel >= 0f) {
				airboneState = 0;
			}else if(accel <= -2.5f) {
				airboneState = 1;
			}

			float asdasd = Mathf.Abs(accel)/maxaccel*0.4f + 0.6f;
			shadowSprite.scale = shadowBefore * asdasd;

			// Near the apex, where accel is within half a step of zero, the unit hangs for an
			// extra 0.4 s.
			if(Mathf.Abs(0f - accel) < accelSpeed/2) {
				yield return new WaitForSeconds(0.4f);
			}
			yield return new WaitForSeconds(0.03f);
		}
	}

	/// <summary>
	/// Moves the unit sideways by knockbackSpeed and, for air knockbacks, along the knockaccel arc,
	/// waiting knockLoopTime between steps. Each stage type clamps x to its own bounds, and a unit
	/// that reaches a bound ends the knockback early in WAKE; stage names without a case are not
	/// clamped. Otherwise the arc ends when knockaccel passes -knockmaxaccel and moveRoot snaps
	/// back to its rest height. ChangeKnockBack resets knockaccel before each knockback, since a
	/// bound exit leaves it mid-arc.
	/// </summary>
	IEnumerator KnockbackMove() {
		while(true) {
			if(knockbackSpeed != 0) {
				knockPos = trans.localPosition;
				knockPos.x += knockbackSpeed;
				trans.localPosition = knockPos;
			}
			if(isknockAir) {
				knockAirPos = moveRootTrans.localPosition;
				knockAirPos.y += knockbackupspeed * knockaccel;
				moveRootTrans.localPosition = knockAirPos;
			}
			// "infinity" uses the half-screen x as its left bound and "stage" and "daily" use
			// X_LEFT; both take the right bound from X_RIGHT for the unit's current track.
			switch(DataBase.Instance.selectstage)
			{
			case "aibattle":
				if(trans.localPosition.x >= 1550f) {
					knockPos = trans.localPosition;
					knockPos.x = 1550f;
					trans.localPosition = knockPos;
					StopCoroutine("KnockbackMove");
					ChangeState(MonState.WAKE, false);
				}else if(trans.localPosition.x <= -350f) {
					knockPos = trans.localPosition;
					knockPos.x = -350f;
					trans.localPosition = knockPos;
					StopCoroutine("KnockbackMove");
					ChangeState(MonState.WAKE, false);
				}
				break;
			case "infinity":
				if(trans.localPosition.x >= GameManager.Instance.X_RIGHT[track]) {
					knockPos = trans.localPosition;
					knockPos.x = GameManager.Instance.X_RIGHT[track];
					trans.localPosition = knockPos;
					StopCoroutine("KnockbackMove");
					ChangeState(MonState.WAKE, false);
				}else if(trans.localPosition.x <= Constants.SCREEN_HALF.x) {
					knockPos = trans.localPosition;
					knockPos.x = Constants.SCREEN_HALF.x;
					trans.localPosition = knockPos;
					StopCoroutine("KnockbackMove");
					ChangeState(MonState.WAKE, false);
				}
				break;
			case "daily":
			case "stage":
				if(trans.localPosition.x >= GameManager.Instance.X_RIGHT[track]) {
					knockPos = trans.localPosition;
					knockPos.x = GameManager.Instance.X_RIGHT[track];
					trans.localPosition = knockPos;
					StopCoroutine("KnockbackMove");
					ChangeState(MonState.WAKE, false);
				}else if(trans.localPosition.x <= GameManager.Instance.X_LEFT) {
					knockPos = trans.localPosition;
					knockPos.x = GameManager.Instance.X_LEFT;
					trans.localPosition = knockPos;
					StopCoroutine("KnockbackMove");
					ChangeState(MonState.WAKE, false);
				}
				break;
			}

			if(knockaccel <= -knockmaxaccel) {
				knockaccel = knockmaxaccel;
				knockAirPos.y = moveRotBefore.y;
				moveRootTrans.localPosition = knockAirPos;
				StopCoroutine("KnockbackMove");
				ChangeState(MonState.WAKE, false);
				break;
			}else {
				knockaccel -= knockaccelSpeed;
			}
			yield return new WaitForSeconds(knockLoopTime);
		}
	}
	/// <summary>
	/// Plays the three ice frames at 0.05 s each, holds the last one for stunMaxTime seconds, then
	/// hides it and wakes, so an IcicleSet of 2 keeps the unit frozen about 2.15 s.
	/// </summary>
	IEnumerator IcicleAni() {
		stunTime = 0f;
		icicleNum = 0;
		waterballeffect.gameObject.SetActive(true);
		waterballeffect.transform.localPosition = iciclePos;
		waterballeffect.color = new Color(1f, 1f, 1f, 0.7f);
		waterballeffect.SetSprite(GameManager.Instance.GetAtlas("common_effect"), "ice_0");

		while(true) {
			waterballeffect.SetSprite(GameManager.Instance.GetAtlas("common_effect"), "ice_" + icicleNum);
			yield return new WaitForSeconds(0.05f);
			icicleNum++;
			if(icicleNum > 2) {
				yield return new WaitForSeconds(stunMaxTime);
				waterballeffect.gameObject.SetActive(false);
				ChangeState(MonState.WAKE, false);
				yield break;
			}
		}
	}

	/// <summary>
	/// Drives both STUN and WATERBALL. A lifted unit rises 3 units per 0.01 s step up to airY; in
	/// tornado mode it instead bounces between airY and airY/2, replaying a hit spark at each turn.
	/// Time is added from RealTime.time differences around each wait, and tornado mode adds none,
	/// so a tornado lasts until StopTornado clears isTornado. When stunTime reaches stunMaxTime the
	/// stun and bubble effects are hidden and the unit wakes.
	/// </summary>
	IEnumerator StunMove() {
		stunTime = 0f;
		tempTime = 0f;
		airY = moveRootTrans.localPosition.y + 50f;
		tornadoSpeed = 1f;
		if(stunImageView) {
			StartCoroutine("StunEffectLoop");
		}
		while(true) {
			tempTime = RealTime.time;

			if(isstunAir) {
				stunAirPos = moveRootTrans.localPosition;
				stunAirPos.y += 3f * tornadoSpeed;
				if(isTornado) {
					if(stunAirPos.y >= airY && tornadoSpeed > 0) {

						StopCoroutine("HitAnimation");
						effectName = "hit_" + UnityEngine.Random.Range(0, 2) +"_";
						effect.SetActive(true);
						StartCoroutine("HitAnimation");

						tornadoSpeed = -1f;
					}
					if(stunAirPos.y <= airY/2f && tornadoSpeed < 0) {

						StopCoroutine("HitAnimation");
						effectName = "hit_" + UnityEngine.Random.Range(0, 2) +"_";
						effect.SetActive(true);
						StartCoroutine("HitAnimation");

						tornadoSpeed = 1f;
					}
				}else {
					if(stunAirPos.y > airY) {
						stunAirPos.y = airY;
					}
				}
				moveRootTrans.localPosition = stunAirPos;
			}

			yield return new WaitForSeconds(0.01f);

			if(!isTornado) {
				stunTime += (RealTime.time - tempTime);
				if(stunTime >= stunMaxTime) {
					StopCoroutine("StunMove");
					StopCoroutine("StunEffectLoop");
					isStuning = false;
					stuneffect.gameObject.SetActive(false);
					waterballeffect.gameObject.SetActive(false);
					ChangeState(MonState.WAKE, false);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Records speed and initloopTime as the bases BuffSum scales from, so it has to run while both
	/// still hold their unbuffed values.
	/// </summary>
	protected virtual void ReadTextFile() {
		beforespeed = speed;
		beforeAniSpeed = initloopTime;
	}

	/// <summary>
	/// Ends the unit's life by deactivating it rather than destroying the object, after the
	/// DestroyCheck hook and after stopping every coroutine and Invoke so nothing fires on the
	/// inactive object.
	/// </summary>
	protected void Destroy() {
		DestroyCheck();
		ClearEnemy();
		nextState = MonState.NONE;
		beforeState = MonState.NONE;
		StopAllCoroutines();
		CancelInvoke();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Prepares the shared effect sprite; HitAnimation, which callers start separately, steps
	/// through its four frames. Until the spawn effect has finished (isStartAni false) every type
	/// except "create" is ignored. A scale of 0 keeps the current scale for "hit" and becomes 0.5
	/// for "dead" and "create".
	/// </summary>
	protected void SetEffect(string type, float scale=0f, int depth=-9999) {
		if(!isStartAni && type != "create") {
			return;
		}
		effect.SetActive(true);
		effectNum = 0;
		effectName = type + "_";
		switch(type) {
		case "hit":
			// Random.Range with int bounds excludes the upper one, so this picks hit_0_ or hit_1_.
			effectName = "hit_" + UnityEngine.Random.Range(0, 2) +"_";
			effecttrans.localPosition = hitPos;
			effectSprite.SetSprite(GameManager.Instance.GetAtlas("common_effect"), effectName + effectNum);
			effectTime = 0.1f;
			break;
		case "dead":
			AudioManager.Instance.Play(3);
			effectSprite.SetSprite(GameManager.Instance.GetAtlas("common_effect"), effectName + effectNum);
			effecttrans.localPosition = deadPos;
			effectTime = 0.08f;
			if(scale == 0) {
				scale = 0.5f;
			}
			break;
		case "create":
			if(typeNameStr == "solidier" && monNameStr == "matfather") {
				
			}else {
				AudioManager.Instance.Play(3);
			}
			// The spawn effect plays the same frames as death.
			effectName = "dead_";
			effecttrans.localPosition = deadPos;
			effectSprite.SetSprite(GameManager.Instance.GetAtlas("common_effect"), effectName + effectNum);
			effectTime = 0.08f;
			if(scale == 0) {
				scale = 0.5f;
			}
			break;
		}
		if(scale != 0f) {
			effecttrans.localScale = new Vector3(scale, scale, 1f);
		}
	}

	/// <summary>
	/// Shows frames 0 to 3 of effectName at effectTime each, so a hit effect at 0.1 s lasts about
	/// 0.4 s. After the last frame it hides the effect and either removes a dead non-boss unit or,
	/// the first time after spawning, sets isStartAni and starts the unit: it enters nextState,
	/// starts AnimationLoop and, when callCheckEnemy is set, CheckEnemy.
	/// </summary>
	IEnumerator HitAnimation() {
		if(effectName == string.Empty || effectName == null) {
			yield break;
		}
		effectNum = 0;
		while(true) {
			effectSprite.SetSprite(effectName + effectNum);
			yield return new WaitForSeconds(effectTime);
			effectNum++;
			if(effectNum > 3) {
				effectNum = 0;
				effect.SetActive(false);
				if(state == MonState.DEAD) {
					if(!IamBoss) {
						Destroy();
					}
				}else {
					if(!isStartAni) {
						isStartAni = true;
						ChangeState(nextState, false);
						StartCoroutine("AnimationLoop");
						if(callCheckEnemy) {
							StartCoroutine("CheckEnemy");
						}
					}
				}
				StopCoroutine("HitAnimation");
			}
		}
	}

	/// <summary>
	/// Runs from Invoke after attackTerm seconds. A NOATTACK buff stops non-boss units here and
	/// leaves the queued flag set; the NOATTACK expiry code clears it and queues again.
	/// </summary>
	private void AttackPossible() {
		if(!IamBoss && noAttack) {
			return;
		}
		attackPossible = true;
		callAtkPossible = false;
	}

	/// <summary>
	/// Queues AttackPossible after attackTerm seconds unless attacking is already allowed or a call
	/// is already queued; with attackTerm 1.5 a unit that just attacked can attack again 1.5 s
	/// later.
	/// </summary>
	protected void SetAttackPossibleInit() {
		if(!IamBoss && noAttack) {
			return;
		}
		if(!callAtkPossible && !attackPossible) {
			CancelInvoke("AttackPossible");
			Invoke("AttackPossible", attackTerm);
			callAtkPossible = true;
		}
	}

	/// <summary>
	/// The "aibattle" and "infinity" stages use a single track 0. Elsewhere the first of the four
	/// trackRect heights, minus 30, that the unit's y reaches gives the track, and the first of
	/// twelve rowRect heights gives the row; when none matches, the previous value stays.
	/// </summary>
	protected void SetTrack() {
		if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity") {
			track = 0;
		}else {
			if(trans.localPosition.y >= GameManager.Instance.trackRect[0].height - 30f) {
				track = 0;
			}else if(trans.localPosition.y >= GameManager.Instance.trackRect[1].height - 30f) {
				track = 1;
			}else if(trans.localPosition.y >= GameManager.Instance.trackRect[2].height - 30f) {
				track = 2;
			}else if(trans.localPosition.y >= GameManager.Instance.trackRect[3].height - 30f) {
				track = 3;
			}
			for(int i = 0; i < 12; i++) {
				if(trans.localPosition.y >= GameManager.Instance.rowRect[i].height - 30f) {
					row = i;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Three rows make one track: rows 0-2 give track 0 and row 7 gives track 2.
	/// </summary>
	protected void SetTrack(int _row) {
		if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity") {
			track = 0;
		}else {
			track = _row/3;
		}
	}
	/// <summary>
	/// Physical damage with no attacker, so no pass-through bonus applies, and the "Monster" source
	/// plays no hit sound.
	/// </summary>
	public void HammerDamage(float _power) {
		Hit(typeElemental.NONE, _power, "Monster", "short", "p", null, 0f, false, false, false);
	}

	/// <summary>
	/// The optional oneDamage is dealt before any immunity check, so it lands even when the push is
	/// resisted. The push is then refused for immune or invincible units, for air or ground
	/// immunity, on a successful guild-skill roll for player soldiers, and while the unit is
	/// already jumping or displaced. Unless _diregnore is set, AI soldiers go toward +x and player
	/// soldiers toward -x whatever sign was passed. _knocktime becomes KnockbackMove's step
	/// interval.
	/// </summary>
	public virtual void KnockbackSet(float _knockspeed, float _knocktime, bool _isair = false, float oneDamage = 0f, bool _diregnore=false) {
		if(!gameObject.activeSelf) {
			return;
		}

		if(oneDamage > 0) {
			Hit(typeElemental.NONE, oneDamage, typeNameStr=="solidier"?"Monster":"Solidier", "short", "p", null, 0f, false, false, true);
		}

		if(buff_egnore_statebad || egnore_statebad || isInvincible) {
			if(damageObj != null) {
				damageObj.StartAni(gameObject.name, 102, Language.Instance.GetText(206), Moverotpos);
			}
			return;
		}
		if(_isair && egnore_airborn) {
			if(damageObj != null) {
				damageObj.StartAni(gameObject.name, 102, Language.Instance.GetText(206), Moverotpos);
			}
			return;
		}
		if(!_isair && egnore_knockback) {
			if(damageObj != null) {
				damageObj.StartAni(gameObject.name, 102, Language.Instance.GetText(206), Moverotpos);
			}
			return;
		}
		// Player soldiers with the "solidierstateper" guild skill resist when a 0-99 roll is below
		// its value, so a value of 25 resists about one time in four.
		if(typeNameStr == "solidier" && !isAI && SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierstateper")) {
			rand = UnityEngine.Random.Range(0, 100);
			if(rand < (int)DataBase.Instance.FindGuileSkillValue("solidierstateper")) {
				return;
			}
		}
		if(state == MonState.JUMP ||
		   state == MonState.STUN ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.WAKE||
		   state == MonState.AIRBORNE ||
		   state == MonState.ICICLE) {
			return;
		}

		if(typeNameStr == "solidier" && !_diregnore) {
			if(isAI) {
				_knockspeed = Mathf.Abs(_knockspeed);
			}else {
				_knockspeed = Mathf.Abs(_knockspeed) * -1;
			}
		}
		knockbackSpeed = _knockspeed;
		knockLoopTime = _knocktime;
		isknockAir = _isair;
		OutChangeState(MonState.KNOCKBACK);
	}
	/// <summary>
	/// Freezes the unit through ICICLE for _stunMaxTime seconds after the same immunity, guild-roll
	/// and state checks as KnockbackSet.
	/// </summary>
	public void IcicleSet(float _stunMaxTime) {
		if(buff_egnore_statebad || egnore_statebad || egnore_icicle || isInvincible) {
			if(damageObj != null) {
				damageObj.StartAni(gameObject.name, 102, Language.Instance.GetText(206), Moverotpos);
			}
			return;
		}
		if(typeNameStr == "solidier" && !isAI && SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierstateper")) {
			rand = UnityEngine.Random.Range(0, 100);
			if(rand < (int)DataBase.Instance.FindGuileSkillValue("solidierstateper")) {
				return;
			}
		}
		if(state == MonState.JUMP ||
		   state == MonState.STUN ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.WAKE||
		   state == MonState.AIRBORNE ||
		   state == MonState.ICICLE) {
			return;
		}
		
		stunMaxTime = _stunMaxTime;
		OutChangeState(MonState.ICICLE);
	}

	/// <summary>
	/// _imgview starts the stun icon animation and _isair lifts the unit during the stun; StunMove
	/// reads both.
	/// </summary>
	public void StunSet(float _stunMaxTime, bool _imgview = true, bool _isair = false) {
		if(buff_egnore_statebad || egnore_statebad || egnore_stun || isInvincible) {
			if(damageObj != null) {
				damageObj.StartAni(gameObject.name, 102, Language.Instance.GetText(206), Moverotpos);
			}
			return;
		}
		if(typeNameStr == "solidier" && !isAI && SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierstateper")) {
			rand = UnityEngine.Random.Range(0, 100);
			if(rand < (int)DataBase.Instance.FindGuileSkillValue("solidierstateper")) {
				return;
			}
		}
		if(state == MonState.JUMP ||
		   state == MonState.STUN ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.WAKE||
		   state == MonState.AIRBORNE ||
		   state == MonState.ICICLE) {
			return;
		}
		
		stunMaxTime = _stunMaxTime;
		isstunAir = _isair;
		stunImageView = _imgview;
		OutChangeState(MonState.STUN);
	}

	/// <summary>
	/// Must be run with StartCoroutine. After _time seconds it spawns a "boom" bullet at the unit's
	/// position aimed at the opposing side: AI units and monsters target "Solidier", player
	/// soldiers target "Monster". When ActiveBullet returns -1 no explosion is set up, but the
	/// marker is still hidden and the flag cleared. If the object is deactivated during the wait,
	/// isHeadBomb stays set until Init clears it.
	/// </summary>
	public IEnumerator HeadBombSet(float _time, float _damage) {
		if(isHeadBomb) {
			yield break;
		}
		isHeadBomb = true;
		headeffect.gameObject.SetActive(true);
		StartCoroutine("HeadBombAni");
		yield return new WaitForSeconds(_time);
		bulletNum = GameManager.Instance.bulletMng.ActiveBullet("boom");
		if(bulletNum != -1) {
			Bullet_Bomb _bom = GameManager.Instance.bulletMng.GetBulletBomb(bulletNum);
			_bom.Init(elemental, attackType, this, trans.localPosition, Vector3.zero, GameManager.Instance.GetAtlas("common_effect"), "explosion2_", 11, 0.05f, true, false, false);
			if(isAI) {
				_bom.SetTargetInfo(bulletNum, "Solidier", "MonsterShadow", true, _damage);
			}else {
				if(typeNameStr == "solidier") {
					_bom.SetTargetInfo(bulletNum, "Monster", "SolidierShadow", true, _damage);
				}else {
					_bom.SetTargetInfo(bulletNum, "Solidier", "MonsterShadow", true, _damage);
				}
			}
			_bom.SetOpenCollider();
			_bom.SetSpritePos(new Vector3(16f, 61f, 0f));
			_bom.SetScale(trans.localScale.x);
			_bom.SetTargetTrack(track);
			_bom.SetScopeCount(3);
			_bom.SetCollider(Vector3.zero, new Vector3(100, 100, 1));
		}
		headeffect.gameObject.SetActive(false);
		StopCoroutine("HeadBombAni");
		isHeadBomb = false;
	}

	/// <summary>
	/// Loops the four bighook frames every 0.05 s until HeadBombSet stops it.
	/// </summary>
	IEnumerator HeadBombAni() {
		int num = 0;
		while(true) {
			headeffect.SetSprite("bighook_" + num);
			yield return new WaitForSeconds(0.05f);
			num++;
			if(num > 3) {
				num = 0;
			}
		}
	}

	/// <summary>
	/// Lifts the unit for _waterMaxTime seconds through WATERBALL, which StunMove drives with
	/// isstunAir forced on. The bubble sprite appears only in the non-tornado form; in tornado form
	/// the unit bounces until StopTornado.
	/// </summary>
	public void WaterBallSet(float _waterMaxTime, bool _isTornado) {
		if(buff_egnore_statebad || egnore_statebad || egnore_waterball || isInvincible) {
			if(damageObj != null) {
				damageObj.StartAni(gameObject.name, 102, Language.Instance.GetText(206), Moverotpos);
			}
			return;
		}
		if(typeNameStr == "solidier" && !isAI && SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierstateper")) {
			rand = UnityEngine.Random.Range(0, 100);
			if(rand < (int)DataBase.Instance.FindGuileSkillValue("solidierstateper")) {
				return;
			}
		}
		if(state == MonState.JUMP ||
		   state == MonState.STUN ||
		   state == MonState.KNOCKBACK ||
		   state == MonState.WATERBALL ||
		   state == MonState.WAKE||
		   state == MonState.AIRBORNE ||
		   state == MonState.ICICLE) {
			return;
		}
		
		stunMaxTime = _waterMaxTime;
		isstunAir = true;
		isTornado = _isTornado;
		if(!isTornado) {
			waterballeffect.transform.localScale = new Vector2(waterballScale, waterballScale);
			waterballeffect.transform.localPosition = waterballPos;
			waterballeffect.gameObject.SetActive(true);
			waterballeffect.SetSprite(GameManager.Instance.GetAtlas("common_effect"), "waterball");
			waterballeffect.color = Color.white;
		}
		OutChangeState(MonState.WATERBALL);
	}

	/// <summary>
	/// Lets StunMove start counting stun time, so the unit wakes about stunMaxTime after this call.
	/// </summary>
	public void StopTornado() {
		if(isTornado && state == MonState.WATERBALL) {
			isTornado = false;
		}
	}

	/// <summary>
	/// Drops one item of the given type at the unit's position.
	/// </summary>
	public void ItemDrop(string type) {
		GameManager.Instance.StoneRoot.Init(trans.localPosition, type, 90f, 55);
	}

	/// <summary>
	/// Units with one of four listed names drop nothing. A fixed stoneset overrides the roll;
	/// otherwise a 0-99 roll picks: below 15 nothing, 15-44 one drop (half elemental, otherwise
	/// gold or food), 45-84 an elemental plus one random gold, food or elemental, 85-98 an
	/// elemental plus two random ones, and 99 a stage-dependent drop.
	/// </summary>
	public void ItemDrop() {
		if(monNameStr == "ghostmother") {
			
		}else if(monNameStr == "cannon") {
			
		}else if(monNameStr == "bomb") {
			
		}else if(monNameStr == "grave") {
			
		}else{
			if(GameManager.Instance.stoneset == "foodgold") {
				GameManager.Instance.StoneRoot.Init(trans.localPosition, "food", 60f, 45);
				GameManager.Instance.StoneRoot.Init(trans.localPosition, "gold", 120f, 55);
			}else if(GameManager.Instance.stoneset == "elemental") {
				GameManager.Instance.StoneRoot.Init(trans.localPosition, "elemental", 90f, 55);
			}else if(GameManager.Instance.stoneset == "food") {
				GameManager.Instance.StoneRoot.Init(trans.localPosition, "food", 90f, 55);
			}else {
				rand = UnityEngine.Random.Range(0, 100);
				if(rand < 15) {
					//dothing
				}else if(rand < 45) {
					per1 = UnityEngine.Random.Range(0, 100);
					if(per1 < 50) {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "elemental", 90f, 55);
					}else {
						per1 = UnityEngine.Random.Range(0, 2);
						if(per1 == 0) {
							GameManager.Instance.StoneRoot.Init(trans.localPosition, "gold", 90f, 55);
						}else {
							GameManager.Instance.StoneRoot.Init(trans.localPosition, "food", 90f, 55);
						}
					}
				}else if(rand < 85) {
					GameManager.Instance.StoneRoot.Init(trans.localPosition, "elemental", 60f, 45);
					per1 = UnityEngine.Random.Range(0, 3);
					if(per1 == 0) {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "gold", 120f, 55);
					}else if(per1 == 1) {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "food", 120f, 55);
					}else if(per1 == 2) {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "elemental", 120f, 55);
					}
				}else if(rand < 99) {
					GameManager.Instance.StoneRoot.Init(trans.localPosition, "elemental", 60f, 45);
					per1 = UnityEngine.Random.Range(0, 3);
					if(per1 == 0) {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "gold", 90f, 55);
					}else if(per1 == 1) {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "food", 90f, 55);
					}else if(per1 == 2) {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "elemental", 90f, 55);
					}
					per1 = UnityEngine.Random.Range(0, 3);
					if(per1 == 0) {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "gold", 120f, 45);
					}else if(per1 == 1) {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "food", 120f, 45);
					}else if(per1 == 2) {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "elemental", 120f, 45);
					}
				}else if(rand < 100) {
					if(DataBase.Instance.selectstage == "aibattle") {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "elemental", 90f, 45);
					}else if(DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity") {
						GameManager.Instance.StoneRoot.Init(trans.localPosition, "400", 90f, 45);
					}
				}
			}
		}
	}
	/// <summary>
	/// Scales moveRoot from the y position, larger lower down: trackf = (360 - y - 242) / 362 *
	/// 0.3, so y 118 gives 0 and scale 0.8, while y -244 gives 0.3 and scale 1.1. The parameter is
	/// a struct copy, so rewriting it leaves the caller's vector untouched.
	/// </summary>
	public void SetTrackScale(Vector3 pos) {
		trackf = (360f - pos.y - 242f)/362f * 0.3f;
		pos.x = 0.8f + trackf;
		pos.y = 0.8f + trackf;
		pos.z = 1f;
		moveRootTrans.localScale = pos;
	}

	public void SetCostCur(bool _l) {
		isCostCur = _l;
	}

	public bool GetCostCur() {
		return isCostCur;
	}

	/// <summary>
	/// Sets both speed and beforespeed so the next BuffSum keeps the tutorial speed; units other
	/// than "bosstutogabby" also get a 0.02 s frame interval.
	/// </summary>
	public void SetTutoSpeed(int tempx) {
		speed = tempx;
		beforespeed = tempx;
		if(monNameStr != "bosstutogabby") {
			loopTime = 0.02f;
		}
	}

	protected virtual void OnTriggerStay(Collider col) {
	
	}

	/// <summary>
	/// The base animation loop does nothing; HitAnimation starts it by name once the spawn effect
	/// ends.
	/// </summary>
	protected virtual IEnumerator AnimationLoop() {
		yield return new WaitForSeconds(0.0f);
	}

	public virtual void InitSkillCool() {
		
	}

	protected virtual void OnTriggerExit(Collider col) {
	
	}

	/// <summary>
	/// Places infinity-mode soldiers 30 units right of charPoint on one of the first three
	/// aisolidierTrack lanes, since Range(0, 3) yields 0, 1 or 2.
	/// </summary>
	public Vector3 InfinitySetPos() {
		return new Vector3(GameManager.Instance.charPoint.x + 30f, GameManager.Instance.aisolidierTrack[UnityEngine.Random.Range(0, 3)], 0);
	}

	/// <summary>
	/// Returns a spawn point by stage type. In "aibattle" an AI soldier appears 60 units left of
	/// the first gate, scanning 0 to 2, whose aigateLife is 2, and a player soldier 60 units right
	/// of the last gate, scanning 2 to 0, whose aigateLife is 1; with no such gate x falls back to
	/// 640 - col*55, so column 3 gives 475. Monsters in "aibattle" get Vector3.zero. Other stages
	/// put soldiers at 640 - col*55 on the row's lane and monsters 60 units left of the gate for
	/// row/3.
	/// </summary>
	public Vector3 GetSetPos(int _row, int _col) {
		float tempx = 0f;
		float tempy = 0f;
		if(DataBase.Instance.selectstage == "infinity") {
			if(typeNameStr == "solidier") {
				return InfinitySetPos();
			}else {
				tempx = GameManager.Instance.aigateObj[GameManager.Instance.infinity_finishgate].transform.localPosition.x - 60f;
				tempy = GameManager.Instance.aisolidierTrack[UnityEngine.Random.Range(0, 3)];
				return new Vector3(tempx, tempy, 0f);
			}
		}else if(DataBase.Instance.selectstage == "aibattle") {
			if(typeNameStr == "solidier") {
				bool isp = false;
				if(isAI) {
					for(int i = 0; i <= 2; i++) {
						if(GameManager.Instance.aigateLife[i] == 2) {
							tempx = GameManager.Instance.aigateObj[i].transform.localPosition.x - 60f;
							isp = true;
							break;
						}
					}
				}else {
					for(int i = 2; i >= 0; i--) {
						if(GameManager.Instance.aigateLife[i] == 1) {
							tempx = GameManager.Instance.aigateObj[i].transform.localPosition.x + 60f;
							isp = true;
							break;
						}
					}
				}
				if(!isp) {
					tempx = 640 - _col*55;
				}
				tempy = GameManager.Instance.aisolidierTrack[UnityEngine.Random.Range(0, 3)];
				return new Vector3(tempx, tempy, 0f);
			}
		}else {
			if(typeNameStr == "solidier") {
				if(monNameStr == "skeletonhead") {
					return new Vector3(640 - _col*55, GameManager.Instance.monTrackY[_row] , 0);
				}else {
					return new Vector3(640 - _col*55, GameManager.Instance.solidierTrackY[_row] , 0);
				}
			}else {
				return new Vector3(GameManager.Instance.gateXpos[_row/3] - 60, GameManager.Instance.monTrackY[_row] , 0);
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Passing null clears all three enemy references; enemyScript is null when the object has no
	/// BaseUnit.
	/// </summary>
	public void SetEnemyAll(GameObject g) {
		if(g != null) {
			enemy = g;
			enemyTrans = g.transform;
			enemyScript = g.GetComponent<BaseUnit>();
		}else {
			ClearEnemy();
		}
	}

	public void SetEnemy(BaseUnit g) {
		if(g != null) {
			enemy = g.gameObject;
			enemyScript = g;
			enemyTrans = g.transform;
		}else {
			ClearEnemy();
		}
	}

	/// <summary>
	/// Clears the three enemy references together so none is left pointing at the old target.
	/// </summary>
	public void ClearEnemy() {
		enemy = null;
		enemyScript = null;
		enemyTrans = null;
	}

	public virtual void SetPosition(int _row, int _col) {
	
	}

	public virtual void SetPositionNow(Vector3 _pos, int _row, bool _reserv) {

	}

	public virtual void SetPositionNow(Vector3 _pos, int _row, int _col) {
	
	}

	public virtual void SetPositionNow(int _row, int _col) {
	
	}

	public virtual void SetPositionNow(int _row, int _col, int _tarrow, int _tarcol) {

	}

	/// <summary>
	/// Started by name from HitAnimation when callCheckEnemy is set; the base version ends at once.
	/// </summary>
	protected virtual IEnumerator CheckEnemy() {
		yield return null;
	}

	protected virtual void CheckAttack() {
	
	}

	protected virtual void CheckAttack_AIPlayer() {
		
	}

	protected virtual void CheckAttack_Player() {

	}

	protected virtual void CheckAttack_AIGate() {

	}

	protected virtual void CheckAttack_Gate() {

	}

	public bool IsBuff(UnitBuffType _name) {
		for(int i = 0; i < buffList.Count; i++) {
			if(buffList[i].name == _name) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Both checks classify each entry live with IsHappy instead of reading the isHappy stored in
	/// it.
	/// </summary>
	public bool IsHappyBuff() {
		for(int i = 0; i < buffList.Count; i++) {
			if(IsHappy(buffList[i].name, buffList[i].value)) {
				return true;
			}
		}
		return false;
	}

	public bool IsUnHappyBuff() {
		for(int i = 0; i < buffList.Count; i++) {
			if(!IsHappy(buffList[i].name, buffList[i].value)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Classifies a buff as beneficial. Stat buffs count as beneficial when positive, except attack
	/// speed and damage reduction, which count as beneficial only at zero or below; for attack
	/// speed a positive value lengthens attackTerm. Types without a case, such as CHAOS, WEAK and
	/// NOSKILL, count as harmful.
	/// </summary>
	static bool IsHappy(UnitBuffType _name, float _value) {
		switch(_name) {
		case UnitBuffType.INFINITY_ANGRY_POWER_PER:
		case UnitBuffType.POWER_AB:
		case UnitBuffType.POWER_PER:
		case UnitBuffType.MOVESPEED_AB:
		case UnitBuffType.MOVESPEED_PER:
		case UnitBuffType.SCOPE_AB:
		case UnitBuffType.SCOPE_PER:
		case UnitBuffType.DEF_PER:
		case UnitBuffType.MDEF_PER:
		case UnitBuffType.GOBLINBIG_GOBLIN_BUFF:
		case UnitBuffType.GOBLINBIG_GABBY_BUFF:
			if(_value > 0) {
				return true;
			}else {
				return false;
			}
		case UnitBuffType.INFINITY_ANGRY_ATTACKSPEED_PER:
		case UnitBuffType.ATTACKSPEED_AB:
		case UnitBuffType.ATTACKSPEED_PER:
		case UnitBuffType.DAMAGEREDUCE_AB:
		case UnitBuffType.DAMAGEREDUCE_PER:
			if(_value > 0) {
				return false;
			}else {
				return true;
			}
		case UnitBuffType.PUDDLESPEED:
		case UnitBuffType.PUDDLEDAMAGE:
		case UnitBuffType.NOATTACK:
		case UnitBuffType.NOMOVE:
		case UnitBuffType.DRAINCURSE:
		case UnitBuffType.HURT:
		case UnitBuffType.BOSS_SKELETON_DEADCURSE:
			return false;
		case UnitBuffType.INVINCIBLE:
		case UnitBuffType.EGNORE_STATEBAD:
		case UnitBuffType.GODBUFF:
		case UnitBuffType.MUMMY_FLAG:
		case UnitBuffType.BOSS_MAT_DEFENCE:
		case UnitBuffType.BOSS_GABBY_BUFF:
		case UnitBuffType.BOSS_DOCTOR_BUFF:
		case UnitBuffType.BOSS_MUMMY_BUFF:
			return true;
		}
		return false;
	}

	/// <summary>
	/// A value type: code edits an entry by copying it out (tempBuff), changing it and writing it
	/// back into buffList. isHappy is fixed when the entry is built, and a time of -1 marks a buff
	/// that never expires.
	/// </summary>
	public struct _tagBuffState {
		public UnitBuffType name;
		public float value;
		public float time;
		public bool isHappy;
		public bool isView;

		public _tagBuffState(UnitBuffType _name, float _value, float _time, bool _isview) {
			isHappy = IsHappy(_name, _value);
			isView = _isview;
			name = _name;
			value = _value;
			time = _time;
		}
	}

	/// <summary>
	/// Refuses buffs on inactive, dead or buff-immune units; harmful buffs are also refused for
	/// status-immune or invincible units, bosses and holders of EGNOREDEBUFF. A type already
	/// present is replaced, so reapplying refreshes value and time instead of stacking. BuffSum
	/// runs at once, and a visible buff plays the drop-in animation, which ends by redrawing the
	/// icons.
	/// </summary>
	public void AddBuff(UnitBuffType _type, float _value, float _time, bool _isview = true) {
		if(!gameObject.activeSelf) {
			return;
		}
		if(state == MonState.DEAD) {
			return;
		}
		if(egnore_buff) {
			return;
		}
		if(buff_egnore_statebad || egnore_statebad || isInvincible) {
			if(!IsHappy(_type, _value)) {
				return;
			}
		}
		if(!IsHappy(_type, _value)) {
			if(IamBoss) {
				return;
			}
			if(IsBuff(UnitBuffType.EGNOREDEBUFF)) {
				return;
			}
		}

		isBuffDelete = false;
		for(int i = 0; i < buffList.Count; i++) {
			if(buffList[i].name == _type) {
				isBuffDelete = true;
				deleteBuffIndex = i;
				break;
			}
		}
		if(isBuffDelete) {
			buffList.RemoveAt(deleteBuffIndex);
		}
		if(_type == UnitBuffType.GODBUFF) {
			StartCoroutine("GodAuraAnimation");
		}
		buffList.Add(new _tagBuffState(_type, _value, _time, _isview));

		BuffSum();
		if(_isview) {
			StartCoroutine(SortBuffEffect(IsHappy(_type, _value)));
		}
	}

	/// <summary>
	/// Removes up to count harmful entries, judged by their stored isHappy, and returns how many
	/// went. The index steps back after each RemoveAt so the entry that slides into place is still
	/// checked. Removing NOATTACK also clears its flag and queues the next attack.
	/// </summary>
	public int DeleteUnHappyBuffCount(int count) {
		int returnCount = 0;
		if(buffList.Count > 0) {
			for(int i = 0; i < buffList.Count; i++) {
				if(!buffList[i].isHappy) {
					returnCount++;
					if(buffList[i].name == UnitBuffType.NOATTACK) {
						noAttack = false;
						callAtkPossible = false;
						SetAttackPossibleInit();
					}
					buffList.RemoveAt(i);
					i--;
					RealSort();
					BuffSum();
				}
				if(returnCount >= count) {
					break;
				}
			}
		}
		return returnCount;
	}

	/// <summary>
	/// Removes every beneficial entry and returns the number removed, recomputing stats and icons
	/// after each removal.
	/// </summary>
	public int DeleteBuffCount() {
		int returnCount = 0;
		if(buffList.Count > 0) {
			for(int i = 0; i < buffList.Count; i++) {
				if(buffList[i].isHappy) {
					returnCount++;
					buffList.RemoveAt(i);
					i--;
					RealSort();
					BuffSum();
				}
			}
		}
		return returnCount;
	}

	/// <summary>
	/// Sets the remaining time of matching entries to 0 so a later TimeCheckBuff tick expires them
	/// with their end handlers; Hit uses it so any hit ends CHAOS.
	/// </summary>
	public void DeleteBuffTimeZero(UnitBuffType b) {
		for(int i = 0; i < buffList.Count; i++) {
			if(buffList[i].name == b) {
				tempBuff = buffList[i];
				tempBuff.time = 0f;
				buffList[i] = tempBuff;
			}
		}
	}

	/// <summary>
	/// Runs every 0.1 s from Init's InvokeRepeating and takes 0.1 times gameTimeScale off each
	/// timed entry, skipping permanent ones (time -1). The scan stops at the first expired entry,
	/// so at most one buff ends per tick and later entries are counted down on the next tick.
	/// Expiry of CHAOS sends the unit to knockNextState, NOATTACK queues an attack and GODBUFF ends
	/// its aura. BuffSum runs on every tick.
	/// </summary>
	private void TimeCheckBuff() {
		isBuffDelete = false;
		for(int i = 0; i < buffList.Count; i++) {
			if(buffList[i].time == -1f) {
				continue;
			}
			tempBuff = buffList[i];
			tempBuff.time -= 0.1f * GameManager.Instance.gameTimeScale;
			buffList[i] = tempBuff;
			
			if(buffList[i].time <= 0f) {
				isBuffDelete = true;
				deleteBuffIndex = i;
				break;
			}
		}
		if(isBuffDelete) {
			if(buffList[deleteBuffIndex].name == UnitBuffType.CHAOS) {
				OutChangeState(knockNextState);
			}
			if(buffList[deleteBuffIndex].name == UnitBuffType.NOATTACK) {
				noAttack = false;
				callAtkPossible = false;
				SetAttackPossibleInit();
			}
			if(buffList[deleteBuffIndex].name == UnitBuffType.GODBUFF) {
				FinishGodAuraAnimation();
			}
			buffList.RemoveAt(deleteBuffIndex);
			RealSort();
		}
		BuffSum();
	}

	/// <summary>
	/// Removes the first entry of the type without any of the expiry handlers TimeCheckBuff runs.
	/// </summary>
	public void FinishBuff(UnitBuffType _key) {
		for(int i = 0; i < buffList.Count; i++) {
			if(buffList[i].name == _key) {
				buffList.RemoveAt(i);
				break;
			}
		}
		BuffSum();
		RealSort();
	}

	
	/// <summary>
	/// Zeroes every aggregate and flag, then sums the list into them, so it can be called any
	/// number of times. Base values are scaled additively: with beforespeed 40, a MOVESPEED_PER of
	/// -0.3 and a rune_movespeed_per of 0.1, speed = 40 - 12 + 4 = 32.
	/// </summary>
	public void BuffSum() {
		buff_power_per = 0f;
		buff_power_ab = 0f;
		buff_attackspeed_per = 0f;
		buff_attackspeed_ab = 0f;
		buff_movespeed_per = 0f;
		buff_movespeed_ab = 0f;
		buff_def_per = 0f;
		buff_mdef_per = 0f;
		buff_scope_per = 0f;
		buff_scope_ab = 0f;
		buff_damagereduce_per = 0f;
		buff_damagereduce_ab = 0f;
		buff_hp_per = 0f;
		aibuff_movespeed = 0f;
		aibuff_def = 0f;
		aibuff_mdef = 0f;
		aibuff_power = 0f;
		noAttack = false;
		noMove = false;
		isInvincible = false;
		isFightFood = false;
		isWarOfGod = false;
		buff_egnore_statebad = false;

		for(int i = 0; i < buffList.Count; i++) {
			switch (buffList[i].name) {
			case UnitBuffType.POWER_AB :
				buff_power_ab += buffList[i].value;
				break;
			case UnitBuffType.INFINITY_ANGRY_POWER_PER :
			case UnitBuffType.POWER_PER :
				buff_power_per += buffList[i].value;
				break;
			case UnitBuffType.MOVESPEED_AB :
				buff_movespeed_ab += buffList[i].value;
				break;
			case UnitBuffType.MOVESPEED_PER:
				buff_movespeed_per += buffList[i].value;
				break;
			case UnitBuffType.ATTACKSPEED_AB :
				buff_attackspeed_ab += buffList[i].value;
				break;
			case UnitBuffType.INFINITY_ANGRY_ATTACKSPEED_PER :
			case UnitBuffType.ATTACKSPEED_PER :
				buff_attackspeed_per += buffList[i].value;
				break;
			case UnitBuffType.DAMAGEREDUCE_AB :
				buff_damagereduce_ab += buffList[i].value;
				break;
			case UnitBuffType.DAMAGEREDUCE_PER:
				buff_damagereduce_per += buffList[i].value;
				break;
			case UnitBuffType.DEF_PER:
				buff_def_per += buffList[i].value;
				break;
			case UnitBuffType.MDEF_PER:
				buff_mdef_per += buffList[i].value;
				break;
			case UnitBuffType.SCOPE_AB:
				buff_scope_ab += buffList[i].value;
				break;
			case UnitBuffType.SCOPE_PER:
				buff_scope_per += buffList[i].value;
				break;
			case UnitBuffType.NOATTACK:
				noAttack = true;
				attackPossible = false;
				break;
			// NOMOVE sets nothing here; noMove is raised only by CHAOS.
			case UnitBuffType.NOMOVE:
				break;
			case UnitBuffType.INVINCIBLE:
				isInvincible = true;
				break;
			case UnitBuffType.EGNORE_STATEBAD:
				buff_egnore_statebad = true;
				break;
			// PUDDLEDAMAGE lowers both defense percentages by its value.
			case UnitBuffType.PUDDLEDAMAGE:
				buff_def_per -= buffList[i].value;
				buff_mdef_per -= buffList[i].value;
				break;
			case UnitBuffType.PUDDLESPEED:
				buff_movespeed_per += buffList[i].value;
				break;
			case UnitBuffType.DRAINCURSE:
				buff_movespeed_per += buffList[i].value;
				buff_mdef_per += buffList[i].value;
				break;
			case UnitBuffType.GODBUFF:
				isFightFood = true;
				buff_hp_per += buffList[i].value;
				buff_power_per += buffList[i].value;
				buff_mdef_per += buffList[i].value;
				buff_def_per += buffList[i].value;
				break;
			case UnitBuffType.CHAOS:
				noAttack = true;
				noMove = true;
				break;
			// WEAK adds its value to power and subtracts it from the attack-interval percentage,
			// so a negative value both weakens hits and slows attacks.
			case UnitBuffType.WEAK:
				buff_power_per += buffList[i].value;
				buff_attackspeed_per -= buffList[i].value;
				break;
			case UnitBuffType.GOBLINBIG_GOBLIN_BUFF:
				buff_power_per += buffList[i].value;
				break;
			case UnitBuffType.GOBLINBIG_GABBY_BUFF:
				buff_def_per += buffList[i].value;
				buff_mdef_per += buffList[i].value;
				break;
			case UnitBuffType.MUMMY_FLAG:
				buff_mdef_per += buffList[i].value;
				buff_def_per += buffList[i].value;
				break;
			// The boss entries below apply fixed amounts and ignore the entry's value.
			case UnitBuffType.BOSS_SKELETON_DEADCURSE:
				buff_mdef_per -= 0.1f;
				buff_def_per -= 0.1f;
				buff_movespeed_per -= 0.5f;
				break;
			case UnitBuffType.BOSS_MAT_DEFENCE:
				buff_def_per += 0.5f;
				buff_mdef_per += 0.5f;
				break;
			case UnitBuffType.BOSS_GABBY_BUFF:
				buff_power_per += 0.2f;
				buff_def_per += 0.2f;
				buff_mdef_per += 0.2f;
				break;
			case UnitBuffType.BOSS_DOCTOR_BUFF:
				buff_power_per += 0.2f;
				buff_movespeed_per += 0.2f;
				break;
			case UnitBuffType.BOSS_MUMMY_BUFF:
				buff_def_per += 0.2f;
				buff_mdef_per += 0.2f;
				break;
			}
		}

		if(DataBase.Instance.selectstage == "aibattle") {	// aipvp 사망후 성벽 관련 효과 처리
			if(isAI) {
				if(GameManager.Instance.aigateLife[2] == 2) { // gate2 파괴됨
					aibuff_movespeed = 0.5f;
				}
				if(GameManager.Instance.aigateLife[1] == 2) { // gate1 파괴됨
					aibuff_power = 0.2f;
					aibuff_def = 0.2f;
					aibuff_mdef = 0.2f;
				}
			}else {
				if(GameManager.Instance.aigateLife[0] == 1) { // gate2 파괴됨
					aibuff_movespeed = 0.5f;
				}
				if(GameManager.Instance.aigateLife[1] == 1) { // gate1 파괴됨
					aibuff_power = 0.2f;
					aibuff_def = 0.2f;
					aibuff_mdef = 0.2f;
				}
			}
			// The gate bonuses are added after the list totals, so an aibuff_movespeed of 0.5 adds
			// half of beforespeed on top of other move buffs.
			buff_power_per += aibuff_power;
			buff_movespeed_per += aibuff_movespeed;
			buff_def_per += aibuff_def;
			buff_mdef_per += aibuff_mdef;
		 }
		 
		// With beforeAttackRange 100, rune_attackrange_per 0.5, buff_scope_per 0.2 and
		// buff_scope_ab 10, attackrange = 100 + 50 + 20 + 10 = 180; the int cast drops any
		// fraction.
		attackrange = (int)(beforeAttackRange + beforeAttackRange * rune_attackrange_per + beforeAttackRange * buff_scope_per + buff_scope_ab);	// 공격 범위 상승치(100%면 (기본범위 * (1 + 1)) 공격범위가됨)
		speed = beforespeed + (beforespeed) * buff_movespeed_per + (beforespeed) * rune_movespeed_per + (beforespeed) * potion_movespeed_per + buff_movespeed_ab + rune_movespeed_ab;	// 이동속도(비율 계산후 수치 계산)
		// GODBUFF replaces the whole attack-interval formula with a fixed rune value instead of
		// adding to it.
		if(isFightFood) {
			attackTerm = DataBase.Instance.runeInfoList["GB_FIGHTFOOD"].attrivalue[1];
		}else {
			// With beforeAttackTerm 1.5 and an ATTACKSPEED_PER of 0.2, attackTerm = 1.5 + 0.3 =
			// 1.8, a longer wait between attacks.
			attackTerm = 
				(beforeAttackTerm) + 
					(beforeAttackTerm) * buff_attackspeed_per + 
					(beforeAttackTerm) * rune_attackterm_per +
					(beforeAttackTerm) * potion_attackterm_per +
					buff_attackspeed_ab +
					rune_attackterm_ab;	// 공격속도
		}
		
		// With inithp 1000, rune_hp_per 0.1, buff_hp_per 0.2 and rune_hp_ab 50, maxhp = 1000 + 100
		// + 200 + 50 = 1350; losing a buff can lower maxhp and clip hp with it, while gaining one
		// leaves hp where it was.
		maxhp = ((inithp) + (inithp) * rune_hp_per + (inithp) * buff_hp_per + rune_hp_ab);
		if(hp > maxhp) {
			hp = maxhp;
		}

		// While moving, the frame interval follows speed: beforeAniSpeed 0.05 at speed 32 against
		// a base of 40 gives 0.0625, and loopTime is capped at 0.1.
		if(state == MonState.WALK ||
			state == MonState.JUMP ||
			state == MonState.RUN) {
			initloopTime = beforeAniSpeed * (beforespeed / speed);
			loopTime = initloopTime;
			if(loopTime > 0.1f) {
				loopTime = 0.1f;
			}
		}else {
			initloopTime = beforeAniSpeed;
		}
		// Applied after the sum, so a NOATTACK or CHAOS entry cancels an attack that was already
		// allowed.
		if(noAttack) {
			attackPossible = false;
		}
	}

	/// <summary>
	/// Drops a line sprite from 800 units up by 40 per 0.01 s until it reaches the icon row, plays
	/// three rain frames and thirteen pong frames at 0.05 s each, then hides it and calls RealSort
	/// to redraw the icons. It is white for a beneficial buff and black for a harmful one.
	/// </summary>
	private IEnumerator SortBuffEffect(bool ishappy) {
		if(isBuffEffecting) {
			yield break;
		}
		isBuffEffecting = true;
		if(ishappy) {
			symbolLine.color = Color.white;
		}else {
			symbolLine.color = Color.black;
		}
		symbolLine.gameObject.SetActive(true);
		symbolLine.transform.localPosition = Vector3.up * 800;
		symbolLine.SetSprite("buff_rain_0");
		symbolLine.scale = new Vector3(2f, 2f);
		while(true) {
			pos = symbolLine.transform.localPosition;
			pos.y -= 40;
			symbolLine.transform.localPosition = pos;
			if(pos.y < symbolObj[0].transform.localPosition.y) {
				pos.y = symbolObj[0].transform.localPosition.y;
				symbolLine.transform.localPosition = pos;
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
		symbolLine.SetSprite("buff_rain_1");
		yield return new WaitForSeconds(0.05f);
		symbolLine.SetSprite("buff_rain_2");
		yield return new WaitForSeconds(0.05f);
		symbolLine.SetSprite("buff_rain_3");
		yield return new WaitForSeconds(0.05f);
		tempBuffNum = 0;
		while(true) {
			symbolLine.SetSprite("buff_pong_"+tempBuffNum);
			yield return new WaitForSeconds(0.05f);
			tempBuffNum++;
			if(tempBuffNum > 12) {
				break;
			}
		}
		symbolLine.scale = new Vector2(1f, 1f);
		symbolLine.gameObject.SetActive(false);
		isBuffEffecting = false;
		RealSort();
	}

	/// <summary>
	/// Hides the three icons, then fills them in list order from the first three visible entries,
	/// choosing an up or down sprite by the value's sign; attack speed and damage reduction use
	/// inverted sprites to match IsHappy. Slot x positions come from buffList.Count, hidden entries
	/// included: one entry centers at 0, two sit at -17 and 17, three at -33, 0 and 33, and other
	/// counts keep the previous positions.
	/// </summary>
	private void RealSort() {
		for(int i = 0; i < symbolObj.Length; i++) {
			symbolObj[i].gameObject.SetActive(false);
		}
		buffindex = 0;
		for(int i = 0; i < buffList.Count; i++) {
			if(!buffList[i].isView) {
				continue;
			}
			if(buffindex >= 3) {
				continue;
			}
			symbolObj[buffindex].gameObject.SetActive(true);
			switch(buffList[i].name) {
			case UnitBuffType.INFINITY_ANGRY_POWER_PER :
			case UnitBuffType.POWER_AB :
			case UnitBuffType.GOBLINBIG_GABBY_BUFF :
			case UnitBuffType.POWER_PER :
				if(buffList[i].value > 0) {
					symbolObj[buffindex].SetSprite("symbol_up_power");
				}else {
					symbolObj[buffindex].SetSprite("symbol_down_power");
				}
				break;
			case UnitBuffType.MOVESPEED_AB :
			case UnitBuffType.MOVESPEED_PER :
				if(buffList[i].value > 0) {
					symbolObj[buffindex].SetSprite("symbol_up_movespeed");
				}else {
					symbolObj[buffindex].SetSprite("symbol_down_movespeed");
				}
				break;
			case UnitBuffType.INFINITY_ANGRY_ATTACKSPEED_PER :
			case UnitBuffType.ATTACKSPEED_AB :
			case UnitBuffType.ATTACKSPEED_PER :
				if(buffList[i].value > 0) {
					symbolObj[buffindex].SetSprite("symbol_down_attackspeed");
				}else {
					symbolObj[buffindex].SetSprite("symbol_up_attackspeed");
				}
				break;
			case UnitBuffType.SCOPE_AB :
				if(buffList[i].value > 0) {
					symbolObj[buffindex].SetSprite("symbol_up_scope");
				}else {
					symbolObj[buffindex].SetSprite("symbol_down_scope");
				}
				break;
			case UnitBuffType.DAMAGEREDUCE_AB :
			case UnitBuffType.DAMAGEREDUCE_PER :
				if(buffList[i].value > 0) {
					symbolObj[buffindex].SetSprite("symbol_down_damageredu");
				}else {
					symbolObj[buffindex].SetSprite("symbol_up_damageredu");
				}
				break;
			case UnitBuffType.DEF_PER :
			case UnitBuffType.GOBLINBIG_GOBLIN_BUFF:
				if(buffList[i].value < 0) {
					symbolObj[buffindex].SetSprite("symbol_down_physhield");
				}else {
					symbolObj[buffindex].SetSprite("symbol_up_physhield");
				}
				break;
			case UnitBuffType.MDEF_PER :
				if(buffList[i].value < 0) {
					symbolObj[buffindex].SetSprite("symbol_down_magicshield");
				}else {
					symbolObj[buffindex].SetSprite("symbol_up_magicshield");
				}
				break;
			case UnitBuffType.NOATTACK :
				symbolObj[buffindex].SetSprite("symbol_down_noattack");
				break;
			case UnitBuffType.NOMOVE :
				symbolObj[buffindex].SetSprite("symbol_down_nomove");
				break;
			case UnitBuffType.INVINCIBLE :
				symbolObj[buffindex].SetSprite("symbol_up_invincible");
				break;
			case UnitBuffType.EGNORE_STATEBAD :
				symbolObj[buffindex].SetSprite("symbol_up_statestrong");
				break;
			case UnitBuffType.PUDDLESPEED :
				symbolObj[buffindex].SetSprite("symbol_down_movespeed");
				break;			
			case UnitBuffType.PUDDLEDAMAGE :
				symbolObj[buffindex].SetSprite("symbol_down_physhield");
				break;
			case UnitBuffType.DRAINCURSE :
				symbolObj[buffindex].SetSprite("symbol_draincurse");
				break;
			case UnitBuffType.HURT :
				symbolObj[buffindex].SetSprite("symbol_hurt");
				break;
			case UnitBuffType.CHAOS :
				symbolObj[buffindex].SetSprite("symbol_down_chaos");
				break;
			case UnitBuffType.WEAK :
				symbolObj[buffindex].SetSprite("symbol_weak");
				break;
			case UnitBuffType.MUMMY_FLAG :
				symbolObj[buffindex].SetSprite("symbol_flag");
				break;
			case UnitBuffType.NOSKILL :
				symbolObj[buffindex].SetSprite("symbol_seal");
				break;
			case UnitBuffType.BOSS_SKELETON_DEADCURSE :
				symbolObj[buffindex].SetSprite("symbol_boss_skeleton");
				break;
			case UnitBuffType.BOSS_MAT_DEFENCE :
				symbolObj[buffindex].SetSprite("symbol_boss_mat");
				break;
			case UnitBuffType.BOSS_GABBY_BUFF :
				symbolObj[buffindex].SetSprite("symbol_boss_gabby");
				break;
			case UnitBuffType.BOSS_DOCTOR_BUFF :
				symbolObj[buffindex].SetSprite("symbol_boss_doctor");
				break;
			case UnitBuffType.BOSS_MUMMY_BUFF :
				symbolObj[buffindex].SetSprite("symbol_boss_mummy");
				break;
			}
			buffindex++;
		}
		if(buffList.Count == 1) {
			symbolObj[0].transform.localPosition = new Vector3(0f, symbolObj[0].transform.localPosition.y, 0f);
		}else if(buffList.Count == 2) {
			symbolObj[0].transform.localPosition = new Vector3(-17f, symbolObj[0].transform.localPosition.y, 0f);
			symbolObj[1].transform.localPosition = new Vector3(17f, symbolObj[0].transform.localPosition.y, 0f);
		}else if(buffList.Count == 3) {
			symbolObj[0].transform.localPosition = new Vector3(-33f, symbolObj[0].transform.localPosition.y, 0f);
			symbolObj[1].transform.localPosition = new Vector3(0f, symbolObj[0].transform.localPosition.y, 0f);
			symbolObj[2].transform.localPosition = new Vector3(33f, symbolObj[0].transform.localPosition.y, 0f);
		}
	}
	/// <summary>
	/// HURT blocks all healing. With isAttack false the value is a fraction of maxhp, so 0.1 on
	/// 1350 heals 135; with isAttack true it is a flat amount.
	/// </summary>
	public void Buff_Heal(float hpper, bool isAttack) {
		if(IsBuff(UnitBuffType.HURT)) {
			return;
		}

		if(!isAttack) {
			healhp = maxhp * (hpper);
		}else {
			healhp = hpper;
		}
		Heal(healhp);
	}
	/// <summary>
	/// GODBUFF aura hooks: AddBuff starts GodAuraAnimation by name and expiry in TimeCheckBuff
	/// calls FinishGodAuraAnimation.
	/// </summary>
	public virtual IEnumerator GodAuraAnimation() {
		yield break;
	}
	public virtual void FinishGodAuraAnimation() {
	}

	/// <summary>
	/// Shows the bash effect above the unit's sprite, tinted red for a boss monster, black for
	/// other monsters and white otherwise, then enters _state unless it is NONE. bashcount sets how
	/// many times the first frames repeat before the rest play.
	/// </summary>
	protected void SetSkillPing(int bashcount=3, MonState _state=MonState.BREATH) {
		bashping = true;
		bashnum = 0;
		bashloopcount = bashcount;
		basheffect.gameObject.SetActive(true);
		basheffect.transform.localScale = new Vector2(0.6f, 0.6f);
		basheffect.scale = new Vector2(1.5f, 1.5f);
		basheffect.SetSprite(GameManager.Instance.GetAtlas("common_effect"), "basheffect_0");

		if(typeNameStr == "monster") {
			if(IamBoss) {
				basheffect.color = Color.red;
			}else {
				basheffect.color = Color.black;
			}
		}else {
			basheffect.color = Color.white;
		}
		basheffect.SortingOrder = thisSprite.SortingOrder + 1;
		basheffect.transform.localPosition = bashPos;
		StartCoroutine("EffectAnimationLoop");
		if(_state != MonState.NONE) {
			ChangeState(_state);
		}
	}

	/// <summary>
	/// Hides the bash effect and stops its frame loop early.
	/// </summary>
	protected void StopSkillPing() {
		bashping = false;
		basheffect.gameObject.SetActive(false);
		StopCoroutine("EffectAnimationLoop");
	}
	
	/// <summary>
	/// Advances one frame every 0.03 s. While bashcount is below bashloopcount, reaching frame 5
	/// wraps back to 0; after that the frames run on to 9 and the loop ends at 10, so three repeats
	/// take 15 + 10 steps, about 0.75 s. The effect stays visible while the unit is in WATERBALL.
	/// isSkillHit is cleared at the start.
	/// </summary>
	protected IEnumerator EffectAnimationLoop() {
		bashcount = 0;
		isSkillHit = false;
		while(true) {
			yield return new WaitForSeconds(0.03f);
			bashnum++;
			if(bashcount < bashloopcount) {
				if(bashnum == 5) {
					bashnum = 0;
					bashcount++;
				}
			}
			if(bashnum > 9) {
				bashping = false;
				if(state != MonState.WATERBALL) {
					basheffect.gameObject.SetActive(false);
				}
				break;
			}
			basheffect.SetSprite(GameManager.Instance.GetAtlas("common_effect"), "basheffect_" + bashnum);
		}
		basheffect.scale = new Vector2(1f, 1f);
	}

	/// <summary>
	/// Copies the current animation frame into bashSprite as an afterimage at 1.2 scale and 0.8
	/// alpha; BashAlpha then fades and grows it.
	/// </summary>
	protected void BashScaleUp() {
		bashColor = Color.white;
		bashColor.a = 0.8f;
		bashSprite.color = bashColor;
		bashScale.enabled = false;
		bashSprite.gameObject.SetActive(true);
		bashSpriteLife = true;
		bashSprite.transform.localScale = Vector3.one * 1.2f;
		bashSprite.SetSprite(stateStr+"_"+num);
		StartCoroutine("BashAlpha");
	}
	
	/// <summary>
	/// After 0.1 s, tweens the afterimage from 1.2 to 1.7 scale over 0.4 s while alpha drops 0.08
	/// every 0.02 s, so from 0.8 it vanishes after about ten steps, roughly 0.2 s.
	/// </summary>
	protected IEnumerator BashAlpha() {
		yield return new WaitForSeconds(0.1f);
		bashScale.enabled = true;
		bashScale.ResetToBeginning();		
		bashScale.from = Vector3.one * 1.2f;
		bashScale.to = Vector3.one * 1.7f;
		bashScale.duration = 0.4f;
		bashScale.PlayForward();			
		bashScale.eventReceiver = this.gameObject;
		while(true) {
			bashColor.a -= 0.08f;
			bashSprite.color = bashColor;
			if(bashColor.a <= 0f) {
				bashSprite.gameObject.SetActive(false);
				bashSpriteLife = false;
				break;
			}
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	protected void StopBash() {
		StopCoroutine("BashAlpha");
		bashSprite.gameObject.SetActive(false);
		bashSpriteLife = false;
	}

	/// <summary>
	/// State hooks called by ChangeState: returning true commits the state. The base versions
	/// return false, so a subclass has to override a hook before the unit can enter that state.
	/// </summary>
	public virtual bool ChangeIdle0()		{return false;}	
	public virtual bool ChangeIdle1()		{return false;}
	public virtual bool ChangeIdle2()		{return false;}
	public virtual bool ChangeShow()		{return false;}
	public virtual bool ChangeHold()		{return false;}
	
	public virtual bool ChangeHide()		{return false;}	
	public virtual bool ChangeWalk()		{return false;}	
	public virtual bool ChangeRun()			{return false;}
	public virtual bool ChangeJump()		{return false;}

	public virtual bool ChangeSkill0()		{return false;}
	public virtual bool ChangeSkill1()		{return false;}
	public virtual bool ChangeSkill2()		{return false;}
	public virtual bool ChangeSkill3()		{return false;}
	public virtual bool ChangeIcicle()		{return false;}
	
	/// <summary>
	/// ChangeState resets loopTime before calling this, so the 0.01 s interval set here wins. The
	/// arc values are restored because a knockback stopped at a stage bound leaves knockaccel
	/// mid-arc.
	/// </summary>
	public virtual bool ChangeKnockBack()	{
		knockbackupspeed = 8f;
		knockaccel = 2f;
		knockmaxaccel = 2f;
		knockaccelSpeed = 0.2f;
		loopTime = 0.01f;
		beforeMoveRootPos = moveRootTrans.localPosition;
		return true;
	}
	
	public virtual bool ChangeHit()			{return false;}
	/// <summary>
	/// StopAllCoroutines also stops a running HitAnimation, so the death paths start it again after
	/// entering DEAD.
	/// </summary>
	public virtual bool ChangeDead()		{
		shadowSprite.gameObject.SetActive(false);
		StopAllCoroutines();
		return true;
	}
	/// <summary>
	/// Called first by Destroy; empty in the base class.
	/// </summary>
	public virtual void DestroyCheck() {
	}

	public virtual bool ChangeAttack()		{return false;}
	public virtual bool ChangeBreath()		{return false;}
	public virtual bool ChangeAirborne()	{return false;}
	public virtual bool ChangeStun()		{return false;}
	public virtual bool ChangeChaos() {
		nextState = MonState.CHAOS;
		return true;
	}
	public virtual bool ChangeWaterBall() {return false;}
	/// <summary>
	/// Leaving WAKE returns to knockNextState through nextState; the shared frame counter num is
	/// set to 5.
	/// </summary>
	public virtual bool ChangeWake() {
		num = 5;
		nextState = knockNextState;
		return true;
	}

	/// <summary>
	/// Refuses changes while inactive or dead, and AIRBORNE while airborne immunity holds. A
	/// request for the current state does nothing, not even the hook call. Otherwise it resets
	/// loopTime, isSkillHit and tempEgnoreAirborn, asks the target's hook and, on true, commits the
	/// state, starts the motion coroutine for KNOCKBACK, STUN, ICICLE or WATERBALL, marks WALK and
	/// BREATH as enemy-checking and restores the sprite color. Without isSurely, WALK, BREATH and
	/// the crowd-control targets are refused while a crowd-control state is playing; ATTACK, WAKE,
	/// DEAD, skills and idles have no such list.
	/// </summary>
	public virtual void ChangeState(MonState _state, bool isSurely = false) {
		if(!gameObject.activeSelf) {
			return;
		}
		if(state == MonState.DEAD) {
			return;
		}
		if(_state == MonState.AIRBORNE && tempEgnoreAirborn) {
			return;
		}

		// beforeState is overwritten even when the request ends up refused.
		beforeState = state;
		if(beforeState != _state) {
			loopTime = initloopTime;
			isSkillHit = initSkillHit;
			tempEgnoreAirborn = egnore_airborn;
			isChangeState = false;
			isCheckEnemy = false;
			switch(_state) {
		
			case MonState.IDLE0: isChangeState = ChangeIdle0(); break;		
			case MonState.IDLE1: isChangeState = ChangeIdle1(); break;
			case MonState.IDLE2: isChangeState = ChangeIdle2(); break;
			case MonState.SHOW: isChangeState = ChangeShow(); break;
			case MonState.HIDE: isChangeState = ChangeHide(); break;
			case MonState.WALK: 
				if(!isSurely) {
					if(state == MonState.CHAOS || 
						state == MonState.AIRBORNE || 
						state == MonState.KNOCKBACK || 
						state == MonState.WATERBALL || 
						state == MonState.STUN ||
						state == MonState.ICICLE) { break;}
				}
				isChangeState = ChangeWalk();
				break;
			case MonState.RUN: isChangeState = ChangeRun(); break;
			case MonState.HIT: 
				if(!isSurely) {
					if(state == MonState.CHAOS || 
						state == MonState.AIRBORNE || 
						state == MonState.WAKE || 
						state == MonState.KNOCKBACK || 
						state == MonState.WATERBALL || 
						state == MonState.STUN ||
						state == MonState.ICICLE) { break;}
				}
				isChangeState = ChangeHit(); 
				break;
			case MonState.ATTACK: 
				isChangeState = ChangeAttack();
				break;
			case MonState.BREATH: 
				if(!isSurely) {
					if(state == MonState.CHAOS || 
						state == MonState.AIRBORNE || 
						state == MonState.KNOCKBACK || 
						state == MonState.WATERBALL || 
						state == MonState.STUN ||
						state == MonState.ICICLE) { break;}
				}
				isChangeState = ChangeBreath();
				break;
			case MonState.JUMP: isChangeState = ChangeJump(); break;
			case MonState.KNOCKBACK:
				if(!isSurely) {
					if(state == MonState.CHAOS || 
						state == MonState.AIRBORNE || 
						state == MonState.WAKE || 
						state == MonState.KNOCKBACK || 
						state == MonState.WATERBALL || 
						state == MonState.STUN ||
						state == MonState.ICICLE) { break;}
				}
				isChangeState = ChangeKnockBack();
				break;
			case MonState.WAKE:
				isChangeState = ChangeWake();
				break;
			case MonState.STUN: 
				if(!isSurely) {
					if(state == MonState.CHAOS || 
						state == MonState.AIRBORNE || 
						state == MonState.WAKE || 
						state == MonState.KNOCKBACK || 
						state == MonState.WATERBALL || 
						state == MonState.STUN ||
						state == MonState.ICICLE) { break;}
				}
				isChangeState = ChangeStun(); 
				break;
			case MonState.CHAOS: 
				if(!isSurely) {
					if(state == MonState.CHAOS || 
						state == MonState.AIRBORNE || 
						state == MonState.WAKE || 
						state == MonState.KNOCKBACK || 
						state == MonState.WATERBALL || 
						state == MonState.STUN ||
						state == MonState.ICICLE) { break;}
				}
				isChangeState = ChangeChaos(); 
				break;
			case MonState.WATERBALL: 
				if(!isSurely) {
					if(state == MonState.CHAOS || 
						state == MonState.AIRBORNE || 
						state == MonState.WAKE || 
						state == MonState.KNOCKBACK || 
						state == MonState.WATERBALL || 
						state == MonState.STUN ||
						state == MonState.ICICLE) { break;}
				}
				isChangeState = ChangeWaterBall();
				break;
			case MonState.AIRBORNE: 
				if(!isSurely) {
					if(state == MonState.CHAOS || 
						state == MonState.AIRBORNE || 
						state == MonState.WAKE || 
						state == MonState.KNOCKBACK || 
						state == MonState.WATERBALL || 
						state == MonState.STUN ||
						state == MonState.ICICLE) { break;}
				}
				isChangeState = ChangeAirborne(); 
				break;
			case MonState.HOLD: isChangeState = ChangeHold(); break;
				
			case MonState.SKILL0: isChangeState = ChangeSkill0(); break;
			case MonState.SKILL1: isChangeState = ChangeSkill1(); break;
			case MonState.SKILL2: isChangeState = ChangeSkill2(); break;
			case MonState.SKILL3: isChangeState = ChangeSkill3(); break;
			case MonState.ICICLE : isChangeState = ChangeIcicle(); break;
			case MonState.DEAD: isChangeState = ChangeDead(); break;
			}
			if(isChangeState) {
				state = _state;
				if(state == MonState.KNOCKBACK) {
					StartCoroutine("KnockbackMove");
				}else if(state == MonState.STUN) {
					StartCoroutine("StunMove");
				}else if(state == MonState.ICICLE) {
					StartCoroutine("IcicleAni");
				}else if(state == MonState.WATERBALL) {
					StartCoroutine("StunMove");
				}
				if(state == MonState.WALK || state == MonState.BREATH) {
					isCheckEnemy = true;
				}
				thisSprite.color = thisColor;
			}
		}
	}

	protected void ChangeStateInit() {
		num = 0;
	}

	/// <summary>
	/// Plays the twelve shadow frames once at 0.05 s each, about 0.6 s.
	/// </summary>
	public void Curse() {
		if(!gameObject.activeSelf) {
			return;
		}
		curseNum = 0;
		StartCoroutine("CurseAnimation");
	}

	private IEnumerator CurseAnimation() {
		curseeffect.gameObject.SetActive(true);
		while(true) {
			curseeffect.SetSprite("shadow_"+curseNum);
			yield return new WaitForSeconds(0.05f);
			curseNum++;
			if(curseNum > 11) {
				curseeffect.gameObject.SetActive(false);
				yield break;
			}
		}
	}

	/// <summary>
	/// Status effects share one slot: each call first ends whatever burn, shock, poison, freeze or
	/// blood loss was running. Burn ticks BurnDamage at once and then every second until
	/// FinishStateEffect fires after time seconds, so a time of 3.5 gives four ticks.
	/// </summary>
	public void Burn(float damage, float time) {
		if(!gameObject.activeSelf) {
			return;
		}
		if(buff_egnore_statebad || egnore_statebad) {
			return;
		}
		if(egnore_burn) {
			return;
		}
		if(isInvincible) {
			return;
		}
		if(typeNameStr == "solidier" && !isAI && SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierstateper")) {
			rand = UnityEngine.Random.Range(0, 100);
			if(rand < (int)DataBase.Instance.FindGuileSkillValue("solidierstateper")) {
				return;
			}
		}
		FinishStateEffect();
		state_burn = true;
		stateeffect.gameObject.SetActive(true);
		stateefcstr = "burn";
		stateefcmaxnum = 4;
		burnDamage = damage;

		InvokeRepeating("BurnDamage", 0f, 1f);
		CancelInvoke("FinishStateEffect");
		StartCoroutine("StateEffectLoop");
		Invoke("FinishStateEffect", time);
	}

	/// <summary>
	/// In this class blood loss sets its flag and shows a red looping effect for time seconds; no
	/// damage is scheduled here.
	/// </summary>
	public void BloodLoss(float time) {
		if(!gameObject.activeSelf) {
			return;
		}
		if(buff_egnore_statebad || egnore_statebad) {
			return;
		}
		if(isInvincible) {
			return;
		}
		if(egnore_bloodloss) {
			return;
		}
		if(typeNameStr == "solidier" && !isAI && SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierstateper")) {
			rand = UnityEngine.Random.Range(0, 100);
			if(rand < (int)DataBase.Instance.FindGuileSkillValue("solidierstateper")) {
				return;
			}
		}
		FinishStateEffect();
		state_bloodloss = true;
		stateeffect.gameObject.SetActive(true);
		stateeffect.color = Constants.COLOR_DEFAULTRED;
		stateefcstr = "water";
		stateefcmaxnum = 11;
		
		CancelInvoke("FinishStateEffect");
		StartCoroutine("StateEffectLoop");
		Invoke("FinishStateEffect", time);
	}

	/// <summary>
	/// For time seconds, ShockDamage requests the HIT state at the interval stored as
	/// "shock_hittime"; ChangeState ignores it while the unit is already in HIT or in a
	/// crowd-control state.
	/// </summary>
	public void Shock(float time) {
		if(!gameObject.activeSelf) {
			return;
		}
		if(buff_egnore_statebad || egnore_statebad) {
			return;
		}
		if(isInvincible) {
			return;
		}
		if(egnore_shork) {
			return;
		}
		if(typeNameStr == "solidier" && !isAI && SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierstateper")) {
			rand = UnityEngine.Random.Range(0, 100);
			if(rand < (int)DataBase.Instance.FindGuileSkillValue("solidierstateper")) {
				return;
			}
		}
		FinishStateEffect();
		state_shock = true;
		stateeffect.gameObject.SetActive(true);
		stateefcstr = "shock";
		stateefcmaxnum = 11;
		
		InvokeRepeating("ShockDamage", 0f, DataBase.Instance.monSkillData["shock_hittime"]);
		CancelInvoke("FinishStateEffect");
		StartCoroutine("StateEffectLoop");
		Invoke("FinishStateEffect", time);
	}
	
	/// <summary>
	/// Tints the unit green and adds hidden buffs for time seconds, _power as MDEF_PER and _damage
	/// as DEF_PER, replacing any buffs of those types already present. Setting initColor makes
	/// BaseUpdate keep fading the sprite toward the tint until FinishPoison restores white.
	/// </summary>
	public void Poison(float _power, float _damage, float time) {
		if(!gameObject.activeSelf) {
			return;
		}
		if(buff_egnore_statebad || egnore_statebad) {
			return;
		}
		if(egnore_poison) {
			return;
		}
		if(isInvincible) {
			return;
		}
		if(typeNameStr == "solidier" && !isAI && SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierstateper")) {
			rand = UnityEngine.Random.Range(0, 100);
			if(rand < (int)DataBase.Instance.FindGuileSkillValue("solidierstateper")) {
				return;
			}
		}
		FinishStateEffect();
		state_poison = true;
		stateeffect.gameObject.SetActive(true);
		stateefcstr = "poison";
		stateefcmaxnum = 11;
		if(colorchange) {
			thisSprite.color = new Color(0.4f, 0.6313726f, 0.4509804f);
			initColor = new Color(0.4f, 0.6313726f, 0.4509804f);
			StartCoroutine("DamageColor");
		}
		AddBuff(UnitBuffType.MDEF_PER, _power, time, false);
		AddBuff(UnitBuffType.DEF_PER, _damage, time, false);

		CancelInvoke("FinishStateEffect");
		StartCoroutine("StateEffectLoop");
		Invoke("FinishStateEffect", time);
	}

	/// <summary>
	/// After the usual immunity and guild checks, a second roll against stateperfreeze can resist
	/// the slow. The attack and move penalties become hidden buffs for time seconds, percentage or
	/// flat according to the two flags, and the sprite is tinted blue.
	/// </summary>
	public void FreezeSlow(bool _attackspeedab, bool _movespeedab, float _attackspeed, float _movespeed, float time) {
		if(!gameObject.activeSelf) {
			return;
		}
		if(buff_egnore_statebad || egnore_statebad) {
			return;
		}
		if(isInvincible) {
			return;
		}
		if(egnore_freeze) {
			return;
		}
		if(typeNameStr == "solidier" && !isAI && SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidierstateper")) {
			rand = UnityEngine.Random.Range(0, 100);
			if(rand < (int)DataBase.Instance.FindGuileSkillValue("solidierstateper")) {
				return;
			}
		}
		randf = Constants.GetRandRuneSkillPercent();
		if(randf < stateperfreeze) {
			return;
		}
		FinishStateEffect();
		state_freezeslow = true;
		stateeffect.gameObject.SetActive(true);
		stateefcstr = "freez";
		stateefcmaxnum = 11;
		if(colorchange) {
			thisSprite.color = new Color(0.41960785f, 0.7058824f, 1f);
			initColor = new Color(0.41960785f, 0.7058824f, 1f);
			StartCoroutine("DamageColor");
		}
		if(!_attackspeedab) {
			AddBuff(UnitBuffType.ATTACKSPEED_PER, _attackspeed, time, false);
		}else {
			AddBuff(UnitBuffType.ATTACKSPEED_AB, _attackspeed, time, false);
		}
		if(!_movespeedab) {
			AddBuff(UnitBuffType.MOVESPEED_PER, _movespeed, time, false);
		}else {
			AddBuff(UnitBuffType.MOVESPEED_AB, _movespeed, time, false);
		}
		
		CancelInvoke("FinishStateEffect");
		StartCoroutine("StateEffectLoop");
		Invoke("FinishStateEffect", time);
	}

	/// <summary>
	/// HURT blocks healing. The amount is added and clamped to maxhp, a popup shows it, and the
	/// heal sparkle restarts because FinishHealEffect clears its flags first.
	/// </summary>
	public void Heal(float damage) {
		if(!gameObject.activeSelf) {
			return;
		}
		if(IsBuff(UnitBuffType.HURT)) {
			return;
		}
		
		FinishHealEffect();
		healefcmaxnum = 11;
		healDamage = damage;
		HealDamage();
		if(!outheal) {
			if(!isHealEfcLoop) {
				if(gameObject.activeSelf) {
					healeffect.gameObject.SetActive(true);
					StartCoroutine("HealEffectLoop");
				}
			}
		}
	}

	/// <summary>
	/// hp is clamped after adding, but the popup shows the full amount requested.
	/// </summary>
	private void HealDamage() {
		hp += healDamage;
		if(hp > maxhp) {
			hp = maxhp;
		}
		HealHit(healDamage);
	}

	/// <summary>
	/// Sets hp to an absolute value, clamped only at maxhp, and redraws the gauge without a popup;
	/// 300 of 1200 draws a quarter bar.
	/// </summary>
	public void SetHp(float _hp) {
		if(!gameObject.activeSelf) {
			return;
		}
		if(IsBuff(UnitBuffType.HURT)) {
			return;
		}

		FinishHealEffect();
		healefcmaxnum = 11;
		hp = _hp;
		if(hp > maxhp) {
			hp = maxhp;
		}
		rect.width = hp/maxhp;
		hpguage.ClipRect = rect;
		if(!outheal) {
			if(!isHealEfcLoop) {
				if(gameObject.activeSelf) {
					healeffect.gameObject.SetActive(true);
					StartCoroutine("HealEffectLoop");
				}
			}
		}
	}

	/// <summary>
	/// Burn ticks are magic fire damage with no attacker, so the target's element decides any
	/// matchup, and the "burn" length sets the popup color type to 40.
	/// </summary>
	private void BurnDamage() {
		Hit(typeElemental.FIRE, burnDamage, "Monster", "burn", "m", null, 0f, false, false, true);
	}

	/// <summary>
	/// Each shock tick is only a flinch request and deals no damage.
	/// </summary>
	private void ShockDamage() {
		ChangeState(MonState.HIT);
	}

	/// <summary>
	/// Ends whichever status is active: burn and shock stop their repeating calls, poison and
	/// freeze fade the tint back to white, and the effect sprite is hidden. The defense and speed
	/// buffs added by poison and freeze are left to expire on their own timers.
	/// </summary>
	protected void FinishStateEffect() {
		if(state_burn) {
			state_burn = false;
			CancelInvoke("BurnDamage");
		}
		if(state_shock) {
			state_shock = false;
			CancelInvoke("ShockDamage");
		}
		if(state_poison) {
			state_poison = false;
			CancelInvoke("FinishPoison");
			FinishPoison();
		}
		if(state_freezeslow) {
			state_freezeslow = false;
			CancelInvoke("FinishFreezeSlow");
			FinishFreezeSlow();
		}
		if(state_bloodloss) {
			state_bloodloss = false;
		}

		stateeffect.color = Color.white;
		stateeffect.gameObject.SetActive(false);
		isStateEfcLoop = false;
		StopCoroutine("StateEffectLoop");
	}

	protected void FinishHealEffect() {
		healeffect.gameObject.SetActive(false);
		isHealEfcLoop = false;
		outheal = false;
	}

	private void FinishPoison() {
		if(colorchange) {
			initColor = Color.white;
			StartCoroutine("DamageColor");
		}
	}

	private void FinishFreezeSlow() {
		if(colorchange) {
			initColor = Color.white;		
			StartCoroutine("DamageColor");
		}
	}

	/// <summary>
	/// Loops frames 0 to stateefcmaxnum every 0.07 s until FinishStateEffect stops it: five frames
	/// for burn, twelve for the others. A second start while it runs returns at once.
	/// </summary>
	private IEnumerator StateEffectLoop() {
		if(isStateEfcLoop) {
			yield break;
		}
		isStateEfcLoop = true;
		effnum = 0;
		while(true) {
			stateeffect.SetSprite(stateefcstr + "_" + effnum);
			yield return new WaitForSeconds(0.07f);
			effnum++;
			if(effnum > stateefcmaxnum) {
				effnum = 0;
			}
		}
	}
	/// <summary>
	/// Plays heal frames 0 to healefcmaxnum once at 0.07 s each, twelve frames or about 0.84 s,
	/// then clears its flags.
	/// </summary>
	private IEnumerator HealEffectLoop() {
		if(isHealEfcLoop) {
			yield break;
		}
		isHealEfcLoop = true;
		outheal = true;
		healeffnum = 0;
		while(true) {
			healeffect.SetSprite("heal_" + healeffnum);
			yield return new WaitForSeconds(0.07f);
			healeffnum++;
			if(healeffnum > healefcmaxnum) {
				healeffnum = 0;
				FinishHealEffect();
				yield break;
			}
		}
	}

	/// <summary>
	/// Loops the three stun frames every 0.1 s until StunMove stops it; isStuning keeps a second
	/// copy from starting.
	/// </summary>
	private IEnumerator StunEffectLoop() {
		if(isStuning) {
			yield break;
		}
		isStuning = true;
		stuneffect.gameObject.SetActive(true);
		steffnum = 0;
		while(true) {
			stuneffect.SetSprite("stun_"+steffnum);
			stuneffect.MakePixelPerfect();
			yield return new WaitForSeconds(0.1f);
			steffnum++;
			if(steffnum > 2) {
				steffnum = 0;
			}
		}
	}

	/// <summary>
	/// Fades the sprite from damageColor toward initColor in steps of 0.065 every 0.01 s, reaching
	/// the target after 16 steps. A start while a fade runs only resets the running fade's
	/// progress, restarting it. Alpha is kept from thisColor, and channels already equal to the
	/// target skip the lerp.
	/// </summary>
	private IEnumerator DamageColor() {
		if(isColoring) {
			damageTime = 0f;
			yield break;
		}else {
			damageTime = 0f;
			isColoring = true;
		}
		while (true) {
			if(!colorchange) {
				isColoring = false;
				damageTime = 0f;
				StopCoroutine("DamageColor");
				break;
			}
			damageTime += 0.065f;
			if(damageColor.r != initColor.r) {
				r = Mathf.Lerp(damageColor.r, initColor.r, damageTime);
			}else {
				r = initColor.r;
			}
			if (damageColor.g != initColor.g) {
				g = Mathf.Lerp(damageColor.g, initColor.g, damageTime);
			}else {
				g = initColor.g;
			}
			if (damageColor.b != initColor.b) {
				b = Mathf.Lerp(damageColor.b, initColor.b, damageTime);
			}else {
				b = initColor.b;
			}
			
			thisSprite.color = new Color(r, g, b, thisColor.a);
			thisColor = thisSprite.color;
			
			if (damageTime >= 1f) {
				isColoring = false;
				damageTime = 0f;
				StopCoroutine("DamageColor");
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// Pops a text label above the unit at spriteHeight; type is passed through to the popup.
	/// </summary>
	public void SetDamageLabel(string str, int type = 100) {
		damageObj = GameManager.Instance.dmgMng.Appear();
		if(damageObj != null) {
			damageObj.StartAni(gameObject.name, type, str, trans.localPosition+Vector3.up*spriteHeight);
		}
	}

	/// <summary>
	/// Labels a rune trigger: "attack" runes use type 100, "defence" 101 and "support" 102, other
	/// types keep 100, and the text is the rune's "me" or "enemy" variant. Unknown rune names show
	/// nothing.
	/// </summary>
	public void SetDamageLabel(string runename, bool isMe) {
		if(!DataBase.Instance.runeInfoList.ContainsKey(runename)) {
			return;
		}
		damageObj = GameManager.Instance.dmgMng.Appear();
		dmgType = 100;
		switch(DataBase.Instance.runeInfoList[runename].type) {
		case "attack" :
			dmgType = 100;
			break;
		case "defence" :
			dmgType = 101;
			break;
		case "support" :
			dmgType = 102;
			break;
		}
		if(damageObj != null) {
			if(isMe) {
				damageObj.StartAni(gameObject.name, dmgType, DataBase.Instance.GetRuneInfoText(runename, "me"), trans.localPosition+Vector3.up*spriteHeight);
			}else {
				damageObj.StartAni(gameObject.name, dmgType, DataBase.Instance.GetRuneInfoText(runename, "enemy"), trans.localPosition+Vector3.up*spriteHeight);
			}
		}
	}
	/// <summary>
	/// Redraws the gauge and shows the healed amount with side -1.
	/// </summary>
	public void HealHit(float _healhp) {
		rect.width = hp/maxhp;
		hpguage.ClipRect = rect;
		damageObj = GameManager.Instance.dmgMng.Appear();
		if(damageObj != null) {
			damageObj.StartAni(gameObject.name, 102, _healhp, trans.localPosition+Vector3.up*spriteHeight, -1);
		}
	}
	
	/// <summary>
	/// Damage as a fraction of the target's maxhp before reductions: 0.05 of 2000 is 100.
	/// </summary>
	public void PerHit(typeElemental elem, float _per, string _who, string _attackLength, string _attackType, BaseUnit _attacker = null, float _tempReduce = 0f) {
		Hit(elem, maxhp * _per, _who, _attackLength, _attackType, _attacker, _tempReduce, false, false);
	}

	public virtual void HitSound() {
		
	}

	/// <summary>
	/// Scratch values reused across Hit calls.
	/// </summary>
	int dmgType;
	int damColorType;
	float tempDefence = 0;
	float _elementalReduce = 0f;
	string temprunestr;
	bool ishitnext;

	bool isHitChange = false;

	/// <summary>
	/// Damage pipeline: early exits, duel and elemental modifiers, defense and pass-through, then
	/// shield, HP, survival runes and death. _who picks the sound, and "no" makes the hit silent,
	/// with no popup, tint, hit sound, effect or flinch. Nothing happens before the spawn effect
	/// has finished.
	/// </summary>
	public virtual void Hit(typeElemental elem, float _damage, string _who, string _attackLength, string _attackType, BaseUnit attacker = null, float _tempReduce = 0f, bool _egnoredef = false, bool _egnoremdef = false, bool _isBansa = true) {
		if(state == MonState.DEAD) {
			return;
		}
		if(!isStartAni) {
			return;
		}

		// Any hit ends CHAOS on a following buff tick by zeroing its timer.
		DeleteBuffTimeZero(UnitBuffType.CHAOS);

		switch(_who) {
		case "Player":
			AudioManager.Instance.Play(65);
			break;
		case "Solidier":
			rand = UnityEngine.Random.Range(0, 2);
			if(rand == 0) {
				AudioManager.Instance.Play(70);
			}else {
				AudioManager.Instance.Play(71);
			}
			break;
		}

		// Side value passed to damage popups: 0 for soldiers, 1 for monsters, -1 otherwise.
		int unitSide = -1;
		if(typeNameStr == "solidier") {
			unitSide = 0;
		}else if(typeNameStr == "monster") {
			unitSide = 1;
		}

		if(bashping) {
			isSkillHit = false;
		}
		
		damColorType = 10;
		// When a soldier attacks, the first DUEL rune for this unit's tribe, levels 1 to 5, found
		// in either of its first two rune slots adds its attrivalue[0] to _tempReduce, where a
		// positive value lowers the damage. The cast expects every "solidier" attacker to be a
		// BaseSolidier.
		if(attacker && attacker.typeNameStr == "solidier") {
			BaseSolidier useStrSolidier = (BaseSolidier)attacker;
			string[] m_runelist = useStrSolidier.equiprune;
			switch(tribeType) {
			case UnitTribe.GOBLIN :
				for(int i = 0; i < 5; i++) {
					temprunestr = "DUEL_GOBLIN"+(i+1);
					if(m_runelist[0] == temprunestr || m_runelist[1] == temprunestr) {
						_tempReduce += DataBase.Instance.runeInfoList[temprunestr].attrivalue[0];
						break;
					}
				}
				break;
			case UnitTribe.SKELETON :
				for(int i = 0; i < 5; i++) {
					temprunestr = "DUEL_SKELETON"+(i+1);
					if(m_runelist[0] == temprunestr || m_runelist[1] == temprunestr) {
						_tempReduce += DataBase.Instance.runeInfoList[temprunestr].attrivalue[0];
						break;
					}
				}
				break;
			case UnitTribe.GABBY :
				for(int i = 0; i < 5; i++) {
					temprunestr = "DUEL_GABBY"+(i+1);
					if(m_runelist[0] == temprunestr || m_runelist[1] == temprunestr) {
						_tempReduce += DataBase.Instance.runeInfoList[temprunestr].attrivalue[0];
						break;
					}
				}
				break;
			case UnitTribe.MUMMY :
				for(int i = 0; i < 5; i++) {
					temprunestr = "DUEL_MUMMY"+(i+1);
					if(m_runelist[0] == temprunestr || m_runelist[1] == temprunestr) {
						_tempReduce += DataBase.Instance.runeInfoList[temprunestr].attrivalue[0];
						break;
					}
				}
				break;
			}
		}

		// Elemental matchups: air beats earth, earth beats water, water beats fire and fire beats
		// air. A favorable match sets _elementalReduce to -0.2, multiplying damage by 1.2, and an
		// unfavorable one sets 0.2, multiplying by 0.8; either way the attacker's
		// elemental_damage_add_per lowers _tempReduce.
		_elementalReduce = 0f;
		switch(elem) {
		case typeElemental.AIR :
			if(elemental == typeElemental.EARTH) {
				damColorType = 0;
				_elementalReduce -= 0.2f;
				if(attacker) {
					_tempReduce -= attacker.elemental_damage_add_per;
				}
			}
			if(elemental == typeElemental.FIRE) {
				damColorType = 20;
				_elementalReduce += 0.2f;
				if(attacker) {
					_tempReduce -= attacker.elemental_damage_add_per;
				}
			}
			break;
		case typeElemental.EARTH :
			if(elemental == typeElemental.WATER) {
				damColorType = 0;
				_elementalReduce -= 0.2f;
				if(attacker) {
					_tempReduce -= attacker.elemental_damage_add_per;
				}
			}
			if(elemental == typeElemental.AIR) {
				damColorType = 20;
				_elementalReduce += 0.2f;
				if(attacker) {
					_tempReduce -= attacker.elemental_damage_add_per;
				}
			}
			break;
		case typeElemental.FIRE :
			if(elemental == typeElemental.AIR) {
				damColorType = 0;
				_elementalReduce -= 0.2f;
				if(attacker) {
					_tempReduce -= attacker.elemental_damage_add_per;
				}
			}
			if(elemental == typeElemental.WATER) {
				damColorType = 20;
				_elementalReduce += 0.2f;
				if(attacker) {
					_tempReduce -= attacker.elemental_damage_add_per;
				}
			}
			break;
		case typeElemental.WATER :
			if(elemental == typeElemental.FIRE) {
				damColorType = 0;
				_elementalReduce -= 0.2f;
				if(attacker) {
					_tempReduce -= attacker.elemental_damage_add_per;
				}
			}
			if(elemental == typeElemental.EARTH) {
				damColorType = 20;
				_elementalReduce += 0.2f;
				if(attacker) {
					_tempReduce -= attacker.elemental_damage_add_per;
				}
			}
			break;
		}

		// The defender's elemental resistance applies to any matchup, favorable or not: with
		// add_per 0.1 and minus_per 0.05 on a favorable hit the factor is (1 - (-0.1 + 0.05)) *
		// 1.2 = 1.26.
		if(_elementalReduce != 0f) {
			_tempReduce += elemental_damage_minus_per;
		}

		if(_attackLength == "burn") {
			damColorType = 40;
		}

		// The multiplier stays 1 when the attack type is neither "m" nor "p", when that defense is
		// ignored, or when the matching CHANGE_DEF_POWER or CHANGE_MDEF_POWER buff holds; then the
		// duel, elemental and per-hit reductions do not apply either. A physical hit with def 0.2
		// and all else zero gives 0.8, so 100 damage becomes 80, or 88 against an attacker with
		// pass_physics 0.1.
		tempDefence = 1;
		// The magic branch mixes in buff_mdef_per, and the physical branch below mixes in
		// buff_def_per.
		if(_attackType == "m" && !_egnoremdef && !IsBuff(UnitBuffType.CHANGE_MDEF_POWER)) {
			tempDefence = (1-mdef) * ((1-rune_mdef_per)*(1-potion_mdef)*(1-guild_mdef_per)*(1-(buff_damagereduce_per + buff_mdef_per))*(1- (_tempReduce + damagereduction))*(1-_elementalReduce));
		}else if(_attackType == "p" && !_egnoredef && !IsBuff(UnitBuffType.CHANGE_DEF_POWER)) {
			tempDefence = (1-def) * ((1-rune_def_per)*(1-potion_def)*(1-guild_def_per)*(1-(buff_damagereduce_per + buff_def_per))*(1- (_tempReduce + damagereduction))*(1-_elementalReduce));
		}
		float _passingreduce = 0;
		if(attacker != null) {
			if(_attackType == "m") {
				_passingreduce += attacker.pass_magic + attacker.rune_mpass_per;
			}else if(_attackType == "p") {
				_passingreduce += attacker.pass_physics + attacker.rune_ppass_per;
			}
		}
		isHitChange = false;
		// A zero multiplier means full reduction, so no damage is dealt.
		if(tempDefence != 0) {
			_damage *= tempDefence * (1f + _passingreduce);
		}else {
			_damage = 0;
		}
		// Damage at or below zero is floored at 0 and shown with the same text popup used for
		// resisted effects.
		if(_damage <= 0) {
			_damage = 0;
			Moverotpos = trans.localPosition+Vector3.up*spriteHeight;
			Moverotpos.y += moveRootTrans.localPosition.y;
			damageObj = GameManager.Instance.dmgMng.Appear();			
			if(damageObj != null) {
				damageObj.StartAni(gameObject.name, 102, Language.Instance.GetText(206), Moverotpos);
			}
		}

		if(shieldlife) {		// 쉴드 체력 차감 n로직처리
			if(!shieldinvincible) {
				shieldhp -= _damage;
			}
			if(_who != "no") {
				if((int)_damage > 0) {
					damageObj = GameManager.Instance.dmgMng.Appear();	
					if(damageObj != null) {
						damageObj.StartAni(gameObject.name, damColorType, _damage, Moverotpos, unitSide);
					}
				}
			}
			if(shieldhp <= 0 && !shieldinvincible) {	// 잔여체력이 부족해 쉴드가 깨짐
				// The overflow becomes the new damage, and FinishShield clears shieldlife so the
				// HP block below applies it in the same call: 50 damage on a 30-point shield
				// leaves 20 for hp.
				_damage = -shieldhp;
				FinishShield();
				CancelInvoke("FinishShield");
			}
		}
		if(!shieldlife) {
			effectNum = 0;
			StopCoroutine("HitAnimation");
			effect.SetActive(false);
			hp -= _damage;
			ishitnext = false;
			// This runs after the subtraction, so the survival runes fire only on lethal hits,
			// and each is consumed once.
			if(hp <= 0) {
				// At most one rune saves per hit, checked in order: isTemper leaves hp at 1,
				// isReverseCall moves the unit back to a spawn point with a fraction of inithp,
				// and isByeSprite restores a fraction of maxhp. A save skips the popup, tint and
				// death handling for this hit.
				if(isTemper) {
					isTemper = false;
					hp = 1;
					SetDamageLabel(DataBase.Instance.runeenumlist[RUNELIST.TEMPER], true);
					ishitnext = true;
				}else if(isReverseCall) {
					ishitnext = true;
					isReverseCall = false;
					SetTrack();
					if(DataBase.Instance.selectstage == "aibattle") {
						if(isAI) {
							trans.localPosition = new Vector3(1520f, GameManager.Instance.aisolidierTrack[UnityEngine.Random.Range(0, 3)], 0f);
						}else {
							trans.localPosition = new Vector3(-350f, GameManager.Instance.aisolidierTrack[UnityEngine.Random.Range(0, 3)], 0f);
						}
					}else if(DataBase.Instance.selectstage == "infinity") {
						trans.localPosition = InfinitySetPos();
					}else {
						trans.localPosition = new Vector3(-350f, GameManager.Instance.solidierTrackY[track], 0f);
					}
					hp = inithp * DataBase.Instance.runeInfoList[RUNELIST.REVERSECALL.ToString()].attrivalue[0];
				}else if(isByeSprite) {
					ishitnext = true;
					isByeSprite = false;
					hp = maxhp * DataBase.Instance.runeInfoList[RUNELIST.BYESPRIT.ToString()].attrivalue[0];
					SetDamageLabel(RUNELIST.BYESPRIT.ToString(), true);
				}
			}
			if(!ishitnext) {
				if(_damage > 0) {
					if(_who != "no") {
						damageObj = GameManager.Instance.dmgMng.Appear();	
						Moverotpos = trans.localPosition+Vector3.up*spriteHeight;
						Moverotpos.y += moveRoot.transform.localPosition.y;
						if(damageObj != null) {
							damageObj.StartAni(gameObject.name, damColorType, _damage, Moverotpos, unitSide);
						}
					}
				}
				if(colorchange && _who != "no") {
					thisSprite.color = Constants.COLOR_DEFAULTRED;
					damageColor = Constants.COLOR_DEFAULTRED;
					StartCoroutine("DamageColor");
				}
				
				if(hp > 0) {
					if(_who != "no") {
						HitSound();
						// A skill hit from the "Player" source makes the unit flinch into HIT
						// unless it is already in a bad state, and isHitChange then keeps the
						// CHAOS exit below from overriding it.
						if(isSkillHit && !isBadState() && _who == "Player") {
							isHitChange = true;
							ChangeState(MonState.HIT);
						}
						SetEffect("hit", 1.2f);
						// Monsters and AI units drop an elemental item on about 10% of surviving
						// hits.
						if(typeNameStr == "monster" || isAI) {
							rand = UnityEngine.Random.Range(0, 100);
							if(rand < 10) {
								ItemDrop("elemental");
							}
						}
					}
				}else if(hp <= 0) {
					hp = 0;
					// NowDeathSet runs before attacker.DeadAttack, and the HitAnimation started
					// below then plays the dead effect and removes non-boss units.
					if(isHitDead) {
						NowDeathSet(_who, _attackLength);					
						if(attacker != null) {
							attacker.DeadAttack();
						}
					}
				}
			}
			rect.width = hp/maxhp;
			hpguage.ClipRect = rect;
			if(gameObject.activeSelf && _who != "no") {
				StartCoroutine("HitAnimation");
			}
		}
		// When the hit caused no flinch, a unit still in CHAOS asks to go to knockNextState at
		// once, subject to ChangeState's guards.
		if(!isHitChange) {
			if(state == MonState.CHAOS) {
				ChangeState(knockNextState);
			}
		}
	}

	/// <summary>
	/// Called on the attacker when its hit kills a unit that has isHitDead set.
	/// </summary>
	public virtual void DeadAttack() {

	}

	/// <summary>
	/// States that block the skill-hit flinch in Hit.
	/// </summary>
	public bool isBadState() {
		if(state == MonState.KNOCKBACK || 
		   state == MonState.AIRBORNE || 
		   state == MonState.CHAOS || 
		   state == MonState.STUN ||
		   state == MonState.ICICLE ||
		   state == MonState.WATERBALL ||
		   state == MonState.WAKE ||
		   state == MonState.HOLD ||
		   state == MonState.DEAD) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Re-entry is ignored once dead unless _who is "bossdeath". Bosses set bossDead and hand off
	/// to lastMonster at deadHeight/2 without the death effect; other units play it at scale 0.5
	/// and snap their rotation tween to zero. "no" removes a non-boss at once with no DEAD state or
	/// drops; otherwise the unit enters DEAD, "nowdeath" restarts HitAnimation, and "bossdeath"
	/// notifies MonsterManager while active.
	/// </summary>
	public void NowDeathSet(string _who, string _attackLength = "") {
		if(state == MonState.DEAD && _who != "bossdeath") {
			return;
		}
		if(_attackLength == "no") {
			isNoDeadCount = true;
		}
		if(nalast) {
			GameManager.Instance.StartCoroutine(GameManager.Instance.lastMonster(gameObject, spriteHeight/2));
		}
		int deadwho = 0;
		if(IamBoss) {
			bossDead = true;
			deadwho = 1;
			GameManager.Instance.StartCoroutine(GameManager.Instance.lastMonster(gameObject, deadHeight/2));
		}else {
			SetEffect("dead", deadwho);
			moveRot.ResetToBeginning();		
			moveRot.from = new Vector3(0f, 0f, 0f);
			moveRot.to = new Vector3(0f, 0f, 0f);
			moveRot.duration = 0f;
			moveRot.PlayForward();
		}
		if(_who == "no") {
			itemdrop = false;
			if(!IamBoss) {
				Destroy();
			}
			return;
		}
		ChangeState(MonState.DEAD);
		if(_who == "nowdeath") {
			StartCoroutine("HitAnimation");
		}
		if(_who == "bossdeath") {
			if(gameObject.activeSelf) {
				MonsterManager.Instance.BossDead();
			}
		}
	}

	/// <summary>
	/// One shield at a time. "attackshield" turns on the hammer collider and tag and absorbs damage
	/// only when _shieldhp is positive; "runeshield" just absorbs; any other name absorbs with the
	/// hammer off. The shield ends after _shieldtime seconds or when broken in Hit. The track
	/// parameter hides the field of the same name and is stored in shieldtrack.
	/// </summary>
	public void SetShield(int track, string shieldName, int _max, float _shieldtime, float _shieldhp, float _shieldpower, bool _invincible, int attackcount) {
		if(haveshield) {
			return;
		}
		haveshield = true;
		if(shieldName == "attackshield") {
			hamDmg.enabled = true;
			hamDmg.GetComponent<BoxCollider>().enabled = true;
			hamDmg.SetHammer(_shieldpower, isAI, attackcount);
			shieldObj.gameObject.tag = "HammerDamage";
			
			if(_shieldhp > 0) {
				shieldlife = true;
			}else {
				shieldlife = false;
			}
		}else if(shieldName == "runeshield") {
			shieldlife = true;
		}else {
			shieldlife = true;
			hamDmg.enabled = false;
			hamDmg.GetComponent<BoxCollider>().enabled = false;
			shieldObj.gameObject.tag = "Untagged";
		}

		shieldtrack = track;
		maxshieldnum = _max;
		shieldname = shieldName;
		shieldhp = _shieldhp;
		shieldinvincible = _invincible;
		
		shieldObj.gameObject.SetActive(true);
		
		CancelInvoke("FinishShield");
		Invoke("FinishShield", _shieldtime);
		StartCoroutine("ShieldAnimation");
	}

	/// <summary>
	/// Reached from the Invoke timer or from Hit when the shield breaks; it also clears the hammer
	/// and allows the next SetShield.
	/// </summary>
	public void FinishShield() {
		shieldlife = false;
		haveshield = false;
		hamDmg.ClearHammer();
		shieldObj.gameObject.SetActive(false);
		StopCoroutine("ShieldAnimation");
	}

	/// <summary>
	/// Loops frames 0 to maxshieldnum of shieldname every 0.1 s, restoring the transform scale read
	/// before the first SetSprite.
	/// </summary>
	private IEnumerator ShieldAnimation() {
		int _num = 0;
		Vector3 _scale = shieldObj.transform.localScale;
		shieldObj.SetSprite(shieldname + "_0");
		shieldObj.transform.localScale = _scale;
		while(true) {
			yield return new WaitForSeconds(0.1f);
			_num++;
			if(_num > maxshieldnum) {
				_num = 0;
			}
			shieldObj.SetSprite(shieldname + "_" + _num);
		}
	}

	/// <summary>
	/// NONE is the state between Init and the end of the spawn effect, during which OutChangeState
	/// ignores requests; DEAD stays until Init, since ChangeState refuses to leave it.
	/// </summary>
	public enum MonState {
		IDLE0,
		IDLE1,
		IDLE2,
		SHOW,
		HIDE,
		WALK,
		RUN,
		JUMP,
		KNOCKBACK,
		WATERBALL,
		HIT,
		AIRBORNE,
		DEAD,
		CHAOS,
		STUN,
		HOLD,
		ICICLE,
		ATTACK,
		BREATH,
		WAKE,
		SKILL0,
		SKILL1,
		SKILL2,
		SKILL3,
		NONE
	};
}
