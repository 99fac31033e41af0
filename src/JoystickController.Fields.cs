public partial class JoystickController
{
	/// <summary>
	/// The joystick's outer and inner sprites.
	/// </summary>
	public UISprite OuterSprite, InnerSprite;
}
