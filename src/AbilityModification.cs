using UnityEngine;

public class AbilityModification
{
	// factor of an ability's values at a weapon upgrade level (+ levels to preview), 10% a level
	public static float GetValueKf(ConfigAbility config, int upgradeLevel, int addLevel)
	{
		return Mathf.Pow(1.1f, upgradeLevel + addLevel);
	}
}
