/*
 * Makes the object hop back and forth in small arcs. AnimationStart plans one 20-unit hop, and
 * Update moves the object along that arc each frame until it lands. ReStartCheck then turns it
 * around past the x bounds and waits before the next hop, pausing longer after a random run of
 * hops.
 */
using UnityEngine;
using System.Collections;

public class DogHelpAnimation : MonoBehaviour {
	private Transform trans;
	private bool isForward = true;
	private bool jump;
	private float fTime;
	private float fmaxtime;
	private float fg;
	private float fheight;
	private float fv_y;
	private float fv_x;
	private float evade_fendtime;
	private float fendheight;
	private float fmaxheight;
	private Vector3 StartPos;
	private Vector3 TargetPos;
	private Vector3 evadePos;
	private Vector3 pos;
	private int index;
	private int maxindex = 3;
	
	void Start()
	{
		trans = transform;
		Init();
	}
	
	public void Init()
	{
		trans.localPosition = new Vector3(155f,-623f,0f);
		AnimationStart();
	}
	
	private void AnimationStart()
	{
		fTime = 0f;
		fmaxtime = 0.04f;
		
		StartPos = trans.localPosition;
		if (isForward)
		{
			TargetPos = trans.localPosition + new Vector3(20f, 0f, 0f);
			trans.localEulerAngles = new Vector3(0f, 0f, 0f);
		}
		else
		{
			TargetPos = trans.localPosition - new Vector3(20f, 0f, 0f);
			trans.localEulerAngles = new Vector3(0f, 180f, 0f);
		}
		
		Vector3 temp = new Vector3(640f, -360f, 0f);
		Vector3 temp_end = TargetPos + temp;
		Vector3 temp_start = StartPos + temp;
		
		fendheight = 0f;
		fheight = 10f;
		// With height 10 and time 0.04, fg = 20 / 0.0016 = 12500 and fv_y = sqrt(2*12500*10) =
		// 500, so the peak comes at 500/12500 = 0.04 s.
		fg = 2 *  fheight / (fmaxtime * fmaxtime);
		fv_y = Mathf.Sqrt(2 * fg * fheight);
		
		float A = fg;
		float B = -2* fv_y;
		float C = 2*fendheight;	
		// With fendheight 0 this is (1000 + 1000) / 25000 = 0.08 s, the time to land back at the
		// start height, so fv_x = 20 / 0.08 = 250; the shared 640, -360 offset cancels out.
		evade_fendtime = (-B + Mathf.Sqrt(B*B - 4*A*C)) / (2*A);
		fv_x = -(temp_start.x - temp_end.x) / evade_fendtime;
		jump = true;
	}
	
	private void Update()
	{
		if (jump)
		{
			if (fTime > fmaxtime)
			{
				// Landing is checked only after fmaxtime, because the hop begins at the landing
				// height.
				if (trans.localPosition.y <= TargetPos.y)
				{
					StartCoroutine("ReStartCheck");
					return;
				}
			}
			fTime += Time.deltaTime;
			pos.x = StartPos.x + fv_x * fTime;
			pos.y = StartPos.y + fv_y * fTime - 0.5f * fg * fTime * fTime;
			
			if (pos.y < TargetPos.y)
				pos.y = TargetPos.y;
			
			trans.localPosition = pos;
		}
	}
	
	IEnumerator ReStartCheck()
	{
		jump = false;
		if (trans.localPosition.x > 400f)
			isForward = false;
		if (trans.localPosition.x < 160f)
			isForward = true;
		
		index++;
		if (index < maxindex)
		{
			yield return new WaitForSeconds(0.05f);
		}
		else
		{
			index = 0;
			maxindex = Random.Range(1, 5);
			yield return new WaitForSeconds(0.4f);
		}
		AnimationStart();
	}
}
