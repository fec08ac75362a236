using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds objects by name among all the descendants of an object, hidden ones included.
/// </summary>
public static class Utility
{
	/// <summary>
	/// The first descendant of that name, searching each child before the next one's; else what
	/// transform.Find gives for the name (null for an object the game built itself).
	/// </summary>
	public static GameObject FindChildGameObject(GameObject parent, string name)
	{
		Transform found = FindChild(parent.transform, name);
		if(found == null)
			found = parent.transform.Find(name);
		return found == null ? null : found.gameObject;
	}

	public static GameObject[] FindChildGameObjects(GameObject parent, string name)
	{
		List<GameObject> list = new List<GameObject>();
		AddChildren(parent.transform, name, list);
		return list.ToArray();
	}

	static Transform FindChild(Transform parent, string name)
	{
		for(int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if(child.name == name)
				return child;
			Transform found = FindChild(child, name);
			if(found != null)
				return found;
		}
		return null;
	}

	static void AddChildren(Transform parent, string name, List<GameObject> list)
	{
		for(int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if(child.name == name)
				list.Add(child.gameObject);
			AddChildren(child, name, list);
		}
	}
}
