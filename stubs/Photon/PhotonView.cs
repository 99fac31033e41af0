// Stand-in for Photon PUN 1.x: PhotonView (view ids, owner, RPC run locally, OnPhotonSerializeView ticks).
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	public int ownerId;
	public int instantiationId;
	public object[] instantiationData;
	public Component observed;
	public PhotonStream lastStream;
	int viewIdField;

	public int viewID
	{
		get { return viewIdField; }
		set
		{
			PhotonNetwork.Unregister(this);
			Prepare(value, instantiationId, instantiationData);
			PhotonNetwork.Register(this);
		}
	}

	// scene views (owner 0) and the local player's; a view given another owner stands for a remote client's
	public bool isMine
	{
		get { return ownerId == 0 || ownerId == PhotonNetwork.player.ID; }
	}

	public PhotonPlayer owner
	{
		get { return PhotonPlayer.Find(ownerId); }
	}

	internal void Prepare(int id, int instId, object[] data)
	{
		viewIdField = id;
		ownerId = id / PhotonNetwork.MAX_VIEW_IDS;
		instantiationId = instId;
		instantiationData = data;
	}

	void Awake()
	{
		PhotonNetwork.Register(this);
	}

	void OnDestroy()
	{
		PhotonNetwork.Unregister(this);
	}

	public static PhotonView Find(int viewID)
	{
		return PhotonNetwork.FindView(viewID);
	}


	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		// Nothing is sent: only this client's copy runs, where PUN would also reach other clients.
		if (target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && (target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient))
		{
			Execute(methodName, parameters);
		}
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		// A remote player gets nothing; PUN would send it the RPC.
		if (targetPlayer != null && targetPlayer.isLocal)
		{
			Execute(methodName, parameters);
		}
	}

	// Runs the [RPC] method of that name and these arguments on every script of this object, as a received RPC.
	void Execute(string methodName, object[] args)
	{
		if (!PhotonNetwork.offlineMode && !PhotonNetwork.inRoom)
		{
			Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped: " + methodName);
			return;
		}
		args = args ?? new object[0];
		object[] withInfo = new object[args.Length + 1];
		args.CopyTo(withInfo, 0);
		withInfo[args.Length] = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
		bool found = false;
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			object[] use = null;
			MethodInfo m = PhotonNetwork.FindMethod(mb.GetType(), x => x.Name == methodName && x.IsDefined(typeof(RPC), true) && (use = Fits(x, args) ? args : Fits(x, withInfo) ? withInfo : null) != null);
			if (m == null)
			{
				continue;
			}
			found = true;
			PhotonNetwork.Invoke(m, mb, use);
		}
		if (!found)
		{
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [RPC] attribute that takes " + args.Length + " argument(s).");
		}
	}

	static bool Fits(MethodInfo m, object[] args)
	{
		ParameterInfo[] ps = m.GetParameters();
		if (ps.Length != args.Length)
		{
			return false;
		}
		for (int i = 0; i < ps.Length; i++)
		{
			if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
			{
				return false;
			}
		}
		return true;
	}

	// One send tick: the observed script writes its state (kept in lastStream; no remote client reads it).
	internal void Serialize()
	{
		if (observed == null || !gameObject.activeInHierarchy)
		{
			return;
		}
		MethodInfo m = PhotonNetwork.FindMethod(observed.GetType(), x => x.Name == "OnPhotonSerializeView");
		if (m != null)
		{
			lastStream = new PhotonStream(true, null);
			PhotonNetwork.Invoke(m, observed, new object[] { lastStream, new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this) });
		}
	}
}
