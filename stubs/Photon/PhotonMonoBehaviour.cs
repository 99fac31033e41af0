// Stand-in for Photon PUN 1.x: Photon.MonoBehaviour, a MonoBehaviour with its object's photonView.
namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}
}
