/*
 * Builds a status board that shows army supply, counts of lab and blacksmith upgrades available,
 * and a list of playable modes, and routes clicks to MenuManager screens. StartInit must run
 * first: it sets menuMng, the row prefab and realday, and fills the labels. Init then runs as a
 * coroutine. It refreshes the labels and icons and starts the PigraceTime loop. On its first run
 * it also waits for GetDailyData's server reply and builds the rows through LeftInit. ClickRight
 * reads a clicked row's name to choose a screen and hides the board when one opens. Close and
 * OnDisable stop the running coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class StateBoard : MonoBehaviour
{
    public MenuManager menuMng;
    public GameObject root_left;
    public UILabel label_pigrace;
    public UILabel label_myzip;
    public UILabel label_barracks;
    public UILabel label_lab;
    public UILabel label_scroll;
    public UILabel label_rune;
    public UISprite icon_pigrace;
    public UISprite icon_myzip;
    public UISprite icon_barracks;
    public UISprite icon_lab;
    public UISprite icon_scroll;
    public UISprite icon_rune;

    private GameObject prefab_left;
    /// <summary>
    /// Parsed from the "weekend" save entry in StartInit. It is compared with each weekStageList
    /// entry's day to pick today's daily stages, both for the server request and for the rows.
    /// </summary>
    private int realday;

    public UILabel label_delay;
    /// <summary>
    /// Replaced with the server's flat JSON object of string keys and values when GetDailyData
    /// succeeds; otherwise it stays as it was.
    /// </summary>
    public Dictionary<string, string> dailydata = new Dictionary<string, string>();
    /// <summary>
    /// StartInit resets this to false, so the next Init fetches daily data and builds the rows
    /// again.
    /// </summary>
    bool firstload;
    /// <summary>
    /// Shared scratch value: the level of the first lab or blacksmith building index. LabCheck and
    /// SmithCheck read it, and LabCheck overwrites it with the blacksmith level partway through.
    /// </summary>
    int buildingLevel;
    /// <summary>
    /// str and arr are scratch values reused by StartInit, Init and ClickRight.
    /// </summary>
    string str;
    string[] arr;
    bool successDailyData;

    int day;
    int deon;
    int undeon;
    /// <summary>
    /// Set in LeftInit to the row index that follows the last daily row. The stage row takes index
    /// 0, so three daily rows (1, 2, 3) leave this at 4.
    /// </summary>
    int maxDailyIndex;
    public void StartInit(MenuManager _mng)
    {
        menuMng = _mng;
        firstload = false;
        prefab_left = Resources.Load("UI/stateboarditem") as GameObject;
        // int.Parse throws if the saved "weekend" value isn't numeric.
        realday = int.Parse(SaveLoadManager.Instance.GetSaveData("weekend"));

        //마이크루
        str = SaveLoadManager.Instance.GetBuildIndexs("lab");
        // GetBuildIndexs joins indexes with '|' and only the first index's level is read. An empty
        // string means no lab exists, so the level is 0 and arr[0] is never used.
        arr = str.Split('|');
        if (str != string.Empty)
            buildingLevel = SaveLoadManager.Instance.GetBuildingLevel("lab", arr[0]);
        else
            buildingLevel = 0;

        label_myzip.text = Language.Instance.GetText(417);
        label_myzip.MakePixelPerfect();

        //주둔소
        int i = 0;
        int allsolidier = 0;
        // Supply in use is each of the first 8 soldier types' count times its per-unit supply,
        // plus the queued units in barrackWaitList. For example, 3 units of supply 2 plus 1 queued
        // unit of supply 5 gives 11.
        for (i = 0; i < 8; i++)
        {
            allsolidier +=
                SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i])
                * DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[i]].supply;
        }

        for (i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++)
        {
            allsolidier +=
                SaveLoadManager.Instance.barrackWaitList[i].count
                * DataBase.Instance.solidierInfoList[SaveLoadManager.Instance.barrackWaitList[i].itemname].supply;
        }
        // Shown as used supply over GetSupply().
        label_barracks.text = Language.Instance.GetText(49) + " : " + allsolidier + " / " + SaveLoadManager.Instance.GetSupply();
        label_barracks.MakePixelPerfect();

        //마이크루 체크
        if (buildingLevel > 0)
            LabCheck();
        // When no lab exists, LabCheck is skipped and labnum keeps whatever it last held, starting
        // from 0.
        label_lab.text = Language.Instance.GetText(418) + " " + labnum;
        label_lab.MakePixelPerfect();

        //스크롤
        str = SaveLoadManager.Instance.GetBuildIndexs("blacksmith");
        arr = str.Split('|');
        if (str != string.Empty)
            buildingLevel = SaveLoadManager.Instance.GetBuildingLevel("blacksmith", arr[0]);
        else
            buildingLevel = 0;
        if (buildingLevel > 0)
            SmithCheck();
        // As with labnum, smithnum is reset only inside SmithCheck.
        label_scroll.text = Language.Instance.GetText(419) + " " + smithnum;
        label_scroll.MakePixelPerfect();

        //스카이몰
        label_rune.text = string.Empty;
        label_rune.MakePixelPerfect();

        transform.localPosition = Vector3.zero;
    }

    int labnum = 0;
    int smithnum = 0;
    /// <summary>
    /// Reads menuMng, prefab_left and realday, which StartInit sets, so StartInit must run first.
    /// </summary>
    public IEnumerator Init()
    {
        menuMng.worldCol.SetActive(true);

        // Loading text 544 shows while data is fetched. It is hidden once daily data succeeds and
        // replaced by text 545 on failure.
        label_delay.text = Language.Instance.GetText(544);
        label_delay.enabled = true;
        label_delay.MakePixelPerfect();

        //마이크루
        str = SaveLoadManager.Instance.GetBuildIndexs("lab");
        // Repeats StartInit's label refresh so the counts reflect the current save data each time
        // Init runs.
        arr = str.Split('|');
        if (str != string.Empty)
            buildingLevel = SaveLoadManager.Instance.GetBuildingLevel("lab", arr[0]);
        else
            buildingLevel = 0;

        label_myzip.text = Language.Instance.GetText(417);
        label_myzip.MakePixelPerfect();
        int i = 0;
        //주둔소
        int allsolidier = 0;
        for (i = 0; i < 8; i++)
        {
            allsolidier +=
                SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i])
                * DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[i]].supply;
        }

        for (i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++)
        {
            allsolidier +=
                SaveLoadManager.Instance.barrackWaitList[i].count
                * DataBase.Instance.solidierInfoList[SaveLoadManager.Instance.barrackWaitList[i].itemname].supply;
        }
        label_barracks.text = Language.Instance.GetText(49) + " : " + allsolidier + " / " + SaveLoadManager.Instance.GetSupply();
        label_barracks.MakePixelPerfect();

        //마이크루 체크
        if (buildingLevel > 0)
            LabCheck();
        
        label_lab.text = Language.Instance.GetText(418) + " " + labnum;
        label_lab.MakePixelPerfect();

        //스크롤
        str = SaveLoadManager.Instance.GetBuildIndexs("blacksmith");
        arr = str.Split('|');
        if (str != string.Empty)
            buildingLevel = SaveLoadManager.Instance.GetBuildingLevel("blacksmith", arr[0]);
        else
            buildingLevel = 0;
        if (buildingLevel > 0)
            SmithCheck();
        label_scroll.text = Language.Instance.GetText(419) + " " + smithnum;
        label_scroll.MakePixelPerfect();

        //스카이몰
        label_rune.text = string.Empty;
        label_rune.MakePixelPerfect();


        //아이콘 설정
        if (SaveLoadManager.Instance.GetBuildIndexs("blacksmith") == string.Empty)
            icon_scroll.spriteName = "state_icon_scroll_off";
        else
            icon_scroll.spriteName = "state_icon_scroll_on";

        // Like the scroll icon above, this checks only whether a "blackplace" index exists, not
        // its level. The pig race icon follows the active state of the menu's button.
        if (SaveLoadManager.Instance.GetBuildIndexs("blackplace") == string.Empty)
            icon_rune.spriteName = "state_icon_rune_off";
        else
            icon_rune.spriteName = "state_icon_rune_on";

        if (!menuMng.btn_pigrace.activeSelf)
            icon_pigrace.spriteName = "state_icon_pigrace_off";
        else
            icon_pigrace.spriteName = "state_icon_pigrace_on";

        // Started before the daily fetch so the pig race label keeps updating while the board
        // waits. StopAllCoroutines in ClickRight, Close and OnDisable ends this endless loop.
        StartCoroutine("PigraceTime");

        // Only the first run fetches and builds rows, and it builds them and sets firstload even
        // if the fetch failed. Later runs don't fetch again: they hide label_delay if the earlier
        // fetch succeeded and show text 545 otherwise.
        if (!firstload)
        {
            // Yielding on StartCoroutine waits until GetDailyData, and through it the server
            // request, has finished.
            yield return StartCoroutine("GetDailyData");
            LeftInit();
            firstload = true;
            label_delay.enabled = false;
        }
        else if (successDailyData)
            label_delay.enabled = false;
        if (!successDailyData)
        {
            label_delay.text = Language.Instance.GetText(545);
            label_delay.MakePixelPerfect();
        }

        gameObject.SetActive(true);
    }

    void OnDisable()
    {
        // Ends PigraceTime and any pending Init or GetDailyData. The web request itself runs on
        // BackGround.Instance and is not stopped here, so its callback can still set dailydata and
        // successDailyData.
        StopAllCoroutines();
    }

    IEnumerator GetDailyData()
    {
        successDailyData = false;
        // Collects the deon of every weekStageList entry whose day equals realday, each followed
        // by '|'. For example, deons 2 and 5 give "2|5|"; the string stays empty when nothing
        // matches.
        string todaylist = string.Empty;
        for (int i = 0; i < DataBase.Instance.weekStageList.Count; i++)
        {
            day = DataBase.Instance.weekStageList[i].day;
            deon = DataBase.Instance.weekStageList[i].deon;
            undeon = DataBase.Instance.weekStageList[i].deonmax;
            if (realday == day)
                todaylist += deon + "|";
        }

        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("nowweek", realday);
        form.AddField("deonlist", todaylist);
        // A transport error opens the error popup with code 1, and the literal reply "error" opens
        // it with code 0; both leave successDailyData false. Any other reply is parsed as a flat
        // string-to-string JSON object.
        BackGround.ServerCallback sv = (iserror, wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("STATEGETDAILY", 0);
                }
                else
                {
                    dailydata = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
                    successDailyData = true;
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("STATEGETDAILY", 1);
            }
        };

        // The request runs on BackGround.Instance rather than this object. It is awaited here, but
        // this object's StopAllCoroutines does not stop it.
        yield return
                BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "DAILY/getDailyStage.php", "stateboard_getdailystage", sv, true));
    }

    /// <summary>
    /// Rows come from prefab_left under root_left, each 90 units below the last. The stage row
    /// comes first, then one row per weekStageList entry for realday, then the AI row. Each row's
    /// name encodes its action: the play button sends its click to ClickRight(GameObject), which
    /// reads the button's parent name.
    /// </summary>
    void LeftInit()
    {
        GameObject g;
        int i = 0;

        //메인바
        g = Instantiate(prefab_left) as GameObject;
        g.transform.parent = root_left.transform;
        g.transform.localPosition = new Vector3(0, i * -90, 0);
        g.transform.localScale = Vector3.one;
        g.transform.Find("label_title").GetComponent<UILabel>().text = Language.Instance.GetText(421);
        g.transform.Find("label_title").GetComponent<UILabel>().MakePixelPerfect();
        // Past tema 5 the row shows the cap "5 - 60" and the tema5 bar. Otherwise it shows the
        // saved max tema and stage; tema 3, for example, uses "state_bar_tema3".
        if (SaveLoadManager.Instance.GetMaxTema() > 5)
            g.transform.Find("label_time").GetComponent<UILabel>().text = 5 + " - " + 60;
        else
            g.transform.Find("label_time").GetComponent<UILabel>().text = SaveLoadManager.Instance.GetMaxTema() + " - " + SaveLoadManager.Instance.GetMaxStage();
        g.transform.Find("label_time").GetComponent<UILabel>().MakePixelPerfect();
        int temaIndex = SaveLoadManager.Instance.GetMaxTema();
        if (temaIndex > 5) temaIndex = 5;
        g.transform.Find("back").GetComponent<UISprite>().spriteName = "state_bar_tema" + temaIndex;

        g.transform.Find("btn_play").GetComponent<UIButtonMessage>().target = gameObject;
        g.transform.Find("btn_play").GetComponent<UIButtonMessage>().functionName = "ClickRight";
        // The stage row is playable, so its off overlay is hidden and its collider is left as the
        // prefab has it.
        g.transform.Find("off").GetComponent<UISprite>().enabled = false;
        g.transform.Find("label_off").GetComponent<UILabel>().enabled = false;
        g.name = "stage";

        i++;

        for (int j = 0; j < DataBase.Instance.weekStageList.Count; j++)
        {
            day = DataBase.Instance.weekStageList[j].day;
            if (day != realday)
                continue;

            deon = DataBase.Instance.weekStageList[j].deon;
			// A deon of 0 is treated as 1 for both the title lookup and the row name.
			if(deon == 0) deon = 1;

            g = Instantiate(prefab_left) as GameObject;
            g.transform.parent = root_left.transform;
            g.transform.localPosition = new Vector3(0, i * -90, 0);
            g.transform.localScale = Vector3.one;
            g.transform.Find("label_title").GetComponent<UILabel>().text = DataBase.Instance.weekStageNameList[deon.ToString()].title;
            g.transform.Find("label_title").GetComponent<UILabel>().MakePixelPerfect();
            g.transform.Find("label_time").GetComponent<UILabel>().text = string.Empty;
            g.transform.Find("label_time").GetComponent<UILabel>().MakePixelPerfect();
            g.transform.Find("back").GetComponent<UISprite>().spriteName = "state_bar_daily";
            // Daily rows are playable only while the menu's daily button is active. Otherwise the
            // collider is disabled and the off overlay shows text 485.
            if (menuMng.btn_daily.activeSelf)
            {
                g.transform.Find("btn_play").GetComponent<UIButtonMessage>().target = gameObject;
                g.transform.Find("btn_play").GetComponent<UIButtonMessage>().functionName = "ClickRight";
                g.transform.Find("btn_play").GetComponent<BoxCollider>().enabled = true;
                g.transform.Find("off").GetComponent<UISprite>().enabled = false;
                g.transform.Find("label_off").GetComponent<UILabel>().enabled = false;
            }
            else
            {
                g.transform.Find("btn_play").GetComponent<BoxCollider>().enabled = false;
                g.transform.Find("off").GetComponent<UISprite>().enabled = true;
                g.transform.Find("label_off").GetComponent<UILabel>().enabled = true;
                g.transform.Find("label_off").GetComponent<UILabel>().text = Language.Instance.GetText(485);
                g.transform.Find("label_off").GetComponent<UILabel>().MakePixelPerfect();
            }
            // The name format is daily_<day>_<deon>_<row>, for example "daily_3_2_1". ClickRight
            // splits it on '_' and uses parts 1 and 2 as the stage key and part 3 as the row
            // index.
            g.name = "daily_" + day +"_"+deon+"_"+i;

            i++;
            maxDailyIndex = i;
        }

        g = Instantiate(prefab_left) as GameObject;
        g.transform.parent = root_left.transform;
        g.transform.localPosition = new Vector3(0, i * -90, 0);
        g.transform.localScale = Vector3.one;
        g.transform.Find("label_title").GetComponent<UILabel>().text = Language.Instance.GetText(422);
        g.transform.Find("label_title").GetComponent<UILabel>().MakePixelPerfect();
        g.transform.Find("label_time").GetComponent<UILabel>().text = string.Empty;
        g.transform.Find("label_time").GetComponent<UILabel>().MakePixelPerfect();
        g.transform.Find("back").GetComponent<UISprite>().spriteName = "state_bar_ai";
        // The AI row follows the same rule as daily rows, keyed on the menu's AI button and using
        // text 486.
        if (menuMng.btn_ai.activeSelf)
        {
            g.transform.Find("btn_play").GetComponent<UIButtonMessage>().target = gameObject;
            g.transform.Find("btn_play").GetComponent<UIButtonMessage>().functionName = "ClickRight";
            g.transform.Find("btn_play").GetComponent<BoxCollider>().enabled = true;
            g.transform.Find("off").GetComponent<UISprite>().enabled = false;
            g.transform.Find("label_off").GetComponent<UILabel>().enabled = false;
        }
        else
        {
            g.transform.Find("btn_play").GetComponent<BoxCollider>().enabled = false;
            g.transform.Find("off").GetComponent<UISprite>().enabled = true;
            g.transform.Find("label_off").GetComponent<UILabel>().enabled = true;
            g.transform.Find("label_off").GetComponent<UILabel>().text = Language.Instance.GetText(486);
            g.transform.Find("label_off").GetComponent<UILabel>().MakePixelPerfect();
        }
        g.name = "ai";
    }

    /// <summary>
    /// Counts scrolls above level 0 whose current-level stat row needs a blacksmith level no higher
    /// than buildingLevel and whose required item count is in inventory. Stat keys are name + "_" +
    /// level, so a scroll at level 2 reads "&lt;name&gt;_2". Unlike LabCheck's scroll part, this
    /// checks the current level rather than the next one.
    /// </summary>
    void SmithCheck()
    {
        smithnum = 0;
        //기본무기 + 강화
        foreach (KeyValuePair<string, DataBase.scrollInfo> kv in DataBase.Instance.scrollInfoList)
        {
            if (SaveLoadManager.Instance.GetScrollLevel(kv.Key) == 0) continue;
            if (DataBase.Instance.scrollStatList[kv.Key + "_" + SaveLoadManager.Instance.GetScrollLevel(kv.Key)].smithlevel <= buildingLevel)
            {
                if (SaveLoadManager.Instance.GetItemInven(kv.Value.item.ToString()) >= DataBase.Instance.scrollStatList[kv.Key + "_" + SaveLoadManager.Instance.GetScrollLevel(kv.Key)].itemcount)
                    smithnum++;
            }
        }
    }

    /// <summary>
    /// Totals into labnum the upgrades that can start, skipping whatever the lab is busy with
    /// (nowLabKind plus nowLabName). It covers characters, pets and soldiers against the lab level,
    /// then scrolls against the blacksmith level. buildingLevel must hold the lab level on entry.
    /// </summary>
    void LabCheck()
    {
        labnum = 0;
        int i;
        int curlevel;
        int nextlevel;
        //에종 
        for (i = 0; i < 4; i++)
        {
            // For the first 4 characters below max level, one is counted when the lab level meets
            // the next level's lablevel; items aren't checked. For example, a character at level 3
            // reads "<name>_4".
            curlevel = SaveLoadManager.Instance.GetCharLevel(Constants.NAMELIST_CHAR[i]);
            nextlevel = curlevel + 1;
            if (SaveLoadManager.Instance.nowLabKind == "char" && SaveLoadManager.Instance.nowLabName == Constants.NAMELIST_CHAR[i])
                continue;
            if (DataBase.Instance.charInfoList[Constants.NAMELIST_CHAR[i]].maxlevel != curlevel)
            {
                if (buildingLevel >= DataBase.Instance.charStatList[Constants.NAMELIST_CHAR[i] + "_" + nextlevel].lablevel)
                    labnum++;
            }
        }

        //에그
        string petbillindex;
        string petbillgrade;
        foreach (KeyValuePair<string, SaveLoadManager._tagPetInven> kv in SaveLoadManager.Instance.petInven)
        {
            curlevel = SaveLoadManager.Instance.GetPetLevel(kv.Key);
            nextlevel = curlevel + 1;
            // Pet stat keys combine type and grade, followed by "_" and the next level.
            petbillindex = kv.Value.type + kv.Value.grade;
            petbillgrade = kv.Value.grade;
            if (SaveLoadManager.Instance.nowLabKind == "pet" && SaveLoadManager.Instance.nowLabName == kv.Key)
                continue;
            // A pet at max level still counts when its grade is jjuguri, lower or lowest. Other
            // max-level pets don't count, and below max both the lab level and the item count must
            // be met.
            if (DataBase.Instance.petInfoList[petbillindex].maxlevel == curlevel)
            {
                if (petbillgrade == "jjuguri" || petbillgrade == "lower" || petbillgrade == "lowest")
                    labnum++;
            }
            else
            {
                if (buildingLevel >= DataBase.Instance.petStatList[petbillindex + "_" + nextlevel].lablevel)
                {
                    if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[petbillindex].itemname) >= DataBase.Instance.petStatList[petbillindex + "_" + nextlevel].itemcount)
                        labnum++;
                }
            }
        }

        //솔져
        for (i = 0; i < 8; i++)
        {
            // Same rule as characters, applied to the 8 soldier types.
            curlevel = SaveLoadManager.Instance.GetSolidierLevel(Constants.NAMELIST_SOLIDIER[i]);
            nextlevel = curlevel + 1;
            if (SaveLoadManager.Instance.nowLabKind == "solidier" && SaveLoadManager.Instance.nowLabName == Constants.NAMELIST_SOLIDIER[i])
                continue;
            if (DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[i]].maxlevel != curlevel)
            {
                if (buildingLevel >= DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[i] + "_" + nextlevel].lablevel)
                    labnum++;
            }
        }

        //스크롤
        string smithIndexs = SaveLoadManager.Instance.GetBuildIndexs("blacksmith");
        string[] smithArr = smithIndexs.Split('|');
        // From here buildingLevel holds the blacksmith level, and it keeps that value after
        // return.
        if (smithIndexs != string.Empty)
            buildingLevel = SaveLoadManager.Instance.GetBuildingLevel("blacksmith", smithArr[0]);
        else
            buildingLevel = 0;
        // Fills slots in scrollInfoList's enumeration order and expects at most 5 entries.
        string[] scrollnum = new string[5];
        int cnt = 0;
        foreach (KeyValuePair<string, DataBase.scrollInfo> kv in DataBase.Instance.scrollInfoList)
        {
            scrollnum[cnt] = kv.Key;
            cnt++;
        }

        for (i = 0; i < 5; i++)
        {
            curlevel = SaveLoadManager.Instance.GetScrollLevel(scrollnum[i]);
            if (curlevel == 0)
                continue;
            nextlevel = curlevel + 1;

            if (SaveLoadManager.Instance.nowLabKind == "scroll" && SaveLoadManager.Instance.nowLabName == scrollnum[i])
                continue;
            // A scroll below max level counts when the blacksmith level meets the next level's
            // smithlevel; items aren't checked, unlike in SmithCheck.
            if (DataBase.Instance.scrollInfoList[scrollnum[i]].maxlevel != curlevel)
            {
                if (buildingLevel >= DataBase.Instance.scrollStatList[scrollnum[i] + "_" + nextlevel].smithlevel)
                {
                    labnum++;
                }
            }
        }
    }
    IEnumerator PigraceTime()
    {
        while (true)
        {
            // Copies menuMng.label_pigrace behind the prefix text 420 every 0.5 seconds until the
            // coroutines are stopped.
            label_pigrace.text = Language.Instance.GetText(420) + " " + menuMng.label_pigrace.text;
            yield return new WaitForSeconds(0.5f);
        }
    }
    bool isOpen;
    float tempVal;
	// Update is called once per frame
	public void Update ()
    {
    
    }

    public void ClickRight(GameObject g)
    {
        // Called by the rows' play buttons. The button's parent is the row, and the row's name
        // picks the action.
        ClickRight(g.transform.parent.name);
    }
    public void ClickRight(string str)
    {
        // isOpen starts true, so the stage, ai and daily cases, the pig race popup branch and any
        // unmatched name all hide the board. Cases that call a bool-returning Open method keep the
        // board visible when it returns false.
        isOpen = true;
        menuMng.tempBuilding.RemoteClose();
        arr = str.Split('_');
        switch(arr[0])
        {
            case "pigrace":
                if (menuMng.btn_pigrace.activeSelf)
                {
                    isOpen = true;
                    menuMng.OpenPigRace();
                }
                else
                    menuMng.OpenPopupWindow(Language.Instance.GetText(402));
                break;
            case "myzip":
                isOpen = menuMng.OpenMyZip();
                break;
            case "barracks":
                isOpen = menuMng.OpenBarracks2();
                break;
            case "lab":
                isOpen =    menuMng.OpenLab();
                break;
            case "scroll":
                isOpen = menuMng.OpenBlackSmith();
                break;
            case "rune":
                isOpen = menuMng.OpenDarkPlace();
                break;
            case "stage":
                if (SaveLoadManager.Instance.GetMaxTema() > 5)
                    menuMng.StartCoroutine(menuMng.OpenStageLine(menuMng.btn_boss[4], 2));
                else
                    menuMng.StartCoroutine(menuMng.OpenStageLine(menuMng.btn_boss[SaveLoadManager.Instance.GetMaxTema()], (SaveLoadManager.Instance.GetNowStage() - 1) / 20));
                break;
            case "ai":
                menuMng.OpenAIBattle();
                break;
            case "daily":
                // Maps the row index to a 0-to-1 value: index 0 gives 0, maxDailyIndex - 1 gives
                // 1, and other indexes give index / maxDailyIndex. With maxDailyIndex 4, row 2
                // gives 0.5.
                if (int.Parse(arr[3]) == 0)
                    tempVal = 0;
                else if (int.Parse(arr[3]) == maxDailyIndex-1)
                    tempVal = 1;
                else
                    tempVal = (float.Parse(arr[3]) / maxDailyIndex);
                // The stage key is passed as "<day>_<deon>".
                menuMng.OpenDailyStageSelect(arr[1] + "_" + arr[2], tempVal);
                break;
        }
        if (isOpen)
        {
            StopAllCoroutines();
            gameObject.SetActive(false);
        }
    }

    public void Close()
    {
        AudioManager.Instance.Play(72, false, "effect", 1);
        StopAllCoroutines();
        menuMng.ClosePopupWorldCheck(gameObject);
        gameObject.SetActive(false);
    }
}
