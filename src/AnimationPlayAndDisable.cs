/*
 * Plays a frame-by-frame sprite animation once and then deactivates itself. Init shows frame 0
 * (spriteName plus the index), restores the scale that MakePixelPerfect would change, and starts
 * Play. Play advances one frame every anitime seconds until the index passes maxNum.
 */
using UnityEngine;
using System.Collections;

public class AnimationPlayAndDisable : MonoBehaviour
{
	int maxNum;

	int aniNum;

	string spriteName;

	float anitime;

	float scale;

	// Use this for initialization
	void Start ()
	{
		gameObject.SetActive(false);
	}

	public void Init(int _maxNum, string _spriteName, float _anitime)
	{
		aniNum = 0;
		anitime = _anitime;
		maxNum = _maxNum;
		spriteName = _spriteName;
		scale = transform.localScale.x;
		GetComponent<UISprite>().spriteName = spriteName+aniNum;
		GetComponent<UISprite>().MakePixelPerfect();

		transform.localScale = Vector3.one*scale;
		StartCoroutine("Play");
	}


	IEnumerator Play()
	{
	
		while(true)
		{
			yield return new WaitForSeconds(anitime);
			aniNum++;

			if(aniNum > maxNum)
			{
				StopCoroutine("Play");
				gameObject.SetActive(false);
			}

			GetComponent<UISprite>().spriteName = spriteName+aniNum;
		}
	}
}
