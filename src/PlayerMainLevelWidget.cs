/*
 * Each enable refreshes the player's progress bar, level, name and experience-within-level
 * readout.
 */
using UnityEngine;

public partial class PlayerMainLevelWidget : MonoBehaviour 
{
	void OnEnable()
	{
		fillSprite.fillAmount = GameUnitExp.GetProgressToNextLevel(Settings.PlayerExp, ExpTableType.Player);
		
		int level = GameUnitExp.GetLevelByExp(Settings.PlayerExp, ExpTableType.Player);
		labelLevel.text = "LEVEL " + level.ToString();
		// With level thresholds of 100 and 250 and 130 experience, this shows "30/150".
		labelExp.text = (Settings.PlayerExp - GameUnitExp.GetExpForLevel(level, ExpTableType.Player)).ToString() + "/" +
						(GameUnitExp.GetExpForLevel(level + 1, ExpTableType.Player) - GameUnitExp.GetExpForLevel(level, ExpTableType.Player)).ToString();
		labelName.text = Settings.playerName;
	}
}
