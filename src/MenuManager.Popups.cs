/*
 * Runs the menu's popup layer: a back-key handler that closes one open layer per press, several
 * ways of filling one shared confirmation window, a fading toast message, switching into and out
 * of rematch mode, and repeating coroutines that tick build, lab, battle-count and clover timers.
 * Every OpenPopupWindow variant reuses the same popup_window widgets, so each one sets the
 * visibility of every sub-part it knows about, leaving no stale row from an earlier call. The AI,
 * daily and clover checks all write the shared totalSecf, min and sec fields, so those values only
 * describe the check that ran last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public partial class MenuManager : MonoBehaviour {

    /// <summary>
    /// Closes the notice whose panel object is g. panel_notice and mng_notice are read as parallel
    /// arrays, so index i in one must match index i in the other. Only the first match is closed,
    /// and noticeindex drops by one for it. If g is not in the array, nothing closes and the
    /// counter stays the same.
    /// </summary>
    public void NoticeExit(GameObject g)
    {
        if (panel_notice != null)
        {
            for (int i = 0; i < panel_notice.Length; i++)
            {
                if (panel_notice[i] == g)
                {
                    mng_notice[i].RealClose();
                    noticeindex--;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Back-key handler. Only the first branch that matches runs, so each press closes a single
    /// layer, checked from the top-most popup down to the exit prompt in the final else. Reordering
    /// branches changes which panel closes first. Checks like "panel_x &amp;&amp;
    /// panel_x.activeSelf" use Unity's object bool test, so panels that are unassigned or destroyed
    /// are skipped rather than throwing.
    /// </summary>
    public void PushPopupEsc() {
        if (popup_window.activeSelf)
        {
            ClosePopupWindow(true);
        }
        else if (panel_viewWindow.activeSelf)
        {
            // Inside the view window, an open lab view takes priority. Otherwise both item storage
            // and upgrade are closed if their panels exist, whichever one is showing.
            if (panel_lab && panel_lab.activeSelf)
            {
                mng_lab.ViewClose();
            }
            else
            {
                if (panel_itemstorage)
                {
                    panel_itemstorage.GetComponent<ItemStorage>().Close();
                }
                if(panel_upgrade)
                {
                    panel_upgrade.GetComponent<BuildUpgrade>().Close();
                }
            }
        }
        else if (panel_viewrune.activeSelf)
        {
            mng_viewrune.Close();
        }
        else if (panel_event && panel_event.activeSelf)
        {
            mng_event.Close();
        }
        else if (noticeindex > 0)
        {
            // Any open notice is closed through the parameterless NoticeExit before the
            // lower-priority panels are reached.
            NoticeExit();
        }
        else if (panel_decoinfo && panel_decoinfo.activeSelf)
        {
            mng_decoinfo.Close();
        }
        else if (panel_packbanjjack && panel_packbanjjack.activeSelf)
        {
            mng_banjjack.ClosePackInfo();
        }
        else if (panel_packchar && panel_packchar.activeSelf)
        {
            mng_packchar.ClosePackInfo();
        }
        else if (panel_packlevel && panel_packlevel.activeSelf)
        {
            mng_packlevel.ClosePackInfo();
        }
        else if (panel_packmonth && panel_packmonth.activeSelf)
        {
            mng_packmonth.ClosePackInfo();
        }
        else if (panel_newevent && panel_newevent.activeSelf)
        {
            mng_newevent.Close();
        }
        else if (panel_doghelp && panel_doghelp.activeSelf)
        {
            mng_doghelp.Close();
        }
        else if (panel_lab && mng_lab.panel_evelo.activeSelf)
        {
            mng_lab.ViewClose();
        }
        else if(panel_rematch && panel_rematch.activeSelf)
        {
            mng_rematch.Close();
        }
        else if (panel_all.activeSelf && (panel_dailystage==null || !panel_dailystage.activeSelf) && (panel_infinityd == null || !panel_infinityd.activeSelf))
        {
            if (panel_shop && panel_shop.activeSelf)
            {
                // When the shop is open but gachaLife is false, this branch has already matched,
                // so the press does nothing at all.
                if (mng_shop.gachaLife)
                {
                    // An open package detail closes before the shop itself, so the first press
                    // returns to the shop list.
                    if (mng_shop.panel_package.activeSelf)
                    {
                        mng_shop.ClosePackInfo();
                    }
                    else
                    {
                        mng_shop.Close();
                    }
                }
                
            }
            else if (panel_barracks && panel_barracks.activeSelf)
            {
                mng_barrack.Close();
            }
            else if (panel_myzip && panel_myzip.activeSelf)
            {
                mng_myzip.Close();
            }
            else if (panel_lab && panel_lab.activeSelf)
            {
                mng_lab.Close();
            }
            else if (panel_aibattle && panel_aibattle.activeSelf)
            {
                mng_aibattle.Close();
            }
            else if (panel_blackplace && panel_blackplace.activeSelf)
            {
                mng_blackplace.Close();
            }
            else if (panel_guild && panel_guild.activeSelf)
            {
                mng_guild.Close();
            }
            else if (panel_blacksmith && panel_blacksmith.activeSelf)
            {
                mng_blacksmith.Close();
            }
            else if (panel_book && panel_book.activeSelf)
            {
                mng_book.Close();
            }
            else if (panel_friend && panel_friend.activeSelf)
            {
                mng_friend.Close();
            }
            else if (panel_goldcart && panel_goldcart.activeSelf)
            {
                mng_goldcart.Close();
            }
            else if (panel_seasonshop && panel_seasonshop.activeSelf)
            {
                mng_seasonshop.Close();
            }
        }
        else if (panel_build && panel_build.activeSelf)
        {
            mng_build.Close();
        }
        else if (panel_sotang && panel_sotang.activeSelf)
        {
            mng_sotang.Close();
        }
        else if(panel_stageinfo&&panel_stageinfo.activeSelf)
        {
            mng_stageinfo.Close();
        }
        else if(panel_dailystage && panel_dailystage.activeSelf)
        {
            mng_daily.Close();
        }
        else if(panel_infinityd && panel_infinityd.activeSelf)
        {
            mng_infinityd.Close();
        }
        else if (panel_stateboard && panel_stateboard.activeSelf)
        {
            mng_stateboard.Close();
        }
        else if (panel_movie && panel_movie.activeSelf)
        {
            mng_movie.Close();
        }
        else if (panel_mainmission && panel_mainmission.activeSelf)
        {
            mng_mainmission.Close();
        }
        else if (panel_wbranking && panel_wbranking.activeSelf)
        {
            mng_wbranking.Close();
        }
        else if(panel_mail && panel_mail.activeSelf)
        {
            mng_mail.Close();
        }
        else if (panel_option && panel_option.activeSelf)
        {
            panel_option.GetComponent<Option>().Close();
        }
        else if (mainUimng.popup_mission.activeSelf)
        {
            mainUimng.MissionClose();
        }
        else if (rostWTF.activeSelf)
        {
            rostWTF.GetComponent<WantItem>().Close();
        }
        else if (SaveLoadManager.Instance.client.ChatPanel.activeSelf) {
            SaveLoadManager.Instance.client.Close();
        }
        else
        {
            // With nothing else open, the press reaches the background's exit button.
            BackGround.Instance.ExitBtn();
        }
    }

    /// <summary>
    /// Saves the review flag as 1 and closes the popup before leaving the app for the store. The
    /// store URL is chosen by DataBase.Instance.selectPlatform, and no URL is opened for a platform
    /// that is not listed.
    /// </summary>
    private void OpenReview()
    {
        SaveLoadManager.Instance.SetReview(1);
        ClosePopupWindow(true);
        if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.ONESTORE)
        {
            Application.OpenURL("onestore://common/product/ONESTORE_PRODUCT_ID");
        }
        else if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.GOOGLE)
        {
            Application.OpenURL("market://details?id=GOOGLE_PLAY_PACKAGE_ID");
        }
        else if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.BAZZAR)
        {
            Application.OpenURL("bazaar://details?id=BAZAAR_PACKAGE_ID");
        }
        else if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.APPLE)
        {
            Application.OpenURL("");
        }
    }

    /// <summary>
    /// The extra "cash" argument selects the five-string overload, so the blue button sends
    /// OpenCash to this object.
    /// </summary>
    public void OpenGoCash()
    {
        OpenPopupWindow(Language.Instance.GetText(94), Language.Instance.GetText(651), gameObject,
            "OpenCash", "cash");
    }

    /// <summary>
    /// Uses the four-argument overload. The blue button sends "OpenGold" to this object, the same
    /// target that OpenGoGold uses.
    /// </summary>
    public void OpenGoFood() {
        OpenPopupWindow(Language.Instance.GetText(147), Language.Instance.GetText(651), gameObject,
            "OpenGold");
    }

    public void OpenGoGold()
    {
        OpenPopupWindow(Language.Instance.GetText(93), Language.Instance.GetText(651), gameObject,
            "OpenGold","gold");
    }

    public void OpenGoClover() {
        OpenPopupWindow(Language.Instance.GetText(279), Language.Instance.GetText(651), gameObject,
            "OpenClover");
    }

    /// <summary>
    /// Message-only popup. The blue button, item row, money row and counter are all hidden, so no
    /// confirm button appears. The window has to be closed some other way, for example
    /// ClosePopupWindow through the back key.
    /// </summary>
    public void OpenPopupWindow(string text)
    {
        popup_window.SetActive(true);
        worldCol.SetActive(true);

        label_window.text = text;
        label_window.MakePixelPerfect();
        label_window.transform.localPosition = new Vector3(640f, -305f, 0f);

        popup_window_title.text = Language.Instance.GetText(654);

        popup_window_btn_blue.SetActive(false);
        popup_window_inblue.SetActive(false);
        popup_window_money.SetActive(false);
        popup_window_selectmoney.SetActive(false);
    }


    /// <summary>
    /// Shows the amount of a currency. The icon sprite is "icon_" plus cashname, so "gold" gives
    /// "icon_gold". The view window is hidden first so the popup is not drawn over it.
    /// </summary>
    public void OpenPopupWindow(string text, string cashname, int count, string moveshop)
    {
        panel_viewWindow.SetActive(false);

        popup_window.SetActive(true);
        worldCol.SetActive(true);

        label_window.text = text;
        label_window.MakePixelPerfect();
        label_window.transform.localPosition = new Vector3(640f, -305f, 0f);

        popup_window_money.SetActive(true);
        popup_window_icon.spriteName = "icon_"+cashname;

        popup_window_label.text = count.ToString();
        popup_window_label.MakePixelPerfect();

        popup_window_title.text = Language.Instance.GetText(654);

        popup_window_btn_blue.SetActive(false);
        popup_window_inblue.SetActive(false);
        popup_window_selectmoney.SetActive(false);

        // An empty moveshop leaves the blue button hidden. "chargacha" turns it into a shortcut
        // that sends OpenShopPack to this object.
        if(moveshop != string.Empty)
        {
            popup_window_btn_blue.SetActive(true);
            switch(moveshop)
            {
                case "chargacha":
                    popup_window_btn_blue.transform.localPosition = new Vector3(640f, -473f, 0f);
                    popup_window_btn_blue.GetComponent<UIButtonMessage>().target = gameObject;
                    popup_window_btn_blue.GetComponent<UIButtonMessage>().functionName = "OpenShopPack";
                    popup_windows_blue_label.text = Language.Instance.GetText(622);
                    break;
            }
        }
    }


    /// <summary>
    /// Popup with a number picker. All four step buttons (left, leftleft, right, rightright) send
    /// _func to _obj. The blue confirm button sends _func2. The input field is reset to "0" on each
    /// open. Each child is found by name through transform.Find, so renaming those children in the
    /// prefab breaks this method.
    /// </summary>
    public void OpenPopupWindowCounting(string title, string text, GameObject _obj, string _func, string _func2)
    {
        popup_window.SetActive(true);
        worldCol.SetActive(true);

        label_window.text = text;
        label_window.MakePixelPerfect();
        label_window.transform.localPosition = new Vector3(640f, -300f, 0f);

        popup_window_title.text = title;

        popup_window_btn_blue.SetActive(true);
        popup_window_btn_blue.transform.localPosition = new Vector3(640f, -473f, 0f);
        popup_window_btn_blue.GetComponent<UIButtonMessage>().target = _obj;
        popup_window_btn_blue.GetComponent<UIButtonMessage>().functionName = _func2;
        popup_windows_blue_label.text = Language.Instance.GetText(653);

        popup_window_inblue.SetActive(false);
        popup_window_money.SetActive(false);

        popup_window_selectmoney.SetActive(true);

        popup_window_selectmoney.transform.Find("left").GetComponent<UIButtonMessage>().target = _obj;
        popup_window_selectmoney.transform.Find("leftleft").GetComponent<UIButtonMessage>().target = _obj;
        popup_window_selectmoney.transform.Find("right").GetComponent<UIButtonMessage>().target = _obj;
        popup_window_selectmoney.transform.Find("rightright").GetComponent<UIButtonMessage>().target = _obj;

        popup_window_selectmoney.transform.Find("left").GetComponent<UIButtonMessage>().functionName = _func;
        popup_window_selectmoney.transform.Find("leftleft").GetComponent<UIButtonMessage>().functionName = _func;
        popup_window_selectmoney.transform.Find("right").GetComponent<UIButtonMessage>().functionName = _func;
        popup_window_selectmoney.transform.Find("rightright").GetComponent<UIButtonMessage>().functionName = _func;

        popup_window_selectmoney.transform.Find("Input").GetComponent<UIInput>().value = "0";
    }

    /// <summary>
    /// Sets the NGUI panel depth, which decides draw order among panels. Higher depths are drawn on
    /// top, so a caller can lift the popup above another panel.
    /// </summary>
    public void OpenPopupDepth(int d)
    {
        popup_window.GetComponent<UIPanel>().depth = d;
    }

    /// <summary>
    /// Confirmation popup with up to three reward items shown above the button. Each name is either
    /// a sprite name or numeric text. Any non-empty name must parse as an int, since int.Parse
    /// throws on other text.
    /// </summary>
    public void OpenPopupWindow(string text, string _bluename, GameObject _obj, string _func, 
        string name1, int count1, string name2 = "", int count2 = 0, string name3 = "", int count3 = 0)
    {
        popup_window.SetActive(true);
        worldCol.SetActive(true);

        label_window.text = text;
        label_window.MakePixelPerfect();
        label_window.transform.localPosition = new Vector3(640f, -300f, 0f);

        popup_window_title.text = Language.Instance.GetText(654);

        popup_window_inblue.SetActive(true);

        popup_window_btn_blue.SetActive(true);
        popup_window_btn_blue.transform.localPosition = new Vector3(640f, -473f, 0f);
        popup_windows_blue_label.text = _bluename;
        popup_window_btn_blue.GetComponent<UIButtonMessage>().target = _obj;
        popup_window_btn_blue.GetComponent<UIButtonMessage>().functionName = _func;

        popup_sp1 = name1;
        popup_sp2 = name2;
        popup_sp3 = name3;

        // A numeric name below 4 is an index into Constants.NAMELIST_CHAR and becomes a "piece_"
        // sprite. For example, "2" becomes "piece_" plus NAMELIST_CHAR[2]. Other numbers are used
        // as the sprite name unchanged.
        if (name1 != string.Empty && int.Parse(name1) < 4)
        {
            popup_sp1 = "piece_" + Constants.NAMELIST_CHAR[int.Parse(name1)];
        }
        if (name2 != string.Empty && int.Parse(name2) < 4)
        {
            popup_sp2 = "piece_" + Constants.NAMELIST_CHAR[int.Parse(name2)];
        }
        if (name3 != string.Empty && int.Parse(name3) < 4)
        {
            popup_sp3 = "piece_" + Constants.NAMELIST_CHAR[int.Parse(name3)];
        }

        // Slot layout depends on which names are given. One item is centred at x -640. Two items
        // sit at -730 and -550, 90 either side of -640. Any other combination, including an empty
        // name1, shows all three slots at -780, -640 and -500.
        if (name1 != string.Empty && name2 == string.Empty && name3 == string.Empty)
        {
            popup_item_obj[0].SetActive(true);
            popup_item_obj[0].transform.localPosition = new Vector3(-640f, 540f, 0f);
            popup_icon[0].spriteName = popup_sp1;
            popup_label[0].text = count1.ToString();
            popup_item_obj[1].SetActive(false);
            popup_item_obj[2].SetActive(false);
        }
        else if (name1 != string.Empty && name2 != string.Empty && name3 == string.Empty)
        {
            popup_item_obj[0].SetActive(true);
            popup_item_obj[0].transform.localPosition = new Vector3(-730, 540f, 0f);
            popup_icon[0].spriteName = popup_sp1;
            popup_label[0].text = count1.ToString();
            popup_item_obj[1].SetActive(true);
            popup_item_obj[1].transform.localPosition = new Vector3(-550f, 540f, 0f);
            popup_icon[1].spriteName = popup_sp2;
            popup_label[1].text = count2.ToString();
            popup_item_obj[2].SetActive(false);
        }
        else
        {
            popup_item_obj[0].SetActive(true);
            popup_item_obj[0].transform.localPosition = new Vector3(-780, 540f, 0f);
            popup_icon[0].spriteName = popup_sp1;
            popup_label[0].text = count1.ToString();
            popup_item_obj[1].SetActive(true);
            popup_item_obj[1].transform.localPosition = new Vector3(-640, 540f, 0f);
            popup_icon[1].spriteName = popup_sp2;
            popup_label[1].text = count2.ToString();
            popup_item_obj[2].SetActive(true);
            popup_item_obj[2].transform.localPosition = new Vector3(-500, 540f, 0f);
            popup_icon[2].spriteName = popup_sp3;
            popup_label[2].text = count3.ToString();
        }

        // Every icon is resized, hidden ones included. MakePixelPerfect first sets the native
        // sprite size, then the 0.5 scale halves it.
        for(int i = 0;i<popup_icon.Length;i++)
        {
            popup_icon[i].MakePixelPerfect();
            popup_icon[i].transform.localScale = Vector3.one * 0.5f;
        }

        popup_window_money.SetActive(false);
        popup_window_selectmoney.SetActive(false);
    }

    /// <summary>
    /// Generic confirmation popup: text, a caller-chosen button label, and a button that sends
    /// _func to _obj.
    /// </summary>
    public void OpenPopupWindow(string text, string bluename, GameObject _obj, string _func)
    {
        popup_window.SetActive(true);
        worldCol.SetActive(true);

        popup_window_title.text = Language.Instance.GetText(654);

        label_window.text = text;
        label_window.MakePixelPerfect();
        label_window.transform.localPosition = new Vector3(640f, -305f, 0f);

        popup_window_btn_blue.SetActive(true);
        popup_window_btn_blue.transform.localPosition = new Vector3(640f, -473f, 0f);
        popup_windows_blue_label.text = bluename;
        popup_window_btn_blue.GetComponent<UIButtonMessage>().target = _obj;
        popup_window_btn_blue.GetComponent<UIButtonMessage>().functionName = _func;

        popup_window_money.SetActive(false);
        popup_window_inblue.SetActive(false);
        popup_window_selectmoney.SetActive(false);
    }

    /// <summary>
    /// Sets up the window the same way as the four-argument version. The _offerwalltype argument is
    /// not read here.
    /// </summary>
    public void OpenPopupWindow(string text, string bluename, GameObject _obj, string _func, string _offerwalltype)
    {
        popup_window.SetActive(true);
        worldCol.SetActive(true);

        popup_window_title.text = Language.Instance.GetText(654);

        label_window.text = text;
        label_window.MakePixelPerfect();
        label_window.transform.localPosition = new Vector3(640f, -305f, 0f);

        popup_window_btn_blue.SetActive(true);
        popup_window_btn_blue.transform.localPosition = new Vector3(640f, -473f, 0f);
        popup_windows_blue_label.text = bluename;
        popup_window_btn_blue.GetComponent<UIButtonMessage>().target = _obj;
        popup_window_btn_blue.GetComponent<UIButtonMessage>().functionName = _func;

        popup_window_money.SetActive(false);
        popup_window_inblue.SetActive(false);
        popup_window_selectmoney.SetActive(false);
    }

    /// <summary>
    /// Confirmation popup whose blue button uses localized text 653 as its label and sends _func to
    /// _obj.
    /// </summary>
    public void OpenPopupWindow(string text, GameObject _obj, string _func)
    {
        popup_window.SetActive(true);
        worldCol.SetActive(true);

        popup_window_title.text = Language.Instance.GetText(654);

        label_window.text = text;
        label_window.MakePixelPerfect();
        label_window.transform.localPosition = new Vector3(640f, -305f, 0f);

        popup_window_btn_blue.SetActive(true);
        popup_window_btn_blue.transform.localPosition = new Vector3(640f, -473f, 0f);
        popup_window_btn_blue.GetComponent<UIButtonMessage>().target = _obj;
        popup_window_btn_blue.GetComponent<UIButtonMessage>().functionName = _func;
        popup_windows_blue_label.text = Language.Instance.GetText(653);

        popup_window_inblue.SetActive(false);
        popup_window_money.SetActive(false);
        popup_window_selectmoney.SetActive(false);
    }

    /// <summary>
    /// Confirmation popup that also shows a cost row. The icon is "icon_" plus cashname, next to
    /// the money value. The message label sits at y -300 instead of -305, as it does in the other
    /// variants that show an extra row.
    /// </summary>
    public void OpenPopupWindow(string text, GameObject _obj, string _func, string cashname, int money)
    {
        popup_window.SetActive(true);
        worldCol.SetActive(true);

        popup_window_title.text = Language.Instance.GetText(654);

        label_window.text = text;
        label_window.MakePixelPerfect();
        label_window.transform.localPosition = new Vector3(640f, -300f, 0f);

        popup_window_btn_blue.SetActive(true);
        popup_window_btn_blue.transform.localPosition = new Vector3(640f, -473f, 0f);
        popup_window_btn_blue.GetComponent<UIButtonMessage>().target = _obj;
        popup_window_btn_blue.GetComponent<UIButtonMessage>().functionName = _func;
        popup_windows_blue_label.text = Language.Instance.GetText(653);

        popup_window_money.SetActive(true);
        popup_window_icon.spriteName = "icon_" + cashname;
        popup_window_icon.MakePixelPerfect();
        popup_window_label.text = money.ToString();
        popup_window_label.MakePixelPerfect();

        popup_window_inblue.SetActive(false);
        popup_window_selectmoney.SetActive(false);
    }

    /// <summary>
    /// Shows a short toast. The red style hides the side decorations and tints the label:
    /// (255,134,96,255)/255 gives roughly (1, 0.53, 0.38, 1). The blue style restores the
    /// decorations and white text, so each call fully resets the look left by the previous one.
    /// </summary>
    public void OpenPopupInvoke(string text, bool isRed = false)
    {
        if(isRed)
        {
            popup_invokeObj.transform.Find("left").gameObject.SetActive(false);
            popup_invokeObj.transform.Find("right").gameObject.SetActive(false);
            popup_invokeObj.transform.Find("back").GetComponent<UISprite>().spriteName = "checkback_red";
            popup_invokeObj.transform.Find("line_up").GetComponent<UISprite>().spriteName = "checkback_red_outline";
            popup_invokeObj.transform.Find("line_down").GetComponent<UISprite>().spriteName = "checkback_red_outline";
            popup_invokeObj.transform.Find("label").GetComponent<UILabel>().color = new Color(255f, 134f, 96f, 255f) / 255f;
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

        // Stopping by name before starting again restarts the fade when a toast is already
        // showing, so two animations never fight over the panel alpha.
        StopCoroutine("PopupInvokeAnimation");
        StartCoroutine("PopupInvokeAnimation");
    }

    /// <summary>
    /// Fades the toast in by 0.1 alpha every 0.02 s, about ten steps or 0.2 s. It then holds for
    /// one second and fades out at the same rate before deactivating the object.
    /// </summary>
    IEnumerator PopupInvokeAnimation()
    {
        UIPanel temppanel = popup_invokeObj.GetComponent<UIPanel>();
        temppanel.alpha = 0f;
        while (true)
        {
            temppanel.alpha += 0.1f;
            yield return new WaitForSeconds(0.02f);
            // The check runs after the wait, so the panel always shows at least one increment
            // before the loop can end.
            if (temppanel.alpha >= 1f)
            {
                break;
            }
        }

        yield return new WaitForSeconds(1f);

        while (true)
        {
            temppanel.alpha -= 0.1f;
            yield return new WaitForSeconds(0.02f);
            if (temppanel.alpha <= 0f)
            {
                break;
            }
        }

        popup_invokeObj.SetActive(false);
    }

    /// <summary>
    /// Switches the menu into rematch mode. It does nothing until mainUimng reports that everything
    /// has loaded.
    /// </summary>
    void OpenRematch()
    {
        if (mainUimng.isAllLoad == false)
        {
            return;
        }
        isRematching = true;

        // Any building or animal still selected is released first, so none stays lifted or
        // mid-drag while the world UI is hidden.
        if (selectBuilding)
        {
            selectBuilding.Up(true);
            openbuild = false;
        }

        if (selectAnimal)
        {
            selectAnimal.DisableGuage();
            selectAnimal.PutAnimal();
            selectAnimal = null;
            openbuild = false;
        }

        selectBuilding = null;
        CloseSidePopup();

        buildInfo.SetActive(false);
        dontouch_buildinfo.SetActive(false);
        stagebtn.gameObject.SetActive(false);
        stageline.gameObject.SetActive(false);
        stagelinebox.gameObject.SetActive(false);
        backCol.SetActive(false);

        tileground.SetActive(false);
        tileground2.SetActive(false);

        CloseMainInfo();
        gridRoot.gameObject.SetActive(false);

        CloseBigPanel();
        ClosePopupWindow(true);
        ClosePopupWorldCheck();

        // The main UI is moved far off-screen rather than disabled. CloseRematch puts it back at
        // (-640, 360, 0).
        mainUimng.transform.localPosition = new Vector3(0f, 10000f, 0f);
        
        npcMng.gameObject.SetActive(false);
        npcMng.gameObject.SetActive(false);

        panel_rematch.SetActive(true);
        mng_rematch.SetRematchList();
    }

    /// <summary>
    /// Leaves rematch mode. It restores the UI position, restarts the NPC manager, and rebuilds the
    /// visible world from the saved building list.
    /// </summary>
    public void CloseRematch()
    {
        isRematching = false;
        mng_rematch.rematchBuildingList.SetActive(false);
        mng_rematch.rematchBuildingObj.SetActive(false);

        mainUimng.transform.localPosition = new Vector3(-640f, 360f, 0f);

        panel_rematch.SetActive(false);
        ClosePopupWorldCheck();
        npcMng.gameObject.SetActive(true);
        npcMng.StartNpcManager();
        
        // A building is skipped if it is being upgraded, if its view flag is false, or if its type
        // is stone or tree. Each remaining building is re-shown at its saved row and column, and
        // its tile is marked on the world map.
        foreach (KeyValuePair<string, SaveLoadManager._tagBuilding> b in
            SaveLoadManager.Instance.buildingList)
        {
            if (SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(b.Key))
            {
                continue;
            }
            else
            {
                if (!b.Value.view) continue;
                // The text before the first underscore in the key is the buildinfoList key, so
                // "farm_3" looks up "farm". Both this lookup and buildingObjList[b.Key] throw if
                // the key is missing.
                var name = b.Key.Split('_')[0];
                var type = DataBase.Instance.buildinfoList[name].type;
                if (type == "stone" || type == "tree")
                    continue;
                buildingObjList[b.Key].gameObject.SetActive(true);
                buildingObjList[b.Key].StartBuildAni();
                buildingObjList[b.Key].SetPosition(b.Value.row, b.Value.col);
                buildingObjList[b.Key].Up(true);
                buildingObjList[b.Key].MoveTriggerMor();
                worldmap.SetTile(buildingObjList[b.Key].GetRow(), buildingObjList[b.Key].GetCol(),
                    buildingObjList[b.Key].GetTileType(), 1);
            }
        }
    }

    /// <summary>
    /// Runs every 0.1 s. It refreshes the gauges and timers of whichever barracks, blacksmith or
    /// lab panel is open. The barrack, scroll and lab countdowns run on every tick whether or not a
    /// panel is open.
    /// </summary>
    IEnumerator WaitList()
    {
        while(true)
        {
            if (panel_barracks && panel_barracks.activeSelf)
            {
                mng_barrack.CheckGuage();
            }

            BarrackCountDown();

            if((panel_blacksmith && panel_blacksmith.activeSelf))
            {
                mng_blacksmith.CheckGuage();
                if(SaveLoadManager.Instance.nowSmithLabName != string.Empty)
                {
                    mng_blacksmith.SetScrollUpgradeTime();
                }
            }

            ScrollCountDown();

            if ((panel_lab && panel_lab.activeSelf))
            {
                // The lab timer refreshed depends on the exact text of nowLabKind: "char", "pet"
                // or "solidier". Any other value refreshes nothing.
                if (SaveLoadManager.Instance.nowLabKind == "char")
                {
                    mng_lab.SetCharUpgradeTime();
                }
                else if (SaveLoadManager.Instance.nowLabKind == "pet")
                {
                    mng_lab.SetPetUpgradeTime();
                }
                else if (SaveLoadManager.Instance.nowLabKind == "solidier")
                {
                    mng_lab.SetSolidierUpgradeTime();
                }
            }

            LabCountDown();

            deleteDecoList.Clear();
            //건설 삭제시간
            foreach (KeyValuePair<string, Building> b in buildDeleteList)
            {
                // Keys that no longer appear in SaveLoadManager's list are collected first and
                // removed afterwards, because removing from a Dictionary while enumerating it
                // throws.
                if (!SaveLoadManager.Instance.decoDeleteList.ContainsKey(b.Key))
                {
                    deleteDecoList.Add(b.Key);
                }
            }

            foreach (string a in deleteDecoList)
            {
                buildDeleteList.Remove(a);
            }

            // Only entries still pending in the saved data have their delete timer refreshed.
            foreach (KeyValuePair<string, Building> b in buildDeleteList)
            {
                b.Value.SetDeleteTime();
            }

            deleteUpgradeList.Clear();
            //건설 업그레이드 시간 
            foreach (KeyValuePair<string, Building> b in buildUpgradeList)
            {
                if (!SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(b.Key))
                {
                    deleteUpgradeList.Add(b.Key);
                }
            }

            // NPC building checks run once for each upgrade that has just left the saved list.
            foreach (string a in deleteUpgradeList)
            {
                buildUpgradeList.Remove(a);
                npcMng.BuildCheck();
            }

            foreach (KeyValuePair<string, Building> b in buildUpgradeList)
            {
                b.Value.SetUpgradeTime();
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Soldier creation is skipped while the tutorial is running. The coroutine runs on
    /// SaveLoadManager, so it belongs to that object rather than this one.
    /// </summary>
    public void CallSolidierSetting(int barrackIndex, int time)
    {
        if (!isTutoing)
        {
            SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.CreateSolidier(barrackIndex, time));
        }
    }

    /// <summary>
    /// Ticks once per second until ai_count reaches the count_aibattle limit. It then clears the
    /// timer text and ends, and it does not resume by itself.
    /// </summary>
    IEnumerator CheckAITime()
    {
        while (true)
        {
            // Both values are stored as strings and parsed on each tick. int.Parse throws if
            // either is missing or not numeric.
            if(int.Parse(SaveLoadManager.Instance.GetSaveData("ai_count")) >= 
                int.Parse(DataBase.Instance.gamedataList["count_aibattle"]))
            {
                str_aitime = string.Empty;
                break;
            }
            AIAddCheck();
            
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// The same loop as CheckAITime, using daily_count against count_dailybattle.
    /// </summary>
    IEnumerator CheckDailyTime()
    {
        while (true)
        {
            if(int.Parse(SaveLoadManager.Instance.GetSaveData("daily_count")) >= 
                int.Parse(DataBase.Instance.gamedataList["count_dailybattle"]))
            {
                str_dailytime = string.Empty;
                break;
            }
            DailyAddCheck();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Computes the time left on a one-hour (3600 s) refill. If ai_counttime was 3030 s ago, 570 s
    /// remain, giving min 9, sec 30 and the text "09:30".
    /// </summary>
    void AIAddCheck()
    {
        maxaitime = 3600f;

        totalSecf = (float)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.GetSaveData("ai_counttime"))).TotalSeconds;

        // Clamping the elapsed time keeps the display at "00:00" instead of going negative.
        if (totalSecf > maxaitime) totalSecf = maxaitime;
        min = Mathf.FloorToInt((maxaitime - totalSecf) / 60);
        sec = Mathf.FloorToInt((maxaitime - totalSecf) - min * 60);

        str_aitime = string.Format("{0:00}:{1:00}", min, sec);

        // Once an hour has passed, a count is added through SaveLoadManager. This starts again on
        // each tick for as long as the saved time stays at least an hour back.
        if (totalSecf >= maxaitime)
        {
            SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.AddAICount());
        }
    }
    /// <summary>
    /// The same one-hour countdown as AIAddCheck, using daily_counttime and writing str_dailytime.
    /// </summary>
    void DailyAddCheck()
    {
        maxdailytime = 3600f;

        totalSecf = (float)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.GetSaveData("daily_counttime"))).TotalSeconds;

        if (totalSecf > maxdailytime) totalSecf = maxdailytime;
        min = Mathf.FloorToInt((maxdailytime - totalSecf) / 60);
        sec = Mathf.FloorToInt((maxdailytime - totalSecf) - min * 60);

        str_dailytime = string.Format("{0:00}:{1:00}", min, sec);

        if (totalSecf >= maxdailytime)
        {
            SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.AddDailyCount());
        }
    }

    /// <summary>
    /// This loop never ends. The countdown label is hidden while clover is at or above maxclover,
    /// and it is shown and updated while clover is below that value.
    /// </summary>
    IEnumerator CheckCloverTime()
    {
        while (true)
        {
            if(int.Parse(SaveLoadManager.Instance.GetSaveData("clover")) >= int.Parse(SaveLoadManager.Instance.GetSaveData("maxclover")))
            {
                label_clovertime.enabled = false;
            }
            else
            {
                label_clovertime.enabled = true;
                CloverAddCheck();
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Ten-minute (600 s) clover refill. If 125 s have passed since clovertime, 475 s remain and
    /// the label shows "07:55". The elapsed time is capped at 600 s, and AutoAddClover starts once
    /// the full interval has passed.
    /// </summary>
    void CloverAddCheck()
    {
        maxclovertime = 600f;
        // DateTime.Parse uses the current culture and throws if the saved clovertime is not a
        // valid date.
        totalSecf = (float)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.GetSaveData("clovertime"))).TotalSeconds;

        if (totalSecf > maxclovertime) totalSecf = maxclovertime;
        min = Mathf.FloorToInt((maxclovertime - totalSecf) / 60);
        sec = Mathf.FloorToInt((maxclovertime - totalSecf) - min * 60);

        label_clovertime.text = string.Format("{0:00}:{1:00}", min, sec);

        if (totalSecf >= maxclovertime)
        {
            SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.AutoAddClover());
        }
    }
}
