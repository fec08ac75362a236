/*
 * Pulses a UISprite's alpha between minAlpha and maxAlpha in a coroutine, started from Start or
 * OnEnable when start is set. Stop then Init restarts it from opaque white. Each loop step waits
 * looptime, shifts alpha by speed times that frame's deltaTime, and reverses direction at either
 * bound, pausing maxdelay at the minimum.
 */
using UnityEngine;
using System.Collections;

public class AlphaAnimation : MonoBehaviour
{
	public float minAlpha;

	public float maxAlpha;

	public float speed;

	private UISprite sprite;

	public float delay;

	public float looptime;

	public float maxdelay;

	public bool start;
	
	Color color;
	// Use this for initialization
	void Start ()
	{
		if(sprite == null)
		{
			sprite = GetComponent<UISprite>();
		}
		if(start)
		{
			Stop ();
			Init();
		}
	}

	void OnEnable()
	{
		if(sprite == null)
		{
			sprite = GetComponent<UISprite>();
		}

		if(start)
		{
			Stop ();
			Init();
		}
	}

	public void Init()
	{
		color = Color.white;
		sprite.color = color;
		
		StartCoroutine("LoopAnimation");
	}

	public void Stop()
	{
		StopCoroutine("LoopAnimation");
		sprite.color = Color.white;
	}
	IEnumerator LoopAnimation()
	{
		yield return new WaitForSeconds(delay);

		while(true)
		{
			sprite.color = color;

			yield return new WaitForSeconds(looptime);

			color.a-=speed*Time.deltaTime;

			if(color.a<=minAlpha)
			{
				color.a = minAlpha;
				// The sign flip is stored in the public speed field, and Init resets only color,
				// so a restarted pulse keeps the last direction.
				speed*=-1;
				yield return new WaitForSeconds(maxdelay);
			}
			else if(color.a>=maxAlpha)
			{
				color.a = maxAlpha;
				speed*=-1;
			}
		}
	}
}
