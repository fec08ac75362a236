using UnityEngine;
using System.Collections.Generic;

public class HammerDamage : MonoBehaviour {

	public float power;
	public int track;

	Transform parent;
	BaseUnit parentScript;
	public bool isAI;
	BaseUnit enemy;

	/// <summary>
	/// Targets overlapping the trigger, in the order they entered, each added only once; HammerDam
	/// reads this list every second.
	/// </summary>
	List<BaseUnit> hamList = new List<BaseUnit>();

	public int maxcount = 3;

	public void SetHammer(float _power , bool _isAI ,int _maxcount)
	{
		power = _power;
		isAI = _isAI;
		maxcount = _maxcount;
		
		// The owner is taken from the grandparent transform and looked up only once, so
		// OnTriggerEnter ignores every contact until SetHammer has run.
		if(parent == null)
		{
			parent = transform.parent.parent;
			parentScript = parent.GetComponent<BaseUnit>();
		}
		
		hamList.Clear();
		
		// Cancelling first keeps repeated SetHammer calls from stacking several damage loops.
		CancelInvoke();
		
		Invoke("HammerDam",1);
	}
	
	
	
	public void ClearHammer()
	{
		CancelInvoke();
		hamList.Clear();
	}
	
	
	void HammerDam()
	{
		for(int i=0;i<hamList.Count;i++)
		{
			// Only the earliest maxcount entries are hit: with maxcount 3 and five targets,
			// entries 0 to 2 take damage.
			if(i >= maxcount)
				break;
			hamList[i].HammerDamage(power);
		}

		// The loop keeps running every second until ClearHammer, SetHammer or OnDisable cancels
		// it.
		Invoke("HammerDam",1);
	}
	
	
	void OnDisable()
	{
		CancelInvoke();
		hamList.Clear();
	}
	

	void OnTriggerEnter(Collider col)
	{
		if(parentScript == null)
			return;

		if(!isAI)
		{
			if(col.tag == "MonsterShadow")
			{
				enemy = col.transform.parent.GetComponent<BaseUnit>();
				track = parentScript.track;
				
				// The track is compared only on entry, so a target that later changes track stays
				// in the list.
				if(enemy.track == track)
				{
					if(!hamList.Contains(enemy))
						hamList.Add(enemy);
				}
			}
		}
		else
		{
			if(col.tag == "SolidierShadow")
			{
				enemy = col.transform.parent.GetComponent<BaseUnit>();
				track = parentScript.track;
				
				if(enemy.track == track)
				{
					if(!hamList.Contains(enemy))
						hamList.Add(enemy);
				}
			}
		}
	}


	void OnTriggerExit(Collider col)
	{
		if(!isAI)
		{
			if(col.tag == "MonsterShadow")
			{
				enemy = col.transform.parent.GetComponent<BaseUnit>();
				// Removal does not check track, and removing a unit not in the list does nothing.
				hamList.Remove(enemy);
			}
		}
		else
		{
			if(col.tag == "SolidierShadow")
			{
				enemy = col.transform.parent.GetComponent<BaseUnit>();
				hamList.Remove(enemy);
			}
		}
	}
}
