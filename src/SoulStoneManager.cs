/*
 * Pools twenty soul stones that are children of this object and routes spawn, click and clear
 * requests to them; a stone counts as in use exactly while its GameObject is active. Init reuses
 * the first inactive stone, and a coroutine keeps the pool's x opposite the main camera's x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoulStoneManager : MonoBehaviour {

	public GameObject stonePrefab;
	private Transform trans;
	private int count;
	private List<GameObject> stoneList = new List<GameObject>();
	public List<GameObject> stoneAliveList = new List<GameObject>();
	
	// Use this for initialization
	void Start ()
	{
		trans = transform;

		// Needs at least twenty children; the first twenty, in hierarchy order, form the pool.
		for(int i = 0 ; i < 20; i++)
		{
			GameObject soulStone = transform.GetChild(i).gameObject;
			stoneList.Add (soulStone);
		}

		StartCoroutine("CamPos");
	}

	/// <summary>
	/// Returns the local position of the first active stone of the given type, and Vector3.zero
	/// when none matches.
	/// </summary>
	public Vector3 GetStonePos(int _type)
	{
		for(int i = 0 ; i < stoneList.Count ; i++)
		{
			if(stoneList[i].activeSelf)
			{
				if(stoneList[i].GetComponent<SoulStone>().type == _type)	
				{
					return stoneList[i].transform.localPosition;
				}
			}
		}
		
		return Vector3.zero;
	}

	public void ClickStone()
	{
		for(int i = 0 ; i < stoneList.Count ; i++)
		{
			if(stoneList[i].activeSelf)
			{
				stoneList[i].GetComponent<SoulStone>().Click();
			}
		}
	}

	public int GetCountAliveStone()
	{
			count = 0;
		
		for(int i = 0 ; i < stoneList.Count ; i++)
		{
			if(stoneList[i].activeSelf)
			{
				count++;
			}
		}
		
		return count;
	}

	public void DeadAllStone()
	{
		for(int i = 0 ; i < stoneList.Count ; i++)
		{
			if(stoneList[i].activeSelf)
			{
				stoneList[i].GetComponent<SoulStone>().Dead();
			}
		}
	}
	
	public void Init(Vector3 pos, string str, float angle, int maxy)
	{
		for(int i = 0 ; i < stoneList.Count ; i++)
		{
			if(!(stoneList[i].activeSelf))
			{
				stoneList[i].SetActive(true);
				// Spawns 50 units above pos; if all twenty stones are active, the request is
				// dropped.
				stoneList[i].transform.localPosition = pos + (Vector3.up*50);
				stoneList[i].GetComponent<SoulStone>().Init(str, angle, maxy);

				break;
			}
		}
	}

	/// <summary>
	/// Every 0.01 s, sets the local x to the negative of the camera's x and keeps y fixed; a camera
	/// at x 3 puts the pool at local x -3.
	/// </summary>
	IEnumerator CamPos()
	{
		float myPosY = transform.localPosition.y;

		Transform camtrans = GameManager.Instance.mainCamera.transform;
		while(true)
		{
			float camPosX = camtrans.position.x;

			yield return new WaitForSeconds(0.01f);
			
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

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.I))
		{
			GameManager.Instance.petMng.PetInit (0);
			GameManager.Instance.petMng.AddSkillCount(0);
		}
		if (Input.GetKeyDown(KeyCode.J))
		{
			GameManager.Instance.petMng.PetInit (1);
			GameManager.Instance.petMng.AddSkillCount(1);
		}
	}
}
