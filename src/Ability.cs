/*
 * Applies one weapon hit. Direct strikes use the melee option, and the value is drawn from the
 * first ability config, scaled by upgrade and charge level, then used to heal or damage the
 * target.
 */
using UnityEngine;

// the effect of a weapon's hit: damage, or healing when isRegeneration, from the weapon's option config
public class Ability : MonoBehaviour
{
	public bool isRegeneration;

	public void ApplyAbility(GameObject target, int ownerViewId, int chargeLevel)
	{
		if (target == null)
		{
			return;
		}

		DamageReciver damageReciver = target.GetComponent<DamageReciver>();
		Weapon weapon = GetComponent<Weapon>();
		if (damageReciver == null || weapon == null)
		{
			return;
		}

		BaseWeaponOption option = weapon.baseWeaponOption;
		if (weapon.howUse == HowUseWeapon.DirectStrike && weapon.melleWeaponOption != null)
		{
			option = weapon.melleWeaponOption.baseWeaponOption;
		}

		ConfigAbility config = option.arrConfigAbility[0];
		// For example, a draw of 15 at upgrade level 2 gives 15 × 1.1² = 18.15, which rounds to 18
		// before the charge scaling.
		float value = Random.Range(config.minValue, config.maxValue) * AbilityModification.GetValueKf(config, weapon.upgradeLevel, 0);
		int amount = GameUnitInfo.CalcLevelParams(Mathf.RoundToInt(value), chargeLevel);

		if (isRegeneration)
		{
			damageReciver.Heal(amount, ownerViewId);
		}
		else
		{
			damageReciver.ApplyDamage(amount, ownerViewId);
		}
	}
}
