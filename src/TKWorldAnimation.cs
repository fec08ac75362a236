/*
 * Flips a tk2dSprite through numbered frames named strName_strState_N, or strName_N when
 * isUseMidState is off, for N from 0 to maxnum. After the last frame it shows
 * strName_strFinishState, and if roop is set it schedules the next run after a random pause.
 * autoStart schedules the first run 1 to 4 whole seconds after Awake or OnEnable. Disabling the
 * object cancels both the schedule and the running loop. isPlaying keeps StartIdle from starting a
 * second loop.
 */
using UnityEngine;
using System.Collections;

public class TKWorldAnimation : MonoBehaviour {
	public string strName;
	public string strState = "idle";
	public string strFinishState = "default";
	public bool isUseMidState = true;
	public bool autoStart = true;
	public bool roop = true;
	public bool startDiable;
	public float minRoopTime = 1;
	public float maxRoopTime = 5;
	public float looptime = 0.1f;
	private tk2dSprite sprite;
	private MeshRenderer render;
	private string str;
	private tk2dSpriteCollectionData atlas;
	public float delaytime;
	private int num = 0;
	public int maxnum = 0;

	private bool isPlaying;
	
	void Awake() {
		sprite = GetComponent<tk2dSprite>();
		render = GetComponent<MeshRenderer>();
		if(startDiable) render.enabled = false;
		
		if(autoStart) {
			// With int arguments, Random.Range excludes the upper bound, so the delay is 1, 2, 3
			// or 4 s.
			Invoke("StartIdle", Random.Range(1, 5));
		}
	}
	
	void OnEnable() {
		if(startDiable) render.enabled = false;
		
		if(autoStart) {
			Invoke("StartIdle", Random.Range(1, 5));
		}
	}

	void OnDisable() {
		Stop();
	}
	
	public void Stop() {
		CancelInvoke("StartIdle");
		isPlaying = false;
		StopAllCoroutines();
	}
	
	public void ImgDisable() {
		render.enabled = false;
		Stop();
	}

	void Update() {

	}

	public void StartIdle() {
		render.enabled = true;
		if(!isPlaying) StartCoroutine("Animation");
	}
	
	public void StartIdle(tk2dSpriteCollectionData _atlas) {
		render.enabled = true;
		atlas = _atlas;
		sprite.Collection = atlas;
		if(!isPlaying) StartCoroutine("Animation");
	}

	/// <summary>
	/// Unlike StartIdle, this neither checks isPlaying nor resets it, and the caller must start it
	/// as a coroutine.
	/// </summary>
	public IEnumerator StartDelayIdle() {
		yield return new WaitForSeconds(delaytime);
		render.enabled = true;
		StartCoroutine("Animation");
	}

	private IEnumerator Animation() {
		isPlaying = true;
		while(true) {
			if(isUseMidState) {
				sprite.SetSprite(strName + "_" + strState + "_" + num);
			} else {
				sprite.SetSprite(strName + "_" + num);
			}
			
			num++;
			// num is reset before the loop exits, so the next run starts again at frame 0.
			if(num > maxnum) {
				num = 0;
				if(strFinishState != string.Empty) {
					sprite.SetSprite(strName + "_" + strFinishState);
				}
				if(startDiable) render.enabled = false;
				
				StopCoroutine("Animation");
				isPlaying = false;

				if(roop) {
					Invoke("StartIdle", Random.Range(minRoopTime, maxRoopTime));
				}
				break;
			}
			yield return new WaitForSeconds(looptime);
		}
	}
}
