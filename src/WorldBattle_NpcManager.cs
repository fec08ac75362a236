/*
 * Runs the player's and the enemy's units in a world-map battle. A pool of 200 prefab copies is
 * built at start, and every spawn method takes the first inactive copy, turns it on and sets it up
 * as a WorldBattle_Character. Units are kept in two pairs of parallel lists, one pair per side,
 * which the search methods read for targeting. Player spawns are checked against a supply budget,
 * take cards from the manager's hand, and may spawn a delayed double. Death bookkeeping updates
 * the manager's counters and can start the result upload when the player has nothing left to
 * field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldBattle_NpcManager : MonoBehaviour {

	public WorldBattle_Manager menuMng;	
	public WorldBattle_WorldMap worldmap;	
	
	/// <summary>
	/// Preallocated in Start; a slot is free while its GameObject is inactive, and every spawn path
	/// claims the first free one.
	/// </summary>
	public GameObject[] npcPool = new GameObject[200];
	/// <summary>
	/// Each pair of unit and transform lists is filled and emptied together, so index i in one
	/// matches index i in the other; the search methods rely on this.
	/// </summary>
	public List<WorldBattle_Character> solidierList = new List<WorldBattle_Character>();
	public List<WorldBattle_Character> AIsolidierList = new List<WorldBattle_Character>();
	public List<Transform> solidierTransList = new List<Transform>();
	public List<Transform> AIsolidierTransList = new List<Transform>();
	private GameObject prefab_solidier;
	/// <summary>
	/// Player units sent to a ground target by SetSolidierHereGround. The list is not cleared
	/// there, so a unit can appear more than once, which is why Dead uses RemoveAll.
	/// </summary>
	private List<WorldBattle_Character> hereList = new List<WorldBattle_Character>();
	public WorldBattle_Character charObj;
	private bool useChar;
	
	private int cost;
	
	private Vector3 solidier_pos;
	private Vector3 build_pos;
	private Vector3 selectbuild_pos;
	
	private int row;
	private int col;
	private int buildrow;
	private int buildcol;
	private int randcol;
	private int randrow;
	private int sizerow;
	private int sizecol;
	
	private string buildname;
	private string buildindex;
	
	private int selectsizerow;
	private int selectsizecol;
	
	/// <summary>
	/// Shared scratch distance that the search methods and the spawn methods overwrite on each
	/// call.
	/// </summary>
	private float tempdis;
	private int randtemp;
	private float startx;
	private float endx;
	private float starty;
	private float endy;
	
	private WorldBattle_Character tempChar;
	
	private Dictionary<string, WorldBattle_Building>.Enumerator enu;
	
	private int solidierNum;
	private int createNpcNum;
	
	private int skyrow;
	private int skycol;
	
	private bool checkSolCount;
	private int deadnum;
	
	private float tempDis;
	private float tempf;
	private Transform selectRange;
	private List<Transform> allRangeList = new List<Transform>(); 
	// Use this for initialization
	
	void Start () {
		useChar = false;
		
		// The pooled copies start inactive, which makes all 200 slots free.
		prefab_solidier = Resources.Load("UI/npc_worldbattlesolidier") as GameObject;
		
		for(int i = 0; i < npcPool.Length; i++)
		{
			npcPool[i] = Instantiate(prefab_solidier) as GameObject;
			npcPool[i].transform.parent = transform;
			npcPool[i].transform.localScale = Vector3.one;
			npcPool[i].gameObject.SetActive(false);	
		}
	}
	
	/// <summary>
	/// Adds up the supply of player units that are named, counting and alive. Doubles and units
	/// from CreateChild or CreateChar are created with counting off, so they cost nothing here.
	/// </summary>
	public int GetCost()
	{
		cost = 0;
		for(int i = 0; i < solidierList.Count; i++)
		{
			if(solidierList[i].GetAnimalName() == string.Empty)
				continue;
			if(!solidierList[i].GetCounting())
				continue;
			if(solidierList[i].GetDead())
				continue;
			
			cost += GetUseSupply(solidierList[i]);
		}
		return cost;	
	}
	
	/// <summary>
	/// A shieldelemental with the SH_SKYSOLDIER rune costs the rune's first attribute value instead
	/// of its normal supply. Enemy units never get this, since IsEquipRune rejects them.
	/// </summary>
	public int GetUseSupply(WorldBattle_Character unit)
	{
		if(unit.GetAnimalName() == "shieldelemental")
		{
			if(IsEquipRune ( (unit.enemyType == "our")?false:true, unit.GetAnimalName(), RUNELIST.SH_SKYSOLDIER.ToString() )) 
				return (int)DataBase.Instance.runeInfoList[RUNELIST.SH_SKYSOLDIER.ToString()].attrivalue[0];
		}
		return DataBase.Instance.solidierInfoList[unit.GetAnimalName()].supply;	
	}
	
	public int GetUseSupply(string unitname, bool isEnemy)
	{
		if(unitname == "shieldelemental")
		{
			if(IsEquipRune (isEnemy, unitname, RUNELIST.SH_SKYSOLDIER.ToString()))
				return (int)DataBase.Instance.runeInfoList[RUNELIST.SH_SKYSOLDIER.ToString()].attrivalue[0];
		}
		return DataBase.Instance.solidierInfoList[unitname].supply;	
	}
	
	/// <summary>
	/// Looks only at the player's two saved rune slots, 0 and 1, so enemies always report false.
	/// </summary>
	public bool IsEquipRune(bool isEnemy, string solname, string runename)
	{
		if(isEnemy)
			return false;
		
		if(SaveLoadManager.Instance.GetEquipRune(solname, 0) == runename)
			return true;
		if(SaveLoadManager.Instance.GetEquipRune(solname, 1) == runename)
			return true;
		return false;
	}
	
	/// <summary>
	/// Every current player unit is sent to the target with SetHereGround(false, ...) and recorded
	/// so that FindSolidierFinishHere and FinishHere can track it.
	/// </summary>
	public void SetSolidierHereGround(WorldBattle_Building build, string clickTower, int hererow, int herecol)
	{
		for(int i = 0; i < solidierList.Count; i++)
		{
			hereList.Add(solidierList[i]);
			solidierList[i].SetHereGround(false, build, clickTower, hererow, herecol);			
		}
	}
	
	/// <summary>
	/// Dead entries are ignored, so an empty list or a list of only dead units returns true.
	/// </summary>
	public bool FindSolidierFinishHere()
	{
		bool finish = true;
		for(int i = 0; i < hereList.Count; i++)
		{
			if(hereList[i].GetState() == "dead")
				continue;
			if(!hereList[i].finishGround)
				finish = false;
		}
		return finish;
	}
	
	public void FinishHere()
	{
		for(int i = 0; i < hereList.Count; i++)
		{
			if(hereList[i].GetState() == "dead")
				continue;
			hereList[i].SetFinishGround();
		}
	}
	
	/// <summary>
	/// Spawns a player unit from a screen tap. isDouble marks the free second spawn from
	/// CreateDouble, which shows no alert, uses no card and is not counted toward cost.
	/// </summary>
	public bool Create(Vector3 clickPos, string clickSolName, bool isDouble = false)
	{
		// The new unit's own supply is included, so a spawn is refused when it would push the
		// total past the budget, not just when the budget is already spent.
		if(GetCost()+GetUseSupply(clickSolName, false) > CommonValue.Instance.worldbattle_mycost)
		{
			if(!isDouble)
				menuMng.ViewAlert(Language.Instance.GetText(115));
			return false;
		}
		
		tempdis = 10000;
		
		// Converts the tap to grid cells: 34 units per column, 28 per row with y pointing down,
		// shifted by 16 and 22. For example x=680, y=-840 gives 680/34=20 and -840/-28=30, so row
		// 8, col 4, grid key "30_20".
		row = (int)(clickPos.y / -28);
		col = (int)(clickPos.x / 34);
		row = row - 22;
		col = col - 16;
		
		bool skycheck = false;
		if(clickSolName == "shieldelemental")
		{
			if(SaveLoadManager.Instance.GetEquipRune(clickSolName, 0) == RUNELIST.SH_SKYSOLDIER.ToString() || SaveLoadManager.Instance.GetEquipRune(clickSolName, 1) == RUNELIST.SH_SKYSOLDIER.ToString() )
			{
				// Sky units may be placed anywhere in rows 22–75 and columns 16–63, even outside
				// battleGridList, since the grid check below is skipped for them.
				skyrow = row + 22;
				skycol = col + 16;
				if(skyrow < 22 || skyrow > 75 || skycol < 16 || skycol > 63)
					return false;
				skycheck = true;
			}
		}
		
		if(!skycheck && !menuMng.battleGridList.Contains((row+22) + "_" + (col+16)))
			return false;
				
		// If no card is selected (-1) for a card spawn, we return before a pool slot is taken. This
		// way a failed tap leaves no active object behind.
		solidierNum = menuMng.solidierNum;
		
		if(solidierNum == -1 && !isDouble)
			return false;
		
		createNpcNum = -1;
		for(int i = 0; i < npcPool.Length; i++)
		{
			if(npcPool[i].activeSelf == false)
			{
				createNpcNum = i;
				npcPool[i].SetActive(true);
				break;	
			}
		}
		
		if(createNpcNum == -1)
			return false;
		
		// Unit positions use a grid twice as fine as the tap grid, so row 8, col 4 becomes 16, 8
		// before FindNoMoveGround adjusts them.
		row = row*2;
		col = col*2;
		menuMng.FindNoMoveGround(ref row, ref col);
		
		tempChar = npcPool[createNpcNum].GetComponent<WorldBattle_Character>();
		tempChar.Init(menuMng, clickSolName, row, col, "our");
		
		if(isDouble)
			tempChar.SetCounting(false);
		else
			tempChar.SetCounting(true);
		
		tempChar.SetDoubleCreate(isDouble);
		
		// Only a card spawn can roll for a double, so a double never chains into another one.
		if(tempChar.rune_doublecall_per > 0 && !isDouble)
		{
			float temp2 = Random.Range(0, 1f);
			if(temp2 < tempChar.rune_doublecall_per)
				StartCoroutine(CreateDouble(clickPos, clickSolName, isDouble));
		}
		
		solidierList.Add(tempChar);
		solidierTransList.Add(tempChar.transform);
		
		if(!isDouble)
		{
			// The card index was copied into solidierNum above, so it is still valid after
			// menuMng.solidierNum is set to -1 when the card runs out.
			menuMng.amountSolidier[solidierNum] -= 1;
			if(menuMng.amountSolidier[solidierNum] <= 0)
			{
				menuMng.cardmove[solidierNum] = true;
				menuMng.cardup[solidierNum] = false;
				menuMng.gridcheck = false;
				menuMng.gridAni.SetGridAni(false, false);
				menuMng.solidierNum = -1;
			}
			
			menuMng.mySolidier[solidierNum]++;
			menuMng.cardCounttext[solidierNum].text = ""+menuMng.amountSolidier[solidierNum];
		}
		
		menuMng.RefreshCost();
		
		// In the tutorial, player units get very high hp and power and start in state "none".
		if(menuMng.isTutoing)
		{
			tempChar.maxhp = 1000000;
			tempChar.hp = 1000000;
			tempChar.power = 200000;
			tempChar.beforepower = 200000;
			tempChar.SetState("none");
		}
		
		// This runs after the tutorial block, so a sky unit ends in state "sky" even during the
		// tutorial.
		if(skycheck)
		{
			tempChar.SetState("sky");
		}
		
		return true;
	}
	
	/// <summary>
	/// row and col are already on the fine grid. The unit costs no supply, uses no card and starts
	/// in state "show".
	/// </summary>
	public bool CreateChild(int row, int col, string clickSolName)
	{
		
		createNpcNum = -1;
		for(int i = 0; i < npcPool.Length; i++)
		{
			if(npcPool[i].activeSelf == false)
			{
				createNpcNum = i;
				npcPool[i].SetActive(true);
				break;	
			}
		}
		
		if(createNpcNum == -1)
			return false;
		
		menuMng.FindNoMoveGround(ref row, ref col);
		
		tempChar = npcPool[createNpcNum].GetComponent<WorldBattle_Character>();
		tempChar.Init(menuMng, clickSolName, row, col, "our");
		
		tempChar.SetCounting(false);
		tempChar.SetDoubleCreate(false);
		tempChar.SetState("show");
		
		solidierList.Add(tempChar);
		solidierTransList.Add(tempChar.transform);
		
		return true;
	}
	
	/// <summary>
	/// Waits 0.3 seconds and then spawns again at the same tap. The cost check runs again at that
	/// point, so a double can still be refused.
	/// </summary>
	IEnumerator CreateDouble(Vector3 clickPos, string clickSolName, bool isDouble)
	{
		yield return new WaitForSeconds(0.3f);
		Create(clickPos, clickSolName, true);
	}
	
	
	/// <summary>
	/// Uses the same tap-to-grid conversion as Create but has no cost check and no FindNoMoveGround
	/// step. With useType "char" the unit is kept as charObj and the manager's hero card is closed.
	/// </summary>
	public void CreateChar(string useType, Vector3 clickPos, string clickCharName)
	{
		
		tempdis = 10000;
		
		row = (int)(clickPos.y / -28);
		col = (int)(clickPos.x / 34);
		row = row - 22;
		col = col - 16;
		
		if(!menuMng.battleGridList.Contains((row+22) + "_" + (col+16)))
			return;
		
		createNpcNum = -1;
		for(int i = 0; i < npcPool.Length; i++)
		{
			if(npcPool[i].activeSelf == false)
			{
				createNpcNum = i;
				npcPool[i].SetActive(true);
				break;	
			}
		}
		
		if(createNpcNum == -1)
			return;
		
		row = row*2;
		col = col*2;
		
		tempChar = npcPool[createNpcNum].GetComponent<WorldBattle_Character>();
		tempChar.Init(menuMng, clickCharName, row, col, "our");
		
		tempChar.SetCounting(false);
		
		solidierList.Add(tempChar);
		solidierTransList.Add(tempChar.transform);
		
		if(useType == "char")
		{
			useChar = true;
			charObj = tempChar;
			menuMng.isChar = false;
			menuMng.useChar = true;
			menuMng.gridcheck = false;
			menuMng.gridAni.SetGridAni(false, false);
			menuMng.char_cardmove = true;
			menuMng.char_cardup = false;
		}
		menuMng.RefreshCost();
		
		if(menuMng.isTutoing)
		{
			tempChar.maxhp = 1000000;
			tempChar.hp = 1000000;
			tempChar.power = 200000;
			tempChar.beforepower = 200000;
			tempChar.SetState("none");
		}
		
	}
	
	/// <summary>
	/// Despite its name, this spawns an enemy unit into the AI lists. For example _row=30, _col=20,
	/// plusrow=1, pluscol=3 gives row 9 and col 4 plus a random 1 to 3 (the int maximum of
	/// Random.Range is exclusive). That becomes fine-grid row 19 and col 10, 12 or 14.
	/// </summary>
	public WorldBattle_Character CreateOur(int _row, int _col, int plusrow, int pluscol, string solname)
	{
		createNpcNum = -1;
		for(int i = 0; i < npcPool.Length; i++)
		{
			if(npcPool[i].activeSelf == false)
			{
				createNpcNum = i;
				npcPool[i].SetActive(true);
				break;	
			}
		}
		
		if(createNpcNum == -1)
			return null;
		
		tempdis = 10000;
		
		row = (_row - 22) + plusrow;
		col = (_col - 16) + Random.Range(1, pluscol+1);
		
		row = row*2+1;
		col = col*2;
		
		tempChar = npcPool[createNpcNum].GetComponent<WorldBattle_Character>();
		tempChar.Init(menuMng, solname, row, col, "enemy");
		
		AIsolidierList.Add(tempChar);
		AIsolidierTransList.Add(tempChar.transform);
		
		return tempChar;
	}
	
	
	/// <summary>
	/// Removes the unit from the player lists without deactivating its pooled object.
	/// </summary>
	public void Dead(WorldBattle_Character _char)
	{
		solidierList.Remove(_char);
		solidierTransList.Remove(_char.transform);
		
		if(hereList.Contains(_char))
		{
			hereList.RemoveAll(c => c == _char);
		}
		
		// Doubles are left out of the death counts. Only the first 8 names in NAMELIST_SOLIDIER
		// are tallied.
		if(!_char.GetDoubleCreate())
		{
			for(int i = 0; i < 8; i++)
			{
				if(_char.GetAnimalName() == Constants.NAMELIST_SOLIDIER[i])
				{
					menuMng.deadSolidier[i]++;
					break;	
				}
			}
		}
		
		checkSolCount = true;
		for(int i = 0; i < menuMng.amountSolidier.Length; i++)
		{
			if(menuMng.amountSolidier[i] > 0)
				checkSolCount = false;
		}
		
		// The result upload starts only when no player unit is left, the hero has been used, no
		// card has any count left and a result has not already been loaded.
		if(solidierList.Count == 0 && menuMng.useChar && checkSolCount && !menuMng.loadResult)
			StartCoroutine(menuMng.ServerData());
		
		menuMng.RefreshCost();
	}
	
	/// <summary>
	/// Removes the unit from the enemy lists without deactivating its pooled object.
	/// </summary>
	public void AIDead(WorldBattle_Character _char)
	{
		AIsolidierList.Remove(_char);
		AIsolidierTransList.Remove(_char.transform);
	}
	
	public void ExitGame()
	{
		for(int i = 0; i < solidierList.Count; i++)
		{
			solidierList[i].ExitCreatePos();
			
		}
		
		for(int i = 0; i < AIsolidierList.Count; i++)
		{
			AIsolidierList[i].ExitCreatePos();			
		}
	}
	
	/// <summary>
	/// Starting the best distance at range means only units strictly closer than range qualify.
	/// Because the test is strict, the first unit found wins a tie. Dead, hidden and sky units and
	/// egnoreObj are skipped, and null is returned when nothing qualifies.
	/// </summary>
	public Transform SearchAISolidier(Vector3 buildPos, float range, GameObject egnoreObj = null)
	{
		tempdis = range;
		selectRange = null;
		
		for(int i = 0; i < AIsolidierTransList.Count; i++)
		{
			if(AIsolidierTransList[i].gameObject == egnoreObj)
				continue;
			if(AIsolidierList[i].GetDead())
				continue;
			if(AIsolidierList[i].GetHide())
				continue;
			if(AIsolidierList[i].GetState() == "sky")
				continue;
			
			tempf = Vector3.Distance(buildPos, AIsolidierTransList[i].localPosition);
			if(tempf < tempdis)
			{
				selectRange = AIsolidierTransList[i];
				tempdis = tempf;
			}
		}
		return selectRange;
	}
	
	/// <summary>
	/// Finds the nearest player unit at a distance between minrange and range, inclusive at both
	/// ends. Because the test is &lt;=, a later unit at the same distance replaces an earlier one.
	/// </summary>
	public Transform SearchRangeInSolidier(Vector3 buildPos, float range, float minrange = 0, GameObject egnoreObj = null)
	{
		tempdis = range;
		selectRange = null;
		
		for(int i = 0; i < solidierTransList.Count; i++)
		{
			if(solidierTransList[i].gameObject == egnoreObj)
				continue;
			if(solidierList[i].GetDead())
				continue;
			if(solidierList[i].GetState() == "sky")
				continue;
			if(solidierList[i].GetHide())
				continue;
			
			tempf = Vector3.Distance(buildPos, solidierTransList[i].localPosition);
			if(tempf <= tempdis && tempf >= minrange)
			{
				selectRange = solidierTransList[i];
				tempdis = tempf;
			}
		}
		return selectRange;
	}
	
	public Transform SearchRangeInAISolidier(Vector3 buildPos, float range, float minrange = 0, GameObject egnoreObj = null)
	{
		tempdis = range;
		selectRange = null;
		
		for(int i = 0; i < AIsolidierTransList.Count; i++)
		{
			if(AIsolidierTransList[i].gameObject == egnoreObj)
				continue;
			if(AIsolidierList[i].GetDead())
				continue;
			if(AIsolidierList[i].GetState() == "sky")
				continue;
			if(AIsolidierList[i].GetHide())
				continue;
			
			tempf = Vector3.Distance(buildPos, AIsolidierList[i].transform.localPosition);
			if(tempf <= tempdis && tempf >= minrange)
			{
				selectRange = AIsolidierList[i].transform;
				tempdis = tempf;
			}
		}
		return selectRange;
	}
	
	/// <summary>
	/// Same search as SearchRangeInAISolidier but returns the character, with no lower bound and no
	/// ignored object.
	/// </summary>
	public WorldBattle_Character SearchRangeInAISolidierObj(Vector3 buildPos, float range)
	{
		tempdis = range;
		WorldBattle_Character retChar = null;
		
		for(int i = 0; i < AIsolidierTransList.Count; i++)
		{
			if(AIsolidierList[i].GetHide())
				continue;
			if(AIsolidierList[i].GetDead())
				continue;
			if(AIsolidierList[i].GetState() == "sky")
				continue;
			
			tempf = Vector3.Distance(buildPos, AIsolidierList[i].transform.localPosition);
			if(tempf <= tempdis)
			{
				retChar = AIsolidierList[i];
				tempdis = tempf;
			}
		}
		return retChar;
	}
	
	public WorldBattle_Character SearchRangeInSolidierObj(Vector3 buildPos, float range)
	{
		tempdis = range;
		WorldBattle_Character retChar = null;
		
		for(int i = 0; i < solidierTransList.Count; i++)
		{
			if(solidierList[i].GetDead())
				continue;
			if(solidierList[i].GetHide())
				continue;
			if(solidierList[i].GetState() == "sky")
				continue;
			
			tempf = Vector3.Distance(buildPos, solidierList[i].transform.localPosition);
			if(tempf <= tempdis)
			{
				retChar = solidierList[i];
				tempdis = tempf;
			}
		}
		return retChar;
	}
	
	/// <summary>
	/// The same list object is cleared and returned on every call, so a caller that keeps it sees
	/// it overwritten by the next call.
	/// </summary>
	public List<Transform> SearchRangeInAllSolidier(Vector3 buildPos, float range)
	{
		allRangeList.Clear();
		
		for(int i = 0; i < solidierTransList.Count; i++)
		{
			if(solidierList[i].GetDead())
				continue;
			if(solidierList[i].GetHide())
				continue;
			if(solidierList[i].GetState() == "sky")
				continue;
			
			tempf = Vector3.Distance(buildPos, solidierTransList[i].localPosition);
			if(tempf < range)
			{
				allRangeList.Add(solidierTransList[i]);
			}
		}
		return allRangeList;
	}
	
	
	/// <summary>
	/// The Vector3 values are turned into Vector2, so z is ignored. farDis starts at 0, so a unit
	/// at distance 0 is never picked, and null is returned when no unit qualifies.
	/// </summary>
	public WorldBattle_Character SearchFarAwaySolidier(Vector3 mePos)
	{
		float farDis = 0;
		WorldBattle_Character retChar = null;
		
		for(int i = 0; i < solidierTransList.Count; i++)
		{
			if(solidierList[i].GetDead())
				continue;
			if(solidierList[i].GetHide())
				continue;
			if(solidierList[i].GetState() == "sky")
				continue;
			
			tempdis = Vector2.Distance(mePos, solidierTransList[i].localPosition);
			if(farDis < tempdis)
			{
				farDis = tempdis;
				retChar = solidierList[i];
			}
		}
		return retChar; 
	}
	
	public WorldBattle_Character SearchFarAwayAISolidier(Vector3 mePos)
	{
		float farDis = 0;
		WorldBattle_Character retChar = null;
		
		for(int i = 0; i < AIsolidierTransList.Count; i++)
		{
			if(AIsolidierList[i].GetHide())
				continue;
			if(AIsolidierList[i].GetDead())
				continue;
			if(AIsolidierList[i].GetState() == "sky")
				continue;
			
			tempdis = Vector2.Distance(mePos, AIsolidierTransList[i].localPosition);
			if(farDis < tempdis)
			{
				farDis = tempdis;
				retChar = AIsolidierList[i];
			}
		}
		return retChar; 
	}
	
	public bool UseChar()
	{
		return useChar;
	}
	
	/// <summary>
	/// Sky units are counted here, unlike in the searches. Only dead and hidden units are excluded.
	/// </summary>
	public int GetAliveSolidier(string solname)
	{
		int aliveCount = 0;
		for(int i = 0; i < solidierList.Count; i++)
		{
			if(solidierList[i].GetDead())
				continue;
			if(solidierList[i].GetHide())
				continue;
			if(solidierList[i].GetAnimalName() == solname)
				aliveCount++;
		}
		return aliveCount;
	}
	
	/// <summary>
	/// charObj is also in solidierList when it came from CreateChar, so it receives the state
	/// twice.
	/// </summary>
	public void AllCommand(string state)
	{
		for(int i = 0; i < solidierList.Count; i++)
		{
			solidierList[i].SetState(state);
		}
		
		if(charObj != null)
		{
			charObj.SetState(state);
		}
	}	
}
