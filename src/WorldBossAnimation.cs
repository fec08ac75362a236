/*
 * Loops a tk2d sprite through "breath" frames, and after delayIdle plays one pass of "idle" frames
 * before going back to breath. Each idle pass schedules the next one. StartIdle only raises a
 * flag, and the change of state waits until the current cycle ends.
 */
using UnityEngine;
using System.Collections;

public class WorldBossAnimation : MonoBehaviour {
	public	tk2dSprite		thisSprite;
	public	string			bossName;
	public	int				breathNum;
	public	int				idleNum;
	public	float			aniTime;
	public	float			delayIdle;
	
	private	int				maxNum;
	private	int				num;
	private	string			state;
	private	bool			startIdle;
	
	void Start () {
		num = 0;
		maxNum = breathNum;
		state = "breath";
		Invoke("StartIdle", delayIdle);
		StartCoroutine("Animation");
	}
	
	public void CheckStart () {
		Start();
	}
	
	IEnumerator Animation () {
		num = 0;
		while(true) {
			thisSprite.SetSprite("world_" + bossName + "_" + state + "_" + num);
			yield return new WaitForSeconds(aniTime);
            num ++;
			// Each frame stays on screen for aniTime before num advances, so with maxNum 2, frames
			// 0 to 2 each show once per cycle.
			if(num > maxNum) {
				num = 0;
				if(startIdle) {
					startIdle = false;
					maxNum = idleNum;
					state = "idle";
					Invoke("StartIdle", delayIdle);
				} else {
					maxNum = breathNum;
					state = "breath";
				}
			} 
		}
	}
	
	public void StartIdle () {
		startIdle = true;
	}
}
