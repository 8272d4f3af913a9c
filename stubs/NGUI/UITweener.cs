// Stand-in for NGUI's UITweener: moves a value from "from" to "to" over duration seconds of real time while enabled.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public float duration = 1f;

	[NonSerialized] protected float mFactor;
	[NonSerialized] float mDirection = 1f;

	void Update()
	{
		float step = duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
		mFactor += step * mDirection;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 2f - mFactor;
				mDirection = -1f;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mDirection = 1f;
			}
		}

		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor);

		// a one-way tween stops at its end
		if (style == Style.Once && mFactor >= 1f) enabled = false;
	}

	protected abstract void OnUpdate(float factor);
}
