/*
 * Drives the menu's once-a-second countdowns, all measured against DataBase.Instance.serverTime:
 * the gold cart and seasonal cart timers, the pig race timer with its one-shot warnings, and the
 * barracks, blacksmith and lab work queues. Each cart and the pig race pair a first-check method,
 * which reads saved times and shows or hides the object, with a coroutine that redraws the label.
 * The production methods compare seconds elapsed since a saved start time with a table-driven
 * duration. When that duration has passed, they hand the finished work to SaveLoadManager
 * coroutines. Counters such as totalSec, hour, min, sec, temp2 and tempTime are shared fields, and
 * each method overwrites them.
 */
using UnityEngine;
using System.Collections;
using System;

public partial class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Decides from the saved cart_starttime and cart_endtime whether the gold cart is still
	/// running. An empty saved start time, or a server time past the end, counts as finished and
	/// hides the cart object. It must run before GoldTimeCheck, which reads cartendtime and loops
	/// only while isFinishCart is false.
	/// </summary>
	void GoldFirstCheck()
	{
		isFinishCart = true;
		isCarting = false;

		if(SaveLoadManager.Instance.GetSaveData("cart_starttime") == string.Empty)
		{
			isFinishCart = true;
		}else{
			// Both values are parsed only when a start time was saved; DateTime.Parse throws
			// FormatException if the saved text is not a date.
			cartstarttime = DateTime.Parse( SaveLoadManager.Instance.GetSaveData("cart_starttime") );
			cartendtime = DateTime.Parse( SaveLoadManager.Instance.GetSaveData("cart_endtime") );

			if(DateTime.Compare(DataBase.Instance.serverTime, cartendtime) > 0)
			{
				//남은 시간이 종료 시간보다 진행 시간이 크면
				isFinishCart = true;
			}else{
				isFinishCart = false;
			}
			
		}

		if(isFinishCart)
		{
			obj_goldcart.SetActive(false);
		}else{
			obj_goldcart.SetActive(true);
		}
	}

	/// <summary>
	/// Once a second, redraws the gold cart's remaining time, or hides the cart once the server
	/// time passes cartendtime; only isFinishCart ends the loop, and hiding the cart does not.
	/// </summary>
	IEnumerator GoldTimeCheck()
	{
		
		while(!isFinishCart)
		{
			if(DateTime.Compare(DataBase.Instance.serverTime, cartendtime) > 0)
			{
				//남은 시간이 종료 시간보다 진행 시간이 크면
				obj_goldcart.SetActive(false);
			}else{
				temp2 = DataBase.Instance.serverTime.Hour*3600 + DataBase.Instance.serverTime.Minute*60 + DataBase.Instance.serverTime.Second;

				// Seconds left until the end. For example, 3725 gives hour 1, min 2, sec 5 and the
				// label 01:02:05, while 125 gives hour 0 and the shorter label 02:05.
				totalSec = (int)(cartendtime - DataBase.Instance.serverTime).TotalSeconds;

				// Guards against a negative remainder, which would otherwise put negative digits
				// on the label.
				if(totalSec<0){ totalSec = 0; }
				hour = Mathf.FloorToInt(totalSec / 3600);
				min = Mathf.FloorToInt(totalSec % 3600 / 60);
				sec = Mathf.FloorToInt(totalSec % 60);

				
				if(hour==0){
					label_goldcart.text = string.Format("{0:00}:{1:00}",min,sec);
				}else{
					label_goldcart.text = string.Format("{0:00}:{1:00}:{2:00}",hour,min,sec);
				}
			}
			
			label_goldcart.MakePixelPerfect();
			yield return new WaitForSeconds(1.0f);
		}
	}

	//시즌카트

	void SeasonCartFirstCheck()
	{
		// Shows the seasonal cart while SaveLoadManager reports the redsocks_shop event as
		// running, and stores its start and end times for SeasonCartTimeCheck. When gameEventList
		// has no such key, the flag stays false and the cart object is shown.
		isFinishSeasonCart = false;
		isCarting = false;

		if(DataBase.Instance.gameEventList.ContainsKey("redsocks_shop"))
		{
			seasonstarttime = DataBase.Instance.gameEventList["redsocks_shop"].starttime;
			seasontendtime = DataBase.Instance.gameEventList["redsocks_shop"].endtime;

			if(!SaveLoadManager.Instance.isIngEvent("redsocks_shop")){ isFinishSeasonCart = true; }else{ isFinishSeasonCart = false; }
		}

		if(isFinishSeasonCart)
		{
			obj_seasoncart.SetActive(false);
		}else{
			obj_seasoncart.SetActive(true);
		}
	}

	/// <summary>
	/// Once a second, redraws the time left until seasontendtime with the same hour/minute/second
	/// split as the gold cart. It hides the cart once the event is no longer running; only
	/// isFinishSeasonCart ends the loop.
	/// </summary>
	IEnumerator SeasonCartTimeCheck()
	{
		while(!isFinishSeasonCart)
		{
			if(!SaveLoadManager.Instance.isIngEvent("redsocks_shop"))
			{
				obj_seasoncart.SetActive(false);
			}else{

				totalSec = (int)(seasontendtime - DataBase.Instance.serverTime).TotalSeconds;
				
				if(totalSec<0){ totalSec = 0; }
				hour = Mathf.FloorToInt(totalSec / 3600);
				min = Mathf.FloorToInt(totalSec % 3600 / 60);
				sec = Mathf.FloorToInt(totalSec % 60);

				
				if(hour==0){
					label_seasoncart.text = string.Format("{0:00}:{1:00}",min,sec);
				}else{
					label_seasoncart.text = string.Format("{0:00}:{1:00}:{2:00}",hour,min,sec);
				}
			}

			label_seasoncart.MakePixelPerfect();
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Clears the six one-shot warning flags and loads the next race time from
	/// SaveLoadManager.pigTime. Times are compared as seconds since midnight, ignoring the date. A
	/// saved 14:30:00 is 52200; with the server at 14:20:00 (51600) it becomes selectPigTime, 600
	/// seconds ahead. With no saved time, or one already passed, the label shows the waiting text
	/// and ResetPigraceInfo starts.
	/// </summary>
	void PigraceFirstCheck()
	{
		pigrace_check_180 = false;
		pigrace_check_300 = false;
		pigrace_check_420 = false;
		pigrace_check_600 = false;
		pigrace_check_900 = false;
		pigrace_check_1200 = false;

		//키값이없으면
		if(SaveLoadManager.Instance.pigTime == string.Empty)
		{
			//피범벅 인재선발대 예정
			label_pigrace.text = Language.Instance.GetText(504);//Talent scout Ready Soon
			StartCoroutine("ResetPigraceInfo");
		}else{
			//있으면 시간 체크해서 분 초로 변경해줌.
			tempPigTime = DateTime.Parse(SaveLoadManager.Instance.pigTime);
			temp1 = tempPigTime.Hour*3600 + tempPigTime.Minute*60 + tempPigTime.Second;
			temp2 = DataBase.Instance.serverTime.Hour*3600 + DataBase.Instance.serverTime.Minute*60 + DataBase.Instance.serverTime.Second;

			if(temp1 > temp2)
			{
				// On the other branches selectPigTime keeps its old value, so CheckPigTime still
				// sees it as passed and calls back here every second.
				selectPigTime = temp1;
			}else{
				label_pigrace.text = Language.Instance.GetText(504);//Talent scout Ready Soon

				//45분이 지났다면 유효시간 지난거니까 인재선발 초기화.
				StartCoroutine("ResetPigraceInfo");
			}
		}

		label_pigrace.MakePixelPerfect();
	}

	IEnumerator ResetPigraceInfo()
	{
		// Requests fresh pig race data only when 60 seconds have passed since the last request and
		// tutorialtrigger contains the |10| marker. PigraceFirstCheck may start this every second
		// while the race time is past, so this gap throttles the requests; beforeResetTime is
		// updated only after the request coroutine finishes.
		if(DataBase.Instance.serverTime.CompareTo(beforeResetTime.AddSeconds(60.0)) > 0 && SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|10|"))
		{
			yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_PigRaceInfo());
			beforeResetTime = DataBase.Instance.serverTime;
		}
	}

	/// <summary>
	/// Loops every second without end. It reloads the race time once it has passed, and shows each
	/// warning once when exactly 1200, 900, 600, 420, 300 or 180 seconds remain. It then redraws
	/// the countdown through PigAddCheck.
	/// </summary>
	IEnumerator CheckPigTime()
	{
		while(true)
		{
			temp2 = DataBase.Instance.serverTime.Hour*3600 + DataBase.Instance.serverTime.Minute*60 + DataBase.Instance.serverTime.Second;

			if(selectPigTime < temp2)
			{
				PigraceFirstCheck();
			}

			// Warnings appear only while the pig race button is active; each flag stops its
			// warning from repeating until PigraceFirstCheck clears it.
			if(btn_pigrace.activeSelf)
			{
				if(selectPigTime - temp2 == 180 && !pigrace_check_180)
				{
					pigrace_check_180 = true;
					label_alert_pigrace.gameObject.SetActive(true);
					alert_pigrace.SetActive(true);
					label_alert_pigrace.text = Language.Instance.GetText(396);
					// Every alert hides itself after five seconds through PigAlertClose.
					Invoke("PigAlertClose", 5.0f);
				}

				if(selectPigTime - temp2 == 300 && !pigrace_check_300)
				{
					pigrace_check_300 = true;
					label_alert_pigrace.gameObject.SetActive(true);
					alert_pigrace.SetActive(true);
					label_alert_pigrace.text = Language.Instance.GetText(397);
					Invoke("PigAlertClose", 5.0f);
				}

				if(selectPigTime - temp2 == 420 && !pigrace_check_420)
				{
					pigrace_check_420 = true;
					label_alert_pigrace.gameObject.SetActive(true);
					alert_pigrace.SetActive(true);
					label_alert_pigrace.text = Language.Instance.GetText(398);
					Invoke("PigAlertClose", 5.0f);
				}

				if(selectPigTime - temp2 == 600 && !pigrace_check_600)
				{
					pigrace_check_600 = true;
					label_alert_pigrace.gameObject.SetActive(true);
					alert_pigrace.SetActive(true);
					label_alert_pigrace.text = Language.Instance.GetText(399);
					Invoke("PigAlertClose", 5.0f);
				}

				if(selectPigTime - temp2 == 900 && !pigrace_check_900)
				{
					pigrace_check_900 = true;
					label_alert_pigrace.gameObject.SetActive(true);
					alert_pigrace.SetActive(true);
					label_alert_pigrace.text = Language.Instance.GetText(400);
					Invoke("PigAlertClose", 5.0f);
				}

				if(selectPigTime - temp2 == 1200 && !pigrace_check_1200)
				{
					pigrace_check_1200 = true;
					label_alert_pigrace.gameObject.SetActive(true);
					alert_pigrace.SetActive(true);
					label_alert_pigrace.text = Language.Instance.GetText(401);
					Invoke("PigAlertClose", 5.0f);
				}
			}

			PigAddCheck();
			yield return new WaitForSeconds(1.0f);
		}
	}

	void PigAlertClose()
	{
		label_alert_pigrace.gameObject.SetActive(false);
		alert_pigrace.SetActive(false);
	}

	/// <summary>
	/// Shows the race countdown as minutes and seconds only, so hours fold into minutes: 754
	/// seconds left shows 12:34, and 3725 shows 62:05. A passed time or an empty pigTime replaces
	/// the countdown with the waiting text.
	/// </summary>
	void PigAddCheck()
	{
		temp2 = DataBase.Instance.serverTime.Hour*3600 + DataBase.Instance.serverTime.Minute*60 + DataBase.Instance.serverTime.Second;

		totalSec = selectPigTime - temp2;
		if(totalSec<0){ totalSec = 0; }
		min = Mathf.FloorToInt(totalSec / 60);
		sec = Mathf.FloorToInt(totalSec % 60);

		label_pigrace.text = string.Format("{0:00}:{1:00}",min,sec);

		//시간 초과했거나 pigTime이 없을라치면 
		if(selectPigTime < temp2 || SaveLoadManager.Instance.pigTime == string.Empty)
		{
			label_pigrace.text = Language.Instance.GetText(504);//Talent scout Ready Soon
		}
	}

	/// <summary>
	/// Advances barracks production. For each barracks index with a saved start time, only the
	/// first queued entry of that building drives its gauge and can finish. When elapsed seconds
	/// exceed the build time, one soldier is added and the entry's count drops by one. Skipped
	/// during the tutorial.
	/// </summary>
	void BarrackCountDown()
	{
		if(isTutoing){
			return;
		}
		//barracks code : SaveLoadManager.Instance.GetBuildIndexs("barracks"), "|" 구분자로 추가해서 넣어줌. ex) 0101|0201
		barIndexs = SaveLoadManager.Instance.GetBuildIndexs("barracks").Split(new char[]{'|'});

		barrackFirst = false;

		for(int i=0; i<barIndexs.Length; i++)
		{
			if(SaveLoadManager.Instance.makeStartTimeList.ContainsKey(barIndexs[i]))
			{
				barrackFirst = false;
				for(int j=0; j<SaveLoadManager.Instance.barrackWaitList.Count; j++)
				{
					tempBarracks = SaveLoadManager.Instance.barrackWaitList[j];

					//해당 되는 건물 널일이야?
					if(tempBarracks.buildindex == (barIndexs[i]))
					{
						// Build time is keyed by unit name and current level. A guild skill
						// removes its fraction: 100 seconds with a value of 0.2 becomes 80. An
						// active speed potion of 0.1 then cuts that to 72, and each cut is
						// truncated to an int.
						tempTime = DataBase.Instance.solidierStatList[tempBarracks.itemname+"_"+SaveLoadManager.Instance.GetSolidierLevel(tempBarracks.itemname)].bartime;
						if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("solidiercreatedown"))			//길드 스킬 생산시간 감소
						{
							tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("solidiercreatedown"));
						}

						if(SaveLoadManager.Instance.IsPotingIng("potionaddspeed"))		//버프 포션 추가 하기 감솔
						{
							tempTime -= (int)(tempTime * DataBase.Instance.shop_potionList["addspeed"].value);
						}

						// makeStartTimeList holds one start time per building, shared by that
						// building's whole queue.
						totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.makeStartTimeList[barIndexs[i]])).TotalSeconds;

						// barrackFirst limits progress to the first matching entry in the wait
						// list; later entries for the same building wait until that one is
						// removed.
						if(!barrackFirst)
						{
							barrackFirst = true;
							tempBuilding2 = GetFindBuildingObj(barIndexs[i]);
							if(tempBuilding2 != null)
							{
								tempBuilding2.SetCreateGuage(totalSec, tempTime);
							}

							if(totalSec > tempTime)
							{
								// The start time moves forward by one build time, not to now: 130
								// seconds elapsed on a 100-second unit leaves 30 seconds already
								// counted toward the next unit.
								SaveLoadManager.Instance.makeStartTimeList[tempBarracks.buildindex] = DateTime.Parse(SaveLoadManager.Instance.makeStartTimeList[tempBarracks.buildindex]).AddSeconds(tempTime).ToString();

								tempBarracks.count--;
								// The changed copy is written back into the list so the lower
								// count persists.
								SaveLoadManager.Instance.barrackWaitList[j] = tempBarracks;

								//여기다 UIBasicInfos.cs 에랑 같은 기능

								SaveLoadManager.Instance.AddSolidierCount(tempBarracks.itemname, 1);

								if(tempBarracks.count <= 0)
								{
									SaveLoadManager.Instance.barrackWaitList.RemoveAt(j);
									// RemoveAt shifts later entries down one place, so j steps
									// back to avoid skipping the entry that moved into this slot.
									j--;	//자신모르게 요주ㅣ갑 바뀜으로해서 한개씩뛰어삼 그러니 1개빼는걸~~
								}

								tempBuildingScript = GetFindBuildingObj(tempBarracks.buildindex);
								if(tempBuildingScript != null)
								{
									tempBuildingScript.BarracksSet();
								}
								RefreshSupply();

								index = 0;

								mng_stageinfo.SetMe();

								if(mng_barrack) mng_barrack.RefreshAddCount();
							}
						}
					}
				}
			}
		}	
	}

	/// <summary>
	/// Handles blacksmith scroll production the same way, then the blacksmith research. The first
	/// queued scroll per building sets the gauge; once its time passes, SetScrollCount starts with
	/// FinishCountDown as its callback. The inner loop stops after that first match. Skipped during
	/// the tutorial.
	/// </summary>
	void ScrollCountDown()
	{
		if(isTutoing){
			return;
		}
		//barracks code : SaveLoadManager.Instance.GetBuildIndexs("blacksmith"), "|" 구분자로 추가해서 넣어줌. ex) 0201|3501
		barIndexs = SaveLoadManager.Instance.GetBuildIndexs("blacksmith").Split(new char[]{'|'});

		scrollFirst = false;
		
		for(int i=0; i<barIndexs.Length; i++)
		{
			if(SaveLoadManager.Instance.makeStartTimeList.ContainsKey(barIndexs[i]))
			{
				scrollFirst = false;

				for(int j=0; j<SaveLoadManager.Instance.scrollWaitList.Count; j++)
				{
					tempBarracks = SaveLoadManager.Instance.scrollWaitList[j];

					//해당 되는 건물 널일이야?
					if(tempBarracks.buildindex == (barIndexs[i]))
					{
						tempTime = DataBase.Instance.scrollStatList[tempBarracks.itemname+"_"+SaveLoadManager.Instance.GetScrollLevel(tempBarracks.itemname)].smithtime;
						
						if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("scrollcreatedown"))			//길드 스킬 생산시간 감소
						{
							tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("scrollcreatedown"));
						}

						totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.makeStartTimeList[barIndexs[i]])).TotalSeconds;

						if(!scrollFirst)
						{
							scrollFirst = true;
							if(building_smith){
								building_smith.SetCreateGuage(totalSec, tempTime);
							}
						}
						
						if(totalSec > tempTime)
						{
							SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetScrollCount(barIndexs[i], tempBarracks.itemname, SaveLoadManager.Instance.GetScrollLevel(tempBarracks.itemname), FinishCountDown));
						}

						break;
					}
				}
			}
		}

		//연구소에 처리 중인 내용이 있다
		if(SaveLoadManager.Instance.nowSmithLabName != string.Empty)
		{
			tempName = SaveLoadManager.Instance.nowSmithLabName;
			// Research time is read for the next level, the current scroll level plus one.
			tempTime = DataBase.Instance.scrollStatList[tempName+"_"+(SaveLoadManager.Instance.GetScrollLevel(tempName) + 1)].labtime;

			totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.smithLabTime)).TotalSeconds;

			if(totalSec > tempTime)
			{
				if(panel_blacksmith)
				{
					// int.Parse needs GetBuildIndexs("blacksmith") to hold a single numeric index
					// and throws on a '|'-joined list. The panel's FinishScroll callback is passed
					// only when panel_blacksmith is set.
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.FinishSmithLabUpgrade(int.Parse(SaveLoadManager.Instance.GetBuildIndexs("blacksmith")), mng_blacksmith.FinishScroll));
				}else{
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.FinishSmithLabUpgrade(int.Parse(SaveLoadManager.Instance.GetBuildIndexs("blacksmith")), null));
				}
			}

			// The research gauge is shown only when no scrolls are queued, so the scroll gauge
			// above takes priority.
			if(building_smith && SaveLoadManager.Instance.scrollWaitList.Count == 0){
				building_smith.SetCreateGuage(totalSec, tempTime);
			}
		}
	}

	//finish animation
	public void FinishCountDown(string buildname)
	{
		// Completion callback from SetScrollCount. For blacksmith it rebuilds the smith building,
		// plays its finish animation and, if the blacksmith panel is open, refreshes the wait
		// list; any other name does nothing.
		switch(buildname)
		{
		case "blacksmith":
			if(building_smith)
			{
				building_smith.BlackSmithSet();
				building_smith.StartCoroutine("FinishAnimation2");
			}
			if(panel_blacksmith && panel_blacksmith.activeSelf)
			{
				mng_blacksmith.WaitListInit();
			}

			break;
		}
	}

	/// <summary>
	/// Checks the single running lab upgrade, chosen by nowLabKind as char, pet or solidier. Each
	/// branch reads the next level's duration and measures elapsed time from labTime. Once the
	/// duration is exceeded, it starts FinishLabUpgrade with the lab panel's matching callback, or
	/// null when panel_lab is unset; the lab gauge then shows the same two values.
	/// </summary>
	void LabCountDown()
	{
		switch(SaveLoadManager.Instance.nowLabKind)
		{
		case "char":
			tempTime = DataBase.Instance.charStatList[SaveLoadManager.Instance.nowLabName+"_"+(SaveLoadManager.Instance.GetCharLevel(SaveLoadManager.Instance.nowLabName) + 1)].time;
			
			totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;

			if(totalSec > tempTime)
			{
				if(panel_lab)
				{
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.FinishLabUpgrade(int.Parse(SaveLoadManager.Instance.GetBuildIndexs("lab")), mng_lab.FinishChar));
				}else{
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.FinishLabUpgrade(int.Parse(SaveLoadManager.Instance.GetBuildIndexs("lab")), null));
				}
			}
			break;

		case "pet":
			tempCode = SaveLoadManager.Instance.nowLabName;
			// Pet stats are keyed by type and grade joined together, then an underscore and the
			// next level.
			tempName = SaveLoadManager.Instance.GetPetType(tempCode) + SaveLoadManager.Instance.GetPetGrade(tempCode);
			tempTime = DataBase.Instance.petStatList[tempName+"_"+(SaveLoadManager.Instance.GetPetLevel(tempCode)+1)].time;
			
			totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;

			if(totalSec > tempTime)
			{
				if(panel_lab)
				{
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.FinishLabUpgrade(int.Parse(SaveLoadManager.Instance.GetBuildIndexs("lab")), mng_lab.FinishPet));
				}else{
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.FinishLabUpgrade(int.Parse(SaveLoadManager.Instance.GetBuildIndexs("lab")), null));
				}
			}
			break;

		case "solidier":
			tempName = SaveLoadManager.Instance.nowLabName;
			tempTime = DataBase.Instance.solidierStatList[tempName+"_"+(SaveLoadManager.Instance.GetSolidierLevel(tempName) + 1)].labtime;
			
			totalSec = (int)(DataBase.Instance.serverTime - DateTime.Parse(SaveLoadManager.Instance.labTime)).TotalSeconds;

			if(totalSec > tempTime)
			{
				if(panel_lab)
				{
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.FinishLabUpgrade(int.Parse(SaveLoadManager.Instance.GetBuildIndexs("lab")), mng_lab.FinishSolidier));
				}else{
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.FinishLabUpgrade(int.Parse(SaveLoadManager.Instance.GetBuildIndexs("lab")), null));
				}
			}
			break;
		}

		if(building_lab){
			building_lab.SetCreateGuage(totalSec, tempTime);
		}
	}

    /// <summary>
    /// On regaining focus, restarts BackGround's GetServerTime coroutine; every countdown here
    /// measures against DataBase.Instance.serverTime.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus){
    	if(focusStatus){
    		BackGround.Instance.StartCoroutine("GetServerTime"); 
    	}
    }
}
