/*
 * Pools the floating labels that sit as its children and stacks labels shown for the same name so
 * they don't overlap. Appear activates and returns the first inactive child. AddLabel stores a
 * label under a "name|index" key and lifts earlier labels of that name, and RemoveLabel drops a
 * key. CamPos shifts the container against the camera's x while the view scrolls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DamageLabelManager : MonoBehaviour {

	List<GameObject> labelList = new List<GameObject>();
	List<DamageEffect> labelsScriptList = new List<DamageEffect>();
	DamageEffect returnObj;
	public Dictionary<string, DamageEffect> monsterStack = new Dictionary<string, DamageEffect>();
	public List<string> changeList = new List<string>();
	Transform trans;
	string[] arr;
	int stackindex;
	Dictionary<string, DamageEffect>.Enumerator monEu;
	Transform cameraTrans;
	
	/// <summary>
	/// Both lists are filled in child order, so index a refers to the same label in each.
	/// </summary>
	void Awake()
	{
		trans = transform;
		for (int a=0; a < transform.childCount; a++)
		{
			labelList.Add(transform.GetChild(a).gameObject);
			labelsScriptList.Add(labelList[a].GetComponent<DamageEffect>());
			labelList[a].SetActive(false);
		}

		StartCoroutine ("CamPos");
	}

	/// <summary>
	/// Every key whose part before the first '|' equals _name is raised by 30 units, then the
	/// lowest free index from 0 up is taken. With "orc|0" and "orc|2" present, the new key is
	/// "orc|1".
	/// </summary>
	public string AddLabel(string _name, DamageEffect _temp)
	{
		stackindex = 0;

		if (monsterStack.Count > 0)
		{
			changeList.Clear ();
			monEu = monsterStack.GetEnumerator ();
			while (monEu.MoveNext ())
			{
				arr = monEu.Current.Key.Split ('|');
				if (arr [0] == _name)
				{
					changeList.Add (monEu.Current.Key);
				}
			}
			for(int i = 0; i< changeList.Count;i++)
			{
				monsterStack[changeList[i]].SetPos(30);
			}
			stackindex = changeList.Count;
		}
		stackindex = 0;
		while (true)
		{
			if (!monsterStack.ContainsKey (_name + "|" + stackindex))
			{
				monsterStack.Add (_name + "|" + stackindex, _temp);
				break;
			}
			stackindex++;
		}

		return _name + "|" + stackindex;
	}

	public void RemoveLabel(string _name)
	{
		monsterStack.Remove (_name);
	}

	/// <summary>
	/// Returns null when every child is already active.
	/// </summary>
	public DamageEffect Appear()
	{
		returnObj = null;
		for (int a=0; a < labelList.Count; a++)
		{
			if (labelList[a].activeSelf == false)
			{
				labelList[a].SetActive(true);
				returnObj = labelsScriptList[a];
				returnObj.ReserveDisable();
				break;
			}
		}
		
		return returnObj;
	}

	IEnumerator CamPos()
	{
		float myPosY = trans.localPosition.y;
		cameraTrans = GameManager.Instance.mainCamera.transform;
		bool life = false;
		if (DataBase.Instance.selectstage == "infinity")
		{
			life = true;
		}

		while (true)
		{
			if (GameManager.Instance.isScroll || life)
			{
				float camPosX = cameraTrans.position.x;
				yield return new WaitForSeconds(0.03f);
				if (trans.localPosition.x != -camPosX)
				{
					if (trans.localPosition.x != -camPosX)
					{
						Vector3 camPos;
						camPos.x = -camPosX;
						camPos.y = myPosY;
						camPos.z = 0f;
						trans.localPosition = camPos;
					}
				}
			}
			else
				yield return new WaitForSeconds(0.01f);
		}
	}
}
