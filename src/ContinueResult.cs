/*
 * Plays the result screen of a continued battle as a timed sequence driven by Update. Start hides
 * every element and loads the reward prefab. Update then walks an integer state: each step either
 * reveals something and starts a short timer, or only advances. The steps slide the panel in, show
 * the vs image, the stage name, the experience gained and the soldiers gained, spawn the reward
 * items, pop them in one at a time through AnimateItem, and end by vibrating the background. All
 * values shown are read from CommonValue, DataBase and SaveLoadManager singletons.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the result of a continued battle step by step: stage name, experience, soldiers and reward items.
/// </summary>
public class ContinueResult : MonoBehaviour
{
    public UISprite resultback;
    public UISprite resultUp;
    public ShakeCamera shake;
    public TweenPosition resultUpTween;
    public GameObject img_vs;
    public UILabel label_stagename;
    public GameObject[] solidierIcon;
    public UISprite[] solidierImg;
    public UILabel[] solidierCount;
    public GameObject itemRoot;
    public GameObject infoRoot;
    /// <summary>
    /// Loaded in Start; SetItem instantiates one copy of it per reward, so Start must run before
    /// state 11.
    /// </summary>
    private GameObject prefab_item;
    public UILabel label_solidier;
    public UILabel label_nosolidier;
    public UILabel label_exp;

    /// <summary>
    /// Step of the Update sequence; a state with no case, 14 and up, leaves Update doing nothing
    /// each frame.
    /// </summary>
    private int state;
    /// <summary>
    /// While true, Update only counts selecttime up to selectmaxtime and then advances state, so no
    /// step runs during a wait.
    /// </summary>
    private bool timecheck;
    private float selecttime;
    private float selectmaxtime;
    private int imglineIndex;
    /// <summary>
    /// Next free soldier slot, written by ShowSoldiers.
    /// </summary>
    private int index;
    /// <summary>
    /// Step of the pop-in animation for the item at the head of itemObjList, with its own timer
    /// fields below.
    /// </summary>
    private int itemstate;
    private float itemtime;
    private float itemmaxtime;
    private bool itemtimeuse;
    private List<GameObject> itemObjList = new List<GameObject>();

    private void Start()
    {
        prefab_item = Resources.Load("UI/stageinfo_reward") as GameObject;
        label_exp.gameObject.SetActive(false);
        img_vs.SetActive(false);
        label_solidier.enabled = false;
        label_nosolidier.enabled = false;
        label_stagename.enabled = false;
        // Assumes each soldier array holds at least eight entries, matching the eight soldier
        // names used in ShowSoldiers.
        for (int i = 0; i < 8; i++)
        {
            solidierIcon[i].SetActive(false);
        }
        CommonValue.Instance.SetContinueResult(false);
        AudioManager.Instance.Play(5, false, "effect", 1, -1, false, 0f);
    }

    private void Update()
    {
        if (timecheck)
        {
            selecttime += RealTime.deltaTime;
            if (selecttime >= selectmaxtime)
            {
                // The timer advances state on the frame it expires, and that frame returns early,
                // so the next step runs one frame later.
                state++;
                timecheck = false;
                selecttime = 0f;
            }
            return;
        }

        switch (state)
        {
            case 0:
                AudioManager.Instance.Play(49, false, "effect", 5, -1, false, 0f);
                resultUpTween.ResetToBeginning();
                // Slides from the current position to x = 176 while keeping y; the 0.4 s wait
                // outlasts the 0.3 s tween, so the tween ends before the next step.
                resultUpTween.from = resultUpTween.transform.localPosition;
                resultUpTween.to = new Vector3(176f, resultUpTween.transform.localPosition.y, 0f);
                resultUpTween.duration = 0.3f;
                resultUpTween.PlayForward();
                timecheck = true;
                selectmaxtime = 0.4f;
                break;
            case 1:
                timecheck = true;
                selectmaxtime = 0.1f;
                break;
            // Pass-through states like these advance one state per frame, so each adds a single
            // frame of delay.
            case 2:
            case 3:
                state++;
                break;
            case 4:
                img_vs.SetActive(true);
                timecheck = true;
                selectmaxtime = 0.2f;
                break;
            case 5:
                ShowStageName();
                timecheck = true;
                selectmaxtime = 0.2f;
                break;
            case 6:
                label_exp.gameObject.SetActive(true);
                label_exp.text = Language.Instance.GetText(490) + " : " + CommonValue.Instance.continue_get_exp.ToString();
                timecheck = true;
                selectmaxtime = 0.2f;
                break;
            case 7:
            case 8:
                state++;
                break;
            case 9:
                ShowSoldiers();
                timecheck = true;
                selectmaxtime = 0.3f;
                break;
            case 10:
                state++;
                break;
            case 11:
                SetItem();
                timecheck = true;
                selectmaxtime = 0.2f;
                break;
            // Stays in this state, calling AnimateItem once per frame, until every queued item has
            // been removed.
            case 12:
                if (itemObjList.Count > 0)
                    AnimateItem();
                else
                    state++;
                break;
            case 13:
                // Runs once, because state moves past the last case.
                BackGround.Instance.StartVibrate();
                state++;
                break;
        }
    }

    private void ShowStageName()
    {
        string selectStage = DataBase.Instance.selectstage;
        if (selectStage == "stage")
        {
            label_stagename.enabled = true;
            string themeText = string.Empty;
            int theme = SaveLoadManager.Instance.GetNowTema();
            // Themes 1 to 10 use text id 1299 + theme, so theme 3 reads text 1302. Themes 11 to 14
            // show the number theme - 9, so theme 12 shows "3 ". Any other theme leaves the prefix
            // empty and the label reads "- " plus the stage.
            if (theme >= 1 && theme <= 10)
                themeText = Language.Instance.GetText(1299 + theme) + " ";
            else if (theme >= 11 && theme <= 14)
                themeText = (theme - 9) + " ";
            label_stagename.text = themeText + "- " + SaveLoadManager.Instance.GetNowStage();
        }
        else if (selectStage == "daily")
        {
            label_stagename.enabled = true;
            int dailyTheme = SaveLoadManager.Instance.GetDailyTema();
            int dailyStage = SaveLoadManager.Instance.GetDailyStage();
            // Looks up the title by a key built as "theme-stage", for example "2-5".
            label_stagename.text = DataBase.Instance.weekStageNameList[dailyTheme + "-" + dailyStage].title;
        }
        else if (selectStage == "infinity")
        {
            label_stagename.enabled = true;
            label_stagename.text = Language.Instance.GetText(727) + " " + SaveLoadManager.Instance.GetInfinityStage() + Language.Instance.GetText(728);
        }
        else if (selectStage == "aibattle")
        {
            label_stagename.enabled = true;
            label_stagename.text = CommonValue.Instance.game_friendnick;
        }
    }

    /// <summary>
    /// For a stage type not handled above, the label stays disabled, as Start left it.
    /// </summary>
    private void ShowSoldiers()
    {
        label_solidier.enabled = true;
        index = 0;
        // Fills slots from the front and skips soldiers with no count. If only soldiers 1 and 4
        // were gained, they go into slots 0 and 1, and slots 2 to 7 stay hidden.
        for (int i = 0; i < 8; i++)
        {
            string soldierName = Constants.NAMELIST_SOLIDIER[i];
            if (CommonValue.Instance.continue_get_solidier.ContainsKey(soldierName) && CommonValue.Instance.continue_get_solidier[soldierName] > 0)
            {
                solidierIcon[index].SetActive(true);
                solidierImg[index].spriteName = "sol_" + soldierName;
                solidierCount[index].text = "x" + CommonValue.Instance.continue_get_solidier[soldierName];
                index++;
            }
        }
        if (index == 0)
        {
            label_nosolidier.enabled = true;
        }
    }

    /// <summary>
    /// The timer is checked before the switch, so itemstate can advance and its new case can run in
    /// the same frame.
    /// </summary>
    private void AnimateItem()
    {
        if (itemtimeuse)
        {
            itemtime += RealTime.deltaTime;
            if (itemtime >= itemmaxtime)
            {
                itemstate++;
                itemtimeuse = false;
                itemtime = 0f;
            }
        }

        // Only the head of the queue is animated; case 4 removes it, which moves the next item to
        // the head.
        GameObject item = itemObjList[0];
        switch (itemstate)
        {
            case 0:
                itemstate++;
                break;
            // Runs every frame until the 0.1 s timer ends, each time setting the scale back to
            // 1.3.
            case 1:
                item.SetActive(true);
                item.transform.localScale = Vector3.one * 1.3f;
                itemtimeuse = true;
                itemmaxtime = 0.1f;
                break;
            case 2:
                // Grows at 5 units per second from 1.3, so passing 1.5 takes about 0.04 s; the
                // sound plays once because itemstate leaves this case.
                item.transform.localScale += Vector3.one * RealTime.deltaTime * 5f;
                if (item.transform.localScale.x > 1.5f)
                {
                    itemstate++;
                    AudioManager.Instance.Play(52, false, "effect", 1, -1, false, 0f);
                }
                break;
            case 3:
                item.transform.localScale -= Vector3.one * RealTime.deltaTime * 5f;
                // The scale is snapped back to exactly 1, since the per-frame shrink usually
                // overshoots below it.
                if (item.transform.localScale.x <= 1f)
                {
                    item.transform.localScale = Vector3.one;
                    shake.SetOption(0.1f, 7f);
                    shake.SetBeforePos(Vector3.zero);
                    shake.StartLTopRBottomShake(0.3f);
                    itemstate++;
                }
                break;
            case 4:
                itemObjList.RemoveAt(0);
                itemstate = 0;
                break;
        }
    }

    private void Close()
    {
        Destroy(gameObject);
    }

    private void SetItem()
    {
        // The count covers every reward, rune entries included, so the row layout leaves a slot
        // for each.
        int itemCount = CommonValue.Instance.continue_get_item.Count;
        int itemIndex = 0;
        itemstate = 0;
        itemtimeuse = false;
        foreach (KeyValuePair<string, int> reward in CommonValue.Instance.continue_get_item)
        {
            GameObject itemObj = Instantiate<GameObject>(prefab_item);
            itemObj.transform.parent = itemRoot.transform;
            itemObj.transform.localScale = Vector3.one;

            float offsetX;
            // Items sit 90 apart, and offsetX centres the row on zero. With 4 items, offsetX = -45
            // + 1 * -90 = -135, giving -135, -45, 45, 135. With 3 items, offsetX = 1 * -90 = -90,
            // giving -90, 0, 90.
            if (itemCount % 2 == 0)
                offsetX = -45 + (itemCount / 2 - 1) * -90;
            else
                offsetX = itemCount / 2 * -90;
            itemObj.transform.localPosition = new Vector3(90 * itemIndex, -150f, 0f) + Vector3.right * offsetX;

            itemObj.transform.Find("Label").gameObject.SetActive(false);
            Transform img = itemObj.transform.Find("img");
            UISprite sprite = img.GetComponent<UISprite>();
            UILabel countLabel = itemObj.transform.Find("countlabel").GetComponent<UILabel>();

            if (reward.Key.Contains("r*"))
            {
                // After '|' is turned into '_', the key is split on '_' and its second and third
                // parts are joined to form the runeInfoList key.
                string[] parts = reward.Key.Replace('|', '_').Split('_');
                string runeKey = parts[1] + "_" + parts[2];
                var rune = DataBase.Instance.runeInfoList[runeKey];
                sprite.spriteName = "stone_" + rune.type + "_" + rune.grade;
                countLabel.text = "x1";
                sprite.MakePixelPerfect();
                img.localScale = Vector3.one * 0.4f;
            }
            else
            {
                switch (reward.Key)
                {
                    case "gold":
                    case "food":
                    case "darksoul":
                    case "sotang":
                    case "infinitycoin":
                    case "cash":
                        sprite.spriteName = "bigitem_" + reward.Key;
                        sprite.MakePixelPerfect();
                        img.localScale = Vector3.one * 0.8f;
                        break;
                    case "clover":
                        sprite.spriteName = "bigicon_clover";
                        sprite.MakePixelPerfect();
                        img.localScale = Vector3.one * 0.8f;
                        break;
                    default:
                        // Any key not matched above must parse as an integer, or int.Parse throws
                        // FormatException. Values below 4 select a character piece sprite by that
                        // index; any other value uses the key itself as the sprite name.
                        int pieceIndex = int.Parse(reward.Key);
                        if (pieceIndex < 4)
                            sprite.spriteName = "piece_" + Constants.NAMELIST_CHAR[pieceIndex];
                        else
                            sprite.spriteName = reward.Key;
                        sprite.MakePixelPerfect();
                        img.localScale = Vector3.one * 0.5f;
                        break;
                }
                countLabel.text = "x" + reward.Value;
                // Non-rune items start hidden and are queued, so case 1 of AnimateItem reveals
                // them in key order.
                itemObj.SetActive(false);
                itemObjList.Add(itemObj);
            }
            itemIndex++;
        }
    }
}
