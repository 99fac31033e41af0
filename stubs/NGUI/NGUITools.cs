// Stand-in for NGUI: NGUITools (FindInParents, PlaySound).
using UnityEngine;

public static class NGUITools
{
	// The last clip PlaySound was given (no audio is played).
	public static AudioClip lastSound;

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (; trans != null; trans = trans.parent)
		{
			T comp = trans.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	public static void PlaySound(AudioClip clip)
	{
		lastSound = clip;
	}
}
