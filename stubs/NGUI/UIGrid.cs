// Stand-in for NGUI: a grid that lays its active children out in order, in cells of a fixed size,
// left to right and then, after maxPerLine of them (0: no limit), downwards.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;
	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> list = ActiveChildren(transform);
		for (int i = 0; i < list.Count; i++)
		{
			int x = maxPerLine > 0 ? i % maxPerLine : i;
			int y = maxPerLine > 0 ? i / maxPerLine : 0;
			list[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, list[i].localPosition.z);
		}
	}

	internal static List<Transform> ActiveChildren(Transform t)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) list.Add(t.GetChild(i));
		return list;
	}
}
