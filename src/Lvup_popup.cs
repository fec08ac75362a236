/*
 * Shows a timed celebration popup in one of five variants: player level-up, a completed theme, a
 * finished pumasi visit with its reward, a newly opened content mode, or a guild opening. Each
 * Init method activates the object, saves the manager's worldCol state and forces it on, rebinds
 * child widgets by name, fills the title sprite, text rows and reward icons, sets endtime, and
 * starts move_title. Once the title has slid into place, move_title starts move_label,
 * move_effect1 and end, which reveal the texts, play sparkle animations and close the popup after
 * endtime seconds. Closing through end or Close clears the variant flags, hides the object, and
 * may open a reserved mode or a content tutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Lvup_popup : MonoBehaviour
{
    /// <summary>
    /// Replaced by every Init with the children Result_efx0 to Result_efx4, all made fully
    /// transparent; move_title later activates only efx[4].
    /// </summary>
    public UISprite[] efx;
    /// <summary>
    /// Four text rows from the children infolabel_0 to infolabel_3, rebound on every Init;
    /// move_label turns them on one at a time in index order.
    /// </summary>
    public GameObject[] infolavel;
    public GameObject img_Lvup;
    public UISprite img_levelUp;

    /// <summary>
    /// Second banner used only by the content-open variant; it slides in after img_Lvup has
    /// arrived.
    /// </summary>
    public GameObject img_smallopen;
    /// <summary>
    /// Six sparkle sprites from the children Effect0 to Effect5, each animated by move_effect2.
    /// </summary>
    public GameObject[] effect;

    public GameObject itemObj1, itemObj2;
    public UISprite itemImg1, itemImg2;
    public UILabel itemlabel1, itemlabel2;
	
    /// <summary>
    /// Set by every Init except pumasiInit and used for atlases, worldCol and the follow-up after
    /// closing.
    /// </summary>
    private MenuManager menuMng;
    /// <summary>
    /// Set only by pumasiInit.
    /// </summary>
    private FriendMapManager friendMng;
    /// <summary>
    /// Delay between starting consecutive sparkles in move_effect1; with six sparkles the last one
    /// starts 2.5 s after the first.
    /// </summary>
    private float efftime = 0.5f;
    /// <summary>
    /// Seconds that end waits before auto-closing, counted from when the title finishes sliding in
    /// rather than from the Init call: 5 for theme, pumasi and content popups, 8 for level-up and
    /// guild popups.
    /// </summary>
    private float endtime;
    /// <summary>
    /// Active state of the manager's worldCol before the popup forced it on, so that end can put it
    /// back.
    /// </summary>
    private bool worldCol;
    /// <summary>
    /// Variant flags read by move_title, move_label and end; only end and Close clear them, so an
    /// Init that sets none relies on a previous close having cleared them.
    /// </summary>
    private bool isMode;
    private bool isPumasi;
    private bool isContents;
    /// <summary>
    /// Content key stored by ContentsOpenInit and switched on after closing to show the matching
    /// button, banner or tutorial.
    /// </summary>
    private string contentOpenType;
    private bool isGuild;
    /// <summary>
    /// Sets up the reward popup for a pumasi visit on the friend map, with a single item icon and
    /// count. item picks the sprite: named currencies map to fixed sprites, the listed numeric
    /// codes are used directly as sprite names, and any other value keeps bigicon_cash300. For
    /// example, item "gold" with count 20 shows bigitem_gold labelled x20.
    /// </summary>
    public void pumasiInit(FriendMapManager _friendMng, string item, int count) {
        if (!gameObject.activeSelf) {
            gameObject.SetActive (true);
        }

        // Clears any reservation left from an earlier popup.
        reserveContents = string.Empty;
        img_smallopen.SetActive(false);
        isPumasi = true;
        friendMng = _friendMng;
        // Read before worldCol is forced on, so the earlier state is what gets restored.
        worldCol = friendMng.worldCol.activeSelf;
        friendMng.worldCol.SetActive(true);


        // The arrays are replaced and refilled by child name each time, so any Inspector values
        // are not used once an Init has run; if a child is missing, Find returns null and the
        // access that follows throws.
        efx = new UISprite[5];
        infolavel = new GameObject[4];
        effect = new GameObject[6];
        for (int i = 0; i < 6; i++) {
            effect[i] = transform.Find("Effect"+i).gameObject;
            effect[i].SetActive(false);
        }
        for (int i = 0; i < 5; i++) {
            efx[i] = transform.Find("Result_efx"+i).GetComponent<UISprite>();
            efx[i].color = new Color(1,1,1,0);
        }

        for (int i = 0; i < 4; i++) {
            infolavel[i] = transform.Find("infolabel_"+i).gameObject;
            infolavel[i].GetComponent<UILabel>().color = Color.white;
            infolavel[i].SetActive(false);
        }

        img_levelUp.atlas = friendMng.GetAtlas("alert");
        img_levelUp.spriteName = "complete_pumasi";
        img_levelUp.MakePixelPerfect();

        // The title starts off-screen at x -1100; move_title steps it right by 100 until x reaches
        // 0, which takes 11 steps.
        img_Lvup.transform.localPosition = new Vector2(-1100, img_Lvup.transform.localPosition.y);
        StartCoroutine("move_title");

        infolavel[0].transform.localPosition = new Vector3(0,78,0);
        infolavel[0].GetComponent<UILabel>().text = Language.Instance.GetText(402);
        infolavel[0].GetComponent<UILabel>().MakePixelPerfect();

        infolavel[1].transform.localPosition = new Vector3(0,-100,0);
        infolavel[1].GetComponent<UILabel>().text = Language.Instance.GetText(451);
        infolavel[1].GetComponent<UILabel>().MakePixelPerfect();
        infolavel[1].GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
        infolavel[2].GetComponent<UILabel>().text = string.Empty;
        infolavel[3].GetComponent<UILabel>().text = string.Empty;

        // The items stay hidden until move_label reveals them after the title lands.
        itemObj1.SetActive(false);
        itemObj2.SetActive(false);
        itemImg1.atlas = friendMng.GetAtlas("bigicon");
        itemImg1.spriteName = "bigicon_cash300";
        itemlabel1.text = "x"+count;
        switch (item) {
        case "cash":
            itemImg1.spriteName = "bigitem_cash";
            break;
        case "gold":
            itemImg1.spriteName = "bigitem_gold";
            break;
        case "clover":
            itemImg1.spriteName = "clover_50";
            break;
        case "whiteskull":
            itemImg1.spriteName = "bigitem_skull";
            break;
        case "goldskull":
            itemImg1.spriteName = "bigitem_goldskull";
            break;
        case "300":
        case "301":
        case "302":
        case "303":
        case "304":
        case "305":
        case "306":
        case "307":
        case "308":
        case "100":
        case "101":
        case "102":
        case "103":
            itemImg1.spriteName = item;
            break;
        }
        itemObj1.transform.localPosition = new Vector3(0,32,0);

        itemImg1.MakePixelPerfect();
        itemImg1.transform.localScale = Vector3.one * 0.8f;;
        endtime =5;
    }

    /// <summary>
    /// Sets up the theme-complete popup for theme _tema, which is handled for values 1 to 10,
    /// together with that theme's clear reward.
    /// </summary>
    public void modeInit (MenuManager _menuMng,int _tema)
    {
        if (!gameObject.activeSelf) {
            gameObject.SetActive (true);
        }

        reserveContents = string.Empty;
        img_smallopen.SetActive(false);
        isMode = true;
        menuMng = _menuMng;
        worldCol = menuMng.worldCol.activeSelf;
        menuMng.worldCol.SetActive(true);
		
		
        efx = new UISprite[5];
        infolavel = new GameObject[4];
        effect = new GameObject[6];
        for (int i = 0; i < 6; i++) {
            effect[i] = transform.Find("Effect"+i).gameObject;
            effect[i].SetActive(false);
        }
        for (int i = 0; i < 5; i++) {
            efx[i] = transform.Find("Result_efx"+i).GetComponent<UISprite>();
            efx[i].color = new Color(1,1,1,0);
        }
		
        for (int i = 0; i < 4; i++) {
            infolavel[i] = transform.Find("infolabel_"+i).gameObject;
            infolavel[i].GetComponent<UILabel>().color = Color.white;
            infolavel[i].SetActive(false);
        }
		
        img_levelUp.atlas = menuMng.GetAtlas("alert");
        img_levelUp.spriteName = "complete_tema";
        img_levelUp.MakePixelPerfect();


        img_Lvup.transform.localPosition = new Vector2(-1100, img_Lvup.transform.localPosition.y);
        StartCoroutine("move_title");

        string texttmp = string.Empty;
        // Theme n puts text 1299+n in place of every X in text 195; for example, _tema 3 inserts
        // text 1302. Values outside 1 to 10 leave the first row empty.
        switch (_tema) {
        case 1:
            texttmp = Language.Instance.GetText(195).Replace ("X",Language.Instance.GetText (1300));
            break;
        case 2:
            texttmp = Language.Instance.GetText(195).Replace ("X",Language.Instance.GetText (1301));
            break;
        case 3:
            texttmp = Language.Instance.GetText(195).Replace ("X",Language.Instance.GetText (1302));
            break;
        case 4:
            texttmp = Language.Instance.GetText(195).Replace ("X",Language.Instance.GetText (1303));
            break;
        case 5:
            texttmp = Language.Instance.GetText(195).Replace ("X",Language.Instance.GetText (1304));
            break;
        case 6:
            texttmp = Language.Instance.GetText(195).Replace ("X",Language.Instance.GetText (1305));
            break;
        case 7:
            texttmp = Language.Instance.GetText(195).Replace ("X",Language.Instance.GetText (1306));
            break;
        case 8:
            texttmp = Language.Instance.GetText(195).Replace ("X",Language.Instance.GetText (1307));
            break;
        case 9:
            texttmp = Language.Instance.GetText(195).Replace ("X",Language.Instance.GetText (1308));
            break;
        case 10:
            texttmp = Language.Instance.GetText(195).Replace ("X",Language.Instance.GetText (1309));
            break;
        }


        infolavel[0].transform.localPosition = new Vector3(0,78,0);
        infolavel[0].GetComponent<UILabel>().text =texttmp;
        infolavel[0].GetComponent<UILabel>().MakePixelPerfect();


        infolavel[1].transform.localPosition = new Vector3(0,-97,0);
        infolavel[1].GetComponent<UILabel>().text = Language.Instance.GetText(114);
        infolavel[1].GetComponent<UILabel>().MakePixelPerfect();
        infolavel[2].GetComponent<UILabel>().text = string.Empty;
        infolavel[3].GetComponent<UILabel>().text = string.Empty;

        itemObj1.SetActive(false);
        itemObj2.SetActive(false);
        // During the tema2plus event the reward is shown as two identical cash icons at x -70 and
        // 70; otherwise one centred icon is shown. The count comes from gamedataList["temaclear"],
        // and int.Parse throws if that entry is not an integer.
        if(SaveLoadManager.Instance.isIngEvent("tema2plus"))
        {
            itemImg1.atlas = menuMng.GetAtlas("bigicon");
            itemImg1.spriteName = "bigicon_cash300";
            itemImg2.atlas = menuMng.GetAtlas("bigicon");
            itemImg2.spriteName = "bigicon_cash300";
            itemlabel1.text = "x"+int.Parse(DataBase.Instance.gamedataList["temaclear"]);
            itemlabel2.text = "x"+int.Parse(DataBase.Instance.gamedataList["temaclear"]);
            itemObj1.transform.localPosition = new Vector3(-70,32,0);
            itemObj2.transform.localPosition = new Vector3(70,32,0);
        }   else  {
            itemImg1.atlas = menuMng.GetAtlas("bigicon");
            itemImg1.spriteName = "bigicon_cash300";
            itemObj1.transform.localPosition = new Vector3(0,32,0);
            itemlabel1.text = "x"+int.Parse(DataBase.Instance.gamedataList["temaclear"]);

        }

        itemImg1.MakePixelPerfect();
        itemImg2.MakePixelPerfect();
        itemImg1.transform.localScale = Vector3.one * 0.8f;;
        itemImg2.transform.localScale = Vector3.one * 0.8f;;
        endtime =5;
    }
	
    /// <summary>
    /// Sets up the level-up popup with four text rows. It sets no variant flag, so move_title plays
    /// the default sound and move_label reveals only the rows.
    /// </summary>
    public void LvupInit (MenuManager _menuMng)
    {
        if (!gameObject.activeSelf) {
            gameObject.SetActive (true);
        }

        reserveContents = string.Empty;
        img_smallopen.SetActive(false);
        menuMng = _menuMng;
        worldCol = menuMng.worldCol.activeSelf;
        menuMng.worldCol.SetActive(true);


        efx = new UISprite[5];
        infolavel = new GameObject[4];
        effect = new GameObject[6];
        for (int i = 0; i < 6; i++) {
            effect[i] = transform.Find("Effect"+i).gameObject;
            effect[i].SetActive(false);
        }
        for (int i = 0; i < 5; i++) {
            efx[i] = transform.Find("Result_efx"+i).GetComponent<UISprite>();
            efx[i].color = new Color(1,1,1,0);
        }


        for (int i = 0; i < 4; i++) {
            infolavel[i] = transform.Find("infolabel_"+i).gameObject;
            infolavel[i].GetComponent<UILabel>().color = Color.white;
            infolavel[i].SetActive(false);
        }

        img_levelUp.atlas = menuMng.GetAtlas("alert");
        img_levelUp.spriteName = "LvUp_kor";
        img_levelUp.MakePixelPerfect();

        
        img_Lvup.transform.localPosition = new Vector2(-1100, img_Lvup.transform.localPosition.y);
        StartCoroutine("move_title");

        infolavel[0].GetComponent<UILabel>().text = Language.Instance.GetText(276);
        infolavel[0].transform.localPosition = new Vector3(0,66,0);
        infolavel[1].GetComponent<UILabel>().text = Language.Instance.GetText(277);
        infolavel[1].transform.localPosition = new Vector3(0,8,0);
        infolavel[2].GetComponent<UILabel>().text = Language.Instance.GetText(278);
        infolavel[2].transform.localPosition = new Vector3(0,-30,0);
        infolavel[3].GetComponent<UILabel>().text = Language.Instance.GetText(533);
        infolavel[3].transform.localPosition = new Vector3(0,-100,0);

        // The fourth row (text 533) is emptied when the next myzip level exists but needs a higher
        // player level. For example, at myzip level 2 the code looks up myzip_3, and a player at
        // level 10 facing a required myziplevel of 12 gets an empty row.
        if(DataBase.Instance.buildStatList.ContainsKey("myzip_"+(SaveLoadManager.Instance.GetMyzipLevel()+1))){
            if(SaveLoadManager.Instance.GetPlayerLevel() < DataBase.Instance.buildStatList["myzip_"+(SaveLoadManager.Instance.GetMyzipLevel()+1)].myziplevel)
            {
                infolavel[3].GetComponent<UILabel>().text = string.Empty;
            }
        }

        // The row is also emptied once myzip is at its maximum level.
        if(DataBase.Instance.buildinfoList["myzip"].maxlevel == SaveLoadManager.Instance.GetMyzipLevel()) {
            infolavel[3].GetComponent<UILabel>().text = string.Empty;
        }

        itemObj1.SetActive(false);
        itemObj2.SetActive(false);
        endtime =8;
    }

    /// <summary>
    /// Sets up the popup announcing a newly opened content mode. opentype picks the banner sprite
    /// and the first-row text, and it is kept for the follow-up in end or Close. An unknown
    /// opentype leaves the previous sprite and text in place and matches no follow-up case.
    /// </summary>
    public void ContentsOpenInit (MenuManager _menuMng,string opentype)
    {
        if (!gameObject.activeSelf) {
            gameObject.SetActive (true);
        }

        reserveContents = string.Empty;
        contentOpenType = opentype;
        menuMng = _menuMng;
        isContents = true;
        worldCol = menuMng.worldCol.activeSelf;
        menuMng.worldCol.SetActive(true);

        efx = new UISprite[5];
        infolavel = new GameObject[4];
        effect = new GameObject[6];
        for (int i = 0; i < 6; i++) {
            effect[i] = transform.Find("Effect"+i).gameObject;
            effect[i].SetActive(false);
        }
        for (int i = 0; i < 5; i++) {
            efx[i] = transform.Find("Result_efx"+i).GetComponent<UISprite>();
            efx[i].color = new Color(1,1,1,0);
        }
		
        for (int i = 0; i < 4; i++) {
            infolavel[i] = transform.Find("infolabel_"+i).gameObject;
            infolavel[i].GetComponent<UILabel>().color = Color.white;
            infolavel[i].SetActive(false);
        }

        img_Lvup.transform.localPosition = new Vector2(-1100, img_Lvup.transform.localPosition.y);

        img_levelUp.atlas = menuMng.GetAtlas("alert");
        infolavel[0].transform.localPosition = new Vector3(0,52,0);
        switch (opentype) {
        case "aibattle":
            img_levelUp.spriteName = "popupopen_aibattle";
            infolavel[0].GetComponent<UILabel>().text = Language.Instance.GetText(1004);
            break;
        case "daily":
            img_levelUp.spriteName = "popupopen_dailystage";
            infolavel[0].GetComponent<UILabel>().text = Language.Instance.GetText(1002);
            break;
        case "pigrace":
            img_levelUp.spriteName = "popupopen_pigrace";
            infolavel[0].GetComponent<UILabel>().text = Language.Instance.GetText(1003);
            break;
        case "worldbattle":
            img_levelUp.spriteName = "popupopen_worldbattle";
            infolavel[0].GetComponent<UILabel>().text = Language.Instance.GetText(1001);
            break;
        case "infinity":
            img_levelUp.spriteName = "popupopen_infinity";
            infolavel[0].GetComponent<UILabel>().text = Language.Instance.GetText(1005);
            break;
        }
        infolavel[0].GetComponent<UILabel>().MakePixelPerfect();
        img_levelUp.MakePixelPerfect();

        // The small banner is turned on and parked off-screen at -1100, so move_title can slide it
        // in after the title.
        img_smallopen.SetActive(true);
        img_Lvup.transform.localPosition = new Vector2(-1100, img_Lvup.transform.localPosition.y);
        img_smallopen.transform.localPosition = new Vector2(-1100, img_smallopen.transform.localPosition.y);
        StartCoroutine("move_title");
        infolavel[1].GetComponent<UILabel>().text = string.Empty;
        infolavel[2].GetComponent<UILabel>().text = string.Empty;
        infolavel[3].GetComponent<UILabel>().text = string.Empty;

        itemObj1.SetActive(false);
        itemObj2.SetActive(false);
        endtime =5;
    }
    /// <summary>
    /// Sets up the guild-opening popup. guildlevel indexes guildUpgradeList at guildlevel and
    /// guildlevel-1, so it must be at least 1 and below the list's count.
    /// </summary>
    public void GuildOpenInit (MenuManager _menuMng,int guildlevel)
    {
        if (!gameObject.activeSelf) {
            gameObject.SetActive (true);
        }

        reserveContents = string.Empty;
        menuMng = _menuMng;
        isGuild = true;
        worldCol = menuMng.worldCol.activeSelf;
        img_smallopen.SetActive(false);
        menuMng.worldCol.SetActive(true);

        efx = new UISprite[5];
        infolavel = new GameObject[4];
        effect = new GameObject[6];
        for (int i = 0; i < 6; i++) {
            effect[i] = transform.Find("Effect"+i).gameObject;
            effect[i].SetActive(false);
        }
        for (int i = 0; i < 5; i++) {
            efx[i] = transform.Find("Result_efx"+i).GetComponent<UISprite>();
            efx[i].color = new Color(1,1,1,0);
        }
		
        // Unlike the other variants, the rows are activated here at once, so they are visible
        // while the title is still sliding; move_label later activates them again with no visible
        // change.
        for (int i = 0; i < 4; i++) {
            infolavel[i] = transform.Find("infolabel_"+i).gameObject;
            infolavel[i].GetComponent<UILabel>().color = Color.white;
            infolavel[i].SetActive(true);
        }

        img_Lvup.transform.localPosition = new Vector2(-1100, img_Lvup.transform.localPosition.y);

        img_levelUp.atlas = menuMng.GetAtlas("alert");
        img_levelUp.spriteName = "popupopen_guild";
        infolavel[0].transform.localPosition = new Vector3(0,52,0);
        infolavel[0].GetComponent<UILabel>().text = Language.Instance.GetText(1050);
        infolavel[0].GetComponent<UILabel>().MakePixelPerfect();
        infolavel[1].GetComponent<UILabel>().text = string.Empty;
        // The extra row (text 1051) appears only when supply rises from the previous level to this
        // one; for example, guildlevel 3 compares entries 2 and 3.
        if (DataBase.Instance.guildUpgradeList[guildlevel - 1].supply < DataBase.Instance.guildUpgradeList[guildlevel].supply)
        {
            infolavel[1].transform.localPosition = new Vector3(0,22,0);
            infolavel[1].GetComponent<UILabel>().text = Language.Instance.GetText(1051);
            infolavel[1].GetComponent<UILabel>().MakePixelPerfect();
        }

        img_levelUp.MakePixelPerfect();

        img_Lvup.transform.localPosition = new Vector2(-1100, img_Lvup.transform.localPosition.y);
        StartCoroutine("move_title");
        infolavel[2].GetComponent<UILabel>().text = string.Empty;
        infolavel[3].GetComponent<UILabel>().text = string.Empty;

        itemObj1.SetActive(false);
        itemObj2.SetActive(false);
        endtime =8;
    }


    public IEnumerator move_title()
    {
        // Pumasi and theme popups share one sound; level-up, content and guild popups use the
        // other.
        if (isPumasi) {
            AudioManager.Instance.Play(81, false, "effect", 3);
        } else if(isMode){
            AudioManager.Instance.Play(81, false, "effect", 3);
        }else {
            AudioManager.Instance.Play(77, false, "effect", 3);
        }



        bool _end = false;
        while (!_end) {
            // Each step adds 100 to x and waits 0.01 s, so from -1100 the title arrives in 11
            // steps. Each wait lasts at least one frame, so the speed of the slide depends on the
            // frame rate.
            if(img_Lvup.transform.localPosition.x < 0) {
                img_Lvup.transform.localPosition = new Vector2(img_Lvup.transform.localPosition.x+ 100, img_Lvup.transform.localPosition.y);
                yield return new WaitForSeconds(0.01f);
            } else {
                // Content popups then slide img_smallopen in the same way while holding the title
                // at exactly 0; continue skips the start below until the banner has arrived.
                if(isContents) {
                    if(img_smallopen.transform.localPosition.x < 0) {
                        img_Lvup.transform.localPosition = new Vector2(0, img_Lvup.transform.localPosition.y);
                        img_smallopen.transform.localPosition = new Vector2(img_smallopen.transform.localPosition.x +100, img_smallopen.transform.localPosition.y);
                        yield return new WaitForSeconds(0.01f);
                        continue;
                    }
                }

                // These three coroutines are started by name and run in parallel on this
                // behaviour, so StopAllCoroutines in Close stops them too; end's timer only begins
                // here.
                StartCoroutine("move_label");
                StartCoroutine("move_effect1");
                StartCoroutine("end");


                efx[4].gameObject.SetActive(true);
                // Snaps the small banner to 0; in variants other than content the banner is
                // inactive, so this has no visible effect.
                img_smallopen.transform.localPosition = new Vector2(0, img_smallopen.transform.localPosition.y);
                _end = true;
            }
        }
    }
    /// <summary>
    /// Mode to open through menuMng.StartModeOpen after the popup closes; string.Empty means no
    /// reservation.
    /// </summary>
    private string reserveContents;
    /// <summary>
    /// Every Init clears this value, so it must be called after the Init for the reservation to
    /// survive.
    /// </summary>
    public void ReservationContents(string s){
        reserveContents = s;
    }
    /// <summary>
    /// Automatic close after endtime. It runs the same follow-up as Close() but restores worldCol
    /// instead of turning it off. Like Close(), it clears the mode flags first.
    /// </summary>
    public IEnumerator end()
    {
        yield return new WaitForSeconds (endtime);
        // isContents is read before the flags are cleared, because the follow-up switch depends on
        // it.
        bool _start = isContents;
        isMode = false;
        isPumasi = false;
        isGuild = false;
        isContents = false;
        // Both managers are checked because either Init may have set one. Neither field is reset
        // on close, so a manager set by an earlier popup is also restored.
        if(menuMng != null) {
            menuMng.worldCol.SetActive(worldCol);
        }
        if(friendMng != null) {
            friendMng.worldCol.SetActive(worldCol);
        }
        // Deactivating the object stops the other coroutines on this behaviour, such as sparkles
        // still playing. The rest of this method still runs, because no yield follows.
        gameObject.SetActive(false);
        // The reserved mode opens only after the popup is hidden.
        if(reserveContents != string.Empty) {
            menuMng.StartModeOpen (reserveContents);
        }

        if (_start) {
            // Each case checks whether its tutorial trigger, a number between pipes, is already in
            // the tutorialtrigger save string. If it is not, the case opens the tutorial panel on
            // a given tutorial; for example, aibattle checks |20| and selects tutorial 17.
            // aibattle, daily and infinity then show their menu button, worldbattle only offers
            // the tutorial, and pigrace shows an action banner instead.
            switch (contentOpenType) {
                case "aibattle":
                if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains ("|20|")) {
                    menuMng.panel_tuto.SetActive(true);
                    menuMng.panel_tuto.GetComponent<TutorialManager> ().SelectTutorial("17");
                }
                    menuMng.btn_ai.SetActive(true);
                    break;
                case "pigrace":
                    menuMng.StartCoroutine(menuMng.SetBlueActionImg(-300,Language.Instance.GetText(706),"alert_pigrace",new Vector3(1217,-307,0),"PIGRACE"));
                    break;
                case "daily":
                if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains ("|12|")) {
                    menuMng.panel_tuto.SetActive(true);
                    menuMng.panel_tuto.GetComponent<TutorialManager> ().SelectTutorial("20");
                }
                    menuMng.btn_daily.SetActive(true);
                    break;
                case "worldbattle":
                    if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains ("|25|")) {
                        menuMng.panel_tuto.SetActive(true);
                        menuMng.panel_tuto.GetComponent<TutorialManager> ().SelectTutorial("35");
                    }
                    break;
                case "infinity":
                if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains ("|22|")) {
                    menuMng.panel_tuto.SetActive(true);
                    menuMng.panel_tuto.GetComponent<TutorialManager> ().SelectTutorial("32");
                }
                    menuMng.btn_infinity.SetActive(true);
                    break;
            }
        }
    }
    /// <summary>
    /// Shows the reward icons first for pumasi and theme popups, then each of the four rows 0.3 s
    /// apart, so a level-up popup takes 1.2 s to show all its rows. Rows whose text was set empty
    /// are activated too but show nothing.
    /// </summary>
    public IEnumerator move_label()
    {
        if (isPumasi) {
            itemObj1.SetActive(true);
            yield return new WaitForSeconds(0.3f);
        }else if (isMode) {
            // Shows the same icon layout that modeInit chose under its own tema2plus check.
            if(SaveLoadManager.Instance.isIngEvent("tema2plus")) {
                itemObj1.SetActive(true);
                itemObj2.SetActive(true);
            } else {
                itemObj1.SetActive(true);
            }
            yield return new WaitForSeconds(0.3f);
        }

        for (int i = 0; i < infolavel.Length; i++){
            infolavel[i].SetActive(true);
            yield return new WaitForSeconds(0.3f);
        }
    }
    /// <summary>
    /// Starts the six sparkles 0.5 s apart (efftime), alternating the blue_0_ and blue_1_ frame
    /// sets, so the last one begins 2.5 s after the first.
    /// </summary>
    public IEnumerator move_effect1() {
        StartCoroutine(move_effect2 (0,"blue_0_"));
        yield return new WaitForSeconds(efftime);
        StartCoroutine(move_effect2 (1,"blue_1_"));
        yield return new WaitForSeconds(efftime);
        StartCoroutine(move_effect2 (2,"blue_0_"));
        yield return new WaitForSeconds(efftime);
        StartCoroutine(move_effect2 (3,"blue_1_"));
        yield return new WaitForSeconds(efftime);
        StartCoroutine(move_effect2 (4,"blue_0_"));
        yield return new WaitForSeconds(efftime);
        StartCoroutine(move_effect2 (5,"blue_1_"));
    }
    /// <summary>
    /// Plays one 12-frame sparkle at a random spot and then hides it. Random.Range with int
    /// arguments excludes the maximum, so x lies in -400 to 399 and y in 80 to 299. Frames name+0
    /// to name+11 change every 0.05 s, about 0.6 s in total.
    /// </summary>
    public IEnumerator move_effect2(int index, string name)
    {
        string effectname = name;
        effect[index].transform.localPosition = new Vector2(Random.Range(-400,400),Random.Range(80,300));
        effect[index].SetActive(true);
        for (int i = 0; i < 12; i++) {
            effect[index].GetComponent<UISprite>().spriteName =effectname+i;

            yield return new WaitForSeconds(0.05f);
            // The sprite is hidden right after the wait that follows the last frame, leaving the
            // object ready to be reused.
            if (i == 11)
            {
                effect[index].SetActive(false);
                break;
            }
        }	
		
    }


    /// <summary>
    /// Manual close. It plays the close sound and hands worldCol to menuMng.ClosePopupWorldCheck
    /// instead of restoring the saved state, while the friend map's worldCol is turned off
    /// outright. It then runs the same reservation and content follow-up as end.
    /// </summary>
    private void Close() {
        AudioManager.Instance.Play(72, false, "effect", 1);
        isMode = false;
        isPumasi  = false;
        isGuild = false;
        bool _start = false;
        // Captured before the flag is cleared, as in end.
        if (isContents) _start = true;
        isContents = false;
        // Runs before the hide and the follow-up so that end's timer, if still waiting, cannot
        // fire afterwards and repeat the follow-up.
        StopAllCoroutines ();
        if (menuMng != null) {
            menuMng.ClosePopupWorldCheck(gameObject);
        }
        if (friendMng != null) {
            friendMng.worldCol.SetActive(false);
        }
        gameObject.SetActive (false);

        if(reserveContents != string.Empty) {
            menuMng.StartModeOpen (reserveContents);
        }
        if (_start) {
            switch (contentOpenType) {
                case "aibattle":
                if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains ("|20|")) {
                    menuMng.panel_tuto.SetActive(true);
                    menuMng.panel_tuto.GetComponent<TutorialManager> ().SelectTutorial("17");
                }
                menuMng.btn_ai.SetActive(true);
                    break;
                case "pigrace":
                    menuMng.StartCoroutine(menuMng.SetBlueActionImg(-300,Language.Instance.GetText(706),"alert_pigrace",new Vector3(1217,-307,0),"PIGRACE"));

                    break;
                case "daily":
                if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains ("|12|")) {
                    menuMng.panel_tuto.SetActive(true);
                    menuMng.panel_tuto.GetComponent<TutorialManager> ().SelectTutorial("20");
                }
                    menuMng.btn_daily.SetActive(true);

                    break;
                case "worldbattle":
                    if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains ("|25|")) {
                        menuMng.panel_tuto.SetActive(true);
                        menuMng.panel_tuto.GetComponent<TutorialManager> ().SelectTutorial("35");
                    }
                    break;
                case "infinity":
                if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains ("|22|")) {
                    menuMng.panel_tuto.SetActive(true);
                    menuMng.panel_tuto.GetComponent<TutorialManager> ().SelectTutorial("32");
                }

                    menuMng.btn_infinity.SetActive(true);
                    break;
            }
        }
	}
}
