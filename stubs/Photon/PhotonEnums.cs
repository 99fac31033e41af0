// Stand-in for Photon PUN 1.x: the enums the game names (targets, states, lobby kinds, causes).
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public enum ConnectionState { Disconnected, Connecting, Connected }

public enum PhotonLogLevel { ErrorsOnly }

public enum LobbyType { Default, SqlLobby }

public enum MatchmakingMode { FillRoom }

public enum DisconnectCause { }
