// Stand-in for NGUI: the base of labels, sprites and textures. Nothing is drawn; a widget keeps its
// colour, depth and size, which the game and the layout of UITable read.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// The widget's rectangle around its position: (left, bottom, right, top).
	public Vector4 drawingDimensions
	{
		get { return new Vector4(-width * 0.5f, -height * 0.5f, width * 0.5f, height * 0.5f); }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	// Sizes the widget to its content; a sprite without art keeps its size.
	public virtual void MakePixelPerfect() { }

	// The rectangle (left, bottom, right, top) that the active widgets under root cover, in root's space.
	internal static Vector4 Bounds(Transform root)
	{
		bool any = false;
		Vector4 b = Vector4.zero;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			Vector3 pos = Vector3.zero;
			for (Transform t = w.transform; t != root && t != null; t = t.parent) pos += t.localPosition;
			Vector4 d = w.drawingDimensions;
			Vector4 r = new Vector4(pos.x + d.x, pos.y + d.y, pos.x + d.z, pos.y + d.w);
			b = any ? new Vector4(Mathf.Min(b.x, r.x), Mathf.Min(b.y, r.y), Mathf.Max(b.z, r.z), Mathf.Max(b.w, r.w)) : r;
			any = true;
		}
		return b;
	}
}
