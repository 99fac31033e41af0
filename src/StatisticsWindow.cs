/// <summary>
/// Statistics window: each show re-initialises StatisticsPlayers, and exit leaves the room the same
/// way PauseWindow does.
/// </summary>
public class StatisticsWindow : BaseWindow
{
	public override void OnShow(object showParams)
	{
		StatisticsPlayers.instance.Init();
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
