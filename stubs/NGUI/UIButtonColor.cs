// Stand-in for NGUI: UIButtonColor, the base of UIButton that holds the button state.
public class UIButtonColor : UnityEngine.MonoBehaviour
{
	public enum State
	{
		Normal,
		Disabled
	}

	public State state;
}
