/*
 * Receives animation sound events, optionally plays the id through AudioHub, then notifies any
 * OnEventTriggered subscribers.
 */
using UnityEngine;

public class AnimationSoundEvents : MonoBehaviour {

	public System.Action<string> OnEventTriggered;

	public bool autoPlaySound = true;

	public void OnPlaySound(string id) {

		if (autoPlaySound)
			SingletonMonoBehaviour<AudioHub>.instance.Play(id);

		if (OnEventTriggered != null)
			OnEventTriggered( id );
	}
}
