// Stand-in for NGUI's UIToggle: a checkbox or, with a group, one of a set of radio buttons.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	// The toggle whose onChange is running.
	public static UIToggle current;

	static List<UIToggle> sActive = new List<UIToggle>();

	// Toggles sharing a group other than 0 are radio buttons: turning one on turns the others off.
	public int group = 0;
	public bool startsActive = false;
	// A grouped toggle may be turned off by itself only when this is set.
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[NonSerialized] bool mIsActive;
	[NonSerialized] bool mStarted;

	// Before Start the value is the start state; from Start on, a change runs onChange.
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
			{
				startsActive = value;
				mIsActive = value;
			}
			else if (value || group == 0 || optionCanBeNone)
			{
				Set(value);
			}
		}
	}

	void OnEnable()
	{
		if (!sActive.Contains(this)) sActive.Add(this);
	}

	void OnDisable()
	{
		sActive.Remove(this);
	}

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			startsActive = state;
			mIsActive = state;
			return;
		}
		if (mIsActive == state) return;

		if (state && group != 0)
		{
			UIToggle[] others = sActive.ToArray();
			for (int i = 0; i < others.Length; ++i)
			{
				UIToggle t = others[i];
				if (t != this && t != null && t.group == group) t.Set(false);
			}
		}

		mIsActive = state;

		UIToggle prev = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = prev;
	}
}
