/*
 * Moves a character or animal sprite around the friend map's tile grid and plays its
 * frame-by-frame animation. Init must run first: it sets the manager, tile, frame counts and
 * direction, then starts the animation coroutine. From idle, a random wander is scheduled, and
 * SetDirPos and MoveRoad walk an A* path one tile per tween before switching to a finish state. In
 * the hammer state the character keeps walking to random free tiles inside a building's footprint,
 * reading hammerIndex, so SetHammerIndex has to come before it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendNPC_Character : MonoBehaviour {
	
	private FriendMapManager menuMng;
	
	private string type;
	private string state;
	private string finishstate;
	private string myname;
	private string hammerType;
	private string hammerIndex;
    
    private int aninum;
	private int idlenum;
	private int walknum;
	private int hammernum;
	private int maxnum;
	
	private int angle;
	
	public tk2dSprite sprite;
	public tk2dSprite destroyimg;
	
	public Transform trans;
	public TweenPosition tweenPos;
	
	private int myRow;
	private int myCol;
	
	private int rand;
	
	private int randRow;
	private int randCol;
	
	private int[] startPoint = new int[2];
	private int[] endPoint = new int[2];
	
	private int temp1 = 0;
	private int tmep2= 0;
	private int temp3 = 0;
	private int temp4 = 0;
	
	private float dirTime;
	
	private int tempcol;
	private int temprow;
	
	private bool moveHammer = false;
	
	
	private List<Vector2> dirLoadList = new List<Vector2>();
	private Vector3 posTo;
	private Vector3 posFrom;
	
	private float tempAngle;
	
	public void Init(FriendMapManager _menu, string name, int _row, int _col) {
		menuMng=_menu;
		
		myRow = _row;
		myCol = _col;
		hammerIndex = string.Empty;
		hammerType = string.Empty;
		
		tweenPos.ResetToBeginning();
		// Tile-to-pixel mapping used throughout: x = 646 + col*17, y = -616 - row*14, so col 2,
		// row 3 gives (680, -658). With duration 0 the tween snaps straight to the tile.
		tweenPos.from = new Vector3(646+(myCol*17),-616+(myRow*-14),0);
		tweenPos.to = new Vector3(646+(myCol*17),-616+(myRow*-14),0);
		tweenPos.duration = 0;
		tweenPos.PlayForward();
		angle = Constants.MAPANIMAL_ANGLE[Random.Range(0,Constants.MAPANIMAL_ANGLE.Length)];
		// Negative y as sorting order gives sprites lower on screen a higher order than those
		// above them.
		sprite.SortingOrder = -(int)trans.localPosition.y;
		
		sprite.transform.localScale = Vector3.one*0.7f;
		
		myname = name;
		// Names not listed leave the frame counts at 0 and type unset. Animals get no hammernum,
		// so theirs stays 0.
		switch(name)
		{
			case "hark": case "frank": case "miho": case "drain":
				idlenum = 0;
				hammernum = 9;
				walknum = 9;
				type = "char";
				break;
			case "pig": case "squirrel":
				idlenum = 3;
				walknum = 3;
				type = "animal";
				break;
		}
		aninum=0;
		state="idle";

		StartCoroutine("AnimationLoop");
	}
	
	void Update() {
		// Sort order only needs refreshing while walking, because position only changes then.
		if(state == "walk")
		{
			sprite.SortingOrder = -(int)trans.localPosition.y;
		}
	}
	
	public void SetHammerIndex(string hamType, string ind)
	{
		hammerType = hamType;
		hammerIndex = ind;
	}
	
	private void SetMovePos()
	{
		GetRandTile();
		startPoint[0] = myCol;
		startPoint[1] = myRow;
		endPoint[0] = randCol;
		endPoint[1] = randRow;
		
		// Start and end points are stored as [col, row], while charmap is indexed [row, col].
		SetDirPos(new Astar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, "slowwalk", "idle");
	}
	
	/// <summary>
	/// Draws tiles within -10..+9 of the current tile, clamped to rows 0..101 and columns 0..83,
	/// until one has charmap value 0. It does not return if the area has no such tile.
	/// </summary>
	private void GetRandTile()
	{
		while(true)
		{
			randRow = Random.Range(myRow-10,myRow+10);
			randCol = Random.Range(myCol-10,myCol+10);
			if(randRow<0) randRow = 0;
			if(randCol<0) randCol = 0;
			if(randRow>=102) randRow = 101;
			if(randCol>=84) randCol = 83;
			if(menuMng.worldmap.charmap[randRow,randCol]==0){
				break;
			}
		}
	}
	
	public void SetState(string str) {
        switch (str) {
            case "idle":
                maxnum = idlenum;
				
				Invoke("SetMovePos",Random.Range(5,10));
				
                break;
            case "hammer":
				posTo = SaveLoadManager.Instance.GetBuildingCenterPos(hammerIndex);
				// Converts the building's grid position to tile units ((col-19)*2, (row-22)*2),
				// then to pixels plus the building-center offset. posTo is used only by GetAngle
				// so the character faces the building.
				posFrom = new Vector3((SaveLoadManager.Instance.GetBuildingPos(hammerIndex).col - 19)*2,(SaveLoadManager.Instance.GetBuildingPos(hammerIndex).row - 22)*2, 0f);
				posTo = new Vector3(646+(posFrom.x*17)+posTo.x, -616+(posFrom.y*-14)+posTo.y, 0);
				posFrom = trans.localPosition;
			GetAngle();
                maxnum = hammernum;
				moveHammer = false;
				// MoveHammer arms the moveHammer flag after 2 s, and CheckHammer checks once after
				// 0.5 s. Both are scheduled again each time a walk ends back in hammer.
				Invoke("MoveHammer",2);
				Invoke("CheckHammer",0.5f);
                break;
			
			case "walk":
				maxnum = walknum;
				break;
        }
        state = str;
        aninum = 0;
    }
	
	public void MoveHammer()
	{
		moveHammer = true;
	}
	
	/// <summary>
	/// Run by AnimationLoop at the end of a hammer frame cycle once armed. Rows range from row*2-44
	/// up to, not including, (row+size)*2-44. For example, building row 30 with tiletype 2 gives
	/// rows 16..19. A tiletype outside 1..5 keeps the previous size.
	/// </summary>
	private void RealMoveHammer()
	{
		if(state=="hammer")
		{
			startPoint[0] = myCol;
			startPoint[1] = myRow;
			switch(DataBase.Instance.buildinfoList[SaveLoadManager.Instance.GetBuildingType_Index(hammerIndex).Split('_')[0]].tiletype)
			{
				case 1:
					tempcol = 1;
					temprow = 1;
					break;
				case 2:
					tempcol = 2;
					temprow = 2;
					break;
				case 3:
					tempcol = 3;
					temprow = 3;
					break;
				case 4:
					tempcol = 4;
					temprow = 4;
					break;
				case 5:
					tempcol = 5;
					temprow = 5;
					break;
			}
			while(true)
			{
				randRow = Random.Range(SaveLoadManager.Instance.GetBuildingPos(hammerIndex).row*2-44,(SaveLoadManager.Instance.GetBuildingPos(hammerIndex).row+temprow)*2-44);
				randCol = Random.Range(SaveLoadManager.Instance.GetBuildingPos(hammerIndex).col*2-38,(SaveLoadManager.Instance.GetBuildingPos(hammerIndex).col+tempcol)*2-38);
				if(menuMng.worldmap.charmap[randRow,randCol]==0){
					break;
				}
			}
			endPoint[0] = randCol;
			endPoint[1] = randRow;
		
			moveHammer = false;
			SetDirPos(new Astar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, "buildwalk", "hammer");
			Invoke("MoveHammer",2);
		}
	}
	
	public void CheckHammer()
	{
		if(state != "hammer")
			return;
		// Only upgrades are checked: once the upgrade list no longer holds this building, the
		// character drops the job and goes idle.
		switch(hammerType)
		{
			case "upgrade":
				if(!SaveLoadManager.Instance.FriendBuildingUpgradeList.ContainsKey(hammerIndex))
				{
					hammerType = string.Empty;
					hammerIndex = string.Empty;
					SetState("idle");
				}
				break;
		}
	}
	
	public void SetDirPos(List<Vector2> templist, string _moveType, string _finishState)
	{
		// Cancels a pending wander so the idle timer cannot start a second path during this walk.
		CancelInvoke("SetMovePos");
		
		
		dirLoadList = templist;
		finishstate = _finishState;
		SetState("walk");
		
		// Any other move type keeps the previous step time.
		if(_moveType=="slowwalk")
		{
			dirTime = 0.2f;
		}
		else if(_moveType=="buildwalk")
		{
			dirTime = 0.05f;
		}
		
		MoveRoad();
	}
	
	/// <summary>
	/// Each call tweens one waypoint and registers itself as the tween's finish callback, so the
	/// calls chain until the list is empty. An empty A* result goes straight to the finish state.
	/// </summary>
	void MoveRoad()
	{
		
		
		if(dirLoadList.Count>0)
		{
			posFrom = new Vector3(646+(myCol*17),-616+(myRow*-14),0);
			posTo = new Vector3(646+(dirLoadList[0].x*17),-616+(dirLoadList[0].y*-14),0);
			
			tweenPos.ResetToBeginning();
			tweenPos.from = posFrom;
			tweenPos.to = posTo;
			tweenPos.duration = dirTime;
			tweenPos.eventReceiver = gameObject;
			tweenPos.callWhenFinished = "MoveRoad";
			tweenPos.PlayForward();
			
			// The tile is updated when a step starts, not when the tween ends.
			myRow = (int)dirLoadList[0].y;
			myCol = (int)dirLoadList[0].x;
		
			dirLoadList.RemoveAt(0);
			GetAngle();
		}
		else
		{
			tweenPos.enabled = false;
			SetState(finishstate);
		}
	}
	
	private void GetAngle()
	{
		// Computes 90 minus the returned angle and wraps it into 0..360. It then picks one of 16
		// sectors of 22.5°, each centered on a multiple of 22.5. For example, 45 falls in
		// 33.75..56.25 and gives index 2.
		tempAngle = (360-DataBase.Instance.GetAngle(posFrom,posTo)-270);
		if(tempAngle<0)
		{
			tempAngle+=360;
		}
		if(tempAngle>360)
		{
			tempAngle-=360;
		}
		if((tempAngle>=348.75f)||(tempAngle<11.25f))
		{
			angle = Constants.MAPANIMAL_ANGLE[0];
		}
		else if((tempAngle>=11.25f)&&(tempAngle<33.75f))
		{
			angle = Constants.MAPANIMAL_ANGLE[1];
		}
		else if((tempAngle>=33.75f)&&(tempAngle<56.25f))
		{
			angle = Constants.MAPANIMAL_ANGLE[2];
		}
		else if((tempAngle>=56.25f)&&(tempAngle<78.75f))
		{
			angle = Constants.MAPANIMAL_ANGLE[3];
		}
		else if((tempAngle>=78.75f)&&(tempAngle<101.25f))
		{
			angle = Constants.MAPANIMAL_ANGLE[4];
		}
		else if((tempAngle>=101.25f)&&(tempAngle<123.75f))
		{
			angle = Constants.MAPANIMAL_ANGLE[5];
		}
		else if((tempAngle>=123.75f)&&(tempAngle<146.25f))
		{
			angle = Constants.MAPANIMAL_ANGLE[6];
		}
		else if((tempAngle>=146.25f)&&(tempAngle<168.75f))
		{
			angle = Constants.MAPANIMAL_ANGLE[7];
		}
		else if((tempAngle>=168.75f)&&(tempAngle<191.25f))
		{
			angle = Constants.MAPANIMAL_ANGLE[8];
		}
		else if((tempAngle>=191.25f)&&(tempAngle<213.75f))
		{
			angle = Constants.MAPANIMAL_ANGLE[9];
		}
		else if((tempAngle>=213.75f)&&(tempAngle<236.25f))
		{
			angle = Constants.MAPANIMAL_ANGLE[10];
		}
		else if((tempAngle>=236.25f)&&(tempAngle<258.75f))
		{
			angle = Constants.MAPANIMAL_ANGLE[11];
		}
		else if((tempAngle>=258.75f)&&(tempAngle<281.25f))
		{
			angle = Constants.MAPANIMAL_ANGLE[12];
		}
		else if((tempAngle>=281.25f)&&(tempAngle<303.75f))
		{
			angle = Constants.MAPANIMAL_ANGLE[13];
		}
		else if((tempAngle>=303.75f)&&(tempAngle<326.25f))
		{
			angle = Constants.MAPANIMAL_ANGLE[14];
		}
		else if((tempAngle>=326.25f)&&(tempAngle<348.75f))
		{
			angle = Constants.MAPANIMAL_ANGLE[15];
		}
	}
	
	/// <summary>
	/// Shows frame "name_state_angle_n" every 0.05 s and wraps after maxnum, so 9 gives ten frames
	/// in 0.5 s. Hammer moves are only started at a wrap, so a swing cycle is never cut short.
	/// </summary>
	IEnumerator AnimationLoop() {
        while (true) {
            sprite.SetSprite(myname+"_"+state+"_"+angle+"_"+aninum);
            yield return new WaitForSeconds(0.05f);
            aninum+=1;
            if (aninum > maxnum) {
                if (state == "hammer") {
					if(moveHammer)
					{
						RealMoveHammer();
					}
                }
                aninum = 0;
            }
        }
    }
	
	/// <summary>
	/// Returns the tile of the current or last step target.
	/// </summary>
	public int GetMyCol()
	{
		return myCol;
	}
	
	public int GetMyRow()
	{
		return myRow;
	}
	
	public string GetHammerIndex()
	{
		return hammerIndex;
	}
	
	public string GetState()
	{
		return state;
	}
}
