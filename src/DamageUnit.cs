/// <summary>
/// One hit: its damage amount and the view id of the attacker.
/// </summary>
public class DamageUnit
{
	public int damage;
	public int attackerViewId;
}
