/*
 * Keeps pre-instantiated pools of soldier objects for the player side and the AI side, spawns and
 * retires them, and answers the distance and lane queries that units use to pick targets. Awake
 * reads equipped runes and owned counts and fills the pools. The create methods then activate the
 * first inactive pooled object and append it to a pair of alive lists, one of GameObjects and one
 * of BaseUnit scripts, which stay index-aligned because every add and remove touches both. The
 * Search methods walk those lists by index, filter by side of monpos, track and range, and skip a
 * gabbywarrior whose isHide is true. Shield elementals with neither SH_FRONTMOVE nor SH_RUNSHIELD
 * hold one of two slots per gate, and the instead-hit lists let a registered unit absorb damage
 * aimed at its track; StartInit must run before any create sound plays, since it fills the sound
 * table.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SolidierManager : MonoBehaviour
{
	/// <summary>
	/// One damage-redirect entry: unit absorbs hits aimed at track. Because this is a struct,
	/// List.Remove matches entries by field-wise value equality, so an entry is found again by the
	/// same unit and track pair rather than by reference.
	/// </summary>
	public struct _tagInsteadHit
	{
		public BaseUnit unit;
		public int track;
		public _tagInsteadHit(BaseUnit _unit, int _track)
		{
			unit = _unit;
			track = _track;
		}
	}
	/// <summary>
	/// Player pools keyed by soldier name. Each array is sized once in Create and never grown, so
	/// its length caps how many of that type can be active at once, and a create call fails once
	/// all are active. Indexing a name that has no pool throws KeyNotFoundException.
	/// </summary>
	Dictionary<string, GameObject[]> solidierList = new Dictionary<string, GameObject[]>();
	/// <summary>
	/// AI-side pools filled by AICreate; only types with a positive AI count, or whose summoning
	/// rune is equipped on the AI side, get an entry.
	/// </summary>
	Dictionary<string, GameObject[]> aisolidierList = new Dictionary<string, GameObject[]>();
	/// <summary>
	/// Maps "solidier_" plus a soldier name to the audio index passed to AudioManager.Play; it
	/// stays empty until StartInit runs.
	/// </summary>
	Dictionary<string, int> createSoundNum = new Dictionary<string, int>();
	/// <summary>
	/// Alive player units. This list and aliveSolidierScriptList are filled and emptied together,
	/// so index i in one names the same unit as index i in the other; the searches read position
	/// from one list and state from the other by that shared index.
	/// </summary>
	public List<GameObject> aliveSolidierList = new List<GameObject>();
	/// <summary>
	/// The AI side keeps the same pairing with aialiveSolidierScriptList.
	/// </summary>
	public List<GameObject> aialiveSolidierList = new List<GameObject>();
	public List<BaseUnit> aliveSolidierScriptList = new List<BaseUnit>();
	public List<BaseUnit> aialiveSolidierScriptList = new List<BaseUnit>();
	
	[HideInInspector]
	public GameObject[] shieldarray = new GameObject[8];
	/// <summary>
	/// AI copy of the slot table, filled by AICreateSolidier and compacted by
	/// DeleteAIShieldElemental.
	/// </summary>
	GameObject[] aishieldarray = new GameObject[8];
	
	/// <summary>
	/// Player-side redirect entries, read by GetInsteadUnit when isAI is false; insteadAIHitList
	/// holds the AI side.
	/// </summary>
	List<_tagInsteadHit> insteadHitList = new List<_tagInsteadHit>();
	List<_tagInsteadHit> insteadAIHitList = new List<_tagInsteadHit>();
	
	/// <summary>
	/// Shared working values: the cost, search and creation methods assign them before reading
	/// them, so nothing should rely on what an earlier call left behind.
	/// </summary>
	int cost;
	int aicost;
	int rand;
	List<_tagInsteadHit> nowInstead = new List<_tagInsteadHit>();
	GameObject tempPrefab;
	Transform t, t2;
	string[] arr;
	int tempnum = 0;
	
	float dis;
	Vector3 nearPos;
	float tempdis, temphp, nowmaxhp;
	int count;
	Vector3 nearPos2;
	float dis2;
	int tampGate;
	int tempShield = 0;
	int solidierPoint;
	
	/// <summary>
	/// Equipped runes keyed "&lt;soldier&gt;_0" and "&lt;soldier&gt;_1" for the two slots; AI runes
	/// come from CommonValue, player runes from SaveLoadManager. Awake fills both for the first
	/// eight entries of NAMELIST_SOLIDIER, so IsEquipRune throws for any other name.
	/// </summary>
	Dictionary<string, string> AIsolidierRune = new Dictionary<string, string>();
	Dictionary<string, string> solidierRune = new Dictionary<string, string>();
	/// <summary>
	/// Reused result buffer for GetRandSolidier, cleared at the start of each call.
	/// </summary>
	List<BaseUnit> randSol = new List<BaseUnit>();
	
	/// <summary>
	/// Runes are read first because the extra summon pools built further down depend on them.
	/// </summary>
	void Awake()
	{
		shieldarray = new GameObject[8];
		aishieldarray = new GameObject[8];
		
		for(int i = 0; i < 8; i++)
		{
			AIsolidierRune.Add(Constants.NAMELIST_SOLIDIER[i] + "_0", CommonValue.Instance.game_aisolidierrune1[i]);
			AIsolidierRune.Add(Constants.NAMELIST_SOLIDIER[i] + "_1", CommonValue.Instance.game_aisolidierrune2[i]);
			solidierRune.Add(Constants.NAMELIST_SOLIDIER[i] + "_0", SaveLoadManager.Instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[i], 0));
			solidierRune.Add(Constants.NAMELIST_SOLIDIER[i] + "_1", SaveLoadManager.Instance.GetEquipRune(Constants.NAMELIST_SOLIDIER[i], 1));
		}
		string str;
		// The pool size per type starts from the owned count in save data; each guild entry that
		// isStringNull does not reject adds one to the type that GetSolidierNum maps it to.
		int[] count = new int[8];
		for(int i = 0; i < 8; i++)
			count[i] += SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]);
		// Split on '|' yields one entry per name, and a trailing separator adds an empty last
		// entry; for example "goblinbig|goblinbig|" gives two names plus an empty string.
		string[] guildsol = CommonValue.Instance.worldbattle_guildsolidier.Split(new char[]{'|'});
		for(int i = 0; i < guildsol.Length; i++)
		{
			if(CommonValue.isStringNull(guildsol[i]))
				continue;
			count[CommonValue.Instance.GetSolidierNum(guildsol[i])]++;
		}
		for(int i = 0; i < 8; i++)
		{
			str = Constants.NAMELIST_SOLIDIER[i];
			// Ten spare objects are added over the counted number, so owning 3 of a type with no
			// guild entries builds a pool of 13.
			Create(str, count[i] + 10);
		}
		
		// These pools exist only when the matching rune sits in either slot. CreateSolidier
		// indexes solidierList directly, so calling it on one of these names without its pool
		// throws.
		if(solidierRune["goblinbig_0"] == "GB_BEASTMASTER" || solidierRune["goblinbig_1"] == "GB_BEASTMASTER")
			Create("matfather", 10);
		if(solidierRune["goblinwarrior_0"] == "GW_CALL" || solidierRune["goblinwarrior_1"] == "GW_CALL")
			Create("goblinbomber", 10);
		if(solidierRune["reapermagic_0"] == "RP_MARIONETTE" || solidierRune["reapermagic_1"] == "RP_MARIONETTE")
			Create("skeletonhead", 50);
		
		// AI pools for the eight main types are built only in the aibattle stage and only for
		// types with a positive AI count, again with ten spares.
		if(DataBase.Instance.selectstage == "aibattle")
		{
			for(int i = 0; i < 8; i++)
			{
				if(CommonValue.Instance.game_aisolidier[i] <= 0)
					continue;
				str = Constants.NAMELIST_SOLIDIER[i];
				AICreate(str, CommonValue.Instance.game_aisolidier[i] + 10);
			}
		}
		
		// The AI summon pools are checked outside the aibattle branch, so they follow the AI rune
		// table in every stage.
		if(AIsolidierRune["goblinbig_0"] == "GB_BEASTMASTER" || AIsolidierRune["goblinbig_1"] == "GB_BEASTMASTER")
			AICreate("matfather", 10);
		if(AIsolidierRune["goblinwarrior_0"] == "GW_CALL" || AIsolidierRune["goblinwarrior_1"] == "GW_CALL")
			AICreate("goblinbomber", 10);
		if(AIsolidierRune["reapermagic_0"] == "RP_MARIONETTE" || AIsolidierRune["reapermagic_1"] == "RP_MARIONETTE")
			AICreate("skeletonhead", 50);
		
		// Remove followed by an indexer assignment leaves each solidier asset key in gameCollect
		// mapped to null rather than absent.
		for(int i = 0; i < DataBase.Instance.solidierAssetNameList.Count; i++)
		{
			DataBase.Instance.gameCollect.Remove(DataBase.Instance.solidierAssetNameList[i]);
			DataBase.Instance.gameCollect[DataBase.Instance.solidierAssetNameList[i]] = null;
		}
	}
	
	void OnDestroy()
	{
		createSoundNum.Clear();
		solidierList.Clear();
		aliveSolidierList.Clear();
		aliveSolidierScriptList.Clear();
	}
	
	/// <summary>
	/// Fills the sound table and zeroes the cost totals. A second call throws ArgumentException
	/// because Dictionary.Add rejects an existing key. The keys follow the "solidier_" + name form
	/// that PlaySolidierCreateSound builds.
	/// </summary>
	public void StartInit()
	{
		createSoundNum.Add("solidier_goblinwarrior", 29);
		createSoundNum.Add("solidier_goblinmagic", 28);
		createSoundNum.Add("solidier_gabbywarrior", 34);
		createSoundNum.Add("solidier_reapermagic", 12);
		createSoundNum.Add("solidier_goblinbig", 27);
		createSoundNum.Add("solidier_mummybig", 39);
		createSoundNum.Add("solidier_skeletonarcher", 44);
		createSoundNum.Add("solidier_skeletonhead", 22);
		createSoundNum.Add("solidier_shieldelemental", 43);
		
		cost = aicost = 0;
	}
	
	/// <summary>
	/// Stops coroutines on every alive unit of both sides. The player loop counts aliveSolidierList
	/// but indexes aliveSolidierScriptList, which holds only because the two lists stay the same
	/// length.
	/// </summary>
	public void AllStop()
	{
		for(int i = 0; i < aliveSolidierList.Count; i++)
			aliveSolidierScriptList[i].StopAllCoroutines();
		for(int i = 0; i < aialiveSolidierScriptList.Count; i++)
			aialiveSolidierScriptList[i].StopAllCoroutines();
	}
	
	/// <summary>
	/// Registers a unit that takes hits for its track on the given side. A positive _time schedules
	/// removal after that many seconds; zero or less keeps the entry until DeadInsteadDelete
	/// removes it.
	/// </summary>
	public void AddInsteadUnit(bool isAI, BaseUnit _unit, int _track, float _time)
	{
		_tagInsteadHit taghit = new _tagInsteadHit(_unit, _track);
		if(isAI)
			insteadAIHitList.Add(taghit);
		else
			insteadHitList.Add(taghit);
		if(_time > 0)
			StartCoroutine(DeleteInsteadUnit(isAI, taghit, _time));
	}
	
	/// <summary>
	/// Removes the entry by value after the wait. If DeadInsteadDelete already took it, Remove
	/// finds nothing and returns false without error; if the same unit and track were registered
	/// twice, only the first match goes.
	/// </summary>
	IEnumerator DeleteInsteadUnit(bool isAI, _tagInsteadHit taghit, float _time)
	{
		yield return new WaitForSeconds(_time);
		if(isAI)
			insteadAIHitList.Remove(taghit);
		else
			insteadHitList.Remove(taghit);
	}
	
	/// <summary>
	/// On death, removes the first entry for this unit from the list of its own side, chosen by
	/// unit.isAI. rand serves as the found index, with -1 meaning none, and only one entry goes per
	/// call.
	/// </summary>
	public void DeadInsteadDelete(BaseUnit unit)
	{
		rand = -1;
		if(unit.isAI)
		{
			for(int i = 0; i < insteadAIHitList.Count; i++)
			{
				if(insteadAIHitList[i].unit == unit)
				{
					rand = i;
					break;
				}
			}
			if(rand != -1)
				insteadAIHitList.RemoveAt(rand);
		}
		else
		{
			for(int i = 0; i < insteadHitList.Count; i++)
			{
				if(insteadHitList[i].unit == unit)
				{
					rand = i;
					break;
				}
			}
			if(rand != -1)
				insteadHitList.RemoveAt(rand);
		}
	}
	
	/// <summary>
	/// Returns the damage left for the original target. With no entries, or none on _track, the
	/// full damage comes back; otherwise the chosen unit takes the hit through its own Hit and 0 is
	/// returned. A _track of -1 picks a random entry. Example: entries on tracks 1 and 2 with
	/// _track 2 hit the second entry and return 0; _track 0 returns damage unchanged.
	/// </summary>
	public float GetInsteadUnit(bool isAI, int _track, typeElemental elem, float damage, string _who, string _attackLength, string _attackType, BaseUnit attacker, float tempreduce, bool egnoredef, bool egnoremdef)
	{
		// nowInstead is pointed at one of the two lists, not copied, so it sees entries added or
		// removed elsewhere.
		if(isAI)
			nowInstead = insteadAIHitList;
		else
			nowInstead = insteadHitList;
		if(nowInstead.Count == 0)
			return damage;
		rand = -1;
		if(_track == -1)
		{
			rand = UnityEngine.Random.Range(0, nowInstead.Count);
		}
		else
		{
			for(int i = 0; i < nowInstead.Count; i++)
			{
				if(nowInstead[i].track == _track)
				{
					rand = i;
					break;
				}
			}
		}

		if(rand == -1)
			return damage;
		
		nowInstead[rand].unit.Hit(elem, damage, _who, _attackLength, _attackType, attacker, tempreduce, egnoredef, egnoremdef, false);
		return 0;
	}
	
	/// <summary>
	/// goblinbomber, matfather and skeletonhead have no entry in createSoundNum and return first;
	/// any other name throws KeyNotFoundException if StartInit has not run.
	/// </summary>
	void PlaySolidierCreateSound(string name)
	{
		if(name == "goblinbomber" || name == "matfather" || name == "skeletonhead")
			return;
		AudioManager.Instance.Play(createSoundNum["solidier_" + name], false, "voice", 3, -1, false, 0f);
	}
	
	/// <summary>
	/// Supply in use: sums GetUseSupply over alive player units whose GetCostCur is true.
	/// CreateSolidier sets that flag false for non-card spawns, so those are left out. Example: two
	/// alive card units costing 3 and 5 give 8.
	/// </summary>
	public int GetCost()
	{
		cost = 0;
		for(int i = 0; i < aliveSolidierScriptList.Count; i++)
		{
			if(aliveSolidierScriptList[i].GetCostCur() == true)
				cost += GetUseSupply(aliveSolidierScriptList[i]);
		}
		return cost;
	}
	
	/// <summary>
	/// Supply that a unit costs. Rune overrides are tested in order, so a shieldelemental with both
	/// SH_FRONTMOVE and SH_RUNSHIELD costs the FRONTMOVE attrivalue[0]; SH_RUNSHIELD alone reads
	/// attrivalue[2]. goblinbomber, matfather and skeletonhead cost 0 and are handled before
	/// solidierInfoList, which is indexed by name.
	/// </summary>
	public int GetUseSupply(BaseUnit unit)
	{
		if(unit.monNameStr == "shieldelemental" && IsEquipRune(unit.isAI, unit.monNameStr, "SH_FRONTMOVE") == true)
			return (int)DataBase.Instance.runeInfoList["SH_FRONTMOVE"].attrivalue[0];
		if(unit.monNameStr == "shieldelemental" && IsEquipRune(unit.isAI, unit.monNameStr, "SH_RUNSHIELD") == true)
			return (int)DataBase.Instance.runeInfoList["SH_RUNSHIELD"].attrivalue[2];
		if(unit.monNameStr == "skeletonarcher" && IsEquipRune(unit.isAI, unit.monNameStr, "SK_FRONTMOVE") == true)
			return (int)DataBase.Instance.runeInfoList["SK_FRONTMOVE"].attrivalue[0];
		
		switch(unit.monNameStr)
		{
		case "goblinbomber":
		case "matfather":
		case "skeletonhead":
			return 0;
		}
		return DataBase.Instance.solidierInfoList[unit.monNameStr].supply;
	}
	
	/// <summary>
	/// Applies the same overrides by name but has no zero case for goblinbomber, matfather and
	/// skeletonhead; CreateSolidier and AICreateSolidier test those names first and short-circuit
	/// before calling this.
	/// </summary>
	public int GetUseSupply(string unitname, bool isAI)
	{
		if(unitname == "shieldelemental" && IsEquipRune(isAI, unitname, "SH_FRONTMOVE") == true)
			return (int)DataBase.Instance.runeInfoList["SH_FRONTMOVE"].attrivalue[0];
		if(unitname == "shieldelemental" && IsEquipRune(isAI, unitname, "SH_RUNSHIELD") == true)
			return (int)DataBase.Instance.runeInfoList["SH_RUNSHIELD"].attrivalue[2];
		if(unitname == "skeletonarcher" && IsEquipRune(isAI, unitname, "SK_FRONTMOVE") == true)
			return (int)DataBase.Instance.runeInfoList["SK_FRONTMOVE"].attrivalue[0];
		return DataBase.Instance.solidierInfoList[unitname].supply;
	}

	/// <summary>
	/// True when the rune sits in either of the soldier's two slots on the given side.
	/// </summary>
	public bool IsEquipRune(bool isAI, string solname, string runename)
	{
		if(isAI)
		{
			if(AIsolidierRune[solname + "_0"] == runename || AIsolidierRune[solname + "_1"] == runename)
				return true;
		}
		else
		{
			if(solidierRune[solname + "_0"] == runename || solidierRune[solname + "_1"] == runename)
				return true;
		}
		return false;
	}
	
	public int GetAICost()
	{
		aicost = 0;
		for(int i = 0; i < aialiveSolidierScriptList.Count; i++)
		{
			if(aialiveSolidierScriptList[i].GetCostCur() == true)
				aicost += GetUseSupply(aialiveSolidierScriptList[i]);
		}
		return aicost;
	}
	
	/// <summary>
	/// Builds one player pool. It loads "Solidier/&lt;name&gt;" from Resources and instantiates
	/// count copies. Direct children get the tag "Solidier" unless they are named shadow or
	/// footcollider. moveRoot, itself a direct child, has its own children retagged and then gets
	/// MoveRootCol_Solidier last, overriding the first loop. Each copy is named
	/// "&lt;name&gt;_&lt;i&gt;", the form that DeadSolidier splits on '_'. Adding a second pool
	/// under the same name throws ArgumentException.
	/// </summary>
	void Create(string name, int count)
	{
		tempPrefab = Resources.Load("Solidier/" + name) as GameObject;
		GameObject[] tempgroup = new GameObject[count];
		for(int i = 0; i < count; i++)
		{
			GameObject tempobj = (GameObject)Instantiate(tempPrefab);
			tempobj.tag = "Solidier";
			for(int j = 0; j < tempobj.transform.childCount; j++)
			{
				t = tempobj.transform.GetChild(j);
				t.tag = "Solidier";
				if(t.name == "shadow")
					t.tag = "SolidierShadow";
				if(t.name == "footcollider")
					t.tag = "SolidierFootCollider";
			}
			// Find returns null when the prefab has no moveRoot child, and the foreach below would
			// then throw a NullReferenceException, so every soldier prefab needs one.
			t2 = tempobj.transform.Find("moveRoot");
			foreach (Transform child in t2)
			{
				if(child.name != "footcollider" && child.name != "shadow")
					child.tag = "Solidier";
				if(child.name == "footcollider")
					child.tag = "SolidierFootCollider";
				if(child.name == "item_back")
					child.tag = "DontTouch";
			}
			t2.tag = "MoveRootCol_Solidier";
			// Setting the parent keeps the world transform, which can change localScale, so the
			// prefab's localScale is written back afterwards.
			tempobj.transform.parent = transform;
			tempobj.transform.localScale = tempPrefab.transform.localScale;
			tempobj.GetComponent<BaseSolidier>().OnceInit();
			tempobj.name = name + "_" + i;
			tempgroup[i] = tempobj;
		}
		solidierList.Add(name, tempgroup);
	}
	
	/// <summary>
	/// AI counterpart of Create. Tags use Monster instead of Solidier. shadow and footcollider also
	/// move to the AISolidierShadow layer, and knockbackcollider under moveRoot moves to
	/// AISolidierFind. Objects are parented under GameManager's root_aisolidier, and SetAI(true)
	/// precedes OnceInit.
	/// </summary>
	void AICreate(string name, int count)
	{
		tempPrefab = Resources.Load("Solidier/" + name) as GameObject;
		GameObject[] tempgroup = new GameObject[count];
		for(int i = 0; i < 8; i++)
		{
			if(Constants.NAMELIST_SOLIDIER[i] == name)
			{
				tempnum = i;
				break;
			}
		}
		for(int i = 0; i < count; i++)
		{
			GameObject tempobj = (GameObject)Instantiate(tempPrefab);
			tempobj.tag = "Monster";
			for(int j = 0; j < tempobj.transform.childCount; j++)
			{
				t = tempobj.transform.GetChild(j);
				t.tag = "Monster";
				if(t.name == "shadow")
				{
					t.tag = "MonsterShadow";
					t.gameObject.layer = LayerMask.NameToLayer("AISolidierShadow");
				}
				if(t.name == "footcollider")
				{
					t.tag = "MonsterFootCollider";
					t.gameObject.layer = LayerMask.NameToLayer("AISolidierShadow");
				}
			}
			t2 = tempobj.transform.Find("moveRoot");
			foreach (Transform child in t2)
			{
				if(child.name != "footcollider" && child.name != "shadow")
					child.tag = "Monster";
				if(child.name == "footcollider")
					child.tag = "MonsterFootCollider";
				if(child.name == "item_back")
					child.tag = "DontTouch";
				if(child.name == "knockbackcollider")
					child.gameObject.layer = LayerMask.NameToLayer("AISolidierFind");
			}
			t2.tag = "MoveRootCol_Monster";
			tempobj.transform.parent = GameManager.Instance.root_aisolidier.transform;
			tempobj.transform.localScale = tempPrefab.transform.localScale;
			tempobj.GetComponent<BaseSolidier>().SetAI(true);
			tempobj.GetComponent<BaseSolidier>().OnceInit();
			tempobj.name = name + "_" + i;
			tempgroup[i] = tempobj;
		}
		aisolidierList.Add(name, tempgroup);
	}
	
	/// <summary>
	/// Picks uniformly among alive units of one side whose monNameStr equals _name. Random.Range
	/// with ints excludes the upper bound, so every index from 0 to Count-1 can come up. Returns
	/// null when none match; hidden units are not excluded.
	/// </summary>
	public BaseUnit GetRandSolidier(bool isAi, string _name)
	{
		randSol.Clear();
		
		if(isAi)
		{
			for(int i = 0; i < aialiveSolidierScriptList.Count; i++)
			{
				if(aialiveSolidierScriptList[i].monNameStr != _name)
					continue;
				randSol.Add(aialiveSolidierScriptList[i]);
			}
		}
		else
		{
			for(int i = 0; i < aliveSolidierScriptList.Count; i++)
			{
				if(aliveSolidierScriptList[i].monNameStr != _name)
					continue;
				randSol.Add(aliveSolidierScriptList[i]);
			}
		}
		if(randSol.Count > 0)
			return randSol[UnityEngine.Random.Range(0, randSol.Count)];
		return null;
	}
	
	/// <summary>
	/// Returns the positions of up to five alive player units nearest pos. Each position gets its
	/// moveRoot local y added to y, then an insertion sort orders them by distance, and equal
	/// distances keep list order. Example: three alive units give three positions; eight give the
	/// five nearest.
	/// </summary>
	public Vector3[] SortSolidierDistance(Vector3 pos, int allnum)
	{
		Vector3[] temp = new Vector3[aliveSolidierList.Count];
		int i;
		for(i = 0 ; i < aliveSolidierList.Count ; i++ )
		{
			temp[i] = aliveSolidierList[i].transform.localPosition;
			temp[i].y += aliveSolidierScriptList[i].moveRootTrans.localPosition.y;
		}
		
		Vector3 j;
		int k;
		for(i = 1 ; i < temp.Length ; i++ )
		{
			j = temp[i];
			for(k = i - 1 ; k >= 0 && Vector3.Distance(pos, temp[k]) > Vector3.Distance(pos, j) ; k-- )
			{
				temp[k + 1] = temp[k];
			}
			temp[k + 1] = j;
		}
		
		int num = 0;
		if(aliveSolidierList.Count >= 5)
			num = 5;
		else
			num = aliveSolidierList.Count;
		Vector3[] temp2 = new Vector3[num];
		for(i = 0 ; i < num; i++ )
			temp2[i] = temp[i];
		
		return temp2;
	}
	
	/// <summary>
	/// Counts alive player units on a track, hidden ones included.
	/// </summary>
	public int GetTrackOnSolidier(int track)
	{
		int count = 0;
		for(int i = 0; i < aliveSolidierScriptList.Count; i++)
		{
			if(aliveSolidierScriptList[i].track == track)
				count++;
		}
		return count;
	}
		
	/// <summary>
	/// Finds the nearest other, not-dead player unit strictly within range, or returns Vector3.zero
	/// when none qualifies. Vector2.Distance drops z from both points. A hidden gabbywarrior is
	/// skipped after the range test, so it never shrinks dis.
	/// </summary>
	public Vector3 SearchNearSolidierCite(GameObject me, Vector3 monpos, float range)
	{
		dis = range;
		nearPos = Vector3.zero;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			if(aliveSolidierList[i] == me)
				continue;
			if(aliveSolidierScriptList[i].state == BaseUnit.MonState.DEAD)
				continue;
			tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
			if(dis > tempdis)
			{
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				nearPos = aliveSolidierList[i].transform.localPosition;
				// The returned z is raised by the unit's moveRoot height plus half its sprite
				// height, both scaled by localScale.x. Example: moveRoot y 10, spriteHeight 40 and
				// scale.x 0.5 give z += 5 + 10 = 15. The same lift recurs in several searches
				// below.
				nearPos.z += aliveSolidierScriptList[i].moveRootTrans.localPosition.y * aliveSolidierScriptList[i].transform.localScale.x +
							 aliveSolidierScriptList[i].spriteHeight / 2 * aliveSolidierScriptList[i].transform.localScale.x;
			}
		}
		return nearPos;
	}
	
	
	
	/// <summary>
	/// Finds the player unit farthest from mePos on track, or on any track for -1. It skips units
	/// that carry egnoretype, unless that is NONE, and hidden ones. dis starts at 0, so a unit
	/// exactly at mePos is never chosen; returns null when nothing qualifies.
	/// </summary>
	public BaseUnit SearchFarAwaySolidier(Vector3 mePos, int track, UnitBuffType egnoretype)
	{
		dis = 0;
		BaseUnit rtn = null;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			if(track != -1 && track != aliveSolidierScriptList[i].track)
				continue;
			tempdis = Vector2.Distance(mePos, aliveSolidierList[i].transform.localPosition);
			if(dis < tempdis)
			{
				if(egnoretype != UnitBuffType.NONE && aliveSolidierScriptList[i].IsBuff(egnoretype))
					continue;
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				rtn = aliveSolidierScriptList[i];
			}
		}
		return rtn;
	}
	
	/// <summary>
	/// AI-side mirror of SearchFarAwaySolidier, reading the AI alive lists.
	/// </summary>
	public BaseUnit SearchFarAwayAISolidier(Vector3 mePos, int track, UnitBuffType egnoretype)
	{
		dis = 0;
		BaseUnit rtn = null;
		for(int i = 0; i < aialiveSolidierList.Count; i++)
		{
			if(track != -1 && track != aialiveSolidierScriptList[i].track)
				continue;
			tempdis = Vector2.Distance(mePos, aialiveSolidierList[i].transform.localPosition);
			if(dis < tempdis)
			{
				if(egnoretype != UnitBuffType.NONE && aialiveSolidierScriptList[i].IsBuff(egnoretype))
					continue;
				if(aialiveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aialiveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				rtn = aialiveSolidierScriptList[i];
			}
		}
		return rtn;
	}
	
	// 몬스터 기준 가까운 아군애
	public Vector3 SearchNearSolidier(Vector3 monpos, int track = -1, float range = 0)
	{
		// A range of 0 or less is treated as 10000. When nothing qualifies, the character point is
		// returned as the fallback target.
		if(range > 0)
			dis = range;
		else
			dis = 10000;
		nearPos = GameManager.Instance.charPoint;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
			// Only units with x smaller than monpos.x count, and the track filter applies after
			// the range test.
			if(aliveSolidierList[i].transform.localPosition.x < monpos.x && tempdis < dis)
			{
				if(track != -1 && track != aliveSolidierScriptList[i].track)
					continue;
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				nearPos = aliveSolidierList[i].transform.localPosition;
				nearPos.z += aliveSolidierScriptList[i].moveRootTrans.localPosition.y * aliveSolidierScriptList[i].transform.localScale.x +
							 aliveSolidierScriptList[i].spriteHeight / 2 * aliveSolidierScriptList[i].transform.localScale.x;
			}
		}
		return nearPos;
	}
	
	/// <summary>
	/// Same as SearchNearSolidier without a track filter: the nearest player unit left of monpos
	/// within range, else GameManager.charPoint.
	/// </summary>
	public Vector3 SearchNearSolidierAndGate(Vector3 monpos, float range = 0)
	{
		if(range > 0)
			dis = range;
		else
			dis = 10000;
		nearPos = GameManager.Instance.charPoint;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
			if(aliveSolidierList[i].transform.localPosition.x < monpos.x && tempdis < dis)
			{
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				nearPos = aliveSolidierList[i].transform.localPosition;
				nearPos.z += aliveSolidierScriptList[i].moveRootTrans.localPosition.y * aliveSolidierScriptList[i].transform.localScale.x +
							 aliveSolidierScriptList[i].spriteHeight / 2 * aliveSolidierScriptList[i].transform.localScale.x;
			}
		}
		return nearPos;
	}
	
	/// <summary>
	/// Prefers the nearest AI unit with attackLength "long" within range, excluding beforeunit.
	/// Only if no long unit qualifies does a second pass take the nearest non-long one; dis is
	/// still range then, because the first pass changes it only on a find. Returns null when
	/// neither pass finds a unit.
	/// </summary>
	public BaseUnit SearchNearLongAISolidier(Vector3 monpos, float range, BaseUnit beforeunit)
	{
		dis = range;
		BaseUnit RtnUnit = null;
		bool findlong = false;
		for(int i = 0; i < aialiveSolidierList.Count; i++)
		{
			if(aialiveSolidierScriptList[i].attackLength != "long")
				continue;
			if(aialiveSolidierScriptList[i] == beforeunit)
				continue;
			tempdis = Vector2.Distance(monpos, aialiveSolidierList[i].transform.localPosition);
			if(dis > tempdis)
			{
				if(aialiveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aialiveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				findlong = true;
				RtnUnit = aialiveSolidierScriptList[i];
			}
		}
		if(findlong == false)
		{
			for(int i = 0; i < aialiveSolidierList.Count; i++)
			{
				if(aialiveSolidierScriptList[i].attackLength == "long")
					continue;
				if(aialiveSolidierScriptList[i] == beforeunit)
					continue;
				tempdis = Vector2.Distance(monpos, aialiveSolidierList[i].transform.localPosition);
				if(dis > tempdis)
				{
					if(aialiveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aialiveSolidierScriptList[i]).isHide == true)
						continue;
					dis = tempdis;
					RtnUnit = aialiveSolidierScriptList[i];
				}
			}			
		}
		return RtnUnit;
	}
	
	/// <summary>
	/// Returns the nearest AI unit within range on either side, with the z lift applied, or
	/// Vector3.zero when there is none.
	/// </summary>
	public Vector3 SearchNearAISolidier(Vector3 monpos, float range)
	{
		dis = range;
		nearPos = Vector3.zero;
		for(int i = 0; i < aialiveSolidierList.Count; i++)
		{
			tempdis = Vector2.Distance(monpos, aialiveSolidierList[i].transform.localPosition);
			if(dis > tempdis)
			{
				if(aialiveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aialiveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				nearPos = aialiveSolidierList[i].transform.localPosition;
				nearPos.z += aialiveSolidierScriptList[i].moveRootTrans.localPosition.y * aialiveSolidierScriptList[i].transform.localScale.x +
						 	 aialiveSolidierScriptList[i].spriteHeight / 2 * aialiveSolidierScriptList[i].transform.localScale.x;
			}
		}
		return nearPos;
	}
	
	/// <summary>
	/// Returns the nearest AI unit object within range; with notme set, me is skipped. Returns null
	/// when there is none.
	/// </summary>
	public GameObject SearchNearAISolidierObj(Vector3 monpos, float range, bool notme, GameObject me)
	{
		dis = range;
		GameObject obj = null;
		for(int i = 0; i < aialiveSolidierList.Count; i++)
		{
			if(notme && me == aialiveSolidierList[i])
				continue;
			tempdis = Vector2.Distance(monpos, aialiveSolidierList[i].transform.localPosition);
			if(dis > tempdis)
			{
				if(aialiveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aialiveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				obj = aialiveSolidierList[i];
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Returns the nearest player unit object within 10000; with left set, units whose x exceeds
	/// monpos.x are skipped. Returns null when there is none.
	/// </summary>
	public GameObject SearchNearSolidierObj(Vector3 monpos, bool left)
	{
		dis = 10000;
		nearPos = GameManager.Instance.charPoint;
		GameObject obj = null;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			if(left)
			{
				if(aliveSolidierList[i].transform.localPosition.x > monpos.x)
				continue;
			}
			tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
			if(dis > tempdis)
			{
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				obj = aliveSolidierList[i];
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Returns the nearest player unit object strictly within range, optionally skipping me;
	/// returns null when there is none.
	/// </summary>
	public GameObject SearchNearSolidierObj(Vector3 monpos, float range, bool notme, GameObject me)
	{
		dis = range;
		nearPos = GameManager.Instance.charPoint;
		GameObject obj = null;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			if(notme && me == aliveSolidierList[i])
				continue;
			tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
			if(dis > tempdis)
			{
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				obj = aliveSolidierList[i];
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Finds the nearest player unit within range, skipping _beforeEnemy and, with forward set,
	/// units right of monpos; range shrinks as closer units appear. If none is found, two fallbacks
	/// run in order. First comes the character point if egnoreChar is false and it lies within
	/// range, with y set to aiTrackCenter in the infinity stage. Then, with firstEnemy set, the
	/// first alive unit is taken regardless of distance or direction unless it is hidden,
	/// overriding the first fallback.
	/// </summary>
	public Vector3 SearchJumpSolidier(Vector3 monpos, float range, bool forward, bool egnoreChar, bool firstEnemy, GameObject _beforeEnemy, out GameObject enemy)
	{
		nearPos = Vector3.zero;
		enemy = null;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			if(forward)
			{
				if(aliveSolidierList[i].transform.localPosition.x > monpos.x)
				continue;
			}
			if(_beforeEnemy == aliveSolidierList[i])
				continue;
			
			tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
			if(tempdis < range)
			{
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				range = tempdis;
				enemy = aliveSolidierList[i];
				nearPos = aliveSolidierList[i].transform.localPosition;
				nearPos.z += aliveSolidierScriptList[i].moveRootTrans.localPosition.y * aliveSolidierScriptList[i].transform.localScale.x +
							 aliveSolidierScriptList[i].spriteHeight / 2 * aliveSolidierScriptList[i].transform.localScale.x;
			}
		}
		
		if(nearPos == Vector3.zero)
		{
			if(egnoreChar == false && Vector2.Distance(monpos, GameManager.Instance.charPoint) < range)
			{
				nearPos = GameManager.Instance.charPoint;
				if(DataBase.Instance.selectstage == "infinity")
					nearPos.y = GameManager.Instance.aiTrackCenter;
			}
			if(firstEnemy == true)
			{
				if(aliveSolidierList.Count > 0)
				{
					if(!(aliveSolidierScriptList[0].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[0]).isHide == true))
					{
						enemy = aliveSolidierList[0];
						nearPos = aliveSolidierList[0].transform.localPosition;
						nearPos.z += aliveSolidierScriptList[0].moveRootTrans.localPosition.y * aliveSolidierScriptList[0].transform.localScale.x +
								 	 aliveSolidierScriptList[0].spriteHeight / 2 * aliveSolidierScriptList[0].transform.localScale.x;
					}
				}
			}
		}
		return nearPos;
	}
	
	/// <summary>
	/// Finds the nearest AI unit at or right of monpos within range on track, or any track for -1.
	/// Distance here is Vector3.Distance, so z counts, unlike the Vector2 searches. Returns whether
	/// one was found, with the unit in enemyScript.
	/// </summary>
	public bool SearchAISolidier(Vector3 monpos, int track, float range, out BaseUnit enemyScript)
	{
		dis = range;
		enemyScript = null;
		for(int i = 0; i < aialiveSolidierList.Count; i++)
		{
			nearPos = aialiveSolidierList[i].transform.localPosition;
			if(nearPos.x < monpos.x)
				continue;
			if(track != -1 && track != aialiveSolidierScriptList[i].track)
				continue;
			tempdis = Vector3.Distance(monpos, nearPos);
			if(tempdis < dis)
			{
				if(aialiveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aialiveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				enemyScript = aialiveSolidierScriptList[i];
			}
		}
		if(enemyScript != null)
			return true;
		return false;
	}
	
	/// <summary>
	/// Returns the position of the AI unit with the lowest hp/maxhp ratio below 1, or aicharPoint
	/// when no unit is below that. Ties keep the earlier unit because the test is strict.
	/// </summary>
	public Vector3 SearchAISolidier_HpBuff(Vector3 monpos)
	{
		nowmaxhp = 1;
		nearPos = GameManager.Instance.aicharPoint;
		for(int i = 0; i < aialiveSolidierList.Count; i++)
		{
			nearPos2 = aialiveSolidierList[i].transform.localPosition;
			temphp = aialiveSolidierScriptList[i].hp / aialiveSolidierScriptList[i].maxhp;
			if(temphp < nowmaxhp)
			{
				if(aialiveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aialiveSolidierScriptList[i]).isHide == true)
					continue;
				nowmaxhp = temphp;
				nearPos = nearPos2;
			}
		}
		return nearPos;
	}
	
	/// <summary>
	/// Position form of SearchAISolidier with the same side, track and range filters; it falls back
	/// to aicharPoint and applies the z lift.
	/// </summary>
	public Vector3 SearchAISolidier(Vector3 monpos, int track, float range)
	{
		dis = range;
		nearPos = GameManager.Instance.aicharPoint;
		for(int i = 0; i < aialiveSolidierList.Count; i++)
		{
			nearPos2 = aialiveSolidierList[i].transform.localPosition;
			if(track != -1 && track != aialiveSolidierScriptList[i].track)
				continue;
			if(nearPos2.x < monpos.x)
				continue;
			tempdis = Vector3.Distance(monpos, nearPos2);
			if(tempdis < dis)
			{
				if(aialiveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aialiveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				nearPos = nearPos2;
				nearPos.z += aialiveSolidierScriptList[i].moveRootTrans.localPosition.y * aialiveSolidierScriptList[i].transform.localScale.x +
						 	 aialiveSolidierScriptList[i].spriteHeight / 2 * aialiveSolidierScriptList[i].transform.localScale.x;
			}
		}
		return nearPos;
	}
	
	/// <summary>
	/// Player-side mirror: finds the nearest unit at or left of monpos within range on track, using
	/// Vector3 distance, and puts the result in enemyScript.
	/// </summary>
	public bool SearchSolidier(Vector3 monpos, int track, float range, out BaseUnit enemyScript)
	{
		dis = range;
		enemyScript = null;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			nearPos = aliveSolidierList[i].transform.localPosition;
			if(nearPos.x > monpos.x)
				continue;
			if(track != -1 && track != aliveSolidierScriptList[i].track)
				continue;
			tempdis = Vector3.Distance(monpos, nearPos);
			if(tempdis < range && tempdis < dis)
			{
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				dis = tempdis;
				enemyScript = aliveSolidierScriptList[i];
			}
		}
		if(enemyScript != null)
			return true;
		return false;
	}
	
	/// <summary>
	/// Player version of SearchNearLongAISolidier, limited to units at or left of monpos.x. It
	/// takes long-range units first, then any other unit within range, and excludes beforeunit.
	/// </summary>
	public BaseUnit SearchNearLongSolidier(Vector3 monpos, float range, BaseUnit beforeunit)
	{
		dis = range;
		BaseUnit RtnUnit = null;
		bool findlong = false;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			if(aliveSolidierList[i].transform.localPosition.x > monpos.x)
				continue;
			if(aliveSolidierScriptList[i].attackLength != "long")
				continue;
			if(aliveSolidierScriptList[i] == beforeunit)
				continue;
			tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
			if(tempdis < dis)
			{
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				findlong = true;
				dis = tempdis;
				RtnUnit = aliveSolidierScriptList[i];
			}
		}
		if(findlong == false)
		{
			for(int i = 0; i < aliveSolidierList.Count; i++)
			{
				if(aliveSolidierList[i].transform.localPosition.x > monpos.x)
					continue;
				if(aliveSolidierScriptList[i].attackLength == "long")
					continue;
				if(aliveSolidierScriptList[i] == beforeunit)
					continue;
				tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
				if(tempdis < dis)
				{
					if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
						continue;
					findlong = true;
					dis = tempdis;
					RtnUnit = aliveSolidierScriptList[i];
				}
			}
		}
		return RtnUnit;
	}
	
	/// <summary>
	/// Returns the distance to the first unit in list order that is within range, on track (any for
	/// -1), not hidden and, with left set, not right of monpos. That unit need not be the nearest:
	/// with range 200 and units at 150 then 50, it returns 150. If none qualifies, it returns 0
	/// when egnoreChar is false and the character point lies left of monpos within range, else
	/// 10000.
	/// </summary>
	public float SearchNearSolidier(Vector3 monpos, float range, int track, bool egnoreChar, bool left = false)
	{
		dis = 10000;
		nearPos = GameManager.Instance.charPoint;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			if(left)
			{
				if(aliveSolidierList[i].transform.localPosition.x > monpos.x)
				continue;
			}
			tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
			if(tempdis < range)
			{
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				if(track == -1)
					return tempdis;
				if(track == aliveSolidierScriptList[i].track)
					return tempdis;
			}
		}
		
		if(!egnoreChar)
		{
			if(nearPos.x < monpos.x && Vector2.Distance(monpos, nearPos) < range)
				return 0;
		}
		return dis;
	}
	
	/// <summary>
	/// Finds the nearest player unit left of monpos within range on track (any for -1). It returns
	/// the plain localPosition with no z lift and puts the script in enemyscript. If none is found
	/// and egnoreChar is false, the character point within range is returned instead, and
	/// enemyscript stays null.
	/// </summary>
	public Vector3 SearchSolidierCharacter(Vector3 monpos, float range, int track, bool egnoreChar, out BaseUnit enemyscript)
	{
		dis = 10000;
		nearPos = Vector3.zero;
		enemyscript = null;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			if(aliveSolidierList[i].transform.localPosition.x < monpos.x)
			{
				tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
				if(tempdis < range && dis > tempdis)
				{
					if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
						continue;
					if(track == -1)
					{
						dis = tempdis;
						nearPos = aliveSolidierList[i].transform.localPosition;
						enemyscript = aliveSolidierScriptList[i];
					}
					else if(track == aliveSolidierScriptList[i].track)
					{
						dis = tempdis;
						nearPos = aliveSolidierList[i].transform.localPosition;
						enemyscript = aliveSolidierScriptList[i];
					}
				}	
			}
		}
		
		if(!egnoreChar && nearPos == Vector3.zero)
		{
			tempdis = Vector2.Distance(monpos, GameManager.Instance.charPoint);
			if(tempdis < range && tempdis < dis)
			{
				nearPos = GameManager.Instance.charPoint;
			}
		}
		return nearPos;
	}

	/// <summary>
	/// Counts visible units of one type on one track.
	/// </summary>
	public int SearchTrackSolidierCount(int track, string solType)
	{
		count = 0;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			if(aliveSolidierScriptList[i].track == track && aliveSolidierScriptList[i].monNameStr == solType)
			{
				if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
					continue;
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Keeps two bests in one pass. nearPos holds the nearest unit whose attackLength equals type,
	/// with the usual z lift. nearPos2 holds the nearest other unit, its z replaced by half the
	/// scaled sprite height plus the unscaled moveRoot y. With back false, both are limited to
	/// units at or left of monpos. A type match wins, then the character point within range unless
	/// charEgnore is set, then nearPos2, which is Vector3.zero when no unit was found.
	/// </summary>
	public Vector3 SearchTypeSolidier(Vector3 monpos, string type, bool charEgnore, bool back, int range = 10000)
	{
		dis = range;
		dis2 = range;
		nearPos = Vector3.zero;
		nearPos2 = Vector3.zero;
		for(int i = 0; i < aliveSolidierList.Count; i++)
		{
			if(!back)
			{
				if(aliveSolidierList[i].transform.localPosition.x > monpos.x)
					continue;
			}
			if(aliveSolidierScriptList[i].monNameStr == "gabbywarrior" && ((Solidier_GabbyWarrior)aliveSolidierScriptList[i]).isHide == true)
				continue;
			if(aliveSolidierScriptList[i].attackLength == type)
			{
				tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
				if(tempdis < dis)
				{
					dis = tempdis;
					nearPos = aliveSolidierList[i].transform.localPosition;
					nearPos.z += aliveSolidierScriptList[i].moveRootTrans.localPosition.y * aliveSolidierScriptList[i].transform.localScale.x +
						 	 	 aliveSolidierScriptList[i].spriteHeight / 2 * aliveSolidierScriptList[i].transform.localScale.x;
				}
			}
			else
			{
				tempdis = Vector2.Distance(monpos, aliveSolidierList[i].transform.localPosition);
				if(tempdis < dis2)
				{
					dis2 = tempdis;
					nearPos2 = aliveSolidierList[i].transform.localPosition;
					nearPos2.z = aliveSolidierScriptList[i].spriteHeight / 2 * aliveSolidierScriptList[i].transform.localScale.x  + aliveSolidierScriptList[i].moveRootTrans.localPosition.y;
				}
			}
		}
		
		if(nearPos == Vector3.zero && !charEgnore && Vector2.Distance(monpos, GameManager.Instance.charPoint) < range)
		{
			nearPos = GameManager.Instance.charPoint;
		}
		
		if(nearPos != Vector3.zero)
			return nearPos;
		return nearPos2;
	}
	
	/// <summary>
	/// Retires a player unit. A death counts into deadSolidier for its type only when the unit
	/// counted toward supply and isNoDeadCount is false. The type comes from the object name
	/// "&lt;name&gt;_&lt;i&gt;", so "goblinwarrior_3" gives "goblinwarrior". Both alive lists lose
	/// the unit together, and the cost label refreshes even when g was not alive.
	/// </summary>
	public void DeadSolidier(GameObject g)
	{
		if(aliveSolidierList.Contains(g) == true)
		{
			arr = g.name.Split(new char[]{'_'});
			
			if(g.GetComponent<BaseSolidier>().GetCostCur() && !g.GetComponent<BaseSolidier>().isNoDeadCount)
			{
				for(int i = 0; i < Constants.NAMELIST_SOLIDIER.Length; i++)
				{
					if(arr[0] == Constants.NAMELIST_SOLIDIER[i])
					{
						GameManager.Instance.deadSolidier[i]++;
					}
				}
			}
			
			aliveSolidierScriptList.Remove(g.GetComponent<BaseSolidier>());
			aliveSolidierList.Remove(g);
		}
		
		GameManager.Instance.SetCostLabel();
	}
	
	/// <summary>
	/// AI mirror of DeadSolidier, counting into aideadSolidier; no label refresh happens on this
	/// side.
	/// </summary>
	public void DeadAISolidier(GameObject g)
	{
		if(aialiveSolidierList.Contains(g) == true)
		{
			arr = g.name.Split(new char[]{'_'});
			
			if(g.GetComponent<BaseSolidier>().GetCostCur() && !g.GetComponent<BaseSolidier>().isNoDeadCount)
			{
				for(int i = 0; i < Constants.NAMELIST_SOLIDIER.Length; i++)
				{
					if(arr[0] == Constants.NAMELIST_SOLIDIER[i])
					{
						GameManager.Instance.aideadSolidier[i]++;
					}
				}
			}
			
			aialiveSolidierScriptList.Remove(g.GetComponent<BaseSolidier>());
			aialiveSolidierList.Remove(g);
		}
	}
	
	/// <summary>
	/// Frees g's slot in the given gate and compacts every gate: when a gate's even slot is empty,
	/// its odd occupant moves down and gets a new target x. Example: slot 2 holds A and slot 3
	/// holds B; when A dies, slot 2 holds B, slot 3 is empty and B is retargeted. With SH_FRONTMOVE
	/// or SH_RUNSHIELD equipped the slots are never filled, so it returns first.
	/// </summary>
	public void DeleteShieldElemental(GameObject g, int track)
	{
		if(IsEquipRune(false, "shieldelemental", "SH_FRONTMOVE") == true)
			return;
		if(IsEquipRune(false, "shieldelemental", "SH_RUNSHIELD") == true)
			return;
		
		for(int i = track * 2; i < track * 2 + 2; i++)
		{
			if(shieldarray[i] == g)
			{
				shieldarray[i] = null;
			}
		}
		
		for(int i = 0; i < 8; i += 2)
		{
			if(shieldarray[i] == null)
			{
				shieldarray[i] = shieldarray[i + 1];
				shieldarray[i + 1] = null;
				
				if(shieldarray[i] != null)
				{
					// In aibattle and infinity, a gate above the first takes its target from a
					// gate object's position; the first gate, and every gate in other stages, uses
					// the fixed x -130.
					if(DataBase.Instance.selectstage == "aibattle" || DataBase.Instance.selectstage == "infinity")
					{
						if(i > 0)
						{
							shieldarray[i].GetComponent<Solidier_ShieldElemental>()
									.SetTargetX(GameManager.Instance.aigateObj[track - 1].transform.localPosition.x + 165);
						}
						else
						{
							shieldarray[i].GetComponent<Solidier_ShieldElemental>()
									.SetTargetX(-130);	
						}
					}
					else
					{
						shieldarray[i].GetComponent<Solidier_ShieldElemental>()
									.SetTargetX(-130);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// AI mirror: applies the same slot compaction on aishieldarray, with the gate-relative target
	/// only in aibattle and the fixed x 1300 otherwise.
	/// </summary>
	public void DeleteAIShieldElemental(GameObject g, int gate)
	{
		if(IsEquipRune(true, "shieldelemental", "SH_FRONTMOVE") == true)
			return;
		if(IsEquipRune(true, "shieldelemental", "SH_RUNSHIELD") == true)
			return;
		
		for(int i = gate * 2; i < gate * 2 + 2; i++)
		{
			if(aishieldarray[i] == g)
			{
				aishieldarray[i] = null;
			}
		}
		
		for(int i = 0; i < 8; i += 2)
		{
			if(aishieldarray[i] == null)
			{
				aishieldarray[i] = aishieldarray[i + 1];
				aishieldarray[i + 1] = null;
				
				if(aishieldarray[i] != null)
				{
					if(DataBase.Instance.selectstage == "aibattle")
					{
						if(i > 0)
						{
							aishieldarray[i].GetComponent<Solidier_ShieldElemental>()
									.SetTargetX(GameManager.Instance.aigateObj[gate - 1].transform.localPosition.x - 165);
						}
						else
						{
							aishieldarray[i].GetComponent<Solidier_ShieldElemental>()
									.SetTargetX(1300);	
						}
					}
					else
					{
						aishieldarray[i].GetComponent<Solidier_ShieldElemental>()
									.SetTargetX(1300);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns a player unit and returns whether it did. The checks run in order: supply (skipped
	/// for goblinbomber, matfather and skeletonhead), spawn gate, shield slot, then ownership; only
	/// then is the first inactive pooled object activated. An autotrack of -1 marks a manual call,
	/// which may show the supply warning; any other value is an automatic spawn point. Returns
	/// false when every pooled object of the type is active.
	/// </summary>
	public bool CreateSolidier(string index, bool isCard, int autotrack = -1)
	{
		if(index != "matfather" && index != "goblinbomber" && index != "skeletonhead" && GetCost() + GetUseSupply(index, false) > GameManager.Instance.solidierSupply)
		{
			if(autotrack == -1)
				GameManager.Instance.SetWarningLabel(Language.Instance.GetText(115));
			return false;
		}
		
		tempShield = 0;
		// In stage and daily, the spawn gate comes from GameManager.solidierPoint or from
		// autotrack. Elsewhere it is the highest index i, counting down from 2, whose aigateLife
		// is 1, plus one, or 0 if none matches; aigateLife [1, 1, 0] gives 2.
		if(DataBase.Instance.selectstage == "stage" || DataBase.Instance.selectstage == "daily")
		{
			if(autotrack == -1)
				solidierPoint = GameManager.Instance.solidierPoint;
			else
				solidierPoint = autotrack;
		}
		else
		{
			solidierPoint = 0;
			for(int i = 2; i >= 0; i--)
			{
				if(GameManager.Instance.aigateLife[i] == 1)
				{
					solidierPoint = i + 1;
					break;
				}
			}
		}
		
		// Slotted shields need a free slot. On the automatic path solidierPoint itself is the slot
		// index and is then halved to get the gate, so 5 means slot 5 and gate 2. On the manual
		// path the gate's even slot is taken first, then the odd one, and a gate with both full
		// refuses.
		if(index == "shieldelemental" && IsEquipRune(false, "shieldelemental", "SH_FRONTMOVE") == false && IsEquipRune(false, "shieldelemental", "SH_RUNSHIELD") == false)
		{
			if(autotrack != -1)
			{
				if(shieldarray[solidierPoint] != null)
					return false;
				if(shieldarray[solidierPoint] == null)
				{
					tempShield = solidierPoint;
				}
				else
					return false;
				
				solidierPoint = solidierPoint / 2;
			}
			else
			{
				if(shieldarray[solidierPoint * 2] != null && shieldarray[solidierPoint * 2 + 1] != null)
					return false;
				if(autotrack == -1)
				{
					if(shieldarray[solidierPoint * 2] == null)
					{
						tempShield = solidierPoint * 2;
					}
					else
					{
						tempShield = solidierPoint * 2 + 1;
					}
				}
			}
		}
		
		// Non-card spawns also need at least one owned copy in save data; goblinbomber, matfather
		// and skeletonhead are exempt.
		if(index != "goblinbomber" && index != "matfather" && index != "skeletonhead" && 
			SaveLoadManager.Instance.GetSolidierCount(index) < 1 && !isCard)
			return false;
		
		for(int i = 0; i < solidierList[index].Length; i++)
		{
			if(!solidierList[index][i].activeSelf)
			{
				solidierList[index][i].SetActive(true);
				solidierList[index][i].GetComponent<BaseSolidier>().Init();
				// Card spawns count toward GetCost; other spawns are marked with SetDoubleCall and
				// left out of the supply total through SetCostCur(false).
				if(!isCard)
				{
					solidierList[index][i].GetComponent<BaseSolidier>().SetDoubleCall(true);
					solidierList[index][i].GetComponent<BaseSolidier>().SetCostCur(false);
				}
				else
				{
					solidierList[index][i].GetComponent<BaseSolidier>().SetCostCur(true);
				}
				
				solidierList[index][i].GetComponent<BaseSolidier>().SetPosition(solidierPoint, 18);
				// Both alive lists receive the object in the same step, keeping index i aligned.
				aliveSolidierList.Add(solidierList[index][i]);
				aliveSolidierScriptList.Add(solidierList[index][i].GetComponent<BaseUnit>());
				PlaySolidierCreateSound(index);
				
				// With SH_FRONTMOVE or SH_RUNSHIELD the shield heads to x 10000 and takes no slot.
				// Otherwise it claims the slot reserved above and targets its spawn x plus 165 for
				// an even slot or plus 82.5 for an odd one. Its gate number is stored either way.
				if(index == "shieldelemental")
				{
					Solidier_ShieldElemental sh = solidierList[index][i].GetComponent<Solidier_ShieldElemental>();
					
					if(sh.IsEquipRune("SH_FRONTMOVE") == true)
					{
						sh.SetTargetX(10000);
					}
					else if(sh.IsEquipRune("SH_RUNSHIELD") == true)
					{
						sh.SetTargetX(10000);
					}
					else
					{
						shieldarray[tempShield] = solidierList[index][i];
						sh.SetTargetX(tempShield % 2 == 0 ? 
							solidierList[index][i].transform.localPosition.x + 165 : solidierList[index][i].transform.localPosition.x + 82.5f);
					}
					sh.SetMyGateNum(solidierPoint);
				}
				
				GameManager.Instance.SetCostLabel();
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Places an extra player unit at an explicit row and column, with no supply, ownership,
	/// shield-slot, sound or label handling. SetAI(false) precedes Init, and it returns false when
	/// the pool has no inactive object.
	/// </summary>
	public bool CreateSolidierChild(string index, int _row, int _col)
	{
		tempShield = 0;
		
		for(int i = 0; i < solidierList[index].Length; i++)
		{
			if(!solidierList[index][i].activeSelf)
			{
				solidierList[index][i].SetActive(true);
				solidierList[index][i].GetComponent<BaseSolidier>().SetAI(false);
				solidierList[index][i].GetComponent<BaseSolidier>().Init();
				solidierList[index][i].GetComponent<BaseSolidier>().SetPosition(_row, _col);
				
				aliveSolidierList.Add(solidierList[index][i]);
				aliveSolidierScriptList.Add(solidierList[index][i].GetComponent<BaseUnit>());
				
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// AI spawn. The gate is the highest index i, counting down from 2, whose aigateLife is 2, plus
	/// one, or 0 if none matches. Supply is checked against game_aisupply with the same exemptions,
	/// and there is no ownership check or create sound. Shields take the gate's even slot first,
	/// then the odd one, and refuse when both are full.
	/// </summary>
	public bool AICreateSolidier(string index, bool isCard)
	{
		tempShield = 0;
		
		solidierPoint = 0;
		for(int i = 2; i >= 0; i--)
		{
			if(GameManager.Instance.aigateLife[i] == 2)
			{
				solidierPoint = i + 1;
				break;
			}
		}
		
		if(index != "matfather" && index != "goblinbomber" && index != "skeletonhead" && GetAICost() + GetUseSupply(index, true) > CommonValue.Instance.game_aisupply)
		{
			return false;
		}
		if(index == "shieldelemental" && IsEquipRune(true, "shieldelemental", "SH_FRONTMOVE") == false && IsEquipRune(true, "shieldelemental", "SH_RUNSHIELD") == false)
		{
			if(aishieldarray[solidierPoint * 2] != null && aishieldarray[solidierPoint * 2 + 1] != null)
				return false;
			if(aishieldarray[solidierPoint * 2] == null)
			{
				tempShield = solidierPoint * 2;
			}
			else
			{
				tempShield = solidierPoint * 2 + 1;
			}
		}
		
		for(int i = 0; i < aisolidierList[index].Length; i++)
		{
			if(!aisolidierList[index][i].activeSelf)
			{
				aisolidierList[index][i].SetActive(true);
				aisolidierList[index][i].GetComponent<BaseSolidier>().Init();
				// As in CreateSolidier, a non-card spawn is a double call and rolls for no further copy.
				if(!isCard)
					aisolidierList[index][i].GetComponent<BaseSolidier>().SetDoubleCall(true);
				// AI units enter at column -16, where player units use 18, and the cost flag
				// simply follows isCard.
				aisolidierList[index][i].GetComponent<BaseSolidier>().SetPosition(solidierPoint, -16);
				aisolidierList[index][i].GetComponent<BaseSolidier>().SetCostCur(isCard);
				aialiveSolidierList.Add(aisolidierList[index][i]);
				aialiveSolidierScriptList.Add(aisolidierList[index][i].GetComponent<BaseUnit>());
				
				if(index == "shieldelemental")
				{
					Solidier_ShieldElemental sh = aisolidierList[index][i].GetComponent<Solidier_ShieldElemental>();
					
					if(sh.IsEquipRune("SH_FRONTMOVE") == true)
					{
						sh.SetTargetX(-10000);
					}
					else if(sh.IsEquipRune("SH_RUNSHIELD") == true)
					{
						sh.SetTargetX(-10000);
					}
					else
					{
						aishieldarray[tempShield] = aisolidierList[index][i];
						sh.SetTargetX(tempShield % 2 == 0 ? 
							aisolidierList[index][i].transform.localPosition.x - 165 : aisolidierList[index][i].transform.localPosition.x - 82.5f);
					}
					sh.SetMyGateNum(solidierPoint);
				}
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// AI mirror of CreateSolidierChild: SetAI(true) precedes Init, the row and column are
	/// explicit, and the only check is whether the pool has an inactive object.
	/// </summary>
	public bool AICreateSolidierChild(string index, int _row, int _col)
	{
		tempShield = 0;
		for(int i = 0; i < aisolidierList[index].Length; i++)
		{
			if(!aisolidierList[index][i].activeSelf)
			{
				aisolidierList[index][i].SetActive(true);
				aisolidierList[index][i].GetComponent<BaseSolidier>().SetAI(true);
				aisolidierList[index][i].GetComponent<BaseSolidier>().Init();
				aisolidierList[index][i].GetComponent<BaseSolidier>().SetPosition(_row, _col);
				
				aialiveSolidierList.Add(aisolidierList[index][i]);
				aialiveSolidierScriptList.Add(aisolidierList[index][i].GetComponent<BaseUnit>());
				return true;
			}
		}
		return false;
	}
}
