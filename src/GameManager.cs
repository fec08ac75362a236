/*
 * Sets up and holds the shared state of one battle scene, covering lanes, gates, unit counters,
 * rewards and UI references that other components read through the static Instance. Awake first
 * reads the current tema and stage from SaveLoadManager and clears per-battle counters. It then
 * branches on DataBase.Instance.selectstage: "stage" and "daily" build four lane gates, while
 * "infinity" and "aibattle" hide those and use the three aigateObj gates instead. After the
 * branch, every mode fills the same lane Y table, track and row rectangles, and option toggles,
 * then calls SetCharInfo(0, ...).
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class GameManager : MonoBehaviour {
    /// <summary>
    /// Three gates used by the infinity and aibattle modes; in aibattle their scene x positions
    /// become gateXpos and the ±60 bounds, in infinity only index 0 stays active.
    /// </summary>
    public GameObject[] aigateObj = new GameObject[3];

    public tk2dSprite[] aigateChildObj = new tk2dSprite[3];

    public UISprite[] ai_git = new UISprite[3];

    public tk2dClippedSprite[] ai_guage_me = new tk2dClippedSprite[3];

    public tk2dClippedSprite[] ai_guage_enemy = new tk2dClippedSprite[3];

    [HideInInspector]
    public List<Vector3> skillRoundPoints = new List<Vector3>();

    public GameObject GameUIRoot;

    public DragManager dragMng;

    public GameObject bossTalk;
    public GameObject fra_guage_time;
    public PetManager petMng;
    public tk2dSprite dragEffectBody;
    public tk2dSprite dragEffectHead;
    public Transform dragEffectTrans, dragHeadTrans;

    public GameObject uiCharSkill, uiPetSkill1, uiPetSkill2;
    public LoopAnimation charSkillLoop;
    public UISprite scrollChar;

    [HideInInspector]
    public SolidierManager solidierMng;

    public UISlider hpGuage;
    public EnemyHPBar enemyhpGuage, aihpGuage;

    public Transform mousePosition;

    public UILabel startLabel, label_continuebattle;

    public GameObject optionObj, resultObj;
    public ThrowEffectManager throwMng;
    public GhostEffectManager ghostMng;
    public DamageLabelManager dmgMng;

    public UILabel label_aibattle_time;

    public GameObject[] gatecard;

    public GameObject root_aichar, root_aipet, root_aisolidier, root_back, root_aiui, root_aigate, root_infinityui;
    public GameObject btn_heroleft, btn_heroright;

    public UISprite ai_git_mechar, ai_git_enemychar;

    public GameObject sell_elemental, ai_alert;
    public UILabel ai_alert_label, ai_buff_label;
    public UISprite img_chardmg;

    public BulletManager bulletMng;
    public SoulStoneManager StoneRoot;

    public UISprite mask;
    public UISprite alert;

    AlertAnimation alertAni;
    public GameObject skillRoundObj;
    [HideInInspector]
    public int skillRoundCount = 0;

    public GameObject btn_pause, btn_continuepause;

    public BoxCollider charCol;

    public GameObject btn_fast;
    public GameObject[] icon_fast;

    [HideInInspector]
    public int infinity_finishgate;

    public ShakeCamera Shake_Game;

    public UILabel optionSmall;
    public GameObject option_bgm, option_effect;

    [HideInInspector]
    public bool isGoldCart;

    /// <summary>
    /// Y of each of the 12 monster rows, filled top to bottom in Awake from 118 down to -243; every
    /// three consecutive rows form one of the four tracks.
    /// </summary>
    [HideInInspector]
    public int[] monTrackY = new int[12];
    /// <summary>
    /// Y of the middle row of each track, copied from rows 1, 4, 7 and 10, giving 88, -12, -112 and
    /// -212.
    /// </summary>
    [HideInInspector]
    public int[] solidierTrackY = new int[4];
    /// <summary>
    /// Three AI soldier Y values set in Awake to -45, -75 and -105; the middle one equals
    /// aiTrackCenter.
    /// </summary>
    [HideInInspector]
    public int[] aisolidierTrack = new int[3];

    /// <summary>
    /// One Rect per track built as (0, top row Y, 0, bottom row Y), so the height slot carries the
    /// Y of the track's third row rather than a distance; for track 0 that is y 118, height 58.
    /// </summary>
    [HideInInspector]
    public Rect[] trackRect = new Rect[4];
    /// <summary>
    /// Pairs of adjacent rows, stored the same way as trackRect with row i Y in y and row i+1 Y in
    /// height; the Awake loop assigns indices 0 through 10 and leaves index 11 as a zero Rect.
    /// </summary>
    [HideInInspector]
    public Rect[] rowRect = new Rect[12];

    /// <summary>
    /// Eight-slot soldier counters; mySolidier, deadSolidier and aideadSolidier are zeroed in
    /// Awake, while amountSolidier is not touched there.
    /// </summary>
    [HideInInspector]
    public int[] mySolidier = new int[8];
    [HideInInspector]
    public int[] amountSolidier = new int[8];
    [HideInInspector]
    public int[] deadSolidier = new int[8];

    /// <summary>
    /// Visible in the Inspector, unlike its neighbours, but Awake zeroes all eight slots, so
    /// serialized values do not reach the battle.
    /// </summary>
    public int[] aideadSolidier = new int[8];

    private float[] solauto_sol = new float[4];
    private float[] solauto_mon = new float[4];

    private float[] aisol_maxcooltime = new float[8];
    private float[] aisol_cooltime = new float[8];
    private bool[] aisol_coollife = new bool[8];
    private int[] aisol_count = new int[8];

    [HideInInspector]
    public int[] aisol_usecount = new int[8];

    public tk2dSprite[] sprite_bg = new tk2dSprite[5];
    public tk2dSprite[] sprite_bgup = new tk2dSprite[5];
    public tk2dSprite[] sprite_bgdown = new tk2dSprite[5];

    /// <summary>
    /// Result codes 0, 1 and 2 for win, lose and draw.
    /// </summary>
    public const int RESULT_WIN = 0;
    public const int RESULT_LOSE = 1;
    public const int RESULT_DRAW = 2;
    private int isWin;
    private bool isEnd;

    private List<string> solKeyboard = new List<string>();

    public int realgold,
               realfood,
               realdarksoul;
	public UILabel info_chuu,
				   info_gold,
				   info_score,
				   info_cost;

    private string[] resultItem = new string[3];
    private int[] resultItemcount = new int[3];

    [HideInInspector]
    public string[] fixItem = new string[3];
    [HideInInspector]
    public int[] fixItemCount = new int[3];

    [HideInInspector]
    public int[] realfixItemCount = new int[3];

    [HideInInspector]
    public bool deathless;
    [HideInInspector]
    public bool aiCharDead;

    [HideInInspector]
    public List<string> dropItemList = new List<string>();

    public Dictionary<string, int> addBuyItemList = new Dictionary<string, int>();

    Vector3 pos;

    public BoxCollider hero_collider, hero_bulletcollider;

    public Vector3 heroAttackPos;

    private bool option;

    public GameObject t01;
    public GameObject t02;

    public UISprite redImg;
    public UILabel warningLebel;

    public GameObject cloudEffect;

    [HideInInspector]
    public int solidierSupply;

    [HideInInspector]
    public int tutoTime = 1;

    [HideInInspector]
    public int tutoMoveTime = 1;

    bool masklife;
    float maskcolor;

    int GAME;

	//ATLAS
	private tk2dSpriteCollectionData char_atlas;

	private UIAtlas bigicon_atlas;
	private UIAtlas main_atlas;
	private UIAtlas iller_atlas;
	private UIAtlas function2_atlas;
	private UIAtlas game_atlas;
	private UIAtlas popup_atlas;

    //SPRITECOLLECTION DATA
    private tk2dSpriteCollectionData[] monster_atlas = new tk2dSpriteCollectionData[2];

    /// <summary>
    /// Per-lane gate state for the four player tracks; in infinity and aibattle all four gatelife
    /// entries are set false and their objects hidden.
    /// </summary>
    public tk2dSprite[] gateSprite = new tk2dSprite[4];

    [HideInInspector]
    public bool[] gatelife = new bool[4];
    /// <summary>
    /// Current gate hp, initialised equal to gateMaxhp in stage and daily modes.
    /// </summary>
    [HideInInspector]
    public float[] gatehp = new float[4];
    [HideInInspector]
    private float[] gateMaxhp = new float[4];

    /// <summary>
    /// Hp tallies for each of the three AI gates, both started at 0 in infinity and aibattle;
    /// aigateMaxhp comes from the infinity stage entry for gate 0 only, or from gatehp_aibattle for
    /// all three.
    /// </summary>
    [HideInInspector]
    public float[] aigatehp_me = new float[3];
    [HideInInspector]
    public float[] aigatehp_enemy = new float[3];
    [HideInInspector]
    public float[] aigateMaxhp = new float[3];

    /// <summary>
    /// In infinity the hidden gates 1 and 2 get 2 and the active gate 0 gets 0; in aibattle all
    /// three start at 0.
    /// </summary>
    [HideInInspector]
    public int[] aigateLife = new int[3];

    [HideInInspector]
    public bool collectTouch = true;

    private bool deadstart;

    [HideInInspector]
    public bool tutoHeroAttack = true;
    [HideInInspector]
    public bool tutoMonsterAttack = true;

    [HideInInspector]
    public string stoneset = string.Empty;

    public UISprite charIcon;

    public bool readying = false;

    public bool clickStone;

    public bool tutoing = false;
    public bool autotutoing = false;
    public bool aitutoing = false;
    public bool monappear;
    int readynum;
    float readyTime;
    float readyTempTime;

    public GameObject heroObj;
    public Transform heroTrans;
    public GameObject aiheroObj;

    [HideInInspector]
    public BaseHero aiheroScript;
    [HideInInspector]
    public BaseHero heroScript;
    [HideInInspector]
    public BaseHero friendHeroScript;

    public GameObject[] gateObj;

    /// <summary>
    /// Gate x per lane; X_RIGHT is derived from it as 60 units to the left.
    /// </summary>
    [HideInInspector]
    public float[] gateXpos;
    [HideInInspector]
    public int[] gateCol;

    [HideInInspector]
    public bool dontTouch;

    [HideInInspector]
    public bool tutoFriendLong;
    [HideInInspector]
    public bool tutoMonsterBash;

    /// <summary>
    /// Right-hand x limit per lane, kept 60 left of the gate; a default gate at 640 gives 580.
    /// </summary>
    [HideInInspector]
    public int[] X_RIGHT;
    /// <summary>
    /// Reallocated with length 4 in Awake, replacing any Inspector array; only indices 0 to 2 are
    /// filled, in aibattle mode, as gate x plus and minus 60, so index 3 stays 0.
    /// </summary>
    public int[] GATE_AIRIGHT;
    public int[] GATE_AILEFT;

    /// <summary>
    /// Left x limit shared by all lanes, set to -350 in every mode.
    /// </summary>
    [HideInInspector]
    public int X_LEFT;

    [HideInInspector]
    public int stage;

    [HideInInspector]
    public Camera uiCamera, mainCamera;

    GameObject friend_hero;

    /// <summary>
    /// Set to -75 in Awake, the middle value of aisolidierTrack.
    /// </summary>
    [HideInInspector]
    public int aiTrackCenter;

    [HideInInspector]
    public bool realTimeUse;

    [HideInInspector]
    public int gamegold;
    [HideInInspector]
    public int gamechuu;
    [HideInInspector]
    public int gameredsocks;
    [HideInInspector]
    public int gamecost;
    [HideInInspector]
    public int gamedarksoul;
    [HideInInspector]
    public int gameinfinitycoin;
    [HideInInspector]
    public int gamefood;

    [HideInInspector]
    public Vector3 charPoint, aicharPoint;

    [HideInInspector]
    public bool pause;
    [HideInInspector]
    public bool isScroll;

    [HideInInspector]
    public typeElemental char_elemental, aichar_elemental;

    //Friend Char Status
    [HideInInspector]
    public float friendchar_hp, friendchar_maxhp;

    //My Char Status
    [HideInInspector]
    public float char_def, char_mdef, char_hp, char_maxhp, char_range, char_power, char_attackani;
    //AI Char Status
    [HideInInspector]
    public float aichar_hp, aichar_maxhp, aichar_range, aichar_power, aichar_attackani, aichar_def, aichar_mdef;

    private bool isaibattle;

    private float aibattleTime;
    //Main
    public GameObject ItemSelect, lastMon, isboss;
    [HideInInspector]
    public float aiMaxX, stageMaxX;
    public GameObject btn_speed;

    /// <summary>
    /// Stage index across all temas, computed as (tema - 1) * 60 + stage; tema 2, stage 5 gives 65,
    /// which prefixes the gate keys "65_0" to "65_3".
    /// </summary>
    int allstage;
    GameObject charPrefab;
    string selectChar;
    int selectCharLevel;

    bool game_auto_char;
    bool game_auto_solidier;

    public GameObject panel_tuto;

    [HideInInspector]
    public int tuto_monCount;

    string[] tempstr;
    string[] arr;

    [HideInInspector]
    public string[] oneResultItem;
    [HideInInspector]
    public string realResultItem;
    [HideInInspector]
    public int[] oneResultItemCount;
    [HideInInspector]
    public int realResultItemCount;

    [HideInInspector]
    public int playstage;
    [HideInInspector]
    public int playtema;

    int selectItemNum;

    [HideInInspector]
    public int bunning_gold;
    [HideInInspector]
    public int bunning_food;
    [HideInInspector]
    public int bunning_darksoul;
    [HideInInspector]
    public int bunning_exp;
    [HideInInspector]
    public int afterPlayerLevel;
    [HideInInspector]
    public int afterMaxExp;

    [HideInInspector]
    public int ai_nowwin, ai_beforescore, ai_score, ai_beforerank, ai_rank;

    public int resultExp;

    [HideInInspector]
    public bool event_bunning;
    [HideInInspector]
    public float event_bunning_per;

    bool tempcol_reaperdeathside;

    public GameObject tempSkillPos;
    public GameObject tempGameCol0,
                      tempGameCol1,
                      tempGameCol2,
                      tempGameCol3;

    float tempf;
    float battleAlpha;


	public int solidierPoint;
    private int aisolcheck;

    public tk2dCamera gameCamera;
    public Transform gameCameraTrans;

    [HideInInspector]
    public int myGateCount;

    [HideInInspector]
    public int enemyGateCount;

    int mysolcheck;

    int maxDownY;

    bool isGameResult;

    bool islastMonster;

    Vector3 lastCamMovePos;
    float zoomspeed;
    bool zoom;

    public UISprite auto_solidier_col,
                    auto_solidier,
                    auto_solidier_img,
                    auto_solidier_auto1,
                    auto_solidier_auto2;

    public UISprite auto_char_col,
                    auto_char,
                    auto_char_img,
                    auto_char_auto1,
                    auto_char_auto2;

    [HideInInspector]
    public bool solAuto;
    [HideInInspector]
    public bool charAuto;
    [HideInInspector]
    public bool aiauto;
    float solauto_min;
    int solauto_track;
    int autoAIsolnum;
    int autoSolidierNum;

    int shieldtrack;

    float tempcooltime;

    //Temp Variable
    bool sollife;
    Transform ttrans1, ttrans2;
    Vector3 tpos;
    UISprite temp_auto1, temp_auto2;
    Bullet_Bomb bulletBomb;

    int brokenGate;

    public BaseMonster bossMonster;
    float _tempReduce;
    int damColorType;
    DamageEffect damageObj;

    float _aitempReduce;

    public GameObject infinity_disaster_electric;
    /// <summary>
    /// Delay, in seconds, passed to Invoke for the first infinity disaster; derived and clamped in
    /// Awake.
    /// </summary>
    float infinity_disaster_cooltime;

    string scrollstr;

    int bulletNum;
    Bullet_Meteo bulletMeteo;
    Bullet_Straight bulletStraight;
    int randX;
    int randY;

    bool isHealiing,
         isMeteoing,
         isElectring,
         isiceing;
    float scrollPower,
          scrollStunTime,
          scrollDamageTime;

    int healcount,
        rand,
        meteocount,
        electringcount,
        icecount;

    string scrollAttackType;

    public UISprite[] scroll_back = new UISprite[4];
    public UISprite[] scroll_img = new UISprite[4];
    public UISprite[] scroll_not = new UISprite[4];

    public string[] scrollList = new string[4];
    string scrollName = string.Empty;

    public string useScrollStr = string.Empty;

    public tk2dSprite[] solidierArrow = new tk2dSprite[4];
    public GameObject[] solidierArrowCol = new GameObject[4];

	//Skill
	public GameObject cardObj_Guild;
	public UISprite cardImg_Guild;

    bool isSolidier, isGuild;

	public tk2dSprite crow;
	Transform crowTrans;

	tk2dSpriteCollectionData temabg, temainner;

	int solidierNum;

    [HideInInspector]
    public float gamefast = 1;

    int beforeSolidierNum = -1;

	bool guildcardup, guildcardmove;
	Vector3 guildcardPos;
	bool useGuild;

	public GameObject popup_window;
	public UILabel label_window;

	bool isFinish;

	int conTime;

	float temp_time,
          temp_gameTime;

	public UISprite[] optionMenu = new UISprite[2];
	public GameObject[] optionIn = new GameObject[2];
	[HideInInspector]
    public float gameTimeScale = 1;

	int EFFECT_COMMON = 1;

    int beforeOptionState;
    int optionState;
    int bgm;
    int effect;

    public Dictionary<string, int> supportmissionIngame = new Dictionary<string, int>();
    public Dictionary<string, int> mainmissionIngame = new Dictionary<string, int>();

    public GameObject[] cardObj = new GameObject[8];

    UISprite[] cardImgObj = new UISprite[8];

    UISprite[] cardCoolImgObj = new UISprite[8];

    UISprite[] cardslot1 = new UISprite[8];
    UISprite[] cardslot2 = new UISprite[8];

    UILabel[] cardcooltext = new UILabel[8];
    UILabel[] cardCounttext = new UILabel[8];

    CoolTime[] cardCoolScript = new CoolTime[8];

    bool[] cardlife = new bool[8];

    Vector3[] cardPos = new Vector3[8];

    bool[] cardup = new bool[8];

    bool[] cardmove = new bool[8];



    private bool[] ChangeAIGate = new bool[3];

    int[] gatenum = new int[4];
    string[] gatestate = new string[4];
    int[] gatehpstate = new int[4];

    int[] aigatenum = new int[3];
    string[] aigatestate = new string[3];
    int[] aigatehpstate = new int[3];

    /// <summary>
    /// Looks the manager up with FindObjectOfType on first access and caches it; if none exists the
    /// getter returns null and searches again on the next call.
    /// </summary>
    public static GameManager Instance {
        get {
            if (null == instance) {
                instance = FindObjectOfType(typeof(GameManager)) as GameManager;
            }
            return instance;
        }
    }
    private static GameManager instance = null;

    /// <summary>
    /// Runs per-battle setup that later code reads, such as X_RIGHT, gatehp and the track tables;
    /// it also calls MonsterManager.Instance in the infinity and aibattle branches.
    /// </summary>
    void Awake() {
        SaveLoadManager.Instance.client.DepthInit("Game");

        // Supply is read once here and is not refreshed by Awake afterwards.
        solidierSupply = SaveLoadManager.Instance.GetSupply();

        CommonValue.Instance.mainstory_nextplay = false;
        CommonValue.Instance.mainstory_replay = false;



        // Clears the eight-slot counters so each battle starts from zero regardless of serialized
        // values.
        for (int i = 0; i < 8; i++) {
            deadSolidier[i] = 0;
            aideadSolidier[i] = 0;
            mySolidier[i] = 0;
        }

        // AI battle timer starts at 180 in every mode.
        aibattleTime = 180;

        // These arrays are created here with length 4, so every branch below writes into fresh,
        // zero-filled arrays.
        X_RIGHT = new int[4];
        GATE_AILEFT = new int[4];
        GATE_AIRIGHT = new int[4];
        gateXpos = new float[4];
        gateCol = new int[4];

        aiTrackCenter = -75;

        stage = SaveLoadManager.Instance.GetNowStage();

        // Example: tema 3, stage 12 gives 132.
        allstage = (SaveLoadManager.Instance.GetNowTema() - 1) * 60 + stage;

        // GameObject.Find returns null when no object is named "UICamera", in which case
        // GetComponent throws.
        uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
        mainCamera = Camera.main;

        CommonValue.Instance.selectTema = SaveLoadManager.Instance.GetNowTema();

        isScroll = false;

        realTimeUse = false;

        // Resets the in-battle reward tallies; gameredsocks is not reset here.
        gamefood = 0;
        gamecost = 0;

        gamegold = 0;
        gamechuu = 0;
        gamedarksoul = 0;

        gameinfinitycoin = 0;

        pause = false;

        // Any selectstage value other than the four handled leaves gatelife false and gateXpos and
        // X_RIGHT at 0.
        if (DataBase.Instance.selectstage == "stage") {
            root_aiui.SetActive(false);
            root_infinityui.SetActive(false);
            root_aigate.SetActive(false);

            for (int i = 0; i < 4; i++) {
                gatelife[i] = true;

                // Per-stage gate data keyed as allstage + "_" + lane; the gate x is 640 - xPos *
                // 55, so xPos 2 gives 530 and X_RIGHT 470.
                if (DataBase.Instance.ingameGatePosList.ContainsKey(allstage + "_" + i)) {
                    gateXpos[i] = 640f - (DataBase.Instance.ingameGatePosList[allstage + "_" + i].xPos * 55);

                    // Lane y steps down by 100 per lane: 129, 29, -71 and -171.
                    gateObj[i].transform.localPosition = new Vector3(gateXpos[i], 129f - (i * 100f), 0f);

                    gatehp[i] = DataBase.Instance.ingameGatePosList[allstage + "_" + i].hp;
                    gateMaxhp[i] = gatehp[i];

                    gateCol[i] = DataBase.Instance.ingameGatePosList[allstage + "_" + i].xPos;

                    X_RIGHT[i] = (int)gateXpos[i] - 60;
                }
                else {
                    // Without per-stage data the gate keeps its scene position; only gateXpos is
                    // set to 640 and gateCol to 0.
                    gateXpos[i] = 640f;
                    gateCol[i] = 0;

                    // Int32.Parse throws if the entry is not an integer, and the dictionary lookup
                    // throws if "gatehp_ingame" is missing.
                    gatehp[i] = Int32.Parse(DataBase.Instance.gamedataList["gatehp_ingame"]);
                    gateMaxhp[i] = Int32.Parse(DataBase.Instance.gamedataList["gatehp_ingame"]);


                    X_RIGHT[i] = (int)gateXpos[i] - 60;
                }
            }
        }
        else if (DataBase.Instance.selectstage == "daily") {

            root_aiui.SetActive(false);
            root_infinityui.SetActive(false);
            root_aigate.SetActive(false);

            // Daily mode always uses the default layout: x 640, column 0 and hp from
            // "gatehp_daily"; gate objects are not moved.
            for (int i = 0; i < 4; i++) {
                gatelife[i] = true;

                gateXpos[i] = 640f;
                gateCol[i] = 0;

                gatehp[i] = Int32.Parse(DataBase.Instance.gamedataList["gatehp_daily"]);
                gateMaxhp[i] = Int32.Parse(DataBase.Instance.gamedataList["gatehp_daily"]);

                X_RIGHT[i] = (int)gateXpos[i] - 60;

            }
        }
        else if (DataBase.Instance.selectstage == "infinity") {

            root_infinityui.SetActive(true);
            // Keeps the collider's x size but sets its height to 300 and z to 1, the same resize
            // the aibattle branch does.
            charCol.size = new Vector3(charCol.size.x, 300f, 1f);

            MonsterManager.Instance.obj_moncount.SetActive(false);

            sell_elemental.SetActive(false);

            root_aiui.SetActive(false);
            root_aigate.SetActive(true);

            // The saved "infinitytype" value combined with the infinity stage forms the key into
            // infinity_stagelist used throughout this branch.
            int _t = Int32.Parse(SaveLoadManager.Instance.GetSaveData("infinitytype"));

            int maplength = DataBase.Instance.infinity_stagelist[SaveLoadManager.Instance.GetInfinityStage() + "_" + _t].maplength;

            // Lane gates are disabled and parked at 1520; the loop further down replaces these x
            // values.
            for (int i = 0; i < 4; i++) {
                gatelife[i] = false;

                X_RIGHT[i] = 1520;

                gateXpos[i] = X_RIGHT[i];

                gateObj[i].SetActive(false);
            }

            // Only gate 0 becomes the finish gate; gates 1 and 2 are hidden and marked with life
            // 2.
            for (int i = 0; i < 3; i++) {
                if (i != 0) {
                    aigateObj[i].SetActive(false);
                    aigateLife[i] = 2;
                }
                else {
                    aigateLife[i] = 0;

                    infinity_finishgate = i;

                    // maplength 1, 2 and 3 place the finish gate at x 1220, 2175 and 3610; any
                    // other value leaves its scene position.
                    switch (maplength) {
                        case 1:
                            aigateObj[i].transform.localPosition = new Vector3(1220f, 0f, 0f);
                            break;

                        case 2:
                            aigateObj[i].transform.localPosition = new Vector3(2175f, 0f, 0f);
                            break;

                        case 3:
                            aigateObj[i].transform.localPosition = new Vector3(3610f, 0f, 0f);
                            break;
                    }

                    // Overwritten by the following loop, which sets X_RIGHT[0] to the gate x minus
                    // 60.
                    X_RIGHT[i] = (int)aigateObj[i].transform.localPosition.x;

                    aigateMaxhp[i] = DataBase.Instance.infinity_stagelist[SaveLoadManager.Instance.GetInfinityStage() + "_" + _t].gatehp;

                    aigatehp_me[i] = 0;
                    aigatehp_enemy[i] = 0;
                }
            }

            // Every lane shares the finish gate's x; with maplength 2 each gateXpos is 2175 and
            // each X_RIGHT is 2115.
            for (int i = 0; i < X_RIGHT.Length; i++) {
                gateXpos[i] = (int)aigateObj[infinity_finishgate].transform.localPosition.x;
                X_RIGHT[i] = (int)gateXpos[i] - 60;
            }


            // Base cooldown comes from the gamedata entry named after the stage's disaster;
            // float.Parse throws on a non-numeric value.
            infinity_disaster_cooltime = float.Parse(DataBase.Instance.gamedataList["infinity_disaster_cooltime_" + DataBase.Instance.infinity_stagelist[SaveLoadManager.Instance.GetInfinityStage() + "_" + _t].disaster]);

            // Integer division makes the reduction step every ten stages: stage 25 gives (2 + 1) *
            // 10 = 30, so a base of 120 becomes 90; results under 30 are raised to 30.
            infinity_disaster_cooltime = infinity_disaster_cooltime - ((SaveLoadManager.Instance.GetInfinityStage() / 10 + 1) * 10);



            if (infinity_disaster_cooltime < 30)
                infinity_disaster_cooltime = 30;

            // Schedules the matching start method by name after the cooldown; "airbone" and
            // "knockback" both start the tornado, and an unlisted disaster name schedules nothing.
            switch (DataBase.Instance.infinity_stagelist[SaveLoadManager.Instance.GetInfinityStage() + "_" + _t].disaster) {
                case "electric":
                    Invoke("InfinityDisaster_Electric_Start", infinity_disaster_cooltime);
                    break;

                case "shake":
                    Invoke("InfinityDisaster_Shake_Start", infinity_disaster_cooltime);
                    break;

                case "airbone":
                    Invoke("InfinityDisaster_Tornado_Start", infinity_disaster_cooltime);
                    break;

                case "knockback":
                    Invoke("InfinityDisaster_Tornado_Start", infinity_disaster_cooltime);
                    break;

                case "icicle":
                    Invoke("InfinityDisaster_Icicle_Start", infinity_disaster_cooltime);
                    break;
            }
        }
        else if (DataBase.Instance.selectstage == "aibattle") {

            // Disabling these colliders stops taps on the character and pet skill buttons in AI
            // battles.
            uiCharSkill.GetComponent<BoxCollider>().enabled = false;
            uiPetSkill1.GetComponent<BoxCollider>().enabled = false;
            uiPetSkill2.GetComponent<BoxCollider>().enabled = false;

            charCol.size = new Vector3(charCol.size.x, 300f, 1f);

            MonsterManager.Instance.obj_moncount.SetActive(false);

            sell_elemental.SetActive(false);

            root_infinityui.SetActive(false);
            root_aiui.SetActive(true);
            root_aigate.SetActive(true);

            // Icon sprite names are built from the selected character id and the AI opponent's
            // character id.
            ai_git_mechar.spriteName = "icon_char_" + SaveLoadManager.Instance.GetSelectChar();
            ai_git_enemychar.spriteName = "icon_char_" + CommonValue.Instance.game_aichar;

            // gatelife has length 4, so all four lane gates are disabled here.
            for (int i = 0; i < gatelife.Length; i++) {
                gatelife[i] = false;

                X_RIGHT[i] = 1520;

                gateObj[i].SetActive(false);
            }

            // Lanes 0 to 2 take the AI gate positions from the scene, with X_RIGHT and GATE_AILEFT
            // both at x - 60 and GATE_AIRIGHT at x + 60; lane 3 keeps X_RIGHT 1520.
            for (int i = 0; i < 3; i++) {
                gateXpos[i] = (int)aigateObj[i].transform.localPosition.x;
                X_RIGHT[i] = (int)gateXpos[i] - 60;

                GATE_AILEFT[i] = (int)gateXpos[i] - 60;
                GATE_AIRIGHT[i] = (int)gateXpos[i] + 60;

                aigateLife[i] = 0;

                aigatehp_me[i] = 0;
                aigatehp_enemy[i] = 0;

                aigateMaxhp[i] = Int32.Parse(DataBase.Instance.gamedataList["gatehp_aibattle"]);
            }

            // SetCharInfo is called with -1 here and again with 0 at the end of Awake, so in this
            // mode it runs twice, in that order.
            SetCharInfo(-1, string.Empty, 0, false);
        }
        
        // Everything from here on runs for every mode after the branch.
        X_LEFT = -350;

        // Rows are 30 apart within a track and 40 apart between tracks (58 to 18, -42 to -82, -142
        // to -182); the last gap is 31.
        monTrackY[0] = 118;
        monTrackY[1] = 88;
        monTrackY[2] = 58;
        monTrackY[3] = 18;
        monTrackY[4] = -12;
        monTrackY[5] = -42;
        monTrackY[6] = -82;
        monTrackY[7] = -112;
        monTrackY[8] = -142;
        monTrackY[9] = -182;
        monTrackY[10] = -212;
        monTrackY[11] = -243;

        aisolidierTrack[0] = -45;
        aisolidierTrack[1] = -75;
        aisolidierTrack[2] = -105;

        // Each track spans its first and third rows: rows 0-2, 3-5, 6-8 and 9-11.
        trackRect[0] = new Rect(0, (float)monTrackY[0], 0, (float)monTrackY[2]);
        
        trackRect[1] = new Rect(0, (float)monTrackY[3], 0, (float)monTrackY[5]);
        
        trackRect[2] = new Rect(0, (float)monTrackY[6], 0, (float)monTrackY[8]);
        
        trackRect[3] = new Rect(0, (float)monTrackY[9], 0, (float)monTrackY[11]);

        solidierTrackY[0] = monTrackY[1];
        solidierTrackY[1] = monTrackY[4];
        solidierTrackY[2] = monTrackY[7];
        solidierTrackY[3] = monTrackY[10];

        for (int i = 0; i < 11; i++) {
            rowRect[i] = new Rect(0, (float)monTrackY[i], 0, (float)monTrackY[i + 1]);
        }

        // The toggle knob sits at +35 when the saved option equals 1 and at -35 for any other
        // value.
        option_bgm.transform.localPosition = Vector3.up * (SaveLoadManager.Instance.GetOption("bgm") == 1 ? 35 : -35);
        option_effect.transform.localPosition = Vector3.up * (SaveLoadManager.Instance.GetOption("beffect") == 1 ? 35 : -35);

        SetCharInfo(0, string.Empty, 0, false);
        

        // Clears any Inspector assignment so that no boss object is assumed at start.
        isboss = null;
    }
}
