/*
 * A static partial class of shared game settings. It holds the version string, screen and
 * isometric map-tile geometry, UI colours and text colour tokens, soldier, scroll, elemental and
 * character ids with their name tables, and stage, rune, battle and world-battle limits and
 * timers. It also has two rune enums and one random-percent helper. Most entries are consts or
 * readonly arrays. The Color, Vector2, Vector3, string and string-array fields are writable
 * statics, so a change to any of them is seen by every reader for the rest of the run.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

static partial class Constants
{
    public const string APP_VIRSON = "1.2.8";
    public const float BANJIRUM = 2.0f;




    /// <summary>
    /// Returns a whole-number roll as a float. The int overload of Random.Range excludes its
    /// maximum, so the result is 0 to 99 and never 100.
    /// </summary>
    public static float GetRandRuneSkillPercent()
    {
        // Both arguments are int literals, so the integer Range is chosen. A test such as roll <
        // 30 then passes for 0..29, which is exactly 30 of the 100 outcomes.
        return UnityEngine.Random.Range(0, 100); 
    }


    /// <summary>
    /// Unary minus binds tighter than the shift, so this is (-1280) &gt;&gt; 1 = -640 and 720
    /// &gt;&gt; 1 = 360, giving (-640, 360, 0). SCREEN_W and SCREEN_H are consts declared further
    /// down, so declaration order does not affect this initializer.
    /// </summary>
    public static Vector3 SCREEN_HALF = new Vector3(-SCREEN_W >> 1, SCREEN_H >> 1, 0);


    //스테이지 총 갯수는 현재 903

    ////////////////////////////////////////////////
    /// COLOR!!!!!!!!!!!!!!1!!!!!!@@@@@@@@@@@@@
    ////////////////////////////////////////////////
    public static Color COLOR_DEFAULTRED = new Color(245.0f / 255.0f, 113.0f / 255.0f, 87.0f / 255.0f);
    /// <summary>
    /// Channels are written as 0–255 values divided by 255 to reach Unity's 0–1 range. A term like
    /// 194 / 255f still divides as float because one operand is float.
    /// </summary>
    public static Color COLOR_DEFAULTYELLOW = new Color(247f / 255f, 194 / 255f, 29 / 255f);
    public static Color COLOR_DEFAULTBLUE = new Color(1 / 255f, 191 / 255f, 246 / 255f);
    public const int WORLDMAP_W = 2680;
    public const int WORLDMAP_H = 2680;
    /// <summary>
    /// These hex digits are the same RGB as COLOR_DEFAULTRED above: F5 = 245, 71 = 113, 57 = 87.
    /// Change both together to keep text and sprite red matching.
    /// </summary>
    public static string UICOLOR_DEFAULTRED = "[F57157]";


    public const int MAX_SUPPORTMISSION = 5;

    public const float AliveCheckTime = 600.0f;   //10분마다.....

    /// <summary>
    /// Sixteen directions, each 22.5 degrees apart, with the fraction dropped. For example 1 × 22.5
    /// = 22, 3 × 22.5 = 67.5 → 67 and 15 × 22.5 = 337.5 → 337.
    /// </summary>
    public static readonly int[] MAPANIMAL_ANGLE = new int[] { 0, 22, 45, 67, 90, 112, 135, 157, 180, 202, 225, 247, 270, 292, 315, 337 };

    public static Vector2 MAP_CENTER_POS = new Vector2(1356, -1623);

    public const int SCREEN_W = 1280;
    public const int SCREEN_H = 720;


    /// <summary>
    /// Each set has four colour tokens, a colour end token, a bold token and a bold end token.
    /// Every opening token is meant to be closed by its END partner from the same set.
    /// </summary>
    public const string COLORSTR_REDYELLOW = "#wolleyder#";
    public const string COLORSTR_RED = "#der#";
    public const string COLORSTR_NAVY = "#yvan#";
    public const string COLORSTR_YELLOW = "#wolley#";
    public const string COLORSTR_END = "#dne#";
    public const string COLORSTR_B = "#b#";
    public const string COLORSTR_ENDB = "#bdne#";

    public const string COLORSTR_REDYELLOW2 = "#redyellow#";
    public const string COLORSTR_RED2 = "#red#";
    public const string COLORSTR_NAVY2 = "#navy#";
    public const string COLORSTR_YELLOW2 = "#yellow#";
    public const string COLORSTR_END2 = "#end#";
    /// <summary>
    /// COLORSTR_B2 has the same value as COLORSTR_B, so the two sets share their bold-open token.
    /// </summary>
    public const string COLORSTR_B2 = "#b#";
    public const string COLORSTR_ENDB2 = "#endb#";



    public const int PUSH_SCROLL = 1000;
    public const int PUSH_BARRACKS = 2000;
    public const int PUSH_LAB = 3000;

    //MapArea
    public const int CHARGOB = 2;
    public const int WBSCALE = 3;  //worldmap에서 큰 칸을 작은 칸으로 나누웠을때 몇칸인가(세로는 2배)

    public const int MAPTILE_W = 34;  //한칸의 가로 뺄거리
    /// <summary>
    /// These are constant expressions evaluated at compile time: 34 / 2 = 17 and 28 / 2 = 14.
    /// Because the division is float, an odd CHARGOB such as 3 gives 11.333… rather than a whole
    /// number.
    /// </summary>
    public const float CHARTILE_W = 34f / CHARGOB;// 17;  //한칸의 세로 뺄거리
    public const int MAPTILE_H = 28;  //한칸의 마름모 x길이
    public const float CHARTILE_H = 28f / CHARGOB;// 14; //한칸의 마름모 y길이

    public const int MAX_FRIENDLIMIT = 20;
    public const int MAX_ADVIEW_TIME = 20;

    /// <summary>
    /// The normal map uses columns 19..60 and rows 22..72, which sits inside the full MAPTILE_COL ×
    /// MAPTILE_ROW grid of 76 × 90.
    /// </summary>
    public const int MAPTILE_START_COL = 19; //장식 모서리쪽 마이너스y
    public const int MAPTILE_FINISH_COL = 60; //&&플러스y
    public const int MAPTILE_START_ROW = 22; //첫줄
    public const int MAPTILE_FINISH_ROW = 72; //끝줄

    /// <summary>
    /// The world-battle window is wider than the normal one: columns 16..63 and rows 22..75. It
    /// still lies inside the same 76 × 90 grid.
    /// </summary>
    public const int MAPTILE_WORLDBATTLE_START_COL = 16;
    public const int MAPTILE_WORLDBATTLE_FINISH_COL = 63;
    public const int MAPTILE_WORLDBATTLE_START_ROW = 22;
    public const int MAPTILE_WORLDBATTLE_FINISH_ROW = 75;

    public const float MAP_WORLDBATTLE_CHAR_ALLSTART_ROW = -616f; //기본 X좌표에 더하는 수(기준점)
    public const float MAP_WORLDBATTLE_CHAR_ALLSTART_COL = 544f;  //기본 Y좌표에 더하는 수(기준점)

    /// <summary>
    /// The row offset is the same -616 as in the world-battle pair above. The column offset differs
    /// by 646 − 544 = 102.
    /// </summary>
    public const float MAP_CHAR_ALLSTART_ROW = -616f; //기본 X좌표에 더하는 수(기준점)
    public const float MAP_CHAR_ALLSTART_COL = 646f;  //기본 Y좌표에 더하는 수(기준점)

    public const int MAP_MIDDLE_SIZEROW = 51;
    public const int MAP_MIDDLE_SIZECOL = 42;
    public const int MAPTILE_COL = 76;
    public const int MAPTILE_ROW = 90;



    public const int MAX_WAITLIST = 7; //사실 7
    public const int MAX_SOLIDIER = 8;   //8종류



    public const int SHIELDELEMENTAL = 0;
    public const int GOBLINWARRIOR = 1;
    public const int SKELETONARCHER = 2;
    public const int GOBLINBIG = 3;
    public const int GABBYWARRIOR = 4;
    public const int GOBLINMAGIC = 5;
    public const int MUMMYBIG = 6;
    public const int REAPERMAGIC = 7;

    /// <summary>
    /// Index i holds the name for soldier id i above, for example GOBLINBIG = 3 gives "goblinbig".
    /// The list has MAX_SOLIDIER = 8 entries, so a new soldier needs a new id, a name in the
    /// matching slot and a larger MAX_SOLIDIER.
    /// </summary>
    public static string[] NAMELIST_SOLIDIER = new string[] {
        "shieldelemental",
        "goblinwarrior",
        "skeletonarcher",
        "goblinbig",
        "gabbywarrior",
        "goblinmagic",
        "mummybig",
        "reapermagic"
    };



    public const int MAX_CHAR = 4; //4
    public const int MAX_ELEMENTAL = 4;

    public const int MAX_SCROLL = 5;
    public const int MAX_OTHERITEM = 1;
    public const int MAX_SCROLLINVEN = 4;

    /// <summary>
    /// The list lengths match their counts: five scrolls for MAX_SCROLL and four elementals for
    /// MAX_ELEMENTAL.
    /// </summary>
    public static string[] NAMELIST_SCROLL = new string[] { "heal", "meteo", "ice", "electric", "tornado" };
    public static string[] NAMELIST_ELEMENTAL = new string[] { "air", "earth", "water", "fire" };



    /// <summary>
    /// The four names match MAX_CHAR = 4.
    /// </summary>
    public static string[] NAMELIST_CHAR = new string[] { "hark", "frank", "miho", "drain" };





    /// <summary>
    /// There are five entries, the same number as the grades RUNE_GRADE_LOWEST (1) through
    /// RUNE_GRADE_BEST (5). RUNE_GRADE_PRIVATE (6) has no slot of its own here.
    /// </summary>
    public static readonly int[] darkstone = new int[] { 500, 1000, 2500, 5000, 10000 }; //등급별 다크스톤


    /// <summary>
    /// There are fourteen entries. Slot 0 is 0 and slots 1 through 13 are each 10.
    /// </summary>
    public static readonly int[] MAX_BUILD_POINT = new int[] { 0, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 };

    public static Color BUILDCOLOR_GREEN = new Color(0.494117653f, 1, 0.494117653f);
    public static Color BUILDCOLOR_RED = new Color(1, 0.505882442f, 0.400000006f);


    public const float serverWaitTime = 0.1f;

    /// <summary>
    /// BOSSSTAGE equals MAX_STAGE, so the last of a theme's 60 stages is the boss stage. With
    /// MAX_STAGE_PAGE = 20, one theme fills 60 / 20 = 3 pages.
    /// </summary>
    public const int MAX_TEMA = 22;
    public const int MAX_REALTEMA = 5;
    public const int MAX_STAGE = 60;
    public const int MAX_STAGE_PAGE = 20;
    public const int BOSSSTAGE = 60;
    public const int MAX_WEEKSTAGE = 10;
    public const int MAX_ALL_STAGE = 903;

    public const int RUNE_MAX_GRADE = 5;
    public const int RUNE_GRADE_LOWEST = 1;
    public const int RUNE_GRADE_LOWER = 2;
    public const int RUNE_GRADE_MIDDLE = 3;
    public const int RUNE_GRADE_HIGH = 4;
    public const int RUNE_GRADE_BEST = 5;
    public const int RUNE_GRADE_PRIVATE = 6;

    public const int battleMoney = 500;
    public const int AUTOLEVEL = 5;
    public const float rootScale = 0.002777778f;

    /// <summary>
    /// Every rune cap is a fraction between 0.1 and 0.7.
    /// </summary>
    public const float RUNE_MAX_POWER = 0.6f;
    public const float RUNE_MAX_PPASS = 0.5f;
    public const float RUNE_MAX_MPASS = 0.5f;
    public const float RUNE_MAX_DOUBLEATTACK = 0.6f;
    public const float RUNE_MAX_ELEMENTAL_DAMAGEUP = 0.7f;
    public const float RUNE_MAX_ELEMENTAL_DAMAGEDOWN = 0.55f;
    public const float RUNE_MAX_HP = 0.45f;
    public const float RUNE_MAX_DEF = 0.5f;
    public const float RUNE_MAX_MDEF = 0.5f;
    public const float RUNE_MAX_BANSA = 0.25f;
    public const float RUNE_MAX_MOVESPEED = 0.6f;
    public const float RUNE_MAX_BLOOD = 0.6f;
    public const float RUNE_MAX_ATTACKSPEED = 0.4f;
    public const float RUNE_MAX_HEAL = 0.1f;
    public const float RUNE_MAX_DOUBLECALL = 0.2f;

    /// <summary>
    /// Both poison values are stored as negative numbers, unlike the positive rune caps above.
    /// </summary>
    public const float BUFF_POISON_MDEFDOWN = -0.2f;
    public const float BUFF_POISON_DEFDOWN = -0.2f;

    public const int SKILLPING_COUNT = 3;
    public const float UpdateLoopTime = 0.02f;
    public const int MAX_TRACK = 4;
    public const int ITEM_DROP_PERCENT = 100;

    public const int MON_START_X = 640;
    public const int MON_START_W = 55;
    public const int MON_START_H = 30;


    public const int MAX_ROW = 12; //위아래 1번씩 12


    public const int CHAR_WALL = -350;
    public const int AICHAR_WALL = 1550;
    public const int GATECREATEPOS = 60;


    public const int GATE_COL = 2;
    //변수 SOLIDER_START가 theGateController.gameObject.transform.localPosition.x 보다 크거나 같다면 생성가능 (정문 문열린모양 확인하여 숫자 변경 하셈.)
    public const int SOLIDIER_START = 18;
    /// <summary>
    /// Each AI start is two smaller in magnitude than its player counterpart: 18/-16, 17/-15 and
    /// 14/-12. The two values are independent, so changing one side does not move the other.
    /// </summary>
    public const int AI_SOLIDIER_START = -16;
    

    public const int SOLIDIER_SKELETONARCHER_START = 17;
    public const int AI_SOLIDIER_SKELETONARCHER_START = -15;

    public const int SOLIDIER_SHIELD_START = 14;
    public const int AI_SOLIDIER_SHIELD_START = -12;


    public const int METER = 110;

    public const float PI = 3.14f;



    public const int AIBATTLE_TIME = 180;



    //보스공격,,,Boss전 기본 약점 정보
    public const int BOSS_WEAK_DAMAGEREDU = -2;
    public const int BOSS_WEAK_ADDGUAGE = 5;

    public const int MAX_BOSS_ATTACK = 2;
    public const int TEMA1_BOSS_ATTACK = 2;

    public const int MAX_WEAK_HP = 100;
    public const int TIME_HOLD = 5;

    public const int TIME_STRAIGHTWALK_COOL = 10;
    public const int TIME_STRAIGHTWALK_CONTINUE = 10;

    public const float TIME1_MAXSPEED = 1600f;
    public const float TIME2_MAXSPEED = 1200f;


    public const int SOLIDIER_NORMALATTACK = (1000);
    public const int SOLIDIER_SHOUTING = (1001);
    public const int SOLIDIER_DEFENCE = (1002);

    /// <summary>
    /// These three values label who owns a gate: nobody, this side or the enemy.
    /// </summary>
    public const int AIGATE_NONE = 0;
    public const int AIGATE_ME = 1;
    public const int AIGATE_ENEMY = 2;
    public const float GAMEBUFF_TIMECHECK = 0.1f;  //초마다

    public const int INFININTY_MONSTER_LEVEL = 30; //질릴드람 상급버젼 레벨

    /// <summary>
    /// The unlock thresholds rise in order: 5, 10, 15, 20, then 300 for infinity mode.
    /// </summary>
    public const int OPEN_CONTENTS_WORLDBATTLE = 5;
    public const int OPEN_CONTENTS_DAILY = 10;
    public const int OPEN_CONTENTS_PIGRACE = 15;
    public const int OPEN_CONTENTS_AIBATTLE = 20;
    public const int OPEN_CONTENTS_INFINITY = 300;

    public const int DOGHELP = 19;

    public const int WB_NANUGI = 3;
    public const int WB_FINDRANGE = 66;

    public const int WORLDBATTLE_TIME = 180;
    public const int WORLDBATTLE_SEARCHTIME = 30; //매칭 
    public const int WORLDBATTLE_FASTTIME = 60;
    public const int WORLDBATTLE_BOOM_MINRANGE = 300;

    public const int WORLDBATTLE_MONEY_DOWN = 5;
    public const int WORLDBATTLE_MONEY_SAME = 4;
    public const int WORLDBATTLE_MONEY_UP = 3;
    /// <summary>
    /// Members have implicit values counting up from BEGIN = 0. Inserting or reordering a member
    /// shifts every value after it, which changes any number already stored or sent for those
    /// runes.
    /// </summary>
    public enum RuneType_WORLD
    {
        /// <summary>
        /// BEGIN is a sentinel at 0, so the first real rune, BLOW5, is 1.
        /// </summary>
        BEGIN,
        BLOW5,
        BLOW4,
        BLOW3,
        BLOW2,
        BLOW1,
        LOOTING5,
        LOOTING4,
        LOOTING3,
        LOOTING2,
        LOOTING1,
        CONTINUEATTACK,
        DEFENCESMASH5,
        DEFENCESMASH4,
        DEFENCESMASH3,
        DEFENCESMASH2,
        DEFENCESMASH1,
        EYESTAB5,
        EYESTAB4,
        EYESTAB3,
        EYESTAB2,
        EYESTAB1,
        SHEEPMURDER5,
        SHEEPMURDER4,

        DRAWHIT5,
        DRAWHIT4,
        DRAWHIT3,
        DRAWHIT2,
        DRAWHIT1,

        SHOWWEAK,
        GETWEAK,


        AIRBLOW5,
        AIRBLOW4,
        AIRBLOW3,
        AIRBLOW2,
        AIRBLOW1,

        EARTHBLOW5,
        EARTHBLOW4,
        EARTHBLOW3,
        EARTHBLOW2,
        EARTHBLOW1,

        WATERBLOW5,
        WATERBLOW4,
        WATERBLOW3,
        WATERBLOW2,
        WATERBLOW1,

        FIREBLOW5,
        FIREBLOW4,
        FIREBLOW3,
        FIREBLOW2,
        FIREBLOW1,

        POKTANMA,
        FIGHTBACK5,
        FIGHTBACK4,
        AMBITIOUS,
        
        DEVILPOWER5,
        DEVILPOWER4,
        DEVILPOWER3,
        DEVILPOWER2,
        DEVILPOWER1,
        WEAPONBREAK5,
        WEAPONBREAK4,
        WEAPONBREAK3,
        WEAPONBREAK2,
        WEAPONBREAK1,
        TWOEDGED5,
        TWOEDGED4,
        OVERLOAD5,
        OVERLOAD4,

        SHOUT5,
        SHOUT4,
        ICEARMOR,
        MIRRORARMOR,
        /// <summary>
        /// OVERPOWER comes before BOOMPOWER here, while RuneType_INGAME has the opposite order.
        /// This is one more reason the same name maps to different numbers in the two enums.
        /// </summary>
        OVERPOWER5,
        OVERPOWER4,
        OVERPOWER3,
        BOOMPOWER5,
        BOOMPOWER4,
        BOOMPOWER3,
        HURT5,
        HURT4,
        HURT3,
        SH_SKYSOLDIER,

        GW_TEARDOWN,

        SK_ICEARROW,
        SK_RAPIDSHOT,

        GABY_MADNESS,
        GABY_VAMFIRE,
        GABY_SPEEDING,
        GABY_OTTOGI,

        GB_IRONJUDGE,

        GM_METEO,
        GM_HANDSHIELD,
        GM_INTENSIVECAR,
        GM_POTENTIALUP,
        GM_CONFUSION,
        GM_MEDITATION,

        MM_KINGOFSWORD,
        MM_FLAG,

        RP_ICESTORM,
        RP_ELECTRICSHOCK,
        RP_SEAL,
        RP_MARIONETTE,
        /// <summary>
        /// END equals the number of members before it. A loop from BEGIN + 1 up to END - 1
        /// therefore visits every real rune.
        /// </summary>
        END
    }
    /// <summary>
    /// This enum shares many names with RuneType_WORLD but has extra members such as ALLBLOW, LINK,
    /// THORNARMOR and SETMINE. Converting one enum to the other must go by name, never by casting
    /// the integer.
    /// </summary>
    public enum RuneType_INGAME
    {
        BEGIN,
        BLOW5,
        BLOW4,
        BLOW3,
        BLOW2,
        BLOW1,
        LOOTING5,
        LOOTING4,
        LOOTING3,
        LOOTING2,
        LOOTING1,
        /// <summary>
        /// These three extra members push CONTINUEATTACK to 14 here, compared with 11 in
        /// RuneType_WORLD. Every later shared name is shifted in the same way.
        /// </summary>
        ALLBLOW5,
        ALLBLOW4,
        ALLBLOW3,
        CONTINUEATTACK,
        DEFENCESMASH5,
        DEFENCESMASH4,
        DEFENCESMASH3,
        DEFENCESMASH2,
        DEFENCESMASH1,
        EYESTAB5,
        EYESTAB4,
        EYESTAB3,
        EYESTAB2,
        EYESTAB1,
        SHEEPMURDER5,
        SHEEPMURDER4,

        DRAWHIT5,
        DRAWHIT4,
        DRAWHIT3,
        DRAWHIT2,
        DRAWHIT1,

        SHOWWEAK,
        GETWEAK,


        AIRBLOW5,
        AIRBLOW4,
        AIRBLOW3,
        AIRBLOW2,
        AIRBLOW1,

        EARTHBLOW5,
        EARTHBLOW4,
        EARTHBLOW3,
        EARTHBLOW2,
        EARTHBLOW1,

        WATERBLOW5,
        WATERBLOW4,
        WATERBLOW3,
        WATERBLOW2,
        WATERBLOW1,

        FIREBLOW5,
        FIREBLOW4,
        FIREBLOW3,
        FIREBLOW2,
        FIREBLOW1,

        POKTANMA,
        FIGHTBACK5,
        FIGHTBACK4,
        AMBITIOUS,
        LINK5,
        LINK4,
        LINK3,
        
        DEVILPOWER5,
        DEVILPOWER4,
        DEVILPOWER3,
        DEVILPOWER2,
        DEVILPOWER1,
        WEAPONBREAK5,
        WEAPONBREAK4,
        WEAPONBREAK3,
        WEAPONBREAK2,
        WEAPONBREAK1,
        THORNARMOR5,
        THORNARMOR4,
        THORNARMOR3,
        TWOEDGED5,
        TWOEDGED4,
        OVERLOAD5,
        OVERLOAD4,
        SETMINE5,
        SETMINE4,
        SETMINE3,
        SETMINE2,
        SETMINE1,

        SHOUT5,
        SHOUT4,
        ICEARMOR,
        MIRRORARMOR,
        FAIR,
        BOOMPOWER5,
        BOOMPOWER4,
        BOOMPOWER3,
        OVERPOWER5,
        OVERPOWER4,
        OVERPOWER3,
        HURT5,
        HURT4,
        HURT3,
        SH_FRONTMOVE,
        SH_RUNSHIELD,

        GW_TOTHESKY,
        GW_MOONBASH,
        GW_ICEBASH,
        GW_FIREBASH,
        GW_POISONBASH,
        GW_GROUPMIND,
        GW_CALL,

        SK_ICEARROW,
        SK_RAPIDSHOT,
        SK_LASTSHOT,
        SK_CRITICALSHOT,
        SK_FRONTMOVE,

        GABY_MADNESS,
        GABY_ICEBLOW,
        GABY_SPEEDING,
        GABY_WAROFGOD,
        GABY_HIDE,
        GABY_VAMFIRE,
        GABY_GABYSHAPE,

        GB_BEASTMASTER,
        GB_WARCRY,
        GB_CHEERUP,
        GB_IRONJUDGE,

        GM_METEO,
        GM_HANDSHIELD,
        GM_INTENSIVECAR,
        GM_HELLFIRE,
        GM_PHOENIX,
        GM_POTENTIALUP,
        GM_CONFUSION,
        GM_MEDITATION,
        GM_FIRECHARMER,

        MM_KINGOFSWORD,
        MM_CRIMETHORN,
        MM_FLAG,
        MM_TABLEBROKEN,
        MM_CROUCH,
        MM_BODYGUARD,
        MM_FEAR,

        RP_POISON,
        RP_STORM,
        RP_ICESTORM,
        RP_WEAKNESS,
        RP_ELECTRICSHOCK,
        RP_SEAL,
        RP_ICECHARMER,
        RP_MARIONETTE,
        RP_DEATHANGEL,

        /// <summary>
        /// END is a sentinel whose value equals the number of members before it.
        /// </summary>
        END
    }
}
