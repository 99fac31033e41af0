public partial class PetWidget
{
	/// <summary>
	/// The same pet stat labels as PetUpgradeWidget, plus a price label.
	/// </summary>
	public UILabel labelPetName, labelType, labelHealth, labelDamage, labelMobility, priceLabel;
}
