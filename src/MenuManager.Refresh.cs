/*
 * Keeps the world menu's status display and popup flow in step with the player's saved state.
 * Resource, supply, clover, worker and exp labels are rebuilt from the SaveLoadManager and
 * DataBase singletons whenever a Refresh method is called. Building and animal selection lives in
 * fields shared with the rest of this partial class, and the clear methods decide what gets hidden
 * with it. Update watches mouse input against server time to send idle players back to the title
 * scene, and starts a login-time ping every 180 seconds. Full-screen panels are created from
 * Resources on first open and reused; each open points the shared close button at its panel and
 * sets the big title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
//< 메인 메뉴(세계 페이지)를 담당하는 매니져 입니다.
public partial class MenuManager : MonoBehaviour {
    //유저의 로그인 시간을 갱신해 어뷰징을 핸들링합니다.
    IEnumerator CheckLoginTime() {
        // The form carries only the uid from DataBase. Update starts this coroutine by its string
        // name each time 180 seconds of server time have passed since lastloginTime.
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        // The callback tells two failures apart in the error popup. Code 0 means the request
        // succeeded but the server replied with the literal text "error". Code 1 means the request
        // itself failed. Any other successful reply is ignored.
        BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
            if (!iserror) {
                if (wwwtext == "error") {
                    BackGround.Instance.OpenErrorPopup("CHECKLOGINTIME", 0);
                }
            }
            else {
                BackGround.Instance.OpenErrorPopup("CHECKLOGINTIME", 1);
            }
            return;
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "USER/checkLoginTime.php", "menu_checklogintime", sv, true));
    }
    /// <summary>
    /// Re-arms itself with Invoke every 60 seconds, so one call starts a repeating chain that only
    /// CancelInvoke("LightEffect") or destroying the object ends.
    /// </summary>
    void LightEffect() {
        lightEffect.LightUP();
        Invoke("LightEffect", 60f);
    }
    public void StartTuto(string tutonum)
    {
        // isTutoing is set first so WorldTutoCheck refuses to start another tutorial while this
        // one runs.
        isTutoing = true;
        panel_tuto.SetActive(true);
        panel_tuto.GetComponent<TutorialManager>().SelectTutorial(tutonum);
    }
    public bool WorldTutoCheck()
    {
        // Returns true only when no tutorial needs the screen. tutorialtrigger holds ids wrapped
        // in pipes, so Contains("|5|") matches the whole id 5 and not "|15|". If isTutoing is
        // already set, it returns false without opening anything.
        if (isTutoing)
        {
            return false;
        }
        // The checks run in order, so when both conditions hold only tutorial 13 opens on this
        // call. Unlike StartTuto, neither branch sets isTutoing.
        if (SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|5|") && !SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|11|"))
        {
            panel_tuto.SetActive(true);
            panel_tuto.GetComponent<TutorialManager>().SelectTutorial("13");
            return false;
        }
        if (!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|27|") && SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|25|"))
        {
            panel_tuto.SetActive(true);
            panel_tuto.GetComponent<TutorialManager>().SelectTutorial("38");
            return false;
        }
        return true;
    }
    //플레이어의 레벨이 오르면 다이나믹하게 표시되는 연출
    public void StartLevelUp() {
        // The level-up effect plays at every level. Only the levels listed in the switch also
        // reserve a content-open announcement.
        effect_levelup.SetActive(true);
        effect_levelup.GetComponent<Lvup_popup>().LvupInit(this);
        // Levels 5, 10, 15, 20 and 300 first clear the stage UI. They close the big panel, stop
        // the OpenStageInfo and OpenStageLine coroutines and hide stage info, so nothing stays
        // open behind the announcement. They then reserve their content key. StopCoroutine with a
        // string only stops coroutines that were started with StartCoroutine using that same
        // string. Any other level falls through and only shows the effect.
        switch (SaveLoadManager.Instance.GetPlayerLevel()) {
            case 5:
                CloseBigPanel(null);
                StopCoroutine("OpenStageInfo");
                StopCoroutine("OpenStageLine");
                panel_stageinfo.SetActive(false);
                CommonValue.Instance.ResetStageOpen();
                effect_levelup.GetComponent<Lvup_popup>().ReservationContents("worldbattle");
                break;
            case 10:
                CloseBigPanel(null);
                StopCoroutine("OpenStageInfo");
                StopCoroutine("OpenStageLine");
                panel_stageinfo.SetActive(false);
                CommonValue.Instance.ResetStageOpen();
                effect_levelup.GetComponent<Lvup_popup>().ReservationContents("daily");
                break;
            case 15:
                CloseBigPanel(null);
                StopCoroutine("OpenStageInfo");
                StopCoroutine("OpenStageLine");
                panel_stageinfo.SetActive(false);
                CommonValue.Instance.ResetStageOpen();
                effect_levelup.GetComponent<Lvup_popup>().ReservationContents("pigrace");
                break;
            case 20:
                CloseBigPanel(null);
                StopCoroutine("OpenStageInfo");
                StopCoroutine("OpenStageLine");
                panel_stageinfo.SetActive(false);
                CommonValue.Instance.ResetStageOpen();
                effect_levelup.GetComponent<Lvup_popup>().ReservationContents("aibattle");
                break;
            case 300:
                CloseBigPanel(null);
                StopCoroutine("OpenStageInfo");
                StopCoroutine("OpenStageLine");
                panel_stageinfo.SetActive(false);
                CommonValue.Instance.ResetStageOpen();
                effect_levelup.GetComponent<Lvup_popup>().ReservationContents("infinity");
                break;
        }
    }
    /// <summary>
    /// The integer overload passes a theme number to Lvup_popup.modeInit. The string overload
    /// further down routes through ContentsOpenInit instead.
    /// </summary>
    public void StartModeOpen(int _tema) {
        effect_levelup.SetActive(true);
        effect_levelup.GetComponent<Lvup_popup>().modeInit(this, _tema);
    }
    public void SetBigTitle(string t) {
        // The label is found under panel_all by the child name label_title on first use, then
        // cached so later calls skip the search.
        if (label_big_title == null) {
            label_big_title = panel_all.transform.Find("label_title").GetComponent<UILabel>();
        }
        label_big_title.text = t;
    }

    public UIAtlas GetAtlas(string _name) {
        // Maps a string key to one of the atlas fields. Keys must match exactly, including case.
        // Note that "gacha_gamble" and "gacha_idle" keep the underscore while their fields do not.
        // Any unknown key returns null, so callers must handle null.
        switch (_name) {
            case "build1":
                return atlas_build1;
            case "build2":
                return atlas_build2;
            case "build3":
                return atlas_build3;
            case "build4":
                return atlas_build4;
            case "build5":
                return atlas_build5;
            case "build6":
                return atlas_build6;
            case "build7":
                return atlas_build7;
            case "build8":
                return atlas_build8;
            case "iller":
                return atlas_iller;
            case "moniller1":
                return atlas_moniller1;
            case "moniller2":
                return atlas_moniller2;
            case "bigicon":
                return atlas_bigicon;
            case "shop":
                return atlas_shop;
            case "alert":
                return atlas_alert;
            case "main":
                return atlas_main;
            case "commonicon":
                return atlas_commonicon;
            case "func1":
                return atlas_func1;
            case "func2":
                return atlas_func2;
            case "popup":
                return atlas_popup;
            case "gacha_gamble":
                return atlas_gachagamble;
            case "gacha_idle":
                return atlas_gachaidle;
        }
        return null;
    }
    public tk2dSpriteCollectionData GetCollections(string _name) {
        // Same lookup for tk2d sprite collections. Any name other than the three listed returns
        // null.
        switch (_name) {
            case "worldchar":
                return atlas_worldchar;
            case "worldobj":
                return atlas_worldobj;
            case "worldbuildingani":
                return atlas_worldbuildingani;
        }
        return null;
    }
    public void RefreshGuild() {
        // A saved guildindex of "-1" means no guild, and both mark and name are hidden. Any other
        // value shows them using the saved profile sprite and guild name.
        if (SaveLoadManager.Instance.GetSaveData("guildindex") == "-1") {
            img_guildmark.enabled = false;
            label_guildname.enabled = false;
        }
        else {
            img_guildmark.enabled = true;
            label_guildname.enabled = true;
            img_guildmark.spriteName = SaveLoadManager.Instance.GetSaveData("guildprofile");
            label_guildname.text = SaveLoadManager.Instance.GetSaveData("guildname");
        }
    }
    public void RefreshSupply() {
        // Counts supply from both trained soldiers and soldiers still queued in barracks. Only the
        // first 8 names in Constants.NAMELIST_SOLIDIER are counted. Each type adds count ×
        // per-unit supply. For example, 3 trained at supply 2 plus 1 queued at supply 4 gives 10,
        // shown as "10 / " followed by GetSupply(). A name missing from solidierInfoList throws
        // KeyNotFoundException.
        allsolidier = 0;
        for (int i = 0; i < 8; i++) {
            allsolidier += SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]) * DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[i]].supply;
        }
        for (int i = 0; i < SaveLoadManager.Instance.barrackWaitList.Count; i++) {
            allsolidier += SaveLoadManager.Instance.barrackWaitList[i].count * DataBase.Instance.solidierInfoList[SaveLoadManager.Instance.barrackWaitList[i].itemname].supply;
        }
        label_supply.text = allsolidier + " / " + SaveLoadManager.Instance.GetSupply();
    }

    public void OpenMaxGold() {
        // Shows current and maximum gold for 2 seconds. Cancelling before re-invoking restarts the
        // timer on repeated taps, so an older pending close cannot hide the freshly reopened
        // tooltip early.
        backmax_gold.SetActive(true);
        label_maxgold.text = Language.Instance.GetText(493) + SaveLoadManager.Instance.GetProperty("gold").ToString() + "\n" + Language.Instance.GetText(494) + SaveLoadManager.Instance.GetMaxGold().ToString();
        CancelInvoke("CloseMaxGold");
        Invoke("CloseMaxGold", 2f);
    }

    public void OpenMaxFood() {
        // Same 2-second tooltip pattern as OpenMaxGold, using food values.
        backmax_food.SetActive(true);
        label_maxfood.text = Language.Instance.GetText(493) + SaveLoadManager.Instance.GetProperty("food").ToString() + "\n" + Language.Instance.GetText(494) + SaveLoadManager.Instance.GetMaxFood().ToString();
        CancelInvoke("CloseMaxFood");
        Invoke("CloseMaxFood", 2f);
    }

    public void OpenMaxExp() {
        // Same pattern again, but max exp is read as the raw saved string instead of a number.
        backmax_exp.SetActive(true);
        label_maxexp.text = Language.Instance.GetText(818) + SaveLoadManager.Instance.GetPlayerExp().ToString() + "\n" + Language.Instance.GetText(819) + SaveLoadManager.Instance.GetSaveData("maxplayerexp");
        CancelInvoke("CloseMaxExp");
        Invoke("CloseMaxExp", 2f);
    }

    void CloseMaxGold() {
        backmax_gold.SetActive(false);
    }

    void CloseMaxFood() {
        backmax_food.SetActive(false);
    }

    void CloseMaxExp() {
        backmax_exp.SetActive(false);
    }

    public void CloseMainInfo() {
        // Pending close timers are cancelled before the tooltips are hidden so they don't fire
        // later on a tooltip reopened in the meantime. ClickUp is then forwarded to mainEvent.
        CancelInvoke("CloseMaxExp");
        CancelInvoke("CloseMaxFood");
        CancelInvoke("CloseMaxGold");
        CloseMaxGold();
        CloseMaxFood();
        CloseMaxExp();
        mainEvent.ClickUp();
    }
    //플레이어의 리소스 상태 텍스트를 갱신합니다.
    public void RefreshMoney() {
        // Each stored amount is clamped to zero before the kill deductions below.
        tempgold = SaveLoadManager.Instance.GetProperty("gold");
        if (tempgold < 0) {
            tempgold = 0;
        }
        tempfood = SaveLoadManager.Instance.GetProperty("food");
        if (tempfood < 0) {
            tempfood = 0;
        }
        tempcash = SaveLoadManager.Instance.GetProperty("cash");
        if (tempcash < 0) {
            tempcash = 0;
        }


        // Every killList entry holds back its dead value from the displayed food or gold, based on
        // its value type. Other types are ignored, and cash is never reduced.
        foreach (KeyValuePair<string, NPC_Character> pair in SaveLoadManager.Instance.killList) {
            switch (pair.Value.GetDeadVlueType()) {
                case "food":
                    tempfood -= pair.Value.GetDeadValueCount();
                    break;
                case "gold":
                    tempgold -= pair.Value.GetDeadValueCount();
                    break;
            }
        }

        // The explicit zero branch is needed because the custom format "##,##" prints an empty
        // string for 0. Other values get group separators, e.g. 1234567 becomes "1,234,567" under
        // a culture that groups with commas.
        if (tempgold == 0) {
            label_gold.text = "0";
        }
        else {
            label_gold.text = string.Format("{0:##,##}", tempgold);
        }
        if (tempcash == 0) {
            label_cash.text = "0";
        }
        else {
            label_cash.text = string.Format("{0:##,##}", tempcash);
        }
        if (tempfood == 0) {
            label_food.text = "0";
        }
        else {
            label_food.text = string.Format("{0:##,##}", tempfood);
        }

        // Sliders show the displayed amount, after deductions, as a fraction of capacity: 1500
        // gold with 3000 max gives 0.5. The red colour is decided from the raw stored amount
        // instead, so a full store turns red even when deductions lower the shown number.
        RefreshSupply();
        slider_gold.value = (float)tempgold / (float)SaveLoadManager.Instance.GetMaxGold();
        slider_food.value = (float)tempfood / (float)SaveLoadManager.Instance.GetMaxFood();
        if (SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold()) {
            label_gold.color = Constants.COLOR_DEFAULTRED;
        }
        else {
            label_gold.color = Color.white;
        }
        if (SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood()) {
            label_food.color = Constants.COLOR_DEFAULTRED;
        }
        else {
            label_food.color = Color.white;
        }
        //건설 업그레이드를 체크하는 부분
        for (int i = 0; i < buildlist_all.Count; i++) {
            // Runs after the amounts change so every building re-runs CheckUpgrade against the new
            // totals.
            buildlist_all[i].CheckUpgrade();
        }
    }
    public void ClosePopupWorldCheck(GameObject g = null) {
        // Recomputes the world collider after a popup change. isopenpopup starts true and is
        // cleared by any listed panel, other than g, that is still active. So true here means no
        // other popup is open. Passing the closing panel as g leaves it out even if it is still
        // active. The Unity null checks skip panels never created. The tutorial panel only counts
        // while mng_tuto.worldcol is set.
        isopenpopup = true;

        if (panel_setNick && g != panel_setNick && panel_setNick.activeSelf) isopenpopup = false;
        if (panel_build && g != panel_build && panel_build.activeSelf) isopenpopup = false;
        if (panel_all && g != panel_all && panel_all.activeSelf) isopenpopup = false;
        if (panel_upgrade && g != panel_upgrade && panel_upgrade.activeSelf) isopenpopup = false;
        if (panel_event && g != panel_event && panel_event.activeSelf) isopenpopup = false;
        if (panel_stateboard && g != panel_stateboard && panel_stateboard.activeSelf) isopenpopup = false;
        if (panel_itemstorage && g != panel_itemstorage && panel_itemstorage.activeSelf) isopenpopup = false;
        if (panel_stageinfo && g != panel_stageinfo && panel_stageinfo.activeSelf) isopenpopup = false;
        if (popup_window && g != popup_window && popup_window.activeSelf) isopenpopup = false;
        if (rostWTF && g != rostWTF && rostWTF.activeSelf) isopenpopup = false;
        if (effect_levelup && g != effect_levelup && effect_levelup.activeSelf) isopenpopup = false;
        if (panel_tuto && g != panel_tuto && panel_tuto.activeSelf&&mng_tuto.worldcol) isopenpopup = false;
        if (panel_option && g != panel_option && panel_option.activeSelf) isopenpopup = false;
        if (panel_viewWindow && g != panel_viewWindow && panel_viewWindow.activeSelf) isopenpopup = false;
        if (panel_mail && g != panel_mail && panel_mail.activeSelf) isopenpopup = false;
        if (panel_mainmission && g != panel_mainmission && panel_mainmission.activeSelf) isopenpopup = false;
        if (panel_sotang && g != panel_sotang && panel_sotang.activeSelf) isopenpopup = false;
        if (panel_movie && g != panel_movie && panel_movie.activeSelf) isopenpopup = false;
        if (panel_packlevel && g != panel_packlevel && panel_packlevel.activeSelf) isopenpopup = false;
        if (panel_viewrune && g != panel_viewrune && panel_viewrune.activeSelf) isopenpopup = false;
        if (panel_infinityd && g != panel_infinityd && panel_infinityd.activeSelf) isopenpopup = false;
        if (panel_wbranking && g != panel_wbranking && panel_wbranking.activeSelf) isopenpopup = false;
        if (panel_packmonth && g != panel_packmonth && panel_packmonth.activeSelf) isopenpopup = false;
        if (panel_packbanjjack && g != panel_packbanjjack && panel_packbanjjack.activeSelf) isopenpopup = false;
        if (panel_packchar && g != panel_packchar && panel_packchar.activeSelf) isopenpopup = false;
        if (panel_doghelp && g != panel_doghelp && panel_doghelp.activeSelf) isopenpopup = false;
        if (panel_newevent && g != panel_newevent && panel_newevent.activeSelf) isopenpopup = false;
        if (panel_decoinfo && g != panel_decoinfo && panel_decoinfo.activeSelf) isopenpopup = false;
        if (panel_seasonshop && g != panel_seasonshop && panel_seasonshop.activeSelf) isopenpopup = false;
        // Note the polarity: worldCol is switched off when no other popup is open and switched on
        // while one is.
        if (isopenpopup) {
            worldCol.SetActive(false);
        }
        else {
            worldCol.SetActive(true);
        }
    }
    public void RefreshClover() {
        // Both values come straight from save strings, and int.Parse throws if either is not an
        // integer. Red marks a count above the cap, e.g. 12 / 10. Exactly 10 / 10 stays white.
        label_clover.text = SaveLoadManager.Instance.GetSaveData("clover") + " / " + SaveLoadManager.Instance.GetSaveData("maxclover");
        if (int.Parse(SaveLoadManager.Instance.GetSaveData("clover")) > int.Parse(SaveLoadManager.Instance.GetSaveData("maxclover"))) {
            label_clover.color = Constants.COLOR_DEFAULTRED;
        }
        else {
            label_clover.color = Color.white;
        }
    }
    //버튼에 의해 선택 가능한 상태를 리턴
    public Building GetSelectBuilding() {
        return selectBuilding;
    }

    public bool EqualSelectBuilding(Building b) {
        // Uses UnityEngine.Object equality, so a destroyed building compares equal to null.
        if (selectBuilding == b) {
            return true;
        }
        return false;
    }
    public void EqualSelectBuildingX(Building b) {
        // Clears the selection only when b is the one selected, after DeleteBuildInfo_X removes
        // its info. Calls for any other building do nothing.
        if (selectBuilding == b) {
            DeleteBuildInfo_X();
            selectBuilding = null;
        }
    }
    //사이드 메뉴를 닫음
    public void CloseSidePopup() {
        // The tooltips are hidden directly without cancelling their timers. Any pending close
        // invoke later just deactivates an already hidden object.
        CloseMaxExp();
        CloseMaxFood();
        CloseMaxGold();
        mainUimng.CloseSideMenu();
    }
    //현재 선택되어진 건물 정보를 초기화. (가장 근본적 선택 초기화)
    public void SetRematchSelectBuildingNull(bool colend = true) {
        // The first call after a world drag only resets worldDrag and keeps the selection, so
        // dragging the map does not deselect. This lighter variant leaves selectAnimal, the side
        // popups and the build info widgets as they are.
        if (worldDrag) {
            worldDrag = false;
            return;
        }
        if (selectBuilding) {
            selectBuilding.Up(false);
            openbuild = false;
        }
        selectBuilding = null;
        backCol.SetActive(false);
        gridRoot.gameObject.SetActive(false);

    }
    public void SetSelectBuildingNull(bool colend = true) {
        // Same drag guard as SetRematchSelectBuildingNull: the call that ends a drag only clears
        // the flag.
        if (worldDrag) {
            worldDrag = false;
            return;
        }
        if (selectBuilding) {
            selectBuilding.Up(false);
            openbuild = false;
        }
        if (selectAnimal) {
            // A selected animal has its gauge hidden and is put back before the reference is
            // dropped. openbuild is cleared here too.
            selectAnimal.DisableGuage(); selectAnimal.PutAnimal();
            selectAnimal = null;
            openbuild = false;
        }
        selectBuilding = null;

        // Hides every selection widget, including the stage button and stage line, so none stays
        // up for a deselected building.
        CloseSidePopup();
        buildInfo.SetActive(false);
        dontouch_buildinfo.SetActive(false);
        stagebtn.gameObject.SetActive(false);
        stageline.gameObject.SetActive(false);
        stagelinebox.gameObject.SetActive(false);
        backCol.SetActive(false);
        gridRoot.gameObject.SetActive(false);
    }
    public void SelectBuilding(string buildindex) {
        // The index is used as a GameObject name for GameObject.Find, which only finds active
        // objects.
        seltempBuilding = GameObject.Find(buildindex).GetComponent<Building>();
        if (seltempBuilding != null) {
            seltempBuilding.RealOpenInfo();
        }
    }
    public void ChangeChar() {
        // The portrait sprite name is "charicon_" followed by the selected character id, so a
        // matching sprite must exist in the atlas.
        charImg.spriteName = "charicon_" + SaveLoadManager.Instance.GetSelectChar();
    }
    //건축 중인 건물의 일꾼 숫자를 구함.
    public int GetNowConstructCount() {
        int i;
        int count = 0;
        foreach (string s in SaveLoadManager.Instance.buildingUpgradeList.Keys) {
            // Keys of buildingUpgradeList look like "type_2". The two parts split on '_' identify
            // the building for GetBuildingLevel. The workers counted belong to the next level: a
            // building at level 3 reads buildStatList["type_4"].charcount. Parts after a second
            // underscore are ignored.
            i = SaveLoadManager.Instance.GetBuildingLevel(s.Split('_')[0], s.Split('_')[1]) + 1;
            count += DataBase.Instance.buildStatList[s.Split('_')[0] + "_" + i].charcount;
        }
        // Each pending deco removal and each kill adds exactly one busy worker.
        count += SaveLoadManager.Instance.decoDeleteList.Count;
        count += SaveLoadManager.Instance.killList.Count;
        return count;
    }
    //캐릭터 숫자를 갱신
    public void RefreshCharCount() {
        // Shows idle workers over total: 5 characters with 3 busy shows "2 / 5". Building upgrade
        // checks rerun because the free worker count may have changed.
        label_charcount.text = (SaveLoadManager.Instance.GetCharCount() - GetNowConstructCount()) + " / " + SaveLoadManager.Instance.GetCharCount();
        for (int i = 0; i < buildlist_all.Count; i++) {
            buildlist_all[i].CheckUpgrade();
        }
    }

    public void RefreshCharExp() {
        // At or above maxplayerlevel from game data, the bar is pinned full. Otherwise it shows
        // exp over the saved maxplayerexp: 250 of 1000 gives 0.25. float.Parse throws on a
        // non-numeric save value.
        if (SaveLoadManager.Instance.GetPlayerLevel() >= int.Parse(DataBase.Instance.gamedataList["maxplayerlevel"])) {
            slider_charexp.value = 1f;
        }
        else {
            slider_charexp.value = (float)SaveLoadManager.Instance.GetPlayerExp() / float.Parse(SaveLoadManager.Instance.GetSaveData("maxplayerexp"));
        }
        label_charlevel.text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPlayerLevel();
        // Every exp refresh also reruns the mission check and the new-building check.
        CheckNewMission();
        mainUimng.NewBuildCheck();
    }
    
    

    //팝업을 열어주면서, 재료를 체크하는 버튼에 대해서 텍스트를 붙여두는 함수.
    public void BeforeWTF(string name1, string name2 = "", string name3 = "") {
        // Stores up to three item names for OpenWTFItem, so it must be called first. Names left
        // out become empty strings, and values persist until the next call.
        wtf1 = name1;
        wtf2 = name2;
        wtf3 = name3;
    }
    public void OpenWTFItem() {
        // The generic popup window is closed first so it does not stay on top of the want-item
        // panel. The panel is then initialised in item mode and given the stored names.
        ClosePopupWindow(false);
        rostWTF.SetActive(true);
        rostWTF.GetComponent<WantItem>().Init("item");
        rostWTF.GetComponent<WantItem>().SetItem(wtf1, wtf2, wtf3);
    }
    void OpenWTF(GameObject g) {
        // The clicked button's GameObject name is the route key for the string overload.
        OpenWTF(g.name);
    }
    //강제 이동 관련 함수
    void OpenWTF(string str) {
        // Closes the want-item panel, reruns the collider check excluding it, and closes any big
        // panel before jumping elsewhere.
        rostWTF.SetActive(false);
        ClosePopupWorldCheck(rostWTF);
        CloseBigPanel(null);
        switch (str) {
            case "back_barracks":
                // Building routes read that type's index list from save data. If it is empty, a
                // popup with text 376 appears and nothing opens.
                str = SaveLoadManager.Instance.GetBuildIndexs("barracks");
                if (str == string.Empty) {
                    OpenPopupWindow(Language.Instance.GetText(376));
                }
                else {
                    // Otherwise the first '|'-separated index names the scene object. It becomes
                    // selectBuilding before the panel opens, because OpenBarracks and the other
                    // building openers act on the current selection.
                    arr = str.Split('|');
                    tempObj = GameObject.Find(arr[0]).gameObject;
                    if (tempObj != null) {
                        selectBuilding = tempObj.GetComponent<Building>();
                    }
                    if (selectBuilding != null) {
                        OpenBarracks();
                    }
                }
                break;
            case "back_item":
                // back_item and back_daily both lead to the daily stage.
                OpenDailyStage();
                break;
            case "back_myzip":
                OpenMyZip();
                break;
            case "back_shop":
                OpenShop(null);
                break;
            case "back_rune":
                str = SaveLoadManager.Instance.GetBuildIndexs("blackplace");
                if (str == string.Empty) {
                    OpenPopupWindow(Language.Instance.GetText(376));
                }
                else {
                    arr = str.Split('|');
                    tempObj = GameObject.Find(arr[0]).gameObject;
                    if (tempObj != null) {
                        selectBuilding = tempObj.GetComponent<Building>();
                    }
                    if (selectBuilding != null) {
                        OpenDarkPlace();
                    }
                }
                break;
            case "back_lab":
                str = SaveLoadManager.Instance.GetBuildIndexs("lab");
                if (str == string.Empty) {
                    OpenPopupWindow(Language.Instance.GetText(376));
                }
                else {
                    arr = str.Split('|');
                    tempObj = GameObject.Find(arr[0]).gameObject;
                    if (tempObj != null) {
                        selectBuilding = tempObj.GetComponent<Building>();
                    }
                    if (selectBuilding != null) {
                        OpenLab();
                    }
                }
                break;
            case "back_scroll":
                str = SaveLoadManager.Instance.GetBuildIndexs("blacksmith");
                if (str == string.Empty) {
                    OpenPopupWindow(Language.Instance.GetText(376));
                }
                else {
                    arr = str.Split('|');
                    tempObj = GameObject.Find(arr[0]).gameObject;
                    if (tempObj != null) {
                        selectBuilding = tempObj.GetComponent<Building>();
                    }
                    if (selectBuilding != null) {
                        OpenBlackSmith();
                    }
                }
                break;
            case "back_daily":
                OpenDailyStage();
                break;
            case "back_tema1":
                // back_temaN opens the stage line for btn_boss[N-1], so btn_boss needs at least 10
                // entries. Unknown keys fall through and do nothing.
                OpenStageLine(btn_boss[0]);
                break;
            case "back_tema2":
                OpenStageLine(btn_boss[1]);
                break;
            case "back_tema3":
                OpenStageLine(btn_boss[2]);
                break;
            case "back_tema4":
                OpenStageLine(btn_boss[3]);
                break;
            case "back_tema5":
                OpenStageLine(btn_boss[4]);
                break;
            case "back_tema6":
                OpenStageLine(btn_boss[5]);
                break;
            case "back_tema7":
                OpenStageLine(btn_boss[6]);
                break;
            case "back_tema8":
                OpenStageLine(btn_boss[7]);
                break;
            case "back_tema9":
                OpenStageLine(btn_boss[8]);
                break;
            case "back_tema10":
                OpenStageLine(btn_boss[9]);
                break;
        }
    }

    //팝업을 열어주면서, 컨텐츠가 오픈된 상황에서 연출이 동일하게 나와줄 수 있도록 하는 함수.
    public void StartModeOpen(string s) {
        // Unlike the int overload, this routes by a content key string through ContentsOpenInit.
        effect_levelup.SetActive(true);
        effect_levelup.GetComponent<Lvup_popup>().ContentsOpenInit(this, s);

    }
    //길드 컨텐츠는 별도로 오픈해줌.
    public void StartGuildOpen(int level) {
        effect_levelup.SetActive(true);
        effect_levelup.GetComponent<Lvup_popup>().GuildOpenInit(this, level);

    }
    //계속 하기로 게임 시작시 생성되는 오브젝트.
    public void StartContinueResult() {
        // The prefab is loaded from Resources and placed under effect_levelup's parent so it
        // shares that UI layer. Setting transform.parent keeps world scale, so localScale is reset
        // to one afterwards.
        GameObject a = Resources.Load("UI_MENU/CONTINUERESULT") as GameObject;
        a = Instantiate(a) as GameObject;
        a.transform.parent = effect_levelup.transform.parent;
        a.transform.localScale = Vector3.one;
    }

    void Update() {


        if(Input.GetKeyDown(KeyCode.F9))
        {
            // F9 calls TestMonster directly.
            TestMonster();
        }
        if (Input.GetMouseButtonDown(0)) {
            // Each left click renews aliveTime in server time.
            aliveTime = DataBase.Instance.serverTime;
        }
        // If AliveCheckTime seconds pass without a click, popup text 105 is shown and the Title
        // scene loads. The return skips the login check for that frame.
        if ((DataBase.Instance.serverTime - aliveTime).TotalSeconds >= Constants.AliveCheckTime) {
            BackGround.Instance.OpenPopup(Language.Instance.GetText(105), string.Empty);
            SceneManager.Instance.LoadScene("Title");
            return;
        }
        // lastloginTime is reset right after the coroutine starts, so the ping repeats every 180
        // seconds of server time.
        if ((DataBase.Instance.serverTime - lastloginTime).TotalSeconds >= 180d) {
            StartCoroutine("CheckLoginTime");
            lastloginTime = DataBase.Instance.serverTime;
        }
    }
    public void OpenDailyStage() {

        AudioManager.Instance.Play(9, false, "effect");
        // Requires level 10, the same level at which StartLevelUp reserves "daily". Below that,
        // text 569 is shown with XX replaced by 10.
        if (SaveLoadManager.Instance.GetPlayerLevel() < 10) {
            OpenPopupWindow(Language.Instance.GetText(569).Replace("XX", "10"));
            return;
        }
        // The current building's info and the side menu close before the full-screen panel
        // appears.
        BuildInfo_X();
        tempBuilding.RemoteClose();
        CloseSidePopup();
        // The panel is built once from UI_MENU/DAILYSTAGE under allPanelBack and reused. The
        // loading-list entry brackets the instantiate and StartInit.
        if (panel_dailystage == null) {
            DataBase.Instance.AddLoadingList("CREATE_PANEL_DAILY", true);
            GameObject g = Instantiate(Resources.Load("UI_MENU/DAILYSTAGE")) as GameObject;
            g.transform.parent = allPanelBack.transform;
            g.transform.localScale = Vector3.one;
            panel_dailystage = g;
            mng_daily = panel_dailystage.GetComponent<DailyStage>();
            mng_daily.StartInit(this);
            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_DAILY");
        }
        panel_all.SetActive(true);
        // The shared close button is retargeted on every open so it closes whichever panel is
        // showing.
        btn_all_close.target = panel_dailystage;
        SetBigTitle(Language.Instance.GetText(306));
        panel_dailystage.SetActive(true);
        mng_daily.Init();
        



    }

    public void OpenDailyStageSelect(string strr,float value) {

        AudioManager.Instance.Play(9, false, "effect");
        // Same path as OpenDailyStage but without the level gate, and strr and value go to
        // DailyStage.Init. panel_all is activated before the lazy creation here, not after.
        BuildInfo_X();
        tempBuilding.RemoteClose();
        CloseSidePopup();
        panel_all.SetActive(true);
        if (panel_dailystage == null) {
            DataBase.Instance.AddLoadingList("CREATE_PANEL_DAILY", true);
            GameObject g = Instantiate(Resources.Load("UI_MENU/DAILYSTAGE")) as GameObject;
            g.transform.parent = allPanelBack.transform;
            g.transform.localScale = Vector3.one;
            panel_dailystage = g;
            mng_daily = panel_dailystage.GetComponent<DailyStage>();
            mng_daily.StartInit(this);
            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_DAILY");
        }
        btn_all_close.target = panel_dailystage;
        SetBigTitle(Language.Instance.GetText(306));
        panel_dailystage.SetActive(true);
        panel_dailystage.GetComponent<DailyStage>().Init(strr,value);
    }



    public void OpenFriend(tk2dUIItem g) {
        // Casts a ray from the UI camera through the pointer and stops if any hit is tagged UI or
        // DontTouch. That way a tap on an overlaying UI element does not also open the panel
        // behind it.
        ray = uicamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hit = Physics.RaycastAll(ray);
        for (int i = 0; i < hit.Length; i++) {
            if (hit[i].collider.CompareTag("UI") || hit[i].collider.CompareTag("DontTouch")) {
                return;
            }
        }

        OpenFriend();
    }

    void OpenFriendUI() {
        // Entry point for callers that need no raycast guard.
        OpenFriend();
    }

    void OpenFriend() {
        // Same lazy-create-and-reuse pattern as the daily stage, using UI_MENU/FRIEND. StartInit
        // gets null as its second argument.
        AudioManager.Instance.Play(9, false, "effect");
        BuildInfo_X();
        tempBuilding.RemoteClose();
        CloseSidePopup();
        panel_all.SetActive(true);
        if (panel_friend == null) {
            DataBase.Instance.AddLoadingList("CREATE_PANEL_FRIEND", true);
            GameObject g = Instantiate(Resources.Load("UI_MENU/FRIEND")) as GameObject;
            g.transform.parent = allPanelBack.transform;
            g.transform.localScale = Vector3.one;
            panel_friend = g;
            mng_friend = panel_friend.GetComponent<Friend>();
            mng_friend.StartInit(this, null);
            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_FRIEND");
            
        }
        btn_all_close.target = panel_friend;
        SetBigTitle(Language.Instance.GetText(307));
        panel_friend.SetActive(true);
        mng_friend.Init();

    }
    
    public void OpenAIBattle(tk2dUIItem g) {
        // Same raycast guard as OpenFriend(tk2dUIItem).
        ray = uicamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hit = Physics.RaycastAll(ray);
        for (int i = 0; i < hit.Length; i++) {
            if (hit[i].collider.CompareTag("UI") || hit[i].collider.CompareTag("DontTouch")) {
                return;
            }
        }

        // Requires level 20, the level at which StartLevelUp reserves "aibattle". Below that, text
        // 569 is shown with XX replaced by 20.
        if (SaveLoadManager.Instance.GetPlayerLevel() < 20) {
            OpenPopupWindow(Language.Instance.GetText(569).Replace("XX", "20"));
            return;
        }
        OpenAIBattle();
    }
}
