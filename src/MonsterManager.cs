/*
 * Runs the monster side of a battle scene: it builds pooled monster objects and their spawn
 * schedules, brings monsters into play on timers, and answers position queries from other units.
 * Start reads the selected mode from DataBase. Stage and daily runs build the schedule from JSON
 * text assets, and infinity runs build it from table data. It then fills fixed-size pools keyed by
 * the monNumber value, loads hurdles and starts one spawning coroutine. Each spawn activates a
 * free pool entry and appends it to AliveMonsterList, AliveMonsterScriptList and
 * AliveMonsterTransformList together, and DeadMonster removes it from all three, so the search
 * methods can read the same index from each list. Boss stages also run repeating waves picked by
 * boss HP through Invoke, and every spawning coroutine ends in a loop that declares the win once
 * no monster is left alive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

/// <summary>
/// Scene component that other scripts reach through Instance; its public lists and dictionaries are
/// the shared record of pools and live monsters for the current battle.
/// </summary>
public class MonsterManager : MonoBehaviour
{
    #region Monster Create Struct

    /// <summary>
    /// Shape of one element under root.stageInfo in the stage and boss JSON assets; Newtonsoft
    /// fills its public fields by name (number, time, row, col) before each entry is copied into a
    /// CreateInfo.
    /// </summary>
    public struct _tagSaveLoadManager
    {
        public string number;
        public float time;
        public int row;
        public int col;
    }

    /// <summary>
    /// One scheduled spawn. type is used directly as the key into monsterList and levelInfo, time
    /// is the delay waited before this entry spawns (or the cooldown in infinity mode), and row/3
    /// gives the track and gate index. Because this is a struct, edits inside a List need a copy,
    /// change and write back.
    /// </summary>
    public struct CreateInfo
    {
        //dataBase _monNumber[nowAllStage_몇번째 몬스터]
        public string type;
        //몬스터가 나오는 텀
        public float time;
        public int row;
        public int col;
        /// <summary>
        /// Copies the four values as given; no validation, so a type missing from monsterList only
        /// fails later when a spawner looks it up.
        /// </summary>
        public CreateInfo(string _type, float _time, int _row, int _col)
        {
            type = _type;
            time = _time;
            row = _row;
            col = _col;
        }
    }

    #endregion

    #region Manager Instance

    /// <summary>
    /// Cached scene instance; OnDestroy resets it to null so the next Instance access searches the
    /// newly loaded scene instead of returning a destroyed object.
    /// </summary>
    static MonsterManager instance = null;

    /// <summary>
    /// Looks the component up with FindObjectOfType only while the cache is null; if the scene has
    /// no MonsterManager, the result stays null and callers receive null.
    /// </summary>
    public static MonsterManager Instance
    {
        get
        {
            //instance가 null인 경우에
            if (null == instance)
            {
                //씬에서 MonsterManager를 찾아서 할당
                instance = (MonsterManager)FindObjectOfType(typeof(MonsterManager));
                //그래도 instance가 null인 경우에
                if (null == instance)
                {
                }
            }
            return instance;
        }
    }
    #endregion
    //몬스터 
    //총 몇 마리가 나오는지에 대한 정보
    public List<CreateInfo> createInfo = new List<CreateInfo>();
    //보스 몬스터 정보
    public List<CreateInfo> BossPage1 = new List<CreateInfo>();
    /// <summary>
    /// Filled by SetBossFile(2) and chosen by StartBossWave when the boss is between 30% and 70%
    /// HP.
    /// </summary>
    public List<CreateInfo> BossPage2 = new List<CreateInfo>();
    /// <summary>
    /// Filled by SetBossFile(3) and chosen once boss HP is at or below 30%.
    /// </summary>
    public List<CreateInfo> BossPage3 = new List<CreateInfo>();
    //각 트랙별 몇마리 나왔는지
    private int[] gateMonCount = new int[4];
    //깔려있는 모든 몬스터 정보
    //몬스터의 이름, 레벨
    public Dictionary<string, int> levelInfo = new Dictionary<string, int>();

    //동적으로 리소스를 불러와 만든 몬스터 리스트
    //GameObjec는 프리펩이 아닌 몬스터의 게임오브젝트
    public Dictionary<string, GameObject[]> monsterList = new Dictionary<string, GameObject[]>();

    //몬스터가 하나라도 남았는지 전체 탐색에 대한 리스트
    public List<GameObject> AllMonsterList = new List<GameObject>();
    //살아있는 몬스터인지에 대한 리스트
    public List<GameObject> AliveMonsterList = new List<GameObject>();
    /// <summary>
    /// Gets every monster spawned by BossWave and BossEventWave, on top of the three alive lists.
    /// </summary>
    public List<GameObject> waveAliveMonsterList = new List<GameObject>();
    //aimovement스크립트 플레잉들을 정지상태로 만들기 위함
    public List<BaseUnit> AliveMonsterScriptList = new List<BaseUnit>();
    
    /// <summary>
    /// 타겟팅된 몬스터들
    /// </summary>
    public List<Transform> AliveMonsterTransformList = new List<Transform>();


    /// <summary>
    /// 박쥐 영입 스크립트
    /// </summary>
    [HideInInspector]
    public GameObject batObj;
    /// <summary>
    /// Deactivated at the very start of Start.
    /// </summary>
    public GameObject sellerObj;
    
    /// <summary>
    /// Parent transform for every hurdle created by LoadHurdle and LoadInfinityHurdle.
    /// </summary>
    public Transform root_hurdle;
    /// <summary>
    /// Displays the remaining monster count that SetMonsterCount computes.
    /// </summary>
    public UILabel label_moncount;
    /// <summary>
    /// Hidden on the boss stage, where the count label is not used.
    /// </summary>
    public GameObject obj_moncount;

    /// <summary>
    /// Points at one of the BossPage lists, not a copy, so the 0.2 second delay that BossWave
    /// writes into an entry stays in that page for later cycles.
    /// </summary>
    public List<CreateInfo> nowBossPage = null;
    /// <summary>
    /// Index of the next createInfo entry for AppearMonster; BossDead sets it to createInfo.Count
    /// so the spawning loop finds nothing left.
    /// </summary>
    private int createNum = 0;
    /// <summary>
    /// Cursor into nowBossPage, reset to 0 each time BossWave starts.
    /// </summary>
    private int bosswaveNum = 0;
    /// <summary>
    /// Cursor into the current BossEventWaveList page, reset to 0 each time BossEventWave starts.
    /// </summary>
    private int bosseventwaveNum = 0;
    //해당 웨이브에 트랙이 멈춰져있는 상태인지
    private bool monCreate = false;
    /// <summary>
    /// Same role as monCreate for the two boss wave coroutines.
    /// </summary>
    private bool waveCreate = false;


    //현재 몬스터 카운트
    private int temptrack = 0;
    /// <summary>
    /// Number of schedule entries actually spawned; SetMonsterCount subtracts it from the total.
    /// </summary>
    private int realAppearNum = 0;
    /// <summary>
    /// Last value written to label_moncount.
    /// </summary>
    private int nowMonCount = 0;

    /// <summary>
    /// Makes the bat appear at most once per infinity run.
    /// </summary>
    private bool infinitybat = false;

    //웨이브 변수
    private int[,] infinity_monsterwavecount;
    /// <summary>
    /// Number of waves in the infinity run. infinity_monsterwavecount is indexed [wave, monster
    /// slot] with 5 slots, so an infinity stage can list at most 5 monster types.
    /// </summary>
    public int infinity_maxwave=0;
    /// <summary>
    /// Current wave index; AppearInfinityMonster stops spawning once it reaches infinity_maxwave.
    /// </summary>
    public int infinity_nowwave=0;

    /// <summary>
    /// Monsters of each type still left to spawn over the whole infinity run, keyed like
    /// monsterList; each spawn lowers it by one.
    /// </summary>
    public Dictionary<string, int> infinityMonsterAppearCount = new Dictionary<string, int>();

    /// <summary>
    /// Parsed JSON object that every asset load reuses; only root.stageInfo is read from it.
    /// </summary>
    Newtonsoft.Json.Linq.JObject googleSearch;
    IList<Newtonsoft.Json.Linq.JToken> results;

    /// <summary>
    /// Row index into stageMetaList: stage + 60 * (theme - 1), so theme 2, stage 5 gives 65. It
    /// becomes 0 while the tutorial save flag is "0".
    /// </summary>
    int nowAllStage;
    TextAsset stageXML;
    WWW www;

    /// <summary>
    /// Scratch references for the prefab just loaded (tempObj1) and the clone just made (tempObj2),
    /// reused by every pool and hurdle loop.
    /// </summary>
    GameObject tempObj1, tempObj2;
    TextAsset t;

    string text;

    private static Dictionary<string, int> api;

    /// <summary>
    /// Parses bossWaveAsset[temptema - 1] and appends each stageInfo entry to the page matching
    /// temptema. For example, temptema 2 reads asset index 1 into BossPage2. Any other value parses
    /// the asset but adds nothing. The method only appends, so calling it twice for one page
    /// doubles that page.
    /// </summary>
    public void SetBossFile(int temptema)
    {
        t = DataBase.Instance.bossWaveAsset[temptema - 1];
        text = t.ToString();
        googleSearch = Newtonsoft.Json.Linq.JObject.Parse(text);
        // Requires a root.stageInfo array in the text asset; Children() returns its elements in
        // file order, which becomes the spawn order.
        results = googleSearch["root"]["stageInfo"].Children().ToList();

        foreach (var item in results)
        {
            // Each element is turned back into JSON text and deserialized into the struct, so the
            // element's field names must match number, time, row and col.
            _tagSaveLoadManager temp = JsonConvert.DeserializeObject<_tagSaveLoadManager>(item.ToString());

            switch (temptema)
            {
                case 1:
                    BossPage1.Add((new CreateInfo(temp.number, temp.time, temp.row, temp.col)));
                    break;
                case 2:
                    BossPage2.Add((new CreateInfo(temp.number, temp.time, temp.row, temp.col)));
                    break;
                case 3:
                    
                    BossPage3.Add((new CreateInfo(temp.number, temp.time, temp.row, temp.col)));
                    break;
            }
        } // end foreach

    }
    /// <summary>
    /// Starts at -1 so that the first StartBossEventWave increment selects page 0; the increment
    /// wraps back to 0 after page 9.
    /// </summary>
    private int bossEventPageNum = -1;
    /// <summary>
    /// Set to 1, 2 or 3 by StartBossWave to match the page it picked.
    /// </summary>
    private int pageCount = 1;
    /// <summary>
    /// Ten event pages keyed 0 to 9, loaded only on the boss stage.
    /// </summary>
    public Dictionary<int, List<CreateInfo>> BossEventWaveList = new Dictionary<int, List<CreateInfo>>();

    /// <summary>
    /// Creates the bat at most once, because the null check keeps a second call from doing
    /// anything. The object is parented to this manager, given OnceInit, and left inactive until
    /// AppearBat turns it on. It is not placed in AllMonsterList or any alive list.
    /// </summary>
    public void CreateBatObj()
    {
        if (batObj == null)
        {
            //박쥐 몬스터 동적 생성 스크립트 연결
            batObj = (GameObject)Instantiate((GameObject)Resources.Load("Monster/monster_batbig"));
            batObj.transform.parent = this.transform;
            batObj.transform.localPosition = Vector3.one;
            batObj.GetComponent<BaseMonster>().OnceInit();
            batObj.name = "bat";
            batObj.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the distance to the bat when the bat is active and strictly closer than range;
    /// otherwise it returns the 10000 starting value. It also writes nearPos with the bat's aim
    /// height in z.
    /// </summary>
    public float SearchBat(Vector3 petPos, float range)
    {
        float dis = 10000;

        if (batObj != null)
        {
            if (batObj.activeSelf)
            {
                tempdis = Vector2.Distance(petPos, batObj.transform.localPosition);
                if (dis > tempdis && tempdis < range)
                {
                    BaseUnit batUnit = batObj.GetComponent<BaseUnit>();
                    dis = tempdis;
                    nearPos = batObj.transform.localPosition;
                    // z holds a height above the bat's position: (move root y + sprite y + half
                    // the sprite height) times scale x. For example, 20, 10 and a height of 40 at
                    // scale 2 give (20 + 10 + 20) * 2 = 100.
                    nearPos.z = batUnit.moveRootTrans.localPosition.y * batUnit.transform.localScale.x + batUnit.thisSprite.transform.localPosition.y * batUnit.transform.localScale.x + batUnit.spriteHeight / 2 * batUnit.transform.localScale.x;
                }
            }
        }

        return dis;
    }

	/// <summary>
	/// Rolls the bat chance, then builds the schedule and pools for the selected mode, then counts
	/// entries per gate and releases cached assets. aibattle leaves after the bat step, so it gets
	/// no pools, no spawning and no gate counts.
	/// </summary>
	void Start () {

        sellerObj.SetActive(false);

        //자동 전투일 때는 카트를 소환하지 않는다. 
        if (DataBase.Instance.selectstage != "aibattle")
        { 
            // Integer Range excludes the upper bound, so the roll is 0 to 99 and works as a
            // percent.
            int randomNum = UnityEngine.Random.Range(0, 100);

            //카트 몬스터 소환 조건( 이걸만족해야 소환, 관련 시스템을 열지 않으면 소환 안함)
            if (SaveLoadManager.Instance.GetSaveData("cart_endtime") != string.Empty && DateTime.Compare(DateTime.Parse(SaveLoadManager.Instance.GetSaveData("cart_endtime")), DataBase.Instance.serverTime) > 0)
            { 
                // While a saved cart_endtime is later than the server time, the roll becomes 1000,
                // so the bat is made only if the computed chance is above 1000.
                randomNum = 1000;
            }

            // Picks which shopper_tema value applies: non-stage modes use 1, theme 0 becomes 1,
            // and theme 5 or above becomes 5.
            int nowtema = 1;
            if (DataBase.Instance.selectstage == "stage")
            {
                nowtema = SaveLoadManager.Instance.GetNowTema();
            }

            if (nowtema == 0)
            {
                nowtema = 1;
            }
            else if (nowtema >= 5)
            {
                nowtema = 5;
            }

			// Chance in percent against the 0 to 99 roll; a value of 30 creates the bat for rolls
			// 0 to 29, which is 30 of the 100 outcomes.
			float trueshopper = int.Parse(DataBase.Instance.gamedataList["shopper_tema" + nowtema]);


           

            if (!(SaveLoadManager.Instance.GetSaveData("tutorialtrigger")).Contains("|23|"))
            { 
                // Until the tutorial trigger string contains "|23|", the roll is forced to 1000
                // and the potion and goldcart bonuses are not applied.
                randomNum = 1000; 
            }
            else
            { 
                // With the rich potion active, the chance is multiplied and skips the
                // shopper_maximum cap. Without it, the chance is capped first.
                if(SaveLoadManager.Instance.IsPotingIng("potionrich"))
                {
					trueshopper *= DataBase.Instance.shop_potionList["rich"].value;
                }
                else if(trueshopper > int.Parse(DataBase.Instance.gamedataList["shopper_maximum"]))
                {
                   trueshopper = int.Parse(DataBase.Instance.gamedataList["shopper_maximum"]);
                }

				// The goldcart bonus is added after the cap, so the final chance can go above
				// shopper_maximum.
				trueshopper += int.Parse(SaveLoadManager.Instance.GetSaveData("bunning_goldcart"));
            }

			if (randomNum < trueshopper)
            {
                // Only creates the bat here; it appears later through AppearBat, halfway through
                // the schedule or on the first infinity spawn pass.
                CreateBatObj();
            }
        } 

        if(DataBase.Instance.selectstage == "aibattle")
        {
            // Auto battles stop here, which also skips the per-gate counting and the asset release
            // at the end of Start.
            return;
        }

        if (DataBase.Instance.selectstage == "stage")
        {
            // Same formula as nowAllStage's field note; the value picks both the meta rows and,
            // through LoadHurdle, the hurdles.
            nowAllStage = SaveLoadManager.Instance.GetNowStage() + 60 * (SaveLoadManager.Instance.GetNowTema()-1);

            if (SaveLoadManager.Instance.GetSaveData("tutorial") == "0")
            {
                nowAllStage = 0;
            }

            // The schedule starts from the first entry of nowStageAsset.
            createNum = 0;
            //dataBase에서 파일가져옴
            t = (TextAsset)DataBase.Instance.nowStageAsset;
            
            text = t.ToString();
            googleSearch = Newtonsoft.Json.Linq.JObject.Parse(text);
            results = googleSearch["root"]["stageInfo"].Children().ToList();

            foreach (var item in results)
            {
                _tagSaveLoadManager temp = JsonConvert.DeserializeObject<_tagSaveLoadManager>(item.ToString());
                createInfo.Add((new CreateInfo(temp.number, temp.time, temp.row, temp.col)));
            }




            // Boss stage: loads the three boss pages and the ten event pages in addition to the
            // normal schedule. StartBossWave is invoked 0.1 seconds later, so it runs only after
            // the pool loop below has filled monsterList and levelInfo, which BossWave indexes.
            if (SaveLoadManager.Instance.GetNowStage() == Constants.BOSSSTAGE)
            {
                GameManager.Instance.sell_elemental.SetActive(false);
                obj_moncount.SetActive(false);


                //보스 4~6 만들기
                for(int i = 1; i<=3; i++)
                {
                    SetBossFile(i);
                }
                
                //보스 웨이브 범용
                for(int i = 0; i<10; i++)
                {

                    t = (TextAsset)DataBase.Instance.bossEventWaveAsset[i];

                    text = t.ToString();
                    googleSearch = Newtonsoft.Json.Linq.JObject.Parse(text);
                    results = googleSearch["root"]["stageInfo"].Children().ToList();

                    // Dictionary.Add throws if the key already exists; Start runs once per
                    // component, so keys 0 to 9 are added once.
                    BossEventWaveList.Add(i, new List<CreateInfo>());

                    foreach (var item in results)
                    {
                        _tagSaveLoadManager temp = JsonConvert.DeserializeObject<_tagSaveLoadManager>(item.ToString());

                        BossEventWaveList[i].Add((new CreateInfo(temp.number, temp.time, temp.row, temp.col)));

                    } // end foreach
                }


                Invoke("StartBossWave", 0.1f);
            }

            //현재 스테이지에 맞는 몬스터의 레벨을 받아오기
            for (int i = 0; i < DataBase.Instance.stageMetaNums[nowAllStage]; i++)
            {
                // Builds one pool per meta row "stage_i" for i below stageMetaNums. Each row gives
                // the prefab name, the pool size and the level used for every spawn of that type.
                tempObj1 = Resources.Load("Monster/" + DataBase.Instance.stageMetaList[nowAllStage + "_" + i].name) as GameObject;

                int poolCount = DataBase.Instance.stageMetaList[nowAllStage + "_" + i].pool;
                // levelInfo and monsterList share the key monNumber[name], and Add throws if two
                // meta rows map to the same key.
                levelInfo.Add(DataBase.Instance.monNumber[DataBase.Instance.stageMetaList[nowAllStage + "_" + i].name], DataBase.Instance.stageMetaList[nowAllStage + "_" + i].monsterlevel);

                GameObject[] poolObjs = new GameObject[poolCount];

                for (int j = 0; j < poolCount; j++)
                {
                    tempObj2 = (GameObject)Instantiate(tempObj1);
                    tempObj2.transform.parent = this.transform;
                    // Reparenting under this transform would otherwise change the clone's
                    // effective scale, so the prefab's local scale is restored.
                    tempObj2.transform.localScale = tempObj1.transform.localScale;
                    // OnceInit runs once per pooled object at creation; each later spawn only
                    // calls SetLevel and Init.
                    tempObj2.GetComponent<BaseMonster>().OnceInit();
                    poolObjs[j] = tempObj2;
                    // Clone names get an index suffix, for example name_0, name_1, and so on.
                    tempObj2.name = DataBase.Instance.stageMetaList[nowAllStage + "_" + i].name + "_" + j;
                    AllMonsterList.Add(tempObj2);
                }

                // The key matches the type values in the schedule, which is how the spawners find
                // the pool for an entry.
                monsterList.Add(DataBase.Instance.monNumber[DataBase.Instance.stageMetaList[nowAllStage + "_" + i].name], poolObjs);
            }

            LoadHurdle();
            // Hurdles are placed before the spawn coroutine starts.
            StartCoroutine("AppearMonster");

        }

        if (DataBase.Instance.selectstage == "daily")
        {
            // Daily data is keyed by "theme-day", so theme 3, day 2 gives "3-2" and meta rows
            // "3-2_0", "3-2_1", and so on.
            int trueTema = SaveLoadManager.Instance.GetDailyTema();
            int trueDaily = SaveLoadManager.Instance.GetDailyStage();

            string changeTema = trueTema + "-" + trueDaily;

            createNum = 0;
            //dataBase에서 파일가져옴
            t = (TextAsset)DataBase.Instance.nowStageAsset;

            text = t.ToString();
            googleSearch = Newtonsoft.Json.Linq.JObject.Parse(text);
            results = googleSearch["root"]["stageInfo"].Children().ToList();

            foreach (var item in results)
            {
                _tagSaveLoadManager temp = JsonConvert.DeserializeObject<_tagSaveLoadManager>(item.ToString());
                createInfo.Add((new CreateInfo(temp.number, temp.time, temp.row, temp.col)));
            }

            //현재 스테이지에 맞는 몬스터의 레벨을 받아오기
            for (int i = 0; i < DataBase.Instance.dailyMetaNums[changeTema]; i++)
            {
                // Same pool building as the stage branch, driven by dailyMetaList; daily runs load
                // no hurdles.
                tempObj1 = Resources.Load("Monster/" + DataBase.Instance.dailyMetaList[changeTema + "_" + i].name) as GameObject;

                int poolCount = DataBase.Instance.dailyMetaList[changeTema + "_" + i].pool;
                levelInfo.Add(DataBase.Instance.monNumber[DataBase.Instance.dailyMetaList[changeTema + "_" + i].name], DataBase.Instance.dailyMetaList[changeTema + "_" + i].monsterlevel);

                GameObject[] poolObjs = new GameObject[poolCount];

                for (int j = 0; j < poolCount; j++)
                {
                    tempObj2 = (GameObject)Instantiate(tempObj1);
                    tempObj2.transform.parent = this.transform;
                    tempObj2.transform.localScale = tempObj1.transform.localScale;
                    tempObj2.GetComponent<BaseMonster>().OnceInit();
                    poolObjs[j] = tempObj2;
                    tempObj2.name = DataBase.Instance.dailyMetaList[changeTema + "_" + i].name + "_" + j;
                    AllMonsterList.Add(tempObj2);
                }

                monsterList.Add(DataBase.Instance.monNumber[DataBase.Instance.dailyMetaList[changeTema + "_" + i].name], poolObjs);
            }

            StartCoroutine("AppearMonster");

        }

        if (DataBase.Instance.selectstage == "infinity")
        {
            // Infinity stage rows are keyed "stage_infinitytype". Every pool in this mode has 50
            // objects (cachenum), whatever the monster type.
            int selectstage = SaveLoadManager.Instance.GetInfinityStage();
            int cachenum = 50;

            List<string> namelist = new List<string>();


            infinity_maxwave = DataBase.Instance.infinity_stagelist[selectstage + "_" + SaveLoadManager.Instance.GetSaveData("infinitytype")].wave;
            infinity_nowwave = 0;


            // Rows are waves and columns are monster slots in the stage's monster order. More than
            // 5 monster types would index past the array.
            infinity_monsterwavecount = new int[infinity_maxwave, 5];

            foreach (string L in DataBase.Instance.infinity_stagelist[selectstage + "_" + SaveLoadManager.Instance.GetSaveData("infinitytype")].monster)
            {
                // One entry per monster type, with the table cooldown as time and row and col set
                // to 0, so the gate count later puts every infinity entry on track 0.
                createInfo.Add((new CreateInfo(DataBase.Instance.monNumber[L], DataBase.Instance.infinity_monster[L].cooltime, 0, 0)));
            }

            // specialnum is the index in the monster array of the type that receives specialtype;
            // a value of 5 also doubles that type's count.
            int specialnum = DataBase.Instance.infinity_stagelist[selectstage + "_" + SaveLoadManager.Instance.GetSaveData("infinitytype")].special_num;
            int specialtype = DataBase.Instance.infinity_stagelist[selectstage + "_" + SaveLoadManager.Instance.GetSaveData("infinitytype")].special_type;

            string specialString = string.Empty;

            //총 마릿수
            //wave로 나눠서 진행
            for (int i = 0; i <  DataBase.Instance.infinity_stagelist[selectstage + "_" + SaveLoadManager.Instance.GetSaveData("infinitytype")].monster.Length; i++)
            {
                string tempName = DataBase.Instance.infinity_stagelist[selectstage + "_" + SaveLoadManager.Instance.GetSaveData("infinitytype")].monster[i];


                //여기서 마릿수 할당
                if (i == specialnum)
                {
                    specialString = tempName;
                }

                // Integer division adds extra monsters per block of 5 stages; stage 12 with
                // infinity_addmonster 3 gives (12 / 5) * 3 = 6.
                int roundInt = (selectstage / 5) * int.Parse(DataBase.Instance.gamedataList["infinity_addmonster"]);
                int monCount = DataBase.Instance.infinity_monster[tempName].count + roundInt;

                if (i == specialnum && specialtype == 5)
                {
                    monCount *= 2;
                }
                // Add throws if the stage lists the same monster twice.
                infinityMonsterAppearCount.Add(DataBase.Instance.monNumber[tempName], monCount);

                //추가 몬스터를 불러와야하는지 체크
                if (!namelist.Contains(tempName))
                {
                    namelist.Add(tempName);
                }

                // Splits the count across waves, with any remainder going to the last wave; 10
                // monsters over 3 waves gives 3, 3 and 4. A wave count other than 1 to 3 leaves
                // every cell at 0.
                switch (infinity_maxwave)
                {
                    case 1:
                        infinity_monsterwavecount[0, i] = (monCount);
                        break;
                    case 2:
                        infinity_monsterwavecount[0, i] = (monCount / infinity_maxwave);
                        infinity_monsterwavecount[1, i] = (monCount / infinity_maxwave) + (monCount % infinity_maxwave);
                        break;
                    case 3:
                        infinity_monsterwavecount[0, i] = (monCount / infinity_maxwave);
                        infinity_monsterwavecount[1, i] = (monCount / infinity_maxwave);
                        infinity_monsterwavecount[2, i] = (monCount / infinity_maxwave) + (monCount % infinity_maxwave);
                        break;

                }

                // Some types also need pools for other monster types that have no schedule entry
                // of their own, so those names are added to namelist and get pools below.
                switch (tempName)
                {
                    case "monster_ghostmother":
                        if (!namelist.Contains("monster_ghostbaby"))
                        {
                            namelist.Add("monster_ghostbaby");
                        }
                        break;
                    case "monster_goblinwarrior":
                        if (!namelist.Contains("monster_goblinbomber"))
                        {
                            namelist.Add("monster_goblinbomber");
                        }
                        break;
                    case "monster_gabbywarrior":
                        if (!namelist.Contains("monster_gabbybig"))
                        {
                            namelist.Add("monster_gabbybig");
                        }
                        break;
                    case "monster_reapermagic":
                        if (!namelist.Contains("monster_skeletonhead"))
                        {
                            namelist.Add("monster_skeletonhead");
                        }
                        if (!namelist.Contains("monster_grave"))
                        {
                            namelist.Add("monster_grave");
                        }
                        break;
                    case "monster_skeletonarcher":
                    case "monster_skeletonwarrior":
                    case "monster_skeletonhead":
                        if (!namelist.Contains("monster_skeletonhead"))
                        {
                            namelist.Add("monster_skeletonhead");
                        }
                        if (!namelist.Contains("monster_grave"))
                        {
                            namelist.Add("monster_grave");
                        }
                        break;

                }



            }


            //몹리스트 추가
            for (int i = 0; i < namelist.Count; i++)
            {
                // Builds a 50-object pool for each name, including the extra types added above.
                string tempName = namelist[i];

                //현재 스테이지에 맞는 몬스터의 레벨을 받아오기

                tempObj1 = Resources.Load("Monster/" + tempName) as GameObject;

                GameObject[] poolObjs = new GameObject[cachenum];

                for (int j = 0; j < cachenum; j++)
                {
                    tempObj2 = (GameObject)Instantiate(tempObj1);
                    tempObj2.transform.parent = this.transform;
                    tempObj2.transform.localScale = tempObj1.transform.localScale;
                    tempObj2.GetComponent<BaseMonster>().OnceInit();

                    //for spacial monster
                    if (specialString == tempName)
                    {
                        tempObj2.GetComponent<BaseMonster>().SetInfinitySpecial(specialtype);

                    }
                    else
                        tempObj2.GetComponent<BaseMonster>().SetInfinitySpecial(-1);


                    poolObjs[j] = tempObj2;
                    tempObj2.name = tempName + "_" + j;
                    AllMonsterList.Add(tempObj2);
                }

                monsterList.Add(DataBase.Instance.monNumber[tempName], poolObjs);
            }

           

            // Infinity hurdles depend on the stage's maplength rather than on hurdleList.
            LoadInfinityHurdle();
            StartCoroutine("AppearInfinityMonster");
        }


        for (int i = 0; i < createInfo.Count; i++)
        {
            // Counts schedule entries per gate: row 7 gives 7 / 3 = track 2. Rows must stay in 0
            // to 11 to fit the four counters.
            gateMonCount[createInfo[i].row / 3]++;
        }


        //몹들 다 불러왔으니 언로드
        for (int i = 0; i < DataBase.Instance.monsterAssetNameList.Count; i++)
        {
            // With every pool built, the monster asset names listed in monsterAssetNameList are
            // dropped from DataBase.gameCollect and the key is set to null.
            DataBase.Instance.gameCollect.Remove(DataBase.Instance.monsterAssetNameList[i]);
            DataBase.Instance.gameCollect[DataBase.Instance.monsterAssetNameList[i]] = null;
        }
    }

    /// <summary>
    /// Stops the coroutines on every live monster script; it does not deactivate the monsters or
    /// remove them from the lists.
    /// </summary>
    public void AllStop()
    {
        for(int i = 0; i < AliveMonsterScriptList.Count; i++)
        {
            AliveMonsterScriptList[i].StopAllCoroutines();
        }
    }

    /// <summary>
    /// Counts consecutive hurdle keys "stage_0", "stage_1", and so on until the first missing
    /// index, then creates that many hurdles. With keys 65_0, 65_1 and 65_3, only two are made.
    /// </summary>
    private void LoadHurdle()
    {
        int trueTema = SaveLoadManager.Instance.GetNowTema();
        // Same stage formula as nowAllStage, but without the tutorial override.
        int trueStage = SaveLoadManager.Instance.GetNowStage() + ((trueTema - 1) * 60);
        int i = 0;

        while (true)
        {
            if (DataBase.Instance.hurdleList.ContainsKey(trueStage + "_" + i))
            {
                i++;
            }
            else
                break;
        }

        for (int j = 0; j < i; j++)
        {
            tempObj1 = Resources.Load("Hurdle/" + DataBase.Instance.hurdleList[trueStage + "_" + j].name) as GameObject;
            tempObj2 = (GameObject)Instantiate(tempObj1);
            tempObj2.transform.parent = root_hurdle;
            tempObj2.transform.localScale = tempObj1.transform.localScale;
            // Each hurdle gets its own row, column, name and its index in the sequence.
            tempObj2.GetComponent<Hurdle>().Init(DataBase.Instance.hurdleList[trueStage + "_" + j].row, DataBase.Instance.hurdleList[trueStage + "_" + j].col, DataBase.Instance.hurdleList[trueStage + "_" + j].name, j);
            tempObj2.name = DataBase.Instance.hurdleList[trueStage + "_" + j].name;
        }

    }

    /// <summary>
    /// Places three hurdles of the stage's hurdle type at positions taken from one randomly chosen
    /// row of a ten-row table. maplength 2 and 3 each have a table; any other value places no
    /// hurdles.
    /// </summary>
    private void LoadInfinityHurdle()
    {
        int trueStage = SaveLoadManager.Instance.GetInfinityStage();
        int difficulty = int.Parse( SaveLoadManager.Instance.GetSaveData("infinitytype"));

        string hurdle = DataBase.Instance.infinity_stagelist[trueStage +"_" + difficulty].hurdle_type;

        int mapInfo = DataBase.Instance.infinity_stagelist[trueStage + "_" + difficulty].maplength;

        int[,] locationInfo = null;
        if(mapInfo == 2)
        {
            locationInfo = new int[,]
            {
                {448, 846, 1120},
                {448, 846, 1393},
                {448, 846, 1792},
                {448, 1120, 1393},
                {448, 1120, 1792},
                {448, 1393, 1792},
                {846, 1120, 1393},
                {846, 1120, 1792},
                {846, 1393, 1792},
                {1120, 1393, 1792},


            };
        }
        else if (mapInfo == 3)
        {
            locationInfo = new int[,]
            {
                {640, 1166, 1600},
                {640, 1166, 2033},
                {640, 1166, 2560},
                {640, 1600, 2560},
                {640, 1600, 2033},
                {640, 2033, 2560},
                {1166, 1600, 2033},
                {1166, 1600, 2560},
                {1166, 2033, 2560},
                {1600, 2033, 2560},


            };
        }

        // Integer Range gives 0 to 9, one of the ten rows.
        int ramdomNum = UnityEngine.Random.Range(0, 10);

        if(locationInfo!= null)
        {
            for (int i = 0; i< 3; i++)
            {
                tempObj1 = Resources.Load("Hurdle/" + hurdle) as GameObject;
                tempObj2 = (GameObject)Instantiate(tempObj1);
                tempObj2.transform.parent = root_hurdle;
                tempObj2.transform.localScale = tempObj1.transform.localScale;
                // Each hurdle gets one of the chosen row's three positions, its index 0 to 2, and
                // the two attribute values from infinity_hurdle.
                tempObj2.GetComponent<Hurdle>().Init_infinity(locationInfo[ramdomNum,i], hurdle, i, DataBase.Instance.infinity_hurdle[hurdle].attri1, DataBase.Instance.infinity_hurdle[hurdle].attri2);
                tempObj2.name = hurdle;
            }
        }
    }

    void OnDestroy()
    {
        // Clearing the static cache makes Instance search the next scene instead of returning this
        // destroyed component.
        instance = null;
        AllMonsterList.Clear();
        AliveMonsterList.Clear();
        AliveMonsterScriptList.Clear();
        createInfo.Clear();
        levelInfo.Clear();
        monsterList.Clear();
        BossPage1.Clear();
        BossPage2.Clear();
        BossPage3.Clear();

    }

    /// <summary>
    /// Returns up to five alive monster positions, nearest first. Each position's y is raised by
    /// the monster's move root y before sorting. With 7 alive monsters it returns 5, with 3 it
    /// returns 3, and with none it returns an empty array.
    /// </summary>
    public Vector3[] SortMonsterDistance(Vector3 pos, int allnum)
    {
        Vector3[] sortmons = new Vector3[AliveMonsterList.Count];

        for(int i = 0; i < AliveMonsterList.Count; i++)
        {
            sortmons[i] = AliveMonsterList[i].transform.localPosition;
            // Reads AliveMonsterScriptList at the same index, which depends on the two lists
            // staying in step.
            sortmons[i].y += AliveMonsterScriptList[i].moveRootTrans.localPosition.y;
        }

        
        for (int i = 1; i < sortmons.Length; i++)
        {
            Vector3 key = sortmons[i];
            int j = i - 1;

            // Insertion sort by distance to pos. The strict greater-than leaves equal distances in
            // their original list order.
            while ((j >= 0) && Vector3.Distance(pos, sortmons[j]) > Vector3.Distance(pos, key))
            {
                sortmons[j + 1] = sortmons[j];
                j--;
            }
            sortmons[j + 1] = key;
        }

        int returnnum = 0;

        if (AliveMonsterList.Count >= 5)
        {
            returnnum = 5;
        }
        else
            returnnum = AliveMonsterList.Count;

        Vector3[] realreturn = new Vector3[returnnum];
        for (int i = 0; i < returnnum; i++)
        {
            realreturn[i] = sortmons[i];
        }

        return realreturn;
    }

    /// <summary>
    /// Spawns one monster of the type that monNumber maps name to, at the given row and column with
    /// the given level. It takes the first inactive pool entry, activates it, sets the level before
    /// Init, positions it and adds it to the three alive lists. It returns null if the game has
    /// ended or every pooled object of that type is already active.
    /// </summary>
    public BaseUnit CreateMonster(string name, int row, int col, int level)
    {
        if (GameManager.Instance.GetGameEnd())
        {
            return null;
        }
        // Throws KeyNotFoundException if name is not in monNumber or no pool was built for the
        // mapped type.
        string EngName = DataBase.Instance.monNumber[name];

        for (int i = 0; i < monsterList[EngName].Length; i++)
        {
            if (!monsterList[EngName][i].activeSelf)
            {
                monsterList[EngName][i].SetActive(true);
                //개체를 선택하고 초기화
                monsterList[EngName][i].GetComponent<BaseMonster>().SetLevel(level);
                monsterList[EngName][i].GetComponent<BaseMonster>().Init();
                monsterList[EngName][i].GetComponent<BaseMonster>().SetPositionNow(row, col);
                
                AliveMonsterList.Add(monsterList[EngName][i]);
                AliveMonsterScriptList.Add(monsterList[EngName][i].GetComponent<BaseMonster>());
                AliveMonsterTransformList.Add(monsterList[EngName][i].transform);

                return monsterList[EngName][i].GetComponent<BaseUnit>();
            }
        }

        return null;
    }

    /// <summary>
    /// Same pool search as the row and column overload, but positioned from a world point and row
    /// with reservDead passed to SetPositionNow. When the pool is full it does nothing and reports
    /// nothing.
    /// </summary>
    public void CreateMonster(string name, Vector3 pos, int row, bool reservDead, int level)
    {
        if (GameManager.Instance.GetGameEnd())
        {
            return;
        }
        string EngName = DataBase.Instance.monNumber[name];
        for (int i = 0; i < monsterList[EngName].Length; i++)
        {
            if (!monsterList[EngName][i].activeSelf)
            {
                monsterList[EngName][i].SetActive(true);
                //개체를 선택하고 초기화
                monsterList[EngName][i].GetComponent<BaseMonster>().SetLevel(level);
                monsterList[EngName][i].GetComponent<BaseMonster>().Init();
                monsterList[EngName][i].GetComponent<BaseMonster>().SetPositionNow(pos, row, reservDead);
                AliveMonsterList.Add(monsterList[EngName][i]);
                AliveMonsterScriptList.Add(monsterList[EngName][i].GetComponent<BaseMonster>());
                AliveMonsterTransformList.Add(monsterList[EngName][i].transform);
                break;
            }
        }
    }

    /// <summary>
    /// Variant that passes a point together with a row and column to SetPositionNow; like the
    /// others, it does nothing when the game has ended or the pool is full.
    /// </summary>
    public void CreateMonster(string name, Vector3 pos, int row, int col, int level)
    {
        if (GameManager.Instance.GetGameEnd())
        {
            return;
        }
        string EngName = DataBase.Instance.monNumber[name];
        for (int i = 0; i < monsterList[EngName].Length; i++)
        {
            if (!monsterList[EngName][i].activeSelf)
            {
                monsterList[EngName][i].SetActive(true);
                //개체를 선택하고 초기화
                monsterList[EngName][i].GetComponent<BaseMonster>().SetLevel(level);
                monsterList[EngName][i].GetComponent<BaseMonster>().Init();
                monsterList[EngName][i].GetComponent<BaseMonster>().SetPositionNow(pos, row, col);
                AliveMonsterList.Add(monsterList[EngName][i]);
                AliveMonsterScriptList.Add(monsterList[EngName][i].GetComponent<BaseMonster>());
                AliveMonsterTransformList.Add(monsterList[EngName][i].transform);
                break;
            }
        }
    }

    /// <summary>
    /// Variant that gives SetPositionNow both a start cell and a target cell.
    /// </summary>
    public void CreateMonster(string name, int thisrow, int thiscol, int targetrow, int targetcol, int level)
    {
        if (GameManager.Instance.GetGameEnd())
        {
            return;
        }
        string EngName = DataBase.Instance.monNumber[name];
        for (int i = 0; i < monsterList[EngName].Length; i++)
        {
            if (!monsterList[EngName][i].activeSelf)
            {
                monsterList[EngName][i].SetActive(true);
                //개체를 선택하고 초기화
                monsterList[EngName][i].GetComponent<BaseMonster>().SetLevel(level);
                monsterList[EngName][i].GetComponent<BaseMonster>().Init();
                monsterList[EngName][i].GetComponent<BaseMonster>().SetPositionNow(thisrow, thiscol, targetrow, targetcol);
                AliveMonsterList.Add(monsterList[EngName][i]);
                AliveMonsterScriptList.Add(monsterList[EngName][i].GetComponent<BaseMonster>());
                AliveMonsterTransformList.Add(monsterList[EngName][i].transform);
                break;
            }
        }
    }



    /// <summary>
    /// The bat is never added to the alive lists, so for the bat the method only deactivates it.
    /// Any other object is recorded as GameManager.lastMon and removed from all three alive lists;
    /// this method does not deactivate it. Removing an object that is not in a list does nothing.
    /// </summary>
    public void DeadMonster(GameObject g)
    {
        if (g == batObj)
        {
            batObj.SetActive(false);
        }
        else
        {
            GameManager.Instance.lastMon = g;
            //내가 죽은걸 알린 후
            AliveMonsterScriptList.Remove(g.GetComponent<BaseMonster>());
            AliveMonsterTransformList.Remove(g.transform);
            AliveMonsterList.Remove(g);
        }
    }

    /// <summary>
    /// Scratch state shared by the search methods and the spawn retry code; each search call
    /// overwrites dis, nearPos and tempdis.
    /// </summary>
    private CreateInfo tempInfo;
    private float dis;
    private Vector3 nearPos;
    private float tempdis;

    /// <summary>
    /// Remaining count = scheduled entries - entries already spawned - unspawned entries on
    /// destroyed gates. For example, 40 entries with 12 spawned and a destroyed gate still holding
    /// 5 gives 23. Only unspawned entries are subtracted, because AppearMonster lowers gateMonCount
    /// on each spawn.
    /// </summary>
    public void SetMonsterCount()
    {
        nowMonCount = createInfo.Count - realAppearNum;
        if (!GameManager.Instance.gatelife[0])
        {
            nowMonCount -= gateMonCount[0];
        }
        if (!GameManager.Instance.gatelife[1])
        {
            nowMonCount -= gateMonCount[1];
        }
        if (!GameManager.Instance.gatelife[2])
        {
            nowMonCount -= gateMonCount[2];
        }

        if (!GameManager.Instance.gatelife[3])
        {
            nowMonCount -= gateMonCount[3];
        }


        label_moncount.text = nowMonCount.ToString();
    }

    /// <summary>
    /// Needs batObj to exist, which every caller checks first. The bat spawns at level 1 in a
    /// random row from 3 to 11 (integer Range excludes 12) at column 0.
    /// </summary>
    public void AppearBat()
    {
        batObj.SetActive(true);
        batObj.GetComponent<BaseMonster>().SetLevel(1);
        batObj.GetComponent<BaseMonster>().Init();
        batObj.GetComponent<BaseMonster>().SetPosition(UnityEngine.Random.Range(3, 12), 0);
    }

    /// <summary>
    /// Infinity spawner. Each pass spawns every type whose cooldown has elapsed and whose counts
    /// for the current wave and for the run are both above 0. A wave ends when all five slots reach
    /// 0, and the next wave starts only once few enough monsters are alive. After the last wave it
    /// switches to the same end-of-battle loop as AppearMonster.
    /// </summary>
    IEnumerator AppearInfinityMonster()
    {
        realAppearNum = 0;
        float[] infinityCooltime = new float[createInfo.Count];

        for(int i = 0; i < createInfo.Count; i++)
        {
            // Every cooldown starts 100 seconds in the past, so each type can spawn on the first
            // pass.
            infinityCooltime[i] = Time.time - 100;
        }

        bool finishwave = true;

        for (; ; )
        {
            if (GameManager.Instance.GetGameEnd())
            {
                break;
            }

            if (GameManager.Instance.readying || !GameManager.Instance.monappear)
            {
                yield return new WaitForSeconds(0.1f);
            }

            else
            {

                //몬스터가 이번 웨이브에 몇마리 할당되어있는지 받아옴

                finishwave = true;

                // Reaching the wave limit ends spawning and moves on to the end-of-battle loop
                // below.
                if (infinity_nowwave >= infinity_maxwave)
                {
                    break;
                }

                //웨이브에 할당된 몬스터 수(목표치)가 0인지 확인
                for(int i = 0; i<5; i++)
                {
                    // Any slot still above 0 in the current wave keeps the wave running.
                    if (infinity_monsterwavecount[infinity_nowwave, i] > 0)
                    {
                        finishwave = false;
                        break;
                    }
                }


                if (finishwave)
                {
                    //몬스터가 다 죽었으면 wave 추가
                    if (AliveMonsterList.Count > int.Parse(DataBase.Instance.gamedataList["infinity_wavecount"]))
                    {
                        // The next wave waits while more than infinity_wavecount monsters are
                        // alive; with a limit of 3, five alive monsters keep it waiting and three
                        // let it advance.
                        yield return new WaitForSeconds(0.1f);
                        continue;
                    }

                    infinity_nowwave++;
                    continue;
                }
                else
                {
                    //각 몬스터별 wave대로 적재
                    //총합이 0보다 크면 진행,
                    //총합이 0이면 웨이브 추가하거나 몬스터 몰살처리인지 체크 > 리스트의 몬스터 리스트가 0인지체크

                    if (!infinitybat)
                    {
                        // The bat appears on the first pass that has something to spawn, and only
                        // if it was created in Start.
                        if (batObj != null)
                        {
                            infinitybat = true;
                            AppearBat();
                        }
                    }

                    for (int i = 0; i < createInfo.Count; i++)
                    {
                        // A type with nothing left for the run is skipped, even if its wave slot
                        // is above 0.
                        if(infinityMonsterAppearCount[createInfo[i].type] <= 0)
                        {
                            continue;
                        }


                        // Slot i matches createInfo entry i because both follow the stage's
                        // monster array order.
                        if (infinity_monsterwavecount[infinity_nowwave, (i)] <= 0)
                        {
                            continue;
                        }

                        // createInfo.time holds the type's cooldown here rather than a delay
                        // before one entry.
                        if (Time.time - infinityCooltime[i] >= createInfo[i].time)
                        {
                            for (int j = 0; j < monsterList[createInfo[i].type].Length; j++)
                            {
                                if (!monsterList[createInfo[i].type][j].activeSelf)
                                {
                                    // Infinity monsters always spawn at level 30 at row 0, column
                                    // 0; levelInfo is not filled in this mode.
                                    monsterList[createInfo[i].type][j].SetActive(true);
                                    //개체를 선택하고 초기화
                                    monsterList[createInfo[i].type][j].GetComponent<BaseMonster>().SetLevel(30);
                                    monsterList[createInfo[i].type][j].GetComponent<BaseMonster>().Init();
                                    monsterList[createInfo[i].type][j].GetComponent<BaseMonster>().SetPosition(0, 0);
                                    AliveMonsterList.Add(monsterList[createInfo[i].type][j]);
                                    AliveMonsterScriptList.Add(monsterList[createInfo[i].type][j].GetComponent<BaseMonster>());
                                    AliveMonsterTransformList.Add(monsterList[createInfo[i].type][j].transform);
                                    // The cooldown restarts only when a spawn happens, so a full
                                    // pool means the type tries again on the next pass.
                                    infinityCooltime[i] = Time.time;
                                    infinityMonsterAppearCount[createInfo[i].type]--;
                                    infinity_monsterwavecount[infinity_nowwave, i]--;
                                    break;
                                }
                            }
                        }
                    }



                }


                // Passes run every 0.5 seconds, so a cooldown shorter than that still allows only
                // one spawn per pass.
                yield return new WaitForSeconds(0.5f);
            }
        }

        //몬스터들 숫자 체크
        for (; ; )
        {
            //몬스터 하나남음?
            if (AliveMonsterList.Count == 1)
            {
                // The last remaining monster gets its nalast flag set on every check while it is
                // alone.
                AliveMonsterList[0].GetComponent<BaseUnit>().nalast = true;
            }

            //다 굶음? 0이면 결과창
            else if (AliveMonsterList.Count == 0)
            {

                // The win is declared only if the list is still empty 0.5 seconds later; a spawn
                // during that wait keeps the loop going.
                yield return new WaitForSeconds(0.5f);

                if (AliveMonsterList.Count == 0)
                {
                    GameManager.Instance.SetWin(0);
                    GameManager.Instance.StartCoroutine(GameManager.Instance.OpenResult(0));
                    break;
                }
            }

            yield return new WaitForSeconds(0.3f);
        }

    }

    /// <summary>
    /// Walks createInfo in order. An entry on a destroyed gate is skipped; any other entry waits
    /// its time, checks the gate again, then takes the first free pool object at the level from
    /// levelInfo. If every pooled object of that type is active, the entry's delay drops to 0.2
    /// seconds and the same entry is tried again. After the last entry it runs the end-of-battle
    /// loop.
    /// </summary>
    IEnumerator AppearMonster()
    {
        realAppearNum = 0;
        while (createNum < createInfo.Count)
        {
            if(GameManager.Instance.GetGameEnd())
            {
                break;
            }
            //이전 몬스터 배치에서 게임중지되었을 때 유지
            if (GameManager.Instance.readying || !GameManager.Instance.monappear)
            {
                //readty가 false가 되었거나 게임이 시작됨(스킬 사용)
                //몬스터 젠 타이머 정지.
                //intro로 가면 비활성화 되어있으니 걱정마셈
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                // The tutorial counter goes down once on every unpaused pass, including passes
                // that skip or retry an entry; when it reaches 0, spawning pauses through
                // monappear.
                GameManager.Instance.tuto_monCount--;

                if (GameManager.Instance.tuto_monCount == 0)
                    GameManager.Instance.monappear = false;

                // Row / 3 picks the gate; rows 0 to 2 are gate 0 and rows 9 to 11 are gate 3.
                temptrack = createInfo[createNum].row / 3;

                //트랙이 없다면 그냥 넘김
                if (!GameManager.Instance.gatelife[temptrack])
                {
                    createNum++;
                }

                else
                {

                    // The delay runs before this entry spawns, so it is measured from the previous
                    // pass rather than from the start of the battle.
                    yield return new WaitForSeconds(createInfo[createNum].time);

                    //만약 그 시간에 violet 소환되어서gatelife가 false가 되서 몬스터가 안만들어지는거면 건너뜀
                    if (!GameManager.Instance.gatelife[temptrack])
                    {
                        //다음 웨이브로 바로 이동하기

                        createNum++;
                        continue;
                    }

                    monCreate = false;

                    for (int i = 0; i < monsterList[createInfo[createNum].type].Length; i++)
                    {
                        if (!monsterList[createInfo[createNum].type][i].activeSelf)
                        {
                            monsterList[createInfo[createNum].type][i].SetActive(true);
                            //개체를 선택하고 초기화
                            monsterList[createInfo[createNum].type][i].GetComponent<BaseMonster>().SetLevel(levelInfo[createInfo[createNum].type]);
                            monsterList[createInfo[createNum].type][i].GetComponent<BaseMonster>().Init();
                            monsterList[createInfo[createNum].type][i].GetComponent<BaseMonster>().SetPosition(createInfo[createNum].row, createInfo[createNum].col);
                            AliveMonsterList.Add(monsterList[createInfo[createNum].type][i]);
                            AliveMonsterScriptList.Add(monsterList[createInfo[createNum].type][i].GetComponent<BaseMonster>());
                            AliveMonsterTransformList.Add(monsterList[createInfo[createNum].type][i].transform);

                            // Lowering the gate's unspawned count keeps SetMonsterCount from
                            // subtracting this entry twice.
                            gateMonCount[createInfo[createNum].row / 3]--;
                            createNum++;
                            realAppearNum++;

                            SetMonsterCount();
                            //해당 웨이브에 트랙이 멈춰져있지 않기에
                            //몬스터 생성에 대한 무언가를 진행했기 때문에 체크
                            monCreate = true;
                            break;
                        }
                    }
                    //만약 다 돌았는데도 어딘가에서 막혀있으면 시간을 흐르게
                    if (!monCreate)
                    {
                        // The struct is copied, changed and written back, because changing a List
                        // element's field directly does not compile.
                        tempInfo = createInfo[createNum];
                        tempInfo.time = 0.2f;
                        createInfo[createNum] = tempInfo;
                    }
                    // Leaves the loop right after the last entry spawns, skipping the bat check
                    // for that pass.
                    if (createNum == createInfo.Count)
                    {
                        break;
                    }

                }

                //박쥐 생성 chance
                if (createNum == createInfo.Count / 2)
                {
                    if (batObj != null)
                    {
                        AppearBat();
                    }
                }
            }
        }

        //경기가 끝난 경우 

        //몬스터 게시판
        for (; ; )
        {
            //몬스터 하나남음?
            if (AliveMonsterList.Count == 1)
            {
                AliveMonsterList[0].GetComponent<BaseUnit>().nalast = true;
            }

            //다 굶음? 0이면 결과창
            else if (AliveMonsterList.Count == 0)
            {

                yield return new WaitForSeconds(0.5f);

                if (AliveMonsterList.Count == 0)
                {
                    GameManager.Instance.SetWin(0);
                    GameManager.Instance.StartCoroutine(GameManager.Instance.OpenResult(0));
                    break;
                }
            }

            yield return new WaitForSeconds(0.3f);
        }


    }

    void Update()
    {


    }

    #region boss

    /// <summary>
    /// Each flag is true while its wave coroutine runs, so a second start request waits instead of
    /// running a second copy.
    /// </summary>
    private bool isBossWaving = false;
    private bool isBossEventWaving = false;

    /// <summary>
    /// Chooses the boss page from the HP ratio: above 0.7 page 1, above 0.3 page 2, otherwise page
    /// 3. For example, 500 of 1000 HP gives 0.5 and page 2. While a wave is still running it checks
    /// again every 0.1 seconds.
    /// </summary>
    void StartBossWave()
    {
        if (GameManager.Instance.GetGameEnd())
        {
            return;
        }

        if (!isBossWaving)
        {


            //보스가 가진 hp percent에 따라 웨이브 소환을 선택
            if (GameManager.Instance.bossMonster.hp / GameManager.Instance.bossMonster.maxhp > 0.7f)
            {
                pageCount = 1;

                nowBossPage = BossPage1;
            }

            else if (GameManager.Instance.bossMonster.hp / GameManager.Instance.bossMonster.maxhp > 0.3f)
            {
                pageCount = 2;

                nowBossPage = BossPage2;
            }

            else if (GameManager.Instance.bossMonster.hp / GameManager.Instance.bossMonster.maxhp <= 0.3f)
            {

                pageCount = 3;

                nowBossPage = BossPage3;
            }

            else
            {

                // Reached only when none of the three comparisons holds, and then page 1 is used.
                pageCount = 1;

                nowBossPage = BossPage1;
            }

            StartCoroutine("BossWave");
        }
        else
            Invoke("StartBossWave", 0.1f);
    }

    /// <summary>
    /// Spawns the chosen page in order, using the same skip, wait and retry rules as AppearMonster,
    /// but it updates neither the gate counts nor the count label. When the page is done, the next
    /// page choice is scheduled 20 seconds later.
    /// </summary>
    IEnumerator BossWave()
    {
        //웨이브 소환이 끝날 때까지 wave가 정지

        isBossWaving = true;

        bosswaveNum = 0;
        while (bosswaveNum < nowBossPage.Count)
        {

            //if game over 
            if (GameManager.Instance.GetGameEnd())
            {
                break;
            }
            //이전 몬스터 배치에서 게임중지되었을 때 유지
            if (GameManager.Instance.readying || !GameManager.Instance.monappear)
            {
                //readty가 false가 되었거나 게임이 시작됨(스킬 사용)
                //몬스터 젠 타이머 정지.
                //intro로 가면 비활성화 되어있으니 걱정마셈
                yield return new WaitForSeconds(0.1f);
            }
            else
            {




                temptrack = nowBossPage[bosswaveNum].row / 3;

                //트랙이 없다면 그냥 넘김
                if (!GameManager.Instance.gatelife[temptrack])
                {
                    bosswaveNum += 1;
                }

                else
                {

                    yield return new WaitForSeconds(nowBossPage[bosswaveNum].time);

                    //만약 그 시간에 violet 소환되어서gatelife가 false가 되서 몬스터가 안만들어지는거면 건너뜀
                    if (!GameManager.Instance.gatelife[temptrack])
                    {
                        //다음 웨이브로 바로 이동하기

                        bosswaveNum += 1;
                        continue;
                    }

                    //몬스터가 등록되었는지 체크
                    waveCreate = false;



                    //몬스터를 이미 다 등록했으므로 웨이브 종료
                    if (bosswaveNum >= nowBossPage.Count)
                    {
                        break;
                    }


                    for (int i = 0; i < monsterList[nowBossPage[bosswaveNum].type].Length; i++)
                    {
                        if (!monsterList[nowBossPage[bosswaveNum].type][i].activeSelf)
                        {
                            monsterList[nowBossPage[bosswaveNum].type][i].SetActive(true);
                            //개체를 선택하고 초기화
                            monsterList[nowBossPage[bosswaveNum].type][i].GetComponent<BaseMonster>().SetLevel(levelInfo[nowBossPage[bosswaveNum].type]);
                            monsterList[nowBossPage[bosswaveNum].type][i].GetComponent<BaseMonster>().Init();
                            monsterList[nowBossPage[bosswaveNum].type][i].GetComponent<BaseMonster>().SetPosition(nowBossPage[bosswaveNum].row, nowBossPage[bosswaveNum].col);
                            AliveMonsterList.Add(monsterList[nowBossPage[bosswaveNum].type][i]);
                            AliveMonsterScriptList.Add(monsterList[nowBossPage[bosswaveNum].type][i].GetComponent<BaseMonster>());
                            AliveMonsterTransformList.Add(monsterList[nowBossPage[bosswaveNum].type][i].transform);

                            waveAliveMonsterList.Add(monsterList[nowBossPage[bosswaveNum].type][i]);

                            bosswaveNum++;

                            //해당 웨이브에 트랙이 멈춰져있지 않기에
                            //몬스터 생성에 대한 무언가를 진행했기 때문에 체크
                            waveCreate = true;
                            break;
                        }
                    }
                    //만약 다 돌았는데도 어딘가에서 막혀있으면 시간을 흐르게
                    if (!waveCreate)
                    {
                        // Because nowBossPage is the page list itself, the shortened 0.2 second
                        // delay stays in that entry whenever the page runs again.
                        tempInfo = nowBossPage[bosswaveNum];
                        tempInfo.time = 0.2f;
                        nowBossPage[bosswaveNum] = tempInfo;
                    }

                    //몬스터 생성이 다 끝난경우
                    if (bosswaveNum >= nowBossPage.Count)
                    {
                        break;
                    }
                }

            }
        }

        // The 20-second timer starts when spawning ends, not when the page's monsters are killed.
        Invoke("StartBossWave", 20f);
        isBossWaving = false;


    }







    /// <summary>
    /// Moves to the next of the ten event pages, wrapping from 9 back to 0, and runs it; if an
    /// event wave is still running, it checks again every 0.1 seconds.
    /// </summary>
    void StartBossEventWave()
    {
        if (GameManager.Instance.GetGameEnd())
        {
            return;
        }
        if (!isBossEventWaving)
        {
            bossEventPageNum++;
            if (bossEventPageNum >= 10)
            {
                bossEventPageNum = 0;
            }
            StartCoroutine("BossEventWave");
        }
        else
            Invoke("StartBossEventWave", 0.1f);
    }

    /// <summary>
    /// Runs one event page with the same skip, wait and retry rules as BossWave, then schedules the
    /// next page 60 seconds later.
    /// </summary>
    IEnumerator BossEventWave()
    {
        //웨이브 소환이 끝날 때까지 wave가 정지

        isBossEventWaving = true;

        bosseventwaveNum = 0;
        while (bosseventwaveNum < BossEventWaveList[bossEventPageNum].Count)
        {
            //if game over 
            if (GameManager.Instance.GetGameEnd())
            {
                break;
            }
            //이전 몬스터 배치에서 게임중지되었을 때 유지
            if (GameManager.Instance.readying || !GameManager.Instance.monappear)
            {
                //readty가 false가 되었거나 게임이 시작됨(스킬 사용)
                //몬스터 젠 타이머 정지.
                //intro로 가면 비활성화 되어있으니 걱정마셈
                yield return new WaitForSeconds(0.1f);
            }
            else
            {




                temptrack = BossEventWaveList[bossEventPageNum][bosseventwaveNum].row / 3;

                //트랙이 없다면 그냥 넘김
                if (!GameManager.Instance.gatelife[temptrack])
                {
                    bosseventwaveNum += 1;
                }

                else
                {

                    yield return new WaitForSeconds(BossEventWaveList[bossEventPageNum][bosseventwaveNum].time);

                    //만약 그 시간에 violet 소환되어서gatelife가 false가 되서 몬스터가 안만들어지는거면 건너뜀
                    if (!GameManager.Instance.gatelife[temptrack])
                    {
                        //다음 웨이브로 바로 이동하기

                        bosseventwaveNum += 1;
                        continue;
                    }

                    //몬스터가 등록되었는지 체크
                    waveCreate = false;



                    //몬스터를 이미 다 등록했으므로 웨이브 종료
                    if (bosseventwaveNum >= BossEventWaveList[bossEventPageNum].Count)
                    {
                        break;
                    }


                    for (int i = 0; i < monsterList[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type].Length; i++)
                    {
                        if (!monsterList[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type][i].activeSelf)
                        {
                            monsterList[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type][i].SetActive(true);
                            //개체를 선택하고 초기화
                            monsterList[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type][i].GetComponent<BaseMonster>().SetLevel(levelInfo[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type]);
                            monsterList[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type][i].GetComponent<BaseMonster>().Init();
                            monsterList[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type][i].GetComponent<BaseMonster>().SetPosition(BossEventWaveList[bossEventPageNum][bosseventwaveNum].row, BossEventWaveList[bossEventPageNum][bosseventwaveNum].col);
                            AliveMonsterList.Add(monsterList[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type][i]);
                            AliveMonsterScriptList.Add(monsterList[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type][i].GetComponent<BaseMonster>());
                            AliveMonsterTransformList.Add(monsterList[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type][i].transform);

                            waveAliveMonsterList.Add(monsterList[BossEventWaveList[bossEventPageNum][bosseventwaveNum].type][i]);

                            bosseventwaveNum++;

                            //해당 웨이브에 트랙이 멈춰져있지 않기에
                            //몬스터 생성에 대한 무언가를 진행했기 때문에 체크
                            waveCreate = true;
                            break;
                        }
                    }
                    //만약 다 돌았는데도 어딘가에서 막혀있으면 시간을 흐르게
                    if (!waveCreate)
                    {
                        // The shortened delay is written into BossEventWaveList, so it stays when
                        // the page comes round again after ten pages.
                        tempInfo = BossEventWaveList[bossEventPageNum][bosseventwaveNum];
                        tempInfo.time = 0.2f;
                        BossEventWaveList[bossEventPageNum][bosseventwaveNum] = tempInfo;
                    }

                    //몬스터 생성이 다 끝난경우
                    if (bosseventwaveNum >= BossEventWaveList[bossEventPageNum].Count)
                    {
                        break;
                    }
                }

            }
        }

        Invoke("StartBossEventWave", 60f);
        isBossEventWaving = false;


    }

    /// <summary>
    /// Ends normal and boss page spawning and deactivates every pooled monster that is not a boss.
    /// CancelInvoke removes every pending Invoke on this component, including a delayed
    /// RealStageClear, so StageClear must come after BossDead for its timer to survive. The bat is
    /// not in AllMonsterList and is not affected.
    /// </summary>
    public void BossDead()
    {
        //생성 끝냄
        createNum = createInfo.Count;
        StopCoroutine("AppearMonster");

        StopCoroutine("BossWave");
        CancelInvoke();

        for (int i = 0; i < AllMonsterList.Count; i++)
        {
            if (AllMonsterList[i].activeSelf && !AllMonsterList[i].GetComponent<BaseUnit>().IamBoss)
            {
                AllMonsterList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Delays the win and result screen by the given number of seconds through Invoke.
    /// </summary>
    public void StageClear(float delay)
    {
        Invoke("RealStageClear", delay);
    }

    /// <summary>
    /// Declares the win, opens the result on GameManager, and stops the normal and infinity
    /// spawners.
    /// </summary>
    public void RealStageClear()
    {
        GameManager.Instance.SetWin(0);
        GameManager.Instance.StartCoroutine(GameManager.Instance.OpenResult(0));
        StopCoroutine("AppearMonster");
        StopCoroutine("AppearInfinityMonster");
    }

    #endregion

    #region 짜투리

    /// <summary>
    /// Finds the nearest live monster strictly ahead of the soldier in x and strictly within range,
    /// then checks the active bat in any direction. It returns that monster's position with its aim
    /// height in z: (move root y + half the sprite height) times scale x. If nothing qualifies, it
    /// returns Vector3.zero.
    /// </summary>
    public Vector3 SearchNearMonster(Vector3 solidierPos, int range = 10000)
    {
        dis = 10000;

        nearPos = Vector3.zero;
        for (int i = 0; i < AliveMonsterList.Count; i++)
        {
            if (AliveMonsterList[i].transform.localPosition.x > solidierPos.x)
            {
                tempdis = Vector2.Distance(solidierPos, AliveMonsterList[i].transform.localPosition);
                if (dis > tempdis && tempdis < range)
                {
                    dis = tempdis;
                    nearPos = AliveMonsterList[i].transform.localPosition;
                    nearPos.z = (AliveMonsterScriptList[i].moveRootTrans.localPosition.y) * AliveMonsterScriptList[i].transform.localScale.x + (AliveMonsterScriptList[i].spriteHeight / 2) * AliveMonsterScriptList[i].transform.localScale.x;
                }
            }
        }

        if (batObj != null)
        {
            if (batObj.activeSelf)
            {
                tempdis = Vector2.Distance(solidierPos, batObj.transform.localPosition);
                if (dis > tempdis && tempdis < range)
                {
                    BaseUnit batUnit = batObj.GetComponent<BaseUnit>();
                    dis = tempdis;
                    nearPos = batObj.transform.localPosition;
                    nearPos.z = batUnit.moveRootTrans.localPosition.y * batUnit.transform.localScale.x + batUnit.thisSprite.transform.localPosition.y * batUnit.transform.localScale.x + batUnit.spriteHeight / 2 * batUnit.transform.localScale.x;
                }
            }
        }
        return nearPos;
    }

    /// <summary>
    /// Looks first for the nearest monster whose attackLength is "long", other than beforeunit and
    /// strictly within range. Only when none is found does it search the other monsters the same
    /// way. It returns null when both searches find nothing or the list is empty.
    /// </summary>
    public BaseUnit SearchNearLongMonster(Vector3 solidierPos, int range, BaseUnit beforeunit)
    {
        dis = range;

        BaseUnit nearEnemy = null;

        bool findLong = false;

        //긴것부터 찾는다
        for (int i = 0; i < AliveMonsterList.Count; i++)
        {
            if (AliveMonsterScriptList[i].attackLength != "long")
            {
                continue;
            }


            if (AliveMonsterScriptList[i] == beforeunit)
            {
                continue;
            }


            tempdis = Vector2.Distance(solidierPos, AliveMonsterList[i].transform.localPosition);
            if (tempdis < (dis))
            {
                dis = tempdis;
                findLong = true;
                nearEnemy = AliveMonsterScriptList[i];
            }

        }

        if (!findLong)
        {
            for (int i = 0; i < AliveMonsterList.Count; i++)
            {
                if (AliveMonsterScriptList[i].attackLength == "long")
                {
                    continue;
                }

                if (AliveMonsterScriptList[i] == beforeunit)
                {
                    continue;
                }

                tempdis = Vector2.Distance(solidierPos, AliveMonsterList[i].transform.localPosition);
                if (tempdis < (dis))
                {
                    dis = tempdis;
                    findLong = true;
                    nearEnemy = AliveMonsterScriptList[i];
                }

            }
        }

        return nearEnemy;
    }

    /// <summary>
    /// Same filter as SearchNearMonster (ahead in x, strictly within range), but it returns the
    /// GameObject, does not consider the bat, and returns null when nothing qualifies.
    /// </summary>
    public GameObject SearchNearMonsterObj(Vector3 solidierPos, int range = 10000)
    {
        dis = 10000;

        GameObject returnObj = null;

        for (int i = 0; i < AliveMonsterList.Count; i++)
        {
            if (AliveMonsterList[i].transform.localPosition.x > solidierPos.x)
            {
                tempdis = Vector2.Distance(solidierPos, AliveMonsterList[i].transform.localPosition);
                if (dis > tempdis && tempdis < range)
                {
                    dis = tempdis;
                    returnObj = AliveMonsterList[i];
                }
            }
        }
        return returnObj;
    }

    /// <summary>
    /// Nearest monster strictly within range in any direction, leaving out me, any object named
    /// monster_batbig and any script in the DEAD state. z holds the same aim height as
    /// SearchNearMonster, and Vector3.zero comes back when nothing qualifies.
    /// </summary>
    public Vector3 SearchNearMonsterCite(GameObject me, Vector3 solidierPos, float range)
    {
        dis = range;

        nearPos = Vector3.zero;
        for (int i = 0; i < AliveMonsterList.Count; i++)
        {
            if (AliveMonsterList[i] != me && AliveMonsterList[i].name != "monster_batbig" && AliveMonsterScriptList[i].state != BaseUnit.MonState.DEAD)
            {
                tempdis = Vector2.Distance(solidierPos, AliveMonsterList[i].transform.localPosition);
                if (dis > tempdis)
                {
                    dis = tempdis;
                    nearPos = AliveMonsterList[i].transform.localPosition;
                    nearPos.z = (AliveMonsterScriptList[i].moveRootTrans.localPosition.y) * AliveMonsterScriptList[i].transform.localScale.x + (AliveMonsterScriptList[i].spriteHeight / 2) * AliveMonsterScriptList[i].transform.localScale.x;
                }
            }
        }

        return nearPos;
    }

    /// <summary>
    /// Nearest monster ahead of the soldier on the given track, with no range limit apart from the
    /// 10000 starting distance; it returns Vector3.zero when none qualifies.
    /// </summary>
    public Vector3 SearchTrackMonsterPos(int track, Vector3 solidierPos)
    {
        dis = 10000;

        nearPos = Vector3.zero;
        for (int i = 0; i < AliveMonsterList.Count; i++)
        {
            if (AliveMonsterList[i].name != "monster_batbig")
            {
                if (AliveMonsterList[i].transform.localPosition.x > solidierPos.x)
                {
                    if (AliveMonsterScriptList[i].track == track)
                    {
                        tempdis = Vector2.Distance(solidierPos, AliveMonsterList[i].transform.localPosition);
                        if (dis > tempdis)
                        {
                            dis = tempdis;
                            nearPos = AliveMonsterList[i].transform.localPosition;
                            nearPos.z = (AliveMonsterScriptList[i].moveRootTrans.localPosition.y) * AliveMonsterScriptList[i].transform.localScale.x + (AliveMonsterScriptList[i].spriteHeight / 2) * AliveMonsterScriptList[i].transform.localScale.x;
                        }
                    }
                }
            }
        }


        return nearPos;
    }
  

    /// <summary>
    /// This returns true with the nearest monster ahead on the same track that lies strictly within
    /// range. This applies when startMe is set; without it, the first such monster in the list that
    /// is not a big bat is returned.
    /// </summary>
    public bool SearchTrackMonster(Vector3 solidierPos, int track, bool startMe, int range, out BaseUnit enemy)
    {
        bool isfind = false;
        // This local dis hides the shared field, so this search leaves the field unchanged.
        float dis = range;

        enemy = null;


        for (int i = 0; i < AliveMonsterList.Count; i++)
        {
            Vector3 targetPos = AliveMonsterList[i].transform.localPosition;
        
            //몬스터가 내 다음 헤쳐질 위치보다 뒤면 패스
            if (targetPos.x < solidierPos.x)
            {
                // A monster at exactly the soldier's x passes this filter, but the strict x check
                // further down still excludes it when startMe is false.
                continue;
            }

            //거리 체크
            float disBetweenEnemy = Vector3.Distance(solidierPos,targetPos);

            if (startMe)
            {
                // This branch does not exclude the bat by name; any monster on the track counts.
                if (disBetweenEnemy < range && AliveMonsterScriptList[i].track == track)
                {
                    if (disBetweenEnemy < dis)
                    {
                        dis = disBetweenEnemy;
                        enemy = AliveMonsterScriptList[i];
                    }
                }
            }

            else
            {
                if (disBetweenEnemy < range && !isfind)
                {
                    if (AliveMonsterList[i].name != "monster_batbig")
                    {
                        if (AliveMonsterScriptList[i].track == track)
                        {
                            //만약 target포지션이 solider의 다음 이동위치보다 이전이면 타겟 전환
                            if (solidierPos.x < targetPos.x)
                            {
                                enemy = AliveMonsterScriptList[i];
                                return true;
                            }
                        }
                    }
                }
            }
        }

        if (enemy != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the monster farthest from mePos on the given track, or on any track when track is
    /// -1. Monsters carrying the egnoretype buff are skipped unless egnoretype is NONE. The
    /// distance starts at 0, so a monster exactly at mePos is never picked, and an empty list gives
    /// null.
    /// </summary>
    public BaseUnit SearchFarAwayMonster(Vector3 mePos, int track , UnitBuffType egnoretype)
    {
        dis = 0;

        BaseUnit monUnit = null;

        for (int i = 0; i < AliveMonsterList.Count; i++)
        {
            if (track == -1 || track == AliveMonsterScriptList[i].track )
            {
                tempdis = Vector2.Distance(mePos ,AliveMonsterList[i].transform.localPosition);
                if (dis < tempdis)
                {
                    if (egnoretype != UnitBuffType.NONE && AliveMonsterScriptList[i].IsBuff(egnoretype))
                    {
                        continue;
                    }

                    dis = tempdis;
                    monUnit = AliveMonsterScriptList[i];
                }
            }
        }

        return monUnit;
    }
    #endregion

}
