// Stand-in for NGUI's UIScrollView: a scrolled panel; ResetPosition scrolls back to where it started.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	[NonSerialized] UIPanel mPanel;
	[NonSerialized] Vector3 mStartPosition;
	[NonSerialized] Vector2 mStartOffset;
	[NonSerialized] bool mInit;

	void Awake()
	{
		Init();
	}

	public void ResetPosition()
	{
		Init();
		transform.localPosition = mStartPosition;
		if (mPanel != null) mPanel.clipOffset = mStartOffset;
	}

	void Init()
	{
		if (mInit) return;
		mInit = true;
		mPanel = GetComponent<UIPanel>();
		mStartPosition = transform.localPosition;
		if (mPanel != null) mStartOffset = mPanel.clipOffset;
	}
}
