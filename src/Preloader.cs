/*
 * Loads scene 1 asynchronously and passes its progress to the loading UI each frame. The object
 * survives the scene change only to destroy itself once scene 1 has loaded.
 */
using System.Collections;
using UnityEngine;

public partial class Preloader : MonoBehaviour
{
	IEnumerator Start ()
	{
		DontDestroyOnLoad(gameObject);
	    IndicatorLoading.isLoading = true;

		var async = Application.LoadLevelAsync(1);

		while (!async.isDone)
		{
			UpdateUI(async.progress);
			yield return null;
		}
	}

	void OnLevelWasLoaded(int level)
	{
		if (level == 1)
		{
			Destroy(gameObject);
		}
	}

	void UpdateUI(float progress)
	{
		if (progressLoading != null)
		{
			progressLoading.value = progress;
		}
	}
}
