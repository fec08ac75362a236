/*
 * Builds the new-attendance reward cards once in StartInit, one card per entry of the database
 * list, laid out in a row inside a scroll view. Each card shows a day label, a reward image and a
 * count. A saved attendance count decides whether a card is drawn as already claimed, dimmed with
 * its count hidden, or as not yet reached. Close plays a sound and returns the popup to the menu
 * manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class Attend_NewEvent : MonoBehaviour {

    /// <summary>
    /// Pairs an item name with a count.
    /// </summary>
    public struct _tagNewAttend
    {
        public string itemname;
        public int itemcount;
        public _tagNewAttend(string _name, int _count) { itemname = _name; itemcount = _count; }
    }

    private MenuManager menuMng = null;

    public UIScrollView scrollview;

    public void StartInit(MenuManager _menuMng)
    {
        menuMng = _menuMng;
        GameObject fabEventNew = Resources.Load("UI/attendnew") as GameObject;

        int cnt = 0;
        // Cards follow the dictionary's enumeration order, and cnt serves as both the horizontal
        // slot and the 1-based day number.
        foreach (KeyValuePair<string, DataBase._tagNewAttend> data in DataBase.Instance.newattendlist)
        {
            GameObject goAttendNew = (GameObject)Instantiate(fabEventNew);
            goAttendNew.transform.parent = scrollview.transform;
            goAttendNew.transform.localPosition = new Vector3(150 * cnt, 0, 0);
            goAttendNew.transform.localScale = Vector3.one;

            // The localized text 610 has its "X" replaced with the day number, so the third card
            // gets "3".
            goAttendNew.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(610).Replace("X",(cnt+1).ToString());

            // Only these three item names set a sprite, and any other name keeps the prefab's
            // default image.
            if (data.Value.itemname == "runecash") goAttendNew.transform.Find("img").GetComponent<UISprite>().spriteName = "ticket_runecash_big";
            if (data.Value.itemname == "rune5") goAttendNew.transform.Find("img").GetComponent<UISprite>().spriteName = "ticket_rune5_big";
            if (data.Value.itemname == "rune6") goAttendNew.transform.Find("img").GetComponent<UISprite>().spriteName = "ticket_rune6_big";

            goAttendNew.transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
            goAttendNew.transform.Find("label_much").GetComponent<UILabel>().text = "x" + data.Value.itemcount;
            // The saved count is read once per card; int.Parse throws if the value isn't an
            // integer. With a count of 3, cards 1 to 3 are shown as claimed and the rest as
            // pending.
            if (int.Parse(SaveLoadManager.Instance.GetSaveData("newattend_count")) >= cnt + 1)
            {
                goAttendNew.transform.Find("label_btn").GetComponent<UILabel>().text = Language.Instance.GetText(104);
                goAttendNew.transform.Find("btn").GetComponent<UISprite>().spriteName = "inapp_btn_levelup_bringok";
                goAttendNew.transform.Find("img").GetComponent<UISprite>().color = new Color(40f / 255f, 40f / 255f, 40f / 255f);
                // The amount label is cleared on claimed cards, which overrides the "x" count set
                // above.
                goAttendNew.transform.Find("label_much").GetComponent<UILabel>().text = string.Empty;
            }
            else
            {
                goAttendNew.transform.Find("label_btn").GetComponent<UILabel>().text = Language.Instance.GetText(577);
                goAttendNew.transform.Find("btn").GetComponent<UISprite>().spriteName = "inapp_btn_levelup_notyet";
                goAttendNew.transform.Find("img").GetComponent<UISprite>().color = Color.white;
            }
            cnt++;
        }

        scrollview.InvokeReset(null, 0);
        gameObject.transform.localPosition = Vector3.zero;
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }


    public void Close()
    {
        AudioManager.Instance.Play(72, false, "effect", 1, -1, false, 0f);
        menuMng.ClosePopupWorldCheck(this.gameObject);
        this.gameObject.SetActive(false);
    }
}
