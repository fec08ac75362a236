using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a 2D Toolkit sprite rising from a position and fading out over time seconds, then hides it
/// (the reward card of a broken gate).
/// </summary>
public class UpAndHide_TK : MonoBehaviour
{
	public float upHeight = 60f;
	public float time = 1f;

	private tk2dSprite sprite;

	public void Init(Vector3 pos)
	{
		transform.localPosition = pos;
		StopCoroutine("UpAndHide");
		StartCoroutine("UpAndHide");
	}

	IEnumerator UpAndHide()
	{
		if(sprite == null)
			sprite = GetComponent<tk2dSprite>();
		Vector3 startPos = transform.localPosition;
		Color color = sprite.color;
		float passed = 0f;

		while(passed < time)
		{
			yield return null;
			passed += Time.deltaTime;
			float rate = Mathf.Clamp01(passed / time);
			transform.localPosition = startPos + Vector3.up * (upHeight * rate);
			color.a = 1f - rate;
			sprite.color = color;
		}

		// Opaque again for the next time it is shown.
		color.a = 1f;
		sprite.color = color;
		gameObject.SetActive(false);
	}
}
