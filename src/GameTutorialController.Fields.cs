public partial class GameTutorialController
{
	/// <summary>
	/// Arrow, red arrow and finger textures of the tutorial.
	/// </summary>
	public UITexture arrowUITexture, arrowRedUITexture, fingerUITexture;
	public UIWidget tutorialWidget;
	/// <summary>
	/// Label that shows the tutorial's message text.
	/// </summary>
	public UILabel tutorialMessageLabel;
}
