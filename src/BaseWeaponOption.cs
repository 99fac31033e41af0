/*
 * Serializable holder of the ConfigAbility min/max ranges for one weapon option.
 */
using System;

[Serializable]
public class BaseWeaponOption
{
	public ConfigAbility[] arrConfigAbility;
}
