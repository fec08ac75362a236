/*
 * Drives a guild screen built on NGUI widgets. It switches between a panel for players outside any
 * guild (browse, search, create) and a panel for members (info, member list, search, owner tools).
 * Each server action posts a WWWForm through BackGround.Instance.StartWWW and handles the
 * plain-text reply in a ServerCallback lambda that updates fields and labels. Guild state lives in
 * fields shared by every method: the guild index, level, exp and profile, five member dictionaries
 * keyed by user id and split by grade code, and a skill dictionary. StartInit must run once before
 * Init, because Init and the list rebuilders rely on the prefabs and scroll positions it captures.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Most handlers that take a GameObject branch on the clicked object's name ("btn_left",
/// "btn_right", "leftleft" and so on) or read an id from a parent's name. Renaming those objects in
/// prefabs or scenes therefore changes behaviour without any compile error.
/// </summary>
public class Guild : MonoBehaviour
{
    /// <summary>
    /// One member row as sent by the member list request. It is a value type, so a copy taken from
    /// a dictionary must be written back after editing; RefreshMyDonation and ChangeMemberGrade
    /// both do this.
    /// </summary>
    public struct tagGuildMember
    {
        public string id;
        public string nick;
        public string logintime;
        public int grade;
        public int level;
        public int sendexp;
        public int bringsol;
        public int sendsol;

        /// <summary>
        /// Every field is read with ToString, so a missing key throws NullReferenceException and a
        /// non-numeric value throws FormatException from int.Parse. Either one aborts the whole
        /// member list parse in LoadMember's callback.
        /// </summary>
        public tagGuildMember(JObject obj)
        {
            id = obj["useruid"].ToString();
            nick = obj["nick"].ToString();
            logintime = obj["logintime"].ToString();
            // grade keeps the raw code that LoadMember sorts on (0, 1, 10, 20 or 100).
            // GetGradeString later maps it to text.
            grade = int.Parse(obj["grade"].ToString());
            level = int.Parse(obj["playerlevel"].ToString());
            sendexp = int.Parse(obj["donation_exp"].ToString());
            // The JSON keys for soldiers are named differently from the fields: sendsol comes from
            // donation_solidier and bringsol from bring_solidier.
            sendsol = int.Parse(obj["donation_solidier"].ToString());
            bringsol = int.Parse(obj["bring_solidier"].ToString());
        }
    }

    /// <summary>
    /// Set by StartInit. Every popup, gold prompt and cross-menu refresh in this class goes through
    /// it.
    /// </summary>
    public MenuManager menuMng;
    public UILabel label_loading;
    public UILabel label_smalltitle;

    /// <summary>
    /// Shown only when the loaded guild's owneruid equals the current uid, as checked in
    /// LoadMyGuild. Init hides it again on each open, so a non-owner never sees a stale tool.
    /// </summary>
    public GameObject ownerTool;
    public GameObject rootpanel_not;
    public GameObject rootpanel_member;
    public GameObject popup_membergrade;
    public GameObject popup_memberout;
    public GameObject popup_donation;
    public GameObject popup_skilltool;
    public GameObject popup_profile;
    public GameObject popup_askguild;
    public Transform root_guildskill_scroll;

    /// <summary>
    /// Loaded from Resources in StartInit. The "as GameObject" cast leaves a field null when an
    /// asset is missing, and the first Instantiate that uses it then throws.
    /// </summary>
    private GameObject prefab_myguild_infomember;
    private GameObject prefab_myguild_listmember;
    private GameObject prefab_tool_memout;
    private GameObject prefab_tool_memgrade;
    private GameObject prefab_guildlist;
    private GameObject prefab_guildskill;
    private GameObject prefab_guildskill_line;

    /// <summary>
    /// Each child is one profile choice whose object name is the profile number. SelectGuildProfile
    /// parses that name, and StartInit also uses it as the inner sprite name.
    /// </summary>
    public GameObject rootpanel_profilelist;

    int myGuildIndex;                   //내 길드 인덱스
    int myGuildLevel;                   //내 길드 레벨
    int myGuildProfile;                 //내 길드 프로필
    int myGuildExp;
    int myDonationExp;                  //내 기부했던 경험치
    int loadGuildIndex;                 //최근에 로드한 길드

    /// <summary>
    /// Scroll panel positions and clip offsets are captured once in StartInit. RefreshMemberList
    /// writes them back, so a rebuilt list returns to the scroll state it had at startup.
    /// </summary>
    Vector3 info_memberlistPos;
    Vector3 info_memberlistOffset;
    Vector3 mem_memberlistPos;
    Vector3 mem_memberlistOffset;

    /// <summary>
    /// Maps skill name to points for the current guild. LoadMyGuild fills it from the '|'-separated
    /// guildskill string. OpenSkillTool copies it into tempSkill for editing, and SkillToolCommit
    /// replaces it after the server accepts.
    /// </summary>
    Dictionary<string, int> myGuildSkill = new Dictionary<string, int>();

    /// <summary>
    /// Members are split by grade code: owner 0, cowner 1, elite 10, normal 20, newbi 100, each
    /// keyed by useruid. Every list builder walks them in this order, so owner rows come first and
    /// newbi rows last. Grade changes move an entry from one dictionary to another rather than
    /// copying it.
    /// </summary>
    Dictionary<string, tagGuildMember> member_owner = new Dictionary<string, tagGuildMember>();
    Dictionary<string, tagGuildMember> member_cowner = new Dictionary<string, tagGuildMember>();
    Dictionary<string, tagGuildMember> member_elite = new Dictionary<string, tagGuildMember>();
    Dictionary<string, tagGuildMember> member_normal = new Dictionary<string, tagGuildMember>();
    Dictionary<string, tagGuildMember> member_newbi = new Dictionary<string, tagGuildMember>();

    /// <summary>
    /// Maps guild index (as a string) to jointype (also a string) for rows in the non-member browse
    /// list. SelectJoinGuild reads it when notState is 0.
    /// </summary>
    Dictionary<string, string> randGuildJoinType = new Dictionary<string, string>();
    /// <summary>
    /// Holds -1 until a join button is pressed. JoinGuild and JoinAskGuild both post this value, so
    /// the ask popup keeps using the guild that was chosen when it opened.
    /// </summary>
    int selectJoinGuild = -1;
    /// <summary>
    /// Maps guild index to jointype for rows in the search table. RandLoadGuild("search"),
    /// SearchGuild_Terms and SearchGuild_ID each clear and refill it.
    /// </summary>
    Dictionary<string, string> searchGuildJoinType = new Dictionary<string, string>();

    /// <summary>
    /// Close resets this flag, so the next Init registers the screen with AddPopup again.
    /// </summary>
    bool isFirst = false;   //최초 실행시 팝업열기
    /// <summary>
    /// Holds either "not" or "member" and is set only by ChangeRootPanel. SelectJoinGuild and the
    /// profile picker branch on it.
    /// </summary>
    string rootstate;
    /// <summary>
    /// Each counter is the next free row slot in its list. CreateMemberList places a row at slot *
    /// -50 and then increments the counter, so both counters must be zeroed before any rebuild.
    /// </summary>
    int info_memberListNum = 0;     //멤버 생성된 리스트 수
    int mem_memberListNum = 0;     //멤버 생성된 리스트 수

    /// <summary>
    /// Scratch reference to the most recently instantiated row or icon, shared by every builder
    /// method. Each builder assigns it before use.
    /// </summary>
    GameObject g;
    /// <summary>
    /// Scratch values for CreateMemberList's last-login text. Because they are fields, only the
    /// values from the latest call remain.
    /// </summary>
    int totalSec, days, hours, minute;

    /// <summary>
    /// Must run before Init. It loads every prefab, records the resting state of the two member
    /// scroll panels, and builds the static guild skill tree once. Calling it a second time would
    /// add a second set of skill icons under root_guildskill_scroll.
    /// </summary>
    public void StartInit(MenuManager _mng)
    {
        menuMng = _mng;

        prefab_myguild_infomember = Resources.Load("UI/guild_myguild_infolist") as GameObject;
        prefab_myguild_listmember = Resources.Load("UI/guild_myguild_memberlist") as GameObject;
        prefab_tool_memout = Resources.Load("UI/guild_member_out") as GameObject;
        prefab_tool_memgrade = Resources.Load("UI/guild_member_grade") as GameObject;
        prefab_guildlist = Resources.Load("UI/guild_list") as GameObject;
        prefab_guildskill = Resources.Load("UI/guildskill") as GameObject;
        prefab_guildskill_line = Resources.Load("UI/guildskill_line") as GameObject;

        // The parent of each member grid is its scrolling panel. Its localPosition and UIPanel
        // clipOffset together describe the scroll state that RefreshMemberList restores.
        info_memberlistPos = root_mem_info_memlist.transform.parent.localPosition;
        info_memberlistOffset = root_mem_info_memlist.transform.parent.GetComponent<UIPanel>().clipOffset;
        mem_memberlistPos = root_mem_memlist.transform.parent.localPosition;
        mem_memberlistOffset = root_mem_memlist.transform.parent.GetComponent<UIPanel>().clipOffset;

        // Each profile choice shows its own number as the sprite of its "in" child, so child names
        // must be valid sprite names. The outer frame starts in the unselected sprite.
        foreach (Transform child in rootpanel_profilelist.transform)
        {
            child.gameObject.transform.Find("in").GetComponent<UISprite>().spriteName = child.gameObject.name;
            child.gameObject.transform.GetComponent<UISprite>().spriteName = "back_select1";
        }

        // These are row counters, one per column. Each skill takes the next row in its type's
        // column, so row order follows the enumeration order of guildSkillList.
        int attack = 0;
        int defence = 0;
        int support = 0;
        foreach (KeyValuePair<string, DataBase._tagGuildSkill> item in DataBase.Instance.guildSkillList)
        {
            // Icons are placed by type into three columns at x -180, 0 and 180, with rows 200
            // units apart.
            g = Instantiate(prefab_guildskill);
            g.transform.parent = root_guildskill_scroll;
            g.transform.Find("btn_up").GetComponent<UIButtonMessage>().target = gameObject;
            g.transform.Find("btn_down").GetComponent<UIButtonMessage>().target = gameObject;
            g.transform.Find("img").GetComponent<UIButtonMessage>().target = gameObject;
            // The initial icon and count come from SaveLoadManager.Instance.myGuildSkill, keyed by
            // skillname. OpenSkillTool and OpenSkillView redraw them later from their own sources.
            if (SaveLoadManager.Instance.myGuildSkill.ContainsKey(item.Value.skillname))
            {
                g.transform.Find("img").GetComponent<UISprite>().spriteName = item.Value.skillname + "_on";
                g.transform.Find("label_count").GetComponent<UILabel>().text = SaveLoadManager.Instance.myGuildSkill[item.Value.skillname] + "/" + item.Value.maxpoint;
            }
            else
            {
                g.transform.Find("img").GetComponent<UISprite>().spriteName = item.Value.skillname + "_off";
                g.transform.Find("label_count").GetComponent<UILabel>().text = "0/" + item.Value.maxpoint;
            }

            if (item.Value.type == "attack")
            {
                // Example: for the third attack skill, attack is 2. The icon sits at (-180, -400)
                // and its connector pair at y -250 and -340, between it and the icon above at
                // -200.
                g.transform.localPosition = new Vector3(-180, -attack * 200, 0);

                // The first skill in a column has no icon above it, so it gets no connector pair.
                if (attack > 0)
                {
                    GameObject line = Instantiate(prefab_guildskill_line);
                    line.transform.parent = root_guildskill_scroll;
                    line.transform.localPosition = new Vector3(-180, -attack * 200 + 150, 0);
                    line.transform.localScale = Vector3.one;
                    // Connector names use the column counter, not item.Value.index: the pair above
                    // the c-th icon (counting from 0) is type_c_0 and type_c_1. When a column's
                    // indexes run 1, 2, 3 in order, that is the pair just above tier c+1.
                    // OpenSkillTool, OpenSkillView and SkillLevelUp find the pair by this rule.
                    line.name = "attack_" + attack + "_0";

                    GameObject line1 = Instantiate(prefab_guildskill_line);
                    line1.transform.parent = root_guildskill_scroll;
                    line1.transform.localPosition = new Vector3(-180, -attack * 200 + 60, 0);
                    line1.transform.localScale = Vector3.one;
                    line1.name = "attack_" + attack + "_1";
                }
                attack++;
            }
            else if (item.Value.type == "defence")
            {
                g.transform.localPosition = new Vector3(0, -defence * 200, 0);

                if (defence > 0)
                {
                    GameObject line = Instantiate(prefab_guildskill_line);
                    line.transform.parent = root_guildskill_scroll;
                    line.transform.localPosition = new Vector3(0, -defence * 200 + 150, 0);
                    line.transform.localScale = Vector3.one;
                    line.name = "defence_" + defence + "_0";

                    GameObject line1 = Instantiate(prefab_guildskill_line);
                    line1.transform.parent = root_guildskill_scroll;
                    line1.transform.localPosition = new Vector3(0, -defence * 200 + 60, 0);
                    line1.transform.localScale = Vector3.one;
                    line1.name = "defence_" + defence + "_1";
                }
                defence++;
            }
            else if (item.Value.type == "support")
            {
                g.transform.localPosition = new Vector3(180, -support * 200, 0);

                if (support > 0)
                {
                    GameObject line = Instantiate(prefab_guildskill_line);
                    line.transform.parent = root_guildskill_scroll;
                    line.transform.localPosition = new Vector3(180, -support * 200 + 150, 0);
                    line.transform.localScale = Vector3.one;
                    line.name = "support_" + support + "_0";

                    GameObject line1 = Instantiate(prefab_guildskill_line);
                    line1.transform.parent = root_guildskill_scroll;
                    line1.transform.localPosition = new Vector3(180, -support * 200 + 60, 0);
                    line1.transform.localScale = Vector3.one;
                    line1.name = "support_" + support + "_1";
                }
                support++;
            }

            // Node names take the form type_index. Skill handlers use the clicked node's name
            // directly as a guildSkillList key and parse the number after '_', so dictionary keys
            // and these names must agree.
            g.transform.localScale = Vector3.one;
            g.name = item.Value.type + "_" + item.Value.index;
        }

        transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Runs on each open. It resets every popup, picker value and label, then reads the saved guild
    /// index to choose a panel. A value of -1 shows the non-member panel. Otherwise the member
    /// panel opens at once while LoadMyGuild fetches data, so until the reply arrives the info tab
    /// shows whatever its labels already held.
    /// </summary>
    public void Init()
    {
        menuMng.worldCol.SetActive(true);
        if (!isFirst)
        {
            isFirst = true;
            menuMng.AddPopup(gameObject);
        }

        label_loading.enabled = false;
        popup_askguild.SetActive(false);
        popup_profile.SetActive(false);
        popup_membergrade.SetActive(false);
        popup_memberout.SetActive(false);
        popup_donation.SetActive(false);
        popup_skilltool.SetActive(false);

        info_memberListNum = 0;
        mem_memberListNum = 0;

        ownerTool.SetActive(false);

        // The picker values for the search, create and tool tabs go back to 0 and their labels are
        // rewritten to match, so leaving the screen discards unsent choices.
        search_level = 0;
        search_boogle = 0;
        createlimit_level = 0;
        createlimit_boogle = 0;
        createlimit_join = 0;

        toollimit_level = 0;
        toollimit_boogle = 0;
        toollimit_join = 0;

        create_label_level.text = "0";
        create_label_boogle.text = "0";
        create_label_join.text = Language.Instance.GetText(744).Replace("\n", " ");

        create_label_level.MakePixelPerfect();
        create_label_boogle.MakePixelPerfect();
        create_label_join.MakePixelPerfect();

        // Creating a guild costs the price in the level-1 row of guildUpgradeList. The label turns
        // red when saved gold is below that price, and CreateGuild repeats the same check before
        // sending.
        create_label_price.text = DataBase.Instance.guildUpgradeList[1].price.ToString();

        if (SaveLoadManager.Instance.GetProperty("gold") < DataBase.Instance.guildUpgradeList[1].price)
            create_label_price.color = Constants.COLOR_DEFAULTRED;
        else
            create_label_price.color = Color.white;

        tool_label_levellimit.text = toollimit_level.ToString();
        tool_label_booglelimit.text = toollimit_boogle.ToString();
        // toollimit_join was set to 0 just above, so this switch always takes case 0 here.
        // LoadMyGuild later sets the owner's real value through SetToolTerms.
        switch (toollimit_join)
        {
            case 0:
                tool_label_joinlimit.text = Language.Instance.GetText(744).Replace("\n", " ");
                break;
            case 1:
                tool_label_joinlimit.text = Language.Instance.GetText(745).Replace("\n", " ");
                break;
            case 2:
                tool_label_joinlimit.text = Language.Instance.GetText(746).Replace("\n", " ");
                break;
        }

        tool_label_levellimit.MakePixelPerfect();
        tool_label_booglelimit.MakePixelPerfect();
        tool_label_joinlimit.MakePixelPerfect();

        label_search_level.text = search_level.ToString();
        label_search_boogle.text = search_boogle.ToString();

        label_search_level.MakePixelPerfect();
        label_search_boogle.MakePixelPerfect();

        // int.Parse throws if the saved value is not a number. Each membership change in this
        // class (exit, create, join, or a "-1" reply) writes this key, so the next open picks the
        // right panel.
        myGuildIndex = int.Parse(SaveLoadManager.Instance.GetSaveData("guildindex"));
        if (myGuildIndex == -1)
        {
            // 내 길드에 가입하고있지 않을 때
            loadGuildIndex = -1;
            ChangeRootPanel("changeroot_not");
        }
        else
        {
            // The request waits on BackGround, but this wrapper runs on this component. It is
            // started by name, unlike RandLoadGuild, which is started with an IEnumerator.
            StartCoroutine("LoadMyGuild");
            ChangeRootPanel("changeroot_mem");
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so destroying children while iterating the
    /// transform does not skip any. Clearing here makes the next open build every list from fresh
    /// data.
    /// </summary>
    private void OnDisable()
    {
        foreach (Transform child in root_mem_info_memlist.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in root_mem_memlist.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in tool_grade_list.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in tool_out_list.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Button entry point: the clicked object's name selects the panel.
    /// </summary>
    private void ChangeRootPanel(GameObject g)
    {
        ChangeRootPanel(g.name);
    }

    /// <summary>
    /// Only "changeroot_not" selects the non-member panel; any other string, including
    /// "changeroot_mem", shows the member panel. Each switch also moves to the first tab of that
    /// panel (browse list or info), and the browse list starts a fresh load.
    /// </summary>
    private void ChangeRootPanel(string s)
    {
        switch (s)
        {
            case "changeroot_not":
                rootstate = "not";
                rootpanel_not.gameObject.SetActive(true);
                rootpanel_member.gameObject.SetActive(false);
                ChangeNotMenu("menu_list");
                break;
            default:
                rootstate = "member";
                rootpanel_not.gameObject.SetActive(false);
                rootpanel_member.gameObject.SetActive(true);
                ChangeMemMenu("menu_info");
                break;
        }
    }

    /// <summary>
    /// Redraws the labels that depend on level, exp and member counts, using the fields only. Call
    /// it after any change to myGuildLevel, myGuildExp or the member dictionaries.
    /// </summary>
    void RefreshMyGuild()
    {
        myguild_label_guildlevel.text = Language.Instance.GetText(43) + " " + myGuildLevel;
        myguild_label_guildlevel.MakePixelPerfect();

        tool_label_level.text = Language.Instance.GetText(43) + " " + myGuildLevel;
        tool_label_level.MakePixelPerfect();
        // Exp is shown as (exp/nextexp), where nextexp comes from the current level's row. For
        // example, exp 350 at a level whose nextexp is 500 shows (350/500).
        tool_label_exp.text = "(" + myGuildExp + "/" + DataBase.Instance.guildUpgradeList[myGuildLevel].nextexp + ")";
        tool_label_exp.MakePixelPerfect();

        myguild_label_guildexp.text = "(" + myGuildExp + "/" + DataBase.Instance.guildUpgradeList[myGuildLevel].nextexp + ")";
        myguild_label_guildexp.MakePixelPerfect();

        // The member count is the sum of all five grade dictionaries, shown against the supply of
        // the current level's row, for example 12 / 20.
        myguild_label_scale.text = Language.Instance.GetText(748) + " " + (member_owner.Count + member_cowner.Count + member_elite.Count + member_normal.Count + member_newbi.Count) + " / " + DataBase.Instance.guildUpgradeList[myGuildLevel].supply;
        myguild_label_scale.MakePixelPerfect();

        // repositionNow makes each NGUI grid lay out its children again on its next update.
        root_mem_info_memlist.GetComponent<UIGrid>().repositionNow = true;
        root_mem_memlist.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// First step of a two-step load. It fetches the guild record for this uid, fills fields and
    /// labels, then starts LoadMember, which ends by calling RefreshMyGuild. A "-1" reply resets
    /// the saved index and shows the non-member panel without loading members.
    /// </summary>
    IEnumerator LoadMyGuild()
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                // Replies are plain strings: "error" and "-1" are status words, and anything else
                // is parsed as a JSON object. A malformed body throws from JObject.Parse inside
                // this callback.
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("LOADMYGUILD", 0);
                }
                else if (wwwtext == "-1")
                {
                    //길드가 해체되었어 c;
                    myGuildIndex = -1;
                    SaveLoadManager.Instance.SetSaveData("guildindex", myGuildIndex.ToString());
                    ChangeRootPanel("changeroot_not");
                }
                else
                {
                    JObject jo = JObject.Parse(wwwtext);
                    myGuildIndex = int.Parse(jo["guildindex"].ToString());
                    myGuildExp = int.Parse(jo["guildexp"].ToString());

                    myGuildSkill.Clear();
                    // guildskill has the form "name_3|other_1|". It is split on '|', and each
                    // entry is split on '_' into name and points. The empty entry after the
                    // trailing '|' ends the loop, and a repeated name makes Dictionary.Add throw.
                    if (jo["guildskill"] != null && jo["guildskill"].ToString() != string.Empty)
                    {
                        string[] skills = jo["guildskill"].ToString().Split('|');
                        for (int i = 0; i < skills.Length; i++)
                        {
                            if (skills[i] == string.Empty || skills[i] == null)
                                break;

                            myGuildSkill.Add(skills[i].Split('_')[0], int.Parse(skills[i].Split('_')[1]));
                        }
                    }

                    SaveLoadManager.Instance.SetSaveData("guildprofile", myGuildProfile.ToString());
                    myGuildLevel = int.Parse(jo["level"].ToString());
                    // myGuildProfile is taken from the reply and saved, and the info tab's profile
                    // sprite follows it.
                    myGuildProfile = int.Parse(jo["profile"].ToString());
                    SaveLoadManager.Instance.SetSaveData("guildprofile", myGuildProfile.ToString());
                    member_img_profile.spriteName = myGuildProfile.ToString();

                    myguild_label_guildname.text = jo["guildname"].ToString();
                    myguild_label_guildname.MakePixelPerfect();
                    SaveLoadManager.Instance.SetSaveData("guildname", jo["guildname"].ToString());
                    myguild_label_guildinfo.text = jo["guildinfo"].ToString();
                    myguild_label_guildinfo.MakePixelPerfect();
                    myguild_label_guildmotto.text = jo["motto"].ToString();
                    myguild_label_guildmotto.MakePixelPerfect();
                    myguild_label_notice.text = jo["notice"].ToString();
                    myguild_label_notice.MakePixelPerfect();
                    // SetTerms called without a label writes this guild's own terms to
                    // myguild_label_terms.
                    SetTerms(int.Parse(jo["jointype"].ToString()), int.Parse(jo["levellimit"].ToString()), int.Parse(jo["buglelimit"].ToString()));

                    myguild_label_guildlevel.text = Language.Instance.GetText(43) + " " + jo["level"].ToString();
                    myguild_label_guildlevel.MakePixelPerfect();
                    myguild_label_guildexp.text = "(" + myGuildExp + "/" + DataBase.Instance.guildUpgradeList[myGuildLevel].nextexp + ")";
                    myguild_label_guildexp.MakePixelPerfect();

                    ownerTool.SetActive(false);
                    // The owner tool is enabled only for the owner, and only then are its inputs
                    // and limit pickers seeded from server values. Any edit left unsent from an
                    // earlier open is therefore replaced.
                    if (jo["owneruid"].ToString() == DataBase.Instance.uid)
                    {
                        ownerTool.SetActive(true);
                        tool_label_level.text = Language.Instance.GetText(43) + " " + jo["level"].ToString();
                        tool_label_exp.text = "(" + myGuildExp + "/" + DataBase.Instance.guildUpgradeList[myGuildLevel].nextexp + ")";
                        tool_label_exp.MakePixelPerfect();
                        tool_input_guildinfo.value = jo["guildinfo"].ToString();
                        tool_input_guildmotto.value = jo["motto"].ToString();
                        tool_input_guildnotice.value = jo["notice"].ToString();
                        // toollimit_level and toollimit_boogle are the values RefreshGuild later
                        // posts, so they are set together with the labels that display them.
                        toollimit_level = int.Parse(jo["levellimit"].ToString());
                        toollimit_boogle = int.Parse(jo["buglelimit"].ToString());
                        tool_label_levellimit.text = jo["levellimit"].ToString();
                        tool_label_booglelimit.text = jo["buglelimit"].ToString();

                        SetToolTerms(int.Parse(jo["jointype"].ToString()));
                    }

                    // Members are loaded only after the guild record succeeds, because LoadMember
                    // posts the myGuildIndex set above.
                    StartCoroutine("LoadMember");
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("LOADMYGUILD", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/loadMyGuild.php", "guild_loadmyguild", sv));
    }

    /// <summary>
    /// Clears both member grids immediately, before the request returns. On success it rebuilds all
    /// five dictionaries from a JSON array and redraws the lists.
    /// </summary>
    IEnumerator LoadMember()
    {
        foreach (Transform child in root_mem_info_memlist.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in root_mem_memlist.transform)
        {
            Destroy(child.gameObject);
        }

        WWWForm form = new WWWForm();
        form.AddField("guildindex", myGuildIndex);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("LOADGUILDMEM", 0);
                }
                else
                {
                    // Each entry is filed by its grade string. A grade outside 0, 1, 10, 20 and
                    // 100 is dropped, and a useruid repeated within one grade makes Dictionary.Add
                    // throw.
                    JArray ja = JArray.Parse(wwwtext);
                    member_owner.Clear();
                    member_cowner.Clear();
                    member_elite.Clear();
                    member_normal.Clear();
                    member_newbi.Clear();
                    foreach (JObject item in ja)
                    {
                        switch (item["grade"].ToString())
                        {
                            case "0":
                                member_owner.Add(item["useruid"].ToString(), new tagGuildMember(item));
                                break;
                            case "1":
                                member_cowner.Add(item["useruid"].ToString(), new tagGuildMember(item));
                                break;
                            case "10":
                                member_elite.Add(item["useruid"].ToString(), new tagGuildMember(item));
                                break;
                            case "20":
                                member_normal.Add(item["useruid"].ToString(), new tagGuildMember(item));
                                break;
                            case "100":
                                member_newbi.Add(item["useruid"].ToString(), new tagGuildMember(item));
                                break;
                        }
                    }

                    // Owner and cowner rows go to both the short info list and the full member
                    // list; elite, normal and newbi rows go only to the full list.
                    info_memberListNum = 0;
                    mem_memberListNum = 0;
                    //길마 load
                    foreach (KeyValuePair<string, tagGuildMember> item in member_owner)
                    {
                        CreateMemberList(item.Value, root_mem_info_memlist.transform, "info");
                        CreateMemberList(item.Value, root_mem_memlist.transform, "member");
                    }
                    foreach (KeyValuePair<string, tagGuildMember> item in member_cowner)
                    {
                        CreateMemberList(item.Value, root_mem_info_memlist.transform, "info");
                        CreateMemberList(item.Value, root_mem_memlist.transform, "member");
                    }
                    foreach (KeyValuePair<string, tagGuildMember> item in member_elite)
                    {
                        CreateMemberList(item.Value, root_mem_memlist.transform, "member");
                    }
                    foreach (KeyValuePair<string, tagGuildMember> item in member_normal)
                    {
                        CreateMemberList(item.Value, root_mem_memlist.transform, "member");
                    }
                    foreach (KeyValuePair<string, tagGuildMember> item in member_newbi)
                    {
                        CreateMemberList(item.Value, root_mem_memlist.transform, "member");
                    }

                    root_mem_info_memlist.transform.parent.GetComponent<UIScrollView>().InvokeReset();
                    root_mem_memlist.transform.parent.GetComponent<UIScrollView>().InvokeReset();

                    // RefreshMyGuild needs the dictionaries filled to count members, so it runs
                    // after the rows are built. menuMng.RefreshGuild is called last.
                    RefreshMyGuild();
                    menuMng.RefreshGuild();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("LOADGUILDMEM", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/loadMember.php", "guild_loadmember", sv));
    }

    /// <summary>
    /// Writes the donation total returned by Donation into the current user's entry, in whichever
    /// grade dictionary holds it, then rebuilds both lists. The dictionary indexer returns a copy
    /// of the struct, so each branch edits that copy and stores it back; editing in place would
    /// lose the change.
    /// </summary>
    void RefreshMyDonation()
    {
        if (member_owner.ContainsKey(DataBase.Instance.uid))
        {
            tagGuildMember owner = member_owner[DataBase.Instance.uid];
            owner.sendexp = myDonationExp;
            member_owner[DataBase.Instance.uid] = owner;
        }

        if (member_cowner.ContainsKey(DataBase.Instance.uid))
        {
            tagGuildMember cowner = member_cowner[DataBase.Instance.uid];
            cowner.sendexp = myDonationExp;
            member_cowner[DataBase.Instance.uid] = cowner;
        }

        if (member_elite.ContainsKey(DataBase.Instance.uid))
        {
            tagGuildMember elite = member_elite[DataBase.Instance.uid];
            elite.sendexp = myDonationExp;
            member_elite[DataBase.Instance.uid] = elite;
        }

        if (member_normal.ContainsKey(DataBase.Instance.uid))
        {
            tagGuildMember normal = member_normal[DataBase.Instance.uid];
            normal.sendexp = myDonationExp;
            member_normal[DataBase.Instance.uid] = normal;
        }

        if (member_newbi.ContainsKey(DataBase.Instance.uid))
        {
            tagGuildMember newbi = member_newbi[DataBase.Instance.uid];
            newbi.sendexp = myDonationExp;
            member_newbi[DataBase.Instance.uid] = newbi;
        }

        RefreshMemberList();
    }

    /// <summary>
    /// Builds one row under rootPanel. Type "info" uses the compact prefab and the info counter;
    /// "member" uses the full prefab and the member counter. The counter gives the y slot, so the
    /// fourth member row sits at y -150. Callers in this class pass only these two type values.
    /// </summary>
    void CreateMemberList(tagGuildMember mem, Transform rootPanel, string type)
    {
        int index = 0;

        if (type == "info")
        {
            g = Instantiate(prefab_myguild_infomember);
            index = info_memberListNum;
        }
        else if (type == "member")
        {
            g = Instantiate(prefab_myguild_listmember);
            index = mem_memberListNum;
        }
        g.transform.parent = rootPanel;
        g.transform.localPosition = new Vector3(0, index * -50, 0);
        g.transform.localScale = Vector3.one;

        // [6DD0F7]...[-] is NGUI colour markup: the level part is tinted and the nickname follows
        // in the label's own colour.
        g.transform.Find("label_nick").GetComponent<UILabel>().text = "[6DD0F7]" + Language.Instance.GetText(43) + " " + mem.level + "[-]    " + mem.nick;
        g.transform.Find("label_nick").GetComponent<UILabel>().MakePixelPerfect();

        // Measures the time since last login against DataBase.Instance.serverTime. Abs keeps the
        // value positive when the login time is ahead of server time. DateTime.Parse throws on an
        // unreadable logintime.
        totalSec = (int)((DataBase.Instance.serverTime - DateTime.Parse(mem.logintime.ToString())).TotalSeconds);
        totalSec = Mathf.Abs(totalSec);
        // Example: 93784 seconds gives days 1, hours (93784 % 86400) / 3600 = 2, and minute (7384
        // % 3600) / 60 = 3.
        days = totalSec / 86400;
        hours = (totalSec % 86400) / 3600;
        minute = ((totalSec % 86400) % 3600) / 60;

        // Only the largest non-zero unit is shown, so 93784 seconds shows the day count. Anything
        // under an hour shows minutes, including 0.
        if (days > 0)
        {
            g.transform.Find("label_onoff").GetComponent<UILabel>().text = days + Language.Instance.GetText(37) + " " + Language.Instance.GetText(199);
        }
        else if (hours > 0)
        {
            g.transform.Find("label_onoff").GetComponent<UILabel>().text = hours + Language.Instance.GetText(38) + " " + Language.Instance.GetText(199);
        }
        else
        {
            g.transform.Find("label_onoff").GetComponent<UILabel>().text = minute + Language.Instance.GetText(39) + " " + Language.Instance.GetText(199);
        }
        g.transform.Find("label_grade").GetComponent<UILabel>().text = GetGradeString(mem.grade);
        g.transform.Find("label_sendexp").GetComponent<UILabel>().text = mem.sendexp.ToString();
        g.transform.Find("label_bringsolidier").GetComponent<UILabel>().text = mem.bringsol.ToString();
        g.transform.Find("label_sendsolidier").GetComponent<UILabel>().text = mem.sendsol.ToString();

        if (type == "info")
        {
            info_memberListNum++;
        }
        else if (type == "member")
        {
            mem_memberListNum++;
        }
    }

    /// <summary>
    /// Maps the five grade codes to text. Any other code returns an empty string, which leaves the
    /// grade label blank.
    /// </summary>
    string GetGradeString(int _grade)
    {
        switch (_grade)
        {
            case 0:
                return Language.Instance.GetText(785);
            case 1:
                return Language.Instance.GetText(786);
            case 10:
                return Language.Instance.GetText(787);
            case 20:
                return Language.Instance.GetText(788);
            case 100:
                return Language.Instance.GetText(789);
        }
        return string.Empty;
    }

    /// <summary>
    /// Rebuilds both lists locally from the dictionaries without a request; it is used after
    /// donation, grade and kick changes. Unlike LoadMember, it also returns both scroll panels to
    /// the positions captured in StartInit.
    /// </summary>
    void RefreshMemberList()
    {
        info_memberListNum = 0;
        mem_memberListNum = 0;

        foreach (Transform child in root_mem_info_memlist.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in root_mem_memlist.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (KeyValuePair<string, tagGuildMember> item in member_owner)
        {
            CreateMemberList(item.Value, root_mem_info_memlist.transform, "info");
            CreateMemberList(item.Value, root_mem_memlist.transform, "member");
        }
        foreach (KeyValuePair<string, tagGuildMember> item in member_cowner)
        {
            CreateMemberList(item.Value, root_mem_info_memlist.transform, "info");
            CreateMemberList(item.Value, root_mem_memlist.transform, "member");
        }
        foreach (KeyValuePair<string, tagGuildMember> item in member_elite)
        {
            CreateMemberList(item.Value, root_mem_memlist.transform, "member");
        }
        foreach (KeyValuePair<string, tagGuildMember> item in member_normal)
        {
            CreateMemberList(item.Value, root_mem_memlist.transform, "member");
        }
        foreach (KeyValuePair<string, tagGuildMember> item in member_newbi)
        {
            CreateMemberList(item.Value, root_mem_memlist.transform, "member");
        }


        // NGUI scroll views move the panel and shift its clipOffset together, so both values are
        // restored as a pair.
        root_mem_info_memlist.transform.parent.localPosition = info_memberlistPos;
        root_mem_info_memlist.transform.parent.GetComponent<UIPanel>().clipOffset = info_memberlistOffset;
        root_mem_memlist.transform.parent.localPosition = mem_memberlistPos;
        root_mem_memlist.transform.parent.GetComponent<UIPanel>().clipOffset = mem_memberlistOffset;
    }

    void CloseProfile()
    {
        popup_profile.SetActive(false);
    }

    void CloseMemberGrade()
    {
        popup_membergrade.SetActive(false);
    }

    void CloseMemberOut()
    {
        popup_memberout.SetActive(false);
    }

    void CloseAskJoin()
    {
        popup_askguild.SetActive(false);
    }

    void CloseDonation()
    {
        popup_donation.SetActive(false);
    }

    void CloseSkillTool()
    {
        popup_skilltool.SetActive(false);
    }

    /// <summary>
    /// StopAllCoroutines stops only coroutines running on this component. The request coroutines
    /// run on BackGround, so a reply can still arrive and run its callback after the screen closes.
    /// </summary>
    public void Close()
    {
        AudioManager.Instance.StopSound(27, "effect");
        StopAllCoroutines();
        isFirst = false;
        menuMng.PushPopup(gameObject);
        menuMng.CloseBigPanel(gameObject);
    }

    /// <summary>
    /// Tab sprites in the order info, member, search, tool. ChangeMemMenu turns all four off and
    /// then turns one on.
    /// </summary>
    public GameObject[] memmenuOut;
    public GameObject root_mem_info;
    public GameObject root_mem_member;
    public GameObject root_mem_memlist;
    public GameObject root_mem_tool;
    public GameObject root_mem_info_memlist;
    public GameObject tool_grade_list;
    public GameObject tool_out_list;
    public UILabel label_donation_mydarksoul;

    public UILabel myguild_label_guildname;
    public UILabel myguild_label_scale;
    public UILabel myguild_label_boogle;
    public UILabel myguild_label_guildinfo;
    public UILabel myguild_label_guildmotto;
    public UILabel myguild_label_notice;
    public UILabel myguild_label_terms;
    public UILabel myguild_label_guildlevel;
    public UILabel myguild_label_guildexp;

    /// <summary>
    /// Tracks the current member tab: 0 info, 1 member, 2 search, 3 tool. Only ChangeMemMenu sets
    /// it.
    /// </summary>
    int memState = 0;

    // Tool variable
    public UILabel tool_label_motto;
    public UILabel tool_label_info;
    public UILabel tool_label_notice;
    public UILabel tool_label_price;
    public UILabel tool_label_levellimit;
    public UILabel tool_label_booglelimit;
    public UILabel tool_label_joinlimit;
    public UILabel tool_label_level;
    public UILabel tool_label_exp;

    public UILabel member_skill_point;
    public GameObject member_skill_btn_clear;
    public GameObject member_skill_btn_ok;

    public UIInput tool_input_guildmotto;
    public UIInput tool_input_guildinfo;
    public UIInput tool_input_guildnotice;
    public UIInput member_donation_count;
    public GameObject tool_btn_upgrade;
    public UISprite tool_img_profile;
    public UISprite member_img_profile;

    /// <summary>
    /// Profile chosen in the tool tab's picker. RefreshGuild posts it and, on success, copies it
    /// into myGuildProfile.
    /// </summary>
    int selectToolProfile = 0;

    /// <summary>
    /// In-flight flags. Each is set before its request and cleared first thing in the reply
    /// callback, so taps while a request is pending are ignored.
    /// </summary>
    bool refreshGuild;
    bool exitGuild;
    int toollimit_level = 0;
    int toollimit_boogle = 0;
    int toollimit_join = 0;     //0 모두가입 1즉시가입 2가입승인제

    /// <summary>
    /// donationnum is re-read from member_donation_count on every step and send. donation is the
    /// in-flight flag for Donation.
    /// </summary>
    int donationnum;
    bool donation;

    private void ChangeMemMenu(GameObject g)
    {
        ChangeMemMenu(g.name);
    }

    /// <summary>
    /// Fills the info labels with fixed text; LoadMyGuild overwrites them with server values.
    /// </summary>
    void SetMyGuild()
    {
        myguild_label_guildname.text = "guild name";
        myguild_label_scale.text = "member count";
        myguild_label_boogle.text = "boogles";
        myguild_label_guildinfo.text = "info";
        myguild_label_guildmotto.text = "motto";
        myguild_label_notice.text = "notice";
        myguild_label_terms.text = "terms~~";
        myguild_label_guildlevel.text = Language.Instance.GetText(43) + " " + 1;
        myguild_label_guildexp.text = "(0 / 0)";
    }

    /// <summary>
    /// Switches the member panel's tab. Only the search tab sends a request (RandLoadGuild with
    /// "search"). The tool tab recomputes the upgrade price and button state from the current level
    /// each time it opens.
    /// </summary>
    private void ChangeMemMenu(string s)
    {
        memmenuOut[0].GetComponent<UISprite>().spriteName = "tab_guild_info_off";
        memmenuOut[1].GetComponent<UISprite>().spriteName = "tab_guild_member_off";
        memmenuOut[2].GetComponent<UISprite>().spriteName = "tab_guild_search_off";
        memmenuOut[3].GetComponent<UISprite>().spriteName = "tab_guild_tool_off";

        switch (s)
        {
            case "menu_info":
                memState = 0;
                memmenuOut[0].GetComponent<UISprite>().spriteName = "tab_guild_info_on";
                member_img_profile.spriteName = myGuildProfile.ToString();
                root_mem_info.SetActive(true);
                root_mem_member.SetActive(false);
                root_search.SetActive(false);
                root_mem_tool.SetActive(false);
                label_smalltitle.text = Language.Instance.GetText(273);
                break;
            case "menu_member":
                memState = 1;
                memmenuOut[1].GetComponent<UISprite>().spriteName = "tab_guild_member_on";
                member_img_profile.spriteName = myGuildProfile.ToString();
                root_mem_info.SetActive(false);
                root_mem_member.SetActive(true);
                root_search.SetActive(false);
                root_mem_tool.SetActive(false);
                label_smalltitle.text = Language.Instance.GetText(273);
                break;
            case "menu_search":
                StartCoroutine(RandLoadGuild("search"));
                memState = 2;
                memmenuOut[2].GetComponent<UISprite>().spriteName = "tab_guild_search_on";
                root_mem_info.SetActive(false);
                root_mem_member.SetActive(false);
                root_search.SetActive(true);
                root_mem_tool.SetActive(false);
                label_smalltitle.text = Language.Instance.GetText(271);
                break;
            case "menu_tool":
                memState = 3;
                memmenuOut[3].GetComponent<UISprite>().spriteName = "tab_guild_tool_on";

                selectToolProfile = myGuildProfile;
                SetToolProfileImg();

                // At guild_maxlevel there is no next row to price, so the price label is cleared
                // and the button's collider is disabled to block clicks.
                if (myGuildLevel == int.Parse(DataBase.Instance.gamedataList["guild_maxlevel"]))
                {
                    tool_label_price.text = string.Empty;
                    tool_btn_upgrade.GetComponent<BoxCollider>().enabled = false;
                }
                else
                {
                    // The price shown and checked is the next level's row, which GuildUpgrade charges.
                    tool_label_price.text = DataBase.Instance.guildUpgradeList[myGuildLevel + 1].price.ToString();
                    create_label_price.text = DataBase.Instance.guildUpgradeList[myGuildLevel].price.ToString();
                    if (SaveLoadManager.Instance.GetProperty("gold") < DataBase.Instance.guildUpgradeList[myGuildLevel + 1].price)
                    {
                        create_label_price.color = Constants.COLOR_DEFAULTRED;
                        tool_label_price.color = Constants.COLOR_DEFAULTRED;
                    }
                    else
                    {
                        create_label_price.color = Color.white;
                        tool_label_price.color = Color.white;
                    }
                    tool_btn_upgrade.GetComponent<BoxCollider>().enabled = true;
                }
                tool_label_exp.text = "(" + myGuildExp + "/" + DataBase.Instance.guildUpgradeList[myGuildLevel].nextexp + ")";
                tool_label_exp.MakePixelPerfect();

                root_mem_info.SetActive(false);
                root_mem_member.SetActive(false);
                root_search.SetActive(false);
                root_mem_tool.SetActive(true);
                label_smalltitle.text = Language.Instance.GetText(274);
                break;
        }
    }

    void SetToolProfileImg()
    {
        tool_img_profile.spriteName = selectToolProfile.ToString();
    }

    /// <summary>
    /// Resets every choice frame to unselected before opening. beforeSelectProfile still refers to
    /// the last pick, and SelectGuildProfile resets it again harmlessly.
    /// </summary>
    void GuildTool_OpenProfile()
    {
        foreach (Transform child in rootpanel_profilelist.transform)
        {
            child.gameObject.transform.GetComponent<UISprite>().spriteName = "back_select1";
        }

        popup_profile.gameObject.SetActive(true);
    }

    void GuildTool_Upgrade()
    {

    }

    /// <summary>
    /// Save button for the tool tab; RefreshGuild does the work.
    /// </summary>
    void GuildTool_Refresh()
    {
        StartCoroutine("RefreshGuild");
    }

    /// <summary>
    /// Posts every editable guild setting at once: the three text inputs, the three limit pickers
    /// and the chosen profile. On success the info tab labels are copied from the inputs rather
    /// than reloaded, so they show exactly what was sent. A "notowner" reply shows only a message
    /// and leaves local state unchanged.
    /// </summary>
    IEnumerator RefreshGuild()
    {
        if (refreshGuild)
            yield break;

        refreshGuild = true;
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("guildindex", myGuildIndex);
        form.AddField("guildmotto", tool_input_guildmotto.value);
        form.AddField("guildinfo", tool_input_guildinfo.value);
        form.AddField("notice", tool_input_guildnotice.value);
        form.AddField("levellimit", toollimit_level);
        form.AddField("booglelimit", toollimit_boogle);
        form.AddField("joinlimit", toollimit_join);
        form.AddField("profile", selectToolProfile);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            refreshGuild = false;

            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("GUILDREFRESH", 0);
                }
                else if (wwwtext == "notowner")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(781));
                }
                else
                {
                    myGuildProfile = selectToolProfile;
                    member_img_profile.spriteName = myGuildProfile.ToString();
                    SaveLoadManager.Instance.SetSaveData("guildprofile", myGuildProfile.ToString());

                    menuMng.OpenPopupWindow(Language.Instance.GetText(782));

                    myguild_label_guildinfo.text = tool_input_guildinfo.value;
                    myguild_label_guildmotto.text = tool_input_guildmotto.value;
                    myguild_label_notice.text = tool_input_guildnotice.value;
                    SetTerms(toollimit_join, toollimit_level, toollimit_boogle);

                    menuMng.RefreshGuild();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("GUILDREFRESH", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/refreshGuild.php", "guild_refreshguild", sv));
    }

    /// <summary>
    /// Builds three lines: the level limit, the bugle limit and the join type text. With no label
    /// it writes this guild's terms; list rows pass their own label. A _limitJoin outside 0 to 2
    /// leaves the third line empty.
    /// </summary>
    void SetTerms(int _limitJoin, int _levellimit, int _buglelimit, UILabel templabel = null)
    {
        string jointype = string.Empty;
        switch (_limitJoin)
        {
            case 0:
                jointype = Language.Instance.GetText(744).Replace("\n", " ");
                break;
            case 1:
                jointype = Language.Instance.GetText(745).Replace("\n", " ");
                break;
            case 2:
                jointype = Language.Instance.GetText(746).Replace("\n", " ");
                break;
        }

        if (templabel == null)
        {
            myguild_label_terms.text = Language.Instance.GetText(43) + " " + _levellimit + "\n" + Language.Instance.GetText(758) + " " + _buglelimit + "\n" + jointype;
        }
        else
        {
            templabel.text = Language.Instance.GetText(43) + " " + _levellimit + "\n" + Language.Instance.GetText(758) + " " + _buglelimit + "\n" + jointype;
        }
    }

    /// <summary>
    /// Opens a confirm popup and passes this object and the name RealExitGuild as its confirm
    /// action.
    /// </summary>
    void CallExitGuild()
    {
        menuMng.OpenPopupWindow(Language.Instance.GetText(783), gameObject, "RealExitGuild");
    }

    /// <summary>
    /// Closes the confirm popup before the exit request starts.
    /// </summary>
    void RealExitGuild()
    {
        menuMng.ClosePopupWindow(true);
        StartCoroutine("ExitGuild");
    }

    /// <summary>
    /// On success it clears every piece of local guild state: the saved index, profile, level, exp,
    /// both skill dictionaries, and the index passed to ChangeChanel_Guild (-1). It then shows the
    /// non-member panel. The member dictionaries are left untouched until LoadMember clears them on
    /// the next load.
    /// </summary>
    IEnumerator ExitGuild()
    {
        if (exitGuild)
            yield break;

        exitGuild = true;

        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            exitGuild = false;

            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("GUILDEXIT", 0);
                }
                else
                {
                    menuMng.OpenPopupInvoke(Language.Instance.GetText(784));
                    SaveLoadManager.Instance.SetSaveData("guildindex", "-1");
                    myGuildIndex = -1;
                    loadGuildIndex = -1;
                    myGuildProfile = 0;

                    ChangeRootPanel("changeroot_not");

                    myGuildExp = 0;
                    myGuildLevel = 0;
                    myGuildSkill.Clear();
                    SaveLoadManager.Instance.myGuildSkill.Clear();
                    SaveLoadManager.Instance.client.ChangeChanel_Guild(-1);
                    menuMng.RefreshGuild();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("GUILDEXIT", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/exitGuild.php", "guild_exitguild", sv));
    }

    /// <summary>
    /// Steps the level limit by 5 within 0 and maxplayerlevel. With a max of 60, for example, 55 +
    /// 5 gives 60 and a further press stays at 60. maxplayerlevel is parsed from gamedataList on
    /// each press.
    /// </summary>
    void GuildTool_LevelCur(GameObject g)
    {
        if (g.name == "btn_left")
        {
            toollimit_level -= 5;
            if (toollimit_level < 0)
            {
                toollimit_level = 0;
            }
        }

        if (g.name == "btn_right")
        {
            toollimit_level += 5;
            if (toollimit_level > int.Parse(DataBase.Instance.gamedataList["maxplayerlevel"]))
            {
                toollimit_level = int.Parse(DataBase.Instance.gamedataList["maxplayerlevel"]);
            }
        }

        tool_label_levellimit.text = toollimit_level.ToString();
        tool_label_levellimit.MakePixelPerfect();
    }

    /// <summary>
    /// Steps the bugle limit by 20, with a floor of 0 and no ceiling.
    /// </summary>
    void GuildTool_BoogleCur(GameObject g)
    {
        if (g.name == "btn_left")
        {
            toollimit_boogle -= 20;
            if (toollimit_boogle < 0)
            {
                toollimit_boogle = 0;
            }
        }

        if (g.name == "btn_right")
        {
            toollimit_boogle += 20;
        }

        tool_label_booglelimit.text = toollimit_boogle.ToString();
        tool_label_booglelimit.MakePixelPerfect();
    }

    /// <summary>
    /// Cycles 0, 1, 2 with wrap-around: left from 0 gives 2, and right from 2 gives 0.
    /// </summary>
    void GuildTool_JoinCur(GameObject g)
    {
        if (g.name == "btn_left")
        {
            toollimit_join--;
            if (toollimit_join < 0)
            {
                toollimit_join = 2;
            }
        }

        if (g.name == "btn_right")
        {
            toollimit_join++;
            if (toollimit_join > 2)
            {
                toollimit_join = 0;
            }
        }

        SetToolTerms(toollimit_join);
    }

    /// <summary>
    /// Also stores _index in toollimit_join, which is how LoadMyGuild seeds the picker from the
    /// server value.
    /// </summary>
    void SetToolTerms(int _index)
    {
        toollimit_join = _index;
        switch (_index)
        {
            case 0:
                tool_label_joinlimit.text = Language.Instance.GetText(744).Replace("\n", " ");
                break;
            case 1:
                tool_label_joinlimit.text = Language.Instance.GetText(745).Replace("\n", " ");
                break;
            case 2:
                tool_label_joinlimit.text = Language.Instance.GetText(746).Replace("\n", " ");
                break;
        }
        tool_label_joinlimit.MakePixelPerfect();
    }

    /// <summary>
    /// Read-only view of the skill tree. It draws icons and connectors from
    /// SaveLoadManager.Instance.myGuildSkill and hides the point label, the up and down buttons and
    /// the clear and ok buttons. OpenSkillTool is the editable counterpart and draws from
    /// tempSkill.
    /// </summary>
    void OpenSkillView()
    {
        member_skill_point.enabled = false;

        foreach (KeyValuePair<string, DataBase._tagGuildSkill> item in DataBase.Instance.guildSkillList)
        {
            // Every connector pair is hidden first, and the next step lights only the pairs above
            // tiers that hold points. Find returns null for a key that has no pair, which the
            // check skips.
            if (root_guildskill_scroll.Find(item.Key + "_0") != null)
            {
                root_guildskill_scroll.Find(item.Key + "_0").Find("img").gameObject.SetActive(false);
                root_guildskill_scroll.Find(item.Key + "_1").Find("img").gameObject.SetActive(false);
            }

            if (SaveLoadManager.Instance.myGuildSkill.ContainsKey(item.Value.skillname))
            {
                root_guildskill_scroll.Find(item.Key).Find("img").GetComponent<UISprite>().spriteName = item.Value.skillname + "_on";
                // A key such as "defence_3" splits into "defence" and "3". When tier 3 holds
                // points, defence_2_0 and defence_2_1, the pair just above it, are lit.
                string[] temp = item.Key.Split('_');
                if (int.Parse(temp[1]) > 1)
                {
                    root_guildskill_scroll.Find(temp[0] + "_" + (int.Parse(temp[1]) - 1) + "_0").Find("img").gameObject.SetActive(true);
                    root_guildskill_scroll.Find(temp[0] + "_" + (int.Parse(temp[1]) - 1) + "_1").Find("img").gameObject.SetActive(true);
                }
            }
            else
            {
                root_guildskill_scroll.Find(item.Key).Find("img").GetComponent<UISprite>().spriteName = item.Value.skillname + "_off";
            }

            root_guildskill_scroll.Find(item.Key).Find("btn_up").gameObject.SetActive(false);
            root_guildskill_scroll.Find(item.Key).Find("btn_down").gameObject.SetActive(false);
        }

        member_skill_btn_clear.SetActive(false);
        member_skill_btn_ok.SetActive(false);
        popup_skilltool.SetActive(true);
    }

    /// <summary>
    /// Starts the counter at 0 and shows the current darksoul balance. Nothing is sent until
    /// Donation runs.
    /// </summary>
    void OpenDonation()
    {
        donationnum = 0;
        member_donation_count.value = "0";
        label_donation_mydarksoul.text = SaveLoadManager.Instance.GetProperty("darksoul").ToString();
        popup_donation.SetActive(true);
    }

    /// <summary>
    /// Reads the input text, steps by 1 or 10 according to the button name, then clamps the result
    /// to between 0 and the darksoul balance. For example, 5 with a balance of 12 and rightright
    /// gives 15, clamped to 12. A non-numeric input makes int.Parse throw before any step.
    /// </summary>
    void ClickCounting(GameObject g)
    {
        AudioManager.Instance.Play(8, false, "effect", 1, -1, false, 0f);

        donationnum = int.Parse(member_donation_count.value);

        switch (g.name)
        {
            case "leftleft":
                donationnum -= 10;
                break;

            case "left":
                donationnum--;
                break;

            case "right":
                donationnum++;
                break;

            case "rightright":
                donationnum += 10;
                break;
        }

        if (donationnum < 0)
            donationnum = 0;

        if (donationnum > SaveLoadManager.Instance.GetProperty("darksoul"))
            donationnum = SaveLoadManager.Instance.GetProperty("darksoul");

        member_donation_count.value = donationnum.ToString();
    }

    /// <summary>
    /// Checks run in order: a zero amount does nothing, no guild or level -1 shows a message, and a
    /// pending request blocks a second one. The success reply is "darksoul|guildexp|donationexp";
    /// for example, "88|1350|200" sets the balance to 88, guild exp to 1350 and this user's
    /// donation total to 200.
    /// </summary>
    IEnumerator Donation()
    {
        donationnum = int.Parse(member_donation_count.value);

        if (donationnum == 0)
            yield break;

        if (myGuildIndex == -1)
        {
            menuMng.OpenPopupWindow(Language.Instance.GetText(560));
            yield break;
        }

        if (myGuildLevel == -1)
        {
            menuMng.OpenPopupWindow(Language.Instance.GetText(560));
            yield break;
        }

        if (donation)
            yield break;

        donation = true;

        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("guildindex", myGuildIndex);
        form.AddField("darksoul", donationnum);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            donation = false;

            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("DONATE", 0);
                }
                else if (wwwtext == "nosoul")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(560));
                }
                else if (wwwtext == "noguild")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(815));
                }
                else
                {
                    SaveLoadManager.Instance.SetProperty("darksoul", int.Parse(wwwtext.Split('|')[0]));
                    myGuildExp = int.Parse(wwwtext.Split('|')[1]);
                    myDonationExp = int.Parse(wwwtext.Split('|')[2]);
                    myguild_label_guildexp.text = "(" + myGuildExp + " / " + DataBase.Instance.guildUpgradeList[myGuildLevel].nextexp + ")";
                    myguild_label_guildexp.MakePixelPerfect();

                    popup_donation.SetActive(false);

                    // The member lists are rebuilt locally with the new donation total; no member
                    // request is sent.
                    RefreshMyDonation();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("DONATE", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/donation.php", "guild_donation", sv));
    }

    /// <summary>
    /// Tab sprites for the non-member panel, in the order list, search, create.
    /// </summary>
    public GameObject[] notmenuOut;
    public GameObject root_not_list_subpanel;
    public GameObject root_search;
    public GameObject root_not_list;
    public GameObject root_not_make;
    public GameObject root_not_list_table;
    public GameObject root_search_table;

    public UISprite create_img_profile;
    public UILabel create_label_price;
    public UILabel create_label_level;
    public UILabel create_label_boogle;
    public UILabel create_label_join;
    public UIInput create_input_guildname;
    public UIInput create_input_guildmotto;
    public UIInput create_input_guildinfo;
    public UIInput askjoin_input_message;

    /// <summary>
    /// Tracks the non-member tab: 0 list, 1 search, 2 create. SelectJoinGuild reads it to decide
    /// which join-type dictionary to consult.
    /// </summary>
    int notState = 0;

    void ChangeNotMenu(GameObject g)
    {
        ChangeNotMenu(g.name);
    }

    /// <summary>
    /// The list and search tabs each start a fresh RandLoadGuild, and the create tab resets the
    /// chosen profile to 0.
    /// </summary>
    void ChangeNotMenu(string s)
    {
        notmenuOut[0].GetComponent<UISprite>().spriteName = "tab_guild_list_off";
        notmenuOut[1].GetComponent<UISprite>().spriteName = "tab_guild_search_off";
        notmenuOut[2].GetComponent<UISprite>().spriteName = "tab_guild_create_off";
        switch (s)
        {
            case "menu_list":
                StartCoroutine(RandLoadGuild("not"));
                notState = 0;
                notmenuOut[0].GetComponent<UISprite>().spriteName = "tab_guild_list_on";
                root_not_list.SetActive(true);
                root_search.SetActive(false);
                root_not_make.SetActive(false);
                label_smalltitle.text = Language.Instance.GetText(270);
                break;
            case "menu_search":
                StartCoroutine(RandLoadGuild("search"));
                notState = 1;
                notmenuOut[1].GetComponent<UISprite>().spriteName = "tab_guild_search_on";
                root_not_list.SetActive(false);
                root_search.SetActive(true);
                root_not_make.SetActive(false);
                label_smalltitle.text = Language.Instance.GetText(271);
                break;
            case "menu_create":
                notState = 2;
                notmenuOut[2].GetComponent<UISprite>().spriteName = "tab_guild_create_on";
                selectCreateProfile = 0;
                SetCreateProfileImg();
                root_not_list.SetActive(false);
                root_search.SetActive(false);
                root_not_make.SetActive(true);
                label_smalltitle.text = Language.Instance.GetText(272);
                break;
        }
    }

    void SetCreateProfileImg()
    {
        create_img_profile.spriteName = selectCreateProfile.ToString();
    }

    void GuildCreate_OpenProfile()
    {
        popup_profile.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rejects names that are empty, a single space, or made only of 1 to 20 spaces. It shows the
    /// same message text that CreateGuild shows for a "samename" reply. For example, "   " matches
    /// once the loop has built three spaces. Other whitespace, or more than 20 spaces, goes on to
    /// the server.
    /// </summary>
    void GuildCreate_Create()
    {
        string space = string.Empty;
        bool isspace = false;
        for (int i = 0; i < 20; i++)
        {
            space += " ";
            if (create_input_guildname.value == space)
            {
                isspace = true;
            }
        }

        if (isspace || CommonValue.isStringNull(create_input_guildname.value) || string.Equals(create_input_guildname.value, string.Empty) || string.Equals(create_input_guildname.value, " "))
        {
            menuMng.OpenPopupWindow(Language.Instance.GetText(777));
        }
        else
        {
            StartCoroutine("CreateGuild");
        }
    }

    /// <summary>
    /// Checks gold against the level-1 price locally and sends that price with the form. On success
    /// the reply is "guildindex|gold": the new index is saved, gold is updated, ChangeChanel_Guild
    /// receives the index, and the member panel opens while LoadMyGuild fills it.
    /// </summary>
    IEnumerator CreateGuild()
    {
        if (SaveLoadManager.Instance.GetProperty("gold") < DataBase.Instance.guildUpgradeList[1].price)
        {
            menuMng.OpenGoGold();
            yield break;
        }

        if (createGuild)
            yield break;

        createGuild = true;

        WWWForm form = new WWWForm();
        form.AddField("owneruid", DataBase.Instance.uid);
        form.AddField("guildname", create_input_guildname.value);
        form.AddField("guildmotto", create_input_guildmotto.value);
        form.AddField("guildinfo", create_input_guildinfo.value);
        form.AddField("levellimit", createlimit_level);
        form.AddField("booglelimit", createlimit_boogle);
        form.AddField("joinlimit", createlimit_join);
        form.AddField("profile", selectCreateProfile);
        form.AddField("gold", DataBase.Instance.guildUpgradeList[1].price);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            createGuild = false;

            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("GUILDCREATE", 0);
                }
                else if (wwwtext == "nomoney")
                {
                    menuMng.OpenGoGold();
                }
                else if (wwwtext == "samename")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(777));
                }
                else if (wwwtext == "alreadyowner")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(779));
                }
                else if (wwwtext == "alreadyjoin")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(780));
                }
                else
                {
                    myGuildIndex = int.Parse(wwwtext.Split('|')[0]);
                    SaveLoadManager.Instance.SetSaveData("guildindex", myGuildIndex.ToString());
                    myGuildProfile = selectToolProfile;
                    SaveLoadManager.Instance.SetProperty("gold", int.Parse(wwwtext.Split('|')[1]));
                    menuMng.RefreshMoney();

                    menuMng.OpenPopupInvoke(Language.Instance.GetText(778));
                    SaveLoadManager.Instance.client.ChangeChanel_Guild(myGuildIndex);
                    StartCoroutine("LoadMyGuild");
                    ChangeRootPanel("changeroot_mem");
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("GUILDCREATE", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/createGuild.php", "guild_createguild", sv));
    }

    /// <summary>
    /// Fills either the browse list ("not") or the search list ("search") from the same endpoint,
    /// with no form fields. Old rows are destroyed and the matching join-type dictionary is cleared
    /// before the request, so a join press can only find the types of rows that are currently
    /// shown.
    /// </summary>
    IEnumerator RandLoadGuild(string loadtype)
    {
        if (loadtype == "not")
        {
            foreach (Transform child in root_not_list_table.transform)
            {
                Destroy(child.gameObject);
            }
        }
        else if (loadtype == "search")
        {
            foreach (Transform child in root_search_table.transform)
            {
                Destroy(child.gameObject);
            }
        }

        // The search tab's rows are joined through searchGuildJoinType, as SelectJoinGuild reads them there.
        Dictionary<string, string> joinTypes = loadtype == "search" ? searchGuildJoinType : randGuildJoinType;
        joinTypes.Clear();

        label_loading.enabled = true;
        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            label_loading.enabled = false;

            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("GUILDRANDLOAD", 0);
                }
                else
                {
                    JArray ja = JArray.Parse(wwwtext);
                    int index = 0;
                    foreach (JObject item in ja)
                    {
                        // Each row object is named after its guildindex; SelectJoinGuild walks up
                        // from the join button to this object and parses that name. A guildindex
                        // repeated in one reply makes Dictionary.Add throw.
                        g = Instantiate(prefab_guildlist);
                        if (loadtype == "not")
                        {
                            g.transform.parent = root_not_list_table.transform;
                        }
                        else if (loadtype == "search")
                        {
                            g.transform.parent = root_search_table.transform;
                        }
                        g.transform.localScale = Vector3.one;
                        g.transform.localPosition = new Vector3(0, index * -100, 0);
                        g.name = item["guildindex"].ToString();

                        joinTypes.Add(item["guildindex"].ToString(), item["jointype"].ToString());

                        g.transform.Find("guild_list").Find("label_guildname").GetComponent<UILabel>().text = item["guildname"].ToString();
                        g.transform.Find("guild_list").Find("label_guildlevel").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + item["level"].ToString();
                        // Member count is shown against the supply for that guild's level, read
                        // from the local guildUpgradeList.
                        g.transform.Find("guild_list").Find("label_supply").GetComponent<UILabel>().text = item["supply"].ToString() + " / " + DataBase.Instance.guildUpgradeList[int.Parse(item["level"].ToString())].supply;
                        g.transform.Find("guild_list").Find("label_bugle").GetComponent<UILabel>().text = item["userbugle"].ToString();
                        g.transform.Find("guild_list").Find("img_profile").GetComponent<UISprite>().spriteName = item["profile"].ToString();
                        // For jointype 2 the expanded panel's join button is hidden, so those
                        // guilds cannot be joined from the row; types 0 and 1 keep the button.
                        switch (int.Parse(item["jointype"].ToString()))
                        {
                            case 0:
                                g.transform.Find("guild_list").Find("btn_join").Find("label_join").GetComponent<UILabel>().text = Language.Instance.GetText(744);
                                break;
                            case 1:
                                g.transform.Find("guild_list").Find("btn_join").Find("label_join").GetComponent<UILabel>().text = Language.Instance.GetText(745);
                                break;
                            case 2:
                                g.transform.Find("guild_list").Find("btn_join").Find("label_join").GetComponent<UILabel>().text = Language.Instance.GetText(746);
                                g.transform.Find("Tween").Find("guild_list_info").Find("btn_join").gameObject.SetActive(false);
                                break;
                        }
                        // The button sends SelectJoinGuild to this component and passes the button
                        // object.
                        g.transform.Find("Tween").Find("guild_list_info").Find("btn_join").GetComponent<UIButtonMessage>().target = gameObject;
                        g.transform.Find("Tween").Find("guild_list_info").Find("btn_join").GetComponent<UIButtonMessage>().functionName = "SelectJoinGuild";

                        g.transform.Find("guild_list").Find("label_grade").GetComponent<UILabel>().text = item["rank"].ToString();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_owner").GetComponent<UILabel>().text = "[6DD0F7]" + Language.Instance.GetText(747) + "[-][FFFFFF] " + item["ownernick"].ToString() + "[-]";
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_owner").GetComponent<UILabel>().MakePixelPerfect();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildbugle").GetComponent<UILabel>().text = "[6DD0F7]" + Language.Instance.GetText(749) + "[-] [FFFF00]" + item["userbugle"].ToString() + "[-]";
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildbugle").GetComponent<UILabel>().MakePixelPerfect();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildscale").GetComponent<UILabel>().text = "[6DD0F7]" + Language.Instance.GetText(748) + "[-] [FFFF00]" + item["supply"].ToString() + " / " + DataBase.Instance.guildUpgradeList[int.Parse(item["level"].ToString())].supply + "[-]";
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildscale").GetComponent<UILabel>().MakePixelPerfect();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildinfo").GetComponent<UILabel>().text = item["guildinfo"].ToString();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildmotto").GetComponent<UILabel>().text = item["motto"].ToString();
                        SetTerms(int.Parse(item["jointype"].ToString()), int.Parse(item["levellimit"].ToString()), int.Parse(item["buglelimit"].ToString()), g.transform.Find("Tween").Find("guild_list_info").Find("label_guildterms").GetComponent<UILabel>());
                        index++;
                    }

                    if (loadtype == "not")
                    {
                        // Reposition lays the table out from the rows just added.
                        root_not_list_table.GetComponent<UITable>().Reposition();
                        root_not_list_subpanel.GetComponent<UIScrollView>().InvokeReset();
                    }
                    else if (loadtype == "search")
                    {
                        root_search_table.GetComponent<UITable>().Reposition();
                        root_searchlist.GetComponent<UIScrollView>().InvokeReset();
                    }
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("GUILDRANDLOAD", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(null, "GUILD/randLoadGuild.php", "guild_randloadguild", sv));
    }

    /// <summary>
    /// Same stepping rule as GuildTool_LevelCur, applied to the create tab's level limit.
    /// </summary>
    void GuildCreate_LevelCur(GameObject g)
    {
        if (g.name == "btn_left")
        {
            createlimit_level -= 5;
            if (createlimit_level < 0)
            {
                createlimit_level = 0;
            }
        }

        if (g.name == "btn_right")
        {
            createlimit_level += 5;
            if (createlimit_level > int.Parse(DataBase.Instance.gamedataList["maxplayerlevel"]))
            {
                createlimit_level = int.Parse(DataBase.Instance.gamedataList["maxplayerlevel"]);
            }
        }

        create_label_level.text = createlimit_level.ToString();
        create_label_level.MakePixelPerfect();
    }

    /// <summary>
    /// Steps the create tab's bugle limit by 20, with a floor of 0 and no ceiling.
    /// </summary>
    void GuildCreate_BoogleCur(GameObject g)
    {
        if (g.name == "btn_left")
        {
            createlimit_boogle -= 20;
            if (createlimit_boogle < 0)
            {
                createlimit_boogle = 0;
            }
        }

        if (g.name == "btn_right")
        {
            createlimit_boogle += 20;
        }

        create_label_boogle.text = createlimit_boogle.ToString();
        create_label_boogle.MakePixelPerfect();
    }

    /// <summary>
    /// Cycles the create tab's join type 0, 1, 2 with wrap-around, then shows its text on one line.
    /// </summary>
    void GuildCreate_JoinCur(GameObject g)
    {
        if (g.name == "btn_left")
        {
            createlimit_join--;
            if (createlimit_join < 0)
            {
                createlimit_join = 2;
            }
        }

        if (g.name == "btn_right")
        {
            createlimit_join++;
            if (createlimit_join > 2)
            {
                createlimit_join = 0;
            }
        }

        switch (createlimit_join)
        {
            case 0:
                create_label_join.text = Language.Instance.GetText(744).Replace("\n", " ");
                break;
            case 1:
                create_label_join.text = Language.Instance.GetText(745).Replace("\n", " ");
                break;
            case 2:
                create_label_join.text = Language.Instance.GetText(746).Replace("\n", " ");
                break;
        }
        create_label_join.MakePixelPerfect();
    }

    /// <summary>
    /// The clicked button sits at row/Tween/guild_list_info/btn_join, so three parent steps reach
    /// the row whose name is the guildindex. Join type "0" joins at once, and "1" opens the message
    /// popup that leads to JoinAskGuild; any other type does nothing. A player whose rootstate is
    /// not "not" gets only a message.
    /// </summary>
    void SelectJoinGuild(GameObject g)
    {
        if (rootstate == "not")
        {
            if (notState == 0)
            {
                // An index missing from the dictionary throws KeyNotFoundException.
                selectJoinGuild = int.Parse(g.transform.parent.parent.parent.name);
                switch (randGuildJoinType[selectJoinGuild.ToString()])
                {
                    case "0":
                        StartCoroutine("JoinGuild");
                        break;
                    case "1":
                        popup_askguild.SetActive(true);
                        break;
                }
            }
            if (notState == 1)
            {
                selectJoinGuild = int.Parse(g.transform.parent.parent.parent.name);
                switch (searchGuildJoinType[selectJoinGuild.ToString()])
                {
                    case "0":
                        StartCoroutine("JoinGuild");
                        break;
                    case "1":
                        popup_askguild.SetActive(true);
                        break;
                }
            }
        }
        else
        {
            menuMng.OpenPopupWindow(Language.Instance.GetText(780));
        }
    }

    /// <summary>
    /// Send button of the ask popup.
    /// </summary>
    void OpenAskJoinMessage()
    {
        StartCoroutine("JoinAskGuild");
    }

    /// <summary>
    /// Sends the message along with selectJoinGuild, and the popup closes whatever the reply. On
    /// success the same guild index and message are also passed to Notice_Join on
    /// SaveLoadManager.Instance.client. The "notlevel" and "notbugle" replies share one message.
    /// </summary>
    IEnumerator JoinAskGuild()
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("message", askjoin_input_message.value);
        form.AddField("guildindex", selectJoinGuild);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            popup_askguild.SetActive(false);

            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("ASKGUILDJOIN", 0);
                }
                else if (wwwtext == "memberfull")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(796));
                }
                else if (wwwtext == "notlevel")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(795));
                }
                else if (wwwtext == "notbugle")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(795));
                }
                else if (wwwtext == "already")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(804));
                }
                else
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(803));
                    SaveLoadManager.Instance.client.Notice_Join(selectJoinGuild, askjoin_input_message.value);
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("ASKGUILDJOIN", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/askJoin.php", "guild_askjoin", sv));
    }

    /// <summary>
    /// On success the reply body is the guild's profile number. The browse rows are cleared, the
    /// index is saved, the member panel opens while LoadMyGuild loads, and ChangeChanel_Guild
    /// receives the new index.
    /// </summary>
    IEnumerator JoinGuild()
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("guildindex", selectJoinGuild);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("GUILDJOIN", 0);
                }
                else if (wwwtext == "memberfull")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(796));
                }
                else if (wwwtext == "notlevel")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(795));
                }
                else if (wwwtext == "notbugle")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(795));
                }
                else if (wwwtext == "alreadyguild")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(798));
                }
                else
                {
                    foreach (Transform child in root_not_list_table.transform)
                    {
                        Destroy(child.gameObject);
                    }

                    menuMng.OpenPopupInvoke(Language.Instance.GetText(797));
                    myGuildIndex = selectJoinGuild;
                    SaveLoadManager.Instance.SetSaveData("guildindex", myGuildIndex.ToString());
                    myGuildProfile = int.Parse(wwwtext);
                    StartCoroutine("LoadMyGuild");
                    ChangeRootPanel("changeroot_mem");
                    SaveLoadManager.Instance.client.ChangeChanel_Guild(myGuildIndex);
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("GUILDJOIN", 1);
            }
        };

        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/joinGuild.php", "guild_joinguild", sv));
    }

    /// <summary>
    /// Searches by minimum level and bugle values. It builds rows into the search table the same
    /// way RandLoadGuild does and refills searchGuildJoinType.
    /// </summary>
    IEnumerator SearchGuild_Terms()
    {
        foreach (Transform child in root_search_table.transform)
        {
            Destroy(child.gameObject);
        }

        searchGuildJoinType.Clear();
        WWWForm form = new WWWForm();
        form.AddField("level", search_level);
        form.AddField("boogle", search_boogle);

        label_loading.enabled = true;

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            label_loading.enabled = false;

            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("SEARCHGUILDTERM", 0);
                }
                else
                {
                    JArray ja = JArray.Parse(wwwtext);
                    int index = 0;
                    foreach (JObject item in ja)
                    {
                        searchGuildJoinType.Add(item["guildindex"].ToString(), item["jointype"].ToString());

                        g = Instantiate(prefab_guildlist);
                        g.transform.parent = root_search_table.transform;
                        g.transform.localScale = Vector3.one;
                        g.transform.localPosition = new Vector3(0, index * -100, 0);
                        g.name = item["guildindex"].ToString();

                        g.transform.Find("guild_list").Find("label_guildname").GetComponent<UILabel>().text = item["guildname"].ToString();
                        g.transform.Find("guild_list").Find("label_guildlevel").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + item["level"].ToString();
                        g.transform.Find("guild_list").Find("label_supply").GetComponent<UILabel>().text = item["supply"].ToString() + " / " + DataBase.Instance.guildUpgradeList[int.Parse(item["level"].ToString())].supply;
                        g.transform.Find("guild_list").Find("label_bugle").GetComponent<UILabel>().text = item["userbugle"].ToString();
                        g.transform.Find("guild_list").Find("img_profile").GetComponent<UISprite>().spriteName = item["profile"].ToString();
                        switch (int.Parse(item["jointype"].ToString()))
                        {
                            case 0:
                                g.transform.Find("guild_list").Find("btn_join").Find("label_join").GetComponent<UILabel>().text = Language.Instance.GetText(744);
                                break;
                            case 1:
                                g.transform.Find("guild_list").Find("btn_join").Find("label_join").GetComponent<UILabel>().text = Language.Instance.GetText(745);
                                break;
                            case 2:
                                g.transform.Find("guild_list").Find("btn_join").Find("label_join").GetComponent<UILabel>().text = Language.Instance.GetText(746);
                                g.transform.Find("Tween").Find("guild_list_info").Find("btn_join").gameObject.SetActive(false);
                                break;
                        }
                        g.transform.Find("Tween").Find("guild_list_info").Find("btn_join").GetComponent<UIButtonMessage>().target = gameObject;
                        g.transform.Find("Tween").Find("guild_list_info").Find("btn_join").GetComponent<UIButtonMessage>().functionName = "SelectJoinGuild";

                        g.transform.Find("guild_list").Find("label_grade").GetComponent<UILabel>().text = item["rank"].ToString();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_owner").GetComponent<UILabel>().text = Language.Instance.GetText(747) + " " + item["ownernick"].ToString();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_owner").GetComponent<UILabel>().MakePixelPerfect();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildbugle").GetComponent<UILabel>().text = Language.Instance.GetText(749) + " " + item["userbugle"].ToString();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildscale").GetComponent<UILabel>().text = Language.Instance.GetText(748) + " " + item["supply"].ToString() + " / " + DataBase.Instance.guildUpgradeList[int.Parse(item["level"].ToString())].supply;
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildinfo").GetComponent<UILabel>().text = item["guildinfo"].ToString();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildmotto").GetComponent<UILabel>().text = item["motto"].ToString();
                        SetTerms(int.Parse(item["jointype"].ToString()), int.Parse(item["levellimit"].ToString()), int.Parse(item["buglelimit"].ToString()), g.transform.Find("Tween").Find("guild_list_info").Find("label_guildterms").GetComponent<UILabel>());
                        index++;
                    }

                    root_search_table.GetComponent<UITable>().Reposition();
                    root_searchlist.GetComponent<UIScrollView>().InvokeReset();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("SEARCHGUILDTERM", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/searchGuild_Term.php", "guild_searchguildterm", sv));
    }

    /// <summary>
    /// Searches by the guild name typed in input_search_id. Rows and join types are built as in
    /// SearchGuild_Terms.
    /// </summary>
    IEnumerator SearchGuild_ID()
    {
        foreach (Transform child in root_search_table.transform)
        {
            Destroy(child.gameObject);
        }

        searchGuildJoinType.Clear();
        WWWForm form = new WWWForm();
        form.AddField("guildname", input_search_id.value);

        label_loading.enabled = true;
        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            label_loading.enabled = false;

            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("SEARCHGUILDID", 0);
                }
                else
                {
                    JArray ja = JArray.Parse(wwwtext);
                    int index = 0;
                    foreach (JObject item in ja)
                    {
                        searchGuildJoinType.Add(item["guildindex"].ToString(), item["jointype"].ToString());

                        g = Instantiate(prefab_guildlist);
                        g.transform.parent = root_search_table.transform;
                        g.transform.localScale = Vector3.one;
                        g.transform.localPosition = new Vector3(0, index * -100, 0);
                        g.name = item["guildindex"].ToString();

                        g.transform.Find("guild_list").Find("label_guildname").GetComponent<UILabel>().text = item["guildname"].ToString();
                        g.transform.Find("guild_list").Find("label_guildlevel").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + item["level"].ToString();
                        g.transform.Find("guild_list").Find("label_supply").GetComponent<UILabel>().text = item["supply"].ToString() + " / " + DataBase.Instance.guildUpgradeList[int.Parse(item["level"].ToString())].supply;
                        g.transform.Find("guild_list").Find("label_bugle").GetComponent<UILabel>().text = item["userbugle"].ToString();
                        g.transform.Find("guild_list").Find("img_profile").GetComponent<UISprite>().spriteName = item["profile"].ToString();
                        switch (int.Parse(item["jointype"].ToString()))
                        {
                            case 0:
                                g.transform.Find("guild_list").Find("btn_join").Find("label_join").GetComponent<UILabel>().text = Language.Instance.GetText(744);
                                break;
                            case 1:
                                g.transform.Find("guild_list").Find("btn_join").Find("label_join").GetComponent<UILabel>().text = Language.Instance.GetText(745);
                                break;
                            case 2:
                                g.transform.Find("guild_list").Find("btn_join").Find("label_join").GetComponent<UILabel>().text = Language.Instance.GetText(746);
                                g.transform.Find("Tween").Find("guild_list_info").Find("btn_join").gameObject.SetActive(false);
                                break;
                        }
                        g.transform.Find("Tween").Find("guild_list_info").Find("btn_join").GetComponent<UIButtonMessage>().target = gameObject;
                        g.transform.Find("Tween").Find("guild_list_info").Find("btn_join").GetComponent<UIButtonMessage>().functionName = "SelectJoinGuild";

                        g.transform.Find("guild_list").Find("label_grade").GetComponent<UILabel>().text = item["rank"].ToString();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_owner").GetComponent<UILabel>().text = Language.Instance.GetText(747) + " " + item["ownernick"].ToString();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_owner").GetComponent<UILabel>().MakePixelPerfect();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildbugle").GetComponent<UILabel>().text = Language.Instance.GetText(749) + " " + item["userbugle"].ToString();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildscale").GetComponent<UILabel>().text = Language.Instance.GetText(748) + " " + item["supply"].ToString() + " / " + DataBase.Instance.guildUpgradeList[int.Parse(item["level"].ToString())].supply;
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildinfo").GetComponent<UILabel>().text = item["guildinfo"].ToString();
                        g.transform.Find("Tween").Find("guild_list_info").Find("label_guildmotto").GetComponent<UILabel>().text = item["motto"].ToString();
                        SetTerms(int.Parse(item["jointype"].ToString()), int.Parse(item["levellimit"].ToString()), int.Parse(item["buglelimit"].ToString()), g.transform.Find("Tween").Find("guild_list_info").Find("label_guildterms").GetComponent<UILabel>());
                        index++;
                    }

                    root_search_table.GetComponent<UITable>().Reposition();
                    root_searchlist.GetComponent<UIScrollView>().InvokeReset();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("SEARCHGUILDID", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/searchGuild_ID.php", "guild_searchguildid", sv));
    }

    /// <summary>
    /// In-flight flag for CreateGuild, cleared at the start of its callback.
    /// </summary>
    bool createGuild = false;
    /// <summary>
    /// Profile picked for a new guild; the create tab resets it to 0 each time it opens.
    /// </summary>
    int selectCreateProfile = 0;
    int createlimit_level = 0;
    int createlimit_boogle = 0;
    int createlimit_join = 0;       //0 모두가입 1즉시가입 2가입승인제

    public GameObject root_searchlist;
    public UILabel label_search_level;
    public UILabel label_search_boogle;
    public UIInput input_search_id;

    /// <summary>
    /// Criteria posted by SearchGuild_Terms. Init resets both to 0.
    /// </summary>
    int search_level = 0;
    int search_boogle = 0;

    /// <summary>
    /// Steps the search level by 5 within 0 and maxplayerlevel, the same rule as the other level
    /// pickers.
    /// </summary>
    void GuildSearch_LevelCur(GameObject g)
    {
        if (g.name == "btn_left")
        {
            search_level -= 5;
            if (search_level < 0)
            {
                search_level = 0;
            }
        }

        if (g.name == "btn_right")
        {
            search_level += 5;
            if (search_level > int.Parse(DataBase.Instance.gamedataList["maxplayerlevel"]))
            {
                search_level = int.Parse(DataBase.Instance.gamedataList["maxplayerlevel"]);
            }
        }

        label_search_level.text = search_level.ToString();
        label_search_level.MakePixelPerfect();
    }

    /// <summary>
    /// Steps the search bugle value by 20, with a floor of 0 and no ceiling.
    /// </summary>
    void GuildSearch_BoogleCur(GameObject g)
    {
        if (g.name == "btn_left")
        {
            search_boogle -= 20;
            if (search_boogle < 0)
            {
                search_boogle = 0;
            }
        }

        if (g.name == "btn_right")
        {
            search_boogle += 20;
        }

        label_search_boogle.text = search_boogle.ToString();
        label_search_boogle.MakePixelPerfect();
    }

    /// <summary>
    /// Pending edits from the grade popup, mapping user id to new grade code. An entry is created
    /// on a member's first arrow press, and ChangeMemberGrade sends every entry, including ones
    /// pressed back to their starting value.
    /// </summary>
    Dictionary<string, int> gradeChangeList = new Dictionary<string, int>();
    /// <summary>
    /// Ids ticked in the kick popup; SelectMemberOut adds or removes them.
    /// </summary>
    List<string> deleteMemberList = new List<string>();

    /// <summary>
    /// Lists every member except those in member_owner, with rows starting from slot 0 of
    /// memgradeIndex. Pending edits from an earlier open are cleared first.
    /// </summary>
    void GuildTool_OpenMemberGrade()
    {
        gradeChangeList.Clear();
        popup_membergrade.gameObject.SetActive(true);

        foreach (Transform child in tool_grade_list.transform)
        {
            Destroy(child.gameObject);
        }

        memgradeIndex = 0;
        foreach (KeyValuePair<string, tagGuildMember> item in member_cowner)
        {
            GuildTool_CreateMemberGrade(item.Value);
        }
        foreach (KeyValuePair<string, tagGuildMember> item in member_elite)
        {
            GuildTool_CreateMemberGrade(item.Value);
        }
        foreach (KeyValuePair<string, tagGuildMember> item in member_normal)
        {
            GuildTool_CreateMemberGrade(item.Value);
        }
        foreach (KeyValuePair<string, tagGuildMember> item in member_newbi)
        {
            GuildTool_CreateMemberGrade(item.Value);
        }
    }

    /// <summary>
    /// Lists every member except those in member_owner for the kick popup. Earlier ticks are
    /// cleared first.
    /// </summary>
    void GuildTool_OpenMemberOut()
    {
        deleteMemberList.Clear();
        popup_memberout.gameObject.SetActive(true);

        foreach (Transform child in tool_out_list.transform)
        {
            Destroy(child.gameObject);
        }

        memgradeIndex = 0;
        foreach (KeyValuePair<string, tagGuildMember> item in member_cowner)
        {
            GuildTool_CreateMemberOut(item.Value);
        }
        foreach (KeyValuePair<string, tagGuildMember> item in member_elite)
        {
            GuildTool_CreateMemberOut(item.Value);
        }
        foreach (KeyValuePair<string, tagGuildMember> item in member_normal)
        {
            GuildTool_CreateMemberOut(item.Value);
        }
        foreach (KeyValuePair<string, tagGuildMember> item in member_newbi)
        {
            GuildTool_CreateMemberOut(item.Value);
        }
    }

    /// <summary>
    /// Row slot shared by the grade and kick popups. Each opener resets it, and rows then sit 60
    /// units apart.
    /// </summary>
    int memgradeIndex = 0;
    /// <summary>
    /// Rows for grade 0 get no arrows. Other rows send MemGradeCur with the arrow object, which
    /// reads the member id from the row name set below.
    /// </summary>
    void GuildTool_CreateMemberGrade(tagGuildMember mem)
    {
        g = Instantiate(prefab_tool_memgrade);
        g.transform.parent = tool_grade_list.transform;
        g.transform.localPosition = new Vector3(0, memgradeIndex * -60, 0);
        g.transform.localScale = Vector3.one;

        g.transform.Find("label_nick").GetComponent<UILabel>().text = mem.nick;
        g.transform.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + mem.level;
        g.transform.Find("label_grade").GetComponent<UILabel>().text = GetGradeString(mem.grade);
        if (mem.grade == 0)
        {
            g.transform.Find("btn_left").gameObject.SetActive(false);
            g.transform.Find("btn_right").gameObject.SetActive(false);
        }
        else
        {
            g.transform.Find("btn_left").GetComponent<UIButtonMessage>().target = gameObject;
            g.transform.Find("btn_left").GetComponent<UIButtonMessage>().functionName = "MemGradeCur";
            g.transform.Find("btn_right").GetComponent<UIButtonMessage>().target = gameObject;
            g.transform.Find("btn_right").GetComponent<UIButtonMessage>().functionName = "MemGradeCur";
        }

        g.name = mem.id;
        memgradeIndex++;
    }

    int selectMemGrade;
    string selectMemGradeID;
    /// <summary>
    /// btn_left steps 1 → 10 → 20 → 100 and btn_right steps the reverse; a press at either end
    /// (left at 100, right at 1) leaves the grade unchanged. The first press copies the member's
    /// current grade into gradeChangeList, using 100 if the id is not found, and later presses
    /// continue from the stored value. For example, an elite (10) pressed left twice becomes 20,
    /// then 100.
    /// </summary>
    void MemGradeCur(GameObject g)
    {
        selectMemGrade = 100;
        selectMemGradeID = g.transform.parent.name;
        if (!gradeChangeList.ContainsKey(g.transform.parent.name))
        {
            if (member_cowner.ContainsKey(selectMemGradeID) == true)
            {
                selectMemGrade = member_cowner[selectMemGradeID].grade;
            }
            else if (member_elite.ContainsKey(selectMemGradeID) == true)
            {
                selectMemGrade = member_elite[selectMemGradeID].grade;
            }
            else if (member_normal.ContainsKey(selectMemGradeID) == true)
            {
                selectMemGrade = member_normal[selectMemGradeID].grade;
            }
            else if (member_newbi.ContainsKey(selectMemGradeID) == true)
            {
                selectMemGrade = member_newbi[selectMemGradeID].grade;
            }
            gradeChangeList.Add(selectMemGradeID, selectMemGrade);
        }
        selectMemGrade = gradeChangeList[selectMemGradeID];

        if (g.name == "btn_left")
        {
            switch (selectMemGrade)
            {
                case 1:
                    selectMemGrade = 10;
                    break;

                case 10:
                    selectMemGrade = 20;
                    break;

                case 20:
                    selectMemGrade = 100;
                    break;
            }
        }

        if (g.name == "btn_right")
        {
            switch (selectMemGrade)
            {
                case 100:
                    selectMemGrade = 20;
                    break;

                case 20:
                    selectMemGrade = 10;
                    break;

                case 10:
                    selectMemGrade = 1;
                    break;
            }
        }

        g.transform.parent.Find("label_grade").GetComponent<UILabel>().text = GetGradeString(selectMemGrade);
        gradeChangeList[selectMemGradeID] = selectMemGrade;
    }

    /// <summary>
    /// Ids in member_owner get no tick box. Other rows send SelectMemberOut with the box object,
    /// whose parent row name is the member id.
    /// </summary>
    void GuildTool_CreateMemberOut(tagGuildMember mem)
    {
        g = Instantiate(prefab_tool_memout);
        g.transform.parent = tool_out_list.transform;
        g.transform.localPosition = new Vector3(0, memgradeIndex * -60, 0);
        g.transform.localScale = Vector3.one;

        g.transform.Find("label_nick").GetComponent<UILabel>().text = mem.nick;
        g.transform.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + mem.level;
        g.transform.Find("label_grade").GetComponent<UILabel>().text = GetGradeString(mem.grade);
        if (member_owner.ContainsKey(mem.id))
        {
            g.transform.Find("back_check").gameObject.SetActive(false);
            g.transform.Find("icon_check").gameObject.SetActive(false);
        }
        else
        {
            g.transform.Find("back_check").GetComponent<UIButtonMessage>().target = gameObject;
            g.transform.Find("back_check").GetComponent<UIButtonMessage>().functionName = "SelectMemberOut";
            g.transform.Find("icon_check").gameObject.SetActive(false);
        }

        g.name = mem.id;
        memgradeIndex++;
    }

    /// <summary>
    /// Toggles the member in deleteMemberList and shows or hides its tick to match.
    /// </summary>
    void SelectMemberOut(GameObject g)
    {
        str = g.transform.parent.name;
        if (deleteMemberList.Contains(str))
        {
            g.transform.parent.Find("icon_check").gameObject.SetActive(false);
            deleteMemberList.Remove(str);
        }
        else
        {
            g.transform.parent.Find("icon_check").gameObject.SetActive(true);
            deleteMemberList.Add(str);
        }
    }

    /// <summary>
    /// Holds the id last toggled in SelectMemberOut. ChangeMemberGrade and RealChangeMemberOut
    /// declare their own local str.
    /// </summary>
    string str = string.Empty;
    /// <summary>
    /// Working copy used while a member moves between grade dictionaries.
    /// </summary>
    tagGuildMember tempChangeMember;
    /// <summary>
    /// Sends every pending edit as "id_grade|", for example "u1_10|u2_100|". After success each id
    /// is removed from whichever of the four non-owner dictionaries holds it, given the new grade,
    /// and added to the dictionary for that grade. An entry whose code is outside 1, 10, 20 and 100
    /// is removed and not re-added.
    /// </summary>
    IEnumerator ChangeMemberGrade()
    {
        string str = string.Empty;
        foreach (KeyValuePair<string, int> item in gradeChangeList)
        {
            str += item.Key + "_" + item.Value + "|";
        }

        WWWForm form = new WWWForm();
        form.AddField("changestr", str);
        form.AddField("guildindex", myGuildIndex);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("GUILDMEMGRADE", 0);
                }
                else if (wwwtext == "nounder")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(711));
                }
                else
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(790));

                    bool isfind = false;
                    foreach (KeyValuePair<string, int> item in gradeChangeList)
                    {
                        isfind = false;
                        if (member_cowner.ContainsKey(item.Key))
                        {
                            isfind = true;
                            tempChangeMember = member_cowner[item.Key];
                            tempChangeMember.grade = item.Value;
                            member_cowner.Remove(item.Key);
                        }
                        if (member_elite.ContainsKey(item.Key))
                        {
                            isfind = true;
                            tempChangeMember = member_elite[item.Key];
                            tempChangeMember.grade = item.Value;
                            member_elite.Remove(item.Key);
                        }
                        if (member_normal.ContainsKey(item.Key))
                        {
                            isfind = true;
                            tempChangeMember = member_normal[item.Key];
                            tempChangeMember.grade = item.Value;
                            member_normal.Remove(item.Key);
                        }
                        if (member_newbi.ContainsKey(item.Key))
                        {
                            isfind = true;
                            tempChangeMember = member_newbi[item.Key];
                            tempChangeMember.grade = item.Value;
                            member_newbi.Remove(item.Key);
                        }

                        if (isfind)
                        {
                            switch (item.Value)
                            {
                                case 100:
                                    if (!member_newbi.ContainsKey(item.Key))
                                    {
                                        member_newbi.Add(item.Key, tempChangeMember);
                                    }
                                    break;
                                case 20:
                                    if (!member_normal.ContainsKey(item.Key))
                                    {
                                        member_normal.Add(item.Key, tempChangeMember);
                                    }
                                    break;
                                case 10:
                                    if (!member_elite.ContainsKey(item.Key))
                                    {
                                        member_elite.Add(item.Key, tempChangeMember);
                                    }
                                    break;
                                case 1:
                                    if (!member_cowner.ContainsKey(item.Key))
                                    {
                                        member_cowner.Add(item.Key, tempChangeMember);
                                    }
                                    break;
                            }
                        }
                    }
                    popup_membergrade.SetActive(false);
                    RefreshMemberList();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("GUILDMEMGRADE", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/changeMemberGrade.php", "guild_changememgrade", sv));
    }

    /// <summary>
    /// Opens a confirm popup and passes this object and the name StartMemberOut as its confirm
    /// action.
    /// </summary>
    void ChangeMemberOut()
    {
        menuMng.OpenPopupWindow(Language.Instance.GetText(791), gameObject, "StartMemberOut");
    }

    void StartMemberOut()
    {
        StartCoroutine("RealChangeMemberOut");
    }

    /// <summary>
    /// Sends the ticked ids as "id1|id2|". On success it removes them from the four non-owner
    /// dictionaries, passes the same string to Notice_OutMember, and rebuilds the lists and counts
    /// locally.
    /// </summary>
    IEnumerator RealChangeMemberOut()
    {
        string str = string.Empty;
        for (int i = 0; i < deleteMemberList.Count; i++)
        {
            str += deleteMemberList[i] + "|";
        }

        WWWForm form = new WWWForm();
        form.AddField("deletestr", str);
        form.AddField("guildindex", myGuildIndex);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("GUILDMEMOUT", 0);
                }
                else
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(792));

                    for (int i = 0; i < deleteMemberList.Count; i++)
                    {
                        if (member_cowner.ContainsKey(deleteMemberList[i]))
                        {
                            member_cowner.Remove(deleteMemberList[i]);
                        }
                        if (member_elite.ContainsKey(deleteMemberList[i]))
                        {
                            member_elite.Remove(deleteMemberList[i]);
                        }
                        if (member_normal.ContainsKey(deleteMemberList[i]))
                        {
                            member_normal.Remove(deleteMemberList[i]);
                        }
                        if (member_newbi.ContainsKey(deleteMemberList[i]))
                        {
                            member_newbi.Remove(deleteMemberList[i]);
                        }
                    }
                    SaveLoadManager.Instance.client.Notice_OutMember(str);
                    popup_memberout.SetActive(false);
                    RefreshMemberList();
                    RefreshMyGuild();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("GUILDMEMOUT", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/outMember.php", "guild_outmember", sv));
    }

    /// <summary>
    /// Local checks run in order: at guild_maxlevel nothing is sent, gold must cover the next
    /// level's price, and guild exp must reach the current level's nextexp. The success reply is
    /// "level|gold|exp"; for example, "4|1200|0" sets level 4, gold 1200 and exp 0, and
    /// menuMng.StartGuildOpen then receives the new level.
    /// </summary>
    IEnumerator GuildUpgrade()
    {
        if (myGuildLevel == int.Parse(DataBase.Instance.gamedataList["guild_maxlevel"]))
        {
            // 최고 레벨에 도달하여 더 이상 업그레이드가 불가능합니다.
            menuMng.OpenPopupWindow(Language.Instance.GetText(116));
            yield break;
        }

        if (SaveLoadManager.Instance.GetProperty("gold") < DataBase.Instance.guildUpgradeList[myGuildLevel + 1].price)
        {
            menuMng.OpenGoGold();
            yield break;
        }

        if (myGuildExp < DataBase.Instance.guildUpgradeList[myGuildLevel].nextexp)
        {
            menuMng.OpenPopupWindow(Language.Instance.GetText(849));
            yield break;
        }

        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("guildindex", myGuildIndex);
        form.AddField("gold", DataBase.Instance.guildUpgradeList[myGuildLevel + 1].price);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("GUILDUPGRADE", 0);
                }
                else if (wwwtext == "nomoney")
                {
                    menuMng.OpenGoGold();
                }
                else if (wwwtext == "guildmax")
                {
                    // 최고 레벨에 도달하여 더 이상 업그레이드가 불가능합니다.
                    menuMng.OpenPopupWindow(Language.Instance.GetText(116));
                }
                else if (wwwtext == "noexp")
                {
                    // 길드 경험치가 부족합니다
                    menuMng.OpenPopupWindow(Language.Instance.GetText(849));
                }
                else
                {
                    menuMng.OpenPopupInvoke(Language.Instance.GetText(793));
                    myGuildLevel = int.Parse(wwwtext.Split('|')[0]);
                    myGuildExp = int.Parse(wwwtext.Split('|')[2]);
                    SaveLoadManager.Instance.SetProperty("gold", int.Parse(wwwtext.Split('|')[1]));
                    menuMng.RefreshMoney();
                    menuMng.StartGuildOpen(myGuildLevel);
                    RefreshMyGuild();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("GUILDUPGRADE", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/upgradeGuild.php", "guild_guildupgrade", sv));
    }

    /// <summary>
    /// Last highlighted profile frame, so the next pick can reset it.
    /// </summary>
    GameObject beforeSelectProfile;
    /// <summary>
    /// Highlights the picked frame and clears the previous one. The object name is parsed as the
    /// profile number and stored for the create tab or the tool tab, depending on rootstate.
    /// Nothing on the tab changes until OKProfile.
    /// </summary>
    void SelectGuildProfile(GameObject g)
    {
        if (beforeSelectProfile != null)
        {
            beforeSelectProfile.GetComponent<UISprite>().spriteName = "back_select1";
        }
        g.GetComponent<UISprite>().spriteName = "back_select0";

        beforeSelectProfile = g;

        if (rootstate == "not")
        {
            selectCreateProfile = int.Parse(g.name);
        }
        else
        {
            selectToolProfile = int.Parse(g.name);
        }
    }

    /// <summary>
    /// Copies the pending pick to the create or tool tab's profile sprite, depending on rootstate,
    /// then closes the picker.
    /// </summary>
    void OKProfile()
    {
        if (rootstate == "not")
        {
            create_img_profile.spriteName = selectCreateProfile.ToString();
        }
        else
        {
            tool_img_profile.spriteName = selectToolProfile.ToString();
        }
        CloseProfile();
    }

    /// <summary>
    /// Unspent points, calculated as the guild level minus all points in tempSkill.
    /// </summary>
    int mySkillPoint;
    /// <summary>
    /// Editable copy of the skills for the tool popup, keyed by skillname. It is discarded unless
    /// SkillToolCommit succeeds.
    /// </summary>
    Dictionary<string, int> tempSkill = new Dictionary<string, int>();
    /// <summary>
    /// In-flight flag for SkillToolCommit, cleared at the start of its callback.
    /// </summary>
    bool skillcommit;

    /// <summary>
    /// Copies myGuildSkill into tempSkill so edits stay local until commit, then draws every icon,
    /// count and connector from that copy and shows the edit controls.
    /// </summary>
    void OpenSkillTool()
    {
        tempSkill.Clear();
        foreach (KeyValuePair<string, int> item in myGuildSkill)
        {
            tempSkill.Add(item.Key, item.Value);
        }

        foreach (KeyValuePair<string, DataBase._tagGuildSkill> item in DataBase.Instance.guildSkillList)
        {
            if (root_guildskill_scroll.Find(item.Key + "_0") != null)
            {
                root_guildskill_scroll.Find(item.Key + "_0").Find("img").gameObject.SetActive(false);
                root_guildskill_scroll.Find(item.Key + "_1").Find("img").gameObject.SetActive(false);
            }

            if (tempSkill.ContainsKey(item.Value.skillname))
            {
                root_guildskill_scroll.Find(item.Key).Find("img").GetComponent<UISprite>().spriteName = item.Value.skillname + "_on";
                string[] temp = item.Key.Split('_');
                if (int.Parse(temp[1]) > 1)
                {
                    root_guildskill_scroll.Find(temp[0] + "_" + (int.Parse(temp[1]) - 1) + "_0").Find("img").gameObject.SetActive(true);
                    root_guildskill_scroll.Find(temp[0] + "_" + (int.Parse(temp[1]) - 1) + "_1").Find("img").gameObject.SetActive(true);
                }
            }
            else
            {
                root_guildskill_scroll.Find(item.Key).Find("img").GetComponent<UISprite>().spriteName = item.Value.skillname + "_off";
            }

            // The count label shows points over maxpoint, for example 2/5, or 0/5 when the skill
            // has no entry.
            root_guildskill_scroll.Find(item.Key).Find("label_count").GetComponent<UILabel>().text = (tempSkill.ContainsKey(item.Value.skillname) ? tempSkill[item.Value.skillname].ToString() : "0") + "/" + item.Value.maxpoint;
            root_guildskill_scroll.Find(item.Key).Find("btn_up").gameObject.SetActive(true);
            root_guildskill_scroll.Find(item.Key).Find("btn_down").gameObject.SetActive(true);
        }

        member_skill_point.enabled = true;
        member_skill_btn_clear.SetActive(true);
        member_skill_btn_ok.SetActive(true);
        SetSkillPoint();
        popup_skilltool.SetActive(true);
    }

    /// <summary>
    /// Example: guild level 6 with entries of 2 and 3 leaves 1 point. Entries from the server can
    /// exceed the level, which makes the result negative.
    /// </summary>
    void SetSkillPoint()
    {
        mySkillPoint = myGuildLevel;
        foreach (KeyValuePair<string, int> item in tempSkill)
        {
            mySkillPoint -= item.Value;
        }
        member_skill_point.text = Language.Instance.GetText(694) + " : " + mySkillPoint;
    }

    /// <summary>
    /// Adds one point if any are left. A tier above 1 needs at least one point in the tier below it
    /// (same type, index - 1). At maxpoint the count stays the same, but icons and the point label
    /// are still redrawn. For example, pressing up on "attack_2" while attack_1 is empty shows a
    /// message and changes nothing.
    /// </summary>
    void SkillLevelUp(GameObject g)
    {
        string skillname = g.transform.parent.name;

        if (mySkillPoint > 0)
        {
            int level = int.Parse(skillname.Split('_')[1]);
            if (level > 1)
            {
                if (!tempSkill.ContainsKey(DataBase.Instance.guildSkillList[skillname.Split('_')[0] + "_" + (level - 1)].skillname))
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(709));
                    return;
                }
            }

            if (tempSkill.ContainsKey(DataBase.Instance.guildSkillList[skillname].skillname))
            {
                if (tempSkill[DataBase.Instance.guildSkillList[skillname].skillname] < DataBase.Instance.guildSkillList[skillname].maxpoint)
                {
                    tempSkill[DataBase.Instance.guildSkillList[skillname].skillname]++;
                }
            }
            else
            {
                tempSkill.Add(DataBase.Instance.guildSkillList[skillname].skillname, 1);
            }
            g.transform.parent.Find("img").GetComponent<UISprite>().spriteName = DataBase.Instance.guildSkillList[skillname].skillname + "_on";
            g.transform.parent.Find("label_count").GetComponent<UILabel>().text = tempSkill[DataBase.Instance.guildSkillList[skillname].skillname] + "/" + DataBase.Instance.guildSkillList[skillname].maxpoint;

            string[] temp = skillname.Split('_');
            if (int.Parse(temp[1]) > 1)
            {
                root_guildskill_scroll.Find(temp[0] + "_" + (int.Parse(temp[1]) - 1) + "_0").Find("img").gameObject.SetActive(true);
                root_guildskill_scroll.Find(temp[0] + "_" + (int.Parse(temp[1]) - 1) + "_1").Find("img").gameObject.SetActive(true);
            }

            SetSkillPoint();
        }
    }

    /// <summary>
    /// Removes one point; when the count reaches 0 the entry is deleted, the icon dimmed and the
    /// connector pair above it hidden. For example, attack_2 at 1 point while attack_3 holds points
    /// shows a message, but attack_2 at 2 points drops to 1.
    /// </summary>
    void SkillLevelDown(GameObject g)
    {
        string skillname = g.transform.parent.name;

        if (tempSkill.ContainsKey(DataBase.Instance.guildSkillList[skillname].skillname))
        {
            int level = int.Parse(skillname.Split('_')[1]);

            // The tree's tier count comes from DataBase by the name prefix. An unknown prefix
            // leaves it at 0, and the loop below then does not run.
            int _max = 0;
            switch (skillname.Split('_')[0])
            {
                case "attack":
                    _max = DataBase.Instance.guildskill_attack;
                    break;
                case "defence":
                    _max = DataBase.Instance.guildskill_defence;
                    break;
                case "support":
                    _max = DataBase.Instance.guildskill_support;
                    break;
            }

            bool isok = true;
            // This walks the higher tiers of the same tree from level+1 up to the tree's count (its
            // top tier). A tier is only blocked from losing its last point while a higher tier in
            // that tree still holds points.
            for (int i = level + 1; i <= _max; i++)
            {
                if (tempSkill[DataBase.Instance.guildSkillList[skillname].skillname] < 2)
                {
                    if (tempSkill.ContainsKey(DataBase.Instance.guildSkillList[skillname.Split('_')[0] + "_" + i].skillname))
                    {
                        isok = false;
                    }
                }
            }

            if (isok)
            {
                if (tempSkill[DataBase.Instance.guildSkillList[skillname].skillname] > 0)
                {
                    tempSkill[DataBase.Instance.guildSkillList[skillname].skillname]--;
                }

                g.transform.parent.Find("label_count").GetComponent<UILabel>().text = tempSkill[DataBase.Instance.guildSkillList[skillname].skillname] + "/" + DataBase.Instance.guildSkillList[skillname].maxpoint;
                if (tempSkill[DataBase.Instance.guildSkillList[skillname].skillname] == 0)
                {
                    tempSkill.Remove(DataBase.Instance.guildSkillList[skillname].skillname);
                    g.transform.parent.Find("img").GetComponent<UISprite>().spriteName = DataBase.Instance.guildSkillList[skillname].skillname + "_off";

                    string[] temp = skillname.Split('_');
                    if (int.Parse(temp[1]) > 1)
                    {
                        root_guildskill_scroll.Find(temp[0] + "_" + (int.Parse(temp[1]) - 1) + "_0").Find("img").gameObject.SetActive(false);
                        root_guildskill_scroll.Find(temp[0] + "_" + (int.Parse(temp[1]) - 1) + "_1").Find("img").gameObject.SetActive(false);
                    }
                }

                SetSkillPoint();
            }
            else
            {
                menuMng.OpenPopupWindow(Language.Instance.GetText(710));
            }
        }
    }

    /// <summary>
    /// Clears every pending point and redraws counts as 0/max with icons off. Nothing is sent until
    /// SkillToolCommit.
    /// </summary>
    void SkillToolClear()
    {
        tempSkill.Clear();
        foreach (KeyValuePair<string, DataBase._tagGuildSkill> item in DataBase.Instance.guildSkillList)
        {
            root_guildskill_scroll.Find(item.Key).Find("label_count").GetComponent<UILabel>().text = (tempSkill.ContainsKey(item.Value.skillname) ? tempSkill[item.Value.skillname].ToString() : "0") + "/" + item.Value.maxpoint;
            root_guildskill_scroll.Find(item.Key).Find("img").GetComponent<UISprite>().spriteName = item.Value.skillname + "_off";
        }
        SetSkillPoint();
    }

    /// <summary>
    /// Returns true when some skill in guildSkillList has this skillname and a maxpoint of at least
    /// level. A level of 0 passes whenever the name exists.
    /// </summary>
    bool FindGuildSkill(string name, int level)
    {
        foreach (KeyValuePair<string, DataBase._tagGuildSkill> skill in DataBase.Instance.guildSkillList)
        {
            if (skill.Value.skillname == name)
            {
                if (skill.Value.maxpoint >= level)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Builds "name_points|" from tempSkill, clamping negative points to 0 and dropping names that
    /// FindGuildSkill rejects, and stops adding entries once the summed points reach myGuildLevel.
    /// On success, myGuildSkill and SaveLoadManager.Instance.myGuildSkill are both rebuilt from
    /// tempSkill.
    /// </summary>
    IEnumerator SkillToolCommit()
    {
        string skillstr = string.Empty;
        int skillpoint = 0;

        int temppoint = 0;
        foreach (KeyValuePair<string, int> item in tempSkill)
        {
            temppoint = item.Value;
            if (temppoint < 0)
                temppoint = 0;

            if (FindGuildSkill(item.Key, temppoint))
            {
                skillstr += item.Key + "_" + temppoint + "|";
                skillpoint += item.Value;
            }

            // Example: with level 3 and entries of 2 and then 1, the sum reaches 3 after the
            // second entry, so any later entry is left out of skillstr.
            if (skillpoint >= myGuildLevel)
                break;
        }

        if (skillcommit)
            yield break;

        skillcommit = true;


        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("guildindex", myGuildIndex);
        form.AddField("skillstr", skillstr);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            skillcommit = false;

            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("GUILDSKILLCOMMIT", 0);
                }
                else if (wwwtext == "noguild")
                {
                    menuMng.OpenPopupWindow(Language.Instance.GetText(815));
                }
                else
                {
                    myGuildSkill.Clear();
                    SaveLoadManager.Instance.myGuildSkill.Clear();

                    foreach (KeyValuePair<string, int> item in tempSkill)
                    {
                        temppoint = item.Value;
                        if (temppoint < 0)
                            temppoint = 0;

                        if (FindGuildSkill(item.Key, temppoint))
                        {
                            myGuildSkill.Add(item.Key, temppoint);
                            SaveLoadManager.Instance.myGuildSkill.Add(item.Key, temppoint);
                        }
                    }

                    menuMng.OpenPopupWindow(Language.Instance.GetText(782));
                    popup_skilltool.SetActive(false);
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("GUILDSKILLCOMMIT", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GUILD/skillCommit.php", "guild_skillcommit", sv));
    }

    /// <summary>
    /// Shows a skill's title with "XX" replaced by a percentage. When tempSkill holds points, the
    /// value is the skill's value scaled by points / maxpoint; for example, value 0.1 with 3 of 5
    /// points gives 0.06, shown as 6%. Otherwise FindGuileSkillValue supplies the value.
    /// </summary>
    void ViewSkillInfo(GameObject g)
    {
        float _tempvalue = DataBase.Instance.FindGuileSkillValue(DataBase.Instance.guildSkillList[g.transform.parent.name].skillname);
        if (tempSkill.ContainsKey(DataBase.Instance.guildSkillList[g.transform.parent.name].skillname))
        {
            _tempvalue = DataBase.Instance.guildSkillList[g.transform.parent.name].value * ((float)tempSkill[DataBase.Instance.guildSkillList[g.transform.parent.name].skillname] / (float)DataBase.Instance.guildSkillList[g.transform.parent.name].maxpoint);
        }
        _tempvalue *= 100f;
        menuMng.OpenPopupWindow(DataBase.Instance.guildSkillList[g.transform.parent.name].title.Replace("XX", _tempvalue + "%"));
    }
}
