/*
 * Runs the loading screen between two scenes. Start launches StartInit, which first releases the
 * asset bundles, textures and name lists that DataBase kept from the previous scene. On the first
 * move from Title to Menu or ToolGame, it also parses every text table named in a download list.
 * It then runs the SaveLoadManager setup coroutines and one Load*Prefab coroutine, chosen by
 * SceneManager.Instance.nextScene. Each Load*Prefab fills three de-duplicated name lists and ends
 * in RealStartDownload, which fetches each named bundle through the Unity cache into DataBase
 * dictionaries. Progress is shown by SetValue, which switches on charList entries, and by Update,
 * which animates a label or drives a slider, before nextScene is loaded asynchronously.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;


/// <summary>
/// Unity calls Awake, Start and Update on this component, and all other work runs in coroutines.
/// Most of them are started by their string name, so each string passed to StartCoroutine must
/// match a method name exactly, or nothing runs.
/// </summary>
public class LoadingManager : MonoBehaviour
{
	/// <summary>
	/// Value type holding three strings. Its constructor takes them in the order type, title, info,
	/// which is not the order the fields are declared in.
	/// </summary>
	public struct tagLoading
	{ 
		public string title;
		public string type;
		public string info;
		public tagLoading(string _type, string _title, string _info)
		{
			type = _type;
			title = _title;
			info = _info;
		}
	}
	/// <summary>
	/// Per-entry skip flag shared by the stage and infinity loops in LoadGamePrefab. It is reset to
	/// false at the top of each iteration and set true for entries that must not be queued, such as
	/// monster_bomb.
	/// </summary>
	bool loadContinue;
	/// <summary>
	/// Bundle name actually queued for the current meta entry. It differs from the entry name when
	/// monster_cannon is redirected to monster_bossdoctor.
	/// </summary>
	string realName;
	/// <summary>
	/// Assigned by LoadTextOther and read by StartInit while the download list is parsed. It is
	/// unloaded with Unload(true) right after parsing, so it holds a live bundle only during that
	/// window.
	/// </summary>
	AssetBundle textBundle;
	/// <summary>
	/// Progress markers. SetValue activates them by index, so the array needs at least as many
	/// entries as the largest value passed to it, which is 32 at the end of StartInit.
	/// </summary>
	public GameObject[] charList;
	public UILabel loadinglabel;
	public GameObject allSprite;
	public UILabel searchloadingLabel;
	public UISlider searchslider;
	public GameObject root_loading;
	public GameObject root_search;
	
	/// <summary>
	/// Scene load started on the last step of StartInit. Update reads its progress only once
	/// loadscene is true.
	/// </summary>
	AsyncOperation status;
	/// <summary>
	/// Request used by GetServerTime and later read by SaveFile. The using blocks in
	/// RealStartDownload declare locals with the same name, which hide this field inside those
	/// blocks.
	/// </summary>
	WWW www;
	/// <summary>
	/// Names of sprite-collection bundles to fetch. RealStartDownload stores each one in
	/// gameCollectAsset and gameCollect.
	/// </summary>
	List<string> needGameList = new List<string>();
	/// <summary>
	/// Names of bundles that RealStartDownload stores in runeImgCollect and runeImgCollectAsset
	/// rather than in the game dictionaries.
	/// </summary>
	List<string> needRuneList = new List<string>();
	/// <summary>
	/// Names of texture bundles. RealStartDownload keeps these loaded in DataBase.gameTexture.
	/// </summary>
	List<string> needTextureList = new List<string>();
	/// <summary>
	/// Switches Update's slider from showing only the step count to adding half of the scene-load
	/// progress.
	/// </summary>
	bool loadscene = false;
	/// <summary>
	/// Number of progress markers lit so far. SetValue lights the markers from this index up to its
	/// argument and then stores the argument here.
	/// </summary>
	int value = 0;
	/// <summary>
	/// Set to Application.persistentDataPath on the first pass out of Title. SaveFile builds its
	/// target path from it.
	/// </summary>
	string savePath;
	Vector3 pos;
	int maxcount = 32;
	int shieldnum;
	/// <summary>
	/// Seconds into the current cycle of the animated loading label. Update adds frame time to it
	/// and resets it to 0 after 1.2 seconds.
	/// </summary>
	float time;
	float bgspeed = 1f;
	Vector3 bgpos;

	/// <summary>
	/// Queues the assets for tool game mode and then fetches them. These are a fixed set of texture
	/// bundles, all four characters, the eight soldiers, the rune-dependent extra monsters and
	/// every pet bundle. It also queues every monster in DataBase.monsterInfoList except the
	/// tutorial and special entries filtered below.
	/// </summary>
	IEnumerator LoadToolGamePrefab()
	{
		AddNeedTextureList("texture_uibigicon");
		AddNeedTextureList("texture_uifunction2");
		AddNeedTextureList("texture_uipopup");
		AddNeedTextureList("texture_uiiller");
		AddNeedTextureList("texture_game");
		AddNeedTextureList("texture_charskill");
		AddNeedTextureList("texture_gameobj");

		AddNeedList("char_hark");
		AddNeedList("char_miho");
		AddNeedList("char_frank");
		AddNeedList("char_drain");

		// Only the first eight entries of Constants.NAMELIST_SOLIDIER are used, so that array
		// needs at least eight names.
		for (int i = 0; i < 8; i++)
		{
			AddNeedList("solidier_" + Constants.NAMELIST_SOLIDIER[i]);
		}

		//어드밴티지 룬 중 몬스터가 나오는 것들
		if (SaveLoadManager.Instance.isAIAnyRuneEquip(CommonValue.Instance.GetSolidierNum("goblinbig"), RUNELIST.GB_BEASTMASTER.ToString()))
		{
			// When isAIAnyRuneEquip reports this rune on the goblinbig soldier slot, its extra
			// monster is queued both as a bundle and in DataBase.monsterAssetNameList.
			AddNeedList("monster_matfather");
			AddGameMonList("monster_matfather");
		}
		if (SaveLoadManager.Instance.isAIAnyRuneEquip(CommonValue.Instance.GetSolidierNum("goblinwarrior"), RUNELIST.GW_CALL.ToString()))
		{
			AddNeedList("monster_goblinbomber");
			AddGameMonList("monster_goblinbomber");
		}
		if (SaveLoadManager.Instance.isAIAnyRuneEquip(CommonValue.Instance.GetSolidierNum("reapermagic"), RUNELIST.RP_MARIONETTE.ToString()))
		{
			AddNeedList("monster_skeletonhead");
			AddGameMonList("monster_skeletonhead");
		}
		if (SaveLoadManager.Instance.isAIAnyRuneEquip(CommonValue.Instance.GetSolidierNum("reapermagic"), RUNELIST.RP_DEATHANGEL.ToString()))
		{
			// This one is queued with AddRuneList, so RealStartDownload stores it in
			// runeImgCollect instead of gameCollect. It is also not added to monsterAssetNameList.
			AddRuneList("monster_reaperdeathside");
		}

		//펫
		AddNeedList("pet_jjugurijjuguri");

		AddNeedList("pet_waterlowest");
		AddNeedList("pet_waterlower");
		AddNeedList("pet_watermiddle0");
		AddNeedList("pet_watermiddle1");

		AddNeedList("pet_firelowest");
		AddNeedList("pet_firelower");
		AddNeedList("pet_firemiddle0");
		AddNeedList("pet_firemiddle1");

		AddNeedList("pet_earthlowest");
		AddNeedList("pet_earthlower");
		AddNeedList("pet_earthmiddle0");
		AddNeedList("pet_earthmiddle1");

		AddNeedList("pet_airlowest");
		AddNeedList("pet_airlower");
		AddNeedList("pet_airmiddle0");
		AddNeedList("pet_airmiddle1");

		//스킬용 몬스터
		foreach (KeyValuePair<string, DataBase.monsterInfo> kv in DataBase.Instance.monsterInfoList)
		{
			// This local hides the field of the same name. It starts as the dictionary key and may
			// be replaced just below.
			string realName = kv.Key;
			// These keys are never queued in tool mode: monster_bomb, monster_batsmall,
			// monster_bossickyslime and the tutorial variants are skipped by continue.
			if (kv.Key == "monster_bomb" || kv.Key == "monster_batsmall" ||
				kv.Key == "monster_bossickyslime" || kv.Key == "monster_bosstutogabby" ||
				kv.Key == "monster_tutogabbywarrior" || kv.Key == "monster_tutogabbyarcher" ||
			    kv.Key == "monster_tutogoblinwarrior" || kv.Key == "monster_tutomummybig" ||
			    kv.Key == "monster_tutoskeletonwarrior")
			{
				continue;
			}
			if (kv.Key == "monster_cannon")
			{
				// monster_cannon is not queued under its own name. The monster_bossdoctor bundle
				// is queued in its place, as in the stage and infinity branches of LoadGamePrefab.
				realName = "monster_bossdoctor";
			}
			AddNeedList(realName);
			AddGameMonList(realName);
		}
		// Yielding on the nested coroutine makes this coroutine end only after every queued bundle
		// has been handled. StartInit's yield on it therefore covers the whole download.
		yield return StartCoroutine("RealStartDownload");
	}
	
	/// <summary>
	/// Queues what a battle needs and then fetches it. This includes the common UI textures (with
	/// the alert texture for the current language), the selected character, up to two equipped
	/// pets, all eight soldiers and the rune-dependent monsters. It then adds the assets for the
	/// mode in DataBase.selectstage. For the stage and daily modes it also assigns the stage's text
	/// asset in DataBase before the download starts.
	/// </summary>
	IEnumerator LoadGamePrefab()
	{
		AddNeedTextureList("texture_uiiller");
		AddNeedTextureList("texture_uiguild");
		AddNeedTextureList("texture_uimain");
		AddNeedTextureList("texture_uialert_" + DataBase.Instance.GetXMLStringLanguageName());
		AddNeedTextureList("texture_uibigicon");
		AddNeedTextureList("texture_uifunction2");
		AddNeedTextureList("texture_uipopup");
		AddNeedTextureList("texture_game");
		AddNeedTextureList("texture_gameobj");
		AddNeedTextureList("texture_charskill");
		AddNeedList("char_" + SaveLoadManager.Instance.GetSelectChar());
		
		for (int i = 0; i < 2; i++)
		{
			// An empty string marks an empty pet slot. Otherwise the bundle name is pet_ followed
			// by type and grade; a type of water with grade lowest would give pet_waterlowest, one
			// of the names queued in tool mode.
			if (SaveLoadManager.Instance.GetEquipPet(i) != string.Empty)
			{
				AddNeedList("pet_" + SaveLoadManager.Instance.GetPetType(SaveLoadManager.Instance.GetEquipPet(i)) + SaveLoadManager.Instance.GetPetGrade(SaveLoadManager.Instance.GetEquipPet(i)));
			}
		}
		
		// Soldiers are registered in solidierAssetNameList as well as queued for download. That
		// DataBase list is cleared in StartInit, so it names only this load's soldiers.
		for (int i = 0; i < 8; i++)
		{
			AddNeedList("solidier_" + Constants.NAMELIST_SOLIDIER[i]);
			AddGameSolList("solidier_" + Constants.NAMELIST_SOLIDIER[i]);
		}

		if (SaveLoadManager.Instance.isAIAnyRuneEquip(CommonValue.Instance.GetSolidierNum("goblinbig"), RUNELIST.GB_BEASTMASTER.ToString()))
		{
			AddNeedList("monster_matfather");
			AddGameMonList("monster_matfather");
		}
		if (SaveLoadManager.Instance.isAIAnyRuneEquip(CommonValue.Instance.GetSolidierNum("goblinwarrior"), RUNELIST.GW_CALL.ToString()))
		{
			AddNeedList("monster_goblinbomber");
			AddGameMonList("monster_goblinbomber");
		}
		if (SaveLoadManager.Instance.isAIAnyRuneEquip(CommonValue.Instance.GetSolidierNum("reapermagic"), RUNELIST.RP_MARIONETTE.ToString()))
		{
			AddNeedList("monster_skeletonhead");
			AddGameMonList("monster_skeletonhead");
		}
		if (SaveLoadManager.Instance.isAIAnyRuneEquip(CommonValue.Instance.GetSolidierNum("reapermagic"), RUNELIST.RP_DEATHANGEL.ToString()))
		{
			AddRuneList("monster_reaperdeathside");
		}


		// i2 and j are declared outside the switch so the stage and daily branches can both use
		// them.
		int i2;
		int j;
		
		// A selectstage value matching none of the four cases queues nothing further, and only the
		// assets above are fetched.
		switch (DataBase.Instance.selectstage)
		{
		case "stage":
		{
			int num = 0;
					
			// During the tutorial the stage number is 0. Otherwise stages are numbered 60 per
			// theme: theme 2, stage 5 gives 5 + 60 * (2 - 1) = 65.
			if (SaveLoadManager.Instance.GetSaveData("tutorial") == "0")
				num = 0;
			else
				num = SaveLoadManager.Instance.GetNowStage() + 60 * (SaveLoadManager.Instance.GetNowTema() - 1);
					
			// In tool mode the stage file is read from Resources under Stage/stage. Otherwise it
			// comes from the already loaded bundle_stage, where asset names carry no folder
			// prefix.
			if (SceneManager.Instance.isTool)
				DataBase.Instance.nowStageAsset = Resources.Load("Stage/stage/stage" + (num)) as TextAsset;
			else
				DataBase.Instance.nowStageAsset = DataBase.Instance.bundle_stage.LoadAsset("stage" + (num), typeof(TextAsset)) as TextAsset;
					
			// A boss stage also needs the theme's three boss wave files and ten event wave files.
			// bossWaveAsset must therefore hold at least three slots and bossEventWaveAsset at
			// least ten.
			if (SaveLoadManager.Instance.GetNowStage() == Constants.BOSSSTAGE)
			{
				if (SceneManager.Instance.isTool)
				{
					DataBase.Instance.bossWaveAsset[0] = Resources.Load("Stage/boss/tema" + SaveLoadManager.Instance.GetNowTema() + "_1", typeof(TextAsset)) as TextAsset; 
					DataBase.Instance.bossWaveAsset[1] = Resources.Load("Stage/boss/tema" + SaveLoadManager.Instance.GetNowTema() + "_2", typeof(TextAsset)) as TextAsset; 
					DataBase.Instance.bossWaveAsset[2] = Resources.Load("Stage/boss/tema" + SaveLoadManager.Instance.GetNowTema() + "_3", typeof(TextAsset)) as TextAsset;  
					
					DataBase.Instance.bossEventWaveAsset[0] = Resources.Load("Stage/boss/temaevent" + SaveLoadManager.Instance.GetNowTema() + "_1", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[1] = Resources.Load("Stage/boss/temaevent" + SaveLoadManager.Instance.GetNowTema() + "_2", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[2] = Resources.Load("Stage/boss/temaevent" + SaveLoadManager.Instance.GetNowTema() + "_3", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[3] = Resources.Load("Stage/boss/temaevent" + SaveLoadManager.Instance.GetNowTema() + "_4", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[4] = Resources.Load("Stage/boss/temaevent" + SaveLoadManager.Instance.GetNowTema() + "_5", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[5] = Resources.Load("Stage/boss/temaevent" + SaveLoadManager.Instance.GetNowTema() + "_6", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[6] = Resources.Load("Stage/boss/temaevent" + SaveLoadManager.Instance.GetNowTema() + "_7", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[7] = Resources.Load("Stage/boss/temaevent" + SaveLoadManager.Instance.GetNowTema() + "_8", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[8] = Resources.Load("Stage/boss/temaevent" + SaveLoadManager.Instance.GetNowTema() + "_9", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[9] = Resources.Load("Stage/boss/temaevent" + SaveLoadManager.Instance.GetNowTema() + "_10", typeof(TextAsset)) as TextAsset;
				}
				else
				{
					DataBase.Instance.bossWaveAsset[0] = DataBase.Instance.bundle_stage.LoadAsset("tema" + SaveLoadManager.Instance.GetNowTema() + "_1", typeof(TextAsset)) as TextAsset; 
					DataBase.Instance.bossWaveAsset[1] = DataBase.Instance.bundle_stage.LoadAsset("tema" + SaveLoadManager.Instance.GetNowTema() + "_2", typeof(TextAsset)) as TextAsset; 
					DataBase.Instance.bossWaveAsset[2] = DataBase.Instance.bundle_stage.LoadAsset("tema" + SaveLoadManager.Instance.GetNowTema() + "_3", typeof(TextAsset)) as TextAsset;  
					
					DataBase.Instance.bossEventWaveAsset[0] = DataBase.Instance.bundle_stage.LoadAsset("temaevent" + SaveLoadManager.Instance.GetNowTema() + "_1", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[1] = DataBase.Instance.bundle_stage.LoadAsset("temaevent" + SaveLoadManager.Instance.GetNowTema() + "_2", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[2] = DataBase.Instance.bundle_stage.LoadAsset("temaevent" + SaveLoadManager.Instance.GetNowTema() + "_3", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[3] = DataBase.Instance.bundle_stage.LoadAsset("temaevent" + SaveLoadManager.Instance.GetNowTema() + "_4", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[4] = DataBase.Instance.bundle_stage.LoadAsset("temaevent" + SaveLoadManager.Instance.GetNowTema() + "_5", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[5] = DataBase.Instance.bundle_stage.LoadAsset("temaevent" + SaveLoadManager.Instance.GetNowTema() + "_6", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[6] = DataBase.Instance.bundle_stage.LoadAsset("temaevent" + SaveLoadManager.Instance.GetNowTema() + "_7", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[7] = DataBase.Instance.bundle_stage.LoadAsset("temaevent" + SaveLoadManager.Instance.GetNowTema() + "_8", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[8] = DataBase.Instance.bundle_stage.LoadAsset("temaevent" + SaveLoadManager.Instance.GetNowTema() + "_9", typeof(TextAsset)) as TextAsset;
					DataBase.Instance.bossEventWaveAsset[9] = DataBase.Instance.bundle_stage.LoadAsset("temaevent" + SaveLoadManager.Instance.GetNowTema() + "_10", typeof(TextAsset)) as TextAsset;
				}
			}
					
			// An empty string means no friend character or pet was chosen. A non-empty value is
			// used as the bundle name suffix.
			if (CommonValue.Instance.game_friendchar != string.Empty)
			{
				AddNeedList("char_" + CommonValue.Instance.game_friendchar);
			}
					
			// i2 is the stage number used as the key into stageMetaNums.
			i2 = num;
					
			if (CommonValue.Instance.game_friendpet0 != string.Empty)
			{
				AddNeedList("pet_" + CommonValue.Instance.game_friendpet0);
			}
			if (CommonValue.Instance.game_friendpet1 != string.Empty)
			{
				AddNeedList("pet_" + CommonValue.Instance.game_friendpet1);
			}
					
			// Stage 0 (the tutorial) skips the meta walk. Its monsters are queued by name in the
			// tutorial block below.
			if (num != 0)
			{
				// Meta entries are keyed by stage and index, so stage 65 with three entries reads
				// 65_0, 65_1 and 65_2. Each entry is queued for download and named in
				// monsterAssetNameList.
				for (j = 0; j < DataBase.Instance.stageMetaNums[i2]; j++)
				{
					loadContinue = false;
					
					realName = DataBase.Instance.stageMetaList[num + "_" + j].name;
							
					switch (DataBase.Instance.stageMetaList[num + "_" + j].name)
					{
					// monster_bomb is never queued from stage meta.
					case "monster_bomb":
						loadContinue = true;
						break;
					// The cannon is served from the monster_bossdoctor bundle, so that name
					// replaces it before queuing.
					case "monster_cannon":
						realName = "monster_bossdoctor";
						break;
					}
							
					if (loadContinue == false)
					{
						AddNeedList(realName);
						AddGameMonList(realName);
					}
				}
			}

			// In the tutorial, the theme 1 background and a fixed set of monsters and pets are
			// queued. These names go only into needGameList, not into monsterAssetNameList.
			if (SaveLoadManager.Instance.GetSaveData("tutorial") == "0")
			{
				AddNeedList("bg_tema1");
					
				AddNeedList("monster_bossgabby");
				AddNeedList("monster_gabbyarcher");
				AddNeedList("monster_gabbywarrior");
				AddNeedList("monster_goblinwarrior");
				AddNeedList("monster_mummybig");
				AddNeedList("monster_skeletonwarrior");
					
				AddNeedList("pet_earthmiddle1");
				AddNeedList("pet_firemiddle0");
			}
			else
			{
				int num2 = SaveLoadManager.Instance.GetNowTema();
				// Theme 10 reuses the theme 1 background. Every other theme n uses bg_tema
				// followed by n.
				if (SaveLoadManager.Instance.GetNowTema() == 10)
					num2 = 1;
				AddNeedList("bg_tema" + num2);
			}
			break;
		}
		case "daily":
		{
			// Daily stages are keyed as tema-stage, so daily tema 3, stage 2 gives 3-2. Its stage
			// file is daily3-2 and its meta entries are 3-2_0, 3-2_1 and so on.
			string ss = SaveLoadManager.Instance.GetDailyTema() + "-" + SaveLoadManager.Instance.GetDailyStage();
					
			if (SceneManager.Instance.isTool)
				DataBase.Instance.nowStageAsset = Resources.Load("Stage/daily/daily" + ss) as TextAsset;
			else
				DataBase.Instance.nowStageAsset = DataBase.Instance.bundle_stage.LoadAsset("daily" + ss, typeof(TextAsset)) as TextAsset;
					
			for (j = 0; j < DataBase.Instance.dailyMetaNums[ss]; j++)
			{
				AddNeedList(DataBase.Instance.dailyMetaList[ss + "_" + j].name);
				AddGameMonList(DataBase.Instance.dailyMetaList[ss + "_" + j].name);
			}
					
			// imgnum picks the backgrounds: 1 and 2 share bg_daily1, 3 and 4 share bg_daily2, each
			// with its own inner background. Any other value queues bg_daily3 alone.
			switch (DataBase.Instance.weekStageNameList[SaveLoadManager.Instance.GetDailyTema().ToString()].imgnum)
			{
			case 1:
				AddNeedList("bg_daily1");
				AddNeedList("bg_dailyinner1");
				break;
			case 2:
				AddNeedList("bg_daily1");
				AddNeedList("bg_dailyinner2");
				break;
			case 3:
				AddNeedList("bg_daily2");
				AddNeedList("bg_dailyinner3");
				break;
			case 4:
				AddNeedList("bg_daily2");
				AddNeedList("bg_dailyinner4");
				break;
			default:
				AddNeedList("bg_daily3");
				break;
			}
			break;
		}
		case "infinity":
		{
			// Infinity data is keyed by stage and type, where the type is the saved infinitytype
			// value. int.Parse throws a FormatException if that saved text is not a whole number.
			int nowtema = SaveLoadManager.Instance.GetInfinityStage();
			int bgtype = int.Parse(SaveLoadManager.Instance.GetSaveData("infinitytype"));
			AddNeedList("bg_infinity" + DataBase.Instance.infinity_stagelist[nowtema + "_" + bgtype].bg);
					
			for (int i = 0; i < DataBase.Instance.infinity_stagelist[nowtema + "_" + bgtype].monster.Length; i++)
			{
				loadContinue = false;
						
				realName = DataBase.Instance.infinity_stagelist[nowtema + "_" + bgtype].monster[i];
						
				// Some monsters need companions loaded with them. The companions are queued in
				// this switch, and the monster itself is queued after it unless the flag was set.
				switch (realName)
				{
				case "monster_bomb":
					loadContinue = true;
					break;
				case "monster_cannon":
					realName = "monster_bossdoctor";
					break;
				case "monster_ghostmother":
					AddNeedList("monster_ghostbaby");
					AddGameMonList("monster_ghostbaby");
					break;
				case "monster_goblinwarrior":
					AddNeedList("monster_goblinbomber");
					AddGameMonList("monster_goblinbomber");
					break;
				case "monster_gabbywarrior":
					AddNeedList("monster_gabbybig");
					AddGameMonList("monster_gabbybig");
					break;
				case "monster_reapermagic":
					AddNeedList("monster_skeletonhead");
					AddGameMonList("monster_skeletonhead");
					AddNeedList("monster_grave");
					AddGameMonList("monster_grave");
					break;
				case "monster_skeletonarcher":
				// All three skeleton names bring in grave and skeletonhead. For
				// monster_skeletonhead itself, the later add does nothing new because both helpers
				// skip names already present.
				case "monster_skeletonwarrior":
				case "monster_skeletonhead":
					AddNeedList("monster_grave");
					AddGameMonList("monster_grave");
					AddNeedList("monster_skeletonhead");
					AddGameMonList("monster_skeletonhead");
					break;
				}
						
				if (loadContinue == false)
				{
					AddNeedList(realName);
					AddGameMonList(realName);
				}
			}
			break;
		}
		case "aibattle":
		{
			// The AI opponent's character and pets come from CommonValue. An empty string skips
			// that slot.
			if (CommonValue.Instance.game_aichar != string.Empty)
			{
				AddNeedList("char_" + CommonValue.Instance.game_aichar);
			}
					
			if (CommonValue.Instance.game_aipet0 != string.Empty)
			{
				AddNeedList("pet_" + CommonValue.Instance.game_aipet0);
			}
			if (CommonValue.Instance.game_aipet1 != string.Empty)
			{
				AddNeedList("pet_" + CommonValue.Instance.game_aipet1);
			}
				
			AddNeedList("bg_ai");
			break;
		}
		}
		
		yield return StartCoroutine("RealStartDownload");
	}
	
	/// <summary>
	/// Each Add helper appends only when the name is absent. Lists keep first-insertion order,
	/// repeated requests change nothing, and the check is a linear scan over the list.
	/// </summary>
	void AddRuneList(string name)
	{
		if (needRuneList.Contains(name) == false)
			needRuneList.Add(name);
	}

	void AddNeedList(string name)
	{
		if (needGameList.Contains(name) == false)
			needGameList.Add(name);
	}

	void AddNeedTextureList(string name)
	{
		if (needTextureList.Contains(name) == false)
			needTextureList.Add(name);
	}

	/// <summary>
	/// Writes to the shared DataBase list rather than a local one. StartInit clears this list at
	/// the start of every load.
	/// </summary>
	void AddGameMonList(string name)
	{
		if (DataBase.Instance.monsterAssetNameList.Contains(name) == false)
			DataBase.Instance.monsterAssetNameList.Add(name);
	}
	
	void AddGameSolList(string name)
	{
		if (DataBase.Instance.solidierAssetNameList.Contains(name) == false)
			DataBase.Instance.solidierAssetNameList.Add(name);
	}
	
	/// <summary>
	/// Fetches the three lists in turn, one bundle at a time: game bundles, then rune bundles, then
	/// textures. Each URL is downloadip + name + .unity3d, and the version comes from
	/// assetVersionList, so every queued name needs an entry there. The loop at the top waits until
	/// Unity's cache system is ready before using LoadFromCacheOrDownload.
	/// </summary>
	IEnumerator RealStartDownload()
	{
		while (Caching.ready == false)
		{
			yield return null;
		}

		for (int i3 = 0; i3 < needGameList.Count; i3++)
		{
			// LoadFromCacheOrDownload returns the cached copy when one exists for this URL and
			// version. A different version number causes a fresh download. The using block
			// disposes the request after each bundle.
			using (WWW www = WWW.LoadFromCacheOrDownload(CommonValue.Instance.downloadip + needGameList[i3] + ".unity3d", DataBase.Instance.assetVersionList[needGameList[i3]]))
			{
				yield return www;
				// A failed download opens the error popup, which goes back to Title.
				if (www.error == null)
				{
					// The bundle and the sprite collection from its main asset are stored under
					// the same name. Add rejects an existing key; StartInit clears these
					// dictionaries and the name lists hold no duplicates, so each name is added
					// once per load. Unload(false) then releases the bundle while keeping the
					// objects already loaded from it.
					DataBase.Instance.gameCollectAsset.Add(needGameList[i3], www.assetBundle);
					DataBase.Instance.gameCollect.Add(needGameList[i3], (www.assetBundle.mainAsset as GameObject).GetComponent<tk2dSpriteCollectionData>());
					www.assetBundle.Unload(false);
				}	
				else
				{
					// A failed name gets no dictionary entry, and the loop carries on with the
					// next bundle.
					BackGround.Instance.OpenErrorPopup("ASSETLOAD", 1);
				}
			}		
		}

		for (int i3 = 0; i3 < needRuneList.Count; i3++)
		{
			using ( WWW www = WWW.LoadFromCacheOrDownload(CommonValue.Instance.downloadip + needRuneList[i3] + ".unity3d", DataBase.Instance.assetVersionList[needRuneList[i3]]))
			{
				yield return www;
				if (www.error == null)
				{
					// Same pattern as the game bundles, stored in the rune dictionaries instead.
					DataBase.Instance.runeImgCollect.Add(needRuneList[i3], (www.assetBundle.mainAsset as GameObject).GetComponent<tk2dSpriteCollectionData>());
					DataBase.Instance.runeImgCollectAsset.Add(needRuneList[i3], www.assetBundle);
					www.assetBundle.Unload(false);
				}	
				else
				{
					BackGround.Instance.OpenErrorPopup("ASSETLOAD", 1);
				}
			}		
		}
			
		for (int i3 = 0; i3 < needTextureList.Count; i3++)
		{
			using (WWW www = WWW.LoadFromCacheOrDownload(CommonValue.Instance.downloadip + needTextureList[i3] + ".unity3d", DataBase.Instance.assetVersionList[needTextureList[i3]]))
			{
				yield return www;
				if (www.error == null)
				{
					// Texture bundles are stored without Unload, unlike the two lists above.
					// StartInit unloads them with Unload(true) at the start of the next load.
					DataBase.Instance.gameTexture.Add(needTextureList[i3], www.assetBundle);
				}		
				else
				{
					BackGround.Instance.OpenErrorPopup("ASSETLOAD", 1);
				}
			}
		}
	}

	/// <summary>
	/// Queues the main-story UI textures. When mainstory_type is stageopen, it also queues the
	/// background of the theme in mainstory_tema.
	/// </summary>
	IEnumerator LoadMainStoryPrefab()
	{
		AddNeedTextureList("texture_uipopup");
		AddNeedTextureList("texture_uimain");
		AddNeedTextureList("texture_uifunction2");
		AddNeedTextureList("texture_uimainstory1");
		AddNeedTextureList("texture_uimainstory2");
		AddNeedTextureList("texture_uimainstory3");

		if (CommonValue.Instance.mainstory_type == "stageopen")
		{
			AddNeedList("bg_tema" + CommonValue.Instance.mainstory_tema);
		}
		else if (CommonValue.Instance.mainstory_type == "gameclear")
		{
				
		}
		yield return StartCoroutine("RealStartDownload");
	}
	
	/// <summary>
	/// Queues the UI and game textures for the friend map scene, including the alert texture for
	/// the current language.
	/// </summary>
	IEnumerator LoadFriendPrefab()
	{
		AddNeedTextureList("texture_uipopup");
		AddNeedTextureList("texture_uimain");
		AddNeedTextureList("texture_uifunction1");
		AddNeedTextureList("texture_uifunction2");
		AddNeedTextureList("texture_uibigicon");
		AddNeedTextureList("texture_uialert_" + DataBase.Instance.GetXMLStringLanguageName());
		AddNeedTextureList("texture_uiiller");
		
		AddNeedTextureList("texture_game");
		AddNeedTextureList("texture_gameobj");
		yield return StartCoroutine("RealStartDownload");
	}

	/// <summary>
	/// Queues the textures the world battle scene uses, including the alert texture for the current
	/// language.
	/// </summary>
	IEnumerator LoadWorldBattlePrefab()
	{
		AddNeedTextureList("texture_uipopup");
		AddNeedTextureList("texture_uialert_" + DataBase.Instance.GetXMLStringLanguageName());
		AddNeedTextureList("texture_gameobj");
		AddNeedTextureList("texture_charskill");
		AddNeedTextureList("texture_uiiller");
		AddNeedTextureList("texture_uibigicon");
		AddNeedTextureList("texture_game");
		AddNeedTextureList("texture_uimain");
		AddNeedTextureList("texture_uiguild");
		yield return StartCoroutine("RealStartDownload");
	}

	/// <summary>
	/// Queues the three textures for the pig racing scene.
	/// </summary>
	IEnumerator LoadPigPrefab()
	{
		AddNeedTextureList("texture_uipopup");
		AddNeedTextureList("texture_game");
		AddNeedTextureList("texture_uimain");
		yield return StartCoroutine("RealStartDownload");
	}
	/// <summary>
	/// Queues the menu's textures. This is the longest fixed texture set in this class, and it
	/// includes the gacha box, build and monster illustration sets.
	/// </summary>
	IEnumerator LoadMenuPrefab()
	{
		AddNeedTextureList("texture_moniller2");
		AddNeedTextureList("texture_moniller1");
		AddNeedTextureList("texture_gachabox_eat");
		AddNeedTextureList("texture_gachabox");
		
		AddNeedTextureList("texture_buildiller8");
		AddNeedTextureList("texture_buildiller7");
		AddNeedTextureList("texture_buildiller6");
		AddNeedTextureList("texture_buildiller5");
		AddNeedTextureList("texture_buildiller4");
		AddNeedTextureList("texture_buildiller3");
		AddNeedTextureList("texture_buildiller2");
		AddNeedTextureList("texture_buildiller1");
		
		AddNeedTextureList("texture_game");
		AddNeedTextureList("texture_gameobj");
		AddNeedTextureList("texture_uimain");
		AddNeedTextureList("texture_uialert_" + DataBase.Instance.GetXMLStringLanguageName());
		AddNeedTextureList("texture_uifunction1");
		AddNeedTextureList("texture_uifunction2");
		AddNeedTextureList("texture_uiiller");
		AddNeedTextureList("texture_uibigicon");
		AddNeedTextureList("texture_uishop");
		AddNeedTextureList("texture_uipopup");
		AddNeedTextureList("texture_uiguild");
		yield return StartCoroutine("RealStartDownload");
	}


	/// <summary>
	/// Downloads text_other.unity3d with the version from assetVersionList cast to uint and a CRC
	/// of 0, which turns off the CRC check. On success the bundle goes into textBundle for
	/// StartInit to read. On failure textBundle keeps whatever it held before and the TEXTLOAD
	/// popup opens.
	/// </summary>
	public IEnumerator LoadTextOther() 
	{
		UnityWebRequest request = UnityWebRequest.GetAssetBundle(CommonValue.Instance.downloadip + "text_other.unity3d", (uint)DataBase.Instance.assetVersionList["text_other"], 0);
		
		// Wait for download to complete
		yield return request.Send();
		
		// Handle results
		if (request.error == null)
		{
			AssetBundle content = DownloadHandlerAssetBundle.GetContent(request);
			textBundle = content;
		}
		else
		{
			BackGround.Instance.OpenErrorPopup("TEXTLOAD", 1);
		}
	}
	
	/// <summary>
	/// Resets the progress state before Start and StartInit run.
	/// </summary>
	void Awake()
	{
		loadscene = false;
		value = 0;
	}
	
	/// <summary>
	/// Lights charList[value] through charList[t - 1] and then records t. Going from 5 to 10 turns
	/// on entries 5, 6, 7, 8 and 9. A t at or below value lights nothing but still sets value to t.
	/// </summary>
	void SetValue(int t)
	{
		for (int i = value; i < t; i++)
		{
			charList[i].SetActive(true);
		}
		
		value = t;
	}
	
	// Use this for initialization
	void Start ()
	{
		// StartInit is started by name, so the string must match the coroutine's method name.
		StartCoroutine("StartInit");
	}

	
	/// <summary>
	/// Runs the whole load. It frees the previous scene's assets, chooses the loading or search
	/// panel and, on the first Title pass, parses the text tables into DataBase. It then runs the
	/// setup and Load*Prefab coroutines for the target scene, connects or checks chat, and starts
	/// loading nextScene. Each yield waits for the step before it, so the order here is the order
	/// in which DataBase is filled.
	/// </summary>
	IEnumerator StartInit()
	{
		BackGround.Instance.isError = false;

		// Clearing mainTexture on the remembered NGUI and tk2d materials drops their links to
		// textures from bundles about to be unloaded. Null entries, including destroyed Unity
		// objects, are skipped.
		for (int i = 0; i < DataBase.Instance.memory_nguilist.Count; i++) 
		{
			if (DataBase.Instance.memory_nguilist[i] != null)
			{
				DataBase.Instance.memory_nguilist[i].spriteMaterial.mainTexture = null;		
			}
		}
		DataBase.Instance.memory_nguilist.Clear();

		for (int i = 0; i < DataBase.Instance.memory_tk2dlist.Count; i++)
		{
			if (DataBase.Instance.memory_tk2dlist[i] != null)
			{
				for (int j = 0; j < DataBase.Instance.memory_tk2dlist[i].materials.Length; j++)
				{
					DataBase.Instance.memory_tk2dlist[i].materials[j].mainTexture = null;	
				}
			}
		}
		DataBase.Instance.memory_tk2dlist.Clear();
			
		// The bool test skips entries whose bundle is null or destroyed. Unload(true) also
		// destroys every object loaded from the bundle. The dictionaries are cleared only after
		// these loops, because removing keys while enumerating Keys would break the enumeration.
		foreach (string key in DataBase.Instance.gameCollectAsset.Keys)
		{
			if (DataBase.Instance.gameCollectAsset[key])
				DataBase.Instance.gameCollectAsset[key].Unload(true);
		}
		
		foreach (string key in DataBase.Instance.runeImgCollectAsset.Keys)
		{
			if (DataBase.Instance.runeImgCollectAsset[key])
				DataBase.Instance.runeImgCollectAsset[key].Unload(true);
		}

		DataBase.Instance.runeImgCollect.Clear();
		DataBase.Instance.runeImgCollectAsset.Clear();
		
		DataBase.Instance.gameCollect.Clear();
		DataBase.Instance.gameCollectAsset.Clear();
		
		// Both asset-name lists start empty here and are refilled by AddGameMonList and
		// AddGameSolList during this load.
		DataBase.Instance.monsterAssetNameList.Clear();
		DataBase.Instance.solidierAssetNameList.Clear();
		
		foreach (string key in DataBase.Instance.gameTexture.Keys)
		{
			if (DataBase.Instance.gameTexture[key])
				DataBase.Instance.gameTexture[key].Unload(true);
		}
		DataBase.Instance.gameTexture.Clear();
		
		
		// With the bundles unloaded and the material links cleared, unused assets and managed
		// garbage are released before new bundles are fetched.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		// The download name lists start empty for this load, and the Add helpers refill them.
		needTextureList.Clear();
		needGameList.Clear();
		
		// WorldBattle shows the search panel with its slider. Every other scene shows the loading
		// panel, matching the two branches in Update.
		if (SceneManager.Instance.nextScene == "WorldBattle")
		{
			root_loading.SetActive(false);
			root_search.SetActive(true);
		}
		else
		{
			root_loading.SetActive(true);
			root_search.SetActive(false);
		}
		
		if (SceneManager.Instance.nextScene == "Title")
		{
			SaveLoadManager.Instance.client.mapMsgObj.SetActive(false);
			SaveLoadManager.Instance.client.game_chat_icon.SetActive(false);
		}
		
		// Clearing firstChat here makes the chat block at the end take its first-time branch
		// again, which shows the chat objects and calls ChatConnect.
		if (SceneManager.Instance.initChat)
		{
			SceneManager.Instance.initChat = false;
			SceneManager.Instance.firstChat = false;
			SaveLoadManager.Instance.client.mapMsgObj.SetActive(false);
			SaveLoadManager.Instance.client.game_chat_icon.SetActive(false);
		}
		
		SaveLoadManager.Instance.client.RemoteClose();
		SaveLoadManager.Instance.client.DepthInit("Loading");
		
		// Text tables are parsed only when leaving Title for Menu or ToolGame, and only while
		// firstLoad is false. firstLoad is set afterwards, so later passes skip this block.
		if (SceneManager.Instance.nowScene == "Title")
		{
			if (SceneManager.Instance.nextScene == "Menu" || SceneManager.Instance.nextScene == "ToolGame")
			{
				BackGround.Instance.isError = false;

				savePath = Application.persistentDataPath;
				if (SceneManager.Instance.firstLoad == false)
				{
					DataBase.Instance.SetRuneEnumlist();

					TextAsset list;
					// In tool mode the list comes from Resources. Otherwise LoadTextOther must
					// finish first, because the list and every table are read from textBundle.
					if (SceneManager.Instance.isTool)
					    list = Resources.Load("Stage/other/downloadlist") as TextAsset;
					else
					{
						yield return StartCoroutine("LoadTextOther");
						list = textBundle.LoadAsset("downloadlist", typeof(TextAsset)) as TextAsset;
					}

					StringReader reader = new StringReader(list.text);
					string line;
					TextAsset t = null;
					// Each line has the form name/kind. Kind 0 loads the name as is, kind 1
					// appends _ and the language name, and kind 2 appends _ and the market name,
					// so gamedata/0 loads gamedata. A line without '/' throws at arr[1], and any
					// other kind leaves t holding the previous line's asset.
					while ((line = reader.ReadLine()) != null)
					{
						string[] arr = line.Split(new char[] { '/' });

						if (arr[1] == "0")
						{
							t = GetStringTextAsset(textBundle, arr[0]);
						}
						else if (arr[1] == "1")
						{
							t = GetStringTextAsset(textBundle, arr[0] + "_" + DataBase.Instance.GetXMLStringLanguageName());
						}
						else if (arr[1] == "2")
						{
							t = GetStringTextAsset(textBundle, arr[0] + "_" + DataBase.Instance.GetXMLStringMarketName());
						}

						TextAsset info_t;

						// The name picks which DataBase parser receives the text, and names not
						// listed here are read but ignored. Where several names share one parser,
						// it is called once for each file.
						switch (arr[0])
						{
							//서버로드
							case "gamedata":
								DataBase.Instance.SetGameData(t.text); 
							break;
							case "redsocks_shop": 
								DataBase.Instance.SetRedSocksShop(t.text);  
							break;
							case "shop_deco": 
								DataBase.Instance.SetShopDeco(t.text);  
							break;
							case "shop_potion": 
								// Some tables pair with a per-language string file named after the
								// table plus _string_ and the language name. That file's text is
								// passed as the second argument.
								info_t = GetStringTextAsset(textBundle, "shop_potion_string_" + DataBase.Instance.GetXMLStringLanguageName());
								DataBase.Instance.SetShopPotion(t.text, info_t.text);  
							break;
							case "shop_inapp": 
								DataBase.Instance.SetShopInApp(t.text);  
							break;
							case "charnamelist": 
								DataBase.Instance.SetCharName(t.text);  
							break;
							case "gameevent": 
								DataBase.Instance.SetEventList(t.text);  
							break;
							case "newattend": 
								DataBase.Instance.SetNewAttend(t.text);  
							break;
							case "event": 
								DataBase.Instance.SetEvent(t.text);  
							break;
							case "doghelp": 
								DataBase.Instance.SetDogHelp(t.text);  
							break;
							case "bosspage": 
								DataBase.Instance.SetBossPage(t.text);  
							break;
							
							//서버에서 로드
							case "supportmission_title":
								DataBase.Instance.SetSupportMissionTitle(t.text);
							break;
							case "supportmission_questlist":
								DataBase.Instance.SetSupportMissionInfo(t.text);
							break;
							case "mainmission":
								DataBase.Instance.SetMainMission(t.text);
							break;
							case "mainmissiontext_10max":
							case "mainmissiontext_20max":
							case "mainmissiontext_30max":
							case "mainmissiontext_40max":
								DataBase.Instance.SetMainMissionText(t.text);
							break;
							case "dailymission":
								DataBase.Instance.SetDailyMission(t.text);
							break;
							case "treedelete":
								DataBase.Instance.SetTreeDelete(t.text);
							break;
							
							
							
							case "guildskill": 
								info_t = GetStringTextAsset(textBundle, "guildskill_string_" + DataBase.Instance.GetXMLStringLanguageName());
								DataBase.Instance.SetGuildSkill(t.text, info_t.text);
							break;
							case "guildupgrade": 
								DataBase.Instance.SetGuildUpgrade(t.text); 
							break;
							
							
							case "attend":
								DataBase.Instance.SetAttend(t.text); 
							break;
							case "goldcart":
								DataBase.Instance.SetGoldCart(t.text); 
							break;
							
							case "buildinfo": 
								info_t = GetStringTextAsset(textBundle, "buildinfo_string_" + DataBase.Instance.GetXMLStringLanguageName());
								DataBase.Instance.SetBuildInfo(t.text, info_t.text); 
							break;
							case "buildstat_arrowtower":
							case "buildstat_barracks_movie":
							case "buildstat_blacksmith_blackplace":
							case "buildstat_boomtower":
							case "buildstat_deco":
							case "buildstat_electricmagictower":
							case "buildstat_firemagictower":
							case "buildstat_foodmine_foodstorage":
							case "buildstat_goldmine_goldstorage":
							case "buildstat_icemagictower":
							case "buildstat_itemstorage_lab":
							case "buildstat_myzip_tent":
							case "buildstat_postaa":
							case "buildstat_postbb":
							case "buildstat_postcc":
							case "buildstat_postdd":
							case "buildstat_thornmagictower":	
								DataBase.Instance.SetBuildStat(t.text);    
							break;
							case "myzipBuilding":
								DataBase.Instance.SetMyzipBuilding(t.text);    
							break;
							case "playerExp":
								DataBase.Instance.SetPlayerExp(t.text); 
							break;
							case "data_monsterNumber":
								DataBase.Instance.LoadMonsterNumber(t.text); 
							break;
							
							case "stageItemDrop":
								DataBase.Instance.SetItemDrop(t.text); 
							break;
							case "stageitemresult_tema_1":
							case "stageitemresult_tema_2":
							case "stageitemresult_tema_3":
							case "stageitemresult_tema_4":
							case "stageitemresult_tema_5":
							case "stageitemresult_tema_6":
							case "stageitemresult_tema_7":
							case "stageitemresult_tema_8":
							case "stageitemresult_tema_9":
								DataBase.Instance.SetItemResult(t.text);    
							break;
							
							case "infinity_stagelist_1_49":
							case "infinity_stagelist_50_99":
							case "infinity_stagelist_100_149":
							case "infinity_stagelist_150_199":
								DataBase.Instance.SetInfinityStage(t.text); 
							break;
							case "infinity_monster":
								DataBase.Instance.SetInfinityMonster(t.text); 
							break;
							case "infinity_hurdle":
								DataBase.Instance.SetInfinityHurdle(t.text); 
							break;
							case "infinity_seed":
								DataBase.Instance.SetInfinitySeed(t.text); 
							break;
							case "infinity_shop":
								DataBase.Instance.SetInfinityShop(t.text); 
							break;
							
							case "charinfo": 
								info_t = GetStringTextAsset(textBundle, "charinfo_string_" + DataBase.Instance.GetXMLStringLanguageName());
								DataBase.Instance.SetCharInfo(t.text, info_t.text); 
							break;
							case "charstat_hark":
							case "charstat_frank":
							case "charstat_miho":
							case "charstat_drain":
								DataBase.Instance.SetCharStat(t.text);    
							break;
							case "scrollinfo": 
								info_t = GetStringTextAsset(textBundle, "scrollinfo_string_" + DataBase.Instance.GetXMLStringLanguageName());
								DataBase.Instance.SetScrollInfo(t.text, info_t.text); 
							break;
							case "scrollStat":
								DataBase.Instance.SetScrollStat(t.text);    
							break;
							
							case "monsterstat_beeking_earth":
							case "monsterstat_beeking_fire":
							case "monsterstat_beesmall_air":
							case "monsterstat_beesmall_fire":
							case "monsterstat_beeworker_air":
							case "monsterstat_beeworker_water":
							case "monsterstat_devilblackbig_none":
							case "monsterstat_devilblacksmall_none":
							case "monsterstat_devilredbig_none":
							case "monsterstat_devilredsmall_none":
							case "monsterstat_gabbyarcher_fire":
							case "monsterstat_gabbybig_air":
							case "monsterstat_gabbybig_water":
							case "monsterstat_gabbybig_fire":
							case "monsterstat_gabbyred_fire":
							case "monsterstat_gabbyblue_water":
							case "monsterstat_gabbywarrior_water":
							case "monsterstat_gabbywarrior_earth":
							case "monsterstat_gabbywarrior_fire":
							case "monsterstat_ghost_fire":
							case "monsterstat_ghost_air":
							case "monsterstat_ghostbaby_air":
							case "monsterstat_ghostmother_air":
							case "monsterstat_ghoulfire_fire":
							case "monsterstat_ghoulsmallblack_air":
							case "monsterstat_ghoulsmallred_air":
							case "monsterstat_ghoulsword_fire":
							case "monsterstat_ghoulsword_water":
							case "monsterstat_goblinbig_air":
							case "monsterstat_goblinbig_water":
							case "monsterstat_goblinbigboxer_air":
							case "monsterstat_goblinbigboxer_water":
							case "monsterstat_goblinbighook_water":
							case "monsterstat_goblinbomber_earth":
							case "monsterstat_goblinbomber_fire":
							case "monsterstat_goblinbomber_water":
							case "monsterstat_goblinhammer_fire":
							case "monsterstat_goblinmagic_fire":
							case "monsterstat_goblinthrow_earth":
							case "monsterstat_goblinthrow_fire":
							case "monsterstat_goblinwarrior_earth":
							case "monsterstat_goblinwarrior_fire":
							case "monsterstat_goblinwarrior_water":
							case "monsterstat_goblinwing_air":
							case "monsterstat_goblinwing_earth":
							case "monsterstat_goblinwing_fire":
							case "monsterstat_grave_none":
							case "monsterstat_matbaby_earth":
							case "monsterstat_matfather_air":
							case "monsterstat_matfather_fire":
							case "monsterstat_matfather_water":
							case "monsterstat_matmother_earth":
							case "monsterstat_matmother_air":
							case "monsterstat_mummybig_water":
							case "monsterstat_mummysmall_earth":
							case "monsterstat_mummysmall_water":
							case "monsterstat_other":
							case "monsterstat_puppetbigblue_air":
							case "monsterstat_puppetbigblue_earth":
							case "monsterstat_puppetbigred_air":
							case "monsterstat_puppetbigred_fire":
							case "monsterstat_puppetbigred_water":
							case "monsterstat_puppetsmallblue_water":
							case "monsterstat_puppetsmallred_air":
							case "monsterstat_puppetsmallred_water":
							case "monsterstat_reaperdeathside_air":
							case "monsterstat_reaperdeathside_water":
							case "monsterstat_reapermagic_earth":
							case "monsterstat_reapermagic_water":
							case "monsterstat_skeletonarcher_earth":
							case "monsterstat_skeletonarcher_water":
							case "monsterstat_skeletonhead_air":
							case "monsterstat_skeletonhead_earth":
							case "monsterstat_skeletonhead_water":
							case "monsterstat_skeletonwarrior_air":
							case "monsterstat_skeletonwarrior_water":
							case "monsterstat_slimeair_air":
							case "monsterstat_slimeearth_earth":
							case "monsterstat_slimefire_fire":
							case "monsterstat_slimewater_water":
							case "monsterstat_squirrelbig_air":
							case "monsterstat_squirrelbig_water":
							case "monsterstat_squirrelfast_earth":
							case "monsterstat_squirrelsmall_earth":
							case "monsterstat_squirrelsmall_fire":
								DataBase.Instance.MonsterStatData(t.text);  
							break;
							
							
							case "monsterskilltext": 
								DataBase.Instance.SetMonsterSkillText(t.text); 
							break;
							
							case "solidierinfo": 
								info_t = GetStringTextAsset(textBundle, "solidierinfo_string_" + DataBase.Instance.GetXMLStringLanguageName());
								DataBase.Instance.SetSolidierInfo(t.text, info_t.text); 
							break;
							case "petinfo": 
								info_t = GetStringTextAsset(textBundle, "petinfo_string_" + DataBase.Instance.GetXMLStringLanguageName());
								DataBase.Instance.SetPetInfo(t.text, info_t.text); 
							break;
							case "petstat_jjugurijjuguri":
							case "petstat_waterlowest":
							case "petstat_waterlower":
							case "petstat_watermiddle0":
							case "petstat_watermiddle1":
							case "petstat_firelowest":
							case "petstat_firelower":
							case "petstat_firemiddle0":
							case "petstat_firemiddle1":
							case "petstat_airlowest":
							case "petstat_airlower":
							case "petstat_airmiddle0":
							case "petstat_airmiddle1":
							case "petstat_earthlowest":
							case "petstat_earthlower":
							case "petstat_earthmiddle0":
							case "petstat_earthmiddle1":
								DataBase.Instance.SetPetStat(t.text);  
							break;
							
							case "iteminfo": 
								DataBase.Instance.SetItemInfo(t.text); 
							break;
							case "runeinfo_private":
							case "runeinfo_public_1": 
							case "runeinfo_public_2": 
							case "runeinfo_public_3": 
							case "runeinfo_public_4": 
							case "runeinfo_public_5": 
							case "runeinfo_public_6": 
								// runeinfo names split on '_' into runeinfo, then private or
								// public, then an optional number. public_3 pairs with the
								// language's string file ending in _3, and private pairs with the
								// one ending in _private.
								string[] runeinfoArr  = arr[0].Split(new char[] { '_' });
								if (runeinfoArr[1] == "private")
									info_t = GetStringTextAsset(textBundle, "runeinfo_string_" + DataBase.Instance.GetXMLStringLanguageName() +  "_private");
								else
									info_t = GetStringTextAsset(textBundle, "runeinfo_string_" + DataBase.Instance.GetXMLStringLanguageName() + "_" + runeinfoArr[2]);
								DataBase.Instance.SetRuneInfo(t.text, info_t.text); 
							break;
							
							case "runetext_private":
							case "runetext_public":
								DataBase.Instance.SetRuneText(t.text); 
							break;
							
							case "runesocketprice":
								DataBase.Instance.SetRuneSocketPrice(t.text); 
							break;
							
							case "runeremodelinfo":
								DataBase.Instance.SetRuneRemodelInfo(t.text); 
							break;
							case "runeremodelinfo_string":
								DataBase.Instance.SetRuneRemodelString(t.text); 
							break;
							case "bookrune":
								DataBase.Instance.SetBookRune(t.text); 
							break;
							
							case "monsterinfo": 
								info_t = GetStringTextAsset(textBundle, "monsterinfo_string_" + DataBase.Instance.GetXMLStringLanguageName());
								DataBase.Instance.SetMonsterInfo(t.text, info_t.text); 
							break;
							
							case "monsterhaveskill": 
								DataBase.Instance.SetMonsterHaveSkill(t.text); 
							break;
							
							case "monsterskilldata": 
								DataBase.Instance.SetMonsterSkillDB(t.text); 
							break;
							
							case "solidierSkillList":
								DataBase.Instance.SetSolidierSkill(t.text);
							break;
							
							case "filter": 
								DataBase.Instance.LoadFilterSet(t.text); 
							break;
							
							case "stagegate": 
								DataBase.Instance.SetIngameGate(t.text); 
							break;
							
							case "barracks_shieldelemental":
							case "barracks_goblinwarrior":
							case "barracks_skeletonarcher":
							case "barracks_goblinbig":
							case "barracks_goblinmagic":
							case "barracks_gabbywarrior":
							case "barracks_mummybig":
							case "barracks_reapermagic":
								DataBase.Instance.SetSolidierStat(t.text); 
							break;
							
							case "stagemeta_tema_1":
							case "stagemeta_tema_2":
							case "stagemeta_tema_3":
							case "stagemeta_tema_4":
							case "stagemeta_tema_5":
							case "stagemeta_tema_6":
							case "stagemeta_tema_7":
							case "stagemeta_tema_8":
							case "stagemeta_tema_9":
								DataBase.Instance.StageMetaSet(t.text); 
							break;
							
							case "stagescore_tema_1":
							case "stagescore_tema_2":
							case "stagescore_tema_3":
							case "stagescore_tema_4":
							case "stagescore_tema_5":
							case "stagescore_tema_6":
							case "stagescore_tema_7":
							case "stagescore_tema_8":
							case "stagescore_tema_9":
								DataBase.Instance.SetStageScore(t.text); 
							break;
							
							case "dailymeta_1":
							case "dailymeta_2_3":
							case "dailymeta_4_5":
							case "dailymeta_6":
							case "dailymeta_7_8":
							case "dailymeta_9":
							case "dailymeta_10":
							case "dailymeta_11":
							case "dailymeta_12":
							case "dailymeta_13_14":
							case "dailymeta_15_16":
								DataBase.Instance.DailyMetaSet(t.text); 
							break;
							
							case "weekStageInfo": 
								DataBase.Instance.SetWeekInfo(t.text); 
							break;
							
							case "weekStageList": 
								DataBase.Instance.SetWeekList(t.text); 
							break;
							
							
							case "weekstagenamelist": 
								DataBase.Instance.SetWeekNameList(t.text); 
							break;
							
							
							// Each pig race file goes to SetPigPlayer with the number from its
							// name, from 1 to 10.
							case "pigRace1": 
								DataBase.Instance.SetPigPlayer(1, t.text); 
							break;
							case "pigRace2": 
								DataBase.Instance.SetPigPlayer(2, t.text); 
							break;
							case "pigRace3": 
								DataBase.Instance.SetPigPlayer(3, t.text); 
							break;
							case "pigRace4": 
								DataBase.Instance.SetPigPlayer(4, t.text); 
							break;
							case "pigRace5": 
								DataBase.Instance.SetPigPlayer(5, t.text); 
							break;
							case "pigRace6": 
								DataBase.Instance.SetPigPlayer(6, t.text); 
							break;
							case "pigRace7": 
								DataBase.Instance.SetPigPlayer(7, t.text); 
							break;
							case "pigRace8": 
								DataBase.Instance.SetPigPlayer(8, t.text); 
							break;
							case "pigRace9": 
								DataBase.Instance.SetPigPlayer(9, t.text); 
							break;
							case "pigRace10": 
								DataBase.Instance.SetPigPlayer(10, t.text); 
							break;
						}
					}
					// The first progress marker lights once every listed table has been handed to
					// DataBase.
					SetValue(1);

					// Unload(true) also destroys the TextAssets loaded from the bundle, after
					// their text has been passed to DataBase. In tool mode this code never loads
					// the bundle, and the check skips it.
					if (textBundle) 
					{
						textBundle.Unload(true);
					}


					// For this country, notice lines are fetched through BackGround.StartWWW, and
					// each line becomes an event entry with two empty strings. A reply of exactly
					// error opens EVENTLOAD with 0, and a request error opens it with 1. The
					// callback reuses the outer line variable while reading.
					if (DataBase.Instance.selectCountry == TYPE_COUNTRY.IRAN)
					{
						BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
						{
							if (iserror == false)
							{
								if (wwwtext == "error")
								{
									BackGround.Instance.OpenErrorPopup("EVENTLOAD", 0);
									return;
								}
								StringReader reader2 = new StringReader(wwwtext);
								while ((line = reader2.ReadLine()) != null)
								{
									DataBase.Instance.eventlist.Add(new DataBase._tagEvent(line, string.Empty, string.Empty));
								}
							}
							else
							{
								BackGround.Instance.OpenErrorPopup("EVENTLOAD", 1);
							}
						};
						// The coroutine runs on BackGround.Instance, and this yield waits for the
						// request and its callback before the firstLoad flags are set.
						yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(null, "/notice.txt", "loadeventlist", sv, true));
					}

				}
				// Set only on the Title to Menu or ToolGame path, so the parsing block above runs
				// at most once while the flag stays true.
				SceneManager.Instance.firstLoad = true;
				SceneManager.Instance.firstServerLoad = true;
			}
		}

		// The SetValue calls below light markers up to fixed counts out of 32 as each step
		// completes, and every path finishes at SetValue(32).
		SetValue(5);
		if (SceneManager.Instance.nextScene == "Menu" || SceneManager.Instance.nextScene == "ToolGame")
		{
			// Coming back from Game or WorldBattle, KillSolidier finishes before the inventory and
			// other info are reloaded.
			if (SceneManager.Instance.nowScene == "Game" || SceneManager.Instance.nowScene == "WorldBattle")
			{
				yield return StartCoroutine(SaveLoadManager.Instance.KillSolidier());
			}
			
			SetValue(6);
			// The SetInfo_ coroutines run one after another, each finishing before the next
			// starts.
			yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_Inventory());
			
			SetValue(10);
			yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_EgnoreList());
			
			SetValue(12);
			yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_PigRaceInfo());
			
			SetValue(15);
			yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_MakeWait());
			
			SetValue(19);
			yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_Building());
			
			SetValue(23);
#region 서버에서 시간을 받아옴
			yield return StartCoroutine("GetServerTime");
#endregion			
			SetValue(27);
			// Tool mode always ends in ToolGame, whatever nextScene held.
			if (SceneManager.Instance.isTool)
			{
				yield return StartCoroutine("LoadToolGamePrefab");
				SceneManager.Instance.nextScene = "ToolGame";
			}
			else
			{
				// Tutorial value 0 sends the player into the first battle at theme 0 and stage 0.
				// Value 1 opens the world battle map with id_dreamtuto and the current supply. Any
				// other value goes to Menu. Overwriting nextScene here changes which scene the
				// final LoadSceneAsync opens.
				string tutoStr = SaveLoadManager.Instance.GetSaveData("tutorial");
				
				if (tutoStr == "0")
				{
					// selectstage must be stage before LoadGamePrefab runs, so that its switch
					// takes the stage branch. The tutorial flag then makes the stage number 0.
					DataBase.Instance.selectstage = "stage";
					SaveLoadManager.Instance.SetNowTema(0);
					SaveLoadManager.Instance.SetNowStage(0);
					yield return StartCoroutine("LoadGamePrefab");
					SceneManager.Instance.nextScene = "Game";
				}
				else if (tutoStr == "1")
				{
					CommonValue.Instance.worldbattle_id = CommonValue.Instance.id_dreamtuto;
					CommonValue.Instance.worldbattle_mycost = SaveLoadManager.Instance.GetSupply();
					yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_WorldBattleMap());
					yield return StartCoroutine("LoadWorldBattlePrefab");
					SceneManager.Instance.nextScene = "WorldBattle";					
				}
				else
				{
					yield return StartCoroutine("LoadMenuPrefab");
					SceneManager.Instance.nextScene = "Menu";
				}
			}
		}
		else if (SceneManager.Instance.nextScene == "Game")
		{
			// The battle setup and mode were chosen before this scene was requested. Only the
			// asset download happens here.
			yield return StartCoroutine("LoadGamePrefab");
			SetValue(20);
		}
		else if (SceneManager.Instance.nextScene == "FriendMap")
		{
			// Friend map data is requested before its textures, then the server time is fetched.
			yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_FriendMap());
			
			SetValue(12);
			yield return StartCoroutine("LoadFriendPrefab");
			
			SetValue(20);
#region 서버에서 시간을 받아옴
			yield return StartCoroutine("GetServerTime");
#endregion
			SetValue(28);
		}
		else if (SceneManager.Instance.nextScene == "MainStory")
		{
			yield return StartCoroutine("LoadMainStoryPrefab");
			SetValue(12);
		}
		else if (SceneManager.Instance.nextScene == "WorldBattle")
		{
			searchloadingLabel.text = Language.Instance.GetText(673); // 세계대전 진입 중
			
			string tutoStr = SaveLoadManager.Instance.GetSaveData("tutorial");
			
			if (tutoStr == "1")
			{
				CommonValue.Instance.worldbattle_id = CommonValue.Instance.id_dreamtuto;
			}

			// An empty worldbattle_id skips both the map request and the asset download, and the
			// scene still loads.
			if (CommonValue.Instance.worldbattle_id != string.Empty)
			{
				yield return StartCoroutine(SaveLoadManager.Instance.SetInfo_WorldBattleMap());
				SetValue(19);
				yield return StartCoroutine("LoadWorldBattlePrefab");
			}
			SetValue(29);
		}
		else if (SceneManager.Instance.nextScene == "PigRacing")
		{
			yield return StartCoroutine("LoadPigPrefab");
			SetValue(19);
			
#region 서버에서 시간을 받아옴
			yield return StartCoroutine("GetServerTime");
#endregion
			SetValue(29);
		}

		// The first time through, chat objects are shown and the client is initialized. Later
		// loads only call ConnectCheck, except when heading to Title.
		if (SceneManager.Instance.firstChat == false)
		{
			SceneManager.Instance.firstChat = true;
			
			SaveLoadManager.Instance.client.mapMsgObj.SetActive(true);
			SaveLoadManager.Instance.client.game_chat_icon.SetActive(true);
			
			ChatConnect();
		}
		else
		{
			if (SceneManager.Instance.nextScene != "Title")
			{
				SaveLoadManager.Instance.client.ConnectCheck();
			}
		}
		SetValue(32);
		
		allSprite.SetActive(true);

		
		// loadscene is set before status is assigned, with no yield in between, so Update never
		// reads status before it exists. nowScene is updated first, so the next loading pass sees
		// this scene as the one it is leaving.
		loadscene = true;
		SceneManager.Instance.nowScene = SceneManager.Instance.nextScene;
		status = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SceneManager.Instance.nextScene);
		yield return status;
	}

	/// <summary>
	/// In tool mode the bundle argument is ignored and the asset is read from Resources under
	/// Stage/other. Otherwise it is loaded from the bundle by name. Because of the as cast, a
	/// missing asset gives null.
	/// </summary>
	TextAsset GetStringTextAsset(AssetBundle bundle, string assetname)
	{
		TextAsset t;
		if (SceneManager.Instance.isTool)
		{
			t = Resources.Load("Stage/other/" + assetname) as TextAsset;
		}
		else
		{
			t = bundle.LoadAsset(assetname, typeof(TextAsset)) as TextAsset;
		}
		return t;
	}

	/// <summary>
	/// The empty finally block catches nothing, so an exception from Init still reaches StartInit.
	/// </summary>
	void ChatConnect()
	{
		try
		{
			SaveLoadManager.Instance.client.Init();
		}
		finally {}
	}
	
	/// <summary>
	/// Fetches the server time page from CommonValue.Instance.ip into the www field and parses the
	/// body with DateTime.Parse. The reply must be a date the current culture accepts, or Parse
	/// throws. A request error opens the GETTIME popup and leaves serverTime unchanged.
	/// </summary>
	IEnumerator GetServerTime()
	{
		www = new WWW(CommonValue.Instance.ip + "USER/getServerTime.php");
		
		yield return www;
		if (www.error == null)
		{
			DataBase.Instance.serverTime = System.DateTime.Parse(www.text);
		}
		else
		{
			BackGround.Instance.OpenErrorPopup("GETTIME", 0);
		}
	}
	
	/// <summary>
	/// Writes the bytes of the www field, last set by GetServerTime, to the file under savePath.
	/// FileMode.Create replaces any existing file of that name.
	/// </summary>
	void SaveFile(string filename)
	{
		FileStream fStream = new FileStream(savePath + "/" + filename, FileMode.Create);
		fStream.Seek(0, SeekOrigin.Begin);
		fStream.Write(www.bytes, 0, www.bytes.Length);
		fStream.Close();
	}
	
	/// <summary>
	/// On the search panel the slider shows the step count, plus half the scene progress once
	/// loading has started; step 32 with progress 0.6 gives 32.3. Other scenes animate the loading
	/// label instead.
	/// </summary>
	void Update ()
	{
		if (SceneManager.Instance.nextScene == "WorldBattle")
		{
			if (loadscene)
			{
				searchslider.value = value + status.progress * 0.5f;
			}
			else
			{
				searchslider.value = value;
			}
		}
		else
		{
			time += Time.deltaTime;
			
			// The label shows one dot up to 0.2 s, two up to 0.4 s, three up to 0.6 s, two up to
			// 1.0 s and one up to 1.2 s. After that time resets, and on that frame the label keeps
			// its previous text.
			if (time < 0.2f)
				loadinglabel.text = Language.Instance.GetText(86) + ".";
			else if (time < 0.4f)
				loadinglabel.text = Language.Instance.GetText(86) + "..";
			else if (time < 0.6f)
				loadinglabel.text = Language.Instance.GetText(86) + "...";
			else if (time < 1f)
				loadinglabel.text = Language.Instance.GetText(86) + "..";
			else if (time < 1.2f)
				loadinglabel.text = Language.Instance.GetText(86) + ".";
			else
				time = 0;
		}
	}
}
