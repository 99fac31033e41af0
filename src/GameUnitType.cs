/// <summary>
/// Kind of game unit: Player, the default 0, or Pokemon.
/// </summary>
public enum GameUnitType
{
	Player,
	Pokemon
}
