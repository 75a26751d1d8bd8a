/*
 * Plays the AudioHub sound soundId on collisions after the first two seconds of a level, at volume
 * min(impulse magnitude × forceScaling, 1), and stays silent for impulses below minForce; an
 * impulse of 1 gives volume 0.5.
 */
using UnityEngine;

public class SoundOnPhysicsImpact : MonoBehaviour {

	const float timeBeforeActive = 2;

	public string soundId = "physicsImpact";

	public float minForce = 0.25f;
	public float forceScaling = 0.5f;

	void Start () {
		
	}

	void OnCollisionEnter(Collision collision)
	{
		if (!enabled)
			return;

		if (Time.timeSinceLevelLoad <= timeBeforeActive)
			return;

		var force = collision.impulse.magnitude;

		if (force >= minForce)
		{
			SingletonOverScenes<AudioManager>.instance.Play(
				SingletonMonoBehaviour<AudioHub>.instance.GetSoundEffect(soundId),
				0f,
				Mathf.Min(force * forceScaling, 1f));
		}
	}
}
