/*
 * Setters for a unit's status panel: health, armor and level sliders that take NGUI's 0 to 1
 * progress, plus an icon sprite and a name label.
 */
using UnityEngine;

public class StateBar : MonoBehaviour
{
	public UISlider healthBar;
	public UISlider armorBar;
	public UISlider levelBar;
	public UISprite icon;
	public UILabel nameLabel;

	public void SetHealthProgress(float progress)
	{
		healthBar.value = progress;
	}

	public void SetArmorProgress(float progress)
	{
		armorBar.value = progress;
	}

	public void SetLevelProgress(float progress)
	{
		levelBar.value = progress;
	}

	public void SetIcon(string spriteName)
	{
		icon.spriteName = spriteName;
	}

	public void SetName(string unitName)
	{
		nameLabel.text = unitName;
	}
}
