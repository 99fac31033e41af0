// Stand-in for Photon PUN 1.x: TypedLobby (a lobby's name and kind).
public class TypedLobby
{
	public string name = string.Empty;
	public LobbyType type;
	public static readonly TypedLobby Default = new TypedLobby();

	public TypedLobby()
	{
	}

	public TypedLobby(string name, LobbyType type)
	{
		this.name = name;
		this.type = type;
	}

	public bool Same(TypedLobby other)
	{
		other = other ?? Default;
		return name == other.name && type == other.type;
	}
}
