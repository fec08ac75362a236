/*
 * Spawns and moves the characters and animals that walk a friend's map. Start sizes the animal
 * array from the friend's pig and squirrel counts, places one worker per character with level
 * above zero on the myzip building's footprint, and places animals on random free cells.
 * BuildCheck runs from CreateChar, from Start, and from FriendMapManager.WaitList when an upgrade
 * finishes. It sends idle workers along an A* path to each upgrading building that has no worker
 * yet. A cell is free when worldmap.charmap holds 0 there.
 */
using UnityEngine;

public class FriendNPCManager : MonoBehaviour
{
	public FriendMapManager menuMng;
	public FriendWorldMap worldmap;

	private GameObject prefab_char;
	private GameObject prefab_animal;

	private int MAX_ANIMAL;

	/// <summary>
	/// Slots are indexed like Constants.NAMELIST_CHAR. A null slot means that character was not
	/// spawned.
	/// </summary>
	private FriendNPC_Character[] npc_char = new FriendNPC_Character[4];
	private FriendNPC_Character[] npc_animal;

	/// <summary>
	/// Both arrays hold [col, row], the order passed to Astar.
	/// </summary>
	private int[] startPoint = new int[2];
	private int[] endPoint = new int[2];

	private int tempRow;
	private int tempCol;

	private bool buildLife;
	private int tempcol;
	private int temprow;
	private string myzipIndex;
	private int userRow;
	private int userCol;
	private int rand;
	private int randRow;
	private int randCol;

	void Start()
	{
		// GetRandTile bounds: rows 0 to 101 and columns 0 to 83, since the integer Random.Range
		// excludes its upper limit.
		tempRow = 102;
		tempCol = 84;

		prefab_char = Resources.Load("UI/npc_friendchar") as GameObject;
		prefab_animal = Resources.Load("UI/npc_friendanimal") as GameObject;

		// One animal slot for each pig and squirrel the friend owns. The species of each spawned
		// animal follows its slot index below.
		MAX_ANIMAL = CommonValue.Instance.friend_pig + CommonValue.Instance.friend_squirrel;
		npc_animal = new FriendNPC_Character[MAX_ANIMAL];

		CreateChar();
		CreateAnimal();

		// Runs again after the call at the end of CreateChar, now that animals exist as well.
		BuildCheck();
	}

	public void DeleteBuildCheck()
	{
		for (int i = 0; i < 4; i++)
		{
			if (npc_char[i] != null)
			{
				// Each spawned worker runs CheckHammer before assignments are recomputed.
				npc_char[i].CheckHammer();
			}
		}
	}

	public void BuildCheck()
	{
		DeleteBuildCheck();

		foreach (string key in SaveLoadManager.Instance.FriendBuildingUpgradeList.Keys)
		{
			// An upgrade that some worker already carries as its hammer index gets no new workers.
			buildLife = false;
			for (int j = 0; j < 4; j++)
			{
				if (npc_char[j] != null)
				{
					if (npc_char[j].GetHammerIndex() == key)
					{
						buildLife = true;
						break;
					}
				}
			}
			if (!buildLife)
			{
				// Keys look like "name_index". The stat key uses the next level; for example,
				// "name_2" at level 3 reads buildStatList["name_4"].charcount.
				int requiewalker = DataBase.Instance.buildStatList[key.Split('_')[0] + "_" + (SaveLoadManager.Instance.GetBuildingLevel(key.Split('_')[0], key.Split('_')[1]) + 1)].charcount;    //필요한 워커의 수
				int n = 0;
				//워커 한명의 해머인덱스를 지정해줌.
				for (int i = 0; i < 4; i++)
				{
					if (npc_char[i] != null)
					{
						// Only workers with an empty hammer index are assigned. n counts them, and
						// assignment stops at requiewalker, or earlier if fewer workers are idle.
						if (npc_char[i].GetHammerIndex() == string.Empty)
						{
							npc_char[i].SetHammerIndex("upgrade", key);
							startPoint[0] = npc_char[i].GetMyCol();
							startPoint[1] = npc_char[i].GetMyRow();
							// Tile types 1 to 5 give a square footprint of that many tiles per
							// side. Any other value keeps the previous tempcol and temprow.
							switch (DataBase.Instance.buildinfoList[key.Split('_')[0]].tiletype)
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
								// Each tile covers 2×2 charmap cells, offset by 44 rows and 38
								// columns. For example, row 30 with tiletype 2 gives
								// Random.Range(16, 20), so cells 16 to 19.
								randRow = Random.Range(SaveLoadManager.Instance.GetBuildingPos(key).row * 2 - 44, (SaveLoadManager.Instance.GetBuildingPos(key).row + temprow) * 2 - 44);
								randCol = Random.Range(SaveLoadManager.Instance.GetBuildingPos(key).col * 2 - 38, (SaveLoadManager.Instance.GetBuildingPos(key).col + tempcol) * 2 - 38);
								if (worldmap.charmap[randRow, randCol] == 0)
								{
									break;
								}
							}
							endPoint[0] = randCol;
							endPoint[1] = randRow;
							// The path is computed on charmap with "DiagonalFree" movement. The
							// worker then walks it with "buildwalk" and works with "hammer".
							npc_char[i].SetDirPos(new Astar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, "buildwalk", "hammer");
							n++;
							if (n >= requiewalker) break;
						}
					}
				}     
			}
		}
	}
    
	/// <summary>
	/// Spawns only characters whose level is above zero and whose slot is still empty. Each one is
	/// placed on the footprint of the first index listed for "myzip".
	/// </summary>
	public void CreateChar()
	{
		string tempchar;
		bool success;
		for(int i=0; i<4; i++)
		{
			if (SaveLoadManager.Instance.GetCharLevel(Constants.NAMELIST_CHAR[i]) > 0)
			{
				if (npc_char[i] == null)
				{
					success = false;
					GameObject obj = (GameObject)Instantiate(prefab_char);
					obj.transform.parent = transform;
					obj.transform.localScale = Vector3.one;
					npc_char[i] = obj.GetComponent<FriendNPC_Character>();

					tempchar = string.Empty;
					// GetBuildIndexs returns '|'-separated indexes, and only the first is used.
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
						{
							break;
						}
					}

					userRow = randRow;
					userCol = randCol;

					// The character starts idle at the chosen cell.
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
		// Lets newly spawned workers pick up upgrades that are already running.
		BuildCheck();
	}

	public void CreateAnimal()
	{
		for(int i=0; i<MAX_ANIMAL; i++)
		{
			GameObject obj = (GameObject)Instantiate(prefab_animal);
			// Only empty slots get an animal.
			if(npc_animal[i] == null)
			{
				obj.transform.parent = transform;
				obj.transform.localScale = Vector3.one;
				npc_animal[i] = obj.GetComponent<FriendNPC_Character>();
				GetRandTile();
				userRow = randRow;
				userCol = randCol;
				// The first friend_pig slots are pigs and the rest are squirrels, so rand is always 0 or 1.
				rand = (i < CommonValue.Instance.friend_pig) ? 0 : 1;
				if (rand == 0)
				{
					npc_animal[i].Init(menuMng, "pig", userRow, userCol);
				}
				else if (rand == 1)
				{
					npc_animal[i].Init(menuMng, "squirrel", userRow, userCol);
				}
				npc_animal[i].SetState("idle");
			}
		}
	}
	
	/// <summary>
	/// Writes its pick into the shared randRow and randCol fields, retrying until the cell in the
	/// 102×84 grid has charmap 0.
	/// </summary>
	private void GetRandTile()
	{
		while (true)
		{
			randRow = Random.Range(0, tempRow);
			randCol = Random.Range(0, tempCol);
			if (worldmap.charmap[randRow, randCol] == 0)
			{
				break;
			}
		}
	}

	void Update()
	{
		
	}
}
