using UnityEngine;

public class PlatformWeapon : MonoBehaviour
{
	public static PlatformWeapon instance;

	// the shop preview is put under it
	public GameObject child;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Cleared so instance never refers to a destroyed platform.
	/// </summary>
	void OnDestroy()
	{
		instance = null;
	}
}
