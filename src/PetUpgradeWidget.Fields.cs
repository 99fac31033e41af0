public partial class PetUpgradeWidget
{
	/// <summary>
	/// Labels for the pet's name, type, health, damage and mobility.
	/// </summary>
	public UILabel labelPetName, labelType, labelHealth, labelDamage, labelMobility;
}
