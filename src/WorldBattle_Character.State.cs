/*
 * Chooses what a battle unit attacks, routes it there on the character grid, and switches its
 * animation and movement state. FindBuilding scans the live buildings for the nearest one,
 * preferring a requested category. GoAttackBuilding then picks the closest corner of that
 * building's footprint and passes an A* path to SetDirPos, which sets the step delay and calls
 * SetState and MoveRoad. CheckAttack is the recurring decision step: it drops dead, moved or
 * same-side targets and searches again through SetFindTarget. Shared fields such as startPoint,
 * endPoint, select_buildindex, attackType and searchTrans carry results between these calls, so a
 * selection must be made before GoAttackBuilding runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class WorldBattle_Character : MonoBehaviour {

	//빌딩 경로 찾기
	public void FindBuilding(string firstTarget = "") {
		// Dead or exiting units never search, so the previous selection fields stay untouched.
		if(state == "dead") {
			return;
		}
		
		if(isExit) {
			return;
		}

		//시작점만 잡는다.
		startPoint[0] = myCol;
		startPoint[1] = myRow;

		// The 10000 sentinels let any real distance win the first comparison. Clearing both
		// indexes means a search that finds nothing leaves select_buildindex empty, and
		// GoAttackBuilding checks for that.
		tempdis = 10000f;
		tempFirstdis = 10000f;
		firstselect_buildindex = string.Empty;
		select_buildindex = string.Empty;
		enemyBuild = null;
		
		// Grid to screen: x = col*17+544, y = row*-14-616. For example, col 2 and row 3 give (578,
		// -658). Building positions use the same formula, so the distances compare like for like.
		solidier_pos = new Vector3((float)((myCol * 17) + 544), (float)((myRow * -14) - 616), 0);
		
		enu = menuMng.buildMng.realBuildingList.GetEnumerator();
		while(enu.MoveNext()) {
			temp_buildname = enu.Current.Value.GetBuildName();
			temp_buildtarget = string.Empty;
			// "movie" and "guild" buildings and "deco" kinds are never targets.
			if(temp_buildname == "movie" || temp_buildname == "guild") {
				continue;
			}
			else {
				//구조물은 패쓰
				if(enu.Current.Value.GetKind() == "deco") {
					continue;
				}
				else if(enu.Current.Value.GetKind() == "attack") {
					// The category tag is matched against firstTarget: "attack" kinds become
					// "attack", the five listed resource buildings become "storage", and
					// everything else stays empty.
					temp_buildtarget = "attack";
				}
				else {
					switch(temp_buildname) {
						case "goldmine":
						case "foodmine":
						case "goldstorage":
						case "foodstorage":
						case "itemstorage":
							temp_buildtarget = "storage";
							break;
					}
				}
			}
			
			// The key "name_index" is the lookup key for both realBuildingList and
			// SaveLoadManager.
			temp_buildindex = temp_buildname + "_" + enu.Current.Value.GetIndex();
			
			if(menuMng.buildMng.realBuildingList[temp_buildindex].GetDead()) {
				continue;
			}
			
			// tiletype 1 to 5 gives a square footprint of that size. Any other value leaves
			// sizecol/sizerow from the previous building in the loop.
			switch(DataBase.Instance.buildinfoList[temp_buildname].tiletype) {
				case 1:
					sizecol = 1;
					sizerow = 1;
					break;
				case 2:
					sizecol = 2;
					sizerow = 2;
					break;
				case 3:
					sizecol = 3;
					sizerow = 3;
					break;
				case 4:
					sizecol = 4;
					sizerow = 4;
					break;
				case 5:
					sizecol = 5;
					sizerow = 5;
					break;
			}
			
			
			// Maps the footprint centre onto the same grid as myRow/myCol. Integer division rounds
			// size/2 down, so row 10 with size 3 gives (10+1)*2 = 22, minus MAPTILE_ROW.
			buildrow = ((SaveLoadManager.Instance.GetBuildingPos(temp_buildindex).row + (sizerow / 2)) * 2) - MAPTILE_ROW;
			buildcol = ((SaveLoadManager.Instance.GetBuildingPos(temp_buildindex).col + (sizecol / 2)) * 2) - MAPTILE_COL;

			build_pos = new Vector3((float)((buildcol * 17) + 544), (float)((buildrow * -14) - 616), 0);
			
			// The comparison is strict, so among equally distant buildings the first one
			// enumerated wins.
			if(Vector3.Distance(solidier_pos, build_pos) < tempdis) {
				tempdis = Vector3.Distance(solidier_pos, build_pos);
				selectbuild_pos = build_pos;
				select_buildindex = temp_buildindex;
				selectsizerow = sizerow;
				selectsizecol = sizecol;
			}

			// With the default empty firstTarget, untagged buildings match the tag test, but the
			// inner check stops them being recorded as preferred.
			if(temp_buildtarget == firstTarget) {
				if(firstTarget != string.Empty) {
					if(Vector3.Distance(solidier_pos, build_pos) < tempFirstdis) {
						tempFirstdis = Vector3.Distance(solidier_pos, build_pos);
						firstselectbuild_pos = build_pos;
						firstselect_buildindex = temp_buildindex;
						firstselectsizerow = sizerow;
						firstselectsizecol = sizecol;
					}
				}
			}
		}
		// A building in the requested category overrides the overall nearest one and clears any
		// unit target.
		if(firstselect_buildindex != string.Empty) {
			searchTrans = null;
			searchSolScript = null;
			selectbuild_pos = firstselectbuild_pos;
			select_buildindex = firstselect_buildindex;
			selectsizerow = firstselectsizerow;
			selectsizecol = firstselectsizecol;
		}
	}


	/// <summary>
	/// Only guards against dead or exiting units; the search itself fills
	/// searchTrans/searchSolScript.
	/// </summary>
	void FindSolidier () {
		if(state == "dead") {
			return;
		}
		
		if(isExit) {
			return;
		}
		SearchNearSolidier();
	}

	// 빌딩사이즈 설정
	void SetTileSize (int tiletype) {
		// Same 1-to-5 square mapping as in FindBuilding, but it writes size_row/size_col, which
		// the corner search reads.
		switch(tiletype) {
			case 1:
				size_row = 1;
				size_col = 1;
				break;
			case 2:
				size_row = 2;
				size_col = 2;
				break;
			case 3:
				size_row = 3;
				size_col = 3;
				break;
			case 4:
				size_row = 4;
				size_col = 4;
				break;
			case 5:
				size_row = 5;
				size_col = 5;
				break;
		}
	}

	//빌딩공격으로 변환
	void GoAttackBuilding () {
		if(state == "dead") {
			return;
		}

		if(isExit) {
			return;
		}

		//빌딩을 공격할 수 있다면
		if(select_buildindex != string.Empty) {
			searchTrans = null;
			searchSolScript = null;
			enemyBuild = menuMng.buildMng.realBuildingList[select_buildindex].gameObject;
			selectBuildScript = enemyBuild.GetComponent<WorldBattle_Building>();
			SetTileSize(selectBuildScript.tiletype);
			
			findbuildrow = selectBuildScript.row;
			findbuildcol = selectBuildScript.col;
			
			checkdir = 10000;
			
			mypos = new Vector3(myCol, myRow, 0);
			
			int plusrow = 0;
			int pluscol = 0;
			
			// Each offset pair is 0 or 2*size-1, which gives the four corners of the footprint on
			// the doubled grid. For size 2 the offsets are 0 and 3.
			for(int i=0; i<2; i++) {
				if(i == 0) {plusrow = 0;}
				else if(i == 1) {
					plusrow = (size_row * 2) - 1;
				}
				for(int k=0; k<2; k++) {
					if(k == 0) {pluscol = 0;}
					else if(k == 1) {
						pluscol = (size_col * 2) - 1;
					}
					
					
					//4모서리만 구할거
					newpos = new Vector3((findbuildcol * 2) + pluscol - MAPTILE_COL, (findbuildrow * 2) + plusrow - MAPTILE_ROW, 0);
					
					tempcheckdir = Vector3.Distance(mypos, newpos);
					
					// Strict comparison, so on a tie the earlier corner in loop order (offset 0,0
					// first) is kept.
					if(checkdir > tempcheckdir) {
						checkdir = tempcheckdir;
						randrow = (findbuildrow * 2) + plusrow - MAPTILE_ROW;
						randcol = (findbuildcol * 2) + pluscol - MAPTILE_COL;
					}
				}
			}
			
			endPoint[0] = randcol;
			endPoint[1] = randrow;
			//이 건물이 내가 클릭해서 온 건물인지 판단
			if(hereBuilding != null) {
				if(select_buildindex == hereBuilding.GetBuildName() + "_" + hereBuilding.GetIndex()) {
					HerePoint[0] = randcol;
					HerePoint[1] = randrow;
				}
			}
			// Marks the attack as "building" so CheckAttack handles it in its building branch.
			SetAttackInfo("building", select_buildindex);

			dirstate = "attack";
			realstate = "attack";
			realEndPoint[0] = randcol;
			realEndPoint[1] = randrow;
			AStartHard();

			// Builds the path from startPoint to the chosen corner. The unit walks now and takes
			// dirstate "attack" as its finish state.
			SetDirPos(new WorldBattle_AStar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, dirstate, "walk");
		}
	}


	//솔져공격으로 변환
	void GoAttackSolidier () {
		if(state == "dead") {return;}
		
		if(isExit) {
			return;
		}
		
		//타겟을 찾으면 건물 타겟 초기화
		if(searchTrans != null) {
			select_buildindex = string.Empty;
			enemyBuild = null;
			AttackUnit();
		}
	}
	/// <summary>
	/// Ignored while already airborne or knocked back, or while any immunity flag is set; otherwise
	/// the path is dropped before AirboneMove starts.
	/// </summary>
	public void SetAirbone() {
		if(state == "airbone") {
			return;
		}
		if(state == "knockback") {
			return;
		}
		if(buff_egnore_statebad || egnore_statebad || isInvincible || egnore_airbone) {
			return;
		}
		dirLoadList.Clear();
		SetPosZero();
		SetState("airbone");
	}
	public void SetKnockBack (Vector3 bulletPos) {
		if(buff_egnore_statebad || egnore_statebad || isInvincible || egnore_knockback) {
			return;
		}
		// Dead, stunned, frozen, airborne or already knocked-back units cannot be knocked back
		// again.
		if(state == "dead" || state == "stun" || state == "icicle" || state == "knockback" || state == "airbone") {
			return;
		}
		dirLoadList.Clear();
		SetPosZero();

		// Converts the angle to the bullet into a knock direction, then wraps it once into 0..360.
		// For example, GetAngle 30 gives 360-30-270 = 60.
		tempAngle = 360 - DataBase.Instance.GetAngle(base.transform.localPosition, bulletPos) - 270;
		
		
		if(tempAngle < 0) {
			tempAngle = tempAngle + 360;
		}
		if(tempAngle > 360) {
			tempAngle = tempAngle - 360;
		}
		
		//앵글 조정
		if(tempAngle >= (348.75f) || tempAngle < (11.25f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[0];
		}
		else if(tempAngle >= (11.25f) && tempAngle < (33.75f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[1];
		}
		else if(tempAngle >= (33.75f) && tempAngle < (56.25f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[2];
		}
		else if(tempAngle >= (56.25f) && tempAngle < (78.75f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[3];
		}
		else if(tempAngle >= (78.75f) && tempAngle < (101.25f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[4];
		}
		else if(tempAngle >= (101.25f) && tempAngle < (123.75f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[5];
		}
		else if(tempAngle >= (123.75f) && tempAngle < (146.25f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[6];
		}
		else if(tempAngle >= (146.25f) && tempAngle < (168.75f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[7];
		}
		else if(tempAngle >= (168.75f) && tempAngle < (191.25f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[8];
		}
		else if(tempAngle >= (191.25f) && tempAngle < (213.75f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[9];
		}
		else if(tempAngle >= (213.75f) && tempAngle < (236.25f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[10];
		}
		else if(tempAngle >= (236.25f) && tempAngle < (258.75f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[11];
		}
		else if(tempAngle >= (258.75f) && tempAngle < (281.25f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[12];
		}
		else if(tempAngle >= (281.25f) && tempAngle < (303.75f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[13];
		}
		else if(tempAngle >= (303.75f) && tempAngle < (326.25f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[14];
		}
		else if(tempAngle >= (326.25f) && tempAngle < (348.75f)) {
			knockAngle = Constants.MAPANIMAL_ANGLE[15];
		}
		
		startPoint[0] = myCol;
		startPoint[1] = myRow;
		
		// Two neighbouring angle values share each of the eight neighbour cells; for example, 90
		// or 112 moves one column left. A knockAngle not listed leaves endPoint as it was.
		switch(knockAngle) {
			case 0:
			case 22:
				endPoint[0] = myCol;
				endPoint[1] = myRow + 1;
				break;
			case 45:
			case 67:
				endPoint[0] = myCol - 1;
				endPoint[1] = myRow + 1;
				break;
			case 90:
			case 112:
				endPoint[0] = myCol - 1;
				endPoint[1] = myRow;
				break;
			case 135:
			case 151:
				endPoint[0] = myCol - 1;
				endPoint[1] = myRow - 1;
				break;
			case 180:
			case 202:
				endPoint[0] = myCol;
				endPoint[1] = myRow - 1;
				break;
			case 225:
			case 247:
				endPoint[0] = myCol + 1;
				endPoint[1] = myRow - 1;
				break;
			case 270:
			case 292:
				endPoint[0] = myCol + 1;
				endPoint[1] = myRow;
				break;
			case 315:
			case 337:
				endPoint[0] = myCol + 1;
				endPoint[1] = myRow + 1;
				break;
		}
		
		// charmap is indexed [row, col]. If the target cell holds 1, the unit stays in its own
		// cell.
		if(menuMng.worldmap.charmap[endPoint[1], endPoint[0]] == 1) {
			endPoint[0] = myCol;
			endPoint[1] = myRow;
		}

		// 한자리 옮기고 멈춤
		dirstate = "idle";
		SetState("knockback");
	}

	public void SetState(string str) {
		if(state == "dead") {
			return;
		}
		// Repeated requests for the same state are ignored. This also stops the nested
		// SetState("knockback") from SetDirPos from running this switch again.
		if(str == beforestr) {
			return;
		}
		beforestr = str;

		// The sprite name defaults to the state name; branches below override it with "idle",
		// "walk" or "show".
		spritename = str;

		CancelInvoke("MoveAttack");
		// Every state change cancels a pending MoveAttack and re-arms the attack cooldown if it is
		// not already pending or ready.
		SetAttackPossibleInit();
		aniLoopTime = 0.05f;

		// state is assigned before the switch, so after "dead" every later call returns at the
		// top.
		state = str;
		switch(str) {
			case "none":
				// Clears the queued path and stops movement.
				dirLoadList.Clear();
				SetPosZero();
				if(myname == "skeleton") {
					spritename = "show";
				}
				else {
					spritename = "idle";
				}
				aniLoopTime = 0.2f;
				maxnum = idlenum;
				break;
			
			case "deadyield":
				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				aniLoopTime = 0.2f;
				// Cancels every pending Invoke on this component, including AttackPossible.
				CancelInvoke();
				SetPosZero();
				maxnum = idlenum;
				break;
			
			case "findtarget":
				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				aniLoopTime = 0.2f;
				maxnum = idlenum;
				break;
			
			case "idle":
				aniLoopTime = 0.2f;
				maxnum = idlenum;
				if(myname == "skeleton") {
					spritename = "walk";
				}
				break;
			
			case "attackready":
				aniLoopTime = 0.2f;
				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				maxnum = idlenum;
				break;
			case "attackidle":
				aniLoopTime = 0.2f;
				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				maxnum = idlenum;
				break;

			case "attack":
				// Turns the unit toward its target before the attack frames play.
				AttackPosScaleCheck();
				switch(myname) {
					case "shieldelemental":
						AudioManager.Instance.Play(60, false, "effect", 4, -1, false, 0.0f);
						break;
				}
				maxnum = attacknum;
				break;
			case "icicle":
				aniLoopTime = 0.2f;
				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				// Crowd-control states use maxnum 0 instead of one of the
				// idlenum/walknum/attacknum counts.
				maxnum = 0;
				break;
			case "knockback":
				aniLoopTime = 0.2f;
				
				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				maxnum = 0;
				// Paths to the endPoint chosen in SetKnockBack. The resulting SetDirPos call
				// re-enters SetState with the same string and returns early.
				SetDirPos(new WorldBattle_AStar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, dirstate, "knockback");

				break;
			case "sky":
				dirLoadList.Clear();
				SetPosZero();
				angle = 0;
				// Puts the sprite at the start offset (100, 42) that SkyMove lerps from.
				sprite.transform.localPosition = new Vector3(100f, 42f, 0f);
				sprite.transform.localScale = Vector3.one;
				bashimg.color = Color.white;
				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				bashimg.SetSprite("sol_balloon");
				maxnum = 0;
				aniLoopTime = 0.2f;
				StartCoroutine("SkyMove");
				break;
			case "airbone":
				aniLoopTime = 0.2f;
				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				maxnum = 0;
				StartCoroutine("AirboneMove");
				break;
			case "stun":
				aniLoopTime = 0.2f;
				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				maxnum = 0;
				break;
			case "wake":
				aniLoopTime = 0.2f;
				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				maxnum = 0;
				break;
			case "walk":
				maxnum = walknum;
				break;
			case "exit":
				aniLoopTime = 0.2f;

				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				maxnum = idlenum;
				break;
			case "refind":
				break;
				
			case "show":
				dirLoadList.Clear();
				SetPosZero();
				aniLoopTime = 0.05f;
				maxnum = shownum;

				if(myname == "skeleton") {
					sprite.transform.localPosition = new Vector3(0f, -17f, 0f);
					// Skeletons appear facing one of the four diagonals, picked at random.
					switch(Random.Range(0, 4)) {
						case 0:
							angle = 45;
							break;
						case 1:
							angle = 135;
							break;
						case 2:
							angle = 225;
							break;
						case 3:
							angle = 315;
							break;
					}
				}
				break;
			
			case "dead":
				StopCoroutine("AnimationLoop");
				SetPosZero();
				CancelInvoke();
				// The unit's side decides which manager method records the death.
				if(enemyType == "our") {
					menuMng.npcMng.Dead(this);
				}
				else if(enemyType == "enemy") {
					menuMng.npcMng.AIDead(this);
				}

				if(myname == "skeleton") {
					spritename = "walk";
				}
				else {
					spritename = "idle";
				}
				// Freezes on frame 0 of the walk sprite for the current angle, since AnimationLoop
				// has been stopped.
				sprite.SetSprite(aniname + "_walk_" + angle + "_0");
				break;
		}
		
		// goblinbig plays its idle frames more slowly, at 0.3 s per loop.
		if(myname == "goblinbig") {
			if(spritename == "idle") {
				aniLoopTime = 0.3f;
			}
		}
		// Each accepted state change restarts the animation at frame 0.
		aninum = 0;
	}

	//공격하고 있는 동안 캐릭터 움직임 제한
	private void AttackPosScaleCheck () {
		// For buildings, the target point is the grid-to-screen conversion of ((col-16)*2,
		// (row-22)*2) plus the building's centre offset. GetAngle then reads posFrom and posTo.
		if(attackType == "building") {
			posTo = SaveLoadManager.Instance.GetBuildingCenterPos(attackIndex);
			posFrom = new Vector3((float)((SaveLoadManager.Instance.GetBuildingPos(attackIndex).col - 16) * 2), (float)((SaveLoadManager.Instance.GetBuildingPos(attackIndex).row - 22) * 2), 0);
		
			posTo = new Vector3((float)((posFrom.x * 17) + 544) + posTo.x, (float)((posFrom.y * -14) - 616) + posTo.y, 0);
			
			posFrom = trans.localPosition;
		}
		else if(attackType == "solidier") {
			// With no unit target, posTo/posFrom keep their old values, but GetAngle still runs.
			if(searchTrans != null) {
				posTo = searchTrans.localPosition;
				posFrom = trans.localPosition;
			}
		}
		else {return;}
		GetAngle();
	}

	public 	void CheckAttack () {
		if(noAttack) {return;}
		//건물 클릭할 때마다 파과여부 체크
		if(hereClickTower != string.Empty && hereClickTower != "ground") {
			if(menuMng.buildMng.realBuildingList[hereClickTower].GetDead()) {
				SetFinishGround();
			}
		}

		// Units of type "solidier" look for enemy units on every check before any existing target
		// is processed.
		if(wbtype == "solidier") {
			otherTarget = true;
			FindSolidier();
			if(searchTrans != null) {
				isGoAttack = true;
				GoAttackSolidier();
			}
		}
		// A target on the same side is dropped at once.
		if(searchTrans != null) {
			if(searchSolScript.enemyType == enemyType) {
				attackType = string.Empty;
				attackIndex = string.Empty;
				searchTrans = null;
				searchSolScript = null;
			}
		}
		switch(attackType) {
				//지속되는 공격타입(건물)
			case "building":
				// Ongoing building and unit attacks are handled only when no click order is
				// active.
				if(hereClickTower == string.Empty) {
					if(attackIndex != string.Empty && menuMng.buildMng.realBuildingList[attackIndex].GetDead()) {
						attackType = string.Empty;
						attackIndex = string.Empty;
						SetFindTarget();
					}
					else {
						if(attackPossible) {
							SelectAttack(false);
						}
					}
				}
				break;
				
				//지속되는 공격타입(솔져)
			case "solidier":
				if(hereClickTower == string.Empty) {
					if(searchTrans == null || (searchSolScript != null && searchSolScript.GetDead())) {
						attackType = string.Empty;
						attackIndex = string.Empty;
						searchTrans = null;
						searchSolScript = null;
						
						SetFindTarget();
					}
					else {
						if(searchTrans) {
							// A target that has left its recorded cell is dropped and searched for
							// again, rather than chased.
							if(searchSolScript.GetMyRow() != targetEnemyRow || searchSolScript.GetMyCol() != targetEnemyCol) {
								attackType = string.Empty;
								attackIndex = string.Empty;
								searchTrans = null;
								searchSolScript = null;
								SetFindTarget();
								break;
							}
						}
						if(attackPossible) {
							SelectAttack(false);
						}
					}
				}
				break;
				
				
				//지속되는 공격타입(목적지)
			case "ground":
				//목적지에 도착한 경우
				if(!finishGround && HerePoint[1] == GetMyRow() && HerePoint[0] == GetMyCol()) {
					SetFinishGround();
					attackType = string.Empty;
					attackIndex = string.Empty;
					searchTrans = null;
					searchSolScript = null;
					SetFindTarget();
				}
				else if(hereClickTower == string.Empty) {
					//유저가 이동했다면
					if(enemyType == "our") {
						SetPosZero();
						SetFinishGround();
						attackType = string.Empty;
						attackIndex = string.Empty;
						searchTrans = null;
						searchSolScript = null;
						SetFindTarget();
					}
					//몬스터라면
					else {
						SetPosZero();
						hereMoveStart = false;
						MoveRoad();
					}
				}
				break;
			// Any other attackType, including empty, resets every target field and searches again.
			default:
				attackType = string.Empty;
				attackIndex = string.Empty;
				searchTrans = null;
				searchSolScript = null;
				SetFindTarget();
				break;
		}
		
		//클릭이동이 가능한 아군이라면
		if(enemyType == "our" && hereClickTower != string.Empty && !finishGround) {
			//땅에서 멈췄다면
			if(hereClickTower == "ground") {
				HereGoGround();
			}
			//건물에서 멈춘거라면
			else {
				HereGoBuilding();
			}
		}
	}

	public void SetAttackInfo (string _attackType, string _buildIndex = "") {
		attackType = _attackType;
		attackIndex = _buildIndex;
	}

	/// <summary>
	/// Invoke callback: marks the attack as ready and allows the next re-arm.
	/// </summary>
	private void AttackPossible () {
		if(noAttack) {return;}
		attackPossible = true;
		callAtkPossible = false;
	}

	protected void SetAttackPossibleInit () {
		if(noAttack) {return;}
		// Arms at most one pending timer, attackspeed seconds long, and only while the attack is
		// not already ready.
		if(!callAtkPossible && !attackPossible) {
			CancelInvoke("AttackPossible");
			Invoke("AttackPossible", attackspeed);
			callAtkPossible = true;
		}
	}

	public void SetDirPos (List<Vector2> templist, string _finishState, string _nowstate = "walk") {
		dirLoadList.Clear();
		// The old path is cleared, then replaced by the caller's list.
		dirLoadList = templist;
		finishstate = _finishState;
		SetState(_nowstate);
		
		if(_nowstate == "knockback") {
			dirTime = 0.05f;
		}
		else {
			// Base speed plus percentage and flat bonuses. At 70 the delay is 0.25 s; at 126 it is
			// 0.25-0.2 = 0.05 s; at 0 it is 0.25+70*0.2/56 = 0.5 s.
			tempmvspeed = beforemovespeed + (beforemovespeed * rune_movespeed_per) + (beforemovespeed * buff_movespeed_per) + rune_movespeed_ab + buff_movespeed_ab;
			if(tempmvspeed >= 70) {
				dirTime = (tempmvspeed - 70) * 0.2f / 56;
				dirTime = 0.25f - dirTime;
			}
			else {
				dirTime = 70 - tempmvspeed;
				dirTime = 0.25f + (dirTime * 0.2f / 56);
			}
			//떠나는 유닛이면 딜레이 최소;
			if(realstate == "exit") {
				dirTime = 0.05f;
			}
		}
			
		//들고 있으면 딜레이 템포 단축
		if(hereClickTower != string.Empty) {
			if(_nowstate != "knockback") {
				dirTime = dirTime / 2;
			}
		}

		// The per-step delay always ends up between 0.05 and 0.5 seconds.
		if(dirTime < 0.05f) {
			dirTime = 0.05f;
		}
		else if(dirTime > 0.5f) {
			dirTime = 0.5f;
		}

		check_life = false;
		MoveRoad();
	}
	// ------------- 코루틴 영역 -------------- //

	IEnumerator AirboneMove () {
		while(true) {
			// Moves the sprite by airboneSpeed*accel every 0.03 s while accel falls by accelSpeed,
			// so the sprite rises and then falls.
			thisLocalPos = sprite.transform.localPosition;
			thisLocalPos.y += airboneSpeed * accel;
			sprite.transform.localPosition = thisLocalPos;

			// Once accel reaches -maxaccel, the height is restored to beforeSpriteY, accel is
			// reset for the next launch, and the unit wakes.
			if(accel <= -maxaccel) {
				accel = maxaccel;
				thisLocalPos.y = beforeSpriteY;
				sprite.transform.localPosition = thisLocalPos;
				StopCoroutine("AirboneMove");
				SetAttackPossibleInit();
				SetState("wake");
			}
			else {
				accel -= accelSpeed;
			}

			// airboneState is 0 while rising and switches to 1 once accel drops to -2.5 or below.
			if(accel >= 0) {
				airboneState = 0;
			}
			else if(accel <= -2.5f) {
				airboneState = 1;
			}
			// Near the top of the arc, where accel is within half a step of zero, the unit hangs
			// for an extra 0.4 s.
			if(Mathf.Abs(0 - accel) < (accelSpeed / 2)) {
				yield return new WaitForSeconds(0.4f);
			}
			yield return new WaitForSeconds(0.03f);
		}
	}

	IEnumerator BallonPot () {
		int potani = 0;
		int potmax = 4;

		// Plays balloon frames 0 to 4 at 0.05 s each, then puts bashimg back under its old parent
		// with its saved position and scale, and hides it.
		while(true) {
			bashimg.SetSprite("ballonpot_" + potani);
			potani ++;
			if(potani > potmax) {
				bashimg.transform.parent = sprite.transform.parent;
				bashimg.transform.localPosition = beforePingPos;
				bashimg.color = Color.black;
				bashimg.gameObject.SetActive(false);
				bashimg.transform.localScale = beforePingScale;
				break;
			}
			yield return new WaitForSeconds(0.05f);
		}
	}

	IEnumerator SkyMove () {
		// While descending, the unit ignores bad-state effects and has both colliders disabled, so
		// it cannot be clicked or hit.
		AddBuff(UnitBuffType.EGNORE_STATEBAD, 0.0f, -1, false, true);
		shadowSprite.GetComponent<BoxCollider>().enabled = false;
		sprite.GetComponent<BoxCollider>().enabled = false;
		bashimg.gameObject.SetActive(true);
		bashimg.transform.parent = sprite.transform;
		bashimg.transform.localPosition = new Vector3(-2f, 75f, 0f);
		bashimg.transform.localScale = Vector3.one;
		bashimg.SetSprite("sol_balloon");

		float skytime = 0;
		Vector3 skypos = new Vector3(100f, 42f, 0f);
		Vector3 groundpos = new Vector3(0f, 7f, 0f);
		Vector3 skyscale = Vector3.one;
		while(true) {
			// Phase one lerps the sprite from (100, 42) to (0, 7) and its scale from 1 to 0.7.
			// With steps of 0.03, that takes 34 ticks of 0.02 s.
			thisLocalPos.x = Mathf.Lerp(skypos.x, groundpos.x, skytime);
			thisLocalPos.y = Mathf.Lerp(skypos.y, groundpos.y, skytime);
			skyscale.x = Mathf.Lerp(1f, 0.7f, skytime);
			skyscale.y = Mathf.Lerp(1f, 0.7f, skytime);
			sprite.transform.localPosition = thisLocalPos;
			sprite.transform.localScale = skyscale;

			skytime += 0.03f;
			if(skytime >= 1f) {
				StartCoroutine("BallonPot");
				break;
			}
			yield return new WaitForSeconds(0.02f);
		}

		skytime = 0;
		// Phase two drops y from 7 to beforeSpritePos.y in steps of 0.4 (0, 0.4, 0.8), then snaps
		// to the saved position and undoes the phase-one changes.
		while(true) {
			thisLocalPos = sprite.transform.localPosition;
			thisLocalPos.y = Mathf.Lerp(groundpos.y, beforeSpritePos.y, skytime);
			sprite.transform.localPosition = thisLocalPos;
			
			skytime += 0.4f;

			if(skytime >= 1f) {
				sprite.transform.localPosition = beforeSpritePos;
				DeleteBuff(UnitBuffType.EGNORE_STATEBAD);
				StopCoroutine("SkyMove");
				SetAttackPossibleInit();
				shadowSprite.GetComponent<BoxCollider>().enabled = true;
				sprite.GetComponent<BoxCollider>().enabled = true;
				SetState("wake");
				break;
			}
			yield return new WaitForSeconds(0.02f);
		}
	}

	IEnumerator KnockbackMove () {
		moveRotBefore = transform.localPosition;
		
		// Shifts the unit along x by knockbackSpeed on every tick while knockaccel counts down to
		// -knockmaxaccel, then wakes it.
		while(true) {
			if(knockbackSpeed != 0) {
				knockPos = trans.localPosition;
				knockPos.x += knockbackSpeed;
				
				trans.localPosition = knockPos;
			}
			if(knockaccel <= -knockmaxaccel) {
				knockaccel = knockmaxaccel;
				knockAirPos.y = moveRotBefore.y;
				base.StopCoroutine("KnockbackMove");
				SetState("wake");
				break;
			}
			else {
				knockaccel -= knockaccelSpeed;
			}
			yield return new WaitForSeconds(knockLoopTime);
		}
	}

	//선타임으로 가기
	//1. 가는 중에 멈춤, 건물을 찍었을경우 바라보고 서있도록 변경
	//2. 그 상태에서 캐릭터가 우연히 어택작동 범위에 걸렸을경우 어택작동 수정
	//3. 마무리로 건물에 도착했을 경우 기본 히트러십 체크로 변경
	private	void HereGoBuilding () {
		// Uses the clicked building's own size and the same centre formula as FindBuilding, then
		// reuses GoAttackBuilding for the corner and path.
		SetPosZero();
		startPoint[0] = myCol;
		startPoint[1] = myRow;
		
		temp_buildindex = hereClickTower;
		
		sizerow = hereBuilding.GetSizeRow();
		sizecol = hereBuilding.GetSizeCol();
		
		
		buildrow = ((SaveLoadManager.Instance.GetBuildingPos(temp_buildindex).row + (sizerow / 2)) * 2) - MAPTILE_ROW;
		buildcol = ((SaveLoadManager.Instance.GetBuildingPos(temp_buildindex).col + (sizecol / 2)) * 2) - MAPTILE_COL;
		
		build_pos = new Vector3((float)((buildcol * 17) + 544), (float)((buildrow * -14) - 616), 0);
		selectbuild_pos = build_pos;
		select_buildindex = temp_buildindex;
		selectsizerow = sizerow;
		selectsizecol = sizecol;
		
		GoAttackBuilding();
	}
	void HereGoGround () {
		// Marking the order as "ground" makes CheckAttack's ground branch test arrival against
		// HerePoint.
		attackType = "ground";
		attackIndex = "ground";
		check_life = false;
		endPoint[0] = menuMng.here_col;
		endPoint[1] = menuMng.here_row;
		
		realEndPoint[0] = endPoint[0];
		realEndPoint[1] = endPoint[1];
		
		HerePoint[0] = endPoint[0];
		HerePoint[1] = endPoint[1];
		
		startPoint[0] = myCol;
		startPoint[1] = myRow;
		// After walking to the clicked cell, the unit finishes in "attackidle".
		dirstate = "attackidle";
		realstate = "attackidle";
		SetPosZero();
		AStartHard();

		SetDirPos(new WorldBattle_AStar(menuMng.worldmap.charmap, startPoint, endPoint, "DiagonalFree").result, dirstate, "walk");
	}
}
