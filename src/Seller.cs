/*
 * Plays a one-shot pop on this object and then destroys it. The object starts at 0.8 scale, waits
 * 0.2 s, grows by 0.1 every 0.01 s to about 1.2, holds 0.1 s, shrinks back to about 1, and is
 * destroyed 0.4 s later.
 */
using UnityEngine;
using System.Collections;

public class Seller : MonoBehaviour {
	public void PlaySeller() {
		StartCoroutine("PlayAni");
	}

	private IEnumerator PlayAni() {
		transform.localScale = Vector3.one * 0.8f;
		yield return new WaitForSeconds(0.2f);
		float aa = 0.8f;
		while(true) {
			aa += 0.1f;
			transform.localScale = Vector3.one * aa;
			yield return new WaitForSeconds(0.01f);
			if(aa >= 1.2f) {
				break;
			}
		}
		yield return new WaitForSeconds(0.1f);
		while(true) {
			aa -= 0.1f;
			transform.localScale = Vector3.one * aa;
			yield return new WaitForSeconds(0.01f);
			if(aa <= 1f) {
				break;
			}
		}
		yield return new WaitForSeconds(0.4f);
		Destroy(gameObject);
	}
}
