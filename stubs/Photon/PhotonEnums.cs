// Stand-in for Photon PUN 1.x: the enums the game names (targets, states, lobby kinds, causes).
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }

public enum LobbyType { Default, SqlLobby, AsyncRandomLobby }

public enum MatchmakingMode { FillRoom, SerialMatching, RandomMatching }

public enum DisconnectCause { ExceptionOnConnect, TimeoutDisconnect, DisconnectByServer, Exception }
