// Stand-in for NGUI: a scroll view. Scrolling moves the view's object one way and its panel's clip
// offset the other, so the content appears to move; a reset returns both to where they started.
// No touches reach it, so it is never dragged.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	bool mStarted;
	Vector3 mStartPos;
	Vector2 mStartClip;

	public bool isDragging { get { return false; } }

	void Start()
	{
		Remember();
	}

	void Remember()
	{
		if (mStarted) return;
		mStarted = true;
		mStartPos = transform.localPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) mStartClip = panel.clipOffset;
	}

	// Scrolls so that the content's point at offset (in the content's space) shows where its origin did.
	internal void MoveTo(Vector3 offset)
	{
		Remember();
		transform.localPosition = mStartPos - offset;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset = mStartClip + new Vector2(offset.x, offset.y);
	}

	public void ResetPosition()
	{
		MoveTo(Vector3.zero);
	}

	// Resets the view now, or after delay seconds (the game passes no target).
	public void InvokeReset(GameObject target = null, float delay = 0f)
	{
		if (delay > 0f) Invoke("ResetPosition", delay);
		else ResetPosition();
	}
}
