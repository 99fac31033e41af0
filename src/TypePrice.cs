/// <summary>
/// Currency of a price: Coins, the default 0, or Crystal.
/// </summary>
public enum TypePrice
{
	Coins,
	Crystal
}
