// Stand-in for NGUI's UIGrid: lays its active children out in cells, row by row (or column by column).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	[NonSerialized] bool mReposition;

	// Lays the children out on the next Update.
	public bool repositionNow
	{
		set
		{
			if (value)
			{
				mReposition = true;
				enabled = true;
			}
		}
	}

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (mReposition) Reposition();
	}

	public void Reposition()
	{
		mReposition = false;

		List<Transform> list = new List<Transform>();
		Transform myTrans = transform;
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t == null) continue;
			if (hideInactive && !t.gameObject.activeSelf) continue;
			list.Add(t);
		}
		if (sorting == Sorting.Alphabetic)
		{
			// Names are compared ordinally here; NGUI's own name sort uses culture-sensitive
			// string.Compare, so mixed-case or non-ASCII names may order differently.
			list.Sort(delegate (Transform a, Transform b) { return string.Compare(a.name, b.name, StringComparison.Ordinal); });
		}

		int x = 0;
		int y = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			float z = t.localPosition.z;
			if (arrangement == Arrangement.Horizontal)
				t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
			else
				t.localPosition = new Vector3(cellWidth * y, -cellHeight * x, z);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
