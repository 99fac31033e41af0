/*
 * Shows the player's level and progress bar, refreshed on every enable.
 */
using UnityEngine;

public partial class PlayerLevelWidget : MonoBehaviour 
{
	void OnEnable()
	{
		fillSprite.fillAmount = GameUnitExp.GetProgressToNextLevel(Settings.PlayerExp, ExpTableType.Player);
		labelLevel.text = "LEVEL " + GameUnitExp.GetLevelByExp(Settings.PlayerExp, ExpTableType.Player).ToString();
	}
}
