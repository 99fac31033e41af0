// Stand-in for Photon PUN 1.x: PhotonPlayer (one client per process: only the local player exists).
public class PhotonPlayer
{
	public readonly int ID;
	public readonly bool isLocal;
	public string name;

	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		this.isLocal = isLocal;
		ID = actorID;
		this.name = name;
	}


	public static PhotonPlayer Find(int ID)
	{
		// Non-local IDs give null; PUN finds any player in the room.
		return PhotonNetwork.player.ID == ID ? PhotonNetwork.player : null;
	}

	public override string ToString()
	{
		return "#" + ID + " '" + name + "'";
	}
}
