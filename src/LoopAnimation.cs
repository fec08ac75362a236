using UnityEngine;
using System.Collections;

/// <summary>
/// Cycles its UISprite through spriteName0 .. spriteName(frameCount-1), one frame every frameTime
/// seconds, from StartAni until Stop; Stop shows the first frame again. The frames are set by SetInit
/// or in the inspector.
/// </summary>
public class LoopAnimation : MonoBehaviour
{
	public string spriteName;
	public int frameCount;
	public float frameTime = 0.1f;

	private UISprite sprite;
	private int num;

	public void SetInit(string _spriteName, int _frameCount, float _frameTime)
	{
		spriteName = _spriteName;
		frameCount = _frameCount;
		frameTime = _frameTime;
	}

	public void StartAni()
	{
		StopCoroutine("Animation");
		num = 0;
		if(frameCount > 0)
			StartCoroutine("Animation");
	}

	public void Stop()
	{
		StopCoroutine("Animation");
		num = 0;
		if(frameCount > 0)
			SetFrame();
	}

	IEnumerator Animation()
	{
		while(true)
		{
			SetFrame();
			yield return new WaitForSeconds(frameTime);
			num = (num + 1) % frameCount;
		}
	}

	void SetFrame()
	{
		if(sprite == null)
			sprite = GetComponent<UISprite>();
		sprite.spriteName = spriteName + num;
	}
}
