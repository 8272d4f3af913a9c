/*
 * Holds one block's position, size, type and R; both vectors start at zero.
 */
using System;
using UnityEngine;

public class BlockInfo
{
	public Vector2 Postion;
	public Vector2 Size;
	public int Type;
	public float R;

	public BlockInfo()
	{
		Postion = new Vector2();
		Size = new Vector2();
	}

}
