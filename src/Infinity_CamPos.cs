/*
 * In the infinity stage, moves this object sideways to follow the hero. Every 0.01 s its x is set
 * to the negative of (camera world x − hero displacement since Init + plusvalue), keeping its
 * starting y.
 */
using UnityEngine;

public class Infinity_CamPos : MonoBehaviour
{
	Transform trans;
	string camtype;

	Vector3 initpos;

    public int plusvalue; // 영웅과의 거리값

    private void Start()
    {
		trans = transform;
		if(DataBase.Instance.selectstage == "infinity")
		{
			StartCoroutine("CamPos");
		}
	}

	System.Collections.IEnumerator CamPos()
	{
		float myPosY = this.transform.localPosition.y;
		Transform camtrans = GameManager.Instance.mainCamera.transform;


        while (true)
		{
            float camPosX = camtrans.position.x - (GameManager.Instance.heroObj.transform.localPosition.x - GameManager.Instance.heroScript.beforeCharPos.x) + this.plusvalue;
            yield return new WaitForSeconds(0.01f);
			if(trans.localPosition.x != -camPosX )
			{
				Vector3 camPos;
				camPos.x = -camPosX;
				camPos.y = myPosY;
				camPos.z = 0;
				trans.localPosition = camPos;
			}
		}
	}
}
