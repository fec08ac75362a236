/*
 * Drives a world-battle unit's movement along a grid path and its attack animation. MoveRoad
 * handles one path cell per call: it re-checks the current target, stops to attack when in reach,
 * and otherwise tweens to the next cell of dirLoadList, naming itself as the tween's finish
 * callback so each arrival calls it again. AnimationLoop is the frame coroutine; on the hit frame
 * of the attack state it carries out a normal or rune attack chosen by SelectAttack through
 * nextAttack. Rune attacks first pass through attackready, where SkillPingAnimationLoop plays a
 * bash flash and clears startbash, which AnimationLoop waits on before switching to attack;
 * BashScaleUp and BashAlpha then fade an enlarged copy of the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public partial class WorldBattle_Character : MonoBehaviour
{

    /// <summary>
    /// Called again by the position tween each time a step ends, and by Invoke while movement is
    /// blocked, so each call deals with one cell: first target checks that may stop the unit or
    /// hand off to another method, then the next step of dirLoadList, then end-of-path handling.
    /// Early returns schedule no tween here, so further movement then depends on the method they
    /// hand off to or on a later call.
    /// </summary>
    void MoveRoad()
    {
        // Units in the none or dead state never move or retarget.
        if (this.state == "none") return;
        if (this.state == "dead") return;

        // Once the building the unit stands on (hereBuilding) is destroyed, SetFinishGround ends
        // the hold on that spot; the rest of this call still runs.
        if (hereBuilding != null)
        {
            if (hereBuilding.GetDead())
            {
                SetFinishGround();
            }
        }

        // Targeting is skipped during knockback or while loadResult is set, but the path step
        // below still runs, so a knockback path plays out without any retargeting.
        if (this.state != "knockback" && !menuMng.loadResult)
        {
            // Icicle, stun and airbone freeze the unit where it is; no next step is scheduled from
            // here.
            if (this.state == "icicle" || this.state == "stun" || this.state == "airbone") return;

            // A player unit given a click destination (hereClickTower) starts that move only once,
            // guarded by hereMoveStart, and its current attack target is dropped first.
            if (this.enemyType == "our" && hereClickTower != string.Empty && !hereMoveStart)
            {
                hereMoveStart = true;
                attackType = string.Empty;
                attackIndex = string.Empty;

                // A ground destination already reached (finishGround) falls through to normal
                // targeting instead of walking there again.
                if (hereClickTower == "ground")
                {
                    if (!finishGround)
                    {
                        HereGoGround();
                        return;
                    }
                }
                else
                {
                    HereGoBuilding();
                    return;
                }
            }

            // A dead enemy reference is dropped so the checks below treat the unit as having no
            // engaged enemy.
            if (targetEnemy && enemyChar != null && enemyChar.GetDead())
            {
                targetEnemy = false;
                enemyChar = null;
            }

            // With no attack type the unit only searches for a target in this call; stepping waits
            // for whatever SetFindTarget sets up.
            if(attackType == string.Empty)
            {
                SetFindTarget();
                return;
            }
            else if (enemyType == "our" && !targetEnemy && enemyChar != null && !isHereing)
            {
                // A player unit holding an enemyChar it is not engaged with (targetEnemy false),
                // and not on a click move, searches again; unlike the empty-target case above it
                // does not return, so this call still steps along the path.
                SetFindTarget();
            }
            else if (attackType == "building" && attackIndex != string.Empty)
            {
                // Building target: attackIndex keys menuMng.buildMng.realBuildingList. A destroyed
                // building clears the target and starts a new search.
                if (menuMng.buildMng.realBuildingList[attackIndex].GetDead())
                {
                    attackType = string.Empty;
                    attackIndex = string.Empty;
                    SetFindTarget();
                    return;
                }

                // Ranged units stop as soon as the straight-line distance to selectbuild_pos is
                // within range, even mid-path, then attack if attackPossible or wait in
                // attackidle.
                if (isLongAttack && Vector3.Distance(trans.localPosition, selectbuild_pos) <= this.range)
                {
                    SetPosZero();

                    if (attackPossible)
                        SelectAttack(false);
                    else
                        SetState("attackidle");
                    return;
                }
                else if (!isLongAttack && dirstate != "refind" && menuMng.worldmap.isBuildGround(attackIndex, myRow, myCol))
                {
                    // Melee units instead need their current cell to count as ground of that
                    // building per isBuildGround; while dirstate is refind they keep walking.
                    SetPosZero();

                    if (attackPossible)
                        SelectAttack(false);
                    else
                        SetState("attackidle");
                    return;
                }
                else
                {
                    // On the way to a building, a player unit not on a click move may switch to an
                    // enemy soldier within findrange if that soldier is closer than the building.
                    // moveSearchSolTrans stays set afterwards, so this search is not repeated
                    // while it holds a value, and otherTarget being true also blocks it.
                    if (!isHereing && this.enemyType == "our" && moveSearchSolTrans == null && otherTarget == false)
                    {
                        moveSearchSolTrans = menuMng.npcMng.SearchAISolidier(trans.localPosition, findrange, null);
                        if (moveSearchSolTrans != null)
                        {
                            float dis1 = Vector3.Distance(trans.localPosition, moveSearchSolTrans.localPosition);
                            float dis2 = Vector3.Distance(trans.localPosition, selectbuild_pos);
                            // Example: soldier 40 away and building 60 away gives 40 < 60, so
                            // FindSolidier runs and, if it sets searchTrans, GoAttackSolidier
                            // takes over movement.
                            if (dis1 < dis2)
                            {
                                FindSolidier();
                                if (searchTrans != null)
                                {
                                    GoAttackSolidier();
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else if (attackType == "solidier" && searchTrans != null)
            {
                // Soldier target: searchTrans and searchSolScript describe the soldier being
                // chased; a dead one clears the attack and restarts the search.
                if (searchTrans == null || (searchSolScript != null && searchSolScript.GetDead()))
                {
                    attackType = string.Empty;
                    attackIndex = string.Empty;
                    SetFindTarget();
                    return;
                }

                // Within range, the remaining path is discarded so no later step carries the unit
                // away while it attacks.
                if (Vector3.Distance(trans.localPosition, searchTrans.localPosition) <= this.range)
                {
                    dirLoadList.Clear();
                    SetPosZero();

                    if (attackPossible)
                        SelectAttack(false);
                    else
                        SetState("attackidle");
                    return;
                }
                else
                {
                    // Same closer-soldier switch as for buildings, except the current target is
                    // excluded so finding it again changes nothing.
                    if (this.enemyType == "our" && moveSearchSolTrans == null && otherTarget == false)
                    {
                        moveSearchSolTrans = menuMng.npcMng.SearchAISolidier(trans.localPosition, findrange, null);
                        if (moveSearchSolTrans != null && moveSearchSolTrans != searchTrans)
                        {
                            float dis1 = Vector3.Distance(trans.localPosition, moveSearchSolTrans.localPosition);
                            float dis2 = Vector3.Distance(trans.localPosition, searchTrans.localPosition);
                            if (dis1 < dis2)
                            {
                                FindSolidier();
                                if (searchTrans != null)
                                {
                                    GoAttackSolidier();
                                    return;
                                }
                            }
                        }
                    }


                    // targetEnemyRow and targetEnemyCol hold the cell the path was aimed at; once
                    // the target's own row or column differs, the path no longer leads to it and
                    // targeting is redone.
                    if (searchTrans != null)
                    {
                        if (this.searchSolScript.GetMyRow() != this.targetEnemyRow
                        || this.searchSolScript.GetMyCol() != this.targetEnemyCol)
                        {
                            SetFindTarget();
                            return;
                        }
                    }
                }
            }
        }


        // Path stepping: each dirLoadList entry is a grid cell with x as column and y as row.
        if (dirLoadList.Count > 0)
        {
            // noMove holds the unit in place without losing its path.
            if (!noMove)
            {
                posFrom = trans.localPosition;
                // Cell to local position: 17 units per column from 544 and 14 units per row
                // downward from -616. Example: column 2, row 3 gives (578, -658, 0).
                posTo = new Vector3(544f + dirLoadList[0].x * 17f, -616f + dirLoadList[0].y * -14f, 0f);

                // myRow and myCol change when the step starts, so grid checks in the next call
                // already see the cell the unit just arrived at.
                myRow = (int)dirLoadList[0].y;
                myCol = (int)dirLoadList[0].x;

                // The entry is removed before the tween starts, so the next callback takes the
                // following cell.
                dirLoadList.RemoveAt(0);

                // During knockback the facing is kept while the unit is pushed.
                if (this.state != "knockback")
                {
                    GetAngle();
                }

                // A step onto the position the unit already has is consumed at once by a direct
                // recursive call instead of an empty tween; the recursion is bounded by the path
                // length.
                if (posFrom == posTo)
                {
                    MoveRoad();
                    return;
                }

                // The tween is reconfigured every step: dirTime is the time per cell, and naming
                // MoveRoad as the finish callback keeps the step loop going.
                this.tweenPos.from = posFrom;
                this.tweenPos.to = posTo;
                this.tweenPos.duration = this.dirTime;
                this.tweenPos.eventReceiver = this.gameObject;
                this.tweenPos.callWhenFinished = "MoveRoad";

                this.tweenPos.ResetToBeginning();
                this.tweenPos.PlayForward();
            }
            else
            {
                // Retried every 0.1 seconds until noMove clears; the path stays untouched
                // meanwhile.
                Invoke("MoveRoad", 0.1f);
            }
        }
        else
        {
            // Path finished. A refind finish state sets check_life so the block below plans a new
            // path within this same call.
            if (finishstate == "refind")
            {
                check_life = true;
            }
            else if(hereClickTower == "ground" && HerePoint[0] == myCol && HerePoint[1] == myRow)
            {
                // HerePoint stores column then row; standing on the clicked ground cell ends the
                // click move.
                SetFinishGround();
            }
            else
            {
                // A finished knockback path wakes the unit; any other finish applies the state
                // stored in finishstate.
                if (this.state == "knockback")
                    SetState("wake");
                else
                    SetState(finishstate);
            }
        }

        // Re-plan from the current cell to realEndPoint; check_life is cleared first so this runs
        // once per finish. If the unit already stands there, targeting is redone instead;
        // otherwise AStartHard runs, then an A* search over menuMng.worldmap.charmap in the
        // DiagonalFree mode, and SetDirPos takes its result with the current dirstate and the walk
        // state.
        if(check_life && finishstate == "refind")
        {
            check_life = false;
            this.startPoint[0] = myCol;
            this.startPoint[1] = myRow;

            this.endPoint[0] = realEndPoint[0];
            this.endPoint[1] = realEndPoint[1];

            if (this.startPoint[0] == this.endPoint[0] && this.startPoint[1] == this.endPoint[1])
            {
                SetFindTarget();
            }
            else
            {
                this.AStartHard();
                WorldBattle_AStar aStarWorld_Obj = new WorldBattle_AStar(menuMng.worldmap.charmap, this.startPoint, this.endPoint, "DiagonalFree");
                this.SetDirPos(aStarWorld_Obj.result, this.dirstate, "walk");                
            }
        }
    }


    /// <summary>
    /// Picks nextAttack. Support runes are tried in a fixed priority (GM_POTENTIALUP, RP_SEAL,
    /// GM_CONFUSION, GABY_SPEEDING, RP_MARIONETTE); a result of 1000 moves on to the next, and
    /// SearchRuneAttack gets a turn only if all give 1000. Each second argument matches the
    /// AnimationLoop case for that rune, e.g. 101 for RP_SEAL. With ani false the state changes
    /// too: 1000 gives a normal attack, anything else the attackready wait with the bash flash.
    /// AnimationLoop passes true to pick without touching state.
    /// </summary>
    void SelectAttack(bool ani)
    {     
        nextAttack = checkSupportAttack(DataBase.Instance.runeenumlist[RUNELIST.GM_POTENTIALUP], 94);
        if (nextAttack == 1000)
            nextAttack = checkSupportAttack(DataBase.Instance.runeenumlist[RUNELIST.RP_SEAL], 101);
        if (nextAttack == 1000)
            nextAttack = checkSupportAttack(DataBase.Instance.runeenumlist[RUNELIST.GM_CONFUSION], 95);
        if (nextAttack == 1000)
            nextAttack = checkSupportAttack(DataBase.Instance.runeenumlist[RUNELIST.GABY_SPEEDING], 88);
        if (nextAttack == 1000)
            nextAttack = checkSupportAttack(DataBase.Instance.runeenumlist[RUNELIST.RP_MARIONETTE], 102);

        if (nextAttack == 1000)
            SearchRuneAttack();

        if (!ani)
        {
            switch(nextAttack)
            {
                case 1000:
                    this.SetState("attack");
                    break;

                default:
                    this.startbash = true;
                    this.SetState("attackready");
                    this.StartCoroutine("SkillPingAnimationLoop");  // 해당 코루틴으로 캐릭터 배쉬 팡 이펙트를 담당
                    break;
            }
        }
    }

    /// <summary>
    /// Bash flash: frames basheffect_0 to 4 play three times, then 0 to 9 once, 0.03 s each, 25
    /// frames or about 0.75 s. bashnum wraps from 5 to 0 while bashcount is below 3; after the
    /// third wrap it runs on to 10 and the loop ends. Clearing startbash at the end is what lets
    /// AnimationLoop move from attackready to attack.
    /// </summary>
    protected IEnumerator SkillPingAnimationLoop()
    {
        // The sky state skips the flash entirely.
        if (state == "sky") yield break;

        int bashcount = 0;
        int bashnum = 0;
        bashimg.gameObject.SetActive(true);

        while (true)
        {
            bashimg.SetSprite(this.menuMng.GetCollections("common_effect"), "basheffect_" + bashnum);
            yield return new WaitForSeconds(0.03f);

            bashnum++;
            if (bashcount < 3)
            {
                if (bashnum == 5)
                {
                    bashnum = 0;
                    bashcount++;
                }
            }
            if (bashnum > 9)
            {
                this.startbash = false;
                this.bashimg.gameObject.SetActive(false);
                this.BashScaleUp();
                break;
            }
        }
    }

    /// <summary>
    /// Overlays a copy of the current animation frame at 80% opacity and 1.2x scale; bashSpriteLife
    /// makes AnimationLoop keep this copy on the same frame until BashAlpha fades it. The scale
    /// tween stays disabled here and is restarted in BashAlpha.
    /// </summary>
    protected void BashScaleUp()
    {
        if (state == "sky") return;

        this.bashColor = Color.white;
        this.bashColor.a = 0.8f;
        this.bashsprite.color = this.bashColor;

        this.bashScale.enabled = false;
        this.bashsprite.gameObject.SetActive(true);

        this.bashsprite.SetSprite(aniname + "_" + spritename + "_" + angle + "_" + aninum);

        this.bashSpriteLife = true;
        this.bashsprite.transform.localScale = Vector3.one* 1.2f;

        this.StartCoroutine("BashAlpha");
    }

    /// <summary>
    /// Grows the overlay from 1x to 1.25x over one second while alpha drops 0.08 every 0.02 s: from
    /// 0.8 that is about ten steps, roughly 0.2 s, so the overlay is hidden long before the scale
    /// tween ends. Hiding it also clears bashSpriteLife, which stops AnimationLoop updating it.
    /// </summary>
    protected IEnumerator BashAlpha()
    {
        this.bashScale.enabled = true;
        this.bashScale.ResetToBeginning();
        this.bashScale.from = Vector3.one * 1f;
        this.bashScale.to   = Vector3.one * 1.25f;
        this.bashScale.duration = 1f;
        this.bashScale.PlayForward();
        this.bashScale.eventReceiver = this.gameObject;

        while (true)
        {
            this.bashColor.a -= 0.08f;
            this.bashsprite.color = this.bashColor;
            
            if (this.bashColor.a <= 0f)
            {
                this.bashsprite.gameObject.SetActive(false);
                this.bashSpriteLife = false;
                break;
            }
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// True when any in-bounds cell of the 3x3 block centred on (row, col), the centre included,
    /// has charmap value 0. The marionette spawn checks this first because its random search over
    /// the same block only ends on such a cell.
    /// </summary>
    private bool HasFreeCellAround(int row, int col)
    {
        for (int r = row - 1; r <= row + 1; ++r)
        {
            for (int c = col - 1; c <= col + 1; ++c)
            {
                if (r < 0 || c < 0 || r >= menuMng.worldmap.charmap.GetLength(0) || c >= menuMng.worldmap.charmap.GetLength(1))
                    continue;
                if (menuMng.worldmap.charmap[r, c] == 0)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Turns the step from posFrom to posTo into one of 16 facing sectors of 22.5 degrees taken
    /// from Constants.MAPANIMAL_ANGLE. The angle a from DataBase becomes 90 - a, wrapped once into
    /// 0 to 360. Example: a = 30 gives 60, inside 56.25 to 78.75, so index 3.
    /// </summary>
    void GetAngle()
    {
        // The show state keeps its facing.
        if (state == "show") return;

        this.tempAngle = 360f - DataBase.Instance.GetAngle(this.posFrom, this.posTo) - 270f;
            
        if (tempAngle < 0f)
        {
            tempAngle += 360f;
        }
        if (tempAngle > 360f)
        {
            tempAngle -= 360f;
        }

        // Sector 0 spans the wrap point, from 348.75 up through 360 and from 0 up to 11.25; each
        // later index adds 22.5 degrees.
        if (tempAngle >= 348.75 || tempAngle < 11.25f)
            angle = Constants.MAPANIMAL_ANGLE[0];
        else if (tempAngle >= 11.25f && tempAngle < 33.75f)
            angle = Constants.MAPANIMAL_ANGLE[1];
        else if (tempAngle >= 33.75f && tempAngle < 56.25f)
            angle = Constants.MAPANIMAL_ANGLE[2];
        else if (tempAngle >= 56.25f && tempAngle < 78.75f)
            angle = Constants.MAPANIMAL_ANGLE[3];
        else if (tempAngle >= 78.75f && tempAngle < 101.25f)
            angle = Constants.MAPANIMAL_ANGLE[4];
        else if (tempAngle >= 101.25f && tempAngle < 123.75f)
            angle = Constants.MAPANIMAL_ANGLE[5];
        else if (tempAngle >= 123.75f && tempAngle < 146.25f)
            angle = Constants.MAPANIMAL_ANGLE[6];
        else if (tempAngle >= 146.25f && tempAngle < 168.75f)
            angle = Constants.MAPANIMAL_ANGLE[7];
        else if (tempAngle >= 168.75f && tempAngle < 191.25f)
            angle = Constants.MAPANIMAL_ANGLE[8];
        else if (tempAngle >= 191.25f && tempAngle < 213.75f)
            angle = Constants.MAPANIMAL_ANGLE[9];
        else if (tempAngle >= 213.75f && tempAngle < 236.25f)
            angle = Constants.MAPANIMAL_ANGLE[10];
        else if (tempAngle >= 236.25f && tempAngle < 258.75f)
            angle = Constants.MAPANIMAL_ANGLE[11];
        else if (tempAngle >= 258.75f && tempAngle < 281.25f)
            angle = Constants.MAPANIMAL_ANGLE[12];
        else if (tempAngle >= 281.25f && tempAngle < 303.75f)
            angle = Constants.MAPANIMAL_ANGLE[13];
        else if (tempAngle >= 303.75f && tempAngle < 326.25f)
            angle = Constants.MAPANIMAL_ANGLE[14];
        else if (tempAngle >= 326.25f && tempAngle < 348.75f)
            angle = Constants.MAPANIMAL_ANGLE[15];
    }

    /// <summary>
    /// Frame loop for the unit's sprite, one frame per aniLoopTime. Sprite names are built as
    /// aniname_spritename_angle_aninum, so a facing change from GetAngle shows on the next frame.
    /// In the attack state the frame numbered attackCheckNum is the hit frame where the attack is
    /// carried out; each wrap of aninum past the frame count moves the state machine on.
    /// </summary>
    IEnumerator AnimationLoop()
    {
        while (true)
        {
            this.sprite.SetSprite(aniname + "_" + spritename + "_" + angle + "_" + aninum);

            if (this.bashSpriteLife)
            {
                this.bashsprite.SetSprite(aniname + "_" + spritename + "_" + angle + "_" + aninum);
            }

            yield return new WaitForSeconds(aniLoopTime);

            if (this.state == "attack")
            {
                // noAttack suppresses the hit; attackAniLife marks this swing as live and is
                // cleared below when the target is gone.
                if (aninum == attackCheckNum && !noAttack)
                {
                    this.attackAniLife = true;
                    // Attack sound by unit name; other names play none.
                    switch (myname)
                    {
                        case "goblinwarrior":
                            AudioManager.Instance.Play(56, false, "effect", 4, -1, false, 0f);
                            break;
                        case "goblinbig":
                            AudioManager.Instance.Play(54, false, "effect", 4, -1, false, 0f);
                            break;
                        case "gabbywarrior":
                            AudioManager.Instance.Play(57, false, "effect", 4, -1, false, 0f);
                            break;
                        case "mummybig":
                            AudioManager.Instance.Play(59, false, "effect", 4, -1, false, 0f);
                            break;
                        default:
                            break;
                    }

                    // The swing is cancelled, with fastattack also cleared, when a building attack
                    // has no index, a soldier target is missing or dead, or there is no attack
                    // type at all.
                    if (attackType == "building" && attackIndex == string.Empty)
                    {
                        fastattack = false;
                        attackAniLife = false;
                    }
                    else if (attackType == "solidier")
                    {
                        if (searchTrans == null || (searchSolScript != null && searchSolScript.GetDead()))
                        {
                            fastattack = false;
                            attackAniLife = false;
                        }
                    }
                    
                    if (attackType == string.Empty)
                    {
                        fastattack = false;
                        attackAniLife = false;
                    }
                   
                    if (this.attackAniLife)
                    {
                        // Attacking reveals a hidden unit: full opacity and its shadow shown
                        // again.
                        if (isHide)
                        {
                            isHide = false;
                            this.sprite.color = new Color(1f, 1f, 1f, 1f);
                            this.shadowSprite.GetComponent<MeshRenderer>().enabled = true;
                        }

                        // Attacking the building the unit was sent to hold, or that building being
                        // destroyed, ends the click move: finishGround set, hereBuilding and
                        // hereClickTower cleared. The match compares buildName_index with
                        // attackIndex.
                        if (hereBuilding != null)
                        {
                            if (hereBuilding.GetDead() || hereBuilding.GetBuildName() + "_" + hereBuilding.GetIndex() == this.attackIndex)
                            {
                                this.finishGround = true;
                                hereBuilding = null;
                                this.hereClickTower = string.Empty;
                            }
                        }

                        if (this.isLongAttack)  // 원거리 공격
                        {
                            // nextAttack is -1 after a finished swing, and 0 is treated the same;
                            // a fresh choice is made without a state change because the unit is
                            // already attacking.
                            if (this.nextAttack == -1 || this.nextAttack == 0)
                                this.SelectAttack(true);

                            // searchAttackPos takes the target's position at the hit frame: the
                            // building position or the soldier's current position.
                            if (attackType == "building")
                            {
                                this.searchAttackPos = this.selectbuild_pos;
                            }
                            else if (attackType == "solidier")
                            {
                                this.searchAttackPos = this.searchTrans.localPosition;
                            }

                            // Ranged dispatch by nextAttack: rune codes 1 to 51, 84, 85, 91 to 93,
                            // 99 and 100 go to LongRuneAttack; 94, 95, 101 and 102 are support
                            // effects handled inline; anything else, 1000 and 88 included, is a
                            // normal ranged attack.
                            switch (this.nextAttack)
                            {
                                case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8: case 9: case 10:
                                case 11: case 12: case 13: case 14: case 15: case 16: case 17: case 18: case 19: case 20:
                                case 21: case 22: case 23: case 24: case 25: case 26: case 27: case 28: case 29: case 30:
                                case 31: case 32: case 33: case 34: case 35: case 36: case 37: case 38: case 39: case 40:
                                case 41: case 42: case 43: case 44: case 45: case 46: case 47: case 48: case 49: case 50:
                                case 51:
                                case 84: case 85:
                                case 91: case 92: case 93:
                                case 99: case 100:
                                    this.LongRuneAttack(this.nextAttack);
                                    break;


                                case 102: // 마리오네트 : 후열 보강
                                    int tempRow = myRow;
                                    int tempCol = myCol;

                                    // Two helpers are spawned, each on a random free cell among
                                    // the 3x3 cells around this unit, including its own cell. The
                                    // inner loop only exits on a cell whose charmap value is 0.
                                    // With no such cell no helper is spawned, and cells off the
                                    // map are skipped.
                                    for (int i = 0; i < 2; ++i)
                                    {
                                        if (!HasFreeCellAround(myRow, myCol))
                                            break;
                                        while (true)
                                        {

                                            switch (UnityEngine.Random.Range(0, 3))
                                            {
                                                case 0: tempRow = myRow - 1; break;
                                                case 1: tempRow = myRow + 1; break;
                                                case 2: tempRow = myRow + 0; break;
                                            }
                                            switch (UnityEngine.Random.Range(0, 3))
                                            {
                                                case 0: tempCol = myCol - 1; break;
                                                case 1: tempCol = myCol + 1; break;
                                                case 2: tempCol = myCol + 0; break;
                                            }
                                            if (tempRow < 0 || tempCol < 0 || tempRow >= menuMng.worldmap.charmap.GetLength(0) || tempCol >= menuMng.worldmap.charmap.GetLength(1))
                                                continue;
                                            if (menuMng.worldmap.charmap[tempRow, tempCol] == 0)
                                                break;
                                        }
                                        menuMng.npcMng.CreateChild(tempRow, tempCol, "skeleton");
                                    }
                                    break;

                                case 101: // 해골풍뎅이 : 징수
                                    // RP_SEAL: a player unit puts NOSKILL on every AI soldier
                                    // within findrange, an enemy unit on every player soldier,
                                    // using the rune's first attribute value. The transform list
                                    // and unit list are read with the same index, so they must
                                    // stay in the same order.
                                    tempdefname = RUNELIST.RP_SEAL.ToString();
                                    if (enemyType == "our")
                                    {
                                        for (int i = 0; i < menuMng.npcMng.AIsolidierTransList.Count; ++i)
                                        {
                                            if(Vector3.Distance(this.transform.localPosition, menuMng.npcMng.AIsolidierTransList[i].localPosition ) < this.findrange)
                                            {
                                                menuMng.npcMng.AIsolidierList[i].AddBuff(UnitBuffType.NOSKILL, 0f, DataBase.Instance.runeInfoList[tempdefname].attrivalue[0], true, true);
                                            }
                                        }
                                    }
                                    if (enemyType == "enemy")
                                    {
                                        for (int i = 0; i < menuMng.npcMng.solidierTransList.Count; ++i)
                                        {
                                            if (Vector3.Distance(this.transform.localPosition, menuMng.npcMng.solidierTransList[i].localPosition) < this.findrange)
                                            {
                                                menuMng.npcMng.solidierList[i].AddBuff(UnitBuffType.NOSKILL, 0f, DataBase.Instance.runeInfoList[tempdefname].attrivalue[0], true, true);
                                            }
                                        }
                                    }
                                    break;

                                case 95: // 꼭두광대 : 현혹
                                    // GM_CONFUSION: only one opposing unit, searched within attack
                                    // range rather than findrange, gets CHAOS with the rune's
                                    // first attribute value; nothing happens if none is found.
                                    WorldBattle_Character hohooked = null;
                                    if (enemyType == "our")
                                    {
                                        hohooked = menuMng.npcMng.SearchRangeInAISolidierObj(this.trans.localPosition, this.range);
                                        if(hohooked)
                                            hohooked.AddBuff(UnitBuffType.CHAOS, 0f, DataBase.Instance.runeInfoList[RUNELIST.GM_CONFUSION.ToString()].attrivalue[0], true, true);
                                    }
                                    else if (enemyType == "enemy")
                                    {
                                        hohooked = menuMng.npcMng.SearchRangeInSolidierObj(this.trans.localPosition, this.range);
                                        if (hohooked)
                                            hohooked.AddBuff(UnitBuffType.CHAOS, 0f, DataBase.Instance.runeInfoList[RUNELIST.GM_CONFUSION.ToString()].attrivalue[0], true, true);
                                    }
                                    break;

                                case 94: // 꼭두광대 : 투지
                                    // GM_POTENTIALUP: units on the caster's own side within
                                    // findrange get their skill cooldowns reset through
                                    // InitSkillCool, except units with the caster's own animal
                                    // name and the caster itself.
                                    if (enemyType == "our")
                                    {
                                        for (int i = 0; i < menuMng.npcMng.solidierTransList.Count; ++i)
                                        {
                                            if (Vector3.Distance(this.transform.localPosition, menuMng.npcMng.solidierTransList[i].localPosition) < this.findrange)
                                            {
                                                if (menuMng.npcMng.solidierList[i].GetAnimalName() == myname)
                                                    continue;
                                                if (menuMng.npcMng.solidierList[i] == this)
                                                    continue;
                                                menuMng.npcMng.solidierList[i].InitSkillCool();
                                            }
                                        }
                                    }
                                    else if (enemyType == "enemy")
                                    {
                                        for (int i = 0; i < menuMng.npcMng.AIsolidierTransList.Count; ++i)
                                        {
                                            if (Vector3.Distance(this.transform.localPosition, menuMng.npcMng.AIsolidierTransList[i].localPosition) < this.findrange)
                                            {
                                                if (menuMng.npcMng.AIsolidierList[i].GetAnimalName() == myname)
                                                    continue;
                                                if (menuMng.npcMng.AIsolidierList[i] == this)
                                                    continue;

                                                menuMng.npcMng.AIsolidierList[i].InitSkillCool();
                                            }
                                        }
                                    }
                                    break;

                                case 1000:    // 일반공격
                                default:
                                    fastattack = false; // 일반공격에서는 2번공격이 나소 않도록 수정
                                    this.LongNormalAttack(this.elemental, attackPMType, 0f, string.Empty,string.Empty, 0f, 0f, 0f);
                                    break;
                            }
                        }
                        else
                        {
                            // Melee path: the same reselection as the ranged path when nextAttack
                            // is -1 or 0.
                            if (this.nextAttack == -1 || this.nextAttack == 0)
                                this.SelectAttack(true);

                            if (attackType == "building")           
                            {
                                this.searchAttackPos = this.selectbuild_pos;
                            }
                            else if (attackType == "solidier")
                            {
                                this.searchAttackPos = this.searchTrans.localPosition;
                            }

                            // Melee dispatch: rune codes 1 to 51, 90 and 97 go to ShortRuneAttack
                            // and 88 is handled inline; 94, 95, 101 and 102 have no case here and
                            // fall to the normal melee attack.
                            switch (this.nextAttack)
                            {
                                case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8: case 9: case 10:
                                case 11: case 12: case 13: case 14: case 15: case 16: case 17: case 18: case 19: case 20:
                                case 21: case 22: case 23: case 24: case 25: case 26: case 27: case 28: case 29: case 30:
                                case 31: case 32: case 33: case 34: case 35: case 36: case 37: case 38: case 39: case 40:
                                case 41: case 42: case 43: case 44: case 45: case 46: case 47: case 48: case 49: case 50:
                                case 51:
                                case 90: case 97:
                                    this.ShortRuneAttack(this.nextAttack);
                                    break;

                                case 88: // 가비 : 스피딩
                                    // GABY_SPEEDING applies only while the rune is equipped and
                                    // its skillCoolList entry is true; it gives MOVESPEED_PER to
                                    // own-side units within findrange from attribute values 0 and
                                    // 1, then CompleteDefRune is called with the rune name.
                                    tempdefname = RUNELIST.GABY_SPEEDING.ToString();
                                    if(this.IsEquipRune(tempdefname) && this.skillCoolList.ContainsKey(tempdefname) && this.skillCoolList[tempdefname])
                                    {
                                        if (enemyType == "our")
                                        {
                                            for (int i = 0; i < menuMng.npcMng.solidierTransList.Count; ++i)
                                            {
                                                if (Vector3.Distance(this.transform.localPosition, menuMng.npcMng.solidierTransList[i].localPosition) < this.findrange)
                                                {
                                                    menuMng.npcMng.solidierList[i].AddBuff(UnitBuffType.MOVESPEED_PER, DataBase.Instance.runeInfoList[RUNELIST.GABY_SPEEDING.ToString()].attrivalue[0], DataBase.Instance.runeInfoList[RUNELIST.GABY_SPEEDING.ToString()].attrivalue[1], true, true);
                                                }
                                            }
                                        }
                                        if (enemyType == "enemy")
                                        {
                                            for (int i = 0; i < menuMng.npcMng.AIsolidierTransList.Count; ++i)
                                            {
                                                if (Vector3.Distance(this.transform.localPosition, menuMng.npcMng.AIsolidierTransList[i].localPosition) < this.findrange)
                                                {
                                                    menuMng.npcMng.AIsolidierList[i].AddBuff(UnitBuffType.MOVESPEED_PER, DataBase.Instance.runeInfoList[RUNELIST.GABY_SPEEDING.ToString()].attrivalue[0], DataBase.Instance.runeInfoList[RUNELIST.GABY_SPEEDING.ToString()].attrivalue[1], true, true);
                                                }
                                            }
                                        }
                                        CompleteDefRune(null, tempdefname);
                                    }
                                    break;

                                case 1000:
                                default:
                                    fastattack = false; // 일반공격에서는 2번공격이 나소 않도록 수정
                                    this.ShortNormalAttack(this.elemental, attackPMType, 0f, 0f, false, false, false);
                                    break;
                            }
                        }

                        // Unless a follow-up swing is pending (fastattack), the combo count resets
                        // and nextAttack returns to -1 so the next hit frame chooses again.
                        if (!this.fastattack)
                        {
                            this.fastcount = 0;
                            this.nextAttack = -1;
                        }
                    }
                }
            }
            else if (this.state == "attackready")
            {
                // Rune attacks wait here until SkillPingAnimationLoop clears startbash.
                if (!startbash)
                {
                    SetState("attack");
                }
            }

            // Frame advance: aninum runs from 0 to the cap and then wraps to 0.
            this.aninum++;

            this.tempmaxnum = maxnum;
            // Walking while noMove is set pins the frame at 0: the cap becomes 0, so aninum goes
            // to 1 and straight back to 0, freezing the walk cycle.
            if(noMove && this.state == "walk")
            {
                tempmaxnum = 0;
            }

            if (this.aninum > this.tempmaxnum)
            {
                this.aninum = 0;
                // Each full animation cycle ends with SetAttackPossibleInit before the
                // state-specific step.
                this.SetAttackPossibleInit();
     
                if (this.state == "attack")
                {
                    // A finished swing with no pending follow-up sends the unit to attackidle with
                    // attackPossible false.
                    if (!fastattack)
                    {
                        attackPossible = false;
                        this.SetState("attackidle");
                    }
                }
                else if (this.state == "idle")
                {
                    // One full idle cycle starts a target search.
                    this.SetState("findtarget");
                    this.SetFindTarget();
                }
                else if (this.state == "show")
                {
                    // After one show cycle the unit goes idle; a skeleton's sprite is first
                    // shifted 6 units down.
                    if (this.myname == "skeleton")
                        this.sprite.transform.localPosition = new Vector3(0f, -6f, 0f);
                    
                    this.SetState("idle");
                }
            }
        }
    }
}
