// Stand-in for NGUI's UITexture: a widget showing a whole texture; nothing is drawn.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}
