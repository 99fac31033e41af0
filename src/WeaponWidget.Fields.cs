public partial class WeaponWidget
{
	/// <summary>
	/// Weapon name and stat labels, without the price labels that WeaponUpgradeWidget adds.
	/// </summary>
	public UILabel weaponNameLabel, damageLabel, speedLabel, mobilityLabel, distanceLabel;
}
