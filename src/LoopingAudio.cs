/*
 * Fades a looping AudioSource in and out; each fade replaces any running one and starts from the
 * current volume, so reversing mid-fade causes no jump.
 */
using UnityEngine;
using System.Collections;

public class LoopingAudio : MonoBehaviour {

	public AudioSource source;

	[Range(0, 1)]
	public float volume = 1;
	public float fadeInTime = 0.2f;
	public float fadeOutTime = 0.3f;

	void Start () {
		source.Stop();
		source.volume = 0f;
		source.loop = true;
	}

	public void FadeIn()
	{
		if (!source.isPlaying)
			source.Play();

		StopAllCoroutines();
		StartCoroutine(FadeRoutine(volume, fadeInTime));
	}

	public void FadeOut()
	{
		StopAllCoroutines();
		StartCoroutine(FadeRoutine(0f, fadeOutTime));
	}

	IEnumerator FadeRoutine(float fadeTo, float fadeLength)
	{
		float timer = 0f;

		float volStart = source.volume;

		while (timer < fadeLength)
		{
			timer += Time.deltaTime;

			// For example, fading from 0.5 to 0 over 0.3 s gives about 0.25 at 0.15 s.
			source.volume = Mathf.Lerp(volStart, fadeTo, timer / fadeLength);

			yield return null;
		}

		// A finished fade-out also stops playback, so FadeIn restarts the source.
		if (source.volume <= 0)
			source.Stop();
	}

	/// <summary>
	/// Set the volume to 0 and stops it
	/// </summary>
	public void Stop()
	{
		if (source.isPlaying)
		{
			source.Stop();
			source.volume = 0;
		}
	}
}
