/*
 * Plays background music on a fixed set of audio sources. sources[0] carries in-game music and the
 * lobby intro, sources[1] the lobby loop that follows it, and sources[2] the intro and map music.
 * Volume and pitch tweens are bound to this object, and most playback methods cancel them first so
 * an older fade cannot mute or stop the new track. The static musicPlayback flag blocks new
 * playback, and the static map position lets map music resume where FadeOut left it.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : SingletonOverScenes<MusicManager>
{
    public static bool musicPlayback = true;

    public AudioSource[] sources;
    public float initialVolume = 0.5f;
    /// <summary>
    /// Counts in-game starts so that alternate starts begin partway into the track.
    /// </summary>
    int ingamePlays;

    static float mapPlaybackTime;

    public bool IsClipPlaying( AudioClip clip)
    {
        AudioSource source = sources[0];

        return source.clip == clip && source.isPlaying;
    }

    public void PlayIngame()
    {
        
        AudioSource source = sources[0];

        if( source.clip == MusicClips.instance.ingame && source.isPlaying )
        {
            return;
        }

        if (!musicPlayback)
        {
            return;
        }
        LeanTween.cancel ( gameObject );

        source.clip = MusicClips.instance.ingame;
        source.volume = initialVolume;
        source.pitch = 1;
        source.loop = true;

        // Example: the first start plays from 0 s, the second from 31.64 s, and the third from 0 s
        // again.
        if (ingamePlays % 2 == 1)
        {
            source.time = 31.64f;
        }
        else
        {
            source.time = 0f;
        }
        ingamePlays++;

        source.PlayDelayed (0.25f);
    }

    public void PlayLobby()
    {
        AudioSource source = sources[0];

        // Leaves in-game music running rather than switching to the lobby.
        if (source.clip == MusicClips.instance.ingame && source.isPlaying)
        {
            return;
        }

        if (!musicPlayback)
        {
            return;
        }

        Stop ();
        LeanTween.cancel ( gameObject );

        // Scheduling on the audio DSP clock starts the loop exactly when the one-shot lobby clip
        // ends, one second from now plus the clip length, with no gap.
        double dspTime = AudioSettings.dspTime + 1;
        source.clip = MusicClips.instance.lobby;
        source.volume = initialVolume;
        source.loop = false;
        source.pitch = 1;
        source.PlayScheduled ( dspTime  );

        AudioSource loopSource = sources[1];
        loopSource.volume = initialVolume;
        loopSource.clip = MusicClips.instance.lobbyLoop;
        source.time = 0;

        loopSource.loop = true;
        loopSource.pitch = 1;
        loopSource.PlayScheduled ( dspTime + MusicClips.instance.lobby.length);
    }

	public void PlayMap()
	{
		AudioSource source = sources[2];
		if ( source.isPlaying)
		{
			return;
		}
		if (!musicPlayback)
		{
			return;
		}

		source.clip = MusicClips.instance.map;
        source.volume = 0f;
        source.pitch = 1;
        source.loop = true;
        source.time = mapPlaybackTime;
        source.Play();
        // Fades in from silence over one second, starting from the saved map position.
        LeanTween.value(gameObject, delegate (float val)
        {
            source.volume = val;
        }, source.volume, initialVolume, 1);
	}

    public void PlayIntro()
    {
        AudioSource source = sources[2];
        if (!musicPlayback)
        {
            return;
        }
	    if (source.isPlaying)
	    {
		    return;
	    }
        source.clip = MusicClips.instance.intro;
		source.volume = initialVolume;
        source.loop = false;
        source.time = 0;
        source.pitch = 1;
        source.Play();

        // Stops any earlier watcher so only one coroutine waits on the intro.
        this.StopAllCoroutines();
        this.StartCoroutine(PlayMapAfterIntroRoutine());
    }

    IEnumerator PlayMapAfterIntroRoutine()
    {
        AudioSource introSource = sources[2];
        while (introSource.isPlaying)
        {
            yield return null;
        }
        // The map follows only if the intro ended on its own; a clip change or a FadeOut, which
        // drives the volume to 0 before stopping, prevents it.
        if (musicPlayback && introSource.clip == MusicClips.instance.intro && introSource.volume > 0)
        {
            AudioSource source = sources[2];
            source.clip = MusicClips.instance.map;
			source.volume = initialVolume;
            source.loop = true;
            source.time = 0;
            source.pitch = 1;
            source.Play();
        }
    }

    public void Stop()
    {
        foreach (AudioSource source in sources)
        {
            source.Stop();
        }
    }

    public void FadeOut(float length = 0.8f)
    {
        LeanTween.cancel ( gameObject );

        // Remembers the map position for the next PlayMap.
        if (sources[2].isPlaying && sources[2].clip == MusicClips.instance.map)
        {
            mapPlaybackTime = sources[2].time;
        }
        foreach (AudioSource source in sources)
        {
            if (source.isPlaying)
            {
                // Each playing source fades to silence and then stops, while its pitch returns to
                // 1 faster, over 0.2 s.
                LeanTween.value(gameObject, delegate (float val)
                {
                    source.volume = val;
                }, source.volume, 0, length).setOnComplete(
                    delegate () {
                        source.Stop();
                    });
                LeanTween.value(gameObject, delegate (float val)
                {
                    source.pitch = val;
                }, source.pitch, 1, 0.2f);
            }
        }
    }

    public void FadeVolume(float volume)
    {
        LeanTween.cancel(gameObject);
        foreach (AudioSource source in sources)
        {
            LeanTween.value(gameObject, delegate (float val)
            {
                source.volume = val;
            }, source.volume, volume, 0.4f).setEaseOutCubic();
        }
    }

    public void FailPitchDown( float duration = 2)
    {
        LeanTween.cancel ( gameObject );
        CrowdControl.instance.FailPitchDown( duration);

        foreach (AudioSource source in sources)
        {
            LeanTween.value(gameObject, delegate (float val)
            {
                source.volume = val;
            }, source.volume, initialVolume, 0.2f);
            // After 0.2 s the pitch drop passes duration to PitchToNormal as the delay before
            // recovery.
            LeanTween.value(gameObject, delegate (float val)
            {
                source.pitch = val;
            }, source.pitch, 0.3f, 0.2f).setOnComplete(PitchToNormal, duration);
        }
        // This tween is not bound to this object, so it still schedules the recovery when sources
        // is empty.
        LeanTween.value(0, 1, 0.2f).setOnComplete(PitchToNormal, duration);
    }

    /// <summary>
    /// Adapter for LeanTween's completion callback with an object argument; the boxed value must be
    /// a float.
    /// </summary>
    void PitchToNormal( object delay)
    {
        PitchToNormal( (float) delay );
    }

    /// <summary>
    /// Cancels pending tweens, then after the delay returns volume to initialVolume in 0.2 s and
    /// pitch to 1 in 0.5 s, and does the same for the crowd.
    /// </summary>
    public void PitchToNormal( float delay = 0f)
    {
        LeanTween.cancel ( gameObject );

        CrowdControl.instance.PitchToNormal( delay);

        foreach (AudioSource source in sources)
        {
            LeanTween.value(gameObject, delegate (float val)
            {
                source.volume = val;
            }, source.volume, initialVolume, 0.2f).setDelay ( delay );
            LeanTween.value(gameObject, delegate (float val)
            {
                source.pitch = val;
            }, source.pitch, 1, 0.5f).setDelay ( delay );
        }
    }

}
