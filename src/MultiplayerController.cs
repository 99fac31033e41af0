/*
 * Manages the Photon connection for the game: going online or offline, joining the SQL lobby,
 * matchmaking into a room and loading the match scene. Only one controller survives scene changes,
 * and a duplicate gives the kept one its disconnect window before it is destroyed. Control flows
 * through the Photon callbacks: connect, then master, then lobby, then a random join filtered by
 * level bracket, room age and location. If that join fails, a room is created carrying the same
 * filter properties, and joining any room loads the level at once. Static flags expose matchmaking
 * and countdown state to other scripts.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;

public sealed class MultiplayerController : MonoBehaviour
{
    public const byte MAX_PLAYERS_PER_ROOM = 4;
    public PhotonLogLevel logLevel;
    /// <summary>
    /// Set after an offline leave, so Update shows the scene window once LevelLoader stops loading.
    /// </summary>
    bool loadingLevelInProgress;

    /// <summary>
    /// When true, leaving a room rejoins the lobby and matchmakes again for the current location
    /// instead of returning to scene 1.
    /// </summary>
    public bool dontLeftRoom;

    /// <summary>
    /// Seconds left at or below which the countdown reports deductingTime.
    /// </summary>
    const float minTimeToLoad = 3;
    int MaxCountUnitsOnLevel;
    int minAllPlayersForLoad;

    public static bool IsLoadMarker;

    public DisconnectWindow disconnectWindow;

    public static MultiplayerController instance = null;

    /// <summary>
    /// False in offline mode even if a connection exists.
    /// </summary>
    public static bool connectedThenReady
    {
        get
        {
            return !PhotonNetwork.offlineMode && PhotonNetwork.connectionState == ConnectionState.Connected;
        }
    }

    public static bool randomRoomStarted;
    public static bool roomListUpdated;
    public static bool canLeftRoom;
    public static bool deductingTime;
    public static bool waitStartEvent;
    /// <summary>
    /// An SQL lobby is needed for the C0/C1/C2 filter string built in RandomRoom.
    /// </summary>
    public static TypedLobby mainLobby = new TypedLobby("PixelMonArenaLobby", LobbyType.SqlLobby);

    public static float loadingTime;
    float maxLoadingTime = 20f;
    bool levelLoaded = true;

    void Awake()
    {
        loadingTime = maxLoadingTime;

        // The first instance is kept across scenes.
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else
        {
            instance.disconnectWindow = disconnectWindow; // the kept controller takes this menu's window
            Destroy(gameObject);
        }

        PhotonNetwork.logLevel = logLevel;

        GameUnitExp.Init();
    }

    public void Connect()
    {
        PhotonNetwork.offlineMode = false;

        // Any state other than Disconnected, including an attempt still connecting, shows the
        // server-unavailable message.
        if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            InternetConnectingProblem();
            return;
        }

        PhotonNetwork.automaticallySyncScene = true;
        // Objects created by a player stay in the room after that player leaves.
        PhotonNetwork.autoCleanUpPlayerObjects = false;
        // An exception here is swallowed, so connection failures are handled only through the
        // Photon callbacks such as OnFailedToConnectToPhoton.
        try
        {
            PhotonNetwork.ConnectUsingSettings(Settings.appVersion);
        }
        catch
        {
        }
    }

    public void ConnectOffline()
    {
        PhotonNetwork.offlineMode = true;

        WindowManager.instance.ShowWindow(typeof(ChangeSceneWindow), true);
        loadingLevelInProgress = false;
    }

    public void OfflineLeaveRoom()
    {
        LevelLoader.LoadLevel(1, false);
        loadingLevelInProgress = true;
    }

    #region Photon
    void InternetConnectingProblem()
    {
        disconnectWindow.Init("Server unavailable", "Check your internet connection");
    }

    public void Disconnect()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        PhotonNetwork.Disconnect();
    }

    void OnConnectedToPhoton()
    {
        PhotonNetwork.playerName = PlayerPrefs.GetString("PlayerName");
    }
    
    void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby(mainLobby);
    }

    void OnJoinedLobby()
    {
        // Scene 1 is the main menu. A lobby reached from elsewhere rematches when dontLeftRoom is
        // set, and otherwise disconnects and returns to the menu.
        if (Application.loadedLevel == 1)
        {
            if (StartGameWindow.control != null)
            {
                StartGameWindow.control.Hide();
            }

            WindowManager.instance.ShowWindow(typeof(ChangeSceneWindow), true);
        }
        else if (dontLeftRoom)
        {
            RandomRoom(ChangeSceneWindow.currentLocation);
            dontLeftRoom = false;
        }
        else
        {
            Debug.LogWarning("We have joined lobby not from main menu");
            PhotonNetwork.Disconnect();
            LevelLoader.LoadLevel(1, false);
        }
    }

    void OnPhotonCreateRoomFailed()
	{
        Debug.Log("OnPhotonCreateRoomFailed");
        WindowManager.instance.ShowWindow(typeof(MessageBox), new WindowShowParams(false, "Room exists"));
        dontLeftRoom = false;

        if (RoomCreateWindow.instance != null)
        {
            RoomCreateWindow.instance.createButton.isEnabled = true;
        }
    }

    void OnPhotonJoinRoomFailed()
    {
        Debug.Log("OnPhotonJoinRoomFailed");
        
        WindowManager.instance.ShowWindow(typeof(ChangeSceneWindow), null);
    }

    void OnPhotonRandomJoinFailed()
    {
        Debug.Log("OnPhotonRandomJoinFailed");

        // Only properties listed here are visible to the lobby SQL filter used by RandomRoom.
        string[] lobbyProperties = new string[] { "password", "C0", "C1", "C2" };
        ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
        roomProperties.Add("password", string.Empty);
        int l = GameUnitExp.GetLevelByExp(Settings.PlayerExp, ExpTableType.Player);

        int lvl;

        if (l == 0)
        {
            lvl = 0;
        }
        else
        {
            // Groups levels by threes, for example level 3 gives bracket 0, level 4 gives 1 and
            // level 7 gives 2.
            lvl = (l - 1) / 3;
        }
        
        roomProperties.Add("C0", lvl); /* by level */ 
        // Creation time lets RandomRoom skip rooms made more than 120 seconds earlier.
        roomProperties.Add("C1", PhotonNetwork.time); /* what time */
        roomProperties.Add("C2", ChangeSceneWindow.currentLocation); /* Location ID */

        RoomOptions roomOps = new RoomOptions() { isVisible = true, isOpen = true, maxPlayers = MAX_PLAYERS_PER_ROOM, customRoomProperties = roomProperties, customRoomPropertiesForLobby = lobbyProperties };

        // A null name lets the server assign one.
        PhotonNetwork.CreateRoom(null, roomOps, MultiplayerController.mainLobby);

    }

    void OnCreatedRoom()
    {
        Debug.Log("OnCreatedRoom");

    }




    /// <summary>
    /// Entering room in RandomRoom
    /// </summary>
    void OnJoinedRoom()
    {
        MaxCountUnitsOnLevel = PhotonNetwork.room.maxPlayers;
        // A four-player room needs 3 players before the countdown runs, and smaller rooms need 2.
        if (MaxCountUnitsOnLevel > 3)
        {
            minAllPlayersForLoad = 3;
        }
        else
        {
            minAllPlayersForLoad = 2;
        }

        // Setting this to true keeps the Update countdown idle, because the level is loaded
        // immediately below.
        levelLoaded = true;

        LoadGameLevel();
    }


    /// <summary>
    /// Room join entry.
    /// </summary>
    public void RandomRoom(int locationID)
    {
        int lvl;

        int l = GameUnitExp.GetLevelByExp(Settings.PlayerExp, ExpTableType.Player);

        if (l == 0)
        {
            lvl = 0;
        }
        else
        {
            lvl = (l - 1) / 3;
        }

        string C0str = "C0==" + lvl;

        // For example, a time of 1000.5, level 5 (bracket 1) and location 2 give "C0==1 AND
        // C1>=880.5 AND C2==2". The invariant culture keeps the decimal point a dot for the SQL
        // filter.
        double timestamp = PhotonNetwork.time - 120d;
        string C1str = "C1>=" + timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture);

        string C2str = "C2==" + locationID;
        
        string r = C0str + " AND " + C1str;
        r = r + " AND " + C2str;

        // If no room matches, OnPhotonRandomJoinFailed creates one with matching properties.
        PhotonNetwork.JoinRandomRoom(null, MAX_PLAYERS_PER_ROOM, MatchmakingMode.FillRoom, mainLobby, r);
    }
    #endregion

    void Update()
    {
        // The window manager may not exist yet during a scene change, so the flag stays set until
        // it does.
        if (loadingLevelInProgress && !LevelLoader.isLoading)
        {
            if (WindowManager.instance != null)
            {
                WindowManager.instance.ShowWindow(typeof(ChangeSceneWindow), true);
                loadingLevelInProgress = false;
            }
        }

        //Count down and connecting new player
        if (levelLoaded)
        {
            return;
        }

        // Dropping below the minimum resets the timer to the full 20 seconds and clears both
        // flags.
        if (PhotonNetwork.playerList.Length < minAllPlayersForLoad)
        {
            loadingTime = maxLoadingTime;
            deductingTime = false;
            waitStartEvent = false;
            return;
        }

        loadingTime -= Time.deltaTime;

		waitStartEvent = true;

		if (loadingTime > minTimeToLoad)
		{
			deductingTime = false;
			// Once the room is full, the wait is cut to 6 seconds. For example, at 15 seconds left
			// a fourth player joins, the timer jumps to 6, deductingTime turns on at 3, and the
			// level loads at 0.
			if (PhotonNetwork.playerList.Length == MaxCountUnitsOnLevel && loadingTime > 6)
            {
                loadingTime = 6;
            }
		}
		else
		{
			deductingTime = true;
			if (loadingTime <= 0)
			{
				LoadGameLevel();
				// Prevents a second load on the next frame.
				levelLoaded = true;
			}
		}
	}

	void LoadGameLevel()
	{
		// Incoming network messages are held back while the scene loads, and OnLevelWasLoaded
		// turns the queue back on.
		PhotonNetwork.isMessageQueueRunning = false;
		
		Debug.Log ("OnJoinedRoom. Loading level...");

		//Load Location ID
        int currentLocation = PlayerPrefs.GetInt("levelId");

        LevelLoader.LoadLevel(ChangeSceneWindow.currentLocation, true);
    }


    void OnLevelWasLoaded(int levelId)
    {
        // Only the scene that LevelLoader requested resumes messages and restores normal time
        // scale.
        if (levelId == LevelLoader.LoadedLevel)
        {
            Debug.Log("OnLevelWasLoaded: " + Application.loadedLevelName);
            IndicatorLoading.isLoading = false;

            PhotonNetwork.isMessageQueueRunning = true;

            Time.timeScale = 1;
        }
    }

    void OnDisconnectedFromPhoton()
    {
        // Stops any running countdown so it cannot load a match after the disconnect.
        levelLoaded = true;

        if (Application.loadedLevel != 1)
        {
            LevelLoader.LoadLevel(1, false);
        }
        else
        {
            WindowManager.instance.ShowWindow(typeof(StartGameWindow), new WindowShowParams(true, null));
        }
    }

    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.LogWarning("OnFailedToConnectToPhoton: " + cause);
        
        Debug.LogError("No Internet");
        InternetConnectingProblem();
    }

    void OnConnectionFail(DisconnectCause cause)
    {
        Debug.LogWarning("OnConnectionFail: " + cause);
    }

    void OnLeftRoom()
    {
        // A normal leave returns to the menu, while a rematch rejoins the lobby and OnJoinedLobby
        // continues from there.
        if (!dontLeftRoom)
        {
            levelLoaded = true;

            Debug.Log("OnLeftRoom");

            LevelLoader.LoadLevel(1, false);
        }
        else
        {
            PhotonNetwork.JoinLobby();
        }
    }

    void OnReceivedRoomListUpdate()
    {
        Debug.Log("OnReceivedRoomListUpdate");
        roomListUpdated = true;
        IndicatorLoading.isLoading = false;
    }

    void OnPhotonPlayerDisconnected()
    {
        // Any player joining or leaving sets this flag. Nothing shown here clears it.
        canLeftRoom = true;
    }

    void OnPhotonPlayerConnected()
    {
        canLeftRoom = true;
    }
}
