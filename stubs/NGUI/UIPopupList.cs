// Stand-in for NGUI's UIPopupList: a choice among items; nothing pops up, a click moves to the next item.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : UIWidgetContainer
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	protected string mSelectedItem;

	// The chosen item; choosing another runs onChange.
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (value == null) return;
			EventDelegate.Execute(onChange);
		}
	}

	void Start()
	{
		if (string.IsNullOrEmpty(mSelectedItem) && items.Count > 0) value = items[0];
	}

	void OnClick()
	{
		if (!enabled || items.Count == 0) return;
		int i = items.IndexOf(mSelectedItem);
		value = items[(i + 1) % items.Count];
	}
}
