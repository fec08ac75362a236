using UnityEngine;

/// <summary>
/// A TweenRotation that turns through the Euler angles themselves rather than the shortest way, so
/// that a tween from 0 to 360 makes a full turn.
/// </summary>
public class NGUI360TweenRotation : TweenRotation
{
	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localEulerAngles = Vector3.Lerp(from, to, factor);
	}
}
