/*
 * Creates one banner from a prefab for each entry in the database event list, shows one picked at
 * random, and lets the left and right clicks cycle through them with wraparound. The panel slides
 * between a hidden height of 490 and a shown height of 360 through two coroutines. Each toggle
 * stops both coroutines and any pending auto-close, so only one movement runs at a time.
 * updownState and btn_down's function name record which way the next press goes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MainEvent : MonoBehaviour 
{
    public MenuManager menuMng;
    public UIButtonMessage btn_down;
    private Vector3 pos;
    /// <summary>
    /// Stays empty until a slide finishes, then becomes "open" after sliding down or "close" after
    /// sliding up. ClickUrl acts only on "open".
    /// </summary>
    public string updownState = string.Empty;

    private GameObject prefab_texture;
    private List<GameObject> list = new List<GameObject>();
    /// <summary>
    /// Index of the visible banner in list. It is read only when list is non-empty.
    /// </summary>
    private int state;

	private void Start () 
    {
        prefab_texture = Resources.Load("UI/mainevent_texture") as GameObject;
        for (int i = 0; i < DataBase.Instance.eventlist.Count; i++)
        {
            GameObject g = (GameObject)Instantiate(prefab_texture);
            g.transform.parent = transform;
            // Every banner sits at the same spot, and only the active one is visible.
            g.transform.localPosition = new Vector3(640f, -65f, 0f);
            g.GetComponent<UITexture>().depth = 1;
            DownloadTexture d = g.AddComponent<DownloadTexture>();
            switch (DataBase.Instance.selectCountry)
            {
                case TYPE_COUNTRY.KOREA:
                case TYPE_COUNTRY.TAIWAN:
                case TYPE_COUNTRY.INDONESIA: d.url = DataBase.Instance.eventlist[i].eventurl; break;
                case TYPE_COUNTRY.IRAN: d.url = DataBase.Instance.eventlist[i].eventurl; break;
            }
            d.pixelPerfect = true;
            g.GetComponent<UIButtonMessage>().target = gameObject;
            switch (DataBase.Instance.selectCountry)
            {
                case TYPE_COUNTRY.KOREA:
                case TYPE_COUNTRY.TAIWAN:
                case TYPE_COUNTRY.INDONESIA:
                    // A linktype other than "game" or "url" leaves the prefab's functionName
                    // unchanged.
                    if (DataBase.Instance.eventlist[i].linktype == "game")
                    {
                        g.GetComponent<UIButtonMessage>().functionName = "ClickShop";
                    }
                    else if (DataBase.Instance.eventlist[i].linktype == "url")
                    {
                        g.GetComponent<UIButtonMessage>().functionName = "ClickUrl";
                    }
                    break;
                case TYPE_COUNTRY.IRAN: g.GetComponent<UIButtonMessage>().functionName = string.Empty; break;
            }
            list.Add(g);
            g.SetActive(false);
            // The name stores the index so that ClickUrl can map the clicked object back to its
            // eventlist entry with int.Parse.
            g.name = i.ToString();
        }
        if (list.Count > 0)
        {
            // The integer Range excludes its maximum, so three banners yield 0, 1 or 2.
            state = UnityEngine.Random.Range(0, list.Count);
            list[state].SetActive(true);
        }
	}
    
    public void SetStart(bool _life)
    {
        if (_life)
        {
            btn_down.functionName = "ClickDown";
            ClickDown();
            // Closes the panel after five seconds unless ClickUp or ClickDown cancels it first.
            Invoke("ClickUp", 5);
        }
        else
        {
            // Places the panel at the hidden position at once, without animating.
            transform.GetComponent<UIPanel>().depth = 0;
            transform.localPosition = new Vector3(-640f, 490f, 0f);
        }
    }

    private void ClickShop()
    {
        menuMng.OpenCash();
    }

    private void ClickUrl(GameObject g)
    {
        if (this.updownState != "open") return;
        BackGround.Instance.isNoExit = true;
        Application.OpenURL(DataBase.Instance.eventlist[int.Parse(g.name)].linkurl);
    }

    private void ClickLeft()
    {
        if (list.Count == 0) return;
        list[state].SetActive(false);
        state--;
        // Wraps backward, so with three banners state 0 becomes 2.
        if (state < 0)
        {
            state = list.Count - 1;
        }
        if (state >= 0)
        {
            list[state].SetActive(true);
        }
    }

    private void ClickRight()
    {
        if (list.Count == 0) return;
        list[state].SetActive(false);
        state++;
        if (state >= list.Count)
        {
            state = 0;
        }
        if (list.Count > 0)
        {
            list[state].SetActive(true);
        }
    }

    public void ClickUp()
    {
        CancelInvoke("ClickUp");
        // Coroutines started by name can be stopped by name, so reversing mid-slide does not leave
        // two loops fighting over the position.
        StopCoroutine("UpEvent");
        StopCoroutine("DownEvent");
        StartCoroutine("UpEvent");
    }

    private void ClickDown()
    {
        CancelInvoke("ClickUp");
        StopCoroutine("UpEvent");
        StopCoroutine("DownEvent");
        StartCoroutine("DownEvent");
    }

    private IEnumerator UpEvent()
    {
        // Starts from the current position, so a reversed slide continues from wherever the panel
        // stopped.
        pos = transform.localPosition;
        bool life = true;
        while (life)
        {
            // Moves 10 units per step, so going from 360 to 490 takes 13 steps.
            pos.y += 10f;
            if (pos.y > 490f)
            {
                pos.y = 490f;
                life = false;
            }
            transform.localPosition = pos;
            yield return new WaitForSeconds(0.01f);
        }
        this.updownState = "close";
        btn_down.functionName = "ClickDown";

        transform.GetComponent<UIPanel>().depth = 0;
    }

    private IEnumerator DownEvent()
    {
        pos = transform.localPosition;
        bool life = true;
        // Depth is raised before moving so the panel draws on top while open. UpEvent resets it
        // only after reaching the top.
        transform.GetComponent<UIPanel>().depth = 70;
        while (life)
        {
            pos.y -= 10f;
            if (pos.y < 360f)
            {
                pos.y = 360f;
                life = false;
            }
            transform.localPosition = pos;
            yield return new WaitForSeconds(0.01f);
        }
        this.updownState = "open";
        // The down button now calls ClickUp, so the next press closes the panel.
        btn_down.functionName = "ClickUp";
    }
}
