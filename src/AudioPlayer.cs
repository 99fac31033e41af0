using UnityEngine;

// plays the named clip through the AudioSource of its object
public class AudioPlayer : MonoBehaviour
{
	public AudioClip[] clips = new AudioClip[0];

	public void Play(string clipName)
	{
		AudioSource audioSource = GetComponent<AudioSource>();
		foreach (AudioClip clip in clips)
		{
			if (clip != null && clip.name == clipName && audioSource != null)
			{
				audioSource.PlayOneShot(clip);
				return;
			}
		}
	}
}
