/*
 * Lists the player's movable buildings as rows in a scroll view, hides each listed building on the
 * map, and lets the player place them again one at a time. Start loads the row prefab, and
 * SetRematchList builds the rows, named by save key. A clicked row reaches CreateRematch, which
 * locks all rows and hands the building to RematchCreateBuilding with CreateOK and CreateNO as
 * callbacks. Placed buildings are read back as children of rematchBuildingList. RematchOK sends
 * them to the server only once no rows remain. Return and Close both release rematch tiles and
 * destroy everything; Return then rebuilds the list, while Close shuts the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * 리매치 클래스 (강제 재배치)
 */

public class Rematch : MonoBehaviour {

#region Variables
    public MenuManager menuMng;    							// 메뉴매니저 오브젝트
    public GameObject scrollview_buildlist;					// 리매치 리스트를 받아오는 스크롤뷰 오브젝트
	/// <summary>
	/// Loaded from Resources in Start; SetRematchList instantiates one copy per listed building.
	/// </summary>
	private GameObject prefab_rematchlist;	    			// 리매치리스트 도너츠 프리팹
	public GameObject rematchBuildingList;					// 리매치 리스트 도너츠의 담을 목록의 오브젝트
	
	public GameObject rematchBuildingObj;					// 리매치 빌딩 오브젝트
	/// <summary>
	/// Row picked in CreateRematch; CreateOK removes and destroys it, then sets this to null.
	/// </summary>
	private GameObject selectObj;                           // 현재 선택된 오브젝트

	/// <summary>
	/// Colliders of the rows, added alongside listBuilding; all are disabled while one building is
	/// being placed, so a second row can't be picked.
	/// </summary>
	public List<BoxCollider> listColidier = new List<BoxCollider>();				// 콜라이더 담는 리스트	
	/// <summary>
	/// Rows still waiting to be placed; RematchOK refuses to contact the server while any remain.
	/// </summary>
	public List<GameObject> listBuilding = new List<GameObject>();					// 빌딩 담는 리스트
#endregion
	
#region Flow Control
	void Start () {
		prefab_rematchlist = Resources.Load("UI/prefab_rematchlist") as GameObject;

        // Deactivating here also triggers OnDisable, so AllDelete runs once on the still-empty
        // containers.
        gameObject.SetActive(false);
	}
	
	void OnDisable () {
        // Hiding the window destroys all rows and placed building objects.
        AllDelete();
	}
#endregion
	
#region Method
	// 도네츠 목록 삭제
    private void AllDelete()
    {
        foreach (Transform item in rematchBuildingList.transform)
        {
            Destroy(item.gameObject);
        }

        foreach (Transform childTransform in scrollview_buildlist.transform)
        {
            Destroy(childTransform.gameObject);
        }

        // listBuilding is not cleared here; SetRematchList clears it before rebuilding.
        for (int i = 0; i < listBuilding.Count; i++)
        {
            Destroy(listBuilding[i]);
        }
    }

	// 리매치 리스트 만들기
	public void SetRematchList () {
		// Row index used for vertical placement: row n sits at y = n * -110, so the third row
		// lands at -220.
		int count = 0;

		rematchBuildingList.SetActive(true);

        listColidier.Clear();
		listBuilding.Clear();

        foreach (var item in SaveLoadManager.Instance.buildingList)
        {
            // Buildings with a pending upgrade get no row; their tile is marked with value 1,
            // unlike the 0 used when rematch tiles are released.
            if (SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(item.Key))
            {
                menuMng.worldmap.SetRematchTile(item.Value.row, item.Value.col, CommonValue.GetTileSize(DataBase.Instance.buildinfoList[item.Key.Split('_')[0]].tiletype), 1);
                continue;
            }

            if (!item.Value.view)
                continue;

            // Save keys are split on '_': part 0 is the building kind used for every table lookup,
            // and part 1 is the index CreateRematch passes as idx.
            string building = item.Key.Split('_')[0];
		    string buildingType = DataBase.Instance.buildinfoList[building].type;

		    // Stone and tree types never get a row.
		    if (buildingType == "stone" || buildingType == "tree")
		    	continue;

		    GameObject prefabObj = Instantiate (prefab_rematchlist) as GameObject;
		    prefabObj.transform.parent = scrollview_buildlist.transform;
		    prefabObj.transform.localPosition = new Vector3 (0, count * -110, 0);
		    prefabObj.transform.localScale = Vector3.one;

		    prefabObj.transform.Find("buildimg").GetComponent<UISprite>().atlas = menuMng.GetAtlas("build" + DataBase.Instance.buildinfoList[building].atlas);
		    // Sprite name is kind + "_" + imglevel, with imglevel read from the stat table under
		    // "kind_level", e.g. kind "A" at level 3 uses key "A_3".
		    prefabObj.transform.Find("buildimg").GetComponent<UISprite>().spriteName = building + "_" + DataBase.Instance.buildStatList[building+"_"+ SaveLoadManager.Instance.GetBuildingLevel(item.Key)].imglevel;
		    prefabObj.transform.Find("buildimg").GetComponent<UISprite>().MakePixelPerfect();

		    prefabObj.transform.Find("buildimg").localScale = Vector3.one * 0.4f;
		    prefabObj.transform.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " +SaveLoadManager.Instance.GetBuildingLevel(item.Key); //level
		    prefabObj.transform.Find("label_name").GetComponent<UILabel>().text = DataBase.Instance.buildinfoList[building].title; //building name

		    // Buttom Click Event
		    listColidier.Add(prefabObj.GetComponent<BoxCollider>());
		    listBuilding.Add(prefabObj);
		    // Clicks on the row are sent as messages to this object, which is how CreateRematch
		    // receives the row.
		    prefabObj.GetComponent<UIButtonMessage>().target = gameObject;
		    
		    // Hides the building on the map while it waits in the list.
		    menuMng.buildingObjList[item.Key].gameObject.SetActive(false);

            // CreateRematch and the save lookups depend on the row keeping the save key as its
            // name.
            prefabObj.name = item.Key;
		    count++;
		}
    }


	// 리매치 아이템 클릭 시
    public void CreateRematch(GameObject g)
    {
        selectObj = g;

		rematchBuildingObj.SetActive(true);

        string building = g.name.Split('_')[0];
        int level = SaveLoadManager.Instance.GetBuildingLevel(g.name);

        // Colliders stay off until CreateOK or CreateNO switches them back on.
        for (int i = 0; i < listColidier.Count; i++)
            listColidier[i].enabled = false;
        
        menuMng.SetRematchSelectBuildingNull(true);

        // RematchCreateBuilding calls back CreateOK when placement succeeds and CreateNO when it
        // is cancelled.
        rematchBuildingObj.GetComponent<RematchCreateBuilding>().Init(g.name.Split('_')[1],			// idx
                                                                      building,						// kind
                                                                      DataBase.Instance.buildinfoList[building].tiletype,			// tile type
		                                              			      building,						// nickname
		                                              			      level,						// level
		                                              			      CreateOK,						// OK 함수 포인터
		                                              			      CreateNO);					// NO 함수 포인터
    }

	// 리매치 취소
    private void Return()
    {
        menuMng.SetRematchSelectBuildingNull(true);
		rematchBuildingObj.SetActive(false);
        
        Building itemBuilding;
        // Each child of rematchBuildingList must carry a Building component, or itemBuilding is
        // null on the next line.
        foreach (Transform item in rematchBuildingList.transform)
        {
            itemBuilding = item.GetComponent<Building>();
			
            // Releases the tile mark of each placed building before it is destroyed, so the area
            // can be used again.
            menuMng.worldmap.SetRematchTile(itemBuilding.GetRow(), itemBuilding.GetCol(), itemBuilding.GetTileType(), 0);
        }

        AllDelete();
        menuMng.buildMng.rematchtileList.Clear();
        
        // Rebuilding puts every building back into the list, discarding all placements made so
        // far.
        SetRematchList();
    }

    public void Close()
    {
        menuMng.SetRematchSelectBuildingNull(true);
		rematchBuildingObj.SetActive(false);
        
        Building itemBuilding;
        foreach (Transform item in rematchBuildingList.transform)
        {
            itemBuilding = item.GetComponent<Building>();

            menuMng.worldmap.SetRematchTile(itemBuilding.GetRow(), itemBuilding.GetCol(), itemBuilding.GetTileType(), 0);
        }

        AllDelete();
        menuMng.buildMng.rematchtileList.Clear();
        
        // Same teardown as Return, but hands control back to the menu instead of rebuilding.
        menuMng.CloseRematch();
    }
	
	// 리매치 생성 성공시
	private void CreateOK(){

		listColidier.Remove(selectObj.GetComponent<BoxCollider>());
		listBuilding.Remove(selectObj);
		// The row is removed from both lists before it is destroyed, so no list keeps a reference
		// to a destroyed object.
		Destroy(selectObj);
		selectObj = null;
		for(int i=0; i<listColidier.Count; i++){
			listColidier[i].enabled = true;
		}
        int i3 = 0;
        // Closes the gap left by the removed row, e.g. rows at 0, -110, -220 with the middle one
        // removed leave the last at -110.
        for (int i2 = 0; i2 < listBuilding.Count; i2++)
        {
            listBuilding[i2].transform.localPosition = new Vector3(0,i3 * -110,0);
			i3 ++;
		}
	}
	
	// 리매치 취소시
	private void CreateNO(){
        // The row stays in the list; only the click lock is lifted.
        for (int i = 0; i < listColidier.Count; i++)
        {
			listColidier[i].enabled = true;
		}
	}
	
	// 리매치 일괄 처리 시작
	private void RematchOK (){
		// Text 488 is shown while unplaced rows remain.
		if (listBuilding.Count > 0){
			menuMng.OpenPopupWindow(Language.Instance.GetText(488));
			return;
		}
        StartCoroutine("ServerRematch");
	}
#endregion
	
#region Server
	// 서버 처리
	private IEnumerator ServerRematch () {
		string rematchLog = string.Empty;
		
		// Builds one "name_row_col|" entry per placed building, e.g. name "K_4" at row 10, col 7
		// gives "K_4_10_7|".
		foreach (Transform item in rematchBuildingList.transform)
		    rematchLog += item.gameObject.name + "_" + item.GetComponent<Building>().GetRow() + "_" + item.GetComponent<Building>().GetCol() + "|";

        // With nothing placed, the window closes without a request.
        if (rematchLog == string.Empty)
		{
            menuMng.CloseRematch();
			yield break;
		}
		
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("movelist", rematchLog);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            // A transport error shows popup code 1, and a reply of "error" shows code 0. Any other
            // reply counts as success.
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("REMATCH", 0);
                }
                else
                {
                    // Same filter as SetRematchList. It clears each listed building's tile at its
                    // old map position before the new positions are stored.
                    foreach (var item in SaveLoadManager.Instance.buildingList)
                    {
                        if (SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(item.Key))
                            continue;

                        if (!item.Value.view)
                            continue;

                        string building = item.Key.Split('_')[0];
                        string buildingType = DataBase.Instance.buildinfoList[building].type;

                        if (buildingType == "stone" || buildingType == "tree")
                            continue;

                        menuMng.worldmap.SetTile(menuMng.buildingObjList[item.Key].GetRow(), menuMng.buildingObjList[item.Key].GetCol(), menuMng.buildingObjList[item.Key].GetTileType(), 0);
                    }

                    SaveLoadManager._tagBuilding temp;
                    Building itemBuilding;
                    foreach (Transform item in rematchBuildingList.transform)
                    {
                        itemBuilding = item.GetComponent<Building>();
                        // Looks up the save entry by kind + "_" + index and stores it back under
                        // the same key with the new row and col.
                        temp = SaveLoadManager.Instance.buildingList[itemBuilding.GetKind() + "_" + itemBuilding.GetIndex()];
                        temp.row = itemBuilding.GetRow();
                        temp.col = itemBuilding.GetCol();
                        SaveLoadManager.Instance.buildingList[itemBuilding.GetKind() + "_" + itemBuilding.GetIndex()] = temp;

                        // Drops the rematch mark from the new position now that the server has
                        // accepted it.
                        menuMng.worldmap.SetRematchTile(itemBuilding.GetRow(), itemBuilding.GetCol(), itemBuilding.GetTileType(), 0);
                    }

                    // Close destroys the placed objects and clears rematchtileList.
                    Close();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("REMATCH", 1);
            }
        };

        // Waits until BackGround finishes the request and has run sv.
        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BUILD/rematchBuilding.php", "build_rematch", sv, true));
	}
#endregion	
} // end class - Rematch
