/*
 * Sets the attached camera's orthographic size once, in Awake, by comparing the screen size with a
 * 1280x720 target.
 */
using UnityEngine;

public class CameraOhto : MonoBehaviour
{
	Camera cam;

	void Awake ()
	{		
		cam = GetComponent<Camera>();
		
		float targetWidth = 1280;
		float targetHeight = 720;
		
		float targetRatioH = 9.0f;
		float targetRatioW = 16.0f;

		float deviceWidth = (float)Screen.width;
		float deviceHeight = (float)Screen.height;

		float result = 1f;
		
		// For the listed size cases the size becomes the width scale over the height scale;
		// 1920x1080 gives 0.667/0.667 = 1. Exactly 1280x720, or a width above 1280 with a height
		// of at most 720, keeps 1.
		if((Screen.width<targetWidth&&Screen.height<targetHeight)||(Screen.width>targetWidth&&Screen.height>targetHeight) || (Screen.width==targetWidth && Screen.height>targetHeight) || (Screen.width<targetWidth && Screen.height==targetHeight) || (Screen.width<targetWidth && Screen.height>targetHeight))
		{
			float w = targetWidth / (float)Screen.width;
			float h = targetHeight / (float)Screen.height;
			result = w/h;
		}

		// Height divisible by 9 and width above 1280 at a 720 height force 1: 2560x1080 gives 0.75
		// above, then 2560/1.5 = 1706 > 1280 resets it.
		if(Screen.height % targetRatioH == 0 && Screen.width / (Screen.height / targetHeight) > targetWidth) {
			result = 1;
		}

		cam.orthographicSize = result;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
