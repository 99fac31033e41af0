// Stand-in for the Unity engine (UnityEngine): the [RPC] mark on methods PhotonView.RPC may call.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Method)]
	public sealed class RPC : System.Attribute
	{
	}
}
