using UnityEngine;

public partial class PlayerMainLevelWidget : MonoBehaviour 
{
	void OnEnable()
	{
		fillSprite.fillAmount = GameUnitExp.GetProgressToNextLevel(Settings.currentExp, ExpTableType.Player);
		
		int level = GameUnitExp.GetLevelByExp(Settings.currentExp, ExpTableType.Player);
		labelLevel.text = "LEVEL " + level.ToString();
		labelExp.text = (Settings.currentExp - GameUnitExp.GetExpForLevel(level, ExpTableType.Player)).ToString() + "/" +
						(GameUnitExp.GetExpForLevel(level + 1, ExpTableType.Player) - GameUnitExp.GetExpForLevel(level, ExpTableType.Player)).ToString();
		labelName.text = Settings.playerName;
	}
}
