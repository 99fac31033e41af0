// Stand-in for Photon PUN 1.x: RoomInfo (what a lobby lists of a room).
public class RoomInfo
{
	public string name;
	public int playerCount;
	public int maxPlayers;
	public bool open = true;
	public bool visible = true;
	protected ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();

	public ExitGames.Client.Photon.Hashtable customProperties
	{
		get { return props; }
	}
}
