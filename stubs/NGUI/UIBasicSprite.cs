// Stand-in for NGUI's UIBasicSprite: base of sprites and textures (fill amount of filled sprites).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	protected float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
