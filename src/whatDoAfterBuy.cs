/// <summary>
/// What to do after a purchase: buy a gun, or buy a new item with abilities.
/// </summary>
public enum whatDoAfterBuy
{
	buyGun,
	buyNewItemWithAbilities
}
