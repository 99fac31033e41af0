/// <summary>
/// Shows the static level and the coin and crystal rewards, so these must be set before the window
/// is shown.
/// </summary>
public class LevelUpWindow : BaseWindow
{
	public static int coinsReward;
	public static int crystalsReward;
	public static int level;

	public UILabel levelLabel;
	public UILabel coinsLabel;
	public UILabel crystalsLabel;

	public override void OnShow(object showParams)
	{
		levelLabel.text = "LEVEL " + level;
		coinsLabel.text = "+" + coinsReward;
		crystalsLabel.text = "+" + crystalsReward;
	}
}
