// Stand-in for NGUI's UIButton: runs its onClick list when clicked while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// A button takes clicks while the component and its collider are enabled.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			else enabled = value;
		}
	}

	void OnClick()
	{
		if (!isEnabled) return;
		EventDelegate.Execute(onClick);
	}
}
