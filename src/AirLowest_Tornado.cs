/*
 * Cycles the sprite through wind0 to wind11 every 0.1 s; 3 s after Init it moves the object far
 * left, then deactivates it 0.1 s later. Init cancels any pending deactivation.
 */
using UnityEngine;

public class AirLowest_Tornado : MonoBehaviour {

	int aninum;
	UISprite sprite;
	
	public void Init() {
		Invoke("Disable", 3f);
		
		CancelInvoke("RealDisable");
		
		sprite = GetComponent<UISprite>();
		
		transform.localPosition = Vector3.zero;
		
		aninum = 0;
		GetComponent<UISprite>().spriteName = "wind" + aninum;
		
		InvokeRepeating("AnimationLoop", 0, 0.1f);
	}
	
	void Disable() {
		transform.localPosition = Vector3.left * 3000f;
		Invoke("RealDisable", 0.1f);
	}
	
	void RealDisable() {
		gameObject.SetActive(false);
	}
	
	void AnimationLoop() {
		aninum++;
		if (aninum > 11) {
			aninum = 0;
		}
		
		sprite.spriteName = "wind" + aninum;
	}
	
}
