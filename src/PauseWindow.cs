/// <summary>
/// Pause window: resume hides it and shows GameWindow; exit leaves the room, offline through
/// MultiplayerController, otherwise through PhotonNetwork.
/// </summary>
public class PauseWindow : BaseWindow
{
	public void OnBtnResumeClick()
	{
		Hide();
		WindowManager.instance.ShowWindow(typeof(GameWindow));
	}

	public void OnBtnExitClick()
	{
		if (PhotonNetwork.offlineMode)
		{
			MultiplayerController.instance.OfflineLeaveRoom();
		}
		else
		{
			PhotonNetwork.LeaveRoom();
		}
	}
}
