/*
 * On each left mouse press, Update converts the cursor into a world point through uicamera, moves
 * mousePoint there, and Appear shows the first hidden child sprite named "click" at mousePoint's
 * local position. A Click coroutine then animates that sprite and hides it, which returns it to
 * the pool. If every pooled sprite is active, the press shows nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ClickManager : MonoBehaviour
{
	public Transform mousePoint;
	public Camera uicamera;
	
	List<UISprite> pool = new List<UISprite>();
	
	int[] num;
	
	Vector3 scr = new Vector3(0, -720f, 0);
	
	void Start()
	{
		foreach(Transform t in transform)
		{
			if(t.name == "click")
			{
				pool.Add(t.GetComponent<UISprite>());
				t.gameObject.SetActive(false);
			}
		}
		
		num = new int[pool.Count];
	}
	
	void Appear(Vector3 pos)
	{
		for(int i = 0; i < pool.Count; i++)
		{
			if(!pool[i].gameObject.activeSelf)
			{
				pool[i].gameObject.SetActive(true);
				pool[i].transform.localPosition = pos;
				
				StartCoroutine(Click(i));
				
				break;
			}
		}
	}
	
	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			scr = uicamera.ScreenToWorldPoint(Input.mousePosition);
			mousePoint.position = scr;
			
			Appear(mousePoint.localPosition);
		}
	}
	
	/// <summary>
	/// Frames "clickone_0" to "clickone_9" show for 0.02 s each; num[index] passes 9 after the
	/// tenth wait, so the sprite hides about 0.2 s after appearing.
	/// </summary>
	IEnumerator Click(int index)
	{
		num[index] = 0;
		
		pool[index].spriteName = "clickone_" + num[index];
		
		while(true)
		{
			pool[index].spriteName = "clickone_" + num[index];
			
			yield return new WaitForSeconds(0.02f);
			
			num[index]++;
			
			if(num[index] > 9)
			{
				pool[index].gameObject.SetActive(false);
				break;
			}
		}
	}
}
