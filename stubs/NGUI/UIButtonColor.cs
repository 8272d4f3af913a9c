// Stand-in for NGUI's UIButtonColor: the colour a button's widget shows when it is not pressed.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	Color mDefaultColor = Color.white;
	bool mInit;

	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			mInit = true;
			mDefaultColor = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
		}
	}

	void Init()
	{
		if (mInit) return;
		mInit = true;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}
}
