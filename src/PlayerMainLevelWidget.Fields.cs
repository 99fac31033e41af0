public partial class PlayerMainLevelWidget
{
	/// <summary>
	/// fillSprite's fillAmount starts at 1 until code sets it.
	/// </summary>
	public UISprite fillSprite;
	/// <summary>
	/// Labels for the level, the experience and the name.
	/// </summary>
	public UILabel labelLevel, labelExp, labelName;
}
