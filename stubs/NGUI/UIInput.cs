// Stand-in for NGUI's UIInput: a text field. A click selects it, Return submits it; its label shows the value.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// What the input takes: characters that don't fit are dropped.
	public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }

	// The input that has the focus.
	static UIInput selection;

	// Shows the value (or the default text while the value is empty); found on this object or below it.
	public UILabel label;
	// Shown while the value is empty; taken from the label's first text.
	public string defaultText;
	// PlayerPrefs key the value is kept under: loaded at Start, saved on submit.
	public string savedAs;
	// Set on the prefab (a view's UIInput.validation=Integer).
	public Validation validation = Validation.None;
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
			value = Validate(value);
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

	// the text with only the characters the validation lets through
	public string Validate(string val)
	{
		if (validation == Validation.None) return val;
		StringBuilder sb = new StringBuilder(val.Length);
		foreach (char c in val)
		{
			char ch = Validate(sb.ToString(), sb.Length, c);
			if (ch != 0) sb.Append(ch);
		}
		return sb.ToString();
	}

	// the character as typed at pos after text, changed to fit, or 0 when it doesn't fit
	protected char Validate(string text, int pos, char ch)
	{
		bool letter = (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z');
		bool digit = ch >= '0' && ch <= '9';
		char last = pos > 0 ? text[pos - 1] : ' ';
		switch (validation)
		{
			case Validation.Integer:
				return digit || (ch == '-' && pos == 0) ? ch : (char)0;
			case Validation.Float:
				return digit || (ch == '-' && pos == 0) || (ch == '.' && !text.Contains(".")) ? ch : (char)0;
			case Validation.Alphanumeric:
				return letter || digit ? ch : (char)0;
			case Validation.Username:
				return letter || digit ? char.ToLowerInvariant(ch) : (char)0;
			case Validation.Name:
				if (letter) return last == ' ' || last == '\'' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
				return (ch == ' ' || ch == '\'') && pos > 0 && char.IsLetter(last) ? ch : (char)0;
			case Validation.Filename:
				return "/\\:*?\"<>|".IndexOf(ch) < 0 && !char.IsControl(ch) ? ch : (char)0;
		}
		return ch;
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
