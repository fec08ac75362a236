/*
 * Sets up the main menu scene and keeps its timers running. Start hands this instance to the
 * SaveLoadManager and BackGround singletons and caches child components and the stage and boss
 * buttons. It then hides or shows icons by player level, tutorial step, tutorial triggers and
 * saved flags, and picks one entry flow: the tutorial, a loss popup, a camera move into a mode, or
 * opening a stage line. After that it starts coroutines and InvokeRepeating callbacks that compare
 * DataBase.Instance.serverTime with saved end times to update countdown labels and close timed
 * offers. The countdown methods share the scratch fields hour, min, sec, temptime and str.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class MenuManager : MonoBehaviour
{
	void Start ()
	{
		// Gives both singletons this menu as their menu reference before any other setup runs.
		SaveLoadManager.Instance.menuMng = this;
		BackGround.Instance.menuMng = this;
		gridRoot.gameObject.SetActive(false);

		// Per-visit state is cleared on every menu start, including both AI battle booster
		// choices.
		worldDrag = false;
		CommonValue.Instance.aibattle_booster_attack = false;
		CommonValue.Instance.aibattle_booster_shield = false;

		if(!SaveLoadManager.Instance.isIngEvent("cashplus"))
		{
			icon_pluscash.SetActive(false);
		}

		panel_rematch.SetActive(false);
		// The panel is moved back to the origin before it is hidden, so it starts centred when it
		// is next shown.
		panel_all.transform.localPosition = Vector3.zero;
		panel_all.SetActive(false);
		// Each panel's controller is looked up once here. CheckNewMission later uses
		// mng_mainmission, and ClickContinuePause uses mng_stageinfo.
		mng_stageinfo = panel_stageinfo.GetComponent<StageInfo>();
		mng_tuto = panel_tuto.GetComponent<TutorialManager>();
		mng_viewwindow = panel_viewWindow.GetComponent<ViewWindow>();
		mng_viewrune = panel_viewrune.GetComponent<ViewRune>();
		mng_packlevel = panel_packlevel.GetComponent<Package_Levelup>();
		mng_mainmission = panel_mainmission.GetComponent<MainMission>();
		mng_movie = panel_movie.GetComponent<Movie>();


		label_eventtime.text = string.Empty;

		label_bugle.text = SaveLoadManager.Instance.GetSaveData("bugle").ToString();
		label_mailcount.text = SaveLoadManager.Instance.GetSaveData("newmail").ToString();

		CommonValue.Instance.game_friendid = string.Empty;

		orthographicSize = worldcamera.ZoomFactor;
		// Binds the 20 stage slots through child names "1" to "20". Each slot needs the children
		// stageimg, label, backimg, star0, exparrow0 to exparrow2 and storyicon. If one is
		// missing, Find returns null and the chained call throws.
		for(int i=0; i<20; i++)
		{
			stageImage[i] = stageline.transform.Find((i+1).ToString()).gameObject;
			stageInImage[i] = stageImage[i].transform.Find("stageimg").GetComponent<tk2dSprite>();
			stagelabel[i] = stageImage[i].transform.Find("label").GetComponent<tk2dSprite>();
			stageBackImage[i] = stageImage[i].transform.Find("backimg").GetComponent<tk2dSprite>();
			stageStar1[i] = stageImage[i].transform.Find("star0").GetComponent<tk2dSprite>();
			stageExpArrow0[i] = stageImage[i].transform.Find("exparrow0").gameObject;
			stageExpArrow1[i] = stageImage[i].transform.Find("exparrow1").gameObject;
			stageExpArrow2[i] = stageImage[i].transform.Find("exparrow2").gameObject;
			stageStoryIcon[i] = stageImage[i].transform.Find("storyicon").gameObject;

			stageBox[i] = stagelinebox.transform.Find((i+1).ToString()).GetComponent<tk2dUIItem>();
			// tk2dUIItem's send-message hook routes a click on any stage box to OpenStageInfo on
			// this object.
			stageBox[i].sendMessageTarget = this.gameObject;
			stageBox[i].SendMessageOnClickMethodName = "OpenStageInfo";
		}

		// Binds the 22 boss tiles the same way, with clicks routed to OpenStageLine. Theme numbers
		// are 1-based, so btn_boss is indexed with tema-1 further down.
		for(int j=0; j<22; j++)
		{
			btn_boss[j] = bosstileboxRoot.transform.Find((j+1).ToString()).GetComponent<tk2dUIItem>();
			btn_boss[j].sendMessageTarget = this.gameObject;
			btn_boss[j].SendMessageOnClickMethodName = "OpenStageLine";
		}

		// A null or empty nickname shows a localised placeholder. In the normal flow it also opens
		// the nickname prompt.
		if(SaveLoadManager.Instance.GetSaveData ("nick") == null || SaveLoadManager.Instance.GetSaveData ("nick") == string.Empty)
		{
			label_nickname.text = Language.Instance.GetText (426);
		} else
		{
			label_nickname.text = SaveLoadManager.Instance.GetSaveData ("nick");
		}

		DataBase.Instance.killSolidier.Clear();

		isDrag = true;
		selectBuilding = null;
		backCol.SetActive(false);
		worldCol.gameObject.SetActive(false);
		stagebtn.gameObject.SetActive(false);
		stageline.gameObject.SetActive(false);
		stagelinebox.gameObject.SetActive(false);
		buildInfo.gameObject.SetActive(false);
		dontouch_buildinfo.SetActive(false);

		blueActionObj.SetActive(false);
		img_blueaction.gameObject.SetActive(false);

		AudioManager.Instance.Play(0,true, "bgm", 1, -1, false, 0);

		ChangeChar();

		// Handles a level-up left pending by the previous scene. At levels 5, 10, 15 and 20, the
		// same levels that unlock features below, the continue state and the pending stage opening
		// are cleared first. The flag is then consumed so the level-up plays only once.
		if(CommonValue.Instance.isNextLevelUp)
		{
			if(SaveLoadManager.Instance.GetPlayerLevel() == 20 || SaveLoadManager.Instance.GetPlayerLevel() == 10 || SaveLoadManager.Instance.GetPlayerLevel() == 15 || SaveLoadManager.Instance.GetPlayerLevel() == 5)
			{
				ClickContinuePause();
				CommonValue.Instance.ResetStageOpen();
			}

			StartLevelUp();
			CommonValue.Instance.isNextLevelUp = false;
		}

		// The gold cart icon is hidden here. SetBlueActionImg shows it again when its "GOLDCART"
		// animation ends.
		if(CommonValue.Instance.isNextGoldCartAlert)
		{
			CommonValue.Instance.isNextGoldCartAlert = false;
			obj_goldcart.SetActive(false);
			StartCoroutine(SetBlueActionImg(-300f, Language.Instance.GetText(219), "alert_cart", new Vector3(1218f,-237f,0f), "GOLDCART"));
		}

		if(CommonValue.Instance.GetContinueLife())
		{
			btn_continueexit.SetActive(true);
		}
		
		if(CommonValue.Instance.GetContinueResult())
		{
			StartContinueResult();
		}

		CommonValue.Instance.worldbattle_id = string.Empty;

		beforeResetTime = DataBase.Instance.serverTime;
		aliveTime = DataBase.Instance.serverTime;

		PigraceFirstCheck();
		GoldFirstCheck();
		SeasonCartFirstCheck();

		// Hides the dog helper in two cases: tutorial trigger 28 is recorded and GetMoryungHelp
		// returns 0, or the tutorial step is below 8. int.Parse throws if the saved step is not
		// numeric.
		if((SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|28|") && SaveLoadManager.Instance.GetMoryungHelp() == 0) || int.Parse(SaveLoadManager.Instance.GetSaveData("tutorial")) < 8)
		{
			obj_doghelp.SetActive(false);
		}

		// Level gates: pig race at 15, world battle icons at 5, daily at 10, AI battle at 20 and
		// infinity at 300. These lines only hide icons. SetBlueActionImg shows them again for the
		// matching type name.
		if(SaveLoadManager.Instance.GetPlayerLevel() < 15)
		{
			mainicon_pigrace.SetActive(false);
		}

		if(SaveLoadManager.Instance.GetPlayerLevel() < 5)
		{
			mainicon_worldbattle.SetActive(false);
			mainicon_worldbattlerecord.SetActive(false);
		}

		if(SaveLoadManager.Instance.GetPlayerLevel() < 10)
		{
			btn_daily.SetActive(false);
		}

		if(SaveLoadManager.Instance.GetPlayerLevel() < 20)
		{
			btn_ai.SetActive(false);
		}

		if(SaveLoadManager.Instance.GetPlayerLevel() < 300)
		{
			btn_infinity.SetActive(false);
		}

		// 길드
		if(SaveLoadManager.Instance.GetBuildIndexs("guild") == string.Empty)
		{
			mainicon_guild.SetActive(false);
		}

		if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|27|"))
		{
			mainicon_rematch.SetActive(false);
		}

		// Tutorial gates run after the level gates and can only hide more icons. A step below 5
		// also resets the island tree and sets the max theme and max stage to 0.
		string tutorialstep = SaveLoadManager.Instance.GetSaveData("tutorial");// "100" 는 튜토리얼 끝~
		if(int.Parse(tutorialstep) < 5)
		{
			mainicon_build.SetActive(false);
			islandMng.ZeroTree(1);
			SaveLoadManager.Instance.SetMaxTema(0);
			SaveLoadManager.Instance.SetMaxStage(0);
		}

		if(int.Parse(tutorialstep) < 8)
		{
			mainicon_mainmission.SetActive(false);
			mainicon_dailymission.SetActive(false);
			mainicon_supportmission.SetActive(false);
			mainicon_friend.SetActive(false);
			mainicon_guild.SetActive(false);
			mainicon_worldbattle.SetActive(false);
			mainicon_pigrace.SetActive(false);
		}

		// Any step other than "100" enters the tutorial. Example: a saved step "7" with max theme
		// 1 and max stage 1 is rewritten to "5", so progress is reset to 0 before
		// SelectTutorial("5").
		if(tutorialstep != "100")
		{
			CommonValue.Instance.ResetStageOpen();
			if(SaveLoadManager.Instance.GetMaxTema()==1 && SaveLoadManager.Instance.GetMaxStage()==1)
			{
				tutorialstep = "5";
			}
			if(tutorialstep == "5")
			{
				islandMng.ZeroTree(1);
				SaveLoadManager.Instance.SetMaxTema(0);
				SaveLoadManager.Instance.SetMaxStage(0);
			}
			isTutoing = true;
			panel_tuto.SetActive(true);
			panel_tuto.GetComponent<TutorialManager>().SelectTutorial(tutorialstep);
		} else
		{
			// The normal flow runs only when WorldTutoCheck returns true. A loss popup takes
			// precedence over the pending mode moves. Each Move coroutine pans the map to its
			// button and opens that mode, and selectstage is cleared so the move happens once.
			if(WorldTutoCheck())
			{
				//패배팝업 띄워주기
				if(CommonValue.Instance.openLose && !CommonValue.Instance.GetContinueLife())
				{
					rostWTF.SetActive(true);
					rostWTF.GetComponent<WantItem>().Init("lose");

					CommonValue.Instance.openLose = false;
				}
				else if(DataBase.Instance.selectstage == "aibattle")
				{
					StartCoroutine("MoveAI");
					DataBase.Instance.selectstage = string.Empty;
				}
				else if(DataBase.Instance.selectstage == "daily")
				{
					StartCoroutine("MoveDaily");
					DataBase.Instance.selectstage = string.Empty;
				}
				else if(DataBase.Instance.selectstage == "infinity")
				{
					StartCoroutine("MoveInfinity");
					DataBase.Instance.selectstage = string.Empty;
				}

				// -1 means "nothing pending" for openMode_Tema and for the tema fields checked
				// below. Each field is reset to -1 once it has been handled.
				if(CommonValue.Instance.openMode_Tema != -1)
				{
					StartModeOpen(CommonValue.Instance.openMode_Tema);
					CommonValue.Instance.openMode_Tema = -1;
				}

				bool isshaking = false;
				// Picks one starting view for the map, in this order: the theme star effect, the
				// stage line at the page holding nextInfoOpenStage, the selected theme's line, or
				// the camera over the first house. Example: nextInfoOpenStage 25 gives page
				// (25-1)/20 = 1, the second page of 20 slots.
				if(CommonValue.Instance.nextStarOpenTema != -1)
				{
					StartCoroutine("TemaEffect");
				} else if(CommonValue.Instance.nextInfoOpenTema != -1)
				{
					if(!isshaking)
						StartCoroutine(OpenStageLine(btn_boss[CommonValue.Instance.nextInfoOpenTema-1],  ((CommonValue.Instance.nextInfoOpenStage-1)/20)));
				} else if(CommonValue.Instance.selectTema != -1)
				{
					if(!isshaking)
						StartCoroutine(OpenStageLine(btn_boss[CommonValue.Instance.selectTema-1], -1));
				} else
				{
					if(!isshaking)
					{
						// The first index in the '|'-separated myzip list sets the position. The
						// column and row are scaled by 34 and -28. Example: row 3, column 5 gives
						// (170, -84).
						if(SaveLoadManager.Instance.GetBuildingCount("myzip", true) > 0)
						{
							int row = SaveLoadManager.Instance.GetBuildingPos("myzip_" + SaveLoadManager.Instance.GetBuildIndexs("myzip").Split('|')[0]).row;
							int col = SaveLoadManager.Instance.GetBuildingPos("myzip_" + SaveLoadManager.Instance.GetBuildIndexs("myzip").Split('|')[0]).col;
							dragMng.SetPos(new Vector2(col*34, -row*28));
						}
						else
						{
							dragMng.SetPos(Constants.MAP_CENTER_POS);
						}
					}
					CommonValue.Instance.ResetStageOpen();
				}

				// This check fires only if openLose is still set. That happens when the first
				// branch was skipped because a continue life was active. This branch also turns on
				// worldCol.
				if(CommonValue.Instance.openLose)
				{
					rostWTF.SetActive(true);
					worldCol.SetActive(true);
					rostWTF.GetComponent<WantItem>().Init("lose");
					CommonValue.Instance.openLose = false;
				}

				isTutoing = false;
				panel_tuto.SetActive(false);

				if(SaveLoadManager.Instance.GetSaveData("nick") == null || SaveLoadManager.Instance.GetSaveData("nick") == string.Empty)
				{
					OpenSetNick();
				}
			}
		}

		// Hides the island and boss for each theme that is not cleared, the theme whose star
		// effect is pending, and any theme above 5. Cleared themes below the max also lose their
		// land effect. Example: clearTema 3 keeps islands 1 to 3, and only islands 1 and 2 hide
		// landeffect_1 and landeffect_2.
		int clearTema = SaveLoadManager.Instance.GetMaxTema();
		for(int i=0; i<22; i++)
		{
			if((i+1) > clearTema || (i+1) == CommonValue.Instance.nextStarOpenTema)
			{
				temaIslandObj[i].SetActive(false);
				temaBossObj[i].SetActive(false);
			}

			if((i+1) > 5)
			{
				temaIslandObj[i].SetActive(false);
				temaBossObj[i].SetActive(false);
			}

			if((i+1) < clearTema)
			{
				temaIslandObj[i].transform.Find("landeffect_" + (i+1)).gameObject.SetActive(false);
			}
		}

		// LightEffect runs once, 60 seconds after Start.
		Invoke("LightEffect",60f);

		StartCoroutine("WaitList");

		// These are started by name so they can be stopped by name. SetConnectEventFinish stops
		// CheckConnectTime this way.
		StartCoroutine("CheckCloverTime");
		StartCoroutine("CheckAITime");
		StartCoroutine("CheckDailyTime");
		StartCoroutine("CheckPigTime");
		StartCoroutine("GoldTimeCheck");
		StartCoroutine("SeasonCartTimeCheck");

		StartCoroutine("SetMainMission");

		// The connect-time event runs only while its event is active, the reward is not yet
		// claimed and fewer than 7 connect days are recorded.
		if(SaveLoadManager.Instance.isIngEvent("1time7day") && int.Parse(SaveLoadManager.Instance.GetSaveData("connectsuccess")) == 0 && int.Parse(SaveLoadManager.Instance.GetSaveData("connectday")) < 7)
		{
			obj_eventtime.SetActive(true);
			objcol_eventtime.SetActive(true);
			StartCoroutine("CheckConnectTime");
		} else
		{
			obj_eventtime.SetActive(false);
			objcol_eventtime.SetActive(false);
		}
		if(SaveLoadManager.Instance.GetSaveData("viewnewattend") != "1")
		{
			obj_newattend.SetActive(false);
		}

		// When newattend is "1", this opens the event screen and shows the LiveOps "worldnotice"
		// popup on iOS and Android only. It also sets every notice option to 1, so the notice loop
		// below creates all notices.
		if(SaveLoadManager.Instance.GetSaveData("newattend") == "1")
		{
			OpenEvent();

			switch(Application.platform)
			{
			case RuntimePlatform.IPhonePlayer:
				LiveOpsPluginIOS.LiveOpsPopupShowPopups("worldnotice");
				break;
			case RuntimePlatform.Android:
				IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("worldnotice");
				break;
			}

			for(int i=0; i<DataBase.Instance.gameNoticeList.Count; i++)
			{
				SaveLoadManager.Instance.SetOption(DataBase.Instance.gameNoticeList[i], 1);
			}

			mainEvent.SetStart(true);
			if(SaveLoadManager.Instance.GetSaveData("viewnewattend") == "1")
			{
				OpenNewEvent();
			}
		} else
		{
			mainEvent.SetStart(false);
		}

		// 월간플래티넘
		if(!CommonValue.isStringNull(SaveLoadManager.Instance.GetSaveData("monthcash")))
		{
			OpenMonthPack();
		}

		OpenPackIcon();

		//반짝이
		obj_banjjack.SetActive(false);
		// The sparkle pack stays hidden unless a saved end time is still in the future.
		// DateTime.Parse throws on a value it cannot read.
		if(!CommonValue.isStringNull(SaveLoadManager.Instance.GetSaveData("banjjack_endtime")))
		{
			DateTime endtime = DateTime.Parse(SaveLoadManager.Instance.GetSaveData("banjjack_endtime"));
			if(endtime > DataBase.Instance.serverTime)
			{
				if(SaveLoadManager.Instance.GetSaveData("openbanjjack") == "1")
				{
					OpenBanjjackPack();
				}
				StartCoroutine("BanJjackTimeCheck");
				obj_banjjack.SetActive(true);
			}
		}
		// 캐릭터팩
		if(SaveLoadManager.Instance.GetSaveData("openpackchar") == "1")
		{
			OpenCharacterPack();
		}

		// Notices are built once per session, and only outside the tutorial. The arrays keep one
		// slot per notice, left null for skipped ones. Each created notice gets 70 plus a running
		// noticeindex, so the notices shown get consecutive numbers.
		if(!isTutoing && !panel_tuto.activeSelf && CommonValue.Instance.firstview)
		{
			CommonValue.Instance.firstview = false;

			panel_notice = new GameObject[DataBase.Instance.gameNoticeList.Count];
			mng_notice = new MSBNotice[DataBase.Instance.gameNoticeList.Count];
			for(int i=0; i<DataBase.Instance.gameNoticeList.Count; i++)
			{
				panel_notice[i] = null;
				mng_notice[i] = null;
				if(SaveLoadManager.Instance.GetOption(DataBase.Instance.gameNoticeList[i])==0)
					continue;
				// A loading-list entry wraps the synchronous load, instantiation and init of each
				// notice.
				DataBase.Instance.AddLoadingList("CREATE_NOTICE");

				GameObject gameobj = Instantiate(Resources.Load("UI_MENU/NOTICE")) as GameObject;
				gameobj.transform.parent = allPanelBack.transform;
				gameobj.transform.localScale = Vector3.one;

				MSBNotice mng = gameobj.GetComponent<MSBNotice>();
				mng.StartInit(this, DataBase.Instance.gameNoticeList[i], 70+noticeindex);

				DataBase.Instance.DeleteLoadingList("CREATE_NOTICE");

				panel_notice[i] = gameobj;
				mng_notice[i] = mng;

				noticeindex++;
			}
		}

		obj_worldattacktime.SetActive(false);
		// The timer object is hidden first, so it appears again only if CheckWorldbattleShield
		// starts a countdown.
		CheckWorldbattleShield();

		RefreshMoney();
		RefreshSupply();
		RefreshClover();
		RefreshCharExp();
		RefreshCharCount();
		RefreshGuild();

		if(SaveLoadManager.Instance.GetCafeView() == 0)
		{
			SaveLoadManager.Instance.SetCafeView(true);
		}
	}

	/// <summary>
	/// Adds one to the number on the label instead of re-reading the save data. It throws if the
	/// label does not hold an integer.
	/// </summary>
	public void RefreshMailCount()
	{
		int mailcount = int.Parse(label_mailcount.text);
		label_mailcount.text = (mailcount+1).ToString();
	}

	/// <summary>
	/// Both pack icons are hidden first, so a repeat call also hides packs no longer owned. The
	/// level-up pack also honours the notview_levelup opt-out.
	/// </summary>
	public void OpenPackIcon()
	{
		obj_pack_monthcash.SetActive(false);
		if(SaveLoadManager.Instance.GetSaveData("havepack_monthcash") == "1")
		{
			obj_pack_monthcash.SetActive(true);
		}

		obj_pack_levelup.SetActive(false);
		if(SaveLoadManager.Instance.GetSaveData("havepack_levelup") == "1")
		{
			if(SaveLoadManager.Instance.GetSaveData("notview_levelup") != "1")
			{
				obj_pack_levelup.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Ticks once per second against server time until the saved end time passes, then shows the
	/// expiry popup and hides the icon.
	/// </summary>
	IEnumerator BanJjackTimeCheck()
	{
		DateTime endtime = DateTime.Parse(SaveLoadManager.Instance.GetSaveData("banjjack_endtime"));
		while(true)
		{
			// Once the sale has ended this shows the expired popup, hides the icon and ends only
			// this coroutine.
			if(DateTime.Compare(DataBase.Instance.serverTime, endtime) > 0)
			{
				OpenPopupWindow(Language.Instance.GetText(435));
				
				obj_banjjack.gameObject.SetActive(false);
				break;
			}

			totalSec = (int)(endtime - DataBase.Instance.serverTime).TotalSeconds;
			if(totalSec < 0)
			{
				obj_banjjack.SetActive(false);
				break;
			}
			// Example: 3725 seconds left gives hour 1, min 2, sec 5, shown as 01:02:05. With 125
			// seconds left the hour part is dropped and 02:05 is shown.
			hour = Mathf.FloorToInt(totalSec/3600);
			min = Mathf.FloorToInt((totalSec%3600)/60);
			sec = Mathf.FloorToInt(totalSec%60);

			if(hour == 0)
			{
				label_banjjack_time.text = string.Format("{0:00}:{1:00}", min, sec);
			} else
			{
				label_banjjack_time.text = string.Format("{0:00}:{1:00}:{2:00}", hour,min,sec);
			}
			yield return(new WaitForSeconds(1f));
		}
	}

	/// <summary>
	/// Shows a banner at height y. For any image other than "none", the image pops from scale 2 to
	/// 2.2, returns to 1 with a UI shake and a sound, then tweens to uicreatepos over 0.5 s. After
	/// that the icon named by typename is revealed. A null or unknown typename reveals nothing.
	/// With "none", the banner just stays for one second.
	/// </summary>
	public IEnumerator SetBlueActionImg(float y, string bluetext, string imgname, Vector3 uicreatepos, string typename)
	{
		blueActionObj.SetActive(true);
		blueActionObj.transform.localPosition = new Vector3(640,y,0);

		label_blueaction.text = bluetext;
		label_blueaction.MakePixelPerfect();

		if(imgname != "none")
		{
			img_blueaction.gameObject.SetActive(true);
			img_blueaction.transform.localPosition = new Vector3(640,-145,0);
			
			img_blueaction.spriteName = imgname;
			img_blueaction.MakePixelPerfect();
			
			img_blueaction.transform.localScale = Vector3.one * 2f;
			
			yield return(new WaitForSeconds(0.5f));
			
			img_blueaction.transform.localScale = Vector3.one * 2.2f;

			yield return(new WaitForSeconds(0.1f));
			
			while(true)
			{
				pos = img_blueaction.transform.localScale;
				pos.x -= 0.05f;
				pos.y -= 0.05f;
				if(pos.x < 1f)
				{
					pos = Vector3.one;
					img_blueaction.transform.localScale = pos;
					uiShake.SetOption(0.05f, 10f);
					uiShake.SetBeforePos(Vector3.zero);
					uiShake.StartLTopRBottomShake(0.3f);
					break;
				}
				img_blueaction.transform.localScale = pos;
			}
			
			yield return(new WaitForSeconds(0.3f));
			
			AudioManager.Instance.Play(49, false, "effect", 3);
			
			img_blueaction.GetComponent<TweenPosition>().ResetToBeginning();
			img_blueaction.GetComponent<TweenPosition>().from = new Vector3(640,-145,0);
			img_blueaction.GetComponent<TweenPosition>().to = uicreatepos;
			img_blueaction.GetComponent<TweenPosition>().duration = 0.5f;
			img_blueaction.GetComponent<TweenPosition>().PlayForward();

			yield return(new WaitForSeconds(1f));

			img_blueaction.gameObject.SetActive(false);
			if(typename != null)
			{
				switch(typename)
				{
				case "GOLDCART":
					obj_goldcart.SetActive(true);
					break;
				case "FRIEND":
					mainicon_friend.SetActive(true);
					break;
				case "PIGRACE":
					mainicon_pigrace.SetActive(true);
					break;
				case "WORLDBATTLE":
					mainicon_worldbattle.SetActive(true);
					break;
				case "GUILD":
					mainicon_guild.SetActive(true);
					break;
				case "BUILD":
					mainicon_build.SetActive(true);
					break;
				case "MAINQUEST":
					mainicon_mainmission.SetActive(true);
					break;
				case "DAILYMISSION":
					mainicon_dailymission.SetActive(true);
					break;
				case "SUPPORTMISSION":
					mainicon_supportmission.SetActive(true);
					break;
				case "WORLDBATTLERECORD":
					mainicon_worldbattlerecord.SetActive(true);
					break;
				case "REMATCH":
					mainicon_rematch.SetActive(true);
					break;
				case "AIBATTLE":
					btn_ai.SetActive(true);
					break;
				case "INFINITY":
					btn_infinity.SetActive(true);
					break;
				case "DAILY":
					btn_daily.SetActive(true);
					break;
				}
			}
		} else
		{
			yield return(new WaitForSeconds(1f));
		}
	
		blueActionObj.SetActive(false);
	}

	/// <summary>
	/// A shield item that has not expired takes priority and starts the item countdown. If the item
	/// entry exists but has expired, nothing is started and the attack-time shield is not checked
	/// either. Without an item entry, a saved last-attack time starts the attack-based countdown.
	/// </summary>
	public void CheckWorldbattleShield()
	{
		if(SaveLoadManager.Instance.potionList.ContainsKey("battleshield"))
		{
			if(DataBase.Instance.serverTime < DateTime.Parse(SaveLoadManager.Instance.potionList["battleshield"].endtime))
			{
				isWorldShield = true;
				worldbattleItemTime = SaveLoadManager.Instance.potionList["battleshield"].endtime;
				SetWorldbattleItemTime();
				InvokeRepeating("SetWorldbattleItemTime", 1f, 1f);
			}
		} else
		{
			worldbattleAttackTime = SaveLoadManager.Instance.GetSaveData("worldbattle_attacktime");
			isWorldShield = false;
			if(!CommonValue.isStringNull(worldbattleAttackTime))
			{
				isWorldShield = true;
				SetWorldbattleAttackTime();
				InvokeRepeating("SetWorldbattleAttackTime", 1f, 1f);
			}
		}
	}
	private void SetWorldbattleAttackTime()
	{
		// Elapsed time since the last attack is compared with worldbattle_shieldhour hours, and
		// the remaining time is the limit minus the elapsed time. Example: a 24-hour limit with
		// 3600 s elapsed leaves 82800 s, which is 0 days, 23 hours, 0 minutes and 0 seconds, shown
		// as " 23" plus the hour text.
		temptime = (float)(DataBase.Instance.serverTime - DateTime.Parse(worldbattleAttackTime)).TotalSeconds;
		if(temptime < int.Parse(DataBase.Instance.gamedataList["worldbattle_shieldhour"]) * 3600)
		{
			temptime = (int.Parse(DataBase.Instance.gamedataList["worldbattle_shieldhour"]) * 3600) - temptime;
			if(temptime < 0) temptime = 0;

			days = (int)(temptime / (86400)); // Days
			hours = (int)((temptime % 86400) / 3600); // Hours
			minute = (int)((temptime % 86400 % 3600) / 60); // Minute
			second = (int)((temptime % 86400 % 3600 % 60)); // Second

			// Days and hours appear when non-zero. Minutes appear only under a day. Seconds appear
			// only under an hour, and are left out when minutes are set and seconds are 0.
			str = string.Empty;
			if(days > 0)
			{
				str = str + days + Language.Instance.GetText(37);
			}
			if(hours > 0)
			{
				str = str + " " + hours + Language.Instance.GetText(38);
			}
			if(days == 0 && minute > 0)
			{
				str = str + " " + minute + Language.Instance.GetText(39);
			}
			if(days == 0 && hours == 0)
			{
				if((minute == 0 && second >= 0) || (minute > 0 && second > 0))
				{
					str = str + " " + second + Language.Instance.GetText(40);
				}
			}
			label_worldattacktime.text = str;
			label_worldattacktime.MakePixelPerfect();
			obj_worldattacktime.SetActive(true);
			img_worldattacktime.spriteName = "main_wbshield_normal";
		} else
		{
			// Once the window has passed, the shield flag is cleared and this repeating call
			// cancels itself.
			isWorldShield = false;
			obj_worldattacktime.SetActive(false);

			CancelInvoke("SetWorldbattleAttackTime");
		}
	}
	private void SetWorldbattleItemTime()
	{
		// Counts down to the item's end time. The sprite tier follows the whole days left: under 1
		// is bronze, under 3 is silver and under 5 is gold.
		temptime = (float)(DateTime.Parse(worldbattleItemTime) - DataBase.Instance.serverTime).TotalSeconds;
		if(temptime > 0)
		{
			if(temptime < 0) temptime = 0;
			
			days = (int)(temptime / (86400)); // Days
			hours = (int)((temptime % 86400) / 3600); // Hours
			minute = (int)((temptime % 86400 % 3600) / 60); // Minute
			second = (int)((temptime % 86400 % 3600 % 60)); // Second
			
			str = string.Empty;
			if(days > 0)
			{
				str = str + days + Language.Instance.GetText(37);
			}
			if(hours > 0)
			{
				str = str + " " + hours + Language.Instance.GetText(38);
			}
			if(days == 0 && minute > 0)
			{
				str = str + " " + minute + Language.Instance.GetText(39);
			}
			if(days == 0 && hours == 0)
			{
				if((minute == 0 && second >= 0) || (minute > 0 && second > 0))
				{
					str = str + " " + second + Language.Instance.GetText(40);
				}
			}
			label_worldattacktime.text = str;
			label_worldattacktime.MakePixelPerfect();
			obj_worldattacktime.SetActive(true);
			if(days < 1)
			{
				img_worldattacktime.spriteName = "main_wbshield_bronze";
			} else if(days < 3)
			{
				img_worldattacktime.spriteName = "main_wbshield_silver";
			} else if(days < 5)
			{
				img_worldattacktime.spriteName = "main_wbshield_gold";
			}
		}
		else
		{
			isWorldShield = false;
			obj_worldattacktime.SetActive(false);
			
			CancelInvoke("SetWorldbattleItemTime");
		}
	}

	/// <summary>
	/// Drops the stored continue life and hides its exit button. Unity's object check skips the
	/// stage info call when that component is missing or destroyed.
	/// </summary>
	public void ClickContinuePause()
	{
		CommonValue.Instance.SetContinueLife(false);
		btn_continueexit.SetActive(false);
		
		if(mng_stageinfo)
		{
			mng_stageinfo.CancelInveke();
		}
	}
	
	/// <summary>
	/// Stops the coroutines started on this component, including the endless timers.
	/// InvokeRepeating callbacks are not stopped by this.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// worldCol blocks map input while dragMng pans to a point above the button, 90 units scaled by
	/// 0.69. The mode opens after the pan. MoveDaily and MoveInfinity follow the same steps.
	/// </summary>
	public IEnumerator MoveAI()
	{
		worldCol.SetActive(true);

		yield return(dragMng.StartCoroutine(dragMng.LerpMove(btn_ai.transform.localPosition + new Vector3(0f,90f*0.69f,0f)))); // 스케일 보정
		
		worldCol.SetActive(false);
		
		OpenAIBattle();
	}

	private IEnumerator MoveDaily()
	{
		worldCol.SetActive(true);

		yield return(dragMng.StartCoroutine(dragMng.LerpMove(btn_daily.transform.localPosition + new Vector3(0f,90f*0.69f,0f)))); // 스케일 보정
		
		worldCol.SetActive(false);
		
		OpenDailyStage();
	}

	private IEnumerator MoveInfinity()
	{
		worldCol.SetActive(true);

		yield return(dragMng.StartCoroutine(dragMng.LerpMove(btn_infinity.transform.localPosition + new Vector3(0f,90f*0.69f,0f)))); // 스케일 보정
		
		worldCol.SetActive(false);
		
		OpenInfinity();
	}

	/// <summary>
	/// Posts the current connect seconds and the user id to the server, with no callback.
	/// </summary>
	private IEnumerator SetConnectSec()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid",DataBase.Instance.uid);
		form.AddField("consec", (int)conTime);

		yield return (BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "USER/setConnectSec.php", "setconnectsec", null)));
	}

	/// <summary>
	/// Counts connect seconds up from the saved value, one per tick, capped at 10800. Every 60
	/// ticks it reports the count to the server. At the cap, while the reward is unclaimed, it
	/// starts SetConnectEventFinish on each tick until a successful claim stops this coroutine by
	/// name.
	/// </summary>
	private IEnumerator CheckConnectTime()
	{
		conTime = int.Parse(SaveLoadManager.Instance.GetSaveData("connecttime"));
		while(true)
		{
			conTime++;
			testconTime++;
			if(testconTime == 60)
			{
				testconTime = 0;
				StartCoroutine(SetConnectSec());
			}
			if(conTime >= 10800)
			{
				conTime = 10800f;
			}
			hour = (int)(conTime/3600);
			min = (int)((conTime%3600)/60);
			sec = (int)((conTime%3600)%60);

			label_eventtime.text = string.Format("{0:00}:{1:00}:{2:00}", hour,min,sec);

			if(conTime >= 10800 && int.Parse(SaveLoadManager.Instance.GetSaveData("connectsuccess")) == 0)
			{
				StartCoroutine("SetConnectEventFinish");
			}
			yield return (new WaitForSeconds(1));
		}
	}

	/// <summary>
	/// Checks every main mission unlocked at or below the player level. A mission not yet in the
	/// save counts if its terms are met. A saved mission counts if CheckCompleteMission reports it
	/// done. Any match shows the alert; otherwise the alert is hidden.
	/// </summary>
	public void CheckNewMission()
	{
		Dictionary<string, DataBase._tagMainMission>.Enumerator mission
			= DataBase.Instance.mainmissionList.GetEnumerator();
		bool newmission = false;
		while(mission.MoveNext())
		{
			if(mission.Current.Value.level > SaveLoadManager.Instance.GetPlayerLevel())
				continue;
			// 최초 진행
			if(!SaveLoadManager.Instance.mainmissionList.ContainsKey(mission.Current.Key))
			{
				if(mng_mainmission.CheckTerms(mission.Current.Key))
				{
					newmission = true;
				}
			}
			// 완료 상태의 검사
			if(SaveLoadManager.Instance.mainmissionList.ContainsKey(mission.Current.Key))
			{
				if(mng_mainmission.CheckCompleteMission(mission.Current.Key))
				{
					newmission = true;
				}
			}
		}

		if(newmission)
		{
			alert_mainmission.SetActive(true);
		} else
		{
			alert_mainmission.SetActive(false);
		}
	}

	/// <summary>
	/// Claims the connect reward on the server with the counted seconds.
	/// </summary>
	private IEnumerator SetConnectEventFinish()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid",DataBase.Instance.uid);
		form.AddField("connectsec", (int)conTime);

		// On success, the popup text has X replaced by 180, the claim is saved, and the event UI
		// and counter stop. A response of "error" shows the error popup with code 0, and a failed
		// request shows it with code 1.
		BackGround.ServerCallback sv = new BackGround.ServerCallback(delegate(bool iserror, string wwwtext){
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("CONEVENTTIME", 0);
				} else
				{
					popup_result.GetComponent<ResultPopup>().Init(Language.Instance.GetText(455).Replace("X", "180"),false);
					SaveLoadManager.Instance.SetSaveData("connectsuccess", "1");
					obj_eventtime.SetActive(false);
					objcol_eventtime.SetActive(false);
					StopCoroutine("CheckConnectTime");
				}
			} else
			{
				BackGround.Instance.OpenErrorPopup("CONEVENTTIME", 1);
			}
		});

		yield return (BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "USER/setConnectTime.php", "menu_coneventfinish", sv)));
	}
}
