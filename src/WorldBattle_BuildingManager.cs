/*
 * Builds the battle map's buildings from the saved building list, then tracks which of them fall
 * during the fight. Start creates one tile object per visible saved building, initializes it,
 * registers it on menuMng's world map and files it into dictionaries keyed by the saved key. It
 * then splits worldbattle_enemygold and worldbattle_enemyfood between the myzip building and the
 * storages and reports the lootable total. The two search methods read those dictionaries to pick
 * targets, and CheckBugle walks them to update the conquest percentage and raise one-time
 * announcements. Start has to run before any search or check, since it fills the dictionaries and
 * myzipBuilding.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldBattle_BuildingManager : MonoBehaviour 
{	
	public WorldBattle_Manager menuMng;

	public GameObject prefab_normal;
	public GameObject prefab_tileani;
	public GameObject prefab_tree;
	public GameObject prefab_emptytk2d;


	/// <summary>
	/// Set in Start to the building whose key starts with myzip; the loot split reads its level and
	/// gives it the first share.
	/// </summary>
	[HideInInspector] public WorldBattle_Building myzipBuilding;

	/// <summary>
	/// Colliders switched together by DisableTile and EnableTile.
	/// </summary>
	[HideInInspector] public List<BoxCollider> tileList = new List<BoxCollider>();
	/// <summary>
	/// Buildings that count toward conquest: every visible saved building except types stone, tree
	/// and deco and the names movie and guild, keyed by the full saved key.
	/// </summary>
	[HideInInspector] public Dictionary<string,WorldBattle_Building> realBuildingList = new Dictionary<string,WorldBattle_Building>();
	/// <summary>
	/// Center positions captured once in Start under the same keys as realBuildingList; the
	/// searches measure against these, not against live transforms.
	/// </summary>
	[HideInInspector] public Dictionary<string,Vector3> realBuildingPosList = new Dictionary<string,Vector3>();
	[HideInInspector] public Dictionary<string,WorldBattle_Building> goldStorageList = new Dictionary<string, WorldBattle_Building>();
	[HideInInspector] public Dictionary<string,WorldBattle_Building> goldMineList = new Dictionary<string, WorldBattle_Building>();
	[HideInInspector] public Dictionary<string,WorldBattle_Building> foodStorageList = new Dictionary<string, WorldBattle_Building>();
	[HideInInspector] public Dictionary<string,WorldBattle_Building> foodMineList = new Dictionary<string, WorldBattle_Building>();

	/// <summary>
	/// Enumerators and scratch values kept as fields rather than locals, so the search and check
	/// methods share them.
	/// </summary>
	Dictionary<string,Vector3>.Enumerator buildPosEnum;
	Dictionary<string,WorldBattle_Building>.Enumerator buildEnum;

	private GameObject g;
	private GameObject tileani;
	private WorldBattle_Building build;

	private float dis;
	private float tempval;
	private string selectBuildNear;
	
	/// <summary>
	/// One-shot flags: each is set when its announcement shows, so that message appears at most
	/// once unless the flag is reset.
	/// </summary>
	[HideInInspector] public bool checkLooter;
	[HideInInspector] public bool checkDefence;
	[HideInInspector] public bool checkMyzip;
	[HideInInspector] public bool checkConqueror;
	[HideInInspector] public bool checkFast;

	private int lifebuild;

	/// <summary>
	/// Both are set true at the end of Start; while one is false, CheckBugle treats the matching
	/// category as still standing.
	/// </summary>
	private bool isAttackBuilding;
	private bool isStorageBuilding;

	private static Dictionary<string,int> avs;

	void Start ()
	{
		// Loading here replaces any prefab assigned in the Inspector.
		prefab_normal = Resources.Load("UI/tile_worldbattlenormal") as GameObject;
		prefab_tree = Resources.Load("UI/tile_worldbattletree") as GameObject;
		prefab_tileani = Resources.Load("UI/tile_ani") as GameObject;
		prefab_emptytk2d = Resources.Load("UI/empty_tk2d") as GameObject;
		
		foreach(KeyValuePair<string,SaveLoadManager._tagBuilding> point in SaveLoadManager.Instance.buildingList)
		{
			if(point.Value.view == false) continue;
			// Saved keys have the form type_tilenum; the first part picks the database entry and
			// the second becomes the object name.
			string[] name = point.Key.Split('_');

			// Tree and stone keys get the tree tile prefab, all others the normal one.
			if(name[0].Contains("tree") || name[0].Contains("stone"))
			{
				g = Instantiate(prefab_tree) as GameObject;
			
			}
			else
			{
				g = Instantiate(prefab_normal) as GameObject;
			}
			build = g.GetComponent<WorldBattle_Building>();
			g.transform.parent = this.transform;
			
			int level = point.Value.level;
			name = point.Key.Split('_');
			string tilenum = name[1];
			g.name = tilenum;
			
			SaveLoadManager._tagBuilding be = SaveLoadManager.Instance.GetBuildingPos(point.Key);
			
			// Grid to local position is 34 units per column and -28 per row, so col 3, row 2 lands
			// at (102, -56, 0).
			g.transform.localPosition = new Vector3(be.col*34 , be.row*-28,0);
			g.transform.localScale = Vector3.one;
			bool isUpgrading;
			
			if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(point.Key))
			{
				isUpgrading = true;
			}
			else
			{
				isUpgrading = false;
			}
			build.BaseInit(menuMng);
			build.BeforePosInit(be.row,be.col);
			// Type, tile type, level and upgrade state come from the database entry for the key's
			// first part and the saved record.
			build.Init(DataBase.Instance.buildinfoList[name[0]].type, DataBase.Instance.buildinfoList[name[0]].tiletype, name[0],tilenum, level, isUpgrading);
			
			// Marks the building's cell on the world map, tagged with the full key.
			menuMng.worldmap.SetTile(be.row, be.col, DataBase.Instance.buildinfoList[name[0]].tiletype, 1, name[0]+"_"+tilenum);
			
			if(DataBase.Instance.buildinfoList[name[0]].type != "stone" && DataBase.Instance.buildinfoList[name[0]].type != "tree" && DataBase.Instance.buildinfoList[name[0]].type != "deco" && name[0] != "movie" && name[0] != "guild")
			{
				// Dictionary.Add throws on a repeated key, so saved keys must be unique.
				realBuildingList.Add(point.Key,build);
				realBuildingPosList.Add(point.Key,build.GetWorldCenterPos());
			}
			
			
			
			if(name[0] == "goldstorage")
			{
				goldStorageList.Add(point.Key,build);
			}
			else if(name[0] == "foodstorage")
			{
				foodStorageList.Add(point.Key,build);
			}
			else if(name[0] == "goldmine")
			{
				goldMineList.Add(point.Key,build);
			}
			else if(name[0] == "foodmine")
			{
				foodMineList.Add(point.Key,build);
			}
			else if(name[0] == "myzip")
			{
				myzipBuilding = build;
			}
		}
		
		// Divisor for the loot share: 4 when worldbattle_myziplevel equals the myzip building's
		// level, 3 when it is lower, 5 when it is higher.
		int divnum = 4;
		if(CommonValue.Instance.worldbattle_myziplevel == myzipBuilding.GetLevel())
		{
			divnum = 4;
		}
		else if(CommonValue.Instance.worldbattle_myziplevel < myzipBuilding.GetLevel())
		{
			divnum = 3;
		}
		else if(CommonValue.Instance.worldbattle_myziplevel > myzipBuilding.GetLevel())
		{
			divnum = 5;
		}
		
		int goldsum = 0;
		int goldtemp = 0;
		
		// Integer division, e.g. 30000 gold with divisor 3 gives 10000.
		goldtemp = CommonValue.Instance.worldbattle_enemygold / divnum;		
		goldsum = 0;
		
		int foodsum = 0;
		int foodtemp = 0;
		
		foodtemp = CommonValue.Instance.worldbattle_enemyfood / divnum;
		foodsum = 0;
		
		// The myzip building takes up to 5000 of each resource, and only the rest goes to
		// storages: with 10000 it gets 5000 and 5000 remains, with 4000 it gets all 4000 and the
		// storages get 0.
		myzipBuilding.SetMyZipMount(goldtemp >= 5000 ? 5000 : goldtemp ,foodtemp >= 5000 ? 5000 : foodtemp);
		if(goldtemp >= 5000)
		{
			goldtemp -= 5000;
			goldsum += 5000;
		}
		else
		{
			goldsum += goldtemp;
			goldtemp = 0;
		}
		
		if(foodtemp >= 5000)
		{
			foodtemp -= 5000;
			foodsum += 5000;
		}
		else
		{
			foodsum += foodtemp;
			foodtemp = 0;
		}
		
		
		// Each storage gets an equal integer share of the remainder and the same share is added to
		// the total, so the truncated part is dropped: 5000 over 3 storages gives 1666 each and
		// 4998 in all. With no storages the loop is skipped and the remainder is not counted.
		foreach(KeyValuePair<string,WorldBattle_Building> wa in goldStorageList)
		{
			
			
			wa.Value.SetMount(goldtemp / goldStorageList.Count);
			
			goldsum += goldtemp / goldStorageList.Count;
			
		}
		
		foreach(KeyValuePair<string,WorldBattle_Building> wa in foodStorageList)
		{
			
			
			wa.Value.SetMount(foodtemp / foodStorageList.Count);
			
			foodsum += foodtemp / foodStorageList.Count;
			
		}
		
		// Mines add what they already hold to the lootable total without being changed.
		foreach(KeyValuePair<string,WorldBattle_Building> wa in goldMineList)
		{
			goldsum += wa.Value.GetMyStorage();
		}
		foreach(KeyValuePair<string,WorldBattle_Building> wa in foodMineList)
		{
			foodsum += wa.Value.GetMyStorage();
		}
		
		// Sends the lootable gold and food totals to the manager.
		menuMng.SetMoney(goldsum,foodsum);
		
		isStorageBuilding = true;
		isAttackBuilding = true;
	}
	
	/// <summary>
	/// Returns the key of the closest building that is not dead and is not egnore, strictly nearer
	/// than range, or an empty string when none qualifies; on a tie the first one enumerated is
	/// kept.
	/// </summary>
	public string SearchBuildingNear(Vector3 pos,float range, string egnore="")
	{
		dis = range;
		selectBuildNear = string.Empty;
		buildPosEnum = realBuildingPosList.GetEnumerator();
		while(buildPosEnum.MoveNext())
		{
			if(realBuildingList[buildPosEnum.Current.Key].GetDead()) continue;

			if(buildPosEnum.Current.Key == egnore) continue;
			
			
			
			tempval = Vector3.Distance(pos, buildPosEnum.Current.Value);
			
			if( tempval < dis)
			{
				selectBuildNear = buildPosEnum.Current.Key;
				dis = tempval;
			}
			
		}
		return selectBuildNear;
		
	}
	
	/// <summary>
	/// Same search as SearchBuildingNear, but returns the building itself, or null when none is in
	/// range.
	/// </summary>
	public WorldBattle_Building SearchBuildingNearObj(Vector3 pos, float range, string egnore="")
	{
		dis = range;
		WorldBattle_Building obj = null;
		buildPosEnum = realBuildingPosList.GetEnumerator();
		while(buildPosEnum.MoveNext())
		{
			if(realBuildingList[buildPosEnum.Current.Key].GetDead()) continue;
			
			if(buildPosEnum.Current.Key == egnore) continue;
			
			
			
			tempval = Vector3.Distance(pos, buildPosEnum.Current.Value);
			
			if( tempval < dis)
			{
				obj = realBuildingList[buildPosEnum.Current.Key];
				dis = tempval;
			}
			
		}
		return obj;
		
	}
	
	/// <summary>
	/// Turns off every collider in tileList; EnableTile turns them back on.
	/// </summary>
	public void DisableTile()
	{
		for(int i = 0 ; i < tileList.Count ; i++)
		{
			tileList[i].enabled = false;
		}
	}
	
	public void EnableTile()
	{
		for(int i = 0 ; i < tileList.Count ; i++)
		{
			tileList[i].enabled = true;
		}
	}

	/// <summary>
	/// Recounts fallen buildings and raises announcements. Each category flag starts true and any
	/// living member clears it, so a category with no buildings at all counts as destroyed on the
	/// first call.
	/// </summary>
	public void CheckBugle()
	{
		bool isStorageDead = true;
		bool isMyzipDead = true;
		bool isAttackBuildingDead = true;
		bool isAllDead = true;
		
		buildEnum = realBuildingList.GetEnumerator();
		
		if(isStorageBuilding == false) isStorageDead = false;
		if(isAttackBuilding == false) isAttackBuildingDead = false;
		
		lifebuild = 0;
		while(buildEnum.MoveNext())
		{
			if(buildEnum.Current.Value.GetDead())
			{
				// lifebuild counts dead buildings, and that count drives the conquest percentage.
				lifebuild++;
			}
			switch(buildEnum.Current.Value.GetBuildName())
			{
			case "goldmine":
			case "foodmine":
			case "goldstorage":
			case "foodstorage":
			case "itemstorage":
				if(!buildEnum.Current.Value.GetDead())
				{
					isStorageDead = false;
					isAllDead = false;
				}
				break;
			case "postaa":
			case "postbb":
			case "postcc":
			case "postdd":
			case "boomtower":
			case "arrowtower":		
			case "electricmagictower":
			case "firemagictower":
			case "thornmagictower":
			case "icemagictower":
			case "elementaltower":
				
				if(!buildEnum.Current.Value.GetDead())
				{
					isAttackBuildingDead = false;
					isAllDead = false;
				}
				
				break;
			case "myzip":
				if(!buildEnum.Current.Value.GetDead())
				{
					isMyzipDead = false;
					isAllDead = false;
				}
				break;
			default :
				if(!buildEnum.Current.Value.GetDead())
					isAllDead = false;				
				break;
			}
		}
		
		
		
		// For example, 3 dead of 8 gives 37.5, which is truncated to 37%.
		menuMng.label_conquestpercent.text = ( (int)((float)lifebuild / (float)(realBuildingList.Count) * 100) ) +"%";
		
		// Each announcement calls CheckFast first, cancels the pending close, shows its text, then
		// schedules the close and AddBigBugle one second later; several can fire in one call, each
		// one rescheduling the close.
		if(isStorageDead == true && checkLooter == false)
		{
			CheckFast();
			checkLooter = true;
			menuMng.CancelInvoke("CloseBigBugle");
			menuMng.OpenBigBugle(Language.Instance.GetText(735));
			menuMng.Invoke("CloseBigBugle", 1.0f);
			menuMng.Invoke("AddBigBugle", 1.0f);
		}
		if(isAttackBuildingDead == true && checkDefence == false)
		{
			CheckFast();
			checkDefence = true;
			menuMng.CancelInvoke("CloseBigBugle");
			menuMng.OpenBigBugle(Language.Instance.GetText(736));
			menuMng.Invoke("CloseBigBugle", 1.0f);
			menuMng.Invoke("AddBigBugle", 1.0f);
		}
		if(isMyzipDead == true && checkMyzip == false)
		{
			CheckFast();
			checkMyzip = true;
			menuMng.CancelInvoke("CloseBigBugle");
			menuMng.OpenBigBugle(Language.Instance.GetText(737));
			menuMng.Invoke("CloseBigBugle", 1.0f);
			menuMng.Invoke("AddBigBugle", 1.0f);
		}
		if(isAllDead == true && checkConqueror == false)
		{
			CheckFast();
			checkConqueror = true;
			menuMng.CancelInvoke("CloseBigBugle");
			menuMng.OpenBigBugle(Language.Instance.GetText(738));
			menuMng.Invoke("CloseBigBugle", 1.0f);
			menuMng.Invoke("AddBigBugle", 1.0f);
			// menuMng.ServerData runs as a coroutine on this component unless loadResult is
			// already true.
			if(menuMng.loadResult == false)
			{
				StartCoroutine(menuMng.ServerData());
			}
		}
	}
	
	/// <summary>
	/// Shows its message once, on the first call made when battleTime is 120 or more.
	/// </summary>
	public void CheckFast()
	{
		
		
		if(menuMng.battleTime >= 120.0f && checkFast == false)
		{
			checkFast = true;
			menuMng.CancelInvoke("CloseBigBugle");
			menuMng.OpenBigBugle(Language.Instance.GetText(739));
			menuMng.Invoke("CloseBigBugle", 1.0f);
			menuMng.Invoke("AddBigBugle", 1.0f);
		}
	}
	
	void Update () 
	{
	}
}
