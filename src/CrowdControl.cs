/*
 * Drives the crowd's looping ambience AudioSource with value tweens owned by this gameObject, and
 * plays the one-shot fail and wow sounds through AudioManager. Every volume or pitch change first
 * cancels all tweens on this gameObject, so only one fade or pitch move runs at a time. For
 * example, StartAmbience during ExitEvent's fade-out drops that fade and its Stop, then fades back
 * up from the current volume.
 */
using UnityEngine;

/// <summary>
/// Crowd sound across scenes: a looping ambience that follows the music's pitch, plus cheers and groans.
/// </summary>
public class CrowdControl : SingletonOverScenes<CrowdControl>
{
    public AudioSource ambience;
    public float ambienceVolume = 0.5f;
    public SoundEffect failSound;
    public SoundEffect wowSound;

    public void StartAmbience()
    {
        LeanTween.cancel(gameObject);
        ambience.loop = true;
        ambience.pitch = 1;
        // A stopped source starts from silence, while one still playing fades from where it is, so
        // there is no jump.
        if (!ambience.isPlaying)
        {
            ambience.volume = 0;
            ambience.Play();
        }
        LeanTween.value(gameObject, delegate (float val)
        {
            ambience.volume = val;
        }, ambience.volume, ambienceVolume, 2f);
    }

    public void ExitEvent()
    {
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, delegate (float val)
        {
            ambience.volume = val;
        }, ambience.volume, 0, 1.5f).setOnComplete(delegate ()
        {
            ambience.Stop();
        });
    }

    public void Fail()
    {
        SingletonOverScenes<AudioManager>.instance.Play(failSound);
    }

    public void IntroWow()
    {
        SingletonOverScenes<AudioManager>.instance.Play(wowSound);
    }

    /// <summary>
    /// Pitches the ambience down like the music, back to normal after duration.
    /// </summary>
    public void FailPitchDown(float duration)
    {
        // The cancel also ends any running volume fade, leaving the volume where it stopped.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, delegate (float val)
        {
            ambience.pitch = val;
        }, ambience.pitch, 0.3f, 0.2f).setOnComplete(delegate ()
        {
            // Total with duration 2: 0.2 s down to 0.3, 2 s held there, then 0.5 s back to 1, so
            // 2.7 s in all.
            PitchToNormal(duration);
        });
    }

    public void PitchToNormal(float delay)
    {
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, delegate (float val)
        {
            ambience.pitch = val;
        }, ambience.pitch, 1, 0.5f).setDelay(delay);
    }
}
