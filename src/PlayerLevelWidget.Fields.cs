public partial class PlayerLevelWidget
{
	/// <summary>
	/// fillSprite's fillAmount starts at 1 until code sets it.
	/// </summary>
	public UISprite fillSprite;
	/// <summary>
	/// Label that shows the level.
	/// </summary>
	public UILabel labelLevel;
}
