/// <summary>
/// Named tutorial step numbers: 3 for clicking and 8 for entering a new melee weapon.
/// </summary>
public static class TutorialStates
{
	public const int CLICK_NEW_WEAPON_MELEE_STATE = 3;
	public const int ENTER_NEW_WEAPON_MELEE_STATE = 8;
}
