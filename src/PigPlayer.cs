/*
 * Animates and moves one racing pig sprite. Start picks frame counts and a sprite offset for the
 * image set and launches AnimationLoop, which shows frames named state_imgnum_frame and moves
 * between breath and idle. StartRun swaps to faster run frames and lets Update push the pig right
 * at a speed that steps up with distance. The pig with grade 1 also triggers the finish slow-down
 * and the ranking screen.
 */
using UnityEngine;
using System.Collections;

public class PigPlayer : MonoBehaviour {
	string statestr;
	public tk2dSprite sprite;
	
	Transform trans;
	Vector3 pos;
	
	int num = 0;
	int runnum = 0;
	int idlenum = 0;
	int maxnum = 0;
	int breathnum = 0;
	
	public string playername;
	public int playernum = 0;
	public int imgnum = 0;
	
	public int condition = 0;
	public int grade = 0; //1이면 플레이어페이스
	
	bool goidle = false;
	
	public bool startRun = false;
	
	float mymove = 0f;
	
	int speedindex = 0;
	float[] speed = new float[10];
	float looptime = 0.04f;
	
	// Use this for initialization
	void Start () {
		trans = transform;
		looptime = 0.04f;
		// An imgnum outside 0 to 5 leaves all frame counts at 0, so every state shows only frame
		// 0.
		switch(imgnum)
		{
			case 0:
				sprite.transform.localEulerAngles = Vector3.zero;
				runnum = 9;
				idlenum = 19;
				breathnum = 19;
				sprite.transform.localPosition = new Vector3(-19f, 58f, 0f);
				
				break;
			case 1:
				sprite.transform.localEulerAngles = Vector3.up * 180f;
				runnum = 9;
				idlenum = 17;
				breathnum = 9;
				sprite.transform.localPosition = new Vector3(-14f, 48f, 0f);
				break;
			case 2:
				sprite.transform.localEulerAngles = Vector3.up * 180f;
				runnum = 13;
				idlenum = 18;
				breathnum = 9;
				sprite.transform.localPosition = new Vector3(-16f, 66f, 0f);
				break;
			case 3:
				sprite.transform.localEulerAngles = Vector3.up * 180f;
				runnum = 14;
				idlenum = 20;
				breathnum = 9;
				sprite.transform.localPosition = new Vector3(2f, 48f, 0f);
				break;
			case 4:
				sprite.transform.localEulerAngles = Vector3.up * 180f;
				runnum = 14;
				idlenum = 21;
				breathnum = 11;
				sprite.transform.localPosition = new Vector3(-9f, 51f, 0f);
				break;
			case 5:
				sprite.transform.localEulerAngles = Vector3.up * 180f;
				runnum = 13;
				idlenum = 20;
				breathnum = 9;
				sprite.transform.localPosition = new Vector3(-22f, 63f, 0f);
				break;
		}
		maxnum = breathnum;
		statestr = "breath";
		
		StartCoroutine("AnimationLoop");
		Invoke("SetIdle", Random.Range(0.1f, 2f));
	}
	
	void SetIdle()
	{
		goidle = true;
	}
	
	public void SetSpeed(int _index, float _speed)
	{
		speed[_index] = _speed;
	}
	
	// Update is called once per frame
	void Update () {
		if(startRun)
		{
			pos = trans.localPosition;
			pos.x += speed[speedindex] * Time.deltaTime;
			
			if(pos.x >= 1990f)
			{
				pos.x = 1990f;
				if(grade == 1) PigManager.Instance.StartCoroutine("OpenRanking");
				startRun = false;
			}
			
			trans.localPosition = pos;
			
			if(pos.x >= -461f)
			{
				// Counts only the distance covered from x = -461 on.
				mymove += speed[speedindex] * Time.deltaTime;
			}
			
			// Speed steps up every 227 units past -461 and is capped at index 8: at x = -234 the
			// index goes from 0 to 1.
			if(pos.x >= -461 + 227 * (speedindex + 1) && speedindex < 8)
			{
				speedindex++;
			}
		}
	}
	
	public void StartRun()
	{
		startRun = true;
		// Cancelling the pending SetIdle keeps the run frames from being replaced by idle frames.
		CancelInvoke("SetIdle");
		goidle = false;
		
		num = 0;
		maxnum = runnum;
		statestr = "run";
		looptime = 0.02f;
	}
	
	IEnumerator AnimationLoop()
	{
		while(true)
		{
			sprite.SetSprite(statestr + "_" + imgnum + "_" + num);
			yield return new WaitForSeconds(looptime);
			num++;
			// num runs from 0 to maxnum inclusive, so each state plays maxnum + 1 frames.
			if(num > maxnum)
			{
				num = 0;
				if(goidle)
				{
					statestr = "idle";
					maxnum = idlenum;
					goidle = false;
					
					// Idle plays for one cycle, then breath resumes until SetIdle fires again in 2
					// to 4 seconds.
					Invoke("SetIdle", Random.Range(2f, 4f));
				}
				else if(!startRun)
				{
					statestr = "breath";
					maxnum = breathnum;
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(grade ==1 && col.name == "FinishCollider")
		{
			Time.timeScale = 0.3f;
			PigManager.Instance.SetFinish();
		}
	}
}
