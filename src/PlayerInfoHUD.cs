using UnityEngine;

// a unit's health bar, kept over its head while the unit lives
public class PlayerInfoHUD : MonoBehaviour
{
	public UISprite healthBar;
	public GameUnit gameUnit;

	void LateUpdate()
	{
		if (gameUnit == null || gameUnit.gameObject == null)
		{
			Destroy(gameObject);
			return;
		}

		GameUnitInfo info = gameUnit.gameUnitInfo;
		healthBar.fillAmount = info.HitPointsFraction;
		healthBar.enabled = info.HitPoints > 0 && info.isVisible && WorldHUD.PlaceOver(transform, gameUnit, 0.3f);
	}
}
