// Stand-in for NGUI's UIAtlas: the material and the sprite list of an atlas (no art is loaded).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	Material mMaterial;

	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public Material spriteMaterial
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < spriteList.Count; ++i)
		{
			UISpriteData s = spriteList[i];
			if (s != null && s.name == name) return s;
		}
		return null;
	}
}
