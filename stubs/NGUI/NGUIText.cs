// Stand-in for NGUI: NGUIText, only its Alignment enum.
public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center
	}
}
