// Stand-in for NGUI's UILabel: the text a user reads; its printed size is measured plainly, nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	static readonly Regex sMarkup = new Regex(
		@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bius]|/?sub|/?sup|/?c|url=[^\]]*|/url)\]");

	protected string mText = "";
	protected NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

	public int fontSize = 20;

	// Size of the printed text: half the font size per narrow character, the full size per wide one.
	public Vector2 mCalculatedSize = Vector2.zero;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			CalculateSize();
		}
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	void CalculateSize()
	{
		string plain = sMarkup.Replace(mText, "");
		string[] lines = plain.Split('\n');
		float widest = 0f;
		for (int i = 0; i < lines.Length; ++i)
		{
			float w = 0f;
			foreach (char ch in lines[i])
			{
				if (ch == '\r') continue;
				w += ch >= 0x2E80 ? fontSize : fontSize * 0.5f;
			}
			if (w > widest) widest = w;
		}
		// Unlike NGUI, which uses the font's glyph sizes: "Hi\nabc" at size 20 gives 30 by 40.
		mCalculatedSize = plain.Length == 0 ? Vector2.zero : new Vector2(widest, lines.Length * fontSize);
	}
}
