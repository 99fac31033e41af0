public class RoomCreateWindow : BaseWindow
{
	public static RoomCreateWindow instance;

	public UIButton createButton;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	// joins a fitting room of the chosen arena, or creates one (MultiplayerController.OnPhotonRandomJoinFailed)
	public void OnBtnCreateClick()
	{
		createButton.isEnabled = false;
		MultiplayerController.instance.RandomRoom(ChangeSceneWindow.currentLocation);
	}
}
