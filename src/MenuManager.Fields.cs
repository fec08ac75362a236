/*
 * Declares the village scene manager's state as fields of one partial MonoBehaviour, with no
 * behavior of its own. The fields cover scene references for cameras, world, panels, top bar,
 * popups and atlases, plus values other scripts read and private working state. Unity serializes
 * public fields, so values stored in the scene override the initializers here. Renaming such a
 * field loses the reference already assigned in the scene. Unity does not serialize Dictionary,
 * DateTime or private fields, so those always start from their initializers or defaults. World
 * objects use tk2d types and interface elements use NGUI types.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// The village scene manager's fields. The public ones without [HideInInspector] are set in the
// scene's inspector; the [HideInInspector] ones are kept by the code and read by other scripts.
public partial class MenuManager : MonoBehaviour
{
	// Cameras and the world's managers.
	public Camera uicamera;
	/// <summary>
	/// The world is viewed through this tk2dCamera; the plain Camera above belongs to the
	/// interface.
	/// </summary>
	public tk2dCamera worldcamera;
	public WorldDragCamera dragMng;
	public WorldMap worldmap;
	public BuildManager buildMng;
	public NPCManager npcMng;
	public MainUI mainUimng;
	public Island islandMng;
	public MainEvent mainEvent;
	public LightEffect lightEffect;
	public ShakeCamera worldShake;
	public ShakeCamera uiShake;
	public CreateBuilding tempBuilding;
	/// <summary>
	/// These managers are assigned in the inspector; nothing here fills them, so an unassigned slot
	/// stays null.
	/// </summary>
	public Rematch mng_rematch;

	// World objects.
	public GameObject worldCol;
	public GameObject backCol;
	public Transform gridRoot;
	public GameObject tileground;
	public GameObject tileground2;
	public tk2dSprite sprite_putimg;
	public GameObject bosstileboxRoot;
	/// <summary>
	/// The 22-slot size only applies when the scene has no saved array. Unity loads the stored
	/// length over this initializer, and temaBossObj works the same way.
	/// </summary>
	public GameObject[] temaIslandObj = new GameObject[22];
	public GameObject[] temaBossObj = new GameObject[22];

	// The stage line of a tema.
	public Transform stagebtn;
	public tk2dSprite stageline;
	public Transform stagelinebox;
	/// <summary>
	/// Starts with three page objects, but a length saved in the scene takes precedence.
	/// </summary>
	public GameObject[] stagePageObj = new GameObject[3];

	// Panels that stand in the scene.
	public GameObject allPanelBack;
	public GameObject panel_all;
	public GameObject panel_tuto;
	public GameObject panel_upgrade;
	public GameObject panel_stageinfo;
	public GameObject panel_viewWindow;
	public GameObject panel_viewrune;
	public GameObject panel_packlevel;
	public GameObject panel_mainmission;
	public GameObject panel_movie;
	public GameObject panel_itemstorage;
	public GameObject panel_option;
	public GameObject panel_rematch;
	public GameObject effect_levelup;
	public GameObject rostWTF;
	public GameObject popup_result;
	public UIButtonMessage btn_all_close;

	// The building info bar.
	public GameObject buildInfo;
	public GameObject dontouch_buildinfo;
	public UILabel label_buildview;
	public UILabel label_selectui;
	/// <summary>
	/// buildInfoIcon, buildInfoSprite and buildInfoEffect all start with three slots.
	/// </summary>
	public UIButtonMessage[] buildInfoIcon = new UIButtonMessage[3];
	public UISprite[] buildInfoSprite = new UISprite[3];
	public UISprite[] buildInfoEffect = new UISprite[3];

	// Top bar: money, supply, level.
	public UILabel label_gold;
	public UILabel label_food;
	public UILabel label_cash;
	public UILabel label_clover;
	public UILabel label_clovertime;
	public UILabel label_supply;
	public UILabel label_charlevel;
	public UILabel label_charcount;
	public UILabel label_nickname;
	public UILabel label_guildname;
	public UILabel label_mailcount;
	public UILabel label_bugle;
	public UILabel label_maxgold;
	public UILabel label_maxfood;
	public UILabel label_maxexp;
	public UISlider slider_gold;
	public UISlider slider_food;
	public UISlider slider_charexp;
	public UISprite charImg;
	public UISprite img_guildmark;
	public GameObject backmax_gold;
	public GameObject backmax_food;
	public GameObject backmax_exp;
	public GameObject icon_pluscash;

	// Main icons and buttons.
	public GameObject mainicon_build;
	public GameObject mainicon_mainmission;
	public GameObject mainicon_dailymission;
	public GameObject mainicon_supportmission;
	public GameObject mainicon_friend;
	public GameObject mainicon_guild;
	public GameObject mainicon_worldbattle;
	public GameObject mainicon_worldbattlerecord;
	public GameObject mainicon_pigrace;
	public GameObject mainicon_rematch;
	public GameObject btn_ai;
	public GameObject btn_daily;
	public GameObject btn_infinity;
	public GameObject btn_pigrace;
	public GameObject btn_continueexit;
	public GameObject alert_mainmission;
	public GameObject alert_pigrace;
	public UILabel label_alert_pigrace;
	public UILabel label_pigrace;

	// Timed offers and events.
	public GameObject obj_goldcart;
	public UILabel label_goldcart;
	public GameObject obj_seasoncart;
	public UILabel label_seasoncart;
	public GameObject obj_banjjack;
	public UILabel label_banjjack_time;
	public GameObject obj_eventtime;
	public GameObject objcol_eventtime;
	public UILabel label_eventtime;
	public GameObject obj_newattend;
	public GameObject obj_pack_levelup;
	public GameObject obj_pack_monthcash;
	public GameObject obj_doghelp;
	public GameObject obj_worldattacktime;
	public UILabel label_worldattacktime;
	public UISprite img_worldattacktime;

	// The blue action banner and the full screen effect.
	public GameObject blueActionObj;
	public UILabel label_blueaction;
	public UISprite img_blueaction;
	public GameObject root_FullEffect;
	public Transform fulleffectParent;
	public UISprite fulleffect;
	public UISprite fullbackeffect;

	// The popup window.
	public GameObject popup_window;
	public UILabel popup_window_title;
	public UILabel label_window;
	public GameObject popup_window_btn_blue;
	public UILabel popup_windows_blue_label;
	public GameObject popup_window_inblue;
	public GameObject popup_window_money;
	public UISprite popup_window_icon;
	public UILabel popup_window_label;
	public GameObject popup_window_selectmoney;
	/// <summary>
	/// popup_item_obj, popup_icon and popup_label all start with three slots.
	/// </summary>
	public GameObject[] popup_item_obj = new GameObject[3];
	public UISprite[] popup_icon = new UISprite[3];
	public UILabel[] popup_label = new UILabel[3];
	public GameObject popup_invokeObj;

	// Atlases.
	public UIAtlas atlas_build1;
	public UIAtlas atlas_build2;
	public UIAtlas atlas_build3;
	public UIAtlas atlas_build4;
	public UIAtlas atlas_build5;
	public UIAtlas atlas_build6;
	public UIAtlas atlas_build7;
	public UIAtlas atlas_build8;
	public UIAtlas atlas_iller;
	public UIAtlas atlas_moniller1;
	public UIAtlas atlas_moniller2;
	public UIAtlas atlas_bigicon;
	public UIAtlas atlas_shop;
	public UIAtlas atlas_alert;
	public UIAtlas atlas_main;
	public UIAtlas atlas_commonicon;
	public UIAtlas atlas_func1;
	public UIAtlas atlas_func2;
	public UIAtlas atlas_popup;
	public UIAtlas atlas_gachagamble;
	public UIAtlas atlas_gachaidle;
	/// <summary>
	/// tk2d sprite collections, unlike the NGUI UIAtlas assets above.
	/// </summary>
	public tk2dSpriteCollectionData atlas_worldchar;
	public tk2dSpriteCollectionData atlas_worldobj;
	public tk2dSpriteCollectionData atlas_worldbuildingani;

	// Kept by the code, read by other scripts.
	[HideInInspector]
	public bool isTutoing;
	[HideInInspector]
	public bool isDrag;
	[HideInInspector]
	public bool worldDrag;
	[HideInInspector]
	public bool isRematching;
	[HideInInspector]
	public float conTime;
	/// <summary>
	/// HideInInspector only hides the field from the inspector; it is still serialized, so a value
	/// saved in the scene replaces string.Empty.
	/// </summary>
	[HideInInspector]
	public string str_aitime = string.Empty;
	[HideInInspector]
	public string str_dailytime = string.Empty;
	/// <summary>
	/// Sized 22 like temaIslandObj; because it is serialized, its length can likewise come from the
	/// scene.
	/// </summary>
	[HideInInspector]
	public tk2dUIItem[] btn_boss = new tk2dUIItem[22];
	/// <summary>
	/// Unlike the private mng_ fields further down, these are public and reachable from other
	/// scripts.
	/// </summary>
	[HideInInspector]
	public StageInfo mng_stageinfo;
	[HideInInspector]
	public TutorialManager mng_tuto;
	[HideInInspector]
	public ViewWindow mng_viewwindow;
	[HideInInspector]
	public ViewRune mng_viewrune;
	[HideInInspector]
	public DailyStage mng_daily;
	[HideInInspector]
	public Shop mng_shop;
	/// <summary>
	/// building_lab, building_smith and building_place each hold a single Building, separate from
	/// the per-kind lists below.
	/// </summary>
	[HideInInspector]
	public Building building_lab;
	[HideInInspector]
	public Building building_smith;
	[HideInInspector]
	public Building building_place;
	/// <summary>
	/// Unity does not serialize Dictionary fields, so all three start empty on every scene load,
	/// unlike the List fields below.
	/// </summary>
	[HideInInspector]
	public Dictionary<string, Building> buildingObjList = new Dictionary<string, Building>();
	[HideInInspector]
	public Dictionary<string, Building> buildUpgradeList = new Dictionary<string, Building>();
	[HideInInspector]
	public Dictionary<string, Building> buildDeleteList = new Dictionary<string, Building>();
	/// <summary>
	/// These Building lists are serializable, so despite being hidden they can carry entries saved
	/// in the scene.
	/// </summary>
	[HideInInspector]
	public List<Building> buildlist_all = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_myzip = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_guild = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_barracks = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_tent = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_goldmine = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_foodmine = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_goldstorage = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_foodstorage = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_itemstorage = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_movie = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_blackplace = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_blacksmith = new List<Building>();
	[HideInInspector]
	public List<Building> buildlist_lab = new List<Building>();

	// Panels made from their prefabs on first use, and their scripts.
	private GameObject panel_build;
	/// <summary>
	/// Private fields without SerializeField are not serialized, so every panel and script
	/// reference here starts null.
	/// </summary>
	private GameObject panel_aibattle;
	private GameObject panel_book;
	private GameObject panel_sotang;
	private GameObject panel_mail;
	private GameObject panel_dailystage;
	private GameObject panel_friend;
	private GameObject panel_myzip;
	private GameObject panel_goldcart;
	private GameObject panel_event;
	private GameObject panel_newevent;
	private GameObject panel_infinityd;
	private GameObject panel_wbranking;
	private GameObject panel_seasonshop;
	private GameObject panel_stateboard;
	private GameObject panel_blackplace;
	private GameObject panel_blacksmith;
	private GameObject panel_lab;
	private GameObject panel_decoinfo;
	private GameObject panel_guild;
	private GameObject panel_shop;
	private GameObject panel_packmonth;
	private GameObject panel_packbanjjack;
	private GameObject panel_packchar;
	private GameObject panel_doghelp;
	private GameObject panel_setNick;
	private GameObject panel_barracks;
	/// <summary>
	/// Has no initializer; panel_notice and mng_notice stay null until the code assigns arrays.
	/// </summary>
	private GameObject[] panel_notice;
	private Build mng_build;
	private AiBattle mng_aibattle;
	private Book mng_book;
	private Sotang mng_sotang;
	private Mail mng_mail;
	private MainMission mng_mainmission;
	private Movie mng_movie;
	private Friend mng_friend;
	private MyZip mng_myzip;
	private GoldCart mng_goldcart;
	private EventPage mng_event;
	private Attend_NewEvent mng_newevent;
	private InfinityD mng_infinityd;
	private WorldBattleRanking mng_wbranking;
	private SeasonShop mng_seasonshop;
	private StateBoard mng_stateboard;
	private BlackPlace mng_blackplace;
	private BlackSmith mng_blacksmith;
	private Lab mng_lab;
	private AllDecoInfo mng_decoinfo;
	private Guild mng_guild;
	private Package_Levelup mng_packlevel;
	private Package_Month mng_packmonth;
	private Package_BanJjack mng_banjjack;
	private Package_Character mng_packchar;
	private DogHelp mng_doghelp;
	private Barracks mng_barrack;
	private MSBNotice[] mng_notice;
	private UILabel label_big_title;
	/// <summary>
	/// A List rather than a Stack, so any entry can be reached or removed, not only the last.
	/// </summary>
	private List<GameObject> popupStack = new List<GameObject>();
	private int noticeindex;
	private bool isopenpopup;

	// Selection.
	private Building selectBuilding;
	private string selectBuildingIndex;
	private NPC_Character selectAnimal;
	private bool openbuild;
	private Vector3 viewLabelPos;
	private Ray ray;
	private Building seltempBuilding;
	private GameObject tempObj;
	private Transform tempTrans;
	private string str;
	private string[] arr;
	private bool checkLifeUpgrade;
	private bool checkLifePrice;
	private bool checkLifeGray;
	private int temp_level;
	private int next_level;
	private string wtf1;
	private string wtf2;
	private string wtf3;
	private string popup_sp1;
	private string popup_sp2;
	private string popup_sp3;
	private float orthographicSize;

	// The stage line, filled in Start: 20 stages a page.
	private GameObject[] stageImage = new GameObject[20];
	/// <summary>
	/// Private and not serialized, so each 20-slot array here keeps the length its initializer
	/// gives, whatever the scene holds.
	/// </summary>
	private tk2dSprite[] stageInImage = new tk2dSprite[20];
	private tk2dSprite[] stagelabel = new tk2dSprite[20];
	private tk2dSprite[] stageBackImage = new tk2dSprite[20];
	private tk2dSprite[] stageStar1 = new tk2dSprite[20];
	private GameObject[] stageExpArrow0 = new GameObject[20];
	private GameObject[] stageExpArrow1 = new GameObject[20];
	private GameObject[] stageExpArrow2 = new GameObject[20];
	private GameObject[] stageStoryIcon = new GameObject[20];
	private tk2dUIItem[] stageBox = new tk2dUIItem[20];
	private int select_tema;
	private int stagepage;
	private int select_line;
	private string select_stagetitle;
	private int select_reward;
	private tk2dSprite rewardObj;
	private Color effectColor;
	private bool effectLife;
	private Vector3 pos;
	private Vector3 movePos;
	private bool firstMissionLoad;

	// Money shown in the top bar and the cash prices.
	private int tempgold;
	private int tempfood;
	private int tempcash;
	private int tempcash2;
	private int alltempcash;
	private int tempcashtime;
	private int cashindex;
	private int cashnum;
	private int allsolidier;
	private int allbar;
	private int index;
	/// <summary>
	/// Nine separate lists, each created empty here; none shares storage with another.
	/// </summary>
	private List<string> temaMonsters1 = new List<string>();
	private List<string> temaMonsters2 = new List<string>();
	private List<string> temaMonsters3 = new List<string>();
	private List<string> temaMonsters4 = new List<string>();
	private List<string> temaMonsters5 = new List<string>();
	private List<string> temaMonsters6 = new List<string>();
	private List<string> temaMonsters7 = new List<string>();
	private List<string> temaMonsters8 = new List<string>();
	private List<string> temaMonsters9 = new List<string>();

	// Clocks and countdowns.
	private DateTime aliveTime;
	/// <summary>
	/// Private DateTime fields hold DateTime.MinValue until code sets them, since Unity neither
	/// serializes nor initializes them.
	/// </summary>
	private DateTime lastloginTime;
	private DateTime beforeResetTime;
	private DateTime cartstarttime;
	private DateTime cartendtime;
	private DateTime seasonstarttime;
	private DateTime seasontendtime;
	private DateTime tempPigTime;
	private bool isCarting;
	private bool isFinishCart;
	private bool isFinishSeasonCart;
	private bool isWorldShield;
	private string worldbattleAttackTime;
	private string worldbattleItemTime;
	private float temptime;
	private int days;
	private int hours;
	private int minute;
	private int second;
	private int totalSec;
	private float totalSecf;
	private int hour;
	private int min;
	private int sec;
	private float maxaitime;
	private float maxdailytime;
	private float maxclovertime;
	private int testconTime;
	private int temp1;
	private int temp2;
	private int selectPigTime;
	private bool pigrace_check_180;
	private bool pigrace_check_300;
	private bool pigrace_check_420;
	private bool pigrace_check_600;
	private bool pigrace_check_900;
	private bool pigrace_check_1200;

	// Production countdowns of the barracks, the blacksmith and the lab.
	private string[] barIndexs;
	/// <summary>
	/// Both flags start false.
	/// </summary>
	private bool barrackFirst;
	private bool scrollFirst;
	private SaveLoadManager._tagMakeWaitList tempBarracks;
	private float tempTime;
	private string tempName;
	private string tempCode;
	private Building tempBuilding2;
	private Building tempBuildingScript;
	/// <summary>
	/// Both lists start empty and are private to this manager.
	/// </summary>
	private List<string> deleteDecoList = new List<string>();
	private List<string> deleteUpgradeList = new List<string>();
}
