/*
 * Describes a sound as a set of clips, picked in order or at random, plus the delay, priority,
 * pitch and volume that AudioManager applies when playing it.
 */
using UnityEngine;

public class SoundEffect : ScriptableObject {

	public bool playInOrder;
	int currentOrder = 0;

	public bool randomPitch;

	[Header("Delay")]
	[Range(0.0f, 5.0f)]
	public float delay;

	public AudioClip[] audioClips = new AudioClip[1];

	[Header("High < - > Low")]
	[Tooltip("Set lower number to have this effect not being interrupted as much")]
	[Range(0, 256)]
	public int prio = 128;

	[Header("Pitch")]
	[Range(-3f, 3f)]
	public float pitch = 1.0f;
	[Range(-3f, 3f)]
	public float randomPitchMin = 0.9f;
	[Range(-3f, 3f)]
	public float randomPitchMax = 1.1f;

	[Header("Volume")]
	[Range(0f, 1f)]
	public float volume = 1.0f;

	public AudioClip GetClip(){
		if (playInOrder)
			return audioClips[currentOrder++ % audioClips.Length];
		
		return audioClips[Random.Range(0, audioClips.Length)];
	}

	public void Play(float delay = 0f)
	{
		SingletonOverScenes<AudioManager>.instance.Play(this, delay);
	}

	public float GetPitch(){
		if (randomPitch)
			return Random.Range(randomPitchMin, randomPitchMax);
		else
			return pitch;
	}
}
