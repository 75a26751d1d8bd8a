/*
 * Plays the title logo intro: the logo drops in, bullets load into a magazine that turns 60
 * degrees per bullet, the three words pop in, the trails widen and the magazine spins along a
 * curve. Timing runs in coroutines and motion runs in LeanTween tweens, so ForceDone must cancel
 * both before it snaps everything to the finished look. Activate records the trails' starting
 * widths once and then restarts the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleLogoAnimation : MonoBehaviour
{
    public GameObject magGroup;
    public GameObject[] bullets;
    public TrailRenderer[] lines;
    /// <summary>
    /// Trail widths captured on the first Activate or ForceDone; LinesWidthRoutine grows each trail
    /// from 0 back to its stored width.
    /// </summary>
    private float[] initLinesWidth;

    public AnimationCurve spinnCurve;
    public float spinnDuration = 3.0f;
    /// <summary>
    /// Total spin in degrees, scaled by the curve; 360 * 6 = 2160 degrees is six full turns.
    /// </summary>
    public float spinnAmount = 360 * 6;

    public GameObject runText;
    public GameObject gunText;
    public GameObject sportsText;

    public void Activate()
    {
        if (initLinesWidth == null)
        {
            initLinesWidth = new float[lines.Length];
            for(int i = 0; i < initLinesWidth.Length; i++)
            {
                initLinesWidth[i] = lines[i].widthMultiplier;
            }
        }

        // Stopping first lets Activate restart the animation midway without two sequences running
        // at once.
        StopAllCoroutines();
        StartCoroutine(ActivateRoutine());
    }

    public void ForceDone()
    {
        StopAllCoroutines();
        // Tweens run apart from coroutines, so each tweened object is cancelled and then set to
        // its resting value.
        LeanTween.cancel(gameObject);
        transform.localPosition = Vector3.zero;
        LeanTween.cancel(magGroup);
        magGroup.transform.localRotation = Quaternion.identity;
        LeanTween.cancel(runText);
        runText.SetActive(true);
        runText.transform.localScale = Vector3.one;
        LeanTween.cancel(gunText);
        gunText.SetActive(true);
        gunText.transform.localScale = Vector3.one;
        LeanTween.cancel(sportsText);
        sportsText.SetActive(true);
        sportsText.transform.localScale = Vector3.one;

        foreach (var bullet in bullets) bullet.SetActive(true);
        foreach (var line in lines) line.gameObject.SetActive(false);

        if (initLinesWidth == null) {
            initLinesWidth = new float[lines.Length];
            for(int i = 0; i < initLinesWidth.Length; i++) {
                initLinesWidth[i] = lines[i].widthMultiplier;
            }
        }
    }

    private IEnumerator ActivateRoutine()
    {
        runText.SetActive(false);
        gunText.SetActive(false);
        sportsText.SetActive(false);

        foreach (var bullet in bullets) bullet.SetActive(false);
        foreach (var line in lines) line.gameObject.SetActive(false);

        magGroup.transform.localRotation = Quaternion.identity;
        // The logo starts 15 units up and eases to -3, below its rest point; a later three-second
        // tween brings it back to 0.
        transform.localPosition = new Vector3(0, 15, 0);

        LeanTween.moveLocal(this.gameObject, new Vector3(0, -3, 0), 1.0f).setEaseOutExpo();
        yield return new WaitForSeconds(0.8f);

        var stepTime = 0.3f;
        var rot = 0f;

        for (int i = 0; i < bullets.Length; ++i)
        {
            // 360 / 6 is the integer 60, so each bullet turns the magazine a further 60 degrees,
            // for example -360 degrees after six bullets.
            rot -= 360 / 6;
            bullets[i].SetActive(true);

            LeanTween.rotateZ(magGroup, rot, stepTime).setEaseOutElastic();
            AudioHub.instance.Play("logoLoadBullet");

            yield return new WaitForSeconds(stepTime);
        }

        yield return new WaitForSeconds(0.1f);

        LeanTween.moveLocal(this.gameObject, new Vector3(0, 0, 0), 3.0f).setEaseOutExpo();

        ShowText(runText);
        ShowText(gunText);
        ShowText(sportsText);

        StartCoroutine(LinesWidthRoutine());

        AudioHub.instance.Play("logoSwoosh");
        var t = 0f;
        while(t <= 1.0f)
        {
            // With spinnDuration 3 at 60 fps, t grows by about 0.0056 per frame; the loop ends on
            // the first frame t exceeds 1.
            t += Time.deltaTime / spinnDuration;
            // This sets an absolute world rotation, so it replaces the angle left by the loading
            // steps.
            magGroup.transform.rotation = Quaternion.Euler(0, 180, spinnCurve.Evaluate(t) * spinnAmount);
            yield return null;
        }

        yield return new WaitForSeconds(1);
        foreach (var line in lines) line.gameObject.SetActive(false);
    }

    private IEnumerator LinesWidthRoutine() {
        yield return new WaitForSeconds(0.5f);
        foreach (var line in lines) line.gameObject.SetActive(true);
        var t = 0.0f;

        while(t <= 1.0f) {
            // The width ramp lasts half a second and starts half a second after the spin begins.
            t += Time.deltaTime / 0.5f;
            for(int i = 0; i < lines.Length; i++) {
                lines[i].widthMultiplier = Mathf.Lerp(0, initLinesWidth[i], t);
            }
            yield return null;
        }
    }

    private void ShowText(GameObject text)
    {
        text.SetActive(true);
        // Y scale starts at zero and springs elastically to one, so each word pops up vertically.
        text.transform.localScale = new Vector3(1, 0, 1);
        LeanTween.scale(text, Vector3.one, 1.0f).setEaseOutElastic();
    }
}
