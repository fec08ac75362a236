/*
 * Builds and drives a monthly attendance page: a grid of 28 daily reward slots and four weekly
 * gift buttons. StartInit must run first. It caches the slot and week objects found by name under
 * root_attend and copies the DataBase attendance entries into a local dictionary keyed by day
 * number. Init fills the whole page from that dictionary and saved data on its first call only,
 * then on every call turns on MenuManager's world collider and recentres the page. ClickWeek sends
 * a week number to the server and, on a success reply, restyles that week button as claimed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventPage : MonoBehaviour
{
    public MenuManager menuMng;
    public GameObject root_attend;
    public GameObject root_back;
    public UISprite menu_attend;

    /// <summary>
    /// Number of day slots. The array below is sized to the same 28 by hand, and attendList needs
    /// keys 1 through 28 or the indexer in Init throws KeyNotFoundException.
    /// </summary>
    private const int MAX_MONTH = 28;
    private int state;
    /// <summary>
    /// Set once the grid has been built, so later Init calls skip the rebuild and only recentre the
    /// page.
    /// </summary>
    private bool isFirstLoad;
    /// <summary>
    /// Day slot objects, filled by StartInit in day order.
    /// </summary>
    private GameObject[] attendmonthlist = new GameObject[28];
    private GameObject[] weeklist = new GameObject[4];
    private string[] arr;
    private static Dictionary<string, int> arf;
    /// <summary>
    /// Maps day number (from 1) to reward item and count, copied from DataBase.Instance.attendList
    /// in StartInit.
    /// </summary>
    private Dictionary<int, _tagAttendList> attendList = new Dictionary<int, _tagAttendList>();
    
    public void StartInit(MenuManager _mng)
    {
        this.menuMng = _mng;
        // Slots are named main_day_1 to main_day_28, so array index 0 holds day 1. A missing child
        // makes Find return null, and the .gameObject access then throws.
        for (int index = 0; index < MAX_MONTH; ++index)
            this.attendmonthlist[index] = this.root_attend.transform.Find("main_day_" + (index + 1)).gameObject;
        // Week buttons are named week1 to week4; ClickWeek later strips the "week" prefix from
        // this name.
        for (int index = 0; index < 4; ++index)
            this.weeklist[index] = this.root_attend.transform.Find("week" + (index + 1)).gameObject;
        // Dictionary.Add throws on a key already present, so a second StartInit call on the same
        // component fails here.
        var enumerator = DataBase.Instance.attendList.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Each entry's item and count are copied into a new _tagAttendList under the same day
            // key.
            this.attendList.Add(enumerator.Current.Key, new _tagAttendList(enumerator.Current.Value.item, enumerator.Current.Value.count));
        }
        // The page is centred at local zero here and again on every Init.
        this.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    public void Init()
    {
        // Init must follow StartInit, because the first pass reads attendmonthlist, weeklist and
        // attendList, which are filled there.
        if (!isFirstLoad)
        {
            // Each week's saved value drives its look. Only state "1" enables the collider, so
            // only a week in that state can be clicked.
            for (int index1 = 0; index1 < 4; ++index1)
            {
                // A week with no saved value is left as it is in the scene.
                if (SaveLoadManager.Instance.GetSaveData("attend_week" + (index1 + 1)) != null)
                {
                    // The week image is switched on for any saved value before the state picks its
                    // sprite.
                    weeklist[index1].transform.Find("img").GetComponent<UISprite>().enabled = true;
                    // State "1" shows the lit gift sprite and the complete mark, clears the text
                    // and turns the collider on.
                    if (SaveLoadManager.Instance.GetSaveData("attend_week" + (index1 + 1)) == "1")
                    {
                        weeklist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "book_gift_on";
                        weeklist[index1].transform.Find("img_complete").GetComponent<UISprite>().enabled = true;
                        weeklist[index1].transform.Find("label_text").GetComponent<UILabel>().text = string.Empty;
                        weeklist[index1].transform.Find("label_text").GetComponent<UILabel>().color = Color.yellow;
                        weeklist[index1].GetComponent<BoxCollider>().enabled = true;
                    }
                    else if (SaveLoadManager.Instance.GetSaveData("attend_week" + (index1 + 1)) == "2")
                    {
                        weeklist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "book_gift";
                        weeklist[index1].transform.Find("img_complete").GetComponent<UISprite>().enabled = false;
                        weeklist[index1].transform.Find("label_text").GetComponent<UILabel>().text = Language.Instance.GetText(104);
                        weeklist[index1].transform.Find("label_text").GetComponent<UILabel>().color = Color.yellow;
                        weeklist[index1].GetComponent<BoxCollider>().enabled = false;
                    }
                    else if (SaveLoadManager.Instance.GetSaveData("attend_week" + (index1 + 1)) == "3")
                    {
                        weeklist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "book_gift";
                        weeklist[index1].transform.Find("img_complete").GetComponent<UISprite>().enabled = false;
                        weeklist[index1].transform.Find("label_text").GetComponent<UILabel>().text = Language.Instance.GetText(11);
                        weeklist[index1].transform.Find("label_text").GetComponent<UILabel>().color = Color.red;
                        weeklist[index1].GetComponent<BoxCollider>().enabled = false;
                    }
                    else
                    {
                        weeklist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "book_gift";
                        weeklist[index1].transform.Find("img_complete").GetComponent<UISprite>().enabled = false;
                        weeklist[index1].transform.Find("label_text").GetComponent<UILabel>().text = Language.Instance.GetText(103);
                        weeklist[index1].transform.Find("label_text").GetComponent<UILabel>().color = Color.yellow;
                        weeklist[index1].GetComponent<BoxCollider>().enabled = false;
                    }
                }
            }

            // Day slot index1 shows the reward for day index1 + 1.
            for (int index1 = 0; index1 < MAX_MONTH; ++index1)
            {
                this.attendmonthlist[index1].transform.Find("label_day").GetComponent<UILabel>().text = (index1 + 1).ToString();
                // MakePixelPerfect after setting the text lets the label resize to fit the new
                // count.
                this.attendmonthlist[index1].transform.Find("label_count").GetComponent<UILabel>().text = this.attendList[index1 + 1].count.ToString();
                this.attendmonthlist[index1].transform.Find("label_count").GetComponent<UILabel>().MakePixelPerfect();
                this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().enabled = true;
                // Every slot is switched to the bigicon atlas first; only the potion branch swaps
                // it to the main atlas.
                this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().atlas = this.menuMng.GetAtlas("bigicon");
                // Each known item name sets the sprite, its scale and the name text. Any other
                // value falls to the default branch as a numeric item id.
                switch (this.attendList[index1 + 1].item)
                {
                    // Currency and material rewards use fixed big-item sprites at 0.8 scale and a
                    // fixed text id for the name.
                    case "gold":
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_gold";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(339);
                        break;
                    case "cash":
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_cash";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(406);
                        break;
                    case "darksoul":
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_darksoul";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(561);
                        break;
                    // Skull rewards are drawn smaller, at 0.7.
                    case "whiteskull":
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_skull";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.7f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(453);
                        break;
                    case "goldskull":
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_goldskull";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.7f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(454);
                        break;
                    // Ticket rewards pick a sprite with an _iran suffix when the language is
                    // PERSIA. They also replace # in the text with a newline so the name wraps
                    // onto two lines.
                    case "runegold":
                        if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "ticket_runegold_iran";
                        else
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "ticket_runegold";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text =
                            Language.Instance.GetText(659).Replace("#", "\n");
                        break;
                    case "runecash":
                        if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "ticket_runecash_iran";
                        else
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "ticket_runecash";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text =
                            Language.Instance.GetText(662).Replace("#", "\n");
                        break;
                    case "rune5":
                        if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "ticket_rune5_iran";
                        else
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "ticket_rune5";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text =
                            Language.Instance.GetText(686).Replace("#", "\n");
                        break;
                    case "rune6":
                        if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "ticket_rune6_iran";
                        else
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "ticket_rune6";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text =
                            Language.Instance.GetText(690).Replace("#", "\n");
                        break;
                    // The itemgacha name text is used as is, without the # replacement.
                    case "itemgacha":
                        if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "ticket_itemgacha_iran";
                        else
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "ticket_itemgacha";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text =
                            Language.Instance.GetText(652);
                        break;
                    // These two are big items rather than tickets, but they follow the same PERSIA
                    // sprite and # rule.
                    case "runeoptionchange":
                        if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "bigitem_runeoptionchange_iran";
                        else
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "bigitem_runeoptionchange";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text =
                            Language.Instance.GetText(266).Replace("#", "\n");
                        break;
                    case "socketsuccess":
                        if (DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "bigitem_socketsuccess_iran";
                        else
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName =
                                "bigitem_socketsuccess";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text =
                            Language.Instance.GetText(265).Replace("#", "\n");
                        break;
                    // All six potion names share one branch. Substring(6) drops the six-letter
                    // potion prefix, so potionattack becomes attack, giving sprite
                    // potion_attack_big and the key used in shop_potionList.
                    case "potionattack":
                    case "potionshield":
                    case "potionspeed":
                    case "potionaddspeed":
                    case "potionrich":
                    case "potionexp":
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().atlas = this.menuMng.GetAtlas("main");
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "potion_" + this.attendList[index1 + 1].item.Substring(6) + "_big";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        // The potion title comes from the shop potion list, so each potion key
                        // must exist there or the indexer throws.
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList[this.attendList[index1 + 1].item.Substring(6)].title;
                        break;
                    // Clover uses its own sprite at 0.6 scale.
                    case "clover":
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "clover_50";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.6f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(433);
                        break;
                    case "food":
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_food";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(340);
                        break;
                    case "sotang":
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_sotang";
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.8f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(642);
                        break;
                    // Any item that matches no case is parsed as a numeric id, so a non-numeric
                    // name throws FormatException here.
                    default:
                        // Ids below 4 take piece_ plus the NAMELIST_CHAR entry at that index.
                        // Larger ids use the id string itself as the sprite name, so 15 gives
                        // sprite 15.
                        if (int.Parse(this.attendList[index1 + 1].item) < 4)
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = "piece_" + Constants.NAMELIST_CHAR[int.Parse(this.attendList[index1 + 1].item)];
                        else
                            this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().spriteName = this.attendList[index1 + 1].item;
                        // The title lookup uses the raw item string, not the parsed number, so the
                        // itemInfoList key must match it exactly: "15" finds itemInfoList["15"].
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().text = DataBase.Instance.itemInfoList[this.attendList[index1 + 1].item].title;
                        this.attendmonthlist[index1].transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
                        this.attendmonthlist[index1].transform.Find("img").transform.localScale = Vector3.one * 0.4f;
                        this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
                        break;
                }
                // This runs after every branch, so the name label fits whatever text it received.
                this.attendmonthlist[index1].transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
                // Days below the saved attendcount are marked done: a count of 5 marks indexes 0
                // to 4, which are days 1 to 5. The count is parsed on every pass, and int.Parse
                // throws if it is missing or not a number.
                if (int.Parse(SaveLoadManager.Instance.GetSaveData("attendcount")) > index1)
                {
                    this.attendmonthlist[index1].transform.Find("img_complete").GetComponent<UISprite>().enabled = true;
                    this.attendmonthlist[index1].transform.Find("img_complete_back").GetComponent<UISprite>().enabled = true;
                }
                else
                {
                    this.attendmonthlist[index1].transform.Find("img_complete").GetComponent<UISprite>().enabled = false;
                    this.attendmonthlist[index1].transform.Find("img_complete_back").GetComponent<UISprite>().enabled = false;
                }
            }
            // Set only after the loops finish, so an exception part way through leaves the flag
            // false and the next Init tries the full build again.
            isFirstLoad = true;
        }
        // These two steps run on every Init, the first one included.
        this.menuMng.worldCol.SetActive(true);
        this.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    /// <summary>
    /// Claims a week's gift by posting the uid and the week number, then reacts to the server's
    /// reply text.
    /// </summary>
    private IEnumerator ClickWeek(GameObject g)
    {
        // The callback below reaches the page through this local copy of this.
        EventPage eventPage = this;
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        // The button name minus its first four characters is the week number, so week3 sends 3.
        form.AddField("week", g.name.Substring(4));
        // A transport error opens error popup 1, and the reply error opens popup 0. The replies
        // already and notyet show messages 304 and 120. Any other reply counts as success.
        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("CLICKATTENDWEEK", 0);
                }
                else if (wwwtext == "already")
                {
                    eventPage.menuMng.OpenPopupWindow(Language.Instance.GetText(304));
                }
                else if (wwwtext == "notyet")
                {
                    eventPage.menuMng.OpenPopupWindow(Language.Instance.GetText(120));
                }
                else
                {
                    AudioManager.Instance.Play(116, false, "effect", 3, -1, false, 0f);
                    eventPage.menuMng.OpenPopupInvoke(Language.Instance.GetText(99), false);
                    // This matches saved state "2" except that the label colour is left unchanged;
                    // turning the collider off stops a second claim from this button.
                    g.transform.Find("img").GetComponent<UISprite>().spriteName = "book_gift";
                    g.transform.Find("img_complete").GetComponent<UISprite>().enabled = false;
                    g.transform.Find("label_text").GetComponent<UILabel>().text = Language.Instance.GetText(104);
                    g.GetComponent<BoxCollider>().enabled = false;
                    eventPage.menuMng.RefreshMailCount();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("CLICKATTENDWEEK", 1);
            }
        };
        // The request runs as a coroutine on BackGround.Instance. This coroutine only waits for
        // it, so stopping this one does not stop the request or its callback.
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/getAttendWeekPresent.php", "event_clickweek", sv, true));
    }

    public void Close()
    {
        AudioManager.Instance.Play(72, false, "effect", 1, -1, false, 0f);
        menuMng.ClosePopupWorldCheck(gameObject);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hiding the page stops a ClickWeek still waiting on the server; the BackGround request itself
    /// keeps running.
    /// </summary>
    private void OnDisable()
    {
        this.StopAllCoroutines();
    }

    /// <summary>
    /// Per-day reward. item is either a known reward kind or a numeric item id, and count is the
    /// amount shown on the slot.
    /// </summary>
    public struct _tagAttendList
    {
        public string item;
        public int count;

        public _tagAttendList(string _item, int _count)
        {
            this.item = _item;
            this.count = _count;
        }
    }
}
