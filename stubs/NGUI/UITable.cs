// Stand-in for NGUI: a table that lays its active children out in order, each as large as the
// widgets under it (plus padding), left to right and then, after columns of them (0: no limit), downwards.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;

	public void Reposition()
	{
		List<Transform> list = UIGrid.ActiveChildren(transform);
		float x = 0f, y = 0f, rowHeight = 0f;
		for (int i = 0; i < list.Count; i++)
		{
			Vector4 b = UIWidget.Bounds(list[i]);
			list[i].localPosition = new Vector3(x + padding.x - b.x, y - padding.y - b.w, list[i].localPosition.z);
			x += b.z - b.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, b.w - b.y + padding.y * 2f);
			if (columns > 0 && (i + 1) % columns == 0)
			{
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}
}
