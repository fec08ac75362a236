/*
 * Opens, lazily creates and closes the menu's pop-up panels, and holds a few helpers for building
 * upgrades, cash prices and test monster picks. Most open methods play click sound 9 and follow
 * one pattern. On first use a panel prefab is loaded from Resources under allPanelBack, bracketed
 * by DataBase loading-list entries, and its component gets StartInit(this) once. On every open it
 * gets Init. Full-screen panels share panel_all, a big title and btn_all_close.target.
 * CloseBigPanel hides them all and can restore one from popupStack. The barracks methods store
 * their lookup results in instance fields (str, arr, allbar, selectBuildingIndex), so later calls
 * see the last values written.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Shows the all-decorations panel and closes the side popup. The panel is built from the
    /// POPUP_DECOALL prefab the first time and reused after that.
    /// </summary>
    void OpenBuildDecoAllInfomation()
    {
        AudioManager.Instance.Play(9);
        // A null panel means it has never been created, so creation runs only once per manager.
        if (this.panel_decoinfo == null)
        {
            // The loading-list entry is added before creation and removed after StartInit, so it
            // is listed only while the panel is being built.
            DataBase.Instance.AddLoadingList("CREATE_PANEL_DECOALL");
            GameObject obj1 = (Object.Instantiate(Resources.Load("UI_MENU/POPUP_DECOALL")) as GameObject);
            // Assigning transform.parent keeps the world scale, so localScale is reset to one
            // afterwards to match the parent's scale.
            obj1.transform.parent = this.allPanelBack.transform;
            obj1.transform.localScale = Vector3.one;
            this.panel_decoinfo = obj1;
            this.mng_decoinfo = this.panel_decoinfo.GetComponent<AllDecoInfo>();
            // StartInit runs once, on creation. Init below runs on every open to refresh the
            // contents.
            this.mng_decoinfo.StartInit(this);
            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_DECOALL");

        }
        this.panel_decoinfo.SetActive(true);
        this.mng_decoinfo.Init();
        this.CloseSidePopup();
    }
    void OpenBuildDecoInfomation()
    {
        AudioManager.Instance.Play(9);
        this.panel_upgrade.SetActive(true);
        // Needs selectBuilding to be set. The decoration info is looked up by the selected
        // building's name.
        this.panel_upgrade.GetComponent<BuildUpgrade>().InfoDeco(this.selectBuilding.GetBuildName());
    }
    void OpenItemStorage()
    {
        AudioManager.Instance.Play(9);
        this.panel_itemstorage.SetActive(true);
        // The storage panel gets the selected building together with its name and level, so
        // selectBuilding must be set first.
        this.panel_itemstorage.GetComponent<ItemStorage>().Init(
            this.selectBuilding,
            this.selectBuilding.GetBuildName(),
            this.selectBuilding.GetLevel()
        );

    }
    void OpenGoldCart(GameObject g)
    {
        AudioManager.Instance.Play(9);
        this.panel_all.SetActive(true);
        this.SetBigTitle(Language.Instance.GetText(313));
        this.btn_all_close.target = this.panel_shop;
        // panel_goldcart is not created here, so it and mng_goldcart must already be assigned.
        this.panel_goldcart.SetActive(true);
        this.mng_goldcart.Init();
    }
    void OpenGuild()
    {
        AudioManager.Instance.Play(9);

        // There are three outcomes. With no guild building saved, popup 613 is shown. If the
        // "|21|" tutorial trigger is missing from the save data and no tutorial is showing,
        // tutorial "31" starts. Otherwise the guild panel opens.
        if (SaveLoadManager.Instance.GetBuildIndexs("guild") == string.Empty)
        {
            this.OpenPopupWindow(Language.Instance.GetText(613));
        }
        else if (!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|21|") && !panel_tuto.activeSelf)
        {
            // The guild panel is not opened on this path. The player goes through the tutorial
            // instead.
            panel_tuto.SetActive(true);
            panel_tuto.GetComponent<TutorialManager>().SelectTutorial("31");
        }
        else
        {
            this.panel_all.SetActive(true);

            // The guild panel is created lazily, using the same create-once pattern as the other
            // panels.
            if (panel_guild == null)
            {
                DataBase.Instance.AddLoadingList("CREATE_PANEL_GUILD");
                GameObject obj0 = Object.Instantiate(Resources.Load("UI_MENU/GUILD")) as GameObject;
                obj0.transform.parent = allPanelBack.transform;
                obj0.transform.localScale = Vector3.one;
                panel_guild = obj0;
                mng_guild = panel_guild.GetComponent<Guild>();
                mng_guild.StartInit(this);
                DataBase.Instance.DeleteLoadingList("CREATE_PANEL_GUILD");
            }
            
            SetBigTitle(Language.Instance.GetText(776));
            // btn_all_close.target tells the shared close button which panel it belongs to.
            btn_all_close.target = panel_guild;
            panel_guild.SetActive(true);
            mng_guild.Init();           
        }
    }

    /// <summary>
    /// Creates the shop panel and its Shop component once. Every shop entry point calls this before
    /// it touches panel_shop or mng_shop.
    /// </summary>
    void CreateShop()
    {
        if (this.panel_shop == null)
        {
            DataBase.Instance.AddLoadingList("CREATE_PANEL_SHOP");
            GameObject obj0 = Resources.Load("UI_MENU/SHOP") as GameObject;
            GameObject obj1 = Object.Instantiate(obj0);
            obj1.transform.parent = allPanelBack.transform;
            obj1.transform.localScale = Vector3.one;
            this.panel_shop = obj1;
            this.mng_shop = this.panel_shop.GetComponent<Shop>();
            this.mng_shop.StartInit(this);
            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_SHOP");
        }
    }

    /// <summary>
    /// Opens the shop on its "package" tab after closing any popup window without a sound.
    /// </summary>
    public void OpenShopPack()
    {
        AudioManager.Instance.Play(9);
        this.ClosePopupWindow(false);

        this.panel_all.SetActive(true);

        // CreateShop must run before panel_shop and mng_shop are used, because both are null until
        // the first creation.
        this.CreateShop();
        this.SetBigTitle(Language.Instance.GetText(313));
        this.btn_all_close.target = this.panel_shop;
        this.panel_shop.SetActive(true);
        this.mng_shop.Init("package");

        this.CloseSidePopup();
    }

    /// <summary>
    /// Opens the shop on the "gachaitem" tab. Unlike the other shop entries, it also closes the
    /// view window.
    /// </summary>
    public void OpenShopItemGacha()
    {
        AudioManager.Instance.Play(9);
        this.ClosePopupWindow(false);
        this.mng_viewwindow.Close();
        this.panel_all.SetActive(true);
        this.CreateShop();
        this.SetBigTitle(Language.Instance.GetText(313));
        this.btn_all_close.target = this.panel_shop;
        this.panel_shop.SetActive(true);
        this.mng_shop.Init("gachaitem");
        this.CloseSidePopup();
    }

    /// <summary>
    /// Opens the shop on its "cash" tab inside the shared big panel.
    /// </summary>
    public void OpenShop(GameObject g)
    {
        AudioManager.Instance.Play(9);
        this.panel_all.SetActive(true);
        this.CreateShop();
        this.SetBigTitle(Language.Instance.GetText(313));
        this.btn_all_close.target = this.panel_shop;
        this.panel_shop.SetActive(true);
        this.mng_shop.Init("cash");

        this.CloseSidePopup();
    }

    /// <summary>
    /// panel_packlevel is not created lazily here, so it must already exist. Its Init is a
    /// coroutine, so it is started on this MonoBehaviour.
    /// </summary>
    void OpenLevelupPack()
    {
        AudioManager.Instance.Play(9);
        this.panel_packlevel.SetActive(true);
        StartCoroutine(this.mng_packlevel.Init());
        this.CloseSidePopup();
    }

    /// <summary>
    /// Lazily creates the month package panel, shows it, and starts its coroutine Init.
    /// </summary>
    void OpenMonthPack()
    {
        AudioManager.Instance.Play(9);

        if (panel_packmonth == null)
        {
            DataBase.Instance.AddLoadingList("CREATE_PANEL_PACKMONTH");
            GameObject obj0 = Object.Instantiate(Resources.Load("UI_MENU/MONTH_PACKAGE")) as GameObject;
            obj0.transform.parent = allPanelBack.transform;
            obj0.transform.localScale = Vector3.one;
            panel_packmonth = obj0;
            mng_packmonth = panel_packmonth.GetComponent<Package_Month>();
            mng_packmonth.StartInit(this);
            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_PACKMONTH");
        }

        panel_packmonth.SetActive(true);
        StartCoroutine(mng_packmonth.Init());
        this.CloseSidePopup();
    }

    /// <summary>
    /// Lazily creates the package panel from the BANJJACK_PACKAGE prefab, then shows and
    /// initialises it.
    /// </summary>
    void OpenBanjjackPack()
    {
        AudioManager.Instance.Play(9);

        if (panel_packbanjjack == null)
        {
            DataBase.Instance.AddLoadingList("CREATE_PANEL_PACKBANJJACK");
            GameObject obj0 = Object.Instantiate(Resources.Load("UI_MENU/BANJJACK_PACKAGE")) as GameObject;
            obj0.transform.parent = allPanelBack.transform;
            obj0.transform.localScale = Vector3.one;
            panel_packbanjjack = obj0;
            mng_banjjack = panel_packbanjjack.GetComponent<Package_BanJjack>();
            mng_banjjack.StartInit(this);
            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_PACKBANJJACK");
        }
        panel_packbanjjack.SetActive(true);
        mng_banjjack.Init();
        this.CloseSidePopup();
    }

    /// <summary>
    /// Lazily creates the character package panel, then shows and initialises it.
    /// </summary>
    void OpenCharacterPack()
    {
        AudioManager.Instance.Play(9);
        if (panel_packchar == null)
        {
            AudioManager.Instance.Play(9);
            DataBase.Instance.AddLoadingList("CREATE_PANEL_PACKCHAR");
            GameObject obj0 = Object.Instantiate(Resources.Load("UI_MENU/CHARACTER_PACKAGE")) as GameObject;
            obj0.transform.parent = allPanelBack.transform;
            obj0.transform.localScale = Vector3.one;
            panel_packchar = obj0;
            mng_packchar = panel_packchar.GetComponent<Package_Character>();
            mng_packchar.StartInit(this);
            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_PACKCHAR");
        }
        panel_packchar.SetActive(true);
        mng_packchar.Init();
        this.CloseSidePopup();
    }

    /// <summary>
    /// Clears every other view, then opens the shop on its "potion" tab.
    /// </summary>
    void OpenPotion()
    {
        this.ClosePopupWindow(false);
        // CloseBigPanel hides panel_all and panel_shop, so it has to run before the shop is shown
        // again below. In the other order the shop would be hidden straight away.
        this.CloseBigPanel(null);
        this.panel_upgrade.SetActive(false);
        this.panel_itemstorage.SetActive(false);
        AudioManager.Instance.Play(9);
        this.CreateShop();
        this.panel_all.SetActive(true);
        this.SetBigTitle(Language.Instance.GetText(313));
        this.btn_all_close.target = this.panel_shop;
        this.panel_shop.SetActive(true);
        panel_shop.GetComponent<Shop>().Init("potion");
        this.CloseSidePopup();
    }

    /// <summary>
    /// Uses the same steps and the same "potion" shop tab as OpenPotion.
    /// </summary>
    void OpenClover()
    {
        this.ClosePopupWindow(false);
        this.CloseBigPanel(null);
        this.panel_upgrade.SetActive(false);
        this.panel_itemstorage.SetActive(false);
        AudioManager.Instance.Play(9);
        this.CreateShop();
        this.panel_all.SetActive(true);
        this.SetBigTitle(Language.Instance.GetText(313));
        this.btn_all_close.target = this.panel_shop;
        this.panel_shop.SetActive(true);
        panel_shop.GetComponent<Shop>().Init("potion");
        this.CloseSidePopup();
    }

    /// <summary>
    /// Clears other views and opens the shop on its "gold" tab. The order follows OpenPotion, and
    /// CloseBigPanel must come before the shop is activated.
    /// </summary>
    public void OpenGold()
    {
        this.ClosePopupWindow(false);
        this.CloseBigPanel(null);
        this.panel_upgrade.SetActive(false);
        this.panel_itemstorage.SetActive(false);
        AudioManager.Instance.Play(9);
        CreateShop();
        this.panel_all.SetActive(true);
        this.SetBigTitle(Language.Instance.GetText(313));
        this.btn_all_close.target = this.panel_shop;
        this.panel_shop.SetActive(true);
        panel_shop.GetComponent<Shop>().Init("gold");
        this.CloseSidePopup();
    }

    /// <summary>
    /// Clears other views and opens the shop on its "cash" tab. Unlike OpenShop, it also closes
    /// popups, big panels, upgrade and storage first.
    /// </summary>
    public void OpenCash()
    {
        this.ClosePopupWindow(false);
        this.CloseBigPanel(null);
        this.panel_upgrade.SetActive(false);
        this.panel_itemstorage.SetActive(false);
        AudioManager.Instance.Play(9);
        this.CreateShop();
        this.panel_all.SetActive(true);
        this.SetBigTitle(Language.Instance.GetText(313));
        this.btn_all_close.target = this.panel_shop;
        this.panel_shop.SetActive(true);
        this.panel_shop.GetComponent<Shop>().Init("cash");
        this.CloseSidePopup();
    }

    /// <summary>
    /// Lazily creates the DOGHELP panel and opens it in "select" mode.
    /// </summary>
    public void OpenDogHelp()
    {
        AudioManager.Instance.Play(9);

        if (panel_doghelp == null)
        {
            DataBase.Instance.AddLoadingList("CREATE_PANEL_DOGHELP");
            GameObject obj0 = Object.Instantiate(Resources.Load("UI_MENU/DOGHELP")) as GameObject;
            obj0.transform.parent = allPanelBack.transform;
            obj0.transform.localScale = Vector3.one;
            panel_doghelp = obj0;
            mng_doghelp = panel_doghelp.GetComponent<DogHelp>();
            mng_doghelp.StartInit(this);
            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_DOGHELP");
        }

        panel_doghelp.SetActive(true);
        mng_doghelp.Init("select");
        this.CloseSidePopup();
    }

    /// <summary>
    /// Opens the same panel as OpenDogHelp in "info" mode. Both methods share panel_doghelp, so
    /// whichever runs first creates it.
    /// </summary>
    public void OpenDogHelp_Info()
    {
        AudioManager.Instance.Play(9);

        if (panel_doghelp == null)
        {
            DataBase.Instance.AddLoadingList("CREATE_PANEL_DOGHELP");
            GameObject obj0 = Object.Instantiate(Resources.Load("UI_MENU/DOGHELP")) as GameObject;
            obj0.transform.parent = allPanelBack.transform;
            obj0.transform.localScale = Vector3.one;
            panel_doghelp = obj0;
            mng_doghelp = panel_doghelp.GetComponent<DogHelp>();
            mng_doghelp.StartInit(this);
            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_DOGHELP");
        }

        panel_doghelp.SetActive(true);
        mng_doghelp.Init("info");
        this.CloseSidePopup();
    }

    /// <summary>
    /// Forwards directly to OpenBarracks.
    /// </summary>
    public void OpenChangeBarracks()
    {
        this.OpenBarracks();
    }

    /// <summary>
    /// The nickname panel is parented next to mainUimng, not under allPanelBack, and it is centred
    /// with Constants.SCREEN_HALF. Init runs on both the first and later opens.
    /// </summary>
    public void OpenSetNick()
    {
        if (this.panel_setNick == null)
        {
            GameObject obj0 = Resources.Load("UI/SETNICKNAME") as GameObject;
            this.panel_setNick = GameObject.Instantiate(obj0);
            // SetParent with its default worldPositionStays keeps world values, which is why the
            // local position and scale are set explicitly afterwards.
            this.panel_setNick.transform.SetParent(this.mainUimng.transform.parent);
            this.panel_setNick.transform.localPosition = Constants.SCREEN_HALF;
            this.panel_setNick.transform.localScale = Vector3.one;
            this.panel_setNick.GetComponent<SettingNickname>().Init(this);
        }
        else
        {
            // On reopen the existing panel is reactivated. On first creation the prefab's own
            // active state is used.
            this.panel_setNick.SetActive(true);
            this.panel_setNick.GetComponent<SettingNickname>().Init(this);
        }
    }

    /// <summary>
    /// Opens the first barracks that is not being upgraded. If every barracks it checks is
    /// upgrading, popup 476 is shown, and with no barracks at all, popup 474.
    /// </summary>
    public void OpenBarracks()
    {
        AudioManager.Instance.Play(9);
        // GetBuildIndexs returns the barracks indices joined by '|'. An empty string means none
        // are built.
        this.str = SaveLoadManager.Instance.GetBuildIndexs("barracks");
        if (str != string.Empty)
        {
            // Splitting "3|5|" gives "3", "5" and "". The empty entries are skipped by the check
            // below.
            this.arr = this.str.Split(new char[]
            {
                '|'
            });
            for (int i = 0; i < this.arr.Length; i++)
            {
                this.allbar = 0;
                if (this.arr[i] != null && this.arr[i] != string.Empty)
                {
                    // When the selected building is a barracks, every iteration checks that
                    // building's own index rather than arr[i].
                    if (this.selectBuilding != null && this.selectBuilding.GetBuildName() == "barracks")
                    {
                        this.selectBuildingIndex = this.selectBuilding.GetIndex();
                    }
                    else
                    {
                        this.selectBuildingIndex = this.arr[i];
                    }


                    // A key "barracks_<index>" in buildingUpgradeList means that barracks is
                    // upgrading. It is counted and skipped. For "3|5" with "barracks_3" present,
                    // index 5 is opened.
                    if (SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("barracks_" + this.selectBuildingIndex))
                    {
                        this.allbar++;
                        continue;
                    }
                    else
                    {
                        this.allbar = 0;

                        // Stage, daily and infinity panels are hidden so they don't stay over the
                        // barracks panel. Unity's null check also skips destroyed objects.
                        if (this.panel_stageinfo)
                        {
                            this.panel_stageinfo.SetActive(false);
                        }
                        if (this.panel_dailystage)
                        {
                            this.panel_dailystage.SetActive(false);
                        }
                        if (this.panel_infinityd)
                        {
                            this.panel_infinityd.SetActive(false);
                        }

                        if (this.panel_barracks == null)
                        {
                            DataBase.Instance.AddLoadingList("CREATE_PANEL_BARRACKS");
                            GameObject obj0 = Object.Instantiate(Resources.Load("UI_MENU/BARRACKS")) as GameObject;
                            obj0.transform.parent = allPanelBack.transform;
                            obj0.transform.localScale = Vector3.one;
                            this.panel_barracks = obj0;
                            this.mng_barrack = this.panel_barracks.GetComponent<Barracks>();
                            this.mng_barrack.StartInit(this);
                            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_BARRACKS");
                        }

                        // The title is text 315 followed by the barracks' order plus one. An order
                        // of 0 shows as "1".
                        SetBigTitle(Language.Instance.GetText(315) + " " + (SaveLoadManager.Instance.GetBuildIndexOrder("barracks", selectBuildingIndex) + 1));
                        this.panel_all.SetActive(true);
                        this.btn_all_close.target = this.panel_barracks;
                        this.panel_barracks.SetActive(true);
                        this.mng_barrack.Init(this.selectBuildingIndex);
                        // Only one barracks is opened per call.
                        break;
                    }
                }
            }
            // allbar is reset at the top of each iteration, so this reads the count left by the
            // last entry checked.
            if (allbar > 0)
            {
                this.OpenPopupWindow(Language.Instance.GetText(476));
            }
        }
        else
        {
            this.OpenPopupWindow(Language.Instance.GetText(474));
        }
    }

    /// <summary>
    /// Works like OpenBarracks but returns whether a barracks panel was opened. Before opening it
    /// also closes the popup window and all big panels.
    /// </summary>
    public bool OpenBarracks2()
    {
        AudioManager.Instance.Play(9);
        this.str = SaveLoadManager.Instance.GetBuildIndexs("barracks");

        if (str != string.Empty)
        {
            this.arr = this.str.Split(new char[]
            {
                '|'
            });
            for (int i = 0; i < this.arr.Length; i++)
            {
                this.allbar = 0;
                if (this.arr[i] != null && this.arr[i] != string.Empty)
                {
                    if (this.selectBuilding != null && this.selectBuilding.GetBuildName() == "barracks")
                    {
                        this.selectBuildingIndex = this.selectBuilding.GetIndex();
                    }
                    else
                    {
                        this.selectBuildingIndex = this.arr[i];
                    }


                    if (SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("barracks_" + this.selectBuildingIndex))
                    {
                        this.allbar++;
                        continue;
                    }
                    else
                    {

                        // CloseBigPanel hides panel_all and panel_barracks, so it must run before
                        // they are reactivated below.
                        this.ClosePopupWindow(false);
                        this.CloseBigPanel(null);
                        if (this.panel_stageinfo)
                        {
                            this.panel_stageinfo.SetActive(false);
                        }
                        if (this.panel_dailystage)
                        {
                            this.panel_dailystage.SetActive(false);
                        }
                        if (this.panel_infinityd)
                        {
                            this.panel_infinityd.SetActive(false);
                        }
                        if (this.panel_barracks == null)
                        {
                            DataBase.Instance.AddLoadingList("CREATE_PANEL_BARRACKS");
                            GameObject obj0 = Object.Instantiate(Resources.Load("UI_MENU/BARRACKS")) as GameObject;
                            obj0.transform.parent = allPanelBack.transform;
                            obj0.transform.localScale = Vector3.one;
                            this.panel_barracks = obj0;
                            this.mng_barrack = this.panel_barracks.GetComponent<Barracks>();
                            this.mng_barrack.StartInit(this);
                            DataBase.Instance.DeleteLoadingList("CREATE_PANEL_BARRACKS");
                        }

                        SetBigTitle(Language.Instance.GetText(315) + " " + (SaveLoadManager.Instance.GetBuildIndexOrder("barracks", selectBuildingIndex) + 1));
                        this.panel_all.SetActive(true);
                        this.btn_all_close.target = this.panel_barracks;
                        this.panel_barracks.SetActive(true);
                        this.mng_barrack.Init(this.selectBuildingIndex);
                        // Returns true as soon as the first barracks that is not upgrading is
                        // shown.
                        return true;
                    }
                }
            }
        }
        else
        {
            // No barracks is built, so popup 474 is shown and the method returns false.
            this.OpenPopupWindow(Language.Instance.GetText(474));
            return false;
        }

        // Reached when every non-empty entry was upgrading or skipped. Shows popup 476.
        this.OpenPopupWindow(Language.Instance.GetText(476));
        return false;
    }

    /// <summary>
    /// Does nothing when no building is selected. Otherwise it hides the upgrade panel and passes
    /// the payment choice, the gold and cash amounts and the time to the building's Delete.
    /// </summary>
    public void DeleteDeco(bool isGold, int gold, int cash, int time)
    {
        AudioManager.Instance.Play(9);
        if (this.selectBuilding != null)
        {

            // The upgrade panel is checked against the popup bookkeeping before it is hidden.
            this.ClosePopupWorldCheck(panel_upgrade);
            this.panel_upgrade.SetActive(false);
            this.selectBuilding.Delete(isGold, gold, cash, time);
        }
    }

    /// <summary>
    /// Needs selectBuilding to be set. When it is null, the call throws a NullReferenceException.
    /// </summary>
    public void RefreshBuilding()
    {
        this.selectBuilding.Refresh(true);
    }

    /// <summary>
    /// Converts a remaining time in seconds into a cash cost, using a lower rate for each later
    /// day. Each result is truncated to an int. For example, 90000 gives 720 (86400/60 × 0.5) plus
    /// 18 (3600/60 × 0.3), so 738.
    /// </summary>
    public int GetNowCompleteCash(int _time)
    {
        this.alltempcash = 0;
        this.cashindex = 0;
        this.cashnum = 0;

        // The time is used in chunks of at most 86400 seconds. A zero or negative time skips the
        // loop.
        while (_time > 0)
        {
            if (_time > 86400)
            {
                this.tempcashtime = 86400;
                _time -= 86400;
            }
            else
            {
                this.tempcashtime = _time;
                _time = 0;
            }


            // The first chunk costs 0.5 per minute, the second 0.3, and the third and every later
            // chunk 0.25.
            if (this.cashindex == 0)
            {
                this.alltempcash += (int)(this.tempcashtime / 60f * 0.5f);
            }
            else if (this.cashindex == 1)
            {
                this.alltempcash += (int)(this.tempcashtime / 60f * 0.3f);
            }
            else
            {
                this.alltempcash += (int)(this.tempcashtime / 60f * 0.25f);
            }


            this.cashindex++;
        }
        // A result below one cash, such as 30 s giving 0.25 and truncating to 0, is raised to 1.
        // This includes zero or negative input.
        if (this.alltempcash == 0)
        {
            this.alltempcash = 1;
        }
        // During the tutorial the cost is always 0, overriding the minimum of 1.
        if (isTutoing)
        {
            this.alltempcash = 0;
        }
        return this.alltempcash;
    }

    /// <summary>
    /// Converts a gold amount to cash by integer division by the "cash_percent" game-data value,
    /// with a minimum of 1 for any nonzero gold.
    /// </summary>
    public int GetBuyGold_Cash(int tempgold)
    {
        this.tempcash2 = 0;
        // With a divisor of 100, 250 gold gives 2 and 50 gold gives 0. int.Parse throws on a
        // non-numeric value, and a divisor of 0 throws DivideByZeroException.
        this.tempcash2 = (int)(tempgold / int.Parse(DataBase.Instance.gamedataList["cash_percent"]));

        // Any result below one, including one from negative gold, is raised to 1.
        if (this.tempcash2 < 1)
        {
            this.tempcash2 = 1;
        }

        // Checked last so that zero gold costs zero cash even after the minimum above.
        if (tempgold == 0)
        {
            this.tempcash2 = 0;
        }

        return this.tempcash2;
    }


    /// <summary>
    /// Finds a building by its index, used as the child name under buildMng. Returns null when
    /// there is no such child. GetComponent returns null when the child has no Building.
    /// </summary>
    public Building GetFindBuildingObj(string _index)
    {
        // Transform.Find searches by name or path below buildMng, not across the whole scene.
        this.tempTrans = this.buildMng.transform.Find(_index);

        if (this.tempTrans != null)
        {
            this.tempObj = this.tempTrans.gameObject;
            return this.tempObj.GetComponent<Building>();
        }
        return null;
    }

    /// <summary>
    /// Only plays the click sound and closes nothing.
    /// </summary>
    void PopupViewClose()
    {
        AudioManager.Instance.Play(9);
    }

    /// <summary>
    /// Hides the parent of the clicked object, with sound 9. Unlike ParentClose, it makes no
    /// ClosePopupWorldCheck call.
    /// </summary>
    void RealParentClose(GameObject g)
    {
        AudioManager.Instance.Play(9);
        g.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides every big panel that exists. When called with a clicked object g, it then walks
    /// popupStack from the top to restore the panel that was under the one being closed.
    /// </summary>
    public void CloseBigPanel(GameObject g = null)
    {
        // Sound 72 is the close sound. Nested ClosePopupWindow(false) is silent, so it plays once.
        AudioManager.Instance.Play(72);
        ClosePopupWindow(false);

        // Each panel is checked first because most are created lazily and may still be null.
        if (this.panel_all)
        {
            this.panel_all.SetActive(false);
        }
        if (this.panel_barracks)
        {
            this.panel_barracks.SetActive(false);
        }
        if (this.panel_friend)
        {
            this.panel_friend.SetActive(false);
        }
        if (this.panel_blackplace)
        {
            this.panel_blackplace.SetActive(false);
        }
        if (this.panel_guild)
        {
            this.panel_guild.SetActive(false);
        }
        if (this.panel_blacksmith)
        {
            this.panel_blacksmith.SetActive(false);
        }
        if (this.panel_myzip)
        {
            this.panel_myzip.SetActive(false);
        }
        if (this.panel_shop)
        {
            this.panel_shop.SetActive(false);
        }
        if (this.panel_lab)
        {
            this.panel_lab.SetActive(false);
        }
        if (this.panel_aibattle)
        {
            this.panel_aibattle.SetActive(false);
        }
        if (this.panel_goldcart)
        {
            this.panel_goldcart.SetActive(false);
        }
        if (this.panel_dailystage)
        {
            this.panel_dailystage.SetActive(false);
        }
        if (this.panel_stageinfo)
        {
            this.panel_stageinfo.SetActive(false);
        }
        if (this.panel_sotang)
        {
            this.panel_sotang.SetActive(false);
        }
        if (this.panel_book)
        {
            this.panel_book.SetActive(false);
        }
        if (this.panel_infinityd)
        {
            this.panel_infinityd.SetActive(false);
        }
        if (this.panel_seasonshop)
        {
            this.panel_seasonshop.SetActive(false);
        }
        if (this.panel_mail)
        {
            this.panel_mail.SetActive(false);
        }
        if (this.panel_build)
        {
            this.panel_build.SetActive(false);
        }
        if (this.panel_mainmission)
        {
            this.panel_mainmission.SetActive(false);
        }

        // Restoring runs only when g is passed. Internal calls with null just close everything.
        if (g != null)
        {
            for (int i = this.popupStack.Count - 1; i >= 0; i--)
            {
                // Barracks, lab and blacksmith each reopen with their own title, close-button
                // target and re-init, and they stop the walk with break.
                if (this.popupStack[i] == this.panel_barracks)
                {
                    this.btn_all_close.target = this.panel_barracks;
                    this.SetBigTitle(Language.Instance.GetText(315) + " " + (SaveLoadManager.Instance.GetBuildIndexOrder("barracks", mng_barrack.lastIndex) + 1));
                    this.panel_all.SetActive(true);
                    this.panel_barracks.SetActive(true);
                    mng_barrack.Init(mng_barrack.lastIndex);
                    break;
                }

                if (this.popupStack[i] == this.panel_lab)
                {
                    this.panel_all.SetActive(true);
                    this.SetBigTitle(Language.Instance.GetText(312));
                    this.btn_all_close.target = this.panel_lab;
                    this.panel_lab.SetActive(true);
                    this.mng_lab.Init_Char();
                    this.mng_lab.Init_Pet();
                    this.mng_lab.Init_Solidier();
                    break;
                }
                else if (this.popupStack[i] == this.panel_blacksmith)
                {
                    this.panel_all.SetActive(true);
                    this.SetBigTitle(Language.Instance.GetText(311));
                    this.btn_all_close.target = this.panel_blacksmith;
                    this.panel_blacksmith.SetActive(true);
                    this.mng_blacksmith.Init_Scroll();
                    break;
                }
                else if (this.popupStack[i] == this.panel_aibattle)
                {
                    // The aibattle, daily, infinity and seasonshop branches have no break. The
                    // walk goes on down the stack, and a later match can change the title and
                    // close-button target.
                    this.panel_all.SetActive(true);
                    this.btn_all_close.target = this.panel_aibattle;
                    this.SetBigTitle(Language.Instance.GetText(308));
                    this.panel_aibattle.SetActive(true);
                }
                else if (this.popupStack[i] == this.panel_dailystage)
                {
                    this.btn_all_close.target = this.panel_dailystage;
                    this.SetBigTitle(Language.Instance.GetText(306));
                    this.panel_all.SetActive(true);
                    this.panel_dailystage.SetActive(true);
                }
                else if (this.popupStack[i] == this.panel_infinityd)
                {
                    this.btn_all_close.target = this.panel_infinityd;
                    this.SetBigTitle(Language.Instance.GetText(727));
                    this.panel_all.SetActive(true);
                    this.panel_infinityd.SetActive(true);
                }
                else if (this.popupStack[i] == this.panel_seasonshop)
                {
                    this.btn_all_close.target = this.panel_seasonshop;
                    this.SetBigTitle(Language.Instance.GetText(897));
                    this.panel_all.SetActive(true);
                    this.panel_seasonshop.SetActive(true);
                }
                // This check starts a new if chain, so sotang or stageinfo is tested even when an
                // earlier branch in this iteration matched.
                if (this.popupStack[i] == this.panel_sotang)
                {
                    this.panel_sotang.SetActive(true);
                }

                else if (this.popupStack[i] == this.panel_stageinfo)
                {
                    this.panel_stageinfo.SetActive(true);
                    this.mng_stageinfo.Refresh();
                }
            }
        }
        // Runs last so the popup bookkeeping sees panel_all's final state after any restore.
        this.ClosePopupWorldCheck(this.panel_all);
    }

    /// <summary>
    /// Shows the platform achievements UI when the local user is signed in. Otherwise it opens the
    /// "nmo" popup.
    /// </summary>
    void OpenAchevementBoard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            BackGround.Instance.OpenPopup("nmo");
        }
    }

    /// <summary>
    /// Hides popup_window. Callers that chain several closes pass false so that only one close
    /// sound plays.
    /// </summary>
    public void ClosePopupWindow(bool issound = true)
    {
        if (issound)
        {
            AudioManager.Instance.Play(72);
        }
        this.ClosePopupWorldCheck(this.popup_window);
        this.popup_window.SetActive(false);
    }

    /// <summary>
    /// Passes g to ClosePopupWorldCheck but always hides popup_window, whatever g is.
    /// </summary>
    public void ClosePopupWindow(GameObject g)
    {
        AudioManager.Instance.Play(72);
        this.ClosePopupWorldCheck(g);
        this.popup_window.SetActive(false);
    }

    /// <summary>
    /// Closes the parent of the clicked object with the close sound and checks that parent against
    /// the popup bookkeeping.
    /// </summary>
    void ParentClose(GameObject g)
    {
        AudioManager.Instance.Play(72);
        this.ClosePopupWorldCheck(g.transform.parent.gameObject);
        g.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Draws the themes 1 to 9 in random order, groups infinity monsters by theme, and picks one
    /// monster from each of the first five drawn themes into a newline-joined string.
    /// </summary>
    void TestMonster()
    {
        int[] random = new int[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };

        for (int i = 0; i < 9; i++)
        {
            // Random.Range with int bounds excludes the maximum, so each draw is 1 to 9.
            random[i] = UnityEngine.Random.Range(1, 10);

            for (int j = 0; j < i; j++)
            {
                if (i != j)
                {
                    if (random[i] == random[j])
                    {
                        // On a duplicate, i is decremented and the loop's i++ brings it back, so
                        // the same slot is drawn again until all nine values differ.
                        i--;
                        break;
                    }
                }
            }
        }

        // The nine theme lists are cleared first so that repeated calls don't pile up keys.
        this.temaMonsters1.Clear();
        this.temaMonsters2.Clear();
        this.temaMonsters3.Clear();
        this.temaMonsters4.Clear();
        this.temaMonsters5.Clear();
        this.temaMonsters6.Clear();
        this.temaMonsters7.Clear();
        this.temaMonsters8.Clear();
        this.temaMonsters9.Clear();

        // A monster whose tema is outside 1 to 9 is not put in any list.
        foreach (KeyValuePair<string, DataBase._tagInfinityMonster> monster in DataBase.Instance.infinity_monster)
        {
            if (monster.Value.tema == 1)
            {
                this.temaMonsters1.Add(monster.Key);
            }
            if (monster.Value.tema == 2)
            {
                this.temaMonsters2.Add(monster.Key);
            }
            if (monster.Value.tema == 3)
            {
                this.temaMonsters3.Add(monster.Key);
            }
            if (monster.Value.tema == 4)
            {
                this.temaMonsters4.Add(monster.Key);
            }
            if (monster.Value.tema == 5)
            {
                this.temaMonsters5.Add(monster.Key);
            }
            if (monster.Value.tema == 6)
            {
                this.temaMonsters6.Add(monster.Key);
            }
            if (monster.Value.tema == 7)
            {
                this.temaMonsters7.Add(monster.Key);
            }
            if (monster.Value.tema == 8)
            {
                this.temaMonsters8.Add(monster.Key);
            }
            if (monster.Value.tema == 9)
            {
                this.temaMonsters9.Add(monster.Key);
            }
        }

        // Only the first five of the nine drawn themes are used.
        List<string> temp = new List<string>();
        temp.Add(this.SelectTestMonster(random[0]));
        temp.Add(this.SelectTestMonster(random[1]));
        temp.Add(this.SelectTestMonster(random[2]));
        temp.Add(this.SelectTestMonster(random[3]));
        temp.Add(this.SelectTestMonster(random[4]));


        // The string is built locally and not returned or stored.
        string str = string.Empty;

        for (int i = 0; i < temp.Count; i++)
        {
            str += temp[i] + "\n";
        }
    }

    /// <summary>
    /// Returns a random monster key from the list for tema 1 to 9, or an empty string for any other
    /// value.
    /// </summary>
    string SelectTestMonster(int tema)
    {
        int index;

        if (tema == 1)
        {
            // The list must not be empty. Range(0, 0) returns 0, and indexing an empty list
            // throws.
            index = UnityEngine.Random.Range(0, this.temaMonsters1.Count);
            return this.temaMonsters1[index];
        }
        else if (tema == 2)
        {
            index = UnityEngine.Random.Range(0, this.temaMonsters2.Count);
            return this.temaMonsters2[index];
        }
        else if (tema == 3)
        {
            index = UnityEngine.Random.Range(0, this.temaMonsters3.Count);
            return this.temaMonsters3[index];
        }
        else if (tema == 4)
        {
            index = UnityEngine.Random.Range(0, this.temaMonsters4.Count);
            return this.temaMonsters4[index];
        }
        else if (tema == 5)
        {
            index = UnityEngine.Random.Range(0, this.temaMonsters5.Count);
            return this.temaMonsters5[index];
        }
        else if (tema == 6)
        {
            index = UnityEngine.Random.Range(0, this.temaMonsters6.Count);
            return this.temaMonsters6[index];
        }
        else if (tema == 7)
        {
            index = UnityEngine.Random.Range(0, this.temaMonsters7.Count);
            return this.temaMonsters7[index];
        }
        else if (tema == 8)
        {
            index = UnityEngine.Random.Range(0, this.temaMonsters8.Count);
            return this.temaMonsters8[index];
        }
        else if (tema == 9)
        {
            index = UnityEngine.Random.Range(0, this.temaMonsters9.Count);
            return this.temaMonsters9[index];
        }

        return string.Empty;
    }

    /// <summary>
    /// Starts the upgrade coroutine with the gold price and time from buildStatList. The key is the
    /// type plus the level, such as "barracks_3", and a missing key throws KeyNotFoundException.
    /// </summary>
    public void Coroutine_BuildingUpgrade(string _myType, string _myCode, int _myLevel, bool _isGold, SaveLoadManager.CallBack_Void CallBack_Upgrade)
    {
        StartCoroutine(SaveLoadManager.Instance.SetBuildingLevelUp(_myType, _myCode, DataBase.Instance.buildStatList[_myType + "_" + _myLevel].price_gold, DataBase.Instance.buildStatList[_myType + "_" + _myLevel].time, CallBack_Upgrade));
    }

    
    /// <summary>
    /// Hides the main-mission alert, waits for GetMainMission to finish, then runs CheckNewMission.
    /// </summary>
    IEnumerator SetMainMission()
    {
        this.alert_mainmission.SetActive(false);
        // Starting by name needs a GetMainMission coroutine on this MonoBehaviour. Yielding on it
        // means CheckNewMission runs only after it completes.
        yield return StartCoroutine("GetMainMission");
        CheckNewMission();
    }
}
