public partial class Preloader
{
	/// <summary>
	/// UISlider clamps any value set here into 0..1 and starts at 1.
	/// </summary>
	public UISlider progressLoading;
}
