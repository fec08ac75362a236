/*
 * Loads main-mission progress from the server into SaveLoadManager and drives the world map's
 * stage-line popup and the effects that play on it. A tap on a tema button picks one of three
 * pages of 20 stages, then lays out the 20 slots and marks each one open, cleared or locked.
 * Pending events are passed through CommonValue fields, where -1 means nothing is pending: a tema
 * to open, a star reward, a stage to open and a stage info to show. The effects run in a chain:
 * TemaEffect, then OpenStageLine, then RewardEffect, then OpenStageEffect, then OpenStageInfo.
 * Each step clears its own flag and hands off to the next pending one, or calls ResetStageOpen
 * when nothing is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public partial class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Requests the player's main missions and rebuilds SaveLoadManager.mainmissionList from the
	/// reply. Only on the first successful load does it also spawn the mobs for unfinished
	/// animal-kill missions.
	/// </summary>
	public IEnumerator GetMainMission()
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("uid", DataBase.Instance.uid);
		// If the request fails, error popup 1 is shown. If the reply is the text "error", popup 0
		// is shown. An empty reply leaves the list and firstMissionLoad untouched.
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
		{
			if (!iserror)
			{
				if (wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("MISSIONLOAD", 0);
				}
				else if (wwwtext != string.Empty)
				{
					// The list is cleared before parsing, so a reply of "[]" or "null" leaves the
					// player with no missions.
					SaveLoadManager.Instance.mainmissionList.Clear();
					if (wwwtext != "[]" && wwwtext != null && wwwtext != "null" && wwwtext != string.Empty)
					{
						// The reply is a JSON object whose values are '|'-separated records. Field
						// 0 is the mission id (a key into DataBase.Instance.mainmissionList),
						// field 1 is the progress and field 3 is the success flag "1". Each record
						// must split into at least four fields.
						Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
						foreach (KeyValuePair<string, string> pair in dictionary)
						{
							string text = pair.Value;
							string[] array = text.Split(new char[]
							{
								'|'
							});
							// Blank numeric fields become "0", so the int.Parse calls below do not
							// throw on them.
							if (array[1] == null || array[1] == string.Empty)
							{
								array[1] = "0";
							}
							if (array[2] == null || array[2] == string.Empty)
							{
								array[2] = "0";
							}
							// The goal is count2 when it is non-zero, otherwise count. For
							// example, count 5 and count2 0 give 5, while count 5 and count2 8
							// give 8.
							int num = (DataBase.Instance.mainmissionList[array[0]].count2 == 0) ? DataBase.Instance.mainmissionList[array[0]].count : DataBase.Instance.mainmissionList[array[0]].count2;
							if (array[3] == "1")
							{
								SaveLoadManager.Instance.mainmissionList.Add(array[0], new SaveLoadManager._tagMainMission(DataBase.Instance.mainmissionList[array[0]].level, int.Parse(array[1]), num, true));
							}
							else
							{
								SaveLoadManager.Instance.mainmissionList.Add(array[0], new SaveLoadManager._tagMainMission(DataBase.Instance.mainmissionList[array[0]].level, int.Parse(array[1]), num, false));
							}
							// Spawning happens only before the first successful load, so reloading
							// missions later does not add a second set of mobs.
							if (!this.firstMissionLoad)
							{
								// A mission spawns mobs only if it is a "killanimal" mission, its
								// progress is still below the goal, it is not yet successful and
								// its target is not pig or squirrel.
								if (DataBase.Instance.mainmissionList[array[0]].att1 == "killanimal" && int.Parse(array[1]) < num && DataBase.Instance.mainmissionList[array[0]].att2 != "pig" && DataBase.Instance.mainmissionList[array[0]].att2 != "squirrel" && !SaveLoadManager.Instance.mainmissionList[array[0]].success)
								{
									// The number spawned is the mission's count, not the goal num
									// chosen above, and the prefab name is built as "mob-" plus
									// att2.
									for (int i = 0; i < DataBase.Instance.mainmissionList[array[0]].count; i++)
									{
										this.npcMng.CreateNPCMob("mob-" + DataBase.Instance.mainmissionList[array[0]].att2);
									}
								}
							}
						}
					}
					// This is set after any non-empty, non-"error" reply, even one with no
					// missions.
					this.firstMissionLoad = true;
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("MISSIONLOAD", 1);
			}
		};
		// The coroutine waits here until BackGround's request finishes and the callback above has
		// run.
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(wwwform, "MISSION/getMainMission.php", "menu_getmainmission", sv, true));
		yield break;
	}

	/// <summary>
	/// Plays the unlock animation for the tema in CommonValue.nextStarOpenTema (1-based) and then
	/// opens that tema's stage line if a stage or info is pending. The camera first pans to the
	/// island. The island then shrinks from 2.5x, the boss shrinks from 5x, and each drop ends with
	/// a sound, a world shake and the tree effect.
	/// </summary>
	public IEnumerator TemaEffect()
	{
		// effectTema is 1-based, so every array access below uses effectTema - 1.
		int effectTema = CommonValue.Instance.nextStarOpenTema;
		this.worldCol.SetActive(true);
		yield return base.StartCoroutine(this.dragMng.LerpMove(this.temaIslandObj[effectTema - 1].transform.localPosition));
		bool life = true;
		this.temaBossObj[effectTema - 1].SetActive(false);
		this.temaIslandObj[effectTema - 1].SetActive(true);
		this.temaIslandObj[effectTema - 1].transform.localScale = Vector3.one * 2.5f;
		Vector3 tempPos = this.temaIslandObj[effectTema - 1].transform.localScale;
		yield return new WaitForSeconds(0.15f);
		// Only x and y shrink, by 0.3 every 0.02 s: 2.5 → 2.2 → 1.9 → 1.6 → 1.3 → about 1.0, so
		// roughly five frames. Once x reaches 1 or less, the scale snaps to Vector3.one, which
		// also resets z.
		while (life)
		{
			tempPos.x -= 0.3f;
			tempPos.y -= 0.3f;
			if (tempPos.x <= 1f)
			{
				AudioManager.Instance.Play(13, false, "effect", 3, -1, false, 0f);
				tempPos = Vector3.one;
				life = false;
			}
			this.temaIslandObj[effectTema - 1].transform.localScale = tempPos;
			yield return new WaitForSeconds(0.02f);
		}
		this.worldShake.SetOption(30f, 50f);
		this.worldShake.StartLTopRBottomShake(0.3f);
		yield return new WaitForSeconds(0.3f);
		life = true;
		this.temaBossObj[effectTema - 1].SetActive(true);
		this.temaBossObj[effectTema - 1].transform.localScale = Vector3.one * 5f;
		tempPos = this.temaBossObj[effectTema - 1].transform.localScale;
		yield return new WaitForSeconds(0.15f);
		// The boss shrinks by 0.6 a step: 5 → 4.4 → … → 0.8 → 0.2. It stops at the eighth step and
		// snaps to 0.7 on all axes.
		while (life)
		{
			tempPos.x -= 0.6f;
			tempPos.y -= 0.6f;
			if (tempPos.x <= 0.7f)
			{
				AudioManager.Instance.Play(13, false, "effect", 3, -1, false, 0f);
				tempPos = Vector3.one * 0.7f;
				life = false;
			}
			this.temaBossObj[effectTema - 1].transform.localScale = tempPos;
			yield return new WaitForSeconds(0.02f);
		}
		this.temaBossObj[effectTema - 1].GetComponent<WorldBossAnimation>().CheckStart();
		this.worldShake.SetOption(30f, 50f);
		this.worldShake.StartLTopRBottomShake(0.3f);
		yield return new WaitForSeconds(0.3f);
		this.islandMng.StartTreeEffect(effectTema);
		yield return new WaitForSeconds(1f);
		// The tema flag is cleared before the stage line opens, so OpenStageLine and the effects
		// it chains do not replay this animation.
		CommonValue.Instance.nextStarOpenTema = -1;
		// If a stage is waiting to open, the stage line for nextInfoOpenTema is opened, defaulting
		// to the tema just animated. The page argument 0 is then replaced inside OpenStageLine by
		// the page of the pending stage.
		if (CommonValue.Instance.nextStarOpenStage != -1)
		{
			if (CommonValue.Instance.nextInfoOpenTema == -1)
			{
				CommonValue.Instance.nextInfoOpenTema = effectTema;
			}
			base.StartCoroutine(this.OpenStageLine(this.btn_boss[CommonValue.Instance.nextInfoOpenTema - 1], 0));
		}
		else if (CommonValue.Instance.nextInfoOpenTema != -1)
		{
			base.StartCoroutine(this.OpenStageLine(this.btn_boss[CommonValue.Instance.nextInfoOpenTema - 1], 0));
		}
		else
		{
			CommonValue.Instance.ResetStageOpen();
		}
		this.ClosePopupWorldCheck(null);
		yield break;
	}

	/// <summary>
	/// Handles a tap on a tema button. The tap is ignored when the UI camera's ray hits anything
	/// tagged "UI" or "DontTouch", so overlaid panels block it. Otherwise page -1 lets the
	/// coroutine choose the page.
	/// </summary>
	public void OpenStageLine(tk2dUIItem g)
	{
		this.ray = this.uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] array = Physics.RaycastAll(this.ray);
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].collider.CompareTag("UI") || array[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
		}
		base.StartCoroutine(this.OpenStageLine(g, -1));
	}

	/// <summary>
	/// Moves one page back on the open stage line. It ignores taps that hit UI colliders, clamps
	/// the page at 0 and reopens the line for select_tema.
	/// </summary>
	public void StageBtn_Prev(tk2dUIItem g)
	{
		this.ray = this.uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] array = Physics.RaycastAll(this.ray);
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].collider.CompareTag("UI") || array[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
		}
		this.stagepage--;
		if (this.stagepage < 0)
		{
			this.stagepage = 0;
		}
		base.StartCoroutine(this.OpenStageLine(this.btn_boss[this.select_tema - 1], this.stagepage));
	}

	/// <summary>
	/// Moves one page forward. The page is clamped at 2, because each tema has 60 stages shown as
	/// three pages of 20.
	/// </summary>
	public void StageBtn_Next(tk2dUIItem g)
	{
		this.ray = this.uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] array = Physics.RaycastAll(this.ray);
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].collider.CompareTag("UI") || array[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
		}
		this.stagepage++;
		if (this.stagepage > 2)
		{
			this.stagepage = 2;
		}
		base.StartCoroutine(this.OpenStageLine(this.btn_boss[this.select_tema - 1], this.stagepage));
	}

	/// <summary>
	/// Builds the stage-line popup for the tema named by g (its GameObject name must parse as an
	/// int). It first waits for the camera pan, then positions and marks the 20 slots of the chosen
	/// page. Last, it runs whichever pending effect or info popup comes first.
	/// </summary>
	public IEnumerator OpenStageLine(tk2dUIItem g, int page)
	{
		if (this.tempBuilding.gameObject.activeSelf)
		{
			yield break;
		}
		// A tap that ends a world drag only clears the flag and opens nothing.
		if (this.worldDrag)
		{
			this.worldDrag = false;
			yield break;
		}
		this.select_tema = int.Parse(g.name);
		// With page -1, an earlier tema opens on its last page (2) and a later tema on page 0. The
		// current tema opens on the page holding its max stage: (maxStage - 1) / 20, so 20 gives
		// 0, 21 gives 1 and 45 gives 2.
		if (page == -1)
		{
			if (SaveLoadManager.Instance.GetMaxTema() > this.select_tema)
			{
				page = 2;
			}
			else if (SaveLoadManager.Instance.GetMaxTema() == this.select_tema)
			{
				page = (SaveLoadManager.Instance.GetMaxStage() - 1) / 20;
			}
			else
			{
				page = 0;
			}
		}
		int rewardpage = -1;
		int openpage = -1;
		// Pending reward and open stages are tema-local numbers from 1 to 60, and they force the
		// page that contains them. The open stage wins when both are set.
		if (CommonValue.Instance.nextStarRewardStage != -1)
		{
			rewardpage = (CommonValue.Instance.nextStarRewardStage - 1) / 20;
			page = rewardpage;
		}
		if (CommonValue.Instance.nextStarOpenStage != -1)
		{
			openpage = (CommonValue.Instance.nextStarOpenStage - 1) / 20;
			page = openpage;
		}
		// Only one page is shown, so a reward on a different page from the opening stage is
		// dropped. For example, reward 20 (page 0) and open 21 (page 1) clear the reward.
		if (openpage != -1 && rewardpage != openpage)
		{
			CommonValue.Instance.nextStarRewardStage = -1;
		}
		this.stagepage = page;
		this.BuildInfo_X();
		CommonValue.Instance.selectTema = -1;
		this.stagebtn.gameObject.SetActive(false);
		this.stageline.gameObject.SetActive(false);
		this.stagelinebox.gameObject.SetActive(false);
		this.backCol.SetActive(true);
		this.buildInfo.SetActive(false);
		this.dontouch_buildinfo.SetActive(false);
		// Sets the title, line layout and positions for each tema. Temas 11–14 use plain numeric
		// titles and put stagebtn at the origin. Any other value leaves the previous settings in
		// place.
		switch (this.select_tema)
		{
		case 1:
			this.select_stagetitle = Language.Instance.GetText(1300) + " ";
			this.select_line = 0;
			this.stageline.transform.localPosition = new Vector3(281f, -1453f, 0f);
			this.stagebtn.transform.localPosition = new Vector3(-9f, 557f, 0f);
			break;
		case 2:
			this.select_stagetitle = Language.Instance.GetText(1301) + " ";
			this.select_line = 1;
			this.stageline.transform.localPosition = new Vector3(424f, -1091f, 0f);
			this.stagebtn.transform.localPosition = new Vector3(122f, 927f, 0f);
			break;
		case 3:
			this.select_stagetitle = Language.Instance.GetText(1302) + " ";
			this.select_line = 2;
			this.stageline.transform.localPosition = new Vector3(426f, -715f, 0f);
			this.stagebtn.transform.localPosition = new Vector3(120f, 1300f, 0f);
			break;
		case 4:
			this.select_stagetitle = Language.Instance.GetText(1303) + " ";
			this.select_line = 0;
			this.stageline.transform.localPosition = new Vector3(432f, -276f, 0f);
			this.stagebtn.transform.localPosition = new Vector3(124f, 1741f, 0f);
			break;
		case 5:
			this.select_stagetitle = Language.Instance.GetText(1304) + " ";
			this.select_line = 1;
			this.stageline.transform.localPosition = new Vector3(705f, -301f, 0f);
			this.stagebtn.transform.localPosition = new Vector3(409f, 1715f, 0f);
			break;
		case 6:
			this.select_stagetitle = Language.Instance.GetText(1305) + " ";
			this.select_line = 2;
			this.stageline.transform.localPosition = new Vector3(1002f, -419f, 0f);
			this.stagebtn.transform.localPosition = new Vector3(692f, 1598f, 0f);
			break;
		case 7:
			this.select_stagetitle = Language.Instance.GetText(1306) + " ";
			this.select_line = 0;
			this.stageline.transform.localPosition = new Vector3(1227f, -263f, 0f);
			this.stagebtn.transform.localPosition = new Vector3(927f, 1746f, 0f);
			break;
		case 8:
			this.select_stagetitle = Language.Instance.GetText(1307) + " ";
			this.select_line = 1;
			this.stageline.transform.localPosition = new Vector3(1467f, -164f, 0f);
			this.stagebtn.transform.localPosition = new Vector3(1187f, 1848f, 0f);
			break;
		case 9:
			this.select_stagetitle = Language.Instance.GetText(1308) + " ";
			this.select_line = 2;
			this.stageline.transform.localPosition = new Vector3(1818f, -394f, 0f);
			this.stagebtn.transform.localPosition = new Vector3(1521f, 1611f, 0f);
			break;
		case 10:
			this.select_stagetitle = Language.Instance.GetText(1309) + " ";
			this.select_line = 2;
			this.stageline.transform.localPosition = new Vector3(2138f, -168f, 0f);
			this.stagebtn.transform.localPosition = new Vector3(1830f, 1844f, 0f);
			break;
		case 11:
			this.select_stagetitle = "2 ";
			this.select_line = 1;
			this.stageline.transform.localPosition = new Vector3(2309f, -2194f, 0f);
			this.stagebtn.transform.localPosition = default(Vector3);
			break;
		case 12:
			this.select_stagetitle = "3 ";
			this.select_line = 2;
			this.stageline.transform.localPosition = new Vector3(1854f, -1986f, 0f);
			this.stagebtn.transform.localPosition = default(Vector3);
			break;
		case 13:
			this.select_stagetitle = "4 ";
			this.select_line = 0;
			this.stageline.transform.localPosition = new Vector3(1216f, -2249f, 0f);
			this.stagebtn.transform.localPosition = default(Vector3);
			break;
		case 14:
			this.select_stagetitle = "5 ";
			this.select_line = 1;
			this.stageline.transform.localPosition = new Vector3(545f, -2002f, 0f);
			this.stagebtn.transform.localPosition = default(Vector3);
			break;
		}
		// Camera targets exist only for temas 1–10. Other temas reuse the last movePos.
		switch (this.select_tema)
		{
		case 1:
			this.movePos = new Vector3(280f, -1478f, 0f);
			break;
		case 2:
			this.movePos = new Vector3(415f, -1113f, 0f);
			break;
		case 3:
			this.movePos = new Vector3(398f, -727f, 0f);
			break;
		case 4:
			this.movePos = new Vector3(453f, -289f, 0f);
			break;
		case 5:
			this.movePos = new Vector3(698f, -312f, 0f);
			break;
		case 6:
			this.movePos = new Vector3(982f, -430f, 0f);
			break;
		case 7:
			this.movePos = new Vector3(1214f, -278f, 0f);
			break;
		case 8:
			this.movePos = new Vector3(1447f, -165f, 0f);
			break;
		case 9:
			this.movePos = new Vector3(1794f, -402f, 0f);
			break;
		case 10:
			this.movePos = new Vector3(2093f, -173f, 0f);
			break;
		}
		// The layout is built only after the camera pan finishes.
		yield return base.StartCoroutine(this.dragMng.LerpMove(this.movePos));
		this.ClosePopupWorldCheck(null);
		this.select_line = 1;
		// The sprite name is "stageline" followed by the line index. The branches below hold a
		// matching set of 20 slot positions for each index.
		this.stageline.SetSprite("stageline" + this.select_line);
		if (this.select_line == 1)
		{
			this.stageImage[0].transform.localPosition = new Vector3(-375f, 56f, 0f);
			this.stageImage[1].transform.localPosition = new Vector3(-386f, -72f, 0f);
			this.stageImage[2].transform.localPosition = new Vector3(-299f, -149f, 0f);
			this.stageImage[3].transform.localPosition = new Vector3(-185f, -181f, 0f);
			this.stageImage[4].transform.localPosition = new Vector3(-157f, -52f, 0f);
			this.stageImage[5].transform.localPosition = new Vector3(-257f, -13f, 0f);
			this.stageImage[6].transform.localPosition = new Vector3(-161f, 81f, 0f);
			this.stageImage[7].transform.localPosition = new Vector3(-262f, 138f, 0f);
			this.stageImage[8].transform.localPosition = new Vector3(-130f, 213f, 0f);
			this.stageImage[9].transform.localPosition = new Vector3(-35f, 129f, 0f);
			this.stageImage[10].transform.localPosition = new Vector3(68f, 116f, 0f);
			this.stageImage[11].transform.localPosition = new Vector3(147f, 223f, 0f);
			this.stageImage[12].transform.localPosition = new Vector3(184f, 78f, 0f);
			this.stageImage[13].transform.localPosition = new Vector3(285f, 124f, 0f);
			this.stageImage[14].transform.localPosition = new Vector3(401f, 15f, 0f);
			this.stageImage[15].transform.localPosition = new Vector3(278f, -24f, 0f);
			this.stageImage[16].transform.localPosition = new Vector3(175f, -58f, 0f);
			this.stageImage[17].transform.localPosition = new Vector3(91f, -167f, 0f);
			this.stageImage[18].transform.localPosition = new Vector3(236f, -210f, 0f);
			this.stageImage[19].transform.localPosition = new Vector3(339f, -132f, 0f);
			// Only the line-1 layout also moves stagelinebox and the 20 stageBox hit areas onto
			// the slot images.
			this.stagelinebox.transform.localPosition = this.stageline.transform.localPosition;
			for (int k = 0; k < 20; k++)
			{
				this.stageBox[k].transform.localPosition = this.stageImage[k].transform.localPosition;
			}
		}
		else if (this.select_line == 0)
		{
			this.stageImage[0].transform.localPosition = new Vector3(-371f, -36f, 0f);
			this.stageImage[1].transform.localPosition = new Vector3(-396f, -172f, 0f);
			this.stageImage[2].transform.localPosition = new Vector3(-297f, -237f, 0f);
			this.stageImage[3].transform.localPosition = new Vector3(-192f, -261f, 0f);
			this.stageImage[4].transform.localPosition = new Vector3(-157f, -126f, 0f);
			this.stageImage[5].transform.localPosition = new Vector3(-259f, -97f, 0f);
			this.stageImage[6].transform.localPosition = new Vector3(-158f, 6f, 0f);
			this.stageImage[7].transform.localPosition = new Vector3(-268f, 62f, 0f);
			this.stageImage[8].transform.localPosition = new Vector3(-127f, 136f, 0f);
			this.stageImage[9].transform.localPosition = new Vector3(-39f, 40f, 0f);
			this.stageImage[10].transform.localPosition = new Vector3(81f, 33f, 0f);
			this.stageImage[11].transform.localPosition = new Vector3(146f, 144f, 0f);
			this.stageImage[12].transform.localPosition = new Vector3(191f, 7f, 0f);
			this.stageImage[13].transform.localPosition = new Vector3(293f, 56f, 0f);
			this.stageImage[14].transform.localPosition = new Vector3(387f, -66f, 0f);
			this.stageImage[15].transform.localPosition = new Vector3(283f, -99f, 0f);
			this.stageImage[16].transform.localPosition = new Vector3(175f, -147f, 0f);
			this.stageImage[17].transform.localPosition = new Vector3(96f, -258f, 0f);
			this.stageImage[18].transform.localPosition = new Vector3(227f, -283f, 0f);
			this.stageImage[19].transform.localPosition = new Vector3(348f, -214f, 0f);
		}
		else if (this.select_line == 2)
		{
			this.stageImage[0].transform.localPosition = new Vector3(-405f, -258f, 0f);
			this.stageImage[1].transform.localPosition = new Vector3(-288f, -282f, 0f);
			this.stageImage[2].transform.localPosition = new Vector3(-167f, -249f, 0f);
			this.stageImage[3].transform.localPosition = new Vector3(-207f, -115f, 0f);
			this.stageImage[4].transform.localPosition = new Vector3(-324f, -135f, 0f);
			this.stageImage[5].transform.localPosition = new Vector3(-331f, 1f, 0f);
			this.stageImage[6].transform.localPosition = new Vector3(-221f, 34f, 0f);
			this.stageImage[7].transform.localPosition = new Vector3(-118f, 13f, 0f);
			this.stageImage[8].transform.localPosition = new Vector3(-85f, 149f, 0f);
			this.stageImage[9].transform.localPosition = new Vector3(44f, 158f, 0f);
			this.stageImage[10].transform.localPosition = new Vector3(19f, 27f, 0f);
			this.stageImage[11].transform.localPosition = new Vector3(145f, 71f, 0f);
			this.stageImage[12].transform.localPosition = new Vector3(196f, -44f, 0f);
			this.stageImage[13].transform.localPosition = new Vector3(268f, 59f, 0f);
			this.stageImage[14].transform.localPosition = new Vector3(309f, -86f, 0f);
			this.stageImage[15].transform.localPosition = new Vector3(148f, -176f, 0f);
			this.stageImage[16].transform.localPosition = new Vector3(46f, -266f, 0f);
			this.stageImage[17].transform.localPosition = new Vector3(205f, -298f, 0f);
			this.stageImage[18].transform.localPosition = new Vector3(311f, -239f, 0f);
			this.stageImage[19].transform.localPosition = new Vector3(416f, -176f, 0f);
		}
		this.stagebtn.gameObject.SetActive(true);
		this.stageline.gameObject.SetActive(true);
		this.stagelinebox.gameObject.SetActive(true);
		// Only the chosen page's object stays active, so page must be 0, 1 or 2.
		for (int l = 0; l < 3; l++)
		{
			this.stagePageObj[l].SetActive(false);
		}
		this.stagePageObj[page].SetActive(true);
		// startstage is the tema-local offset of the page: 0, 20 or 40.
		int startstage = page * 20;
		for (int i = 0; i < 20; i++)
		{
			// thisstage is the global stage number, (tema - 1) * 60 + page offset + slot. For
			// example, tema 2, page 1, slot 4 gives 60 + 20 + 5 = 85, and the label reads
			// "stagecount_25".
			int thisstage = (this.select_tema - 1) * 60 + (i + 1) + startstage;
			this.stagelabel[i].SetSprite("stagecount_" + (startstage + (i + 1)));
			// The story icon shows unless the stage's itemResultList entry has story "0". Every
			// global stage number on the page must exist as a key.
			if (DataBase.Instance.itemResultList[thisstage.ToString()].story == "0")
			{
				this.stageStoryIcon[i].SetActive(false);
			}
			else
			{
				this.stageStoryIcon[i].SetActive(true);
			}
			// A slot is open when its tema is before the max tema, or when it is in the max tema
			// and its 0-based index is below maxStage. With maxStage 5, stages 1–5 are open, and
			// stage 5 is the current frontier.
			if (this.select_tema < SaveLoadManager.Instance.GetMaxTema() || (this.select_tema == SaveLoadManager.Instance.GetMaxTema() && i + startstage < SaveLoadManager.Instance.GetMaxStage()))
			{
				this.stageBackImage[i].SetSprite("stage_back_clear");
				this.stageInImage[i].SetSprite("stage_icon_" + (i + 1));
				this.stageBox[i].enabled = true;
				this.stageExpArrow0[i].SetActive(false);
				this.stageExpArrow1[i].SetActive(false);
				this.stageExpArrow2[i].SetActive(false);
				if (SaveLoadManager.Instance.GetMaxTema() >= this.select_tema)
				{
					this.stageStar1[i].gameObject.SetActive(false);
					// num is the player's global max stage. Stars appear only on stages strictly
					// before it, and the frontier stage stays starless.
					int num = (SaveLoadManager.Instance.GetMaxTema() - 1) * 60 + SaveLoadManager.Instance.GetMaxStage();
					if (num == thisstage)
					{
						this.stageStar1[i].gameObject.SetActive(false);
					}
					else if (num > thisstage)
					{
						this.stageStar1[i].gameObject.SetActive(true);
						this.stageStar1[i].SetSprite("start");
					}
				}
				if (i + 1 + startstage == SaveLoadManager.Instance.GetMaxStage() && this.select_tema == SaveLoadManager.Instance.GetMaxTema())
				{
					this.stageStar1[i].gameObject.SetActive(false);
				}
				// The pending reward's star is hidden here so that RewardEffect can pop it in.
				if (i + 1 + startstage == CommonValue.Instance.nextStarRewardStage && this.select_tema == SaveLoadManager.Instance.GetMaxTema())
				{
					this.stageStar1[i].gameObject.SetActive(false);
				}
				// ShowExpArrow takes the 0-based stage index within the tema, not the slot index.
				this.ShowExpArrow(this.select_tema, i + startstage);
				if (CommonValue.Instance.nextStarRewardStage == i + 1 + startstage)
				{
					this.stageStar1[i].gameObject.SetActive(false);
				}
				// The stage about to be opened is drawn locked, with its hit box disabled, so
				// OpenStageEffect can fade it from locked to open.
				if (CommonValue.Instance.nextStarOpenStage == i + 1 + startstage)
				{
					this.stageBackImage[i].SetSprite("stage_back_noclear");
					this.stageInImage[i].SetSprite("stage_icon_rock");
					this.stageStar1[i].gameObject.SetActive(false);
					this.stageBox[i].enabled = false;
					this.stageExpArrow0[i].SetActive(false);
					this.stageExpArrow1[i].SetActive(false);
					this.stageExpArrow2[i].SetActive(false);
				}
			}
			else
			{
				this.stageBackImage[i].SetSprite("stage_back_noclear");
				this.stageInImage[i].SetSprite("stage_icon_rock");
				this.stageStar1[i].gameObject.SetActive(false);
				this.stageBox[i].enabled = false;
				this.stageExpArrow0[i].SetActive(false);
				this.stageExpArrow1[i].SetActive(false);
				this.stageExpArrow2[i].SetActive(false);
			}
		}
		this.backCol.SetActive(true);
		// Only one chain starts here. RewardEffect hands on to OpenStageEffect itself, and an info
		// popup alone waits 0.3 s before opening.
		if (CommonValue.Instance.nextStarRewardStage != -1)
		{
			yield return base.StartCoroutine("RewardEffect");
		}
		else if (CommonValue.Instance.nextStarOpenStage != -1)
		{
			yield return base.StartCoroutine("OpenStageEffect");
		}
		else if (CommonValue.Instance.nextInfoOpenStage != -1)
		{
			yield return new WaitForSeconds(0.3f);
			this.OpenStageInfo(CommonValue.Instance.nextInfoOpenStage);
			CommonValue.Instance.ResetStageOpen();
		}
		else
		{
			CommonValue.Instance.ResetStageOpen();
		}
		this.ClosePopupWorldCheck(null);
		yield break;
	}

	/// <summary>
	/// Shows from 0 to 3 arrows on a slot, depending on how far the player's level is above the
	/// stage's level_max. For example, player level 10 with level_max 8 meets the "-2" rule and
	/// lights two arrows. When no rule matches, the arrows are left as the caller set them.
	/// </summary>
	private void ShowExpArrow(int select_tema, int i)
	{
		// i is tema-local and 0-based, so subtracting the current page offset gives the slot.
		// Stage 45 on page 2 maps to slot 5.
		int num = i - this.stagepage * 20;
		// stageScoreList is indexed by the global stage number, as in thisstage.
		if (DataBase.Instance.stageScoreList[i + 1 + (select_tema - 1) * 60].level_max <= SaveLoadManager.Instance.GetPlayerLevel() - 3)
		{
			this.stageExpArrow0[num].SetActive(true);
			this.stageExpArrow1[num].SetActive(true);
			this.stageExpArrow2[num].SetActive(true);
		}
		else if (DataBase.Instance.stageScoreList[i + 1 + (select_tema - 1) * 60].level_max <= SaveLoadManager.Instance.GetPlayerLevel() - 2)
		{
			this.stageExpArrow0[num].SetActive(true);
			this.stageExpArrow1[num].SetActive(true);
			this.stageExpArrow2[num].SetActive(false);
		}
		else if (DataBase.Instance.stageScoreList[i + 1 + (select_tema - 1) * 60].level_max <= SaveLoadManager.Instance.GetPlayerLevel() - 1)
		{
			this.stageExpArrow0[num].SetActive(true);
			this.stageExpArrow1[num].SetActive(false);
			this.stageExpArrow2[num].SetActive(false);
		}
	}

	/// <summary>
	/// Pops in the star of nextStarRewardStage. The star jumps to 1.5x, then 2x, then shrinks by
	/// 0.2 every 0.02 s until it snaps to 1, followed by a sound and a light shake. The code then
	/// clears the reward and runs OpenStageEffect if a stage is waiting.
	/// </summary>
	private IEnumerator RewardEffect()
	{
		// backCol is off and worldCol on only while the effect plays, and backCol is restored
		// before any chaining.
		this.backCol.SetActive(false);
		this.worldCol.SetActive(true);
		// This maps the tema-local stage to its slot on the page: stage 45 gives 44 % 20 + 1 = 5,
		// which is stageStar1[4].
		this.select_reward = (CommonValue.Instance.nextStarRewardStage - 1) % 20 + 1;
		this.rewardObj = this.stageStar1[this.select_reward - 1];
		this.rewardObj.gameObject.SetActive(true);
		this.rewardObj.transform.localScale = new Vector3(1.5f, 1.5f, 0f);
		yield return new WaitForSeconds(0.3f);
		this.rewardObj.transform.localScale = new Vector3(2f, 2f, 0f);
		yield return new WaitForSeconds(0.1f);
		this.effectLife = true;
		while (this.effectLife)
		{
			this.pos = this.rewardObj.transform.localScale;
			this.pos.x = this.pos.x - 0.2f;
			this.pos.y = this.pos.y - 0.2f;
			if (this.pos.x <= 1f)
			{
				AudioManager.Instance.Play(13, false, "effect", 3, -1, false, 0f);
				this.pos = Vector3.one;
				this.effectLife = false;
			}
			this.rewardObj.transform.localScale = this.pos;
			yield return new WaitForSeconds(0.02f);
		}
		this.worldShake.SetOption(20f, 40f);
		this.worldShake.StartLTopRBottomShake(0.2f);
		yield return new WaitForSeconds(0.1f);
		CommonValue.Instance.nextStarRewardStage = -1;
		this.ClosePopupWorldCheck(null);
		this.backCol.SetActive(true);
		if (CommonValue.Instance.nextStarOpenStage != -1)
		{
			yield return base.StartCoroutine("OpenStageEffect");
		}
		else
		{
			CommonValue.Instance.ResetStageOpen();
		}
		this.ClosePopupWorldCheck(null);
		yield break;
	}

	/// <summary>
	/// Fades the slot of nextStarOpenStage out from full alpha by 0.05 every 0.02 s (about 20
	/// steps). It then swaps the slot to the cleared sprites, fades it back in and re-enables its
	/// hit box.
	/// </summary>
	private IEnumerator OpenStageEffect()
	{
		this.backCol.SetActive(false);
		this.worldCol.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		this.effectColor = Color.white;
		// The tema-local stage is kept here because the flag is cleared before the arrows are
		// shown.
		int beforeselect_reward = CommonValue.Instance.nextStarOpenStage;
		this.select_reward = (CommonValue.Instance.nextStarOpenStage - 1) % 20 + 1;
		this.effectLife = true;
		while (this.effectLife)
		{
			this.effectColor.a = this.effectColor.a - 0.05f;
			if (this.effectColor.a <= 0f)
			{
				this.effectColor.a = 0f;
				this.effectLife = false;
			}
			this.stageBackImage[this.select_reward - 1].color = this.effectColor;
			this.stageInImage[this.select_reward - 1].color = this.effectColor;
			this.stagelabel[this.select_reward - 1].color = this.effectColor;
			yield return new WaitForSeconds(0.02f);
		}
		yield return new WaitForSeconds(0.2f);
		this.stageBackImage[this.select_reward - 1].SetSprite("stage_back_clear");
		this.stageInImage[this.select_reward - 1].SetSprite("stage_icon_" + this.select_reward);
		// The star stays inactive, but its color is still faded in with the slot.
		this.stageStar1[this.select_reward - 1].gameObject.SetActive(false);
		this.stageStar1[this.select_reward - 1].color = this.effectColor;
		this.effectLife = true;
		while (this.effectLife)
		{
			this.effectColor.a = this.effectColor.a + 0.05f;
			if (this.effectColor.a >= 1f)
			{
				this.effectColor.a = 1f;
				this.effectLife = false;
			}
			this.stageBackImage[this.select_reward - 1].color = this.effectColor;
			this.stageInImage[this.select_reward - 1].color = this.effectColor;
			this.stagelabel[this.select_reward - 1].color = this.effectColor;
			this.stageStar1[this.select_reward - 1].color = this.effectColor;
			yield return new WaitForSeconds(0.02f);
		}
		CommonValue.Instance.nextStarOpenStage = -1;
		this.stageBox[this.select_reward - 1].enabled = true;
		this.backCol.SetActive(true);
		this.ClosePopupWorldCheck(null);
		// The saved stage minus 1 gives the 0-based tema-local index that ShowExpArrow expects.
		this.ShowExpArrow(this.select_tema, beforeselect_reward - 1);
		// A pending info popup switches the now-tema and select_tema to nextInfoOpenTema before
		// opening. Only nextInfoOpenStage is cleared in that case, and every other path resets all
		// stage-open flags.
		if (CommonValue.Instance.nextInfoOpenStage != -1)
		{
			SaveLoadManager.Instance.SetNowTema(CommonValue.Instance.nextInfoOpenTema);
			this.select_tema = CommonValue.Instance.nextInfoOpenTema;
			this.OpenStageInfo(CommonValue.Instance.nextInfoOpenStage);
			CommonValue.Instance.nextInfoOpenStage = -1;
		}
		else
		{
			CommonValue.Instance.ResetStageOpen();
		}
		this.ClosePopupWorldCheck(null);
		yield break;
	}

	/// <summary>
	/// Adds obj to popupStack. PushPopup is its counterpart and takes obj back out.
	/// </summary>
	public void AddPopup(GameObject obj)
	{
		this.popupStack.Add(obj);
	}

	public void PushPopup(GameObject obj)
	{
		this.popupStack.Remove(obj);
	}

	/// <summary>
	/// Closes the first notice panel that is active and has a live manager, then decrements
	/// noticeindex. Only one panel closes per call. mng_notice must be at least as long as
	/// panel_notice, and nothing happens when panel_notice is null.
	/// </summary>
	public void NoticeExit()
	{
		if (this.panel_notice != null)
		{
			for (int i = 0; i < this.panel_notice.Length; i++)
			{
				if (this.mng_notice[i] && this.panel_notice[i].activeSelf)
				{
					this.mng_notice[i].Close();
					this.noticeindex--;
					break;
				}
			}
		}
	}
}
