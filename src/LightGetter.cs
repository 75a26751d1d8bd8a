/*
 * Returns the Light on this singleton's object, fetched once and cached. It logs a warning and
 * returns null if there is none.
 */
using UnityEngine;

public class LightGetter : SingletonMonoBehaviour<LightGetter> {

	Light _light;
	
	public Light GetLight () {
		if (_light == null) {
			_light = GetComponent<Light>();
            if (_light == null) {
                Debug.LogWarning("LightGetter: No light available");
            }
		}
		return _light;
	}

}
