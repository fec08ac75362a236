/*
 * Turns a selected building's side-menu slots into action buttons, and opens the panels, popups
 * and scenes those buttons lead to. SetBuildInfo maps a short key to a method name and sprite for
 * one icon slot, and lights the slot's effect when an upgrade is available; the Open methods are
 * what the slots lead to. Most Open methods follow one pattern: check that the building exists and
 * is not under construction, create the panel from Resources once and call its StartInit, then set
 * the title, retarget the shared close button, activate the panel and call Init. They share the
 * fields str, arr, temp2, selectBuildingIndex and selectBuilding, so each call overwrites what the
 * previous one left there.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Runtime.InteropServices;

public partial class MenuManager : MonoBehaviour {
	//갱신 유아이
	public void SetBuildInfo(int _index, bool _life, string _funcName) {
		// While rematching, the whole refresh is skipped, and the slot's icon, effect and
		// selection label keep their current state.
		if(isRematching) return;
		CloseSidePopup();
		
		// The slot is shown or hidden first and its effect switched off. Only the blacksmith, lab,
		// upgrade and myzipupgrade cases below can turn the effect back on, so every other key
		// leaves it off.
		buildInfoIcon[_index].gameObject.SetActive(_life);
		buildInfoEffect[_index].enabled = false;
		
		label_selectui.gameObject.SetActive(false); //선택 해제
		
		if(_life) {
			// A key with no matching case leaves the icon visible but keeps whatever functionName
			// and sprite it had before. Several of these method names match methods below, such as
			// OpenDelete or OpenBuildUpgrade, so renaming one of those methods means changing its
			// string here too.
			switch(_funcName) {	//기능
				case "deleteanimal":
					buildInfoIcon[_index].functionName = "DeleteAnimal";
					buildInfoSprite[_index].spriteName = "icon_play";
					break;
				case "guild":
					buildInfoIcon[_index].functionName = "OpenGuild";
					buildInfoSprite[_index].spriteName = "icon_play";
					break;
				case "movie":
					buildInfoIcon[_index].functionName = "OpenMovie";
					buildInfoSprite[_index].spriteName = "icon_play";
					break;
				case "myzip":
					buildInfoIcon[_index].functionName = "OpenMyZip";
					buildInfoSprite[_index].spriteName = "icon_play";
				break;
				case "blacksmith":
					buildInfoIcon[_index].functionName = "OpenBlackSmith";
					buildInfoSprite[_index].spriteName = "icon_scroll";
					
					// GetBuildIndexs gives the built blacksmith indexes joined by '|', or an empty
					// string when there are none. For "2|5", arr[0] is "2" and that building's
					// level is checked. The split runs before the empty check, but arr is only
					// read inside it.
					str = SaveLoadManager.Instance.GetBuildIndexs("blacksmith");
				arr = str.Split('|');
				if(str != string.Empty) {
					UIEffectCheck_BlackSmith(SaveLoadManager.Instance.GetBuildingLevel("blacksmith", arr[0]), out checkLifeUpgrade, out checkLifePrice, out checkLifeGray);
					
					// The effect lights only when the check reports both that an upgrade exists
					// and that its price is covered; the gray flag is not used here.
					if(checkLifeUpgrade && checkLifePrice) buildInfoEffect[_index].enabled = true;
				}
				break;
				case "lab":
					buildInfoIcon[_index].functionName = "OpenLab";
					buildInfoSprite[_index].spriteName = "icon_lab";
					
					str = SaveLoadManager.Instance.GetBuildIndexs("lab");
				arr = str.Split('|');
				if(str != string.Empty) {
					// Works like the blacksmith case, but takes the level of the first lab and
					// passes it to the lab check.
					UIEffectCheck_Lab(SaveLoadManager.Instance.GetBuildingLevel("lab", arr[0]), out checkLifeUpgrade, out checkLifePrice, out checkLifeGray);
					
					if(checkLifeUpgrade && checkLifePrice) buildInfoEffect[_index].enabled = true;
				}
				break;
				case "goldstorage":
					buildInfoIcon[_index].functionName = "OpenGoldStorage";
					buildInfoSprite[_index].spriteName = "icon_info";
					break;
				case "itemstorage":
					buildInfoIcon[_index].functionName = "OpenItemStorage";
					buildInfoSprite[_index].spriteName = "icon_info";
					break;
				case "barracks":
					buildInfoIcon[_index].functionName = "OpenBarracks";
					buildInfoSprite[_index].spriteName = "icon_createsolidier";
					break;
				case "blackplace":
					buildInfoIcon[_index].functionName = "OpenDarkPlace";
					buildInfoSprite[_index].spriteName = "icon_skill";
					break;
				case "info":
					buildInfoIcon[_index].functionName = "OpenBuildInfomation";
					buildInfoSprite[_index].spriteName = "icon_info";
					break;
				case "decoinfo":
					buildInfoIcon[_index].functionName = "OpenBuildDecoInfomation";
					buildInfoSprite[_index].spriteName = "icon_info";
					break;
				case "decoallinfo":
					buildInfoIcon[_index].functionName = "OpenBuildDecoAllInfomation";
					buildInfoSprite[_index].spriteName = "icon_decoall";
					break;
				case "upgrade":
					buildInfoIcon[_index].functionName = "OpenBuildUpgrade";
					buildInfoSprite[_index].spriteName = "icon_upgrade";
					
					// The next level's stats are keyed as name_level, so a level-3 lab looks up
					// "lab_4". With no such key the effect stays off. Otherwise it lights when
					// that level's myziplevel requirement is at most the current myzip level, for
					// example a requirement of 4 with myzip level 5.
					if(DataBase.Instance.buildStatList.ContainsKey(selectBuilding.GetBuildName() + "_" + (selectBuilding.GetLevel() + 1))) {
						if(DataBase.Instance.buildStatList[selectBuilding.GetBuildName() + "_" + (selectBuilding.GetLevel() + 1)].myziplevel <= SaveLoadManager.Instance.GetMyzipLevel())
							buildInfoEffect[_index].enabled = true;
					}
					break;
				case "myzipupgrade":
					buildInfoIcon[_index].functionName = "OpenMyzipUpgrade";
					buildInfoSprite[_index].spriteName = "icon_upgrade";
					
					if(DataBase.Instance.buildStatList.ContainsKey(selectBuilding.GetBuildName() + "_" + (selectBuilding.GetLevel() + 1))) {
						// Uses the same lookup as upgrade, but compares the next level's
						// myziplevel with the player level instead of the myzip level.
						if(DataBase.Instance.buildStatList[selectBuilding.GetBuildName() + "_" + (selectBuilding.GetLevel() + 1)].myziplevel <= SaveLoadManager.Instance.GetPlayerLevel())
							buildInfoEffect[_index].enabled = true;
					}
					break;
				case "delete":
					buildInfoIcon[_index].functionName = "OpenDelete";
					buildInfoSprite[_index].spriteName = "icon_play";
					break;
				case "nowupgrade":
					buildInfoIcon[_index].functionName = "OpenNowUpgrade";
					buildInfoSprite[_index].spriteName = "icon_nowbuild";
					break;
				case "nowdelete":
					buildInfoIcon[_index].functionName = "OpenNowDelete";
					buildInfoSprite[_index].spriteName = "icon_nowbuild";
					break;
				case "disable":
					buildInfoIcon[_index].functionName = "OpenBuildDisable";
					buildInfoSprite[_index].spriteName = "icon_decoinven";
					break;
			}
		}
		else {
			// For a hidden slot, the sprite object is deactivated as well.
			buildInfoSprite[_index].gameObject.SetActive(false);	//아이콘
		}
	}
	
	void OpenBuildDisable() {
		// Starts the save manager's disable coroutine for the selected building's name and index,
		// with selectBuilding.RefreshDelete as its callback. selectBuilding must be set when this
		// runs.
		StartCoroutine(SaveLoadManager.Instance.DecoBuilding_Disable(selectBuilding.GetBuildName(), selectBuilding.GetIndex(), 0,
																			new SaveLoadManager.CallBack_Void(selectBuilding.RefreshDelete)));
	}
	
	//도감에서 집짓기.
	public void OpenNowUpgrade() {
		// Myzip, lab and blackplace each get their own init on the shared upgrade panel, and
		// everything else gets the generic Init. The true flag separates this path from
		// OpenBuildUpgrade and OpenMyzipUpgrade, which pass false.
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		if(selectBuilding.GetBuildName() == "myzip") {
			panel_upgrade.SetActive(true);
			panel_upgrade.GetComponent<BuildUpgrade>().MyzipInit(selectBuilding, true);
		}
		else if(selectBuilding.GetBuildName() == "lab") {
			panel_upgrade.SetActive(true);
			panel_upgrade.GetComponent<BuildUpgrade>().LabInit(selectBuilding, true);
		}
		else if(selectBuilding.GetBuildName() == "blackplace") {
			panel_upgrade.SetActive(true);
			panel_upgrade.GetComponent<BuildUpgrade>().PlaceInit(selectBuilding, true);
		}
		else {
			panel_upgrade.SetActive(true);
			panel_upgrade.GetComponent<BuildUpgrade>().Init(selectBuilding, true);
		}
	}
	void OpenNowDelete() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		// Both delete entry points enable worldCol before showing the panel. They differ only in
		// the flag given to DeleteInit: true here, false in OpenDelete.
		worldCol.SetActive(true);
		panel_upgrade.SetActive(true);
		panel_upgrade.GetComponent<BuildUpgrade>().DeleteInit(selectBuilding, true);
	}
	void OpenDelete() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		worldCol.SetActive(true);
		panel_upgrade.SetActive(true);
		panel_upgrade.GetComponent<BuildUpgrade>().DeleteInit(selectBuilding, false);
	}
	
	public void OpenPigRace(tk2dUIItem g) {
		// Casts a ray from the UI camera through the pointer and returns if any hit carries the UI
		// or DontTouch tag, so a tap that lands on overlaying interface does not open the mode.
		ray = uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] ray_hit = Physics.RaycastAll(ray);
		for(int i = 0; i < ray_hit.Length; i++) {
			if(ray_hit[i].collider.CompareTag("UI") || ray_hit[i].collider.CompareTag("DontTouch")) {
				return;
			}
		}
		
		//모드 해금.
		if(SaveLoadManager.Instance.GetPlayerLevel() < 15) {
			// Players below level 15 get text 569 with its XX placeholder replaced by "15".
			OpenPopupWindow(Language.Instance.GetText(569).Replace("XX", "15"));
			return;
		}
		
		// Stores the server time as seconds since midnight in the shared temp2; 10:00:00 gives
		// 36000.
		temp2 = (DataBase.Instance.serverTime.Hour * 3600) + (DataBase.Instance.serverTime.Minute * 60) + DataBase.Instance.serverTime.Second;
		
		// Unless the tutorial trigger data contains "|10|", entry is refused with text 691
		// whenever selectPigTime minus temp2 is under 300. With temp2 at 36000, a selectPigTime of
		// 36200 is refused, and so is any value below 36000, because the difference is then
		// negative.
		if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|10|") && selectPigTime - temp2 < 300) {
			OpenPopupWindow(Language.Instance.GetText(691));
			return;
		}
		// OpenPigRace repeats the level and time checks before loading the scene, so they also
		// hold when it is called directly.
		OpenPigRace();
	}
	public void OpenPigRaceUI() {
		//모드 해금.
		if(SaveLoadManager.Instance.GetPlayerLevel() < 15) {
			OpenPopupWindow(Language.Instance.GetText(569).Replace("XX", "15"));
			return;
		}
		
		temp2 = (DataBase.Instance.serverTime.Hour * 3600) + (DataBase.Instance.serverTime.Minute * 60) + DataBase.Instance.serverTime.Second;
		
		if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|10|") && selectPigTime - temp2 < 300) {
			OpenPopupWindow(Language.Instance.GetText(691));
			return;
		}
		// After passing the same checks, asks for confirmation with text 695. The popup is given
		// this object and the name RealOpenPigrace, which closes the popup and runs OpenPigRace.
		OpenPopupWindow(Language.Instance.GetText(695), gameObject, "RealOpenPigrace");
	}
	void RealOpenPigrace() {
		ClosePopupWindow(false);
		OpenPigRace();
	}
	
	public void OpenPigRace() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		//모드 해금.
		if(SaveLoadManager.Instance.GetPlayerLevel() < 15) {
			OpenPopupWindow(Language.Instance.GetText(569).Replace("XX", "15"));
			return;
		}
		
		temp2 = (DataBase.Instance.serverTime.Hour * 3600) + (DataBase.Instance.serverTime.Minute * 60) + DataBase.Instance.serverTime.Second;
		
		if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|10|") && selectPigTime - temp2 < 300) {
			OpenPopupWindow(Language.Instance.GetText(691));
			return;
		}
		
		// Reached only after both checks pass; leaves the current scene for PigRacing.
		SceneManager.Instance.LoadScene("PigRacing");
	}
	
	void OpenMyzipUpgrade() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		panel_upgrade.SetActive(true);
		// Uses the dedicated MyzipInit with false, the counterpart of the true that OpenNowUpgrade
		// passes for a myzip.
		panel_upgrade.GetComponent<BuildUpgrade>().MyzipInit(selectBuilding, false);
	}
	public bool OpenMyZip() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		
		// Returns true only when the panel opens. No myzip built (text 477) and a myzip under
		// construction (text 476) both return false. The index is the selected building's when
		// that building is a myzip, otherwise the first entry of the '|'-joined list.
		str = SaveLoadManager.Instance.GetBuildIndexs("myzip");
		if(str != string.Empty) {
			//자기가 선택한 빌딩이면 선택빌딩. 아니면 첫번째껄로.
			if(selectBuilding != null && selectBuilding.GetBuildName() == "myzip") {
				selectBuildingIndex = selectBuilding.GetIndex();
			}
			else selectBuildingIndex = str.Split('|')[0];
			
			//건설중?
			if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("myzip_" + selectBuildingIndex)) {
				OpenPopupWindow(Language.Instance.GetText(476));
				return false;
			}
			else {
				//위쪽 배경 켜기.
				panel_all.SetActive(true);
				
				// The panel is instantiated from Resources on first use only, with AddLoadingList
				// and DeleteLoadingList around the creation under a named key. StartInit runs once
				// here, while Init below runs on every open.
				if(panel_myzip == null) {
					DataBase.Instance.AddLoadingList("CREATE_PANEL_MYZIP", true);
					//생성.
					var _myzip = Instantiate(Resources.Load("UI_MENU/MYZIP")) as GameObject;
					// After parenting under allPanelBack, the local scale is reset to one, because
					// Unity keeps the world scale when the parent is changed this way.
					_myzip.transform.parent = allPanelBack.transform;
					_myzip.transform.localScale = Vector3.one;
					panel_myzip = _myzip;
					mng_myzip = panel_myzip.GetComponent<MyZip>();
					mng_myzip.StartInit(this);
					DataBase.Instance.DeleteLoadingList("CREATE_PANEL_MYZIP");
				}
				//타이틀 교체.
				SetBigTitle(Language.Instance.GetText(309));
				
				//닫기 교체;
				btn_all_close.target = panel_myzip;
				
				//마이짐으로 옮기기.
				panel_myzip.SetActive(true);
				// The shared close button was pointed at this panel before activation, so closing
				// now hides the myzip panel; Init refreshes it on every open.
				mng_myzip.Init();
				
				//옆 메뉴 지우기.
				CloseSidePopup();
				
				return true;
			}
		}
		else {
			OpenPopupWindow(Language.Instance.GetText(477));
		}
		return false;
	}
	
	//닫기에서 켜기 한번에.
	void OpenMyZip2() {
		// Follows the same rules as OpenMyZip, but first closes any open popup and big panel so it
		// can be launched from another window, and returns nothing.
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		
		str = SaveLoadManager.Instance.GetBuildIndexs("myzip");
		if(str != string.Empty) {
			//자기가 선택한 빌딩이면 선택빌딩. 아니면 첫번째껄로.
			if(selectBuilding != null && selectBuilding.GetBuildName() == "myzip") {
				selectBuildingIndex = selectBuilding.GetIndex();
			}
			else selectBuildingIndex = str.Split('|')[0];
			
			//건설중?
			if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("myzip_" + selectBuildingIndex)) {
				OpenPopupWindow(Language.Instance.GetText(476));
			}
			else {
				//팝업 지우기.
				ClosePopupWindow(false);
				CloseBigPanel(null);
				
				//위쪽 배경 켜기.
				panel_all.SetActive(true);
				
				if(panel_myzip == null) {
					DataBase.Instance.AddLoadingList("CREATE_PANEL_MYZIP", true);
					//생성.
					var _myzip = Instantiate(Resources.Load("UI_MENU/MYZIP")) as GameObject;
					_myzip.transform.parent = allPanelBack.transform;
					_myzip.transform.localScale = Vector3.one;
					
					panel_myzip = _myzip;
					mng_myzip = panel_myzip.GetComponent<MyZip>();
					mng_myzip.StartInit(this);
					DataBase.Instance.DeleteLoadingList("CREATE_PANEL_MYZIP");
				}
				//타이틀 교체.
				SetBigTitle(Language.Instance.GetText(309));
				
				//닫기 교체;
				btn_all_close.target = panel_myzip;
				
				//마이짐으로 옮기기.
				panel_myzip.SetActive(true);
				mng_myzip.Init();
				
				//옆 메뉴 지우기.
				CloseSidePopup();
			}
		}
		else {
			OpenPopupWindow(Language.Instance.GetText(477));
		}
	}
	void OpenChangeChar() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		
		// Opens the myzip panel by the same rules as OpenMyZip, but first hides whichever world
		// stage panels exist. Each one is null-checked because it may not have been created yet.
		str = SaveLoadManager.Instance.GetBuildIndexs("myzip");
		if(str != string.Empty) {
			//자기가 선택한 빌딩이면 선택빌딩. 아니면 첫번째껄로.
			if(selectBuilding != null && selectBuilding.GetBuildName() == "myzip") {
				selectBuildingIndex = selectBuilding.GetIndex();
			}
			else selectBuildingIndex = str.Split('|')[0];
			
			//건설중?
			if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("myzip_" + selectBuildingIndex)) {
				OpenPopupWindow(Language.Instance.GetText(476));
			}
			else {
				//월드 스테이지 있으면 제외.
				if(panel_stageinfo != null) panel_stageinfo.SetActive(false);
				if(panel_dailystage != null) panel_dailystage.SetActive(false);
				if(panel_infinityd != null) panel_infinityd.SetActive(false);
				
				//위쪽 배경 켜기.
				panel_all.SetActive(true);
				
				if(panel_myzip == null) {
					DataBase.Instance.AddLoadingList("CREATE_PANEL_MYZIP", true);
					//생성.
					var _myzip = Instantiate(Resources.Load("UI_MENU/MYZIP")) as GameObject;
					_myzip.transform.parent = allPanelBack.transform;
					_myzip.transform.localScale = Vector3.one;
					panel_myzip = _myzip;
					mng_myzip = panel_myzip.GetComponent<MyZip>();
					mng_myzip.StartInit(this);
					DataBase.Instance.DeleteLoadingList("CREATE_PANEL_MYZIP");
				}
				//타이틀 교체.
				SetBigTitle(Language.Instance.GetText(309));
				
				//닫기 교체;
				btn_all_close.target = panel_myzip;
				
				//마이짐으로 옮기기.
				panel_myzip.SetActive(true);
				mng_myzip.Init();
				
				//옆 메뉴 지우기.
				CloseSidePopup();
			}
		}
		else {
			OpenPopupWindow(Language.Instance.GetText(477));
		}
	}
	void OpenChangePotion() {
		// Opens the potion view first, then hides any existing stage panels and enables worldCol,
		// so the hiding happens after OpenPotion has run.
		OpenPotion();
		
		//월드 스테이지 있으면 제외.
		if(panel_stageinfo != null) panel_stageinfo.SetActive(false);
		if(panel_dailystage != null) panel_dailystage.SetActive(false);
		if(panel_infinityd != null) panel_infinityd.SetActive(false);
		
		worldCol.SetActive(true);
	}
	
	void OpenGoldCart() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		
		//위쪽 배경 켜기.
		panel_all.SetActive(true);
				
		// Created once like the other panels. The gold cart's Init is a coroutine, so it is
		// started here rather than called.
		if(panel_goldcart == null) {
			//생성.
			DataBase.Instance.AddLoadingList("CREATE_PANEL_GOLDCART", true);
			var _goldcart = Instantiate(Resources.Load("UI_MENU/GOLDCART")) as GameObject;
			_goldcart.transform.parent = allPanelBack.transform;
			_goldcart.transform.localScale = Vector3.one;
			panel_goldcart = _goldcart;
			mng_goldcart = panel_goldcart.GetComponent<GoldCart>();
			mng_goldcart.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_GOLDCART");
		}
		//타이틀 교체.
		SetBigTitle(Language.Instance.GetText(395));
		
		//닫기 교체;
		btn_all_close.target = panel_goldcart;
		
		//금광으로 옮기기.
		panel_goldcart.SetActive(true);
		StartCoroutine(mng_goldcart.Init());
	}
	
	void OpenEvent() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		
		
		// The event page gets no background, title or close-button change; the method only clears
		// the side menu, shows the page and calls Init.
		if(panel_event == null) {
			DataBase.Instance.AddLoadingList("CREATE_PANEL_EVENTPAGE", true);
			//생성.
			var _event = Instantiate(Resources.Load("UI_MENU/ATTEND")) as GameObject;
			_event.transform.parent = allPanelBack.transform;
			_event.transform.localScale = Vector3.one;
			panel_event = _event;
			mng_event = panel_event.GetComponent<EventPage>();
			mng_event.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_EVENTPAGE");
		}
		
		//옆 메뉴 지우기.
		CloseSidePopup();
			
		panel_event.SetActive(true);
		mng_event.Init();
	}
	void OpenNewEvent() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		
		// Unless the save data viewnewattend is exactly "1", the new-attendance button object is
		// hidden and nothing opens.
		if(SaveLoadManager.Instance.GetSaveData("viewnewattend") != "1") {
			obj_newattend.SetActive(false);
			return;
		}
		
		if(panel_newevent == null) {
			DataBase.Instance.AddLoadingList("CREATE_PANEL_NEWATTEND", true);
			//생성.
			var _event = Instantiate(Resources.Load("UI_MENU/ATTEND_NEWEVENT")) as GameObject;
			_event.transform.parent = allPanelBack.transform;
			_event.transform.localScale = Vector3.one;
			panel_newevent = _event;
			mng_newevent = panel_newevent.GetComponent<Attend_NewEvent>();
			mng_newevent.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_NEWATTEND");
		}
		
		//옆 메뉴 지우기.
		CloseSidePopup();
			
		panel_newevent.SetActive(true);
	}
	
	void OpenMovie() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		//옆 메뉴 지우기.
		CloseSidePopup();
			
		// panel_movie and mng_movie are used as already assigned, since nothing is created here,
		// and Init runs as a coroutine.
		panel_movie.SetActive(true);
		StartCoroutine(mng_movie.Init());
	}
	//무한던전
	public void OpenInfinity(tk2dUIItem g) {
		// Uses the same overlay guard as OpenPigRace(tk2dUIItem), returning on any UI or DontTouch
		// hit.
		ray = uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] ray_hit = Physics.RaycastAll(ray);
		for(int i = 0; i < ray_hit.Length; i++) {
			if(ray_hit[i].collider.CompareTag("UI") || ray_hit[i].collider.CompareTag("DontTouch")) {
				return;
			}
		}
		
		//모드 해금.
		if(SaveLoadManager.Instance.GetPlayerLevel() < 300) {
			// Players under the required level see text 569 and nothing opens.
			OpenPopupWindow(Language.Instance.GetText(569).Replace("XX", "20"));
			return;
		}
		
		// The parameterless overload has no level gate of its own, so other callers reach the
		// panel without it.
		OpenInfinity();
	}
	
	public void OpenInfinity() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		//위쪽 배경 켜기.
		panel_all.SetActive(true);
				
		if(panel_infinityd == null) {
			DataBase.Instance.AddLoadingList("CREATE_PANEL_INFINITY", true);
			//생성.
			var _goldcart = Instantiate(Resources.Load("UI_MENU/INFINITY")) as GameObject;
			_goldcart.transform.parent = allPanelBack.transform;
			_goldcart.transform.localScale = Vector3.one;
			panel_infinityd = _goldcart;
			mng_infinityd = panel_infinityd.GetComponent<InfinityD>();
			mng_infinityd.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_INFINITY");
		}
		
		//닫기 교체;
		btn_all_close.target = panel_infinityd;
		SetBigTitle(Language.Instance.GetText(727));
		
		panel_infinityd.SetActive(true);
		mng_infinityd.Init();
	}
	
	//월드배틀
	void OpenWorldBattle() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		// Closes any popup and big panel before opening the ranking panel. This panel gets no
		// title, background or close-button retarget.
		ClosePopupWindow(false);
		CloseBigPanel(null);
		
		if(panel_wbranking == null) {
			DataBase.Instance.AddLoadingList("CREATE_PANEL_WBRANKING", true);
			//생성.
			var _event = Instantiate(Resources.Load("UI_MENU/WORLDBATTLE")) as GameObject;
			_event.transform.parent = allPanelBack.transform;
			_event.transform.localScale = Vector3.one;
			panel_wbranking = _event;
			mng_wbranking = panel_wbranking.GetComponent<WorldBattleRanking>();
			mng_wbranking.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_WBRANKING");
		}
		
		//옆 메뉴 지우기.
		CloseSidePopup();
		
		panel_wbranking.SetActive(true);
		mng_wbranking.Init();
	}
	
	//시즌상점.
	public void OpenSeasonShop() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		//위쪽 배경 켜기.
		panel_all.SetActive(true);
				
		if(panel_seasonshop == null) {
			DataBase.Instance.AddLoadingList("CREATE_PANEL_SEASONSHOP", true);
			//생성.
			var _goldcart = Instantiate(Resources.Load("UI_MENU/SEASONSHOP")) as GameObject;
			_goldcart.transform.parent = allPanelBack.transform;
			_goldcart.transform.localScale = Vector3.one;
			panel_seasonshop = _goldcart;
			mng_seasonshop = panel_seasonshop.GetComponent<SeasonShop>();
			mng_seasonshop.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_SEASONSHOP");
		}
		
		//닫기 교체;
		btn_all_close.target = panel_seasonshop;
		// The close button and title text 897 are set before activation, in the same order as the
		// infinity panel.
		SetBigTitle(Language.Instance.GetText(897));
		
		panel_seasonshop.SetActive(true);
		mng_seasonshop.Init();
		
	}
	
	void OpenStateBoard() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		// Clears the popup, big panel and side menu first, then shows the state board, whose Init
		// is started as a coroutine.
		ClosePopupWindow(false);
		CloseBigPanel(null);
		//옆 메뉴 지우기.
		CloseSidePopup();
		if(panel_stateboard == null) {
			//생성.
			DataBase.Instance.AddLoadingList("CREATE_PANEL_STATE", true);
			var _event = Instantiate(Resources.Load("UI_MENU/STATEBOARD")) as GameObject;
			_event.transform.parent = allPanelBack.transform;
			_event.transform.localScale = Vector3.one;
			panel_stateboard = _event;
			mng_stateboard = panel_stateboard.GetComponent<StateBoard>();
			mng_stateboard.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_STATE");
		}
		
		panel_stateboard.SetActive(true);
		StartCoroutine(mng_stateboard.Init());
	}
	
	public bool OpenDarkPlace() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		
		// Uses the same selection rule as OpenMyZip and returns true only when the panel opens. It
		// shows text 382 when no blackplace exists and 476 while the chosen one is under
		// construction.
		str = SaveLoadManager.Instance.GetBuildIndexs("blackplace");
		if(str != string.Empty) {
			//자기가 선택한 빌딩이면 선택빌딩. 아니면 첫번째껄로.
			if(selectBuilding != null && selectBuilding.GetBuildName() == "blackplace") {
				selectBuildingIndex = selectBuilding.GetIndex();
			}
			else selectBuildingIndex = str.Split('|')[0];
			
			//건설중?
			if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("blackplace_" + selectBuildingIndex)) {
				OpenPopupWindow(Language.Instance.GetText(476));
			}
			else {
				//생성.
				if(panel_blackplace == null) {
					DataBase.Instance.AddLoadingList("CREATE_PANEL_BLACKPLACE", true);
					//생성.
					var _lab = Instantiate(Resources.Load("UI_MENU/BLACKPLACE")) as GameObject;
					_lab.transform.parent = allPanelBack.transform;
					_lab.transform.localScale = Vector3.one;
					panel_blackplace = _lab;
					mng_blackplace = panel_blackplace.GetComponent<BlackPlace>();
					mng_blackplace.StartInit(this);
					DataBase.Instance.DeleteLoadingList("CREATE_PANEL_BLACKPLACE");
				}
				//위쪽 배경 켜기.
				panel_all.SetActive(true);
				
				//타이틀 교체.
				SetBigTitle(Language.Instance.GetText(310));
				
				//닫기 교체;
				btn_all_close.target = panel_blackplace;
				
				//창 켜기.
				panel_blackplace.SetActive(true);
				// The panel receives both the chosen index and that building's saved level.
				mng_blackplace.Init(selectBuildingIndex, SaveLoadManager.Instance.GetBuildingLevel("blackplace", selectBuildingIndex));
				return true;
			}
		}
		else {
			OpenPopupWindow(Language.Instance.GetText(382));
		}
		return false;
	}
	
	public bool OpenBlackSmith() {
		// Plays no sound itself; OpenBlackSmith2 adds the sound and the popup close. Returns true
		// only when the panel opens, and text 475 means none is built.
		str = SaveLoadManager.Instance.GetBuildIndexs("blacksmith");
		if(str != string.Empty) {
			//현재 선택빌딩. 현재 선택 빌딩이 스미스면 선택빌딩. 아니면 첫번째껄로.
			if(selectBuilding != null && selectBuilding.GetBuildName() == "blacksmith") {
				selectBuildingIndex = selectBuilding.GetIndex();
			}
			else selectBuildingIndex = str.Split('|')[0];
			
			//건설중?
			if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("blacksmith_" + selectBuildingIndex)) {
				OpenPopupWindow(Language.Instance.GetText(476));
			}
			else {
				//팝업 지우기.
				ClosePopupWindow(false);
				
				// Here the popup and big panel are closed before the smithy is created or shown;
				// OpenLab and OpenDarkPlace do not close them.
				CloseBigPanel(null);
				
				//생성.
				if(panel_blacksmith == null) {
					DataBase.Instance.AddLoadingList("CREATE_PANEL_BLACKSMITH", true);
					//생성.
					var _smith = Instantiate(Resources.Load("UI_MENU/BLACKSMITH")) as GameObject;
					_smith.transform.parent = allPanelBack.transform;
					_smith.transform.localScale = Vector3.one;
					panel_blacksmith = _smith;
					mng_blacksmith = panel_blacksmith.GetComponent<BlackSmith>();
					mng_blacksmith.StartInit(this);
					DataBase.Instance.DeleteLoadingList("CREATE_PANEL_BLACKSMITH");
				}
				//위쪽 배경 켜기.
				panel_all.SetActive(true);
				//타이틀 교체.
				SetBigTitle(Language.Instance.GetText(311));
				
				//닫기 교체;
				btn_all_close.target = panel_blacksmith;
				
				//창 켜기.
				panel_blacksmith.SetActive(true);
				// Init receives only the chosen index, not the building's level.
				mng_blacksmith.Init(selectBuildingIndex);
				return true;
			}
		}
		else {
			OpenPopupWindow(Language.Instance.GetText(475));
		}
		return false;
	}
	public void OpenBlackSmith2() {
		ClosePopupWindow(false);
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		OpenBlackSmith();
	}
	
	public bool OpenLab() {
		// Returns true only when the lab panel opens. Text 478 means no lab exists, and 476 means
		// the chosen lab is under construction.
		str = SaveLoadManager.Instance.GetBuildIndexs("lab");
		if(str != string.Empty) {
			//현재 선택빌딩. 현재 선택 빌딩이 랩이면 선택빌딩. 아니면 첫번째껄로.
			if(selectBuilding != null && selectBuilding.GetBuildName() == "lab") {
				selectBuildingIndex = selectBuilding.GetIndex();
			}
			else selectBuildingIndex = str.Split('|')[0];
			
			//건설중?
			if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey("lab_" + selectBuildingIndex)) {
				OpenPopupWindow(Language.Instance.GetText(476));
			}
			else {
				//위쪽 배경 켜기.
				panel_all.SetActive(true);
				//타이틀 교체.
				SetBigTitle(Language.Instance.GetText(312));
				
				//생성.
				if(panel_lab == null) {
					DataBase.Instance.AddLoadingList("CREATE_PANEL_LAB", true);
					//생성.
					var _lab = Instantiate(Resources.Load("UI_MENU/LAB")) as GameObject;
					_lab.transform.parent = allPanelBack.transform;
					_lab.transform.localScale = Vector3.one;
					panel_lab = _lab;
					mng_lab = panel_lab.GetComponent<Lab>();
					mng_lab.StartInit(this);
					DataBase.Instance.DeleteLoadingList("CREATE_PANEL_LAB");
				}
				//닫기 교체;
				btn_all_close.target = panel_lab;
				
				//창 켜기.
				panel_lab.SetActive(true);
				// The lab's Init receives the saved level of the chosen lab, not its index.
				mng_lab.Init(SaveLoadManager.Instance.GetBuildingLevel("lab", selectBuildingIndex));
				return true;
			}
		}
		else {
			OpenPopupWindow(Language.Instance.GetText(478));
		}
		return false;
	}
	
	
	
	//선택.
	public void OpenBuildUpgrade() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		// Sends lab and blackplace to their own upgrade init and everything else, myzip included,
		// to the generic Init, always with false.
		if(selectBuilding.GetBuildName() == "lab") {
			panel_upgrade.SetActive(true);
			panel_upgrade.GetComponent<BuildUpgrade>().LabInit(selectBuilding, false);
		}
		else if(selectBuilding.GetBuildName() == "blackplace") {
			panel_upgrade.SetActive(true);
			panel_upgrade.GetComponent<BuildUpgrade>().PlaceInit(selectBuilding, false);
		}
		else {
			panel_upgrade.SetActive(true);
			panel_upgrade.GetComponent<BuildUpgrade>().Init(selectBuilding, false);
		}
	}
	
	
	void OpenBuildInfomation() {
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		panel_upgrade.SetActive(true);
		// Opens the shared upgrade panel through InfoInit with the selected building's name, index
		// and level, so selectBuilding must not be null.
		panel_upgrade.GetComponent<BuildUpgrade>().InfoInit(selectBuilding.GetBuildName(), selectBuilding.GetIndex(), selectBuilding.GetLevel());
	}
}
