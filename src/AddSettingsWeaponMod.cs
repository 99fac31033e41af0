using System;

// one weapon of a MON: the prefab, the created weapon and its weight in the random choice of attacks
[Serializable]
public class AddSettingsWeaponMod
{
	public Weapon weaponPref;
	public Weapon weapon;
	public int applyProbability = 1;
}
