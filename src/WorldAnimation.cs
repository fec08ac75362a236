/*
 * Plays a frame-by-frame animation on a UISprite by building sprite names from strName, an
 * optional strState and the frame counter num. There are two drivers, and both share num. The
 * Animation coroutine plays one pass, shows the finish sprite, and, if roop is set, schedules
 * StartIdle again after a random delay. Update is the other driver: once SetTimeUp(true) is
 * called, it loops the frames endlessly. Stop cancels the pending StartIdle and every coroutine.
 */
using UnityEngine;
using System.Collections;

public class WorldAnimation : MonoBehaviour {
	
	public	string		strName;
	public	string		strState = "idle";
	public	string		strFinishState = "default";
	public	bool		startDiable;
	public	bool		isUseMidState = true;
	public	bool		autoStart = true;
	
	public	bool		roop = true;
	public	float		minRoopTime = 1.0f;
	public	float		maxRoopTime = 5.0f;
	
	private	UISprite	sprite;
	private	string		str;
	
	private	bool		isTimeUpdate;
    private float       time;
	public	float		delaytime;
    private int         num;
    public	int         maxnum;
	private	bool		isPlaying;
	
	public float looptime = 0.1f;
	
	void Awake () {
		sprite = GetComponent<UISprite>();
		if(startDiable)
			sprite.enabled = false;
		
		if(autoStart)
			Invoke("StartIdle", Random.Range(1, 5));
	}
	void OnDisable() {
		Stop();
	}
	// Stop
	public void Stop () {
		CancelInvoke("StartIdle");
		isPlaying = false;
		StopAllCoroutines();
	}
	// Image Disable
	public void ImgDisable () {
		sprite.enabled = false;
	}
	// Update
	void Update () {
		if (isTimeUpdate == true) {
			time += RealTime.deltaTime;
			// Any time beyond looptime is dropped because time resets to 0, so frames never catch
			// up after a slow frame.
			if(time >= looptime) {
				if(isUseMidState)
                	sprite.spriteName = strName + "_" + strState + "_" + num;
				else
					sprite.spriteName = strName + "_" + num;
                
                num++;
                // With maxnum 3, frames 0 to 3 are shown and then the counter wraps.
                if (num > maxnum)
                    num = 0;
                time = 0;   
			}
        }   
    }
	// SetTime Update
	public void SetTimeUp (bool _time = false) {
        isTimeUpdate = _time;
    }
	// Animation Play
	public void StartIdle () {
		sprite.enabled = true;
        // StartIdle is ignored while Update drives the frames, so the two drivers never advance
        // num at once.
        if (!isTimeUpdate) {
			if(!isPlaying){
				StartCoroutine("Animation");
			}
			else{
				StopCoroutine("Animation");
            	StartCoroutine("Animation");
			}
        }
	}
	// DelayIdle Ani Play
	public IEnumerator StartDelayIdle () {
		yield return new WaitForSeconds(delaytime);
		sprite.enabled = true;
		StartCoroutine("Animation");
	}
	// Ani
    IEnumerator Animation () {
		isPlaying = true;
        while(true) {
			if(isUseMidState)
            	sprite.spriteName = strName + "_" + strState + "_" + num;
			else
            	sprite.spriteName = strName + "_" + num;
            
            num++;
            // With maxnum 3, frames 0 to 3 play, num reaches 4 and resets, and the finish sprite
            // replaces frame 3 at once, without waiting for looptime.
            if(num > maxnum) {
                num = 0;
				sprite.spriteName = strName + "_" + strFinishState;
				if(startDiable)
               		sprite.enabled = false;
                StopCoroutine("Animation");
				isPlaying = false;
				if(roop)
					Invoke("StartIdle", Random.Range(minRoopTime, maxRoopTime));
				break;
			}
			yield return new WaitForSeconds(looptime);
        }
    }
}
