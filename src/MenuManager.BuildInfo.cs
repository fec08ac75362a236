/*
 * Opens the lazily built menu panels and handles taps on world objects (buildings, animals, stage
 * markers), plus the teardown of the selection overlay those taps show. Each panel prefab is
 * loaded from Resources on its first open, parented under allPanelBack, cached with its component
 * and given StartInit once; later opens only reactivate it and call Init. The fields
 * selectBuilding, selectAnimal, openbuild and worldDrag are shared by the open and close methods:
 * opening a new selection releases the previous one, and the BuildInfo_* variants differ in which
 * guards they apply and how much of the overlay they hide. Two check methods compare saved upgrade
 * levels with database tables to set three flags for the blacksmith and lab.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MenuManager : MonoBehaviour
{
	public void OpenAIBattle()
	{
		AudioManager.Instance.Play(9);
		// Below level 20 the player only gets popup text 569, with "XX" replaced by "20". The
		// panel is not built or opened.
		if (SaveLoadManager.Instance.GetPlayerLevel() < 20)
		{
			OpenPopupWindow(Language.Instance.GetText(569).Replace("XX", "20"));
			return;
		}
		// This clears the world selection first. It does nothing on multi-touch, while a drag is
		// pending, or when the pointer ray hits a UI or DontTouch collider, so the overlay can
		// stay open.
		BuildInfo_X();
		tempBuilding.RemoteClose();
		CloseSidePopup();
		if (panel_aibattle == null)
		{
			// The same key is added before and deleted after creation, bracketing the one-time
			// instantiate and StartInit.
			DataBase.Instance.AddLoadingList("CREATE_PANEL_AI");
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI_MENU/AIBATTLE") as GameObject);
			// Assigning transform.parent keeps the world scale, which changes localScale, so
			// localScale is reset to one right after.
			gameObject.transform.parent = allPanelBack.transform;
			gameObject.transform.localScale = Vector3.one;
			panel_aibattle = gameObject;
			mng_aibattle = panel_aibattle.GetComponent<AiBattle>();
			mng_aibattle.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_AI");
		}
		panel_all.SetActive(true);
		// Points the shared close button at this panel.
		btn_all_close.target = panel_aibattle;
		SetBigTitle(Language.Instance.GetText(308));
		panel_aibattle.SetActive(true);
		// The Init coroutine runs on this MenuManager, so it stops if this component is disabled
		// or destroyed.
		StartCoroutine(panel_aibattle.GetComponent<AiBattle>().Init());
	}

	/// <summary>
	/// Unlike the other open methods, this one doesn't activate panel_all, set a title or retarget
	/// the close button. After the one-time creation it only calls mng_build.Init.
	/// </summary>
	public void OpenBuilding()
	{
		AudioManager.Instance.Play(9);
		if (panel_build == null)
		{
			DataBase.Instance.AddLoadingList("CREATE_PANEL_BUILD");
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI_MENU/BUILD") as GameObject);
			gameObject.transform.parent = allPanelBack.transform;
			gameObject.transform.localScale = Vector3.one;
			panel_build = gameObject;
			mng_build = panel_build.GetComponent<Build>();
			mng_build.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_BUILD");
		}
		mng_build.Init();
	}

	public void OpenBook()
	{
		AudioManager.Instance.Play(9);
		panel_all.SetActive(true);
		// The backdrop and title are set before the panel exists. On the first open they show
		// while the prefab is still being created.
		SetBigTitle(Language.Instance.GetText(532));
		if (panel_book == null)
		{
			DataBase.Instance.AddLoadingList("CREATE_PANEL_BOOK");
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI_MENU/BOOK") as GameObject);
			gameObject.transform.parent = allPanelBack.transform;
			gameObject.transform.localScale = Vector3.one;
			panel_book = gameObject;
			mng_book = panel_book.GetComponent<Book>();
			mng_book.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_BOOK");
		}
		btn_all_close.target = panel_book;
		panel_book.SetActive(true);
		mng_book.Init();
		CloseSidePopup();
	}

	public void OpenSotang(string type, int tema, int stage, int exp)
	{
		AudioManager.Instance.Play(9);
		if (panel_sotang == null)
		{
			DataBase.Instance.AddLoadingList("CREATE_PANEL_SOTANG");
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI_MENU/SOTANG") as GameObject);
			gameObject.transform.parent = allPanelBack.transform;
			gameObject.transform.localScale = Vector3.one;
			panel_sotang = gameObject;
			mng_sotang = panel_sotang.GetComponent<Sotang>();
			mng_sotang.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_SOTANG");
		}
		panel_sotang.SetActive(true);
		// Init gets all four arguments on every open, so reopening refreshes the panel with new
		// values.
		mng_sotang.Init(type, tema, stage, exp);
	}

	public void OpenStageInfo(tk2dUIItem g)
	{
		// Stage taps are ignored while the continue/exit button is visible.
		if (btn_continueexit.activeSelf)
		{
			return;
		}
		// RaycastAll returns every collider on the ray, in no particular order. If any of them is
		// tagged UI or DontTouch, the tap is treated as landing on interface and the stage behind
		// it is not opened.
		ray = uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] array = Physics.RaycastAll(ray);
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].collider.CompareTag("UI") || array[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
		}
		AudioManager.Instance.Play(9);
		// The item's name must parse as an integer, or int.Parse throws. Each page holds 20
		// stages, so item "3" on stagepage 2 opens stage 43.
		int num = int.Parse(g.name);
		num += stagepage * 20;
		OpenStageInfo(num);
	}

	public void OpenMail()
	{
		AudioManager.Instance.Play(9);
		// Other popups and the big panel are closed before the mail panel is shown.
		ClosePopupWindow(false);
		CloseBigPanel(null);
		if (panel_mail == null)
		{
			DataBase.Instance.AddLoadingList("CREATE_PANEL_MAIL");
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI_MENU/MAIL") as GameObject);
			gameObject.transform.parent = allPanelBack.transform;
			gameObject.transform.localScale = Vector3.one;
			panel_mail = gameObject;
			mng_mail = panel_mail.GetComponent<Mail>();
			mng_mail.StartInit(this);
			DataBase.Instance.DeleteLoadingList("CREATE_PANEL_MAIL");
		}
		CloseSidePopup();
		panel_mail.SetActive(true);
		mng_mail.Init();
	}

	public void OpenMainMission()
	{
		AudioManager.Instance.Play(9);
		ClosePopupWindow(false);
		CloseBigPanel(null);
		CloseSidePopup();
		// Nothing is created lazily here: panel_mainmission and mng_mainmission must already be
		// assigned.
		panel_mainmission.SetActive(true);
		StartCoroutine(mng_mainmission.Init());
	}

	public void OpenStageInfo(int str)
	{
		// A tap that ends a world drag only clears the flag, so dragging the map never opens a
		// stage.
		if (worldDrag)
		{
			worldDrag = false;
			return;
		}
		// The selected animal is put back and released before the stage info takes over.
		if ((bool)selectAnimal)
		{
			selectAnimal.DisableGuage();
			selectAnimal.PutAnimal();
			selectAnimal = null;
			openbuild = false;
		}
		buildInfo.SetActive(false);
		dontouch_buildinfo.SetActive(false);
		DataBase.Instance.selectstage = "stage";
		// DataBase.selectstage is set to "stage" before Init, and Init receives the same kind
		// string.
		mng_stageinfo.Init(select_stagetitle, "stage", select_tema, str);
	}

	public void OpenAnimalInfo(string _select, NPC_Character _sel)
	{
		// Animal taps are ignored while the temporary building placement is active.
		if (tempBuilding.gameObject.activeSelf)
		{
			return;
		}
		ray = uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] array = Physics.RaycastAll(ray);
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].collider.CompareTag("UI") || array[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
		}
		if ((bool)selectAnimal)
		{
			selectAnimal.DisableGuage();
			selectAnimal.PutAnimal();
			selectAnimal = null;
		}
        // Pig plays voice clip 54 and gets title 589. Squirrel and every other name play clip 51
        // with titles 590 and 591.
        switch (_select)
        {
            case "pig":
                AudioManager.Instance.Play(54, false, "voice", 2);
                label_buildview.text = Language.Instance.GetText(589);
                break;
            case "squirrel":
                AudioManager.Instance.Play(51, false, "voice", 2);
                label_buildview.text = Language.Instance.GetText(590);
                break;
            default:
                AudioManager.Instance.Play(51, false, "voice", 2);
                label_buildview.text = Language.Instance.GetText(591);
                break;
        }
        // BuildInfo_X releases any earlier selection, so selectAnimal is assigned only at the end.
        // Assigning it earlier would let BuildInfo_X clear it again.
        BuildInfo_X();
		worldDrag = false;
		tempBuilding.RemoteClose();
		// The grid is hidden for animals, while OpenBuildInfo shows it for buildings.
		gridRoot.gameObject.SetActive(false);
		// The background blocker stays hidden during the tutorial.
		if (!isTutoing)
		{
			backCol.SetActive(true);
		}
		stagebtn.gameObject.SetActive(false);
		stageline.gameObject.SetActive(false);
		stagelinebox.gameObject.SetActive(false);
		label_buildview.MakePixelPerfect();
		openbuild = true;
		buildInfo.SetActive(true);
		dontouch_buildinfo.SetActive(true);
		selectAnimal = _sel;
	}

	public void EqualSelectAnimalX(NPC_Character b)
	{
		// This only acts when the given character is the current selection. Any other character
		// leaves the overlay untouched.
		if (selectAnimal == b)
		{
			selectAnimal.PutAnimal();
			// Real_BuildInfo_X hides the overlay without BuildInfo_X's touch, drag and raycast
			// guards.
			Real_BuildInfo_X();
			selectAnimal = null;
		}
	}

	private void DeleteAnimal()
	{
		// The selected animal is marked dead, but selectAnimal is not cleared here.
		if (selectAnimal != null)
		{
			selectAnimal.SetDead();
		}
	}

	/// <summary>
	/// Returns true when nothing new was selected: either placement is active or the tapped
	/// building is already selected. Returns false after switching to a new building. The buildInfo
	/// panel itself is not activated here.
	/// </summary>
	public bool OpenBuildInfo(Building _select)
	{
		if (tempBuilding.gameObject.activeSelf)
		{
			return true;
		}
		worldDrag = false;
		tempBuilding.RemoteClose();
		gridRoot.gameObject.SetActive(true);
		if (!isTutoing)
		{
			backCol.SetActive(true);
		}
		stagebtn.gameObject.SetActive(false);
		stageline.gameObject.SetActive(false);
		stagelinebox.gameObject.SetActive(false);
		if ((bool)selectAnimal)
		{
			selectAnimal.DisableGuage();
			selectAnimal.PutAnimal();
			selectAnimal = null;
			openbuild = false;
		}
		if (selectBuilding != _select)
		{
			// The previously selected building is released with Up(true) before the new one takes
			// its place.
			if ((bool)selectBuilding)
			{
				selectBuilding.Up(true);
			}
			selectBuilding = _select;
			viewLabelPos = selectBuilding.GetViewLabelPos();
			// These three buildings show only their title. Every other building gets the level
			// appended: a level 3 building shows "<title> (<text 43> 3 ) ".
			if (selectBuilding.GetBuildName() == "movie" || selectBuilding.GetBuildName() == "statueaibattle" || selectBuilding.GetBuildName() == "statueinfinity")
			{
				label_buildview.text = DataBase.Instance.GetText("buildInfo_title", _select.GetBuildName());
			}
			else
			{
				label_buildview.text = DataBase.Instance.GetText("buildInfo_title", _select.GetBuildName()) + " (" + Language.Instance.GetText(43) + " " + _select.GetLevel() + " ) ";
			}
			label_buildview.MakePixelPerfect();
			openbuild = true;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Swaps the selected building, releasing the old one, without changing the label, openbuild or
	/// the overlay.
	/// </summary>
	public void OpenRematchBuild(Building _select)
	{
		if (!isTutoing)
		{
			backCol.SetActive(true);
		}
		if ((bool)selectBuilding)
		{
			selectBuilding.Up(true);
		}
		selectBuilding = _select;
	}

	public void TutoTriggerCheck()
	{
		// selectBuilding is dereferenced first, so it must not be null. The tutorial is considered
		// only when the building is a trigger and the info panel is visible.
		if (selectBuilding.IsTrigger() && buildInfo.activeSelf)
		{
			panel_tuto.SetActive(true);
			// Each known building name maps to a fixed tutorial id. Any other name activates
			// panel_tuto but selects no tutorial.
			switch (selectBuilding.GetBuildName())
			{
			case "goldmine":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("9");
				break;
			case "foodmine":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("10");
				break;
			case "goldstorage":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("11");
				break;
			case "foodstorage":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("12");
				break;
			case "itemstorage":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("13");
				break;
			case "blacksmith":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("14");
				break;
			case "blackplace":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("15");
				break;
			case "movie":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("24");
				break;
			case "myzip":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("25");
				break;
			case "tent":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("28");
				break;
			case "guild":
				panel_tuto.GetComponent<TutorialManager>().SelectTutorial("31");
				break;
			}
		}
	}

	/// <summary>
	/// Releases the building and animal and hides the stage line, but leaves the buildInfo panel
	/// and the background blocker as they are.
	/// </summary>
	public void BuildInfo_O()
	{
		if ((bool)selectBuilding)
		{
			selectBuilding.Up(true);
			openbuild = false;
		}
		if ((bool)selectAnimal)
		{
			selectAnimal.DisableGuage();
			selectAnimal.PutAnimal();
			selectAnimal = null;
			openbuild = false;
		}
		selectBuilding = null;
		stagebtn.gameObject.SetActive(false);
		stageline.gameObject.SetActive(false);
		stagelinebox.gameObject.SetActive(false);
	}

	public void CloseLine()
	{
		stagebtn.gameObject.SetActive(false);
		stageline.gameObject.SetActive(false);
		stagelinebox.gameObject.SetActive(false);
	}

	public void BuildInfo_X()
	{
		// A second finger means a pinch or another gesture, so the overlay is left open.
		if (Input.touchCount > 1)
		{
			return;
		}
		// The tap that ends a drag only clears the drag flag.
		if (worldDrag)
		{
			worldDrag = false;
			return;
		}
		ray = uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] array = Physics.RaycastAll(ray);
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].collider.CompareTag("UI") || array[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
		}
		// The building is released with Up(true) and openbuild is cleared before selectBuilding is
		// dropped.
		if ((bool)selectBuilding)
		{
			selectBuilding.Up(true);
			openbuild = false;
		}
		if ((bool)selectAnimal)
		{
			selectAnimal.DisableGuage();
			selectAnimal.PutAnimal();
			selectAnimal = null;
			openbuild = false;
		}
		// This is the fullest close: besides the info panel, it also hides both tile grounds, the
		// main info and the grid.
		selectBuilding = null;
		CloseSidePopup();
		buildInfo.SetActive(false);
		dontouch_buildinfo.SetActive(false);
		stagebtn.gameObject.SetActive(false);
		stageline.gameObject.SetActive(false);
		stagelinebox.gameObject.SetActive(false);
		backCol.SetActive(false);
		ClosePopupWorldCheck(null);
		tileground.SetActive(false);
		tileground2.SetActive(false);
		CloseMainInfo();
		gridRoot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Unlike BuildInfo_X, this has no input guards and drops selectBuilding without calling Up on
	/// it. It also leaves the main info open.
	/// </summary>
	public void Real_BuildInfo_X()
	{
		selectBuilding = null;
		if ((bool)selectAnimal)
		{
			selectAnimal.DisableGuage();
			selectAnimal.PutAnimal();
			selectAnimal = null;
			openbuild = false;
		}
		CloseSidePopup();
		buildInfo.SetActive(false);
		dontouch_buildinfo.SetActive(false);
		stagebtn.gameObject.SetActive(false);
		stageline.gameObject.SetActive(false);
		stagelinebox.gameObject.SetActive(false);
		backCol.SetActive(false);
		ClosePopupWorldCheck(null);
		tileground.SetActive(false);
		tileground2.SetActive(false);
		gridRoot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Like BuildInfo_X without the input guards. The tile grounds and main info are left as they
	/// are.
	/// </summary>
	public void DeleteBuildInfo_X()
	{
		if ((bool)selectBuilding)
		{
			selectBuilding.Up(true);
			openbuild = false;
		}
		if ((bool)selectAnimal)
		{
			selectAnimal.DisableGuage();
			selectAnimal.PutAnimal();
			selectAnimal = null;
			openbuild = false;
		}
		selectBuilding = null;
		CloseSidePopup();
		buildInfo.SetActive(false);
		dontouch_buildinfo.SetActive(false);
		stagebtn.gameObject.SetActive(false);
		stageline.gameObject.SetActive(false);
		stagelinebox.gameObject.SetActive(false);
		backCol.SetActive(false);
		ClosePopupWorldCheck(null);
		gridRoot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears the selection and hides the overlay, but leaves the side popup and the grid
	/// untouched.
	/// </summary>
	public void Side_Init()
	{
		if ((bool)selectBuilding)
		{
			selectBuilding.Up(true);
			openbuild = false;
		}
		if ((bool)selectAnimal)
		{
			selectAnimal.DisableGuage();
			selectAnimal.PutAnimal();
			selectAnimal = null;
			openbuild = false;
		}
		selectBuilding = null;
		buildInfo.SetActive(false);
		dontouch_buildinfo.SetActive(false);
		stagebtn.gameObject.SetActive(false);
		stageline.gameObject.SetActive(false);
		stagelinebox.gameObject.SetActive(false);
		backCol.SetActive(false);
		ClosePopupWorldCheck(null);
	}

	/// <summary>
	/// The buildingLevel argument is ignored. It is overwritten with the saved level of the first
	/// blacksmith index, or 0 when the saved index string is empty.
	/// </summary>
	public void UIEffectCheck_BlackSmith(int buildingLevel, out bool lifeUpgrade, out bool lifePrice, out bool lifegray)
	{
		lifeUpgrade = false;
		lifePrice = false;
		lifegray = false;
		bool flag = false;
		bool flag2 = false;
		bool flag3 = false;
		string buildIndexs = SaveLoadManager.Instance.GetBuildIndexs("blacksmith");
		string[] array = buildIndexs.Split('|');
		if (buildIndexs != string.Empty)
		{
			buildingLevel = SaveLoadManager.Instance.GetBuildingLevel("blacksmith", array[0]);
		}
		else
		{
			buildingLevel = 0;
		}
		// array2 takes the scroll keys in dictionary enumeration order, and the loop below reads
		// entries 0 to 4.
		string[] array2 = new string[5];
		int num = 0;
		foreach (KeyValuePair<string, DataBase.scrollInfo> item in DataBase.Instance.scrollInfoList)
		{
			array2[num] = item.Key;
			num++;
		}
		for (int i = 0; i < 5; i++)
		{
			// temp_level and next_level are fields used here as scratch values. A saved level of 0
			// means the scroll has no level yet, so it is skipped.
			temp_level = SaveLoadManager.Instance.GetScrollLevel(array2[i]);
			if (temp_level == 0)
			{
				continue;
			}
			next_level = temp_level + 1;
			// A scroll qualifies only if its next level is within maxlevel and it is not the
			// scroll currently in the lab.
			if (DataBase.Instance.scrollInfoList[array2[i]].maxlevel >= next_level && (SaveLoadManager.Instance.nowLabKind != "scroll" || !(SaveLoadManager.Instance.nowLabName == array2[i])) && DataBase.Instance.scrollInfoList[array2[i]].maxlevel > temp_level)
			{
				// Example: a scroll at level 2 reads row "<key>_3". A blacksmith at level 4 meets
				// a smithlevel of 3, so it can upgrade. It is also affordable when gold covers
				// labgold and the inventory holds itemcount of the scroll's item.
				if (buildingLevel >= DataBase.Instance.scrollStatList[array2[i] + "_" + next_level].smithlevel)
				{
					flag3 = true;
					if (SaveLoadManager.Instance.GetProperty("gold") >= DataBase.Instance.scrollStatList[array2[i] + "_" + next_level].labgold && SaveLoadManager.Instance.GetItemInven(DataBase.Instance.scrollInfoList[array2[i]].item.ToString()) >= DataBase.Instance.scrollStatList[array2[i] + "_" + next_level].itemcount)
					{
						flag2 = true;
					}
				}
				if (flag3 || flag2)
				{
					flag = true;
				}
			}
		}
		// flag2 is set only inside the flag3 branch. As a result, lifegray always equals
		// lifeUpgrade here, and lifePrice is true only when at least one scroll is both unlocked
		// and affordable.
		if (flag3)
		{
			lifeUpgrade = true;
		}
		if (flag)
		{
			lifegray = true;
		}
		if (flag2)
		{
			lifePrice = true;
		}
	}

	/// <summary>
	/// Checks three groups against the lab level: the four characters, every owned pet and the
	/// eight soldiers. For each group it tracks unlocked, affordable and either, then ORs the
	/// groups into the three outputs.
	/// </summary>
	public void UIEffectCheck_Lab(int buildingLevel, out bool lifeUpgrade, out bool lifePrice, out bool lifegray)
	{
		lifeUpgrade = false;
		lifePrice = false;
		lifegray = false;
		bool flag = false;
		bool flag2 = false;
		bool flag3 = false;
		bool flag4 = false;
		bool flag5 = false;
		bool flag6 = false;
		bool flag7 = false;
		bool flag8 = false;
		bool flag9 = false;
		for (int i = 0; i < 4; i++)
		{
			temp_level = SaveLoadManager.Instance.GetCharLevel(Constants.NAMELIST_CHAR[i]);
			next_level = temp_level + 1;
			// The character check uses maxlevel != temp_level, while the other groups use a
			// greater-than test.
			if (DataBase.Instance.charInfoList[Constants.NAMELIST_CHAR[i]].maxlevel >= next_level && (SaveLoadManager.Instance.nowLabKind != "char" || !(SaveLoadManager.Instance.nowLabName == Constants.NAMELIST_CHAR[i])) && DataBase.Instance.charInfoList[Constants.NAMELIST_CHAR[i]].maxlevel != temp_level && buildingLevel >= DataBase.Instance.charStatList[Constants.NAMELIST_CHAR[i] + "_" + next_level].lablevel)
			{
				flag7 = true;
				// The piece count for a character is looked up in the inventory under the
				// character's index as a string, "0" to "3".
				if (SaveLoadManager.Instance.GetProperty("food") >= DataBase.Instance.charStatList[Constants.NAMELIST_CHAR[i] + "_" + next_level].price_food && SaveLoadManager.Instance.GetItemInven(i.ToString()) >= DataBase.Instance.charStatList[Constants.NAMELIST_CHAR[i] + "_" + next_level].piece)
				{
					flag3 = true;
				}
			}
			if (flag7 || flag3)
			{
				flag = true;
			}
		}
		foreach (KeyValuePair<string, SaveLoadManager._tagPetInven> item in SaveLoadManager.Instance.petInven)
		{
			temp_level = SaveLoadManager.Instance.GetPetLevel(item.Key);
			next_level = temp_level + 1;
			// The pet table key is type followed by grade. Stat rows are that key plus "_" and the
			// next level.
			string key = item.Value.type + item.Value.grade;
			string grade = item.Value.grade;
			if (DataBase.Instance.petInfoList[key].maxlevel >= temp_level && (SaveLoadManager.Instance.nowLabKind != "pet" || !(SaveLoadManager.Instance.nowLabName == item.Key)))
			{
				// A pet already at maxlevel counts as upgradable only for grades jjuguri, lower
				// and lowest. Its price is checked against the food cost of one fixed stat row per
				// grade: jjuguri uses waterlowest_1, lowest uses waterlower_1 and lower uses
				// watermiddle0_1.
				if (DataBase.Instance.petInfoList[key].maxlevel == temp_level)
				{
					if (grade == "jjuguri" || grade == "lower" || grade == "lowest")
					{
						flag9 = true;
						if (!(grade == "jjuguri"))
						{
							if (grade == "lowest")
							{
								if (DataBase.Instance.petStatList["waterlower_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
								{
									flag5 = true;
								}
							}
							else if (grade == "lower" && DataBase.Instance.petStatList["watermiddle0_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
							{
								flag5 = true;
							}
						}
						else if (DataBase.Instance.petStatList["waterlowest_1"].price_food <= SaveLoadManager.Instance.GetProperty("food"))
						{
							flag5 = true;
						}
					}
				}
				else if (buildingLevel >= DataBase.Instance.petStatList[key + "_" + next_level].lablevel && SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[key].itemname) >= DataBase.Instance.petStatList[key + "_" + next_level].itemcount)
				{
					flag9 = true;
					if (SaveLoadManager.Instance.GetProperty("food") >= DataBase.Instance.petStatList[key + "_" + next_level].price_food && SaveLoadManager.Instance.GetItemInven(DataBase.Instance.petInfoList[key].itemname) >= DataBase.Instance.petStatList[key + "_" + next_level].itemcount)
					{
						flag5 = true;
					}
				}
				if (flag9 || flag5)
				{
					flag2 = true;
				}
			}
		}
		for (int j = 0; j < 8; j++)
		{
			temp_level = SaveLoadManager.Instance.GetSolidierLevel(Constants.NAMELIST_SOLIDIER[j]);
			next_level = temp_level + 1;
			if (DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[j]].maxlevel >= next_level && (SaveLoadManager.Instance.nowLabKind != "solidier" || !(SaveLoadManager.Instance.nowLabName == Constants.NAMELIST_SOLIDIER[j])) && DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[j]].maxlevel > temp_level && buildingLevel >= DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[j] + "_" + next_level].lablevel)
			{
				flag8 = true;
				if (SaveLoadManager.Instance.GetProperty("food") >= DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[j] + "_" + next_level].price_food && SaveLoadManager.Instance.GetItemInven(DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[j]].itemname) >= DataBase.Instance.solidierStatList[Constants.NAMELIST_SOLIDIER[j] + "_" + next_level].itemcount)
				{
					flag4 = true;
				}
			}
			if (flag8 || flag4)
			{
				flag6 = true;
			}
		}
		// Each output is true if any of the three groups set its matching flag.
		if (flag7 || flag9 || flag8)
		{
			lifeUpgrade = true;
		}
		if (flag || flag2 || flag6)
		{
			lifegray = true;
		}
		if (flag3 || flag5 || flag4)
		{
			lifePrice = true;
		}
	}

	public void SetBuildCount(int _count)
	{
		// All slots sit at y -664. With three, sprites and effects go to x 535, 640 and 745.
		if (_count == 3)
		{
			buildInfoSprite[0].transform.localPosition = new Vector3(535f, -664f, 0f);
			buildInfoSprite[1].transform.localPosition = new Vector3(640f, -664f, 0f);
			buildInfoSprite[2].transform.localPosition = new Vector3(745f, -664f, 0f);
			buildInfoEffect[0].transform.localPosition = new Vector3(535f, -664f, 0f);
			buildInfoEffect[1].transform.localPosition = new Vector3(640f, -664f, 0f);
			buildInfoEffect[2].transform.localPosition = new Vector3(745f, -664f, 0f);
		}
		else if (_count == 2)
		{
			// With two, slots 0 and 2 move to x 560 and 720, and slot 1 is not moved.
			buildInfoSprite[0].transform.localPosition = new Vector3(560f, -664f, 0f);
			buildInfoSprite[2].transform.localPosition = new Vector3(720f, -664f, 0f);
			buildInfoEffect[0].transform.localPosition = new Vector3(560f, -664f, 0f);
			buildInfoEffect[2].transform.localPosition = new Vector3(720f, -664f, 0f);
		}
		else if (_count == 1)
		{
			// With one, only the middle slot is placed, at x 640. Any other count moves nothing.
			buildInfoSprite[1].transform.localPosition = new Vector3(640f, -664f, 0f);
			buildInfoEffect[1].transform.localPosition = new Vector3(640f, -664f, 0f);
		}
	}

	public void SetBuildLabel(string type)
	{
		CloseSidePopup();
		switch (type)
		{
		case "aibattle":
			// "--" means there is no saved AI rank yet, so text 150 is shown. Otherwise text 723
			// is shown with "ID" replaced by the rank.
			if (SaveLoadManager.Instance.GetSaveData("rank_ai") == "--")
			{
				label_selectui.gameObject.SetActive(true);
				label_selectui.text = Language.Instance.GetText(150);
				label_selectui.MakePixelPerfect();
			}
			else
			{
				label_selectui.gameObject.SetActive(true);
				label_selectui.text = Language.Instance.GetText(723).Replace("ID", SaveLoadManager.Instance.GetSaveData("rank_ai"));
				label_selectui.MakePixelPerfect();
			}
			break;
		case "infinity":
			// With no infinity rank, label_selectui is neither shown nor changed. Any other type
			// only closes the side popup.
			if (SaveLoadManager.Instance.GetSaveData("rank_infinity") != "--")
			{
				label_selectui.gameObject.SetActive(true);
				label_selectui.text = Language.Instance.GetText(730).Replace("ID", SaveLoadManager.Instance.GetSaveData("rank_infinity"));
				label_selectui.MakePixelPerfect();
			}
			break;
		}
	}
}
