/*
 * Runs one character, animal or enemy walking on the map grid. Init places it on a tile, sets
 * per-name frame counts and starts AnimationLoop, which builds sprite names from aniname,
 * spritename, angle and aninum. SetState is the hub: it cancels pending Invokes and schedules what
 * comes next. Idle schedules a random wander, hammer works at a building or kill target, and walk
 * plays a path. Astar paths are consumed one tile per tween by MoveRoad, whose finish callback
 * calls itself again. Deletion runs through SetDead, the SaveLoadManager callback
 * UpUpDeleteResult, a countdown gauge, and DestroyEffect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public  class NPC_Character : MonoBehaviour
{
	private MenuManager menuMng;
	
	public string state;
	public string hammerType;		//build, upgrade, kill, delete
	public string hammerIndex;		//index , deleteKey, animalname_row_col
	
	private string type;			//char, animal, enemy
	private string finishstate;
	
	private string aniname;
	private string myname;
	private int aninum;
	private int idlenum, walknum, hammernum, maxnum;
	
	private int angle;
	public tk2dSprite sprite;
	public tk2dSprite destroyimg;
	
	public tk2dSprite guage_back;
	public tk2dTextMesh textmesh;
	public tk2dClippedSprite guage_in;
	public Transform trans;
	public TweenPosition tweenPos;
	
	private int myRow = 0;
	private int myCol = 0;
	private int rand = 0;
	private bool isDead = false;
	private string myDeleteKey;
	private float myKillTime;
	private string myDeadResType = string.Empty;
	private int myDeadValue;
	
	private int randRow;
	private int randCol;
	
	private int temp1, tmep2, temp3, temp4;
	
	private float dirTime;
	private string spritename = string.Empty;
	private List<Vector2> dirLoadList = new List<Vector2>();
	
	private int tempcol;
	private int temprow;
	
	/// <summary>
	/// Clip rectangle for guage_in; DeadTimeAni shrinks only its width.
	/// </summary>
	private Rect r = new Rect(0,0,1,1);
	
	/// <summary>
	/// Set by the delayed MoveHammer Invoke and read by AnimationLoop, so repositioning near a
	/// building waits for the end of a swing cycle.
	/// </summary>
	private bool moveHammer = false;
	
	/// <summary>
	/// Both arrays hold [col, row], the order passed to Astar.
	/// </summary>
	private int[] startPoint = new int[2];
	private int[] endPoint = new int[2];

	private Vector3 posTo = new Vector3();
	private Vector3 posFrom = new Vector3();
	/// <summary>
	/// Last state applied, so SetState can ignore a repeated request without resetting timers.
	/// </summary>
	private string beforestate = string.Empty;
	
	private float tempAngle = 0f;
	
	private Color tempColor = new Color();
	private float colorTime = 0f;
	private Color initColor = new Color(0.2745f, 0.2745f, 0.2745f, 1f);
	private bool colorGo = false;
	
	/// <summary>
	/// Grid bounds used to clamp random target tiles to rows 0..101 and cols 0..83.
	/// </summary>
	private int screenFinalRow = 102;
	private int screenFinalCol = 84;
		
	/// <summary>
	/// A tile maps to local position (646 + col*17, -616 - row*14); for example, row 2, col 3 gives
	/// (697, -644). The zero-length tween snaps the object there. Names missing from the switch
	/// keep frame counts of 0 and an unset type, so SetDead ignores them.
	/// </summary>
	public void Init(MenuManager _menu, string name, int _row, int _col)
	{
		menuMng = _menu;
		myRow = _row;
		myCol = _col;
		
		myDeleteKey = string.Empty;
		isDead = false;
		
		hammerIndex = string.Empty;
		hammerType = string.Empty;
				
		if(guage_back) guage_back.gameObject.SetActive(false);
		if(guage_in) guage_in.gameObject.SetActive(false);
		if(textmesh) textmesh.gameObject.SetActive(false);
		
		tweenPos.ResetToBeginning();
		tweenPos.from = new Vector3(646f + myCol*17f, -616f + myRow*-14f, 0f);
		tweenPos.to = new Vector3(646f + myCol*17f, -616f + myRow*-14f, 0f);		
		tweenPos.duration = 0f;
		tweenPos.PlayForward();
		
		angle = Constants.MAPANIMAL_ANGLE[Random.Range(0, Constants.MAPANIMAL_ANGLE.Length)];
		
		// Lower on screen means a more negative y and a higher order, so nearer characters draw on
		// top; y -644 gives order 644.
		sprite.SortingOrder = -(int)(trans.localPosition.y);
		sprite.transform.localScale = Vector3.one * 0.7f;
		
		myname = name;
		
		aniname = name;
		aninum = 0;
		state = "idle";
		spritename = state;
		
		// The counts are the last frame index, not the frame count; for example, walknum 9 plays
		// frames 0..9. Only "char" names set hammernum. Enemy sprites drop the "mob-" prefix from
		// their name.
		switch(name)
		{
			case "hark":
				idlenum = 0;
				hammernum = 9;
				walknum = 9;
				type = "char";
				break;
			case "frank":
				
				idlenum = 0;
				hammernum = 9;
				walknum = 9;
				type = "char";
				break;
			case "miho":
				idlenum = 0;
				hammernum = 9;
				walknum = 9;
				type = "char";
				break;
			case "drain":
				idlenum = 0;
				hammernum = 9;
				walknum = 9;
				type = "char";
				break;
				
			case "pig":
				idlenum = 3;
				walknum = 3;
				type = "animal";
				break;
			case "squirrel":
				idlenum = 3;
				walknum = 3;
				type = "animal";
				break;
				
			case "mob-shieldelemental":
				aniname = "shieldelemental";
				walknum = 8;
				idlenum = 0;
				type = "enemy";
				spritename = "walk";
				break;
		
			case "mob-goblinwarrior":
				aniname = "goblinwarrior";
				walknum = 8;
				idlenum = 0;
				type = "enemy";
				spritename = "walk";
				break;
		}
		
		// Started by name so SetState("dead") can stop it with StopCoroutine("AnimationLoop").
		StartCoroutine("AnimationLoop");
	}
	
	public void StartAnimation()
	{
		StartCoroutine("AnimationLoop");	
	}
	
	public string GetAnimalName()
	{
		return myname;	
	}
	
	/// <summary>
	/// Ignored once deletion has begun or while a building is being placed. Otherwise it opens the
	/// info panel and starts the pulsing highlight that PutAnimal stops.
	/// </summary>
	void Hit()
	{
		if(isDead) return;
		if(menuMng.tempBuilding.gameObject.activeSelf) return;
		
		menuMng.SetBuildInfo(0, false, string.Empty);
		menuMng.SetBuildInfo(1, true, "deleteanimal");
		menuMng.SetBuildInfo(2, false, string.Empty);
		
		menuMng.OpenAnimalInfo(myname, this);
		
		StartCoroutine("SelectAnimation");
	}
	
	/// <summary>
	/// Refused with a popup when one more construction would exceed the character count. isDead is
	/// set before the asynchronous server call so repeated taps send only one request. For animals,
	/// NoDead is the failure callback that clears it again. An enemy name such as
	/// "mob-goblinwarrior" is sent as "goblinwarrior".
	/// </summary>
	public void SetDead()
	{
		if(menuMng.GetNowConstructCount() + 1 > SaveLoadManager.Instance.GetCharCount())
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(585));
			return;
		}
		
		if(!isDead)
		{	
			if(type == "animal")
			{
				if(myDeleteKey == string.Empty && !SaveLoadManager.Instance.killList.ContainsKey(myname + "_" + myRow + "_" + myCol) )
				{
					isDead = true;
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.PigDelete(myname, UpUpDeleteResult, NoDead));	
				}
			}
			else if(type == "enemy")
			{
				if(myDeleteKey == string.Empty && !SaveLoadManager.Instance.killList.ContainsKey(myname + "_" + myRow + "_" + myCol) )
				{
					isDead = true;
					SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.QuestMobDelete(myname.Split('-')[1], UpUpDeleteResult));
				}
			}
		}
	}
	
	public void NoDead()
	{
		isDead = false;	
	}
	
	/// <summary>
	/// Plays "dead_0" to "dead_4" at 0.05 s each, then removes the killList entry and refreshes the
	/// menu. If a reward type was set, a result label floats up 50 units/s while alpha falls 1.5/s,
	/// reaching 0 after about 0.67 s. The object then destroys itself.
	/// </summary>
	IEnumerator DestroyEffect()
	{
		destroyimg.gameObject.SetActive(true);
		destroyimg.SortingOrder = sprite.SortingOrder;
		guage_back.gameObject.SetActive(false);
		guage_in.gameObject.SetActive(false);
		textmesh.gameObject.SetActive(false);
		
		int deadnum = 0;
		
		while(true)
		{
			destroyimg.SetSprite("dead_" + deadnum);
			
			yield return new WaitForSeconds(0.05f);
			
			deadnum++;
			
			if(deadnum > 4)
			{
				destroyimg.gameObject.SetActive(false);
				break;
			}
		}
		
		SaveLoadManager.Instance.killList.Remove(myDeleteKey);
		menuMng.EqualSelectAnimalX(this);
		
		menuMng.RefreshMoney();
		menuMng.npcMng.DeleteBuildCheck();
		
		if(myDeadResType != string.Empty)
		{
			GameObject g = (GameObject)Instantiate(menuMng.worldmap.prefab_deleteresult);
			g.transform.parent = transform;
			g.transform.localPosition = Vector3.up * 14f + Vector3.right * 17f;
			g.transform.localScale = Vector3.one;
			
			g.transform.Find("label").GetComponent<tk2dTextMesh>().text = myDeadValue.ToString();
			g.transform.Find("icon").GetComponent<tk2dSprite>().SetSprite("bigitem_" + myDeadResType);
			
			Color upTempColor = Color.white;
			
			while(true)
			{
				if(g == null) break;
				
				Vector3 tempPos = g.transform.localPosition;
				tempPos.y += Time.deltaTime * 50f;
				g.transform.localPosition = tempPos;
				upTempColor.a -= Time.deltaTime * 1.5f;
				
				g.transform.Find("icon").GetComponent<tk2dSprite>().color = upTempColor;
				g.transform.Find("label").GetComponent<tk2dTextMesh>().color = upTempColor;
				
				if(upTempColor.a <= 0f) break;
				
				yield return new WaitForSeconds(0.02f);
			}
			
			Destroy(g);
		}
		
		Destroy(this.gameObject);
	}
	
	public string GetDeadVlueType()
	{
		return myDeadResType;
	}
	
	public int GetDeadValueCount()
	{
		return myDeadValue;	
	}
	
	/// <summary>
	/// Success callback for the delete request. The key name_row_col goes into killList, where a
	/// character whose hammerType is "kill" and whose hammerIndex is that key finds this object.
	/// "deadyield" freezes movement and shows the gauge at the full killtime, in seconds.
	/// </summary>
	void UpUpDeleteResult(string resType, int value, int killtime)
	{
		myDeleteKey = myname + "_" + myRow + "_" + myCol;
		myKillTime = (float)killtime;
		SaveLoadManager.Instance.killList.Add(myDeleteKey, this);
		SetState("deadyield");
		
		menuMng.RefreshCharCount();
		menuMng.npcMng.BuildCheck();
		myDeadResType = resType;
		myDeadValue = value;
		EnableGuage();
	}
	
	public void RealDeadStart()
	{
		StartCoroutine("DeadTimeAni");
	}
	
	/// <summary>
	/// Has no effect during "deadyield" and "dead", so the countdown gauge stays visible.
	/// </summary>
	public void DisableGuage()
	{
		if(state == "deadyield" || state == "dead") return;
		
		if(guage_back) guage_back.gameObject.SetActive(false);
		if(guage_in) guage_in.gameObject.SetActive(false);
		if(textmesh) textmesh.gameObject.SetActive(false);	
	}
	 
	public void EnableGuage()
	{
		if(guage_back) guage_back.gameObject.SetActive(true);
		if(guage_in)guage_in.gameObject.SetActive(true);
		if(textmesh)
		{
			textmesh.gameObject.SetActive(true);
			// Hours and minutes are always 0 and seconds are not wrapped; a killtime of 75 shows
			// "00:00:75".
			textmesh.text = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, (int)myKillTime);	
		}
	}
	
	/// <summary>
	/// Started from a character entering "hammer" on this key. The bar width is remaining/total;
	/// with myKillTime 5, after 2 s it is 0.6.
	/// </summary>
	IEnumerator DeadTimeAni()
	{
		float tempKillTime = myKillTime;
		
		while(true)
		{
			yield return new WaitForSeconds(0.1f);
			tempKillTime -= 0.1f;
			
			// Clamping to exactly 0 makes the equality test below reachable despite float drift
			// from repeated 0.1 steps.
			if(tempKillTime < 0f) tempKillTime = 0f;

			r.width = tempKillTime/myKillTime;
			guage_in.ClipRect = r;
			
			textmesh.text = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, (int)tempKillTime);
			
			if(tempKillTime == 0)
			{
				RealDead();
				break;
			}
		}	
	}
	
	private void RealDead()
	{
		SetState("dead");
		sprite.gameObject.SetActive(false);
		StartCoroutine("DestroyEffect");	
	}
	
	/// <summary>
	/// Sorting changes only while moving, so it is recomputed only in "walk", and the gauge parts
	/// are layered just above the sprite.
	/// </summary>
	private void Update()
	{
		if(state == "walk")
		{
			sprite.SortingOrder = -(int)(trans.localPosition.y);
			
			if(guage_back) guage_back.SortingOrder = sprite.SortingOrder + 1;
			if(guage_in) guage_in.SortingOrder = sprite.SortingOrder + 2;
			if(textmesh) textmesh.SortingOrder = sprite.SortingOrder + 3;
		}
	}
	
	public void SetHammerIndex(string hamType, string ind)
	{
		hammerType = hamType;
		hammerIndex = ind;	
	}
	
	/// <summary>
	/// Invoked 5 to 9 s after entering idle. Walks slowly to a random free tile nearby, then idles
	/// again, which schedules the next wander.
	/// </summary>
	private void SetMovePos()
	{
		GetRandTile();
		
		startPoint[0] = myCol;
		startPoint[1] = myRow;
		
		endPoint[0] = randCol;
		endPoint[1] = randRow;

		Astar astar = new Astar(menuMng.worldmap.charmap, startPoint, endPoint, "EuclideanFree");
		
		SetDirPos(astar.result, "slowwalk", "idle");
	}
	
	/// <summary>
	/// Integer Random.Range excludes its maximum, so offsets run from -10 to 9 before clamping;
	/// myRow 3 gives -7..12, and negatives clamp to 0. Repeats until charmap holds 0 at that cell.
	/// </summary>
	private void GetRandTile()
	{
		int rand = 0;
		
		while(true)
		{
			randRow = Random.Range(myRow - 10, myRow + 10);
			randCol = Random.Range(myCol - 10, myCol + 10);
			
			if(randRow < 0) randRow = 0;
			if(randCol < 0) randCol = 0;
				
			if(randRow >= screenFinalRow) randRow = screenFinalRow - 1;
			if(randCol >= screenFinalCol) randCol = screenFinalCol - 1;

			rand++;
			
			if(menuMng.worldmap.charmap[randRow, randCol] == 0)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Polled every second for idle characters. A non-empty hammerIndex from SetHammerIndex sends
	/// the character to work.
	/// </summary>
	void CheckIdleBuild()
	{
		if(state != "dead" && state != "hammer" && hammerIndex != string.Empty)
		{
			SetState("hammer");
		}	
	}
	
	/// <summary>
	/// Only the four named Invokes are cancelled here; "deadyield" and "dead" cancel all of them.
	/// Resetting aninum restarts the frame sequence for the new state.
	/// </summary>
	public void SetState(string str)
	{
		if(beforestate == str) return;
		
		spritename = str;
		
		CancelInvoke("SetMovePos");
		CancelInvoke("MoveHammer");
		CancelInvoke("CheckHammer");
		CancelInvoke("CheckIdleBuild");

		switch(str)
		{
			case "deadyield":
				spritename = "idle";
				// Also stops the repeating CheckIdleBuild, so a deleted animal never resumes.
				CancelInvoke();
				tweenPos.enabled = false;
				maxnum = idlenum;
				break;
			
			case "idle":
				maxnum = idlenum;
				if(type == "char")
				{
					InvokeRepeating("CheckIdleBuild", 0.1f, 1f);
					menuMng.RefreshCharCount();
				}
				Invoke("SetMovePos", (float)Random.Range(5, 10));
				break;
			 
			// For a building, the grid position (col - 19, row - 22) * 2 becomes a character tile,
			// plus the building's center offset; col 20, row 23 gives (680 + cx, -644 + cy). posTo
			// only sets facing here. For "kill", the character faces the target and starts its
			// countdown.
			case "hammer":					
				if(hammerType != "kill")
				{
					posTo = SaveLoadManager.Instance.GetBuildingCenterPos(hammerIndex);
					posFrom = new Vector3((SaveLoadManager.Instance.GetBuildingPos(hammerIndex).col - 19) * 2,(SaveLoadManager.Instance.GetBuildingPos(hammerIndex).row - 22) * 2, 0f);
					
					posTo = new Vector3(646f + posFrom.x*17f + posTo.x, -616f + posFrom.y*-14f + posTo.y, 0f);
					posFrom = trans.localPosition;
				}
				else
				{
					posFrom = trans.localPosition;
					posTo = SaveLoadManager.Instance.killList[hammerIndex].transform.localPosition;
					SaveLoadManager.Instance.killList[hammerIndex].RealDeadStart();
				}
				
				GetAngle();
				
				maxnum = hammernum;
				moveHammer = false;
				// CheckHammer is scheduled once for each entry into "hammer"; each return from a
				// building walk enters "hammer" again, which schedules it again.
				Invoke("MoveHammer", 2f);
				Invoke("CheckHammer", 0.5f);
				
				break;
				
			case "walk":
				maxnum = walknum;
				break;
				
			// Freezes the sprite on frame 0 of walk (enemies) or idle at the current angle.
			case "dead":
				StopCoroutine("AnimationLoop");
				tweenPos.enabled = false;
				CancelInvoke();
				
				if(type == "enemy")
					sprite.SetSprite(aniname + "_walk_" + angle + "_0");
				else
					sprite.SetSprite(aniname + "_idle_" + angle + "_0");
				
				break;			
		}
		
		if(type == "enemy")
		{
			spritename = "walk";
		}
		
		state = str;
		beforestate = state;
		aninum = 0;
	}
	
	public void MoveHammer()
	{
		moveHammer = true;	
	}
	
	/// <summary>
	/// Picks a random free tile inside the building footprint. Building row r covers character rows
	/// 2r-44 to 2(r+size)-45; row 25 with tiletype 2 gives rows 6..9. Columns use offset 38 the
	/// same way. The character walks there at 0.03 s per tile and then resumes "hammer".
	/// </summary>
	private void RealMoveHammer()
	{
		if(state != "hammer") return;
	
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
			randRow = Random.Range(SaveLoadManager.Instance.GetBuildingPos(hammerIndex).row * 2 - 44,(SaveLoadManager.Instance.GetBuildingPos(hammerIndex).row + temprow) * 2 - 44);
			randCol = Random.Range(SaveLoadManager.Instance.GetBuildingPos(hammerIndex).col * 2 - 38, (SaveLoadManager.Instance.GetBuildingPos(hammerIndex).col + tempcol) * 2 - 38);
			
			if(menuMng.worldmap.charmap[randRow, randCol] == 0) break;
		}
		
		endPoint[0] = randCol;
		endPoint[1] = randRow;
		
		moveHammer = false;
		
		Astar astar = new Astar(menuMng.worldmap.charmap, startPoint, endPoint, "EuclideanFree");
		SetDirPos(astar.result, "buildwalk", "hammer");
		
		Invoke("MoveHammer", 2f);
	}
	
	/// <summary>
	/// Ends the job once SaveLoadManager's list for this hammerType no longer holds hammerIndex;
	/// other types are left unchanged.
	/// </summary>
	public void CheckHammer()
	{
		if(state != "hammer") return;
		
		switch(hammerType)
		{
			case "kill":
				if(!SaveLoadManager.Instance.killList.ContainsKey(hammerIndex))
				{					
					hammerType = string.Empty;
					hammerIndex = string.Empty;
					SetState("idle");
				}
				break;
			
			case "upgrade":
				if(!SaveLoadManager.Instance.buildingUpgradeList.ContainsKey(hammerIndex))
				{
					hammerType = string.Empty;
					hammerIndex = string.Empty;
					SetState("idle");
				}
				break;
			
			case "delete":
				if(!SaveLoadManager.Instance.decoDeleteList.ContainsKey(hammerIndex))
				{
					hammerType = string.Empty;
					hammerIndex = string.Empty;
					SetState("idle");
				}
				break;			
		}	
	}
	
	/// <summary>
	/// dirTime is seconds per tile: 0.2 for "slowwalk" and 0.03 for the other listed kinds. An
	/// unlisted kind keeps the previous value.
	/// </summary>
	public void SetDirPos(List<Vector2> templist, string _moveType, string _finishState)
	{
		CancelInvoke("SetMovePos");
		dirLoadList = templist;
		finishstate = _finishState;
		SetState("walk");
		
		if(_moveType == "slowwalk")
			dirTime = 0.2f;
		else if(_moveType == "buildwalk")
			dirTime = 0.03f;
		else if(_moveType == "killwalk")
			dirTime = 0.03f;
		else if(_moveType == "escapewalk")
			dirTime = 0.03f;
		
		MoveRoad();
	}
	
	/// <summary>
	/// Path entries are (x = col, y = row). myRow/myCol jump to the destination tile as the tween
	/// starts, so the grid position leads the drawn one. An empty path switches straight to
	/// finishstate.
	/// </summary>
	private void MoveRoad()
	{
		if(dirLoadList.Count > 0)
		{
			posFrom = new Vector3(646f + myCol*17f, -616f + myRow*-14f, 0f);
			posTo = new Vector3(646f + dirLoadList[0].x*17f, -616f + dirLoadList[0].y*-14f, 0f);
			
			tweenPos.ResetToBeginning();
			tweenPos.from = posFrom;
			tweenPos.to = posTo;
			tweenPos.duration = dirTime;
			
			tweenPos.eventReceiver = gameObject;
			tweenPos.callWhenFinished = "MoveRoad";
			tweenPos.PlayForward();
			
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
		// Turns the DataBase angle a into 90 - a, wrapped into 0..360. For example, a = 0 gives
		// 90, which falls in sector 4.
		tempAngle = 360 - DataBase.Instance.GetAngle(posFrom, posTo) - 270f;
		
		if(tempAngle < 0) tempAngle += 360f;
		if(tempAngle > 360) tempAngle -= 360f;
	
		// Sixteen 22.5° sectors centered on multiples of 22.5°; 30° lands in sector 1 (11.25 to
		// 33.75).
		if(tempAngle >= 348.75f || tempAngle < 11.25f) angle = Constants.MAPANIMAL_ANGLE[0];
		else if(tempAngle >= 11.25f && tempAngle < 33.75f) angle = Constants.MAPANIMAL_ANGLE[1];
		else if(tempAngle >= 33.75f && tempAngle < 56.25f) angle = Constants.MAPANIMAL_ANGLE[2];
		else if(tempAngle >= 56.25f && tempAngle < 78.75f) angle = Constants.MAPANIMAL_ANGLE[3];
		else if(tempAngle >= 78.75f && tempAngle < 101.25f) angle = Constants.MAPANIMAL_ANGLE[4];
		else if(tempAngle >= 101.25f && tempAngle < 123.75f) angle = Constants.MAPANIMAL_ANGLE[5];
		else if(tempAngle >= 123.75f && tempAngle < 146.25f) angle = Constants.MAPANIMAL_ANGLE[6];
		else if(tempAngle >= 146.25f && tempAngle < 168.75f) angle = Constants.MAPANIMAL_ANGLE[7];
		else if(tempAngle >= 168.75f && tempAngle < 191.25f) angle = Constants.MAPANIMAL_ANGLE[8];
		else if(tempAngle >= 191.25f && tempAngle < 213.75f) angle = Constants.MAPANIMAL_ANGLE[9];
		else if(tempAngle >= 213.75f && tempAngle < 236.25f) angle = Constants.MAPANIMAL_ANGLE[10];
		else if(tempAngle >= 236.25f && tempAngle < 258.75f) angle = Constants.MAPANIMAL_ANGLE[11];
		else if(tempAngle >= 258.75f && tempAngle < 281.25f) angle = Constants.MAPANIMAL_ANGLE[12];
		else if(tempAngle >= 281.25f && tempAngle < 303.75f) angle = Constants.MAPANIMAL_ANGLE[13];
		else if(tempAngle >= 303.75f && tempAngle < 326.25f) angle = Constants.MAPANIMAL_ANGLE[14];
		else if(tempAngle >= 326.25f && tempAngle < 348.75f) angle = Constants.MAPANIMAL_ANGLE[15];
	}
	
	/// <summary>
	/// If not working and the local position lies within x tempx..tempw and y temph..tempy, it
	/// stops and recovers its tile by inverting the tile mapping (y -644 gives row 2). It then
	/// walks quickly to a random free tile outside rows startrow..endrow and cols startcol..endcol.
	/// </summary>
	public void CheckEscape(int tempx, int tempw, int tempy, int temph, int startrow, int startcol, int endrow, int endcol)
	{
		if(state == "hammer") return;
		
		if(trans.localPosition.x >= tempx)
		{
			if(trans.localPosition.x <= tempw)
			{
				if(trans.localPosition.y <= tempy)
				{
					if(trans.localPosition.y >= temph)
					{
						CancelInvoke("SetMovePos");
						tweenPos.enabled = false;
						
						myCol = (int)((trans.localPosition.x - 646f)/17f);
						myRow = -(int)((trans.localPosition.y - -616f)/14f);
						
						while(true)
						{
							randRow = Random.Range(myRow - 10, myRow + 10);
							randCol = Random.Range(myCol - 10, myCol + 10);
							
							if(randRow < 0) randRow = 0;
							if(randCol < 0) randCol = 0;
								
							if(randRow >= screenFinalRow) randRow = screenFinalRow-1;
							if(randCol >= screenFinalCol) randCol = screenFinalCol-1;

							if(randRow >= startrow && randRow <= endrow && randCol >= startcol && randCol <= endcol) continue;
							
							if(menuMng.worldmap.charmap[randRow, randCol] == 0)
							{
								break;
							}
						}
						
						startPoint[0] = myCol;
						startPoint[1] = myRow;
						
						endPoint[0] = randCol;
						endPoint[1] = randRow;
						
						dirLoadList.Clear();
						Astar astar = new Astar(menuMng.worldmap.charmap, startPoint, endPoint, "EuclideanFree");	
						SetDirPos(astar.result, "escapewalk", "idle");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Each frame lasts 0.05 s; with hammernum 9 a swing is 10 frames, or 0.5 s. Building
	/// repositioning happens only at cycle ends and never for "kill".
	/// </summary>
	private IEnumerator AnimationLoop()
	{
		while(true)
		{	
			sprite.SetSprite(aniname + "_" + spritename + "_" + angle + "_" + aninum);
			yield return new WaitForSeconds(0.05f);
			aninum++;
		
			if(aninum > maxnum)
			{
				if(state == "hammer" && moveHammer && hammerType != "kill")
				{
					RealMoveHammer();
				}
				
				aninum = 0;
			}
		}
	}
	
	/// <summary>
	/// Pulses between white and grey by 0.065 every 0.03 s. Lerp clamps t at 1, so the sixteenth
	/// step (1.04) equals the target exactly and flips direction, about 0.48 s each way. It runs
	/// until PutAnimal.
	/// </summary>
	private IEnumerator SelectAnimation()
	{
		colorGo = true;
		colorTime = 0f;

		tempColor  = new Color(0.2745f, 0.2745f, 0.2745f, 1f);
		initColor = new Color(0.2745f, 0.2745f, 0.2745f, 1f);
		
		while(true)
		{
			colorTime += 0.065f;
			
			if(colorGo)
			{
				tempColor.r = Mathf.Lerp(Color.white.r, initColor.r, colorTime);
				tempColor.g = Mathf.Lerp(Color.white.g, initColor.g, colorTime);
				tempColor.b = Mathf.Lerp(Color.white.b, initColor.b, colorTime);
				
				if(tempColor == initColor)
				{
					colorTime = 0f;
					colorGo = false;
				}
			}
			else
			{
				tempColor.r = Mathf.Lerp(initColor.r, Color.white.r, colorTime);
				tempColor.g = Mathf.Lerp(initColor.g, Color.white.g, colorTime);
				tempColor.b = Mathf.Lerp(initColor.b, Color.white.b, colorTime);
				
				if(tempColor == Color.white)
				{
					colorTime = 0f;
					colorGo = true;
				}	
			}
			
			sprite.color = tempColor;
			
			yield return new WaitForSeconds(0.03f);	
		}
	}
		
	/// <summary>
	/// Stops the highlight from Hit and restores the normal color.
	/// </summary>
	public void PutAnimal()
	{
		StopCoroutine("SelectAnimation");
		sprite.color = Color.white;	
	}
	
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
