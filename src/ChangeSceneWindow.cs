/// <summary>
/// Arena picker: a button stores that arena's level index (3 or 4), then loads the level directly
/// when offline or asks MultiplayerController for a random room of that arena when online. Back
/// disconnects first when online, then shows the start window.
/// </summary>
public class ChangeSceneWindow : BaseWindow
{
	public static ChangeSceneWindow Instance;

	// level index of the chosen arena (room property C2 online)
	public static int currentLocation;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void OnBtnArena1Click()
	{
		StartLocation(3);
	}

	public void OnBtnArena2Click()
	{
		StartLocation(4);
	}

	void StartLocation(int level)
	{
		currentLocation = level;
		if (PhotonNetwork.offlineMode)
		{
			LevelLoader.LoadLevel(level);
		}
		else
		{
			MultiplayerController.instance.RandomRoom(level);
		}
	}

	public void OnBtnBackClick()
	{
		if (!PhotonNetwork.offlineMode)
		{
			MultiplayerController.instance.Disconnect();
		}

		WindowManager.instance.ShowWindow(typeof(StartGameWindow), new WindowShowParams(true));
	}
}
