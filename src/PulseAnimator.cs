/*
 * Drives scale and rotation from a curve over a 0 to 1 phase, looping or playing once. It fires
 * OnPulse once per cycle when the phase passes pulseCallbackTime.
 */
using UnityEngine;

public class PulseAnimator : MonoBehaviour
{
    public float speed = 1f;
    public bool loop = true;
    public AnimationCurve pulseCurve;
    public float timeOffset;
    public bool useScale = true;
    public bool useRotation;
    public Vector3 rotationScaling;
    public System.Action OnPulse;
    [Range(0, 1)]
    public float pulseCallbackTime;

    float timer;
    Vector3 initialScale;
    void Awake()
    {
        initialScale = transform.localScale;
    }

    void Update()
    {
        // This is the phase before this frame's advance, used to detect crossing the callback
        // point.
        float startTimer = (timer + timeOffset) % 1f;
        timer += Time.deltaTime * speed;
        float fullTimer = timer + timeOffset;
        // Without looping, the final frame still evaluates at a phase of 1 or more before the
        // component disables itself.
        if (loop)
            fullTimer %= 1f;
        else if (fullTimer >= 1f)
            enabled = false;
        float value = pulseCurve.Evaluate(fullTimer);

        if (useScale)
            transform.localScale = initialScale + Vector3.one * value;

        if (useRotation)
            transform.localEulerAngles = rotationScaling * value;

        if (OnPulse != null && fullTimer >= pulseCallbackTime)
        {
            // The callback fires when the phase crossed the callback point this frame or wrapped.
            // With a callback time of 0.5, a step from 0.4 to 0.6 fires, and a wrap from 0.9 to
            // 0.55 also fires.
            if (startTimer < pulseCallbackTime || startTimer > fullTimer)
                OnPulse();
        }
    }

    public void PlayFromStart()
    {
        enabled = true;
        timer = 0f;
    }
}
