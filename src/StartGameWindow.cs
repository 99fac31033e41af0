/// <summary>
/// Main menu: Offline and Online hand over to MultiplayerController, and Shop opens the shop
/// category window in place of this one.
/// </summary>
public class StartGameWindow : BaseWindow
{
	public static StartGameWindow control;

	void Awake()
	{
		control = this;
	}

	void OnDestroy()
	{
		control = null;
	}

	public void OnBtnOfflineClick()
	{
		MultiplayerController.instance.ConnectOffline();
	}

	public void OnBtnOnlineClick()
	{
		MultiplayerController.instance.Connect();
	}

	public void OnBtnShopClick()
	{
		WindowManager.instance.ShowWindow(typeof(WindowShopCategory), new WindowShowParams(true));
	}
}
