using UnityEngine;
using System.Collections;

/// <summary>
/// Cycles its tk2dSprite through spriteName0 .. spriteName(frameCount-1) of the sprite's collection,
/// one frame every frameTime seconds, from SetInit on; it starts again each time the object is shown.
/// </summary>
public class LoopTKAnimation : MonoBehaviour
{
	private tk2dSprite sprite;
	private string spriteName;
	private int frameCount;
	private float frameTime;
	private int num;

	public void SetInit(string _spriteName, int _frameCount, float _frameTime)
	{
		spriteName = _spriteName;
		frameCount = _frameCount;
		frameTime = _frameTime;
		StopCoroutine("Animation");
		StartCoroutine("Animation");
	}

	// Hiding the object ends the coroutine; showing it again resumes the loop.
	void OnEnable()
	{
		if(frameCount > 0)
			StartCoroutine("Animation");
	}

	IEnumerator Animation()
	{
		if(sprite == null)
			sprite = GetComponent<tk2dSprite>();
		num = 0;
		while(frameCount > 0)
		{
			sprite.SetSprite(spriteName + num);
			yield return new WaitForSeconds(frameTime);
			num = (num + 1) % frameCount;
		}
	}
}
