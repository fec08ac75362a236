/*
 * Shows a draggable placement preview for rebuilding a building on the rematch map. Init sets the
 * footprint, sprites and starting cell, and starts a bobbing tower animation. Down records the
 * pointer, then Update moves the preview cell by cell while the button is held and colors it by
 * whether the spot is free. Create places the building through buildMng only when every covered
 * cell is free, while Close cancels it. SetCreatePos or SetCreatePosNotFix must be called before
 * Init for a preset cell to apply.
 */
using UnityEngine;
using System.Collections;

public class RematchCreateBuilding : MonoBehaviour {

	public tk2dSprite tile, tower;
	public GameObject btn_x;
	public GameObject btn_o;
	public GameObject backInfo;
	public Camera uicamera;
	public WorldMap worldmap;
	private Transform trans;
	private int size_row, size_col;
	public bool down = false;
	private Ray ray;
	private string buildkind, buildcode;
	private int tiletype;
	private string spritename;
	public MenuManager menuMng;
	private Vector3 towerBeforePos;
	
	private int buildlevel;
	
	/// <summary>
	/// callok is passed on to RematchCreate when placement succeeds. callno is invoked when the
	/// preview is closed.
	/// </summary>
	private SaveLoadManager.CallBack_Void callok, callno;
	private int gold;
	public void Init(string _buildcode, string _buildkind, int _tiletype, string _name, int _level, SaveLoadManager.CallBack_Void callback_ok, SaveLoadManager.CallBack_Void callback_no)
	{
		menuMng.gridRoot.gameObject.SetActive (true);
		menuMng.buildMng.DisableRematchTile();
		callok = callback_ok;
		callno = callback_no;
		buildcode = _buildcode;
		buildkind = _buildkind;
		tiletype = _tiletype;
		spritename = _name;
		buildlevel = _level;
		trans = transform;
		// The preview starts at the world camera's local position and is then snapped to a cell.
		// Cells are 34 wide and 28 high, and rows grow downward along negative y.
		trans.localPosition = menuMng.worldcamera.transform.localPosition;
		tempx = trans.localPosition.x;
		tempy = trans.localPosition.y;
		tile.GetComponent<tk2dUIItem>().registerPressFromChildren = true;
		tile.GetComponent<tk2dUIItem>().isHoverEnabled = true;
		// A preset cell from SetCreatePos or SetCreatePosNotFix overrides the camera position, and
		// dragMng's LerpMove is started toward that cell.
		if(isFixPos || isFixPosNot){
			col = (int)tutopos.x;
			row = (int)tutopos.y;
			tempx = (col)*34;
			tempy = -row*28;
			menuMng.dragMng.StartCoroutine(menuMng.dragMng.LerpMove(new Vector3((col)*34,-(row)*28,0)));
		}else{
			// The casts truncate toward zero, so tempx 100 gives col 2 (x 68), and tempy -60 gives
			// row 2 (y -56).
			col = (int)tempx / 34;
			row = -(int)tempy / 28;
		}
		
		res.y = -row*28;
		res.x = col*34;
		trans.localPosition = res;
		// Types 2 to 5 give square footprints of 2x2 to 5x5 cells. Any other value keeps the sizes
		// from an earlier call.
		switch(_tiletype)
		{
		case 2:
			size_row = 2;
			size_col = 2;
			tile.SetSprite ("ground_1");
			break;
		case 3:
			size_row = 3;
			size_col = 3;
			tile.SetSprite ("ground_2");
			break;
		case 4:
			size_row = 4;
			size_col = 4;
			tile.SetSprite ("ground_3");
			break;
		case 5:
			size_row = 5;
			size_col = 5;
			tile.SetSprite ("ground_4");
			break;
		}
		// Level 0 is raised to 1 so that the stats key, for example name_1, can be built from it.
		if(buildlevel==0)
			buildlevel=1;
		
		if((DataBase.Instance.buildinfoList[_name] as BuildingInfoData).type=="deco")
		{
			if(_name=="statueaibattle"){
				tower.SetSprite("state_aibattle_hark");
			}else if(_name=="statueinfinity"){
				tower.SetSprite("state_infinity_hark");
			}else{
				tower.SetSprite (_name);
			}
		}
		else
		{
			if(_name=="movie")
				tower.SetSprite("movie");
			else
				tower.SetSprite (_name+"_"+(DataBase.Instance.buildStatList[_name+"_"+buildlevel] as BuildStatData).imglevel+"_default");
		}
		tower.transform.localPosition = new Vector3((DataBase.Instance.buildinfoList[_name] as BuildingInfoData).x,(DataBase.Instance.buildinfoList[_name] as BuildingInfoData).y,0);
		// This is the resting offset that TowerAnimation bobs around.
		towerBeforePos = tower.transform.localPosition;
		btn_x.transform.localPosition = new Vector3(0,50,0);
		btn_o.transform.localPosition = new Vector3(34*size_col-45,50,0);
		
		
		tile.GetComponent<BoxCollider>().size = new Vector3((size_col*34),(size_row*28),1);
		// The tile hangs down and to the right of its anchor, so the collider center is offset by
		// half the footprint, using negative y.
		tile.GetComponent<BoxCollider>().center = new Vector3((size_col*34)/2,-(size_row*28)/2,1);
		tile.SortingOrder = 3000;
		tower.SortingOrder = 3001;
		// 설치 불가능하면 붉은색
		isNot = false;
		for(int i=0; i<size_row; i++)
		{
			for(int j=0; j<size_col; j++)
			{
				// Grid cell (row, col) maps to rematchmap[row-22, col-19]. Any covered cell
				// outside rows 22..72 or columns 19..60, or with a nonzero map value, blocks
				// placement.
				if( (row+i - 22 > 50) || (col+j - 19 > 41) || (row+i - 22 < 0) || (col+j- 19 < 0) )
				{
					isNot = true;
				}
				else if(worldmap.rematchmap[row+i-22,col+j-19] != 0)
				{
					isNot = true;
				}
			}
		}
		
		if(isNot)
		{
			tile.color = Constants.BUILDCOLOR_RED;
		}
		else
		{
			tile.color = Constants.BUILDCOLOR_GREEN;
		}
		
		backInfo.transform.localPosition = new Vector3(size_col*34/2,-(size_row*28)-50,0);
		btn_o.transform.localPosition = backInfo.transform.localPosition + new Vector3(-50,-6,0);
		btn_x.transform.localPosition = backInfo.transform.localPosition + new Vector3(50,-6,0);
		
		
		// Stopping the coroutine and clearing the flag lets the guard in TowerAnimation admit a
		// fresh start.
		StopCoroutine("TowerAnimation");
		isTowerAning = false;
		
		menuMng.gridRoot.gameObject.SetActive (true);
		StartCoroutine("TowerAnimation");
	}
	
	private void Down()
	{
		isNot = false;
		// This world point is the baseline for the first drag delta in Update.
		pos = uicamera.ScreenToWorldPoint(Input.mousePosition);
		down = true;
	}
	public void Create()
	{
		isNot = false;
		for(int i=0; i<size_row; i++)
		{
			for(int j=0; j<size_col; j++)
			{
				if( (row+i - 22 > 50) || (col+j - 19 > 41) || (row+i - 22 < 0) || (col+j- 19 < 0) )
				{
					isNot = true;
				}
				else if(worldmap.rematchmap[row+i-22,col+j-19] != 0)
				{
					isNot = true;
				}
			}
		}
		// A blocked spot leaves the preview open and does nothing else.
		if(!isNot)
		{
			menuMng.buildMng.RematchCreate(buildkind, spritename, tiletype, row, col, buildlevel, buildcode, callok);
			down = false;
			StopCoroutine("TowerAnimation");
			gameObject.SetActive(false);
			isFixPos = false;
			isFixPosNot = false;
		}
	}
	
	
	private int row, col;
	private Vector3 pos, temp, res;
	private float tempx, tempy;
	private bool isNot = false;
	
	private float towerMove, towerSpeed;
	private Vector3 tempTowerPos;
	private bool isTowerAning=false;
	IEnumerator TowerAnimation()
	{
		if(isTowerAning)
			yield break;
		isTowerAning = true;
		// The tower first jumps 10 units up and pauses 0.3 s. Then it moves 0.5 every 0.02 s and
		// turns back above an offset of 10 and below 3. Starting from 10, the first step reaches
		// 10.5 and flips downward.
		tempTowerPos = towerBeforePos;
		tempTowerPos.y += 10;
		towerMove = 10f;
		tower.transform.localPosition = tempTowerPos;
		towerSpeed = 0.5f;
		yield return new WaitForSeconds(0.3f);
		while(true){
			towerMove += towerSpeed;
			tempTowerPos.y += towerSpeed;
			if(towerSpeed>0 && towerMove>10)
				towerSpeed *= -1;
			if(towerSpeed<0 && towerMove<3)
				towerSpeed *= -1;
			tower.transform.localPosition = tempTowerPos;
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	Vector2 tutopos;
	bool isFixPos = false;
	bool isFixPosNot = false;
	/// <summary>
	/// This locks the preview to the given cell, because Update ignores drags while isFixPos is
	/// set.
	/// </summary>
	public void SetCreatePos(int _row, int _col)
	{
		isFixPos = true;
		tutopos.x = _col;
		tutopos.y = _row;
	}
	/// <summary>
	/// This presets the cell but still lets the user drag.
	/// </summary>
	public void SetCreatePosNotFix(int _row, int _col)
	{
		isFixPosNot = true;
		tutopos.x = _col;
		tutopos.y = _row;
		
	}
	public void Close()
	{
		ray = menuMng.uicamera.ScreenPointToRay (Input.mousePosition);
		RaycastHit[] hit = Physics.RaycastAll(ray);
		// A tap that lands on a UI or DontTouch collider does not cancel the preview.
		foreach(RaycastHit t in hit){
			if(t.collider.CompareTag ("UI")||t.collider.CompareTag ("DontTouch")){
				return;
			}
		}
		if(callno != null)
			callno();
		isFixPos = false;
		isFixPosNot = false;
		AudioManager.Instance.Play(9, false, "effect", 1, -1, false, 0);
		menuMng.buildMng.EnableRematchTile();
		down = false;
		StopCoroutine("TowerAnimation");
		menuMng.gridRoot.gameObject.SetActive (false);
		gameObject.SetActive(false);
	}
	void Update()
	{
		if(down && !menuMng.isTutoing)
		{
			if(isFixPos)
				return;
			if(Input.GetMouseButton(0))
			{
				// Deltas are added to the unsnapped tempx and tempy, so slow drags that are
				// smaller than a cell still add up. pos is reset each frame to keep the delta per
				// frame.
				temp = uicamera.ScreenToWorldPoint(Input.mousePosition) - pos;
				tempy += temp.y;
				tempx += temp.x;
				row = (int)-tempy / 28;
				col = (int)tempx / 34;
				res.y = -row*28;
				res.x = col*34;
				
				// 설치 불가능하면 붉은색
				isNot = false;
				for(int i=0; i<size_row; i++)
				{
					for(int j=0; j<size_col; j++)
					{
						if( (row+i - 22 > 50) || (col+j - 19 > 41) || (row+i - 22 < 0) || (col+j- 19 < 0) )
						{
							isNot = true;
						}
						else if(worldmap.rematchmap[row+i-22,col+j-19] != 0)
						{
							isNot = true;
						}
					}
				}
				
				if(isNot)
				{
					tile.color = Constants.BUILDCOLOR_RED;
				}
				else
				{
					tile.color = Constants.BUILDCOLOR_GREEN;
				}
				trans.localPosition = res;
				backInfo.transform.localPosition = new Vector3(size_col*34/2,-(size_row*28)-50,0);
				btn_o.transform.localPosition = backInfo.transform.localPosition + new Vector3(-50,-6,0);
				btn_x.transform.localPosition = backInfo.transform.localPosition + new Vector3(50,-6,0);
				pos = uicamera.ScreenToWorldPoint(Input.mousePosition);
			}
			if(Input.GetMouseButtonUp(0))
			{
				down = false;
				// These are set again on release, the same way Init sets them.
				tile.GetComponent<tk2dUIItem>().registerPressFromChildren = true;
				tile.GetComponent<tk2dUIItem>().isHoverEnabled = true;
			}
		}
	}
}
