/*
 * Plays a scripted dialogue scene between two character portraits, driven by a JSON story whose
 * entries are keyed by talkindex. Start loads the text for the current stage and language, sets up
 * atlases and the theme backdrop, fills storylist and then runs Talk on the first entry. Talk acts
 * on one entry per run. Entry and exit entries animate a portrait and advance by themselves
 * through ClickNext, dialogue entries show text and wait for the next button, SELECT entries wait
 * for ClickSelect, and MOVESCENE leaves the scene. storyindex is the cursor shared by these
 * methods, and the before* fields remember the faces and speaking side already shown, so an
 * unchanged portrait is neither reloaded nor animated again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public class MainStoryManager : MonoBehaviour
{
    /// <summary>
    /// One story entry as read from JSON. moveindex takes the talkmove value, which is the
    /// talkindex of the next entry or, for a MOVESCENE entry, the name of the scene to load. For a
    /// SELECT entry, talk holds option talkindex values joined by '|', and the talk of each option
    /// entry is the label on its button.
    /// </summary>
    public struct _tagMainStory
    {
        public string talktype;
        public string moveindex;
        public string face;
        public string talkdir;
        public string talk;
        public string ani;

        public _tagMainStory(string _talktype, string _moveindex, string _face, string _talkdir, string _talk, string _ani)
        {
            talktype = _talktype;
            moveindex = _moveindex;
            face = _face;
            talkdir = _talkdir;
            talk = _talk;
            ani = _ani;
        }
    }

    /// <summary>
    /// Background strips of the theme; Start sets indices 0 to 2 of each array from the bg_, up_
    /// and down_ sprites of the theme collection.
    /// </summary>
    public tk2dSprite[] sprite_bg = new tk2dSprite[5];
    public tk2dSprite[] sprite_bgup = new tk2dSprite[5];
    public tk2dSprite[] sprite_bgdown = new tk2dSprite[5];
    public UISprite fadeblack;
    /// <summary>
    /// The two portraits every animation acts on; a dir argument of "left" or "right" picks one of
    /// them.
    /// </summary>
    public UISprite charimg_left;
    public UISprite charimg_right;
    public UILabel label_talk;
    public GameObject btn_nextclick;
    public UILabel label_name_left;
    public UILabel label_name_right;
    /// <summary>
    /// Choice buttons and labels used by index: option i of a SELECT entry goes to selectBtnObj[i]
    /// and selectBtnLabel[i].
    /// </summary>
    public GameObject[] selectBtnObj;
    public UILabel[] selectBtnLabel;

    public GameObject root_back_game;
    public GameObject root_back_menu;

    /// <summary>
    /// Every entry keyed by its talkindex; filled once in Start and only read afterwards.
    /// </summary>
    Dictionary<string, _tagMainStory> storylist = new Dictionary<string, _tagMainStory>();
    /// <summary>
    /// Cursor into storylist for the entry Talk shows; it stays empty until Start takes the first
    /// JSON entry.
    /// </summary>
    string storyindex = string.Empty;
    /// <summary>
    /// talkindex of the last MOVESCENE entry in the JSON, used by CloseStory to jump straight to
    /// the exit; it stays null if the file has no such entry.
    /// </summary>
    string finishindex;
    /// <summary>
    /// White at half alpha, the color Animation_Gray fades a non-speaking portrait toward.
    /// </summary>
    Color grayColor = new Color(1f, 1f, 1f, 0.5f);

    /// <summary>
    /// Face currently loaded into each portrait, compared in Talk so that a line with the same face
    /// does not reload the atlas.
    /// </summary>
    string beforeleft;
    string beforeright;
    /// <summary>
    /// beforetalkerdir is the side of the last dialogue line ("left", "right" or "x"); the
    /// highlight animations and ani effects run only when it changes.
    /// </summary>
    string beforetalker;
    string beforetalkerdir;

    //선택지에 따른 스토리진행
    string[] selectlist;

    /// <summary>
    /// Hides the portraits, fade overlay, next button and choice buttons so nothing shows before
    /// Start has loaded the story.
    /// </summary>
    void Awake()
    {
        charimg_left.enabled = false;
        charimg_right.enabled = false;
        fadeblack.gameObject.SetActive(false);
        btn_nextclick.gameObject.SetActive(false);
        for (int i = 0; i < selectBtnObj.Length; i++)
        {
            selectBtnObj[i].SetActive(false);
        }
    }

    // Use this for initialization
    IEnumerator Start()
    {
        // If the story bundle is not loaded yet, waits for BackGround to load it before the asset
        // is read below.
        if (DataBase.Instance.bundle_mainstory == null)
            yield return BackGround.Instance.StartCoroutine(BackGround.Instance.LoadTexts("text_mainstory"));
        // The asset name joins stage and language; stage 3, for example, gives "mainstory3_"
        // followed by the language name.
        TextAsset temp = DataBase.Instance.bundle_mainstory.LoadAsset("mainstory" + CommonValue.Instance.mainstory_stage + "_" + DataBase.Instance.GetXMLStringLanguageName(), typeof(TextAsset)) as TextAsset;
        
        UIAtlas tempatlas;
        // Registers the atlases used here, including the three UI_MAINSTORY atlases that
        // GetAtlasNum chooses portrait sprites from; the atlas returned through out is not used.
        DataBase.Instance.SetUITexture(out tempatlas, "Atlas/UIAtlas/UI_POPUP", "texture_uipopup");
        DataBase.Instance.SetUITexture(out tempatlas, "Atlas/UIAtlas/UI_MAIN", "texture_uimain");
        DataBase.Instance.SetUITexture(out tempatlas, "Atlas/UIAtlas/UI_FUNCTION2", "texture_uifunction2");
        DataBase.Instance.SetUITexture(out tempatlas, "Atlas/UIAtlas/UI_MAINSTORY1", "texture_uimainstory1");
        DataBase.Instance.SetUITexture(out tempatlas, "Atlas/UIAtlas/UI_MAINSTORY2", "texture_uimainstory2");
        DataBase.Instance.SetUITexture(out tempatlas, "Atlas/UIAtlas/UI_MAINSTORY3", "texture_uimainstory3");
        
        // stageopen shows the game backdrop built from the current theme and gameclear shows the
        // menu backdrop; any other type leaves both roots as the scene set them.
        if (CommonValue.Instance.mainstory_type == "stageopen")
        {
            root_back_game.SetActive(true);
            root_back_menu.SetActive(false);

            // Switches every material of the theme's sprite collection to the tk2d blend vertex
            // color shader before its sprites are assigned.
            for (int i = 0; i < DataBase.Instance.gameCollect["bg_tema" + CommonValue.Instance.mainstory_tema].materials.Length; i++)
            {
                DataBase.Instance.gameCollect["bg_tema" + CommonValue.Instance.mainstory_tema].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
            }

            tk2dSpriteCollectionData temabg = DataBase.Instance.gameCollect["bg_tema" + CommonValue.Instance.mainstory_tema];

            root_back_game.transform.localPosition = new Vector3(-100f, 0f, 0f);
            sprite_bg[0].SetSprite(temabg, "bg_0");
            sprite_bg[1].SetSprite(temabg, "bg_1");
            sprite_bg[2].SetSprite(temabg, "bg_2");
            sprite_bgup[0].SetSprite(temabg, "up_0");
            sprite_bgup[1].SetSprite(temabg, "up_1");
            sprite_bgup[2].SetSprite(temabg, "up_2");
            sprite_bgdown[0].SetSprite(temabg, "down_0");
            sprite_bgdown[1].SetSprite(temabg, "down_1");
            sprite_bgdown[2].SetSprite(temabg, "down_2");

            // Hand-placed positions of the upper and lower strips for each theme; a theme outside
            // 1 to 9 keeps the positions from the scene.
            switch (CommonValue.Instance.mainstory_tema)
            {
                case 1:
                    sprite_bgup[0].transform.localPosition = new Vector3(-640, 285, 0);
                    sprite_bgup[1].transform.localPosition = new Vector3(280, 285, 0);
                    sprite_bgup[2].transform.localPosition = new Vector3(1200, 295, 0);
                    sprite_bgdown[0].transform.localPosition = new Vector3(-640, -326, 0);
                    sprite_bgdown[1].transform.localPosition = new Vector3(280, -339, 0);
                    sprite_bgdown[2].transform.localPosition = new Vector3(1200, -330, 0);
                    break;
                case 2:
                    sprite_bgup[0].transform.localPosition = new Vector3(-640, 223, 0);
                    sprite_bgup[1].transform.localPosition = new Vector3(280, 217, 0);
                    sprite_bgup[2].transform.localPosition = new Vector3(1200, 240, 0);
                    sprite_bgdown[0].transform.localPosition = new Vector3(-640, -326, 0);
                    sprite_bgdown[1].transform.localPosition = new Vector3(280, -333, 0);
                    sprite_bgdown[2].transform.localPosition = new Vector3(1200, -343, 0);
                    break;
                case 3:
                    sprite_bgup[0].transform.localPosition = new Vector3(-640, 214, 0);
                    sprite_bgup[1].transform.localPosition = new Vector3(270, 192, 0);
                    sprite_bgup[2].transform.localPosition = new Vector3(1190, 229, 0);
                    sprite_bgdown[0].transform.localPosition = new Vector3(-610, -300, 0);
                    sprite_bgdown[1].transform.localPosition = new Vector3(291, -300, 0);
                    sprite_bgdown[2].transform.localPosition = new Vector3(1485, -300, 0);
                    break;
                case 4:
                    sprite_bgup[0].transform.localPosition = new Vector3(-640, 270, 0);
                    sprite_bgup[1].transform.localPosition = new Vector3(280, 272, 0);
                    sprite_bgup[2].transform.localPosition = new Vector3(1190, 287, 0);
                    sprite_bgdown[0].transform.localPosition = new Vector3(-545, -300, 0);
                    sprite_bgdown[1].transform.localPosition = new Vector3(286, -302, 0);
                    sprite_bgdown[2].transform.localPosition = new Vector3(1283, -308, 0);
                    break;
                case 5:
                    sprite_bgup[0].transform.localPosition = new Vector3(-640, 289, 0);
                    sprite_bgup[1].transform.localPosition = new Vector3(280, 265, 0);
                    sprite_bgup[2].transform.localPosition = new Vector3(1200, 290, 0);
                    sprite_bgdown[0].transform.localPosition = new Vector3(-565, -323, 0);
                    sprite_bgdown[1].transform.localPosition = new Vector3(291, -321, 0);
                    sprite_bgdown[2].transform.localPosition = new Vector3(1283, -336, 0);
                    break;
                case 6:
                    sprite_bgup[0].transform.localPosition = new Vector3(-613, 292, 0);
                    sprite_bgup[1].transform.localPosition = new Vector3(280, 228, 0);
                    sprite_bgup[2].transform.localPosition = new Vector3(1200, 282, 0);
                    sprite_bgdown[0].transform.localPosition = new Vector3(-514, -304, 0);
                    sprite_bgdown[1].transform.localPosition = new Vector3(774, -326, 0);
                    sprite_bgdown[2].transform.localPosition = new Vector3(1305, -325, 0);
                    break;
                case 7:
                    sprite_bgup[0].transform.localPosition = new Vector3(-612, 267, 0);
                    sprite_bgup[1].transform.localPosition = new Vector3(286, 289, 0);
                    sprite_bgup[2].transform.localPosition = new Vector3(1206, 284, 0);
                    sprite_bgdown[0].transform.localPosition = new Vector3(-524, -332, 0);
                    sprite_bgdown[1].transform.localPosition = new Vector3(271, -329, 0);
                    sprite_bgdown[2].transform.localPosition = new Vector3(1191, -353, 0);
                    break;
                case 8:
                    sprite_bgup[0].transform.localPosition = new Vector3(-640, 288, 0);
                    sprite_bgup[1].transform.localPosition = new Vector3(280, 241, 0);
                    sprite_bgup[2].transform.localPosition = new Vector3(1200, 283, 0);
                    sprite_bgdown[0].transform.localPosition = new Vector3(-495, -325, 0);
                    sprite_bgdown[1].transform.localPosition = new Vector3(276, -330, 0);
                    sprite_bgdown[2].transform.localPosition = new Vector3(1196, -337, 0);
                    break;
                case 9:
                    sprite_bgup[0].transform.localPosition = new Vector3(-622, 278, 0);
                    sprite_bgup[1].transform.localPosition = new Vector3(276, 295, 0);
                    sprite_bgup[2].transform.localPosition = new Vector3(1196, 289, 0);
                    sprite_bgdown[0].transform.localPosition = new Vector3(-514, -329, 0);
                    sprite_bgdown[1].transform.localPosition = new Vector3(281, -335, 0);
                    sprite_bgdown[2].transform.localPosition = new Vector3(1201, -325, 0);
                    break;
            }
        }
        else if (CommonValue.Instance.mainstory_type == "gameclear")
        {
            root_back_game.SetActive(false);
            root_back_menu.SetActive(true);
        }

        // The text must be a JSON object whose root.data is an array of entries, each with
        // talkindex, talktype, talkmove, face, talkdir, talk and ani, all read as strings.
        JObject json = JObject.Parse(temp.text);
        foreach (JToken d in json["root"]["data"].Children().ToList())
        {
            // Only the first entry in the array sets the starting cursor.
            if (storyindex == string.Empty)
                storyindex = d["talkindex"].ToString();

            // Overwritten on each MOVESCENE entry, so the last one in the array wins.
            if (d["talktype"].ToString() == "MOVESCENE")
                finishindex = d["talkindex"].ToString();

            // Dictionary.Add throws on a repeated key, so each talkindex must be unique in the
            // file.
            storylist.Add(d["talkindex"].ToString(), new _tagMainStory(d["talktype"].ToString(), d["talkmove"].ToString(), d["face"].ToString(), d["talkdir"].ToString(), d["talk"].ToString(), d["ani"].ToString()));
        }
        SaveLoadManager.Instance.client.DepthInit("MainStory");
        AudioManager.Instance.Play(0, true, "bgm");
        // Runs the first entry only after storylist is complete, because Talk and the entries it
        // follows look up other indices.
        StartCoroutine(Talk());
    }

    /// <summary>
    /// Moves to the entry named by the current entry's moveindex and runs it, so that moveindex
    /// must be a key of storylist. Talk calls this itself after IN and OUT entries, while dialogue
    /// entries wait for the next button.
    /// </summary>
    void ClickNext()
    {
        btn_nextclick.SetActive(false);
        storyindex = storylist[storyindex].moveindex;
        StartCoroutine(Talk());
    }

    /// <summary>
    /// Jumps to the option stored for the pressed button, matched by object name select_0 to
    /// select_2. Any other name leaves storyindex unchanged, so the same SELECT entry runs again.
    /// The choice buttons stay visible until a dialogue entry hides them.
    /// </summary>
    void ClickSelect(GameObject g)
    {
        switch (g.name)
        {
            case "select_0": storyindex = selectlist[0]; break;
            case "select_1": storyindex = selectlist[1]; break;
            case "select_2": storyindex = selectlist[2]; break;
        }
        btn_nextclick.SetActive(false);
        StartCoroutine(Talk());
    }
    /// <summary>
    /// Shows the entry at storyindex. Clearing the text first keeps the previous line off screen
    /// while portraits animate. Only dialogue entries reach the end, where the text and next button
    /// appear.
    /// </summary>
    IEnumerator Talk()
    {
        label_talk.text = string.Empty;
        switch (storylist[storyindex].talktype)
        {
            case "MOVESCENE":
                // A replay always returns to Menu; otherwise moveindex is taken as the scene name.
                if (CommonValue.Instance.mainstory_replay)
                    SceneManager.Instance.LoadScene("Menu");
                else
                    SceneManager.Instance.LoadScene(storylist[storyindex].moveindex);
                yield break;
            case "LEFTIN":
                // Resets color and scale so that a portrait dimmed or shrunk earlier enters at
                // full brightness and size.
                charimg_left.color = Color.white;
                charimg_left.transform.localScale = Vector3.one;
                charimg_left.atlas = (Resources.Load("Atlas/UIAtlas/UI_MAINSTORY" + GetAtlasNum(storylist[storyindex].face)) as GameObject).GetComponent<UIAtlas>();
                charimg_left.spriteName = storylist[storyindex].face;
                charimg_left.MakePixelPerfect();
                charimg_left.enabled = true;
                // The slide-in runs alongside the dimming of the other side, and only the dimming
                // is awaited. Both run about 20 steps, so they end close together before the story
                // advances by itself.
                StartCoroutine(MoveChar("left", "in"));
                yield return StartCoroutine(Animation_Gray("right"));
                ClickNext();
                yield break;
            case "LEFTOUT":
                // The portrait only slides off to x -1000; it stays enabled there.
                yield return StartCoroutine(MoveChar("left", "out"));
                ClickNext();
                yield break;
            case "RIGHTIN":
                charimg_right.color = Color.white;
                charimg_right.transform.localScale = Vector3.one;
                charimg_right.atlas = (Resources.Load("Atlas/UIAtlas/UI_MAINSTORY" + GetAtlasNum(storylist[storyindex].face)) as GameObject).GetComponent<UIAtlas>();
                charimg_right.spriteName = storylist[storyindex].face;
                charimg_right.MakePixelPerfect();
                charimg_right.enabled = true;
                StartCoroutine(MoveChar("right", "in"));
                yield return StartCoroutine(Animation_Gray("left"));
                ClickNext();
                yield break;
            case "RIGHTOUT":
                yield return StartCoroutine(MoveChar("right", "out"));
                ClickNext();
                yield break;
            case "SELECT":
                // Dims both portraits but waits only for the right one.
                StartCoroutine(Animation_Gray("left"));
                yield return StartCoroutine(Animation_Gray("right"));
                btn_nextclick.SetActive(false);

                // Each part is the talkindex of an option entry. There must be no more parts than
                // selectBtnObj has elements, and each part must be a key of storylist.
                string[] arr = storylist[storyindex].talk.Split('|');
                selectlist = new string[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    selectlist[i] = arr[i];
                    selectBtnObj[i].SetActive(true);
                    selectBtnLabel[i].text = storylist[arr[i]].talk;
                    selectBtnLabel[i].MakePixelPerfect();
                }
                // Two or three options are stacked at fixed heights; any other count keeps the
                // positions from the scene.
                if (arr.Length == 2)
                {
                    selectBtnObj[0].transform.localPosition = new Vector3(640f, -595f, 0f);
                    selectBtnObj[1].transform.localPosition = new Vector3(640f, -657f, 0f);
                }
                if (arr.Length == 3)
                {
                    selectBtnObj[0].transform.localPosition = new Vector3(640f, -577f, 0f);
                    selectBtnObj[1].transform.localPosition = new Vector3(640f, -627f, 0f);
                    selectBtnObj[2].transform.localPosition = new Vector3(640f, -677f, 0f);
                }
                // Ends without text or the next button, so the story waits for ClickSelect.
                yield break;
            // A dialogue line. talkdir names the speaking side, or is x or X for narration without
            // a speaker.
            case "x":
            case "X":
                label_talk.text = string.Empty;
                label_name_left.text = string.Empty;
                label_name_right.text = string.Empty;
                // Hides any choice buttons left over from a SELECT entry.
                for (int j = 0; j < selectBtnObj.Length; j++)
                    selectBtnObj[j].SetActive(false);

                switch (storylist[storyindex].talkdir)
                {
                    case "x":
                    case "X":
                        // Narration changes no portrait; recording "x" makes the next left or
                        // right speaker get highlighted again.
                        beforetalkerdir = "x";
                        beforetalker = string.Empty;
                        break;
                    case "left":
                        // Loads the face only when it differs from the last left face, taking the
                        // atlas from GetAtlasNum.
                        if (beforeleft != storylist[storyindex].face)
                        {
                            beforeleft = storylist[storyindex].face;
                            charimg_left.atlas = (Resources.Load("Atlas/UIAtlas/UI_MAINSTORY" + GetAtlasNum(beforeleft)) as GameObject).GetComponent<UIAtlas>();
                            charimg_left.spriteName = beforeleft;
                            charimg_left.MakePixelPerfect();
                            charimg_left.enabled = true;
                        }

                        // Highlight and ani effects run only when the speaker switches sides, so
                        // two left lines in a row play TENTION or HIT only on the first. The left
                        // portrait brightens and grows while the right one dims and shrinks, and
                        // only the dimming is awaited.
                        if (beforetalkerdir != "left")
                        {
                            StartCoroutine(Animation_White("left"));
                            yield return StartCoroutine(Animation_Gray("right"));
                            if (storylist[storyindex].ani == "TENTION")
                                yield return StartCoroutine(ImageTention("left"));
                            else if (storylist[storyindex].ani == "HIT")
                                yield return StartCoroutine(ImageHit("left"));
                            btn_nextclick.SetActive(true);
                        }

                        beforetalkerdir = "left";
                        beforetalker = beforeleft;
                        // The speaker name comes from charnamelist, looked up by the face.
                        label_name_left.text = DataBase.Instance.charnamelist[storylist[storyindex].face];
                        break;
                    case "right":
                        // Mirror of the left branch: it reloads only on a face change and
                        // highlights right while dimming left only on a side change.
                        if (beforeright != storylist[storyindex].face)
                        {
                            beforeright = storylist[storyindex].face;
                            charimg_right.atlas = (Resources.Load("Atlas/UIAtlas/UI_MAINSTORY" + GetAtlasNum(beforeright)) as GameObject).GetComponent<UIAtlas>();
                            charimg_right.spriteName = beforeright;
                            charimg_right.MakePixelPerfect();
                            charimg_right.enabled = true;
                        }

                        if (beforetalkerdir != "right")
                        {
                            StartCoroutine(Animation_White("right"));
                            yield return StartCoroutine(Animation_Gray("left"));
                            if (storylist[storyindex].ani == "TENTION")
                                yield return StartCoroutine(ImageTention("right"));
                            else if (storylist[storyindex].ani == "HIT")
                                yield return StartCoroutine(ImageHit("right"));
                            btn_nextclick.SetActive(true);
                        }

                        beforetalkerdir = "right";
                        beforetalker = beforeright;
                        label_name_right.text = DataBase.Instance.charnamelist[storylist[storyindex].face];
                        break;
                }
                break;
            // Unknown talktypes end with an empty label and a hidden next button.
            default:
                yield break;
        }
        // Reached only by dialogue entries; the next button then lets ClickNext follow moveindex.
        label_talk.text = storylist[storyindex].talk;
        label_talk.MakePixelPerfect();
        btn_nextclick.SetActive(true);
    }

    /// <summary>
    /// Returns the suffix of the UI_MAINSTORY atlas that holds a face. Names not listed are in the
    /// first atlas and return "1".
    /// </summary>
    string GetAtlasNum(string charname)
    {
        // For example, "noel" gives "2", so Talk loads Atlas/UIAtlas/UI_MAINSTORY2, and "bee"
        // gives "3". Matching is exact and case-sensitive.
        switch (charname)
        {
            case "gabbywarrior":
            case "goblinbig":
            case "goblinwarrior":
            case "goblinwing":
            case "hug":
            case "iq":
            case "jone":
            case "martin":
            case "mummybig":
            case "mumuchi":
            case "muta":
            case "noel":
            case "roy":
            case "seller":
            case "sera":
            case "shieldelemental":
            case "skeletonarcher":
            case "tutu":
                return "2";
            case "alman":
            case "ant":
            case "bee":
            case "bossbee":
            case "bossgoblin":
            case "bossmat":
            case "bossslime":
            case "chaos":
            case "curak":
            case "drain":
            case "drung":
            case "dunggacha":
            case "frank":
            case "hark":
            case "miho":
            case "moryung":
            case "pig":
            case "puppet":
            case "slime":
                return "3";
        }
        return "1";
    }

    /// <summary>
    /// Fades one portrait toward grayColor and, at the same time, shrinks it through ScaleSmall.
    /// The start color is captured once, so the fade is linear. Each step lerps with the t from
    /// before it was raised by 0.05, so step 1 changes nothing and step 20 uses 0.95. A dir other
    /// than left or right changes no color but still takes the same steps.
    /// </summary>
    IEnumerator Animation_Gray(string dir)
    {
        StartCoroutine(ScaleSmall(dir));
        Color mycolor = charimg_left.color;
        if (dir == "left")
            mycolor = charimg_left.color;
        if (dir == "right")
            mycolor = charimg_right.color;

        float damagetime = 0f;
        while (true)
        {
            float r = Mathf.Lerp(mycolor.r, grayColor.r, damagetime);
            float g = Mathf.Lerp(mycolor.g, grayColor.g, damagetime);
            float b = Mathf.Lerp(mycolor.b, grayColor.b, damagetime);
            float a = Mathf.Lerp(mycolor.a, grayColor.a, damagetime);
            damagetime += 0.05f;
            if (dir == "left")
                charimg_left.color = new Color(r, g, b, a);
            else if (dir == "right")
                charimg_right.color = new Color(r, g, b, a);
            if (damagetime >= 1f)
                break;
            // WaitForSeconds resumes on the first frame after the delay, so at 0.005 s each step
            // usually lasts one frame and the fade takes about 20 frames.
            yield return new WaitForSeconds(0.005f);
        }
    }

    /// <summary>
    /// Counterpart of Animation_Gray: fades a portrait back to opaque white and grows it toward
    /// scale 1 through ScaleBig, in the same 0.05 steps.
    /// </summary>
    IEnumerator Animation_White(string dir)
    {
        StartCoroutine(ScaleBig(dir));
        Color mycolor = Color.gray;
        if (dir == "left")
            mycolor = charimg_left.color;
        if (dir == "right")
            mycolor = charimg_right.color;

        Color whitecolor = Color.white;
        float damagetime = 0f;
        while (true)
        {
            float r = Mathf.Lerp(mycolor.r, whitecolor.r, damagetime);
            float g = Mathf.Lerp(mycolor.g, whitecolor.g, damagetime);
            float b = Mathf.Lerp(mycolor.b, whitecolor.b, damagetime);
            float a = Mathf.Lerp(mycolor.a, whitecolor.a, damagetime);
            damagetime += 0.05f;
            if (dir == "left")
                charimg_left.color = new Color(r, g, b, a);
            else if (dir == "right")
                charimg_right.color = new Color(r, g, b, a);
            if (damagetime >= 1f)
                break;
            yield return new WaitForSeconds(0.005f);
        }
    }

    /// <summary>
    /// Shrinks a portrait toward 0.8. Unlike the color fades, thisScale is replaced by each result,
    /// so each step covers a growing share of the remaining gap. From 1, step 2 gives 0.99 and step
    /// 3 about 0.971, easing toward 0.8. z is written as 0.
    /// </summary>
    IEnumerator ScaleSmall(string dir)
    {
        Vector3 thisScale = Vector3.zero;
        Vector3 dirScale = Vector3.zero;

        if (dir == "left")
            thisScale = charimg_left.transform.localScale;
        if (dir == "right")
            thisScale = charimg_right.transform.localScale;

        dirScale = new Vector3(0.8f, 0.8f, 1f);

        float stime = 0f;
        while(true)
        {
            float sx = Mathf.Lerp(thisScale.x, dirScale.x, stime);
            float sy = Mathf.Lerp(thisScale.y, dirScale.y, stime);
            stime += 0.05f;
            thisScale = new Vector3(sx, sy, 0f);

            if (dir == "left")
                charimg_left.transform.localScale = thisScale;
            if (dir == "right")
                charimg_right.transform.localScale = thisScale;

            if (stime >= 1f)
                break;

            yield return new WaitForSeconds(0.005f);
        }
    }

    /// <summary>
    /// Same eased approach as ScaleSmall, but toward scale 1; from 0.8, step 2 gives 0.81.
    /// </summary>
    IEnumerator ScaleBig(string dir)
    {
        Vector3 thisScale = Vector3.zero;
        Vector3 dirScale = Vector3.zero;

        if (dir == "left")
            thisScale = charimg_left.transform.localScale;
        if (dir == "right")
            thisScale = charimg_right.transform.localScale;

        dirScale = new Vector3(1f, 1f, 1f);

        float stime = 0f;
        while (true)
        {
            float sx = Mathf.Lerp(thisScale.x, dirScale.x, stime);
            float sy = Mathf.Lerp(thisScale.y, dirScale.y, stime);
            stime += 0.05f;
            thisScale = new Vector3(sx, sy, 0f);

            if (dir == "left")
                charimg_left.transform.localScale = thisScale;
            if (dir == "right")
                charimg_right.transform.localScale = thisScale;

            if (stime >= 1f)
                break;

            yield return new WaitForSeconds(0.005f);
        }
    }

    /// <summary>
    /// Slides a portrait sideways in about 20 linear steps and keeps its y. Moving in sends left to
    /// x 0 and right to x 1280; moving out sends left to -1000 and right to 2000.
    /// </summary>
    IEnumerator MoveChar(string dir, string move)
    {
        Vector3 myPos = Vector3.zero;
        Vector3 dirPos = Vector3.zero;
        if (move == "out")
        {
            if (dir == "left")
            {
                myPos = charimg_left.transform.localPosition;
                dirPos = new Vector3(-1000f, myPos.y, 0f);
            }
            else if (dir == "right")
            {
                myPos = charimg_right.transform.localPosition;
                dirPos = new Vector3(2000f, myPos.y, 0f);
            }
        }
        else if (move == "in")
        {
            if (dir == "left")
            {
                myPos = charimg_left.transform.localPosition;
                dirPos = new Vector3(0f, myPos.y, 0f);
            }
            else if (dir == "right")
            {
                myPos = charimg_right.transform.localPosition;
                dirPos = new Vector3(1280f, myPos.y, 0f);
            }
        }

        float time = 0f;
        while (true)
        {
            float x = Mathf.Lerp(myPos.x, dirPos.x, time);
            time += 0.05f;

            if (dir == "left")
                charimg_left.transform.localPosition = new Vector3(x, myPos.y, 0f);
            if (dir == "right")
                charimg_right.transform.localPosition = new Vector3(x, myPos.y, 0f);

            if (time >= 1f)
                break;

            yield return new WaitForSeconds(0.005f);
        }
    }

    /// <summary>
    /// Shakes a portrait sideways by 5 units a step. After every 30 units (6 steps) the direction
    /// flips and index counts the flip, and the loop ends at 6 flips. The legs go +30 then -30
    /// three times over, so after 36 steps the portrait is back at its start x. The left portrait
    /// starts moving right and the right one starts moving left.
    /// </summary>
    IEnumerator ImageHit(string dir)
    {
        float speed = 0f;
        Vector3 pos = Vector3.zero;
        if (dir == "left")
        {
            speed = 5f;
            pos = charimg_left.transform.localPosition;
        }
        else if (dir == "right")
        {
            speed = -5f;
            pos = charimg_right.transform.localPosition;
        }

        int index = 0;
        float mymove = 0f;

        while (true)
        {
            pos.x += speed;
            if (dir == "left")
                charimg_left.transform.localPosition = pos;
            if (dir == "right")
                charimg_right.transform.localPosition = pos;
            mymove += Mathf.Abs(speed);

            if (mymove >= 30f)
            {
                mymove = 0f;
                speed *= -1;
                index++;
            }
            if (index == 6)
                break;

            yield return new WaitForSeconds(0.005f);
        }
    }

    /// <summary>
    /// Pulses a portrait's scale. It grows by 0.015 a step until x reaches 1.1, shrinks back to 1,
    /// then does a smaller 0.007 pulse to 1.05 and back, waiting 0.01 s per step. From scale 1, the
    /// first rise takes 7 steps and ends at 1.105. Each bound is checked after the change, so the
    /// loops can overshoot slightly; the final lines set the scale back to exactly one.
    /// </summary>
    IEnumerator ImageTention(string dir)
    {
        Vector3 pos = Vector3.zero;
        if (dir == "left")
            pos = charimg_left.transform.localScale;
        else if (dir == "right")
            pos = charimg_right.transform.localScale;

        while (true)
        {
            pos.x += 0.015f;
            pos.y += 0.015f;

            if (dir == "left")
                charimg_left.transform.localScale = pos;
            if (dir == "right")
                charimg_right.transform.localScale = pos;

            if (pos.x >= 1.1f)
                break;

            yield return new WaitForSeconds(.01f);
        }

        while (true)
        {
            pos.x -= 0.015f;
            pos.y -= 0.015f;

            if (dir == "left")
                charimg_left.transform.localScale = pos;
            if (dir == "right")
                charimg_right.transform.localScale = pos;

            if (pos.x <= 1f)
                break;

            yield return new WaitForSeconds(.01f);
        }

        while (true)
        {
            pos.x += 0.007f;
            pos.y += 0.007f;

            if (dir == "left")
                charimg_left.transform.localScale = pos;
            if (dir == "right")
                charimg_right.transform.localScale = pos;

            if (pos.x >= 1.05f)
                break;

            yield return new WaitForSeconds(.01f);
        }

        while (true)
        {
            pos.x -= 0.007f;
            pos.y -= 0.007f;

            if (dir == "left")
                charimg_left.transform.localScale = pos;
            if (dir == "right")
                charimg_right.transform.localScale = pos;

            if (pos.x <= 1f)
                break;

            yield return new WaitForSeconds(.01f);
        }

        if (dir == "left")
            charimg_left.transform.localScale = Vector3.one;
        if (dir == "right")
            charimg_right.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Ends the story early. A replay goes straight to Menu; otherwise the cursor jumps to
    /// finishindex and Talk runs that MOVESCENE entry, which loads its scene. This needs a
    /// MOVESCENE entry in the file, because finishindex is null without one.
    /// </summary>
    void CloseStory()
    {
        if (CommonValue.Instance.mainstory_replay)
            SceneManager.Instance.LoadScene("Menu");
        else
        {
            storyindex = finishindex;
            StartCoroutine(Talk());
        }
    }
}
