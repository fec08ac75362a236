/*
 * Keeps a pool of ghost effect objects, namely the children of this transform, and hands out the
 * first inactive one on request. Awake builds the pool and calls OnceInit on each child's
 * Monster_GhostNormalEffect once. On the "infinity" stage, a looping coroutine keeps the pool's
 * local x mirrored against the main camera's x. AllDeadPad returns every pooled object to the
 * inactive state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GhostEffectManager : MonoBehaviour {
	private List<GameObject> effectList = new List<GameObject>();
	private List<Monster_GhostNormalEffect> scriptList = new List<Monster_GhostNormalEffect>();
	private Transform trans;

	private GameObject returnObj;

	void Awake() {
		for(int i=0; i<transform.childCount; i++) {
			var _obj = transform.GetChild(i).gameObject;
			effectList.Add(_obj);
			_obj.GetComponent<Monster_GhostNormalEffect>().OnceInit();
		}
	}

	void Start() {
		trans = transform;

		if(DataBase.Instance.selectstage == "infinity") {
			StartCoroutine("CamPos");
		}
	}

	/// <summary>
	/// Reads the camera x before each 0.01 s wait and then sets local x to its negative, so a
	/// camera at x = 50 puts the pool at local x = -50. The starting local y is kept.
	/// </summary>
	private IEnumerator CamPos() {
		float myPosY = transform.localPosition.y;
		Transform camtrans = GameManager.Instance.mainCamera.transform;
		while(true) {
			float camPosX = camtrans.position.x;
			yield return new WaitForSeconds(0.01f);
			if(trans.localPosition.x != -camPosX) {
				Vector3 camPos;
				camPos.x = -camPosX;
				camPos.y = myPosY;
				camPos.z = 0;
				trans.localPosition = camPos;
			}
		}
	}

	/// <summary>
	/// If every child is already active, returnObj still holds the previous pick and that object is
	/// returned. It is null only if nothing has ever been found.
	/// </summary>
	public GameObject Appear() {
		for(int i=0; i<effectList.Count; i++) {
			if(!effectList[i].activeSelf) {
				effectList[i].SetActive(true);
				returnObj = effectList[i];
				break;
			}
		}

		return returnObj;
	}

	public void AllDeadPad() {
		for(int i=0; i<effectList.Count; i++) {
			effectList[i].SetActive(false);
		}
	}
}
