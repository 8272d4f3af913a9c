// Stand-in for NGUI's NGUIText: only the text alignment a label is given.
public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}
}
