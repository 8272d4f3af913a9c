// Stand-in for NGUI's UISprite (this project's copy, with grey-out): a named sprite of an atlas; nothing is drawn.
using System;
using UnityEngine;

public class UISprite : UIBasicSprite
{
	protected UIAtlas mAtlas;
	protected string mSpriteName = "";
	protected bool mIsGrey;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : base.material; }
	}

	// The atlas entry of the sprite. Without art an unknown sprite measures what its widget measures.
	public UISpriteData GetAtlasSprite()
	{
		UISpriteData data = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (data == null)
		{
			data = new UISpriteData();
			data.name = mSpriteName;
			data.width = mWidth;
			data.height = mHeight;
		}
		return data;
	}

	public virtual void SetGrey()
	{
		mIsGrey = true;
	}

	public virtual void SetNormal()
	{
		mIsGrey = false;
	}

	public virtual bool IsGrey()
	{
		return mIsGrey;
	}
}

// Stand-in for NGUI's UISpriteData: name and size of one sprite in an atlas.
[Serializable]
public class UISpriteData
{
	public string name = "";
	public int width;
	public int height;
}
