/*
 * Puts a button into a locked state, shifted 5.53 left with its timer shown, or an unlocked state
 * at its rest position with the pulse animator running.
 */
using UnityEngine;

public class SideButton : MonoBehaviour
{
    private Vector3 initialPos;
    private Vector3 initialTimerScale;

    public GameObject timergroup;
    public TMPro.TextMeshPro timeText;
    public PulseAnimator pulseAnimator;

    bool hasInited;

    private void Awake()
    {
        // The rest position and timer scale are captured before any state change, so both states
        // are placed relative to them.
        initialPos = transform.localPosition;
        initialTimerScale = timergroup.transform.localScale;
    }

    public void SetLockedStatus(bool locked)
    {
        if (locked)
        {
            // Stops an unlock still sliding the button in or shrinking the timer; the timer is
            // shown at its own size again.
            LeanTween.cancel(gameObject);
            LeanTween.cancel(timergroup);
            transform.localPosition = initialPos + (Vector3.right * -5.53f);
            timergroup.transform.localScale = initialTimerScale;
            timergroup.SetActive(true);


            transform.localEulerAngles = Vector3.zero;
        }
        else
        {
            // Only later unlocks animate: the button slides back after 0.9 s while the timer
            // shrinks and is deactivated when its tween completes. The first call places the
            // button directly.
            if (hasInited)
            {
                LeanTween.moveLocalX(gameObject, initialPos.x, 0.8f).setEaseOutBack().setDelay(0.9f).setOvershoot(2f);
                LeanTween.scale(timergroup, Vector3.zero, 0.3f).setEaseInCirc().setOnComplete(() => { timergroup.SetActive(false); });
            }
            else
            {
                transform.localPosition = initialPos;
            }
        }
        // On the first call the timer's visibility is set directly, since no shrink tween ran.
        if (!hasInited) timergroup.SetActive(locked);
        pulseAnimator.enabled = !locked;
        hasInited = true;
    }

    public void TurnOffAttentionIndicator()
    {
        pulseAnimator.enabled = false;
        transform.localEulerAngles = Vector3.zero;
    }
}
