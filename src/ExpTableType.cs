/// <summary>
/// Which experience table applies: the player's or a pet's.
/// </summary>
public enum ExpTableType
{
	Player,
	Pet
}
