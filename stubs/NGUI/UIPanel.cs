// Stand-in for NGUI's UIPanel: a UI root or a clipped scroll area; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	Vector2 mClipOffset = Vector2.zero;

	// Size of the clipped area; 0 means no clipping (the panel sees the whole screen).
	public float clipWidth;
	public float clipHeight;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector2 GetViewSize()
	{
		if (clipWidth > 0f && clipHeight > 0f) return new Vector2(clipWidth, clipHeight);
		return new Vector2(Screen.width, Screen.height);
	}
}
