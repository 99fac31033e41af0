/*
 * Serializable wrapper around the BaseWeaponOption of a melee weapon.
 */
using System;

[Serializable]
public class MelleWeaponOption
{
	public BaseWeaponOption baseWeaponOption;
}
