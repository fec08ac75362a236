// Stand-in for NGUI: the base of the tweens. A tween advances with the engine's frames (scaled time)
// while enabled, from its start to its end over duration seconds; once (or looping, with Style.Loop).
// At the end of a single run it disables itself and sends callWhenFinished to eventReceiver.
// The game's tweens sit disabled in its prefabs until the code plays them, so a new tween starts disabled.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop }

	public Style style = Style.Once;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	float mFactor;
	bool mForward = true;

	protected virtual void Awake()
	{
		enabled = false;
	}

	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void ResetToBeginning()
	{
		mFactor = mForward ? 0f : 1f;
		OnUpdate(mFactor, false);
	}

	void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor += mForward ? step : -step;
		if (style == Style.Loop)
		{
			mFactor -= Mathf.Floor(mFactor);
			OnUpdate(mFactor, false);
			return;
		}
		if (mFactor > 0f && mFactor < 1f)
		{
			OnUpdate(mFactor, false);
			return;
		}
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor, true);
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	// Puts the tweened value at factor (0 the start, 1 the end).
	protected abstract void OnUpdate(float factor, bool isFinished);
}
