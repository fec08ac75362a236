/*
 * Runs a betting scene in which six pigs race on a schedule set by the server, and the player buys
 * tickets on a pig and later redeems the winning ones for gold. Start caches the UI labels, then
 * loads the race info, the pig stats and the player's tickets in that order, because each later
 * step indexes arrays filled by the earlier one. It then spawns six PigPlayer objects and starts
 * the CheckTime polling. CheckTime switches between the betting and break phases by server time
 * and calls StartRun shortly before the end. Update then counts down, starts the pigs, follows the
 * leader with the camera and zooms for the finish. Buying and selling post counts to the server,
 * then refresh ticketList, the gold display and the odds that SetRate derives from allticket.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

/// <summary>
/// Single scene component reached through the static Instance property; every per-race array below
/// has six slots, one per lane, indexed 0 to 5 in the same order as playerList.
/// </summary>
public class PigManager : MonoBehaviour
{
    //PIGレースのマネージャ

    static PigManager instance = null;

    //PIGRACE用変数
    GameObject pigPrefab;																//ブタプレハブ

    public UILabel label_gold;															//金貨ラベル
    public UISlider slider_gold;														//金貨バー

    public UILabel startLabel;															//スタートラベル
    public UILabel timeLabel;															//残り時間ラベル

    public GameObject btn_buy;															//勝負BTN
    public GameObject btn_sell;															//勝負結果BTN
    public GameObject btn_start;														//隠しBTN

    public tk2dCamera TKcamera;
    public GameObject tempPosObj;														//フィニッシュ用カメラ位置オブジェクト
    public GameObject pigRoot;															//ブタ群

    public GameObject popup_invokeObj;													//ポップアップの効果

    public GameObject errorWindow;														//エラーポップアップ
    public GameObject errorBtn;															//エラーBTN
    public UILabel errorInfo;																//エラーラベル

    public GameObject Popup_player;														//選手表示ポップアップ
    public GameObject Popup_buy;														//勝負ポップアップ
    public GameObject Popup_sell;														//勝負結果ポップアップ

    public GameObject popup_ranking;
    public GameObject panel_tuto;
    public TutorialManager mng_tuto;

    int maxplayer;																		//参戦プレイヤー
    bool start;																			//スタートしたかどうか
    /// <summary>
    /// Zero-based lane index, because LoadPigList subtracts one from the server's value;
    /// playerList[realwinner] is the winning pig's ID.
    /// </summary>
    public int realwinner;																//現在のIDから割り出した優勝選手

    public GameObject[] roters_list;
    public GameObject[] rank_list;
    public GameObject[] buy_list;

    /// <summary>
    /// Filled in Start from roters_list by child name. The rank_ arrays are indexed by grade minus
    /// one rather than by lane, so their rows appear in grade order.
    /// </summary>
    UILabel[] roters_name = new UILabel[6];
    UILabel[] roters_win = new UILabel[6];
    UILabel[] roters_condition = new UILabel[6];
    UILabel[] roters_moneyper = new UILabel[6];

    UILabel[] rank_name = new UILabel[6];
    UILabel[] rank_rank = new UILabel[6];
    UILabel[] rank_moneyper = new UILabel[6];
    UISprite[] rank_myplayer = new UISprite[6];

    UILabel[] buy_name = new UILabel[6];
    UILabel[] buy_moneyper = new UILabel[6];
    UILabel[] buy_count = new UILabel[6];
    UILabel buy_gold;

    public GameObject sell_grid;
    public UIScrollView sell_scroll;
    GameObject sell_prefab;

    /// <summary>
    /// Pig IDs per lane; their string form is the key into pigImgList and pigStatList, so both
    /// lookups fail for an ID the stat request did not return.
    /// </summary>
    int[] playerList = new int[6];														//参加ブタの配列
    /// <summary>
    /// Odds per lane, written only by SetRate and set back to 1.1 by StartRun.
    /// </summary>
    float[] realtimelate = new float[6];                                                  //最新計算倍率の配列
    /// <summary>
    /// Condition per lane as 0 to 4, from worst to best; SetRotersPopup maps each value to its own
    /// text.
    /// </summary>
    int[] playerCon = new int[6];                                                       //ライバルのコンディション
    /// <summary>
    /// Total tickets sold per lane across all players, first from the race info and later from
    /// LoadAllTicket; this is the only input to SetRate.
    /// </summary>
    int[] allticket = new int[6];														//参戦ごとの総チケット数
    Dictionary<string, string> pigStatList = new Dictionary<string, string>();			//ブタの名前リスト
    Dictionary<string, _tagPigInfo> pigImgList = new Dictionary<string, _tagPigInfo>(); //ブタの情報リスト
    /// <summary>
    /// Keyed by inning number. Each value holds this player's ticket counts per lane for that
    /// inning.
    /// </summary>
    Dictionary<int/*どの参加スレか*/, _tagTicket> ticketList = new Dictionary<int, _tagTicket>();			//チケット状況リスト
    float[] playerWinPer = new float[6];												//ブタの勝率
    /// <summary>
    /// One-based grade per lane. It picks the speed table in Start, becomes PigPlayer.grade and
    /// chooses the ranking row in SetRanking, so it must lie in 1 to 6.
    /// </summary>
    int[] playerGrade = new int[6];														//参加ブタの順位
    List<GameObject> pigList = new List<GameObject>();									//ブタの扱うオブジェクト
    string[] pigState = new string[6];													//ブタのコンディション

    public bool finish;																	//フィニッシュ演出状態

    /// <summary>
    /// Counted down in Update. The label shows (int)maxtime + 1, so 3, 2, 1, then the start text
    /// once it reaches 0, and the pigs start at -1.
    /// </summary>
    float maxtime = 3;																	//スタートカウント
    Vector3 cameraPos = Vector3.zero;													//カメラ位置
    string[] tempstr;																	//Stringの受取
    string[] tempstr2;                                                                    //Stringの受取
    int inning;
    DateTime endTime;
    DateTime breakTime;

    /// <summary>
    /// Largest pig x seen so far. It starts at -750, left of the -520 spawn x, so the first frame
    /// always finds a leader, and it only ever grows.
    /// </summary>
    float smalldis = -750;
    /// <summary>
    /// Used per second by the finish zoom, where going from 1 to 1.5 takes 0.5 / 1.25 = 0.4 s. The
    /// zoom back subtracts it once per frame, so from 1.5 it reaches the clamp of 1 in a single
    /// frame.
    /// </summary>
    float zoomspeed = 1.25f;

    float tempWinPer;																	//per計算用
    bool isBreakTime;																	//視聴モードフラグ
    int comp1;																			//時間の比較用
    int comp2;																			//時間の比較用
    /// <summary>
    /// Lane index of the pig with the largest x, updated every frame in Update and read by
    /// SetFinish to aim the camera.
    /// </summary>
    int winner;																			//先にゴールしたプレイヤー
    bool startRun;																		//何フレームスタートしたかどうか
    float tempCameraSize;																//CameraのZoom値を一時的に記録するための変数
    Vector3 temppos;																	//Finishの時に記録しておく位置
    bool zoom;																			//Zoom
    Vector3 dirPos;
    Vector3 beforeCameraPos;															//Finishの前のカメラ位置
    float dirY;																			//ラパールが勝った時の演出位置
    public GameObject[] rankingEffect;													//ランキング用エフェクト
    int buyallcount;                                                                    //解析用購入チケット枚数

    /// <summary>
    /// Per-inning ticket record. racer holds this player's counts per lane; winnum is the one-based
    /// winning lane, so racer[winnum - 1] is the number of winning tickets; winner is set from
    /// playerList, that is, a pig ID; winlate is the payout rate applied in Regulate.
    /// </summary>
    public struct _tagTicket
    {
        public int[] racer;																//それぞれのプレイヤーのチケット枚数
        public int winner;																//どのプレイヤーが勝ったかの優勝者変数の為総人数-1
        public int winnum;																//何番目のプレイヤーが勝ったかの優勝者
        public float winlate;															//予想倍率
        public string winnername;														//優勝者名

        /// <summary>
        /// Each construction allocates a new racer array. Copies of the struct share that array
        /// reference, so writing racer[i] through a copy changes the stored entry too.
        /// </summary>
        public _tagTicket(int _win, int _winnum, string _name, float _late, int _r1, int _r2, int _r3, int _r4, int _r5, int _r6)
        {
            racer = new int[6];
            winner = _win;
            winnum = _winnum;
            winlate = _late;
            winnername = _name;

            racer[0] = _r1;
            racer[1] = _r2;
            racer[2] = _r3;
            racer[3] = _r4;
            racer[4] = _r5;
            racer[5] = _r6;
        }
    }

    /// <summary>
    /// Per-pig stats keyed by pig ID. win and lose give the win percentage in LoadPigStat, and img
    /// is handed to PigPlayer.imgnum.
    /// </summary>
    public struct _tagPigInfo
    {
        public int win;
        public int lose;
        public int img;																	//img

        public _tagPigInfo(int _img, int _win, int _lose)
        {
            win = _win;
            img = _img;
            lose = _lose;
        }
    }

    /// <summary>
    /// Scratch copy reused whenever a ticketList entry is built or rewritten; it holds no state
    /// between calls.
    /// </summary>
    _tagTicket tempTicket;																//使いまわし用チケット計算用
    int sellgold;																		//計算用内部変数
    int index;																			//インデックス用内部変数
    int days;
    int hours;
    int minute;
    int totalSec;
    GameObject sellClickObj;															//sellのタッチしたオブジェクト格納用
    string[] arr;
    int selInning;
    /// <summary>
    /// Set when the race info is missing or the race window has passed. Start stops after
    /// LoadPigList when it is set, and CloseMenu then loads the Menu scene.
    /// </summary>
    bool isExit;																		//閉じるのを決定する時に

    //プロパティ
    public static PigManager Instance
    {
        get
        {
            // FindObjectOfType returns null when the scene holds no PigManager, so callers can get
            // null here until one exists.
            if (null == instance)
            {
                instance = (PigManager)FindObjectOfType(typeof(PigManager));
                if (null == instance)
                {
                }
            }
            return instance;
        }
    }

    //他のオブジェクトからこのinstanceが破棄された
    void OnDestroy()
    {
        // Clears the static reference so a later Instance call searches the scene again instead of
        // returning the destroyed component.
        instance = null;
    }

    //先に初期化を行う
    void Awake()
    {
        //デプス管理の初期化
        SaveLoadManager.Instance.client.DepthInit("PigRacing");
    }

    //金貨表示の更新
    void SetGoldLabel()
    {
        // The # placeholders of "{0:##,##}" print nothing for zero, so zero is written directly;
        // 1234567 shows as 1,234,567.
        int tempgold = SaveLoadManager.Instance.GetProperty("gold");
        if (tempgold == 0)
            label_gold.text = "0";
        else
            label_gold.text = string.Format("{0:##,##}", tempgold);
        // Slider shows the share of the cap, so 5000 of 10000 gives 0.5; at or above the cap the
        // label turns red.
        slider_gold.value = (float)tempgold / (float)SaveLoadManager.Instance.GetMaxGold();

        if (tempgold >= SaveLoadManager.Instance.GetMaxGold())
        {
            label_gold.color = Constants.COLOR_DEFAULTRED;
        }
        else
        {
            label_gold.color = Color.white;
        }
    }

    //スタートイベント
    IEnumerator Start()
    {
        // Coroutine: every step that needs server data is yielded in order, and the pigs and
        // popups are only built after all of them.
        AudioManager.Instance.Play((int)AudioManager._soundEffect.se_pig_bgm, true, "bgm");

        SetGoldLabel();

        //各ステート初期化
        DataBase.Instance.selectstage = string.Empty;
        CommonValue.Instance.nextInfoOpenStage = -1;
        CommonValue.Instance.nextInfoOpenTema = -1;
        CommonValue.Instance.nextStarOpenStage = -1;
        CommonValue.Instance.nextStarOpenTema = -1;
        CommonValue.Instance.nextStarRewardStage = -1;
        CommonValue.Instance.openLose = false;

        //画像の探索
        UIAtlas tempatlas;
        DataBase.Instance.SetUITexture(out tempatlas, "Atlas/UIAtlas/UI_POPUP", "texture_uipopup");
        DataBase.Instance.SetUITexture(out tempatlas, "Atlas/GAME", "texture_game");
        DataBase.Instance.SetUITexture(out tempatlas, "Atlas/UIAtlas/UI_MAIN", "texture_uimain");

        // Prefab for each redeemable row that SetSellPopup instantiates into sell_grid.
        sell_prefab = Resources.Load("UI/pig_sell") as GameObject;
        buy_gold = Popup_buy.transform.Find("gold").GetComponent<UILabel>();

        // Each of roters_list, rank_list and buy_list needs at least six entries with the child
        // names looked up here, or Find returns null and GetComponent throws.
        for (int i = 0; i < 6; i++)
        {
            roters_name[i] = roters_list[i].transform.Find("name").GetComponent<UILabel>();
            roters_condition[i] = roters_list[i].transform.Find("condition").GetComponent<UILabel>();
            roters_moneyper[i] = roters_list[i].transform.Find("late").GetComponent<UILabel>();

            rank_rank[i] = rank_list[i].transform.Find("ranking").GetComponent<UILabel>();
            rank_name[i] = rank_list[i].transform.Find("name").GetComponent<UILabel>();
            rank_moneyper[i] = rank_list[i].transform.Find("late").GetComponent<UILabel>();
            rank_myplayer[i] = rank_list[i].transform.Find("myPlayer").GetComponent<UISprite>();

            buy_name[i] = buy_list[i].transform.Find("name").GetComponent<UILabel>();
            buy_moneyper[i] = buy_list[i].transform.Find("late").GetComponent<UILabel>();
            buy_count[i] = buy_list[i].transform.Find("count").GetComponent<UILabel>();
        }

        //内部の初期化
        startLabel.enabled = false;
        pigPrefab = Resources.Load("UI/pigplayer") as GameObject;
        // Must run first: it fills playerList, playerGrade, inning, endTime, breakTime and
        // realwinner, or sets isExit, in which case nothing further loads.
        yield return StartCoroutine("LoadPigList");
        if (isExit)
        {
            yield break;
        }

        // LoadPigStat needs playerList. LoadPigTicket needs playerList, pigStatList, realwinner
        // and inning, so the order of these two must not change.
        yield return StartCoroutine("LoadPigStat");
        yield return StartCoroutine("LoadPigTicket");

        // Server time is fetched before CheckTime starts because every phase decision there
        // compares against DataBase.Instance.serverTime.
        yield return BackGround.Instance.StartCoroutine("GetServerTime");

        // Not yielded, so the clock keeps polling while Start goes on to spawn the pigs.
        StartCoroutine("CheckTime");

        // The integer Range excludes its upper bound, giving 1 to 4. Combined with a grade it
        // forms keys such as "3_2" into the speed tables, which must each provide ten speed
        // values.
        int randpattern = UnityEngine.Random.Range(1, 5);

        //ブタの配置
        for (int i = 0; i < 6; i++)
        {
            //ブタオブジェクト作成
            GameObject temp = (GameObject)Instantiate(pigPrefab);
            temp.transform.parent = pigRoot.transform;
            temp.transform.localScale = Vector3.one;
            // Lanes run downward at y 70, 0, -70 and so on to -280 for lane 5, all starting at x
            // -520.
            temp.transform.localPosition = new Vector3(-520, 70 - 70 * i, 0);

            //sprite運ゲー処理
            temp.transform.Find("img").GetComponent<tk2dSprite>().SortingOrder =  (i + 1) *20;

            temp.GetComponent<PigPlayer>().imgnum = pigImgList[playerList[i].ToString()].img;
            temp.GetComponent<PigPlayer>().playernum = playerList[i];
            temp.GetComponent<PigPlayer>().playername = pigStatList[playerList[i].ToString()];
            temp.GetComponent<PigPlayer>().grade = playerGrade[i];
            temp.transform.Find("nametext").gameObject.SetActive(false);

            for (int j = 0; j < 10; j++)
            {
                temp.GetComponent<PigPlayer>().SetSpeed(j, DataBase.Instance.pigList[randpattern +"_" + playerGrade[i]].speed[j]);
            }

            pigList.Add(temp);
        }

        //ポップアップの設定
        SetRotersPopup();
        // The popups are filled here because they read pigList and ticketList[inning], which only
        // exist at this point.
        SetBuyPopup();
        SetSellPopup();

        // The tutorial opens only when the saved tutorialtrigger string lacks the marker "|10|".
        if (SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|10|") == false)
        {
            panel_tuto.SetActive(true);
            panel_tuto.GetComponent<TutorialManager>().SelectTutorial("19");
        }
    }
    /// <summary>
    /// Shows a message popup and sets the method its button sends. An empty funcName selects
    /// ParentClose, which only hides the popup, while "CloseMenu" also leaves the scene when isExit
    /// is set.
    /// </summary>
    public void OpenPopupWindow(string text, string funcName)
    {
        errorWindow.SetActive(true);
        errorInfo.text = text;
        errorInfo.MakePixelPerfect();
        if (funcName == string.Empty)
            errorBtn.GetComponent<UIButtonMessage>().functionName = "ParentClose";
        else
            errorBtn.GetComponent<UIButtonMessage>().functionName = funcName;
    }

    void OnApplicationPause()
    {
        // Starts another server time fetch on BackGround. CheckTime reads
        // DataBase.Instance.serverTime on each tick.
        BackGround.Instance.StartCoroutine("GetServerTime");
    }

    //情報取得系関数の定義はここから
    IEnumerator LoadPigStat()
    {
        // Expects a JSON array of objects with pigid, img, win, lose and name. Dictionary.Add
        // throws on a repeated pigid, and this runs once per scene from Start.
        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("PIGSTAT", 0);
                    return;
                }
                JArray jsonObjects = JArray.Parse(wwwtext);
                foreach (JObject key in jsonObjects)
                {
                    pigImgList.Add(key["pigid"].ToString(), new _tagPigInfo(int.Parse(key["img"].ToString()), int.Parse(key["win"].ToString()), int.Parse(key["lose"].ToString())));
                    pigStatList.Add(key["pigid"].ToString(), key["name"].ToString());
                }

                for (int i = 0; i < 6; i++) //各プレイヤー勝率
                {
                    // A pig with no recorded races gets 0 percent instead of dividing by zero. 3
                    // wins and 1 loss gives 3 / 4 × 100 = 75.
                    if (pigImgList[playerList[i].ToString()].win + pigImgList[playerList[i].ToString()].lose == 0)
                    {
                        tempWinPer = 0;
                    }
                    else
                    {
                        tempWinPer = (float)pigImgList[playerList[i].ToString()].win / (float)(pigImgList[playerList[i].ToString()].win + pigImgList[playerList[i].ToString()].lose);
                    }
                    tempWinPer *= 100;
                    playerWinPer[i] = tempWinPer;
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("PIGSTAT", 1);
            }
        };

        // Sent with no form; the callback above runs before this yield ends.
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(null, "PIGRACE/getPigRacer.php", "pig_getracer", sv, true));
    }
    IEnumerator LoadPigList()
    {
        // Reply is split on '|'. Field 0 holds '#'-separated entries whose part after '_' is a
        // grade; field 1 holds the inning, end time, break time and one-based winning lane at
        // positions 0, 2, 3 and 4; fields 2 to 7 hold "id_condition_total" for each lane.
        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    OpenPopupWindow(Language.Instance.GetText(503), "CloseMenu");
                    isExit = true;
                    return;
                }
                if (wwwtext == "noinn")
                {
                    OpenPopupWindow(Language.Instance.GetText(503), "CloseMenu");
                    isExit = true;
                    return;
                }
                tempstr = wwwtext.Split('|');

                //プレイヤーのグレード設置
                tempstr2 = tempstr[0].Split('#');
                // The index in the '#' split is used as the lane, so a skipped empty entry still
                // uses up a lane index.
                for (int i = 0; i < tempstr2.Length; i++)
                {
                    if (tempstr2[i] == null || tempstr2[i] == string.Empty)
                        continue;
                    string[] arrstr = tempstr2[i].Split('_');
                    playerGrade[i] = int.Parse(arrstr[1]);
                }
                //通算何回開催したかの確認
                tempstr2 = tempstr[1].Split('_');
                inning = int.Parse(tempstr2[0]);
                //参戦プレイヤー情報を取得
                endTime = DateTime.Parse(tempstr2[2]);
                breakTime = DateTime.Parse(tempstr2[3]);
                realwinner = int.Parse(tempstr2[4]);
                // The server counts lanes from 1, so a value of 3 becomes lane index 2.
                realwinner--;
                for (int i = 0; i < 6; i++)
                {
                    tempstr2 = tempstr[i + 2].Split('_');
                    playerList[i] = int.Parse(tempstr2[0]); //ID
                    // Any word outside these five leaves the lane's previous value, which is 0 the
                    // first time.
                    switch (tempstr2[1])
                    { //調子
                        case "worst":
                            playerCon[i] = 0;
                            break;
                        case "bad":
                            playerCon[i] = 1;
                            break;
                        case "normal":
                            playerCon[i] = 2;
                            break;
                        case "good":
                            playerCon[i] = 3;
                            break;
                        case "best":
                            playerCon[i] = 4;
                            break;
                    }
                    pigState[i] = tempstr2[1];
                    allticket[i] = int.Parse(tempstr2[2]); //参戦ごとの総チケット数
                }
            }
            else
            {
                OpenPopupWindow(Language.Instance.GetText(503), "CloseMenu");
                isExit = true;
            }
        };

        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(null, "PIGRACE/getPigRaceInfo.php", "pig_getracerinfo", sv, true));
    }
    /// <summary>
    /// Rebuilds ticketList from the player's tickets, one JSON object per inning; a repeated inning
    /// would make Add throw.
    /// </summary>
    IEnumerator LoadPigTicket()
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("PIGTICKET", 0);
                    return;
                }
                ticketList.Clear();
                JArray jsonObjects = JArray.Parse(wwwtext);
                foreach (JObject key in jsonObjects)
                {
                    // winlate is parsed with the invariant culture, so '.' is read as the decimal
                    // point whatever the device locale is.
                    ticketList.Add(int.Parse(key["inning"].ToString()),
                                   new _tagTicket(int.Parse(key["winner"].ToString()), int.Parse(key["winnernum"].ToString()), key["winnername"].ToString(), float.Parse(key["winlate"].ToString(), System.Globalization.CultureInfo.InvariantCulture),
                                                    int.Parse(key["racer1"].ToString()), int.Parse(key["racer2"].ToString()), int.Parse(key["racer3"].ToString()), int.Parse(key["racer4"].ToString()), int.Parse(key["racer5"].ToString()), int.Parse(key["racer6"].ToString())));
                }
                // A ticket for the current inning is made with zero counts and a rate of 1.1 when
                // the server returned none, so that later ticketList[inning] lookups find an
                // entry (its winner number one-based, as the server's). This step needs playerList, pigStatList and realwinner, so LoadPigList
                // and LoadPigStat must run first.
                tempTicket = new _tagTicket(playerList[realwinner], realwinner + 1, pigStatList[playerList[realwinner].ToString()], 1.1f, 0, 0, 0, 0, 0, 0);
                if (!ticketList.ContainsKey(inning))
                    ticketList.Add(inning, tempTicket);
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("PIGTICKET", 1);
            }
        };

        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "PIGRACE/getPigTicket.php", "pig_getticket", sv, true));
    }
    /// <summary>
    /// Reply is six '|'-separated totals in lane order, with blank fields read as 0; OpenMenu calls
    /// this before opening any popup except the ranking, so the odds use fresh totals.
    /// </summary>
    IEnumerator LoadAllTicket()
    {
        WWWForm form = new WWWForm();
        form.AddField("inning", inning);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("PIGALLTICKET", 0);
                    return;
                }
                tempstr = wwwtext.Split('|');
                for (int i = 0; i < 6; i++)
                {
                    if (tempstr[i] == null || tempstr[i] == string.Empty)
                        tempstr[i] = "0";
                    allticket[i] = int.Parse(tempstr[i]);
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("PIGALLTICKET", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "PIGRACE/getPigTicketAllCount.php", "pig_getallticket", sv, true));
    }

    IEnumerator CheckTime()
    {
        // Checked once at start: if server time is already past endTime and before breakTime, the
        // race is over, so buying is disabled and btn_start is shown.
        comp1 = DateTime.Compare(DataBase.Instance.serverTime, endTime);
        comp2 = DateTime.Compare(breakTime, DataBase.Instance.serverTime);
        if (comp1 > 0 && comp2 > 0)
        {
            btn_buy.GetComponent<UISprite>().spriteName = "btn_small_off";
            btn_buy.GetComponent<BoxCollider>().enabled = false;
            btn_start.SetActive(true);
        }
        else
        {
            btn_start.SetActive(false);
        }

        while (true)
        {
            int tempSec = 0;
            // comp1 < 0 means the end time has passed and comp2 > 0 means the break time has not
            // yet come.
            comp1 = DateTime.Compare(endTime, DataBase.Instance.serverTime);
            comp2 = DateTime.Compare(breakTime, DataBase.Instance.serverTime);
            // Break phase, between the end and the break time: the countdown targets breakTime and
            // buying stays disabled.
            if (comp1 < 0 && comp2 > 0)
            {
                isBreakTime = true;
                tempSec = (int)(breakTime - DataBase.Instance.serverTime).TotalSeconds;

                timeLabel.text = Language.Instance.GetText(156).Replace("X1", inning.ToString());
                btn_buy.GetComponent<UISprite>().spriteName = "btn_small_off";
                btn_buy.GetComponent<BoxCollider>().enabled = false;
            }
            else if (comp1 > 0)
            {
                isBreakTime = false;
                tempSec = (int)(endTime - DataBase.Instance.serverTime).TotalSeconds;

                timeLabel.text = Language.Instance.GetText(155).Replace("X1", inning.ToString());
                if (tempSec < 60)
                {
                    btn_buy.GetComponent<UISprite>().spriteName = "btn_small_off";
                    btn_buy.GetComponent<BoxCollider>().enabled = false;
                }
                if (tempSec < 3 && !start)
                {
                    StartRun();
                }
            }
            else
            {
                // Past the break time: the race window is over, so the popup leads back to the
                // menu and polling stops.
                OpenPopupWindow(Language.Instance.GetText(157), "CloseMenu");
                isExit = true;
                yield break;
            }

            // The phase text carries "X1" for the inning and "2X" for the time. 125 seconds gives
            // "2" + text 39 + " 5" + text 40; 120 seconds drops the zero seconds part.
            string timeString = string.Empty;
            int minute = tempSec / 60;

            if (minute > 0)
                timeString += minute + Language.Instance.GetText(39) + " ";

            int second = tempSec % 60;
            if (second > 0)
                timeString += second + Language.Instance.GetText(40) + " ";
            timeLabel.text = timeLabel.text.Replace("2X", timeString);

			// The clock is re-read every half second; it ends only through the expiry branch or
			// when the component is disabled.
			yield return new WaitForSeconds(0.5f);
		}
    }

    //スタートした後動き続けている時に
    void Update()
    {
        //スタートカウントの演出
        if (start)
        {
            // The countdown uses RealTime.deltaTime, while the finish zoom below uses
            // Time.deltaTime.
            maxtime -= RealTime.deltaTime;
            startLabel.text = ((int)maxtime + 1).ToString();

            if (maxtime <= 0)
            {
                startLabel.text = Language.Instance.GetText(21) + "!";
            }
            if (maxtime <= -1)
            {
                startLabel.enabled = false;
                start = false;
                startRun = true;
                // When the countdown reaches -1, all six pigs start together and the leader
                // tracking below begins.
                for (int i = 0; i < 6; i++)
                {
                    pigList[i].GetComponent<PigPlayer>().StartRun();
                }
            }
        }
        //ブタの位置と先頭一位を見るために
        if (startRun)
        {
            // Ties keep the lower lane, because only a strictly larger x replaces the leader.
            for (int i = 0; i < 6; i++)
            {
                if (pigList[i].transform.localPosition.x > smalldis)
                {
                    smalldis = pigList[i].transform.localPosition.x;
                    winner = i;
                }
            }
            // The camera follows the leader's x only while the best x is between 0 and 1465; after
            // that it stays where it was, and x is clamped to 1465.
            if (smalldis > 0 && smalldis < 1465)
            {
                cameraPos = TKcamera.transform.localPosition;
                cameraPos.x = pigList[winner].transform.localPosition.x;

                if (cameraPos.x > 1465)
                {
                    cameraPos.x = 1465;
                }
                TKcamera.transform.localPosition = cameraPos;
            }
        }
        //フィニッシュ演出の為のカメラズーム
        if (finish)
        {
            // Zooms in toward 1.5. Only the frame that would pass 1.5 clamps it, ends the finish
            // state and enables the sell button.
            tempCameraSize = TKcamera.ZoomFactor;
            if (tempCameraSize < 1.5f)
            {
                tempCameraSize += zoomspeed * Time.deltaTime;
                if (tempCameraSize > 1.5f)
                {
                    tempCameraSize = 1.5f;
                    finish = false;
                    btn_sell.GetComponent<UISprite>().spriteName = "btn_small_yellow_on";
                    btn_sell.GetComponent<BoxCollider>().enabled = true;
                    btn_start.SetActive(false);
                }
                TKcamera.ZoomFactor = tempCameraSize;
            }
        }
        //戻る用のカメラズーム
        if (zoom)
        {
            // Zooms back toward 1; Zoom sets this flag once the camera tween has returned.
            tempCameraSize = TKcamera.ZoomFactor;
            if (tempCameraSize > 1)
            {
                tempCameraSize -= zoomspeed;
                if (tempCameraSize < 1)
                {
                    tempCameraSize = 1;
                    zoom = false;
                }
                TKcamera.ZoomFactor = tempCameraSize;
            }
        }
    }

    //レーススタートした時に一回動く参加ブタを見学するために
    public void SetFinish()
    {
        // Called from outside. The finish flag makes later calls do nothing until the zoom has
        // ended.
        if (finish)
        {
            return;
        }

        // Saved so that OpenRanking can tween the camera back to this position.
        beforeCameraPos = TKcamera.transform.localPosition; //フィニッシュ演出する前の位置
        temppos = TKcamera.transform.localPosition;
        //一番最初にゴールした選手を映しにいくために参加ブタにより位置決定
        switch (winner)
        {
        case 0:
            dirPos = new Vector3(1770, 90, 0);
            break;
        case 1:
            dirPos = new Vector3(1770, 40, 0);
            break;
        case 2:
            dirPos = new Vector3(1770, -40, 0);
            break;
        case 3:
            dirPos = new Vector3(1770, -130, 0);
            break;
        case 4:
            dirPos = new Vector3(1770, -160, 0);
            break;
        case 5:
            dirPos = new Vector3(1770, -190, 0);
            break;
        }
        finish = true;
        //カメラ演出
        TKcamera.GetComponent<TweenPosition>().ResetToBeginning();
        TKcamera.GetComponent<TweenPosition>().from = temppos;
        TKcamera.GetComponent<TweenPosition>().to = dirPos;
        TKcamera.GetComponent<TweenPosition>().duration = 0.4f;
        TKcamera.GetComponent<TweenPosition>().PlayForward();
    }
    //メニューに戻る
    void GoMenu()
    {
        SceneManager.Instance.LoadScene("Menu");
    }

    /// <summary>
    /// Starts the countdown that Update runs, locks both the buy and sell buttons, and sets all
    /// odds to the 1.1 floor.
    /// </summary>
    void StartRun()
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.se_pig_gun, false, "effect");

        startLabel.enabled = true;
        start = true;
        btn_buy.GetComponent<UISprite>().spriteName = "btn_small_off";
        btn_buy.GetComponent<BoxCollider>().enabled = false;
        btn_sell.GetComponent<UISprite>().spriteName = "btn_small_off";
        btn_sell.GetComponent<BoxCollider>().enabled = false;
        for (int i = 0; i < 6; i++)
        {
            realtimelate[i] = 1.1f;
        }
    }

    //ランキング演出に映る
    public IEnumerator OpenRanking()
    {
        // Restores timeScale to 1 after the short wait.
        yield return new WaitForSeconds(0.2f);
        Time.timeScale = 1;
        StartCoroutine(OpenMenu(popup_ranking));

        //カメラを戻します
        temppos = TKcamera.transform.localPosition;
        // Tweens back to the position saved in SetFinish. When the tween ends it sends "Zoom" to
        // this object, which starts the zoom back in Update.
        TKcamera.GetComponent<TweenPosition>().ResetToBeginning();
        TKcamera.GetComponent<TweenPosition>().from = temppos;
        TKcamera.GetComponent<TweenPosition>().to = beforeCameraPos;
        TKcamera.GetComponent<TweenPosition>().duration = 0.4f;
        TKcamera.GetComponent<TweenPosition>().PlayForward();

        //カメラズーム演出を入れます
        TKcamera.GetComponent<TweenPosition>().eventReceiver = gameObject;
        TKcamera.GetComponent<TweenPosition>().callWhenFinished = "Zoom";
    }
    /// <summary>
    /// Called by the TweenPosition when it finishes, through callWhenFinished.
    /// </summary>
    void Zoom()
    {
        zoom = true;
    }

    /// <summary>
    /// Button handler that chooses by the GameObject's name. Every popup except the ranking first
    /// reloads the totals and the tickets, so its counts and odds are current.
    /// </summary>
    IEnumerator OpenMenu(GameObject g)
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.se_menu_open, false, "effect");
        if (g.name != "_RANKING_")
        {
            yield return StartCoroutine("LoadAllTicket");
            yield return StartCoroutine("LoadPigTicket");
        }

        switch (g.name)
        {
        case "_RANKING_":
            SetRanking();
            popup_ranking.SetActive(true);
            for(int i=0; i< rankingEffect.Length; i++)
                rankingEffect[i].GetComponent<WorldAnimation>().StartCoroutine("StartDelayIdle");
            break;
        case "btn_playerroster":
            SetRotersPopup();
            Popup_player.SetActive(true);
            break;
        case "btn_buy":
            buy_gold.text = "0";
            for (int i = 0; i < 6; i++)
                buy_count[i].text = "0";
            buy_gold.color = Color.white;
            SetBuyPopup();
            Popup_buy.SetActive(true);
            break;
        case "btn_sell":
            SetSellPopup();
            // The ranking popup is hidden here because the sell popup replaces it.
            popup_ranking.SetActive(false);
            Popup_sell.SetActive(true);
            break;
        }
    }
    /// <summary>
    /// Rows are written by grade, so two lanes with the same grade write into the same row. Only
    /// the grade 1 row shows the myPlayer sprite.
    /// </summary>
    void SetRanking()
    {
        //値挿入
        SetRate();

        int tempgrade;
        string tempname;

        for (int i = 0; i < 6; ++i)
        {
            tempgrade = pigList[i].GetComponent<PigPlayer>().grade;
            tempname = pigList[i].GetComponent<PigPlayer>().playernum + ". " + pigList[i].GetComponent<PigPlayer>().playername;
            rank_rank[tempgrade - 1].text = tempgrade.ToString();
            rank_name[tempgrade - 1].text = tempname;
            rank_name[tempgrade - 1].MakePixelPerfect();
            rank_moneyper[tempgrade - 1].text = string.Format("{0:F2}", realtimelate[i]) + " " + Language.Instance.GetText(495);
            rank_myplayer[tempgrade - 1].enabled = false;
            if (tempgrade == 1)
            {
                rank_myplayer[tempgrade - 1].enabled = true;
            }
        }
    }

    //勝負　ボタン押したらカウント変更
    void SetBuyCount(GameObject g)
    {
        // The parent's name from its fifth character on is parsed as the lane index, so the buy
        // rows must be named that way.
        AudioManager.Instance.Play((int)AudioManager._soundEffect.se_system_btn_07, false, "effect");
        int index = int.Parse(g.transform.parent.name.Substring(4));
        int temp = int.Parse(buy_count[index].text);
        switch (g.name)
        {
        case "btn_leftleft":
            temp -= 10;
            break;
        case "btn_left":
            temp -= 1;
            break;
        case "btn_right":
            temp += 1;
            break;
        case "btn_rightright":
            temp += 10;
            break;
        }
        // Counts never go below zero; 3 minus 10 gives 0.
        if (temp < 0)
        {
            temp = 0;
        }
        buy_count[index].text = temp.ToString();

        //チケット計算
        int ticketAll = 0;
        for (int i = 0; i < 6; ++i)
        {
            ticketAll += int.Parse(buy_count[i].text);
        }
        //値計算
        if (ticketAll * 1000 > SaveLoadManager.Instance.GetProperty("gold"))
        {
            buy_gold.color = Constants.COLOR_DEFAULTRED;
        }
        else
        {
            buy_gold.color = Color.white;
        }
        buy_gold.text = (ticketAll * 1000).ToString();
    }


    //勝負
    IEnumerator BuyTicket()
    {
        // Cost comes from the label that SetBuyCount keeps as the ticket total × 1000.
        int gold = int.Parse(buy_gold.text);
        int all = 0;
        for (int i = 0; i < 6; ++i)
        {
            if (int.Parse(buy_count[i].text) > 0)
                all += int.Parse(buy_count[i].text);
        }

        //リターン処理
        if (gold > SaveLoadManager.Instance.GetProperty("gold"))
        {
            OpenPopupWindow(Language.Instance.GetText(93), string.Empty);
            yield break;
        }
        if (all == 0)
        {
            OpenPopupWindow(Language.Instance.GetText(437), string.Empty);
            yield break;
        }

        //500枚満たなーい!
        bool fullticket = false;
        // Per inning and lane, the tickets already owned plus the new ones may not pass 500:
        // owning 495 and adding 10 gives 505, which is refused.
        for (int i = 0; i < 6; ++i)
        {
            if (int.Parse(buy_count[i].text) > 0)
            {
                if (int.Parse(buy_count[i].text) + ticketList[inning].racer[i] > 500)
                {
                    fullticket = true;
                    break;
                }
            }
        }
        if (fullticket)
        {
            OpenPopupWindow(Language.Instance.GetText(707), string.Empty);
            yield break;
        }

        //通信始めるで～
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("inning", inning);
        // Sends the fields count1 to count6, one per lane in order, followed by the gold cost.
        for (int i = 0; i < 6; ++i)
        {
            //count1...を送る
            string counttemp = string.Format("{0}{1}", "count", (i + 1));
            form.AddField(counttemp, int.Parse(buy_count[i].text));
        }
        form.AddField("gold", gold);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("PIGBUY", 0);
                    return;
                }
                if (wwwtext == "beforeinn")
                {
                    OpenPopupWindow(Language.Instance.GetText(680), string.Empty);
                    return;
                }
                if (wwwtext == "money")
                {
                    OpenPopupWindow(Language.Instance.GetText(93), string.Empty);
                    return;
                }

                // The success reply is "gold|c1_c2_..._c6": the new gold total, then the counts
                // this player now owns for the inning, one per lane.
                tempstr = wwwtext.Split('|');
                AudioManager.Instance.Play((int)AudioManager._soundEffect.se_ok, false, "effect");

                buyallcount = 0;
                for (int i = 0; i < buy_count.Length; i++)
                {
                    buyallcount += int.Parse(buy_count[i].text);
                }

                SaveLoadManager.Instance.SetProperty("gold", int.Parse(tempstr[0]));

				SetGoldLabel();

				// A new record, and so a new racer array, replaces any stored entry before the
				// server's counts are written in.
				tempTicket = new _tagTicket(playerList[realwinner],realwinner + 1,pigStatList[playerList[realwinner].ToString()],1.1f,0,0,0,0,0,0);
				if (!ticketList.ContainsKey(inning))
                    ticketList.Add(inning, tempTicket);
                else
                    ticketList[inning] = tempTicket;

                tempstr2 = tempstr[1].Split('_');
				for (int i = 0; i < 6; ++i)
				{
					if (tempstr2[i] == null || tempstr2[i] == string.Empty)
					{ tempstr2[i] = "0"; }

					// racer is an array reference, so this write goes into the dictionary's entry;
					// storing the copy back keeps the other fields as well.
					tempTicket = ticketList[inning];
					tempTicket.racer[i] = int.Parse(tempstr2[i]);
					ticketList[inning] = tempTicket;
				}
                // Odds are recomputed, but they still come from allticket, which this reply does
                // not change.
                SetRate();

                Popup_buy.SetActive(false);
                OpenPopupInvoke(Language.Instance.GetText(522), false);
                Dictionary<string, string> dicforanalysis = new Dictionary<string, string>();
                dicforanalysis.Add("buy", "1");
                dicforanalysis.Add("count", buyallcount.ToString());
                // Sends an analytics event with the total number of tickets bought.
                AppsFlyer.trackRichEvent("boarrace",dicforanalysis);
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("PIGBUY", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "PIGRACE/addPigTicketCount.php", "pig_addticket", sv, true));
    }

    //倍率計算
    void SetRate()
    {

        // Pool = all tickets × 1000 × 0.8. Each lane's odds = pool / (its tickets × 1000), with a
        // lane that has no tickets counted as one ticket, and a floor of 1.1. With totals 10, 30,
        // 0, 0, 0, 0 the pool is 32000, lane 0 gets 3.2, lane 1 gets 1.07, raised to 1.1, and lane
        // 2 gets 32.
        int sum = 0;
        float lateperguess;
        int late;
        for (int i = 0; i < 6; ++i)
        {
            sum += allticket[i];
        }

        for (int i = 0; i < 6; ++i)
        {
            lateperguess = sum * 1000 * 0.8f;
            late = allticket[i] * 1000;

            if (late == 0)
            {
                late = 1000;
            }

            // With no tickets sold at all, every lane gets the minimum odds of 1.1.
            if (lateperguess == 0)
            {
                lateperguess = 1.1f;
            }
            else
            {
                lateperguess /= late;
            }
            if (lateperguess < 1.1)
            {
                lateperguess = 1.1f;
            }

            realtimelate[i] = lateperguess;
        }
    }

    //選手表示
    void SetRotersPopup()
    {
        //値挿入
        SetRate();

        // Each row shows the name, the tickets this player owns for the current inning, a
        // condition text for playerCon values 0 to 4 and the odds to two decimals.
        for (int i = 0; i < 6; ++i)
        {

                roters_name[i].text = pigList[i].GetComponent<PigPlayer>().playername +
                    " (" + ticketList[inning].racer[i] + Language.Instance.GetText(338) + " " + Language.Instance.GetText(520) + ")";
                roters_name[i].MakePixelPerfect();

                switch (playerCon[i])
                {
                    case 0:
                        roters_condition[i].text = Language.Instance.GetText(60);
                        break;
                    case 1:
                        roters_condition[i].text = Language.Instance.GetText(61);
                        break;
                    case 2:
                        roters_condition[i].text = Language.Instance.GetText(62);
                        break;
                    case 3:
                        roters_condition[i].text = Language.Instance.GetText(63);
                        break;
                    case 4:
                        roters_condition[i].text = Language.Instance.GetText(64);
                        break;
                }
                roters_moneyper[i].text = string.Format("{0:F2}", realtimelate[i]) + " " + Language.Instance.GetText(495);
                roters_condition[i].MakePixelPerfect();
            }
    }

    //勝負
    void SetBuyPopup()
    {
        //値挿入
        SetRate();

        // Same name and ticket text as the roster, plus the odds; every buy count is reset to 0,
        // so the next purchase starts empty.
        for (int i = 0; i < 6; ++i)
        {
            {
                buy_name[i].text = pigList[i].GetComponent<PigPlayer>().playername +
                    " (" + ticketList[inning].racer[i] + Language.Instance.GetText(338) + " " + Language.Instance.GetText(520) + ")";
                buy_name[i].MakePixelPerfect();

                buy_moneyper[i].text = string.Format("{0:F2}", realtimelate[i]) + " " + Language.Instance.GetText(495);
                buy_count[i].text = "0";
            }
        }
    }

    //勝負結果
    void SetSellPopup()
    {
        //値挿入
        SetRate();

        //フルレースしているオブジェクトの消去
        foreach (Transform child in sell_grid.transform)
        {
            // Removes the old rows before the list is rebuilt from ticketList.
            Destroy(child.gameObject);
        }
        // sellgold is cleared here and rebuilt by Regulate as counts are chosen.
        sellgold = 0;
        GameObject temp;
        string tempname;

        int k=0;
        foreach (KeyValuePair<int, _tagTicket> kvp in ticketList)
        {
            // Outside the break the current inning is still running, so its tickets are not
            // listed.
            if (isBreakTime == false)
            {
                if (kvp.Key == inning)
                {
                    continue;
                }
            }

            // Only innings where this player holds tickets on the winning lane get a row.
            if (kvp.Value.racer[kvp.Value.winnum - 1] > 0)
            {
                //とりあえずチケットがある奴
                int tempinning = (inning - kvp.Key) + 1;
                tempinning *= 1800;

                DateTime endtime = endTime.AddSeconds(-tempinning);
                totalSec = 604800 - (int)(DataBase.Instance.serverTime - endtime).TotalSeconds;

                if (totalSec <= 0)
                {
                        continue;
                }

                // Shows only the largest unit: 90000 s remaining gives 1 day, 7200 s gives 2
                // hours, and under a minute gives 0 minutes.
                days = totalSec / 86400;
                hours = (totalSec % 86400) / 3600;
                minute = (totalSec % 86400) % 3600 / 60;
                string timeString = string.Empty;
                if (days == 0 && hours == 0 && minute > 0)
                {
                    timeString = minute + Language.Instance.GetText(39);
                }
                else if (days == 0 && hours > 0)
                {
                    timeString = hours + Language.Instance.GetText(38);
                }
                else if (days > 0)
                {
                    timeString = days + Language.Instance.GetText(37);
                }
                else
                {
                    timeString = "0" + Language.Instance.GetText(39);
                }

                // 勝負結果の生成
                temp = (GameObject)Instantiate(sell_prefab);
                temp.transform.parent = sell_grid.transform;
                // Rows are placed 60 units apart, going down in the order ticketList is
                // enumerated.
                temp.transform.localPosition = new Vector3(0, k * -60, 0);
                temp.transform.localScale = Vector3.one;
                tempname = string.Format("{0}{1} ({2}{3})", kvp.Key, Language.Instance.GetText(506), kvp.Value.racer[kvp.Value.winnum - 1], Language.Instance.GetText(338));
                temp.transform.Find("label_time").gameObject.GetComponent<UILabel>().text = timeString;
                temp.transform.Find("name").gameObject.GetComponent<UILabel>().text = tempname; //プレイヤー番号.勝負回数（チケット枚数）
                temp.transform.Find("name").gameObject.GetComponent<UILabel>().MakePixelPerfect();
                temp.transform.Find("late").gameObject.GetComponent<UILabel>().text = string.Format("{0:F2}", kvp.Value.winlate) + " " + Language.Instance.GetText(495); //倍率
                temp.transform.Find("late").gameObject.GetComponent<UILabel>().MakePixelPerfect();
                temp.transform.Find("count").gameObject.GetComponent<UILabel>().text = "0";
                temp.transform.Find("count").gameObject.GetComponent<UILabel>().MakePixelPerfect();
                temp.transform.Find("btn_left").gameObject.GetComponent<UIButtonMessage>().target = gameObject;
                temp.transform.Find("btn_left").gameObject.GetComponent<UIButtonMessage>().functionName = "Regulate";
                temp.transform.Find("btn_leftleft").gameObject.GetComponent<UIButtonMessage>().target = gameObject;
                temp.transform.Find("btn_leftleft").gameObject.GetComponent<UIButtonMessage>().functionName = "Regulate";
                temp.transform.Find("btn_right").gameObject.GetComponent<UIButtonMessage>().target = gameObject;
                temp.transform.Find("btn_right").gameObject.GetComponent<UIButtonMessage>().functionName = "Regulate";
                temp.transform.Find("btn_rightright").gameObject.GetComponent<UIButtonMessage>().target = gameObject;
                temp.transform.Find("btn_rightright").gameObject.GetComponent<UIButtonMessage>().functionName = "Regulate";
                // The row name "inning_lane" is what Regulate and SellTicket parse to find the
                // record.
                temp.name = string.Format("{0}_{1}", kvp.Key, kvp.Value.winnum - 1);
                ++k;
            }
        }
        Popup_sell.transform.Find("gold").GetComponent<UILabel>().text = "0";
        sell_scroll.InvokeReset(null, 0);
    }

    void Regulate(GameObject g)
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.se_system_btn_07, false, "effect");
        // The row name gives the inning and the zero-based winning lane, as written in
        // SetSellPopup.
        arr = g.transform.parent.name.Split((char)'_');
        selInning = int.Parse(arr[0]);
        int temptick = int.Parse(arr[1]);

        sellClickObj = g.transform.parent.gameObject;
        int temp = int.Parse(sellClickObj.transform.Find("count").GetComponent<UILabel>().text);
        switch (g.name)
        {
        case "btn_left":
            temp -= 1;
            break;
        case "btn_leftleft":
            temp -= 10;
            break;
        case "btn_right":
            temp += 1;
            break;
        case "btn_rightright":
            temp += 10;
            break;
        }
        if (temp < 0)
        {
            temp = 0;
        }

        //持っているチケットリミッタ
        if (ticketList.ContainsKey(selInning))
        {
            // The count is clamped between 0 and the winning tickets owned; an inning missing from
            // ticketList forces 0.
            if (temp > ticketList[selInning].racer[temptick])
                temp = ticketList[selInning].racer[temptick];
        }
        else
        {
            temp = 0;
        }
        sellClickObj.transform.Find("count").GetComponent<UILabel>().text = temp.ToString();

        //値計算
        sellgold = 0;
        // The total is rebuilt over all rows as truncated winlate × 1000 × count: a rate of 2.35
        // with 3 tickets gives 7050.
        foreach (Transform child in sell_grid.transform)
        {
            int c = int.Parse(child.transform.Find("count").gameObject.GetComponent<UILabel>().text);
            arr = child.name.Split((char)'_');
            int a = int.Parse(arr[0]);
            if (ticketList.ContainsKey(a))
            {
                sellgold += (int)(ticketList[a].winlate * 1000 * c);
            }
        }
        Popup_sell.transform.Find("gold").GetComponent<UILabel>().text = sellgold.ToString();
    }

	//値段売る
    IEnumerator SellTicket()
    {
        //今あなたコイン持ちすぎだよ
        int all = 0;
        // Nothing is sold while the gold is at or above the cap.
        if(SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold())
        {
        	OpenPopupWindow(Language.Instance.GetText(316), string.Empty);
        	yield break;
        }

        //通信用のデータをまとめます
        int count = 0;
        // First pass counts the rows with a positive count, to size the arrays; the second pass
        // fills them.
        foreach (Transform child in sell_grid.transform)
        {
            if (int.Parse(child.transform.Find("count").GetComponent<UILabel>().text) > 0)
                ++count;
        }

        int[] selinning = new int[count];
        int[] sellticket = new int[count];


        if (count == 0)
        {
            OpenPopupWindow(Language.Instance.GetText(437), string.Empty);
            yield break;
        }
        index = 0;
        foreach (Transform child in sell_grid.transform)
        {
            count = int.Parse(child.transform.Find("count").GetComponent<UILabel>().text);
            if (count > 0)
            {
                arr = child.name.Split((char)'_');
                selinning[index] = int.Parse(arr[0]);
                sellticket[index] = count;
                index++;
                all += count;
            }
        }

        if (all == 0)
        {
            OpenPopupWindow(Language.Instance.GetText(437), string.Empty);
            yield break;
        }

        //値段売る
        WWWForm form = new WWWForm();
        // Sends allcount, then inning0/count0, inning1/count1 and so on, and the sellgold total
        // computed by Regulate.
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("allcount", selinning.Length);
        for (int i = 0; i < selinning.Length; ++i)
        {
            string inningtemp = string.Format("{0}{1}", "inning", i);
            form.AddField(inningtemp, selinning[i]);
            string counttemp = string.Format("{0}{1}", "count", i);
            form.AddField(counttemp, sellticket[i]);
        }
        form.AddField("gold", sellgold);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("PIGSELL", 0);
                    return;
                }
                if (wwwtext == "notenough")
                {
                    OpenPopupWindow(Language.Instance.GetText(681), string.Empty);
                    return;
                }
                AudioManager.Instance.Play((int)AudioManager._soundEffect.se_get, false, "effect");
                // The success reply is the new gold total as a plain integer.
                SaveLoadManager.Instance.SetProperty("gold", int.Parse(wwwtext));
                SetGoldLabel();

                tempstr2 = tempstr[1].Split('_');
                // Sold tickets are taken off each inning's winning lane in the local records, so
                // the next sell list shows what is left.
                for (int i = 0; i < selinning.Length; ++i)
                {
                    tempTicket = ticketList[selinning[i]];
                    tempTicket.racer[tempTicket.winnum - 1] -= sellticket[i];
                    ticketList[selinning[i]] = tempTicket;

                }

                Popup_sell.SetActive(false);
                OpenPopupInvoke(Language.Instance.GetText(523), false);
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("PIGSELL", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "PIGRACE/deletePigTicketCount.php", "pig_delticket", sv, true));
    }
    /// <summary>
    /// Shows a short toast: red styling without the side pieces, or blue with them. It restarts the
    /// fade coroutine by name, so a second call starts the fade over.
    /// </summary>
    public void OpenPopupInvoke(string text, bool isRed = false)
    {
        if (isRed)
        {
            popup_invokeObj.transform.Find("left").gameObject.SetActive(false);
            popup_invokeObj.transform.Find("right").gameObject.SetActive(false);
            popup_invokeObj.transform.Find("back").GetComponent<UISprite>().spriteName = "checkback_red";
            popup_invokeObj.transform.Find("line_up").GetComponent<UISprite>().spriteName = "checkback_red_outline";
            popup_invokeObj.transform.Find("line_down").GetComponent<UISprite>().spriteName = "checkback_red_outline";
            popup_invokeObj.transform.Find("label").GetComponent<UILabel>().color = new Color(255/255f, 134/255f, 96/255f);
        }
        else
        {
            popup_invokeObj.transform.Find("left").gameObject.SetActive(true);
            popup_invokeObj.transform.Find("right").gameObject.SetActive(true);
            popup_invokeObj.transform.Find("back").GetComponent<UISprite>().spriteName = "checkback_blue";
            popup_invokeObj.transform.Find("line_up").GetComponent<UISprite>().spriteName = "checkback_blue_outline";
            popup_invokeObj.transform.Find("line_down").GetComponent<UISprite>().spriteName = "checkback_blue_outline";
            popup_invokeObj.transform.Find("label").GetComponent<UILabel>().color = Color.white;
        }
        popup_invokeObj.SetActive(true);
        popup_invokeObj.transform.Find("label").GetComponent<UILabel>().text = text;
        popup_invokeObj.transform.Find("label").GetComponent<UILabel>().MakePixelPerfect();

        StopCoroutine("PopupInvokeAnimation");
        StartCoroutine("PopupInvokeAnimation");
    }
    /// <summary>
    /// Fades in by 0.1 every 0.02 s, about ten steps, holds for one second, fades out the same way,
    /// then hides the object.
    /// </summary>
    IEnumerator PopupInvokeAnimation()
    {
        UIPanel temppanel = popup_invokeObj.GetComponent<UIPanel>();
        temppanel.alpha = 0;
        while(true)
        {
            temppanel.alpha += 0.1f;
            yield return new WaitForSeconds(0.02f);
            if(temppanel.alpha >= 1)
                break;
        }
        yield return new WaitForSeconds(1.0f);
        while(true)
        {
            temppanel.alpha -= 0.1f;
            yield return new WaitForSeconds(0.02f);
            if(temppanel.alpha <= 0)
                break;
        }
        popup_invokeObj.SetActive(false);
    }

    //ウィンドウを閉じる
    void CloseMenu(GameObject g)
    {
        // Hides the button's parent window; when isExit is set, the scene returns to Menu instead
        // of staying open.
        AudioManager.Instance.Play((int)AudioManager._soundEffect.se_system_cancel, false, "effect");
        g.transform.parent.gameObject.SetActive(false);
        if (isExit)
            SceneManager.Instance.LoadScene("Menu"); //メニューに戻す
    }
    /// <summary>
    /// Closes only the window, with no scene change; OpenPopupWindow selects this when given an
    /// empty funcName.
    /// </summary>
    void ParentClose(GameObject g)
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.se_system_cancel, false, "effect");
        g.transform.parent.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Stops the coroutines running on this component, including CheckTime and the fade.
        // Requests started on BackGround.Instance keep running.
        StopAllCoroutines();
    }
}
