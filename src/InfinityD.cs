/*
 * Drives the infinity-mode popup, which has two tabs. One is a paged list of ten stage buttons,
 * built from the saved infinity progress. The other is a shop of infinity-coin items, whose
 * remaining-purchase counts come from the server. StartInit must run once first, because it caches
 * the info labels and loads the shop prefab. Init is then called each time the popup opens; it
 * builds the stage page and fetches shop counts once per lifetime. A purchase runs ClickBuy, then
 * RealBuy, then FinishInfinityBuy. clickitem and selectObject carry the chosen slot across that
 * confirm popup, and ShopInit redraws every slot from shopBuyList.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System;

public class InfinityD : MonoBehaviour
{
    public MenuManager menuMng;

    public GameObject panel_stage;
    public GameObject panel_shop;

    public UILabel label_smalltitle;

    public GameObject btn_left;
    public GameObject btn_right;

    public UIScrollView scroll_shop;

    public UISprite menu_out_stage;
    public UISprite menu_out_shop;

    public UILabel label_count;
    public UILabel label_infinitycoin;

    public UISprite[] stagelist_icon = new UISprite[10];
    public UISprite[] stagelist_out = new UISprite[10];
    public UILabel[] stagelist_label = new UILabel[10];

    public GameObject[] infoobj = new GameObject[7];
    /// <summary>
    /// Filled by StartInit from infoobj by index, so infoobj must not hold more than seven entries
    /// or StartInit throws an index error.
    /// </summary>
    readonly UILabel[] info_title = new UILabel[7];
    readonly UILabel[] info_info = new UILabel[7];

    /// <summary>
    /// Guards AddPopup in Init so the popup is registered once per opening; OnDisable and Close set
    /// it back to true.
    /// </summary>
    private bool isFirstInit = true;

    /// <summary>
    /// mystage is the saved infinity stage clamped to the game-data maximum; startstage is the page
    /// currently shown and maxpage the last page the player may browse to.
    /// </summary>
    private int mystage = 0;
    private int mystage_real = 0;

    private int startstage = 0;
    private int maxpage = 0;

    /// <summary>
    /// clickitem and selectObject hold the shop key and slot chosen in ClickBuy until the purchase
    /// callback; a second ClickBuy before confirming overwrites both.
    /// </summary>
    private string clickitem = "";

    private GameObject prefab_shop;

    private GameObject selectObject;

    private int fullnum = 0;
    /// <summary>
    /// FullAni shows frames 0 to fullmax inclusive, so 41 frames at 0.05 s each, about 2 s.
    /// </summary>
    private int fullmax = 40;

    /// <summary>
    /// Shop key to number already bought, filled from the server response and then incremented
    /// locally after each purchase.
    /// </summary>
    readonly System.Collections.Generic.Dictionary<string, int> shopBuyList = new System.Collections.Generic.Dictionary<string, int>();

    /// <summary>
    /// Set once the server counts have been received, so later Init calls skip the network request
    /// and keep the locally updated counts.
    /// </summary>
    private bool firstShopLoad = false;

    #region # 초기화 & 인피니티 코인
    public void StartInit(MenuManager _mng)
    {
        menuMng = _mng;

        for (int i = 0; i < infoobj.Length; i++)
        {
            info_title[i] = infoobj[i].transform.Find("label_title").GetComponent<UILabel>();
            info_info[i] = infoobj[i].transform.Find("label_info").GetComponent<UILabel>();

            // Titles and descriptions use two consecutive text-id blocks offset by the slot index,
            // so with seven slots the titles take 1550 to 1556 and the descriptions 1557 to 1563.
            info_title[i].text = Language.Instance.GetText(1550 + i);
            info_info[i].text = Language.Instance.GetText(1557 + i);

            info_title[i].MakePixelPerfect();
            info_info[i].MakePixelPerfect();
        }

        // ShopInit instantiates this prefab for slots it cannot find, so StartInit must run before
        // the first ShopInit.
        prefab_shop = Resources.Load("UI/shop_item") as GameObject;

        transform.localPosition = Vector3.zero;
    }

    private void SetInfinityCoin()
    {
        label_infinitycoin.text = SaveLoadManager.Instance.GetProperty("infinitycoin").ToString();
        label_infinitycoin.MakePixelPerfect();
    }
    #endregion

    #region # 메뉴 이동
    private void ChangeMenu(GameObject g)
    {
        // Button messages pass the clicked object, so its name must be exactly "menu_stage" or
        // "menu_shop".
        ChangeMenu(g.name);
    }

    private void ChangeMenu(string menuname)
    {
        // The click sound plays even for an unknown name, which otherwise falls through the switch
        // and changes nothing.
        AudioManager.Instance.Play(9, false, "effect", 1);

        switch (menuname)
        {
            case "menu_stage":
                panel_stage.SetActive(true);
                panel_shop.SetActive(false);

                menu_out_stage.spriteName = "tab_infinity_stage_on";
                menu_out_shop.spriteName = "tab_infinity_shop_off";

                label_smalltitle.text = Language.Instance.GetText(727);
                break;
            case "menu_shop":
                panel_stage.SetActive(false);
                panel_shop.SetActive(true);

                // Resets the scroll position each time the shop tab is shown, so it always opens
                // at the first item.
                scroll_shop.InvokeReset();

                menu_out_stage.spriteName = "tab_infinity_stage_off";
                menu_out_shop.spriteName = "tab_infinity_shop_on";

                label_smalltitle.text = Language.Instance.GetText(313);
                break;
        }
    }
    #endregion

    #region # 인피니티 상점 제품 수량 가져오기
    private IEnumerator GetInfinityShopCount()
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);

        BackGround.ServerCallback sv = delegate (bool iserror, string wwwtext)
        {
            if (!iserror)
            {
                // A literal "error" body means the request itself succeeded, so error code 0 is
                // shown; a transport failure goes to the else branch with code 1.
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("INFINITYSHOPLOAD", 0);
                }
                else
                {
                    // The map is cleared before filling, so each response fully replaces any
                    // earlier counts; Dictionary.Add still throws if one response repeats an
                    // itemname.
                    firstShopLoad = true;
                    shopBuyList.Clear();

                    var jarray = JArray.Parse(wwwtext);

                    foreach (JObject item in jarray)
                    {
                        // Each element is expected to be a JSON object with string-convertible
                        // "itemname" and integer "itemcount" fields; a missing field or
                        // non-numeric count throws here.
                        shopBuyList.Add(item["itemname"].ToString(), int.Parse(item["itemcount"].ToString()));
                    }

                    ShopInit();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("INFINITYSHOPLOAD", 1);
            }
        };

        // The request runs as a coroutine owned by BackGround, so StopAllCoroutines on this object
        // does not cancel it, and the callback can still fire after the popup closes.
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "INFINITY/getInfinityShopCount.php", "shop_infinity", sv, true));
    }
    #endregion

    #region # Init
    public void Init()
    {
        menuMng.worldCol.SetActive(true);

        label_count.text = SaveLoadManager.Instance.GetSaveData("clover");

        int maxstage = int.Parse(DataBase.Instance.gamedataList["infinity_maxstage"]);

        mystage = int.Parse(SaveLoadManager.Instance.GetSaveData("infinitystage"));

        // Clamps saved progress to the game-data cap, so a save beyond the cap shows the last
        // stage as current.
        if (mystage > maxstage)
        {
            mystage = maxstage;
        }

        mystage_real = mystage;

        int temptenindex = 0;

        // Ten stages per page, with the page holding the current stage opened and also used as the
        // last browsable page. For example, mystage 23 gives (22)/10 = 2, so labels 21 to 30 show.
        // For mystage 0, C# integer division truncates -1/10 to 0, so page 0 is used.
        maxpage = (mystage - 1) / 10;
        startstage = (mystage - 1) / 10;

        temptenindex = startstage * 10;

        if (startstage == 0)
        {
            btn_left.SetActive(false);
        }
        else
        {
            btn_left.SetActive(true);
        }

        // With startstage equal to maxpage, Init always hides the right arrow, because the opening
        // page is already the last one.
        if (startstage == maxpage)
        {
            btn_right.SetActive(false);
        }
        else
        {
            btn_right.SetActive(true);
        }

        InitStageList(temptenindex);

        scroll_shop.InvokeReset();

        ChangeMenu("menu_stage");
        SetInfinityCoin();

        if (isFirstInit)
        {
            isFirstInit = false;

            menuMng.AddPopup(gameObject);
        }

        // Fetches counts only until a response has arrived; after that, ShopInit is driven by
        // purchases. Until then, ShopInit has not built any shop slots.
        if (!firstShopLoad)
        {
            StartCoroutine("GetInfinityShopCount");
        }

        // The tutorial opens only if no tutorial panel is already showing and the saved trigger
        // string lacks the "|22|" marker.
        if (!menuMng.panel_tuto.activeSelf && !SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|22|"))
        {
            menuMng.panel_tuto.SetActive(true);
            menuMng.panel_tuto.GetComponent<TutorialManager>().SelectTutorial("32");
        }
    }

    private void PageLeft()
    {
        // Steps back one page, clamping at 0 and hiding the left arrow there; the right arrow is
        // always re-shown because a later page now exists.
        startstage--;
        btn_right.SetActive(true);

        if (startstage <= 0)
        {
            startstage = 0;
            btn_left.SetActive(false);
        }

        InitStageList(startstage * 10);
    }

    private void PageRight()
    {
        // Steps forward one page, clamping at maxpage and hiding the right arrow there, so the
        // player never browses past the page of the current stage.
        startstage++;
        btn_left.SetActive(true);

        if (startstage >= maxpage)
        {
            startstage = maxpage;
            btn_right.SetActive(false);
        }

        InitStageList(startstage * 10);
    }

    private void InitStageList(int temptenindex)
    {
        for (int i = 0; i < 10; i++)
        {
            stagelist_label[i].text = (temptenindex + (i + 1)) + string.Empty;

            // Runs once per slot and compares against the same game-data cap that Init clamped
            // mystage to.
            if (mystage_real > int.Parse(DataBase.Instance.gamedataList["infinity_maxstage"]))
            {
                stagelist_icon[i].GetComponent<BoxCollider>().enabled = false;
                stagelist_icon[i].spriteName = "infinity_stage_now";
                stagelist_out[i].enabled = false;
            }
            else
            {
                // For example, with mystage 23 on page 2, slots 21 and 22 are cleared and
                // clickable, 23 is clickable with the current-stage outline, and 24 to 30 are
                // locked with their colliders off.
                if (temptenindex + (i + 1) < mystage)
                {
                    stagelist_icon[i].GetComponent<BoxCollider>().enabled = true;
                    stagelist_icon[i].spriteName = "infinity_stage_now";
                    stagelist_out[i].enabled = false;
                }
                else if (temptenindex + (i + 1) == mystage)
                {
                    stagelist_icon[i].GetComponent<BoxCollider>().enabled = true;
                    stagelist_icon[i].spriteName = "infinity_stage_now";
                    stagelist_out[i].enabled = true;
                    stagelist_out[i].spriteName = "infinity_stage_back_now";
                }
                else
                {
                    stagelist_icon[i].GetComponent<BoxCollider>().enabled = false;
                    stagelist_icon[i].spriteName = "infinity_stage_noclear";
                    stagelist_out[i].enabled = true;
                    stagelist_out[i].spriteName = "infinity_stage_back_noclear";
                }
            }
        }
    }

    public void ClickStage(GameObject g)
    {
        AudioManager.Instance.Play(9, false, "effect", 1);

        DataBase.Instance.selectstage = "infinity";
        // The stage number is the page offset plus the button's name, so button objects must be
        // named "1" to "10". For example, page 2 with button "3" opens stage 23.
        menuMng.mng_stageinfo.Init(string.Empty, "infinity", 0, ((startstage * 10) + int.Parse(g.name)));
    }
    #endregion

    #region # 인피니티 상점
    private void ShopInit()
    {
        bool enable = false;
        int index = 0;
        UILabel labelName;
        UILabel labelPrice;
        UISprite spriteIcon;
        UISprite spritePriceIcon;
        UILabel labelBuyMax;
        UISprite backSprite;
        UIButtonMessage buttonMessage;

        foreach (System.Collections.Generic.KeyValuePair<string, DataBase._tagInfinityShop> item in DataBase.Instance.infinity_shop)
        {
            enable = false;
            // Slots are looked up by shop key because each slot is renamed to its key at the end
            // of the loop, so repeated ShopInit calls reuse slots instead of duplicating them.
            Transform t = scroll_shop.transform.Find(item.Key);

            GameObject go;

            if (t == null)
            {
                go = Instantiate(prefab_shop) as GameObject;
                go.transform.parent = scroll_shop.transform;
                // New slots are laid out 220 units apart in the dictionary's enumeration order,
                // using the loop index counted over all shop entries.
                go.transform.localPosition = new Vector3(220 * index, 0, 0);
                go.transform.localScale = Vector3.one;
                go.transform.Find("icon_best").gameObject.SetActive(false);
                go.transform.Find("cashplus_on").gameObject.SetActive(false);
            }
            else
            {
                go = t.gameObject;
            }

            int savedCount = 0;
            
            if (shopBuyList.ContainsKey(item.Key))
            {
                savedCount = shopBuyList[item.Key];
            }

            labelName = go.transform.Find("label_name").GetComponent<UILabel>();
            labelPrice = go.transform.Find("label_input").GetComponent<UILabel>();
            spriteIcon = go.transform.Find("img").GetComponent<UISprite>();
            spritePriceIcon = go.transform.Find("icon_input").GetComponent<UISprite>();
            labelBuyMax = go.transform.Find("label_much").GetComponent<UILabel>();
            backSprite = go.transform.Find("back").GetComponent<UISprite>();
            buttonMessage = go.GetComponent<UIButtonMessage>();

            // Keys not listed here keep the prefab's default icon, name and price text, but still
            // get the remaining count and price colour.
            switch (item.Key)
            {
                case "whiteskull":
                    spriteIcon.spriteName = "bigitem_skull158";
                    labelName.text = Language.Instance.GetText(453);
                    labelPrice.text = item.Value.price.ToString();
                    break;
                case "goldskull":
                    spriteIcon.spriteName = "bigitem_goldskull158";
                    labelName.text = Language.Instance.GetText(454);
                    labelPrice.text = item.Value.price.ToString();
                    break;
                case "socketsuccess":
                    if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                    {
                        spriteIcon.spriteName = "bigitem_socketsuccess_iran";
                    }
                    else
                    {
                        spriteIcon.spriteName = "bigitem_socketsuccess";
                    }

                    labelName.text = Language.Instance.GetText(265).Replace("#", "\n");
                    labelPrice.text = item.Value.price.ToString();
                    break;
                case "runeoptionchange":
                    if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                    {
                        spriteIcon.spriteName = "bigitem_runeoptionchange_iran";
                    }
                    else
                    {
                        spriteIcon.spriteName = "bigitem_runeoptionchange";
                    }

                    labelName.text = Language.Instance.GetText(266).Replace("#", "\n");
                    labelPrice.text = item.Value.price.ToString();
                    break;
                case "sotang":
                    spriteIcon.spriteName = "bigitem_sotang_158";
                    labelName.text = Language.Instance.GetText(642);
                    labelPrice.text = item.Value.price.ToString();
                    break;
                case "itemgacha":
                    spriteIcon.spriteName = "ticket_itemgacha_big";
                    labelName.text = Language.Instance.GetText(652);
                    labelPrice.text = item.Value.price.ToString();
                    break;
                case "runecash":
                    spriteIcon.spriteName = "ticket_runecash_big";
                    labelName.text = Language.Instance.GetText(662).Replace("#", "\n");
                    labelPrice.text = item.Value.price.ToString();
                    break;
            }

            // Remaining purchases are clamped at zero. For example, maxcount 5 with 7 already
            // bought shows 0 and not -2.
            int tempNumber = item.Value.maxcount - savedCount;
            if (tempNumber < 0)
            {
                tempNumber = 0;
            }

            labelBuyMax.transform.localPosition = new Vector3(0, -120, 0);
            // The localized text has its "X" placeholder replaced by the remaining count.
            labelBuyMax.text = Language.Instance.GetText(592).Replace("X", tempNumber.ToString());
            spriteIcon.MakePixelPerfect();
            spritePriceIcon.atlas = menuMng.GetAtlas("popup");
            spritePriceIcon.atlas = menuMng.GetAtlas("commonicon");
            spritePriceIcon.spriteName = "icon_infinitycoin";

            // Prices the player cannot currently afford are drawn in red; the slot stays
            // clickable, and the purchase itself goes through BuyOtherItem.
            if (SaveLoadManager.Instance.GetProperty("infinitycoin") < item.Value.price)
            {
                labelPrice.color = Constants.COLOR_DEFAULTRED;
                enable = false;
            }
            else
            {
                labelPrice.color = Color.white;
            }

            spritePriceIcon.MakePixelPerfect();

            if (tempNumber == 0)
            {
                // An empty function name makes the sold-out slot's button send nothing, so no
                // ClickBuy can start for it.
                buttonMessage.functionName = string.Empty;
                backSprite.atlas = menuMng.GetAtlas("popup");
                backSprite.spriteName = "slot_normal";
                labelPrice.gameObject.SetActive(false);
                spritePriceIcon.gameObject.SetActive(false);
                go.transform.Find("back_input").gameObject.SetActive(false);
                go.transform.Find("back_not").gameObject.SetActive(true);
            }
            else
            {
                go.transform.Find("back_not").gameObject.SetActive(false);
                // Routes the slot's click to ClickBuy on this object, which receives the slot
                // GameObject whose name is the shop key.
                buttonMessage.target = gameObject;
                buttonMessage.functionName = "ClickBuy";

                if (enable)
                {
                    backSprite.atlas = menuMng.GetAtlas("popup");
                    backSprite.spriteName = "slot_on";
                }
                else
                {
                    backSprite.atlas = menuMng.GetAtlas("popup");
                    backSprite.spriteName = "slot_normal";
                }
            }
            labelName.MakePixelPerfect();
            go.name = item.Key.ToString();
            index++;
        }
        // Recomputes scroll bounds after slots may have been created or changed.
        scroll_shop.InvokeReset();
    }

    private void ClickBuy(GameObject g)
    {
        AudioManager.Instance.Play(9, false, "effect", 1);

        selectObject = g;
        clickitem = g.name;
        // Opens a confirmation window; confirming calls RealBuy on this object by name.
        menuMng.OpenPopupWindow(Language.Instance.GetText(207), gameObject, "RealBuy");
    }

    private void RealBuy()
    {
        menuMng.ClosePopupWindow(true);
        // Buys one unit priced in infinity coins at the shop-table price. The coroutine runs on
        // SaveLoadManager, so it is not stopped when this popup disables, and FinishInfinityBuy is
        // passed as the completion callback.
        SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyOtherItem("infinity", clickitem, 1, "infinitycoin", DataBase.Instance.infinity_shop[clickitem].price, FinishInfinityBuy));
    }

    private void FinishInfinityBuy()
    {
        SetInfinityCoin();

        // Updates the local count instead of asking the server again, because firstShopLoad stops
        // Init from refetching.
        if (shopBuyList.ContainsKey(clickitem))
        {
            shopBuyList[clickitem]++;
        }
        else
        {
            shopBuyList.Add(clickitem, 1);
        }

        FinishBuy(selectObject);
        // Redraws every slot, so the bought item's remaining count and all affordability colours
        // reflect the new coin balance.
        ShopInit();
    }

    private void FinishBuy(GameObject g)
    {
        // Re-parents the shared menu effects onto the bought slot so both play centred on it.
        menuMng.fulleffect.transform.parent = g.transform;
        menuMng.fullbackeffect.transform.parent = g.transform;
        menuMng.fulleffect.transform.localPosition = Vector3.zero;
        menuMng.fullbackeffect.transform.localPosition = Vector3.zero;

        menuMng.fullbackeffect.depth = -3;

        // Both coroutines were started by name, so stopping by name works here; a quick second
        // purchase restarts the effects from frame 0 and full alpha.
        StopCoroutine("FullAni");
        StopCoroutine("FullBackAni");

        StartCoroutine("FullAni");
        StartCoroutine("FullBackAni");
    }

    private IEnumerator FullAni()
    {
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

    private IEnumerator FullBackAni()
    {
        menuMng.fullbackeffect.gameObject.SetActive(true);
        menuMng.fullbackeffect.alpha = 1f;

        // Holds full opacity for 0.3 s, then fades 0.05 every 0.02 s, about 20 steps or 0.4 s,
        // before hiding the effect.
        yield return new WaitForSeconds(0.3f);

        while (true)
        {
            menuMng.fullbackeffect.alpha -= 0.05f;

            yield return new WaitForSeconds(0.02f);

            if (menuMng.fullbackeffect.alpha <= 0f)
            {
                menuMng.fullbackeffect.gameObject.SetActive(false);
                break;
            }
        }
    }
    #endregion

    #region # DISABLE & CLOSE
    private void OnDisable()
    {
        // Stops the fetch and effect coroutines this object owns and re-arms popup registration,
        // so the next Init registers the popup again.
        StopAllCoroutines();

        isFirstInit = true;

        menuMng.fulleffect.GetComponent<DisableParent>().Init();
        menuMng.fullbackeffect.GetComponent<DisableParent>().Init();
    }

    public void Close()
    {
        // Resets the same state as OnDisable before deactivating; PushPopup and CloseBigPanel
        // receive this gameObject, which Init passed to AddPopup when it opened.
        StopAllCoroutines();

        isFirstInit = true;

        menuMng.PushPopup(gameObject);
        menuMng.CloseBigPanel(gameObject);
        gameObject.SetActive(false);
    }
    #endregion
}
