/*
 * Pools throw-effect objects that are children of this object. Awake registers each child, runs
 * its one-time setup and hides it, and Appear activates and returns the first hidden one. In
 * infinity stages, a coroutine keeps the pool's x opposite the camera's, and AllDeadPad hides
 * every effect at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThrowEffectManager : MonoBehaviour {

	private Transform trans;

	private List<GameObject> effectList = new List<GameObject>();

	private GameObject returnObj;
	void Awake()
	{
		// 모든 자식들 넣기
		for(int i = 0; i < transform.childCount; i++)
		{
			GameObject eff = transform.GetChild(i).gameObject;
			effectList.Add(eff);
			eff.GetComponent<Monster_GoblinThrowEffect>().OnceInit();
			eff.SetActive(false);

		}
	}

	// Use this for initialization
	void Start () {
		trans = transform;

		// Camera following runs only for the "infinity" stage mode.
		if(DataBase.Instance.selectstage == "infinity")
		{
			StartCoroutine("CamPos");
		}
	}

	IEnumerator CamPos()
	{
		float myPosY = transform.localPosition.y;
		
		Transform camtrans = GameManager.Instance.mainCamera.transform;
		while(true)
		{
			float camPosX = camtrans.position.x;
			
			yield return new WaitForSeconds(0.01f);
			
			// Same as the soul stone pool: every 0.01 s the local x becomes the negative of the
			// camera's x, with y fixed at its starting value.
			if(trans.localPosition.x!=-camPosX)
			{
				Vector3 camPos;
				camPos.x = -camPosX;
				camPos.y = myPosY;
				camPos.z = 0;
				trans.localPosition = camPos;
			}
		}
	}

	public GameObject Appear()
	{
		for(int i = 0 ; i < effectList.Count ;i++)
		{
			if(!effectList[i].activeSelf)
			{
				effectList[i].SetActive(true);
				returnObj = effectList[i];
				break;
			}
		}

		// When every effect is already active, Appear returns the object it handed out last, or
		// null if it has never handed one out.
		return returnObj;
	}

	public void AllDeadPad()
	{
		for(int i = 0; i < effectList.Count; i++)
		{
			effectList[i].SetActive(false);	
		}
	}
}
