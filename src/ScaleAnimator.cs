/*
 * Pulses uniform scale as baseScale plus a sine wave with amplitude scaleAmount, using either
 * shared game time or this component's own timer.
 */
using UnityEngine;

public class ScaleAnimator : MonoBehaviour
{
    public float scaleAmount, speed;
    public bool useGlobalTime = true;
    public float timeOffset;
    public float baseScale = 1f;
    Transform trans;
    float timer;

    void Start()
    {
        trans = transform;
    }

    void Update()
    {
        // Global time keeps all instances in step. The private timer starts at zero, and only in
        // that branch is timeOffset multiplied by speed.
        if (useGlobalTime)
            trans.localScale = Vector3.one * (baseScale + scaleAmount * Mathf.Sin(Time.time * speed + timeOffset));
        else
        {
            timer += Time.deltaTime;
            trans.localScale = Vector3.one * (baseScale + scaleAmount * Mathf.Sin((timer + timeOffset) * speed));
        }
    }
}
