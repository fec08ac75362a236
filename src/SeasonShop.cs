/*
 * Shows a season shop of items priced in the "redsocks" currency and records purchases through the
 * server. Init opens the panel and, only until one load succeeds, fetches the player's per-item
 * purchase counts, whose callback fills shopBuyList and calls ShopInit. ShopInit builds or
 * refreshes one slot per entry of DataBase.Instance.redsocks_shop, showing the remaining count and
 * wiring clicks to ClickBuy. ClickBuy asks for confirmation, RealBuy sends the purchase, and
 * FinishSeasonShopBuy bumps the local count, plays the slot effect and rebuilds the slots.
 * StartInit must run before Init, since it sets the menu manager and loads the slot prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;

public class SeasonShop : MonoBehaviour
{
    public MenuManager menuMng;

    public UIScrollView scroll_shop;
    public UILabel label_coin;

    /// <summary>
    /// Slot template loaded in StartInit; ShopInit instantiates it for each item key that has no
    /// slot yet.
    /// </summary>
    GameObject prefab_shop;

    /// <summary>
    /// Cleared on the first Init, which registers the panel with menuMng.AddPopup; OnDisable and
    /// Close set it back so the next opening registers again.
    /// </summary>
    bool isFirstInit = true;

    /// <summary>
    /// Set only after a server response parses, and never cleared here, so later openings reuse the
    /// cached counts instead of fetching again.
    /// </summary>
    bool firstShopLoad;

    int mystage_real;
    int startstage;
    int maxpage;

    /// <summary>
    /// Key of the item awaiting confirmation, taken from the slot's object name; RealBuy and
    /// FinishSeasonShopBuy read it after the popup returns.
    /// </summary>
    string clickitem;

    /// <summary>
    /// Item key to number already bought; keys missing here count as zero purchases.
    /// </summary>
    Dictionary<string, int> shopBuyList = new Dictionary<string, int>();

    GameObject selectObject;

    /// <summary>
    /// Frame index for FullAni; it runs from 0 up to fullmax inclusive, so 41 frames are shown.
    /// </summary>
    int fullnum;
    int fullmax = 40;

    public void StartInit(MenuManager _mng)
    {
        menuMng = _mng;
        
        prefab_shop = Resources.Load("UI/shop_item") as GameObject;
        transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Shows the current currency balance; called on opening and again after every purchase.
    /// </summary>
    void SetCoin()
    {
        label_coin.text = SaveLoadManager.Instance.GetProperty("redsocks").ToString();
        label_coin.MakePixelPerfect();
    }    

    /// <summary>
    /// Loads purchase counts for this uid from the server; a transport failure and an "error" reply
    /// each open the same popup, with codes 1 and 0.
    /// </summary>
    IEnumerator GetSeasonShopCount()
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        BackGround.ServerCallback sv = delegate (bool iserror, string wwwtext)
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("SEASONSHOPLOAD", 0);
                    return;
                }

                firstShopLoad = true;
                // Cleared before refilling so a repeated load does not keep stale counts; Add
                // below still throws if the reply lists one item name twice.
                shopBuyList.Clear();

                JArray jarrary = JArray.Parse(wwwtext);

                foreach (JObject content in jarrary)
                {
                    shopBuyList.Add(content["itemname"].ToString(), int.Parse(content["itemcount"].ToString()));
                }
                
                // Slots are built only after the counts arrive, so the first display already shows
                // remaining limits.
                ShopInit();
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("SEASONSHOPLOAD", 1);
            }
        };

        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/getSeasonShopCount.php", "shop_season", sv, true));
    }

    /// <summary>
    /// Called each time the panel opens; it resets the scroll and the balance every time.
    /// </summary>
    public void Init()
    {
        menuMng.worldCol.SetActive(true);
        scroll_shop.InvokeReset();
        SetCoin();

        if (isFirstInit)
        {
            isFirstInit = false;
            menuMng.AddPopup(gameObject);
        }

        if (!firstShopLoad)
        {
            // Started by name so it could be stopped by name; StopAllCoroutines in OnDisable and
            // Close also ends it.
            StartCoroutine("GetSeasonShopCount");
        }
    }

    /// <summary>
    /// Safe to call repeatedly: slots are found by child name and reused, so a rebuild after a
    /// purchase updates them in place instead of duplicating them.
    /// </summary>
    void ShopInit()
    {
        bool goodBuy;
        int num = 0;
        Transform findTr;
        GameObject itemObject;

        foreach (KeyValuePair<string, DataBase._tagRedsocksShop> e in DataBase.Instance.redsocks_shop)
        {
            goodBuy = false;
            findTr = scroll_shop.transform.Find(e.Key);

            // New slots are laid out 220 units apart on x by enumeration order; num counts every
            // entry, so the third entry sits at x = 440.
            if (findTr == null)
            {
                itemObject = Instantiate(prefab_shop);
                itemObject.transform.parent = scroll_shop.transform;
                itemObject.transform.localPosition = new Vector3(220 * num, 0, 0);
                itemObject.transform.localScale = Vector3.one;

                itemObject.transform.Find("icon_best").gameObject.SetActive(false);
                itemObject.transform.Find("cashplus_on").gameObject.SetActive(false);
            }
            else
            {
                itemObject = findTr.gameObject;
            }

            // Keys not listed here keep the prefab's image and name text but still get count,
            // price colour and click handling below.
            switch (e.Key)
            {
                case "socketsuccess":

                    if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                        itemObject.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_socketsuccess_iran";
                    else
                        itemObject.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_socketsuccess";

                    itemObject.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(265).Replace("#", "\n");
                    itemObject.transform.Find("label_input").GetComponent<UILabel>().text = e.Value.price.ToString();

                    break;

                case "runeoptionchange":

                    if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                        itemObject.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_runeoptionchange_iran";
                    else
                        itemObject.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_runeoptionchange";

                    itemObject.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(266).Replace("#", "\n");
                    itemObject.transform.Find("label_input").GetComponent<UILabel>().text = e.Value.price.ToString();

                    break;

                case "sotang":

                    itemObject.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_sotang_158";
                    itemObject.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(642);
                    itemObject.transform.Find("label_input").GetComponent<UILabel>().text = e.Value.price.ToString();

                    break;

                case "itemgacha":

                    itemObject.transform.Find("img").GetComponent<UISprite>().spriteName = "ticket_itemgacha_big";
                    itemObject.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(652);
                    itemObject.transform.Find("label_input").GetComponent<UILabel>().text = e.Value.price.ToString();

                    break;

                case "runecash":

                    itemObject.transform.Find("img").GetComponent<UISprite>().spriteName = "ticket_runecash_big";
                    itemObject.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(662).Replace("#","\n");
                    itemObject.transform.Find("label_input").GetComponent<UILabel>().text = e.Value.price.ToString();

                    break;

                case "rune6":

                    itemObject.transform.Find("img").GetComponent<UISprite>().spriteName = "ticket_rune6_big";
                    itemObject.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(690).Replace("#", "\n");
                    itemObject.transform.Find("label_input").GetComponent<UILabel>().text = e.Value.price.ToString();

                    break;

                case "potionattack":
                case "potionspeed":
                case "potionshield":
                case "potionaddspeed":
                case "potionrich":
                case "potionexp":

                    // Substring(6) drops the six-letter "potion" prefix, so "potionattack" gives
                    // sprite "potion_attack_big" and looks up "attack" in shop_potionList.
                    itemObject.transform.Find("img").GetComponent<UISprite>().spriteName = "potion_" + e.Key.Substring(6) + "_big";
                    itemObject.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                    itemObject.transform.Find("label_name").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList[e.Key.Substring(6)].title;
                    itemObject.transform.Find("label_input").GetComponent<UILabel>().text = e.Value.price.ToString();

                    break;
            }

            // 잔여 갯수 계산
            int buycount = 0;
            if (shopBuyList.ContainsKey(e.Key))
            {
                buycount = shopBuyList[e.Key];
            }


            // Remaining purchases, clamped at zero: maxcount 3 with 5 recorded buys shows 0 rather
            // than -2.
            int realLimitCount = (e.Value.maxcount - buycount);

            if (realLimitCount < 0)
            {
                realLimitCount = 0;
            }

            itemObject.transform.Find("label_much").transform.localPosition = new Vector3(0, -120, 0);
            // Text 592 has its "X" replaced by the remaining count.
            itemObject.transform.Find("label_much").GetComponent<UILabel>().text = Language.Instance.GetText(592).Replace("X", realLimitCount.ToString());

            itemObject.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
            itemObject.transform.Find("icon_input").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
            itemObject.transform.Find("icon_input").GetComponent<UISprite>().atlas = menuMng.GetAtlas("commonicon");
            itemObject.transform.Find("icon_input").GetComponent<UISprite>().spriteName = "icon_redsocks";

            // A price above the current balance is drawn red; the slot stays clickable as long as
            // purchases remain.
            if (SaveLoadManager.Instance.GetProperty("redsocks") < e.Value.price)
            {
                itemObject.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
                goodBuy = false;
            }
            else
            {
                itemObject.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
            }

            itemObject.transform.Find("icon_input").GetComponent<UISprite>().MakePixelPerfect();

            // Sold-out slots get an empty functionName so clicks send nothing, the price widgets
            // are hidden and back_not is shown.
            if (realLimitCount == 0)
            {
                itemObject.GetComponent<UIButtonMessage>().functionName = string.Empty;

                itemObject.transform.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
                itemObject.transform.Find("back").GetComponent<UISprite>().spriteName = "slot_normal";

                itemObject.transform.Find("label_input").gameObject.SetActive(false);
                itemObject.transform.Find("icon_input").gameObject.SetActive(false);
                itemObject.transform.Find("back_input").gameObject.SetActive(false);
                itemObject.transform.Find("back_not").gameObject.SetActive(true);
            }
            else
            {
                itemObject.transform.Find("back_not").gameObject.SetActive(false);

                // Clicks on an available slot call ClickBuy on this object with the slot as
                // argument.
                itemObject.GetComponent<UIButtonMessage>().target = gameObject;
                itemObject.GetComponent<UIButtonMessage>().functionName = "ClickBuy";

                if (goodBuy)
                {
                    itemObject.transform.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
                    itemObject.transform.Find("back").GetComponent<UISprite>().spriteName = "slot_on";
                }
                else
                {
                    itemObject.transform.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
                    itemObject.transform.Find("back").GetComponent<UISprite>().spriteName = "slot_normal";
                }
            }

            itemObject.transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
            // Naming the slot after its key is what lets the Find at the top of the loop reuse it
            // on the next rebuild and lets ClickBuy read the item key.
            itemObject.name = e.Key.ToString();
            num++;
        }

        scroll_shop.InvokeReset();
    }
    
    /// <summary>
    /// Remembers both the slot, for the effect, and its key, for the purchase, then opens
    /// confirmation text 207, which calls RealBuy on this object when confirmed.
    /// </summary>
    void ClickBuy(GameObject g)
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.SFX_BUTTON1);

        selectObject = g;
        clickitem = g.name;

        menuMng.OpenPopupWindow(Language.Instance.GetText(207), gameObject, "RealBuy");
    }
    void RealBuy()
    {
        menuMng.ClosePopupWindow();

        // The price comes from the shop table at confirmation time; FinishSeasonShopBuy runs as
        // the completion callback.
        SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyOtherItem("2017season", clickitem, 1, "redsocks", DataBase.Instance.redsocks_shop[clickitem].price, new SaveLoadManager.CallBack_Void(FinishSeasonShopBuy), null));
    }

    /// <summary>
    /// Adds the purchase to the cached counts instead of reloading from the server, so the rebuilt
    /// slot shows one fewer remaining.
    /// </summary>
    private void FinishSeasonShopBuy()
    {
        SetCoin();

        if (shopBuyList.ContainsKey(clickitem))
        {
            shopBuyList[clickitem]++;
        }
        else
        {
            shopBuyList.Add(clickitem, 1);
        }

        FinishBuy(selectObject);

        ShopInit();
    }

    /// <summary>
    /// Moves the shared menu effects onto the bought slot and restarts both animations; stopping
    /// them first means a quick second purchase restarts from the beginning.
    /// </summary>
    void FinishBuy(GameObject g)
    {
        menuMng.fulleffect.transform.parent = g.transform;
        menuMng.fullbackeffect.transform.parent = g.transform;
        menuMng.fulleffect.transform.localPosition = Vector3.zero;
        menuMng.fullbackeffect.transform.localPosition = Vector3.zero;
        menuMng.fullbackeffect.depth = -3;

        StopCoroutine("FullAni");
        StopCoroutine("FullBackAni");
        StartCoroutine("FullAni");
        StartCoroutine("FullBackAni");
    }

    /// <summary>
    /// Steps one frame every 0.05 s: frame 0 first, frame 40 last, then hides after the 41st wait,
    /// roughly 2 s in total.
    /// </summary>
    IEnumerator FullAni()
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

    /// <summary>
    /// Holds full opacity for 0.3 s, then lowers alpha by 0.05 every 0.02 s, reaching zero after
    /// about 20 steps before hiding the effect.
    /// </summary>
    IEnumerator FullBackAni()
    {
        menuMng.fullbackeffect.gameObject.SetActive(true);
        menuMng.fullbackeffect.alpha = 1f;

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

    /// <summary>
    /// Stops the animations and hands the shared effects to DisableParent.Init; isFirstInit is
    /// reset so reopening registers the popup again.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();

        isFirstInit = true;

        menuMng.fulleffect.GetComponent<DisableParent>().Init();
        menuMng.fullbackeffect.GetComponent<DisableParent>().Init();
    }

    /// <summary>
    /// Also triggers OnDisable through SetActive(false), after removing the panel from the menu
    /// manager's popup handling.
    /// </summary>
    public void Close()
    {
        StopAllCoroutines();

        isFirstInit = true;

        menuMng.PushPopup(gameObject);
        menuMng.CloseBigPanel(gameObject);

        gameObject.SetActive(false);
    }
}
