// Stand-in for NGUI: tweens its object's local rotation between two sets of Euler angles, angle by
// angle, so that a tween from 0 to 360 turns all the way round.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}
