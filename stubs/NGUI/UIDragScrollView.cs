// Stand-in for NGUI: lets a drag on its object scroll a scroll view. No touches reach it.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
