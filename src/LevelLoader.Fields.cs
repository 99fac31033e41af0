public partial class LevelLoader
{
	/// <summary>
	/// UISlider clamps any value set here into 0..1.
	/// </summary>
	public UISlider progressLoading;
	/// <summary>
	/// A separate flag from IndicatorLoading.isLoading; setting one leaves the other unchanged.
	/// </summary>
	public static bool isLoading;
}
