// Stand-in for Photon PUN 1.x: the [RPC] mark on methods PhotonView.RPC may call.
[System.AttributeUsage(System.AttributeTargets.Method)]
public class RPCAttribute : System.Attribute
{
}
