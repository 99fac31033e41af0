// Stand-in for Photon PUN 1.x: Room, held by the in-process server of the Photon stand-in.
using System.Linq;
using ExitGames.Client.Photon;

public class Room : RoomInfo
{
	public string[] propertiesListedInLobby = new string[0];
	public TypedLobby lobby;

	public Room(string name, RoomOptions options, TypedLobby lobby = null)
	{
		this.name = name;
		this.lobby = lobby ?? TypedLobby.Default;
		if (options == null)
		{
			return;
		}
		open = options.isOpen;
		visible = options.isVisible;
		maxPlayers = options.maxPlayers;
		propertiesListedInLobby = options.customRoomPropertiesForLobby ?? propertiesListedInLobby;
		if (options.customRoomProperties != null)
		{
			SetCustomProperties(options.customRoomProperties);
		}
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		foreach (var kv in propertiesToSet.ToList())
		{
			if (kv.Value == null)
			{
				props.Remove(kv.Key);
			}
			else
			{
				props[kv.Key] = kv.Value;
			}
		}
		if (PhotonNetwork.room == this)
		{
			PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
		}
	}
}
