// Stand-in for NGUI: a panel that draws and clips the widgets under it. Nothing is drawn; it keeps
// its alpha, depth and clip offset (which UIScrollView moves).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public int depth;
	public Vector2 clipOffset;
	float mAlpha = 1f;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public void RebuildAllDrawCalls() { }
}
