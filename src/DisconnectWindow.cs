/// <summary>
/// Fills its two labels, then shows itself through WindowManager without hiding the current top
/// window.
/// </summary>
public class DisconnectWindow : BaseWindow
{
	public UILabel titleLabel;
	public UILabel messageLabel;

	public void Init(string title, string message)
	{
		titleLabel.text = title;
		messageLabel.text = message;
		WindowManager.instance.ShowWindow(typeof(DisconnectWindow));
	}
}
