/*
 * Shows one pooled floating combat label: a UILabel number or text, plus the child sprite xImg,
 * that pops in, rises and fades out. A StartAni overload sets the colour, speeds and text from a
 * type code. It then starts a pop coroutine, ShowAnimation or ShowAnimation2, which scales the
 * label and, once the scale settles at 1, starts a rise-and-fade coroutine, HitAnimation or
 * HitAnimation2, that deactivates the object. These coroutines share the fields pos, upSpeed,
 * alphaSpeed, wait, bulSpeed and bulPos.
 */
using UnityEngine;
using System.Collections;

public class DamageEffect : MonoBehaviour {
	Vector3 initPos;
	Vector3 pos;
	public UILabel sprite;
	/// <summary>
	/// Set once HitAnimation has used its single 0.5 s hold; each StartAni clears it so the hold
	/// happens again on reuse.
	/// </summary>
	bool wait;
	Color purpleColor;
	Color orangeColor;
	Color skyColor;
	Color healColor;
	Color SolidierColor;
	Color MonsterColor;
	Transform trans;
	string myStackName = string.Empty;
	float bulSpeed = 0.2f;
	public float upSpeed;
	public float alphaSpeed;
	int criticalScale;
	UISprite xImg;
	Transform xImgTrans;
	Vector3 bulPos;

	/// <summary>
	/// Transform.Find returns null when no child named xImg exists, so the next line would throw.
	/// The label starts inactive at alpha 0, with xImg placed at (80, 15) relative to it.
	/// </summary>
	void Awake() 
	{
		trans = transform;
		xImg = trans.Find ("xImg").gameObject.GetComponent<UISprite> ();
		xImgTrans = xImg.transform;
		initPos = trans.localPosition;
		sprite.alpha = 0;
		purpleColor = new Color (0.4392157f, 0.1882353f, 0.627451f);
		orangeColor = new Color (255f / 255f, 192f / 255f, 0f);
		skyColor = new Color (94f / 255f, 176f / 255f, 240f / 255f);
		healColor = new Color (146f / 255f, 208f / 255f, 80f / 255f);


		SolidierColor = new Color (246f / 255f, 140f / 255f, 45f / 255f);
		MonsterColor = new Color(242f/255f,66f/255f,65f/255f);
		criticalScale = 2;
		xImg.gameObject.SetActive (false);
		xImg.MakePixelPerfect ();
		sprite.depth = 1005;
		gameObject.SetActive (false);
		xImg.MakePixelPerfect ();
		xImgTrans.localPosition = new Vector2(80,15);
	}

	/// <summary>
	/// The type code picks the look. Types 0 and 20 show xImg as x120 or x80. Type 0 pops to
	/// criticalScale (2) and the other listed types pop to 1.5. For types 0, 10 and 20, a Unittype
	/// of 1 gives MonsterColor and -1 or 0 give SolidierColor; any other Unittype keeps the
	/// previous colour. An unlisted type starts no pop, so nothing in this class fades it.
	/// </summary>
	public void StartAni(string monName, int type, float damage, Vector3 parentPos, int Unittype = -1)
	{
		gameObject.SetActive (true);
		// In the tutorial the passed damage is replaced. The int overload of Random.Range excludes
		// its upper bound, so the shown value is 500 to 999 while the saved tutorial value is "0",
		// and 100 to 199 otherwise.
		if (GameManager.Instance.tutoing)
		{
			if (SaveLoadManager.Instance.GetSaveData("tutorial") == "0")
			{
				damage = Random.Range (500, 1000);
			}
			else
			{
				damage = Random.Range (100, 200);
			}
		}
		trans.localScale = Vector2.one;
		switch (type)
		{
		case 0:
			if (Unittype == -1)
				sprite.color = SolidierColor;
			if (Unittype == 0)
				sprite.color = SolidierColor;
			if (Unittype == 1)
				sprite.color = MonsterColor;
			xImg.spriteName = "x120";
			xImg.gameObject.SetActive (true);
			xImgTrans.localScale = new Vector2(0.7f,0.7f);
			sprite.effectColor = Color.black;
			upSpeed = 5f;
			alphaSpeed = 0.05f;
			// StartCoroutine needs an active object, which is why the method activates the object
			// at its top.
			if (gameObject.activeSelf)
			{
				StartCoroutine (ShowAnimation (criticalScale));
			}
			break;
		case 10:
			if (Unittype == -1)
				sprite.color = SolidierColor;
			if (Unittype == 0)
				sprite.color = SolidierColor;
			if (Unittype == 1)
				sprite.color = MonsterColor;
			sprite.effectColor = Color.black;
			xImg.gameObject.SetActive (false);
			upSpeed = 5f;
			alphaSpeed = 0.05f;
			if (gameObject.activeSelf)
			{
				StartCoroutine (ShowAnimation (1.5f));
			}
			break;
		case 20:
			if (Unittype == -1)
				sprite.color = SolidierColor;
			if (Unittype == 0)
				sprite.color = SolidierColor;
			if (Unittype == 1)
				sprite.color = MonsterColor;
			xImg.spriteName = "x80";
			xImg.gameObject.SetActive (true);
			xImgTrans.localScale = new Vector2(0.7f,0.7f);
			sprite.effectColor = Color.black;
			upSpeed = 5f;
			alphaSpeed = 0.05f;
			if (gameObject.activeSelf)
			{
				StartCoroutine (ShowAnimation (1.5f));
			}
			break;
		case 40:
			sprite.color = purpleColor;
			sprite.effectColor = Color.black;
			upSpeed = 5f;
			alphaSpeed = 0.05f;
			xImg.gameObject.SetActive (false);
			if (gameObject.activeSelf)
			{
				StartCoroutine (ShowAnimation (1.5f));
			}
			break;
		case 100:
			sprite.color = orangeColor;
			sprite.effectColor = Color.black;
			upSpeed = 5f;
			alphaSpeed = 0.05f;
			xImg.gameObject.SetActive (false);
			if (gameObject.activeSelf)
			{
				StartCoroutine (ShowAnimation (1.5f));
			}
			break;
		case 101:
			sprite.color = healColor;
			sprite.effectColor = Color.black;
			upSpeed = 5f;
			alphaSpeed = 0.05f;
			xImg.gameObject.SetActive (false);
			if (gameObject.activeSelf)
			{
				StartCoroutine (ShowAnimation (1.5f));
			}
			break;
		case 102:
			sprite.color = skyColor;
			sprite.effectColor = Color.black;
			upSpeed = 5f;
			alphaSpeed = 0.05f;
			xImg.gameObject.SetActive (false);
			if (gameObject.activeSelf)
			{
				StartCoroutine (ShowAnimation (1.5f));
			}
			break;
		}
		trans.localPosition = parentPos;
		pos = parentPos;
		sprite.text = ((int)damage).ToString();
		sprite.MakePixelPerfect();
		sprite.alpha = 1;
		wait = false;
		StartCoroutine ("ximgAni");
	}

	/// <summary>
	/// Shows text instead of a number; the text "x", an empty string or null hides the label
	/// instead. Case 0 only sets a look and a rise speed of 2 and starts no coroutine. This
	/// overload never starts ximgAni.
	/// </summary>
	public void StartAni(string monName, int type, string str, Vector3 parentPos)
	{
		if (str == "x" || str == string.Empty || str == null)
		{
			gameObject.SetActive (false);
			return;
		}
		gameObject.SetActive (true);
		switch (type) {
		case 0:
			sprite.color = new Color (0/255f, 213/255f, 255/255f);
			sprite.effectColor = Color.black;
			upSpeed = 2f;
			alphaSpeed = 0.05f;
			xImg.gameObject.SetActive (false);
			break;
		case 100:
			sprite.color = orangeColor;
			sprite.effectColor = Color.black;
			upSpeed = 5f;
			alphaSpeed = 0.05f;
			xImg.gameObject.SetActive (false);
			if (gameObject.activeSelf)
			{
				StartCoroutine (ShowAnimation (1.5f));
			}
			break;
		case 101:
			sprite.color = healColor;
			sprite.effectColor = Color.black;
			upSpeed = 5f;
			alphaSpeed = 0.05f;
			xImg.gameObject.SetActive (false);
			if (gameObject.activeSelf)
			{
				StartCoroutine (ShowAnimation (1.5f));
			}
			break;
		case 102:
			sprite.color = skyColor;
			sprite.effectColor = Color.black;
			upSpeed = 5f;
			alphaSpeed = 0.05f;
			xImg.gameObject.SetActive (false);
			if (gameObject.activeSelf)
			{
				StartCoroutine (ShowAnimation (1.5f));
			}
			break;
		}
		trans.localPosition = parentPos;
		pos = parentPos;
		sprite.text = str;
		sprite.MakePixelPerfect ();
		sprite.alpha = 1;
		wait = false;
	}

	/// <summary>
	/// The label keeps its height (upSpeed 0), follows gameobj horizontally and vanishes when Time
	/// drives its alpha to 0. The object is activated before the StartCoroutine calls.
	/// </summary>
	public void StartAni(string monName,int time, string str, Vector3 parentPos, GameObject gameobj)
	{
		if (str == "x" || str == string.Empty || str == null)
		{
			gameObject.SetActive (false);
			return;
		}
		sprite.color = new Color (250/255f, 237/255f, 125/255f);
		sprite.effectColor = Color.black;
		upSpeed = 0f;
		sprite.text = str;
		sprite.alpha = 1;
		wait = false;
		sprite.MakePixelPerfect ();
		gameObject.SetActive (true);
		xImg.gameObject.SetActive (false);

		trans.localPosition = parentPos;
		pos = parentPos;
		StartCoroutine ("Time", time);
		StartCoroutine (ShowAnimation2 (gameobj));
	}

	/// <summary>
	/// Fades xImg in five 0.1 s steps, applying alpha 1, 0.9, 0.8, 0.7 and 0.6, then hides it. The
	/// x120 sprite grows from 0.7 to 0.8 at the start of the second step.
	/// </summary>
	IEnumerator ximgAni()
	{
		Color xmingColor = Color.white;
		for (int i = 0; i < 5; i++)
		{
			if (xImg.spriteName == "x120" && i == 1)
			{
				xImgTrans.localScale = new Vector2 (0.8f, 0.8f);
			}
			yield return new WaitForSeconds (0.1f);
			xImg.color = xmingColor;
			xmingColor.a -= 0.1f;
		}
	
		if (xImg.gameObject.activeSelf)
		{
			xImg.gameObject.SetActive (false);
		}
	}

	IEnumerator color()
	{
		float r = 0f;
		float g = 0f;
		float b = 0f;

		yield return new WaitForSeconds (0.2f);
		sprite.effectColor = Color.white;
		yield return new WaitForSeconds (0.1f);
		sprite.effectColor = new Color (0.4f, 0.4f, 0.4f, sprite.color.a);
		Color tempColor = Color.white;
		while (true)
		{
			yield return new WaitForSeconds (0.01f);
			if (sprite.alpha == 0)
			{
				break;
			}
			tempColor.r = r; tempColor.g = g; tempColor.b = b;
			tempColor.a = sprite.color.a;
			sprite.effectColor = tempColor;
			if (r < 0.8)
			{
				r += 0.05f;
				g += 0.05f;
				b += 0.05f;
			}
		}
	}

	/// <summary>
	/// Waits time seconds, then blinks ten times between alpha 1 and 0.5 at 0.1 s intervals and
	/// ends at alpha 0. With time 3 the alpha reaches 0 about 5 s after start, and a time of 0 or
	/// less sets it at once.
	/// </summary>
	IEnumerator Time(int time)
	{
		for (int i = 0; i < time; i++)
		{
			yield return new WaitForSeconds(1f);
			if(i == time - 1)
			{
				for(int j = 0; j < 10; j++ )
				{
					yield return new WaitForSeconds(0.1f);
					sprite.alpha = 1f;
					yield return new WaitForSeconds(0.1f);
					sprite.alpha = 0.5f;
				}
			}
		}
		sprite.alpha = 0f;
	}

	/// <summary>
	/// Scales from (0, 0, 1) up to scale and back down to 1 in steps of 0.2 every 0.01 s, then
	/// starts HitAnimation. With scale 1.5 the steps are 0.2, 0.4 … 1.4; 1.6 is clamped to 1.5 and
	/// the direction flips; then 1.3 and 1.1, and 0.9 is clamped to 1.
	/// </summary>
	IEnumerator ShowAnimation(float scale = 1.5f)
	{
		bulSpeed = 0.2f;
		trans.localScale = Vector3.forward;
		while (true)
		{
			bulPos = trans.localScale;
			bulPos.x += bulSpeed;
			bulPos.y += bulSpeed;

			if (bulPos.x >= scale && bulSpeed > 0)
			{
				bulPos.x = scale;
				bulPos.y = scale;
				bulSpeed *= -1;
			}

			if (bulPos.x <= 1f && bulSpeed < 0)
			{
				bulPos.x = 1;
				bulPos.y = 1;
				trans.localScale = bulPos;
				StartCoroutine ("HitAnimation");
				break;
			}
			trans.localScale = bulPos;
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// After one 0.5 s hold, it raises pos by upSpeed and lowers alpha by alphaSpeed every 0.02 s.
	/// With 5 and 0.05 that makes 20 steps, about 0.4 s and 100 units of rise. Offsets added to pos
	/// by SetPos carry into this movement.
	/// </summary>
	IEnumerator HitAnimation()
	{
		// With an alphaSpeed of zero the alpha would never reach 0 and the loop would never end.
		if (alphaSpeed == 0)
		{
			alphaSpeed = 0.05f;
		}
		while(true)
		{
			if (!wait)
			{
				wait = true;
				yield return new WaitForSeconds(0.5f);
			}
			pos.y += upSpeed;
			sprite.alpha -= alphaSpeed;
			trans.localPosition = pos;

			if (sprite.alpha <= 0)
			{
				GameManager.Instance.dmgMng.RemoveLabel(myStackName);
				gameObject.SetActive(false);
				break;
			}
			yield return new WaitForSeconds(0.02f);
		}
	}

	IEnumerator ShowAnimation2(GameObject gameobj)
	{
		bulSpeed = 0.2f;
		trans.localScale = Vector3.forward;
		while (true)
		{
			bulPos = trans.localScale;
			bulPos.x += bulSpeed;
			bulPos.y += bulSpeed;
			
			if (bulPos.x >= 2 && bulSpeed > 0)
			{
				bulPos.x = 2;
				bulPos.y = 2;
				bulSpeed *= -1;
			}
			
			if (bulPos.x <= 1f && bulSpeed < 0)
			{
				bulPos.x = 1;
				bulPos.y = 1;
				trans.localScale = bulPos;
				StartCoroutine ("HitAnimation2",gameobj);
				break;
			}
			trans.localScale = bulPos;
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// Copies gameobj's local x into the label every 0.02 s and leaves the fading to Time, ending
	/// only once the alpha is 0 or below.
	/// </summary>
	IEnumerator HitAnimation2(GameObject gameobj)
	{
		Transform t = gameobj.transform;
		while (true)
		{
			pos.y += upSpeed;
			pos.x = t.localPosition.x;
			trans.localPosition = pos;
			
			if (sprite.alpha <= 0)
			{
				GameManager.Instance.dmgMng.RemoveLabel(myStackName);
				gameObject.SetActive(false);
				break;
			}
			yield return new WaitForSeconds(0.02f);
		}
	}

	/// <summary>
	/// Deactivates 5 s after its latest Appear whatever animation is running, so a pooled label returns
	/// to the pool even if its fade never finishes.
	/// </summary>
	public void ReserveDisable()
	{
		CancelInvoke("DisableObject");
		Invoke("DisableObject", 5.0f);
	}
	void DisableObject()
	{
		gameObject.SetActive (false);
	}
	/// <summary>
	/// Stops every coroutine, so a label deactivated mid-animation resumes nothing and starts
	/// afresh on its next StartAni.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// DamageLabelManager.AddLabel calls this with 30 to push older labels of the same name above a
	/// new one.
	/// </summary>
	public void SetPos(float upsize)
	{
		pos.y += upsize;
		trans.localPosition = pos;
	}
}
