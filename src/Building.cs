/*
 * Drives one placed map object (a building, tower, storage, mine, decoration, stone or tree) on a
 * grid of 34-by-28 unit cells: its sprites, draw order, idle animations, upgrade and removal
 * progress, drag-to-move and selection menu. BaseInit must run first to bind the MenuManager,
 * cameras and WorldMap. BeforePosInit then places the object, and Init builds its look from the
 * DataBase tables and the SaveLoadManager state keyed by name plus "_" plus code. The touch
 * methods OpenInfo, MouseDown, Update and MouseUp form a select-and-drag cycle that checks the
 * footprint against worldmap.map or rematchmap and ends in Up, Close or a server position save.
 * Timed status comes from SetUpgradeTime, SetDeleteTime and the self-rescheduling CheckMine and
 * CheckUpgrade, while animations run as coroutines started by name, each guarded by a flag that is
 * reset whenever it is stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Building : MonoBehaviour {
	
	/// <summary>
	/// Ground footprint sprite. Its BoxCollider is the touch target, sized in Init and registered
	/// in BaseInit, and while the object is selected its colour shows red or green placement
	/// validity.
	/// </summary>
	public tk2dSprite tile;
	/// <summary>
	/// Main building sprite under towerroot. Its SortingOrder is the base that SetSortingDepth
	/// offsets every other layer from.
	/// </summary>
	public tk2dSprite tower;
	public tk2dSprite guard;
	/// <summary>
	/// guage_back and guage_in form the progress bar. guage_in is clipped through ClipRect, where a
	/// rect of (-1,0,1,1) shows it empty and a width of 1 shows it full.
	/// </summary>
	public tk2dSprite guage_back;
	public tk2dSprite dust;
	public tk2dSprite hammer;
	public tk2dSprite triggermor;
	public tk2dSprite triggerhammer;
	public tk2dSprite triggerhammerback;
	/// <summary>
	/// Shows remaining time as hh:mm:ss during an upgrade or removal, and the title plus level on
	/// the rematch map.
	/// </summary>
	public tk2dTextMesh textmesh;
	public tk2dTextMesh decotext;

	/// <summary>
	/// Parent of tower and the ani sprites. The lift, bob and drop effects move it, and each of
	/// them returns it to towerBeforePos.
	/// </summary>
	public GameObject towerroot;
	public tk2dClippedSprite guage_in;

	public tk2dSprite talkItem;
	public tk2dSprite talkBack;

	/// <summary>
	/// Index of the ani sprite that sorts just above the ground tile rather than relative to the
	/// tower; -1 means none.
	/// </summary>
	int tileani = -1;
	/// <summary>
	/// Idle animation sprites created by AniSet. When the building lacks the decoani flag this
	/// stays null and maxAniCount stays 0, so every loop over it does nothing.
	/// </summary>
	tk2dSprite[] ani;
	/// <summary>
	/// One marker per helper name in otherlist, built by PumasiSet under otherroot.
	/// </summary>
	tk2dSprite[] othersprite;

	GameObject otherroot;

	
	/// <summary>
	/// Job frame and icon, created in Init only for lab, blackplace, blacksmith and barracks. For
	/// every other object they stay null, which the null checks in SetSortingDepth and RealOpenInfo
	/// cover.
	/// </summary>
	tk2dSprite lab_back;
	tk2dSprite lab_icon;
	
	/// <summary>
	/// uicamera is the world screen camera, used for drags and map hits. nguicamera is the
	/// interface camera, used to reject taps that land on UI colliders.
	/// </summary>
	Camera uicamera;
	Camera nguicamera;
	WorldMap worldmap;
	Transform trans;
	
	/// <summary>
	/// Footprint in cells. Init sets both equal to tiletype (1 to 5); any other type leaves them at
	/// 0.
	/// </summary>
	int size_row;
	int size_col;
	
	int tiletype;
	string myCode;
	/// <summary>
	/// level is the key for stat lookups and is forced to 1 for stone, deco, tree and unbuilt (0)
	/// objects. reallevel keeps the saved value, and the upgrade timer looks up stats for
	/// reallevel+1.
	/// </summary>
	int level;
	int reallevel;

	/// <summary>
	/// Switches every map, tile list and menu call to its rematch counterpart.
	/// </summary>
	bool isRematch=false;
	
	/// <summary>
	/// True only while a drag is running. Update moves the object only then, and CheckMine hides
	/// the mine bubble during it.
	/// </summary>
	private bool move;
	
	private Ray ray;
	private string myName;
	private string myKind;
	
	/// <summary>
	/// Rest position of towerroot, taken from the DataBase x/y offsets. Every effect that moves
	/// towerroot puts it back here.
	/// </summary>
	private Vector3 towerBeforePos;
	/// <summary>
	/// Set once a statue rank text exists, so idle refreshes show decotext again after a progress
	/// gauge is hidden.
	/// </summary>
	private bool textlife=false;
	
	public bool isSelected;

	MenuManager menuMng;

	/// <summary>
	/// Helper names parsed from the saved other1 field. othercount is their number; it sets how
	/// many markers PumasiSet builds and how many time cuts SetUpgradeTime applies.
	/// </summary>
	string[] otherlist;
	int othercount = 0;

	bool barLife;
	string barCreateName;

	/// <summary>
	/// Shared frame state for the single-sprite loops. Frames run from 0 to buildAniMax inclusive,
	/// so a max of 3 gives four frames.
	/// </summary>
	string buildAniName;
	int buildAniNum;
	int buildAniMax;
	float aniLoopTime;
	/// <summary>
	/// Per-sprite flag saying whether an ani sprite is shown again when animations are restored.
	/// Mine pickup sprites start false, so they stay hidden until MineAni runs.
	/// </summary>
	bool[] anilife;
	/// <summary>
	/// Pause in seconds between cycles of BuildAniBasicDelay.
	/// </summary>
	float delayBasicAni;

	/// <summary>
	/// Scratch seconds shared by the gauge and mine methods: totalSec holds elapsed time and
	/// tempSec holds required or remaining time.
	/// </summary>
	float totalSec;
	float tempSec;

	/// <summary>
	/// Mine stock computed by CheckMine and capped at maxStorage. The pickup bubble shows once the
	/// stock passes minStorage, which is a 24th of capacity.
	/// </summary>
	int myStorage;
	int minStorage;
	int maxStorage;

	/// <summary>
	/// When set, every ani sprite except tileani sorts one below the tower instead of above it.
	/// </summary>
	bool isAniBack;

	/// <summary>
	/// hammerPos holds five spots inside the current footprint, chosen at random by
	/// HammerAnimation. dustPos and finishPos hold one slot per tiletype, read at index tiletype-1;
	/// Init fills only the slot for its own type.
	/// </summary>
	Vector3[] hammerPos = new Vector3[5];
	Vector3[] dustPos = new Vector3[5];
	Vector3[] finishPos = new Vector3[5];

	/// <summary>
	/// Clip rect reused by SetCreateGuage on every call.
	/// </summary>
	Rect r = new Rect(0, 0, 1, 1);

	/// <summary>
	/// Must run before Init or any touch handler, because the other methods reach menuMng, the
	/// cameras, worldmap and trans through the fields set here. The tile collider is added to the
	/// rematch list or to the normal list; DestroyEffect later removes it from tileList.
	/// </summary>
	public void BaseInit(MenuManager _menu, bool _rematch){
		
		move=false;
		
		menuMng = _menu;
		
		nguicamera = menuMng.uicamera;
		uicamera = menuMng.worldcamera.ScreenCamera;
		
		worldmap = menuMng.worldmap;
		
		isSelected=false;

		isRematch = _rematch;
		
		if(!isRematch)
			menuMng.buildMng.tileList.Add(tile.GetComponent<BoxCollider>());
		else
			menuMng.buildMng.rematchtileList.Add(tile.GetComponent<BoxCollider>());
		
		trans = transform;

	}

	/// <summary>
	/// Tap entry point. It ignores multi-touch and swallows a tap that ended a world drag by
	/// clearing worldDrag. It also drops the tap if the interface camera ray hits any collider
	/// tagged UI or DontTouch, so a tap on a panel never selects the object underneath.
	/// </summary>
	public void OpenInfo(){

		if(Input.touchCount>1)
			return;

		if(menuMng.worldDrag){
			menuMng.worldDrag = false;
			return;
		}

		ray = nguicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hit = Physics.RaycastAll(ray);
		for(int i = 0; i < hit.Length; i++)
		{
			if (hit[i].collider.CompareTag("UI"))
			{
				return;
			}
			if (hit[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
			
		}

		RealOpenInfo();
	}

	
	/// <summary>
	/// Builds the selection state and the action menu. While a rematch is running, normal-map
	/// objects refuse at once. On the normal map the selection steps run only when OpenBuildInfo
	/// returns false, but the progress and menu section below runs in either case.
	/// </summary>
	public void RealOpenInfo(){

		if(!isRematch && menuMng.isRematching)
			return;

		// The rematch branch skips OpenBuildInfo and the info panels but uses the same
		// lift-and-check steps as the normal branch.
		if(isRematch){
			
			menuMng.OpenRematchBuild(this);
			menuMng.gridRoot.gameObject.SetActive(true);

			// Move stores the current cell as before_row/before_col, so a cancelled drag can snap
			// back to it.
			Move();
			
			isSelected=true;
			
			// Called with 0 for the current footprint before the scan below reads rematchmap.
			// Close and CallBack_Up call it with 1 once the object settles.
			menuMng.worldmap.SetRematchTile(row, col, tiletype, 0);
			
			isNot=false;
			
			
			// Footprint check: each cell is shifted by -22 rows and -19 columns into map indexes,
			// which must lie in 0..50 and 0..41, and every cell must read 0. For row 30, col 25
			// and a 2x2 footprint, the indexes checked are rows 8..9 and columns 6..7.
			for(int i=0; i<size_row; i++){
				for(int j=0; j<size_col; j++){
					if(row + i -22 > 50 || col + j - 19 > 41 || row + i - 22 < 0 || col + j - 19 < 0){
						isNot=true;
					}else if(worldmap.rematchmap[row + i -22, col + j-19]!=0){
						isNot=true;
					}
				}
			}
			
			if(isNot){
				tempColor = Constants.BUILDCOLOR_RED;
			}
			else{
				tempColor = Constants.BUILDCOLOR_GREEN;
			}
			
			
			tile.color = tempColor;
			
			// TileAnimation pulses the tower colour and TowerAnimation lifts and bobs it. Stones,
			// decorations and trees do not bob.
			StartCoroutine("TileAnimation");
			if(myKind!="stone" && myKind!= "deco" && myKind!="tree")
				StartCoroutine("TowerAnimation");		
			
			// While selected, the layers get fixed orders from 3000 up, so the lifted object draws
			// above the rest of the map. SetSortingDepth restores position-based depth when the
			// object is put down.
			tile.SortingOrder = 3000;
			tower.SortingOrder = 3001;
			dust.SortingOrder = 3005;
			hammer.SortingOrder = 3006;
			guard.SortingOrder = 3007;
			
			guage_back.SortingOrder = 3001;
			guage_in.SortingOrder = 3002;
			textmesh.SortingOrder = 3002;	

			if(decotext!=null)
				decotext.SortingOrder = 3002;

			triggerhammer.SortingOrder = 3003;
			triggerhammerback.SortingOrder = 3002;


			if(lab_back!=null)
				lab_back.SortingOrder = 3001;
			if(lab_icon!=null)
				lab_icon.SortingOrder = 3002;
			
			//tutorial
			if(triggermor){
				triggermor.SortingOrder = 3004;
			}

			// Mine bubbles keep their offsets of 10 and 11 above the raised tower order.
			if(myName=="goldmine" || myName == "foodmine"){

				if(talkItem){
					talkItem.SortingOrder = tower.SortingOrder + 11;
				}
				if(talkBack){
					talkBack.SortingOrder = tower.SortingOrder + 10;
				}
			}
		}
		else{
			// A true result from OpenBuildInfo skips the whole selection block on the normal map.
			if(!menuMng.OpenBuildInfo(this)){
				
				menuMng.gridRoot.gameObject.SetActive(true);

				Move();
				
				isSelected=true;
				
				menuMng.worldmap.SetTile(row, col, tiletype, 0);
				
				// Hides the range rings. The tower case further down shows them again for the
				// selected tower.
				menuMng.tileground.SetActive(false);
				menuMng.tileground2.SetActive(false);
				
				isNot=false;
				
				
				for(int i=0; i<size_row; i++){
					for(int j=0; j<size_col; j++){
						if(row + i -22 > 50 || col + j - 19 > 41 || row + i - 22 < 0 || col + j - 19 < 0){
							isNot=true;
						}else if(worldmap.map[row + i -22, col + j-19]!=0){
							isNot=true;
						}
					}
				}
				
				if(isNot){
					tempColor = Constants.BUILDCOLOR_RED;
				}
				else{
					tempColor = Constants.BUILDCOLOR_GREEN;
				}
				
				
				tile.color = tempColor;
				
				StartCoroutine("TileAnimation");
				if(myKind!="stone" && myKind!= "deco" && myKind!="tree")
					StartCoroutine("TowerAnimation");		
				
				tile.SortingOrder = 3000;
				tower.SortingOrder = 3001;
				dust.SortingOrder = 3005;
				hammer.SortingOrder = 3006;
				guard.SortingOrder = 3007;
				
				guage_back.SortingOrder = 3001;
				guage_in.SortingOrder = 3002;
				textmesh.SortingOrder = 3002;	
				
				if(decotext!=null)
					decotext.SortingOrder = 3002;
				
				triggerhammer.SortingOrder = 3003;
				triggerhammerback.SortingOrder = 3002;
				
				
				if(lab_back!=null)
					lab_back.SortingOrder = 3001;
				if(lab_icon!=null)
					lab_icon.SortingOrder = 3002;
				
				//tutorial
				if(triggermor){
					triggermor.SortingOrder = 3004;
				}
				// Idle animations hide while the object is lifted. Up and CallBack_Up show again
				// those whose anilife is set.
				for(int i=0; i<maxAniCount; i++){
					if(anilife[i])
						ani[i].gameObject.SetActive(false);
				}

				if(myName=="goldmine" || myName == "foodmine"){
					
					if(talkItem){
						talkItem.SortingOrder = tower.SortingOrder + 11;
					}
					if(talkBack){
						talkBack.SortingOrder = tower.SortingOrder + 10;
					}
				}

				menuMng.buildInfo.SetActive(true);
				
				menuMng.dontouch_buildinfo.SetActive(true);
				
				
				menuMng.TutoTriggerCheck();
			}
		}
		
		
		// Progress state takes precedence over the kind menu. A running upgrade shows a single
		// nowupgrade entry in the middle slot and restarts the dust, hammer and gauge visuals.
		// isDust and isHammer make a second start exit at once while one is running.
		if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myName+"_"+myCode)){
			menuMng.SetBuildCount(1);
			menuMng.SetBuildInfo(0, false, "");
			menuMng.SetBuildInfo(1, true, "nowupgrade");
			menuMng.SetBuildInfo(2, false, "");

			AudioManager.Instance.Play(7);


			dust.gameObject.SetActive(true);
			StartCoroutine("DustAnimation");
			guard.gameObject.SetActive(true);
			guage_back.gameObject.SetActive(true);
			guage_in.gameObject.SetActive(true);
			textmesh.gameObject.SetActive(true);
			if(decotext!=null)
				decotext.gameObject.SetActive(false);
			hammer.gameObject.SetActive(true);
			StartCoroutine("HammerAnimation");
			
			for(int i=0; i<maxAniCount; i++){
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}
		}
		else if(SaveLoadManager.Instance.decoDeleteList.ContainsKey(myName+"_"+myCode)){
			AudioManager.Instance.Play(7);

			menuMng.SetBuildCount(1);
			menuMng.SetBuildInfo(0, false, "");
			menuMng.SetBuildInfo(1, true, "nowdelete");
			menuMng.SetBuildInfo(2, false, "");
			
			dust.gameObject.SetActive(true);
			StartCoroutine("DustAnimation");
			guage_back.gameObject.SetActive(true);
			guage_in.gameObject.SetActive(true);
			textmesh.gameObject.SetActive(true);
			if(decotext!=null)
				decotext.gameObject.SetActive(false);
			hammer.gameObject.SetActive(true);
			StartCoroutine("HammerAnimation");
			
			for(int i=0; i<maxAniCount; i++){
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}
		}
		else{
			// The kind menu is built only while the placement preview tempBuilding is hidden.
			// Every listed case sets all three slots; a name with no case leaves the menu as it
			// was.
			if(!menuMng.tempBuilding.gameObject.activeSelf){
				// Stones and trees offer only the delete action, with a sound chosen by whether
				// the name contains tree or stone.
				if(myKind=="stone" || myKind=="tree"){
					if(myName.Contains("tree"))
						AudioManager.Instance.Play((int)AudioManager._soundEffect.TREE);
					else if(myName.Contains("stone"))
						AudioManager.Instance.Play((int)AudioManager._soundEffect.RATMINED);

					menuMng.SetBuildCount(1);
					menuMng.SetBuildInfo(0, false, "");
					menuMng.SetBuildInfo(1, true, "delete");
					menuMng.SetBuildInfo(2, false, "");
				}
				else{
					switch(myName){
					
					case "tent":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.TENTMENU);


						menuMng.SetBuildCount(2);
						menuMng.SetBuildInfo(0, true, "itemstorage");
						menuMng.SetBuildInfo(1, false, "");
						menuMng.SetBuildInfo(2, true, "upgrade");
						break;

					case "guild":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.GUILD);

						menuMng.SetBuildCount(3);
						menuMng.SetBuildInfo(0, true, "info");
						menuMng.SetBuildInfo(1, true, "upgrade");
						menuMng.SetBuildInfo(2, true, myName);
						break;
					case "myzip":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.MYZIP);

						menuMng.SetBuildCount(3);
						menuMng.SetBuildInfo(0, true, "info");
						menuMng.SetBuildInfo(1, true, "myzipupgrade");
						menuMng.SetBuildInfo(2, true, myName);
						break;

					case "blacksmith":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.BLACKSMITH);
						menuMng.SetBuildCount(3);
						menuMng.SetBuildInfo(0, true, "info");
						menuMng.SetBuildInfo(1, true, "upgrade");
						menuMng.SetBuildInfo(2, true, myName);

						// Refreshes the job icon and gauge together with the menu.
						BlackSmithSet();
						break;
					case "blackplace":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.BLACKZIP);


						menuMng.SetBuildCount(3);
						menuMng.SetBuildInfo(0, true, "info");
						menuMng.SetBuildInfo(1, true, "upgrade");
						menuMng.SetBuildInfo(2, true, myName);
						break;

					case "barracks":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.BARRACKS);
						
						menuMng.SetBuildCount(3);
						menuMng.SetBuildInfo(0, true, "info");
						menuMng.SetBuildInfo(1, true, "upgrade");
						menuMng.SetBuildInfo(2, true, myName);

						BarracksSet();
						break;
						
					case "lab":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.LAB);

						
						menuMng.SetBuildCount(3);
						menuMng.SetBuildInfo(0, true, "info");
						menuMng.SetBuildInfo(1, true, "upgrade");
						menuMng.SetBuildInfo(2, true, myName);
						
						LabSet();
						break;
						
					case "foodmine":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.FOODMINE);

						
						menuMng.SetBuildCount(2);
						menuMng.SetBuildInfo(0, true, "itemstorage");
						menuMng.SetBuildInfo(1, false, "");
						menuMng.SetBuildInfo(2, true, "upgrade");
						break;
					case "goldmine":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.GOLDMINE);


						menuMng.SetBuildCount(2);
						menuMng.SetBuildInfo(0, true, "itemstorage");
						menuMng.SetBuildInfo(1, false, "");
						menuMng.SetBuildInfo(2, true, "upgrade");
						break;
					case "itemstorage":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.STORAGEENTER);


						menuMng.SetBuildCount(2);
						menuMng.SetBuildInfo(0, true, "itemstorage");
						menuMng.SetBuildInfo(1, false, "");
						menuMng.SetBuildInfo(2, true, "upgrade");
						break;
						
					case "movie":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.STORAGEENTER);


						menuMng.SetBuildCount(1);
						menuMng.SetBuildInfo(0, false, "");
						menuMng.SetBuildInfo(1, true, "movie");
						menuMng.SetBuildInfo(2, false, "");
						break;
					case "goldstorage":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.GOLDSTORAGE);
						
						
						menuMng.SetBuildCount(2);
						menuMng.SetBuildInfo(0, true, "itemstorage");
						menuMng.SetBuildInfo(1, false, "");
						menuMng.SetBuildInfo(2, true, "upgrade");
						break;
					case "foodstorage":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.FOODSTORAGE);

						
						menuMng.SetBuildCount(2);
						menuMng.SetBuildInfo(0, true, "itemstorage");
						menuMng.SetBuildInfo(1, false, "");
						menuMng.SetBuildInfo(2, true, "upgrade");
						break;
					case "statueaibattle":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.FOODSTORAGE);
						
						
						menuMng.SetBuildCount(0);
						menuMng.SetBuildInfo(0, false, "");
						menuMng.SetBuildInfo(1, false, "");
						menuMng.SetBuildInfo(2, false, "");
						
						menuMng.SetBuildLabel("aibattle");
						break;
						
					case "statueinfinity":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.FOODSTORAGE);
						
						
						menuMng.SetBuildCount(0);
						menuMng.SetBuildInfo(0, false, "");
						menuMng.SetBuildInfo(1, false, "");
						menuMng.SetBuildInfo(2, false, "");
						
						menuMng.SetBuildLabel("infinity");
						break;
					case "postaa":
					case "postbb":
					case "postcc":
					case "postdd":
					case "arrowtower":
					case "boomtower":
					case "electricmagictower":
					case "thornmagictower":
					case "firemagictower":
					case "icemagictower":
					case "elementaltower":
						AudioManager.Instance.Play((int)AudioManager._soundEffect.TOWER2);

						
						menuMng.SetBuildCount(2);
						menuMng.SetBuildInfo(0, true, "info");
						menuMng.SetBuildInfo(1, false, "");
						menuMng.SetBuildInfo(2, true, "upgrade");
						
						menuMng.tileground.SetActive(true);
						// Range ring scale is range*2/3/800 on x and y, so a range of 1200 gives
						// 800/800 = 1. The ring is centred using the building centre offset from
						// SaveLoadManager, and Update moves it along during a drag.
						menuMng.tileground.transform.localScale = new Vector3((DataBase.Instance.buildStatList[myName+"_"+level].range*2f/3f)/800f,(DataBase.Instance.buildStatList[myName+"_"+level].range*2f/3f)/800f,0);
						menuMng.tileground.transform.localPosition = trans.localPosition + SaveLoadManager.Instance.GetBuildingCenterPos(myName+"_"+myCode);
						
						// boomtower also shows a second ring at a fixed scale of 0.25 on the same
						// centre.
						if(myName=="boomtower"){
							menuMng.tileground2.SetActive(true);
							menuMng.tileground2.transform.localScale = new Vector3(0.25f,0.25f,0);
							menuMng.tileground2.transform.localPosition = trans.localPosition + SaveLoadManager.Instance.GetBuildingCenterPos(myName+"_"+myCode);
						}
						
						break;

					// Decorations share one three-slot menu: decoinfo, decoallinfo and disable.
					case "deco1":
					case "deco2":
					case "deco3":
					case "deco4":
					case "deco5":
					case "deco6":
					case "deco7":
					case "deco8":
					case "deco9":
					case "deco10":
					case "deco11":
					case "deco12":
					case "deco13":
					case "deco14":
					case "deco15":
					case "deco16":
					case "deco17":
					case "deco18":
					case "deco19":
					case "deco20":		
						AudioManager.Instance.Play((int)AudioManager._soundEffect.DECOSELECT);
						
						
						menuMng.SetBuildCount(3);
						menuMng.SetBuildInfo(0, true, "decoinfo");
						menuMng.SetBuildInfo(1, true, "decoallinfo");
						menuMng.SetBuildInfo(2, true, "disable");
						break;

					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Shows the barracks job. The first wait-list entry whose buildindex equals this code supplies
	/// the soldier icon, and the gauge moves to the fixed icon spot (87,31). With no entry, the
	/// icon hides and the gauge returns above the roof, visible only during an upgrade. The method
	/// returns at once for other names, because lab_back and lab_icon exist only for the four job
	/// buildings.
	/// </summary>
	public void BarracksSet(){
		if(myName!="barracks"){
			return;
		}
		barLife = false;
		for(int i=0; i<SaveLoadManager.Instance.barrackWaitList.Count; i++){
			if(SaveLoadManager.Instance.barrackWaitList[i].buildindex == myCode){
				barCreateName = SaveLoadManager.Instance.barrackWaitList[i].itemname;
				barLife = true;
				break;
			}
		}
		if(barLife){
			lab_back.gameObject.SetActive(true);
			lab_icon.gameObject.SetActive(true);
			lab_icon.SetSprite("solicon_"+barCreateName);
			lab_icon.transform.localScale = Vector3.one*0.5f;
			
			guage_back.transform.localPosition = new Vector3(87,31,0);
			guage_in.transform.localPosition = new Vector3(87,31,0);
			textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;
			
			guage_back.gameObject.SetActive(true);
			guage_in.gameObject.SetActive(true);
			textmesh.gameObject.SetActive(true);
		}
		else{
			lab_back.gameObject.SetActive(false);
			lab_icon.gameObject.SetActive(false);
			
			
			// Above-roof anchor: x is half the footprint width and y is the stat height plus 15.
			// For size_col 3 and height 100 this is (51, 115), because 34*3/2 uses integer
			// division.
			guage_back.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
			guage_in.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
			textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;		
			if(!SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myName+"_"+myCode)){
				guage_back.gameObject.SetActive(false);
				guage_in.gameObject.SetActive(false);
				textmesh.gameObject.SetActive(false);
			}
		}		
	}
	
	/// <summary>
	/// Queued scrolls come first, and the first queued item names the icon. Failing that, an active
	/// smith lab job shows its scroll with a green bar. Otherwise the gauge goes back above the
	/// roof.
	/// </summary>
	public void BlackSmithSet(){
		if(myName!="blacksmith"){
			return;
		}
		if(SaveLoadManager.Instance.scrollWaitList.Count>0){
			lab_back.gameObject.SetActive(true);
			lab_icon.gameObject.SetActive(true);
			lab_icon.SetSprite("scroll_"+SaveLoadManager.Instance.scrollWaitList[0].itemname);
			lab_icon.transform.localScale = Vector3.one*0.5f;
			
			guage_back.transform.localPosition = new Vector3(87,31,0);
			guage_in.transform.localPosition = new Vector3(87,31,0);
			textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;
			
			guage_back.gameObject.SetActive(true);
			guage_in.gameObject.SetActive(true);
			textmesh.gameObject.SetActive(true);
		}
		else if(SaveLoadManager.Instance.nowSmithLabName!=string.Empty){
			lab_back.gameObject.SetActive(true);
			lab_icon.gameObject.SetActive(true);
			lab_icon.SetSprite("scroll_"+SaveLoadManager.Instance.nowSmithLabName);
			lab_icon.MakePixelPerfect();
			lab_icon.transform.localScale = Vector3.one*0.5f;
			
			guage_back.transform.localPosition = new Vector3(87,31,0);
			guage_in.transform.localPosition = new Vector3(87,31,0);
			guage_in.SetSprite("build_guage_in_green");
			textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;
			
			guage_back.gameObject.SetActive(true);
			guage_in.gameObject.SetActive(true);
			textmesh.gameObject.SetActive(true);
		}
		else{
			lab_back.gameObject.SetActive(false);
			lab_icon.gameObject.SetActive(false);
			
			
			guage_back.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
			guage_in.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
			textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;		
			if(!SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myName+"_"+myCode)){
				guage_back.gameObject.SetActive(false);
				guage_in.gameObject.SetActive(false);
				textmesh.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Picks the icon prefix from nowLabKind; pet icons join the pet type and grade. An unlisted
	/// kind keeps whatever sprite lab_icon already had. With no lab job, the bar is switched back
	/// to the red sprite.
	/// </summary>
	public void LabSet(){
		if(myName!="lab"){
			return;
		}
		if(SaveLoadManager.Instance.nowLabKind!=string.Empty){
			lab_back.gameObject.SetActive(true);
			lab_icon.gameObject.SetActive(true);
			
			switch(SaveLoadManager.Instance.nowLabKind){
			case "char":
				lab_icon.SetSprite("charicon_"+SaveLoadManager.Instance.nowLabName);
				break;
			case "solidier":
				lab_icon.SetSprite("solicon_"+SaveLoadManager.Instance.nowLabName);
				break;
			case "pet":
				lab_icon.SetSprite("peticon_"+SaveLoadManager.Instance.GetPetType(SaveLoadManager.Instance.nowLabName)+SaveLoadManager.Instance.GetPetGrade(SaveLoadManager.Instance.nowLabName));
				break;
			case "scroll":
				lab_icon.SetSprite("scroll_"+SaveLoadManager.Instance.nowLabName);
				break;
			}
			
			lab_icon.MakePixelPerfect();
			lab_icon.transform.localScale = Vector3.one*0.5f;
			
			guage_back.transform.localPosition = new Vector3(87,31,0);
			guage_in.transform.localPosition = new Vector3(87,31,0);
			guage_in.SetSprite("build_guage_in_green");
			textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;
			
			guage_back.gameObject.SetActive(true);
			guage_in.gameObject.SetActive(true);
			textmesh.gameObject.SetActive(true);
		}
		else{
			lab_back.gameObject.SetActive(false);
			lab_icon.gameObject.SetActive(false);
			
			
			guage_back.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
			guage_in.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
			guage_in.SetSprite("build_guage_in_red");
			textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;		
			if(!SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myName+"_"+myCode)){
				guage_back.gameObject.SetActive(false);
				guage_in.gameObject.SetActive(false);
				textmesh.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Fills the bar from elapsed time total over required time temp and prints the time remaining.
	/// r.x = total/temp - 1, capped at 0, slides the clip window: total 30 of temp 120 gives -0.75,
	/// which shows a quarter of the bar. Remaining time is 90 s, printed as 00:01:30; once total
	/// passes temp it clamps to 0 and prints 00:00:00.
	/// </summary>
	public void SetCreateGuage(float total, float temp){
		r.x = (total/temp)-1;

		if(r.x>0){
			r.x = 0;
		}
		guage_in.ClipRect = r;

		tempSec = temp-total;
		if(tempSec <0){
			tempSec = 0;
		}
		// Hours, minutes and seconds come from the truncated seconds: 3725 s gives 1, 2 and 5,
		// printed as 01:02:05.
		temp_hour = (int)tempSec/3600;
		temp_min = ((int)tempSec%3600)/60;
		temp_sec = ((int)tempSec%3600)%60;
		
		if(temp_sec <0)
		{
			tempSec = 0;
		}
		if(temp<total){
			tempSec = 0;
		}
		textmesh.text = string.Format("{0:00}:{1:00}:{2:00}",temp_hour,temp_min,temp_sec);

	}
	
	/// <summary>
	/// Label anchor at half the footprint width and 20 above the stat height. It reuses the temp
	/// field as scratch, and the Vector3 struct is returned by value.
	/// </summary>
	public Vector3 GetViewLabelPos(){
		temp = Vector3.zero;
		
		temp.x = size_col*34/2;
		temp.y = DataBase.Instance.buildStatList[myName+"_"+level].height + 20;

		return temp;
	}
	
	/// <summary>
	/// Re-syncs visuals after a server change. The first block picks upgrade, removal or idle
	/// visuals, and RealOpenInfo then rebuilds the menu if callInfo is true. Only after that is
	/// level reloaded from the save, so a menu built here still reads the previous level, while the
	/// sprite and mine capacity below use the new one.
	/// </summary>
	public void Refresh(bool callInfo = true){
		menuMng.RefreshCharCount();

		if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myName+"_"+myCode)){
			
			textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;
			StopCoroutine("FinishAnimation");
			StopCoroutine("FinishAnimation2");
			
			menuMng.buildUpgradeList.Add(myName+"_"+myCode, this);
			
			// The bar starts empty until the next SetUpgradeTime call fills it.
			guage_in.ClipRect = new Rect(-1, 0, 1, 1);
			
			dust.gameObject.SetActive(true);
			StartCoroutine("DustAnimation");
			guard.gameObject.SetActive(true);
			guage_back.gameObject.SetActive(true);
			guage_in.gameObject.SetActive(true);
			textmesh.gameObject.SetActive(true);
			hammer.gameObject.SetActive(true);
			StartCoroutine("HammerAnimation");
			
			for(int i=0; i<maxAniCount; i++){
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}
		}
		else if(SaveLoadManager.Instance.decoDeleteList.ContainsKey(myName+"_"+myCode)){
			
			textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;
			
			menuMng.buildDeleteList.Add(myName+"_"+myCode, this);
			
			guage_in.ClipRect = new Rect(-1, 0, 1, 1);
			
			dust.gameObject.SetActive(true);
			StartCoroutine("DustAnimation");
			guage_back.gameObject.SetActive(true);
			guage_in.gameObject.SetActive(true);
			textmesh.gameObject.SetActive(true);
			hammer.gameObject.SetActive(true);
			StartCoroutine("HammerAnimation");
			
			for(int i=0; i<maxAniCount; i++){
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}
		}
		else{
			// Idle path. Helper markers are destroyed, the tutorial marker is rechecked, and every
			// progress visual and its running flag are cleared, so the guarded coroutines can
			// start again later.
			if(otherroot)
				Destroy(otherroot);

			TriggerCheck();
			StopCoroutine("DustAnimation");
			StopCoroutine("FinishAnimation");
			StopCoroutine("FinishAnimation2");
			
			dust.gameObject.SetActive(false);
			isDust = false;
			guard.gameObject.SetActive(false);
			guage_back.gameObject.SetActive(false);
			guage_in.gameObject.SetActive(false);
			textmesh.gameObject.SetActive(false);
			hammer.gameObject.SetActive(false);
			StopCoroutine("HammerAnimation");
			isHammer = false;
			if(myKind!="stone" && myKind!= "deco" && myKind!="tree"){
				for(int i=0; i<maxAniCount; i++){
					if(anilife[i])
						ani[i].gameObject.SetActive(true);
				}
			}
			if(textlife && decotext!=null)
				decotext.gameObject.SetActive(true);
		}
		
		
		if(callInfo)
			RealOpenInfo();
		
		// Rematch objects show their title and level in textmesh instead of a timer.
		if(isRematch){
			textmesh.text = DataBase.Instance.buildinfoList[myName].title + "\n("+Language.Instance.GetText(43)+" " + level+")";
			textmesh.gameObject.SetActive(true);
			textmesh.transform.localPosition = DataBase.Instance.buildStatList[myName+"_"+level].height*Vector3.up + Vector3.right*(34*size_col/2);		
		}
		
		// myzip takes its level from a separate save value. Stone, deco and tree stay at 1 and
		// keep their existing reallevel.
		if(myName=="myzip"){
			level = SaveLoadManager.Instance.GetMyzipLevel();
			reallevel = level;
		}
		else if(myKind=="stone" || myKind == "deco" || myKind == "tree"){
			level = 1;
		}
		else{
			level = SaveLoadManager.Instance.GetBuildingLevel(myName, myCode);
			reallevel = level;
		}
		
		// Level 0 means not yet built, so the level-1 default sprite is shown.
		if(level==0){
			tower.SetSprite(myName+"_1_default");
			towerroot.transform.localPosition = new Vector3(DataBase.Instance.buildinfoList[myName].x,DataBase.Instance.buildinfoList[myName].y,0);
		}
		else if(myKind=="deco"){
			if(myName=="statueaibattle"){
				// A saved rank of "--" selects the rankless statue sprite and hides the rank text.
				// Any other rank is printed in brackets, for example "[12]", and the statue sprite
				// is chosen by the saved character value.
				if(SaveLoadManager.Instance.GetSaveData("rank_ai") == "--"){
					tower.SetSprite("state_aibattle_hark");
					if(decotext!=null)
						decotext.gameObject.SetActive(false);
				}
				else{
					textlife = true;
					if(decotext!=null)
						decotext.text = "["+SaveLoadManager.Instance.GetSaveData("rank_ai")+"]";
					if(decotext!=null)
						decotext.gameObject.SetActive(true);
					tower.SetSprite("state_aibattle_"+SaveLoadManager.Instance.GetSaveData("rank_ai_char"));
				}
			}
			else if(myName=="statueinfinity"){
				if(SaveLoadManager.Instance.GetSaveData("rank_infinity") == "--"){
					tower.SetSprite("state_infinity_hark");
					if(decotext!=null)
						decotext.gameObject.SetActive(false);
				}
				else{
					textlife = true;
					if(decotext!=null)
						decotext.text = "["+SaveLoadManager.Instance.GetSaveData("rank_infinity")+"]";
					if(decotext!=null)
						decotext.gameObject.SetActive(true);
					tower.SetSprite("state_infinity_"+SaveLoadManager.Instance.GetSaveData("rank_infinity_char"));
				}
			}
		}
		else if(myKind=="stone" || myKind == "tree"){
			tower.SetSprite(myName);
			towerroot.transform.localPosition = new Vector3(DataBase.Instance.buildinfoList[myName].x,DataBase.Instance.buildinfoList[myName].y,0);
		}
		else{
			if(myName=="goldmine"){
				// Capacity is the stat storage for this level, and the bubble threshold is a 24th
				// of it by integer division: storage 480 gives 20. CheckMine is cancelled before
				// it is called, so only one one-second Invoke chain runs.
				maxStorage = DataBase.Instance.buildStatList["goldmine_"+level].storage;
				minStorage = DataBase.Instance.buildStatList["goldmine_"+level].storage/24;
				CancelInvoke("CheckMine");
				CheckMine();
			}else if(myName=="foodmine"){
				
				maxStorage = DataBase.Instance.buildStatList["foodmine_"+level].storage;
				minStorage = DataBase.Instance.buildStatList["foodmine_"+level].storage/24;
				CancelInvoke("CheckMine");
				CheckMine();
			}
			
			// The sprite name uses the stat's imglevel rather than level itself.
			tower.SetSprite(myName+"_"+DataBase.Instance.buildStatList[myName+"_"+level].imglevel+"_default");
			towerroot.transform.localPosition = new Vector3(DataBase.Instance.buildinfoList[myName].x,DataBase.Instance.buildinfoList[myName].y,0);
		}
		
		
		menuMng.RefreshMoney();
		
		menuMng.RefreshCharCount();
		
		menuMng.npcMng.BuildCheck();
	}
	
	/// <summary>
	/// Places the object at a saved cell and records that cell as the fallback position. Local
	/// position is x = col*34 and y = -row*28, so row 3, col 5 gives (170, -84).
	/// </summary>
	public void BeforePosInit(int _row, int _col){
		before_row = _row;
		before_col = _col;
		
		row = before_row;
		col = before_col;
		res.y = -row*28;
		res.x = col*34;
		trans.localPosition = res;
	}
	
	/// <summary>
	/// Builds the object from its kind, footprint type, name and save state. Call it after BaseInit
	/// and BeforePosInit, since SetSortingDepth reads the current local y. buildingList must hold
	/// the name_code entry, and buildStatList must hold name_level for the adjusted level.
	/// </summary>
	public void Init(string _kind, int _tiletype, string _name, string _myCode, int _level, bool _isUpgrade, bool _isDelete){
		
		
		textmesh.text = "00:00:00";
		
		myName = _name;
		myCode = _myCode;
		myKind = _kind;
		
		level = _level;
		reallevel = _level;
		tiletype = _tiletype;

		if(SaveLoadManager.Instance.buildingList[myName+"_"+myCode].other1!=null)
		if(SaveLoadManager.Instance.buildingList[myName+"_"+myCode].other1!=string.Empty){
			// other1 is split on '|' and the last piece is dropped, so "a|b|" gives the two names
			// a and b.
			string[] ot = SaveLoadManager.Instance.buildingList[myName+"_"+myCode].other1.Split('|');
			otherlist = new string[ot.Length-1];
			othercount = ot.Length-1;
			for(int i=0; i<othercount ;i++){
				otherlist[i] = ot[i];

			}
		}
		
		
		// Stat lookups below use level 1 for objects without levels or not yet built; reallevel
		// keeps the value passed in.
		if(myKind=="stone" || myKind == "deco" ||myKind=="tree" || _level==0){
			level = 1;
		}

		
		// The footprint type sets an n-by-n cell size, the ground and guard sprites, and the
		// effect positions for that size. Type 1 keeps the tile's existing sprite, and type 5 has
		// no tree ground variant.
		switch(_tiletype){
		case 1:
			size_row=1;
			size_col=1;
			guard.SetSprite("buildguard_1");
			guard.transform.localPosition = new Vector3(17,-41,0);
			dustPos[0] = new Vector3(17,-10,0);
			finishPos[0] = new Vector3(14,19,0);
			dust.transform.localScale = Vector3.one*0.3f;
			hammer.transform.localScale = Vector3.one*0.4f;
			
			hammerPos[0] = new Vector3(21,-6,0);
			hammerPos[1] = new Vector3(11,-2,0);
			hammerPos[2] = new Vector3(11,-12,0);
			hammerPos[3] = new Vector3(31,-2,0);
			hammerPos[4] = new Vector3(31,-12,0);
			break;
		case 2:
			size_row=2;
			size_col=2;
			if(myKind == "tree")
				tile.SetSprite("ground_tree_1");
			else
				tile.SetSprite("ground_1");
			guard.SetSprite("buildguard_1");
			
			guard.transform.localPosition = new Vector3(34,-56,0);
			dustPos[1] = new Vector3(34,-20,0);
			finishPos[1] = new Vector3(34,21,0);
			dust.transform.localScale = Vector3.one*0.5f;
			hammer.transform.localScale = Vector3.one*0.4f;
			
			hammerPos[0] = new Vector3(39,-17,0);
			hammerPos[1] = new Vector3(17,-5,0);
			hammerPos[2] = new Vector3(17,-32,0);
			hammerPos[3] = new Vector3(60,-5,0);
			hammerPos[4] = new Vector3(60,-32,0);
			break;
		case 3:
			size_row=3;
			size_col=3;
			if(myKind == "tree")
				tile.SetSprite("ground_tree_2");
			else
				tile.SetSprite("ground_2");
			guard.SetSprite("buildguard_2");
			guard.transform.localPosition = new Vector3(50,-81,0);
			dustPos[2] = new Vector3(44,-28,0);
			finishPos[2] = new Vector3(49,40,0);
			dust.transform.localScale = Vector3.one*0.7f;
			hammer.transform.localScale = Vector3.one*0.6f;
			
			hammerPos[0] = new Vector3(57,-25,0);
			hammerPos[1] = new Vector3(22,-3,0);
			hammerPos[2] = new Vector3(22,-58,0);
			hammerPos[3] = new Vector3(93,-3,0);
			hammerPos[4] = new Vector3(93,-58,0);
			break;
		case 4:
			size_row=4;
			size_col=4;
			if(myKind == "tree")
				tile.SetSprite("ground_tree_3");
			else
				tile.SetSprite("ground_3");
			guard.SetSprite("buildguard_3");
			guard.transform.localPosition = new Vector3(68,-112,0);
			dustPos[3] = new Vector3(59,-41,0);
			finishPos[3] = new Vector3(67,37,0);
			dust.transform.localScale = Vector3.one*0.9f;
			hammer.transform.localScale = Vector3.one*0.8f;
			
			hammerPos[0] = new Vector3(78,-30,0);
			hammerPos[1] = new Vector3(27,-2,0);
			hammerPos[2] = new Vector3(27,-60,0);
			hammerPos[3] = new Vector3(121,-2,0);
			hammerPos[4] = new Vector3(121,-60,0);
			break;
		case 5:
			size_row=5;
			size_col=5;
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
		
		// Chooses the static sprite by animation type: 0 picks by level or statue rank, 1 uses the
		// bare name, and 2 uses the name with frame _0.
		switch(DataBase.Instance.buildinfoList[_name].anitype){
		case 0:
			if(_name == "movie"){
				tower.SetSprite(_name);
			}
			else if(_name == "statueaibattle"){
				if(SaveLoadManager.Instance.GetSaveData("rank_ai") == "--"){
					tower.SetSprite("state_aibattle_hark");
					if(decotext!=null)
						decotext.gameObject.SetActive(false);
				}
				else{
					textlife = true;
					if(decotext!=null)
						decotext.text = "["+SaveLoadManager.Instance.GetSaveData("rank_ai")+"]";
					if(decotext!=null)
						decotext.gameObject.SetActive(true);
					tower.SetSprite("state_aibattle_"+SaveLoadManager.Instance.GetSaveData("rank_ai_char"));
				}
			}
			else if(_name == "statueinfinity"){
				if(SaveLoadManager.Instance.GetSaveData("rank_infinity") == "--"){
					tower.SetSprite("state_infinity_hark");
					if(decotext!=null)
						decotext.gameObject.SetActive(false);
				}
				else{
					textlife = true;
					if(decotext!=null)
						decotext.text = "["+SaveLoadManager.Instance.GetSaveData("rank_infinity")+"]";
					if(decotext!=null)
						decotext.gameObject.SetActive(true);
					tower.SetSprite("state_infinity_"+SaveLoadManager.Instance.GetSaveData("rank_infinity_char"));
				}
			}
			else if(_level==0){
				tower.SetSprite(_name+"_1_default");
			}else{
				tower.SetSprite(_name+"_"+DataBase.Instance.buildStatList[_name+"_"+_level].imglevel+"_default");
			}
			break;
		case 1:
			tower.SetSprite(_name);
			break;	
		case 2:
			tower.SetSprite(_name+"_"+0);
			break;
		}
		// towerBeforePos is captured here, after the DataBase offset is applied, and becomes the
		// rest position for every lift and drop.
		towerroot.transform.localPosition = new Vector3(DataBase.Instance.buildinfoList[_name].x,DataBase.Instance.buildinfoList[_name].y,0);
		towerBeforePos = towerroot.transform.localPosition;
		tower.transform.localPosition = Vector3.zero;
		
		// Only objects flagged decoani get animation sprites. AniSet runs before SetSortingDepth,
		// which orders the sprites it creates.
		if(DataBase.Instance.buildinfoList[_name].decoani)
			AniSet();
		
		triggerhammer.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
		triggerhammerback.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
		
		
		// The collider covers the footprint from its top-left corner: a 3x3 object gets size
		// 102x84 centred at (51,-42).
		tile.GetComponent<BoxCollider>().size = new Vector3(34*size_col,28*size_row,1);
		tile.GetComponent<BoxCollider>().center = new Vector3(34*size_col/2, -(28*size_row)/2, 1);
		
		guage_back.transform.localPosition = (DataBase.Instance.buildStatList[_name+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
		guage_in.transform.localPosition = (DataBase.Instance.buildStatList[_name+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
		// The bar starts empty; SetUpgradeTime or SetDeleteTime fills it.
		guage_in.ClipRect = new Rect(-1, 0, 1, 1);
		textmesh.transform.localPosition = guage_in.transform.localPosition + Vector3.up*20;
		
		if(decotext!=null)
			decotext.transform.localPosition = guage_in.transform.localPosition;
		
		// PumasiSet places markers relative to triggerhammer, which is positioned just above.
		// SetSortingDepth then orders the markers PumasiSet creates.
		PumasiSet();
		SetSortingDepth();
		
		
		if(myName=="goldmine" || myName == "foodmine"){
			
			if(myName=="goldmine"){
				if(talkItem){
					talkItem.SetSprite("createitem_gold");
				}
				
				maxStorage = DataBase.Instance.buildStatList["goldmine_"+level].storage;
				minStorage = DataBase.Instance.buildStatList["goldmine_"+level].storage/24;
				
				// The mine timer starts only when a collection start time exists for this mine.
				if(SaveLoadManager.Instance.mineCreateList.ContainsKey("goldmine"+"_"+myCode)){
					CancelInvoke("CheckMine");
					CheckMine();
				}
			}else if(myName=="foodmine"){
				if(talkItem){
					talkItem.SetSprite("createitem_food");
				}
				
				
				maxStorage = DataBase.Instance.buildStatList["foodmine_"+level].storage;
				minStorage = DataBase.Instance.buildStatList["foodmine_"+level].storage/24;
				
				if(SaveLoadManager.Instance.mineCreateList.ContainsKey("foodmine"+"_"+myCode)){
					CancelInvoke("CheckMine");
					CheckMine();
				}
			}
			
		}
		
		// Registers this object under name_code in the manager's upgrade or removal list when the
		// save says one is running.
		if(_isUpgrade)
			menuMng.buildUpgradeList.Add(myName+"_"+myCode, this);
		
		if(_isDelete)
			menuMng.buildDeleteList.Add(myName+"_"+myCode, this);
		
		// Stones, decorations and trees never show construction dust, guard or hammer; stones also
		// hide their ground tile.
		if(_kind=="stone" || _kind=="deco" || _kind=="tree"){
			if(_kind=="stone")
				tile.GetComponent<MeshRenderer>().enabled = false;

			dust.gameObject.SetActive(false);
			StopCoroutine("DustAnimation");
			isDust = false;
			guard.gameObject.SetActive(false);
			hammer.gameObject.SetActive(false);
			StopCoroutine("HammerAnimation");
			isHammer = false;
		}
		
		// An upgrade or removal in progress shows the progress visuals and hides the idle
		// animations. The else branch shows idle animations and clears every progress flag.
		if(_isUpgrade || _isDelete){
			dust.gameObject.SetActive(true);
			StartCoroutine("DustAnimation");
			guard.gameObject.SetActive(true);
			guage_back.gameObject.SetActive(true);
			guage_in.gameObject.SetActive(true);
			textmesh.gameObject.SetActive(true);
			if(decotext!=null)
				decotext.gameObject.SetActive(false);
			hammer.gameObject.SetActive(true);
			StartCoroutine("HammerAnimation");
			
			for(int i=0; i<maxAniCount; i++){
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}

			if(menuMng)
				menuMng.npcMng.BuildCheck();
		}
		else{
			
			TriggerCheck();
			if(_kind!="stone" && _kind!="deco" && _kind!="tree"){
				for(int i=0; i<maxAniCount; i++){
					if(anilife[i])
						ani[i].gameObject.SetActive(true);
				}
			}
			dust.gameObject.SetActive(false);
			StopCoroutine("DustAnimation");
			isDust = false;
			guard.gameObject.SetActive(false);
			guage_back.gameObject.SetActive(false);
			guage_in.gameObject.SetActive(false);
			textmesh.gameObject.SetActive(false);
			if(textlife && decotext!=null)
				decotext.gameObject.SetActive(true);
			hammer.gameObject.SetActive(false);
			StopCoroutine("HammerAnimation");
			isHammer = false;
		}
		
		// Job buildings get two extra sprites from the tile-animation prefab: a frame from the
		// worldbuildingani collection and an icon from worldobj. Both sit at (22,31) and stay
		// hidden until a job shows them.
		if(myName == "lab" || myName=="blackplace" || myName=="blacksmith" || myName=="barracks"){
			GameObject newObj = (GameObject)Instantiate(menuMng.buildMng.prefab_tileani);
			newObj.transform.parent = trans;
			newObj.transform.localPosition = new Vector3(22,31,0);
			newObj.name = "lab_back";
			lab_back = newObj.GetComponent<tk2dSprite>();
			lab_back.Collection = menuMng.GetCollections("worldbuildingani");
			lab_back.SetSprite("build_guage_iconback");
			
			newObj = (GameObject)Instantiate(menuMng.buildMng.prefab_tileani);
			newObj.transform.parent = trans;
			newObj.transform.localPosition = new Vector3(22,31,0);
			newObj.name = "lab_icon";
			lab_icon = newObj.GetComponent<tk2dSprite>();
			lab_icon.Collection = menuMng.GetCollections("worldobj");
			
			lab_back.gameObject.SetActive(false);
			lab_icon.gameObject.SetActive(false);
			
			lab_back.SortingOrder = tower.SortingOrder + 1;
			lab_icon.SortingOrder = tower.SortingOrder + 2;
			
			
			
			if(myName=="lab")
				LabSet();
			
			if(myName=="blacksmith")
				BlackSmithSet();
			
			if(myName=="barracks")
				BarracksSet();
		}
		
		
		
		
		// The upgrade hint applies only to objects with levels. CheckUpgrade then re-arms itself
		// every 3 seconds.
		if(_kind != "stone" && _kind != "deco" && _kind != "tree"){
			CheckUpgrade();
		}
		else{
			triggerhammer.gameObject.SetActive(false);
			triggerhammerback.gameObject.SetActive(false);
		}
		
		// This runs last in Init, so the rematch label overrides the hidden textmesh set above.
		if(isRematch){
			textmesh.text = DataBase.Instance.buildinfoList[myName].title + "\n("+Language.Instance.GetText(43)+" " + level+")";
			textmesh.gameObject.SetActive(true);
			textmesh.transform.localPosition = DataBase.Instance.buildStatList[myName+"_"+level].height*Vector3.up + Vector3.right*(34*size_col/2);		
		}
		
		
	}
	
	
	/// <summary>
	/// Orders layers by screen height so that lower objects draw over higher ones. Tower order is
	/// -y plus half the footprint height: row 10 with a 3-row footprint gives 280 + 42 = 322. Dust,
	/// hammer and guard sit 5 to 7 above that, the gauge sits at it and 1 above, and helper markers
	/// sit 1 below.
	/// </summary>
	void SetSortingDepth(){
		tile.SortingOrder = 1;
		
		tower.SortingOrder = (int)-trans.localPosition.y + (size_row*28)/2 ;
		
		dust.SortingOrder = tower.SortingOrder + 5;
		hammer.SortingOrder = tower.SortingOrder + 6;
		guard.SortingOrder = tower.SortingOrder + 7;
		
		guage_back.SortingOrder = tower.SortingOrder ;
		guage_in.SortingOrder = tower.SortingOrder + 1;
		textmesh.SortingOrder = tower.SortingOrder + 1;	
		
		if(decotext!=null)
			decotext.SortingOrder = tower.SortingOrder + 1;
		triggerhammer.SortingOrder = tower.SortingOrder + 3;
		triggerhammerback.SortingOrder = tower.SortingOrder + 2;
		
		
		if(lab_back!=null)
			lab_back.SortingOrder = tower.SortingOrder + 1;
		if(lab_icon!=null)
			lab_icon.SortingOrder = tower.SortingOrder + 2;
		
		for(int i=0; i<othercount; i++){
			if(othersprite[i]!=null)
				othersprite[i].SortingOrder = tower.SortingOrder -1;
		}
		
		// With isAniBack, only the tile-layer sprite stays above the ground and the rest sort
		// behind the tower. Otherwise each ani i sorts at tower+1+i, so later sprites draw over
		// earlier ones.
		if(isAniBack){
			for(int i=0; i<maxAniCount; i++){
				if(i==tileani){
					ani[i].SortingOrder = tile.SortingOrder + 1;
				}
				else
					ani[i].SortingOrder = tower.SortingOrder -1;
			}
		}
		else{
			for(int i=0; i<maxAniCount; i++){
				if(i==tileani){
					ani[i].SortingOrder = tile.SortingOrder + 1;
				}
				else
					ani[i].SortingOrder = tower.SortingOrder + 1 + i;
			}
		}
		
		if(triggermor){
			triggermor.SortingOrder = tower.SortingOrder + 7;
		}
		
		// Mine bubbles are centred over the footprint width at fixed heights 40 and 46, with the
		// item drawn above its back.
		if(myName=="goldmine" || myName == "foodmine"){
			if(talkItem){
				talkItem.transform.localPosition = new Vector3(34*size_col/2f, 46, 0);
				talkItem.SortingOrder = tower.SortingOrder + 11;
			}
			if(talkBack){
				talkBack.transform.localPosition = new Vector3(34*size_col/2f, 40, 0);
				talkBack.SortingOrder = tower.SortingOrder + 10;
			}
		}
	}
	
	/// <summary>
	/// Builds one marker per helper under a new otherroot, 30 units apart. The me sprite is used
	/// when the name equals the local nick. The root is then centred above the roof at stat height
	/// plus 45: with three helpers at x 0, 30 and 60, the root shifts left by 30.
	/// </summary>
	void PumasiSet(){
		if(othercount>0){
			GameObject otherObj = (GameObject)Instantiate(menuMng.buildMng.prefab_emptytk2d);
			otherObj.transform.parent = trans;
			otherObj.transform.localPosition = triggerhammer.transform.localPosition + Vector3.up*30;
			otherObj.transform.localScale = Vector3.one;
			otherObj.name = "otherroot";
			otherroot = otherObj;
			othersprite = new tk2dSprite[othercount];
			
			GameObject otherEffect;
			
			for(int i=0; i<othercount; i++){
				
				otherEffect = (GameObject)Instantiate(menuMng.buildMng.prefab_tilefriend);
				otherEffect.transform.parent = otherObj.transform;
				otherEffect.transform.localPosition = Vector3.up*15 + Vector3.right*(30*i);
				otherEffect.name = "other" + i;
				othersprite[i] = otherEffect.GetComponent<tk2dSprite>();
				othersprite[i].SetSprite("pumasi_"+(otherlist[i] == DataBase.Instance.nick ? "me" : "other"));
				
			}
			otherObj.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+45)*Vector3.up + Vector3.right*(34*size_col/2) + Vector3.left*((othercount-1)*30/2);
		}
	}
	
	
	/// <summary>
	/// Number of ani sprites. It stays 0 unless AniSet runs, which keeps every ani loop away from
	/// the null arrays.
	/// </summary>
	int maxAniCount;
	
	/// <summary>
	/// Sizes the animation set by name, creates that many sprites under towerroot at 0.69 scale,
	/// marks them all shown, then calls StartBuildAni to place them and start the loops. Each count
	/// here must cover the highest index StartBuildAni uses for that name: barracks uses 0..7 and
	/// foodmine 0..3. Names with a count of 0 get no sprites and no loop.
	/// </summary>
	void AniSet(){
		string atlasname = "worldbuildingani";
		
		switch(myName){
		case "postaa":
		case "postbb":
		case "postcc":
		case "postdd":
		case "elementaltower":
		case "guild":
			maxAniCount = 0;
			break;
		case "arrowtower":
			// Towers with a figure on top draw from the worldchar character collection instead of
			// worldbuildingani.
			atlasname = "worldchar";
			maxAniCount = 1;
			break;
		case "electricmagictower":
		case "thornmagictower":
		case "firemagictower":
		case "icemagictower":
			atlasname = "worldchar";
			maxAniCount = 2;
			break;
		case "boomtower":
			maxAniCount = 1;
			break;
		case "foodmine":
			maxAniCount = 4;
			break;
		case "goldmine":
			maxAniCount = 2;
			break;
		case "foodstorage":
		case "goldstorage":
			maxAniCount = 1;
			break;
		case "barracks":
			maxAniCount = 8;
			break;
		case "movie":
			maxAniCount = 1;
			break;
		case "deco5":
		case "deco6":
		case "deco7":
			maxAniCount = 1;
			break;
		default:
			maxAniCount = 1;
			break;
		}
		
		anilife = new bool[maxAniCount];
		
		ani = new tk2dSprite[maxAniCount];
		
		
		
		for(int i=0; i<maxAniCount; i++){
			GameObject newObj = (GameObject)Instantiate(menuMng.buildMng.prefab_tileani);
			newObj.transform.parent = towerroot.transform;
			newObj.transform.localScale = Vector3.one*0.69f;
			ani[i] = newObj.GetComponent<tk2dSprite>();
			ani[i].Collection = menuMng.GetCollections(atlasname);
			
			anilife[i] = true;
		}
		isAniBack = false;
		aniLoopTime = 0.1f;
		StartBuildAni();
	}
	
	
	
	/// <summary>
	/// Places each sprite and starts the coroutine that matches the name. Storages get a fill
	/// sprite chosen once instead of a loop.
	/// </summary>
	public void StartBuildAni(){
		
		switch(myName){
		case "arrowtower":
			ani[0].transform.localPosition = new Vector3(0,48,0);
			ani[0].transform.localScale = Vector3.one*0.7f;
			anilife[0] = true;
			ani[0].SetSprite("skeletonarcher_idle_180_0");
			
			buildAniMax = 3;
			StartCoroutine("SolidierAni");
			break;
		case "electricmagictower":
		case "icemagictower":
			
			ani[0].transform.localPosition = new Vector3(1,55,0);
			ani[0].transform.localScale = Vector3.one*0.7f;
			anilife[0] = true;
			ani[0].SetSprite("reaper_idle_180_0");
			
			ani[1].transform.localPosition = new Vector3(-1,32,0);
			ani[1].transform.localScale = Vector3.one*0.7f;
			// The magic effect is driven by its own LoopTKAnimation component, which is added only
			// if missing, so a repeat call reuses it.
			if(myName == "electricmagictower"){
				ani[1].SetSprite(menuMng.GetCollections("worldbuildingani"),"magic_air_0");
				if(ani[1].gameObject.GetComponent<LoopTKAnimation>()==null){
					ani[1].gameObject.AddComponent<LoopTKAnimation>();
				}
				ani[1].GetComponent<LoopTKAnimation>().SetInit("magic_air_", 3, 0.1f);
			}
			else if(myName == "icemagictower") {
				ani[1].SetSprite(menuMng.GetCollections("worldbuildingani"),"magic_water_0");
				if(ani[1].gameObject.GetComponent<LoopTKAnimation>()==null){
					ani[1].gameObject.AddComponent<LoopTKAnimation>();
				}
				ani[1].GetComponent<LoopTKAnimation>().SetInit("magic_water_", 3, 0.1f);
			}
			
			// The magic effect sorts just above the ground rather than above the tower.
			tileani = 1;
			
			buildAniMax = 2;
			StartCoroutine("SolidierAni");
			break;
		case "firemagictower":
		case "thornmagictower":
			
			ani[0].transform.localPosition = new Vector3(1,57,0);
			ani[0].transform.localScale = Vector3.one*0.7f;
			anilife[0] = true;
			ani[0].SetSprite("goblinmagic_idle_180_0");
			
			ani[1].transform.localPosition = new Vector3(-1,32,0);
			ani[1].transform.localScale = Vector3.one*0.7f;
			if(myName == "firemagictower"){
				ani[1].SetSprite(menuMng.GetCollections("worldbuildingani"),"magic_fire_0");
				if(ani[1].gameObject.GetComponent<LoopTKAnimation>()==null){
					ani[1].gameObject.AddComponent<LoopTKAnimation>();
				}
				ani[1].GetComponent<LoopTKAnimation>().SetInit("magic_fire_", 3, 0.1f);
			}
			else if(myName == "thornmagictower") {
				ani[1].SetSprite(menuMng.GetCollections("worldbuildingani"),"magic_earth_0");
				if(ani[1].gameObject.GetComponent<LoopTKAnimation>()==null){
					ani[1].gameObject.AddComponent<LoopTKAnimation>();
				}
				ani[1].GetComponent<LoopTKAnimation>().SetInit("magic_earth_", 3, 0.1f);
			}
			
			tileani = 1;
			
			buildAniMax = 3;
			StartCoroutine("SolidierAni");
			break;
		case "boomtower":
			ani[0].transform.localPosition = new Vector3(0,50,0);
			ani[0].transform.localScale = Vector3.one*0.7f;
			anilife[0] = true;
			ani[0].SetSprite("turret_idle_180_0");
			buildAniMax = 3;
			StartCoroutine("SolidierAni");
			
			break;
		case "movie":
			ani[0].transform.localPosition = new Vector3(0,65,0);
			ani[0].transform.localScale = Vector3.one;
			anilife[0] = true;
			buildAniName = "movie_ani_";
			buildAniMax = 4;
			// Integer Random.Range excludes the max, so the pause is 3 or 4 seconds.
			delayBasicAni = UnityEngine.Random.Range(3, 5);
			StartCoroutine("BuildAniBasicDelay");
			break;
		case "goldstorage":
			ani[0].transform.localPosition = new Vector3(0,75,0);
			
			// Picks the fill sprite by quarter of capacity. With max 1000 and gold 600, the 250
			// and 500 tests fail and the 750 test passes, giving keep_2; gold at or above 750
			// shows keep_3. The sprite is chosen when StartBuildAni runs.
			if(SaveLoadManager.Instance.GetMaxGold() * 0.25f > SaveLoadManager.Instance.GetProperty("gold")){
				ani[0].SetSprite("goldstorage_keep_0");
			}
			else if(SaveLoadManager.Instance.GetMaxGold() * 0.5f > SaveLoadManager.Instance.GetProperty("gold")){
				ani[0].SetSprite("goldstorage_keep_1");
			}
			else if(SaveLoadManager.Instance.GetMaxGold() * 0.75f > SaveLoadManager.Instance.GetProperty("gold")){
				ani[0].SetSprite("goldstorage_keep_2");
			}
			else{
				ani[0].SetSprite("goldstorage_keep_3");
			}
			break;
		case "foodstorage":
			ani[0].transform.localPosition = new Vector3(0,67,0);
			
			if(SaveLoadManager.Instance.GetMaxFood() * 0.25f > SaveLoadManager.Instance.GetProperty("food")){
				ani[0].SetSprite("foodstorage_keep_0");
			}
			else if(SaveLoadManager.Instance.GetMaxFood() * 0.5f > SaveLoadManager.Instance.GetProperty("food")){
				ani[0].SetSprite("foodstorage_keep_1");
			}
			else if(SaveLoadManager.Instance.GetMaxFood() * 0.75f > SaveLoadManager.Instance.GetProperty("food")){
				ani[0].SetSprite("foodstorage_keep_2");
			}
			else{
				ani[0].SetSprite("foodstorage_keep_3");
			}
			break;
		case "myzip":
			ani[0].transform.localPosition = new Vector3(50,20,0);
			
			buildAniName = "myzip_ani_";
			buildAniMax = 7;
			StartCoroutine("BuildAniBasic");
			
			break;
		case "tent":
			ani[0].transform.localPosition = new Vector3(-15,81,0);
			
			buildAniName = "tent_ani_";
			buildAniMax = 18;
			StartCoroutine("BuildAniBasic");
			break;
		case "lab":
			ani[0].transform.localPosition = new Vector3(18.5f,15,0);
			anilife[0] = true;
			
			buildAniName = "lab_ani_";
			buildAniMax = 3;
			StartCoroutine("BuildAniBasic");
			break;
		case "blackplace":
			
			ani[0].transform.localPosition = new Vector3(-5.5f,60,0);
			buildAniName = "blackplace_ani_";
			buildAniMax = 7;
			StartCoroutine("BuildAniBasic");
			
			break;
		case "blacksmith":
			
			ani[0].transform.localPosition = new Vector3(-10,82,0);
			buildAniName = "blacksmith_ani_";
			buildAniMax = 6;
			aniLoopTime = 0.13f;
			StartCoroutine("BuildAniBasic");
			break;
		case "goldmine":
			ani[0].transform.localPosition = new Vector3(11,18.5f,0);
			anilife[0] = true;
			
			ani[1].transform.localPosition = new Vector3(0,150,0);
			// ani[1] is the pickup effect. anilife false keeps restores from showing it until
			// MineAni does.
			anilife[1] = false;
			ani[1].gameObject.SetActive(false);
			StartCoroutine("BuildAniGoldMine");
			break;
		case "itemstorage":
			ani[0].transform.localPosition = new Vector3(36,81,0);
			isAniBack = true;
			buildAniName = "itemstorage_ani_";
			buildAniMax = 12;
			StartCoroutine("BuildAniBasic");
			break;
		case "foodmine":
			ani[0].transform.localPosition = new Vector3(-19,33,0);
			
			ani[1].transform.localPosition = new Vector3(3,26,0);
			
			
			ani[2].transform.localPosition = new Vector3(20,45,0);
			
			// Per-pig values that BuildAniFoodMine puts into each frame name.
			pignum[0] = 45;
			pignum[1] = 0;
			pignum[2] = 270;
			
			
			ani[3].transform.localPosition = new Vector3(0,150,0);
			anilife[3] = false;
			ani[3].gameObject.SetActive(false);
			// Three independent loops, one per pig. They are started from IEnumerator instances,
			// so StopCoroutine with a name string does not stop them.
			StartCoroutine(BuildAniFoodMine(0));
			StartCoroutine(BuildAniFoodMine(1));
			StartCoroutine(BuildAniFoodMine(2));
			break;
		case "barracks":
			ani[0].transform.localPosition = new Vector3(17,93,0);
			// Each soldier gets a sprite base name, a number placed in the frame name, and a last
			// frame index.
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
		case "deco5":
			ani[0].transform.localPosition = new Vector3(-3,46,0);
			
			buildAniName = "deco_fire_";
			buildAniMax = 9;
			StartCoroutine("BuildAniBasic");
			break;
		case "deco6":
			ani[0].transform.localPosition = new Vector3(0,50,0);
			
			buildAniName = "deco_fire_";
			buildAniMax = 9;
			StartCoroutine("BuildAniBasic");
			break;
		case "deco7":
			ani[0].transform.localPosition = new Vector3(-1,61,0);
			
			buildAniName = "deco_fire_";
			buildAniMax = 9;
			StartCoroutine("BuildAniBasic");
			break;
		}
		
	}
	
	string[] bar_ani = new string[8];
	int[] bar_do = new int[8];
	int[] bar_max = new int[8];
	
	/// <summary>
	/// Steps all eight soldiers together every aniLoopTime. Each one wraps after its own last
	/// frame, so goblinbig shows frames 0..10 and mummybig 0..11.
	/// </summary>
	IEnumerator BarracksAni(){
		int[] barsol_num = new int[8];
		
		for(int i=0; i<8; i++){
			ani[i].Collection = menuMng.GetCollections("worldchar");
			barsol_num[i] = 0;
			ani[i].SetSprite(bar_ani[i]+"_walk_"+bar_do[i]+"_"+barsol_num[i]);
		}
		
		while(true){
			for(int i=0; i<8; i++){
				ani[i].SetSprite(bar_ani[i]+"_walk_"+bar_do[i]+"_"+barsol_num[i]);
			}
			yield return new WaitForSeconds(aniLoopTime);
			
			for(int i=0; i<8; i++){
				barsol_num[i]++;
				if(barsol_num[i]>bar_max[i]){
					barsol_num[i] = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Idle loop for the figure on top of a tower, running frames 0 to buildAniMax. buildAniNum and
	/// buildAniMax are shared with the other single-sprite loops; StartBuildAni starts only one of
	/// those loops per name.
	/// </summary>
	IEnumerator SolidierAni(){
		
		buildAniNum = 0;
		string solName = string.Empty;
		
		switch(myName){
		case "arrowtower":
			solName = "skeletonarcher_idle_180_";
			break;
		case "boomtower":
			solName = "turret_idle_180_";
			break;
		case "electricmagictower":
		case "icemagictower":
			solName = "reaper_idle_180_";
			break;
		case "firemagictower":
		case "thornmagictower":
			solName = "goblinmagic_idle_180_";
			break;
		}
		
		while(true){
			
			ani[0].SetSprite(solName+buildAniNum);
			yield return new WaitForSeconds(aniLoopTime);
			
			buildAniNum++;
			if(buildAniNum>buildAniMax){
				buildAniNum = 0;
			}
		}
	}
	
	/// <summary>
	/// Shows frame 0, waits a random 0 to 1 second so that identical buildings do not animate in
	/// step, then loops frames 0..buildAniMax at aniLoopTime.
	/// </summary>
	IEnumerator BuildAniBasic(){
		
		buildAniNum = 0;
		ani[0].SetSprite(buildAniName+buildAniNum);
		
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f,1f));
		
		while(true){
			
			ani[0].SetSprite(buildAniName+buildAniNum);
			yield return new WaitForSeconds(aniLoopTime);
			
			buildAniNum++;
			if(buildAniNum>buildAniMax){
				buildAniNum = 0;
			}
		}
	}

	/// <summary>
	/// Works like BuildAniBasic, but after each full cycle it hides the renderer for delayBasicAni
	/// seconds. With max 4 and 0.1 s frames, that is 0.5 s of animation followed by a 3 or 4 second
	/// pause.
	/// </summary>
	IEnumerator BuildAniBasicDelay(){
		
		buildAniNum = 0;
		ani[0].SetSprite(buildAniName+buildAniNum);
		
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f,1f));
		
		while(true){
			
			ani[0].SetSprite(buildAniName+buildAniNum);
			yield return new WaitForSeconds(aniLoopTime);
			
			buildAniNum++;
			if(buildAniNum>buildAniMax){
				buildAniNum = 0;

				ani[0].GetComponent<MeshRenderer>().enabled = false;
				yield return new WaitForSeconds(delayBasicAni);
				ani[0].GetComponent<MeshRenderer>().enabled = true;
			}
		}
	}
	
	int[] pignum = new int[3]{0,0,0};
	
	/// <summary>
	/// Each call keeps its own local arrays and uses only slot count. After each cycle a new idle
	/// variant is picked, 0 or 1 because the integer range excludes 2. Variant 0 plays 4 frames and
	/// variant 1 plays 6.
	/// </summary>
	IEnumerator BuildAniFoodMine(int count){
		int[] pigidle = new int[3]{0,0,0};
		int[] pigAniNum = new int[3]{0,0,0};
		int[] pigAniMax = new int[]{3,3,3};
		
		while(true){
			ani[count].SetSprite("pig_idle"+pigidle[count] + "_" + pignum[count]+"_"+pigAniNum[count]);
			yield return new WaitForSeconds(aniLoopTime);
			
			pigAniNum[count]++;
			if(pigAniNum[count]>pigAniMax[count]){
				pigAniNum[count] = 0;
				
				pigidle[count] = UnityEngine.Random.Range(0,2);
				if(pigidle[count] == 0){
					pigAniMax[count] = 3;
				}else{
					pigAniMax[count] = 5;
				}
			}
			
		}
	}
	
	
	/// <summary>
	/// Alternates the out sequence (frames 0..12) with the in sequence (frames 0..8), resetting the
	/// shared frame counter at each switch.
	/// </summary>
	IEnumerator BuildAniGoldMine(){
		string mineStr = "out";
		buildAniNum = 0;
		buildAniMax = 12;
		
		ani[0].SetSprite("goldmine_ani_out_0");
		
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f,1f));
		
		while(true){
			
			ani[0].SetSprite("goldmine_ani_"+mineStr+"_"+buildAniNum);
			yield return new WaitForSeconds(aniLoopTime);
			
			buildAniNum++;
			if(buildAniNum>buildAniMax){
				if(mineStr=="out"){
					mineStr = "in";
					buildAniMax = 8;
				}
				else{
					mineStr = "out";
					buildAniMax = 12;
				}
				buildAniNum = 0;
			}
		}
	}
	
	
	/// <summary>
	/// Collects a mine only for a clean tap: a world drag ends it, UI or DontTouch hits on the
	/// interface camera stop it, and DontTouch hits on the world camera stop it too. SetClickMine
	/// receives RefreshMoney, SuccessMine and UpUpDeleteResult as callbacks.
	/// </summary>
	IEnumerator ClickMine(){
		if(menuMng.worldDrag){
			yield break;
		}
		
		ray = nguicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hit = Physics.RaycastAll(ray);
		for(int i = 0; i < hit.Length; i++)
		{
			if (hit[i].collider.CompareTag("UI"))
			{
				yield break;
			}
			if (hit[i].collider.CompareTag("DontTouch"))
			{
				yield break;
			}
			
		}
		
		ray = uicamera.ScreenPointToRay(Input.mousePosition);
		hit = Physics.RaycastAll(ray);
		for(int i = 0; i < hit.Length; i++)
		{
			
			if (hit[i].collider.CompareTag("DontTouch"))
			{
				yield break;
			}
		}
		yield return StartCoroutine(SaveLoadManager.Instance.SetClickMine(myName, myCode, new SaveLoadManager.CallBack_Void(menuMng.RefreshMoney), SuccessMine,UpUpDeleteResult));
	}

	/// <summary>
	/// l is passed to Refresh and decides whether the menu is rebuilt. The bubble hides at once,
	/// and MineAni plays the pickup.
	/// </summary>
	void SuccessMine(bool l){
		
		Refresh(l);

		if(myName == "foodmine"){
			AudioManager.Instance.Play((int)AudioManager._soundEffect.FOODPIGGET);
		}
		else if(myName=="goldmine"){
			AudioManager.Instance.Play((int)AudioManager._soundEffect.GOLDBOX);
		}

		if(talkItem){
			talkItem.gameObject.SetActive(false);
		}
		if(talkBack){
			talkBack.gameObject.SetActive(false);
		}
		
		StartCoroutine("MineAni");
	}
	
	int mineNum = 0;
	int mineMax = 0;
	/// <summary>
	/// Plays the pickup effect once at 0.05 s per frame, then hides it again: 22 frames (about 1.1
	/// s) for gold on ani[1], or 16 frames for food on ani[3].
	/// </summary>
	IEnumerator MineAni(){
		mineNum = 0;
		if(myName == "goldmine"){
			ani[1].gameObject.SetActive(true);
			ani[1].SetSprite("goldstorage_bring_big_0");
			mineMax = 21;
			while(true){
				ani[1].SetSprite("goldstorage_bring_big_"+mineNum);
				yield return new WaitForSeconds(0.05f);
				mineNum ++;
				if(mineNum > mineMax)	{
					ani[1].gameObject.SetActive(false);
					break;
				}
			}
		}
		else if(myName == "foodmine"){
			ani[3].gameObject.SetActive(true);
			ani[3].SetSprite("foodstorage_bring_big_0");
			mineMax = 15;
			while(true)	{
				ani[3].SetSprite("foodstorage_bring_big_"+mineNum);
				yield return new WaitForSeconds(0.05f);
				mineNum ++;
				if(mineNum > mineMax)	{
					ani[3].gameObject.SetActive(false);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// CancelInvoke with no name clears every pending Invoke on this behaviour, including the
	/// CheckUpgrade repeat; CheckMine then re-arms only itself. GetMineAmount cancels only the
	/// CheckMine chain.
	/// </summary>
	public float GetMyStorage(){
		CancelInvoke();
		
		CheckMine();
		
		return myStorage;
	}
	
	/// <summary>
	/// Recomputes mine stock and re-arms itself every second through Invoke, which is why callers
	/// cancel the pending call first to keep a single chain. While the object is dragged, upgrading
	/// or being removed, the bubble hides and no stock is computed.
	/// </summary>
	public void CheckMine(){		
		if(myName=="goldmine" || myName == "foodmine"){
			if(move || SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myName+"_"+myCode) || SaveLoadManager.Instance.decoDeleteList.ContainsKey(myName+"_"+myCode)){
				if(talkItem){
					talkItem.gameObject.SetActive(false);
				}
				if(talkBack){
					talkBack.gameObject.SetActive(false);
				}
				Invoke("CheckMine", 1.0f);
				return;
			}
		}
		if(myName=="goldmine"){
			if(SaveLoadManager.Instance.mineCreateList.ContainsKey("goldmine"+"_"+myCode)){
				
				// Stock is the level's range value multiplied by the hours elapsed since
				// collection started: range 120 after 1800 s gives 60. The bubble test runs before
				// the cap below is applied.
				tempSec = (int)(DataBase.Instance.serverTime - SaveLoadManager.Instance.mineCreateList["goldmine"+"_"+myCode]).TotalSeconds;
				
				myStorage = (int)((DataBase.Instance.buildStatList["goldmine"+"_"+level].range)*(tempSec/3600f));
				
				
				if(minStorage<myStorage){
					if(talkItem){
						talkItem.gameObject.SetActive(true);
					}
					if(talkBack){
						talkBack.gameObject.SetActive(true);
					}
				}else{
					if(talkItem){
						talkItem.gameObject.SetActive(false);
					}
					if(talkBack){
						talkBack.gameObject.SetActive(false);
					}
				}
			}
		}else if(myName=="foodmine"){
			if(SaveLoadManager.Instance.mineCreateList.ContainsKey("foodmine"+"_"+myCode)){				
				
				tempSec = (int)(DataBase.Instance.serverTime - SaveLoadManager.Instance.mineCreateList["foodmine"+"_"+myCode]).TotalSeconds;
				
				myStorage = (int)((DataBase.Instance.buildStatList["foodmine"+"_"+level].range)*(tempSec/3600f));
				
				if(minStorage<myStorage){
					if(talkItem){
						talkItem.gameObject.SetActive(true);
					}
					if(talkBack){
						talkBack.gameObject.SetActive(true);
					}
				}else{
					if(talkItem){
						talkItem.gameObject.SetActive(false);
					}
					if(talkBack){
						talkBack.gameObject.SetActive(false);
					}
				}
			}
		}
		
		if(myStorage>maxStorage){
			myStorage = maxStorage;
		}
		
		Invoke("CheckMine", 1.0f);
	}
	
	public int GetMineAmount(){
		CancelInvoke("CheckMine");
		CheckMine();
		
		
		return myStorage;
	}
	
	/// <summary>
	/// Set by SetStopUpgrade to make SetUpgradeTime return early; BuildFinish clears it.
	/// </summary>
	bool stopUpgrade;
	
	
	public void SetStopUpgrade(){
		stopUpgrade = true;
	}
	
	float tempUpgradeW;
	int temp_hour, temp_min, temp_sec;
	
	/// <summary>
	/// Called repeatedly to update the upgrade bar and timer and to complete the upgrade. The
	/// required time is the next level's time, reduced by the guild skill fraction and by
	/// pumasitime percent of the base time for each helper. With time 3600, skill 0.1 and two
	/// helpers at 10, the result is 3600-360-360-360 = 2520; after 1260 s the bar is half full and
	/// shows 00:21:00.
	/// </summary>
	public void SetUpgradeTime(){
		if(stopUpgrade)
			return;
		if(!SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myName+"_"+myCode))
			return;
		
		totalSec = (float)(DataBase.Instance.serverTime - SaveLoadManager.Instance.buildingUpgradeList[myName+"_"+myCode]).TotalSeconds;
		
		// The stat entry for reallevel+1 must exist, because this indexer is read without a key
		// check.
		tempSec = DataBase.Instance.buildStatList[myName+"_"+(reallevel+1)].time;
		
		if(SaveLoadManager.Instance.myGuildSkill.ContainsKey("buildingcreatedown")){
			tempSec -= (int)(tempSec * DataBase.Instance.FindGuileSkillValue("buildingcreatedown"));
		}
		
		for(int i=0; i<othercount; i++){
			tempSec -= (int)(DataBase.Instance.buildStatList[myName+"_"+(reallevel+1)].time * (int.Parse(DataBase.Instance.gamedataList["pumasitime"]) / 100f));
		}
		
		if(totalSec ==0){
			tempUpgradeW =0;
		}
		else{
			tempUpgradeW = totalSec/tempSec;	
		}
		
		guage_in.ClipRect = new Rect(0, 0, tempUpgradeW, 1);
		tempSec -= totalSec;
		
		if(tempSec <0){
			tempSec = 0;
		}
		
		temp_hour = (int)tempSec/3600;
		temp_min = ((int)tempSec%3600)/60;
		temp_sec = ((int)tempSec%3600)%60;
		
		textmesh.text = string.Format("{0:00}:{1:00}:{2:00}",temp_hour,temp_min,temp_sec);
		
		// Until stopUpgrade is set or the entry leaves buildingUpgradeList, every later call with
		// no time left starts this request again.
		if(tempSec <= 0){
			StartCoroutine(SaveLoadManager.Instance.SetBuildingLevelUpFinish(myName, myCode, DataBase.Instance.buildStatList[myName+"_"+(reallevel+1)].exp, 0, 0, BuildFinish));
		}
	}
	
	/// <summary>
	/// Server callback after an upgrade. It reloads the level and rebuilds the visuals, rebuilding
	/// the menu only when this object is selected. It then drops the helper markers, refreshes
	/// totals, and plays the drop with the finish flash.
	/// </summary>
	public void BuildFinish(){
		AudioManager.Instance.Play((int)AudioManager._soundEffect.LEVELUPCOMPLETE);
		
		stopUpgrade = false;
		level = SaveLoadManager.Instance.GetBuildingLevel(myName, myCode);
		reallevel = level;
		
		if(myName=="myzip")
			menuMng.mainUimng.NewBuildCheck();
		
		if(menuMng.EqualSelectBuilding(this)){
			Refresh();
		}
		else{
			Refresh(false);
		}
		
		if(otherroot)
			Destroy(otherroot);
		
		menuMng.RefreshCharExp();
		menuMng.RefreshCharCount();
		menuMng.RefreshMoney();
		menuMng.RefreshSupply();
		
		
		menuMng.npcMng.DeleteBuildCheck();
		
		
		// With isFinish true, PutTower also clears the selection for this object and chains
		// FinishAnimation, which ends by clearing isPuting.
		StartCoroutine(PutTower(true));
		
		guage_in.gameObject.SetActive(false);
		textmesh.gameObject.SetActive(false);
		guage_back.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Removal timer that works like SetUpgradeTime, but the required time comes from
	/// treeDeleteList indexed by the saved level and has no reductions. SetDeleteFinish receives
	/// RefreshDelete as its callback.
	/// </summary>
	public void SetDeleteTime(){
		if(!SaveLoadManager.Instance.decoDeleteList.ContainsKey(myName+"_"+myCode))
			return;
		
		totalSec = (float)(DataBase.Instance.serverTime - SaveLoadManager.Instance.decoDeleteList[myName+"_"+myCode]).TotalSeconds;
		
		tempSec = DataBase.Instance.treeDeleteList[SaveLoadManager.Instance.buildingList[myName+"_"+myCode].level].time;
		
		if(totalSec ==0){
			tempUpgradeW =0;
		}
		else{
			tempUpgradeW = totalSec/tempSec;	
		}
		
		guage_in.ClipRect = new Rect(0, 0, tempUpgradeW, 1);
		tempSec -= totalSec;
		
		if(tempSec <0){
			tempSec = 0;
		}
		
		temp_hour = (int)tempSec/3600;
		temp_min = ((int)tempSec%3600)/60;
		temp_sec = ((int)tempSec%3600)%60;
		
		textmesh.text = string.Format("{0:00}:{1:00}:{2:00}",temp_hour,temp_min,temp_sec);
		
		if(tempSec <= 0){
			StartCoroutine(SaveLoadManager.Instance.SetDeleteFinish(myName, myCode ,0, 0, RefreshDelete,UpUpDeleteResult));
		}
	}
	
	
	/// <summary>
	/// Floating reward popup showing value and the bigitem_ icon for resType. It rises 50 units per
	/// second and loses 1.5 alpha per second, so it fades out after about 0.67 s and is destroyed.
	/// </summary>
	IEnumerator UpUpDeleteResult(string resType, int value)
	{
		GameObject obj = (GameObject)Instantiate(worldmap.prefab_deleteresult);
		
		obj.transform.parent = transform;
		obj.transform.localPosition = 14*Vector3.up + Vector3.right*(34*size_col/2);
		obj.transform.localScale = Vector3.one;
		
		obj.transform.Find("label").GetComponent<tk2dTextMesh>().text = value.ToString();
		obj.transform.Find("icon").GetComponent<tk2dSprite>().SetSprite("bigitem_"+resType);
		
		Color temp = Color.white;
		while(true)
		{
			if(obj==null){
				break;
			}
			
			Vector3 pos = obj.transform.localPosition;
			pos.y += Time.deltaTime*50;
			obj.transform.localPosition = pos;
			temp.a -= Time.deltaTime*1.5f;
			obj.transform.Find("icon").GetComponent<tk2dSprite>().color = temp;
			obj.transform.Find("label").GetComponent<tk2dTextMesh>().color = temp;
			
			if(temp.a <= 0)
				break;
			
			yield return new WaitForSeconds(0.02f);
		}
		
		
		Destroy(obj);
	}
	
	private int randHammer;
	private int hamnum =0;
	private int hamindex =0;
	private bool isHammer = false;
	
	/// <summary>
	/// isHammer keeps repeated starts from stacking, and every place that stops this coroutine by
	/// name also clears isHammer. It plays frames 0..9 every 0.03 s; after three swings it jumps to
	/// a random one of the five hammerPos spots and hides for 0.2 s.
	/// </summary>
	IEnumerator HammerAnimation(){
		if(isHammer)
			yield break;
		
		
		isHammer = true;
		randHammer = UnityEngine.Random.Range(0,5);
		hammer.transform.localPosition = hammerPos[randHammer];
		hamnum =0;
		hamindex =0;
		while(true){
			hammer.SetSprite("buildhammer_"+hamnum);
			yield return new WaitForSeconds(0.03f);
			hamnum++;
			if(hamnum>9){
				hamnum =0;
				hamindex++;
				if(hamindex>2){
					randHammer = UnityEngine.Random.Range(0,5);
					hammer.transform.localPosition = hammerPos[randHammer];
					hamindex =0;
					hammer.gameObject.SetActive(false);
					yield return new WaitForSeconds(0.2f);
					hammer.gameObject.SetActive(true);
				}
				
				
			}
		}
		
		
	}
	private Color tempColor;
	private float colorTime;
	private bool colorGo;
	/// <summary>
	/// Darkest point of the selection pulse in TileAnimation.
	/// </summary>
	private Color initColor = new Color(70f/255f,70f/255f,70f/255f);
	/// <summary>
	/// Upgrade completion flash. The tower fades from white to 80/255 grey in 16 steps of 0.065,
	/// since Mathf.Lerp clamps t at 1, then FinishAnimation2 starts and the tower fades back to
	/// white the same way.
	/// </summary>
	IEnumerator FinishAnimation(){
		Color _finishTemp = new Color(80f/255f,80f/255f,80f/255f);
		Color _finishMe = Color.white;
		
		colorTime = 00;
		while(true){
			colorTime += 0.065f;
			_finishMe.r = Mathf.Lerp(Color.white.r,_finishTemp.r, colorTime);
			_finishMe.g = Mathf.Lerp(Color.white.g,_finishTemp.g, colorTime);
			_finishMe.b = Mathf.Lerp(Color.white.b,_finishTemp.b, colorTime);
			
			
			tower.color = _finishMe;
			
			if(colorTime>=1){
				break;
			}
			
			yield return new WaitForSeconds(0.01f);
		}
		
		StartCoroutine("FinishAnimation2");
		colorTime = 0;
		while(true){
			colorTime += 0.065f;
			_finishMe.r = Mathf.Lerp(_finishTemp.r,Color.white.r, colorTime);
			_finishMe.g = Mathf.Lerp(_finishTemp.g,Color.white.g, colorTime);
			_finishMe.b = Mathf.Lerp(_finishTemp.b,Color.white.b, colorTime);
			tower.color = _finishMe;
			
			if(colorTime>=1){
				break;
			}
			
			yield return new WaitForSeconds(0.01f);
		}
		
	}
	
	private int dustnum =0;
	private int loopdust =0;
	private int maxloopdust =0 ;
	private bool isDust = false;
	
	/// <summary>
	/// Plays frames 0..14 of the finish puff at the finishPos slot for this tiletype, then clears
	/// isPuting to end a put sequence started with isFinish.
	/// </summary>
	IEnumerator FinishAnimation2(){
		dust.transform.localPosition = finishPos[tiletype-1];
		dust.gameObject.SetActive(true);
		
		dustnum =0;
		
		
		while(true){
			dust.SetSprite("buildfinish_"+dustnum);
			yield return new WaitForSeconds(0.08f); 
			dustnum++;
			if(dustnum>14){
				dust.gameObject.SetActive(false);
				break;
			}
		}
		
		isPuting = false;
	}

	/// <summary>
	/// isDust guards this coroutine as isHammer guards the hammer. Frames climb from 0; past 11 the
	/// loop jumps back to 3 up to maxloopdust times, then runs to 14, hides for 0.2 s and starts
	/// over. The first round repeats 1 or 2 times and later rounds 1 to 3, because the integer
	/// range excludes its max.
	/// </summary>
	IEnumerator DustAnimation(){
		if(isDust)
			yield break;
		
		isDust = true;
		dustnum =0;
		
		maxloopdust = UnityEngine.Random.Range(1, 3);
		loopdust =0;
		
		dust.transform.localPosition = dustPos[tiletype-1];
		
		
		while(true){
			dust.SetSprite("builddust_"+dustnum);
			yield return new WaitForSeconds(0.08f); 
			dustnum++;
			if(dustnum>11 && loopdust < maxloopdust){
				dustnum = 3;
				loopdust ++;
			}
			if(dustnum>14){
				dustnum =0;
				maxloopdust = UnityEngine.Random.Range(1, 4);
				loopdust =0;
				dust.gameObject.SetActive(false);
				yield return new WaitForSeconds(0.2f);
				dust.gameObject.SetActive(true);
			}
		}
		
	}
	
	public int GetLevel(){
		return level;
	}
	
	public string GetKind(){
		return myKind;
	}
	
	public string GetBuildName(){
		return myName;
	}
	
	public string GetIndex(){
		return myCode;
	}
	
	
	/// <summary>
	/// Cancels a selection. It snaps back to before_row/before_col, restores the ground colour and
	/// depth, and calls the map tile setter with 1 at that cell. It then stops the pulse and bob
	/// and plays the drop unless the object is a tree.
	/// </summary>
	public void Close(){
		
		AudioManager.Instance.Play((int)AudioManager._soundEffect.AIBATTLECHARUP);
		
		move = false;
		isSelected=false;
		
		tile.color = Color.white;
		
		row = before_row;
		col = before_col;
		res.y = -row*28;
		res.x = col*34;
		trans.localPosition = res;
		SetSortingDepth();
		
		if(isRematch){
			menuMng.worldmap.SetRematchTile(row, col, tiletype, 1);
		}
		else{
			menuMng.worldmap.SetTile(row, col, tiletype, 1);
		}
		
		
		StopCoroutine("TileAnimation");
		StopCoroutine("TowerAnimation");
		
		tower.color = Color.white;
		towerroot.transform.localPosition = towerBeforePos;
		isTowerAning = false;
		
		
		if(myKind != "tree")
			StartCoroutine(PutTower(false));
	}
	
	/// <summary>
	/// Confirms a selection. If the cell is unchanged no drop plays; otherwise the new cell becomes
	/// the fallback and _life decides whether the drop plays.
	/// </summary>
	public void Up(bool _life=true){
		move = false;
		isSelected=false;
		tile.color = Color.white;
		
		
		
		for(int i=0; i<maxAniCount; i++){
			if(anilife[i])
				ani[i].gameObject.SetActive(true);
		}
		
		if(row==before_row && col == before_col)
		{
			CallBack_Up(false);
		}
		else
		{
			before_row = row;
			before_col = col;
			CallBack_Up(_life);
		}
		
		if(isRematch){
			textmesh.text = DataBase.Instance.buildinfoList[myName].title + "\n("+Language.Instance.GetText(43)+" " + level+")";
			textmesh.gameObject.SetActive(true);
			textmesh.transform.localPosition = DataBase.Instance.buildStatList[myName+"_"+level].height*Vector3.up + Vector3.right*(34*size_col/2);		
		}
		
		menuMng.tileground.SetActive(false);
		menuMng.tileground2.SetActive(false);
	}
	
	/// <summary>
	/// Calls the map tile setter with 1 at the current cell, shows the idle animations, stops the
	/// pulse and bob, and resets the tower. PutTower calls SetSortingDepth itself, so the else path
	/// sets depth only when no drop runs.
	/// </summary>
	void CallBack_Up(bool isPut=false){
		
		if(isRematch){
			menuMng.worldmap.SetRematchTile(row, col, tiletype, 1);
		}
		else{
			menuMng.worldmap.SetTile(row, col, tiletype, 1);
		}
		
		for(int i=0; i<maxAniCount; i++){
			if(anilife[i])
				ani[i].gameObject.SetActive(true);
		}
		
		
		StopCoroutine("TileAnimation");
		StopCoroutine("TowerAnimation");
		tower.color = Color.white;
		
		towerroot.transform.localPosition = towerBeforePos;
		isTowerAning = false;
		
		if(myKind != "tree" && isPut)
			StartCoroutine(PutTower(false));
		else
			SetSortingDepth();
		
		
		
	}
	
	/// <summary>
	/// Named in Delete's popup call. Both confirmation handlers run with the values Delete stored.
	/// </summary>
	void EgnoreDeleteGold(){
		menuMng.ClosePopupWindow(true);
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.DeleteBuilding(myName, myCode ,selectDeleteTime, Refresh));
	}
	
	void EgnoreDeleteCash(){
		menuMng.ClosePopupWindow(true);
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetDeleteFinish(myName,myCode, selectDeleteGold, selectDeleteCash, RefreshDelete,UpUpDeleteResult));
	}
	
	
	/// <summary>
	/// Cost and time of the last Delete request, kept for the popup confirmations.
	/// </summary>
	int selectDeleteCash;
	int selectDeleteGold;
	int selectDeleteTime;
	
	/// <summary>
	/// Starts a removal paid in gold or cash. The gold path passes time to DeleteBuilding with
	/// Refresh as callback; the cash path goes to SetDeleteFinish with RefreshDelete. Outside the
	/// tutorial, when gold or food is at or above its cap, a warning popup opens first and the
	/// request proceeds only from its confirmation.
	/// </summary>
	public void Delete(bool _isGold,int gold, int cash, int time){
		
		selectDeleteCash = cash;
		selectDeleteGold = gold;
		selectDeleteTime = time;
		
		if(!menuMng.isTutoing){
			if(SaveLoadManager.Instance.GetProperty("gold") >= SaveLoadManager.Instance.GetMaxGold() || SaveLoadManager.Instance.GetProperty("food") >= SaveLoadManager.Instance.GetMaxFood()){
				if(_isGold){
					menuMng.OpenPopupWindow(Language.Instance.GetText(464), gameObject,"EgnoreDeleteGold");
				}
				else{
					menuMng.OpenPopupWindow(Language.Instance.GetText(464), gameObject,"EgnoreDeleteCash");
				}
				return;
			}
		}
		
		
		
		if(_isGold)
			SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.DeleteBuilding(myName, myCode, time, Refresh));
		else
			SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SetDeleteFinish(myName, myCode, gold, cash, RefreshDelete,UpUpDeleteResult));

	}

	/// <summary>
	/// Server callback when a removal completes. It calls both map setters with 0 for the
	/// footprint, refreshes totals, hides every visual and stops the effects; DestroyEffect then
	/// plays the puff and destroys the object.
	/// </summary>
	public void RefreshDelete(){

		AudioManager.Instance.Play((int)AudioManager._soundEffect.DESTROY);
		
		menuMng.EqualSelectBuildingX(this);		
		
		menuMng.worldmap.SetRematchTile(row, col, tiletype, 0);
		menuMng.worldmap.SetTile(row, col, tiletype, 0);
		
		menuMng.RefreshMoney();
		menuMng.RefreshCharCount();
		menuMng.RefreshCharExp();
		
		towerroot.SetActive(false);
		
		tile.gameObject.SetActive(false);
		guage_in.gameObject.SetActive(false);
		textmesh.gameObject.SetActive(false);
		guage_back.gameObject.SetActive(false);
		
		hammer.gameObject.SetActive(false);
		guard.gameObject.SetActive(false);
		
		
		StopCoroutine("DustAnimation");
		isDust = false;
		hammer.gameObject.SetActive(false);
		StopCoroutine("HammerAnimation");
		isHammer = false;
		
		
		StartCoroutine("DestroyEffect");
	}
	
	
	/// <summary>
	/// Plays puff frames 0..14 at 0.08 s each, about 1.2 s. The tile collider then leaves tileList,
	/// the selection is cleared once more, and the GameObject is destroyed.
	/// </summary>
	IEnumerator DestroyEffect(){
		
		
		dust.transform.localPosition = finishPos[tiletype-1];
		dust.SortingOrder = tower.SortingOrder;
		dust.gameObject.SetActive(true);
		
		dustnum =0;
		
		
		while(true){
			dust.SetSprite("buildfinish_"+dustnum);
			yield return new WaitForSeconds(0.08f); 
			dustnum++;
			if(dustnum>14){
				dust.gameObject.SetActive(false);
				break;
			}
		}
		
		menuMng.buildMng.tileList.Remove(tile.GetComponent<BoxCollider>());
		
		menuMng.EqualSelectBuildingX(this);
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Pulses tower.color, not the tile, between white and initColor. Mathf.Lerp clamps t at 1, so
	/// the colour lands exactly on its end value and the equality test flips direction; each half
	/// takes 16 steps of 0.03 s.
	/// </summary>
	IEnumerator TileAnimation(){
		
		
		colorGo = true;
		colorTime = 0;
		
		while(true){
			colorTime += 0.065f;
			
			if(colorGo){
				tempColor.r = Mathf.Lerp(Color.white.r,initColor.r, colorTime);
				tempColor.g = Mathf.Lerp(Color.white.g,initColor.g, colorTime);
				tempColor.b = Mathf.Lerp(Color.white.b,initColor.b, colorTime);
				if(tempColor == initColor){
					colorTime =0;
					colorGo = false;
				}
			}
			else{
				tempColor.r = Mathf.Lerp(initColor.r,Color.white.r, colorTime);
				tempColor.g = Mathf.Lerp(initColor.g,Color.white.g, colorTime);
				tempColor.b = Mathf.Lerp(initColor.b,Color.white.b, colorTime);
				if(tempColor == Color.white){
					colorTime =0;
					colorGo = true;
				}
			}
			
			tower.color = tempColor;
			
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	private float towerMove;
	private float towerSpeed;
	private Vector3 tempTowerPos;
	
	
	
	private bool isTowerAning =false;
	/// <summary>
	/// Lifts towerroot 10 units above rest, waits 0.3 s, then bobs at 0.5 units per 0.02 s.
	/// towerMove tracks the height above rest and reverses going up past 10 and going down below 3.
	/// isTowerAning guards it, and Close and CallBack_Up clear the flag when they stop it.
	/// </summary>
	IEnumerator TowerAnimation(){
		if(isTowerAning)
			yield break;
		
		isTowerAning = true;
		
		tempTowerPos = towerBeforePos;
		tempTowerPos.y +=10;
		
		towerMove = 10;
		towerroot.transform.localPosition = tempTowerPos;
		
		towerSpeed = 0.5f;
		yield return new WaitForSeconds(0.3f);
		while(true){
			towerMove += towerSpeed;			
			tempTowerPos.y += towerSpeed;
			
			if(towerSpeed >0 && towerMove>10){
				towerSpeed *= -1;
			}
			
			if(towerSpeed <0 && towerMove<3){
				towerSpeed *= -1;
			}
			
			towerroot.transform.localPosition = tempTowerPos;
			
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	private bool isPuting = false;
	private Vector3 tempPutScale;
	private float r1;
	private float r2;
	private Color putColor;
	
	/// <summary>
	/// Drop effect. It resets the object to the saved cell, raises towerroot 10 units at 1.05
	/// scale, then lowers it by a fifth of that height (2 units) every 0.008 s while the scale
	/// shrinks about 0.01 per step. On landing it shakes the world view and fades the shared white
	/// ground image by 0.03 alpha every 0.01 s while the image grows, about 34 steps.
	/// </summary>
	public IEnumerator PutTower(bool isFinish=false){
		isPuting = true;
		
		// A finished upgrade deselects the object if it is the current selection, on whichever map
		// it belongs to.
		if(isFinish && menuMng.EqualSelectBuilding(this)){
			if(isRematch){
				menuMng.SetRematchSelectBuildingNull(true);
			}
			else{
				menuMng.SetSelectBuildingNull(true);
			}
		}
		
		row = before_row;
		col = before_col;
		res.y = -row*28;
		res.x = col*34;
		trans.localPosition = res;
		
		tempTowerPos = towerBeforePos;
		tempTowerPos.y +=10;
		towerroot.transform.localPosition = tempTowerPos;
		towerroot.transform.localScale = Vector3.one*1.05f;
		
		tempPutScale = towerroot.transform.localScale;
		
		menuMng.sprite_putimg.transform.localPosition = trans.localPosition + Vector3.right*size_col*34/2 + (-Vector3.up)*size_row*28/2f;
		menuMng.sprite_putimg.transform.localScale = Vector3.one;
		menuMng.sprite_putimg.SetSprite("whiteground_"+(size_row-1));	
		
		
		
		SetSortingDepth();
		
		yield return new WaitForSeconds(0.1f);
		
		r1 = Mathf.Abs((tempTowerPos.y - towerBeforePos.y)/5f);
		r2 = 0.00999999f;
		
		while(true){
			tempTowerPos.y -= r1;
			
			towerroot.transform.localPosition = tempTowerPos;
			
			tempPutScale.x -= r2;
			tempPutScale.y -= r2;
			
			towerroot.transform.localScale = tempPutScale;
			if(tempTowerPos.y <= towerBeforePos.y)
			{
				
				menuMng.worldShake.SetBeforePos();
				menuMng.worldShake.SetOption(5f, 50f);
				menuMng.worldShake.StartLTopRBottomShake(0.2f);
				
				towerroot.transform.localPosition = towerBeforePos;
				towerroot.transform.localScale = Vector3.one;	
				menuMng.sprite_putimg.gameObject.SetActive(true);
				menuMng.sprite_putimg.color = Color.white;
				break;
			}
			
			yield return new WaitForSeconds(0.008f);
		}
		
		AudioManager.Instance.Play((int)AudioManager._soundEffect.GROUND);
		
		putColor = Color.white;
		tempPutScale = Vector3.one;
		
		while(true){
			tempPutScale.x += 0.005f;
			tempPutScale.y += 0.005f;
			
			putColor.a -= 0.03f;
			
			menuMng.sprite_putimg.color = putColor;
			menuMng.sprite_putimg.transform.localScale = tempPutScale;
			
			if(putColor.a <= 0){
				menuMng.sprite_putimg.gameObject.SetActive(false);
				break;
			}
			
			yield return new WaitForSeconds(0.01f);
		}
		
		// isPuting is cleared here only for plain drops; the finish path clears it at the end of
		// FinishAnimation2.
		if(isFinish){
			StopCoroutine("FinishAnimation");
			StopCoroutine("FinishAnimation2");
			StartCoroutine("FinishAnimation");
		}
		else{
			isPuting = false;
		}
		
	}
	
	public bool IsTrigger(){
		if(triggermor!=null)
			return true;
		return false;
	}
	
	/// <summary>
	/// Manages the tutorial marker by building name. If the saved tutorialtrigger string lacks the
	/// building's |n| token and no marker exists, a bobbing tutotrigger sprite is created above the
	/// roof. If the token is present, an existing marker is destroyed. Names without a case are
	/// left unchanged.
	/// </summary>
	public void TriggerCheck(){
		//tutorial
		bool callTrigger = false;
		switch(myName){
		case "goldmine":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|1|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		case "foodmine":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|2|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		case "goldstorage":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|3|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		case "foodstorage":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|4|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		case "itemstorage":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|5|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		case "blacksmith":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|6|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		case "blackplace":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|7|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		case "movie":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|13|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		case "myzip":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|14|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		case "tent":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|17|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		case "guild":
			if(!SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|21|")){
				if(triggermor == null)
					callTrigger = true;
			}
			else{
				if(triggermor)
					Destroy(triggermor);
			}
			break;
		}
		
		if(callTrigger){
			GameObject mor = (GameObject)Instantiate(menuMng.buildMng.prefab_tileani);
			triggermor = mor.GetComponent<tk2dSprite>();
			mor.GetComponent<tk2dSprite>().Collection = menuMng.GetCollections("worldbuildingani");
			triggermor.SetSprite("tutotrigger");
			triggermor.SortingOrder = tower.SortingOrder + 7;
			
			mor.transform.parent = trans;
			mor.transform.localScale = new Vector2(0.7f,0.7f);
			mor.transform.localPosition = (DataBase.Instance.buildStatList[myName+"_"+level].height+15)*Vector3.up + Vector3.right*(34*size_col/2);
			
			StartCoroutine("moveObject", mor);
		}
		
	}
	
	
	
	/// <summary>
	/// Decides whether the roof hammer hint shows and re-arms itself every 3 seconds. Lab and
	/// blacksmith first ask the menu manager, which may set all three flags. Otherwise an upgrade
	/// exists when stats hold level+1 and the myzip level allows it. Towers also need the held
	/// count of item "400" to reach the next level's storage value, while other buildings need only
	/// gold.
	/// </summary>
	public void CheckUpgrade(){
		
		isCheckUpgrade = false;
		isCheckGray = false;
		isCheckUpgradeTerms = false;
		
		if(!SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myName+"_"+myCode)){
			if(GetBuildName() == "lab")
				menuMng.UIEffectCheck_Lab(GetLevel(), out isCheckUpgrade, out isCheckUpgradeTerms, out isCheckGray);
			else if(GetBuildName() == "blacksmith"){
				menuMng.UIEffectCheck_BlackSmith(GetLevel(), out isCheckUpgrade, out isCheckUpgradeTerms, out isCheckGray);
				
			}
			
			
			// The generic check runs only if the lab or blacksmith check did not already report an
			// upgrade.
			if(!isCheckUpgrade){
				if(GetBuildName() != "myzip"){
					if(DataBase.Instance.buildStatList.ContainsKey(GetBuildName()+"_"+(GetLevel()+1))){
						if(DataBase.Instance.buildStatList[GetBuildName()+"_"+(GetLevel()+1)].myziplevel <= SaveLoadManager.Instance.GetMyzipLevel()){
							isCheckUpgrade = true;
							if(SaveLoadManager.Instance.GetProperty("gold") >= DataBase.Instance.buildStatList[GetBuildName()+"_"+(GetLevel()+1)].price_gold){
								
								switch(GetBuildName()){
								case "arrowtower":
								case "boomtower":
								case "icemagictower":
								case "thornmagictower":
								case "firemagictower":
								case "electricmagictower":
									if(DataBase.Instance.buildStatList[GetBuildName()+"_"+(GetLevel()+1)].storage <= SaveLoadManager.Instance.GetItemCount("400"))
										isCheckUpgradeTerms=true;
									break;
								default:
									isCheckUpgradeTerms=true;
									break;
								}
							}
						}
					}
				}
				else{
					
					// myzip checks the stat's myziplevel against the player level instead of the
					// myzip level.
					if(DataBase.Instance.buildStatList.ContainsKey(GetBuildName()+"_"+(GetLevel()+1))){
						isCheckUpgrade = true;
						if(SaveLoadManager.Instance.GetProperty("gold") >= DataBase.Instance.buildStatList[GetBuildName()+"_"+(GetLevel()+1)].price_gold){
							if(DataBase.Instance.buildStatList[GetBuildName()+"_"+(GetLevel()+1)].myziplevel <= SaveLoadManager.Instance.GetPlayerLevel()){
								isCheckUpgradeTerms=true;
							}
							else{
								isCheckUpgradeTerms=false;
							}
						}
						else{
							isCheckUpgradeTerms=false;
						}
					}
				}
			}
		}		
		
		triggerhammer.gameObject.SetActive(false);
		triggerhammerback.gameObject.SetActive(false);
		
		
		// The buildon sprites are set after buildoff, so they win when both flags hold; the
		// rematch map always hides the hint.
		if(isCheckGray){
			triggerhammer.gameObject.SetActive(true);
			triggerhammerback.gameObject.SetActive(true);
			
			triggerhammer.SetSprite("buildoff_icon");
			triggerhammerback.SetSprite("buildoff_effect");
		}
		
		if(isCheckUpgrade && isCheckUpgradeTerms){
			triggerhammer.gameObject.SetActive(true);
			triggerhammerback.gameObject.SetActive(true);
			
			triggerhammer.SetSprite("buildon_icon");
			triggerhammerback.SetSprite("buildon_effect");
			
		}
		
		if(isRematch){
			triggerhammer.gameObject.SetActive(false);
			triggerhammerback.gameObject.SetActive(false);
		}		
		
		CancelInvoke("CheckUpgrade");
		Invoke("CheckUpgrade", 3.0f);
		
	}
	
	public void MoveTriggerMor(){
		if(triggermor!=null)
			StartCoroutine(moveObject(triggermor.gameObject));
	}
	/// <summary>
	/// Bobs an object 5 units up and back down in 10 steps each way, one step every 0.01 s, and
	/// keeps repeating.
	/// </summary>
	public IEnumerator moveObject(GameObject g){
		Vector2 pos = g.transform.localPosition;
		while(true){
			for(int i=0; i<10; i++){
				g.transform.localPosition = pos;
				pos += new Vector2(0, .5f);
				yield return new WaitForSeconds(0.01f);
			}
			for(int i=0; i<10; i++){
				g.transform.localPosition = pos;
				pos -= new Vector2(0, .5f);
				yield return new WaitForSeconds(0.01f);
			}
		}
	}
	
	
	
	/// <summary>
	/// Sets only the cell numbers; the transform and the fallback cell do not move.
	/// </summary>
	public void SetPosition(int _r, int _c){
		row = _r;
		col = _c;
	}
	
	public int GetRow(){
		return row;
	}
	
	public int GetCol(){
		return col;
	}
	
	public int GetTileType(){
		return tiletype;
	}
	
	private float tempx;
	private float tempy;
	private int row, col, before_row, before_col;
	private bool isNot;
	
	private Color updateColor;
	private Vector3 clickPos;
	
	/// <summary>
	/// Reads the current cell back from the transform and stores it as the fallback. The int cast
	/// happens before the division: x 170 and y -84 give col 5 and row 3.
	/// </summary>
	void Move(){
		
		isNot = false;
		
		tempx = trans.localPosition.x;
		tempy = trans.localPosition.y;
		
		col = (int)tempx/34;
		row = -((int)tempy/28);
		
		
		before_col = col;
		before_row = row;
		
		
	}
	
	/// <summary>
	/// Press handler. It is blocked during an upgrade, for multi-touch, and when the world camera
	/// ray hits UI or DontTouch. For a selected object it starts a drag: idle animations hide,
	/// stones and trees stay put, the current cell becomes the fallback, the map setter is called
	/// with 0 for that cell, and the manager's isDrag is cleared.
	/// </summary>
	void MouseDown(){		
		
		if(SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(myName+"_"+myCode))
			return;
		
		
		if(Input.touchCount >1)
			return;
		
		ray = uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hit = Physics.RaycastAll(ray);
		for(int i = 0; i < hit.Length; i++)
		{
			if (hit[i].collider.CompareTag("UI"))
			{
				return;
			}
			if (hit[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
			
		}
		
		if(myName=="goldmine" || myName == "foodmine"){
			CancelInvoke("CheckMine");
			CheckMine();
		}
		
		if(isSelected){
			
			// pos anchors the drag, so Update applies only the world-space movement since this
			// point.
			pos = uicamera.ScreenToWorldPoint(Input.mousePosition);
			
			for(int i=0; i<maxAniCount; i++){
				if(anilife[i])
					ani[i].gameObject.SetActive(false);
			}
			
			if(myKind != "tree" && myKind!="stone")
				move=true;
			
			Move();
			
			if(isRematch){
				menuMng.worldmap.SetRematchTile(row, col, tiletype, 0);
			}
			else{
				menuMng.worldmap.SetTile(row, col, tiletype, 0);
			}
			menuMng.isDrag=false;
		}
	}
	
	private bool isCheckUpgrade;
	private bool isCheckUpgradeTerms;
	private bool isCheckGray;
	
	/// <summary>
	/// Release handler. It restores the manager's isDrag and, if a drag was running, validates the
	/// drop.
	/// </summary>
	void MouseUp(){
		menuMng.isDrag = true;
		
		if(move){
			pos = uicamera.ScreenToWorldPoint(Input.mousePosition);
			
			UpBuildingCheck();
		}
	}
	
	private Vector3 pos, temp, res;
	private int touchFingerID;
	/// <summary>
	/// While dragging outside the tutorial, adds each frame's world-space pointer movement to
	/// tempx/tempy and snaps to the cell grid by truncation: moving from x 170 by +40 gives 210,
	/// col 6, placed at x 204. The footprint is tinted by the same bounds and occupancy test used
	/// at selection, and pos is reset so the next frame adds only new movement.
	/// </summary>
	void Update(){
		
		if(move && !menuMng.isTutoing){
			
			if (Input.GetMouseButton(0)){
				temp = uicamera.ScreenToWorldPoint(Input.mousePosition) - pos;
				
				tempy += temp.y;
				tempx += temp.x;
				
				row = (int)(-tempy/28);
				col = (int)(tempx/34);
				
				
				res.y = -row*28;
				res.x = col*34;
				
				
				isNot=false;
				
				if(isRematch){
					for(int i=0; i<size_row; i++){
						for(int j=0; j<size_col; j++){
							if(row + i -22 > 50 || col + j - 19 > 41 || row + i - 22 < 0 || col + j - 19 < 0){
								isNot=true;
							}else if(worldmap.rematchmap[row + i -22, col + j-19]!=0){
								isNot=true;
							}
						}
					}
				}
				else{
					for(int i=0; i<size_row; i++){
						for(int j=0; j<size_col; j++){
							if(row + i -22 > 50 || col + j - 19 > 41 || row + i - 22 < 0 || col + j - 19 < 0){
								isNot=true;
							}else if(worldmap.map[row + i -22, col + j-19]!=0){
								isNot=true;
							}
						}
					}
				}
				
				if(isNot){
					updateColor = Constants.BUILDCOLOR_RED;
				}
				else{
					updateColor = Constants.BUILDCOLOR_GREEN;
				}
				
				tile.color = updateColor;
				
				trans.localPosition = res;
				// The range rings follow the object's snapped position during the drag.
				menuMng.tileground.transform.localPosition = trans.localPosition + SaveLoadManager.Instance.GetBuildingCenterPos(myName+"_"+myCode);
				menuMng.tileground2.transform.localPosition = trans.localPosition + SaveLoadManager.Instance.GetBuildingCenterPos(myName+"_"+myCode);
				
				
				pos = uicamera.ScreenToWorldPoint(Input.mousePosition);
				
				
			}else if (Input.GetMouseButtonUp(0)){
				
				UpBuildingCheck();
				
			}
			
		}
	}
	
	/// <summary>
	/// Ends a drag. It re-reads the snapped cell from the transform, repeats the footprint test,
	/// and also rejects overlap with the NPC rectangle, whose corners are the footprint's map
	/// indexes times 2. A rejected drop snaps back to the fallback cell. An accepted move is saved
	/// through SetBuildingPos with BuildInfo_X as callback, or on the rematch map simply closes the
	/// info; before_row and before_col change only later, in Up.
	/// </summary>
	void UpBuildingCheck(){
		
		move=false;
		menuMng.isDrag = true;
		tile.color = updateColor;
		
		tempx = trans.localPosition.x;
		tempy = trans.localPosition.y;
		
		
		
		row = (int)(-tempy/28);
		col = (int)(tempx/34);
		
		res.y = -row*28;
		res.x = col*34;
		
		
		
		isNot=false;
		
		if(isRematch){
			for(int i=0; i<size_row; i++){
				for(int j=0; j<size_col; j++){
					if(row + i -22 > 50 || col + j - 19 > 41 || row + i - 22 < 0 || col + j - 19 < 0){
						isNot=true;
					}else if(worldmap.rematchmap[row + i -22, col + j-19]!=0){
						isNot=true;
					}
				}
			}
		}
		else{
			for(int i=0; i<size_row; i++){
				for(int j=0; j<size_col; j++){
					if(row + i -22 > 50 || col + j - 19 > 41 || row + i - 22 < 0 || col + j - 19 < 0){
						isNot=true;
					}else if(worldmap.map[row + i -22, col + j-19]!=0){
						isNot=true;
					}
				}
			}
		}
		
		
		//npc wall check
		if(menuMng.npcMng.CheckRect((row-22)*2, (col-19)*2, (row + size_row-22)*2, (col + size_col-19)*2)){
			// Overlapping the NPC rectangle fails the drop and opens a warning popup.
			isNot=true;
			
			
			
			menuMng.OpenPopupWindow(Language.Instance.GetText(296));
		}
		
		if(isNot){
			updateColor = Constants.BUILDCOLOR_RED;
		}
		else{
			updateColor = Constants.BUILDCOLOR_GREEN;
		}
		
		tile.color = updateColor;
		
		
		if(isNot){
			row = before_row;
			col = before_col;
			res.y = -row*28;
			res.x = col*34;
			trans.localPosition = res;
			menuMng.tileground.transform.localPosition = trans.localPosition + SaveLoadManager.Instance.GetBuildingCenterPos(myName+"_"+myCode);
			menuMng.tileground2.transform.localPosition = trans.localPosition + SaveLoadManager.Instance.GetBuildingCenterPos(myName+"_"+myCode);
		}
		else{
			// Nothing is saved when the drop lands on the cell the drag started from.
			if(row != before_row || col != before_col){
				if(isRematch) menuMng.BuildInfo_X();
				else StartCoroutine(SaveLoadManager.Instance.SetBuildingPos(myName, myCode, row, col, SaveLoadManager.Instance.GetBuildingLevel(myName, myCode), menuMng.BuildInfo_X));
			}
		}
	}
}
