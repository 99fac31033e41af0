/// <summary>
/// Global tutorial progress: current step and tutorial type, both 0 until set.
/// </summary>
public static class TutorialMenu
{
	public static int currentStepTutorial;
	public static int currentTypeTutorial;
}
