/*
 * Animates a button's scale and local position. Activate shows the button and runs an elastic
 * grow-in after a delay. A finger press eases it to growScale and pressedOffset, and a release or
 * cancel eases it back to rest. Awake captures the rest position that every animation returns to,
 * so the transform must be at rest then. Each new animation first stops all coroutines, so only
 * one of BounceIn and PushDown drives the transform at a time. Press and release also play the
 * named sounds when the names are non-empty.
 */
using UnityEngine;
using System.Collections;

public class AnimatedButton : NorreTo.Button {

    public float bounceInDelay;

	public Transform trans;
	public Vector3 bounceInStartOffset;
	public float originalScale = 1f;
	public float growScale = 1.2f;
	
	public bool 	usePositionOffsetForPush = true;
	public Vector3 	pressedOffset;
	/// <summary>
	/// Rest position, captured once in Awake. Both animations return to it, and pressedOffset is
	/// added to it while pressed.
	/// </summary>
	Vector3 originalLocalPosition;

    public string buttonDownSound = "buttonDown";
    public string buttonUpSound = "buttonUp";

    protected virtual void Awake () {
       	if (trans == null) {
			trans = transform;
		}
		originalLocalPosition = trans.localPosition;
    }

    /// <summary>
    /// extraDelay adds to bounceInDelay, so 0.2 + 0.3 holds the button at zero scale for 0.5 s
    /// before it grows. Stopping coroutines first keeps an earlier press or bounce from fighting
    /// over the transform.
    /// </summary>
    public void Activate (float extraDelay = 0f) {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(BounceIn(bounceInDelay + extraDelay));
    }
    
    /// <summary>
    /// Unity stops coroutines when an object is deactivated, which can leave the transform
    /// mid-animation, so it is reset to rest on every enable.
    /// </summary>
    void OnEnable () {
		SetOriginalScale ();
	}

	public void SetOriginalScale () {
		trans.localScale = originalScale * Vector3.one;
		if (usePositionOffsetForPush) {
			trans.localPosition = originalLocalPosition;
		}
	}

	IEnumerator BounceIn (float delay) {
        float duration = 1f;
		// The timer starts negative so the first `delay` seconds hold zero scale. With delay 0.5
		// it counts from -0.5 up to 0, and only then does one second of easing begin.
		float timer = -delay;
		float startScale = 0f;
		float scale = startScale;
		float targetScale = originalScale;
		
		while (timer < duration) {
			// Unscaled time keeps the animation running while the game's time scale is slowed.
			timer += Time.unscaledDeltaTime;
			if (timer >= 0) {
				scale = Ease.ElasticEaseOut (timer, startScale, targetScale, duration);
				if (usePositionOffsetForPush) {
					// Each axis follows the same elastic curve as the scale, between rest plus
					// bounceInStartOffset and the rest position.
					trans.localPosition = new Vector3 (Ease.ElasticEaseOut (timer, originalLocalPosition.x + bounceInStartOffset.x, originalLocalPosition.x, duration),
															Ease.ElasticEaseOut (timer, originalLocalPosition.y + bounceInStartOffset.y, originalLocalPosition.y, duration),
															Ease.ElasticEaseOut (timer, originalLocalPosition.z + bounceInStartOffset.z, originalLocalPosition.z, duration));
				}
			} else {
				scale = startScale;
			}
			trans.localScale = scale * Vector3.one;
			yield return new WaitForEndOfFrame ();
		}
		// The final scale is set exactly to originalScale.
		trans.localScale = targetScale * Vector3.one;
	}

    /// <summary>
    /// A press eases the button over 0.05 s to originalScale * growScale (1.2 by default) and to
    /// rest plus pressedOffset.
    /// </summary>
    public override void FingerDown (Vector2 screenPosition, Vector3 worldPosition) {
    	base.FingerDown (screenPosition, worldPosition);
    	StopAllCoroutines ();
    		StartCoroutine (PushDown (originalScale * growScale, pressedOffset));
    		if (!string.IsNullOrEmpty (buttonDownSound)) {
                SingletonMonoBehaviour<AudioHub>.instance.Play (buttonDownSound, 0f);
            }
    }

    public override void FingerUp () {
    	base.FingerUp ();
    	if (!string.IsNullOrEmpty (buttonUpSound)) {
            SingletonMonoBehaviour<AudioHub>.instance.Play (buttonUpSound, 0f);
        }
    }
    
    public override void ForceFingerUpOnButton() {
    	base.ForceFingerUpOnButton();
    	if (!string.IsNullOrEmpty (buttonUpSound)) {
            SingletonMonoBehaviour<AudioHub>.instance.Play (buttonUpSound, 0f);
        }
    }

    /// <summary>
    /// Cancelling first eases the button back to rest before the base class handles the release.
    /// </summary>
    protected override void FingerUpOnButton () {
    	FingerCancel ();
    	base.FingerUpOnButton ();
    }
    
	public override void FingerCancel () {
		base.FingerCancel ();
		StopAllCoroutines ();
        // StartCoroutine cannot run on an inactive object, so the ease back is skipped while
        // hidden. OnEnable restores the rest pose later.
        if (gameObject.activeInHierarchy) {
            StartCoroutine (PushDown(originalScale, Vector3.zero));
        }
	}
	
	IEnumerator PushDown (float targetScale, Vector3 targetOffset) {
		float duration = 0.05f;
		float timer = 0f;
		// Starting from the current values lets a release during the press animation ease back
		// without a jump. Only the x scale is read, which assumes a uniform scale.
		float startScale = trans.localScale.x;
		Vector3 startLocalPosition = trans.localPosition;
		while (timer < duration) {
			timer += Time.unscaledDeltaTime;
			// timer / duration can pass 1 on the last frame. Lerp clamps t, and the lines after
			// the loop snap to the exact target.
			float scale = Mathf.Lerp (startScale, targetScale, timer / duration);
			trans.localScale = scale * Vector3.one;
			if (usePositionOffsetForPush) {
				trans.localPosition = Vector3.Lerp (startLocalPosition, originalLocalPosition + targetOffset, timer / duration);
			}
			yield return new WaitForEndOfFrame ();
		}
		trans.localScale = targetScale * Vector3.one;
		
		if (usePositionOffsetForPush) {
			trans.localPosition = originalLocalPosition + targetOffset;
		}
	}

}
