/*
 * Runs the barracks panel: a row of soldier slots where the player queues soldier production for
 * one barracks building by paying food, a production queue with a progress gauge and remaining
 * time, instant completion for cash, discharge of owned soldiers, and a stat view. The queue,
 * per-building delta records and start times live in SaveLoadManager lists and dictionaries
 * (barrackWaitList, barrackStack, makeStartTimeList) keyed by the building index string, so the
 * panel mostly redraws from that shared state. StartInit must run once before Init, which opens
 * the panel for one building. After any queue change, WaitListInit and RefreshSolidierCount
 * redraw, and a debounced CallSolidierSetting passes the total remaining time to the menu manager.
 * CheckGuage is public; it advances the front item's gauge and sets viewSec, which GetAllTime then
 * reads.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
public class Barracks : MonoBehaviour {
    public MenuManager menuMng;
	public GameObject popup_discharge;
	public UIInput label_dischargecount;
	public UILabel label_myfood;

    public GameObject root_up;
    public GameObject root_sol;
    /// <summary>
    /// Scroll view that is the parent of root_sol. Update reads its drag state so that a scroll
    /// gesture does not count as a press-and-hold on a slot.
    /// </summary>
    private UIScrollView scrollView;

    public UILabel[] label_count;
    public UILabel label_allcount;
    public UISprite btn_complete;
    public UILabel label_allcash;
    public UILabel label_alltime;
    public GameObject btn_prevbarracks;
    public GameObject btn_nextbarracks;

    /// <summary>
    /// Per-slot references, one entry for each soldier slot, filled by StartInit in the same order
    /// as Constants.NAMELIST_SOLIDIER. They hold eight entries, and RefreshSolidierCount walks all
    /// eight, so the name list is expected to hold exactly eight soldiers.
    /// </summary>
    private GameObject[] solitems = new GameObject[8];
    private UILabel[] label_sol_price = new UILabel[8];
    private UILabel[] label_sol_supply = new UILabel[8];
    private UILabel[] label_sol_time = new UILabel[8];
    private UILabel[] label_sol_level = new UILabel[8];
    private UILabel[] label_sol_not = new UILabel[8];
    private UISprite[] sprite_sol_back = new UISprite[8];
    private UISprite[] sprite_rune1 = new UISprite[8];
    private UISprite[] sprite_rune2 = new UISprite[8];

    private string now_name;
    private string[] solName;
    private GameObject prefab_up;
    private GameObject prefab_sol;
    /// <summary>
    /// Shared counter. StartInit uses it as a slot index, CreateSolidier sets it to the selected
    /// slot, and GetAllTime and WaitListInit reuse it as a queue position. Any of these calls
    /// overwrites what another left behind.
    /// </summary>
    private int index;
    private string selectName;
    private GameObject tempObj;
    private Transform tempTrans;
    /// <summary>
    /// Building index last passed to Init, kept public so other code can reopen the same barracks.
    /// </summary>
    [HideInInspector]
    public string lastIndex;
    private int temp_level;
    private int all_count;

    /// <summary>
    /// Press-and-hold state for the soldier slots. ClickStartSolidier arms it, ReleaseStartSolidier
    /// clears it, and Update produces one unit after pressMaxTime seconds and then repeats at a
    /// shorter interval.
    /// </summary>
    private bool life;
    private bool isFirst;
    private Dictionary<string, int> solName_str = new Dictionary<string, int>();
    private string buildIndex;
    private GameObject pressObj;
    private bool pressStart;
    private float pressTime;
    private float pressMaxTime;

    /// <summary>
    /// The temp fields from here down are scratch values shared by several methods (for example
    /// tempStr, tempTime and tempMake). They are valid only immediately after the method that set
    /// them.
    /// </summary>
    private SaveLoadManager._tagMakeWaitList tempWaitObj;
    private SaveLoadManager._tagStackBarracks tempStackObj;
    private bool isStack;
    private int tempcount;
    private int nowCash;
	private string tempStr2;
    private Building tempBuild;
    private GameObject tempWait;
    private Transform transWait;
    private string tempName;
    private int tempCount;
    private float tempTime;
    private float tempMaxTime;
    private int days;
    private int hours;
    private int minute;
    private int second;
    private string tempStr;
    private SaveLoadManager._tagMakeWaitList tempMake;
    private bool destroyCheck;
    private int myBarCount;
    private float logtime;
    private GameObject deleteObj;
    private int tempDeleteCount;
    /// <summary>
    /// Name of the front queue entry for the current building. WaitListInit sets it, and CheckGuage
    /// reads it to find which queue item's gauge to advance. The empty string means there is
    /// nothing to track.
    /// </summary>
    private string firstSolidier = string.Empty;
    /// <summary>
    /// Seconds left on the unit currently in production, written by CheckGuage and added by
    /// GetAllTime in place of a full build time for the front entry. totalSec is the number of
    /// seconds elapsed since that unit started.
    /// </summary>
    private int viewSec;
    private int totalSec;
    private string select_char;
    private Vector3 upPos;
    private int upi;
    public UISprite[] upAni = new UISprite[3];
	/// <summary>
	/// Guard that stops UpgradeAni from running its animation loop twice. It is set inside the
	/// coroutine and cleared by Init and by WaitListInit when the queue empties.
	/// </summary>
	private bool isUpAni;

	/// <summary>
	/// Soldier name and amount chosen in the discharge popup, kept between DisCharge, ClickCounting
	/// and DischargeOK.
	/// </summary>
	private string selectDischarge;
	private int dischargenum;

    private string temprunename;

    /// <summary>
    /// Outputs of DataBase.CheckRune: the final stats after runes, plus the percentage each rune
    /// changes a stat, which SetSolidierInfo shows beside the value.
    /// </summary>
    private string realElemental;
    private float realhp;
    private float realspeed;
    private float realattackterm;
    private float realpower;
    private float realrange;
    private float realdef;
    private float realmdef;
    private string reverse_elemental;
    private float viewPercent_hp;
    private float viewPercent_power;
    private float viewPercent_range;
    private float viewPercent_attackspeed;
    private float viewPercent_movespeed;
    private float viewPercent_def;
    private float viewPercent_mdef;

    /// <summary>
    /// One-time setup. It loads the two list prefabs, maps each soldier name to its slot index, and
    /// builds one slot object per soldier with its labels and sprites cached into the per-slot
    /// arrays. Init must not run before this.
    /// </summary>
    public void StartInit(MenuManager _mng) {
        menuMng = _mng;
        solName = new string[8];

        // prefab_up is the row used for the production queue and prefab_sol is the soldier slot.
        // Both are loaded from Resources by path.
        prefab_up = Resources.Load("UI/barracks_createlist") as GameObject;
        prefab_sol = Resources.Load("UI/barracks_sollist") as GameObject;

        scrollView = root_sol.transform.parent.GetComponent<UIScrollView>();

        label_allcash.text = "0";
        label_alltime.text = string.Empty;

        index = 0;
        // solName_str is the reverse lookup that CreateSolidier uses to turn a clicked slot's name
        // back into its index. Dictionary.Add throws if the name list repeats a name.
        for (int i = 0; i < Constants.NAMELIST_SOLIDIER.Length; i++) {
            solName[index] = Constants.NAMELIST_SOLIDIER[i];
            solName_str.Add(Constants.NAMELIST_SOLIDIER[i], index);
            index++;
        }

        // Each slot object is named after its soldier. Click handlers later read g.name or the
        // parent's name to learn which soldier was pressed, so the name must stay unchanged.
        for (int i = 0; i < Constants.NAMELIST_SOLIDIER.Length; i++) {
            tempObj = Instantiate(prefab_sol) as GameObject;
            tempObj.name = Constants.NAMELIST_SOLIDIER[i];
            tempTrans = tempObj.transform;
            tempTrans.parent = root_sol.transform;
            tempTrans.localScale = Vector3.one;
            // Slots are laid out left to right, 220 units apart: slot 0 at x=0, slot 1 at x=220,
            // slot 7 at x=1540.
            tempTrans.transform.localPosition = new Vector3(220 * i, 0f, 0f);
            solitems[i] = tempObj;

            tempTrans.Find("img").GetComponent<UISprite>().spriteName = "iller_sol_" + Constants.NAMELIST_SOLIDIER[i] + "_on";
            tempTrans.Find("img").GetComponent<UISprite>().MakePixelPerfect();

            // The view icon and the two rune backgrounds send their click messages to this object.
            // ViewSolidier and ViewRune then read the parent object's name to identify the
            // soldier.
            tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().target = this.gameObject;
            tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "ViewSolidier";

            tempTrans.Find("runeback_0").GetComponent<UIButtonMessage>().target = this.gameObject;
            tempTrans.Find("runeback_1").GetComponent<UIButtonMessage>().target = this.gameObject;

            label_sol_level[i] = tempTrans.Find("label_level").GetComponent<UILabel>();
            label_sol_not[i] = tempTrans.Find("label_not").GetComponent<UILabel>();
            label_sol_price[i] = tempTrans.Find("label_input").GetComponent<UILabel>();
            label_sol_supply[i] = tempTrans.Find("label_supply").GetComponent<UILabel>();
            label_sol_time[i] = tempTrans.Find("label_time").GetComponent<UILabel>();

            sprite_sol_back[i] = tempTrans.Find("back").GetComponent<UISprite>();
            sprite_rune1[i] = tempTrans.Find("rune_0").GetComponent<UISprite>();
            sprite_rune2[i] = tempTrans.Find("rune_1").GetComponent<UISprite>();

            // The elemental icon starts from the soldier's base element. An equipped rune whose
            // name is one of the four element words replaces it, and rune 1 is checked last, so it
            // wins when both runes are elemental.
            tempTrans.Find("elemental").GetComponent<UISprite>().spriteName = DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[i]].elemental;
            tempStr = SaveLoadManager.Instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[i], 0);
            if(tempStr == "air" || tempStr == "fire" || tempStr == "earth" || tempStr == "water") tempTrans.Find("elemental").GetComponent<UISprite>().spriteName = tempStr;
            tempStr = SaveLoadManager.Instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[i], 1);
            if(tempStr == "air" || tempStr == "fire" || tempStr == "earth" || tempStr == "water") tempTrans.Find("elemental").GetComponent<UISprite>().spriteName = tempStr;

            // Every UIButtonMessage on the slot root targets this object. RefreshSolidierCount
            // later enables or disables these same components to lock soldiers whose level is 0.
            UIButtonMessage[] UIbtnMsg = solitems[i].GetComponents<UIButtonMessage>();
            for (int z = 0; z < UIbtnMsg.Length; z++) {
                UIbtnMsg[z].target = this.gameObject;
            }
        }

        transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Switches the panel to the previous or next barracks in the saved build-index list, wrapping
    /// around at both ends. PrevClose runs first so the current building's pending time report is
    /// sent and its coroutines stop before Init reopens the panel.
    /// </summary>
    private void MoveBarracks(GameObject g) {

        AudioManager.Instance.Play(9, false, "effect");

        PrevClose();
        string _buildIndexs = SaveLoadManager.Instance.GetBuildIndexs("barracks");
        // Empty entries from the split are skipped when counting. For "3|5|" with buildIndex "5",
        // the split gives ["3","5",""], maxIdx becomes 2 and selectIdx becomes 1.
        string[] _buildIndexsList = _buildIndexs.Split('|');
        int selectIdx = 0;
        int maxIdx = 0;
        for (int i = 0; i < _buildIndexsList.Length; i++) {
            if (CommonValue.isStringNull(_buildIndexsList[i])) continue;
            if (_buildIndexsList[i] == buildIndex) selectIdx = i;
            maxIdx++;
        }

        // In that example, "previous" goes to index 0 ("3"), and "next" wraps to index 0 because
        // 1+1 is greater than maxIdx-1. A barracks that is currently upgrading cannot be opened,
        // and a popup message is shown instead.
        switch (g.name) {
            case "btn_prevbarrack":
                int _found = (selectIdx - 1) >= 0 ? selectIdx - 1 : maxIdx - 1;
                if (SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("barracks_" + _buildIndexsList[_found]))
                    menuMng.OpenPopupWindow(Language.Instance.GetText(476));
                else
                    Init(_buildIndexsList[_found]);
                break;
            case "btn_nextbarrack":
                _found = (selectIdx + 1) <= (maxIdx - 1) ? selectIdx + 1 : 0;
                if (SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("barracks_" + _buildIndexsList[_found]))
                    menuMng.OpenPopupWindow(Language.Instance.GetText(476));
                else
                    Init(_buildIndexsList[_found]);
                break;
        }

    }


    /// <summary>
    /// Shows the food amount with thousands separators, for example 12345 becomes "12,345". The
    /// "##,##" pattern prints nothing for zero, which is why zero is written out as "0" separately.
    /// </summary>
    private void SetMyFood() {
        if (SaveLoadManager.Instance.GetProperty("food") == 0)
            label_myfood.text = "0";
        else
            label_myfood.text = string.Format("{0:##,##}", SaveLoadManager.Instance.GetProperty("food"));
        label_myfood.MakePixelPerfect();
    }

    /// <summary>
    /// Opens the panel for one barracks. It registers the popup once, refreshes food, counts and
    /// queue, restarts the production animation if this building has queued items, and redraws the
    /// rune stones on each slot.
    /// </summary>
    public void Init(string _buildindex) {
        menuMng.worldCol.SetActive(true);

        // isFirst keeps the panel from being added to the popup stack twice when Init is called
        // again while it is open. PrevClose clears it again.
        if (!isFirst) {
            isFirst = true;
            menuMng.AddPopup(this.gameObject);
        }


        SetMyFood();

        string _buildIndexs = SaveLoadManager.Instance.GetBuildIndexs("barracks");
        string[] _buildIndexsList = _buildIndexs.Split('|');
        // The prev/next arrows are shown only when the saved index string splits into more than
        // one element.
        if (_buildIndexsList.Length <= 1) {
            btn_nextbarracks.SetActive(false);
            btn_prevbarracks.SetActive(false);
        }
        else {
            btn_nextbarracks.SetActive(true);
            btn_prevbarracks.SetActive(true);
        }
        // The title adds 1 to the building's order, so the first barracks is shown as number 1.
        menuMng.SetBigTitle(Language.Instance.GetText(315) + " " + (SaveLoadManager.Instance.GetBuildIndexOrder("barracks", _buildindex) + 1));
		popup_discharge.SetActive (false);

        lastIndex = _buildindex;

        buildIndex = _buildindex;

		RefreshSolidierCount();
        WaitListInit();


        // The animation sprites are hidden and the coroutine stopped first. Clearing isUpAni just
        // before StartCoroutine lets the coroutine's guard pass, so the animation restarts for the
        // newly selected building only.
        for (int i = 0; i < 3; i++)
            upAni[i].gameObject.SetActive(false);
        StopCoroutine("UpgradeAni");

        bool _found = false;
        for (int i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++) {
            if (SaveLoadManager.Instance.barrackWaitList[i].buildindex == _buildindex) {
				isUpAni = false;
                _found = true;
            }
        }
        if (_found)
            StartCoroutine("UpgradeAni");


        // "x" marks an empty rune socket. Otherwise the stone sprite name is built from the rune's
        // type and grade in DataBase.runeInfoList.
        for(int i=0; i<Constants.NAMELIST_SOLIDIER.Length; i++) {
            if (SaveLoadManager.Instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[i], 0) == "x") sprite_rune1[i].enabled = false;
            else {
                sprite_rune1[i].enabled = true;
                sprite_rune1[i].spriteName = "stone_" + DataBase.Instance.runeInfoList[SaveLoadManager.Instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[i], 0)].type + "_" + DataBase.Instance.runeInfoList[SaveLoadManager.Instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[i], 0)].grade;
            }
            if (SaveLoadManager.Instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[i], 1) == "x") sprite_rune2[i].enabled = false;
            else {
                sprite_rune2[i].enabled = true;
                sprite_rune2[i].spriteName = "stone_" + DataBase.Instance.runeInfoList[SaveLoadManager.Instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[i], 1)].type + "_" + DataBase.Instance.runeInfoList[SaveLoadManager.Instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[i], 1)].grade;
            }
        }

        label_allcash.text = "0";
        label_alltime.text = string.Empty;
    }

    /// <summary>
    /// Redraws every soldier slot for the current food, level and supply, and recomputes all_count,
    /// the supply in use. CreateSolidier calls it before its supply check, so all_count must be
    /// current there.
    /// </summary>
    public void RefreshSolidierCount() {
        all_count = 0;
        for (int i = 0; i < 8; i++) {
            temp_level = SaveLoadManager.Instance.GetSolidierLevel(solName[i]);
            // A level above 0 means the soldier is unlocked and its slot is clickable. Level 0
            // falls through to the locked branch, which disables the slot's buttons and hides
            // price, time and supply.
            if (SaveLoadManager.Instance.GetSolidierLevel(solName[i]) > 0) {
                label_sol_not[i].gameObject.SetActive(false);

                UIButtonMessage[] UIbtnMsg = solitems[i].GetComponents<UIButtonMessage>();
                for (int z = 0; z < UIbtnMsg.Length; z++) {
                    UIbtnMsg[z].enabled = true;
                }

                // The slot background lights up when the level's buy price is within the current
                // food, and the price turns red otherwise.
                if (DataBase.Instance.solidierStatList[solName[i] + "_" + temp_level].price_buy <= SaveLoadManager.Instance.GetProperty("food")) {
                    sprite_sol_back[i].atlas = menuMng.GetAtlas("popup");
                    sprite_sol_back[i].spriteName = "slot_on";
                }
                else {
                    sprite_sol_back[i].atlas = menuMng.GetAtlas("popup");
                    sprite_sol_back[i].spriteName = "slot_normal";
                }

                label_sol_price[i].gameObject.SetActive(true);
                label_sol_time[i].gameObject.SetActive(true);
                label_sol_supply[i].gameObject.SetActive(true);
                label_sol_supply[i].text = DataBase.Instance.solidierInfoList[solName[i]].supply.ToString();
                // Build time is the level's bartime minus the guild skill cut and then minus the
                // speed potion cut. Only the deducted part is truncated to int. For example,
                // bartime 100 with a 0.1 skill becomes 100 - 10 = 90, and then a 0.2 potion makes
                // it 90 - 18 = 72.
                tempTime = DataBase.Instance.solidierStatList[solName[i] + "_" + temp_level].bartime;
                if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidiercreatedown"))
                    tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("solidiercreatedown"));
                if (SaveLoadManager.Instance.IsPotingIng("potionaddspeed")) {
                    tempTime -= (int)(tempTime * DataBase.Instance.shop_potionList["addspeed"].value);
                }
                // Both deductions can exceed the base time, so the result is clamped to zero
                // before formatting.
                if (tempTime < 0f)
                    tempTime = 0f;
                // Splits seconds into days, hours, minutes and seconds. For 3725 that gives 0, 1,
                // 2 and 5.
                days = (int)(tempTime / (24 * 60 * 60));
                hours = (int)((tempTime % (24 * 60 * 60)) / 3600);
                minute = (int)((tempTime % (24 * 60 * 60) % 3600) / 60);
                second = (int)(tempTime % (24 * 60 * 60) % 3600 % 60);
                tempStr = string.Empty;
                // Days and hours appear when non-zero, and minutes only when there are no days.
                // Seconds appear only when both days and hours are zero, and then not for a whole
                // minute count. So 3725 shows hours and minutes, 120 shows "2" minutes, 45 shows
                // seconds, and 0 shows "0" seconds. The same display rule is repeated in
                // WaitListInit, RefreshAllCash and CheckGuage.
                if (days > 0) tempStr += days + Language.Instance.GetText(37);
                if (hours > 0) tempStr += " " + hours + Language.Instance.GetText(38);
                if (days == 0)
                    if (minute > 0) tempStr += " " + minute + Language.Instance.GetText(39);
                if (days == 0 && hours == 0)
                    if ((minute == 0 && second >= 0) || (minute > 0 && second > 0)) tempStr += " " + second + Language.Instance.GetText(40);
                label_sol_time[i].text = tempStr;
                label_sol_price[i].text = DataBase.Instance.solidierStatList[solName[i] + "_" + temp_level].price_buy.ToString();
                if (SaveLoadManager.Instance.GetProperty("food") < DataBase.Instance.solidierStatList[solName[i] + "_" + temp_level].price_buy) label_sol_price[i].color = Constants.COLOR_DEFAULTRED;
                else label_sol_price[i].color = Color.white;
            }
            else {
                label_sol_not[i].gameObject.SetActive(true);
                label_sol_not[i].text = Language.Instance.GetText(222);

                UIButtonMessage[] UIbtnMsg = solitems[i].GetComponents<UIButtonMessage>();
                for (int z = 0; z < UIbtnMsg.Length; z++) {
                    UIbtnMsg[z].enabled = false;
                }

                label_sol_price[i].gameObject.SetActive(false);
                label_sol_time[i].gameObject.SetActive(false);
                label_sol_supply[i].gameObject.SetActive(false);
            }

            // For a locked slot, temp_level is 0, so the level label reads level 0.
            label_sol_level[i].text = Language.Instance.GetText(43) + " " + temp_level;

            label_count[i].text = "x " + SaveLoadManager.Instance.GetSolidierCount(solName[i]);
            // Supply in use is each owned soldier's count times its supply, plus every queued unit
            // across all barracks, because the wait list loop below does not filter by building.
            // For example, 5 owned at supply 2 and 3 queued at supply 1 give 13.
            all_count += SaveLoadManager.Instance.GetSolidierCount(solName[i])*DataBase.Instance.solidierInfoList[solName[i]].supply;
        }
        int[] arr = new int[8];
        for (int i = 0; i < 8; i++)
            arr[i] += SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]);
        for (int i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++) {
            all_count += SaveLoadManager.Instance.barrackWaitList[i].count * DataBase.Instance.solidierInfoList[SaveLoadManager.Instance.barrackWaitList[i].itemname].supply;
        }
        label_count[0].text = "x " + arr[0];
        label_count[1].text = "x " + arr[1];
        label_count[2].text = "x " + arr[2];
        label_count[3].text = "x " + arr[3];
        label_count[4].text = "x " + arr[4];
        label_count[5].text = "x " + arr[5];
        label_count[6].text = "x " + arr[6];
        label_count[7].text = "x " + arr[7];

        // Shown as used supply over the supply cap from SaveLoadManager.
        label_allcount.text = Language.Instance.GetText(49) + " " + all_count + " / " + SaveLoadManager.Instance.GetSupply();
    }


    /// <summary>
    /// Public entry point for redrawing counts and the queue together.
    /// </summary>
    public void RefreshAddCount() {
        RefreshSolidierCount();
        WaitListInit();
    }


    /// <summary>
    /// Arms the hold: the first unit is produced after 1 second, and Update then shortens the
    /// interval.
    /// </summary>
    private void ClickStartSolidier(GameObject g) {
        pressStart = true;
        pressTime = 0.0f;
        pressObj = g;
        pressMaxTime = 1f;
    }


    /// <summary>
    /// Release only disarms the hold. A CallSolidierSetting queued by Update still fires 0.5 s
    /// later, so the menu manager gets the final total time.
    /// </summary>
    private void ReleaseStartSolidier(GameObject g) {
        pressStart = false;
        pressObj = null;
    }

    /// <summary>
    /// Drives press-and-hold production. Dragging the scroll view cancels the hold, so scrolling
    /// across a slot does not queue soldiers.
    /// </summary>
    void Update() {
        if (pressStart) {
            if (scrollView.isDragging) pressStart = false;
            else {
                // The time report is rescheduled every frame while the hold lasts, so it fires
                // once, 0.5 s after the hold ends, rather than after each unit.
                CancelInvoke("CallSolidierSetting");
                Invoke("CallSolidierSetting", 0.5f);
                pressTime += Time.deltaTime;

                // After the first unit at 1 s, pressMaxTime drops to 0.15 s, so holding for 1.3 s
                // produces units at about 1.0 s, 1.15 s and 1.3 s.
                if (pressTime > pressMaxTime && pressObj != null) {
                    CreateSolidier(pressObj);
                    pressMaxTime = 0.15f;
                    pressTime = 0f;
                }
            }
        }
    }


    /// <summary>
    /// Queues one unit of the clicked soldier in the current barracks. In order: it refuses if that
    /// soldier is being researched in the lab, refuses if the unit's supply would exceed the cap,
    /// and asks for food if food is short; otherwise it pays and records the unit.
    /// </summary>
    private void CreateSolidier(GameObject g) {

        AudioManager.Instance.Play(9, false, "effect");

        selectName = g.name;
        
        // The slot name maps back to its index. The counts are refreshed before checking so that
        // all_count includes every queued unit.
        index = solName_str[selectName];
        RefreshSolidierCount();
        if(SaveLoadManager.Instance.nowLabKind == "solidier" && SaveLoadManager.Instance.nowLabName == selectName) {
            menuMng.OpenPopupWindow(Language.Instance.GetText(111));
            return;
        }
        else if (all_count + DataBase.Instance.solidierInfoList[selectName].supply > SaveLoadManager.Instance.GetSupply()) menuMng.OpenPopupWindow(Language.Instance.GetText(115));
        else if (DataBase.Instance.solidierStatList[selectName + "_" + SaveLoadManager.Instance.GetSolidierLevel(selectName)].price_buy <= SaveLoadManager.Instance.GetProperty("food")) {

            // barrackStack keeps a running delta per building and soldier. An existing record's
            // count goes up by 1, otherwise a new record starts at 1. The record is a struct, so
            // it is copied out, changed and written back.
            isStack = false;
            for (int i = 0; i < SaveLoadManager.Instance.barrackStack.Count; i++) {
                if (SaveLoadManager.Instance.barrackStack[i].buildindex == buildIndex && SaveLoadManager.Instance.barrackStack[i].name == selectName) {
                    isStack = true;
                    tempStackObj = SaveLoadManager.Instance.barrackStack[i];
                    tempStackObj.count += 1;
                    SaveLoadManager.Instance.barrackStack[i] = tempStackObj;
                    break;
                }
            }
            if (!isStack) SaveLoadManager.Instance.barrackStack.Add(new SaveLoadManager._tagStackBarracks(selectName, 1, buildIndex, DataBase.Instance.serverTime));

			// Food is paid at the current level's price. DeleteWaitList refunds the same price
			// lookup, which is evaluated at the time of deletion.
			SaveLoadManager.Instance.SetProperty("food", SaveLoadManager.Instance.GetProperty("food") - DataBase.Instance.solidierStatList[selectName + "_" + SaveLoadManager.Instance.GetSolidierLevel(selectName)].price_buy);
            menuMng.RefreshMoney();
            SetMyFood();
            // found counts this building's queue entries until a matching soldier is found. The
            // matching entry gains one unit, otherwise a new entry is appended at the back.
            bool _found = false;
            int found = 0;
            for (int i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++) {
                if (SaveLoadManager.Instance.barrackWaitList[i].buildindex == buildIndex) {
                    found++;
                    if (SaveLoadManager.Instance.barrackWaitList[i].itemname == selectName) {
                        tempWaitObj = SaveLoadManager.Instance.barrackWaitList[i];
                        tempWaitObj.count++;
                        SaveLoadManager.Instance.barrackWaitList[i] = tempWaitObj;

                        _found = true;
                        break;
                    }
                }
            }

            // found == 0 means this building's queue was empty, so production starts now and the
            // start time is set to the server time. A non-empty queue keeps its running start
            // time.
            if (found == 0) if (SaveLoadManager.Instance.makeStartTimeList.ContainsKey(buildIndex)) SaveLoadManager.Instance.makeStartTimeList[buildIndex] = DataBase.Instance.serverTime.ToString();
                    else SaveLoadManager.Instance.makeStartTimeList.Add(buildIndex, DataBase.Instance.serverTime.ToString());

            if (!_found) SaveLoadManager.Instance.barrackWaitList.Add(new SaveLoadManager._tagMakeWaitList("barracks", buildIndex, selectName, DataBase.Instance.serverTime.ToString(), 1, 0, 0));

            // The time report is rescheduled for 0.5 s later, so rapid clicks send a single
            // report.
            CancelInvoke("CallSolidierSetting");
            Invoke("CallSolidierSetting", 0.5f);

            WaitListInit();
        }
        else {
            menuMng.OpenGoFood();
        }
        // The stage info refreshes after any outcome except the lab refusal, which returns
        // earlier.
        menuMng.mng_stageinfo.SetMe();
    }


    /// <summary>
    /// Asks for confirmation with the cash cost of finishing the whole queue. When confirmed, the
    /// popup calls CreateSolidier_Now by name on this object.
    /// </summary>
    private void ClickSolidier_Now() {
        AudioManager.Instance.Play(9, false, "effect");
        menuMng.OpenPopupWindow(Language.Instance.GetText(223), this.gameObject, "CreateSolidier_Now", "cash", menuMng.GetNowCompleteCash(GetAllTime()));
    }

    /// <summary>
    /// Total seconds left for this building's queue. The front entry adds viewSec for the unit in
    /// progress plus (count - 1) full build times, and later entries add count full build times.
    /// For example, a front entry of 3 units at 60 s with viewSec 20, then 2 units at 30 s, gives
    /// 20 + 120 + 60 = 200.
    /// </summary>
    private int GetAllTime() {
        int time = 0;
        index = 0;
        for (int i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++) {
            if (SaveLoadManager.Instance.barrackWaitList[i].buildindex != buildIndex) continue;
            tempStr = SaveLoadManager.Instance.barrackWaitList[i].itemname;
            tempcount = SaveLoadManager.Instance.barrackWaitList[i].count;
            if (index == 0) {
                tempcount--;
                time += viewSec;
            }
            index++;
            // Uses the same reduced build time as RefreshSolidierCount (guild skill, then potion).
            // It is not clamped here, and the sum is truncated to int for each entry.
            tempTime = DataBase.Instance.solidierStatList[tempStr + "_" + SaveLoadManager.Instance.GetSolidierLevel(tempStr)].bartime;
            if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidiercreatedown"))
            {
                tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("solidiercreatedown"));
            }
            if (SaveLoadManager.Instance.IsPotingIng("potionaddspeed"))
            {
                tempTime -= (int)(tempTime * DataBase.Instance.shop_potionList["addspeed"].value);
            }
            time += (int)(tempcount * tempTime);
        }

        return time;
    }

    /// <summary>
    /// Coroutine started through the confirmation popup. nowCash is recomputed first so the price
    /// matches the current remaining time, not the value from the last 10-second refresh.
    /// </summary>
    private IEnumerator CreateSolidier_Now() {

        AudioManager.Instance.Play(72, false, "effect");

        menuMng.ClosePopupWindow();

        RefreshAllCash();

        if (nowCash <= SaveLoadManager.Instance.GetProperty("cash")) {


            // The server-side completion runs on SaveLoadManager, so it keeps running even if this
            // panel later calls StopAllCoroutines. FinishCreateNow runs when it finishes.
            yield return SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.CreateSolidierNow(buildIndex, nowCash, FinishCreateNow));
        }
        else
        {
            menuMng.OpenGoCash();
        }
    }

    /// <summary>
    /// Redraws the emptied queue and the new counts, then lets the barracks building in the world
    /// update its own display.
    /// </summary>
    private void FinishCreateNow() {
        WaitListInit();
        RefreshSolidierCount();

        tempBuild = menuMng.GetFindBuildingObj(buildIndex);
        if (tempBuild != null) tempBuild.BarracksSet();
    }

    /// <summary>
    /// Rebuilds the queue row for the current building from barrackWaitList. It reuses existing
    /// rows by soldier name, destroys rows whose soldier is no longer queued here, and either
    /// resets everything when the queue is empty or lays the rows out and schedules cash and time
    /// refreshes.
    /// </summary>
    public void WaitListInit() {

        label_alltime.text = string.Empty;
        tempBuild = menuMng.GetFindBuildingObj(buildIndex);
        if (tempBuild != null) tempBuild.BarracksSet();
        
        // Rows are named after their soldier, so a row is kept only while this building still has
        // an entry for that name.
        foreach (Transform child in root_up.transform) {
            destroyCheck = true;
            for (int i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++) {
                tempMake = SaveLoadManager.Instance.barrackWaitList[i];
                if (tempMake.buildindex != buildIndex)
                    continue;
                if (tempMake.itemname == child.gameObject.name) {
                    destroyCheck = false;
                    break;
                }
            }
            if (destroyCheck)
                Destroy(child.gameObject);
        }

        myBarCount = 0;
        for (int i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++) {
            if (SaveLoadManager.Instance.barrackWaitList[i].buildindex == buildIndex) myBarCount++;
        }
        firstSolidier = string.Empty;
        // With an empty queue, the animation stops, the complete button is greyed out and its
        // collider disabled, and the looping production sound (effect 27) is stopped.
        if (myBarCount <= 0) {
            
            for (int i = 0; i < 3; i++)
                upAni[i].gameObject.SetActive(false);
            StopCoroutine("UpgradeAni");
            isUpAni = false;

            nowCash = 0;
            label_allcash.text = "0";
            label_alltime.text = string.Empty;
            btn_complete.spriteName = "btn_small_off";
            btn_complete.GetComponent<BoxCollider>().enabled = false;

            AudioManager.Instance.StopSound(27, "effect");
            
            return;
        }

        // For a non-empty queue, the complete button becomes clickable.
        btn_complete.spriteName = "btn_big_yellow_on";
        btn_complete.GetComponent<BoxCollider>().enabled = true;

        RefreshSolidierCount();

        // The animation starts only when it is not already running, so that redrawing after each
        // click does not reset the moving sprites.
        if (!isUpAni) {
            StopCoroutine("UpgradeAni");
            StartCoroutine("UpgradeAni");
        }

        index = 0;
        nowCash = 0;
        for (int i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++) {
            tempMake = SaveLoadManager.Instance.barrackWaitList[i];
            if (tempMake.buildindex != buildIndex) continue;
            
            tempName = tempMake.itemname;
            tempCount = tempMake.count;
            // The first entry for this building is the unit in production, and CheckGuage tracks
            // its row through firstSolidier.
            if (index == 0) firstSolidier = tempName;

            tempMaxTime = DataBase.Instance.solidierStatList[tempName + "_" + SaveLoadManager.Instance.GetSolidierLevel(tempName)].bartime;
            if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidiercreatedown"))
            {
                tempMaxTime -= (int)(tempMaxTime * DataBase.Instance.FindGuileSkillValue("solidiercreatedown"));
            }
            if (SaveLoadManager.Instance.IsPotingIng("potionaddspeed"))
            {
                tempMaxTime -= (int)(tempMaxTime * DataBase.Instance.shop_potionList["addspeed"].value);
            }

            // A new row starts with an empty gauge, and its close button sends DeleteWaitList to
            // this object.
            if (root_up.transform.Find(tempName) == null) {
                tempWait = Instantiate(prefab_up) as GameObject;

                transWait = tempWait.transform;
                transWait.parent = root_up.transform;
                transWait.localScale = Vector3.one;

                transWait.Find("guage").GetComponent<UISprite>().fillAmount = 0f;
                transWait.Find("img").GetComponent<UISprite>().spriteName = "sol_" + tempName;

                transWait.Find("close").GetComponent<UIButtonMessage>().target = this.gameObject;
            }
            else {
                tempWait = root_up.transform.Find(tempName).gameObject;
                transWait = tempWait.transform;
            }
            tempWait.name = tempName + "";
            // Rows run leftward in queue order: the front at x=0, the next at -130, then -260.
            transWait.localPosition = new Vector3(-130 * index, 0f, 0f);

            transWait.Find("label_createcount").GetComponent<UILabel>().text = "x " + tempCount;
            
            if (tempMaxTime < 0f) tempMaxTime = 0f;
            days = (int)(tempMaxTime / (24 * 60 * 60));
            hours = (int)((tempMaxTime % (24 * 60 * 60)) / 3600);
            minute = (int)((tempMaxTime % (24 * 60 * 60) % 3600) / 60);
            second = (int)(tempMaxTime % (24 * 60 * 60) % 3600 % 60);
            tempStr = string.Empty;
            if (days > 0) tempStr += days + Language.Instance.GetText(37);
            if (hours > 0) tempStr += " " + hours + Language.Instance.GetText(38);
            if (days == 0)
                if (minute > 0) tempStr += " " + minute + Language.Instance.GetText(39);
            if (days == 0 && hours == 0)
                if ( (minute == 0 && second >= 0) || (minute > 0 && second > 0)) tempStr += " " + second + Language.Instance.GetText(40);
            // The front row's time label is left for CheckGuage to show the live countdown. The
            // other rows show one unit's build time.
            if (index != 0) transWait.Find("label_time").GetComponent<UILabel>().text = tempStr;
            
            index++;
        }

        // Resets the queue scroll view after rows were added, removed or moved.
        root_up.GetComponent<UIScrollView>().InvokeReset(null, 0f);

        // Cash and total time are refreshed 0.1 s after this call and then every 10 s. The earlier
        // repeat is cancelled first so only one repeat exists.
        CancelInvoke("RefreshAllCash");
        InvokeRepeating("RefreshAllCash", 0.1f, 10f);
    }


    /// <summary>
    /// Recomputes the instant-complete cash price and the total time label from GetAllTime. Both
    /// therefore depend on the viewSec that CheckGuage last set.
    /// </summary>
    private void RefreshAllCash() {

        nowCash = menuMng.GetNowCompleteCash(GetAllTime());

        label_allcash.text = nowCash.ToString();

        // Negative totals are clamped to zero before formatting with the same display rule as the
        // slot times.
        tempMaxTime = GetAllTime();
        if (tempMaxTime < 0f) tempMaxTime = 0f;
        days = (int)(tempMaxTime / (24 * 60 * 60));
        hours = (int)((tempMaxTime % (24 * 60 * 60)) / 3600);
        minute = (int)((tempMaxTime % (24 * 60 * 60) % 3600) / 60);
        second = (int)(tempMaxTime % (24 * 60 * 60) % 3600 % 60);
        tempStr = string.Empty;
        if (days > 0) tempStr += days + Language.Instance.GetText(37);
        if (hours > 0) tempStr += " " + hours + Language.Instance.GetText(38);
        if (days == 0)
            if (minute > 0) tempStr += " " + minute + Language.Instance.GetText(39);
        if (days == 0 && hours == 0)
            if ((minute == 0 && second >= 0) || (minute > 0 && second > 0)) tempStr += " " + second + Language.Instance.GetText(40);
        label_alltime.text = tempStr;

        // The labels are cleared only when the shared wait list has no entries at all, for any
        // building.
        if (SaveLoadManager.Instance.barrackWaitList.Count == 0)
        {
            label_allcash.text = "0";
            label_alltime.text = string.Empty;
        }
    }
    /// <summary>
    /// Advances the front queue row: it fills the gauge by the fraction elapsed, shows the
    /// countdown, and stores viewSec so the cash and total time labels below reflect the unit in
    /// progress.
    /// </summary>
    public void CheckGuage() {
        if (firstSolidier != string.Empty) {
            transWait = root_up.transform.Find(firstSolidier);
            if (transWait != null) {

                tempTime = DataBase.Instance.solidierStatList[firstSolidier + "_" + SaveLoadManager.Instance.GetSolidierLevel(firstSolidier)].bartime;
                if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidiercreatedown"))
                {
                    tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("solidiercreatedown"));
                }
                if (SaveLoadManager.Instance.IsPotingIng("potionaddspeed"))
                {
                    tempTime -= (int)(tempTime * DataBase.Instance.shop_potionList["addspeed"].value);
                }

                // tempTime is the reduced build time of the front unit, computed the same way as
                // in RefreshSolidierCount.
                logtime = tempTime;

                // Elapsed time is measured from the building's start time in makeStartTimeList.
                // For a 60 s unit started 15 s ago, totalSec is 15, viewSec is 45 and the gauge
                // fill is 0.25.
                totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.makeStartTimeList[buildIndex])).TotalSeconds;
                viewSec = (int)(tempTime - totalSec);
                // During the tutorial, the countdown is held at the full build time with zero
                // elapsed.
                if (menuMng.isTutoing)
                {
                    viewSec = (int)tempTime;
                    totalSec = 0;
                }

                // A zero build time shows a full gauge, which avoids dividing by zero.
                if (tempTime <= 0f) transWait.Find("guage").GetComponent<UISprite>().fillAmount = 1f;
                else transWait.Find("guage").GetComponent<UISprite>().fillAmount = (float)totalSec / tempTime;
                
                // Once the unit is overdue, viewSec is clamped to 0 so the countdown stays at 0
                // instead of going negative.
                if (viewSec < 0) viewSec = 0;
                days = viewSec / (24 * 60 * 60);
                hours = viewSec % (24 * 60 * 60) / 3600;
                minute = viewSec % (24 * 60 * 60) % 3600 / 60;
                second = viewSec % (24 * 60 * 60) % 3600 % 60;
                tempStr = string.Empty;
                if (days  > 0) tempStr += days+ Language.Instance.GetText(37);
                if (hours  > 0) tempStr +=" "+ hours + Language.Instance.GetText(38);
                if(days == 0)
                    if (minute  > 0) tempStr +=" "+ minute + Language.Instance.GetText(39);
                if (days == 0 && hours == 0)
                    if ((minute == 0 && second >= 0) || (minute > 0 && second > 0)) tempStr +=" "+ second + Language.Instance.GetText(40);
                transWait.Find("label_time").GetComponent<UILabel>().text = tempStr;


                // The cash and total time are recomputed here on each call, so they also change
                // between the 10-second RefreshAllCash runs.
                label_allcash.text = menuMng.GetNowCompleteCash(GetAllTime()).ToString();

                tempMaxTime = GetAllTime();
                if (tempMaxTime < 0f) tempMaxTime = 0f;
                days = (int)(tempMaxTime / (24 * 60 * 60));
                hours = (int)((tempMaxTime % (24 * 60 * 60)) / 3600);
                minute = (int)((tempMaxTime % (24 * 60 * 60) % 3600) / 60);
                second = (int)(tempMaxTime % (24 * 60 * 60) % 3600 % 60);
                tempStr = string.Empty;
                if (days > 0) tempStr += days + Language.Instance.GetText(37);
                if (hours > 0) tempStr += " " + hours + Language.Instance.GetText(38);
                if (days == 0)
                    if (minute > 0) tempStr += " " + minute + Language.Instance.GetText(39);
                if (days == 0 && hours == 0)
                    if ((minute == 0 && second >= 0) || (minute > 0 && second > 0)) tempStr += " " + second + Language.Instance.GetText(40);
                label_alltime.text = tempStr;
            }
        }
    }


    /// <summary>
    /// Removes one unit from the queue when a row's close button is pressed. It records a -1 delta
    /// in barrackStack, refunds the food, and decrements the entry or removes it when it holds a
    /// single unit.
    /// </summary>
    private void DeleteWaitList(GameObject g) {

        AudioManager.Instance.Play(9, false, "effect");

        deleteObj = g.transform.parent.gameObject;

        // Clearing firstSolidier stops CheckGuage from touching this row until WaitListInit picks
        // the new front.
        if (g.transform.parent.name == firstSolidier) firstSolidier = string.Empty;
        selectName = deleteObj.name;
        isStack = false;
        // This mirrors CreateSolidier: an existing record for this building and soldier is lowered
        // by 1, otherwise a new record starts at -1.
        for (int i = 0; i < SaveLoadManager.Instance.barrackStack.Count; i++)
        {
            if(SaveLoadManager.Instance.barrackStack[i].buildindex == buildIndex && SaveLoadManager.Instance.barrackStack[i].name == selectName)
            {
                isStack = true;
                tempStackObj = SaveLoadManager.Instance.barrackStack[i];
                tempStackObj.count -= 1;
                SaveLoadManager.Instance.barrackStack[i] = tempStackObj;
                break;
            }
        }
        if (!isStack)
            SaveLoadManager.Instance.barrackStack.Add(new SaveLoadManager._tagStackBarracks(selectName, -1, buildIndex, DataBase.Instance.serverTime));


        // index counts this building's entries before the match. index 0 with a single unit means
        // the unit in production is the one removed, so the start time resets to now for the next
        // entry.
        index = 0;
        for (int i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++) {
            if (SaveLoadManager.Instance.barrackWaitList[i].buildindex != buildIndex) continue;
            if (SaveLoadManager.Instance.barrackWaitList[i].itemname == selectName) {
                if (index == 0) if(SaveLoadManager.Instance.barrackWaitList[i].count == 1) SaveLoadManager.Instance.makeStartTimeList[buildIndex] = DataBase.Instance.serverTime.ToString();
                tempDeleteCount = i;
                break;
            }
            index++;
        }

		// The refund uses the soldier's current level price.
		SaveLoadManager.Instance.SetProperty("food", SaveLoadManager.Instance.GetProperty("food") + DataBase.Instance.solidierStatList[selectName + "_" + SaveLoadManager.Instance.GetSolidierLevel(selectName)].price_buy);
        menuMng.RefreshMoney();
        SetMyFood();
        tempWaitObj = SaveLoadManager.Instance.barrackWaitList[tempDeleteCount];
        // tempDeleteCount is the list position found in the loop above. A single-unit entry is
        // removed, otherwise its count drops by one and the struct is written back.
        if (tempWaitObj.count == 1) SaveLoadManager.Instance.barrackWaitList.RemoveAt(tempDeleteCount);
        else {
            tempWaitObj.count--;
            SaveLoadManager.Instance.barrackWaitList[tempDeleteCount] = tempWaitObj;
        }

        // The time report is rescheduled so the menu manager gets the reduced total 0.5 s later.
        CancelInvoke("CallSolidierSetting");
        Invoke("CallSolidierSetting", 0.5f);

        WaitListInit();
        RefreshSolidierCount();
        menuMng.mng_stageinfo.SetMe();
    }


    /// <summary>
    /// Destroys the deleted row object and redraws money, supply, queue, counts and the world
    /// building, then resets the queue scroll view.
    /// </summary>
    private void DeleteRefresh() {
        Destroy(deleteObj);
        menuMng.RefreshMoney();
        SetMyFood();
        menuMng.RefreshSupply();
        WaitListInit();
        RefreshSolidierCount();
        root_up.GetComponent<UIScrollView>().InvokeReset(null, 0f);

        tempBuild = menuMng.GetFindBuildingObj(buildIndex);
        if (tempBuild != null) tempBuild.BarracksSet();
    }


    /// <summary>
    /// Opens the shared view window on the soldier whose slot holds the clicked icon. The slot
    /// object's name is the soldier name.
    /// </summary>
    private void ViewSolidier(GameObject g) {

        AudioManager.Instance.Play(9, false, "effect");

        menuMng.mng_viewwindow.Init();
        select_char = g.transform.parent.name;
        menuMng.mng_viewwindow.SetBBSType("solidier", select_char);

        menuMng.mng_viewwindow.SetViewType("info");

        SetSolidierInfo();

        menuMng.mng_viewwindow.SetInfo("scroll", DataBase.Instance.GetText("solidierInfo_info", select_char));
    }

    /// <summary>
    /// Shows a rune's details. The button's parent is the soldier slot, and the number after '_' in
    /// the button name is the socket, so "runeback_1" gives socket 1. An empty socket ("x") does
    /// nothing.
    /// </summary>
    private void ViewRune(GameObject g) {
        string _owner = g.transform.parent.gameObject.name;
        int _pos = int.Parse(g.name.Split('_')[1]);
        string _name = SaveLoadManager.Instance.GetEquipRune(_owner, _pos);
        if (_name != "x") {
            string _uid = SaveLoadManager.Instance.GetEquipRuneUID(_owner, _pos);
            DataBase.Instance.ViewRune(menuMng, _name, _uid);
        }
    }

    /// <summary>
    /// Loops three sprites across the production bar while the current building has queued units.
    /// The production sound starts before the guard check, so it is also requested when a second
    /// start is rejected.
    /// </summary>
    private IEnumerator UpgradeAni() {

        AudioManager.Instance.Play(27, true, "effect");

        if (isUpAni) yield break;
        isUpAni = true;
        for (int i = 0; i < 3; i++)
            upAni[i].gameObject.SetActive(true);

        // The sprites start 40 units apart. Each 0.05 s step moves every sprite 40 units right,
        // and one that passes x=457 jumps back to -417. For example, 437 becomes 477, which is
        // over the limit, so it becomes -417.
        upAni[0].transform.localPosition = new Vector3(-417f, 0f, 0f);
        upAni[1].transform.localPosition = new Vector3(-457f, 0f, 0f);
        upAni[2].transform.localPosition = new Vector3(-497f, 0f, 0f);
        
        while (true) {
            for (upi = 0; upi < 3; upi++) {
                upPos = upAni[upi].transform.localPosition;
                upPos.x += 40f;
                if (upPos.x > 457f) upPos.x = -417f;
                upAni[upi].transform.localPosition = upPos;
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

	/// <summary>
	/// Hides the discharge popup without changing any counts.
	/// </summary>
	private void CloseDischarge()
	{
		popup_discharge.SetActive (false);
	}

	/// <summary>
	/// Opens the discharge popup for the soldier whose slot index is the third '_'-separated part
	/// of the button name. It refuses with a popup when none of that soldier are owned, and
	/// otherwise starts the amount at 0.
	/// </summary>
	private void DisCharge(GameObject g)
	{
        if (SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[int.Parse(g.name.Split('_')[2])]) <= 0)
        {
            menuMng.OpenPopupInvoke(Language.Instance.GetText(333), true);
            return;
        }
        label_dischargecount.value = "0";
        dischargenum = 0;

        selectDischarge = Constants.NAMELIST_SOLIDIER[int.Parse(g.name.Split('_')[2])];

		popup_discharge.SetActive (true);
	}

	/// <summary>
	/// Adjusts the discharge amount from the current input text by -10, -1, +1 or +10, then clamps
	/// it between 0 and the number owned. For example, with 7 owned, 5 plus "rightright" gives 15,
	/// which is clamped to 7.
	/// </summary>
	private void ClickCounting(GameObject g)
	{
		AudioManager.Instance.Play(8, false, "effect");
		// int.Parse reads the input field as typed, so the field must hold a plain integer.
		dischargenum = int.Parse (label_dischargecount.value);
		switch (g.name) {
		case "leftleft":
			dischargenum -= 10;
			break;
		case "left":
			dischargenum--;
			break;
		case "right":
			dischargenum++;
			break;
		case "rightright":
			dischargenum+=10;
			break;
		}
		if (dischargenum < 0)
			dischargenum = 0;
		if( dischargenum > SaveLoadManager.Instance.GetSolidierCount(selectDischarge))
			dischargenum = SaveLoadManager.Instance.GetSolidierCount(selectDischarge);

		label_dischargecount.value = dischargenum.ToString ();
	}

	/// <summary>
	/// A zero amount does nothing. Otherwise the discharge runs on SaveLoadManager and
	/// FinishDischarge closes the popup and refreshes supply and counts.
	/// </summary>
	private void DischargeOK()
	{
		if (dischargenum == 0)
		{
			return;
		}
		SaveLoadManager.Instance.StartCoroutine (SaveLoadManager.Instance.DischargeSolidier (selectDischarge, dischargenum, FinishDischarge));

	}

	private void FinishDischarge()
	{
		CloseDischarge ();
		menuMng.RefreshSupply ();
        RefreshSolidierCount();
    }
	
	/// <summary>
	/// Reports this building's total remaining time to the menu manager. buildIndex must parse as
	/// an integer.
	/// </summary>
	private void CallSolidierSetting() {
        menuMng.CallSolidierSetting(int.Parse(buildIndex), GetAllTime());
    }

    /// <summary>
    /// Shared teardown before leaving this building. It cancels a report pending on the menu
    /// manager and sends one immediately, stops this panel's coroutines including UpgradeAni, and
    /// pops the panel so the next Init registers it again.
    /// </summary>
    private void PrevClose() {
		menuMng.CancelInvoke ("CallSolidierSetting");
        menuMng.CallSolidierSetting(int.Parse(buildIndex), GetAllTime());

        StopAllCoroutines();

        isFirst = false;
        menuMng.PushPopup(this.gameObject);
    }

    /// <summary>
    /// Stops the looping production sound before the shared teardown, then closes the big panel.
    /// </summary>
    public void Close() {

        AudioManager.Instance.StopSound(27, "effect");

        PrevClose();

        menuMng.CloseBigPanel(this.gameObject);
    }

    /// <summary>
    /// Fills the view window with the selected soldier's stats after runes. A locked soldier (level
    /// 0) shows level 1 data and no level in the title.
    /// </summary>
    private void SetSolidierInfo() {

        temp_level = SaveLoadManager.Instance.GetSolidierLevel(select_char);
        if (temp_level == 0) {
            now_name = select_char + "_1";
            menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("solidierInfo_title", select_char));
        }
        else {
            now_name = select_char + "_" + temp_level;
            menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("solidierInfo_title", select_char) + " " + Language.Instance.GetText(43) + " " + temp_level);
        }

        // CheckRune is given the level clamped to at least 1 and returns both the final stats and
        // each rune's percentage change.
        DataBase.Instance.CheckRune(select_char, ((temp_level == 0) ? 1:temp_level), out realElemental, out reverse_elemental, out realhp, out realpower, out realspeed, out realattackterm, out realrange, out realdef, out realmdef, out viewPercent_hp, out viewPercent_power, out viewPercent_movespeed, out viewPercent_attackspeed, out viewPercent_range, out viewPercent_def, out viewPercent_mdef);

        menuMng.mng_viewwindow.SetSkillBtn(false, false, false);

        menuMng.mng_viewwindow.SetSmallIcon("iller", realElemental, 1f);
        
#region Info Icon
        menuMng.mng_viewwindow.SetInfoIcon(0, "infoicon_hp", string.Empty);
        menuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(1231));
        // A non-zero percentage is shown after the value with its sign, for example hp 500 with
        // 0.1 gives "500 (+10.00%)".
        if (viewPercent_hp == 0f) menuMng.mng_viewwindow.SetInfoValue(0, realhp.ToString());
        else
            menuMng.mng_viewwindow.SetInfoValue(0, realhp.ToString() + " (" + ((viewPercent_hp > 0f) ? "+" : "-") + string.Format("{0:F2}", viewPercent_hp * 100f) + "%)");
        if (DataBase.Instance.solidierInfoList[select_char].attacktype == "p") {
            menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_power", string.Empty); menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(1200));
        }
        else {
            menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_mpower", string.Empty); menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(1219));
        }
        if (viewPercent_power == 0f) menuMng.mng_viewwindow.SetInfoValue(1, realpower.ToString());
        else
            menuMng.mng_viewwindow.SetInfoValue(1, realpower.ToString() + " (" + ((viewPercent_power > 0f) ? "+" : "-") + string.Format("{0:F2}", viewPercent_power * 100f) + "%)");
        menuMng.mng_viewwindow.SetInfoIcon(2, "infoicon_attackspeed", string.Empty); menuMng.mng_viewwindow.SetInfoTitle(2, Language.Instance.GetText(1203));
        // Attack speed is an interval between attacks, so its sign is flipped: a negative
        // percentage (shorter interval) shows "+" with the negated amount.
        if (viewPercent_attackspeed == 0f) menuMng.mng_viewwindow.SetInfoValue(2, realattackterm.ToString());
        else
            menuMng.mng_viewwindow.SetInfoValue(2, realattackterm.ToString() + " (" + ((viewPercent_attackspeed < 0f) ? "+" : "-") + string.Format("{0:F2}", -viewPercent_attackspeed * 100f) + "%)");
        menuMng.mng_viewwindow.SetInfoIcon(3, "infoicon_physhield", string.Empty); menuMng.mng_viewwindow.SetInfoTitle(3, Language.Instance.GetText(1204));
        // Defence values are fractions shown as percentages. realdef 0.2 with viewPercent_def 0.05
        // shows "25.00%".
        if (viewPercent_def == 0f) menuMng.mng_viewwindow.SetInfoValue(3, (realdef*100f)+"%".ToString());
        else
            menuMng.mng_viewwindow.SetInfoValue(3, ((viewPercent_def > 0f) ? "" : "-") + string.Format("{0:F2}", (realdef*100f)+viewPercent_def*100f) + "%" );
        menuMng.mng_viewwindow.SetInfoIcon(4, "infoicon_magicshield", string.Empty); menuMng.mng_viewwindow.SetInfoTitle(4, Language.Instance.GetText(1205));
        if (viewPercent_mdef == 0f) menuMng.mng_viewwindow.SetInfoValue(4, (realmdef*100f)+"%".ToString());
        else
            menuMng.mng_viewwindow.SetInfoValue(4, ((viewPercent_mdef > 0f) ? "" : "-") + string.Format("{0:F2}", (realmdef*100f)+viewPercent_mdef*100f) + "%" );
        menuMng.mng_viewwindow.SetInfoIcon(5, "infoicon_attackrange", string.Empty); menuMng.mng_viewwindow.SetInfoTitle(5, Language.Instance.GetText(161));
        if (viewPercent_range == 0f) menuMng.mng_viewwindow.SetInfoValue(5, realrange.ToString());
        else
            menuMng.mng_viewwindow.SetInfoValue(5, realrange.ToString() + " (" + ((viewPercent_range > 0f) ? "+" : "-") + string.Format("{0:F2}", viewPercent_range * 100f) + "%)");
        menuMng.mng_viewwindow.SetInfoIcon(6, "infoicon_movespeed", string.Empty); menuMng.mng_viewwindow.SetInfoTitle(6, Language.Instance.GetText(1202));
        if (viewPercent_movespeed == 0f) menuMng.mng_viewwindow.SetInfoValue(6, realspeed.ToString());
        else
            menuMng.mng_viewwindow.SetInfoValue(6, realspeed.ToString() + " (" + ((viewPercent_movespeed > 0f) ? "+" : "-") + string.Format("{0:F2}", viewPercent_movespeed * 100f) + "%)");

        // Row 7 shows the soldier's element against the element it is weak to, and rows 8 to 10
        // describe its world-battle target and attribute.
        menuMng.mng_viewwindow.SetInfoTitle(7, Language.Instance.GetText(1207)); menuMng.mng_viewwindow.SetInfoValue(7, ">");
        menuMng.mng_viewwindow.SetBarrackIcon(7, realElemental, reverse_elemental);

        menuMng.mng_viewwindow.SetEnableWorldBattleTitle(8);
        menuMng.mng_viewwindow.SetInfoIcon(9, "infoicon_worldbattletarget", string.Empty); menuMng.mng_viewwindow.SetInfoTitle(9, Language.Instance.GetText(1210));
        // An unmatched wbtype leaves row 9's value unset.
        switch (DataBase.Instance.solidierInfoList[select_char].wbtype)
        {
            case "near":
                menuMng.mng_viewwindow.SetInfoValue(9, Language.Instance.GetText(1211));
                break;
            case "solidier":
                menuMng.mng_viewwindow.SetInfoValue(9, Language.Instance.GetText(1212));
                break;
            case "attacktower":
                menuMng.mng_viewwindow.SetInfoValue(9, Language.Instance.GetText(1213));
                break;
            case "storagetower":
                menuMng.mng_viewwindow.SetInfoValue(9, Language.Instance.GetText(1214));
                break;
            case "tower":
                menuMng.mng_viewwindow.SetInfoValue(9, Language.Instance.GetText(1215));
                break;
        }
        menuMng.mng_viewwindow.SetInfoIcon(10, "infoicon_worldbattletype", string.Empty); menuMng.mng_viewwindow.SetInfoTitle(10, Language.Instance.GetText(1216));
        menuMng.mng_viewwindow.SetInfoValue(10, DataBase.Instance.solidierInfoList[select_char].wbattri);
#endregion

        // Rune socket rows start at index 12. For each of the two rune slots, sockets 1 and 2 that
        // hold something each take the next row, so two runes with two filled sockets each use
        // rows 12 to 15.
        string[] _uid = new string[2];
        int fillCount = 12;
        for (int i = 0; i < 2; i++) {
            _uid[i] = SaveLoadManager.Instance.GetEquipRuneUID(select_char, i);
            for (int k = 1; k < 3; k++) {
                if (_uid[i] != "x" && SaveLoadManager.Instance.GetRuneSocketName(_uid[i], k) != "x") {
                    menuMng.mng_viewwindow.SetInfoIcon(fillCount, "infoicon_skill", string.Empty);
                    tempStr = SaveLoadManager.Instance.GetRuneSocketName(_uid[i], k);
                    // The socket name's prefix before '_' picks the title for attack, defence or
                    // support.
                    if (tempStr.Split('_')[0] == "ATK") menuMng.mng_viewwindow.SetInfoTitle(fillCount, Language.Instance.GetText(183) + " " + Language.Instance.GetText(186));
                    else if (tempStr.Split('_')[0] == "DEF") menuMng.mng_viewwindow.SetInfoTitle(fillCount, Language.Instance.GetText(184) + " " + Language.Instance.GetText(186));
                    else if (tempStr.Split('_')[0] == "SUP") menuMng.mng_viewwindow.SetInfoTitle(fillCount, Language.Instance.GetText(185) + " " + Language.Instance.GetText(186));
                    // A bare "ATK", "DEF" or "SUP" has no value and shows a fixed text. Any other
                    // name is looked up in runeRemodelStringList, and "XX" in its text is replaced
                    // with the socket value.
                    if (tempStr != "ATK" && tempStr != "DEF" && tempStr != "SUP") {
                        float _value = SaveLoadManager.Instance.GetRuneSocketValue(_uid[i], k);
                        // Percentage sockets are scaled for display, so 0.15 is shown as 15.
                        if (DataBase.Instance.runeRemodelStringList[tempStr].isPer) _value *= 100f;
                        menuMng.mng_viewwindow.SetInfoValue(fillCount, DataBase.Instance.runeRemodelStringList[tempStr].text.Replace("XX", _value.ToString()));
                    }
                    else
                        menuMng.mng_viewwindow.SetInfoValue(fillCount, Language.Instance.GetText(189));
                    fillCount++;
                }
            }
            
        }

        // The large portrait uses the same "iller_sol_<name>_on" sprite as the slot image set in
        // StartInit.
        menuMng.mng_viewwindow.SetBigImg("iller", "iller_sol_" + select_char + "_on");
    }
}
