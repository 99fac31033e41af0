/*
 * The checked state is simply the check mark object's own active flag.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour
{
	public GameObject checkMark;

	public bool isChecked
	{
		get { return checkMark.activeSelf; }
		set { checkMark.SetActive(value); }
	}
}
