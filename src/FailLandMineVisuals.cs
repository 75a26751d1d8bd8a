/*
 * Makes a mine hop every two seconds and flash its lamp on each hop. Update counts up to the
 * interval, kicks the rigidbody upward with a random spin, and restarts the blink coroutine. That
 * coroutine drives the lamp colour and the light fade from one curve over about one second.
 */
using UnityEngine;
using System.Collections;

public class FailLandMineVisuals : MonoBehaviour
{
    public Rigidbody mineRigidbody;
    public Renderer lampRenerer;
    public Renderer lightRenderer;
    public AnimationCurve lightCurve;

    private float jumpTimer;
    private float jumpInterval = 2f;

    void Start()
    {
        lampRenerer.material.color = Color.black;
        lightRenderer.material.SetFloat("_AlphaFade", 0f);
        // A random phase within one interval keeps several mines from hopping in step.
        jumpTimer = UnityEngine.Random.Range(0f, jumpInterval);
    }

    void Update()
    {
        jumpTimer += Time.deltaTime;

        if (jumpTimer >= jumpInterval)
        {
            mineRigidbody.velocity = Vector3.up * UnityEngine.Random.Range(1f, 3f);
            mineRigidbody.angularVelocity = UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(1f, 3f);
            jumpTimer = 0f;

            StopCoroutine("BlinkCoroutuine");
            StartCoroutine("BlinkCoroutuine");
        }
    }

    IEnumerator BlinkCoroutuine()
    {
        float t = 0f;
        while (t <= 1f)
        {
            t += Time.deltaTime / 1f;

            float lightValue = lightCurve.Evaluate(t);
            lampRenerer.material.color = Color.Lerp(Color.black, Color.white, lightValue);
            lightRenderer.material.SetFloat("_AlphaFade", lightValue);
            yield return null;
        }
    }
}
