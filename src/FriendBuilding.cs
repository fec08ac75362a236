/*
 * Runs one building on a friend's world map: it builds the building's sprites, collider, layering
 * and idle animations from save data and database tables, and shows a construction overlay (dust,
 * hammer, guard, progress gauge, countdown) while the building's "name_code" key is in
 * FriendBuildingUpgradeList. BaseInit must run before Init or BeforePosInit, because those use the
 * stored manager and transform. Each call to SetUpgradeTime recomputes progress from server time;
 * when no time is left it raises the saved level, drops the upgrade entry and runs BuildFinish,
 * which calls Refresh and plays a drop-and-flash. Selecting through OpenInfo lifts sorting orders
 * above 3000 and starts highlight coroutines; Close and Up restore grid position, depth-based
 * sorting and the map tile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendBuilding : MonoBehaviour {
	
	/// <summary>
	/// Its BoxCollider is registered in buildMng.tileList by BaseInit and sized to the footprint by
	/// Init; RealOpenInfo tints it green while selected and Close/Up reset it to white.
	/// </summary>
	public tk2dSprite		tile;
	public tk2dSprite		tower;
	public tk2dSprite		guard;
	public tk2dSprite		guage_back;
	public tk2dSprite		dust;
	public tk2dSprite		hammer;
	public tk2dSprite		triggermor;
	public tk2dSprite		triggerhammer;
	public tk2dSprite		triggerhammerback;
	public tk2dTextMesh		textmesh;
	public tk2dTextMesh		decotext;
	public GameObject		towerroot;
	/// <summary>
	/// Progress bar: SetUpgradeTime sets ClipRect width to the elapsed fraction of build time, and
	/// Init and Refresh reset the rect to x = -1.
	/// </summary>
	public tk2dClippedSprite guage_in;
	public tk2dSprite		talkItem;		//친구건물에 있는 말풍선 이미지
	public tk2dSprite		talkBack;
	/// <summary>
	/// Although public, AniSet replaces this array with maxAniCount newly instantiated sprites
	/// parented to towerroot.
	/// </summary>
	public tk2dSprite[]		ani;
	
	/// <summary>
	/// One marker sprite per otherlist entry, created by PumasiSet under otherroot; entries for
	/// children that already existed stay null.
	/// </summary>
	private tk2dSprite[]	othersprite;
	private GameObject		otherroot;
	private tk2dSprite		lab_back;
	private tk2dSprite		lab_icon;
	/// <summary>
	/// Saved level without clamping; SetUpgradeTime reads buildStatList at reallevel+1 for the next
	/// level's build time. Stone, deco and tree never set it outside Init.
	/// </summary>
	private int				reallevel;
	private Camera			uicamera;
	private Camera			nguicamera;
	private FriendWorldMap	worldmap;
	private Transform		trans;
	/// <summary>
	/// Footprint in tiles, set from tiletype 1..5; one tile is 34 units wide and 28 tall in local
	/// space.
	/// </summary>
	private int				size_row;
	private int				size_col;
	/// <summary>
	/// Also indexes dustPos and finishPos as tiletype-1, so the dust coroutines expect a value from
	/// 1 to 5.
	/// </summary>
	private int				tiletype;
	private string			myCode;
	/// <summary>
	/// Level used for "name_level" lookups in buildStatList; Init and Refresh keep it at least 1
	/// for stone, deco, tree and unbuilt buildings so a row exists.
	/// </summary>
	private int				level;
	private bool 			move;
	private Ray 			ray;
	private string			myName;
	private string			myKind;
	private Vector3			towerBeforePos;
	
	/// <summary>
	/// Set by RealOpenInfo when the highlight starts; MouseDown only starts a move while it is
	/// true.
	/// </summary>
	public 	bool			isSelected;

	private FriendMapManager	menuMng;

	/// <summary>
	/// Set once a statue has a rank to show, so later overlay changes re-enable decotext instead of
	/// leaving it hidden.
	/// </summary>
	private bool			textlife;				//텍스트가 붙어있는건지 여부
	
	/// <summary>
	/// Parsed from the save entry's other1 by splitting on '|' and dropping the last piece; "a|b|"
	/// gives ["a","b"] and othercount 2.
	/// </summary>
	private string[]		otherlist;
	private int				othercount;
	private Vector3			temp;
	/// <summary>
	/// Last committed grid cell; Close and PutTower snap row and col back to it, and Up overwrites
	/// it only when the building actually moved.
	/// </summary>
	private int				before_row;
	private int				before_col;
	private int				row;
	private int				col;
	private Vector3			res;
	private int				tempSorting;
	
	private string			buildAniName;
	private int				buildAniNum;
	private int				buildAniMax;
	private float			aniLoopTime;
	private bool[]			anilife;
	/// <summary>
	/// Stays 0 unless AniSet runs, so every loop over ani and anilife does nothing for buildings
	/// without decoani.
	/// </summary>
	private int				maxAniCount;
	
	private float			delayBasicAni;
	
	private float			totalSec;
	private float			tempSec;
	private bool			stopUpgrade;
	private float			tempUpgradeW;
	private int				temp_hour;
	private int				temp_min;
	private int				temp_sec;
	private int				randHammer;
	private int				hamnum;
	private int				hamindex;
	private bool			isHammer;
	private int				dustnum;
	/// <summary>
	/// Five candidate hammer spots for the current tile type; HammerAnimation picks one at random.
	/// </summary>
	private Vector3[]		hammerPos = new Vector3[5];
	private int				loopdust;
	private int				maxloopdust;
	/// <summary>
	/// Init fills only the slot at tiletype-1, which is the one DustAnimation reads; finishPos
	/// works the same way for FinishAnimation2.
	/// </summary>
	private Vector3[]		dustPos = new Vector3[5];
	private bool			isDust;
	private bool			isAniBack;
	private Vector3[]		finishPos = new Vector3[5];
	private int				temprow;
	private int				tempcol;
	private Color			tempColor;
	/// <summary>
	/// Grey the tower fades to and back from during the selection pulse in TileAnimation.
	/// </summary>
	private Color			initColor = new Color(0.2745098f,0.2745098f,0.2745098f);
	private float			colorTime;
	private bool			colorGo;
	private float			towerMove;
	private float			towerSpeed;
	private Vector3			tempTowerPos;
	private bool			isTowerAning;
	private Vector3			tempPutScale;
	private float			r1;
	private float			r2;
	private Color			putColor;
	
	/// <summary>
	/// True from the start of PutTower until the drop ends, or for a finished build until
	/// FinishAnimation2 ends.
	/// </summary>
	private bool			isPuting;
	
	private Rect			r = new Rect(0,0,1,1);
	
	/// <summary>
	/// Barracks soldiers: sprite name prefix, the number placed after "_walk_" in the name, and the
	/// last frame index, one slot per ani entry.
	/// </summary>
	private string[]		bar_ani = new string[8];
	private int[]			bar_do = new int[8];
	private int[]			bar_max = new int[8];
	
	/// <summary>
	/// Middle number of each pig's sprite name, for the three foodmine pigs.
	/// </summary>
	private int[]			pignum = new int[3];

	static Dictionary<string,int>		aqq;
	static Dictionary<string,int>		aqr;
	
	/// <summary>
	/// Stores manager, cameras and world map references and registers the tile collider; calling it
	/// twice registers the collider twice.
	/// </summary>
	public void BaseInit (FriendMapManager _menu)
	{
		move = false;
		
		menuMng 		= _menu;
		nguicamera 		= menuMng.uicamera;
		uicamera 		= menuMng.worldcamera.ScreenCamera;
		
		worldmap 		= menuMng.worldmap;
		
		isSelected 		= false;
		
		menuMng.buildMng.tileList.Add(tile.GetComponent<BoxCollider> ());
		// Cached here because Init, BeforePosInit and the sorting code read trans, so they must
		// run after this.
		trans = transform;
	}
	
	/// <summary>
	/// Tap handler: ignores multi-touch, ignores the tap that ends a world drag (clearing the flag
	/// so the next tap counts), and ignores taps over any collider tagged UI or DontTouch.
	/// </summary>
	public void OpenInfo()
	{
		if(Input.touchCount > 1)
		{
			return;
		}
		
		if(menuMng.worldDrag)
		{
			menuMng.worldDrag = false;
			return;
		}
		
		ray = nguicamera.ScreenPointToRay(Input.mousePosition);
		// RaycastAll returns every collider on the ray, so a UI collider anywhere along it blocks
		// the tap regardless of hit order.
		RaycastHit[] hits = Physics.RaycastAll(ray);
		
		for(int i = 0 ; i < hits.Length ; i++)
		{
			if(hits[i].collider.CompareTag("UI") || hits[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
		}
		
		RealOpenInfo();
	}
	
	public void RealOpenInfo()
	{
		// The highlight and raised sorting apply only when OpenBuildInfo returns false; the
		// upgrade check below runs either way.
		if(!menuMng.OpenBuildInfo(this))
		{
			isSelected 				= true;
			tile.color 				= Color.green;
			// Started by name so Close and CallBack_Up can stop it with
			// StopCoroutine("TileAnimation").
			StartCoroutine("TileAnimation");
			if(myKind != "stone" && myKind != "deco" && myKind != "tree")
				StartCoroutine("TowerAnimation");
			
			// Orders of 3000 and above lift the selected building and its overlays over
			// neighbours, whose orders come from map depth.
			tile.SortingOrder 		= 3000;
			tower.SortingOrder 		= 3001;
			dust.SortingOrder 		= 3005;
			hammer.SortingOrder 	= 3006;

			guage_back.SortingOrder	= 3001;
			guage_in.SortingOrder	= 3002;
			textmesh.SortingOrder	= 3002;
			if(decotext != null)
			{
				decotext.SortingOrder	= 3002;
			}
			
			triggerhammer.SortingOrder 		= 3003;
			triggerhammerback.SortingOrder 	= 3002;
			
			if(lab_back  != null)	lab_back.SortingOrder	= 3001;
			if(lab_icon  != null)	lab_icon.SortingOrder	= 3002;
			if(triggermor)			triggermor.SortingOrder	= 3004;

			for(int i = 0 ; i < maxAniCount ; i++)
			{
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}
		}
		
		// Upgrading buildings open the panel in "nowupgrade" mode and show the construction
		// overlay; any other building hides the panel.
		if(SaveLoadManager.Instance.FriendBuildingUpgradeList.ContainsKey(myName+"_"+myCode))
		{
			menuMng.SetBuildInfo("nowupgrade");
			menuMng.buildInfo.SetActive(true);
			menuMng.dontouch_buildinfo.SetActive(true);
			
			AudioManager.Instance.Play(7,false,"effect",1,-1,false,0);
			
			dust.gameObject.SetActive(true);
			// DustAnimation and HammerAnimation exit at once if isDust or isHammer is already set,
			// so restarting them here does not double the animation.
			StartCoroutine("DustAnimation");		//먼지
				guard.gameObject.SetActive(true);			//구조물
			guage_back.gameObject.SetActive(true);	//게이지_검은색
			guage_in.gameObject.SetActive(true);	//게이지_파란색
			textmesh.gameObject.SetActive(true);	//시간표시
			if(decotext != null)
			{
				decotext.gameObject.SetActive(false);	//추가텍스트
			}
			
			hammer.gameObject.SetActive(true);		//불꽃 망치
			StartCoroutine("HammerAnimation");

			for(int i = 0 ; i < maxAniCount ; i++)
			{
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}
		}
		else
		{
			menuMng.buildInfo.SetActive(false);
			menuMng.dontouch_buildinfo.SetActive(false);
		}
	}
	
	/// <summary>
	/// Label anchor over the building: x is half the footprint width with integer division
	/// (size_col 3 gives 3*34/2 = 51) and y is the level's height plus 20.
	/// </summary>
	public Vector3 GetViewLabelPos ()
	{
		temp = Vector3.zero;
		temp.x = size_col * 34 / 2;
		temp.y = DataBase.Instance.buildStatList[myName+"_"+level].height + 20;
		return temp;
	}
	
	/// <summary>
	/// Re-syncs visuals with save data: the overlay on or off by upgrade state, then optionally the
	/// info panel, then level and tower sprite.
	/// </summary>
	public void Refresh(bool callInfo = true)
	{
		if(SaveLoadManager.Instance.FriendBuildingUpgradeList.ContainsKey(myName+"_"+myCode)) //if building is upgrading
		{
			// Registers this building under the same "name_code" key used by the upgrade list.
			menuMng.buildUpgradeList.Add (myName+"_"+myCode,this);
			
			guage_in.ClipRect = new Rect (-1,0,1,1);
			
			dust.gameObject.SetActive(true);
			StartCoroutine("DustAnimation");		//먼지
				guard.gameObject.SetActive(true);					//구조물
			guage_back.gameObject.SetActive(true);					//게이지_검은색
			guage_in.gameObject.SetActive(true);					//게이지_파란색
			textmesh.gameObject.SetActive(true);					//시간표시
			if(decotext != null)
			{
				decotext.gameObject.SetActive(false);	//추가텍스트
			}
			
			hammer.gameObject.SetActive(true);						//불꽃 망치
			StartCoroutine("HammerAnimation");
			
			for(int i = 0 ; i < maxAniCount ; i++)
			{
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}
		}
		else
		{
			if(otherroot != null)
			{
				// Leaving upgrade state removes the whole marker row built by PumasiSet.
				Destroy (otherroot);
			}
			dust.gameObject.SetActive(false);
			StopCoroutine("DustAnimation");				//먼지
			isDust = false;
				guard.gameObject.SetActive(false);					//구조물
			guage_back.gameObject.SetActive(false);					//게이지_검은색
			guage_in.gameObject.SetActive(false);					//게이지_파란색
			textmesh.gameObject.SetActive(false);					//시간표시
			
			hammer.gameObject.SetActive(false);						//불꽃 망치
			StopCoroutine("HammerAnimation");
			isHammer = false;
			
			if(myKind != "stone" && myKind != "deco" && myKind != "tree")
			for(int i = 0 ; i < maxAniCount ; i++)
			{
				if(anilife[i])
					ani[i].gameObject.SetActive(true);
			}
			
			if(textlife)
			{
				if(decotext != null)
				{
					decotext.gameObject.SetActive(true);	//추가텍스트
				}
			}
		}
		
		// Runs before the level is re-read below, so RealOpenInfo sees the level held before this
		// call.
		if(callInfo)
			RealOpenInfo();
		
		
		// myzip reads its own saved level, stone/deco/tree stay at 1 without touching reallevel,
		// and all others read GetBuildingLevel.
		if(myName == "myzip")
		{
			level = SaveLoadManager.Instance.GetMyzipLevel();
			reallevel = level;
		}
		else if(myKind == "stone" || myKind == "deco" || myKind == "tree")
		{
			level = 1;
		}
		else
		{
			level = SaveLoadManager.Instance.GetBuildingLevel(myName,myCode);
			reallevel = level;
		}
		
		// Level 0 shows the first-level art; other buildings use imglevel from buildStatList, so
		// level 3 of building x shows "x_" + buildStatList["x_3"].imglevel + "_default".
		if(level == 0)
		{
			tower.SetSprite(myName+"_"+1+"_default");
			towerroot.transform.localPosition = new Vector3(DataBase.Instance.buildinfoList[myName].x,DataBase.Instance.buildinfoList[myName].y,0);
		}
		else if(myKind == "deco")
		{
			if(myName == "statueaibattle")	//AI배틀 
			{
				// A rank of "--" shows the placeholder statue and hides the text; otherwise
				// decotext shows "[rank]" and the sprite is picked by the saved rank character.
				if(SaveLoadManager.Instance.GetSaveData("rank_ai") == "--")
				{
					tower.SetSprite("state_aibattle_hark");
					if(decotext != null)
					{
						decotext.gameObject.SetActive(false);	//추가텍스트
					}
				}
				else
				{
					textlife = true;
					if(decotext != null)
					{
						decotext.text = "["+SaveLoadManager.Instance.GetSaveData("rank_ai")+"]";
					}
					if(decotext != null)
					{
						
						decotext.gameObject.SetActive(true);	//추가텍스트
					}
					tower.SetSprite("state_aibattle_"+SaveLoadManager.Instance.GetSaveData("rank_ai_char"));
				}
			}
			else if(myName == "statueinfinity")	//무한 던전
			{
				if(SaveLoadManager.Instance.GetSaveData("rank_infinity") == "--")
				{
					tower.SetSprite("state_infinity_hark");
					if(decotext != null)
					{
						decotext.gameObject.SetActive(false);	//추가텍스트
					}
				}
				else
				{
					textlife = true;
					if(decotext != null)
					{
						decotext.text = "["+SaveLoadManager.Instance.GetSaveData("rank_infinity")+"]";
					}
					if(decotext != null)
					{
						decotext.gameObject.SetActive(true);	//추가텍스트
					}
					tower.SetSprite("state_infinity_"+SaveLoadManager.Instance.GetSaveData("rank_infinity_char"));
				}
			}
		}
		else if(myKind == "stone" || myKind == "tree")
		{
			tower.SetSprite(myName);
			towerroot.transform.localPosition = new Vector3(DataBase.Instance.buildinfoList[myName].x,DataBase.Instance.buildinfoList[myName].y,0);
		}
		else
		{
			tower.SetSprite(myName+"_"+DataBase.Instance.buildStatList[myName+"_"+level].imglevel+"_default");
			towerroot.transform.localPosition = new Vector3(DataBase.Instance.buildinfoList[myName].x,DataBase.Instance.buildinfoList[myName].y,0);
		}
		// Runs after the tower sprite and position change.
		menuMng.npcMng.BuildCheck();
	}

	
	/// <summary>
	/// Converts a grid cell to local position: row 2, col 3 gives (102, -56); the cell also becomes
	/// the current and committed position.
	/// </summary>
	public void BeforePosInit(int _row , int _col)
	{
		before_row = _row;
		before_col = _col;
		
		row = before_row;
		col = before_col;
		
		res.y = -row * 28;
		res.x = col * 34;
		
		trans.localPosition = res;
	}
	
	/// <summary>
	/// Builds the building from its kind, tile type, name, save code and level. Requires save entry
	/// "name_code", buildinfoList[name] and buildStatList at the clamped level.
	/// </summary>
	public void Init(string _kind, int _tiletype, string _name, string _myCode, int _level ,bool _isUpgrade)
	{
		textmesh.text = "00:00:00";
		myName = _name;
		myCode = _myCode;				//인덱스
		myKind = _kind;
		level = _level;
		reallevel = _level;
		tiletype = _tiletype;
		
		// Reads the helper list from other1; a null or empty value leaves otherlist and othercount
		// unchanged.
		if(SaveLoadManager.Instance.buildingList[myName+"_"+myCode].other1 != null)
		{
			if(SaveLoadManager.Instance.buildingList[myName+"_"+myCode].other1 != string.Empty)
			{
				string[] tempsplit = SaveLoadManager.Instance.buildingList[myName+"_"+myCode].other1.Split('|');
				otherlist = new string[tempsplit.Length-1];
				othercount = tempsplit.Length-1;
				
				for(int i = 0 ; i < othercount ; i++)
				{
					otherlist[i] = tempsplit[i];
				}
			}
		}
		
		// Clamps level to 1 for non-buildings and unbuilt ones so the buildStatList lookups below
		// find a row; reallevel keeps the raw value.
		if(myKind == "stone" || myKind == "deco" || myKind == "tree" || _level == 0)
		{
			level = 1;
		}
		
		// Sets footprint, guard art and the per-size overlay offsets and scales. Any other tile
		// type leaves size_row and size_col at 0.
		switch(_tiletype)
		{
		case 1 :
			size_row = 1;
			size_col = 1;

			guard.SetSprite("buildguard_1");
			guard.transform.localPosition = new Vector3(17,-41,0);

			dustPos[0] = new Vector3(17,-10,0);
			finishPos[0] = new Vector3(14,19,0);
			
			dust.transform.localScale = Vector3.one * 0.3f;
			hammer.transform.localScale = Vector3.one * 0.4f;
			
			hammerPos[0] = new Vector3(21,-6,0);
			hammerPos[1] = new Vector3(11,-2,0);
			hammerPos[2] = new Vector3(11,-12,0);
			hammerPos[3] = new Vector3(31,-2,0);
			hammerPos[4] = new Vector3(31,-12,0);
			break;
		case 2 :
			size_row = 2;
			size_col = 2;
			// Tree kinds use ground_tree_N art for sizes 2 to 4.
			if(myKind == "tree")
				tile.SetSprite("ground_tree_1");
			else
				tile.SetSprite("ground_1");

			guard.SetSprite("buildguard_1");
			guard.transform.localPosition = new Vector3(34,-56,0);

			dustPos[1] = new Vector3(34,-20,0);
			finishPos[1] = new Vector3(34,21,0);
			
			dust.transform.localScale = Vector3.one * 0.5f;
			hammer.transform.localScale = Vector3.one * 0.4f;
			
			hammerPos[0] = new Vector3(39,-17,0);
			hammerPos[1] = new Vector3(17,-5,0);
			hammerPos[2] = new Vector3(17,-32,0);
			hammerPos[3] = new Vector3(60,-5,0);
			hammerPos[4] = new Vector3(60,-32,0);
			break;
		case 3 : 
			size_row = 3;
			size_col = 3;
			if(myKind == "tree")
				tile.SetSprite("ground_tree_2");
			else
				tile.SetSprite("ground_2");
			
			guard.SetSprite("buildguard_2");
			guard.transform.localPosition = new Vector3(50,-81,0);

			dustPos[2] = new Vector3(44,-28,0);
			finishPos[2] = new Vector3(49,40,0);
			
			dust.transform.localScale = Vector3.one * 0.7f;
			hammer.transform.localScale = Vector3.one * 0.6f;
			
			hammerPos[0] = new Vector3(57,-25,0);
			hammerPos[1] = new Vector3(22,-3,0);
			hammerPos[2] = new Vector3(22,-58,0);
			hammerPos[3] = new Vector3(93,-3,0);
			hammerPos[4] = new Vector3(93,-58,0);
			break;
		case 4 :
			size_row = 4;
			size_col = 4;
			if(myKind == "tree")
				tile.SetSprite("ground_tree_3");
			else
				tile.SetSprite("ground_3");

			guard.SetSprite("buildguard_3");
			guard.transform.localPosition = new Vector3(68,-112,0);

			dustPos[3] = new Vector3(59,-41,0);
			finishPos[3] = new Vector3(67,37,0);
			
			dust.transform.localScale = Vector3.one * 0.9f;
			hammer.transform.localScale = Vector3.one * 0.8f;
			
			hammerPos[0] = new Vector3(78,-30,0);
			hammerPos[1] = new Vector3(27,-2,0);
			hammerPos[2] = new Vector3(27,-60,0);
			hammerPos[3] = new Vector3(121,-2,0);
			hammerPos[4] = new Vector3(121,-60,0);
			break;
		case 5 :
			size_row = 5;
			size_col = 5;

			tile.SetSprite("ground_4");

			guard.SetSprite("buildguard_4");
			guard.transform.localPosition = new Vector3(84,-139,0);

			dustPos[4] = new Vector3(75,-54,0);
			finishPos[4] = new Vector3(81,31,0);
			
			dust.transform.localScale = Vector3.one;
			hammer.transform.localScale = Vector3.one;
			
			hammerPos[0] = new Vector3(96,-43,0);
			hammerPos[1] = new Vector3(32,-3,0);
			hammerPos[2] = new Vector3(32,-97,0);
			hammerPos[3] = new Vector3(158,-3,0);
			hammerPos[4] = new Vector3(158,-97,0);
			break;
		}
		
		// anitype 0 picks art by name, rank or level; 1 uses the bare name as sprite; 2 uses frame
		// "name_0".
		switch(DataBase.Instance.buildinfoList[_name].anitype)
		{
			case 0 :
			if(_name == "movie")
			{
				tower.SetSprite(_name);
			}
			else if(_name == "statueaibattle")	//AI배틀 
			{
				if(SaveLoadManager.Instance.GetSaveData("rank_ai") == "--")
				{
					tower.SetSprite("state_aibattle_hark");
					if(decotext != null)
					{
						decotext.gameObject.SetActive(false);	//추가텍스트
					}
				}
				else
				{
					textlife = true;
					if(decotext != null)
					{
						decotext.text = "["+SaveLoadManager.Instance.GetSaveData("rank_ai")+"]";
					}
					if(decotext != null)
					{
						
						decotext.gameObject.SetActive(true);	//추가텍스트
					}
					tower.SetSprite("state_aibattle_"+SaveLoadManager.Instance.GetSaveData("rank_ai_char"));
				}
			}
			else if(_name == "statueinfinity")	//무한 던전
			{
				if(SaveLoadManager.Instance.GetSaveData("rank_infinity") == "--")
				{
					tower.SetSprite("state_infinity_hark");
					if(decotext != null)
					{
						decotext.gameObject.SetActive(false);	//추가텍스트
					}
				}
				else
				{
					textlife = true;
					if(decotext != null)
					{
						decotext.text = "["+SaveLoadManager.Instance.GetSaveData("rank_infinity")+"]";
					}
					if(decotext != null)
					{
						decotext.gameObject.SetActive(true);	//추가텍스트
					}
					tower.SetSprite("state_infinity_"+SaveLoadManager.Instance.GetSaveData("rank_infinity_char"));
				}
			}
			else
			{
				if(_level == 0)
				{
					tower.SetSprite(_name+"_"+1+"_default");
				}
				else
				{
					tower.SetSprite(_name+"_"+DataBase.Instance.buildStatList[_name+"_"+_level].imglevel+"_default");
				}
			}
			break;
			case 1 :
			tower.SetSprite(_name);
			break;
			case 2 :
			tower.SetSprite(_name+"_"+0);
			break;
		}
		
		towerroot.transform.localPosition = new Vector3(DataBase.Instance.buildinfoList[_name].x,DataBase.Instance.buildinfoList[_name].y,0);
		// Rest position of the tower; TowerAnimation, PutTower, Close and CallBack_Up all return
		// it here.
		towerBeforePos = towerroot.transform.localPosition;
		tower.transform.localPosition = Vector3.zero;
		
		// AniSet sets maxAniCount and the ani array, so it must run before the sorting loops below
		// read them.
		if(DataBase.Instance.buildinfoList[_name].decoani)	//초기 타워 애니메이션
		{
			AniSet();
		}
		
		// Overlays sit height+15 above the base, centred on the footprint: size_col 2 and height
		// 100 give (34, 115).
		triggerhammer.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up 	+ Vector3.right * (34 * size_col / 2);
		triggerhammerback.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up 	+ Vector3.right * (34 * size_col / 2);
		// Collider spans the footprint and is centred down and right because the grid grows right
		// and down: 3x3 gives size (102, 84) and centre (51, -42).
		tile.GetComponent<BoxCollider>().size = new Vector3((34 * size_col),(28 * size_row),1);
		tile.GetComponent<BoxCollider>().center = new Vector3((34 * size_col / 2),-(28 * size_row) / 2 ,1);
		guage_back.transform.localPosition = (DataBase.Instance.buildStatList[_name+"_"+level].height+15)* Vector3.up 	+ Vector3.right * (34 * size_col / 2);
		guage_in.transform.localPosition = (DataBase.Instance.buildStatList[_name+"_"+level].height+15)* Vector3.up 	+ Vector3.right * (34 * size_col / 2);
		guage_in.ClipRect = new Rect(-1,0,1,1);
		textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;
		if(decotext != null)
		{
			decotext.transform.localPosition = guage_in.transform.localPosition;
		}
		// Called after level and size_col are set, since it places the markers from both.
		PumasiSet();
	
		tile.SortingOrder 		= 1;
		// Lower buildings draw in front: local y -56 with size_row 2 gives order 56 + 28 = 84, and
		// the overlays are set relative to it.
		tower.SortingOrder 		= (int)(-trans.localPosition.y) + size_row*28/2;
		dust.SortingOrder 		= tower.SortingOrder + 5;
		hammer.SortingOrder		= tower.SortingOrder + 6;
		guard.SortingOrder 		= tempSorting - size_row*28;
		guage_back.SortingOrder	= tower.SortingOrder ;
		guage_in.SortingOrder	= tower.SortingOrder + 1;
		textmesh.SortingOrder	= tower.SortingOrder + 1;
		if(decotext != null)
		{
			decotext.SortingOrder	= tower.SortingOrder + 1;
		}
		
		triggerhammer.SortingOrder 		= tower.SortingOrder + 3;
		triggerhammerback.SortingOrder 	= tower.SortingOrder + 2;

		if(lab_back  != null)	lab_back.SortingOrder	= tower.SortingOrder + 1;
		if(lab_icon  != null)	lab_icon.SortingOrder	= tower.SortingOrder + 2;
		for(int i = 0 ; i < othercount ; i++)
		{
			if(othersprite[i] != null)
				othersprite[i].SortingOrder = tower.SortingOrder - 1;
		}
		
		// isAniBack puts every animation sprite just behind the tower; otherwise they stack in
		// front, one order per index.
		if(isAniBack)
		{
			for(int i = 0 ; i < maxAniCount ; i++)
			{
				ani[i].SortingOrder	= tower.SortingOrder - 1;
			}
		}
		else
		{
			for(int i = 0 ; i < maxAniCount ; i++)
			{
				ani[i].SortingOrder	= tower.SortingOrder + 1 + i;
			}
		}		

		if(triggermor)		triggermor.SortingOrder	= tower.SortingOrder + 7;
		
		if(_isUpgrade)
		{
			menuMng.buildUpgradeList.Add(myName+"_"+myCode,this);	//건설중인 빌딩일경우 건설리스트에 추가
		}

		// Non-buildings hide the construction visuals; trees keep their ground tile rendered.
		if(_kind=="deco" || _kind == "stone" || _kind == "tree")
		{
			if(_kind != "tree")
				tile.GetComponent<MeshRenderer>().enabled = false;
			
			dust.gameObject.SetActive(false);
			StopCoroutine("DustAnimation");				//먼지
			isDust = false;
			guard.gameObject.SetActive(false);					//구조물
			hammer.gameObject.SetActive(false);						//불꽃 망치
			StopCoroutine("HammerAnimation");
			isHammer = false;
		}
		
		// Upgrading buildings show the full overlay and hide idle animations; the rest show their
		// animations and, if textlife is set, the statue text.
		if(_isUpgrade)
		{
			dust.gameObject.SetActive(true);
			StartCoroutine("DustAnimation");			//먼지
			guard.gameObject.SetActive(true);					//구조물
			guage_back.gameObject.SetActive(true);					//게이지_검은색
			guage_in.gameObject.SetActive(true);					//게이지_파란색
			textmesh.gameObject.SetActive(true);					//시간표시
			if(decotext != null)
			{
				decotext.gameObject.SetActive(false);	//추가텍스트
			}
			
			hammer.gameObject.SetActive(true);						//불꽃 망치
			StartCoroutine("HammerAnimation");

			for(int i = 0 ; i < maxAniCount ; i++)
			{
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}

				if(menuMng)
					menuMng.npcMng.BuildCheck();
		}
		else
		{
				if(_kind != "stone" && _kind != "deco" && _kind != "tree")
					for(int i = 0 ; i < maxAniCount ; i++)
					{
						if(anilife[i])
							ani[i].gameObject.SetActive(true);
					}

			dust.gameObject.SetActive(false);
			StopCoroutine("DustAnimation");				//먼지
			isDust = false;
			guard.gameObject.SetActive(false);					//구조물
			guage_back.gameObject.SetActive(false);					//게이지_검은색
			guage_in.gameObject.SetActive(false);					//게이지_파란색
			textmesh.gameObject.SetActive(false);					//시간표시
			if(textlife)
			{
				if(decotext != null)
				{
					decotext.gameObject.SetActive(true);	//추가텍스트
				}
			}	
			
			hammer.gameObject.SetActive(false);						//불꽃 망치
			StopCoroutine("HammerAnimation");
			isHammer = false;
		}
		
		triggerhammer.gameObject.SetActive(false);				//건설중엔 터치금지!
		triggerhammerback.gameObject.SetActive(false);			//건설중엔 터치금지!
	}
	
	/// <summary>
	/// Re-reads the helper list from save data, rebuilds the markers, and hides the info panel if
	/// this building is the selected one.
	/// </summary>
	public void AddPumasi()
	{
		if(SaveLoadManager.Instance.buildingList[myName+"_"+myCode].other1 != null)
		{
			if(SaveLoadManager.Instance.buildingList[myName+"_"+myCode].other1 != string.Empty)
			{
				string[] tempsplit = SaveLoadManager.Instance.buildingList[myName+"_"+myCode].other1.Split('|');
				otherlist = new string[tempsplit.Length-1];
				othercount = tempsplit.Length-1;
				
				for(int i = 0 ; i < othercount ; i++)
				{
					otherlist[i] = tempsplit[i];
				}
			}
		}
		PumasiSet();
		
		if(menuMng.EqualSelectBuilding(this))
		{
			menuMng.SetSelectBuildingNull(true);				//빌딩인포 숨기기
		}
	}
	
	/// <summary>
	/// Creates otherroot once, adds a child "otherN" only where none exists, then centres the row;
	/// with 3 helpers the children sit at x 0, 30, 60 and the root shifts left by (3-1)*30/2 = 30.
	/// </summary>
	public void PumasiSet()
	{

		if(othercount > 0)
		{
			if(otherroot == null)
			{
				GameObject g = Instantiate(menuMng.buildMng.prefab_emptytk2d) as GameObject;
				g.transform.parent = trans;
				g.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up 	+ Vector3.right * (34 * size_col / 2) + Vector3.up*30;
				g.transform.localScale = Vector3.one;
				g.name = "otherroot";
				otherroot = g;
			}
			
			othersprite = null;
			// A fresh array on each call, so markers that already existed keep a null entry and
			// the sorting loops skip them.
			othersprite = new tk2dSprite[othercount];
			
			for(int i = 0 ; i < othercount  ; i++)
			{
				if(otherroot.transform.Find("other"+i) == null)
				{
					GameObject g = Instantiate(menuMng.buildMng.prefab_tilefriend) as GameObject;
					g.transform.parent = otherroot.transform;
					g.transform.localPosition = Vector3.up * 15 + Vector3.right*30*i;
					g.name = "other"+i;
					othersprite[i] = g.GetComponent<tk2dSprite>();
					// Entries equal to DataBase.Instance.id get the "me" marker, all others the
					// "other" marker.
					othersprite[i].SetSprite("pumasi_"+(otherlist[i] == DataBase.Instance.id ? "me" : "other"));
				}
			}
			
			otherroot.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+45)*Vector3.up 	+ Vector3.right * (34 * size_col / 2) + Vector3.left*((othercount-1)*30/2);
			
			for(int i = 0 ; i < othercount ; i++)
			{
				if(othersprite[i] != null)
					othersprite[i].SortingOrder = tower.SortingOrder - 1;
			}
		}
	}
	
	/// <summary>
	/// The first switch sets how many animation sprites to make; the second places them and starts
	/// the matching coroutine. Names without a case there get a sprite but no coroutine.
	/// </summary>
	private void AniSet()
	{
		switch(myName)
		{
			case "foodmine" :		maxAniCount = 4;			break;
			case "goldmine" :		maxAniCount = 2;			break;
			case "foodstorage" :		
			case "goldstorage" :		maxAniCount = 1;			break;
			case "barracks" :		maxAniCount = 8;			break;
			case "movie" :			maxAniCount = 1;			break;     
			case "deco5" :			
			case "deco6" :			
			case "deco7" :		maxAniCount = 1;			break;           
			default :			maxAniCount = 1;			break;
		}
		
		anilife						= new bool[maxAniCount];
		ani							= new tk2dSprite[maxAniCount];
		for(int i = 0 ; i < maxAniCount ; i++)
		{
			GameObject temp = Instantiate(menuMng.buildMng.prefab_tileani) as GameObject;
			temp.transform.parent	= towerroot.transform;
			// Parented to towerroot so the sprites follow the tower's bob and drop animations.
			temp.transform.localScale		= Vector3.one * 0.69f;
			ani[i]					= temp.GetComponent<tk2dSprite>();
			ani[i].Collection		= menuMng.GetCollections("worldbuildingani");
			anilife[i]				= true;
		}
		
		isAniBack = false;
		aniLoopTime		= 0.1f;
		
		switch(myName)
		{
		case "movie" :					
			ani[0].transform.localPosition = new Vector3(0,65,0);
			ani[0].transform.localScale = Vector3.one;
			anilife[0] = true;
			
			buildAniName = "movie_ani_";
			buildAniMax = 4;
			
			// The integer overload of Random.Range excludes the maximum, so the pause is 3 or 4
			// seconds.
			delayBasicAni = Random.Range(3, 5);
			
			StartCoroutine("BuildAniBasicDelay");
			break;
		case "goldstorage" :
			ani[0].transform.localPosition = new Vector3(0,75,0);
			// Fill art by quarter of capacity: with max 1000 and 600 gold, 600 is not below 250 or
			// 500 but is below 750, giving keep_2.
			if(SaveLoadManager.Instance.GetMaxGold()*0.25f > SaveLoadManager.Instance.GetProperty("gold"))
			{
				ani[0].SetSprite("goldstorage_keep_0");
			}
			else if(SaveLoadManager.Instance.GetMaxGold()*0.5f > SaveLoadManager.Instance.GetProperty("gold"))
			{
				ani[0].SetSprite("goldstorage_keep_1");
			}
			else if(SaveLoadManager.Instance.GetMaxGold()*0.75f > SaveLoadManager.Instance.GetProperty("gold"))
			{
				ani[0].SetSprite("goldstorage_keep_2");
			}
			else 
			{
				ani[0].SetSprite("goldstorage_keep_3");
			}
			break;
		case "foodstorage" :
			ani[0].transform.localPosition = new Vector3(0,67,0);
			if(SaveLoadManager.Instance.GetMaxFood()*0.25f > SaveLoadManager.Instance.GetProperty("food"))
			{
				ani[0].SetSprite("foodstorage_keep_0");
			}
			else if(SaveLoadManager.Instance.GetMaxFood()*0.5f > SaveLoadManager.Instance.GetProperty("food"))
			{
				ani[0].SetSprite("foodstorage_keep_1");
			}
			else if(SaveLoadManager.Instance.GetMaxFood()*0.75f > SaveLoadManager.Instance.GetProperty("food"))
			{
				ani[0].SetSprite("foodstorage_keep_2");
			}
			else 
			{
				ani[0].SetSprite("foodstorage_keep_3");
			}
			break;
		case "myzip" :					
			ani[0].transform.localPosition = new Vector3(50,20,0);
			
			buildAniName = "myzip_ani_";
			buildAniMax = 7;
			StartCoroutine("BuildAniBasic");
			break;
		case "tent" :
			ani[0].transform.localPosition = new Vector3(-15,81,0);
			
			buildAniName = "tent_ani_";
			buildAniMax = 18;
			StartCoroutine("BuildAniBasic");
			break;
		case "lab" :
			ani[0].transform.localPosition = new Vector3(18.5f,15,0);
			anilife[0] = true;
			
			buildAniName = "lab_ani_";
			buildAniMax = 3;
			StartCoroutine("BuildAniBasic");
			break;
		case "blackplace" :
			ani[0].transform.localPosition = new Vector3(-5.5f,60,0);
			
			buildAniName = "blackplace_ani_";
			buildAniMax = 7;
			StartCoroutine("BuildAniBasic");
			break;
		case "blacksmith" :
			ani[0].transform.localPosition = new Vector3(-10,82,0);
			
			buildAniName = "blacksmith_ani_";
			buildAniMax = 6;
			aniLoopTime		= 0.13f;
			StartCoroutine("BuildAniBasic");				
			break;
		case "goldmine" :
			ani[0].transform.localPosition = new Vector3(11,18.5f,0);
			anilife[0] = true;
			
			ani[1].transform.localPosition = new Vector3(0,150,0);
			// anilife false keeps the second sprite hidden, since later loops only re-enable
			// entries whose anilife is true.
			anilife[1] = false;
			ani[1].gameObject.SetActive(false);
			StartCoroutine("BuildAniGoldMine");				//집나오는
			break;
		case "itemstorage" :
			ani[0].transform.localPosition = new Vector3(36,81,0);
			
			isAniBack = true;
			
			buildAniName = "itemstorage_ani_";
			buildAniMax = 12;
			StartCoroutine("BuildAniBasic");				
			break;
		case "foodmine" :
			ani[0].transform.localPosition = new Vector3(-19,33,0);

			ani[1].transform.localPosition = new Vector3(3,26,0);
			
			ani[2].transform.localPosition = new Vector3(20,45,0);

			pignum[0] = 45;
			pignum[1] = 0;
			pignum[2] = 270;
			
			ani[3].transform.localPosition = new Vector3(0,150,0);
			anilife[3] = false;
			ani[3].gameObject.SetActive(false);
			
			// One coroutine per pig, each driving only its own ani index; the fourth sprite stays
			// hidden.
			StartCoroutine(BuildAniFoodMine(0));
			StartCoroutine(BuildAniFoodMine(1));				
			StartCoroutine(BuildAniFoodMine(2));				
			break;
		case "barracks" :
			ani[0].transform.localPosition = new Vector3(17,93,0);
			bar_ani[0] = "shieldelemental";
			bar_do[0] = 337;
			bar_max[0] = 8;
			
			ani[1].transform.localPosition = new Vector3(-6,71,0);
			bar_ani[1] = "goblinmagic";
			bar_do[1] = 247;
			bar_max[1] = 8;
			
			ani[2].transform.localPosition = new Vector3(-51,51,0);
			bar_ani[2] = "gabbywarrior";
			bar_do[2] = 90;
			bar_max[2] = 8;
			
			ani[3].transform.localPosition = new Vector3(35,23,0);
			bar_ani[3] = "goblinbig";
			bar_do[3] = 112;
			bar_max[3] = 10;
			
			ani[4].transform.localPosition = new Vector3(-5,32,0);
			bar_ani[4] = "mummybig";
			bar_do[4] = 90;
			bar_max[4] = 11;
			
			ani[5].transform.localPosition = new Vector3(-33,42,0);
			bar_ani[5] = "skeletonarcher";
			bar_do[5] = 67;
			bar_max[5] = 8;
			
			ani[6].transform.localPosition = new Vector3(26,13,0);
			bar_ani[6] = "goblinwarrior";
			bar_do[6] = 202;
			bar_max[6] = 8;
			
			ani[7].transform.localPosition = new Vector3(-6,7,0);
			bar_ani[7] = "reaper";
			bar_do[7] = 157;
			bar_max[7] = 8;
			StartCoroutine("BarracksAni");				
			break;
		case "deco5" :					
			ani[0].transform.localPosition = new Vector3(-3,46,0);
			
			buildAniName = "deco_fire_";
			buildAniMax = 9;
			StartCoroutine("BuildAniBasic");
			break;
		case "deco6" :					
			ani[0].transform.localPosition = new Vector3(0,50,0);
			
			buildAniName = "deco_fire_";
			buildAniMax = 9;
			StartCoroutine("BuildAniBasic");
			break;
		case "deco7" :					
			ani[0].transform.localPosition = new Vector3(-1,61,0);
			
			buildAniName = "deco_fire_";
			buildAniMax = 9;
			StartCoroutine("BuildAniBasic");
			break;
		}
	}					
	
	/// <summary>
	/// Plays frames 0 through buildAniMax (0 to 4 for movie), then hides the sprite for
	/// delayBasicAni seconds; the random start delay keeps buildings out of step.
	/// </summary>
	private IEnumerator BuildAniBasicDelay()
	{
		buildAniNum = 0;
		ani[0].SetSprite(buildAniName+buildAniNum);
		yield return new WaitForSeconds(Random.Range(0.0f, 1.0f));
		while(true)
		{
			ani[0].SetSprite(buildAniName+buildAniNum);
			yield return new WaitForSeconds(aniLoopTime);
			buildAniNum++;
			if(buildAniNum > buildAniMax)
			{
				buildAniNum = 0;
				ani[0].GetComponent<MeshRenderer>().enabled = false;
				yield return new WaitForSeconds(delayBasicAni);
				ani[0].GetComponent<MeshRenderer>().enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Switches all eight sprites to the worldchar collection and advances each soldier's frame on
	/// a shared timer, wrapping after its own bar_max.
	/// </summary>
	private IEnumerator BarracksAni()
	{
		int[] barsol_num = new int[8];
		for(int i = 0 ; i < 8 ; i++)
		{
			ani[i].Collection		= menuMng.GetCollections("worldchar");
			barsol_num[i] = 0;
			ani[i].SetSprite(bar_ani[i]+"_walk_"+bar_do[i]+"_"+barsol_num[i]);
		}
		while(true)
		{
			for(int i = 0 ; i < 8 ; i++)
			{
				ani[i].SetSprite(bar_ani[i]+"_walk_"+bar_do[i]+"_"+barsol_num[i]);
			}

			yield return new WaitForSeconds(aniLoopTime);

			for(int i = 0 ; i < 8 ; i++)
			{
				barsol_num[i]++;
				if(barsol_num[i] > bar_max[i])
				{
					barsol_num[i] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Loops frames 0 through buildAniMax inclusive on ani[0] every aniLoopTime seconds, after a
	/// random start delay of up to one second.
	/// </summary>
	private IEnumerator BuildAniBasic()
	{
		buildAniNum = 0;
		ani[0].SetSprite(buildAniName+buildAniNum);
		yield return new WaitForSeconds(Random.Range(0.0f, 1.0f));
		while(true)
		{
			ani[0].SetSprite(buildAniName+buildAniNum);
			yield return new WaitForSeconds(aniLoopTime);
			buildAniNum++;
			if(buildAniNum > buildAniMax)
			{
				buildAniNum = 0;
			}
		}
	}
	
	
	/// <summary>
	/// The arrays are local, so each call keeps separate state; only index count is used. After a
	/// cycle it picks idle 0 (frames 0 to 3) or idle 1 (frames 0 to 5) at random.
	/// </summary>
	private IEnumerator BuildAniFoodMine(int count)
	{
		int[] pigidle = new int[3];
		int[] pigAniNum = new int[3];
		int[] pigAniMax = new int[3]{3,3,3};
		
		while(true)
		{
			ani[count].SetSprite("pig_idle"+pigidle[count]+"_"+pignum[count]+"_"+pigAniNum[count]);
			yield return new WaitForSeconds(aniLoopTime);
			pigAniNum[count]++;
			if(pigAniNum[count] > pigAniMax[count])
			{
				pigAniNum[count] = 0;
				
				pigidle[count] = Random.Range(0,2);
				if(pigidle[count] == 0)
				{
					pigAniMax[count] = 3;
				}
				else
				{
					pigAniMax[count] = 5;
				}
			}
		}
	}
	
	/// <summary>
	/// Alternates the "out" sequence (frames 0 to 12) with the "in" sequence (frames 0 to 8) on
	/// ani[0].
	/// </summary>
	private IEnumerator BuildAniGoldMine()
	{
		string mineStr = "out";
		buildAniNum = 0;
		buildAniMax = 12;
		ani[0].SetSprite("goldmine_ani_out_0");
		yield return new WaitForSeconds(Random.Range(0.0f, 1.0f));
		while(true)
		{
			ani[0].SetSprite("goldmine_ani_"+mineStr+"_"+buildAniNum);
			yield return new WaitForSeconds(aniLoopTime);
			buildAniNum++;
			if(buildAniNum > buildAniMax)
			{

				if(mineStr == "out")
				{
					mineStr = "in";
					buildAniMax = 8;
				}
				else
				{
					mineStr = "out";
					buildAniMax = 12;
				}
				buildAniNum = 0;
			}
		}
	}
	
	public void SetStopUpgrade()		//[업그레이드 중지] 버튼 눌렀을떄 실행됨
	{
		// Makes SetUpgradeTime return early until BuildFinish clears it.
		stopUpgrade = true;
	}
	
	/// <summary>
	/// Updates gauge and countdown from server time and completes the upgrade once no time remains;
	/// it does nothing when stopped or not upgrading.
	/// </summary>
	public void SetUpgradeTime()		//시간에 따른 건설처리
	{
		if(stopUpgrade)
		{
			return;
		}
		if(!SaveLoadManager.Instance.FriendBuildingUpgradeList.ContainsKey(myName+"_"+myCode))
		{
			return;
		}
		
		// Elapsed seconds since the start time stored under this building's key.
		totalSec = (float) (DataBase.Instance.serverTime - SaveLoadManager.Instance.FriendBuildingUpgradeList[myName + "_" + myCode]).TotalSeconds;
		
		tempSec = DataBase.Instance.buildStatList[myName+"_"+(reallevel+1)].time;
		
		for(int i = 0 ; i < othercount ; i++)
		{
			// Each helper removes pumasitime percent of the next level's time, cut to an integer:
			// 1000 s, 10 percent and two helpers give 1000 - 100 - 100 = 800.
			tempSec -= (int)((float)DataBase.Instance.buildStatList[myName+"_"+(reallevel+1)].time * ((int.Parse(DataBase.Instance.gamedataList["pumasitime"]))/100.0f));
		}
		
		// Fill fraction: 200 s elapsed of 800 gives 0.25.
		if(totalSec == 0)		tempUpgradeW =0;
		else					tempUpgradeW  = totalSec / tempSec;
		
		guage_in.ClipRect = new Rect (0,0,tempUpgradeW,1);

		// Remaining time, floored at 0: 800 - 200 = 600 shows "00:10:00".
		tempSec -= totalSec;
		if(tempSec < 0)	tempSec = 0;
		
		temp_hour = (int)tempSec / 3600;
		
		temp_min = (int)(tempSec % 3600) / 60;
		
		temp_sec = (int)(tempSec % 3600) % 60;
		
		textmesh.text = string.Format ("{0:00}:{1:00}:{2:00}" , temp_hour , temp_min , temp_sec);
		
		if(tempSec <= 0)
		{
			// Raises the saved level and writes the entry back, then removes the upgrade entry so
			// Refresh treats the building as finished.
			SaveLoadManager._tagBuilding tempvalue = SaveLoadManager.Instance.buildingList[myName+"_"+myCode];
			
			tempvalue.level++;
			
			SaveLoadManager.Instance.buildingList[myName+"_"+myCode] = tempvalue;
			
			SaveLoadManager.Instance.FriendBuildingUpgradeList.Remove(myName+"_"+myCode);			//건설 만료
			
			BuildFinish();
		}
	}
	
	/// <summary>
	/// Reads the level already raised in save data, refreshes (re-opening the panel only if
	/// selected), then plays the drop with the finish effect.
	/// </summary>
	public void BuildFinish()
	{
		AudioManager.Instance.Play(18,false,"effect",1,-1,false,0);
		
		stopUpgrade = false;
		
		level = SaveLoadManager.Instance.GetBuildingLevel(myName,myCode);
		reallevel = level;
		
		if(menuMng.EqualSelectBuilding(this))
			Refresh(true);
		else
			Refresh(false);

		StartCoroutine(PutTower(true));
		
		guage_in.gameObject.SetActive(false);
		textmesh.gameObject.SetActive(false);
		guage_back.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Cycles ten hammer frames every 0.03 s; after three cycles it jumps to a random hammerPos
	/// slot (0 to 4) and blinks off for 0.2 s.
	/// </summary>
	private IEnumerator HammerAnimation()
	{
		if(isHammer)
		{
			yield break;
		}
		isHammer = true;
		
		randHammer = Random.Range(0,5);
		hammer.transform.localPosition = hammerPos[randHammer];
		
		hamnum = 0;
		hamindex = 0;
		
		while(true)
		{
			hammer.SetSprite("buildhammer_"+hamnum);
			yield return new WaitForSeconds(0.03f);
			hamnum++;
			if(hamnum > 9)
			{
				hamnum = 0;
				hamindex++;

				if(hamindex > 2)
				{
					randHammer = Random.Range(0,5);
					hammer.transform.localPosition = hammerPos[randHammer];
					
					hamindex = 0;
					hammer.gameObject.SetActive(false);
					yield return new WaitForSeconds(0.2f);
					hammer.gameObject.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Fades the tower from white to grey in steps of 0.065, starts the finish dust, then fades
	/// back to white; each phase ends once the red channel equals its target.
	/// </summary>
	private IEnumerator FinishAnimation()
	{
		Color _finishTemp = new Color(0.3137255f,0.3137255f,0.3137255f);
		Color _finishMe = Color.white;
		
		colorTime = 0;
		while(true)
		{
			colorTime += 0.065f;
			
			_finishMe.r = Mathf.Lerp(Color.white.r,_finishTemp.r,colorTime);
			_finishMe.g = Mathf.Lerp(Color.white.g,_finishTemp.g,colorTime);
			_finishMe.b = Mathf.Lerp(Color.white.b,_finishTemp.b,colorTime);
			
			
			tower.color = _finishMe;
			
			if(_finishMe.r == _finishTemp.r)
			{
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
		
		StartCoroutine("FinishAnimation2");
		
		colorTime = 0;
		while(true)
		{
			colorTime += 0.065f;
			
			_finishMe.r = Mathf.Lerp(_finishTemp.r,Color.white.r,colorTime);
			_finishMe.g = Mathf.Lerp(_finishTemp.g,Color.white.g,colorTime);
			_finishMe.b = Mathf.Lerp(_finishTemp.b,Color.white.b,colorTime);
			
			tower.color = _finishMe;
			
			if(_finishMe.r == Color.white.r)
			{
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	/// <summary>
	/// Plays finish dust frames 0 to 14 at 0.08 s each at the tile type's finishPos, then hides it
	/// and ends the put state.
	/// </summary>
	private IEnumerator FinishAnimation2()
	{
		dust.transform.localPosition = finishPos[tiletype-1];
		
		dust.gameObject.SetActive(true);
		dustnum = 0;
		
		while(true)
		{
			dust.SetSprite("buildfinish_"+dustnum);
			yield return new WaitForSeconds(0.08f);
			dustnum++;
			if(dustnum > 14)
			{
				dust.gameObject.SetActive(false);
				break;
			}
		}
		
		isPuting = false;
	}
	
	/// <summary>
	/// Plays dust frames, jumping back from frame 12 to 3 up to maxloopdust times, then on past 14
	/// to a 0.2 s pause; the first pass loops 1 or 2 times, later passes 1 to 3.
	/// </summary>
	private IEnumerator DustAnimation()
	{
		if(isDust)
		{
			yield break;
		}
		isDust = true;
		
		dustnum = 0;
		maxloopdust = Random.Range(1,3);
		loopdust = 0;
		dust.transform.localPosition = dustPos[tiletype-1];

		while(true)
		{
			dust.SetSprite("builddust_"+dustnum);
			yield return new WaitForSeconds(0.08f);
			dustnum++;
			if(dustnum > 11 && loopdust < maxloopdust)
			{
				dustnum = 3;
				loopdust++;
			}
			
			
			if(dustnum > 14)
			{
				dustnum = 0;
				maxloopdust = Random.Range(1,4);
				loopdust = 0;
				
				dust.gameObject.SetActive(false);
				yield return new WaitForSeconds(0.2f);
				dust.gameObject.SetActive(true);
			}
		}
	}
	
	public int GetLevel()
	{
		return level;
	}
	
	public string GetKind()
	{
		return myKind;
	}
	
	public string GetBuildName()
	{
		return myName;
	}
	
	public string GetIndex()
	{
		return myCode;
	}
	
	/// <summary>
	/// Cancels selection: snaps back to the committed cell, restores depth sorting, re-marks the
	/// map tile, stops highlight coroutines and drops real buildings back into place.
	/// </summary>
	public void Close()
	{
		AudioManager.Instance.Play(72,false,"effect",1,-1,false,0);
		
		move = false;
		isSelected = false;
		tile.color = Color.white;
		
			row = before_row;
			col = before_col;
			
			res.y = -row * 28;
			res.x = col * 34;
			
			trans.localPosition = res;
		
		tile.SortingOrder 		= 1;
		tower.SortingOrder 		= (int)(-trans.localPosition.y) + size_row*28/2;
		dust.SortingOrder 		= tower.SortingOrder + 4;
		hammer.SortingOrder		= tower.SortingOrder + 5;
		guard.SortingOrder 		= tempSorting - size_row*28;
		guage_back.SortingOrder	= tower.SortingOrder ;
		guage_in.SortingOrder	= tower.SortingOrder + 1;
		textmesh.SortingOrder	= tower.SortingOrder + 1;
		if(decotext != null)
		{
			decotext.SortingOrder	= tower.SortingOrder + 1;
		}
		triggerhammer.SortingOrder 		= tower.SortingOrder + 3;
		triggerhammerback.SortingOrder 	= tower.SortingOrder + 2;
		
		if(lab_back  != null)	lab_back.SortingOrder	= tower.SortingOrder + 1;
		if(lab_icon  != null)	lab_icon.SortingOrder	= tower.SortingOrder + 2;

		for(int i = 0 ; i < othercount ; i++)
		{
			if(othersprite[i] != null)
				othersprite[i].SortingOrder = tower.SortingOrder - 1;
		}
		
		if(isAniBack)
		{
			for(int i = 0 ; i < maxAniCount ; i++)
			{
				ani[i].SortingOrder	= tower.SortingOrder - 1;
			}
		}
		else
		{
			for(int i = 0 ; i < maxAniCount ; i++)
			{
				ani[i].SortingOrder	= tower.SortingOrder + 1 + i;
			}
		}	
		
		if(triggermor)		triggermor.SortingOrder	= tower.SortingOrder + 7;
		
		
		// MouseDown passes 0 for this footprint when a move starts; this passes 1 when it is put
		// back.
		menuMng.worldmap.SetTile(row,col,tiletype,1);		//타일셋팅 해주기
		
		StopCoroutine("TileAnimation");
		StopCoroutine("TowerAnimation");
		tower.color = Color.white;
		
		towerroot.transform.localPosition = towerBeforePos;
		isTowerAning = false;
		
		if(myKind != "stone" && myKind != "deco" && myKind != "tree")
			StartCoroutine(PutTower());
	}
	
	/// <summary>
	/// Ends a drag: an unchanged cell plays no drop, while a new cell is committed to
	/// before_row/col and dropped when _life is true.
	/// </summary>
	public void Up(bool _life = true)
	{
		move = false;
		
		isSelected = false;
		tile.color = Color.white;
		
		for(int i = 0 ; i < maxAniCount ; i++)
		{
			if(anilife[i])
				ani[i].gameObject.SetActive(true);
		}
		
		if(row == before_row && col == before_col)
		{
			CallBack_Up(false);
		}
		else
		{
			before_row = row;
			before_col = col;
			CallBack_Up(_life);
		}
	}
	
	/// <summary>
	/// Same restore as Close without the sound or position reset, dropping the tower only when
	/// isPut is true.
	/// </summary>
	void CallBack_Up(bool isPut = false)
	{
		menuMng.worldmap.SetTile(row,col,tiletype,1);		//타일셋팅 해주기
		
		for(int i = 0 ; i < maxAniCount ; i++)
		{
			if(anilife[i])
				ani[i].gameObject.SetActive(true);
		}
		
		tile.SortingOrder 		= 1;
		tower.SortingOrder 		= (int)(-trans.localPosition.y) + size_row*28/2;
		dust.SortingOrder 		= tower.SortingOrder + 4;
		hammer.SortingOrder		= tower.SortingOrder + 5;
		guard.SortingOrder 		= tempSorting - size_row*28;
		guage_back.SortingOrder	= tower.SortingOrder ;
		guage_in.SortingOrder	= tower.SortingOrder + 1;
		textmesh.SortingOrder	= tower.SortingOrder + 1;
		if(decotext != null)
		{
			decotext.SortingOrder	= tower.SortingOrder + 1;
		}
		triggerhammer.SortingOrder 		= tower.SortingOrder + 3;
		triggerhammerback.SortingOrder 	= tower.SortingOrder + 2;
		
		if(lab_back  != null)	lab_back.SortingOrder	= tower.SortingOrder + 1;
		if(lab_icon  != null)	lab_icon.SortingOrder	= tower.SortingOrder + 2;
		
		for(int i = 0 ; i < othercount ; i++)
		{
			if(othersprite[i] != null)
				othersprite[i].SortingOrder = tower.SortingOrder - 1;
		}
		
		if(isAniBack)
		{
			for(int i = 0 ; i < maxAniCount ; i++)
			{
				ani[i].SortingOrder	= tower.SortingOrder - 1;
			}
		}
		else
		{
			for(int i = 0 ; i < maxAniCount ; i++)
			{
				ani[i].SortingOrder	= tower.SortingOrder + 1 + i;
			}
		}		
		
		if(triggermor)		triggermor.SortingOrder	= tower.SortingOrder + 7;
		
		StopCoroutine("TileAnimation");
		StopCoroutine("TowerAnimation");
		tower.color = Color.white;
		
		towerroot.transform.localPosition = towerBeforePos;
		isTowerAning = false;
		
		if(myKind != "stone" && myKind != "deco" && myKind != "tree" && isPut)
			StartCoroutine(PutTower());
	}
	
	/// <summary>
	/// Ping-pongs the tower colour between white and initColor, adding 0.065 to the blend every
	/// 0.03 s and reversing once the colour equals an end point.
	/// </summary>
	IEnumerator TileAnimation()
	{
		colorGo = true;
		colorTime = 0;

		tempColor.a = 1;
		while(true)
		{
			colorTime += 0.065f;
			if(colorGo)
			{
				tempColor.r = Mathf.Lerp(Color.white.r,initColor.r,colorTime);
				tempColor.g = Mathf.Lerp(Color.white.g,initColor.g,colorTime);
				tempColor.b = Mathf.Lerp(Color.white.b,initColor.b,colorTime);

				if(tempColor == initColor)
				{
					colorTime = 0;
					colorGo = false;
				}
			}
			else
			{
				tempColor.r = Mathf.Lerp(initColor.r,Color.white.r,colorTime);
				tempColor.g = Mathf.Lerp(initColor.g,Color.white.g,colorTime);
				tempColor.b = Mathf.Lerp(initColor.b,Color.white.b,colorTime);
				
				if(tempColor == Color.white)
				{
					colorTime = 0;
					colorGo = true;
				}
			}

			tower.color = tempColor;
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	/// <summary>
	/// Lifts the tower 10 units, then bobs it by 0.5 per 0.02 s; starting at 10 it turns at 10.5
	/// and 2.5. isTowerAning blocks a second copy until Close or CallBack_Up clears it.
	/// </summary>
	IEnumerator TowerAnimation()
	{
		if(isTowerAning)
		{
			yield break;
		}
		isTowerAning = true;
		
		tempTowerPos = towerBeforePos;
		tempTowerPos.y += 10;
		towerMove = 10;
		towerroot.transform.localPosition = tempTowerPos;

		towerSpeed = 0.5f;
		yield return new WaitForSeconds(0.3f);
		while(true)
		{
			towerMove += towerSpeed;
			tempTowerPos.y += towerSpeed;
			
			if(towerSpeed > 0 && towerMove > 10)
			{
				towerSpeed *= -1;
			}
			if(towerSpeed < 0 && towerMove < 3)
			{
				towerSpeed *= -1;
			}
			
			towerroot.transform.localPosition = tempTowerPos;
			
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	/// <summary>
	/// Raises and enlarges the tower, drops it in five steps of 10/5 = 2 while shrinking the scale,
	/// shakes the world and shows a white ground patch under the footprint, then fades and grows
	/// that patch until alpha reaches 0.
	/// </summary>
	public IEnumerator PutTower(bool isFinish = false)
	{
		isPuting = true;
		
		if(isFinish && menuMng.EqualSelectBuilding(this))
		{
			menuMng.SetSelectBuildingNull(true);				//빌딩인포 숨기기
		}
		
		row = before_row;
		col = before_col;
		
		{
			res.y = -row * 28;
			res.x = col * 34;
			trans.localPosition = res;
		}
		
		tempTowerPos = towerBeforePos;
		tempTowerPos.y += 10;
		towerroot.transform.localPosition = tempTowerPos;
		towerroot.transform.localScale = Vector3.one * 1.05f;
		tempPutScale = towerroot.transform.localScale;
		
		// Centre of the footprint; the patch sprite is picked by size_row-1.
		menuMng.sprite_putimg.transform.localPosition = trans.localPosition + Vector3.right*size_col*34/2 + -Vector3.up*size_row*28/2;
		menuMng.sprite_putimg.transform.localScale = Vector3.one;
		menuMng.sprite_putimg.SetSprite("whiteground_"+(size_row-1));
		
		yield return new WaitForSeconds(0.1f);
		
		r1 = Mathf.Abs((tempTowerPos.y - towerBeforePos.y)/5);
		r2 = 0.00999999f;
		
		while(true)
		{
			tempTowerPos.y -= r1;
			towerroot.transform.localPosition = tempTowerPos;
			tempPutScale.x -= r2;
			tempPutScale.y -= r2;
			towerroot.transform.localScale = tempPutScale;
			
			if(tempTowerPos.y <= towerBeforePos.y)
			{
				menuMng.worldShake.SetBeforePos();
				menuMng.worldShake.SetOption(5,50);
				menuMng.worldShake.StartLTopRBottomShake(0.2f);
				// Snaps to the exact rest position and scale, since the stepped values need not
				// land on them.
				towerroot.transform.localPosition = towerBeforePos;
				towerroot.transform.localScale = Vector3.one;
				menuMng.sprite_putimg.gameObject.SetActive(true);
				menuMng.sprite_putimg.color = Color.white;
				break;
			}
			
			yield return new WaitForSeconds(0.008f);
		}
		
		AudioManager.Instance.Play(6,false,"effect",1,-1,false,0);
		
		putColor = Color.white;
		tempPutScale = Vector3.one;
		
		while(true)
		{
			tempPutScale.x += 0.005f;
			tempPutScale.y += 0.005f;
			
			putColor.a -= 0.03f;
			menuMng.sprite_putimg.color = putColor;
			menuMng.sprite_putimg.transform.localScale = tempPutScale;
			if(putColor.a <= 0)
			{
				menuMng.sprite_putimg.gameObject.SetActive(false);
				break;
			}
			
			yield return new WaitForSeconds(0.01f);
		}
		
		if(isFinish)
		{
			// Stops any running finish animations first so two copies do not write tower.color
			// together.
			StopCoroutine("FinishAnimation");
			StopCoroutine("FinishAnimation2");
			
			StartCoroutine("FinishAnimation");		//완공 파스스슥
		}
		else
		{
			isPuting = false;
		}
	}
	
	/// <summary>
	/// Starts a move only on a selected, non-upgrading building with one touch: it hides
	/// animations, frees the map tile and stops map dragging; stone and tree still free the tile
	/// but never set move.
	/// </summary>
	void MouseDown()
	{
		if(SaveLoadManager.Instance.FriendBuildingUpgradeList.ContainsKey(myName+"_"+myCode))
		{
			return;
		}
		
		if(Input.touchCount > 1)
		{
			return;
		}
		
		if(isSelected)
		{
			for(int i = 0 ; i < maxAniCount ; i++)
			{
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}

			if(myKind != "stone" && myKind != "tree")
			{
				move = true;
			}
			
			menuMng.worldmap.SetTile(row,col,tiletype,0);		//타일셋팅 해주기
			
			menuMng.isDrag = false;
		}
	}
	
	/// <summary>
	/// Lets the map drag again after MouseDown turned it off.
	/// </summary>
	void MouseUp()
	{
		menuMng.isDrag = true;
	}
}
