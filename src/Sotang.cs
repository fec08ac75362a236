/*
 * Runs a repeated reward-roll popup for one stage. The player spends 1, 3 or 10 units of the
 * "sotang" property, each unit's rewards are rolled on the client, and the totals are sent to the
 * server. StartInit must run once before Init. Init records the stage and calls RealInit, which
 * rebuilds the preview list from DataBase tables. A count button leads to StartSotang, which fills
 * the per-unit arrays through SetSotangData and checks balance and storage; RealStartSotang then
 * starts ServerSotang. On a good reply the saved state is updated and StartSotangAni reveals one
 * card per unit, then Qquang plays the finish stamp and re-enables the buttons; Close stops every
 * coroutine and clears both lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Sotang : MonoBehaviour {
	
	public MenuManager menumng;

	public UIPanel rootPanel;

	public UIPanel itemPanel;
	public UIPanel resultitemPanel;

	public UIPanel upPanel;
	
	public Transform root_itemlist;
	public Transform root_resultlist;
	
	public UISprite btn_count1;
	public UISprite btn_count2;
	public UISprite btn_count3;
	
	public UILabel label_count1;
	public UILabel label_count2;
	public UILabel label_count3;
	
	public UILabel label_sotangcount;
	
	public GameObject img_complete;
	public GameObject img_nosotang;
	
	/// <summary>
	/// Loaded once in StartInit; prefab_upitem is the template CreateReward clones for every reward
	/// icon in either list.
	/// </summary>
	GameObject prefab_upitem;
	GameObject prefab_sotang;

	public GameObject btn_close;
	
	/// <summary>
	/// Balance cached by SetButtonColor, which rereads it from SaveLoadManager each time.
	/// </summary>
	int mySotangCount;
	string selectType;
	int selectTema, selectStage;
	/// <summary>
	/// True while this popup is registered with menumng, so AddPopup runs only once per opening;
	/// Close clears it again.
	/// </summary>
	bool isFirst;

	/// <summary>
	/// Experience for one unit: shown on every card and sent to the server multiplied by
	/// selectCount.
	/// </summary>
	int myexp;

	GameObject tempObj;
	
	string dailystagestr;
	/// <summary>
	/// Slot index of the next icon: CreateReward places each icon at rewardIndex*65 on x and then
	/// increments it; RealInit resets it to 0 for the stage and daily branches.
	/// </summary>
	int rewardIndex;
	
	/// <summary>
	/// realStage flattens theme and stage into one key for itemResultList, 60 stages per theme; it
	/// is also sent to the server as "stage".
	/// </summary>
	int realStage, myMaxStage;
	
	string[] tempstr;

	/// <summary>
	/// One result card per spent unit, so ten entries cover the largest count of 10; emptylist
	/// gives the position each card is moved to.
	/// </summary>
	public UnityEngine.GameObject[] sotanglist = new UnityEngine.GameObject[10];
	public UnityEngine.GameObject[] emptylist = new UnityEngine.GameObject[10];

	/// <summary>
	/// Distinct item names from the random pools, each mapped to 0 so that CreateReward hides their
	/// count labels in the preview.
	/// </summary>
	System.Collections.Generic.Dictionary <string, int> itemNameList = new System.Collections.Generic.Dictionary <string, int>();

	/// <summary>
	/// Units spent in the current run: 1, 3 or 10, set from the pressed button's name.
	/// </summary>
	int selectCount;
	/// <summary>
	/// Scroll bar target that StartSotangAni keeps between steps so the final reset can reuse it.
	/// </summary>
	float tempVa;
	/// <summary>
	/// Per unit, the randomly picked item name ("x" when nothing was picked) and its count, indexed
	/// by unit number.
	/// </summary>
	string[] realResultItem;
	int[] realResultItemCount;
	/// <summary>
	/// Indexed [unit, fixed slot] for fix1..fix3. fixItemCount holds the table counts and
	/// realfixItemCount the counts after gold or food at capacity are zeroed.
	/// </summary>
	string[,] fixItem;
	int[,] fixItemCount;
	int[,] realfixItemCount;
	/// <summary>
	/// The three candidates drawn for the unit being rolled, one from each of per60, per30 and
	/// per10; every unit overwrites them.
	/// </summary>
	string[] resultItem = new string[3];
	
	string[] arr;
	/// <summary>
	/// Roll in [0, allcount) that chooses among the non-"x" candidates.
	/// </summary>
	int res;
	string[] tempstr2;

	Vector3 quPos;
	/// <summary>
	/// State for the shrinking stamp loop in Qquang.
	/// </summary>
	bool effectLife;

	public UIScrollBar scrollbar;
	
	public UILabel title_label_bring;
	public UILabel title_label_result;
	
	/// <summary>
	/// One-time setup: loads the prefabs, writes the three button labels and hides the popup until
	/// Init shows it.
	/// </summary>
	public void StartInit(MenuManager _mng)
	{
		menumng = _mng;

		prefab_upitem = Resources.Load("UI/sotang_itemlist") as GameObject;
		prefab_sotang = Resources.Load("UI/sotang_slot") as GameObject;
		
		// Labels read "1", "3" and "10" followed by localized text 163, matching the counts
		// StartSotang assigns to the three buttons.
		label_count1.text = "1" + Language.Instance.GetText(163);
		label_count2.text = "3" + Language.Instance.GetText(163);
		label_count3.text = "10" + Language.Instance.GetText(163);
		transform.localPosition = Vector3.zero;
		gameObject.SetActive(false);
	}
	public void Init(string _selectType, int _selectTema, int _selectStage, int _exp)
	{
		gameObject.SetActive(true);

		// Init can run again while the popup is open, so the flag keeps the popup from being added
		// to menumng a second time.
		if(!isFirst)
		{
			isFirst = true;
			menumng.AddPopup(gameObject);			
		}

		menumng.worldCol.SetActive(true);

		selectType = _selectType;
		selectTema = _selectTema;
		selectStage = _selectStage;
		myexp = _exp;

		// Depths are set before RealInit so that the new icons appear in correctly ordered panels.
		SetDepth(_selectType);
		
		RealInit();
	}
	/// <summary>
	/// Each button is enabled only when the balance covers its count (1, 3, 10). For a balance of
	/// 5, the first two are blue and clickable while the third is off with a red label. Disabling
	/// the BoxCollider is what actually blocks the click.
	/// </summary>
	void SetButtonColor()
	{
		mySotangCount = SaveLoadManager.Instance.GetProperty("sotang");
		//Check Sotang Count
		label_sotangcount.text = mySotangCount.ToString();
		label_sotangcount.MakePixelPerfect();

		if(mySotangCount<1)
		{
			btn_count1.spriteName = "btn_sotang_off";
			btn_count1.GetComponent<BoxCollider>().enabled = false;
			label_count1.color = Constants.COLOR_DEFAULTRED;
		}
		else
		{
			btn_count1.spriteName = "btn_sotang_blue";
			btn_count1.GetComponent<BoxCollider>().enabled = true;
			label_count1.color = Color.white;
		}
		
		if(mySotangCount<3)
		{
			btn_count2.spriteName = "btn_sotang_off";
			btn_count2.GetComponent<BoxCollider>().enabled = false;
			label_count2.color = Constants.COLOR_DEFAULTRED;
		}
		else
		{
			btn_count2.spriteName = "btn_sotang_blue";
			btn_count2.GetComponent<BoxCollider>().enabled = true;
			label_count2.color = Color.white;
		}
		
		if(mySotangCount<10)
		{
			btn_count3.spriteName = "btn_sotang_off";
			btn_count3.GetComponent<BoxCollider>().enabled = false;
			label_count3.color = Constants.COLOR_DEFAULTRED;
		}
		else
		{
			btn_count3.spriteName = "btn_sotang_red";
			btn_count3.GetComponent<BoxCollider>().enabled = true;
			label_count3.color = Color.white;
		}
	}

	/// <summary>
	/// Resets the popup to its preview state and rebuilds the preview list: fixed rewards with
	/// counts first, then one icon for each distinct random candidate.
	/// </summary>
	void RealInit()
	{
		// Both lists are emptied so that icons from an earlier stage or an earlier run do not
		// remain.
		foreach(Transform child in root_itemlist)
		{
			GameObject.Destroy(child.gameObject);
		}
		
		foreach(Transform child in root_resultlist)
		{
			GameObject.Destroy(child.gameObject);
		}
		
		// All ten cards are hidden; AddSotang turns them on again one by one.
		for(int i=0; i<sotanglist.Length; i++)
		{
			sotanglist[i].SetActive(false);
		}

		root_itemlist.gameObject.SetActive(true);
		root_resultlist.gameObject.SetActive(false);

		title_label_bring.gameObject.SetActive(true);
		title_label_result.gameObject.SetActive(false);

		img_complete.SetActive(false);
		img_nosotang.SetActive(false);

		// ForceUpdate runs before the value is written so that the scroll bar starts at the top of
		// the rebuilt list.
		scrollbar.ForceUpdate();
		scrollbar.value = 0;

		SetButtonColor();

		// Cleared here, otherwise names from a previously shown stage would be added to this
		// preview.
		itemNameList.Clear();


		// The branch here follows DataBase.Instance.selectstage, while SetSotangData branches on
		// selectType.
		switch(DataBase.Instance.selectstage)
		{
		case "stage":
			// Example: theme 2, stage 5 gives realStage = 5 + (2-1)*60 = 65, so the row is looked
			// up with the key "65".
			myMaxStage = ((SaveLoadManager.Instance.GetMaxTema()-1)*60) + SaveLoadManager.Instance.GetMaxStage();
			realStage = selectStage + ((selectTema-1)*60);
			
			rewardIndex = 0;
			
			// Fixed entries are "name_count" strings and "x" marks an empty one; for example
			// "gold_100" becomes a gold icon labelled x100.
			if(DataBase.Instance.itemResultList[realStage.ToString()].fix1 != "x")
			{
				tempstr = DataBase.Instance.itemResultList[realStage.ToString()].fix1.Split('_');
				CreateReward("bring", tempstr[0], int.Parse(tempstr[1]));
			}
			if(DataBase.Instance.itemResultList[realStage.ToString()].fix2 != "x")
			{
				tempstr = DataBase.Instance.itemResultList[realStage.ToString()].fix2.Split('_');
				CreateReward("bring", tempstr[0], int.Parse(tempstr[1]));
			}
			if(DataBase.Instance.itemResultList[realStage.ToString()].fix3 != "x")
			{
				tempstr = DataBase.Instance.itemResultList[realStage.ToString()].fix3.Split('_');
				CreateReward("bring", tempstr[0], int.Parse(tempstr[1]));
			}
			
			// Only the name part of each of the nine pool entries is kept. ContainsKey stops Add
			// from throwing on a repeat, so "gold_100" and "gold_300" produce a single gold icon.
			if(!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage.ToString()].per60[0].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.itemResultList[realStage.ToString()].per60[0].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage.ToString()].per60[1].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.itemResultList[realStage.ToString()].per60[1].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage.ToString()].per60[2].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.itemResultList[realStage.ToString()].per60[2].Split('_')[0], 0);
			}

			if(!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage.ToString()].per30[0].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.itemResultList[realStage.ToString()].per30[0].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage.ToString()].per30[1].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.itemResultList[realStage.ToString()].per30[1].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage.ToString()].per30[2].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.itemResultList[realStage.ToString()].per30[2].Split('_')[0], 0);
			}

			if(!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage.ToString()].per10[0].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.itemResultList[realStage.ToString()].per10[0].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage.ToString()].per10[1].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.itemResultList[realStage.ToString()].per10[1].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.itemResultList[realStage.ToString()].per10[2].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.itemResultList[realStage.ToString()].per10[2].Split('_')[0], 0);
			}
			
			break;
		case "daily":
			// The daily table key is "theme_stage"; for example theme 3, stage 2 gives "3_2".
			dailystagestr = selectTema.ToString()+"_"+selectStage.ToString();
			
			
			rewardIndex = 0;
			
			if(DataBase.Instance.weekStageInfo[dailystagestr].fix1 != "x")
			{
				tempstr = DataBase.Instance.weekStageInfo[dailystagestr].fix1.Split('_');
				CreateReward("bring", tempstr[0], int.Parse(tempstr[1]));
			}
			if(DataBase.Instance.weekStageInfo[dailystagestr].fix2 != "x")
			{
				tempstr = DataBase.Instance.weekStageInfo[dailystagestr].fix2.Split('_');
				CreateReward("bring", tempstr[0], int.Parse(tempstr[1]));
			}
			if(DataBase.Instance.weekStageInfo[dailystagestr].fix3 != "x")
			{
				tempstr = DataBase.Instance.weekStageInfo[dailystagestr].fix3.Split('_');
				CreateReward("bring", tempstr[0], int.Parse(tempstr[1]));
			}

			if(!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[dailystagestr].per60[0].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.weekStageInfo[dailystagestr].per60[0].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[dailystagestr].per60[1].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.weekStageInfo[dailystagestr].per60[1].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[dailystagestr].per60[2].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.weekStageInfo[dailystagestr].per60[2].Split('_')[0], 0);
			}

			if(!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[dailystagestr].per30[0].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.weekStageInfo[dailystagestr].per30[0].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[dailystagestr].per30[1].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.weekStageInfo[dailystagestr].per30[1].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[dailystagestr].per30[2].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.weekStageInfo[dailystagestr].per30[2].Split('_')[0], 0);
			}

			if(!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[dailystagestr].per10[0].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.weekStageInfo[dailystagestr].per10[0].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[dailystagestr].per10[1].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.weekStageInfo[dailystagestr].per10[1].Split('_')[0], 0);
			}
			if(!itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[dailystagestr].per10[2].Split('_')[0]))
			{
				itemNameList.Add(DataBase.Instance.weekStageInfo[dailystagestr].per10[2].Split('_')[0], 0);
			}
			break;
		}
		// Random candidates come after the fixed icons, so rewardIndex places them to the right;
		// their value of 0 hides their count labels.
		foreach(System.Collections.Generic.KeyValuePair<string, int> pair in itemNameList)
		{
			CreateReward("bring", pair.Key, pair.Value);
		}
		// Resets the scroll view so it measures the newly created icons.
		root_itemlist.GetComponent<UIScrollView>().InvokeReset(null,0);
	}
	/// <summary>
	/// Clones one icon under the list chosen by listtype and picks its sprite from the item name. A
	/// count of 0 means the count is not shown.
	/// </summary>
	void CreateReward(string listtype, string itemname, int count=0)
	{
		tempObj = Instantiate(prefab_upitem) as GameObject;
		tempObj.name = itemname;
		
		// "bring" is the preview list. Any other type goes to the result list, where the "Label"
		// child is always hidden.
		if(listtype == "bring")
		{
			tempObj.transform.parent = root_itemlist.transform;
			tempObj.transform.localScale = root_itemlist.transform.localScale;
		}
		else{
			tempObj.transform.parent = root_resultlist.transform;
			tempObj.transform.localScale = root_resultlist.transform.localScale;

			tempObj.transform.Find("Label").gameObject.SetActive(false);
		}

		// Icons sit 65 units apart in creation order, e.g. the fourth icon is at x = 195.
		tempObj.transform.localPosition = new Vector3(rewardIndex*65,0,0);
		
		// Clicks on the icon send their message to this popup.
		tempObj.transform.GetComponent<UIButtonMessage>().target = gameObject;
		
		// The three currencies use their large sprites, scaled to 0.35 after MakePixelPerfect.
		if(itemname == "darksoul")
		{
			tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_darksoul";
			tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			tempObj.transform.Find("img").localScale = Vector3.one*0.35f;
		}
		else if(itemname == "gold")
		{
			tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_gold";
			tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			tempObj.transform.Find("img").localScale = Vector3.one*0.35f;
		}
		else if(itemname == "food")
		{
			tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_food";
			tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			tempObj.transform.Find("img").localScale = Vector3.one*0.35f;
		}
		else
		{
			int itemnum;
			// TryParse lets names that are not numbers fall through to the last branch without an
			// exception. Numeric names below 4 map to "piece_" plus an entry of
			// Constants.NAMELIST_CHAR; any other name is used as the sprite name itself.
			if(int.TryParse(itemname, out itemnum) && itemnum<4)
			{
				tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "piece_"+Constants.NAMELIST_CHAR[itemnum];
			}
			else
			{
				tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = itemname;
			}
			tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			tempObj.transform.Find("img").localScale = Vector3.one*0.35f;
		}
		
		// A count of 0 hides both labels; otherwise the count label reads "x" plus the count, e.g.
		// "x250".
		if(count == 0)
		{
			tempObj.transform.Find("Label").gameObject.SetActive(false);
			tempObj.transform.Find("countlabel").gameObject.SetActive(false);
		}
		
		else{

			tempObj.transform.Find("countlabel").GetComponent<UILabel>().text = "x"+count;
		}
		
		rewardIndex++;
	}

	/// <summary>
	/// Puts the popup's panels above the screen that opened it: 13 to 15 for "stage" and 24 to 26
	/// for "daily". Any other type leaves the depths unchanged.
	/// </summary>
	public void SetDepth(string type)
	{
		switch(type)
		{
		case "stage":
			rootPanel.depth = 13;
			itemPanel.depth = 14;
			resultitemPanel.depth = 14;
			upPanel.depth = 15;
			break;
		case "daily":
			rootPanel.depth = 24;
			itemPanel.depth = 25;
			resultitemPanel.depth = 25;
			upPanel.depth = 26;
			break;
		}
	}
	/// <summary>
	/// Handles a count button. It resets the preview, sets selectCount from the button name, rolls
	/// every unit, then either refuses for lack of balance, asks for confirmation, or starts the
	/// request directly.
	/// </summary>
	void StartSotang(GameObject g)
	{
		// RealInit also rereads the balance and clears the result list left by the previous run.
		RealInit();
		
		// A name that matches no case leaves selectCount at its previous value.
		switch(g.name)
		{
		case "btn_count_0":
			selectCount = 1;
			break;
		case "btn_count_1":
			selectCount = 3;
			break;
		case "btn_count_2":
			selectCount = 10;
			break;
		}

		// Fresh arrays on every press, sized by units, with three fixed slots per unit.
		fixItem = new string[selectCount,3];
		fixItemCount = new int[selectCount,3];
		realfixItemCount = new int[selectCount,3];
		
		realResultItem = new string[selectCount];
		realResultItemCount = new int[selectCount];

		// All rolls happen before the balance check, so a refused press still consumes random
		// draws but sends nothing.
		for(int i=0; i<selectCount; i++)
		{
			SetSotangData(i);
		}

		if(SaveLoadManager.Instance.GetProperty("sotang") < selectCount)
		{
			menumng.OpenPopupWindow(Language.Instance.GetText(110));
		}
		else{



			//할 수 있다.
			bool isBlock = false;
			string str = " ";
			// Each store that is missing or already full adds its localized name to the message.
			// Rewards of a full type are zeroed later, so the popup asks for confirmation and
			// passes this object and "RealStartSotang" as the confirm target.
			if(SaveLoadManager.Instance.GetBuildingCount("itemstorage", true)==0 || SaveLoadManager.Instance.GetItemCount() >= SaveLoadManager.Instance.GetItemStorage())//아이템저장소가 없으면 
			{
				isBlock = true;
				str += Language.Instance.GetText(879) +" ";
			}
			if(SaveLoadManager.Instance.GetBuildIndexs("goldstorage")==string.Empty || SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold())
			{
				isBlock = true;
				str += Language.Instance.GetText(339) + " "; 
			}
			if(SaveLoadManager.Instance.GetBuildIndexs("foodstorage")==string.Empty || SaveLoadManager.Instance.GetProperty("food") >=SaveLoadManager.Instance.GetMaxFood())
			{
				isBlock = true;
				str += Language.Instance.GetText(340) + " ";
			}
			if(isBlock)
			{
				menumng.OpenPopupWindow(Language.Instance.GetText(349) + "\n\n" + str, Language.Instance.GetText(450), gameObject, "RealStartSotang");
			}
			else{
				RealStartSotang();	
			}
		}
	}
	/// <summary>
	/// Locks all three buttons until Qquang calls SetButtonColor after the animation. The coroutine
	/// is started by name, and Close's StopAllCoroutines also stops it.
	/// </summary>
	void RealStartSotang()
	{
		menumng.ClosePopupWindow(true);

		btn_count1.spriteName = "btn_sotang_off";
		btn_count1.GetComponent<BoxCollider>().enabled = false;
		btn_count2.spriteName = "btn_sotang_off";
		btn_count2.GetComponent<BoxCollider>().enabled = false;
		btn_count3.spriteName = "btn_sotang_off";
		btn_count3.GetComponent<BoxCollider>().enabled = false;
		
		StartCoroutine("ServerSotang");
	}
	/// <summary>
	/// Reveals one card per unit every 0.8 seconds, so ten units take about 8 seconds, then starts
	/// Qquang.
	/// </summary>
	IEnumerator StartSotangAni()
	{
		scrollbar.ForceUpdate();
		scrollbar.value = 0;
		
		for(int i=0; i<selectCount; i++)
		{
			AddSotang(i);
			yield return new WaitForSeconds(0.8f);
			
			tempVa = 1;
			
			// The scroll bar stays at 0 while the first two cards are added and moves to 1 from
			// the third card on, to follow the newest card.
			if(i < 2)
			{
				tempVa = 0;
			}
			else{
				tempVa = 1;
			}
			root_itemlist.GetComponent<UIScrollView>().InvokeReset(null,0);
			scrollbar.ForceUpdate();
			scrollbar.value = tempVa;
		}
		
		// A last reset after a short pause, so the layout includes the final card.
		yield return new WaitForSeconds(0.3f);
		root_itemlist.GetComponent<UIScrollView>().InvokeReset(null,0);
		scrollbar.ForceUpdate();
		scrollbar.value = tempVa;
		
		StartCoroutine("Qquang");
	}
	/// <summary>
	/// Rolls one unit: it picks one random reward with 50/35/15 weights among the candidates that
	/// are not "x", copies the fixed rewards, and zeroes gold or food amounts while that store is
	/// full.
	/// </summary>
	void SetSotangData(int clearNum)
	{
		// Defaults, so every fixed slot reads "x" unless a table entry fills it.
		for(int i=0; i<3; i++)
		{
			fixItem[clearNum,i] = "x";
		}

		switch(selectType)
		{
		case "stage":

			// Same flattening as realStage in RealInit: theme 2, stage 5 gives row "65".
			int realstage = selectStage + (60 * (selectTema-1));
			
			// Random.Range with int arguments excludes the maximum, so each pool picks uniformly
			// from its three entries.
			resultItem[0] = DataBase.Instance.itemResultList[realstage.ToString()].per60[Random.Range(0,3)];
			resultItem[1] = DataBase.Instance.itemResultList[realstage.ToString()].per30[Random.Range(0,3)];
			resultItem[2] = DataBase.Instance.itemResultList[realstage.ToString()].per10[Random.Range(0,3)];
			
			// Only candidates that are not "x" add weight: all three present give 100, and if only
			// the per30 entry is "x" the total is 65.
			int allcount = 0;
			int[] maxarr= new int[3];
			
			if(resultItem[0] != "x")
			{
				allcount+=50;
			}
			if(resultItem[1] != "x")
			{
				allcount+=35;
			}
			if(resultItem[2] != "x")
			{
				allcount+=15;
			}
			res = Random.Range(0,allcount);
			
			// Cumulative upper bounds: an "x" candidate repeats the previous bound, so its bucket
			// is empty. With all three present the bounds are {50, 85, 100}; with the second
			// missing they are {50, 50, 65}.
			if(resultItem[0] == "x")
			{
				maxarr[0] = 0;
			}
			else{
				maxarr[0] = 50;
			}	
			if(resultItem[1] == "x")
			{
				maxarr[1] = maxarr[0];
			}
			else{
				maxarr[1] = 35+maxarr[0];
			}
			if(resultItem[2] == "x")
			{
				maxarr[2] = maxarr[1];
			}
			else{
				maxarr[2] = 15+maxarr[1];
			}
			
			// Takes the first bucket whose bound exceeds res. Example: bounds {50, 50, 65} and res
			// 57 pick the per10 entry. If all candidates are "x", every bound is 0, and the pick
			// falls to "x" with count 0.
			if(res < maxarr[0])
			{
				tempstr = resultItem[0].Split('_');
				realResultItem[clearNum] = tempstr[0];
				realResultItemCount[clearNum] = int.Parse(tempstr[1]);
			}
			else if(res < maxarr[1])
			{
				tempstr = resultItem[1].Split('_');
				realResultItem[clearNum] = tempstr[0];
				realResultItemCount[clearNum] = int.Parse(tempstr[1]);
			}
			else if(res < maxarr[2])
			{
				tempstr = resultItem[2].Split('_');
				realResultItem[clearNum] = tempstr[0];
				realResultItemCount[clearNum] = int.Parse(tempstr[1]);
			}
			else{
				realResultItem[clearNum] ="x";
				realResultItemCount[clearNum] =0;
			}
			

			// Fixed rewards are the same for every unit; only the random pick varies.
			if(DataBase.Instance.itemResultList[realstage.ToString()].fix1 != "x")
			{
				tempstr = DataBase.Instance.itemResultList[realstage.ToString()].fix1.Split('_');
				fixItem[clearNum, 0] = tempstr[0];
				fixItemCount[clearNum, 0] = int.Parse(tempstr[1]);
			}
			else{
				fixItem[clearNum,0] = "x";
			}
			
			if(DataBase.Instance.itemResultList[realstage.ToString()].fix2 != "x")
			{
				tempstr = DataBase.Instance.itemResultList[realstage.ToString()].fix2.Split('_');
				fixItem[clearNum, 1] = tempstr[0];
				fixItemCount[clearNum, 1] = int.Parse(tempstr[1]);
			}
			else{
				fixItem[clearNum,1] = "x";
			}
			
			if(DataBase.Instance.itemResultList[realstage.ToString()].fix3 != "x")
			{
				tempstr = DataBase.Instance.itemResultList[realstage.ToString()].fix3.Split('_');
				fixItem[clearNum, 2] = tempstr[0];
				fixItemCount[clearNum, 2] = int.Parse(tempstr[1]);
			}
			else{
				fixItem[clearNum,2] = "x";
			}
			
			
			break;
		case "daily":
			
			// The daily key here comes from SaveLoadManager's daily theme and stage, not from
			// selectTema and selectStage.
			string dailystagestr = SaveLoadManager.Instance.GetDailyTema().ToString()+"_"+SaveLoadManager.Instance.GetDailyStage().ToString();
			
			resultItem[0] = DataBase.Instance.weekStageInfo[dailystagestr].per60[Random.Range(0,3)];
			resultItem[1] = DataBase.Instance.weekStageInfo[dailystagestr].per30[Random.Range(0,3)];
			resultItem[2] = DataBase.Instance.weekStageInfo[dailystagestr].per10[Random.Range(0,3)];
			
			int allcount2 = 0;
			int[] maxarr2= new int[3];
			
			if(resultItem[0] != "x")
			{
				allcount2+=50;
			}
			if(resultItem[1] != "x")
			{
				allcount2+=35;
			}
			if(resultItem[2] != "x")
			{
				allcount2+=15;
			}
			res = Random.Range(0,allcount2);
			
			if(resultItem[0] == "x")
			{
				maxarr2[0] = 0;
			}
			else{
				maxarr2[0] = 50;
			}	
			if(resultItem[1] == "x")
			{
				maxarr2[1] = maxarr2[0];
			}
			else{
				maxarr2[1] = 35+maxarr2[0];
			}
			if(resultItem[2] == "x")
			{
				maxarr2[2] = maxarr2[1];
			}
			else{
				maxarr2[2] = 15+maxarr2[1];
			}
			
			if(res < maxarr2[0])
			{
				tempstr = resultItem[0].Split('_');
				realResultItem[clearNum] = tempstr[0];
				realResultItemCount[clearNum] = int.Parse(tempstr[1]);
			}
			else if(res < maxarr2[1])
			{
				tempstr = resultItem[1].Split('_');
				realResultItem[clearNum] = tempstr[0];
				realResultItemCount[clearNum] = int.Parse(tempstr[1]);
			}
			else if(res < maxarr2[2])
			{
				tempstr = resultItem[2].Split('_');
				realResultItem[clearNum] = tempstr[0];
				realResultItemCount[clearNum] = int.Parse(tempstr[1]);
			}
			else{
				realResultItem[clearNum] ="x";
				realResultItemCount[clearNum] =0;
			}
			
			if(DataBase.Instance.weekStageInfo[dailystagestr].fix1 != "x")
			{
				tempstr = DataBase.Instance.weekStageInfo[dailystagestr].fix1.Split('_');
				fixItem[clearNum, 0] = tempstr[0];
				fixItemCount[clearNum, 0] = int.Parse(tempstr[1]);
			}
			else{
				fixItem[clearNum,0] = "x";
			}
			
			if(DataBase.Instance.weekStageInfo[dailystagestr].fix2 != "x")
			{
				tempstr = DataBase.Instance.weekStageInfo[dailystagestr].fix2.Split('_');
				fixItem[clearNum, 1] = tempstr[0];
				fixItemCount[clearNum, 1] = int.Parse(tempstr[1]);
			}
			else{
				fixItem[clearNum,1] = "x";
			}
			
			if(DataBase.Instance.weekStageInfo[dailystagestr].fix3 != "x")
			{
				tempstr = DataBase.Instance.weekStageInfo[dailystagestr].fix3.Split('_');
				fixItem[clearNum, 2] = tempstr[0];
				fixItemCount[clearNum, 2] = int.Parse(tempstr[1]);
			}
			else{
				fixItem[clearNum,2] = "x";
			}
			

			break;
		}
		
		// Counts are copied before the capacity checks; fixItemCount keeps the table values and
		// realfixItemCount is what gets sent.
		realfixItemCount[clearNum, 0] = fixItemCount[clearNum, 0];
		realfixItemCount[clearNum, 1] = fixItemCount[clearNum, 1];
		realfixItemCount[clearNum, 2] = fixItemCount[clearNum, 2];
		
		// When gold is at capacity, every gold amount for this unit, fixed or random, becomes 0.
		// The names remain, so the card still shows a gold icon.
		if( SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold())
		{
			if(fixItem[clearNum,0]=="gold")
			{
				realfixItemCount[clearNum, 0] = 0;
			}
			if(fixItem[clearNum,1]=="gold")
			{
				realfixItemCount[clearNum, 1] = 0;
			}
			if(fixItem[clearNum,2]=="gold")
			{
				realfixItemCount[clearNum, 2] = 0;
			}
			if(realResultItem[clearNum]=="gold")
			{
				realResultItemCount[clearNum] = 0;
			}
		}
		
		if( SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood())
		{
			if(fixItem[clearNum,0]=="food")
			{
				realfixItemCount[clearNum, 0] = 0;
			}
			if(fixItem[clearNum,1]=="food")
			{
				realfixItemCount[clearNum, 1] = 0;
			}
			if(fixItem[clearNum,2]=="food")
			{
				realfixItemCount[clearNum, 2] = 0;
			}
			if(realResultItem[clearNum]=="food")
			{
				realResultItemCount[clearNum] = 0;
			}
		}
	}
	/// <summary>
	/// Sums every unit's amounts by type, posts them with the experience to the server, and on
	/// success applies the returned balances, updates the inventory and shows the result list and
	/// animation.
	/// </summary>
	IEnumerator ServerSotang()
	{


		// The close button stays hidden until the callback runs, so the popup cannot be closed
		// during the request.
		btn_close.SetActive(false);

		int mygold = 0;
		int myfood = 0;
		int mydarksoul = 0;
		int mysotang = 0;
		string itemstr = string.Empty;
		
		// Currencies are summed; every other item is appended as "name_count|". Two units that
		// each give item 12 twice produce "12_2|12_2|".
		for(int i=0; i< selectCount; i++)
		{
			if(realResultItem[i] != "x") //추가 보상이 x가 아닐때
			{
				if(realResultItem[i] == "gold")
				{
					mygold += realResultItemCount[i];
				}
				else if(realResultItem[i] == "food")
				{
					myfood += realResultItemCount[i];
				}
				else if(realResultItem[i] == "darksoul")
				{
					mydarksoul += realResultItemCount[i];
				}
				else if(realResultItem[i] == "sotang")
				{
					mysotang += realResultItemCount[i];
				}
				else{
					itemstr = itemstr + realResultItem[i] + "_" + realResultItemCount[i] + "|";
				}
				
			}
			
			//고정보상
			for(int k=0;k<3; k++)
			{
				if(fixItem[i,k]=="x"){//고정보상 x일때
					continue;
				}
				
				if(fixItem[i,k]=="gold")
				{
					mygold += realfixItemCount[i, k];
				}
				else if(fixItem[i,k]=="food")
				{
					myfood += realfixItemCount[i, k];
				}
				else if(fixItem[i,k]=="darksoul")
				{
					mydarksoul += realfixItemCount[i, k];
				}
				else if(fixItem[i,k]=="sotang")
				{
					mysotang += realfixItemCount[i, k];
				}
				else{
					itemstr = itemstr + fixItem[i,k] + "_" + realfixItemCount[i, k] + "|";
				}
			}
		}

		//골드 창고에 골드가 다 쌓여있다면
		if(SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold())
		{
			mygold = 0;
		}
		
		//곡식 창고에 곡식이 다 쌓여있다면
		if(SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood())
		{
			myfood = 0;
		}



		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("stage", realStage);
		form.AddField("sotangcount", selectCount);
		form.AddField("allgold", mygold);
		form.AddField("allfood", myfood);
		form.AddField("alldarksoul", mydarksoul);
		form.AddField("allsotang", mysotang);
		form.AddField("itemstr", itemstr);
		// Total experience is per-unit experience times units, e.g. 40 * 3 = 120.
		form.AddField("exp", myexp*selectCount);
		
		// iserror produces error popup 1. The plain replies "error", "notsotang" and "noclover"
		// each get their own popup; any other text is parsed as the success result.
		BackGround.ServerCallback fssCB = delegate(bool iserror, string wwwtext){
			
			btn_close.SetActive(true);
			
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("SOTANG", 0);
				}
				else if(wwwtext == "notsotang")
				{
					menumng.OpenPopupWindow(Language.Instance.GetText(110));
				}
				else if(wwwtext == "noclover")
				{
					menumng.OpenGoClover();
				}
				else{
					
					// A JSON object with string values; every field below is read by key and
					// parsed with int.Parse where numeric.
					Dictionary<string, string> resultdata = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
					
					// Balances are replaced with the server's values rather than adjusted locally.
					SaveLoadManager.Instance.SetProperty("gold", int.Parse(resultdata["mygold"]));
					SaveLoadManager.Instance.SetProperty("food", int.Parse(resultdata["myfood"]));
					SaveLoadManager.Instance.SetProperty("darksoul", int.Parse(resultdata["mydarksoul"]));
					SaveLoadManager.Instance.SetProperty("sotang", int.Parse(resultdata["mysotang"]));
					
					SaveLoadManager.Instance.SetSaveData("clover", resultdata["myclover"]);
					SaveLoadManager.Instance.SetSaveData("clovertime", resultdata["myclovertime"]);
					SaveLoadManager.Instance.SetSaveData("maxclover", resultdata["mymaxclover"]);
					
					SaveLoadManager.Instance.SetPlayerLevel(int.Parse(resultdata["mylevel"]));
					SaveLoadManager.Instance.SetPlayerExp(int.Parse(resultdata["myexp"]));
					SaveLoadManager.Instance.SetSaveData("maxplayerexp",resultdata["myneedexp"]);
					
					if(resultdata["islevelup"] == "1")
					{
						menumng.StartLevelUp();
					}
					
					menumng.RefreshCharExp();
					menumng.RefreshMoney();
					menumng.RefreshClover();
					
					
					label_sotangcount.text = SaveLoadManager.Instance.GetProperty("sotang").ToString();
					label_sotangcount.MakePixelPerfect();
					
					menumng.mng_stageinfo.label_sotang.text = SaveLoadManager.Instance.GetProperty("sotang").ToString();
					menumng.mng_stageinfo.label_sotang.MakePixelPerfect();
					
					// The trailing '|' leaves an empty last element, which is skipped.
					// "12_2|12_1|" adds 2 and then 1 to itemInven["12"], or creates the entry
					// first if it is absent.
					tempstr = itemstr.Split('|');
					for(int i=0; i<tempstr.Length; i++)
					{
						if(tempstr[i] != string.Empty && tempstr[i] != null)
						{
							tempstr2 = tempstr[i].Split('_');
							
							if(SaveLoadManager.Instance.itemInven.ContainsKey(tempstr2[0]))
							{
								SaveLoadManager.Instance.itemInven[tempstr2[0]] += int.Parse(tempstr2[1]);
							}
							else{
								SaveLoadManager.Instance.itemInven.Add(tempstr2[0], int.Parse(tempstr2[1]));
							}
						}
					}
					
					// The animation starts in the same frame that the preview list is swapped for
					// the result list.
					StartCoroutine("StartSotangAni");
					root_itemlist.gameObject.SetActive(false);
					root_resultlist.gameObject.SetActive(true);
					
					title_label_bring.gameObject.SetActive(false);
					title_label_result.gameObject.SetActive(true);
					
					// Currency icons use the amounts the server reports, not the local totals;
					// only positive amounts get an icon.
					int ggold = int.Parse(resultdata["addgold"]);
					int ffood = int.Parse(resultdata["addfood"]);
					int ddarksoul = int.Parse(resultdata["adddarksoul"]);
					
					if(ggold > 0)
					{
						CreateReward("result", "gold", ggold);
					}
					if(ffood > 0)
					{
						CreateReward("result", "food", ffood);
					}
					if(ddarksoul > 0)
					{
						CreateReward("result", "darksoul", ddarksoul);
					}

					// Each itemstr entry gets its own icon, so repeated names are not merged.
					if(!CommonValue.isStringNull(itemstr))
					{
						string[] dddd = itemstr.Split('|');
						for(int i=0; i<dddd.Length; i++)
						{		
							if(!CommonValue.isStringNull(dddd[i]))
							{
								string[] retrieveData = dddd[i].Split('_');
								CreateReward("result", retrieveData[0], int.Parse(retrieveData[1]));
							}
						}
					}
					root_resultlist.GetComponent<UIScrollView>().InvokeReset(null,0);
				}
			}
			else{
				BackGround.Instance.OpenErrorPopup("SOTANG", 1);
			}
		};
		// The request runs as a coroutine on BackGround's instance, and this coroutine waits until
		// it finishes.
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "GAME/sotangResult.php", "sotangresult", fssCB, true));
	}
	/// <summary>
	/// Fills and shows the card for one unit: the random bonus icon, the fixed icons packed to the
	/// left, then a glow fade.
	/// </summary>
	void AddSotang(int clearNum)
	{
		AudioManager.Instance.Play(52, false, "effect", 5, -1, false, 0);
		
		GameObject go = sotanglist[clearNum] as GameObject;
		sotanglist[clearNum].SetActive(true);
		sotanglist[clearNum].transform.localPosition = emptylist[clearNum].transform.localPosition;
		go.transform.localScale = Vector3.one;
		// The card number counts from 1: the third card shows "3" followed by localized text 163.
		go.transform.Find("label_sotangcount").GetComponent<UILabel>().text = (clearNum+1).ToString()+Language.Instance.GetText(163);
		go.transform.Find("label_exp").GetComponent<UILabel>().text = myexp.ToString();
		
		// A unit with no random pick ("x") disables the bonus sprite instead of showing one.
		if(realResultItem[clearNum] != "x")
		{
			if(realResultItem[clearNum] == "gold")
			{
				go.transform.Find("cardbonus_img").GetComponent<UISprite>().spriteName = "bigitem_gold";
				go.transform.Find("cardbonus_img").GetComponent<UISprite>().MakePixelPerfect();
				go.transform.Find("cardbonus_img").localScale = Vector3.one*0.5f;
			}
			else if(realResultItem[clearNum] == "food")
			{
				go.transform.Find("cardbonus_img").GetComponent<UISprite>().spriteName = "bigitem_food";
				go.transform.Find("cardbonus_img").GetComponent<UISprite>().MakePixelPerfect();
				go.transform.Find("cardbonus_img").localScale = Vector3.one*0.5f;
			}
			else if(realResultItem[clearNum] == "darksoul")
			{
				go.transform.Find("cardbonus_img").GetComponent<UISprite>().spriteName = "bigitem_darksoul";
				go.transform.Find("cardbonus_img").GetComponent<UISprite>().MakePixelPerfect();
				go.transform.Find("cardbonus_img").localScale = Vector3.one*0.5f;
			}
			else if(realResultItem[clearNum] == "sotang")
			{
				go.transform.Find("cardbonus_img").GetComponent<UISprite>().spriteName = "bigitem_sotang";
				go.transform.Find("cardbonus_img").GetComponent<UISprite>().MakePixelPerfect();
				go.transform.Find("cardbonus_img").localScale = Vector3.one*0.5f;
			}
			else{
				// Every name other than the four currency names reaches int.Parse here, so such
				// names must be numeric.
				if(int.Parse(realResultItem[clearNum])<4)
				{
					go.transform.Find("cardbonus_img").GetComponent<UISprite>().spriteName = "piece_"+Constants.NAMELIST_CHAR[int.Parse(realResultItem[clearNum])];
				}
				else{
					go.transform.Find("cardbonus_img").GetComponent<UISprite>().spriteName = realResultItem[clearNum];
				}
				go.transform.Find("cardbonus_img").GetComponent<UISprite>().MakePixelPerfect();
				go.transform.Find("cardbonus_img").localScale = Vector3.one*0.35f;
				
			}
		}
		else{
			go.transform.Find("cardbonus_img").GetComponent<UISprite>().enabled = false;
		}
		
		// Fixed icons are packed without gaps: with fix1 "x", fix2 gold and fix3 food, gold fills
		// fixcard_img_0 and food fills fixcard_img_1.
		int foundIndex = 0;
		for(int i=0; i<3; i++)
		{
			if(fixItem[clearNum, i] != "x")
			{
				
				tempObj = sotanglist[clearNum].transform.Find("fixcard_img_"+foundIndex).gameObject;
				tempObj.SetActive(true);
				
				if(fixItem[clearNum, i] == "gold")
				{
					tempObj.GetComponent<UISprite>().spriteName = "bigitem_gold";
					tempObj.GetComponent<UISprite>().MakePixelPerfect();
					tempObj.transform.localScale = Vector3.one*0.5f;
				}
				else if(fixItem[clearNum, i] == "food")
				{
					tempObj.GetComponent<UISprite>().spriteName = "bigitem_food";
					tempObj.GetComponent<UISprite>().MakePixelPerfect();
					tempObj.transform.localScale = Vector3.one*0.5f;
				}
				else if(fixItem[clearNum, i] == "darksoul")
				{
					tempObj.GetComponent<UISprite>().spriteName = "bigitem_darksoul";
					tempObj.GetComponent<UISprite>().MakePixelPerfect();
					tempObj.transform.localScale = Vector3.one*0.5f;
				}	
				else if(fixItem[clearNum, i] == "sotang")
				{
					tempObj.GetComponent<UISprite>().spriteName = "bigitem_sotang";
					tempObj.GetComponent<UISprite>().MakePixelPerfect();
					tempObj.transform.localScale = Vector3.one*0.5f;
				}
				else{
					
					if(int.Parse(fixItem[clearNum, i])<4)
					{
						tempObj.GetComponent<UISprite>().spriteName = "piece_"+Constants.NAMELIST_CHAR[int.Parse(fixItem[clearNum, i])];
					}
					else
					{
						tempObj.GetComponent<UISprite>().spriteName = fixItem[clearNum, i];		
					}
					tempObj.GetComponent<UISprite>().MakePixelPerfect();
					tempObj.transform.localScale = Vector3.one*0.35f;
					
				}
				
				foundIndex++;
			}
		}
		
		// Hides every remaining fixed image slot up to fixcard_img_4.
		for(int i=foundIndex; i<5; i++)
		{
			sotanglist[clearNum].transform.Find("fixcard_img_"+i).gameObject.SetActive(false);
		}
		
		Transform yellowback = sotanglist[clearNum].transform.Find("backeffect");
		StartCoroutine(SotangYellowEffect(clearNum, yellowback));
	}
	/// <summary>
	/// Fades the card's backeffect sprite in and then out, 0.08 alpha every 0.02 seconds: about 13
	/// steps, roughly a quarter second each way.
	/// </summary>
	IEnumerator SotangYellowEffect(int index, Transform t)
	{
		UISprite sprite = t.GetComponent<UISprite>();
		sprite.alpha = 0;
		while(true)
		{
			sprite.alpha += 0.08f;
			yield return new WaitForSeconds(0.02f);
			
			if(sprite.alpha >= 1)
				break;
		}
		while(true)
		{
			sprite.alpha -= 0.08f;
			yield return new WaitForSeconds(0.02f);
			
			if(sprite.alpha <= 0)
				break;
		}
	}
	/// <summary>
	/// Plays the finish stamp. It shows it at scale 1.3, then 1.5, then shrinks it by 0.1 every
	/// 0.01 seconds. Once it reaches 1 it snaps to exactly one and shakes the UI, then re-enables
	/// the buttons by the new balance.
	/// </summary>
	IEnumerator Qquang()
	{
		AudioManager.Instance.Play(5, false, "effect", 1, -1, false, 0);
		
		img_nosotang.SetActive(true);
		img_complete.gameObject.SetActive(true);
		img_complete.transform.localScale = new Vector3(1.3f,1.3f,0);
		yield return new WaitForSeconds(0.2f);
		img_complete.transform.localScale = new Vector3(1.5f,1.5f,0);
		yield return new WaitForSeconds(0.1f);
		
		effectLife = true;
		
		while(effectLife)
		{
			quPos = img_complete.transform.localScale;
			quPos.x -= 0.1f;
			quPos.y -= 0.1f;
			
			// From 1.5 this takes about five steps; menumng.uiShake is configured and started only
			// once, when the loop ends.
			if(quPos.x <= 1)
			{
				menumng.uiShake.SetOption(0.05f, 10);
				menumng.uiShake.SetBeforePos(Vector3.zero);
				menumng.uiShake.StartLTopRBottomShake(0.3f);
				quPos = Vector3.one;
				effectLife = false;
			}
			
			img_complete.transform.localScale = quPos;
			yield return new WaitForSeconds(0.01f);
		}
		
		// Ends the lock set by RealStartSotang, enabling only the buttons the updated balance
		// covers.
		SetButtonColor();
	}
	/// <summary>
	/// Closes the popup and resets its state, so the next Init registers the popup again and starts
	/// with empty lists.
	/// </summary>
	public void Close()
	{
		// Stops ServerSotang, the card animations and Qquang, so none of them touch the hidden
		// popup afterwards.
		StopAllCoroutines();
		
		// Cleared so that the next Init adds the popup to menumng again.
		isFirst = false;
		menumng.PushPopup(gameObject);
		foreach(Transform child in root_itemlist)
		{
			GameObject.Destroy(child.gameObject);
		}
		
		foreach(Transform child in root_resultlist)
		{
			GameObject.Destroy(child.gameObject);
		}
		
		for(int i=0; i<sotanglist.Length; i++)
		{
			sotanglist[i].SetActive(false);
		}

		// Passed to menumng with this object before the popup is deactivated.
		menumng.ClosePopupWorldCheck(gameObject);
		
		gameObject.SetActive(false);
	}
}
