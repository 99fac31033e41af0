public partial class WeaponUpgradeWidget
{
	/// <summary>
	/// Labels for the weapon's name and stats, plus a price label and a buy-or-upgrade label.
	/// </summary>
	public UILabel weaponNameLabel, damageLabel, speedLabel, mobilityLabel, distanceLabel, priceLabel, buyOrUpgradeLabel;
}
