// Stand-in for 2D Toolkit: the camera that shows the 2D world at a native resolution and a zoom.
// Nothing is drawn; ScreenCamera is the engine camera on its object, which it keeps showing one world
// unit a native pixel at zoom 1 (orthographicSize half the native height over the zoom).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 1280;
	public int nativeResolutionHeight = 720;
	public float ZoomFactor = 1f;

	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }

	void Awake() { Fit(); }
	void LateUpdate() { Fit(); }
	void Fit() { if (ScreenCamera != null) ScreenCamera.orthographicSize = nativeResolutionHeight / 2f / ZoomFactor; }
}
