using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoundEffectSlot{
	[SerializeField]
	public string id;
	[SerializeField]
	public SoundEffect soundEffect;
}

public class AudioHub : SingletonMonoBehaviour<AudioHub>{

	public SoundEffectSlot[] soundEffectSlots;
	Dictionary<string, SoundEffect> soundEffects;

	public bool warningIfNotExistant = true;

	void Start()
	{
		// Duplicate slot ids make Add throw, and the remaining slots are not registered.
		soundEffects = new Dictionary<string, SoundEffect>();

		foreach (var s in soundEffectSlots)
			soundEffects.Add(s.id, s.soundEffect);
	}

	/// <summary>
	/// Returns the SoundEffect if found in the slots, or null if not existing
	/// </summary>
	public SoundEffect GetSoundEffect(string id)
	{
		if (soundEffects.ContainsKey (id))
		{
			return soundEffects[id];
		}
		else
		{
			if (warningIfNotExistant)
				Debug.LogWarning("ID '" + id + "' does not exist in the AudioHub");

			return null;
		}
	}

	/// <summary>
	/// Plays the SoundEffect if known in the AudioHub slots
	/// </summary>
	public void Play(string id, float delay = 0)
	{
		if (soundEffects.ContainsKey (id))
		{
			soundEffects[id].Play(delay);
		}
		else
		{
			if (warningIfNotExistant)
				Debug.LogWarning("ID '" + id + "' does not exist in the AudioHub");
		}
	}

	public void Play(string id, Vector3 position3D, float delay = 0, float volumeScale = 1)
	{
		SoundEffect sound = GetSoundEffect(id);
		if (sound != null)
			SingletonOverScenes<AudioManager>.instance.Play3D( sound, position3D, delay, volumeScale );
	}

	/// <summary>
	/// Plays a oneshot clip using the Unity method PlayOneShot, which allows the AudioSource to continue 
	/// playing other clips at the same time.
	/// </summary>
	/// <param name="source">Source.</param>
	public void PlayOneShot(string id, AudioSource source){
		if (soundEffects.ContainsKey (id))
		{
			SingletonOverScenes<AudioManager>.instance.PlayWithSource(soundEffects[id], source, 0f, true);
		}
		else
		{
			if (warningIfNotExistant)
				Debug.LogWarning("ID '" + id + "' does not exist in the AudioHub");
		}
	}
}
