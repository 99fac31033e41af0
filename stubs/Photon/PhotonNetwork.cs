// Stand-in for Photon PUN 1.x: PhotonNetwork, with an in-process server (the rooms of this process; one client, no remote players).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;
	public static PhotonLogLevel logLevel;
	public static bool automaticallySyncScene;
	public static bool autoCleanUpPlayerObjects = true;
	public static bool isMessageQueueRunning = true;
	public static int sendRate = 20;
	public static TypedLobby lobby = TypedLobby.Default;
	// The rooms the in-process server holds (created by this process; a test may add some).
	public static readonly List<Room> rooms = new List<Room>();
	static PhotonPlayer localPlayer = new PhotonPlayer(true, 1, string.Empty);
	static Room currentRoom;
	static bool offline;
	static bool lobbyJoined;
	static ConnectionState state;
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static readonly HashSet<int> allocated = new HashSet<int>();
	static readonly List<Action> queue = new List<Action>();
	static int lastSubId;
	static float nextSend;
	static PhotonHandler handler;

	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline)
			{
				return;
			}
			if (value && state != ConnectionState.Disconnected)
			{
				Debug.LogError("Can't start OFFLINE mode while connected!");
				return;
			}
			offline = value;
			currentRoom = null;
			if (value)
			{
				Send("OnConnectedToMaster");
			}
		}
	}

	public static bool connected
	{
		get { return offline || state == ConnectionState.Connected; }
	}

	public static ConnectionState connectionState
	{
		get { return offline ? ConnectionState.Connected : state; }
	}

	public static bool insideLobby
	{
		get { return lobbyJoined; }
	}

	public static bool inRoom
	{
		get { return currentRoom != null; }
	}

	public static Room room
	{
		get { return currentRoom; }
	}

	public static PhotonPlayer player
	{
		get { return localPlayer; }
	}

	public static string playerName
	{
		get { return localPlayer.name; }
		set { localPlayer.name = value; }
	}

	public static bool isMasterClient
	{
		get { return offline || currentRoom != null; }
	}


	public static PhotonPlayer[] playerList
	{
		get { return currentRoom != null ? new PhotonPlayer[] { localPlayer } : new PhotonPlayer[0]; }
	}


	/// <summary>
	/// Local Time.time here; in PUN this is the Photon server's clock, shared by the clients in a
	/// room.
	/// </summary>
	public static double time
	{
		get { return Time.time; }
	}

	/// <summary>
	/// Never contacts a server or reads the server settings, and gameVersion is ignored; the
	/// connect callbacks arrive on a later handled frame.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != ConnectionState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
			return false;
		}
		offlineMode = false;
		state = ConnectionState.Connecting;
		Post(() =>
		{
			state = ConnectionState.Connected;
			Call("OnConnectedToPhoton", null);
			Call("OnConnectedToMaster", null);
		});
		return true;
	}

	public static void Disconnect()
	{
		if (!offline && state == ConnectionState.Disconnected)
		{
			return;
		}
		Leave();
		queue.Clear();
		offline = false;
		lobbyJoined = false;
		state = ConnectionState.Disconnected;
		Send("OnDisconnectedFromPhoton");
	}

	static bool OnMaster()
	{
		if (state == ConnectionState.Connected && currentRoom == null)
		{
			return true;
		}
		Debug.LogError("Operation failed: the client is not on the Master Server or not yet ready. Wait for OnJoinedLobby or OnConnectedToMaster.");
		return false;
	}

	public static bool JoinLobby(TypedLobby typedLobby = null)
	{
		if (offline || !OnMaster())
		{
			return false;
		}
		lobby = typedLobby ?? TypedLobby.Default;
		lobbyJoined = true;
		Send("OnJoinedLobby");
		if (lobby.type == LobbyType.Default)
		{
			Send("OnReceivedRoomListUpdate");
		}
		return true;
	}


	public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null)
	{
		if (offline)
		{
			Enter(new Room(roomName ?? "offline room", roomOptions), true);
			return true;
		}
		if (!OnMaster())
		{
			return false;
		}
		if (roomName != null && rooms.Any(r => r.name == roomName))
		{
			Send("OnPhotonCreateRoomFailed", Fail(32766, "A game with the specified id already exist."));
			return true;
		}
		Room room = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions, typedLobby ?? lobby);
		rooms.Add(room);
		Enter(room, true);
		return true;
	}


	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0, MatchmakingMode matchingType = MatchmakingMode.FillRoom, TypedLobby typedLobby = null, string sqlLobbyFilter = null)
	{
		if (offline)
		{
			Enter(new Room("offline room", null), false);
			return true;
		}
		if (!OnMaster())
		{
			return false;
		}
		TypedLobby l = typedLobby ?? lobby;
		// Expected properties are compared against all custom properties here; the Photon server
		// matches only properties listed for the lobby.
		Room room = rooms.FirstOrDefault(r => r.open && r.visible && HasSpace(r) && r.lobby.Same(l)
			&& (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers)
			&& (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(kv => Equals(r.customProperties[kv.Key], kv.Value)))
			&& (l.type != LobbyType.SqlLobby || Matches(r, sqlLobbyFilter)));
		if (room == null)
		{
			Send("OnPhotonRandomJoinFailed", Fail(32760, "No match found"));
		}
		else
		{
			Enter(room, false);
		}
		return true;
	}

	public static bool LeaveRoom()
	{
		if (currentRoom == null && !offline)
		{
			Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
			return false;
		}
		Leave();
		Send("OnLeftRoom");
		if (!offline)
		{
			Send("OnConnectedToMaster");
		}
		return true;
	}

	static bool HasSpace(Room r)
	{
		return r.maxPlayers == 0 || r.playerCount < r.maxPlayers;
	}

	static object[] Fail(short code, string message)
	{
		return new object[] { new object[] { code, message } };
	}

	static void Enter(Room r, bool created)
	{
		currentRoom = r;
		r.playerCount++;
		lobbyJoined = false;
		if (created)
		{
			Send("OnCreatedRoom");
		}
		Send("OnJoinedRoom");
	}

	static void Leave()
	{
		if (currentRoom != null && --currentRoom.playerCount <= 0)
		{
			rooms.Remove(currentRoom);
		}
		currentRoom = null;
	}

	// The SQL-like lobby filter: comparisons (=, ==, <>, !=, <, >, <=, >=) over the properties listed for the lobby, joined by AND / OR.
	static bool Matches(Room r, string sql)
	{
		if (string.IsNullOrEmpty(sql))
		{
			return true;
		}
		// Only the comparisons above, joined by AND and OR, are understood here, and parentheses
		// group nothing; the Photon server evaluates the filter as SQL, where parentheses group
		// conditions.
		return Regex.Split(sql, @"\s+OR\s+", RegexOptions.IgnoreCase).Any(part => Regex.Split(part, @"\s+AND\s+", RegexOptions.IgnoreCase).All(c =>
		{
			Match m = Regex.Match(c.Trim(), @"^\(?\s*(\w+)\s*(==|=|<>|!=|<=|>=|<|>)\s*'?(.*?)'?\s*\)?$");
			object v = m.Success && r.propertiesListedInLobby.Contains(m.Groups[1].Value) ? r.customProperties[m.Groups[1].Value] : null;
			if (v == null)
			{
				return false;
			}
			string s = m.Groups[3].Value;
			double a, b;
			NumberStyles ns = NumberStyles.Float;
			CultureInfo ci = CultureInfo.InvariantCulture;
			int cmp = !(v is string) && double.TryParse(Convert.ToString(v, ci), ns, ci, out a) && double.TryParse(s, ns, ci, out b) ? a.CompareTo(b) : string.CompareOrdinal(v.ToString(), s);
			switch (m.Groups[2].Value)
			{
				case "<>":
				case "!=": return cmp != 0;
				case "<": return cmp < 0;
				case ">": return cmp > 0;
				case "<=": return cmp <= 0;
				case ">=": return cmp >= 0;
				default: return cmp == 0;
			}
		}));
	}

	/// <summary>
	/// Creates the object only in this process: unlike PUN, nothing is sent to other clients or
	/// kept in the room's buffered instantiations, and group is ignored.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null)
	{
		if (!offline && currentRoom == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
			return null;
		}
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
			return null;
		}
		PhotonView[] pvs = prefab.GetComponentsInChildren<PhotonView>(true);
		int[] ids = pvs.Select(v => AllocateViewID()).ToArray();
		for (int i = 0; i < pvs.Length; i++)
		{
			pvs[i].Prepare(ids[i], ids[0], data);
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView v in pvs)
		{
			v.Prepare(0, 0, null);
		}
		PhotonView[] cvs = go.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < cvs.Length && i < ids.Length; i++)
		{
			cvs[i].instantiationId = ids[0];
			cvs[i].instantiationData = data;
			cvs[i].viewID = ids[i];
		}
		return go;
	}

	/// <summary>
	/// Destroys only locally; PUN also removes a network-instantiated object on every client.
	/// </summary>
	public static void Destroy(GameObject targetGo)
	{
		if (targetGo != null)
		{
			UnityEngine.Object.Destroy(targetGo);
		}
	}

	public static int AllocateViewID()
	{
		for (int i = 1; i < MAX_VIEW_IDS; i++)
		{
			int sub = (lastSubId + i) % MAX_VIEW_IDS;
			int id = localPlayer.ID * MAX_VIEW_IDS + sub;
			if (sub != 0 && FindView(id) == null && !allocated.Contains(id))
			{
				lastSubId = sub;
				allocated.Add(id);
				return id;
			}
		}
		throw new Exception("AllocateViewID() failed. User " + localPlayer.ID + " is out of subIds, as all viewIDs are used.");
	}

	internal static PhotonView FindView(int id)
	{
		PhotonView v;
		return views.TryGetValue(id, out v) && v != null ? v : null;
	}

	internal static void Register(PhotonView v)
	{
		if (v.viewID != 0)
		{
			views[v.viewID] = v;
		}
	}

	internal static void Unregister(PhotonView v)
	{
		PhotonView o;
		if (views.TryGetValue(v.viewID, out o) && ReferenceEquals(o, v))
		{
			views.Remove(v.viewID);
			allocated.Remove(v.viewID);
		}
	}

	internal static MethodInfo FindMethod(Type t, Func<MethodInfo, bool> ok)
	{
		for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (ok(m))
				{
					return m;
				}
			}
		}
		return null;
	}

	internal static void Invoke(MethodInfo m, object target, object[] args)
	{
		try
		{
			m.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}

	internal static void Send(string method, params object[] args)
	{
		Post(() => Call(method, args));
	}

	static void Post(Action a)
	{
		queue.Add(a);
		if (handler == null)
		{
			handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
		}
	}

	// A callback as PUN sends it: to every script in the scene that has a method of that name.
	static void Call(string method, object[] args)
	{
		args = args ?? new object[0];
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			MethodInfo m = mb == null ? null : FindMethod(mb.GetType(), x => x.Name == method);
			int n = m == null ? -1 : m.GetParameters().Length;
			if (n == 0 || n == args.Length)
			{
				Invoke(m, mb, n == 0 ? null : args);
			}
		}
	}

	// Each frame (PhotonMono's Update): deliver the waiting callbacks, and in a room run a send tick at sendRate.
	internal static void Tick()
	{
		for (int n = queue.Count; n > 0 && queue.Count > 0 && isMessageQueueRunning; n--)
		{
			Action a = queue[0];
			queue.RemoveAt(0);
			a();
		}
		// Views here are serialized at sendRate; PUN paces OnPhotonSerializeView by its separate
		// sendRateOnSerialize, ten per second by default.
		if (offline || currentRoom == null || Time.time < nextSend)
		{
			return;
		}
		nextSend = Time.time + 1f / Math.Max(1, sendRate);
		foreach (PhotonView v in views.Values.ToList())
		{
			if (v != null && v.isMine)
			{
				v.Serialize();
			}
		}
	}

	// Host-facing, for tests: disconnect, offline off, forget rooms, views, waiting callbacks and settings.
	public static void ResetAll()
	{
		offline = false;
		state = ConnectionState.Disconnected;
		currentRoom = null;
		lobbyJoined = false;
		lobby = TypedLobby.Default;
		rooms.Clear();
		views.Clear();
		allocated.Clear();
		queue.Clear();
		lastSubId = 0;
		nextSend = 0f;
		isMessageQueueRunning = true;
		sendRate = 20;
		automaticallySyncScene = false;
		autoCleanUpPlayerObjects = true;
		localPlayer = new PhotonPlayer(true, 1, string.Empty);
		if (handler != null)
		{
			UnityEngine.Object.Destroy(handler.gameObject);
		}
		handler = null;
	}
}
