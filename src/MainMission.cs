/*
 * Runs a two-tab main-mission panel. One tab lists missions the player may accept and the other
 * lists missions already accepted, while a right-hand pane shows the selected mission's text,
 * progress hint, action button and reward. Init waits for menuMng.GetMainMission, then
 * SetMissionList rebuilds both lists from DataBase.Instance.mainmissionList (definitions) and
 * SaveLoadManager.Instance.mainmissionList (accepted missions with progress), and ChangeLeftMenu
 * picks a tab and selects its first row through SelectMission. The action button's UIButtonMessage
 * is pointed at ClickRight, QuickStart or CompleteMission by tab and progress; accepting and
 * completing go through server calls whose callbacks update the saved list and rebuild the view.
 * Scratch fields such as tempTrans, g, arr, str, index and tempcount are shared between methods,
 * so one call can overwrite values another set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Every list row is a GameObject named after its mission key, which is how later calls find, reuse
/// or highlight rows with transform.Find.
/// </summary>
public class MainMission : MonoBehaviour {
	public MenuManager menuMng;

	/// <summary>
	/// Parent of the rows on the available tab; SelectMission looks rows up here while state is 0.
	/// </summary>
	public UIScrollView scrollview_left_poissible;
	/// <summary>
	/// Scroll view shown on the accepted tab; its rows are parented to scrollview_left_grid rather
	/// than to this object.
	/// </summary>
	public UIScrollView scrollview_left_ing;
	public GameObject scrollview_left_grid;
	public GameObject btn_allok;
	/// <summary>
	/// Tab sprites: index 0 is the available tab and index 1 the accepted tab, and the active one
	/// gets the mainmission_up_select sprite.
	/// </summary>
	public UISprite[] btn_menu;


	/// <summary>
	/// The right pane is shown only when the current tab has a first row to select; otherwise
	/// emptyLabel shows a message in its place.
	/// </summary>
	public GameObject emptyRight;
	public UILabel emptyLabel;
	public UIScrollBar scrollbar_ing;

	/// <summary>
	/// 0 while the available tab is open, 1 while the accepted tab is open; set by Init and
	/// ChangeLeftMenu and read by SelectMission to choose the row container and the button action.
	/// </summary>
	int state;
	public UIPanel panel_label;
	public UILabel label_title;
	public UILabel label_info;
	public UILabel label_hint;
	public UILabel label_btn;
	public UISprite btn_start;

	public UISprite img_iller;
	public UISprite resultimg_item_back;
	public UISprite resultimg_item_in;
	public UILabel resultlabel_item_count;

	GameObject prefab_left;

	/// <summary>
	/// Refilled by each SetMissionList with missions at or below the player level that are not yet
	/// accepted, split by CheckTerms: met terms go to possibleList, unmet to nopossibleList.
	/// ClickAllRight accepts every key in possibleList.
	/// </summary>
	Dictionary<string, DataBase._tagMainMission> possibleList = new Dictionary<string, DataBase._tagMainMission>();
	Dictionary<string, DataBase._tagMainMission> nopossibleList = new Dictionary<string, DataBase._tagMainMission>();
	/// <summary>
	/// Key of the row at index 0 in each tab, or empty when that tab has no rows; ChangeLeftMenu
	/// selects it or shows the empty message.
	/// </summary>
	string possiblefirstName;
	string ingfirstName;
	GameObject g;
	
	// Use this for initialization
	public void Start () {
		// One prefab serves rows in both lists; each instance gets its UIButtonMessage target set
		// to this object so clicks reach SelectMission.
		prefab_left = Resources.Load ("UI/mainmission") as GameObject;

		// Starting empty makes the first SelectMission skip restoring the sprite of a previous
		// selection.
		selectMissionName = string.Empty;
		possiblefirstName = string.Empty;
		ingfirstName = string.Empty;

		transform.localPosition = Vector3.zero;
		// The panel stays hidden until Init activates it.
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Scratch fields reused across methods; arr in particular is overwritten by ChildCheckTerms,
	/// CheckNowCount, QuickStart and CheckCompleteMission, so it holds only the most recent split.
	/// </summary>
	Transform tempTrans;
	string[] arr;
	int index;
	/// <summary>
	/// selectMissionName is the key of the highlighted row; selectMissionIndex is its position in
	/// the accepted list, recorded by SortMissionList and used to center that row after accepting.
	/// </summary>
	string selectMissionName;
	int selectMissionIndex;
	string str;

	/// <summary>
	/// Rebuilds the available list and then, through SortMissionList, the accepted list, reusing
	/// rows that already exist and creating the rest from prefab_left.
	/// </summary>
	public void SetMissionList(){
		IEnumerator<KeyValuePair<string, DataBase._tagMainMission>> it = DataBase.Instance.mainmissionList.GetEnumerator();
		index = 0;
		possiblefirstName = string.Empty;
		ingfirstName = string.Empty;

		possibleList.Clear ();
		nopossibleList.Clear ();
		while (it.MoveNext ()) {
			//레벨이되지 않으면 패스
			if (it.Current.Value.level > SaveLoadManager.Instance.GetPlayerLevel ()) {
				// Missions above the player level get no row at all in either list.
				continue;
			}
			//진행중인 미션이면 패스함
			if(SaveLoadManager.Instance.mainmissionList.ContainsKey (it.Current.Key)){
				// An accepted mission may still have a row on the available tab; renaming it to
				// destroy_yet hides it from later Find calls by key and marks it for removal at
				// the end of this method.
				tempTrans = scrollview_left_poissible.transform.Find (it.Current.Key);
				if (tempTrans != null) {
					tempTrans.gameObject.name = "destroy_yet";
				}

				continue;
			}

			// Each remaining mission lands in exactly one of the two lists, since both were
			// cleared above.
			if (CheckTerms (it.Current.Key)) {
				possibleList.Add (it.Current.Key, it.Current.Value);
			} else {
				nopossibleList.Add (it.Current.Key, it.Current.Value);
			}
		}
	
		index = 0;
		// Available missions are laid out first, then the ones with unmet terms below them, so
		// index runs on across both loops.
		it = possibleList.GetEnumerator ();
		while (it.MoveNext ()) {
			tempTrans = scrollview_left_poissible.transform.Find (it.Current.Key);
			if(tempTrans != null){
				g = tempTrans.gameObject;
				// Rows sit 60 units apart going down: index 0 at y 0, index 3 at y -180.
				g.transform.localPosition = new Vector3(0, 60 * -index, 0);
				// A reused row may still carry the selection sprite, so it is reset to the normal
				// one here; SelectMission re-highlights the chosen row afterwards.
				g.transform.Find("back").GetComponent<UISprite>().spriteName = "mainmission_left";
			}else{
				if (SaveLoadManager.Instance.mainmissionList.ContainsKey(it.Current.Key)){
					continue;
				}
				
				g = Instantiate(prefab_left) as GameObject;
				g.transform.parent = scrollview_left_poissible.transform;
				g.transform.localScale = Vector3.one;
				g.GetComponent<UIButtonMessage>().target = gameObject;
				g.name = it.Current.Key;
				g.transform.localPosition = new Vector3(0, 60 * -index, 0);
				g.transform.Find("complete").gameObject.SetActive(false);
			}
					
			// Only the first row placed on this tab sets the name that ChangeLeftMenu selects by
			// default.
			if(index == 0){possiblefirstName = it.Current.Key;}

			g.transform.Find ("Label").GetComponent<UILabel> ().color = Color.white;

			// A mission whose goal is already met while still unaccepted gets its title wrapped in
			// an extra color tag in non-PERSIA languages.
			if(CheckCompleteMission(it.Current.Key)){//완료되었는지, 안되었는지도 체크
				// For PERSIA the label is built without the color tags the other languages use, so
				// met and unmet missions read the same.
				switch(DataBase.Instance.selectLanguage){
				case TYPE_LANGUAGE.PERSIA:
					g.transform.Find("Label").GetComponent<UILabel>().text = "[Lv " + it.Current.Value.level + "] " + DataBase.Instance.GetText("mainmission_title",it.Current.Key);
					break;
				default:
					g.transform.Find("Label").GetComponent<UILabel>().text = "[FFFF00][Lv " + it.Current.Value.level + "][-] [FF8300]" + DataBase.Instance.GetText("mainmission_title",it.Current.Key) + "[-]";
					break;
				}
			}else{
				switch(DataBase.Instance.selectLanguage){
				case TYPE_LANGUAGE.PERSIA:
					g.transform.Find("Label").GetComponent<UILabel>().text = "[Lv " + it.Current.Value.level + "] " + DataBase.Instance.GetText("mainmission_title",it.Current.Key);
					break;
				default:
					g.transform.Find("Label").GetComponent<UILabel>().text = "[FFFF00][Lv " + it.Current.Value.level + "][-] " + DataBase.Instance.GetText("mainmission_title",it.Current.Key);
					break;
				}
			}
			
			index++;
		}
		
		// Missions whose terms are not met are shown grey and, in SelectMission, get a disabled
		// button.
		it = nopossibleList.GetEnumerator ();
		while (it.MoveNext ()) {
			tempTrans = scrollview_left_poissible.transform.Find (it.Current.Key);
			if(tempTrans != null){
				g = tempTrans.gameObject;
				g.transform.localPosition = new Vector3(0, 60 * -index, 0);
				g.transform.Find("back").GetComponent<UISprite>().spriteName = "mainmission_left";
			}else{
				if (SaveLoadManager.Instance.mainmissionList.ContainsKey(it.Current.Key)){
					continue;
				}
				
				g = Instantiate(prefab_left) as GameObject;
				g.transform.parent = scrollview_left_poissible.transform;
				g.transform.localScale = Vector3.one;
				g.GetComponent<UIButtonMessage>().target = gameObject;
				g.name = it.Current.Key;
				g.transform.localPosition = new Vector3(0, 60 * -index, 0);
				g.transform.Find("complete").gameObject.SetActive(false);
			}
			
			// If possibleList was empty, the first mission with unmet terms becomes the tab's
			// default selection.
			if(index == 0){possiblefirstName = it.Current.Key;}
			
			g.transform.Find ("Label").GetComponent<UILabel> ().color = Color.gray;
			g.transform.Find ("Label").GetComponent<UILabel> ().text = "[Lv " + it.Current.Value.level + "] " + DataBase.Instance.GetText("mainmission_title",it.Current.Key);
			
			index++;
		}

		// Unity's Destroy takes effect at the end of the frame, which is why the marked rows were
		// also renamed so no Find by key can return them in the meantime.
		foreach(Transform child in scrollview_left_poissible.transform){
			if(child.gameObject.name == "destroy_yet"){Destroy(child.gameObject);}
		}

		// index is shared with SortMissionList, which keeps counting from here across its two
		// calls so completable missions sit above those still in progress.
		index = 0;
		SortMissionList ("complete");
		SortMissionList ("not");
	}

	/// <summary>
	/// Places rows for accepted missions in scrollview_left_grid; _sorttype complete places only
	/// missions CheckCompleteMission reports as done, not places only the rest, and any other value
	/// places none.
	/// </summary>
	void SortMissionList(string _sorttype){
		// Builds a dictionary from the saved missions ordered by level and enumerates it.
		Dictionary<string, SaveLoadManager._tagMainMission>.Enumerator it =
			(from pair in SaveLoadManager.Instance.mainmissionList
			 orderby pair.Value.level
			 select pair).ToDictionary (pair => pair.Key, pair => pair.Value).GetEnumerator ();

		while (it.MoveNext ()) {//ing
			// The two filters make each call handle one half of the accepted missions, so calling
			// with complete and then not lists each unrewarded one once.
			if(CheckCompleteMission(it.Current.Key) && _sorttype == "not"){continue;}
			if(!CheckCompleteMission(it.Current.Key) && _sorttype == "complete"){continue;}
			
			tempTrans = scrollview_left_grid.transform.Find (it.Current.Key);
			if(tempTrans == null){

				// A mission already marked success has been rewarded, so it gets no new row.
				if(it.Current.Value.success){continue;}

				g = Instantiate(prefab_left) as GameObject;
				g.transform.parent = scrollview_left_grid.transform;
				g.transform.localScale = Vector3.one;
				g.GetComponent<UIButtonMessage>().target = gameObject;
				g.name = it.Current.Key;
			}else{
				g = tempTrans.gameObject;
				// An existing row for a rewarded mission is marked and removed by the loop at the
				// end of this method.
				if(it.Current.Value.success){
					g.name = "destroy_yet";
					continue;
				}
				g.transform.Find ("back").GetComponent<UISprite> ().spriteName = "mainmission_left";
			}
			
			// index is 0 here only for the first row placed by the complete pass, or by the not
			// pass when the complete pass placed none, so that key becomes the accepted tab's
			// default.
			if(index == 0){
				ingfirstName = it.Current.Key;
			}

			switch(DataBase.Instance.selectLanguage){
			case TYPE_LANGUAGE.PERSIA:
				g.transform.Find("Label").GetComponent<UILabel>().text = "#wolley#[Lv " + DataBase.Instance.mainmissionList[it.Current.Key].level + "] #dne#" + DataBase.Instance.GetText("mainmission_title",it.Current.Key);
				break;
			default:
				g.transform.Find("Label").GetComponent<UILabel>().text = "[FFFF00][Lv " + DataBase.Instance.mainmissionList[it.Current.Key].level + "][-] " + DataBase.Instance.GetText("mainmission_title",it.Current.Key);
				break;
			}

			// The complete child marks rows that are ready to be claimed with CompleteMission.
			if(CheckCompleteMission(it.Current.Key)){
				g.transform.Find("complete").gameObject.SetActive(true);
			}else{
				g.transform.Find("complete").gameObject.SetActive(false);
			}
			
			g.transform.localPosition = new Vector3(0, 60 * -index, 0);
			
			// Remembers where the current selection landed so AgreeMission2 can center the list on
			// it.
			if(selectMissionName == it.Current.Key){selectMissionIndex = index;}
			index++;
		}

		foreach(Transform child in scrollview_left_grid.transform){
			if(child.gameObject.name == "destroy_yet"){Destroy(child.gameObject);}
		}
	}

	/// <summary>
	/// Opens the panel on the available tab. StopAllCoroutines first ends any pending accept or
	/// complete callbacks started from this component.
	/// </summary>
	public IEnumerator Init(){
		StopAllCoroutines ();

		gameObject.SetActive (true);
		menuMng.worldCol.SetActive (true);

		scrollview_left_ing.gameObject.SetActive (false);
		scrollview_left_poissible.gameObject.SetActive (true);

		btn_menu [0].spriteName = "mainmission_up_select";
		btn_menu [1].spriteName = "mainmission_up_menu";
		state = 0;

		// Until the data arrives the right pane is hidden and a loading text is shown.
		emptyRight.gameObject.SetActive (false);
		emptyLabel.enabled = true;
		emptyLabel.text = Language.Instance.GetText (544);
		emptyLabel.MakePixelPerfect ();

		yield return menuMng.StartCoroutine (menuMng.GetMainMission ());//디비 정리
		// The lists are built only after menuMng.GetMainMission has finished; ChangeLeftMenu
		// rebuilds them once more and selects the first row.
		SetMissionList ();
		ChangeLeftMenu ("menu_1");
	}

	/// <summary>
	/// Tab button handler: the clicked button's name, menu_1 or menu_2, chooses the tab.
	/// </summary>
	void ChangeLeftMenu(GameObject g){
		AudioManager.Instance.Play (9, false, "effect", 1);

		ChangeLeftMenu (g.name);
	}
	/// <summary>
	/// Switches tabs, rebuilds both lists and selects the tab's first row. An unknown name leaves
	/// state unchanged but still rebuilds and reselects.
	/// </summary>
	void ChangeLeftMenu (string strs)
	{
		switch (strs) {
		case "menu_1":
			scrollview_left_ing.gameObject.SetActive (false);
			scrollview_left_poissible.gameObject.SetActive (true);

			btn_menu [0].spriteName = "mainmission_up_select";
			btn_menu [1].spriteName = "mainmission_up_menu";
			state = 0;

			btn_allok.SetActive (true);
			break;
		case "menu_2":
			scrollview_left_ing.gameObject.SetActive (true);
			scrollview_left_poissible.gameObject.SetActive (false);

			btn_menu [1].spriteName = "mainmission_up_select";
			btn_menu [0].spriteName = "mainmission_up_menu";
			state = 1;

			btn_allok.SetActive (false);
			break;
		}

		// Rebuilding after the switch refreshes possiblefirstName and ingfirstName, which the
		// switch below depends on.
		SetMissionList ();

		// With a first row the pane is shown and that row selected; with none the pane is hidden
		// and a tab-specific message takes its place.
		switch (state) {
		case 0:
			if(possiblefirstName != string.Empty){
				SelectMission(possiblefirstName);
				emptyRight.gameObject.SetActive(true);
				emptyLabel.enabled = false;
			}else{
				emptyRight.gameObject.SetActive(false);
				emptyLabel.enabled = true;
				emptyLabel.text = Language.Instance.GetText(578);
				emptyLabel.MakePixelPerfect();
			}
			break;
		case 1:
			if(ingfirstName != string.Empty){
				SelectMission(ingfirstName);
				emptyRight.gameObject.SetActive(true);
				emptyLabel.enabled = false;
			}else{
				emptyRight.gameObject.SetActive(false);
				emptyLabel.enabled = true;
				emptyLabel.text = Language.Instance.GetText(579);
				emptyLabel.MakePixelPerfect();
			}
			break;
		}

		// Both scroll views and the scrollbar are returned to the top so the default selection is
		// in view.
		scrollview_left_ing.InvokeReset (null, 0f);
		scrollview_left_poissible.InvokeReset (null, 0f);
		scrollbar_ing.ForceUpdate ();
		scrollbar_ing.value = 0f;
	}

	

	/// <summary>
	/// Row click handler: plays the click sound and selects the row by its name, which is the
	/// mission key.
	/// </summary>
	public void SelectMission(GameObject g){
		AudioManager.Instance.Play (9, false, "effect", 1);

		SelectMission(g.name);
	}

	GameObject nowSelectScroll;
	/// <summary>
	/// Fills the right pane for misName and returns its row. The row must exist under the container
	/// for the current state; on tab 0 that is the available list, on tab 1 the accepted grid.
	/// </summary>
	public GameObject SelectMission(string misName){

		if (state == 0) {
			nowSelectScroll = scrollview_left_poissible.gameObject;
		} else if(state == 1){
			nowSelectScroll = scrollview_left_grid;
		}

		// Restores the normal sprite on the previous selection, if it still has a row in this
		// container.
		if (selectMissionName != string.Empty) {
			tempTrans = nowSelectScroll.transform.Find (selectMissionName);
			if(tempTrans != null){
				tempTrans.Find ("back").GetComponent<UISprite> ().spriteName = "mainmission_left";
			}
		}

		selectMissionName = misName;

		tempTrans = nowSelectScroll.transform.Find (misName);
		tempTrans.Find ("back").GetComponent<UISprite> ().spriteName = "mainmission_select";

		label_title.text = DataBase.Instance.GetText("mainmission_title",misName);
		label_title.MakePixelPerfect ();
		
		// Each occurrence of ID in the info text is replaced with the player's nickname.
		label_info.text = DataBase.Instance.GetText("mainmission_info",misName).Replace("ID",DataBase.Instance.nick);
		label_info.MakePixelPerfect ();

		panel_label.GetComponent<UIScrollView> ().InvokeReset (null, 0f);

		// Accepted missions show progress against the saved target; unaccepted ones use the
		// definition's target and, for most types, zero progress.
		if(SaveLoadManager.Instance.mainmissionList.ContainsKey (misName)){
			CheckNowCount (misName);
		}else{
			CheckDataCount(misName);
		}
		
		// A term of x means no requirement; otherwise unmet terms are appended to the hint text
		// just written by CheckNowCount or CheckDataCount.
		if (DataBase.Instance.GetText("mainmission_term", misName) != "x") {
			if(!CheckTerms(misName)){
				label_hint.text = label_hint.text + "\n[F75E1C]" + Language.Instance.GetText(665) + DataBase.Instance.GetText("mainmission_term", misName) +  "[-]";
			}
		}
		
		label_hint.MakePixelPerfect ();

		// The button is enabled and blue by default; only the unmet-terms case below turns it off.
		btn_start.GetComponent<BoxCollider>().enabled = true;
		btn_start.spriteName = "btn_big_blue_on";

		// Tab 0 offers Accept when terms are met. Tab 1 offers Complete when the goal is reached
		// and otherwise a shortcut to where progress is made.
		if (state == 0) {
			if (CheckTerms (selectMissionName)) {
				label_btn.text = Language.Instance.GetText (573);
				btn_start.GetComponent<UIButtonMessage>().functionName = "ClickRight";
			} else {
				label_btn.text = Language.Instance.GetText (577);
				btn_start.GetComponent<BoxCollider>().enabled = false;
				btn_start.spriteName = "btn_small_off";
			}
		} else if(state == 1) {
			if (CheckCompleteMission (selectMissionName)) {
				btn_start.GetComponent<BoxCollider>().enabled = true;
				label_btn.text = Language.Instance.GetText (176);
				btn_start.GetComponent<UIButtonMessage>().functionName = "CompleteMission";
			} else {
				label_btn.text = Language.Instance.GetText (576);
				btn_start.GetComponent<UIButtonMessage>().functionName = "QuickStart";
			}
		}
		
		//최종보상 내용
		if (DataBase.Instance.mainmissionList [misName].resulttype != "x") {
			// A resulttype of x means no reward display; otherwise the client portrait, the reward
			// icon and the count, for example x500 for resultcount 500, are shown.
			resultimg_item_back.enabled = true;
			resultimg_item_in.enabled = true;
			resultlabel_item_count.enabled = true;

			resultlabel_item_count.text = "x" + DataBase.Instance.mainmissionList [misName].resultcount.ToString ();
			resultlabel_item_count.MakePixelPerfect ();

			img_iller.spriteName = "mainmission_" + DataBase.Instance.mainmissionList [misName].client;
			img_iller.MakePixelPerfect ();

			switch (DataBase.Instance.mainmissionList [misName].resulttype) {
			case "gold":
				resultimg_item_in.spriteName = "bigitem_gold";
				break;
			case "cash":
				resultimg_item_in.spriteName = "bigitem_cash";
				break;
			case "food":
				resultimg_item_in.spriteName = "bigitem_food";
				break;
			case "clover":
				resultimg_item_in.spriteName = "bigicon_clover";
				break;
			case "sotang":
				resultimg_item_in.spriteName = "bigitem_sotang";
				break;
			case "darksoul":
				resultimg_item_in.spriteName = "bigitem_darksoul";
				break;
			case "goldskull":
				resultimg_item_in.spriteName = "bigitem_goldskull";
				break;
			case "whiteskull":
				resultimg_item_in.spriteName = "bigitem_skull";
				break;
			default:
				// A resulttype that is none of the named currencies is parsed as a number: 0 to 3
				// show the piece icon of that entry in Constants.NAMELIST_CHAR, and any other
				// value is used directly as the sprite name.
				if(int.Parse(DataBase.Instance.mainmissionList [misName].resulttype) < 4){
					resultimg_item_in.spriteName = "piece_" + Constants.NAMELIST_CHAR[int.Parse(DataBase.Instance.mainmissionList [misName].resulttype)];
				}else{
					resultimg_item_in.spriteName = DataBase.Instance.mainmissionList [misName].resulttype;
				}
				break;
			}
			resultimg_item_in.MakePixelPerfect ();
			// MakePixelPerfect sets the native size, and the icon is then halved to fit the reward
			// slot.
			resultimg_item_in.transform.localScale = Vector3.one * 0.5f;
		} else {
			resultimg_item_back.enabled = false;
			resultimg_item_in.enabled = false;
			resultlabel_item_count.enabled = false;
		}

		// The returned row is what AgreeMission2 centers the accepted list on.
		return tempTrans.gameObject;
	}

	/// <summary>
	/// Progress figure written into the hint; shared by CheckNowCount and CheckDataCount.
	/// </summary>
	int tempcount;
	/// <summary>
	/// Writes the progress hint for an accepted mission. The hint template from GetText has O
	/// replaced by the current count and K by the saved maxcount. string.Replace substitutes every
	/// occurrence, so any uppercase O or K anywhere in the template is treated as a placeholder.
	/// </summary>
	void CheckNowCount(string misName){
		//레벨과 카운트 처리
		switch (DataBase.Instance.mainmissionList [misName].att1) {
		case "scroll":
			tempcount = 0;
			foreach (string value in SaveLoadManager.Instance.scrollInven.Values) {
				if(value == DataBase.Instance.mainmissionList[misName].att2){
					tempcount++;
				}
			}

			// Progress is capped at the target: 7 matching scrolls against a maxcount of 5 show 5,
			// not 7.
			if(tempcount > SaveLoadManager.Instance.mainmissionList[misName].maxcount){
				tempcount = SaveLoadManager.Instance.mainmissionList[misName].maxcount;
			}

			str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
			label_hint.text = str.Replace ("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());
			break;
		case "item":
			if(DataBase.Instance.mainmissionList[misName].att2 == "elemental"){
				int activecount = 0;
                // The elemental goal sums the inventory counts of item ids 100 through 103.
                for (int i = 100; i < 104;i++)
                {
                    activecount += SaveLoadManager.Instance.GetItemInven(i.ToString());
                }
                tempcount = activecount;
                if (tempcount > SaveLoadManager.Instance.mainmissionList[misName].maxcount){
                    tempcount = SaveLoadManager.Instance.mainmissionList[misName].maxcount;
                }

                str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
				label_hint.text = str.Replace ("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());
			}
			break;
		case "guild":
			tempcount = 0;
			// Guild progress is 1 once guildindex is anything other than -1, and 0 otherwise.
			if(SaveLoadManager.Instance.GetSaveData ("guildindex") != "-1"){
				tempcount = 1;
			}
			
			str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
			label_hint.text = str.Replace ("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());
			break;
		case "build":
			// Counts buildings of type att2 at level 1 or higher.
			tempcount = SaveLoadManager.Instance.GetBuildingCount_MaxLevels (DataBase.Instance.mainmissionList [misName].att2, 1);

			if(tempcount > SaveLoadManager.Instance.mainmissionList[misName].maxcount){
				tempcount = SaveLoadManager.Instance.mainmissionList[misName].maxcount;
			}
			
			str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
			label_hint.text = str.Replace ("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());
			break;
		case "buildupgrade_count":
			// Counts buildings of type att2 at level count or higher, capped at count2;
			// AgreeMission2 stored maxcount as count2 when that is non-zero, so the cap and the K
			// target agree.
			tempcount = SaveLoadManager.Instance.GetBuildingCount_MaxLevels(DataBase.Instance.mainmissionList[misName].att2, DataBase.Instance.mainmissionList[misName].count);

			if(tempcount > DataBase.Instance.mainmissionList[misName].count2){
				tempcount = DataBase.Instance.mainmissionList[misName].count2;
			}

			str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
			str = str.Replace("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());
			label_hint.text = str;
			break;
		case "buildupgrade2":
			// att2 holds two building types separated by a bar; the first fills O and K, the
			// second P and U, both measured at level count.
			arr = DataBase.Instance.mainmissionList[misName].att2.Split('|');
			
			if(arr[0] != string.Empty && arr[0] != null){
				tempcount = SaveLoadManager.Instance.GetBuildingCount_MaxLevels(arr[0], DataBase.Instance.mainmissionList[misName].count);
				if(tempcount > DataBase.Instance.mainmissionList[misName].count2){tempcount = DataBase.Instance.mainmissionList[misName].count2;}
				
				str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
				str = str.Replace("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());
			}

			if(arr[1] != string.Empty && arr[1] != null){
				tempcount = SaveLoadManager.Instance.GetBuildingCount_MaxLevels(arr[1], DataBase.Instance.mainmissionList[misName].count);
				if(tempcount > DataBase.Instance.mainmissionList[misName].count2){tempcount = DataBase.Instance.mainmissionList[misName].count2;}
				
				str = str.Replace("P",tempcount.ToString ());
				str = str.Replace("U", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());					                      
			}
			label_hint.text = str;
			break;
		case "friend":
			// The saved friend count must be an integer string, or int.Parse throws.
			tempcount = int.Parse (SaveLoadManager.Instance.GetSaveData ("nowfriendcount"));

			if(tempcount > SaveLoadManager.Instance.mainmissionList[misName].maxcount){
				tempcount = SaveLoadManager.Instance.mainmissionList[misName].maxcount;
			}

			str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
			label_hint.text = str.Replace ("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());
			break;
		case "lab":
			// att2 is split on an underscore; petcount_ followed by a grade counts pets reaching
			// that grade live, and every other lab goal reads the saved nowcount.
			arr = DataBase.Instance.mainmissionList [misName].att2.Split ('_');
			if(arr.Length > 1){
				switch(arr[0]){
				case "petcount":
					tempcount = SaveLoadManager.Instance.isHavePetGradeUp_Count (arr [1]);

					if(tempcount > SaveLoadManager.Instance.mainmissionList[misName].maxcount){
						tempcount = SaveLoadManager.Instance.mainmissionList[misName].maxcount;
					}
					
					str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
					label_hint.text = str.Replace ("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());	
					break;
				default:
					tempcount = SaveLoadManager.Instance.mainmissionList [misName].nowcount;
					
					if(tempcount > SaveLoadManager.Instance.mainmissionList[misName].maxcount){
						tempcount = SaveLoadManager.Instance.mainmissionList[misName].maxcount;
					}
					
					str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
					label_hint.text = str.Replace ("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());
					break;
				}
			}else{
				tempcount = SaveLoadManager.Instance.mainmissionList [misName].nowcount;
				
				if(tempcount > SaveLoadManager.Instance.mainmissionList[misName].maxcount){
					tempcount = SaveLoadManager.Instance.mainmissionList[misName].maxcount;
				}
				
				str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
				label_hint.text = str.Replace ("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());
			}
			break;
		default :
			// Counter-based types read nowcount, which is kept in the save data and not recomputed
			// here.
			tempcount = SaveLoadManager.Instance.mainmissionList [misName].nowcount;

			if(tempcount > SaveLoadManager.Instance.mainmissionList[misName].maxcount){
				tempcount = SaveLoadManager.Instance.mainmissionList[misName].maxcount;
			}

			str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
			label_hint.text = str.Replace ("K", SaveLoadManager.Instance.mainmissionList[misName].maxcount.ToString());
			break;
		};
	}
	/// <summary>
	/// Writes the hint for a mission not yet accepted, with the target taken from the definition:
	/// count for most types, count2 for the buildupgrade types.
	/// </summary>
	void CheckDataCount(string misName){
		switch (DataBase.Instance.mainmissionList [misName].att1) {
		case "scroll":
			tempcount = 0;
			foreach (string value in SaveLoadManager.Instance.scrollInven.Values) {
				if(value == DataBase.Instance.mainmissionList[misName].att2){
					tempcount++;
				}
			}

			// Scroll progress is counted live even before accepting, so the hint can already show
			// partial progress.
			if(tempcount > DataBase.Instance.mainmissionList[misName].count){
				tempcount = DataBase.Instance.mainmissionList[misName].count;
			}

			str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
			label_hint.text = str.Replace ("K", DataBase.Instance.mainmissionList[misName].count.ToString());
			break;
		case "pet":
			// Pet goals count pets that reached grade att2, capped at count.
			tempcount = SaveLoadManager.Instance.isHavePetGradeUp_Count(DataBase.Instance.mainmissionList[misName].att2);

			if(tempcount > DataBase.Instance.mainmissionList[misName].count){
				tempcount = DataBase.Instance.mainmissionList[misName].count;
			}
			
			str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
			label_hint.text = str.Replace ("K", DataBase.Instance.mainmissionList[misName].count.ToString());
			break;
		case "buildupgrade_count":
			tempcount = SaveLoadManager.Instance.GetBuildingCount_MaxLevels(DataBase.Instance.mainmissionList[misName].att2, DataBase.Instance.mainmissionList[misName].count);
			
			if(tempcount > DataBase.Instance.mainmissionList[misName].count2){
				tempcount = DataBase.Instance.mainmissionList[misName].count2;
			}
			
			str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
			// Both O and K come from the definition here; CheckNowCount takes K from the saved
			// maxcount instead.
			str = str.Replace("K", DataBase.Instance.mainmissionList[misName].count2.ToString());
			label_hint.text = str;
			break;
		case "buildupgrade2":
			arr = DataBase.Instance.mainmissionList[misName].att2.Split('|');
			
			if(arr[0] != string.Empty && arr[0] != null){
				tempcount = SaveLoadManager.Instance.GetBuildingCount_MaxLevels(arr[0], DataBase.Instance.mainmissionList[misName].count);
				if(tempcount > DataBase.Instance.mainmissionList[misName].count2){tempcount = DataBase.Instance.mainmissionList[misName].count2;}
				
				str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
				str = str.Replace("K", DataBase.Instance.mainmissionList[misName].count2.ToString());
			}
			
			if(arr[1] != string.Empty && arr[1] != null){
				tempcount = SaveLoadManager.Instance.GetBuildingCount_MaxLevels(arr[1], DataBase.Instance.mainmissionList[misName].count);
				if(tempcount > DataBase.Instance.mainmissionList[misName].count2){tempcount = DataBase.Instance.mainmissionList[misName].count2;}
				
				str = str.Replace("P",tempcount.ToString ());
				str = str.Replace("U", DataBase.Instance.mainmissionList[misName].count2.ToString());					                      
			}
			label_hint.text = str;
			break;
		case "lab":
			arr = DataBase.Instance.mainmissionList [misName].att2.Split ('_');
			if(arr.Length > 1){
				switch(arr[0]){
				case "petcount":
					// Lab goals show zero before acceptance, including petcount, which
					// CheckNowCount computes live once accepted.
					tempcount = 0;

					str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
					label_hint.text = str.Replace ("K", DataBase.Instance.mainmissionList[misName].count.ToString());	
					break;
				default:
					tempcount = 0;

					str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
					label_hint.text = str.Replace ("K", DataBase.Instance.mainmissionList[misName].count.ToString());
					break;
				}
			}else{
				tempcount = 0;
				
				str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
				label_hint.text = str.Replace ("K", DataBase.Instance.mainmissionList[misName].count.ToString());
			}
			break;
		default:
			// Other types have no live measure before acceptance, so the hint reads as 0 of count.
			tempcount = 0;
			str = DataBase.Instance.GetText("mainmission_hint",misName).Replace("O",tempcount.ToString ());
			label_hint.text = str.Replace ("K", DataBase.Instance.mainmissionList[misName].count.ToString());
			break;
		}
	}

	/// <summary>
	/// Scratch results for the two halves of a term; they reset to true at each check so an empty
	/// half counts as met.
	/// </summary>
	bool realCheck1 = true;
	bool realCheck2 = true;
	string[] basearr;
	/// <summary>
	/// Checks whether a mission's entry requirements are met. term is x for none, or up to two
	/// conditions separated by a bar, all of which must hold; for example a term of two conditions
	/// with one empty half depends on the other half alone.
	/// </summary>
	public bool CheckTerms(string _miskey){
		if (DataBase.Instance.mainmissionList [_miskey].term == "x") {
			return true;
		}

		realCheck1 = true;
		realCheck2 = true;

		// A term without a bar yields a one-element array, so the second check is skipped and
		// realCheck2 stays true.
		basearr = DataBase.Instance.mainmissionList [_miskey].term.Split ('|');
		if(basearr[0] != string.Empty && basearr[0] != null){
			realCheck1 = ChildCheckTerms(basearr[0]);
		}
		
		if (basearr.Length > 1 && basearr[1] != string.Empty && basearr[1] != null) {
			realCheck2 = ChildCheckTerms(basearr[1]);
		}

		if (realCheck1 && realCheck2) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Evaluates one condition whose fields are separated by underscores. The first field names the
	/// kind and the rest are its arguments; unknown kinds return false.
	/// </summary>
	bool ChildCheckTerms (string sss)
	{
		arr = sss.Split ('_');
		switch (arr [0]) {
		case "aibattle":
			// aibattle needs player level 20 or more and takes no arguments.
			if(SaveLoadManager.Instance.GetPlayerLevel() >= 20){
				return true;
			}
			break;
		case "quest":
			// A quest condition holds only once the named mission has been accepted and rewarded,
			// not merely reached its goal.
			if(SaveLoadManager.Instance.mainmissionList.ContainsKey(arr[1])){
				if(SaveLoadManager.Instance.mainmissionList[arr[1]].success){
					return true;
				}
			}
			break;
		case "solidier":
			if(SaveLoadManager.Instance.GetSolidierLevel(arr[1]) >= int.Parse(arr[2])){
				return true;
			}
			break;
		case "building":
			if(SaveLoadManager.Instance.GetBuildingLevelFindMax(arr[1]) >= int.Parse(arr[2])){
				return true;
			}
			break;
		case "buildingcount":
			if(SaveLoadManager.Instance.GetBuildingCount(arr[1], true) >= int.Parse(arr[2])){
				return true;
			}
			break;
		case "stage":
			// A stage condition holds once the player is past that stage. With arguments 2 and 10,
			// max theme 3 passes, theme 2 with max stage 11 passes, and theme 2 with max stage 10
			// fails.
			if(SaveLoadManager.Instance.GetMaxTema() > int.Parse(arr[1])){
				return true;
			}
			if(SaveLoadManager.Instance.GetMaxTema() == int.Parse(arr[1])){
				if(SaveLoadManager.Instance.GetMaxStage() > int.Parse(arr[2])){
					return true;
				}
			}
			break;
		default:
			break;
		}

		return false;
	}

	/// <summary>
	/// Button action on the accepted tab for missions still in progress: reads the mission's quick
	/// field, opens the matching screen and then closes this panel in every case.
	/// </summary>
	void QuickStart(){
		// The first field picks the kind of jump and the second holds its argument, such as a menu
		// name, a theme number or a theme and stage joined by an underscore.
		string[] arr2 = DataBase.Instance.mainmissionList [selectMissionName].quick.Split ('|');

		CommonValue.Instance.ResetStageOpen ();
		switch (arr2 [0]) {
		case "ui"://어디로 열지
			switch (arr2[1]) {
			case "buildinfo": 
				menuMng.OpenBuilding();
				break;
			case "lab" : 
				menuMng.OpenLab();
				break;
			case "blacksmith" : 
				menuMng.OpenBlackSmith();
				break;
			case "blackplace" : 
				menuMng.OpenDarkPlace();
				break;
			case "barracks" : 
				menuMng.OpenBarracks();
				break;
			default :
				break;
			}
		
			break;
		case "aibattle":
			menuMng.StartCoroutine(menuMng.MoveAI());
			break;
		case "worldmap":
			// worldmap moves the camera to Constants.MAP_CENTER_POS instead of opening a menu.
			menuMng.dragMng.StartCoroutine(menuMng.dragMng.LerpMove(Constants.MAP_CENTER_POS));
			break;
		case "tema":
			arr = arr2[1].Split('_');
			
			CommonValue.Instance.ResetStageOpen ();
			CommonValue.Instance.nextInfoOpenTema = int.Parse(arr[0]);
			// tema opens the stage line of boss button theme minus 1, passing -1 as the group.
			menuMng.StartCoroutine(menuMng.OpenStageLine(menuMng.btn_boss[CommonValue.Instance.nextInfoOpenTema - 1], -1));
			break;
		case "stage":
			arr = arr2[1].Split('_');
			
			// Themes and stages are flattened to one number with 60 stages per theme: theme 2,
			// stage 15 gives 75.
			int maxstage_auto = (SaveLoadManager.Instance.GetMaxTema() - 1) * 60 + SaveLoadManager.Instance.GetMaxStage();
			int miss_auto = (int.Parse(arr[0]) - 1) * 60 + int.Parse(arr[1]);
			
			if(maxstage_auto >= miss_auto){
				CommonValue.Instance.nextInfoOpenStage = int.Parse(arr[1]) ;
				CommonValue.Instance.nextInfoOpenTema = int.Parse(arr[0]) ;
				// The group passed on is (stage - 1) / 20 in integer division, so stages 1 to 20
				// give 0 and stage 41 gives 2; an unreached stage shows a popup instead.
				menuMng.StartCoroutine(menuMng.OpenStageLine(menuMng.btn_boss [CommonValue.Instance.nextInfoOpenTema - 1], (CommonValue.Instance.nextInfoOpenStage - 1)/20));
			}else{
				menuMng.OpenPopupWindow(Language.Instance.GetText(23));
			}
			break;
		}

		// Close runs even when no jump matched or the stage was refused.
		Close ();
	}

	IEnumerator ResultMission ()
	{
		yield break;
	}

	/// <summary>
	/// Accept button action for the single selected mission.
	/// </summary>
	void ClickRight(){
		AudioManager.Instance.Play(9, false, "effect", 1);
		StartCoroutine(AgreeMission(false, selectMissionName));
	}

	/// <summary>
	/// Accepts every mission in possibleList in one request, sending the keys joined with a bar and
	/// ending in a trailing bar, for example a|b|.
	/// </summary>
	void ClickAllRight ()
	{
		string tempAllList = string.Empty;
		foreach (KeyValuePair<string, DataBase._tagMainMission> pair_p in possibleList) {
			tempAllList = tempAllList + pair_p.Key + "|";
		}
		// With nothing to accept a popup opens instead of a request being sent.
		if (tempAllList != string.Empty) {
			AudioManager.Instance.Play (9, false, "effect", 1);
			StartCoroutine (AgreeMission (true, tempAllList));	
		} else {
			menuMng.OpenPopupInvoke(Language.Instance.GetText(328),true);
		}
	}

	string beforeSelectName;
	int tempStage;
	int myStage;
	/// <summary>
	/// Sends the accept request. The callback shows an error popup for an error reply or a network
	/// failure, a notice for an already reply, and for any other reply applies the change locally
	/// in AgreeMission2.
	/// </summary>
	IEnumerator AgreeMission(bool isAll, string missionname){
		WWWForm form = new WWWForm ();
		form.AddField ("uid", DataBase.Instance.uid);
		form.AddField ("missionName", missionname);
		
		BackGround.ServerCallback sv = delegate(bool iserror,string wwwtext){
			if(!iserror){
				if(wwwtext == "error"){
					BackGround.Instance.OpenErrorPopup("MISSIONAGREE", 0);
				}else if(wwwtext == "already"){
					menuMng.OpenPopupWindow(Language.Instance.GetText(575));
				}else{
					StartCoroutine(AgreeMission2(isAll, missionname));
				}
			}else{
				BackGround.Instance.OpenErrorPopup ("MISSIONAGREE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine (BackGround.Instance.StartWWW (form, "MISSION/AgreeMission.php", "mainmission_agree", sv, true));
	}
	/// <summary>
	/// Mirrors a successful accept locally: adds each key to the saved list, spawns any needed
	/// mobs, then opens the accepted tab with the first accepted mission selected.
	/// </summary>
	IEnumerator AgreeMission2 (bool isAll, string missionname)
	{
		if (isAll) {
			// For a batch the first key is selected afterwards and a popup is shown.
			beforeSelectName = missionname.Split ('|') [0];
			menuMng.OpenPopupInvoke (Language.Instance.GetText (327), false);
		} else {
			beforeSelectName = missionname;
		}

		arr = missionname.Split ('|');
		for(int i = 0 ; i < arr.Length ; i++){
			// Empty pieces, such as the one after the trailing bar from ClickAllRight, are
			// skipped.
			if(CommonValue.isStringNull(arr[i])){continue;}
			
			// The saved entry starts with progress 0 and target count2 when that is non-zero,
			// otherwise count. Dictionary.Add throws if the key is already in the saved list.
			SaveLoadManager.Instance.mainmissionList.Add (arr[i], new SaveLoadManager._tagMainMission (DataBase.Instance.mainmissionList[arr[i]].level, 0, (DataBase.Instance.mainmissionList[arr[i]].count2 != 0 ? DataBase.Instance.mainmissionList[arr[i]].count2 : DataBase.Instance.mainmissionList[arr[i]].count), false));

			// killanimal missions, except those for pig and squirrel, spawn count mobs named mob-
			// plus att2.
			if(DataBase.Instance.mainmissionList [arr [i]].att1 == "killanimal"){
				if(DataBase.Instance.mainmissionList [arr [i]].att2 != "pig"){
					if(DataBase.Instance.mainmissionList [arr [i]].att2 != "squirrel"){
						if(SaveLoadManager.Instance.mainmissionList[arr[i]].success == false){
							for(int j = 0 ; j < DataBase.Instance.mainmissionList [arr [i]].count ; j++){
								menuMng.npcMng.CreateNPCMob("mob-" + DataBase.Instance.mainmissionList [arr [i]].att2);
							}
						}
					}
				}
			}
		}

		// Switching to menu_2 rebuilds both lists and selects the accepted tab's default row
		// before the chosen mission is selected below.
		ChangeLeftMenu ("menu_2");

		// SelectMission needs state 1 here so the row is looked up in the accepted grid, which the
		// tab switch above has just filled.
		GameObject selectitem = SelectMission (beforeSelectName);
		scrollbar_ing.ForceUpdate ();
		scrollbar_ing.value = 0f;
		menuMng.CheckNewMission ();

		// After 0.1 seconds the grid is centered on the selected row using its index and the total
		// number of saved missions.
		yield return new WaitForSeconds(0.1f);
		if (selectitem != null) {
			scrollview_left_grid.GetComponent<UICenterOnChild>().CenterOn(selectitem.transform, selectMissionIndex, SaveLoadManager.Instance.mainmissionList.Count, 9);
		}
	}

	/// <summary>
	/// Counts saved missions whose success flag is still false, that is, accepted but not yet
	/// rewarded.
	/// </summary>
	int GetNotSuccessMyMission ()
	{
		int count = 0;

		Dictionary<string, SaveLoadManager._tagMainMission>.Enumerator dic_i = SaveLoadManager.Instance.mainmissionList.GetEnumerator ();
		while (dic_i.MoveNext ()) {
			if (!dic_i.Current.Value.success) {
				count++;
			}
		}

		return count;
	}


	/// <summary>
	/// Claim button action. On a successful server reply the saved entry's success is set, so the
	/// next rebuild drops its row and the reward is reflected in the mail count.
	/// </summary>
	IEnumerator CompleteMission(){
		AudioManager.Instance.Play (9, false, "effect", 1);

		WWWForm form = new WWWForm ();
		form.AddField ("uid", DataBase.Instance.uid);
		form.AddField ("misname", selectMissionName);
		BackGround.ServerCallback sv = delegate(bool iserror,string wwwtext){
			if(!iserror){
				if(wwwtext == "error"){
					BackGround.Instance.OpenErrorPopup("MISSIONCOMPLETE", 0);
				}else if(wwwtext == "already"){
					menuMng.OpenPopupWindow(Language.Instance.GetText(304));
				}else{
					AudioManager.Instance.Play(116, false, "effect", 3);

					menuMng.OpenPopupInvoke(Language.Instance.GetText(99), false);

					// The entry is read, changed and written back under the same key.
					SaveLoadManager._tagMainMission temptag = SaveLoadManager.Instance.mainmissionList [selectMissionName];
					temptag.success = true;
					SaveLoadManager.Instance.mainmissionList[selectMissionName] = temptag;

					// Clearing both names makes ChangeLeftMenu select the new first row and keeps
					// SelectMission from restoring a row that is being removed.
					ingfirstName = string.Empty;
					selectMissionName = string.Empty;
					ChangeLeftMenu ("menu_2");

					menuMng.RefreshMailCount ();
				}
			}else{
				BackGround.Instance.OpenErrorPopup ("MISSIONCOMPLETE", 1);
			}
		};
		yield return BackGround.Instance.StartCoroutine (BackGround.Instance.StartWWW (form, "MISSION/completeMainMission.php", "mainmission_complete", sv, true));
	}
    
    /// <summary>
    /// Reports whether the mission's goal is reached, by type att1. Some types measure live game
    /// state and others need the mission accepted with nowcount at or above maxcount; unknown types
    /// return false.
    /// </summary>
    public bool CheckCompleteMission (string missname)
	{
		switch (DataBase.Instance.mainmissionList [missname].att1) {
		case "player":
			// For player-type goals count is the required player level.
			if (SaveLoadManager.Instance.GetPlayerLevel () >= DataBase.Instance.mainmissionList [missname].count) {
				return true;
			}
			break;
		case "scroll":
			int count_s = 0;
			foreach (string value in SaveLoadManager.Instance.scrollInven.Values) {
				if(value == DataBase.Instance.mainmissionList[missname].att2){
					count_s++;
				}
			}

			if(count_s >= DataBase.Instance.mainmissionList[missname].count){
				return true;
			}
			break;
		case "friend":
			if(int.Parse(SaveLoadManager.Instance.GetSaveData ("nowfriendcount")) >= DataBase.Instance.mainmissionList[missname].count){
				return true;
			}
			break;
		case "guild":
			if(SaveLoadManager.Instance.GetSaveData ("guildindex") != "-1"){
				return true;
			}
			break;
		case "build":
			if(SaveLoadManager.Instance.GetBuildingCount_MaxLevels(DataBase.Instance.mainmissionList[missname].att2, 1) >= DataBase.Instance.mainmissionList[missname].count){
				return true;
			}
			break;
		case "item":
			if(DataBase.Instance.mainmissionList[missname].att2 == "elemental"){
				int activecount = 0;
                for (int i = 100; i < 104;i++)
                {
                    activecount += SaveLoadManager.Instance.GetItemInven(i.ToString());
                }

                if (activecount >= DataBase.Instance.mainmissionList[missname].count)
                {
                    return true;
                }
			}
			break;
        case "stageclear":
            // stageclear uses the same 60-per-theme numbering as QuickStart, but att2 separates
            // theme and stage with a hyphen and the player must be strictly past it: 2-10 gives
            // 70, so a max of 71 or more is needed.
            int eridden = (SaveLoadManager.Instance.GetMaxTema() - 1) * 60 + SaveLoadManager.Instance.GetMaxStage();
            arr = DataBase.Instance.mainmissionList[missname].att2.Split('-');
            int miss = (int.Parse(arr[0]) - 1) * 60 + int.Parse(arr[1]);

            if (eridden > miss)
            {
                return true;
            }
            break;
		case "rune":
		case "aibattle":
		case "barracks":
		case "deletebuild":
		case "worldbattle":
		case "killanimal":
		case "killmonster":
			// These types have no live measure; progress is only what the save data recorded, and
			// an unaccepted mission is never complete.
			if (SaveLoadManager.Instance.mainmissionList.ContainsKey(missname) == true){
				if (SaveLoadManager.Instance.mainmissionList [missname].nowcount >= SaveLoadManager.Instance.mainmissionList [missname].maxcount) {
					return true;
				}
			}
			break;
		case "lab":
			arr = DataBase.Instance.mainmissionList [missname].att2.Split ('_');
			switch(arr[0]){
			case "char":
				// A lab char goal is met if any of the first four entries of
				// Constants.NAMELIST_CHAR reaches level count.
				for(int i = 0 ; i < 4 ; i++){
					if(SaveLoadManager.Instance.GetCharLevel(Constants.NAMELIST_CHAR[i]) >= DataBase.Instance.mainmissionList[missname].count){
						return true;
					}
				}
				break;
			case "scroll":
				if(SaveLoadManager.Instance.GetScrollLevel(arr[1]) >= DataBase.Instance.mainmissionList[missname].count){
					return true;
				}
				break;
			case "solidier":
				if(SaveLoadManager.Instance.GetSolidierLevel(arr[1]) >= DataBase.Instance.mainmissionList[missname].count){
					return true;
				}
				break;
			case "petcount":
				if(SaveLoadManager.Instance.isHavePetGradeUp_Count(arr[1]) >= DataBase.Instance.mainmissionList[missname].count){
					return true;
				}
				break;
			case "pet":
				// pet goals pass when GetPetLevelAniway returns a positive value for pet arr[1]
				// and level count.
				if(SaveLoadManager.Instance.GetPetLevelAniway(arr[1], DataBase.Instance.mainmissionList[missname].count)>0){
					return true;
				}
				break;
			}
			break;
		case "buildupgrade":
			if(SaveLoadManager.Instance.GetBuildingLevelFindMax(DataBase.Instance.mainmissionList[missname].att2) >= DataBase.Instance.mainmissionList[missname].count){
				return true;
			}
			break;
		case "buildupgrade_count":
			if(SaveLoadManager.Instance.GetBuildingCount_MaxLevels(DataBase.Instance.mainmissionList[missname].att2, DataBase.Instance.mainmissionList[missname].count) >= DataBase.Instance.mainmissionList[missname].count2){
				return true;
			}
			break;
		case "buildupgrade2":
			arr = DataBase.Instance.mainmissionList[missname].att2.Split('|');
			// Unlike CheckTerms, an empty half here leaves its flag false, so both halves must be
			// present and met.
			isComplete1 = false;
			isComplete2 = false;
			if(arr[0] != string.Empty && arr[0] != null){
				if(SaveLoadManager.Instance.GetBuildingCount_MaxLevels(arr[0], DataBase.Instance.mainmissionList[missname].count) >= DataBase.Instance.mainmissionList[missname].count2){
					isComplete1 = true;
				}
			}

			if(arr[1] != string.Empty && arr[1] != null){
				if(SaveLoadManager.Instance.GetBuildingCount_MaxLevels(arr[1], DataBase.Instance.mainmissionList[missname].count) >= DataBase.Instance.mainmissionList[missname].count2){
					isComplete2 = true;
				}
			}

			// With a count of 3 and a count2 of 2, two buildings of each listed type at level 3 or
			// more are needed.
			if(isComplete1 && isComplete2){
				return true;
			}
			break;
		case "lab2":
			arr = DataBase.Instance.mainmissionList[missname].att2.Split('|');
			isComplete1 = false;
			isComplete2 = false;
			if(arr[0] != string.Empty && arr[0] != null){
				if(SaveLoadManager.Instance.GetSolidierLevel(arr[0]) >= DataBase.Instance.mainmissionList[missname].count){
					isComplete1 = true;
				}
			}
			
			if(arr[1] != string.Empty && arr[1] != null){
				if(SaveLoadManager.Instance.GetSolidierLevel(arr[1]) >= DataBase.Instance.mainmissionList[missname].count){
					isComplete2 = true;
				}
			}
			
			if(isComplete1 && isComplete2){
				return true;
			}
			break;
		}

		return false;
	}
	/// <summary>
	/// Scratch flags for the two-part goals buildupgrade2 and lab2, reset at each check.
	/// </summary>
	bool isComplete1 = false;
	bool isComplete2 = false;


	/// <summary>
	/// Plays the close sound, reports the closing to menuMng and hides the panel; QuickStart calls
	/// it after every jump.
	/// </summary>
	public void Close(){
		AudioManager.Instance.Play (72, false, "effect", 1);
		menuMng.ClosePopupWorldCheck (gameObject);
		gameObject.SetActive (false);
	}
}
