/*
 * Exposes the level's settings through a static instance and temporarily replaces the scene
 * ambient colour, restoring it on destruction.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	/* Информация об уровне, который загружается */

	public static LevelManager instance;
	public GameObject[] ResurrectPoints;
	public bool useCustomAmbientLight;
	public Color ambientLight;

	// для проверки жив ли мировой объект
	public float minimumY = -10.0f;

	Color oldAmbientLight;

	void Start()
	{
		// Assigned in Start, so code reading instance before this runs sees null or an earlier
		// object.
		instance = this;

		if (useCustomAmbientLight)
		{
			// Saved so OnDestroy can restore it.
			this.oldAmbientLight = RenderSettings.ambientLight;
			RenderSettings.ambientLight = this.ambientLight;
		}

		if (Settings.isEnableShadow)
		{
			LightmapSettings.lightProbes = null;
		}
	}

	void OnDestroy()
	{
		if (useCustomAmbientLight)
		{
			RenderSettings.ambientLight = this.oldAmbientLight;
		}
	}
}
