// Stand-in for NGUI: UILabel, a widget holding its text and alignment.
public class UILabel : UIWidget
{
	public string text = string.Empty;
	public NGUIText.Alignment alignment;
}
