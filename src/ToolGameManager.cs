/*
 * Runs a stage-editing tool with two halves: a grid of 200 columns by 12 rows where monster spawns
 * are placed, and a loadout panel for the character, two pets, four scrolls and eight soldier
 * cards that can start a test battle. Loading reads the root.stageInfo array of a per-mode JSON
 * file into createInfo, positions the gates from DataBase, and has LoadMoMonster paint the grid.
 * Saving walks the grid back into the same JSON shape, turning the gap between occupied columns
 * into time at _time seconds per column. Each cell carries its monster type and level as the names
 * of the first child under its name and Lv objects, and this is how ClickMonster,
 * MonsterPlacement, LoadMoMonster and the save methods hand data to each other. The loadout lives
 * in tool_* PlayerPrefs through LoadSaveInfo and the periodic AutoSave, and LoadStartInfo copies
 * it into the game's own keys and SaveLoadManager before a GameStart coroutine asks the server to
 * start and then loads the Game scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Handlers that take a GameObject decide what to do from that object's name, so the names of
/// buttons, cards and cells in the scene are part of how this class works.
/// </summary>
public class ToolGameManager : MonoBehaviour
{
    /// <summary>
    /// Level inputs for scroll slots 0 to 3. AutoSave and LoadStartInfo read them with int.Parse,
    /// so each must hold an integer when those run.
    /// </summary>
    public UIInput scrolllevel_0;
    public UIInput scrolllevel_1;
    public UIInput scrolllevel_2;
    public UIInput scrolllevel_3;

    /// <summary>
    /// Animation frame counter that AnimationLoop steps from 0 to maxnum and then wraps; with
    /// maxnum 14 the frames idle_0 through idle_14 are used, 15 in all.
    /// </summary>
    private int num = 0;
    private int maxnum = 14;
    // pet0 버튼
    public GameObject _pet0_buttonL;
    /// <summary>
    /// Grade arrows for pet slot 0. Start hides them, and PetChange(GameObject) shows them only
    /// while the slot's type is above 0, because type 0 has a single grade.
    /// </summary>
    public GameObject _pet0_buttonR;
    // pet1 버튼
    public GameObject _pet1_buttonL;
    public GameObject _pet1_buttonR;
    // 솔져 카드 입력창
    public UIInput[] solidierCard_level;
    /// <summary>
    /// AutoSave reads index i of these two arrays under fixed soldier keys in a fixed order, while
    /// LoadSaveInfo writes saved values into Card[0]'s card_i inputs. Values round-trip only if
    /// these arrays point at those same inputs in that same order.
    /// </summary>
    public UIInput[] solidierCard_count;
    // 입력창[레벨][펫0][펫1]
    public UIInput charLevelInput;
    public UIInput pet0LevelInput;
    public UIInput pet1LevelInput;
    /// <summary>
    /// Both labels are filled by CheckMeta. map_move hides them when moving right and shows them
    /// again once the view returns to page 0.
    /// </summary>
    public UILabel label_stagemeta;
    public UILabel label_stageinfo;
    /// <summary>
    /// Shows the total supply computed by SubmitSolidierSupply.
    /// </summary>
    public UILabel solidiersupply;
    /// <summary>
    /// Scratch references for LoadHurdle: the loaded prefab and the instance made from it.
    /// </summary>
    GameObject tempObj1;
    GameObject tempObj2;
    public Transform root_hurdle;
    /// <summary>
    /// Mode menus. menuChange keeps at most one of them visible at a time.
    /// </summary>
    public GameObject infinityMenu;
    public GameObject stsgeMenu;
    public GameObject dailyMenu;
    /// <summary>
    /// Current mode: "stage", "infinity" or "daily". It picks the file that Save, dailySave and
    /// infinitySave write and the branch CheckMeta runs. menuChange and the three test-start
    /// methods set it, and datasave stores it.
    /// </summary>
    string stagetype = "stage";

    /// <summary>
    /// The order matters. The gate arrays and the grid must exist before anything looks up gates or
    /// col_i objects, and LoadSaveInfo must run before AutoSave so the first save writes the
    /// restored loadout and not empty fields.
    /// </summary>
    void Start()
    {
        _pet0_buttonL.SetActive(false); _pet0_buttonR.SetActive(false);
        _pet1_buttonL.SetActive(false); _pet1_buttonR.SetActive(false);
        // Four entries each, one per gate index used in loadGate.
        X_RIGHT = new int[4];
        gateXpos = new float[4];
        gateCol = new int[4];
        // Builds the 200 columns that every load, save and placement method finds by name.
        start_col();
        Title[0].SetActive(false);
        Title[1].SetActive(false);
        // Restores the loadout from PlayerPrefs into the inputs, sprites and selection fields.
        LoadSaveInfo();
        stage = 0;
        _Stage_imput.value = stage.ToString();
        // The first AutoSave fires after 0.1 seconds and then every 10 seconds for as long as this
        // component runs.
        InvokeRepeating("AutoSave", 0.1f, 10);
    }

    /// <summary>
    /// Reverses AutoSave. Each stored name is mapped to the index used by the sprite switches, the
    /// matching Change method applies the result, and the soldier supply total is refreshed at the
    /// end.
    /// </summary>
    void LoadSaveInfo()
    {
        string charstr = PlayerPrefs.GetString("tool_selectchar", "hark");
        // A stored name outside the four cases leaves _char_Type at its current value, which is 0
        // on the first run.
        switch(charstr)
        {
            case "hark":
                _char_Type = 0;
                break;
            case "frank":
                _char_Type = 1;
                break;
            case "miho":
                _char_Type = 2;
                break;
            case "drain":
                _char_Type = 3;
                break;
        }
        charLevelInput.value = PlayerPrefs.GetInt("tool_selectchar_level", 1).ToString();
        // Sets the character sprite for the restored type and restarts AnimationLoop with that
        // character's frame prefix.
        CharChange();
        for(int i=0; i<4; i++)
        {
            string tempstr = PlayerPrefs.GetString("tool_scroll_select_" + i, "electric");
            // The string itself is kept as well, because AutoSave writes scroll[i] back unchanged.
            scroll[i] = tempstr;
            switch (tempstr)
            {
                case "electric":
                    _scroll_Type[i] = 0;
                    break;
                case "heal":
                    _scroll_Type[i] = 1;
                    break;
                case "ice":
                    _scroll_Type[i] = 2;
                    break;
                case "meteo":
                    _scroll_Type[i] = 3;
                    break;
                case "tornado":
                    _scroll_Type[i] = 4;
                    break;
                // Index 5 is the empty slot. ScrollChange stores an empty string for it, so an
                // empty saved value lands here too.
                default:
                    _scroll_Type[i] = 5;
                    break;
            }
        }
        scrolllevel_0.value = PlayerPrefs.GetInt("tool_scroll_level_0", 1).ToString();
        scrolllevel_1.value = PlayerPrefs.GetInt("tool_scroll_level_1", 1).ToString();
        scrolllevel_2.value = PlayerPrefs.GetInt("tool_scroll_level_2", 1).ToString();
        scrolllevel_3.value = PlayerPrefs.GetInt("tool_scroll_level_3", 1).ToString();
        ScrollChange();

        // The stored value has the form "type_grade". It needs at least one underscore, because
        // index [1] of the split throws otherwise.
        string petstr = PlayerPrefs.GetString("tool_pet0", "jjuguri_jjuguri");
        pet0[0] = petstr.Split('_')[0];
        pet0[1] = petstr.Split('_')[1];
        if (pet0[0] == "jjuguri")
        {
            _pet0_Type = 0;
        }
        else if (pet0[0] == "air")
        {
            _pet0_Type = 1;
        }
        else if (pet0[0] == "earth")
        {
            _pet0_Type = 2;
        }
        else if (pet0[0] == "fire")
        {
            _pet0_Type = 3;
        }
        else if (pet0[0] == "water")
        {
            _pet0_Type = 4;
        }
        // "jjuguri" is the grade name PetChange writes for type 0, and it maps to grade 0. A grade
        // name outside these cases leaves _pet0_Grade unchanged.
        if (pet0[1] == "lowest")
        {
            _pet0_Grade = 0;
        }
        else if (pet0[1] == "lower")
        {
            _pet0_Grade = 1;
        }
        else if (pet0[1] == "middle0")
        {
            _pet0_Grade = 2;
        }
        else if (pet0[1] == "middle1")
        {
            _pet0_Grade = 3;
        }
        else if (pet0[1] == "jjuguri")
        {
            _pet0_Grade = 0;
        }
        
        // Same parsing as pet slot 0, applied to slot 1.
        petstr = PlayerPrefs.GetString("tool_pet1", "jjuguri_jjuguri");
        pet1[0] = petstr.Split('_')[0];
        pet1[1] = petstr.Split('_')[1];
        if (pet1[0] == "jjuguri")
        {
            _pet1_Type = 0;
        }
        else if (pet1[0] == "air")
        {
            _pet1_Type = 1;
        }
        else if (pet1[0] == "earth")
        {
            _pet1_Type = 2;
        }
        else if (pet1[0] == "fire")
        {
            _pet1_Type = 3;
        }
        else if (pet1[0] == "water")
        {
            _pet1_Type = 4;
        }
        if (pet1[1] == "lowest")
        {
            _pet1_Grade = 0;
        }
        else if (pet1[1] == "lower")
        {
            _pet1_Grade = 1;
        }
        else if (pet1[1] == "middle0")
        {
            _pet1_Grade = 2;
        }
        else if (pet1[1] == "middle1")
        {
            _pet1_Grade = 3;
        }
        else if (pet1[1] == "jjuguri")
        {
            _pet1_Grade = 0;
        }

        pet0_Lv = PlayerPrefs.GetInt("tool_pet0_level", 1);
        pet1_Lv = PlayerPrefs.GetInt("tool_pet1_level", 1);
        pet0LevelInput.value = pet0_Lv.ToString();
        pet1LevelInput.value = pet1_Lv.ToString();
        // PetChange forces the grade to 0 when the type is 0, then sets both pet sprites and
        // rebuilds the pet0 and pet1 name pairs.
        PetChange();
        for(int i=0; i<8; i++)
        {
            // Card[0] must have children card_0 to card_7, each with lv and count inputs. The keys
            // use the names from Constants.NAMELIST_SOLIDIER, with a default level of 1 and a
            // default count of 0.
            Card[0].transform.Find("card_" + i).Find("lv").GetComponent<UIInput>().value = PlayerPrefs.GetInt("tool_solidier_level_" + Constants.NAMELIST_SOLIDIER[i], 1).ToString();
            Card[0].transform.Find("card_" + i).Find("count").GetComponent<UIInput>().value = PlayerPrefs.GetInt("tool_solidier_count_" + Constants.NAMELIST_SOLIDIER[i], 0).ToString();
        }
        // Recomputes the supply label from the counts just restored.
        SubmitSolidierSupply();
    }

    /// <summary>
    /// Totals supply across the eight soldier types. The counts come from the saved
    /// tool_solidier_count_* values, not the input fields, so edits count only after AutoSave has
    /// stored them.
    /// </summary>
    public void SubmitSolidierSupply()
    {
        int _supply = 0;
        for(int i=0; i<8; i++)
        {
            // Each soldier adds its DataBase supply times its saved count. For example, a supply
            // of 2 with a count of 3 adds 6.
            _supply += DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[i]].supply * PlayerPrefs.GetInt("tool_solidier_count_" + Constants.NAMELIST_SOLIDIER[i], 0);
        }
        solidiersupply.text = _supply.ToString();
    }

    /// <summary>
    /// Writes the whole loadout to the tool_* PlayerPrefs keys that LoadSaveInfo reads.
    /// </summary>
    void AutoSave()
    {
        PlayerPrefs.SetString("tool_scroll_select_0", scroll[0]);
        PlayerPrefs.SetString("tool_scroll_select_1", scroll[1]);
        PlayerPrefs.SetString("tool_scroll_select_2", scroll[2]);
        PlayerPrefs.SetString("tool_scroll_select_3", scroll[3]);
        // int.Parse throws on an empty or non-numeric field. When that happens this call stops
        // there, and the keys after it and the final PlayerPrefs.Save are skipped for that run.
        PlayerPrefs.SetInt("tool_scroll_level_0", int.Parse(scrolllevel_0.value));
        PlayerPrefs.SetInt("tool_scroll_level_1", int.Parse(scrolllevel_1.value));
        PlayerPrefs.SetInt("tool_scroll_level_2", int.Parse(scrolllevel_2.value));
        PlayerPrefs.SetInt("tool_scroll_level_3", int.Parse(scrolllevel_3.value));

        // The soldier names are written out here, while LoadSaveInfo and SubmitSolidierSupply
        // build the same keys from Constants.NAMELIST_SOLIDIER. Both lists must spell the same
        // names for a value to be read back.
        PlayerPrefs.SetInt("tool_solidier_level_shieldelemental", int.Parse(solidierCard_level[0].value));
        PlayerPrefs.SetInt("tool_solidier_level_goblinwarrior", int.Parse(solidierCard_level[1].value));
        PlayerPrefs.SetInt("tool_solidier_level_skeletonarcher", int.Parse(solidierCard_level[2].value));
        PlayerPrefs.SetInt("tool_solidier_level_goblinbig", int.Parse(solidierCard_level[3].value));
        PlayerPrefs.SetInt("tool_solidier_level_gabbywarrior", int.Parse(solidierCard_level[4].value));
        PlayerPrefs.SetInt("tool_solidier_level_goblinmagic", int.Parse(solidierCard_level[5].value));
        PlayerPrefs.SetInt("tool_solidier_level_mummybig", int.Parse(solidierCard_level[6].value));
        PlayerPrefs.SetInt("tool_solidier_level_reapermagic", int.Parse(solidierCard_level[7].value));
        PlayerPrefs.SetInt("tool_solidier_count_shieldelemental", int.Parse(solidierCard_count[0].value));
        PlayerPrefs.SetInt("tool_solidier_count_goblinwarrior", int.Parse(solidierCard_count[1].value));
        PlayerPrefs.SetInt("tool_solidier_count_skeletonarcher", int.Parse(solidierCard_count[2].value));
        PlayerPrefs.SetInt("tool_solidier_count_goblinbig", int.Parse(solidierCard_count[3].value));
        PlayerPrefs.SetInt("tool_solidier_count_gabbywarrior", int.Parse(solidierCard_count[4].value));
        PlayerPrefs.SetInt("tool_solidier_count_goblinmagic", int.Parse(solidierCard_count[5].value));
        PlayerPrefs.SetInt("tool_solidier_count_mummybig", int.Parse(solidierCard_count[6].value));
        PlayerPrefs.SetInt("tool_solidier_count_reapermagic", int.Parse(solidierCard_count[7].value));

        // Stores the character by name. LoadSaveInfo recognises only the four names in its switch.
        PlayerPrefs.SetString("tool_selectchar", Constants.NAMELIST_CHAR[_char_Type]);
        PlayerPrefs.SetInt("tool_selectchar_level", int.Parse(charLevelInput.value));

        // Saved in the "type_grade" form that LoadSaveInfo splits on the underscore.
        PlayerPrefs.SetString("tool_pet0", pet0[0] + "_" + pet0[1]);
        PlayerPrefs.SetString("tool_pet1", pet1[0] + "_" + pet1[1]);
        PlayerPrefs.SetInt("tool_pet0_level", int.Parse(pet0LevelInput.value));
        PlayerPrefs.SetInt("tool_pet1_level", int.Parse(pet1LevelInput.value));

        // Writes the preferences to storage now instead of waiting for Unity to do it.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Buttons switch both the visible menu and the save mode by their object name. Any other name
    /// restores the saved mode and its menu and reloads the loadout.
    /// </summary>
    void menuChange(GameObject g)
    {
        // Hides all three menus first so that at most one stays visible.
        infinityMenu.SetActive(false);
        stsgeMenu.SetActive(false);
        dailyMenu.SetActive(false);
        if (g.name == "infinitybut")
        {
            infinityMenu.SetActive(true);
            stagetype = "infinity";
        }
        else if(g.name == "stsgebut")
        {
            stsgeMenu.SetActive(true);
            stagetype = "stage";
        }
        else if (g.name == "dailybut")
        {
            dailyMenu.SetActive(true);
            stagetype = "daily";
        }
        else
        {
            // With no tool_stagetype key GetString returns an empty string, which matches neither
            // test and falls through to infinity.
            if (PlayerPrefs.GetString("tool_stagetype") == "stage")
            {
                stsgeMenu.SetActive(true);
                stagetype = "stage";
            }
            else if (PlayerPrefs.GetString("tool_stagetype") == "daily")
            {
                dailyMenu.SetActive(true);
                stagetype = "daily";
            }
            else
            {
                infinityMenu.SetActive(true);
                stagetype = "infinity";
            }
            // Reloads the loadout from PlayerPrefs, which drops any edits that AutoSave has not
            // stored yet.
            LoadSaveInfo();
        }
    }

    /// <summary>
    /// Builds the spawn grid: 200 column objects named col_0 to col_199 under _map, each holding
    /// row0 to row11, with every row given a 130-unit cubic BoxCollider centred on itself.
    /// </summary>
    void start_col()
    {
        GameObject tempObj;
        Vector2 _nextPos = new Vector2(-500f, 0f);
        Vector3 _size = new Vector3(130, 130, 130);
        for (int i = 0; i < 200; i++)
        {
            // Every column is a separate instance of the same Map/col_0 prefab, which must contain
            // children row0 to row11.
            tempObj = Resources.Load("Map/col_0") as GameObject;
            tempObj = Instantiate(tempObj);
            tempObj.name = "col_" + i;
            tempObj.transform.parent = _map.transform;
            if (i != 0)
            {
                // Columns sit 50 local units apart starting at x = -500, so col_1 is at -450 and
                // col_199 is at -500 + 199 × 50 = 9450.
                _nextPos.x = _nextPos.x + 50;
            }
            _nextPos.y = 0;
            tempObj.transform.localPosition = _nextPos;
            // Resets the scale after parenting so every column uses its local scale of 1.
            tempObj.transform.localScale = Vector2.one;
            for (int j = 0; j < 12; j++)
            {
                row = tempObj.transform.Find("row" + j).gameObject;
                row.GetComponent<BoxCollider>().size = _size;
                row.GetComponent<BoxCollider>().center = Vector2.zero;
            }
        }
    }

    //이벤트
    void infinityLoad()
    {
        // int.Parse throws if the infinity stage field is empty or not a number.
        stage = int.Parse(_Stage_imput_infinity.value);
        // _time is the number of seconds one grid column stands for. It converts entry times into
        // columns on load and column gaps into times on save, and an empty field gives 0.5.
        if (_Time_imput.value.Length > 0)
        {
            _time = float.Parse(_Time_imput.value);
        }
        else
        {
            _time = 0.5f;
        }
        // Shows the time step in effect on the Title[2] label.
        Title[2].GetComponent<UILabel>().text = "현재 설정시간 : " + _time.ToString();
        infinitydataload();
    }

    /// <summary>
    /// Reads infinity&lt;stage&gt;.json and fills createInfo from it, then places the gates and
    /// paints the grid.
    /// </summary>
    void infinitydataload()
    {
        // This is a relative path, so it resolves against the process working directory. The save
        // methods write to the same folder through Application.dataPath.
        string path = "Assets/Resources/Stage/infinity/infinity";
        FileStream fileStream = new FileStream(path + stage + ".json", FileMode.Open, FileAccess.Read);
        StreamReader streamReader = new StreamReader(fileStream);
        text = streamReader.ReadToEnd();
        fileStream.Close();
        googleSearch = JObject.Parse(text);
        // Entries are taken from root.stageInfo, which is the shape the save methods produce.
        results = googleSearch["root"]["stageInfo"].Children().ToList();
        createInfo.Clear();
        foreach (var item in results)
        {
            // Each entry is deserialized into the typed struct. The save methods write every field
            // as a JSON string, and Json.NET converts those strings into the float and int fields
            // here.
            _tagSaveLoadManager item2 = JsonConvert.DeserializeObject<_tagSaveLoadManager>(item.ToString());
            createInfo.Add(new CreateInfo(item2.number, item2.time, item2.row, item2.col, item2.level));
        }
        t = null;
        // loadGate places the gates and then calls LoadMoMonster, which draws createInfo on the
        // grid.
        loadGate();//게이트 정보 불러오기
    }

    void dailyLoad()
    {
        // Daily stages are identified by a theme and a stage number. Both fields must parse as
        // integers.
        tema = int.Parse(_Tema_imput_daily.value);
        stage = int.Parse(_Stage_imput_daily.value);
        if (_Time_imput.value.Length > 0)
        {
            _time = float.Parse(_Time_imput.value);
        }
        else
        {
            _time = 0.5f;
        }
        Title[2].GetComponent<UILabel>().text = "현재 설정시간 : " + _time.ToString();
        dailydataload();
    }

    /// <summary>
    /// Same steps as dataload, but the file is named daily&lt;tema&gt;-&lt;stage&gt;.json. For
    /// example, theme 2 stage 7 reads daily2-7.json.
    /// </summary>
    void dailydataload()
    {
        string path = "Assets/Resources/Stage/daily/daily";
        FileStream fileStream = new FileStream(path + tema + "-" + stage + ".json", FileMode.Open, FileAccess.Read);
        StreamReader streamReader = new StreamReader(fileStream);
        text = streamReader.ReadToEnd();
        fileStream.Close();
        googleSearch = JObject.Parse(text);
        results = googleSearch["root"]["stageInfo"].Children().ToList();
        createInfo.Clear();
        foreach (var item in results)
        {
            _tagSaveLoadManager item2 = JsonConvert.DeserializeObject<_tagSaveLoadManager>(item.ToString());
            createInfo.Add(new CreateInfo(item2.number, item2.time, item2.row, item2.col, item2.level));
        }
        t = null;
        loadGate();//게이트 정보 불러오기
    }

    /// <summary>
    /// Stage-mode entry point: reads the stage and time step, then runs dataload.
    /// </summary>
    void Load()
    {
        stage = int.Parse(_Stage_imput.value);
        if (_Time_imput.value.Length > 0)
        {
            _time = float.Parse(_Time_imput.value);
        }
        else
        {
            _time = 0.5f;
        }
        Title[2].GetComponent<UILabel>().text  = "현재 설정시간 : " + _time.ToString();
        dataload();
    }

    /// <summary>
    /// Redraws the grid from createInfo. It clears every cell, places each entry by its cumulative
    /// time and row, then marks which monster cards the stage uses.
    /// </summary>
    private void LoadMoMonster()
    {
        float Stage_num = 0;
        GameObject col;
        // Clears all 2400 cells: each goes back to white with its sprite hidden, so nothing from
        // an earlier load stays behind.
        for (int i = 0; i < 200; i++)
        {
            col = _map.transform.Find("col_" + i).gameObject;
            for (int j = 0; j < 12; j++)
            {
                col.transform.Find("row" + j).GetComponent<tk2dSprite>().color = Color.white;
                col.transform.Find("row" + j).Find("sprite").gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < createInfo.Count; i++)
        {
            // Times are gaps from the previous entry, so the column is their running sum divided
            // by _time. With _time 0.5 and times 1, 0.5 and 0, the entries land in columns 2, 3
            // and 3.
            Stage_num = Stage_num + (createInfo[i].time / _time);
            // The rounded column must be below 200. Find returns null for a missing col_N, and
            // reading .gameObject from it then throws. Mathf.RoundToInt sends exact halves to the
            // even integer, so 2.5 becomes column 2.
            col = _map.transform.Find("col_" + Mathf.RoundToInt(Stage_num)).gameObject;
            col = col.transform.Find("row" + createInfo[i].row).gameObject;
            // Loaded cells are tinted green. MonsterPlacement sets no tint, so hand-placed cells
            // stay white.
            col.GetComponent<tk2dSprite>().color = Color.green;
            col.transform.Find("sprite").gameObject.SetActive(true);
            // 1.3 is the default scale. Some cases below replace it.
            col.transform.Find("sprite").localScale = new Vector3(1.3f, 1.3f, 1f);
            // Per-type sprite offset and scale inside a cell. This table must match the one in
            // MonsterPlacement so loaded and hand-placed monsters line up. A type not listed keeps
            // whatever local position the sprite had before.
            switch (createInfo[i].type)
            {
                case "0":
                case "1":
                case "2":
                case "3":
                case "46":
                case "47":
                case "48":
                case "49":
                case "33":
                    col.transform.Find("sprite").localPosition = new Vector3(-19f, 26f, 0f);
                    break;
                case "4":
                case "5":
                case "6":
                case "7":
                    col.transform.Find("sprite").localPosition = new Vector3(0f, 0f, 0f);
                    break;
                case "8":
                case "9":
                case "10":
                case "11":
                case "12":
                case "13":
                    col.transform.Find("sprite").localPosition = new Vector3(-6f, 9f, 0f);
                    break;
                case "14":
                    col.transform.Find("sprite").localPosition = new Vector3(1f, 9f, 0f);
                    break;
                case "15":
                    col.transform.Find("sprite").localPosition = new Vector3(15f, 25f, 0f);
                    break;
                case "36":
                case "204":
                    col.transform.Find("sprite").localPosition = new Vector3(15f, 25f, 0f);
                    col.transform.Find("sprite").localScale =new Vector3(0.7f, 0.7f, 0f);
                    break;
                case "16":
                    col.transform.Find("sprite").localPosition = new Vector3(40f, -1f, 0f);
                    break;
                case "24":
                case "23":
                    col.transform.Find("sprite").localPosition = new Vector3(1f, 9f, 0f);
                    break;
                case "19":
                    col.transform.Find("sprite").localPosition = new Vector3(22f, -34f, 0f);
                    break;
                case "18":
                case "17":
                case "51":
                case "50":
                case "21":
                case "22":
                case "203":
                    col.transform.Find("sprite").localPosition = new Vector3(12f, 9f, 0f);
                    break;
                case "20":
                    col.transform.Find("sprite").localPosition = new Vector3(-8f, -10f, 0f);
                    break;
                case "25":
                    col.transform.Find("sprite").localPosition = new Vector3(-3f, 25f, 0f);
                    col.transform.Find("sprite").localScale = new Vector3(0.7f, 0.7f, 0f);
                    break;
                case "27":
                case "28":
                case "29":
                case "205":
                    col.transform.Find("sprite").localPosition = new Vector3(4f, 25f, 0f);
                    break;
                case "30":
                    col.transform.Find("sprite").localPosition = new Vector3(-12f, 15f, 0f);
                    break;
                case "31":
                case "32":
                    col.transform.Find("sprite").localPosition = new Vector3(-12f, -40f, 0f);
                    break;
                case "34":
                case "35":
                    col.transform.Find("sprite").localPosition = new Vector3(-17f, 6f, 0f);
                    col.transform.Find("sprite").localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "37":
                case "38":
                    col.transform.Find("sprite").localPosition = new Vector3(-5f, 6f, 0f);
                    col.transform.Find("sprite").localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "39":
                    col.transform.Find("sprite").localPosition = new Vector3(10f, 39f, 0f);
                    col.transform.Find("sprite").localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "40":
                case "42":
                case "45":
                case "43":
                case "44":
                case "41":
                case "201":
                case "202":
                    col.transform.Find("sprite").localPosition = new Vector3(10f, 5f, 0f);
                    col.transform.Find("sprite").localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "103":
                    col.transform.Find("sprite").localPosition = new Vector3(-66f, 5f, 0f);
                    col.transform.Find("sprite").localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "104":
                    col.transform.Find("sprite").localPosition = new Vector3(-3f, 20f, 0f);
                    col.transform.Find("sprite").localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "108":
                case "200":
                case "107":
                case "102":
                case "111":
                case "100":
                case "106":
                case "105":
                case "101":
                    col.transform.Find("sprite").localPosition = new Vector3(-14f, 20f, 0f);
                    col.transform.Find("sprite").localScale = new Vector3(0.7f, 0.7f, 0f);
                    break;
                case "300":
                case "301":
                case "302":
                case "303":
                    col.transform.Find("sprite").localPosition = new Vector3(-14f, 20f, 0f);
                    col.transform.Find("sprite").localScale = new Vector3(1f, 1f, 0f);
                    break;
            }

            // Every material of the monster's sprite collection gets the tk2d/BlendVertexColor
            // shader before the collection is assigned, the same step GetCollection performs.
            for (int j = 0; j < DataBase.Instance.gameCollect[DataBase.Instance.FindMonsterName(createInfo[i].type)].materials.Length; j++)
            {
                DataBase.Instance.gameCollect[DataBase.Instance.FindMonsterName(createInfo[i].type)].materials[j].shader = Shader.Find("tk2d/BlendVertexColor");
            }
            col.transform.Find("sprite").GetComponent<tk2dSprite>().SetSprite(DataBase.Instance.gameCollect[DataBase.Instance.FindMonsterName(createInfo[i].type)], 0);
            // The type and level are stored as child object names. The save methods read them back
            // from there, so these names are the cell's data and not just labels.
            col.transform.Find("name").GetChild(0).name = createInfo[i].type;
            col.transform.Find("Lv").GetChild(0).name = createInfo[i].level.ToString();
        }
        // Cards 1 to 10 are the monster pages, and each card child is named by a monster type.
        // Every card is set to red first.
        for (int i = 1; i < Card.Length; i++)
        {
            for (int j = 0; j < Card[i].transform.childCount; j++)
            {
                Card[i].transform.GetChild(j).Find("back").GetComponent<UISprite>().color = Color.red;
            }
        }
        // A card turns white if any entry in createInfo has its type, so red cards afterward mark
        // monsters this stage does not use. The check compares every card with every entry.
        for (int i = 1; i < Card.Length; i++)
        {
            for (int j = 0; j < Card[i].transform.childCount; j++)
            {
                for (int k = 0; k < createInfo.Count; k++)
                {
                    if (createInfo[k].type == Card[i].transform.GetChild(j).name)
                    {
                        Card[i].transform.GetChild(j).Find("back").GetComponent<UISprite>().color = Color.white;
                    }
                }
            }
        }
        // Shows the load-finished message on Title[0]. openMonster hides it again.
        Title[0].SetActive(true);
        Title[0].GetComponent<UILabel>().text  = "로드완료";
    }

    /// <summary>
    /// Turns the grid into JSON and writes it, using the same steps as Save. The target file is
    /// still chosen by stagetype, not by this method's name.
    /// </summary>
    void dailySave()
    {
        float Stage_num = 0;
        SaveDate.Clear();
        GameObject col;
        _SaveDate saveDate;
        int prevrow = 0;
        int currentrow = 0;
        // Scans columns left to right and, within a column, rows 0 to 11. That order is the order
        // of the entries in the file.
        for (int i = 0; i < 200; i++)
        {
            col = _map.transform.Find("col_" + i).gameObject;
            for (int j = 0; j < 12; j++)
            {
                if (col.transform.Find("row" + j).Find("sprite").gameObject.activeSelf)
                {
                    // The time is the column gap from the previous occupied cell times _time, and
                    // the first entry is measured from column 0. Cells sharing a column after the
                    // first get 0. LoadMoMonster's running sum turns these times back into the
                    // same columns.
                    currentrow = (i);
                    Stage_num = currentrow - prevrow;
                    prevrow = i;
                    Stage_num *= _time;
                    // The type comes from the name of the first child under the cell's name
                    // object, set by MonsterPlacement or LoadMoMonster.
                    saveDate.number = col.transform.Find("row" + j).Find("name").GetChild(0).name;
                    saveDate.time = Stage_num.ToString();
                    saveDate.row = j.ToString();
                    saveDate.col = "0";//현재 하단에 고정되어있으므로 0
                    // A child still named "GameObject" has never been given a level, so the level
                    // is written as "1".
                    if (col.transform.Find("row" + j).Find("Lv").GetChild(0).name != "GameObject")
                    {
                        saveDate.level = col.transform.Find("row" + j).Find("Lv").GetChild(0).name;
                    }
                    else
                    {
                        saveDate.level = "1";
                    }
                    // _SaveDate is a struct, so Add stores a copy. Reusing the local on the next
                    // cell does not change entries already in the list.
                    SaveDate.Add(saveDate);
                }
            }
        }

        // Opens a fixed wrapper object whose root object holds stageInfo. The serialized list and
        // the two closing braces complete it into the root.stageInfo shape the loaders read.
        string json = "{" + "\" ? xml\":{\"@version\":\"1.0\"," + "\"@encoding\":\"UTF - 8\"," + "\"@standalone\":\"yes\"}," +
                    "\"root\":{\"@xmlns: xsi\":\"http://www.w3.org/2001/XMLSchema-instance\"," + "\"stageInfo\":";
        string tyty = JsonConvert.SerializeObject(SaveDate);
        string json2 = "}}";
        string uuuu = json + tyty + json2;

        // The file name comes from the input fields as they read at save time. For daily it is
        // daily<tema>-<stage>.json. Any existing file is overwritten.
        if (stagetype == "stage")
        {
            File.WriteAllText(Application.dataPath + @"/Resources/Stage/stage/stage" + _Stage_imput.value + ".json", uuuu.ToString(), System.Text.Encoding.UTF8);
        }
        else if (stagetype == "infinity")
        {
            File.WriteAllText(Application.dataPath + @"/Resources/Stage/infinity/infinity" + _Stage_imput_infinity.value + ".json", uuuu.ToString(), System.Text.Encoding.UTF8);
        }
        else if (stagetype == "daily")
        {
            File.WriteAllText(Application.dataPath + @"/Resources/Stage/daily/daily" + _Tema_imput_daily.value + "-" + _Stage_imput_daily.value + ".json", uuuu.ToString(), System.Text.Encoding.UTF8);
        }
        // Shows the save-finished message on Title[1].
        Title[1].SetActive(true);
        Title[1].GetComponent<UILabel>().text  = "세이브완료";
    }

    /// <summary>
    /// Same steps as Save and dailySave, with the target file chosen by stagetype.
    /// </summary>
    void infinitySave()
    {
        float Stage_num = 0;
        SaveDate.Clear();
        GameObject col;
        _SaveDate saveDate;
        int prevrow = 0;
        int currentrow = 0;
        for (int i = 0; i < 200; i++)
        {
            col = _map.transform.Find("col_" + i).gameObject;
            for (int j = 0; j < 12; j++)
            {
                if (col.transform.Find("row" + j).Find("sprite").gameObject.activeSelf)
                {
                    currentrow = (i);
                    Stage_num = currentrow - prevrow;
                    prevrow = i;
                    Stage_num *= _time;
                    saveDate.number = col.transform.Find("row" + j).Find("name").GetChild(0).name;
                    saveDate.time = Stage_num.ToString();
                    saveDate.row = j.ToString();
                    saveDate.col = "0";//현재 하단에 고정되어있으므로 0
                    if (col.transform.Find("row" + j).Find("Lv").GetChild(0).name != "GameObject")
                    {
                        saveDate.level = col.transform.Find("row" + j).Find("Lv").GetChild(0).name;
                    }
                    else
                    {
                        saveDate.level = "1";
                    }
                    SaveDate.Add(saveDate);
                }
            }
        }

        string json = "{" + "\" ? xml\":{\"@version\":\"1.0\"," + "\"@encoding\":\"UTF - 8\"," + "\"@standalone\":\"yes\"}," +
                    "\"root\":{\"@xmlns: xsi\":\"http://www.w3.org/2001/XMLSchema-instance\"," + "\"stageInfo\":";
        string tyty = JsonConvert.SerializeObject(SaveDate);
        string json2 = "}}";
        string uuuu = json + tyty + json2;

        if (stagetype == "stage")
        {
            File.WriteAllText(Application.dataPath + @"/Resources/Stage/stage/stage" + _Stage_imput.value + ".json", uuuu.ToString(), System.Text.Encoding.UTF8);
        }
        else if (stagetype == "infinity")
        {
            File.WriteAllText(Application.dataPath + @"/Resources/Stage/infinity/infinity" + _Stage_imput_infinity.value + ".json", uuuu.ToString(), System.Text.Encoding.UTF8);
        }
        else if (stagetype == "daily")
        {
            File.WriteAllText(Application.dataPath + @"/Resources/Stage/daily/daily" + _Tema_imput_daily.value + "-" + _Stage_imput_daily.value + ".json", uuuu.ToString(), System.Text.Encoding.UTF8);
        }
        Title[1].SetActive(true);
        Title[1].GetComponent<UILabel>().text  = "세이브완료";
    }

    /// <summary>
    /// Stage-mode save. The grid scan, the JSON wrapping and the stagetype-based choice of file are
    /// the same as in dailySave.
    /// </summary>
    void Save()
    {
        float Stage_num = 0;
        SaveDate.Clear();
        GameObject col;
        _SaveDate saveDate;
        int prevrow = 0;
        int currentrow = 0;
        for (int i = 0; i < 200; i++)
        {
            col = _map.transform.Find("col_" + i).gameObject;
            for (int j = 0; j < 12; j++)
            {
                if (col.transform.Find("row" + j).Find("sprite").gameObject.activeSelf)
                {
                    currentrow = (i);
                    Stage_num = currentrow - prevrow;
                    prevrow = i;
                    // Example with _time 0.5: occupied cells at column 2 row 3, column 3 row 1 and
                    // column 3 row 5 give times 1, 0.5 and 0.
                    Stage_num *= _time;
                    saveDate.number = col.transform.Find("row" + j).Find("name").GetChild(0).name;
                    saveDate.time = Stage_num.ToString();
                    saveDate.row = j.ToString();
                    saveDate.col = "0";//현재 하단에 고정되어있으므로 0
                    if (col.transform.Find("row" + j).Find("Lv").GetChild(0).name != "GameObject")
                    {
                        saveDate.level = col.transform.Find("row" + j).Find("Lv").GetChild(0).name;
                    }
                    else
                    {
                        saveDate.level = "1";
                    }
                    SaveDate.Add(saveDate);
                }
            }
        }

        string json = "{" + "\" ? xml\":{\"@version\":\"1.0\"," + "\"@encoding\":\"UTF - 8\"," + "\"@standalone\":\"yes\"}," +
        "\"root\":{\"@xmlns: xsi\":\"http://www.w3.org/2001/XMLSchema-instance\"," + "\"stageInfo\":";
        string tyty = JsonConvert.SerializeObject(SaveDate);
        string json2 = "}}";
        string uuuu = json + tyty + json2;

        if (stagetype == "stage")
        {
            File.WriteAllText(Application.dataPath + @"/Resources/Stage/stage/stage" + _Stage_imput.value + ".json", uuuu.ToString(), System.Text.Encoding.UTF8);
        }
        else if (stagetype == "infinity")
        {
            File.WriteAllText(Application.dataPath + @"/Resources/Stage/infinity/infinity" + _Stage_imput_infinity.value + ".json", uuuu.ToString(), System.Text.Encoding.UTF8);
        }
        else if (stagetype == "daily")
        {
            File.WriteAllText(Application.dataPath + @"/Resources/Stage/daily/daily" + _Tema_imput_daily.value + "-" + _Stage_imput_daily.value + ".json", uuuu.ToString(), System.Text.Encoding.UTF8);
        }
        Title[1].SetActive(true);
        Title[1].GetComponent<UILabel>().text  = "세이브완료";
    }

    /// <summary>
    /// Scratch state for CheckMeta: how many times each monster number occurs in the stage file,
    /// and the monster names listed in the stage's meta data.
    /// </summary>
    Dictionary<string, int> tempMonCount = new Dictionary<string, int>();
    List<string> metaMonList = new List<string>();
    /// <summary>
    /// Compares a stage's meta list from DataBase with the monsters actually in its stage file.
    /// label_stagemeta lists each meta monster with its pool, and label_stageinfo lists each
    /// monster found with its count and a match flag.
    /// </summary>
    void CheckMeta()
    {
        tempMonCount.Clear();
        metaMonList.Clear();
        int _realstage;
        int _tema;
        int _stage;

        if (stagetype == "stage")
        {
            // Stage mode uses the absolute stage number from the input as the key into
            // stageMetaNums and stageMetaList.
            stage = int.Parse(_Stage_imput.value);
            _realstage = stage;
            _tema = stage;

            _stage = _realstage;
            label_stagemeta.text = string.Empty;
            // stageMetaNums gives how many meta entries the stage has. The entries are keyed
            // "<stage>_<i>" for i from 0 up to that count.
            for (int i=0; i<DataBase.Instance.stageMetaNums[_stage]; i++)
            {
                var _name = DataBase.Instance.stageMetaList[_realstage + "_" + i].name;
                label_stagemeta.text += DataBase.Instance.monsterInfoList[_name].title + " : " + DataBase.Instance.stageMetaList[_realstage + "_" + i].pool + "\n";
                metaMonList.Add(_name);
            }

            // The stage file is read as a Resources TextAsset here, not with FileStream.
            // Resources.Load returns null when no asset exists at that path, and wen.text then
            // throws.
            var wen = Resources.Load("Stage/stage/stage" + stage) as TextAsset;
            tempMonCount.Clear();
            var w_results = JObject.Parse(wen.text)["root"]["stageInfo"].Children().ToList();
            foreach (var item in w_results)
            {
                // Counts occurrences of each monster number. For example, numbers "4", "4" and "8"
                // give {"4": 2, "8": 1}.
                if (tempMonCount.ContainsKey(item["number"].ToString()))
                {
                    tempMonCount[item["number"].ToString()]++;
                }
                else
                {
                    tempMonCount.Add(item["number"].ToString(), 1);
                }
            }
            label_stageinfo.text = string.Empty;
            foreach (var item in tempMonCount)
            {
                var _name = DataBase.Instance.FindMonsterName(item.Key);
                label_stageinfo.text += DataBase.Instance.monsterInfoList[_name].title + " : " + item.Value + " / ";
                // The flag depends on whether FindMonsterName maps the number to a name that
                // appears in the meta list.
                if (metaMonList.Contains(_name))
                {
                    label_stageinfo.text += " 일치";
                }
                else
                {
                    label_stageinfo.text += " 불일치";
                }
                label_stageinfo.text += "\n";
            }
        }
        else if(stagetype == "infinity")
        {

        }
        else if (stagetype == "daily")
        {
            // Daily mode keys its meta data by "<tema>-<stage>" for the count and
            // "<tema>-<stage>_<i>" for each entry.
            stage = int.Parse(_Stage_imput_daily.value);
            tema = int.Parse(_Tema_imput_daily.value);

            label_stagemeta.text = string.Empty;
            for (int i=0; i<DataBase.Instance.dailyMetaNums[tema+"-"+stage]; i++)
            {
                var _name = DataBase.Instance.dailyMetaList[tema + "-" + stage + "_" + i].name;
                label_stagemeta.text += DataBase.Instance.monsterInfoList[_name].title + " : " + DataBase.Instance.dailyMetaList[tema + "-" + stage + "_" + i].pool + "\n";
                metaMonList.Add(_name);
            }

            // Reads daily<tema>-<stage> from Resources and counts and flags its monsters the same
            // way as the stage branch.
            var wen = Resources.Load("Stage/daily/daily" + tema + "-" + stage) as TextAsset;
            tempMonCount.Clear();
            var w_results = JObject.Parse(wen.text)["root"]["stageInfo"].Children().ToList();
            foreach (var item in w_results)
            {
                if (tempMonCount.ContainsKey(item["number"].ToString()))
                {
                    tempMonCount[item["number"].ToString()]++;
                }
                else
                {
                    tempMonCount.Add(item["number"].ToString(), 1);
                }
            }
            label_stageinfo.text = string.Empty;
            foreach (var item in tempMonCount)
            {
                var _name = DataBase.Instance.FindMonsterName(item.Key);
                label_stageinfo.text += DataBase.Instance.monsterInfoList[_name].title + " : " + item.Value + " / ";
                if (metaMonList.Contains(_name))
                {
                    label_stageinfo.text += " 일치";
                }
                else
                {
                    label_stageinfo.text += " 불일치";
                }
                label_stageinfo.text += "\n";
            }
        }
    }

    /// <summary>
    /// Pet name pairs: [0] is the type name and [1] the grade name. PetChange sets them, and
    /// AutoSave and LoadStartInfo read them.
    /// </summary>
    string[] pet0 = new string[2];
    string[] pet1 = new string[2];
    /// <summary>
    /// Scroll names for the four slots without the scroll_ prefix, for example "ice", or an empty
    /// string for an empty slot.
    /// </summary>
    string[] scroll = new string[4];

    /// <summary>
    /// Copies the level inputs on _open[0], _open[1] and _open[2] into the pet and character level
    /// fields, using 0 for an empty field. The eight soldier card values go into sol_Lv and
    /// sol_Count.
    /// </summary>
    private void Test()
    {
        int steet;

        if (_open[0].transform.Find("lv").GetComponent<UIInput>().value.Length > 0)
        {
            steet = int.Parse(_open[0].transform.Find("lv").GetComponent<UIInput>().value);
        }
        else
        {
            steet = 0;
        }
        _pet0_Lv = steet;

        if (_open[1].transform.Find("lv").GetComponent<UIInput>().value.Length > 0)
        {
            steet = int.Parse(_open[1].transform.Find("lv").GetComponent<UIInput>().value);
        }
        else
        {
            steet = 0;
        }
        _pet1_LV = steet;

        if (_open[2].transform.Find("lv").GetComponent<UIInput>().value.Length > 0)
        {
            steet = int.Parse(_open[2].transform.Find("lv").GetComponent<UIInput>().value);
        }
        else
        {
            steet = 0;
        }
        _char_Lv = steet;

        // An empty soldier field leaves the matching array entry at its previous value instead of
        // resetting it.
        for (int i = 0; i < 8; i++)
        {
            if (Card[0].transform.Find("card_" + i).Find("lv").GetComponent<UIInput>().value.Length > 0)
            {
                sol_Lv[i] = int.Parse(Card[0].transform.Find("card_" + i).Find("lv").GetComponent<UIInput>().value);
            }
            if (Card[0].transform.Find("card_" + i).Find("count").GetComponent<UIInput>().value.Length > 0)
            {
                sol_Count[i] = int.Parse(Card[0].transform.Find("card_" + i).Find("count").GetComponent<UIInput>().value);
            }
        }
    }

    /// <summary>
    /// Starts a stage-mode test run and sets stagetype to stage.
    /// </summary>
    private void Test_Start()
    {
        Test();
        // The coroutine runs up to its first yield inside this call, so LoadStartInfo and the
        // request setup finish before stagetype changes on the next line.
        StartCoroutine("GameStart2");
        stagetype = "stage";
    }

    private void dailyTest_Start()
    {
        Test();
        StartCoroutine("GameStart3");
        stagetype = "daily";
    }

    private void infinityTest_Start()
    {
        Test();
        StartCoroutine("GameStart4");
        stagetype = "infinity";
    }

    /// <summary>
    /// Reads stage&lt;stage&gt;.json from the stage folder into createInfo, then places the gates
    /// and paints the grid.
    /// </summary>
    void dataload()
    {
        string path = "Assets/Resources/Stage/stage/stage";
        FileStream fileStream = new FileStream(path + stage + ".json", FileMode.Open, FileAccess.Read);
        StreamReader streamReader = new StreamReader(fileStream);
        text = streamReader.ReadToEnd();
        fileStream.Close();
        googleSearch = JObject.Parse(text);
        results = googleSearch["root"]["stageInfo"].Children().ToList();
        createInfo.Clear();
        foreach (var item in results)
        {
            _tagSaveLoadManager item2 = JsonConvert.DeserializeObject<_tagSaveLoadManager>(item.ToString());
            createInfo.Add(new CreateInfo(item2.number, item2.time, item2.row, item2.col, item2.level));
        }
        t = null;
        loadGate();//게이트 정보 불러오기
    }

    /// <summary>
    /// Places up to four gate markers from DataBase.ingameGatePosList, keyed
    /// "&lt;stage&gt;_&lt;i&gt;", then redraws the grid.
    /// </summary>
    void loadGate()
    {
        for (int i = 0; i < 4; i++)
        {
            if (DataBase.Instance.ingameGatePosList.ContainsKey(stage + "_" + i))
            {
                // The x position counts back from 640 in steps of 55 per gate column. For xPos 4
                // that is 640 − 220 = 420, and X_RIGHT becomes 420 − 60 = 360.
                gateXpos[i] = 640 - DataBase.Instance.ingameGatePosList[stage + "_" + i].xPos * 55;
                // The gates are stacked 100 units apart, from y = 129 for gate 0 down to −171 for
                // gate 3.
                gateObj[i].transform.localPosition = new Vector3(gateXpos[i], 129 - i * 100, 0);
                gateCol[i] = DataBase.Instance.ingameGatePosList[stage + "_" + i].xPos;
                X_RIGHT[i] = (int)gateXpos[i] - 60;
            }
            else
            {
                // With no data for this gate, the values fall back to x = 640, column 0 and
                // X_RIGHT = 580. The gate object itself is not moved and stays where it last was.
                gateXpos[i] = 640;
                gateCol[i] = 0;
                X_RIGHT[i] = (int)gateXpos[i] - 60;
            }
        }
        LoadMoMonster();
    }

    /// <summary>
    /// Creates the obstacle prefabs for the stage held in SaveLoadManager, then redraws the grid.
    /// </summary>
    void LoadHurdle()
    {
        int _hurdlenum = 0;
        // Turns theme and stage into an absolute stage number at 60 stages per theme. For example,
        // theme 2 stage 5 gives 65.
        int _finalstage = (SaveLoadManager.Instance.GetNowStage() + (SaveLoadManager.Instance.GetNowTema() - 1) * 60);
        // Counts hurdles by probing "<stage>_0", "<stage>_1" and so on, stopping at the first
        // missing key. Entries after a gap are never loaded.
        while (true)
        {
            if (DataBase.Instance.hurdleList.ContainsKey(_finalstage + "_" + _hurdlenum))
            {
                _hurdlenum += 1;
            }
            else
            {
                break;
            }
        }
        for (int i = 0; i < _hurdlenum; i++)
        {
            tempObj1 = Resources.Load("Hurdle/" + DataBase.Instance.hurdleList[_finalstage + "_" + i].name) as GameObject;
            tempObj2 = Instantiate(tempObj1) as GameObject;
            // Setting transform.parent keeps the world transform, so the local scale is changed by
            // the new parent. The next line puts back the prefab's own local scale.
            tempObj2.transform.parent = root_hurdle;
            tempObj2.transform.localScale = tempObj1.transform.localScale;
            // Each hurdle gets its row, column, prefab name and its index in the list.
            tempObj2.GetComponent<Hurdle>().Init(DataBase.Instance.hurdleList[_finalstage + "_" + i].row, DataBase.Instance.hurdleList[_finalstage + "_" + i].col, DataBase.Instance.hurdleList[_finalstage + "_" + i].name, i);
        }
        LoadMoMonster();
    }

    //몬스터로드이미지를 클릭했을때
    void ClickMonster(GameObject g)
    {
        // The clicked card's name is a monster type number. int.Parse throws if it is not numeric,
        // and MonsterPlacement later uses sprite_name to choose the sprite collection.
        sprite_name = int.Parse(g.name);
        // Turns on the cursor image, which AnimationLoop then keeps under the mouse.
        _monster_Img.SetActive(true);
        for(int i = 0; i < DataBase.Instance.gameCollect[DataBase.Instance.FindMonsterName(sprite_name.ToString())].materials.Length; i++)
        {
            DataBase.Instance.gameCollect[DataBase.Instance.FindMonsterName(sprite_name.ToString())].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        _monster_Img.GetComponent<tk2dSprite>().SetSprite(DataBase.Instance.gameCollect[DataBase.Instance.FindMonsterName(sprite_name.ToString())], 0);
        // The cursor image carries the chosen type and level in its child names. MonsterPlacement
        // copies them from here into the cell it fills.
        _monster_Img.transform.Find("name").GetChild(0).name = g.name;
        // The level comes from the card's own lv input, or "1" when that input is empty.
        if (g.transform.Find("lv").GetComponent<UIInput>().value.Length > 0)
        {
            _monster_Img.transform.Find("Lv").GetChild(0).name = g.transform.Find("lv").GetComponent<UIInput>().value;
        }
        else
        {
            _monster_Img.transform.Find("Lv").GetChild(0).name = "1";
        }
    }

    /// <summary>
    /// The button name has the form "&lt;slot&gt;_&lt;action&gt;". Action 0 lowers the grade and
    /// stops at 0, action 1 raises it and stops at 3, and action 2 moves to the next type, wrapping
    /// from 4 back to 0. A name without an underscore makes index [1] throw.
    /// </summary>
    void PetChange(GameObject g)
    {
        string str = g.name;
        print(str);
        if(str.Split('_')[0] == "0")
        {
            if (str.Split('_')[1] == "0")
            {
                _pet0_Grade--;
                if(_pet0_Grade < 0)
                {
                    _pet0_Grade = 0;
                }
            }
            else if (str.Split('_')[1] == "1")
            {
                _pet0_Grade++;
                if (_pet0_Grade > 3)
                {
                    _pet0_Grade = 3;
                }
            }
            else if (str.Split('_')[1] == "2")
            {
                // Example: button "1_2" with _pet1_Type at 4 changes it to 0.
                _pet0_Type++;
                if (_pet0_Type > 4)
                {
                    _pet0_Type = 0;
                }
            }
        }
        else if (str.Split('_')[0] == "1")
        {
            if (str.Split('_')[1] == "0")
            {
                _pet1_Grade--;
                if (_pet1_Grade < 0)
                {
                    _pet1_Grade = 0;
                }
            }
            else if (str.Split('_')[1] == "1")
            {
                _pet1_Grade++;
                if (_pet1_Grade > 3)
                {
                    _pet1_Grade = 3;
                }
            }
            else if (str.Split('_')[1] == "2")
            {
                _pet1_Type++;
                if (_pet1_Type > 4)
                {
                    _pet1_Type = 0;
                }
            }
        }
        // The grade arrows are shown only for types above 0, because type 0 has a single grade.
        if (_pet0_Type > 0) { _pet0_buttonL.SetActive(true); _pet0_buttonR.SetActive(true); }
        else { _pet0_buttonL.SetActive(false); _pet0_buttonR.SetActive(false); }
        if (_pet1_Type > 0) { _pet1_buttonL.SetActive(true); _pet1_buttonR.SetActive(true); }
        else { _pet1_buttonL.SetActive(false); _pet1_buttonR.SetActive(false); }
        // Applies the new type and grade to the sprites and the name pairs.
        PetChange();
    }

    /// <summary>
    /// Sets the tk2d/BlendVertexColor shader on every material of the named DataBase collection and
    /// returns that collection. The name must exist as a key in gameCollect.
    /// </summary>
    tk2dSpriteCollectionData GetCollection(string name)
    {
        for (int i = 0; i < DataBase.Instance.gameCollect[name].materials.Length; i++)
        {
            DataBase.Instance.gameCollect[name].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
        }
        return DataBase.Instance.gameCollect[name];
    }

    /// <summary>
    /// Turns _pet0_Type and _pet1_Type with their grades into sprites, local positions and the pet0
    /// and pet1 name pairs. Each collection is named "pet_" + type name + grade name, and each
    /// sprite starts on frame idle_0.
    /// </summary>
    void PetChange()
    {
        // Type 0 has a single grade, so its grade is forced to 0 before the branches below read
        // it.
        if(_pet0_Type == 0)
        {
            _pet0_Grade = 0;
        }
        if (_pet1_Type == 0)
        {
            _pet1_Grade = 0;
        }

        if(_pet0_Type == 0)
        {
            pet0[0] = "jjuguri";
            pet0[1] = "jjuguri";
            // Type 0 does not set a position, so the sprite keeps the position from the previous
            // pet.
            _pet0.SetSprite(GetCollection("pet_jjugurijjuguri"), "idle_0");
        }
        else if(_pet0_Type == 1)
        {
            // For types 1 to 4, a grade outside 0 to 3 matches no branch. The type name changes
            // but the grade name and sprite stay as they were.
            pet0[0] = "air";
            if (_pet0_Grade == 0)
            {
                pet0[1] = "lowest";
                _pet0.SetSprite(GetCollection("pet_airlowest"), "idle_0");
                _pet0.transform.localPosition = new Vector2(7.6f, -40f);
            }
            else if (_pet0_Grade == 1)
            {
                pet0[1] = "lower";
                _pet0.SetSprite(GetCollection("pet_airlower"), "idle_0");
                _pet0.transform.localPosition = new Vector2(7.6f, -40f);
            }
            else if (_pet0_Grade == 2)
            {
                pet0[1] = "middle0";
                _pet0.SetSprite(GetCollection("pet_airmiddle0"), "idle_0");
                _pet0.transform.localPosition = new Vector2(7.6f, 52f);
            }
            else if (_pet0_Grade == 3)
            {
                pet0[1] = "middle1";
                _pet0.SetSprite(GetCollection("pet_airmiddle1"), "idle_0");
                _pet0.transform.localPosition = new Vector2(-25f, 52f);
            }
        }
        else if(_pet0_Type == 2)
        {
            pet0[0] = "earth";
            if (_pet0_Grade == 0)
            {
                pet0[1] = "lowest";
                _pet0.SetSprite(GetCollection("pet_earthlowest"), "idle_0");
                _pet0.transform.localPosition = new Vector2(20f, -56f);
            }
            else if (_pet0_Grade == 1)
            {
                pet0[1] = "lower";
                _pet0.SetSprite(GetCollection("pet_earthlower"), "idle_0");
                _pet0.transform.localPosition = new Vector2(20f, -73f);
            }
            else if (_pet0_Grade == 2)
            {
                pet0[1] = "middle0";
                _pet0.SetSprite(GetCollection("pet_earthmiddle0"), "idle_0");
                _pet0.transform.localPosition = new Vector2(3.5f, 38f);
            }
            else if (_pet0_Grade == 3)
            {
                pet0[1] = "middle1";
                _pet0.SetSprite(GetCollection("pet_earthmiddle1"), "idle_0");
                _pet0.transform.localPosition = new Vector2(3.5f, 38f);
            }
        }
        else if(_pet0_Type == 3)
        {
            pet0[0] = "fire";
            if (_pet0_Grade == 0)
            {
                pet0[1] = "lowest";
                _pet0.SetSprite(GetCollection("pet_firelowest"), "idle_0");
                _pet0.transform.localPosition = new Vector2(0f, -24f);
            }
            else if (_pet0_Grade == 1)
            {
                pet0[1] = "lower";
                _pet0.SetSprite(GetCollection("pet_firelower"), "idle_0");
                _pet0.transform.localPosition = new Vector2(0f, -24f);
            }
            else if (_pet0_Grade == 2)
            {
                pet0[1] = "middle0";
                _pet0.SetSprite(GetCollection("pet_firemiddle0"), "idle_0");
                _pet0.transform.localPosition = new Vector2(0f, 50f);
            }
            else if (_pet0_Grade == 3)
            {
                pet0[1] = "middle1";
                _pet0.SetSprite(GetCollection("pet_firemiddle1"), "idle_0");
                _pet0.transform.localPosition = new Vector2(10f, 50f);
            }
        }
        else if(_pet0_Type == 4)
        {
            pet0[0] = "water";
            if (_pet0_Grade == 0)
            {
                pet0[1] = "lowest";
                _pet0.SetSprite(GetCollection("pet_waterlowest"), "idle_0");
                _pet0.transform.localPosition = new Vector2(10f, -37f);
            }
            else if (_pet0_Grade == 1)
            {
                pet0[1] = "lower";
                _pet0.SetSprite(GetCollection("pet_waterlower"), "idle_0");
                _pet0.transform.localPosition = new Vector2(10f, -37f);
            }
            else if (_pet0_Grade == 2)
            {
                pet0[1] = "middle0";
                _pet0.SetSprite(GetCollection("pet_watermiddle0"), "idle_0");
                _pet0.transform.localPosition = new Vector2(10f, 50f);
            }
            else if (_pet0_Grade == 3)
            {
                pet0[1] = "middle1";
                _pet0.SetSprite(GetCollection("pet_watermiddle1"), "idle_0");
                _pet0.transform.localPosition = new Vector2(10f, 50f);
            }
        }

        // Same mapping as slot 0, applied to _pet1.
        if (_pet1_Type == 0)
        {
            pet1[0] = "jjuguri";
            pet1[1] = "jjuguri";
            _pet1.SetSprite(GetCollection("pet_jjugurijjuguri"), "idle_0");
        }
        else if (_pet1_Type == 1)
        {
            pet1[0] = "air";
            if (_pet1_Grade == 0)
            {
                pet1[1] = "lowest";
                _pet1.SetSprite(GetCollection("pet_airlowest"), "idle_0");
                _pet1.transform.localPosition = new Vector2(7.6f, -40f);
            }
            else if (_pet1_Grade == 1)
            {
                pet1[1] = "lower";
                _pet1.SetSprite(GetCollection("pet_airlower"), "idle_0");
                _pet1.transform.localPosition = new Vector2(7.6f, -40f);
            }
            else if (_pet1_Grade == 2)
            {
                pet1[1] = "middle0";
                _pet1.SetSprite(GetCollection("pet_airmiddle0"), "idle_0");
                _pet1.transform.localPosition = new Vector2(7.6f, 52f);
            }
            else if (_pet1_Grade == 3)
            {
                pet1[1] = "middle1";
                _pet1.SetSprite(GetCollection("pet_airmiddle1"), "idle_0");
                _pet1.transform.localPosition = new Vector2(-25f, 52f);
            }
        }
        else if (_pet1_Type == 2)
        {
            pet1[0] = "earth";
            if (_pet1_Grade == 0)
            {
                pet1[1] = "lowest";
                _pet1.SetSprite(GetCollection("pet_earthlowest"), "idle_0");
                _pet1.transform.localPosition = new Vector2(20f, -56f);
            }
            else if (_pet1_Grade == 1)
            {
                pet1[1] = "lower";
                _pet1.SetSprite(GetCollection("pet_earthlower"), "idle_0");
                _pet1.transform.localPosition = new Vector2(20f, -73f);
            }
            else if (_pet1_Grade == 2)
            {
                pet1[1] = "middle0";
                _pet1.SetSprite(GetCollection("pet_earthmiddle0"), "idle_0");
                _pet1.transform.localPosition = new Vector2(3.5f, 38f);
            }
            else if (_pet1_Grade == 3)
            {
                pet1[1] = "middle1";
                _pet1.SetSprite(GetCollection("pet_earthmiddle1"), "idle_0");
                _pet1.transform.localPosition = new Vector2(3.5f, 38f);
            }
        }
        else if (_pet1_Type == 3)
        {
            pet1[0] = "fire";
            if (_pet1_Grade == 0)
            {
                pet1[1] = "lowest";
                _pet1.SetSprite(GetCollection("pet_firelowest"), "idle_0");
                _pet1.transform.localPosition = new Vector2(0f, -24f);
            }
            else if (_pet1_Grade == 1)
            {
                pet1[1] = "lower";
                _pet1.SetSprite(GetCollection("pet_firelower"), "idle_0");
                _pet1.transform.localPosition = new Vector2(0f, -24f);
            }
            else if (_pet1_Grade == 2)
            {
                pet1[1] = "middle0";
                _pet1.SetSprite(GetCollection("pet_firemiddle0"), "idle_0");
                _pet1.transform.localPosition = new Vector2(0f, 50f);
            }
            else if (_pet1_Grade == 3)
            {
                pet1[1] = "middle1";
                _pet1.SetSprite(GetCollection("pet_firemiddle1"), "idle_0");
                _pet1.transform.localPosition = new Vector2(10f, 50f);
            }
        }
        else if (_pet1_Type == 4)
        {
            pet1[0] = "water";
            if (_pet1_Grade == 0)
            {
                pet1[1] = "lowest";
                _pet1.SetSprite(GetCollection("pet_waterlowest"), "idle_0");
                _pet1.transform.localPosition = new Vector2(10f, -37f);
            }
            else if (_pet1_Grade == 1)
            {
                pet1[1] = "lower";
                _pet1.SetSprite(GetCollection("pet_waterlower"), "idle_0");
                _pet1.transform.localPosition = new Vector2(10f, -37f);
            }
            else if (_pet1_Grade == 2)
            {
                pet1[1] = "middle0";
                _pet1.SetSprite(GetCollection("pet_watermiddle0"), "idle_0");
                _pet1.transform.localPosition = new Vector2(10f, 50f);
            }
            else if (_pet1_Grade == 3)
            {
                pet1[1] = "middle1";
                _pet1.SetSprite(GetCollection("pet_watermiddle1"), "idle_0");
                _pet1.transform.localPosition = new Vector2(10f, 50f);
            }
        }
    }

    /// <summary>
    /// Button "0" selects the previous character and "1" the next, wrapping within 0 to 3. For
    /// example, "0" at type 0 gives 3. Any other name only reapplies the current character.
    /// </summary>
    void CharChange(GameObject g)
    {
        switch (g.name)
        {
            case "0"://-
                _char_Type--;
                if (_char_Type < 0)
                {
                    _char_Type = 3;
                }
                break;
            case "1"://+
                _char_Type++;
                if (_char_Type > 3)
                {
                    _char_Type = 0;
                }
                break;
        }
        CharChange();
    }

    /// <summary>
    /// Switches the character sprite and restarts AnimationLoop with the new frame prefix.
    /// </summary>
    void CharChange()
    {
        // AnimationLoop is started by name, so stopping it by name here ends the running loop.
        // Restarting afterward means only one loop runs at a time.
        StopCoroutine("AnimationLoop");
        if(_char_Type == 0)
        {
            // The prefix is joined with idle_<n> in AnimationLoop, so it must match the frame
            // names in the character's collection.
            _charname = "orc_";
            _char.SetSprite(GetCollection("char_hark"), "orc_idle_0");
        }
        else if(_char_Type == 1)
        {
            _charname = "fra_";
            _char.SetSprite(GetCollection("char_frank"), "fra_idle_0");
        }
        else if (_char_Type == 2)
        {
            _charname = "miho_";
            _char.SetSprite(GetCollection("char_miho"), "miho_idle_0");
        }
        else if(_char_Type == 3)
        {
            _charname = "dra_";
            _char.SetSprite(GetCollection("char_drain"), "dra_idle_0");
        }
        StartCoroutine("AnimationLoop");
    }

    /// <summary>
    /// Each scrollN button steps that slot through the indexes 0 to 5 and wraps back to 0. Index 5
    /// is the empty slot.
    /// </summary>
    void ScrollChange(GameObject g)
    {
        switch (g.name)
        {
            case "scroll0":
                _scroll_Type[0]++;
                if (_scroll_Type[0] > 5)
                {
                    _scroll_Type[0] = 0;
                }
                break;
            case "scroll1":
                _scroll_Type[1]++;
                if (_scroll_Type[1] > 5)
                {
                    _scroll_Type[1] = 0;
                }
                break;
            case "scroll2":
                _scroll_Type[2]++;
                if (_scroll_Type[2] > 5)
                {
                    _scroll_Type[2] = 0;
                }
                break;
            case "scroll3":
                _scroll_Type[3]++;
                if (_scroll_Type[3] > 5)
                {
                    _scroll_Type[3] = 0;
                }
                break;
        }
        ScrollChange();
    }

    /// <summary>
    /// Sprite names by scroll index. The last entry is the empty slot, and ScrollChange strips the
    /// scroll_ prefix from the others to get the stored name.
    /// </summary>
    string[] _scroll_name = { "scroll_electric", "scroll_heal", "scroll_ice", "scroll_meteo", "scroll_tornado", "" };
    /// <summary>
    /// Selected index for each of the four scroll slots. The values run from 0 to 5 and index into
    /// _scroll_name.
    /// </summary>
    int[] _scroll_Type = new int[4];
    /// <summary>
    /// Applies _scroll_Type to the slot sprites and to the scroll names that are saved and sent to
    /// the game.
    /// </summary>
    void ScrollChange()
    {
        // The loop runs over the inspector array, so _scroll must not be longer than the
        // four-entry scroll and _scroll_Type arrays.
        for (int i = 0; i < _scroll.Length; i++)
        {
            _scroll[i].spriteName = _scroll_name[_scroll_Type[i]];
            if (_scroll_Type[i] != 5)
            {
                // For example, "scroll_ice" split on the underscore gives "ice".
                scroll[i] = _scroll_name[_scroll_Type[i]].Split('_')[1];
            }
            else
            {
                scroll[i] = string.Empty;
            }
        }
    }

    /// <summary>
    /// Shows the loadout page: the soldier cards, the level and panel objects on _open except
    /// _open[4], with the monster pages, the cursor image and the time label hidden.
    /// </summary>
    void openSol()
    {
        Card[0].SetActive(true);
        for (int i = 1; i < Card.Length; i++)
        {
            Card[i].SetActive(false);
        }
        _open[0].SetActive(true);
        _open[1].SetActive(true);
        _open[2].SetActive(true);
        _open[3].SetActive(true);
        _open[4].SetActive(false);
        _open[5].SetActive(true);
        _monster_Img.SetActive(false);
        Title[2].SetActive(false);
    }

    /// <summary>
    /// Shows the grid-editing view by reversing openSol's toggles. The monster card pages are left
    /// to CardChange, and the load and save messages are cleared.
    /// </summary>
    void openMonster()
    {
        Card[0].SetActive(false);
        _open[0].SetActive(false);
        _open[1].SetActive(false);
        _open[2].SetActive(false);
        _open[3].SetActive(false);
        _open[4].SetActive(true);
        _open[5].SetActive(false);
        Title[0].SetActive(false);
        Title[1].SetActive(false);
        Title[2].SetActive(true);
    }

    //보이는 카드 바꾸기
    void CardChange(GameObject g)
    {
        // Hides every card page, Card[0] included. Then "buntN" for N from 2 to 11 shows
        // Card[N−1], and "bunt1" only hides the cursor image. Any other name leaves every page
        // hidden.
        string _buttonname = g.name;
        //우선 전체오브젝트 false 한다
        for (int i = 0; i < Card.Length; i++)
        {
            Card[i].SetActive(false);
        }

        switch (_buttonname)
        {
            case "bunt1":
                _monster_Img.SetActive(false);
                break;
            case "bunt2":
                Card[1].SetActive(true);
                break;
            case "bunt3":
                Card[2].SetActive(true);
                break;
            case "bunt4":
                Card[3].SetActive(true);
                break;
            case "bunt5":
                Card[4].SetActive(true);
                break;
            case "bunt6":
                Card[5].SetActive(true);
                break;
            case "bunt7":
                Card[6].SetActive(true);
                break;
            case "bunt8":
                Card[7].SetActive(true);
                break;
            case "bunt9":
                Card[8].SetActive(true);
                break;
            case "bunt10":
                Card[9].SetActive(true);
                break;
            case "bunt11":
                Card[10].SetActive(true);
                break;
        }
    }

    //틀이동버튼
    void map_move(GameObject g)
    {
        // ">>" moves one page right and any other name moves one page left, stopping at 0. Page 0
        // is the loadout view and every later page is grid editing.
        string temp = g.name;
        if (temp == ">>")
        {
            map_num += 1;
            // The meta labels are hidden whenever the view moves right and come back only when it
            // reaches page 0.
            label_stagemeta.enabled = false; label_stageinfo.enabled = false;
        }
        else
        {
            map_num -= 1;
            if (map_num <= 0)
            {
                map_num = 0;
                label_stagemeta.enabled = true; label_stageinfo.enabled = true;
            }
        }
        // Each page is 1250 units wide, so page 2 puts the camera at x = 2500.
        Camera.main.transform.localPosition = new Vector2(map_num * 1250, 0f);
        if (map_num == 0)
        {
            openSol();
        }
        else
        {
            openMonster();
        }
    }

    /// <summary>
    /// Called with a cell's sprite object. It copies the monster held by the cursor image into that
    /// cell, and does nothing while no monster is picked.
    /// </summary>
    public void MonsterPlacement(GameObject g)
    {
        if(_monster_Img.activeSelf)
        {
            g.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
            // The offset and scale table is keyed by the cursor's type and must match the one in
            // LoadMoMonster. A type not listed keeps the sprite's previous local position.
            switch (_monster_Img.transform.Find("name").GetChild(0).name)
            {
                case "0":
                case "1":
                case "2":
                case "3":
                case "46":
                case "47":
                case "48":
                case "49":
                case "33":
                    g.transform.localPosition = new Vector3(-19f, 26f, 0f);
                    break;
                case "4":
                case "5":
                case "6":
                case "7":
                    g.transform.localPosition = new Vector3(0f, 0f, 0f);
                    break;
                case "8":
                case "9":
                case "10":
                case "11":
                case "12":
                case "13":
                    g.transform.localPosition = new Vector3(-6f, 9f, 0f);
                    break;
                case "14":
                    g.transform.localPosition = new Vector3(1f, 9f, 0f);
                    break;
                case "15":
                    g.transform.localPosition = new Vector3(15f, 25f, 0f);
                    break;
                case "36":
                case "204":
                    g.transform.localPosition = new Vector3(15f, 25f, 0f);
                    g.transform.localScale = new Vector3(0.7f, 0.7f, 0f);
                    break;
                case "16":
                    g.transform.localPosition = new Vector3(40f, -1f, 0f);
                    break;
                case "24":
                case "23":
                    g.transform.localPosition = new Vector3(1f, 9f, 0f);
                    break;
                case "19":
                    g.transform.localPosition = new Vector3(22f, -34f, 0f);
                    break;
                case "18":
                case "17":
                case "51":
                case "50":
                case "21":
                case "22":
                case "203":
                    g.transform.localPosition = new Vector3(12f, 9f, 0f);
                    break;
                case "20":
                    g.transform.localPosition = new Vector3(-8f, -10f, 0f);
                    break;
                case "25":
                    g.transform.localPosition = new Vector3(-3f, 25f, 0f);
                    g.transform.localScale = new Vector3(0.7f, 0.7f, 0f);
                    break;
                case "27":
                case "28":
                case "29":
                case "205":
                    g.transform.localPosition = new Vector3(4f, 25f, 0f);
                    break;
                case "30":
                    g.transform.localPosition = new Vector3(-12f, 15f, 0f);
                    break;
                case "31":
                case "32":
                    g.transform.localPosition = new Vector3(-12f, -40f, 0f);
                    break;
                case "34":
                case "35":
                    g.transform.localPosition = new Vector3(-17f, 6f, 0f);
                    g.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "37":
                case "38":
                    g.transform.localPosition = new Vector3(-5f, 6f, 0f);
                    g.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "39":
                    g.transform.localPosition = new Vector3(10f, 39f, 0f);
                    g.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "40":
                case "42":
                case "45":
                case "43":
                case "44":
                case "41":
                case "201":
                case "202":
                    g.transform.localPosition = new Vector3(10f, 5f, 0f);
                    g.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "103":
                    g.transform.localPosition = new Vector3(-66f, 5f, 0f);
                    g.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "104":
                    g.transform.localPosition = new Vector3(-3f, 20f, 0f);
                    g.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
                    break;
                case "108":
                case "200":
                case "107":
                case "102":
                case "111":
                case "100":
                case "106":
                case "105":
                case "101":
                    g.transform.localPosition = new Vector3(-14f, 20f, 0f);
                    g.transform.localScale = new Vector3(0.7f, 0.7f, 0f);
                    break;
                case "300":
                case "301":
                case "302":
                case "303":
                    g.transform.localPosition = new Vector3(-14f, 20f, 0f);
                    g.transform.localScale = new Vector3(1f, 1f, 0f);
                    break;
            }

            // The sprite comes from sprite_name, which ClickMonster set when the monster was
            // picked.
            for (int i = 0; i < DataBase.Instance.gameCollect[DataBase.Instance.FindMonsterName(sprite_name.ToString())].materials.Length; i++)
            {
                DataBase.Instance.gameCollect[DataBase.Instance.FindMonsterName(sprite_name.ToString())].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
            }
            g.GetComponent<tk2dSprite>().SetSprite(DataBase.Instance.gameCollect[DataBase.Instance.FindMonsterName(sprite_name.ToString())], 0);
            // An active sprite is what the save methods look for, so this line makes the cell
            // count as occupied.
            g.SetActive(true);
            // Writes the type and level into the cell's name and Lv children. The save methods
            // read them from there.
            g.transform.parent.Find("name").GetChild(0).name = _monster_Img.transform.Find("name").GetChild(0).name;
            g.transform.parent.Find("Lv").GetChild(0).name = _monster_Img.transform.Find("Lv").GetChild(0).name;
        }
    }

    /// <summary>
    /// Copies the tool loadout into the keys and SaveLoadManager state the game reads: the selected
    /// character and its level, the pet inventory and equipped pets, scroll levels and inventory,
    /// and each soldier's count and level. It ends with AutoSave so the tool keys match.
    /// </summary>
    void LoadStartInfo()
    {
        int temp;
        // The character level comes from _open[2], or 1 when the field is empty.
        if (_open[2].transform.Find("lv").GetComponent<UIInput>().value.Length > 0)
        {
            temp = int.Parse(_open[2].transform.Find("lv").GetComponent<UIInput>().value);
        }
        else
        {
            temp = 1;
        }
        PlayerPrefs.SetString("selectchar", Constants.NAMELIST_CHAR[_char_Type]);
        PlayerPrefs.SetInt("charlevel_" + Constants.NAMELIST_CHAR[_char_Type], temp);

        // An empty pet level field gives level 0 and clears that equip slot. A non-empty field is
        // parsed, and int.Parse throws on non-numeric text.
        if (_open[0].transform.Find("lv").GetComponent<UIInput>().value.Length > 0)
        {
            pet0_Lv = int.Parse(_open[0].transform.Find("lv").GetComponent<UIInput>().value);
        }
        else
        {
            pet0_Lv = 0;
            SaveLoadManager.Instance.equippet[0] = "";
        }
        if (_open[1].transform.Find("lv").GetComponent<UIInput>().value.Length > 0)
        {
            pet1_Lv = int.Parse(_open[1].transform.Find("lv").GetComponent<UIInput>().value);
        }
        else
        {
            pet1_Lv = 0;
            SaveLoadManager.Instance.equippet[1] = "";
        }
        // The pet inventory is cleared first, so adding the fixed keys test0 and test1 cannot hit
        // a duplicate key.
        SaveLoadManager.Instance.petInven.Clear();
        if (pet0_Lv != 0)
        {
            SaveLoadManager.Instance.petInven.Add("test0", new SaveLoadManager._tagPetInven(pet0[0], pet0[1], pet0_Lv));
            SaveLoadManager.Instance.SetEquipPet_Tool(0,"test0");
        }
        if (pet1_Lv != 0)
        {
            SaveLoadManager.Instance.petInven.Add("test1", new SaveLoadManager._tagPetInven(pet1[0], pet1[1], pet1_Lv));
            SaveLoadManager.Instance.SetEquipPet_Tool(1, "test1");
        }
        // Levels are keyed by scroll name. If two slots hold the same scroll, the later slot's
        // level is the one kept, and empty slots share the key "scroll_level_".
        PlayerPrefs.SetInt("scroll_level_" + scroll[0], int.Parse(scrolllevel_0.value));
        PlayerPrefs.SetInt("scroll_level_" + scroll[1], int.Parse(scrolllevel_1.value));
        PlayerPrefs.SetInt("scroll_level_" + scroll[2], int.Parse(scrolllevel_2.value));
        PlayerPrefs.SetInt("scroll_level_" + scroll[3], int.Parse(scrolllevel_3.value));

        // Cleared before the four fixed keys are added, for the same duplicate-key reason as the
        // pet inventory.
        SaveLoadManager.Instance.scrollInven.Clear();
        SaveLoadManager.Instance.scrollInven.Add("testscroll0", scroll[0]);
        SaveLoadManager.Instance.scrollInven.Add("testscroll1", scroll[1]);
        SaveLoadManager.Instance.scrollInven.Add("testscroll2", scroll[2]);
        SaveLoadManager.Instance.scrollInven.Add("testscroll3", scroll[3]);

        string strharry;
        int[] _countstarr = new int[8];
        int[] _levelstarr = new int[8];
        // Soldier fields that are empty fall back to level 1 and count 0.
        for (int i = 0; i < 8; i++)
        {
            if (Card[0].transform.Find("card_" + i).Find("lv").GetComponent<UIInput>().value.Length > 0)
            {
                _levelstarr[i] = int.Parse(Card[0].transform.Find("card_" + i).Find("lv").GetComponent<UIInput>().value);
            }
            else
            {
                _levelstarr[i] = 1;
            }

            if (Card[0].transform.Find("card_" + i).Find("count").GetComponent<UIInput>().value.Length > 0)
            {
                _countstarr[i] = int.Parse(Card[0].transform.Find("card_" + i).Find("count").GetComponent<UIInput>().value);
            }
            else
            {
                _countstarr[i] = 0;
            }
        }

        for (int i = 0; i < 8; i++)
        {
            strharry = "solidier_" + Constants.NAMELIST_SOLIDIER[i];
            PlayerPrefs.SetInt(strharry, _countstarr[i]);
            PlayerPrefs.SetInt("solidier_level_" + Constants.NAMELIST_SOLIDIER[i], _levelstarr[i]);
        }
        PlayerPrefs.Save();
        // Writes the tool_* keys too, so the tool shows the same loadout the next time it opens.
        AutoSave();
    }

    /// <summary>
    /// Starts a stage-mode test. It stores the loadout, asks the server to start the stage, and on
    /// success sets the current theme and stage and loads the Game scene.
    /// </summary>
    IEnumerator GameStart2()
    {
        stage = int.Parse(_Stage_imput.value);
        LoadStartInfo();
        int realstage = stage;
        // The input holds an absolute stage number at 60 stages per theme. For example, 125 gives
        // theme (124 / 60) + 1 = 3 and stage 125 − 120 = 5, and 60 gives theme 1, stage 60.
        int tema = (realstage - 1) / 60 + 1;
        // From here on, the stage field holds the stage number within its theme instead of the
        // absolute number.
        stage = realstage - ((tema - 1) * 60);
        
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("tema", tema);
        form.AddField("stage", stage);
        form.AddField("stagetype", "stage");
        // Called with the request outcome. A reply of "error" or "nosession" opens a popup instead
        // of starting, and a failed request opens popup 1.
        BackGround.ServerCallback sv = (iserror, wwwtext) =>
        {
            DataBase.Instance.selectstage = "stage";
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("TOOLSTART", 0);
                }
                else if (wwwtext == "nosession")
                {
                    BackGround.Instance.OpenErrorPopup("", 2);
                }
                else
                {
                    // Empties the friend character and pets so the battle starts without any left
                    // over from earlier.
                    CommonValue.Instance.game_friendchar = "";
                    CommonValue.Instance.game_friendpet0 = "";
                    CommonValue.Instance.game_friendpet1 = "";
                    SaveLoadManager.Instance.SetNowTema(tema);
                    SaveLoadManager.Instance.SetNowStage(stage);
                    SceneManager.Instance.LoadScene("Game");
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("TOOLSTART", 1);
            }
        };
        // The request runs as a coroutine on BackGround's instance, and this coroutine waits until
        // it ends.
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/startGame.php", "tool_startgame2", sv, true));
    }

    /// <summary>
    /// Starts a daily test for the theme and stage in the daily inputs. On success it sets the
    /// daily theme and stage and loads the Game scene.
    /// </summary>
    IEnumerator GameStart3()
    {
        LoadStartInfo();
        stage = int.Parse(_Stage_imput_daily.value);
        tema = int.Parse(_Tema_imput_daily.value);

        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("tema", tema);
        form.AddField("stage", stage);
        form.AddField("stagetype", "daily");
        // The callback sets selectstage to "daily" first, so the branch below stores the theme and
        // stage through the daily setters.
        BackGround.ServerCallback sv = (iserror, wwwtext) =>
        {
            DataBase.Instance.selectstage = "daily";
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("TOOLSTART3", 0);
                }
                else
                {
                    CommonValue.Instance.game_friendchar = "";
                    CommonValue.Instance.game_friendpet0 = "";
                    CommonValue.Instance.game_friendpet1 = "";
                    if (DataBase.Instance.selectstage == "stage")
                    {
                        SaveLoadManager.Instance.SetNowTema(tema);
                        SaveLoadManager.Instance.SetNowStage(stage);
                    }
                    else if (DataBase.Instance.selectstage == "daily")
                    {
                        SaveLoadManager.Instance.SetDailyTema(tema);
                        SaveLoadManager.Instance.SetDailyStage(stage);
                    }
                    SceneManager.Instance.LoadScene("Game");
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("TOOLSTART3", 0);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/startGame.php", "tool_startgame3", sv, true));
    }

    /// <summary>
    /// Starts an infinity test. The stage is stored in save data and SaveLoadManager before the
    /// request, and the request is sent with theme 0.
    /// </summary>
    IEnumerator GameStart4()
    {
        LoadStartInfo();
        stage = int.Parse(_Stage_imput_infinity.value);
        // The infinity stage is stored in save data before the request, so it is kept even if the
        // server call fails; the battle's loading reads it from GetInfinityStage.
        SaveLoadManager.Instance.SetSaveData("infinitystage", stage.ToString());
        SaveLoadManager.Instance.SetInfinityStage(stage);
        print("stage :" + stage);
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("tema", 0);
        form.AddField("stage", stage);
        form.AddField("stagetype", "infinity");
        BackGround.ServerCallback sv = (iserror, wwwtext) =>
        {
            // With selectstage set to "infinity", neither branch below matches. A successful reply
            // only clears the friend fields and loads the scene.
            DataBase.Instance.selectstage = "infinity";
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("TOOLSTART4", 0);
                }
                else
                {
                    CommonValue.Instance.game_friendchar = "";
                    CommonValue.Instance.game_friendpet0 = "";
                    CommonValue.Instance.game_friendpet1 = "";
                    if (DataBase.Instance.selectstage == "stage")
                    {
                        SaveLoadManager.Instance.SetNowTema(tema);
                        SaveLoadManager.Instance.SetNowStage(stage);
                    }
                    else if (DataBase.Instance.selectstage == "daily")
                    {
                        SaveLoadManager.Instance.SetDailyTema(tema);
                        SaveLoadManager.Instance.SetDailyStage(stage);
                    }
                    SceneManager.Instance.LoadScene("Game");
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("TOOLSTART4", 1);
            }
        };
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/startGame.php", "tool_startgame4", sv, true));
    }

    /// <summary>
    /// Stores the current mode so that menuChange can restore it and its menu when called with a
    /// name other than the three mode buttons.
    /// </summary>
    void datasave()
    {
        PlayerPrefs.SetString("tool_stagetype", stagetype);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Plays the idle animation: every 0.05 seconds it steps num and sets frame idle_&lt;num&gt; on
    /// both pets and the character. It also keeps the cursor image under the mouse.
    /// </summary>
    IEnumerator AnimationLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.05f);
            Vector3 MousePosition;
            MousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // With maxnum 14 the frames run from 0 to 14 and repeat every 15 × 0.05 = 0.75
            // seconds.
            num = num + 1;
            if (num > maxnum)
            {
                num = 0;
            }
            // These two calls are outside the try, so an exception from a pet's SetSprite ends the
            // coroutine.
            _pet0.SetSprite("idle_" + num);
            _pet1.SetSprite("idle_" + num);
            // Exceptions from the character frame or the cursor move are caught and ignored, so
            // the loop keeps running.
            try
            {
                _char.SetSprite(_charname + "idle_" + num);
                if (_monster_Img.activeSelf)
                {
                    MousePosition.z = 0;
                    // The mouse point is converted to world space and z is set to 0, so the cursor
                    // image stays in the z = 0 plane.
                    _monster_Img.transform.position = MousePosition;
                }
            } catch { }
        }
    }

    public tk2dSprite _pet0 = new tk2dSprite();
    public tk2dSprite _pet1 = new tk2dSprite();
    int _pet0_Type;
    int _pet1_Type;
    int _pet0_Grade;
    int _pet1_Grade;
    public tk2dSprite _char = new tk2dSprite();
    int _char_Type;
    string _charname;
    public tk2dSpriteCollectionData[] _pet_collection = new tk2dSpriteCollectionData[17];
    public tk2dSpriteCollectionData[] _char_collection = new tk2dSpriteCollectionData[4];
    public UISprite[] _scroll = new UISprite[4];

    //카드//현재선택된웨이브//모든 카드 현재 레벨//모든 카드 현재 갯수
    public GameObject[] Card = new GameObject[11];
    /// <summary>
    /// Filled by Test from the eight soldier cards on Card[0], one entry per card.
    /// </summary>
    int[] sol_Lv = new int[8];
    int[] sol_Count = new int[8];

    /// <summary>
    /// The entries from the last loaded file, in file order. LoadMoMonster draws the grid from this
    /// list.
    /// </summary>
    public List<CreateInfo> createInfo = new List<CreateInfo>();
    /// <summary>
    /// Rebuilt on every save and serialized as the stageInfo array.
    /// </summary>
    public List<_SaveDate> SaveDate = new List<_SaveDate>();

    /// <summary>
    /// Panel objects that openSol and openMonster switch. _open[0], _open[1] and _open[2] each hold
    /// an lv input, for pet 0, pet 1 and the character level respectively.
    /// </summary>
    public GameObject[] _open = new GameObject[6];

    /// <summary>
    /// Filled by Test from the level inputs.
    /// </summary>
    int _pet0_Lv;
    int _pet1_LV;
    /// <summary>
    /// Pet levels that LoadSaveInfo sets from PlayerPrefs and LoadStartInfo sets from the level
    /// inputs. A value of 0 leaves that pet out of the inventory.
    /// </summary>
    int pet0_Lv;
    int pet1_Lv;
    int _char_Lv;

    /// <summary>
    /// Title[0] shows the load message, Title[1] the save message and Title[2] the current time
    /// step.
    /// </summary>
    public GameObject[] Title = new GameObject[3];

    /// <summary>
    /// Absolute stage number for stage mode, used by Load, CheckMeta, GameStart2 and the stage save
    /// path.
    /// </summary>
    public UIInput _Stage_imput;
    /// <summary>
    /// Seconds per grid column. Empty means 0.5.
    /// </summary>
    public UIInput _Time_imput;
    public UIInput _Stage_imput_daily;
    public UIInput _Tema_imput_daily;
    public UIInput _Stage_imput_infinity;

    private TextAsset t;
    private string text;
    private JObject googleSearch;
    private IList<JToken> results;

    /// <summary>
    /// Stage number of the current operation. Depending on the caller it is an absolute stage, a
    /// number within a theme, a daily stage or an infinity stage. It also forms the key into
    /// DataBase's gate data.
    /// </summary>
    [HideInInspector]
    public int stage;
    /// <summary>
    /// Theme number used by daily mode.
    /// </summary>
    [HideInInspector]
    public int tema;

    [HideInInspector]
    public float[] gateXpos;//게이트들의 x 좌표들이 들어감.
    [HideInInspector]
    public int[] gateCol;//게이트들의 Col 값들이 들어감.
    [HideInInspector]
    public int[] X_RIGHT;//공성병기의 max x좌표

    /// <summary>
    /// Current page index for map_move. It is never below 0.
    /// </summary>
    int map_num = 0;
    public GameObject _map_UI;
    /// <summary>
    /// Parent of the 200 grid columns built by start_col.
    /// </summary>
    public GameObject _map;
    /// <summary>
    /// Cursor image for the picked monster. While it is active it follows the mouse, and it carries
    /// the type and level that MonsterPlacement copies.
    /// </summary>
    public GameObject _monster_Img;
    /// <summary>
    /// Type number of the monster last picked in ClickMonster.
    /// </summary>
    int sprite_name;
    /// <summary>
    /// Seconds per grid column, set by the three load entry points from _Time_imput.
    /// </summary>
    float _time;

    /// <summary>
    /// One spawn entry after loading. time is the gap from the previous entry in seconds, and row
    /// picks one of the 12 grid rows.
    /// </summary>
    public struct CreateInfo // 구조체정의
    {
        public string type;
        public float time;
        public int row;
        /// <summary>
        /// Stored from the file, but LoadMoMonster places an entry only by its time and row.
        /// </summary>
        public int col;
        public int level;

        public CreateInfo(string _type, float _time, int _row, int _col, int _level)
        {
            type = _type;
            time = _time;
            row = _row;
            col = _col;
            level = _level;
        }
    }

    /// <summary>
    /// One entry being saved. Every field is a string, so the JSON holds string values, which the
    /// loaders convert back through _tagSaveLoadManager.
    /// </summary>
    public struct _SaveDate
    {
        public string number;
        public string time;
        public string row;
        public string col;
        public string level;
    }

    /// <summary>
    /// Deserialization target for one stageInfo element. Its field names match the JSON keys
    /// number, time, row, col and level.
    /// </summary>
    public struct _tagSaveLoadManager
    {
        public string number;
        public float time;
        public int row;
        public int col;
        public int level;
    }

    /// <summary>
    /// Gate markers that loadGate positions, indexed 0 to 3 like gateXpos.
    /// </summary>
    public GameObject[] gateObj;
    /// <summary>
    /// Scratch reference used by start_col while it sets each row's collider.
    /// </summary>
    private GameObject row;

    public struct _tagPetInven
    {
        public string type;
        public string grade;
        public int level;

        public _tagPetInven(string _type, string _grade, int _level)
        {
            this.type = _type;
            this.grade = _grade;
            this.level = _level;
        }
    }

    private Dictionary<string, string> saveData;
    private static Dictionary<string, int> awc;
    private static Dictionary<string, int> awd;
    private static Dictionary<string, int> awe;
}
