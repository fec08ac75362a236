// Stand-in for NGUI: time that runs on whatever Time.timeScale is (the engine's unscaled time).
using UnityEngine;

public static class RealTime
{
	public static float time { get { return Time.unscaledTime; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
