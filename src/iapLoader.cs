/*
 * Serves as a purchase loader that cancels touches when enabled and deactivates itself after 60
 * seconds if nothing hides it first.
 */
using UnityEngine;

public class iapLoader : MonoBehaviour {

    float timeoutTime;

    public void OnEnable() {
        // Time.time is scaled time, so the timeout also stretches when the time scale is lowered.
        timeoutTime = Time.time + 60;

        if (SingletonMonoBehaviour<TouchControls>.instance) {
            SingletonMonoBehaviour<TouchControls>.instance.CancelAllTouches(false);
        }
    }

    void Update() {
        if (Time.time > timeoutTime) {
            gameObject.SetActive(false);
            Debug.LogWarning("IAP loader timed out");
        }        
    }
}
