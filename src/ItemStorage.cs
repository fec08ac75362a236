/*
 * Shows an information window for a selected building and, for the item storage building, a
 * two-row grid of held items that the player can discard. Init fills the shared view window from
 * the DataBase stat tables and the player's saved counts, and builds one button per non-zero
 * inventory entry. Pressing a button runs ItemDelete, which opens a counting popup; ClickCounting
 * steps the chosen amount and RealDeleteItem sends it to the server. The server reply updates the
 * shared inventory, then RefreshItem rebuilds the grid to match. Start must run before Init, since
 * Init clones the prefab that Start loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemStorage : MonoBehaviour 
{
	#region Variables ==================================================================
	/// <summary>
	/// Gives access to the view window, popups and building manager; it must be assigned before
	/// Init runs.
	/// </summary>
	public MenuManager menuMng;
	
	/// <summary>
	/// Button template cloned once per grid slot; it stays null until Start has run.
	/// </summary>
	private GameObject prefab_item;
	/// <summary>
	/// Number of grid slots placed so far in the current pass; it sets the next slot's position
	/// and, if it ends at zero, the empty-storage label is shown.
	/// </summary>
	private int index;
	private int garo;
	/// <summary>
	/// Capacity read from the building's stat row for its type and level; RefreshItem reuses it for
	/// the "count / capacity" text.
	/// </summary>
	int storageCount = 0;
	private GameObject temp_obj;
	
	/// <summary>
	/// Number field of the counting popup, looked up each time ItemDelete opens that popup.
	/// </summary>
	UIInput countingLabel;
	int itemnum;
	/// <summary>
	/// Inventory key of the item picked for discarding; grid buttons are named with this key.
	/// </summary>
	string selectItemName;
	#endregion Variables ==================================================================
	
	// Use this for initialization
	
	#region INIT ==================================================================
	void Start () 
	{
		// Resources.Load returns null if no asset exists at this path.
		prefab_item = Resources.Load("UI/itemstorage") as GameObject;
		transform.localPosition = Vector3.zero;
		
		// Hidden until the menu opens it and calls Init.
		gameObject.SetActive(false);
	}

	string tempstr;

	/// <summary>
	/// Builds the info window for the chosen building; _buildType plus "_" plus the level forms the
	/// key into buildStatList.
	/// </summary>
	public void Init(Building selectBuilding, string _buildType, int _buildingLevel)
	{
		menuMng.worldCol.SetActive(true);

		menuMng.mng_viewwindow.Init();

		menuMng.mng_viewwindow.DisableBBS();
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("buildInfo_title", _buildType)+" "+Language.Instance.GetText(43)+" "+_buildingLevel);
		
		menuMng.mng_viewwindow.SetViewType("info");
		menuMng.mng_viewwindow.ActiveStorageList();
		
		menuMng.mng_viewwindow.SetBtnClose(gameObject, "Close");
		
		menuMng.mng_viewwindow.SetInfo("center", DataBase.Instance.GetText("buildInfo_info", _buildType));
		// The large image sprite name comes from the stat row's image level rather than the
		// building level.
		menuMng.mng_viewwindow.SetBigImg("build"+DataBase.Instance.buildinfoList[_buildType].atlas, _buildType+"_"+DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].imglevel, 1f);
		
		menuMng.mng_viewwindow.SetInfoIcon(0, "infoicon_hp");
		menuMng.mng_viewwindow.SetInfoTitle(0, Language.Instance.GetText(1231));
		menuMng.mng_viewwindow.SetInfoValue(0, DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].hp.ToString());
		
		storageCount = DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].storage;
		menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(32)); //수용력
		
		// Info slot 1 depends on building type: capacity for storages and the tent, a "held /
		// capacity" count for item storage, and a rate for mines.
		switch(_buildType)
		{
			case "goldstorage":
				menuMng.mng_viewwindow.SetInfoValue(1, storageCount.ToString());
				menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_havegold");
				break;
			case "foodstorage":
				menuMng.mng_viewwindow.SetInfoValue(1, storageCount.ToString());
				menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_food");
				break;
			case "itemstorage":
				// The count turns red when the held items exceed capacity.
				menuMng.mng_viewwindow.SetInfoValue(1, SaveLoadManager.Instance.GetItemCount()+" / "+storageCount.ToString(), SaveLoadManager.Instance.GetItemCount()>storageCount?Constants.COLOR_DEFAULTRED:Color.white);
				menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_storage");

				menuMng.mng_viewwindow.SetDarksoul (SaveLoadManager.Instance.GetProperty("darksoul"));
				break;
			case "tent":
				int spply = 0;
				for(int i=0; i<8; i++)
				{
					spply+= SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i])*DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[i]].supply;
				}
				for(int i=0; i<SaveLoadManager.Instance.barrackWaitList.Count; i++)
				{
					spply+= SaveLoadManager.Instance.barrackWaitList[i].count * DataBase.Instance.solidierInfoList[SaveLoadManager.Instance.barrackWaitList[i].itemname].supply;
				}

				menuMng.mng_viewwindow.SetInfoValue(1, storageCount.ToString());
				menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(27));
				menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_supply");
				break;
			case "goldmine":
				// Capacity is divided by 24 and truncated, so a capacity of 500 shows 20.
				menuMng.mng_viewwindow.SetInfoValue(1, ((int)(storageCount/24f))+"/"+Language.Instance.GetText(38));
				menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(162));
				menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_goldtime");
				break;
			case "foodmine":
				menuMng.mng_viewwindow.SetInfoValue(1, ((int)(storageCount/24f))+"/"+Language.Instance.GetText(38));
				menuMng.mng_viewwindow.SetInfoTitle(1, Language.Instance.GetText(162));
				menuMng.mng_viewwindow.SetInfoIcon(1, "infoicon_foodtime");
				break;
		}

		// Only mines fill slots 2 and 3, showing capacity and the amount the selected building
		// currently holds, truncated to an int.
		if(_buildType=="goldmine")
		{
			menuMng.mng_viewwindow.SetInfoIcon(2, "infoicon_storage");
			menuMng.mng_viewwindow.SetInfoTitle(2, Language.Instance.GetText(24));
			menuMng.mng_viewwindow.SetInfoValue(2, storageCount.ToString());

			menuMng.mng_viewwindow.SetInfoIcon(3, "infoicon_gold");
			menuMng.mng_viewwindow.SetInfoTitle(3, Language.Instance.GetText(595));
			menuMng.mng_viewwindow.SetInfoValue(3, ((int)selectBuilding.GetMyStorage()).ToString());
		}
		else if(_buildType=="foodmine")
		{
			menuMng.mng_viewwindow.SetInfoIcon(2, "infoicon_storage");
			menuMng.mng_viewwindow.SetInfoTitle(2, Language.Instance.GetText(25));
			menuMng.mng_viewwindow.SetInfoValue(2, storageCount.ToString());
			
			menuMng.mng_viewwindow.SetInfoIcon(3, "infoicon_food");
			menuMng.mng_viewwindow.SetInfoTitle(3, Language.Instance.GetText(595));
			menuMng.mng_viewwindow.SetInfoValue(3, ((int)selectBuilding.GetMyStorage()).ToString());
		}

		if(_buildType=="itemstorage")
		{
			index = 0;
			// Half the item info count rounded up, so 7 entries give 3 + 1 = 4.
			garo = DataBase.Instance.itemInfoList.Count/2+DataBase.Instance.itemInfoList.Count%2;
		
			// Entries with a count of zero are skipped, so they take no grid slot.
			foreach(KeyValuePair<string, int> entry in SaveLoadManager.Instance.itemInven)
			{
				if(entry.Value==0)continue;

				temp_obj = Instantiate(prefab_item) as GameObject;
				temp_obj.transform.parent = menuMng.mng_viewwindow.root_up_storage.transform;
				temp_obj.name = entry.Key;
				// Slots fill columns 85 units apart, with even indexes on the upper row (y 51) and
				// odd ones on the lower row (y -54); index 3 lands at x 85, y -54.
				temp_obj.transform.localPosition = new Vector3((index/2)*85, (index%2==0)?51:-54, 0);
				temp_obj.transform.localScale = Vector3.one;

				tempstr = entry.Key;
				// Keys are parsed as integers; a key below 100 selects a character piece sprite by
				// that index, and any other key is used as the sprite name itself.
				if(int.Parse(tempstr)<100)tempstr = "piece_"+Constants.NAMELIST_CHAR[int.Parse(tempstr)];
				
				temp_obj.transform.Find("img").GetComponent<UISprite>().spriteName = tempstr;
				temp_obj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
				temp_obj.transform.Find("img").localScale = Vector3.one * 0.5f;
				temp_obj.transform.Find("Label").GetComponent<UILabel>().text = "x "+SaveLoadManager.Instance.GetItemInven(entry.Key);
				
				// UIButtonMessage calls ItemDelete on this object with the pressed button, whose
				// name is the item key.
				temp_obj.GetComponent<UIButtonMessage>().target = gameObject;
				temp_obj.GetComponent<UIButtonMessage>().functionName = "ItemDelete";
				index++;
			}
			
			if(index==0)menuMng.mng_viewwindow.ActiveStorageLabel();
		}
	}
	#endregion INIT ==================================================================
	
	#region SetProgress ==================================================================
	/// <summary>
	/// Brings the existing grid in line with the inventory after a discard, so Init need not run
	/// again.
	/// </summary>
	private void RefreshItem()
	{
		index = 0;
		garo = DataBase.Instance.itemInfoList.Count/2+DataBase.Instance.itemInfoList.Count%2;
		// Asks the building manager to refresh its lab state after the inventory changes.
		menuMng.buildMng.CheckLabUpdate();

		foreach(Transform child in menuMng.mng_viewwindow.root_up_storage.transform)
		{
			// Destroys slots whose key has left the inventory.
			if(!SaveLoadManager.Instance.itemInven.ContainsKey(child.gameObject.name))
				Destroy(child.gameObject);
		}


		Transform temptrans;
		foreach(KeyValuePair<string, int> entry in SaveLoadManager.Instance.itemInven)
		{
			if(entry.Value==0)continue;

			temptrans = menuMng.mng_viewwindow.root_up_storage.transform.Find(entry.Key);
			tempstr = entry.Key;

			// A slot that already exists is reused as it is, so its sprite is set only when it is
			// first created.
			if(temptrans!=null){
				temp_obj = temptrans.gameObject;
			}else{
				temp_obj = Instantiate(prefab_item) as GameObject;
				temp_obj.transform.parent = menuMng.mng_viewwindow.root_up_storage.transform;
				temp_obj.name = entry.Key;
				if(int.Parse(tempstr)<100)tempstr = "piece_"+Constants.NAMELIST_CHAR[int.Parse(tempstr)];
				
				temp_obj.transform.Find("img").GetComponent<UISprite>().spriteName = tempstr;
				temp_obj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
				temp_obj.transform.Find("img").localScale = Vector3.one * 0.5f;
				temp_obj.transform.localScale = Vector3.one;
				
				temp_obj.GetComponent<UIButtonMessage>().target = gameObject;
				temp_obj.GetComponent<UIButtonMessage>().functionName = "ItemDelete";
			}
			
			// Each slot is placed again by its new index, which closes any gap left by removed
			// items.
			temp_obj.transform.localPosition = new Vector3((index/2)*85, (index%2==0)?51:-54, 0);
			temp_obj.transform.Find("Label").GetComponent<UILabel>().text = "x "+SaveLoadManager.Instance.GetItemInven(entry.Key);

			index++;
		}
		
		if(index==0)menuMng.mng_viewwindow.ActiveStorageLabel();

		// The count text is set again, this time without the red colour choice that Init uses.
		menuMng.mng_viewwindow.SetInfoValue(1, SaveLoadManager.Instance.GetItemCount()+" / "+storageCount.ToString());
	}
	#endregion SetProgress ==================================================================
	
	#region DeleteItem ==================================================================
	/// <summary>
	/// Resets the amount to zero and remembers which item was pressed before opening the counting
	/// popup.
	/// </summary>
	private void ItemDelete(GameObject g)
	{
		itemnum = 0;
		selectItemName = g.name;
		menuMng.OpenPopupWindowCounting(Language.Instance.GetText(643), Language.Instance.GetText(437), gameObject, "ClickCounting", "RealDeleteItem");
		// Looked up after the popup opens, so the field points at the popup's current input.
		countingLabel = menuMng.popup_window_selectmoney.transform.Find("Input").GetComponent<UIInput>();
	}
	/// <summary>
	/// Reads the current value, steps it by 1 or 10 depending on the button name, then clamps it to
	/// between zero and the held count.
	/// </summary>
	private void ClickCounting(GameObject g)
	{
		AudioManager.Instance.Play(8, false, "effect", 1, -1, false, 0);
		
		itemnum = int.Parse(countingLabel.value);
		switch(g.name)
		{
			case "leftleft": itemnum-= 10; break;
			case "left": itemnum--; break;
			case "right": itemnum++; break;
			case "rightright":itemnum+=10; break;
		}
		if(itemnum<0)itemnum = 0;
		// If 7 are held and the value is 3, "rightright" gives 13, which is clamped to 7.
		if(itemnum>SaveLoadManager.Instance.itemInven[selectItemName])itemnum = SaveLoadManager.Instance.itemInven[selectItemName];
		
		countingLabel.value = itemnum.ToString();		
	}
	/// <summary>
	/// Sends the chosen amount to the server; the callback treats the reply as the item's new
	/// count.
	/// </summary>
	private IEnumerator RealDeleteItem()
	{
		// Reads the amount from the input field rather than from itemnum, so a number typed
		// straight into the field is also used.
		itemnum = int.Parse(countingLabel.value);
		
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("itemname", selectItemName);
		form.AddField("count", itemnum);
		
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) { 
			if(!iserror){
				if(wwwtext=="noitem") // 없는 아이템을 지우려 했을때
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(484));
					if(SaveLoadManager.Instance.itemInven.ContainsKey(selectItemName)){
						SaveLoadManager.Instance.itemInven.Remove(selectItemName);
					}
				}
				else if(wwwtext=="error") // 서버로 부터 에러코드
				{
					BackGround.Instance.OpenErrorPopup("ITEMDELETE", 0);
				}
				else if(wwwtext=="0") // 갯수가 0이 되었다는 뜻.
				{
					if(SaveLoadManager.Instance.itemInven.ContainsKey(selectItemName)){
						SaveLoadManager.Instance.itemInven.Remove(selectItemName);
					}
				}
				else // 아이템 갯수를 새로 갱신
				{
					if(SaveLoadManager.Instance.itemInven.ContainsKey(selectItemName)){
						SaveLoadManager.Instance.itemInven[selectItemName] = int.Parse(wwwtext);
					}else{ // 신규 획득 아이템
						SaveLoadManager.Instance.itemInven.Add(selectItemName, int.Parse(wwwtext));
					}
				}
			}else{
				BackGround.Instance.OpenErrorPopup("ITEMDELETE", 1);
			}
			
			// Every reply, even a failure, refreshes the grid and closes the popup.
			RefreshItem();
			menuMng.ClosePopupWindow(true);
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "SHOP/deleteItem.php", "itemstorage_realdeleteitem", sv, true));
	}
	#endregion DeleteItem ==================================================================
	
	#region CLOSE ==================================================================
	public void Close ()
	{
		// Cancels any pending Invoke calls on this component before the window is hidden.
		CancelInvoke();
		menuMng.mng_viewwindow.Close();
		
		menuMng.ClosePopupWorldCheck(gameObject);
		gameObject.SetActive(false);
	}
	#endregion CLOSE ==================================================================
}
