/// <summary>
/// Which preview platform an object is: pet, player or weapon.
/// </summary>
public enum RotateObjectTypes
{
	PetPlatform,
	PlayerPlatform,
	WeaponPlatform
}
