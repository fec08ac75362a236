/*
 * Builds the battle backdrop for the current mode and runs the looping sprite animations around
 * it. BackgroundSet reads DataBase.Instance.selectstage ("stage", "aibattle", "daily" or
 * "infinity"), picks a sprite collection from DataBase.Instance.gameCollect, sets its materials to
 * the tk2d/BlendVertexColor shader, then assigns and places the bg, up and down sprite rows. In
 * stage mode it schedules SetCrow, which starts MoveCrow; when the crow leaves the screen,
 * MoveCrow schedules SetCrow again, so the crow keeps returning. GateAnimation and AIGateAnimation
 * are endless coroutines that redraw gate frames every 0.1 s from state arrays shared with the
 * rest of the class. ClickGuild toggles guild-card selection and first drops any selected soldier
 * card.
 */
using UnityEngine;
using System.Collections;

public partial class GameManager : MonoBehaviour 
{
	/// <summary>
	/// The crow is hidden first; only the stage branch schedules it back. If selectstage matches
	/// none of the four strings, no sprites are assigned, but the sorting loop at the end still
	/// runs.
	/// </summary>
	private void BackgroundSet ()
	{
		crow.gameObject.SetActive(false);

		// In stage mode the collection key is "bg_tema"+temanum. Theme 0 stage 0 and theme 10 both
		// map to 1, so each loads "bg_tema1". Theme 0 at a later stage keeps 0 and matches no case
		// in the position switch.
		int temanum;
		if(DataBase.Instance.selectstage.Equals("stage"))
		{
			temanum = SaveLoadManager.Instance.GetNowTema();
			// 0-1 스테이지는 첫 번째 배경 스프라이트 가져옴
			if(SaveLoadManager.Instance.GetNowTema() == 0 && SaveLoadManager.Instance.GetNowStage() == 0)
				temanum = 1;

			if(SaveLoadManager.Instance.GetNowTema() == 10)
				temanum = 1;

			cloudEffect.SetActive(true);
			// The shader is set on the collection's own material objects, so every sprite drawing
			// from that collection picks up the change.
			for(int i = 0; i < DataBase.Instance.gameCollect["bg_tema"+temanum].materials.Length; i++)
				DataBase.Instance.gameCollect["bg_tema"+temanum].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");

			temabg = DataBase.Instance.gameCollect["bg_tema"+temanum];
			// The whole background row is shifted 100 units left; the aibattle branch shifts it
			// 220.
			root_back.transform.localPosition = new Vector3(-100,0,0);

			// Stage mode only swaps the bg sprites and does not move them, so they keep their
			// existing positions.
			sprite_bg[0].SetSprite(temabg, "bg_0");
			sprite_bg[1].SetSprite(temabg, "bg_1");
			sprite_bg[2].SetSprite(temabg, "bg_2");

			sprite_bgup[0].SetSprite(temabg, "up_0");
			sprite_bgup[1].SetSprite(temabg, "up_1");
			sprite_bgup[2].SetSprite(temabg, "up_2");

			sprite_bgdown[0].SetSprite(temabg, "down_0");
			sprite_bgdown[1].SetSprite(temabg, "down_1");
			sprite_bgdown[2].SetSprite(temabg, "down_2");

			// The int overload of Random.Range excludes the upper bound, so the first crow appears
			// after 15 to 19 whole seconds.
			Invoke("SetCrow", Random.Range(15, 20));

			// Each theme places the three up and three down pieces in columns near x -640, 280 and
			// 1200 (920 apart), with per-theme offsets. For example, case 3 puts down[2] at
			// 1200+285 = 1485.
			switch(temanum)                                                           	 
			{
			case 1:
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 285, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 285, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200, 295, 0);

				sprite_bgdown[0].transform.localPosition = new Vector3(-640, -326, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(280, -339, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200, -330, 0);
				break;
			case 2:
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 223, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 217, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200, 240, 0);

				sprite_bgdown[0].transform.localPosition = new Vector3(-640, -326, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(280, -333, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200, -343, 0);
				break;
			case 3:
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 214, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(270, 192, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1190, 229, 0);

				sprite_bgdown[0].transform.localPosition = new Vector3(-610, -300, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(291, -300, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200+285, -300, 0);
				break;
			case 4:
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 270, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 272, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200-10, 287, 0);

				sprite_bgdown[0].transform.localPosition = new Vector3(-545, -300, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(286, -302, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200+83, -308, 0);
				break;
			case 5:
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 289, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 265, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200, 290, 0);

				sprite_bgdown[0].transform.localPosition = new Vector3(-565, -323, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(291, -321, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200+83, -336, 0);
				break;
			case 6:
				sprite_bgup[0].transform.localPosition = new Vector3(-640+27, 292, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 228, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200, 282, 0);

				sprite_bgdown[0].transform.localPosition = new Vector3(-640+126, -304, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(1200-426, -326, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200+105, -325, 0);
				break;
			case 7:		// 꽃피는 숲
				sprite_bgup[0].transform.localPosition = new Vector3(-640+28, 267, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(286, 289, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200+6, 284, 0);
				
				sprite_bgdown[0].transform.localPosition = new Vector3(-640+116, -332, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(271, -329, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200-9, -353, 0);
				break;
			case 8:
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 288, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 241, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200, 283, 0);

				sprite_bgdown[0].transform.localPosition = new Vector3(-640+145, -325, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(276, -330, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200-4, -337, 0);
				break;
			case 9:
				sprite_bgup[0].transform.localPosition = new Vector3(-640+18, 278, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(276, 295, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200-4, 289, 0);

				sprite_bgdown[0].transform.localPosition = new Vector3(-640+126, -329, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(281, -335, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200+1, -325, 0);
				break;
			}
		}
		else if(DataBase.Instance.selectstage.Equals("aibattle"))		// AI배틀, 스토리배틀
		{
			temanum = 100;
			cloudEffect.SetActive(false);
			for(int i = 0; i < DataBase.Instance.gameCollect["bg_ai"].materials.Length; i++)
				DataBase.Instance.gameCollect["bg_ai"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");

			temabg = DataBase.Instance.gameCollect["bg_ai"];

			root_back.transform.localPosition = new Vector3(-100-120,0,0);

			sprite_bg[0].SetSprite(temabg, "bg_0");
			sprite_bg[1].SetSprite(temabg, "bg_1");
			// The third bg piece uses "bg_4" here instead of "bg_2".
			sprite_bg[2].SetSprite(temabg, "bg_4");

			sprite_bgup[0].SetSprite(temabg, "up_0");
			sprite_bgup[1].SetSprite(temabg, "up_1");
			sprite_bgup[2].SetSprite(temabg, "up_2");

			sprite_bgdown[0].SetSprite(temabg, "down_0");
			sprite_bgdown[1].SetSprite(temabg, "down_1");
			sprite_bgdown[2].SetSprite(temabg, "down_2");

			// Unlike stage mode, all three bg pieces are placed explicitly, on the same 920-unit
			// spacing.
			sprite_bg[0].transform.localPosition = new Vector3(-640,0,0);
			sprite_bg[1].transform.localPosition = new Vector3(280,0,0);
			sprite_bg[2].transform.localPosition = new Vector3(1200+10,0,0);

			// The y value 418-209 works out to 209.
			sprite_bgup[0].transform.localPosition = new Vector3(-640+8, 418-209, 0);
			sprite_bgup[1].transform.localPosition = new Vector3(280+7, 220, 0);
			sprite_bgup[2].transform.localPosition = new Vector3(1200+7, 223, 0);

			sprite_bgdown[0].transform.localPosition = new Vector3(-640+13, -280, 0);
			sprite_bgdown[1].transform.localPosition = new Vector3(172, -283, 0);
			sprite_bgdown[2].transform.localPosition = new Vector3(1093, -291, 0);
		}
		else if(DataBase.Instance.selectstage.Equals("daily"))
		{
			temanum = -1;
			cloudEffect.SetActive(false);

			// imgnum comes from the weekly stage entry keyed by the daily theme number as a
			// string. Values 1 and 2 share bg_daily1, 3 and 4 share bg_daily2, each with its own
			// inner collection. Any other value uses bg_daily3 for both the background and the
			// inner rows.
			switch(DataBase.Instance.weekStageNameList[SaveLoadManager.Instance.GetDailyTema().ToString()].imgnum)
			{
			case 1:
				for(int i = 0; i < DataBase.Instance.gameCollect["bg_daily1"].materials.Length; i++)
					DataBase.Instance.gameCollect["bg_daily1"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
				for(int i = 0; i < DataBase.Instance.gameCollect["bg_dailyinner1"].materials.Length; i++)
					DataBase.Instance.gameCollect["bg_dailyinner1"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");

				temabg = DataBase.Instance.gameCollect["bg_daily1"];
				temainner = DataBase.Instance.gameCollect["bg_dailyinner1"];
				break;
			case 2:
				for(int i = 0; i < DataBase.Instance.gameCollect["bg_daily1"].materials.Length; i++)
					DataBase.Instance.gameCollect["bg_daily1"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
				for(int i = 0; i < DataBase.Instance.gameCollect["bg_dailyinner2"].materials.Length; i++)
					DataBase.Instance.gameCollect["bg_dailyinner2"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
				
				temabg = DataBase.Instance.gameCollect["bg_daily1"];
				temainner = DataBase.Instance.gameCollect["bg_dailyinner2"];
				break;
			case 3:
				for(int i = 0; i < DataBase.Instance.gameCollect["bg_daily2"].materials.Length; i++)
					DataBase.Instance.gameCollect["bg_daily2"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
				for(int i = 0; i < DataBase.Instance.gameCollect["bg_dailyinner3"].materials.Length; i++)
					DataBase.Instance.gameCollect["bg_dailyinner3"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
				
				temabg = DataBase.Instance.gameCollect["bg_daily2"];
				temainner = DataBase.Instance.gameCollect["bg_dailyinner3"];
				break;
			case 4:
				for(int i = 0; i < DataBase.Instance.gameCollect["bg_daily2"].materials.Length; i++)
					DataBase.Instance.gameCollect["bg_daily2"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
				for(int i = 0; i < DataBase.Instance.gameCollect["bg_dailyinner4"].materials.Length; i++)
					DataBase.Instance.gameCollect["bg_dailyinner4"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
				
				temabg = DataBase.Instance.gameCollect["bg_daily2"];
				temainner = DataBase.Instance.gameCollect["bg_dailyinner4"];
				break;
			default:
				for(int i = 0; i < DataBase.Instance.gameCollect["bg_daily3"].materials.Length; i++)
					DataBase.Instance.gameCollect["bg_daily3"].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");

				temabg = DataBase.Instance.gameCollect["bg_daily3"];
				temainner = DataBase.Instance.gameCollect["bg_daily3"];
				break;
			}

			root_back.transform.localPosition = new Vector3(-100,0,0);
			// Only the third bg piece is moved here; the first two keep their existing positions.
			sprite_bg[2].transform.localPosition = new Vector3(1200,0,0);

			sprite_bg[0].SetSprite(temabg, "bg_0");
			sprite_bg[1].SetSprite(temabg, "bg_1");
			sprite_bg[2].SetSprite(temabg, "bg_2");

			// In daily mode the up and down rows draw from the inner collection, not from temabg.
			sprite_bgup[0].SetSprite(temainner, "up_0");
			sprite_bgup[1].SetSprite(temainner, "up_1");
			sprite_bgup[2].SetSprite(temainner, "up_2");

			sprite_bgdown[0].SetSprite(temainner, "down_0");
			sprite_bgdown[1].SetSprite(temainner, "down_1");
			sprite_bgdown[2].SetSprite(temainner, "down_2");

			// This switch is keyed on the same imgnum as the first one. Value 5 loads bg_daily3
			// through the default case above and is placed by case 5 below. Values above 5 match
			// no case, so their up and down pieces keep their earlier positions.
			switch(DataBase.Instance.weekStageNameList[SaveLoadManager.Instance.GetDailyTema().ToString()].imgnum)
			{
			case 1:
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 280, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 280, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200-5, 277, 0);
				
				sprite_bgdown[0].transform.localPosition = new Vector3(-640+45, -340-3, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(233, -362, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200+104, -336-10, 0);
				break;
			case 2:			// 설원
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 283, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 289, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200-5, 287, 0);
				
				sprite_bgdown[0].transform.localPosition = new Vector3(-640+56,-344-3,0);
				sprite_bgdown[1].transform.localPosition = new Vector3(275, -370, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200-44, -353, 0);
				break;
			case 3:
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 252, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 254, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200-5, 256, 0);
				
				sprite_bgdown[0].transform.localPosition = new Vector3(-640+115, -345, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(838-435, -338, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1233, -337, 0);
				break;
			case 4:			// 온천
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 227, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 239, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200-5, 232, 0);
				
				sprite_bgdown[0].transform.localPosition = new Vector3(-640+109,-338-5,0);
				sprite_bgdown[1].transform.localPosition = new Vector3(320, -347, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200+9, -343, 0);
				break;
			case 5:			// 어스 가든
				sprite_bgup[0].transform.localPosition = new Vector3(-640, 237, 0);
				sprite_bgup[1].transform.localPosition = new Vector3(280, 231, 0);
				sprite_bgup[2].transform.localPosition = new Vector3(1200-5, 236, 0);
				
				sprite_bgdown[0].transform.localPosition = new Vector3(-640+47, -363, 0);
				sprite_bgdown[1].transform.localPosition = new Vector3(1002-640, -334, 0);
				sprite_bgdown[2].transform.localPosition = new Vector3(1200-20, -334, 0);
				break;
			}
		}
		// 무한스테이지면
		else if(DataBase.Instance.selectstage.Equals("infinity"))
		{
			// Infinity mode hides every up piece and fills five bg and five down slots, so
			// sprite_bg and sprite_bgdown need at least five entries.
			cloudEffect.SetActive(false);
			
			for(int i = 0; i < sprite_bgup.Length; i++)
				sprite_bgup[i].gameObject.SetActive(false);
			
			
			// int.Parse throws if the saved "infinitytype" value is not an integer. The lookup key
			// joins stage and type, e.g. stage 12 with type 1 gives "12_1".
			int type = int.Parse(SaveLoadManager.Instance.GetSaveData("infinitytype"));
			
			int infinitybgnum = DataBase.Instance.infinity_stagelist[SaveLoadManager.Instance.GetInfinityStage()+"_"+type].bg;
			for(int i = 0; i < DataBase.Instance.gameCollect["bg_infinity"+infinitybgnum].materials.Length; i++)
				DataBase.Instance.gameCollect["bg_infinity"+infinitybgnum].materials[i].shader = Shader.Find("tk2d/BlendVertexColor");
			
			temabg = DataBase.Instance.gameCollect["bg_infinity" + infinitybgnum];
			root_back.transform.localPosition = new Vector3(-100,0,0);
			
			// The extra pieces sit at 1520*2+8 = 3048 and 1920*2+129 = 3969 and are turned 180°
			// about y. The strip then reads bg_0, bg_1, bg_2, mirrored bg_2, mirrored bg_1.
			sprite_bg[3].transform.localPosition = new Vector3(1520*2+8, 0, 0);
			sprite_bg[3].transform.localEulerAngles = new Vector3(0, 180, 0);
			
			sprite_bg[4].transform.localPosition = new Vector3(1920*2+129, 0, 0);
			sprite_bg[4].transform.localEulerAngles = new Vector3(0, 180, 0);
			
			sprite_bg[0].SetSprite(temabg, "bg_0");
			sprite_bg[1].SetSprite(temabg, "bg_1");
			sprite_bg[2].SetSprite(temabg, "bg_2");
			sprite_bg[3].SetSprite(temabg, "bg_2");
			sprite_bg[4].SetSprite(temabg, "bg_1");
			
			// down[3] and down[4] get sprites but are not positioned here.
			sprite_bgdown[0].SetSprite(temabg, "down_0");
			sprite_bgdown[1].SetSprite(temabg, "down_1");
			sprite_bgdown[2].SetSprite(temabg, "down_2");
			sprite_bgdown[3].SetSprite(temabg, "down_2");
			sprite_bgdown[4].SetSprite(temabg, "down_1");
		}
		
		
		// The loop runs to sprite_bg.Length and also indexes sprite_bgup, so sprite_bgup needs at
		// least as many entries. bg pieces sort at -3, beneath up pieces at -1.
		for(int i = 0; i < sprite_bg.Length; i++)
		{
			sprite_bg[i].SortingOrder = -3;
			sprite_bgup[i].SortingOrder = -1;
		}
	}

	/// <summary>
	/// The crow is reset to x 660, y 21. MoveCrow is started by name so that it can stop itself
	/// with StopCoroutine("MoveCrow").
	/// </summary>
	private void SetCrow ()
	{
		crow.gameObject.SetActive(true);
		crowTrans.localPosition = new Vector3 (660, 21, 0);
		StartCoroutine("MoveCrow");
	}

	/// <summary>
	/// Runs forever. Every 0.1 s it advances the frame of each of the four gates whose gatelife is
	/// true; gates with gatelife false keep their last sprite. The frame is incremented before
	/// drawing, and after frame 3 it wraps to 0 and the state becomes "idle". A hit state therefore
	/// plays out once and falls back to idle, e.g. hp state 2, "idle", frame 1 draws
	/// "gate2_idle_1".
	/// </summary>
	private IEnumerator GateAnimation ()
	{
		for(;;)
		{
			for(int i = 0; i < 4; i++)
			{
				if(!gatelife[i])
					continue;
				
				gatenum[i]++;
				if(gatenum[i] > 3)
				{
					gatenum[i] = 0;
					gatestate[i] = "idle";
				}

				gateSprite[i].SetSprite("gate"+gatehpstate[i]+"_"+gatestate[i]+"_"+gatenum[i]);
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Handles three AI gates on the same 0.1 s tick. A "dead" gate is never advanced or reset to
	/// idle here, so it keeps showing its static dead sprite until other code changes aigatestate.
	/// </summary>
	private IEnumerator AIGateAnimation ()
	{
		for(;;)
		{
			for(int i = 0; i < 3; i++)
			{
				if(aigatestate[i].Equals("dead"))
				{
					// 맞고 dead상태로 넘어왔는데 gate스프라이트가 battle_gate_dead이면 0으로 넘어간 것임
					if(aigateLife[i] == 0)
					{
						aigateChildObj[i].SetSprite("battle_gate_dead");
					}
					else
					{
						aigateChildObj[i].SetSprite("gate5");
					}
				}
				else
				{
					// Same wrap as GateAnimation: frames 1 to 3 of a non-idle state, then idle
					// frame 0.
					aigatenum[i]++;
					if(aigatenum[i] > 3)
					{
						aigatenum[i] = 0;
						aigatestate[i] = "idle";
					}

					// aigateLife가 0==> sprite11장 다 부서짐
					if(aigateLife[i] == 0)
					{
						if(aigatestate[i].Equals("idle"))
						{
							// The idle sprite for a gate with no life left has no frame number,
							// unlike the hit sprites.
							aigateChildObj[i].SetSprite("battle_gate_"+aigatestate[i]+"_" + aigatehpstate[i]);
						}
						else
						{
							aigateChildObj[i].SetSprite("battle_gate_hit_" + aigatehpstate[i]+"_"+aigatenum[i]);
						}
					}
					// 아직 공격을 받지 않았을 때
					else
					{
						aigateChildObj[i].SetSprite("gate"+aigatehpstate[i]+"_"+aigatestate[i]+"_"+aigatenum[i]);
					}
				}
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	/// <summary>
	/// Each step moves the crow 2 units left and waits 0.02 s. From x 660 the crow passes -650
	/// after 656 steps, at x -652, which takes at least about 13 s. crowtime counts steps rather
	/// than real time and flips between crow1 and crow2 roughly every 0.1 s of counted steps.
	/// </summary>
	private IEnumerator MoveCrow ()
	{
		float crowtime = 0f;
		int crownum = 1;

		for(;;)
		{
			// pos is a class field, not a local, so it is shared with any other code in the class
			// that uses it.
			pos = crowTrans.localPosition;
			pos.x -= 2;
			crowTrans.localPosition = pos;
			
			crowtime += 0.02f;
			if(crowtime > 0.1f)
			{
				crowtime = 0f;
				crownum++;
				if(crownum > 2)
					crownum = 1;
				
				crow.SetSprite("crow"+crownum);
			}
			
			
			if(pos.x < -650)
			{
				crow.gameObject.SetActive(false);
				// The next pass starts after 6 or 7 seconds. The coroutine then stops itself and
				// breaks, so only the new SetCrow restarts movement.
				Invoke ("SetCrow", Random.Range(6, 8));
				StopCoroutine("MoveCrow");
				break;
			}
			
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	// 길드 클릭
	public void ClickGuild(GameObject g)
	{
		// 흔들리고 있을 때 터치 막음
		if(dontTouch)
			return;
		
		// ai튜토리얼 중에는 길드를 클릭할 수 없음
		if(aitutoing)
			return;

		// Clicks are ignored while shaking or during the AI tutorial. Any other click plays the
		// sound and deselects a soldier card, even when useGuild then returns early.
		AudioManager.Instance.Play(2, false, "effect", 1, -1, false);	// 컬링 사운드

		// 이전에 선택되어 있는 병사 카드가 있음(선택되어 있던 카드)
		if(beforeSolidierNum != -1)
		{
			// The previous card gets its "_on" sprite back, e.g. index 0 becomes
			// "gamecard_"+NAMELIST_SOLIDIER[0]+"_on". beforeSolidierNum itself is not reset here.
			cardImgObj[beforeSolidierNum].GetComponent<UISprite>().spriteName = "gamecard_" + Constants.NAMELIST_SOLIDIER[beforeSolidierNum] + "_on";
			cardup[beforeSolidierNum] = false;
		}
		// 선택되어 있던 카드 내림
		if(beforeSolidierNum != -1)
			cardmove[beforeSolidierNum] = true;
		
		isSolidier = false;
		solidierNum = -1;

		// 길드원 카드 사용했을 경우
		if(useGuild)
			return;
		
		// A second click on an already chosen guild card deselects it: the card is lowered, the
		// arrow coroutine is stopped and all four arrows and their colliders are hidden.
		if(isGuild)
		{
			isGuild = false;
			
			guildcardup = false;
			guildcardmove = true;
			
			// Stopping by name only matches a coroutine started by name, as done below.
			StopCoroutine("SolidierArrowAnimation");
			for(int i = 0; i < 4; i++)
			{
				solidierArrow[i].gameObject.SetActive(false);
				solidierArrowCol[i].gameObject.SetActive(false);
			}
		}
		else
		{
			
			// In AI battle and infinity modes the card is only moved down. isGuild stays false and
			// no arrows appear, so the guild card cannot be selected there.
			if(DataBase.Instance.selectstage.Equals("aibattle") || DataBase.Instance.selectstage.Equals("infinity"))
			{
				guildcardmove = true;
				guildcardup = false;
			}
			else
			{
				// Selecting raises the card and shows the four arrows with their colliders, which
				// stay up until the next click hides them.
				isGuild = true;
				
				StartCoroutine("SolidierArrowAnimation");
				for(int i = 0; i < 4; i++)
				{
					solidierArrow[i].gameObject.SetActive(true);
					solidierArrowCol[i].gameObject.SetActive(true);
				}
				
				guildcardup = true;
				guildcardmove = true;
			}
		}
	}
	/// <summary>
	/// The soldier index is read from the clicked object's name after its first five characters.
	/// Remove throws for names shorter than five characters, and int.Parse throws if the rest is
	/// not an integer.
	/// </summary>
	public void ClickSolidier (GameObject g)
	{
		ClickSolidier(int.Parse(g.name.Remove(0,5)));
	}
}
