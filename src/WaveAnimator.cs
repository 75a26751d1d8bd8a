/*
 * Moves the object back and forth along waveAmount around its starting local position, following a
 * sine wave.
 */
using UnityEngine;

public class WaveAnimator : MonoBehaviour
{
    public Vector3 waveAmount;
    public float speed, timeOffset;
    public bool useGlobalTime = true;
    Vector3 orgPosition;
    Transform trans;
    float timer;

    void Start()
    {
        trans = transform;
        orgPosition = trans.localPosition;
    }

    void Update()
    {
        // In global time mode, timeOffset is a phase relative to shared game time. With the
        // private timer, speed scales how fast the timer advances.
        if(useGlobalTime)
            trans.localPosition = orgPosition + waveAmount * Mathf.Sin(Time.time * speed + timeOffset);
        else
        {
            timer += Time.deltaTime * speed;
            trans.localPosition = orgPosition + waveAmount * Mathf.Sin(timer + timeOffset);
        }
    }
}
