// Stand-in for 2D Toolkit: the camera that shows the 2D world at a native resolution and a zoom.
// Nothing is drawn; ScreenCamera is the engine camera on its object.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 1280;
	public int nativeResolutionHeight = 720;
	public float ZoomFactor = 1f;

	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }
}
