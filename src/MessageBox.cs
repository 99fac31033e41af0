/// <summary>
/// showParams must be a WindowShowParams whose param is the string to show.
/// </summary>
public class MessageBox : BaseWindow
{
	public UILabel messageLabel;

	public override void OnShow(object showParams)
	{
		messageLabel.text = (string)((WindowShowParams)showParams).param;
	}
}
