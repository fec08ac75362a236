// Stand-in for NGUI: centres the scroll view above it on one of its object's laid-out children.
using System.Collections.Generic;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	// target is the row at index of count rows, of which visible fit in the view: the view scrolls
	// so that target sits mid-view, without scrolling past the first or the last row.
	public void CenterOn(Transform target, int index, int count, int visible)
	{
		UIScrollView view = GetComponentInParent<UIScrollView>();
		List<Transform> rows = UIGrid.ActiveChildren(transform);
		int first = Mathf.Clamp(index - visible / 2, 0, Mathf.Max(0, Mathf.Min(count, rows.Count) - visible));
		if (view == null || first >= rows.Count) return;
		view.MoveTo(rows[first].localPosition - rows[0].localPosition);
	}
}
