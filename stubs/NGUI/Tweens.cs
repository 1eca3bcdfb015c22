// Stand-in for NGUI's tweens: a tween runs over its duration in the frame loop, applies its value,
// then turns itself off and runs onFinished. One that a prefab holds (made on lookup) waits to be played.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public float delay;
	public float duration = 1f;
	public int tweenGroup;

	float mFactor;
	float mDirection = 1f;
	float mDelayLeft = -1f;

	float amountPerDelta { get { return duration > 0f ? 1f / duration : 1000f; } }

	protected override void OnAddedByLookup() { enabled = false; }

	void Start() { if (mDelayLeft < 0f) mDelayLeft = delay; }

	void Update()
	{
		float dt = Time.deltaTime;
		if (mDelayLeft > 0f) { mDelayLeft -= dt; return; }
		// Progress here is linear in Time.deltaTime and always stops after one pass. NGUI's
		// UITweener also applies its easing method and animation curve, can loop or ping-pong
		// according to its style, and by default ignores the time scale.
		mFactor += amountPerDelta * dt * mDirection;
		if (mFactor > 1f || mFactor < 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
			return;
		}
		Sample(mFactor, false);
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		mDelayLeft = delay;
		enabled = true;
		Update();
	}
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }
	public void ResetToBeginning()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	public void Sample(float factor, bool isFinished) { OnUpdate(factor, isFinished); }
	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	protected override void OnUpdate(float f, bool finished) { transform.localPosition = from + (to - from) * f; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	protected override void OnUpdate(float f, bool finished) { transform.localScale = from + (to - from) * f; }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	protected override void OnUpdate(float f, bool finished)
	{
		UIRect r = GetComponent<UIRect>();
		if (r != null) r.alpha = Mathf.Lerp(from, to, f);
	}
}

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;
	protected override void OnUpdate(float f, bool finished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.height = Mathf.RoundToInt(from + (to - from) * f);
	}
}
