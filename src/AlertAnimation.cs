/*
 * Fades a UISprite in and back out as an alert. StartAlpha resets alpha to zero and shows the
 * sprite or its GameObject, and Update raises alpha by speed per second while start is set, then
 * lowers it while finish is set, hiding everything again once alpha reaches zero. With autofinish,
 * the fade-out begins after finishtime seconds. Without it, the sprite stays at full alpha until
 * StartFinish is called. For example, speed 2 reaches full alpha in half a second.
 */
using UnityEngine;

public class AlertAnimation : MonoBehaviour
{
	public UISprite sprite;
	public bool useGameObject;

	private float speed;

	private bool start;
	private bool finish;

	private bool autofinish;
	private float finishtime;
	
	// Use this for initialization
	void Start ()
	{
		if(useGameObject)
		{
			gameObject.SetActive(false);
		}
		else
		{
			sprite.enabled = false;
		}
	}

	Color tempColor;
	public void StartAlpha(Color color, float _speed, bool _autofinish = false, float _finishtime=0)
	{
		if(useGameObject)
		{
			gameObject.SetActive(true);
		}
		else
		{
			sprite.enabled = true;
		}
		finish = false;
		color.a = 0;
		tempColor = color;
		speed = _speed;
		sprite.color = color;
		start = true;
		time = 0;

		autofinish = _autofinish;
		finishtime = _finishtime;
	}

	public void StartFinish()
	{
		start = false;
		finish = true;
	}

	float time;

	// Update is called once per frame
	void Update ()
	{
		if(start)
		{
			time+=Time.deltaTime;
			tempColor.a += Time.deltaTime * speed;
			sprite.color = tempColor;

			if(tempColor.a >= 1 && !(autofinish))
			{
				start = false;
			}

			if(time >= finishtime && autofinish)
			{
				start = false;
				finish = true;
				time = 0;
			}
		}

		if(finish)
		{
			tempColor.a -= Time.deltaTime * speed;
			sprite.color = tempColor;
			
			if(tempColor.a <= 0)
			{
				finish = false;
				if(useGameObject)
				{
					gameObject.SetActive(false);
				}
				else
				{
					sprite.enabled = false;
				}

			}
		}
	}
}
