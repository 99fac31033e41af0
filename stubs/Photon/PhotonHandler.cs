// Stand-in for Photon PUN 1.x: the hidden "PhotonMono" object that delivers callbacks and serialize ticks each frame.
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		PhotonNetwork.Tick();
	}
}
