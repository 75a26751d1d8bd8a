/*
 * Jitters this object's local position around a saved rest position each frame while a shake is
 * active, then puts it back when the timer runs out. Shake starts or replaces a timed shake, and
 * StopShake ends it at once. ShakeEnvelope runs a coroutine that keeps the timer positive and sets
 * the power from a curve, while Update applies the offsets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalteRia
{
    public class Shaker : MonoBehaviour
    {
        bool isShaking;
        float shakeTimer;
        float shakePower;
        Vector3 defaultPos;

        // Use this for initialization
        void Start()
        {
            defaultPos = transform.localPosition;
        }

        // Update is called once per frame
        void Update()
        {
            if (isShaking)
            {
                if (shakeTimer <= 0)
                {
                    transform.localPosition = defaultPos;
                    isShaking = false;
                }
                else
                {
                    float power = shakePower;
                    transform.localPosition = defaultPos + new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0);
                    // Unscaled time keeps the shake counting down even while Time.timeScale is
                    // zero.
                    shakeTimer -= Time.unscaledDeltaTime;
                }
            }
        }

        public void Shake(float time = 0.3f, float power = .1f)
        {
            if (!isShaking)
            {
                // The rest position is captured only when idle, because reading it mid-shake would
                // store a displaced position.
                defaultPos = transform.localPosition;
            }
            // A weaker shake cannot replace a running one. For example, power 0.05 during a 0.1
            // shake is ignored, while an equal or stronger shake restarts the timer.
            if (shakeTimer > 0 && power < shakePower)
            {
                return;
            }
            shakePower = power;
            shakeTimer = time;
            isShaking = true;
        }

        public void StopShake()
        {
            if (isShaking)
                transform.localPosition = defaultPos;
            isShaking = false;
            shakeTimer = 0f;
        }

        public void ShakeEnvelope(AnimationCurve envelopeCurve)
        {
            StopAllCoroutines();
            StartCoroutine(EnvelopeRoutine(envelopeCurve));
        }

        IEnumerator EnvelopeRoutine(AnimationCurve envelope)
        {
            isShaking = true;
            // The duration is the time of the curve's last key, so the curve needs at least one
            // key.
            float duration = envelope.keys[envelope.length - 1].time;
            float timer = 0f;
            while (timer < duration)
            {
                timer += Time.unscaledDeltaTime;
                // The timer is held at 1 so Update keeps offsetting while the curve plays. Setting
                // it to 0 afterwards lets Update restore defaultPos on the next frame.
                shakeTimer = 1f;
                shakePower = envelope.Evaluate(timer);
                yield return null;
            }
            shakeTimer = 0f;
        }
    }
}
