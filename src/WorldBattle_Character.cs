/*
 * Holds the state of a Unity MonoBehaviour: public fields for stats, sprites, tweens and grid
 * points, which Unity serializes and can fill from the Inspector, and private fields, which start
 * at their initializers or at the C# defaults. The only behaviour here is in three small methods:
 * SetDoubleCreate and GetDoubleCreate write and read one flag, and SetPostBuild stores a building
 * reference. None of them checks its argument.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class WorldBattle_Character : MonoBehaviour {

	private WorldBattle_Manager menuMng;
	/// <summary>
	/// Unity serializes public fields such as these strings, so any value set on a prefab or scene
	/// object is loaded when the component is created and replaces the declared default.
	/// </summary>
	public string state;
	public string attackType;
	public string attackIndex;
	private UnitTribe tribeType;
	private string type;
	private string aniname;
	private string myname;

	//상시 변경용
	private int aninum;
	private int idlenum;
	private int walknum;
	private int attacknum;
	private int shownum;
	private int maxnum;
	private int angle;


	/// <summary>
	/// These flags are set to false explicitly, which is also the C# default. egnore_statebad has
	/// no initializer, so it stays false unless the Inspector sets it.
	/// </summary>
	private bool buff_egnore_statebad = false;
	public bool egnore_statebad;
	private bool egnore_knockback=false;
	private bool egnore_airbone=false;
	private bool egnore_burn=false;
	private bool egnore_icicle=false;
	private bool egnore_stun=false;

	private bool isTemper;
	private bool isByeSprite=false;
	private bool isHide=false;
	private bool egnoreEnemy;

	private string wbtype;
	public string finishstate;
	public string dirstate;
	public string realstate;

	public typeElemental elemental;

	private bool isExit=false;

	/// <summary>
	/// A three-element array is allocated as the field is initialized, so the valid indexes are 0
	/// to 2 and every element is null until assigned. Because the field is public and serialized,
	/// an array saved with the object replaces this one, and its length can differ.
	/// </summary>
	public tk2dSprite[] symbolObj = new tk2dSprite[3];
	public TweenScale bashScale;
	public tk2dSprite sprite;
	public tk2dSprite bashsprite;
	public tk2dSprite destroyimg;
	public tk2dSprite guage_back;
	public tk2dSprite bashimg;
	public tk2dSprite shadowSprite;
	public tk2dSprite effect_head;
	public tk2dSprite effect_hit;
	public tk2dSprite effect_heal;
	public tk2dSprite effect_icicle;
	public tk2dSprite effect_burn;
	public tk2dSprite effect_stun;
	public tk2dSprite effect_shield;
	public tk2dClippedSprite guage_in;
	public Transform trans;
	public TweenPosition tweenPos;
	public tk2dSprite symbolLine;
	public string enemyType;
	public int spriteheight = 0;
	private int myRow;
	private int myCol;
	private int attackCheckNum = 0;

	private int rand;
	private int MAPTILE_ROW;
	private int MAPTILE_COL;

	/// <summary>
	/// Starts at -1 rather than the default 0, so a value of 0 here cannot come from the
	/// initializer.
	/// </summary>
	private int mySolNum = -1;

	private WorldBattle_Building enemyPostBuild;

	public bool finishGround=false;
	private bool attackPossible = false;
	private bool callAtkPossible = false;
	private bool otherTarget = false;

	public string attackPMType;
	public float power;
	public float beforepower;
	public float movespeed;
	public float beforemovespeed;
	public float range;
	public float beforerange;
	public float hp;
	public float maxhp;
	public float attackspeed;
	public float beforeattackspeed;
	public float findrange;
	public float def;
	public float mdef;
	public float initpower;
	public float initmovespeed;
	public float initrange;
	public float inithp;
	public float initattackspeed;
	public float initdef;
	public float initmdef;
	public float passdef;
	public float passmdef;
	//룬
	public float rune_attackrange_per;
	public float runepower_add;
	public float runepower_per;
	public float guildpower;
	public float potionpower;
	public float rune_mdef_per;
	public float rune_def_per;
	public float rune_ppass_per;
	public float rune_mpass_per;
	public float rune_hp_per;
	public float rune_hp_ab;
	public bool isLongAttack;
	private int createRow;
	private int createCol;
	private float rune_blood_per;
	/// <summary>
	/// HideInInspector keeps this field out of the Inspector, but it stays public and other scripts
	/// can still read and write it. rune_blood_per just above is private instead.
	/// </summary>
	[HideInInspector]public float rune_doublecall_per;
	public float rune_bansa_per;
	public float rune_elemental_attack_per;
	public float rune_elemental_defence_per;
	public float rune_doubleattack_per;
	public float rune_hpheal_per;
	public float rune_attackterm_ab;
	public float rune_attackterm_per;
	public float rune_movespeed_ab;
	public float rune_movespeed_per;

	/// <summary>
	/// These two counts are ints, while the rune values around them are floats.
	/// </summary>
	public int count_attack_egnoredef;
	public int count_attack_egnoremdef;

	private int nowottugi;
	private int maxottugi;

	private float guild_def_per;
	private float guild_mdef_per;

	private float beforeSpriteY;
	private Vector3 beforeSpritePos;
	private Vector3 beforePingPos;
	private Vector3 beforePingScale;

	private bool isHeadBomb;
	private bool isDoubleCreate=false;

	public WorldBattle_Building hereBuilding;
	public string hereClickTower;
	public bool isHereing = false;
	private bool callFindHere = false;
	private bool isCounting = false;
	private bool isDead = false;

	private Rect r;
	private float _elementalReduce;

	public WorldBattle_Character enemyChar;
	public bool destroyEffect = false;

	public Transform searchTrans;
	public WorldBattle_Character tempsearchSolScript;
	public WorldBattle_Character searchSolScript;

	private  Vector3 tempSearchPos;
	private Transform tempSearchTrans;

	private Vector2 startDir;
	private Vector2 endDir;
	private int dirValueX=0;
	private int dirValueY=0;

	/// <summary>
	/// Starts at 0.05f. dirSpeedX and dirSpeedY below have no initializer and start at 0.
	/// </summary>
	private float dirTime = 0.05f;

	private float dirSpeedX;
	private float dirSpeedY;
	private int tempStartX;
	private int tempStartY;


	//빌딩 찾기 char
	private float buildangle;
	private float allload;
	private float loadper;
	private int startval;
	/// <summary>
	/// Created empty as the field is initialized, so it is not null before first use unless
	/// something reassigns it.
	/// </summary>
	private List<Vector2> dirLoadList = new List<Vector2>();
	private Vector3 solidier_pos;
	private Vector3 build_pos;
	private Vector3 selectbuild_pos;

	/// <summary>
	/// A Dictionary enumerator is a struct, so until it is assigned from a dictionary's
	/// GetEnumerator it holds a default value. Adding to or removing from the dictionary it came
	/// from makes its next MoveNext throw InvalidOperationException.
	/// </summary>
	private Dictionary<string,WorldBattle_Building>.Enumerator enu;
	private string temp_buildname;
	private string temp_buildindex;
	private string select_buildindex;
	private GameObject enemyBuild;
	private GameObject enemyUnit;
	private int sizerow;
	private int sizecol;
	private int buildrow;
	private int buildcol;
	private int selectsizerow;
	private int selectsizecol;
	private int randcol;
	private int randrow;
	private float tempdis;

	private float startx;
	private float starty;
	private float endx;
	private float endy;

	private float buildDis;
	private float solDis;

	private bool isGoAttack = false;
	private bool findlife=false;
	private bool targetEnemy=false;
	private string temp_buildtarget;


	//가장가까운건물 char
	private string firstselect_buildindex;
	private Vector3 firstselectbuild_pos;
	private float tempFirstdis;
	private int firstselectsizerow;
	private int firstselectsizecol;
	private int checkrow;
	private int checkcol;
	private int size_row;
	private int size_col;
	private int findbuildrow;
	private int findbuildcol;
	private int tiletype;

	private WorldBattle_Building selectBuildScript;

	private int checksel_row;
	private int checksel_col;

	private float checkdir;
	private float tempcheckdir;
	private Vector2 check_dirEnd;
	private float check_minDis;
	private float check_temp;


	//char 이동
	private Vector3 newpos;
	private Vector3 mypos;
	private int knockAngle;
	private int randRow;
	private int randCol;
	private string spritename;
	private string beforestr;
	private int targetEnemyRow;
	private int targetEnemyCol;
	private float tempmvspeed;
	protected int airboneState;
	private Vector3 thisLocalPos;
	private Vector3 knockAirPos;
	private Vector3 knockPos;
	private Vector3 moveRotBefore;
	private float knockbackSpeed;
	private bool isknockAir=false;
	private float knockLoopTime;

	//빌딩 멀리서도 찾기
	private Vector3 posTo;
	private Vector3 posFrom;
	private string tempAttackIndex;
	private Transform moveSearchSolTrans;

	private bool check_life = false;
	public bool hereMoveStart=false;

	//공격 variable
	private bool startbash=false;
	private Color bashColor;
	private bool bashSpriteLife;

	private float tempAngle;


	private WorldBattle_Bullet_Straight bulletStraight;
	private int bulletNum;
	private Vector3 searchAttackPos;
	private string randStr;
	private bool attackAniLife;
	private float aniLoopTime;
	public int nextAttack;
	private int tempmaxnum;

	//스킬 cooltime
	protected Dictionary<string,bool> skillCoolList = new Dictionary<string, bool>();
	protected List<Coroutine> skillCoroutine = new List<Coroutine>();

	/// <summary>
	/// Each of these four public arrays is allocated with two zeros. Valid indexes are 0 and 1, and
	/// a serialized value on the object can replace them.
	/// </summary>
	public int[] startPoint = new int[2];
	public int[] endPoint = new int[2];
	public int[] HerePoint = new int[2];
	public int[] realEndPoint = new int[2];

	protected float normalAtkAddSkill_value;
	protected float normalAtkAddSkill_time;
	protected string normalAtkAddSkill_name;

	private Vector3 bulletPos;

	//버프 덱 추가
	private string buffName;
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

	private _tagBuffState tempBuff;
	/// <summary>
	/// Protected and created empty, like the skill collections above.
	/// </summary>
	protected List<_tagBuffState> buffList = new List<_tagBuffState>();
	private bool isBuffDelete;
	private int deleteBuffIndex;
	/// <summary>
	/// Private and not serialized, so it always starts as three zeros.
	/// </summary>
	private int[] buffnum = new int[3];
	public bool noAttack;
	public bool isInvincible;
	public bool noMove;
	private bool isBuffEffecting;
	private int tempBuffNum;
	private Vector3 linePos;
	private int buffindex;

	//gaia
	private int healnum;

	//에이릴
	private float icicleTime=0.8f;
	private int icicleNum;

	//지니
	private int hitnum;

	//plasma
	private bool isBurn;
	private float burnDamage;
	private int burnnum;

	//jumoon
	private float stunTime;

	//feine
	private int stunNum;

	//이모탈
	private string shieldname;
	private int maxshieldnum;
	private float shieldhp;
	private bool shieldlife;

	//callaydi
	private float cooldown;

	//signi
	private int goblincount;

	//gabby
	private int gabbycount;

	//드워프
	private string tempdefname;
	private float tempdefreduce;

	//닼난
	private float randf;

	//에이릴
	public bool fastattack;
	public int fastcount;

	//원숭이
	private string tempstr;

	private bool isFlag;
	private Vector3 flagPos;

	/// <summary>
	/// accel starts equal to maxaccel (2.3f), and accelSpeed starts at 0.25f.
	/// </summary>
	private float airboneSpeed = 1.3f;
	private float accel = 2.3f;
	private float maxaccel = 2.3f;
	private float accelSpeed = 0.25f;

	/// <summary>
	/// In the same way, knockaccel starts equal to knockmaxaccel (2.0f), and knockaccelSpeed starts
	/// at 0.2f.
	/// </summary>
	private float knockaccel = 2.0f;
	private float knockmaxaccel = 2.0f;
	private float knockaccelSpeed = 0.2f;

	/// <summary>
	/// Overwrites isDoubleCreate with no check. The flag starts false, so it reads false until this
	/// is called with true.
	/// </summary>
	public void SetDoubleCreate(bool l){
		isDoubleCreate =l;
	}

	/// <summary>
	/// Returns whatever SetDoubleCreate last stored, or false if it was never called.
	/// </summary>
	public bool GetDoubleCreate(){
		return isDoubleCreate;
	}

	/// <summary>
	/// Stores the reference as given. Passing null leaves enemyPostBuild null, and a later call
	/// replaces any earlier building.
	/// </summary>
	public void SetPostBuild( WorldBattle_Building b ){
		enemyPostBuild = b;
	}

}
