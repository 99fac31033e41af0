public partial class ScrollEvents
{
	/// <summary>
	/// Starts as two empty slots until buttons are assigned.
	/// </summary>
	public UIButton[] Buttons = new UIButton[2];
	/// <summary>
	/// Typed as a general UIWidget, so any widget kind fits here.
	/// </summary>
	public UIWidget OuterSprite;
}
