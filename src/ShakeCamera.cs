using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes its object (a camera or a UI root) between the left-top and the right-bottom of its rest
/// position, power away on each axis at speed units a second, for a given time, then puts it back at
/// the rest position. The rest position is the one SetBeforePos names before the shake, else where
/// the object stands when the shake starts (a shake started during another keeps the first one's).
/// Real time is used, so a shake runs and ends while the game is paused.
/// </summary>
public class ShakeCamera : MonoBehaviour
{
	private float power;
	private float speed;
	private Vector3 beforePos;
	private bool hasBeforePos;
	private Coroutine shake;

	public void SetOption(float _power, float _speed)
	{
		power = _power;
		speed = _speed;
	}

	public void SetBeforePos()
	{
		SetBeforePos(transform.localPosition);
	}

	public void SetBeforePos(Vector3 pos)
	{
		beforePos = pos;
		hasBeforePos = true;
	}

	public void StartLTopRBottomShake(float time)
	{
		if(shake != null)
			StopCoroutine(shake);
		else if(!hasBeforePos)
			beforePos = transform.localPosition;
		hasBeforePos = false;
		shake = StartCoroutine(LTopRBottomShake(time));
	}

	IEnumerator LTopRBottomShake(float time)
	{
		Vector3 leftTop = beforePos + new Vector3(-power, power, 0f);
		Vector3 rightBottom = beforePos + new Vector3(power, -power, 0f);
		Vector3 target = leftTop;
		float passed = 0f;

		while(passed < time)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, speed * RealTime.deltaTime);
			if(transform.localPosition == target)
				target = (target == leftTop) ? rightBottom : leftTop;
			yield return null;
			passed += RealTime.deltaTime;
		}

		transform.localPosition = beforePos;
		shake = null;
	}
}
