using UnityEngine;

public partial class PlayerLevelWidget : MonoBehaviour 
{
	void OnEnable()
	{
		fillSprite.fillAmount = GameUnitExp.GetProgressToNextLevel(Settings.currentExp, ExpTableType.Player);
		labelLevel.text = "LEVEL " + GameUnitExp.GetLevelByExp(Settings.currentExp, ExpTableType.Player).ToString();
	}
}
