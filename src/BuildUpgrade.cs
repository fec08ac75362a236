/*
 * Drives the building pop-up window (menuMng.mng_viewwindow), which shows a building's stats,
 * upgrade or removal cost, and time, then starts the action the player picks. Each public *Init
 * method fills the window's numbered info rows, using the shared field index as the next free row.
 * It also registers button handlers by method-name strings that match the private methods below
 * (Upgrade, NowUpgrade, ClickDelete, ClickNowDelete, Close). Those handlers read myType, myCode,
 * myLevel and nextLevel as the last Init left them, so an Init must run before any button fires.
 * Running upgrades and removals are refreshed once a second by InvokeRepeating on
 * SetCheckBuildTime or SetCheckDeleteTime, and Close cancels both. Stat rows are looked up in
 * DataBase.Instance.buildStatList with keys of the form type + "_" + level; saved progress and
 * currencies come from SaveLoadManager.Instance.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Holds the state for one building at a time: every Init overwrites the shared fields, and the
/// button handlers and countdown methods then work from those values.
/// </summary>
public class BuildUpgrade : MonoBehaviour {
	/// <summary>
	/// Every method goes through this reference, to reach the view window, popups, currency helpers
	/// and refresh calls; it is not assigned anywhere in this class.
	/// </summary>
	public MenuManager menuMng;
	
	/// <summary>
	/// Building type key used to build every table lookup; set to "myzip" by MyzipInit, and Upgrade
	/// and NowUpgrade_Res use that exact string to pick the separate myzip path.
	/// </summary>
	private string myType;
	/// <summary>
	/// Level the building has now, read from save data when the window opens; InfoDeco and
	/// DeleteInit set it to 1 and InfoInit takes it from the caller.
	/// </summary>
	private int myLevel;
	/// <summary>
	/// Level whose stats and costs are shown: myLevel + 1, or myLevel itself at max level, so
	/// buildStatList lookups never go past the last level in the table.
	/// </summary>
	private int nextLevel;
	/// <summary>
	/// Building index from Building.GetIndex; myType + "_" + myCode is the key into
	/// SaveLoadManager's buildingList, buildingUpgradeList and decoDeleteList.
	/// </summary>
	private string myCode;
	/// <summary>
	/// Row prefab that Rimit clones for each entry in the unlock list; loaded in Start.
	/// </summary>
	private GameObject prefab_list;
	private GameObject tempObj;
	/// <summary>
	/// Seconds elapsed since a running upgrade or removal started, taken from server time minus the
	/// saved start time.
	/// </summary>
	private int totalSec;
	private bool isInvokeCashCheck;
	private int myzipCount;
	/// <summary>
	/// Highest level in buildinfoList for myType; when myLevel equals it, the window shows the
	/// max-level message and no cost footer.
	/// </summary>
	private int maxLevel;
	/// <summary>
	/// Cursor for the next free info row while stats are added; after the stats are done it is
	/// reset and reused as the column count for Rimit entries and rune lines, and the list header
	/// is shown only when it ends above zero.
	/// </summary>
	private int index;
	
	/// <summary>
	/// Set by the goldmine and foodmine range rows in Init and cleared at the start of the storage
	/// block; the storage arrow step reads it to choose a plain difference or a per-24 figure with
	/// a suffix.
	/// </summary>
	private bool isStorage;
	
	/// <summary>
	/// Duration in seconds being shown or priced. It is split into days, hours, minute and second
	/// below, and tempStr holds the text built from those parts.
	/// </summary>
	private int tempTime;
	private int days;
	private int hours;
	private int minute;
	private int second;
	private string tempStr;
	/// <summary>
	/// Number of barracks queue entries belonging to this building; Upgrade refuses to start while
	/// it is above zero.
	/// </summary>
	private int myCreateNum;
	
	/// <summary>
	/// nowCash, lackGold and needGold are set by NowUpgrade or ClickNowDelete and read by their
	/// _Res methods. Those methods may run later, as a popup callback, so the values have to live
	/// in fields rather than locals.
	/// </summary>
	private int nowCash;
	private int lackGold;
	private int needGold;

	/// <summary>
	/// Count of '|'-separated entries in the building's other1 save string, minus one; each entry
	/// shortens the build time by the pumasitime percentage.
	/// </summary>
	private int pumasiCount;
	
	/// <summary>
	/// Scratch values for one rune remodel line in PlaceInit: the text template, whether it is a
	/// percentage, and the scaled min and max.
	/// </summary>
	private string tempstr;
	private bool tempper;
	private float tempmin;
	private float tempmax;

	void Start()
	{
		// Rimit instantiates this prefab, so the list rows depend on Start having loaded it.
		prefab_list = Resources.Load("UI/myzip_buildlist")as GameObject;

		// The window starts at the parent's origin and hidden; the Init methods fill it, and Close
		// hides it again.
		transform.localPosition = Vector3.zero;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Main upgrade view for ordinary buildings. It adds a row for each stat that is non-zero at
	/// nextLevel, with an arrow value showing the gain over myLevel. It then shows one footer: the
	/// max-level message, a running upgrade (isUpgrade), a myzip level gate, or the normal upgrade
	/// buttons with time, cash, gold and builder count. For a blacksmith it finally lists the
	/// scrolls that nextLevel unlocks.
	/// </summary>
	public void Init(Building b,bool isUpgrade = false)
	{
		menuMng.worldCol.SetActive(true);
		
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.DisableBBS();
		menuMng.mng_viewwindow.SetBtnClose(gameObject,"Close");
		
		menuMng.mng_viewwindow.SetViewType("upgrade");
		
		myType = b.GetBuildName();
		myCode = b.GetIndex();
		// The level comes from save data rather than from the Building object, so the window
		// reflects the saved state.
		myLevel = SaveLoadManager.Instance.GetBuildingLevel(myType,myCode);
		maxLevel = DataBase.Instance.buildinfoList[myType].maxlevel;
		
		// Example: myLevel 3 with maxLevel 5 gives nextLevel 4; at myLevel 5, nextLevel stays 5,
		// so every lookup below reads the current level and the arrow steps are skipped.
		nextLevel = myLevel + 1;
		if(myLevel == maxLevel)
		{
			nextLevel = myLevel;
		}
		
		// The title shows the localized building name, text entry 43 and nextLevel, separated by
		// spaces.
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("buildInfo_title",myType)+ " "+Language.Instance.GetText(43)+" "+nextLevel);
		
		// 이미지 셋팅
		menuMng.mng_viewwindow.SetBigImg("build"+DataBase.Instance.buildinfoList[myType].atlas,myType+"_"+DataBase.Instance.buildStatList[myType+"_"+nextLevel].imglevel,1f);
		
		// Rows are filled from slot 0 upward; each stat block that is shown bumps index, so stats
		// missing at this level leave no gaps.
		index = 0;
		
		// A stat gets a row only when its nextLevel value is above zero.
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_hp",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1231));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp.ToString());
			
			// At max level no arrow is set. Above level 0 the arrow is the gain: for example hp
			// 120 at level 2 and 150 at level 3 shows 30. At level 0 the arrow is the full next
			// value, so a "type_0" key is never read.
			if(myLevel != maxLevel)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp - DataBase.Instance.buildStatList[myType+"_"+myLevel].hp).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp.ToString());
				}
			}
			index ++;
		}
		
#region 공격력
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].power >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_power",string.Empty,0.8f);
			
			// Only attacktype "p" or "m" picks a title; for any other value this row gets an icon
			// and value but no title from this method.
			if(DataBase.Instance.buildinfoList[myType].attacktype == "p")
			{
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1200));
			}
			else if(DataBase.Instance.buildinfoList[myType].attacktype == "m")
			{
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1219));
			}
			
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].power.ToString());
			
			if(myLevel != maxLevel)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].power - DataBase.Instance.buildStatList[myType+"_"+myLevel].power).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].power.ToString());
				}
			}
			index ++;
		}
#endregion
		
#region 공격속도
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed >0)
		{
			// The four post types use a different title text. Their arrow, like the other
			// branch's, is set without the max-level check; at max level nextLevel equals myLevel,
			// so the difference is zero.
			if(myType == "postaa" || myType == "postbb" || myType == "postcc" || myType == "postdd")
			{		// 초소
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_attackspeed",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1227));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed.ToString());
				
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed - DataBase.Instance.buildStatList[myType+"_"+myLevel].attackspeed).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed.ToString());
				}
			}
			else
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_attackspeed",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1203));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed.ToString());
				
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed - DataBase.Instance.buildStatList[myType+"_"+myLevel].attackspeed).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed.ToString());
				}
			}
			index ++;
		}
#endregion
		
#region 공격거리
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].range >0)
		{
			// For the two mine types the range column is shown as an integer followed by "/" and
			// text entry 38, with the production icon, instead of as an attack range.
			if(myType == "goldmine")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_goldtime",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(162));
				menuMng.mng_viewwindow.SetInfoValue(index,(int)DataBase.Instance.buildStatList[myType+"_"+nextLevel].range + "/"+Language.Instance.GetText(38));
				// Marks this as a mine; the storage block below resets the flag before reading it.
				isStorage = true;
				
				if(myLevel != maxLevel)
				{
					if(myLevel > 0)
					{
						menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].range - DataBase.Instance.buildStatList[myType+"_"+myLevel].range).ToString());
					}
					else
					{
						menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].range.ToString());
					}
				}
				index ++;
			}
			else if(myType == "foodmine")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_foodtime",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(162));
				menuMng.mng_viewwindow.SetInfoValue(index,(int)DataBase.Instance.buildStatList[myType+"_"+nextLevel].range + "/"+Language.Instance.GetText(38));
				isStorage = true;
				
				if(myLevel != maxLevel)
				{
					if(myLevel > 0)
					{
						menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].range - DataBase.Instance.buildStatList[myType+"_"+myLevel].range).ToString());
					}
					else
					{
						menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].range.ToString());
					}
				}
				index ++;
			}
			else
			{
				// Every type other than the two mines shows range as attack range, as stored.
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_attackrange",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(161));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].range.ToString());
				
				if(myLevel != maxLevel)
				{
					if(myLevel > 0)
					{
						menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].range - DataBase.Instance.buildStatList[myType+"_"+myLevel].range).ToString());
					}
					else
					{
						menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].range.ToString());
					}
				}
				index ++;
			}
		}
#endregion
		
#region 저장고
		// 자원 : 저장고 -> 실제 저장량
		// 포탑류(화살,폭탄,마법) 에서는 표현 안함.
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage >0
		   && myType != "arrowtower"
		   && myType != "boomtower"
		   && myType != "firemagictower"
		   && myType != "thornmagictower"
		   && myType != "icemagictower"
		   && myType != "electricmagictower")
		{
			// Cleared before the type checks below; the arrow step at the end of this block reads
			// it to choose its format.
			isStorage = false;
			if(myType == "goldmine")
			{
				// Mines set their storage arrow inside their own branch; the shared arrow step
				// after the type checks sets it again for this row.
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_storage",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(24));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
				
				if(myLevel != maxLevel)
				{
					if(myLevel > 0)
					{
						menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage - DataBase.Instance.buildStatList[myType+"_"+myLevel].storage).ToString());
					}
					else
					{
						menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
					}
				}
			}
			else if(myType == "foodmine")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_storage",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(25));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
				
				if(myLevel != maxLevel)
				{
					if(myLevel > 0)
					{
						menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage - DataBase.Instance.buildStatList[myType+"_"+myLevel].storage).ToString());
					}
					else
					{
						menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
					}
				}
			}
			else if(myType == "itemstorage")
			{
				// The storage types, tent, barracks, guild and posts set only icon, title and
				// value here; their arrow comes from the shared step after the type checks.
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_storage",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(32));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
			}
			else if(myType == "goldstorage")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_gold",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(32));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
			}
			else if(myType == "foodstorage")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_food",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(32));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
			}
			else if(myType == "tent" || myType == "barracks" || myType == "guild")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_supply",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(27));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
			}
			else if(myType == "postaa" || myType == "postbb" || myType == "postcc" || myType == "postdd")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_supply",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1228));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
			}
			
			// At max level the storage row gets no arrow.
			if(myLevel == maxLevel)
			{
				
			}
			else if(isStorage == false)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage - DataBase.Instance.buildStatList[myType+"_"+myLevel].storage).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
				}
			}
			else
			{
				if(myLevel > 0)
				{
					// Per-24 form: for example storage 4800 at nextLevel and 2400 at myLevel gives
					// 2400 / 24 = 100, followed by "/" and text entry 38.
					menuMng.mng_viewwindow.SetInfoArrow(index,((DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage - DataBase.Instance.buildStatList[myType+"_"+myLevel].storage)/24) + "/"+Language.Instance.GetText(38));
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage / 24).ToString() + "/"+Language.Instance.GetText(38));
				}
			}
			// One row is used for storage whatever type branch ran, including a type matching none
			// of them, which then has only an arrow set.
			index ++;
		}
#endregion
#region 부대
		// 초소
		if(myType == "postaa")
		{
			// Each post type adds a row naming its unit, using that unit's big icon and its title
			// from solidierInfoList; any other type adds nothing here.
			menuMng.mng_viewwindow.SetInfoIcon(index,"sol_shieldelemental","bigicon",0.4f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1229));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.solidierInfoList["shieldelemental"].title);
			index ++;
		}
		if(myType == "postbb")
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"sol_goblinwarrior","bigicon",0.4f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1229));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.solidierInfoList["goblinwarrior"].title);
			index ++;
		}
		if(myType == "postcc")
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"sol_skeletonarcher","bigicon",0.4f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1229));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.solidierInfoList["skeletonarcher"].title);
			index ++;
		}
		if(myType == "postdd")
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"sol_goblinmagic","bigicon",0.4f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1229));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.solidierInfoList["goblinmagic"].title);
			index ++;
		}
#endregion
		// Footer choice: max level, then a running upgrade, then the myzip level gate, then the
		// normal upgrade offer.
		if(maxLevel == myLevel)
		{
			menuMng.mng_viewwindow.SetViewType("info");
			// Switching to the info view shows text entry 116 in place of the cost footer.
			menuMng.mng_viewwindow.SetInfo("center",Language.Instance.GetText(116),new Color(0.96862745f,0.7607843f,0.11372549f,1f));
		}
		else
		{
			// The centre line repeats the title; it is shown for a running upgrade and for the
			// normal offer, and the gate branch replaces it.
			menuMng.mng_viewwindow.SetInfo("center",DataBase.Instance.GetText("buildInfo_title",myType)+ " "+Language.Instance.GetText(43)+" "+nextLevel);
			
			// 경험치, 업그레이드 시간, 요구 재료 셋팅
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_exp",string.Empty,0.8f);	// 경험치
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(28));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].exp.ToString(),new Color(0.69803923f,1f,0f,1f));
			
			// A running upgrade shows only the instant-finish button, moved to x 510, with the
			// builder count and gold price for nextLevel; the normal upgrade button is hidden.
			if(isUpgrade)
			{
				menuMng.mng_viewwindow.ActiveUpgradeBlue(false,Vector3.zero);
				menuMng.mng_viewwindow.ActiveUpgradeNow(true,new Vector3(510,0,0));
				menuMng.mng_viewwindow.SetUpgradeNow(gameObject,"NowUpgrade",new Vector3(510,0,0),"btn_big_yellow_on",true,Language.Instance.GetText(66));
				
				// Called once right away so time and cash are shown before the first repeated tick
				// 0.1 seconds later.
				SetCheckBuildTime();
				isInvokeCashCheck = false;
				// The countdown repeats only when save data has an upgrade entry for this
				// building; SetCheckBuildTime closes the window once that entry is gone.
				if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myType+"_"+myCode))
				{
					isInvokeCashCheck = true;
					InvokeRepeating("SetCheckBuildTime",0.1f,1f);
				}
				
				menuMng.mng_viewwindow.SetUpgradeItem("commonicon","icon_char",1f,Color.white,DataBase.Instance.buildStatList[myType+"_"+nextLevel].charcount.ToString());
				menuMng.mng_viewwindow.SetUpgradeGold("gold",DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold);
			}
			else if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].myziplevel > SaveLoadManager.Instance.GetMyzipLevel())
			{
				menuMng.mng_viewwindow.SetViewType("info");
				
				menuMng.mng_viewwindow.SetInfo("center",Language.Instance.GetText(127).Replace("X",DataBase.Instance.buildStatList[myType+"_"+nextLevel].myziplevel.ToString()),new Color(0.96862745f,0.7607843f,0.11372549f,1f));
			}
			else
			{
				// Normal offer: both buttons are active and wired to Upgrade and NowUpgrade on
				// this object.
				menuMng.mng_viewwindow.ActiveUpgradeBlue(true,Vector3.zero);
				menuMng.mng_viewwindow.ActiveUpgradeNow(true,Vector3.zero);
				
				menuMng.mng_viewwindow.SetUpgradeBlue(gameObject,"Upgrade",Vector3.zero,"btn_big_blue_on",true,Language.Instance.GetText(33));
				menuMng.mng_viewwindow.SetUpgradeNow(gameObject,"NowUpgrade",Vector3.zero,"btn_big_yellow_on",true,Language.Instance.GetText(66));
				// 블루 현재가격 처리
				tempTime = DataBase.Instance.buildStatList[myType+"_"+nextLevel].time;
				// The guild skill removes a share of the time, truncated to int. For example 3600
				// seconds with a skill value of 0.1 gives 3600 - 360 = 3240.
				if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("buildingcreatedown")) tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("buildingcreatedown"));
				
				// Example: 90061 seconds is 86400 + 3600 + 60 + 1, which splits into 1 day, 1
				// hour, 1 minute and 1 second.
				days = tempTime / 86400;
				hours = tempTime % 86400 / 3600;	// (tempTime %  (60 * 60 * 24)) /  (60 * 60)
				minute = tempTime % 86400 % 3600 / 60;	//( (tempTime  % (60 * 60 * 24)) %  (60 * 60)) / 60
				second = tempTime % 86400 % 3600 % 60;	// ((tempTime  % (60 * 60 * 24)) %  (60 * 60)) % 60
				
				tempStr = string.Empty;
				// Days, hours and minutes appear only when non-zero. Seconds appear only when days
				// and hours are both zero, and with minutes present only when the seconds are
				// non-zero. So 3240 shows just " 54" and the minute text; 125 shows " 2" with the
				// minute text and " 5" with the second text; 0 shows " 0" with the second text.
				// Every part after days starts with a space.
				if(days >0) tempStr += (days + Language.Instance.GetText(37));
				if(hours >0) tempStr += (" "+ hours + Language.Instance.GetText(38));
				if(minute >0) tempStr += (" "+ minute + Language.Instance.GetText(39));
				if(days ==0 && hours ==0) if((minute ==0 && second >= 0) || (minute >0 && second > 0)) tempStr += (" "+ second + Language.Instance.GetText(40));
				
				menuMng.mng_viewwindow.SetUpgradeTime(tempStr);
				menuMng.mng_viewwindow.SetUpgradeItem("commonicon","icon_char",1f,Color.white,DataBase.Instance.buildStatList[myType+"_"+nextLevel].charcount.ToString());
				// The instant-finish price is derived from the reduced time by GetNowCompleteCash.
				menuMng.mng_viewwindow.SetUpgradeCash(menuMng.GetNowCompleteCash(tempTime));
				menuMng.mng_viewwindow.SetUpgradeGold("gold",DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold);
				
				// For the six tower types, the storage value of nextLevel is passed as the upgrade
				// material amount; these are the same types whose storage row is skipped above.
				if(myType == "arrowtower"
				   || myType == "boomtower"
				   || myType == "icemagictower"
				   || myType == "thornmagictower"
				   || myType == "firemagictower"
				   || myType == "electricmagictower")
				{
					menuMng.mng_viewwindow.SetUpgradeMaterial(DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage);
				}
			}
			
		}
		
		index ++;
		
		// The row cursor is reset so Rimit can use index as the column number of the unlock list.
		index = 0;
		
		// Scroll keys are "name_suffix"; the name before the first '_' is listed once per name,
		// for every scroll whose smithlevel equals nextLevel. limitlist stops a name with several
		// entries at that level from being added twice.
		if(myType == "blacksmith")
		{
			List<string> limitlist = new List<string>();
			foreach(KeyValuePair<string,DataBase.scrollStat> k in DataBase.Instance.scrollStatList)
			{
				if(k.Value.smithlevel == nextLevel)
				{
					if(limitlist.Contains(k.Key.Split('_')[0]) == false)
					{
						Rimit(menuMng.GetAtlas("iller"),"scroll_"+k.Key.Split('_')[0],DataBase.Instance.GetText("scrollInfo",k.Key.Split('_')[0]));
						limitlist.Add(k.Key.Split('_')[0]);
					}
				}
			}
		}
		
		menuMng.mng_viewwindow.InvokeReset();
		
		// The unlock list is shown only when at least one Rimit row was added.
		if(index > 0) menuMng.mng_viewwindow.ActiveMyzipList(Language.Instance.GetText(30));
	}
	
	/// <summary>
	/// Upgrade view for the myzip building. It uses four fixed rows: hp, then the attackspeed and
	/// range columns shown under gold and food icons, then experience. Arrows are set only below
	/// max level. The gate compares against the player level instead of the myzip level. The unlock
	/// list names each building type whose allowed count rises at nextLevel.
	/// </summary>
	public void MyzipInit(Building b,bool isUpgrade = false)
	{
		menuMng.worldCol.SetActive(true);
		
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.DisableBBS();
		menuMng.mng_viewwindow.SetBtnClose(gameObject,"Close");
		
		menuMng.mng_viewwindow.SetViewType("upgrade");
		
		// The type is fixed rather than read from the Building; only the index comes from b.
		myType = "myzip";
		maxLevel = DataBase.Instance.buildinfoList["myzip"].maxlevel;
		// The level comes from the dedicated myzip level in save data, not from GetBuildingLevel.
		myLevel = SaveLoadManager.Instance.GetMyzipLevel();
		
		nextLevel = myLevel + 1;
		if(myLevel == maxLevel)
		{
			nextLevel = myLevel;
		}
		
		myCode = b.GetIndex();
		
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("buildInfo_title","myzip")+ " "+Language.Instance.GetText(43)+" "+nextLevel);
		
		// 이미지 셋팅
		menuMng.mng_viewwindow.SetBigImg("build"+DataBase.Instance.buildinfoList["myzip"].atlas,"myzip_"+DataBase.Instance.buildStatList["myzip_"+nextLevel].imglevel,1f);
		
		menuMng.mng_viewwindow.SetInfoIcon(0,"infoicon_hp",string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle(0,Language.Instance.GetText(1231));
		menuMng.mng_viewwindow.SetInfoValue(0,DataBase.Instance.buildStatList["myzip_"+nextLevel].hp.ToString());
		
		// For myzip the attackspeed column is shown with the gold icon and text 24, and range with
		// the food icon and text 25, matching InfoInit's myzip rows.
		menuMng.mng_viewwindow.SetInfoIcon(1,"infoicon_gold",string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle(1,Language.Instance.GetText(24));
		menuMng.mng_viewwindow.SetInfoValue(1,DataBase.Instance.buildStatList["myzip_"+nextLevel].attackspeed.ToString());
		
		menuMng.mng_viewwindow.SetInfoIcon(2,"infoicon_food",string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle(2,Language.Instance.GetText(25));
		menuMng.mng_viewwindow.SetInfoValue(2,DataBase.Instance.buildStatList["myzip_"+nextLevel].range.ToString());
		
		if(maxLevel == myLevel)
		{
			menuMng.mng_viewwindow.SetViewType("info");
			menuMng.mng_viewwindow.SetInfo("center",Language.Instance.GetText(116),new Color(0.96862745f,0.7607843f,0.11372549f,1f));
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoIcon(3,"infoicon_exp",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(3,Language.Instance.GetText(28));
			menuMng.mng_viewwindow.SetInfoValue(3,DataBase.Instance.buildStatList["myzip_"+nextLevel].exp.ToString(),new Color(0.69803923f,1f,0f,1f));
			
			menuMng.mng_viewwindow.SetInfo("center",DataBase.Instance.GetText("buildInfo_title","myzip")+ " "+Language.Instance.GetText(43)+" "+nextLevel);
			
			// All four arrows use the same rule: the gain over myLevel when myLevel is above 0,
			// otherwise the full nextLevel value.
			if(myLevel > 0)
			{
				menuMng.mng_viewwindow.SetInfoArrow(0,(DataBase.Instance.buildStatList["myzip_"+nextLevel].hp - DataBase.Instance.buildStatList["myzip_"+myLevel].hp).ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetInfoArrow(0,DataBase.Instance.buildStatList["myzip_"+nextLevel].hp.ToString());
			}
			
			if(myLevel > 0)
			{
				menuMng.mng_viewwindow.SetInfoArrow(1,(DataBase.Instance.buildStatList["myzip_"+nextLevel].attackspeed - DataBase.Instance.buildStatList["myzip_"+myLevel].attackspeed).ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetInfoArrow(1,DataBase.Instance.buildStatList["myzip_"+nextLevel].attackspeed.ToString());
			}
			
			if(myLevel > 0)
			{
				menuMng.mng_viewwindow.SetInfoArrow(2,(DataBase.Instance.buildStatList["myzip_"+nextLevel].range - DataBase.Instance.buildStatList["myzip_"+myLevel].range).ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetInfoArrow(2,DataBase.Instance.buildStatList["myzip_"+nextLevel].range.ToString());
			}
			
			if(myLevel > 0)
			{
				menuMng.mng_viewwindow.SetInfoArrow(3,(DataBase.Instance.buildStatList["myzip_"+nextLevel].exp - DataBase.Instance.buildStatList["myzip_"+myLevel].exp).ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetInfoArrow(3,DataBase.Instance.buildStatList["myzip_"+nextLevel].exp.ToString());
			}
			
			if(isUpgrade)
			{
				menuMng.mng_viewwindow.ActiveUpgradeBlue(false,Vector3.zero);
				menuMng.mng_viewwindow.ActiveUpgradeNow(true,new Vector3(510,0,0));
				menuMng.mng_viewwindow.SetUpgradeNow(gameObject,"NowUpgrade",new Vector3(510,0,0),"btn_big_yellow_on",true,Language.Instance.GetText(66));
				
				SetCheckBuildTime();
				isInvokeCashCheck = false;
				if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myType+"_"+myCode)) 
				{
					isInvokeCashCheck = true;
					InvokeRepeating("SetCheckBuildTime",0.1f,1f);
				}
				
				menuMng.mng_viewwindow.SetUpgradeItem("commonicon","icon_char",1f,Color.white,DataBase.Instance.buildStatList[myType+"_"+nextLevel].charcount.ToString());
				menuMng.mng_viewwindow.SetUpgradeGold("gold",DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold);
			}
			else if(DataBase.Instance.buildStatList["myzip_"+nextLevel].myziplevel > SaveLoadManager.Instance.GetPlayerLevel())
			{
				menuMng.mng_viewwindow.SetViewType("info");
				
				menuMng.mng_viewwindow.SetInfo("center",Language.Instance.GetText(44).Replace("X",DataBase.Instance.buildStatList["myzip_"+nextLevel].myziplevel.ToString()),new Color(0.96862745f,0.7607843f,0.11372549f,1f));
			}
			else
			{
				menuMng.mng_viewwindow.SetViewType("upgrade");
				
				menuMng.mng_viewwindow.ActiveUpgradeBlue(true,Vector3.zero);
				menuMng.mng_viewwindow.ActiveUpgradeNow(true,Vector3.zero);
				
				menuMng.mng_viewwindow.SetUpgradeBlue(gameObject,"Upgrade",Vector3.zero,"btn_big_blue_on",true,Language.Instance.GetText(33));
				menuMng.mng_viewwindow.SetUpgradeNow(gameObject,"NowUpgrade",Vector3.zero,"btn_big_yellow_on",true,Language.Instance.GetText(66));
				
				// 블루 현재가격 처리
				tempTime = DataBase.Instance.buildStatList["myzip_"+nextLevel].time;
				if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("buildingcreatedown")) tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("buildingcreatedown"));
				
				days = tempTime / 86400;
				hours = tempTime % 86400 / 3600;	// (tempTime %  (60 * 60 * 24)) /  (60 * 60)
				minute = tempTime % 86400 % 3600 / 60;	//( (tempTime  % (60 * 60 * 24)) %  (60 * 60)) / 60
				second = tempTime % 86400 % 3600 % 60;	// ((tempTime  % (60 * 60 * 24)) %  (60 * 60)) % 60
				
				tempStr = string.Empty;
				if(days >0) tempStr += (days + Language.Instance.GetText(37));
				if(hours >0) tempStr += (" "+ hours + Language.Instance.GetText(38));
				if(minute >0) tempStr += (" "+ minute + Language.Instance.GetText(39));
				if(days ==0 && hours ==0) if((minute ==0 && second >= 0) || (minute >0 && second >0)) tempStr += (" "+ second + Language.Instance.GetText(40));
				
				menuMng.mng_viewwindow.SetUpgradeTime(tempStr);
				menuMng.mng_viewwindow.SetUpgradeItem("commonicon","icon_char",1f,Color.white,DataBase.Instance.buildStatList["myzip_"+nextLevel].charcount.ToString());
				menuMng.mng_viewwindow.SetUpgradeCash(menuMng.GetNowCompleteCash(tempTime));
				menuMng.mng_viewwindow.SetUpgradeGold("gold",DataBase.Instance.buildStatList["myzip_"+nextLevel].price_gold);
			}
			
			index = 0;

			// The unlock list needs a row for myLevel, so a level-0 myzip shows no list.
			if(myLevel > 0)
			{
				///////////////////////////////////////////////////////////////////////////// 실험실
				if(DataBase.Instance.myzipBulidingList["lab_"+nextLevel] - DataBase.Instance.myzipBulidingList["lab_"+myLevel] > 0)
				{
					// A type is listed when its entry for nextLevel exceeds the one for myLevel;
					// for example lab_3 of 2 against lab_2 of 1 gives 1, so the lab appears. Every
					// entry uses the level-1 sprite of that type.
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["lab"].atlas),"lab_1",DataBase.Instance.GetText("buildInfo_title","lab"));
				}
				
				///////////////////////////////////////////////////////////////////////////// 룬프로세서
				if(DataBase.Instance.myzipBulidingList["blackplace_"+nextLevel] - DataBase.Instance.myzipBulidingList["blackplace_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["blackplace"].atlas),"blackplace_1",DataBase.Instance.GetText("buildInfo_title","blackplace"));
				}
				
				///////////////////////////////////////////////////////////////////////////// 대장간
				if(DataBase.Instance.myzipBulidingList["blacksmith_"+nextLevel] - DataBase.Instance.myzipBulidingList["blacksmith_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["blacksmith"].atlas),"blacksmith_1",DataBase.Instance.GetText("buildInfo_title","blacksmith"));
				}
				
				///////////////////////////////////////////////////////////////////////////// 막사
				if(DataBase.Instance.myzipBulidingList["barracks_"+nextLevel] - DataBase.Instance.myzipBulidingList["barracks_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["barracks"].atlas),"barracks_1",DataBase.Instance.GetText("buildInfo_title","barracks"));
				}
				
				///////////////////////////////////////////////////////////////////////////// 천막
				if(DataBase.Instance.myzipBulidingList["tent_"+nextLevel] - DataBase.Instance.myzipBulidingList["tent_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["tent"].atlas),"tent_1",DataBase.Instance.GetText("buildInfo_title","tent"));
				}
				
				///////////////////////////////////////////////////////////////////////////// 광산
				if(DataBase.Instance.myzipBulidingList["goldmine_"+nextLevel] - DataBase.Instance.myzipBulidingList["goldmine_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["goldmine"].atlas),"goldmine_1",DataBase.Instance.GetText("buildInfo_title","goldmine"));
				}
				
				if(DataBase.Instance.myzipBulidingList["foodmine_"+nextLevel] - DataBase.Instance.myzipBulidingList["foodmine_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["foodmine"].atlas),"foodmine_1",DataBase.Instance.GetText("buildInfo_title","foodmine"));
				}
				
				///////////////////////////////////////////////////////////////////////////// 저장 창고
				if(DataBase.Instance.myzipBulidingList["goldstorage_"+nextLevel] - DataBase.Instance.myzipBulidingList["goldstorage_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["goldstorage"].atlas),"goldstorage_1",DataBase.Instance.GetText("buildInfo_title","goldstorage"));
				}
				if(DataBase.Instance.myzipBulidingList["foodstorage_"+nextLevel] - DataBase.Instance.myzipBulidingList["foodstorage_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["foodstorage"].atlas),"foodstorage_1",DataBase.Instance.GetText("buildInfo_title","foodstorage"));
				}
				if(DataBase.Instance.myzipBulidingList["itemstorage_"+nextLevel] - DataBase.Instance.myzipBulidingList["itemstorage_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["itemstorage"].atlas),"itemstorage_1",DataBase.Instance.GetText("buildInfo_title","itemstorage"));
				}
				
				///////////////////////////////////////////////////////////////////////////// 방어 시설
				if(DataBase.Instance.myzipBulidingList["arrowtower_"+nextLevel] - DataBase.Instance.myzipBulidingList["arrowtower_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["arrowtower"].atlas),"arrowtower_1",DataBase.Instance.GetText("buildInfo_title","arrowtower"));
				}
				if(DataBase.Instance.myzipBulidingList["boomtower_"+nextLevel] - DataBase.Instance.myzipBulidingList["boomtower_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["boomtower"].atlas),"boomtower_1",DataBase.Instance.GetText("buildInfo_title","boomtower"));
				}
				
				if(DataBase.Instance.myzipBulidingList["electricmagictower_"+nextLevel] - DataBase.Instance.myzipBulidingList["electricmagictower_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["electricmagictower"].atlas),"electricmagictower_1",DataBase.Instance.GetText("buildInfo_title","electricmagictower"));
				}
				if(DataBase.Instance.myzipBulidingList["thornmagictower_"+nextLevel] - DataBase.Instance.myzipBulidingList["thornmagictower_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["thornmagictower"].atlas),"thornmagictower_1",DataBase.Instance.GetText("buildInfo_title","thornmagictower"));
				}
				if(DataBase.Instance.myzipBulidingList["icemagictower_"+nextLevel] - DataBase.Instance.myzipBulidingList["icemagictower_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["icemagictower"].atlas),"icemagictower_1",DataBase.Instance.GetText("buildInfo_title","icemagictower"));
				}
				if(DataBase.Instance.myzipBulidingList["firemagictower_"+nextLevel] - DataBase.Instance.myzipBulidingList["firemagictower_"+myLevel] > 0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["firemagictower"].atlas),"firemagictower_1",DataBase.Instance.GetText("buildInfo_title","firemagictower"));
				}
				
				///////////////////////////////////////////////////////////////////////////// 부대
				if(DataBase.Instance.myzipBulidingList["postaa_"+nextLevel] - DataBase.Instance.myzipBulidingList["postaa_"+myLevel] >0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["postaa"].atlas),"postaa_1",DataBase.Instance.GetText("buildInfo_title","postaa"));
				}
				if(DataBase.Instance.myzipBulidingList["postbb_"+nextLevel] - DataBase.Instance.myzipBulidingList["postbb_"+myLevel] >0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["postbb"].atlas),"postbb_1",DataBase.Instance.GetText("buildInfo_title","postbb"));
				}
				if(DataBase.Instance.myzipBulidingList["postcc_"+nextLevel] - DataBase.Instance.myzipBulidingList["postcc_"+myLevel] >0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["postcc"].atlas),"postcc_1",DataBase.Instance.GetText("buildInfo_title","postcc"));
				}
				if(DataBase.Instance.myzipBulidingList["postdd_"+nextLevel] - DataBase.Instance.myzipBulidingList["postdd_"+myLevel] >0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["postdd"].atlas),"postdd_1",DataBase.Instance.GetText("buildInfo_title","postdd"));
				}
				
				///////////////////////////////////////////////////////////////////////////// 길드
				if(DataBase.Instance.myzipBulidingList["guild_"+nextLevel] - DataBase.Instance.myzipBulidingList["guild_"+myLevel] >0)
				{
					Rimit(menuMng.GetAtlas("build"+DataBase.Instance.buildinfoList["guild"].atlas),"guild_1",DataBase.Instance.GetText("buildInfo_title","guild"));
				}
			}
			
			menuMng.mng_viewwindow.InvokeReset();
			
			// Text entry 30 heads the list only when at least one building type was added.
			if(index >0) menuMng.mng_viewwindow.ActiveMyzipList(Language.Instance.GetText(30));
		}
	}
	
	/// <summary>
	/// Adds one entry to the horizontal list under root_up_myzipbuilding and advances index, so
	/// callers must reset index to 0 first. The prefab must have children named "img" and
	/// "label_name".
	/// </summary>
	private void Rimit(UIAtlas atlas,string spriteName,string title)
	{
		tempObj = Instantiate(prefab_list)as GameObject;
		tempObj.transform.parent = menuMng.mng_viewwindow.root_up_myzipbuilding.transform;
		tempObj.transform.localScale = Vector3.one;
		// Entries are spaced 220 * 0.4 = 88 units apart; the fourth entry (index 3) sits at x 264.
		tempObj.transform.localPosition = new Vector3(220 * index * 0.4f,0,0);
		
		tempObj.transform.Find("img").GetComponent<UISprite>().atlas = atlas;
		tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = spriteName;
		tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
		// The 0.4 scale is applied after MakePixelPerfect, so the sprite is shown at 40 percent of
		// its pixel-perfect size.
		tempObj.transform.Find("img").transform.localScale = (Vector3.one * 0.4f);
		
		tempObj.transform.Find("label_name").GetComponent<UILabel>().text = title;
		tempObj.transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
		
		index ++;
	}
	
	/// <summary>
	/// Handler for the normal upgrade button. It checks level, gold and, by type, whether the
	/// building is busy, then either hands the upgrade to menuMng.Coroutine_BuildingUpgrade with a
	/// refresh callback, opens the gold shop, or shows a busy message. Close runs on every path.
	/// </summary>
	private void Upgrade()
	{
		if(myType == "myzip")
		{
			// The myzip level is read again from save data instead of trusting the fields from
			// MyzipInit.
			myLevel = SaveLoadManager.Instance.GetMyzipLevel();
			nextLevel = myLevel + 1;
			
			// At max level nothing is started and the window only closes.
			if(myLevel < DataBase.Instance.buildinfoList["myzip"].maxlevel)
			{
				if(DataBase.Instance.buildStatList["myzip_"+nextLevel].price_gold <= SaveLoadManager.Instance.GetProperty("gold"))
				{
					menuMng.Coroutine_BuildingUpgrade(myType,myCode,nextLevel,true,CallBack_MyzipUpgrade);
				}
				else
				{
					menuMng.OpenGoGold();
				}
			}
		}
		else if(DataBase.Instance.buildinfoList[myType].maxlevel > myLevel)
		{
			if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold <= SaveLoadManager.Instance.GetProperty("gold"))
			{
				// A lab cannot upgrade while nowLabKind is non-empty; text entry 201 is shown
				// instead.
				if(myType == "lab" && SaveLoadManager.Instance.nowLabKind != string.Empty)		// 실험실
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(201));
				}
				else if(myType == "barracks")	// 막사
				{
					// Counts queue entries whose buildindex equals this building's code, so only
					// this building's own queue blocks its upgrade.
					myCreateNum = 0;
					for(int i=0; i<SaveLoadManager.Instance.barrackWaitList.Count; i++)
					{
						if(SaveLoadManager.Instance.barrackWaitList[i].buildindex == myCode)
						{
							myCreateNum ++;
						}
					}
					
					if(myCreateNum >0)
					{
						menuMng.OpenPopupWindow(Language.Instance.GetText(202));
					}
					else
					{
						menuMng.Coroutine_BuildingUpgrade(myType,myCode,nextLevel,true,CallBack_Upgrade);
					}
				}
				else if(myType == "blacksmith" && SaveLoadManager.Instance.scrollWaitList.Count >0)		// 대장간
				{
					// For a blacksmith, any entry in scrollWaitList blocks the upgrade, whatever
					// building it belongs to.
					menuMng.OpenPopupWindow(Language.Instance.GetText(202));
				}
				else
				{
					menuMng.Coroutine_BuildingUpgrade(myType,myCode,nextLevel,true,CallBack_Upgrade);
				}
			}
			else
			{
				menuMng.OpenGoGold();
			}
		}
		
		Close();
	}
	
	/// <summary>
	/// After a myzip upgrade, money, buildings and character experience are redrawn; no field is
	/// updated here.
	/// </summary>
	private void CallBack_MyzipUpgrade()
	{
		menuMng.RefreshMoney();
		menuMng.RefreshBuilding();
		menuMng.RefreshCharExp();
	}
	
	private void CallBack_Upgrade()
	{
		// myLevel is re-read after a normal upgrade so this object's level matches save data.
		myLevel = SaveLoadManager.Instance.GetBuildingLevel(myType,myCode);
		menuMng.RefreshMoney();
		menuMng.RefreshBuilding();
		menuMng.RefreshCharExp();
	}
	
	/// <summary>
	/// Handler for instant finish. When an upgrade is already running, the remaining time is priced
	/// and no gold is charged again. Otherwise the full reduced time is priced. If gold is short,
	/// the missing gold is converted to cash and a confirmation popup calls NowUpgrade_Res; if not,
	/// NowUpgrade_Res runs at once.
	/// </summary>
	private void NowUpgrade()
	{
		// 이미 건설중
		if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myType+"_"+myCode))
		{
			// Elapsed seconds since the saved start time, using server time, truncated to int.
			totalSec = (int)(DataBase.Instance.serverTime - SaveLoadManager.Instance.buildingUpgradeList[myType+"_"+myCode]).TotalSeconds;
			tempTime = DataBase.Instance.buildStatList[myType+"_"+nextLevel].time;
			if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("buildingcreatedown")) tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("buildingcreatedown"));
			
			// pumasiCount is the number of '|'-separated pieces minus one; for example "a|b|"
			// splits into three pieces and gives 2. A null or empty string gives 0.
			if(SaveLoadManager.Instance.buildingList[myType+"_"+myCode].other1 == null ||SaveLoadManager.Instance.buildingList[myType+"_"+myCode].other1 == string.Empty) pumasiCount = 0;
			else
			{
				pumasiCount = SaveLoadManager.Instance.buildingList[myType+"_"+myCode].other1.Split('|').Length -1;
				if(pumasiCount < 0) pumasiCount = 0;
			}
				
			for(int i=0; i<pumasiCount; i++)
			{	
				// Each entry removes a pumasitime percent share of the base time, not of the time
				// after the guild reduction. With time 1000 and pumasitime "10", two entries take
				// off 200. int.Parse throws if the game data value is not an integer.
				tempTime -= (int)(DataBase.Instance.buildStatList[myType+"_"+nextLevel].time * (int.Parse(DataBase.Instance.gamedataList["pumasitime"]) / 100f));
			}
			
			// Remaining time is the reduced total minus elapsed seconds; it goes negative once the
			// upgrade has overrun.
			tempTime = tempTime - totalSec;
			
			// The running upgrade's gold was already paid, so both gold amounts are zero.
			lackGold = 0;
			needGold = 0;
			
			nowCash = menuMng.GetNowCompleteCash(tempTime);
			
			NowUpgrade_Res();
		}
		else
		{
			tempTime = DataBase.Instance.buildStatList[myType+"_"+nextLevel].time;
			if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("buildingcreatedown")) tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("buildingcreatedown"));
			
			if(SaveLoadManager.Instance.buildingList[myType+"_"+myCode].other1 == null ||SaveLoadManager.Instance.buildingList[myType+"_"+myCode].other1 == string.Empty) pumasiCount = 0;
			else
			{
				pumasiCount = SaveLoadManager.Instance.buildingList[myType+"_"+myCode].other1.Split('|').Length -1;
				if(pumasiCount < 0) pumasiCount = 0;
			}
				
			for(int i=0; i<pumasiCount; i++)
			{	
				tempTime -= (int)(DataBase.Instance.buildStatList[myType+"_"+nextLevel].time * (int.Parse(DataBase.Instance.gamedataList["pumasitime"]) / 100f));
			}
			
			if(SaveLoadManager.Instance.GetProperty("gold") < DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold)
			{
				// Example: price 500 and gold 300 give lackGold 200 and needGold 300, so all
				// current gold is spent and the rest is bought with cash.
				lackGold = DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold - SaveLoadManager.Instance.GetProperty("gold");
				needGold = SaveLoadManager.Instance.GetProperty("gold");
				
				nowCash = menuMng.GetNowCompleteCash(tempTime) + menuMng.GetBuyGold_Cash(lackGold);
				// Text entry 546 gets the missing gold in place of "X"; confirming calls
				// NowUpgrade_Res on this object with the cash total.
				menuMng.OpenPopupWindow(Language.Instance.GetText(546).Replace("X",lackGold.ToString()),gameObject,"NowUpgrade_Res","cash",nowCash);
			}
			else
			{
				lackGold = 0;
				// With enough gold, the full price is spent and only the time is paid in cash.
				needGold = DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold;
				nowCash = menuMng.GetNowCompleteCash(tempTime);
				
				NowUpgrade_Res();
			}
		}
	}
	
	/// <summary>
	/// Finishes an instant upgrade. It closes any popup, rechecks max level and cash, and starts
	/// SetBuildingLevelUpFinish on SaveLoadManager. That coroutine then keeps running after Close
	/// deactivates this object. Without enough cash it opens the cash shop instead.
	/// </summary>
	private void NowUpgrade_Res()
	{
		menuMng.ClosePopupWindow(true);
		
		if(myType == "myzip")
		{
			myLevel = SaveLoadManager.Instance.GetMyzipLevel();
			nextLevel = myLevel + 1;
			if(myLevel < DataBase.Instance.buildinfoList["myzip"].maxlevel)
			{
				if(SaveLoadManager.Instance.GetProperty("cash") < nowCash)
				{
					menuMng.OpenGoCash();
				}
				else
				{
					// Passes nextLevel's experience, the gold and cash computed by NowUpgrade, and
					// the selected building's BuildFinish as the callback.
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetBuildingLevelUpFinish("myzip",myCode,DataBase.Instance.buildStatList["myzip_"+nextLevel].exp,needGold,nowCash,menuMng.GetSelectBuilding().BuildFinish));
				}
			}
		}
		else if(DataBase.Instance.buildinfoList[myType].maxlevel > myLevel)
		{
			if(SaveLoadManager.Instance.GetProperty("cash") < nowCash)
			{
				menuMng.OpenGoCash();
			}
			else
			{
				SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetBuildingLevelUpFinish(myType,myCode,DataBase.Instance.buildStatList[myType+"_"+nextLevel].exp,needGold,nowCash,menuMng.GetSelectBuilding().BuildFinish));
			}
		}
		
		Close();
	}

	/// <summary>
	/// Info view for a decoration from shop_decolist, fixed at level 1, with no buttons. Two header
	/// rows, text 893 and text 894, each shifted to -195 and coloured yellow, are each followed by
	/// a buff row; the second buff row shows half the value.
	/// </summary>
	public void InfoDeco(string _buildType)
	{
		menuMng.worldCol.SetActive(true);

		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.DisableBBS();
		menuMng.mng_viewwindow.SetBtnClose(gameObject,"Close");

		myType = _buildType;
		myLevel = 1;
		
		menuMng.mng_viewwindow.SetViewType("info");
		
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("buildInfo_title",_buildType)+ " "+Language.Instance.GetText(43)+" "+myLevel);
		
		menuMng.mng_viewwindow.SetInfo("center",DataBase.Instance.GetText("buildInfo_info",_buildType));
		
		// 이미지 셋팅
		menuMng.mng_viewwindow.SetBigImg("build"+DataBase.Instance.buildinfoList[_buildType].atlas,_buildType+"_1",1f);

		index = 0;
		
		menuMng.mng_viewwindow.SetInfoTitle(0,Language.Instance.GetText(893));
		menuMng.mng_viewwindow.SetTitleColor(0,Color.yellow);
		menuMng.mng_viewwindow.SetTitlePos(0,-195);
		index ++;
		
		string icon = string.Empty;
		string title = string.Empty;
		
		// Maps the buff type to an icon and a title; any other type leaves both empty, but the
		// rows are still filled.
		switch(DataBase.Instance.shop_decolist[_buildType].bufftype)
		{
		case "other_exp"        : icon = "infoicon_exp";      title = Language.Instance.GetText(1650); break;
		case "sol_power"        : icon = "infoicon_allpower"; title = Language.Instance.GetText(1651); break;
		case "sol_hp"           : icon = "infoicon_hp";       title = Language.Instance.GetText(1652); break;
		case "sol_movespeed"    : icon = "infoicon_movespeed";title = Language.Instance.GetText(1655); break;
		case "pet_power"        : icon = "infoicon_allpower"; title = Language.Instance.GetText(1653); break;
		case "pet_usetime"      : icon = "infoicon_skilltime";title = Language.Instance.GetText(1654); break;
		case "all_power_water"  : icon = "infoicon_allpower"; title = Language.Instance.GetText(1656); break;
		case "all_power_fire"   : icon = "infoicon_allpower"; title = Language.Instance.GetText(1657); break;
		case "all_power_earth"  : icon = "infoicon_allpower"; title = Language.Instance.GetText(1658); break;
		case "all_power_air"    : icon = "infoicon_allpower"; title = Language.Instance.GetText(1659); break;
		case "hero_hp"        	: icon = "infoicon_hp";       title = Language.Instance.GetText(1660); break;
		case "hero_power"      	: icon = "infoicon_allpower"; title = Language.Instance.GetText(1661); break;
		}
		
		menuMng.mng_viewwindow.SetInfoIcon(index,icon,string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle(index,title);
		// The buff value is shown as a percentage: 0.1 becomes "10%", and the second row shows 0.1
		// / 2 * 100 = "5%".
		menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.shop_decolist[_buildType].buffvalue*100f + "%");
		index ++;
		
		menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(894));
		menuMng.mng_viewwindow.SetTitleColor(index,Color.yellow);
		menuMng.mng_viewwindow.SetTitlePos(index,-195);
		index ++;
		
		menuMng.mng_viewwindow.SetInfoIcon(index,icon,string.Empty,0.8f);
		menuMng.mng_viewwindow.SetInfoTitle(index,title);
		menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.shop_decolist[_buildType].buffvalue/2f *100f + "%");
	}
	
	/// <summary>
	/// Read-only info view for a given level, with no arrows or buttons. Rows go hp, then either
	/// the three myzip rows or the attack, speed, range, supply and unit rows. Attack-type
	/// buildings get two world-battle rows. A guild also lists the counts of its soldiers.
	/// </summary>
	public void InfoInit(string _buildType,string _index,int _buildingLevel)
	{
		menuMng.worldCol.SetActive(true);

		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.DisableBBS();
		menuMng.mng_viewwindow.SetBtnClose(gameObject,"Close");
		
		myType = _buildType;
		myLevel = _buildingLevel;
		
		menuMng.mng_viewwindow.SetViewType("info");
		
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("buildInfo_title",_buildType)+ " "+Language.Instance.GetText(43)+" "+myLevel);
		
		menuMng.mng_viewwindow.SetInfo("center",DataBase.Instance.GetText("buildInfo_info",_buildType));
		
		// 이미지 셋팅
		menuMng.mng_viewwindow.SetBigImg("build"+DataBase.Instance.buildinfoList[_buildType].atlas,_buildType+"_"+DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].imglevel,1f);

		index = 0;
		
		if(DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].hp >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(0,"infoicon_hp",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(0,Language.Instance.GetText(1231));
			menuMng.mng_viewwindow.SetInfoValue(0,DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].hp.ToString());
			
			index ++;
		}

		// The myzip rows start at index, which is 1 when the hp row was shown and 0 otherwise.
		if(myType == "myzip")
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_gold",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(24));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList["myzip_"+_buildingLevel].attackspeed.ToString());
			index ++;
			
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_food",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(25));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList["myzip_"+_buildingLevel].range.ToString());
			index ++;
			
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_supply",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(27));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList["myzip_"+_buildingLevel].storage.ToString());
			index ++;
		}
		else
		{
			if(DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].power >0)
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_power",string.Empty,0.8f);
				if(DataBase.Instance.buildinfoList[_buildType].attacktype == "p")
				{
					menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1200));
				}
				else if(DataBase.Instance.buildinfoList[_buildType].attacktype == "m")
				{
					menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1219));
				}
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].power.ToString());
				
				index ++;
			}
			
			if(DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].attackspeed >0)
			{
				if(myType == "postaa" || myType == "postbb" || myType == "postcc" || myType == "postdd")
				{		// 초소
					menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_attackspeed",string.Empty,0.8f);
					menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1227));
					menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].attackspeed.ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_attackspeed",string.Empty,0.8f);
					menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1203));
					menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].attackspeed.ToString());
				}
				index ++;
			}
			
			if(DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].range >0)
			{
				// Unlike Init, range is always shown as attack range here, including for the mine
				// types.
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_attackrange",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(161));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].range.ToString());
				index ++;
			}
			
			if(DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].storage >0
			   && myType != "arrowtower"
			   && myType != "boomtower"
			   && myType != "firemagictower"
			   && myType != "thornmagictower"
			   && myType != "icemagictower"
			   && myType != "electricmagictower")
			{
				// Any type that passes the tower exclusion gets the supply icon; posts use text
				// 1228 and every other type text 27.
				if(myType == "postaa" || myType == "postbb" || myType == "postcc" || myType == "postdd")
				{		// 초소
					menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_supply",string.Empty,0.8f);
					menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1228));
					menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].storage.ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_supply",string.Empty,0.8f);
					menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(27));
					menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[_buildType+"_"+_buildingLevel].storage.ToString());
				}
				index ++;
			}

			if(myType == "postaa")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"shieldelemental","bigicon",0.4f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1229));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.solidierInfoList["shieldelemental"].title);
				index ++;
			}
			if(myType == "postbb")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"sol_goblinwarrior","bigicon",0.4f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1229));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.solidierInfoList["goblinwarrior"].title);
				index ++;
			}
			if(myType == "postcc")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"sol_skeletonarcher","bigicon",0.4f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1229));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.solidierInfoList["skeletonarcher"].title);
				index ++;
			}
			if(myType == "postdd")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"sol_goblinmagic","bigicon",0.4f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1229));
				menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.solidierInfoList["goblinmagic"].title);
				index ++;
			}
			
		}
		
		// An attack-type building gets a world-battle title row, then a row with its wbattri
		// value.
		if(DataBase.Instance.buildinfoList[_buildType].type == "attack")
		{
			menuMng.mng_viewwindow.SetEnableWorldBattleTitle(index);
			index ++;
			
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_worldbattletype",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1216));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildinfoList[_buildType].wbattri);
			index ++;
		}

		if(_buildType == "guild")
		{
			// index is reset so the guild soldier list starts at column 0.
			index = 0;

			if(CommonValue.isStringNull(SaveLoadManager.Instance.GetSaveData("guildsolidier")) == false)
			{
				// Counts each soldier name in the '|'-separated save string and skips empty
				// pieces; for example "a|b|a|" gives a:2 and b:1, listed as "x2" and "x1".
				string[] tempList = SaveLoadManager.Instance.GetSaveData("guildsolidier").Split('|');
				Dictionary<string,int> myGuildList = new Dictionary<string, int>();
				for(int i=0; i<tempList.Length; i++)
				{
					if(CommonValue.isStringNull(tempList[i]))
					{
						continue;
					}
					else
					{
						if(myGuildList.ContainsKey(tempList[i]) == false)
						{
							myGuildList.Add(tempList[i],1);
						}
						else
						{
							myGuildList[tempList[i]] += 1;
						}
					}
				}
				
				foreach(KeyValuePair<string,int> k in myGuildList)
				{
					Rimit(menuMng.GetAtlas("iller"),"iller_sol_"+k.Key+"_on","x"+k.Value);
				}
				menuMng.mng_viewwindow.InvokeReset();
			}

			// Text entry 824 heads the soldier list only when at least one soldier was counted.
			if(index >0) menuMng.mng_viewwindow.ActiveMyzipList(Language.Instance.GetText(824));
		}
	}
	
	/// <summary>
	/// Removal view for a decoration. It shows the remaining removal count and the time, gold and
	/// cash of the next removal tier, which is the saved "deletetree" count plus one in
	/// treeDeleteList. A running removal shows only instant finish with a countdown; otherwise both
	/// buttons are shown, and the normal one is disabled when gold is short.
	/// </summary>
	public void DeleteInit(Building b,bool isUpgrade = false)
	{
		myType = b.GetBuildName();
		myCode = b.GetIndex();
		myLevel = 1;
		
		menuMng.worldCol.SetActive(true);

		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.DisableBBS();
		menuMng.mng_viewwindow.SetBtnClose(gameObject,"Close");
		
		menuMng.mng_viewwindow.ActiveDelete(DataBase.Instance.GetText("buildInfo_info",myType));
		
		menuMng.mng_viewwindow.SetViewType("upgrade");
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("buildInfo_title",myType));
		
		// 이미지 셋팅
		menuMng.mng_viewwindow.SetBigImg("build"+DataBase.Instance.buildinfoList[myType].atlas,myType+"_1",1f);
		
		// Remaining removals at this myzip level: for example an allowance of 5 with "deletetree"
		// at "3" gives 2. A negative result is clamped to 0, and int.Parse throws if the saved
		// value is not an integer.
		int _disc = DataBase.Instance.treeDeleteCount[SaveLoadManager.Instance.GetMyzipLevel()] - int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"));
		if(_disc < 0) _disc = 0;
		
		menuMng.mng_viewwindow.SetDeleteInfo(Language.Instance.GetText(896).Replace("X",_disc.ToString()));
		
		tempStr = string.Empty;
		// When there is no next tier the time text stays empty.
		if(DataBase.Instance.treeDeleteList.ContainsKey(int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1))
		{
			tempTime = DataBase.Instance.treeDeleteList[int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1].time;

			days = tempTime / 86400;
			hours = tempTime % 86400 / 3600;	// (tempTime %  (60 * 60 * 24)) /  (60 * 60)
			minute = tempTime % 86400 % 3600 / 60;	//( (tempTime  % (60 * 60 * 24)) %  (60 * 60)) / 60
			second = tempTime % 86400 % 3600 % 60;	// ((tempTime  % (60 * 60 * 24)) %  (60 * 60)) % 60
			
			if(days >0) tempStr += (days + Language.Instance.GetText(37));
			if(hours >0) tempStr += (" "+ hours + Language.Instance.GetText(38));
			if(minute >0) tempStr += (" "+ minute + Language.Instance.GetText(39));
			if(days ==0 && hours ==0) if((minute ==0 && second >= 0) || (minute >0 && second >0)) tempStr += (" "+ second + Language.Instance.GetText(40));
		}
		
		menuMng.mng_viewwindow.SetUpgradeTime(tempStr);
		
		if(isUpgrade)
		{
			menuMng.mng_viewwindow.ActiveUpgradeBlue(false,Vector3.zero);
			menuMng.mng_viewwindow.ActiveUpgradeNow(true,new Vector3(510,0,0));
			menuMng.mng_viewwindow.SetUpgradeNow(gameObject,"ClickNowDelete",new Vector3(510,0,0),"btn_big_yellow_on",true,Language.Instance.GetText(65));
			
			// Called once so the countdown shows at once. The repeat starts only when
			// decoDeleteList has an entry for this building, and SetCheckDeleteTime closes the
			// window once that entry is gone.
			SetCheckDeleteTime();
			
			isInvokeCashCheck = false;
			if(SaveLoadManager.Instance.decoDeleteList.ContainsKey(myType+"_"+myCode)) 
			{
				isInvokeCashCheck = true;
				InvokeRepeating("SetCheckDeleteTime",0.1f,1f);
			}
		}
		else
		{
			menuMng.mng_viewwindow.ActiveUpgradeBlue(true,Vector3.zero);
			menuMng.mng_viewwindow.ActiveUpgradeNow(true,Vector3.zero);
			
			menuMng.mng_viewwindow.SetUpgradeBlue(gameObject,"ClickDelete",Vector3.zero,"btn_big_blue_on",true,Language.Instance.GetText(125));
			menuMng.mng_viewwindow.SetUpgradeNow(gameObject,"ClickNowDelete",Vector3.zero,"btn_big_yellow_on",true,Language.Instance.GetText(65));
			
			tempStr = string.Empty;
			if(DataBase.Instance.treeDeleteList.ContainsKey(int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1))
			{
				tempTime = DataBase.Instance.treeDeleteList[int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1].time;

				days = tempTime / 86400;
				hours = tempTime % 86400 / 3600;	// (tempTime %  (60 * 60 * 24)) /  (60 * 60)
				minute = tempTime % 86400 % 3600 / 60;	//( (tempTime  % (60 * 60 * 24)) %  (60 * 60)) / 60
				second = tempTime % 86400 % 3600 % 60;	// ((tempTime  % (60 * 60 * 24)) %  (60 * 60)) % 60
				
				if(days >0) tempStr += (days + Language.Instance.GetText(37));
				if(hours >0) tempStr += (" "+ hours + Language.Instance.GetText(38));
				if(minute >0) tempStr += (" "+ minute + Language.Instance.GetText(39));
				if(days ==0 && hours ==0) if((minute ==0 && second >= 0) || (minute >0 && second >0)) tempStr += (" "+ second + Language.Instance.GetText(40));
				
				menuMng.mng_viewwindow.SetUpgradeGold("gold",DataBase.Instance.treeDeleteList[int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1].price);
				menuMng.mng_viewwindow.SetUpgradeCash(menuMng.GetNowCompleteCash(tempTime));
			}
			else
			{
				// With no next tier, gold and cash are both shown as 0.
				menuMng.mng_viewwindow.SetUpgradeGold("gold",0);
				menuMng.mng_viewwindow.SetUpgradeCash(0);
			}
			
			menuMng.mng_viewwindow.SetUpgradeTime(tempStr);
			// A removal always shows one builder as the requirement.
			menuMng.mng_viewwindow.SetUpgradeItem("commonicon","icon_char",1f,Color.white,"1");
			
			// 돈 있나 없나 체크하기
			if(DataBase.Instance.treeDeleteList.ContainsKey(int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1)
			   && SaveLoadManager.Instance.GetProperty("gold") < DataBase.Instance.treeDeleteList[int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1].price)
			{
				// The button set up earlier is set again here: with too little gold it uses the
				// off sprite with the disabled flag, and otherwise the normal blue sprite.
				menuMng.mng_viewwindow.SetUpgradeBlue(gameObject,"ClickDelete",Vector3.zero,"btn_small_off",false,Language.Instance.GetText(125));
			}
			else
			{
				menuMng.mng_viewwindow.SetUpgradeBlue(gameObject,"ClickDelete",Vector3.zero,"btn_big_blue_on",true,Language.Instance.GetText(125));
			}
		}
	}
	/// <summary>
	/// Handler for the normal removal button. It first requires a free builder: if active
	/// construction plus one would exceed the character count and this building is not already
	/// being removed, it closes and opens the character popup. Otherwise it checks the tier's gold
	/// price and starts the removal through DeleteDeco, or opens the gold shop.
	/// </summary>
	private void ClickDelete()
	{
		if(menuMng.GetNowConstructCount() + 1 > SaveLoadManager.Instance.GetCharCount())
		{
			if(SaveLoadManager.Instance.decoDeleteList.ContainsKey(myType+"_"+myCode) == false)
			{
				Close();
				
				// 기사 상점 가기
				menuMng.OpenPopupWindow(Language.Instance.GetText(337),"char",1,"chargacha");
				return;
			}
		}
		
		if(DataBase.Instance.treeDeleteList.ContainsKey(int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1))
		{
			// nowCash holds the tier's gold price here, not a cash amount; the check below
			// compares it with gold.
			nowCash = DataBase.Instance.treeDeleteList[int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1].price;
		}
		else
		{
			nowCash = 0;
		}
		
		// With no next tier the price is 0, so the check passes and DeleteDeco gets a time of 0.
		if(nowCash <= SaveLoadManager.Instance.GetProperty("gold"))
		{
			// 돈이 있으면 시작하자.
			if(DataBase.Instance.treeDeleteList.ContainsKey(int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1))
				menuMng.DeleteDeco(true,0,0,DataBase.Instance.treeDeleteList[int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1].time);
			else
				menuMng.DeleteDeco(true,0,0,0);
		}
		else
		{
			menuMng.OpenGoGold();
		}
		
		Close();
	}
	/// <summary>
	/// Handler for instant removal. A running removal prices its remaining time from the tier
	/// stored as the building's level. A new removal prices the next tier's time, adding cash for
	/// any missing gold behind a confirmation popup. With no next tier, one second is priced.
	/// </summary>
	private void ClickNowDelete()
	{
		if(SaveLoadManager.Instance.decoDeleteList.ContainsKey(myType+"_"+myCode))
		{
			totalSec = (int)(DataBase.Instance.serverTime - SaveLoadManager.Instance.decoDeleteList[myType+"_"+myCode]).TotalSeconds;
			// The tier is the building's saved level, as in SetCheckDeleteTime, not the deletetree
			// count.
			tempTime = DataBase.Instance.treeDeleteList[SaveLoadManager.Instance.buildingList[myType+"_"+myCode].level].time;
			tempTime = tempTime - totalSec;
			nowCash = menuMng.GetNowCompleteCash(tempTime);
			
			lackGold = 0;
			needGold = 0;
			
			ClickNowDelete_Res();
		}
		else if(DataBase.Instance.treeDeleteList.ContainsKey(int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1))
		{
			tempTime = DataBase.Instance.treeDeleteList[int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1].time;
			
			if(SaveLoadManager.Instance.GetProperty("gold") < DataBase.Instance.treeDeleteList[int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1].price)
			{
				lackGold = DataBase.Instance.treeDeleteList[int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1].price - SaveLoadManager.Instance.GetProperty("gold");
				needGold = SaveLoadManager.Instance.GetProperty("gold");
				
				nowCash = menuMng.GetNowCompleteCash(tempTime) + menuMng.GetBuyGold_Cash(lackGold);
				menuMng.OpenPopupWindow(Language.Instance.GetText(546).Replace("X",lackGold.ToString()),gameObject,"ClickNowDelete_Res","cash",nowCash);
			}
			else
			{
				lackGold = 0;
				needGold = DataBase.Instance.treeDeleteList[int.Parse(SaveLoadManager.Instance.GetSaveData("deletetree"))+1].price;
				
				// lackGold is 0 here, so the gold-purchase term is GetBuyGold_Cash(0).
				nowCash = menuMng.GetNowCompleteCash(tempTime) + menuMng.GetBuyGold_Cash(lackGold);
				ClickNowDelete_Res();
			}
		}
		else
		{
			lackGold = 0;
			needGold = 0;
			// With no tier there is no time to read, so one second is priced.
			tempTime = 1;
			nowCash = menuMng.GetNowCompleteCash(tempTime);
			ClickNowDelete_Res();
		}
	}
	
	/// <summary>
	/// Closes any popup, then hands the gold and cash to DeleteDeco with a time of 0 when cash
	/// suffices; otherwise opens the cash shop. Close runs either way.
	/// </summary>
	private void ClickNowDelete_Res()
	{
		menuMng.ClosePopupWindow(true);
		// 캐쉬 있는지 확인하기
		if(SaveLoadManager.Instance.GetProperty("cash") < nowCash)
		{
			menuMng.OpenGoCash();
		}
		else
		{
			menuMng.DeleteDeco(false,needGold,nowCash,0);
		}

		Close();
	}
	
	/// <summary>
	/// Repeated once a second while an upgrade runs. It rebuilds the remaining time from base time,
	/// guild reduction, pumasi entries and server time, then updates the time text and instant
	/// cost. pumasiCount is re-read each tick, so entries added during the upgrade shorten the
	/// countdown.
	/// </summary>
	private void SetCheckBuildTime()
	{
		if(SaveLoadManager.Instance.buildingList[myType+"_"+myCode].other1 == null ||SaveLoadManager.Instance.buildingList[myType+"_"+myCode].other1 == string.Empty) pumasiCount = 0;
		else
		{
			pumasiCount = SaveLoadManager.Instance.buildingList[myType+"_"+myCode].other1.Split('|').Length -1;
			if(pumasiCount < 0) pumasiCount = 0;
		}
		
		if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myType+"_"+myCode))
		{
			totalSec = (int)(DataBase.Instance.serverTime - SaveLoadManager.Instance.buildingUpgradeList[myType+"_"+myCode]).TotalSeconds;
			
			tempTime = DataBase.Instance.buildStatList[myType+"_"+nextLevel].time;
			if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("buildingcreatedown")) tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("buildingcreatedown"));
			
			for(int i=0; i<pumasiCount; i++)
			{	
				tempTime -= (int)(DataBase.Instance.buildStatList[myType+"_"+nextLevel].time * (int.Parse(DataBase.Instance.gamedataList["pumasitime"]) / 100f));
			}
			
			tempTime = tempTime - totalSec;
		}
		else
		{
			// The entry is gone once the upgrade finishes, so the window closes, which also
			// cancels this repeat.
			Close();
		}
		// During the tutorial the remaining time is forced to 0, so the text and instant cost show
		// the zero case.
		if(menuMng.isTutoing) tempTime = 0;


		days = tempTime / 86400;
		hours = tempTime % 86400 / 3600;	// (tempTime %  (60 * 60 * 24)) /  (60 * 60)
		minute = tempTime % 86400 % 3600 / 60;	//( (tempTime  % (60 * 60 * 24)) %  (60 * 60)) / 60
		second = tempTime % 86400 % 3600 % 60;	// ((tempTime  % (60 * 60 * 24)) %  (60 * 60)) % 60
		
		tempStr = string.Empty;
		if(days >0) tempStr += (days + Language.Instance.GetText(37));
		if(hours >0) tempStr += (" "+ hours + Language.Instance.GetText(38));
		if(minute >0) tempStr += (" "+ minute + Language.Instance.GetText(39));
		if(days ==0 && hours ==0) if((minute ==0 && second >= 0) || (minute >0 && second >0)) tempStr += (" "+ second + Language.Instance.GetText(40));
		
		menuMng.mng_viewwindow.SetUpgradeTime(tempStr);
		// Cash is recomputed from the remaining time on each tick, so the instant price drops as
		// time passes.
		menuMng.mng_viewwindow.SetUpgradeCash(menuMng.GetNowCompleteCash(tempTime));
	}

	/// <summary>
	/// Countdown for a running removal. This path indexes treeDeleteList by the building's saved
	/// level, which holds the removal's tier from when it started.
	/// </summary>
	private void SetCheckDeleteTime()
	{
		// Remaining removal time is the tier's time minus seconds elapsed since the saved start.
		if(SaveLoadManager.Instance.decoDeleteList.ContainsKey(myType+"_"+myCode))
		{
			totalSec = (int)(DataBase.Instance.serverTime - SaveLoadManager.Instance.decoDeleteList[myType+"_"+myCode]).TotalSeconds;
			tempTime = DataBase.Instance.treeDeleteList[SaveLoadManager.Instance.buildingList[myType+"_"+myCode].level].time;
			tempTime = tempTime - totalSec;
		}
		else
		{
			// The removal entry is gone once it finishes, so the window closes and the repeat is
			// cancelled.
			Close();
		}

		// As in SetCheckBuildTime, the tutorial forces the remaining time to 0.
		if(menuMng.isTutoing) tempTime = 0;
		
		days = tempTime / 86400;
		hours = tempTime % 86400 / 3600;	// (tempTime %  (60 * 60 * 24)) /  (60 * 60)
		minute = tempTime % 86400 % 3600 / 60;	//( (tempTime  % (60 * 60 * 24)) %  (60 * 60)) / 60
		second = tempTime % 86400 % 3600 % 60;	// ((tempTime  % (60 * 60 * 24)) %  (60 * 60)) % 60
		
		tempStr = string.Empty;
		if(days >0) tempStr += (days + Language.Instance.GetText(37));
		if(hours >0) tempStr += (" "+ hours + Language.Instance.GetText(38));
		if(minute >0) tempStr += (" "+ minute + Language.Instance.GetText(39));
		if(days ==0 && hours ==0) if((minute ==0 && second >= 0) || (minute >0 && second >0)) tempStr += (" "+ second + Language.Instance.GetText(40));
		
		menuMng.mng_viewwindow.SetUpgradeTime(tempStr);
		menuMng.mng_viewwindow.SetUpgradeCash(menuMng.GetNowCompleteCash(tempTime));
	}
	
	/// <summary>
	/// Shared exit for every view and handler. It plays sound 72, stops both countdowns, closes the
	/// view window, tells menuMng this pop-up has closed, and hides this object.
	/// </summary>
	public void Close()
	{
		AudioManager.Instance.Play(72);
		CancelInvoke("SetCheckBuildTime");
		CancelInvoke("SetCheckDeleteTime");
		
		menuMng.mng_viewwindow.Close();
		menuMng.ClosePopupWorldCheck(gameObject);
		gameObject.SetActive(false);
	}
	
	#region 룬 업데이트
	/// <summary>
	/// Upgrade view for the rune building. The stat rows are built as in LabInit, then one line is
	/// added for each rune remodel entry whose level equals nextLevel. Each line gives the value
	/// range and the grade range, stacked under root_up_blackplace.
	/// </summary>
	public void PlaceInit(Building b,bool isUpgrade = false)
	{
		menuMng.worldCol.SetActive(true);
		
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.DisableBBS();
		menuMng.mng_viewwindow.SetBtnClose(gameObject,"Close");
		
		menuMng.mng_viewwindow.SetViewType("upgrade");
		
		myType = b.GetBuildName();
		myCode = b.GetIndex();
		
		maxLevel = DataBase.Instance.buildinfoList[myType].maxlevel;
		myLevel = SaveLoadManager.Instance.GetBuildingLevel(myType,myCode);
		nextLevel = myLevel + 1;
		if(myLevel == maxLevel)
		{
			nextLevel = myLevel;
		}
		
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("buildInfo_title",myType)+ " "+Language.Instance.GetText(43)+" "+nextLevel);
		
		menuMng.mng_viewwindow.SetBigImg("build"+DataBase.Instance.buildinfoList[myType].atlas,myType+"_"+DataBase.Instance.buildStatList[myType+"_"+nextLevel].imglevel,1f);
		
		index = 0;

		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_hp",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1231));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp.ToString());
			
			if(myLevel != maxLevel)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp - DataBase.Instance.buildStatList[myType+"_"+myLevel].hp).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp.ToString());
				}
			}
			index ++;
		}
		
#region 공격력
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].power >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_power",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1200));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].power.ToString());
			
			if(myLevel != maxLevel)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].power - DataBase.Instance.buildStatList[myType+"_"+myLevel].power).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].power.ToString());
				}
			}
			index ++;
		}
#endregion
		
#region 공격속도
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_attackspeed",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1203));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed.ToString());
			
			if(myLevel != maxLevel)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed - DataBase.Instance.buildStatList[myType+"_"+myLevel].attackspeed).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed.ToString());
				}
			}
			index ++;
		}
#endregion
		
#region 공격거리
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].range >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_attackrange",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(161));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].range.ToString());
			
			if(myLevel != maxLevel)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].range - DataBase.Instance.buildStatList[myType+"_"+myLevel].range).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].range.ToString());
				}
			}
			index ++;
		}
#endregion

		// This storage row has no tower exclusion. A type not named below gets no icon or title,
		// but its value and arrow are still set.
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage >0)
		{
			if(myType == "goldmine")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_goldtime",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(162));
			}
			else if(myType == "foodmine")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_foodtime",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(162));
			}
			else if(myType == "itemstorage")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_storage",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(32));
			}
			else if(myType == "goldstorage")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_gold",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(32));
			}
			else if(myType == "foodstorage")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_food",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(32));
			}
			else if(myType == "tent")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_supply",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(27));
			}
			else if(myType == "barracks")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_supply",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(27));
			}
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
			
			if(myLevel == maxLevel)
			{
				
			}
			else if(myLevel > 0)
			{
				menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage - DataBase.Instance.buildStatList[myType+"_"+myLevel].storage).ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
			}

			index++;
		}
		
		if(maxLevel == myLevel)
		{
			menuMng.mng_viewwindow.SetViewType("info");
			menuMng.mng_viewwindow.SetInfo("center",Language.Instance.GetText(116),new Color(0.96862745f,0.7607843f,0.11372549f,1f));
		}
		else
		{
			menuMng.mng_viewwindow.SetInfo("center",DataBase.Instance.GetText("buildInfo_title",myType)+ " "+Language.Instance.GetText(43)+" "+nextLevel);
			
			// 경험치, 업그레이드 시간, 요구 재료 셋팅
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_exp",string.Empty,0.8f);	// 경험치
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(28));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].exp.ToString(),new Color(0.69803923f,1f,0f,1f));
			
			if(isUpgrade)
			{
				menuMng.mng_viewwindow.ActiveUpgradeBlue(false,Vector3.zero);
				menuMng.mng_viewwindow.ActiveUpgradeNow(true,new Vector3(510,0,0));
				menuMng.mng_viewwindow.SetUpgradeNow(gameObject,"NowUpgrade",new Vector3(510,0,0),"btn_big_yellow_on",true,Language.Instance.GetText(66));
				
				menuMng.mng_viewwindow.SetUpgradeGold("gold",DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold);
				
				// Here the countdown is started without an immediate call and without checking
				// buildingUpgradeList, so the time first appears after 0.1 seconds.
				InvokeRepeating("SetCheckBuildTime",0.1f,1f);
				
				menuMng.mng_viewwindow.SetUpgradeItem("commonicon","icon_char",1f,Color.white,DataBase.Instance.buildStatList[myType+"_"+nextLevel].charcount.ToString());
			}
			else if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].myziplevel > SaveLoadManager.Instance.GetMyzipLevel())
			{
				menuMng.mng_viewwindow.SetViewType("info");
				menuMng.mng_viewwindow.SetInfo("center",Language.Instance.GetText(127).Replace("X",DataBase.Instance.buildStatList[myType+"_"+nextLevel].myziplevel.ToString()),Constants.COLOR_DEFAULTYELLOW);
			}
			else
			{
				menuMng.mng_viewwindow.ActiveUpgradeBlue(true,Vector3.zero);
				menuMng.mng_viewwindow.ActiveUpgradeNow(true,Vector3.zero);
				
				menuMng.mng_viewwindow.SetUpgradeBlue(gameObject,"Upgrade",Vector3.zero,"btn_big_blue_on",true,Language.Instance.GetText(33));
				menuMng.mng_viewwindow.SetUpgradeNow(gameObject,"NowUpgrade",Vector3.zero,"btn_big_yellow_on",true,Language.Instance.GetText(66));
				// 블루 현재가격 처리
				tempTime = DataBase.Instance.buildStatList[myType+"_"+nextLevel].time;
				if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("buildingcreatedown")) tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("buildingcreatedown"));
				
				days = tempTime / 86400;
				hours = tempTime % 86400 / 3600;	// (tempTime %  (60 * 60 * 24)) /  (60 * 60)
				minute = tempTime % 86400 % 3600 / 60;	//( (tempTime  % (60 * 60 * 24)) %  (60 * 60)) / 60
				second = tempTime % 86400 % 3600 % 60;	// ((tempTime  % (60 * 60 * 24)) %  (60 * 60)) % 60
				
				tempStr = string.Empty;
				if(days >0) tempStr += (days + Language.Instance.GetText(37));
				if(hours >0) tempStr += (" "+ hours + Language.Instance.GetText(38));
				if(minute >0) tempStr += (" "+ minute + Language.Instance.GetText(39));
				if(days ==0 && hours ==0) if((minute ==0 && second >= 0) || (minute >0 && second >0)) tempStr += (" "+ second + Language.Instance.GetText(40));
				
				menuMng.mng_viewwindow.SetUpgradeTime(tempStr);
				menuMng.mng_viewwindow.SetUpgradeItem("commonicon","icon_char",1f,Color.white,DataBase.Instance.buildStatList[myType+"_"+nextLevel].charcount.ToString());
				menuMng.mng_viewwindow.SetUpgradeCash(menuMng.GetNowCompleteCash(tempTime));
				menuMng.mng_viewwindow.SetUpgradeGold("gold",DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold);
			}
			
		}
		
		index ++;
		
		index = 0;

		// The line prefab is loaded on every call.
		GameObject prefab = Resources.Load("UI/blackplace_remodel")as GameObject;
		foreach(KeyValuePair<string,DataBase._tagRuneRemodelInfo> p in DataBase.Instance.runeRemodelInfoList)
		{
			// Only entries for nextLevel are listed, so at max level the current level's entries
			// are shown.
			if(p.Value.level !=nextLevel) continue;

			GameObject temp = Instantiate(prefab)as GameObject;
			temp.transform.parent = menuMng.mng_viewwindow.root_up_blackplace.transform;
			// Lines stack downward 40 units apart at x 184: index 2 sits at y -80.
			temp.transform.localPosition = new Vector3(184,index * -40,0);
			temp.transform.localScale = Vector3.one;
			
			temp.transform.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43)+" "+p.Value.level;
			temp.transform.Find("label_level").GetComponent<UILabel>().color = Color.white;
			temp.transform.Find("label_level").GetComponent<UILabel>().MakePixelPerfect();
			
			// The key part before '|' selects the text template and the percentage flag.
			// Percentage values are scaled by 100, so min 0.05 and max 0.1 replace "XX" with
			// "5~10".
			tempstr = DataBase.Instance.runeRemodelStringList[p.Key.Split('|')[0]].text;
			tempper = DataBase.Instance.runeRemodelStringList[p.Key.Split('|')[0]].isPer;
			tempmin = p.Value.min * (tempper? 100 : 1);
			tempmax = p.Value.max * (tempper? 100 : 1);
			temp.transform.Find("label_info").GetComponent<UILabel>().text = tempstr.Replace("XX",tempmin+"~"+tempmax);
			// The grade range is appended in brackets using the rune grade texts for mingrade and
			// maxgrade.
			temp.transform.Find("label_info").GetComponent<UILabel>().text += " ["+CommonValue.Instance.GetRuneText("grade",p.Value.mingrade)+"] ~ ["+CommonValue.Instance.GetRuneText("grade",p.Value.maxgrade)+"]";
			temp.transform.Find("label_info").GetComponent<UILabel>().color = Color.white;
			temp.transform.Find("label_info").GetComponent<UILabel>().MakePixelPerfect();
			
			index ++;
		}
		
		// The rune list header, text entry 30, is shown only when at least one line was added.
		if(index >0) menuMng.mng_viewwindow.ActiveBlackplaceList(Language.Instance.GetText(30));
	}
	#endregion
	
	#region 실험실 업데이트
	/// <summary>
	/// Upgrade view for the lab. The stat rows and footer follow PlaceInit. The unlock list then
	/// names each soldier type whose lablevel equals nextLevel, using its "iller" sprite and
	/// localized title.
	/// </summary>
	public void LabInit(Building b,bool isUpgrade = false)
	{
		menuMng.worldCol.SetActive(true);
		
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.DisableBBS();
		menuMng.mng_viewwindow.SetBtnClose(gameObject,"Close");
		
		menuMng.mng_viewwindow.SetViewType("upgrade");
		
		myType = b.GetBuildName();
		myCode = b.GetIndex();
		
		maxLevel = DataBase.Instance.buildinfoList[myType].maxlevel;
		myLevel = SaveLoadManager.Instance.GetBuildingLevel(myType,myCode);
		nextLevel = myLevel + 1;
		if(myLevel == maxLevel)
		{
			nextLevel = myLevel;
		}
		
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("buildInfo_title",myType)+ " "+Language.Instance.GetText(43)+" "+nextLevel);
		
		menuMng.mng_viewwindow.SetBigImg("build"+DataBase.Instance.buildinfoList[myType].atlas,myType+"_"+DataBase.Instance.buildStatList[myType+"_"+nextLevel].imglevel,1f);
		
		index = 0;

		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_hp",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1231));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp.ToString());
			
			if(myLevel != maxLevel)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp - DataBase.Instance.buildStatList[myType+"_"+myLevel].hp).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].hp.ToString());
				}
			}
			index ++;
		}
		
#region 공격력
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].power >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_power",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1200));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].power.ToString());
			
			if(myLevel != maxLevel)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].power - DataBase.Instance.buildStatList[myType+"_"+myLevel].power).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].power.ToString());
				}
			}
			index ++;
		}
#endregion
		
#region 공격속도
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_attackspeed",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(1203));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed.ToString());
			
			if(myLevel != maxLevel)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed - DataBase.Instance.buildStatList[myType+"_"+myLevel].attackspeed).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].attackspeed.ToString());
				}
			}
			index ++;
		}
#endregion
		
#region 공격거리
		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].range >0)
		{
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_attackrange",string.Empty,0.8f);
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(161));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].range.ToString());
			
			if(myLevel != maxLevel)
			{
				if(myLevel > 0)
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].range - DataBase.Instance.buildStatList[myType+"_"+myLevel].range).ToString());
				}
				else
				{
					menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].range.ToString());
				}
			}
			index ++;
		}
#endregion

		if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage >0)
		{
			if(myType == "goldmine")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_goldtime",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(162));
			}
			else if(myType == "foodmine")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_foodtime",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(162));
			}
			else if(myType == "itemstorage")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_storage",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(32));
			}
			else if(myType == "goldstorage")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_gold",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(32));
			}
			else if(myType == "foodstorage")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_food",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(32));
			}
			else if(myType == "tent")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_supply",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(27));
			}
			else if(myType == "barracks")
			{
				menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_supply",string.Empty,0.8f);
				menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(27));
			}
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
			
			if(myLevel == maxLevel)
			{
				
			}
			else if(myLevel > 0)
			{
				menuMng.mng_viewwindow.SetInfoArrow(index,(DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage - DataBase.Instance.buildStatList[myType+"_"+myLevel].storage).ToString());
			}
			else
			{
				menuMng.mng_viewwindow.SetInfoArrow(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].storage.ToString());
			}

			index++;
		}
		
		if(maxLevel == myLevel)
		{
			menuMng.mng_viewwindow.SetViewType("info");
			menuMng.mng_viewwindow.SetInfo("center",Language.Instance.GetText(116),new Color(0.96862745f,0.7607843f,0.11372549f,1f));
		}
		else
		{
			menuMng.mng_viewwindow.SetInfo("center",DataBase.Instance.GetText("buildInfo_title",myType)+ " "+Language.Instance.GetText(43)+" "+nextLevel);
			
			// 경험치, 업그레이드 시간, 요구 재료 셋팅
			menuMng.mng_viewwindow.SetInfoIcon(index,"infoicon_exp",string.Empty,0.8f);	// 경험치
			menuMng.mng_viewwindow.SetInfoTitle(index,Language.Instance.GetText(28));
			menuMng.mng_viewwindow.SetInfoValue(index,DataBase.Instance.buildStatList[myType+"_"+nextLevel].exp.ToString(),new Color(0.69803923f,1f,0f,1f));
			
			if(isUpgrade)
			{
				menuMng.mng_viewwindow.ActiveUpgradeBlue(false,Vector3.zero);
				menuMng.mng_viewwindow.ActiveUpgradeNow(true,new Vector3(510,0,0));
				menuMng.mng_viewwindow.SetUpgradeNow(gameObject,"NowUpgrade",new Vector3(510,0,0),"btn_big_yellow_on",true,Language.Instance.GetText(66));
				
				menuMng.mng_viewwindow.SetUpgradeGold("gold",DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold);
				
				// As in PlaceInit, the countdown is started without an immediate call or a check
				// of the upgrade list.
				InvokeRepeating("SetCheckBuildTime",0.1f,1f);
				
				menuMng.mng_viewwindow.SetUpgradeItem("commonicon","icon_char",1f,Color.white,DataBase.Instance.buildStatList[myType+"_"+nextLevel].charcount.ToString());
			}
			else if(DataBase.Instance.buildStatList[myType+"_"+nextLevel].myziplevel > SaveLoadManager.Instance.GetMyzipLevel())
			{
				menuMng.mng_viewwindow.SetViewType("info");
				menuMng.mng_viewwindow.SetInfo("center",Language.Instance.GetText(127).Replace("X",DataBase.Instance.buildStatList[myType+"_"+nextLevel].myziplevel.ToString()),Constants.COLOR_DEFAULTYELLOW);
			}
			else
			{
				menuMng.mng_viewwindow.ActiveUpgradeBlue(true,Vector3.zero);
				menuMng.mng_viewwindow.ActiveUpgradeNow(true,Vector3.zero);
				
				menuMng.mng_viewwindow.SetUpgradeBlue(gameObject,"Upgrade",Vector3.zero,"btn_big_blue_on",true,Language.Instance.GetText(33));
				menuMng.mng_viewwindow.SetUpgradeNow(gameObject,"NowUpgrade",Vector3.zero,"btn_big_yellow_on",true,Language.Instance.GetText(66));
				// 블루 현재가격 처리
				tempTime = DataBase.Instance.buildStatList[myType+"_"+nextLevel].time;
				if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("buildingcreatedown")) tempTime -= (int)(tempTime * DataBase.Instance.FindGuileSkillValue("buildingcreatedown"));
				
				days = tempTime / 86400;
				hours = tempTime % 86400 / 3600;	// (tempTime %  (60 * 60 * 24)) /  (60 * 60)
				minute = tempTime % 86400 % 3600 / 60;	//( (tempTime  % (60 * 60 * 24)) %  (60 * 60)) / 60
				second = tempTime % 86400 % 3600 % 60;	// ((tempTime  % (60 * 60 * 24)) %  (60 * 60)) % 60
				
				tempStr = string.Empty;
				if(days >0) tempStr += (days + Language.Instance.GetText(37));
				if(hours >0) tempStr += (" "+ hours + Language.Instance.GetText(38));
				if(minute >0) tempStr += (" "+ minute + Language.Instance.GetText(39));
				if(days ==0 && hours ==0) if((minute ==0 && second >= 0) || (minute >0 && second >0)) tempStr += (" "+ second + Language.Instance.GetText(40));
				
				menuMng.mng_viewwindow.SetUpgradeTime(tempStr);
				menuMng.mng_viewwindow.SetUpgradeItem("commonicon","icon_char",1f,Color.white,DataBase.Instance.buildStatList[myType+"_"+nextLevel].charcount.ToString());
				menuMng.mng_viewwindow.SetUpgradeCash(menuMng.GetNowCompleteCash(tempTime));
				menuMng.mng_viewwindow.SetUpgradeGold("gold",DataBase.Instance.buildStatList[myType+"_"+nextLevel].price_gold);
			}
			
		}
		
		index ++;
		
		index = 0;
		
		// lab
		List<string> limitlist = new List<string>();
		// Soldier stat keys are "name_suffix"; limitlist keeps one entry per name even when
		// several stat entries share the same lablevel.
		foreach(KeyValuePair<string,DataBase._tagSolidierStat> k in DataBase.Instance.solidierStatList)
		{
			if(k.Value.lablevel == nextLevel)
			{
				if(limitlist.Contains(k.Key.Split('_')[0]) == false)
				{
					Rimit(menuMng.GetAtlas("iller"),"iller_sol_"+k.Key.Split('_')[0]+"_on",DataBase.Instance.GetText("solidierInfo_title",k.Key.Split('_')[0]));
					limitlist.Add(k.Key.Split('_')[0]);
				}
			}
		}
		
		menuMng.mng_viewwindow.InvokeReset();
		
		// The list header is shown only when at least one soldier type is unlocked at nextLevel.
		if(index >0) menuMng.mng_viewwindow.ActiveMyzipList(Language.Instance.GetText(30));
	}
	#endregion
}
