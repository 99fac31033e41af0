// Stand-in for NGUI: UICamera, on the UI camera's object; gives the UI camera and dispatches a click (host-facing Click).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> list = new List<UICamera>();

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	public static Camera mainCamera
	{
		get
		{
			UICamera c = list.Find(x => x != null && x.enabled);
			return c != null ? c.GetComponent<Camera>() : null;
		}
	}

	public static Camera currentCamera
	{
		// Always mainCamera here; in NGUI, the camera handling the current event.
		get { return mainCamera; }
	}

	// Host-facing: a tap on the object, as NGUI sends it: "OnClick" to its scripts (a UIButton then runs its onClick handlers).
	// Nothing happens when the object is inactive or its button is not enabled (NGUI: the collider is off). Returns whether it was sent.
	public static bool Click(GameObject go)
	{
		UIButton b = go == null ? null : go.GetComponent<UIButton>();
		if (go == null || !go.activeInHierarchy || (b != null && !b.isEnabled))
		{
			return false;
		}
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
