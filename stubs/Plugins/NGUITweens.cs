// Stand-in for NGUI (Tasharen) tweeners: UITweener, TweenAlpha, TweenPosition, moving their value over their duration in the frame loop.
using System;
using UnityEngine;

// An enabled tweener plays: each Update moves its factor by Time.deltaTime / duration towards the
// end of its direction, applies it, and disables itself on arrival.
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	private float mFactor;
	private bool mForward = true;

	public void PlayForward()
	{
		Play(true);
	}

	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	// Restarts from the beginning of the forward direction.
	internal void Restart()
	{
		mFactor = 0f;
		mForward = true;
		enabled = true;
	}

	// Jumps to the end of the current direction and stops.
	internal void Finish()
	{
		mFactor = mForward ? 1f : 0f;
		OnUpdate(mFactor);
		enabled = false;
	}

	protected void Update()
	{
		if (duration <= 0f)
		{
			Finish();
			return;
		}
		float step = Time.deltaTime / duration;
		mFactor = Math.Clamp(mForward ? mFactor + step : mFactor - step, 0f, 1f);
		OnUpdate(mFactor);
		if ((mForward && mFactor >= 1f) || (!mForward && mFactor <= 0f))
		{
			enabled = false;
		}
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private float mOwnAlpha = 1f;

	// The alpha of the object's UIRect (a widget or a panel), looked up on the object, then below it.
	private float value
	{
		get
		{
			UIRect rect = FindRect();
			return rect != null ? rect.alpha : mOwnAlpha;
		}
		set
		{
			UIRect rect = FindRect();
			if (rect != null)
			{
				rect.alpha = value;
			}
			else
			{
				mOwnAlpha = value;
			}
		}
	}

	private UIRect FindRect()
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect == null)
		{
			rect = GetComponentInChildren<UIRect>();
		}
		return rect;
	}

	protected override void OnUpdate(float factor)
	{
		value = from + (to - from) * factor;
	}

	// Fades go's alpha from where it is now to alpha over duration seconds (0: at once).
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = go.GetComponent<TweenAlpha>();
		if (comp == null)
		{
			comp = go.AddComponent<TweenAlpha>();
		}
		comp.from = comp.value;
		comp.to = alpha;
		comp.duration = duration;
		comp.Restart();
		if (duration <= 0f)
		{
			comp.Finish();
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = new Vector3(
			from.x + (to.x - from.x) * factor,
			from.y + (to.y - from.y) * factor,
			from.z + (to.z - from.z) * factor);
	}
}
