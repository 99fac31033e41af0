// Stand-in for Photon PUN 1.x: the GameObject extension GetPhotonView().
public static class GameObjectExtensions
{
	public static PhotonView GetPhotonView(this UnityEngine.GameObject go)
	{
		return go.GetComponent<PhotonView>();
	}
}
