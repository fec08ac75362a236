/*
 * Builds the player's town at startup from saved building data, and places new or rematch
 * buildings later. Start walks SaveLoadManager's buildingList, skips entries whose view flag is
 * false, and picks a prefab from the kind part of each "kind_rest" key. It then places the prefab
 * on a 34 by -28 grid, initialises its Building component, and registers it with the world map and
 * MenuManager's lists. Create and DecoEnable start SaveLoadManager coroutines and pass CallCreate
 * as their callback, and RematchCreate places buildings under rematchBuildList. The fields g,
 * build, isUpgrade and isDelete are scratch state that every placement overwrites.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BuildManager : MonoBehaviour
{
    /// <summary>
    /// Start and every placement method use this without a null check, so it must be assigned
    /// before Start runs.
    /// </summary>
    public MenuManager menuMng;
    /// <summary>
    /// Parent transform for buildings placed by RematchCreate, keeping them apart from the normal
    /// buildings parented under this object.
    /// </summary>
    public GameObject rematchBuildList;

    /// <summary>
    /// Start reloads every prefab field from Resources, so any values set in the inspector are
    /// replaced.
    /// </summary>
    public GameObject prefab_normal;
    public GameObject prefab_rematch;
    public GameObject prefab_storage;
    public GameObject prefab_statue;
    public GameObject prefab_tileani;
    public GameObject prefab_tilefriend;
    public GameObject prefab_emptytk2d;

    [HideInInspector]
    public List<BoxCollider> tileList = new List<BoxCollider>();
    [HideInInspector]
    public List<BoxCollider> rematchtileList = new List<BoxCollider>();

    /// <summary>
    /// Gets one entry for every placed building whose type is neither stone nor tree.
    /// </summary>
    public List<string> userBuildingList = new List<string>();

    /// <summary>
    /// Scratch references reused by every placement, so after a call they hold only the most
    /// recently placed object.
    /// </summary>
    GameObject g;
    GameObject tileani;
    Building build;
    /// <summary>
    /// Recomputed before each Building.Init call, so no value carries over from the previous
    /// building.
    /// </summary>
    bool isUpgrade;
    bool isDelete;

    /// <summary>
    /// Loads the prefabs first because the loop below instantiates them. It then rebuilds every
    /// visible saved building and activates the NPC manager last.
    /// </summary>
    void Start()
    {
        prefab_rematch = Resources.Load("UI/tile_rematch") as GameObject;
        prefab_normal = Resources.Load("UI/tile_normal") as GameObject;
        prefab_storage = Resources.Load("UI/tile_storage") as GameObject;
        prefab_tileani = Resources.Load("UI/tile_ani") as GameObject;
        prefab_tilefriend = Resources.Load("UI/tile_friendface") as GameObject;
        prefab_emptytk2d = Resources.Load("UI/empty_tk2d") as GameObject;
        prefab_statue = Resources.Load("UI/tile_statue") as GameObject;

        foreach (KeyValuePair<string, SaveLoadManager._tagBuilding> pair in SaveLoadManager.Instance.buildingList)
        {
            // Saved buildings with view set to false are not instantiated and reach none of the
            // lists.
            if (!pair.Value.view)
            {
                continue;
            }

            string[] key;

            // A key such as "goldmine_5" gives key[0] "goldmine", which is looked up in
            // buildinfoList, and key[1] "5". A key without an underscore would make key[1] throw.
            key = pair.Key.Split('_');


            // Mines use the storage prefab, the two statue kinds use the statue prefab, and every
            // other kind uses the normal prefab.
            if (key[0] == "goldmine" || key[0] == "foodmine")
            {
                g = (GameObject)Instantiate(prefab_storage);
            }
            else if(key[0] == "statueaibattle" || key[0] == "statueinfinity")
            {
                g = (GameObject)Instantiate(prefab_statue);
            }
            else
            {
                g = (GameObject)Instantiate(prefab_normal);
            }

            build = g.GetComponent<Building>();
            g.transform.parent = transform;

            int TopLv = pair.Value.level;

            key = pair.Key.Split('_');

            string sprite = key[1];

            g.name = sprite;

            SaveLoadManager._tagBuilding vec = SaveLoadManager.Instance.GetBuildingPos(pair.Key);


            // Grid to local position: col 3, row 2 gives (102, -56, 0), so rows run downward.
            g.transform.localPosition = new Vector3(vec.col * 34, vec.row * -28, 0);
            g.transform.localScale = Vector3.one;

            // The upgrade and delete checks use the full saved key, not just the kind.
            if (SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(pair.Key))
            {
                isUpgrade = true;
            }
            else
            {
                isUpgrade = false;
            }

            if (SaveLoadManager.Instance.decoDeleteList.ContainsKey(pair.Key))
            {
                isDelete = true;
            }
            else
            {
                isDelete = false;
            }

            // The calls run in this order: BaseInit, then BeforePosInit with the grid cell, then
            // Init. The second BaseInit argument is false here and true in RematchCreate.
            build.BaseInit(menuMng, false);
            build.BeforePosInit(vec.row, vec.col);
            build.Init(DataBase.Instance.buildinfoList[key[0]].type, DataBase.Instance.buildinfoList[key[0]].tiletype, key[0], sprite, TopLv, isUpgrade, isDelete);
            // Marks the building's cell on the normal tile layer using the kind's tiletype.
            menuMng.worldmap.SetTile(vec.row, vec.col, DataBase.Instance.buildinfoList[key[0]].tiletype, 1);
			if (DataBase.Instance.buildinfoList [key [0]].type != "stone") {
				if (DataBase.Instance.buildinfoList [key [0]].type != "tree") {
					userBuildingList.Add (DataBase.Instance.buildinfoList [key [0]].type + "_" + sprite);
				}
			}



			// buildlist_all leaves out deco, tree and stone, while userBuildingList above still
			// includes deco.
			if (DataBase.Instance.buildinfoList [key [0]].type != "deco") {
				if(DataBase.Instance.buildinfoList[key[0]].type != "tree")
				{
					if(DataBase.Instance.buildinfoList[key[0]].type != "stone")
					{
                        menuMng.buildlist_all.Add(build);
					}
				}
	            
            }

			// Trees and stones are not put in buildingObjList. Their cell is marked on the rematch
			// tile layer instead.
			if (DataBase.Instance.buildinfoList [key [0]].type != "tree") {
				if (DataBase.Instance.buildinfoList [key [0]].type != "stone") {
					menuMng.buildingObjList.Add (pair.Key, build);
				} else {
					menuMng.worldmap.SetRematchTile (vec.row, vec.col, DataBase.Instance.buildinfoList [key [0]].tiletype, 1);
				}
			} else {
				menuMng.worldmap.SetRematchTile (vec.row, vec.col, DataBase.Instance.buildinfoList [key [0]].tiletype, 1);
			}

            // Files the building in its per-kind list. For blackplace, blacksmith and lab it also
            // sets the single menu reference, so when there are several, the last one placed wins.
            switch(key[0])
            {
                case "myzip":
                    menuMng.buildlist_myzip.Add(build);
                    break;
                case "guild":
                    menuMng.buildlist_guild.Add(build);
                    break;
                case "barracks":
                    menuMng.buildlist_barracks.Add(build);
                    break;
                case "tent":
                    menuMng.buildlist_tent.Add(build);
                    break;
                    
                case "goldmine":
                    menuMng.buildlist_goldmine.Add(build);
                    break;
                case "foodmine":
                    menuMng.buildlist_foodmine.Add(build);
                    break;
                case "goldstorage":
                    menuMng.buildlist_goldstorage.Add(build);
                    break;
                case "foodstorage":
                    menuMng.buildlist_foodstorage.Add(build);
                    break;
                case "itemstorage":
                    menuMng.buildlist_itemstorage.Add(build);
                    break;
                    
                case "movie":
                    menuMng.buildlist_movie.Add(build);
                    break;
                case "blackplace":
                    menuMng.buildlist_blackplace.Add(build);
                    menuMng.building_place = build;
                    break;
                case "blacksmith":
                    menuMng.buildlist_blacksmith.Add(build);
                    menuMng.building_smith = build;
                    break;
                case "lab":
                    menuMng.buildlist_lab.Add(build);
                    menuMng.building_lab = build;
                    break;
            }
        }

        // Runs only after the loop, so the NPC manager starts with every building already placed.
        menuMng.npcMng.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns off every collider in tileList. EnableTile reverses this.
    /// </summary>
    public void DisableTile()
    {
        for (int i = 0; i < tileList.Count; i++)
        {
            tileList[i].enabled = false;
        }
    }

    /// <summary>
    /// Same as DisableTile, but for the rematch collider list.
    /// </summary>
    public void DisableRematchTile()
    {
        for (int i = 0; i < rematchtileList.Count; i++)
        {
            rematchtileList[i].enabled = false;
        }
    }

    public void EnableTile()
    {
        for (int i = 0; i < tileList.Count; i++)
        {
            tileList[i].enabled = true;
        }
    }

    public void EnableRematchTile()
    {
        for (int i = 0; i < rematchtileList.Count; i++)
        {
            rematchtileList[i].enabled = true;
        }
    }

    /// <summary>
    /// The building is only spawned once SaveLoadManager's coroutine passes a code to CallCreate.
    /// </summary>
    public void Create(string _buildkind, int _row, int _col, int _tiletype, string _sprite, int _level, int _time)
    {
        StartCoroutine(SaveLoadManager.Instance.CreateBuilding(_buildkind, _sprite, _tiletype, _row, _col, _level, _time, CallCreate));
    }

    /// <summary>
    /// Uses the same CallCreate callback as Create, but goes through the deco-enable coroutine.
    /// </summary>
    public void DecoEnable(string _buildkind, int _row, int _col, int _tiletype, string _sprite, int _level, int _time)
    {
        StartCoroutine(SaveLoadManager.Instance.DecoBuilding_Enable(_buildkind, _sprite, _tiletype, _row, _col, _level, _time, CallCreate));
    }

    /// <summary>
    /// An empty code means nothing is placed. Here _sprite takes the role of the kind key used in
    /// buildinfoList, and code becomes the object name and the second part of the lookup key.
    /// </summary>
    void CallCreate(string _buildkind, string _sprite, int _tiletype, int _row, int _col, int _level, string code)
    {
        if (code != string.Empty)
        {
            if (_sprite == "goldmine" || _sprite == "foodmine")
            {
                g = (GameObject)Instantiate(prefab_storage);
            }
            else if(_sprite == "statueaibattle" || _sprite == "statueinfinity")
            {
                g = (GameObject)Instantiate(prefab_statue);
            }
            else
            {
                g = (GameObject)Instantiate(prefab_normal);
            }

            build = g.GetComponent<Building>();
            g.transform.parent = transform;

            g.name = code;
            g.transform.localPosition = new Vector3(_col * 34, _row * -28, 0);
            g.transform.localScale = Vector3.one;
            // Lookup key is _sprite + "_" + code, so "barracks" with code "7" checks "barracks_7".
            if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(_sprite + "_" + code))
            {
                isUpgrade = true;
            }
            else
            {
                isUpgrade = false;
            }

            // The delete lookup key is made from the sprite and code, as for the upgrade check
            // above.
            if (SaveLoadManager.Instance.decoDeleteList.ContainsKey(_sprite + "_" + code))
            {
                isDelete = true;
            }
            else
            {
                isDelete = false;
            }

            build.BaseInit(menuMng, false);
            build.BeforePosInit(_row, _col);
            build.Init(_buildkind, _tiletype, _sprite, code, _level, isUpgrade, isDelete);
            // The coroutine runs on the building itself, so it is tied to that object's lifetime.
            build.StartCoroutine(build.PutTower(false));
            // The money and experience displays are refreshed right after placement, and then the
            // building's info panel is opened.
            menuMng.worldmap.SetTile(_row, _col, _tiletype, 1);
            menuMng.RefreshMoney();
            menuMng.RefreshCharExp();

            build.OpenInfo();

            if (DataBase.Instance.buildinfoList[_sprite].type != "stone")
            {
                if(DataBase.Instance.buildinfoList[_sprite].type != "tree")
                {
                    userBuildingList.Add(_sprite + "_" + code);
                }
            }


            // Same exclusion rules as in Start: buildlist_all leaves out deco, tree and stone.
            if (DataBase.Instance.buildinfoList[_sprite].type != "deco")
            {
				if(DataBase.Instance.buildinfoList[_sprite].type != "tree")
                {
					if(DataBase.Instance.buildinfoList[_sprite].type != "stone")
                    {
                        menuMng.buildlist_all.Add(build);
					}
				}
            }

			if (DataBase.Instance.buildinfoList [_sprite].type != "tree") {
				if (DataBase.Instance.buildinfoList [_sprite].type != "stone") {
					// The ContainsKey check keeps a key that is already registered from being
					// added again.
					if (!menuMng.buildingObjList.ContainsKey (_sprite + "_" + code)) {
						menuMng.buildingObjList.Add (_sprite + "_" + code, build);
					}
				}
			}

            // Unlike Start, this switch does not assign menuMng.building_place, building_smith or
            // building_lab.
            switch(_sprite)
            {
                case "myzip":
                    menuMng.buildlist_myzip.Add(build);
                    break;
                case "guild":
                    menuMng.buildlist_guild.Add(build);
                    break;
                case "barracks":
                    menuMng.buildlist_barracks.Add(build);
                    break;
                case "lab":
                    menuMng.buildlist_lab.Add(build);
                    break;
                case "tent":
                    menuMng.buildlist_tent.Add(build);
                    break;
                    
                case "goldmine":
                    menuMng.buildlist_goldmine.Add(build);
                    break;
                case "foodmine":
                    menuMng.buildlist_foodmine.Add(build);
                    break;
                case "goldstorage":
                    menuMng.buildlist_goldstorage.Add(build);
                    break;
                case "foodstorage":
                    menuMng.buildlist_foodstorage.Add(build);
                    break;
                case "movie":
                    menuMng.buildlist_movie.Add(build);
                    break;
                case "itemstorage":
                    menuMng.buildlist_itemstorage.Add(build);
                    break;
                case "blackplace":
                    menuMng.buildlist_blackplace.Add(build);
                    break;
                case "blacksmith":
                    menuMng.buildlist_blacksmith.Add(build);
                    break;
            }
        }
    }

    /// <summary>
    /// Asks every lab in the menu's lab list to re-run its upgrade check.
    /// </summary>
    public void CheckLabUpdate()
    {
        for(int i=0; i<menuMng.buildlist_lab.Count; i++)
        {
            menuMng.buildlist_lab[i].CheckUpgrade();
        }
    }

    /// <summary>
    /// Places a rematch-layer building under rematchBuildList using the rematch prefab. It does
    /// nothing if code is empty, and calls callok only after placement.
    /// </summary>
    public void RematchCreate(string _buildkind, string _sprite, int _tiletype, int _row, int _col, int _level, string code, SaveLoadManager.CallBack_Void callok)
    {
        if (code != string.Empty)
        {
            g = (GameObject)Instantiate(prefab_rematch);

            build = g.GetComponent<Building>();
            g.transform.parent = rematchBuildList.transform;

            g.name = code;
            g.transform.localPosition = new Vector3(_col * 34, _row * -28, 0);
            g.transform.localScale = Vector3.one;
            // Rematch buildings always start with no pending upgrade or delete.
            isUpgrade = false;
            isDelete = false;

            build.BaseInit(menuMng, true);
            build.BeforePosInit(_row, _col);
            build.Init(_buildkind, _tiletype, _sprite, code, _level, isUpgrade, isDelete);
            build.StartCoroutine(build.PutTower(false));
            // Goes through menuMng.buildMng to re-enable the rematch collider list before marking
            // the new cell on the rematch layer.
            menuMng.buildMng.EnableRematchTile();
            menuMng.worldmap.SetRematchTile(_row, _col, _tiletype, 1);

            // callok is optional. When it is null, placement still happens without notice.
            if (callok != null)
            {
                callok();
            }
        }
    }
}
