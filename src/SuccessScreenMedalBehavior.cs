/*
 * Animates one results-screen medal. On enable it is hidden, dimmed to the inactive material, and
 * given a random phase. After inWaitTime it tilts upright and scales to 0.8. Update keeps it
 * gently bobbing and swaying. GetMedal is called when the loading bar passes this medal's
 * threshold. It lights the medal, plays its sound, speeds up the bobbing, and shrinks the other
 * highlights.
 */
using UnityEngine;
using System.Collections;

public class SuccessScreenMedalBehavior : MonoBehaviour {
    public float inWaitTime;
    public Transform moveTrans;
    public Transform highlightTrans;
    public Transform[] otherHighlightTrans;

    public Renderer medalRenderer;
    public Material inactiveMedalMaterial;
    /// <summary>
    /// Taken from the renderer on the first enable only, so later enables keep the original lit
    /// material even after the renderer has been switched.
    /// </summary>
    private Material activeMedalMaterial;

    /// <summary>
    /// An extra tilt multiplied into the bobbing rotation. It runs from 90 degrees to 0 during the
    /// intro.
    /// </summary>
    private Quaternion inRot = Quaternion.identity;
    private float t;

    private float defaultFloatingSpeed = 0.5f;
    private float floatingSpeed;

    //animation
    private Vector3 initialPosition;

    public string soundId;

    private void OnEnable() {
        if (activeMedalMaterial == null) {
            activeMedalMaterial = medalRenderer.material;
        }

        highlightTrans.gameObject.SetActive(false);
        highlightTrans.localScale = Vector3.zero;
        medalRenderer.material = inactiveMedalMaterial;

        transform.localScale = Vector3.zero;
        inRot = Quaternion.Euler(90f, 0f, 0f);
        // A random starting phase keeps several medals from bobbing in step.
        t = UnityEngine.Random.Range(0f, 10f);

        StartCoroutine(InCoroutine());
    }

    private IEnumerator InCoroutine() {
        yield return new WaitForSeconds(inWaitTime);

        // The tween only feeds values to UpdateInRot, because Update rebuilds the rotation every
        // frame and would overwrite a direct rotation tween.
        LeanTween.value(90f, 0f, 0.3f).setOnUpdate(UpdateInRot);
        LeanTween.scale(transform.gameObject, new Vector3(0.8f, 0.8f, 0.8f), 0.6f).setEase(LeanTweenType.easeOutQuad);
    }

    private void UpdateInRot(float rotX) {
        inRot = Quaternion.Euler(new Vector3(rotX, 0f, 0f));
    }

    private void Update() {
        // Extra speed decays by 2 per second down to the default. After GetMedal, going from 10 to
        // 2 takes four seconds.
        floatingSpeed = Mathf.Max(floatingSpeed - Time.deltaTime * 2f, defaultFloatingSpeed);

        t += Time.deltaTime * floatingSpeed;
        // Yaw and pitch each sway up to 10 degrees, half a radian out of phase, on top of the
        // intro tilt.
        moveTrans.localRotation = Quaternion.Euler(new Vector3(0f, 10f * Mathf.Sin(t - 0.5f), 0f)) *
            Quaternion.Euler(new Vector3(10f * Mathf.Sin(t + 0.5f), 0f, 0f))
            * inRot;

        moveTrans.localPosition = new Vector3(0f, 0.2f * Mathf.Sin(t), 0f);
    }

    public void GetMedal() {
        SingletonMonoBehaviour<AudioHub>.instance.Play(soundId);
        floatingSpeed = 10f;
        // The default speed stays at 2 afterwards, because OnEnable does not reset it.
        defaultFloatingSpeed = 2f;

        LeanTween.scale(transform.gameObject, Vector3.one, 1.4f).setEase(LeanTweenType.easeOutElastic).setOvershoot(7.3f);
        highlightTrans.gameObject.SetActive(true);
        LeanTween.scale(highlightTrans.gameObject, Vector3.one, 3f).setEase(LeanTweenType.easeOutElastic);

        medalRenderer.material = activeMedalMaterial;

        for (int i = 0; i < otherHighlightTrans.Length; i++) {
            // The other highlights' running tweens are cancelled first, so their shrink to zero is
            // not overridden.
            LeanTween.cancel(otherHighlightTrans[i].gameObject);
            LeanTween.scale(otherHighlightTrans[i].gameObject, Vector3.zero, 2f).setEase(LeanTweenType.easeOutQuad);

        }
    }
}
