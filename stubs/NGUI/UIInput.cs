// Stand-in for NGUI's UIInput: a text field. A click selects it, Return submits it; its label shows the value.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// The input that has the focus.
	static UIInput selection;

	// Shows the value (or the default text while the value is empty); found on this object or below it.
	public UILabel label;
	// Shown while the value is empty; taken from the label's first text.
	public string defaultText;
	// PlayerPrefs key the value is kept under: loaded at Start, saved on submit.
	public string savedAs;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	protected string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			Init();
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) selection = this;
			else if (selection == this) selection = null;
		}
	}

	void Awake()
	{
		Init();
	}

	void Start()
	{
		if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) value = PlayerPrefs.GetString(savedAs);
	}

	void OnDisable()
	{
		if (selection == this) selection = null;
	}

	void OnClick()
	{
		if (enabled) isSelected = true;
	}

	void Update()
	{
		if (selection == this && Input.GetKeyDown(KeyCode.Return)) Submit();
	}

	void Submit()
	{
		if (!string.IsNullOrEmpty(savedAs)) PlayerPrefs.SetString(savedAs, mValue);
		EventDelegate.Execute(onSubmit);
		isSelected = false;
	}

	void Init()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (defaultText == null) defaultText = label != null ? label.text : "";
	}

	void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? defaultText : mValue;
	}
}
