/*
 * Pets window that is reachable through the static instance while it exists; it holds two camera
 * objects.
 */
using UnityEngine;

public class PetsWindow : BaseWindow
{
	public static PetsWindow instance;

	public GameObject camera1;
	public GameObject camera2;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}
}
