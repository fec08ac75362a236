/*
 * Runs the blacksmith window, which has a make tab that queues scroll crafting for one building
 * and a lab tab that researches the next level of a scroll. StartInit builds the make slots once
 * from DataBase.Instance.scrollInfoList. Each Init then binds the window to a building index,
 * rebuilds the wait rows, builds or reuses the lab slots and opens the make tab. Clicks arrive
 * through UIButtonMessage function names set on the slots, and each handler checks gold, items,
 * cash and a four-scroll cap before starting a SaveLoadManager coroutine whose callback refreshes
 * the UI. Many scratch fields are shared between methods, so one call can overwrite values another
 * set just before.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// StartInit must run before Init or ChangeMenu, because it creates the make slots and fills
/// scrollName and scrollName_str, which every later method indexes.
/// </summary>
public class BlackSmith : MonoBehaviour
{
    /// <summary>
    /// Set by StartInit; every popup, atlas lookup, tutorial flag and cash conversion in this class
    /// goes through it.
    /// </summary>
    public MenuManager menuMng;
    //BlackSmith
    public GameObject[] outmenu = new GameObject[2]; // 블랙 스미스 창의 메뉴를 표시해 줄 오브젝트
    /// <summary>
    /// LAB keeps the default 0 and MAKE is 1, so the two of them address the two entries of outmenu
    /// that ChangeMenu switches between on and off sprites.
    /// </summary>
    private int LAB; // 연구창
    private int MAKE = 1; // 제작창
    /// <summary>
    /// StartInit parents one make slot per scroll here, spaced 220 units apart on x.
    /// </summary>
    public Transform root_makescroll; // 스크롤을 생성시킬 오브젝트
    /// <summary>
    /// Holds one wait row per queued scroll name; WaitListInit names each row after its scroll so
    /// it can find, reuse or destroy it, and the object must carry a UIScrollView.
    /// </summary>
    public Transform root_makeup; // 제작 대기 목록을 보여줄 오브젝트
    public GameObject panel_lab; // 연구 패널
    public GameObject panel_make; // 제작 패널
    /// <summary>
    /// Both prefabs are loaded by path from a Resources folder in StartInit.
    /// </summary>
    private GameObject prefab_up; // 제작 목록 오브젝트
    private GameObject prefab_scroll; // 스크롤 제작 오브젝트

    private GameObject temp_obj; // 임시 오브젝트

    /// <summary>
    /// Stat key of the form name_level for the current level, built by SetScrollInfo and
    /// CheckDownCash.
    /// </summary>
    private string now_name; // 현재 선택되고 있는 스크롤 이름
    /// <summary>
    /// Five keys in scrollInfoList enumeration order; slot i in every make and lab array refers to
    /// scrollName[i].
    /// </summary>
    private string[] scrollName; // 스크롤 이름 목록
    /// <summary>
    /// Inverse of scrollName, used to turn a scroll key back into its slot index, for example in
    /// SetScrollUpgradeTime.
    /// </summary>
    private Dictionary<string, int> scrollName_str = new Dictionary<string, int>(); // 스크롤 이름을 인덱스로 변환 시켜주는 딕셔너리
    /// <summary>
    /// Filled in StartInit with each distinct item type used by the scrolls, in first-seen order.
    /// </summary>
    private List<string> tempItemList = new List<string>(); // 스크롤 제작에 쓰이는 아이템 종류 목록
    /// <summary>
    /// Scroll key of the make slot last clicked in CreateScroll.
    /// </summary>
    private string selectName; // 현재 선택된 스크롤의 이름
    private Transform tempTrans; // 임시 트렌스폼

    /// <summary>
    /// Per-slot make widgets below are all indexed like scrollName and are filled in StartInit.
    /// </summary>
    private GameObject[] smithmakeitem = new GameObject[5]; // 각 스크롤에 대한 컨테이너 오브젝트
    private UISprite[] sprite_make_scroll_item = new UISprite[5]; // 각 스크롤에 대한 아이템 이미지
    private UISprite[] sprite_make_scroll_back = new UISprite[5]; // 각 스크롤에 대한 백그라운드 이미지
    private UISprite[] sprite_make_scroll_itemguage = new UISprite[5]; // 각 스크롤에 대한 아이템 게이지 스프라이트
    private UILabel[] label_make_scroll_not = new UILabel[5]; // 각 스크롤의 부족 글씨
    private UILabel[] label_make_scroll_item = new UILabel[5]; // 각 스크롤의 부족 아이템 글씨
    private UILabel[] label_make_scroll_level = new UILabel[5]; // 각 스크롤의 레벨
    private UILabel[] label_make_scroll_price = new UILabel[5]; // 각 스크롤의 가격
    private UILabel[] label_make_scroll_time = new UILabel[5]; // 각 스크롤의 제작 시간
    /// <summary>
    /// Shared counter used by StartInit, CreateScroll, WaitListInit, ScrollInit and Init_Scroll;
    /// each of them assigns it before reading it.
    /// </summary>
    private int index; // 인덱스
    private GameObject tempObj;
    /// <summary>
    /// Scroll level scratch value shared by RefreshList, SetScrollInfo, Init_Scroll, CheckDownCash
    /// and the upgrade handlers.
    /// </summary>
    private int temp_level;

    /// <summary>
    /// Caption under the tabs, set from text 471 or 472 by ChangeMenu.
    /// </summary>
    public UILabel label_small;

    public UILabel label_make_allcash; // 바로 완료에 필요한 캐쉬
    public UILabel label_make_alltime; // 제작하는데 총 걸리는 시간
    public UILabel label_make_allcount; // 보유 스크롤 개수
    /// <summary>
    /// WaitListInit enables it, and switches it to the off sprite with its BoxCollider disabled
    /// only when the wait list is empty.
    /// </summary>
    public UISprite btn_make_complete; // 바로완료 버튼

    /// <summary>
    /// Three sprites that UpgradeMakeAni slides across the make panel while anything is queued.
    /// </summary>
    public UISprite[] upAni = new UISprite[3]; // 제작 목록 에니메이션 이미지들

    private int all_count;

    /// <summary>
    /// Reusable flag: in StartInit it means an item type is not yet listed, in Init_Scroll that the
    /// slot can be upgraded now.
    /// </summary>
    private bool life;
    /// <summary>
    /// Building index given to Init; wait entries are filtered by it, it keys makeStartTimeList,
    /// and the level-up calls pass it through int.Parse, so it must hold an integer.
    /// </summary>
    private string buildIndex;
    /// <summary>
    /// Lets Init register this window with AddPopup only once per opening; Close clears it.
    /// </summary>
    private bool isFirst = false;

    /// <summary>
    /// Sum of counts over every wait-list entry, all buildings included, computed in CreateScroll.
    /// </summary>
    private int tempScrollCount;
    private int tempcount;
    private string tempStr2;
    private GameObject tempWait;
    private Transform transWait;
    private string tempName;
    private int tempCount;
    /// <summary>
    /// Per-copy craft time after the guild reduction; GetAllTime and CheckGuage both overwrite it.
    /// </summary>
    private float tempTime;
    /// <summary>
    /// Seconds value being formatted in WaitListInit, RefreshAllCash and CheckGuage.
    /// </summary>
    private float tempMaxTime;
    /// <summary>
    /// days, hours, minute and second hold the split of whichever seconds value was formatted last.
    /// </summary>
    private int days;
    private int hours;
    private int minute;
    private int second;
    /// <summary>
    /// Time text built by every formatting block; GetAllTime also writes a scroll key into it, so a
    /// time string must be given to its label before GetAllTime runs.
    /// </summary>
    private string tempStr;
    /// <summary>
    /// Wait-list entry under inspection; entries carry buildindex, itemname and count.
    /// </summary>
    private SaveLoadManager._tagMakeWaitList tempMake;
    /// <summary>
    /// Stays true while a wait row's name has no matching entry for this building.
    /// </summary>
    private bool destroyCheck;
    /// <summary>
    /// deleteObj and deleteName carry the clicked row from DeleteWaitList to the DeleteRefresh
    /// callback, so they must stay as set until that callback runs.
    /// </summary>
    private GameObject deleteObj;
    private string deleteName;

    /// <summary>
    /// One-time setup: loads the prefabs, indexes the scrolls both ways and creates a make slot for
    /// each scroll.
    /// </summary>
    public void StartInit(MenuManager _mng)
    {
        menuMng = _mng;

        // Sized to five to match the per-scroll arrays and the 0 to 4 loops, so scrollInfoList
        // must not hold more than five keys.
        scrollName = new string[5];

        prefab_up = Resources.Load("UI/smith_createlist") as GameObject;
        prefab_scroll = Resources.Load("UI/smith_scroll") as GameObject;

        index = 0;

        //리스트 초기화
        foreach (KeyValuePair<string, DataBase.scrollInfo> row in DataBase.Instance.scrollInfoList)
        {
            // Dictionary.Add throws if the same key arrives twice, so keys must be unique, as a
            // dictionary enumeration already guarantees.
            scrollName[index] = row.Key;
            scrollName_str.Add(row.Key, index);
            index++;
        }

        // Builds the distinct item list: an item type is added only when no earlier scroll used
        // it.
        tempItemList.Clear();
        for (int i = 0; i < 5; i++)
        {
            // life starts true for each scroll and drops to false when its item type is already in
            // the list.
            life = true;
            
            DataBase.scrollInfo tempScrollType = DataBase.Instance.scrollInfoList[scrollName[i]];
            // For example, if scrolls 0 and 2 share one item type, the list gets it once, at the
            // position of scroll 0.
            string itemtype = tempScrollType.item.ToString();
                
            for (int j = 0; j < tempItemList.Count; j++)
            {
                if (tempItemList[j] == itemtype)
                {
                    life = false;
                    break;
                }
            }

            if (life)
            {
                tempItemList.Add(itemtype);
            }
        }

        // Second pass in the same enumeration order, so the slot index here equals scrollName_str
        // for each key.
        index = 0;
        foreach (KeyValuePair<string, DataBase.scrollInfo> row in DataBase.Instance.scrollInfoList)
        {
            tempObj = Instantiate(prefab_scroll) as GameObject;
            // The slot is named after the scroll key; CreateScroll reads this name to learn which
            // scroll was clicked.
            tempObj.name = row.Key;

            tempTrans = tempObj.transform;

            // Assigning Transform.parent keeps the world transform, so scale and local position
            // are set again right after.
            tempTrans.parent = root_makescroll.transform;
            tempTrans.localScale = Vector3.one;
            // Slots sit side by side at x 0, 220, 440, 660 and 880.
            tempTrans.transform.localPosition = new Vector3((index * 220), 0, 0);

            smithmakeitem[index] = tempObj;
            tempTrans.Find("img").GetComponent<UISprite>().spriteName = "scroll_" + row.Key;
            tempTrans.Find("img").GetComponent<UISprite>().MakePixelPerfect();

            // ViewScroll takes the parent name of this icon as the scroll key, so the icon must
            // stay a direct child of the slot.
            tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().target = this.gameObject;
            tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "ViewScroll";

            label_make_scroll_level[index] = tempTrans.Find("label_level").GetComponent<UILabel>();
            label_make_scroll_item[index] = tempTrans.Find("itemlabel_0").GetComponent<UILabel>();
            label_make_scroll_not[index] = tempTrans.Find("label_not").GetComponent<UILabel>();
            label_make_scroll_price[index] = tempTrans.Find("label_input").GetComponent<UILabel>();
            label_make_scroll_time[index] = tempTrans.Find("label_time").GetComponent<UILabel>();
            sprite_make_scroll_item[index] = tempTrans.Find("itemimg_0").GetComponent<UISprite>();
            sprite_make_scroll_back[index] = tempTrans.Find("back").GetComponent<UISprite>();
            sprite_make_scroll_itemguage[index] = tempTrans.Find("itemguage_input").GetComponent<UISprite>();
            // Gauges start empty; RefreshList fills them.
            sprite_make_scroll_itemguage[index].fillAmount = 0.0f;
            // Only the target is set here; RefreshList sets or clears the function name depending
            // on whether the scroll is owned.
            tempObj.GetComponent<UIButtonMessage>().target = this.gameObject;

            index++;
        }

        // Resets this window to the origin of its parent.
        this.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Opens the window for one building: binds buildIndex, rebuilds the make queue and the lab
    /// slots, and shows the make tab.
    /// </summary>
    public void Init(string _buildIndex)
    {
        menuMng.worldCol.SetActive(true);
        
        // AddPopup runs once per opening; Close resets isFirst so the next Init registers again.
        if (!isFirst)
        {
            isFirst = true;
            menuMng.AddPopup(this.gameObject);
        }

        buildIndex = _buildIndex;
        // Totals start cleared; WaitListInit and RefreshAllCash fill them when something is
        // queued.
        label_make_allcash.text = "0";
        label_make_alltime.text = string.Empty;

        // WaitListInit may already start UpgradeMakeAni; the lines after it stop it, hide the
        // arrows and restart it cleanly when anything is queued.
        WaitListInit();
        all_count = 0;

        for (int i = 0; i < 3; i++)
        {
            upAni[i].gameObject.SetActive(false);
        }
        // StopCoroutine with a string only stops coroutines started with the same string, which is
        // how this class starts UpgradeMakeAni.
        this.StopCoroutine("UpgradeMakeAni");

        if (SaveLoadManager.Instance.scrollWaitList.Count > 0)
        {
            // Cleared first because a stopped run leaves isUpAni true, and the coroutine exits at
            // once while it is set.
            isUpAni = false;
            this.StartCoroutine("UpgradeMakeAni");
        }

        // Builds or reuses the lab slots and starts the CheckDownCash timer.
        ScrollInit();

        // The make tab is always the one shown first.
        ChangeMenu("menu_make");
    }

    /// <summary>
    /// Tab click handler: the clicked tab's GameObject name selects the panel, so the tab objects
    /// must be named menu_lab or menu_make.
    /// </summary>
    public void ChangeMenu(GameObject g)
    {
        AudioManager.Instance.Play(9, false, "effect");
        ChangeMenu(g.name);
    }

    /// <summary>
    /// Hides both panels and switches both tabs off before turning one on; any other string leaves
    /// both panels hidden.
    /// </summary>
    public void ChangeMenu(string str)
    {
        // 제작 연구

        panel_lab.SetActive(false); // 연구 패널 비활성화
        panel_make.SetActive(false); // 제작 패널 비활성화

        outmenu[LAB].GetComponent<UISprite>().spriteName = "tab_blacksmith_lab_off";
        outmenu[MAKE].GetComponent<UISprite>().spriteName = "tab_blacksmith_make_off";

        switch (str)
        {
            case "menu_lab": // 연구 이미지를 그림
                panel_lab.SetActive(true); // 연구 패널 활성화
                outmenu[LAB].GetComponent<UISprite>().spriteName = "tab_blacksmith_lab_on";
                label_small.text = Language.Instance.GetText(471);
                // Switching to the lab redraws the lab slots from current levels, gold and items.
                Init_Scroll();
                break;
            case "menu_make": // 제작 이미지를 그림
                panel_make.SetActive(true); // 제작 패널 활성화
                outmenu[MAKE].GetComponent<UISprite>().spriteName = "tab_blacksmith_make_on";
                label_small.text = Language.Instance.GetText(472);
                // Switching to make redraws the make slots the same way.
                RefreshList();
                break;
        }
    }

    /// <summary>
    /// Redraws each of the five make slots with level, item need and gauge, price and craft time,
    /// all read from the stat row for the scroll's current level.
    /// </summary>
    private void RefreshList()
    {
        for (int i = 0; i < 5; i++)
        {
            // 스크롤의 이름에서 스크롤의 정보를 가져온다
            DataBase.scrollInfo info = DataBase.Instance.scrollInfoList[scrollName[i]];
            string itemtype = info.item.ToString();

            // 현재 레벨에 해당하는 스크롤의 정보를 가져온다
            temp_level = SaveLoadManager.Instance.GetScrollLevel(scrollName[i]);
            // A scroll not yet owned (level 0) is looked up with level 1, so the key becomes
            // name_1.
            if (temp_level == 0)
            {
                temp_level = 1;
            }

            // Stat rows are keyed by name and level, for example a scroll at level 3 reads name_3.
            int needItemSize = DataBase.Instance.scrollStatList[scrollName[i] + "_" + temp_level].itemcount;

            // 스크롤의 레벨을 보여준다
            label_make_scroll_level[i].text = Language.Instance.GetText(43) + " " + temp_level;
            // Every slot first gets the normal back and the CreateScroll click; the branches below
            // may upgrade the back or clear the click.
            sprite_make_scroll_back[i].atlas = menuMng.GetAtlas("popup");
            sprite_make_scroll_back[i].spriteName = "slot_normal";
            smithmakeitem[i].GetComponent<UIButtonMessage>().functionName = "CreateScroll";

            sprite_make_scroll_itemguage[i].fillAmount = 0.0f;

            // 스크롤을 가지고 있지 않았다면 아이콘과 돈을 숨긴다
            if (SaveLoadManager.Instance.GetScrollLevel(scrollName[i]) == 0)
            {
                // Not owned: show text 465, hide the price and item widgets and clear the function
                // name on the slot's button.
                label_make_scroll_not[i].gameObject.SetActive(true);
                label_make_scroll_not[i].text = Language.Instance.GetText(465);
                label_make_scroll_price[i].gameObject.SetActive(false);
                smithmakeitem[i].GetComponent<UIButtonMessage>().functionName = string.Empty;

                sprite_make_scroll_itemguage[i].gameObject.SetActive(false);
                sprite_make_scroll_item[i].gameObject.SetActive(false);
                label_make_scroll_item[i].gameObject.SetActive(false);
            }
            // 보여주고 싶다면
            else
            {
                // 개수 보여주기
                label_make_scroll_not[i].gameObject.SetActive(false);
                label_make_scroll_price[i].gameObject.SetActive(true);

                sprite_make_scroll_itemguage[i].gameObject.SetActive(true);
                sprite_make_scroll_item[i].gameObject.SetActive(true);
                label_make_scroll_item[i].gameObject.SetActive(true);

                // While the tutorial panel is up and its scroll step is not closed, meteo needs no
                // items here and shows a price of 0 further down.
                if (menuMng.panel_tuto.activeSelf && !menuMng.mng_tuto.isCloseScroll && scrollName[i] == "meteo")
                {
                    needItemSize = 0;
                }

                // 보유하고 있는 아이템이 부족할 시
                if (SaveLoadManager.Instance.GetItemInven(itemtype) < needItemSize)
                {
                    // Only a slot with enough items gets the slot_on back; gold is not part of
                    // that choice.
                    label_make_scroll_item[i].color = Constants.COLOR_DEFAULTRED;
                }
                else
                {
                    label_make_scroll_item[i].color = Color.white;
                    sprite_make_scroll_back[i].atlas = menuMng.GetAtlas("popup");
                    sprite_make_scroll_back[i].spriteName = "slot_on";
                }

                // The gauge is owned over needed, for example 3 of 5 gives 0.6; a need of 0 shows
                // a full gauge instead of dividing, and more than needed gives a value above 1.
                if (needItemSize == 0)
                {
                    sprite_make_scroll_itemguage[i].fillAmount = 1.0f;
                }
                else if (SaveLoadManager.Instance.GetItemInven(itemtype) == 0)
                {
                    sprite_make_scroll_itemguage[i].fillAmount = 0.0f;
                }
                else
                {
                    sprite_make_scroll_itemguage[i].fillAmount = (float)((float)SaveLoadManager.Instance.GetItemInven(itemtype) / (float)needItemSize);
                }
            }

            // 아이템 개수와 필요로 하는 아이템 개수를 보여준다
            label_make_scroll_item[i].text = SaveLoadManager.Instance.GetItemInven(itemtype) + " / " + needItemSize.ToString();

            // 아이템 아이콘을 보여준다
            sprite_make_scroll_item[i].spriteName = DataBase.Instance.scrollInfoList[scrollName[i]].item.ToString();
            // Icon drawn at half size after MakePixelPerfect sets its native size.
            sprite_make_scroll_item[i].MakePixelPerfect();
            sprite_make_scroll_item[i].transform.localScale = Vector3.one * 0.5f;

            // 현재 보유 골드가 스크롤 비용보다 비싸면 색을 다르게 보여준다
            if (menuMng.panel_tuto.activeSelf && !menuMng.mng_tuto.isCloseScroll && scrollName[i] == "meteo")
            {
                // Tutorial meteo shows 0, matching the tutorial bypass of the gold check in
                // CreateScroll.
                label_make_scroll_price[i].text = "0";
                label_make_scroll_price[i].color = Color.white;
            }
            else
            {
                // Price is smithgold of the current-level row; it turns red when current gold is
                // below it.
                label_make_scroll_price[i].text = DataBase.Instance.scrollStatList[scrollName[i] + "_" + temp_level].smithgold.ToString();
                label_make_scroll_price[i].MakePixelPerfect();
                //만약 보유골드의 양보다 제작 비용이 크다면
                if (SaveLoadManager.Instance.GetProperty("gold") < DataBase.Instance.scrollStatList[scrollName[i] + "_" + temp_level].smithgold)
                {
                    label_make_scroll_price[i].color = Constants.COLOR_DEFAULTRED;
                }
                else
                {
                    label_make_scroll_price[i].color = Color.white;
                }
            }

            // 제작 시간을 보여준다
            float needTime = DataBase.Instance.scrollStatList[scrollName[i] + "_" + temp_level].smithtime;

            // The guild skill scrollcreatedown shortens the time by a truncated fraction, for
            // example 600 s with a value of 0.1 becomes 600 - 60 = 540 s.
            if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("scrollcreatedown"))
            {
                needTime -= (int)(needTime * DataBase.Instance.FindGuileSkillValue("scrollcreatedown"));
            }

            // Keeps a reduction larger than the time from giving a negative duration.
            if(needTime < 0)
            {
                needTime = 0;
            }

            // Splits the seconds into days, hours, minutes and seconds, for example 3725 gives 0,
            // 1, 2 and 5.
            days = (int)(((float)needTime) / 86400.0f); // 일
            hours = (int)((((float)needTime) % 86400.0f) / 3600); // 시간
            minute = (int)(((((float)needTime) % 86400.0f) % 3600) / 60); // 분
            second = (int)(((((float)needTime) % 86400.0f) % 3600) % 60); // 초

            // Parts shown: days and hours when above zero, minutes only with no days, seconds only
            // with no days and no hours, and then only if minutes are 0 or seconds above 0. So
            // 3725 shows hours and minutes, 90061 shows days and hours, and 0 shows a lone 0
            // followed by text 40; each number carries text 37, 38, 39 or 40 after it.
            tempStr = string.Empty;
            if (days > 0)
            {
                tempStr = tempStr + days + Language.Instance.GetText(37);
            }

            if (hours > 0)
            {
                tempStr = tempStr + " " + hours + Language.Instance.GetText(38);
            }

            if (days == 0 && minute > 0)
            {
                tempStr = tempStr + " " + minute + Language.Instance.GetText(39);
            }

            if (days == 0 && hours == 0)
            {
                if ((minute == 0 && second >= 0) || (minute > 0 && second > 0))
                {
                    tempStr = tempStr + " " + second + Language.Instance.GetText(40);
                }
            }

            label_make_scroll_time[i].text = tempStr;
        }
    }

    // 스크롤 제작
    void CreateScroll(GameObject g)
    {
        // Make-slot click handler; g is the slot, whose name is the scroll key. Checks run in
        // order: scroll cap, research lock, gold, items, then the combined cap, and only success
        // in all of them starts SaveLoadManager.CreateScroll.
        AudioManager.Instance.Play(8, false, "effect");
        // 아이템이 가지고 있을 수 있는 공간보다 더 많은 아이템을 요구할경우
        selectName = g.name;
        index = scrollName_str[selectName];

        // Counts queued copies across every building, not only this one.
        tempScrollCount = 0;
        for (int i = 0; i < SaveLoadManager.Instance.scrollWaitList.Count; i++)
        {
            tempScrollCount += SaveLoadManager.Instance.scrollWaitList[i].count;
        }

        // GetScrollCount() of 4 or more is refused with text 126 before anything else is checked.
        if (SaveLoadManager.Instance.GetScrollCount() >= 4)
        {
            menuMng.OpenPopupWindow(Language.Instance.GetText(126));
        }
        else if (SaveLoadManager.Instance.nowSmithLabName == selectName)
        {
            // A scroll currently being researched in the lab cannot be crafted; text 111.
            menuMng.OpenPopupWindow(Language.Instance.GetText(111));
        }

        else if (menuMng.panel_tuto.activeSelf || DataBase.Instance.scrollStatList[selectName + "_" + SaveLoadManager.Instance.GetScrollLevel(selectName)].smithgold <= SaveLoadManager.Instance.GetProperty("gold"))
        {
            // Reached when the tutorial is active or gold covers smithgold at the current level;
            // the tutorial also skips this item check.
            if (menuMng.panel_tuto.activeSelf || (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.scrollInfoList[selectName].item.ToString()) >= DataBase.Instance.scrollStatList[selectName + "_" + SaveLoadManager.Instance.GetScrollLevel(selectName)].itemcount))
            {
                // 제작 완료된 총 스크롤 개수와 제작 중인 스크롤 개수를 더한 값이 최대 개수보다 적다면
                if (SaveLoadManager.Instance.scrollInven.Count + tempScrollCount < 4)
                {
                    // Finished scrolls plus queued copies must stay under 4, for example 2 owned
                    // and 1 queued still allows one more. The call gets a tutorial flag of 1 or 0,
                    // the current level, the queue time from GetAllTime, and RefreshMoney and
                    // FinishCreate as callbacks.
                    SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.CreateScroll(buildIndex, selectName, (menuMng.panel_tuto.activeSelf) ? 1 : 0, SaveLoadManager.Instance.GetScrollLevel(selectName), GetAllTime(), new SaveLoadManager.CallBack_Void(menuMng.RefreshMoney), new SaveLoadManager.CallBack_Void(FinishCreate)));
                }
                // 최대 개수 이상이라면
                else
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(126));
                }
            }
            else
            {
                // Short on items: BeforeWTF gets the item type, then a popup offers OpenWTFItem on
                // menuMng with that item and the required count.
                menuMng.BeforeWTF(DataBase.Instance.scrollInfoList[selectName].item.ToString());

                menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368), menuMng.gameObject, "OpenWTFItem", DataBase.Instance.scrollInfoList[selectName].item.ToString(), DataBase.Instance.scrollStatList[selectName + "_" + SaveLoadManager.Instance.GetScrollLevel(selectName)].itemcount);
            }
        }
        else
        {
            // Short on gold outside the tutorial.
            menuMng.OpenGoGold();
        }
    }

    // 스크롤 제작 즉시 완료
    void ClickScroll_Now()
    {
        // Instant-complete button: asks for confirmation at the cash GetNowCompleteCash gives for
        // the whole remaining queue time; the popup then calls CreateScroll_Now.
        AudioManager.Instance.Play(9, false, "effect");
        menuMng.OpenPopupWindow(Language.Instance.GetText(223), this.gameObject, "CreateScroll_Now", "cash", menuMng.GetNowCompleteCash(GetAllTime()));
    }

    /// <summary>
    /// Remaining seconds for this building's queue. For example A x3 at 100 s followed by B x2 at
    /// 200 s, with viewSec 40, gives 40 + 2*100 + 2*200 = 640.
    /// </summary>
    int GetAllTime()
    {
        int alltime = 0;
        bool first = true;

        for (int i = 0; i < SaveLoadManager.Instance.scrollWaitList.Count; i++)
        {
            // Entries of other buildings are skipped.
            if (SaveLoadManager.Instance.scrollWaitList[i].buildindex != buildIndex) continue;

            // Overwrites the shared tempStr, tempcount and tempTime fields.
            tempStr = SaveLoadManager.Instance.scrollWaitList[i].itemname;
            tempcount = SaveLoadManager.Instance.scrollWaitList[i].count;

            // This building's first entry is taken to be the one in progress, so one of its copies
            // is counted through viewSec and not through smithtime.
            if (first)
            {
                first = false;
                tempcount--;
                // viewSec is whatever CheckGuage last computed; this method does not recompute it.
                alltime += viewSec;
            }
            
            tempTime = DataBase.Instance.scrollStatList[tempStr + "_" + SaveLoadManager.Instance.GetScrollLevel(tempStr)].smithtime;

            if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("scrollcreatedown"))
            {
                tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("scrollcreatedown"));
            }

            // Truncated to whole seconds per entry.
            alltime += (int)(((float)tempcount * tempTime));
        }

        return alltime;
    }

    /// <summary>
    /// Cash needed to finish the whole queue now, set by RefreshAllCash and compared with owned
    /// cash in CreateScroll_Now.
    /// </summary>
    int nowCash;
    /// <summary>
    /// Confirm callback of ClickScroll_Now; as an iterator method its body only runs when it is
    /// started as a coroutine.
    /// </summary>
    IEnumerator CreateScroll_Now()
    {
        AudioManager.Instance.Play(9, false, "effect");
        // Reset and recomputed through RefreshAllCash so the price is worked out again at confirm
        // time.
        nowCash = 0;
        menuMng.ClosePopupWindow(true);
        RefreshAllCash();

        // 보유 캐쉬가 해당 캐쉬보다 많거나 같으면
        if (nowCash <= SaveLoadManager.Instance.GetProperty("cash"))
        {
            // Waits for SaveLoadManager.CreateScrollNow, which gets FinishCreate and RefreshMoney
            // as callbacks.
            yield return SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.CreateScrollNow(buildIndex, nowCash, new SaveLoadManager.CallBack_Void(FinishCreate), new SaveLoadManager.CallBack_Void(menuMng.RefreshMoney)));
        }

        // 적다면
        else
        {
            // Not enough cash for the instant completion.
            menuMng.OpenGoCash();
        }
    }

    /// <summary>
    /// Callback after a create or an instant completion: rebuilds the wait rows and the make slots,
    /// then calls BlackSmithSet on building_smith when one is set.
    /// </summary>
    void FinishCreate()
    {
        WaitListInit(); // 제작하고 있던 목록을 다시 초기화
        RefreshList(); // 보유 아이템 목록을 다시 셋한다

        if(menuMng.building_smith)
        {
            menuMng.building_smith.BlackSmithSet();
        }
    }

    //장비만들기 대기 리스트(제작대기 목록의 버튼을 초기화 한다)
    public void WaitListInit()
    {
        // Reconciles the wait rows with this building's wait-list entries: drops rows with no
        // entry, creates or updates one row per entry, and restarts the repeating RefreshAllCash.
        if (menuMng.building_smith)
        {
            menuMng.building_smith.BlackSmithSet();
        }

        // Shows finished scrolls against the same cap of 4 that CreateScroll enforces.
        label_make_allcount.text = Language.Instance.GetText(48) + " " + SaveLoadManager.Instance.scrollInven.Count + " / " + 4;

        // Rows are matched by name only, so two entries for the same scroll in this building share
        // one row.
        foreach (Transform checkObj in root_makeup.transform)
        {
            destroyCheck = true;
            for(int i = 0; i < SaveLoadManager.Instance.scrollWaitList.Count; i++)
            {
                tempMake = SaveLoadManager.Instance.scrollWaitList[i];

                if (tempMake.buildindex != buildIndex) continue;

                if (tempMake.itemname == checkObj.gameObject.name)
                {
                    destroyCheck = false;
                    break;
                }
            }

            if(destroyCheck)
            {
                // Destroy takes effect after the current update, so the foreach over the children
                // is not disturbed.
                Destroy(checkObj.gameObject);
            }
        }

        root_makeup.GetComponent<UIScrollView>().InvokeReset(null, 0f);

        // The button starts enabled and is disabled below only when the whole wait list is empty.
        btn_make_complete.spriteName = "btn_big_yellow_on";
        btn_make_complete.GetComponent<BoxCollider>().enabled = true;

        // Counts every building's entries; when none remain the arrows stop, the totals clear,
        // looped sound 27 stops and the method returns with firstScroll left as it was, whose row
        // CheckGuage then no longer finds.
        if (SaveLoadManager.Instance.scrollWaitList.Count <= 0)
        {
            for (int i = 0; i < 3; i++)
            {
                upAni[i].gameObject.SetActive(false);
            }
            this.StopCoroutine("UpgradeMakeAni");
            isUpAni = false;

            label_make_allcash.text = "0";
            label_make_alltime.text = string.Empty;

            btn_make_complete.spriteName = "btn_small_off";
            btn_make_complete.GetComponent<BoxCollider>().enabled = false;
            AudioManager.Instance.StopSound(27, "effect");
            return;
        }
        
        else
        {
            // Starts the arrow animation only when it is not already running.
            if (!isUpAni)
            {
                this.StopCoroutine("UpgradeMakeAni");
                this.StartCoroutine("UpgradeMakeAni");
            }
        }

        // firstScroll will name this building's first entry, the one CheckGuage animates; it stays
        // empty when this building has no entries.
        firstScroll = string.Empty;
        index = 0;

        firstScroll = string.Empty;
        // 제작대기 목록의 리스트를 모두 보여준다
        for (int i = 0; i < SaveLoadManager.Instance.scrollWaitList.Count; i++)
        {
            tempMake = SaveLoadManager.Instance.scrollWaitList[i];

            // Only this building's entries become rows, and index counts only those.
            if (tempMake.buildindex != buildIndex) continue;

            tempName = tempMake.itemname; // 현재 스크롤의 이름
            tempCount = tempMake.count; // 현재 스크롤의 제작 개수

            if (index == 0)
            {
                firstScroll = tempName;
            }

            tempMaxTime = DataBase.Instance.scrollStatList[tempName + "_" + SaveLoadManager.Instance.GetScrollLevel(tempName)].smithtime;

            if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("scrollcreatedown"))
            {
                tempMaxTime -= (int)(tempMaxTime * DataBase.Instance.FindGuileSkillValue("scrollcreatedown"));
            }


            // 제작전 스크롤 대기 목록에 보여질 오브젝트를 가져온다
            if (root_makeup.transform.Find(tempName) == null)
            {
                // New row: scroll image and close-button target; the name set below lets the next
                // pass find it again.
                tempWait = Instantiate(prefab_up) as GameObject;
                transWait = tempWait.transform;

                transWait.parent = root_makeup.transform;
                transWait.localScale = Vector3.one;

                transWait.Find("img").GetComponent<UISprite>().spriteName = "scroll_" + tempName; // 스크롤의 이미지
                transWait.Find("close").GetComponent<UIButtonMessage>().target = this.gameObject;
            }
            else
            {
                tempWait = root_makeup.transform.Find(tempName).gameObject;
                transWait = tempWait.transform;
            }

            tempWait.name = tempName;

            // Rows run leftward at x 0, -130, -260 and so on, in wait-list order.
            transWait.localPosition = new Vector3((index * -130), 0, 0);

            transWait.Find("label_createcount").GetComponent<UILabel>().text = "x " + tempCount; // 스크롤의 제작 개수

            if (tempMaxTime < 0)
            {
                tempMaxTime = 0;
            }

            // Same split and display rule as RefreshList; each row shows the full per-copy time,
            // and CheckGuage replaces the first row's text with the remaining time.
            days = (int)(((float)tempMaxTime) / 86400.0f); // 일
            hours = (int)((((float)tempMaxTime) % 86400.0f) / 3600); // 시간
            minute = (int)(((((float)tempMaxTime) % 86400.0f) % 3600) / 60); // 분
            second = (int)(((((float)tempMaxTime) % 86400.0f) % 3600) % 60); // 초

            tempStr = string.Empty;
            if (days > 0)
            {
                tempStr = tempStr + days + Language.Instance.GetText(37);
            }

            if (hours > 0)
            {
                tempStr = tempStr + " " + hours + Language.Instance.GetText(38);
            }

            if (days == 0 && minute > 0)
            {
                tempStr = tempStr + " " + minute + Language.Instance.GetText(39);
            }

            if (days == 0 && hours == 0)
            {
                if ((minute == 0 && second >= 0) || (minute > 0 && second > 0))
                {
                    tempStr = tempStr + " " + second + Language.Instance.GetText(40);
                }
            }

            // Gauges are reset to empty; only CheckGuage fills the first row's gauge.
            transWait.Find("guage").GetComponent<UISprite>().fillAmount = 0.0f; // 현재 제작 게이지
            transWait.Find("label_time").GetComponent<UILabel>().text = tempStr; // 제작 시간 보여줌

            index++;
        }

        root_makeup.GetComponent<UIScrollView>().InvokeReset(null, 0f);

        // Cancelling first keeps a single repeating RefreshAllCash, which first runs after 0.1 s
        // and then every 10 s.
        CancelInvoke("RefreshAllCash");
        InvokeRepeating("RefreshAllCash", 0.1f, 10f);
    }

    /// <summary>
    /// Updates the instant-complete price and the total time from GetAllTime, which relies on the
    /// viewSec left by CheckGuage.
    /// </summary>
    void RefreshAllCash()
    {
        nowCash = menuMng.GetNowCompleteCash(GetAllTime());
        label_make_allcash.text = nowCash.ToString();
        // GetAllTime runs again here and overwrites tempStr, so the formatting only starts after
        // it.
        tempMaxTime = GetAllTime();

        if (tempMaxTime < 0)
        {
            tempMaxTime = 0;
        }
        
        days = (int)(((float)tempMaxTime) / 86400.0f); // 일
        hours = (int)((((float)tempMaxTime) % 86400.0f) / 3600); // 시간
        minute = (int)(((((float)tempMaxTime) % 86400.0f) % 3600) / 60); // 분
        second = (int)(((((float)tempMaxTime) % 86400.0f) % 3600) % 60); // 초

        tempStr = string.Empty;
        if (days > 0)
        {
            tempStr = tempStr + days + Language.Instance.GetText(37);
        }

        if (hours > 0)
        {
            tempStr = tempStr + " " + hours + Language.Instance.GetText(38);
        }

        if (days == 0 && minute > 0)
        {
            tempStr = tempStr + " " + minute + Language.Instance.GetText(39);
        }

        if (days == 0 && hours == 0)
        {
            if ((minute == 0 && second >= 0) || (minute > 0 && second > 0))
            {
                tempStr = tempStr + " " + second + Language.Instance.GetText(40);
            }
        }

        label_make_alltime.text = tempStr;

        // An empty wait list blanks both totals, replacing the values written above.
        if (SaveLoadManager.Instance.scrollWaitList.Count == 0)
        {
            label_make_allcash.text = "0";
            label_make_alltime.text = string.Empty;
        }
    }

    /// <summary>
    /// Name of this building's first wait entry, set by WaitListInit and cleared by DeleteWaitList;
    /// while it is empty CheckGuage does nothing.
    /// </summary>
    string firstScroll = string.Empty;
    
    // 현재 제작 중인 스크롤의 제작 시간을 보여준다
    public void CheckGuage()
    {
        // Updates the first wait row from the server clock (gauge, remaining time) and then the
        // queue totals; skipped while the tutorial panel is active or when the row no longer
        // exists.
        if(firstScroll != string.Empty)
        {
            if (!menuMng.panel_tuto.activeSelf)
            {
                transWait = root_makeup.transform.Find(firstScroll);

                if (transWait != null)
                {
                    tempTime = DataBase.Instance.scrollStatList[firstScroll + "_" + SaveLoadManager.Instance.GetScrollLevel(firstScroll)].smithtime;

                    if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("scrollcreatedown"))
                    {
                        tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("scrollcreatedown"));
                    }

                    // Seconds since this building's make start, read with DateTime.Parse, so
                    // makeStartTimeList must hold buildIndex with a parseable date.
                    totalSec = (int)(DataBase.Instance.serverTime - System.DateTime.Parse(SaveLoadManager.Instance.makeStartTimeList[buildIndex])).TotalSeconds;
                    // A zero or negative craft time shows a full gauge instead of dividing by it.
                    if (tempTime <= 0)
                    {
                        transWait.Find("guage").GetComponent<UISprite>().fillAmount = 1.0f; // 현재 제작 게이지
                    }

                    else
                    {
                        // For example 300 s per copy with 120 s elapsed gives 0.4.
                        transWait.Find("guage").GetComponent<UISprite>().fillAmount = (float)((float)totalSec / (float)tempTime); // 현재 제작 게이지
                    }
                    // Remaining seconds of the copy in progress, kept at 0 or more, for example
                    // 300 - 120 = 180; GetAllTime reads it, so it must be set before the totals
                    // below.
                    viewSec = (int)(tempTime - totalSec);

                    if (viewSec < 0)
                    {
                        viewSec = 0;
                    }


                    days = (int)(((float)viewSec) / 86400.0f); // 일
                    hours = (int)((((float)viewSec) % 86400.0f) / 3600); // 시간
                    minute = (int)(((((float)viewSec) % 86400.0f) % 3600) / 60); // 분
                    second = (int)(((((float)viewSec) % 86400.0f) % 3600) % 60); // 초

                    tempStr = string.Empty;
                    if (days > 0)
                    {
                        tempStr = tempStr + days + Language.Instance.GetText(37);
                    }

                    if (hours > 0)
                    {
                        tempStr = tempStr + " " + hours + Language.Instance.GetText(38);
                    }

                    if (days == 0 && minute > 0)
                    {
                        tempStr = tempStr + " " + minute + Language.Instance.GetText(39);
                    }

                    if (days == 0 && hours == 0)
                    {
                        if ((minute == 0 && second >= 0) || (minute > 0 && second > 0))
                        {
                            tempStr = tempStr + " " + second + Language.Instance.GetText(40);
                        }
                    }

                    // Written before GetAllTime runs, since GetAllTime overwrites tempStr.
                    transWait.Find("label_time").GetComponent<UILabel>().text = tempStr; // 제작 시간 보여줌

                    // Totals use the viewSec just computed; GetAllTime runs twice, once for the
                    // cash and once for the time.
                    label_make_allcash.text = menuMng.GetNowCompleteCash(GetAllTime()).ToString();
                    tempMaxTime = GetAllTime();

                    if (tempMaxTime < 0)
                    {
                        tempMaxTime = 0;
                    }

                    days = (int)(((float)tempMaxTime) / 86400.0f); // 일
                    hours = (int)((((float)tempMaxTime) % 86400.0f) / 3600); // 시간
                    minute = (int)(((((float)tempMaxTime) % 86400.0f) % 3600) / 60); // 분
                    second = (int)(((((float)tempMaxTime) % 86400.0f) % 3600) % 60); // 초

                    tempStr = string.Empty;
                    if (days > 0)
                    {
                        tempStr = tempStr + days + Language.Instance.GetText(37);
                    }

                    if (hours > 0)
                    {
                        tempStr = tempStr + " " + hours + Language.Instance.GetText(38);
                    }

                    if (days == 0 && minute > 0)
                    {
                        tempStr = tempStr + " " + minute + Language.Instance.GetText(39);
                    }

                    if (days == 0 && hours == 0)
                    {
                        if ((minute == 0 && second >= 0) || (minute > 0 && second > 0))
                        {
                            tempStr = tempStr + " " + second + Language.Instance.GetText(40);
                        }
                    }

                    label_make_alltime.text = tempStr;
                }
            }
        }
    }

    // 제작 목록에서 해당 목록을 삭제한다
    void DeleteWaitList(GameObject g)
    {
        // Close-button handler on a wait row: the parent of g is the row, whose name is the scroll
        // key.
        AudioManager.Instance.Play(9, false, "effect");
        deleteObj = g.transform.parent.gameObject;
        deleteName = g.transform.parent.name;

        // Clearing firstScroll stops CheckGuage from updating the row while the delete is pending;
        // WaitListInit sets it again afterwards.
        if (g.transform.parent.name == firstScroll)
        {
            firstScroll = string.Empty;
        }

        // Passes the current queue time from GetAllTime, with DeleteRefresh as the callback.
        SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.DeleteScrollWait(buildIndex, deleteName, GetAllTime(), new SaveLoadManager.CallBack_Void(DeleteRefresh)));
    }

    void DeleteRefresh()
    {
        // 리스트 중에 해당 스크롤을 찾아서 유닛 목록 리스트에서 해당 목록을 빼준다.
        for (int i = 0; i < SaveLoadManager.Instance.scrollWaitList.Count; i++)
        {
            // Finds the first entry with the deleted name, from any building, and destroys the row
            // only if its count is 0 or below; WaitListInit below also removes rows that have no
            // entry.
            if (SaveLoadManager.Instance.scrollWaitList[i].itemname == deleteName)
            {
                // 만약 스크롤을 모두 없애는 상황이라면
                if (SaveLoadManager.Instance.scrollWaitList[i].count <= 0) // 제작 대기중인 스크롤이 아무것도 없으면
                {
                    Destroy(deleteObj);
                }

                break;
            }
        }

        // Refreshes money, wait rows and make slots after the deletion.
        menuMng.RefreshMoney();
        WaitListInit();
        RefreshList();

        root_makeup.GetComponent<UIScrollView>().InvokeReset(null, 0f);

        if (menuMng.building_smith)
        {
            menuMng.building_smith.BlackSmithSet();
        }
    }

    void ViewScroll(GameObject g)
    {
        // View-icon handler: the parent of g is the slot named after the scroll key. Opens the
        // info view without upgrade arrows and sets the description text.
        AudioManager.Instance.Play(9, false, "effect");
        menuMng.mng_viewwindow.Init();
        menuMng.mng_viewwindow.SetViewType("info");

        select_char = g.transform.parent.name;

        menuMng.mng_viewwindow.DisableBBS();
        SetScrollInfo(false);
        menuMng.mng_viewwindow.SetInfo("center", DataBase.Instance.GetText("scrollInfo_info", select_char), default(Color));
    }

    void SetScrollInfo(bool isArrowView)
    {
        // Fills the view window for select_char: a title with the level, then one row per stat
        // value for that scroll, each comparing the now_name row with the next_name row. With
        // isArrowView it also shows the next level's item need, lab gold and the upgrade cash
        // timer.
        max_level = DataBase.Instance.scrollInfoList[select_char].maxlevel; // 현재 스크롤의 최대 레벨
        temp_level = SaveLoadManager.Instance.GetScrollLevel(select_char); // 현재 스크롤의 레벨
        // At max level next_level equals temp_level, so both sides compare the same row.
        next_level = temp_level + 1;

        if (max_level == temp_level)
        {
            next_level = temp_level;
        }

        // Unowned scroll: the level is shown as 1 and both now_name and next_name point at name_1,
        // since next_level was already 0 + 1.
        if (temp_level == 0)
        {
            temp_level = 1;

            now_name = select_char + "_1";
        }

        else
        {
            now_name = select_char + "_" + SaveLoadManager.Instance.GetScrollLevel(select_char);
        }

        next_name = select_char + "_" + next_level;

        menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("scrollInfo", select_char) + " " + Language.Instance.GetText(43) + " " + temp_level); // 타이틀

        if (isArrowView)
        {
            // Item colour compares owned items with the next level's itemcount.
            if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.scrollInfoList[select_char].item.ToString()) < DataBase.Instance.scrollStatList[select_char + "_" + next_level].itemcount)
            {
                menuMng.mng_viewwindow.SetUpgradeItem("bigicon", DataBase.Instance.scrollInfoList[select_char].item.ToString(), 0.4f, Constants.COLOR_DEFAULTRED, DataBase.Instance.scrollStatList[select_char + "_" + next_level].itemcount.ToString());
            }
            else
            {
                menuMng.mng_viewwindow.SetUpgradeItem("bigicon", DataBase.Instance.scrollInfoList[select_char].item.ToString(), 0.4f, Color.white, DataBase.Instance.scrollStatList[select_char + "_" + next_level].itemcount.ToString());
            }

            menuMng.mng_viewwindow.SetUpgradeGold("gold", DataBase.Instance.scrollStatList[next_name].labgold);
            // next_name is already set above, which SetScrollCashCheck needs since it reads it.
            SetScrollCashCheck();
            // isInvokeCashCheck becomes true only when the shown scroll is the one being
            // researched; SetScrollCashCheck then closes the view once that research ends.
            isInvokeCashCheck = false;

            if (SaveLoadManager.Instance.nowLabKind == "scroll" && SaveLoadManager.Instance.nowSmithLabName == select_char)
            {
                isInvokeCashCheck = true;
                // Refreshes remaining time and cash every second while this view is open;
                // PopupViewClose cancels it.
                InvokeRepeating("SetScrollCashCheck", 1f, 1f);
                menuMng.mng_viewwindow.SetBtnClose(this.gameObject, "PopupViewClose");
            }
        }
        
        // Rows that use power read it from charStatList for the selected character at that
        // character's level.
        nowSelectChar = SaveLoadManager.Instance.GetSelectChar();
        nowSelectCharLevel = SaveLoadManager.Instance.GetCharLevel(nowSelectChar);

        // Rows are filled from index 0 in the order below; a key not in this switch gets no rows.
        scrollViewIndex = 0;
        switch (select_char)
        {
            case "meteo":
                // attacktype p picks text 1200 and the power icon; any other value picks text 1219
                // and the mpower icon.
                if (DataBase.Instance.scrollInfoList[select_char].attacktype == "p")
                {
                    menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1200));
                    menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_power", string.Empty, 0.8f);
                }
                else
                {
                    menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1219));
                    menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_mpower", string.Empty, 0.8f);
                }
                // Power times att[0], truncated to int, for example power 100 and att[0] 1.255
                // gives 125.
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, (int)(DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[now_name].att[0]), (int)(DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[next_name].att[0]), isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1239));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_attackspeed", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[1], DataBase.Instance.scrollStatList[next_name].att[1], isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1221));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_skilltime", string.Empty, 0.8f);
                // This row is att[1] times att[2].
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[1] * DataBase.Instance.scrollStatList[now_name].att[2], DataBase.Instance.scrollStatList[next_name].att[1] * DataBase.Instance.scrollStatList[next_name].att[2], isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1220));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_burn", string.Empty, 0.8f);
                // Power times att[0] times att[3], passed without int truncation.
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[now_name].att[0] * DataBase.Instance.scrollStatList[now_name].att[3], DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[next_name].att[0] * DataBase.Instance.scrollStatList[next_name].att[3], isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1240));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_skilltime", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[4], DataBase.Instance.scrollStatList[next_name].att[4], isArrowView);
                scrollViewIndex++;

                break;

            // heal has three rows: power times att[0], att[1], and att[1] times att[2].
            case "heal":
                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1222));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_mpower", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, (int)(DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[now_name].att[0]), (int)(DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[next_name].att[0]), isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1223));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_attackspeed", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[1], DataBase.Instance.scrollStatList[next_name].att[1], isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1221));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_skilltime", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[1] * DataBase.Instance.scrollStatList[now_name].att[2], DataBase.Instance.scrollStatList[next_name].att[1] * DataBase.Instance.scrollStatList[next_name].att[2], isArrowView);
                scrollViewIndex++;

                break;

            // tornado has two rows, power times att[0] and att[3]; its title is the same for every
            // attacktype and only the icon changes.
            case "tornado":
                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1241));
                if (DataBase.Instance.scrollInfoList[select_char].attacktype == "p")
                {
                    menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_power", string.Empty, 0.8f);
                }
                else
                {
                    menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_mpower", string.Empty, 0.8f);
                }
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, (int)(DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[now_name].att[0]), (int)(DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[next_name].att[0]), isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1221));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_skilltime", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[3], DataBase.Instance.scrollStatList[next_name].att[3], isArrowView);
                scrollViewIndex++;

                break;

            // ice has four rows: power times att[0], att[1], att[1] times att[2], and att[4].
            case "ice":
                if (DataBase.Instance.scrollInfoList[select_char].attacktype == "p")
                {
                    menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1200));
                    menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_power", string.Empty, 0.8f);
                }
                else
                {
                    menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1219));
                    menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_mpower", string.Empty, 0.8f);
                }
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, (int)(DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[now_name].att[0]), (int)(DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[next_name].att[0]), isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1239));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_attackspeed", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[1], DataBase.Instance.scrollStatList[next_name].att[1], isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1221));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_skilltime", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[1] * DataBase.Instance.scrollStatList[now_name].att[2], DataBase.Instance.scrollStatList[next_name].att[1] * DataBase.Instance.scrollStatList[next_name].att[2], isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1224));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_skilltime", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[4], DataBase.Instance.scrollStatList[next_name].att[4], isArrowView);
                scrollViewIndex++;

                break;

            // electric has five rows: power times att[0], att[1], att[1] times att[2], att[3] and
            // att[4].
            case "electric":
                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1242));
                if (DataBase.Instance.scrollInfoList[select_char].attacktype == "p")
                {
                    menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_power", string.Empty, 0.8f);
                }
                else
                {
                    menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_mpower", string.Empty, 0.8f);
                }
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, (int)(DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[now_name].att[0]), (int)(DataBase.Instance.charStatList[nowSelectChar + "_" + nowSelectCharLevel].power * DataBase.Instance.scrollStatList[next_name].att[0]), isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1239));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_attackspeed", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[1], DataBase.Instance.scrollStatList[next_name].att[1], isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1221));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_skilltime", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[1] * DataBase.Instance.scrollStatList[now_name].att[2], DataBase.Instance.scrollStatList[next_name].att[1] * DataBase.Instance.scrollStatList[next_name].att[2], isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1225));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_skilltime", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[3], DataBase.Instance.scrollStatList[next_name].att[3], isArrowView);
                scrollViewIndex++;

                menuMng.mng_viewwindow.SetInfoTitle(scrollViewIndex, Language.Instance.GetText(1226));
                menuMng.mng_viewwindow.SetInfoIcon(scrollViewIndex, "infoicon_skilltime", string.Empty, 0.8f);
                menuMng.mng_viewwindow.SetUpgradeArrow(scrollViewIndex, temp_level, max_level, DataBase.Instance.scrollStatList[now_name].att[4], DataBase.Instance.scrollStatList[next_name].att[4], isArrowView);
                scrollViewIndex++;

                break;
        }

        // Skill buttons off and the large image set to the scroll sprite for every scroll type.
        menuMng.mng_viewwindow.SetSkillBtn(false, false, false);
        menuMng.mng_viewwindow.SetBigImg("iller", "scroll_" + select_char, 1f);
    }

    /// <summary>
    /// Loops three arrow sprites rightward across the make panel every 0.05 s with sound 27 looped;
    /// only StopCoroutine or StopAllCoroutines ends it.
    /// </summary>
    IEnumerator UpgradeMakeAni()
    {
        AudioManager.Instance.Play(27, true, "effect");
        // Guard against a second run; Init and WaitListInit clear isUpAni when they stop the
        // animation.
        if (isUpAni) yield break;
        isUpAni = true;

        for (int i = 0; i < 3; i++)
        {
            upAni[i].gameObject.SetActive(true);
        }

        // The three start 40 units apart, one behind the other.
        upAni[0].transform.localPosition = new Vector3(-417, 0, 0);
        upAni[1].transform.localPosition = new Vector3(-457, 0, 0);
        upAni[2].transform.localPosition = new Vector3(-497, 0, 0);

        while (true)
        {
            // Each step moves every sprite 40 to the right and wraps any past 457 to -417, for
            // example -417 + 22*40 = 463 wraps; since the sprites wrap in turn their 40-unit
            // spacing holds.
            for (upi = 0; upi < 3; upi++)
            {
                upPos = upAni[upi].transform.localPosition;
                upPos.x += 40;

                if (upPos.x > 457)
                {
                    upPos.x = -417;
                }

                upAni[upi].transform.localPosition = upPos;
            }

            yield return new WaitForSeconds(0.05f);
        }
    }

    // 제작 창의 현재 제작중인 스크롤을 보여주기 위한 게이지
    int viewSec;


    /// <summary>
    /// Seconds since the make start, written by CheckGuage.
    /// </summary>
    private int totalSec;

    /// <summary>
    /// Scroll key shown in the view window; set by ViewScroll, UpgradeScroll, FinishScrollNow and
    /// FinishYellowNow.
    /// </summary>
    private string select_char;
    /// <summary>
    /// Selected character and its level, read in SetScrollInfo to build the charStatList key.
    /// </summary>
    private string nowSelectChar;
    private int nowSelectCharLevel;
    private int scrollViewIndex;
    private float tempScrollValue_Now;

    private Vector3 upPos;
    private int upi;
    /// <summary>
    /// True while UpgradeMakeAni runs.
    /// </summary>
    private bool isUpAni;


    /// <summary>
    /// Stops looped sound 27 and every coroutine of this component, lets the next Init register
    /// again, then hands the window back to menuMng; Invoke timers are not coroutines, so
    /// StopAllCoroutines leaves them running.
    /// </summary>
    public void Close()
    {
        AudioManager.Instance.StopSound(27, "effect");
        StopAllCoroutines();
        isFirst = false;
        menuMng.PushPopup(this.gameObject);
        menuMng.CloseBigPanel(this.gameObject);
    }

    //Lab
    public GameObject root_lab_scroll;
    /// <summary>
    /// CheckDownCash shows it only while a research is running.
    /// </summary>
    public GameObject root_lab_down; // 제작 목록 하단에 보여질 UI오브젝트
    /// <summary>
    /// Lab slot prefab, loaded by ScrollInit.
    /// </summary>
    private GameObject prefab_scollmake;

    public UILabel label_lab_downcash; // 업그레이드 되고 있는 스크롤 캐쉬
    public UILabel label_lab_downtime; // 업그레이드 되고 있는 스크롤 남은 시간
    /// <summary>
    /// Cleared by Init_Scroll.
    /// </summary>
    public UILabel label_lab_allcount;

    /// <summary>
    /// Parts of the blacksmith building index list, split on the | character.
    /// </summary>
    private string[] arr;
    /// <summary>
    /// Level of the first blacksmith building, compared with each next level's smithlevel; 0 when
    /// there is none.
    /// </summary>
    private int smithBuildingLevel;

    private string str;
    /// <summary>
    /// Set by SetScrollInfo when the view was opened for the scroll being researched.
    /// </summary>
    private bool isInvokeCashCheck;



    private GameObject[] item_lab_scroll = new GameObject[5]; // 각 스크롤에 대한 컨테이너 오브젝트
    private UILabel[] label_lab_scroll_not = new UILabel[5]; // 각 스크롤의 부족 글씨
    private UILabel[] label_lab_scroll_item = new UILabel[5]; // 각 스크롤의 부족 아이템 글씨
    private UILabel[] label_lab_scroll_level = new UILabel[5]; // 각 스크롤의 레벨
    private UILabel[] label_lab_scroll_price = new UILabel[5]; // 각 스크롤의 가격
    private UISprite[] sprite_lab_scroll_back = new UISprite[5]; // 각 스크롤에 대한 백그라운드 이미지
    private UISprite[] sprite_lab_scroll_item = new UISprite[5]; // 각 스크롤에 대한 아이템 이미지
    private UISprite[] sprite_lab_scroll_itemguage = new UISprite[5]; // 각 스크롤에 대한 아이템 게이지 스프라이트
    private UISprite[] sprite_lab_scroll_itemback = new UISprite[5]; // 각 스크롤에 대한 아이템 이미지 게이지 백그라운드
    private UISprite[] sprite_lab_scroll_timeguage = new UISprite[5]; // 시간 표시 게이지
    private UILabel[] label_lab_scroll_timeguage = new UILabel[5]; // 시간 표시 글씨

    /// <summary>
    /// Stays true only for a slot that can be researched now with enough gold and items; such a
    /// slot gets the slot_on back.
    /// </summary>
    private bool isLabBg;
    /// <summary>
    /// Marks the slot of the scroll being researched, which gets the slot_labing back.
    /// </summary>
    private bool isStuding;
    private float guagevalue;

    /// <summary>
    /// Scroll last opened in the upgrade view; FinishScroll reopens the view only for this scroll.
    /// </summary>
    private string lastClickLabName = string.Empty;
    private int max_level;
    /// <summary>
    /// next_level and next_name name the stat row of the level being researched or offered;
    /// SetScrollCashCheck reads next_name.
    /// </summary>
    private int next_level;
    private string next_name;

    /// <summary>
    /// labtempTime holds the lab time for next_name and then the seconds still left; labtotalSec
    /// holds the seconds since smithLabTime.
    /// </summary>
    private int labtempTime;
    private int labtotalSec;
    /// <summary>
    /// Cash for the remaining lab time, written by CheckDownCash and SetPopupTime and charged by
    /// UpgradeScrollCash_Real_Res.
    /// </summary>
    private int nowTimeCash;
    private int vartime;
    /// <summary>
    /// Lab slot last opened, used by FinishScroll to reopen the upgrade view.
    /// </summary>
    private GameObject select_obj;
    private string nowLabSelectChar;
    private int nowLabSelectCharLevel;
    /// <summary>
    /// Gold shortfall to be bought with cash (lackGold) and gold actually spent (needGold), both
    /// set by UpgradeScrollCash_Real.
    /// </summary>
    private int lackGold;
    private int needGold;
    /// <summary>
    /// Frame counter of FullAni.
    /// </summary>
    private int fullnum;

    /// <summary>
    /// Builds the lab slots or reuses them on later calls, draws them and starts the CheckDownCash
    /// timer.
    /// </summary>
    void ScrollInit()
    {
        prefab_scollmake = Resources.Load("UI/lab_pet") as GameObject;

        index = 0;
        lastClickLabName = string.Empty;

        foreach (KeyValuePair<string, DataBase.scrollInfo> row in DataBase.Instance.scrollInfoList)
        {
            // Reusing a child with the scroll's name keeps repeated Init calls from creating
            // duplicate lab slots.
            tempObj = Utility.FindChildGameObject(root_lab_scroll, row.Key);
            
            if (tempObj == null)
            {
                tempObj = Instantiate(prefab_scollmake) as GameObject;
                tempObj.name = row.Key;
            }
            
            tempTrans = tempObj.transform;
            
            // Parent set on every call, then the scale reset, since parenting keeps the world
            // transform.
            tempTrans.parent = root_lab_scroll.transform;
            tempTrans.localScale = Vector3.one;

            tempTrans.Find("img").GetComponent<UISprite>().spriteName = "scroll_" + row.Key;
            tempTrans.Find("img").GetComponent<UISprite>().MakePixelPerfect();

            tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().target = this.gameObject;
            tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "ViewScroll";

            // Index follows the same enumeration order as StartInit, so slot i matches
            // scrollName[i].
            item_lab_scroll[index] = tempObj;
            label_lab_scroll_level[index] = tempTrans.Find("label_level").GetComponent<UILabel>();
            label_lab_scroll_item[index] = tempTrans.Find("itemlabel_0").GetComponent<UILabel>();
            label_lab_scroll_not[index] = tempTrans.Find("label_not").GetComponent<UILabel>();
            label_lab_scroll_price[index] = tempTrans.Find("label_input").GetComponent<UILabel>();
            sprite_lab_scroll_item[index] = tempTrans.Find("itemimg_0").GetComponent<UISprite>();
            sprite_lab_scroll_back[index] = tempTrans.Find("back").GetComponent<UISprite>();
            sprite_lab_scroll_itemguage[index] = tempTrans.Find("itemguage_input").GetComponent<UISprite>();
            sprite_lab_scroll_itemback[index] = tempTrans.Find("back_input").GetComponent<UISprite>();
            sprite_lab_scroll_timeguage[index] = tempTrans.Find("timeguage_input").GetComponent<UISprite>();
            label_lab_scroll_timeguage[index] = sprite_lab_scroll_timeguage[index].transform.Find("label_time").GetComponent<UILabel>();

            tempObj.GetComponent<UIButtonMessage>().target = this.gameObject;
            // Default click; Init_Scroll changes or clears it according to the slot state.
            tempObj.GetComponent<UIButtonMessage>().functionName = "UpgradeScroll";

            index++;
        }

        Init_Scroll();

        // Updates the lower research bar once a second from 0.1 s on.
        InvokeRepeating("CheckDownCash", 0.1f, 1f);

        finishName = string.Empty;

        // Hides the completion effects until FinishScroll plays them; the back effect draws at
        // depth -1, behind the front effect at 10.
        menuMng.fulleffect.gameObject.SetActive(false);
        menuMng.fullbackeffect.gameObject.SetActive(false);

        menuMng.fulleffect.depth = 10;
        menuMng.fullbackeffect.depth = -1;
    }

    /// <summary>
    /// Each slot ends in one of four states: researching, at max level, upgradable, or locked by
    /// the blacksmith level.
    /// </summary>
    public void Init_Scroll() // 연구 스크롤을 초기화 한다
    {
        //레벨을 채크한다
        str = SaveLoadManager.Instance.GetBuildIndexs("blacksmith");
        // No blacksmith index means level 0; otherwise the first index is used, so a list of 3|7
        // reads building 3.
        if(str == string.Empty)
        {
            smithBuildingLevel = 0;
        }

        else
        {
            arr = str.Split('|');
            smithBuildingLevel = SaveLoadManager.Instance.GetBuildingLevel("blacksmith", arr[0]);
        }
        isInvokeCashCheck = false;
        label_lab_allcount.text =  string.Empty;

        // index is the loop variable here, so it holds 5 after this method.
        for (index = 0; index < 5; index++)
        {
            isLabBg = true;
            isStuding = false;
            temp_level = SaveLoadManager.Instance.GetScrollLevel(scrollName[index]);
            next_level = temp_level + 1;

            // Slots are put back at 220-unit steps on every redraw.
            item_lab_scroll[index].transform.localPosition = new Vector3(220 * index, 0, 0);
            item_lab_scroll[index].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
            life = false;

            // Level 0 shows text 224 instead of a level number.
            if(temp_level == 0)
            {
                label_lab_scroll_level[index].text = Language.Instance.GetText(224);
            }
            else
            {
                label_lab_scroll_level[index].text = Language.Instance.GetText(43) + " " + temp_level;
            }

            //만약 현재 업그레이드 중이라면
            if (SaveLoadManager.Instance.nowSmithLabName == scrollName[index])
            {
                // The researching slot hides every price and item widget, shows the time gauge
                // that SetScrollUpgradeTime fills, and opens FinishScrollNow on click.
                life = false;

                isLabBg = false;
                isStuding = true;
                sprite_lab_scroll_timeguage[index].gameObject.SetActive(true);
                sprite_lab_scroll_timeguage[index].fillAmount = 0.0f;
                label_lab_scroll_timeguage[index].text = string.Empty;
                label_lab_scroll_not[index].gameObject.SetActive(false);
                label_lab_scroll_price[index].gameObject.SetActive(false);
                label_lab_scroll_item[index].gameObject.SetActive(false);
                sprite_lab_scroll_item[index].gameObject.SetActive(false);
                sprite_lab_scroll_itemguage[index].gameObject.SetActive(false);
                sprite_lab_scroll_itemback[index].gameObject.SetActive(false);
                item_lab_scroll[index].GetComponent<UIButtonMessage>().target = this.gameObject;
                item_lab_scroll[index].GetComponent<UIButtonMessage>().functionName = "FinishScrollNow"; // 현재 업그레이드 창이 켜질 수 있도록
            }
            //연구중인게 아니라면
            else
            {
                sprite_lab_scroll_timeguage[index].gameObject.SetActive(false);
                

                // Max level is checked first, so a row for the level after the last is never
                // looked up.
                if (DataBase.Instance.scrollInfoList[scrollName[index]].maxlevel == temp_level)
                {
                    label_lab_scroll_not[index].text = Language.Instance.GetText(116);
                }
                else if (smithBuildingLevel >= DataBase.Instance.scrollStatList[scrollName[index] + "_" + next_level].smithlevel)
                {
                    // Upgradable when the blacksmith level meets the next level's smithlevel; the
                    // price is that level's labgold, red when gold is below it.
                    life = true;
                    label_lab_scroll_not[index].gameObject.SetActive(false);
                    label_lab_scroll_price[index].gameObject.SetActive(true);
                    label_lab_scroll_price[index].text = DataBase.Instance.scrollStatList[scrollName[index] + "_" + next_level].labgold.ToString();
                    label_lab_scroll_price[index].MakePixelPerfect();

                    if (DataBase.Instance.scrollStatList[scrollName[index] + "_" + next_level].labgold <= SaveLoadManager.Instance.GetProperty("gold"))
                    {
                        label_lab_scroll_price[index].color = Color.white;
                    }
                    else
                    {
                        isLabBg = false;
                        label_lab_scroll_price[index].color = Constants.COLOR_DEFAULTRED;
                    }

                    label_lab_scroll_item[index].gameObject.SetActive(true);
                    sprite_lab_scroll_item[index].gameObject.SetActive(true);
                    sprite_lab_scroll_itemguage[index].gameObject.SetActive(true);
                    sprite_lab_scroll_itemback[index].gameObject.SetActive(true);
                    label_lab_scroll_item[index].text = SaveLoadManager.Instance.GetItemInven(DataBase.Instance.scrollInfoList[scrollName[index]].item.ToString()) + " / " + DataBase.Instance.scrollStatList[scrollName[index] + "_" + next_level].labcount.ToString();

                    sprite_lab_scroll_item[index].spriteName = DataBase.Instance.scrollInfoList[scrollName[index]].item.ToString();
                    sprite_lab_scroll_item[index].MakePixelPerfect();
                    sprite_lab_scroll_item[index].transform.localScale = Vector3.one * 0.5f;
                    
                    // Items are compared with the next level's labcount; a shortfall turns the
                    // text red and removes the slot_on back.
                    if(SaveLoadManager.Instance.GetItemInven(DataBase.Instance.scrollInfoList[scrollName[index]].item.ToString()) < DataBase.Instance.scrollStatList[scrollName[index] + "_" + next_level].labcount)
                    {
                        label_lab_scroll_item[index].color = Constants.COLOR_DEFAULTRED;
                        isLabBg = false;
                    }
                    else
                    {
                        label_lab_scroll_item[index].color = Color.white;
                    }

                    // Owned over needed, for example 2 of 8 gives 0.25; a labcount of 0 is
                    // replaced by a full gauge right after.
                    guagevalue = (float)SaveLoadManager.Instance.GetItemInven(DataBase.Instance.scrollInfoList[scrollName[index]].item.ToString()) / (float)DataBase.Instance.scrollStatList[scrollName[index] + "_" + next_level].labcount;

                    if (DataBase.Instance.scrollStatList[scrollName[index] + "_" + next_level].labcount == 0)
                    {
                        guagevalue = 1.0f;
                    }

                    sprite_lab_scroll_itemguage[index].fillAmount = guagevalue;
                    item_lab_scroll[index].GetComponent<UIButtonMessage>().target = this.gameObject;
                    item_lab_scroll[index].GetComponent<UIButtonMessage>().functionName = "UpgradeScroll";// 현재 업그레이드 창이 켜질 수 있도록
                }
                else
                {
                    // Blacksmith level too low for the next level: text 466.
                    isLabBg = false;
                    label_lab_scroll_not[index].text = Language.Instance.GetText(466);
                }

                // Not upgradable (max level or locked): show the message, hide the price and item
                // widgets and clear the click function.
                if(!life)
                {
                    isLabBg = false;
                    label_lab_scroll_not[index].gameObject.SetActive(true);
                    label_lab_scroll_price[index].gameObject.SetActive(false);
                    item_lab_scroll[index].GetComponent<UIButtonMessage>().functionName = string.Empty;
                    label_lab_scroll_item[index].gameObject.SetActive(false);
                    sprite_lab_scroll_item[index].gameObject.SetActive(false);
                    sprite_lab_scroll_itemguage[index].gameObject.SetActive(false);
                    sprite_lab_scroll_itemback[index].gameObject.SetActive(false);
                }
            }

            // Back sprite: slot_on when upgradable now, slot_labing while researching, slot_normal
            // otherwise.
            if(isLabBg)
            {
                sprite_lab_scroll_back[index].atlas = menuMng.GetAtlas("popup");
                sprite_lab_scroll_back[index].spriteName = "slot_on";
            }
            else
            {
                sprite_lab_scroll_back[index].atlas = menuMng.GetAtlas("popup");
                
                if (isStuding)
                {
                    sprite_lab_scroll_back[index].spriteName = "slot_labing";
                }
                else
                {
                    sprite_lab_scroll_back[index].spriteName = "slot_normal";
                }
            }
        }

        if(menuMng.building_smith)
        {
            menuMng.building_smith.BlackSmithSet();
        }
    }

    /// <summary>
    /// Opens the upgrade view for the scroll being researched, with only the cash button, placed at
    /// x 510.
    /// </summary>
    private void FinishYellowNow()
    {
        select_char = SaveLoadManager.Instance.nowSmithLabName;

        lastClickLabName = select_char;
        menuMng.mng_viewwindow.Init();
        menuMng.mng_viewwindow.SetViewType("upgrade");
        menuMng.mng_viewwindow.DisableBBS();

        menuMng.mng_viewwindow.ActiveUpgradeBlue(false, Vector3.zero);
        menuMng.mng_viewwindow.ActiveUpgradeNow(true, new Vector3(510, 0, 0));
        menuMng.mng_viewwindow.SetUpgradeNow(this.gameObject, "UpgradeScrollCash_Real", new Vector3(510, 0, 0), "btn_big_yellow_on", true, Language.Instance.GetText(66));

        SetScrollInfo(true);
    }

    /// <summary>
    /// Timer body: shows the lower research bar while any research runs and, when the view window
    /// is closed, refreshes the cash needed to finish it.
    /// </summary>
    void CheckDownCash()
    {
        if (SaveLoadManager.Instance.nowSmithLabName != string.Empty)
        {
            root_lab_down.SetActive(true);

            // Skipping while the view window is open leaves next_name and the level fields as the
            // view set them, since the view's own timer reads next_name.
            if (!menuMng.panel_viewWindow.activeSelf)
            {
                // 경과 시간을 구한다
                labtotalSec = (int)(DataBase.Instance.serverTime - System.DateTime.Parse(SaveLoadManager.Instance.smithLabTime)).TotalSeconds;

                // The research targets the current level + 1, except at max level where next_level
                // stays equal to it.
                max_level = DataBase.Instance.scrollInfoList[SaveLoadManager.Instance.nowSmithLabName].maxlevel;
                temp_level = SaveLoadManager.Instance.GetScrollLevel(SaveLoadManager.Instance.nowSmithLabName);
                next_level = temp_level + 1;

                if (max_level == temp_level)
                {
                    next_level = temp_level;
                }

                now_name = SaveLoadManager.Instance.nowSmithLabName + "_" + SaveLoadManager.Instance.GetScrollLevel(SaveLoadManager.Instance.nowSmithLabName);
                next_name = SaveLoadManager.Instance.nowSmithLabName + "_" + next_level;

                labtotalSec = (int)(DataBase.Instance.serverTime - System.DateTime.Parse(SaveLoadManager.Instance.smithLabTime)).TotalSeconds;
                labtempTime = DataBase.Instance.scrollStatList[next_name].labtime;
                // Remaining seconds, for example lab time 600 with 150 elapsed leaves 450; not
                // clamped, so an overdue research gives a negative value.
                labtempTime = labtempTime - labtotalSec;
                // Kept in nowTimeCash, which the cash upgrade path charges.
                nowTimeCash = menuMng.GetNowCompleteCash(labtempTime);
                label_lab_downcash.text = nowTimeCash.ToString();
            }
        }
        else
        {
            root_lab_down.SetActive(false);
        }
    }

    /// <summary>
    /// Scroll whose research last finished; FinishScroll places the effects on its slot.
    /// </summary>
    private string finishName = string.Empty;

    // 인자로 넘겨지는 스크롤에 해당되는 업그레이드가 끝났다
    public void FinishScroll(string str)
    {
        // Research-finished handler and callback of the cash upgrade: reopens the upgrade view for
        // the next level when allowed, redraws the lab, plays the completion effects on the slot
        // and hides the lower bar.
        AudioManager.Instance.Play(76, false, "effect");
        finishName = str;

        // Reopens only when this window is active, the finished scroll is the one last opened and
        // the tutorial is off.
        if (this.gameObject.activeSelf && lastClickLabName == finishName && !menuMng.panel_tuto.activeSelf)
        {
            // mLevel must be strictly below maxlevel; with maxlevel 10, a level of 8 gives 9 and
            // reopens, while a level of 9 gives 10 and does not.
            int mLevel = SaveLoadManager.Instance.GetScrollLevel(finishName) + 1;

            if (DataBase.Instance.scrollInfoList[finishName].maxlevel > mLevel)
            {
                if (DataBase.Instance.scrollStatList[finishName + "_" + mLevel].smithlevel <= smithBuildingLevel)
                {
                    if (select_obj != null)
                    {
                        // Goes through the same handler as a slot click, so its wait-list and
                        // max-level checks apply again.
                        UpgradeScroll(select_obj);
                    }
                }
            }
        }

        Init_Scroll();
        menuMng.RefreshMoney();

        // The effects are parented to the slot named finishName under root_lab_scroll, so
        // finishName must name an existing lab slot.
        menuMng.fulleffect.transform.parent = root_lab_scroll.transform.Find(finishName);
        menuMng.fulleffect.transform.localPosition = Vector3.zero;

        menuMng.fullbackeffect.transform.parent = menuMng.fulleffect.transform.parent;
        menuMng.fullbackeffect.transform.localPosition = Vector3.zero;

        if (this.gameObject.activeSelf)
        {
            // Started by name so a later finish can stop and restart them.
            this.StopCoroutine("FullAni");
            this.StopCoroutine("FullBackAni");
            this.StartCoroutine("FullAni");
            this.StartCoroutine("FullBackAni");
        }

        if (menuMng.building_smith)
        {
            menuMng.building_smith.BlackSmithSet();
        }

        root_lab_down.SetActive(false);
    }

    /// <summary>
    /// Fills the researching slot's time gauge and label and the lower bar time; with no research
    /// running it redraws the lab instead.
    /// </summary>
    public void SetScrollUpgradeTime()
    {
        if (SaveLoadManager.Instance.nowSmithLabName == string.Empty)
        {
            Init_Scroll();
            return;
        }

        tempName = SaveLoadManager.Instance.nowSmithLabName;
        // The research targets the current level + 1.
        next_level = SaveLoadManager.Instance.GetScrollLevel(tempName) + 1;
        labtempTime = DataBase.Instance.scrollStatList[tempName + "_" + next_level].labtime;

        labtotalSec = (int)(DataBase.Instance.serverTime - System.DateTime.Parse(SaveLoadManager.Instance.smithLabTime)).TotalSeconds;

        // The remaining time is clamped at 0 for the text, while the gauge uses raw elapsed time;
        // 3600 s with 900 elapsed gives a 0.25 gauge and 2700 s shown as 45 minutes with no
        // seconds part.
        vartime = labtempTime - labtotalSec;

        if (vartime < 0)
        {
            vartime = 0;
        }

        if (labtempTime <= 0)
        {
            // scrollName_str maps the key to its lab slot index.
            sprite_lab_scroll_timeguage[scrollName_str[tempName]].fillAmount = 1f;
        }

        else
        {
            sprite_lab_scroll_timeguage[scrollName_str[tempName]].fillAmount = (float)((float)labtotalSec / (float)labtempTime);
        }
        tempStr = string.Empty;

        days = (int)(((float)vartime) / 86400.0f); // 일
        hours = (int)((((float)vartime) % 86400.0f) / 3600); // 시간
        minute = (int)(((((float)vartime) % 86400.0f) % 3600) / 60); // 분
        second = (int)(((((float)vartime) % 86400.0f) % 3600) % 60); // 초

        if (days > 0)
        {
            tempStr = tempStr + days + Language.Instance.GetText(37);
        }

        if (hours > 0)
        {
            tempStr = tempStr + " " + hours + Language.Instance.GetText(38);
        }

        if (days == 0 && minute > 0)
        {
            tempStr = tempStr + " " + minute + Language.Instance.GetText(39);
        }

        if (days == 0 && hours == 0)
        {
            if ((minute == 0 && second >= 0) || (minute > 0 && second > 0))
            {
                tempStr = tempStr + " " + second + Language.Instance.GetText(40);
            }
        }

        label_lab_scroll_timeguage[scrollName_str[tempName]].text = tempStr;
        label_lab_downtime.text = tempStr;
        label_lab_downtime.MakePixelPerfect();
    }

    /// <summary>
    /// Lab slot click: opens the upgrade view with the gold button (UpgradeScroll_Real) and the
    /// cash button (UpgradeScrollCash_Real).
    /// </summary>
    private void UpgradeScroll(GameObject g)
    {
        AudioManager.Instance.Play(8, false, "effect");

        // A scroll found by FindSmithWaitList is refused with text 46.
        if (SaveLoadManager.Instance.FindSmithWaitList(g.name))
        {
            menuMng.OpenPopupWindow(Language.Instance.GetText(46));
            return;
        }

        select_char = g.name;

        // 맥스 레벨이머녀 창열지 않는다.
        if (DataBase.Instance.scrollInfoList[select_char].maxlevel == SaveLoadManager.Instance.GetScrollLevel(select_char))
        {
            return;
        }

        // Kept so FinishScroll can reopen this view later.
        select_obj = g;
        menuMng.mng_viewwindow.Init();
        menuMng.mng_viewwindow.SetViewType("upgrade");

        lastClickLabName = select_char;
        menuMng.mng_viewwindow.DisableBBS();

        menuMng.mng_viewwindow.SetUpgradeBlue(this.gameObject, "UpgradeScroll_Real", Vector3.zero, "btn_big_blue_on", true, Language.Instance.GetText(149));
        menuMng.mng_viewwindow.SetUpgradeNow(this.gameObject, "UpgradeScrollCash_Real", Vector3.zero, "btn_big_yellow_on", true, Language.Instance.GetText(66));

        SetScrollInfo(true);
    }

    /// <summary>
    /// Click on the slot being researched: opens the upgrade view with only the cash button, at x
    /// 510.
    /// </summary>
    private void FinishScrollNow(GameObject g)
    {
        menuMng.mng_viewwindow.Init();
        menuMng.mng_viewwindow.SetViewType("upgrade");
        select_char = g.name;
        select_obj = g;

        lastClickLabName = select_char;
        menuMng.mng_viewwindow.DisableBBS();
        menuMng.mng_viewwindow.ActiveUpgradeBlue(false, Vector3.zero);
        menuMng.mng_viewwindow.ActiveUpgradeNow(true, new Vector3(510, 0, 0));
        menuMng.mng_viewwindow.SetUpgradeNow(this.gameObject, "UpgradeScrollCash_Real", new Vector3(510, 0, 0), "btn_big_yellow_on", true, Language.Instance.GetText(66));

        SetScrollInfo(true);
    }

    /// <summary>
    /// View timer: for the running research of select_char it computes the time left and schedules
    /// itself again in 1 s; otherwise it shows the full lab time, and if the view was opened for a
    /// research that has since ended it closes the view.
    /// </summary>
    void SetScrollCashCheck()
    {
        if (SaveLoadManager.Instance.nowSmithLabName == select_char)
        {
            labtotalSec = (int)(DataBase.Instance.serverTime - System.DateTime.Parse(SaveLoadManager.Instance.smithLabTime)).TotalSeconds;
            labtempTime = DataBase.Instance.scrollStatList[next_name].labtime;
            labtempTime = labtempTime - labtotalSec;
            // CancelInvoke by name in PopupViewClose stops both this call and the repeating one
            // from SetScrollInfo.
            Invoke("SetScrollCashCheck", 1f);
        }
        else
        {
            labtempTime = DataBase.Instance.scrollStatList[next_name].labtime;

            if (isInvokeCashCheck)
            {
                PopupViewClose();
                return;
            }
        }

        // Turns labtempTime into the shown cash and time.
        SetPopupTime();
    }
   
    // 리프레쉬
    void RefreshUpgradeScroll(string s)
    {
        // Callback of the gold upgrade: redraws the lab, the lower bar and the money.
        Init_Scroll();
        CheckDownCash();
        menuMng.RefreshMoney();
    }

    // 업그레이드 시작
    void UpgradeScroll_Real()
    {
        // Gold upgrade: only one research at a time (text 241); then gold and items for the next
        // level are checked before SetScrollLevelUp starts.
        AudioManager.Instance.Play(9, false, "effect");

        if (SaveLoadManager.Instance.nowSmithLabName != string.Empty)
        {
            menuMng.OpenPopupWindow(Language.Instance.GetText(241));
            return;
        }

        // The view is closed before the checks, so a failed check leaves only its prompt open.
        PopupViewClose();

        temp_level = SaveLoadManager.Instance.GetScrollLevel(select_char);
        next_level = temp_level + 1;

        if (DataBase.Instance.scrollStatList[select_char + "_" + next_level].labgold <= SaveLoadManager.Instance.GetProperty("gold"))
        {
            if (SaveLoadManager.Instance.GetItemInven(DataBase.Instance.scrollInfoList[select_char].item.ToString()) >= DataBase.Instance.scrollStatList[select_char + "_" + next_level].labcount)
            {
                // Arguments are int.Parse(buildIndex), false, the scroll, labgold, 0, the item
                // type, labcount and labtime of the next level, and RefreshUpgradeScroll.
                SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetScrollLevelUp(int.Parse(buildIndex), false, select_char, DataBase.Instance.scrollStatList[select_char + "_" + next_level].labgold, 0, DataBase.Instance.scrollInfoList[select_char].item.ToString(), DataBase.Instance.scrollStatList[select_char + "_" + next_level].labcount, DataBase.Instance.scrollStatList[select_char + "_" + next_level].labtime, new SaveLoadManager.CallBack_string(RefreshUpgradeScroll)));
            }
            else
            {
                menuMng.BeforeWTF(DataBase.Instance.scrollInfoList[select_char].item.ToString());

                menuMng.OpenPopupWindow(Language.Instance.GetText(210), Language.Instance.GetText(368), menuMng.gameObject, "OpenWTFItem", DataBase.Instance.scrollInfoList[select_char].item.ToString(), DataBase.Instance.scrollStatList[select_char + "_" + next_level].labcount);
            }
        }
        else
        {
            menuMng.OpenGoGold();
        }
    }

    // 업그레이드 + 캐쉬 소모
    void UpgradeScrollCash_Real()
    {
        // Cash upgrade. If this scroll is already researching only the remaining-time cash is
        // charged; if another scroll is, text 241. Otherwise gold is spent and any shortfall is
        // bought with cash after a confirm popup.
        AudioManager.Instance.Play(9, false, "effect");
        temp_level = SaveLoadManager.Instance.GetScrollLevel(select_char);
        next_level = temp_level + 1;

        if (SaveLoadManager.Instance.nowSmithLabName == select_char)
        {
            lackGold = 0;
            needGold = 0;
            UpgradeScrollCash_Real_Res();
        }
        else
        {
            if (SaveLoadManager.Instance.nowSmithLabName != string.Empty)
            {
                menuMng.OpenPopupWindow(Language.Instance.GetText(241));
                return;
            }
            
            // 튜토리얼이 아니면서
            if (!menuMng.panel_tuto.activeSelf)
            {
                if (SaveLoadManager.Instance.GetProperty("gold") < DataBase.Instance.scrollStatList[select_char + "_" + next_level].labgold)
                {
                    // For example labgold 1000 with gold 700 gives lackGold 300, all 700 gold
                    // spent, and a popup price of GetBuyGold_Cash(300) plus nowTimeCash.
                    lackGold = DataBase.Instance.scrollStatList[select_char + "_" + next_level].labgold - SaveLoadManager.Instance.GetProperty("gold");
                    needGold = SaveLoadManager.Instance.GetProperty("gold");
                    // Text 546 has X replaced by the shortfall; on confirm the popup calls
                    // UpgradeScrollCash_Real_Res.
                    menuMng.OpenPopupWindow(Language.Instance.GetText(546).Replace("X", lackGold.ToString()), this.gameObject, "UpgradeScrollCash_Real_Res", "cash", menuMng.GetBuyGold_Cash(lackGold) + nowTimeCash);
                } // 골드가 모자라면
                else
                {
                    lackGold = 0;
                    needGold = DataBase.Instance.scrollStatList[select_char + "_" + next_level].labgold;
                    UpgradeScrollCash_Real_Res();
                }
            }
            // 튜토리얼이라면
            else
            {
                // The tutorial skips the gold check and charges labgold directly.
                lackGold = 0;
                needGold = DataBase.Instance.scrollStatList[select_char + "_" + next_level].labgold;

                UpgradeScrollCash_Real_Res();
            }
        }
    }

    /// <summary>
    /// Closes the view and the popup, then starts SetScrollLevelUp with true, needGold, cash of
    /// nowTimeCash plus the bought gold's cash, and FinishScroll as callback; nowTimeCash is
    /// whatever SetPopupTime or CheckDownCash last computed.
    /// </summary>
    private void UpgradeScrollCash_Real_Res()
    {
        PopupViewClose();
        menuMng.ClosePopupWindow(true);
        SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetScrollLevelUp(int.Parse(buildIndex), true, select_char, needGold, nowTimeCash + menuMng.GetBuyGold_Cash(lackGold), DataBase.Instance.scrollInfoList[select_char].item.ToString(), DataBase.Instance.scrollStatList[select_char + "_" + next_level].labcount, DataBase.Instance.scrollStatList[select_char + "_" + next_level].labtime, new SaveLoadManager.CallBack_string(FinishScroll)));
    }

    /// <summary>
    /// Pushes nowTimeCash and the formatted labtempTime into the view window, and the cash into the
    /// lower bar.
    /// </summary>
    private void SetPopupTime()
    {
        nowTimeCash = menuMng.GetNowCompleteCash(labtempTime);

        menuMng.mng_viewwindow.SetUpgradeCash(nowTimeCash);
        // 캐쉬 표시
        label_lab_downcash.text = nowTimeCash.ToString();

        // labtempTime is not clamped here; any negative value above -86400 leaves every part out
        // and gives an empty string.
        days = (int)(((float)labtempTime) / 86400.0f); // 일
        hours = (int)((((float)labtempTime) % 86400.0f) / 3600); // 시간
        minute = (int)(((((float)labtempTime) % 86400.0f) % 3600) / 60); // 분
        second = (int)(((((float)labtempTime) % 86400.0f) % 3600) % 60); // 초

        tempStr = string.Empty;

        if (days > 0)
        {
            tempStr = tempStr + days + Language.Instance.GetText(37);
        }

        if (hours > 0)
        {
            tempStr = tempStr + " " + hours + Language.Instance.GetText(38);
        }

        if (days == 0 && minute > 0)
        {
            tempStr = tempStr + " " + minute + Language.Instance.GetText(39);
        }

        if (days == 0 && hours == 0)
        {
            if ((minute == 0 && second >= 0) || (minute > 0 && second > 0))
            {
                tempStr = tempStr + " " + second + Language.Instance.GetText(40);
            }
        }

        menuMng.mng_viewwindow.SetUpgradeTime(tempStr);
    }

    /// <summary>
    /// CancelInvoke by name stops both the repeating and the one-shot SetScrollCashCheck before the
    /// view closes.
    /// </summary>
    public void PopupViewClose()
    {
        CancelInvoke("SetScrollCashCheck");
        menuMng.mng_viewwindow.Close();
    }

    /// <summary>
    /// Last frame index of FullAni.
    /// </summary>
    private int fullmax = 40;

    // 이펙트 재생
    IEnumerator FullAni()
    {
        // Plays frames bigobjeffect_0_0 through bigobjeffect_0_40, 41 frames at 0.05 s each or
        // about 2 s, then hides the effect.
        menuMng.fulleffect.gameObject.SetActive(true);
        menuMng.fulleffect.spriteName = "bigobjeffect_0_0";
        fullnum = 0;

        while (true)
        {
            menuMng.fulleffect.spriteName = "bigobjeffect_0_" + fullnum;
            yield return new WaitForSeconds(0.05f);
            fullnum++;

            if (fullnum > fullmax)
            {
                menuMng.fulleffect.gameObject.SetActive(false);
                break;
            }
        }
    }

    // 뒷배경 이펙트 재생
    IEnumerator FullBackAni()
    {
        // Shows the back effect at full alpha, holds 0.3 s, then fades by 0.05 every 0.02 s for
        // roughly twenty steps and hides it once alpha reaches 0 or below.
        menuMng.fullbackeffect.gameObject.SetActive(true);
        menuMng.fullbackeffect.alpha = 1.0f;

        yield return new WaitForSeconds(0.3f);

        while (true)
        {
            menuMng.fullbackeffect.alpha -= 0.05f;
            yield return new WaitForSeconds(0.02f);

            if (menuMng.fullbackeffect.alpha <= 0)
            {
                menuMng.fullbackeffect.gameObject.SetActive(false);
                break;
            }
        }
    }
}
