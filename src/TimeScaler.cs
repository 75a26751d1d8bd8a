using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes Time.timeScale smoothly in real time, which keeps working while the game is paused.
/// </summary>
public class TimeScaler : SingletonMonoBehaviour<TimeScaler>
{
    bool timePause = false;
    public bool scaleFixedTime = true;

    /// <summary>
    /// Sets Time.timeScale to a value over a duration
    /// </summary>
    /// <param name="scale">The final scale</param>
    /// <param name="changeDuration">The real time duration of the transition</param>
    public void ChangeTimeScale(float scale, float changeDuration)
    {
        StopAllCoroutines();
        StartCoroutine(ChangeTimeScaleRoutine(scale, changeDuration));
    }

    IEnumerator ChangeTimeScaleRoutine(float scale, float changeDuration)
    {
        // Real time is used because scaled time stops at scale zero.
        float startTime = Time.realtimeSinceStartup; 
        float startScale = Time.timeScale;
        float endTime = startTime + changeDuration;

        // Manual timer because EaseInOut AnimationCurve breaks at timeScale = 0
        while (Time.realtimeSinceStartup < endTime)
        {
            yield return null;
            // Lerp clamps its factor, so a run past endTime cannot overshoot the target.
            SetTimescale(Mathf.Lerp(startScale, scale, (Time.realtimeSinceStartup - startTime) / changeDuration)); // Lerp manually to ensure divison by zero cannot happen
        }

        // Sets the exact target, also when changeDuration is zero and the loop never runs.
        SetTimescale(scale);
    }

    public void ForceSetTimescale(float timeScale)
    {
        StopAllCoroutines();
        SetTimescale(timeScale);
    }

    public void SetTimescale(float timeScale)
    {
        Time.timeScale = timeScale;
        if (scaleFixedTime)
            Time.fixedDeltaTime = timeScale * .02f;
    }

    /// <summary>
    /// Sets Time.timeScale to a value for a period of time
    /// </summary>
    /// <param name="pauseDuration">Real time duration for which the time scale should stay the same after transition</param>
    /// <param name="changeDuration">The real time duration of the transitions</param>
    /// <param name="pauseScale">Value of the time scale</param>
    public void PauseTime(float pauseDuration = .1f, float changeDuration = 0, float pauseScale = 0)
    {
        StopAllCoroutines();
        StartCoroutine(PauseTimeRoutine(pauseDuration, changeDuration, pauseScale));
    }

    /// <summary>
    /// Ramps to pauseScale, holds, then ramps back to 1, all in real time.
    /// </summary>
    IEnumerator PauseTimeRoutine(float pauseDuration, float changeDuration, float pauseScale)
    {
        Coroutine timeCoroutine = StartCoroutine(ChangeTimeScaleRoutine(pauseScale, changeDuration));
        yield return new WaitForSecondsRealtime(pauseDuration + changeDuration);
        // Stopped in case the ramp is still running so the two ramps do not fight.
        if (timeCoroutine != null)
            StopCoroutine(timeCoroutine);
        StartCoroutine(ChangeTimeScaleRoutine(1, changeDuration));
        yield return new WaitForSecondsRealtime(changeDuration);
    }
}
