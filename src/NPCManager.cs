/*
 * Spawns and tracks three fixed-size groups of NPCs on the world's character grid: up to four
 * characters, saved and event animals, and event mobs. It also hands the characters hammer jobs.
 * Start loads the prefabs, sizes the arrays, spawns characters and saved animals, then polls
 * BuildCheck each second. BuildCheck matches idle characters to pending kill, building-upgrade and
 * decoration-delete entries from SaveLoadManager and sends each one along an Astar path to a free
 * cell at its target. Escape, CheckRect and StartNpcManager fan calls out across all three groups.
 * The methods share scratch fields (randRow, randCol, temprow, tempcol, startPoint, endPoint), so
 * each caller reads what GetRandTile or a sampling loop just wrote.
 */
using UnityEngine;

public class NPCManager : MonoBehaviour
{
    public MenuManager menuMng;
    public WorldMap worldmap;

    private GameObject prefab_char;
    private GameObject prefab_animal;
    /// <summary>
    /// Saved pig count plus saved squirrel count; CreateAnimal fills slots 0 up to this value minus
    /// one.
    /// </summary>
    private int MAX_SERVERANIMAL;
    private int MAX_ANIMAL;
    private int MAX_MOB;
    /// <summary>
    /// Slot i belongs to Constants.NAMELIST_CHAR[i] and stays null until that character's saved
    /// level is above zero.
    /// </summary>
    private NPC_Character[] npc_char = new NPC_Character[4];

    private NPC_Character[] npc_animal;
    private NPC_Character[] npc_eventmob;

    /// <summary>
    /// Grid bounds set in Start: row indices 0–101 and column indices 0–83 of worldmap.charmap.
    /// </summary>
    private int charmapRowMax;
    private int charmapColMax;

    /// <summary>
    /// Both points hold the column first and the row second, the order in which they are passed to
    /// Astar.
    /// </summary>
    private int[] startPoint = new int[2];
    private int[] endPoint = new int[2];
    private bool startanimalevent;          //한번만 실행하기 위해.

    /// <summary>
    /// Footprint size in grid cells of the building being targeted, set from its tiletype just
    /// before a cell inside it is sampled.
    /// </summary>
    private int tempcol;
    private int temprow;
    /// <summary>
    /// Written by GetRandTile and by the sampling loops, and read by the caller right after.
    /// </summary>
    private int randRow;
    private int randCol;

    private void Start()
    {
        startanimalevent = false;
        charmapRowMax = 102;
        charmapColMax = 84;
        prefab_char = Resources.Load("UI/npc_char") as GameObject;
        prefab_animal = Resources.Load("UI/npc_animal") as GameObject;
        MAX_ANIMAL = 30;
        MAX_SERVERANIMAL = int.Parse(SaveLoadManager.Instance.GetSaveData("pig")) + int.Parse(SaveLoadManager.Instance.GetSaveData("squirrel"));
        MAX_MOB = 20;
        // The arrays must exist before CreateChar and CreateAnimal below, which write into them.
        npc_animal = new NPC_Character[MAX_ANIMAL];
        npc_eventmob = new NPC_Character[MAX_MOB];
        CreateChar();
        CreateAnimal();
        // From one second after Start, BuildCheck runs every second to hand out new jobs.
        InvokeRepeating("BuildCheck", 1, 1);

        //이벤트
        if (CommonValue.Instance.event_animal = SaveLoadManager.Instance.GetSaveData("event_pigcreate") == "1" ? true : false)
        {
            // event_animal is assigned inside the condition above, so it mirrors the saved
            // event_pigcreate flag ("1" gives true) even when the event does not start.
            StartAnimalEvent();
        }

    }

    private void StartAnimalEvent()
    {
        //한번만 실행하도록 해야 한다.
        if (startanimalevent)
        {
            return;
        }
        // Set before scheduling, so a second call returns early instead of adding another spawner.
        startanimalevent = true;
        // After a one-second delay, CreateAnimal_Event fires every five seconds.
        InvokeRepeating("CreateAnimal_Event", 1, 5);
    }

    /// <summary>
    /// Calls StartAnimation on every existing NPC in all three groups, skipping empty slots, then
    /// schedules BuildCheck to repeat every second.
    /// </summary>
    public void StartNpcManager()
    {
        for (int i = 0; i < MAX_ANIMAL; i++)
        {
            if (npc_animal[i] != null)
            {
                npc_animal[i].StartAnimation();
            }
        }
        for (int i = 0; i < 4; i++)
        {
            if (npc_char[i] != null)
            {
                npc_char[i].StartAnimation();
            }
        }
        for (int i = 0; i < MAX_MOB; i++)
        {
            if (npc_eventmob[i] != null)
            {
                npc_eventmob[i].StartAnimation();
            }
        }
        InvokeRepeating("BuildCheck", 1, 1);
    }

    /// <summary>
    /// Runs CheckHammer on every existing character. BuildCheck calls this first, so each
    /// character's hammer state is refreshed before idle characters are chosen by an empty hammer
    /// index.
    /// </summary>
    public void DeleteBuildCheck()
    {
        for (int i = 0; i < 4; i++)
        {
            if (npc_char[i] != null)
            {
                npc_char[i].CheckHammer();
            }
        }
    }

    /// <summary>
    /// Per-entry flag that is true when some character already carries this entry's key as its
    /// hammer index, so the same entry is not assigned twice.
    /// </summary>
    bool buildLife;
    /// <summary>
    /// Each pass walks three lists in order: kills, building upgrades, then decoration deletes.
    /// Entries that no character holds yet go to characters whose hammer index is empty. A kill or
    /// a delete takes one character, while an upgrade takes up to the charcount of the building's
    /// next level. Because kills are handled first, they claim idle characters before upgrades or
    /// deletes can.
    /// </summary>
    public void BuildCheck()
    {
        DeleteBuildCheck();
        worldmap.SetClearTile();
        foreach (var val in SaveLoadManager.Instance.killList)
        {
            buildLife = false;
            for (int i = 0; i < 4; i++)
            {
                if (npc_char[i] != null)
                {
                    if (npc_char[i].GetHammerIndex() == val.Key)
                    {
                        buildLife = true;
                        break;
                    }
                }
            }
            if (!buildLife)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (npc_char[i] != null)
                    {
                        if (npc_char[i].GetHammerIndex() == string.Empty)
                        {
                            // The sampling below only picks cells at or one step above and left of
                            // the target. If none of them is free, the loop could not finish, so
                            // the entry is skipped on this pass and retried on the next one-second
                            // tick.
                            if (!HasFreeNeighbour(val.Value.GetMyRow(), val.Value.GetMyCol()))
                                break;
                            npc_char[i].SetHammerIndex("kill", val.Key);
                            startPoint[0] = npc_char[i].GetMyCol();
                            startPoint[1] = npc_char[i].GetMyRow();

                            while (true)
                            {
                                // Unity's integer Random.Range excludes its maximum. For a target
                                // at row 10, col 5, the picks are rows 9–10 and columns 4–5; the
                                // target cell (10, 5) itself is rejected, which leaves three
                                // candidates.
                                randRow = Random.Range(val.Value.GetMyRow() - 1, val.Value.GetMyRow() + 1);
                                randCol = Random.Range(val.Value.GetMyCol() - 1, val.Value.GetMyCol() + 1);
                                // Clamping keeps picks on the grid for edge targets; at row 0 the
                                // row pick is always 0.
                                if (randRow < 0)
                                {
                                    randRow = 0;
                                }
                                if (randCol < 0)
                                {
                                    randCol = 0;
                                }
                                if (randRow > charmapRowMax - 1)
                                {
                                    randRow = charmapRowMax - 1;
                                }
                                if (randCol > charmapColMax - 1)
                                {
                                    randCol = charmapColMax - 1;
                                }

                                if (randRow == val.Value.GetMyRow() && randCol == val.Value.GetMyCol())
                                {
                                    continue;
                                }

                                if (worldmap.charmap[randRow, randCol] == 0)
                                    break;
                            }
                            endPoint[0] = randCol;
                            endPoint[1] = randRow;
                            npc_char[i].SetDirPos(new Astar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, "killwalk", "hammer");
                            break;
                        }
                    }
                }
            }
        }
        foreach (var val in SaveLoadManager.Instance.buildingUpgradeList.Keys)
        {
            buildLife = false;
            for (int i = 0; i < 4; i++)
            {
                if (npc_char[i] != null)
                {
                    if (npc_char[i].GetHammerIndex() == val)
                    {
                        buildLife = true;
                        break;
                    }
                }
            }
            if (!buildLife)
            {
                // Reads the stat row for the building's next level. For key "house_1" at saved
                // level 2, the row is "house_3", and its charcount is how many idle characters
                // this upgrade takes.
                int charCount = DataBase.Instance.buildStatList[val.Split('_')[0] + "_" + (SaveLoadManager.Instance.GetBuildingLevel(val.Split('_')[0], val.Split('_')[1]) + 1)].charcount;
                int charBuild = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (npc_char[i] != null)
                    {
                        if (npc_char[i].GetHammerIndex() == string.Empty)
                        {
                            npc_char[i].SetHammerIndex("upgrade", val);
                            startPoint[0] = npc_char[i].GetMyCol();
                            startPoint[1] = npc_char[i].GetMyRow();

                            // Tiletype n gives an n-by-n footprint for tiletypes 1 to 5.
                            switch (DataBase.Instance.buildinfoList[val.Split('_')[0]].tiletype)
                            {
                                case 1:
                                    tempcol = 1;
                                    temprow = 1;
                                    break;
                                case 2:
                                    tempcol = 2;
                                    temprow = 2;
                                    break;
                                case 3:
                                    tempcol = 3;
                                    temprow = 3;
                                    break;
                                case 4:
                                    tempcol = 4;
                                    temprow = 4;
                                    break;
                                case 5:
                                    tempcol = 5;
                                    temprow = 5;
                                    break;
                            }

                            while (true)
                            {
                                // Building positions map to charmap cells as row*2-44 and
                                // col*2-38, two cells per building tile. A building at row 30, col
                                // 25 with tiletype 2 samples rows 16–19 and columns 12–15, since
                                // the upper bound is excluded. The loop repeats until it draws a
                                // free cell.
                                randRow = Random.Range(SaveLoadManager.Instance.GetBuildingPos(val).row * 2 - 44, (SaveLoadManager.Instance.GetBuildingPos(val).row + temprow) * 2 - 44);
                                randCol = Random.Range(SaveLoadManager.Instance.GetBuildingPos(val).col * 2 - 38, (SaveLoadManager.Instance.GetBuildingPos(val).col + tempcol) * 2 - 38);
                                if (worldmap.charmap[randRow, randCol] == 0)
                                    break;
                            }
                            endPoint[0] = randCol;
                            endPoint[1] = randRow;
                            npc_char[i].SetDirPos(new Astar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, "buildwalk", "hammer");
                            // Counts only the characters actually sent, and the break stops once
                            // charCount of them are assigned.
                            charBuild++;
                            if (charBuild >= charCount)
                                break;
                        }
                    }
                }
            }
        }
        //DecoBuilding Delete
        foreach (var val in SaveLoadManager.Instance.decoDeleteList.Keys)
        {
            buildLife = false;
            for (int i = 0; i < 4; i++)
            {
                if (npc_char[i] != null)
                {
                    if (npc_char[i].GetHammerIndex() == val)
                    {
                        buildLife = true;
                        break;
                    }
                }
            }
            if (!buildLife)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (npc_char[i] != null)
                    {
                        if (npc_char[i].GetHammerIndex() == string.Empty)
                        {
                            // Deletion uses the same footprint sampling as upgrades but sends a
                            // single character, tagged "delete".
                            npc_char[i].SetHammerIndex("delete", val);
                            startPoint[0] = npc_char[i].GetMyCol();
                            startPoint[1] = npc_char[i].GetMyRow();

                            switch (DataBase.Instance.buildinfoList[val.Split('_')[0]].tiletype)
                            {
                                case 1:
                                    tempcol = 1;
                                    temprow = 1;
                                    break;
                                case 2:
                                    tempcol = 2;
                                    temprow = 2;
                                    break;
                                case 3:
                                    tempcol = 3;
                                    temprow = 3;
                                    break;
                                case 4:
                                    tempcol = 4;
                                    temprow = 4;
                                    break;
                                case 5:
                                    tempcol = 5;
                                    temprow = 5;
                                    break;
                            }
                            while (true)
                            {
                                randRow = Random.Range(SaveLoadManager.Instance.GetBuildingPos(val).row * 2 - 44, (SaveLoadManager.Instance.GetBuildingPos(val).row + temprow) * 2 - 44);
                                randCol = Random.Range(SaveLoadManager.Instance.GetBuildingPos(val).col * 2 - 38, (SaveLoadManager.Instance.GetBuildingPos(val).col + tempcol) * 2 - 38);
                                if (worldmap.charmap[randRow, randCol] == 0)
                                    break;
                            }
                            endPoint[0] = randCol;
                            endPoint[1] = randRow;
                            npc_char[i].SetDirPos(new Astar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, "buildwalk", "hammer");
                            break;
                        }
                    }
                }
            }
        }
    }

    int tempx;
    int tempy;
    int tempw;
    int temph;
    /// <summary>
    /// Converts the grid rectangle into scaled coordinates and passes both forms to CheckEscape on
    /// every existing NPC in all three groups.
    /// </summary>
    public void Escape(int startrow, int endrow, int startcol, int endcol)
    {
        worldmap.SetClearTile();
        // Columns scale by 17 from 646 and rows by -14 from -616. For example, startcol 10 gives
        // tempx 816, and startrow 5 gives tempy -686.
        tempx = 646 + (int)(startcol * 17f);
        tempw = 646 + (int)(endcol * 17f);
        tempy = -616 + (int)(-startrow * 14f);
        temph = -616 + (int)(-endrow * 14f);
        for (int i = 0; i < 4; i++)
        {
            if (npc_char[i] != null)
            {
                npc_char[i].CheckEscape(tempx, tempw, tempy, temph, startrow, startcol, endrow, endcol);
            }
        }
        for (int i = 0; i < MAX_ANIMAL; i++)
        {
            if (npc_animal[i] != null)
            {
                npc_animal[i].CheckEscape(tempx, tempw, tempy, temph, startrow, startcol, endrow, endcol);
            }
        }
        for (int i = 0; i < MAX_MOB; i++)
        {
            if (npc_eventmob[i] != null)
            {
                npc_eventmob[i].CheckEscape(tempx, tempw, tempy, temph, startrow, startcol, endrow, endcol);
            }
        }
    }
    /// <returns> if return true, Can't build</returns>
    public bool CheckRect(int _startrow, int _startcol, int _endrow, int _endcol)
    {
        // Bounds are inclusive on both ends. Characters block only in the "hammer" state, while
        // animals and mobs block only when "dead" or "deadyield". The first match returns.
        for (int i = 0; i < 4; i++)
        {
            if (npc_char[i] != null)
            {
                if (npc_char[i].GetMyRow() >= _startrow && npc_char[i].GetMyRow() <= _endrow && npc_char[i].GetMyCol() >= _startcol && npc_char[i].GetMyCol() <= _endcol
                    && npc_char[i].GetState() == "hammer")
                {
                    return true;
                }
            }
        }
        for (int i = 0; i < MAX_ANIMAL; i++)
        {
            if (npc_animal[i] != null)
            {
                if (npc_animal[i].GetMyRow() >= _startrow && npc_animal[i].GetMyRow() <= _endrow && npc_animal[i].GetMyCol() >= _startcol && npc_animal[i].GetMyCol() <= _endcol)
                {
                    if (npc_animal[i].GetState() == "dead" || npc_animal[i].GetState() == "deadyield")
                        return true;
                }
            }
        }
        for (int i = 0; i < MAX_MOB; i++)
        {
            if (npc_eventmob[i] != null)
            {
                if (npc_eventmob[i].GetMyRow() >= _startrow && npc_eventmob[i].GetMyRow() <= _endrow && npc_eventmob[i].GetMyCol() >= _startcol && npc_eventmob[i].GetMyCol() <= _endcol)
                {
                    if (npc_eventmob[i].GetState() == "dead" || npc_eventmob[i].GetState() == "deadyield")
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Key of the first saved myzip building: "myzip_" plus the first '|'-separated entry of
    /// GetBuildIndexs("myzip").
    /// </summary>
    string myzipIndex;
    int userRow, userCol;
    int rand;

    /// <summary>
    /// Spawns each character whose level is above zero and that has no object yet, on a random free
    /// cell inside the myzip footprint. It then runs BuildCheck so new characters can take jobs at
    /// once; the early return skips that call too.
    /// </summary>
    public void CreateChar()
    {
        if (SaveLoadManager.Instance.GetMyzipLevel() == 0)          // MyZip이 지어지지 않았다면 Exit
        {
            return;
        }

        for (int i = 0; i < 4; i++)
        {
            if (SaveLoadManager.Instance.GetCharLevel(Constants.NAMELIST_CHAR[i]) > 0)
            {
                if (npc_char[i] == null)
                {
                    GameObject newNpc = Instantiate(prefab_char);
                    // Parented under this manager with unit scale, as in all spawn methods.
                    newNpc.transform.parent = this.transform;
                    newNpc.transform.localScale = Vector3.one;
                    npc_char[i] = newNpc.GetComponent<NPC_Character>();
                    myzipIndex = SaveLoadManager.Instance.GetBuildIndexs("myzip").Split('|')[0];
                    myzipIndex = "myzip_" + myzipIndex;

                    switch (DataBase.Instance.buildinfoList["myzip"].tiletype)
                    {
                        case 1:
                            tempcol = 1;
                            temprow = 1;
                            break;
                        case 2:
                            tempcol = 2;
                            temprow = 2;
                            break;
                        case 3:
                            tempcol = 3;
                            temprow = 3;
                            break;
                        case 4:
                            tempcol = 4;
                            temprow = 4;
                            break;
                        case 5:
                            tempcol = 5;
                            temprow = 5;
                            break;
                    }

                    while (true)
                    {
                        randRow = Random.Range(SaveLoadManager.Instance.GetBuildingPos(myzipIndex).row * 2 - 44, (SaveLoadManager.Instance.GetBuildingPos(myzipIndex).row + temprow) * 2 - 44);
                        randCol = Random.Range(SaveLoadManager.Instance.GetBuildingPos(myzipIndex).col * 2 - 38, (SaveLoadManager.Instance.GetBuildingPos(myzipIndex).col + tempcol) * 2 - 38);
                        if (worldmap.charmap[randRow, randCol] == 0)
                            break;
                    }
                    userRow = randRow;
                    userCol = randCol;
                    // The spawn cell is passed to Init as row, then column.
                    npc_char[i].Init(menuMng, Constants.NAMELIST_CHAR[i], userRow, userCol);
                    npc_char[i].SetState("idle");

                    GetRandTile();
                    startPoint[0] = userCol;
                    startPoint[1] = userRow;
                    endPoint[0] = randCol;
                    endPoint[1] = randRow;
                }
            }
        }
        BuildCheck();
    }
    /// <summary>
    /// Fills empty slots 0 to MAX_SERVERANIMAL-1 at random free cells across the whole grid. Slots
    /// below the saved pig count become pigs and the rest become squirrels, so 3 pigs and 2
    /// squirrels put pigs in slots 0–2 and squirrels in 3–4. Filled slots are kept, so a later call
    /// only refills empty ones.
    /// </summary>
    public void CreateAnimal()
    {
        for (int i = 0; i < MAX_SERVERANIMAL; i++)
        {
            if (npc_animal[i] == null)
            {
                GameObject newNpc = Instantiate(prefab_animal);
                newNpc.transform.parent = this.transform;
                newNpc.transform.localScale = Vector3.one;
                npc_animal[i] = newNpc.GetComponent<NPC_Character>();

                GetRandTile();
                userRow = randRow;
                userCol = randCol;
                if (i < int.Parse(SaveLoadManager.Instance.GetSaveData("pig")))
                {
                    //pig
                    npc_animal[i].Init(menuMng, "pig", userRow, userCol);
                }
                else
                {
                    //squirrel
                    npc_animal[i].Init(menuMng, "squirrel", userRow, userCol);
                }
                npc_animal[i].SetState("idle");
            }
        }
    }

    /// <summary>
    /// Adds at most one animal per call, in the first empty slot of the 30, as a pig or a squirrel
    /// with equal odds (Range(0, 2) yields 0 or 1). Once every slot is filled, a call does nothing.
    /// </summary>
    public void CreateAnimal_Event()
    {
        for (int i = 0; i < MAX_ANIMAL; i++)
        {
            if (npc_animal[i] == null)
            {
                GameObject newNpc = Instantiate(prefab_animal);
                newNpc.transform.parent = this.transform;
                newNpc.transform.localScale = Vector3.one;
                npc_animal[i] = newNpc.GetComponent<NPC_Character>();

                GetRandTile();
                userRow = randRow;
                userCol = randCol;
                int pigorsque = Random.Range(0, 2);
                if (pigorsque == 0)
                {
                    npc_animal[i].Init(menuMng, "pig", userRow, userCol);
                }
                else
                {
                    npc_animal[i].Init(menuMng, "squirrel", userRow, userCol);
                }
                npc_animal[i].SetState("idle");
                break;
            }
        }
    }

    /// <summary>
    /// True when one of the cells the kill-job sampling can pick next to (row, col) is free.
    /// </summary>
    private bool HasFreeNeighbour(int row, int col)
    {
        for (int dr = -1; dr <= 0; dr++)
            for (int dc = -1; dc <= 0; dc++)
            {
                // Clamped exactly as in the kill sampling. For a target at (0, 0), every offset
                // clamps onto the target itself, so the method returns false and the kill is
                // skipped.
                int r = Mathf.Clamp(row + dr, 0, charmapRowMax - 1);
                int c = Mathf.Clamp(col + dc, 0, charmapColMax - 1);
                if ((r != row || c != col) && worldmap.charmap[r, c] == 0)
                    return true;
            }
        return false;
    }

    private void GetRandTile()
    {
        // Samples the whole grid uniformly and retries until it finds a cell whose charmap value
        // is 0.
        while (true)
        {
            randRow = Random.Range(0, charmapRowMax);
            randCol = Random.Range(0, charmapColMax);
            if (worldmap.charmap[randRow, randCol] == 0)
                break;
        }
    }

    /// <summary>
    /// Places a mob with the given name in the first empty slot of the 20, using the animal prefab.
    /// When every slot is occupied, nothing is created.
    /// </summary>
    public void CreateNPCMob(string name)
    {
        for (int i = 0; i < MAX_MOB; i++)
        {
            if (npc_eventmob[i] == null)
            {
                GameObject newNpc = Instantiate(prefab_animal);
                newNpc.transform.parent = this.transform;
                newNpc.transform.localScale = Vector3.one;
                npc_eventmob[i] = newNpc.GetComponent<NPC_Character>();

                GetRandTile();
                userRow = randRow;
                userCol = randCol;
                newNpc.name = "eventmob";
                npc_eventmob[i].Init(menuMng, name, userRow, userCol);
                npc_eventmob[i].SetState("idle");
                break;
            }
        }
    }

    void Update()
    {
    }
}
