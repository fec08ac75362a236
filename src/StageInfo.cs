/*
 * Builds and runs the pre-battle stage popup for three modes, "stage", "daily" and "infinity",
 * which are selected through DataBase.Instance.selectstage. Init or ReInit refresh the player side
 * in SetMe, clear the old rows and call StageSet, which starts the RealStageSet coroutine. That
 * coroutine waits for server data when the mode needs it, then builds the enemy and reward icons,
 * sums the monster stats and sets the buttons. The start path runs GameStart_Stage, then
 * GameStart_Stage_Real, then the GameStart2 server request, then StartGameGoGo, which loads the
 * next scene. A repeat-run mode, driven by CommonValue continue flags, calls AutoStart through
 * Invoke, and a small BBS panel swaps in for the info panel through chained tweens. Many scratch
 * fields are shared by all of these methods.
 */
using UnityEngine;
using System.Collections;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Several private methods here are reached only by name strings: Invoke("AutoStart"),
/// StartCoroutine("GameStart2") and StartCoroutine("OpenBBS_Server"), tween callbacks ("AniBBS",
/// "AniInfo", "OpenBBS_Server"), and popup callbacks ("GameStart_Stage_Real", "BuyBossStage").
/// Their names therefore work as a contract and must not be renamed on one side only.
/// </summary>
public class StageInfo : MonoBehaviour
{
    public MenuManager MenuMng;

    /// <summary>
    /// Only one of root_info and root_bbs is active at a time, and AniBBS and AniInfo swap them.
    /// Init always returns to root_info and hides root_bbs, root_friend and root_pet.
    /// </summary>
    public GameObject root_info;
    public GameObject root_bbs;
    public GameObject root_back;
    public GameObject root_friend;
    public Transform root_bbsscroll;
    public Transform root_friendview;
    public UILabel label_friend;
    public GameObject root_pet;
    public UIInput bbs_input;

    public UILabel label_bosscount;
    public UILabel label_title_stagelevel;
    public UILabel label_title_exp;
    public UILabel label_stagelevel;
    public UILabel label_exp;

    /// <summary>
    /// These slots hold the element icons for whichever elements occur most often among the shown
    /// monsters. Ties fill consecutive slots, and with no monsters shown all four counts are 0 and
    /// all tie, so the array needs at least four entries.
    /// </summary>
    public UISprite[] img_valueElement;

    public UISprite img_pet0;
    public UISprite img_pet1;
    public UILabel label_pet0;
    public UILabel label_pet1;
    public UISprite sprite_clover;

    /// <summary>
    /// The six continue_in_* check marks correspond one to one to the CommonValue flags
    /// continue_food, gold, item, lose, shop and solidier. OpenContinue and ClickContinueCheck keep
    /// each mark in step with its flag.
    /// </summary>
    public GameObject panel_continue;
    public GameObject continue_check;
    public GameObject continue_in_food;
    public GameObject continue_in_gold;
    public GameObject continue_in_item;
    public GameObject continue_in_lose;
    public GameObject continue_in_shop;
    public GameObject continue_in_solidier;

    /// <summary>
    /// obj_continue is the control that opens the repeat-run settings. RealStageSet hides it in
    /// daily mode, on boss stages, below player level 5, and on or beyond the furthest unlocked
    /// stage.
    /// </summary>
    public GameObject obj_continue;
    public GameObject btn_story;
    public GameObject btn_left;
    public GameObject btn_right;

    public GameObject btnobj_start;
    public GameObject btnobj_sotang;
    public GameObject friendbtnobj_start;
    public GameObject obj_clover;

    public UILabel label_clover;
    public UILabel label_sotang;

    public UISprite charsprite;
    public UIGrid scroll_enemy;
    public UIGrid scroll_reward;

    /// <summary>
    /// This flag is true until a RealStageSet finishes for the first time, and then the popup is
    /// registered once with MenuMng.AddPopup. Close sets it back to true, so each opening after a
    /// close registers again, matching the PushPopup call made in Close.
    /// </summary>
    bool isFirstInit = true;
    public GameObject backPanel;

    public UILabel label_title;

    public UILabel label_monster_hp;
    public UILabel label_monster_power;
    public UILabel label_me_hp;
    public UILabel label_me_power;
    /// <summary>
    /// These values feed the comparison labels. mehp and mepower are summed in SetMe, and monhp and
    /// monpower are rebuilt for each mode in RealStageSet. temp_count holds the spawn count of the
    /// monster currently being summed.
    /// </summary>
    int monhp = 0;
    int monpower = 0;
    int mehp = 0;
    int mepower = 0;
    int temp_count = 0;

    /// <summary>
    /// Holds the distinct item names from the per60, per30 and per10 random-reward tables. Every
    /// value is 0, so the tail of RealStageSet creates these icons without chance or count labels.
    /// Each name is checked with ContainsKey before Add, because Dictionary.Add throws on a
    /// duplicate key.
    /// </summary>
    Dictionary<string, int> itemNameList = new Dictionary<string, int>();
    /// <summary>
    /// Maps a monster number, as text, to its spawn count. In stage and daily modes the count is
    /// the number of entries in the stage file; in infinity mode it is the computed count.
    /// </summary>
    Dictionary<string, int> tempMonCount = new Dictionary<string, int>();
    /// <summary>
    /// Counts the shown monster icons per element. RealStageSet refills it with the four keys air,
    /// fire, earth and water before counting.
    /// </summary>
    Dictionary<string, int> tempMonEelemental = new Dictionary<string, int>();
    /// <summary>
    /// Holds the four rune attribute values that OpenItemInfo uses. The values are copied here so
    /// that atspeed_p entries can be negated without touching runeInfoList.
    /// </summary>
    float[] tempval = new float[4];

    /// <summary>
    /// Set when any shown daily monster's name contains "monster_boss". In daily mode this replaces
    /// both monster totals with "?".
    /// </summary>
    bool count_isboss = false;

    public UILabel title_infinity_hurdle;
    public UILabel title_infinity_disaster;
    public UILabel info_infinity_hurdle;
    public UILabel info_infinity_disaster;

    /// <summary>
    /// Holds the BBS posts from the last OpenBBS_Server reply, keyed by post uid. The UI rows are
    /// matched to posts by GameObject name against these keys.
    /// </summary>
    Dictionary<string, tagBBS> mailDic = new Dictionary<string, tagBBS>();
    /// <summary>
    /// This flag is true while the BBS panel is shown. Close reads it and returns to the info panel
    /// instead of closing the popup.
    /// </summary>
    bool isBBS = false;

    /// <summary>
    /// The row prefabs are loaded from Resources once in Start. Each row is instantiated under its
    /// scroll grid and given explicit positions instead of relying on grid repositioning.
    /// </summary>
    GameObject prefab_enemy;
    GameObject prefab_reward;
    GameObject prefab_bbs;
    GameObject prefab_friend;

    public UISprite cloverEffect;
    public UILabel cloverEffectLabel;

    public UISprite[] petsprite = new UISprite[2];
    public UILabel[] petlabel = new UILabel[2];

    public UISprite[] img_solidier = new UISprite[8];
    public UILabel[] label_solidier = new UILabel[8];

    /// <summary>
    /// These soldier slots are found by path in Set_Value rather than assigned in the Inspector,
    /// which is why they are hidden there. SetMe fills them in a compacted order.
    /// </summary>
    [HideInInspector]
    public UISprite[] sprite_sol = new UISprite[8];
    [HideInInspector]
    public UILabel[] label_sol = new UILabel[8];

    /// <summary>
    /// The scratch fields below (str, tempstr, tempObj, tempTrans and others) are shared by many
    /// methods, server callbacks and coroutines, and each use overwrites the previous value. A
    /// value must be read before any other method that reuses the same field can run.
    /// </summary>
    int index = 0;
    string str;
    /// <summary>
    /// myMaxStage, tempMaxStage and tempNextStage are flattened indices, where the stage counts
    /// plus (tema − 1) × 60. They decide the right arrow, sotang, continue and story visibility in
    /// stage mode.
    /// </summary>
    int myMaxStage = 0;
    int tempMaxStage = 0;
    int tempNextStage = 0;
    int metaNumStage = 0;
    /// <summary>
    /// Holds the expected experience shown for a stage-mode stage. GameStart_Sotang also passes it
    /// to MenuMng.OpenSotang.
    /// </summary>
    int exptext = 0;
    /// <summary>
    /// Reset at the start of each RealStageSet, and set by CreateReward when a reward name takes
    /// the rune form.
    /// </summary>
    bool isRune = false;
    int maxele = 0;
    int eleindex = 0;
    string skillViewName;
    int infoindex = 0;
    TextAsset textasset;
    /// <summary>
    /// Holds the cash price for buying boss entries. GameStart_Stage_Real reads it from gamedata
    /// ingame_joinprice before opening the purchase popup, and BuyBossStage sends it.
    /// </summary>
    int cashcount = 0;
    string[] tempstr;
    /// <summary>
    /// Counts the layout rows in OpenBBS_Server. It runs on from the top-three rows into the full
    /// list, so every row gets a distinct height.
    /// </summary>
    int bbsindex = 0;
    Transform tempTrans;
    GameObject tempObj;
    string tempBBSStr;
    string selectBBS;
    string selectAct;

    /// <summary>
    /// Finds the eight soldier slots by the child paths solidier_i/img_i and solidier_i/label_i
    /// under root_info. Transform.Find returns null when a child is missing, so renaming a prefab
    /// child throws a NullReferenceException here during Start.
    /// </summary>
    void Set_Value()
    {
        for (int i = 0; i < 8; i++)
        {
            sprite_sol[i] = root_info.transform.Find("solidier_" + i).Find("img_" + i).GetComponent<UISprite>();
            label_sol[i] = root_info.transform.Find("solidier_" + i).Find("label_" + i).GetComponent<UILabel>();
        }
    }
    /// <summary>
    /// Only clears four references and destroys nothing. Object.Destroy calls elsewhere in this
    /// class take an argument, so they resolve to Unity's Object.Destroy and not to this method.
    /// </summary>
    void Destroy()
    {
        scroll_enemy = null;
        scroll_reward = null;
        charsprite = null;
        label_title = null;
    }
    /// <summary>
    /// Loads the prefabs and records the starting position and clip offset of both scroll panels,
    /// so ResetScrollPos can restore them after rows are rebuilt. The popup then parks at
    /// SCREEN_HALF and deactivates itself until StageSet activates it again.
    /// </summary>
    void Start()
    {
        prefab_enemy = Resources.Load("UI/stageinfo_enemy") as GameObject;
        prefab_reward = Resources.Load("UI/stageinfo_reward") as GameObject;
        prefab_friend = Resources.Load("UI/friend_stage_list") as GameObject;
        prefab_bbs = Resources.Load("UI/bbsitem") as GameObject;

        // The values are captured before any rows exist, so every reset returns the scroll views
        // to their empty-list position.
        enemyOffsetPos = scroll_enemy.transform.parent.localPosition;
        enemyOffsetScroll = scroll_enemy.transform.parent.GetComponent<UIPanel>().clipOffset;

        rewardOffsetPos = scroll_reward.transform.parent.localPosition;
        rewardOffsetScroll = scroll_reward.transform.parent.GetComponent<UIPanel>().clipOffset;

        Set_Value();
        // Both repeat-run panels start hidden. Init shows continue_check when a run is active, and
        // OpenContinue shows panel_continue.
        panel_continue.SetActive(false);
        continue_check.SetActive(false);

        // Places the popup at its shown position and then hides it. Init moves it away again on a
        // fresh opening.
        transform.localPosition = Constants.SCREEN_HALF;
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Toggle for the repeat-run control. The per-run accumulators are always cleared first. If a
    /// run is active, the pending AutoStart is cancelled, MenuMng.ClickContinuePause is called and
    /// the check mark is hidden. Otherwise the settings panel opens with each check mark matching
    /// its CommonValue flag.
    /// </summary>
    void OpenContinue()
    {
        // The experience, item and soldier totals of a run are zeroed on both paths, so stopping a
        // run and starting the settings panel each begin from empty totals.
        CommonValue.Instance.continue_get_exp = 0;
        CommonValue.Instance.continue_get_item.Clear();
        CommonValue.Instance.continue_get_solidier.Clear();
        // GetContinueLife decides the branch: true means a run is in progress and should be
        // stopped.
        if (CommonValue.Instance.GetContinueLife())
        {
            CancelInvoke("AutoStart");
            MenuMng.ClickContinuePause();
            continue_check.SetActive(false);
        }
        else
        {
            // Each check mark below is set from its flag, so the panel shows the last saved
            // choices. OKContinue later reads the same flags.
            panel_continue.SetActive(true);

            if (CommonValue.Instance.continue_food)
            {
                continue_in_food.SetActive(true);
            }
            else
            {
                continue_in_food.SetActive(false);
            }

            if (CommonValue.Instance.continue_gold)
            {
                continue_in_gold.SetActive(true);
            }
            else
            {
                continue_in_gold.SetActive(false);
            }

            if (CommonValue.Instance.continue_item)
            {
                continue_in_item.SetActive(true);
            }
            else
            {
                continue_in_item.SetActive(false);
            }

            if (CommonValue.Instance.continue_lose)
            {
                continue_in_lose.SetActive(true);
            }
            else
            {
                continue_in_lose.SetActive(false);
            }

            if (CommonValue.Instance.continue_shop)
            {
                continue_in_shop.SetActive(true);
            }
            else
            {
                continue_in_shop.SetActive(false);
            }

            if (CommonValue.Instance.continue_solidier)
            {
                continue_in_solidier.SetActive(true);
            }
            else
            {
                continue_in_solidier.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Handler for the left and right arrows. It steps selectStage by one within
    /// 1..Constants.MAX_STAGE and rebuilds through ReInit. ReInit keeps the popup where it is
    /// instead of parking it off screen. The current mode is passed back in, so paging never
    /// changes modes. For example, btn_right at stage 7 rebuilds stage 8 of the same tema.
    /// </summary>
    public void StageMove(GameObject g)
    {
        if (!Caching.ready)
        {
            MenuMng.OpenPopupWindow(Language.Instance.GetText(671));
        }

        // Matches on the clicked button's GameObject name, so any other caller name falls through
        // without effect.
        switch (g.name)
        {
            case "btn_left":
                // At the first or last stage the click returns before ClickContinuePause, so
                // nothing changes.
                if (selectStage == 1) return;
                MenuMng.ClickContinuePause();
                ReInit(initTitle, DataBase.Instance.selectstage, selectTema, selectStage - 1);
                break;
            case "btn_right":
                if (selectStage == Constants.MAX_STAGE) return;
                MenuMng.ClickContinuePause();
                ReInit(initTitle, DataBase.Instance.selectstage, selectTema, selectStage + 1);
                break;
        }
    }

    /// <summary>
    /// One-shot flag consumed by Init. When it is set, Init skips moving the popup to y 3000, then
    /// clears the flag, so only ReInit callers keep the popup in place.
    /// </summary>
    bool isReInit = false;
    /// <summary>
    /// Marks the next Init as a rebuild in place and forwards the same title, mode, tema and stage.
    /// _selectlevel is not forwarded.
    /// </summary>
    public void ReInit(string _title, string type, int _tema, int _stage, int _selectlevel = -1)
    {
        isReInit = true;
        Init(_title, type, _tema, _stage);
    }
    /// <summary>
    /// selectStage and selectTema hold the stage within its tema and the tema number, exactly as
    /// passed to Init. The arrow buttons and the server requests use them.
    /// </summary>
    int selectStage = 0;
    int selectTema = 0;

    /// <summary>
    /// The key for table lookups. In stage mode it is the flattened index selectStage + (selectTema
    /// − 1) × 60, for example tema 3, stage 5 gives 125. In daily and infinity modes it is the
    /// plain stage number.
    /// </summary>
    int realStage = 0;

    /// <summary>
    /// Set in the daily branch of RealStageSet: stagestr is "tema-stage" for the name and meta
    /// tables, and stagestr2 is "tema_stage" for weekStageInfo. Refresh, Continue and
    /// GameStart_Stage_Real read stagestr2 in daily mode, so a daily RealStageSet must have run
    /// first.
    /// </summary>
    string stagestr;
    string stagestr2;

    /// <summary>
    /// Fills the player side: the character sprite, two pet slots, the compacted soldier list and
    /// summed totals. Power is the character's power, plus each equipped pet's power, plus level
    /// power × count for each owned soldier type. HP is the character's HP plus soldier HP × count;
    /// pets add no HP. Example: character hp 100 and power 20, one pet with power 5, and 3 soldiers
    /// with hp 10 and power 4 give hp 130 and power 37.
    /// </summary>
    public void SetMe()
    {
        charsprite.spriteName = "iller_char_" + SaveLoadManager.Instance.GetSelectChar();
        charsprite.MakePixelPerfect();
        charsprite.transform.localScale = Vector3.one * 0.6f;

        str = SaveLoadManager.Instance.GetEquipPet(0);
        // An empty pet id marks a free slot, which shows the create icon and an empty level label.
        if (str == string.Empty)
        {
            petsprite[0].spriteName = "iller_pet_create";
            petlabel[0].text = string.Empty;
        }
        else
        {
            // The sprite name joins the pet type and grade with no separator, giving
            // "iller_pet_<type><grade>".
            str = SaveLoadManager.Instance.GetPetType(str) + SaveLoadManager.Instance.GetPetGrade(str);
            petsprite[0].spriteName = "iller_pet_" + str;
            petlabel[0].text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPetLevel(SaveLoadManager.Instance.GetEquipPet(0));
        }

        str = SaveLoadManager.Instance.GetEquipPet(1);
        if (str == string.Empty)
        {
            petsprite[1].spriteName = "iller_pet_create";
            petlabel[1].text = string.Empty;
        }
        else
        {
            str = SaveLoadManager.Instance.GetPetType(str) + SaveLoadManager.Instance.GetPetGrade(str);
            petsprite[1].spriteName = "iller_pet_" + str;
            petlabel[1].text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPetLevel(SaveLoadManager.Instance.GetEquipPet(1));
        }

        // Owned soldier types are packed to the front of the eight slots in NAMELIST_SOLIDIER
        // order. For example, owning types 1 and 4 fills slots 0 and 1.
        index = 0;
        for (int i = 0; i < 8; i++)
        {
            if (SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]) > 0)
            {
                sprite_sol[index].enabled = true;
                label_sol[index].enabled = true;
                sprite_sol[index].spriteName = "sol_" + Constants.NAMELIST_SOLIDIER[i];
                label_sol[index].text = "x " + SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]);
                index++;
            }
        }

        // The slots after the last owned type are hidden, so slots left over from a previous call
        // never show stale soldiers.
        for (int i = index; i < 8; i++)
        {
            sprite_sol[i].enabled = false;
            label_sol[i].enabled = false;
        }

        // The character stat table is keyed "<char>_<level>". A missing key throws
        // KeyNotFoundException, and the popup is not built.
        mehp = DataBase.Instance.charStatList[SaveLoadManager.Instance.GetSelectChar() + "_" + SaveLoadManager.Instance.GetCharLevel(SaveLoadManager.Instance.GetSelectChar())].hp;
        mepower = (int)DataBase.Instance.charStatList[SaveLoadManager.Instance.GetSelectChar() + "_" + SaveLoadManager.Instance.GetCharLevel(SaveLoadManager.Instance.GetSelectChar())].power;

        // The pet stat key is "<type><grade>_<level>". Only power is added for each equipped pet.
        if (SaveLoadManager.Instance.GetEquipPet(0) != string.Empty)
        {
            str = SaveLoadManager.Instance.GetPetType(SaveLoadManager.Instance.GetEquipPet(0)) + SaveLoadManager.Instance.GetPetGrade(SaveLoadManager.Instance.GetEquipPet(0)) + "_" + SaveLoadManager.Instance.GetPetLevel(SaveLoadManager.Instance.GetEquipPet(0));
            mepower += (int)DataBase.Instance.petStatList[str].power;
        }

        if (SaveLoadManager.Instance.GetEquipPet(1) != string.Empty)
        {
            str = SaveLoadManager.Instance.GetPetType(SaveLoadManager.Instance.GetEquipPet(1)) + SaveLoadManager.Instance.GetPetGrade(SaveLoadManager.Instance.GetEquipPet(1)) + "_" + SaveLoadManager.Instance.GetPetLevel(SaveLoadManager.Instance.GetEquipPet(1));
            mepower += (int)DataBase.Instance.petStatList[str].power;
        }

        for (int i = 0; i < 8; i++)
        {
            if (SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]) > 0)
            {
                // The soldier stat key is "<name>_<level>", and both stats are multiplied by the
                // owned count: hp 10 × 3 soldiers adds 30.
                mehp += DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[i] + "_" + SaveLoadManager.Instance.GetSolidierLevel(Constants.NAMELIST_SOLIDIER[i])].hp * SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]);
                mepower += DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[i] + "_" + SaveLoadManager.Instance.GetSolidierLevel(Constants.NAMELIST_SOLIDIER[i])].power * SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]);
            }
        }

        label_me_hp.text = mehp.ToString();
        label_me_power.text = mepower.ToString();
    }

    string initTitle;
    /// <summary>
    /// Resets the popup for a new stage. It refreshes the player stats, syncs the continue check
    /// mark, sets the panel depths and label visibility by mode, hides the side panels, records the
    /// mode, tema and stage, clears the old rows, and hands off to StageSet. The depth and
    /// infinity-label choices read DataBase.Instance.selectstage before it is overwritten with
    /// type, so they follow the mode that was set when Init was entered.
    /// </summary>
    public void Init(string _title, string type, int _tema, int _stage)
    {
        SetMe();

        // The check mark shows whether a repeat run is active when the popup opens. Continue
        // updates it again later.
        if (CommonValue.Instance.GetContinueLife())
        {
            continue_check.SetActive(true);
        }
        else
        {
            continue_check.SetActive(false);
        }

        // Kept so that StageMove can rebuild neighbouring stages with the same title.
        initTitle = _title;

        MenuMng.worldCol.SetActive(true);

        // Clears the start guard so GameStart2 can send a request for this stage.
        gameStart = false;
        // A fresh opening parks the popup far above the screen. RealStageSet moves it back to
        // SCREEN_HALF only after the rows are built, possibly after server waits.
        if (!isReInit)
        {
            transform.localPosition = new Vector3(0, 3000, 0);
        }
        // The one-shot flag is cleared immediately, so only the Init call that directly follows
        // ReInit is affected.
        isReInit = false;
        title_infinity_hurdle.gameObject.SetActive(false);
        title_infinity_disaster.gameObject.SetActive(false);
        info_infinity_hurdle.gameObject.SetActive(false);
        info_infinity_disaster.gameObject.SetActive(false);
        label_title_exp.gameObject.SetActive(true);
        label_title_stagelevel.gameObject.SetActive(true);
        label_exp.gameObject.SetActive(true);
        label_stagelevel.gameObject.SetActive(true);
        // Panel depths are set by mode: 6 to 9 for stage, and 20 to 23 for daily and infinity.
        // Each scroll panel sits one above its root, and panel_continue sits above both.
        if (DataBase.Instance.selectstage == "stage")
        {
            root_back.GetComponent<UIPanel>().depth = 6;
            root_info.GetComponent<UIPanel>().depth = 7;
            panel_continue.GetComponent<UIPanel>().depth = 9;
            scroll_enemy.transform.parent.GetComponent<UIPanel>().depth = 8;
            scroll_reward.transform.parent.GetComponent<UIPanel>().depth = 8;
            root_bbs.GetComponent<UIPanel>().depth = 7;
            root_bbsscroll.GetComponent<UIPanel>().depth = 8;
            root_friend.GetComponent<UIPanel>().depth = 7;
            root_friendview.GetComponent<UIPanel>().depth = 8;
            obj_continue.SetActive(true);
        }
        else if (DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity")
        {
            // In daily and infinity modes the whole popup uses the higher depth band. In the same
            // band, obj_continue is hidden only for daily.
            root_back.GetComponent<UIPanel>().depth = 20;
            root_info.GetComponent<UIPanel>().depth = 21;
            panel_continue.GetComponent<UIPanel>().depth = 23;
            scroll_enemy.transform.parent.GetComponent<UIPanel>().depth = 22;
            scroll_reward.transform.parent.GetComponent<UIPanel>().depth = 22;
            root_bbs.GetComponent<UIPanel>().depth = 21;
            root_bbsscroll.GetComponent<UIPanel>().depth = 22;
            root_friend.GetComponent<UIPanel>().depth = 21;
            root_friendview.GetComponent<UIPanel>().depth = 22;
            if (DataBase.Instance.selectstage == "daily")
            {
                obj_continue.SetActive(false);
            }
            else
            {
                obj_continue.SetActive(true);
            }
            // Infinity swaps the level and experience labels for hurdle and disaster labels. These
            // were all reset to the opposite state just above, so each call starts from the
            // default layout.
            if (DataBase.Instance.selectstage == "infinity")
            {
                title_infinity_hurdle.gameObject.SetActive(true);
                title_infinity_disaster.gameObject.SetActive(true);
                info_infinity_hurdle.gameObject.SetActive(true);
                info_infinity_disaster.gameObject.SetActive(true);
                label_title_exp.gameObject.SetActive(false);
                label_title_stagelevel.gameObject.SetActive(false);
                label_exp.gameObject.SetActive(false);
                label_stagelevel.gameObject.SetActive(false);
            }
            // The story button is hidden in daily and infinity modes. Only the stage branch of
            // RealStageSet can show it again.
            btn_story.SetActive(false);
        }

        // The random-reward names are cleared here, so infinity mode, which adds none, shows only
        // its coin reward.
        itemNameList.Clear();
        isBBS = false;
        root_info.SetActive(true);
        root_bbs.SetActive(false);
        root_friend.SetActive(false);
        root_pet.SetActive(false);
        // The mode is overwritten only after the depth choice above. Every later read in this
        // class sees the new mode.
        DataBase.Instance.selectstage = type;

        selectStage = _stage;
        selectTema = _tema;

        // The scroll views are reset before their children are destroyed, so the new rows appear
        // from the start of the list.
        ResetScrollPos();

        // Object.Destroy takes effect at the end of the frame, so old rows stay children briefly.
        // New rows are placed by explicit index, so the remaining old rows do not shift them.
        foreach (Transform tempTrans in scroll_enemy.transform)
        {
            Destroy(tempTrans.gameObject);
        }
        foreach (Transform tempTrans in scroll_reward.transform)
        {
            Destroy(tempTrans.gameObject);
        }

        itemNameList.Clear();

        StageSet(_title, type, _tema, _stage);
    }
    /// <summary>
    /// Asks the server which variant to use for an infinity stage and stores the raw reply under
    /// the save key "infinitytype". RealStageSet parses that key with int.Parse right after this
    /// coroutine finishes. An "error" reply or a transport error opens an error popup and leaves
    /// the earlier saved value unchanged.
    /// </summary>
    IEnumerator GetInfinityStage(int _stage)
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("stage", _stage);

        BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
        {
            if (!iserror)
            {
                // "error" is the server's text reply for a rejected request. Any other text is
                // stored as it is.
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("INFINITYLOAD", 0);
                }
                else
                {
                    SaveLoadManager.Instance.SetSaveData("infinitytype", wwwtext);
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("INFINITYLOAD", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/getInfinityStage.php", "stageinfo_infinity", sv, true));
    }
    /// <summary>
    /// Fetches the boss entry data for selectTema. The reply has the form "count|cash" and is split
    /// on '|' into the save keys boss_&lt;tema&gt;_count and boss_&lt;tema&gt;_cash. For example,
    /// "2|1" stores count 2 and cash 1. The boss label and GameStart_Stage_Real read these keys.
    /// </summary>
    IEnumerator GetBossStage()
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("tema", selectTema);

        BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("STAGEBOSS", 0);
                }
                else
                {
                    // A reply with no '|' makes tempstr[1] throw IndexOutOfRangeException inside
                    // the callback, and neither key is stored.
                    tempstr = wwwtext.Split('|');
                    SaveLoadManager.Instance.SetSaveData("boss_" + selectTema + "_count", tempstr[0]);
                    SaveLoadManager.Instance.SetSaveData("boss_" + selectTema + "_cash", tempstr[1]);
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("STAGEBOSS", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/getBossStage.php", "stageinfo_getboss", sv, true));
    }
    /// <summary>
    /// Cancels any coroutine on this component still running from an earlier selection, then
    /// activates the GameObject before StartCoroutine. Unity refuses to start a coroutine on an
    /// inactive object.
    /// </summary>
    void StageSet(string _title, string type, int _tema, int _stage)
    {
        // StopAllCoroutines also stops coroutines started here by name, such as GetBossStage,
        // GameStart2 and OpenBBS_Server, so changing stages abandons them.
        StopAllCoroutines();
        gameObject.SetActive(true);
        StartCoroutine(RealStageSet(_title, type, _tema, _stage));
    }

    /// <summary>
    /// Turns the cost label red when the player holds less than the stage cost, and white
    /// otherwise. Daily mode compares weekStageInfo[stagestr2].seed with the save key daily_count.
    /// Stage and infinity modes compare with the save key clover. For example, a cost of 5 with
    /// clover 3 shows red, and clover 5 shows white. The saved values go through int.Parse, so a
    /// non-numeric value throws.
    /// </summary>
    public void Refresh()
    {
        if (DataBase.Instance.selectstage == "daily")
        {
            // stagestr2 must already hold the current daily key, because this branch reads it
            // without checking.
            if (DataBase.Instance.weekStageInfo[stagestr2].seed > int.Parse(SaveLoadManager.Instance.GetSaveData("daily_count")))
            {
                label_clover.color = Constants.COLOR_DEFAULTRED;
            }
            else
            {
                label_clover.color = Color.white;
            }
        }
        else if (DataBase.Instance.selectstage == "stage")
        {
            // Stage mode indexes stageScoreList by the flattened realStage.
            if (DataBase.Instance.stageScoreList[realStage].seed > int.Parse(SaveLoadManager.Instance.GetSaveData("clover")))
            {
                label_clover.color = Constants.COLOR_DEFAULTRED;
            }
            else
            {
                label_clover.color = Color.white;
            }
        }
        else if (DataBase.Instance.selectstage == "infinity")
        {
            // infinity_seed is indexed by realStage, which equals the plain stage number in this
            // mode.
            if (DataBase.Instance.infinity_seed[realStage].seed > int.Parse(SaveLoadManager.Instance.GetSaveData("clover")))
            {
                label_clover.color = Constants.COLOR_DEFAULTRED;
            }
            else
            {
                label_clover.color = Color.white;
            }
        }
    }
    /// <summary>
    /// Coroutine that builds the stage view for the current mode. On the boss stage the start and
    /// sotang buttons stay hidden until GetBossStage finishes. Infinity waits for GetInfinityStage,
    /// because its branch reads the saved variant. The three mode branches are separate ifs that
    /// each test type, so one runs for a known type. The shared tail then always runs.
    /// </summary>
    IEnumerator RealStageSet(string _title, string type, int _tema, int _stage)
    {
        isRune = false;
        obj_clover.SetActive(true);
        // Both start buttons are hidden during the boss request, so no start can be sent before
        // the boss count is stored.
        if (type == "stage" && _stage == Constants.BOSSSTAGE)
        {
            btnobj_start.gameObject.SetActive(false);
            btnobj_sotang.gameObject.SetActive(false);
            yield return StartCoroutine("GetBossStage");
        }
        // The variant must be stored before the infinity branch, which parses it immediately.
        if (type == "infinity")
        {
            yield return StartCoroutine(GetInfinityStage(_stage));
        }
        // The buttons are re-enabled here for every mode. Each branch then hides what its mode
        // does not allow.
        btnobj_start.gameObject.SetActive(true);
        btnobj_sotang.gameObject.SetActive(true);
        // Daily branch: realStage is the plain stage number, sotang is always hidden, and stage
        // level and experience show "???".
        if (type == "daily")
        {
            realStage = _stage;
            btnobj_sotang.SetActive(false);

            // Daily stages display no level range or experience.
            label_stagelevel.text = "???";
            label_exp.text = "???";

            if (selectStage == 1)
            {
                btn_left.SetActive(false);
            }
            else
            {
                btn_left.SetActive(true);
            }

            // The right arrow is hidden once realStage passes the tema's recorded stage in
            // mng_daily.dailydata["<tema>_stage"]. With a recorded value of 4, stage 4 still shows
            // the arrow, allowing a move to 5, and stage 5 hides it.
            if (int.Parse(MenuMng.mng_daily.dailydata[_tema + "_stage"]) < realStage)
            {
                btn_right.SetActive(false);
            }
            else
            {
                btn_right.SetActive(true);
            }

            // The right arrow is also hidden at deonmax, taken from the weekStageList entry whose
            // day matches the save key "weekend" and whose deon matches the tema. Entries for
            // other days or temas are ignored.
            for (int k = 0; k < DataBase.Instance.weekStageList.Count; k++)
            {
                if (DataBase.Instance.weekStageList[k].day == int.Parse(SaveLoadManager.Instance.GetSaveData("weekend")))
                {
                    if (DataBase.Instance.weekStageList[k].deon == _tema)
                    {
                        if (DataBase.Instance.weekStageList[k].deonmax <= realStage)
                        {
                            btn_right.SetActive(false);
                        }
                    }
                }
            }

            label_bosscount.text = string.Empty;

            // These keys are also stored in fields for Refresh, Continue and GameStart_Stage_Real,
            // which read stagestr2 later.
            stagestr = _tema + "-" + _stage;
            stagestr2 = _tema + "_" + _stage;

            sprite_clover.enabled = true;

            // Daily costs use the goldskull icon in both the cost label and the spend effect,
            // unlike the clover icon of the other modes.
            sprite_clover.spriteName = "icon_goldskull";
            label_clover.enabled = true;
            label_clover.text = DataBase.Instance.weekStageInfo[stagestr2].seed.ToString();

            // Refresh runs after the cost text is set, because it needs stagestr2.
            Refresh();
            label_sotang.text = SaveLoadManager.Instance.GetProperty("sotang").ToString();
            label_sotang.MakePixelPerfect();

            cloverEffect.spriteName = "icon_goldskull";
            cloverEffectLabel.text = "-" + DataBase.Instance.weekStageInfo[stagestr2].seed.ToString();

            label_title.text = DataBase.Instance.weekStageNameList[stagestr].title;

            int tempCount = 0;
            // The daily stage file is the asset "daily<tema>-<stage>" in the stage bundle. Its
            // JSON root.stageInfo array has one entry for each spawn.
            textasset = DataBase.Instance.bundle_stage.LoadAsset("daily" + selectTema + "-" + selectStage, typeof(TextAsset)) as TextAsset;

            tempMonCount.Clear();

            // Spawns are counted by their number field. For example, three entries with number
            // "12" give tempMonCount["12"] = 3.
            foreach (var item in JObject.Parse(textasset.text)["root"]["stageInfo"].Children().ToList())
            {
                if (tempMonCount.ContainsKey(item["number"].ToString()))
                {
                    tempMonCount[item["number"].ToString()]++;
                }
                else
                {
                    tempMonCount.Add(item["number"].ToString(), 1);
                }
            }
            monhp = 0;
            monpower = 0;

            // The boss flag and element counts are reset before the loop, so nothing carries over
            // from the previously shown stage.
            count_isboss = false;

            tempMonEelemental.Clear();
            tempMonEelemental.Add("air", 0);
            tempMonEelemental.Add("fire", 0);
            tempMonEelemental.Add("earth", 0);
            tempMonEelemental.Add("water", 0);


            // The daily meta list has dailyMetaNums[stagestr] entries, keyed "<stagestr>_<k>", and
            // each entry gives a monster name and level.
            for (int k = 0; k < DataBase.Instance.dailyMetaNums[stagestr]; k++)
            {
                str = DataBase.Instance.dailyMetaList[stagestr + "_" + k].name;

                // These four names are skipped entirely: they get no icon, no element count and no
                // share of the totals.
                if (str == "monster_ghostbaby" || str == "monster_grave" || str == "monster_bomb" || str == "monster_cannon")
                {
                    continue;
                }

                tempObj = (GameObject)Instantiate(prefab_enemy);
                tempObj.transform.parent = scroll_enemy.transform;
                tempObj.transform.localScale = Vector3.one * 0.8f;
                tempObj.GetComponent<UIButtonMessage>().target = gameObject;
                // Icons are spaced 70 units apart by tempCount, which counts only shown monsters,
                // so skipped names leave no gaps.
                tempObj.transform.localPosition = new Vector3(tempCount * 70, 0, 0);
                // str.Substring(8) removes the eight-character "monster_" prefix, so "monster_abc"
                // gives "abc". A name shorter than eight characters throws
                // ArgumentOutOfRangeException.
                tempObj.transform.Find("img").GetComponent<UISprite>().atlas = MenuMng.GetAtlas("moniller" + DataBase.Instance.monsterInfoList["monster_" + str.Substring(8)].atlas);
                tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "mon_" + str.Substring(8);
                tempObj.transform.Find("img").transform.localScale = Vector3.one * 0.4f;
                tempObj.transform.Find("elemental").GetComponent<UISprite>().spriteName = DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_" + DataBase.Instance.dailyMetaList[stagestr + "_" + k].monsterlevel].elemental;
                tempObj.transform.Find("label_special").GetComponent<UILabel>().text = string.Empty;

                // Each shown icon adds one to its element. Elements other than the four keys are
                // not counted.
                switch (DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_" + DataBase.Instance.dailyMetaList[stagestr + "_" + k].monsterlevel].elemental)
                {
                    case "air":
                        tempMonEelemental["air"] += 1;
                        break;
                    case "fire":
                        tempMonEelemental["fire"] += 1;
                        break;
                    case "earth":
                        tempMonEelemental["earth"] += 1;
                        break;
                    case "water":
                        tempMonEelemental["water"] += 1;
                        break;
                }

                temp_count = 0;

                // monNumber maps the monster name to the number used in the stage file. A monster
                // that is listed but absent from the file shows "?" and adds 0 to the totals,
                // because temp_count stays 0.
                if (tempMonCount.ContainsKey(DataBase.Instance.monNumber["monster_" + str.Substring(8)]))
                {
                    temp_count = tempMonCount[DataBase.Instance.monNumber["monster_" + str.Substring(8)]];
                    tempObj.transform.Find("countlabel").GetComponent<UILabel>().text = "x" + tempMonCount[DataBase.Instance.monNumber["monster_" + str.Substring(8)]];
                }
                else
                {
                    tempObj.transform.Find("countlabel").GetComponent<UILabel>().text = "?";
                }


                // Any name containing "monster_boss" sets the flag that hides the daily totals,
                // and shows the boss badge.
                if (str.Contains("monster_boss"))
                {
                    count_isboss = true;
                    tempObj.transform.Find("boss").gameObject.SetActive(true);
                }
                else
                {
                    tempObj.transform.Find("boss").gameObject.SetActive(false);
                }
                // Each total adds the stat times the spawn count: hp 50 with 3 spawns adds 150.
                // The (int) cast applies to the stat before the multiplication.
                monhp += (int)DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_" + DataBase.Instance.dailyMetaList[stagestr + "_" + k].monsterlevel].hp * temp_count;
                monpower += (int)DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_" + DataBase.Instance.dailyMetaList[stagestr + "_" + k].monsterlevel].power * temp_count;

                // The row is named "<name>_<level>". OpenMonsterInfo uses the whole name as the
                // monsterStatList key and takes index 1 of its '_' split as the short name.
                tempObj.gameObject.name = str + "_" + DataBase.Instance.dailyMetaList[stagestr + "_" + k].monsterlevel;
                tempCount++;
            }

            // A boss hides both totals. Without a boss, a zero total still shows "?" instead of 0.
            if (count_isboss)
            {
                label_monster_hp.text = "?";
                label_monster_power.text = "?";
            }
            else
            {
                if (monhp == 0)
                {
                    label_monster_hp.text = "?";
                }
                else
                {
                    label_monster_hp.text = monhp.ToString();
                }
                if (monpower == 0)
                {
                    label_monster_power.text = "?";
                }
                else
                {
                    label_monster_power.text = monpower.ToString();
                }

            }
            // Resets the enemy scroll view after the new rows are added.
            scroll_enemy.transform.parent.GetComponent<UIScrollView>().InvokeReset();

            tempCount = 0;

            ResetScrollPos();

            // Reward icons restart at x 0, and CreateReward places each one at rewardIndex × 70.
            rewardIndex = 0;
            // Fixed rewards are "name_count" strings, and "x" means there is none. For example,
            // "gold_500" calls CreateReward("gold", 500), which shows "100%" and "x 500".
            if (DataBase.Instance.weekStageInfo[stagestr2].fix1 != "x")
            {
                tempstr = DataBase.Instance.weekStageInfo[stagestr2].fix1.Split('_');
                CreateReward(tempstr[0], int.Parse(tempstr[1]));
            }
            if (DataBase.Instance.weekStageInfo[stagestr2].fix2 != "x")
            {
                tempstr = DataBase.Instance.weekStageInfo[stagestr2].fix2.Split('_');
                CreateReward(tempstr[0], int.Parse(tempstr[1]));
            }
            if (DataBase.Instance.weekStageInfo[stagestr2].fix3 != "x")
            {
                tempstr = DataBase.Instance.weekStageInfo[stagestr2].fix3.Split('_');
                CreateReward(tempstr[0], int.Parse(tempstr[1]));
            }
            // The random tables add only the item name, the text before the first '_', and skip
            // duplicates. These icons are created in the shared tail with count 0.
            if (!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr2].per60[0].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr2].per60[0].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr2].per60[1].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr2].per60[1].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr2].per60[2].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr2].per60[2].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr2].per30[0].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr2].per30[0].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr2].per30[1].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr2].per30[1].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr2].per30[2].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr2].per30[2].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr2].per10[0].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr2].per10[0].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr2].per10[1].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr2].per10[1].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr2].per10[2].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr2].per10[2].Split('_')[0], 0);
            }

            // Finds the highest element count, then enables one icon for every element that
            // reaches it, in the order the dictionary enumerates. Counts of air 2, fire 2 and
            // earth 1 show air and fire.
            maxele = 0;
            eleindex = 0;
            foreach (var pair in tempMonEelemental)
            {
                if (pair.Value > maxele)
                {
                    maxele = pair.Value;
                }
            }


            for (int j = 0; j < img_valueElement.Length; j++)
            {
                img_valueElement[j].enabled = false;
            }
            foreach (var pair in tempMonEelemental)
            {
                if (pair.Value == maxele)
                {
                    img_valueElement[eleindex].enabled = true;

                    img_valueElement[eleindex].spriteName = pair.Key;
                    eleindex += 1;
                }
            }
            // Daily builds end by checking the repeat-run stop conditions and, if a run is still
            // going, scheduling AutoStart.
            Continue();
        }
        // Infinity branch: realStage and stagestr are the plain stage number, and sotang is always
        // hidden.
        if (type == "infinity")
        {
            realStage = _stage;
            stagestr = _stage + "";
            btnobj_sotang.SetActive(false);
            // The left arrow is hidden at stage 1. The right arrow is hidden when selectStage
            // equals the saved "infinitystage".
            if (selectStage == 1)
            {
                btn_left.SetActive(false);
            }
            else
            {
                btn_left.SetActive(true);
            }

            if (selectStage == int.Parse(SaveLoadManager.Instance.GetSaveData("infinitystage")))
            {
                btn_right.SetActive(false);
            }
            else
            {
                btn_right.SetActive(true);
            }

            label_bosscount.text = string.Empty;
            Refresh();

            sprite_clover.enabled = true;

            sprite_clover.spriteName = "bigicon_clover";
            label_clover.enabled = true;
            // The cost comes from infinity_seed indexed by selectStage, with the clover icon.
            label_clover.text = DataBase.Instance.infinity_seed[selectStage].seed.ToString();

            Refresh();

            // The title places the stage number between texts 727 and 728.
            label_title.text = Language.Instance.GetText(727) + " " + _stage + Language.Instance.GetText(728);

            int tempCount = 0;

            tempMonCount.Clear();
            tempMonEelemental.Clear();
            tempMonEelemental.Add("air", 0);
            tempMonEelemental.Add("fire", 0);
            tempMonEelemental.Add("earth", 0);
            tempMonEelemental.Add("water", 0);

            monhp = 0;
            monpower = 0;

            count_isboss = false;

            // The variant stored by GetInfinityStage selects the stage row, keyed
            // "<stage>_<variant>". For example, stage 12 with variant 3 reads "12_3".
            int infinitytype = int.Parse(SaveLoadManager.Instance.GetSaveData("infinitytype"));
            // Each known hurdle type sets its localized text. An unknown type leaves the label's
            // previous text unchanged.
            switch (DataBase.Instance.infinity_stagelist[_stage + "_" + infinitytype].hurdle_type)
            {
                case "songgot":
                    info_infinity_hurdle.text = Language.Instance.GetText(1352);
                    break;
                case "spring":
                    info_infinity_hurdle.text = Language.Instance.GetText(1353);
                    break;
                case "debuffpotal":
                    info_infinity_hurdle.text = Language.Instance.GetText(1351);
                    break;
                case "tar":
                    info_infinity_hurdle.text = Language.Instance.GetText(1354);
                    break;
                case "poison":
                    info_infinity_hurdle.text = Language.Instance.GetText(1355);
                    break;
            }
            // Disaster types are mapped the same way, and an unknown type keeps the old text.
            switch (DataBase.Instance.infinity_stagelist[_stage + "_" + infinitytype].disaster)
            {
                case "shake":
                    info_infinity_disaster.text = Language.Instance.GetText(1362);
                    break;
                case "electric":
                    info_infinity_disaster.text = Language.Instance.GetText(1361);
                    break;
                case "icicle":
                    info_infinity_disaster.text = Language.Instance.GetText(1365);
                    break;
                case "knockback":
                    info_infinity_disaster.text = Language.Instance.GetText(1364);
                    break;
                case "airbone":
                    info_infinity_disaster.text = Language.Instance.GetText(1363);
                    break;
            }
            info_infinity_disaster.gameObject.SetActive(true);

            // Infinity monsters come from the row's monster array instead of a stage file, so
            // every count is computed here.
            for (int k = 0; k < DataBase.Instance.infinity_stagelist[_stage + "_" + infinitytype].monster.Length; k++)
            {
                str = DataBase.Instance.infinity_stagelist[_stage + "_" + infinitytype].monster[k];

                // The same four names as in the other modes are skipped, with no icon and no
                // totals.
                if (str == "monster_ghostbaby" || str == "monster_grave" || str == "monster_bomb" || str == "monster_cannon") continue;

                tempObj = (GameObject)Instantiate(prefab_enemy);
                tempObj.transform.parent = scroll_enemy.transform;
                tempObj.transform.localScale = Vector3.one * 0.8f;
                tempObj.GetComponent<UIButtonMessage>().target = gameObject;
                tempObj.transform.localPosition = new Vector3(tempCount * 70, 0, 0);
                tempObj.transform.Find("img").GetComponent<UISprite>().atlas = MenuMng.GetAtlas("moniller" + DataBase.Instance.monsterInfoList["monster_" + str.Substring(8)].atlas);
                tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "mon_" + str.Substring(8);
                tempObj.transform.Find("img").transform.localScale = Vector3.one * 0.4f;
                // Infinity always reads the level-30 stats, "monster_<name>_30", and scales them
                // by stage below.
                tempObj.transform.Find("elemental").GetComponent<UISprite>().spriteName = DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_30"].elemental;

                // The base spawn count comes from infinity_monster for this monster.
                int count = DataBase.Instance.infinity_monster["monster_" + str.Substring(8)].count;

                // Extra spawns are (selectStage / 5, integer division) × gamedata
                // infinity_addmonster. For example, a base of 4 with an addition of 2 at stage 12
                // gives 12 / 5 = 2 steps, so 4 + 4 = 8.
                int levelcount = selectStage / 5 * int.Parse(DataBase.Instance.gamedataList["infinity_addmonster"]);
                count += levelcount;

                // Only the entry whose index equals special_num gets the special label, text 1550
                // + special_type − 1. special_type 5 also doubles its count, so 8 becomes 16.
                if (DataBase.Instance.infinity_stagelist[_stage + "_" + infinitytype].special_num == k)
                {
                    tempObj.transform.Find("label_special").GetComponent<UILabel>().text = Language.Instance.GetText(1550 + (DataBase.Instance.infinity_stagelist[_stage + "_" + infinitytype].special_type - 1));
                    tempObj.transform.Find("label_special").GetComponent<UILabel>().MakePixelPerfect();
                    if (DataBase.Instance.infinity_stagelist[_stage + "_" + infinitytype].special_type == 5)
                    {
                        count *= 2;
                    }
                }
                else
                {
                    tempObj.transform.Find("label_special").GetComponent<UILabel>().text = string.Empty;
                }
                // The count is keyed by monster number. Two listed monsters with the same number
                // make Add throw ArgumentException.
                tempMonCount.Add(DataBase.Instance.monNumber["monster_" + str.Substring(8)], count);


                switch (DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_30"].elemental)
                {
                    case "air":
                        tempMonEelemental["air"] += 1;
                        break;
                    case "fire":
                        tempMonEelemental["fire"] += 1;
                        break;
                    case "earth":
                        tempMonEelemental["earth"] += 1;
                        break;
                    case "water":
                        tempMonEelemental["water"] += 1;
                        break;
                }

                temp_count = 0;

                // The key was added just above, so temp_count here always equals count.
                if (tempMonCount.ContainsKey(DataBase.Instance.monNumber["monster_" + str.Substring(8)]))
                {
                    temp_count = tempMonCount[DataBase.Instance.monNumber["monster_" + str.Substring(8)]];
                    tempObj.transform.Find("countlabel").GetComponent<UILabel>().text = "x" + count;
                }
                else
                {
                    tempObj.transform.Find("countlabel").GetComponent<UILabel>().text = "?";
                }



                // Infinity icons never show the boss badge, and the totals are not hidden for
                // bosses.
                tempObj.transform.Find("boss").gameObject.SetActive(false);

                float tempInfinityStat;
                // HP grows linearly with the stage: base × (1 + infinity_hp × (stage − 1)). With a
                // base of 1000, infinity_hp 0.1 and stage 11, this gives 1000 + 1000 × 1.0 = 2000
                // for each spawn. InvariantCulture makes the parse read '.' as the decimal point
                // in every device locale.
                float value_hp = float.Parse(DataBase.Instance.gamedataList["infinity_hp"], System.Globalization.CultureInfo.InvariantCulture);

                tempInfinityStat = DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_30"].hp;

                tempInfinityStat += tempInfinityStat * (value_hp * (selectStage - 1));


                // The scaled float is truncated to int before it is multiplied by the spawn count.
                monhp += (int)tempInfinityStat * temp_count;

                // Power uses the same linear formula with gamedata infinity_power.
                float value_power = float.Parse(DataBase.Instance.gamedataList["infinity_power"], System.Globalization.CultureInfo.InvariantCulture);

                tempInfinityStat = DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_30"].power;

                tempInfinityStat += tempInfinityStat * (value_power * (selectStage - 1));


                monpower += (int)tempInfinityStat * temp_count;

                // The row name always ends in "_30", so OpenMonsterInfo looks up the same level-30
                // stats it scales.
                tempObj.gameObject.name = "monster_" + str.Substring(8) + "_30";
                tempCount++;
            }


            // A zero total shows "?", as in the other modes.
            if (monhp == 0)
            {
                label_monster_hp.text = "?";
            }
            else
            {
                label_monster_hp.text = monhp.ToString();
            }
            if (monpower == 0)
            {
                label_monster_power.text = "?";
            }
            else
            {
                label_monster_power.text = monpower.ToString();
            }

            scroll_enemy.transform.parent.GetComponent<UIScrollView>().InvokeReset();

            tempCount = 0;

            ResetScrollPos();

            rewardIndex = 0;

            // The infinity reward is coins. At the saved "infinitystage" it shows firstresult with
            // rttype 1, and otherwise secondresult with rttype 2, which gives texts 880 and 881 in
            // CreateReward.
            if (int.Parse(SaveLoadManager.Instance.GetSaveData("infinitystage")) == selectStage)
            {
                CreateReward("infinitycoin", DataBase.Instance.infinity_seed[selectStage].firstresult, 1);
            }
            else
            {
                CreateReward("infinitycoin", DataBase.Instance.infinity_seed[selectStage].secondresult, 2);
            }


            maxele = 0;
            eleindex = 0;



            foreach (var pair in tempMonEelemental)
            {
                if (pair.Value > maxele)
                {
                    maxele = pair.Value;
                }
            }



            for (int j = 0; j < img_valueElement.Length; j++)
            {
                img_valueElement[j].enabled = false;
            }
            foreach (var pair in tempMonEelemental)
            {
                if (pair.Value == maxele)
                {
                    img_valueElement[eleindex].enabled = true;

                    img_valueElement[eleindex].spriteName = pair.Key;
                    eleindex += 1;
                }
            }
        }
        // Stage branch: the continue control starts visible and is then hidden below player level
        // 5, on the boss stage, and by the unlock checks further down.
        if (type == "stage")
        {
            obj_continue.SetActive(true);

            // Each hide check runs independently, so any one of them keeps obj_continue hidden.
            if (SaveLoadManager.Instance.GetPlayerLevel() < 5)
            {
                obj_continue.SetActive(false);
            }
            if (selectStage == Constants.BOSSSTAGE)
            {
                obj_continue.SetActive(false);
            }

            if (selectStage == Constants.BOSSSTAGE)
            {
                btnobj_sotang.SetActive(false);
            }

            if (selectStage == 1)
            {
                btn_left.SetActive(false);
            }
            else
            {
                btn_left.SetActive(true);
            }
            // The right arrow is hidden at MAX_STAGE, or when the next stage's flattened index is
            // past the furthest unlocked index.
            if (selectStage == Constants.MAX_STAGE)
            {
                btn_right.SetActive(false);
            }
            else
            {
                btn_right.SetActive(true);
                // Example: tema 2, stage 10 gives next = 11 + 60 = 71. A saved max of tema 2,
                // stage 10 gives 70, and since 70 < 71 the arrow is hidden.
                tempNextStage = selectStage + 1 + ((selectTema - 1) * 60);
                tempMaxStage = SaveLoadManager.Instance.GetMaxStage() + ((SaveLoadManager.Instance.GetMaxTema() - 1) * 60);
                if (tempMaxStage < tempNextStage)
                {
                    btn_right.SetActive(false);
                }
            }

            // myMaxStage is the furthest unlocked stage in the flattened form. It gates the story
            // button, sotang and continue.
            myMaxStage = ((SaveLoadManager.Instance.GetMaxTema() - 1) * 60) + SaveLoadManager.Instance.GetMaxStage();

            // The flattened index keys stageScoreList, itemResultList, stageMetaList and the
            // bundle asset "stage<realStage>".
            realStage = selectStage + ((selectTema - 1) * 60);

            // The story button shows only when the stage's story value is not "0" and the stage is
            // before the furthest unlocked one.
            btn_story.SetActive(true);
            if (DataBase.Instance.itemResultList[realStage + ""].story == "0")
            {
                btn_story.SetActive(false);
            }
            if (realStage >= myMaxStage)
            {
                btn_story.SetActive(false);
            }

            // The level text is "min~max" when the bounds differ, otherwise the single value.
            if (DataBase.Instance.stageScoreList[realStage].level_min != DataBase.Instance.stageScoreList[realStage].level_max)
            {
                label_stagelevel.text = DataBase.Instance.stageScoreList[realStage].level_min + "~" + DataBase.Instance.stageScoreList[realStage].level_max;
            }
            else
            {
                label_stagelevel.text = DataBase.Instance.stageScoreList[realStage].level_max + "";
            }


            exptext = 0;
            // The base experience is the stage score, cut when the stage's level_max is below the
            // player level: 3 or more below gives 70%, 2 below 80%, 1 below 90%, otherwise 100%.
            // For example, score 200 with level_max 10 and player level 12: 10 ≤ 9 fails, 10 ≤ 10
            // holds, so the result is 160.
            if (DataBase.Instance.stageScoreList[realStage].level_max <= SaveLoadManager.Instance.GetPlayerLevel() - 3)
            {
                exptext = (int)(DataBase.Instance.stageScoreList[realStage].score * 0.7f);
            }
            else if (DataBase.Instance.stageScoreList[realStage].level_max <= SaveLoadManager.Instance.GetPlayerLevel() - 2)
            {
                exptext = (int)(DataBase.Instance.stageScoreList[realStage].score * 0.8f);
            }
            else if (DataBase.Instance.stageScoreList[realStage].level_max <= SaveLoadManager.Instance.GetPlayerLevel() - 1)
            {
                exptext = (int)(DataBase.Instance.stageScoreList[realStage].score * 0.9f);
            }
            else
            {
                exptext = DataBase.Instance.stageScoreList[realStage].score;
            }

            // The bonuses compound, because each adds a fraction of the running total and
            // truncates. 160 with a guild bonus of 0.1 becomes 176, then a potion of 0.2 adds 35
            // (from 35.2) for 211, and the deco stat applies last.
            if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("adventureexpper"))
            {
                exptext += (int)(exptext * DataBase.Instance.FindGuileSkillValue("adventureexpper"));
            }
            if (SaveLoadManager.Instance.IsPotingIng("potionexp"))
            {
                exptext += (int)(exptext * DataBase.Instance.shop_potionList["exp"].value);
            }
            // The deco bonus applies with no condition; a stat of 0 leaves the value unchanged.
            exptext += (int)(exptext * SaveLoadManager.Instance.GetDecoStat("other_exp"));
            label_exp.text = exptext + "";

            // On the boss stage the label shows "<text 331> <boss_<tema>_count> /
            // <join_ingame_bossstage>", using the count that GetBossStage just stored.
            if (selectStage == Constants.BOSSSTAGE)
            {
                label_bosscount.enabled = true;
                label_bosscount.text = Language.Instance.GetText(331) + " " + SaveLoadManager.Instance.GetSaveData("boss_" + selectTema + "_count") + " / " + DataBase.Instance.gamedataList["join_ingame_bossstage"];
            }
            else
            {
                label_bosscount.enabled = false;
            }

            // The title is "<_title> - <stage within tema>", not the flattened index.
            label_title.text = _title + " - " + _stage;

            sprite_clover.enabled = true;

            sprite_clover.spriteName = "bigicon_clover";
            label_clover.enabled = true;
            label_clover.text = DataBase.Instance.stageScoreList[realStage].seed + "";

            Refresh();

            label_sotang.text = SaveLoadManager.Instance.GetProperty("sotang").ToString();
            label_sotang.MakePixelPerfect();

            // On the furthest unlocked stage, sotang and the continue control are hidden.
            if (myMaxStage == realStage)
            {
                btnobj_sotang.gameObject.SetActive(false);
                obj_continue.SetActive(false);
            }

            // They are also hidden when the next stage is past the unlock limit, using the indices
            // computed for the right arrow.
            if (tempMaxStage < tempNextStage)
            {
                btnobj_sotang.SetActive(false);
                obj_continue.SetActive(false);
            }

            cloverEffect.spriteName = "bigicon_clover";
            cloverEffectLabel.text = "-" + DataBase.Instance.stageScoreList[realStage].seed + "";

            int sindex = 0;

            // The meta count is looked up by the flattened index.
            metaNumStage = realStage;
            // If the stage bundle or this stage's asset is missing, the stage texts are loaded
            // through BackGround.LoadTexts("text_stage") and awaited before the asset is read.
            if (DataBase.Instance.bundle_stage == null || DataBase.Instance.bundle_stage.LoadAsset("stage" + realStage, typeof(TextAsset)) as TextAsset == null)
            {
                yield return BackGround.Instance.StartCoroutine(BackGround.Instance.LoadTexts("text_stage"));
            }
            textasset = DataBase.Instance.bundle_stage.LoadAsset("stage" + realStage, typeof(TextAsset)) as TextAsset;

            tempMonCount.Clear();

            // Spawns are counted by number, as in daily mode: each stageInfo entry adds one to its
            // number.
            foreach (var item in JObject.Parse(textasset.text)["root"]["stageInfo"].Children().ToList())
            {
                if (tempMonCount.ContainsKey(item["number"].ToString()))
                {
                    tempMonCount[item["number"].ToString()]++;
                }
                else
                {
                    tempMonCount.Add(item["number"].ToString(), 1);
                }
            }


            monhp = 0;
            monpower = 0;

            count_isboss = false;

            tempMonEelemental.Clear();
            tempMonEelemental.Add("air", 0);
            tempMonEelemental.Add("fire", 0);
            tempMonEelemental.Add("earth", 0);
            tempMonEelemental.Add("water", 0);

            // The stage meta entries are keyed "<realStage>_<k>", and each gives a monster name
            // and level.
            for (int k = 0; k < DataBase.Instance.stageMetaNums[metaNumStage]; k++)
            {
                str = DataBase.Instance.stageMetaList[realStage + "_" + k].name;

                // The same four names are skipped, with no icon and no totals.
                if (str == "monster_ghostbaby" || str == "monster_grave" || str == "monster_bomb" || str == "monster_cannon")
                {
                    continue;
                }
                tempObj = (GameObject)Instantiate(prefab_enemy);
                tempObj.transform.parent = scroll_enemy.transform;
                tempObj.transform.localScale = Vector3.one * 0.8f;
                tempObj.GetComponent<UIButtonMessage>().target = gameObject;
                // sindex counts only the shown icons, so they sit 70 units apart with no gaps.
                tempObj.transform.localPosition = new Vector3(sindex * 70, 0, 0);
                tempObj.transform.Find("img").GetComponent<UISprite>().atlas = MenuMng.GetAtlas("moniller" + DataBase.Instance.monsterInfoList["monster_" + str.Substring(8)].atlas);
                tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "mon_" + str.Substring(8);
                tempObj.transform.Find("img").transform.localScale = Vector3.one * 0.4f;
                tempObj.transform.Find("elemental").GetComponent<UISprite>().spriteName = DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_" + DataBase.Instance.stageMetaList[realStage + "_" + k].monsterlevel].elemental;
                tempObj.transform.Find("label_special").GetComponent<UILabel>().text = string.Empty;

                switch (DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_" + DataBase.Instance.stageMetaList[realStage + "_" + k].monsterlevel].elemental)
                {
                    case "air":
                        tempMonEelemental["air"] += 1;
                        break;
                    case "fire":
                        tempMonEelemental["fire"] += 1;
                        break;
                    case "earth":
                        tempMonEelemental["earth"] += 1;
                        break;
                    case "water":
                        tempMonEelemental["water"] += 1;
                        break;
                }

                temp_count = 0;

                // A monster that is listed but absent from the stage file shows "?" and adds
                // nothing to the totals.
                if (tempMonCount.ContainsKey(DataBase.Instance.monNumber["monster_" + str.Substring(8)]))
                {
                    temp_count = tempMonCount[DataBase.Instance.monNumber["monster_" + str.Substring(8)]];
                    tempObj.transform.Find("countlabel").GetComponent<UILabel>().text = "x" + tempMonCount[DataBase.Instance.monNumber["monster_" + str.Substring(8)]];
                }
                else
                {
                    tempObj.transform.Find("countlabel").GetComponent<UILabel>().text = "?";
                }


                // The boss badge is set per icon. In this mode the totals below are shown
                // regardless of bosses.
                if (str.Contains("monster_boss"))
                {
                    count_isboss = true;
                    tempObj.transform.Find("boss").gameObject.SetActive(true);
                }
                else
                {
                    tempObj.transform.Find("boss").gameObject.SetActive(false);
                }
                // The stat times the spawn count is added, with the cast applied to the stat
                // first.
                monhp += (int)DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_" + DataBase.Instance.stageMetaList[realStage + "_" + k].monsterlevel].hp * temp_count;
                monpower += (int)DataBase.Instance.monsterStatList["monster_" + str.Substring(8) + "_" + DataBase.Instance.stageMetaList[realStage + "_" + k].monsterlevel].power * temp_count;

                // The row name "<name>_<level>" is the key that OpenMonsterInfo reads back.
                tempObj.gameObject.name = str + "_" + DataBase.Instance.stageMetaList[realStage + "_" + k].monsterlevel;
                sindex++;
            }


            // Zero totals show "?" instead of 0.
            if (monhp == 0)
            {
                label_monster_hp.text = "?";
            }
            else
            {
                label_monster_hp.text = monhp.ToString();
            }
            if (monpower == 0)
            {
                label_monster_power.text = "?";
            }
            else
            {
                label_monster_power.text = monpower.ToString();
            }

            sindex = 0;

            ResetScrollPos();

            rewardIndex = 0;

            // Fixed rewards use the same "name_count" form, with "x" meaning empty, and show as
            // "100%".
            if (DataBase.Instance.itemResultList[realStage + ""].fix1 != "x")
            {
                tempstr = DataBase.Instance.itemResultList[realStage + ""].fix1.Split('_');
                CreateReward(tempstr[0], int.Parse(tempstr[1]));
            }
            if (DataBase.Instance.itemResultList[realStage + ""].fix2 != "x")
            {
                tempstr = DataBase.Instance.itemResultList[realStage + ""].fix2.Split('_');
                CreateReward(tempstr[0], int.Parse(tempstr[1]));
            }
            if (DataBase.Instance.itemResultList[realStage + ""].fix3 != "x")
            {
                tempstr = DataBase.Instance.itemResultList[realStage + ""].fix3.Split('_');
                CreateReward(tempstr[0], int.Parse(tempstr[1]));
            }

            // Random-table names are collected without duplicates and are created in the tail with
            // no count.
            if (!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage + ""].per60[0].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.itemResultList[realStage + ""].per60[0].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage + ""].per60[1].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.itemResultList[realStage + ""].per60[1].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage + ""].per60[2].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.itemResultList[realStage + ""].per60[2].Split('_')[0], 0);
            }

            if (!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage + ""].per30[0].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.itemResultList[realStage + ""].per30[0].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage + ""].per30[1].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.itemResultList[realStage + ""].per30[1].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage + ""].per30[2].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.itemResultList[realStage + ""].per30[2].Split('_')[0], 0);
            }

            if (!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage + ""].per10[0].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.itemResultList[realStage + ""].per10[0].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage + ""].per10[1].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.itemResultList[realStage + ""].per10[1].Split('_')[0], 0);
            }
            if (!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage + ""].per10[2].Split('_')[0]))
            {
                itemNameList.Add(DataBase.Instance.itemResultList[realStage + ""].per10[2].Split('_')[0], 0);
            }

            // Stage builds end by checking the repeat-run stop conditions, as daily builds do.
            Continue();
        }


        // Shared tail for every mode. With no shown monsters all four counts are 0, so maxele
        // stays 0 and all four element icons are enabled.
        maxele = 0;
        eleindex = 0;


        foreach (var pair in tempMonEelemental)
        {
            if (pair.Value > maxele)
            {
                maxele = pair.Value;
            }
        }

        // Every slot is disabled first, so icons from the previous stage never stay visible.
        for (int j = 0; j < img_valueElement.Length; j++)
        {
            img_valueElement[j].enabled = false;
        }
        // eleindex advances only on matches, so the highlighted elements fill slots from 0.
        foreach (var pair in tempMonEelemental)
        {
            if (pair.Value == maxele)
            {
                img_valueElement[eleindex].enabled = true;

                img_valueElement[eleindex].spriteName = pair.Key;
                eleindex += 1;
            }
        }

        // Random-reward icons follow the fixed ones, with count 0, so neither chance nor count is
        // shown. A table slot named "x" is skipped.
        foreach (KeyValuePair<string, int> reward in itemNameList)
        {
            if (reward.Key != "x")
            {
                CreateReward(reward.Key, reward.Value);
            }
        }

        // The scroll views are reset again after all rows are added.
        ResetScrollPos();

        // Only now is the popup moved on screen, after any server waits, on both fresh openings
        // and rebuilds.
        transform.localPosition = Constants.SCREEN_HALF;

        // Registers the popup with MenuMng only on the first build since the last Close, so paging
        // with the arrows does not register it again.
        if (isFirstInit)
        {
            isFirstInit = false;
            MenuMng.AddPopup(gameObject);
        }
    }

    /// <summary>
    /// Runs after daily and stage builds. During a repeat run it calls ClickContinuePause and
    /// StartContinueResult when any enabled stop condition holds: an earlier loss with
    /// continue_lose (which clears beforelose), food or gold at the storage maximum, items at
    /// capacity, or too little clover or daily_count for the cost. The conditions are checked
    /// independently. The check mark is then synced, and AutoStart is scheduled 0.5 s later while
    /// GetContinueLife still reports true.
    /// </summary>
    void Continue()
    {
        if (CommonValue.Instance.GetContinueLife())
        {
            // The loss condition applies only once for each recorded loss, because beforelose is
            // cleared when it fires.
            if (CommonValue.Instance.continue_lose)
            {
                if (CommonValue.Instance.beforelose)
                {
                    MenuMng.ClickContinuePause();
                    MenuMng.StartContinueResult();
                    CommonValue.Instance.beforelose = false;
                }
            }

            // Each storage condition is tested only when its own continue flag is set.
            if (CommonValue.Instance.continue_food)
            {
                if (SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood())
                {
                    MenuMng.ClickContinuePause();
                    MenuMng.StartContinueResult();
                }
            }

            if (CommonValue.Instance.continue_gold)
            {
                if (SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold())
                {
                    MenuMng.ClickContinuePause();
                    MenuMng.StartContinueResult();
                }
            }

            if (CommonValue.Instance.continue_item)
            {
                if (SaveLoadManager.Instance.GetItemCount() >= SaveLoadManager.Instance.GetItemStorage())
                {
                    MenuMng.ClickContinuePause();
                    MenuMng.StartContinueResult();
                }
            }

            // Cost checks depend on the mode: clover against stageScoreList[realStage].seed, and
            // daily_count against weekStageInfo[stagestr2].seed.
            if (DataBase.Instance.selectstage == "stage")
            {
                if (int.Parse(SaveLoadManager.Instance.GetSaveData("clover")) < DataBase.Instance.stageScoreList[realStage].seed)
                {
                    MenuMng.ClickContinuePause();
                    MenuMng.StartContinueResult();
                }
            }
            if (DataBase.Instance.selectstage == "daily")
            {
                if (int.Parse(SaveLoadManager.Instance.GetSaveData("daily_count")) < DataBase.Instance.weekStageInfo[stagestr2].seed)
                {
                    MenuMng.ClickContinuePause();
                    MenuMng.StartContinueResult();
                }
            }
        }

        // GetContinueLife is read again after the stop calls, so the check mark follows the state
        // they leave.
        if (CommonValue.Instance.GetContinueLife())
        {
            continue_check.SetActive(true);
        }
        else
        {
            continue_check.SetActive(false);
        }

        // Invoke calls AutoStart by name. OpenContinue, GameStart_Stage and CancelInveke cancel it
        // with CancelInvoke("AutoStart").
        if (CommonValue.Instance.GetContinueLife())
        {
            Invoke("AutoStart", 0.5f);
        }
    }

    /// <summary>
    /// Holds the x slot of the next reward icon. It is reset to 0 before each mode's rewards and
    /// advanced in CreateReward.
    /// </summary>
    int rewardIndex = 0;

    /// <summary>
    /// Adds one reward icon at x = rewardIndex × 70, named after itemname so that OpenItemInfo can
    /// read the name back. Names containing "r*|" are runes whose '|' split gives the runeInfoList
    /// key at index 2. Fixed resource names get their big icons. Any other name must be numeric.
    /// </summary>
    void CreateReward(string itemname, int count = 0, int rttype = 0)
    {
        tempObj = (GameObject)Instantiate(prefab_reward);
        tempObj.name = itemname;
        tempObj.transform.parent = scroll_reward.transform;
        tempObj.transform.localScale = Vector3.one * 0.8f;
        tempObj.transform.localPosition = new Vector3(rewardIndex * 70, 0, 0);
        tempObj.transform.GetComponent<UIButtonMessage>().target = gameObject;

        // A rune sets isRune and shows the stone sprite "stone_<type>_<grade>" at half scale.
        if (itemname.Contains("r*|"))
        {
            isRune = true;
            tempstr = itemname.Split('|');
            tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "stone_" + DataBase.Instance.runeInfoList[tempstr[2]].type + "_" + DataBase.Instance.runeInfoList[tempstr[2]].grade;
            tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
            tempObj.transform.Find("img").localScale = Vector3.one * 0.5f;
        }
        else if (itemname == "darksoul")
        {
            tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_darksoul";
            tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
            tempObj.transform.Find("img").localScale = Vector3.one * 0.8f;
        }
        else if (itemname == "gold")
        {
            tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_gold";
            tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
            tempObj.transform.Find("img").localScale = Vector3.one * 0.8f;
        }
        else if (itemname == "food")
        {
            tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_food";
            tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
            tempObj.transform.Find("img").localScale = Vector3.one * 0.8f;
        }
        else if (itemname == "cash")
        {
            tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_cash";
            tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
            tempObj.transform.Find("img").localScale = Vector3.one * 0.8f;
        }
        else if (itemname == "infinitycoin")
        {
            tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_infinitycoin";
            tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
            tempObj.transform.Find("img").localScale = Vector3.one * 0.8f;
        }
        else
        {
            // Numeric ids below 4 show a character piece from NAMELIST_CHAR, so "2" uses
            // NAMELIST_CHAR[2]. Higher ids use the number itself as the sprite name. A name that
            // is not a number throws FormatException.
            if (int.Parse(itemname) < 4)
            {
                tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "piece_" + Constants.NAMELIST_CHAR[int.Parse(itemname)];
            }
            else
            {
                tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = itemname;
            }
            tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
            tempObj.transform.Find("img").localScale = Vector3.one * 0.5f;
        }

        // A count of 0 hides both the chance label and the count. Otherwise rttype 0 shows "100%",
        // and rttypes 1 and 2 show texts 880 and 881.
        if (count == 0)
        {
            tempObj.transform.Find("Label").gameObject.SetActive(false);
            tempObj.transform.Find("countlabel").gameObject.SetActive(false);
        }
        else
        {
            // The rttype checks are separate ifs. Any rttype other than 0, 1 or 2 leaves the
            // prefab's Label text unchanged.
            if (rttype == 0)
            {
                tempObj.transform.Find("Label").GetComponent<UILabel>().text = "100%";
            }
            if (rttype == 1)
            {
                tempObj.transform.Find("Label").GetComponent<UILabel>().text = Language.Instance.GetText(880);
            }
            if (rttype == 2)
            {
                tempObj.transform.Find("Label").GetComponent<UILabel>().text = Language.Instance.GetText(881);
            }

            tempObj.transform.Find("countlabel").GetComponent<UILabel>().text = "x " + count;
        }
        // The counter advances for every call, so the icons never overlap.
        rewardIndex++;
    }

    /// <summary>
    /// Restores both scroll panels to the positions and clip offsets captured in Start. The Vector3
    /// fields are converted implicitly to the panels' Vector2 clipOffset.
    /// </summary>
    void ResetScrollPos()
    {
        scroll_enemy.transform.parent.localPosition = enemyOffsetPos;
        scroll_reward.transform.parent.localPosition = rewardOffsetPos;
        scroll_enemy.transform.parent.GetComponent<UIPanel>().clipOffset = enemyOffsetScroll;
        scroll_reward.transform.parent.GetComponent<UIPanel>().clipOffset = rewardOffsetScroll;
    }

    /// <summary>
    /// These values are recorded once in Start and only read afterwards, by ResetScrollPos.
    /// </summary>
    Vector3 enemyOffsetPos;
    Vector3 enemyOffsetScroll;
    Vector3 rewardOffsetPos;
    Vector3 rewardOffsetScroll;

    /// <summary>
    /// Fills the shared view window for a tapped enemy icon, or for the first enemy row when g is
    /// null. The row name "monster_&lt;name&gt;_&lt;level&gt;" is split on '_', giving the short
    /// name in tempstr[1], and the whole name is the monsterStatList key. In infinity mode the
    /// shown HP and power use the RealStageSet formula, and attack speed and defences change with
    /// each full 10 stages.
    /// </summary>
    public void OpenMonsterInfo(GameObject g)
    {
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
        // A null g falls back to child 0 of the enemy grid, which throws when the grid has no
        // children.
        if (g == null)
        {
            g = scroll_enemy.transform.GetChild(0).gameObject;
        }
        // The split assumes exactly one '_' inside the short name's place. "monster_abc_30" gives
        // "monster", "abc" and "30".
        tempstr = g.name.Split('_');
        MenuMng.mng_viewwindow.Init();
        MenuMng.mng_viewwindow.DisableBBS();
        MenuMng.mng_viewwindow.SetViewType("info");
        MenuMng.mng_viewwindow.SetBigImg("moniller" + DataBase.Instance.monsterInfoList["monster_" + tempstr[1]].atlas, "mon_" + tempstr[1]);
        MenuMng.mng_viewwindow.SetSmallIcon("iller", DataBase.Instance.monsterStatList[g.name].elemental);
        MenuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("monsterInfo_title", "monster_" + tempstr[1]));
        MenuMng.mng_viewwindow.SetInfo("scroll", DataBase.Instance.GetText("monsterInfo_story", "monster_" + tempstr[1]));


        MenuMng.mng_viewwindow.SetInfoIcon(0, "infoicon_hp");
        MenuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(1231));

        // HP shows the single-monster stat, scaled in infinity mode by the same linear formula
        // used for the totals.
        float finalinfinity = DataBase.Instance.monsterStatList[g.name].hp;
        if (DataBase.Instance.selectstage == "infinity")
        {
            float value_hp = float.Parse(DataBase.Instance.gamedataList["infinity_hp"], System.Globalization.CultureInfo.InvariantCulture);
            if (DataBase.Instance.selectstage == "infinity")
            {
                finalinfinity += finalinfinity * (value_hp * (selectStage - 1));
            }
        }
        MenuMng.mng_viewwindow.SetInfoValue(0, finalinfinity.ToString());

        // An attacktype of "p" selects the power icon and text 1200, and any other value selects
        // the mpower icon and text 1219.
        if (DataBase.Instance.monsterInfoList["monster_" + tempstr[1]].attacktype == "p")
        {
            MenuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_power");
            MenuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(1200));
        }
        else
        {
            MenuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_mpower");
            MenuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(1219));
        }
        finalinfinity = DataBase.Instance.monsterStatList[g.name].power;
        if (DataBase.Instance.selectstage == "infinity")
        {
            float value_power = float.Parse(DataBase.Instance.gamedataList["infinity_power"], System.Globalization.CultureInfo.InvariantCulture);
            if (DataBase.Instance.selectstage == "infinity")
            {
                finalinfinity += finalinfinity * (value_power * (selectStage - 1));
            }
        }
        MenuMng.mng_viewwindow.SetInfoValue(1, finalinfinity.ToString());


        MenuMng.mng_viewwindow.SetInfoIcon(2, "infoicon_attackspeed");
        MenuMng.mng_viewwindow.SetInfoTitle(2, Language.Instance.GetText(1203));
        // In infinity mode attack speed drops by infinity_attackspeed × (selectStage / 10), capped
        // at monster_maxattackspeed. The result is floored at 0.5 in every mode. For example, a
        // base of 2.0 with a step of 0.1 at stage 35 gives 3 × 0.1 = 0.3, so 1.7.
        float tempspeed = DataBase.Instance.monsterStatList[g.name].attackspeed;
        if (DataBase.Instance.selectstage == "infinity")
        {
            float infinity_up_hp = float.Parse(DataBase.Instance.gamedataList["infinity_attackspeed"], System.Globalization.CultureInfo.InvariantCulture);

            // Integer division: stages 1 to 9 give 0, so no change applies before stage 10.
            infinity_up_hp *= (selectStage / 10);

            if (infinity_up_hp > float.Parse(DataBase.Instance.gamedataList["monster_maxattackspeed"]))
            {
                infinity_up_hp = float.Parse(DataBase.Instance.gamedataList["monster_maxattackspeed"]);
            }
            tempspeed -= infinity_up_hp;
            
        }
        // The 0.5 floor applies in every mode, including a base value that is already below 0.5.
        if (tempspeed < 0.5f)
        {
            tempspeed = 0.5f;
        }
        MenuMng.mng_viewwindow.SetInfoValue(2, tempspeed.ToString());


        MenuMng.mng_viewwindow.SetInfoIcon(3, "infoicon_physhield");
        MenuMng.mng_viewwindow.SetInfoTitle(3, Language.Instance.GetText(1204));
        // Physical defence adds infinity_def × (stage / 10) in infinity mode.
        float tempdef = DataBase.Instance.monsterStatList[g.name].def;
        if (DataBase.Instance.selectstage == "infinity")
        {
            float infinity_up_hp = float.Parse(DataBase.Instance.gamedataList["infinity_def"], System.Globalization.CultureInfo.InvariantCulture);

            infinity_up_hp *= (selectStage / 10);
           tempdef += infinity_up_hp;
        }
        // The cap at monster_maxdef applies in every mode.
        if (tempdef > float.Parse(DataBase.Instance.gamedataList["monster_maxdef"], System.Globalization.CultureInfo.InvariantCulture))
        {
            tempdef = float.Parse(DataBase.Instance.gamedataList["monster_maxdef"], System.Globalization.CultureInfo.InvariantCulture);
        }
        // The value is shown multiplied by 100, so 0.25 displays as "25".
        MenuMng.mng_viewwindow.SetInfoValue(3, (tempdef * 100f).ToString());


        MenuMng.mng_viewwindow.SetInfoIcon(4, "infoicon_magicshield");
        MenuMng.mng_viewwindow.SetInfoTitle(4, Language.Instance.GetText(1205));
        // Magic defence follows the same rule as physical defence, including the infinity_def step
        // and the monster_maxdef cap.
        float tempmdef = DataBase.Instance.monsterStatList[g.name].mdef;
        if (DataBase.Instance.selectstage == "infinity")
        {
            float infinity_up_hp = float.Parse(DataBase.Instance.gamedataList["infinity_def"], System.Globalization.CultureInfo.InvariantCulture);

            infinity_up_hp *= (selectStage / 10);
           tempmdef += infinity_up_hp;
        }
        if (tempmdef > float.Parse(DataBase.Instance.gamedataList["monster_maxdef"], System.Globalization.CultureInfo.InvariantCulture))
        {
            tempmdef = float.Parse(DataBase.Instance.gamedataList["monster_maxdef"], System.Globalization.CultureInfo.InvariantCulture);
        }
        MenuMng.mng_viewwindow.SetInfoValue(4, (tempmdef * 100f).ToString());

        // Range and move speed are shown unscaled in every mode.
        MenuMng.mng_viewwindow.SetInfoIcon(5, "infoicon_attackrange");
        MenuMng.mng_viewwindow.SetInfoTitle(5, Language.Instance.GetText(1201));
        MenuMng.mng_viewwindow.SetInfoValue(5, DataBase.Instance.monsterStatList[g.name].round.ToString());


        MenuMng.mng_viewwindow.SetInfoIcon(6, "infoicon_movespeed");
        MenuMng.mng_viewwindow.SetInfoTitle(6, Language.Instance.GetText(1202));
        MenuMng.mng_viewwindow.SetInfoValue(6, DataBase.Instance.monsterStatList[g.name].movespeed.ToString());

        // skillViewName stays set for ViewMonsterSkill. The skill rows appear only when
        // monSkillTextList has an entry for this monster.
        skillViewName = "monster_" + tempstr[1];
        if (DataBase.Instance.monSkillTextList.ContainsKey(skillViewName))
        {
            bool useskill1 = false;
            bool useskill2 = false;
            bool useskill3 = false;
            // Each skill name that is not "x" fills info row 7, 8 or 9, and binds the next button
            // index, counting up from 0 over the present skills, to ViewMonsterSkill.
            int skillbtnindex = 0;
            if (DataBase.Instance.monSkillTextList["monster_" + tempstr[1]].name1 != "x")
            {
                useskill1 = true;
                MenuMng.mng_viewwindow.SetInfoIcon(7, "infoicon_skill");
                MenuMng.mng_viewwindow.SetInfoTitle(7, Language.Instance.GetText(1238));
                MenuMng.mng_viewwindow.SetInfoValue(7, DataBase.Instance.monSkillTextList["monster_" + tempstr[1]].name1);
                MenuMng.mng_viewwindow.SetSkillBtnInfo(skillbtnindex, 7, gameObject, "ViewMonsterSkill");
                skillbtnindex++;
            }
            if (DataBase.Instance.monSkillTextList["monster_" + tempstr[1]].name2 != "x")
            {
                useskill2 = true;
                MenuMng.mng_viewwindow.SetInfoIcon(8, "infoicon_skill");
                MenuMng.mng_viewwindow.SetInfoTitle(8, Language.Instance.GetText(1238));
                MenuMng.mng_viewwindow.SetInfoValue(8, DataBase.Instance.monSkillTextList["monster_" + tempstr[1]].name2);
                MenuMng.mng_viewwindow.SetSkillBtnInfo(skillbtnindex, 8, gameObject, "ViewMonsterSkill");
                skillbtnindex++;
            }
            if (DataBase.Instance.monSkillTextList["monster_" + tempstr[1]].name3 != "x")
            {
                useskill3 = true;
                MenuMng.mng_viewwindow.SetInfoIcon(9, "infoicon_skill");
                MenuMng.mng_viewwindow.SetInfoTitle(9, Language.Instance.GetText(1238));
                MenuMng.mng_viewwindow.SetInfoValue(9, DataBase.Instance.monSkillTextList["monster_" + tempstr[1]].name3);
                MenuMng.mng_viewwindow.SetSkillBtnInfo(skillbtnindex, 9, gameObject, "ViewMonsterSkill");
                skillbtnindex++;
            }
            MenuMng.mng_viewwindow.SetSkillBtn(useskill1, useskill2, useskill3);
        }
    }
    /// <summary>
    /// Callback from the view window's skill buttons. The button name skillbtn_0, skillbtn_1 or
    /// skillbtn_2 selects info1, info2 or info3 of the monster last opened, through skillViewName.
    /// </summary>
    void ViewMonsterSkill(GameObject g)
    {
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
        if (g.name == "skillbtn_0")
        {
            MenuMng.mng_viewwindow.SetSkillInfo(0, DataBase.Instance.monSkillTextList[skillViewName].info1);
        }
        else if (g.name == "skillbtn_1")
        {
            MenuMng.mng_viewwindow.SetSkillInfo(1, DataBase.Instance.monSkillTextList[skillViewName].info2);
        }
        else if (g.name == "skillbtn_2")
        {
            MenuMng.mng_viewwindow.SetSkillInfo(2, DataBase.Instance.monSkillTextList[skillViewName].info3);
        }
    }

    /// <summary>
    /// Resource rewards (gold, food, darksoul, infinitycoin and cash) open nothing. Rune names show
    /// the rune's icon, title, text, grade row and up to four attribute rows. Other names are
    /// numeric item ids handled as in CreateReward.
    /// </summary>
    public void OpenItemInfo(GameObject g)
    {
        if (g.name == "gold" || g.name == "food" || g.name == "darksoul" || g.name == "infinitycoin" || g.name == "cash")
        {
            return;
        }
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
        MenuMng.mng_viewwindow.Init();
        MenuMng.mng_viewwindow.DisableBBS();
        MenuMng.mng_viewwindow.SetViewType("info");

        // A null g is replaced by child 0 of the reward grid.
        if (g == null)
        {
            g = scroll_reward.transform.GetChild(0).gameObject;
        }

        // In the rune form, tempstr[1] picks the small "sol_" icon and tempstr[2] is the
        // runeInfoList key.
        if (g.name.Contains("r*|"))
        {
            tempstr = g.name.Split('|');

            MenuMng.mng_viewwindow.SetSmallIcon("bigicon", "sol_" + tempstr[1]);

            MenuMng.mng_viewwindow.SetBigImg("bigicon", "stone_" + DataBase.Instance.runeInfoList[tempstr[2]].type + "_" + DataBase.Instance.runeInfoList[tempstr[2]].grade);
            MenuMng.mng_viewwindow.SetTitle(DataBase.Instance.runeInfoList[tempstr[2]].runename);
            MenuMng.mng_viewwindow.SetInfo("center", DataBase.Instance.GetRuneInfoText(tempstr[2], "info"));


            // Row 0 always shows the grade, so the attribute rows start at index 1 and are packed
            // by infoindex, skipping addtype "x".
            infoindex = 0;
            tempval[0] = DataBase.Instance.runeInfoList[tempstr[2]].attrivalue[0];
            tempval[1] = DataBase.Instance.runeInfoList[tempstr[2]].attrivalue[1];
            tempval[2] = DataBase.Instance.runeInfoList[tempstr[2]].attrivalue[2];
            tempval[3] = DataBase.Instance.runeInfoList[tempstr[2]].attrivalue[3];

            MenuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(1209));
            MenuMng.mng_viewwindow.SetInfoIcon(0, "infoicon_grade");
            MenuMng.mng_viewwindow.SetInfoValue(0, CommonValue.Instance.GetRuneText("grade", 1), CommonValue.Instance.GetRuneColor(1));
            infoindex = 1;
            // An atspeed_p value is negated in the local copy before display, and the stored rune
            // data stays unchanged.
            if (DataBase.Instance.runeInfoList[tempstr[2]].addtype[0] != "x")
            {
                if (DataBase.Instance.runeInfoList[tempstr[2]].addtype[0] == "atspeed_p")
                {
                    tempval[0] *= -1;
                }
                SetAbility(infoindex, DataBase.Instance.runeInfoList[tempstr[2]].addtype[0], tempval[0]);
                infoindex++;
            }
            if (DataBase.Instance.runeInfoList[tempstr[2]].addtype[1] != "x")
            {
                if (DataBase.Instance.runeInfoList[tempstr[2]].addtype[1] == "atspeed_p")
                {
                    tempval[1] *= -1;
                }
                SetAbility(infoindex, DataBase.Instance.runeInfoList[tempstr[2]].addtype[1], tempval[1]);
                infoindex++;
            }
            if (DataBase.Instance.runeInfoList[tempstr[2]].addtype[2] != "x")
            {
                if (DataBase.Instance.runeInfoList[tempstr[2]].addtype[2] == "atspeed_p")
                {
                    tempval[2] *= -1;
                }
                SetAbility(infoindex, DataBase.Instance.runeInfoList[tempstr[2]].addtype[2], tempval[2]);
                infoindex++;
            }
            if (DataBase.Instance.runeInfoList[tempstr[2]].addtype[3] != "x")
            {
                if (DataBase.Instance.runeInfoList[tempstr[2]].addtype[3] == "atspeed_p")
                {
                    tempval[3] *= -1;
                }
                SetAbility(infoindex, DataBase.Instance.runeInfoList[tempstr[2]].addtype[3], tempval[3]);
                infoindex++;
            }
        }
        else
        {
            // Ids below 4 show a character piece, and other ids use the number itself as the
            // big-image sprite, matching CreateReward.
            if (int.Parse(g.name) < 4)
            {
                MenuMng.mng_viewwindow.SetBigImg("bigicon", "piece_" + Constants.NAMELIST_CHAR[int.Parse(g.name)]);
            }
            else
            {
                MenuMng.mng_viewwindow.SetBigImg("bigicon", g.name);
            }
            MenuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("itemInfo", g.name));
            MenuMng.mng_viewwindow.SetInfo("center", DataBase.Instance.GetText("itemInfo_info", g.name));
        }
    }

    /// <summary>
    /// Fills one info row for a rune attribute with the title, icon (variant "p") and formatted
    /// value, taken from the DataBase rune view helpers.
    /// </summary>
    void SetAbility(int _index, string _runeattrtype, float _val)
    {
        MenuMng.mng_viewwindow.SetInfoTitle(_index, DataBase.Instance.GetViewTitle_Rune(_runeattrtype));
        MenuMng.mng_viewwindow.SetInfoIcon(_index, DataBase.Instance.GetViewInfo_Rune(_runeattrtype, "p"));
        MenuMng.mng_viewwindow.SetInfoValue(_index, DataBase.Instance.GetViewValue_Rune(_runeattrtype, _val));
    }

    /// <summary>
    /// Popup callback set up by GameStart_Stage_Real. It sends the purchase for selectTema with the
    /// cashcount chosen there, and passes FinishBuyBoss as the completion callback.
    /// </summary>
    void BuyBossStage()
    {
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
        SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyStage("stage", selectTema, cashcount, FinishBuyBoss));
    }
    /// <summary>
    /// Closes the popup and sets the local boss count to the full join_ingame_bossstage, then
    /// redraws the label in the same format as RealStageSet.
    /// </summary>
    void FinishBuyBoss()
    {
        MenuMng.ClosePopupWindow(true);
        SaveLoadManager.Instance.SetSaveData("boss_" + selectTema + "_count", DataBase.Instance.gamedataList["join_ingame_bossstage"]);
        label_bosscount.text = Language.Instance.GetText(331) + " " + SaveLoadManager.Instance.GetSaveData("boss_" + selectTema + "_count") + " / " + DataBase.Instance.gamedataList["join_ingame_bossstage"];
    }
    /// <summary>
    /// Invoked by name 0.5 s after Continue during a repeat run. It skips the storage warnings of
    /// GameStart_Stage.
    /// </summary>
    void AutoStart()
    {
        GameStart_Stage_Real();
    }

    /// <summary>
    /// Start button handler. In a daily or stage repeat run it cancels the pending AutoStart and
    /// starts at once, so only one start is sent. Otherwise it warns when item, gold or food
    /// storage is missing or full, listing each in a popup whose confirm calls
    /// GameStart_Stage_Real. With no warnings it starts directly.
    /// </summary>
    void GameStart_Stage()
    {
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);

        // Infinity skips this shortcut and always goes through the storage checks.
        if (DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "stage")
        {
            if (CommonValue.Instance.GetContinueLife())
            {
                CancelInvoke("AutoStart");
                GameStart_Stage_Real();
                return;
            }
        }

        // isp collects any warning, and ptext joins the matching localized names separated by
        // spaces.
        bool isp = false;
        string ptext = " ";
        // Item storage counts as missing when no itemstorage building exists, and as full when the
        // item count reaches capacity.
        if (SaveLoadManager.Instance.GetBuildingCount("itemstorage", true) == 0
            || SaveLoadManager.Instance.GetItemCount() >= SaveLoadManager.Instance.GetItemStorage()
            )
        {
            isp = true;
            ptext += Language.Instance.GetText(879) + " ";
        }
        if (SaveLoadManager.Instance.GetBuildIndexs("goldstorage") == string.Empty
            || SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold()
            )
        {
            isp = true;
            ptext += Language.Instance.GetText(339) + " ";
        }
        if (SaveLoadManager.Instance.GetBuildIndexs("foodstorage") == string.Empty
            || SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood()
            )
        {
            isp = true;
            ptext += Language.Instance.GetText(340) + " ";
        }
        // The popup's confirm callback is "GameStart_Stage_Real", called by name on this
        // GameObject.
        if (isp)
        {
            MenuMng.OpenPopupWindow(Language.Instance.GetText(349) + "\n\n" + ptext, Language.Instance.GetText(450), gameObject, "GameStart_Stage_Real");
        }
        else
        {
            GameStart_Stage_Real();
        }
    }


    /// <summary>
    /// These three popup callbacks close the popup, start the tutorial step given by the id string,
    /// and close this stage popup.
    /// </summary>
    void BuildItemStorage()
    {
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
        MenuMng.ClosePopupWindow(true);
        MenuMng.StartTuto("21");
        Close();
    }
    void BuildGoldStorage()
    {
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
        MenuMng.ClosePopupWindow(true);
        MenuMng.StartTuto("22");
        Close();
    }
    void BuildFoodStorage()
    {
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
        MenuMng.ClosePopupWindow(true);
        MenuMng.StartTuto("23");
        Close();
    }

    /// <summary>
    /// Final client-side cost checks before the server request. A daily stage without enough
    /// daily_count shows text 230. Otherwise the spend effect is moved under btn_start at y −35,
    /// and GameStart2 runs.
    /// </summary>
    void GameStart_Stage_Real()
    {
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
        // Any confirmation popup is closed first, because this method is also the confirm callback
        // of GameStart_Stage.
        MenuMng.ClosePopupWindow(false);
        if (DataBase.Instance.selectstage == "daily")
        {
            // The check is whether holdings minus cost fall below 0, so holdings equal to the cost
            // are enough: 5 − 5 = 0 passes.
            if (int.Parse(SaveLoadManager.Instance.GetSaveData("daily_count")) - DataBase.Instance.weekStageInfo[stagestr2].seed < 0)
            {
                MenuMng.ClickContinuePause();
                MenuMng.OpenPopupWindow(Language.Instance.GetText(230));
            }
            else
            {
                // The spend effect is reparented so that StartGameGoGo's y 35 position is relative
                // to the start button.
                cloverEffect.transform.parent = root_info.transform.Find("btn_start");
                cloverEffect.transform.localPosition = new Vector3(0, -35, 0);
                StartCoroutine("GameStart2");
            }
        }
        else if (DataBase.Instance.selectstage == "infinity")
        {
            // Infinity with too little clover calls MenuMng.OpenGoClover without pausing the
            // repeat run.
            if (int.Parse(SaveLoadManager.Instance.GetSaveData("clover")) - DataBase.Instance.infinity_seed[selectStage].seed < 0)
            {
                MenuMng.OpenGoClover();
            }
            else
            {
                StartCoroutine("GameStart2");

            }
        }
        else
        {
            // Stage mode with too little clover stops the repeat run, calls OpenGoClover, and
            // starts the result screen if one is pending.
            if (int.Parse(SaveLoadManager.Instance.GetSaveData("clover")) - DataBase.Instance.stageScoreList[realStage].seed < 0)
            {
                MenuMng.ClickContinuePause();
                MenuMng.OpenGoClover();
                if (CommonValue.Instance.GetContinueResult())
                {
                    MenuMng.StartContinueResult();
                }
            }
            else if (DataBase.Instance.selectstage == "stage" && selectStage == Constants.BOSSSTAGE && int.Parse(SaveLoadManager.Instance.GetSaveData("boss_" + selectTema + "_count")) <= 0)
            {
                // On the boss stage with no entries left, any pending repeat-run result is started
                // first.
                if (CommonValue.Instance.GetContinueResult())
                {
                    MenuMng.StartContinueResult();
                }

                // A purchase is offered only while boss_<tema>_cash is below buy_ingame_bossstage,
                // at a price from ingame_joinprice. For example, cash 1 with a limit of 3 offers
                // the purchase. Otherwise text 346 is shown.
                if (int.Parse(SaveLoadManager.Instance.GetSaveData("boss_" + selectTema + "_cash")) < int.Parse(DataBase.Instance.gamedataList["buy_ingame_bossstage"]))
                {
                    // The price is stored in a field because BuyBossStage, called later by the
                    // popup, sends it.
                    cashcount = int.Parse(DataBase.Instance.gamedataList["ingame_joinprice"]);
                    MenuMng.OpenPopupWindow(Language.Instance.GetText(336), gameObject, "BuyBossStage", "cash", cashcount);
                }
                else
                {
                    MenuMng.OpenPopupWindow(Language.Instance.GetText(346));
                }
            }
            else
            {
                StartCoroutine("GameStart2");
            }
        }
    }

    /// <summary>
    /// Friend start: the spend effect is moved under root_friend's btn_ok, then the same GameStart2
    /// request runs.
    /// </summary>
    void GameStart_Friend()
    {
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
        str = SaveLoadManager.Instance.GetSaveData("tutorial");

        cloverEffect.transform.parent = root_friend.transform.Find("btn_ok");
        cloverEffect.transform.localPosition = new Vector3(0, -35, 0);
        StartCoroutine("GameStart2");
    }

    /// <summary>
    /// Guard that lets only one start request run. GameStart2 sets it, and it is cleared by Init,
    /// by a transport error, and after the half-second wait in StartGameGoGo.
    /// </summary>
    bool gameStart = false;
    /// <summary>
    /// Sends the start request with the uid, session, tema, flattened realStage, mode, and
    /// MenuMng.conTime as an int. The replies "error", "nosession", "noboss", "noclover" and
    /// "nodailyskull" open popups, and any other reply is treated as JSON and passed to
    /// StartGameGoGo.
    /// </summary>
    IEnumerator GameStart2()
    {
        // A second start request made while one is pending stops here without sending.
        if (gameStart)
        {
            yield break;
        }
        gameStart = true;
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("session", DataBase.Instance.loginsession);
        form.AddField("tema", selectTema);
        form.AddField("stage", realStage);
        form.AddField("stagetype", DataBase.Instance.selectstage);
        // conTime is truncated to int before it is sent.
        form.AddField("contime", (int)MenuMng.conTime);
        BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("STAGESTART", 0);
                }
                else if (wwwtext == "nosession")
                {
                    BackGround.Instance.OpenErrorPopup(string.Empty, 2);
                }
                else if (wwwtext == "noboss")
                {
                    MenuMng.OpenPopupWindow(Language.Instance.GetText(346));
                }
                else if (wwwtext == "noclover")
                {
                    MenuMng.OpenGoClover();
                }
                else if (wwwtext == "nodailyskull")
                {
                    MenuMng.OpenPopupWindow(Language.Instance.GetText(230));
                }
                else
                {
                    // Started as a coroutine on this component, so the popup must stay active
                    // until the scene loads.
                    StartCoroutine(StartGameGoGo(wwwtext));
                }
            }
            else
            {
                // Only a transport error clears the guard here. The text replies above leave it
                // set.
                gameStart = false;
                BackGround.Instance.OpenErrorPopup("STAGESTART", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/startGame.php", "stageinfo_startgame", sv, true));
    }
    /// <summary>
    /// Parses the reply as string-to-string JSON. The optional "solidier" value is stored and the
    /// friend fields are cleared. For each mode the tema and stage are saved and "bunning_goldcart"
    /// is copied, and that key must exist or the lookup throws. The spend effect then plays for 0.5
    /// s before a scene loads.
    /// </summary>
    IEnumerator StartGameGoGo(string wwwtext)
    {

        CommonValue.Instance.SetContinueResult(false);
        // A reply that is not a flat JSON object of strings makes DeserializeObject throw, and no
        // scene loads.
        Dictionary<string, string> tempData = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);

        CommonValue.Instance.worldbattle_guildsolidier = string.Empty;
        // The guild soldier value is cleared first, so a reply without it does not keep the
        // previous battle's value.
        if (tempData.ContainsKey("solidier"))
        {
            CommonValue.Instance.worldbattle_guildsolidier = tempData["solidier"];
        }

        CommonValue.Instance.game_friendchar = string.Empty;
        CommonValue.Instance.game_friendpet0 = string.Empty;
        CommonValue.Instance.game_friendpet1 = string.Empty;


        // The mode decides which save slots record the stage being played. Infinity stores only
        // the stage number.
        if (DataBase.Instance.selectstage == "stage")
        {
            SaveLoadManager.Instance.SetNowTema(selectTema);
            SaveLoadManager.Instance.SetNowStage(selectStage);
            SaveLoadManager.Instance.SetSaveData("bunning_goldcart", tempData["bunning_goldcart"]);
        }
        else if (DataBase.Instance.selectstage == "daily")
        {
            SaveLoadManager.Instance.SetDailyTema(selectTema);
            SaveLoadManager.Instance.SetDailyStage(selectStage);
            SaveLoadManager.Instance.SetSaveData("bunning_goldcart", tempData["bunning_goldcart"]);
        }
        else if (DataBase.Instance.selectstage == "infinity")
        {
            SaveLoadManager.Instance.SetInfinityStage(selectStage);
            SaveLoadManager.Instance.SetSaveData("bunning_goldcart", tempData["bunning_goldcart"]);
        }

        // The effect is shown at y 35 under the start button chosen earlier, and Clover.Init runs
        // it.
        cloverEffect.gameObject.SetActive(true);
        cloverEffect.transform.localPosition = new Vector3(0, 35, 0);

        cloverEffect.gameObject.GetComponent<Clover>().Init();
        // The start guard is cleared only after this wait, so repeated taps during the effect send
        // nothing.
        yield return new WaitForSeconds(0.5f);
        gameStart = false;

        // On the furthest unlocked stage of the furthest tema, a story value of "stageopen" loads
        // MainStory as a first viewing instead of Game.
        if (DataBase.Instance.selectstage == "stage" && SaveLoadManager.Instance.GetMaxTema() == selectTema
                && SaveLoadManager.Instance.GetMaxStage() == selectStage)
        {
            if (DataBase.Instance.itemResultList[realStage + ""].story == "stageopen")
            {
                CommonValue.Instance.mainstory_replay = false;
                CommonValue.Instance.mainstory_type = DataBase.Instance.itemResultList[realStage + ""].story;
                CommonValue.Instance.mainstory_tema = selectTema;
                CommonValue.Instance.mainstory_stage = realStage;
                SceneManager.Instance.LoadScene("MainStory");
                yield break;
            }
        }
        SceneManager.Instance.LoadScene("Game");
    }

    /// <summary>
    /// Replays the stage story in stage mode when its value is not "0". It records tema and stage
    /// in nextInfoOpenTema and nextInfoOpenStage before loading MainStory.
    /// </summary>
    public void OpenStory()
    {
        if (DataBase.Instance.selectstage == "stage")
        {
            if (DataBase.Instance.itemResultList[realStage + ""].story != "0")
            {
                CommonValue.Instance.mainstory_replay = true;
                CommonValue.Instance.mainstory_type = DataBase.Instance.itemResultList[realStage + ""].story;
                CommonValue.Instance.mainstory_tema = selectTema;
                CommonValue.Instance.mainstory_stage = realStage;
                CommonValue.Instance.nextInfoOpenTema = selectTema;
                CommonValue.Instance.nextInfoOpenStage = selectStage;
                SceneManager.Instance.LoadScene("MainStory");
            }
        }
    }

    /// <summary>
    /// Public wrapper that cancels the pending AutoStart set by Continue.
    /// </summary>
    public void CancelInveke()
    {
        CancelInvoke("AutoStart");
    }
    /// <summary>
    /// Back handler. With the BBS open it only returns to the info panel. Otherwise it resets
    /// isFirstInit so the next opening registers again, pops the popup from MenuMng, stops the
    /// repeat run and deactivates the popup. Deactivation also stops this component's coroutines.
    /// </summary>
    public void Close()
    {
        AudioManager.Instance.Play(72, false, "effect", 1, -1, false, 0);
        // The first back press from the BBS returns to the info panel, and a second press closes
        // the popup.
        if (isBBS)
        {
            CloseBBS();
        }
        else
        {
            // isFirstInit is reset before PushPopup, keeping each AddPopup matched by one
            // PushPopup.
            isFirstInit = true;
            MenuMng.PushPopup(gameObject);
            MenuMng.ClosePopupWorldCheck(gameObject);
            MenuMng.ClickContinuePause();
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Opens sotang with the current mode, tema, stage and the experience computed in RealStageSet,
    /// which is 0 for modes that never set it.
    /// </summary>
    void GameStart_Sotang()
    {
        MenuMng.OpenSotang(DataBase.Instance.selectstage, selectTema, selectStage, exptext);
    }

    /// <summary>
    /// The BBS is unavailable in daily and infinity modes, which show text 334. Otherwise backPanel
    /// and root_info shrink to y −360 and a y scale of 0.1 over 0.1 s, and the root_info scale
    /// tween calls AniBBS when it finishes.
    /// </summary>
    void OpenBBS()
    {
        AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);

        // The mode check comes before any tween, so a refused open leaves the info panel
        // untouched.
        if (DataBase.Instance.selectstage == "daily" || DataBase.Instance.selectstage == "infinity")
        {
            MenuMng.OpenPopupWindow(Language.Instance.GetText(334));
            return;
        }
        // ResetToBeginning comes before the new from and to values, so a tween reused from an
        // earlier animation starts from the new values.
        backPanel.GetComponent<TweenPosition>().ResetToBeginning();
        backPanel.GetComponent<TweenPosition>().from = Vector3.zero;
        backPanel.GetComponent<TweenPosition>().to = new Vector3(0, -360, 0);
        backPanel.GetComponent<TweenPosition>().duration = 0.1f;
        backPanel.GetComponent<TweenPosition>().PlayForward();

        root_info.GetComponent<TweenPosition>().ResetToBeginning();
        root_info.GetComponent<TweenPosition>().from = Vector3.zero;
        root_info.GetComponent<TweenPosition>().to = new Vector3(0, -360, 0);
        root_info.GetComponent<TweenPosition>().duration = 0.1f;
        root_info.GetComponent<TweenPosition>().PlayForward();

        backPanel.GetComponent<TweenScale>().ResetToBeginning();
        backPanel.GetComponent<TweenScale>().from = Vector3.one;
        backPanel.GetComponent<TweenScale>().to = new Vector3(1, 0.1f, 1);
        backPanel.GetComponent<TweenScale>().duration = 0.1f;
        backPanel.GetComponent<TweenScale>().PlayForward();

        root_info.GetComponent<TweenScale>().ResetToBeginning();
        root_info.GetComponent<TweenScale>().from = Vector3.one;
        root_info.GetComponent<TweenScale>().to = new Vector3(1, 0.1f, 1);
        root_info.GetComponent<TweenScale>().duration = 0.1f;
        // Only the last tween gets a finish receiver, so AniBBS runs once and not once per tween.
        root_info.GetComponent<TweenScale>().eventReceiver = gameObject;
        root_info.GetComponent<TweenScale>().callWhenFinished = "AniBBS";
        root_info.GetComponent<TweenScale>().PlayForward();
    }
    /// <summary>
    /// Second half of the opening. It swaps root_info for root_bbs, sets isBBS and clears the
    /// input, then grows backPanel and root_bbs back. The root_bbs scale tween names OpenBBS_Server
    /// as its finish callback.
    /// </summary>
    void AniBBS()
    {
        root_info.SetActive(false);
        root_bbs.SetActive(true);
        isBBS = true;
        // The input is cleared on every opening, so unsent text from an earlier visit is dropped.
        bbs_input.value = string.Empty;

        backPanel.GetComponent<TweenPosition>().ResetToBeginning();
        backPanel.GetComponent<TweenPosition>().from = new Vector3(0, -360, 0);
        backPanel.GetComponent<TweenPosition>().to = Vector3.zero;
        backPanel.GetComponent<TweenPosition>().duration = 0.1f;
        backPanel.GetComponent<TweenPosition>().PlayForward();

        root_bbs.GetComponent<TweenPosition>().ResetToBeginning();
        root_bbs.GetComponent<TweenPosition>().from = new Vector3(0, -360, 0);
        root_bbs.GetComponent<TweenPosition>().to = Vector3.zero;
        root_bbs.GetComponent<TweenPosition>().duration = 0.1f;
        root_bbs.GetComponent<TweenPosition>().PlayForward();

        backPanel.GetComponent<TweenScale>().ResetToBeginning();
        backPanel.GetComponent<TweenScale>().from = new Vector3(1, 0.1f, 1);
        backPanel.GetComponent<TweenScale>().to = Vector3.one;
        backPanel.GetComponent<TweenScale>().duration = 0.1f;
        backPanel.GetComponent<TweenScale>().PlayForward();

        root_bbs.GetComponent<TweenScale>().ResetToBeginning();
        root_bbs.GetComponent<TweenScale>().from = new Vector3(1, 0.1f, 1);
        root_bbs.GetComponent<TweenScale>().to = Vector3.one;
        root_bbs.GetComponent<TweenScale>().duration = 0.1f;
        root_bbs.GetComponent<TweenScale>().eventReceiver = gameObject;
        // The post list is loaded only after the panel has finished growing.
        root_bbs.GetComponent<TweenScale>().callWhenFinished = "OpenBBS_Server";
        root_bbs.GetComponent<TweenScale>().PlayForward();
    }
    /// <summary>
    /// Loads the posts for selectTema and selectStage. Each reply element becomes a tagBBS keyed by
    /// post uid. The top three by good count are laid out first as "best_&lt;uid&gt;" rows with the
    /// best marker, then every post again in dictionary order under its plain uid name, continuing
    /// bbsindex.
    /// </summary>
    IEnumerator OpenBBS_Server()
    {
        WWWForm form = new WWWForm();
        form.AddField("tema", selectTema);
        form.AddField("stage", selectStage);

        BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("STAGEBBSOPEN", 0);
                }
                else
                {
                    tempBBSStr = wwwtext;

                    // The reply must be a JSON array of objects with uid, useruid, nick, info,
                    // good and bad. Non-numeric good or bad values make int.Parse throw.
                    JArray jArray = JArray.Parse(tempBBSStr);
                    mailDic.Clear();
                    foreach (JObject root in jArray)
                    {
                        // A duplicate post uid makes Add throw, which stops the rebuild.
                        mailDic.Add(root["uid"].ToString(), new tagBBS(root["useruid"].ToString(), root["nick"].ToString(), root["info"].ToString(), int.Parse(root["good"].ToString()), int.Parse(root["bad"].ToString())));
                    }
                    // Rows whose name is not a current uid are destroyed. Rows renamed
                    // "best_<uid>" never match a key, so the top rows are rebuilt on each load.
                    foreach (Transform child in root_bbsscroll.transform)
                    {
                        if (!mailDic.ContainsKey(child.gameObject.name))
                        {
                            Destroy(child.gameObject);
                        }
                    }

                    bbsindex = 0;
                    // The LINQ query sorts by good count in descending order, and the loop stops
                    // after three rows.
                    foreach (KeyValuePair<string, tagBBS> pair in from num in mailDic orderby num.Value.good descending select num)
                    {
                        if (root_bbsscroll.transform.Find(pair.Key))
                        {
                            tempTrans = root_bbsscroll.transform.Find(pair.Key);
                        }
                        else
                        {
                            tempObj = (GameObject)Instantiate(prefab_bbs);
                            tempTrans = tempObj.transform;
                            tempTrans.parent = root_bbsscroll.transform;
                            tempTrans.localScale = Vector3.one;
                            tempTrans.Find("btn_delete").GetComponent<UIButtonMessage>().target = gameObject;
                            tempTrans.Find("icon_good").GetComponent<UIButtonMessage>().target = gameObject;
                            tempTrans.Find("icon_bad").GetComponent<UIButtonMessage>().target = gameObject;
                        }

                        // An empty or null nick shows the fallback text 426.
                        if (pair.Value.nick == null || pair.Value.nick == string.Empty)
                        {
                            tempTrans.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(426);
                        }
                        else
                        {
                            tempTrans.Find("label_name").GetComponent<UILabel>().text = pair.Value.nick;
                        }
               
                        tempTrans.Find("label_info").GetComponent<UILabel>().text = pair.Value.info;
                        tempTrans.Find("count_good").GetComponent<UILabel>().text = pair.Value.good.ToString();
                        tempTrans.Find("count_bad").GetComponent<UILabel>().text = pair.Value.bad.ToString();
                        tempTrans.Find("best").GetComponent<UISprite>().enabled = true;

                        // On the player's own post the delete button is shown and the bad vote is
                        // hidden, and the reverse applies to other posts.
                        if (pair.Value.useruid == DataBase.Instance.uid)
                        {
                            tempTrans.Find("btn_delete").GetComponent<UISprite>().enabled = true;
                            tempTrans.Find("btn_delete").GetComponent<BoxCollider>().enabled = true;
                            tempTrans.Find("count_bad").GetComponent<UILabel>().enabled = false;
                            tempTrans.Find("icon_bad").GetComponent<BoxCollider>().enabled = false;
                            tempTrans.Find("icon_bad").GetComponent<UISprite>().enabled = false;
                        }
                        else
                        {
                            tempTrans.Find("btn_delete").GetComponent<UISprite>().enabled = false;
                            tempTrans.Find("btn_delete").GetComponent<BoxCollider>().enabled = false;
                            tempTrans.Find("count_bad").GetComponent<UILabel>().text = pair.Value.bad.ToString();
                            tempTrans.Find("count_bad").GetComponent<UILabel>().enabled = true;
                            tempTrans.Find("icon_bad").GetComponent<BoxCollider>().enabled = true;
                            tempTrans.Find("icon_bad").GetComponent<UISprite>().enabled = true;
                        }
                        // Rows are spaced 105 units apart downward: y 0, −105, −210, and so on.
                        tempTrans.localPosition = new Vector3(0, bbsindex * -105, 0);
                        tempTrans.name = "best_" + pair.Key;
                        bbsindex++;
                        // The top-rows loop stops at three even when more posts exist, and fewer
                        // posts just end it sooner.
                        if (bbsindex == 3)
                        {
                            break;
                        }
                    }

                    // Every post gets a plain row here, including those already shown among the
                    // best rows, which were renamed and so are not found by their uid.
                    foreach (KeyValuePair<string, tagBBS> pair in mailDic)
                    {
                        if (root_bbsscroll.transform.Find(pair.Key))
                        {
                            tempTrans = root_bbsscroll.transform.Find(pair.Key);
                        }
                        else
                        {
                            tempObj = (GameObject)Instantiate(prefab_bbs);
                            tempTrans = tempObj.transform;
                            tempTrans.parent = root_bbsscroll.transform;
                            tempTrans.localScale = Vector3.one;
                            tempTrans.Find("btn_delete").GetComponent<UIButtonMessage>().target = gameObject;
                            tempTrans.Find("icon_good").GetComponent<UIButtonMessage>().target = gameObject;
                            tempTrans.Find("icon_bad").GetComponent<UIButtonMessage>().target = gameObject;
                        }
                        if (pair.Value.nick == null || pair.Value.nick == string.Empty)
                        {
                            tempTrans.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(426);
                        }
                        else
                        {
                            tempTrans.Find("label_name").GetComponent<UILabel>().text = pair.Value.nick;
                        }

                        tempTrans.Find("label_info").GetComponent<UILabel>().text = pair.Value.info;
                        tempTrans.Find("count_good").GetComponent<UILabel>().text = pair.Value.good.ToString();
                        tempTrans.Find("best").GetComponent<UISprite>().enabled = false;

                        if (pair.Value.useruid == DataBase.Instance.uid)
                        {
                            tempTrans.Find("btn_delete").GetComponent<UISprite>().enabled = true;
                            tempTrans.Find("btn_delete").GetComponent<BoxCollider>().enabled = true;
                            tempTrans.Find("count_bad").GetComponent<UILabel>().enabled = false;
                            tempTrans.Find("icon_bad").GetComponent<BoxCollider>().enabled = false;
                            tempTrans.Find("icon_bad").GetComponent<UISprite>().enabled = false;
                        }
                        else
                        {
                            tempTrans.Find("btn_delete").GetComponent<UISprite>().enabled = false;
                            tempTrans.Find("btn_delete").GetComponent<BoxCollider>().enabled = false;
                            tempTrans.Find("count_bad").GetComponent<UILabel>().text = pair.Value.bad.ToString();
                            tempTrans.Find("count_bad").GetComponent<UILabel>().enabled = true;
                            tempTrans.Find("icon_bad").GetComponent<BoxCollider>().enabled = true;
                            tempTrans.Find("icon_bad").GetComponent<UISprite>().enabled = true;
                        }
                        // bbsindex continues from the best rows, so the full list starts below
                        // them.
                        tempTrans.localPosition = new Vector3(0, bbsindex * -105, 0);
                        tempTrans.name = pair.Key;
                        bbsindex++;
                    }
                    // Resets the scroll view after all rows are placed.
                    root_bbsscroll.GetComponent<UIScrollView>().InvokeReset();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("STAGEBBSOPEN", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BBS/getBBS.php", "stageinfo_getbbs", sv, true));
    }
    /// <summary>
    /// Posts a new BBS entry. Empty input shows text 492. Otherwise the text is filtered through
    /// SearchFilter and sent. The reply "already" shows text 667, and success clears the input and
    /// reloads the list.
    /// </summary>
    IEnumerator WriteBBS()
    {
        // The string.Empty check runs first; a null value does not throw here, because ==
        // comparison handles null.
        if (bbs_input.value == string.Empty || bbs_input.value == null)
        {
            MenuMng.OpenPopupWindow(Language.Instance.GetText(492));
        }
        else
        {
            // The filtered text replaces the input value, so the text sent is the text the player
            // then sees.
            bbs_input.value = DataBase.Instance.SearchFilter(bbs_input.value);

            WWWForm form = new WWWForm();
            form.AddField("uid", DataBase.Instance.uid);
            form.AddField("tema", selectTema);
            form.AddField("stage", selectStage);
            form.AddField("info", bbs_input.value);
            BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
            {
                if (!iserror)
                {
                    if (wwwtext == "error")
                    {
                        BackGround.Instance.OpenErrorPopup("STAGEBBSWRITE", 0);
                    }
                    else if (wwwtext == "already")
                    {
                        MenuMng.OpenPopupWindow(Language.Instance.GetText(667));
                    }
                    else
                    {
                        // Both the input value and its label are cleared, so the field appears
                        // empty at once.
                        bbs_input.value = string.Empty;
                        bbs_input.label.text = string.Empty;
                        StartCoroutine("OpenBBS_Server");
                    }
                }
                else
                {
                    BackGround.Instance.OpenErrorPopup("STAGEBBSWRITE", 1);
                }
            };
            yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BBS/sendBBS.php", "stageinfo_sendbbs", sv, true));
        }
    }

    /// <summary>
    /// Sends a good or bad vote. The post uid comes from the row name, with the five-character
    /// "best_" prefix removed, so "best_42" becomes "42". icon_bad votes "bad" and any other button
    /// votes "good".
    /// </summary>
    IEnumerator CommandBBS(GameObject g)
    {
        // Contains finds "best_" anywhere in the name, and Substring(5) then removes the first
        // five characters.
        if (g.transform.parent.name.Contains("best_"))
        {
            selectBBS = g.transform.parent.name.Substring(5);
        }
        else
        {
            selectBBS = g.transform.parent.name;
        }

        // The vote type is kept in a field because the reply callback uses it to choose between
        // texts 106 and 107.
        if (g.name == "icon_bad")
        {
            selectAct = "bad";
        }
        else
        {
            selectAct = "good";
        }

        WWWForm form = new WWWForm();
        form.AddField("useruid", DataBase.Instance.uid);
        form.AddField("uid", selectBBS);
        form.AddField("tema", selectTema);
        form.AddField("select", selectAct);
        BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
        {
            if (!iserror)
            {
                if (wwwtext == "already")
                {
                    MenuMng.OpenPopupInvoke(Language.Instance.GetText(811), false);
                }
                else if (wwwtext == "mybbs")
                {
                    MenuMng.OpenPopupInvoke(Language.Instance.GetText(113), false);
                }
                else if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("STAGEBBSCOMMAND", 0);
                }
                else
                {
                    if (selectAct == "good")
                    {
                        MenuMng.OpenPopupInvoke(Language.Instance.GetText(106), false);
                    }
                    else
                    {
                        MenuMng.OpenPopupInvoke(Language.Instance.GetText(107), false);
                    }
                    StartCoroutine("OpenBBS_Server");
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("STAGEBBSCOMMAND", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BBS/commandBBS.php", "stageinfo_combbs", sv, true));
    }
    /// <summary>
    /// Deletes a post by uid, parsed from the row name as in CommandBBS. The list is reloaded after
    /// both a success reply and an "error" reply.
    /// </summary>
    IEnumerator DeleteBBS(GameObject g)
    {
        if (g.transform.parent.name.Contains("best_"))
        {
            selectBBS = g.transform.parent.name.Substring(5);
        }
        else
        {
            selectBBS = g.transform.parent.name;
        }

        WWWForm form = new WWWForm();
        form.AddField("uid", selectBBS);
        form.AddField("tema", selectTema);
        BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("STAGEBBSDELETE", 0);
                }
                else
                {
                    MenuMng.OpenPopupWindow(Language.Instance.GetText(108));
                }
                // The reload runs for every non-transport reply, so the list shows the server's
                // current state either way.
                StartCoroutine("OpenBBS_Server");
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("STAGEBBSDELETE", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BBS/deleteBBS.php", "stageinfo_delbbs", sv, true));
    }

    /// <summary>
    /// Reverses AniBBS: backPanel and root_bbs shrink to y −360 and a y scale of 0.1, and the
    /// root_bbs scale tween calls AniInfo when it finishes.
    /// </summary>
    void CloseBBS()
    {
        backPanel.GetComponent<TweenPosition>().ResetToBeginning();
        backPanel.GetComponent<TweenPosition>().from = Vector3.zero;
        backPanel.GetComponent<TweenPosition>().to = new Vector3(0, -360, 0);
        backPanel.GetComponent<TweenPosition>().duration = 0.1f;
        backPanel.GetComponent<TweenPosition>().PlayForward();

        root_bbs.GetComponent<TweenPosition>().ResetToBeginning();
        root_bbs.GetComponent<TweenPosition>().from = Vector3.zero;
        root_bbs.GetComponent<TweenPosition>().to = new Vector3(0, -360, 0);
        root_bbs.GetComponent<TweenPosition>().duration = 0.1f;
        root_bbs.GetComponent<TweenPosition>().PlayForward();

        backPanel.GetComponent<TweenScale>().ResetToBeginning();
        backPanel.GetComponent<TweenScale>().from = Vector3.one;
        backPanel.GetComponent<TweenScale>().to = new Vector3(1, 0.1f, 1);
        backPanel.GetComponent<TweenScale>().duration = 0.1f;
        backPanel.GetComponent<TweenScale>().PlayForward();

        root_bbs.GetComponent<TweenScale>().ResetToBeginning();
        root_bbs.GetComponent<TweenScale>().from = Vector3.one;
        root_bbs.GetComponent<TweenScale>().to = new Vector3(1, 0.1f, 1);
        root_bbs.GetComponent<TweenScale>().duration = 0.1f;
        root_bbs.GetComponent<TweenScale>().eventReceiver = gameObject;
        // AniInfo finishes the swap back to the info panel.
        root_bbs.GetComponent<TweenScale>().callWhenFinished = "AniInfo";
        root_bbs.GetComponent<TweenScale>().PlayForward();
    }

    /// <summary>
    /// Swaps back to the info panel and grows it. All BBS rows are destroyed, so the next opening
    /// rebuilds them from the server.
    /// </summary>
    void AniInfo()
    {
        isBBS = false;
        root_info.SetActive(true);
        root_bbs.SetActive(false);
        // Object.Destroy is deferred, but the BBS panel is already inactive, so the removed rows
        // are never seen.
        foreach (Transform tempTrans in root_bbsscroll.transform)
        {
            Destroy(tempTrans.gameObject);
        }

        backPanel.GetComponent<TweenPosition>().ResetToBeginning();
        backPanel.GetComponent<TweenPosition>().from = new Vector3(0, -360, 0);
        backPanel.GetComponent<TweenPosition>().to = Vector3.zero;
        backPanel.GetComponent<TweenPosition>().duration = 0.1f;
        backPanel.GetComponent<TweenPosition>().PlayForward();

        root_info.GetComponent<TweenPosition>().ResetToBeginning();
        root_info.GetComponent<TweenPosition>().from = new Vector3(0, -360, 0);
        root_info.GetComponent<TweenPosition>().to = Vector3.zero;
        root_info.GetComponent<TweenPosition>().duration = 0.1f;
        root_info.GetComponent<TweenPosition>().PlayForward();

        backPanel.GetComponent<TweenScale>().ResetToBeginning();
        backPanel.GetComponent<TweenScale>().from = new Vector3(1, 0.1f, 1);
        backPanel.GetComponent<TweenScale>().to = Vector3.one;
        backPanel.GetComponent<TweenScale>().duration = 0.1f;
        backPanel.GetComponent<TweenScale>().PlayForward();

        root_info.GetComponent<TweenScale>().ResetToBeginning();
        root_info.GetComponent<TweenScale>().from = new Vector3(1, 0.1f, 1);
        root_info.GetComponent<TweenScale>().to = Vector3.one;
        root_info.GetComponent<TweenScale>().duration = 0.1f;
        root_info.GetComponent<TweenScale>().eventReceiver = gameObject;
        // The finish callback is cleared because OpenBBS set it to "AniBBS" on this same tween.
        // Without this, growing root_info would open the BBS again.
        root_info.GetComponent<TweenScale>().callWhenFinished = string.Empty;
        root_info.GetComponent<TweenScale>().PlayForward();
    }

    /// <summary>
    /// Toggles one repeat-run stop flag by check name, check_0 to check_5, in the order food, gold,
    /// item, lose, shop, solidier, and shows or hides its check mark to match.
    /// </summary>
    void ClickContinueCheck(GameObject g)
    {
        switch (g.name)
        {
            case "check_0":
                if (CommonValue.Instance.continue_food)
                {
                    CommonValue.Instance.continue_food = false;
                    continue_in_food.SetActive(false);
                }
                else
                {
                    CommonValue.Instance.continue_food = true;
                    continue_in_food.SetActive(true);
                }
                break;
            case "check_1":
                if (CommonValue.Instance.continue_gold)
                {
                    CommonValue.Instance.continue_gold = false;
                    continue_in_gold.SetActive(false);
                }
                else
                {
                    CommonValue.Instance.continue_gold = true;
                    continue_in_gold.SetActive(true);
                }
                break;
            case "check_2":
                if (CommonValue.Instance.continue_item)
                {
                    CommonValue.Instance.continue_item = false;
                    continue_in_item.SetActive(false);
                }
                else
                {
                    CommonValue.Instance.continue_item = true;
                    continue_in_item.SetActive(true);
                }
                break;
            case "check_3":
                if (CommonValue.Instance.continue_lose)
                {
                    CommonValue.Instance.continue_lose = false;
                    continue_in_lose.SetActive(false);
                }
                else
                {
                    CommonValue.Instance.continue_lose = true;
                    continue_in_lose.SetActive(true);
                }
                break;
            case "check_4":
                if (CommonValue.Instance.continue_shop)
                {
                    CommonValue.Instance.continue_shop = false;
                    continue_in_shop.SetActive(false);
                }
                else
                {
                    CommonValue.Instance.continue_shop = true;
                    continue_in_shop.SetActive(true);
                }
                break;
            // Soldier automation follows the solidier flag, so turning it off also turns off
            // ingame_auto_solidier.
            case "check_5":
                if (CommonValue.Instance.continue_solidier)
                {
                    CommonValue.Instance.continue_solidier = false;
                    CommonValue.Instance.ingame_auto_solidier = false;
                    continue_in_solidier.SetActive(false);
                }
                else
                {
                    CommonValue.Instance.continue_solidier = true;
                    CommonValue.Instance.ingame_auto_solidier = true;
                    continue_in_solidier.SetActive(true);
                }
                break;
        }
    }
    /// <summary>
    /// Closes the settings panel and ends any repeat run.
    /// </summary>
    void CloseContinue()
    {
        panel_continue.SetActive(false);
        CommonValue.Instance.SetContinueLife(false);
    }
    /// <summary>
    /// Starts a repeat run only when at least one stop flag is set, and then enables character
    /// automation and, if chosen, soldier automation. With no flag set the panel just closes and
    /// GetContinueLife is unchanged.
    /// </summary>
    void OKContinue()
    {
        // Any one of the six flags is enough.
        if (CommonValue.Instance.continue_food
            || CommonValue.Instance.continue_gold
            || CommonValue.Instance.continue_item
            || CommonValue.Instance.continue_lose
            || CommonValue.Instance.continue_shop
            || CommonValue.Instance.continue_solidier
            )
        {
            CommonValue.Instance.SetContinueLife(true);
            CommonValue.Instance.ingame_auto_char = true;
            if (CommonValue.Instance.continue_solidier)
            {
                CommonValue.Instance.ingame_auto_solidier = true;
            }
            // The check mark shows the run is active, and Init and Continue read GetContinueLife
            // to keep it in step.
            continue_check.SetActive(true);
        }
        panel_continue.SetActive(false);
    }
    /// <summary>
    /// One BBS post as parsed in OpenBBS_Server. useruid is compared with the player's uid to
    /// decide between delete and vote controls.
    /// </summary>
    public struct tagBBS
    {
        public string useruid;
        public string info;
        public string nick;
        public int good;
        public int bad;
        /// <summary>
        /// The constructor's parameter order is useruid, nick, info, good, bad, which differs from
        /// the field order, so calls must follow the parameters.
        /// </summary>
        public tagBBS(string _useruid, string _nick, string _info, int _good, int _bad)
        {
            useruid = _useruid;
            nick = _nick;
            info = _info;
            good = _good;
            bad = _bad;
        }
    }
}
