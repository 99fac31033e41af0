/// <summary>
/// Shop item kinds; All comes after the six concrete kinds.
/// </summary>
public enum ShopItemTypes
{
	WeaponMelee,
	WeaponRange,
	WeaponPremium,
	Armor,
	Skin,
	Pet,
	All
}
