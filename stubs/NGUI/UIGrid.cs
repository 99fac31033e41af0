// Stand-in for NGUI: UIGrid, holding its cell size.
public class UIGrid : UnityEngine.MonoBehaviour
{
	public float cellWidth = 200f;
}
