/// <summary>
/// How a projectile is shot: Standart, or ShootWithTracking.
/// </summary>
public enum TypeShootProjectile
{
	Standart,
	ShootWithTracking
}
