public partial class WeaponSetButton
{
	/// <summary>
	/// The single text label of the weapon set button.
	/// </summary>
	public UILabel label;
}
